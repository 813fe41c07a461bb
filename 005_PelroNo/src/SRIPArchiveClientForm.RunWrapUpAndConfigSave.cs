/*
 * Handles the viewer's output-folder and drag-and-drop checks, wraps up the form after an ISO run
 * ends or is cancelled, and saves the settings tab to the exe config file. Wrap-up is a handshake
 * through ArcStateItems.AutoEventRemoveImageRepositoryObject. RemoveImageRepositoryObject detaches
 * handlers, disposes the formatter, clears the repository items and then sets the event in its
 * finally block. RestoreUI(bool,bool) blocks on that event, then re-enables controls, releases the
 * repository list and table dictionary, and starts _bgWorkerClearTempFolderContent. The
 * parameterless RestoreUI sets the event itself before calling the overload, so a user cancel does
 * not wait for the teardown. UpdateConfigSettings compares each form value with the current
 * AppSettings value and writes back only the keys that differ.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Configuration;
using System.Threading;
using System.Diagnostics;
using System.Globalization;

using System.Reflection;
using FileImage;
using PelroNo.Properties;
using CTI.emPulse.Business;

namespace PelroNo
{
    /// <summary>
    /// This Windows Form application allows for the creation, download, of a CD/DVD image that 
    /// contains the ARC Database XML (and video call files) which may be then be read into 
    /// a CD/DVD reader.
    /// </summary>
    public partial class SRIPArchiveClientForm : Form
    {
        #region VALIDATION 
        /// <summary>
        /// Returns false when the viewer output location cannot be used, and true otherwise. When
        /// UserDirectoryLocalDirectoryMisMatch reports a mismatch, the user is sent to the third
        /// tab with the box highlighted. A missing folder is created. Any exception is reported to
        /// the status box and the event log and also gives false.
        /// </summary>
        private bool ValidateExistenceOfViewerOutputDirectory()
        {
            var result = true;
            // FileInfo treats the text as a file path, so for C:\Out\Viewer the folder that is
            // checked and created is C:\Out. For a drive root, DirectoryName is null, so no check
            // runs and the method returns true.
            var directoryName = new FileInfo(txtISOFileReaderOutputDir.Text).DirectoryName;
            if (!string.IsNullOrEmpty(directoryName))
            {
                try
                {
                    // Does output location requested match current user's local drive letter?
                    if (UserDirectoryLocalDirectoryMisMatch(txtISOFileReaderOutputDir.Text))
                    {
                        // Focus only succeeds on a visible control, so the tab page holding the
                        // box is selected before Focus is called.
                        tabControlISOWriter.SelectedIndex = 2;
                        toolStripStatusLabel.Text = String.Format(Resources.SRIPArchiveClientForm_ValidateConfigPage_ISO_Directory_Given_Is_Not_Valid_Path_);
                        txtISOFileReaderOutputDir.BackColor = Color.MistyRose;
                        txtISOFileReaderOutputDir.Focus();
                        // The box's Validated handler is invoked directly, with null event args,
                        // so it runs now instead of when the box next loses focus.
                        TxtISOFileReaderOutputDirValidated(txtISOFileReaderOutputDir, null);
                        result = false;
                    }
                    else if (!Directory.Exists(directoryName))
                    {
                        // CreateDirectory also creates any missing parent folders along the path.
                        Directory.CreateDirectory(directoryName);
                    }
                }
                catch
                {
                    // Failures from the mismatch check or from CreateDirectory, such as access
                    // denied, land here. The formatted message goes both to the status box and to
                    // the Windows event log as an error.
                    ArcStateItems._msgs = string.Format(Resources.RES_TempDirectoryDoesNotExist, directoryName);
                    PopulateStatusTextBox(ArcStateItems._msgs, true);
                    UpdateEventViewer(ArcStateItems._msgs, EventLogEntryType.Error);
                    result = false;
                    tabControlISOWriter.SelectedIndex = 2;
                }
            }

            return result;
        }

        /// <summary>
        /// Decides whether a drop onto the viewer is accepted. Each check runs only if every
        /// earlier one passed: file-drop data is present, an output folder is entered, that folder
        /// passes UserDirectoryLocalDirectoryMisMatch, exactly one file is dropped, and its name
        /// either ends in .iso or contains ArcStateItems._indexCsvFileName.
        /// </summary>
        private bool ValidISOContentViewerFile(DragEventArgs e)
        {
            // GetData returns null when the drag carries no file list; that makes valid false, and
            // every later check is skipped.
            var droppedFiles = (Array)e.Data.GetData(DataFormats.FileDrop);
            var valid = (droppedFiles != null);
            // catch empty output directory 
            if (valid && (string.IsNullOrEmpty(txtISOFileReaderOutputDir.Text)))
            {
                valid = false;
            }
            if (valid) // validate that current user output directory for readable ISO CD matches what is on the screen.
            {
                if (UserDirectoryLocalDirectoryMisMatch(txtISOFileReaderOutputDir.Text))
                {
                    tabControlISOWriter.SelectedIndex = 2;
                    toolStripStatusLabel.Text = String.Format(Resources.SRIPArchiveClientForm_ValidateConfigPage_ISO_Directory_Given_Is_Not_Valid_Path_);
                    txtISOFileReaderOutputDir.BackColor = Color.MistyRose;
                    txtISOFileReaderOutputDir.Focus();
                    TxtISOFileReaderOutputDirValidated(txtISOFileReaderOutputDir, null);
                    valid = false;
                }
            }

            if (valid)
            {
                // Dropping two or more files rejects the whole drop rather than taking the first
                // one.
                if (droppedFiles.Length > 1)// Multi-Selection not allowed
                {
                    valid = false;
                }
            }

            if (valid)
            {
                // If the first item is not a string, no name test runs and the drop stays valid.
                var selectedItem = droppedFiles.GetValue(0) as string;
                if (selectedItem != null)
                {
                    // The search is ordinal and so case-sensitive: D:\a.ISO finds no match and is
                    // judged by the index-file test instead. A match at index 0, for a name that
                    // starts with .iso, also falls to that test.
                    var isoExtensionIndex = selectedItem.LastIndexOf(".iso", StringComparison.Ordinal);
                    if (isoExtensionIndex > 0)
                    {
                        // The rest of the name is taken from the last .iso onward. So a.iso gives
                        // .iso and passes, while a.iso.bak gives .iso.bak and fails.
                        var fileExtension = selectedItem.Substring(isoExtensionIndex);
                        if (!(fileExtension.Equals(".iso")))
                        {
                            valid = false;
                        }
                    }
                    else
                    {
                        var selectedFile = selectedItem;
                        // A drop without .iso is accepted only when its full path contains the
                        // index CSV file name somewhere.
                        if (!(selectedFile.Contains(ArcStateItems._indexCsvFileName)))
                        {
                            valid = false;
                        }
                    }
                }
            }

            return valid;
        }
        #endregion

        #region Controls
        /// <summary>
        /// Enable and Disable controls while (ISO) work is in progress.
        /// </summary>
        /// <param name="disable"> bool; true == Disable controls false == Enable controls</param>
        private void DisableControls(bool disable)
        {
            // Each method here times itself with a local stopwatch and logs entry. Its finally
            // block logs exit with the elapsed time, so exit is logged even on an early return or
            // an exception.
            var watch = new Stopwatch();
            watch.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodInfo.GetCurrentMethod().Name));
            Log.LogWrite(string.Format("Disabling controls now? {0}", disable));

            try
            {
                // On a non-UI thread the method only logs; it does not marshal the call. The
                // caller must already be on the UI thread for any control to change.
                if (InvokeRequired)
                {
                    var invokeMsg = string.Format("Caller does not have access to this control. DiableControls={0} is ignored", disable);
                    Log.LogWrite(invokeMsg);
                    return;
                }

                if (disable)
                {
                    // btnBeginAllArcProcesses is not in this list, so it stays clickable while its
                    // text shows the cancel label set below.
                    tabPageIndexViewer.Enabled =
                        tabPageMessageViewer.Enabled =
                        btnCopyText.Enabled =
                            comboBoxTimeZoneList.Enabled = splitContainerMessageView.Enabled = grpBoxIndexContents.Enabled =
                                grpBoxISOFile.Enabled = grpBoxSettings.Enabled = grpBoxImageDetails.Enabled =
                                    grpDateRange.Enabled = grpBoxDiagnostics.Enabled = grpBoxMessages.Enabled =
                                        grpBoxConversation.Enabled = grpBoxAttachments.Enabled =
                                            grpBoxAuthenticate.Enabled = false;

                    btnBeginAllArcProcesses.Text = Resources.RES_BTN_Cancel;
                    toolStripProgressBar.Visible = true;
                }
                else
                {
                    // This list includes btnBeginAllArcProcesses but not btnCopyText, which is set
                    // separately from the status text.
                    tabPageIndexViewer.Enabled =
                        tabPageMessageViewer.Enabled =
                            comboBoxTimeZoneList.Enabled = splitContainerMessageView.Enabled = grpBoxIndexContents.Enabled =
                                grpBoxISOFile.Enabled = btnBeginAllArcProcesses.Enabled = grpBoxSettings.Enabled =
                                    grpBoxImageDetails.Enabled = grpBoxDiagnostics.Enabled = grpDateRange.Enabled =
                                        grpBoxMessages.Enabled = grpBoxConversation.Enabled = grpBoxAttachments.Enabled =
                                            grpBoxAuthenticate.Enabled = true;

                    btnBeginAllArcProcesses.Text = Resources.RES_BTN_Create;
                    toolStripProgressBar.Visible = false;
                    // Copy is offered only when the status box holds non-whitespace text.
                    btnCopyText.Enabled = txtBoxStatus.Text.Trim().Length > 0;

                    // Enable user to open same ISO after exec
                    if (tabControlISOWriter.SelectedIndex.Equals(2)) // Page 3 Viewer?
                    {
                        ChangeCreateButtonToRestoreButton();
                    }
                }
                // The viewer output-folder label, box and browse button are hidden in both
                // branches.
                lblISOFileReaderOutput.Visible = txtISOFileReaderOutputDir.Visible = btnISOReaderOutputDir.Visible = false;

            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...{1}",
                                           MethodInfo.GetCurrentMethod().Name,
                                           FormatElapsedTime(watch)));
            }
        }

        private void ChangeCreateButtonToRestoreButton()
        {
            const bool uiNoLongerNeedsUpdating = true;
            // If below revert to true to allow restore and recreate ISO from previous restore data
            if (uiNoLongerNeedsUpdating.Equals(false))
            {
                btnSelectAll.Visible = true;
                btnBeginAllArcProcesses.Text = Resources.RES_BTN_Restore;
                btnSelectAll.Enabled = btnBeginAllArcProcesses.Enabled = _dgISOContentView.Rows.Count > 1;
            }
        }

        /// <summary>
        /// Remove objects that are no longer needed.
        /// </summary>
        private void RemoveImageRepositoryObject(ISOFormatter formatter)
        {
            var watch = new Stopwatch();
            watch.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodInfo.GetCurrentMethod().Name));

            try
            {
                // Handlers are detached before the formatter is disposed and the repository is
                // released, so neither object keeps the form's methods reachable through its
                // events.
                if (_imageRepository.Update != null)
                    _imageRepository.Update -= AsyncRepositoryUpdate;

                if (formatter != null)
                {
                    //Perform a sync GC Collect IsoForMatter object to free up
                    //any unreferenced managed objects.
                    //And also ensure any unmanaged objects are freed.
                    formatter.Update -= AsyncFormattingEvent;
                    // Stop is the form's cancel event; unhooking CancelOp keeps a later Stop from
                    // reaching a disposed formatter.
                    Stop -= formatter.CancelOp;
                    formatter.Dispose();
                    formatter = null;
                }
                Stop -= _imageRepository.CancelOp;
                ARCStateItems.TimeRemainingEstimates.Reset(); // Reset all counters
                ARCStateItems.ElapsedIsoCreationTime.Reset(); // For spin wheels or any other critical measures..

                Log.LogWrite(_imageRepository != null
                                 ? string.Format("Generation of _imageRepository is: {0}", GC.GetGeneration(_imageRepository))
                                 : string.Format("_imageRepository is dead.."));

                // ClearImageRepositoryItemsList nulls each item slot and then sets
                // _imageRepository to null, which is why its generation is logged just before this
                // call.
                ClearImageRepositoryItemsList();
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...{1}",
                                           MethodInfo.GetCurrentMethod().Name,
                                           FormatElapsedTime(watch)));
                // Release RestoreUI, which waits on this signal.
                ArcStateItems.AutoEventRemoveImageRepositoryObject.Set();
            }
        }

        /// <summary>
        /// Restore & clean-up objects and references.
        /// Receives notification/invoked from BuiltISOByteArrayController cancel (frmAppMain).
        /// </summary>
        private void RestoreUI()
        {
            var watch = new Stopwatch();
            watch.Start();
            Log.LogWrite("1. ISO-PROCESS-ENDING RemoveImageRepositoryObject(): hold XXXXXXXXXX");
            // Sleep(0) only gives up the rest of this thread's time slice to another ready thread.
            // It does not wait on anything.
            Thread.Sleep(0); //give the above thread a chance to release
            Log.LogWrite("2. ISO-PROCESS-BEGINING-RESTORE RestoreUI(): released XXXXXXXXXX");
            Log.LogWrite(string.Format("Enter {0}()...", MethodInfo.GetCurrentMethod().Name));

            try
            {
                ArcStateItems.AutoEventRemoveImageRepositoryObject.Set(); // RestoreUI called direct by cancelling user, let Cancel Finish ReleaseMemory Calls independently

                // Passes wrapUpSuccessful false and cancelled true. The overload's WaitOne returns
                // at once because of the Set just above.
                RestoreUI(false, true);
                // The phase 5 message is written after the overload has written phase 4, so the
                // status box reads in phase order.
                ArcStateItems._msgs = Resources.SRIPArchiveClientForm_RestoreUI_PHASE_5_of_5_Request_Cancelled;
                PopulateStatusTextBox(ArcStateItems._msgs, true);
            }
            finally
            {
                // The temp-folder timer is stopped even if restoring throws.
                if (_removeTempDirectoryTimer != null)
                {
                    _removeTempDirectoryTimer.Stop();
                }
                Log.LogWrite(string.Format("Exit {0}()...{1}",
                                           MethodInfo.GetCurrentMethod().Name,
                                           FormatElapsedTime(watch)));
            }
        }

        /// <summary>
        /// Blocks on AutoEventRemoveImageRepositoryObject until RemoveImageRepositoryObject or the
        /// parameterless RestoreUI has set it; if nothing sets it, this call does not return. It
        /// then re-enables the controls and releases the repository list, its items and the table
        /// dictionary. Temp-folder clean-up is handed to _bgWorkerClearTempFolderContent, and
        /// cancelled is used only in the log line.
        /// </summary>
        private void RestoreUI(bool wrapUpSuccessful, bool cancelled)
        {
            var watch = new Stopwatch();
            watch.Start();
            Log.LogWrite("1. ISO-PROCESS-ENDING RemoveImageRepositoryObject(): hold for _autoEventRemoveImageRepositoryObject");
            ArcStateItems.AutoEventRemoveImageRepositoryObject.WaitOne(); //hold-off; give chance for that thread to report.
            Log.LogWrite("2. ISO-PROCESS-BEGINNING-RESTORE RestoreUI(bool): released for _autoEventRemoveImageRepositoryObject");
            Log.LogWrite(string.Format("Enter {0}(bool,bool)...", MethodInfo.GetCurrentMethod().Name));
            Log.LogWrite(string.Format("Formatted successfully? {0}", wrapUpSuccessful && !cancelled));

            try
            {
                ArcStateItems._msgs = Resources.SRIPArchiveClientForm_RestoreUI_PHASE_4_of_5_Clear_Work_Objects;
                PopulateStatusTextBox(ArcStateItems._msgs, true);
                Cursor.Current = Cursors.WaitCursor;

                // DisableControls(false) does nothing off the UI thread, so the re-enabling only
                // takes effect when this method runs on that thread.
                DisableControls(false);
                // The repository list is disposed before the current repository's items are
                // cleared; afterwards _imageRepository is null.
                ClearImageRepositoryList();
                ClearImageRepositoryItemsList();

                ClearArchiveDataTableContentDictionary();

                // Because the flag is set just before the test, the notice depends only on
                // _doNotDeleteDownloadedFiles.
                ArcStateItems._safeToDeleteTempDirectory = true;

                if (ArcStateItems._safeToDeleteTempDirectory && ArcStateItems._doNotDeleteDownloadedFiles.Equals(false))
                {
                    PopulateStatusTextBox(String.Format(Resources.SRIPArchiveClientForm_RestoreUI_The_content_of_the_temp_folder_will_be_removed_now_please_wait, ArcStateItems._isoDirectoryLayout), true);
                }
                // The worker is started whether or not the notice was shown, and wrapUpSuccessful
                // is passed as its argument. RunWorkerAsync throws InvalidOperationException if
                // the worker is still busy from an earlier start.
                _bgWorkerClearTempFolderContent.RunWorkerAsync(wrapUpSuccessful);
            }
            finally
            {
                if (_removeTempDirectoryTimer != null)
                {
                    _removeTempDirectoryTimer.Stop();
                }
                Log.LogWrite(string.Format("Exit {0}(bool,bool)...{1}",
                                           MethodInfo.GetCurrentMethod().Name,
                                           FormatElapsedTime(watch)));
            }
        }

        /// <summary>
        /// Dispose each ImageRepository object that references FileSystemInfo objects
        /// used in constructing the Directory tree.
        /// </summary>
        private void ClearImageRepositoryList()
        {
            var watch = new Stopwatch();
            watch.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodInfo.GetCurrentMethod().Name));

            try
            {
                var listCounter = 0;
                if (_imageRepositoryList != null)
                {
                    // Walks from the last index down to 0. The using block keeps its own copy of
                    // the reference taken on entry, so the element is still disposed after its
                    // slot is set to null. With 3 entries, indexes 2, 1 and 0 are disposed and
                    // listCounter ends at 3. A null entry is skipped by using without error.
                    var index = _imageRepositoryList.Count - 1;
                    Log.LogWrite(string.Format("ISO image (ImageRepository) references found {0}", _imageRepositoryList.Count));
                    while (index > -1)
                    {
                        try
                        {
                            // crashing out; attempt to address
                            using (_imageRepositoryList[index])
                            {
                                _imageRepositoryList[index] = null;
                                Interlocked.Decrement(ref index);
                                Interlocked.Increment(ref listCounter);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.LogWrite(ErrorMessageString(ex));
                        }
                    }
                    Log.LogWrite(string.Format("ISO image (ImageRepository) references cleared {0}", listCounter));

                    // Afterwards the field is null, so a second call skips the block and only logs
                    // entry and exit.
                    _imageRepositoryList.Clear();
                    _imageRepositoryList = null;
                }
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...{1}",
                                           MethodInfo.GetCurrentMethod().Name,
                                           FormatElapsedTime(watch)));
            }
        }

        /// <summary>
        /// Dispose FileSystemInfo[] object previously used for ISO creation.
        /// </summary>
        private void ClearImageRepositoryItemsList()
        {
            var watch = new Stopwatch();
            watch.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodInfo.GetCurrentMethod().Name));

            try
            {
                try
                {
                    if (_imageRepository != null)
                    {
                        // Count() is taken once, so the loop covers the items present on entry.
                        // Each slot is set to null without any dispose call. With 4 items, slots 0
                        // to 3 become null and cleared logs 4.
                        var max = _imageRepository.Items.Count();
                        var cleared = 0;

                        Log.LogWrite(string.Format("ISO image (FileSystemInfo) item references found {0}", max));
                        for (var i = 0; i < max;)
                        {
                            _imageRepository.Items[i] = null;
                            Interlocked.Increment(ref cleared);
                            Interlocked.Increment(ref i);
                        }
                        Log.LogWrite(string.Format("ISO image (FileSystemInfo) item references cleared {0}", cleared));
                    }
                    else
                    {
                        Log.LogWrite(string.Format("ISO image (FileSystemInfo) item references found {0}", 0));
                        Log.LogWrite(string.Format("ISO image (FileSystemInfo) item references cleared {0}", 0));
                    }

                    // Dropping the field releases the repository itself; ReportObjectGenerations
                    // then logs it as dead.
                    _imageRepository = null;
                }
                catch (Exception ex)
                {
                    Log.LogWrite(ErrorMessageString(ex));
                }
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...{1}",
                                           MethodInfo.GetCurrentMethod().Name,
                                           FormatElapsedTime(watch)));
            }
        }

        /// <summary>
        /// Remove all items from the _dictionaryOfArchiveDatabaseTablesContent
        /// </summary>
        private static void ClearArchiveDataTableContentDictionary()
        {
            var watch = new Stopwatch();
            watch.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodInfo.GetCurrentMethod().Name));

            try
            {
                // Null means the dictionary was already released, for example by an earlier call,
                // because the else branch leaves the field null.
                if (ArcStateItems._dictionaryOfArchiveDatabaseTablesContent == null)
                {
                    Log.LogWrite("No items in DTC...");
                }
                else
                {
                    Log.LogWrite("Before. Items in DTC: " + ArcStateItems._dictionaryOfArchiveDatabaseTablesContent.Count);
                    // Clear runs before the field is nulled, so any other reference to the same
                    // dictionary instance also sees it empty. The before and after counts are
                    // logged for tracing.
                    ArcStateItems._dictionaryOfArchiveDatabaseTablesContent.Clear();
                    Log.LogWrite("After. Items in DTC: " + ArcStateItems._dictionaryOfArchiveDatabaseTablesContent.Count);

                    ArcStateItems._dictionaryOfArchiveDatabaseTablesContent = null;
                }
            }
            catch (Exception ex)
            {
                Log.LogWrite(ErrorMessageString(ex));
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...{1}",
                                           MethodInfo.GetCurrentMethod().Name,
                                           FormatElapsedTime(watch)));
            }
        } 
        #endregion

        /// <summary>
        /// Write current generation info for tracking 
        /// purposes only.
        /// </summary>
        private void ReportObjectGenerations()
        {
            // GC.GetGeneration returns a value from 0 to GC.MaxGeneration; a higher number means
            // the object has survived more collections. Nothing here frees anything: only log
            // lines are written.
            Log.LogWrite(WsSqlRecordedCalls != null
                             ? string.Format("Generation of CallsArray is: {0}", GC.GetGeneration(WsSqlRecordedCalls))
                             : string.Format("CallsArray is dead.."));

            Log.LogWrite(WsSqlRecycleBinCalls != null
                             ? string.Format("Generation of RecycleBinCallsArray is: {0}", GC.GetGeneration(WsSqlRecycleBinCalls))
                             : string.Format("RecycleBinCallsArray is dead.."));

            Log.LogWrite(ObjFileImageInfo != null
                             ? string.Format("Generation of ObjFileImageInfo is: {0}", GC.GetGeneration(ObjFileImageInfo))
                             : string.Format("ObjFileImageInfo is dead.."));

            Log.LogWrite(_imageRepository != null
                             ? string.Format("Generation of _imageRepository is: {0}", GC.GetGeneration(_imageRepository))
                             : string.Format("_imageRepository is dead.."));

            Log.LogWrite(WsSqlScreenRecordingVideo != null
                             ? string.Format("Generation of ScreenRecordingVideoArray is: {0}", GC.GetGeneration(WsSqlScreenRecordingVideo))
                             : string.Format("ScreenRecordingVideoArray is dead.."));
        }

        /// <summary>
        /// Report the total elapsed time of file download and ISO creation.
        /// </summary>
        private void TotalElapsedTime()
        {
            // Stopping first means the time spent formatting and writing the message is not
            // counted in the reported total.
            ARCStateItems.ElapsedFileDownloadIsoCreationTime.Stop();
            ArcStateItems._msgs = string.Format(Resources.RES_TotalElapsedTime, FormatElapsedTime(ARCStateItems.ElapsedFileDownloadIsoCreationTime));
            PopulateStatusTextBox(ArcStateItems._msgs, true);
        }

        /// <summary>
        /// With finished false, the bar is stepped down from its current value to Minimum in one
        /// tight loop, and the label shows Value divided by 2 with integer division, so 151 shows
        /// 75%. With finished true, the bar jumps to Maximum and the label shows Cancelled... or
        /// that half value with the completion text; a Maximum of 200 would read 100%.
        /// </summary>
        private void UpdateProgressBar(bool finished, bool cancelled)
        {
            toolStripProgressBar.Style =
                    ProgressBarStyle.Continuous;
            
            if (!finished)
            {
                // oscillate progress bar by reducing to from max to min
                for (var value = toolStripProgressBar.Value; value >= toolStripProgressBar.Minimum;)
                {
                    toolStripProgressBar.Value = value;
                    toolStripStatusLabel.Text = (toolStripProgressBar.Value / 2).ToString(CultureInfo.InvariantCulture) + "%";
                    // The loop ends once value drops below Minimum, so the last value assigned to
                    // the bar is Minimum itself.
                    Interlocked.Decrement(ref value);
                }
            }
            else
            {
                toolStripProgressBar.Value = toolStripProgressBar.Maximum;
                var text = cancelled ? "Cancelled..." :
                    (toolStripProgressBar.Value / 2).ToString(CultureInfo.InvariantCulture) + "% " + Resources.RES_PctISOImageCreationCompleted;
                toolStripStatusLabel.Text = text;
            }
        }

        /// <summary>
        /// Save changes made in the configuration tab
        /// </summary>
        private void UpdateConfigSettings()
        {
            var watch = new Stopwatch();
            watch.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodInfo.GetCurrentMethod().Name));

            try
            {
                // Every setting below follows one pattern: read the value now in AppSettings,
                // compare it with the form or state value, and when they differ, Remove the key
                // and Add it again on the exe configuration. Removing first matters because Add on
                // an existing key appends the new value after a comma instead of replacing it. The
                // file is written once, at the end, and only if some key changed.
                const string archiveRecycleBin = "ArchiveRecycleBin";
                const string dateEnd = "EndDate";
                const string dateStart = "StartDate";
                const string includeArchivedCalls = "IncludeArchivedCalls";
                const string outputLocation = "OutputLocation";
                const string tzIndex = "TZIndex";
                const string userName = "UserName";

                var currentTzValue = 0;
                // if there is no value here, watch out for errors, and so default to 0
                if (!Int32.TryParse(ConfigurationManager.AppSettings[tzIndex], out currentTzValue)) { currentTzValue = 0; }

                var serverMaxPipelineBufferSize = 0;
                // A missing or unparsable number counts as 0, so any non-zero state value is then
                // treated as changed and written.
                if (!Int32.TryParse(ConfigurationManager.AppSettings["MaxPipelineBufferSize"], out serverMaxPipelineBufferSize))
                    serverMaxPipelineBufferSize = 0;

                // A missing key reads as null. Equals on the form text then returns false, so a
                // missing key is always added.
                var currentUserNameValue = ConfigurationManager.AppSettings[userName];
                var currentTxtDateStartValue = ConfigurationManager.AppSettings.Get(dateStart);
                var currentTxtDateEndValue = ConfigurationManager.AppSettings[dateEnd];
                var currentChkBoxArchiveRecycleBinValue = ConfigurationManager.AppSettings[archiveRecycleBin];
                var currentChkBoxIncludeArchivedCallsValue = ConfigurationManager.AppSettings[includeArchivedCalls];
                var currentTxtOutputLocationValue = ConfigurationManager.AppSettings[outputLocation];

                var currentMediaVolumeNameValue = ConfigurationManager.AppSettings["MediaVolumeName"];
                var currentIsoDirectoryLayout = ConfigurationManager.AppSettings["ISODirectoryLayout"];
                var currentOutputIsoFileNameValue = ConfigurationManager.AppSettings.Get("OutputISOFileName");
                var currentWebserviceUx = ConfigurationManager.AppSettings["UXURL"]; // just default setting; checked against usage in ValidateServer() for UI usage.
                var currentWebserviceValue = ConfigurationManager.AppSettings["ARCURL"];

                var currentChkBoxDoNotCreateIsoImageValue = ConfigurationManager.AppSettings["DoNotCreateISO"];
                var currentChkBoxDoNotUpdateArchiveTablesValue = ConfigurationManager.AppSettings["DoNotUpdateArchiveDbTables"];

                var currentChkBoxDoNotDownloadScreenRecordingFilesValue = ConfigurationManager.AppSettings["DoNotDownloadVideoFiles"];
                var currentChkBoxDoNotDeleteDownloadedFilesValue = ConfigurationManager.AppSettings["SaveDownloadedFiles"];
                var currentChkBoxDoNotDownloadedVideoCallFilesValue = ConfigurationManager.AppSettings["DoNotDownloadVideoCallFiles"];

                var currentNudConcurrentFileDownloadValue = nudConcurrentFileDownload.Value;
                // TryParse sets the out value to zero on failure, replacing the control value read
                // just before, so a missing setting compares as 0 against the control.
                Decimal.TryParse(ConfigurationManager.AppSettings["MaxNumberFilesToDownloadAtOnce"], out currentNudConcurrentFileDownloadValue);
                var currentNudNumberOfCPUsValue = nudNumberOfCPUs.Value;
                Decimal.TryParse(ConfigurationManager.AppSettings["NumberOfCPUs"], out currentNudNumberOfCPUsValue);
                var currentArcDaysLimitValue = new Decimal(0);
                if (!Decimal.TryParse(ConfigurationManager.AppSettings["ArchiveNumberOfDaysLimit"], out currentArcDaysLimitValue))
                {
                    currentArcDaysLimitValue = new Decimal(0);
                }

                var currentIsoFileReaderOutputLocationValue = ConfigurationManager.AppSettings["ISOViewerOutputLocation"];

                var updateConfig = false;
                // With ConfigurationUserLevel.None this opens the application's own config file.
                // Changes go to this object and are not visible through
                // ConfigurationManager.AppSettings until saved.
                var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

                // Settings tab application values ******************
                if (comboBoxTimeZoneList.SelectedIndex != currentTzValue)
                {
                    config.AppSettings.Settings.Remove(tzIndex);
                    config.AppSettings.Settings.Add(tzIndex, comboBoxTimeZoneList.SelectedIndex.ToString(CultureInfo.InvariantCulture));
                    updateConfig = true;
                    Log.LogWrite(string.Format("TZIndex: {0}", comboBoxTimeZoneList.SelectedIndex.ToString(CultureInfo.InvariantCulture)));
                    Log.LogWrite(string.Format("TZName: {0}", comboBoxTimeZoneList.SelectedValue));
                }
                
                // MaxPipelineBufferSize and the days limit are taken from ArcStateItems rather
                // than from a control, so their current state values are what gets saved.
                if (ArcStateItems.MaxPipelineBufferSize != serverMaxPipelineBufferSize)
                {
                    config.AppSettings.Settings.Remove("MaxPipelineBufferSize");
                    config.AppSettings.Settings.Add("MaxPipelineBufferSize", ArcStateItems.MaxPipelineBufferSize.ToString());
                    updateConfig = true;
                    Log.LogWrite(string.Format("MaxPipelineBufferSize: {0}", ArcStateItems.MaxPipelineBufferSize));
                }
                
                // The comparison is ordinal and case-sensitive, so a change of letter case alone
                // counts as a change.
                if (!txtUserName.Text.Equals(currentUserNameValue))
                {
                    config.AppSettings.Settings.Remove(userName);
                    config.AppSettings.Settings.Add(userName, txtUserName.Text);
                    updateConfig = true;
                    Log.LogWrite(string.Format("UserName: {0}", txtUserName.Text));
                }

                // The pickers are first reset from ObjFileImageInfo, so the stored dates follow
                // that object and not any unsaved picker edit; its range is in UTC, so it is
                // turned back into the chosen time zone first.
                var timeZone = ArcStateItems.TzDictionary[comboBoxTimeZoneList.SelectedItem.ToString()];
                // When ConvertUtcToTimeZone yields null, the raw UTC value is kept. Setting Value
                // also changes what the picker shows on screen.
                dtpStartDate.Value = TimeZoneData.ConvertUtcToTimeZone(ObjFileImageInfo.StartDateRange, timeZone) ?? ObjFileImageInfo.StartDateRange;
                // The u pattern writes yyyy-MM-dd HH:mm:ssZ with no fraction of a second. Two
                // values that differ only below one second therefore compare equal and are not
                // rewritten.
                if (!dtpStartDate.Value.ToString("u").Equals(currentTxtDateStartValue))
                {
                    config.AppSettings.Settings.Remove(dateStart);
                    config.AppSettings.Settings.Add(dateStart, dtpStartDate.Value.ToString("u"));
                    updateConfig = true;
                    Log.LogWrite(string.Format("StartDate: {0}", dtpStartDate.Value.ToString("u")));
                }

                dtpEndDate.Value = TimeZoneData.ConvertUtcToTimeZone(ObjFileImageInfo.EndDateRange, timeZone) ?? ObjFileImageInfo.EndDateRange;
                if (!dtpEndDate.Value.ToString("u").Equals(currentTxtDateEndValue))
                {
                    config.AppSettings.Settings.Remove(dateEnd);
                    config.AppSettings.Settings.Add(dateEnd, dtpEndDate.Value.ToString("u"));
                    updateConfig = true;
                    Log.LogWrite(string.Format("EndDate: {0}", dtpEndDate.Value.ToString("u")));
                }

                // bool.ToString gives True or False, and the compare is case-sensitive. So a
                // stored true counts as different and is rewritten as True.
                if (!chkBoxArchiveRecylceBin.Checked.ToString().Equals(currentChkBoxArchiveRecycleBinValue))
                {
                    config.AppSettings.Settings.Remove(archiveRecycleBin);
                    config.AppSettings.Settings.Add(archiveRecycleBin, chkBoxArchiveRecylceBin.Checked.ToString());
                    updateConfig = true;
                    Log.LogWrite(string.Format("ArchiveRecycleBin: {0}", chkBoxArchiveRecylceBin.Checked.ToString()));
                }
                
                if (!chkBoxIncludeArchivedCalls.Checked.ToString().Equals(currentChkBoxIncludeArchivedCallsValue))
                {
                    config.AppSettings.Settings.Remove(includeArchivedCalls);
                    config.AppSettings.Settings.Add(includeArchivedCalls, chkBoxIncludeArchivedCalls.Checked.ToString());
                    updateConfig = true;
                    Log.LogWrite(string.Format("IncludeArchivedCalls: {0}", chkBoxIncludeArchivedCalls.Checked.ToString()));
                }
                
                if (!txtOutputLocation.Text.Equals(currentTxtOutputLocationValue))
                {
                    config.AppSettings.Settings.Remove(outputLocation);
                    config.AppSettings.Settings.Add(outputLocation, txtOutputLocation.Text);
                    updateConfig = true;
                    Log.LogWrite(string.Format("OutputLocation: {0}", txtOutputLocation.Text));
                }
                
                if (!txtMediaVolumeName.Text.Equals(currentMediaVolumeNameValue))
                {
                    config.AppSettings.Settings.Remove("MediaVolumeName");
                    config.AppSettings.Settings.Add("MediaVolumeName", txtMediaVolumeName.Text);
                    updateConfig = true;
                    Log.LogWrite(string.Format("MediaVolumeName: {0}", txtMediaVolumeName.Text));
                }
                
                // The state value is cast to decimal to compare it with the parsed setting. It is
                // saved in invariant culture so the text parses back the same way on any locale.
                if ((decimal)ArcStateItems._archiveNumberOfDaysLimit != currentArcDaysLimitValue)
                {
                    config.AppSettings.Settings.Remove("ArchiveNumberOfDaysLimit");
                    config.AppSettings.Settings.Add("ArchiveNumberOfDaysLimit", ArcStateItems._archiveNumberOfDaysLimit.ToString(CultureInfo.InvariantCulture));
                    updateConfig = true;
                    Log.LogWrite(string.Format("ArchiveNumberOfDaysLimit: {0}", ArcStateItems._archiveNumberOfDaysLimit.ToString(CultureInfo.InvariantCulture)));
                }
                
                if (!txtISODirectoryLayout.Text.Equals(currentIsoDirectoryLayout))
                {
                    config.AppSettings.Settings.Remove("ISODirectoryLayout");
                    config.AppSettings.Settings.Add("ISODirectoryLayout", txtISODirectoryLayout.Text);
                    updateConfig = true;
                    Log.LogWrite(string.Format("ISODirectoryLayout: {0}", txtISODirectoryLayout.Text));
                }
                
                if (!txtCustomFileName.Text.Equals(currentOutputIsoFileNameValue))
                {
                    config.AppSettings.Settings.Remove("OutputISOFileName");
                    config.AppSettings.Settings.Add("OutputISOFileName", txtCustomFileName.Text);
                    updateConfig = true;
                    Log.LogWrite(string.Format("OutputISOFileName: {0}", txtCustomFileName.Text));
                }
                
                
                if (!txtWebServiceURL.Text.Equals(currentWebserviceValue))
                {
                    config.AppSettings.Settings.Remove("ARCURL");
                    config.AppSettings.Settings.Add("ARCURL", txtWebServiceURL.Text);
                    updateConfig = true;
                    Log.LogWrite(string.Format("ARCURL: {0}", txtWebServiceURL.Text));
                }
                
                if (!chkBoxDoNotCreateISOImage.Checked.ToString().Equals(currentChkBoxDoNotCreateIsoImageValue))
                {
                    config.AppSettings.Settings.Remove("DoNotCreateISO");
                    config.AppSettings.Settings.Add("DoNotCreateISO", chkBoxDoNotCreateISOImage.Checked.ToString());
                    updateConfig = true;
                    Log.LogWrite(string.Format("DoNotCreateISO: {0}", chkBoxDoNotCreateISOImage.Checked.ToString()));
                }
                
                if (!chkBoxDoNotUpdateArchiveTables.Checked.ToString().Equals(currentChkBoxDoNotUpdateArchiveTablesValue))
                {
                    config.AppSettings.Settings.Remove("DoNotUpdateArchiveDbTables");
                    config.AppSettings.Settings.Add("DoNotUpdateArchiveDbTables", chkBoxDoNotUpdateArchiveTables.Checked.ToString());
                    updateConfig = true;
                    Log.LogWrite(string.Format("DoNotUpdateArchiveDbTables: {0}", chkBoxDoNotUpdateArchiveTables.Checked.ToString()));
                }
                
                if (!chkBoxDoNotDownloadScreenRecordingFiles.Checked.ToString().Equals(currentChkBoxDoNotDownloadScreenRecordingFilesValue))
                {
                    config.AppSettings.Settings.Remove("DoNotDownloadVideoFiles");
                    config.AppSettings.Settings.Add("DoNotDownloadVideoFiles", chkBoxDoNotDownloadScreenRecordingFiles.Checked.ToString());
                    updateConfig = true;
                    Log.LogWrite(string.Format("DoNotDownloadVideoFiles: {0}", chkBoxDoNotDownloadScreenRecordingFiles.Checked.ToString()));
                }
                
                // The SaveDownloadedFiles key follows the do-not-delete checkbox, so a checked box
                // stores True.
                if (!chkBoxDoNotDeleteDownloadedFiles.Checked.ToString().Equals(currentChkBoxDoNotDeleteDownloadedFilesValue))
                {
                    config.AppSettings.Settings.Remove("SaveDownloadedFiles");
                    config.AppSettings.Settings.Add("SaveDownloadedFiles", chkBoxDoNotDeleteDownloadedFiles.Checked.ToString());
                    updateConfig = true;
                    Log.LogWrite(string.Format("SaveDownloadedFiles: {0}", chkBoxDoNotDeleteDownloadedFiles.Checked.ToString()));
                }
                
                if (!chkBoxDoNotDownloadedVideoCallFiles.Checked.ToString().Equals(currentChkBoxDoNotDownloadedVideoCallFilesValue))
                {
                    config.AppSettings.Settings.Remove("DoNotDownloadVideoCallFiles");
                    config.AppSettings.Settings.Add("DoNotDownloadVideoCallFiles", chkBoxDoNotDownloadedVideoCallFiles.Checked.ToString());
                    updateConfig = true;
                    Log.LogWrite(string.Format("DoNotDownloadVideoCallFiles: {0}", chkBoxDoNotDownloadedVideoCallFiles.Checked.ToString()));
                }
                
                // Decimals compare by value, so 4 and 4.0 in the file both equal a control value
                // of 4 and nothing is rewritten.
                if (nudConcurrentFileDownload.Value != currentNudConcurrentFileDownloadValue)
                {
                    config.AppSettings.Settings.Remove("MaxNumberFilesToDownloadAtOnce");
                    config.AppSettings.Settings.Add("MaxNumberFilesToDownloadAtOnce", nudConcurrentFileDownload.Value.ToString(CultureInfo.InvariantCulture));
                    updateConfig = true;
                    Log.LogWrite(string.Format("MaxNumberFilesToDownloadAtOnce: {0}", nudConcurrentFileDownload.Value.ToString(CultureInfo.InvariantCulture)));
                }
                
                if (nudNumberOfCPUs.Value != currentNudNumberOfCPUsValue)
                {
                    config.AppSettings.Settings.Remove("NumberOfCPUs");
                    config.AppSettings.Settings.Add("NumberOfCPUs", nudNumberOfCPUs.Value.ToString(CultureInfo.InvariantCulture));
                    updateConfig = true;
                    Log.LogWrite(string.Format("NumberOfCPUs: {0}", nudNumberOfCPUs.Value.ToString(CultureInfo.InvariantCulture)));
                }
                
                // This is the last key checked; it stores the viewer output text exactly as typed.
                if (!txtISOFileReaderOutputDir.Text.Equals(currentIsoFileReaderOutputLocationValue))
                {
                    config.AppSettings.Settings.Remove("ISOViewerOutputLocation");
                    config.AppSettings.Settings.Add("ISOViewerOutputLocation", txtISOFileReaderOutputDir.Text);
                    updateConfig = true;
                    Log.LogWrite(string.Format("ISOViewerOutputLocation: {0}", txtISOFileReaderOutputDir.Text));
                }


                if (updateConfig)
                {
                    // Modified mode writes only the settings marked as changed. When no key
                    // differed, the file is not saved at all.
                    config.Save(ConfigurationSaveMode.Modified);
                    ConfigurationManager.RefreshSection("AppSettings");
                }
            }
            catch (Exception ex)
            {
                // Any failure is only logged, including a null selected time zone or a name
                // missing from TzDictionary. Nothing is saved in that case, because Save is the
                // last step in the try block.
                Log.LogWrite(ErrorMessageString(ex));
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...{1}",
                                           MethodInfo.GetCurrentMethod().Name,
                                           FormatElapsedTime(watch)));
            }
        }
    }
}
