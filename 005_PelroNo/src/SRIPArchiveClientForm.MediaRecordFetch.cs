/*
 * Fetches call, screen-recording and text-message records from the archive web service for an
 * export and leaves them in the form's shared fields WsSqlRecordedCalls, WsSqlVideoCallZipFiles,
 * WsSqlScreenRecordingVideo and WsSqlMessages. Each Get...FromWebServer method calls a Populate...
 * helper to fill its field, walks a snapshot of that field to log each record, and checks the
 * shared cancellation flag before every record; it returns false only on cancellation and true
 * otherwise. The screen-recording pass reads WsSqlRecordedCalls to drop recordings whose call has
 * no audio record, so it relies on the call data being fetched first. Every method logs its entry
 * and exit, most with elapsed time.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace PelroNo {
    public partial class SRIPArchiveClientForm : Form {
        #region Code to get the data to export

        /// <summary>
        /// The attempts value is passed on by reference to the populate helper, but it arrives here
        /// by value, so the caller never sees how many attempts were used; done, by contrast, is
        /// shared with the caller. audioDuplicates comes back as whatever ProcessAudioDuplicates
        /// returns.
        /// </summary>
        private bool GetRecordedCallDataFromWebServer(BackgroundWorker localBackgroundWorker, ArchiveWebRefClassic.ArchiveWS classicArchiveWS, ref int audioDuplicates, ref bool done, int attempts, int totalCountOfRecordsThatMatchSearchCriteria, long minCallID, long maxCallID, int totalCountOfVideoCallsThatMatchCriteria) {
            var method = MethodBase.GetCurrentMethod().Name;
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            Log.LogWrite(string.Format("Enter {0}()...", method));
            var somethngToZip = false;
            try {
                // Fills WsSqlRecordedCalls from the web service using the min and max call IDs and
                // the expected record count.
                PopulateCallsArrayObjectByCallID(localBackgroundWorker, classicArchiveWS, ref attempts, ref done, totalCountOfRecordsThatMatchSearchCriteria, minCallID, maxCallID);
                // Resets the zip list before copying it below, so the working list always starts
                // empty and entries from an earlier run never carry over; on cancellation the
                // field is left as this empty array.
                WsSqlVideoCallZipFiles = new VideoCallZipFile[0];
                if (WsSqlRecordedCalls != null) {
                    Log.LogWrite(string.Format("Initial CallsArray count: {0}", WsSqlRecordedCalls.Length));
                    var localSqlByCallIdRec = 0;
                    // The loop works on a copy because ProcessAudioDuplicates and
                    // RemoveAllRecordsWithNoRecordingFileLocation replace the field afterwards;
                    // the null branch cannot run here because of the check above.
                    var callsArray = WsSqlRecordedCalls == null ? new List<ArchiveWebRefClassic.RecordedCalls>().ToArray() : WsSqlRecordedCalls.ToArray();
                    var localVideoCallZipFileArray = WsSqlVideoCallZipFiles == null ? new List<VideoCallZipFile>().ToArray() : WsSqlVideoCallZipFiles.ToArray();
                    var localVideoCallZipFileList = new List<VideoCallZipFile>(localVideoCallZipFileArray);
                    foreach (var callRecord in callsArray) {
                        if (ArcStateItems._cancellationPendingWebService) {
                            Log.LogWrite(string.Format("Canceled web service request for data..."));
                            return false;
                        }
                        // A record counts as missing its file only when it has no location and no
                        // video; a video call with an empty location goes to the else branch and
                        // still gets a zip entry, named from its GUID.
                        if (string.IsNullOrEmpty(callRecord.RecordingFileLocation) && callRecord.HasVideoRecordingFile.Equals(false)) {
                            Interlocked.Increment(ref ArcStateItems._countAudioWithNoRecordingFileLocation);
                            Log.LogWrite(string.Format("Audio: RecordingFileLocation ({1}) not found for {0} or there is no video file", callRecord.CallID, callRecord.RecordingFileLink));
                        }
                        else {
                            // The record number counts only records that have a file or a video,
                            // so it can trail the position in the array.
                            Log.LogWrite(string.Format("[Rec: {0:D7}, CallID: {2:D7}] {1}, HasVideoRecordingFile: {3}", Interlocked.Increment(ref localSqlByCallIdRec), GetRecordingFileName(callRecord.RecordingFileLocation), callRecord.CallID, callRecord.HasVideoRecordingFile));
                            if (callRecord.HasVideoRecordingFile) {
                                somethngToZip = true;
                                PopulateVideoCallZipFileArray(callRecord, localVideoCallZipFileList);
                            }
                        }
                    }
                    // Duplicates are handled before records without a location are removed, so the
                    // "Actual" count logged next reflects both steps, while the counter kept above
                    // is not changed by either.
                    audioDuplicates = ProcessAudioDuplicates(audioDuplicates);
                    RemoveAllRecordsWithNoRecordingFileLocation();
                    Log.LogWrite(string.Format("Actual CallsArray Count: {0}", WsSqlRecordedCalls.Length));
                    if (somethngToZip) {
                        // Null entries are dropped and each remaining entry is copied into a new
                        // VideoCallZipFile before the array is stored.
                        WsSqlVideoCallZipFiles = localVideoCallZipFileList.FindAll(i => i != null).ConvertAll(i => new VideoCallZipFile { CallId = i.CallId, DownloadFileName = i.DownloadFileName, ZipFileLocation = i.ZipFileLocation }).ToArray();
                        Log.LogWrite(string.Format("Expected VideoCallArray Count: {0}", totalCountOfVideoCallsThatMatchCriteria));
                        Log.LogWrite(string.Format("Actual VideoCallArray Count: {0}", WsSqlVideoCallZipFiles.Length));
                    }
                    // With no video calls the field ends as null rather than an empty array, so
                    // later readers must check for null.
                    if (somethngToZip.Equals(false))
                        WsSqlVideoCallZipFiles = null;
                }
                else {
                    Log.LogWrite(string.Format("CallsArray object is null..."));
                }
            } finally {
                Log.LogWrite(string.Format("Exit {0}()...{1}", method, FormatElapsedTime(stopwatch)));
            }
            return true;
        }

        /// <summary>
        /// Adds one zip download entry for a video call to the caller's list; the list is shared
        /// across the whole loop in GetRecordedCallDataFromWebServer.
        /// </summary>
        private static void PopulateVideoCallZipFileArray(ArchiveWebRefClassic.RecordedCalls callRecord, List<VideoCallZipFile> localVideoCallZipFileList) {
            var method = MethodBase.GetCurrentMethod().Name;
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            Log.LogWrite(string.Format("Enter {0}()...", method));
            try {
                // The name comes from the location's file name without its extension, e.g. a
                // location ending in "abc.wav" gives "abc"; a blank location instead uses the call
                // GUID joined by a hyphen to a random name, which keeps names from colliding.
                var downloadFileName = !string.IsNullOrWhiteSpace(callRecord.RecordingFileLocation) ? Path.GetFileNameWithoutExtension(callRecord.RecordingFileLocation) : string.Format("{0}-{1}", callRecord.CallGuid, Path.GetRandomFileName());
                // ZipFileLocation is derived from ArchiveExternalLink by three case-sensitive text
                // replacements, e.g. "userportal" becomes "CallRecorder" and "rcd=" becomes
                // "vczfid="; a null link would throw here.
                localVideoCallZipFileList.Add(new VideoCallZipFile {
                    CallId = callRecord.CallID,
                    DownloadFileName = downloadFileName + ".zip",
                    ZipFileLocation = callRecord.ArchiveExternalLink.Replace("userportal", "CallRecorder").Replace("rcd=", "vczfid=").Replace("TildeCode", "~")
                });
                // Last() is the entry just added, so the log shows the stored values next to the
                // source call ID.
                Log.LogWrite(string.Format("Added video call file location '{0}' and download file name '{1}' for callID '{2}:{3}'", localVideoCallZipFileList.Last().ZipFileLocation, localVideoCallZipFileList.Last().DownloadFileName, localVideoCallZipFileList.Last().CallId, callRecord.CallID));
            } finally {
                Log.LogWrite(string.Format("Exit {0}()...{1}", method, FormatElapsedTime(stopwatch)));
            }
        }

        /// <summary>
        /// Does nothing and returns true when screen-recording downloads are turned off, leaving
        /// WsSqlScreenRecordingVideo as it was; attempts and done start fresh on each call and are
        /// not seen by the caller.
        /// </summary>
        private bool GetScreenRecordingVideoFromWebServer(BackgroundWorker localBackgroundWorker, ArchiveWebRefClassic.ArchiveWS classicArchiveWS, ref int videoDuplicates, int totalCountOfVideoRecordsThatMatchCriteria, long minScreenRecordingId, long maxScreenRecordingId) {
            var method = MethodBase.GetCurrentMethod().Name;
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            Log.LogWrite(string.Format("Enter {0}()...", method));
            try {
                if (ArcStateItems._doNotDownloadScreenRecordingFiles.Equals(false)) {
                    var attempts = 0;
                    var done = false;
                    // Fills WsSqlScreenRecordingVideo for the given min and max screen-recording
                    // IDs.
                    PopulateScreenRecordingVideoArrayObjectByScreenRecordingId(localBackgroundWorker, classicArchiveWS, ref attempts, ref done, totalCountOfVideoRecordsThatMatchCriteria, minScreenRecordingId, maxScreenRecordingId);
                    if (WsSqlScreenRecordingVideo != null) {
                        var screenRecordingVideoArray = WsSqlScreenRecordingVideo == null ? new List<ArchiveWebRefClassic.ScreenRecordingForArchival>().ToArray() : WsSqlScreenRecordingVideo.ToArray();
                        Log.LogWrite(string.Format("Initial ScreenRecordingVideoArray Count: {0}", WsSqlScreenRecordingVideo.Length));
                        var localSqlScreenRecordingVideoRec = 0;
                        /* Initial pass, just to see all the data that comes back */
                        foreach (var videoForArchival in screenRecordingVideoArray) {
                            if (ArcStateItems._cancellationPendingWebService) {
                                Log.LogWrite(string.Format("Canceled web service request for data..."));
                                return false;
                            }
                            // Only a null location is counted here; an empty string falls through
                            // to the logging branch.
                            if (videoForArchival.RecordingFileLocation == null) {
                                Interlocked.Increment(ref ArcStateItems._countScreenRecordingWithNoRecordingFileLocation);
                                Log.LogWrite(string.Format("Video: RecordingFileLocation not found for {0}", videoForArchival.CallId));
                            }
                            else {
                                Log.LogWrite(string.Format("[Rec: {0:D7}, CallID: {2:D7}] {1}", Interlocked.Increment(ref localSqlScreenRecordingVideoRec), GetRecordingFileName(videoForArchival.RecordingFileLocation), videoForArchival.CallId));
                            }
                        }
                        // The three filters run in order on the shared field, so the audio match
                        // only sees recordings that survived duplicate and missing-location
                        // removal.
                        videoDuplicates = ProcessVideoDuplicates(videoDuplicates);
                        RemoveAllScreenRecordingsWithNoRecordingFileLocation();
                        RemoveAllScreenRecordingsWithNoMatchingAudio(localBackgroundWorker);
                        Log.LogWrite(string.Format("Actual ScreenRecordingVideoArray Count: {0}", WsSqlScreenRecordingVideo.Length));
                    }
                    else {
                        Log.LogWrite(string.Format("ScreenRecordingVideoArray object is null..."));
                    }
                }
                else
                    Log.LogWrite(string.Format("Do not download video files with this run..."));
            } finally {
                Log.LogWrite(string.Format("Exit {0}()...{1}", method, FormatElapsedTime(stopwatch)));
            }
            return true;
        }

        /// <summary>
        /// Drops screen recordings whose call ID never appears among the recorded calls. It gathers
        /// the distinct call IDs from both arrays and a map from local file path to call ID, then
        /// removes one screen recording for each path whose call ID has no recorded call. With no
        /// recorded calls at all, every screen recording is treated as having no audio.
        /// </summary>
        private void RemoveAllScreenRecordingsWithNoMatchingAudio(BackgroundWorker localBackgroundWorker) {
            var method = MethodBase.GetCurrentMethod().Name;
            Log.LogWrite(string.Format("Enter {0}()...", method));
            try {
                if (WsSqlScreenRecordingVideo == null) {
                    Log.LogWrite("WsSqlScreenRecordingVideo == null; leaving now... ");
                    return;
                }

                Log.LogWrite("3a. Pre-process ScreenRecordingVideoArray List Count: " + WsSqlScreenRecordingVideo.Length);

                var callIdByFilePath = new Dictionary<string, long>();
                var localListOfCallIDsFromAllScreenRecordingVideoObjects = new List<long>();
                var localListOfCallIDsFromAllRecordedCallsObjects = new List<long>();

                string localVideoPath;
                // The directory of the _isoDirectoryLayout path serves only as a common prefix for
                // the dictionary keys, each built as that directory plus a backslash plus the file
                // name.
                string totalPath = new FileInfo(ArcStateItems._isoDirectoryLayout).DirectoryName;

                if (WsSqlScreenRecordingVideo != null) {
                    var screenRecordingVideoArray = WsSqlScreenRecordingVideo == null 
                        ? new List<ArchiveWebRefClassic.ScreenRecordingForArchival>().ToArray() 
                        : WsSqlScreenRecordingVideo.ToArray();
                    foreach (var screenRecording in screenRecordingVideoArray.ToList()) {
                        localVideoPath = totalPath + "\\" + GetRecordingFileName(screenRecording.RecordingFileLocation);
                        if (localListOfCallIDsFromAllScreenRecordingVideoObjects.Contains(screenRecording.CallId).Equals(false)) {
                            localListOfCallIDsFromAllScreenRecordingVideoObjects.Add(screenRecording.CallId);
                        }
                        // The first record with a given path keeps it; screen recordings are added
                        // before calls, so a shared path keeps the screen recording's call ID.
                        if (callIdByFilePath.ContainsKey(localVideoPath).Equals(false)) {
                            callIdByFilePath.Add(localVideoPath, screenRecording.CallId);
                        }
                    }
                }
                
                if (WsSqlRecordedCalls != null) {
                    var callsArray = WsSqlRecordedCalls == null ? new List<ArchiveWebRefClassic.RecordedCalls>().ToArray() : WsSqlRecordedCalls.ToArray();
                    foreach (var callRecord in callsArray.ToList()) {
                        localVideoPath = totalPath + "\\" + GetRecordingFileName(callRecord.RecordingFileLocation);
                        if (localListOfCallIDsFromAllRecordedCallsObjects.Contains(callRecord.CallID).Equals(false)) {
                            localListOfCallIDsFromAllRecordedCallsObjects.Add(callRecord.CallID);
                        }
                        // Paths from recorded calls map to call IDs that are in the recorded-call
                        // list, so they can never be selected below; only screen-recording paths
                        // can.
                        if (callIdByFilePath.ContainsKey(localVideoPath).Equals(false)) {
                            callIdByFilePath.Add(localVideoPath, callRecord.CallID);
                        }
                    }
                }

                // Except yields the distinct screen-recording call IDs with no recorded call, e.g.
                // screen IDs {5, 7} and call IDs {5} give {7}.
                var listOfVideosWithoutMatchingAudio = localListOfCallIDsFromAllScreenRecordingVideoObjects.Except(localListOfCallIDsFromAllRecordedCallsObjects).ToList();
                var srfArray = WsSqlScreenRecordingVideo == null
                    ? new List<ArchiveWebRefClassic.ScreenRecordingForArchival>().ToArray()
                    : WsSqlScreenRecordingVideo.ToArray();
                var screenRecordingVideosWithoutAudioSRFAObjects = new List<ArchiveWebRefClassic.ScreenRecordingForArchival>();

                // Selects each file path whose mapped call ID is in that list.
                foreach (var pathOfVideoWithoutAudio in callIdByFilePath.Select(callIdByFilePath => new {
                    callIdByFilePath,
                    inThere = listOfVideosWithoutMatchingAudio.Contains(callIdByFilePath.Value)
                }).Where(e => e.inThere).Select(e => e.callIdByFilePath.Key)) {
                    var fileNameOfVideoWithoutAudio = GetRecordingFileName(pathOfVideoWithoutAudio);
                    var localMsg = string.Format("SRF file \"{0}\" does not have a matching audio file; will not attempt to download it...", fileNameOfVideoWithoutAudio);
                    Log.LogWrite(localMsg);
                    try {
                        // Takes the first screen recording with that file name that was not
                        // already collected and then stops, so each path removes at most one
                        // record and others sharing the file name stay; any exception from the
                        // lookup is discarded and the outer loop moves on to the next path.
                        foreach (var screenRecordingVideoForArchival in srfArray.Select(videoForArchival => new { videoForArchival, srfName = GetRecordingFileName(videoForArchival.RecordingFileLocation) }).Where(e => e.srfName.Equals(fileNameOfVideoWithoutAudio)).Where(e => !screenRecordingVideosWithoutAudioSRFAObjects.Contains(e.videoForArchival)).Select(e => e.videoForArchival)) {
                            screenRecordingVideosWithoutAudioSRFAObjects.Add(screenRecordingVideoForArchival);
                            break;
                        }
                    } catch {}
                    localMsg = string.Format(Properties.Resources.SRIPArchiveClientForm_RemoveAllScreenRecordingsWithNoMatchingAudio_SRF_file_does_not_have_a_matching_audio_file_will_not_attempt_to_download_it, fileNameOfVideoWithoutAudio);
                    // Progress is reported with a percentage of 0, so only the resource text
                    // reaches the UI; the log line above is written separately.
                    localBackgroundWorker.ReportProgress(0, localMsg);
                }

                if (WsSqlScreenRecordingVideo != null) {
                    var localWsSqlScreenRecordingVideo = WsSqlScreenRecordingVideo.ToList().Except(screenRecordingVideosWithoutAudioSRFAObjects).ToList();
                    // The array is rebuilt whenever any screen recording lacks audio, even if no
                    // screen recording is left.
                    if (screenRecordingVideosWithoutAudioSRFAObjects.Any()) {
                        // Each surviving record is copied field by field into a new object and
                        // nulls are dropped; when nothing was collected, the array is left
                        // untouched.
                        WsSqlScreenRecordingVideo = localWsSqlScreenRecordingVideo.FindAll(i => i != null).ConvertAll(i => new ArchiveWebRefClassic.ScreenRecordingForArchival {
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
                }
            }
            finally {
                // After the early return on a null array, no count is logged.
                if (WsSqlScreenRecordingVideo != null) Log.LogWrite("3b. Updated ScreenRecordingVideoArray List Count: " + WsSqlScreenRecordingVideo.Length);
                Log.LogWrite(string.Format("Exit {0}()...", method));
            }
        }

        /// <summary>
        /// Follows the same pattern as the screen-recording pass: it is skipped when message
        /// downloads are turned off, then it fills WsSqlMessages for the given min and max message
        /// IDs and logs each message's numbers and display names. No filtering is done, so both
        /// logged counts are the same.
        /// </summary>
        private bool GetMessagesFromWebServer(BackgroundWorker localBackgroundWorker, ArchiveWebRefClassic.ArchiveWS classicArchiveWS, int totalCountOfMessageRecordsThatMatchCriteria, long minMessageId, long maxMessageId) {
            var method = MethodBase.GetCurrentMethod().Name;
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            Log.LogWrite(string.Format("Enter {0}()...", method));
            try {
                if (ArcStateItems._doNotDownloadMessageFiles.Equals(false)) {
                    var attempts = 0;
                    var done = false;
                    PopulateSmsMessageArrayObjectByMessageId(localBackgroundWorker, classicArchiveWS, ref attempts, ref done, totalCountOfMessageRecordsThatMatchCriteria, minMessageId, maxMessageId);
                    if (WsSqlMessages != null) {
                        var messagesArray = WsSqlMessages == null ? new List<ArchiveWebRefClassic.Message>().ToArray() : WsSqlMessages.ToArray();
                        Log.LogWrite(string.Format("Initial WsSqlMessages Count: {0}", WsSqlMessages.Length));
                        var localSqlByCallIdRec = 0;
                        foreach (var message in messagesArray) {
                            if (ArcStateItems._cancellationPendingWebService) {
                                Log.LogWrite(string.Format("Canceled web service request for data..."));
                                return false;
                            }
                            Log.LogWrite(string.Format("[Rec: {0:D7}, MessageId: {2:D7}] {1}", Interlocked.Increment(ref localSqlByCallIdRec), "FromNumber:" + message.FromNumber + " -- FromDisplay:" + message.FromDisplay + " -- ToNumber:" + message.ToNumber + " -- ToDisplay:" + message.ToDisplay, message.MessageID));
                        }
                        Log.LogWrite(string.Format("Actual WsSqlMessages Count: {0}", WsSqlMessages.Length));
                    }
                }
                else
                    Log.LogWrite(string.Format("Do not download messages with this run..."));
            } finally {
                Log.LogWrite(string.Format("Exit {0}()...{1}", method, FormatElapsedTime(stopwatch)));
            }
            return true;
        }

        #endregion
    }
}
