/*
 * Fetches message data from the archive SOAP service and writes it out as XML. Three step methods
 * split a range into an opening partial slice, the collector's whole periods and a closing partial
 * slice. They append each slice's messages to one shared list in that order, and retry a slice
 * while none of its messages has an ExternalDialogId. The Populate wrappers repeat a per-message
 * fetch until it finishes without an exception or the shared attempt count reaches
 * ChunkRetryLimit. Progress and results pass back through ref and out parameters, and related
 * messages and attachments are written per MessageID and into one combined file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Itenso.TimePeriod;
using PelroNo;
using PelroNo.ArchiveWebRefClassic;
using ArchiveWebRefClassic = PelroNo.ArchiveWebRefClassic;
using MessageAttachment = PelroNo.ArchiveWebRefClassic.MessageAttachment;

namespace GarmeTor
{
    internal partial class Program
    {
        /// <summary>
        /// The error flag on the attribute makes any call to this method a compile error. It
        /// requests the slice between the collector's outer Limits start and its first whole
        /// period, and appends the result to messagesArrayChunks only when at least one message has
        /// an ExternalDialogId.
        /// </summary>
        [Obsolete("No longer in use...", true)]
        private static void GetMessageDataForOpeningPartialPeriod(FileImageInfo objFileImageInfo, ArchiveWebRefClassic.ArchiveWS wsSoapClient, List<ArchiveWebRefClassic.Message> messagesArrayChunks, CalendarPeriodCollector timePeriodCollector)
        {
            Console.WriteLine("Step 1: Get Opening Partial Data Messages.");
            var openingPeriodFulfilled = false;
            var counter = 0;
            var openingPeriodMessageArrayObject = new ArchiveWebRefClassic.Message[0];
            // At most ChunkRetryLimit service calls are made, because counter rises after every
            // pass and a null or empty reply pushes it to the limit so the loop stops at once. If
            // ChunkRetryLimit is zero or less, no call is made and the empty array set above is
            // what gets logged.
            while (!openingPeriodFulfilled && counter < ChunkRetryLimit)
            {
                // A start exactly on the hour, with minute and second both zero, is moved one
                // second later, and the end is one second before the first whole period. Example:
                // Limits.Start 08:00:00 and Periods.Start 09:00:00 request 08:00:01 to 08:59:59,
                // while a start of 08:15:00 is kept as is. Only minute and second are checked, not
                // milliseconds.
                openingPeriodMessageArrayObject = wsSoapClient.GetAllSelectedMessagesToBeArchived(objFileImageInfo.UserName, objFileImageInfo.PassWord, (timePeriodCollector.Limits.Start.Second <= 0 && timePeriodCollector.Limits.Start.Minute <= 0 ? timePeriodCollector.Limits.Start.AddSeconds(1) : timePeriodCollector.Limits.Start), timePeriodCollector.Periods.Start.AddSeconds(-1), objFileImageInfo.IsAdmin, _includeArchivedCalls, objFileImageInfo.ArchiveRecyleBin);
                if ((openingPeriodMessageArrayObject != null) && (openingPeriodMessageArrayObject.Any()))
                {
                    // Messages came back, but the slice counts as fulfilled only when at least one
                    // has a non-empty ExternalDialogId; otherwise the method waits and the loop
                    // asks again until the retry limit.
                    var hasExternalDialogIdsPresent = openingPeriodMessageArrayObject.ToList().Any(rfl => !string.IsNullOrEmpty(rfl.ExternalDialogId));
                    if (!hasExternalDialogIdsPresent)
                    {
                        var m = string.Format("Messages (Hourly): ExternalDialogId not found: wait {0} ms and try retrieving data again...", ChunkRetryWaitTimeInMilliseconds);
                        Console.WriteLine(m);
                        Thread.Sleep(ChunkRetryWaitTimeInMilliseconds);
                    }
                    openingPeriodFulfilled = hasExternalDialogIdsPresent;
                }
                else
                {
                    //stop trying
                    counter = ChunkRetryLimit;
                }
                Interlocked.Increment(ref counter);
            }

            // An unfulfilled slice is only logged and never appended, so a slice whose messages
            // all lack an ExternalDialogId is dropped. The second text is chosen when records came
            // back but none had the ID.
            if (!openingPeriodFulfilled)
            {
                var message = "Period: {0} - {1} ----> Found {2} record(s) for this period...";
                var cntOpenPeriodMessages = openingPeriodMessageArrayObject == null ? 0 : openingPeriodMessageArrayObject.Count();
                if (cntOpenPeriodMessages > 0)
                {
                    message = "Period: {0} - {1} ----> Found {2} record(s) for this period but none with an External Dialog ID...";
                }
                // The start shown repeats the same on-the-hour adjustment so the log matches the
                // range actually requested.
                Console.WriteLine(message,
                    (timePeriodCollector.Limits.Start.Second <= 0 && timePeriodCollector.Limits.Start.Minute <= 0 ? timePeriodCollector.Limits.Start.AddSeconds(1).ToString("s") : timePeriodCollector.Limits.Start.ToString("s")),
                    timePeriodCollector.Periods.Start.AddSeconds(-1).ToString("s"),
                    cntOpenPeriodMessages);
            }
            else
            {
                messagesArrayChunks.AddRange(openingPeriodMessageArrayObject);
            }

            // This summary prints whenever the last reply was non-null, including when the slice
            // was dropped above, so Initial Total then shows the list size without that slice.
            if (openingPeriodMessageArrayObject != null)
            {
                Console.WriteLine("Period: {0} - {1} - Records: {2} - Initial Total: {3}",
                    (timePeriodCollector.Limits.Start.Second <= 0 && timePeriodCollector.Limits.Start.Minute <= 0 ? timePeriodCollector.Limits.Start.AddSeconds(1).ToString("s") : timePeriodCollector.Limits.Start.ToString("s")),
                    timePeriodCollector.Periods.Start.AddSeconds(-1).ToString("s"),
                    openingPeriodMessageArrayObject.Count(),
                    messagesArrayChunks.Count);
            }
        }

        [Obsolete("No longer in use...", true)]
        private static void GetMessageDataByHourlyPeriods(FileImageInfo objFileImageInfo, ArchiveWebRefClassic.ArchiveWS wsSoapClient, List<ArchiveWebRefClassic.Message> messagesArrayChunks, CalendarPeriodCollector timePeriodCollector)
        {
            Console.WriteLine("Step 2: Get All Data Per Selected Period.");
            // Each whole period is requested with its own unadjusted Start and End and the same
            // retry rules as the opening slice; counter and the result array are reset for every
            // period.
            foreach (var timePeriod in timePeriodCollector.Periods)
            {
                var periodFullfilled = false;
                var counter = 0;
                ArchiveWebRefClassic.Message[] tmpMessagesArrayObject = new ArchiveWebRefClassic.Message[0];
                while (!periodFullfilled && counter < ChunkRetryLimit)
                {
                    tmpMessagesArrayObject = wsSoapClient.GetAllSelectedMessagesToBeArchived(objFileImageInfo.UserName, objFileImageInfo.PassWord, timePeriod.Start, timePeriod.End, objFileImageInfo.IsAdmin, _includeArchivedCalls, objFileImageInfo.ArchiveRecyleBin);
                    if ((tmpMessagesArrayObject != null) && (tmpMessagesArrayObject.Any()))
                    {
                        var hasExternalDialogIdsPresent = tmpMessagesArrayObject.ToList().Any(rfl => !string.IsNullOrEmpty(rfl.ExternalDialogId));
                        if (!hasExternalDialogIdsPresent)
                        {
                            var m = string.Format("Messages (Hourly): ExternalDialogId not found: wait {0} ms and try retrieving data again...", ChunkRetryWaitTimeInMilliseconds);
                            Console.WriteLine(m);
                            Thread.Sleep(ChunkRetryWaitTimeInMilliseconds);
                        }
                        periodFullfilled = hasExternalDialogIdsPresent;
                    }
                    else
                    {
                        //stop trying
                        counter = ChunkRetryLimit;
                    }
                    Interlocked.Increment(ref counter);
                }

                if (!periodFullfilled)
                {
                    var message = "Period: {0} - {1} ----> Found {2} record(s) for this period...";
                    var cntMessages = tmpMessagesArrayObject == null ? 0 : tmpMessagesArrayObject.Count();
                    if (cntMessages > 0)
                    {
                        message = "Period: {0} - {1} ----> Found {2} record(s) for this period but none with an External Dialog ID...";
                    }
                    Console.WriteLine(message,
                        timePeriod.Start.ToString("s"),
                        timePeriod.End.ToString("s"),
                        cntMessages);
                    // Skipping here leaves out both the append and the Running Total line, so a
                    // dropped period shows only the Found message in the log.
                    continue;
                }

                // Appending period by period keeps messagesArrayChunks in time order after the
                // opening slice's messages.
                messagesArrayChunks.AddRange(tmpMessagesArrayObject);

                Console.WriteLine("Period: {0} - {1} - Records: {2} - Running Total: {3}",
                    timePeriod.Start.ToString("s"),
                    timePeriod.End.ToString("s"),
                    tmpMessagesArrayObject.Count(),
                    messagesArrayChunks.Count);
            }
        }

        [Obsolete("No longer in use...", true)]
        private static void GetMessageDataForClosingPartialPeriod(FileImageInfo objFileImageInfo, ArchiveWebRefClassic.ArchiveWS wsSoapClient, List<ArchiveWebRefClassic.Message> messagesArrayChunks, CalendarPeriodCollector timePeriodCollector)
        {
            Console.WriteLine("Step 3: Get Closing Partial Data.");
            var closingPeriodFulfilled = false;
            var counter = 0;
            var closingPeriodMessageArrayObject = new ArchiveWebRefClassic.Message[0];
            // Same bounded retry as the opening slice: at most ChunkRetryLimit calls, stopping at
            // once on a null or empty reply.
            while (!closingPeriodFulfilled && counter < ChunkRetryLimit)
            {
                // The closing slice starts one second after the last whole period ends and runs to
                // the outer Limits end; for example Periods.End 17:00:00 and Limits.End 17:40:00
                // request 17:00:01 to 17:40:00. No on-the-hour check is applied to either bound
                // here.
                closingPeriodMessageArrayObject = wsSoapClient.GetAllSelectedMessagesToBeArchived(objFileImageInfo.UserName, objFileImageInfo.PassWord, timePeriodCollector.Periods.End.AddSeconds(1), timePeriodCollector.Limits.End, objFileImageInfo.IsAdmin, _includeArchivedCalls, objFileImageInfo.ArchiveRecyleBin);
                if ((closingPeriodMessageArrayObject != null) && (closingPeriodMessageArrayObject.Any()))
                {
                    var hasExternalDialogIdsPresent = closingPeriodMessageArrayObject.ToList().Any(rfl => !string.IsNullOrEmpty(rfl.ExternalDialogId));
                    if (!hasExternalDialogIdsPresent)
                    {
                        var m = string.Format("Messages (Hourly): ExternalDialogId not found: wait {0} ms and try retrieving data again...", ChunkRetryWaitTimeInMilliseconds);
                        Console.WriteLine(m);
                        Thread.Sleep(ChunkRetryWaitTimeInMilliseconds);
                    }
                    closingPeriodFulfilled = hasExternalDialogIdsPresent;
                }
                else
                {
                    //stop trying
                    counter = ChunkRetryLimit;
                }
                Interlocked.Increment(ref counter);
            }

            // As with the opening slice, records lacking any ExternalDialogId are logged but not
            // added, and the Final Total line below still prints for a non-null reply.
            if (!closingPeriodFulfilled)
            {
                var message = "Period: {0} - {1} ----> Found {2} record(s) for this period...";
                var cntClosePeriodMessages = closingPeriodMessageArrayObject == null ? 0 : closingPeriodMessageArrayObject.Count();
                if (cntClosePeriodMessages > 0)
                {
                    message = "Period: {0} - {1} ----> Found {2} record(s) for this period but none with an External Dialog ID...";
                }
                Console.WriteLine(message,
                    timePeriodCollector.Periods.End.AddSeconds(1).ToString("s"),
                    timePeriodCollector.Limits.End.ToString("s"),
                    cntClosePeriodMessages);
            }
            else
            {
                messagesArrayChunks.AddRange(closingPeriodMessageArrayObject);
            }

            if (closingPeriodMessageArrayObject != null)
            {
                Console.WriteLine("Period: {0} - {1} - Records: {2} - Final Total: {3}",
                    timePeriodCollector.Periods.End.AddSeconds(1).ToString("s"),
                    timePeriodCollector.Limits.End.ToString("s"),
                    closingPeriodMessageArrayObject.Count(),
                    messagesArrayChunks.Count);
            }
        }


        /// <summary>
        /// Repeats the per-message fetch while done is false and attempts is below ChunkRetryLimit.
        /// Both are ref, so a caller that reuses them continues counting from an earlier call, and
        /// a call with done already true fetches nothing. attempts rises before each try, so with a
        /// limit of 3 and a start of 0 there are at most three tries.
        /// </summary>
        private static void PopulateRelatedMessagesArrayObject(FileImageInfo objFileImageInfo, ArchiveWebRefClassic.ArchiveWS objArchiveWebService, ref int attempts, ref bool done, ref ArchiveWebRefClassic.Message[] userMessages, ref ArchiveWebRefClassic.Message[] relatedUserMessages)
        {
            while (!done && attempts < ChunkRetryLimit)
            {
                Interlocked.Increment(ref attempts);
                PopulateRelatedMessagesArrayObjectByMessageId(objFileImageInfo, objArchiveWebService, userMessages, ref relatedUserMessages, out done);
            }
        }

        /// <summary>
        /// Asks for related messages of every non-null message in userMessages, one service call
        /// each. done ends true whenever the pass finishes without an exception, even if nothing
        /// was found; only an exception sets it false and lets the wrapper retry, which repeats
        /// every call and every file write.
        /// </summary>
        private static void PopulateRelatedMessagesArrayObjectByMessageId(FileImageInfo objFileImageInfo, ArchiveWebRefClassic.ArchiveWS objArchiveWebService, ArchiveWebRefClassic.Message[] userMessages, ref ArchiveWebRefClassic.Message[] relatedUserMessages, out bool done)
        {
            try
            {
                var populationCompleted = false;

                // A null input becomes an empty array, so the loop does nothing and done still
                // ends true.
                var archiveMessages = userMessages == null ? new List<ArchiveWebRefClassic.Message>().ToArray() : userMessages.ToArray();
                var tmpRelatedMessages = new List<ArchiveWebRefClassic.Message>();
                foreach (var archiveMessage in archiveMessages.ToList().Where(msg => msg != null))
                {
                    // ToList on a null reply throws, which reaches the catch below and counts as a
                    // failed attempt. The per-message file name is _relatedMessagesXmlFileName
                    // followed directly by the MessageID and .xml, so MessageID 42 gives the
                    // prefix plus 42.xml.
                    var messages = objArchiveWebService.GetRelatedMessages(objFileImageInfo.UserName, objFileImageInfo.PassWord, objFileImageInfo.IsAdmin, archiveMessage.MessageID).ToList();
                    if (messages.Count <= 0)
                    {
                        // Messages without related records get no per-message file and add nothing
                        // to the combined list.
                        continue;
                    }
                    //create individual XML file for each Message for which related-Messages are gotten
                    CreateXmlFromIEnumerable(messages, string.Format("{0}{1}.xml", _relatedMessagesXmlFileName, archiveMessage.MessageID));
                    tmpRelatedMessages.AddRange(messages);
                }

                if (tmpRelatedMessages.Count > 0)
                {
                    // relatedUserMessages is replaced only when this pass collected something;
                    // otherwise it keeps the array the caller passed in.
                    relatedUserMessages = tmpRelatedMessages.ToArray();
                    //completed collection of Related Messages
                    populationCompleted = true;
                }

                // The count is 0 unless this pass collected records, and the range shown comes
                // from objFileImageInfo in the invariant universal sortable format.
                Console.WriteLine("Period: {0} - {1} - Records: {2}",
                    objFileImageInfo.StartDateRange.ToString("u", CultureInfo.InvariantCulture),
                    objFileImageInfo.EndDateRange.ToString("u", CultureInfo.InvariantCulture),
                    populationCompleted ? relatedUserMessages.Count() : 0);

                //create an XML file of all related-Messages collected
                if ((relatedUserMessages != null) && (relatedUserMessages.Any()))
                {
                    // The check is on the ref array rather than this pass's results, so an array
                    // the caller passed in is still written to RelatedMessages.xml when this pass
                    // found nothing.
                    CreateXmlFromIEnumerable(relatedUserMessages.ToList(), "RelatedMessages.xml");
                }

                done = true;
            }
            catch (Exception ex)
            {
                // relatedUserMessages keeps its earlier value after an exception because it is
                // assigned only once the loop completes.
                Console.WriteLine(ErrorMessageString(ex));
                done = false;
            }
        }

        /// <summary>
        /// Same retry loop as for related messages, driving the attachment fetch with the caller's
        /// shared attempts and done values.
        /// </summary>
        private static void PopulateMessagesAttachmentsArrayObject(FileImageInfo objFileImageInfo, ArchiveWebRefClassic.ArchiveWS objArchiveWebService, ref int attempts, ref bool done, ref ArchiveWebRefClassic.Message[] userMessages, ref ArchiveWebRefClassic.MessageAttachment[] userMessageAttachments)
        {
            while (!done && attempts < ChunkRetryLimit)
            {
                Interlocked.Increment(ref attempts);
                PopulateMessagesAttachmentsArrayObjectByMessageId(objFileImageInfo, objArchiveWebService, userMessages, ref userMessageAttachments, out done);
            }
        }

        /// <summary>
        /// Gathers attachments for each non-null message with one service call per message and
        /// writes per-message and combined files. As in the related-message version, done is false
        /// only after an exception, and a retry repeats all calls.
        /// </summary>
        private static void PopulateMessagesAttachmentsArrayObjectByMessageId(FileImageInfo objFileImageInfo, ArchiveWebRefClassic.ArchiveWS objArchiveWebService, ArchiveWebRefClassic.Message[] userMessages, ref ArchiveWebRefClassic.MessageAttachment[] userMessageAttachments, out bool done)
        {
            try
            {
                var populationCompleted = false;

                var archiveMessages = userMessages == null ? new List<ArchiveWebRefClassic.Message>().ToArray() : userMessages.ToArray();
                var tmpMessageAttachments = new List<ArchiveWebRefClassic.MessageAttachment>();
                foreach (var archiveMessage in archiveMessages.ToList().Where(msg => msg != null))
                {
                    // A null reply makes ToList throw and fails the whole pass. The per-message
                    // file name is _messageAttachmentsXmlFileName, then the MessageID, then .xml.
                    var attachments = objArchiveWebService.GetAllSelectedMessageAttachmentsToBeArchived(objFileImageInfo.UserName, objFileImageInfo.PassWord, objFileImageInfo.IsAdmin, archiveMessage.MessageID).ToList();
                    if (attachments.Count <= 0)
                    {
                        continue;
                    }
                    //create individual XML file for each Message for which attachments are gotten
                    CreateXmlFromIEnumerable(attachments, string.Format("{0}{1}.xml", _messageAttachmentsXmlFileName, archiveMessage.MessageID));
                    tmpMessageAttachments.AddRange(attachments);
                }

                if (tmpMessageAttachments.Count > 0)
                {
                    // userMessageAttachments is replaced only when at least one attachment was
                    // collected; otherwise the caller's array stays in place.
                    userMessageAttachments = tmpMessageAttachments.ToArray();
                    //completed collection of Message Attachments
                    populationCompleted = true;
                }

                Console.WriteLine("Period: {0} - {1} - Records: {2}",
                    objFileImageInfo.StartDateRange.ToString("u", CultureInfo.InvariantCulture),
                    objFileImageInfo.EndDateRange.ToString("u", CultureInfo.InvariantCulture),
                    populationCompleted ? userMessageAttachments.Count() : 0);

                //create an XML file of all Attachments collected
                if ((userMessageAttachments != null) && (userMessageAttachments.Any()))
                {
                    // Written from the ref array, so an attachment array passed in by the caller
                    // is written here even when this pass collected nothing.
                    CreateXmlFromIEnumerable(userMessageAttachments.ToList(), "MessageAttachments.xml");
                }

                done = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ErrorMessageString(ex));
                // The attachment array is untouched on failure because it is assigned only after
                // every message was processed.
                done = false;
            }
        }

        /// <summary>
        /// Same bounded loop as the other wrappers, for supplementary message content; done and
        /// messageContentSup come back from PopulateMessageContentSupArrayObjectByMessageId through
        /// its out and ref parameters.
        /// </summary>
        private static void PopulateMessageContentSupArrayObject(FileImageInfo objFileImageInfo, ArchiveWebRefClassic.ArchiveWS objArchiveWebService, ref int attempts, ref bool done, ref ArchiveWebRefClassic.Message[] userMessages, ref ArchiveWebRefClassic.MessageContentSupWS[] messageContentSup)
        {
            while (!done && attempts < ChunkRetryLimit)
            {
                Interlocked.Increment(ref attempts);
                PopulateMessageContentSupArrayObjectByMessageId(objFileImageInfo, objArchiveWebService, userMessages, ref messageContentSup, out done);
            }
        }
    }
}
