/*
 * Event handlers for the archive client form. They choose an ISO or index file and an output
 * folder, load the media viewer grid and the three message viewer grids, convert message times to
 * the time zone picked in the combo box, open media or attachments copied out of the ISO, and save
 * the window's geometry on close. The handlers share state through the static ArcStateItems fields
 * (input file, output location, select-all flag, last message) and the _nrOfRowsSelected counter.
 * BtnISOFileLoadClick needs a set order: reset the auto event, start the background worker, then
 * block until the event is set before it fills the message grids. The grid click handlers all take
 * ArcStateItems._dgIsoContentViewerLock, so only one of them can run its body at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace PelroNo
{
    public partial class SRIPArchiveClientForm : Form
    {
        /// <summary>
        /// Sets the shared buttons for the tab just chosen. The Documentation tab hides copy and
        /// select-all and shows the begin button only while _bgWorkerSqlDataWebService is busy. The
        /// media viewer tab, matched by its text or by index 2, switches to restore mode when the
        /// index-contents group is enabled, and returns early so the Create/Cancel text below is
        /// not applied.
        /// </summary>
        private void TabControlISOWriterSelectedIndexChanged(object sender, EventArgs e)
        {
            TabControl tc = sender as TabControl;
            if (tc != null)
            {
                int tabIndex = tc.SelectedIndex;
                var selectedTabText = tc.SelectedTab.Text;

                if (selectedTabText.Equals(Properties.Resources.RES_TAB_Documentation))
                {
                    btnCopyText.Visible = btnSelectAll.Visible = false;
                    btnBeginAllArcProcesses.Visible = _bgWorkerSqlDataWebService.IsBusy;
                    return;
                }

                // Every tab other than Documentation gets copy and begin buttons visible again,
                // even if an earlier visit hid them.
                btnCopyText.Visible = btnBeginAllArcProcesses.Visible = true;

                if (selectedTabText.Equals(Properties.Resources.RES_TAB_Media_Viewer) || tabIndex == 2)
                {
                    if (grpBoxIndexContents.Enabled)
                    {
                        ChangeCreateButtonToRestoreButton();
                        return;
                    }
                }

                btnBeginAllArcProcesses.Enabled = true;
                // The button label follows the group box: Create while grpBoxIndexContents is
                // enabled, Cancel while it is disabled.
                btnBeginAllArcProcesses.Text = grpBoxIndexContents.Enabled
                                                   ? Properties.Resources.RES_BTN_Create
                                                   : Properties.Resources.RES_BTN_Cancel;
                btnSelectAll.Visible = false;
            }
        }

        /// <summary>
        /// The load button is enabled only when the input path is non-empty, holds ".iso" or the
        /// index CSV name as a case-sensitive substring, and an output folder is set. For example
        /// "disc.iso" passes and "DISC.ISO" does not.
        /// </summary>
        private void TxtISOFileTextChanged(object sender, EventArgs e)
        {
            btnISOFileLoad.Enabled = (txtISOFile.Text.Length > 0 && (txtISOFile.Text.Contains(".iso")
                                                                     ||
                                                                     txtISOFile.Text.Contains(
                                                                         ArcStateItems._indexCsvFileName))
                                      && txtISOFileReaderOutputDir.Text.Length > 0);

            // Select-all needs at least two grid rows; the header-click handler likewise treats
            // RowCount - 1 as the number of selectable rows.
            btnSelectAll.Enabled = _dgISOContentView.Rows.Count > 1;
            // Copied on each keystroke into shared state, which later handlers read as the file to
            // load.
            ArcStateItems._isoReaderInputFile = txtISOFile.Text;
        }

        private void BtnISOFileBrowseClick(object sender, EventArgs e)
        {
            // The second filter entry matches any file name ending in "index.csv", which pairs
            // with the index CSV check in the text-changed handlers.
            _ofDlg.Filter = "ISO Files|*.iso|Index Files|*index.csv";

            if (_ofDlg.ShowDialog(this).Equals(DialogResult.OK))
            {
                // Setting the text box raises TxtISOFileTextChanged when the name differs, which
                // rewrites the same field and re-evaluates the load button.
                ArcStateItems._isoReaderInputFile = txtISOFile.Text = _ofDlg.FileName;
            }
        }

        /// <summary>
        /// Loads the chosen ISO or index into the media viewer, then fills the message viewer
        /// through a background worker while this UI thread waits. Controls are disabled for the
        /// whole run and re-enabled in finally, even after an error.
        /// </summary>
        private void BtnISOFileLoadClick(object sender, EventArgs e)
        {
            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

            Cursor.Current = Cursors.WaitCursor;
            try
            {
                DisableControls(true);
                // The cache is cleared only for a real click; a call made with null event args
                // keeps files that were already extracted.
                if (e != null)
                {
                    DeleteFilesInCache();
                }

                // Resets select-all to its initial state before the grid is rebuilt, so the button
                // label and flag match a fresh load.
                btnSelectAll.Text = ArcStateItems._strSelectAll;
                ArcStateItems._selectAllRows = false;

                PopulateMediaViewerPage();

                // The begin and select-all buttons both follow the same two-row rule used by the
                // text-changed handlers.
                btnSelectAll.Enabled = btnBeginAllArcProcesses.Enabled = _dgISOContentView.Rows.Count > 1;

                toolStripTextBoxFilter.Enabled = true;
                grpBoxIndexContents.Text = Properties.Resources.RES_ContentsFor + ArcStateItems._contentsForVolumeName;

                // Reset must come before RunWorkerAsync, or WaitOne could return at once on a
                // signal left over from an earlier load.
                ArcStateItems.AutoEventPopulateMessageViewerTab.Reset();

                // Grid bindings are suspended so the grids do not react while the worker produces
                // their data.
                SuspendMessageViewerGridBindings();

                _bgWorkerPopulatesMessageViewerTab.RunWorkerAsync();

                Log.LogWrite("Begin waiting for PopulateMessageViewerPage() to complete...");
                // Blocks the UI thread, so no window messages are handled until the event is set;
                // controls stay disabled during the wait.
                ArcStateItems.AutoEventPopulateMessageViewerTab.WaitOne();

                Log.LogWrite("Did we create any user message xml files? " + _foundUserMessagesXml);

                // The flag is read only after the wait, once population has reported whether any
                // user message XML was produced.
                if (_foundUserMessagesXml)
                {
                    LoadFirstMessageViewerPage();
                }
                else
                {
                    // Empty tables clear rows left by any previous load, so the message grids
                    // never show another volume's data.
                    _dgvMessages.DataSource = new System.Data.DataTable();
                    _dgvRelatedMessages.DataSource = new System.Data.DataTable();
                    _dgvMessageAttachments.DataSource = new System.Data.DataTable();
                }
            }
            catch (Exception exception)
            {
                // The error text is kept in _msgs; finally appends whatever _msgs holds to the
                // status box.
                ArcStateItems._msgs = ErrorMessageString(exception);
                UpdateEventViewer(ArcStateItems._msgs, EventLogEntryType.Error);
            }
            finally
            {
                Log.LogWrite("Ready to enable controls...");
                DisableControls(false);
                Cursor.Current = Cursors.Default;

                PopulateStatusTextBox(
                    Properties.Resources.
                        SRIPArchiveClientForm_BtnISOFileLoadClick_Message_viewer_grid + ArcStateItems._msgs, true);

                Log.LogWrite(string.Format("Exit {0}()...", MethodBase.GetCurrentMethod().Name));
            }
        }

        /// <summary>
        /// Same enable rule as TxtISOFileTextChanged. The folder is stored in shared state and used
        /// as a plain string prefix for file paths in DgvMessagesRowEnter and the two Invoke
        /// methods.
        /// </summary>
        private void TxtISOFileReaderOutputDirTextChanged(object sender, EventArgs e)
        {
            btnISOFileLoad.Enabled = (txtISOFile.Text.Length > 0 && (txtISOFile.Text.Contains(".iso")
                                                                     ||
                                                                     txtISOFile.Text.Contains(
                                                                         ArcStateItems._indexCsvFileName))
                                      && txtISOFileReaderOutputDir.Text.Length > 0);

            btnSelectAll.Enabled = _dgISOContentView.Rows.Count > 1;

            ArcStateItems._isoReaderOutputLocation = txtISOFileReaderOutputDir.Text;
        }

        private void BtnISOReaderOutputDirClick(object sender, EventArgs e)
        {
            // Assigning the chosen path to the text box raises
            // TxtISOFileReaderOutputDirTextChanged, which stores it and re-checks the load button.
            if (_fbDlg.ShowDialog(this).Equals(DialogResult.OK))
            {
                txtISOFileReaderOutputDir.Text = _fbDlg.SelectedPath;
            }
        }

        /// <summary>
        /// Copies the selection, or the whole status text when nothing is selected, to the
        /// clipboard. An empty status box does nothing and shows no message.
        /// </summary>
        private void BtnCopyTextClick(object sender, EventArgs e)
        {
            if (txtBoxStatus.Text.Length > 0)
            {
                if (txtBoxStatus.SelectionLength < 1)
                {
                    txtBoxStatus.SelectAll();
                }
                txtBoxStatus.Copy();
                txtBoxStatus.SelectionLength = 0; // deselect whatever is in the set
                MessageBox.Show(this, Properties.Resources.RES_StatusContentCopied, "", MessageBoxButtons.OK,
                                MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// When a message row becomes current, loads that message's related-messages and
        /// attachments XML files and binds them to the two lower grids. The timing and logging in
        /// finally run on every path.
        /// </summary>
        private void DgvMessagesRowEnter(object sender, DataGridViewCellEventArgs e)
        {
            var sw = new Stopwatch();
            sw.Start();

            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

            try
            {
                DataGridView dgv = sender as DataGridView;
                if (dgv != null)
                {
                    try
                    {
                        // Reads MessageID by column name, so the grid's column order does not
                        // matter; GetColumnIndex decides what happens if the column is missing.
                        object val = dgv[GetColumnIndex(dgv, "MessageID"), e.RowIndex].FormattedValue;

                        if (val != null)
                        {
                            // A non-numeric id throws here; the inner catch logs it and leaves
                            // both lower grids as they were. For id 1234 the path is the output
                            // location + related-messages name + "1234.xml".
                            long messageId = long.Parse(val.ToString());

                            var dt = PopulateDataTable(ArcStateItems._isoReaderOutputLocation +
                                                       _relatedMessagesXmlFileName + messageId + ".xml");

                            // When the file gives no rows, an empty list is converted to a table
                            // so the grid still gets the typed column layout instead of no
                            // columns.
                            if (dt.Rows.Count < 1)
                            {
                                List<IndexLayoutRelatedMessagesCSV> ilrmc = new List<IndexLayoutRelatedMessagesCSV>();
                                System.Data.DataTable rtn = ilrmc.ToDataTable(_relatedMessagesXmlFileName);
                                dt = rtn;
                            }

                            // A new binding source for each row; RaiseListChangedEvents is off, so
                            // later edits to the table do not push list-change notifications to
                            // the grid.
                            _relatedMessagesBindingSource = new BindingSource {DataSource = dt, RaiseListChangedEvents = false};
                            _dgvRelatedMessages.DataSource = _relatedMessagesBindingSource;

                            // Uses the same id and naming scheme as above, with the attachments
                            // file name prefix.
                            var dt2 = PopulateDataTable(ArcStateItems._isoReaderOutputLocation +
                                                        _messageAttachmentsXmlFileName + messageId + ".xml");

                            if (dt2.Rows.Count < 1)
                            {
                                List<IndexLayoutMessageAttachmentsCSV> rtn = new List<IndexLayoutMessageAttachmentsCSV>();
                                System.Data.DataTable rta = rtn.ToDataTable(_messageAttachmentsXmlFileName);
                                dt2 = rta;
                            }

                            _messageAttachmentBindingSource = new BindingSource {DataSource = dt2, RaiseListChangedEvents = false};
                            _dgvMessageAttachments.DataSource = _messageAttachmentBindingSource;
                        }
                    }
                    catch (Exception exc)
                    {
                        Log.LogWrite(ErrorMessageString(exc));
                    }
                }
            }
            finally
            {
                Log.LogWrite(String.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name,
                                           FormatElapsedTime(sw)));
            }

        }

        /// <summary>
        /// Rewrites each MessageTime cell from UTC into the zone chosen in comboBoxTimeZoneList,
        /// stored as an ISO 8601 round-trip ("o") string.
        /// </summary>
        private void DgvMessagesDataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            try
            {
                var dgv = sender as DataGridView;

                // A page is converted once: the grid raises this again for the same source (when its
                // tab is shown), and the cells then hold the zone's time already.
                if (dgv == null || dgv.Tag == dgv.DataSource)
                {
                    return;
                }
                // Recording the bound source in Tag is what makes the guard above skip repeat
                // events for this source; binding a new page makes Tag differ again.
                dgv.Tag = dgv.DataSource;

                // Grids without a MessageTime column are left untouched.
                int idx = GetColumnIndex(dgv, "MessageTime");
                if (idx < 0)
                {
                    return;
                }

                foreach (var row in dgv.Rows.Cast<DataGridViewRow>()
                                        .Where(r => r != null))
                {
                    object val = row.Cells[idx].FormattedValue;
                    if (val != null)
                    {
                        // Convert.ToDateTime parses with the current culture. A zone name missing
                        // from TzDictionary, or no selected item, throws; the outer catch logs it
                        // and the remaining rows stay unconverted.
                        var local =
                            CTI.emPulse.Business.TimeZoneData.
                                ConvertUtcToTimeZone(
                                    Convert.ToDateTime(val.ToString()),
                                    ArcStateItems.TzDictionary[comboBoxTimeZoneList.SelectedItem.ToString()]);

                        // If the conversion returns no value, reading Value throws and the loop
                        // stops, with the same logging.
                        var localtime = local.Value.ToString("o");

                        if (!string.IsNullOrEmpty(localtime))
                        {
                            row.Cells[idx].Value = localtime;
                        }

                    }
                }

            }
            catch (Exception exc)
            {
                Log.LogWrite(ErrorMessageString(exc));
            }

        }

        /// <summary>
        /// Does the same MessageTime conversion for the related-messages grid. There is no Tag
        /// check here, so every binding-complete event runs the conversion over the cells as they
        /// stand.
        /// </summary>
        private void DgvRelatedMessagesDataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            try
            {
                var dgv = sender as DataGridView;

                if (dgv == null)
                {
                    return;
                }

                int idx = GetColumnIndex(dgv, "MessageTime");
                if (idx < 0)
                {
                    return;
                }

                foreach (var row in dgv.Rows.Cast<DataGridViewRow>()
                                        .Where(r => r != null))
                {
                    object val = row.Cells[idx].FormattedValue;
                    if (val != null)
                    {
                        var local =
                            CTI.emPulse.Business.TimeZoneData.
                                ConvertUtcToTimeZone(
                                    Convert.ToDateTime(val.ToString()),
                                    ArcStateItems.TzDictionary[comboBoxTimeZoneList.SelectedItem.ToString()]);
                        var localtime = local.Value.ToString("o");
                        if (!string.IsNullOrEmpty(localtime))
                        {
                            row.Cells[idx].Value = localtime;
                        }

                    }
                }

            }
            catch (Exception exc)
            {
                Log.LogWrite(ErrorMessageString(exc));
            }
        }

        /// <summary>
        /// Replaces the full attachment path in each MessageAttachmentFileLocation cell with the
        /// name returned by GetRecordingFileName, so the link shows just the file name.
        /// </summary>
        private void DgvMessageAttachmentsDataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            try
            {
                var dgv = sender as DataGridView;

                if (dgv == null)
                {
                    return;
                }

                int idx = GetColumnIndex(dgv, "MessageAttachmentFileLocation");
                if (idx < 0)
                {
                    return;
                }

                //hack to strip away the path, leave just the file name for row links

                foreach (var row in dgv.Rows.Cast<DataGridViewRow>()
                                        .Where(r => r != null))
                {
                    object val = row.Cells[idx].FormattedValue;
                    if (val != null)
                    {

                        var fileNameToRecord = GetRecordingFileName(val.ToString());

                        // An empty result leaves the cell holding the original path.
                        if (!string.IsNullOrEmpty(fileNameToRecord))
                        {
                            row.Cells[idx].Value = fileNameToRecord;
                        }
                    }
                }

            }
            catch (Exception exc)
            {
                Log.LogWrite(ErrorMessageString(exc));
            }
        }

        /// <summary>
        /// Takes the shared grid lock and returns at once for header clicks, where RowIndex is -1;
        /// exceptions are logged and the exit timing is always written.
        /// </summary>
        private void DgvMessageAttachmentsCellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            var sw = new Stopwatch();
            sw.Start();

            Log.LogWrite(String.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

            lock (ArcStateItems._dgIsoContentViewerLock)
            {
                try
                {
                    if (e.RowIndex < 0)
                    {
                        return;
                    }

                    var columnType = _dgvMessageAttachments.Columns[e.ColumnIndex].GetType();
                }
                catch (Exception exception)
                {
                    Log.LogWrite("Error during cell content click...");
                    
                    Log.LogWrite(ErrorMessageString(exception));
                }
                finally
                {
                    Log.LogWrite(String.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name,
                                               FormatElapsedTime(sw)));
                }

            }
        }

        /// <summary>
        /// Opens an attachment on double-click, but only in link columns. The lock is held for the
        /// whole open, including any copy out of the ISO, so other grid clicks wait until it
        /// finishes.
        /// </summary>
        private void DgvMessageAttachmentsCellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            var sw = new Stopwatch();
            sw.Start();

            Log.LogWrite(String.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

            lock (ArcStateItems._dgIsoContentViewerLock)
            {
                try
                {
                    if (e.RowIndex < 0)
                    {
                        return;
                    }

                    var columnType = _dgvMessageAttachments.Columns[e.ColumnIndex].GetType();

                    // The check compares exact types, so a column class derived from
                    // DataGridViewLinkColumn would not match.
                    if (columnType.Equals(typeof (DataGridViewLinkColumn)))
                    {
                        Cursor.Current = Cursors.WaitCursor;
                        InvokeAttachmentContentViewingSystem(e);
                    }
                }
                catch (Exception exception)
                {
                    Log.LogWrite("Error during cell double-click...");
                    Log.LogWrite(ErrorMessageString(exception));
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                    Log.LogWrite(String.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name,
                                               FormatElapsedTime(sw)));
                }
            }
        }


        /// <summary>
        /// A click on header column 0 flips the select-all flag, rebuilds the media page, and sets
        /// the counter to match. With 11 rows selecting all gives 10; clearing gives 0. Clicks do
        /// nothing while the select-all button is disabled.
        /// </summary>
        private void DgvISOContentViewColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (btnSelectAll.Enabled)
            {
                // the header column  is where the select all checkbox lives
                if (e.ColumnIndex == 0)
                {
                    ArcStateItems._selectAllRows = !ArcStateItems._selectAllRows;

                    PopulateMediaViewerPage();

                    if (ArcStateItems._selectAllRows)
                    {
                        _nrOfRowsSelected = _dgISOContentView.RowCount - 1;
                        btnSelectAll.Text = ArcStateItems._strSelectNone;
                    }
                    else
                    {
                        _nrOfRowsSelected = 0;
                        btnSelectAll.Text = ArcStateItems._strSelectAll;
                    }
                    // Refreshes the current cell so an edit in progress shows the rebuilt check
                    // state.
                    _dgISOContentView.RefreshEdit();
                }
            }
        }

        /// <summary>
        /// Toggles a checkbox cell by hand and keeps _nrOfRowsSelected in step. FormattedValue is
        /// the state before this click, so it is inverted and written back: "False" becomes true
        /// and the counter goes up.
        /// </summary>
        private void DgvISOContentViewCellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            var sw = new Stopwatch();
            sw.Start();

            Log.LogWrite(String.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

            lock (ArcStateItems._dgIsoContentViewerLock)
            {
                try
                {
                    if (e.RowIndex < 0)
                    {
                        return;
                    }

                    Type columnType = _dgISOContentView.Columns[e.ColumnIndex].GetType();

                    if (columnType == typeof (DataGridViewCheckBoxColumn))
                    {
                        object val = _dgISOContentView[e.ColumnIndex, e.RowIndex].FormattedValue;

                        // Boolean.Parse throws on text other than True or False; the catch logs it
                        // and the cell is left unchanged. A null value counts as unchecking and
                        // decrements the counter.
                        var isChecked = val != null && !Boolean.Parse(val.ToString());

                        _dgISOContentView[e.ColumnIndex, e.RowIndex].Value = isChecked;

                        if (isChecked)
                        {
                            Interlocked.Increment(ref _nrOfRowsSelected);
                        }
                        else {
                            Interlocked.Decrement(ref _nrOfRowsSelected);
                        }

                        // The label reads Select All only when the counter is exactly zero; any
                        // checked row switches it to Select None.
                        btnSelectAll.Text = _nrOfRowsSelected.Equals(0) ? ArcStateItems._strSelectAll : ArcStateItems._strSelectNone;
                    }
                }
                catch (Exception exception)
                {
                    Log.LogWrite("Error during cell content click...");

                    ArcStateItems._msgs = ErrorMessageString(exception);
                    Log.LogWrite(ArcStateItems._msgs);
                }
                finally
                {
                    Log.LogWrite(String.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name,
                                               FormatElapsedTime(sw)));
                }
            }
        }

        /// <summary>
        /// A double-click on a link column plays or opens that row's media under the shared lock;
        /// other column types are ignored.
        /// </summary>
        private void DgvISOContentViewCellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            var sw = new Stopwatch();
            sw.Start();

            Log.LogWrite(String.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

            lock (ArcStateItems._dgIsoContentViewerLock)
            {
                try
                {
                    if (e.RowIndex < 0)
                    {
                        return;
                    }

                    Type columnType = _dgISOContentView.Columns[e.ColumnIndex].GetType();

                    if (columnType == typeof (DataGridViewLinkColumn))
                    {
                        Cursor.Current = Cursors.WaitCursor;
                        // Sleep(0) gives up the rest of the thread's time slice before the long
                        // playback call.
                        Thread.Sleep(0);
                        InvokeMediaPlaybackSystem(e);
                    }
                }
                catch (Exception exception)
                {
                    Log.LogWrite("Error during cell double-click...");

                    ArcStateItems._msgs = ErrorMessageString(exception);
                    Log.LogWrite(ArcStateItems._msgs);
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                    Log.LogWrite(String.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name,
                                               FormatElapsedTime(sw)));
                }
            }
        }

        /// <summary>
        /// Finds the media file for a link cell, reusing the copy in the output folder or
        /// extracting it with LoadISOContentToLocal, then acts on its extension. There is only
        /// try/finally here, so exceptions reach the calling double-click handler, which logs them.
        /// </summary>
        private void InvokeMediaPlaybackSystem(DataGridViewCellEventArgs e)
        {
            var sw = new Stopwatch();
            sw.Start();

            Log.LogWrite(String.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

            try
            {
                Log.LogWrite("Extract the audio/video/etc file from ISO...");

                var fileName = _dgISOContentView[e.ColumnIndex, e.RowIndex].Value.ToString();
                string loadedFileName = ArcStateItems._isoReaderOutputLocation + fileName;

                if (!File.Exists(loadedFileName))
                {
                    // LoadISOContentToLocal returns the local path, or an empty value when the
                    // file cannot be retrieved; the check below handles that case.
                    loadedFileName = LoadISOContentToLocal(fileName);
                }
                else
                {
                    Log.LogWrite(string.Format("{0} has been cached previously and will be reused...", loadedFileName));
                }

                //if valid file, open it
                if (!string.IsNullOrEmpty(loadedFileName))
                {
                    // The extension without its dot, in upper case, picks the enum member:
                    // "call.mp3" gives MP3. An extension that is not a member makes Enum.Parse
                    // throw ArgumentException.
                    var fType =
                        (SupportedDownloadFileTypes)Enum.Parse(typeof (SupportedDownloadFileTypes),
                                                               new FileInfo(loadedFileName).Extension.ToUpper().Substring
                                                                   (1));
                    switch (fType)
                    {
                        // The default branch opens ZIP archives with the shell; any other type
                        // that is not MP3 or SRF does nothing.
                        default:
                            // catch a zip archive
                            if (fType.Equals(SupportedDownloadFileTypes.ZIP))
                            {
                                Log.LogWrite("Open this zip archive file: " + loadedFileName);
                                Process.Start(loadedFileName);
                            }
                            break;
                        case SupportedDownloadFileTypes.MP3:
                            Log.LogWrite("Play this audio file: " + loadedFileName);
                            Process.Start(loadedFileName);
                            break;
                        case SupportedDownloadFileTypes.SRF:

                            // For SRF, with QuickTime found, the recording is turned into a .MOV
                            // beside it and played with its audio; without QuickTime, the SRF is
                            // opened with its shell association.
                            if (TestHasQuickTime())
                            {
                                // The progress step and status text are saved here and restored in
                                // finally, whatever happens below.
                                int stepToRestore = toolStripProgressBar.Step;
                                var status = toolStripStatusLabel.Text;

                                try
                                {
                                    Log.LogWrite("Step 1. Init video setup...");
                                    toolStripProgressBar.Visible = true;
                                    toolStripProgressBar.Style = ProgressBarStyle.Continuous;
                                    // Four PerformStep calls of 25 each; a reused movie or audio
                                    // file skips its step, so the bar can end below the full 100.
                                    toolStripProgressBar.Step = 25;
                                    toolStripStatusLabel.Text =
                                        string.Format(Properties.Resources.RES_OpeningAudioVideoFile);

                                    var success = true;

                                    // The video path is the same file with a .MOV extension, for
                                    // example rec.srf becomes rec.MOV; an existing .MOV is reused.
                                    var video = Path.ChangeExtension(loadedFileName, ".MOV");
                                    Log.LogWrite("Prepare to process or reuse this video file: " + video);

                                    if (!File.Exists(video))
                                    {
                                        Log.LogWrite("Step 2. Create the movie file...");
                                        // The exporter gets its own new ProgressBar that is never
                                        // added to the form, so its progress is not shown.
                                        var movMaker = new ScreenRecordingExporter.MovMaker(video, new ProgressBar());
                                        toolStripProgressBar.PerformStep();
                                        Log.LogWrite("Step 2 Results: success...");

                                        Log.LogWrite("Step 3. Create movie file from: " + loadedFileName);
                                        // The result of MakeMovie decides whether the audio fetch
                                        // and playback below take place.
                                        success = movMaker.MakeMovie(loadedFileName, 0, new[] {""}, new[] {0L}, new long[1]);
                                        Log.LogWrite(success ? "Step 3 Results: success..." : "Step 3 Results: failure...");
                                        toolStripProgressBar.PerformStep();
                                    }
                                    else
                                    {
                                        Log.LogWrite(
                                            string.Format("{0} has been downloaded previously and will be reused...",
                                                          video));
                                    }

                                    if (success)
                                    {
                                        // The audio file's name comes from the recordedFileName
                                        // column of the same row and sits in the folder of the
                                        // loaded recording.
                                        var audio = new FileInfo(loadedFileName).DirectoryName + "\\" +
                                                    _dgISOContentView["recordedFileNameDataGridViewTextBoxColumn",e.RowIndex].Value.ToString();

                                        Log.LogWrite(
                                            "Step 4. Retrieve or reuse this audio file locally: " + audio);

                                        if
                                            (!File.Exists(
                                                audio))
                                        {
                                            LoadISOContentToLocal(
                                                audio);

                                            toolStripProgressBar.PerformStep();
                                        }
                                        else
                                        {
                                            Log.LogWrite(
                                                string.Format(
                                                    "{0} has been downloaded previously and will be reused...", audio));
                                        }


                                        Log.LogWrite("Step 5. Start movie...");
                                        // Playback starts only after the movie and its audio are
                                        // both present locally.
                                        StartMovie(video);

                                        toolStripProgressBar.PerformStep();
                                    }
                                    else
                                    {
                                        Log.LogWrite("Unable to play video...");
                                    }

                                }
                                catch (Exception exc)
                                {
                                    // A failure in any step is logged, stored in _msgs and shown
                                    // as a message box; finally still restores the status bar.
                                    ArcStateItems._msgs = ErrorMessageString(exc);

                                    Log.LogWrite(ArcStateItems._msgs);

                                    MessageBox.Show(string.Format(Properties.Resources.RES_UnableToOpenVideoFile));
                                }
                                finally
                                {
                                    Log.LogWrite("Step 6. Clean up...");

                                    toolStripStatusLabel.Text = status;
                                    toolStripProgressBar.Visible = false;
                                    toolStripProgressBar.Step = stepToRestore;
                                }
                            }
                            else
                            {
                                Log.LogWrite("Open this Screen Recording archive file: " + loadedFileName);
                                Process.Start(loadedFileName);
                            }

                            break;
                    }
                }
                else
                {
                    Log.LogWrite(string.Format("Unable to retrieve media: {0}", fileName));
                }
            }
            finally
            {
                Log.LogWrite(String.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name,
                                           FormatElapsedTime(sw)));
            }
        }

        /// <summary>
        /// Returns the cached answer from the static nullable _hasQuickTime. The registry is
        /// scanned only on the first call; later calls, from any form instance, reuse the result.
        /// </summary>
        private static bool TestHasQuickTime()
        {
            // check for presence of Quick Time
            if (_hasQuickTime != null)
            {
                return (bool) _hasQuickTime;
            }

            _hasQuickTime = TestProgramIsInstalledOnLocalMachine(@"%Quicktime%");

            return (bool)_hasQuickTime;
        }

        /// <summary>
        /// Looks for an installed program whose DisplayName under the machine's Uninstall key
        /// matches a pattern with optional % marks, comparing in lower case. "%x%" needs a name
        /// that starts or ends with x, "%x" a name ending in x, "x%" one starting with x, and bare
        /// "x" any name containing x. For "%Quicktime%", "QuickTime Player" matches because it
        /// starts with "quicktime".
        /// </summary>
        private static bool TestProgramIsInstalledOnLocalMachine(string searchText)
        {
            Log.LogWrite("Searching installed programs for " + (searchText ?? string.Empty) + ".");
            try
            {
                var search = (searchText ?? string.Empty).ToLower();

                const string subkey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
                var keyList = new List<string>();

                using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subkey))
                {
                    // A missing Uninstall key, an unreadable subkey or a non-string DisplayName
                    // throws; the catch logs it and the whole search returns false.
                    foreach (var keyname in key.GetSubKeyNames())
                    {
                        var subkey1 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subkey + "\\" + keyname);
                        var value = subkey1.GetValue("DisplayName");
                        if (value != null)
                            keyList.Add(((string) value).ToLower());
                    }
                }

                foreach (var item in keyList)
                {
                    // The % marks are removed only from the target text; the original search
                    // string still holds them for the position rules below.
                    var tgt = search.Replace(@"%", "");
                    if (item.Contains(tgt))
                    {
                        if (search.StartsWith(@"%") && search.EndsWith(@"%"))
                        {
                            if (!item.StartsWith(tgt) && !item.EndsWith(tgt))
                            {
                                continue;
                            }
                            Log.LogWrite(item + " found.");
                            return true;
                        }
                        if (search.StartsWith(@"%") && !item.EndsWith(tgt))
                        {
                            continue;
                        }
                        if (search.EndsWith(@"%") && !item.StartsWith(tgt))
                        {
                            continue;
                        }
                        Log.LogWrite(item + " found.");
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                Log.LogWrite("Error searching installed programs for " + (searchText ?? string.Empty) + ".");
            }
            return false;
        }

        /// <summary>
        /// Opens a message attachment with the shell after copying it out of the ISO if it is not
        /// already cached. Names containing ".EXE" anywhere, in any case, are refused first, so
        /// "setup.exe.txt" is refused too.
        /// </summary>
        private void InvokeAttachmentContentViewingSystem(DataGridViewCellEventArgs e)
        {
            var sw = new Stopwatch();
            sw.Start();

            Log.LogWrite(String.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

            try
            {
                Log.LogWrite("Extract the message attachment from ISO...");

                // The cell normally already holds a bare name from
                // DgvMessageAttachmentsDataBindingComplete; GetRecordingFileName runs again on it
                // here.
                string fileName = GetRecordingFileName(_dgvMessageAttachments[e.ColumnIndex, e.RowIndex].Value.ToString());

                if (!string.IsNullOrEmpty(fileName) && fileName.ToUpper().Contains(".EXE"))
                {
                    var msg = string.Format(@"'{0}' is an executable file and for safety, will not be opened...", fileName);
                    Log.LogWrite(msg);
                    MessageBox.Show(msg);
                    return;
                }

                string loadedFileName = ArcStateItems._isoReaderOutputLocation + fileName;

                // A cached file in the output folder is reused; otherwise LoadISOContentToLocal
                // returns the local path or an empty value.
                if (!File.Exists(loadedFileName))
                {
                    loadedFileName = LoadISOContentToLocal(fileName);
                }
                else
                {
                    Log.LogWrite("This file has been cached previously and will be reused...");
                }

                //if valid file, open it
                if (!string.IsNullOrEmpty(loadedFileName))
                {
                    Process.Start(loadedFileName);
                }
                else
                {
                    // An empty result from loading is reported both in the log and in a message
                    // box.
                    var msg = string.Format(@"Unable to find file: {0}", fileName);
                    Log.LogWrite(msg);
                    MessageBox.Show(msg);
                }

            }
            finally
            {
                Log.LogWrite(String.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name,
                                           FormatElapsedTime(sw)));
            }
        }

        /// <summary>
        /// Saves window size, position and state to user settings before the form closes, then
        /// writes the closing banner and closes the logger. Handlers that run after this one should
        /// not rely on the log.
        /// </summary>
        private void SRIPArchiveClientFormFormClosing(object sender, FormClosingEventArgs e)
        {
            // save window location and size to settings
            Properties.Settings.Default.WindowWidth = Width;
            Properties.Settings.Default.WindowHeight = Height;
            Properties.Settings.Default.WindowLocationX = Location.X;
            Properties.Settings.Default.WindowLocationY = Location.Y;
            // WindowState is stored as its enum name string.
            Properties.Settings.Default.WindowState = Convert.ToString(WindowState,
                                                                       System.Globalization.CultureInfo.
                                                                           CurrentCulture);
            // save these settings to local user disk
            Properties.Settings.Default.Save();

            Log.LogWrite("Exiting Archive Client Tool...\r\n===#########**FINISHED**ARCHIVE**############===\r\n");
            Log.CloseLogger();
        }

        /// <summary>
        /// Runs every delegate subscribed to _cancelOnFormClosed once the form has closed; nothing
        /// happens when none is subscribed.
        /// </summary>
        private void SRIPArchiveClientFormFormClosed(object sender, FormClosedEventArgs e)
        {
            if (_cancelOnFormClosed != null)
            {
                var invocations = _cancelOnFormClosed.GetInvocationList();
                if (invocations.Length > 0)
                {
                    _cancelOnFormClosed();
                }
            }
        }

        /// <summary>
        /// Save Location is enabled only when a user name is present; the name is copied into
        /// shared state on each change.
        /// </summary>
        private void TxtUserNameTextChanged(object sender, EventArgs e)
        {
            if (txtUserName.Text.Length.Equals(0))
            {
                btnSaveLocation.Enabled = false;
            }
            else
            {
                btnSaveLocation.Enabled = true;
            }

            ArcStateItems._userName = txtUserName.Text;
        }

        private void TxtPasswordTextChanged(object sender, EventArgs e)
        {
            // The password is copied into shared state as plain text on each keystroke.
            ArcStateItems._password = txtPassword.Text;
        }

        /// <summary>
        /// Forwards each value change to the validation handler, so checks run right away instead
        /// of waiting for focus to leave the control.
        /// </summary>
        private void DtpStartDateValueChanged(object sender, EventArgs e)
        {
            DtpStartDateValidated(sender as Control, e);
        }

        private void DtpStartTimeValueChanged(object sender, EventArgs e)
        {
            DtpStartTimeValidated(sender as Control, e);
        }

        private void DtpEndDateValueChanged(object sender, EventArgs e)
        {
            DtpStartDateValidated(sender as Control, e);
        }
    }
}
