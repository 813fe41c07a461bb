/*
 * Runs many asynchronous file downloads on ArchiveWebClient instances and keeps count of them in
 * static counters shared across threads, guarded by _downloadPadLock. The progress handler counts
 * a file as started on its zero-byte report. The completion handler then unhooks and disposes the
 * client, drops it from _archiveWebClientsDictionary, and stores or removes the file's download
 * results. It also lowers the counter for the file's kind and sets wait handles, so throttled or
 * waiting threads can resume. It also builds a classic archive web service proxy whose URL comes
 * from configuration.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using PelroNo.ArchiveWebRefClassic;
using System.Configuration;
using System.Linq;

namespace GarmeTor
{
    partial class Program
    {
        /// <summary>
        /// Composite format with three slots filled in order: exception type, message and stack
        /// trace, each on its own tab-indented line.
        /// </summary>
        protected internal const string ExceptionTypeMessageStacktraceFormat = "\tException Type: {0}\n\tMessage: {1}\n\tStackTrace:\n\t{2}";
        private const int MaxItemsInPipeLineBuffer = 2500;
        private const int OneSecond = 1000;     // milliseconds
        private const int ChunkRetryWaitTimeInMilliseconds = 50;
        private const int ChunkRetryLimit = 20;

        // messages xml file name
        private const string _messagesXmlFileName = "Messages.xml";
        // related messages xml file name
        private const string _relatedMessagesXmlFileName = "RelatedMessages";
        // message attachments xml file name
        private const string _messageAttachmentsXmlFileName = "MessageAttachments";
        // message content sup xml file name
        private const string _messageContentSupXmlFileName = "MessageContentSup";
        // message categories link xml file name
        private const string _messageCategoriesLinkXmlFileName = "MessageCategoriesLink";

        private static int _countVideoCallZipFilesExpectedToDownLoad;
        /// <summary>
        /// The handler delegates are kept as fields so the completion handler can unsubscribe the
        /// same delegate instances from each client it finishes with.
        /// </summary>
        private static DownloadProgressChangedEventHandler _downloadProgressChangedHandler;
        private static AsyncCompletedEventHandler _downloadFileCompletedHandler;

        private static int _totalNumberOfMessagesXmlFilesToDownload;
        private static int _totalNumberOfMessagesAttachmentsToDownload;
        private static int _messagesToDownLoadCount;
        /// <summary>
        /// Lowered once for each completed path containing .ZIP but not .SRF. When it drops below
        /// 1, the video-call zip wait handle is set.
        /// </summary>
        private static int _totalNumberOfVideoCallZipFilesToDownload;
        /// <summary>
        /// Marks a file as started: a zero-byte report raises both the in-flight count and the
        /// remaining physical file count together under the shared lock.
        /// </summary>
        private static void WcDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            if (null == e) return;
            // rely on BytesReceived property 
            // this progress event handler always occurs at 0 bytes received
            if (e.BytesReceived.Equals(0))
            {
                lock (_downloadPadLock)
                {
                    Interlocked.Increment(ref _currentDownloadFileCount);
                    Interlocked.Increment(ref _physicalFilesToDownLoadCount);
                }
            }
        }
        /// <summary>
        /// Completion handler for one client. lastChanceFileName is used only when the download
        /// path is empty and there is no message attachment, to name the file in the log. All
        /// counter changes and handle signals happen while _downloadPadLock is held.
        /// </summary>
        private static void WcDownloadFileCompleted(object sender, AsyncCompletedEventArgs e, string lastChanceFileName = "")
        {
            // The using block disposes the sending client when the handler exits; a sender that is
            // not an ArchiveWebClient gives null here and skips the cleanup steps.
            using (var ws = sender as ArchiveWebClient)
            {
                lock (_downloadPadLock)
                {
                    // A null event argument is treated as not cancelled.
                    var isCanceled = null != e && e.Cancelled;
                    if (isCanceled)
                    {
                        // just zero out the remaining total since we've canceled everything
                        _physicalFilesToDownLoadCount = 0;
                    }
                    try
                    {
                        if (null != ws)
                        {
                            ws.DownloadProgressChanged -= _downloadProgressChangedHandler;
                            ws.DownloadFileCompleted -= _downloadFileCompletedHandler;
                            // The dictionary lock is taken while _downloadPadLock is already held,
                            // so the two locks are nested in that order.
                            lock (_modifyArchiveWebClientDictionaryLock)
                            {
                                if (_archiveWebClientsDictionary.ContainsKey(ws))
                                {
                                    _archiveWebClientsDictionary.Remove(ws);
                                }
                                else
                                {
                                    Console.WriteLine("Web client not in dictionary {0}", ws);
                                }
                            }
                        }
                        if (null != e)
                        {
                            var dObj = e.UserState as DownLoadFileObject;
                            if (null == e.Error)
                            {
                                Console.WriteLine("Ok to save download results...");
                                // Results are stored only when the download reported no error;
                                // whether they are stored as audio depends on VerifySenderIsMP3.
                                StoreDownLoadResults(dObj, VerifySenderIsMP3(e));
                            }
                            else
                            {
                                if (null != dObj)
                                {
                                    Console.WriteLine("Unable to download " + dObj._downLoadPath);
                                    RemoveFromDownLoadResults(dObj, VerifySenderIsMP3(e));
                                }
                            }

                            if (null != dObj)
                            {
                                // A null _downLoadPath throws here. The catch below only logs it,
                                // the per-kind counters are not lowered, and finally still runs.
                                var completedPath = dObj._downLoadPath.ToUpper();

                                // Picks the first usable name: the download path, then the
                                // attachment location, then lastChanceFileName. With none, it uses
                                // a fixed text that contains none of the markers tested below, so
                                // it is counted as a message attachment.
                                completedPath = 0 < completedPath.Length
                                    ? completedPath
                                    : null != dObj._ma
                                        ? dObj._ma.MessageAttachmentFileLocation.ToUpper()
                                        : !string.IsNullOrEmpty(lastChanceFileName)
                                            ? lastChanceFileName.ToUpper()
                                            : "No message .GIF file found...";
                                
                                Console.WriteLine("Downloaded path and filename: {0}", completedPath);
                                
                                // Kinds are told apart by a substring test anywhere in the
                                // upper-cased path, not only the extension; a zipped screen
                                // recording (.SRF.ZIP) counts as a screen recording only.
                                if (completedPath.Contains(".MP3") || completedPath.Contains(".MP4")) // limitation: MP3 to only be recorded audio files
                                    Console.WriteLine("$$$$$$$$$ Remaining audio files to download: " + Interlocked.Decrement(ref _totalNumberOfAudioFilesToDownload));

                                if (completedPath.Contains(".SRF")) // SRF's to only be screen recordings
                                    Console.WriteLine("$$$$$$$$$ Remaining video files to download: " + Interlocked.Decrement(ref _totalNumberOfScreenRecordingFilesToDownload));

                                if (completedPath.Contains(".ZIP") && !completedPath.Contains(".SRF"))
                                    Console.WriteLine("$$$$$$$$$ Remaining zip files to download: " + Interlocked.Decrement(ref _totalNumberOfVideoCallZipFilesToDownload));

                                // Example: "MSG01.GIF" matches none of .MP3, .MP4, .SRF or .ZIP,
                                // so only the message-attachment counter drops; "CALL.MP4" lowers
                                // only the audio counter.
                                if (!(completedPath.Contains(".MP3") || completedPath.Contains(".MP4") 
                                    || completedPath.Contains(".SRF") || completedPath.Contains(".ZIP"))) // anything EXCEPT MP3 / SRF's are messages
                                    Console.WriteLine("$$$$$$$$$ Remaining message attachment files to download: " + Interlocked.Decrement(ref _countMessagesExpectedToDownLoad));
                            }
                            else
                            {
                                Console.WriteLine("Download path is null...");
                            }
                        }
                        else
                        {
                            Console.WriteLine("WC_DownloadFileCompleted(): if (null != e && null == e.Error) Error: {0}", ErrorMessageString(e.Error));
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ErrorMessageString(ex));
                    }
                    finally
                    {
                        // Runs even when the body throws, so every completion always frees one
                        // slot and one remaining file.
                        Interlocked.Decrement(ref _currentDownloadFileCount);
                        Interlocked.Decrement(ref _physicalFilesToDownLoadCount);
                        // Example: with 3 screen recordings still expected and the physical count
                        // now 2, _screenRecordingsToDownLoadCount is lowered by one.
                        if (_totalNumberOfScreenRecordingFilesToDownload > _physicalFilesToDownLoadCount)
                        {
                            Interlocked.Decrement( ref _screenRecordingsToDownLoadCount);
                        }
                    }

                    Console.WriteLine("WcDownloadFileCompleted(): remaining physicalFilesToDownLoadCount: " + _physicalFilesToDownLoadCount);
                    Console.WriteLine("WcDownloadFileCompleted(): tracking audioFilesToDownLoad: {0}", _totalNumberOfAudioFilesToDownload);
                    Console.WriteLine("WcDownloadFileCompleted(): tracking screenRecordingFilesToDownLoad: {0}", _totalNumberOfScreenRecordingFilesToDownload);
                    Console.WriteLine("WcDownloadFileCompleted(): tracking videoCallZipFilesToDownLoad: {0}", _totalNumberOfVideoCallZipFilesToDownload);
                    Console.WriteLine("WcDownloadFileCompleted(): tracking messageFilesToDownLoad: {0}", _countMessagesExpectedToDownLoad);

                    // note: down load was canceled, the remaining total inside tasks is process is pending cancelling
                    if (isCanceled)
                        Console.WriteLine("DownloadFileCompleted(): download event cancelling pending web service activity? " + isCanceled);

                    // Throttle release: once fewer than _maxDownloadFileCount downloads are in
                    // flight, the handle is set so the thread waiting to start more can continue.
                    if (_currentDownloadFileCount < _maxDownloadFileCount)
                        if (null != _autoEventMaxMultiFileDownloadExceeded)
                        {
                            if (null != e)
                            {
                                var dObj = e.UserState as DownLoadFileObject;
                                if (null != dObj)
                                {
                                    Console.WriteLine("Release _autoEventMaxMultiFileDownloadExceeded: " + dObj._downLoadPath);
                                }
                            }
                            _autoEventMaxMultiFileDownloadExceeded.Set();
                        }

                    // we're done here, release monitoring thread
                    if (_physicalFilesToDownLoadCount < 1 || _totalNumberOfAudioFilesToDownload < 1)
                        if (null != _autoEventAllAudioFilesDownloaded)
                            _autoEventAllAudioFilesDownloaded.Set();

                    // we're done here, release monitoring thread
                    if (_physicalFilesToDownLoadCount < 1 || _totalNumberOfScreenRecordingFilesToDownload < 1)
                        if (null != _autoEventScreenRecordingFilesDownloaded)
                            _autoEventScreenRecordingFilesDownloaded.Set();

                    // Each kind's handle is set when nothing physical is left or that kind's own
                    // counter has run out, whichever happens first.
                    if (_physicalFilesToDownLoadCount < 1 || _totalNumberOfVideoCallZipFilesToDownload < 1)
                        if (null != _autoEventAllVideoCallZipFilesDownloaded)
                            _autoEventAllVideoCallZipFilesDownloaded.Set();

                    // we're done here, release monitoring thread
                    if (_physicalFilesToDownLoadCount < 1 || _countMessagesExpectedToDownLoad < 1)
                        if (null != _autoEventAllMessagesFilesDownloaded)
                            _autoEventAllMessagesFilesDownloaded.Set();

                    lock(_modifyArchiveWebClientDictionaryLock)
                    {
                        // The overall handle is set only when all three are empty: no remaining
                        // files, none in flight and no clients still registered. The check holds
                        // the dictionary lock so the client count cannot change during it.
                        if (_physicalFilesToDownLoadCount < 1 && _currentDownloadFileCount < 1 && _archiveWebClientsDictionary.Count < 1)
                            if (null != _autoEventMultiFileDownload)
                            {
                                if (null != e)
                                {
                                    var dObj = e.UserState as DownLoadFileObject;
                                    if (null != dObj)
                                    {
                                        Console.WriteLine("Release _autoEventMultiFileDownload: " + dObj._downLoadPath);
                                    }
                                }
                                _autoEventMultiFileDownload.Set();
                            }
                    }
                }
            }
        }

        // if a file fails to download, remove from list of successful downloads
        // doing so will prevent transcription being inserted and updated incorrectly
        private static void RemoveFromDownLoadResults(DownLoadFileObject dObj, bool isMP3)
        {
            // The outer finally writes the exit line on every path, including the early return for
            // a null object.
            try
            {
                if (null == dObj)
                {
                    Console.WriteLine("DownLoadFileObject is null - no work done...");
                    return;
                }

                try
                {
                    Console.WriteLine("Begin removing download results for file: {0}", dObj._downLoadPath);
                    // Errors thrown while removing are caught and logged with the message and
                    // target method, so a failed removal never reaches the completion handler. The
                    // isMP3 argument plays no part here.
                    bool removed = dObj.RemoveFileDownLoadResults(dObj);
                    Console.WriteLine(removed ? string.Format("Successfully removed download results for {0}", dObj._downLoadPath)
                        : string.Format("Unable to remove download results for {0}", dObj._downLoadPath));
                }
                catch (Exception ex)
                {
                    string message = string.Format("Issue discovered during download file completion event.\r\nNotice: {0}\r\nTarget: {1}",
                        ex.Message, ex.TargetSite);
                    Console.WriteLine(message);
                }
                finally
                {
                    Console.WriteLine(@"RemoveFromDownLoadResults(): bgworker web service active...");
                }
            }
            finally
            {
                Console.WriteLine("Exit {0}", "RemoveFromDownLoadResults");
            }
        }

        /// <summary>
        /// Audio downloads are always stored and counted as fully downloaded. Other files are
        /// stored unless their extension is .SRF, in any letter case. A null object does nothing.
        /// </summary>
        private static void StoreDownLoadResults(DownLoadFileObject dObj, bool isMP3)
        {
            if (null == dObj) return;

            try
            {
                Console.WriteLine("Begin storing download results for file: {0}", dObj._downLoadPath);
                if (isMP3)
                {
                    dObj.StoreFileDownLoadResults(dObj);
                    // A plain increment is used; the shown caller runs this while holding
                    // _downloadPadLock.
                    _countOfFilesThatHaveCompletelyDownloaded++;
                }
                else
                {
                    // Path.GetExtension gives an empty string for a path with no extension, so
                    // such files are still stored; only a null path skips storing.
                    string fileExtension = Path.GetExtension(dObj._downLoadPath);
                    // skip .SRF's for transcription
                    if (null != fileExtension && (!fileExtension.ToUpper().Equals(".SRF")))
                    {
                        dObj.StoreFileDownLoadResults(dObj);
                    }
                }
            }
            catch (Exception ex)
            {
                // Placeholder order differs from argument order: {3} is the extension number, {4}
                // the call time and {2} the recording file name, while {0} and {1} carry the
                // exception text.
                string message = string.Format("Issue discovered during download file completion event." +
                    "\r\nExtension Number==> {3}\r\nCall Time (UTC)==> {4}\r\nRecording==> {2}\r\nError==> {0}\r\nException==> {1}"
                    , ex.Message, ErrorMessageString(ex), GetRecordingFileName(dObj._downLoadPath)
                    , dObj._rc.ExtnNumber, dObj._rc.CallTime);
                // Failures go to the event log as warnings under _appName rather than to the
                // console.
                dObj.UpdateEventViewer(_appName, message, EventLogEntryType.Warning);
            }
        }

        /// <summary>
        /// Returns true only when UserState is a DownLoadFileObject with no message attachment and
        /// an upper-cased extension (leading dot included) found in _audioExtensionList. Any
        /// exception, such as a null argument or a path FileInfo rejects, is logged and gives
        /// false.
        /// </summary>
        private static bool VerifySenderIsMP3(AsyncCompletedEventArgs e)
        {
            var isAudioFile = false;
            try
            {
                var dObj = e.UserState as DownLoadFileObject;
                if (null != dObj)
                {
                    // Downloads that carry a message attachment are never treated as audio,
                    // whatever their extension.
                    if (null == dObj._ma) // no message attachment found
                    {
                        var fileInfo = new FileInfo(dObj._downLoadPath);
                        isAudioFile = _audioExtensionList.Contains(fileInfo.Extension.ToUpper());
                    }
                }
                Console.WriteLine(!isAudioFile
                    ? "Sender is ***NOT*** an audio file..."
                    : "Sender is an audio file...");
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return isAudioFile;
        }

#region Classic Archive WS Support

        /// <summary>
        /// Reads the ArchiveWebService app setting. If the key is missing, the AppSettings indexer
        /// returns null, and the concatenation in ClassicArchiveWS then leaves the URL as the base
        /// address alone.
        /// </summary>
        internal static string ArchiveWebServiceURLPostPend()
        {
            return ConfigurationManager.AppSettings["ArchiveWebService"];
        }
        /// <summary>
        /// Each read builds a new proxy, so changes to _callRecordingURL or the setting take effect
        /// on the next access.
        /// </summary>
        public static ArchiveWS ClassicArchiveWS
        {
            get
            {
                return new ArchiveWS{ Url = _callRecordingURL + ArchiveWebServiceURLPostPend()};
            }
        }
#endregion
        /// <summary>
        /// Exposes the Messages.xml name outside the class; the other XML names above carry no
        /// extension.
        /// </summary>
        public static string GlobalMessagesXmlFileName { get { return _messagesXmlFileName; } }
    }
}
