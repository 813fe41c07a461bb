/*
 * Finishes an archive run on the Windows Forms client: it records the archive and its per-item
 * links through the archive web service, with a limited number of retries, and then reloads the
 * viewer from the output location. UpdateTables calls UpdateArchiveTable first. It passes the
 * returned archive id to UpdateArchiveLinkTable only when that id is not -1. Status text goes
 * through the shared ArcStateItems._msgs field into PopulateStatusTextBox and UpdateEventViewer,
 * so each step overwrites the previous message. The remaining code localizes controls, grid
 * headers and tool strip items, builds the search-field lists for two grids, restores the saved
 * window placement, deletes matching archive files, formats durations and checks free space on the
 * temp drive.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PelroNo.ArchiveWebRefClassic;
using PelroNo.Properties;

namespace PelroNo
{
    public partial class SRIPArchiveClientForm : Form
    {
        /// <summary>
        /// Update the UI so that the READ button exercises.
        /// since this btn does this already.
        /// </summary>
        private void FinalCallToUpdateViewerContent()
        {
            // The stopwatch feeds the exit log line written in finally, which runs even if the
            // load handler throws.
            var timer = new Stopwatch();
            timer.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

            try
            {
                // The output folder becomes the ISO file path, so the load handler reads what was
                // just written.
                txtISOFile.Text = txtOutputLocation.Text;
                // The viewer reloads only when its load button is enabled; otherwise the method
                // just copies the path.
                if (btnISOFileLoad.Enabled)
                {
                    ArcStateItems._msgs = Resources.SRIPArchiveClientForm_FinalCallToUpdateViewerContent_PHASE_5_of_5_Update_Viewer_Content;
                    PopulateStatusTextBox(ArcStateItems._msgs, true);
                    // The click handler is called directly with this form as sender and null event
                    // args, so the handler must not read its args.
                    BtnISOFileLoadClick(this, null);
                }
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(timer)));
            }
        }

        /// <summary>
        /// The index is written purely as a CSV file under whatever name the caller passes.
        /// </summary>
        private static void CreateArchiveIndexFile(List<FileImageInfo.ISOIndexFileDetails> listIndexData, string indexName)
        {
            CreateCSVFile(listIndexData, indexName);
        }

        private void UpdateTables()
        {
            var timer = new Stopwatch();
            timer.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));
            try
            {
                // This is -1 only when the retry loop never runs or the service itself returns -1;
                // failed attempts end in an exception instead.
                var archiveID = UpdateArchiveTable();
                if (-1 != archiveID)
                {
                    // Link rows need the id of the new archive row, so they can only be written
                    // after the archive insert.
                    UpdateArchiveLinkTable(archiveID);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from either table update end here, including the one thrown after the
                // final retry. They reach only the event log, and the caller sees a normal return.
                ArcStateItems._msgs = ErrorMessageString(ex);
                UpdateEventViewer(ArcStateItems._msgs, EventLogEntryType.Error);
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(timer)));
            }
        }

        private int UpdateArchiveTable()
        {
            // attempts counts tries made; archiveId stays -1 unless AddArchive returns.
            var attempts = 0;
            var successUploadingArchiveIndexFile = false;
            var archiveId = -1;

            var timer = new Stopwatch();
            timer.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

            // One proxy is reused across every retry, and finally disposes it on every exit path.
            var classicWS = ClassicArchiveWS;

            try
            {
                // With a maximum of 3, the first and second failures each pause and retry, and the
                // third failure throws.
                while ((!successUploadingArchiveIndexFile) && (attempts < ArcStateItems._maxAttemptsToContactServer))
                {
                    try
                    {
                        // The count goes up before the call, so messages report attempts starting
                        // from 1.
                        Interlocked.Increment(ref attempts);

                        // update ARCHIVETABLE 
                        archiveId = classicWS.AddArchive(
                            ObjFileImageInfo.UserName,
                            ObjFileImageInfo.PassWord,
                            new FileInfo(ObjFileImageInfo.ArchiveFileName).CreationTime.ToUniversalTime(),
                            ObjFileImageInfo.ArchiveFileName,
                            ObjFileImageInfo.ItemCount,
                            ComputeMD5Hash(ObjFileImageInfo.ArchiveFileName),
                            ObjFileImageInfo.IsAdmin
                            );

                        // This is reached only when AddArchive returned. The call sent the archive
                        // file's creation time in UTC, its MD5 hash and the item count, so the
                        // file must exist before this runs.
                        successUploadingArchiveIndexFile = true;

                        ArcStateItems._msgs = string.Format(Resources.RES_UpdateOfArchiveTableSucceeded, attempts);
                        PopulateStatusTextBox(ArcStateItems._msgs, true);
                    }
                    catch (Exception ex)
                    {
                        // A short message goes to the user first; the event log then gets the full
                        // detail with the inner exception and stack trace.
                        ArcStateItems._msgs = string.Format(Resources.RES_UpdateOfArchiveTableFailed,
                            ex.Message, attempts, ArcStateItems._maxAttemptsToContactServer);
                        PopulateStatusTextBox(ArcStateItems._msgs, true);

                        ArcStateItems._msgs = string.Format(Resources.RES_UpdateOfArchiveTableFailedEventViewer,
                            ex.Message, ex.InnerException, ex.StackTrace);
                        UpdateEventViewer(ArcStateItems._msgs, EventLogEntryType.Error);

                        // At the limit, the thrown exception carries the event-log text and leaves
                        // through finally, where the proxy is disposed.
                        if (attempts >= ArcStateItems._maxAttemptsToContactServer)
                        {
                            throw new SRIPArchiveClientFormException(ArcStateItems._msgs);
                        }

                        // Attempts at the archive insert are spaced one second apart.
                        Thread.Sleep(1000);
                    }
                }
            }
            finally
            {
                if (classicWS != null)
                {
                    Log.LogWrite("2. Disposing of web service proxy...");
                    classicWS.Dispose();
                }
                Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(timer)));
            }

            return archiveId;
        }

        private void UpdateArchiveLinkTable(int archiveID)
        {
            var attempts = 0;
            var successUploadingArchiveIndexFile = false;
            
            var timer = new Stopwatch();
            timer.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));
            // The id logged here is the one returned by UpdateArchiveTable.
            Log.LogWrite("New ArchiveID: " + archiveID);

            ArchiveWS classicWS = null;

            try
            {
                // The proxy is assigned inside try so that the null check in finally also covers a
                // failure while obtaining it.
                classicWS = ClassicArchiveWS;

                while ((!successUploadingArchiveIndexFile) && (attempts < ArcStateItems._maxAttemptsToContactServer))
                {
                    try
                    {
                        Interlocked.Increment(ref attempts);

                        // update ARCHIVELINKTABLEs 
                        var archiveDatabaseFieldsList = ObjFileImageInfo.ArchiveDatabaseFieldsList.ToList();
                        // The field list is copied on every attempt, so a retry resends the whole
                        // list from its first item.
                        Log.LogWrite(string.Format("Number of items to be added to the ArchiveLinkTable: {0}", archiveDatabaseFieldsList.Count));

                        var tallyOfAddSuccesses = 0;
                        var tallyOfAddFailures = 0;
                        foreach (var archiveDatabaseField in
                            archiveDatabaseFieldsList.Select(archiveDatabaseField => new[]
                            {
                                new ArchiveData //from classic
                                {
                                    // Each source field becomes a one-element ArchiveData array,
                                    // the shape the service call takes. A value of -1 in the
                                    // recording, message or attachment id means none and is sent
                                    // as null. For example, MessageId -1 with MessageAttachmentId
                                    // 7 sends null and 7. CallId passes through unchanged.
                                    CallId = archiveDatabaseField.CallId,
                                    ScrRecordingID = !(archiveDatabaseField.ScrRecordingID.Equals(-1L))
                                        ? archiveDatabaseField.ScrRecordingID
                                        : null,
                                    MessageId = !archiveDatabaseField.MessageId.Equals(-1)
                                        ? (long?) archiveDatabaseField.MessageId
                                        : null,
                                    MessageAttachmentId =
                                        !archiveDatabaseField.MessageAttachmentId.Equals(-1)
                                            ? (long?) archiveDatabaseField.MessageAttachmentId
                                            : null
                                }
                            }).ToList())
                        {
                            // A false result counts as a failure but is not retried; only an
                            // exception starts another attempt.
                            var success = classicWS.UpdateArchiveLinkTable(ObjFileImageInfo.UserName, ObjFileImageInfo.PassWord,
                                                                           archiveID, archiveDatabaseField);

                            if (success)
                            {
                                Interlocked.Increment(ref tallyOfAddSuccesses);
                            }
                            else
                            {
                                Interlocked.Increment(ref tallyOfAddFailures);
                            }

                            // A 50 ms pause after each item paces the requests, so a list of 200
                            // items takes at least 10 seconds.
                            Thread.Sleep(50);
                        }

                        Log.LogWrite(string.Format("Number of items added to the ArchiveLinkTable: {0}", tallyOfAddSuccesses));
                        Log.LogWrite(string.Format("Number of items failed to add to the ArchiveLinkTable: {0}", tallyOfAddFailures));
                        // The attempt counts as successful even when some items returned false;
                        // those items are only tallied in the log.
                        successUploadingArchiveIndexFile = true;

                        ArcStateItems._msgs = string.Format(Resources.RES_UpdateOfArchiveLinkTableSucceeded, attempts);
                        PopulateStatusTextBox(ArcStateItems._msgs, true);
                    }
                    catch (Exception ex)
                    {
                        // An exception partway through the list triggers a retry that starts again
                        // at the first item, so items sent before the exception are sent again.
                        ArcStateItems._msgs = string.Format(Resources.RES_UpdateOfArchiveLinkTableFailed,
                            ex.Message, attempts, ArcStateItems._maxAttemptsToContactServer);
                        PopulateStatusTextBox(ArcStateItems._msgs, true);

                        ArcStateItems._msgs = string.Format(Resources.RES_UpdateOfArchiveLinkTableFailedEventViewer,
                            ex.Message, ex.InnerException, ex.StackTrace);
                        UpdateEventViewer(ArcStateItems._msgs, EventLogEntryType.Error);

                        if (attempts >= ArcStateItems._maxAttemptsToContactServer)
                        {
                            throw new SRIPArchiveClientFormException(ArcStateItems._msgs);
                        }
                        // else retry
                        Thread.Sleep(50);
                    }
                }
            }
            finally
            {
                // The null check matters when getting the proxy threw before the loop.
                if (classicWS != null)
                {
                    Log.LogWrite("3. Disposing of web service proxy...");
                    classicWS.Dispose();
                }
                Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(timer)));
            }
        }

        private static string GetRecordingFileName(string recordingFileLocation)
        {
            // The slash-normalized copy is used only to find the last separator. Replace swaps
            // single characters, so its indexes match the original string, and the substring is
            // taken from the original.
            var formattedStorageLocation = recordingFileLocation.Replace('/', '\\');
            var recordingFileName =
                recordingFileLocation.Substring(formattedStorageLocation.LastIndexOf("\\", StringComparison.Ordinal) + 1);

            // "rec/Call1.SRF" gives "Call1.SRF", or "call1.srf.zip" when zip download is on
            // (lowercased). With no separator, the index is -1 + 1 = 0 and the whole string is
            // returned.
            if (ArcStateItems._screenRecordingDownloadZip && recordingFileName.ToLower().EndsWith(".srf"))
            {
                recordingFileName = recordingFileName.ToLower() + ".zip";
            }

            return recordingFileName;
        }

        private void LocalizeUIItems(System.ComponentModel.ComponentResourceManager resourceManager)
        {
            // Controls are localized first; then the form's own resources are applied under the
            // "$this" key.
            ApplyResourcesToItems(resourceManager);
            resourceManager.ApplyResources(this, "$this", Resources.Culture);

            // Each tool strip item derives from ToolStripItem rather than Control, so it is looked
            // up by its Name plus ".Text" or ".ToolTipText". GetString returns null for a missing
            // key.
            _messagesTsPagesLabel.Text = resourceManager.GetString(_messagesTsPagesLabel.Name + ".Text", Resources.Culture);

            _messagesTsFirstBtn.Text = resourceManager.GetString(_messagesTsFirstBtn.Name + ".Text", Resources.Culture);
            _messagesTsFirstBtn.ToolTipText = resourceManager.GetString(_messagesTsFirstBtn.Name + ".ToolTipText", Resources.Culture);

            _messagesTsNextBtn.Text = resourceManager.GetString(_messagesTsNextBtn.Name + ".Text", Resources.Culture);
            _messagesTsNextBtn.ToolTipText = resourceManager.GetString(_messagesTsNextBtn.Name + ".ToolTipText", Resources.Culture);

            _messagesTsPreviousBtn.Text = resourceManager.GetString(_messagesTsPreviousBtn.Name + ".Text", Resources.Culture);
            _messagesTsPreviousBtn.ToolTipText = resourceManager.GetString(_messagesTsPreviousBtn.Name + ".ToolTipText", Resources.Culture);

            _messagesTsLastBtn.Text = resourceManager.GetString(_messagesTsLastBtn.Name + ".Text", Resources.Culture);
            _messagesTsLastBtn.ToolTipText = resourceManager.GetString(_messagesTsLastBtn.Name + ".ToolTipText", Resources.Culture);

            _messagesTsSearchForTextBox.ToolTipText = resourceManager.GetString(_messagesTsSearchForTextBox.Name + ".ToolTipText", Resources.Culture);

            _tsbGoToPageText.Text = resourceManager.GetString(_tsbGoToPageText.Name + ".Text", Resources.Culture);
            _tsbSearchText.Text = resourceManager.GetString(_tsbSearchText.Name + ".Text", Resources.Culture);
            _tsbForText.Text = resourceManager.GetString(_tsbForText.Name + ".Text", Resources.Culture);

            toolStripLabelSearchText.Text = resourceManager.GetString(toolStripLabelSearchText.Name + ".Text", Resources.Culture);
            toolStripLabelSearchCriteria.Text = resourceManager.GetString(toolStripLabelSearchCriteria.Name + ".Text", Resources.Culture);

            // The version is appended after the "$this" resources have set the form's Text.
            Text += string.Format(" (v{0})", AppVersionNumber);
        }

        private void ApplyResourcesToItems(System.ComponentModel.ComponentResourceManager resourceManager)
        {
            // A null manager leaves every control unchanged and writes nothing to the log.
            if (resourceManager == null) { return; }

            var controlsFound = 0;
            var controlsUpdated = 0;

            var dataGridViewsFound = 0;
            var dataGridViewColumnsUpdated = 0;

            var bindingNavigatorsFound = 0;
            var bindingNavigatorsUpdated = 0;

            // Update Text:
            foreach (var control in ExtensionMethods.GetAllControls(this))
            {
                // Every enumerated control is counted, whatever its type.
                Interlocked.Increment(ref controlsFound);

                // The type match is exact, so a class derived from DataGridView or
                // BindingNavigator falls through to the plain-control branch.
                if (control.GetType() == typeof(DataGridView))
                {
                    // The found counters go in by value and come back as return values; the
                    // per-item update counters go in by ref.
                    dataGridViewsFound = ApplyResourcesToDataGridViewItem(resourceManager, dataGridViewsFound, control, ref dataGridViewColumnsUpdated);
                }
                else if (control.GetType() == typeof(BindingNavigator))
                {
                    bindingNavigatorsFound = ApplyResourcesToBindingNavigatorItem(control, bindingNavigatorsFound,
                        ref bindingNavigatorsUpdated);
                }
                else
                {
                    ApplyingResourcesToItem(control, resourceManager);
                    // A control counts as updated when it has both a name and text, even if that
                    // text came from the designer rather than a resource.
                    if (!string.IsNullOrEmpty(control.Name) && !string.IsNullOrEmpty(control.Text))
                    {
                        Interlocked.Increment(ref controlsUpdated);
                    }
                }

                Log.LogWrite(string.Format("Control type name: '{0}'", control.GetType().Name));
            }

            Log.LogWrite(string.Format("Found {0} control(s) -- Updated {1} control(s).", controlsFound, controlsUpdated));
            Log.LogWrite(string.Format("Found {0} datagridview(s) -- Updated {1} datagridview column(s).", dataGridViewsFound, dataGridViewColumnsUpdated));
            Log.LogWrite(string.Format("Found {0} bindingnavigator(s) -- Updated {1} bindingnavigator control(s).", bindingNavigatorsFound, bindingNavigatorsUpdated));
        }

        private static int ApplyResourcesToDataGridViewItem(System.ComponentModel.ComponentResourceManager resourceManager, int dataGridViewsFound, Control control, ref int dataGridViewColumnsUpdated)
        {
            // This increments the local copy only; the new count reaches the caller through the
            // return value.
            Interlocked.Increment(ref dataGridViewsFound);
            Log.LogWrite(string.Format("{0} is a datagridview.", control.Name));

            try
            {
                var dgv = (DataGridView)control;

                Log.LogWrite(string.Format("{0} has how many columns: '{1}'.", control.Name, dgv.Columns.Count));

                foreach (var dataGridViewColumn in dgv.Columns.Cast<DataGridViewColumn>())
                {
                    Log.LogWrite(string.Format("Column name (before): '{0}'", dataGridViewColumn.HeaderText));

                    // Two columns, matched by DataPropertyName, take their headers from Resources
                    // strings. Every other column gets resources keyed by its column Name.
                    if (dataGridViewColumn.DataPropertyName.Equals("VideoCallZipFileName"))
                    {
                        dataGridViewColumn.HeaderText = Resources.SRIPArchiveClientForm_ApplyResourcesToItems_VideoCallZipFileName;
                    }
                    else if (dataGridViewColumn.DataPropertyName.Equals("ScreenRecordingFileName"))
                    {
                        dataGridViewColumn.HeaderText = Resources.SRIPArchiveClientForm_ApplyResourcesToItems_ScreenRecordingFileName;
                    }
                    else
                    {
                        resourceManager.ApplyResources(dataGridViewColumn, dataGridViewColumn.Name);
                    }

                    Log.LogWrite(string.Format("Column name (after): '{0}'", dataGridViewColumn.HeaderText));

                    // A column is counted whichever branch set its header.
                    Interlocked.Increment(ref dataGridViewColumnsUpdated);
                }
            }
            catch (Exception exception)
            {
                // The exception is swallowed. Columns handled before it keep their new headers,
                // and the grid has already been counted as found.
                CreateExceptionDetailMessage(exception);
            }
            return dataGridViewsFound;
        }

        private static int ApplyResourcesToBindingNavigatorItem(Control control, int bindingNavigatorsFound, ref int bindingNavigatorsUpdated)
        {
            Log.LogWrite(string.Format("{0} is a BindingNavigator.", control.Name));
            Interlocked.Increment(ref bindingNavigatorsFound);
            // Six navigator tooltips are set, so each navigator adds 6 to the updated count.
            var bn = (BindingNavigator)control;
            bn.MoveFirstItem.ToolTipText = Resources.SRIPArchiveClientForm_ApplyResourcesToItems_Move_first;
            Interlocked.Increment(ref bindingNavigatorsUpdated);
            bn.MoveLastItem.ToolTipText = Resources.SRIPArchiveClientForm_ApplyResourcesToItems_Move_last;
            Interlocked.Increment(ref bindingNavigatorsUpdated);
            bn.MoveNextItem.ToolTipText = Resources.SRIPArchiveClientForm_ApplyResourcesToItems_Move_next;
            Interlocked.Increment(ref bindingNavigatorsUpdated);
            bn.MovePreviousItem.ToolTipText = Resources.SRIPArchiveClientForm_ApplyResourcesToItems_Move_previous;
            Interlocked.Increment(ref bindingNavigatorsUpdated);
            bn.CountItem.ToolTipText = Resources.SRIPArchiveClientForm_ApplyResourcesToBindingNavigatorItem_Total_number_of_items;
            Interlocked.Increment(ref bindingNavigatorsUpdated);
            bn.PositionItem.ToolTipText = Resources.SRIPArchiveClientForm_ApplyResourcesToBindingNavigatorItem_Current_position;
            Interlocked.Increment(ref bindingNavigatorsUpdated);
            return bindingNavigatorsFound;
        }

        private static void ApplyingResourcesToItem(Control control, System.ComponentModel.ComponentResourceManager resourceManager)
        {
            // These guards log the reason and skip the control.
            if (resourceManager == null) { Log.LogWrite("Resource manager is null"); return; }
            if (control == null) { Log.LogWrite("No controls to update - item was null"); return; }

            // For a control named btnISOFileLoad, the key is "btnISOFileLoad.Text".
            var localizedString = resourceManager.GetString(control.Name + ".Text", Resources.Culture);
            // Only a non-empty resource overwrites the text, so a control without one keeps its
            // designer text.
            if (!string.IsNullOrEmpty(localizedString))
            {
                control.Text = localizedString;
                Log.LogWrite(string.Format("Control: '{0}' Value: '{1}'", control.Name, control.Text));
            }
            else
            {
                // Unnamed controls are skipped silently.
                if (!string.IsNullOrEmpty(control.Name))
                {
                    Log.LogWrite(string.Format("Control: '{0}' has no text element", control.Name));
                }
            }
        }

        /// <summary>
        /// The type of a bound column's values: its ValueType, else (Mono leaves ValueType null on the
        /// columns bound here) the type of the property it is bound to, string when there is none.
        /// </summary>
        private static Type BoundValueType(DataGridViewColumn column)
        {
            // For a column bound to an int property with a null ValueType, this yields
            // typeof(int), whose ToString is "System.Int32". The property name is matched ignoring
            // case.
            return column.ValueType ?? ListBindingHelper.GetListItemProperties(column.DataGridView.DataSource)
                .Find(column.DataPropertyName, true)?.PropertyType ?? typeof(string);
        }

        private void AddMediaViewerGridFilterSupport()
        {
            // An existing list is kept and added to.
            if (MediaViewerSearchFieldData == null) { MediaViewerSearchFieldData = new List<SearchField>(); }
            // Index counts only the columns kept, so columns A, Duration, B give A index 0 and B
            // index 1.
            var index = 0;
            for (var x = 0; x < _dgISOContentView.Columns.Count; x++)
            {
                var dataPropertyName = _dgISOContentView.Columns[x].DataPropertyName;
                var dataType = BoundValueType(_dgvMessages.Columns[x]).ToString();
                var friendlyName = _dgISOContentView.Columns[x].HeaderText;

                // Columns listed here stay visible in the grid but are not offered as search
                // filters.
                if ( // remove specific col as search filters from viewer
                    !dataPropertyName.Equals("LocLookupDisplay") &&
                    !dataPropertyName.Equals("UploadCall") &&
                    !dataPropertyName.Equals("Duration") &&
                    !dataPropertyName.Equals("StorageSize") &&
                    !dataPropertyName.Equals("Md5Hash") &&
                    !dataPropertyName.Equals("UserName")
                    )
                {
                    MediaViewerSearchFieldData.Add(
                        new SearchField
                        {
                            DataPropertyName = dataPropertyName,
                            FriendlyName = friendlyName,
                            Index = index,
                            DataTypeName = dataType
                        });
                    Interlocked.Increment(ref index);
                }
            }

            // Existing combo box items are kept; the friendly names are appended in list order.
            foreach (var searchFields in MediaViewerSearchFieldData)
            {
                toolStripComboBoxColumnNames.Items.Add(searchFields.FriendlyName);
            }

            // Setting index 0 throws ArgumentOutOfRangeException if the combo box ends up with no
            // items.
            toolStripComboBoxColumnNames.SelectedIndex = 0; // always initialize at the first column name index
        }

        private void AddMessageViewerGridFilterSupport()
        {
            // An existing list is kept and added to.
            if (MessageViewerSearchFieldData == null) { MessageViewerSearchFieldData = new List<SearchField>(); }
            // Index numbers only the kept columns, not their grid positions.
            var index = 0;
            for (var x = 0; x < _dgvMessages.Columns.Count; x++)
            {
                var dataPropertyName = _dgvMessages.Columns[x].DataPropertyName;
                var dataType = BoundValueType(_dgvMessages.Columns[x]).ToString();
                var friendlyName = _dgvMessages.Columns[x].HeaderText;

                // Columns listed here are not offered as message search filters.
                if (// remove specific col as search filters from viewer
                    !dataPropertyName.Equals("RelatedMessagesCount") &&
                    !dataPropertyName.Equals("ConvertedMessageTime") &&
                    !dataPropertyName.Equals("DateString") &&
                    !dataPropertyName.Equals("TimeString") &&
                    !dataPropertyName.Equals("NumberString") &&
                    !dataPropertyName.Equals("ExtensionsRid") &&
                    !dataPropertyName.Equals("MessageGuid") &&
                    !dataPropertyName.Equals("ExtensionId") &&
                    !dataPropertyName.Equals("DialogId") &&
                    !dataPropertyName.Equals("ExternalDialogId") &&
                    !dataPropertyName.Equals("FromDisplay") &&
                    !dataPropertyName.Equals("ToDisplay") &&
                    !dataPropertyName.Equals("EncryptedMessageID") &&
                    !dataPropertyName.Equals("TimeZoneDisplayName") &&
                    !dataPropertyName.Equals("TimeStringMinutes") &&
                    !dataPropertyName.Equals("HasMessageContent") &&
                    !dataPropertyName.Equals("Comments") &&
                    !dataPropertyName.Equals("CategoryID") &&
                    !dataPropertyName.Equals("CategoryName") &&
                    !dataPropertyName.Equals("CategoryIconUrl") &&
                    !dataPropertyName.Equals("MessageExpires") &&
                    !dataPropertyName.Equals("ToDelete") &&
                    !dataPropertyName.Equals("MD5Hash") &&
                    !dataPropertyName.Equals("EncryptionKeyId") &&
                    !dataPropertyName.Equals("SyncStatus") &&
                    !dataPropertyName.Equals("MessageAttachmentLinks") &&
                    !dataPropertyName.Equals("MessageLinkWithRelated") &&
                    !dataPropertyName.Equals("MessageLinkWithoutRelated") &&
                    !dataPropertyName.Equals("MessageContentForEmailBody") &&
                    !dataPropertyName.Equals("MessageContentForEmailBodyWithLink")
                    )
                {
                    // DataTypeName is the full type name of the column's bound value, such as
                    // "System.String".
                    MessageViewerSearchFieldData.Add(
                        new SearchField
                            {
                                DataPropertyName = dataPropertyName,
                                FriendlyName = friendlyName,
                                Index = index,
                                DataTypeName = dataType
                            });
                    Interlocked.Increment(ref index);
                }
            }

            foreach (var searchFields in MessageViewerSearchFieldData)
            {
                // Combo box entries follow list order, so entry i matches the field with Index i
                // when the list started empty.
                _tsbSearchDDL.Items.Add(searchFields.FriendlyName);
            }

            // This throws ArgumentOutOfRangeException when no searchable column was added and the
            // box was empty.
            _tsbSearchDDL.SelectedIndex = 0; // always initialize at the first column name index
        }

        private void DeleteFolder(DirectoryInfo di, List<string> pathsAndFileNames)
        {
            // Subdirectories are processed depth-first before this folder's own files.
            var directoryInfos = di.GetDirectories();
            foreach (var dir in directoryInfos)
            {
                // Attributes are reset to Normal so that read-only items do not block deletion.
                dir.Attributes = FileAttributes.Normal;

                // Nested folders match against the image's path list, or against an empty list
                // when there is no image info; in that case only index CSV files are deleted
                // there.
                var fileNames = (ObjFileImageInfo == null)
                    ? new List<string>()
                    : ObjFileImageInfo.PathsAndFileNames.ToList();

                DeleteFolder(dir, fileNames);
            }

            var fileInfos = di.GetFiles();
            foreach (var file in fileInfos)
            {
                file.Attributes = FileAttributes.Normal;

                // A file is deleted only when its full path is in the list or contains the index
                // CSV name as a substring.
                var match = (pathsAndFileNames.Contains(file.FullName) || file.FullName.Contains(ArcStateItems._indexCsvFileName));
                if (!match) { continue; }

                try
                {
                    // Only files are deleted; the folders themselves remain.
                    file.Delete();
                }
                catch (Exception ex)
                {
                    // A failed delete is logged and the loop continues with the next file.
                    Log.LogWrite("Warning: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Writes a message to the status box, replacing or appending to its text.
        /// Returns false when called from a thread other than the UI thread.
        /// </summary>
        /// <param name="msg">The message to show.</param>
        /// <param name="append">True to append to the existing text.</param>
        /// <returns>True when the status box was updated.</returns>
        public bool PopulateStatusTextBox(string msg, bool append)
        {
            // No marshaling is done off the UI thread; the text is sent to the event log as a
            // warning instead.
            if (InvokeRequired)
            {
                var msgFormated = string.Format("Caller does not have access to this control. Desired to post the following text: {0}", msg);
                // Literal backslash-r-backslash-n sequences in the text become real line breaks.
                UpdateEventViewer(msgFormated.Replace(@"\r\n", "\r\n") + "\r\n", EventLogEntryType.Warning);
                return false;
            }

            // Replace mode sets the message as given; append mode also converts literal line-break
            // sequences before adding the text.
            txtBoxStatus.Text = !append ? msg + "\r\n" : txtBoxStatus.Text = txtBoxStatus.Text + msg.Replace(@"\r\n", "\r\n") + "\r\n";
            Log.LogWrite("PopulateStatusTextBox(): " + msg.Replace(@"\r\n", "\r\n"));

            // auto-scroll
            txtBoxStatus.SelectionStart = txtBoxStatus.Text.Length;
            // Moving the caret to the end scrolls the newest line into view.
            txtBoxStatus.ScrollToCaret();

            return true;
        }

        /// <summary>
        /// Restore our window position.
        /// </summary>
        private void RestoreWindow()
        {
            try
            {
                // A zero height or width means no placement was saved, so the designer defaults
                // stay.
                if (Settings.Default.WindowHeight == 0 || Settings.Default.WindowWidth == 0) { return; }

                Height = Settings.Default.WindowHeight;
                Width = Settings.Default.WindowWidth;
                // A negative saved coordinate keeps the current location.
                var location = new Point(Settings.Default.WindowLocationX, Settings.Default.WindowLocationY);

                // Set the WindowLocation
                Location = location.X > -1 && location.Y > -1 ? location : Location;

                // Set the WindowState
                StartPosition = FormStartPosition.Manual;

                // Any other saved state string leaves WindowState as it is.
                if (Settings.Default.WindowState == "Normal")
                {
                    WindowState = FormWindowState.Normal;
                }
                else if (Settings.Default.WindowState == "Maximized")
                {
                    WindowState = FormWindowState.Maximized;
                }

                Log.LogWrite("Window Position Restore:");
                Log.LogWrite("Height: " + Height);
                Log.LogWrite("Width: " + Width);
                Log.LogWrite("LocationX: " + Location.X);
                Log.LogWrite("LocationY: " + Location.Y);
                Log.LogWrite("WindowState: " + WindowState);
            }
            catch (Exception ex)
            {
                ArcStateItems._msgs = string.Format("Error during window position restore: {0}", ex.Message);
                // Failures are logged at Information level and never stop startup.
                UpdateEventViewer(ArcStateItems._msgs, EventLogEntryType.Information);
            }
        }

        /// <summary>
        /// completedTasks must be positive. With zero, the division gives infinity or NaN, which
        /// TimeSpan.FromSeconds rejects with an exception.
        /// </summary>
        private string TimeRemainingEstimate(int totalTasks, int completedTasks)
        {
            var remainingTasks = totalTasks - completedTasks;
            // The estimate is a linear extrapolation. After 120 s for 4 of 10 tasks, each task
            // takes 30 s, so 6 remaining tasks give 180 s.
            var remainingSeconds = (ARCStateItems.TimeRemainingEstimates.Elapsed.TotalSeconds / (completedTasks) * remainingTasks);

            var remainingTimeSpan = TimeSpan.FromSeconds(remainingSeconds);
            return FormatElapsedTime(remainingTimeSpan);
        }

        /// <summary>
        /// This works the same way as the overload above, but uses the caller's stopwatch instead
        /// of the shared one.
        /// </summary>
        private static string TimeRemainingEstimate(int totalTasks, int completedTasks, Stopwatch timer)
        {
            var remainingTasks = totalTasks - completedTasks;
            var remainingSeconds = (timer.Elapsed.TotalSeconds / (completedTasks) * remainingTasks);

            var remainingTimeSpan = TimeSpan.FromSeconds(remainingSeconds);
            return FormatElapsedTime(remainingTimeSpan);
        }

        private static string FormatElapsedTime(TimeSpan ts)
        {
            // Days fold into the hours, so 1 day 2 hours shows as 26.
            var hours = (ts.Days > 0)
                    ? (ts.Days * 24) + ts.Hours
                    : ts.Hours;

            // The last field is hundredths of a second printed in four digits. For example, 1 day
            // 2 h 3 min 4 s 560 ms gives "26:03:04.0056".
            return string.Format("{0:00}:{1:00}:{2:00}.{3:0000}", hours, ts.Minutes, ts.Seconds, ts.Milliseconds / 10);
        }

        private static DateTime SetDate(DateTimePicker dtpDate, DateTimePicker dtpTime)
        {
            // The year, month and day come from the first picker and the hour, minute and second
            // from the second. Milliseconds are dropped.
            var origDateOfUpload = dtpDate.Value;

            return new DateTime(origDateOfUpload.Year,
                                dtpDate.Value.Month,
                                dtpDate.Value.Day,
                                dtpTime.Value.Hour,
                                dtpTime.Value.Minute,
                                dtpTime.Value.Second);
        }

        private static string FormatElapsedTime(Stopwatch stopwatch)
        {
            // This uses the same formatting as the TimeSpan overload, applied to the stopwatch's
            // elapsed time.
            var ts = stopwatch.Elapsed;
            var hours = (ts.Days > 0)
                    ? (ts.Days * 24) + ts.Hours
                    : ts.Hours;

            return string.Format("{0:00}:{1:00}:{2:00}.{3:0000}", hours, ts.Minutes, ts.Seconds, ts.Milliseconds / 10);
        }

        private void VerifyTempFolderFreeSpaceAcceptableForSelectedFileImage(string sDevice)
        {
            // sDevice is a WMI object path, and Get loads its properties before they are read.
            using (var disk = new ManagementObject(sDevice))
            {
                disk.Get();

                // Both values are byte counts, parsed from the WMI property strings.
                _hdSize = long.Parse(disk["Size"].ToString());
                _freeSpace = long.Parse(disk["FreeSpace"].ToString());

                // A 20% margin is required: a 10,000,000-byte image needs at least 12,000,000
                // bytes free.
                if (_imageRepository.SizeBeforeFormatting * 1.2 <= _freeSpace) { return; }

                // We have a problem, the drive with the Temp directory doesn't have enough
                // space to play it safe. Tell the user and end this thread.
                var drive = sDevice.Split('=')[1];

                // The drive shown to the user is the text after the first '=' in the device path.
                ArcStateItems._msgs = string.Format(Resources.RES_RequestCancelDriveWhereTempFolderLocatedDoesNotHaveEnoughSpace,
                    "Drive " + drive + " " + (_imageRepository.SizeBeforeFormatting * 1.2).ToString("#,#"), _freeSpace.ToString("#,#"));

                UpdateEventViewer(ArcStateItems._msgs);

                // flag for cancellation
                ArcStateItems._cancellationISOWriter = true;
                // The cancellation flag is set before the throw, so the writer stops even if a
                // caller catches the exception.
                throw new SRIPArchiveClientFormException(ArcStateItems._msgs);
            }
        }
    }
}
