/*
 * Fetches per-message details from the classic archive web service for the messages held in
 * WsSqlMessages, writes them to XML files and reports progress. Each ByMessageId method snapshots
 * the message array and calls one web-service query per message. It writes one XML file per
 * message that returned records, then gathers every record into a form field and writes one
 * combined XML file. It signals ArcStateItems.AutoEventRetrieveSqlResultSetInChunks in its finally
 * block, and the wrapper methods Reset that event, run the worker, WaitOne on it and retry the
 * pass until done or out of attempts. Helpers at the end format byte counts and look up a screen
 * recording by call ID.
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
using Message = PelroNo.ArchiveWebRefClassic.Message;

namespace PelroNo
{
    public partial class SRIPArchiveClientForm : Form
    {
        //.............................................

        private void PopulateRelatedMessagesArrayObjectByMessageId(ArchiveWS classicArchiveWS, BackgroundWorker localBackgroundWorker)
        {
            // Collects related messages for every message in WsSqlMessages into
            // WsSqlRelatedMessages. It runs synchronously on the calling thread and signals the
            // shared event when it ends, whether it succeeds, fails or is cancelled.
            var stopWatch = new Stopwatch();
            stopWatch.Start();
            Log.LogWrite(String.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

            try
            {
                var stringBuilder = new StringBuilder();

                var hasSupplementalRecs = false;

                // Works on a snapshot of WsSqlMessages. When the field is null the array is empty,
                // the loop never runs, and the percentage never divides by zero.
                var localWsSqlMessages = WsSqlMessages == null ? new List<Message>().ToArray() : WsSqlMessages.ToArray();

                var totalMessages = localWsSqlMessages.Count();

                var totalRemaining = totalMessages;

                var lst = new List<Message>();

                // Null entries are skipped but still counted in totalMessages, so when nulls are
                // present the last report stays below 100%. The cancellation flag is checked
                // before each message, and once it is set the loop stops, but the records gathered
                // so far are still stored and written below.
                foreach (var msg in localWsSqlMessages.ToList().Where(msg => msg != null).TakeWhile(msg => !ArcStateItems._cancellationPendingWebService))
                {
                    // The credentials and admin flag from ObjFileImageInfo go with every call. If
                    // the service returns null, ToList throws ArgumentNullException, which the
                    // outer catch logs and rethrows.
                    var listOfRelatedMessages = classicArchiveWS.GetRelatedMessages(ObjFileImageInfo.UserName, ObjFileImageInfo.PassWord, ObjFileImageInfo.IsAdmin, msg.MessageID).ToList();

                    if (listOfRelatedMessages.Count > 0)
                    {
                        // A per-message file is written only when the message has records, and its
                        // name is the prefix followed by the ID, so ID 42 gives the prefix plus
                        // "42.xml".
                        CreateXmlFromIEnumerable(listOfRelatedMessages, String.Format(@"{0}{1}.xml", _relatedMessagesXmlFileName, msg.MessageID));
                        lst.AddRange(listOfRelatedMessages);
                    }

                    // Interlocked.Decrement returns the new count, so processedCount is the
                    // number already processed: with 10 messages, after the first one
                    // totalRemaining is 9 and processedCount is 10 - 9 = 1. TimeRemainingEstimate and
                    // the percentage both take this processed count.
                    var processedCount = totalMessages - Interlocked.Decrement(ref totalRemaining);

                    // The count is turned into a double so the division is not an integer
                    // division, and the cast to int truncates: with 3 messages, after the first
                    // one 1 / 3.0 * 100 = 33.33 gives 33.
                    var percentDone = (int) (processedCount/double.Parse(totalMessages.ToString(CultureInfo.InvariantCulture))*100);

                    // The "#,#" format prints nothing for zero, which is why the zero cases write
                    // "0 -" explicitly. The placeholders are out of order, so {5} is the message
                    // ID and {3} is the time estimate.
                    var logMessage1 = String.Format("Related Messages (1 of 4) - Count: {0} - Remaining: {1} Percentage Done: {2}% - ID: {5} - Related Msgs: {4} Time Remaining: {3};",
                                                   totalMessages.ToString(@"#,#"), totalRemaining > 0 ? totalRemaining.ToString(@"#,#") + @" -" : @"0 -", percentDone,
                                                   TimeRemainingEstimate(totalMessages, processedCount, stopWatch),
                                                   listOfRelatedMessages.Count > 0 ? listOfRelatedMessages.Count.ToString(@"#,#") + @" -" : @"0 -", msg.MessageID);

                    Log.LogWrite(logMessage1);

                    // Builds the same text from a resource string for the UI.
                    // TimeRemainingEstimate is called again while the stopwatch runs, so this
                    // figure can differ slightly from the logged one.
                    var formattedText = String.Format(Properties.Resources.SRIPArchiveClientForm_PopulateRelatedMessagesArrayObjectByMessageId_Related_Messages_1_of_4_Count_Remaining_Percentage_Done_ID_Related_Msgs_Time_Remaining,
                        totalMessages.ToString(@"#,#"), totalRemaining > 0 ? totalRemaining.ToString(@"#,#") + @" -" : @"0 -", percentDone,
                        TimeRemainingEstimate(totalMessages, processedCount, stopWatch),
                        listOfRelatedMessages.Count > 0 ? listOfRelatedMessages.Count.ToString(@"#,#") + @" -" : @"0 -", msg.MessageID);
                    // One StringBuilder instance is cleared, refilled and passed on every report.
                    // ReportProgress always gets 0 as its percentage, and the real percentage
                    // travels inside the text.
                    stringBuilder.Clear();
                    stringBuilder.AppendFormat(formattedText);
                    localBackgroundWorker.ReportProgress(0, stringBuilder);
                }

                // The field is replaced only when at least one record was gathered. Otherwise it
                // keeps whatever it held before, and the Any check below sees that earlier value.
                if (lst.Count > 0)
                {
                    WsSqlRelatedMessages = lst.ToArray();
                    hasSupplementalRecs = true;
                }

                // The "u" pattern with the invariant culture gives the universal sortable form
                // ending in "Z", so the log reads the same on any machine.
                Log.LogWrite(String.Format(@"Period: {0} - {1} - Records: {2}", ObjFileImageInfo.StartDateRange.ToString(@"u", CultureInfo.InvariantCulture),
                                           ObjFileImageInfo.EndDateRange.ToString(@"u", CultureInfo.InvariantCulture),
                                           hasSupplementalRecs ? WsSqlRelatedMessages.Count() : 0));

                // The combined file uses the bare prefix with no message ID, so it never clashes
                // with the per-message files.
                if (WsSqlRelatedMessages != null && WsSqlRelatedMessages.Any())
                {
                    //Generate XML file using the IEnumerable to build the XML DOM...
                    CreateXmlFromIEnumerable(WsSqlRelatedMessages.ToList(), _relatedMessagesXmlFileName + ".xml");
                }
            }
            catch (Exception ex)
            {
                // The bare throw keeps the original stack trace after logging.
                Log.LogWrite(ErrorMessageString(ex));
                throw;
            }
            finally
            {
                // Milliseconds / 10 gives hundredths, padded to four digits: 1 minute 5.678
                // seconds logs as "00:01:05.0067". ts.Hours leaves out whole days.
                var ts = stopWatch.Elapsed;
                var elapsedTime = String.Format("{0:00}:{1:00}:{2:00}.{3:0000}", ts.Hours,
                    ts.Minutes, ts.Seconds, ts.Milliseconds / 10);

                Log.LogWrite(String.Format("Exit {1}()... {0}", elapsedTime, MethodBase.GetCurrentMethod().Name));

                // Setting the event in finally releases any thread in WaitOne even after an
                // exception or a cancelled loop.
                ArcStateItems.AutoEventRetrieveSqlResultSetInChunks.Set();
            }
        }

        //.............................................

        /// <summary>
        /// Populates the message content sup array object.
        /// </summary>
        /// <param name="attempts">The attempts.</param>
        /// <param name="done">if set to <c>true</c> [done].</param>
        /// <param name="classicArchiveWS">The classic archive web service.</param>
        /// <param name="localBackgroundWorker">The local background worker.</param>
        private void PopulateMessageContentSupArrayObject(ref int attempts, ref bool done, ArchiveWS classicArchiveWS, BackgroundWorker localBackgroundWorker)
        {
            //The PopulateMessagesResultSetByPeriod() function must complete execution first and be signaled to execute this method's process.
            var stopWatch = new Stopwatch();
            // attempts and done are passed by ref, so the count and completion state are shared
            // with the caller. A caller that passes done as true, or attempts already at the
            // maximum, gets no pass at all.
            stopWatch.Start();
            Log.LogWrite(String.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

            try
            {
                // The loop normally runs only once, because done becomes true after a single pass.
                // The attempts count and the cancellation flag are checked before each pass
                // starts. Errors inside the worker are logged there and rethrown, so the pass runs again;
                // after the last attempt they are passed on.
                while (!done && attempts < ArcStateItems._maxAttemptsToContactServer && !ArcStateItems._cancellationPendingWebService)
                {
                    // attempts goes up before the pass, so the check at the catch sees the count
                    // including the pass that just failed.
                    Interlocked.Increment(ref attempts);

                    // Clearing the field first means that a failed pass, or a pass that finds
                    // nothing, leaves an empty array rather than data from an earlier run.
                    WsSqlMessageContentSup = new MessageContentSupWS[0];

                    // Reset must come before the worker call, because the worker's finally block
                    // Sets the event. The worker runs on this thread, so the event is already set
                    // when WaitOne is reached.
                    ArcStateItems.AutoEventRetrieveSqlResultSetInChunks.Reset();

                    Log.LogWrite(@"1. *#*#*#*#*# PopulateRelatedMessagesArrayObject(): _autoEventRetrieveSqlResultSetInChunks.WaitOne - holding *#*#*#*#*#");

                    try
                    {
                        PopulateMessageContentSupArrayObjectByMessageId(classicArchiveWS, localBackgroundWorker);
                    }
                    catch (Exception)
                    {
                        // After the last attempt the error is passed on.
                        if (attempts >= ArcStateItems._maxAttemptsToContactServer)
                            throw;
                        // On a retry the WaitOne and done = true are skipped. The event was
                        // already set by the worker's finally block and is Reset again at the top
                        // of the next pass.
                        continue;
                    }

                    // This WaitOne returns at once unless some other thread Resets the event
                    // between the worker's Set and this call.
                    ArcStateItems.AutoEventRetrieveSqlResultSetInChunks.WaitOne();

                    Log.LogWrite(@"2. *#*#*#*#*# PopulateRelatedMessagesArrayObject(): _autoEventRetrieveSqlResultSetInChunks.WaitOne - released *#*#*#*#*#");

                    // If the loop ends because of cancellation or because attempts ran out, done
                    // stays false and the caller can see that.
                    done = true;
                }
            }
            finally
            {
                var ts = stopWatch.Elapsed;
                var elapsedTime = String.Format("{0:00}:{1:00}:{2:00}.{3:0000}", ts.Hours,
                    ts.Minutes, ts.Seconds, ts.Milliseconds / 10);

                // There is no catch here, so a rethrown worker error leaves the method after this
                // exit log.
                Log.LogWrite(String.Format("Exit {1}()... {0}", elapsedTime, MethodBase.GetCurrentMethod().Name));
            }
        }

        private void PopulateMessageContentSupArrayObjectByMessageId(ArchiveWS classicArchiveWS, BackgroundWorker localBackgroundWorker)
        {
            // Works the same way as the related-messages worker. It calls
            // GetAllSelectedSupplementalMessageContentToBeArchived for each message and stores the
            // results in WsSqlMessageContentSup, and its reports are marked "3 of 4".
            var stopWatch = new Stopwatch();
            stopWatch.Start();
            Log.LogWrite(String.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

            try
            {
                var stringBuilder = new StringBuilder();

                var hasSupplementalRecs = false;

                // A null WsSqlMessages gives an empty snapshot. The loop is then skipped, and the
                // field keeps the empty array set by the wrapper.
                var localWsSqlMessages = WsSqlMessages == null ? new List<Message>().ToArray() : WsSqlMessages.ToArray();
                var totalMessages = localWsSqlMessages.Count();

                var totalRemaining = totalMessages;

                var lst = new List<MessageContentSupWS>();

                // Cancellation is tested before each message. Null messages are skipped but still
                // counted in the total.
                foreach (var msg in localWsSqlMessages.ToList().Where(msg => msg != null).TakeWhile(msg => !ArcStateItems._cancellationPendingWebService))
                {
                    var listOfMessageContentSupWss = classicArchiveWS.GetAllSelectedSupplementalMessageContentToBeArchived(ObjFileImageInfo.UserName, ObjFileImageInfo.PassWord, ObjFileImageInfo.IsAdmin, msg.MessageID).ToList();

                    if (listOfMessageContentSupWss.Count > 0)
                    {
                        // Writes the per-message supplemental file, named from the prefix and the
                        // message ID, only when the service returned records.
                        CreateXmlFromIEnumerable(listOfMessageContentSupWss, String.Format(@"{0}{1}.xml", _messageContentSupXmlFileName, msg.MessageID));
                        lst.AddRange(listOfMessageContentSupWss);
                    }

                    // Decrement returns the new remaining count. With 4 messages, after the second
                    // one the value is 4 - 2 = 2.
                    var processedCount = totalMessages - Interlocked.Decrement(ref totalRemaining);

                    // With 4 messages and 2 processed, the result is 2 / 4.0 * 100 = 50.
                    var percentDone = (int) (processedCount / double.Parse(totalMessages.ToString(CultureInfo.InvariantCulture)) * 100);

                    // For zero, "#,#" yields an empty string, hence the explicit "0 -" text for
                    // the remaining and record counts.
                    var logMessage1 = String.Format("Message Content Sup (3 of 4) - Count: {0} - Remaining: {1} Percentage Done: {2}% - ID: {5} - Supplemental Recs: {4} Time Remaining: {3};",
                                                    totalMessages.ToString(@"#,#"), totalRemaining > 0 ? totalRemaining.ToString(@"#,#") + @" -" : @"0 -", percentDone,
                                                    TimeRemainingEstimate(totalMessages, processedCount, stopWatch),
                                                    listOfMessageContentSupWss.Count > 0 ? listOfMessageContentSupWss.Count.ToString(@"#,#") + @" -" : @"0 -", msg.MessageID);

                    Log.LogWrite(logMessage1);

                    // Builds the same progress text from the resource string for the UI.
                    var formattedText = String.Format(Properties.Resources.SRIPArchiveClientForm_PopulateMessageContentSupArrayObjectByMessageId_Message_Content_Sup_3_of_4_Count_Remaining_Percentage_Done_ID_Supplemental_Recs_Time_Remaining,
                        totalMessages.ToString(@"#,#"), totalRemaining > 0 ? totalRemaining.ToString(@"#,#") + @" -" : @"0 -", percentDone,
                        TimeRemainingEstimate(totalMessages, processedCount, stopWatch),
                        listOfMessageContentSupWss.Count > 0 ? listOfMessageContentSupWss.Count.ToString(@"#,#") + @" -" : @"0 -", msg.MessageID);
                    // One StringBuilder is reused and handed to ReportProgress after each message.
                    stringBuilder.Clear();
                    stringBuilder.AppendFormat(formattedText);
                    localBackgroundWorker.ReportProgress(0, stringBuilder);
                }

                // Called from the wrapper, the field was reset to an empty array first, so an
                // empty result leaves it empty and the combined file below is skipped.
                if (lst.Count > 0)
                {
                    WsSqlMessageContentSup = lst.ToArray();
                    hasSupplementalRecs = true;
                }

                Log.LogWrite(String.Format(@"Period: {0} - {1} - Records: {2}", ObjFileImageInfo.StartDateRange.ToString(@"u", CultureInfo.InvariantCulture),
                                           ObjFileImageInfo.EndDateRange.ToString(@"u", CultureInfo.InvariantCulture),
                                           hasSupplementalRecs ? WsSqlMessageContentSup.Count() : 0));

                // The combined supplemental file has no ID in its name.
                if (WsSqlMessageContentSup != null && WsSqlMessageContentSup.Any())
                {
                    //Generate XML file using the IEnumerable to build the XML DOM...
                    CreateXmlFromIEnumerable(WsSqlMessageContentSup.ToList(), _messageContentSupXmlFileName + ".xml");
                }
            }
            catch (Exception ex)
            {
                // Logged here, then rethrown so the wrapper can count the failure and retry.
                Log.LogWrite(ErrorMessageString(ex));
                throw;
            }
            finally
            {
                var ts = stopWatch.Elapsed;
                var elapsedTime = String.Format("{0:00}:{1:00}:{2:00}.{3:0000}", ts.Hours,
                    ts.Minutes, ts.Seconds, ts.Milliseconds / 10);

                Log.LogWrite(String.Format("Exit {1}()... {0}", elapsedTime, MethodBase.GetCurrentMethod().Name));

                // The wrapper's WaitOne depends on this Set, so it sits in finally and runs on
                // every exit path.
                ArcStateItems.AutoEventRetrieveSqlResultSetInChunks.Set();
            }
        }

        //.............................................

        /// <summary>
        /// Populates the message categories link array object.
        /// </summary>
        /// <param name="attempts">The attempts.</param>
        /// <param name="done">if set to <c>true</c> [done].</param>
        /// <param name="classicArchiveWS">The classic archive web service.</param>
        /// <param name="localBackgroundWorker">The local background worker.</param>
        private void PopulateMessageCategoriesLinkArrayObject(ref int attempts, ref bool done, ArchiveWS classicArchiveWS, BackgroundWorker localBackgroundWorker)
        {
            //The PopulateMessagesResultSetByPeriod() function must complete execution first and be signaled to execute this method's process.
            var stopWatch = new Stopwatch();
            // Wraps the category-link worker in the same retry loop as the supplemental-content
            // wrapper, using the attempts and done values the caller passes by ref.
            stopWatch.Start();
            Log.LogWrite(String.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

            try
            {
                // A pass starts only while the work is not done, attempts are below
                // ArcStateItems._maxAttemptsToContactServer, and no cancellation is pending.
                while (!done && attempts < ArcStateItems._maxAttemptsToContactServer && !ArcStateItems._cancellationPendingWebService)
                {
                    Interlocked.Increment(ref attempts);

                    // Starts each pass from an empty array, so stale category links never survive
                    // a failed or empty pass.
                    WsSqlMessageCategoriesLinks = new MessageCategoriesLink[0];

                    // Reset before the synchronous worker call, whose finally block Sets the event
                    // again.
                    ArcStateItems.AutoEventRetrieveSqlResultSetInChunks.Reset();

                    Log.LogWrite(@"1. *#*#*#*#*# PopulateRelatedMessagesArrayObject(): _autoEventRetrieveSqlResultSetInChunks.WaitOne - holding *#*#*#*#*#");

                    try
                    {
                        // Errors inside the worker are logged there and rethrown to the catch
                        // below.
                        PopulateMessageCategoriesLinkArrayObjectByMessageId(classicArchiveWS, localBackgroundWorker);
                    }
                    catch (Exception)
                    {
                        // After the last attempt the error is passed on.
                        if (attempts >= ArcStateItems._maxAttemptsToContactServer)
                            throw;
                        // Retries with the next pass. The final failure was already rethrown
                        // above.
                        continue;
                    }

                    // Returns at once in the usual case, because the worker has already Set the
                    // event.
                    ArcStateItems.AutoEventRetrieveSqlResultSetInChunks.WaitOne();

                    Log.LogWrite(@"2. *#*#*#*#*# PopulateRelatedMessagesArrayObject(): _autoEventRetrieveSqlResultSetInChunks.WaitOne - released *#*#*#*#*#");

                    // Ends the loop after one successful pass.
                    done = true;
                }
            }
            finally
            {
                var ts = stopWatch.Elapsed;
                var elapsedTime = String.Format("{0:00}:{1:00}:{2:00}.{3:0000}", ts.Hours,
                    ts.Minutes, ts.Seconds, ts.Milliseconds / 10);

                Log.LogWrite(String.Format("Exit {1}()... {0}", elapsedTime, MethodBase.GetCurrentMethod().Name));
            }
        }

        private void PopulateMessageCategoriesLinkArrayObjectByMessageId(ArchiveWS classicArchiveWS, BackgroundWorker localBackgroundWorker)
        {
            // Fetches category-link records per message through
            // GetAllSelectedMessageCategoryLinkRecsToBeArchived and stores them in
            // WsSqlMessageCategoriesLinks. Its reports are marked "4 of 4".
            var stopWatch = new Stopwatch();
            stopWatch.Start();
            Log.LogWrite(String.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

            try
            {
                var stringBuilder = new StringBuilder();

                var hasSupplementalRecs = false;

                // A null WsSqlMessages leaves nothing to process.
                var localWsSqlMessages = WsSqlMessages == null ? new List<Message>().ToArray() : WsSqlMessages.ToArray();
                var totalMessages = localWsSqlMessages.Count();

                var totalRemaining = totalMessages;

                var lst = new List<MessageCategoriesLink>();

                // The loop stops before the next message once cancellation is requested. Links
                // already gathered are still stored and written.
                foreach (var msg in localWsSqlMessages.ToList().Where(msg => msg != null).TakeWhile(msg => !ArcStateItems._cancellationPendingWebService))
                {
                    // A null service result makes ToList throw, which ends the whole pass through
                    // the catch below.
                    var listOfMessageCategoriesLinks = classicArchiveWS.GetAllSelectedMessageCategoryLinkRecsToBeArchived(ObjFileImageInfo.UserName, ObjFileImageInfo.PassWord, ObjFileImageInfo.IsAdmin, msg.MessageID).ToList();

                    if (listOfMessageCategoriesLinks.Count > 0)
                    {
                        // One file per message that has links, named from the prefix and the
                        // message ID.
                        CreateXmlFromIEnumerable(listOfMessageCategoriesLinks, String.Format(@"{0}{1}.xml", _messageCategoriesLinkXmlFileName, msg.MessageID));
                        lst.AddRange(listOfMessageCategoriesLinks);
                    }

                    // With 5 messages, after the third one the value is 5 - 2 = 3.
                    var processedCount = totalMessages - Interlocked.Decrement(ref totalRemaining);

                    // 3 / 5.0 * 100 = 60, and truncation keeps whole percents only.
                    var percentDone = (int) (processedCount / double.Parse(totalMessages.ToString(CultureInfo.InvariantCulture)) * 100);

                    // The {4} and {5} slots hold the link count and the message ID, in the reverse
                    // of their labels' order.
                    var logMessage1 = String.Format("Message Categories (4 of 4) - Count: {0} - Remaining: {1} Percentage Done: {2}% - ID: {5} - Msg Categories: {4} Time Remaining: {3};",
                                                    totalMessages.ToString(@"#,#"), totalRemaining > 0 ? totalRemaining.ToString(@"#,#") + @" -" : @"0 -", percentDone,
                                                    TimeRemainingEstimate(totalMessages, processedCount, stopWatch),
                                                    listOfMessageCategoriesLinks.Count > 0 ? listOfMessageCategoriesLinks.Count.ToString(@"#,#") + @" -" : @"0 -", msg.MessageID);

                    Log.LogWrite(logMessage1);

                    // The UI copy of the progress text, built from a resource string.
                    var formattedText = String.Format(Properties.Resources.SRIPArchiveClientForm_PopulateMessageCategoriesLinkArrayObjectByMessageId_Message_Categories_4_of_4_Count_Remaining_Percentage_Done_ID_Msg_Categories_Time_Remaining,
                        totalMessages.ToString(@"#,#"), totalRemaining > 0 ? totalRemaining.ToString(@"#,#") + @" -" : @"0 -", percentDone,
                        TimeRemainingEstimate(totalMessages, processedCount, stopWatch),
                        listOfMessageCategoriesLinks.Count > 0 ? listOfMessageCategoriesLinks.Count.ToString(@"#,#") + @" -" : @"0 -", msg.MessageID);
                    // The same StringBuilder instance is passed on every report.
                    stringBuilder.Clear();
                    stringBuilder.AppendFormat(formattedText);
                    localBackgroundWorker.ReportProgress(0, stringBuilder);
                }

                // Only a non-empty result replaces the empty array set by the wrapper.
                if (lst.Count > 0)
                {
                    WsSqlMessageCategoriesLinks = lst.ToArray();
                    hasSupplementalRecs = true;
                }

                Log.LogWrite(String.Format(@"Period: {0} - {1} - Records: {2}", ObjFileImageInfo.StartDateRange.ToString(@"u", CultureInfo.InvariantCulture),
                                           ObjFileImageInfo.EndDateRange.ToString(@"u", CultureInfo.InvariantCulture),
                                           hasSupplementalRecs ? WsSqlMessageCategoriesLinks.Count() : 0));

                // Writes all links together under the prefix with no ID.
                if (WsSqlMessageCategoriesLinks != null && WsSqlMessageCategoriesLinks.Any())
                {
                    //Generate XML file using the IEnumerable to build the XML DOM...
                    CreateXmlFromIEnumerable(WsSqlMessageCategoriesLinks.ToList(), _messageCategoriesLinkXmlFileName + ".xml");
                }
            }
            catch (Exception ex)
            {
                // The bare throw keeps the stack trace for the wrapper's retry logic.
                Log.LogWrite(ErrorMessageString(ex));
                throw;
            }
            finally
            {
                var ts = stopWatch.Elapsed;
                var elapsedTime = String.Format("{0:00}:{1:00}:{2:00}.{3:0000}", ts.Hours,
                    ts.Minutes, ts.Seconds, ts.Milliseconds / 10);

                Log.LogWrite(String.Format("Exit {1}()... {0}", elapsedTime, MethodBase.GetCurrentMethod().Name));

                // Releases the wrapper's WaitOne on every exit path.
                ArcStateItems.AutoEventRetrieveSqlResultSetInChunks.Set();
            }
        }

        #region ConvertBytesToString Methods

        /// <summary>
        /// Converts the bytes to string.
        /// </summary>
        /// <param name="bytes">The bytes.</param>
        /// <returns></returns>
        private static string ConvertBytesToString(long bytes)
        {
            // The tests are strictly greater-than, so exactly 1073741824 bytes falls through to
            // megabytes and prints "1024MB", and exactly 1048576 prints "1024KB". Zero and
            // negative values go to kilobytes.
            if (bytes > 1073741824) //GB
                return ConvertBytesToGigabytes(bytes);
            //MB
            if (bytes > 1048576)
                return ConvertBytesToMegabytes(bytes);
            //KB - Default
            return ConvertBytesToKilobytes(bytes);
        }

        /// <summary>
        /// Uses float division with the invariant culture, so 1536 bytes gives "1.5KB" with a dot
        /// separator. A float keeps only about seven significant digits.
        /// </summary>
        private static string ConvertBytesToKilobytes(long bytes)
        {
            return (bytes/1024f).ToString(CultureInfo.InvariantCulture) + @"KB";
        }

        /// <summary>
        /// 3145728 bytes gives 3145728 / 1024 / 1024 = "3MB".
        /// </summary>
        private static string ConvertBytesToMegabytes(long bytes)
        {
            return (bytes/1024f/1024f).ToString(CultureInfo.InvariantCulture) + @"MB";
        }

        private static string ConvertBytesToGigabytes(long bytes)
        {
            // 1610612736 bytes gives "1.5GB".
            return (bytes/1024f/1024f/1024f).ToString(CultureInfo.InvariantCulture) + @"GB";
        }

        #endregion

        private static ScreenRecordingForArchival GetScreenRecordingByCallId(List<ScreenRecordingForArchival> listOfScreenRecordings, long callID)
        {
            // Looks up the first recording whose CallId equals callID, and never returns null: a
            // miss, a null list or an exception all give a default object.
            var stopWatch = new Stopwatch();
            stopWatch.Start();
            Log.LogWrite(String.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

            var srfa = default(ScreenRecordingForArchival);

            try
            {
                // A null list is logged and not treated as an error, and the default object is
                // returned.
                if (listOfScreenRecordings != null)
                {
                    Log.LogWrite(@"Perform lookup for SRFA object that matches the callID: " + callID);

                    // Find returns the first match or null. A null element in the list makes the
                    // lambda throw NullReferenceException, which the catch below logs.
                    srfa = listOfScreenRecordings.Find(i => i.CallId.Equals(callID));

                    if (srfa == null)
                    {
                        Log.LogWrite(@"No SRFA object found that matches the callID: " + callID);
                    }
                    else
                    {
                        Log.LogWrite(@"Found SRFA object that matches the callID: " + callID + @" Recording: " + srfa.RecordingFileLocation);
                    }
                }
                else
                {
                    Log.LogWrite(@"listOfScreenRecordings is null...");
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, not rethrown, and srfa stays null, so the
                // default object is returned.
                var message = ErrorMessageString(ex);
                Log.LogWrite(message);
            }
            finally
            {
                var ts = stopWatch.Elapsed;
                var elapsedTime = String.Format("{0:00}:{1:00}:{2:00}.{3:0000}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds / 10);

                Log.LogWrite(String.Format("Exit {1}()... {0}", elapsedTime, MethodBase.GetCurrentMethod().Name));
            }

            // Callers always get an object. They can recognise a miss by RecordingId being -1 and
            // RecordingFileLocation being empty.
            return srfa ?? CreateDefaultScreenRecordingObject();
        }

        private static ScreenRecordingForArchival CreateDefaultScreenRecordingObject()
        {
            // Each call builds a new instance, so a caller that changes the returned default does
            // not affect any other caller. The -1 values and Guid.Empty's string mark the object
            // as holding no recording.
            var _screenRecordingsForArchivalDefaults = new ScreenRecordingForArchival
            {
                RecordingFileLocation = string.Empty,
                RecordingId = -1,
                RecordingGuid = Guid.Empty.ToString(),
                AudioPosition = -1,
                StartPos = -1,
                EndPos = -1
            };

            return _screenRecordingsForArchivalDefaults;
        }
    }
}
