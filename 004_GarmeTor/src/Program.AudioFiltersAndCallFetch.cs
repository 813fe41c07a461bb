/*
 * Fetches recorded-call metadata from an archive web service and prunes the resulting arrays
 * before archival. PopulateCallsArrayObjectByCallID runs the fetch with a bounded retry loop. It
 * either searches the recycle bin or calls PopulateCallsArrayObjectIn2KChunks, which splits a
 * call-ID range into windows and appends each window's results to the existing calls.
 * ProcessAudioDuplicates collapses audio records that share a recording file name.
 * RemoveAllScreenRecordingsWithNoMatchingAudio discards screen recordings whose call ID is absent
 * from the audio records. Each of these methods replaces the caller's array through a ref
 * parameter rather than editing it in place.
 */
#region
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using PelroNo.ArchiveWebRefClassic;
using PelroNo;
#endregion

namespace GarmeTor
{
    internal partial class Program
    {
        /// <summary>
        /// Drops screen recordings whose call ID has no audio record in callsArray. It replaces the
        /// caller's array through the ref parameter, also when no recording is kept.
        /// </summary>
        private static void RemoveAllScreenRecordingsWithNoMatchingAudio(
            ref ScreenRecordingForArchival[] screenRecordingVideoArray, RecordedCalls[] callsArray)
        {
            // Timed across the whole method so the exit log in the finally block reports elapsed
            // time even after the early return or an exception.
            var functionLevelStopWatch = new Stopwatch();
            functionLevelStopWatch.Start();

            Console.WriteLine("Enter RemoveAllScreenRecordingsWithNoMatchingAudio()...");
            try
            {
                // A null input leaves the caller's reference untouched; the finally block still
                // writes the exit line.
                if (screenRecordingVideoArray == null)
                {
                    Console.WriteLine("videos == null; leaving now... ");
                    return;
                }

                // Keys are the folder layout path joined with the bare file name, so recordings
                // stored in different source folders but with the same file name collapse to one
                // key. Videos are added before audio, and the first entry for a key wins.
                var callIdByFileName = new Dictionary<string, long>();

                var listOfAllAudioCallsIds = new List<long>();
                var listOfAllVideoCallsIds = new List<long>();
                string videoFolder = _isoDirectoryLayout;

                if (screenRecordingVideoArray != null)
                    foreach (
                        var v in screenRecordingVideoArray.ToList())
                    {
                        // The file name is everything after the last backslash; a location with no
                        // backslash gives LastIndexOf of -1, so the whole string is used.
                        string videoFileName = videoFolder + "\\" +
                                               v.RecordingFileLocation.Substring(
                                                   v.RecordingFileLocation.LastIndexOf(@"\",
                                                       StringComparison.Ordinal) + 1);
                        // Distinct video call IDs; these are later compared against the audio IDs
                        // to find the orphaned videos.
                        if (listOfAllVideoCallsIds.Contains(v.CallId).Equals(false))
                            listOfAllVideoCallsIds.Add(v.CallId);
                        if (callIdByFileName.ContainsKey(videoFileName).Equals(false))
                            callIdByFileName.Add(videoFileName, v.CallId);
                    }
                // Audio entries go into the same dictionary, but their call IDs are by definition
                // in the audio list, so the later query never selects them.
                if (callsArray != null)
                    foreach (RecordedCalls c in callsArray.ToList())
                    {
                        string audioFileName = videoFolder + "\\" +
                                               c.RecordingFileLocation.Substring(
                                                   c.RecordingFileLocation.LastIndexOf(@"\",
                                                       StringComparison.Ordinal) + 1);
                        if (listOfAllAudioCallsIds.Contains(c.CallID).Equals(false))
                            listOfAllAudioCallsIds.Add(c.CallID);
                        if (callIdByFileName.ContainsKey(audioFileName).Equals(false))
                            callIdByFileName.Add(
                                audioFileName,
                                c.CallID);
                    }

                // Set difference on call IDs, e.g. video IDs {10, 11, 12} and audio IDs {10, 12}
                // give {11}.
                var listOfVideosWithoutMatchingAudio = (from a in listOfAllVideoCallsIds
                    where listOfAllAudioCallsIds.Contains(a) == false
                    select a).ToList();

                ScreenRecordingForArchival[] localScreenRecordingVideoArray = screenRecordingVideoArray == null
                    ? new List<ScreenRecordingForArchival>().ToArray()
                    : screenRecordingVideoArray.ToArray();
                var screenRecordingVideosWithoutAudioSRFAObjects = new List<ScreenRecordingForArchival>();
                // Walks every file key whose call ID has no audio, which yields one path per
                // distinct file name of an orphaned video.
                foreach (
                    string pathOfVideoWithoutAudio in
                    (from entry in callIdByFileName
                        let inThere = listOfVideosWithoutMatchingAudio.Contains(entry.Value)
                        where inThere
                        select entry.Key))
                {
                    // Match by bare file name, because the dictionary key carries the layout
                    // folder rather than the recording's real location.
                    string fileNameOfVideoWithoutAudio = GetRecordingFileName(pathOfVideoWithoutAudio);
                    string logMessage = string.Format(
                        "SRF file \"{0}\" does not have a matching audio file; will not attempt to download it...",
                        fileNameOfVideoWithoutAudio);
                    Console.WriteLine(logMessage);
                    // Any exception while matching this file name is swallowed, so that recording
                    // is not added to the removal list and stays in the output.
                    try
                    {
                        //the srf name we are looking for (we already know it has no matching audio)
                        var localSrfModel = (from videoForArchival in localScreenRecordingVideoArray
                            let srfName = GetRecordingFileName(videoForArchival.RecordingFileLocation)
                            where srfName.Equals(fileNameOfVideoWithoutAudio)
                            select videoForArchival).
                            FirstOrDefault(e => screenRecordingVideosWithoutAudioSRFAObjects.Contains(e) != true);
                        if (localSrfModel != null)
                            screenRecordingVideosWithoutAudioSRFAObjects.Add(localSrfModel);
                    }
                    catch
                    {
                    }
                }

                if (screenRecordingVideoArray != null)
                {
                    // Except removes the collected orphans and also yields each remaining element
                    // only once.
                    List<ScreenRecordingForArchival> screenRecordingsWithAudio =
                        (from i in screenRecordingVideoArray.ToList()
                            select i).Except(screenRecordingVideosWithoutAudioSRFAObjects).ToList();

                    // Both lists are empty only when the input array is empty; then the caller's
                    // array is left as it was. Otherwise it is rebuilt from new objects with every
                    // listed property copied, and null entries are dropped.
                    if (screenRecordingsWithAudio.Any() || screenRecordingVideosWithoutAudioSRFAObjects.Any())
                        screenRecordingVideoArray =
                            (screenRecordingsWithAudio.FindAll(i => i != null)).ConvertAll(
                                i => new ScreenRecordingForArchival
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
            }
            finally
            {
                // Runs on every exit path, including the early null return, where the count line
                // is skipped.
                if (screenRecordingVideoArray != null)
                    Console.WriteLine("3b. Updated ScreenRecordingVideoArray List Count: " +
                                      screenRecordingVideoArray.Length);
                Console.WriteLine("Exit RemoveAllScreenRecordingsWithNoMatchingAudio()... " +
                                  FormatElapsedTime(functionLevelStopWatch));
            }
        }

        /// <summary>
        /// Adds one to the running count for each extra copy of a recording file name and returns
        /// the new total. When the total is above zero, it replaces callsArray with one record per
        /// file name.
        /// </summary>
        private static int ProcessAudioDuplicates(int audioDuplicates, ref RecordedCalls[] callsArray)
        {
            // Groups only records with a non-empty location, keyed by the text after the last
            // backslash. Only groups with more than one member are kept.
            var duplicateRecordingsInPlay =
                from v in callsArray.ToList()
                let recordingFileLocation = v.RecordingFileLocation
                where string.IsNullOrEmpty(recordingFileLocation) != true
                group v by recordingFileLocation.Substring(recordingFileLocation.LastIndexOf(@"\",
                    StringComparison.Ordinal) + 1)
                into g
                where g.Count() > 1
                select new {FileName = g.Key, FileCount = g.Count()};
            foreach (var q2 in duplicateRecordingsInPlay.Where(i => i != null))
            {
                string filename = string.IsNullOrEmpty(q2.FileName) ? "***NO AUDIO FILENAMES***" : q2.FileName;
                Console.WriteLine("CallsArray: FileName {0} exists {1} times", filename,
                    q2.FileCount);
                // A file present 3 times adds 2, since one copy is kept. The Interlocked call acts
                // on this method's own copy of the count, which the method returns.
                Interlocked.Add(ref audioDuplicates, q2.FileCount - 1);
            }

            // Deduplication also runs when the caller passed in a positive count, even if this
            // call found no new duplicates.
            if (audioDuplicates > 0)
            {
                Console.WriteLine(@"Number of recordings downloaded: {0}", callsArray.Length);
                Console.WriteLine(@"Number of recording duplicates: {0}", audioDuplicates);
                // This grouping uses GetRecordingFileName over all records, including those with
                // empty locations, and keeps the first record of each group in input order.
                var allRecordingFilesWithoutDups = (from g in callsArray.ToList()
                    group g by GetRecordingFileName(g.RecordingFileLocation)
                    into u
                    select u.First()).ToList();

                // When the grouping yields nothing, callsArray is not reassigned. Otherwise each
                // kept record is copied into a new RecordedCalls, and null entries are dropped.
                if (allRecordingFilesWithoutDups.Any())
                    callsArray = allRecordingFilesWithoutDups.FindAll(i => i != null).ConvertAll(
                        i => new RecordedCalls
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

                if (callsArray != null)
                    Console.WriteLine("New CallArray List Count: " + callsArray.Length);
            }
            return audioDuplicates;
        }

        /// <summary>
        /// Fills calls for the range minCallId..maxCallId. attempts and done are ref parameters, so
        /// the caller sees how many tries were used and whether the fetch finished. If done is
        /// already true, or attempts has reached the limit, no request is made. calls must be
        /// non-null, because the chunked path builds a List from it.
        /// </summary>
        private static void PopulateCallsArrayObjectByCallID(FileImageInfo objFileImageInfo,
            ArchiveWS objArchiveWebService, ref int attempts, ref bool done, ref RecordedCalls[] calls, long minCallId,
            long maxCallId, int totalCountOfAudioRecordsThatMatchCriteria)
        {
            try
            {
                Debug.Assert(calls != null, "calls != null");
                while (done.Equals(false) && attempts < _maxAttemptsToContactServer)
                {
                    try
                    {
                        // Counted before the request, so the failure handling below compares the
                        // attempt that just failed against the limit.
                        Interlocked.Increment(ref attempts);

                        // The recycle-bin search and the chunked call-detail fetch are
                        // alternatives, chosen by the flag in the file image info.
                        if (objFileImageInfo.ArchiveRecyleBin)
                        {
                            SearchRecycleBinByCallId(objArchiveWebService, objFileImageInfo,
                                totalCountOfAudioRecordsThatMatchCriteria, minCallId, maxCallId, ref calls);

                            done = true;
                        }
                        else
                        {
                            PopulateCallsArrayObjectIn2KChunks(objArchiveWebService,
                                totalCountOfAudioRecordsThatMatchCriteria, minCallId, maxCallId, ref calls,
                                ref objFileImageInfo);

                            done = true;
                        }

                        bool gotRecordingFileNames;
                        if (calls != null && calls.Any() && done.Equals(false))
                        {
                            gotRecordingFileNames =
                                calls.ToList().Any(rfl => string.IsNullOrEmpty(rfl.RecordingFileLocation).Equals(false) || rfl.HasVideoRecordingFile);
                            if (gotRecordingFileNames.Equals(false))
                            {
                                string logMessage =
                                    objFileImageInfo.ArchiveRecyleBin
                                        ? "Recycle Bin: RecordingFileLocation not found: wait 7 seconds and try retrieving data again..."
                                        : "Call Detail: RecordingFileLocation not found: wait 7 seconds and try retrieving data again...";
                                Console.WriteLine(logMessage);
                                Thread.Sleep(7 * OneSecond);
                            }
                            done = gotRecordingFileNames;
                        }
                        else
                        {
                            done = true;
                        }
                    }
                    catch (System.Web.Services.Protocols.SoapException fex)
                    {
                        var msg = string.
                            Format(
                                "Invalid credentials provided, login attempt failed. Msg: {0} Exception: {1} StackTrace: {2}...",
                                fex.Message,
                                fex.InnerException,
                                fex.StackTrace);
                        UpdateEventViewer(msg, EventLogEntryType.Error);
                        msg = string.
                            Format(
                                "An error occurred while running this application:\n" +
                                "Invalid credentials provided, login attempt failed.");
                        throw new SRIPArchiveServerException(msg);
                    }
                    catch (Exception ex)
                    {
                        string msg = string.
                            Format(
                                @"Web service request failed. Attempt #{2}. Msg: {0} Exception {1}...",
                                ex.Message,
                                ex.InnerException,
                                attempts);
                        UpdateEventViewer(msg, EventLogEntryType.Error);

                        // After the last allowed attempt fails, the generic exception is replaced
                        // by one that points at the Call Recording URL.
                        if (attempts >= _maxAttemptsToContactServer)
                        {
                            msg = string.
                                Format(
                                    "An error occurred while running this application:\n" +
                                    "Web service request failed - verify that the Call Recording URL is correct.");
                            throw new SRIPArchiveServerException(msg);
                        }

                        // Timeouts are not retried; the exception is thrown on the first
                        // occurrence, whatever the attempt count.
                        if (ex.Message.ToUpper().Contains("OPERATION HAS TIMED OUT"))
                            throw new SRIPArchiveServerException(ErrorMessageString(ex));

                        // An HTML reply where XML was expected is reported as an incompatible
                        // service and is not retried.
                        if (
                            ex.Message.ToUpper()
                                .Contains(
                                    "CLIENT FOUND RESPONSE CONTENT TYPE OF 'TEXT/HTML; CHARSET=UTF-8', BUT EXPECTED 'TEXT/XML'")
                            )
                            throw
                                new SRIPArchiveServerException(
                                    "The web service found at the Call Recording URL is not compatible with this version of the ARC tool...");

                        // Any other failure waits one second and loops for another attempt.
                        Thread.Sleep(OneSecond);
                    }
                }
            }
            finally
            {
                // Runs on success and on the exception paths, so the count is printed even when an
                // exception is about to propagate.
                if (calls != null)
                    Console.WriteLine("\r\n" + "Authenticated successfully." + "\r\n\r\n" + "Found " +
                                      calls.Length.ToString(CultureInfo.InvariantCulture) +
                                      " audio record(s) in db that match the search criteria.");
            }
        }

        /// <summary>
        /// Appends the records fetched for the ID range to the existing calls and passes the
        /// combined list to PackagePeriodDataIntoCallsArray, which writes the result back through
        /// the calls ref parameter.
        /// </summary>
        private static void PopulateCallsArrayObjectIn2KChunks(ArchiveWS objArchiveWebService,
            int totalCountOfAudioRecordsThatMatchCriteria, long minCallId, long maxCallId, ref RecordedCalls[] calls,
            ref FileImageInfo objFileImageInfo)
        {
            var localList = new List<RecordedCalls>(calls);
            RecordedCalls[] localCalls;
            // When the expected count is below the buffer size, the whole range is fetched in one
            // request.
            if (totalCountOfAudioRecordsThatMatchCriteria < MaxItemsInPipeLineBuffer)
            {
                localCalls = objArchiveWebService.GetRecordedCallsToBeArchivedById(
                    objFileImageInfo.UserName,
                    objFileImageInfo.PassWord,
                    objFileImageInfo.StartDateRange,
                    objFileImageInfo.EndDateRange,
                    objFileImageInfo.IsAdmin,
                    _includeArchivedCalls,
                    minCallId,
                    maxCallId);
                localList.AddRange(localCalls);
                Console.WriteLine("MinCallID: {0} MaxCallID: {1} Found: {2}",
                    minCallId, maxCallId, localCalls.Count());
            }
            else
            {
                int howManyLeft = totalCountOfAudioRecordsThatMatchCriteria;
                var localMinCallId = minCallId;
                // Each window spans buffer size plus one IDs, since both bounds are inclusive, and
                // is clamped to maxCallId. With a buffer of 100, min 1 and max 250, the windows
                // are 1–101, 102–202 and 203–250.
                var localMaxCallId = localMinCallId + MaxItemsInPipeLineBuffer;
                localMaxCallId = localMaxCallId > maxCallId ? maxCallId : localMaxCallId;
                // The loop stops when the records received reach the expected total, or when the
                // next window would start past maxCallId, whichever comes first.
                while (howManyLeft > 0 && localMinCallId <= maxCallId)
                {
                    localCalls = objArchiveWebService.GetRecordedCallsToBeArchivedById(
                        objFileImageInfo.UserName,
                        objFileImageInfo.PassWord,
                        objFileImageInfo.StartDateRange,
                        objFileImageInfo.EndDateRange,
                        objFileImageInfo.IsAdmin,
                        _includeArchivedCalls,
                        localMinCallId,
                        localMaxCallId);
                    // If a window returns more records than remain, howManyLeft goes negative and
                    // the loop ends.
                    howManyLeft -= localCalls.Length;
                    Console.WriteLine("MinCallID: {0} MaxCallID: {1} Found: {2} Remaining: {3}", localMinCallId,
                        localMaxCallId, localCalls.Count(), howManyLeft);
                    localList.AddRange(localCalls);
                    // The next window starts just after the previous upper bound, so no ID is
                    // requested twice.
                    localMinCallId = localMaxCallId + 1;
                    localMaxCallId = localMinCallId + MaxItemsInPipeLineBuffer;
                    localMaxCallId = localMaxCallId > maxCallId ? maxCallId : localMaxCallId;
                }
            }

            PackagePeriodDataIntoCallsArray(localList, ref calls);
        }
    }
}
