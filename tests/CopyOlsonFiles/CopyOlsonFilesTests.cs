/*
 * Tests CopyOlsonFiles.exe end to end. Each test builds a temporary source tree, MakeSource, with
 * an OlsonTimeZone folder holding tzdata and WindowsToOlsonMap. It then runs a fresh copy of the
 * program under mono from that folder, with a written config that names the destination, and
 * checks the exit code and the files left behind. One test expects both folders to be copied
 * without the .scc file; the other puts a plain file where the destination folder should be and
 * expects exit code 1.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests.CopyOlsonFiles
{
    public class CopyOlsonFilesTests
    {
        // Runs CopyOlsonFiles.exe from a copy beside its own config, the way the program starts.
        private static int RunCopy(string work, string destination)
        {
            var exe = Path.Combine(work, "CopyOlsonFiles.exe");
            File.Copy(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "CopyOlsonFiles.exe"), exe, true);
            // TzDataDir and WindowsToOlsonMapDir hold folder names, not paths, and TzFolderName
            // matches the OlsonTimeZone folder that MakeSource creates under work. The destination
            // is pasted unescaped into a single-quoted attribute, so a path containing a quote or
            // an ampersand would make the config unreadable.
            File.WriteAllText(exe + ".config",
                "<configuration><appSettings>" +
                "<add key='TzDataDir' value='tzdata' /><add key='WindowsToOlsonMapDir' value='WindowsToOlsonMap' />" +
                "<add key='DestinationDir' value='" + destination + "' /><add key='InputDir' value='' />" +
                "<add key='TzFolderName' value='OlsonTimeZone' /><add key='ViewLog' value='true' />" +
                "<add key='OverrideCurrentDir' value='false' /></appSettings></configuration>");
            var start = new ProcessStartInfo("mono", "\"" + exe + "\"") { WorkingDirectory = work, UseShellExecute = false, RedirectStandardOutput = true };
            using (var process = Process.Start(start))
            {
                // The output is read to its end before WaitForExit, so a full pipe cannot block
                // the child while the test waits for it to exit.
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        private static string MakeSource()
        {
            var work = Path.Combine(Path.GetTempPath(), "copyolson_" + Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(work, "OlsonTimeZone", "tzdata"));
            Directory.CreateDirectory(Path.Combine(work, "OlsonTimeZone", "WindowsToOlsonMap"));
            File.WriteAllText(Path.Combine(work, "OlsonTimeZone", "tzdata", "europe"), "Zone X 1:00 - CET\n");
            File.WriteAllText(Path.Combine(work, "OlsonTimeZone", "tzdata", "europe.scc"), "scc");
            File.WriteAllText(Path.Combine(work, "OlsonTimeZone", "WindowsToOlsonMap", "mapfile"), "A\tX\n");
            return work;
        }

        [Fact]
        public void CopiesBothFoldersSkipsSccAndReturnsZero()
        {
            var work = MakeSource();
            // The trailing slash matters because the assertions join the destination and the
            // relative file names by plain string concatenation.
            var destination = Path.Combine(work, "out") + "/";

            Assert.Equal(0, RunCopy(work, destination));
            Assert.True(File.Exists(destination + "tzdata/europe"));
            Assert.True(File.Exists(destination + "WindowsToOlsonMap/mapfile"));
            Assert.False(File.Exists(destination + "tzdata/europe.scc"));
        }

        [Fact]
        public void ReturnsOneWhenTheCopyFails()
        {
            var work = MakeSource();
            File.WriteAllText(Path.Combine(work, "blocked"), "a file where the destination folder should be");

            // A path through an existing file cannot become a folder, so creating the destination
            // fails.
            Assert.Equal(1, RunCopy(work, Path.Combine(work, "blocked") + "/"));
        }
    }
}
