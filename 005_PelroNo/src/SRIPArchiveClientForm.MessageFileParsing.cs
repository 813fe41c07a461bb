/*
 * Picks which downloaded message files go into the image being built. Each record yields one path:
 * its message XML download path or, failing that, its attachment download path. Those paths are
 * split by name into related-message, message-attachment, supplementary-content and category-link
 * XML lists plus plain attachment files. ParseMessagePathsAndFileNames then walks the records by
 * index and, for each record with no attachment path, takes a numeric message ID from its file
 * name. Files carrying that ID are added to the shared worker collections under
 * ArcStateItems._modifyIndexDataListLock, with attachments checked against their recorded MD5
 * hash. A record that passes is added itself and passed to AddDownloadedMessageFileToISOBuildList,
 * while a failing one raises the shared invalid-hash count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Globalization;
using System.Text.RegularExpressions;

namespace PelroNo
{
	public partial class SRIPArchiveClientForm : Form
	{
		#region other methods
		/// <summary>
		/// Walks every message record in order, reading record i from both local lists and from the
		/// path list built below, so all three must line up index by index. recCount, recFound,
		/// trackIndexItems and objPI are only passed on to AddDownloadedMessageFileToISOBuildList.
		/// The worker lists are changed in place and also handed onward by ref. Cancellation ends
		/// the method with a plain return and no result.
		/// </summary>
		private void ParseMessagePathsAndFileNames(int recCount, ref int recFound, ref int trackIndexItems, 
			ref List<FileImageInfo.ISOIndexFileDetails> isoIndexFileDetailsWorker, 
			ref List<FileImageInfo.ArchiveDatabaseFields> archiveDatabaseFieldsWorker, 
			BackgroundWorker localBackgroundWorker, 
			List<FileImageInfo.ArchiveDatabaseFields> localArchiveDatabaseFieldsListMessages, 
			List<FileImageInfo.ISOIndexFileDetails> localISOIndexFileDetailsListMessages, 
			ObjProgressInfo objPI
			)
		{
			// The stopwatch feeds the elapsed time that the finally block logs, so the exit line
			// is written on normal return, on cancellation and when an exception escapes.
			var duration = new Stopwatch();
			duration.Start();

			Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

			try
		    {
				// Each call to LogFileNamesUtilityAction makes a new counter, so this action
				// numbers the first dump from 0000001.
				Action<string> logFileNamesUtilityAction = LogFileNamesUtilityAction();

				// One path per record, in record order: the XML download path when it is
				// non-empty, otherwise the attachment download path, which may itself be null or
				// empty.
				var localPathAndFileNamesMessages = (from msgs in localArchiveDatabaseFieldsListMessages
													 select !string.IsNullOrEmpty(msgs.MessagesXmlDownLoadPathAndFileName) ?
													   msgs.MessagesXmlDownLoadPathAndFileName : msgs.MessageAttachmentDownLoadPathAndFileName).ToList();

			    // The loop bound comes from this list, so it always equals the number of
			    // archive-field records.
			    int messagesRecordCount = localPathAndFileNamesMessages.Count;

			    Log.LogWrite("==========================================================================================");
			    Log.LogWrite(string.Format("messagesRecordCount count: {0}", messagesRecordCount));
			    Log.LogWrite(string.Format("localPathAndFileNamesMessages count: {0}", localPathAndFileNamesMessages.Count));
			    Log.LogWrite(string.Format("localArchiveDatabaseFieldsListMessages count: {0}", localArchiveDatabaseFieldsListMessages.Count));
			    Log.LogWrite(string.Format("localISOIndexFileDetailsListMessages count: {0}", localISOIndexFileDetailsListMessages.Count));
			    Log.LogWrite("========================================================================================");

			    Log.LogWrite("Start dump localPathAndFileNamesMessages files list...");
			    Log.LogWrite("========================================================================================");
			    // Each dump has its own empty catch, so a failure while writing diagnostics cannot
			    // stop the parse.
			    try
			    {
			        Log.LogWrite(string.Format("localPathAndFileNamesMessages count: '{0}'", localPathAndFileNamesMessages.Count));
			        localPathAndFileNamesMessages.ForEach(logFileNamesUtilityAction);
			    }
			    catch
			    {
			    }
			    Log.LogWrite("========================================================================================");
			    Log.LogWrite("End dump localPathAndFileNamesMessages files list...");
			    Log.LogWrite("========================================================================================");

			    Log.LogWrite("========================================================================================");
			    Log.LogWrite("Start dump localArchiveDatabaseFieldsListMessages files list...");
			    Log.LogWrite("========================================================================================");
			    try
			    {
			        Log.LogWrite(string.Format("localArchiveDatabaseFieldsListMessages count: '{0}'",
			            localArchiveDatabaseFieldsListMessages.Count));
			        // A fresh action restarts the Rec numbering at 0000001 for this dump; reusing
			        // the earlier one would continue from the previous list's count.
			        logFileNamesUtilityAction = LogFileNamesUtilityAction();
			        // Falls back to the attachment path and then to an empty string, which the
			        // action logs as 'empty string...' with no size.
			        localArchiveDatabaseFieldsListMessages.ToList().ForEach(i =>
			            logFileNamesUtilityAction((!string.IsNullOrEmpty(i.MessagesXmlDownLoadPathAndFileName)
			                ? i.MessagesXmlDownLoadPathAndFileName
			                : (!string.IsNullOrEmpty(i.MessageAttachmentDownLoadPathAndFileName))
			                    ? i.MessageAttachmentDownLoadPathAndFileName
			                    : string.Empty)));
			    }
			    catch
			    {
			    }
			    Log.LogWrite("========================================================================================");
			    Log.LogWrite("End dump localArchiveDatabaseFieldsListMessages files list...");
			    Log.LogWrite("========================================================================================");

			    Log.LogWrite("========================================================================================");
			    Log.LogWrite("Start dump localISOIndexFileDetailsListMessages files list...");
			    Log.LogWrite("========================================================================================");
			    try
			    {
			        Log.LogWrite(string.Format("localISOIndexFileDetailsListMessages count: '{0}'",
			            localISOIndexFileDetailsListMessages.Count));
			        logFileNamesUtilityAction = LogFileNamesUtilityAction();
			        // ISO entries are logged by MessagesXmlFileName or MessageAttachmentFileName;
			        // if FileInfo cannot find that file, the action's own catch drops the line.
			        localISOIndexFileDetailsListMessages.ToList().ForEach(i =>
			            logFileNamesUtilityAction((!string.IsNullOrEmpty(i.MessagesXmlFileName)
			                ? i.MessagesXmlFileName
			                : (!string.IsNullOrEmpty(i.MessageAttachmentFileName))
			                    ? i.MessageAttachmentFileName
			                    : string.Empty)));
			    }
			    catch
			    {
			    }
			    Log.LogWrite("========================================================================================");
			    Log.LogWrite("End dump localISOIndexFileDetailsListMessages files list...");
			    Log.LogWrite("========================================================================================");

			    // MESSAGES
			    List<string> xmlDefnRelatedMessagesByMessageId;
			    List<string> xmlDefnRelatedMessages;
			    List<string> xmlDefnMessageAttachmentsByMessageId;
			    List<string> xmlDefnMessageAttachments;
			    List<string> xmlDefnMessageContentSupByMessageId;
			    List<string> xmlDefnMessageContentSup;
			    List<string> xmlDefnMessageCategoriesLinksByMessageId;
			    List<string> xmlDefnMessageCategoriesLinks;
			    List<string> messageAttachmentFilesByMessageId;
			    List<string> messageAttachmentsFiles;
			    // The returned list is new and empty and serves as the per-message
			    // related-messages list; the other per-message lists come out empty too, while the
			    // category lists are filtered from the paths once, before the loop.
			    xmlDefnRelatedMessagesByMessageId = InitializeMessageContainers(localPathAndFileNamesMessages, out xmlDefnRelatedMessages,
			        out xmlDefnMessageAttachmentsByMessageId,
			        out xmlDefnMessageAttachments,
			        out xmlDefnMessageContentSupByMessageId,
			        out xmlDefnMessageContentSup,
			        out xmlDefnMessageCategoriesLinksByMessageId,
			        out xmlDefnMessageCategoriesLinks,
			        out messageAttachmentFilesByMessageId,
			        out messageAttachmentsFiles);

			    Log.LogWrite(string.Format("messageAttachmentsFiles count: {0}", messageAttachmentsFiles.Count));

			    // MESSAGES
			    Log.LogWrite("========================================================================================");
			    // Message IDs already seen; HashSet.Add returns false for a repeat, which is how a
			    // later record of the same message is skipped.
			    var handledMessageIds = new HashSet<long>();
			    for (int i = 0; i < messagesRecordCount; ++i)
			    {
			        bool messageContentMD5ValidationSuccess = false;

			        // Checked once per record, so cancellation takes effect before the next record
			        // starts.
			        if (localBackgroundWorker.CancellationPending)
			        {
			            return;
			        }

			        string messageItemRecordPathAndFileName = localPathAndFileNamesMessages[i];
			        // Contains matches the index file name anywhere in the path, not only as its
			        // last segment.
			        if (messageItemRecordPathAndFileName.Contains(ArcStateItems._indexCsvFileName))
			        {
			            // index.csv is not voice data...
			            continue;
			        }

			        // The extension keeps its leading dot and is upper-cased, so the list entries
			        // must be in that form; a path with no extension gives an empty string. A null
			        // or empty path makes the FileInfo constructor throw, and with only a finally
			        // around the loop that ends the method.
			        if (!_validFileExtensionsList.Contains(new FileInfo(messageItemRecordPathAndFileName).Extension.ToUpper()))
			        {
			            Log.LogWrite(string.Format("'{0}' has an extension that is not in the valid extension list...", messageItemRecordPathAndFileName));
			            continue;
			        }

			        // Read by the same index as the path list, which holds one of these two values
			        // for this record.
			        string messagesXmlDownLoadPathAndFileName = localArchiveDatabaseFieldsListMessages[i].MessagesXmlDownLoadPathAndFileName;
			        string messageAttachmentDownLoadPathAndFileName = localArchiveDatabaseFieldsListMessages[i].MessageAttachmentDownLoadPathAndFileName;
			        // The per-message lists are emptied for each record so that a record with no
			        // usable ID, which skips the lookups below, does not hand the previous
			        // record's matches to AddDownloadedMessageFileToISOBuildList.
			        xmlDefnRelatedMessagesByMessageId.Clear();
			        xmlDefnMessageAttachmentsByMessageId.Clear();
			        xmlDefnMessageContentSupByMessageId.Clear();
			        xmlDefnMessageCategoriesLinksByMessageId.Clear();
			        messageAttachmentFilesByMessageId.Clear();
			        Log.LogWrite(string.Format("Rec# {0} --- messageAttachmentDownLoadPathAndFileName: {1}", i, messageAttachmentDownLoadPathAndFileName));

			        // Only records without an attachment path are processed here; attachment
			        // records take no step of their own and are reached only through the message
			        // ID in their file names.
			        if (string.IsNullOrEmpty(messageAttachmentDownLoadPathAndFileName))
			        {
			            // An XML file is accepted without an MD5 check, because this flag
			            // short-circuits the ValidatedHashValue call below.
			            if (!string.IsNullOrEmpty(messagesXmlDownLoadPathAndFileName)
			                    && string.IsNullOrEmpty(messageAttachmentDownLoadPathAndFileName))
			            {
			                Log.LogWrite(string.Format("!!**************!! {0} is an XML file", messagesXmlDownLoadPathAndFileName));
			                messageContentMD5ValidationSuccess = true;
			            }
			            // Read by index, so the ISO list must be at least as long as the record
			            // list or this throws ArgumentOutOfRangeException.
			            string md5HashMessages = localISOIndexFileDetailsListMessages[i].Md5Hash;
			            // Inside this branch the attachment path is always empty, so this always
			            // picks the XML path.
			            string messageAttachmentOrMessageXmlDownLoadPathAndFileName = string.IsNullOrEmpty(messageAttachmentDownLoadPathAndFileName)
			                ? messagesXmlDownLoadPathAndFileName
			                : messageAttachmentDownLoadPathAndFileName;
			            // The hash is only computed when the record has no XML path; either way
			            // the message ID below is still looked for.
			            bool hashFlag = messageContentMD5ValidationSuccess || ValidatedHashValue(messageAttachmentOrMessageXmlDownLoadPathAndFileName, md5HashMessages);
                        // Zero means no ID; such records skip both the repeat check and the
                        // lookups.
                        long messageId = 0;
			            // The ID always comes from the XML path's file name, never from an
			            // attachment path.
			            string messageFileName = GetRecordingFileName(messagesXmlDownLoadPathAndFileName);
			            Log.LogWrite("messageFileName: " + messageFileName);
			            if (!string.IsNullOrEmpty(messageFileName))
			            {
			                // Takes the first run of digits: for a name such as 'msg42_7.xml' that
			                // is '42', giving ID 42. No digits leaves the match empty and the ID
			                // 0, and a run too long for a long makes long.Parse throw
			                // OverflowException.
			                var messageIdRegex = new Regex(@"(\d+)");
			                Match match = messageIdRegex.Match(messageFileName);
			                messageId = !string.IsNullOrEmpty(match.Value) ? long.Parse(match.Value) : 0;
			            }
			            Log.LogWrite("messageId: " + messageId);
			            // A message's files are all taken with its first record; its other records
			            // would put them on a later image a second time.
			            if (messageId > 0 && !handledMessageIds.Add(messageId))
			            {
			                continue;
			            }
			            if (messageId > 0)
			            {
			                // The worker lists are shared, so each lookup-and-add against them in
			                // this method runs under this lock.
			                lock (ArcStateItems._modifyIndexDataListLock)
			                {
			                    #region Get messages related to...
			                    // A plain substring test on the decimal ID: ID 12 also matches a
			                    // path containing 120 or 312. The invariant culture keeps the
			                    // digits free of culture formatting.
			                    xmlDefnRelatedMessagesByMessageId = xmlDefnRelatedMessages.FindAll(f => f.Contains(messageId.ToString(CultureInfo.InvariantCulture))).ToList();
			                    Log.LogWrite(string.Format("xmlDefnRelatedMessagesByMessageId count: {0}", xmlDefnRelatedMessagesByMessageId.Count));
			                    if (xmlDefnRelatedMessagesByMessageId.Any())
			                    {
			                        // UpdateImageWorkerCollections only looks up the first
			                        // matching path, while the full list still goes to the build
			                        // step later.
			                        UpdateImageWorkerCollections(xmlDefnRelatedMessagesByMessageId, isoIndexFileDetailsWorker,
			                            archiveDatabaseFieldsWorker, localISOIndexFileDetailsListMessages,
			                            localArchiveDatabaseFieldsListMessages);
			                    }
			                    #endregion

			                    #region Get message attachments
			                    xmlDefnMessageAttachmentsByMessageId = xmlDefnMessageAttachments.FindAll(f => f.Contains(messageId.ToString(CultureInfo.InvariantCulture))).ToList();
			                    Log.LogWrite(string.Format("xmlDefnMessageAttachmentsByMessageId count: {0}", xmlDefnMessageAttachmentsByMessageId.Count));
			                    if (xmlDefnMessageAttachmentsByMessageId.Any())
			                    {
			                        UpdateImageWorkerCollections(xmlDefnMessageAttachmentsByMessageId, isoIndexFileDetailsWorker,
			                            archiveDatabaseFieldsWorker, localISOIndexFileDetailsListMessages,
			                            localArchiveDatabaseFieldsListMessages);
			                    }
			                    #endregion

			                    #region Get messages content sup
			                    xmlDefnMessageContentSupByMessageId = xmlDefnMessageContentSup.FindAll(f => f.Contains(messageId.ToString(CultureInfo.InvariantCulture))).ToList();
			                    Log.LogWrite(string.Format("xmlDefnMessageContentSupByMessageId count: {0}", xmlDefnMessageContentSupByMessageId.Count));
			                    if (xmlDefnMessageContentSupByMessageId.Any())
			                    {
			                        UpdateImageWorkerCollections(xmlDefnMessageContentSupByMessageId,
			                            isoIndexFileDetailsWorker,
			                            archiveDatabaseFieldsWorker, localISOIndexFileDetailsListMessages,
			                            localArchiveDatabaseFieldsListMessages);
			                    }
			                    #endregion

			                    #region Get messages categories links
			                    xmlDefnMessageCategoriesLinksByMessageId = xmlDefnMessageCategoriesLinks.FindAll(f => f.Contains(messageId.ToString(CultureInfo.InvariantCulture))).ToList();
			                    Log.LogWrite(string.Format("xmlDefnMessageCategoriesLinksByMessageId count: {0}", xmlDefnMessageCategoriesLinksByMessageId.Count));
			                    if (xmlDefnMessageCategoriesLinksByMessageId.Any())
			                    {
			                        UpdateImageWorkerCollections(xmlDefnMessageCategoriesLinksByMessageId,
			                            isoIndexFileDetailsWorker,
			                            archiveDatabaseFieldsWorker, localISOIndexFileDetailsListMessages,
			                            localArchiveDatabaseFieldsListMessages);
			                    }
			                    #endregion

			                    #region Get messages attachments
			                    // Attachment files must carry the ID between hyphens, so ID 12
			                    // matches 'a-12-b' but not 'a-123-b'.
			                    messageAttachmentFilesByMessageId = messageAttachmentsFiles.FindAll(f => f.Contains(string.Format("-{0}-", messageId))).ToList();
			                    Log.LogWrite(string.Format("messageAttachmentsFilesByMessageId count: {0}", messageAttachmentFilesByMessageId.Count));
			                    #endregion
			                }
			            }

			            // Validate attachment files...
			            var messageAttachmentsFilesByMessageIdTemp =
			               new List<string>(messageAttachmentFilesByMessageId);
			            // The foreach walks the original list while rejected files are removed
			            // from the copy; removing from the list being enumerated would make
			            // foreach throw InvalidOperationException.
			            if (messageAttachmentFilesByMessageId.Any())
			            {
			                foreach (var attachedFile in messageAttachmentFilesByMessageId)
			                {
			                    bool result;
			                    // The lock is taken per attachment, so other holders of it can get
			                    // in between files.
			                    lock (ArcStateItems._modifyIndexDataListLock)
			                    {
			                        result = UpdateImageWorkerCollectionWithAttachmentFiles(attachedFile,
			                            messageAttachmentsFilesByMessageIdTemp,
			                            isoIndexFileDetailsWorker,
			                            archiveDatabaseFieldsWorker,
			                            localISOIndexFileDetailsListMessages,
			                            localArchiveDatabaseFieldsListMessages);
			                    }
			                    // False means no ISO entry exists for this attachment: the ISO
			                    // list is dumped for diagnosis and the remaining attachments of
			                    // this message go unchecked, though they stay in the copy and
			                    // still reach the build step.
			                    if (!result)
			                    {
			                        Log.LogWrite("========================================================================================");
			                        Log.LogWrite("Start dump localISOIndexFileDetailsListMessages files list...");
			                        Log.LogWrite("========================================================================================");
			                        try
			                        {
			                            Log.LogWrite(string.Format("localISOIndexFileDetailsListMessages count: '{0}'",
			                                localISOIndexFileDetailsListMessages.Count));
			                            logFileNamesUtilityAction = LogFileNamesUtilityAction();
			                            localISOIndexFileDetailsListMessages.ToList().ForEach(details =>
			                                logFileNamesUtilityAction((!string.IsNullOrEmpty(details.MessagesXmlFileName)
			                                    ? details.MessagesXmlFileName
			                                    : (!string.IsNullOrEmpty(details.MessageAttachmentFileName))
			                                        ? details.MessageAttachmentFileName
			                                        : string.Empty)));
			                        }
			                        catch
			                        {
			                        }
			                        Log.LogWrite("========================================================================================");
			                        Log.LogWrite("End dump localISOIndexFileDetailsListMessages files list...");
			                        Log.LogWrite("========================================================================================");

			                        break;
			                    }
			                }
			            }
			            Log.LogWrite(string.Format("messageAttachmentsFilesByMessageIdTemp count: {0}", messageAttachmentsFilesByMessageIdTemp.Count));
			            // From here on the list lacks every attachment rejected by its hash check.
			            messageAttachmentFilesByMessageId = messageAttachmentsFilesByMessageIdTemp;

			            // The related XML files and accepted attachments were already added above
			            // whatever this flag says; only the record itself and the build call
			            // depend on it.
			            if (hashFlag)
			            {
			                lock (ArcStateItems._modifyIndexDataListLock)
			                {
			                    // Contains keeps an entry from being added twice when several
			                    // paths lead to it.
			                    if (!isoIndexFileDetailsWorker.Contains(localISOIndexFileDetailsListMessages[i]))
			                    {
			                        isoIndexFileDetailsWorker.Add(localISOIndexFileDetailsListMessages[i]);
			                    }
			                    if (!archiveDatabaseFieldsWorker.Contains(localArchiveDatabaseFieldsListMessages[i]))
			                    {
			                        archiveDatabaseFieldsWorker.Add(localArchiveDatabaseFieldsListMessages[i]);
			                    }
			                }

			                Log.LogWrite("========================================================================================");
			                Log.LogWrite("Start dump isoIndexFileDetailsWorker files list - in progress before...");
			                Log.LogWrite("========================================================================================");
			                try
			                {
			                    Log.LogWrite(string.Format("isoIndexFileDetailsWorker count: '{0}'",
			                        isoIndexFileDetailsWorker.Count));
			                    logFileNamesUtilityAction = LogFileNamesUtilityAction();
			                    isoIndexFileDetailsWorker.ToList().ForEach(details =>
			                        logFileNamesUtilityAction((!string.IsNullOrEmpty(details.MessagesXmlFileName)
			                            ? details.MessagesXmlFileName
			                            : (!string.IsNullOrEmpty(details.MessageAttachmentFileName))
			                                ? details.MessageAttachmentFileName
			                                : string.Empty)));
			                }
			                catch
			                {
			                }
			                Log.LogWrite("========================================================================================");
			                Log.LogWrite("End dump isoIndexFileDetailsWorker files list - in progress before...");
			                Log.LogWrite("========================================================================================");

			                // The filtered per-message lists travel with the record; this method
			                // always passes true as the last argument.
			                AddDownloadedMessageFileToISOBuildList(recCount, ref recFound, ref trackIndexItems,
			                    ref isoIndexFileDetailsWorker, ref archiveDatabaseFieldsWorker, objPI,
			                    messageItemRecordPathAndFileName,
			                    messagesXmlDownLoadPathAndFileName,
			                    messageAttachmentDownLoadPathAndFileName,
			                    localBackgroundWorker,
			                    xmlDefnRelatedMessagesByMessageId,
			                    xmlDefnMessageAttachmentsByMessageId,
			                    xmlDefnMessageContentSupByMessageId,
			                    xmlDefnMessageCategoriesLinksByMessageId,
			                    messageAttachmentFilesByMessageId,
			                    true);
			            }
			            else
			            {
			                Log.LogWrite("******* MD5 Hash invalid - see above. *******");
			                // Interlocked makes the increment atomic on the shared counter.
			                Interlocked.Increment(ref ArcStateItems._invalidHashCount);
			            }
			        }
			    }
			}
			finally
			{
				Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(duration)));
			}
		}

		/// <summary>
		/// Splits the path list by upper-cased substring, so matching ignores case and can hit
		/// anywhere in a path, folder names included, and one path can land in more than one list.
		/// Per-message lists come out new and empty, and the return value is one more new empty
		/// list.
		/// </summary>
		private static List<string> InitializeMessageContainers(List<string> localPathAndFileNamesMessages,
			out List<string> xmlDefnRelatedMessages,
			out List<string> xmlDefnMessageAttachmentsByMessageId,
			out List<string> xmlDefnMessageAttachments,
			out List<string> xmlDefnMessageContentSupByMessageId,
			out List<string> xmlDefnMessageContentSup,
			out List<string> xmlDefnMessageCategoriesLinksByMessageId,
			out List<string> xmlDefnMessageCategoriesLinks,
			out List<string> messageAttachmentFilesByMessageId,
			out List<string> messageAttachmentsFiles)
		{
			var result = new List<string>();

			xmlDefnRelatedMessages = localPathAndFileNamesMessages.Where(i => i.ToUpper().Contains("RELATEDMESSAGES")).ToList();
			Log.LogWrite(string.Format("xmlDefnRelatedMessages count: {0}", xmlDefnRelatedMessages.Count));

			xmlDefnMessageAttachmentsByMessageId = new List<string>();
			xmlDefnMessageAttachments = localPathAndFileNamesMessages.Where(i => i.ToUpper().Contains("MESSAGEATTACHMENTS")).ToList();
			Log.LogWrite(string.Format("xmlDefnMessageAttachments count: {0}", xmlDefnMessageAttachments.Count));

			xmlDefnMessageContentSupByMessageId = new List<string>();
			xmlDefnMessageContentSup = localPathAndFileNamesMessages.Where(i => i.ToUpper().Contains("MESSAGECONTENTSUP")).ToList();
			Log.LogWrite(string.Format("xmlDefnMessageContentSup count: {0}", xmlDefnMessageContentSup.Count));

			xmlDefnMessageCategoriesLinksByMessageId = new List<string>();
			xmlDefnMessageCategoriesLinks = localPathAndFileNamesMessages.Where(i => i.ToUpper().Contains("MESSAGECATEGORIESLINK")).ToList();
			Log.LogWrite(string.Format("xmlDefnMessageCategoriesLinks count: {0}", xmlDefnMessageCategoriesLinks.Count));

			messageAttachmentFilesByMessageId = new List<string>();
			// A path counts as a plain attachment file only when its upper-cased form contains
			// none of these words; since 'RELATEDMESSAGES' contains 'MESSAGES', the first test
			// alone decides for those paths.
			messageAttachmentsFiles = localPathAndFileNamesMessages.Where(i => !i.ToUpper().Contains("MESSAGES") &&
				!i.ToUpper().Contains("RELATEDMESSAGES") &&
				!i.ToUpper().Contains("MESSAGEATTACHMENTS") &&
				!i.ToUpper().Contains("MESSAGECONTENTSUP") &&
				!i.ToUpper().Contains("MESSAGECATEGORIESLINK")).ToList();

			return result;
		}

		/// <summary>
		/// Decides whether one attachment joins the worker lists and reports whether its ISO entry
		/// was found. The ISO entry is matched by exact name, the archive-field entry by substring
		/// of its download path. A file that is not added is removed from the caller's copy list.
		/// The caller in this file holds ArcStateItems._modifyIndexDataListLock around each call.
		/// </summary>
		private static bool UpdateImageWorkerCollectionWithAttachmentFiles(string attachedFile,
			List<string> messageAttachmentsFilesByMessageIdTemp,
			List<FileImageInfo.ISOIndexFileDetails> isoIndexFileDetailsWorker,
			List<FileImageInfo.ArchiveDatabaseFields> archiveDatabaseFieldsWorker,
			IEnumerable<FileImageInfo.ISOIndexFileDetails> localISOIndexFileDetailsListMessages,
			IEnumerable<FileImageInfo.ArchiveDatabaseFields> localArchiveDatabaseFieldsListMessages)
		{
			var duration = new Stopwatch();
			duration.Start();

			Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

			try
			{
				bool result = false;

				Log.LogWrite("attachment file to validate: " + attachedFile);
			    // Equals is ordinal and case-sensitive, so the attachment name must match exactly.
			    FileImageInfo.ISOIndexFileDetails isoIndexOutputMessageAttachments =
			        localISOIndexFileDetailsListMessages.FirstOrDefault(i =>
			            i.MessageAttachmentFileName.Equals(attachedFile));
			    Log.LogWrite(string.Format("Did we find the ISO index file for '{0}'?  {1} ", attachedFile, isoIndexOutputMessageAttachments != null));

			    if (isoIndexOutputMessageAttachments != null)
				{
					string md5Hash = isoIndexOutputMessageAttachments.Md5Hash;
					bool successMd5Hash = false;
					// With this flag true, a file is added even when its hash check fails, because
					// the add below tests success or this flag.
					bool forceToAdd = !ArcStateItems._doNotIncludeFilesWithoutMD5;

					if (md5Hash == null) // No md5 hash computed for this extension
					{
					    if (forceToAdd)
					    {
					        Log.LogWrite(string.Format("File '{0}' has no MD5 Hash value.  File will be added to the archive, anyway.", attachedFile));
					    }
					    else
					    {
					        Log.LogWrite(string.Format("File '{0}' has no MD5 Hash value.  File will not be added to the archive.", attachedFile));
					    }
					}
					else
					{
						successMd5Hash = ValidatedHashValue(attachedFile, md5Hash);
					}

					// With files without MD5 excluded: no hash means not added; a hash that
					// matches means added; a hash that differs means removed from the copy list.
					if (successMd5Hash || forceToAdd) 
					{
						// Add it to the ISO index file...
						if (!isoIndexFileDetailsWorker.Contains(isoIndexOutputMessageAttachments))
						{
							isoIndexFileDetailsWorker.Add(isoIndexOutputMessageAttachments);
						}

						// Add it to the ARC database index file...
					    FileImageInfo.ArchiveDatabaseFields archiveDatabaseFields =
					        localArchiveDatabaseFieldsListMessages.FirstOrDefault(i =>
					            i.MessageAttachmentDownLoadPathAndFileName.Contains(attachedFile));
					    Log.LogWrite(string.Format("Did we find the ARC db index file for '{0}'?  {1} ", attachedFile, archiveDatabaseFields != null));

					    // An attachment with an ISO entry but no archive-field entry still keeps
					    // the ISO entry added above.
					    if (archiveDatabaseFields != null)
						{
							if (!archiveDatabaseFieldsWorker.Contains(archiveDatabaseFields))
							{
								archiveDatabaseFieldsWorker.Add(archiveDatabaseFields);
							}
						}
					}
					else
					{
						// Removing only from the copy keeps the caller's foreach over the original
						// list valid.
						messageAttachmentsFilesByMessageIdTemp.Remove(attachedFile);
					}

					// True even when the file was rejected; the value only says the ISO entry
					// exists.
					result = true;
				}

				return result;
			}
			finally
			{
				Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(duration)));
			}
		}

		/// <summary>
		/// Adds the worker entries for the first path of a matched category list: the archive-field
		/// record whose XML download path contains it, and the ISO entry whose XML file name equals
		/// it. Other paths in the list are not looked up here. The list must be non-empty, which
		/// the caller ensures with Any. Either match may be missing, and each one found is added at
		/// most once.
		/// </summary>
		private static void UpdateImageWorkerCollections(List<string> xmlDefnMessagesRecordByMessageId,
			List<FileImageInfo.ISOIndexFileDetails> isoIndexFileDetailsWorker,
			List<FileImageInfo.ArchiveDatabaseFields> archiveDatabaseFieldsWorker,
			IEnumerable<FileImageInfo.ISOIndexFileDetails> localISOIndexFileDetailsListMessages,
			IEnumerable<FileImageInfo.ArchiveDatabaseFields> localArchiveDatabaseFieldsListMessages)
		{
			var duration = new Stopwatch();
			duration.Start();

			Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

			try
			{
				var localFile = xmlDefnMessagesRecordByMessageId[0];
				// Find ARC index

			    FileImageInfo.ArchiveDatabaseFields archiveDatabaseFields =
			        localArchiveDatabaseFieldsListMessages.FirstOrDefault(i =>
			            i.MessagesXmlDownLoadPathAndFileName.Contains(localFile));
			    Log.LogWrite(string.Format("Did we find the ARC db index file for '{0}'?  {1} ", localFile, archiveDatabaseFields != null));

			    if (archiveDatabaseFields != null)
				{
					if (!archiveDatabaseFieldsWorker.Contains(archiveDatabaseFields))
					{
						archiveDatabaseFieldsWorker.Add(archiveDatabaseFields);
					}
				}

				// Find ISO index
			    FileImageInfo.ISOIndexFileDetails isoIndexOutputMessageFile =
			        localISOIndexFileDetailsListMessages.FirstOrDefault(i =>
			            i.MessagesXmlFileName.Equals(localFile));
			    Log.LogWrite(string.Format("Did we find the ISO index file for '{0}'?  {1} ", localFile, isoIndexOutputMessageFile != null));

			    if (isoIndexOutputMessageFile != null)
				{
					if (!isoIndexFileDetailsWorker.Contains(isoIndexOutputMessageFile))
					{
						isoIndexFileDetailsWorker.Add(isoIndexOutputMessageFile);
					}
				}
			}
			finally
			{
				Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(duration)));
			}
		}

		/// <summary>
		/// Returns a logging action that numbers the names it is given; the counter is created per
		/// call, so each new action starts again from 1.
		/// </summary>
		private static Action<string> LogFileNamesUtilityAction()
		{
		    // Captured by the lambda, so it lives as long as the returned action and keeps
		    // counting across its calls.
		    int counter = 0;
			Action<string> func = fileNames =>
		    {
		        try
		        {
		            // Arguments are evaluated left to right, so the counter rises before
		            // FileInfo.Length is read; if the file is missing Length throws, the line is
		            // dropped and its number is skipped. The '#,#' format prints 1234567 as
		            // '1,234,567' with the current culture's separator and prints 0 as an empty
		            // string, which is what an empty name shows.
		            Log.LogWrite(string.Format("[Rec: {0:D7}, Bytes: {2}] {1}",
		                Interlocked.Increment(ref counter),
		                !string.IsNullOrEmpty(fileNames) ? fileNames : "empty string...",
		                (!string.IsNullOrEmpty(fileNames) ? new FileInfo(fileNames).Length : 0).ToString("#,#")));
		        }
		        catch
		        {
		        }
		    };

		    return func;
		}

		/// <summary>
		/// Returns true only when the recorded hash equals the one ComputeMD5Hash gives for the
		/// file, compared with ordinal, case-sensitive Equals.
		/// </summary>
		private static bool ValidatedHashValue(string audioFileName, string md5Hash)
		{
			var duration = new Stopwatch();
			duration.Start();

			Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

			try
			{
				// A null or empty name is rejected before any hashing.
				if (string.IsNullOrEmpty(audioFileName))
				{
					return false;
				}

				string computedMD5Hash = ComputeMD5Hash(audioFileName);
				// A null recorded hash fails at once. Because the two values must already be
				// equal, the last clause only rejects both being empty: recorded '' and computed
				// '' give false.
				bool result = (md5Hash != null && md5Hash.Equals(computedMD5Hash) && (!string.IsNullOrEmpty(md5Hash) || !string.IsNullOrEmpty(computedMD5Hash)));

				// Missing values are logged with placeholder text rather than blanks, so the log
				// shows which side was absent.
				Log.LogWrite(string.Format("MD5 Hash: {0} --- Computed MD5 Hash: {1} --- Valid: {2}",
					!string.IsNullOrEmpty(md5Hash) ? md5Hash : "Hash value not found on record...",
					!string.IsNullOrEmpty(computedMD5Hash) ? computedMD5Hash : "Client unable to compute a hash value...",
					result)
					);

				return result;
			}
			finally
			{
				Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(duration)));
			}
		}
		#endregion
	}
}
