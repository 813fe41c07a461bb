/*
 * Turns the files downloaded for one archive record into entries for the ISO image being built.
 * For a call record, AddDownloadedFileToISOBuildList keys each supplied name by its type through
 * SetSupportedDownloadFileTypeDetails. For a message record,
 * AddDownloadedMessageFileToISOBuildList keys every related XML and attachment path through
 * SetSupportedDownloadMessageFileTypeDetails. Each file that passes its checks bumps the caller's
 * shared recFound counter, adds its size to the running total in ArcStateItems under its lock, and
 * sends a progress snapshot to the BackgroundWorker. The fit check runs next, the found files are
 * queued with AddFileToImageRepository only after it, and the ISO writer event is signalled on
 * every exit.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using File = System.IO.File;

#endregion

namespace PelroNo
{
    public partial class SRIPArchiveClientForm : Form
    {
        /// <summary>
        /// Handles one call record with up to five files: audio, screen recording, message XML,
        /// message attachment and video-call zip. recCount is the total that the progress figures
        /// count down from. recFound and trackIndexItems are the caller's counters and are updated
        /// in place, so they carry across calls. fileIndex is used only when the audio file is
        /// empty. path is the record's folder, used when the audio file is missing and by the fit
        /// check.
        /// </summary>
        private void AddDownloadedFileToISOBuildList(int recCount, ref int recFound, ref int trackIndexItems,
            ref List<FileImageInfo.ISOIndexFileDetails> listIsoIndexFilesDetails,
            ref List<FileImageInfo.ArchiveDatabaseFields> listArchiveDatabaseFields,
            ObjProgressInfo objPI, int fileIndex, string path, string audioFileName, string screenRecordingFileName,
            string messageXmlFileName, string messageAttachmentFileName, string videoCallZipFileName,
            BackgroundWorker localBackgroundWorker)
        {
            // Timed only so the exit log line in the finally block can report how long the call
            // took.
            var functionTimer = new Stopwatch();
            functionTimer.Start();

            Log.LogWrite($"Enter {MethodBase.GetCurrentMethod().Name}()...");

            try
            {
                Log.LogWrite($"audioFileName : '{audioFileName}'");
                Log.LogWrite($"screenRecordingFileName : '{screenRecordingFileName}'");
                Log.LogWrite($"videoCallZipFileName : '{videoCallZipFileName}'");
                Log.LogWrite($"messageXmlFileName : '{messageXmlFileName}'");
                Log.LogWrite($"messageAttachmentFileName : '{messageAttachmentFileName}'");

                // These flags record which files passed their checks, so they can be queued after
                // the fit check has run rather than inside the loop.
                var audioFileFound = false;
                var srfFileFound = false;
                var xmlFileFound = false;
                var messageAttachmentFileFound = false;
                var videoCallZipFileFound = false;

                // Holds only the names that survived the extension filter, keyed by type. A null,
                // empty or filtered name has no entry here, so its case below never runs.
                var fileDictionary = new Dictionary<SupportedDownloadFileTypes, string>();
                SetSupportedDownloadFileTypeDetails(audioFileName, screenRecordingFileName, messageXmlFileName,
                    messageAttachmentFileName, videoCallZipFileName, fileDictionary);

                var fileImageInfo = ObjFileImageInfo;

                // A list copy of the image's known paths. When ObjFileImageInfo is null the list
                // is empty, so the SRF, XML, MAF and ZIP cases cannot match, because they all
                // require membership, and only the MP3 case can still count a file.
                var filesList = fileImageInfo == null ? new List<string>() : fileImageInfo.PathsAndFileNames.ToList();

                // Each type key appears at most once, so each case runs at most once per call and
                // recFound grows by at most five.
                foreach (var item in fileDictionary)
                    switch (item.Key)
                    {
                        case SupportedDownloadFileTypes.MP3:
                            // Unlike the other cases, audio is not checked against filesList, and
                            // progress is reported whether or not the file exists on disk.
                            if (
                                item.Value != null &&
                                item.Value.Equals(audioFileName)
                            )
                            {
                                if (audioFileName != null && File.Exists(audioFileName))
                                {
                                    // Worked example: with recCount 3 and recFound 0 on entry,
                                    // recFound becomes 1, FilesRemaining becomes 3 - 1 = 2,
                                    // Startup is true because this is the first file counted, and
                                    // Completed is false. The next found file gives 2, 1, false,
                                    // false.
                                    Interlocked.Increment(ref recFound);
                                    audioFileFound = true;

                                    var audioFileSize = new FileInfo(audioFileName).Length;

                                    objPI.FileName = audioFileName;
                                    objPI.RecCount = recCount;
                                    objPI.FilesRemaining = recCount - recFound;
                                    objPI.FileSize = audioFileSize;
                                    objPI.Startup = recFound == 1;
                                    objPI.Completed = objPI.FilesRemaining == 0;

                                    // An empty audio file is passed to ZeroByteFilesHandler with
                                    // fileIndex and does not add to the running total.
                                    // audioFileFound stays true, so the file is still queued after
                                    // the fit check.
                                    if (audioFileSize < 1)
                                    {
                                        ZeroByteFilesHandler(ref listIsoIndexFilesDetails, objPI, fileIndex);
                                    }
                                    else
                                    {
                                        // The running total is shared across records, so it is
                                        // updated under the shared lock, and the fit check can
                                        // then read it.
                                        lock (ArcStateItems._trackDownloadFileSizeAccumLock)
                                        {
                                            Interlocked.Add(ref ArcStateItems._downloadFileSizeRunningTotal,
                                                objPI.FileSize);
                                        }
                                    }
                                }
                                else
                                {
                                    // When the audio file is absent, the record's folder is added
                                    // in its place, but only if that folder exists.
                                    if (Directory.Exists(path))
                                    {
                                        AddFolderToImageRepository(path);
                                    }
                                }

                                // A new object is sent rather than objPI itself. objPI is mutated
                                // again by the next case, so the UI thread receives a fixed copy
                                // of the values at this moment. When the audio file was missing,
                                // objPI still holds whatever an earlier file left in it.
                                localBackgroundWorker.ReportProgress(recFound, new ObjProgressInfo
                                {
                                    Completed = objPI.Completed, FileName = objPI.FileName, FileSize = objPI.FileSize,
                                    FilesRemaining = objPI.FilesRemaining, RecCount = objPI.RecCount,
                                    Startup = objPI.Startup
                                });
                            }

                            break;
                        case SupportedDownloadFileTypes.SRF:
                            // Requires the dictionary value to equal the parameter and the name to
                            // be among the image's known paths, and then the file to exist on
                            // disk.
                            if (
                                item.Value != null &&
                                item.Value.Equals(screenRecordingFileName) &&
                                filesList.Contains(screenRecordingFileName)
                            )
                                if (screenRecordingFileName != null && File.Exists(screenRecordingFileName))
                                {
                                    Interlocked.Increment(ref recFound);
                                    srfFileFound = true;

                                    var screenRecordingFileSize = new FileInfo(screenRecordingFileName).Length;

                                    objPI.FileName = screenRecordingFileName;
                                    objPI.RecCount = recCount;
                                    objPI.FilesRemaining = recCount - recFound;
                                    objPI.FileSize = screenRecordingFileSize;
                                    objPI.Startup = recFound == 1;
                                    objPI.Completed = objPI.FilesRemaining == 0;

                                    lock (ArcStateItems._trackDownloadFileSizeAccumLock)
                                    {
                                        Interlocked.Add(ref ArcStateItems._downloadFileSizeRunningTotal,
                                            objPI.FileSize);
                                    }

                                    localBackgroundWorker.ReportProgress(recFound, new ObjProgressInfo
                                    {
                                        Completed = objPI.Completed, FileName = objPI.FileName,
                                        FileSize = objPI.FileSize, FilesRemaining = objPI.FilesRemaining,
                                        RecCount = objPI.RecCount, Startup = objPI.Startup
                                    });
                                }

                            break;
                        case SupportedDownloadFileTypes.XML:
                            // Same three gates as the screen recording: the dictionary value
                            // matches, the name is in filesList, and the file exists.
                            if (
                                item.Value != null &&
                                item.Value.Equals(messageXmlFileName) &&
                                filesList.Contains(messageXmlFileName)
                            )
                                if (messageXmlFileName != null && File.Exists(messageXmlFileName))
                                {
                                    Interlocked.Increment(ref recFound);
                                    xmlFileFound = true;

                                    var messageXmlFileNameFullSize = new FileInfo(messageXmlFileName).Length;

                                    objPI.FileName = messageXmlFileName;
                                    // item.Value equals messageXmlFileName here because the
                                    // condition above required it, so the reported name does not
                                    // change.
                                    objPI.FileName = item.Value;
                                    objPI.RecCount = recCount;
                                    objPI.FilesRemaining = recCount - recFound;
                                    objPI.FileSize = messageXmlFileNameFullSize;
                                    objPI.Startup = recFound == 1;
                                    objPI.Completed = objPI.FilesRemaining == 0;

                                    lock (ArcStateItems._trackDownloadFileSizeAccumLock)
                                    {
                                        Interlocked.Add(ref ArcStateItems._downloadFileSizeRunningTotal,
                                            objPI.FileSize);
                                    }

                                    localBackgroundWorker.ReportProgress(recFound, new ObjProgressInfo
                                    {
                                        Completed = objPI.Completed, FileName = objPI.FileName,
                                        FileSize = objPI.FileSize, FilesRemaining = objPI.FilesRemaining,
                                        RecCount = objPI.RecCount, Startup = objPI.Startup
                                    });
                                }

                            break;
                        case SupportedDownloadFileTypes.MAF:
                            // filesList membership is tested on the parameter and existence on
                            // item.Value. These are the same string, because the dictionary value
                            // was set from that parameter.
                            if (
                                item.Value != null &&
                                filesList.Contains(messageAttachmentFileName) &&
                                File.Exists(item.Value)
                            )
                            {
                                if (messageAttachmentFileName != null && File.Exists(messageAttachmentFileName))
                                {
                                    Interlocked.Increment(ref recFound);
                                    messageAttachmentFileFound = true;

                                    var messageAttachmentFileSize = new FileInfo(messageAttachmentFileName).Length;

                                    objPI.FileName = messageAttachmentFileName;
                                    objPI.RecCount = recCount;
                                    objPI.FilesRemaining = recCount - recFound;
                                    objPI.FileSize = messageAttachmentFileSize;
                                    objPI.Startup = recFound == 1;
                                    objPI.Completed = objPI.FilesRemaining == 0;

                                    lock (ArcStateItems._trackDownloadFileSizeAccumLock)
                                    {
                                        Interlocked.Add(ref ArcStateItems._downloadFileSizeRunningTotal,
                                            objPI.FileSize);
                                    }

                                    localBackgroundWorker.ReportProgress(recFound, new ObjProgressInfo
                                    {
                                        Completed = objPI.Completed, FileName = objPI.FileName,
                                        FileSize = objPI.FileSize, FilesRemaining = objPI.FilesRemaining,
                                        RecCount = objPI.RecCount, Startup = objPI.Startup
                                    });
                                }
                            }

                            break;
                        case SupportedDownloadFileTypes.ZIP:
                            // No dictionary value check here. A zip name that failed the extension
                            // filter never reaches this case, because it has no ZIP key.
                            if (
                                filesList.Contains(videoCallZipFileName) &&
                                videoCallZipFileName != null && File.Exists(videoCallZipFileName)
                            )
                            {
                                Interlocked.Increment(ref recFound);
                                videoCallZipFileFound = true;

                                var videoCallZipFileNameFullSize = new FileInfo(videoCallZipFileName).Length;

                                objPI.FileName = videoCallZipFileName;
                                objPI.RecCount = recCount;
                                objPI.FilesRemaining = recCount - recFound;
                                objPI.FileSize = videoCallZipFileNameFullSize;
                                objPI.Startup = recFound == 1;
                                objPI.Completed = objPI.FilesRemaining == 0;

                                lock (ArcStateItems._trackDownloadFileSizeAccumLock)
                                {
                                    Interlocked.Add(ref ArcStateItems._downloadFileSizeRunningTotal,
                                        objPI.FileSize);
                                }

                                localBackgroundWorker.ReportProgress(recFound, new ObjProgressInfo
                                {
                                    Completed = objPI.Completed, FileName = objPI.FileName,
                                    FileSize = objPI.FileSize, FilesRemaining = objPI.FilesRemaining,
                                    RecCount = objPI.RecCount, Startup = objPI.Startup
                                });
                            }

                            break;
                    }

                // The fit check receives the current trackIndexItems and its result replaces it.
                // It runs before any file from this record is queued.
                trackIndexItems = VerifyThisWillFitOnISOImage(trackIndexItems, ref listIsoIndexFilesDetails,
                    ref listArchiveDatabaseFields, path);

                // Queued in fixed order: audio, screen recording, XML, attachment, zip. The order
                // does not depend on the dictionary's enumeration order.
                if (audioFileFound)
                    AddFileToImageRepository(audioFileName);

                if (srfFileFound)
                    AddFileToImageRepository(screenRecordingFileName);

                if (xmlFileFound)
                    AddFileToImageRepository(messageXmlFileName);

                if (messageAttachmentFileFound)
                    AddFileToImageRepository(messageAttachmentFileName);

                if (videoCallZipFileFound)
                    AddFileToImageRepository(videoCallZipFileName);
            }
            finally
            {
                Log.LogWrite(
                    $"Exit {MethodBase.GetCurrentMethod().Name}()...{FormatElapsedTime(functionTimer)}");

                // Set in finally, so the ISO writer loop is signalled on every exit, including
                // when an exception escapes the body.
                ArcStateItems.AutoEventIsoWriterCriticalLoop.Set();
            }
        }

        /// <summary>
        /// The second parameter receives the screen recording name and is stored under SRF. Each
        /// name is added only when it is non-empty and its extension, upper-cased, is in
        /// _validFileExtensionsList. For "call.mp3", FileInfo gives ".mp3", which is tested as
        /// ".MP3". The key comes from the parameter position, not from the extension. The
        /// dictionary is fresh from the caller and the five keys are distinct, so Add never meets a
        /// duplicate.
        /// </summary>
        private static void SetSupportedDownloadFileTypeDetails(string audioFileName, string videoFileName,
            string messageXmlFileName, string messageAttachmentFileName, string videoCallZipFileName,
            Dictionary<SupportedDownloadFileTypes, string> fileDictionary)
        {
            if (
                !string.IsNullOrEmpty(audioFileName) &&
                _validFileExtensionsList.Contains(new FileInfo(audioFileName).Extension.ToUpper()))
            {
                Log.LogWrite($"Added {audioFileName} to valid file dictionary...");

                fileDictionary.Add(SupportedDownloadFileTypes.MP3, audioFileName);
            }

            if (
                !string.IsNullOrEmpty(videoFileName) &&
                _validFileExtensionsList.Contains(new FileInfo(videoFileName).Extension.ToUpper()))
            {
                Log.LogWrite($"Added {videoFileName} to valid file dictionary...");

                fileDictionary.Add(SupportedDownloadFileTypes.SRF, videoFileName);
            }

            if (
                !string.IsNullOrEmpty(messageXmlFileName) &&
                _validFileExtensionsList.Contains(new FileInfo(messageXmlFileName).Extension.ToUpper()))
            {
                Log.LogWrite($"Added {messageXmlFileName} to valid file dictionary...");

                fileDictionary.Add(SupportedDownloadFileTypes.XML, messageXmlFileName);
            }

            if (
                !string.IsNullOrEmpty(messageAttachmentFileName) &&
                _validFileExtensionsList.Contains(new FileInfo(messageAttachmentFileName).Extension.ToUpper()))
            {
                Log.LogWrite($"Added {messageAttachmentFileName} to valid file dictionary...");

                fileDictionary.Add(SupportedDownloadFileTypes.MAF, messageAttachmentFileName);
            }

            if (
                !string.IsNullOrEmpty(videoCallZipFileName) &&
                _validFileExtensionsList.Contains(new FileInfo(videoCallZipFileName).Extension.ToUpper()))
            {
                Log.LogWrite($"Added {videoCallZipFileName} to valid file dictionary...");

                fileDictionary.Add(SupportedDownloadFileTypes.ZIP, videoCallZipFileName);
            }

            Log.LogWrite("========================================================================================");
            Log.LogWrite("Start dump fileDictionary files list...");
            Log.LogWrite("========================================================================================");

            // Any error while dumping the dictionary to the log is swallowed, so logging cannot
            // stop the build.
            try
            {
                Log.LogWrite($"fileDictionary count: '{fileDictionary.Count}'");

                fileDictionary.ToList().ForEach(i =>
                {
                    Log.LogWrite(
                        $"Key: '{i.Key}' Value: '{i.Value}'");
                });
            }
            catch
            {
            }

            Log.LogWrite("========================================================================================");
            Log.LogWrite("End dump fileDictionary files list...");
            Log.LogWrite("========================================================================================");
        }

        /// <summary>
        /// Handles one message record. Unlike the call path, the candidate files come from the
        /// optional lists, which are passed only when messageFiles is true. With messageFiles false
        /// the dictionary stays empty, nothing is counted or queued, and only the fit check and
        /// logging run. messageAttachmentFileName is written to the log only.
        /// </summary>
        private void AddDownloadedMessageFileToISOBuildList(int recCount, ref int recFound, ref int trackIndexItems,
            ref List<FileImageInfo.ISOIndexFileDetails> listIsoIndexFilesDetails,
            ref List<FileImageInfo.ArchiveDatabaseFields> listArchiveDatabaseFields,
            ObjProgressInfo objPI, string path, string messageXmlFileName, string messageAttachmentFileName,
            BackgroundWorker localBackgroundWorker, List<string> xmlDefnRelatedMessagesByMessageId = null,
            List<string> xmlDefnMessageAttachmentsByMessageId = null,
            List<string> xmlDefnMessageContentSupByMessageId = null,
            List<string> xmlDefnMessageCategoriesLinksByMessageId = null,
            List<string> messageAttachmentFilesByMessageId = null, bool messageFiles = false)
        {
            var functionTimer = new Stopwatch();
            functionTimer.Start();

            Log.LogWrite($"Enter {MethodBase.GetCurrentMethod().Name}()...");

            try
            {
                Log.LogWrite($"messageXmlFileName : '{messageXmlFileName}'");
                Log.LogWrite($"messageAttachmentFileName : '{messageAttachmentFileName}'");

                var xmlFileFound = false;
                var messageAttachmentFileFound = false;

                // Keyed by full path with the type as value, so any number of XML and attachment
                // files can be held. The same path can never appear twice.
                var fileDictionary = new Dictionary<string, SupportedDownloadFileTypes>();
                // Sums every file found for this message, including files already on the image,
                // and is used only for the log line below.
                var totalMessageContentSize = 0L;
                SetSupportedDownloadMessageFileTypeDetails(fileDictionary, messageFiles,
                    messageXmlFileName,
                    xmlDefnRelatedMessagesByMessageId,
                    xmlDefnMessageAttachmentsByMessageId,
                    xmlDefnMessageContentSupByMessageId,
                    xmlDefnMessageCategoriesLinksByMessageId,
                    messageAttachmentFilesByMessageId);

                var fileImageInfo = ObjFileImageInfo;

                // Same snapshot as in the call path. A null ObjFileImageInfo leaves it empty, so
                // no message file can pass the membership test.
                var filesList = fileImageInfo == null ? new List<string>() : fileImageInfo.PathsAndFileNames.ToList();
                foreach (var item in fileDictionary)
                    switch (item.Value)
                    {
                        case SupportedDownloadFileTypes.XML:
                            // A path counts only if it is non-null, among the image's known paths
                            // and present on disk.
                            if (
                                item.Key != null &&
                                filesList.Contains(item.Key) &&
                                File.Exists(item.Key)
                            )
                            {
                                Interlocked.Increment(ref recFound);
                                xmlFileFound = true;

                                var messageXmlFileNameFullSize = new FileInfo(item.Key).Length;

                                // Interlocked works on the local variable here. Unlike the shared
                                // running total, this sum is not reduced for files already on the
                                // image.
                                Interlocked.Add(ref totalMessageContentSize, messageXmlFileNameFullSize);

                                objPI.FileName = item.Key;
                                objPI.RecCount = recCount;
                                objPI.FilesRemaining = recCount - recFound;
                                objPI.FileSize = messageXmlFileNameFullSize;
                                objPI.Startup = recFound == 1;
                                objPI.Completed = objPI.FilesRemaining == 0;

                                lock (ArcStateItems._trackDownloadFileSizeAccumLock)
                                {
                                    // Each record of a message looks up the same files; one
                                    // already on this image is counted once.
                                    if (!_imageRepository.Items.Any(i => i.FullName.Equals(item.Key)))
                                        Interlocked.Add(ref ArcStateItems._downloadFileSizeRunningTotal,
                                            objPI.FileSize);
                                }

                                localBackgroundWorker.ReportProgress(recFound, new ObjProgressInfo
                                {
                                    Completed = objPI.Completed, FileName = objPI.FileName,
                                    FileSize = objPI.FileSize, FilesRemaining = objPI.FilesRemaining,
                                    RecCount = objPI.RecCount, Startup = objPI.Startup
                                });
                            }

                            break;
                        case SupportedDownloadFileTypes.MAF:
                            if (
                                item.Key != null &&
                                filesList.Contains(item.Key) &&
                                File.Exists(item.Key)
                            )
                            {
                                Interlocked.Increment(ref recFound);
                                messageAttachmentFileFound = true;

                                var messageAttachmentFileSize = new FileInfo(item.Key).Length;

                                Interlocked.Add(ref totalMessageContentSize, messageAttachmentFileSize);

                                objPI.FileName = item.Key;
                                objPI.RecCount = recCount;
                                objPI.FilesRemaining = recCount - recFound;
                                objPI.FileSize = messageAttachmentFileSize;
                                objPI.Startup = recFound == 1;
                                objPI.Completed = objPI.FilesRemaining == 0;

                                lock (ArcStateItems._trackDownloadFileSizeAccumLock)
                                {
                                    // Each record of a message looks up the same files; one
                                    // already on this image is counted once.
                                    if (!_imageRepository.Items.Any(i => i.FullName.Equals(item.Key)))
                                        Interlocked.Add(ref ArcStateItems._downloadFileSizeRunningTotal,
                                            objPI.FileSize);
                                }

                                localBackgroundWorker.ReportProgress(recFound, new ObjProgressInfo
                                {
                                    Completed = objPI.Completed, FileName = objPI.FileName,
                                    FileSize = objPI.FileSize, FilesRemaining = objPI.FilesRemaining,
                                    RecCount = objPI.RecCount, Startup = objPI.Startup
                                });
                            }

                            break;
                    }

                // The "#,#" format groups thousands by the current culture, so 1234567 prints as
                // "1,234,567" in an English culture. A zero total prints as an empty string.
                Log.LogWrite($"Size of message content: '{totalMessageContentSize.ToString("#,#")}'");
                Log.LogWrite(
                    $"Running total filesize: '{ArcStateItems._downloadFileSizeRunningTotal.ToString("#,#")}'");

                // The message fit check also receives the dictionary, so it can see every
                // candidate path, not only those that passed the checks above.
                trackIndexItems = VerifyThisMessageWillFitOnISOImage(trackIndexItems, ref listIsoIndexFilesDetails,
                    ref listArchiveDatabaseFields, path, fileDictionary);

                Log.LogWrite("========================================================================================");
                Log.LogWrite("Start dump isoIndexFileDetailsWorker files list - in progress after...");
                Log.LogWrite("========================================================================================");

                // Logs the index entries after the fit check, with errors swallowed so that
                // logging cannot stop the build.
                try
                {
                    Log.LogWrite($"listIsoIndexFilesDetails count: '{listIsoIndexFilesDetails.Count}'");

                    Action<string> logFileNamesUtilityAction = LogFileNamesUtilityAction();

                    listIsoIndexFilesDetails.ToList().ForEach(i =>
                    {
                        // Each entry is logged by its attachment name, or by its XML name when the
                        // attachment name is null or empty.
                        logFileNamesUtilityAction($"{(string.IsNullOrEmpty(i.MessageAttachmentFileName) ? i.MessagesXmlFileName : i.MessageAttachmentFileName)}");
                    });
                }
                catch
                {
                }

                Log.LogWrite(
                    "========================================================================================");
                Log.LogWrite("End dump isoIndexFileDetailsWorker files list - in progress after...");
                Log.LogWrite(
                    "========================================================================================");

                // When any XML entry passed its checks, every name in the four XML lists is
                // queued, including names that were not found on disk or not in filesList.
                if (xmlFileFound)
                {
                    if (xmlDefnRelatedMessagesByMessageId != null)
                        foreach (var imageFile in xmlDefnRelatedMessagesByMessageId)
                            AddFileToImageRepository(imageFile);

                    if (xmlDefnMessageAttachmentsByMessageId != null)
                        foreach (var imageFile in xmlDefnMessageAttachmentsByMessageId)
                            AddFileToImageRepository(imageFile);

                    if (xmlDefnMessageContentSupByMessageId != null)
                        foreach (var imageFile in xmlDefnMessageContentSupByMessageId)
                            AddFileToImageRepository(imageFile);

                    if (xmlDefnMessageCategoriesLinksByMessageId != null)
                        foreach (var imageFile in xmlDefnMessageCategoriesLinksByMessageId)
                            AddFileToImageRepository(imageFile);

                    // The main XML file is queued on its own only when it is the single XML
                    // dictionary entry. When there are related XML files, it is left to the lists above.
                    if (
                        !string.IsNullOrEmpty(messageXmlFileName) &&
                        fileDictionary.Count(i => i.Value == SupportedDownloadFileTypes.XML) == 1
                    )
                    {
                        AddFileToImageRepository(messageXmlFileName);
                    }
                }

                // Likewise, one found attachment causes every name in the attachment list to be
                // queued.
                if (messageAttachmentFileFound)
                {
                    if (messageAttachmentFilesByMessageId != null)
                    {
                        foreach (var imageFile in messageAttachmentFilesByMessageId)
                        {
                            AddFileToImageRepository(imageFile);
                        }
                    }
                }
            }
            finally
            {
                Log.LogWrite(
                    $"Exit {MethodBase.GetCurrentMethod().Name}()...{FormatElapsedTime(functionTimer)}");

                // Signalled in finally, as in the call path, so the writer loop is woken even when
                // an exception escapes.
                ArcStateItems.AutoEventIsoWriterCriticalLoop.Set();
            }
        }

        /// <summary>
        /// Fills the caller's dictionary in a fixed list order: related messages, attachment
        /// definitions, supplementary content, category links, attachment files and then the main
        /// XML. The first list to add a path decides its type. A later duplicate is only logged.
        /// For example, a path in both the related list and the attachment files list stays XML.
        /// </summary>
        private static void SetSupportedDownloadMessageFileTypeDetails(
            Dictionary<string, SupportedDownloadFileTypes> fileDictionary, bool messageFiles = false,
            string messageXmlFileName = null,
            List<string> xmlDefnRelatedMessagesByMessageId = null,
            List<string> xmlDefnMessageAttachmentsByMessageId = null,
            List<string> xmlDefnMessageContentSupByMessageId = null,
            List<string> xmlDefnMessageCategoriesLinksByMessageId = null,
            List<string> messageAttachmentFilesByMessageId = null)
        {
            // Nothing is added unless messageFiles is true, and the early return also skips the
            // dictionary dump.
            if (!messageFiles) return;
            if (
                xmlDefnRelatedMessagesByMessageId != null &&
                xmlDefnRelatedMessagesByMessageId.Any()
            )
            {
                // A repeated path within one list, or across lists, is kept once. The repeat is
                // only logged.
                foreach (var associatedMessageXmlFile in xmlDefnRelatedMessagesByMessageId)
                {
                    var status = fileDictionary.ContainsKey(associatedMessageXmlFile);
                    if (status.Equals(false))
                    {
                        fileDictionary.Add(associatedMessageXmlFile, SupportedDownloadFileTypes.XML);
                    }
                    else
                    {
                        Log.LogWrite($"Unable to add {associatedMessageXmlFile} to valid file dictionary...");
                    }
                }
            }

            if (
                xmlDefnMessageAttachmentsByMessageId != null &&
                xmlDefnMessageAttachmentsByMessageId.Any()
            )
            {
                foreach (var xmlDefnMessageAttachmentByMessageId in xmlDefnMessageAttachmentsByMessageId)
                {
                    var status = fileDictionary.ContainsKey(xmlDefnMessageAttachmentByMessageId);
                    if (status.Equals(false))
                    {
                        // Attachment definition files are XML documents and are tagged XML. Only
                        // the names in messageAttachmentFilesByMessageId are tagged MAF.
                        fileDictionary.Add(xmlDefnMessageAttachmentByMessageId, SupportedDownloadFileTypes.XML);
                    }
                    else
                    {
                        Log.LogWrite($"Unable to add {xmlDefnMessageAttachmentByMessageId} to valid file dictionary...");
                    }
                }
            }

            if (
                xmlDefnMessageContentSupByMessageId != null &&
                xmlDefnMessageContentSupByMessageId.Any()
            )
            {
                foreach (var xmlDefnMessageContentSupByMessage in xmlDefnMessageContentSupByMessageId)
                {
                    var status = fileDictionary.ContainsKey(xmlDefnMessageContentSupByMessage);
                    if (status.Equals(false))
                    {
                        fileDictionary.Add(xmlDefnMessageContentSupByMessage, SupportedDownloadFileTypes.XML);
                    }
                    else
                    {
                        Log.LogWrite($"Unable to add {xmlDefnMessageContentSupByMessage} to valid file dictionary...");
                    }
                }
            }

            if (
                xmlDefnMessageCategoriesLinksByMessageId != null &&
                xmlDefnMessageCategoriesLinksByMessageId.Any()
            )
            {
                foreach (var xmlDefnMessageCategoriesLinkByMessage in xmlDefnMessageCategoriesLinksByMessageId)
                {
                    var status = fileDictionary.ContainsKey(xmlDefnMessageCategoriesLinkByMessage);
                    if (status.Equals(false))
                    {
                        fileDictionary.Add(xmlDefnMessageCategoriesLinkByMessage, SupportedDownloadFileTypes.XML);
                    }
                    else
                    {
                        Log.LogWrite(
                            $"Unable to add {xmlDefnMessageCategoriesLinkByMessage} to valid file dictionary...");
                    }
                }
            }

            if (
                messageAttachmentFilesByMessageId != null &&
                messageAttachmentFilesByMessageId.Any()
            )
            {
                foreach (var messageAttachmentFileByMessage in messageAttachmentFilesByMessageId)
                {
                    var status = fileDictionary.ContainsKey(messageAttachmentFileByMessage);
                    if (status.Equals(false))
                    {
                        // These are the only MAF entries. The caller queues them as a group when
                        // any one of them is found.
                        fileDictionary.Add(messageAttachmentFileByMessage, SupportedDownloadFileTypes.MAF);
                    }
                    else
                    {
                        Log.LogWrite($"Unable to add {messageAttachmentFileByMessage} to valid file dictionary...");
                    }
                }
            }

            // The main file is added only when its name contains _messagesXmlFileName, compared
            // without regard to case. A name already added from a related list is skipped.
            if (
                !string.IsNullOrEmpty(messageXmlFileName) &&
                !fileDictionary.ContainsKey(messageXmlFileName) &&
                messageXmlFileName.ToUpper().Contains(_messagesXmlFileName.ToUpper())
            )
            {
                fileDictionary.Add(messageXmlFileName, SupportedDownloadFileTypes.XML);
            }

            Log.LogWrite("========================================================================================");
            Log.LogWrite("Start dump fileDictionary files list...");
            Log.LogWrite("========================================================================================");

            try
            {
                Log.LogWrite($"fileDictionary count: '{fileDictionary.Count}'");

                // Logs how many entries carry the MAF tag, so the attachment share of the total
                // shows in the log.
                Log.LogWrite(
                    $"fileDictionary attached file count: '{fileDictionary.Where(i => i.Value.Equals(SupportedDownloadFileTypes.MAF)).ToList().Count}'");

                fileDictionary.ToList().ForEach(i =>
                {
                    Log.LogWrite(
                        $"Key: '{i.Key}' Value: '{i.Value}'");
                });
            }
            catch
            {
            }

            Log.LogWrite("========================================================================================");
            Log.LogWrite("End dump fileDictionary files list...");
            Log.LogWrite("========================================================================================");
        }
    }
}
