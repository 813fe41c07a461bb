using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PelroNo.ArchiveWebRefClassic;

namespace PelroNo
{
    public partial class SRIPArchiveClientForm : Form
    {
        #region Fields

        #endregion

        #region Properties
        public ArchiveWebRefClassic.Message[] WsSqlMessages { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Download each file processor.
        /// </summary>
        /// <param name="totalRecordsMatchingSearchCriteria">The total records matching search criteria.</param>
        /// <param name="totalWeDownloadedSuccessfully">The total we downloaded successfully.</param>
        /// <param name="callsArray">The recordedCalls array.</param>
        /// <param name="objFileImageInfo">The object file image info.</param>
        /// <param name="listSRFA">The object screen recording for archival info.</param>
        /// <param name="localBackgroundWorker">The local background worker</param>
        /// <param name="messagesArray">The messages array</param>
        /// <param name="messageAttachmentArray">The message attachment array</param>
        /// <param name="listVCZF">The object video call zip file info.</param>
        /// <returns>Number of successfully downloaded files.</returns>
        private int DownLoadRecordedMediaProcessor(int totalRecordsMatchingSearchCriteria, int totalWeDownloadedSuccessfully,
            RecordedCalls[] callsArray, FileImageInfo objFileImageInfo, List<ScreenRecordingForArchival> listSRFA, BackgroundWorker localBackgroundWorker,
            ArchiveWebRefClassic.Message[] messagesArray, MessageAttachment[] messageAttachmentArray, List<VideoCallZipFile> listVCZF)
        {
            var elapsedTime = new Stopwatch();
            elapsedTime.Start();

            var waitTime = new Stopwatch();

            try
            {
                Log.LogWrite($"Enter {MethodInfo.GetCurrentMethod().Name}()...");

                SetThreadPoolMinimums();

                // Initialize counter. 
                lock (ArcStateItems._downloadPadLock)
                {
                    // The concurrency limit and CPU count are saved under the same lock that later
                    // stages use to force them to 1. The finally block can then restore them even
                    // when a stage throws.
                    ArcStateItems._countConcurrentFileDownloadRequests = 0;
                    ArcStateItems._saveMaxNumberOfFilesToDownloadConcurrently = ArcStateItems._maxNumberOfFilesToDownloadConcurrently;
                    ArcStateItems._saveNumberOfCPUs = ArcStateItems._numberOfCPUs;
                }

                // List of calls with screen recording
                var listCallsWithScreenRecordings = new List<RecordedCalls>();

                // List of calls with video call zip files
                var listCallsWithVideoCallZipFiles = new List<RecordedCalls>();

                if (callsArray.Length > 0)
                {
                    // Audio download processing
                    totalWeDownloadedSuccessfully = MP3DownLoadProcessor(totalRecordsMatchingSearchCriteria,
                        callsArray, objFileImageInfo, listSRFA, listCallsWithScreenRecordings, localBackgroundWorker, listVCZF,
                        listCallsWithVideoCallZipFiles);
                }
                else
                {
                    // No call audio to trigger flag, make sure flag has been set
                    var isSet = ArcStateItems.AutoEventAllAudioFilesDownloaded.Set();
                    var msg = $"0. *#*#*#*#*# DownLoadRecordedMediaProcessor(): _autoEventAllAudioFilesDownloaded.WaitOne - no calls found? {isSet} *#*#*#*#*#";
                    Log.LogWrite(msg);
                }

                // Make sure we don't wait for download to complete for files not requested for download when user unchecked download type checkbox.
                if (ArcStateItems._doNotDownloadScreenRecordingFiles.Equals(true))
                {
                    lock (ArcStateItems._downloadPadLock)
                    {
                        ArcStateItems._totalNumberOfScreenRecordingVideoFilesToDownload = 0;
                    }
                }

                Log.LogWrite("1. *#*#*#*#*# DownLoadRecordedMediaProcessor(): AutoEventAllAudioFilesDownloaded.WaitOne - hold for max of 2 minutes *#*#*#*#*#");

                // True only if the count does not exceed the concurrent download limit.
                if (ArcStateItems._totalNumberOfAudioFilesToDownload <= ArcStateItems._maxNumberOfFilesToDownloadConcurrently)
                {
                    waitTime.Restart();
                    localBackgroundWorker.ReportProgress(0, PelroNo.Properties.Resources.SRIPArchiveClientForm_DownLoadRecordedMediaProcessor_Waiting_for_notification_that_all_audio_files_have_been_downloaded_before_proceeding_we_will_wait_for_a_max_of_2_minutes);
                }

                // AutoEventAllAudioFilesDownloaded hold for max of 2 minutes, if we have at least one audio file to download.
                if (ArcStateItems._totalNumberOfAudioFilesToDownload > 0) 
                {
                    // This wait happens only when at least one audio file was expected. With zero
                    // files the event is never waited on, although the else branch above has
                    // already set it when the calls array was empty.
                    var timedOut = !ArcStateItems.AutoEventAllAudioFilesDownloaded.WaitOne(2.Minutes());
                    Log.LogWrite(
                        $"2. *#*#*#*#*# DownLoadRecordedMediaProcessor(): AutoEventAllAudioFilesDownloaded.WaitOne - release {(timedOut ? "execeed time limit" : "succeeded")} *#*#*#*#*#");

                    // Timed-out
                    if (timedOut)
                    {
                        // On the first timeout, WcDownloadFileCompleted is called with a fresh
                        // ArchiveWebClient and null event args, outside any real download, before
                        // the second two-minute wait. The MP3 loop does the same before it throws,
                        // and so does cancellation when nothing has been downloaded yet.
                        WcDownloadFileCompleted(new ArchiveWebClient(), null);
                        Log.LogWrite("3. *#*#*#*#*# DownLoadRecordedMediaProcessor(): AutoEventAllAudioFilesDownloaded.WaitOne - hold for max of 2 minutes *#*#*#*#*#");
                        timedOut = !ArcStateItems.AutoEventAllAudioFilesDownloaded.WaitOne(2.Minutes());
                        Log.LogWrite(
                            $"4. *#*#*#*#*# DownLoadRecordedMediaProcessor(): AutoEventAllAudioFilesDownloaded.WaitOne - release {(timedOut ? "execeed time limit" : "succeeded")} *#*#*#*#*#");

                        // The session ends only if the second wait also times out and no audio
                        // download was counted. If even one file was counted, the method moves on
                        // to the screen recording stage after up to four minutes of waiting in
                        // total.
                        if (totalWeDownloadedSuccessfully < 1)
                            throw new ArcDownloadTimeoutException("ARC file download (main media) timed out; ending session.");
                    }
                }

                localBackgroundWorker.ReportProgress(0, PelroNo.Properties.Resources.SRIPArchiveClientForm_DownLoadRecordedMediaProcessor_Released_wait_for_notification_that_all_audio_files_have_been_downloaded);
                DisplayWaitForDownloadElapsedTime(waitTime, localBackgroundWorker);

                // Screen recording video download processing
                if (ArcStateItems._totalNumberOfScreenRecordingVideoFilesToDownload > 0)
                {
                    Log.LogWrite("Before _maxNumberOfFilesToDownloadConcurrently: " + ArcStateItems._maxNumberOfFilesToDownloadConcurrently);
                    Log.LogWrite("Before _numberOfCPUs: " + ArcStateItems._numberOfCPUs);

                    // Make sure that we download the video files one at a time so we do not unnecessarily max out our SendGrid email account.
                    lock (ArcStateItems._downloadPadLock)
                    {
                        // Screen recordings are fetched one at a time. Both the concurrency limit
                        // and the CPU count are forced to 1, and the finally block restores them.
                        ArcStateItems._maxNumberOfFilesToDownloadConcurrently = 1;
                        ArcStateItems._numberOfCPUs = 1;
                    }

                    Log.LogWrite("After _maxNumberOfFilesToDownloadConcurrently: " + ArcStateItems._maxNumberOfFilesToDownloadConcurrently);
                    Log.LogWrite("After _numberOfCPUs: " + ArcStateItems._numberOfCPUs);

                    // Copies are passed to the next stage so it gets its own list and count,
                    // separate from the ones MP3DownLoadProcessor filled.
                    var callScreenRecording = new List<RecordedCalls>(listCallsWithScreenRecordings);
                    var saveTotalWeDownloadedSuccessfully = totalWeDownloadedSuccessfully;

                    // Screen recording video download processing
                    totalWeDownloadedSuccessfully = ScreenRecordingVideoDownLoadProcessor(totalRecordsMatchingSearchCriteria,
                        saveTotalWeDownloadedSuccessfully, objFileImageInfo, listSRFA,
                        callScreenRecording, localBackgroundWorker);
                }
                else
                {
                    // No screen recording videos to trigger flag, make sure flag has been set
                    var isSet = ArcStateItems.AutoEventAllScreenRecordingFilesDownloaded.Set();
                    var msg = $"5. *#*#*#*#*# DownLoadRecordedMediaProcessor(): AutoEventAllScreenRecordingFilesDownloaded.WaitOne - no videos found? {isSet} *#*#*#*#*#";
                    Log.LogWrite(msg);
                }

                Log.LogWrite("6. *#*#*#*#*# DownLoadRecordedMediaProcessor(): AutoEventAllScreenRecordingFilesDownloaded.WaitOne - hold for max of 2 minutes *#*#*#*#*#");

                // True only if the count does not exceed the concurrent download limit.
                if (ArcStateItems._totalNumberOfScreenRecordingVideoFilesToDownload <= ArcStateItems._maxNumberOfFilesToDownloadConcurrently)
                {
                    waitTime.Restart();
                    localBackgroundWorker.ReportProgress(0, PelroNo.Properties.Resources.SRIPArchiveClientForm_DownLoadRecordedMediaProcessor_Waiting_for_notification_that_all_screen_recording_files_have_been_downloaded_before_proceeding_we_will_wait_for_a_max_of_2_minutes);
                }

                // Unlike the audio wait, a timeout here is only logged. Processing continues to
                // the zip and message stages whatever the result.
                var screenRecordingWaitTimedOut = !ArcStateItems.AutoEventAllScreenRecordingFilesDownloaded.WaitOne(2.Minutes());
                Log.LogWrite(
                    $"7. *#*#*#*#*# DownLoadRecordedMediaProcessor(): AutoEventAllScreenRecordingFilesDownloaded.WaitOne - release {(screenRecordingWaitTimedOut ? "execeed time limit" : "succeeded")} *#*#*#*#*#");

                localBackgroundWorker.ReportProgress(0, PelroNo.Properties.Resources.SRIPArchiveClientForm_DownLoadRecordedMediaProcessor_Released_wait_for_notification_that_all_screen_recording_files_have_been_downloaded);
                DisplayWaitForDownloadElapsedTime(waitTime, localBackgroundWorker);

                // Make sure we don't wait for download to complete for video call zip files not request for download.
                if (ArcStateItems._doNotDownloadVideoCallZipFiles.Equals(true))
                {
                    lock (ArcStateItems._downloadPadLock)
                    {
                        ArcStateItems._totalNumberOfVideoCallZipFilesToDownload = 0;
                    }
                }

                // Video call zip file processing
                if (ArcStateItems._totalNumberOfVideoCallZipFilesToDownload > 0)
                {
                    Log.LogWrite("Before _maxNumberOfFilesToDownloadConcurrently: " + ArcStateItems._maxNumberOfFilesToDownloadConcurrently);
                    Log.LogWrite("Before _numberOfCPUs: " + ArcStateItems._numberOfCPUs);
                 
                    // Make sure that we download the video call zip files one at a time so we do not unnecessarily max out our SendGrid email account.
                    lock (ArcStateItems._downloadPadLock)
                    {
                        ArcStateItems._maxNumberOfFilesToDownloadConcurrently = 1;
                        ArcStateItems._numberOfCPUs = 1;
                    }
                  
                    Log.LogWrite("After _maxNumberOfFilesToDownloadConcurrently: " + ArcStateItems._maxNumberOfFilesToDownloadConcurrently);
                    Log.LogWrite("After _numberOfCPUs: " + ArcStateItems._numberOfCPUs);
                   
                    var callVideoCallZipFile = new List<RecordedCalls>(listCallsWithVideoCallZipFiles);
                    var saveTotalWeDownloadedSuccessfully = totalWeDownloadedSuccessfully;
                  
                    // Video call zip file processing
                    totalWeDownloadedSuccessfully = VideoCallZipFilesDownLoadProcessor(totalRecordsMatchingSearchCriteria,
                        saveTotalWeDownloadedSuccessfully, objFileImageInfo, listVCZF,
                        callVideoCallZipFile, localBackgroundWorker);
                }
                else
                {
                    // No video call zip files to trigger flag, make sure flag has been set
                    var isSet = ArcStateItems.AutoEventAllVideoCallZipFilesDownloaded.Set();
                    var msg = $"5. *#*#*#*#*# DownLoadRecordedMediaProcessor(): AutoEventAllVideoCallZipFilesDownloaded.WaitOne - no video call zip files found? {isSet} *#*#*#*#*#";
                    Log.LogWrite(msg);
                }

                Log.LogWrite("6. *#*#*#*#*# DownLoadRecordedMediaProcessor(): AutoEventAllVideoCallZipFilesDownloaded.WaitOne - hold for max of 2 minutes *#*#*#*#*#");

                // True only if the count does not exceed the concurrent download limit.
                if (ArcStateItems._totalNumberOfVideoCallZipFilesToDownload <= ArcStateItems._maxNumberOfFilesToDownloadConcurrently)
                {
                    waitTime.Restart();
                    localBackgroundWorker.ReportProgress(0, PelroNo.Properties.Resources.SRIPArchiveClientForm_DownLoadRecordedMediaProcessor_Waiting_for_notification_that_all_video_call_zip_files_have_been_downloaded_before_proceeding_we_will_wait_for_a_max_of_2_minutes);
                }

                // A timeout here is also only logged. The message stage runs whether or not the
                // zip downloads finished.
                var videoCallZipWaitTimedOut = !ArcStateItems.AutoEventAllVideoCallZipFilesDownloaded.WaitOne(2.Minutes());
                Log.LogWrite(
                    $"7. *#*#*#*#*# DownLoadRecordedMediaProcessor(): AutoEventAllVideoCallZipFilesDownloaded.WaitOne - release {(videoCallZipWaitTimedOut ? "execeed time limit" : "succeeded")} *#*#*#*#*#");

                localBackgroundWorker.ReportProgress(0, PelroNo.Properties.Resources.SRIPArchiveClientForm_DownLoadRecordedMediaProcessor_Released_wait_for_notification_that_all_video_call_zip_files_have_been_downloaded);
                DisplayWaitForDownloadElapsedTime(waitTime, localBackgroundWorker);

                // MessageXML files (messages, related messages, message attachments, message content sup, message categories) processing
                if (ArcStateItems._totalNumberOfMessagesXmlFilesToDownload > 0)
                {
                    // Each XML file is produced only when its array is non-null and has at least
                    // one element. An empty array yields no file, just as null does.
                    var hasMessages = WsSqlMessages != null &&
                                      WsSqlMessages.Any();
                    var hasRelatedMessages = WsSqlRelatedMessages != null &&
                                             WsSqlRelatedMessages.Any();
                    var hasMessageAttachments = WsSqlMessageAttachments != null &&
                                                WsSqlMessageAttachments.Any();
                    var hasMessageContentSup = WsSqlMessageContentSup != null &&
                                               WsSqlMessageContentSup.Any();
                    var hasMessageCategoriesLinks = WsSqlMessageCategoriesLinks != null &&
                                                    WsSqlMessageCategoriesLinks.Any();

                    var objPI = new ObjProgressInfo
                    {
                        FileName = "srfDownLoadPath",
                        RecCount = totalRecordsMatchingSearchCriteria,
                        FilesRemaining = totalRecordsMatchingSearchCriteria - totalWeDownloadedSuccessfully,
                        Startup = ArcStateItems._showStartUpMsg,
                        Completed = (totalRecordsMatchingSearchCriteria - totalWeDownloadedSuccessfully).Equals(0)
                    };

                    var downloadFileObject = new DownLoadFileObject
                    {
                        _rc = new RecordedCalls(),
                        _downLoadPath = "srfDownLoadPath",
                        _recordingLinkURL = String.Empty,
                        _objPI = objPI,
                        _totalWeDownloadedSuccessfully = totalWeDownloadedSuccessfully,
                        _bgWorkerWebServiceMP3 = localBackgroundWorker,
                        _objFileImageInfo = objFileImageInfo,
                        // Screen recording video's share callID
                        _srfa = null,
                        _vczf = null
                    };

                    // Messages.xml
                    if (hasMessages)
                    {
                        // The path is the ISO directory layout prefix joined directly to the file
                        // name, so the prefix must already end with its separator.
                        var downLoadPath = $"{ArcStateItems._isoDirectoryLayout}{_messagesXmlFileName}";
                        downloadFileObject._downLoadPath = downLoadPath;
                        objPI.FileName = downLoadPath;
                        // The XML files are not fetched over the network here. Each one is passed
                        // straight to the completion handler as a finished, non-cancelled result,
                        // with the shared downloadFileObject as user state. The same downloadFileObject and objPI are reused for
                        // every file, so only the path fields change between calls.
                        WcDownloadFileCompleted(new ArchiveWebClient(), new AsyncCompletedEventArgs(null, false, downloadFileObject));
                        // The counter is a local that only this thread changes. Interlocked keeps
                        // it in the same form as the ref-based counting used by the download
                        // helpers.
                        Interlocked.Increment(ref totalWeDownloadedSuccessfully);
                    }
                    // RelatedMessages.xml
                    if (hasRelatedMessages)
                    {
                        // GetSupportingMessagingXmlFile can yield several paths for one base name.
                        // Null entries are skipped so no completion is raised without a path.
                        foreach (var localDownLoadPath in GetSupportingMessagingXmlFile(_relatedMessagesXmlFileName).Where(i => i != null))
                        {
                            downloadFileObject._downLoadPath = localDownLoadPath;
                            objPI.FileName = localDownLoadPath;
                            WcDownloadFileCompleted(new ArchiveWebClient(), new AsyncCompletedEventArgs(null, false, downloadFileObject));
                            Interlocked.Increment(ref totalWeDownloadedSuccessfully);
                        }
                    }
                    // MessageAttachments.xml
                    if (hasMessageAttachments)
                    {
                        foreach (var localDownLoadPath in GetSupportingMessagingXmlFile(_messageAttachmentsXmlFileName).Where(i => i != null))
                        {
                            downloadFileObject._downLoadPath = localDownLoadPath;
                            objPI.FileName = localDownLoadPath;
                            WcDownloadFileCompleted(new ArchiveWebClient(), new AsyncCompletedEventArgs(null, false, downloadFileObject));
                            Interlocked.Increment(ref totalWeDownloadedSuccessfully);
                        }
                    }
                    // MessageContentSup.xml
                    if (hasMessageContentSup)
                    {
                        foreach (var localDownLoadPath in GetSupportingMessagingXmlFile(_messageContentSupXmlFileName).Where(i => i != null))
                        {
                            downloadFileObject._downLoadPath = localDownLoadPath;
                            objPI.FileName = localDownLoadPath;
                            WcDownloadFileCompleted(new ArchiveWebClient(), new AsyncCompletedEventArgs(null, false, downloadFileObject));
                            Interlocked.Increment(ref totalWeDownloadedSuccessfully);
                        }
                    }
                    // MessageCategoriesLink.xml
                    if (hasMessageCategoriesLinks)
                    {
                        foreach (var localDownLoadPath in GetSupportingMessagingXmlFile(_messageCategoriesLinkXmlFileName).Where(i => i != null))
                        {
                            downloadFileObject._downLoadPath = localDownLoadPath;
                            objPI.FileName = localDownLoadPath;
                            WcDownloadFileCompleted(new ArchiveWebClient(), new AsyncCompletedEventArgs(null, false, downloadFileObject));
                            Interlocked.Increment(ref totalWeDownloadedSuccessfully);
                        }
                    }

                    // Message attachments processing
                    if (messageAttachmentArray != null &&
                        ArcStateItems._totalNumberOfMessagesAttachmentsToDownload > 0)
                    {
                        Log.LogWrite("Before _maxNumberOfFilesToDownloadConcurrently: " + ArcStateItems._maxNumberOfFilesToDownloadConcurrently);
                        Log.LogWrite("Before _numberOfCPUs: " + ArcStateItems._numberOfCPUs);

                        // Make sure that we download the message attachments one at a time so we do not unnecessarily max out our SendGrid email account.
                        lock (ArcStateItems._downloadPadLock)
                        {
                            ArcStateItems._maxNumberOfFilesToDownloadConcurrently = 1;
                            ArcStateItems._numberOfCPUs = 1;
                        }

                        Log.LogWrite("After _maxNumberOfFilesToDownloadConcurrently: " + ArcStateItems._maxNumberOfFilesToDownloadConcurrently);
                        Log.LogWrite("After _numberOfCPUs: " + ArcStateItems._numberOfCPUs);

                        var listMessageAttachmentDictionaryLinks = new Dictionary<long, List<string>>();

                        // Links from all messages are merged into one map keyed by id. If two
                        // messages give the same key, the later message's link list replaces the
                        // earlier one.
                        foreach (var kvp in messagesArray.Select(GetMessageAttachmentLinksDictionary).SelectMany(links => links))
                        {
                            listMessageAttachmentDictionaryLinks[kvp.Key] = kvp.Value;
                        }

                        var saveTotalWeDownloadedSuccessfully = totalWeDownloadedSuccessfully;

                        // Message attachments processing
                        totalWeDownloadedSuccessfully = MessageAttachmentsDownLoadProcessor(totalRecordsMatchingSearchCriteria,
                            saveTotalWeDownloadedSuccessfully, objFileImageInfo, localBackgroundWorker,
                            messageAttachmentArray, listMessageAttachmentDictionaryLinks);
                    }
                    else
                    {
                        // No message attachments to trigger flag, make sure flag has been set
                        var isSet = ArcStateItems.AutoEventAllMessageAttachmentFilesDownloaded.Set();
                        var msg = $"8. *#*#*#*#*# DownLoadRecordedMediaProcessor(): _autoEventAllMessageAttachmentFilesDownloaded.WaitOne - no message attachments found? {isSet} *#*#*#*#*#";
                        Log.LogWrite(msg);
                    }
                }
                else
                {
                    // No message xml files to trigger flag, make sure flag has been set
                    var isSet = ArcStateItems.AutoEventAllMessageAttachmentFilesDownloaded.Set();
                    var msg = $"9. *#*#*#*#*# DownLoadRecordedMediaProcessor(): _autoEventAllMessageAttachmentFilesDownloaded.WaitOne - no message attachments found? {isSet} *#*#*#*#*#";
                    Log.LogWrite(msg);
                }

                Log.LogWrite("10. *#*#*#*#*# DownLoadRecordedMediaProcessor(): AutoEventAllMessageAttachmentFilesDownloaded.WaitOne - hold for max of 2 minutes *#*#*#*#*#");

                // True only if the count does not exceed the concurrent download limit.
                if (ArcStateItems._countMessagesExpectedToDownLoad <= ArcStateItems._maxNumberOfFilesToDownloadConcurrently)
                {
                    waitTime.Restart();
                    localBackgroundWorker.ReportProgress(0, PelroNo.Properties.Resources.SRIPArchiveClientForm_DownLoadRecordedMediaProcessor_Waiting_for_notification_that_all_message_attachment_files_have_been_downloaded_before_proceeding_we_will_wait_for_a_max_of_2_minutes);
                }

                // The attachment wait runs on every path. A timeout is only logged before the
                // final progress report.
                var attachmentWaitTimedOut = !ArcStateItems.AutoEventAllMessageAttachmentFilesDownloaded.WaitOne(2.Minutes());
                Log.LogWrite(
                    $"11. *#*#*#*#*# DownLoadRecordedMediaProcessor(): AutoEventAllMessageAttachmentFilesDownloaded.WaitOne - release {(attachmentWaitTimedOut ? "execeed time limit" : "succeeded")} *#*#*#*#*#");

                localBackgroundWorker.ReportProgress(0, PelroNo.Properties.Resources.SRIPArchiveClientForm_DownLoadRecordedMediaProcessor_Released_wait_for_notification_that_all_message_attachment_files_have_been_downloaded);
                DisplayWaitForDownloadElapsedTime(waitTime, localBackgroundWorker);
            }
            catch (ArcDownloadTimeoutException)
            {
                // The count reached so far is stored on the form's ObjFileImageInfo property, not
                // on the objFileImageInfo parameter, and is then rethrown. A timeout therefore
                // still records partial progress, while every other exception is logged and
                // swallowed below.
                ObjFileImageInfo.ItemCount = totalWeDownloadedSuccessfully;
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure is kept in _msgs for the caller and logged. The method then
                // returns the count reached so far instead of throwing.
                ArcStateItems._msgs = ErrorMessageString(ex);
                Log.LogError("Error in DownLoadRecordedMediaProcessor(): " + ArcStateItems._msgs);
            }
            finally
            {
                lock (ArcStateItems._downloadPadLock)
                {
                    // This restores the limits saved at entry. It runs on every exit path, because
                    // the video, zip and attachment stages each cut both values to 1 and would
                    // otherwise leave later sessions downloading one file at a time.
                    ArcStateItems._maxNumberOfFilesToDownloadConcurrently = ArcStateItems._saveMaxNumberOfFilesToDownloadConcurrently;
                    ArcStateItems._numberOfCPUs = ArcStateItems._saveNumberOfCPUs;
                }

                Log.LogWrite("Total successful file download requests: " + totalWeDownloadedSuccessfully);
                Log.LogWrite($"Exit {MethodInfo.GetCurrentMethod().Name}()...{FormatElapsedTime(elapsedTime)}");
            }

            return totalWeDownloadedSuccessfully;
        }

        /// <summary>
        /// MP3s the down load processor.
        /// </summary>
        /// <param name="totalRecordsMatchingSearchCriteria">The total records matching search criteria.</param>
        /// <param name="callsArray">The recordedCalls array.</param>
        /// <param name="objFileImageInfo">The object file image info.</param>
        /// <param name="listSRFA">The object screen recording information from database.</param>
        /// <param name="listCallsWithScreenRecordings">The list of calls having a screen recording to download.</param>
        /// <param name="localBackgroundWorker">The local background worker</param>
        /// <param name="listVCZF">The video call zip file information from database.</param>
        /// <param name="listCallsWithVideoCallZipFiles">The list of calls having a video call zip file to download.</param>
        /// <returns>Number of successfully downloaded files.</returns>
        private int MP3DownLoadProcessor(int totalRecordsMatchingSearchCriteria, RecordedCalls[] callsArray,
            FileImageInfo objFileImageInfo, List<ScreenRecordingForArchival> listSRFA, List<RecordedCalls> listCallsWithScreenRecordings, BackgroundWorker localBackgroundWorker,
            List<VideoCallZipFile> listVCZF, List<RecordedCalls> listCallsWithVideoCallZipFiles)
        {
            var totalWeDownloadedSuccessfully = 0;

            var elapsedTime = new Stopwatch();
            elapsedTime.Start();

            Log.LogWrite($"Enter {MethodInfo.GetCurrentMethod().Name}()...");

            try
            {
                // Nothing to do if empty.
                if (callsArray == null)
                {
                    return totalWeDownloadedSuccessfully;
                }

                // Loop through the calls.
                foreach (var rc in callsArray)
                {
                    if (rc == null)
                    {
                        continue;
                    }

                    // Cancellation is checked before each call. Once it is seen, the method
                    // returns 0, whatever count was reached, so the caller counts no audio
                    // downloads.
                    if (ArcStateItems._cancellationPendingWebService)
                    {
                        // So we don't wait for work item that will not complete because the archive searching was cancelled.
                        if (totalWeDownloadedSuccessfully < 1)
                            // Already at 0, execute so it does not wait to complete.
                            WcDownloadFileCompleted(new ArchiveWebClient(), null);

                        return 0;
                    }

                    // Retrieve the screen recording file associate with this call.
                    var screenRecording = GetScreenRecordingByCallId(listSRFA, rc.CallID);

                    // A call is added to the screen recording list only when a record exists and
                    // it has a non-empty file location. A record with an empty location is ignored
                    // for the later stage.
                    if (screenRecording != null)
                    {
                        if (!String.IsNullOrEmpty(screenRecording.RecordingFileLocation))
                        {
                            // Track the calls that have a screen recording.
                            listCallsWithScreenRecordings.Add(rc);
                        }
                    }

                    // Retrieve the video call zip file associate with this call.
                    var videoCallZipFile = GetVideoCallZipFileByCallId(listVCZF, rc.CallID);

                    // Zip files follow the same rule: a record with no ZipFileLocation does not
                    // queue the call for the zip stage.
                    if (videoCallZipFile != null)
                    {
                        if (!String.IsNullOrEmpty(videoCallZipFile.ZipFileLocation))
                        {
                            // Track the calls that have a video call zip file.
                            listCallsWithVideoCallZipFiles.Add(rc);
                        }
                    }
                    
                    // MP3
                    if (!String.IsNullOrWhiteSpace(rc.RecordingFileLocation))
                    {
                        // If the maximum threads are currently in process...
                        if (ArcStateItems._countConcurrentFileDownloadRequests >= ArcStateItems._maxNumberOfFilesToDownloadConcurrently)
                        {
                            Log.LogWrite("1.*********** MP3DownLoadProcessor(): _autoEventMaxMultiFileDownloadExceeded.WaitOne - hold ***********");
                            var timedOut = !ArcStateItems.AutoEventMaxMultiFileDownloadExceeded.WaitOne(90.Seconds());
                            if (timedOut)
                            {
                                Log.LogWrite("1a.*********** MP3DownLoadProcessor(): _autoEventMaxMultiFileDownloadExceeded.WaitOne - download time exceeded, end session... ***********");
                                WcDownloadFileCompleted(new ArchiveWebClient(), null);
                                throw new ArcDownloadTimeoutException("ARC file download (audio) timed out; ending session.");
                            }
                            Log.LogWrite("2.*********** MP3DownLoadProcessor(): _autoEventMaxMultiFileDownloadExceeded.WaitOne - released ***********");
                        }

                        // DownloadMP3File adds to the running total through ref. The screen
                        // recording and zip records found above are passed along with the call so
                        // the download can be linked to them.
                        DownloadMP3File(totalRecordsMatchingSearchCriteria, ref totalWeDownloadedSuccessfully,
                            objFileImageInfo, rc, screenRecording, videoCallZipFile, localBackgroundWorker);
                        Log.LogWrite("$$$$$$$$$ Running download total: " + totalWeDownloadedSuccessfully);
                    }
                }

                return totalWeDownloadedSuccessfully;
            }
            finally
            {
                // The exit time is logged in finally, so it is written even when a timeout
                // exception leaves the loop early.
                Log.LogWrite($"Exit {MethodInfo.GetCurrentMethod().Name}()...{FormatElapsedTime(elapsedTime)}");
            }
        }
        #endregion
    }
}
