/*
 * Copies UI edits into the shared ArcStateItems fields, starts or cancels an archive run,
 * reconciles expected recording files against the ISO file list, relays disc-burning progress to
 * the status strip, and refreshes time zone data files from a bundled zip. The begin button
 * handler has three paths. It restores selected calls. Or it resets all per-run state under
 * ArcStateItems._genericObjectLock and then calls RunGetSqlDataViaWebServices. Or it asks each of
 * five background workers that is busy to cancel. CompareDownloadListToISOList reports its results
 * through ref counters, the return value and status text. UpdateTimeZoneFiles returns false only
 * when the zip beside the executable is absent.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Threading;
using ISOFileImage;
using System.Globalization;

namespace PelroNo
{
    public partial class SRIPArchiveClientForm : System.Windows.Forms.Form
    {
        #region "Events"
        /// <summary>
        /// An end time change reuses the start time validation, so both pickers go through one
        /// check; the sender is passed through an `as` cast, so it arrives null if it is not a
        /// Control.
        /// </summary>
        private void DtpEndTimeValueChanged(object sender, EventArgs e)
        {
            DtpStartTimeValidated(sender as System.Windows.Forms.Control, e);
        }
        private void ChkBoxArchiveRecylceBinCheckedChanged(object sender, EventArgs e)
        {
            // Checking the recycle bin option disables all four date and time pickers, and
            // unchecking it enables them again, since the one flag drives both.
            ArcStateItems._archiveRecycleBinContents = chkBoxArchiveRecylceBin.Checked;
            dtpStartDate.Enabled = dtpStartTime.Enabled = dtpEndDate.Enabled = dtpEndTime.Enabled = !ArcStateItems._archiveRecycleBinContents;
        }
        private void TxtOutputLocationTextChanged(object sender, EventArgs e)
        {
            ArcStateItems._outputLocation = txtOutputLocation.Text;
            // Besides storing the new path, the ISO viewer cache directory is refreshed so it
            // follows the output location.
            SetIsoViewerCacheDirectory();
        }
        private void TxtMediaVolumeNameTextChanged(object sender, EventArgs e)
        {
            ArcStateItems._mediaVolumeName = txtMediaVolumeName.Text;
        }
        private void TxtWebServiceURLTextChanged(object sender, EventArgs e)
        {
            ArcStateItems._callRecordingURL = txtWebServiceURL.Text;
        }
        private void TxtISOFileStructureTextChanged(object sender, EventArgs e)
        {
            ArcStateItems._isoDirectoryLayout = txtISODirectoryLayout.Text;
        }
        private void TxtCustomFileNameTextChanged(object sender, EventArgs e)
        {
            ArcStateItems._outputISOFileName = txtCustomFileName.Text;
        }
        private void BtnSaveLocationClick(object sender, EventArgs e)
        {
            if (this._fbDlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                // A backslash in the user name is replaced so it can sit in a file name. For
                // example, "DOMAIN\name" with folder C:\Out becomes the base path
                // C:\Out\DOMAIN_name_, which is passed with "0" and true to
                // CreateISOImageOutputFileName.
                string username = txtUserName.Text.Replace("\\", "_");
                txtOutputLocation.Text = CreateISOImageOutputFileName(Path.Combine(this._fbDlg.SelectedPath, username + "_"), "0", true);
            }
        }
        private void BtnBeginAllArcProcesses(object sender, EventArgs e)
        {
            // A failed authentication returns before the stopwatch starts, so no enter or exit log
            // lines are written for it.
            if (!Authenticate())
                return;

            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            Log.LogWrite(string.Format("Enter {0}()...", System.Reflection.MethodBase.GetCurrentMethod().Name));
            try
            {
                // One button serves as Restore, Start and Cancel depending on its current text;
                // Restore short-circuits here, and the finally block still logs the exit.
                if (btnBeginAllArcProcesses.Text.Equals(Properties.Resources.RES_BTN_Restore))
                {
                    RestoreSelectedCalls();
                    return;
                }
                else if (_bgWorkerSqlDataWebService.CancellationPending.Equals(false))
                {
                    // This is reached only while the data retrieval worker has no cancellation
                    // pending; any button text other than Cancel means a new run is starting, and
                    // it starts only if the UI content validates.
                    if (!btnBeginAllArcProcesses.Text.Equals(Properties.Resources.RES_BTN_Cancel))
                    {
                        if (ValidateUIContent())
                        {
                            // Per-run state is reset under the shared lock so code that takes the
                            // same lock sees either the old run or a fully cleared one, never a
                            // mix.
                            lock (ArcStateItems._genericObjectLock)
                            {
                                ClearImageRepositoryList();
                                ClearImageRepositoryItemsList();
                                ClearArchiveDataTableContentDictionary();
                                _imageRepository = null;
                                ArcStateItems._totalNumberOfMessagesAttachmentsToDownload = 0;
                                ArcStateItems._totalNumberOfMessagesXmlFilesToDownload = 0;
                                ArcStateItems._downloadFileSizeRunningTotal = 0;
                                // Both the iteration counter and the repository index go back to
                                // 0, which the lookup below relies on to pick the single new
                                // repository.
                                ArcStateItems._isoIterateImageRepository = ArcStateItems._isoImageRepositoryIndex = 0;
                                ArcStateItems._dictionaryOfArchiveDatabaseTablesContent = null;
                                ArcStateItems._dictionaryOfArchiveDatabaseTablesContent = new Dictionary<int, List<FileImageInfo.ArchiveDatabaseFields>>();
                                _imageRepositoryList = null;
                                // A fresh list holding one empty ImageRepository is created, and
                                // element 0 becomes the current _imageRepository that later
                                // progress code reads.
                                _imageRepositoryList = new List<ImageRepository> { new ImageRepository() };
                                _imageRepository = _imageRepositoryList[ArcStateItems._isoImageRepositoryIndex];
                                // Reset followed by Start zeroes both stopwatches before timing
                                // begins, so estimates and elapsed time never include a previous
                                // run.
                                ARCStateItems.TimeRemainingEstimates.Reset();
                                ARCStateItems.TimeRemainingEstimates.Start();
                                ARCStateItems.ElapsedFileDownloadIsoCreationTime.Reset();
                                ARCStateItems.ElapsedFileDownloadIsoCreationTime.Start();
                                var defaultBooleanValue = false;
                                // Error and cancellation flags left over from a previous run are
                                // cleared, so an earlier failure cannot end or mislabel the new
                                // one.
                                ArcStateItems._cancelledCOMRunTimeError = ArcStateItems._filesNotFoundError = ArcStateItems._cancellationWebServiceError = defaultBooleanValue;
                                ArcStateItems._safeToDeleteTempDirectory = ArcStateItems._cancellationISOWriter = defaultBooleanValue;
                                ArcStateItems._arcDownLoadTimeOutError = ArcStateItems._arcInvalidCredentialsError = ArcStateItems._arcInvalidVersionError = defaultBooleanValue;
                                toolStripStatusLabel.Text = String.Empty;
                                toolStripProgressBar.Value = toolStripProgressBar.Minimum;
                                // Marquee style shows activity without a percentage; the
                                // formatting and repository handlers below later set numeric
                                // values.
                                toolStripProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
                            }
                            // Data retrieval is started after the lock is released, so the reset
                            // block does not hold the lock while the run starts.
                            RunGetSqlDataViaWebServices();
                        }
                    }
                    else
                    {
                        // In the cancel path, each busy worker is handled on its own: its status
                        // is shown, its pending flag is set where one exists, cancellation is
                        // requested, and the button is disabled so a second click cannot repeat
                        // the request. Workers that are idle are skipped.
                        if (_bgWorkerSqlDataWebService.IsBusy)
                        {
                            ArcStateItems._msgs = String.Format(Properties.Resources.RES_CancelingDataRetrievalServicePleaseWait);
                            Log.LogWrite("btnCreateOutputFile_Click(cancel): _bgWorkerWebService.IsBusy... " + ArcStateItems._msgs);
                            toolStripStatusLabel.Text = ArcStateItems._msgs;
                            UpdateEventViewer(ArcStateItems._msgs);
                            ArcStateItems._cancellationPendingWebService = true;
                            // CancelAsync only sets CancellationPending; the worker stops when its
                            // own loop observes that, so the run may continue briefly after this
                            // click.
                            _bgWorkerSqlDataWebService.CancelAsync();
                            btnBeginAllArcProcesses.Enabled = false;
                        }
                        if (_bgWorkerISOWriter.IsBusy)
                        {
                            ArcStateItems._msgs = String.Format(Properties.Resources.RES_CancelingISOWriterPleaseWait);
                            Log.LogWrite("btnCreateOutputFile_Click(cancel): _bgWorkerISOWriter.IsBusy... " + ArcStateItems._msgs);
                            toolStripStatusLabel.Text = ArcStateItems._msgs;
                            ArcStateItems._cancellationISOWriter = true;
                            _bgWorkerISOWriter.CancelAsync();
                            // Only the ISO writer cancellation raises Stop, and the
                            // null-conditional call means having no subscribers is harmless.
                            Stop?.Invoke();
                            btnBeginAllArcProcesses.Enabled = false;
                        }
                        if (_bgWorkerAddFilesToImageRepository.IsBusy)
                        {
                            ArcStateItems._msgs = String.Format(Properties.Resources.RES_CancelingFileParserPleaseWait);
                            Log.LogWrite("btnCreateOutputFile_Click(cancel): _bgWorkerAddFilesToImageRepository.IsBusy... " + ArcStateItems._msgs);
                            toolStripStatusLabel.Text = ArcStateItems._msgs;
                            UpdateEventViewer(ArcStateItems._msgs);
                            ArcStateItems._cancellationPendingAddingFilesToImageRepository = true;
                            _bgWorkerAddFilesToImageRepository.CancelAsync();
                            btnBeginAllArcProcesses.Enabled = false;
                        }
                        if (_bgWorkerClearTempFolderContent.IsBusy)
                        {
                            ArcStateItems._msgs = String.Format("Canceling temp folder cleanup, please wait...");
                            Log.LogWrite("btnCreateOutputFile_Click(cancel): _bgWorkerClearTempFolderContent.IsBusy... " + ArcStateItems._msgs);
                            toolStripStatusLabel.Text = ArcStateItems._msgs;
                            UpdateEventViewer(ArcStateItems._msgs);
                            // Unlike the three workers above, the temp folder and message viewer
                            // workers get no ArcStateItems pending flag; they rely on CancelAsync
                            // alone.
                            _bgWorkerClearTempFolderContent.CancelAsync();
                            btnBeginAllArcProcesses.Enabled = false;
                        }
                        if (_bgWorkerPopulatesMessageViewerTab.IsBusy)
                        {
                            ArcStateItems._msgs = String.Format("Canceling add data to message viewer, please wait...");
                            Log.LogWrite("btnCreateOutputFile_Click(cancel): _bgWorkerPopulatesMessageViewerTab.IsBusy... " + ArcStateItems._msgs);
                            toolStripStatusLabel.Text = ArcStateItems._msgs;
                            UpdateEventViewer(ArcStateItems._msgs);
                            _bgWorkerPopulatesMessageViewerTab.CancelAsync();
                            btnBeginAllArcProcesses.Enabled = false;
                        }
                    }
                }
            }
            finally
            {
                // The exit line with elapsed time is written on every path through the try,
                // including the restore return and a start that fails validation.
                Log.LogWrite(string.Format("Exit {0}()...{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, FormatElapsedTime(stopwatch)));
            }
        }
        #endregion

        #region "Private Methods"
        #region "File Attribute Handler and Time Zone File Update Helper Methods"
        /// <summary>
        /// Builds the set of file paths expected from the video and audio recording records,
        /// compares it with ObjFileImageInfo.PathsAndFileNames, and deletes local files that are
        /// expected but absent from the ISO list, as well as video files whose call id has no audio
        /// record. The ref counters are incremented with Interlocked, and the video counters are
        /// assigned only in one case. The return value is the count of calls missing from the ISO
        /// list minus the count of videos without audio.
        /// </summary>
        private int CompareDownloadListToISOList(ref int theCountOfFilesWhoDownloadedButDidNotGenerateDownloadCompleteMsg, ref int theCountOfVideosWithNoAudio,
            ref int theCountOfFilesThatDidNotDownload, ref int theCountOfVideoCallIds, ref int theCountOfFilesInUseByAnotherProcess)
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            Log.LogWrite(String.Format("Enter {0}()...", System.Reflection.MethodBase.GetCurrentMethod().Name));
            // Gathers one line per dropped-out file, shown once as a single status message in the
            // finally block.
            var sbFileDownloadDropOuts = new System.Text.StringBuilder();
            // Set when a failed delete has already posted its own status message; this suppresses
            // the summary so the user sees only that error.
            var deleteErrorAlreadyShown = false;
            try
            {
                List<string> successfullDownloadsCallList = new List<string>();
                Dictionary<string, long> successfullDownloadsDictionary = new Dictionary<string, long>();
                List<long> successfullDownloadsAudioCallIdsList = new List<long>();
                List<long> successfullDownloadsVideoCallIdsList = new List<long>();
                // A null ObjFileImageInfo yields an empty list rather than an exception at this
                // point.
                List<string> pathsAndFileNames = ObjFileImageInfo == null ? new List<string>() : ObjFileImageInfo.PathsAndFileNames.ToList();
                // The folder of the first ISO entry is used as the folder for every expected path
                // built below, so the comparison assumes all files share that directory.
                string myDirectory = Path.GetDirectoryName(pathsAndFileNames[0]);

                // For video records, each distinct path and call id is recorded once, and the
                // dictionary keeps the first call id seen for a path.
                if (WsSqlScreenRecordingVideo != null)
                {
                    var wsSqlScreenRecordingVideo = WsSqlScreenRecordingVideo == null ? (new List<ArchiveWebRefClassic.ScreenRecordingForArchival>()).ToArray() : WsSqlScreenRecordingVideo.ToArray();
                    foreach (var item in wsSqlScreenRecordingVideo.ToList())
                    {
                        var url = Path.Combine(myDirectory, GetRecordingFileName(item.RecordingFileLocation));
                        var isRepoContains = successfullDownloadsCallList.Contains(url);
                        if (isRepoContains.Equals(false)) successfullDownloadsCallList.Add(url);
                        var contains = successfullDownloadsVideoCallIdsList.Contains(item.CallId);
                        if (contains.Equals(false)) successfullDownloadsVideoCallIdsList.Add(item.CallId);
                        if (!successfullDownloadsDictionary.ContainsKey(url))
                        {
                            successfullDownloadsDictionary.Add(url, item.CallId);
                        }
                    }
                }

                if (WsSqlRecordedCalls != null)
                {
                    var wsSqlRecordedCalls = WsSqlRecordedCalls == null ? (new List<ArchiveWebRefClassic.RecordedCalls>()).ToArray() : WsSqlRecordedCalls.ToArray();
                    foreach (var recordedCall in wsSqlRecordedCalls.ToList())
                    {
                        // An audio record with a blank location falls back to the download file
                        // name of the video zip with the same call id; if no zip matches, the
                        // location stays blank.
                        var item = recordedCall.RecordingFileLocation;
                        if (String.IsNullOrWhiteSpace(item))
                        {
                            var findMatchingCallId = WsSqlVideoCallZipFiles.FirstOrDefault(vList => vList.CallId == recordedCall.CallID);
                            // ReSharper disable once MergeConditionalExpression
                            item = findMatchingCallId != null ? findMatchingCallId.DownloadFileName : item;
                        }
                        // Audio ids go into their own list so the two lists can later be compared
                        // to find videos that lack audio.
                        var url = Path.Combine(myDirectory, GetRecordingFileName(item));
                        var isRepoContains = successfullDownloadsCallList.Contains(url);
                        if (isRepoContains.Equals(false)) successfullDownloadsCallList.Add(url);
                        var contains = successfullDownloadsAudioCallIdsList.Contains(recordedCall.CallID);
                        if (contains.Equals(false)) successfullDownloadsAudioCallIdsList.Add(recordedCall.CallID);
                        if (!successfullDownloadsDictionary.ContainsKey(url))
                        {
                            successfullDownloadsDictionary.Add(url, recordedCall.CallID);
                        }
                    }
                }

                // Except is a set difference, so the result is distinct and order follows the
                // expected list. For example, expected {a, b, c} against ISO list {a} gives {b,
                // c}.
                var listOfCallsThatDidNotGenerateDownloadCompleteMessage = successfullDownloadsCallList.Except(pathsAndFileNames).ToList();
                // This copy is the one the deletion loops consume, so removing entries from it
                // leaves the counted list untouched.
                var filesThatDidNotGenerateAnIsoEntryCompleteList = new List<string>(listOfCallsThatDidNotGenerateDownloadCompleteMessage);
                // Lists video call ids with no audio record of the same id. For example, video ids
                // {5, 7} and audio ids {5} give {7}.
                var listOfVideosWithoutMatchingAudio = successfullDownloadsVideoCallIdsList.Except(successfullDownloadsAudioCallIdsList).ToList();

                // Selects every expected path whose mapped call id is a video without audio.
                foreach (var filename in from localDictionaryOfSuccessfulDownload in successfullDownloadsDictionary
                                         select new { localDictionaryOfSuccessfulDownload, inThere = listOfVideosWithoutMatchingAudio.Contains(localDictionaryOfSuccessfulDownload.Value) }
                                             into @t where @t.inThere select @t.localDictionaryOfSuccessfulDownload.Key)
                {
                    string filename1 = filename;
                    try
                    {
                        if (File.Exists(filename1))
                        {
                            Log.LogWrite(String.Format("file {0} was downloaded but did not have a matching audio file; will try to delete it...", filename1));
                            // A file held open elsewhere is counted and left in place, and no
                            // drop-out line is written for it.
                            if (IsFileNotInUse(filename1).Equals(false))
                            {
                                Interlocked.Increment(ref theCountOfFilesInUseByAnotherProcess);
                                continue;
                            }
                            File.Delete(filename1);
                            Interlocked.Increment(ref theCountOfFilesWhoDownloadedButDidNotGenerateDownloadCompleteMsg);
                            Log.LogWrite(String.Format("Removed file {0} from machine...", filename1));
                            // Only a deleted file is removed from the second-pass list, so the
                            // loop below does not try it again.
                            filesThatDidNotGenerateAnIsoEntryCompleteList.Remove(filename1);
                        }
                        else
                        {
                            Log.LogWrite(String.Format("file {0} was not downloaded...", filename1));
                            Interlocked.Increment(ref theCountOfFilesThatDidNotDownload);
                        }
                        // The drop-out line is added whether the file was deleted or was never
                        // there.
                        sbFileDownloadDropOuts.AppendLine(String.Format(Properties.Resources.RES_VideoFileWithoutMatchingAudioFileInISOImageList, filename1));
                    }
                    catch (Exception fileIOErr)
                    {
                        // Any I/O exception here is counted as a file that did not download, and
                        // the loop continues with the next path.
                        Log.LogWrite(String.Format("Error: file '{0}' was not downloaded. Issue: {1}", filename1, ErrorMessageString(fileIOErr)));
                        Interlocked.Increment(ref theCountOfFilesThatDidNotDownload);
                    }
                }

                // Drop-outs not already listed are added to the returned list only; the deletion
                // list was copied earlier, so these entries raise the return value but are never
                // deleted here.
                if (_dropOuts.Count > 0)
                {
                    foreach (var item in _dropOuts.Where(i => !listOfCallsThatDidNotGenerateDownloadCompleteMessage.Contains(i)))
                    {
                        listOfCallsThatDidNotGenerateDownloadCompleteMessage.Add(item);
                    }
                }

                // Blank paths are skipped. Every other path that was expected but missing from the
                // ISO list is deleted if present, or counted as not downloaded.
                foreach (var filename in filesThatDidNotGenerateAnIsoEntryCompleteList.Where(filename => !string.IsNullOrEmpty(filename)))
                {
                    try
                    {
                        if (File.Exists(filename))
                        {
                            Log.LogWrite(String.Format("file {0} was downloaded but did not receive a file download complete message; will try to delete it...", filename));
                            if (IsFileNotInUse(filename).Equals(false))
                            {
                                Interlocked.Increment(ref theCountOfFilesInUseByAnotherProcess);
                                continue;
                            }
                            File.Delete(filename);
                            Interlocked.Increment(ref theCountOfFilesWhoDownloadedButDidNotGenerateDownloadCompleteMsg);
                            Log.LogWrite(String.Format("Removed file {0} from machine...", filename));
                        }
                        else
                        {
                            Log.LogWrite(String.Format("file {0} was not downloaded...", filename));
                            Interlocked.Increment(ref theCountOfFilesThatDidNotDownload);
                        }
                        sbFileDownloadDropOuts.AppendLine(String.Format(Properties.Resources.RES_NoMatchingAudioFileInISOImageList, filename));
                    }
                    catch (Exception fileIOErr)
                    {
                        // A failed delete posts its own status message immediately, and the flag
                        // stops the summary in the finally block from also being shown.
                        deleteErrorAlreadyShown = true;
                        Log.LogWrite(string.Format("Unable to delete {0} from machine", filename));
                        Log.LogWrite(ErrorMessageString(fileIOErr));
                        PopulateStatusTextBox(
                            string.Format(
                                Properties.Resources
                                          .SRIPArchiveClientForm_CompareDownloadListToISOList_Did_Not_Download_Successfully_Close_Application_Retry_Later,
                                filename),
                            true);
                    }
                }

                // The video counters are written only when some calls are missing and at least one
                // video record exists; otherwise the caller's values are left as they were.
                if (listOfCallsThatDidNotGenerateDownloadCompleteMessage.Count > 0 && successfullDownloadsVideoCallIdsList.Count > 0)
                {
                    theCountOfVideosWithNoAudio = listOfVideosWithoutMatchingAudio.Count;
                    theCountOfVideoCallIds = successfullDownloadsVideoCallIdsList.Count;
                }
                // For example, 3 calls missing from the ISO list with 1 video lacking audio
                // returns 2.
                return listOfCallsThatDidNotGenerateDownloadCompleteMessage.Count - listOfVideosWithoutMatchingAudio.Count;
            }
            finally
            {
                // The collected lines are shown even if an exception leaves the method, unless a
                // delete error was already displayed.
                if (!deleteErrorAlreadyShown && sbFileDownloadDropOuts.ToString().Length>0)
                    PopulateStatusTextBox(sbFileDownloadDropOuts.ToString(), true);

                Log.LogWrite(string.Format("Exit {0}()...{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, FormatElapsedTime(stopwatch)));
            }
        }
        /// <summary>
        /// Returns the ArchiveWebService appSettings value as it is written in the config file, or
        /// null if the key is absent.
        /// </summary>
        internal static string ArchiveWebServiceURLPostPend()
        {
            return System.Configuration.ConfigurationManager.AppSettings["ArchiveWebService"];
        }
        /// <summary>
        /// Invariant culture keeps the digits unlocalized, so 12 always becomes "12".
        /// </summary>
        private static string CreateIndexTextValue(int mediaCount)
        {
            return mediaCount.ToString(CultureInfo.InvariantCulture);
        }
        #endregion

        #region "File Burning Helpers"
        /// <summary>
        /// The IMAPI2 formatting event arrives off the UI thread, so Invoke runs the handler
        /// synchronously on the form's thread before touching controls.
        /// </summary>
        private void AsyncFormattingEvent(object o1, object o2)
        {
            this.Invoke(new IMAPI2.Interop.DiscFormat2Data_EventsHandler(FormattingEvent), new[] { o1, o2 });
        }
        private void FormattingEvent(object o1, object o2)
        {
            IMAPI2.Interop.IProgressItem item = o1 as IMAPI2.Interop.IProgressItem;
            // The formatting fraction in o2 is scaled to 0–100 and placed above 100 on the bar,
            // and the label shows half the bar value. For example, o2 = 0.5 gives 50, the bar
            // becomes 150, and the label reads 75, so formatting covers the upper half of the
            // shown percentage.
            int percent = (int)(Convert.ToSingle(o2) * 100);
            toolStripProgressBar.Value = 100 + percent;
            if (item != null)
            {
                // The label is rewritten only when the description changes, which avoids redrawing
                // identical text on every progress tick.
                if (!item.Description.Equals(_holdFormattingMsg))
                {
                    this.toolStripStatusLabel.Text = string.Format(Properties.Resources.RES_PctFormatting,
                                                                   (toolStripProgressBar.Value / 2).ToString(CultureInfo.InvariantCulture), item.Description);
                }
                lock (ArcStateItems._genericObjectLock)
                {
                    _holdFormattingMsg = item.Description;
                }
            }
        }
        /// <summary>
        /// The repository update event is marshalled to the UI thread in the same way as the
        /// formatting event.
        /// </summary>
        private void AsyncRepositoryUpdate(object o1, object o2)
        {
            this.Invoke(new IMAPI2.Interop.DiscFormat2Data_EventsHandler(RepositoryUpdate), new[] { o1, o2 });
        }
        private void RepositoryUpdate(object o1, object o2)
        {
            string objDescription = o1 as string;
            if (!string.IsNullOrEmpty(objDescription))
            {
                long totalFiles = Convert.ToInt64(o2);
                // Progress is the added size as a share of the size before formatting, and the
                // label shows half of it. For example, 300 of 600 gives a bar value of 50 and a
                // label of 25, which keeps this phase in the lower half of the shown percentage.
                int percent = (int)((double)_imageRepository.ActualSize / (double)_imageRepository.SizeBeforeFormatting * 100);
                toolStripProgressBar.Value = percent;
                if (!objDescription.Equals(_holdUpdatingMsg))
                {
                    this.toolStripStatusLabel.Text = string.Format(Properties.Resources.RES_PctAdding,
                                                                   (toolStripProgressBar.Value / 2).ToString(CultureInfo.InvariantCulture), objDescription, totalFiles);
                }
                lock (objDescription)
                {
                    _holdUpdatingMsg = objDescription;
                }
            }
        }
        #endregion

        #region "Update Time Zone Files Helpers"
        /// <summary>
        /// Extracts time zone files from OlsonTimeZone.iso.zip next to the executable into the
        /// configured destination folders, replacing a file only when the zip entry is newer. It
        /// returns false only when the zip is missing; extraction errors are logged and the result
        /// stays true.
        /// </summary>
        private bool UpdateTimeZoneFiles()
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            Log.LogWrite("Enter UpdateTimeZoneFiles()...");
            var retVal = true;
            try
            {
                // The exclusion list is rebuilt from scratch on each call, so repeated updates do
                // not pile up duplicate entries.
                _timeZoneDirectoryExclusionList.Clear();
                _timeZoneDirectoryExclusionList.Add(".SQL"); //TimeZoneFunctions have this, but since they are not passed in via the ezip file...
                _timeZoneDirectoryExclusionList.Add(".ZIP"); //TimeZoneFunctions have this, but since they are not passed in via the ezip file...
                _timeZoneDirectoryExclusionList.Add(".SCC"); //TimeZoneFunctions have this, but since they are not passed in via the ezip file...
                _timeZoneDirectoryExclusionList.Add(".BAK"); //TimeZoneFunctions have this, but since they are not passed in via the ezip file...
                _timeZoneDirectoryExclusionList.Add("TIMEZONEFUNCTIONS.DLL"); // don't copy over the current dll, else follow on iso creation to fail since it's in use
                _timeZoneDirectoryExclusionList.Add("COPYOLSONFILES");
                // Only the first path segment of each configured directory is used. For example, a
                // hypothetical value "tzdata\files" yields "tzdata", which is both the entry match
                // text and the destination subfolder.
                var olsonTimezoneDirectory = ConfigurationManager.AppSettings["TzDataDir"].Split(new[] { '\\' })[0];
                var windowsTimezoneDirectory = ConfigurationManager.AppSettings["WindowsToOlsonMapDir"].Split(new[] { '\\' })[0];
                // The drive prefix and DestinationDir form the base, and the matching subfolder
                // plus a backslash is appended per entry.
                var targetBaseDirectory = OlsonTimeZoneObject.DrivePrefix + ConfigurationManager.AppSettings["DestinationDir"];

                var zipFile = new FileInfo(System.Windows.Forms.Application.ExecutablePath).DirectoryName + "\\OlsonTimeZone.iso.zip";

                if (File.Exists(zipFile).Equals(false))
                {
                    retVal = false;
                    Log.LogWrite("File not found: " + zipFile);
                    return retVal;
                }

                // DotNetZip reads the archive, and the using block disposes it after all entries
                // are processed or an error ends the loop.
                using (var zipArchive = Ionic.Zip.ZipFile.Read(zipFile))
                {
                    try
                    {
                        foreach (var entry in zipArchive)
                        {
                            // Entries are chosen by a case-insensitive substring match on their
                            // full path within the zip.
                            if (entry.FileName.ToLower().Contains(olsonTimezoneDirectory.ToLower()))
                            {
                                // ValidatedTimeZoneFile returns an empty name for files that
                                // should not be written, and such entries are skipped.
                                var tzFileName = ValidatedTimeZoneFile(new FileInfo(entry.FileName).Name);
                                if (!string.IsNullOrEmpty(tzFileName))
                                {
                                    var destinationDirectory = targetBaseDirectory + olsonTimezoneDirectory + "\\";
                                    Log.LogWrite(string.Format("CURRENT - {0} MODIFY TIME: {1}", destinationDirectory + tzFileName, File.GetLastWriteTime(destinationDirectory + tzFileName).ToString("s")));
                                    Log.LogWrite(string.Format("UPDATE - {0} MODIFY TIME: {1}", entry.FileName, entry.LastModified.ToString("s")));
                                    // The file is replaced only when the existing file is older
                                    // than the entry. If the destination file does not exist,
                                    // File.GetLastWriteTime returns its 1601 default, so the entry
                                    // is always extracted.
                                    if (File.GetLastWriteTime(destinationDirectory + tzFileName).CompareTo(DateTime.Parse(entry.LastModified.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture)) < 0)
                                    {
                                        try
                                        {
                                            // The attribute handler runs before the stream opens
                                            // the destination file for overwriting.
                                            FileAttributesHandler(tzFileName, destinationDirectory);
                                            // FileMode.Create truncates an existing file or
                                            // creates a new one, so the extracted bytes fully
                                            // replace the old contents.
                                            using (var targetFileStream = new FileStream(destinationDirectory + tzFileName, FileMode.Create, FileAccess.ReadWrite))
                                            {
                                                entry.Extract(targetFileStream);
                                                Log.LogWrite(string.Format("Replaced: {0} - {1} With: {2} - {3}",
                                                    string.IsNullOrEmpty(tzFileName) ? entry.FileName : tzFileName, string.IsNullOrEmpty(tzFileName) ? "N/A" : File.GetLastWriteTime(destinationDirectory + tzFileName).ToString(CultureInfo.InvariantCulture),
                                                    entry.FileName, entry.LastModified));
                                            }
                                            // After a successful extract, continue skips the
                                            // Windows map check for this entry; an entry that
                                            // failed or was already up to date still falls through
                                            // to that check.
                                            continue;
                                        }
                                        catch (Exception error)
                                        {
                                            Log.LogWrite(ErrorMessageString(error));
                                        }
                                    }
                                    else
                                    {
                                        Log.LogWrite("Update not required...");
                                    }
                                }
                            }

                            if (entry.FileName.ToLower().Contains(windowsTimezoneDirectory.ToLower()))
                            {
                                // The Windows map folder mirrors the Olson branch, using early
                                // continues instead of nesting.
                                var tzFileName = ValidatedTimeZoneFile(new FileInfo(entry.FileName).Name);
                                if (string.IsNullOrEmpty(tzFileName)) continue;
                                var destinationDirectory = targetBaseDirectory + windowsTimezoneDirectory + "\\";
                                Log.LogWrite(string.Format("CURRENT - {0} MODIFY TIME: {1}", destinationDirectory + tzFileName, File.GetLastWriteTime(destinationDirectory + tzFileName).ToString("s")));
                                Log.LogWrite(string.Format("UPDATE - {0} MODIFY TIME: {1}", entry.FileName, entry.LastModified.ToString("s")));
                                // An existing file with the same or a newer write time is left
                                // alone.
                                if (File.GetLastWriteTime(destinationDirectory + tzFileName).CompareTo(DateTime.Parse(entry.LastModified.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture)) >= 0)
                                {
                                    Log.LogWrite("Update not required...");
                                    continue;
                                }
                                try
                                {
                                    FileAttributesHandler(tzFileName, destinationDirectory);
                                    using (var targetFileStream = new FileStream(destinationDirectory + tzFileName, FileMode.Create, FileAccess.ReadWrite))
                                    {
                                        entry.Extract(targetFileStream);
                                        Log.LogWrite(string.Format("Replaced: {0} - {1} With: {2} - {3}", string.IsNullOrEmpty(tzFileName) ? entry.FileName : tzFileName, string.IsNullOrEmpty(tzFileName) ? "N/A" : File.GetLastWriteTime(destinationDirectory + tzFileName).ToString(CultureInfo.InvariantCulture), entry.FileName, entry.LastModified));
                                    }
                                }
                                catch (Exception extractError)
                                {
                                    Log.LogWrite(ErrorMessageString(extractError));
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception that escapes the per-file handlers stops processing the
                        // remaining entries, but the method still returns true.
                        Log.LogWrite(ErrorMessageString(ex));
                    }
                }
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, FormatElapsedTime(stopwatch)));
            }
            // This is true unless the zip file was not found.
            return retVal;
        }
        #endregion
        #endregion
    }
}
