/*
 * Fetches SMS message records, their attachments and related messages from the archive web service
 * and stores them in the form's shared arrays WsSqlMessages, WsSqlMessageAttachments and
 * WsSqlRelatedMessages. Each stage has a retry wrapper that counts attempts through a ref
 * parameter, resets its target array and the shared event
 * ArcStateItems.AutoEventRetrieveSqlResultSetInChunks, calls the fetch, then waits on that event.
 * The fetch sets the event in its finally block, so the wait is released whether the fetch
 * succeeds or fails. Message records are requested by ID range, filtered and sorted by ID, then
 * written to XML. The attachment stage reads WsSqlMessages, so it needs the message stage to have
 * filled that array first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using PelroNo.ArchiveWebRefClassic;
using PelroNo.Properties;
using Message = PelroNo.ArchiveWebRefClassic.Message;

namespace PelroNo
{
public partial class SRIPArchiveClientForm : Form
    {
        /// <summary>
        /// Retry wrapper for the message fetch. The attempts and done values belong to the caller
        /// and keep their values after this returns. Nothing here catches an exception, so a
        /// failing fetch ends this method on its first attempt. A successful pass sets done, so the
        /// loop body runs at most once per call.
        /// </summary>
        private void PopulateSmsMessageArrayObjectByMessageId(BackgroundWorker localBackgroundWorker, ArchiveWebRefClassic.ArchiveWS classicArchiveWS, ref int attempts, ref bool done, int totalCountOfMessageRecordsThatMatchCriteria, long minMessageId, long maxMessageId)
        {
            var stopWatch = new Stopwatch();
            stopWatch.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodInfo.GetCurrentMethod().Name));
            try
            {
                // The loop is skipped entirely when done is already true, when the caller's
                // attempts have reached _maxAttemptsToContactServer, or when a web-service
                // cancellation is pending.
                while (!done && attempts < ArcStateItems._maxAttemptsToContactServer && !ArcStateItems._cancellationPendingWebService)
                {
                    Interlocked.Increment(ref attempts);
                    // The fetch below seeds its working list from WsSqlMessages, so emptying it
                    // here makes each attempt start with no records. It also stays empty if the
                    // fetch is cancelled.
                    WsSqlMessages = new ArchiveWebRefClassic.Message[0];
                    // The event is cleared before the fetch so that the WaitOne below is released
                    // only by the Set in the fetch's finally block.
                    ArcStateItems.AutoEventRetrieveSqlResultSetInChunks.Reset(); //WaitOne until end of work...
                    Log.LogWrite("1. *#*#*#*#*# PopulateSmsMessageArrayObjectByMessageId(): _autoEventRetrieveSqlResultSetInChunks.WaitOne - holding *#*#*#*#*#");

                    //retrieves message.* records from SQL database and writes this array to WsSqlMessages 
                    PopulateSmsMessageArrayObjectIn2KChunks(localBackgroundWorker, classicArchiveWS, totalCountOfMessageRecordsThatMatchCriteria, minMessageId, maxMessageId);

                    //wait to _autoEventRetrieveSqlResultSetInChunks to be signalled
                    ArcStateItems.AutoEventRetrieveSqlResultSetInChunks.WaitOne();
                    Log.LogWrite("2. *#*#*#*#*# PopulateSmsMessageArrayObjectByMessageId(): _autoEventRetrieveSqlResultSetInChunks.WaitOne - released *#*#*#*#*#");

                    // Only reached after the wait is released, so a pass that returns normally
                    // ends the loop.
                    done = true;
                }
            }
            finally
            {
                // Milliseconds / 10 is written with the "0000" format, so 1 minute 5.45 seconds is
                // logged as 00:01:05.0045.
                var elapsed = stopWatch.Elapsed;
                Log.LogWrite(string.Format("Exit {1}()... {0}", String.Format("{0:00}:{1:00}:{2:00}.{3:0000}",
                                                                              elapsed.Hours, elapsed.Minutes, elapsed.Seconds, elapsed.Milliseconds / 10), MethodInfo.GetCurrentMethod().Name));
            }
        }

        /// <summary>
        /// Fetches message records for the ID range minMessageId..maxMessageId and sends a progress
        /// text to the BackgroundWorker after each web call. Unless cancelled, it then filters and
        /// sorts the records into WsSqlMessages and serializes any found to _messagesXmlFileName.
        /// The finally block always sets the shared event, which is what releases the caller's
        /// WaitOne, even when a web call throws.
        /// </summary>
        private void PopulateSmsMessageArrayObjectIn2KChunks(BackgroundWorker localBackgroundWorker,
                                                             ArchiveWebRefClassic.ArchiveWS classicArchiveWS, int totalCountOfMessageRecordsThatMatchCriteria, long minMessageId, long maxMessageId)
        {
            var stopWatch = new Stopwatch();
            stopWatch.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodInfo.GetCurrentMethod().Name));
            try
            {
                var getMessageReport = new StringBuilder();
                // Starts from the current WsSqlMessages contents. The retry wrapper has just set
                // that array to empty, so the list starts with no records on that path.
                var messagesArrayChunks = new List<ArchiveWebRefClassic.Message>(WsSqlMessages);

                // The count passed in selects the strategy: below MaxPipelineBufferSize the whole
                // range is requested in one call, and a count equal to or above it goes to the
                // chunked loop.
                if (totalCountOfMessageRecordsThatMatchCriteria < ArcStateItems.MaxPipelineBufferSize)
                {
                    // Credentials, date range and the include-archived and recycle-bin flags all
                    // come from shared state. Only the ID bounds change between calls.
                    ArchiveWebRefClassic.Message[] currentSetArray = classicArchiveWS.GetAllSelectedMessagesToBeArchivedById(ObjFileImageInfo.UserName, ObjFileImageInfo.PassWord, ObjFileImageInfo.IsAdmin,
                                                               ObjFileImageInfo.StartDateRange, ObjFileImageInfo.EndDateRange, minMessageId, maxMessageId, ArcStateItems._includeArchivedCalls, ArcStateItems._archiveRecycleBinContents);
                    messagesArrayChunks.AddRange(currentSetArray);
                    var logMessage = string.Format("Sms Message Files Found: {2}; MinID: {0}; MaxID: {1};", minMessageId, maxMessageId,
                            currentSetArray.Count().ToString("#,#"));
                    Log.LogWrite(logMessage);

                    // Localized copy of the same numbers, built for the progress report rather
                    // than the log file.
                    logMessage = string.Format(Resources.SRIPArchiveClientForm_PopulateSmsMessageArrayObjectIn2KChunks_Sms_Message_Files_Found_MinID_MaxID, minMessageId, maxMessageId,
                            currentSetArray.Count().ToString("#,#"));

                    // The "#,#" format renders zero as an empty string, so a call that finds no
                    // records shows a blank count in this report.
                    getMessageReport.AppendFormat(logMessage); // string builder 

                    // Pass the StringBuilder object to the main thread.
                    localBackgroundWorker.ReportProgress(0, getMessageReport);
                    
                }
                else
                {
                    // Counts down by the records each chunk returns and is one of the conditions
                    // that stops the loop.
                    int countAllSmsMessageRecords = totalCountOfMessageRecordsThatMatchCriteria;

                    long startMessageId = minMessageId;
                    // Each window spans MaxPipelineBufferSize IDs past its start and is clipped to
                    // maxMessageId. With min 1, max 5000 and a buffer of 2000, the windows are
                    // 1–2001, 2002–4002 and 4003–5000.
                    long endMessageId = startMessageId + ArcStateItems.MaxPipelineBufferSize;
                    if (endMessageId > maxMessageId)
                        endMessageId = maxMessageId;

                    // The loop stops once the returned records reach the expected total, once a
                    // cancellation is pending, or once the next window would start past
                    // maxMessageId. A range can therefore end early even if IDs remain unscanned.
                    while (countAllSmsMessageRecords > 0 && !ArcStateItems._cancellationPendingWebService && startMessageId <= maxMessageId)
                    {
                        ArchiveWebRefClassic.Message[] currentSetArray =
                            classicArchiveWS.GetAllSelectedMessagesToBeArchivedById(ObjFileImageInfo.UserName, ObjFileImageInfo.PassWord,
                                                                                    ObjFileImageInfo.IsAdmin, ObjFileImageInfo.StartDateRange, ObjFileImageInfo.EndDateRange, startMessageId, endMessageId, ArcStateItems._includeArchivedCalls, ArcStateItems._archiveRecycleBinContents);
                        int currentCount = currentSetArray.Count();

                        // The compound assignment lowers countAllSmsMessageRecords and copies the
                        // new value into remainingCount. With a total of 5000 and a first chunk of
                        // 1800, both become 3200.
                        var remainingCount = countAllSmsMessageRecords -= currentSetArray.Length;

                        var logMessage = string.Format("SMS Message Files Found: {2}; MinID: {0}; MaxID: {1}; Remaining: {3};",
                                                       startMessageId, endMessageId, currentCount.ToString("0#,#"),
                                                       remainingCount > 0 ? remainingCount.ToString("0#,#") : "0");
                        Log.LogWrite(logMessage);

                        // Records gathered so far. In the example above this is 5000 - 3200 =
                        // 1800, and the next line gives (int)(1800 / 5000.0 * 100) = 36 percent,
                        // because the cast truncates.
                        var buildRecordsPopulated = totalCountOfMessageRecordsThatMatchCriteria - remainingCount;
                        double calc = Double.Parse(totalCountOfMessageRecordsThatMatchCriteria.ToString(CultureInfo.InvariantCulture));
                        int percentDone = (int)((buildRecordsPopulated / calc) * 100);

                        // TimeRemainingEstimate receives the total, the records done so far and
                        // this method's stopwatch, so the estimate covers the whole fetch, not
                        // just this chunk.
                        logMessage = string.Format(Resources.SRIPArchiveClientForm_PopulateSmsMessageArrayObjectIn2KChunks_Total_SMS_Message_Files_Found_This_Pass_Remaining_Percentage_Done_Time_Remaining,
                                                       currentCount.ToString("0#,#"), countAllSmsMessageRecords.ToString("#,#"), percentDone, totalCountOfMessageRecordsThatMatchCriteria.ToString("#,#"),
                                                       TimeRemainingEstimate(totalCountOfMessageRecordsThatMatchCriteria, buildRecordsPopulated, stopWatch));

                        // One builder instance is reused for every chunk's report, so it is
                        // cleared before the new text is written.
                        getMessageReport.Clear(); // clear record set log builder
                        getMessageReport.AppendFormat(logMessage); // build log message

                        // Pass the StringBuilder object to the main thread.
                        localBackgroundWorker.ReportProgress(0, getMessageReport);


                        // Empty chunks are common in sparse ID ranges. They still produce a
                        // progress report above, but nothing is added to the list.
                        if (currentCount > 0)
                        {
                            messagesArrayChunks.AddRange(currentSetArray);
                        }

                        // The next window starts one past the previous end. When the previous
                        // window ended at maxMessageId, the new start exceeds it and the loop
                        // ends.
                        startMessageId = endMessageId + 1;
                        endMessageId = startMessageId + ArcStateItems.MaxPipelineBufferSize;
                        if (endMessageId > maxMessageId)
                            endMessageId = maxMessageId;
                    }
                }

                // After cancellation the partial list is dropped. WsSqlMessages keeps its previous
                // contents, which is the empty array when called from the retry wrapper, so no XML
                // is written below.
                if (!ArcStateItems._cancellationPendingWebService)
                {
                    PackagePeriodDataIntoMessageArray(messagesArrayChunks);
                }

                // Serializes only when at least one record survived packaging, so an empty result
                // creates no messages XML file.
                if (WsSqlMessages.Any())
                {
                    CreateXmlFromIEnumerable(WsSqlMessages.ToList(), _messagesXmlFileName); // serialize Message objects
                }
            }
            finally
            {
                var elapsed = stopWatch.Elapsed;
                Log.LogWrite(string.Format("Exit {1}()... {0}", String.Format("{0:00}:{1:00}:{2:00}.{3:0000}",
                                                                              elapsed.Hours, elapsed.Minutes, elapsed.Seconds, elapsed.Milliseconds / 10), MethodInfo.GetCurrentMethod().Name));
                // Signals the caller's WaitOne. Because this sits in finally, the wrapper is
                // released even when a web call or the XML write throws.
                ArcStateItems.AutoEventRetrieveSqlResultSetInChunks.Set(); // set so task is done 
            }
        }

        /// <summary>
        /// Replaces WsSqlMessages with copies of the non-null records in the list, ordered by
        /// MessageID. If building the copies throws, the error is only logged and WsSqlMessages
        /// keeps its previous value.
        /// </summary>
        private void PackagePeriodDataIntoMessageArray(List<ArchiveWebRefClassic.Message> messagesArrayChunks)
        {
            Log.LogWrite(string.Format("Enter {0}()...", MethodInfo.GetCurrentMethod().Name));
            try
            {
                try
                {
                    Log.LogWrite("Step 4: Package Period Data in MessageArray Object.");
                    // Each element is copied into a new Message field by field, so any property of
                    // Message not listed here is left at its default in the result. OrderBy gives
                    // ascending IDs no matter which order the chunks arrived in.
                    WsSqlMessages = messagesArrayChunks.FindAll(i => i != null)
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
                catch (Exception ex)
                {
                    // Exceptions stop here and do not reach the fetch method, so its XML step
                    // still runs with whatever WsSqlMessages held before.
                    Log.LogWrite(ErrorMessageString(ex));
                }
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...", MethodInfo.GetCurrentMethod().Name));
            }
        }

        /// <summary>
        /// Retry wrapper for the attachment fetch. The fetch logs and rethrows its errors. Here
        /// each failure is caught and the loop runs again until attempts reaches
        /// _maxAttemptsToContactServer, and the error from the final attempt propagates to the
        /// caller.
        /// </summary>
        private void PopulateMessagesAttachmentsArrayObject(ref int attempts, ref bool done, ArchiveWebRefClassic.ArchiveWS classicArchiveWS, BackgroundWorker localBackgroundWorker)
        {
            var stopWatch = new Stopwatch();
            stopWatch.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodInfo.GetCurrentMethod().Name));
            try
            {
                while (!done && attempts < ArcStateItems._maxAttemptsToContactServer && !ArcStateItems._cancellationPendingWebService)
                {
                    Interlocked.Increment(ref attempts);
                    // Clears results from any earlier attempt, so a retry that finds no
                    // attachments leaves this array empty rather than stale.
                    WsSqlMessageAttachments = new ArchiveWebRefClassic.MessageAttachment[0];
                    // Each retry resets the event again, because the failed fetch's finally block
                    // has already set it.
                    ArcStateItems.AutoEventRetrieveSqlResultSetInChunks.Reset(); //WaitOne until end of work...
                    Log.LogWrite("1. *#*#*#*#*# PopulateRelatedMessagesArrayObject(): _autoEventRetrieveSqlResultSetInChunks.WaitOne - holding *#*#*#*#*#");
                    try
                    {
                        PopulateMessagesAttachmentsArrayObjectByMessageId(classicArchiveWS, localBackgroundWorker);
                    }
                    catch (Exception)
                    {
                        // The error is logged by the fetch; the loop tries again while attempts remain,
                        // and after the last one the error is passed on.
                        if (attempts >= ArcStateItems._maxAttemptsToContactServer)
                            throw;
                        // Returns to the while condition, which rechecks done, the attempt count
                        // and cancellation before trying again.
                        continue;
                    }
                    // The fetch has already set the event in its finally block before returning,
                    // so this wait is released by that signal.
                    ArcStateItems.AutoEventRetrieveSqlResultSetInChunks.WaitOne();
                    Log.LogWrite("2. *#*#*#*#*# PopulateRelatedMessagesArrayObject(): _autoEventRetrieveSqlResultSetInChunks.WaitOne - released *#*#*#*#*#");
                    done = true;
                }
            }
            finally
            {
                var elapsed = stopWatch.Elapsed;
                Log.LogWrite(string.Format("Exit {1}()... {0}", String.Format("{0:00}:{1:00}:{2:00}.{3:0000}",
                                                                              elapsed.Hours, elapsed.Minutes, elapsed.Seconds, elapsed.Milliseconds / 10), MethodInfo.GetCurrentMethod().Name));
            }
        }

        /// <summary>
        /// Makes one web call per message in WsSqlMessages to get its attachments. Each message
        /// that has attachments gets its own XML file named from _messageAttachmentsXmlFileName
        /// plus the message ID, and all attachments are also collected into WsSqlMessageAttachments
        /// and a combined XML file. Errors are logged and rethrown for the retry wrapper, and the
        /// finally block sets the shared event.
        /// </summary>
        private void PopulateMessagesAttachmentsArrayObjectByMessageId(ArchiveWebRefClassic.ArchiveWS classicArchiveWS, BackgroundWorker localBackgroundWorker)
        {
            var stopWatch = new Stopwatch();
            stopWatch.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodInfo.GetCurrentMethod().Name));
            try
            {
                var getMessageAttachmentReport = new StringBuilder();
                var attachmentsFound = false;

                // A null WsSqlMessages is treated as no messages. The loop then does not run, so
                // the percentage division below is never reached with a zero count.
                var arrMessages = WsSqlMessages == null ? new List<Message>().ToArray() : WsSqlMessages.ToArray();
                var countOfMessagesReturned = arrMessages.Count();
                var messagesRemaining = countOfMessagesReturned;

                var sqlMessageAttachment = new List<MessageAttachment>();
                // TakeWhile reads the cancellation flag lazily before each message, so a
                // cancellation stops the loop between web calls but never in the middle of one.
                foreach (Message item in arrMessages.Where(msg => msg != null)
                    .TakeWhile(msg => !ArcStateItems._cancellationPendingWebService))
                {
                    var messageAttachments = classicArchiveWS.GetAllSelectedMessageAttachmentsToBeArchived(ObjFileImageInfo.UserName,
                                                                                             ObjFileImageInfo.PassWord, ObjFileImageInfo.IsAdmin, item.MessageID).ToList();
                                         
                    if (messageAttachments.Count > 0)
                    {

                        // write file here to XML
                        CreateXmlFromIEnumerable(messageAttachments, string.Format("{0}{1}.xml", _messageAttachmentsXmlFileName, item.MessageID));
                        sqlMessageAttachment.AddRange(messageAttachments);
                    }

                    // messagesRemaining starts at the message count and drops by one per processed message. For
                    // example, with 10 messages the first pass gives 10 - 9 = 1 done, which is 10
                    // percent.
                    var buildRecordsPopulated = countOfMessagesReturned - Interlocked.Decrement(ref messagesRemaining);
                    // The total is read back as a double so the division above gives a fraction
                    // rather than integer division, which would round every partial pass down to
                    // zero.
                    var calc = Double.Parse(countOfMessagesReturned.ToString(CultureInfo.InvariantCulture));
                    int percentDone = (int)((buildRecordsPopulated / calc) * 100);

                    // The placeholders are out of order on purpose: {5} is the message ID and {3}
                    // is the time estimate. The ternaries print "0" because "#,#" renders zero as
                    // an empty string.
                    var logMessage = string.Format("Message Attachments (2 of 4) - Count: {0} - Remaining: {1} Percentage Done: {2}% - ID: {5} - Attachments: {4} Time Remaining: {3};",
                                                   countOfMessagesReturned.ToString("#,#"),
                                                   messagesRemaining > 0 ? messagesRemaining.ToString("#,#") + " -" : "0 -", percentDone, TimeRemainingEstimate(countOfMessagesReturned, buildRecordsPopulated, stopWatch),
                                                   messageAttachments.Count > 0 ? messageAttachments.Count.ToString("#,#") + " -" : "0 -", item.MessageID);
                    Log.LogWrite(logMessage);

                    logMessage = string.Format(Resources.SRIPArchiveClientForm_PopulateMessagesAttachmentsArrayObjectByMessageId_Message_Attachments_2_of_4_Count_Remaining_Percentage_Done_ID_Attachments_Time_Remaining,
                        countOfMessagesReturned.ToString("#,#"), messagesRemaining > 0 ? messagesRemaining.ToString("#,#") + " -" : "0 -", percentDone, TimeRemainingEstimate(countOfMessagesReturned, buildRecordsPopulated, stopWatch),
                        messageAttachments.Count > 0 ? messageAttachments.Count.ToString("#,#") + " -" : "0 -", item.MessageID);

                    getMessageAttachmentReport.Clear(); // clear record set log builder
                    getMessageAttachmentReport.AppendFormat(logMessage); // build log message

                    // Pass the StringBuilder object to the main thread.
                    localBackgroundWorker.ReportProgress(0, getMessageAttachmentReport);
                }

                
                // attachmentsFound stays false when no attachments were found. In that case the log line
                // below shows 0 records without touching WsSqlMessages.
                if (sqlMessageAttachment.Count > 0)
                {
                    // The collected attachments replace the array only when at least one was
                    // found. Otherwise it keeps the empty array set by the retry wrapper.
                    WsSqlMessageAttachments = sqlMessageAttachment.ToArray();
                    attachmentsFound = true;
                }

                Log.LogWrite(string.Format("Period: {0} - {1} - Records: {2}", ObjFileImageInfo.StartDateRange.ToString("u", CultureInfo.InvariantCulture),
                    ObjFileImageInfo.EndDateRange.ToString("u", CultureInfo.InvariantCulture), attachmentsFound ? WsSqlMessageAttachments.Count() : 0));


                // The combined file is written only when the array holds attachments. The
                // per-message files above are written whether or not this runs.
                if (WsSqlMessageAttachments != null && WsSqlMessageAttachments.Any())
                {
                    CreateXmlFromIEnumerable(WsSqlMessageAttachments.ToList(), string.Concat(_messageAttachmentsXmlFileName, ".xml"));
                }
            }
            catch(Exception ex)
            {
                Log.LogWrite(ErrorMessageString(ex));
                // Rethrows so the retry wrapper can count the failure and try again, after this
                // method's finally block has set the event.
                throw;
            }
            finally
            {
                var elapsed = stopWatch.Elapsed;
                Log.LogWrite(string.Format("Exit {1}()... {0}", String.Format("{0:00}:{1:00}:{2:00}.{3:0000}",
                                                                              elapsed.Hours, elapsed.Minutes, elapsed.Seconds, elapsed.Milliseconds / 10), MethodInfo.GetCurrentMethod().Name));
                ArcStateItems.AutoEventRetrieveSqlResultSetInChunks.Set(); // set so task is done 
            }
        }

        /// <summary>
        /// Retry wrapper for the related-message fetch, with the same attempt, cancellation and
        /// event pattern as the attachment wrapper. It clears WsSqlRelatedMessages before each
        /// attempt and rethrows only once the attempts are used up.
        /// </summary>
        private void PopulateRelatedMessagesArrayObject(ref int attempts, ref bool done, ArchiveWebRefClassic.ArchiveWS classicArchiveWS, BackgroundWorker localBackgroundWorker)
        {
            var stopWatch = new Stopwatch();
            stopWatch.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodInfo.GetCurrentMethod().Name));
            try
            {
                while (!done && attempts < ArcStateItems._maxAttemptsToContactServer && !ArcStateItems._cancellationPendingWebService)
                {
                    Interlocked.Increment(ref attempts);
                    WsSqlRelatedMessages = new ArchiveWebRefClassic.Message[0];
                    ArcStateItems.AutoEventRetrieveSqlResultSetInChunks.Reset(); //WaitOne until end of work...
                    Log.LogWrite("1. *#*#*#*#*# PopulateRelatedMessagesArrayObject(): _autoEventRetrieveSqlResultSetInChunks.WaitOne - holding *#*#*#*#*#");
                    try
                    {
                        // This is the only call in the loop that can fail. When it throws, the
                        // catch below decides whether to retry or rethrow, and the wait and done
                        // flag are skipped.
                        PopulateRelatedMessagesArrayObjectByMessageId(classicArchiveWS, localBackgroundWorker);
                    }
                    catch (Exception)
                    {
                        // The error is logged by the fetch; the loop tries again while attempts remain,
                        // and after the last one the error is passed on.
                        if (attempts >= ArcStateItems._maxAttemptsToContactServer)
                            throw;
                        continue;
                    }
                    // This wait is released once the event is set. If it is never set, the thread
                    // blocks here with no timeout.
                    ArcStateItems.AutoEventRetrieveSqlResultSetInChunks.WaitOne();
                    Log.LogWrite("2. *#*#*#*#*# PopulateRelatedMessagesArrayObject(): _autoEventRetrieveSqlResultSetInChunks.WaitOne - released *#*#*#*#*#");
                    done = true;
                }
            }
            finally
            {
                var elapsed = stopWatch.Elapsed;
                Log.LogWrite(string.Format("Exit {1}()... {0}", String.Format("{0:00}:{1:00}:{2:00}.{3:0000}",
                                                                              elapsed.Hours, elapsed.Minutes, elapsed.Seconds, elapsed.Milliseconds/10), MethodInfo.GetCurrentMethod().Name));
            }
        }
    }
}
