using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using DiscUtils.Iso9660;
using Tests.Support;
using Xunit;

namespace Tests.PelroNo
{
    // The archive client's viewers and restore, run in its window (started by ArchiveClientApp) on archives made
    // here the way an archive run leaves them: the recordings, Messages.xml with its per-message files and the
    // index (Index.csv) in a folder, and an ISO image of that folder. The window shows Berlin time.
    public class ArchiveClientViewTests : IDisposable
    {
        private const string CallIndexHeader = "UserName,ExtnNumber,CallID,CallDateTime,FromNumber,ToNumber,Duration,StorageSize,Location,Comments,ExtensionId,Md5Hash,RecordedFileName,FromCallerID,ToCallerID,DirectionFlag,LocLookupDisplay,UploadCall,VolumeName,RecordingId,RecordingGuid,ScreenRecordingFileName,AudioPosition,StartPos,EndPos,Version,MessagesXmlFileName,MessageAttachmentFileName,RecordedCallEntry,VideoCallZipFileName";

        // Two calls, one in summer time, one with an id above 2^31.
        private static readonly (long Id, DateTime Utc)[] Calls = { (1001, new DateTime(2026, 3, 2, 9, 15, 0)), (3000000001, new DateTime(2026, 7, 1, 12, 0, 0)) };

        private readonly ArchiveServiceHost service = new ArchiveServiceHost();
        private readonly ArchiveClientApp app = new ArchiveClientApp();
        private readonly string folder, cache;

        public ArchiveClientViewTests()
        {
            app["DestinationDir"] = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                "..", "..", "..", "002_TimezoneFunctions", "OlsonTimeZone")) + "/";
            // (UTC+01:00) Amsterdam, Berlin... in the shipped map.
            app["TZIndex"] = "6";
            app["ARCURL"] = service.ArcUrl;
            // The viewer's cache sits beside the configured ISO file.
            app["OutputLocation"] = Path.Combine(app.Work, "out", "Archive.iso");
            cache = Path.Combine(app.Work, "out", "Cache") + "/";
            folder = Path.Combine(app.Work, "archive");
        }

        public void Dispose()
        {
            app.Dispose();
            service.Dispose();
        }

        private static byte[] Recording(long id) => Encoding.ASCII.GetBytes("ID3 recording of call " + id);

        private static string Line(IEnumerable<string> fields) => string.Concat(fields.Select(f => "\"" + f + "\","));

        // The archive folder: its calls' recordings, `messages` messages (3001 first, with an attachment and a
        // related message; every thirteenth is about an invoice) and the index of them; returns Index.csv.
        private string MakeArchive(int messages)
        {
            Directory.CreateDirectory(folder);
            var header = CallIndexHeader.Split(',');
            var lines = new List<string> { Line(header) };
            foreach (var (id, utc) in Calls)
            {
                File.WriteAllBytes(Path.Combine(folder, id + ".mp3"), Recording(id));
                var values = new Dictionary<string, string>
                {
                    ["UserName"] = "admin", ["ExtnNumber"] = "201", ["CallID"] = id.ToString(), ["CallDateTime"] = utc.Ticks.ToString(),
                    ["FromNumber"] = "201", ["ToNumber"] = "5550101", ["Duration"] = "1", ["StorageSize"] = Recording(id).Length.ToString(),
                    ["ExtensionId"] = Guid.Empty.ToString(), ["RecordedFileName"] = id + ".mp3", ["DirectionFlag"] = "O",
                    ["UploadCall"] = "False", ["VolumeName"] = "VOL1", ["RecordedCallEntry"] = "True"
                };
                lines.Add(Line(header.Select(h => values.TryGetValue(h, out var v) ? v : "")));
            }
            // The message files are listed in the index too, and are no calls.
            lines.Add(Line(header.Select(h => h == "MessagesXmlFileName" ? "Messages.xml" : h == "RecordedCallEntry" ? "False" : h == "ExtensionId" ? Guid.Empty.ToString() : "")));
            File.WriteAllLines(Path.Combine(folder, "Index.csv"), lines);

            WriteXml("Messages", Enumerable.Range(0, messages).Select(i => new object[]
                { i == 0 ? 3001L : 3100L + i, new DateTime(2026, 3, 3, 8, 0, 0).AddMinutes(i), i % 13 == 7 ? "Invoice " + i : "Note " + i, "O" }),
                ("MessageID", typeof(long)), ("MessageTime", typeof(DateTime)), ("MessageContent", typeof(string)), ("DirectionFlag", typeof(string)));
            WriteXml("RelatedMessages3001", new[] { new object[] { 3003L, new DateTime(2026, 3, 1, 18, 0, 0), "Where are you?", "O" } },
                ("MessageID", typeof(long)), ("MessageTime", typeof(DateTime)), ("MessageContent", typeof(string)), ("DirectionFlag", typeof(string)));
            WriteXml("MessageAttachments3001", new[] { new object[] { 3001L, "4001.png", "map.png" } },
                ("MessageId", typeof(long)), ("MessageAttachmentFileLocation", typeof(string)), ("OriginalFilename", typeof(string)));
            return Path.Combine(folder, "Index.csv");
        }

        // A message file as the archive run writes one: a table of that name with its schema.
        private void WriteXml(string name, IEnumerable<object[]> rows, params (string Name, Type Type)[] columns)
        {
            var table = new DataTable(name);
            foreach (var (column, type) in columns)
            {
                table.Columns.Add(column, type).DateTimeMode = type == typeof(DateTime) ? DataSetDateTime.Unspecified : DataSetDateTime.UnspecifiedLocal;
            }
            foreach (var row in rows)
            {
                table.Rows.Add(row);
            }
            table.WriteXml(Path.Combine(folder, name + ".xml"), XmlWriteMode.WriteSchema);
        }

        // An ISO image (ISO 9660 with Joliet) of the archive folder.
        private string MakeIso()
        {
            var builder = new CDBuilder { UseJoliet = true, VolumeIdentifier = "VOL1" };
            foreach (var file in Directory.GetFiles(folder))
            {
                builder.AddFile(Path.GetFileName(file), file);
            }
            var iso = Path.Combine(app.Work, "archive.iso");
            builder.Build(iso);
            return iso;
        }

        // Steps, run on the window's thread (ArchiveClientApp.Value is the value handed to Run).
        private static Control Find(Form form, string name) => ArchiveClientApp.Find<Control>(form, name);

        private static object Get(object o, string field) =>
            o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

        private static void Call(object o, string method, params object[] args) =>
            o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);

        // On the page a step's controls are on (a button hidden with its page does not click).
        private static void Show(Form form, int page) => ((TabControl)Find(form, "tabControlISOWriter")).SelectedIndex = page;

        private static void LoadByEnter() => ArchiveClientApp.OnWindow(form =>
        {
            var box = Find(form, "txtISOFile");
            box.Text = ArchiveClientApp.Value;
            Call(box, "OnKeyUp", new KeyEventArgs(Keys.Enter));
            return null;
        });

        private static void LoadByButton() => ArchiveClientApp.OnWindow(form =>
        {
            Show(form, 2);
            Find(form, "txtISOFile").Text = ArchiveClientApp.Value;
            ((Button)Find(form, "btnISOFileLoad")).PerformClick();
            return null;
        });

        // Each call row's id and shown time.
        private static void CallRows() => ArchiveClientApp.OnWindow(form =>
            string.Join("|", ((DataGridView)Find(form, "_dgISOContentView")).Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow)
                .Select(r => r.Cells["callIDDataGridViewTextBoxColumn"].Value + "=" + Convert.ToDateTime(r.Cells["callDateTimeDataGridViewTextBoxColumn"].Value).ToString("s"))));

        private static void Play() => ArchiveClientApp.OnWindow(form =>
        {
            Call(Find(form, "_dgISOContentView"), "OnCellContentDoubleClick", new DataGridViewCellEventArgs(1, int.Parse(ArchiveClientApp.Value)));
            return null;
        });

        [Fact]
        public void IsoAndFolderArchivesListTheirCallsInTheChosenZoneAndPlayCopiesTheFileIntoTheCache()
        {
            var index = MakeArchive(1);
            var iso = MakeIso();
            app.Start();
            const string berlin = "1001=2026-03-02T10:15:00|3000000001=2026-07-01T14:00:00";

            app.Run(LoadByEnter, iso);
            Assert.Equal(berlin, app.Run(CallRows));
            // Playing a file copies it out of the image into the cache (opening it fails under Mono).
            app.Run(Play, "0");
            Assert.Equal(Recording(1001), File.ReadAllBytes(cache + "1001.mp3"));

            app.Run(LoadByButton, index);
            Assert.Equal(berlin, app.Run(CallRows));
            Assert.False(File.Exists(cache + "1001.mp3"));
            app.Run(Play, "1");
            Assert.Equal(Recording(3000000001), File.ReadAllBytes(cache + "3000000001.mp3"));
        }

        // The page label, then each row's id and shown time.
        private static string MessagePage(Form form) =>
            ((ToolStripLabel)Get(form, "_messagesTsPagesLabel")).Text + ":" + string.Join("|", ((DataGridView)Find(form, "_dgvMessages")).Rows.Cast<DataGridViewRow>()
                .Select(r => r.Cells["messageIDDataGridViewTextBoxColumn"].Value + "@" + Convert.ToDateTime(r.Cells["messageTimeDataGridViewTextBoxColumn"].Value).ToString("HH:mm")));

        private static void Page() => ArchiveClientApp.OnWindow(form =>
        {
            Show(form, 3);
            ((ToolStripButton)Get(form, ArchiveClientApp.Value)).PerformClick();
            return MessagePage(form);
        });

        private static void Messages() => ArchiveClientApp.OnWindow(form =>
        {
            Show(form, 3);
            return MessagePage(form);
        });

        private static void Zone() => ArchiveClientApp.OnWindow(form =>
        {
            ((ComboBox)Find(form, "comboBoxTimeZoneList")).SelectedIndex = int.Parse(ArchiveClientApp.Value);
            return MessagePage(form);
        });

        // Types into a tool strip box of the message page (Search for, Go to page) and presses Enter.
        private static void Enter() => ArchiveClientApp.OnWindow(form =>
        {
            var box = (ToolStripTextBox)Get(form, ArchiveClientApp.Value.Split('=')[0]);
            box.Text = ArchiveClientApp.Value.Split('=')[1];
            Call(box, "OnKeyUp", new KeyEventArgs(Keys.Enter));
            return MessagePage(form);
        });

        private static void SearchMessageText() => ArchiveClientApp.OnWindow(form =>
        {
            var fields = ((System.Collections.IEnumerable)form.GetType().GetProperty("MessageViewerSearchFieldData").GetValue(form)).Cast<object>()
                .Select(f => (string)f.GetType().GetProperty("DataPropertyName").GetValue(f)).ToList();
            ((ToolStripComboBox)Get(form, "_tsbSearchDDL")).SelectedIndex = fields.IndexOf("MessageContent");
            return null;
        });

        // Selects the row of a message by a cell of its text, and tells the attachments then shown.
        private static void Attachments() => ArchiveClientApp.OnWindow(form =>
        {
            var grid = (DataGridView)Find(form, "_dgvMessages");
            grid.CurrentCell = grid.Rows[int.Parse(ArchiveClientApp.Value)].Cells["messageContentDataGridViewTextBoxColumn"];
            return string.Join("|", ((DataGridView)Find(form, "_dgvMessageAttachments")).Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow)
                .Select(r => r.Cells["messageAttachmentFileLocationDataGridViewTextBoxColumn"].Value));
        });

        [Fact]
        public void MessageViewerPagesSearchesAndShowsTheSelectedMessagesAttachments()
        {
            app.Start();
            app.Run(LoadByButton, MakeArchive(1));
            // Another archive in its place, loaded by Enter: its messages, not those cached from the first.
            app.Run(LoadByEnter, MakeArchive(45));
            // Its tab shown, the loaded page's times are converted once (Berlin is UTC+1).
            Assert.StartsWith("Page 1 of 3:3001@09:00|3101@09:01|", app.Run(Messages));

            var first = app.Run(Page, "_messagesTsFirstBtn");
            Assert.StartsWith("Page 1 of 3:3001@09:00|3101@09:01|", first);
            Assert.Equal(20, first.Split('|').Length);
            Assert.StartsWith("Page 2 of 3:3120@09:20|", app.Run(Page, "_messagesTsNextBtn"));
            Assert.Equal("Page 3 of 3:3140@09:40|3141@09:41|3142@09:42|3143@09:43|3144@09:44", app.Run(Page, "_messagesTsLastBtn"));
            Assert.StartsWith("Page 2 of 3:3120@", app.Run(Page, "_messagesTsPreviousBtn"));
            Assert.StartsWith("Page 3 of 3:3140@", app.Run(Enter, "_messagesTsGoToPageTextBox=3"));
            Assert.StartsWith("Page 1 of 3:3001@", app.Run(Page, "_messagesTsFirstBtn"));

            Assert.Equal("", app.Run(Attachments, "1"));
            Assert.Equal("4001.png", app.Run(Attachments, "0"));

            app.Run(SearchMessageText);
            var found = app.Run(Enter, "_messagesTsSearchForTextBox=invoice").Split(new[] { ':' }, 2);
            Assert.Equal("Page 1 of 1", found[0]);
            Assert.Equal(new[] { "3107@09:07", "3120@09:20", "3133@09:33" }, found[1].Split('|').OrderBy(m => m));
            // Another zone (Tokyo, UTC+9) converts the page's times from UTC again.
            found = app.Run(Zone, "8").Split(new[] { ':' }, 2);
            Assert.Equal(new[] { "3107@17:07", "3120@17:20", "3133@17:33" }, found[1].Split('|').OrderBy(m => m));
        }

        private static void SelectAll() => ArchiveClientApp.OnWindow(form =>
        {
            Call(Find(form, "_dgISOContentView"), "OnColumnHeaderMouseClick",
                new DataGridViewCellMouseEventArgs(0, -1, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));
            return null;
        });

        private static void OpenRestore() => ArchiveClientApp.OnWindow(form =>
        {
            form.BeginInvoke((MethodInvoker)(() => Call(form, "RestoreSelectedCalls")));
            return null;
        });

        private static Form RestoreForm() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "SRIPArchiveRestoreForm");

        // Logs in ("user password") and starts the restore; null while the restore window is not shown.
        private static void Restore() => ArchiveClientApp.OnWindow(form =>
        {
            var restore = RestoreForm();
            if (restore == null)
            {
                return null;
            }
            ((TextBox)Get(restore, "txtBoxUserName")).Text = ArchiveClientApp.Value.Split(' ')[0];
            ((TextBox)Get(restore, "txtBoxPassword")).Text = ArchiveClientApp.Value.Split(' ')[1];
            ((Button)Get(restore, "btnArchiveRestore")).PerformClick();
            return "started";
        });

        private static void RestoreStatus() => ArchiveClientApp.OnWindow(form => ((TextBox)Get(RestoreForm(), "txtBoxStatus")).Text);

        private static void CloseRestore() => ArchiveClientApp.OnWindow(form =>
        {
            RestoreForm()?.Close();
            return null;
        });

        // Restores the ticked calls as the user; returns the restore window's status once it is done.
        private string Restore(string login)
        {
            for (var i = 0; i < 100 && app.Run(Restore, login) == null; i++)
            {
                Thread.Sleep(100);
            }
            string status = null;
            for (var i = 0; i < 300 && !(status = app.Run(RestoreStatus)).Contains("Total elapsed time"); i++)
            {
                Thread.Sleep(100);
            }
            return status;
        }

        [System.Runtime.InteropServices.DllImport("libc")]
        private static extern int symlink(string target, string path);

        private XElement[] RestoredCalls() => XDocument.Load(Path.Combine(service.DataFolder, "RecordedCalls.xml")).Root.Elements()
            .Where(c => long.Parse(Value(c, "CallID")) > 1005).ToArray();

        private static string Value(XElement call, string name) => call.Elements().Single(e => e.Name.LocalName == name).Value;

        [Fact]
        public void RestoreOfTheSelectedCallsSendsTheirRecordsAndRecordingsToTheServer()
        {
            var index = MakeArchive(1);
            app.Start();
            app.Run(LoadByButton, index);
            app.Run(SelectAll);
            app.Run(OpenRestore);
            try
            {
                Assert.Contains("Files restored: 0", Restore("admin wrong"));
                Assert.Empty(RestoredCalls());

                var status = Restore(ArchiveServiceHost.AdminUser + " " + ArchiveServiceHost.AdminPassword);
                Assert.Contains("Files restored: 2", status);
                var restored = RestoredCalls();
                // The times shown in Berlin time go back as UTC.
                Assert.Equal(new[] { "2026-03-02T09:15:00Z", "2026-07-01T12:00:00Z" }, restored.Select(c => Value(c, "CallTime")));
                for (var i = 0; i < 2; i++)
                {
                    Assert.Equal(Recording(Calls[i].Id), File.ReadAllBytes(Path.Combine(service.DataFolder, "Media", Value(restored[i], "RecordingFileLocation"))));
                }
                // The copies made for the restore are removed from the cache.
                Assert.False(File.Exists(cache + "1001.mp3"));

                // A call whose recording the server fails to store (its file there, for call 1008, is a device it cannot
                // append to) is reported and not counted.
                symlink("/dev/full", Path.Combine(service.DataFolder, "Media", "1008_1001.mp3"));
                status = Restore(ArchiveServiceHost.AdminUser + " " + ArchiveServiceHost.AdminPassword);
                Assert.Contains("Restore of 1001.mp3 failed", status);
                Assert.Contains("Files restored: 1", status);

                // A call the server fails to restore is reported and not counted.
                File.WriteAllText(Path.Combine(service.DataFolder, "RecordedCalls.xml"), "not xml");
                status = Restore(ArchiveServiceHost.AdminUser + " " + ArchiveServiceHost.AdminPassword);
                Assert.Contains("Restore of 1001.mp3 failed", status);
                Assert.Contains("Files restored: 0", status);
            }
            finally
            {
                app.Run(CloseRestore);
            }
        }

        [Fact]
        public void IndexReadingKeepsTheRowsBeforeALineWithAnotherNumberOfFields()
        {
            var csv = Path.Combine(app.Work, "Index.csv");
            File.WriteAllLines(csv, new[] { "\"A\",\"B\",", "\"1\",\"x, \"\"y\"\"\",", "\"2\",", "\"3\",\"z\"," });
            var table = global::PelroNo.SRIPArchiveClientForm.ParseCSVComplex(csv);
            Assert.Equal(new[] { "A", "B" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new object[] { "1", "x, \"y\"" }, Assert.Single(table.Rows.Cast<DataRow>()).ItemArray);
        }
    }
}
