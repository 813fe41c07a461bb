#region Using Directives
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Xml.Serialization;
using Itenso.TimePeriod;
using PelroNo.ArchiveWebRefClassic;
using PelroNo;
#endregion

namespace GarmeTor
{
    /// <summary>
    /// The main program for the File Image creation
    /// </summary>
    internal partial class Program
    {
        /// <summary>
        /// Gets the period video data.
        /// </summary>
        /// <param name="objFileImageInfo">The obj file image info.</param>
        /// <param name="wsSoapClient">The ws soap client.</param>
        /// <param name="screenRecordingVideoArrayChunks">The screen recording video array chunks.</param>
        /// <param name="timePeriodCollector">The time period collector.</param>
        [Obsolete("No longer in use...", true)]
        private static void GetPeriodVideoData(FileImageInfo objFileImageInfo, ArchiveWS wsSoapClient, List<ScreenRecordingForArchival> screenRecordingVideoArrayChunks, CalendarPeriodCollector timePeriodCollector)
        {
            Console.WriteLine("Step 2: Get All Data Per Selected Period.");
            // Load the video chunk array using the CalendarPeriodCollector hour by hour per period
            foreach (var time in timePeriodCollector.Periods)
            {
                // These are reset for each hourly period, so every period gets its own retry
                // budget and its own result.
                var success = false;
                var attempts = 0;
                var screenRecordingsToBeArchived = new ScreenRecordingForArchival[] { };

                // A period is retried only while it returns records that all lack a
                // RecordingFileLocation. Each retry waits ChunkRetryWaitTimeInMilliseconds first.
                while (!success && attempts < ChunkRetryLimit)
                {
                    screenRecordingsToBeArchived = wsSoapClient.GetScreenRecordingsToBeArchived(objFileImageInfo.UserName, objFileImageInfo.PassWord, time.Start, time.End, objFileImageInfo.IsAdmin);
                    if (screenRecordingsToBeArchived != null && screenRecordingsToBeArchived.Any())
                    {
                        // Success needs at least one record with a non-empty
                        // RecordingFileLocation. A batch with no locations is treated as not ready
                        // yet and fetched again.
                        if (screenRecordingsToBeArchived.ToList().Any(rfl => !string.IsNullOrEmpty(rfl.RecordingFileLocation)))
                        {
                            success = true;
                        }
                        else
                        {
                            const string waitMessage = @"Screen Recordings (Hourly): RecordingFileLocation not found: wait {0} ms and try retrieving data again...";
                            var formatWaitMessage = string.Format(waitMessage, ChunkRetryWaitTimeInMilliseconds);
                            Console.WriteLine(formatWaitMessage);
                            Thread.Sleep(ChunkRetryWaitTimeInMilliseconds);
                        }
                    }
                    else
                    {
                        // No data record was found so we need to exit the while loop and not retry 20 times                        
                        attempts = ChunkRetryLimit;
                    }
                    // This runs on every pass, including the no-data branch, so attempts ends
                    // above ChunkRetryLimit there and the loop still stops.
                    Interlocked.Increment(ref attempts);
                }

                // Only show this message if there is truley no data 
                if (!success)
                {
                    const string messageFormatNothingFound = "Period: {0} - {1} ----> Found {2} record(s) for this period...";
                    const string messageFormatNothingFound2 = "Period: {0} - {1} ----> Found {2} record(s) for this period but none with a recording file location...";
                    // The service result may be null, so it is counted as 0 records here.
                    var recordCount = screenRecordingsToBeArchived == null ? 0 : screenRecordingsToBeArchived.Count();
                    var messageToUse = messageFormatNothingFound;
                    if (recordCount > 0)
                    {
                        messageToUse = messageFormatNothingFound2;
                    }
                    // The "s" sortable format keeps the period bounds culture-independent in the
                    // output.
                    Console.WriteLine(messageToUse, time.Start.ToString("s"), time.End.ToString("s"), recordCount);
                }
                else
                {
                    // Records are added only when at least one has a location. A period whose
                    // retries run out contributes nothing.
                    screenRecordingVideoArrayChunks.AddRange(screenRecordingsToBeArchived);
                    Console.WriteLine(@"Period: {0} - {1} - Records: {2} - Running Total: {3}", time.Start.ToString("s"), time.End.ToString("s"), screenRecordingsToBeArchived.Count(), screenRecordingVideoArrayChunks.Count);
                }
            }
        }

        /// <summary>
        /// Gets the closing partial period video data.
        /// </summary>
        /// <param name="objFileImageInfo">The obj file image info.</param>
        /// <param name="wsSoapClient">The ws soap client.</param>
        /// <param name="screenRecordingVideoArrayChunks">The screen recording video array chunks.</param>
        /// <param name="timePeriodCollector">The time period collector.</param>
        [Obsolete("No longer in use...", true)]
        private static void GetClosingPartialPeriodVideoData(FileImageInfo objFileImageInfo, ArchiveWS wsSoapClient,
                                                            List<ScreenRecordingForArchival> screenRecordingVideoArrayChunks,
                                                            CalendarPeriodCollector timePeriodCollector)
        {
            Console.WriteLine("Step 3: Get Closing Partial Data.");
            var success = false;
            var attempts = 0;
            var screenRecordingsToBeArchived = new ScreenRecordingForArchival[] { };

            while (!success && attempts < ChunkRetryLimit)
            {
                // The closing range starts one second after the end of the last whole hourly
                // period, so it does not overlap that period. It runs up to the overall limit's
                // end.
                screenRecordingsToBeArchived = wsSoapClient.GetScreenRecordingsToBeArchived(objFileImageInfo.UserName, objFileImageInfo.PassWord, timePeriodCollector.Periods.End.AddSeconds(1), timePeriodCollector.Limits.End, objFileImageInfo.IsAdmin);
                if (screenRecordingsToBeArchived != null && screenRecordingsToBeArchived.Any())
                {
                    if (screenRecordingsToBeArchived.ToList().Any(rfl => !string.IsNullOrEmpty(rfl.RecordingFileLocation)))
                    {
                        success = true;
                    }
                    else
                    {
                        const string waitMessage = @"Screen Recordings (Hourly): RecordingFileLocation not found: wait {0} ms and try retrieving data again...";
                        var formatWaitMessage = string.Format(waitMessage, ChunkRetryWaitTimeInMilliseconds);
                        Console.WriteLine(formatWaitMessage);
                        Thread.Sleep(ChunkRetryWaitTimeInMilliseconds);
                    }
                }
                else
                {  
                    // No data record was found so we need to exit the while loop and not retry 20 times                        
                    attempts = ChunkRetryLimit;
                }
                Interlocked.Increment(ref attempts);
            }

            // Only show this message if there is truley no data 
            if (!success)
            {
                const string messageFormatNothingFound = "Period: {0} - {1} ----> Found {2} record(s) for this period...";
                const string messageFormatNothingFound2 = "Period: {0} - {1} ----> Found {2} record(s) for this period but none with a recording file location...";
                var recordCount = screenRecordingsToBeArchived == null ? 0 : screenRecordingsToBeArchived.Count();
                var messageToUse = messageFormatNothingFound;
                if (recordCount > 0)
                {
                    messageToUse = messageFormatNothingFound2;
                }
                Console.WriteLine(messageToUse, timePeriodCollector.Periods.End.AddSeconds(1).ToString("s"), timePeriodCollector.Limits.End.ToString("s"), recordCount);
            }
            else
            {
                screenRecordingVideoArrayChunks.AddRange(screenRecordingsToBeArchived);
            }

            // The closing range is reported whenever the service returned an array, whether or not
            // its records were added.
            if (screenRecordingsToBeArchived != null)
            {
                Console.WriteLine(@"Period: {0} - {1} - Records: {2} - Final Total: {3}", timePeriodCollector.Periods.End.AddSeconds(1).ToString("s"), timePeriodCollector.Limits.End.ToString("s"), screenRecordingsToBeArchived.Count(), screenRecordingVideoArrayChunks.Count);
            }
        }

        /// <summary>
        /// Populates the SMS message array object by message id.
        /// </summary>
        /// <param name="objFileImageInfo">The object file image info.</param>
        /// <param name="objArchiveWebService">The object archive web service.</param>
        /// <param name="totalCountOfSmsMessagesThatMatchCriteria">The total count of SMS messages that match criteria.</param>
        /// <param name="minSmsMessageId">The min SMS message id.</param>
        /// <param name="maxSmsMessageId">The max SMS message id.</param>
        /// <param name="attempts">The attempts.</param>
        /// <param name="done">if set to <c>true</c> [done].</param>
        /// <param name="userMessages">The user messages.</param>
        private static void PopulateSmsMessageArrayObjectByMessageId(FileImageInfo objFileImageInfo, ArchiveWS objArchiveWebService, int totalCountOfSmsMessagesThatMatchCriteria, long minSmsMessageId, long maxSmsMessageId, ref int attempts, ref bool done, ref Message[] userMessages)
        {
            // attempts and done are passed by ref, so the caller sees how many tries were used and
            // whether the fetch finished.
            while (!done && attempts < _maxAttemptsToContactServer)
            {
                try
                {
                    // The counter goes up before the call, so the failure message and the limit
                    // check below count the attempt that just failed.
                    Interlocked.Increment(ref attempts);
                    PopulateSmsMessageArrayObjectIn2KChunks(ref objFileImageInfo, objArchiveWebService, minSmsMessageId, maxSmsMessageId, totalCountOfSmsMessagesThatMatchCriteria, ref userMessages);
                    done = true;
                }
                catch (System.Web.Services.Protocols.SoapException ex)
                {
                    var msg = string.Format("Invalid credentials provided, login attempt failed. Msg: {0} Exception: {1} StackTrace: {2}...", ex.Message, ex.InnerException, ex.StackTrace);
                    UpdateEventViewer(msg, EventLogEntryType.Error);
                    msg = string.Format("An error occurred while running this application:\nInvalid credentials provided, login attempt failed.");
                    throw new ZALRAREXArchiveServerException(msg);
                }
                catch (Exception ex)
                {
                    var msg = string.Format("Web service request failed. Attempt #{2}. Msg: {0} Exception {1}...", ex.Message, ex.InnerException, attempts);
                    UpdateEventViewer(msg, EventLogEntryType.Error);
                    // After the last allowed attempt the failure is raised to the caller. Earlier
                    // failures pause one second and loop again.
                    if (attempts >= _maxAttemptsToContactServer)
                    {
                        msg = string.Format("An error occurred while running this application:\nWeb service request failed - verify that the Call Recording URL is correct.");
                        throw new ZALRAREXArchiveServerException(msg);
                    }
                    Thread.Sleep(OneSecond);
                }
            }
        }

        /// <summary>
        /// Populates the SMS message array object in 2K chunks.
        /// </summary>
        /// <param name="objFileImageInfo">The obj file image info.</param>
        /// <param name="objArchiveWebService">The obj archive web service.</param>
        /// <param name="minSmsMessageId">The min SMS message id.</param>
        /// <param name="maxSmsMessageId">The max SMS message id.</param>
        /// <param name="totalCountOfSmsMessagesThatMatchCriteria">The total count of SMS messages that match criteria.</param>
        /// <param name="userMessages">The user messages.</param>
        private static void PopulateSmsMessageArrayObjectIn2KChunks(ref FileImageInfo objFileImageInfo, ArchiveWS objArchiveWebService, long minSmsMessageId, long maxSmsMessageId, int totalCountOfSmsMessagesThatMatchCriteria, ref Message[] userMessages)
        {
            // Copy the supplied user messages into a buffer that collects the messages returned by the web service
            var messagesBuffer = new List<Message>(userMessages);

            // When the server-reported total is below the buffer size, one call covers the whole
            // id range.
            if (totalCountOfSmsMessagesThatMatchCriteria < MaxItemsInPipeLineBuffer)
            {
                var messages = objArchiveWebService.GetAllSelectedMessagesToBeArchivedById(objFileImageInfo.UserName, objFileImageInfo.PassWord, objFileImageInfo.IsAdmin, objFileImageInfo.StartDateRange, 
                                                                                           objFileImageInfo.EndDateRange, minSmsMessageId, maxSmsMessageId,_includeArchivedCalls, 
                                                                                           objFileImageInfo.ArchiveRecyleBin);
                messagesBuffer.AddRange(messages);
                Console.WriteLine(@"MinSmsMessageId: {0} MaxSmsMessageId: {1} Found: {2}", minSmsMessageId, maxSmsMessageId, messages.Count());
            }
            else
            {
                var remainingCount = totalCountOfSmsMessagesThatMatchCriteria;
                // ReSharper disable WhileStatementWithEmptyBody
                var start = minSmsMessageId;
                // The id range is split into windows MaxItemsInPipeLineBuffer wide, and the last
                // one is clamped to maxSmsMessageId. For example, with min 1, buffer 2000 and max
                // 4500, the windows are 1-2001, 2002-4002 and 4003-4500.
                var end = start + MaxItemsInPipeLineBuffer;
                end = end > maxSmsMessageId ? maxSmsMessageId : end;

                // ReSharper restore WhileStatementWithEmptyBody
                while ((remainingCount > 0) && (start <= maxSmsMessageId))
                {
                    var messages = objArchiveWebService.GetAllSelectedMessagesToBeArchivedById(objFileImageInfo.UserName, objFileImageInfo.PassWord, objFileImageInfo.IsAdmin, objFileImageInfo.StartDateRange,
                                                                                               objFileImageInfo.EndDateRange, start, end, _includeArchivedCalls, objFileImageInfo.ArchiveRecyleBin);
                    var amountProcessed = messages.Length;
                    // remainingCount falls by the records actually returned, so empty windows do
                    // not count toward the total.
                    remainingCount = remainingCount - amountProcessed;
                    Console.WriteLine(@"MinSmsMessageId: {0} MaxSmsMessageId: {1} Found: {2} Remaining: {3}", start, end, messages.Count(), remainingCount);
                    messagesBuffer.AddRange(messages);

                    // We increase the start and end numbers equally by our buffer chunk arbitrarily until we have no more total 
                    // records to take off the server
                    start = end + 1;
                    end = start + MaxItemsInPipeLineBuffer;
                    end = end > maxSmsMessageId ? maxSmsMessageId : end;
                }
            }

            // userMessages is replaced by the sorted, null-free array built from the buffer, which
            // includes the messages passed in.
            PackagePeriodDataIntoMessageArray(messagesBuffer, ref userMessages);

            // Verify that there is a valid return value before writing an xml file to the client
            if (userMessages.Any())
            {
                // The XML file is written only when at least one message exists, so an empty
                // result leaves no file.
                CreateXmlFromIEnumerable(userMessages.ToList(), GlobalMessagesXmlFileName);
            }
        }

        /// <summary>
        /// Scans the messages array and adds Message to the buffer.
        /// </summary>
        /// <param name="messagesArrayChunks">The messages array chunks.</param>
        /// <param name="userMessages">The user messages.</param>
        private static void PackagePeriodDataIntoMessageArray(List<Message> messagesArrayChunks, ref Message[] userMessages)
        {
            Console.WriteLine("Step 4: Package Period Data in MessageArray Object.");
            // Cleanup the Messages[] userMessages array and convert properly sorting by MessageID, ascending order
            userMessages = messagesArrayChunks.FindAll(i => i != null)
                            .ConvertAll(i => new Message
                            {
                                CategoryID = i.CategoryID,
                                CategoryIconUrl = i.CategoryIconUrl,
                                CategoryName = i.CategoryName,
                                Comments = i.Comments,
                                ConvertedMessageTime = i.ConvertedMessageTime,
                                DateString = i.DateString,
                                DayOfWeek = i.DayOfWeek,
                                DialogId = i.DialogId,
                                DirectionFlag = i.DirectionFlag,
                                EncryptedMessageID = i.EncryptedMessageID,
                                EncryptionKeyId = i.EncryptionKeyId,
                                ExtensionId = i.ExtensionId,
                                ExtensionsRid = i.ExtensionsRid,
                                ExternalDialogId = i.ExternalDialogId,
                                ExtnNumber = i.ExtnNumber,
                                FromDisplay = i.FromDisplay,
                                FromName = i.FromName,
                                FromNumber = i.FromNumber,
                                HasMessageContent = i.HasMessageContent,
                                MD5Hash = i.MD5Hash,
                                MessageAttachmentLinks = i.MessageAttachmentLinks,
                                MessageContent = i.MessageContent,
                                MessageContentForEmailBody = i.MessageContentForEmailBody,
                                MessageContentForEmailBodyWithLink = i.MessageContentForEmailBodyWithLink,
                                MessageExpires = i.MessageExpires,
                                MessageGuid = i.MessageGuid,
                                MessageID = i.MessageID,
                                MessageLinkWithRelated = i.MessageLinkWithRelated,
                                MessageLinkWithoutRelated = i.MessageLinkWithoutRelated,
                                MessageTime = i.MessageTime,
                                NumberString = i.NumberString,
                                RelatedMessagesCount = i.RelatedMessagesCount,
                                TimeString = i.TimeString,
                                TimeStringMinutes = i.TimeStringMinutes,
                                TimeZoneDisplayName = i.TimeZoneDisplayName,
                                ToDelete = i.ToDelete,
                                ToDisplay = i.ToDisplay,
                                ToName = i.ToName,
                                ToNumber = i.ToNumber
                            }).OrderBy(r => r.MessageID).ToArray();
        }

        /// <summary>
        /// Populates the message array objecy
        /// </summary>
        /// <param name="objFileImageInfo">The object file image info.</param>
        /// <param name="objArchiveWebService">The object archive web service.</param>
        /// <param name="attempts">The attempts.</param>
        /// <param name="done">if set to <c>true</c> [done].</param>
        /// <param name="userMessages">The user messages.</param>
        [Obsolete("No longer in use...", true)]
        private static void PopulateMessageArrayObject(FileImageInfo objFileImageInfo, ArchiveWS objArchiveWebService, ref int attempts, ref bool done, ref Message[] userMessages)
        {
            try
            {
                // done and attempts are shared with the caller by ref, so a caller that already
                // set done skips the fetch entirely.
                while (!done && attempts < _maxAttemptsToContactServer)
                {
                    try
                    {
                        var startTime = objFileImageInfo.StartDateRange;
                        var endTime = objFileImageInfo.EndDateRange;
                        Interlocked.Increment(ref attempts);
                        PopulateMessageArrayObjectInHourlyChunks(ref objFileImageInfo, objArchiveWebService, endTime, startTime, ref userMessages);
                        done = true;
                    }
                    catch (FaultException ex)
                    {
                        // Faults are not retried; they end the run as a credentials failure.
                        var msg = string.Format("Invalid credentials provided, login attempt failed. Msg: {0} Exception: {1} StackTrace: {2}...", ex.Message, ex.InnerException, ex.StackTrace);
                        UpdateEventViewer(msg, EventLogEntryType.Error);
                        msg = string.Format("An error occurred while running this application:\nInvalid credentials provided, login attempt failed.");
                        throw new ZALRAREXArchiveServerException(msg);
                    }
                    catch (Exception ex)
                    {
                        var msg = string.Format("Web service request failed. Attempt #{2}. Msg: {0} Exception {1}...", ex.Message, ex.InnerException, attempts);
                        UpdateEventViewer(msg, EventLogEntryType.Error);
                        if (attempts >= _maxAttemptsToContactServer)
                        {
                            msg = string.Format("An error occurred while running this application:\nWeb service request failed - verify that the Call Recording URL is correct.");
                            throw new ZALRAREXArchiveServerException(msg);
                        }
                        Thread.Sleep(OneSecond);
                    }
                }
            }
            finally
            {
                // This runs even when an exception is propagating, so the count of whatever was
                // collected is still reported.
                if (userMessages != null)
                {
                    Console.WriteLine(@"Found {0} user message record(s) in db that match the search criteria.", userMessages.Length.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        /// <summary>
        /// Populates the message array objecy in hourly chunks
        /// </summary>
        /// <param name="objFileImageInfo">The obj file image info.</param>
        /// <param name="wsSoapClient">The ws soap client.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="startTime">The start time.</param>
        /// <param name="userMessages">The user messages.</param>
        [Obsolete("No longer in use...", true)]
        private static void PopulateMessageArrayObjectInHourlyChunks(ref FileImageInfo objFileImageInfo, ArchiveWS wsSoapClient, DateTime endTime, DateTime startTime, ref Message[] userMessages)
        {
            var sw = new Stopwatch();
            sw.Start();
            Console.WriteLine("Enter PopulateMessageArrayObjectInHourlyChunks()...");

            try
            {
                // Put the supplied user messages in to a generic array for use later
                var messagesBuffer = new List<Message>(userMessages);

                // Test if the user has selected a period longer than the allowed number of days.
                var dateDif = endTime.Subtract(startTime);
                // Only whole days are compared. A span of 30 days and some hours does not exceed a
                // limit of 30.
                if (dateDif.Days > _archiveNumberOfDaysLimit)
                {
                    // Grab the difference and subtract it from the start time to get the new start time
                    var difference = endTime.Subtract(startTime).Days;
                    // The start moves forward so the range keeps the most recent days. For
                    // example, a 40-day span with a 30-day limit moves the start 10 days later.
                    var adjustment = difference - _archiveNumberOfDaysLimit;
                    startTime = startTime.AddDays(adjustment);
                    // The clamped start is written back through the ref parameter, so later calls
                    // that read StartDateRange use the shortened range.
                    objFileImageInfo.StartDateRange = startTime;
                    Console.WriteLine(@"Request is {0} days over maximum. Reset start time to: {1}", adjustment, startTime);
                }

                // Build our main hourly cubic day/time array collecting everything into CalendarPeriodCollector hour by hour
                // to build a cubic day/time range that we can use to go in and grab the appropriate data in an hourly basis 

                // Step 1 - Create the filter
                var calendarFilter = new CalendarPeriodCollectorFilter();

                // Step 2 - Create instance
                var limit = new CalendarTimeRange(startTime, endTime);

                // Step 3 - load the Periods object array by hours
                var timePeriodCollector = new CalendarPeriodCollector(calendarFilter, limit);
                // Only whole calendar hours inside the limit become Periods. The partial hours at
                // either end are fetched separately.
                timePeriodCollector.CollectHours();

                Console.WriteLine(@"Request Range: {0}", timePeriodCollector.Limits);
                Console.WriteLine(@"===== {0} Day(s) ===== {1} Hour(s) ===== {2} Minute(s) ===== {3} Second(s) ===== {4} Chunk(s) ===== ", timePeriodCollector.Limits.Duration.Days, timePeriodCollector.Limits.Duration.Hours, timePeriodCollector.Limits.Duration.Minutes, timePeriodCollector.Limits.Duration.Seconds, timePeriodCollector.Periods.Count);
                // First, grap the opening partial for the selected time period, second, grap each cubic hourly range for the time period, third, and lastly,
                // grab the closing partial to complete the request through the selected end time.
                if (timePeriodCollector.Periods.Count > 0 && !objFileImageInfo.ArchiveRecyleBin)
                {
                    // The opening partial, the hourly periods and the closing partial are fetched
                    // in that order, so together they cover the whole range.
                    GetMessageDataForOpeningPartialPeriod(objFileImageInfo, wsSoapClient, messagesBuffer, timePeriodCollector);
                    GetMessageDataByHourlyPeriods(objFileImageInfo, wsSoapClient, messagesBuffer, timePeriodCollector);
                    GetMessageDataForClosingPartialPeriod(objFileImageInfo, wsSoapClient, messagesBuffer, timePeriodCollector);

                    // Only the hourly path needs packaging. The single-call branch assigns the
                    // service array directly.
                    PackagePeriodDataIntoMessageArray(messagesBuffer, ref userMessages);
                }
                else
                {
                    userMessages = wsSoapClient.GetAllSelectedMessagesToBeArchived(objFileImageInfo.UserName, objFileImageInfo.PassWord, objFileImageInfo.StartDateRange, objFileImageInfo.EndDateRange, objFileImageInfo.IsAdmin, _includeArchivedCalls, objFileImageInfo.ArchiveRecyleBin);
                    Console.WriteLine(@"Period: {0} - {1} - Records: {2}", objFileImageInfo.StartDateRange.ToString("u", CultureInfo.InvariantCulture), objFileImageInfo.EndDateRange.ToString("u", CultureInfo.InvariantCulture), userMessages.Count());
                }

                // Verify that there is a valid return value before writing an xml file to the client
                if (userMessages.Any())
                {
                    CreateXmlFromIEnumerable(userMessages.ToList(), GlobalMessagesXmlFileName);
                }
            }
            finally
            {
                // The elapsed time is printed in finally, so it appears even when the fetch
                // throws.
                var elapsed = sw.Elapsed;
                Console.WriteLine(@"Exit PopulateMessageArrayObjectInHourlyChunks()... " + string.Format("{0:00}:{1:00}:{2:00}.{3:0000}", elapsed.Hours, elapsed.Minutes, elapsed.Seconds, elapsed.Milliseconds / 10));
            }
        }
    }
}
