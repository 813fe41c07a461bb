using System;
using System.Collections.Generic;
using System.Configuration;

using TimezoneFunctions.Business_Objects;
using TimezoneFunctions.TimeZoneInfo;

using TzRule = PublicDomain.TzDatabase.TzRule;
using TzZone = PublicDomain.TzDatabase.TzZone;

namespace CTI.emPulse.Business
{
    /// <summary>
    /// Converts times between UTC and an Olson zone (e.g. "America/New_York"), with the tz data and the
    /// Windows-to-Olson map found at DestinationDir + TzDataDir and DestinationDir + WindowsToOlsonMapDir.
    /// The data is loaded on first use. Returns null when the zone is not in the loaded data.
    /// </summary>
    public static class TimeZoneData
    {
        private static readonly object _lock = new object();
        private static List<OlsonTimeZoneRules> _tblRules;
        private static List<OlsonTimeZones> _tblZones;

        // The conversions change the shared rule objects as they go, so one runs at a time.
        public static DateTime? ConvertTimeZoneToUtc(DateTime localDateTime, string zone)
        {
            lock (_lock)
            {
                if (!IsLoadedZone(zone))
                    return null;

                return OlsonTimeZoneInfo.OlsonConvertTimeZoneToUtc(localDateTime, zone, _tblRules, _tblZones);
            }
        }

        public static DateTime? ConvertUtcToTimeZone(DateTime utcDateTime, string zone)
        {
            lock (_lock)
            {
                if (!IsLoadedZone(zone))
                    return null;

                return OlsonTimeZoneInfo.OlsonConvertUtcToTimeZone(utcDateTime, zone, _tblRules, _tblZones);
            }
        }

        private static bool IsLoadedZone(string zone)
        {
            if (_tblZones == null)
            {
                string destinationDir = ConfigurationManager.AppSettings["DestinationDir"];
                Dictionary<int, OlsonTimeZoneInfo> friendlyNames = null;
                Dictionary<string, string> windowsToOlson = new Dictionary<string, string>();

                foreach (WindowsToOlson_NameMap map in OlsonTimeZoneInfo.GetWindowsToOlsonNameMap(destinationDir + ConfigurationManager.AppSettings["WindowsToOlsonMapDir"], ref friendlyNames))
                    windowsToOlson[map.WindowsName] = map.OlsonName;

                List<TzRule> rules = new List<TzRule>();
                List<TzZone> zones = new List<TzZone>();
                List<string[]> links = new List<string[]>();
                List<OlsonTimeZoneRules> tblRules = null;
                List<OlsonTimeZones> tblZones = null;
                OlsonTimeZoneInfo.ReadOlsonTimeZoneDB(destinationDir + ConfigurationManager.AppSettings["TzDataDir"], ref rules, ref zones, ref links, ref tblRules, ref tblZones, windowsToOlson);
                _tblRules = tblRules;
                _tblZones = tblZones;
            }

            return _tblZones.Exists(z => z.ZoneName == zone);
        }
    }
}
