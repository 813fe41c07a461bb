// Stand-in for outside code: the TzDatabase of the PublicDomain library, which no package registry serves.
// A small reader of the tz database's source files in long form (Rule, Zone with its continuation lines, Link),
// with only the members that TimezoneFunctions' OlsonTimeZoneInfo reads. It is compiled into TimezoneFunctions.dll.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace PublicDomain
{
    public static class TzDatabase
    {
        public class TzRule
        {
            public string RuleName { get; set; }
            public int FromYear { get; set; }           // int.MinValue for "min"
            public int ToYear { get; set; }             // int.MaxValue for "max"
            public int StartMonth { get; set; }         // 1-12
            public int StartDay { get; set; }           // -1 for lastDow; N for Dow>=N, N - 6 for Dow<=N
            public DayOfWeek? StartDay_DayOfWeek { get; set; }
            public TimeSpan StartTime { get; set; }
            public TimeSpan SaveTime { get; set; }
        }

        public class TzZone
        {
            public string ZoneName { get; set; }
            public string RuleName { get; set; }
            public TimeSpan UtcOffset { get; set; }
            public int UntilYear { get; set; }          // int.MaxValue when the line has no UNTIL
            public int UntilMonth { get; set; }
            public int UntilDay { get; set; }           // -1 for lastDow
            public DayOfWeek? UntilDay_DayOfWeek { get; set; }
            public TimeSpan UntilTime { get; set; }
        }

        /// <summary>
        /// Reads every file without an extension in dir. Links are added as { "Link", target, alias }.
        /// </summary>
        public static void ReadDatabase(string dir, List<TzRule> rules, List<TzZone> zones, List<string[]> links)
        {
            foreach (string file in Directory.GetFiles(dir))
            {
                if (Path.GetExtension(file).Length > 0)
                    continue;

                string zoneName = null; // set while the last zone line had an UNTIL, so a continuation line follows
                foreach (string raw in File.ReadAllLines(file))
                {
                    int hash = raw.IndexOf('#');
                    string[] f = (hash < 0 ? raw : raw.Substring(0, hash)).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (f.Length == 0)
                        continue;

                    if (f[0] == "Rule")
                    {
                        DayOfWeek? dow;
                        int from = Year(f[2]);
                        rules.Add(new TzRule
                        {
                            RuleName = f[1], FromYear = from, ToYear = f[3] == "only" ? from : Year(f[3]),
                            StartMonth = Month(f[5]), StartDay = Day(f[6], out dow), StartDay_DayOfWeek = dow,
                            StartTime = Time(f[7]), SaveTime = Time(f[8])
                        });
                    }
                    else if (f[0] == "Link")
                    {
                        links.Add(new[] { "Link", f[1], f[2] });
                    }
                    else if (f[0] == "Zone" || zoneName != null)
                    {
                        int at = 0;
                        if (f[0] == "Zone")
                        {
                            zoneName = f[1];
                            at = 2;
                        }
                        TzZone zone = ReadZone(zoneName, f, at);
                        zones.Add(zone);
                        if (zone.UntilYear == int.MaxValue)
                            zoneName = null;
                    }
                }
            }
        }

        // f[at]: STDOFF RULES FORMAT [UNTIL: year [month [day [time]]]]
        private static TzZone ReadZone(string name, string[] f, int at)
        {
            var zone = new TzZone { ZoneName = name, UtcOffset = Time(f[at]), RuleName = f[at + 1], UntilYear = int.MaxValue, UntilMonth = 12, UntilDay = 31 };
            if (f.Length > at + 3)
            {
                DayOfWeek? dow = null;
                zone.UntilYear = int.Parse(f[at + 3]);
                zone.UntilMonth = f.Length > at + 4 ? Month(f[at + 4]) : 1;
                zone.UntilDay = f.Length > at + 5 ? Day(f[at + 5], out dow) : 1;
                if (dow.HasValue && zone.UntilDay > 0)
                {
                    // Dow>=N (or Dow<=N) in a known month: the day itself.
                    var date = new DateTime(zone.UntilYear, zone.UntilMonth, zone.UntilDay);
                    while (date.DayOfWeek != dow.Value)
                        date = date.AddDays(1);
                    zone.UntilDay = date.Day;
                }
                zone.UntilDay_DayOfWeek = dow;
                zone.UntilTime = f.Length > at + 6 ? Time(f[at + 6]) : TimeSpan.Zero;
            }
            return zone;
        }

        private static int Year(string s)
        {
            if (s.StartsWith("mi")) return int.MinValue;
            if (s.StartsWith("ma")) return int.MaxValue;
            return int.Parse(s, CultureInfo.InvariantCulture);
        }

        private static int Month(string s)
        {
            for (int m = 1; m <= 12; m++)
                if (CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(m).StartsWith(s, StringComparison.OrdinalIgnoreCase))
                    return m;
            throw new FormatException("Not a month: " + s);
        }

        // "21", "lastSun", "Sun>=8", "Sat<=30". The first weekday on or after N - 6 is the last one on or before N.
        private static int Day(string s, out DayOfWeek? dow)
        {
            dow = null;
            if (s.StartsWith("last"))
            {
                dow = DayOf(s.Substring(4));
                return -1;
            }
            int i = s.IndexOf('=');
            if (i < 0)
                return int.Parse(s, CultureInfo.InvariantCulture);
            dow = DayOf(s.Substring(0, i - 1));
            int n = int.Parse(s.Substring(i + 1), CultureInfo.InvariantCulture);
            return s[i - 1] == '<' ? n - 6 : n;
        }

        private static DayOfWeek DayOf(string s)
        {
            foreach (DayOfWeek d in Enum.GetValues(typeof(DayOfWeek)))
                if (d.ToString().StartsWith(s, StringComparison.OrdinalIgnoreCase))
                    return d;
            throw new FormatException("Not a day of the week: " + s);
        }

        // "2", "2:00", "-4:56:02", "1:00u", "2s", "-": the w/s/u/g/z suffix is dropped.
        private static TimeSpan Time(string s)
        {
            s = s.TrimEnd('w', 's', 'u', 'g', 'z');
            if (s.Length == 0 || s == "-")
                return TimeSpan.Zero;
            string[] p = s.TrimStart('-').Split(':');
            var t = new TimeSpan(int.Parse(p[0], CultureInfo.InvariantCulture), p.Length > 1 ? int.Parse(p[1], CultureInfo.InvariantCulture) : 0, p.Length > 2 ? int.Parse(p[2], CultureInfo.InvariantCulture) : 0);
            return s.StartsWith("-") ? t.Negate() : t;
        }
    }
}
