/*
 * Downloads archive files asynchronously, chiefly video call zip files, and keeps shared download
 * counters and signal events in step as each transfer ends. DownloadVideoCallZipFile builds a
 * DownLoadFileObject for one zip file. It then either starts a transfer through
 * AsyncFileDownLoader or, when the target file already exists, runs the completion handler at
 * once. AsyncFileDownLoader registers each web client in _archiveWebClientsDictionary and hooks
 * the progress and completion handlers before the transfer begins. WcDownloadFileCompleted undoes
 * that registration, stores or removes the results and lowers the counters under
 * ArcStateItems._downloadPadLock. It then sets the auto events in ArcStateItems. The counters are
 * raised when a file starts and lowered once per completion, so they balance only if each started
 * file reaches the completion handler once.
 */
using System;
using System.Net;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Threading;
using System.Diagnostics;

namespace PelroNo
{
    public partial class SRIPArchiveClientForm : Form
    {
        /// <summary>
        /// Prepares one video call zip file for download and updates the throttling counters.
        /// totalVideoCallZipFilesWeDownloadedSuccessfully is passed by ref, so the caller's running
        /// total grows here. It grows when a download starts or the file already exists, not when
        /// the bytes actually arrive.
        /// </summary>
        private static void DownloadVideoCallZipFile(int totalRecordsMatchingSearchCriteria, ref int totalVideoCallZipFilesWeDownloadedSuccessfully, FileImageInfo objFileImageInfo, VideoCallZipFile localVCZF, ArchiveWebRefClassic.RecordedCalls callVideoZipFileBelongsTo, BackgroundWorker localBackgroundWorker)
        {
            // When zip downloads are switched off, the method returns before any logging, timing
            // or counter change, so none of the zip counters move for this call.
            if (ArcStateItems._doNotDownloadVideoCallZipFiles)
                return;
            var sw = new Stopwatch();
            sw.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodInfo.GetCurrentMethod().Name));
            try
            {
                Log.LogWrite("Evaluate local copy of VideoCallZipFile object...");
                // All three values are needed: the object itself, the file name that is appended
                // to the layout path, and the source location that becomes the URI.
                if (localVCZF != null && !string.IsNullOrEmpty(localVCZF.DownloadFileName) && !string.IsNullOrEmpty(localVCZF.ZipFileLocation))
                {
                    string zipFileLinkURL = localVCZF.ZipFileLocation;
                    string zipFileName = localVCZF.DownloadFileName;
                    // The path is a plain string concatenation, so _isoDirectoryLayout must
                    // already end with a directory separator for the file to land inside that
                    // folder.
                    string vczfDownLoadPath = ArcStateItems._isoDirectoryLayout + zipFileName;

                    Log.LogWrite("DownloadVideoCallZipFile() processing zipFileLinkURL: " + zipFileLinkURL);
                    Log.LogWrite("DownloadVideoCallZipFile() processing zipFileName: " + zipFileName);
                    Log.LogWrite("DownloadVideoCallZipFile() processing vczfDownLoadPath: " + vczfDownLoadPath);

                    // Progress snapshot taken before this file is counted. With 10 matching
                    // records and 3 already counted, FilesRemaining is 7 and Completed is false.
                    // With 10 of 10 counted, FilesRemaining is 0 and Completed is true.
                    var pi = new ObjProgressInfo
                                 {
                                     FileName = vczfDownLoadPath,
                                     RecCount = totalRecordsMatchingSearchCriteria,
                                     FilesRemaining = totalRecordsMatchingSearchCriteria - totalVideoCallZipFilesWeDownloadedSuccessfully,
                                     Startup = ArcStateItems._showStartUpMsg,
                                     Completed = totalRecordsMatchingSearchCriteria - totalVideoCallZipFilesWeDownloadedSuccessfully == 0
                                 };

                    // Carries everything the completion handler needs. It travels as the user
                    // state of the async download, and the handler reads it back from
                    // AsyncCompletedEventArgs.UserState. The running total is copied here before
                    // this file increments it.
                    var dFile = new DownLoadFileObject
                                    {
                                        _rc = callVideoZipFileBelongsTo,
                                        _downLoadPath = vczfDownLoadPath,
                                        _recordingLinkURL = zipFileLinkURL,
                                        _objPI = pi,
                                        _totalWeDownloadedSuccessfully = totalVideoCallZipFilesWeDownloadedSuccessfully,
                                        _bgWorkerWebServiceMP3 = localBackgroundWorker,
                                        _objFileImageInfo = objFileImageInfo,
                                        _vczf = localVCZF
                                    };
                    // Starts as true so that an already existing file is counted the same way as a
                    // freshly started download.
                    var downLoadStarted = true;
                    if (!File.Exists(vczfDownLoadPath))
                    {
                        string msg = string.Format("Attempting to download: {0}", zipFileName);
                        Log.LogWrite(msg);
                        // Passes 300000 as the web client timeout instead of the default of
                        // 1000*60*2, which is 120000. A false result means the URI could not be
                        // built or the async call threw.
                        downLoadStarted = AsyncFileDownLoader(dFile, 300000);
                        msg = string.Format("{0} {1}", downLoadStarted ? "Download event started for " : "Did not start download event for ", zipFileName);
                        Log.LogWrite(msg);
                    }
                    else
                    {
                        string msg = string.Format("Download event for {0} has already started...", zipFileName);
                        Log.LogWrite(msg);
                        var dummy = new ArchiveWebClient();
                        // Runs the completion path directly, with no error, no cancellation and
                        // dFile as user state, so the existing file is stored and counted without
                        // a network call. The throwaway client is disposed by the handler and is
                        // logged as not being in the dictionary. The handler decrements the
                        // counters before the increment below runs, so the two only even out after
                        // both have run.
                        WcDownloadFileCompleted(dummy, new AsyncCompletedEventArgs(null, false, dFile));
                    }
                    // update countConcurrentFileDownloadRequests
                    // part of the throttling the work done 
                    lock (ArcStateItems._downloadPadLock)
                    {
                        if (downLoadStarted)
                        {
                            // Each counted start must be matched by exactly one decrement in
                            // WcDownloadFileCompleted. Otherwise the concurrency count never falls
                            // back below the maximum.
                            Interlocked.Increment(ref ArcStateItems._countConcurrentFileDownloadRequests);
                            Interlocked.Increment(ref totalVideoCallZipFilesWeDownloadedSuccessfully);
                        }
                        else
                        {
                            // A file that could not start will never raise a completion event, so
                            // the expected total is lowered here instead.
                            Interlocked.Decrement(ref ArcStateItems._countPhysicalFilesExpectedToDownLoad);
                            UpdateEventViewer("Record not found: " + vczfDownLoadPath,
                                              EventLogEntryType.Error);
                            Log.LogWrite("New physicalFilesToDownLoadCount count: " + ArcStateItems._countPhysicalFilesExpectedToDownLoad);
                        }
                    }
                }
                else
                {
                    Log.LogWrite("DownloadVideoCallZipFile() didn't have a reason to process!");
                    Log.LogWrite(string.Format("Was null == localVCZF: {0}", (localVCZF == null) ? "true" : "false"));
                    // localVCZF == null is tested first, so the null case prints true without
                    // touching ZipFileLocation.
                    Log.LogWrite(string.Format("Was string.IsNullOrEmpty(localVCZF.ZipFileLocation): {0}", (localVCZF == null || string.IsNullOrEmpty(localVCZF.ZipFileLocation))
                                                                                                               ? "true"
                                                                                                               : "false"));
                }
            }
            catch (Exception ex)
            {
                // Exceptions are recorded in _msgs and the event log rather than rethrown, so one
                // bad record does not stop the caller's loop.
                ArcStateItems._msgs = ErrorMessageString(ex);
                UpdateEventViewer(ArcStateItems._msgs, EventLogEntryType.Error);
            }
            finally
            {
                // Exit is logged in finally, so the elapsed time appears on the early-exit paths
                // as well as on the normal and exception paths.
                Log.LogWrite(string.Format("Exit {0}()...{1}", MethodInfo.GetCurrentMethod().Name, FormatElapsedTime(sw)));
            }
        }

        /// <summary>
        /// Starts one asynchronous download and returns true once DownloadFileAsync has been
        /// called, not when the file finishes. state must be a DownLoadFileObject; any other value,
        /// including null, returns false. The optional timeout is handed to the ArchiveWebClient
        /// constructor.
        /// </summary>
        private static bool AsyncFileDownLoader(object state, int timeout = (1000*60*2))
        {
            var sw = new Stopwatch();
            sw.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodInfo.GetCurrentMethod().Name));
            try
            {
                var result = false;
                // Starting a transfer happens under the same lock that the completion handler
                // takes. A fast completion therefore cannot run its bookkeeping before the client
                // has been registered.
                lock (ArcStateItems._downloadPadLock)
                {
                    if (state is DownLoadFileObject)
                    {
                        var dFile = state as DownLoadFileObject;
                        Uri fileToDownLoad;
                        try
                        {
                            // The Uri constructor throws on a null, empty or malformed string, and
                            // that exception is the signal used for a bad link.
                            fileToDownLoad = new Uri(dFile._recordingLinkURL);
                        }
                        catch (Exception uriCreateEx)
                        {
                            var additionalError = string.Empty;
                            // An empty link gets an extra hint naming the user from
                            // _objFileImageInfo, so the event log entry explains the likely cause.
                            if (string.IsNullOrEmpty(dFile._recordingLinkURL))
                            {
                                additionalError = string.Format("The recording URI is empty - this can occur if the ARC feature is not assigned to '{0}'.",
                                                                dFile._objFileImageInfo.UserName);
                            }
                            ArcStateItems._msgs = string.Format("Error trying to create Uri: {0} {1} {2}",
                                                                dFile._recordingLinkURL,
                                                                additionalError,
                                                                ErrorMessageString(uriCreateEx));
                            UpdateEventViewer(ArcStateItems._msgs,
                                              EventLogEntryType.Error);
                            // Returning from inside the lock and try still releases the lock and
                            // runs the finally block that logs the exit time.
                            return false;
                        }
                        try
                        {
                            // UseDefaultCredentials makes the client authenticate as the account
                            // the program runs under.
                            var request = new ArchiveWebClient(timeout) {UseDefaultCredentials = true};
                            request.DownloadProgressChanged += _downloadProgressChangedHandler;
                            // The shared static handler instances are used, so
                            // WcDownloadFileCompleted can unhook exactly these delegates with -=.
                            request.DownloadFileCompleted += _downloadFileCompletedHandler;
                            // we want to save off the web client
                            lock (ArcStateItems._modifyArchiveWebClientDictionaryLock)
                            {
                                // The client is added before the transfer starts, so the
                                // completion handler can always find it and remove it. The
                                // dictionary count then tracks how many transfers are still open.
                                if (!_archiveWebClientsDictionary.ContainsKey(request))
                                    _archiveWebClientsDictionary.Add(request, dFile);
                            }
                            // dFile is passed again as the user state, which is how
                            // WcDownloadFileCompleted and WcDownloadProgressChanged get back to
                            // it.
                            request.DownloadFileAsync(fileToDownLoad, dFile._downLoadPath, dFile);
                            result = true;
                        }
                        catch (Exception asyncFileDownLoadEx)
                        {
                            // A failure to start is logged only as a warning; result stays false
                            // and the caller does the counter cleanup.
                            ArcStateItems._msgs = ErrorMessageString(asyncFileDownLoadEx);
                            UpdateEventViewer(ArcStateItems._msgs, EventLogEntryType.Warning);
                        }
                    }
                }
                return result;
            }
            finally
            {
                // The fourth field is milliseconds divided by 10, padded to four digits. An
                // elapsed time of 1 min 5.234 s prints as 00:01:05.0023.
                var elapsed = sw.Elapsed;
                Log.LogWrite(string.Format("Exit {1}()... {0}",
                                           String.Format("{0:00}:{1:00}:{2:00}.{3:0000}",
                                                         elapsed.Hours, elapsed.Minutes, elapsed.Seconds, (elapsed.Milliseconds/10)),
                                           MethodInfo.GetCurrentMethod().Name));
            }
        }

        /// <summary>
        /// Handles the completion of a file download. The work runs under the download lock so that
        /// cancellation, bookkeeping of the web clients and the download counters stay consistent.
        /// </summary>
        private static void WcDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // The handler can be raised by a web client or called directly with a throwaway client
            // for files that already exist. Either way the same counters move, and the same
            // results are stored or removed.
            var sw = new Stopwatch();
            sw.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodInfo.GetCurrentMethod().Name));
            // we want to remove all event handlers from our webclient
            try
            {
                // The using block disposes the sender when it is an ArchiveWebClient. If the
                // sender is some other type, webClient is null, and using skips disposal for null.
                using (var webClient = sender as ArchiveWebClient)
                {
                    lock (ArcStateItems._downloadPadLock)
                    {
                        // Determine completion state of download event
                        // handle any cancellation state
                        var cancelEventOccurred = e != null && e.Cancelled;
                        // On cancellation, whether from the event or from the pending web service
                        // flag, the expected count is forced to 0. The decrement below then takes
                        // it negative, so every "less than 1" check further down is true and all
                        // waiting events get set.
                        if (cancelEventOccurred || ArcStateItems._cancellationPendingWebService)
                        {
                            ArcStateItems._countPhysicalFilesExpectedToDownLoad = 0;
                        }
                        Log.LogWrite(string.Format("WC_DownloadFileCompleted(): web client active? {0}", webClient != null));
                        Log.LogWrite(string.Format("WC_DownloadFileCompleted() event state details;\r\n\t\t\t{0}", GetArgState(e)));
                        // Regardless - when we ge here the WC was not closed - we always close the WC here...
                        if (webClient != null)
                        {
                            // Unhooking the handlers before disposal keeps the static handlers
                            // from holding a reference to this finished client.
                            webClient.DownloadProgressChanged -= _downloadProgressChangedHandler;
                            webClient.DownloadFileCompleted -= _downloadFileCompletedHandler;
                            // remove the webclient for the dictionary
                            lock (ArcStateItems._modifyArchiveWebClientDictionaryLock)
                            {
                                // A client that was never registered, such as the throwaway one
                                // used for existing files, only gets a log entry here.
                                if (_archiveWebClientsDictionary.ContainsKey(webClient))
                                    _archiveWebClientsDictionary.Remove(webClient);
                                else
                                {
                                    Log.LogWrite(string.Format("Web client not in dictionary {0}", webClient.ToString()));
                                }
                            }
                        }
                        else
                        {
                            Log.LogWrite("Web Client is null - no event to unhook from web client dictionary...");
                        }
                        // work is finished on download - verify error issues.  If 
                        // no issues - save results.  Provide appropriate notification
                        // about all issues as necessary...
                        try
                        {
                            // e.Error decides between keeping the file's results and removing
                            // them. It also decides whether the path is added to _dropOuts.
                            if (e != null)
                            {
                                var dObj = e.UserState as DownLoadFileObject;
                                if (e.Error == null)
                                {
                                    Log.LogWrite("Ok to save download results...");
                                    // VerifySenderIsMP3 decides whether StoreDownLoadResults
                                    // stores the results even for paths ending in .SRF or
                                    // .SRF.ZIP.
                                    StoreDownLoadResults(dObj, VerifySenderIsMP3(e));
                                }
                                else
                                {
                                    Log.LogWrite("WC_DownloadFileCompleted(): error occurred...");
                                    if (dObj != null)
                                    {
                                        // A failed download is removed from the results and its
                                        // path is added to _dropOuts once. The Contains check
                                        // keeps repeated failures of the same path from being
                                        // added twice.
                                        Log.LogWrite("Unable to download " + dObj._downLoadPath);
                                        // this could be here because file is empty - or because connection issues - delete file...
                                        RemoveFromDownLoadResults(dObj, VerifySenderIsMP3(e));
                                        // each dropped out file should be added to list for logging to exception list...
                                        if (_dropOuts.Contains(dObj._downLoadPath).Equals(false))
                                            _dropOuts.Add(dObj._downLoadPath);
                                    }
                                }
                                // in the case where there are no corrected/verified presence of the download object, just move on...
                                if (dObj != null)
                                {
                                    // Upper-casing lets the extension checks below match
                                    // regardless of case. An empty download path falls back to the
                                    // progress info's file name.
                                    var downLoadPath = dObj._downLoadPath.ToUpper();
                                    downLoadPath = string.IsNullOrEmpty(downLoadPath)
                                                       ? dObj._objPI.FileName.ToUpper()
                                                       : downLoadPath;
                                    Log.LogWrite(string.Format("Downloaded path and filename: {0}", downLoadPath));
                                    // The order of the tests matters. ".MP3" or ".MP4" anywhere in
                                    // the path wins first, and ".SRF.ZIP" is tested before ".ZIP".
                                    // So "CALL.SRF.ZIP" lowers the screen recording count,
                                    // "CALL.ZIP" lowers the video call zip count and "NOTE.PDF"
                                    // lowers the message count.
                                    if (downLoadPath.Contains(".MP3") || downLoadPath.Contains(".MP4"))
                                    {
                                        Log.LogWrite("$$$$$$$$$ Remaining audio files to download: " + Interlocked.Decrement(ref ArcStateItems._totalNumberOfAudioFilesToDownload));
                                    }
                                    else if (downLoadPath.EndsWith(".SRF") || downLoadPath.EndsWith(".SRF.ZIP"))
                                    {
                                        Log.LogWrite(
                                            "$$$$$$$$$ Remaining video files to download: " + Interlocked.Decrement(ref ArcStateItems._totalNumberOfScreenRecordingVideoFilesToDownload));
                                    }
                                    else if (downLoadPath.EndsWith(".ZIP"))
                                    {
                                        Log.LogWrite("$$$$$$$$$ Remaining zip files to download: " + Interlocked.Decrement(ref ArcStateItems._totalNumberOfVideoCallZipFilesToDownload));
                                    }
                                    else if (!downLoadPath.EndsWith(".MP3") && !downLoadPath.EndsWith(".MP4") && !downLoadPath.EndsWith(".SRF") && !downLoadPath.EndsWith(".SRF.ZIP") &&
                                             !downLoadPath.EndsWith(".ZIP"))
                                    {
                                        Log.LogWrite("$$$$$$$$$ Remaining message attachment files to download: " + Interlocked.Decrement(ref ArcStateItems._countMessagesExpectedToDownLoad));
                                    }
                                }
                                else
                                {
                                    Log.LogWrite("Download path is null...");
                                }
                            }
                            else
                            {
                                Log.LogWrite("WC_DownloadFileCompleted(): AsyncCompletedEventArgs object is null - continue processing...");
                            }
                        }
                        catch (Exception deEx)
                        {
                            // Errors in storing or classifying are only logged, so the finally
                            // block below still lowers the counters for this file.
                            Log.LogWrite("WC_DownloadFileCompleted(): Error occurred:");
                            Log.LogWrite(ErrorMessageString(deEx));
                        }
                        finally
                        {
                            // These three decrements run once per completion, on success, error or
                            // exception. This keeps them paired with the increments made when each
                            // download started.
                            Interlocked.Decrement(ref ArcStateItems._countConcurrentFileDownloadRequests);
                            // success/fail - this file is done when we 
                            // get to this point - decrement the count.
                            Interlocked.Decrement(ref ArcStateItems._countPhysicalFilesExpectedToDownLoad);
                            // decrement the counter for the number of items we desire to download
                            Interlocked.Decrement(ref ArcStateItems._countOfFilesRemainingToDownload);
                        }

                        Log.LogWrite(string.Format("WC_DownloadFileCompleted(): btn click cancelling pending web service activity? {0}", ArcStateItems._cancellationPendingWebService));
                        Log.LogWrite(string.Format("WC_DownloadFileCompleted(): download event cancelling pending web service activity? {0}",
                                                   (cancelEventOccurred)));

                        // log the counters before emergency notifications
                        Log.LogWrite(string.Format("WC_DownloadFileCompleted(): tracking concurrentDownloadFileCount: {0}", ArcStateItems._countConcurrentFileDownloadRequests));
                        Log.LogWrite(string.Format("WC_DownloadFileCompleted(): tracking physicalFilesToDownLoadCount: {0}", ArcStateItems._countPhysicalFilesExpectedToDownLoad));
                        Log.LogWrite(string.Format("WC_DownloadFileCompleted(): tracking countOfFilesRemainingToDownload: {0}", ArcStateItems._countOfFilesRemainingToDownload));
                        Log.LogWrite(string.Format("WC_DownloadFileCompleted(): tracking archiveWebClientsDictionary: {0}", _archiveWebClientsDictionary.Count));
                        Log.LogWrite(string.Format("WC_DownloadFileCompleted(): tracking audioFilesToDownLoad: {0}", ArcStateItems._totalNumberOfAudioFilesToDownload));
                        Log.LogWrite(string.Format("WC_DownloadFileCompleted(): tracking screenRecordingVideoFilesToDownload: {0}", ArcStateItems._totalNumberOfScreenRecordingVideoFilesToDownload));
                        Log.LogWrite(string.Format("WC_DownloadFileCompleted(): tracking messageFilesToDownLoad: {0}", ArcStateItems._countMessagesExpectedToDownLoad));
                        Log.LogWrite(string.Format("WC_DownloadFileCompleted(): tracking videoCallZipFilesToDownload: {0}", ArcStateItems._totalNumberOfVideoCallZipFilesToDownload));

                        // this event when triggered indicates that throughput can be increased
                        if (ArcStateItems._countConcurrentFileDownloadRequests < ArcStateItems._maxNumberOfFilesToDownloadConcurrently)
                            if (ArcStateItems.AutoEventMaxMultiFileDownloadExceeded != null) ArcStateItems.AutoEventMaxMultiFileDownloadExceeded.Set();

                        // this event when triggered indicates that a progress bar for index/audio file downloads can be left alone
                        if ((ArcStateItems._countPhysicalFilesExpectedToDownLoad < 1) || (ArcStateItems._totalNumberOfAudioFilesToDownload < 1))
                            if (ArcStateItems.AutoEventAllAudioFilesDownloaded != null) ArcStateItems.AutoEventAllAudioFilesDownloaded.Set();

                        if ((ArcStateItems._countPhysicalFilesExpectedToDownLoad < 1) || (ArcStateItems._totalNumberOfScreenRecordingVideoFilesToDownload < 1))
                            if (ArcStateItems.AutoEventAllScreenRecordingFilesDownloaded != null) ArcStateItems.AutoEventAllScreenRecordingFilesDownloaded.Set();

                        if ((ArcStateItems._countPhysicalFilesExpectedToDownLoad < 1) || (ArcStateItems._countMessagesExpectedToDownLoad < 1))
                            if (ArcStateItems.AutoEventAllMessageAttachmentFilesDownloaded != null) ArcStateItems.AutoEventAllMessageAttachmentFilesDownloaded.Set();

                        if ((ArcStateItems._countPhysicalFilesExpectedToDownLoad < 1) || (ArcStateItems._totalNumberOfVideoCallZipFilesToDownload < 1))
                            if (ArcStateItems.AutoEventAllVideoCallZipFilesDownloaded != null) ArcStateItems.AutoEventAllVideoCallZipFilesDownloaded.Set();

                        // this event when triggered remove events and zero counters...
                        lock (ArcStateItems._modifyArchiveWebClientDictionaryLock)
                        {
                            // The final event needs both conditions: nothing is still expected and
                            // no client remains registered. The dictionary lock is taken so that
                            // the count matches what the add and remove paths see.
                            if ((ArcStateItems._countPhysicalFilesExpectedToDownLoad < 1) && (_archiveWebClientsDictionary.Count < 1))
                                if (ArcStateItems.AutoEventMultiFileDownload != null) ArcStateItems.AutoEventMultiFileDownload.Set();
                        }
                    }
                }
            }
            finally
            {
                var elapsed = sw.Elapsed;
                Log.LogWrite(string.Format("Exit {1}()... {0}",
                                           String.Format("{0:00}:{1:00}:{2:00}.{3:0000}",
                                                         elapsed.Hours, elapsed.Minutes, elapsed.Seconds, (elapsed.Milliseconds/10)),
                                           MethodInfo.GetCurrentMethod().Name));
            }
        }

        /// <summary>
        /// Builds a multi-line summary of the completion arguments for logging and returns an empty
        /// string for null arguments. The path comes from the DownLoadFileObject user state when
        /// there is one.
        /// </summary>
        private static string GetArgState(AsyncCompletedEventArgs e)
        {
            var argState = string.Empty;
            if (e == null)
                return argState;
            var downLoadPath = string.Empty;
            var dObj = e.UserState as DownLoadFileObject;
            if (dObj != null)
            {
                downLoadPath = dObj._downLoadPath;
            }
            // When there is an error, the user's pending cancellation takes precedence over the
            // exception details. This keeps cancelled downloads from logging the full exception
            // text.
            var errorState = e.Error == null
                                 ? "No download error found"
                                 : ArcStateItems._cancellationPendingWebService
                                       ? "Download cancelled by user..."
                                       : CreateExceptionDetailMessage(e.Error);
            var cancelledState = e.Cancelled
                                     ? "Download Cancelled - " + errorState
                                     : "Download was not cancelled";
            // The placeholders are filled out of order, so the path, argument 2, comes first in
            // the text, followed by the error and cancel states.
            argState = string.Format("Results for AsyncCompleteEvent Raised:\r\n\t\t\tDownloadPath is {2};\r\n\t\t\tErrors? {0};\r\n\t\t\tCancelled? {1};",
                               errorState,
                               cancelledState,
                               downLoadPath);
            return argState;
        }

        /// <summary>
        /// Logs progress only at two points, zero bytes received and the near-complete report. It
        /// changes no counters, because those are handled by the completion event.
        /// </summary>
        private static void WcDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                if (e == null)
                    return;
                // A progress report with zero bytes received is only noted. The file was counted
                // when its download started, and its completion event counts it down once.
                if (e.BytesReceived == 0)
                {
                    // The lock is on the event arguments object itself, so it only serialises work
                    // on that one instance.
                    lock (e)
                    {
                        if (e.UserState == null)
                            return;

                        var dObj = e.UserState as DownLoadFileObject;
                        if (dObj == null)
                            return;

                        var downLoadPath = dObj._downLoadPath;
                        // no bytes received - file not there - file(s) bogus
                        var msg = string.Format("{0}: no bytes received!", downLoadPath.Substring(downLoadPath.LastIndexOf(@"\", StringComparison.Ordinal) + 1));
                        UpdateEventViewer(msg, EventLogEntryType.Warning);
                    }
                }
                else if (e.TotalBytesToReceive > 0 && e.ProgressPercentage > 99)
                {
                    lock (e)
                    {
                        if (e.UserState == null)
                            return;

                        var dObj = e.UserState as DownLoadFileObject;
                        if (dObj == null)
                            return;

                        var downLoadPath = dObj._downLoadPath;
                        var msg = string.Format("\r\n\t\t\tDownload Progress Update:\r\n\t\t\tFile {0} downloaded -\r\n\t\t\t{1} Bytes expected -\r\n\t\t\t{2} Bytes received -\r\n\t\t\t({3}%)",
                                                downLoadPath.Substring(downLoadPath.LastIndexOf(@"\", StringComparison.Ordinal) + 1),
                                                e.BytesReceived.ToString("#,#"),
                                                e.TotalBytesToReceive.ToString("#,#"),
                                                e.ProgressPercentage);
                        Log.LogWrite(msg);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stores the results of a successful download and reports progress to the background
        /// worker. isMP3 makes the results be stored whatever the path. Otherwise paths ending in
        /// .SRF or .SRF.ZIP, and null paths, are skipped.
        /// </summary>
        private static void StoreDownLoadResults(DownLoadFileObject dObj, bool isMP3)
        {
            var sw = new Stopwatch();
            sw.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodInfo.GetCurrentMethod().Name));
            try
            {
                // preMsg is reassigned when the worker is idle, so the finally block logs which of
                // the two branches ran.
                var preMsg = "StoreDownLoadResults(): bgworker web service active...";
                if (dObj != null)
                {
                    Log.LogWrite(string.Format("Begin storing download results for file: {0}", dObj._objPI.FileName));
                    try
                    {
                        if (isMP3)
                        {
                            dObj.StoreFileDownLoadResults(dObj);
                        }
                        else if (dObj._downLoadPath != null && (dObj._downLoadPath.ToUpper().EndsWith(".SRF") == false && dObj._downLoadPath.ToUpper().EndsWith(".SRF.ZIP") == false))
                        {
                            dObj.StoreFileDownLoadResults(dObj);
                        }
                        // BackgroundWorker.ReportProgress throws InvalidOperationException unless
                        // the worker was set to report progress. The catch below turns that, like
                        // any failure here, into a warning.
                        if (dObj._bgWorkerWebServiceMP3.IsBusy)
                        {
                            // The running total recorded when the file started is passed as the
                            // progress number. A fresh ObjProgressInfo copy is sent, so the
                            // receiver does not share the object held by dObj.
                            dObj._bgWorkerWebServiceMP3.ReportProgress(dObj._totalWeDownloadedSuccessfully,
                                                                       new ObjProgressInfo
                                                                           {
                                                                               Completed = dObj._objPI.Completed,
                                                                               FileName = dObj._objPI.FileName,
                                                                               FileSize = dObj._objPI.FileSize,
                                                                               FilesRemaining = dObj._objPI.FilesRemaining,
                                                                               RecCount = dObj._objPI.RecCount,
                                                                               Startup = dObj._objPI.Startup
                                                                           });
                        }
                        else
                        {
                            preMsg = "StoreDownLoadResults(): bgworker web service inactive...";
                            // When the worker is no longer running, the recording link is taken
                            // out of _recordingFileLinks instead of reporting progress.
                            if (_recordingFileLinks.Contains(dObj._rc.RecordingFileLink))
                                _recordingFileLinks.Remove(dObj._rc.RecordingFileLink);
                        }
                        Log.LogWrite(string.Format("Completed storing download results for file: {0}", dObj._objPI.FileName));
                    }
                    catch (Exception ex)
                    {
                        // Only the message and the failing method go into the warning. The
                        // exception is not rethrown, so the completion handler goes on to its
                        // counter updates.
                        ArcStateItems._msgs = string.Format("Issue discovered during download file completion event.\r\nNotice: {0}\r\nTarget: {1}", ex.Message, ex.TargetSite);
                        UpdateEventViewer(ArcStateItems._msgs, EventLogEntryType.Warning);
                    }
                    finally
                    {
                        Log.LogWrite(preMsg);
                    }
                }
                else
                {
                    Log.LogWrite("DownLoadFileObject is null - no work done...");
                }
            }
            finally
            {
                var elapsed = sw.Elapsed;
                Log.LogWrite(string.Format("Exit {1}()... {0}",
                                           String.Format("{0:00}:{1:00}:{2:00}.{3:0000}",
                                                         elapsed.Hours, elapsed.Minutes, elapsed.Seconds, (elapsed.Milliseconds/10)),
                                           MethodInfo.GetCurrentMethod().Name));
            }
        }

        /// <summary>
        /// Returns true only when the user state is a DownLoadFileObject with no _ma value and an
        /// upper-cased extension found in _audioExtensionList. Path.GetExtension keeps the dot, so
        /// "call.mp3" is looked up as ".MP3".
        /// </summary>
        private static bool VerifySenderIsMP3(AsyncCompletedEventArgs e)
        {
            var result = false;
            try
            {
                var dObj = e.UserState as DownLoadFileObject;
                if (dObj != null && dObj._ma == null)
                {
                    result = _audioExtensionList.Contains(Path.GetExtension(dObj._downLoadPath).ToUpper());
                }
                Log.LogWrite(result ? "Sender is an audio file..." : "Sender is ***NOT*** an audio file...");
            }
            catch (Exception ex)
            {
                ArcStateItems._msgs = ErrorMessageString(ex);
                Log.LogWrite(ArcStateItems._msgs);
            }
            return result;
        }

        /// <summary>
        /// Adds a transport error message to ArcStateItems._transportErrors only if an identical
        /// string is not already there, so each distinct error is logged and kept once.
        /// </summary>
        private static void SaveTransportErrors(string transportError)
        {
            if (!ArcStateItems._transportErrors.Contains(transportError))
            {
                Log.LogWrite("SaveTransportErrors: transport error - " + transportError);
                ArcStateItems._transportErrors.Add(transportError);
            }
        }

        /// <summary>
        /// Removes the stored results for a failed download through the object's own
        /// RemoveFileDownLoadResults. Unlike the store path it does not branch on the file type.
        /// </summary>
        private static void RemoveFromDownLoadResults(DownLoadFileObject dObj, bool isMP3)
        {
            var sw = new Stopwatch();
            sw.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodInfo.GetCurrentMethod().Name));
            try
            {
                if (dObj != null)
                {
                    Log.LogWrite(string.Format("Begin removing download results for file: {0}", dObj._objPI.FileName));
                    try
                    {
                        // A failure here is downgraded to a warning, so the completion handler
                        // still adds the path to _dropOuts and lowers the counters.
                        dObj.RemoveFileDownLoadResults(dObj);
                        Log.LogWrite(string.Format("Completed removing download results for file: {0}", dObj._objPI.FileName));
                    }
                    catch (Exception ex)
                    {
                        ArcStateItems._msgs = string.Format("Issue discovered during download file completion event.\r\nNotice: {0}\r\nTarget: {1}", ex.Message, ex.TargetSite);
                        UpdateEventViewer(ArcStateItems._msgs, EventLogEntryType.Warning);
                    }
                    finally
                    {
                        Log.LogWrite("RemoveFromDownLoadResults(): bgworker web service active...");
                    }
                }
                else
                {
                    Log.LogWrite("DownLoadFileObject is null - no work done...");
                }
            }
            finally
            {
                // Logs the exit time in the same zero-padded form as the other methods, even when
                // dObj was null.
                var elapsed = sw.Elapsed;
                Log.LogWrite(string.Format("Exit {1}()... {0}",
                                           String.Format("{0:00}:{1:00}:{2:00}.{3:0000}",
                                                         elapsed.Hours, elapsed.Minutes, elapsed.Seconds, (elapsed.Milliseconds/10)),
                                           MethodInfo.GetCurrentMethod().Name));
            }
        }
    }
}
