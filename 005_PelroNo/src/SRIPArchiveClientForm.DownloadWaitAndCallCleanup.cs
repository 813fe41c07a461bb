/*
 * Waits for a batch of asynchronous archive file downloads to signal completion and reports its
 * progress through a BackgroundWorker. It also trims the fetched recorded-call array before those
 * downloads run. WaitForDownloadsToComplete sizes a timeout from the number of screen-recording
 * downloads and blocks on the shared auto-reset event. If that wait ends with clients still in the
 * shared dictionary, it calls ClearArchiveWebClientDictionary to cancel or force-complete them,
 * then waits a second, longer time. ProcessAudioDuplicates and
 * RemoveAllRecordsWithNoRecordingFileLocation each replace WsSqlRecordedCalls with a rebuilt array
 * only when they find something to drop.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace PelroNo
{
    public partial class SRIPArchiveClientForm : Form
    {
        // Perform a time consuming operation and report progress.
        private static void WaitForDownloadsToComplete(BackgroundWorker localBackgroundWorker)
        {
            // The overall stopwatch times the whole method for the exit log line. The second
            // stopwatch times only the part of the wait the user is told about.
            var overAllElapsedTimeStopwatch = new Stopwatch();
            overAllElapsedTimeStopwatch.Start();
            var waitForDownloadstopwatch = new Stopwatch();
            string currentMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            Log.LogWrite(String.Format("Enter {0}()...", currentMethodName));
            // This flag records whether the wait stopwatch was started, so the finally block
            // reports elapsed time only after a wait message has been shown.
            bool localDisplayWaitTimeElapsed = false;

            try
            {
                Log.LogWrite(@"1. !!!!!!!!!! GetSQLData(): _autoEventMultiFileDownload.WaitOne - hold !!!!!!!!!!");
                Log.LogWrite(@"Was the download canceled? " + ArcStateItems._cancellationPendingWebService);

                var waitingForDownloadLocks = false;
                // With no downloads registered, setting the auto-reset event makes the WaitOne
                // below return at once instead of sitting out the full timeout.
                if (_archiveWebClientsDictionary.Count < 1) ArcStateItems.AutoEventMultiFileDownload.Set(); //just to cancel the first wait until the first lock gets set

                int screenRecordingDownloadCount;
                // The count is taken under the shared dictionary lock because download threads may
                // add or remove clients at the same time.
                lock (ArcStateItems._modifyArchiveWebClientDictionaryLock)
                {
                    screenRecordingDownloadCount = _archiveWebClientsDictionary.Count(f => f.Value._downLoadPath.ToLower().EndsWith(@".srf") || f.Value._downLoadPath.ToLower().EndsWith(@".srf.zip"));
                }

                // Each screen-recording download (.srf or .srf.zip) adds 180 seconds to a
                // 180-second base. For example, 2 such files give 2*180+180 = 540 seconds (9
                // minutes), and none gives 180 seconds.
                var networkWaitTimeInSeconds = screenRecordingDownloadCount > 0 ? screenRecordingDownloadCount * 180 + 180 : 180;

                // When a cancellation is pending, the message stays empty, so no initial wait
                // notice is shown to the user.
                var waitMessage = !ArcStateItems._cancellationPendingWebService
                    ? string.Format(Properties.Resources.SRIPArchiveClientForm_WaitForDownloadsToComplete_Wait_Message_4, networkWaitTimeInSeconds / 60)
                    : "";

                if (!string.IsNullOrEmpty(waitMessage))
                {
                    localDisplayWaitTimeElapsed = true;
                    waitForDownloadstopwatch.Start();
                    localBackgroundWorker.ReportProgress(0, waitMessage);
                }

                // The first wait uses the computed timeout, or only 10 seconds if cancellation is
                // pending. WaitOne returns true if the event was signalled and false on timeout.
                waitingForDownloadLocks = ArcStateItems.AutoEventMultiFileDownload
                    .WaitOne(!ArcStateItems._cancellationPendingWebService ? ArchiveToolExtensions.Seconds(networkWaitTimeInSeconds) : ArchiveToolExtensions.Seconds(10));

                // Clients still registered after the wait mean the downloads are not finished,
                // even if the event was signalled. This is also the case when the event was
                // pre-set earlier.
                if (_archiveWebClientsDictionary.Count > 0)
                    waitingForDownloadLocks = false;

                // The second-stage timeout is ten times the first. For example, a 180-second first
                // wait gives 1800 seconds.
                var secondsOfWaitTime = networkWaitTimeInSeconds * 10;

                // The result text is either the release notice, a resource message with the first
                // and second wait lengths in minutes, or one with the second wait in seconds. The
                // second form is used when no initial message was shown. Under cancellation, the
                // lengths shown are 10 and 1800.
                var waitMessageResults = waitingForDownloadLocks
                    ? @"We have received the release command..."
                    : !string.IsNullOrEmpty(waitMessage)
                        ? string.Format(Properties.Resources.SRIPArchiveClientForm_WaitForDownloadsToComplete_Wait_Message_5,
                            (ArcStateItems._cancellationPendingWebService ? 10.ToString(CultureInfo.InvariantCulture) : (networkWaitTimeInSeconds / 60).ToString(CultureInfo.InvariantCulture)),
                            (ArcStateItems._cancellationPendingWebService ? 1800.ToString(CultureInfo.InvariantCulture) : (secondsOfWaitTime / 60).ToString(CultureInfo.InvariantCulture)))
                            : string.Format(Properties.Resources.SRIPArchiveClientForm_WaitForDownloadsToComplete_Wait_Message_3, (ArcStateItems._cancellationPendingWebService ? 1800.ToString(CultureInfo.InvariantCulture) : secondsOfWaitTime.ToString(CultureInfo.InvariantCulture)));

                // The stopwatch is started here only if it was not already running from the first
                // message, so the elapsed time covers the wait from whichever message came first.
                if (!waitingForDownloadLocks)
                {
                    if (!localDisplayWaitTimeElapsed)
                    {
                        waitForDownloadstopwatch.Start();
                    }
                    localDisplayWaitTimeElapsed = true;
                    localBackgroundWorker.ReportProgress(0, waitMessageResults);
                }

                Log.LogWrite(@"2. !!!!!!!!!! GetSQLData(): _autoEventMultiFileDownload.WaitOne - results? " + waitMessageResults);

                // On timeout, stuck clients are cleared first, because clearing may set the event
                // when nothing is left. The method then waits again for the longer period, or 1800
                // seconds under cancellation.
                if (waitingForDownloadLocks.Equals(false)) //time out
                {
                    ClearArchiveWebClientDictionary(localBackgroundWorker);
                    localBackgroundWorker.ReportProgress(0, Properties.Resources.SRIPArchiveClientForm_WaitForDownloadsToComplete_Waiting_for_notification_that_all_media_files_have_been_downloaded);
                    waitingForDownloadLocks = ArcStateItems.AutoEventMultiFileDownload.WaitOne(!ArcStateItems._cancellationPendingWebService ? ArchiveToolExtensions.Seconds(secondsOfWaitTime) : ArchiveToolExtensions.Seconds(1800));

                    waitMessageResults = waitingForDownloadLocks ? @"We have received the release command..." : @"No, will try to handle the problem downloads later...";
                    Log.LogWrite(@"2a. !!!!!!!!!! GetSQLData(): _autoEventMultiFileDownload.WaitOne - results? " + waitMessageResults);
                }

                Log.LogWrite(@"3. !!!!!!!!!! GetSQLData(): _autoEventMultiFileDownload.WaitOne - release !!!!!!!!!!");
            }
            finally
            {
                // This runs even if an exception escapes the try block, so the user still sees how
                // long the wait lasted.
                if (localDisplayWaitTimeElapsed)
                {
                    DisplayWaitForDownloadElapsedTime(waitForDownloadstopwatch, localBackgroundWorker);
                }

                var ts3 = overAllElapsedTimeStopwatch.Elapsed;
                // Format and display the TimeSpan value.
                Log.LogWrite(String.Format("Exit {1}()... {0}", $"{ts3.Hours:00}:{ts3.Minutes:00}:{ts3.Seconds:00}.{ts3.Milliseconds / 10:0000}", currentMethodName));
            }
        }

        // Give users some feedback
        private static void DisplayWaitForDownloadElapsedTime(Stopwatch waitForDownloadstopwatch, BackgroundWorker localBackgroundWorker)
        {
            // Formats the elapsed time as hours, minutes, seconds and a fraction, then sends it as
            // a progress message with percentage 0.
            var ts2 = waitForDownloadstopwatch.Elapsed;
            var message = String.Format(Properties.Resources.SRIPArchiveClientForm_DisplayWaitForDownloadElapsedTime_Wait_elapsed_time, $"{ts2.Hours:00}:{ts2.Minutes:00}:{ts2.Seconds:00}.{ts2.Milliseconds / 10:0000}");
            localBackgroundWorker.ReportProgress(0, message);
        }

        // Give the download group a timeout and make sure nothing is hanging
        private static void ClearArchiveWebClientDictionary(BackgroundWorker localBackgroundWorker)
        {
            // Stopwatch and method name are used only for the enter and exit log lines in the
            // finally block.
            var overAllElapsedTimeStopwatch = new Stopwatch();
            overAllElapsedTimeStopwatch.Start();
            string currentMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            Log.LogWrite(String.Format("Enter {0}()...", currentMethodName));

            try
            {
                Dictionary<ArchiveWebClient, DownLoadFileObject> localArchiveWebClientsDictionary;

                // The dictionary is copied under the lock, and the loop below walks the copy. This
                // lets the shared dictionary change during the loop without breaking the
                // enumeration.
                lock (ArcStateItems._modifyArchiveWebClientDictionaryLock)
                {
                    localArchiveWebClientsDictionary = new Dictionary<ArchiveWebClient, DownLoadFileObject>(_archiveWebClientsDictionary);
                }

                var resultsMessage = String.Format(Properties.Resources.SRIPArchiveClientForm_ClearArchiveWebClientDictionary_Count_of_download_requests_in_buffer, localArchiveWebClientsDictionary.Count);
                localBackgroundWorker.ReportProgress(0, resultsMessage);

                // With nothing registered, the event is set so that the waiter's second WaitOne is
                // released immediately.
                if (localArchiveWebClientsDictionary.Count <= 0)
                {
                    ArcStateItems.AutoEventMultiFileDownload.Set();
                    return;
                }

                //Force the download to complete
                var exception = new Exception("Download did not complete...");
                // Busy clients are asked to cancel their async download. Idle clients that are
                // still listed get the completion handler called directly, with the shared
                // exception, cancelled set to true, and their download object as the user state.
                foreach (var item in localArchiveWebClientsDictionary)
                {
                    var kvp = item;
                    var key = kvp.Key;
                    if (key != null)
                    {
                        //need to cancel the async so it doesn't hang up the execution thread...
                        if (key.IsBusy)
                        {
                            try
                            {
                                // A failed cancel is only logged, so one bad client does not stop
                                // the rest from being processed.
                                key.CancelAsync();
                            }
                            catch (Exception ex)
                            {
                                Log.LogWrite(ErrorMessageString(ex));
                            }
                        }
                        else
                        {
                            Log.LogWrite(String.Format("{0} is not busy but still in buffer - will force download to complete...", kvp.Key));
                            // Calls the same completion handler a finished download would trigger,
                            // marking the download as cancelled with an error.
                            WcDownloadFileCompleted(key, new AsyncCompletedEventArgs(exception, true, kvp.Value));
                            Log.LogWrite(String.Format("{0} removed web client event", localArchiveWebClientsDictionary.ContainsKey(item.Key) ? "Failed" : "Successfully"));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogWrite(ErrorMessageString(ex));
            }
            finally
            {
                var ts3 = overAllElapsedTimeStopwatch.Elapsed;

                // Format and display the TimeSpan value.
                Log.LogWrite(String.Format("Exit {1}()... {0}", $"{ts3.Hours:00}:{ts3.Minutes:00}:{ts3.Seconds:00}.{ts3.Milliseconds / 10:0000}", currentMethodName));
            }
        }

        /// <summary>
        /// Counts records whose recording file names repeat, adds the surplus to the passed-in
        /// value, and returns the total. If any duplicates exist, WsSqlRecordedCalls is replaced
        /// with one record per file name.
        /// </summary>
        private int ProcessAudioDuplicates(int audioDuplicates)
        {
            Log.LogWrite(String.Format("Enter {0}()...", System.Reflection.MethodBase.GetCurrentMethod().Name));

            // Works on a copy of the array, and uses an empty array when the field is null, so the
            // queries below never see null.
            var recordedCallsArray = WsSqlRecordedCalls == null ? new List<ArchiveWebRefClassic.RecordedCalls>().ToArray() : WsSqlRecordedCalls.ToArray();

            try
            {
                if (WsSqlRecordedCalls != null) Log.LogWrite("1. Pre-process CallArray List Count: " + WsSqlRecordedCalls.Length);

                // The file name is the text after the last backslash, or the whole location if
                // there is none. Records with empty locations are left out. Only names that occur
                // more than once are kept, along with how many times they occur.
                var duplicateAudioFileNames = recordedCallsArray.ToList().Select(v => new
                        {
                            recordingFileLocation = v.RecordingFileLocation,
                            v
                        })
                        .Where(e => !string.IsNullOrEmpty(e.recordingFileLocation))
                        .Select(e => new
                        {
                            FileName = e.recordingFileLocation.Substring(e.recordingFileLocation.LastIndexOf(@"\", StringComparison.Ordinal) + 1),
                            v = e.v
                        })
                        .GroupBy(g => g.FileName)
                        .Where(g => g.Count() > 1)
                        .Select(g => new
                        {
                            g.Key,
                            FileCount = g.Count()
                        });

                foreach (var val in duplicateAudioFileNames.Where(i => i != null))
                {
                    // A location ending in a backslash yields an empty name, which is logged with
                    // a placeholder.
                    var filename = string.IsNullOrEmpty(val.Key)
                        ? "***NO AUDIO FILENAMES***"
                        : val.Key;

                    Log.LogWrite($"CallsArray: FileName {filename} exists {val.FileCount} times");
                    // Each group adds its extra copies. For example, a name found 3 times adds 2,
                    // so the running total counts records to drop, not names.
                    Interlocked.Add(ref audioDuplicates, (val.FileCount - 1));
                }

                // The check uses the incoming value plus what was added above, so a positive value
                // passed in also triggers deduplication.
                if (audioDuplicates > 0)
                {
                    Log.LogWrite($"audioDuplicates: {audioDuplicates}");

                    // Regroups every record, including those with empty locations, by
                    // GetRecordingFileName and keeps the first record of each group in array
                    // order.
                    var newCallArrayListWithoutDupes = recordedCallsArray.ToList()
                        .GroupBy(g => GetRecordingFileName(g.RecordingFileLocation))
                        .Select(g => g.First())
                        .ToList();

                    Log.LogWrite($"newCallArrayListWithoutDupes: {newCallArrayListWithoutDupes.Count}");

                    //Remove any null'ed items
                    if (newCallArrayListWithoutDupes.Any())
                    {
                        // Null entries are filtered out, and every remaining record is copied
                        // field by field into a new RecordedCalls object before the new array is
                        // stored.
                        WsSqlRecordedCalls = newCallArrayListWithoutDupes.FindAll(i => i != null).ConvertAll(i => new ArchiveWebRefClassic.RecordedCalls
                        {
                            CallExpires = i.CallExpires,
                            CallID = i.CallID,
                            CallTime = i.CallTime,
                            CategoryIconUrl = i.CategoryIconUrl,
                            CategoryID = i.CategoryID,
                            CategoryName = i.CategoryName,
                            ChannelName = i.ChannelName,
                            Comments = i.Comments,
                            StorageSize = i.StorageSize,
                            Duration = i.Duration,
                            ExtensionId = i.ExtensionId,
                            ExtnNumber = i.ExtnNumber,
                            FromCallerID = i.FromCallerID,
                            FromNumber = i.FromNumber,
                            ID = i.ID,
                            ISOFileID = i.ISOFileID,
                            Location = i.Location,
                            MD5Hash = i.MD5Hash,
                            RecorderAddress = i.RecorderAddress,
                            RecordingFileLink = i.RecordingFileLink,
                            RecordingFileLocation = i.RecordingFileLocation,
                            SaveRecording = i.SaveRecording,
                            TimeZoneDisplayName = i.TimeZoneDisplayName,
                            ToCallerID = i.ToCallerID,
                            ToDelete = i.ToDelete,
                            ToNumber = i.ToNumber,
                            ExternalLink = i.ExternalLink,
                            DirectionFlag = i.DirectionFlag,
                            CallGuid = i.CallGuid,
                            CallSurveyID = i.CallSurveyID,
                            ExtnDescription = i.ExtnDescription,
                            HasAudioMiningHit = i.HasAudioMiningHit,
                            RedirectFrom = i.RedirectFrom,
                            RedirectTo = i.RedirectTo,
                            SyncStatus = i.SyncStatus,
                            HasVideoRecordingFile = i.HasVideoRecordingFile,
                            ArchiveExternalLink = i.ArchiveExternalLink
                        }).ToArray();
                    }
                }
            }
            finally
            {
                if (WsSqlRecordedCalls != null) Log.LogWrite("2. Updated CallArray List Count: " + WsSqlRecordedCalls.Length);
                Log.LogWrite(String.Format("Exit {0}()...", System.Reflection.MethodBase.GetCurrentMethod().Name));
            }

            // Returns the accumulated count even when no records were removed.
            return audioDuplicates;
        }

        /// <summary>
        /// Drops records that have neither a recording file location nor a video recording file.
        /// WsSqlRecordedCalls is left untouched when no such record exists.
        /// </summary>
        private void RemoveAllRecordsWithNoRecordingFileLocation()
        {
            Log.LogWrite(String.Format("Enter {0}()...", System.Reflection.MethodBase.GetCurrentMethod().Name));

            // Uses a copy, or an empty array when the field is null, so the filtering below always
            // has an array to work on.
            var recordedCallsArray = WsSqlRecordedCalls == null ? new List<ArchiveWebRefClassic.RecordedCalls>().ToArray() : WsSqlRecordedCalls.ToArray();

            try
            {
                if (WsSqlRecordedCalls != null) Log.LogWrite("3. Pre-process CallArray List Count: " + WsSqlRecordedCalls.Length);

                // Selects records with an empty location and HasVideoRecordingFile false. A
                // video-only record with no location is therefore kept.
                var recordingFileLocationNullOrNoneExist = recordedCallsArray.ToList().Select(v => new
                {
                    recordingFileLocation = v.RecordingFileLocation,
                    v
                })
                     .Where(e => string.IsNullOrEmpty(e.recordingFileLocation) && !e.v.HasVideoRecordingFile)
                     .Select(e => e.v);

                // The array is rebuilt only when at least one record would be dropped.
                if (recordingFileLocationNullOrNoneExist.Any())
                {
                    // This keep-filter is the exact inverse of the selection above, so each record
                    // falls into exactly one of the two sets.
                    var recordedCallsWithRecordingFileLocation =
                            new List<ArchiveWebRefClassic.RecordedCalls>(recordedCallsArray.Where(rfl => !string.IsNullOrEmpty(rfl.RecordingFileLocation) || rfl.HasVideoRecordingFile))
                                    .ToList();
                    // The kept records are null-filtered, copied field by field into new objects,
                    // and stored back into WsSqlRecordedCalls as a new array.
                    Log.LogWrite($"recordedCallsWithRecordingFileLocation: {recordedCallsWithRecordingFileLocation.Count}");

                    //Remove any null'ed items
                    WsSqlRecordedCalls = recordedCallsWithRecordingFileLocation.FindAll(i => i != null).ConvertAll(i => new ArchiveWebRefClassic.RecordedCalls
                    {
                        CallExpires = i.CallExpires,
                        CallID = i.CallID,
                        CallTime = i.CallTime,
                        CategoryIconUrl = i.CategoryIconUrl,
                        CategoryID = i.CategoryID,
                        CategoryName = i.CategoryName,
                        ChannelName = i.ChannelName,
                        Comments = i.Comments,
                        StorageSize = i.StorageSize,
                        Duration = i.Duration,
                        ExtensionId = i.ExtensionId,
                        ExtnNumber = i.ExtnNumber,
                        FromCallerID = i.FromCallerID,
                        FromNumber = i.FromNumber,
                        ID = i.ID,
                        ISOFileID = i.ISOFileID,
                        Location = i.Location,
                        MD5Hash = i.MD5Hash,
                        RecorderAddress = i.RecorderAddress,
                        RecordingFileLink = i.RecordingFileLink,
                        RecordingFileLocation = i.RecordingFileLocation,
                        SaveRecording = i.SaveRecording,
                        TimeZoneDisplayName = i.TimeZoneDisplayName,
                        ToCallerID = i.ToCallerID,
                        ToDelete = i.ToDelete,
                        ToNumber = i.ToNumber,
                        ExternalLink = i.ExternalLink,
                        DirectionFlag = i.DirectionFlag,
                        CallGuid = i.CallGuid,
                        CallSurveyID = i.CallSurveyID,
                        ExtnDescription = i.ExtnDescription,
                        HasAudioMiningHit = i.HasAudioMiningHit,
                        RedirectFrom = i.RedirectFrom,
                        RedirectTo = i.RedirectTo,
                        SyncStatus = i.SyncStatus,
                        HasVideoRecordingFile = i.HasVideoRecordingFile,
                        ArchiveExternalLink = i.ArchiveExternalLink
                    }).ToArray();
                }
            }
            finally
            {
                if (WsSqlRecordedCalls != null) Log.LogWrite("4. Updated CallArray List Count: " + WsSqlRecordedCalls.Length);
                Log.LogWrite(String.Format("Exit {0}()...", System.Reflection.MethodBase.GetCurrentMethod().Name));
            }
        }

    }

}
