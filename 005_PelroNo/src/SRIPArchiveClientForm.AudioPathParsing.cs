/*
 * Splits downloaded index entries into audio entries (non-empty ExtensionId) and message entries
 * (empty ExtensionId), then checks each audio file on disk and queues the ones that pass for the
 * ISO build. The two static Create methods each return the filtered index list and pass the
 * related database records back through an out parameter. ParseAudioPathsAndFileNames takes the
 * audio pair of lists and expects them to line up by position. It adds accepted entries to the
 * caller's worker lists under ArcStateItems._modifyIndexDataListLock, counts hash failures in
 * ArcStateItems._invalidHashCount, and stops early when the BackgroundWorker has a cancel pending.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using static PelroNo.FileImageInfo;

namespace PelroNo
{
    public partial class SRIPArchiveClientForm : Form
    {
        #region CreateLocalISOIndexFileDetailsListAudioList(...)
        /// <summary>
        /// Process the localISOIndexFileDetailsListMP3 list.
        /// </summary>
        /// <param name="localISOIndexFileDetailsList"></param>
        /// <param name="localArchiveDatabaseFieldsList"></param>
        /// <param name="localArchiveDatabaseFieldsListAudio"></param>
        /// <returns></returns>
        private static List<ISOIndexFileDetails> CreateLocalISOIndexFileDetailsListAudioList(
            List<ISOIndexFileDetails> localISOIndexFileDetailsList,
            IEnumerable<ArchiveDatabaseFields> localArchiveDatabaseFieldsList,
            out List<ArchiveDatabaseFields> localArchiveDatabaseFieldsListAudio
        )
        {
            // The stopwatch starts before the entry log line, and the finally block reports the
            // elapsed time whether the method returns or throws.
            var sw = new Stopwatch();
            sw.Start();
            Log.LogWrite($"Enter {MethodBase.GetCurrentMethod().Name}()...");

            try
            {
                // Retrieve the audio file list
                List<ISOIndexFileDetails> localISOIndexFileDetailsListAudio =
                    (from i in localISOIndexFileDetailsList
                     where !i.ExtensionId.Equals(Guid.Empty)
                     select i).ToList();

                Log.LogWrite("========================================================================================");
                Log.LogWrite("Start dump localISOIndexFileDetailsListAudio files list...");
                Log.LogWrite("========================================================================================");
                // The dump sits in its own try with an empty catch, so a logging failure cannot
                // stop the method; the filtered list is already complete by this point.
                try
                {
                    Log.LogWrite($"localISOIndexFileDetailsListAudio count (updated): '{ localISOIndexFileDetailsListAudio.Count }'");
                    // The logging action is fetched once and reused for each entry rather than
                    // rebuilt per file name.
                    Action<string> logFileNamesUtilityAction = LogFileNamesUtilityAction();
                    localISOIndexFileDetailsListAudio.ToList().ForEach(i =>
                    {
                        logFileNamesUtilityAction(i.RecordedFileName);
                    });
                }
                catch {}
                Log.LogWrite("========================================================================================");
                Log.LogWrite("End dump localISOIndexFileDetailsListAudio files list...");
                Log.LogWrite("========================================================================================");

                // Bring back a new updated localArchiveDatabaseFieldsListAudio 
                localArchiveDatabaseFieldsListAudio =
                    localISOIndexFileDetailsListAudio
                    .SelectMany(indexFileDetails =>
                        (from archiveDatabaseFields in localArchiveDatabaseFieldsList
                         where
                            archiveDatabaseFields.MP3DownLoadPathAndFileName == indexFileDetails.RecordedFileName
                         select archiveDatabaseFields)).ToList();

                // The list just built joins on exact, case-sensitive equality between
                // MP3DownLoadPathAndFileName and RecordedFileName, in index-list order. An index
                // entry with no matching record adds nothing, and one with two matching records
                // adds both, so the two result lists only have equal length when each entry
                // matches exactly once.
                Log.LogWrite("========================================================================================");
                Log.LogWrite("Start dump localArchiveDatabaseFieldsListAudio files list...");
                Log.LogWrite("========================================================================================");
                try
                {
                    Log.LogWrite($"localArchiveDatabaseFieldsListAudio count (updated): '{ localArchiveDatabaseFieldsListAudio.Count }'");
                    Action<string> logFileNamesUtilityAction = LogFileNamesUtilityAction();
                    localArchiveDatabaseFieldsListAudio.ToList().ForEach(i =>
                    {
                        logFileNamesUtilityAction(i.MP3DownLoadPathAndFileName);
                    });
                }
                catch {}
                Log.LogWrite("========================================================================================");
                Log.LogWrite("End dump localArchiveDatabaseFieldsListAudio files list...");
                Log.LogWrite("========================================================================================");

                // Example: index entries with ExtensionIds {G1, Empty, G2} give a returned list
                // holding the first and third entries, while the out parameter holds whatever
                // records matched their recorded file names.
                return localISOIndexFileDetailsListAudio;
            }
            finally
            {
                Log.LogWrite($"Exit {MethodBase.GetCurrentMethod().Name}()...{FormatElapsedTime(sw)}");
            }
        }
        #endregion // CreateLocalISOIndexFileDetailsListAudioList(...)

        #region CreateLocalISOIndexFileDetailsListMessagesList(...)
        /// <summary>
        /// Process the localISOIndexFileDetailsListMP3 list.
        /// </summary>
        /// <param name="localISOIndexFileDetailsList"></param>
        /// <param name="localArchiveDatabaseFieldsList"></param>
        /// <param name="localArchiveDatabaseFieldsListMessages"></param>
        /// <returns></returns>
        private static List<ISOIndexFileDetails> CreateLocalISOIndexFileDetailsListMessagesList(
            List<ISOIndexFileDetails> localISOIndexFileDetailsList,
            IEnumerable<ArchiveDatabaseFields> localArchiveDatabaseFieldsList,
            out List<ArchiveDatabaseFields> localArchiveDatabaseFieldsListMessages
        )
        {
            // Same timing and entry/exit logging pattern as the audio method; the exit line is
            // written from the finally block.
            Stopwatch sw = new Stopwatch();
            sw.Start();
            Log.LogWrite($"Enter {MethodBase.GetCurrentMethod().Name}()...");
            try
            {
                // Retrieve the messages file list
                List<ISOIndexFileDetails> localISOIndexFileDetailsListMessages =
                    (from i in localISOIndexFileDetailsList
                     where i.ExtensionId.Equals(Guid.Empty)
                     select i).ToList();

                Log.LogWrite("========================================================================================");
                Log.LogWrite("Start dump localISOIndexFileDetailsListMessages files list...");
                Log.LogWrite("========================================================================================");
                try
                {
                    // The count is logged before the per-file dump so it still appears if the dump
                    // throws partway through.
                    Log.LogWrite($"localISOIndexFileDetailsListMessages count (updated): '{ localISOIndexFileDetailsListMessages.Count }'");
                    Action<string> logFileNamesUtilityAction = LogFileNamesUtilityAction();
                    localISOIndexFileDetailsListMessages.ToList().ForEach(i =>
                    {
                        // Message entries log their XML file name, fall back to the attachment
                        // file name when that is null or empty, and log an empty string when both
                        // are missing.
                        logFileNamesUtilityAction(
                            !string.IsNullOrEmpty(i.MessagesXmlFileName)
                                    ? i.MessagesXmlFileName
                                    : !string.IsNullOrEmpty(i.MessageAttachmentFileName)
                                            ? i.MessageAttachmentFileName
                                            : string.Empty);
                    });
                }
                catch { }
                Log.LogWrite("========================================================================================");
                Log.LogWrite("End dump localISOIndexFileDetailsListMessages files list...");
                Log.LogWrite("========================================================================================");

                // Bring back a new updated localArchiveDatabaseFieldsListMessages 
                localArchiveDatabaseFieldsListMessages =
                    (from archiveDatabaseFields in localArchiveDatabaseFieldsList.ToList()
                     where archiveDatabaseFields.CallId.Equals(0)
                     select archiveDatabaseFields).ToList();

                // Unlike the audio method, the records just selected are not joined to the index
                // entries: every record whose CallId equals zero is taken, in source order,
                // regardless of which message entries were found.
                Log.LogWrite("========================================================================================");
                Log.LogWrite("Start dump localArchiveDatabaseFieldsListMessages files list...");
                Log.LogWrite("========================================================================================");
                try
                {
                    Log.LogWrite($"localArchiveDatabaseFieldsListMessages count (updated): '{ localArchiveDatabaseFieldsListMessages.Count }'");
                    Action<string> logFileNamesUtilityAction = LogFileNamesUtilityAction();
                    localArchiveDatabaseFieldsListMessages.ToList().ForEach(i =>
                    {
                        logFileNamesUtilityAction(
                            !string.IsNullOrEmpty(i.MessagesXmlDownLoadPathAndFileName)
                                    ? i.MessagesXmlDownLoadPathAndFileName
                                    : !string.IsNullOrEmpty(i.MessageAttachmentDownLoadPathAndFileName)
                                            ? i.MessageAttachmentDownLoadPathAndFileName
                                            : string.Empty);
                    });
                }
                catch { }
                Log.LogWrite("========================================================================================");
                Log.LogWrite("End dump localArchiveDatabaseFieldsListMessages files list...");
                Log.LogWrite("========================================================================================");

                // Returns only the index entries with an empty ExtensionId; the caller receives
                // the CallId-zero records through the out parameter.
                return localISOIndexFileDetailsListMessages;
            }
            finally
            {
                Log.LogWrite($"Exit {MethodBase.GetCurrentMethod().Name}()...{FormatElapsedTime(sw)}");
            }
        }
        #endregion // CreateLocalISOIndexFileDetailsListMessagesList(...)

        #region ParseAudioPathsAndFileNames(...)
        /// <summary>
        /// Filter and process the source path and/or files list.
        /// </summary>
        private void ParseAudioPathsAndFileNames(
            int recCount,
            ref int recFound,
            ref int trackIndexItems,
            ref List<ISOIndexFileDetails> isoIndexFileDetailsWorker,
            ref List<ArchiveDatabaseFields> archiveDatabaseFieldsWorker,
            BackgroundWorker localBackgroundWorker,
            List<ArchiveDatabaseFields> localArchiveDatabaseFieldsListAudio,
            List<ISOIndexFileDetails> localISOIndexFileDetailsListAudio,
            ObjProgressInfo objPI
        )
        {
            // Elapsed time is logged in the finally block, so it is also written when the loop
            // returns early on cancellation.
            var sw = new Stopwatch();
            sw.Start();
            Log.LogWrite($"Enter {MethodBase.GetCurrentMethod().Name}()...");
            try
            {
                // Build list of path and file names 
                Action<string> logFileNamesUtilityAction = LogFileNamesUtilityAction();
                // The paths are taken from the database records, not from the index entries, so
                // the loop walks the record list.
                List<string> localMP3PathAndFileNames = (from mp3 in localArchiveDatabaseFieldsListAudio
                                                         select mp3.MP3DownLoadPathAndFileName).ToList();
                // The record count, not the index-entry count, bounds the loop; position i in the
                // path list matches position i in the record list.
                int count = localArchiveDatabaseFieldsListAudio.Count;

                Log.LogWrite("==========================================================================================");
                Log.LogWrite($"MP3 file count count: {count}");
                Log.LogWrite($"localMP3PathAndFileNames count: {localMP3PathAndFileNames.Count}");
                Log.LogWrite($"localArchiveDatabaseFieldsListMP3Files count: {localArchiveDatabaseFieldsListAudio.Count}");
                Log.LogWrite($"localISOIndexFileDetailsListMP3Files count: {localISOIndexFileDetailsListAudio.Count}");
                Log.LogWrite("========================================================================================");
                Log.LogWrite("Start dump MP3, SRF & ZIP files list...");
                Log.LogWrite("========================================================================================");
                try
                {
                    // Passing the action as a method group logs each path in list order.
                    localMP3PathAndFileNames.ForEach(logFileNamesUtilityAction);
                }
                catch { }
                Log.LogWrite("========================================================================================");
                Log.LogWrite("End dump MP3, SRF & ZIP files list...");
                Log.LogWrite("========================================================================================");

                // ctr is the shared position into both audio lists and advances once per record,
                // including the index CSV and bad-extension skips, so it stays in step with i.
                var ctr = 0;
                // Each pass increments ctr exactly once, on the skip branches and at the bottom,
                // so ctr equals i whenever it is used to read both lists.
                for (var i = 0; i < count; i++)
                {
                    // Check whether there is a cancel pending
                    if (localBackgroundWorker.CancellationPending)
                    {
                        // Returning here leaves whatever was already added to the worker lists in
                        // place.
                        return;
                    }
                    // Both flags reset for each record; either one being true later bypasses the
                    // MD5 check.
                    var showEncryptedString = false;
                    var showZippedContent = false;
                    
                    // This name drives only the skip tests and is passed on as the file name; the
                    // on-disk path is read from the record below.
                    var localMP3FileName = localMP3PathAndFileNames[i];

                    // Check if this the indexd file and skip if it is...
                    if (localMP3FileName.Contains(ArcStateItems._indexCsvFileName))
                    {
                        // The index CSV is excluded from the ISO list, but ctr still advances to
                        // keep position with i.
                        Interlocked.Increment(ref ctr);
                        continue;
                    }

                    // Check the file extension 
                    string ext = new FileInfo(localMP3FileName).Extension.ToUpper();
                    // Example: a path ending "call.mp3" gives ".MP3", which must appear in
                    // _audioExtensionList; any other extension is logged and skipped with ctr
                    // advanced.
                    if (!_audioExtensionList.Contains(ext))
                    {
                        Log.LogWrite($"'{localMP3FileName}' has an extension that is not in the valid audio extension list...");
                        Interlocked.Increment(ref ctr);
                        continue;
                    }

                    // The same ctr position is read from the record list here and from the
                    // index-entry list below, so a record and its index entry must sit at the same
                    // position.
                    var localArchiveDatabaseFieldsOnDiskAudioFilePath = localArchiveDatabaseFieldsListAudio[ctr].MP3DownLoadPathAndFileName;
                    var localArchiveDatabaseFieldsOnDiskScreenCaptureFilePath = localArchiveDatabaseFieldsListAudio[ctr].ScreenRecordingDownLoadPathAndFileName;
                    var localVideoCallZipFilePath = localArchiveDatabaseFieldsListAudio[ctr].VideoCallZipFileDownLoadPathAndFileName;

                    // Both message paths stay empty for audio records; they are passed on so the
                    // build call has the same shape as for messages.
                    var localMessagesXmlDownLoadPathAndFileName = string.Empty;
                    var localMessageAttachmentDownLoadPathAndFileName = string.Empty;

                    // The size and encryption checks run only when the audio path is set and the
                    // file exists; otherwise the flags stay false and the hash check decides.
                    if (localArchiveDatabaseFieldsOnDiskAudioFilePath != null)
                    {
                        if (File.Exists(localArchiveDatabaseFieldsOnDiskAudioFilePath))
                        {
                            // Check for zero byte sized file. (FOR MP3 & SRF ONLY!)
                            var fileLength = new FileInfo(localArchiveDatabaseFieldsOnDiskAudioFilePath).Length;
                            // A zero-length file counts as a problem only when the index says the
                            // call has a duration above zero. The record is reported but not
                            // skipped; it still goes on to the hash check.
                            if (fileLength < 1 && localISOIndexFileDetailsListAudio[ctr].Duration > 0)
                            {
                                Log.LogWrite($"!!**************!! {localArchiveDatabaseFieldsOnDiskAudioFilePath} is a zero byte file");
                                ZeroByteFilesHandler(localISOIndexFileDetailsListAudio[ctr].CallID, localArchiveDatabaseFieldsOnDiskAudioFilePath);
                            }

                            // Check for encrypted file
                            if (Path.GetExtension(localArchiveDatabaseFieldsOnDiskAudioFilePath.ToUpper()).Equals(".MP3E"))
                            {
                                // An .MP3E extension (matched after upper-casing, so ".mp3e" also
                                // qualifies) marks the file as encrypted, so its stored hash is
                                // not checked.
                                Log.LogWrite($"!!**************!! {localArchiveDatabaseFieldsOnDiskAudioFilePath} is an encrypted file");
                                showEncryptedString = true;
                            }
                        }
                    }

                    // Check for a zipped file
                    if (!string.IsNullOrEmpty(localVideoCallZipFilePath))
                    {
                        // Any non-empty zip path marks the record as zipped; the zip file's
                        // existence is not checked here.
                        Log.LogWrite($"!!%%%%%%%%%%%%%%!! {localVideoCallZipFilePath} is a ZIP file");
                        showZippedContent = true;
                    }

                    // Grab the possible valid MD5 value - (Not necessaily valid, as we need to decompress if ZIP file)
                    var localMp3Md5Hash = localISOIndexFileDetailsListAudio[ctr].Md5Hash;

                    // Grab the file used for the MD5 hash calc.
                    var localMp3Md5HashFileName = string.IsNullOrEmpty(localMessageAttachmentDownLoadPathAndFileName)
                                                    ? localArchiveDatabaseFieldsOnDiskAudioFilePath
                                                    : localMessageAttachmentDownLoadPathAndFileName;

                    // Check for a valid MD5 hash value
                    var isValidMd5Hash =
                        showZippedContent
                        || showEncryptedString
                        || ValidatedHashValue(
                                localMp3Md5HashFileName,
                                localMp3Md5Hash
                           );

                    // Because the attachment path is always empty in this method, the hash file is
                    // always the on-disk audio path. Example: not zipped, not encrypted, stored
                    // hash H, so ValidatedHashValue(audio path, H) decides acceptance; a zipped or
                    // encrypted record is accepted without calling it.
                    if (isValidMd5Hash)
                    {
                        // Transfer to the worker ref variable lists
                        lock (ArcStateItems._modifyIndexDataListLock)
                        {
                            // The lock guards the shared worker lists; the index entry and its
                            // record are added together so the two lists stay paired by position.
                            isoIndexFileDetailsWorker.Add(localISOIndexFileDetailsListAudio[ctr]);
                            archiveDatabaseFieldsWorker.Add(localArchiveDatabaseFieldsListAudio[ctr]);
                        }

                        // The loop index i is passed along with the worker lists by ref, so the
                        // build step sees the entries just added and can update recFound and
                        // trackIndexItems.
                        AddDownloadedFileToISOBuildList(
                            recCount,
                            ref recFound,
                            ref trackIndexItems,
                            ref isoIndexFileDetailsWorker,
                            ref archiveDatabaseFieldsWorker,
                            objPI,
                            i,
                            localMP3FileName,
                            localArchiveDatabaseFieldsOnDiskAudioFilePath,
                            localArchiveDatabaseFieldsOnDiskScreenCaptureFilePath,
                            localMessagesXmlDownLoadPathAndFileName,
                            localMessageAttachmentDownLoadPathAndFileName,
                            localVideoCallZipFilePath,
                            localBackgroundWorker);
                    }
                    else
                    {
                        // A rejected record is logged and counted in the shared invalid-hash total
                        // with Interlocked, and nothing is added to the worker lists.
                        Log.LogWrite("******* MD5 Hash invalid - see above. *******");
                        Interlocked.Increment(ref ArcStateItems._invalidHashCount);
                    }
                    // This increment runs for both accepted and rejected records; without it ctr
                    // would fall behind i and later reads would take the wrong positions.
                    Interlocked.Increment(ref ctr);
                }
            }
            finally
            {
                Log.LogWrite($"Exit {MethodBase.GetCurrentMethod().Name}()...{FormatElapsedTime(sw)}");
            }
        }
        #endregion // ParseAudioPathsAndFileNames(...)
    }
}
