/*
 * Serializable record of one message attachment: ids, an encrypted id string, a location, a hash,
 * the original name, and sizes held as long, decimal and string values. It has no behavior, and
 * HasMessageAttachmentFileLocation is set on its own rather than derived from
 * MessageAttachmentFileLocation.
 */
using System;

namespace PelroNo
{
    [Serializable]
    public class IndexLayoutMessageAttachmentsCSV
    {
        public bool UploadMessageAttachment { get; set; }

        public long MessageAttachmentID { get; set; }

        public string EncryptedMessageAttachmentID { get; set; }

        public long MessageId { get; set; }

        public string MessageAttachmentFileLocation { get; set; }

        public string MD5Hash { get; set; }

        public string OriginalFilename { get; set; }

        public long ContentLength { get; set; }

        public long StorageSize { get; set; }

        public decimal DiskSize { get; set; }

        public bool HasMessageAttachmentFileLocation { get; set; }

        public int ExtensionsRid { get; set; }

        public string MessageAttachmentPath { get; set; }

        public string FileSizeInMB { get; set; }
    }
}
