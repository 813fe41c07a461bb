/*
 * Trims the form's screen-recording list and merges recycle-bin calls into its recorded-call list,
 * working through form fields rather than return values. The two video methods each take a
 * snapshot of WsSqlScreenRecordingVideo, filter or group that snapshot, and write back a new array
 * of fresh objects for the kept entries. One method collapses entries that share a recording file
 * name and CallId. The other drops entries that have no location. The search method asks the
 * classic archive web service for recycle-bin calls by ID range, in one request or in successive
 * windows, reports progress through a BackgroundWorker, and appends the results to
 * WsSqlRecordedCalls unless the shared cancellation flag is set. Each method logs its exit in a
 * finally block, so the trace closes even when an exception escapes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using PelroNo.ArchiveWebRefClassic;

namespace PelroNo
{
    public partial class SRIPArchiveClientForm : Form
    {
        #region Video Recordings

        /// <summary>
        /// Counts videos that share a file name and CallId, and adds the surplus copies to
        /// videoDuplicates, which is returned. For example, three copies of one name add 2. If any
        /// surplus exists, the array is then reduced to one entry per file name and CallId.
        /// </summary>
        private int ProcessVideoDuplicates(int videoDuplicates)
        {
            Log.LogWrite(String.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));
            // The snapshot is taken before the field can be reassigned below. A null field becomes
            // an empty array, so the queries see nothing and the field stays null.
            var wsSqlScreenRecordingVideos = WsSqlScreenRecordingVideo == null ? new List<ScreenRecordingForArchival>().ToArray() : WsSqlScreenRecordingVideo.ToArray();

            try
            {
                if (WsSqlScreenRecordingVideo != null)
                {
                    Log.LogWrite("1. Pre-process ScreenRecordingVideoArray List Count: " + WsSqlScreenRecordingVideo.Length);
                }

                //  Update SqlScreenRecordingVideo ScreenRecordingVideoArray/Vault to remove duplicate entries (filtered by unique RecordingFileLocation).

                var duplicateVideoFileNames
                    = from v in wsSqlScreenRecordingVideos.ToList()
                      select new
                      {
                          v,
                          recordingFileLocation = v.RecordingFileLocation
                      }
                          into e
                          where !String.IsNullOrEmpty(e.recordingFileLocation)
                          group e.v by String.Format("{0}-{1}", GetRecordingFileName(e.recordingFileLocation), e.v.CallId)
                              into g
                              where g.Count() > 1
                              select new { FileName = g.Key, FileCount = g.Count() };

                // The query is deferred and runs here. It keeps only entries with a non-empty
                // location, keys each one as file name, dash, CallId, and yields only groups
                // larger than one. Example: groups of 2 and 3 add 1 and 2, so an incoming value of
                // 0 returns 3.
                foreach (var i in duplicateVideoFileNames.Where(i => i != null))
                {
                    string fileName = String.IsNullOrEmpty(i.FileName) ? "***NO VIDEO FILENAMES***" : i.FileName;
                    Log.LogWrite(String.Format("ScreenRecordingVideoArray: FileName {0} exists {1} times", fileName, i.FileCount));
                    // This adds to the method's own parameter, so the caller sees the total only
                    // through the return value.
                    Interlocked.Add(ref videoDuplicates, i.FileCount - 1);
                }

                // The test uses the running total, which includes the incoming argument. A
                // positive argument therefore triggers the reduction even when this call finds no
                // duplicates.
                if (videoDuplicates > 0)
                {
                    // g.First() keeps the first occurrence in array order for each name and call.
                    // Entries with an empty or no location are grouped here too, so they collapse
                    // to a single entry per call.
                    List<ScreenRecordingForArchival> videos =
                        (from g in
                             wsSqlScreenRecordingVideos.ToList()
                         group g by String.Format("{0}-{1}", GetRecordingFileName(g.RecordingFileLocation ?? String.Empty), g.CallId)
                             into g
                             select g.First()).ToList();

                    // An empty snapshot produces no groups, and the field is then left untouched.
                    if (videos.Any())
                    {
                        // Null entries are dropped, and each kept entry becomes a new object with
                        // the listed properties assigned from it. The field receives a new array,
                        // and the snapshot array is not modified.
                        WsSqlScreenRecordingVideo = videos.FindAll(i => i != null)
                            .ConvertAll(i => new ScreenRecordingForArchival
                            {
                                AudioPosition = i.AudioPosition
                                ,
                                CallId = i.CallId
                                ,
                                Comments = i.Comments
                                ,
                                ContentLength = i.ContentLength
                                ,
                                DiskSize = i.DiskSize
                                ,
                                Duration = i.Duration
                                ,
                                EmployeeId = i.EmployeeId
                                ,
                                EndPos = i.EndPos
                                ,
                                EndTime = i.EndTime
                                ,
                                MD5Hash = i.MD5Hash
                                ,
                                MovieFileLocation = i.MovieFileLocation
                                ,
                                RecordingExpires = i.RecordingExpires
                                ,
                                RecordingFileLocation = i.RecordingFileLocation
                                ,
                                RecordingGuid = i.RecordingGuid
                                ,
                                RecordingId = i.RecordingId
                                ,
                                ScreenRecordingVideoLink = i.ScreenRecordingVideoLink
                                ,
                                StartPos = i.StartPos
                                ,
                                StartTime = i.StartTime
                                ,
                                ToDelete = i.ToDelete
                            }).ToArray();
                    }
                }
            }
            finally
            {
                // This runs whether or not the field was reassigned or an exception escaped, so
                // the log always pairs the pre-process count with a final count when the field is
                // non-null.
                if (WsSqlScreenRecordingVideo != null)
                {
                    Log.LogWrite("2. Updated ScreenRecordingVideoArray List Count: " + WsSqlScreenRecordingVideo.Length);
                }

                Log.LogWrite(String.Format("Exit {0}()...", MethodBase.GetCurrentMethod().Name));
            }
            // The result is the incoming value plus the surplus found in this call.
            return videoDuplicates;
        }

        /// <summary>
        /// Replaces WsSqlScreenRecordingVideo with new objects for the entries whose
        /// RecordingFileLocation is neither null nor empty. Example: locations "x", null and ""
        /// leave one entry. If no entry has a location, the field is left as it was rather than
        /// emptied.
        /// </summary>
        private void RemoveAllScreenRecordingsWithNoRecordingFileLocation()
        {
            Log.LogWrite(String.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));
            // As in the duplicate pass, a null field becomes an empty array, the filter finds
            // nothing, and the field stays null.
            var wsSqlScreenRecordingVideos = WsSqlScreenRecordingVideo == null ? new List<ScreenRecordingForArchival>().ToArray() : WsSqlScreenRecordingVideo.ToArray();
            try
            {
                if (WsSqlScreenRecordingVideo != null)
                {
                    Log.LogWrite("3. Pre-process ScreenRecordingVideoArray List Count: " + WsSqlScreenRecordingVideo.Length);
                }

                // This list holds the recordings that do have a location. It
                // only decides whether the replacement below runs.
                var screenRecordingsWithRecordingFileLocation =
                    (from v in wsSqlScreenRecordingVideos.ToList()
                     select new
                     {
                         v,
                         recordingFileLocation = v.RecordingFileLocation
                     }
                         into e
                         where !String.IsNullOrEmpty(e.recordingFileLocation)
                         select e.v
                        ).ToList();

                if (screenRecordingsWithRecordingFileLocation.Any())
                {
                    // The same location filter is applied to the snapshot to build the list whose
                    // entries replace the field.
                    var possibleVideoRecordings = new List<ScreenRecordingForArchival>(wsSqlScreenRecordingVideos.Where(rfl => !String.IsNullOrEmpty(rfl.RecordingFileLocation))).ToList();

                    if (possibleVideoRecordings.Any())
                    {
                        // Nulls are removed and every survivor is rebuilt property by property
                        // into a new array assigned to the field.
                        WsSqlScreenRecordingVideo = possibleVideoRecordings.FindAll(i => i != null)
                            .ConvertAll(i => new ScreenRecordingForArchival
                            {
                                AudioPosition = i.AudioPosition
                                ,
                                CallId = i.CallId
                                ,
                                Comments = i.Comments
                                ,
                                ContentLength = i.ContentLength
                                ,
                                DiskSize = i.DiskSize
                                ,
                                Duration = i.Duration
                                ,
                                EmployeeId = i.EmployeeId
                                ,
                                EndPos = i.EndPos
                                ,
                                EndTime = i.EndTime
                                ,
                                MD5Hash = i.MD5Hash
                                ,
                                MovieFileLocation = i.MovieFileLocation
                                ,
                                RecordingExpires = i.RecordingExpires
                                ,
                                RecordingFileLocation = i.RecordingFileLocation
                                ,
                                RecordingGuid = i.RecordingGuid
                                ,
                                RecordingId = i.RecordingId
                                ,
                                ScreenRecordingVideoLink = i.ScreenRecordingVideoLink
                                ,
                                StartPos = i.StartPos
                                ,
                                StartTime = i.StartTime
                                ,
                                ToDelete = i.ToDelete
                            }).ToArray();
                    }
                }

            }
            finally
            {
                // The updated count is logged here even if the field was not changed, so it can
                // match the pre-process count.
                if (WsSqlScreenRecordingVideo != null)
                {
                    Log.LogWrite("4. Updated ScreenRecordingVideoArray List Count: " + WsSqlScreenRecordingVideo.Length);
                }

                Log.LogWrite(String.Format("Exit {0}()...", MethodBase.GetCurrentMethod().Name));
            }

        }

        #endregion

        #region Search
        /// <summary>
        /// Appends recycle-bin calls with IDs in the inclusive range minCallID to maxCallID to
        /// WsSqlRecordedCalls. totalCountOfRecordsThatMatchSearchCriteria is the expected number of
        /// matches. It chooses between a single request and windowed requests, and it drives the
        /// remaining-count and percentage figures in the progress text.
        /// </summary>
        private void SearchRecycleBinByCallId(System.ComponentModel.BackgroundWorker localBackgroundWorker,
            ArchiveWS classicArchiveWS, int totalCountOfRecordsThatMatchSearchCriteria, long minCallID, long maxCallID)
        {
            Log.LogWrite(String.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));
            // The stopwatch feeds both the time-remaining estimate in each windowed progress
            // message and the elapsed time logged on exit.
            var totalElapsedTime =
                    new System.Diagnostics.Stopwatch();
            totalElapsedTime.Start();

            // Results are collected in a copy so that WsSqlRecordedCalls is only replaced at the
            // end, and only when no cancellation is pending.
            var recordedCallsList = new List<RecordedCalls>(WsSqlRecordedCalls);
            try
            {
                var sbTotalPipelineBatches = new StringBuilder();
                // The test is strictly less than, so an expected count equal to
                // MaxPipelineBufferSize takes the windowed path.
                if (totalCountOfRecordsThatMatchSearchCriteria < ArcStateItems.MaxPipelineBufferSize)
                {
                    // One request covers the whole ID range, using the credentials and admin flag
                    // from ObjFileImageInfo and the shared include-archived setting.
                    WsSqlRecycleBinCalls = classicArchiveWS.GetRecordedCallsInRecycleBinById(ObjFileImageInfo.UserName, ObjFileImageInfo.PassWord, ObjFileImageInfo.IsAdmin, ArcStateItems._includeArchivedCalls, minCallID, maxCallID);
                    recordedCallsList.AddRange(WsSqlRecycleBinCalls);

                    string auditLogSummary = string.Format("Audio Files Found: {2}; MinID: {0}; MaxID: {1};", minCallID, maxCallID, WsSqlRecycleBinCalls.Count().ToString("#,#"));
                    Log.LogWrite(auditLogSummary);

                    sbTotalPipelineBatches.AppendFormat(Properties.Resources.SRIPArchiveClientForm_SearchRecycleBinByCallId_Audio_Files_Found_MinID_MaxID,
                        minCallID, maxCallID, WsSqlRecycleBinCalls.Count().ToString("#,#"));
                    // The percentage argument is always 0. The message travels as the
                    // StringBuilder passed in the user-state slot.
                    localBackgroundWorker.ReportProgress(0, sbTotalPipelineBatches);
                }
                else
                {
                    // Windowed path: the ID range is walked in slices, with each slice fetched by
                    // its own web service call.
                    var remainingCount = totalCountOfRecordsThatMatchSearchCriteria ;
                    var minID = minCallID;
                    // Each window is inclusive and spans MaxPipelineBufferSize + 1 IDs, clipped at
                    // maxCallID. Example: with range 1 to 2500 and a buffer of 1000, the windows
                    // are 1–1001, 1002–2002 and 2003–2500, after which minID 2501 ends the loop.
                    var maxID = minID + ArcStateItems.MaxPipelineBufferSize;
                    maxID = maxID > maxCallID ? maxCallID : maxID;
                    // The loop stops when the expected count is used up, when the cancellation
                    // flag is set, or when the window start passes maxCallID. The flag is checked
                    // only between requests, so a request in flight still completes.
                    while (remainingCount > 0 && (!ArcStateItems._cancellationPendingWebService && minID <= maxCallID))
                    {
                        // The field is overwritten on each pass, so after the loop it holds only
                        // the last window's calls.
                        WsSqlRecycleBinCalls = classicArchiveWS.GetRecordedCallsInRecycleBinById(ObjFileImageInfo.UserName, ObjFileImageInfo.PassWord, ObjFileImageInfo.IsAdmin, ArcStateItems._includeArchivedCalls, minID, maxID);
                        var searchCountThisPass = WsSqlRecycleBinCalls.Count();
                        // Both variables get the new remaining count. It can go below zero if the
                        // service returns more than expected, and the log text then shows "0".
                        var overallTotalRemainingCount = remainingCount = remainingCount - WsSqlRecycleBinCalls.Length;

                        string auditLogSummary = string.Format("Audio Files Found: {2}; MinID: {0}; MaxID: {1}; Remaining: {3};", minID, maxID, searchCountThisPass.ToString("0#,#"), overallTotalRemainingCount > 0 ? overallTotalRemainingCount.ToString("0#,#") : "0");
                        Log.LogWrite(auditLogSummary);

                        int foundSoFar = (totalCountOfRecordsThatMatchSearchCriteria - remainingCount);
                        // This is the share found so far, truncated to a whole number. Example: an
                        // expected 2500 with 1000 found gives 40.
                        int percentageOfAudioFilesFound = (int)(((double)foundSoFar / (double.Parse(totalCountOfRecordsThatMatchSearchCriteria.ToString(System.Globalization.CultureInfo.InvariantCulture)))) * 100);

                        // TimeRemainingEstimate receives the expected total, the found-so-far
                        // count and the running stopwatch.
                        auditLogSummary = string.Format("Total Audio Files: {3}; Found This Pass: {0}; Remaining: {1}; Percentage Done: {2}% - Time Remaining: {4};", searchCountThisPass.ToString("0#,#"), remainingCount.ToString("#,#"), percentageOfAudioFilesFound, totalCountOfRecordsThatMatchSearchCriteria.ToString("#,#"), TimeRemainingEstimate(totalCountOfRecordsThatMatchSearchCriteria, foundSoFar, totalElapsedTime));
                        // The same StringBuilder instance is cleared and refilled on each pass and
                        // handed to ReportProgress every time.
                        sbTotalPipelineBatches.Clear();
                        sbTotalPipelineBatches.AppendFormat(auditLogSummary);
                        localBackgroundWorker.ReportProgress(0, sbTotalPipelineBatches);

                        // An empty window adds nothing, but the loop still advances to the next
                        // window.
                        if (searchCountThisPass > 0)
                        {
                            recordedCallsList.AddRange(WsSqlRecycleBinCalls);
                        }
                        // The next window starts one past the previous end, so no ID is queried
                        // twice.
                        minID = maxID + 1;
                        maxID = minID + ArcStateItems.MaxPipelineBufferSize;
                        maxID = maxID > maxCallID ? maxCallID : maxID;
                    }
                }

                // When cancellation is pending, the calls gathered so far are discarded and
                // WsSqlRecordedCalls keeps its earlier contents.
                if (!ArcStateItems._cancellationPendingWebService)
                {
                        var wsSqlRecordedCallsArray =
                            new List<RecordedCalls>(recordedCallsList);

                        // The result holds the earlier calls followed by the recycle-bin calls,
                        // with nulls dropped. Each call is rebuilt as a new object from the listed
                        // properties.
                        WsSqlRecordedCalls =
                            wsSqlRecordedCallsArray.FindAll(i => i != null)
                            .ConvertAll(i => new RecordedCalls
                            {
                                CallExpires = i.CallExpires
                                ,
                                CallID = i.CallID
                                ,
                                CallTime = i.CallTime
                                ,
                                CategoryIconUrl = i.CategoryIconUrl
                                ,
                                CategoryID = i.CategoryID
                                ,
                                CategoryName = i.CategoryName
                                ,
                                ChannelName = i.ChannelName
                                ,
                                Comments = i.Comments
                                ,
                                StorageSize = i.StorageSize
                                ,
                                Duration = i.Duration
                                ,
                                ExtensionId = i.ExtensionId
                                ,
                                ExtnNumber = i.ExtnNumber
                                ,
                                FromCallerID = i.FromCallerID
                                ,
                                FromNumber = i.FromNumber
                                ,
                                ID = i.ID
                                ,
                                ISOFileID = i.ISOFileID
                                ,
                                Location = i.Location
                                ,
                                MD5Hash = i.MD5Hash
                                ,
                                RecorderAddress = i.RecorderAddress
                                ,
                                RecordingFileLink = i.RecordingFileLink
                                ,
                                RecordingFileLocation = i.RecordingFileLocation
                                ,
                                SaveRecording = i.SaveRecording
                                ,
                                TimeZoneDisplayName = i.TimeZoneDisplayName
                                ,
                                ToCallerID = i.ToCallerID
                                ,
                                ToDelete = i.ToDelete
                                ,
                                ToNumber = i.ToNumber
                                ,
                                ExternalLink = i.ExternalLink
                                ,
                                DirectionFlag = i.DirectionFlag
                                ,
                                CallGuid = i.CallGuid
                                ,
                                CallSurveyID = i.CallSurveyID
                                ,
                                ExtnDescription = i.ExtnDescription
                                ,
                                HasAudioMiningHit = i.HasAudioMiningHit
                                ,
                                RedirectFrom = i.RedirectFrom
                                ,
                                RedirectTo = i.RedirectTo
                                ,
                                SyncStatus = i.SyncStatus
                                ,
                                HasVideoRecordingFile = i.HasVideoRecordingFile,
                                ArchiveExternalLink = i.ArchiveExternalLink
                            }).ToArray();
                }
            }
            finally
            {
                // The elapsed time is read in finally, so the duration is logged even when a web
                // service call throws.
                var totalTimeSpan = totalElapsedTime.Elapsed;
                // Format and display the TimeSpan value.
                string elapsedTime = string.Format(
                    "{0:00}:{1:00}:{2:00}.{3:0000}", totalTimeSpan.Hours, totalTimeSpan.Minutes, totalTimeSpan.Seconds, totalTimeSpan.Milliseconds / 10);

                Log.LogWrite(String.Format("Exit {1}()... {0}", elapsedTime, MethodBase.GetCurrentMethod().Name));
                Log.LogWrite(String.Format("Exit {0}()...", MethodBase.GetCurrentMethod().Name));
            }
        }

        #endregion
    }
}
