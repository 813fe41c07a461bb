/*
 * Tests conversion between UTC and named Olson zones, both through TimeZoneData by zone name and
 * through OlsonTimeZoneInfo on rule and zone tables read from small tz source texts. Before any
 * test of the class runs, the static constructor copies the shipped tz data and Windows-to-Olson
 * map into the folders named by the DestinationDir, TzDataDir and WindowsToOlsonMapDir settings.
 * ReadTables writes a one-zone text into a fresh temporary folder and reads it with a map from the
 * Windows name "Test". The map reader test checks which lines are kept and how quotes are handled.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using CTI.emPulse.Business;
using PublicDomain;
using TimezoneFunctions.Business_Objects;
using TimezoneFunctions.TimeZoneInfo;
using Xunit;

namespace Tests.TimezoneFunctions
{
    public class TimezoneFunctionsTests
    {
        // Fills DestinationDir (Tests.dll.config) with the shipped tz data, as CopyOlsonFiles does for the programs.
        static TimezoneFunctionsTests()
        {
            var shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "002_TimezoneFunctions", "OlsonTimeZone");
            foreach (var dir in new[] { "TzDataDir", "WindowsToOlsonMapDir" })
            {
                // DestinationDir and the folder setting are joined by plain string concatenation,
                // so DestinationDir must end in a path separator.
                var target = ConfigurationManager.AppSettings["DestinationDir"] + ConfigurationManager.AppSettings[dir];
                Directory.CreateDirectory(target);
                foreach (var file in Directory.GetFiles(Path.Combine(shipped, ConfigurationManager.AppSettings[dir])))
                    File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
            }
        }

        private static string TempDir(string file, string text)
        {
            // A random folder per call keeps tests that write the same file name, such as "test",
            // apart.
            var dir = Path.Combine(Path.GetTempPath(), "tz_" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, file), text);
            return dir;
        }

        // Reads tz source text holding one zone, mapped from the Windows name "Test", as the programs read the tz data.
        private static void ReadTables(string tzText, string zone, out List<OlsonTimeZoneRules> tblRules, out List<OlsonTimeZones> tblZones)
        {
            var rules = new List<TzDatabase.TzRule>();
            var zones = new List<TzDatabase.TzZone>();
            var links = new List<string[]>();
            tblRules = null;
            tblZones = null;
            // The lists start empty and both tables null; the tables come back through ref and are
            // what the conversions below are given.
            OlsonTimeZoneInfo.ReadOlsonTimeZoneDB(TempDir("test", tzText), ref rules, ref zones, ref links, ref tblRules, ref tblZones, new Dictionary<string, string> { { "Test", zone } });
        }

        [Fact]
        public void ConvertsBothWaysAcrossTheDstChanges()
        {
            // New York: EDT from 2026-03-08 02:00 local, EST again from 2026-11-01 02:00 local (01:00 comes twice).
            Assert.Equal(new DateTime(2026, 3, 8, 1, 0, 0), TimeZoneData.ConvertUtcToTimeZone(new DateTime(2026, 3, 8, 6, 0, 0), "America/New_York"));
            // The spring change at 02:00 EST is 07:00 UTC, so 08:00 UTC falls under EDT (UTC−4)
            // and gives 04:00, while 06:00 UTC above is still EST and gives 01:00.
            Assert.Equal(new DateTime(2026, 3, 8, 4, 0, 0), TimeZoneData.ConvertUtcToTimeZone(new DateTime(2026, 3, 8, 8, 0, 0), "America/New_York"));
            Assert.Equal(new DateTime(2026, 3, 8, 8, 0, 0), TimeZoneData.ConvertTimeZoneToUtc(new DateTime(2026, 3, 8, 4, 0, 0), "America/New_York"));
            // The autumn change at 02:00 EDT is 06:00 UTC, so 06:30 UTC is already EST and gives
            // the second 01:30.
            Assert.Equal(new DateTime(2026, 11, 1, 1, 30, 0), TimeZoneData.ConvertUtcToTimeZone(new DateTime(2026, 11, 1, 6, 30, 0), "America/New_York"));
            // 02:00 local after the fall back is EST, so adding 5 hours gives 07:00 UTC.
            Assert.Equal(new DateTime(2026, 11, 1, 7, 0, 0), TimeZoneData.ConvertTimeZoneToUtc(new DateTime(2026, 11, 1, 2, 0, 0), "America/New_York"));
        }

        [Fact]
        public void ConvertsBothWaysInAZoneWithoutDst()
        {
            // Phoenix stays at UTC−7 all year, so July noon UTC is 05:00.
            Assert.Equal(new DateTime(2026, 7, 1, 5, 0, 0), TimeZoneData.ConvertUtcToTimeZone(new DateTime(2026, 7, 1, 12, 0, 0), "America/Phoenix"));
            Assert.Equal(new DateTime(2026, 7, 1, 12, 0, 0), TimeZoneData.ConvertTimeZoneToUtc(new DateTime(2026, 7, 1, 5, 0, 0), "America/Phoenix"));
        }

        [Fact]
        public void ReadsADowOnOrBeforeRule()
        {
            ReadTables("Rule\tT\t2020\tmax\t-\tMar\tlastFri\t2:00\t1:00\tS\n" +
                       "Rule\tT\t2020\tmax\t-\tOct\tSat<=30\t2:00\t0\t-\n" +
                       "Zone\tTest/Zone\t2:00\tT\tEE%sT\n", "Test/Zone", out var tblRules, out var tblZones);

            // The last Saturday on or before 2026-10-30 is the 24th.
            Assert.Equal(new DateTime(2026, 10, 23, 15, 0, 0), OlsonTimeZoneInfo.OlsonConvertUtcToTimeZone(new DateTime(2026, 10, 23, 12, 0, 0), "Test/Zone", tblRules, tblZones));
            // By noon UTC on the 24th the 02:00 change has passed and the save is 0, leaving the
            // 2:00 standard offset (14:00); a day earlier the lastFri rule's extra hour still
            // applies (15:00).
            Assert.Equal(new DateTime(2026, 10, 24, 14, 0, 0), OlsonTimeZoneInfo.OlsonConvertUtcToTimeZone(new DateTime(2026, 10, 24, 12, 0, 0), "Test/Zone", tblRules, tblZones));
        }

        [Fact]
        public void ConvertsBothWaysBeforeAZoneRaisedItsOffset()
        {
            // The tab-led second line has no zone name and continues Test/Shift; the first entry's
            // until date, 2024 Jan 1, ends it.
            ReadTables("Zone\tTest/Shift\t1:00\t-\tX\t2024 Jan 1\n" +
                       "\t\t\t2:00\t-\tY\n", "Test/Shift", out var tblRules, out var tblZones);

            // Before 2024 the zone's first entry, UTC+1, is in force; after it, UTC+2.
            Assert.Equal(new DateTime(2023, 6, 1, 13, 0, 0), OlsonTimeZoneInfo.OlsonConvertUtcToTimeZone(new DateTime(2023, 6, 1, 12, 0, 0), "Test/Shift", tblRules, tblZones));
            // The reverse conversion also uses the first entry: 13:00 local minus 1 hour.
            Assert.Equal(new DateTime(2023, 6, 1, 12, 0, 0), OlsonTimeZoneInfo.OlsonConvertTimeZoneToUtc(new DateTime(2023, 6, 1, 13, 0, 0), "Test/Shift", tblRules, tblZones));
            Assert.Equal(new DateTime(2026, 6, 1, 14, 0, 0), OlsonTimeZoneInfo.OlsonConvertUtcToTimeZone(new DateTime(2026, 6, 1, 12, 0, 0), "Test/Shift", tblRules, tblZones));
        }

        [Fact]
        public void MapReaderSkipsCommentLinesAndStripsQuotes()
        {
            var dir = TempDir("mapfile", "# Windows name\tOlson name\n" +
                                         "\"(UTC-05:00) Eastern Time (US & Canada)\"\t\"America/New_York\"\n" +
                                         "(UTC) Old #2\tEtc/UTC\n" +
                                         "(UTC+09:00) Osaka, Sapporo, Tokyo\tAsia/Tokyo\n");
            Dictionary<int, OlsonTimeZoneInfo> names = null;

            var map = OlsonTimeZoneInfo.GetWindowsToOlsonNameMap(dir, ref names);

            // Of the three lines after the # line, the one with # inside its Windows name is not
            // in the map either, so index 1 is the Tokyo line.
            Assert.Equal(2, map.Count);
            Assert.Equal("(UTC-05:00) Eastern Time (US & Canada)", map[0].WindowsName);
            Assert.Equal("America/New_York", map[0].OlsonName);
            Assert.Equal("Asia/Tokyo", map[1].OlsonName);
            // The names dictionary is keyed by the same index as the map.
            Assert.Equal("(UTC+09:00) Osaka, Sapporo, Tokyo", names[1].DisplayName);
        }
    }
}
