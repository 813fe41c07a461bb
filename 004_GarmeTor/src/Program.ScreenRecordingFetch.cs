/*
 * Fetches recording metadata from the archive SOAP service and packages it into arrays for
 * archiving. PopulateScreenRecordingVideoArrayObjectByScreenRecordingId retries the fetch and
 * turns service failures into SRIPArchiveServerException. It calls
 * PopulateScreenRecordingVideoArrayObjectIn2KChunks, which pulls records in screen-recording ID
 * windows, and PackagePeriodDataIntoScreenRecordingVideoArray then drops nulls, copies the records
 * and sorts them by CallId. The members marked Obsolete with error set to true split a date range
 * into an opening partial span, whole hours and a closing partial span. They retry a span while
 * none of its records has a recording file location. Results and retry state travel through ref
 * parameters rather than return values, and retry limits, buffer size and day limit come from
 * Program's static members.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Itenso.TimePeriod;
using PelroNo;
using PelroNo.ArchiveWebRefClassic;

namespace GarmeTor
{
    internal partial class Program
    {
        /// <summary>
        /// Fetches calls from one second after the last whole collected hour up to the end of the
        /// requested limits and appends them to callsArrayChunks. For example, with Periods.End at
        /// 17:00:00 and Limits.End at 17:42:10 it asks for 17:00:01 to 17:42:10. The Obsolete
        /// attribute with true makes any call from non-obsolete code a compile error.
        /// </summary>
        [Obsolete("No longer in use...", true)]
        private static void GetClosingPartialPeriodAudioData(FileImageInfo objFileImageInfo, ArchiveWS wsSoapClient, List<RecordedCalls> callsArrayChunks, CalendarPeriodCollector timePeriodCollector)
        {
            Console.WriteLine("Step 3: Get Closing Partial Data.");
            var isDone = false;
            var attempts = 0;
            var recordedCallsArray = new RecordedCalls[0];
            bool propertyNotNull;
            string msg;

            // A non-empty result in which no call has a RecordingFileLocation is retried after
            // ChunkRetryWaitTimeInMilliseconds, up to ChunkRetryLimit times; a null or empty
            // result ends the loop after this pass.
            while (!isDone && attempts < ChunkRetryLimit)
            {
                recordedCallsArray = wsSoapClient.GetRecordedCallsToBeArchived(objFileImageInfo.UserName,
                    objFileImageInfo.PassWord, timePeriodCollector.Periods.End.AddSeconds(1),
                    timePeriodCollector.Limits.End, objFileImageInfo.IsAdmin, _includeArchivedCalls);

                if ((recordedCallsArray != null) && recordedCallsArray.Any())
                {
                    // One call with a location is enough to accept the whole array, including
                    // calls that still lack one.
                    propertyNotNull = recordedCallsArray.ToList().Any(rfl => !(string.IsNullOrEmpty(rfl.RecordingFileLocation)));

                    if (!propertyNotNull)
                    {
                        msg = "Call Detail (Hourly): RecordingFileLocation not found: wait " + ChunkRetryWaitTimeInMilliseconds + " ms and try retrieving data again...";
                        Console.WriteLine(msg);
                        Thread.Sleep(ChunkRetryWaitTimeInMilliseconds);
                    }
                    isDone = propertyNotNull;
                }
                else
                {
                    // Together with the increment below, attempts passes the limit, so the while
                    // condition fails on the next check.
                    attempts = ChunkRetryLimit;  // Recordset empty - finished populating collection
                }
                Interlocked.Increment(ref attempts);
            }

            // Reaching here without isDone means either nothing came back or the retries ran out
            // while every location was still empty; in both cases nothing is appended and only the
            // message differs.
            if (!isDone)
            {
                var log = "Period: {0} - {1} ----> Found {2} record(s) for this period...";
                var recordCount = recordedCallsArray == null ? 0 : recordedCallsArray.Count();
                if (recordCount > 0)
                {
                    log = "Period: {0} - {1} ----> Found {2} record(s) for this period but none with a recording file location...";
                }
                Console.WriteLine(log, timePeriodCollector.Periods.End.AddSeconds(1).ToString("s"), timePeriodCollector.Limits.End.ToString("s"), recordCount);
            }
            else
            {
                callsArrayChunks.AddRange(recordedCallsArray);
            }

            // Logged even when nothing was appended, so Records can exceed the growth in Final
            // Total.
            if (recordedCallsArray != null)
            {
                Console.WriteLine("Period: {0} - {1} - Records: {2} - Final Total: {3}",
                    timePeriodCollector.Periods.End.AddSeconds(1).ToString("s"), timePeriodCollector.Limits.End.ToString("s"),
                    recordedCallsArray.Count(),
                    callsArrayChunks.Count);
            }
        }

        /// <summary>
        /// Appends the recycle-bin calls after the existing calls, drops null entries, and replaces
        /// calls through the ref parameter with new RecordedCalls objects. Only the properties
        /// listed in the initializer are carried into the new objects; any others keep their
        /// defaults.
        /// </summary>
        [Obsolete("No longer in use...", true)]
        private static void SearchRecycleBin(FileImageInfo objFileImageInfo, ArchiveWS objArchiveWebService,
            ref RecordedCalls[] calls)
        {
            var recycleBinCalls = objArchiveWebService.GetRecordedCallsInRecycleBin(objFileImageInfo.UserName,
                objFileImageInfo.PassWord, objFileImageInfo.IsAdmin, _includeArchivedCalls);

            var items = new List<RecordedCalls>(calls);

            try
            {
                foreach (var recycleBinCall in recycleBinCalls)
                {
                    items.Add(recycleBinCall);
                }

                // FindAll runs before ConvertAll so the copy lambda never dereferences a null
                // entry; the order, existing calls first, is kept.
                calls = items.FindAll(i => i != null).ConvertAll(i => new RecordedCalls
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
                    DirectionFlag = i.DirectionFlag
                }).ToArray();
            }
            finally
            {
                items = null;
            }
        }

        /// <summary>
        /// Runs the ID-window fetch with retries and logs how many records videos holds when it
        /// finishes. attempts and done are ref so the caller sees how many tries were used and
        /// whether the fetch succeeded. If done is already true or attempts already equals
        /// _maxAttemptsToContactServer, nothing is fetched and only the count is logged.
        /// </summary>
        private static void PopulateScreenRecordingVideoArrayObjectByScreenRecordingId(FileImageInfo objFileImageInfo, ArchiveWS objArchiveWebService, 
                                                                                                int totalCountOfVideoRecordsThatMatchCriteria,
                                                                                                    long minScreenRecordingId, long maxScreenRecordingId, 
                                                                                                        ref int attempts, ref bool done, 
                                                                                                            ref ScreenRecordingForArchival[] videos)
        {
            try
            {
                while (!done && attempts < _maxAttemptsToContactServer)
                {
                    try
                    {
                        // Counted before the call so the attempt number in the log and the limit
                        // check below include the attempt that just failed.
                        Interlocked.Increment(ref attempts);

                        // videos is reassigned only at the very end of the chunk fetch, so a
                        // failure part way through leaves it untouched. The next attempt then
                        // starts again from the caller's array instead of adding the same records
                        // twice.
                        PopulateScreenRecordingVideoArrayObjectIn2KChunks(ref objFileImageInfo, objArchiveWebService,
                            minScreenRecordingId, maxScreenRecordingId, totalCountOfVideoRecordsThatMatchCriteria, ref videos);
                        done = true;
                    }
                    catch (System.Web.Services.Protocols.SoapException fex)
                    {
                        // A SOAP fault is treated as a failed login and is not retried. This
                        // clause must stay ahead of the general catch, since SoapException derives
                        // from Exception. The exception thrown here is not caught by the catch
                        // below it, so it leaves the loop directly.
                        var msg = string.Format("Invalid credentials provided, login attempt failed. Msg: {0} Exception: {1} StackTrace: {2}...", fex.Message, fex.InnerException, fex.StackTrace);
                        UpdateEventViewer(msg, EventLogEntryType.Error);
                        msg = "An error occurred while running this application:\nInvalid credentials provided, login attempt failed.";
                        throw new SRIPArchiveServerException(msg);
                    }
                    catch (Exception ex)
                    {
                        // Any other failure is logged with its attempt number. With
                        // _maxAttemptsToContactServer at 3, attempts 1 and 2 sleep OneSecond and
                        // loop, and attempt 3 throws.
                        var msg = string.Format("Web service request failed. Attempt #{2}. Msg: {0} Exception {1}...", ex.Message, ex.InnerException, attempts);

                        UpdateEventViewer(msg, EventLogEntryType.Error);
                        if (attempts >= _maxAttemptsToContactServer)
                        {
                            msg = "An error occurred while running this application:\nWeb service request failed - verify that the Call Recording URL is correct.";
                            throw new SRIPArchiveServerException(msg);
                        }
                        Thread.Sleep(OneSecond);
                    }
                }
            }
            finally
            {
                // Runs whether the fetch succeeded or threw, so after a failure the count logged
                // is that of the caller's unchanged array.
                if (videos != null)
                    Console.WriteLine("Found {0} video record(s) in db that match the search criteria.", videos.Length.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Fetches all screen recordings with IDs from minScreenRecordingId to
        /// maxScreenRecordingId, adds them to the records already in videos, and hands the combined
        /// list to PackagePeriodDataIntoScreenRecordingVideoArray, which replaces videos.
        /// totalCountOfVideoRecordsThatMatchCriteria chooses between a single request and a
        /// windowed series, and it can end the series early.
        /// </summary>
        private static void PopulateScreenRecordingVideoArrayObjectIn2KChunks(ref FileImageInfo objFileImageInfo, ArchiveWS objArchiveWebService, long minScreenRecordingId, long maxScreenRecordingId, int totalCountOfVideoRecordsThatMatchCriteria, ref ScreenRecordingForArchival[] videos)
        {
            // Seeded with the current contents of videos, so records already held are kept and
            // come ahead of the new ones before sorting.
            var totalVideos = new List<ScreenRecordingForArchival>(videos);

            // Below the buffer size, the whole ID range is requested at once.
            if (totalCountOfVideoRecordsThatMatchCriteria < MaxItemsInPipeLineBuffer)
            {
                var batchVideoArray = objArchiveWebService.GetScreenRecordingsToBeArchivedById(objFileImageInfo.UserName, objFileImageInfo.PassWord, objFileImageInfo.IsAdmin, minScreenRecordingId, maxScreenRecordingId);
                totalVideos.AddRange(batchVideoArray);

                Console.WriteLine("MinScreenRecordingId: {0} MaxScreenRecordingId:  {1} - Found: {2}", minScreenRecordingId, maxScreenRecordingId, batchVideoArray.Count());
            }
            else
            {
                // Windows are ranges of IDs, not counts of records, and both ends are inclusive,
                // so each holds MaxItemsInPipeLineBuffer + 1 IDs. With a buffer of 2000 and IDs 1
                // to 5000, the windows are 1–2001, 2002–4002 and 4003–5000, the last one capped at
                // maxScreenRecordingId.
                var remainingCount = totalCountOfVideoRecordsThatMatchCriteria;
                var min = minScreenRecordingId;
                var max = min + MaxItemsInPipeLineBuffer;
                max = max > maxScreenRecordingId ? maxScreenRecordingId : max;

                // remainingCount starts at the expected total, so the loop can stop before reaching
                // maxScreenRecordingId once that many records have arrived.
                while (remainingCount > 0 && min <= maxScreenRecordingId)   // Either we're done because we ran out of items or we reached our max screen recording Id
                {
                    var batchVideoArray = objArchiveWebService.GetScreenRecordingsToBeArchivedById(objFileImageInfo.UserName, objFileImageInfo.PassWord, objFileImageInfo.IsAdmin, min, max);
                    // This chained assignment decrements remainingCount and logs the new value in the same
                    // step. It can go negative if a window returns more than the expected count.
                    var updatedTotalRecordsInPipelineAfterBatchFetch = remainingCount -= batchVideoArray.Length;
                    Console.WriteLine("MinScreenRecordingId: {0} MaxScreenRecordingId: {1} Found: {2} Remaining: {3}", min, max, batchVideoArray.Count(), updatedTotalRecordsInPipelineAfterBatchFetch);

                    totalVideos.AddRange(batchVideoArray);

                    // Starting the next window one past max keeps the inclusive windows from
                    // overlapping, so no ID is requested twice.
                    min = max+1;
                    max = min + MaxItemsInPipeLineBuffer;
                    // The cap can make the final window shorter; after it, min exceeds
                    // maxScreenRecordingId and the loop ends.
                    max = max > maxScreenRecordingId ? maxScreenRecordingId : max;
                }
            }

            // Packaging filters nulls, copies and sorts the combined list, then replaces videos.
            PackagePeriodDataIntoScreenRecordingVideoArray(totalVideos, ref videos);
        }

        /// <summary>
        /// Drops null entries, copies each remaining record into a new ScreenRecordingForArchival
        /// with only the listed properties, and returns them through videos ordered by CallId.
        /// OrderBy is a stable sort, so records sharing a CallId keep the order in which they were
        /// added.
        /// </summary>
        private static void PackagePeriodDataIntoScreenRecordingVideoArray(List<ScreenRecordingForArchival> screenRecordingVideoArrayChunks, ref ScreenRecordingForArchival[] videos)
        {
            // ------------------------------------------------- //
            // Iterate Screen Recordings Array and Package values in store
            // ------------------------------------------------- //
            Console.WriteLine("Step 4: Package Period Data in ScreenRecordingVideoArray Object.");
            // The previous contents of videos are discarded here. A caller that wants to keep them
            // must already have put them in the list, as both fetch methods do.
            videos = screenRecordingVideoArrayChunks.FindAll(i => i != null).ConvertAll(i =>
                new ScreenRecordingForArchival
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
                        ScreenRecordingVideoLink = i.ScreenRecordingVideoLink ,
                        StartPos = i.StartPos,
                        StartTime = i.StartTime,
                        ToDelete = i.ToDelete
                    }).OrderBy(r => r.CallId).ToArray();
        }

        /// <summary>
        /// Date-range form of the retry wrapper, with the same attempt counting, one-second pause
        /// and exception translation. It catches FaultException as the login failure and fetches
        /// hourly chunks between StartDateRange and EndDateRange.
        /// </summary>
        [Obsolete("No longer in use...", true)]
        private static void PopulateScreenRecordingVideoArrayObject(FileImageInfo objFileImageInfo, ArchiveWS objArchiveWebService,
            ref int attempts, ref bool done, ref ScreenRecordingForArchival[] videos)
        {
            try
            {
                while (!done && attempts < _maxAttemptsToContactServer)
                {
                    try
                    {
                        var start = objFileImageInfo.StartDateRange;
                        var end = objFileImageInfo.EndDateRange;
                        Interlocked.Increment(ref attempts);
                        // The arguments go end then start, matching the parameter order of the
                        // hourly method.
                        PopulateScreenRecordingVideoArrayObjectInHourlyChunks(ref objFileImageInfo, objArchiveWebService,
                            end, start, ref videos);
                        done = true;
                    }
                    catch (FaultException fex)
                    {
                        var msg = string.Format("Invalid credentials provided, login attempt failed. Msg: {0} Exception: {1} StackTrace: {2}...", fex.Message, fex.InnerException, fex.StackTrace);
                        UpdateEventViewer(msg, EventLogEntryType.Error);
                        msg = "An error occurred while running this application:\nInvalid credentials provided, login attempt failed.";
                        throw new SRIPArchiveServerException(msg);
                    }
                    catch (Exception ex)
                    {
                        var msg = string.Format("Web service request failed. Attempt #{2}. Msg: {0} Exception {1}...", ex.Message, ex.InnerException, attempts);

                        UpdateEventViewer(msg, EventLogEntryType.Error);
                        if (attempts >= _maxAttemptsToContactServer)
                        {
                            msg = "An error occurred while running this application:\nWeb service request failed - verify that the Call Recording URL is correct.";
                            throw new SRIPArchiveServerException(msg);
                        }
                        Thread.Sleep(OneSecond);
                    }
                }
            }
            finally
            {
                if (videos != null) 
                    Console.WriteLine("Found {0} video record(s) in db that match the search criteria.", videos.Length.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Trims the request to at most _archiveNumberOfDaysLimit days and splits it into whole
        /// hours. It fetches an opening partial span, the whole hours and a closing partial span
        /// into one list, then packages that list into videos. When the range holds no whole hour,
        /// it makes a single request for the full range instead.
        /// </summary>
        [Obsolete("No longer in use...", true)]
        private static void PopulateScreenRecordingVideoArrayObjectInHourlyChunks(ref FileImageInfo objFileImageInfo, ArchiveWS wsSoapClient, DateTime endTime, DateTime startTime,
                                                                                        ref ScreenRecordingForArchival[] videos)
        {
            var stopWatch = new Stopwatch();
            stopWatch.Start();
            Console.WriteLine("Enter PopulateScreenRecordingVideoArrayObjectInHourlyChunks()...");
            try
            {
                // Starts from the existing contents of videos so that packaging keeps them.
                var screenRecordingVideoArrayChunks = new List<ScreenRecordingForArchival>(videos);

                // Only whole days count. With a limit of 30, a 45-day request moves the start
                // forward 15 days and keeps the most recent 30, while a request of 30 days and 23
                // hours is left as it is.
                if ((endTime.Subtract(startTime).Days > _archiveNumberOfDaysLimit))
                {
                    var excessDays = (endTime.Subtract(startTime).Days - _archiveNumberOfDaysLimit);
                    startTime = startTime.AddDays(excessDays);
                    // Written back through the ref parameter so the caller and the single-request
                    // branch below both use the trimmed start.
                    objFileImageInfo.StartDateRange = startTime;
                    Console.WriteLine("Request is {0} days over maximum. Reset start time to: {1}", excessDays, startTime);
                }

                var filter = new CalendarPeriodCollectorFilter();
                var limits = new CalendarTimeRange(startTime, endTime);
                // The timezone calendar 'ApplicationCalendar' set up within the service webref is different
                // than the calendar we are using here, so if we use any of the calendar hour, day, week or month collectors
                // they will come back significantly shifted.  Instead, just request all the hours within the time range and 
                // we will calculate each hourly chunk manually to make sure we are not going to shift the data out of the initial 
                // request day.
                var timePeriodCollector = new CalendarPeriodCollector(filter, limits, SeekDirection.Forward, null);
                timePeriodCollector.CollectHours();  
                Console.WriteLine("Request Range: {0}", timePeriodCollector.Limits);
                Console.WriteLine("===== {0} Day(s) ===== {1} Hour(s) ===== {2} Minute(s) ===== {3} Second(s) ===== {4} Chunk(s) ===== ", 
                                            timePeriodCollector.Limits.Duration.Days, 
                                            timePeriodCollector.Limits.Duration.Hours,
                                            timePeriodCollector.Limits.Duration.Minutes,
                                            timePeriodCollector.Limits.Duration.Seconds,
                                            timePeriodCollector.Periods.Count);

                // The three steps run in this order so that the opening span, the hours and the
                // closing span cover the limits together; each partial span stops or starts one
                // second away from the whole hours.
                if (timePeriodCollector.Periods.Count > 0)
                {
                    GetOpeningPartialPeriodVideoData(objFileImageInfo, wsSoapClient, screenRecordingVideoArrayChunks, timePeriodCollector);
                    GetPeriodVideoData(objFileImageInfo, wsSoapClient, screenRecordingVideoArrayChunks, timePeriodCollector);
                    GetClosingPartialPeriodVideoData(objFileImageInfo, wsSoapClient, screenRecordingVideoArrayChunks, timePeriodCollector);

                    // ------------------------------------------------- //
                    // Iterate Screen Recordings Array and Package values in store
                    // ------------------------------------------------- //
                    PackagePeriodDataIntoScreenRecordingVideoArray(screenRecordingVideoArrayChunks, ref videos);
                }
                else
                {
                    // Uses objFileImageInfo's dates, which already hold any trimmed start, and
                    // replaces videos outright, so records passed in are not kept on this path.
                    videos = wsSoapClient.GetScreenRecordingsToBeArchived(objFileImageInfo.UserName,
                        objFileImageInfo.PassWord, objFileImageInfo.StartDateRange, objFileImageInfo.EndDateRange,
                        objFileImageInfo.IsAdmin);

                    Console.WriteLine("Period: {0} - {1} - Records: {2}", objFileImageInfo.StartDateRange.ToString("u", CultureInfo.InvariantCulture), objFileImageInfo.EndDateRange.ToString("u", CultureInfo.InvariantCulture), videos.Count());
                }
            }
            finally
            {
                // Logged in the finally block so the elapsed time is shown even when a fetch
                // throws.
                var ts = stopWatch.Elapsed;
                Console.WriteLine("Exit PopulateScreenRecordingVideoArrayObjectInHourlyChunks()... " + (String.Format("{0:00}:{1:00}:{2:00}.{3:0000}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds / 10)));
            }
        }

        /// <summary>
        /// Fetches the span from the start of the limits up to one second before the first whole
        /// collected hour and appends it to screenRecordingVideoArrayChunks. It uses the same retry
        /// on empty locations as the closing audio step.
        /// </summary>
        [Obsolete("No longer in use...", true)]
        private static void GetOpeningPartialPeriodVideoData(FileImageInfo objFileImageInfo, ArchiveWS wsSoapClient, List<ScreenRecordingForArchival> screenRecordingVideoArrayChunks, CalendarPeriodCollector timePeriodCollector)
        {
            Console.WriteLine("Step 1: Get Opening Partial Data Video.");
            var isDone = false;
            var attempts = 0;
            var screenRecordingVideoArray = new ScreenRecordingForArchival[0];
            bool propertyNotNull;
            string msg;

            while (!isDone && attempts < ChunkRetryLimit)
            {
                // When the limits start exactly on an hour, with minute and second both 0, the
                // start moves forward one second: 10:00:00 becomes 10:00:01, while 10:15:00 is
                // kept. The end is the first hour's start minus one second, so a first hour at
                // 11:00:00 gives 10:59:59.
                screenRecordingVideoArray =
                    wsSoapClient.GetScreenRecordingsToBeArchived(objFileImageInfo.UserName,
                        objFileImageInfo.PassWord,
                        timePeriodCollector.Limits.Start.Second <= 0 && timePeriodCollector.Limits.Start.Minute <= 0
                            ? timePeriodCollector.Limits.Start.AddSeconds(1)
                            : timePeriodCollector.Limits.Start,
                        timePeriodCollector.Periods.Start.AddSeconds(-1),
                        objFileImageInfo.IsAdmin);

                if ((screenRecordingVideoArray != null) && screenRecordingVideoArray.Any())
                {
                    propertyNotNull = screenRecordingVideoArray.ToList().Any(rfl => !(string.IsNullOrEmpty(rfl.RecordingFileLocation)));

                    if (! propertyNotNull)
                    {
                        msg = "Screen Recordings (Hourly): RecordingFileLocation not found: wait " + ChunkRetryWaitTimeInMilliseconds + " ms and try retrieving data again...";
                        Console.WriteLine(msg);
                        Thread.Sleep(ChunkRetryWaitTimeInMilliseconds);
                    }
                    isDone = propertyNotNull;
                }
                else
                {
                    // Null or empty: the loop ends after this pass and nothing is appended.
                    attempts = ChunkRetryLimit;  // Recordset empty - finished populating collection
                }
                Interlocked.Increment(ref attempts);
            }

            // The same start and end expressions are computed again for logging, so the printed
            // span matches the one requested.
            if (!isDone)
            {
                var log = "Period: {0} - {1} ----> Found {2} record(s) for this period...";
                var recordCount = screenRecordingVideoArray == null ? 0 : screenRecordingVideoArray.Count();
                if (recordCount > 0)
                {
                    log = "Period: {0} - {1} ----> Found {2} record(s) for this period but none with a recording file location...";
                }
                Console.WriteLine(log, timePeriodCollector.Limits.Start.Second <= 0 && timePeriodCollector.Limits.Start.Minute <= 0 ? timePeriodCollector.Limits.Start.AddSeconds(1).ToString("s") : timePeriodCollector.Limits.Start.ToString("s"), timePeriodCollector.Periods.Start.AddSeconds(-1).ToString("s"), recordCount);
            }
            else
            {
                // The whole array is appended once any record in it has a location.
                screenRecordingVideoArrayChunks.AddRange(screenRecordingVideoArray);
            }

            if (screenRecordingVideoArray != null)
            {
                Console.WriteLine("Period: {0} - {1} - Records: {2} - Initial Total: {3}",
                    timePeriodCollector.Limits.Start.Second <= 0 && timePeriodCollector.Limits.Start.Minute <= 0 ? timePeriodCollector.Limits.Start.AddSeconds(1).ToString("s") : timePeriodCollector.Limits.Start.ToString("s"), 
                    timePeriodCollector.Periods.Start.AddSeconds(-1).ToString("s"), 
                    screenRecordingVideoArray.Count(),
                    screenRecordingVideoArrayChunks.Count);
            }
        }
    }
}
