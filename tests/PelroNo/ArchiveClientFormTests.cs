using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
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
            Directory.CreateDirectory(Path.Combine(app.Work, "tzdata"));
            Directory.CreateDirectory(Path.Combine(app.Work, "WindowsToOlsonMap"));
            File.WriteAllText(Path.Combine(app.Work, "WindowsToOlsonMap", "mapfile"),
                "# Windows name\tOlson zone\n(UTC) Coordinated Universal Time\tEtc/UTC\n(UTC+01:00) Amsterdam, Berlin\tEurope/Berlin\n");
            app["DestinationDir"] = app.Work + "/";
        }

        public void Dispose() => app.Dispose();

        // Runs one step (a name below) on the window's thread in the program's domain and returns what it reports.
        private string Run(string step, string value = null) => app.Run(Step, step + "|" + value);

        private string Read(string step) => Run(step);

        private static void Step() => ArchiveClientApp.OnWindow(form =>
        {
            var step = ArchiveClientApp.Value.Split(new[] { '|' }, 2)[0];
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
                    result = string.Join("|", zones.Items.Cast<object>()) + "#" + zones.SelectedIndex;
                    break;
                case "MessageSearchTypes":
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
            Assert.Equal("http://127.0.0.1:9", app["ARCURL"]);

            app.Start();
            try
            {
                Assert.Equal("http://127.0.0.1:9", Read("WebServiceURL"));
                Assert.EndsWith("#1", Read("TimeZones"));
            }
            finally
            {
                app.Stop();
            }
        }
    }
}
