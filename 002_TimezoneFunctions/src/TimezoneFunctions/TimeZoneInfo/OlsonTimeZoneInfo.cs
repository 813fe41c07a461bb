/*
 * Loads time-zone database text through PublicDomain.TzDatabase and keeps only the zones named as
 * Olson targets in a Windows-to-Olson map, plus the rules those zones use, dropping entries that
 * ended more than seven years before the current date. It then converts DateTime values between a
 * zone's local time and UTC using those tables. The tables from ReadOlsonTimeZoneDB and the lists
 * passed to the conversion methods must come from the same read. Each conversion first finds the
 * zone's standard offset, then passes its rules through two stages. Stage one picks the rules for
 * the date's year and moves their transition dates into that year; stage two finds the DST window,
 * shifting it when it crosses New Year, before a final step applies the save. The stages write
 * back onto the rule objects in the caller's table, and the friendly-name dictionary is static
 * state shared by every caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

using PublicDomain;

using TimezoneFunctions.Business_Objects;

using TzRule = PublicDomain.TzDatabase.TzRule;
using TzZone = PublicDomain.TzDatabase.TzZone;



namespace TimezoneFunctions.TimeZoneInfo
{
    /// <summary>
    /// Instances only pair a Windows name with its index; all table building and conversion is
    /// static.
    /// </summary>
    public class OlsonTimeZoneInfo
    {
        //
        //  allows application to only scan for tzRules within the last XXXX years
        //  re: presumably that is all you wish to report on
        //      this also is designed to both improve lu times as well as limit the search to future dates and back X years
        private static readonly int _withinTheLastXYears = 7;

        /// <summary>
        /// Keyed by the zero-based order in which lines were accepted from the map file, each value
        /// holding that line's Windows name; filled by BuildFriendlyNameList and handed out by
        /// reference from GetWindowsToOlsonNameMap, so every caller sees the same entries.
        /// </summary>
        public static readonly Dictionary<int, OlsonTimeZoneInfo> friendlyNamesDictionary = new Dictionary<int, OlsonTimeZoneInfo>();
        private string _displayName;
        private int _index;

        #region Properties

        /// <summary>
        /// The first map file column with its double quotes removed.
        /// </summary>
        public string DisplayName
        {
            get { return _displayName; }
        }

        /// <summary>
        /// Zero-based position of this entry among the map file lines that were not skipped, equal
        /// to its key in friendlyNamesDictionary.
        /// </summary>
        public int Index
        {
            get { return _index; }
        }

        #endregion

        #region Constructors 

        /// <summary>
        /// Private, so instances come only from BuildFriendlyNameList, one per accepted map file
        /// line.
        /// </summary>
        private OlsonTimeZoneInfo()
        {
        }
        #endregion //Constructors

        /// <summary>
        /// Raised by the table builders and date helpers; the protected constructor taking
        /// SerializationInfo is the one [Serializable] exceptions use when deserialized.
        /// </summary>
        [Serializable]
        public class TimeZoneException : Exception
        {
            public TimeZoneException()
            {
            }

            public TimeZoneException(string message) : base(message)
            {
            }

            public TimeZoneException(string message, Exception inner) : base(message, inner)
            {
            }

            protected TimeZoneException(SerializationInfo info, StreamingContext context) : base(info, context)
            {
            }
        }

		#region Method members

        /// <summary>
        /// Zones are built before rules because a rule is kept only when some kept zone names it;
        /// tblZones and tblRules are replaced with new lists, so whatever they held before is
        /// dropped.
        /// </summary>
        public static void ReadOlsonTimeZoneDB(string tzData, ref List<TzRule> rules, ref List<TzZone> zones, ref List<string[]> links, ref List<OlsonTimeZoneRules> tblRules, ref List<OlsonTimeZones> tblZones, Dictionary<string, string> windowsNameToOlsonNameDictionary)
        {
            PublicDomain.TzDatabase.ReadDatabase(tzData, rules, zones, links);
            tblZones = GetOlsonTimeZones(zones, windowsNameToOlsonNameDictionary);
            tblRules = GetOlsonTimeZoneRules(rules, tblZones);
        }

        static List<OlsonTimeZones> GetOlsonTimeZones(List<TzZone> zones, Dictionary<string, string> windowsNameToOlsonNameDictionary)
        {
            List<OlsonTimeZones> tblTimeZoneZones = new List<OlsonTimeZones>();

            OlsonTimeZones entryTimeZoneZone;
            DateTime startDateTime;
            
            foreach (TzZone zone in zones)
            {
                // Only zones that are the Olson value of some Windows name are kept; ContainsValue
                // scans the whole map for each zone.
                if (!windowsNameToOlsonNameDictionary.ContainsValue(zone.ZoneName))
                    continue;

                try
                {
                    entryTimeZoneZone = new OlsonTimeZones();
                    // For a zone this is the moment its line stops applying, built from the until
                    // fields; an open-ended line with UntilYear int.MaxValue gets year 9999.
                    startDateTime = SetStartEndDates(zone);
                    entryTimeZoneZone.ZoneName = zone.ZoneName;
                    entryTimeZoneZone.RuleName = zone.RuleName;
                    entryTimeZoneZone.UtcOffset = zone.UtcOffset;
                    entryTimeZoneZone.ZoneValidUntilThisDateTime = startDateTime;
                    entryTimeZoneZone.UtcOffsetInSeconds = zone.UtcOffset.TotalSeconds;
                    // Keeps lines whose until year is no earlier than seven years before now; e.g.
                    // run in 2015 the cutoff is 2008, so a line ending in 2007 is dropped, while
                    // an open-ended line always passes. The result depends on the date the code
                    // runs.
                    int holdDateYear = zone.UntilYear;
                    DateTime holdDateNow = DateTime.Now;
                    holdDateNow = holdDateNow.AddYears(-_withinTheLastXYears);

                    if (holdDateYear >= holdDateNow.Year)
                        tblTimeZoneZones.Add(entryTimeZoneZone);
                }
                catch (Exception e)
                {
                    // A failure, such as until fields that cannot form a DateTime, is rethrown as
                    // TimeZoneException carrying the message.
                    throw new TimeZoneException(e.Message, e.InnerException);
                }
            }

            return tblTimeZoneZones;
        }

        static List<OlsonTimeZoneRules> GetOlsonTimeZoneRules(List<TzRule> rules, List<OlsonTimeZones> zones)
        {
            List<OlsonTimeZoneRules> tblTimeZoneRules = new List<OlsonTimeZoneRules>();

            OlsonTimeZones olsonTzZone;
            OlsonTimeZoneRules olsonRule;
            DateTime dateStartTime;
            int holdToYear;

            foreach (TzRule tzRule in rules)
            {
                // Only whether a kept zone uses this rule name matters, so rules named by no kept
                // zone are skipped.
                olsonTzZone = zones.Find(z => z.RuleName.Equals(tzRule.RuleName));
                if (null == olsonTzZone)
                    continue;

                try
                {
                    olsonRule = new OlsonTimeZoneRules();
                    dateStartTime = SetStartEndDates(tzRule);
                    // Open-ended rules with ToYear int.MaxValue are stored with ToYear 9999,
                    // keeping later year comparisons and AddYears within DateTime's range.
                    holdToYear = (int.MaxValue == tzRule.ToYear ? DateTime.MaxValue.Year : tzRule.ToYear);

                    olsonRule.FromYear = tzRule.FromYear;
                    olsonRule.RuleName = tzRule.RuleName;
                    olsonRule.SaveTimeInSeconds = tzRule.SaveTime.TotalSeconds;
                    olsonRule.StartDay = tzRule.StartDay;
                    olsonRule.StartDay_DayOfWeek = tzRule.StartDay_DayOfWeek;
                    olsonRule.StartMonthNumeric = (int)tzRule.StartMonth;
                    olsonRule.ToYear = holdToYear;
                    olsonRule.RuleValidFromThisDateTime = dateStartTime;

                    // The age test reads the raw ToYear, so open-ended rules always pass; with a
                    // 2008 cutoff, a rule ending in 2006 is dropped.
                    int holdDateYear = tzRule.ToYear;
                    DateTime holdDateNow = DateTime.Now;
                    holdDateNow = holdDateNow.AddYears(-_withinTheLastXYears);

                    if (holdDateYear >= holdDateNow.Year)
                        tblTimeZoneRules.Add(olsonRule);
                }
                catch (Exception e)
                {
                    throw new TimeZoneException(e.Message, e.InnerException);
                }
            }


            return tblTimeZoneRules;
        }

        /// <summary>
        /// Builds the first moment a rule applies, from its FromYear, start month, start day and
        /// start time.
        /// </summary>
        static DateTime SetStartEndDates(TzRule tzr)
        {
            if (null == tzr)
                throw new TimeZoneException("SetStartDate(Rules) failed: parametr contained invalid data");

             DateTime startDateTime = new DateTime();

            if (tzr != null)
            {
                try
                {
                    //
                    //  need to handle possibilities of an unrealistic start / stop dates like
                    //              11/3/3071
                    //              
                    int holdDay = tzr.StartDay; // use this as default / holder to work thru the cal

                    //
                    //  determine if from is ranged or assigned to a single rule / range
                    int holdFromYear = (int.MinValue == tzr.FromYear || 1 > tzr.FromYear ? DateTime.MinValue.Year : tzr.FromYear);
                    
                    // StartDay -1 marks a last-weekday-of-month rule, resolved against the
                    // from-year; e.g. the last Sunday of October 2023 is day 29.
                    if (-1 == tzr.StartDay)
                    {
                        //
                        //  fix to C# rules to enforce absolute dates
                        holdDay = GetLastDay(holdFromYear, (int)tzr.StartMonth, tzr.StartDay_DayOfWeek.Value).Day;
                    }

                    // Only the Hours, Minutes and Seconds parts of StartTime are used; any invalid
                    // combination throws and is rethrown as TimeZoneException.
                    startDateTime = new DateTime(holdFromYear, (int)tzr.StartMonth, holdDay, tzr.StartTime.Hours, tzr.StartTime.Minutes, tzr.StartTime.Seconds);
                }
                catch (Exception e)
                {
                    throw new TimeZoneException(e.Message, e.InnerException);
                }
            }
            else
            {
                throw new TimeZoneException("SetStartDate(Rules) failed: parametr not valid type");
            }

            return (startDateTime);
        }

        /// <summary>
        /// Zone counterpart of the rule overload: builds the moment a zone line stops applying from
        /// its until fields.
        /// </summary>
        static DateTime SetStartEndDates(TzZone tzr)
        {
            if (null == tzr)
                throw new TimeZoneException("SetStartDate(Zones) failed: parametr contained invalid data");

            DateTime startDateTime = new DateTime();

            if (tzr != null)
            {
                //
                //  need to handle possibilities of an unrealistic start / stop dates like
                //              11/3/3071
                //              
                int holdDay = tzr.UntilDay; // use this as default / holder to work thru the cal

                //
                //  determine if from is ranged or assigned to a single rule / range
                int holdUntilYear = (int.MaxValue == tzr.UntilYear ? DateTime.MaxValue.Year : tzr.UntilYear);

                if (-1 == tzr.UntilDay)
                {
                    //
                    //  fix to C# rules to enforce absolute dates
                    holdDay = GetLastDay(holdUntilYear, (int)tzr.UntilMonth, tzr.UntilDay_DayOfWeek.Value).Day;
                }

                try
                {
                    startDateTime = new DateTime(holdUntilYear, (int)tzr.UntilMonth, holdDay, tzr.UntilTime.Hours, tzr.UntilTime.Minutes, tzr.UntilTime.Seconds);
                }
                catch (Exception e)
                {
                    throw new TimeZoneException(e.Message, e.InnerException);
                }
            }
            else
            {
                throw new TimeZoneException("SetStartDate(Zones) failed: parametr not valid type");                
            }

            return (startDateTime);
        }

        /// <summary>
        /// Uses a midnight time part, so the result carries the date alone.
        /// </summary>
        public static DateTime GetLastDay(int year, int month, DayOfWeek dayOfWeek)
        {
            return GetLastDay(year, month, dayOfWeek, new DateTime(1, 1, 1, 0, 0, 0));
        }

        /// <summary>
        /// Starts from the month's last day and steps back one day at a time until the weekday
        /// matches, taking at most six steps. E.g. October 2023 ends on Tuesday the 31st, so asking
        /// for Sunday steps back two days to the 29th. Only the hour, minute and second of timePart
        /// are copied.
        /// </summary>
        public static DateTime GetLastDay(int year, int month, DayOfWeek dayOfWeek, DateTime timePart)
        {
            GregorianCalendar cal = new GregorianCalendar();
            // GetDaysInMonth accounts for leap years; e.g. February 2024 starts from the 29th.
            DateTime date = new DateTime(year, month, cal.GetDaysInMonth(year, month));

            while (date.DayOfWeek != dayOfWeek)
            {
                date = date.AddDays(-1);
            }

            return new DateTime(date.Year, date.Month, date.Day, timePart.Hour, timePart.Minute, timePart.Second);
        }


        /// <summary>
        /// Returns the pairs read from the map file in windowsToOlsonMapDir, and sets the ref
        /// argument to the static friendlyNamesDictionary object itself, so later reads show up
        /// through it too.
        /// </summary>
        public static List<WindowsToOlson_NameMap> GetWindowsToOlsonNameMap(String windowsToOlsonMapDir, ref Dictionary<int, OlsonTimeZoneInfo> friendlyNameListFromOlsonMapfile)
        {
            List<WindowsToOlson_NameMap> windowstoOlsonNameMap = new List<WindowsToOlson_NameMap>();

            ReadWindowsToOlsonNameMapFile(windowsToOlsonMapDir, ref windowstoOlsonNameMap);

            friendlyNameListFromOlsonMapfile = friendlyNamesDictionary;

            return windowstoOlsonNameMap;
        }


        static void ReadWindowsToOlsonNameMapFile(String dir, ref List<WindowsToOlson_NameMap> wtom)
        {
            DirectoryInfo dinfo = new DirectoryInfo(dir);
            // Expects a file named exactly "mapfile" in dir; when there is none, dfiles[0] throws
            // IndexOutOfRangeException.
            FileInfo[] dfiles = dinfo.GetFiles("mapfile");
            string[] ilines = File.ReadAllLines(dfiles[0].FullName);

            // Next friendly-name key, advanced once per accepted line.
            int friendly_index = 0;

            foreach (string line in ilines)
            {
                // A '#' anywhere on a line skips the whole line, not just the text after it.
                if (line.Contains("#"))
                    continue;

                if (string.IsNullOrEmpty(line))
                    continue;

                // Tab-separated, with the Windows name first and the Olson name second, both
                // stripped of double quotes. Extra columns are ignored, and a line without a tab
                // throws at warr[1] before anything is recorded for it.
                string[] warr = line.Split('\t');
                string windows = warr[0].Replace("\"", string.Empty);
                string olson = warr[1].Replace("\"", string.Empty);

                // Each accepted line takes the next index even when its Windows name repeats an
                // earlier one.
                friendly_index = BuildFriendlyNameList(friendly_index, windows);

                wtom.Add(new WindowsToOlson_NameMap(olson, windows));
            }
            
        }

        /// <summary>
        /// Stores a new entry at key x and returns x + 1 as the next key.
        /// </summary>
        private static int BuildFriendlyNameList(int x, string windows)
        {
            OlsonTimeZoneInfo tmpZone = new OlsonTimeZoneInfo();
            tmpZone._index = x;
            tmpZone._displayName = windows;

            // The dictionary is static and shared. Reading the map file a second time replaces the
            // entries under the same keys.
            friendlyNamesDictionary[x] = tmpZone;

            // The returned value becomes the caller's counter, giving consecutive keys 0, 1, 2 and
            // so on.
            x++;

            return x;
        }


        #region Olson/Toolkit Date/Time Conversion Functions
        /// <remarks>working</remarks>
        public static DateTime OlsonConvertTimeZoneToTimeZone(DateTime time,
                                                            string zoneSource, string zoneDestination,
                                                            List<OlsonTimeZoneRules> rules, List<OlsonTimeZones> zones)
        {
            // Converts through UTC: source local time to UTC, then UTC to destination local time,
            // each step using its own zone's offset and DST.
            DateTime dtUtc = OlsonConvertTimeZoneToUtc(time, zoneSource, rules, zones);
            DateTime dtReturn = OlsonConvertUtcToTimeZone(dtUtc, zoneDestination, rules, zones);

            return dtReturn;
        }

        /// <summary>
        /// Takes a DateTime in the Timezone with the Olson name and converts it to UTC
        /// </summary>
        /// <param name="localDateTime">DateTime defined in the Timezone with the Olson name</param>
        /// <param name="zone">Olson name</param>
        /// <returns>DateTime in UTC</returns>
        /// <remarks>working</remarks>
        public static DateTime OlsonConvertTimeZoneToUtc(DateTime localDateTime,
                                                        string zone,
                                                        List<OlsonTimeZoneRules> rules,
                                                        List<OlsonTimeZones> zones)
        {
            //
            //  this function converts local timezone back to UTC
            //  example:  My local timezone is MC, I want to convert today's date to UTC

            DateTime saveUtcDateTime  = new DateTime();             //  is used to determine year from tbl.  holds final selected year.
            DateTime utcDateTime      = new DateTime();            //  holds the tz zoned datetime
            // double.MinValue means no offset has been chosen yet; if no zone entry matches, it
            // stays so and the AddSeconds below throws ArgumentOutOfRangeException.
            double   saveUtcOffsetInSeconds = double.MinValue;
            double   saveRuleDstOffsetInSeconds = 0;


            //
            //  find our zone
            //
            List<OlsonTimeZones> fixedZones = zones.FindAll(z => z.ZoneName.Equals(zone) && z.ZoneValidUntilThisDateTime >= localDateTime.AddSeconds(z.UtcOffsetInSeconds));

            // The entries are in time order, so the first one still valid is the one in force:
            // its offset is taken, as its rules are below.
            fixedZones.ForEach(z => saveUtcOffsetInSeconds = saveUtcOffsetInSeconds == double.MinValue ? z.UtcOffsetInSeconds : saveUtcOffsetInSeconds);
            
            saveUtcDateTime = localDateTime.AddSeconds(saveUtcOffsetInSeconds);

            //
            //  now figure out if current zone at current zoneLocal year has a SAVE / DST
            //
            List<OlsonTimeZoneRules> zoneRules = rules.FindAll(rule => rule.RuleName.Equals(fixedZones[0].RuleName));

            // The DST test runs on the local time itself: the rule start and end dates are local
            // wall-clock times.
            saveRuleDstOffsetInSeconds = GetOffsetForTimeZoneToUtc(localDateTime, zoneRules);

            // Subtracting the offset plus the save turns local time into UTC; e.g. offset -18000
            // with save 3600 turns 12:00 local into 12:00 + 14400 s = 16:00 UTC. Rebuilding from
            // Ticks gives DateTimeKind.Unspecified.
            utcDateTime = new DateTime(localDateTime.AddSeconds(-(saveUtcOffsetInSeconds + saveRuleDstOffsetInSeconds)).Ticks);

            return utcDateTime;
        }


        /// <summary>
        /// Takes a UTC DateTime and Converts it to the Timezone with the Olson name
        /// </summary>
        /// <param name="utcDateTime">DateTime defined in UTC</param>
        /// <param name="zone">Olson name</param>
        /// <returns>DateTime in local Timezone</returns>
        /// <remarks>working</remarks>
        public static DateTime OlsonConvertUtcToTimeZone(DateTime utcDateTime,
                                                        string zone,
                                                        List<OlsonTimeZoneRules> rules, 
                                                        List<OlsonTimeZones> zones)
        {
            // Becomes the zone's local time: standard time from SearchTimeZoneTables, later with
            // the DST save added.
            DateTime saveUtcDateTime      = new DateTime();            //  holds the tz zoned datetime

			double   saveUtcOffsetInSeconds = double.MinValue;
							
			int      fromYear;
			int      toYear;
			
			//
			//  place to hold 1st stage dudes
			//
			List<OlsonTimeZoneRules> rules1 = SearchTimeZoneTables(ref utcDateTime, zone, ref saveUtcDateTime, ref saveUtcOffsetInSeconds, rules, zones);

			// With no rules for the zone, local standard time is returned with no DST.
			if (rules1.Count > 0)
			{
				//
				//  need these dudes to pass onto stage 2
				//
				List<OlsonTimeZoneRules> rules2;
				
				// Stage one picks the rules for the local year and moves their transition dates
				// into that year; saveUtcDateTime comes back unchanged.
				saveUtcDateTime = RulesPreProcessorStageOne(saveUtcDateTime, rules1, out fromYear, out toYear, out rules2);

                if (rules2.Count > 0)
                {
                    DateTime startDST_Date;
                    DateTime endDST_Date;

                    List<OlsonTimeZoneRules> rules3;

                    // Stage two finds the DST window and shifts it by a year when it spans New
                    // Year.
                    saveUtcDateTime = RulesPreProcessorStageTwo(saveUtcDateTime, rules2, out startDST_Date, out endDST_Date, out rules3);

                    FinalizeUtcToTimeZoneConversion(ref saveUtcDateTime, ref startDST_Date, ref endDST_Date, rules3);
                }
			}

			return saveUtcDateTime;
        }

        private static List<OlsonTimeZoneRules> SearchTimeZoneTables(ref DateTime utcDateTime, string zone, ref DateTime saveUtcDateTime, ref double saveUtcOffsetInSeconds, List<OlsonTimeZoneRules> TblTimeZoneRules, List<OlsonTimeZones> TblTimeZoneZones)
        {
            // A ref parameter cannot be used inside a lambda, so the value is copied for the
            // FindAll filter.
            DateTime holdUtcDateTime = utcDateTime;

            //
            //  find our zones that we want to work on
            //
            List<OlsonTimeZones> zones = TblTimeZoneZones.FindAll(z => z.ZoneName.Equals(zone) && z.ZoneValidUntilThisDateTime >= holdUtcDateTime.AddSeconds(z.UtcOffsetInSeconds));

            // The first entry still valid is the one in force, the one whose rules are taken below.
            foreach (OlsonTimeZones z in zones)
            {
                saveUtcOffsetInSeconds = saveUtcOffsetInSeconds == double.MinValue ? z.UtcOffsetInSeconds : saveUtcOffsetInSeconds;
            }

            //
            //  1st add UtcOffsetInSeconds_fromUTC to the parameter
            //
            saveUtcDateTime = utcDateTime.AddSeconds(saveUtcOffsetInSeconds);

            //
            //  Now look for requested rules
            //

            List<OlsonTimeZoneRules> rules1 = TblTimeZoneRules.FindAll(rule => rule.RuleName.Equals(zones[0].RuleName));

            return rules1;
        }

        /// <summary>
        /// Among rules whose inclusive year span contains the date's year, keeps the largest
        /// FromYear and the largest ToYear. E.g. spans 1967-2006 and 2007-9999 with year 2015 give
        /// 2007 and 9999. If no span contains the year, both stay 0.
        /// </summary>
        private static void GetValidYearRanges(DateTime saveUtcDateTime, List<OlsonTimeZoneRules> rules1, out int fromYear, out int toYear)
        {
            fromYear = 0;
            toYear   = 0;

            foreach (OlsonTimeZoneRules rule in rules1)
            {
                if (rule.FromYear <= saveUtcDateTime.Year && rule.ToYear >= saveUtcDateTime.Year)
                {
                    fromYear = fromYear < rule.FromYear ? rule.FromYear : fromYear;
                    toYear   = toYear   < rule.ToYear   ? rule.ToYear   : toYear;
                }
            }
        }

        /// <summary>
        /// For each rule whose FromYear or ToYear matches, computes its transition moment in the
        /// year of saveUtcDateTime and writes it back onto the rule with StartDST and EndDST. These
        /// are the objects held in the caller's rule table, so the changes persist there.
        /// </summary>
        private static List<OlsonTimeZoneRules> ParseAndSaveRules(ref DateTime saveUtcDateTime, List<OlsonTimeZoneRules> rules1, int fromYear, int toYear)
        {
            DateTime holdDateTime = new DateTime();

            List<OlsonTimeZoneRules> rules0 = new List<OlsonTimeZoneRules>();

            foreach (OlsonTimeZoneRules rule in rules1.FindAll(rule => rule.FromYear == fromYear || rule.ToYear == toYear))
            {
                holdDateTime = rule.RuleValidFromThisDateTime;  // start with the assupmption that this dater is valid

                // StartDay -1 means the last given weekday of the month, keeping the stored time
                // of day.
                if (-1 == rule.StartDay)
                {
                    //
                    //  fix to C# rules to enforce absolute dates
                    holdDateTime = GetLastDay(saveUtcDateTime.Year, rule.StartMonthNumeric, rule.StartDay_DayOfWeek.Value, rule.RuleValidFromThisDateTime);
                }
                else
                {
                    holdDateTime = new DateTime(saveUtcDateTime.Year, rule.StartMonthNumeric, rule.StartDay, rule.RuleValidFromThisDateTime.Hour, rule.RuleValidFromThisDateTime.Minute, rule.RuleValidFromThisDateTime.Second);

                    // A fixed day paired with a weekday means the first such weekday on or after
                    // that day; e.g. March, day 8, Sunday in 2016: March 8 is a Tuesday, so it
                    // steps forward to Sunday March 13.
                    if (rule.StartDay_DayOfWeek.HasValue)
                    {
                        while (holdDateTime.DayOfWeek != rule.StartDay_DayOfWeek.Value)
                        {
                            holdDateTime = holdDateTime.AddDays(1);
                        }
                    }
                }

                // A positive save marks a DST start; a zero or negative save marks the return to
                // standard time.
                rule.StartDST = rule.SaveTimeInSeconds > 0;
                rule.EndDST   = !rule.StartDST;
                rule.RuleValidFromThisDateTime = holdDateTime;

                rules0.Add(rule);
            }

            return rules0;
        }

        /// <summary>
        /// Start rules give the earliest start and the other rules the latest end; each rule's date
        /// is overwritten with the running minimum or maximum seen so far. With no start rules the
        /// start stays 1 Jan 9999; with no end rules the end stays DateTime.MinValue.
        /// </summary>
        private static void GetDSTRange(List<OlsonTimeZoneRules> rules2, out DateTime startDST_Date, out DateTime endDST_Date, out List<OlsonTimeZoneRules> rules3)
        {
            startDST_Date = new DateTime(9999, 1, 1);
            endDST_Date   = DateTime.MinValue;

            rules3 = new List<OlsonTimeZoneRules>();

            foreach (OlsonTimeZoneRules rule2 in rules2)
            {
                if (rule2.StartDST)
                {
                    startDST_Date = rule2.RuleValidFromThisDateTime <= startDST_Date ? rule2.RuleValidFromThisDateTime : startDST_Date;
                    rule2.RuleValidFromThisDateTime = startDST_Date;
                }
                else
                {
                    endDST_Date = rule2.RuleValidFromThisDateTime >= endDST_Date ? rule2.RuleValidFromThisDateTime : endDST_Date;
                    rule2.RuleValidFromThisDateTime = endDST_Date;
                }

                rules3.Add(rule2);
            }
        }

        private static DateTime RulesPreProcessorStageOne(DateTime saveUtcDateTime, List<OlsonTimeZoneRules> zoneRules,out int fromYear, out int toYear, out List<OlsonTimeZoneRules> rules2)
        {
            GetValidYearRanges(saveUtcDateTime, zoneRules, out fromYear, out toYear);

            // Out parameters cannot be used inside a lambda, so the years are copied before
            // filtering.
            int holdFromYear = fromYear;
            int holdToYear   = toYear;

            // With years 2007 and 9999, both the spring and the autumn 2007-9999 rules pass; with
            // both years 0, only rules whose FromYear or ToYear is 0 pass.
            List<OlsonTimeZoneRules> rules1 = zoneRules.FindAll(rule => rule.FromYear == holdFromYear || rule.ToYear == holdToYear);

            rules2 = ParseAndSaveRules(ref saveUtcDateTime, rules1, holdFromYear, holdToYear);

            return saveUtcDateTime;
        }

        private static DateTime RulesPreProcessorStageTwo(DateTime saveUtcDateTime, List<OlsonTimeZoneRules> rules2, out DateTime startDST_Date, out DateTime endDST_Date, out List<OlsonTimeZoneRules> rules3)
        {
            //
            //  need to picvk up these dudes: rule2:	FromYear|	ToYear|	SaveTimeInSeconds|	StartDST   |	EndDST   |   RuleValidFromThisDateTime
            //                                    	1965	  9999	3600	                      TRUE         6/6/1965 2:00:00  (DST start)
            //                                    	1965	  9999	0	                          FALSE	       6/2/1966 2:00:00  (DST End)
            //
            GetDSTRange(rules2, out startDST_Date, out endDST_Date, out rules3);

            // A start later than the end means the DST period crosses New Year. E.g. start 4 Oct
            // 2015 and end 5 Apr 2015: for 1 Dec 2015 the end moves to 5 Apr 2016, and for 1 Feb
            // 2015 the start moves to 4 Oct 2014, so both dates fall inside their windows, while 1
            // Jun 2015 stays outside.
            if (startDST_Date.Ticks > endDST_Date.Ticks)
            {
                if (saveUtcDateTime.Ticks > startDST_Date.Ticks)
                    endDST_Date = endDST_Date.AddYears(1);
                else
                    startDST_Date = startDST_Date.AddYears(-1);
            }

            return saveUtcDateTime;
        }

        /// <summary>
        /// Runs both stages on the local time and returns the save in seconds to subtract, or 0
        /// when the zone has no rules or none pass stage one.
        /// </summary>
        private static double GetOffsetForTimeZoneToUtc(DateTime saveUtcDateTime, List<OlsonTimeZoneRules> zoneRules)
        {
			int      fromYear;
			int      toYear;

            double saveRuleDstOffsetInSeconds = 0;

            //
            //  if a rule exists, need to see which years...
            //
            if (zoneRules.Count > 0)
			{
				//
				//  need to see if current year has a SavtTimeInSeconds
				//
				//  place to hold 1st stage dudes
				//
				List<OlsonTimeZoneRules> rules1;

                saveUtcDateTime = RulesPreProcessorStageOne(saveUtcDateTime, zoneRules, out fromYear, out toYear, out rules1);

                if (rules1.Count > 0)
                {
                    DateTime startDST_Date;
                    DateTime endDST_Date;

                    List<OlsonTimeZoneRules> rules2;

                    saveUtcDateTime = RulesPreProcessorStageTwo(saveUtcDateTime, rules1, out startDST_Date, out endDST_Date, out rules2);
                    FinalizeTimeZoneToUtcConversion(ref saveUtcDateTime, ref saveRuleDstOffsetInSeconds, ref startDST_Date, ref endDST_Date, rules2);
                }
			}

            return saveRuleDstOffsetInSeconds;
        }

        /// <summary>
        /// Inside the window, each start rule whose years include the date adds its save; outside,
        /// matching end rules add theirs, which is at most 0. E.g. 11:00 on 1 Jul with a window
        /// from 8 Mar 02:00 to 1 Nov 02:00 and save 3600: the end is checked as 01:00, 11:00 is
        /// inside, and the result is 12:00. The caller only gets here with rules, so Max has
        /// values.
        /// </summary>
        private static void FinalizeUtcToTimeZoneConversion(
                                                            ref DateTime saveUtcDateTime,
                                                            ref DateTime startDST_Date,
                                                            ref DateTime endDST_Date,
                                                            List<OlsonTimeZoneRules> rules3)
        {
            // Local standard time is compared with wall-clock dates: DST ends at the end date less its save.
            if (saveUtcDateTime.Ticks >= startDST_Date.Ticks && saveUtcDateTime.Ticks < endDST_Date.AddSeconds(-rules3.Max(rule => rule.SaveTimeInSeconds)).Ticks)
            {
                foreach (OlsonTimeZoneRules rule in rules3)
                {
                    if (rule.StartDST &&
                        saveUtcDateTime.Year >= rule.FromYear &&
                        saveUtcDateTime.Year <= rule.ToYear)
                    {
                        saveUtcDateTime = saveUtcDateTime.AddSeconds(rule.SaveTimeInSeconds);
                    }
                }
            }

            //
            //  else <= -- no dst
            //
            else
            {
                foreach (OlsonTimeZoneRules rule in rules3)
                {
                    if (rule.EndDST &&
                        saveUtcDateTime.Year >= rule.FromYear &&
                        saveUtcDateTime.Year <= rule.ToYear)
                    {
                        saveUtcDateTime = saveUtcDateTime.AddSeconds(rule.SaveTimeInSeconds);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the UTC-to-local step, this assigns rather than adds, so the last matching rule
        /// wins, and the window end is not reduced by the save. Only saveRuleDstOffsetInSeconds is
        /// changed; the date and window arguments are only read.
        /// </summary>
        private static void FinalizeTimeZoneToUtcConversion(
                                                            ref DateTime saveUtcDateTime,
                                                            ref double   saveRuleDstOffsetInSeconds,
                                                            ref DateTime startDST_Date,
                                                            ref DateTime endDST_Date,
                                                            List<OlsonTimeZoneRules> rules3)
        {
            // E.g. 12:00 local on 1 Jul within 8 Mar 02:00 to 1 Nov 02:00 picks the start rule's
            // 3600.
            if (saveUtcDateTime.Ticks >= startDST_Date.Ticks && saveUtcDateTime.Ticks < endDST_Date.Ticks)
            {
                foreach (OlsonTimeZoneRules rule in rules3)
                {
                    if (rule.StartDST &&
                        saveUtcDateTime.Year >= rule.FromYear &&
                        saveUtcDateTime.Year <= rule.ToYear)
                    {
                        saveRuleDstOffsetInSeconds = rule.SaveTimeInSeconds;
                    }
                }
            }
            //
            //  else <= -- no dst
            //
            else
            {
                foreach (OlsonTimeZoneRules rule in rules3)
                {
                    if (rule.EndDST &&
                        saveUtcDateTime.Year >= rule.FromYear &&
                        saveUtcDateTime.Year <= rule.ToYear)
                    {
                        saveRuleDstOffsetInSeconds = rule.SaveTimeInSeconds;
                    }
                }
            }
        }
        #endregion //Olson/Toolkit Date/Time Conversion Functions
    }

    #endregion // Method Members
}
