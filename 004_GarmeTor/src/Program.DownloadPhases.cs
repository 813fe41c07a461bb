/*
 * Builds the per-user archive in phases: it fetches supplemental content and category links for
 * each message from the archive web service, then drives the downloads of call audio, screen
 * recordings, video call zip files and message XML and attachments into the image layout. Each
 * fetch phase writes one XML file per message plus a combined file, and reports success through a
 * done flag so a retry loop can call it again. The media phase must run MP3 downloads first,
 * because that loop fills the lists of calls that have screen recordings or video zip files, which
 * the later phases read. Between phases the main thread blocks on shared wait handles, each with a
 * time limit. Counters such as _totalNumberOfAudioFilesToDownload decide which phases run.
 */
#region 

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Data.SqlClient;

using System.Globalization;
using System.Security.Principal;
using System.ServiceModel.Channels;
using System.Threading;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;

using System.ServiceModel;

using System.Management;

using System.Web; 

using System.Security;

using System.Xml.Serialization;

using Itenso.TimePeriod;
using PelroNo;
using ArchiveWebRefClassic = PelroNo.ArchiveWebRefClassic;


#endregion
namespace GarmeTor
{
    partial class Program
    {
        #region INSURE THAT MAIN THREAD WAITS FOR ARCHIVE DATA TO PRODUCE ISO
        /// <summary>
        /// Queries the service once per non-null message and writes a per-message XML file named
        /// from _messageContentSupXmlFileName plus the MessageID. It also writes a combined
        /// MessageContentSup.xml. done reports whether the whole pass finished without an
        /// exception, so a retry loop can run it again.
        /// </summary>
        static private void PopulateMessageContentSupArrayObjectByMessageId(FileImageInfo objFileImageInfo, ArchiveWebRefClassic.ArchiveWS objArchiveWebService, ArchiveWebRefClassic.Message[] userMessages, ref ArchiveWebRefClassic.MessageContentSupWS[] messageContentSup, out bool done)
        {
            try
            {
                var messageContentSupHasRecords = false;

                // A null message array becomes an empty array, so the loop runs zero times and the
                // method still reports done = true with zero records.
                var messages = userMessages == null ? new List<ArchiveWebRefClassic.Message>().ToArray() : userMessages.ToArray();

                var messageContentSupTotal = new List<ArchiveWebRefClassic.MessageContentSupWS>();

                // Null entries are skipped rather than throwing on message.MessageID.
                foreach (var message in messages.ToList().Where(msg => msg != null))
                {
                    var messageContentSupTemp = objArchiveWebService.GetAllSelectedSupplementalMessageContentToBeArchived(objFileImageInfo.UserName, objFileImageInfo.PassWord, objFileImageInfo.IsAdmin, message.MessageID).ToList();

                    // Messages with no supplemental rows get no per-message file, so the later
                    // lookup of file paths may find fewer files than there are messages.
                    if (messageContentSupTemp.Count <= 0) continue;

                    // The per-message file is written before the record is added to the total, so
                    // a later exception leaves the files already written on disk while
                    // messageContentSup keeps its earlier value.
                    CreateXmlFromIEnumerable(messageContentSupTemp, $"{_messageContentSupXmlFileName}{message.MessageID}.xml");

                    messageContentSupTotal.AddRange(messageContentSupTemp);
                }

                // The ref array is replaced only when this pass found rows; on an empty pass it
                // keeps whatever value the caller passed in.
                if (messageContentSupTotal.Count > 0)
                {
                    messageContentSup = messageContentSupTotal.ToArray();
                    messageContentSupHasRecords = true;
                }

                // The count is taken from the array only when this pass found rows, so an array
                // left over from an earlier call is logged as 0 records.
                Console.WriteLine(@"Period: {0} - {1} - Records: {2}",
                    objFileImageInfo.StartDateRange.ToString("u", CultureInfo.InvariantCulture),
                    objFileImageInfo.EndDateRange.ToString("u", CultureInfo.InvariantCulture),
                    messageContentSupHasRecords ? messageContentSup.Count() : 0);

                // The check is on the ref array, not on this pass's total, so an array from an
                // earlier call is still written to the combined file even when this pass found
                // nothing.
                if (messageContentSup != null && messageContentSup.Any())
                {
                    CreateXmlFromIEnumerable(messageContentSup.ToList(), "MessageContentSup.xml");
                }

                // Reached only when every service call and file write succeeded.
                done = true;
            }
            catch (Exception excpt)
            {
                // Any failure in any message ends the whole pass and sets done = false, which
                // makes the retry loop below try again from the first message.
                Console.WriteLine(ErrorMessageString(excpt));
                done = false;
            }
        }

        /// <summary>
        /// Retry wrapper: it calls the per-message fetch until it reports done or attempts reaches
        /// ChunkRetryLimit. Both counters are ref, so the caller sees how many tries were used. For
        /// example, with a limit of 3 and two failures followed by a success, attempts ends at 3
        /// and done is true.
        /// </summary>
        static private void PopulateMessageCategoriesLinkArrayObject(FileImageInfo objFileImageInfo, ArchiveWebRefClassic.ArchiveWS objArchiveWebService, ref int attempts, ref bool done, ref ArchiveWebRefClassic.Message[] userMessages, ref ArchiveWebRefClassic.MessageCategoriesLink[] messageCategoriesLinks)
        {
            // If done is already true or attempts is already at the limit on entry, no call is
            // made and messageCategoriesLinks is left unchanged.
            while (!done && attempts < ChunkRetryLimit)
            {
                // The count is raised before the call, so a failing attempt still counts toward
                // the limit and the loop cannot run forever.
                Interlocked.Increment(ref attempts);
                PopulateMessageCategoriesLinkArrayObjectByMessageId(objFileImageInfo, objArchiveWebService, userMessages,
                    ref messageCategoriesLinks, out done);
            }
        }

        /// <summary>
        /// Same flow as the supplemental-content fetch, but for category link records. It writes
        /// per-message files prefixed with _messageCategoriesLinkXmlFileName plus a combined
        /// MessageCategoriesLink.xml, and sets done to false when any exception occurs.
        /// </summary>
        static private void PopulateMessageCategoriesLinkArrayObjectByMessageId(FileImageInfo objFileImageInfo, ArchiveWebRefClassic.ArchiveWS objArchiveWebService, ArchiveWebRefClassic.Message[] userMessages, ref ArchiveWebRefClassic.MessageCategoriesLink[] messageCategoriesLinks, out bool done)
        {
            try
            {
                var messageCategoriesLinksHasRecords = false;

                var messages = userMessages == null ? new List<ArchiveWebRefClassic.Message>().ToArray() : userMessages.ToArray();

                var messageCategoriesLinksTotal = new List<ArchiveWebRefClassic.MessageCategoriesLink>();

                foreach (var message in messages.ToList().Where(msg => msg != null))
                {
                    // One service round trip per message, using the credentials and admin flag
                    // carried on objFileImageInfo.
                    var messageCategoriesLinksTemp =
                         objArchiveWebService.GetAllSelectedMessageCategoryLinkRecsToBeArchived(
                            objFileImageInfo.UserName, objFileImageInfo.PassWord, objFileImageInfo.IsAdmin,
                            message.MessageID).ToList();

                    if (messageCategoriesLinksTemp.Count <= 0) continue;

                    // The file name is the prefix followed directly by the MessageID, for example
                    // message 42 gives the prefix, then 42.xml. GetMessageXmlFilePaths later
                    // rebuilds paths from the same prefix.
                    CreateXmlFromIEnumerable(messageCategoriesLinksTemp, $"{_messageCategoriesLinkXmlFileName}{message.MessageID}.xml");

                    messageCategoriesLinksTotal.AddRange(messageCategoriesLinksTemp);
                }

                if (messageCategoriesLinksTotal.Count > 0)
                {
                    // The ref array is overwritten only when at least one link was found, so an
                    // earlier value survives an empty pass.
                    messageCategoriesLinks = messageCategoriesLinksTotal.ToArray();
                    messageCategoriesLinksHasRecords = true;
                }

                Console.WriteLine(@"Period: {0} - {1} - Records: {2}",
                    objFileImageInfo.StartDateRange.ToString("u", CultureInfo.InvariantCulture),
                    objFileImageInfo.EndDateRange.ToString("u", CultureInfo.InvariantCulture),
                    messageCategoriesLinksHasRecords ? messageCategoriesLinks.Count() : 0);

                // As with supplemental content, the combined file is written from the ref array,
                // which may hold results from an earlier call.
                if (messageCategoriesLinks != null && messageCategoriesLinks.Any())
                {
                    CreateXmlFromIEnumerable(messageCategoriesLinks.ToList(), "MessageCategoriesLink.xml");
                }

                // Only a pass with no exception marks the work complete.
                done = true;
            }
            catch (Exception excpt)
            {
                Console.WriteLine(ErrorMessageString(excpt));
                done = false;
            }
        }

        /// <summary>
        /// Runs the download phases in a fixed order: MP3, screen recordings, video call zips,
        /// message XML and attachments. After each phase it waits on that phase's wait handle with
        /// a time limit, then does a final wait for all downloads. recCount carries the running
        /// number of files started from one phase into the next.
        /// </summary>
        private static void DownLoadRecordedMediaProcessor(
            Stopwatch sw,
            FileImageInfo objFileImageInfo,
            ArchiveWebRefClassic.RecordedCalls[] calls,
            DownLoadFileObject lastDownloadObject,
            List<ArchiveWebRefClassic.ScreenRecordingForArchival> listSRFA,
            List<VideoCallZipFile> listVCZF,
            int totalFilesToDownload,
            ArchiveWebRefClassic.Message[] userMessages,
            ArchiveWebRefClassic.Message[] relatedUserMessages,
            ArchiveWebRefClassic.MessageAttachment[] userMessageAttachments,
            ArchiveWebRefClassic.MessageContentSupWS[] messageContentSup,
            ArchiveWebRefClassic.MessageCategoriesLink[] messageCategoriesLinks)
        {
            // The shared count is set to the caller's total, which feeds the progress estimates
            // below.
            _filesFoundCount = 0;
            _filesFoundCount = totalFilesToDownload;

            var recCount = 0;

            var listOfCallsWithScreenRecordings = new List<ArchiveWebRefClassic.RecordedCalls>();
            var listOfCallsWithVideoCallZipFiles = new List<ArchiveWebRefClassic.RecordedCalls>();

            // One extra task is counted on top of the files, so a total of 0 still gives 1 task.
            int totalTasksToProcess = _filesFoundCount + 1;
            // Ten percent of the tasks, truncated: 25 files give 26 tasks and a sample size of 2;
            // fewer than 9 files give a sample size of 0.
            int sampleSize = (int)(totalTasksToProcess * 0.10);
            bool madeEstimate = false;

            // The MP3 loop also fills the two lists of calls with screen recordings and video call
            // zip files, so no calls means both later phases see empty lists.
            if (calls.Length > 0)
            {
                recCount = MP3DownLoadProcessor(sw, objFileImageInfo, calls, totalTasksToProcess, sampleSize, ref madeEstimate, ref lastDownloadObject, listSRFA, listOfCallsWithScreenRecordings, listVCZF, listOfCallsWithVideoCallZipFiles);
            }
            else
            {
                // Signalling here lets the audio wait pass at once when no audio work was started.
                var firedOff = _autoEventAllAudioFilesDownloaded.Set();
                var quickExit = $"No calls found? {firedOff}";
                Console.WriteLine(quickExit);
            }

            // The audio wait happens only when audio files were counted, while the screen
            // recording and video zip waits below always run.
            if (_totalNumberOfAudioFilesToDownload > 0)
            {
                // Wait one more time for any downloading to finish.
                Console.WriteLine($"*#*#*#*#*# DownLoadRecordedMediaProcessor(): _autoEventAllAudioFilesDownloaded.WaitOne - hold for max of 2 minutes *#*#*#*#*#");
                // WaitOne returns false on timeout, so audioWaitTimedOut is true when the limit was exceeded,
                // not when the signal arrived.
                var audioWaitTimedOut = !_autoEventAllAudioFilesDownloaded.WaitOne(2.Minutes());
                Console.WriteLine($"*#*#*#*#*# DownLoadRecordedMediaProcessor(): _autoEventAllVideoFilesDownloaded.WaitOne - release {(audioWaitTimedOut ? "execeed time limit" : "succeeded")} *#*#*#*#*#");
            }

            if (_totalNumberOfScreenRecordingFilesToDownload > 0)
            {
                // A copy of the list filled by the MP3 loop is passed on, so the processor works
                // on its own list.
                var callsWithScreenRecordings = new List<ArchiveWebRefClassic.RecordedCalls>(listOfCallsWithScreenRecordings);
                Console.WriteLine($"Screen Recordings to download: {callsWithScreenRecordings.Count}");

                var before = recCount;
                Console.WriteLine($"Total files downloaded so far (before Screen Recording download): {before}");
                // The processor takes the running recCount and returns the new total, so numbering
                // continues from the audio files.
                recCount = ScreenRecordingVideoDownLoadProcessor(sw, objFileImageInfo, recCount, totalTasksToProcess, sampleSize, ref madeEstimate, ref lastDownloadObject, listSRFA, callsWithScreenRecordings);
                Console.WriteLine($"Total files downloaded so far: {recCount}");
            }
            else
            {
                var firedOff = _autoEventScreenRecordingFilesDownloaded.Set();
                var quickExit = $"No screen recording found? {firedOff}";
                Console.WriteLine(quickExit);
            }

            // Wait one more time for any downloading to finish.
            Console.WriteLine($"*#*#*#*#*# DownLoadRecordedMediaProcessor(): _autoEventAllVideoFilesDownloaded.WaitOne - hold for max of 5 minutes *#*#*#*#*#");
            // Runs whether or not the screen recording phase started; in the empty case the handle
            // was just set above.
            var screenRecordingWaitTimedOut = !_autoEventScreenRecordingFilesDownloaded.WaitOne(5.Minutes());
            Console.WriteLine($"*#*#*#*#*# DownLoadRecordedMediaProcessor(): _autoEventAllVideoFilesDownloaded.WaitOne - release {(screenRecordingWaitTimedOut ? "execeed time limit" : "succeeded")} *#*#*#*#*#");

            // Mirrors the screen recording phase, using calls the MP3 loop matched to video call
            // zip entries.
            if (_totalNumberOfVideoCallZipFilesToDownload > 0)
            {
                var callsWithVideoCallZipFiles = new List<ArchiveWebRefClassic.RecordedCalls>(listOfCallsWithVideoCallZipFiles);
                Console.WriteLine($"Video Call Zip Files to download: {callsWithVideoCallZipFiles.Count}");

                var before = recCount;
                Console.WriteLine($"Total files downloaded so far (before Video Call Zip file download): {before}");
                // Continues the running total again from the count after screen recordings.
                recCount = VideoCallZipFilesDownLoadProcessor(sw, objFileImageInfo, recCount, totalTasksToProcess, sampleSize, ref madeEstimate, ref lastDownloadObject, listVCZF, callsWithVideoCallZipFiles);
                Console.WriteLine($"Total files downloaded so far: {recCount}");
            }
            else
            {
                var firedOff = _autoEventAllVideoCallZipFilesDownloaded.Set();
                var quickExit = $"No video call zip files found? {firedOff}";
                Console.WriteLine(quickExit);
            }

            // Wait one more time for any downloading to finish.
            Console.WriteLine($"*#*#*#*#*# DownLoadRecordedMediaProcessor(): _autoEventAllVideoCallZipFilesDownloaded.WaitOne - hold for max of 5 minutes *#*#*#*#*#");
            // Waits up to 5 minutes; a timeout is only logged, and the method goes on to the
            // message phase either way.
            var videoCallZipWaitTimedOut = !_autoEventAllVideoCallZipFilesDownloaded.WaitOne(5.Minutes());
            Console.WriteLine($"*#*#*#*#*# DownLoadRecordedMediaProcessor(): _autoEventAllVideoCallZipFilesDownloaded.WaitOne - release {(videoCallZipWaitTimedOut ? "execeed time limit" : "succeeded")} *#*#*#*#*#");

            // Message XML files were written earlier by the fetch phases. Here each one is routed
            // through the download completion handler as if it had been downloaded, so it is
            // counted and indexed like media files.
            if (_totalNumberOfMessagesXmlFilesToDownload > 0)
            {
                #region CHECK FOR MESSAGE RECORDS
                var hasMessages = userMessages.Any();
                var hasRelatedMessages = relatedUserMessages.Any();
                var hasMessageAttachments = userMessageAttachments.Any();
                var hasMessageContentSup = messageContentSup.Any();
                var hasMessageCategoriesLinks = messageCategoriesLinks.Any();
                #endregion CHECK FOR MESSAGE RECORDS

                #region BUILD FILE DOWNLOAD OBJECT
                // One object is reused for every XML file. _downLoadPath starts as a placeholder
                // and is overwritten before each completion call, while _recCount stays at the
                // value it had on entry to this phase.
                var messageXmlDownloadObject = new DownLoadFileObject
                {
                    _rc = new ArchiveWebRefClassic.RecordedCalls(),
                    _downLoadPath = "srfDownLoadPath",
                    _recordingLinkURL = string.Empty,
                    _recCount = recCount,
                    _totalWeDownloadedSuccessfully = 0,
                    _objFII = objFileImageInfo,
                    _srfa = null
                };
                #endregion BUILD FILE DOWNLOAD OBJECT

                // The main messages file uses a single fixed name under _isoDirectoryLayout, so it
                // counts as one file however many messages there are.
                if (hasMessages)
                {
                    var messageFilePath = $"{_isoDirectoryLayout}{GlobalMessagesXmlFileName}";
                    Console.WriteLine($"Message XML: {messageFilePath}");
                    messageXmlDownloadObject._downLoadPath = messageFilePath;
                    FireFakeDownloadCompleteEvent(messageXmlDownloadObject, messageFilePath);
                    Interlocked.Increment(ref recCount);
                }

                if (hasRelatedMessages)
                {
                    // Paths are built from userMessages with each file name prefix, and nulls are
                    // dropped. A message that had no rows of a given kind may therefore yield no
                    // path.
                    var messageFilePaths = GetMessageXmlFilePaths(userMessages, _relatedMessagesXmlFileName).Where(i => i != null);
                    foreach (var messageFilePath in messageFilePaths)
                    {
                        Console.WriteLine($"Related XML: {messageFilePath}");
                        messageXmlDownloadObject._downLoadPath = messageFilePath;
                        FireFakeDownloadCompleteEvent(messageXmlDownloadObject, messageFilePath);
                        Interlocked.Increment(ref recCount);
                    }
                }

                if (hasMessageAttachments)
                {
                    var messageFilePaths = GetMessageXmlFilePaths(userMessages, _messageAttachmentsXmlFileName).Where(i => i != null);
                    foreach (var messageFilePath in messageFilePaths)
                    {
                        Console.WriteLine($"Message Attachments XML: {messageFilePath}");
                        messageXmlDownloadObject._downLoadPath = messageFilePath;
                        FireFakeDownloadCompleteEvent(messageXmlDownloadObject, messageFilePath);
                        Interlocked.Increment(ref recCount);
                    }
                }

                if (hasMessageContentSup)
                {
                    var messageFilePaths = GetMessageXmlFilePaths(userMessages, _messageContentSupXmlFileName).Where(i => i != null);
                    foreach (var messageFilePath in messageFilePaths)
                    {
                        Console.WriteLine($"Message Content Sup XML: {messageFilePath}");
                        messageXmlDownloadObject._downLoadPath = messageFilePath;
                        FireFakeDownloadCompleteEvent(messageXmlDownloadObject, messageFilePath);
                        Interlocked.Increment(ref recCount);
                    }
                }

                if (hasMessageCategoriesLinks)
                {
                    var messageFilePaths = GetMessageXmlFilePaths(userMessages, _messageCategoriesLinkXmlFileName).Where(i => i != null);
                    foreach (var messageFilePath in messageFilePaths)
                    {
                        Console.WriteLine($"Message Category Link XML: {messageFilePath}");
                        messageXmlDownloadObject._downLoadPath = messageFilePath;
                        FireFakeDownloadCompleteEvent(messageXmlDownloadObject, messageFilePath);
                        Interlocked.Increment(ref recCount);
                    }
                }

                // Builds a map from message id to attachment links. When two messages give the
                // same key, the later one replaces the earlier.
                if ((userMessageAttachments != null) && _totalNumberOfMessagesAttachmentsToDownload > 0)
                {
                    var messageAttachmentLinks = new Dictionary<long, List<string>>();

                    // Each message yields a set of key and links pairs, and SelectMany flattens
                    // them into one sequence for the map.
                    foreach (var link in userMessages.Select(GetMessageAttachmentLinksDictionary).SelectMany(links => links))
                    {
                        messageAttachmentLinks[link.Key] = link.Value;
                    }

                    var before = recCount;
                    // The return value is not stored, so recCount is not advanced by attachment
                    // downloads.
                    MessageAttachmentsDownLoadProcessor(sw, objFileImageInfo, before, totalTasksToProcess,
                        sampleSize, ref madeEstimate, userMessageAttachments, messageAttachmentLinks);
                }
            }
            else
            {
                // With no message phase, the handle is set so the wait below returns at once.
                var firedOff = _autoEventAllMessagesFilesDownloaded.Set();
                var quickExit = $"*#*#*#*#*# DownLoadRecordedMediaProcessor(): _autoEventAllMessagesFilesDownloaded.WaitOne - no message attachments found? {firedOff} *#*#*#*#*#";
                Console.WriteLine(quickExit);
            }

            Console.WriteLine($"*#*#*#*#*# DownLoadRecordedMediaProcessor(): _autoEventAllMessagesFilesDownloaded.WaitOne - hold for max of 2 minutes *#*#*#*#*#");
            // Up to 2 minutes for message files. After this, only the overall multi-file wait
            // remains.
            var messageWaitTimedOut = !_autoEventAllMessagesFilesDownloaded.WaitOne(2.Minutes());
            Console.WriteLine($"*#*#*#*#*# DownLoadRecordedMediaProcessor(): _autoEventAllMessageAttachmentFilesDownloaded.WaitOne - release {(messageWaitTimedOut ? "execeed time limit" : "succeeded")} *#*#*#*#*#");

            // lastDownloadObject here is the one updated by reference in the MP3 loop, so it holds
            // the last audio download started, or the caller's object when no call was processed.
            WaitForDownloadsToComplete(objFileImageInfo, lastDownloadObject, totalFilesToDownload);
        }

        /// <summary>
        /// Final wait and bookkeeping: blocks up to 2 minutes for the overall download signal, then
        /// compares the number of indexed files with the expected total and stores the indexed
        /// count on objFileImageInfo.
        /// </summary>
        private static void WaitForDownloadsToComplete(FileImageInfo objFileImageInfo, DownLoadFileObject lastDownloadObject, int totalFilesToDownload)
        {
            Console.WriteLine($"*#*#*#*#*# DownLoadRecordedMediaProcessor(): _autoEventMultiFileDownload.WaitOne - hold for max of 2 minutes *#*#*#*#*#");
            // A timeout is logged but does not stop the method, so the counts below may cover a
            // partial set of downloads.
            var timedOut = !_autoEventMultiFileDownload.WaitOne(2.Minutes());
            Console.WriteLine($"*#*#*#*#*# DownLoadRecordedMediaProcessor(): _autoEventMultiFileDownload.WaitOne - release {(timedOut ? "execeed time limit" : "succeeded")} *#*#*#*#*#");
            Console.WriteLine("Downloaded " + objFileImageInfo.PathsAndFileNames.Count.ToString(CultureInfo.InvariantCulture) + " file(s) for archive into " + objFileImageInfo.ArchiveFileName);

            // The indexed list comes from the last download object's file image info. For example,
            // expecting 10 with 8 indexed logs 2 fewer files than expected.
            if (lastDownloadObject._objFII.ISOIndexFileDetailsList.Count < totalFilesToDownload)
            {
                Console.WriteLine("This is {0} less file(s) than expected...", totalFilesToDownload - lastDownloadObject._objFII.ISOIndexFileDetailsList.Count);
                Console.WriteLine("Review event viewer starting at {0} for more details...", DateTime.Now.ToString(CultureInfo.InvariantCulture));
            }

            // ItemCount is the number of files actually indexed, not the number expected.
            objFileImageInfo.ItemCount = lastDownloadObject._objFII.ISOIndexFileDetailsList.Count;
            objFileImageInfo.UseObjectDates = false;
        }

        /// <summary>
        /// Sends a file that already exists on disk through the same completion path as a real web
        /// download.
        /// </summary>
        private static void FireFakeDownloadCompleteEvent(DownLoadFileObject localMessageDownloadObject, string xmlDownLoadPath)
        {
            // The event args carry no error, no cancellation, and the download object as user
            // state, so the handler treats the call as a successful download to xmlDownLoadPath.
            WcDownloadFileCompleted(new ArchiveWebClient(),
                new AsyncCompletedEventArgs(null, false, localMessageDownloadObject), xmlDownLoadPath);
        }

        /// <summary>
        /// Starts one asynchronous download per call that has a recording location, throttled by a
        /// maximum number of concurrent downloads. It also sorts calls into the screen recording
        /// and video zip lists for the later phases. It returns the number of downloads started.
        /// </summary>
        private static int MP3DownLoadProcessor(Stopwatch sw,
            FileImageInfo objFileImageInfo,
            ArchiveWebRefClassic.RecordedCalls[] calls,
            int totalTasksToProcess,
            int sampleSize,
            ref bool madeEstimate,
            ref DownLoadFileObject lastDownloadObject,
            List<ArchiveWebRefClassic.ScreenRecordingForArchival> listSRFA,
            List<ArchiveWebRefClassic.RecordedCalls> listCallsWithScreenRecordings,
            List<VideoCallZipFile> listVCZF,
            List<ArchiveWebRefClassic.RecordedCalls> listCallsWithVideoCallZipFiles)
        {
            // Resets the concurrency counter that the throttle check below reads.
            _currentDownloadFileCount = 0;
            var recCount = 0;

            // A null array returns 0 without touching the lists or lastDownloadObject.
            if (calls == null) return recCount;

            #region LOOP TO DOWNLOAD EACH *.MP3 FILE
            foreach (var rc in calls)
            {
                if (rc == null) continue;
                
                // When the limit is reached, this blocks with no timeout until another part of the
                // program signals that a slot is free.
                if (_currentDownloadFileCount >= _maxDownloadFileCount) _autoEventMaxMultiFileDownloadExceeded.WaitOne();

                var srfa = GetScreenRecordingByCallId(listSRFA, rc.CallID);

                // Screen recording matching happens before the audio location check, so a call
                // without an audio file can still have its screen recording downloaded later.
                if (srfa != null && !string.IsNullOrEmpty(srfa.RecordingFileLocation))
                {
                    listCallsWithScreenRecordings.Add(rc);
                }

                var vczf = GetVideoCallZipFileByCallId(listVCZF, rc.CallID);

                if (vczf != null && !string.IsNullOrEmpty(vczf.ZipFileLocation))
                {
                    listCallsWithVideoCallZipFiles.Add(rc);
                }

                // Calls with no recording location start no download and do not raise recCount.
                if (string.IsNullOrEmpty(rc.RecordingFileLocation)) continue;
                var archiveDownLoadPath = _isoDirectoryLayout + GetRecordingFileName(rc.RecordingFileLocation);

                // Without a link, no download starts, but the completion handler still runs, with
                // null event args and an empty path, under _downloadPadLock.
                if (string.IsNullOrEmpty(rc.RecordingFileLink))
                {
                    lock (_downloadPadLock)
                    {
                        var result = $"RecordingFileLink property not found for \"{archiveDownLoadPath}\"; this issue suggests that there is a version mismatch between the web service request and the SmartRecord endpoint...";
                        Console.WriteLine(result);

                        WcDownloadFileCompleted(new ArchiveWebClient(), null, "");
                    }
                    continue;
                }

                // The URL comes from ArchiveExternalLink with the eid parameter adjusted, not from
                // RecordingFileLink, which is only checked for presence above.
                var recordingUrl = UpdatePathForBackCompatibility(rc.ArchiveExternalLink, "eid");

                // _totalWeDownloadedSuccessfully takes the incremented count, so the first
                // download started gets 1, the second 2, and so on.
                var localMp3Obj = new DownLoadFileObject
                {
                    _rc = rc,
                    _downLoadPath = archiveDownLoadPath,
                    _recordingLinkURL = recordingUrl,
                    _objFII = objFileImageInfo,
                    _totalWeDownloadedSuccessfully = Interlocked.Increment(ref recCount),
                    _srfa = srfa,
                    _vczf = vczf
                };

                lock (localMp3Obj)
                {
                    // The caller's reference ends up pointing at the last download started, which
                    // WaitForDownloadsToComplete reads.
                    lastDownloadObject = localMp3Obj;
                } // End lock() statement

                // The download is started asynchronously and its start is counted against the
                // path; the loop does not wait for it to finish.
                CountDownLoadStart(StartFileDownLoad(localMp3Obj, 120000), archiveDownLoadPath);
                ReportEstimate(sw, totalTasksToProcess, sampleSize, ref madeEstimate, recCount);
            } // END OF FOREACH LOOP
            #endregion LOOP TO DOWNLOAD EACH *.MP3 FILE

            // The count covers only calls whose download was started, not calls skipped for a
            // missing location or link.
            return recCount;
        }
        #endregion INSURE THAT MAIN THREAD WAITS FOR ARCHIVE DATA TO PRODUCE ISO
    }
}
