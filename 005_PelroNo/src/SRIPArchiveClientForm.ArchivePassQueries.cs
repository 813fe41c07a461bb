/*
 * Gathers everything one archive run needs from the archive web service, then starts the media
 * download and waits for it to finish. GetSQLData first fills a new FileImageInfo with the chosen
 * date range, converted to UTC, and the user's credentials. The count helpers read that object, so
 * it must be set up before any query runs. GetSqlResultSetCountsAndTheMinMaxIDs then gets a match
 * count and an ID range for each category. In those results -1 means no result, and the video-call
 * range is merged into the audio call range. The per-category detail fetches fill the shared
 * WsSql* arrays, and the totals go into ArcStateItems counters before the downloader runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CTI.emPulse.Business;
using PelroNo.ArchiveWebRefClassic;
using PelroNo.Properties;

namespace PelroNo
{
    public partial class SRIPArchiveClientForm : Form
    {
        #region Private Methods
        /// <summary>
        /// Runs on the background worker and moves through three phases: counts, detail fetches,
        /// then download. If any detail fetch returns false, the run stops early.
        /// ArcDownloadTimeoutException is rethrown without being logged, and any other exception is
        /// logged and then rethrown. Whichever way the method ends, the outer finally logs the byte
        /// and throughput summary, disposes the proxy and sets AutoEventAllSQLDataRetrieved.
        /// </summary>
        private void GetSQLData(BackgroundWorker localBackgroundWorker)
        {
            // Times the whole method for the exit log line. ElapsedFileDownloadTime is a separate
            // timer that measures only the download phase.
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));
            // Used in the summary as the time text if the download phase never runs. After a full
            // download it is replaced by the formatted download time.
            var curTimeMsg = DateTime.Now.ToString(CultureInfo.InvariantCulture);
            // Stays 0 on an early return or an exception, which keeps the Mbps value at 0 in the
            // finally block.
            var downloadTimeSpentInSecs = 0.0;
            // Declared outside the try so the outer finally can dispose it on every exit path.
            ArchiveWS archiveWS = null;
            try
            {
                archiveWS = ClassicArchiveWS;
                Log.LogWrite("URL: " + archiveWS.Url);
                Log.LogWrite("Timeout: " + archiveWS.Timeout + "ms");
                // Replaces the FileImageInfo under the shared lock with a freshly initialized one,
                // so no state from a previous run carries into this one.
                lock (ArcStateItems._genericObjectLock)
                {
                    ObjFileImageInfo = null;
                    ObjFileImageInfo = new FileImageInfo();
                    ObjFileImageInfo.Initialize();
                }

                // SetDate combines the date picker and the time picker. The result is converted
                // from the selected time zone to UTC and then round-tripped through a string by
                // ToString and Convert.ToDateTime.
                ObjFileImageInfo.StartDateRange =
                    Convert.ToDateTime(
                        TimeZoneData.ConvertTimeZoneToUtc(SetDate(dtpStartDate, dtpStartTime),
                            ArcStateItems.TzDictionary[ArcStateItems._currentTimeZoneSelected]).ToString());
                Log.LogWrite(string.Format("TZ Converted StartDate: {0}",
                    ObjFileImageInfo.StartDateRange.ToString("u")));
                Log.LogWrite(string.Format("TZ Converted StartDate: {0}",
                    ObjFileImageInfo.StartDateRange.ToString("u")));
                ObjFileImageInfo.EndDateRange =
                    Convert.ToDateTime(
                        TimeZoneData.ConvertTimeZoneToUtc(SetDate(dtpEndDate, dtpEndTime),
                            ArcStateItems.TzDictionary[ArcStateItems._currentTimeZoneSelected]).ToString());
                Log.LogWrite(string.Format("TZ Converted EndDate: {0}", ObjFileImageInfo.EndDateRange.ToString("u")));
                Log.LogWrite(string.Format("TZ Converted EndDate: {0}", ObjFileImageInfo.EndDateRange.ToString("u")));
                // The count helpers read UserName, PassWord and the date range from
                // ObjFileImageInfo, so these fields must be set before
                // GetSqlResultSetCountsAndTheMinMaxIDs is called.
                ObjFileImageInfo.VolumeName = ArcStateItems._mediaVolumeName;
                ObjFileImageInfo.ArchiveFileName = ArcStateItems._outputLocation;
                ObjFileImageInfo.UserName = ArcStateItems._userName;
                ObjFileImageInfo.PassWord = ArcStateItems._password;
                // This int is passed by value into GetRecordedCallDataFromWebServer.
                var attempts = 0;
                // Receives the return value of DownLoadRecordedMediaProcessor and is then stored
                // as ObjFileImageInfo.ItemCount.
                var itemCounter = 0;
                var audioDuplicateCount = 0;
                var done = false;
                var videoDuplicateCount = 0;
                // Zeroes the per-run counters in one chained assignment before any fetch runs, so
                // the values logged and summed later belong to this run only.
                ArcStateItems._countVideoCallZipFilesExpectedToDownLoad = ArcStateItems._countMessagesExpectedToDownLoad = ArcStateItems._countMessageAttachmentsWithNoRecordingFileLocation =
                    ArcStateItems._countScreenRecordingWithNoRecordingFileLocation = ArcStateItems._countAudioWithNoRecordingFileLocation =
                        ArcStateItems._countVideosExpectedToDownLoad = ArcStateItems._invalidHashCount = 0;

                // Cleared only after the downloads have finished.
                var runCleanupCode = true;
                try
                {
                    long minCallId;
                    long maxCallId;
                    int totalCountOfAudioRecordsThatMatchCriteria;
                    int totalCountOfVideoCallsThatMatchCriteria;
                    long minScreenRecordingId;
                    long maxScreenRecordingId;
                    int totalCountOfScreenRecordingVideoRecordsThatMatchCriteria;
                    long minSmsMessageId;
                    long maxSmsMessageId;
                    int totalCountOfSmsMessagesThatMatchCriteria;

                    // Fills all ten outputs in one call. A count of -1, meaning no result, fails
                    // each of the > 0 tests below just as 0 does, so that category is skipped.
                    GetSqlResultSetCountsAndTheMinMaxIDs(archiveWS, localBackgroundWorker, out minCallId, out maxCallId,
                        out totalCountOfAudioRecordsThatMatchCriteria, out totalCountOfVideoCallsThatMatchCriteria,
                        out minScreenRecordingId, out maxScreenRecordingId,
                        out totalCountOfScreenRecordingVideoRecordsThatMatchCriteria,
                        out minSmsMessageId, out maxSmsMessageId, out totalCountOfSmsMessagesThatMatchCriteria);

                    // Audio calls and video calls are fetched together over one merged ID range.
                    // For example, audio IDs 100–500 and video IDs 50–300 give the range 50–500,
                    // and counts of 40 and 5 are passed as a total of 45.
                    if (totalCountOfAudioRecordsThatMatchCriteria > 0 || totalCountOfVideoCallsThatMatchCriteria > 0)
                    {
                        if (
                            !GetRecordedCallDataFromWebServer(localBackgroundWorker, archiveWS,
                                ref audioDuplicateCount, ref done, attempts,
                                (totalCountOfAudioRecordsThatMatchCriteria + totalCountOfVideoCallsThatMatchCriteria),
                                minCallId, maxCallId, totalCountOfVideoCallsThatMatchCriteria))
                        {
                            // A false result ends the whole run here, but the outer finally still
                            // logs, disposes the proxy and sets the completion event.
                            return;
                        }
                    }
                    //When totals = 0, do not query support tables.
                    else
                    {
                        // Null marks this category as skipped. It is turned into an empty array
                        // below.
                        WsSqlRecordedCalls = null;
                    }

                    // This count stays 0 when screen-recording downloads are turned off, because
                    // its count query is never made.
                    if (totalCountOfScreenRecordingVideoRecordsThatMatchCriteria > 0)
                    {
                        if (
                            !GetScreenRecordingVideoFromWebServer(localBackgroundWorker, archiveWS,
                                ref videoDuplicateCount, totalCountOfScreenRecordingVideoRecordsThatMatchCriteria,
                                minScreenRecordingId, maxScreenRecordingId))
                        {
                            return;
                        }
                    }
                    else
                    {
                        WsSqlScreenRecordingVideo = null;
                    }

                    // The four supporting message tables are fetched in order, and only when the
                    // main message fetch returned data. If any one of them fails, the run ends.
                    if (totalCountOfSmsMessagesThatMatchCriteria > 0)
                    {
                        if (!GetMessagesFromWebServer(localBackgroundWorker, archiveWS, totalCountOfSmsMessagesThatMatchCriteria, minSmsMessageId, maxSmsMessageId))
                        {
                            return;
                        }
                        if (WsSqlMessages != null)
                        {
                            if (!GetRelatedMessagesFromWebServer(archiveWS, localBackgroundWorker))
                            {
                                return;
                            }
                            if (!GetMessageAttachmentsFromWebServer(archiveWS, localBackgroundWorker))
                            {
                                return;
                            }
                            if (!GetMessageContentSupFromWebServer(archiveWS, localBackgroundWorker))
                            {
                                return;
                            }
                            if (!GetMessageCategoryLinks(archiveWS, localBackgroundWorker))
                            {
                                return;
                            }
                        }
                    }
                    else
                    {
                        WsSqlMessages = null;
                    }
                    //Initialize this array if the value is null.
                    WsSqlRecordedCalls = WsSqlRecordedCalls == null
                        ? new List<RecordedCalls>().ToArray()
                        : WsSqlRecordedCalls.ToArray();
                    if (null != WsSqlRecordedCalls)
                    {
                        //do not count empty file locations, we can not do anything with those.
                        //There will be a message telling users of empty recording file locations.
                        Log.LogWrite(string.Format("Total audio duplicates: {0}", audioDuplicateCount));
                        Log.LogWrite(string.Format("Total audio with no recording file location: {0}", ArcStateItems._countAudioWithNoRecordingFileLocation));
                        Log.LogWrite(string.Format("Total video duplicates: {0}", videoDuplicateCount));
                        Log.LogWrite(string.Format("Total video with no recording file location: {0}", ArcStateItems._countScreenRecordingWithNoRecordingFileLocation));
                        // For example, 45 calls with 3 empty RecordingFileLocation values give 42
                        // audio files.
                        var totalNumberOfFilesToDownload =
                            WsSqlRecordedCalls.Count(rfl => !string.IsNullOrEmpty(rfl.RecordingFileLocation));
                        // Records the audio-only figure before the other categories are added to
                        // the running total.
                        ArcStateItems._totalNumberOfAudioFilesToDownload = totalNumberOfFilesToDownload;
                        //allow user message from ISO Maker Form...
                        ArcStateItems._showStartUpMsg = true;
                        // Screen recordings are added to the total only when downloads are enabled
                        // and the array exists.
                        if (ArcStateItems._doNotDownloadScreenRecordingFiles.Equals(false) && WsSqlScreenRecordingVideo != null)
                        {
                            ArcStateItems._totalNumberOfScreenRecordingVideoFilesToDownload = WsSqlScreenRecordingVideo.Length;
                            //Additional screen recording videos (call by call)
                            ArcStateItems._countVideosExpectedToDownLoad = ArcStateItems._totalNumberOfScreenRecordingVideoFilesToDownload;
                            Interlocked.Add(ref totalNumberOfFilesToDownload, ArcStateItems._totalNumberOfScreenRecordingVideoFilesToDownload);
                        }
                        if (ArcStateItems._doNotDownloadMessageFiles.Equals(false) && WsSqlMessages != null)
                        {
                            var numberOfMessagesXmlFilesToDownLoad = 0; //start at zero
                            numberOfMessagesXmlFilesToDownLoad += WsSqlMessages.Any() ? 1 : 0; //we will hit SMSMessages.xml 1 time, if there is a result on the table
                            //RelatedMessages.xml 1 time for each file.
                            numberOfMessagesXmlFilesToDownLoad += GetCountOfAllSupportingMessagingXmlFiles(_relatedMessagesXmlFileName);
                            //MessageAttachments.xml 1 time for each file.
                            numberOfMessagesXmlFilesToDownLoad += GetCountOfAllSupportingMessagingXmlFiles(_messageAttachmentsXmlFileName);
                            //MessageContentSup.xml 1 for each file.
                            numberOfMessagesXmlFilesToDownLoad += GetCountOfAllSupportingMessagingXmlFiles(_messageContentSupXmlFileName);
                            //MessageCategoriesLink.xml 1 time for each file.
                            numberOfMessagesXmlFilesToDownLoad += GetCountOfAllSupportingMessagingXmlFiles(_messageCategoriesLinkXmlFileName);
                            // For example, messages present (1) plus 2 related, 1 attachment, 1
                            // content and 0 category-link XML files gives 5.
                            ArcStateItems._totalNumberOfMessagesXmlFilesToDownload = numberOfMessagesXmlFilesToDownLoad;
                            Log.LogWrite(string.Format("Total of message xml files to download: {0}",
                                    ArcStateItems._totalNumberOfMessagesXmlFilesToDownload));
                            //add message attachments
                            if (WsSqlMessageAttachments != null && WsSqlMessageAttachments.Any())
                            {
                                // One download per attachment row.
                                ArcStateItems._totalNumberOfMessagesAttachmentsToDownload = WsSqlMessageAttachments.Length;
                                Log.LogWrite(string.Format("Total message attachment files: {0}",
                                        ArcStateItems._totalNumberOfMessagesAttachmentsToDownload));
                            }
                            // For example, 5 XML files and 12 attachments give 17 expected message
                            // files.
                            ArcStateItems._countMessagesExpectedToDownLoad =
                                ArcStateItems._totalNumberOfMessagesXmlFilesToDownload +
                                ArcStateItems._totalNumberOfMessagesAttachmentsToDownload;
                            Log.LogWrite(string.Format("Total message files: {0}", ArcStateItems._countMessagesExpectedToDownLoad));
                            // From this point the total covers audio, screen recordings and
                            // messages.
                            Interlocked.Add(ref totalNumberOfFilesToDownload, ArcStateItems._countMessagesExpectedToDownLoad);
                        }
                        // Video-call zip files are counted apart from the calls and added only
                        // when enabled and present.
                        if (ArcStateItems._doNotDownloadVideoCallZipFiles.Equals(false) &&
                            WsSqlVideoCallZipFiles != null)
                        {
                            ArcStateItems._totalNumberOfVideoCallZipFilesToDownload = WsSqlVideoCallZipFiles.Length;
                            //Additional Video Calls
                            ArcStateItems._countVideoCallZipFilesExpectedToDownLoad = ArcStateItems._totalNumberOfVideoCallZipFilesToDownload;
                            Interlocked.Add(ref totalNumberOfFilesToDownload, ArcStateItems._totalNumberOfVideoCallZipFilesToDownload);
                        }
                        //Log total items to download...
                        ArcStateItems._countPhysicalFilesExpectedToDownLoad = totalNumberOfFilesToDownload;
                        ArcStateItems._countOfFilesRemainingToDownload = totalNumberOfFilesToDownload;
                        ArcStateItems._countInitialNumberOfCallsExpectedToDownLoad =
                            ArcStateItems._countPhysicalFilesExpectedToDownLoad;
                        Log.LogWrite(string.Format("***** Total of all physical files to download and store in ISO: {0} *****",
                                ArcStateItems._countPhysicalFilesExpectedToDownLoad));
                        //Download here (DownloadRecordedMediaProcessor)
                        _totalTasksToProcess = totalNumberOfFilesToDownload + 1;
                        _totalTasksProcessed = 0;

                        // Copies the arrays into lists, or makes empty lists when they are null,
                        // so the processor always receives non-null lists.
                        var screenRecordingList = null != WsSqlScreenRecordingVideo
                            ? new List<ScreenRecordingForArchival>(WsSqlScreenRecordingVideo)
                            : new List<ScreenRecordingForArchival>();
                        var videoCallZipFileList = null != WsSqlVideoCallZipFiles
                            ? new List<VideoCallZipFile>(WsSqlVideoCallZipFiles)
                            : new List<VideoCallZipFile>();
                        // Reset and then started just before the download, so the timer measures
                        // only the download phase. Its elapsed seconds drive the Mbps figure
                        // below.
                        ARCStateItems.ElapsedFileDownloadTime.Reset();
                        ARCStateItems.ElapsedFileDownloadTime.Start();
                        itemCounter = DownLoadRecordedMediaProcessor(totalNumberOfFilesToDownload, itemCounter,
                            WsSqlRecordedCalls, ObjFileImageInfo, screenRecordingList, localBackgroundWorker,
                            WsSqlMessages, WsSqlMessageAttachments, videoCallZipFileList);
                        // The run is treated as complete, and the elapsed time is read, only after
                        // this wait returns.
                        WaitForDownloadsToComplete(localBackgroundWorker);
                        runCleanupCode = false; //don't cleanup, we're done.
                        downloadTimeSpentInSecs = ARCStateItems.ElapsedFileDownloadTime.Elapsed.TotalSeconds;
                        curTimeMsg = FormatElapsedTime(ARCStateItems.ElapsedFileDownloadTime);
                        ObjFileImageInfo.ItemCount = itemCounter;
                        //Ensure that if on a 2nd time running the file will include all objects not just the sent start/end dates
                        ObjFileImageInfo.UseObjectDates = false;
                    }
                    else
                    {
                        // Reached only when the recorded-calls array is null at this point.
                        Log.LogWrite("CallsArray object is null...");
                    }
                }
                finally
                {
                    // Runs before the outer catch and finally blocks, on every path out of the
                    // detail and download phase.
                    Log.LogWrite("Begin exiting " + MethodBase.GetCurrentMethod().Name);
                    if (runCleanupCode)
                    {
                    }
                }
            }
            catch (ArcDownloadTimeoutException) { throw; }
            catch (Exception exError)
            {
                // Logs the formatted error and rethrows it unchanged, so the caller still sees the
                // failure.
                Log.LogWrite(ErrorMessageString(exError));
                throw;
            }
            finally
            {
                // Runs after success, after an early return and after an exception.
                Log.LogWrite("Get totals before exiting GetSQLData()... ");
                try
                {
                    // Adds up the on-disk sizes of the files listed in PathsAndFileNames. Files
                    // that cannot be sized are skipped silently, so the total covers only files
                    // that can be read.
                    var totalBytesDownloaded = 0L;
                    if (ObjFileImageInfo != null && ObjFileImageInfo.PathsAndFileNames != null)
                    {
                        // Iterates over a copied list rather than the live sequence.
                        var itemsToGet = ObjFileImageInfo.PathsAndFileNames.ToList();
                        foreach (var fileName in itemsToGet)
                        {
                            if (!string.IsNullOrEmpty(fileName))
                            {
                                try
                                {
                                    Interlocked.Add(ref totalBytesDownloaded, (new FileInfo(fileName)).Length);
                                }
                                catch { }
                            }
                        }
                    }
                    var totalDownloadMBytes = ConvertBytesToString(totalBytesDownloaded);
                    var totalDownloadMbps = new decimal(0);
                    // The guard leaves 0 when no download time was recorded. Bytes per second
                    // divided by 125,000 gives megabits per second, because 125,000 bytes equal
                    // 1,000,000 bits. For example, 250,000,000 bytes in 100 s is 2,500,000 B/s,
                    // which is 20 Mbps.
                    if (downloadTimeSpentInSecs > 0)
                    {
                        //1 MB/sec = 1,000,000 x 8 = 8,000,000 bits/sec = 8 Mb/sec (mpbs)
                        //10 MB/sec = 10*8 = 80 mpbs
                        totalDownloadMbps = (decimal)(((totalBytesDownloaded / downloadTimeSpentInSecs) / 125000));
                    }
                    // With the "#,#" format, a zero byte count prints as an empty string.
                    ArcStateItems._totalBytesDownloadedTotalElapsedDownloadTimeMsg = string.Format(Resources.ArcStateItems_TotalBytesDownloadedTotalElapsedDownloadTime,
                            totalBytesDownloaded.ToString("#,#"), totalDownloadMBytes, curTimeMsg, totalDownloadMbps).ToString(CultureInfo.InvariantCulture);
                    Log.LogWrite(ArcStateItems._totalBytesDownloadedTotalElapsedDownloadTimeMsg);
                }
                finally
                {
                    // Kept in a nested finally so the proxy is disposed and the event is set even
                    // if building the summary throws.
                    if (archiveWS != null)
                    {
                        Log.LogWrite("1. Disposing of web service proxy...");
                        archiveWS.Dispose();
                    }
                    Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(stopwatch)));
                    // Tells any waiting code that data retrieval has ended, whether it succeeded,
                    // returned early or failed.
                    ArcStateItems.AutoEventAllSQLDataRetrieved.Set();
                }
            }
        }

        /// <summary>
        /// Runs the count queries in a fixed order: audio, then screen recordings and video calls
        /// when enabled, then messages. The video-call query must follow the audio query, because
        /// it merges its ID range into the call range that audio produced. The finally block
        /// reports a summary through ReportProgress even when the audio query throws.
        /// </summary>
        private void GetSqlResultSetCountsAndTheMinMaxIDs(ArchiveWS classicArchiveWS, BackgroundWorker localBackgroundWorker,
            out long minCallId, out long maxCallId,
            out int totalCountOfAudioRecordsThatMatchCriteria, out int totalCountOfVideoCallsThatMatchCriteria,
            out long minScreenRecordingId, out long maxScreenRecordingId,
            out int totalCountOfScreenRecordingVideoRecordsThatMatchCriteria,
            out long minSmsMessageId, out long maxSmsMessageId, out int totalCountOfSmsMessagesThatMatchCriteria)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

            // Zeroed first so the finally block can read every output even if the first query
            // throws.
            minCallId = 0;
            maxCallId = 0;
            totalCountOfAudioRecordsThatMatchCriteria = 0;
            totalCountOfVideoCallsThatMatchCriteria = 0;
            minScreenRecordingId = 0;
            maxScreenRecordingId = 0;
            totalCountOfScreenRecordingVideoRecordsThatMatchCriteria = 0;
            minSmsMessageId = 0;
            maxSmsMessageId = 0;
            totalCountOfSmsMessagesThatMatchCriteria = 0;
            try
            {
                GetTotalCountOfAudioRecordsThatMatchSearchCriteriaAndTheMinAndMaxCallIds(classicArchiveWS,
                    out totalCountOfAudioRecordsThatMatchCriteria, out minCallId, out maxCallId);
                // When a category is turned off, its count and IDs stay 0.
                if (ArcStateItems._doNotDownloadScreenRecordingFiles.Equals(false))
                {
                    GetTotalCountOfScreenRecordingRecordsThatMatchSearchCriteriaAndTheMinAndMaxScreenRecordingIds(
                        classicArchiveWS, out totalCountOfScreenRecordingVideoRecordsThatMatchCriteria, out minScreenRecordingId,
                        out maxScreenRecordingId);
                }

                if (ArcStateItems._doNotDownloadVideoCallZipFiles.Equals(false))
                {
                    // Uses ref rather than out so the audio min and max call IDs are widened, not
                    // replaced.
                    GetTotalCountOfVideoCallRecordsThatMatchSearchCriteriaAndTheMinAndMaxCallIds(classicArchiveWS,
                        out totalCountOfVideoCallsThatMatchCriteria, ref minCallId, ref maxCallId);
                }
                GetTotalCountOfMessageRecordsThatMatchSearchCriteriaAndTheMinAndMaxSmsMessageIds(classicArchiveWS,
                    out totalCountOfSmsMessagesThatMatchCriteria, out minSmsMessageId, out maxSmsMessageId);
            }
            finally
            {
                var queryResultString = new StringBuilder();
                // Negative counts, such as the -1 no-result value, are shown as 0.
                queryResultString.AppendLine(string.Format(Resources.SRIPArchiveClientForm_GetSqlResultSetCountsAndTheMinMaxIDs_Total_count_of_audio_files_that_match_search_criteria,
                        totalCountOfAudioRecordsThatMatchCriteria > 0 ? totalCountOfAudioRecordsThatMatchCriteria : 0));
                queryResultString.AppendLine(string.Format(Resources.SRIPArchiveClientForm_GetSqlResultSetCountsAndTheMinMaxIDs_Total_count_of_video_call_files_that_match_search_criteria,
                        totalCountOfVideoCallsThatMatchCriteria > 0 ? totalCountOfVideoCallsThatMatchCriteria : 0));
                queryResultString.AppendLine(string.Format(Resources.SRIPArchiveClientForm_GetSqlResultSetCountsAndTheMinMaxIDs_Total_count_of_screen_recording_files_that_match_search_criteria,
                        totalCountOfScreenRecordingVideoRecordsThatMatchCriteria > 0 ? totalCountOfScreenRecordingVideoRecordsThatMatchCriteria : 0));
                queryResultString.AppendLine(string.Format(Resources.SRIPArchiveClientForm_GetSqlResultSetCountsAndTheMinMaxIDs_Total_count_of_sms_message_files_that_match_search_criteria,
                        totalCountOfSmsMessagesThatMatchCriteria > 0 ? totalCountOfSmsMessagesThatMatchCriteria : 0));
                // For example, audio 40, video calls 5, screen recordings 10 and messages -1 give
                // 55.
                var totalNumberOfFilesToDownLoad =
                    (totalCountOfSmsMessagesThatMatchCriteria > 0 ? totalCountOfSmsMessagesThatMatchCriteria : 0) +
                    (totalCountOfScreenRecordingVideoRecordsThatMatchCriteria > 0 ? totalCountOfScreenRecordingVideoRecordsThatMatchCriteria : 0) +
                    (totalCountOfVideoCallsThatMatchCriteria > 0 ? totalCountOfVideoCallsThatMatchCriteria : 0) +
                    (totalCountOfAudioRecordsThatMatchCriteria > 0 ? totalCountOfAudioRecordsThatMatchCriteria : 0);
                queryResultString.AppendLine(string.Format(Resources.SRIPArchiveClientForm_GetSqlResultSetCountsAndTheMinMaxIDs_Total_number_of_files_we_will_attempt_to_download_this_count_does_not_include_related_messages_and_attachments,
                        totalNumberOfFilesToDownLoad));
                queryResultString.AppendLine(string.Format(Resources.SRIPArchiveClientForm_GetSqlResultSetCountsAndTheMinMaxIDs_Retrieving_the_details_from_the_database_for_items,
                        totalNumberOfFilesToDownLoad.ToString("#,#")));
                //ARC Message Enhancements  -- Don't want all this junk added to the zip file.   It is displayed on the form
                localBackgroundWorker.ReportProgress(0, queryResultString.ToString().Trim());

                Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(stopwatch)));
            }
        }

        /// <summary>
        /// The count defaults to -1. If the query throws, the error is logged and swallowed,
        /// leaving the count at -1 and the call range unchanged.
        /// </summary>
        private void GetTotalCountOfVideoCallRecordsThatMatchSearchCriteriaAndTheMinAndMaxCallIds(
            ArchiveWS classicArchiveWS, out int totalCountOfVideoRecordsThatMatchCriteria, ref long minCallId, ref long maxCallId)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

            totalCountOfVideoRecordsThatMatchCriteria = -1;

            try
            {
                var totalCountOfMatchingResults = classicArchiveWS.GetMatchingVideoCallRecordCount(ObjFileImageInfo.UserName,
                    ObjFileImageInfo.PassWord, ObjFileImageInfo.StartDateRange, ObjFileImageInfo.EndDateRange, ObjFileImageInfo.IsAdmin,
                    ArcStateItems._includeArchivedCalls, ArcStateItems._archiveRecycleBinContents);

                if (null != totalCountOfMatchingResults && totalCountOfMatchingResults.Length > 0)
                {
                    totalCountOfVideoRecordsThatMatchCriteria = totalCountOfMatchingResults[0].TotalRecordCount;
                    var curMinCall = totalCountOfMatchingResults[0].MinCallID;
                    var curMaxCall = totalCountOfMatchingResults[0].MaxCallID;
                    // Takes the new minimum when the current one is 0 (unset) or when the new
                    // value is positive and smaller. For example, a current minimum of 100 and a
                    // new value of 50 give 50.
                    if (minCallId == 0 || (curMinCall > 0 && curMinCall < minCallId))
                    {
                        minCallId = curMinCall;
                    }
                    // Takes the new maximum when the current one is 0 or when the new value is
                    // larger. For example, 500 against 300 stays 500.
                    if (maxCallId == 0 || curMaxCall > maxCallId)
                    {
                        maxCallId = curMaxCall;
                    }
                }
            }
            catch (Exception exError)
            {
                Log.LogWrite(ErrorMessageString(exError));
            }
            finally
            {
                // The format places the count ({2}) in the text before the IDs ({0} and {1}).
                Log.LogWrite(string.Format("[***VIDEO CALLS SEARCH CRITERIA RESULTS***] TotalMatchingRecords: {2}; MinCallID: {0}; MaxCallID: {1};",
                    minCallId, maxCallId, totalCountOfVideoRecordsThatMatchCriteria));
                Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(stopwatch)));
            }
        }

        /// <summary>
        /// Leaves -1 for the count and both IDs when there is no result or the query throws. Errors
        /// are logged and swallowed, so the run continues without messages.
        /// </summary>
        private void GetTotalCountOfMessageRecordsThatMatchSearchCriteriaAndTheMinAndMaxSmsMessageIds(ArchiveWS classicArchiveWS, out int totalCountOfMessageRecordsThatMatchCriteria, out long minMessageId, out long maxMessageId)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

            totalCountOfMessageRecordsThatMatchCriteria = -1;
            minMessageId = maxMessageId = -1;

            try
            {
                var totalCountOfMatchingResults = classicArchiveWS.GetMatchingSmsMessagesCountAndMinMaxIDs(ObjFileImageInfo.UserName, ObjFileImageInfo.PassWord, ObjFileImageInfo.StartDateRange, ObjFileImageInfo.EndDateRange, ObjFileImageInfo.IsAdmin, ArcStateItems._includeArchivedCalls, ArcStateItems._archiveRecycleBinContents);

                if (null != totalCountOfMatchingResults)
                {
                    // Only the first row of the result is read.
                    totalCountOfMessageRecordsThatMatchCriteria = totalCountOfMatchingResults[0].TotalRecordCount;
                    minMessageId = totalCountOfMatchingResults[0].MinCallID;
                    maxMessageId = totalCountOfMatchingResults[0].MaxCallID;
                }
            }
            catch (Exception exError)
            {
                Log.LogWrite(ErrorMessageString(exError));
            }
            finally
            {
                Log.LogWrite(string.Format("[***SMS MESSAGE SEARCH CRITERIA RESULTS***] TotalMatchingRecords: {2}; MinSmsMessageId: {0}; MaxSmsMessageId: {1};",
                    minMessageId, maxMessageId, totalCountOfMessageRecordsThatMatchCriteria));
                Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(stopwatch)));
            }
        }

        /// <summary>
        /// Follows the same -1 and swallow pattern as the message helper. Its query passes the
        /// archived-calls flag but not the recycle-bin flag.
        /// </summary>
        private void GetTotalCountOfScreenRecordingRecordsThatMatchSearchCriteriaAndTheMinAndMaxScreenRecordingIds(ArchiveWS classicArchiveWS, out int totalCountOfVideoRecordsThatMatchCriteria, out long minScreenRecordingId, out long maxScreenRecordingId)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

            totalCountOfVideoRecordsThatMatchCriteria = -1;
            minScreenRecordingId = maxScreenRecordingId = -1;

            try
            {
                var totalCountOfMatchingResults = classicArchiveWS.GetMatchingScreenRecordingsCountAndMinMaxID(ObjFileImageInfo.UserName, ObjFileImageInfo.PassWord,
                    ObjFileImageInfo.StartDateRange, ObjFileImageInfo.EndDateRange, ObjFileImageInfo.IsAdmin, ArcStateItems._includeArchivedCalls);

                if (null != totalCountOfMatchingResults)
                {
                    totalCountOfVideoRecordsThatMatchCriteria = totalCountOfMatchingResults[0].TotalRecordCount;
                    minScreenRecordingId = totalCountOfMatchingResults[0].MinCallID;
                    maxScreenRecordingId = totalCountOfMatchingResults[0].MaxCallID;
                }
            }
            catch (Exception exError)
            {
                Log.LogWrite(ErrorMessageString(exError));
            }
            finally
            {
                Log.LogWrite(string.Format("[***SCREEN RECORDINGS SEARCH CRITERIA RESULTS***] TotalMatchingRecords: {2}; MinScreenRecordingID: {0}; MaxScreenRecordingID: {1};",
                    minScreenRecordingId, maxScreenRecordingId, totalCountOfVideoRecordsThatMatchCriteria));
                Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(stopwatch)));
            }
        }

        /// <summary>
        /// Unlike the other count helpers, this one rethrows. The error then passes through the
        /// aggregator's finally, where the summary is still reported, and into GetSQLData, which
        /// logs it and rethrows.
        /// </summary>
        private void GetTotalCountOfAudioRecordsThatMatchSearchCriteriaAndTheMinAndMaxCallIds(ArchiveWS classicArchiveWS, out int totalCountOfRecordsThatMatchCriteria, out long minCallId, out long maxCallId)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

            totalCountOfRecordsThatMatchCriteria = -1;
            // -1 marks no result in the log. The caller clamps only the count, not the IDs.
            minCallId = maxCallId = -1;

            try
            {
                var totalCountOfMatchingResults = classicArchiveWS.GetMatchingRecordCountAndMinMaxCallID(ObjFileImageInfo.UserName, ObjFileImageInfo.PassWord,
                    ObjFileImageInfo.StartDateRange, ObjFileImageInfo.EndDateRange, ObjFileImageInfo.IsAdmin, ArcStateItems._includeArchivedCalls);

                if (null != totalCountOfMatchingResults)
                {
                    // Only the first row of the result is read.
                    totalCountOfRecordsThatMatchCriteria = totalCountOfMatchingResults[0].TotalRecordCount;
                    minCallId = totalCountOfMatchingResults[0].MinCallID;
                    maxCallId = totalCountOfMatchingResults[0].MaxCallID;
                }
            }
            catch (Exception exError)
            {
                // Logged and passed on: without the count no call would be archived, and the run
                // would end as if none had matched.
                Log.LogWrite(ErrorMessageString(exError));
                throw;
            }
            finally
            {
                Log.LogWrite(string.Format("[***AUDIO SEARCH CRITERIA RESULTS***] TotalMatchingRecords: {2}; MinCallID: {0}; MaxCallID: {1};",
                    minCallId, maxCallId, totalCountOfRecordsThatMatchCriteria));
                Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(stopwatch)));
            }
        }
        #endregion
    }
}
