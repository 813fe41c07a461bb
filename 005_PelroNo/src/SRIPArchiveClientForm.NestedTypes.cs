using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.ServiceModel;
using System.Windows.Forms;

 

namespace PelroNo
{
    public partial class SRIPArchiveClientForm : Form
    {
        private static bool DetermineQuickTime(ArchiveWebRefClassic.RecordedCalls rcObj)
        {
            // This is true when the call has a recording file location or a video recording file,
            // and false only when both are absent.
            bool filled = string.IsNullOrEmpty(rcObj.RecordingFileLocation).Equals(false) || rcObj.HasVideoRecordingFile;
            return filled;
        }

        #region STATIC VERSION INFO VARIABLE
        /// <summary>
        /// holds the version number of this application
        /// </summary>

        private static string _appVersionNumber = null;

        /// <summary>
        /// this will hold the product name of the this application
        /// </summary>
        private static readonly string ProductApplicationName = Application.ProductName;
        #endregion

        #region STATIC CONFIG FILE VARIABLES
        private static readonly string AudioExtensionConfigItem = ConfigurationManager.AppSettings["AudioExtensionList"];
        private static readonly string ValidFileExtensionsConfigItem = ConfigurationManager.AppSettings["ValidFileExtensions"];
        #endregion
        #region STATIC NON-CONFIG FILE VARIABLES

        /// <summary>
        /// List of audio format (extensions) which should be recorded cuts
        /// </summary>
        private static List<string> _audioExtensionList = new List<string>();

        /// <summary>
        /// List of ALL file types which can be ripped
        /// </summary>
        private static List<string> _validFileExtensionsList = new List<string>(); //Hold ALL valid file extension (MP3,SRF,MP3E,SRFE)

        /// <summary>
        /// List of file types which we will allowQuickTime to download, grab info, and burn
        /// </summary>
        private static List<string> _recordedCallsExtensionsList = new List<string>(); //Holds (MP3,MP3E)

        #region -- nullable bool's --

        private static bool? _hasQuickTime = null;


        #endregion
        #endregion

        #region CUSTOM CLASSES / ENUMS
        /// <summary>
        /// Class holds the ability to add the CallId
        /// </summary>
        public class VideoCallZipFile
        {
            public long CallId { get; set; }
            public string DownloadFileName { get; set; }
            public string ZipFileLocation { get; set; }
        }

        public class LaunchVideoFileObject
        {
            public DataGridViewCellEventArgs GridViewCellEvent { get; set; }
            public string VideoFileName { get; set; }
        }

        /// <summary>
        /// this will hold the details to properly handle zero-byte files
        /// </summary>
        public class ZeroByteFileHandlerObject
        {
            public FileImageInfo.ISOIndexFileDetails ISOIndexFileDetails { get; set; }
        }

        public class ZeroByteFileHandlerForNoISOImageObject
        {
            public FileImageInfo NoIsoImageFileInfo { get; set; }
            public int NoIsoImageFileCount { get; set; }
        }



        private enum ISOFileType
        {
           CD = 0,
           DVD = 1,
           UDF = 2

        };

        private enum SupportedDownloadFileTypes
        {
            MP3 = 0,
            SRF = 1,
            MP3E = 2,
            SRFE = 3,
            XML = 4,
            MAF = 5,
            ZIP = 6

        };


        /// <summary>
        /// This is intended to hold the progress information of a download
        /// </summary>
        public class ObjProgressInfo
        {
            public string FileName;
            public int RecCount;
            public long FileSize;
            public int FilesRemaining;
            public bool Startup;
            public bool Completed;
        }


        /// <summary>
        /// This is intended to hold all objects which are being passed around to construct the *.ARC file
        /// </summary>
        public class DownLoadFileObject
        {
            public BackgroundWorker _bgWorkerWebServiceMP3;
            public FileImageInfo _objFileImageInfo;
            public int _totalWeDownloadedSuccessfully;
            public ObjProgressInfo _objPI;
            public ArchiveWebRefClassic.RecordedCalls _rc;
            public string _downLoadPath;
            public string _recordingLinkURL;
            public ArchiveWebRefClassic.ScreenRecordingForArchival _srfa;
            public ArchiveWebRefClassic.MessageAttachment _ma;
            public VideoCallZipFile _vczf;

            /// <summary>
            /// Stores all download file types, this combination:
            ///     <see cref="FileImageInfo.ISOIndexFileDetailsList"/>
            ///     <see cref="FileImageInfo.ArchiveDatabaseFieldsList"/>  
            /// ...must be kept synchronized, unable to enforce this level of synchronization during testing/reliability of this code base
            /// hence the single method call for accessing the underlying private properties
            /// </summary>
            public bool StoreFileDownLoadResults(DownLoadFileObject dObj)
            {
                var successStored = true;
                var videoRecordingDownLoadPathAndName = string.Empty;
                var messagesXmlDownLoadPathAndName = string.Empty;
                var messageAttachmentDownLoadPathAndName = string.Empty;
                var videoCallZipFileDownLoadPathAndName = string.Empty;

                try
                {
                    #region -- add these to the 'PathsAndFileNames' property --

                    //if this file exists already, then don't add the file twice (or more)
                    if (dObj._objFileImageInfo.PathsAndFileNames.Contains(dObj._downLoadPath))
                    {
                        Log.LogWrite("StoreFileDownLoadResults(): dObj._objFileImageInfo.PathsAndFileNames already contains " + dObj._downLoadPath);
                        return false;
                    }

                    //add this file, don't worry that we haven't actually downloaded (we have, on a separate background thread)
                    dObj._objFileImageInfo.PathsAndFileNames.Add(dObj._downLoadPath);
                    var mainDownLoadPath = dObj._downLoadPath;

                    //'ScreenRecording' download path information
                    if (ArcStateItems._doNotDownloadScreenRecordingFiles.Equals(false) && dObj._srfa != null && !string.IsNullOrEmpty(dObj._srfa.RecordingFileLocation))
                    {
                        var storageLocationInfo = new FileInfo(dObj._downLoadPath);
                        // The screen recording is placed in the same folder as the main download.
                        // For example, a download path of "C:\arc\123.mp3" gives "C:\arc\" plus
                        // the name returned by GetRecordingFileName.
                        videoRecordingDownLoadPathAndName = Path.Combine(storageLocationInfo.DirectoryName, GetRecordingFileName(dObj._srfa.RecordingFileLocation));

                        //add this file, don't worry that we haven't actually downloaded (we have, on a separate background thread)
                        dObj._objFileImageInfo.PathsAndFileNames.Add(videoRecordingDownLoadPathAndName);
                    }

                    if (ArcStateItems._doNotDownloadMessageFiles.Equals(false) && !string.IsNullOrEmpty(dObj._downLoadPath))
                    {
                        var extension = Path.GetExtension(dObj._downLoadPath);
                        if (extension != null && extension.ToUpper().Equals(".XML"))
                        {
                            messagesXmlDownLoadPathAndName = dObj._downLoadPath;
                            // Clearing the path here means the stored record's
                            // MP3DownLoadPathAndFileName and RecordedFileName are empty. The XML
                            // path is carried only in the MessagesXml fields. The video-call step
                            // below uses the path as it was before clearing.
                            dObj._downLoadPath = String.Empty; //empty the DownLoadpath so 'messages.xml' is not added twice
                        }
                        else if ((extension != null && (!extension.ToUpper().Equals(".MP3") && !extension.ToUpper().Equals(".ZIP") && !extension.ToUpper().Equals(".MP3E") && !extension.ToUpper().Equals(".WAV") && !extension.ToUpper().Equals(".SRF") && !extension.ToUpper().Equals(".SRFE"))) || 
                                 (dObj._ma != null && GetRecordingFileName(dObj._ma.MessageAttachmentFileLocation) == GetRecordingFileName(dObj._downLoadPath)))
                        {
                            messageAttachmentDownLoadPathAndName = dObj._downLoadPath;
                            dObj._downLoadPath = String.Empty; //empty the DownLoadpath so 'Message Attachment' is not added twice
                        }
                        
                    }
                    
                    //'VideoCallZipFile' download path information
                    if (ArcStateItems._doNotDownloadVideoCallZipFiles.Equals(false) && dObj._vczf != null && !string.IsNullOrEmpty(dObj._vczf.DownloadFileName))
                    {
                        var storageLocationInfo = new FileInfo(mainDownLoadPath);
                        // The video-call package is likewise placed beside the main download,
                        // using the server-supplied DownloadFileName.
                        videoCallZipFileDownLoadPathAndName = Path.Combine(storageLocationInfo.DirectoryName, dObj._vczf.DownloadFileName);

                        //add this file, don't worry that we haven't actually downloaded (we have, on a separate background thread)
                        dObj._objFileImageInfo.PathsAndFileNames.Add(videoCallZipFileDownLoadPathAndName);
                    }

                    //update  'ISOIndexFileDetailsList' & 'ArchiveDatabaseFieldsList'
                    if (dObj._rc != null)
                    {
                        StoreRecordedCallsData(dObj, videoRecordingDownLoadPathAndName, messagesXmlDownLoadPathAndName, messageAttachmentDownLoadPathAndName, videoCallZipFileDownLoadPathAndName);
                    }
                    else if (dObj._ma != null)
                    {
						StoreMessageAttachmentsData(dObj, videoRecordingDownLoadPathAndName, messagesXmlDownLoadPathAndName, messageAttachmentDownLoadPathAndName, videoCallZipFileDownLoadPathAndName);
                    }

                    #endregion
                }
                catch (Exception ex)
                {
                    // This runs inside the catch. If writing to the event log throws, that
                    // exception leaves StoreFileDownLoadResults instead of producing a false
                    // return.
                    UpdateEventViewer(ProductApplicationName, ex.Message, EventLogEntryType.Warning);
                    successStored = false;
                }

                return successStored;
            }

            /// <summary>
            /// This function is intended to be used when we've downloaded all files remove the ones with zero-byte sized files
            /// <para/>
            /// Business logic (expected execution)
            /// 		1) If the user is downloading 'ONLY' messages / attachments, the calls to this function will be 0
            /// 		- Note: This is because in 'StoreFileDownLoadResults()' this parameter 'rc' would be 'null' (since downloading messages), and no
            /// 		        call to 'RemoveFileDownLoadResults()' would ever be made.
            /// 
            ///         2) If the user is downloading messages / attachments along with call data the calls to this function would increment by 1 for each
            ///            call, and the file would be removed if its size is eqaul to 0.
            /// 		- Note: This is because 'rc' (in 'StoreFileDownLoadResults()') is no longer null, but 'validated'...which is needed if the user wants to
            /// 		        include call data with messages / attachments.
            /// 
            /// In '3)' below, this function could potentially remove an already added file entry in: dObj._objFileImageInfo.ISOIndexFileDetailsList.ScreenRecordingFileName,
            /// if something goes wrong with the naming scheme of the file.
            /// 
            /// 		3) Messages without call data 
            /// 		- ISOIndexFileDetails.ScreenRecordingFileName could potentilally be removed IF messages / attachments are downloaded
            /// 		  WITHOUT CALL data
            /// 
            /// 		  *** This is important: If a message(s) / attachment(s) were downloaded without call data,
            /// 		  then the next call in this code base:
            /// 		          ISOIndexFileDetails.CallID =  or != dObj._rc.CallID;
            /// 		  ...these values would not be equal so the logic WOULD in this function, WOULD in fact REMOVE...
            /// 		  
            /// 		     dObj._objFileImageInfo.PathsAndFileNames.Remove(dObj._downLoadPath);
            ///                     
            /// 		  ...IF AND ONLY IF:
            /// 		  
            ///     	       1) zero-byte sized file exists(if this is TRUE, 'ISOIndexFileDetails.CallID' == '0' -- (meaning no call data was downloaded)
            /// 		  
            /// 		  2) BOTH 'ScreenRecording' && 'VideoCallZipFile' == null
            /// 
            /// in practice this shouldn't happen, since messages / attachments (wich are zero-byte files) are downloaded and will not have the 'ScreenRecording'
            /// or 'VideoCallZipFile' file type associated with them...in other words 'File.Exists(dObj._downLoadPath)'...should be '==' 'false'
            /// 
            /// </summary>
            /// <param name="dObj">The Archive file's combined object</param>
            public bool RemoveFileDownLoadResults(DownLoadFileObject dObj)
            {
                var successRemoved = true;

                try
                {
                    #region -- remove these from the 'PathsAndFileNames' property --

                    //attempting to remove the bad message / attachment data from: ISOIndexFileDetailsList & ArchiveDatabaseFieldsList
                    if (dObj._objFileImageInfo.PathsAndFileNames.Contains(dObj._downLoadPath))
                    {
                        Log.LogWrite("RemoveFileDownLoadResults(): dObj._objFileImageInfo.PathsAndFileNames contains " + dObj._downLoadPath);
                        dObj._objFileImageInfo.PathsAndFileNames.Remove(dObj._downLoadPath);

                        //if entry was a potential 'screenrecording' we only want to remove that entry in ISOIndexFileDetailsList 
                        var downloadPath = dObj._downLoadPath;
                        var isScreenRecordingFile = downloadPath.ToLower().EndsWith(".srf") || downloadPath.ToLower().EndsWith(".srf.zip");

                        //update  'ISOIndexFileDetailsList'
                        if (dObj._objFileImageInfo.ISOIndexFileDetailsList != null)
                        {
                            // This requires _rc to be non-null. On a null _rc the exception is
                            // caught and false is returned, with the path already removed.
                            var localCallId = dObj._rc.CallID; 
                            // When more than one entry shares this CallID, the entry whose file
                            // name matches the download path is chosen. StoreMessageAttachmentsData
                            // gives every entry CallID 0, so a call ID of 0 with more than one
                            // message entry reaches that case.
                            var matches = dObj._objFileImageInfo.ISOIndexFileDetailsList.Where(i => i.CallID.Equals(localCallId)).ToList();
                            var isoObject = matches.Count > 1
                                ? matches.FirstOrDefault(i => dObj._downLoadPath.Equals(i.RecordedFileName) || dObj._downLoadPath.Equals(i.ScreenRecordingFileName))
                                : matches.FirstOrDefault();
                            if (isoObject != null)
                            {
                                Log.LogWrite("Updating callID: " + localCallId);
                                var index = dObj._objFileImageInfo.ISOIndexFileDetailsList.IndexOf(isoObject);

                                //remove only the 'isoObject.ScreenRecordingFileName' if the bad file entry was a 'ScreenRecording' file type
                                if (isScreenRecordingFile)
                                {
                                    var screenVal = dObj._objFileImageInfo.ISOIndexFileDetailsList[index].ScreenRecordingFileName;
                                    if (screenVal != null)
                                    {
                                        dObj._objFileImageInfo.ISOIndexFileDetailsList[index].ScreenRecordingFileName = string.Empty;
                                    }
                                    
                                }
                                //OR clear the recorded file name
                                else
                                {
                                    var recVal = dObj._objFileImageInfo.ISOIndexFileDetailsList[index].RecordedFileName;
                                    if (recVal != null)
                                    {
                                        dObj._objFileImageInfo.ISOIndexFileDetailsList[index].RecordedFileName = string.Empty;
                                    }
                                }
                            }
                        }
                    }

                    #endregion
                }
                catch (Exception ex)
                {
                    UpdateEventViewer(ProductApplicationName, ex.Message, EventLogEntryType.Warning);
                    successRemoved = false;
                }

                return successRemoved;
            }

            /// <summary>
            /// This function should store all download files that are to be included to CreateISO whether or not they have call data in them
            /// or STRICTLY messages / attachments / messaes & attachments
            /// </summary>
            private static void StoreRecordedCallsData(DownLoadFileObject dObj, 
                                               string videoDownloadPathAndName, 
                                               string messagesXmlDownloadPathAndName, 
                                               string messageAttachmentDownloadPathAndName,
                                               string videoCallZipFileDownloadPathName)
            {
                var sw = new Stopwatch();
                sw.Start();
                Log.LogWrite(string.Format("Enter {0}()...", MethodInfo.GetCurrentMethod().Name));
                try
                {
                    var archiveDatabaseFields = dObj._objFileImageInfo.ArchiveDatabaseFieldsList;
                    // The two lists use different "no value" markers. Here MessageId and
                    // MessageAttachmentId are -1 and ScrRecordingID is null. The ISO list below
                    // uses 0 for the message IDs and -1 for RecordingId, so each list has to be
                    // checked against its own marker.
                    archiveDatabaseFields.Add(new FileImageInfo.ArchiveDatabaseFields()
                    {
                        CallId = dObj._rc.CallID,
                        MP3DownLoadPathAndFileName = dObj._downLoadPath,
                        UserName = dObj._objFileImageInfo.UserName,
                        CallDateTime = dObj._rc.CallTime,
                        ArchiveFileName = dObj._objFileImageInfo.ArchiveFileName,
                        ScreenRecordingDownLoadPathAndFileName = videoDownloadPathAndName,
                        ScrRecordingID = dObj._srfa == null ? (long?)null : dObj._srfa.RecordingId,
                        MessageId = -1,
                        MessageAttachmentId = -1,
                        MessagesXmlDownLoadPathAndFileName = messagesXmlDownloadPathAndName,
                        MessageAttachmentDownLoadPathAndFileName = messageAttachmentDownloadPathAndName,
						VideoCallZipFileDownLoadPathAndFileName = videoCallZipFileDownloadPathName
                    });

                    var isoIndexFileDetails = dObj._objFileImageInfo.ISOIndexFileDetailsList;
                    isoIndexFileDetails.Add(new FileImageInfo.ISOIndexFileDetails()
                    {
                        CallID = dObj._rc.CallID,
                        RecordedFileName = dObj._downLoadPath,
                        UserName = dObj._objFileImageInfo.UserName,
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
                        LocLookupDisplay = String.Empty,
                        Selected = false, //initial values..will get populated elsewhere:  PopulateToolStripRecordedFilesWorker_DoWork()
                        ScreenRecordingFileName = videoDownloadPathAndName,
                        RecordingId = dObj._srfa == null ? -1 : dObj._srfa.RecordingId,
                        AudioPosition = dObj._srfa == null ? -1 : dObj._srfa.AudioPosition,
                        StartPos = dObj._srfa == null ? -1 : dObj._srfa.StartPos,
                        EndPos = dObj._srfa == null ? -1 : dObj._srfa.EndPos,
                        RecordingGuid = dObj._srfa == null ? String.Empty : dObj._srfa.RecordingGuid,
                        MessageId = 0,
                        MessageAttachmentId = 0,
                        MessagesXmlFileName = messagesXmlDownloadPathAndName,
                        MessageAttachmentFileName = messageAttachmentDownloadPathAndName,
                        MessageEntry = string.IsNullOrEmpty(messagesXmlDownloadPathAndName) == false ||
                                  string.IsNullOrEmpty(messageAttachmentDownloadPathAndName) == false,
						VideoCallZipFileName = videoCallZipFileDownloadPathName
                    });
                }
                finally
                {
                    Log.LogWrite(string.Format("Exit {0}()...{1}", MethodInfo.GetCurrentMethod().Name, FormatElapsedTime(sw)));
                }
            }

            private static void StoreMessageAttachmentsData(DownLoadFileObject dObj,
                                                string videoDownloadPathAndName,
                                                string messagesXmlDownloadPathAndName,
                                                string messageAttachmentDownloadPathAndName,
		                                        string videoCallZipFileDownloadPathName)
            {
                var sw = new Stopwatch();
                sw.Start();
                Log.LogWrite(string.Format("Enter {0}()...", MethodInfo.GetCurrentMethod().Name));
                try
                {
                    //for the Excel CSV data file 
                    var archiveDatabaseFields = dObj._objFileImageInfo.ArchiveDatabaseFieldsList;
                    // CallId is always 0 and CallDateTime is the moment of storing, not the
                    // message's time. Every entry from this routine therefore shares call ID 0.
                    // This requires _ma to be non-null, which the only caller checks.
                    archiveDatabaseFields.Add(new FileImageInfo.ArchiveDatabaseFields()
                    {
                        CallId = 0,
                        MP3DownLoadPathAndFileName = dObj._downLoadPath,
                        UserName = dObj._objFileImageInfo.UserName,
                        CallDateTime = DateTime.Now,
                        ArchiveFileName = dObj._objFileImageInfo.ArchiveFileName,
                        ScreenRecordingDownLoadPathAndFileName = videoDownloadPathAndName,
                        ScrRecordingID = dObj._srfa == null ? (long?)null : dObj._srfa.RecordingId,
                        MessageId = dObj._ma.MessageId,
                        MessageAttachmentId = dObj._ma.MessageAttachmentID,
                        MessagesXmlDownLoadPathAndFileName = messagesXmlDownloadPathAndName,
                        MessageAttachmentDownLoadPathAndFileName = messageAttachmentDownloadPathAndName,
						VideoCallZipFileDownLoadPathAndFileName = videoCallZipFileDownloadPathName
                    });

                    var isoIndexFileDetails = dObj._objFileImageInfo.ISOIndexFileDetailsList;
                    isoIndexFileDetails.Add(new FileImageInfo.ISOIndexFileDetails()
                    {
                        CallID = 0,
                        RecordedFileName = dObj._downLoadPath,
                        UserName = dObj._objFileImageInfo.UserName,
                        CallDateTime = DateTime.Now,
                        ExtnNumber = String.Empty,
                        FromNumber = String.Empty,
                        ToNumber = String.Empty,
                        Comments = String.Empty,
                        ExtensionId = Guid.Empty,
                        Location = String.Empty,
                        Md5Hash = dObj._ma.MD5Hash,
                        Duration = 0,
                        StorageSize = dObj._ma.StorageSize,
                        DirectionFlag = String.Empty,
                        FromCallerID = String.Empty,
                        ToCallerID = String.Empty,
                        LocLookupDisplay = String.Empty,
                        Selected = false, //initial values..will get populated elsewhere:  PopulateToolStripRecordedFilesWorker_DoWork()
                        ScreenRecordingFileName = videoDownloadPathAndName,
                        RecordingId = dObj._srfa == null ? -1 : dObj._srfa.RecordingId,
                        AudioPosition = dObj._srfa == null ? -1 : dObj._srfa.AudioPosition,
                        StartPos = dObj._srfa == null ? -1 : dObj._srfa.StartPos,
                        EndPos = dObj._srfa == null ? -1 : dObj._srfa.EndPos,
                        RecordingGuid = dObj._srfa == null ? String.Empty : dObj._srfa.RecordingGuid,
                        MessageId = dObj._ma.MessageId,
                        MessageAttachmentId = dObj._ma.MessageAttachmentID,
                        MessagesXmlFileName = messagesXmlDownloadPathAndName,
                        MessageAttachmentFileName = messageAttachmentDownloadPathAndName,
                        MessageEntry = string.IsNullOrEmpty(messagesXmlDownloadPathAndName) == false ||
                                  string.IsNullOrEmpty(messageAttachmentDownloadPathAndName) == false,
						VideoCallZipFileName = videoCallZipFileDownloadPathName
                    });
                }
                finally
                {
                    Log.LogWrite(string.Format("Exit {0}()...{1}", MethodInfo.GetCurrentMethod().Name, FormatElapsedTime(sw)));
                }
            }

            public void UpdateEventViewer(string appName, string eventMsg, EventLogEntryType logEntryType)
            {
                Log.LogWrite(eventMsg);
                // EventLog.WriteEntry uses appName as the event source. If that source is not
                // registered, Windows tries to create it, which needs administrative rights and
                // can throw.
                EventLog.WriteEntry(appName, eventMsg, logEntryType);
            }

        }
        #endregion

        #region CLASS SEARCH_FIELD
        public class SearchField
        {
            public string DataPropertyName { get; set; }
            public string FriendlyName { get; set; }
            public int Index { get; set; }
            public string DataTypeName { get; set; }

        }


        #endregion

        #region PROPERTY GetMessageXmlFileNames
        /// <summary>
        /// This method returns a list of absolute path / file names to all xml messages downloaded
        /// </summary>
        protected IEnumerable<string> GetMessageXmlFileNames(string fileName)
        {
            // This is an iterator, so nothing runs until the caller enumerates it. The layout path
            // and WsSqlMessages are read at that point. A null or empty layout path makes the
            // FileInfo constructor throw during enumeration.
            var directoryName = new FileInfo(ArcStateItems._isoDirectoryLayout).DirectoryName;
            if (string.IsNullOrEmpty(directoryName)) yield break;

            var directory = new DirectoryInfo(directoryName);
            if (!directory.Exists) yield break;

            //make sure we actually have messages, if not, create an empty list of Messages, as a safety
            var messages = WsSqlMessages == null ? 
                           new List<ArchiveWebRefClassic.Message>().ToArray() : 
                           WsSqlMessages.ToArray();

            // Null messages are skipped so that msg.MessageID below cannot fail on them.
            var messageCollection = messages.ToList().Where(msg => msg != null);

            // Each name is the directory plus fileName plus the message ID plus ".xml". For
            // example, "C:\arc", "msg_" and ID 42 give "C:\arc\msg_42.xml". Only files that exist
            // on disk are yielded.
            foreach(var messageFullFileName in from msg in messageCollection let messageFullFileName = string.Format("{0}{1}.xml", Path.Combine(directoryName, fileName), msg.MessageID) where File.Exists(messageFullFileName) select messageFullFileName)
            {
                yield return messageFullFileName;
            }
        }
        #endregion
    }

    #region CLASS  (ArchiveToolExtensions)
    static class ArchiveToolExtensions
    {
        public static void CloseConnection(this ICommunicationObject myServiceClient)
        {
            // Only an opened channel is closed. Created, faulted or already closed channels are
            // left as they are, with neither Close nor Abort.
            if (myServiceClient.State != CommunicationState.Opened) return;
            
            try
            {
                Log.LogWrite("About to try closing ICommunicationObject object...");
                
                // Cleanly shut-down the channel
                myServiceClient.Close();
                
                Log.LogWrite("Successfully closed ICommunicationObject object...");
                
            }
            catch (CommunicationException cex)
            {
                Log.LogWrite(cex.ToString());
                myServiceClient.Abort();
            }
            catch (TimeoutException tex)
            {
                Log.LogWrite(tex.ToString());
                myServiceClient.Abort();
            }
            catch (Exception ex)
            {
                Log.LogWrite(ex.ToString());
                myServiceClient.Abort();
                throw;
            }
        }

        public static TimeSpan Seconds(this int value)
        {
            // The arguments are days, hours, minutes and seconds, so 90.Seconds() is 1:30.
            // Negative values give a negative TimeSpan.
            return new TimeSpan(0, 0, 0, value);
        }

        public static TimeSpan Minutes(this int value)
        {
            // For example, 5.Minutes() is 0:05:00.
            return new TimeSpan(0, 0, value, 0);
        }

        public static TimeSpan Hours(this int value)
        {
            // Values of 24 or more roll over into days, so 30.Hours() is 1.06:00:00.
            return new TimeSpan(0, value, 0, 0);
        }
    }
    #endregion

    #region CLASS (ArchiveWebClient)
    class ArchiveWebClient : WebClient
    {
        public int ArchiveTimeout { get; set; }

        public ArchiveWebClient()
        {
            // 120 × 1000 ms = 120,000 ms.
            ArchiveTimeout = 120 * 1000; // 2 Minutes
        }

        /// <summary>
        /// The timeout is in milliseconds because it is copied straight into
        /// HttpWebRequest.Timeout.
        /// </summary>
        public ArchiveWebClient(int timeout)
        {
            ArchiveTimeout = timeout;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            var myHttpWebRequest = base.GetWebRequest(address) as HttpWebRequest;
            // Non-HTTP addresses get no request object from this override.
            if (myHttpWebRequest == null) return null;
            
            // The limit is CPUs times connections per CPU, for example 4 × 2 = 8. ServicePoint is
            // shared by every request to the same host, so this changes the limit for all of them,
            // not only this client.
            var wantedConnectionLimit = SRIPArchiveClientForm.NumberOfCPUs * SRIPArchiveClientForm.NumberOfCPUConnections;
            var currentConnectionLimit = myHttpWebRequest.ServicePoint.ConnectionLimit;
            if (currentConnectionLimit.Equals(wantedConnectionLimit) == false)
            {
                myHttpWebRequest.ServicePoint.ConnectionLimit = SRIPArchiveClientForm.NumberOfCPUs * SRIPArchiveClientForm.NumberOfCPUConnections;
            }
            
            myHttpWebRequest.Proxy = null; //don't send a proxy object like Telerik Fiddler, slows down performance
            // With KeepAlive off, each request opens and closes its own TCP connection.
            myHttpWebRequest.KeepAlive = false;  //release the unmanaged resource immediately after dispose
            // HTTP/1.0 is forced for every request made through this client.
            myHttpWebRequest.ProtocolVersion = HttpVersion.Version10;

            // as little as 10 or 20 seconds to as much as 100, 500 or 1200 seconds, depending upon: 
            // server configuration, network traffic, how busy Oracle and SQL Server are, whether we are downloading screenrecordings...etc..
            myHttpWebRequest.Timeout = myHttpWebRequest.Timeout.Equals(ArchiveTimeout) ? myHttpWebRequest.Timeout : ArchiveTimeout; 
            
            // This is a static field, so the last request from any instance sets the value.
            SRIPArchiveClientForm.RequestedConnectionLimit = myHttpWebRequest.ServicePoint.ConnectionLimit;
            return myHttpWebRequest;
        }
    }
    #endregion

    #region CLASS (EnumerableExtensions)
    public static class EnumerableExtensions
    {
        /// <summary>
        /// must have 'using System.Data;' reference
        /// </summary>
        /// <typeparam name="T">The object data type used by the <see cref="IList{T}"/> parameter</typeparam>
        /// <param name="data">The <see cref="IList{T}"/> object</param>
        /// <param name="tableName"><see cref="string"/>tableName</param>
        /// <returns><see cref="DataTable"/>as appropriate for method signature checking</returns>
        public static DataTable ToDataTable<T>(this IList<T> data, string tableName)
        {
            // An empty or null table name returns null instead of a table. A null data list throws
            // when it is enumerated. An empty list gives a table with columns and no rows.
            if (string.IsNullOrEmpty(tableName)) return null;
            var props = TypeDescriptor.GetProperties(typeof(T));
            using (var table = new DataTable())
            {
                table.TableName = tableName;
                foreach (PropertyDescriptor prop in props)
                    table.Columns.Add(prop.Name, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType);
                foreach (var item in data)
                {
                    DataRow row = table.NewRow();
                    foreach (PropertyDescriptor prop in props)
                        row[prop.Name] = prop.GetValue(item) ?? DBNull.Value;
                    table.Rows.Add(row);
                }
				
                return table;
            }
        } 
    }
    #endregion

    #region CLASS (Conversions)
    static class Conversions
    {
        /// <summary>
        /// Accepts a string in as hex data and returns a proper byte array of that data
        /// 
        /// NOTE 1: The max API size of an MD5 hash is 32 chars, so our encrypted chars should never exceed 32 chars          
        /// NOTE 2: But, we accomplish this first by (Loop Length/2) then limit it to 32
        /// 
        /// </summary>
        /// <param name="hexString">MD5 String in string representation</param>
        /// <returns>returns a reconstructed byte array </returns>
        public static byte[] HexToByteArray(string hexString)
        {
            if (hexString == null) return new byte[0];
            // An odd length drops the last character, so "ABC" gives one byte, 0xAB. The result is
            // capped at 32 bytes, which is the first 64 hex characters. A 32-character MD5 string
            // gives 16 bytes. Non-hex characters make Convert.ToByte throw FormatException.
            var loopValue = hexString.Length / 2;
            loopValue = loopValue > 32 ? 32 : loopValue;

            var returnBytes = new byte[loopValue];
            for (var i = 0; i < loopValue; i++)
            {
                returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            }
            return returnBytes;
        } 
        /// <summary>
        /// Converts a byte array to a string
        /// </summary>
        /// <param name="data">input byte array</param>
        /// <returns>returns a valid MD5 hash as string</returns>
        public static string ByteArrayToHex(byte[] data)
        {
            // The output is uppercase with no separators, so {0x0A, 0xFF} gives "0AFF". A null
            // array makes BitConverter throw.
            return BitConverter.ToString(data).Replace("-", "");
        }
    }
    #endregion
}
