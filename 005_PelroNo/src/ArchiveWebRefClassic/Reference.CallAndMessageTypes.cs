namespace PelroNo.ArchiveWebRefClassic {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://talrato.com/SmartRecord/ArchiveService")]
    public partial class Message : BusinessObject {
        
        private long messageIDField;
        
        private string encryptedMessageIDField;
        
        private System.Guid messageGuidField;
        
        private System.DateTime messageTimeField;
        
        private string timeStringField;
        
        private string timeStringMinutesField;
        
        private string timeZoneDisplayNameField;
        
        private System.DateTime convertedMessageTimeField;
        
        private string dayOfWeekField;
        
        private string dateStringField;
        
        private string extnNumberField;
        
        private string numberStringField;
        
        private int extensionsRidField;
        
        private System.Guid extensionIdField;
        
        private System.Nullable<long> dialogIdField;
        
        private string externalDialogIdField;
        
        private string fromNumberField;
        
        private string toNumberField;
        
        private string fromNameField;
        
        private string toNameField;
        
        private string fromDisplayField;
        
        private string toDisplayField;
        
        private string directionFlagField;
        
        private string messageContentField;
        
        private bool hasMessageContentField;
        
        private System.Nullable<long> messageContentIdField;
        
        private string commentsField;
        
        private int classificationIdField;
        
        private int categoryIDField;
        
        private string categoryNameField;
        
        private string categoryIconUrlField;
        
        private int relatedMessagesCountField;
        
        private bool messageExpiresField;
        
        private bool toDeleteField;
        
        private string mD5HashField;
        
        private System.Nullable<int> encryptionKeyIdField;
        
        private string messageAttachmentLinksField;
        
        private string messageLinkWithRelatedField;
        
        private string messageLinkWithoutRelatedField;
        
        private string messageContentForEmailBodyField;
        
        private string messageContentForEmailBodyWithLinkField;
        
        /// <remarks/>
        public long MessageID {
            get {
                return this.messageIDField;
            }
            set {
                this.messageIDField = value;
            }
        }
        
        /// <remarks/>
        public string EncryptedMessageID {
            get {
                return this.encryptedMessageIDField;
            }
            set {
                this.encryptedMessageIDField = value;
            }
        }
        
        /// <remarks/>
        public System.Guid MessageGuid {
            get {
                return this.messageGuidField;
            }
            set {
                this.messageGuidField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime MessageTime {
            get {
                return this.messageTimeField;
            }
            set {
                this.messageTimeField = value;
            }
        }
        
        /// <remarks/>
        public string TimeString {
            get {
                return this.timeStringField;
            }
            set {
                this.timeStringField = value;
            }
        }
        
        /// <remarks/>
        public string TimeStringMinutes {
            get {
                return this.timeStringMinutesField;
            }
            set {
                this.timeStringMinutesField = value;
            }
        }
        
        /// <remarks/>
        public string TimeZoneDisplayName {
            get {
                return this.timeZoneDisplayNameField;
            }
            set {
                this.timeZoneDisplayNameField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime ConvertedMessageTime {
            get {
                return this.convertedMessageTimeField;
            }
            set {
                this.convertedMessageTimeField = value;
            }
        }
        
        /// <remarks/>
        public string DayOfWeek {
            get {
                return this.dayOfWeekField;
            }
            set {
                this.dayOfWeekField = value;
            }
        }
        
        /// <remarks/>
        public string DateString {
            get {
                return this.dateStringField;
            }
            set {
                this.dateStringField = value;
            }
        }
        
        /// <remarks/>
        public string ExtnNumber {
            get {
                return this.extnNumberField;
            }
            set {
                this.extnNumberField = value;
            }
        }
        
        /// <remarks/>
        public string NumberString {
            get {
                return this.numberStringField;
            }
            set {
                this.numberStringField = value;
            }
        }
        
        /// <remarks/>
        public int ExtensionsRid {
            get {
                return this.extensionsRidField;
            }
            set {
                this.extensionsRidField = value;
            }
        }
        
        /// <remarks/>
        public System.Guid ExtensionId {
            get {
                return this.extensionIdField;
            }
            set {
                this.extensionIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<long> DialogId {
            get {
                return this.dialogIdField;
            }
            set {
                this.dialogIdField = value;
            }
        }
        
        /// <remarks/>
        public string ExternalDialogId {
            get {
                return this.externalDialogIdField;
            }
            set {
                this.externalDialogIdField = value;
            }
        }
        
        /// <remarks/>
        public string FromNumber {
            get {
                return this.fromNumberField;
            }
            set {
                this.fromNumberField = value;
            }
        }
        
        /// <remarks/>
        public string ToNumber {
            get {
                return this.toNumberField;
            }
            set {
                this.toNumberField = value;
            }
        }
        
        /// <remarks/>
        public string FromName {
            get {
                return this.fromNameField;
            }
            set {
                this.fromNameField = value;
            }
        }
        
        /// <remarks/>
        public string ToName {
            get {
                return this.toNameField;
            }
            set {
                this.toNameField = value;
            }
        }
        
        /// <remarks/>
        public string FromDisplay {
            get {
                return this.fromDisplayField;
            }
            set {
                this.fromDisplayField = value;
            }
        }
        
        /// <remarks/>
        public string ToDisplay {
            get {
                return this.toDisplayField;
            }
            set {
                this.toDisplayField = value;
            }
        }
        
        /// <remarks/>
        public string DirectionFlag {
            get {
                return this.directionFlagField;
            }
            set {
                this.directionFlagField = value;
            }
        }
        
        /// <remarks/>
        public string MessageContent {
            get {
                return this.messageContentField;
            }
            set {
                this.messageContentField = value;
            }
        }
        
        /// <remarks/>
        public bool HasMessageContent {
            get {
                return this.hasMessageContentField;
            }
            set {
                this.hasMessageContentField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<long> MessageContentId {
            get {
                return this.messageContentIdField;
            }
            set {
                this.messageContentIdField = value;
            }
        }
        
        /// <remarks/>
        public string Comments {
            get {
                return this.commentsField;
            }
            set {
                this.commentsField = value;
            }
        }
        
        /// <remarks/>
        public int ClassificationId {
            get {
                return this.classificationIdField;
            }
            set {
                this.classificationIdField = value;
            }
        }
        
        /// <remarks/>
        public int CategoryID {
            get {
                return this.categoryIDField;
            }
            set {
                this.categoryIDField = value;
            }
        }
        
        /// <remarks/>
        public string CategoryName {
            get {
                return this.categoryNameField;
            }
            set {
                this.categoryNameField = value;
            }
        }
        
        /// <remarks/>
        public string CategoryIconUrl {
            get {
                return this.categoryIconUrlField;
            }
            set {
                this.categoryIconUrlField = value;
            }
        }
        
        /// <remarks/>
        public int RelatedMessagesCount {
            get {
                return this.relatedMessagesCountField;
            }
            set {
                this.relatedMessagesCountField = value;
            }
        }
        
        /// <remarks/>
        public bool MessageExpires {
            get {
                return this.messageExpiresField;
            }
            set {
                this.messageExpiresField = value;
            }
        }
        
        /// <remarks/>
        public bool ToDelete {
            get {
                return this.toDeleteField;
            }
            set {
                this.toDeleteField = value;
            }
        }
        
        /// <remarks/>
        public string MD5Hash {
            get {
                return this.mD5HashField;
            }
            set {
                this.mD5HashField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> EncryptionKeyId {
            get {
                return this.encryptionKeyIdField;
            }
            set {
                this.encryptionKeyIdField = value;
            }
        }
        
        /// <remarks/>
        public string MessageAttachmentLinks {
            get {
                return this.messageAttachmentLinksField;
            }
            set {
                this.messageAttachmentLinksField = value;
            }
        }
        
        /// <remarks/>
        public string MessageLinkWithRelated {
            get {
                return this.messageLinkWithRelatedField;
            }
            set {
                this.messageLinkWithRelatedField = value;
            }
        }
        
        /// <remarks/>
        public string MessageLinkWithoutRelated {
            get {
                return this.messageLinkWithoutRelatedField;
            }
            set {
                this.messageLinkWithoutRelatedField = value;
            }
        }
        
        /// <remarks/>
        public string MessageContentForEmailBody {
            get {
                return this.messageContentForEmailBodyField;
            }
            set {
                this.messageContentForEmailBodyField = value;
            }
        }
        
        /// <remarks/>
        public string MessageContentForEmailBodyWithLink {
            get {
                return this.messageContentForEmailBodyWithLinkField;
            }
            set {
                this.messageContentForEmailBodyWithLinkField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://talrato.com/SmartRecord/ArchiveService")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RecordedCalls))]
    public abstract partial class BusinessObjectOfRecordedCallsInt64 : BusinessObject {
        
        private long idField;
        
        /// <remarks/>
        public long ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://talrato.com/SmartRecord/ArchiveService")]
    public partial class RecordedCalls : BusinessObjectOfRecordedCallsInt64 {
        
        private string extnNumberField;
        
        private string extnDescriptionField;
        
        private bool toDeleteField;
        
        private string directionFlagField;
        
        private string redirectFromField;
        
        private string redirectToField;
        
        private long callIDField;
        
        private System.DateTime callTimeField;
        
        private string fromNumberField;
        
        private string toNumberField;
        
        private long durationField;
        
        private long storageSizeField;
        
        private System.Guid extensionIdField;
        
        private System.Guid callGuidField;
        
        private string recordingFileLocationField;
        
        private string mD5HashField;
        
        private string toCallerIDField;
        
        private string fromCallerIDField;
        
        private bool callExpiresField;
        
        private int fromConnectionIdField;
        
        private string commentsField;
        
        private string externalIDField;
        
        private string channelNameField;
        
        private int categoryIDField;
        
        private string categoryNameField;
        
        private string categoryIconUrlField;
        
        private string locationField;
        
        private string recorderAddressField;
        
        private string recordingFileLinkField;

        private short syncStatusField;

        private decimal hasAudioMiningHitField;

        private System.Guid screenRecordingGuidField;
        
        private bool cutInProgressField;
        
        private bool cutNotInProgressField;

        private short audioPolicyStateField;

        private bool isOnDemandAudioPolicyEnabledField;

        private short screenRecordingPolicyStateField;

        private bool isOnDemandScreenRecordingPolicyEnabledField;
        
        private string timeDisplayField;
        
        private string numberDisplayField;
        
        private string callDirectionStringField;

        private string encryptedCallIDField;

        private bool isFileAvailableField;

        private string relevantNumberStringField;

        private string relevantCallerIDField;

        private string dateStringField;

        private string timeStringField;

        private string timeStringMinutesField;

        private string dayOfWeekField;

        private string numberStringField;

        private bool saveRecordingField;

        private string recordingFileStreamingLocationAsMP3Field;

        private string recordingFileLocationAsM3UField;

        private string externalLinkField;

        private string archiveExternalLinkField;

        private string audioPlaybackLinkField;

        private bool callBackMonitoringField;

        private bool streamingMonitoringField;

        private string streamingMonitorVisibilityField;

        private long iSOFileIDField;

        private long callSurveyIDField;

        private bool hasVideoRecordingFileField;
        
        private bool videoRecordingToDeleteField;

        private int videoRecordingRecStateIdField;

        private int classificationIdField;

        private bool hasMd5HashField;

        private bool isVideoFileAvailableField;

        private string videoCallExternalLinkField;

        private string videoPlaybackLinkField;

        private System.DateTime convertedCallTimeField;

        private string timeZoneDisplayNameField;
        
        private CallMediaFileInfo[] availableMediaFilesField;
        
        /// <remarks/>
        public string ExtnNumber {
            get {
                return this.extnNumberField;
            }
            set {
                this.extnNumberField = value;
            }
        }
        
        /// <remarks/>
        public string ExtnDescription {
            get {
                return this.extnDescriptionField;
            }
            set {
                this.extnDescriptionField = value;
            }
        }
        
        /// <remarks/>
        public bool ToDelete {
            get {
                return this.toDeleteField;
            }
            set {
                this.toDeleteField = value;
            }
        }
        
        /// <remarks/>
        public string DirectionFlag {
            get {
                return this.directionFlagField;
            }
            set {
                this.directionFlagField = value;
            }
        }
        
        /// <remarks/>
        public string RedirectFrom {
            get {
                return this.redirectFromField;
            }
            set {
                this.redirectFromField = value;
            }
        }
        
        /// <remarks/>
        public string RedirectTo {
            get {
                return this.redirectToField;
            }
            set {
                this.redirectToField = value;
            }
        }
        
        /// <remarks/>
        public long CallID {
            get {
                return this.callIDField;
            }
            set {
                this.callIDField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime CallTime {
            get {
                return this.callTimeField;
            }
            set {
                this.callTimeField = value;
            }
        }
        
        /// <remarks/>
        public string FromNumber {
            get {
                return this.fromNumberField;
            }
            set {
                this.fromNumberField = value;
            }
        }
        
        /// <remarks/>
        public string ToNumber {
            get {
                return this.toNumberField;
            }
            set {
                this.toNumberField = value;
            }
        }
        
        /// <remarks/>
        public long Duration {
            get {
                return this.durationField;
            }
            set {
                this.durationField = value;
            }
        }
        
        /// <remarks/>
        public long StorageSize {
            get {
                return this.storageSizeField;
            }
            set {
                this.storageSizeField = value;
            }
        }
        
        /// <remarks/>
        public System.Guid ExtensionId {
            get {
                return this.extensionIdField;
            }
            set {
                this.extensionIdField = value;
            }
        }
        
        /// <remarks/>
        public System.Guid CallGuid {
            get {
                return this.callGuidField;
            }
            set {
                this.callGuidField = value;
            }
        }
        
        /// <remarks/>
        public string RecordingFileLocation {
            get {
                return this.recordingFileLocationField;
            }
            set {
                this.recordingFileLocationField = value;
            }
        }
        
        /// <remarks/>
        public string MD5Hash {
            get {
                return this.mD5HashField;
            }
            set {
                this.mD5HashField = value;
            }
        }
        
        /// <remarks/>
        public string ToCallerID {
            get {
                return this.toCallerIDField;
            }
            set {
                this.toCallerIDField = value;
            }
        }
        
        /// <remarks/>
        public string FromCallerID {
            get {
                return this.fromCallerIDField;
            }
            set {
                this.fromCallerIDField = value;
            }
        }
        
        /// <remarks/>
        public bool CallExpires {
            get {
                return this.callExpiresField;
            }
            set {
                this.callExpiresField = value;
            }
        }
        
        /// <remarks/>
        public int FromConnectionId {
            get {
                return this.fromConnectionIdField;
            }
            set {
                this.fromConnectionIdField = value;
            }
        }
        
        /// <remarks/>
        public string Comments {
            get {
                return this.commentsField;
            }
            set {
                this.commentsField = value;
            }
        }
        
        /// <remarks/>
        public string ExternalID {
            get {
                return this.externalIDField;
            }
            set {
                this.externalIDField = value;
            }
        }
        
        /// <remarks/>
        public string ChannelName {
            get {
                return this.channelNameField;
            }
            set {
                this.channelNameField = value;
            }
        }
        
        /// <remarks/>
        public int CategoryID {
            get {
                return this.categoryIDField;
            }
            set {
                this.categoryIDField = value;
            }
        }
        
        /// <remarks/>
        public string CategoryName {
            get {
                return this.categoryNameField;
            }
            set {
                this.categoryNameField = value;
            }
        }
        
        /// <remarks/>
        public string CategoryIconUrl {
            get {
                return this.categoryIconUrlField;
            }
            set {
                this.categoryIconUrlField = value;
            }
        }
        
        /// <remarks/>
        public string Location {
            get {
                return this.locationField;
            }
            set {
                this.locationField = value;
            }
        }
        
        /// <remarks/>
        public string RecorderAddress {
            get {
                return this.recorderAddressField;
            }
            set {
                this.recorderAddressField = value;
            }
        }
        
        /// <remarks/>
        public string RecordingFileLink {
            get {
                return this.recordingFileLinkField;
            }
            set {
                this.recordingFileLinkField = value;
            }
        }

        /// <remarks/>
        public short SyncStatus {
            get {
                return this.syncStatusField;
            }
            set {
                this.syncStatusField = value;
            }
        }

        /// <remarks/>
        public decimal HasAudioMiningHit {
            get {
                return this.hasAudioMiningHitField;
            }
            set {
                this.hasAudioMiningHitField = value;
            }
        }

        /// <remarks/>
        public System.Guid ScreenRecordingGuid {
            get {
                return this.screenRecordingGuidField;
            }
            set {
                this.screenRecordingGuidField = value;
            }
        }
        
        /// <remarks/>
        public bool CutInProgress {
            get {
                return this.cutInProgressField;
            }
            set {
                this.cutInProgressField = value;
            }
        }
        
        /// <remarks/>
        public bool CutNotInProgress {
            get {
                return this.cutNotInProgressField;
            }
            set {
                this.cutNotInProgressField = value;
            }
        }

        /// <remarks/>
        public short AudioPolicyState {
            get {
                return this.audioPolicyStateField;
            }
            set {
                this.audioPolicyStateField = value;
            }
        }

        /// <remarks/>
        public bool IsOnDemandAudioPolicyEnabled {
            get {
                return this.isOnDemandAudioPolicyEnabledField;
            }
            set {
                this.isOnDemandAudioPolicyEnabledField = value;
            }
        }

        /// <remarks/>
        public short ScreenRecordingPolicyState {
            get {
                return this.screenRecordingPolicyStateField;
            }
            set {
                this.screenRecordingPolicyStateField = value;
            }
        }

        /// <remarks/>
        public bool IsOnDemandScreenRecordingPolicyEnabled {
            get {
                return this.isOnDemandScreenRecordingPolicyEnabledField;
            }
            set {
                this.isOnDemandScreenRecordingPolicyEnabledField = value;
            }
        }
        
        /// <remarks/>
        public string TimeDisplay {
            get {
                return this.timeDisplayField;
            }
            set {
                this.timeDisplayField = value;
            }
        }
        
        /// <remarks/>
        public string NumberDisplay {
            get {
                return this.numberDisplayField;
            }
            set {
                this.numberDisplayField = value;
            }
        }
        
        /// <remarks/>
        public string CallDirectionString {
            get {
                return this.callDirectionStringField;
            }
            set {
                this.callDirectionStringField = value;
            }
        }
        
        /// <remarks/>
        public string EncryptedCallID {
            get {
                return this.encryptedCallIDField;
            }
            set {
                this.encryptedCallIDField = value;
            }
        }
        
        /// <remarks/>
        public bool IsFileAvailable {
            get {
                return this.isFileAvailableField;
            }
            set {
                this.isFileAvailableField = value;
            }
        }
        
        /// <remarks/>
        public string RelevantNumberString {
            get {
                return this.relevantNumberStringField;
            }
            set {
                this.relevantNumberStringField = value;
            }
        }
        
        /// <remarks/>
        public string RelevantCallerID {
            get {
                return this.relevantCallerIDField;
            }
            set {
                this.relevantCallerIDField = value;
            }
        }
        
        /// <remarks/>
        public string DateString {
            get {
                return this.dateStringField;
            }
            set {
                this.dateStringField = value;
            }
        }
        
        /// <remarks/>
        public string TimeString {
            get {
                return this.timeStringField;
            }
            set {
                this.timeStringField = value;
            }
        }
        
        /// <remarks/>
        public string TimeStringMinutes {
            get {
                return this.timeStringMinutesField;
            }
            set {
                this.timeStringMinutesField = value;
            }
        }
        
        /// <remarks/>
        public string DayOfWeek {
            get {
                return this.dayOfWeekField;
            }
            set {
                this.dayOfWeekField = value;
            }
        }
        
        /// <remarks/>
        public string NumberString {
            get {
                return this.numberStringField;
            }
            set {
                this.numberStringField = value;
            }
        }
        
        /// <remarks/>
        public bool SaveRecording {
            get {
                return this.saveRecordingField;
            }
            set {
                this.saveRecordingField = value;
            }
        }
        
        /// <remarks/>
        public string RecordingFileStreamingLocationAsMP3 {
            get {
                return this.recordingFileStreamingLocationAsMP3Field;
            }
            set {
                this.recordingFileStreamingLocationAsMP3Field = value;
            }
        }
        
        /// <remarks/>
        public string RecordingFileLocationAsM3U {
            get {
                return this.recordingFileLocationAsM3UField;
            }
            set {
                this.recordingFileLocationAsM3UField = value;
            }
        }
        
        /// <remarks/>
        public string ExternalLink {
            get {
                return this.externalLinkField;
            }
            set {
                this.externalLinkField = value;
            }
        }
        
        /// <remarks/>
        public string ArchiveExternalLink {
            get {
                return this.archiveExternalLinkField;
            }
            set {
                this.archiveExternalLinkField = value;
            }
        }
        
        /// <remarks/>
        public string AudioPlaybackLink {
            get {
                return this.audioPlaybackLinkField;
            }
            set {
                this.audioPlaybackLinkField = value;
            }
        }
        
        /// <remarks/>
        public bool CallBackMonitoring {
            get {
                return this.callBackMonitoringField;
            }
            set {
                this.callBackMonitoringField = value;
            }
        }
        
        /// <remarks/>
        public bool StreamingMonitoring {
            get {
                return this.streamingMonitoringField;
            }
            set {
                this.streamingMonitoringField = value;
            }
        }
        
        /// <remarks/>
        public string StreamingMonitorVisibility {
            get {
                return this.streamingMonitorVisibilityField;
            }
            set {
                this.streamingMonitorVisibilityField = value;
            }
        }
        
        /// <remarks/>
        public long ISOFileID {
            get {
                return this.iSOFileIDField;
            }
            set {
                this.iSOFileIDField = value;
            }
        }
        
        /// <remarks/>
        public long CallSurveyID {
            get {
                return this.callSurveyIDField;
            }
            set {
                this.callSurveyIDField = value;
            }
        }
        
        /// <remarks/>
        public bool HasVideoRecordingFile {
            get {
                return this.hasVideoRecordingFileField;
            }
            set {
                this.hasVideoRecordingFileField = value;
            }
        }
        
        /// <remarks/>
        public bool VideoRecordingToDelete {
            get {
                return this.videoRecordingToDeleteField;
            }
            set {
                this.videoRecordingToDeleteField = value;
            }
        }
        
        /// <remarks/>
        public int VideoRecordingRecStateId {
            get {
                return this.videoRecordingRecStateIdField;
            }
            set {
                this.videoRecordingRecStateIdField = value;
            }
        }
        
        /// <remarks/>
        public int ClassificationId {
            get {
                return this.classificationIdField;
            }
            set {
                this.classificationIdField = value;
            }
        }
        
        /// <remarks/>
        public bool HasMd5Hash {
            get {
                return this.hasMd5HashField;
            }
            set {
                this.hasMd5HashField = value;
            }
        }
        
        /// <remarks/>
        public bool IsVideoFileAvailable {
            get {
                return this.isVideoFileAvailableField;
            }
            set {
                this.isVideoFileAvailableField = value;
            }
        }
        
        /// <remarks/>
        public string VideoCallExternalLink {
            get {
                return this.videoCallExternalLinkField;
            }
            set {
                this.videoCallExternalLinkField = value;
            }
        }
        
        /// <remarks/>
        public string VideoPlaybackLink {
            get {
                return this.videoPlaybackLinkField;
            }
            set {
                this.videoPlaybackLinkField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime ConvertedCallTime {
            get {
                return this.convertedCallTimeField;
            }
            set {
                this.convertedCallTimeField = value;
            }
        }
        
        /// <remarks/>
        public string TimeZoneDisplayName {
            get {
                return this.timeZoneDisplayNameField;
            }
            set {
                this.timeZoneDisplayNameField = value;
            }
        }
        
        /// <remarks/>
        public CallMediaFileInfo[] AvailableMediaFiles {
            get {
                return this.availableMediaFilesField;
            }
            set {
                this.availableMediaFilesField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://talrato.com/SmartRecord/ArchiveService")]
    public partial class MatchingRecordCountAndMinMaxCallID {
        
        private int totalRecordCountField;
        
        private long minCallIDField;
        
        private long maxCallIDField;
        
        /// <remarks/>
        public int TotalRecordCount {
            get {
                return this.totalRecordCountField;
            }
            set {
                this.totalRecordCountField = value;
            }
        }
        
        /// <remarks/>
        public long MinCallID {
            get {
                return this.minCallIDField;
            }
            set {
                this.minCallIDField = value;
            }
        }
        
        /// <remarks/>
        public long MaxCallID {
            get {
                return this.maxCallIDField;
            }
            set {
                this.maxCallIDField = value;
            }
        }
    }
}
