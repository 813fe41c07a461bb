/*
 * Holds the settings and collected rows for one job as a serializable object: a date range, target
 * names, credentials, flags, and three lists whose elements are plain strings or the two nested
 * record classes. Initialize sets the strings to empty and the admin and recycle-bin flags to
 * false, and creates or empties each list. After it runs, callers can add to the lists without
 * null checks. The nested classes and the other properties only hold data.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace PelroNo
{
    [Serializable]
    public class FileImageInfo
    {
        /// <summary>
        /// The nested classes carry their own Serializable attribute because the one on
        /// FileImageInfo does not extend to the types of its members.
        /// </summary>
        [Serializable]
        public class ArchiveDatabaseFields
        {
            public long CallId { get; set; }

            public string MP3DownLoadPathAndFileName { get; set; }

            public string UserName { get; set; }

            public DateTime CallDateTime { get; set; }

            public string ArchiveFileName { get; set; }

            public string ScreenRecordingDownLoadPathAndFileName { get; set; }

            /// <summary>
            /// Nullable, so a record can carry no id at all, while the plain long ids read 0 when
            /// unset.
            /// </summary>
            public long? ScrRecordingID { get; set; }

            public string MessagesXmlDownLoadPathAndFileName { get; set; }

            public string MessageAttachmentDownLoadPathAndFileName { get; set; }

            public long MessageId { get; set; }

            public long MessageAttachmentId { get; set; }
            
            public string VideoCallZipFileDownLoadPathAndFileName { get; set; }
        }

        [Serializable]
        public class ISOIndexFileDetails
        {
            public string RecordedFileName { get; set; }

            public string UserName { get; set; }

            public DateTime CallDateTime { get; set; }

            public long CallID { get; set; }

            public long Duration { get; set; }

            public string ExtnNumber { get; set; }

            public string FromNumber { get; set; }

            public string ToNumber { get; set; }

            public string Comments { get; set; }

            public Guid ExtensionId { get; set; }

            public string Location { get; set; }

            public string Md5Hash { get; set; }

            public long StorageSize { get; set; }

            public string FromCallerID { get; set; }

            public string ToCallerID { get; set; }

            public string DirectionFlag { get; set; }

            public string LocLookupDisplay { get; set; }

            public bool Selected { get; set; }

            public string ScreenRecordingFileName { get; set; }

            public long RecordingId { get; set; }

            public string RecordingGuid { get; set; }

            public int AudioPosition { get; set; }

            /// <summary>
            /// StartPos, EndPos and AudioStorageSize are decimal rather than integral, so
            /// fractional values are kept.
            /// </summary>
            public decimal StartPos { get; set; }

            public decimal EndPos { get; set; }

            public decimal AudioStorageSize { get; set; }

            public string MessagesXmlFileName { get; set; }

            public string MessageAttachmentFileName { get; set; }

            public bool MessageEntry { get; set; }

            public long MessageId { get; set; }

            public long MessageAttachmentId { get; set; }

            public string VideoCallZipFileName { get; set; }
        }

        public DateTime StartDateRange { get; set; }
        public DateTime EndDateRange { get; set; }
        public List<string> PathsAndFileNames { get; set; }
        public string ArchiveFileName { get; set; }
        public string VolumeName { get; set; }
        public string UserName { get; set; }
        public string PassWord { get; set; }
        public bool UseObjectDates { get; set; }
        public int NumberOfDays { get; set; }
        /// <summary>
        /// Initialize leaves this, the date range, UseObjectDates, NumberOfDays and ItemCount
        /// untouched, so a Stopwatch assigned here survives a reset and is null until assigned.
        /// </summary>
        public Stopwatch StartFileCreate { get; set; }
        public bool IsAdmin { get; set; }
        public int ItemCount { get; set; }
        public bool ArchiveRecyleBin { get; set; }
        public List<ISOIndexFileDetails> ISOIndexFileDetailsList { get; set; }
        public List<ArchiveDatabaseFields> ArchiveDatabaseFieldsList { get; set; }

        public void Initialize()
        {
            // The assignment chains right to left, so all four properties end up as the same empty
            // string.
            ArchiveFileName = PassWord = UserName = VolumeName = string.Empty;
            IsAdmin = false;
            ArchiveRecyleBin = false;

            // Each list is created only when null and then cleared, so an existing list instance
            // is kept and any other code holding that same reference sees it emptied too.
            if (ArchiveDatabaseFieldsList == null)
            {
                ArchiveDatabaseFieldsList = new List<ArchiveDatabaseFields>();
            }
            ArchiveDatabaseFieldsList.Clear();

            if (PathsAndFileNames == null)
            {
                PathsAndFileNames = new List<string>();
            }
            PathsAndFileNames.Clear();

            if (ISOIndexFileDetailsList == null)
            {
                ISOIndexFileDetailsList = new List<ISOIndexFileDetails>();
            }
            ISOIndexFileDetailsList.Clear();
        }
    }
}
