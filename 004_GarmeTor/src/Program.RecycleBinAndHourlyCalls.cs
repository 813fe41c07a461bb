/*
 * Fetches recorded-call records from an archive web service into a RecordedCalls array that the
 * caller passes by ref. It can search the recycle bin by call-ID range, or search by call time in
 * hourly chunks. The recycle-bin search asks for the whole ID range at once when the expected
 * count is below MaxItemsInPipeLineBuffer. Otherwise it walks the range in consecutive ID windows
 * until the expected count is used up. The time-based path trims the range to the day limit,
 * splits it into whole hours with Itenso's CalendarPeriodCollector, and queries the opening
 * partial span, each hour and the closing span into one shared list.
 * PackagePeriodDataIntoCallsArray then drops nulls from that list, copies the records and sorts
 * them by CallID. Methods marked Obsolete with error set to true cannot be called from compiled
 * code, so the time-based path and its retry wrapper are kept only as source.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Management;
using System.Linq;
using System.Diagnostics;
using System.Collections.Generic;
using System.ServiceModel;

using PelroNo.ArchiveWebRefClassic;

using Itenso.TimePeriod;

using PelroNo;



namespace GarmeTor
{
    partial class Program
    {

        #region RecycleBin Modification
        /// <summary>
        /// Adds recycle-bin records whose call IDs fall between minCallId and maxCallId to the
        /// records already in calls, then replaces calls with null-free copies. The expected total
        /// decides between one request and a windowed series of requests.
        /// </summary>
        private static void SearchRecycleBinByCallId(ArchiveWS objArchiveWebService, FileImageInfo objFileImageInfo,
            int totalCountOfAudioRecordsThatMatchCriteria, long minCallId, long maxCallId, ref RecordedCalls[] calls)
        {
            // Seeds the list with the caller's existing records so the new ones are appended
            // rather than replacing them; calls must not be null here, because the List
            // constructor throws on a null collection.
            List<RecordedCalls> callsArrayChunks = new List<RecordedCalls>(calls);

            // Below the buffer size the whole ID range is fetched in one request; at or above it
            // the range is split into windows so no single response grows past roughly the buffer
            // size.
            if (totalCountOfAudioRecordsThatMatchCriteria < MaxItemsInPipeLineBuffer)
            {
                // Credentials and admin flag come from objFileImageInfo, and the class-level
                // _includeArchivedCalls setting is passed unchanged to every request in this file.
                RecordedCalls[] tmpCalls = objArchiveWebService.GetRecordedCallsInRecycleBinById(objFileImageInfo.UserName,
                                                                                                    objFileImageInfo.PassWord,
                                                                                                    objFileImageInfo.IsAdmin,
                                                                                                    _includeArchivedCalls,
                                                                                                    minCallId,
                                                                                                    maxCallId);
                callsArrayChunks.AddRange(tmpCalls);

                // In the single-request branch the log shows the full requested ID range with the
                // count returned.
                Console.WriteLine("MinCallID: {0} MaxCallID:  {1} - Records: {2}", minCallId, maxCallId, tmpCalls.Count());
            }
            else
            {
                // pipeline
                int totalCount = totalCountOfAudioRecordsThatMatchCriteria;
                // The first window starts at minCallId and ends MaxItemsInPipeLineBuffer IDs
                // later, capped at maxCallId so a request never reaches past the requested range.
                long curMinCallId = minCallId;
                long curMaxCallId = curMinCallId + MaxItemsInPipeLineBuffer;
                curMaxCallId = curMaxCallId > maxCallId ? maxCallId : curMaxCallId;

                // Stops either when the expected number of records has been received or when the
                // windows have passed maxCallId, whichever comes first.
                while ((totalCount > 0) && (curMinCallId <= maxCallId))
                {
                    RecordedCalls[] tmpCalls =
                        objArchiveWebService.GetRecordedCallsInRecycleBinById(objFileImageInfo.UserName,
                                                                              objFileImageInfo.PassWord,
                                                                              objFileImageInfo.IsAdmin,
                                                                              _includeArchivedCalls,
                                                                              curMinCallId,
                                                                              curMaxCallId);
                    // Counting down the expected total lets the loop end before maxCallId once
                    // every expected record has arrived; IDs with no matching record simply return
                    // fewer items.
                    totalCount = totalCount - tmpCalls.Length;
                    // Logs each window with how many records it returned and how many are still
                    // expected.
                    Console.WriteLine("MinCallID: {0} MaxCallID: {1} Found: {2} Remaining: {3}", curMinCallId, curMaxCallId, tmpCalls.Count(), totalCount);
                    callsArrayChunks.AddRange(tmpCalls);

                    // grab a new set
                    curMinCallId = curMaxCallId + 1;
                    // The next window starts one ID after the previous end, so windows do not
                    // overlap. For example, with min 1, max 2500 and a buffer of 1000, the windows
                    // are 1–1001, 1002–2002 and 2003–2500.
                    curMaxCallId = curMinCallId + MaxItemsInPipeLineBuffer;
                    curMaxCallId = curMaxCallId > maxCallId ? maxCallId : curMaxCallId;

                }


            }

          // Null entries are dropped and every record is copied field by field into a new
          // RecordedCalls. Unlike PackagePeriodDataIntoCallsArray, the result keeps arrival order
          // and is not sorted by CallID.
          calls =   callsArrayChunks.FindAll(i => i != null)
                   .ConvertAll(i => new RecordedCalls 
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

                                      })
                  .ToArray();

        }
        #endregion

        #region Functions
            /// <summary>
            /// Builds the final calls array from the accumulated chunks by removing nulls, copying
            /// each record into a new RecordedCalls object and ordering the copies by CallID. The
            /// list passed in is read but not changed.
            /// </summary>
            private static void PackagePeriodDataIntoCallsArray(List<RecordedCalls> callsArrayChunks, ref RecordedCalls[] calls)
            {
                // This is the fourth step of PopulateCallsArrayObjectInHourlyChunks, after the
                // opening, hourly and closing requests have filled callsArrayChunks.
                Console.WriteLine("Step 4: Package Period Data in CallsArray Object.");
                // Sort and Null Check
                calls = callsArrayChunks.FindAll(i => i != null)
                                       .ConvertAll(i => new RecordedCalls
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
                                                            })
                                       .OrderBy(r => r.CallID).ToArray();
            }
        #endregion

        /// <summary>
        /// ObsoleteAttribute with error set to true turns any call to this method into a compile
        /// error. The method retries the whole fetch up to _maxAttemptsToContactServer times,
        /// sharing attempts and done with the caller through ref.
        /// </summary>
        [Obsolete("No longer in use...", true)]
        private static void PopulateCallsArrayObject(FileImageInfo objFileImageInfo, ArchiveWS objArchiveWebService, ref int attempts, ref bool done, ref RecordedCalls[] calls)
        {
            // The outer try/finally lets the record count be printed however the loop ends,
            // including when an exception leaves it.
            try
            {
                // The loop ends when done is set, when attempts reaches the limit, or when a catch
                // block rethrows. If retries run out without an exception, the loop exits quietly
                // with whatever calls holds.
                while (!done && attempts < _maxAttemptsToContactServer)
                {
                    try
                    {
                        // Start and end are read on every pass, so a start date trimmed by the
                        // hourly method on an earlier pass is used on the next one.
                        DateTime startTime = objFileImageInfo.StartDateRange;
                        DateTime endTime = objFileImageInfo.EndDateRange;

                        // attempts is incremented before the request, so the catch block's limit
                        // check counts the attempt that just failed.
                        Interlocked.Increment(ref attempts);

                        // The recycle-bin branch leaves done false so the RecordingFileLocation
                        // check below decides whether to retry. The call-detail branch sets done
                        // to true, so it skips that check and ends the loop.
                        if (objFileImageInfo.ArchiveRecyleBin)
                        {
                            SearchRecycleBin(objFileImageInfo, objArchiveWebService, ref calls);
                        }
                        else
                        {
                            PopulateCallsArrayObjectInHourlyChunks(ref objFileImageInfo, objArchiveWebService, endTime, startTime, ref calls);

                            done = true;
                        }

                        // Only a recycle-bin pass that returned at least one record gets here;
                        // success means at least one record has a non-empty RecordingFileLocation.
                        if (calls != null && calls.Any() && !done)
                        {
                            // In this mode sometimes it does not retrieve recording file location on matched criteria, this short wait and repeat fixes this
                            bool success = calls.ToList()
                                                .Any(rfl =>
                                                     string.IsNullOrEmpty(rfl.RecordingFileLocation).Equals(false));

                            if (!success)
                            {
                                // The wording depends on the mode, although only the recycle-bin
                                // mode can reach this point.
                                string msg = objFileImageInfo.ArchiveRecyleBin
                                                 ? "Recycle Bin: RecordingFileLocation not found: wait 7 seconds and try retrieving data again..."
                                                 : "Call Detail: RecordingFileLocation not found: wait 7 seconds and try retrieving data again...";

                                Console.WriteLine(msg);
                                // Fixed 7000 ms pause before the next pass, which matches the 7
                                // seconds given in the message.
                                Thread.Sleep(7000);
                            }

                            // A failed check leaves done false, so the loop fetches again as long
                            // as attempts are left.
                            done = success;
                        }


                        else
                        {
                            // A null or empty result, or any completed call-detail pass, is taken
                            // as final and no retry is made.
                            done = true;
                        }
                    }
                    catch (FaultException ex)
                    {
                        // A FaultException is logged as a credential failure, with its message,
                        // inner exception and stack trace written to the event log.
                        string verboseMessage = string.Format("Invalid credentials provided, login attempt failed. Msg: {0} Exception: {1} StackTrace: {2}...",
                            ex.Message, ex.InnerException, ex.StackTrace);

                        UpdateEventViewer(verboseMessage, EventLogEntryType.Error);

                        // The exception raised to the caller carries only the short user-facing
                        // text, not the exception details. Because it is thrown inside a catch
                        // clause, the sibling catch for Exception does not handle it, and it
                        // leaves the loop at once.
                        verboseMessage = string.Format("An error occurred while running this application:\nInvalid credentials provided, login attempt failed.");

                        // no retry...
                        throw new ZALRAREXArchiveServerException(verboseMessage);


                    }
                    catch (Exception ex)
                    {
                        // The format indices are out of order on purpose: {2} is the attempt
                        // number and {0}/{1} are the message and inner exception.
                        string verboseMessage = string.Format("Web service request failed. Attempt #{2}. Msg: {0} Exception {1}...",
                                       ex.Message, ex.InnerException, attempts);

                        UpdateEventViewer(verboseMessage, EventLogEntryType.Error);

                        // Once the attempt limit is reached, the failure is reported as a likely
                        // wrong Call Recording URL instead of being retried.
                        if (attempts >= _maxAttemptsToContactServer)
                        {
                            verboseMessage = string.Format("An error occurred while running this application:\nWeb service request failed - verify that the Call Recording URL is correct.");

                            throw new ZALRAREXArchiveServerException(verboseMessage);
                        }

                        // Timeouts are not retried; ErrorMessageString builds the text from the
                        // exception.
                        if (ex.Message.ToUpper().Contains("OPERATION HAS TIMED OUT"))
                        {                          
                            throw new ZALRAREXArchiveServerException(ErrorMessageString(ex));

                        }

                        // The upper-cased message is matched for an HTML response where XML was
                        // expected, which is reported as a service incompatible with this tool and
                        // not retried.
                        if (ex.Message.ToUpper().Contains("CLIENT FOUND RESPONSE CONTENT TYPE OF 'TEXT/HTML; CHARSET=UTF-8', BUT EXPECTED 'TEXT/XML'"))
                        {
                            throw new ZALRAREXArchiveServerException("The web service found at the Call Recording URL is not compatible with this version of the ARC tool...");
                        }

                        // Any other failure waits OneSecond and loops again, provided attempts
                        // remain.
                        Thread.Sleep(OneSecond);
                    }
                }
            }
            finally
            {

                if (calls != null)
                {
                    // Runs in the finally block, so this message prints whenever calls is
                    // non-null, whether the loop ended normally or by an exception.
                    Console.WriteLine("\r\nAuthenticated successfully.\r\n\r\nFound " + calls.Length.ToString(CultureInfo.InvariantCulture) + " audio record(s) in db that match the search criteria.");

                }
            }
        }

        // This method should grab all the data using defined filters 
        [Obsolete("No longer in use...", true)]
        private static void PopulateCallsArrayObjectInHourlyChunks(ref FileImageInfo objFileImageInfo, ArchiveWS wsSoapClient, DateTime endTime,
                                                                  DateTime startTime, ref RecordedCalls[] calls)
        {
            // Times its own run with a Stopwatch and prints the elapsed time on exit, including
            // when an exception is leaving the method.
            Console.WriteLine("Enter PopulateCallsArrayObjectInHourlyChunks()...");

            //The Stopwatch is used to measure time spans:
            Stopwatch watch = new Stopwatch();

            // Start Stopwatch to calculate elapsed time...
            watch.Start();

            try
            {
                // The existing records in calls are kept and the chunk results are appended after
                // them; calls must be non-null for this copy.
                List<RecordedCalls> callsArrayChunks = new List<RecordedCalls>(calls);

               

                // Clamps the request to _archiveNumberOfDaysLimit whole days by moving the start
                // forward. For example, with a limit of 30 and a 45-day-6-hour range, Days is 45,
                // so the start moves 15 days and the range becomes 30 days 6 hours. Because
                // TimeSpan.Days truncates, up to one extra partial day can remain.
                TimeSpan dateRange = endTime.Subtract(startTime);
                if (dateRange.Days > _archiveNumberOfDaysLimit)
                {
                    int checkForAllowableRange = (endTime.Subtract(startTime)).Days - _archiveNumberOfDaysLimit;
                    startTime = startTime.AddDays(checkForAllowableRange);
                    // The trimmed start is written back through ref so the caller and the
                    // no-period branch below use the shortened range.
                    objFileImageInfo.StartDateRange = startTime;

                    Console.WriteLine("Request is {0} days over maximum. Reset start time to: {1}", checkForAllowableRange, startTime);
                }

                // A default filter with CollectHours gathers the whole calendar hours inside the
                // range; Limits is the full range, and any partial hour at either end is left to
                // the opening and closing steps.
                CalendarPeriodCollectorFilter calendarPeriodCollectorFilter = new CalendarPeriodCollectorFilter();
                CalendarTimeRange calendarTimeRange = new CalendarTimeRange(startTime, endTime);
                CalendarPeriodCollector timePeriodCollector = new CalendarPeriodCollector(calendarPeriodCollectorFilter, calendarTimeRange);
                timePeriodCollector.CollectHours();
     
                // show all periods
                Console.WriteLine("Request Range: {0}", timePeriodCollector.Limits);
                // Prints the span of the whole range and the number of hourly chunks found.
                Console.WriteLine(@"===== {0} Day(s) ===== {1} Hour(s) ===== {2} Minute(s) ===== {3} Second(s) ===== {4} Chunk(s) ===== ",
                                   timePeriodCollector.Limits.Duration.Days, timePeriodCollector.Limits.Duration.Hours, timePeriodCollector.Limits.Duration.Minutes, 
                                   timePeriodCollector.Limits.Duration.Seconds, timePeriodCollector.Periods.Count);



                // With at least one whole hour, the range is covered in three parts: the opening
                // partial span before the first hour, each hour, and the closing partial span, all
                // appended to callsArrayChunks.
                if (timePeriodCollector.Periods.Count > 0)
                {
                    // STEP 1: open end (difference between start time and first period start)
                    GetOpeningPartialPeriodAudioData(objFileImageInfo, wsSoapClient, callsArrayChunks, timePeriodCollector);

                    // STEP 2: defines the periods... choice was made to chunk periods by the hour
                    GetPeriodAudioData(objFileImageInfo, wsSoapClient, callsArrayChunks, timePeriodCollector);

                    // STEP 3: closed end (last period end to difference between ends / closed end time to last period end)
                    GetClosingPartialPeriodAudioData(objFileImageInfo, wsSoapClient, callsArrayChunks, timePeriodCollector);

                    // STEP 4: repackage collected WS data into Calls struct...
                    PackagePeriodDataIntoCallsArray(callsArrayChunks, ref calls);
                }
                else
                {
                    // if there are no periods, the whole date range is used...
                    calls = wsSoapClient
                                .GetRecordedCallsToBeArchived(objFileImageInfo.UserName,
                                                               objFileImageInfo.PassWord,
                                                               objFileImageInfo.StartDateRange,
                                                               objFileImageInfo.EndDateRange,
                                                                       objFileImageInfo.IsAdmin,
                                                                       _includeArchivedCalls);

                }

            }
            finally
            {

                // Stop stopwatch
                watch.Stop();

                // The elapsed time is printed as hours:minutes:seconds followed by the
                // milliseconds divided by ten, zero-padded to four digits.
                TimeSpan ts = watch.Elapsed;

                // Format and display the TimeSpan value.
                string elapsedTime = String.Format("{0:00}:{1:00}:{2:00}.{3:0000}",
                                                   ts.Hours, ts.Minutes, ts.Seconds,
                                                   ts.Milliseconds / 10);

                Console.WriteLine("Exit PopulateCallsArrayObjectInHourlyChunks()... " + elapsedTime);
            }

        }
        /// <summary>
        /// Fetches the span from the start of the range up to one second before the first whole
        /// hour, retrying up to ChunkRetryLimit times while records come back without any
        /// RecordingFileLocation. Only a result that passes this check is appended to
        /// callsArrayChunks.
        /// </summary>
        [Obsolete("No longer in use...", true)]
        private static void GetOpeningPartialPeriodAudioData(FileImageInfo objFileImageInfo, ArchiveWS wsSoapClient,
            List<RecordedCalls> callsArrayChunks, CalendarPeriodCollector timePeriodCollector)
        {
            Console.WriteLine("Step 1: Get Opening Partial Data Audio.");
            // successFound and attempts control the retry loop; calls starts empty so the logging
            // after the loop has an array even if no request is made.
            bool successFound = false;
            int attempts = 0;
            RecordedCalls[] calls = new RecordedCalls[0];

            // The loop exits on a result with a file location, on an empty or null result
            // (attempts is forced to the limit), or after ChunkRetryLimit tries.
            while (!successFound && attempts < ChunkRetryLimit )
            {
                // The span ends at Periods.Start minus one second so it does not include the first
                // hourly chunk's start. The start is shifted by one second only when its minute
                // and second are both zero, for example 08:00:00 becomes 08:00:01.
                calls =
                    wsSoapClient.GetRecordedCallsToBeArchived(objFileImageInfo.UserName,
                                                              objFileImageInfo.PassWord,
                        // skip the first second of the beginning of first period
                                                              (timePeriodCollector.Limits.Start.Second <= 0 &&
                                                               timePeriodCollector.Limits.Start.Minute <= 0)
                                                                  ?
                                                                      timePeriodCollector.Limits.Start.AddSeconds(1)
                                                                  : timePeriodCollector.Limits.Start,
                                                              timePeriodCollector.Periods.Start.AddSeconds(-1),
                                                              objFileImageInfo.IsAdmin,
                                                              _includeArchivedCalls);

                // STEP 2a) NOTE: Handle discrepancy where if there's no LocationFileRecord retry...
                if (calls != null && calls.Any())
                {
                    // At least one record with a non-empty RecordingFileLocation counts as success
                    // for the whole chunk.
                    bool success = calls.ToList()
                                        .Any(rfl =>
                                             !string.IsNullOrEmpty(rfl.RecordingFileLocation)
                                            );

                    // Waits ChunkRetryWaitTimeInMilliseconds before the next try when every
                    // returned record lacks a file location.
                    if (!success) 
                    {
                        string msg = "Call Detail (Hourly): RecordingFileLocation not found: wait " + ChunkRetryWaitTimeInMilliseconds + " ms and try retrieving data again...";
                        Console.WriteLine(msg);
                        Thread.Sleep(ChunkRetryWaitTimeInMilliseconds);
                    }

                    // Setting successFound ends the loop on the next check; attempts is still
                    // incremented below.
                    successFound = success;
                  
                }
                else
                {
                    // exit cond...
                    attempts = ChunkRetryLimit;
                }

                // Get Next Records... try again

                Interlocked.Increment(ref attempts);
            }

            // Without success the records are not added. This covers an empty result and also a
            // result where, after every retry, no record had a file location, so those records are
            // left out of the archive list.
            if (!successFound)
            {
                var msg = "Period: {0} - {1} ----> Found {2} record(s) for this period...";

                // This count decides which of the two log messages is used: a plain zero-result
                // message, or one saying records were found but none had a location.
                int countTotal = calls == null ? 0 : calls.Count();
                if (countTotal > 0)
                {
                    msg = "Period: {0} - {1} ----> Found {2} record(s) for this period but none with a recording file location...";
                }

                // The printed start uses the same one-second shift as the request, so the logged
                // span matches what was asked for.
                Console.WriteLine(msg,
                                  (timePeriodCollector.Limits.Start.Second <= 0 &&
                                   timePeriodCollector.Limits.Start.Minute <= 0)
                                      ?
                                          timePeriodCollector.Limits.Start.AddSeconds(1).ToString("s")
                                      : timePeriodCollector.Limits.Start.ToString("s"),
                                  timePeriodCollector.Periods.Start.AddSeconds(-1).ToString("s"),
                                  countTotal);
            }
            else
            {
                // A successful chunk is appended in full, including any records in it that lack a
                // file location.
                callsArrayChunks.AddRange(calls);
            }

            if (calls != null)
            {
                // Logs the chunk size and the list total after this step, whether or not the chunk
                // was added.
                Console.WriteLine(string.Format("Period: {0} - {1} - Records: {2} - Initial Total: {3}",
                                                (timePeriodCollector.Limits.Start.Second <= 0 &&
                                                 timePeriodCollector.Limits.Start.Minute <= 0)
                                                    ? timePeriodCollector.Limits.Start.AddSeconds(1).ToString("s")
                                                    : timePeriodCollector.Limits.Start.ToString("s"),
                                                timePeriodCollector.Periods.Start.AddSeconds(-1).ToString("s"),
                                                calls.Count(), callsArrayChunks.Count));

            }
        }

        /// <summary>
        /// Fetches each whole-hour period from the collector in turn, applying the same
        /// retry-on-missing-RecordingFileLocation rule as the opening step. Only successful periods
        /// are appended to callsArrayChunks.
        /// </summary>
        [Obsolete("No longer in use...", true)]
        private static void GetPeriodAudioData(FileImageInfo objFileImageInfo, ArchiveWS wsSoapClient,
            List<RecordedCalls> callsArrayChunks, CalendarPeriodCollector timePeriodCollector)
        {
            Console.WriteLine("Step 2: Get All Data Per Selected Period.");
            // Each period gets its own retry counter and result, so a failed hour does not reduce
            // the retries left for later hours.
            foreach (ITimePeriod period in timePeriodCollector.Periods)
            {
                bool successFound = false;
                int attempts = 0;
                RecordedCalls[] calls = new RecordedCalls[0];

                while (!successFound && attempts < ChunkRetryLimit)
                {
                    // Each hourly request uses the period's own start and end without the
                    // one-second adjustments used for the opening span.
                    calls =
                        wsSoapClient.GetRecordedCallsToBeArchived(objFileImageInfo.UserName,
                                                                  objFileImageInfo.PassWord,
                                                                  period.Start,
                                                                  period.End,
                                                                  objFileImageInfo.IsAdmin,
                                                                  _includeArchivedCalls);

                    // STEP 2a) NOTE: Handle discrepancy where if there's no LocationFileRecord retry...
                    if (calls != null && calls.Any())
                    {
                        // Success means at least one returned record has a non-empty
                        // RecordingFileLocation.
                        bool success = calls.ToList()
                                            .Any(rfl =>
                                                 !string.IsNullOrEmpty(rfl.RecordingFileLocation)
                                                );

                        // Sleeps ChunkRetryWaitTimeInMilliseconds before asking for the same hour
                        // again.
                        if (!success)
                        {
                            string msg = "Call Detail (Hourly): RecordingFileLocation not found: wait " + ChunkRetryWaitTimeInMilliseconds + " ms and try retrieving data again...";
                            Console.WriteLine(msg);
                            Thread.Sleep(ChunkRetryWaitTimeInMilliseconds);
                        }

                        // A failed check leaves successFound false, so the same period is
                        // requested again until ChunkRetryLimit is reached.
                        successFound = success;
                     
                    }
                    else
                    {
                        // exit cond...
                        attempts = ChunkRetryLimit;
                    }

                    // Get Next Records... try again

                    Interlocked.Increment(ref attempts);
                }

                // An hour that ends without success contributes no records; the log says whether
                // it was empty or had records without file locations.
                if (!successFound)
                {
                    var msg = "Period: {0} - {1} ----> Found {2} record(s) for this period...";

                    // calls is checked for null because the service result is assigned directly.
                    int countTotal = calls == null ? 0 : calls.Count();
                    if (countTotal > 0)
                    {
                        msg = "Period: {0} - {1} ----> Found {2} record(s) for this period but none with a recording file location...";
                    }

                    Console.WriteLine(msg,
                                      period.Start.ToString("s"),
                                      period.End.ToString("s"),
                                      countTotal);
                }
                else
                {
                    // The running total includes the existing records seeded into the list and
                    // those from the opening step.
                    callsArrayChunks.AddRange(calls);
                    Console.WriteLine("Period: {0} - {1} - Records: {2} - Running Total: {3}", 
                        period.Start.ToString("s"), period.End.ToString("s"), calls.Count(), callsArrayChunks.Count);

                }
               
            }

        }

    }
}
