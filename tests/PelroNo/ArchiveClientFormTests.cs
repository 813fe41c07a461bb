using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace Tests.PelroNo
{
    // The window started by its own Main (ArchiveClientWindow): its texts, time zones and log, and its settings.
    public class ArchiveClientFormTests : IDisposable
    {
        private readonly ArchiveClientWindow window = new ArchiveClientWindow();

        public void Dispose() => window.Dispose();

        private static string Text(Form form, string value) => form.Text;

        private static string Tabs(Form form, string value) =>
            string.Join("|", ((TabControl)ArchiveClientWindow.Find(form, "tabControlISOWriter")).TabPages.Cast<TabPage>().Select(p => p.Text));

        private static string TimeZones(Form form, string value)
        {
            var zones = (ComboBox)ArchiveClientWindow.Find(form, "comboBoxTimeZoneList");
            return string.Join("|", zones.Items.Cast<object>()) + "#" + zones.SelectedIndex;
        }

        private static string MessageSearchTypes(Form form, string value) =>
            string.Join("|", ((System.Collections.IEnumerable)form.GetType().GetProperty("MessageViewerSearchFieldData").GetValue(form))
                .Cast<object>().Select(f => f.GetType().GetProperty("DataPropertyName").GetValue(f) + "=" + f.GetType().GetProperty("DataTypeName").GetValue(f)));

        private static string WebServiceURL(Form form, string value) => ArchiveClientWindow.Find(form, "txtWebServiceURL").Text;

        // What a run does at its end: the Config tab's values go to the exe's config.
        private static string SaveConfig(Form form, string value)
        {
            ArchiveClientWindow.Find(form, "txtWebServiceURL").Text = value;
            ((ComboBox)ArchiveClientWindow.Find(form, "comboBoxTimeZoneList")).SelectedIndex = 1;
            var range = Activator.CreateInstance(form.GetType().Assembly.GetType("PelroNo.FileImageInfo"));
            range.GetType().GetProperty("StartDateRange").SetValue(range, DateTime.Today);
            range.GetType().GetProperty("EndDateRange").SetValue(range, DateTime.Today);
            form.GetType().GetProperty("ObjFileImageInfo").SetValue(form, range);
            ArchiveClientWindow.Call(form, "UpdateConfigSettings");
            return null;
        }

        [Fact]
        public void WindowOpensWithItsTextsAndTheTimeZonesAndWritesItsLog()
        {
            window.Start();
            Assert.StartsWith("Archive Client (v", window.Run(Text));
            Assert.Equal("Parameters|Config|Media Viewer|Message Viewer|Documentation", window.Run(Tabs));
            Assert.Equal("(UTC) Coordinated Universal Time|(UTC+01:00) Amsterdam, Berlin#0", window.Run(TimeZones));
            // The last start-up steps: the message viewer's search fields, typed as the columns' bound properties.
            var searchTypes = window.Run(MessageSearchTypes).Split('|');
            Assert.Contains("MessageTime=System.DateTime", searchTypes);
            Assert.Contains("MessageID=System.Int64", searchTypes);
            window.Stop();
            Assert.Contains(window.Logs(), f => File.ReadAllText(f).Contains("Found the time zone library: Yes"));
        }

        [Fact]
        public void ConfigValuesSavedAtTheEndOfARunAreReadOnTheNextStart()
        {
            window.Start();
            window.Run(SaveConfig, "http://127.0.0.1:9");
            window.Stop();
            Assert.Equal("http://127.0.0.1:9", XDocument.Load(window.Config).Root.Element("appSettings").Elements("add")
                .Single(e => (string)e.Attribute("key") == "ARCURL").Attribute("value").Value);

            window.Start();
            Assert.Equal("http://127.0.0.1:9", window.Run(WebServiceURL));
            Assert.EndsWith("#1", window.Run(TimeZones));
        }
    }
}
