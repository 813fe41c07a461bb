/*
 * Holds one serializable zone entry: zone name, rule name, UTC offset and the date-time until
 * which the entry applies, as plain get/set properties over private fields with no validation.
 */
using System;

namespace TimezoneFunctions.Business_Objects {
    /// <summary>
    /// Business object for Olson Timezones.
    /// </summary>
    [Serializable()]
    public class OlsonTimeZones {
        //Properties
        public string ZoneName { get { return _zoneName; } set { _zoneName = value;} }
        public string RuleName { get { return _ruleName; } set { _ruleName = value; } }
        public TimeSpan UtcOffset { get { return _utcOffset; } set { _utcOffset = value; } }
        public DateTime ZoneValidUntilThisDateTime { get { return _fullDateTime; } set { _fullDateTime = value; } }
        /// <summary>
        /// Separate from UtcOffset, so setting either leaves the other unchanged and callers must
        /// keep both consistent.
        /// </summary>
        public double UtcOffsetInSeconds { get { return _utcOffsetInSeconds; } set { _utcOffsetInSeconds = value; } }

        //Private Members
        private string   _zoneName = string.Empty;
        private string   _ruleName = string.Empty;
        private TimeSpan _utcOffset = new TimeSpan();
        /// <summary>
        /// Stays DateTime.MinValue until set.
        /// </summary>
        private DateTime _fullDateTime = new DateTime();
        private double   _utcOffsetInSeconds = 0;
    }
}
