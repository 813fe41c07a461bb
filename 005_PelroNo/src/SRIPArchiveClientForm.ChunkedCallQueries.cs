/*
 * Fetches recorded-call rows and screen-recording rows from the ArchiveWS web service for a range
 * of ids and stores them, sorted, in WsSqlRecordedCalls and WsSqlScreenRecordingVideo. Each kind
 * of row has a retry wrapper that counts attempts through a ref counter and resets the shared
 * AutoEventRetrieveSqlResultSetInChunks event. The wrapper then calls a chunking method and waits
 * on that event, which the chunking method sets in its finally block. The chunking method requests
 * the whole id range at once or in consecutive id windows, and reports progress text through the
 * BackgroundWorker. It then passes the rows it gathered to a packaging method that drops nulls,
 * copies each row and orders the result. ArcStateItems supplies the attempt limit, the buffer size
 * and the cancellation flag, and its _msgs field receives the latest message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using PelroNo.ArchiveWebRefClassic;

namespace PelroNo
{
    public partial class SRIPArchiveClientForm : Form
    {
        #region Methods

        #region Private Methods

        #region SQL Data Retrieval Methods

        /// <summary>
        /// Get recorded call data from the server database.
        /// </summary>
        private void PopulateCallsArrayObjectByCallID(
            BackgroundWorker localBackgroundWorker,
            ArchiveWS classicArchiveWS,
            ref int attempts,
            ref bool done,
            int totalCountOfRecordsThatMatchSearchCriteria,
            long minCallID,
            long maxCallID
        )
        {
            // Create a new stopwatch.
            var stopwatch = new Stopwatch();
            // Retries the recorded-call fetch until done is true, the attempts counter reaches
            // ArcStateItems._maxAttemptsToContactServer, or cancellation is flagged. Both attempts
            // and done are ref parameters, so the caller sees how many attempts were used and
            // whether usable data arrived. If the loop runs out of attempts without an exception,
            // the method returns normally with done still false. The stopwatch covers the whole
            // method and is read in the finally block for the exit log.
            stopwatch.Start();
            Log.LogWrite($"Enter {MethodBase.GetCurrentMethod().Name}()...");
            try
            {
                // All three conditions are checked before each attempt, so a caller that passes
                // done already true, or attempts already at the limit, gets no request at all.
                while (
                    !done
                    && attempts < ArcStateItems._maxAttemptsToContactServer
                    && !ArcStateItems._cancellationPendingWebService
                )
                {
                    try
                    {
                        // The counter is raised before the request, so a first attempt starting
                        // from 0 runs with attempts equal to 1. The limit checks in the catch
                        // blocks see this raised value.
                        Interlocked.Increment(ref attempts); // Thread Safe

                        // Both result arrays are emptied at the start of every attempt. The
                        // chunking method seeds its list from WsSqlRecordedCalls, so this keeps
                        // rows from an earlier failed or rejected attempt out of the next one.
                        WsSqlRecordedCalls = WsSqlRecycleBinCalls = new RecordedCalls[] { };

                        if (!ArcStateItems._archiveRecycleBinContents)
                        {
                            // Reset clears any signal left by an earlier attempt whose chunking
                            // call threw after setting the event in its finally block. The WaitOne
                            // below then only passes on this attempt's own Set.
                            ArcStateItems.AutoEventRetrieveSqlResultSetInChunks.Reset();
                            Log.LogWrite(
                                "1. *#*#*#*#*# PopulateCallsArrayObjectIn2KChunks(): _autoEventRetrieveSqlResultSetInChunks.WaitOne - holding *#*#*#*#*#"
                            );

                            // Runs on this thread and sets the event before returning, so the
                            // WaitOne that follows returns at once on the normal path. If the call
                            // throws, control jumps to the catch blocks and WaitOne is skipped.
                            PopulateCallsArrayObjectIn2KChunks(
                                localBackgroundWorker,
                                classicArchiveWS,
                                totalCountOfRecordsThatMatchSearchCriteria,
                                minCallID,
                                maxCallID
                            );

                            ArcStateItems.AutoEventRetrieveSqlResultSetInChunks.WaitOne();
                            Log.LogWrite(
                                "2. *#*#*#*#*# PopulateCallsArrayObjectIn2KChunks(): _autoEventRetrieveSqlResultSetInChunks.WaitOne - released *#*#*#*#*#"
                            );

                            // done is set here for the normal search, but the location check
                            // further down can turn it back to false and force another attempt.
                            done = true;
                        }
                        else
                        {
                            // In recycle-bin mode this branch does not set done; its value comes
                            // only from the checks below.
                            SearchRecycleBinByCallId(
                                localBackgroundWorker,
                                classicArchiveWS,
                                totalCountOfRecordsThatMatchSearchCriteria,
                                minCallID,
                                maxCallID
                            );
                        }

                        // The retry decision reads WsSqlRecordedCalls whichever branch ran. A null
                        // or empty result ends the loop as done, because there is nothing more to
                        // wait for.
                        if (WsSqlRecordedCalls != null && WsSqlRecordedCalls.Any())
                        {
                            var sqlRecordedCallsList =
                                WsSqlRecordedCalls == null
                                    ? new List<RecordedCalls>()
                                    : WsSqlRecordedCalls.ToList();

                            // An attempt counts as complete only if at least one row has a
                            // non-empty RecordingFileLocation or a video file. For example, three
                            // rows that all have empty locations and no video give false, so the
                            // loop sleeps and retries.
                            var hasMonitorData = sqlRecordedCallsList.Any(
                                rfl =>
                                    string.IsNullOrEmpty(rfl.RecordingFileLocation).Equals(false)
                                    || rfl.HasVideoRecordingFile
                            );

                            if (!hasMonitorData)
                            {
                                ArcStateItems._msgs = ArcStateItems._archiveRecycleBinContents
                                    ? "Recycle Bin: RecordingFileLocation not found: wait 7 seconds and try retrieving data again..."
                                    : "Call Detail: RecordingFileLocation not found: wait 7 seconds and try retrieving data again...";
                                Log.LogWrite(ArcStateItems._msgs);
                                // The 7-second pause happens inside the attempt, so each retry for
                                // missing locations uses up one of the limited attempts. After the
                                // last one the loop ends without an exception and done stays
                                // false.
                                Thread.Sleep(7000);
                            }

                            done = hasMonitorData;
                        }
                        else
                        {
                            done = true;
                        }
                    }
                    catch (FaultException feex)
                    {
                        // A SOAP fault from the service. The event-log text is built first, and
                        // the message checks below then decide whether another attempt can help.
                        ArcStateItems._msgs = string.Format(
                            Properties.Resources.RES_InvalidCredentialsLoginFailedEventViewer,
                            feex.Message,
                            feex.InnerException,
                            feex.StackTrace
                        );
                        Log.LogWrite(ErrorMessageString(feex));

                        var invalidCredentials = false;
                        // The message is upper-cased before the search, so the match ignores case.
                        // Adding the full limit pushes attempts to or past the limit whatever its
                        // current value, so the check further down throws instead of pausing.
                        if (feex.Message.ToUpper().Contains("INVALIDCREDENTIALS"))
                        {
                            //  Invalid Credentials - disallow retry
                            //
                            Interlocked.Add(ref attempts, ArcStateItems._maxAttemptsToContactServer);
                            invalidCredentials = true;
                        }

                        var invalidWebServiceVersion = false;
                        // An HTML response where XML was expected is treated as a web service
                        // version mismatch. The text is checked on the fault's own message here
                        // and on its inner exception just below.
                        if (
                            feex.Message.ToUpper()
                                .Contains(
                                    "CLIENT FOUND RESPONSE CONTENT TYPE OF 'TEXT/HTML; CHARSET=UTF-8', BUT EXPECTED 'TEXT/XML'"
                                )
                        )
                        {
                            //  Invalid Web Service Version - disallow retry
                            //
                            Interlocked.Add(ref attempts, ArcStateItems._maxAttemptsToContactServer);
                            invalidWebServiceVersion = true;
                        }

                        //Get InnerException of Unknown - the logic below this catch cannot find the "provider error"
                        if (feex.InnerException != null)
                        {
                            if (
                                feex.InnerException.Message.ToUpper()
                                    .Contains(
                                        "CLIENT FOUND RESPONSE CONTENT TYPE OF 'TEXT/HTML; CHARSET=UTF-8', BUT EXPECTED 'TEXT/XML'"
                                    )
                            )
                            {
                                //  Invalid Web Service Version - disallow retry
                                //
                                Interlocked.Add(ref attempts, ArcStateItems._maxAttemptsToContactServer);
                                invalidWebServiceVersion = true;
                            }
                        }

                        // An event-log entry is written on every failed attempt, not only on the
                        // last one.
                        UpdateEventViewer(ArcStateItems._msgs, EventLogEntryType.Error);

                        // Once attempts is at the limit, through repeated failures or the
                        // additions above, the most specific exception is thrown: credentials
                        // first, then version, otherwise a general exception carrying the fault
                        // message. Throwing from inside the catch leaves both the while loop and
                        // the method, passing through the finally block.
                        if (attempts >= ArcStateItems._maxAttemptsToContactServer)
                        {
                            ArcStateItems._msgs = string.Format(
                                Properties.Resources.RES_InvalidCredentialsLoginFailed
                            );
                            if (invalidCredentials)
                            {
                                throw new ArcInvalidCredentialsException(ArcStateItems._msgs);
                            }

                            ArcStateItems._msgs = string.Format(Properties.Resources.RES_InvalidWebServiceVersion);
                            if (invalidWebServiceVersion)
                            {
                                throw new ArcInvalidVersionException(ArcStateItems._msgs);
                            }

                            throw new SRIPArchiveClientFormException(feex.Message);
                        }

                        // A fault that does not end the retries waits five seconds before the next
                        // attempt.
                        Thread.Sleep(5000);
                    }
                    catch (Exception ex)
                    {
                        // Any other failure lands here, including failures from the chunking
                        // method or the recycle-bin search. The event-log text includes the
                        // current attempt count and the limit.
                        ArcStateItems._msgs = string.Format(
                            Properties.Resources.RES_WebServiceRequestFailedEventViewer,
                            ex.Message,
                            ex.InnerException,
                            attempts,
                            ArcStateItems._maxAttemptsToContactServer
                        );
                        Log.LogWrite(ErrorMessageString(ex));

                        var invalidCredentials = false;
                        if (ex.Message.ToUpper().Contains("INVALIDCREDENTIALS"))
                        {
                            //  Invalid Credentials - disallow retry
                            //
                            Interlocked.Add(ref attempts, ArcStateItems._maxAttemptsToContactServer);
                            invalidCredentials = true;
                        }

                        var serverTimedOut = false;
                        // A timeout also ends the retries. Its original message is passed on as
                        // the exception text, so the caller can tell it apart from a general
                        // request failure.
                        if (ex.Message.ToUpper().Contains("OPERATION HAS TIMED OUT"))
                        {
                            //  Tell caller to reduce date range searched
                            //
                            Interlocked.Add(ref attempts, ArcStateItems._maxAttemptsToContactServer);
                            serverTimedOut = true;
                        }

                        var invalidWebServiceVersion = false;
                        if (
                            ex.Message.ToUpper()
                                .Contains(
                                    "CLIENT FOUND RESPONSE CONTENT TYPE OF 'TEXT/HTML; CHARSET=UTF-8', BUT EXPECTED 'TEXT/XML'"
                                )
                        )
                        {
                            //  Invalid Web Service Version - disallow retry
                            //
                            Interlocked.Add(ref attempts, ArcStateItems._maxAttemptsToContactServer);
                            invalidWebServiceVersion = true;
                        }

                        UpdateEventViewer(ArcStateItems._msgs, EventLogEntryType.Error);

                        // When several flags are set the order is credentials, then version, then
                        // timeout or general failure.
                        if (attempts >= ArcStateItems._maxAttemptsToContactServer)
                        {
                            if (invalidCredentials)
                            {
                                ArcStateItems._msgs = string.Format(
                                    Properties.Resources.RES_InvalidCredentialsLoginFailed
                                );
                                throw new ArcInvalidCredentialsException(ArcStateItems._msgs);
                            }

                            if (invalidWebServiceVersion)
                            {
                                ArcStateItems._msgs = string.Format(Properties.Resources.RES_InvalidWebServiceVersion);
                                throw new ArcInvalidVersionException(ArcStateItems._msgs);
                            }

                            // A timeout keeps the exception's own message; every other failure
                            // uses the generic resource text.
                            ArcStateItems._msgs = serverTimedOut
                                ? ex.Message
                                : string.Format(Properties.Resources.RES_WebServiceRequestFailed);
                            throw new SRIPArchiveClientFormException(ArcStateItems._msgs);
                        }

                        // Non-fault failures retry after a one-second pause, shorter than the five
                        // seconds used after a fault.
                        Thread.Sleep(1000);
                    }
                } // while
            }
            finally
            {
                // Milliseconds divided by 10 gives hundredths, shown with four digits. An elapsed
                // time of 1 minute 2.345 seconds therefore logs as 00:01:02.0034.
                var ts = stopwatch.Elapsed;
                Log.LogWrite(
                    $"Exit {MethodBase.GetCurrentMethod().Name}()... {String.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}.{3:0000}", ts.Hours, ts.Minutes, ts.Seconds, (ts.Milliseconds / 10))}"
                );
            }
        }

        /// <summary>
        /// Fetches the rows from minCallID to maxCallID, in one request or in consecutive id
        /// windows, and packages them into WsSqlRecordedCalls unless cancellation was flagged. It
        /// sets AutoEventRetrieveSqlResultSetInChunks in its finally block on every exit, including
        /// exceptions. That Set is what lets the WaitOne in PopulateCallsArrayObjectByCallID
        /// continue.
        /// </summary>
        private void PopulateCallsArrayObjectIn2KChunks(
            BackgroundWorker localBackgroundWorker,
            ArchiveWS classicArchiveWS,
            int totalCountOfRecordsThatMatchSearchCriteria,
            long minCallID,
            long maxCallID
        )
        {
            // Create a new stopwatch.
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            Log.LogWrite($"Enter {MethodBase.GetCurrentMethod().Name}()...");
            try
            {
                var progressStatus = new StringBuilder();
                // The list starts from whatever WsSqlRecordedCalls holds; the retry wrapper
                // empties that array first. The List constructor rejects a null collection, so the
                // array must not be null here.
                var callsArrayChunks = new List<RecordedCalls>(WsSqlRecordedCalls);

                // A total strictly below MaxPipelineBufferSize is fetched with one request over
                // the whole id range. A total equal to or above it goes to the windowed loop.
                if (totalCountOfRecordsThatMatchSearchCriteria < ArcStateItems.MaxPipelineBufferSize)
                {
                    //  Get page 1 of the result set
                    //
                    var recordedCallsBatch = classicArchiveWS.GetRecordedCallsToBeArchivedById(
                        ObjFileImageInfo.UserName,
                        ObjFileImageInfo.PassWord,
                        ObjFileImageInfo.StartDateRange,
                        ObjFileImageInfo.EndDateRange,
                        ObjFileImageInfo.IsAdmin,
                        ArcStateItems._includeArchivedCalls,
                        minCallID,
                        maxCallID
                    );

                    // The count logged is the batch's actual length, not the expected total, so
                    // the two numbers can differ.
                    callsArrayChunks.AddRange(recordedCallsBatch);

                    // With the "#,#" format, 12345 prints with group separators, for example
                    // 12,345 in a culture that uses commas, and a count of zero prints as an empty
                    // string.
                    var msg =
                        $"Audio Files Found: {recordedCallsBatch.Count().ToString("#,#")}; MinID: {minCallID}; MaxID: {maxCallID};";
                    Log.LogWrite(msg);

                    msg = string.Format(
                        Properties.Resources.SRIPArchiveClientForm_PopulateCallsArrayObjectIn2KChunks_Audio_Files_Found_MinID_MaxID,
                        minCallID,
                        maxCallID,
                        recordedCallsBatch.Count().ToString("#,#")
                    );

                    progressStatus.AppendFormat(msg);
                    // The percentage argument is always 0 and the text travels as the user state.
                    // The StringBuilder object itself is passed, not a string copy of its
                    // contents.
                    localBackgroundWorker.ReportProgress(0, progressStatus);
                }
                else
                {
                    // In the windowed path the loop stops when the expected count has been
                    // reached, when cancellation is flagged, or when the next window would start
                    // past maxCallID.
                    var remainingRecordsToRetrieve = totalCountOfRecordsThatMatchSearchCriteria;

                    var startCallId = minCallID;
                    // Each window runs from startCallId to startCallId plus MaxPipelineBufferSize
                    // inclusive, clipped to maxCallID. With minCallID 1, maxCallID 2500 and a
                    // buffer size of 1000, the windows are 1–1001, 1002–2002 and 2003–2500, and
                    // then the start of 2501 ends the loop.
                    var endCallId = startCallId + ArcStateItems.MaxPipelineBufferSize;
                    endCallId = endCallId > maxCallID ? maxCallID : endCallId;

                    while (
                        remainingRecordsToRetrieve > 0
                        && !ArcStateItems._cancellationPendingWebService
                        && startCallId <= maxCallID
                    )
                    {
                        // Windows are bounded by id, not by row count, so a window over sparse ids
                        // can return far fewer rows than its width, or none.
                        var recordedCallsBatch = classicArchiveWS.GetRecordedCallsToBeArchivedById(
                            ObjFileImageInfo.UserName,
                            ObjFileImageInfo.PassWord,
                            ObjFileImageInfo.StartDateRange,
                            ObjFileImageInfo.EndDateRange,
                            ObjFileImageInfo.IsAdmin,
                            ArcStateItems._includeArchivedCalls,
                            startCallId,
                            endCallId
                        );

                        var thisChunk = recordedCallsBatch.Count();

                        // The remaining count is lowered in place and copied in the same step. If
                        // the service returns more rows than expected, the count can fall below
                        // zero, which ends the loop and is logged as 0.
                        var thisPassRemaining = (remainingRecordsToRetrieve -= recordedCallsBatch.Length);
                        var msg =
                            $"Audio Files Found: {thisChunk.ToString("0#,#")}; MinID: {startCallId}; MaxID: {endCallId}; Remaining: {(thisPassRemaining > 0 ? thisPassRemaining.ToString("0#,#") : "0")};";
                        Log.LogWrite(msg);

                        // For example, a total of 5000 with 3000 remaining gives 2000 downloaded.
                        // Dividing by the total as a double gives 0.4, and times 100, truncated,
                        // that is 40 percent.
                        var downloaded = totalCountOfRecordsThatMatchSearchCriteria - remainingRecordsToRetrieve;
                        // Parsing the total's invariant string back as a double makes the division
                        // floating-point. Integer division would give 0 until every row had
                        // arrived.
                        var percentDone = (int)
                        (
                            (downloaded
                                / double.Parse(
                                    totalCountOfRecordsThatMatchSearchCriteria.ToString(
                                        CultureInfo.InvariantCulture
                                    ),
                                    CultureInfo.InvariantCulture
                                ))
                            * 100
                        );
                        // TimeRemainingEstimate receives the total, the downloaded count and this
                        // method's stopwatch, which has been running since the method started.
                        msg = string.Format(
                            Properties.Resources.SRIPArchiveClientForm_PopulateCallsArrayObjectIn2KChunks_Total_Audio_Files_Found_This_Pass_Remaining_Percentage_Done_Time_Remaining,
                            thisChunk.ToString("0#,#"),
                            remainingRecordsToRetrieve.ToString("#,#"),
                            percentDone,
                            totalCountOfRecordsThatMatchSearchCriteria.ToString("#,#"),
                            TimeRemainingEstimate(
                                totalCountOfRecordsThatMatchSearchCriteria,
                                downloaded,
                                stopwatch
                            )
                        );

                        // The builder is cleared on each pass, so the reported text holds only the
                        // latest window's message.
                        progressStatus.Clear();
                        progressStatus.AppendFormat(msg);
                        localBackgroundWorker.ReportProgress(0, progressStatus);

                        // An empty batch adds nothing, but the window still moves forward below.
                        if (thisChunk > 0)
                        {
                            callsArrayChunks.AddRange(recordedCallsBatch);
                        }

                        // The next window starts one id past the previous end, so consecutive
                        // windows never overlap or leave a gap.
                        startCallId = endCallId + 1;
                        endCallId = startCallId + ArcStateItems.MaxPipelineBufferSize;
                        endCallId = endCallId > maxCallID ? maxCallID : endCallId;
                    } // while remainingRecordsToRetrieve > 0
                } // else !< ArcStateItems.MaxPipelineBufferSize

                // On cancellation the gathered rows are discarded and WsSqlRecordedCalls keeps its
                // earlier value, which is the empty array set by the retry wrapper.
                if (!ArcStateItems._cancellationPendingWebService)
                {
                    PackagePeriodDataIntoCallsArray(callsArrayChunks);
                }
            }
            finally
            {
                var ts = stopwatch.Elapsed;
                Log.LogWrite(
                    $"Exit {MethodBase.GetCurrentMethod().Name}()... {String.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}.{3:0000}", ts.Hours, ts.Minutes, ts.Seconds, (ts.Milliseconds / 10))}"
                );
                // Set runs even when a request throws, so this method never leaves a waiter
                // blocked. The exception itself still reaches the caller's catch blocks.
                ArcStateItems.AutoEventRetrieveSqlResultSetInChunks.Set();
            }
        }
        /// <summary>
        /// Replaces WsSqlRecordedCalls with the non-null rows from the list, each copied property
        /// by property into a new RecordedCalls and sorted by CallID. OrderBy is a stable sort, so
        /// rows that share a CallID stay in arrival order. If the copy or the sort throws, the
        /// error is only logged and WsSqlRecordedCalls keeps its previous value.
        /// </summary>
        private void PackagePeriodDataIntoCallsArray(List<RecordedCalls> callsArrayChunks)
        {
            Log.LogWrite($"Enter {MethodBase.GetCurrentMethod().Name}()...");
            try
            {
                Log.LogWrite("Step 4: Package Period Data in CallsArray Object.");
                try
                {
                    // Nulls are filtered out before ConvertAll, so the property reads in the copy
                    // never touch a null row. A property added to RecordedCalls must also be added
                    // to this initializer, or the copy leaves it at its default.
                    WsSqlRecordedCalls = callsArrayChunks
                        .FindAll(i => i != null)
                        .ConvertAll(
                            i =>
                                new RecordedCalls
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
                                }
                        )
                        .OrderBy(r => r.CallID)
                        .ToArray();
                }
                catch (Exception ex)
                {
                    // The exception is not rethrown, so the caller finds either the earlier array
                    // or an empty result and decides what to do from that.
                    Log.LogWrite(ErrorMessageString(ex));
                }
            }
            finally
            {
                Log.LogWrite($"Exit {MethodBase.GetCurrentMethod().Name}()...");
            }
        }

        /// <summary>
        /// Get contents of the ScreenRecordingVideo SQL table to the local ScreenRecordingVideoArray object.
        /// </summary>
        private void PopulateScreenRecordingVideoArrayObjectByScreenRecordingId(
            BackgroundWorker localBackgroundWorker,
            ArchiveWS classicArchiveWS,
            ref int attempts,
            ref bool done,
            int totalRecordsMatchingSearchCriteria,
            long minScreenRecordingId,
            long maxScreenRecordingId
        )
        {
            // Create a new stopwatch.
            var stopwatch = new Stopwatch();
            // Retries the screen-recording fetch under the same attempt, done and cancellation
            // rules as the recorded-call version. It has no recycle-bin branch and no
            // file-location check, so one pass that returns normally ends the loop. Every
            // exception it throws once the limit is reached is a SRIPArchiveClientFormException.
            stopwatch.Start();
            Log.LogWrite($"Enter {MethodBase.GetCurrentMethod().Name}()...");
            try
            {
                while (
                    !done
                    && attempts < ArcStateItems._maxAttemptsToContactServer
                    && !ArcStateItems._cancellationPendingWebService
                )
                {
                    try
                    {
                        Interlocked.Increment(ref attempts); // Thread Safe

                        // Emptied on each attempt because the chunking method seeds its list from
                        // this array.
                        WsSqlScreenRecordingVideo = new ScreenRecordingForArchival[] { };

                        // Same pairing as for calls: Reset here, Set in the chunking method's
                        // finally block, then WaitOne after the call returns.
                        ArcStateItems.AutoEventRetrieveSqlResultSetInChunks.Reset();
                        Log.LogWrite(
                            "1. *#*#*#*#*# PopulateScreenRecordingVideoArrayObjectIn2KChunks(): _autoEventRetrieveSqlResultSetInChunks.WaitOne - holding *#*#*#*#*#"
                        );

                        PopulateScreenRecordingVideoArrayObjectIn2KChunks(
                            localBackgroundWorker,
                            classicArchiveWS,
                            totalRecordsMatchingSearchCriteria,
                            minScreenRecordingId,
                            maxScreenRecordingId
                        );

                        ArcStateItems.AutoEventRetrieveSqlResultSetInChunks.WaitOne();
                        Log.LogWrite(
                            "2. *#*#*#*#*# PopulateScreenRecordingVideoArrayObjectIn2KChunks(): _autoEventRetrieveSqlResultSetInChunks.WaitOne - released *#*#*#*#*#"
                        );
                        // done becomes true even if the fetch returned no rows or stopped part way
                        // because of cancellation.
                        done = true;
                    }
                    catch (FaultException feex)
                    {
                        // Faults here are checked only for invalid credentials; there is no
                        // version or timeout detection in this method.
                        ArcStateItems._msgs = string.Format(
                            Properties.Resources.RES_InvalidCredentialsLoginFailedEventViewer,
                            feex.Message,
                            feex.InnerException,
                            feex.StackTrace
                        );
                        // The match ignores case because the message is upper-cased, and adding
                        // the full limit puts attempts at or past the limit so the next check
                        // throws.
                        if (feex.Message.ToUpper().Contains("INVALIDCREDENTIALS"))
                        {
                            //Invalid Credentials - disallow retry
                            //
                            Interlocked.Add(ref attempts, ArcStateItems._maxAttemptsToContactServer);
                        }
                        UpdateEventViewer(ArcStateItems._msgs, EventLogEntryType.Error);

                        // At the limit the exception carries the RES_InvalidCredentialsLoginFailed
                        // text. Below it, a five-second pause comes before the next attempt.
                        if (attempts >= ArcStateItems._maxAttemptsToContactServer)
                        {
                            ArcStateItems._msgs = string.Format(
                                Properties.Resources.RES_InvalidCredentialsLoginFailed
                            );
                            throw new SRIPArchiveClientFormException(ArcStateItems._msgs);
                        }

                        Thread.Sleep(5000);
                    }
                    catch (Exception ex)
                    {
                        // Other failures follow the same pattern with a one-second pause. Only
                        // invalid credentials cut the retries short, so a timeout here is retried
                        // until the limit.
                        ArcStateItems._msgs = string.Format(
                            Properties.Resources.RES_WebServiceRequestFailedEventViewer,
                            ex.Message,
                            ex.InnerException,
                            attempts,
                            ArcStateItems._maxAttemptsToContactServer
                        );
                        if (ex.Message.ToUpper().Contains("INVALIDCREDENTIALS"))
                        {
                            //  Invalid Credentials - disallow retry
                            //
                            Interlocked.Add(ref attempts, ArcStateItems._maxAttemptsToContactServer);
                        }

                        UpdateEventViewer(ArcStateItems._msgs, EventLogEntryType.Error);

                        if (attempts >= ArcStateItems._maxAttemptsToContactServer)
                        {
                            ArcStateItems._msgs = string.Format(Properties.Resources.RES_WebServiceRequestFailed);
                            throw new SRIPArchiveClientFormException(ArcStateItems._msgs);
                        }

                        Thread.Sleep(1000);
                    }
                } // while
            }
            finally
            {
                // Elapsed time is logged in the same hours, minutes, seconds and hundredths form
                // as the other methods.
                var ts = stopwatch.Elapsed;
                Log.LogWrite(
                    $"Exit {MethodBase.GetCurrentMethod().Name}()... {String.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}.{3:0000}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds / 10)}"
                );
            }
        }

        /// <summary>
        /// Screen-recording version of the call chunking. It uses the same single-request
        /// threshold, inclusive id windows, progress reporting and Set in the finally block. Its
        /// service call takes no date range and no archived-calls flag.
        /// </summary>
        private void PopulateScreenRecordingVideoArrayObjectIn2KChunks(
            BackgroundWorker localBackgroundWorker,
            ArchiveWS classicArchiveWS,
            int totalRecordsMatchingSearchCriteria,
            long minScreenRecordingId,
            long maxScreenRecordingId
        )
        {
            // Create a new stopwatch.
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            Log.LogWrite($"Enter {MethodBase.GetCurrentMethod().Name}()...");
            try
            {
                var progressStatus = new StringBuilder();
                var screenRecordingChunks = new List<ScreenRecordingForArchival>(WsSqlScreenRecordingVideo);

                // Below the buffer size a single request is made, and the log text itself is
                // reported as progress, with no resource format.
                if (totalRecordsMatchingSearchCriteria < ArcStateItems.MaxPipelineBufferSize)
                {
                    var screenRecordingBatch = classicArchiveWS.GetScreenRecordingsToBeArchivedById(
                        ObjFileImageInfo.UserName,
                        ObjFileImageInfo.PassWord,
                        ObjFileImageInfo.IsAdmin,
                        minScreenRecordingId,
                        maxScreenRecordingId
                    );

                    screenRecordingChunks.AddRange(screenRecordingBatch);

                    var msg =
                        $"Screen Recording Files Found: {screenRecordingBatch.Count().ToString("#,#")}; MinID: {minScreenRecordingId}; MaxID: {maxScreenRecordingId};";
                    Log.LogWrite(msg);
                    progressStatus.AppendFormat(msg);
                    localBackgroundWorker.ReportProgress(0, progressStatus);
                }
                else
                {
                    var remainingRecordsToRetrieve = totalRecordsMatchingSearchCriteria;

                    var startScreenRecordingId = minScreenRecordingId;
                    var endScreenRecordingId = startScreenRecordingId + ArcStateItems.MaxPipelineBufferSize;
                    // The window is clipped to maxScreenRecordingId, so the last window can be
                    // narrower than the others.
                    endScreenRecordingId = endScreenRecordingId > maxScreenRecordingId ? maxScreenRecordingId : endScreenRecordingId;

                    while (
                        remainingRecordsToRetrieve > 0
                        && !ArcStateItems._cancellationPendingWebService
                        && startScreenRecordingId <= maxScreenRecordingId
                    )
                    {
                        var screenRecordingBatch = classicArchiveWS.GetScreenRecordingsToBeArchivedById(
                            ObjFileImageInfo.UserName,
                            ObjFileImageInfo.PassWord,
                            ObjFileImageInfo.IsAdmin,
                            startScreenRecordingId,
                            endScreenRecordingId
                        );

                        var thisChunk = screenRecordingBatch.Count();

                        // Lowered in place, as in the call version. More rows than expected can
                        // push it below zero, which ends the loop and logs as 0.
                        var thisPassRemaining = (remainingRecordsToRetrieve -= screenRecordingBatch.Length);
                        var msg =
                            $"Screen Recording Files Found: {thisChunk.ToString("0#,#")}; MinID: {startScreenRecordingId}; MaxID: {endScreenRecordingId}; Remaining: {(thisPassRemaining > 0 ? thisPassRemaining.ToString("0#,#") : "0")};";
                        Log.LogWrite(msg);

                        var downloaded = totalRecordsMatchingSearchCriteria - remainingRecordsToRetrieve;
                        // The same floating-point percentage as for calls: 2000 of 5000 gives 40.
                        var percentDone = (int)
                        (
                            (downloaded
                                / double.Parse(
                                    totalRecordsMatchingSearchCriteria.ToString(CultureInfo.InvariantCulture),
                                    CultureInfo.InvariantCulture
                                ))
                            * 100
                        );
                        msg = string.Format(
                            Properties.Resources.SRIPArchiveClientForm_PopulateScreenRecordingVideoArrayObjectIn2KChunks_Total_Screen_Recording_Files_Found_This_Pass_Remaining_Percentage_Done_Time_Remaining,
                            thisChunk.ToString("0#,#"),
                            remainingRecordsToRetrieve.ToString("#,#"),
                            percentDone,
                            totalRecordsMatchingSearchCriteria.ToString("#,#"),
                            TimeRemainingEstimate(
                                totalRecordsMatchingSearchCriteria,
                                downloaded,
                                stopwatch
                            )
                        );

                        // Each pass reports only the current window's message.
                        progressStatus.Clear();
                        progressStatus.AppendFormat(msg);
                        localBackgroundWorker.ReportProgress(0, progressStatus);

                        // An empty batch is skipped, but the window still moves forward.
                        if (thisChunk > 0)
                        {
                            screenRecordingChunks.AddRange(screenRecordingBatch);
                        }

                        // The next window starts one id past the previous end, so windows do not
                        // overlap.
                        startScreenRecordingId = endScreenRecordingId + 1;
                        endScreenRecordingId = startScreenRecordingId + ArcStateItems.MaxPipelineBufferSize;
                        endScreenRecordingId = endScreenRecordingId > maxScreenRecordingId ? maxScreenRecordingId : endScreenRecordingId;
                    } //while remainingRecordsToRetrieve > 0
                } //else !< ArcStateItems.MaxPipelineBufferSize

                // When cancelled, the rows are discarded and WsSqlScreenRecordingVideo stays the
                // empty array set by the retry wrapper.
                if (!ArcStateItems._cancellationPendingWebService)
                {
                    PackagePeriodDataIntoScreenRecordingVideoArray(screenRecordingChunks);
                }
            }
            finally
            {
                var ts = stopwatch.Elapsed;
                Log.LogWrite(
                    $"Exit {MethodBase.GetCurrentMethod().Name}()... {String.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}.{3:0000}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds / 10)}"
                );
                // Set runs on every exit, so the wrapper's WaitOne is never left blocked by this
                // method.
                ArcStateItems.AutoEventRetrieveSqlResultSetInChunks.Set();
            }
        }

        /// <summary>
        /// Replaces WsSqlScreenRecordingVideo with the non-null entries, each copied into a new
        /// ScreenRecordingForArchival. The result is ordered by CallId, not RecordingId, so
        /// recordings of the same call end up together in arrival order. Errors are only logged,
        /// and the array keeps its previous value.
        /// </summary>
        private void PackagePeriodDataIntoScreenRecordingVideoArray(
            List<ScreenRecordingForArchival> screenRecordingVideoArrayChunks
        )
        {
            Log.LogWrite($"Enter {MethodBase.GetCurrentMethod().Name}()...");
            try
            {
                Log.LogWrite("Step 4: Package Period Data in ScreenRecordingVideoArray Object.");
                try
                {
                    //  Order array data by id
                    //
                    WsSqlScreenRecordingVideo = screenRecordingVideoArrayChunks
                        .FindAll(i => i != null)
                        .ConvertAll(
                            i =>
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
                                    ScreenRecordingVideoLink = i.ScreenRecordingVideoLink,
                                    StartPos = i.StartPos,
                                    StartTime = i.StartTime,
                                    ToDelete = i.ToDelete
                                }
                        )
                        .OrderBy(r => r.CallId)
                        .ToArray();
                }
                catch (Exception ex)
                {
                    // The exception is not rethrown; the caller learns of the failure only from
                    // the unchanged array and the log.
                    Log.LogWrite(ErrorMessageString(ex));
                }
            }
            finally
            {
                Log.LogWrite($"Exit {MethodBase.GetCurrentMethod().Name}()...");
            }
        }

        #endregion SQL Data Retrieval Methods

        #endregion Private Methods
        #endregion Methods
    }
}
