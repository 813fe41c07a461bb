/*
 * Turns archive search results into individual file downloads: call audio, screen recording
 * videos, message attachments and video call zip files. The processor loops walk copies of their
 * input lists and stop early when a web service cancellation is pending. They also block on a
 * shared event while the concurrent request count is at its configured maximum. Each per-file
 * method builds a local path under ArcStateItems._isoDirectoryLayout and a download URL, packs
 * them with progress data into a DownLoadFileObject, and hands it to AsyncFileDownLoader. Under
 * ArcStateItems._downloadPadLock it then either raises the concurrent count and the caller's
 * running total, or lowers the expected file count and logs the record as not found.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Threading;
using PelroNo.ArchiveWebRefClassic;

namespace PelroNo
{
    public partial class SRIPArchiveClientForm : Form
    {
        /// <summary>
        /// Starts one audio download for a recorded call. The ref total is the caller's running
        /// count: it is read to build progress data, and it is incremented only when
        /// AsyncFileDownLoader reports that the download started.
        /// </summary>
        private void DownloadMP3File(
            int totalRecordsMatchingSearchCriteria,
            ref int totalWeDownloadedSuccessfully,
            FileImageInfo objFileImageInfo,
            RecordedCalls rc,
            ScreenRecordingForArchival localSRFA,
            VideoCallZipFile localVCZF,
            BackgroundWorker localBackgroundWorker)
        {
            // The elapsed time is written in the finally block on every exit path, including the
            // early return for a missing link.
            Stopwatch sw = new Stopwatch();
            sw.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

            try
            {
                // The local target is the layout directory string joined to the file name
                // GetRecordingFileName takes from RecordingFileLocation; no separator is inserted
                // between them here.
                string zipDownLoadPath = ArcStateItems._isoDirectoryLayout + GetRecordingFileName(rc.RecordingFileLocation);
                Log.LogWrite("DownloadMP3File() processing: " + zipDownLoadPath);

                // The Contains check keeps each link in _recordingFileLinks only once when the
                // same link comes through again.
                if (!_recordingFileLinks.Contains(rc.RecordingFileLink))
                {
                    _recordingFileLinks.Add(rc.RecordingFileLink);
                }

                Log.LogWrite("ArchiveExternalLink before: " + rc.ArchiveExternalLink);
                // Rewrites the portal link into the recorder's download form and turns the
                // TildeCode placeholder back into '~'. For example,
                // 'userportal/Get?rcd=5TildeCode1' becomes 'CallRecorder/Get?eid=5~1'.
                string downLoadURL = rc.ArchiveExternalLink.Replace("userportal", "CallRecorder").Replace("rcd=", "eid=").Replace("TildeCode", "~");
                Log.LogWrite("ArchiveExternalLink after: " + downLoadURL);

                // Without a RecordingFileLink no download is attempted. The message is kept in
                // ArcStateItems._msgs, and the completion handler is raised with null event args
                // in place of a download.
                if (string.IsNullOrEmpty(rc.RecordingFileLink))
                {
                    lock (ArcStateItems._downloadPadLock)
                    {
                        ArcStateItems._msgs = string.Format("RecordingFileLink property not found for \"{0}\"; this issue suggests that there is a version mismatch between the web service request and the SmartRecord endpoint...", zipDownLoadPath);
                        Log.LogWrite(ArcStateItems._msgs);
                        WcDownloadFileCompleted(new ArchiveWebClient(), null);
                    }
                    return;
                }

                // Progress values use the total before this file is counted. With 10 matching
                // records and 3 already started, FilesRemaining is 7 and Completed is false; with
                // 10 and 10, they are 0 and true.
                ObjProgressInfo objPI = new ObjProgressInfo
                {
                    FileName = zipDownLoadPath,
                    RecCount = totalRecordsMatchingSearchCriteria,
                    FilesRemaining = totalRecordsMatchingSearchCriteria - totalWeDownloadedSuccessfully,
                    Startup = ArcStateItems._showStartUpMsg,
                    Completed = (totalRecordsMatchingSearchCriteria - totalWeDownloadedSuccessfully).Equals(0)
                };

                // Carries everything the asynchronous download needs. The running total is an int,
                // so this holds a copy of its value at this moment, and later increments to the
                // ref parameter do not change it.
                var downLoadFileObject = new DownLoadFileObject
                {
                    _rc = rc,
                    _downLoadPath = zipDownLoadPath,
                    _recordingLinkURL = downLoadURL,
                    _objPI = objPI,
                    _totalWeDownloadedSuccessfully = totalWeDownloadedSuccessfully,
                    _bgWorkerWebServiceMP3 = localBackgroundWorker,
                    _objFileImageInfo = objFileImageInfo,
                    _srfa = localSRFA,
                    _vczf = localVCZF
                };

                // The audio and attachment paths pass 120000 to AsyncFileDownLoader; the screen
                // recording path passes 300000.
                bool successfullyStartedFileDownload = AsyncFileDownLoader(downLoadFileObject, 120000);
                lock (ArcStateItems._downloadPadLock)
                {
                    // Success counts this request against the limit the processor loops compare
                    // with _maxNumberOfFilesToDownloadConcurrently, and advances the caller's
                    // total through the ref parameter.
                    if (successfullyStartedFileDownload)
                    {
                        Interlocked.Increment(ref ArcStateItems._countConcurrentFileDownloadRequests);
                        Interlocked.Increment(ref totalWeDownloadedSuccessfully);
                    }
                    else
                    {
                        // A download that did not start is taken off the expected file count and
                        // written to the event log with its link, or 'No URI provided' when the
                        // link is empty.
                        Interlocked.Decrement(ref ArcStateItems._countPhysicalFilesExpectedToDownLoad);
                        UpdateEventViewer(string.Format("Record not found: {0} URI: {1}", zipDownLoadPath, string.IsNullOrEmpty(downLoadFileObject._rc.RecordingFileLink) ? "No URI provided" : downLoadFileObject._rc.RecordingFileLink), EventLogEntryType.Error);
                        Log.LogWrite("New physicalFilesToDownLoadCount count: " + ArcStateItems._countPhysicalFilesExpectedToDownLoad);
                    }
                }
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(sw)));
            }
        }

        /// <summary>
        /// Walks the screen recordings and starts a video download for each, returning the updated
        /// running total. The total arrives by value and is passed by ref to
        /// DownloadScreenRecordingVideoFile. Increments therefore build up in this local copy and
        /// reach the caller only through the return value; a cancellation returns 0 instead.
        /// </summary>
        private int ScreenRecordingVideoDownLoadProcessor(
            int totalRecordsMatchingSearchCriteria,
            int totalVideosWeDownloadedSuccessfully,
            FileImageInfo objFileImageInfo,
            List<ScreenRecordingForArchival> refListSRFA,
            List<RecordedCalls> refListCallsWithVideos,
            BackgroundWorker localBackgroundWorker)
        {

            Stopwatch sw = new Stopwatch();
            sw.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

            try
            {
                // Works on copies of both lists, so the loop and the Find lookups see a fixed
                // snapshot even if the source lists change while downloads run.
                var tempSRFAList = new List<ScreenRecordingForArchival>(refListSRFA);
                var tempListCallsWithVideos = new List<RecordedCalls>(refListCallsWithVideos);

                foreach (ScreenRecordingForArchival srfa in tempSRFAList)
                {
                    // A null entry still raises a completion with null args before the loop moves
                    // to the next recording.
                    if (srfa == null)
                    {
                        Log.LogWrite("SRFA object is null - fire null download event...");
                        WcDownloadFileCompleted(new ArchiveWebClient(), null);
                        continue;
                    }

                    // Checked once per recording. On cancellation the method returns 0, and it
                    // first raises a single null completion only when nothing has been started yet
                    // (running total below 1).
                    if (ArcStateItems._cancellationPendingWebService)
                    {
                        if (1 > totalVideosWeDownloadedSuccessfully)
                        {
                            WcDownloadFileCompleted(new ArchiveWebClient(), null);
                        }
                        return 0;
                    }

                    // When the concurrent request count has reached the maximum, the loop waits up
                    // to two minutes for the shared event. Whether the event is signalled or the
                    // wait times out, the loop goes on to start this download; a timeout is only
                    // logged.
                    if (ArcStateItems._countConcurrentFileDownloadRequests >= ArcStateItems._maxNumberOfFilesToDownloadConcurrently)
                    {
                        Log.LogWrite("1.*********** ScreenRecordingVideoDownLoadProcessor(): _autoEventMaxMultiFileDownloadExceeded.WaitOne - hold for max of 2 minutes ***********");

                        bool timedOut = !ArcStateItems.AutoEventMaxMultiFileDownloadExceeded.WaitOne(2.Minutes());
                        if (timedOut)
                        {
                            Log.LogWrite("1a.*********** ScreenRecordingVideoDownLoadProcessor(): _autoEventMaxMultiFileDownloadExceeded.WaitOne - download time exceeded, log as dropout and continue... ***********");
                        }

                        Log.LogWrite("2.*********** ScreenRecordingVideoDownLoadProcessor(): _autoEventMaxMultiFileDownloadExceeded.WaitOne - released ***********");
                    }

                    // Pairs the recording with its call by CallId. List.Find yields null when no
                    // call matches, and that null is passed on as the owning call.
                    RecordedCalls callRecordVideoBelongsTo = tempListCallsWithVideos.Find(i => i.CallID.Equals(srfa.CallId));
                    DownloadScreenRecordingVideoFile(totalRecordsMatchingSearchCriteria, ref totalVideosWeDownloadedSuccessfully, objFileImageInfo, srfa, callRecordVideoBelongsTo, localBackgroundWorker);

                    Log.LogWrite("$$$$$$$$$ Running download total: " + totalVideosWeDownloadedSuccessfully);
                }

                return totalVideosWeDownloadedSuccessfully;
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(sw)));
            }
        }

        /// <summary>
        /// Starts the download of one screen recording video, or hands an existing file straight to
        /// the completion handler. When _doNotDownloadScreenRecordingFiles is set, it returns
        /// before any logging or counting, so the running total is left unchanged.
        /// </summary>
        private void DownloadScreenRecordingVideoFile(
            int totalRecordsMatchingSearchCriteria,
            ref int totalWeDownloadedSuccessfully,
            FileImageInfo objFileImageInfo,
            ScreenRecordingForArchival localSRFA,
            RecordedCalls callRecordVideoBelongsTo,
            BackgroundWorker localBackgroundWorker)
        {
            if (ArcStateItems._doNotDownloadScreenRecordingFiles)
            {
                return;
            }

            Stopwatch sw = new Stopwatch();
            sw.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

            try
            {
                // Exceptions are written to the event viewer and not rethrown, so a failure on one
                // recording lets the calling loop carry on with the next.
                try
                {
                    Log.LogWrite("Evaluate local copy of ScreenRecordingForArchival object...");
                    // Proceeds when the recording is present and either has a file location or its
                    // RecordingGuid compares equal to the text of Guid.Empty; otherwise the else
                    // branch logs which tests failed.
                    if (localSRFA != null && (!string.IsNullOrEmpty(localSRFA.RecordingFileLocation) || localSRFA.RecordingGuid.Equals(Guid.Empty.ToString())))
                    {
                        Log.LogWrite("SrceenRecording object is ok - continue processing...");
                        Log.LogWrite("ScreenRecordingVideoLink before: " + localSRFA.ScreenRecordingVideoLink);
                        // Uses the same portal-to-recorder rewrite as the audio path, but the SRF
                        // query key becomes SCR. For example, 'userportal/V?sid=1&SRF=2' becomes
                        // 'CallRecorder/V?sid=1&SCR=2'.
                        string downLoadURL = localSRFA.ScreenRecordingVideoLink.Replace("userportal", "CallRecorder").Replace("&SRF=", "&SCR=");
                        // In zip mode the sid key becomes sidz and the trimmed txtUserName text is
                        // appended, giving 'CallRecorder/V?sidz=1&SCR=2&u=name' for the example
                        // above.
                        if (ArcStateItems._screenRecordingDownloadZip)
                        {
                            downLoadURL = downLoadURL.Replace("?sid=", "?sidz=") + "&u=" + txtUserName.Text.Trim();
                        }
                        string recordingFileName = GetRecordingFileName(localSRFA.RecordingFileLocation);
                        string zipDownLoadPath = ArcStateItems._isoDirectoryLayout + recordingFileName;

                        Log.LogWrite("DownloadScreenRecordingVideoFile() processing zipDownLoadPath: " + zipDownLoadPath);
                        Log.LogWrite("DownloadScreenRecordingVideoFile() processing videoLinkURL: " + downLoadURL);
                        Log.LogWrite("DownloadScreenRecordingVideoFile() processing MovieFileLocation: " + localSRFA.MovieFileLocation);

                        // Built the same way as in DownloadMP3File, from the running total before
                        // this file is counted.
                        ObjProgressInfo objPI = new ObjProgressInfo
                        {
                            FileName = zipDownLoadPath,
                            RecCount = totalRecordsMatchingSearchCriteria,
                            FilesRemaining = totalRecordsMatchingSearchCriteria - totalWeDownloadedSuccessfully,
                            Startup = ArcStateItems._showStartUpMsg,
                            Completed = (totalRecordsMatchingSearchCriteria - totalWeDownloadedSuccessfully).Equals(0)
                        };

                        // _vczf and _ma are null here. _rc is the owning call found by the
                        // processor, which may itself be null.
                        var downLoadFileObject = new DownLoadFileObject
                        {
                            _rc = callRecordVideoBelongsTo,
                            _downLoadPath = zipDownLoadPath,
                            _recordingLinkURL = downLoadURL,
                            _objPI = objPI,
                            _totalWeDownloadedSuccessfully = totalWeDownloadedSuccessfully,
                            _bgWorkerWebServiceMP3 = localBackgroundWorker,
                            _objFileImageInfo = objFileImageInfo,
                            _srfa = localSRFA,
                            _vczf = null,
                            _ma = null
                        };

                        // Starts as true so that the existing-file branch is counted the same way
                        // as a started download.
                        bool successfullyStartedFileDownload = true;
                        // Only a target file that is not yet on disk is fetched, with the larger
                        // 300000 value passed to AsyncFileDownLoader.
                        if (!File.Exists(zipDownLoadPath))
                        {
                            string msg = string.Format("Attempting to download: {0}", recordingFileName);
                            Log.LogWrite(msg);
                            successfullyStartedFileDownload = AsyncFileDownLoader(downLoadFileObject, 300000);
                            msg = string.Format("{0} {1}", successfullyStartedFileDownload ? "Download event started for " : "Did not start download event for ", recordingFileName);
                            Log.LogWrite(msg);
                        }
                        else
                        {
                            string msg = string.Format("Download event for {0} has already started...", recordingFileName);
                            Log.LogWrite(msg);
                            // A file already at the target path skips the network. The completion
                            // handler is raised directly with no error, not cancelled, and this
                            // request object as the user state.
                            WcDownloadFileCompleted(new ArchiveWebClient(), new AsyncCompletedEventArgs(null, false, downLoadFileObject));
                        }

                        // Counter updates follow the audio path. Success adds to the concurrent
                        // count and the running total; failure lowers the expected file count and
                        // logs the path.
                        lock (ArcStateItems._downloadPadLock)
                        {
                            if (successfullyStartedFileDownload)
                            {
                                Interlocked.Increment(ref ArcStateItems._countConcurrentFileDownloadRequests);
                                Interlocked.Increment(ref totalWeDownloadedSuccessfully);
                            }
                            else
                            {
                                Interlocked.Decrement(ref ArcStateItems._countPhysicalFilesExpectedToDownLoad);
                                UpdateEventViewer("Record not found: " + zipDownLoadPath, EventLogEntryType.Error);
                                Log.LogWrite("New physicalFilesToDownLoadCount count: " + ArcStateItems._countPhysicalFilesExpectedToDownLoad);
                            }
                        }
                    }
                    else
                    {
                        // Each of these diagnostic lines reports one of the conditions tested
                        // above, and all three report true for a null recording.
                        Log.LogWrite("DownloadScreenRecordingVideoFile() didn't have a reason to process!");
                        Log.LogWrite(string.Format("Was null == localSRFA: {0}", localSRFA == null ? "true" : "false"));
                        Log.LogWrite(string.Format("Was string.IsNullOrEmpty(localSRFA.RecordingFileLocation): {0}", localSRFA == null || string.IsNullOrEmpty(localSRFA.RecordingFileLocation) ? "true" : "false"));
                        Log.LogWrite(string.Format("Was localSRFA.RecordingGuid.Equals(Guid.Empty): {0}", localSRFA == null || localSRFA.RecordingGuid.Equals(Guid.Empty) ? "true" : "false"));
                    }
                }
                catch (Exception ex)
                {
                    // The formatted error is kept in the shared _msgs field as well as being
                    // written to the event viewer.
                    ArcStateItems._msgs = ErrorMessageString(ex);
                    UpdateEventViewer(ArcStateItems._msgs, EventLogEntryType.Error);
                }
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(sw)));
            }
        }

        /// <summary>
        /// Matches each message's attachment links to the attachment records and starts one
        /// download per attachment. The dictionary maps a message id to its link strings. For every
        /// attachment whose MessageId equals that key, the first link whose tail holds the
        /// attachment's encrypted id becomes its MessageAttachmentPath. Returns the running total,
        /// or 0 on cancellation.
        /// </summary>
        private int MessageAttachmentsDownLoadProcessor(
            int totalRecordsMatchingSearchCriteria,
            int tempTotalWeDownloadedSuccessfully,
            FileImageInfo objFileImageInfo,
            BackgroundWorker localBackgroundWorker,
            MessageAttachment[] messageAttachmentArray,
            Dictionary<long, List<string>> messageAttachmentDictionary)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

            // Local running total, passed by ref to DownloadMessageAttachmentFile and returned at
            // the end.
            int totalWeDownloadedSuccessfully = tempTotalWeDownloadedSuccessfully;
            // Counts the attachments that were given a path; it is logged in the finally block on
            // every exit.
            int countAssigned = 0;

            try
            {
                foreach (KeyValuePair<long, List<string>> kvp in messageAttachmentDictionary)
                {
                    if (kvp.Equals(null))
                        continue;

                    // The pair is copied into a local so the query below captures this iteration's
                    // key and links.
                    var messageAttachmentClosure = kvp;

                    // Every attachment in the array is compared with the message id, so each
                    // dictionary entry costs one full pass over the array.
                    foreach (MessageAttachment ma in from maa in messageAttachmentArray
                        where maa.MessageId.Equals(messageAttachmentClosure.Key)
                        select maa)
                    {
                        if (ma.Equals(null))
                            continue;

                        // Iterates a copy of the link list and tests the text after the last '='.
                        // For example, 'a?b=1&id=XY9' gives 'XY9'; a link with no '=' gives
                        // LastIndexOf -1, so the whole link is tested.
                        foreach (string path in messageAttachmentClosure.Value.ToList())
                        {
                            var attachmentIdPart = path.Substring(path.LastIndexOf('=') + 1);

                            // Uses Contains rather than equality, so the tail only has to include
                            // the encrypted id; the first matching link wins.
                            if (attachmentIdPart.Contains(ma.EncryptedMessageAttachmentID))
                            {
                                // Stores the link trimmed, without quotes, and with '~' replaced
                                // by TildeCode. DownloadMessageAttachmentFile turns TildeCode back
                                // into '~' when it builds the URL.
                                ma.MessageAttachmentPath = path.Trim().Replace("\"", string.Empty).Replace("~", "TildeCode");
                                Interlocked.Increment(ref countAssigned);
                                break;
                            }
                        }

                        // Cancellation is checked per attachment, after path assignment, with the
                        // same return-0 rule as the other processors.
                        if (ArcStateItems._cancellationPendingWebService)
                        {
                            if (1 > totalWeDownloadedSuccessfully)
                            {
                                WcDownloadFileCompleted(new ArchiveWebClient(), null);
                            }
                            return 0;
                        }

                        // Uses the same throttle as the video loop but with a 90 second wait. The
                        // download below starts whether or not the event was signalled.
                        if (ArcStateItems._countConcurrentFileDownloadRequests >= ArcStateItems._maxNumberOfFilesToDownloadConcurrently)
                        {
                            Log.LogWrite("1.*********** MessageAttachmentsDownLoadProcessor(): _autoEventMaxMultiFileDownloadExceeded.WaitOne - hold for max of 1.5 minutes  ***********");

                            bool timedOut = !ArcStateItems.AutoEventMaxMultiFileDownloadExceeded.WaitOne(90.Seconds());
                            if (timedOut)
                            {
                                Log.LogWrite("1a.*********** MP3DownLoadProcessor(): _autoEventMaxMultiFileDownloadExceeded.WaitOne - download time exceeded, end session... ***********");
                            }

                            Log.LogWrite("2.*********** MessageAttachmentsDownLoadProcessor(): _autoEventMaxMultiFileDownloadExceeded.WaitOne - released ***********");
                        }

                        // Also called when no link matched. If the path is then still empty,
                        // DownloadMessageAttachmentFile removes the attachment from the expected
                        // count.
                        DownloadMessageAttachmentFile(totalRecordsMatchingSearchCriteria, ref totalWeDownloadedSuccessfully,
                            objFileImageInfo, localBackgroundWorker, ma);

                        Log.LogWrite("$$$$$$$$$ Running download total: " + totalWeDownloadedSuccessfully);
                    }
                }

                return totalWeDownloadedSuccessfully;
            }
            finally
            {
                Log.LogWrite(string.Format("Count of Attachments Assigned: {0}", countAssigned));
                Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(sw)));
            }
        }

        /// <summary>
        /// Starts one attachment download. Three guards run first: a null attachment, a missing
        /// file location or an empty path each lower the expected file count by one, log to the
        /// event viewer and return without touching the running total.
        /// </summary>
        private void DownloadMessageAttachmentFile(int totalRecordsMatchingSearchCriteria,
            ref int totalWeDownloadedSuccessfully,
            FileImageInfo objFileImageInfo,
            BackgroundWorker localBackgroundWorker,
            MessageAttachment messageAttachment)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

            try
            {
                if (messageAttachment == null)
                {
                    Interlocked.Decrement(ref ArcStateItems._countPhysicalFilesExpectedToDownLoad);
                    UpdateEventViewer("Error: messageAttachment == null", EventLogEntryType.Error);
                    Log.LogWrite("New physicalFilesToDownLoadCount count: " + ArcStateItems._countPhysicalFilesExpectedToDownLoad);
                    return;
                }

                if (messageAttachment.HasMessageAttachmentFileLocation == false || string.IsNullOrEmpty(messageAttachment.MessageAttachmentFileLocation))
                {
                    Interlocked.Decrement(ref ArcStateItems._countPhysicalFilesExpectedToDownLoad);
                    UpdateEventViewer(string.Format("Error: string.IsNullOrEmpty(messageAttachment.MessageAttachmentFileLocation) ==> File: '{0}'", messageAttachment.OriginalFilename), EventLogEntryType.Error);
                    Log.LogWrite("New physicalFilesToDownLoadCount count: " + ArcStateItems._countPhysicalFilesExpectedToDownLoad);
                    return;
                }

                if (string.IsNullOrEmpty(messageAttachment.MessageAttachmentPath))
                {
                    Interlocked.Decrement(ref ArcStateItems._countPhysicalFilesExpectedToDownLoad);
                    UpdateEventViewer(string.Format("Error: string.IsNullOrEmpty(messageAttachment.MessageAttachmentPath) ==> File: '{0}'", messageAttachment.OriginalFilename), EventLogEntryType.Error);
                    Log.LogWrite("New physicalFilesToDownLoadCount count: " + ArcStateItems._countPhysicalFilesExpectedToDownLoad);
                    return;
                }

                // The local file name comes from the attachment's file location, while the URL
                // comes from the path assigned by the processor.
                string zipDownLoadPath = ArcStateItems._isoDirectoryLayout + GetRecordingFileName(messageAttachment.MessageAttachmentFileLocation);
                Log.LogWrite("DownloadMessageAttachmentFile() processing: " + zipDownLoadPath);
                Log.LogWrite("1) MessageAttachmentFileLocation: " + messageAttachment.MessageAttachmentFileLocation);
                Log.LogWrite("2) MessageAttachmentPathLocation: " + messageAttachment.MessageAttachmentPath);
                string downLoadURL = messageAttachment.MessageAttachmentPath.Replace("TildeCode", "~");
                Log.LogWrite("3) MessageAttachmentPath (fixed): " + downLoadURL);

                // The restored URL is added to _recordingFileLinks once, in the same list as the
                // call recording links.
                if (!_recordingFileLinks.Contains(downLoadURL))
                {
                    _recordingFileLinks.Add(downLoadURL);
                }

                ObjProgressInfo objPI = new ObjProgressInfo
                {
                    FileName = zipDownLoadPath,
                    RecCount = totalRecordsMatchingSearchCriteria,
                    FilesRemaining = totalRecordsMatchingSearchCriteria - totalWeDownloadedSuccessfully,
                    Startup = ArcStateItems._showStartUpMsg,
                    Completed = (totalRecordsMatchingSearchCriteria - totalWeDownloadedSuccessfully).Equals(0)
                };

                // _ma carries the attachment; the call, screen recording and zip fields stay null.
                var downLoadFileObject = new DownLoadFileObject
                {
                    _rc = null,
                    _ma = messageAttachment,
                    _downLoadPath = zipDownLoadPath,
                    _recordingLinkURL = downLoadURL,
                    _objPI = objPI,
                    _totalWeDownloadedSuccessfully = totalWeDownloadedSuccessfully,
                    _bgWorkerWebServiceMP3 = localBackgroundWorker,
                    _objFileImageInfo = objFileImageInfo,
                    _srfa = null,
                    _vczf = null
                };

                bool successfullyStartedFileDownload = AsyncFileDownLoader(downLoadFileObject, 120000);
                // Success raises the concurrent count and the running total. Otherwise the
                // expected count falls, and the attachment path is logged, or 'No URI provided'
                // when it is empty.
                lock (ArcStateItems._downloadPadLock)
                {
                    if (successfullyStartedFileDownload)
                    {
                        Interlocked.Increment(ref ArcStateItems._countConcurrentFileDownloadRequests);
                        Interlocked.Increment(ref totalWeDownloadedSuccessfully);
                    }
                    else
                    {
                        Interlocked.Decrement(ref ArcStateItems._countPhysicalFilesExpectedToDownLoad);
                        UpdateEventViewer(string.Format("Record not found: {0} URI: {1}", zipDownLoadPath, string.IsNullOrEmpty(downLoadFileObject._ma.MessageAttachmentPath) ? "No URI provided" : downLoadFileObject._ma.MessageAttachmentPath), EventLogEntryType.Error);
                        Log.LogWrite("New physicalFilesToDownLoadCount count: " + ArcStateItems._countPhysicalFilesExpectedToDownLoad);
                    }
                }
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(sw)));
            }
        }

        /// <summary>
        /// Static loop for video call zip files. It handles snapshots, null entries, cancellation
        /// and the two-minute throttle the same way as the screen recording loop. Each zip is
        /// paired with its call by CallId and handed to DownloadVideoCallZipFile. Increments land
        /// in the local parameter copy, which is returned; cancellation returns 0.
        /// </summary>
        private static int VideoCallZipFilesDownLoadProcessor(
            int totalRecordsMatchingSearchCriteria,
            int totalVideoCallZipFilesWeDownloadedSuccessfully,
            FileImageInfo objFileImageInfo,
            List<VideoCallZipFile> refListVCZF,
            List<RecordedCalls> refListCallsWithVideoCallZipFiles,
            BackgroundWorker localBackgroundWorker)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

            try
            {
                // Snapshot copies, so changes to the source lists during the loop do not affect
                // this pass.
                var tempVCZFList = new List<VideoCallZipFile>(refListVCZF);
                var tempListCallsWithVideoCallZipFiles = new List<RecordedCalls>(refListCallsWithVideoCallZipFiles);

                foreach (VideoCallZipFile vczf in tempVCZFList)
                {
                    // A null zip entry raises a completion with null args and is skipped.
                    if (vczf == null)
                    {
                        Log.LogWrite("VCZF object is null - fire null download event...");
                        WcDownloadFileCompleted(new ArchiveWebClient(), null);
                        continue;
                    }

                    // On cancellation, a single null completion is raised only if nothing has been
                    // started yet, and 0 is returned.
                    if (ArcStateItems._cancellationPendingWebService)
                    {
                        if (1 > totalVideoCallZipFilesWeDownloadedSuccessfully)
                        {
                            WcDownloadFileCompleted(new ArchiveWebClient(), null);
                        }

                        return 0;
                    }

                    // Waits up to two minutes while the concurrent count is at the maximum; a
                    // timeout is logged and the download still goes ahead.
                    if (ArcStateItems._countConcurrentFileDownloadRequests >= ArcStateItems._maxNumberOfFilesToDownloadConcurrently)
                    {
                        Log.LogWrite("1.*********** VideoCallZipFilesDownLoadProcessor(): _autoEventMaxMultiFileDownloadExceeded.WaitOne - hold for max of 2 minutes ***********");

                        bool timedOut = !ArcStateItems.AutoEventMaxMultiFileDownloadExceeded.WaitOne(2.Minutes());
                        if (timedOut)
                        {
                            Log.LogWrite("1a.*********** VideoCallZipFilesDownLoadProcessor(): _autoEventMaxMultiFileDownloadExceeded.WaitOne - download time exceeded, log as dropout and continue... ***********");
                        }

                        Log.LogWrite("2.*********** VideoCallZipFilesDownLoadProcessor(): _autoEventMaxMultiFileDownloadExceeded.WaitOne - released ***********");
                    }

                    // List.Find returns null when no call has this CallId, and that null is passed
                    // on as the owning call.
                    RecordedCalls callRecordZipFileBelongsTo = tempListCallsWithVideoCallZipFiles.Find(i => i.CallID.Equals(vczf.CallId));
                    DownloadVideoCallZipFile(totalRecordsMatchingSearchCriteria, ref totalVideoCallZipFilesWeDownloadedSuccessfully, objFileImageInfo, vczf, callRecordZipFileBelongsTo, localBackgroundWorker);
                }

                return totalVideoCallZipFilesWeDownloadedSuccessfully;
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(sw)));
            }
        }
    }
}
