/*
 * Holds one rule line of the Olson tz database: its name, the years it covers, the daylight saving
 * offset in seconds, when in the year it starts, and flags for whether it begins or ends daylight
 * saving time. Each property reads and writes its own backing field, which starts at zero, empty
 * or null until set.
 */
using System;

namespace TimezoneFunctions.Business_Objects {
    /// <summary>
    /// Business object for Olson Timezone rules.
    /// </summary>
    [Serializable()]
    public class OlsonTimeZoneRules {
        //Properties
        public string RuleName { get { return _ruleName; } set { _ruleName = value; } }
        public int FromYear { get { return _fromYear; } set { _fromYear = value; } }
        public int ToYear { get { return _toYear; } set { _toYear = value; } }
        public double SaveTimeInSeconds { get { return _saveTimeInSeconds; } set { _saveTimeInSeconds = value; } }
        public int StartDay { get { return _startDay; } set { _startDay = value; } }
        /// <summary>
        /// Nullable, so a rule with no weekday keeps null rather than Sunday, which is the zero
        /// value of DayOfWeek.
        /// </summary>
        public DayOfWeek? StartDay_DayOfWeek { get { return _startDayDayOfWeek; } set { _startDayDayOfWeek = value; } }
        public int StartMonthNumeric { get { return _startMonthNumeric; } set { _startMonthNumeric = value; } }
        public DateTime RuleValidFromThisDateTime { get { return _fullDateTime; } set { _fullDateTime = value; } }
        public bool StartDST { get { return _startDST; } set { _startDST = value; } }
        public bool EndDST { get { return _endDST; } set { _endDST = value; } }

        //Private Members
        private string    _ruleName = string.Empty;
        private int       _fromYear = 0;
        private int       _toYear = 0;
        private double    _saveTimeInSeconds = 0;
        private int       _startDay = 0;
        private DayOfWeek? _startDayDayOfWeek = null;
        private int       _startMonthNumeric = 0;
        /// <summary>
        /// new DateTime() is DateTime.MinValue (0001-01-01 00:00:00) until a real date is assigned.
        /// </summary>
        private DateTime  _fullDateTime = new DateTime();
        private bool      _startDST = false;
        private bool      _endDST = false;
    }
}
