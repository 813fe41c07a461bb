/*
 * Starts the program with a time-zone folder the constructor builds in the work folder, then
 * checks what the window shows at start, what the end of a run saves to the config, and how the
 * time-zone library is restored from an ISO image or updated from a zip placed beside the
 * executable. One static Step method runs on the window's thread and dispatches on a step name
 * packed with its value as "step|value" in ArchiveClientApp.Value. Dispose deletes the files
 * placed beside the executable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DiscUtils.Iso9660;
using Ionic.Zip;
using Tests.Support;
using Xunit;

namespace Tests.PelroNo
{
    // The program runs as ArchiveClientApp starts it, with a time-zone folder the test makes.
    public class ArchiveClientFormTests : IDisposable
    {
        private readonly ArchiveClientApp app = new ArchiveClientApp();

        public ArchiveClientFormTests()
        {
            // tzdata stays empty here. The mapfile's lines pair a Windows name and a zone,
            // separated by a tab, and the window lists only the two names that follow the '#'
            // line.
            Directory.CreateDirectory(Path.Combine(app.Work, "tzdata"));
            Directory.CreateDirectory(Path.Combine(app.Work, "WindowsToOlsonMap"));
            File.WriteAllText(Path.Combine(app.Work, "WindowsToOlsonMap", "mapfile"),
                "# Windows name\tOlson zone\n(UTC) Coordinated Universal Time\tEtc/UTC\n(UTC+01:00) Amsterdam, Berlin\tEurope/Berlin\n");
            // DestinationDir is the work folder itself, so the program finds tzdata and
            // WindowsToOlsonMap there.
            app["DestinationDir"] = app.Work + "/";
        }

        public void Dispose()
        {
            // Deletes the image and zip that some tests place beside the executable; File.Delete
            // does nothing when the file is absent.
            File.Delete(BesideTheExe("OlsonTimeZone.iso"));
            File.Delete(BesideTheExe("OlsonTimeZone.iso.zip"));
            app.Dispose();
        }

        private static string BesideTheExe(string name) => Path.Combine(Path.GetDirectoryName(ArchiveClientApp.ExecutablePath), name);

        /// <summary>
        /// The repository's time-zone folder, three levels up and without a trailing separator, so
        /// Substring(Shipped.Length + 1) strips the folder and the separator.
        /// </summary>
        private static readonly string Shipped = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "002_TimezoneFunctions", "OlsonTimeZone"));

        // Runs one step (a name below) on the window's thread in the program's domain and returns what it reports.
        private string Run(string step, string value = null) => app.Run(Step, step + "|" + value);

        /// <summary>
        /// Passes no value, so Run packs "step|" and Step finds an empty value.
        /// </summary>
        private string Read(string step) => Run(step);

        private static void Step() => ArchiveClientApp.OnWindow(form =>
        {
            var step = ArchiveClientApp.Value.Split(new[] { '|' }, 2)[0];
            // Splitting with a count of 2 keeps any further '|' inside the value.
            var value = ArchiveClientApp.Value.Split(new[] { '|' }, 2)[1];
            Func<string, Control> control = name => ArchiveClientApp.Find<Control>(form, name);
            string result = null;
            switch (step)
            {
                case "Text":
                    result = form.Text;
                    break;
                case "Tabs":
                    result = string.Join("|", ((TabControl)control("tabControlISOWriter")).TabPages.Cast<TabPage>().Select(p => p.Text));
                    break;
                case "TimeZones":
                    var zones = (ComboBox)control("comboBoxTimeZoneList");
                    // Item names are joined by '|', then '#' and the selected index, for example
                    // "...Berlin#0".
                    result = string.Join("|", zones.Items.Cast<object>()) + "#" + zones.SelectedIndex;
                    break;
                case "MessageSearchTypes":
                    // Reads the form's MessageViewerSearchFieldData by reflection and formats each
                    // entry as DataPropertyName=DataTypeName.
                    result = string.Join("|", ((System.Collections.IEnumerable)form.GetType().GetProperty("MessageViewerSearchFieldData").GetValue(form))
                        .Cast<object>().Select(f => f.GetType().GetProperty("DataPropertyName").GetValue(f) + "=" + f.GetType().GetProperty("DataTypeName").GetValue(f)));
                    break;
                case "WebServiceURL":
                    result = control("txtWebServiceURL").Text;
                    break;
                case "SaveConfig":
                    // What a run does at its end: the Config tab's values go to the exe's config.
                    control("txtWebServiceURL").Text = value;
                    ((ComboBox)control("comboBoxTimeZoneList")).SelectedIndex = 1;
                    // Builds a PelroNo.FileImageInfo by reflection, with today as both the start
                    // and the end, and sets it as ObjFileImageInfo before the private
                    // UpdateConfigSettings is invoked.
                    var range = Activator.CreateInstance(form.GetType().Assembly.GetType("PelroNo.FileImageInfo"));
                    range.GetType().GetProperty("StartDateRange").SetValue(range, DateTime.Today);
                    range.GetType().GetProperty("EndDateRange").SetValue(range, DateTime.Today);
                    form.GetType().GetProperty("ObjFileImageInfo").SetValue(form, range);
                    form.GetType().GetMethod("UpdateConfigSettings", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, null);
                    break;
            }
            return result;
        });

        [Fact]
        public void WindowOpensWithItsTextsAndTheTimeZonesAndWritesItsLog()
        {
            app.Start();
            try
            {
                Assert.StartsWith("Archive Client (v", Read("Text"));
                Assert.Equal("Parameters|Config|Media Viewer|Message Viewer|Documentation", Read("Tabs"));
                Assert.Equal("(UTC) Coordinated Universal Time|(UTC+01:00) Amsterdam, Berlin#0", Read("TimeZones"));
                // The last start-up steps: the message viewer's search fields, typed as the columns' bound properties.
                var searchTypes = Read("MessageSearchTypes").Split('|');
                Assert.Contains("MessageTime=System.DateTime", searchTypes);
                Assert.Contains("MessageID=System.Int64", searchTypes);
            }
            finally
            {
                app.Stop();
            }
            // The logs are read after Stop, once the program has ended.
            Assert.Contains(app.Logs(), f => File.ReadAllText(f).Contains("Found the time zone library: Yes"));
        }

        [Fact]
        public void ConfigValuesSavedAtTheEndOfARunAreReadOnTheNextStart()
        {
            app.Start();
            try
            {
                Run("SaveConfig", "http://127.0.0.1:9");
            }
            finally
            {
                app.Stop();
            }
            // Reading ARCURL back from the config copy shows that the web service box is saved
            // under that key.
            Assert.Equal("http://127.0.0.1:9", app["ARCURL"]);

            app.Start();
            try
            {
                Assert.Equal("http://127.0.0.1:9", Read("WebServiceURL"));
                // The index of 1 that SaveConfig selected is restored at the next start.
                Assert.EndsWith("#1", Read("TimeZones"));
            }
            finally
            {
                app.Stop();
            }
        }

        // The image beside the exe, its folders mirroring DestinationDir + TzDataDir and DestinationDir + WindowsToOlsonMapDir.
        private static List<string> BuildImage(string destination)
        {
            // Each path relative to Shipped is prefixed with the destination, its slashes turned
            // into backslashes and leading backslashes trimmed, so the image's folders mirror the
            // destination path.
            var builder = new CDBuilder { UseJoliet = true };
            var files = Directory.GetFiles(Shipped, "*", SearchOption.AllDirectories).Select(f => f.Substring(Shipped.Length + 1)).ToList();
            foreach (var file in files)
            {
                builder.AddFile((destination + file).Replace('/', '\\').TrimStart('\\'), Path.Combine(Shipped, file));
            }
            builder.Build(BesideTheExe("OlsonTimeZone.iso"));
            return files;
        }

        [Fact]
        public void AMissingTimeZoneLibraryIsRestoredFromTheImageBesideTheExe()
        {
            var destination = Path.Combine(app.Work, "restored") + "/";
            app["DestinationDir"] = destination;
            var files = BuildImage(destination);

            app.Start();
            try
            {
                // The shipped mapfile's zones appear, so the image was unpacked into the empty
                // DestinationDir.
                Assert.StartsWith("(UTC) Coordinated Universal Time|(UTC-08:00) Pacific Time (US & Canada)|", Read("TimeZones"));
            }
            finally
            {
                app.Stop();
            }
            Assert.Equal(new[] { "WindowsToOlsonMap/mapfile", "tzdata/asia", "tzdata/etcetera", "tzdata/europe", "tzdata/northamerica" }, files.OrderBy(f => f, StringComparer.Ordinal));
            // Every restored file must match the shipped bytes.
            Assert.All(files, file => Assert.Equal(File.ReadAllBytes(Path.Combine(Shipped, file)), File.ReadAllBytes(destination + file)));
        }

        /// <summary>
        /// Stores the populated check's result as domain data under "result", which the test reads
        /// through GetData.
        /// </summary>
        private static void Restore() => AppDomain.CurrentDomain.SetData("result", new global::PelroNo.OlsonTimeZoneObject().OlsonTimeZoneFolderPopulated());

        [Fact]
        public void ARestoreThatCannotWriteATimeZoneFileReportsTheLibraryMissing()
        {
            // A folder stands where the image's tzdata/asia is to be written. The check runs as the window's start runs it,
            // in a domain of the program's folder and config (the start would close the process).
            var destination = Path.Combine(app.Work, "restored") + "/";
            app["DestinationDir"] = destination;
            BuildImage(destination);
            // A folder at tzdata/asia keeps that file from being written.
            Directory.CreateDirectory(destination + "tzdata/asia");

            // The domain's base is the work folder and its config is the app's config, so the
            // check reads the same DestinationDir.
            var domain = AppDomain.CreateDomain("restore", null, new AppDomainSetup { ApplicationBase = app.Work, ConfigurationFile = app.Config });
            try
            {
                domain.DoCallBack(Restore);
                // Compares against a boxed false, because GetData returns an object.
                Assert.Equal(false, domain.GetData("result"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void TheZipBesideTheExeReplacesOnlyTheTimeZoneFilesItHoldsNewer()
        {
            File.WriteAllText(Path.Combine(app.Work, "tzdata", "asia"), "# asia, the copy on disk, longer than the zip's\n");
            File.WriteAllText(Path.Combine(app.Work, "tzdata", "europe"), "# europe, the copy on disk\n");
            using (var zip = new ZipFile())
            {
                // Entries sit under the OlsonTimeZone/ prefix. asia and mapfile are an hour newer
                // than the disk copies and replace them; europe is a day older and stays as it is
                // on disk.
                zip.AddEntry("OlsonTimeZone/tzdata/asia", "# asia, newer\n").LastModified = DateTime.Now.AddHours(1);
                zip.AddEntry("OlsonTimeZone/tzdata/europe", "# europe, older\n").LastModified = DateTime.Now.AddDays(-1);
                // Excluded by name.
                zip.AddEntry("OlsonTimeZone/tzdata/asia.bak", "# a backup\n").LastModified = DateTime.Now.AddHours(1);
                zip.AddEntry("OlsonTimeZone/WindowsToOlsonMap/mapfile", "(UTC+09:00) Osaka, Sapporo, Tokyo\tAsia/Tokyo\n").LastModified = DateTime.Now.AddHours(1);
                zip.Save(BesideTheExe("OlsonTimeZone.iso.zip"));
            }

            app.Start();
            try
            {
                // The replaced mapfile leaves one zone, selected at index 0.
                Assert.Equal("(UTC+09:00) Osaka, Sapporo, Tokyo#0", Read("TimeZones"));
            }
            finally
            {
                app.Stop();
            }
            Assert.Equal("# asia, newer\n", File.ReadAllText(Path.Combine(app.Work, "tzdata", "asia")));
            Assert.Equal("# europe, the copy on disk\n", File.ReadAllText(Path.Combine(app.Work, "tzdata", "europe")));
            // The .bak entry is never written to disk.
            Assert.False(File.Exists(Path.Combine(app.Work, "tzdata", "asia.bak")));
        }
    }
}
