/*
 * Fetches archive records from the web service and prepares them for download: recorded calls,
 * screen recordings, SMS messages and their related messages, attachments, search content and
 * category links. Each Get method sets up a local attempts counter and done flag and passes them
 * by ref, with the target array, to a matching Populate helper that fills the array. It then logs
 * each non-null record and the array length to the console. The call path also builds the video
 * call zip list and drops calls without a recording location, and the screen-recording path takes
 * the calls array and zip list as inputs to drop and count videos with no matching audio. Static
 * counters of records with no file location are reset at the start of the call fetch and
 * incremented here, and _screenRecordingDownloadZip and _username shape the links built by
 * UpdatePathForBackCompatibility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading;
using System.Data;
using System.IO;
using System.Web;
using PelroNo;
using ArchiveWebRefClassic = PelroNo.ArchiveWebRefClassic;
using System.Web.Services.Protocols;
using System.Security.Cryptography;
using Itenso.TimePeriod;

namespace GarmeTor
{
    internal partial class Program
    {
        /// <summary>
        /// Loads the calls with IDs between minCallId and maxCallId through
        /// PopulateCallsArrayObjectByCallID and logs each one. It adds a zip entry for every call
        /// flagged with video, then drops duplicates and calls without a recording location. The
        /// returned array may be a different array from the one passed in, or null. Because
        /// videoCallZipFiles is ref, the caller sees the rebuilt zip array.
        /// </summary>
        private static ArchiveWebRefClassic.RecordedCalls[] GetRecordedCallDataFromWebServer(FileImageInfo objFileImageInfo,
                                                                                             ArchiveWebRefClassic.ArchiveWS objArchiveWebService,
                                                                                             ArchiveWebRefClassic.RecordedCalls[] calls, long minCallId,
                                                                                             long maxCallId, int totalCountOfAudioRecordsThatMatchCriteria,
                                                                                             int totalCountOfVideoCallsThatMatchCriteria,
                                                                                             ref VideoCallZipFile[] videoCallZipFiles)
        {

            #region Initialize Variables

            // attempts and done are only initial values; the Populate helper receives them by ref
            // and may change them. countWithRecording is never changed here, so
            // ProcessAudioDuplicates always gets 0.
            var attempts = 0;
            var done = false;
            var countWithRecording = 0;
            var hasVideoFiles = false;

            // The chained assignment zeroes all four static counters, including the
            // screen-recording counter that GetScreenRecordingVideoFromWebServer increments.
            // Running this after the screen-recording fetch would wipe that count.
            _countOfScreenRecordingWithNoRecordingFileLocation = _countOfAudioWithNoRecordingFileLocation = _screenRecordingsToDownLoadCount = _countVideoCallZipFilesExpectedToDownLoad = 0;

            #endregion


            #region Populate CallsArray Object by CallID

            // calls is passed by ref, so the helper can replace the array or leave it null, which
            // is why the null check follows.
            PopulateCallsArrayObjectByCallID(objFileImageInfo, objArchiveWebService,
                                                     ref attempts,
                                                     ref done,
                                                     ref calls, minCallId, maxCallId,
                                                     totalCountOfAudioRecordsThatMatchCriteria);

            #endregion

            #region If Call Array object exists
            if (calls != null)
            {
                Console.WriteLine("CallsArray count: {0}", calls.Length);

                // Counts only calls that pass the location/video test below, and is used as the
                // Rec number in the log.
                var recordCntBasedOnHasRecordingFileLocation = 0;
                // The incoming zip list is copied so the new entries are built on a separate list.
                // videoCallZipFiles is replaced only at the end, and only when at least one call
                // has video; otherwise it keeps the incoming entries.
                var tempVideoCallZipFilesToProcessList = videoCallZipFiles == null
                                                             ? new List<VideoCallZipFile>().ToArray()
                                                             : videoCallZipFiles.ToArray();
                // This List is what PopulateVideoCallZipFileArray appends to. It starts with the
                // incoming entries, so the rebuilt array holds the old entries followed by the new
                // ones.
                var finalProcessedVideoCallZipFilesToProcessTempList =
                    new List<VideoCallZipFile>(tempVideoCallZipFilesToProcessList);

                // Iterates over a ToList snapshot of the array; calls itself is reassigned only
                // after the loop.
                foreach (var call in calls.ToList())
                {
                    // A call counts as missing only when it has neither a location nor a video
                    // flag. A video call with an empty location still gets a zip entry, whose name
                    // is then generated from its CallGuid.
                    if (string.IsNullOrEmpty(call.RecordingFileLocation) && !call.HasVideoRecordingFile)
                    {
                        // sync up count with PopulateCallsArrayObjectByCallID
                        Interlocked.Increment(ref _countOfAudioWithNoRecordingFileLocation);
                        Console.WriteLine("Audio: RecordingFileLocation not found or there is no video file for {0}  ", call.CallID);
                    }
                    else
                    {
                        // Format slots are out of order: {0} is the counter and {2} the CallID,
                        // both zero-padded to seven digits, e.g. 42 prints as 0000042.
                        Console.WriteLine(string.Format("[Rec: {0:D7}, CallID: {2:D7}] {1}, HasVideoRecordingFile: {3}",
                                                        Interlocked.Increment(ref recordCntBasedOnHasRecordingFileLocation),
                                                        GetRecordingFileName(call.RecordingFileLocation),
                                                        call.CallID, call.HasVideoRecordingFile));

                        if (call.HasVideoRecordingFile)
                        {
                            hasVideoFiles = true;
                            // Appends exactly one entry per video call, unless building it throws,
                            // in which case nothing is appended.
                            PopulateVideoCallZipFileArray(call,
                                                          finalProcessedVideoCallZipFilesToProcessTempList);
                        }
                    }
                }
                // Duplicate and location filtering run after the loop, so the log and the zip list
                // above saw every returned call, including ones removed here.
                ProcessAudioDuplicates(countWithRecording, ref calls);
                RemoveAllRecordsWithNoRecordingFileLocation(ref calls);
                if (hasVideoFiles)
                {
                    // FindAll drops null entries, and ConvertAll builds fresh VideoCallZipFile
                    // objects. Only CallId, DownloadFileName and ZipFileLocation are copied; any
                    // other property is left at its default.
                    videoCallZipFiles = finalProcessedVideoCallZipFilesToProcessTempList.FindAll(i => i != null).ConvertAll(
                        i => new VideoCallZipFile()
                                 {
                                     CallId = i.CallId,
                                     DownloadFileName = i.DownloadFileName,
                                     ZipFileLocation = i.ZipFileLocation
                                 }).ToArray();
                    Console.WriteLine("Expected VideoCallArray Count: {0}", totalCountOfVideoCallsThatMatchCriteria);
                    // The actual count includes entries that came in through videoCallZipFiles, so
                    // it can exceed the expected count even when every video call was found.
                    Console.WriteLine("Actual VideoCallArray Count: {0}", videoCallZipFiles.Length);
                }
                else
                    videoCallZipFiles = tempVideoCallZipFilesToProcessList;
            }
            else
            {
                Console.WriteLine("CallsArray object is null...");
            }
            #endregion

            // Returns the filtered array, or null if the helper produced none.
            return calls;
        }

        /// <summary>
        /// Builds one zip download entry for a video call and appends it to the caller's list.
        /// </summary>
        private static void PopulateVideoCallZipFileArray(ArchiveWebRefClassic.RecordedCalls callRecord,
                                                          List<VideoCallZipFile> videoCallZipFilesList)

        {

            // If anything throws before Add, for instance Trim in UpdatePathForBackCompatibility
            // when ArchiveExternalLink is null, the list is left unchanged. The error is logged
            // and shown, and the caller's loop goes on with the next call.
            try
            {
                // With a location such as "D:\rec\abc.wav" the name is "abc", giving "abc.zip".
                // Without one, the name is the CallGuid, a dash and Path.GetRandomFileName(),
                // which itself contains a dot. The result then looks like
                // "{guid}-xxxxxxxx.xxx.zip" and differs on every run.
                var fileNameNoExtension = !string.IsNullOrEmpty(callRecord.RecordingFileLocation)
                                              ? Path.GetFileNameWithoutExtension(callRecord.RecordingFileLocation)
                                              : string.Format("{0}-{1}", callRecord.CallGuid, Path.GetRandomFileName());
                videoCallZipFilesList.Add(
                    new VideoCallZipFile()
                        {
                            CallId = callRecord.CallID,
                            DownloadFileName = fileNameNoExtension + ".zip",
                            ZipFileLocation =
                                UpdatePathForBackCompatibility(callRecord.ArchiveExternalLink, "vczfid")
                        });
                // Reads the entry back through Last(), so the CallId printed in slot 2 and
                // callRecord.CallID in slot 3 should be the same value.
                Console.WriteLine("Added video call file location '{0}' and download file name '{1}' for callID '{2}:{3}'", videoCallZipFilesList.Last().ZipFileLocation, videoCallZipFilesList.Last().DownloadFileName, videoCallZipFilesList.Last().CallId, callRecord.CallID);

            }
            catch (Exception ex)
            {
                Console.WriteLine(ErrorMessageString(ex));
                var appErrorMessage = string.Format("An error occurred while running this application.\nError Msg: {0}\nInner Exception: {1}",
                                                    ex.Message, ex.InnerException);
                DisplayError(appErrorMessage, false);

            }
        }

        /// <summary>
        /// Rewrites a link in fixed steps. It trims, renames "rcd=" (an ordinal, case-sensitive
        /// match that also hits longer names ending in "rcd="), strips every double quote and turns
        /// "TildeCode" into "~". It then maps "userportal" to "callrecorder" and "&amp;srf=" to
        /// "&amp;scr=", both case-insensitively. With the default rcdParam the first Replace
        /// changes nothing. Example with "vczfid": "get?rcd=5&amp;srf=1" becomes
        /// "get?vczfid=5&amp;scr=1".
        /// </summary>
        public static string UpdatePathForBackCompatibility(string path, string rcdParam = "rcd")
        {
            // Trim runs before the quotes are removed, so whitespace inside surrounding quotes
            // survives, e.g. "\" a \"" ends as " a ".
            path = path.Trim().Replace("rcd=", rcdParam + "=").Replace("\"", string.Empty).Replace("TildeCode", "~");
            path = Regex.Replace(path, "userportal", "callrecorder", RegexOptions.IgnoreCase);
            path = Regex.Replace(path, @"\&srf\=", "&scr=", RegexOptions.IgnoreCase);
            // In zip mode "?sid=" becomes "?sidz=", and "&u=" plus the user name is appended to
            // every path, even one without "?sid=" or without any query string.
            if (_screenRecordingDownloadZip)
            {
                path = Regex.Replace(path, @"\?sid=", "?sidz=", RegexOptions.IgnoreCase) + "&u=" + _username;
            }


            return path;
        }

        /// <summary>
        /// Loads the screen recordings with IDs between the two bounds and logs each one, then
        /// removes duplicates, recordings with no file location and recordings with no matching
        /// audio in calls. The orphan count only lowers the number logged as actual. The returned
        /// array is whatever the removal helpers leave.
        /// </summary>
        private static ArchiveWebRefClassic.ScreenRecordingForArchival[] GetScreenRecordingVideoFromWebServer(FileImageInfo objFileImageInfo,
                                                                                                              ArchiveWebRefClassic.ArchiveWS objArchiveWebService,
                                                                                                              ArchiveWebRefClassic.ScreenRecordingForArchival[] videos,
                                                                                                              ArchiveWebRefClassic.RecordedCalls[] calls,
                                                                                                              long minScreenRecordingId, long maxScreenRecordingId,
                                                                                                              int totalCountOfVideoRecordsThatMatchCriteria,
                                                                                                              VideoCallZipFile[] videoCallZipFiles)
        {
            #region Get Video from Web Server

            var attempts = 0;
            // Never changed, so ProcessVideoDuplicates always receives 0.
            var countWithRecording = 0;
            var done = false;

            PopulateScreenRecordingVideoArrayObjectByScreenRecordingId(objFileImageInfo,
                                                                                   objArchiveWebService,
                                                                                   totalCountOfVideoRecordsThatMatchCriteria,
                                                                                   minScreenRecordingId,
                                                                                   maxScreenRecordingId,
                                                                                   ref attempts,
                                                                                   ref done,
                                                                                   ref videos);
            if (videos != null)
            {
                Console.WriteLine("Expected ScreenRecordingVideoArray Count: {0}", videos.Length);
                int recordCntBasedOnRecordingFileLocation = 0;

                foreach (var screenRecordingVideo in videos.ToList())
                {
                    // Only null is counted as missing here, while the removal step below also
                    // drops empty strings. An empty location is therefore logged as a normal
                    // record, then removed without being counted.
                    if (screenRecordingVideo.RecordingFileLocation == null)
                    {
                        Interlocked.Increment(ref _countOfScreenRecordingWithNoRecordingFileLocation);
                        Console.WriteLine("Video: RecordingFileLocation not found for {0}", screenRecordingVideo.CallId);
                    }
                    else
                    {
                        // Prints the text after the last backslash, e.g. "D:\v\123.mp4" gives
                        // "123.mp4". With no backslash, LastIndexOf returns -1 and +1 gives 0, so
                        // the whole string prints. Unlike the call log, the Rec number here is not
                        // padded.
                        Console.WriteLine("[Rec: {0}, CallID: {2}] {1}", Interlocked.Increment(ref recordCntBasedOnRecordingFileLocation),
                                          screenRecordingVideo.RecordingFileLocation.Substring(screenRecordingVideo.RecordingFileLocation
                                                                                                   .LastIndexOf("\\",
                                                                                                                StringComparison.
                                                                                                                    Ordinal) + 1),
                                          screenRecordingVideo.CallId);
                    }
                }

                // Order matters: duplicates go first, then missing locations, then recordings
                // whose CallId has no match in calls. The orphan count is taken on what remains.
                ProcessVideoDuplicates(countWithRecording, ref videos);

                RemoveAllScreenRecordingsWithNoRecordingFileLocation(ref videos);
                RemoveAllScreenRecordingsWithNoMatchingAudio(ref videos, calls);
                var orphanedVideoCount = CountOfOrphanedVideos(calls, videos, videoCallZipFiles);
                Console.WriteLine("Actual ScreenRecordingVideoArray Count: {0}",
                                  (videos.Length - orphanedVideoCount));
            }
            else
            {
                Console.WriteLine("ScreenRecordingVideoArray object is null...");
            }

            #endregion
            return videos;
        }

        /// <summary>
        /// Loads SMS messages with IDs between the two bounds through
        /// PopulateSmsMessageArrayObjectByMessageId and logs the sender and receiver of each.
        /// </summary>
        private static ArchiveWebRefClassic.Message[] GetMessagesFromWebServer(FileImageInfo objFileImageInfo, ArchiveWebRefClassic.ArchiveWS objArchiveWebService, ArchiveWebRefClassic.Message[] userMessages, long minSmsMessageId, long maxSmsMessageId, int totalCountOfSmsMessagesThatMatchCriteria)
        {
            #region Get SMS Messages from Web Server

            var attempts = 0;
            var done = false;
          
            PopulateSmsMessageArrayObjectByMessageId(objFileImageInfo,
                                                                     objArchiveWebService,
                                                                     totalCountOfSmsMessagesThatMatchCriteria,
                                                                     minSmsMessageId,
                                                                     maxSmsMessageId,
                                                                     ref attempts,
                                                                     ref done,
                                                                     ref userMessages);
            if (userMessages != null)
            {
                Console.WriteLine("Expected UserMessages Count: {0}", userMessages.Length);
                var recordCntBasedOnMessageId = 0;
                // Null elements are skipped in the log but still counted by Length, so the
                // "Actual" figure can exceed the number of lines printed.
                foreach(var m in userMessages.ToList().Where(s=>s!=null))
                {
                    Console.WriteLine("[Rec: {0:D7}] {1}", Interlocked.Increment(ref recordCntBasedOnMessageId), "FromNumber:" + m.FromNumber + " -- FromDisplay:" + m.FromDisplay + " -- ToNumber:" + m.ToNumber + " -- ToDisplay:" + m.ToDisplay);
                }
                // The decimal cast changes only the type passed to the formatter, not the number
                // shown.
                Console.WriteLine("Actual UserMessages Count: {0}", (decimal)userMessages.Length);
            }
            else
            {
                // Any null result gets this message, whatever the reason the helper left the array
                // null.
                Console.WriteLine("Do not download messages with this run...");
            }
            #endregion
            return userMessages;
        }
        /// <summary>
        /// Loads messages related to userMessages. userMessages is passed on by ref, but here it is
        /// a plain parameter, so any change the helper makes to it stays inside this method. Only
        /// relatedUserMessages is returned.
        /// </summary>
        private static ArchiveWebRefClassic.Message[] GetRelatedMessagesFromWebServer(FileImageInfo objFileImageInfo, ArchiveWebRefClassic.ArchiveWS objArchiveWebService, ArchiveWebRefClassic.Message[] userMessages, ArchiveWebRefClassic.Message[] relatedUserMessages)
        {

            #region Get Related Messages Info from Web Server

            var attempts = 0;
            var done = false;

            PopulateRelatedMessagesArrayObject(objFileImageInfo,
                                                                     objArchiveWebService,
                                                                     ref attempts,
                                                                     ref done,
                                                                     ref userMessages,
                                                                     ref relatedUserMessages);
            if (relatedUserMessages != null)
            {
                Console.WriteLine("Expected RelatedUserMessages Count: {0}", relatedUserMessages.Length);
                var recordCntBasedOnMessageId = 0;
                foreach (var m in relatedUserMessages.ToList().Where(s => s != null))
                {
                    // Slot {1} is the MessageID padded to seven digits, and the record counter
                    // skips null elements.
                    Console.WriteLine("[Rec: {0:D7}, MessageId: {1:D7}] {2}", Interlocked.Increment(ref recordCntBasedOnMessageId), m.MessageID, "FromNumber:" + m.FromNumber + " -- FromDisplay:" + m.FromDisplay + " -- ToNumber:" + m.ToNumber + " -- ToDisplay:" + m.ToDisplay);
                }
                Console.WriteLine("Actual RelatedUserMessages Count: {0}", (decimal)relatedUserMessages.Length);
            }
            else
            {
                Console.WriteLine("Do not download messages with this run...");
            }
            #endregion
            return relatedUserMessages;
        }
        /// <summary>
        /// Loads attachment records for userMessages and logs each attachment's file location with
        /// its MessageId. As in the related-messages fetch, changes the helper makes to
        /// userMessages are not seen by the caller.
        /// </summary>
        private static ArchiveWebRefClassic.MessageAttachment[] GetMessageAttachmentsFromWebServer(FileImageInfo objFileImageInfo, ArchiveWebRefClassic.ArchiveWS objArchiveWebService, ArchiveWebRefClassic.Message[] userMessages, ArchiveWebRefClassic.MessageAttachment[] userMessageAttachments)
        {

            #region Get Message Attachments Info from Web Server

            var attempts = 0;
            var done = false;

            #endregion

            #region Populate Message Attachments Info

            PopulateMessagesAttachmentsArrayObject(objFileImageInfo,
                                                                     objArchiveWebService,
                                                                     ref attempts,
                                                                     ref done,
                                                                     ref userMessages,
                                                                     ref userMessageAttachments);

            #endregion

            #region If User Messages Object Exists
            if (userMessageAttachments != null)
            {
                Console.WriteLine("Expected UserMessageAttachments Count: {0}", userMessageAttachments.Length);
                var recordCntBasedOnMessageId = 0;
                foreach (var m in userMessageAttachments.ToList().Where(s => s != null))
                {
                    // Slot {2} is the MessageId and slot {1} the file location; the slots are
                    // printed out of order on purpose of the format string.
                    Console.WriteLine("[Rec: {0:D7}, MessageId: {2:D7}] {1}", Interlocked.Increment(ref recordCntBasedOnMessageId), m.MessageAttachmentFileLocation, m.MessageId);
                }
                Console.WriteLine("Actual UserMessageAttachments Count: {0}", (decimal)userMessageAttachments.Length);

            }
            else
            {
                Console.WriteLine("Do not download messages with this run...");
            }
            #endregion
            return userMessageAttachments;
        }
        /// <summary>
        /// Loads the search-content records for userMessages and logs them sorted by
        /// MessageContentId.
        /// </summary>
        private static ArchiveWebRefClassic.MessageContentSupWS[] GetMessageContentSupFromWebServer(FileImageInfo objFileImageInfo, ArchiveWebRefClassic.ArchiveWS objArchiveWebService, ArchiveWebRefClassic.Message[] userMessages, ArchiveWebRefClassic.MessageContentSupWS[] messageContentSup)
        {

            #region Get userMessages Content Sup Info from Web Server

            var attempts = 0;
            var done = false;

            #endregion

            #region Populate User Messages Attachments Info

            PopulateMessageContentSupArrayObject(objFileImageInfo,
                                                                     objArchiveWebService,
                                                                     ref attempts,
                                                                     ref done,
                                                                     ref userMessages,
                                                                     ref messageContentSup);

            #endregion

            #region If User Messages Content Sup Object Exists
            if (messageContentSup != null)
            {
                // The sort works on this copy for display only, so the returned array keeps the
                // order the helper produced.
                var consolidatedResults = messageContentSup.ToArray();

                #region Sort and Display to Console

                Console.WriteLine("Expected MessageContentSup Count: {0}", messageContentSup.Length);
                var recordCntBasedOnMessageId = 0;
                // Nulls are filtered before OrderBy, which would otherwise fail reading
                // MessageContentId from a null element.
                foreach (var m in consolidatedResults.Where(i => i != null).OrderBy(i => i.MessageContentId).ToList())
                {
                    Console.WriteLine("[Rec: {0:D7}, MessageContentId: {1:D7}] {2}", Interlocked.Increment(ref recordCntBasedOnMessageId),
                                      m.MessageContentId, m.MessageSearchContent);
                }
                Console.WriteLine("Actual MessageContentSup Count: {0}", (decimal)messageContentSup.Length);

                #endregion
            }
            else
            {
                Console.WriteLine("Do not download messages with this run...");
            }
            #endregion
            return messageContentSup;
        }
        /// <summary>
        /// Loads the category links for userMessages and logs each link ID with its message ID.
        /// Changes the helper makes to userMessages stay local to this method.
        /// </summary>
        private static ArchiveWebRefClassic.MessageCategoriesLink[] GetMessageCategoryLinks(FileImageInfo objFileImageInfo, ArchiveWebRefClassic.ArchiveWS objArchiveWebService, ArchiveWebRefClassic.Message[] userMessages, ArchiveWebRefClassic.MessageCategoriesLink[] messageCategoriesLinks)
        {

            #region Get messageCategoriesLink Content Sup Info from Web Server

            var attempts = 0;
            var done = false;

            #endregion

            #region Populate User Messages Attachments Info

            PopulateMessageCategoriesLinkArrayObject(objFileImageInfo,
                                                                     objArchiveWebService,
                                                                     ref attempts,
                                                                     ref done,
                                                                     ref userMessages,
                                                                     ref messageCategoriesLinks);

            #endregion

            #region If User Messages Content Sup Object Exists
            if (messageCategoriesLinks != null)
            {
                Console.WriteLine("Expected MessageCategoriesLink Count: {0}", messageCategoriesLinks.Length);
                var recordCntBasedOnMessageId = 0;

                foreach (var m in messageCategoriesLinks.ToList().Where(s => s != null))
                {
                    // Slot {1} is the MessageCategoryLinkID and slot {2} the MessageId padded to
                    // seven digits.
                    Console.WriteLine("[Rec: {0:D7}, MessageId: {2:D7}] {1}", Interlocked.Increment(ref recordCntBasedOnMessageId), m.MessageCategoryLinkID, m.MessageId);
                }
                Console.WriteLine("Actual MessageCategoriesLink Count: {0}", (decimal)messageCategoriesLinks.Length);

            }
            else
            {
                Console.WriteLine("Do not download messages with this run...");
            }
            #endregion
            return messageCategoriesLinks;
        }

        #region RemoveAllScreenRecordingsWithNoRecordingFileLocation

        /// <summary>
        /// Replaces the array with copies of only those recordings whose RecordingFileLocation is
        /// neither null nor empty.
        /// </summary>
        private static void RemoveAllScreenRecordingsWithNoRecordingFileLocation(ref ArchiveWebRefClassic.ScreenRecordingForArchival[] screenRecordingVideoArray)
        {
            var screenRecordingVideoArrayList = screenRecordingVideoArray
                .ToList()
                .Select(v => new
                     {
                         v,
                         recordingFileLocation = v.RecordingFileLocation
                     })
                    .Where(e => !string.IsNullOrEmpty(e.recordingFileLocation))
                    .Select(e => e.v)
                .ToList();

            // If no recording has a location, the array is left exactly as it came in, so an
            // all-empty input keeps its records instead of becoming an empty array.
            if (screenRecordingVideoArrayList.Any())
            {
                var processedScreenRecordingVideoArrayList = new List<ArchiveWebRefClassic.ScreenRecordingForArchival>(screenRecordingVideoArray)
                    .Where(rfl => !string.IsNullOrEmpty(rfl.RecordingFileLocation))
                    .ToList();

                if (processedScreenRecordingVideoArrayList.Any())
                {
                    // Each kept recording is rebuilt from 19 copied properties. Any property of
                    // ScreenRecordingForArchival not listed here gets its default in the new
                    // array.
                    screenRecordingVideoArray =
                        processedScreenRecordingVideoArrayList.FindAll(i => i != null).ConvertAll(
                            i => new ArchiveWebRefClassic.ScreenRecordingForArchival()
                            {
                                AudioPosition = i.AudioPosition,
                                CallId = i.CallId,
                                Comments = i.Comments,
                                ContentLength = i.ContentLength,
                                DiskSize = i.DiskSize,
                                Duration = i.Duration,
                                EmployeeId = i.EmployeeId,
                                EndPos = i.EndPos,
                                EndTime = i.EndTime,
                                MD5Hash = i.MD5Hash,
                                MovieFileLocation = i.MovieFileLocation,
                                RecordingExpires = i.RecordingExpires,
                                RecordingFileLocation = i.RecordingFileLocation,
                                RecordingGuid = i.RecordingGuid,
                                RecordingId = i.RecordingId,
                                ScreenRecordingVideoLink = i.ScreenRecordingVideoLink,
                                StartPos = i.StartPos,
                                StartTime = i.StartTime,
                                ToDelete = i.ToDelete
                            }).ToArray();
                }
                if (screenRecordingVideoArray != null)
                {
                    // Logged only when filtering took place, since this block is skipped when no
                    // recording has a location.
                    Console.WriteLine("2. New ScreenRecordingVideoArray List Count: " + screenRecordingVideoArray.Length);
                }
            }
        }
        #endregion
    }
}
