/*
 * Tests GarmeTor end to end by running the built GarmeTor.exe under mono as a child process in a
 * fresh temp folder. Each run gets a rewritten config aimed at an ArchiveServiceHost instance. The
 * tests then open the single ISO image it writes with DiscUtils' CDReader and check its files,
 * Index.csv, the console output and the CSV files in the server's DataFolder. NewWork records each
 * folder in works so Dispose can delete them when the test ends. The argument parser and the
 * download-link rewriting are called in-process instead, and the installer check runs the
 * InstallUtil build found under Repo.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DiscUtils.Iso9660;
using GarmeTor;
using Tests.Support;
using Xunit;

namespace Tests.GarmeTor
{
    public class GarmeTorTests : IDisposable
    {
        /// <summary>
        /// Every temp folder handed out by NewWork; Dispose deletes each one recursively.
        /// </summary>
        private readonly List<string> works = new List<string>();

        /// <summary>
        /// Output folder of the test assembly; GarmeTor.exe, its config and the assemblies it loads
        /// are taken from here.
        /// </summary>
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Three directory levels above Bin, used to reach the shipped OlsonTimeZone data and the
        /// InstallUtil stub.
        /// </summary>
        private static readonly string Repo = Path.GetFullPath(Path.Combine(Bin, "..", "..", ".."));

        /// <summary>
        /// Runs GarmeTor.exe the way a user does, from a copy beside its own config: the archive
        /// server is the stand-in, the layout folder a fresh one, the tz data the shipped one.
        /// </summary>
        private static string Run(string work, string serverUrl, params string[] args)
        {
            // The exe is copied into work so that the exe.config written beside it is the one mono
            // loads. Overwrite is on because one test calls Run several times with the same
            // folder.
            var exe = Path.Combine(work, "GarmeTor.exe");
            File.Copy(Path.Combine(Bin, "GarmeTor.exe"), exe, true);
            // Only these three exact literals are swapped; text that doesn't match is left as it
            // is. A null serverUrl keeps the default address, as in the /tz run, which needs no
            // server.
            var config = File.ReadAllText(Path.Combine(Bin, "GarmeTor.exe.config"))
                .Replace("http://127.0.0.1:8085/", (serverUrl ?? "http://127.0.0.1:8085") + "/")
                .Replace("/tmp/GarmeTor/ISOLayout/", Path.Combine(work, "layout") + "/")
                .Replace("/tmp/OlsonTimeZone/", Path.Combine(Repo, "002_TimezoneFunctions", "OlsonTimeZone") + "/");
            File.WriteAllText(exe + ".config", config);

            // Each argument is wrapped in double quotes so values with spaces, such as
            // "/startDate:2026-07-01 08:30:00", reach the program as one argument.
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                WorkingDirectory = work, UseShellExecute = false, RedirectStandardOutput = true
            };
            // The exe was copied alone, so its referenced assemblies must still resolve from Bin.
            start.EnvironmentVariables["MONO_PATH"] = Bin;
            // Makes mono map file paths case-insensitively.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(start))
            {
                // Reading stdout to the end before WaitForExit keeps the child from blocking on a
                // full pipe. The exit code isn't checked; callers assert on this text.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        private string NewWork()
        {
            // The random name keeps parallel or repeated runs from sharing a folder.
            var work = Path.Combine(Path.GetTempPath(), "garmetor_" + Path.GetRandomFileName());
            Directory.CreateDirectory(work);
            works.Add(work);
            return work;
        }

        public void Dispose()
        {
            works.ForEach(work => Directory.Delete(work, true));
        }

        /// <summary>
        /// Common arguments for an archive run: UTC zone, volume VOL1, the given credentials and
        /// output folder, followed by any extra switches.
        /// </summary>
        private static string[] Archive(string user, string password, string out_, params string[] more)
        {
            return new[] { "/timezone:Etc/UTC", "/volumeName:VOL1", "/userName:" + user, "/password:" + password, "/imageOutputDirectory:" + out_ }.Concat(more).ToArray();
        }

        /// <summary>The files of the one ISO image in the folder, by name, with their bytes.</summary>
        private static Dictionary<string, byte[]> IsoFiles(string folder)
        {
            // Single() throws unless the folder holds exactly one ISO, so each caller also checks
            // that only one image was written.
            var iso = Directory.GetFiles(folder, "*.iso").Single();
            using (var stream = File.OpenRead(iso))
            {
                // The second argument asks CDReader to read the Joliet names.
                var reader = new CDReader(stream, true);
                // Only the root folder is listed. Keys lose the leading backslash and the ";"
                // version suffix, so "\1001.mp3;1" becomes "1001.mp3". A duplicate name would make
                // ToDictionary throw.
                return reader.GetFiles("\\").ToDictionary(f => f.TrimStart('\\').Split(';')[0], f =>
                {
                    using (var file = reader.OpenFile(f, FileMode.Open))
                    using (var copy = new MemoryStream())
                    {
                        file.CopyTo(copy);
                        return copy.ToArray();
                    }
                });
            }
        }

        /// <summary>
        /// Expected bytes come from the server's sample Media folder, to compare with what landed
        /// in the image.
        /// </summary>
        private static byte[] Sample(string file)
        {
            return File.ReadAllBytes(Path.Combine(ArchiveServiceHost.SampleData, "Media", file));
        }

        [Fact]
        public void ArchiveByDatesWritesTheFilesAndTheirIndexIntoTheIsoAndRecordsItOnTheServer()
        {
            var work = NewWork();
            using (var server = new ArchiveServiceHost())
            {
                // Call 1001's comment holds a double quote.
                var calls = Path.Combine(server.DataFolder, "RecordedCalls.xml");
                // Adds a Comments element to call 1001, so Index.csv must double the embedded
                // quote: a 5" disk is written as "a 5"" disk".
                File.WriteAllText(calls, File.ReadAllText(calls).Replace("<RecordingFileLocation>1001.mp3</RecordingFileLocation>", "<RecordingFileLocation>1001.mp3</RecordingFileLocation><Comments>a 5\" disk</Comments>"));
                var output = Run(work, server.BaseUrl, Archive(ArchiveServiceHost.AdminUser, ArchiveServiceHost.AdminPassword, Path.Combine(work, "out"),
                    "/startDate:2026-03-02", "/endDate:2026-03-03", "/isAdmin:true", "/downloadMessageFiles:true", "/updateArchiveDbTables:true"));

                var files = IsoFiles(Path.Combine(work, "out"));
                // Ordinal sort puts digits before uppercase and uppercase before lowercase, hence
                // "2001.srf.zip" < "Index.csv" < "Messages.xml" < "msg-3001-4001.png". Names
                // ending in 3001.xml are left out of the comparison.
                Assert.Equal(new[] { "1001.mp3", "1004.mp3", "1005.mp3", "2001.srf.zip", "Index.csv", "Messages.xml", "msg-3001-4001.png" },
                    files.Keys.Where(k => !k.EndsWith("3001.xml")).OrderBy(k => k, StringComparer.Ordinal));
                Assert.Equal(Sample("1001.mp3"), files["1001.mp3"]);
                Assert.Equal(Sample("msg-3001-4001.png"), files["msg-3001-4001.png"]);
                var index = System.Text.Encoding.UTF8.GetString(files["Index.csv"]);
                Assert.Contains("\"1005\"", index);
                Assert.Contains(",\"a 5\"\" disk\",", index);
                Assert.Contains("\"1005.mp3\"", index);
                Assert.Contains("\"2001.srf.zip\"", index);
                Assert.Contains("\"msg-3001-4001.png\"", index);
                Assert.DoesNotContain("dObj._rc", index);
                Assert.DoesNotContain("1003.mp3", index);

                var isoName = Path.GetFileName(Directory.GetFiles(Path.Combine(work, "out"), "*.iso").Single());
                // The server's Archives.csv must record the image's full path, and
                // ArchiveLinks.csv must hold a row starting with 2,1005,2001.
                Assert.Contains(Path.Combine(work, "out", isoName), File.ReadAllText(Path.Combine(server.DataFolder, "Archives.csv")));
                Assert.Contains("2,1005,2001,,", File.ReadAllText(Path.Combine(server.DataFolder, "ArchiveLinks.csv")));
                Assert.Contains("Archive link table updated", output);
                // Downloaded media must not be left behind in the layout folder.
                Assert.Empty(Directory.GetFiles(Path.Combine(work, "layout"), "*.mp3"));
            }
        }

        [Fact]
        public void RecycleBinArchiveHoldsTheDeletedCallOnly()
        {
            var work = NewWork();
            using (var server = new ArchiveServiceHost())
            {
                // No dates are given here; the recycle-bin switch selects the calls.
                Run(work, server.BaseUrl, Archive(ArchiveServiceHost.AdminUser, ArchiveServiceHost.AdminPassword, Path.Combine(work, "out"),
                    "/archiveRecycleBin:true", "/isAdmin:true"));

                var files = IsoFiles(Path.Combine(work, "out"));
                Assert.Equal(new[] { "1002.mp3", "Index.csv" }, files.Keys.OrderBy(k => k, StringComparer.Ordinal));
                Assert.Equal(Sample("1002.mp3"), files["1002.mp3"]);
            }
        }

        [Fact]
        public void LastnDaysArchivesTheUsersCallsFromNDaysAgoToYesterday()
        {
            var work = NewWork();
            // Counts the days from 2026-03-02 to today, so /lastnDays reaches back exactly to that
            // date. The expected end is today's midnight minus one second in "s" format; with
            // Etc/UTC, local time and UTC agree.
            var days = (DateTime.Today - new DateTime(2026, 3, 2)).Days;
            using (var server = new ArchiveServiceHost())
            {
                var output = Run(work, server.BaseUrl, Archive(ArchiveServiceHost.AgentUser, ArchiveServiceHost.AgentPassword, Path.Combine(work, "out"),
                    "/lastnDays:" + days));

                Assert.Contains("Start date (UTC):     2026-03-02T00:00:00", output);
                Assert.Contains("End date (UTC):       " + DateTime.Today.AddSeconds(-1).ToString("s"), output);
                var files = IsoFiles(Path.Combine(work, "out"));
                // The agent run has no /downloadMessageFiles, so no Messages.xml or message image
                // is expected.
                Assert.Equal(new[] { "1001.mp3", "1005.mp3", "2001.srf.zip", "Index.csv" }, files.Keys.OrderBy(k => k, StringComparer.Ordinal));
            }
        }

        [Fact]
        public void AVideoListedTwiceIsTakenOnceAndAnotherCallsVideoOfTheSameNameIsKept()
        {
            var work = NewWork();
            using (var server = new ArchiveServiceHost())
            {
                // 2001 is listed twice; 2002, call 1001's, has the same file name.
                var recordings = Path.Combine(server.DataFolder, "ScreenRecordings.xml");
                var text = File.ReadAllText(recordings);
                // entry runs from the first entry to the closing ArrayOf tag, so it spans every
                // entry. Writing entry twice lists each recording twice, and a third copy turns
                // 2001 into 2002, changes its id string and moves it from call 1005 to call 1001.
                var start = text.IndexOf("  <ScreenRecordingForArchival>");
                var entry = text.Substring(start, text.IndexOf("</ArrayOf") - start);
                File.WriteAllText(recordings, text.Replace(entry, entry + entry + entry.Replace(">2001<", ">2002<").Replace("1c2d00002001", "1c2d00002002").Replace(">1005<", ">1001<")));

                Run(work, server.BaseUrl, Archive(ArchiveServiceHost.AgentUser, ArchiveServiceHost.AgentPassword, Path.Combine(work, "out"),
                    "/startDate:2026-03-02", "/endDate:2026-03-03", "/updateArchiveDbTables:true"));

                var links = File.ReadAllText(Path.Combine(server.DataFolder, "ArchiveLinks.csv"));
                // The renamed copy must get its own link for call 1001, while 2001 for call 1005
                // is linked only once.
                Assert.Contains("2,1001,2002,,", links);
                Assert.Single(links.Split('\n'), l => l.StartsWith("2,1005,2001,"));
            }
        }

        [Fact]
        public void TzListsTheZonesTheMapNames()
        {
            var output = Run(NewWork(), null, "/tz");

            // The regex allows any run of spaces between the zone name and its offset label.
            Assert.Matches(@"America/New_York +\(UTC-05:00\) Eastern Time", output);
            Assert.Contains("Asia/Tokyo", output);
        }

        [Fact]
        public void WrongPasswordIsRefusedAndNoImageIsWritten()
        {
            var work = NewWork();
            using (var server = new ArchiveServiceHost())
            {
                var output = Run(work, server.BaseUrl, Archive(ArchiveServiceHost.AdminUser, "wrong", Path.Combine(work, "out"),
                    "/startDate:2026-03-02", "/endDate:2026-03-03"));

                Assert.Contains("Invalid credentials provided, login attempt failed.", output);
                // The output folder must exist yet hold no files; GetFiles would throw if it were
                // missing.
                Assert.Empty(Directory.GetFiles(Path.Combine(work, "out")));
            }
        }

        [Fact]
        public void TheInstallerRefusesARunWithoutTheServerAddressAndLeavesTheConfig()
        {
            var work = NewWork();
            // Copies GarmeTor.exe and every file whose name starts with it, the config included.
            foreach (var file in Directory.GetFiles(Bin, "GarmeTor.exe*"))
                File.Copy(file, Path.Combine(work, Path.GetFileName(file)));
            var config = File.ReadAllText(Path.Combine(work, "GarmeTor.exe.config"));

            var installUtil = Path.Combine(Repo, "stubs", "InstallUtil", "bin", "Release", "InstallUtil.exe");
            // Runs the InstallUtil stub on the copied exe with no parameters; the run must exit
            // with 1, log the missing UXURL parameter to Installation.log and leave the config
            // text unchanged.
            var start = new ProcessStartInfo("mono", "\"" + installUtil + "\" GarmeTor.exe") { WorkingDirectory = work, UseShellExecute = false };
            start.EnvironmentVariables["MONO_PATH"] = Bin;
            using (var process = Process.Start(start))
            {
                process.WaitForExit();
                Assert.Equal(1, process.ExitCode);
            }
            Assert.Contains("\"UXURL\" parameter not specified!", File.ReadAllText(Path.Combine(work, "Installation.log")));
            Assert.Equal(config, File.ReadAllText(Path.Combine(work, "GarmeTor.exe.config")));
        }

        [Fact]
        public void ArgumentsReadEachFormAndNullWhenAbsent()
        {
            // Covers /name:value, -name value, --name=value and a bare /flag, which reads as
            // "true". The "username" lookup against "userName" shows keys match regardless of
            // case; an absent key gives null.
            var cl = new Arguments(new[] { "/startDate:2026-03-02 10:00:00", "-volumeName", "VOL1", "--userName=agent", "/isAdmin", "/imageOutputDirectory:/tmp/out" });

            Assert.Equal("2026-03-02 10:00:00", cl["startDate"]);
            Assert.Equal("VOL1", cl["volumeName"]);
            Assert.Equal("agent", cl["username"]);
            Assert.Equal("true", cl["isAdmin"]);
            Assert.Equal("/tmp/out", cl["imageOutputDirectory"]);
            Assert.Null(cl["password"]);
        }

        [Fact]
        public void DatesAreWholeLocalDaysConvertedToUtcAndAStartAfterTheEndIsRefused()
        {
            var work = NewWork();
            var common = new[] { "/volumeName:V", "/userName:u", "/password:p", "/imageOutputDirectory:" + Path.Combine(work, "out"), "/timezone:America/New_York" };
            using (var server = new ArchiveServiceHost())
            {
                var days = Run(work, server.BaseUrl, common.Concat(new[] { "/startDate:2026-03-02", "/endDate:2026-03-03" }).ToArray());
                // New York is at UTC-05:00 on 2026-03-02, so local midnight is 05:00 UTC and the
                // end day's 23:59:59 becomes 04:59:59 UTC the next day.
                Assert.Contains("Start date (UTC):     2026-03-02T05:00:00", days);
                Assert.Contains("End date (UTC):       2026-03-04T04:59:59", days);

                // With /useTestDateRange the given times are kept instead of being widened to
                // whole days; July is at UTC-04:00, so 08:30 becomes 12:30 UTC.
                var times = Run(work, server.BaseUrl, common.Concat(new[] { "/startDate:2026-07-01 08:30:00", "/endDate:2026-07-01 17:00:00", "/useTestDateRange:true" }).ToArray());
                Assert.Contains("Start date (UTC):     2026-07-01T12:30:00", times);
                Assert.Contains("End date (UTC):       2026-07-01T21:00:00", times);

                var reversed = Run(work, server.BaseUrl, common.Concat(new[] { "/startDate:2026-03-03", "/endDate:2026-03-02" }).ToArray());
                Assert.Contains("Start date greater than end date...", reversed);
                // A reversed range must stop the run before the parameters are printed.
                Assert.DoesNotContain("Working parameters", reversed);
            }
        }

        [Fact]
        public void DownloadLinksAreRewrittenForTheRecorder()
        {
            // The userportal path becomes callrecorder, rcd becomes the given name eid,
            // "TildeCode" becomes "~", the surrounding quote and trailing space are dropped and
            // "&u=" is appended.
            Assert.Equal("http://host/callrecorder/Download.aspx?eid=Xk1~Q&u=",
                Program.UpdatePathForBackCompatibility("\"http://host/userportal/Download.aspx?rcd=Xk1TildeCodeQ\" ", "eid"));
            // Matching works regardless of case ("UserPortal", "SRF"); sid becomes sidz and SRF
            // becomes scr when no parameter name is given.
            Assert.Equal("http://host/callrecorder/ScreenRecording.aspx?sidz=2001&scr=3f2b&u=",
                Program.UpdatePathForBackCompatibility("http://host/UserPortal/ScreenRecording.aspx?sid=2001&SRF=3f2b"));
        }
    }
}
