/*
 * Serializable record of one recorded call with no behavior. Apart from UploadCall and DiskSize,
 * each member has a like-named, like-typed property in FileImageInfo.ISOIndexFileDetails. The
 * classes are unrelated types, so values pass between them only by copying each property.
 */
using System;

namespace PelroNo
{
    [Serializable]
    public class IndexLayoutRecordedCallsCSV
    {
        public bool UploadCall { get; set; }

        public string RecordedFileName { get; set; }

        public string UserName { get; set; }

        public string ExtnNumber { get; set; }

        public long CallID { get; set; }

        public DateTime CallDateTime { get; set; }

        public string FromNumber { get; set; }

        public string ToNumber { get; set; }

        public long Duration { get; set; }

        /// <summary>
        /// Decimal, kept beside the long StorageSize; neither is computed from the other.
        /// </summary>
        public decimal DiskSize { get; set; }

        public string Location { get; set; }

        public string Comments { get; set; }

        public Guid ExtensionId { get; set; }

        public string Md5Hash { get; set; }

        public string FromCallerID { get; set; }

        public string ToCallerID { get; set; }

        public string DirectionFlag { get; set; }

        public string LocLookupDisplay { get; set; }

        public string ScreenRecordingFileName { get; set; }

        public long RecordingId { get; set; }

        public string RecordingGuid { get; set; }

        public int AudioPosition { get; set; }

        public decimal StartPos { get; set; }

        public decimal EndPos { get; set; }

        public long StorageSize { get; set; }

        public string VideoCallZipFileName { get; set; }
    }
}
