// Stand-in for Itenso.TimePeriod (TimePeriodLibrary.NET, not served here): only the members that
// GarmeTor's hourly-chunk methods use. CalendarPeriodCollector.CollectHours splits the limits into
// the whole clock hours that lie inside them; each hour runs from hh:00:00 to hh:59:59.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Itenso.TimePeriod
{
    public interface ITimePeriod
    {
        DateTime Start { get; }
        DateTime End { get; }
    }

    public enum SeekDirection
    {
        /// <summary>
        /// Only Forward exists here; the library's enum also has Backward.
        /// </summary>
        Forward
    }

    public class CalendarPeriodCollectorFilter
    {
    }

    public class CalendarTimeRange : ITimePeriod
    {
        public CalendarTimeRange(DateTime start, DateTime end)
        {
            Start = start;
            End = end;
        }

        public DateTime Start { get; private set; }
        public DateTime End { get; private set; }
        public TimeSpan Duration { get { return End - Start; } }

        public override string ToString()
        {
            return string.Format("{0:s} - {1:s} | {2}", Start, End, Duration);
        }
    }

    public class TimePeriodCollection : IEnumerable<ITimePeriod>
    {
        private readonly List<ITimePeriod> _periods = new List<ITimePeriod>();

        public int Count { get { return _periods.Count; } }
        public DateTime Start { get { return _periods.Min(p => p.Start); } }
        public DateTime End { get { return _periods.Max(p => p.End); } }

        /// <summary>
        /// Add is internal here, so only the collector fills the collection; the library's Add is
        /// public.
        /// </summary>
        internal void Add(ITimePeriod period)
        {
            _periods.Add(period);
        }

        public IEnumerator<ITimePeriod> GetEnumerator()
        {
            return _periods.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class CalendarPeriodCollector
    {
        // The filter holds no conditions and no calendar is applied: hours are plain clock hours.
        public CalendarPeriodCollector(CalendarPeriodCollectorFilter filter, CalendarTimeRange limits,
            SeekDirection seekDirection = SeekDirection.Forward, object calendar = null)
        {
            Limits = limits;
            Periods = new TimePeriodCollection();
        }

        public CalendarTimeRange Limits { get; private set; }
        public TimePeriodCollection Periods { get; private set; }

        public void CollectHours()
        {
            var hour = new DateTime(Limits.Start.Year, Limits.Start.Month, Limits.Start.Day, Limits.Start.Hour, 0, 0, Limits.Start.Kind);
            if (hour < Limits.Start)
            {
                hour = hour.AddHours(1);
            }
            for (; hour.AddHours(1) <= Limits.End; hour = hour.AddHours(1))
            {
                Periods.Add(new CalendarTimeRange(hour, hour.AddHours(1).AddSeconds(-1)));
            }
        }
    }
}
