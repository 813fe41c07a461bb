/*
 * Serializable message record with the same member names and types as IndexLayoutMessagesCSV. It
 * is a separate class with no shared base, so a member added to one is not present in the other.
 * It only holds data: flags like HasMessageContent and values like ConvertedMessageTime are not
 * derived from their neighbours.
 */
using System;

namespace PelroNo
{
    [Serializable]
    public class IndexLayoutRelatedMessagesCSV
    {
        public bool UploadMessages { get; set; }

        public long MessageID { get; set; }

        public string EncryptedMessageID { get; set; }

        public Guid MessageGuid { get; set; }

        public DateTime MessageTime { get; set; }

        public string TimeString { get; set; }

        public string TimeStringMinutes { get; set; }

        public string TimeZoneDisplayName { get; set; }

        public DateTime ConvertedMessageTime { get; set; }

        /// <summary>
        /// Inside this class the name DayOfWeek resolves to this string property, not to the
        /// System.DayOfWeek enum.
        /// </summary>
        public string DayOfWeek { get; set; }

        public string DateString { get; set; }

        public string ExtnNumber { get; set; }

        public string NumberString { get; set; }

        public int ExtensionsRid { get; set; }

        public Guid ExtensionId { get; set; }

        /// <summary>
        /// DialogId, EncryptionKeyId and MessageContentId are nullable and stay null unless set,
        /// while the non-nullable ids read 0 and the Guid members read Guid.Empty.
        /// </summary>
        public long? DialogId { get; set; }

        public string ExternalDialogId { get; set; }

        public string FromNumber { get; set; }

        public string ToNumber { get; set; }

        public string FromName { get; set; }

        public string ToName { get; set; }

        public string FromDisplay { get; set; }

        public string ToDisplay { get; set; }

        public string DirectionFlag { get; set; }

        public string MessageContent { get; set; }

        public bool HasMessageContent { get; set; }

        public string Comments { get; set; }

        public int CategoryID { get; set; }

        public string CategoryName { get; set; }

        public string CategoryIconUrl { get; set; }

        public int RelatedMessagesCount { get; set; }

        public bool MessageExpires { get; set; }

        public bool ToDelete { get; set; }

        public string MD5Hash { get; set; }

        public int? EncryptionKeyId { get; set; }

        public short SyncStatus { get; set; }

        public string MessageAttachmentLinks { get; set; }

        public string MessageLinkWithRelated { get; set; }

        public string MessageLinkWithoutRelated { get; set; }

        public string MessageContentForEmailBody { get; set; }

        public string MessageContentForEmailBodyWithLink { get; set; }

        public long? MessageContentId { get; set; }
    }
}
