namespace PelroNo.ArchiveWebRefClassic {
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.0.30319.34234")]
    [System.Xml.Serialization.XmlType(Namespace = "http://talrato.com/SmartRecord/ArchiveService")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class User {
        private Filter[] savedFiltersField;
        private string emailField;
        private string userNameField;
        private bool isApprovedField;
        private string defaultPageField;
        private string contactNameField;
        private string companyNameField;
        private System.DateTime termsOfServiceAcceptedDateField;
        public Filter[] SavedFilters {
            get { return savedFiltersField; }
            set { savedFiltersField = value; }
        }
        public string Email {
            get { return emailField; }
            set { emailField = value; }
        }
        public string UserName {
            get { return userNameField; }
            set { userNameField = value; }
        }
        public bool IsApproved {
            get { return isApprovedField; }
            set { isApprovedField = value; }
        }
        public string DefaultPage {
            get { return defaultPageField; }
            set { defaultPageField = value; }
        }
        public string ContactName {
            get { return contactNameField; }
            set { contactNameField = value; }
        }
        public string CompanyName {
            get { return companyNameField; }
            set { companyNameField = value; }
        }
        public System.DateTime TermsOfServiceAcceptedDate {
            get { return termsOfServiceAcceptedDateField; }
            set { termsOfServiceAcceptedDateField = value; }
        }
    }
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(Namespace = "http://talrato.com/SmartRecord/ArchiveService")]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.0.30319.34234")]
    public class Filter {
        private FilterSettings filterSettingsField;
        private int filterIDField;
        private System.Guid userIDField;
        private string friendlyNameField;
        private string filterValueField;
        public FilterSettings FilterSettings {
            get { return filterSettingsField; }
            set { filterSettingsField = value; }
        }
        public int FilterID {
            get { return filterIDField; }
            set { filterIDField = value; }
        }
        public System.Guid UserID {
            get { return userIDField; }
            set { userIDField = value; }
        }
        public string FriendlyName {
            get { return friendlyNameField; }
            set { friendlyNameField = value; }
        }
        public string FilterValue {
            get { return filterValueField; }
            set { filterValueField = value; }
        }
    }
    [System.Serializable]
    [System.Xml.Serialization.XmlType(Namespace = "http://talrato.com/SmartRecord/ArchiveService")]
    [System.ComponentModel.DesignerCategory("code")]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.0.30319.34234")]
    [System.Diagnostics.DebuggerStepThrough]
    public class FilterSettings {
        private FilterSettingsVersion versionField;
        private string macroSearchField;
        private string delimitedNumbersField;
        private string delimitedCategoryIDsField;
        private string delimitedEmployeeIDsField;
        private char delimiterCharField;
        private string employeeNameField;
        private System.DateTime fromDateField;
        private System.DateTime toDateField;
        private System.DateTime fromTimeField;
        private System.DateTime toTimeField;
        private bool isDefaultFromTimeField;
        private bool isDefaultToTimeField;
        private bool matchExactField;
        private string stringNumberSearchField;
        private string fromNumberField;
        private string toNumberField;
        private string fromCallerIDField;
        private string toCallerIDField;
        private string commentsField;
        private string messageContentField;
        private string hashedMessageContentField;
        private string locationField;
        private string redirectFromField;
        private string redirectToField;
        private int maxRowCountField;
        private bool showDeletedCallsField;
        private bool showClearedCallsField;
        private bool showInboundCallsField;
        private bool showOuboundCallsField;
        private bool showOutboundCallsField;
        private string orderColumnField;
        private bool orderDescField;
        private int startRowIndexField;
        private int maximumRowsField;
        private long lowDurationField;
        private long highDurationField;
        private char historicField;
        private string userNameField;
        private bool defaultFilterField;
        private string delimitedSurveyIDsField;
        private bool fTPFilterField;
        private bool reportingFilterField;
        private bool screenRecordingFilterField;
        private bool mobileFilterField;
        private string fromEvaluationScoreField;
        private string toEvaluationScoreField;
        private bool showNonEvaluatedCallsField;
        private bool showEvaluatedCallsField;
        private bool showNonIndexedCallsField;
        private int randomPercentField;
        private long randomSeedField;
        private int speechSearchObjectIDField;
        private bool negateSpeechPackFilterField;
        private int speechPackConfidenceThresholdField;
        private string dateRangeSelectorValueField;
        private string externalIDField;
        private bool showVideoRecordingsCallsOnlyField;
        private string delimitedClassificationIDsField;
        public FilterSettingsVersion Version {
            get { return versionField; }
            set { versionField = value; }
        }
        public string MacroSearch {
            get { return macroSearchField; }
            set { macroSearchField = value; }
        }
        public string DelimitedNumbers {
            get { return delimitedNumbersField; }
            set { delimitedNumbersField = value; }
        }
        public string DelimitedCategoryIDs {
            get { return delimitedCategoryIDsField; }
            set { delimitedCategoryIDsField = value; }
        }
        public string DelimitedEmployeeIDs {
            get { return delimitedEmployeeIDsField; }
            set { delimitedEmployeeIDsField = value; }
        }
        public char DelimiterChar {
            get { return delimiterCharField; }
            set { delimiterCharField = value; }
        }
        public string EmployeeName {
            get { return employeeNameField; }
            set { employeeNameField = value; }
        }
        public System.DateTime FromDate {
            get { return fromDateField; }
            set { fromDateField = value; }
        }
        public System.DateTime ToDate {
            get { return toDateField; }
            set { toDateField = value; }
        }
        public System.DateTime FromTime {
            get { return fromTimeField; }
            set { fromTimeField = value; }
        }
        public System.DateTime ToTime {
            get { return toTimeField; }
            set { toTimeField = value; }
        }
        public bool IsDefaultFromTime {
            get { return isDefaultFromTimeField; }
            set { isDefaultFromTimeField = value; }
        }
        public bool IsDefaultToTime {
            get { return isDefaultToTimeField; }
            set { isDefaultToTimeField = value; }
        }
        public bool MatchExact {
            get { return matchExactField; }
            set { matchExactField = value; }
        }
        public string StringNumberSearch {
            get { return stringNumberSearchField; }
            set { stringNumberSearchField = value; }
        }
        public string FromNumber {
            get { return fromNumberField; }
            set { fromNumberField = value; }
        }
        public string ToNumber {
            get { return toNumberField; }
            set { toNumberField = value; }
        }
        public string FromCallerID {
            get { return fromCallerIDField; }
            set { fromCallerIDField = value; }
        }
        public string ToCallerID {
            get { return toCallerIDField; }
            set { toCallerIDField = value; }
        }
        public string Comments {
            get { return commentsField; }
            set { commentsField = value; }
        }
        public string MessageContent {
            get { return messageContentField; }
            set { messageContentField = value; }
        }
        public string HashedMessageContent {
            get { return hashedMessageContentField; }
            set { hashedMessageContentField = value; }
        }
        public string Location {
            get { return locationField; }
            set { locationField = value; }
        }
        public string RedirectFrom {
            get { return redirectFromField; }
            set { redirectFromField = value; }
        }
        public string RedirectTo {
            get { return redirectToField; }
            set { redirectToField = value; }
        }
        public int MaxRowCount {
            get { return maxRowCountField; }
            set { maxRowCountField = value; }
        }
        public bool ShowDeletedCalls {
            get { return showDeletedCallsField; }
            set { showDeletedCallsField = value; }
        }
        public bool ShowClearedCalls {
            get { return showClearedCallsField; }
            set { showClearedCallsField = value; }
        }
        public bool ShowInboundCalls {
            get { return showInboundCallsField; }
            set { showInboundCallsField = value; }
        }
        public bool ShowOuboundCalls {
            get { return showOuboundCallsField; }
            set { showOuboundCallsField = value; }
        }
        public bool ShowOutboundCalls {
            get { return showOutboundCallsField; }
            set { showOutboundCallsField = value; }
        }
        public string OrderColumn {
            get { return orderColumnField; }
            set { orderColumnField = value; }
        }
        public bool OrderDesc {
            get { return orderDescField; }
            set { orderDescField = value; }
        }
        public int StartRowIndex {
            get { return startRowIndexField; }
            set { startRowIndexField = value; }
        }
        public int MaximumRows {
            get { return maximumRowsField; }
            set { maximumRowsField = value; }
        }
        public long LowDuration {
            get { return lowDurationField; }
            set { lowDurationField = value; }
        }
        public long HighDuration {
            get { return highDurationField; }
            set { highDurationField = value; }
        }
        public char Historic {
            get { return historicField; }
            set { historicField = value; }
        }
        public string UserName {
            get { return userNameField; }
            set { userNameField = value; }
        }
        public bool DefaultFilter {
            get { return defaultFilterField; }
            set { defaultFilterField = value; }
        }
        public string DelimitedSurveyIDs {
            get { return delimitedSurveyIDsField; }
            set { delimitedSurveyIDsField = value; }
        }
        public bool FTPFilter {
            get { return fTPFilterField; }
            set { fTPFilterField = value; }
        }
        public bool ReportingFilter {
            get { return reportingFilterField; }
            set { reportingFilterField = value; }
        }
        public bool ScreenRecordingFilter {
            get { return screenRecordingFilterField; }
            set { screenRecordingFilterField = value; }
        }
        public bool MobileFilter {
            get { return mobileFilterField; }
            set { mobileFilterField = value; }
        }
        public string FromEvaluationScore {
            get { return fromEvaluationScoreField; }
            set { fromEvaluationScoreField = value; }
        }
        public string ToEvaluationScore {
            get { return toEvaluationScoreField; }
            set { toEvaluationScoreField = value; }
        }
        public bool ShowNonEvaluatedCalls {
            get { return showNonEvaluatedCallsField; }
            set { showNonEvaluatedCallsField = value; }
        }
        public bool ShowEvaluatedCalls {
            get { return showEvaluatedCallsField; }
            set { showEvaluatedCallsField = value; }
        }
        public bool ShowNonIndexedCalls {
            get { return showNonIndexedCallsField; }
            set { showNonIndexedCallsField = value; }
        }
        public int RandomPercent {
            get { return randomPercentField; }
            set { randomPercentField = value; }
        }
        public long RandomSeed {
            get { return randomSeedField; }
            set { randomSeedField = value; }
        }
        public int SpeechSearchObjectID {
            get { return speechSearchObjectIDField; }
            set { speechSearchObjectIDField = value; }
        }
        public bool NegateSpeechPackFilter {
            get { return negateSpeechPackFilterField; }
            set { negateSpeechPackFilterField = value; }
        }
        public int SpeechPackConfidenceThreshold {
            get { return speechPackConfidenceThresholdField; }
            set { speechPackConfidenceThresholdField = value; }
        }
        public string DateRangeSelectorValue {
            get { return dateRangeSelectorValueField; }
            set { dateRangeSelectorValueField = value; }
        }
        public string ExternalID {
            get { return externalIDField; }
            set { externalIDField = value; }
        }
        public bool ShowVideoRecordingsCallsOnly {
            get { return showVideoRecordingsCallsOnlyField; }
            set { showVideoRecordingsCallsOnlyField = value; }
        }
        public string DelimitedClassificationIDs {
            get { return delimitedClassificationIDsField; }
            set { delimitedClassificationIDsField = value; }
        }
    }
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(Namespace = "http://talrato.com/SmartRecord/ArchiveService")]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.0.30319.34234")]
    public class MessageCategoriesLink {
        private long messageCategoryLinkIDField;
        private long messageIdField;
        private int categoryIDField;
        public long MessageCategoryLinkID {
            get { return messageCategoryLinkIDField; }
            set { messageCategoryLinkIDField = value; }
        }
        public long MessageId {
            get { return messageIdField; }
            set { messageIdField = value; }
        }
        public int CategoryID {
            get { return categoryIDField; }
            set { categoryIDField = value; }
        }
    }
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThrough]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.0.30319.34234")]
    [System.Xml.Serialization.XmlType(Namespace = "http://talrato.com/SmartRecord/ArchiveService")]
    [System.ComponentModel.DesignerCategory("code")]
    public class MessageContentSupWS {
        private long messageContentIdField;
        private byte[] messageContentField;
        private string messageSearchContentField;
        private bool hasMessageContentField;
        public long MessageContentId {
            get { return messageContentIdField; }
            set { messageContentIdField = value; }
        }
        [System.Xml.Serialization.XmlElement(DataType = "base64Binary")]
        public byte[] MessageContent {
            get { return messageContentField; }
            set { messageContentField = value; }
        }
        public string MessageSearchContent {
            get { return messageSearchContentField; }
            set { messageSearchContentField = value; }
        }
        public bool HasMessageContent {
            get { return hasMessageContentField; }
            set { hasMessageContentField = value; }
        }
    }
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.0.30319.34234")]
    [System.Xml.Serialization.XmlType(Namespace = "http://talrato.com/SmartRecord/ArchiveService")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class MatchingRecordCountAndMinMaxMessageID {
        private int totalRecordCountField;
        private long minCallIDField;
        private long maxCallIDField;
        public int TotalRecordCount {
            get { return totalRecordCountField; }
            set { totalRecordCountField = value; }
        }
        public long MinCallID {
            get { return minCallIDField; }
            set { minCallIDField = value; }
        }
        public long MaxCallID {
            get { return maxCallIDField; }
            set { maxCallIDField = value; }
        }
    }
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(Namespace = "http://talrato.com/SmartRecord/ArchiveService")]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.0.30319.34234")]
    public class ScreenRecordingForArchival {
        private long recordingIdField;
        private string recordingGuidField;
        private long callIdField;
        private int audioPositionField;
        private int employeeIdField;
        private decimal startPosField;
        private decimal endPosField;
        private System.DateTime startTimeField;
        private System.DateTime endTimeField;
        private decimal durationField;
        private decimal diskSizeField;
        private long storageSizeField;
        private string recordingFileLocationField;
        private bool recordingExpiresField;
        private string commentsField;
        private bool toDeleteField;
        private decimal contentLengthField;
        private string movieFileLocationField;
        private string mD5HashField;
        private string screenRecordingVideoLinkField;
        public long RecordingId {
            get { return recordingIdField; }
            set { recordingIdField = value; }
        }
        public string RecordingGuid {
            get { return recordingGuidField; }
            set { recordingGuidField = value; }
        }
        public long CallId {
            get { return callIdField; }
            set { callIdField = value; }
        }
        public int AudioPosition {
            get { return audioPositionField; }
            set { audioPositionField = value; }
        }
        public int EmployeeId {
            get { return employeeIdField; }
            set { employeeIdField = value; }
        }
        public decimal StartPos {
            get { return startPosField; }
            set { startPosField = value; }
        }
        public decimal EndPos {
            get { return endPosField; }
            set { endPosField = value; }
        }
        public System.DateTime StartTime {
            get { return startTimeField; }
            set { startTimeField = value; }
        }
        public System.DateTime EndTime {
            get { return endTimeField; }
            set { endTimeField = value; }
        }
        public decimal Duration {
            get { return durationField; }
            set { durationField = value; }
        }
        public decimal DiskSize {
            get { return diskSizeField; }
            set { diskSizeField = value; }
        }
        public long StorageSize {
            get { return storageSizeField; }
            set { storageSizeField = value; }
        }
        public string RecordingFileLocation {
            get { return recordingFileLocationField; }
            set { recordingFileLocationField = value; }
        }
        public bool RecordingExpires {
            get { return recordingExpiresField; }
            set { recordingExpiresField = value; }
        }
        public string Comments {
            get { return commentsField; }
            set { commentsField = value; }
        }
        public bool ToDelete {
            get { return toDeleteField; }
            set { toDeleteField = value; }
        }
        public decimal ContentLength {
            get { return contentLengthField; }
            set { contentLengthField = value; }
        }
        public string MovieFileLocation {
            get { return movieFileLocationField; }
            set { movieFileLocationField = value; }
        }
        public string MD5Hash {
            get { return mD5HashField; }
            set { mD5HashField = value; }
        }
        public string ScreenRecordingVideoLink {
            get { return screenRecordingVideoLinkField; }
            set { screenRecordingVideoLinkField = value; }
        }
    }
    [System.Serializable]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(Namespace = "http://talrato.com/SmartRecord/ArchiveService")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.0.30319.34234")]
    public class ArchiveData {
        private long callIdField;
        private System.Nullable<long> scrRecordingIDField;
        private System.Nullable<long> messageIdField;
        private System.Nullable<long> messageAttachmentIdField;
        public long CallId {
            get { return callIdField; }
            set { callIdField = value; }
        }
        [System.Xml.Serialization.XmlElement(IsNullable = true)]
        public System.Nullable<long> ScrRecordingID {
            get { return scrRecordingIDField; }
            set { scrRecordingIDField = value; }
        }
        [System.Xml.Serialization.XmlElement(IsNullable = true)]
        public System.Nullable<long> MessageId {
            get { return messageIdField; }
            set { messageIdField = value; }
        }
        [System.Xml.Serialization.XmlElement(IsNullable = true)]
        public System.Nullable<long> MessageAttachmentId {
            get { return messageAttachmentIdField; }
            set { messageAttachmentIdField = value; }
        }
    }
    [System.Serializable]
    [System.Xml.Serialization.XmlType(Namespace = "http://talrato.com/SmartRecord/ArchiveService")]
    [System.ComponentModel.DesignerCategory("code")]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.0.30319.34234")]
    [System.Diagnostics.DebuggerStepThrough]
    public class CallMediaFileInfo {
        private long mediaStorageIdField;
        private long optionalIdField;
        private MediaType mediaTypeField;
        private string mediaFileLocationField;
        private int encryptionKeyIdField;
        private string mD5HashField;
        private long contentLengthField;
        private long startOffsetField;
        private long mediaDurationField;
        public long MediaStorageId {
            get { return mediaStorageIdField; }
            set { mediaStorageIdField = value; }
        }
        public long OptionalId {
            get { return optionalIdField; }
            set { optionalIdField = value; }
        }
        public MediaType MediaType {
            get { return mediaTypeField; }
            set { mediaTypeField = value; }
        }
        public string MediaFileLocation {
            get { return mediaFileLocationField; }
            set { mediaFileLocationField = value; }
        }
        public int EncryptionKeyId {
            get { return encryptionKeyIdField; }
            set { encryptionKeyIdField = value; }
        }
        public string MD5Hash {
            get { return mD5HashField; }
            set { mD5HashField = value; }
        }
        public long ContentLength {
            get { return contentLengthField; }
            set { contentLengthField = value; }
        }
        public long StartOffset {
            get { return startOffsetField; }
            set { startOffsetField = value; }
        }
        public long MediaDuration {
            get { return mediaDurationField; }
            set { mediaDurationField = value; }
        }
    }
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.0.30319.34234")]
    [System.Xml.Serialization.XmlInclude(typeof(RecordedCalls))]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(Namespace = "http://talrato.com/SmartRecord/ArchiveService")]
    [System.Xml.Serialization.XmlInclude(typeof(MessageAttachment))]
    [System.Xml.Serialization.XmlInclude(typeof(Message))]
    [System.Xml.Serialization.XmlInclude(typeof(BusinessObjectOfRecordedCallsInt64))]
    public abstract class BusinessObject {
    }
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.0.30319.34234")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(Namespace = "http://talrato.com/SmartRecord/ArchiveService")]
    public class MessageAttachment : BusinessObject {
        private long messageAttachmentIDField;
        private int encryptionKeyIDField;
        private string encryptedMessageAttachmentIDField;
        private long messageIdField;
        private System.Nullable<int> mfsPathIdField;
        private string messageAttachmentFileLocationField;
        private string mD5HashField;
        private string originalFilenameField;
        private long contentLengthField;
        private long storageSizeField;
        private bool hasMessageAttachmentFileLocationField;
        private int extensionsRidField;
        private string messageAttachmentPathField;
        private string fileSizeInMBField;
        public long MessageAttachmentID {
            get { return messageAttachmentIDField; }
            set { messageAttachmentIDField = value; }
        }
        public int EncryptionKeyID {
            get { return encryptionKeyIDField; }
            set { encryptionKeyIDField = value; }
        }
        public string EncryptedMessageAttachmentID {
            get { return encryptedMessageAttachmentIDField; }
            set { encryptedMessageAttachmentIDField = value; }
        }
        public long MessageId {
            get { return messageIdField; }
            set { messageIdField = value; }
        }
        [System.Xml.Serialization.XmlElement(IsNullable = true)]
        public System.Nullable<int> MfsPathId {
            get { return mfsPathIdField; }
            set { mfsPathIdField = value; }
        }
        public string MessageAttachmentFileLocation {
            get { return messageAttachmentFileLocationField; }
            set { messageAttachmentFileLocationField = value; }
        }
        public string MD5Hash {
            get { return mD5HashField; }
            set { mD5HashField = value; }
        }
        public string OriginalFilename {
            get { return originalFilenameField; }
            set { originalFilenameField = value; }
        }
        public long ContentLength {
            get { return contentLengthField; }
            set { contentLengthField = value; }
        }
        public long StorageSize {
            get { return storageSizeField; }
            set { storageSizeField = value; }
        }
        public bool HasMessageAttachmentFileLocation {
            get { return hasMessageAttachmentFileLocationField; }
            set { hasMessageAttachmentFileLocationField = value; }
        }
        public int ExtensionsRid {
            get { return extensionsRidField; }
            set { extensionsRidField = value; }
        }
        public string MessageAttachmentPath {
            get { return messageAttachmentPathField; }
            set { messageAttachmentPathField = value; }
        }
        public string FileSizeInMB {
            get { return fileSizeInMBField; }
            set { fileSizeInMBField = value; }
        }
    }
}
