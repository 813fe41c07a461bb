/*
 * Starts the asynchronous downloads that fill the archive and records each finished file in the
 * FileImageInfo that DoWork writes out. Each processor loops over one kind of item (screen
 * recordings, video call zip files, or message attachments). For every item it waits for a free
 * download slot, builds a DownLoadFileObject and starts a WebClient download that hands that
 * object to the completion handler. It counts the download as started, or as one fewer expected
 * file if it could not start. StoreFileDownLoadResults turns a finished download into paths and
 * into index and archive rows. DoWork then hands the collected FileImageInfo to
 * SRIPISOWriterUtilities to produce the ISO image and the server records.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using PelroNo;
using ArchiveWebRefClassic = PelroNo.ArchiveWebRefClassic;

namespace GarmeTor
{
    partial class Program
    {
        /// <summary>
        /// The objects handed from a download's start to its completion handler.
        /// </summary>
        public partial class DownLoadFileObject
        {
            public int _recCount;
            /// <summary>
            /// A sequence number taken from the processor's running count when the object is built.
            /// The first item after a count of 7 gets 8.
            /// </summary>
            public int _totalWeDownloadedSuccessfully;
            /// <summary>
            /// Which of _rc, _srfa, _vczf and _ma are set tells what the download is: a call, its
            /// screen recording, its video call zip file, or a message attachment.
            /// </summary>
            public ArchiveWebRefClassic.RecordedCalls _rc;
            public FileImageInfo _objFII;
            public string _downLoadPath;
            public string _recordingLinkURL;
            public ArchiveWebRefClassic.ScreenRecordingForArchival _srfa;
            public VideoCallZipFile _vczf;
            public ArchiveWebRefClassic.MessageAttachment _ma;

            /// <summary>
            /// Enters a downloaded file in the archive: its path (and that of the call's screen
            /// recording and video call file) in PathsAndFileNames, and its rows in the index and
            /// archive table lists. False when the file was entered already.
            /// </summary>
            public bool StoreFileDownLoadResults(DownLoadFileObject dObj)
            {
                // These paths stay empty unless the matching file belongs to this download. An
                // empty string in the index and archive rows means there is no such file.
                var videoRecordingDownLoadPathAndName = string.Empty;
                var messagesXmlDownLoadPathAndName = string.Empty;
                var messageAttachmentDownLoadPathAndName = string.Empty;
                var videoCallZipFileDownLoadPathAndName = string.Empty;

                try
                {
                    // Guards against entering the same file twice. A second result for the same
                    // path adds no rows and returns false.
                    if (dObj._objFII.PathsAndFileNames.Contains(dObj._downLoadPath))
                    {
                        Console.WriteLine("StoreFileDownLoadResults(): already stored " + dObj._downLoadPath);
                        return false;
                    }
                    dObj._objFII.PathsAndFileNames.Add(dObj._downLoadPath);
                    // The companion screen recording and video call file are expected in the same
                    // folder as the downloaded file.
                    var folder = Path.GetDirectoryName(dObj._downLoadPath);

                    if (dObj._srfa != null && !string.IsNullOrEmpty(dObj._srfa.RecordingFileLocation))
                    {
                        // Named through GetRecordingFileName, so with zipping on the path ends in
                        // ".srf.zip", matching the file the screen recording processor saves.
                        videoRecordingDownLoadPathAndName = Path.Combine(folder, GetRecordingFileName(dObj._srfa.RecordingFileLocation));
                        dObj._objFII.PathsAndFileNames.Add(videoRecordingDownLoadPathAndName);
                    }

                    if (!_doNotDownloadMessageFiles)
                    {
                        // The extension test ignores case, so "a.Xml" counts as a messages file.
                        var extension = Path.GetExtension(dObj._downLoadPath).ToUpper();
                        if (extension.Equals(".XML"))
                        {
                            messagesXmlDownLoadPathAndName = dObj._downLoadPath;
                            // The path is moved into its own column and _downLoadPath is cleared.
                            // The row's MP3 and recorded-file columns then stay empty, while
                            // PathsAndFileNames has already received the path above.
                            dObj._downLoadPath = string.Empty;
                        }
                        else if (dObj._ma != null)
                        {
                            messageAttachmentDownLoadPathAndName = dObj._downLoadPath;
                            dObj._downLoadPath = string.Empty;
                        }
                    }

                    // Only when video call files are included and the entry names a file.
                    if (!_doNotDownloadVideoCallZipFiles && dObj._vczf != null && !string.IsNullOrEmpty(dObj._vczf.DownloadFileName))
                    {
                        videoCallZipFileDownLoadPathAndName = Path.Combine(folder, dObj._vczf.DownloadFileName);
                        dObj._objFII.PathsAndFileNames.Add(videoCallZipFileDownLoadPathAndName);
                    }

                    // Rows go to the call data when a call is attached, otherwise to the
                    // attachment data. An object with neither is entered in PathsAndFileNames
                    // only, and the method still returns true.
                    if (dObj._rc != null)
                    {
                        StoreRecordedCallsData(dObj, videoRecordingDownLoadPathAndName, messagesXmlDownLoadPathAndName, messageAttachmentDownLoadPathAndName, videoCallZipFileDownLoadPathAndName);
                    }
                    else if (dObj._ma != null)
                    {
                        StoreMessageAttachmentsData(dObj, videoRecordingDownLoadPathAndName, messagesXmlDownLoadPathAndName, messageAttachmentDownLoadPathAndName, videoCallZipFileDownLoadPathAndName);
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    // Any failure is logged as a warning and gives false. Entries already added to
                    // the lists above stay in place.
                    UpdateEventViewer(_appName, ex.Message, EventLogEntryType.Warning);
                    return false;
                }
            }

            static void StoreRecordedCallsData(DownLoadFileObject dObj, string videoDownloadPathAndName,
                                               string messagesXmlDownloadPathAndName,
                                               string messageAttachmentDownloadPathAndName,
                                               string videoCallZipFileDownloadPathName)
            {
                // MessageId and MessageAttachmentId of -1 mark this as a call row. ScrRecordingID
                // is null when the call has no screen recording.
                dObj._objFII.ArchiveDatabaseFieldsList.Add(new FileImageInfo.ArchiveDatabaseFields
                {
                    CallId = dObj._rc.CallID,
                    MP3DownLoadPathAndFileName = dObj._downLoadPath,
                    UserName = dObj._objFII.UserName,
                    CallDateTime = dObj._rc.CallTime,
                    ArchiveFileName = dObj._objFII.ArchiveFileName,
                    ScreenRecordingDownLoadPathAndFileName = videoDownloadPathAndName,
                    ScrRecordingID = (null != dObj._srfa) ? (long?)dObj._srfa.RecordingId : null,
                    MessageId = -1,
                    MessageAttachmentId = -1,
                    MessagesXmlDownLoadPathAndFileName = messagesXmlDownloadPathAndName,
                    MessageAttachmentDownLoadPathAndFileName = messageAttachmentDownloadPathAndName,
                    VideoCallZipFileDownLoadPathAndFileName = videoCallZipFileDownloadPathName
                });

                // Without a screen recording, the recording id and positions are -1 and the GUID
                // is empty. MessageEntry is true when either message path is set.
                dObj._objFII.ISOIndexFileDetailsList.Add(new FileImageInfo.ISOIndexFileDetails
                {
                    CallID = dObj._rc.CallID,
                    RecordedFileName = dObj._downLoadPath,
                    UserName = dObj._objFII.UserName,
                    CallDateTime = dObj._rc.CallTime,
                    ExtnNumber = dObj._rc.ExtnNumber,
                    FromNumber = dObj._rc.FromNumber,
                    ToNumber = dObj._rc.ToNumber,
                    Comments = dObj._rc.Comments,
                    ExtensionId = dObj._rc.ExtensionId,
                    Location = dObj._rc.Location,
                    Md5Hash = dObj._rc.MD5Hash,
                    Duration = dObj._rc.Duration,
                    StorageSize = dObj._rc.StorageSize,
                    DirectionFlag = dObj._rc.DirectionFlag,
                    FromCallerID = dObj._rc.FromCallerID,
                    ToCallerID = dObj._rc.ToCallerID,
                    LocLookupDisplay = string.Empty,
                    Selected = false,
                    ScreenRecordingFileName = videoDownloadPathAndName,
                    RecordingId = (null != dObj._srfa) ? dObj._srfa.RecordingId : -1,
                    AudioPosition = (null != dObj._srfa) ? dObj._srfa.AudioPosition : -1,
                    StartPos = (null != dObj._srfa) ? dObj._srfa.StartPos : -1,
                    EndPos = (null != dObj._srfa) ? dObj._srfa.EndPos : -1,
                    RecordingGuid = (null != dObj._srfa) ? dObj._srfa.RecordingGuid : string.Empty,
                    MessagesXmlFileName = messagesXmlDownloadPathAndName,
                    MessageAttachmentFileName = messageAttachmentDownloadPathAndName,
                    MessageEntry = !string.IsNullOrEmpty(messagesXmlDownloadPathAndName) || !string.IsNullOrEmpty(messageAttachmentDownloadPathAndName),
                    VideoCallZipFileName = videoCallZipFileDownloadPathName
                });
            }
        }

        #region Download processors

        /// <summary>
        /// Starts an asynchronous download of dFile._recordingLinkURL into dFile._downLoadPath; its
        /// completion handler gets dFile back. False when the download could not be started.
        /// </summary>
        private static bool StartFileDownLoad(DownLoadFileObject dFile, int timeout)
        {
            // The whole start runs under _downloadPadLock, so only one download is set up at a
            // time.
            lock (_downloadPadLock)
            {
                Uri fileToDownLoad;
                try
                {
                    // A null URL or a malformed one throws here. An empty URL gets an extra hint
                    // naming the user, because the server can return no link to a user who lacks
                    // the feature.
                    fileToDownLoad = new Uri(dFile._recordingLinkURL);
                }
                catch (Exception ex)
                {
                    var additionalError = string.IsNullOrEmpty(dFile._recordingLinkURL)
                        ? string.Format("The recording URI is empty - this can occur if the ARC feature is not assigned to '{0}'.", dFile._objFII.UserName)
                        : string.Empty;
                    UpdateEventViewer(string.Format("Error trying to create Uri: {0} {1} {2}", dFile._recordingLinkURL, additionalError, ErrorMessageString(ex)), EventLogEntryType.Error);
                    return false;
                }

                try
                {
                    // The timeout is in milliseconds, and UseDefaultCredentials sends the account
                    // this process runs under.
                    var request = new ArchiveWebClient(timeout) { UseDefaultCredentials = true };
                    request.DownloadProgressChanged += _downloadProgressChangedHandler;
                    request.DownloadFileCompleted += _downloadFileCompletedHandler;
                    lock (_modifyArchiveWebClientDictionaryLock)
                    {
                        // The client is registered before DownloadFileAsync is called, so its
                        // entry already exists whenever its progress or completion events fire.
                        _archiveWebClientsDictionary.Add(request, dFile);
                    }
                    Console.WriteLine("Downloading {0} to {1}", fileToDownLoad, dFile._downLoadPath);
                    // dFile is passed as the user token and comes back as UserState in the
                    // completion event.
                    request.DownloadFileAsync(fileToDownLoad, dFile._downLoadPath, dFile);
                    return true;
                }
                catch (Exception ex)
                {
                    UpdateEventViewer(ErrorMessageString(ex), EventLogEntryType.Warning);
                    return false;
                }
            }
        }

        /// <summary>
        /// Counts a download as started, or, when it could not start, lowers the expected physical
        /// file count so the completion logic does not wait for a file that will never arrive.
        /// </summary>
        private static void CountDownLoadStart(bool started, string downLoadPath)
        {
            if (started)
            {
                // Raises the count of downloads in flight, which WaitForFreeDownloadSlot compares
                // with the limit.
                lock (_downloadPadLock) Interlocked.Increment(ref _currentDownloadFileCount);
            }
            else
            {
                // Lowers the number of files the run waits for, so a file that never started is
                // not awaited.
                Interlocked.Decrement(ref _physicalFilesToDownLoadCount);
                Console.WriteLine("Record not found: " + downLoadPath);
                Console.WriteLine("New callsToDownLoad count: " + _physicalFilesToDownLoadCount);
            }
        }

        private static void WaitForFreeDownloadSlot()
        {
            // With a limit of 4 and 4 in flight, this blocks until the event is set or the
            // 2.Minutes() timeout runs out. It then continues either way.
            if (_currentDownloadFileCount >= _maxDownloadFileCount) _autoEventMaxMultiFileDownloadExceeded.WaitOne(2.Minutes());
        }

        private static void ReportEstimate(Stopwatch sw, int totalTasksToProcess, int sampleSize, ref bool madeEstimate, int recCount)
        {
            // Prints the estimate once per run, and only after more than sampleSize files have
            // finished. With sampleSize 5 it first prints after the sixth completion.
            if (madeEstimate || (_countOfFilesThatHaveCompletelyDownloaded <= sampleSize)) return;

            // recCount, the number of items handed out so far, is passed in as the number of
            // completed tasks.
            Console.WriteLine("Estimated run time: " + TimeRemainingEstimate(sw, totalTasksToProcess, recCount));
            madeEstimate = true;
        }

        private static int ScreenRecordingVideoDownLoadProcessor(Stopwatch sw,
            FileImageInfo objFileImageInfo,
            int recCount,
            int totalTasksToProcess,
            int sampleSize,
            ref bool madeEstimate,
            ref DownLoadFileObject lastDownloadObject,
            List<ArchiveWebRefClassic.ScreenRecordingForArchival> listSRFA,
            List<ArchiveWebRefClassic.RecordedCalls> listCallsWithScreenRecordings)
        {
            // Entries without a file location are skipped and are neither started nor counted.
            foreach (var srfa in listSRFA.Where(s => s != null && !string.IsNullOrEmpty(s.RecordingFileLocation)))
            {
                WaitForFreeDownloadSlot();

                // The layout setting and the file name are joined by plain concatenation, not
                // Path.Combine.
                var archiveDownLoadPath = _isoDirectoryLayout + GetRecordingFileName(srfa.RecordingFileLocation);
                var localSrfObj = new DownLoadFileObject
                {
                    _rc = listCallsWithScreenRecordings.Find(i => i.CallID.Equals(srfa.CallId)),
                    _downLoadPath = archiveDownLoadPath,
                    _recordingLinkURL = UpdatePathForBackCompatibility(srfa.ScreenRecordingVideoLink),
                    _objFII = objFileImageInfo,
                    _totalWeDownloadedSuccessfully = Interlocked.Increment(ref recCount),
                    _srfa = srfa
                };
                // Passed back by ref, so the caller holds the most recently created download
                // object.
                lastDownloadObject = localSrfObj;

                // 300000 ms gives screen recordings five minutes each. A start that fails lowers
                // the expected file count.
                CountDownLoadStart(StartFileDownLoad(localSrfObj, 300000), archiveDownLoadPath);
                ReportEstimate(sw, totalTasksToProcess, sampleSize, ref madeEstimate, recCount);
            }
            return recCount;
        }

        private static int VideoCallZipFilesDownLoadProcessor(Stopwatch sw,
            FileImageInfo objFileImageInfo,
            int recCount,
            int totalTasksToProcess,
            int sampleSize,
            ref bool madeEstimate,
            ref DownLoadFileObject lastDownloadObject,
            List<VideoCallZipFile> listVCZF,
            List<ArchiveWebRefClassic.RecordedCalls> listCallsWithVideoCallZipFiles)
        {
            foreach (var vczf in listVCZF.Where(v => v != null && !string.IsNullOrEmpty(v.ZipFileLocation)))
            {
                WaitForFreeDownloadSlot();

                // The zip is saved under its DownloadFileName, the same name
                // StoreFileDownLoadResults expects beside the call.
                var archiveDownLoadPath = _isoDirectoryLayout + vczf.DownloadFileName;
                var localZipObj = new DownLoadFileObject
                {
                    _rc = listCallsWithVideoCallZipFiles.Find(i => i.CallID.Equals(vczf.CallId)),
                    _downLoadPath = archiveDownLoadPath,
                    _recordingLinkURL = vczf.ZipFileLocation,
                    _objFII = objFileImageInfo,
                    _totalWeDownloadedSuccessfully = Interlocked.Increment(ref recCount),
                    _vczf = vczf
                };
                lastDownloadObject = localZipObj;

                // With video call files turned off, the && skips StartFileDownLoad, so each zip is
                // counted as not started and drops out of the expected count.
                CountDownLoadStart(!_doNotDownloadVideoCallZipFiles && StartFileDownLoad(localZipObj, 300000), archiveDownLoadPath);
                ReportEstimate(sw, totalTasksToProcess, sampleSize, ref madeEstimate, recCount);
            }
            return recCount;
        }

        /// <summary>
        /// Downloads each attachment from the link in its message's MessageAttachmentLinks that
        /// names its encrypted id.
        /// </summary>
        private static int MessageAttachmentsDownLoadProcessor(Stopwatch sw,
            FileImageInfo objFileImageInfo,
            int recCount,
            int totalTasksToProcess,
            int sampleSize,
            ref bool madeEstimate,
            ArchiveWebRefClassic.MessageAttachment[] messageAttachments,
            Dictionary<long, List<string>> messageAttachmentLinks)
        {
            foreach (var ma in messageAttachments.Where(a => a != null))
            {
                List<string> links;
                // Picks the first link for the message whose text after its last '=' contains the
                // attachment's encrypted id. For example, "...?id=AB12" matches the id "AB12".
                var link = messageAttachmentLinks.TryGetValue(ma.MessageId, out links)
                    ? links.FirstOrDefault(path => path.Substring(path.LastIndexOf('=') + 1).Contains(ma.EncryptedMessageAttachmentID))
                    : null;
                if (link != null)
                {
                    // Quotes left over from the split are removed, and '~' is stored as
                    // "TildeCode". The replacement is reversed when the download URL is built
                    // below.
                    ma.MessageAttachmentPath = link.Trim().Replace("\"", string.Empty).Replace("~", "TildeCode");
                }

                WaitForFreeDownloadSlot();

                // An attachment without a file location gets an empty path. Its download is then
                // never started and it counts as not started.
                var archiveDownLoadPath = string.IsNullOrEmpty(ma.MessageAttachmentFileLocation) ? string.Empty : _isoDirectoryLayout + GetRecordingFileName(ma.MessageAttachmentFileLocation);
                var localAttachmentObj = new DownLoadFileObject
                {
                    _downLoadPath = archiveDownLoadPath,
                    _recordingLinkURL = (ma.MessageAttachmentPath ?? string.Empty).Replace("TildeCode", "~"),
                    _objFII = objFileImageInfo,
                    _totalWeDownloadedSuccessfully = Interlocked.Increment(ref recCount),
                    _ma = ma
                };

                // The && skips the start for an empty path. Attachments get 120000 ms, two minutes
                // each.
                CountDownLoadStart(archiveDownLoadPath.Length > 0 && StartFileDownLoad(localAttachmentObj, 120000), archiveDownLoadPath);
                ReportEstimate(sw, totalTasksToProcess, sampleSize, ref madeEstimate, recCount);
            }
            return recCount;
        }

        private static ArchiveWebRefClassic.ScreenRecordingForArchival GetScreenRecordingByCallId(List<ArchiveWebRefClassic.ScreenRecordingForArchival> listSRFA, long callID)
        {
            // A null list gives null, and null entries in the list are skipped.
            return listSRFA == null ? null : listSRFA.Find(i => i != null && i.CallId.Equals(callID));
        }

        private static VideoCallZipFile GetVideoCallZipFileByCallId(List<VideoCallZipFile> listVCZF, long callID)
        {
            return listVCZF == null ? null : listVCZF.Find(i => i != null && i.CallId.Equals(callID));
        }

        /// <summary>
        /// One entry: the message's id and the links in its MessageAttachmentLinks (the text after
        /// the first '=' of each space-separated token longer than 30 characters).
        /// </summary>
        private static Dictionary<long, List<string>> GetMessageAttachmentLinksDictionary(ArchiveWebRefClassic.Message msg)
        {
            // A message with no link text gives an empty dictionary, so the attachment lookup
            // finds nothing.
            if (msg == null || string.IsNullOrEmpty(msg.MessageAttachmentLinks))
            {
                return new Dictionary<long, List<string>>();
            }

            return new Dictionary<long, List<string>>
            {
                {
                    msg.MessageID,
                    Regex.Split(msg.MessageAttachmentLinks, " ").Where(i => i.Length > 30)
                        .Select(s => s.Substring(s.IndexOf("=", StringComparison.Ordinal) + 1)).ToList()
                }
            };
        }

        #endregion

        #region Message files

        /// <summary>
        /// Writes the list as a DataTable XML file (with its schema) into the ISO layout folder.
        /// </summary>
        private static void CreateXmlFromIEnumerable<T>(IList<T> list, string xmlOutputFile)
        {
            // An empty or null list writes no file.
            if (list == null || list.Count <= 0) return;

            // The directory part of the layout setting. If it is not there, nothing is written and
            // no error is raised.
            var folder = new FileInfo(_isoDirectoryLayout).DirectoryName;
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) return;

            // The table is named after the file name without its extension. WriteSchema puts the
            // schema into the file, so it can be read back with its column types.
            using (var dt = list.ToDataTable(Path.GetFileNameWithoutExtension(xmlOutputFile)))
            {
                dt.WriteXml(Path.Combine(folder, xmlOutputFile), XmlWriteMode.WriteSchema);
            }
        }

        private static int GetCountOfAllSupportingMessagingXmlFiles(ArchiveWebRefClassic.Message[] userMessages, string fileName)
        {
            // The count is taken from the paths GetMessageXmlFilePaths yields for these messages
            // and this file name.
            return GetMessageXmlFilePaths(userMessages, fileName).Count();
        }

        #endregion

        /// <summary>
        /// Writes the archive of the downloaded files: its index, its ISO image and, with
        /// /updateArchiveDbTables, its records on the server.
        /// </summary>
        private static void DoWork(FileImageInfo objFileImageInfo, ArchiveWebRefClassic.ArchiveWS objArchiveWebService, ArchiveWebRefClassic.MessageAttachment[] messageAttachments)
        {
            // Equals(false) turns the two skip flags into the include flags the writer takes.
            var srIP = new SRIPISOWriterUtilities(_maxAttemptsToContactServer, _outputISOFileName, _isoDirectoryLayout, _appName, string.Empty, objFileImageInfo.VolumeName,
                _updateArchiveDbTables, _doNotDownloadMessageFiles.Equals(false), _doNotDownloadVideoCallZipFiles.Equals(false));

            if (messageAttachments != null && messageAttachments.Length > 0)
            {
                // Compares the index rows that carry an attachment id above 0 with the number of
                // attachments requested.
                Console.WriteLine("Message attachments downloaded: {0} of {1}",
                    objFileImageInfo.ISOIndexFileDetailsList.Count(i => i.MessageAttachmentId > 0), messageAttachments.Length);
            }

            // Writes the archive from the lists that StoreFileDownLoadResults filled, so it runs
            // after the downloads have been stored.
            srIP.WriteArchive(objFileImageInfo, objArchiveWebService);
            UpdateEventViewer(string.Format("Archive {0} written: {1} file(s), {2} index entries.", objFileImageInfo.ArchiveFileName,
                objFileImageInfo.PathsAndFileNames.Count, objFileImageInfo.ItemCount), EventLogEntryType.Information);
        }
    }
}
