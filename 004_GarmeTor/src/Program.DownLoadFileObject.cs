/*
 * Records downloaded message files in the archive image's bookkeeping lists, removes a failed
 * download from them, writes to the Windows event log and finds per-message XML files on disk.
 * StoreMessageAttachmentsData adds a matching pair of entries, one to ArchiveDatabaseFieldsList
 * and one to ISOIndexFileDetailsList, both on the object held in _objFII.
 * RemoveFileDownLoadResults undoes a download by dropping its path from PathsAndFileNames and
 * blanking one file name in the index entry whose CallID matches _rc. GetMessageXmlFilePaths
 * lazily lists the message XML files that exist next to _isoDirectoryLayout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Xml.Linq;
using PelroNo.ArchiveWebRefClassic;
using PelroNo;

namespace GarmeTor
{
    partial class Program
    {
        public partial class DownLoadFileObject
        {
            /// <summary>
            /// Prepare each media file for Archival storage : MP3, SRF, Messages.xml and MessageAttachment file
            /// </summary>
            /// <param name="dObj"></param>
            /// <param name="videoDownloadPathAndName"></param>
            /// <param name="messagesXmlDownloadPathAndName"></param>
            /// <param name="messageAttachmentDownloadPathAndName"></param>
            /// <param name="videoCallZipFileDownloadPathName"></param>
            static void StoreMessageAttachmentsData(DownLoadFileObject dObj, String videoDownloadPathAndName,
                                                    String messagesXmlDownloadPathAndName,
                                                    String messageAttachmentDownloadPathAndName,
                                                    String videoCallZipFileDownloadPathName)
            {
                //Enter this file under FileImageInfo
                const long callId = 0;
                // Each call adds one entry here and one to ISOIndexFileDetailsList, both with
                // CallId 0, so message entries differ by MessageId and MessageAttachmentId rather
                // than by call. _ma is read without a null check and must be set first. Without a
                // screen recording (_srfa null), ScrRecordingID is null here, while the index
                // entry uses -1 and an empty RecordingGuid. MessageEntry is true when either path
                // is non-empty; for example, an empty XML path with an attachment path still gives
                // true.
                dObj._objFII.ArchiveDatabaseFieldsList.Add(new FileImageInfo.ArchiveDatabaseFields
                {
                    CallId = callId
                    ,
                    MP3DownLoadPathAndFileName = dObj._downLoadPath
                    ,
                    UserName = dObj._objFII.UserName
                    ,
                    CallDateTime = DateTime.Now
                    ,
                    ArchiveFileName = dObj._objFII.ArchiveFileName
                    ,
                    ScreenRecordingDownLoadPathAndFileName = videoDownloadPathAndName
                    ,
                    ScrRecordingID = (null != dObj._srfa) ? (long?)dObj._srfa.RecordingId : null
                    ,
                    MessageId = dObj._ma.MessageId
                    ,
                    MessageAttachmentId = dObj._ma.MessageAttachmentID
                    ,
                    MessagesXmlDownLoadPathAndFileName = messagesXmlDownloadPathAndName
                    ,
                    MessageAttachmentDownLoadPathAndFileName = messageAttachmentDownloadPathAndName
                    ,
                    VideoCallZipFileDownLoadPathAndFileName = videoCallZipFileDownloadPathName
                });

                //Update the ISOIndexFile object with the data
                dObj._objFII.ISOIndexFileDetailsList.Add(new FileImageInfo.ISOIndexFileDetails
                {
                    CallID = callId,
                    RecordedFileName = dObj._downLoadPath,
                    UserName = dObj._objFII.UserName,
                    CallDateTime = DateTime.Now,
                    ExtnNumber = String.Empty,
                    FromNumber = String.Empty,
                    ToNumber = String.Empty,
                    Comments = String.Empty,
                    ExtensionId = System.Guid.Empty,
                    Location = String.Empty,
                    Md5Hash = dObj._ma.MD5Hash,
                    Duration = 0,
                    AudioStorageSize = dObj._ma.StorageSize,
                    DirectionFlag = String.Empty,
                    FromCallerID = String.Empty,
                    ToCallerID = String.Empty
                    ,
                    LocLookupDisplay = String.Empty,
                    Selected = false,
                    ScreenRecordingFileName = videoDownloadPathAndName,
                    RecordingId = (null != dObj._srfa) ? dObj._srfa.RecordingId : -1,
                    AudioPosition = (null != dObj._srfa) ? dObj._srfa.AudioPosition : -1,
                    StartPos = (null != dObj._srfa) ? dObj._srfa.StartPos : -1,
                    EndPos = (null != dObj._srfa) ? dObj._srfa.EndPos : -1,
                    RecordingGuid = (null != dObj._srfa) ? dObj._srfa.RecordingGuid : string.Empty
                    ,
                    MessageId = dObj._ma.MessageId
                    ,
                    MessageAttachmentId = dObj._ma.MessageAttachmentID
                    ,
                    MessagesXmlFileName = messagesXmlDownloadPathAndName
                    ,
                    MessageAttachmentFileName = messageAttachmentDownloadPathAndName
                    ,
                    MessageEntry =
                        !string.IsNullOrEmpty(messagesXmlDownloadPathAndName) ||
                        !string.IsNullOrEmpty(messageAttachmentDownloadPathAndName)
                    ,
                    VideoCallZipFileName = videoCallZipFileDownloadPathName
                    // ReSharper restore StringLiteralTypo
                });

            }

            /// <summary>
            /// Update event log with passed in msg
            /// </summary>
            /// <param name="appName"></param> You can see it in Event Viewer
            /// <param name="eventMsg"></param> Specifies the event message that you want to write to the event log.
            /// <param name="logEntryType"></param> Specifies the event type of the event
            public void UpdateEventViewer(String appName, String eventMsg, EventLogEntryType logEntryType)
            {
                // appName is the event source; the installer registers "GarmeTor" in the
                // Application log, and WriteEntry tries to create an unregistered source itself.
                EventLog.WriteEntry(appName, eventMsg, logEntryType);
            }


            /// <summary>
            /// Remove the MP3 entry from the Index file since we couldn't properly down load it for the archive
            /// </summary>
            /// <param name="dObj"></param>
            /// <returns> </returns>
            public bool RemoveFileDownLoadResults(DownLoadFileObject dObj)
            {

                // True means the removal step ran without an exception, not that an entry was
                // found; any exception turns this false.
                bool removalSucceeded = true;

                // Any exception is caught and turns the result false. This includes
                // SingleOrDefault throwing when two index entries share the CallID, and by then
                // the path is already gone from PathsAndFileNames.
                try
                {
                    // When the download path was never recorded, nothing changes and the method
                    // still returns true.
                    if (dObj._objFII.PathsAndFileNames.Contains(dObj._downLoadPath))
                    {
                        Console.WriteLine(@"RemoveFileDownLoadResults(): dObj._objFII.PathsAndFileNames contains " + dObj._downLoadPath);
                        //remove the MP3 in the callList
                        dObj._objFII.PathsAndFileNames.Remove(dObj._downLoadPath);
                        // The suffix test is case-sensitive, so "X.SRF" counts as an audio file;
                        // the flag decides which file name is blanked below.
                        bool isSrfFile = dObj._downLoadPath.EndsWith(".srf");

                        //remove the MP3 in the ISOIndexFileDetailsList
                        if (dObj._objFII.ISOIndexFileDetailsList != null)
                        {
                            long rcCallId = dObj._rc.CallID;
                            // The entry is found by the call id in _rc, not by path, so _rc must
                            // describe the same download as _downLoadPath.
                            var indexEntry = dObj._objFII.ISOIndexFileDetailsList.SingleOrDefault(i => i.CallID.Equals(rcCallId));
                            if (indexEntry != null)
                            {
                                Console.WriteLine(@"Updating callID: " + rcCallId);
                                // The position is used to write the blanked name back into the
                                // list entry found above.
                                int ndx = dObj._objFII.ISOIndexFileDetailsList.IndexOf(indexEntry);

                                if (isSrfFile)
                                {
                                    string vidName = dObj._objFII.ISOIndexFileDetailsList[ndx].ScreenRecordingFileName;
                                    // ReSharper disable ConditionIsAlwaysTrueOrFalse
                                    if (vidName != null)
                                        // ReSharper restore ConditionIsAlwaysTrueOrFalse
                                    {
                                        // Blanking the name rather than removing the entry keeps
                                        // the call's other index data and drops only the
                                        // screen-recording file.
                                        dObj._objFII.ISOIndexFileDetailsList[ndx].ScreenRecordingFileName = string.Empty;
                                    }
                                }
                                else
                                {
                                    string fileName = dObj._objFII.ISOIndexFileDetailsList[ndx].RecordedFileName;
                                    if (fileName != null)
                                    {
                                        // As with the screen recording, only the audio file name
                                        // is cleared and the rest of the entry stays.
                                        dObj._objFII.ISOIndexFileDetailsList[ndx].RecordedFileName = string.Empty;
                                    }
                                }
                            }
                        }

                    }

                }
                catch (Exception)
                {
                    removalSucceeded = false;
                }

                return removalSucceeded;
            }

        }



        /// <summary>
        /// As an iterator, nothing here runs until the caller starts enumerating, so the directory
        /// and file checks reflect the disk at that moment.
        /// </summary>
        static IEnumerable<string> GetMessageXmlFilePaths(Message[] userMessages, string fileName)
        {
            // Only the directory part of _isoDirectoryLayout is used; an empty result or a missing
            // directory yields no paths.
            String isoPathName = new FileInfo(_isoDirectoryLayout).DirectoryName;

            if (String.IsNullOrEmpty(isoPathName))
            {
                yield break;
            }
            var di = new DirectoryInfo(isoPathName);
            if (!di.Exists)
            {
                yield break;
            }

            // A null userMessages array is treated as empty, and null elements are filtered out
            // below.
            Message[] msgArray = userMessages == null ? new List<Message>().ToArray() : userMessages.ToArray();


            foreach (Message msg in msgArray.ToList().Where(msg => msg != null))
            {
                string messageXmlPath = string.Format(@"{0}{1}.xml", Path.Combine(isoPathName, fileName), msg.MessageID);
                if (!File.Exists(messageXmlPath))
                {
                    // Messages without an XML file on disk are skipped without error.
                    continue;
                }
                yield return messageXmlPath;
            }
        }

    }
}
