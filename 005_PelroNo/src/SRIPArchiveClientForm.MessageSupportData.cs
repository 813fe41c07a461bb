using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PelroNo.ArchiveWebRefClassic;
using System.ComponentModel;
using System.Threading;
using Message = PelroNo.ArchiveWebRefClassic.Message;

namespace PelroNo
{
    public partial class SRIPArchiveClientForm : Form
    {
        //public properties
        #region public
        public Message[] WsSqlRelatedMessages { get; set; }
        public MessageAttachment[] WsSqlMessageAttachments { get; set; }
        public MessageContentSupWS[] WsSqlMessageContentSup { get; set; }
        public MessageCategoriesLink[] WsSqlMessageCategoriesLinks { get; set; }
        #endregion

        #region ExtendedMessageData

        /// <summary>
        /// Returns a boolean of whether the related messages could be requested by webservice.
        /// </summary>
        /// <param name="classicArchiveWS">Classic Archive Web_Service_Object</param>
        /// <param name="localBackgroundWorker">A copy of the background worker</param>
        /// <returns>A boolean on the request sucessful retrieve of related message data</returns>
        bool GetRelatedMessagesFromWebServer(ArchiveWS classicArchiveWS, BackgroundWorker localBackgroundWorker)
        {
            // The watch starts before the entry log, so the elapsed time in the exit log covers
            // the whole call, including the fetch and the per-record logging.
            var messagesSw = new System.Diagnostics.Stopwatch();
            messagesSw.Start();

            Log.LogWrite(string.Format("Enter {0}()...", System.Reflection.MethodBase.GetCurrentMethod().Name));

            // There is no catch, so exceptions from the fetch propagate to the caller. The finally
            // block still writes the exit line, both on those exceptions and on the early return
            // when the run is cancelled.
            try
            {
                // When message downloads are switched off, nothing is requested and
                // WsSqlRelatedMessages is left unchanged. The method still returns true, so
                // callers cannot tell a skipped run from a successful one.
                if (ArcStateItems._doNotDownloadMessageFiles.Equals(false))
                {
                    
                    int attempts = 0;

                    bool done = false;

                    /* Get Related Messages From WS */
                    PopulateRelatedMessagesArrayObject(ref attempts, ref done, classicArchiveWS, localBackgroundWorker);

                    // A null property means no array was produced. In that case no record lines or
                    // counts are logged, and the result is still true.
                    if (WsSqlRelatedMessages != null)
                    {
                        Message[] emMessages = WsSqlRelatedMessages == null ? new List<Message>().ToArray() : WsSqlRelatedMessages.ToArray();

                        Log.LogWrite(string.Format("Initial WsSqlRelatedMessages Count: {0}", WsSqlRelatedMessages.Length));

                        int counter = 0;

                        // Null entries are dropped and the rest sorted by MessageID before
                        // logging, so the log follows id order rather than service order. The Rec
                        // number is the position in that sorted list, not the index in the
                        // original array.
                        foreach (var item in emMessages.Where(i => i != null).OrderBy(i => i.MessageID).ToList())
                        {
                            // Cancellation is checked once per record. A cancel during a long list
                            // stops logging at the next record, returns false and skips the Actual
                            // count line.
                            if (ArcStateItems._cancellationPendingWebService)
                            {
                                Log.LogWrite(string.Format("Canceled web service request for data..."));
                                return false;
                            }

                            // D7 pads the numbers to seven digits, so 42 prints as 0000042. Values
                            // with more digits print in full rather than being cut.
                            Log.LogWrite(string.Format("[Rec: {0:D7}, MessageId: {1:D7}] {2}", Interlocked.Increment(ref counter), item.MessageID, "FromNumber:" + item.FromNumber + " -- FromDisplay:" + item.FromDisplay + " -- ToNumber:" + item.ToNumber + " -- ToDisplay:" + item.ToDisplay));

                        }//END foreach
                        Log.LogWrite(string.Format("Actual WsSqlRelatedMessages Count: {0}", WsSqlRelatedMessages.Length));
                    }//END if
                }//END if
                else
                { Log.LogWrite("Do not download messages with this run..."); }
            }//END try
            finally
            { Log.LogWrite(string.Format("Exit {0}()...{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, FormatElapsedTime(messagesSw))); }
            
            // Reaching here means the run was not cancelled; false is returned only from the
            // cancellation check.
            return true;
        }//END bool GetRelatedMessagesFromWebServer(ArchiveWS classicArchiveWS)
                
        /// <summary>
        /// Handles getting the MessageAttachments from the web server based on the query.
        /// </summary>
        /// <param name="classicArchiveWS">Classic Archive Web_Service_Object</param>
        /// <param name="localBackgroundWorker">A copy of the background worker</param>
        /// <returns>A boolean of whether the data was sucessfully retrived</returns>
        bool GetMessageAttachmentsFromWebServer(ArchiveWS classicArchiveWS, BackgroundWorker localBackgroundWorker)
        {
            var messagesSw = new System.Diagnostics.Stopwatch();
            messagesSw.Start();

            Log.LogWrite(string.Format("Enter {0}()...", System.Reflection.MethodBase.GetCurrentMethod().Name));

            try
            {
                if (ArcStateItems._doNotDownloadMessageFiles.Equals(false))
                {

                    int attempts = 0;

                    bool done = false;

                    // This call is the step that fills WsSqlMessageAttachments for the logging
                    // below.
                    PopulateMessagesAttachmentsArrayObject(ref attempts, ref done, classicArchiveWS, localBackgroundWorker);

                    if (WsSqlMessageAttachments != null)
                    {
                        MessageAttachment[] emAttachments = WsSqlMessageAttachments == null ? new List<MessageAttachment>().ToArray() : WsSqlMessageAttachments.ToArray();

                        Log.LogWrite(string.Format("Initial WsSqlMessageAttachments Count: {0}", WsSqlMessageAttachments.Length));

                        int counter = 0;

                        // Attachments are logged grouped by MessageId after nulls are removed. The
                        // relative order of attachments that share an id is not something this
                        // code sets.
                        foreach (var item in emAttachments.Where(i => i != null).OrderBy(i => i.MessageId).ToList())
                        {
                            // Same per-record cancellation rule as for related messages: return
                            // false and skip the closing count.
                            if (ArcStateItems._cancellationPendingWebService)
                            {
                                Log.LogWrite(string.Format("Canceled web service request for data..."));
                                return false;
                            }

                            // The placeholders are out of order on purpose. MessageId ({2}) goes
                            // inside the brackets and the file location ({1}) follows them.
                            Log.LogWrite(string.Format("[Rec: {0:D7}, MessageId: {2:D7}] {1}", Interlocked.Increment(ref counter), item.MessageAttachmentFileLocation, item.MessageId));

                        }//END foreach
                        Log.LogWrite(string.Format("Actual WsSqlMessageAttachments Count: {0}", WsSqlMessageAttachments.Length));
                    }//END if
                }//END if
                else
                { Log.LogWrite("Do not download messages with this run..."); }
            }//END try
            finally
            { Log.LogWrite(string.Format("Exit {0}()...{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, FormatElapsedTime(messagesSw))); }

            return true;
        }//END bool GetMessageAttachmentsFromWebServer(ArchiveWS classicArchiveWS)
        
        /// <summary>
        /// Handles getting the MessageContentSup from the web server based on the query.
        /// </summary>
        /// <param name="classicArchiveWS">Classic Archive Web_Service_Object</param>
        /// <param name="localBackgroundWorker">A copy of the background worker</param>
        /// <returns>A boolean of whether the data was sucessfully retrived</returns>
        bool GetMessageContentSupFromWebServer(ArchiveWS classicArchiveWS, BackgroundWorker localBackgroundWorker)
        {
            var messagesSw = new System.Diagnostics.Stopwatch();
            messagesSw.Start();

            Log.LogWrite(string.Format("Enter {0}()...", System.Reflection.MethodBase.GetCurrentMethod().Name));

            try
            {
                if (ArcStateItems._doNotDownloadMessageFiles.Equals(false))
                {

                    int attempts = 0;

                    bool done = false;

                    // This call is the step that fills WsSqlMessageContentSup for the logging
                    // below.
                    PopulateMessageContentSupArrayObject(ref attempts, ref done, classicArchiveWS, localBackgroundWorker);

                    if (WsSqlMessageContentSup != null)
                    {
                        MessageContentSupWS[] emMessageContentSup = WsSqlMessageContentSup == null ? new List<MessageContentSupWS>().ToArray() : WsSqlMessageContentSup.ToArray();

                        Log.LogWrite(string.Format("Initial WsSqlMessageContentSup Count: {0}", WsSqlMessageContentSup.Length));

                        int counter = 0;

                        // Search-content records are ordered by MessageContentId, not MessageId,
                        // so this log cannot be lined up by message with the other three.
                        foreach (var item in emMessageContentSup.Where(i => i != null).OrderBy(i => i.MessageContentId).ToList())
                        {
                            if (ArcStateItems._cancellationPendingWebService)
                            {
                                Log.LogWrite(string.Format("Canceled web service request for data..."));
                                return false;
                            }

                            // The whole search text is written inside quotes on one line, so long
                            // content makes long log entries.
                            Log.LogWrite(string.Format("[Rec: {0:D7}, MessageContentId: {1:D7}] Message Search Content: \"{2}\"", Interlocked.Increment(ref counter), item.MessageContentId, item.MessageSearchContent));
                        }//END foreach
                        Log.LogWrite(string.Format("Actual WsSqlMessageContentSup Count: {0}", WsSqlMessageContentSup.Length));
                    }//END if
                }//END if
                else
                { Log.LogWrite("Do not download messages with this run..."); }
            }//END try
            finally
            { Log.LogWrite(string.Format("Exit {0}()...{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, FormatElapsedTime(messagesSw))); }

            return true;
        }//END bool GetMessageContentSupFromWebServer(ArchiveWS classicArchiveWS)

        /// <summary>
        /// Handles getting the MessageCategoriesLink from the web server based on the query.
        /// </summary>
        /// <param name="classicArchiveWS">Classic Archive Web_Service_Object</param>
        /// <param name="localBackgroundWorker">A copy of the background worker</param>
        /// <returns>A boolean of whether the data was sucessfully retrived</returns>
        bool GetMessageCategoryLinks(ArchiveWS classicArchiveWS, BackgroundWorker localBackgroundWorker)
        {
            var messagesSw = new System.Diagnostics.Stopwatch();
            messagesSw.Start();

            Log.LogWrite(string.Format("Enter {0}()...", System.Reflection.MethodBase.GetCurrentMethod().Name));

            try
            {
                if (ArcStateItems._doNotDownloadMessageFiles.Equals(false))
                {

                    int attempts = 0;

                    bool done = false;

                    // This call is the step that fills WsSqlMessageCategoriesLinks for the logging
                    // below.
                    PopulateMessageCategoriesLinkArrayObject(ref attempts, ref done, classicArchiveWS, localBackgroundWorker);

                    if (WsSqlMessageCategoriesLinks != null)
                    {
                        MessageCategoriesLink[] emMessageAttachmentsCategories = WsSqlMessageCategoriesLinks == null ? new List<MessageCategoriesLink>().ToArray() : WsSqlMessageCategoriesLinks.ToArray();

                        Log.LogWrite(string.Format("Initial WsSqlMessageCategoriesLinks Count: {0}", WsSqlMessageCategoriesLinks.Length));

                        int counter = 0;

                        // Unlike the other three lists, category links are logged in the order the
                        // service returned them, with null entries dropped but no sorting.
                        foreach (var item in emMessageAttachmentsCategories.Where(i => i != null).ToList())
                        {
                            if (ArcStateItems._cancellationPendingWebService)
                            {
                                Log.LogWrite(string.Format("Canceled web service request for data..."));
                                return false;
                            }

                            // MessageId ({2}) goes inside the brackets and the link id ({1})
                            // follows them, matching the attachment log layout.
                            Log.LogWrite(string.Format("[Rec: {0:D7}, MessageId: {2:D7}] {1}", Interlocked.Increment(ref counter), item.MessageCategoryLinkID, item.MessageId));

                        }//END foreach
                        Log.LogWrite(string.Format("Actual WsSqlMessageCategoriesLinks Count: {0}", WsSqlMessageCategoriesLinks.Length));
                    }//END if
                }//END if
                else
                { Log.LogWrite("Do not download messages with this run..."); }
            }//END try
            finally
            { Log.LogWrite(string.Format("Exit {0}()...{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, FormatElapsedTime(messagesSw))); }
            
            // As with the other retrievals, true covers success, a skipped run and a null result
            // alike.
            return true;
        }//END bool GetMessageCategoryLinks(ArchiveWS classicArchiveWS)
        #endregion       
    }//END public partial class SRIPArchiveClientForm : Form
}//END namespace PelroNo
