/*
 * Drives the program's main window through whole Create runs and checks what each run leaves
 * behind: the ISO images, the service's CSV tables, the work folder and the window's controls.
 * Each test may first edit the service's data files or the config copy, then calls Create, which
 * fills the form, presses the run button and polls until the window is idle. The static step
 * methods run on the window's thread through ArchiveClientApp.OnWindow; they take their input from
 * ArchiveClientApp.Value, and app.Run returns the string their lambda reports. Config values must
 * be set before app.Start, which Create or the test calls.
 */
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
        /// <summary>
        /// Each test gets its own service host and app, and both are disposed in Dispose; a test
        /// edits files under svc.DataFolder before Create so that the run sees the changed data.
        /// </summary>
        private readonly ArchiveServiceHost svc = new ArchiveServiceHost();
        private readonly ArchiveClientApp app = new ArchiveClientApp();

        public ArchiveClientCreateTests()
        {
            // The three ".." steps climb from the test output folder to the folder that holds
            // 002_TimezoneFunctions, and GetFullPath resolves them before the trailing "/" is
            // appended.
            app["DestinationDir"] = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                "..", "..", "..", "002_TimezoneFunctions", "OlsonTimeZone")) + "/";
            // Points the client at this test's own service host.
            app["ARCURL"] = svc.ArcUrl;
            // Downloads land here; the tests look for them under Work/Files.
            app["ISODirectoryLayout"] = Path.Combine(app.Work, "Files") + "/";
            // The single image path that the tests read back as Archive.iso.
            app["OutputLocation"] = Path.Combine(app.Work, "Archive.iso");
            // The Media Viewer's cache folder; the split test finds 2_Index.csv here.
            app["ISOViewerOutputLocation"] = Path.Combine(app.Work, "Cache") + "/";
        }

        public void Dispose()
        {
            // Disposes the app first, then the service host it talked to.
            app.Dispose();
            svc.Dispose();
        }

        // Fills the Parameters and Config tabs ("control=value;..." for text boxes, check boxes, the
        // time zone, radio buttons and date pickers), runs the click step (Create by default) and waits
        // until every worker is done; returns the status box.
        private const string Sample2Days = "txtUserName=agent;txtPassword=agent-pass;dtpStartDate=2026-03-02;dtpEndDate=2026-03-03;";

        /// <summary>
        /// The sample's user, password and two-day range come first, so any field given later
        /// overrides them; for example "txtPassword=wrong" sets the password box again after
        /// "agent-pass".
        /// </summary>
        private string Create(string fields, CrossAppDomainDelegate click = null)
        {
            app.Start();
            app.Run(Set, Sample2Days + fields);
            // The click step defaults to Click; the cancel test passes CreateAndCancel so the
            // button is pressed twice.
            app.Run(click ?? Click);
            return Wait();
        }

        private string Wait()
        {
            // Polls Busy every 200 ms for at most 600 rounds, about two minutes, then reads the
            // status box whether or not the run has finished, so a timeout shows up only as
            // failing assertions.
            for (var i = 0; i < 600 && app.Run(Busy) == "busy"; i++)
            {
                Thread.Sleep(200);
            }
            return app.Run(Status);
        }

        private static void Set() => ArchiveClientApp.OnWindow(form =>
        {
            // Empty entries are dropped, so a trailing ';' does no harm.
            foreach (var field in ArchiveClientApp.Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var name = field.Split('=')[0];
                // The value is everything after the first '=', so it may itself hold '='; a pair
                // with no '=' makes Substring throw.
                var value = field.Substring(name.Length + 1);
                var control = ArchiveClientApp.Find<Control>(form, name);
                // A combo box takes the value as an item index, so comboBoxTimeZoneList=8 selects
                // the ninth entry; pickers parse a date, check and radio boxes a bool, and any
                // other control gets the raw text.
                if (control is ComboBox combo)
                {
                    combo.SelectedIndex = int.Parse(value);
                }
                else if (control is DateTimePicker picker)
                {
                    picker.Value = DateTime.Parse(value);
                }
                else if (control is CheckBox || control is RadioButton)
                {
                    // Checked is set by reflection because CheckBox and RadioButton each declare
                    // their own Checked property.
                    control.GetType().GetProperty("Checked").SetValue(control, bool.Parse(value));
                }
                else
                {
                    control.Text = value;
                }
            }
            // Set reports nothing back to the caller.
            return null;
        });

        private static void Click() => ArchiveClientApp.OnWindow(form =>
        {
            // PerformClick raises the button's Click event as a user's press would, here on the
            // window's thread.
            ArchiveClientApp.Find<Button>(form, "btnBeginAllArcProcesses").PerformClick();
            return null;
        });

        /// <summary>
        /// The run counts as busy while any private BackgroundWorker field of the form is busy, or
        /// while the run button shows any caption other than "Create".
        /// </summary>
        private static void Busy() => ArchiveClientApp.OnWindow(form =>
            form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .Select(f => f.GetValue(form)).OfType<BackgroundWorker>().Any(w => w.IsBusy)
            || ArchiveClientApp.Find<Button>(form, "btnBeginAllArcProcesses").Text != "Create" ? "busy" : "idle");

        /// <summary>
        /// The status strip's label is where the authentication error is shown, apart from the
        /// status box.
        /// </summary>
        private static void StatusLabel() => ArchiveClientApp.OnWindow(form => ((StatusStrip)ArchiveClientApp.Find<Control>(form, "_statusArchiveClientForm")).Items["toolStripStatusLabel"].Text);

        /// <summary>
        /// Returns the status box's log text, which Create hands back to the test.
        /// </summary>
        private static void Status() => ArchiveClientApp.OnWindow(form => ArchiveClientApp.Find<TextBox>(form, "txtBoxStatus").Text);

        // The image's files by name (without the ";1" version), with their bytes.
        private static System.Collections.Generic.Dictionary<string, byte[]> IsoFiles(string iso)
        {
            using (var stream = File.OpenRead(iso))
            {
                // The true argument reads the Joliet names. The keys keep only the file name
                // without its ";1" suffix, so two files of one name in different folders would
                // make ToDictionary throw.
                var reader = new CDReader(stream, true);
                return reader.GetFiles("\\", "*.*", SearchOption.AllDirectories).ToDictionary(f => Path.GetFileName(f.Replace('\\', '/')).Split(';')[0], f =>
                {
                    // Each file is copied into memory while the image stream is still open,
                    // because ToDictionary runs inside the using block.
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
        /// The service's source media file, used to compare bytes against what landed on the image.
        /// </summary>
        private static byte[] Sample(string name) => File.ReadAllBytes(Path.Combine(ArchiveServiceHost.SampleData, "Media", name));

        // The call ids the Media Viewer lists.
        private static void ViewerCalls() => ArchiveClientApp.OnWindow(form => string.Join(",", ArchiveClientApp.Find<DataGridView>(form, "_dgISOContentView")
            .Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells["callIDDataGridViewTextBoxColumn"].Value)).Where(id => id != "").OrderBy(id => id)));

        [Fact]
        public void ArchivesTheSamplesTwoDaysIntoAnIsoImageWithItsIndexAndRecordsItOnTheServer()
        {
            // Call 1001's comment holds a double quote.
            var calls = Path.Combine(svc.DataFolder, "RecordedCalls.xml");
            // Inserts a Comments element after 1001's recording location; if that text is not
            // found, the file stays unchanged and the quote assertion below fails.
            File.WriteAllText(calls, File.ReadAllText(calls).Replace("<RecordingFileLocation>1001.mp3</RecordingFileLocation>", "<RecordingFileLocation>1001.mp3</RecordingFileLocation><Comments>a 5\" disk</Comments>"));
            var status = Create("");

            var files = IsoFiles(Path.Combine(app.Work, "Archive.iso"));
            Assert.Equal(new[] { "0_Index.csv", "1001.mp3", "1005.mp3", "2001.srf.zip", "MessageAttachments3001.xml", "MessageCategoriesLink3001.xml",
                "MessageContentSup3001.xml", "Messages.xml", "RelatedMessages3001.xml", "msg-3001-4001.png" }, files.Keys.OrderBy(k => k, StringComparer.Ordinal));
            Assert.Equal(Sample("1005.mp3"), files["1005.mp3"]);
            Assert.Equal(Sample("msg-3001-4001.png"), files["msg-3001-4001.png"]);
            // The index: a header of the columns, then a row per call and per message file, the call time in UTC ticks.
            var index = System.Text.Encoding.UTF8.GetString(files["0_Index.csv"]).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.StartsWith("\"UserName\",\"ExtnNumber\",\"CallID\",\"CallDateTime\",", index[0]);
            // CSV quoting doubles the embedded quote, so the comment field reads "a 5"" disk".
            Assert.Contains(index, row => row.StartsWith($"\"agent\",\"201\",\"1001\",\"{new DateTime(2026, 3, 2, 9, 15, 0).Ticks}\",") && row.Contains(",\"a 5\"\" disk\","));
            Assert.Contains(index, row => row.Contains("\"1005.mp3\"") && row.Contains("\"2001.srf.zip\""));
            Assert.Contains(index, row => row.Contains("\"agent\",\"\",\"0\",") && row.Contains("\"msg-3001-4001.png\""));
            // The count is taken after blank lines are dropped and includes the header.
            Assert.Equal(9, index.Length);

            // A row starting "2,agent," shows that the run's archive was recorded; the other tests
            // look for the same "2," prefix to show that nothing was.
            Assert.Contains("2,agent,", File.ReadAllText(Path.Combine(svc.DataFolder, "Archives.csv")));
            var links = File.ReadAllText(Path.Combine(svc.DataFolder, "ArchiveLinks.csv"));
            Assert.Contains("2,1005,2001,,", links);
            Assert.Contains("2,0,,3001,4001", links);
            // The new image is loaded into the Media Viewer, and the downloaded files are cleared.
            Assert.Equal("1001,1005", app.Run(ViewerCalls));
            // chkBoxDoNotDeleteDownloadedFiles is left unchecked here, so the downloads are
            // removed once the image is written.
            Assert.False(File.Exists(Path.Combine(app.Work, "Files", "1001.mp3")));
            Assert.Contains("Update of the archive link table succeeded", status);
        }
    
        [Fact]
        public void DownloadOnlyKeepsTheDownloadedFilesAndWritesNoImage()
        {
            // Download only keeps the files and leaves the archive tables alone; 1003, in archive 1, is
            // included on request.
            var status = Create("txtUserName=admin;txtPassword=admin-pass;chkBoxDoNotCreateISOImage=true;chkBoxIncludeArchivedCalls=true");

            Assert.Equal(new[] { "1003.mp3", "1004.mp3", "1004.zip", "Messages.xml" },
                Directory.GetFiles(Path.Combine(app.Work, "Files")).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
            Assert.Equal(Sample("1004.zip"), File.ReadAllBytes(Path.Combine(app.Work, "Files", "1004.zip")));
            Assert.Empty(Directory.GetFiles(app.Work, "*.iso"));
            Assert.DoesNotContain("2,", File.ReadAllText(Path.Combine(svc.DataFolder, "Archives.csv")));
            // The reported count matches the four files listed above.
            Assert.Contains("Downloaded 4 file(s) for download only", status);
        }

        [Fact]
        public void AWrongPasswordIsRefused()
        {
            // Only the password is overridden; the run stops before PHASE 1 and never creates the
            // Files folder.
            var status = Create("txtPassword=wrong");

            Assert.Equal("Error: not authenticated. Check the user name and password.", app.Run(StatusLabel));
            Assert.DoesNotContain("PHASE 1", status);
            Assert.False(Directory.Exists(Path.Combine(app.Work, "Files")));
        }
    
        [Fact]
        public void TheDateRangeIsTakenInTheChosenTimeZoneAndKeptForTheNextRun()
        {
            // (UTC+09:00) Tokyo: the two days are 2026-03-01 15:00 to 2026-03-03 14:59:59 UTC, which leave out call 1005.
            Create("comboBoxTimeZoneList=8");

            Assert.Equal(new[] { "1001.mp3" }, IsoFiles(Path.Combine(app.Work, "Archive.iso")).Keys.Where(k => k.EndsWith(".mp3")));
            // The saved range is the picked days at midnight and at 23:59:59 with a Z suffix, not
            // shifted by the chosen zone.
            Assert.Equal("2026-03-02 00:00:00Z", app["StartDate"]);
            Assert.Equal("2026-03-03 23:59:59Z", app["EndDate"]);
        }

        [Fact]
        public void TheRecycleBinOptionArchivesTheCallsInTheBinOnly()
        {
            // Only call 1002 comes through, so the image holds just its recording and the index.
            Create("chkBoxArchiveRecylceBin=true");

            Assert.Equal(new[] { "0_Index.csv", "1002.mp3" }, IsoFiles(Path.Combine(app.Work, "Archive.iso")).Keys.OrderBy(k => k, StringComparer.Ordinal));
        }

        [Fact]
        public void ImagesAreSplitByTheMediumSizeEachWithItsIndex()
        {
            // A medium of 17,000 bytes (the size of the largest message with its files) for three days of
            // files (about 33,000 bytes); the archive tables are left alone and the downloads kept.
            app["OverrideFormatMaxSize"] = "17000";
            // The range grows to three days, the archive tables are left alone, and the downloads
            // are kept for the check below.
            Create("dtpStartDate=2026-03-01;chkBoxDoNotUpdateArchiveTables=true;chkBoxDoNotDeleteDownloadedFiles=true");

            // Sorting by path length and then ordinally must put the images in creation order for
            // the n_Index.csv check below to hold.
            var images = Directory.GetFiles(app.Work, "*.iso").OrderBy(f => f.Length).ThenBy(f => f, StringComparer.Ordinal)
                .Select(IsoFiles).ToList();
            Assert.Equal(3, images.Count);
            for (var n = 0; n < images.Count; n++)
            {
                Assert.Contains(n + "_Index.csv", images[n].Keys);
                // The 17,000-byte limit counts every file except the index, summing the byte
                // lengths read back from each image.
                Assert.True(images[n].Where(f => !f.Key.EndsWith("Index.csv")).Sum(f => f.Value.Length) <= 17000);
            }
            // Each file goes on one image, but for Messages.xml, which each image of messages carries.
            var files = images.SelectMany(i => i.Keys).Where(k => !k.EndsWith("Index.csv") && k != "Messages.xml").ToList();
            // If the distinct list equals the full list, no file other than Messages.xml appears
            // on two images.
            Assert.Equal(files.Distinct().OrderBy(f => f), files.OrderBy(f => f));
            Assert.Contains("RelatedMessages3003.xml", files);
            Assert.Contains("msg-3001-4001.png", files);

            Assert.DoesNotContain("2,", File.ReadAllText(Path.Combine(svc.DataFolder, "Archives.csv")));
            Assert.True(File.Exists(Path.Combine(app.Work, "Files", "1001.mp3")));
            // The last image is loaded into the Media Viewer, its cache beside the images.
            Assert.True(File.Exists(Path.Combine(app.Work, "Cache", "2_Index.csv")));
        }

        [Fact]
        public void AFileWhoseMd5DoesNotMatchIsLeftOut()
        {
            // The server hands out 1001's recording for call 1005, whose record carries the MD5 hash of 1005.mp3.
            var calls = Path.Combine(svc.DataFolder, "RecordedCalls.xml");
            // Only 1005's EncryptedCallID is swapped. The bytes it then downloads fail 1005's hash
            // check, so 1005 is dropped from the image, the index and the link table, while 1001
            // stays.
            File.WriteAllText(calls, File.ReadAllText(calls).Replace("<EncryptedCallID>Xk1005Q</EncryptedCallID>", "<EncryptedCallID>Xk1001~Q</EncryptedCallID>"));

            Create("");

            var files = IsoFiles(Path.Combine(app.Work, "Archive.iso"));
            Assert.Contains("1001.mp3", files.Keys);
            Assert.DoesNotContain("1005.mp3", files.Keys);
            Assert.DoesNotContain("\"1005\"", System.Text.Encoding.UTF8.GetString(files["0_Index.csv"]));
            Assert.DoesNotContain("2,1005,", File.ReadAllText(Path.Combine(svc.DataFolder, "ArchiveLinks.csv")));
        }

        [Fact]
        public void AFailedCallCountEndsTheRunWithoutAnImage()
        {
            // The server cannot read its calls, so the count of the range's calls fails.
            File.WriteAllText(Path.Combine(svc.DataFolder, "RecordedCalls.xml"), "not xml");

            // With no readable calls, the run must end without writing an image and without adding
            // a "2," row.
            Create("");

            Assert.Empty(Directory.GetFiles(app.Work, "*.iso"));
            Assert.DoesNotContain("2,", File.ReadAllText(Path.Combine(svc.DataFolder, "Archives.csv")));
        }

        [Fact]
        public void AFileNameWithBracesIsArchived()
        {
            // The attachment's name holds braces, which a format string would take for a placeholder.
            var attachments = Path.Combine(svc.DataFolder, "MessageAttachments.xml");
            File.WriteAllText(attachments, File.ReadAllText(attachments).Replace("msg-3001-4001.png", "msg-3001-4001{a}.png"));
            // The media file is renamed as well so the service can still serve it under the new
            // name; the image must hold the original bytes under the braced name.
            File.Move(Path.Combine(svc.DataFolder, "Media", "msg-3001-4001.png"), Path.Combine(svc.DataFolder, "Media", "msg-3001-4001{a}.png"));

            Create("");

            Assert.Equal(Sample("msg-3001-4001.png"), IsoFiles(Path.Combine(app.Work, "Archive.iso"))["msg-3001-4001{a}.png"]);
        }

        /// <summary>
        /// Both clicks happen within one call on the window's thread: the first starts the run, and
        /// the second is taken as the cancel. Create ignores the caption that is returned.
        /// </summary>
        private static void CreateAndCancel() => ArchiveClientApp.OnWindow(form =>
        {
            var button = ArchiveClientApp.Find<Button>(form, "btnBeginAllArcProcesses");
            button.PerformClick();
            var caption = button.Text;
            button.PerformClick();
            return caption;
        });

        private static void CancelWhileWriting() => ArchiveClientApp.OnWindow(form =>
        {
            // Reads the private _bgWorkerISOWriter field and clicks only once that worker is busy;
            // otherwise it returns "waiting" so the caller polls again.
            var writer = (BackgroundWorker)form.GetType().GetField("_bgWorkerISOWriter", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
            if (!writer.IsBusy)
            {
                return "waiting";
            }
            ArchiveClientApp.Find<Button>(form, "btnBeginAllArcProcesses").PerformClick();
            return "cancelled";
        });

        [Fact]
        public void CancelStopsTheDownloadsOrTheImageAndClearsTheWork()
        {
            // Cancel right after Create, while the data is fetched.
            var status = Create("", CreateAndCancel);
            Assert.Contains("Data retrieval cancelled.", status);
            Assert.Empty(Directory.GetFiles(app.Work, "*.iso"));
            // Ends the first program run before the media file is enlarged and the app is started
            // again.
            app.Stop();

            // Cancel while the image is written (a recording of 200 MB gives it the time).
            using (var recording = File.Create(Path.Combine(svc.DataFolder, "Media", "1001.mp3")))
            {
                // 200L << 20 is 200 × 1,048,576 = 209,715,200 bytes; SetLength makes a file of
                // that size.
                recording.SetLength(200L << 20);
            }
            app.Start();
            app.Run(Set, Sample2Days);
            app.Run(Click);
            var cancelled = false;
            // Tries up to 3000 times with a 10 ms sleep between tries, about 30 seconds plus call
            // time, until the writer is busy and the cancel click is made.
            for (var i = 0; i < 3000 && !cancelled; i++)
            {
                cancelled = app.Run(CancelWhileWriting) == "cancelled";
                Thread.Sleep(10);
            }
            // Lets the cancelled run finish before the checks.
            Wait();
            Assert.True(cancelled);
            Assert.Empty(Directory.GetFiles(app.Work, "*.iso"));
            // The cancel also removes the recording that was already downloaded.
            Assert.False(File.Exists(Path.Combine(app.Work, "Files", "1001.mp3")));
            Assert.Equal("Create", app.Run(Caption));
            Assert.DoesNotContain("2,", File.ReadAllText(Path.Combine(svc.DataFolder, "Archives.csv")));
        }

        private static void Caption() => ArchiveClientApp.OnWindow(form => ArchiveClientApp.Find<Button>(form, "btnBeginAllArcProcesses").Text);
    }
}
