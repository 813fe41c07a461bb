using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PelroNo.ArchiveWebRefClassic;

namespace PelroNo
{
    public partial class SRIPArchiveClientForm : Form
    {
        private void BgWorkerSqlDataWebServiceRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Log.LogWrite(String.Format("1. ENDING-PHASE-1 BgWorkerSqlDataWebServiceDoWork(): _autoEventAllSQLDataRetrieved.WaitOne - hold XXXXXXXXXX"));
            // Blocks until the download workers signal that all record data is in; the error flags
            // checked below are only meaningful after that point, so this wait must stay ahead of
            // them.
            ArcStateItems.AutoEventAllSQLDataRetrieved.WaitOne(); // wait to be signaled on the workers event
            Log.LogWrite(String.Format("2. END-PHASE-1 BgWorkerSqlDataWebServiceDoWork(): _autoEventAllSQLDataRetrieved.WaitOne - released XXXXXXXXXX"));

            Stopwatch mainTimer = new Stopwatch();

            mainTimer.Start();
            Log.LogWrite(String.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

            try
            {
                // Error exits are checked in a fixed order and each returns after restoring the
                // UI, so only the first matching error is reported and no image work starts.
                if(ArcStateItems._arcInvalidVersionError)
                {
                    PopulateStatusTextBox(ArcStateItems._bgWorkerErrorMsgs, true);
                    RestoreUI();
                    return;
                }

                if (ArcStateItems._arcInvalidCredentialsError)
                {
                    PopulateStatusTextBox(ArcStateItems._bgWorkerErrorMsgs, true);
                    RestoreUI();
                    return;
                }

                if (ArcStateItems._filesNotFoundError)
                {
                    PopulateStatusTextBox(String.Format(Properties.Resources.RES_UnableToDownloadFilesDueTo, ArcStateItems._bgWorkerErrorMsgs), true);
                    RestoreUI();
                    return;
                }

                //Check if download times out
                if (ArcStateItems._arcDownLoadTimeOutError)
                {
                    PopulateStatusTextBox(String.Format(Properties.Resources.SRIPArchiveClientForm_BgWorkerWebServiceRunWorkerCompleted_File_download_timed_out_, ArcStateItems._bgWorkerErrorMsgs), true);
                    RestoreUI();
                    return;
                }

                // A web service failure reports the collected error text, while a plain user
                // cancel reports only the generic cancelled message.
                if (e.Cancelled || ArcStateItems._cancellationWebServiceError)
                {
                    PopulateStatusTextBox(ArcStateItems._cancellationWebServiceError ?
                        String.Format(Properties.Resources.RES_ErrorP1SeeEventViewerForDetails, ArcStateItems._bgWorkerErrorMsgs) :
                        Properties.Resources.RES_DataRetrievalCanceled, true);
                    RestoreUI();
                    return;
                }

                PopulateStatusTextBox(ArcStateItems._totalBytesDownloadedTotalElapsedDownloadTimeMsg, true);

                // With image creation enabled the checks and image build run here; otherwise only
                // empty downloads are re-fetched on a pool thread and the count of files kept is
                // reported.
                if (ArcStateItems._doNotCreateISOImage.Equals(false))
                {
                    var runFilesToImageRepositoryProcessor = InitCreateISOImage();

                    if (runFilesToImageRepositoryProcessor)
                    {
                        RunFilesToImageRepositoryProcessor();
                    }
                }
                else
                {
                    // Reset before queueing the worker so a signal left over from an earlier run
                    // cannot release the wait below before this run's check has finished.
                    ArcStateItems.AutoEventFixZeroByteFileDownloadNoISO.Reset();
                    var fileDownloadWorkObject = new ZeroByteFileHandlerForNoISOImageObject() {
                        NoIsoImageFileCount = ObjFileImageInfo.PathsAndFileNames.Count,
                        NoIsoImageFileInfo = ObjFileImageInfo
                    };
                    
                    ThreadPool.QueueUserWorkItem(VerifyFilesDownloadedForNoISOImage, fileDownloadWorkObject); //throw this onto it's own thread to process.

                    // Blocks the completed handler until VerifyFilesDownloadedForNoISOImage sets
                    // this event in its finally block, so the file count reported next already
                    // reflects failed re-downloads.
                    ArcStateItems.AutoEventFixZeroByteFileDownloadNoISO.WaitOne(); //wait until the external loops processing is done

                    // NoIsoImageFileCount starts as the number of listed paths and drops by one
                    // for each failed re-download, e.g. 40 paths with 2 failures reports 38.
                    PopulateStatusTextBox(string.Format(Properties.Resources.RES_DownloadedXNumberOfFilesForArchive, fileDownloadWorkObject.NoIsoImageFileCount.ToString(CultureInfo.InvariantCulture), Properties.Resources.RES_DownloadedArchiveFilesONLY, FormatElapsedTime(ARCStateItems.TimeRemainingEstimates)), true);

                    RestoreUI();

                    UpdateConfigSettings();
                }
            }
            catch (Exception ex)
            {
                Log.LogWrite(ex.Message);
                PopulateStatusTextBox(ErrorMessageString(ex), true);
                RestoreUI();
            }
            finally
            {
                Log.LogWrite(String.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(mainTimer)));
            }
        }

        /// <summary>
        /// Returns false only when the file list is empty, which tells the caller to skip running
        /// the image processor; a web service failure throws instead of returning.
        /// </summary>
        private bool InitCreateISOImage()
        {
            Stopwatch timer = new Stopwatch();

            timer.Start();

            var result = true;

            try
            {
                Log.LogWrite(String.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

                if (ArcStateItems._cancellationWebServiceError)
                {
                    ArcStateItems._msgs = string.Format(Properties.Resources.RES_AttemptingToCreateAnISOAfterTheCallToTheWebServiceFailed);
                    PopulateStatusTextBox(ArcStateItems._msgs, true);
                    UpdateEventViewer(ArcStateItems._msgs, EventLogEntryType.Error);
                    // This exception is not caught here, so it reaches the catch in the completed
                    // handler, which logs and reports it and restores the UI; the status box and
                    // event viewer are written first so the user still sees the failure.
                    throw new SRIPArchiveClientFormException(Properties.Resources.RES_AttemptingToCreateAnISOAfterTheCallToTheWebServiceFailed);
                }

                if (ObjFileImageInfo.PathsAndFileNames.Count > 0)
                {
                    //Start by removing oversized files from the file image & SQL lists
                    RemoveAllFilesThatExceedTheSizeOfTheLargestOutputMedia();

                    //Reset output file-system image constraints (as needed) & auto-select the output image format based on estimated need
                    var outputMediaSizeChanged = ResetOutputDiskMinimumSize();

                    var outOfSyncDownloadCounter = 0;

                    var videoFilesWithoutMatchingAudio = 0;

                    var callsFoundWithoutMatchingAudio = 0;

                    var recordingFilesNotDownloaded = 0;

                    var filesInUseByAnotherProcess = 0;

                    //Find audio/video "gaps" in the final audio list (this compares the final list to that which is found in the output iso)
                    var numFilesNotDownloaded = CompareDownloadListToISOList(ref outOfSyncDownloadCounter, ref callsFoundWithoutMatchingAudio,
                        ref recordingFilesNotDownloaded, ref videoFilesWithoutMatchingAudio, ref filesInUseByAnotherProcess);

                    if (numFilesNotDownloaded > 0)
                    {
                        ArcStateItems._msgs = string.Format(Properties.Resources.RES_DownloadedLessFileThanExpectedMayNeedToRetryThisBuild, numFilesNotDownloaded);
                        PopulateStatusTextBox(ArcStateItems._msgs, true);

                        if (callsFoundWithoutMatchingAudio > 0)
                        {
                            ArcStateItems._msgs = string.Format(Properties.Resources.SRIPArchiveClientForm_InitCreateISOImage_Video_Files_Did_Not_Have_Matching_Audio, callsFoundWithoutMatchingAudio, videoFilesWithoutMatchingAudio);
                            PopulateStatusTextBox(ArcStateItems._msgs, true);
                        }

                        if (outOfSyncDownloadCounter > 0)
                        {
                            ArcStateItems._msgs = string.Format(Properties.Resources.SRIPArchiveClientForm_InitCreateISOImage_Files_Did_Not_Generate_Download_Complete_Message, outOfSyncDownloadCounter, numFilesNotDownloaded);
                            PopulateStatusTextBox(ArcStateItems._msgs, true);
                        }

                        if (recordingFilesNotDownloaded > 0)
                        {
                            ArcStateItems._msgs = string.Format(Properties.Resources.SRIPArchiveClientForm_InitCreateISOImage__Files_Did_Not_Download, recordingFilesNotDownloaded, numFilesNotDownloaded);
                            PopulateStatusTextBox(ArcStateItems._msgs, true);
                        }

                        if (filesInUseByAnotherProcess > 0)
                        {
                            ArcStateItems._msgs = string.Format(Properties.Resources.SRIPArchiveClientForm_InitCreateISOImage_Files_In_Use_By_Another_Process, filesInUseByAnotherProcess, numFilesNotDownloaded, ArcStateItems._isoDirectoryLayout);
                            ArcStateItems._filesInUseByAnotherProcessMsg = ArcStateItems._msgs; //reuse this string
                            PopulateStatusTextBox(ArcStateItems._msgs, true);
                        }

                        // Empty entries in the transport error list are skipped so that no blank
                        // status lines are written.
                        foreach (var transErr in ArcStateItems._transportErrors.Where(s => (!String.IsNullOrEmpty(s))))
                        {
                            ArcStateItems._msgs = string.Format(Properties.Resources.SRIPArchiveClientForm_InitCreateISOImage_File_encountered_error_during_download, transErr);
                            PopulateStatusTextBox(ArcStateItems._msgs, true);
                        }
                    }
                }
                else
                {
                    result = false;

                    // When a file-not-found error is already set, it has been reported elsewhere,
                    // so the "no calls found" text is not added on top of it.
                    if(!ArcStateItems._filesNotFoundError)
                    {
                        ArcStateItems._msgs = string.Format(Properties.Resources.RES_NoCallsWereFoundThatMatchSearchCriteria);
                        PopulateStatusTextBox(ArcStateItems._msgs, true);
                    }

                    RestoreUI();
                }
            }
            finally
            {
                Log.LogWrite(String.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(timer)));
            }

            return result;
        }

        /// <summary>
        /// Every file larger than 9,126,805,504 bytes is removed from the image path list, along
        /// with at most one matching record from each web service record array per file.
        /// </summary>
        private void RemoveAllFilesThatExceedTheSizeOfTheLargestOutputMedia()
        {
            Stopwatch timer = new Stopwatch();

            timer.Start();

            Log.LogWrite(String.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

            try
            {

                var fileList = (ObjFileImageInfo == null) ? new List<string>() : ObjFileImageInfo.PathsAndFileNames.ToList();

                // Reads each file's length from disk, so a listed path that no longer exists makes
                // FileInfo.Length throw and stop the whole removal.
                var oversizedFileList = fileList.FindAll(item => new FileInfo(item).Length > 9126805504);

                if (oversizedFileList.Count > 0)
                {
                    string message = string.Format(Properties.Resources.SRIPArchiveClientForm_RemoveAllFilesThatExceedTheSizeOfTheLargestOutputMedia_Found_files_that_are_larger_than_removing_them_from_the_list, oversizedFileList.Count(), 9126805504.ToString("#,#"));

                    PopulateStatusTextBox(message, true);

                    // Record paths are rebuilt as this directory plus the recording file name, and
                    // must match the image list entries exactly for the record to be removed.
                    string workingDirectory = new FileInfo(ArcStateItems._isoDirectoryLayout).DirectoryName;

                    foreach (string badFile in oversizedFileList)
                    {
                        message = string.Format(Properties.Resources.SRIPArchiveClientForm_RemoveAllFilesThatExceedTheSizeOfTheLargestOutputMedia_Removing_File_size_Max_size, badFile, new FileInfo(badFile).Length.ToString("#,#"), 9126805504.ToString("#,#"));

                        PopulateStatusTextBox(message, true);

                        ObjFileImageInfo.PathsAndFileNames.Remove(badFile);

                        //Next, remove from call records found if present
                        if (WsSqlRecordedCalls != null)
                        {
                            // Iterates over a copy so the array can be replaced inside the loop;
                            // the break after the first removal means at most one call record is
                            // removed per oversized file.
                            foreach (var sqlCall in WsSqlRecordedCalls.ToList())
                            {
                                var recordFilePath = workingDirectory + "\\" + GetRecordingFileName(sqlCall.RecordingFileLocation);

                                // Matches against the whole oversized list, not just badFile, so
                                // on this pass the removed record may belong to a different
                                // oversized file than the current one.
                                if (oversizedFileList.Contains(recordFilePath))
                                {
                                    var queryIndex = Array.IndexOf(WsSqlRecordedCalls, sqlCall);

                                    if (queryIndex >= 0)
                                    {
                                        //http://stackoverflow.com/questions/3806808/remove-elements-from-string-array-in-java
                                        try
                                        {
                                            var tempList = WsSqlRecordedCalls.ToList();
                                            tempList.RemoveAt(queryIndex); //either close the stream as we've already moved past the oversized file (gut feeling is to break)
                                            WsSqlRecordedCalls = tempList.ToArray();
                                            break;
                                        }
                                        catch (Exception threadEx)
                                        {
                                            Log.LogWrite(ErrorMessageString(threadEx));
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        //Next, remove from call records found if present
                        if (WsSqlScreenRecordingVideo != null)
                        {
                            // Applies the same single-removal rule to screen recording segments as
                            // to the call records above.
                            foreach (var screenRecSegment in WsSqlScreenRecordingVideo.ToList())
                            {
                                var recordFilePath = workingDirectory + "\\" + GetRecordingFileName(screenRecSegment.RecordingFileLocation);

                                if (oversizedFileList.Contains(recordFilePath))
                                {
                                    var queryIndex = Array.IndexOf(WsSqlScreenRecordingVideo, screenRecSegment);

                                    if (queryIndex >= 0)
                                    {
                                        try
                                        {
                                            //http://stackoverflow.com/questions/3806808/remove-elements-from-string-array-in-java
                                            var tempList = WsSqlScreenRecordingVideo.ToList();
                                            tempList.RemoveAt(queryIndex); //don't assume the next file is smaller ... either close the stream as we've already moved past the oversized file (break)
                                            WsSqlScreenRecordingVideo = tempList.ToArray();
                                            break;
                                        }
                                        catch (Exception threadEx)
                                        {
                                            Log.LogWrite(ErrorMessageString(threadEx));
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                Log.LogWrite(String.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(timer)));
            }
        }

        /// <summary>
        /// Picks the output format from the largest single item, either one audio file or one
        /// message's attachments together, and returns true when a format was selected.
        /// </summary>
        private bool ResetOutputDiskMinimumSize()
        {
            Stopwatch timer = new Stopwatch();

            timer.Start();

            Log.LogWrite(String.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

            bool result = false;

            var fileList = (ObjFileImageInfo == null) ? new List<string>() : ObjFileImageInfo.PathsAndFileNames.ToList();

            try
            {
                Log.LogWrite(string.Format("Before output media size: {0}", ArcStateItems._formatFileSize.ToString("#,#")));

                // Max throws on an empty list; the only caller shown calls this only when the path
                // list has at least one entry.
                long maxAudio = fileList.Max(item => new FileInfo(item).Length);

                Log.LogWrite(string.Format("Largest audio group item in list: {0}", maxAudio.ToString("#,#")));

                long maxMessageGroup = LargestMessageGroupSize();

                Log.LogWrite(string.Format("Largest message group item in list: {0}", maxMessageGroup.ToString("#,#")));

                //max file size value to max of listItem & cgBoundValue (per item group: audio or chat, not aggregate)
                long maxGroupableFileItems = Math.Max(maxAudio, maxMessageGroup);

                Log.LogWrite(string.Format("Largest item to store on image: {0}", maxGroupableFileItems.ToString("#,#")));

                //change the output image type
                //------------------------------------
                //DVD, 4.7 - 7.95 GB, (4,707,319,808 - 9,126,805,504 bytes) (4.7 - 9.12 GB) = 7, MULTILAYERED, MAX: ~8.5 GB
                //DVD, 700-800 MB, (713.672 - 815.821 MB) (731,906,048 - 855,365,632 bytes) (0.71 - 0.81 GB) = 2, SINGLE-LAYERED, MAX: ~900 MB
                //CD, 700-1024 MB, (713.672 - 1024 MB) = 7ish? (656,399,929 - 1,073,741,824 bytes) (0.66 - 1.02 GB)
                //120min Blank Minidisc, 305.18 MB = 1, (319,969,280 bytes) (0.32 GB)
                //80min Blank Minidisc, 204.12 MB = 1 (214,026,240 bytes) (0.22 GB)
                //74min Blank Minidisc, 185.49 MB = 1 (194,505,276 bytes) (0.20 GB)
                //60min Blank Minidisc, 152.59 MB = 1, (159,984,640 bytes) (0.16 GB)

                //Approximate Max iso9600-1999 Levels 1, 2 & 3 single-sided capacity: (CD-R) - 651 MB (682,590,208 bytes) is the lower limit

                //Note:  the available images range from 4.71 GB for a single-layer DVD, to 8.54 GB for a dual-layer DVD

                //Note:  ISO-9960 defines a block size of 2048 bytes 
                //Data is typically formatted using "sectors" each being 2048 bytes long

                //Note:  ISO images usually follow the ISO-9660 standard - have a max size of 650 MB or 2 GB (lim 1999)

                //Note:  UDF images are a superset of ISO-9960 & can support huge file sizes with no file system limitation issue
                //                                              
                //Note:  UDF images support really large single files, multiple files, directory structures, etc. 
                //     - however, we do have this limitation that volume sets don't span multiple discs as media creation is not included in this feature
                //
                if (maxGroupableFileItems >= ArcStateItems._formatFileSize)
                {
                    // Already at the largest supported size, so no format can hold the item; the
                    // exception leaves through the finally block without being caught in this
                    // method.
                    if (ArcStateItems._formatFileSize.Equals(9126805504) /*AKA (uint)(int.MaxValue * 4.25) == NEW max single dvd*/)
                    {
                        result = true;

                        string message = string.Format("Largest file size found is greater than: {0}", ArcStateItems._formatFileSize.ToString("#,#"));

                        Log.LogWrite(message);

                        throw new SRIPArchiveClientFormException(message);
                    }

                    //NOTE:  ISO = 2 GB MAX; UDF = truly enormous; even when not configured
                    if(maxGroupableFileItems >= 2147483648 /*AKA (uint)int.MaxValue == OLD max single iso9660/(DVD) running iso level 3*/)
                    {
                        result = ArcStateItems._udfFileSystemRequired = radioBtnOther.Checked = true;

                        Log.LogWrite(string.Format("Oversized file size found is greater than: {0} --- set file image type to {1}", 2147483648.ToString("#,#"), "UDF"));
                    }
                    else
                    {
                        // Below 731,906,048 bytes neither range matches, and the result stays
                        // false with no button changed.
                        if (maxGroupableFileItems >= 731906048 /*AKA max size of a standard dvd?*/ && maxGroupableFileItems < 5042392268 /*(DVD-9 5.04GB, 25.00GB - DVD-18)*/)
                        {
                            result = radioBtnDVD.Checked = true;
                        }

                        // For example, a 6,000,000,000 byte item falls in this range and selects
                        // Other rather than DVD.
                        if (maxGroupableFileItems >= 5042392268 && maxGroupableFileItems < 9126805504 /*(DVDs + (DVD-18 8.54GB, 50.00GB))*/)
                        {
                            result = radioBtnOther.Checked = true;
                        }
                    }
                }
            }
            finally
            {
                Log.LogWrite(string.Format("After output media size: {0}", ArcStateItems._formatFileSize.ToString("#,#")));

                Log.LogWrite(String.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(timer)));
            }

            return result;
        }

        /// <summary>
        /// Returns the largest total attachment size for any single MessageId plus 250,000 bytes,
        /// or 0 when there are no attachments.
        /// </summary>
        private long LargestMessageGroupSize()
        {
            long largestGroupedAttachment = 0;

            if (WsSqlMessageAttachments == null || WsSqlMessageAttachments.Length == 0) return largestGroupedAttachment;

            // This first grouping only logs per-message attachment counts and does not affect the
            // returned size.
            var caseQuery = (from m in this.WsSqlMessageAttachments
                             group m by m.MessageId
                                 into g
                                 select new { g.Key, ItemCount = g.Count() }).ToList();

            foreach (var c in caseQuery)
            {
                Log.LogWrite(string.Format("Key: {0} Item Count: {1}", c.Key, c.ItemCount));
            }

            //http://stackoverflow.com/questions/3236845/linq-select-items-from-the-lists-which-contains-some-items-from-another-list
            //http://stackoverflow.com/questions/7229306/adding-a-condition-to-linq-groupby-method
            var query = (from m in this.WsSqlMessageAttachments
                         group m by m.MessageId
                             into g
                             select new { g.Key, TotalBytes = g.Sum(ma => ma.ContentLength) }).ToList();

            // Example: a message with attachments of 1,000,000 and 500,000 bytes gives a total of
            // 1,500,000, so 1,750,000 is returned if it is the largest group.
            largestGroupedAttachment = query.Max(i => i.TotalBytes);

            foreach (var c in query)
            {
                Log.LogWrite(string.Format("Key: {0} Total Bytes: {1}", c.Key, c.TotalBytes));
            }

            //collect then fudge zone for header/footer (due to partial file size calc)
            //This is due to the way content is aggregated for a call - the messageid is used so spanned files can
            //fail outright if one fails to download properly/fully.  Adding the 250k fudge will help us collect the extra bit
            //of the file if one is present.
            return largestGroupedAttachment + 250000;
        }

        /// <summary>
        /// Runs on a pool thread. It re-downloads listed files that are empty on disk but whose
        /// index entry has a duration above zero, and lowers NoIsoImageFileCount for each download
        /// that fails.
        /// </summary>
        private void VerifyFilesDownloadedForNoISOImage(object zeroByteFileHandlerObject)
        {
            Stopwatch fileDownloadTimer = new Stopwatch();

            fileDownloadTimer.Start();

            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

            //http://stackoverflow.com/questions/754748/c-sharp-create-explicit-copy-of-an-array
            var arrayRecordedCalls = WsSqlRecordedCalls == null ? new List<RecordedCalls>().ToArray() : WsSqlRecordedCalls.ToArray();

            var fileDownloadWorkObject = zeroByteFileHandlerObject as ZeroByteFileHandlerForNoISOImageObject;

            try
            {
                if (fileDownloadWorkObject == null)
                {
                    return;
                }
                
                //load the directory where *.GSM files were downloaded to
                var mediafileDirectory = new FileInfo(ArcStateItems._isoDirectoryLayout).DirectoryName;

                var gsmDirectory = mediafileDirectory != null ? new DirectoryInfo(mediafileDirectory) : null;

                if (gsmDirectory == null)
                {
                    return;
                }

                //first look to see if there are any zero-byte files present in the download folder.
                var downloadedFiles = gsmDirectory.GetFiles();

                //To cover RTO/Voice-only cases we'll heal these first - otherwise an RTO only scenario
                //will continuously attempt to sync, catch and process an out of sync event (live recording still in progress)
                var zeroByteCount = downloadedFiles.Count(
                    fileInfo => fileInfo.Length < 1 &&
                    fileDownloadWorkObject.NoIsoImageFileInfo.PathsAndFileNames.Contains(fileInfo.FullName));

                Log.LogWrite("Count of files with zero bytes: " + zeroByteCount);

                if (zeroByteCount <= 0)
                {
                    return;
                }

                var zbFiles = gsmDirectory.GetFiles();

                // The folder is listed again instead of reusing downloadedFiles, so the set re-fetched
                // may differ from the set counted if files changed in between.
                foreach (var zeroByteFile in zbFiles.Where(fileInfo => fileInfo.Length < 1 && fileDownloadWorkObject.NoIsoImageFileInfo.PathsAndFileNames.Contains(fileInfo.FullName)))
                {
                    if (zeroByteFile != null)
                    {
                        var path = zeroByteFile.FullName;

                        // The index CSV file is never re-downloaded, even when it is empty.
                        if (String.IsNullOrEmpty(path) || path.Contains(ArcStateItems._indexCsvFileName))
                        {
                            continue;
                        }

                        var indexData = fileDownloadWorkObject.NoIsoImageFileInfo.ISOIndexFileDetailsList.Find(i => i.RecordedFileName.Equals(path));

                        //shouldn't appear in daily list- not hooked to a call record (historically an MSO issue - voice capture device is x SDP & other is RegistrationAddress (RTO))
                        if (indexData != null)
                        {
                            // A zero duration means an empty file is expected, so it is only
                            // logged and not fetched again.
                            if (indexData.Duration > 0)
                            {
                                //flag as oddity to be reviewed appropriately
                                try
                                {
                                    // When the status box cannot be written, the message is kept
                                    // as a transport error instead.
                                    if (!PopulateStatusTextBox(String.Format(Properties.Resources.RES_ZeroByteFileFound, path, indexData.Duration), true))
                                    {
                                        SaveTransportErrors(string.Format(Properties.Resources.RES_ZeroByteFileFound, path, indexData.Duration));
                                    }
                                }
                                catch (Exception threadReportingException)
                                {
                                    Log.LogWrite(ErrorMessageString(threadReportingException));
                                }

                                var queryResult = arrayRecordedCalls.FirstOrDefault(n => n.CallID.Equals(indexData.CallID));

                                if (queryResult != null)
                                {
                                    // The target is the layout path with the file name appended
                                    // directly, which differs from the path built with a "\\"
                                    // separator earlier; the success log reads the size from the
                                    // original path.
                                    var localzerobytefile = ArcStateItems._isoDirectoryLayout + GetRecordingFileName(queryResult.RecordingFileLocation);

                                    // The constructor argument is passed as 300000; each
                                    // re-download uses a new client with the default Windows
                                    // credentials.
                                    using (var client = new ArchiveWebClient(300000))
                                    {
                                        client.UseDefaultCredentials = true;

                                        try
                                        {
                                            client.DownloadFile(new Uri(queryResult.RecordingFileLink), localzerobytefile);

                                            Log.LogWrite(string.Format("Successfully downloaded {0} - bytes: {1}", path, new FileInfo(path).Length));
                                        }
                                        catch (Exception ex)
                                        {
                                            ArcStateItems._msgs = string.Format(Properties.Resources.RES_VerifyZeroByteFileDownloadError, localzerobytefile,
                                                fileDownloadWorkObject.NoIsoImageFileCount, fileDownloadWorkObject.NoIsoImageFileCount - 1, ErrorMessageString(ex));

                                            if (!PopulateStatusTextBox(ArcStateItems._msgs, true))
                                            {
                                                UpdateEventViewer(ArcStateItems._msgs, EventLogEntryType.Error);
                                            }

                                            fileDownloadWorkObject.NoIsoImageFileCount--;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                Log.LogWrite(string.Format("Recording duration is 0 - valid zero-byte file: {0}", path));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ArcStateItems._msgs = ErrorMessageString(ex);

                if (!PopulateStatusTextBox(ArcStateItems._msgs, true))
                {
                    UpdateEventViewer(ArcStateItems._msgs, EventLogEntryType.Error);
                }
            }
            finally
            {
                Log.LogWrite(String.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(fileDownloadTimer)));

                // Signalled in finally so the UI thread's WaitOne after queueing this work item
                // always wakes, including on the early returns and when an exception is caught;
                // without it the completed handler would block forever.
                ArcStateItems.AutoEventFixZeroByteFileDownloadNoISO.Set();
            }
        }
    }
}
