using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DiscUtils.Iso9660;
using Tests.Support;
using Xunit;

namespace Tests.PelroNo
{
    // The Create button's run, as the window does it, against the archive service stand-in: the work
    // folders, the image and the time zones (the shipped data) are set in the program's config copy.
    public class ArchiveClientCreateTests : IDisposable
    {
        private readonly ArchiveServiceHost svc = new ArchiveServiceHost();
        private readonly ArchiveClientApp app = new ArchiveClientApp();

        public ArchiveClientCreateTests()
        {
            app["DestinationDir"] = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                "..", "..", "..", "002_TimezoneFunctions", "OlsonTimeZone")) + "/";
            app["ARCURL"] = svc.BaseUrl;
            app["ISODirectoryLayout"] = Path.Combine(app.Work, "Files") + "/";
            app["OutputLocation"] = Path.Combine(app.Work, "Archive.iso");
            app["ISOViewerOutputLocation"] = Path.Combine(app.Work, "Cache") + "/";
        }

        public void Dispose()
        {
            app.Dispose();
            svc.Dispose();
        }

        // Fills the Parameters and Config tabs ("control=value;..." for text boxes, check boxes,
        // radio buttons and date pickers), clicks Create and waits until every worker is done;
        // returns the status box.
        private string Create(string fields)
        {
            app.Start();
            app.Run(Set, "txtUserName=agent;txtPassword=agent-pass;dtpStartDate=2026-03-02;dtpEndDate=2026-03-03;" + fields);
            app.Run(Click);
            for (var i = 0; i < 600 && app.Run(Busy) == "busy"; i++)
            {
                Thread.Sleep(200);
            }
            return app.Run(Status);
        }

        private static void Set() => ArchiveClientApp.OnWindow(form =>
        {
            foreach (var field in ArchiveClientApp.Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var name = field.Split('=')[0];
                var value = field.Substring(name.Length + 1);
                var control = ArchiveClientApp.Find<Control>(form, name);
                if (control is DateTimePicker picker)
                {
                    picker.Value = DateTime.Parse(value);
                }
                else if (control is CheckBox || control is RadioButton)
                {
                    control.GetType().GetProperty("Checked").SetValue(control, bool.Parse(value));
                }
                else
                {
                    control.Text = value;
                }
            }
            return null;
        });

        private static void Click() => ArchiveClientApp.OnWindow(form =>
        {
            ArchiveClientApp.Find<Button>(form, "btnBeginAllArcProcesses").PerformClick();
            return null;
        });

        private static void Busy() => ArchiveClientApp.OnWindow(form =>
            form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .Select(f => f.GetValue(form)).OfType<BackgroundWorker>().Any(w => w.IsBusy)
            || ArchiveClientApp.Find<Button>(form, "btnBeginAllArcProcesses").Text != "Create" ? "busy" : "idle");

        private static void Status() => ArchiveClientApp.OnWindow(form => ArchiveClientApp.Find<TextBox>(form, "txtBoxStatus").Text);

        // The image's files by name (without the ";1" version), with their bytes.
        private static System.Collections.Generic.Dictionary<string, byte[]> IsoFiles(string iso)
        {
            using (var stream = File.OpenRead(iso))
            {
                var reader = new CDReader(stream, true);
                return reader.GetFiles("\\", "*.*", SearchOption.AllDirectories).ToDictionary(f => Path.GetFileName(f.Replace('\\', '/')).Split(';')[0], f =>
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

        private static byte[] Sample(string name) => File.ReadAllBytes(Path.Combine(ArchiveServiceHost.SampleData, "Media", name));

        // The call ids the Media Viewer lists.
        private static void ViewerCalls() => ArchiveClientApp.OnWindow(form => string.Join(",", ArchiveClientApp.Find<DataGridView>(form, "_dgISOContentView")
            .Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells["callIDDataGridViewTextBoxColumn"].Value)).Where(id => id != "").OrderBy(id => id)));

        [Fact]
        public void ArchivesTheSamplesTwoDaysIntoAnIsoImageWithItsIndexAndRecordsItOnTheServer()
        {
            var status = Create("");

            var files = IsoFiles(Path.Combine(app.Work, "Archive.iso"));
            Assert.Equal(new[] { "0_Index.csv", "1001.mp3", "1005.mp3", "2001.srf.zip", "MessageAttachments3001.xml", "MessageCategoriesLink3001.xml",
                "MessageContentSup3001.xml", "Messages.xml", "RelatedMessages3001.xml", "msg-3001-4001.png" }, files.Keys.OrderBy(k => k, StringComparer.Ordinal));
            Assert.Equal(Sample("1005.mp3"), files["1005.mp3"]);
            Assert.Equal(Sample("msg-3001-4001.png"), files["msg-3001-4001.png"]);
            // The index: a header of the columns, then a row per call and per message file, the call time in UTC ticks.
            var index = System.Text.Encoding.UTF8.GetString(files["0_Index.csv"]).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.StartsWith("\"UserName\",\"ExtnNumber\",\"CallID\",\"CallDateTime\",", index[0]);
            Assert.Contains(index, row => row.StartsWith($"\"agent\",\"201\",\"1001\",\"{new DateTime(2026, 3, 2, 9, 15, 0).Ticks}\","));
            Assert.Contains(index, row => row.Contains("\"1005.mp3\"") && row.Contains("\"2001.srf.zip\""));
            Assert.Contains(index, row => row.Contains("\"agent\",\"\",\"0\",") && row.Contains("\"msg-3001-4001.png\""));
            Assert.Equal(9, index.Length);

            Assert.Contains("2,agent,", File.ReadAllText(Path.Combine(svc.DataFolder, "Archives.csv")));
            var links = File.ReadAllText(Path.Combine(svc.DataFolder, "ArchiveLinks.csv"));
            Assert.Contains("2,1005,2001,,", links);
            Assert.Contains("2,0,,3001,4001", links);
            // The new image is loaded into the Media Viewer, and the downloaded files are cleared.
            Assert.Equal("1001,1005", app.Run(ViewerCalls));
            Assert.False(File.Exists(Path.Combine(app.Work, "Files", "1001.mp3")));
            Assert.Contains("Update of the archive link table succeeded", status);
        }
    }
}
