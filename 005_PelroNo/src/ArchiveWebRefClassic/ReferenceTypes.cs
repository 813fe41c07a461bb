/*
 * Declares the archive service's wire enums and, for each asynchronous operation, a handler
 * delegate plus an event-args class that carries the outcome. Code in this assembly builds each
 * args object from the raw results array, the exception if any, the cancelled flag and the
 * caller's user state, then passes it to handlers of the matching delegate. A handler reads
 * Result, which first rethrows a failure or cancellation through RaiseExceptionIfNecessary and
 * only then casts the first array element to the operation's return type.
 * AddFileDataToRestoredCall returns nothing, so its delegate takes the base
 * AsyncCompletedEventArgs instead.
 */
namespace PelroNo.ArchiveWebRefClassic {

    /// <summary>
    /// XmlType puts the enum in the service's XML namespace. XmlSerializer writes each member by
    /// its name rather than its number, so renaming a member changes what is sent and accepted,
    /// while reordering members changes nothing on the wire.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace = "http://talrato.com/SmartRecord/ArchiveService")]
    public enum FilterSettingsVersion {
        Version1,
        Version2,
    }

    [System.Xml.Serialization.XmlType(Namespace = "http://talrato.com/SmartRecord/ArchiveService")]
    public enum MediaType {
        Audio,
        Video,
        ScreenRecording,
    }

    /// <summary>
    /// Handlers attach through this signature. The args type fixes which Result type the handler
    /// sees.
    /// </summary>
    public delegate void VerifyCredentialsCompletedEventHandler(object sender, VerifyCredentialsCompletedEventArgs e);

    public partial class VerifyCredentialsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        /// <summary>
        /// Holds the operation's return values in order. Result reads only index 0, so any later
        /// elements go unread.
        /// </summary>
        private object[] results;

        /// <summary>
        /// Being internal, only this assembly can create these args. When exception is set or
        /// cancelled is true, results may stay unread, because Result throws before it indexes the
        /// array.
        /// </summary>
        internal VerifyCredentialsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public bool Result {
            // RaiseExceptionIfNecessary throws TargetInvocationException with Error as its inner
            // exception when Error is set, otherwise InvalidOperationException when Cancelled is
            // true. If both are set, the error wins.
            get {
                this.RaiseExceptionIfNecessary();
                // Unboxing needs exactly a boxed bool. A null element throws
                // NullReferenceException and a boxed int throws InvalidCastException.
                return ((bool)(this.results[0]));
            }
        }
    }

    public delegate void GetCredentialsCompletedEventHandler(object sender, GetCredentialsCompletedEventArgs e);

    public partial class GetCredentialsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal GetCredentialsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// A reference cast: a null element gives a null User without throwing, while an object of
        /// another type throws InvalidCastException.
        /// </summary>
        public User Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((User)(this.results[0]));
            }
        }
    }

    public delegate void IsAdminUserCompletedEventHandler(object sender, IsAdminUserCompletedEventArgs e);

    public partial class IsAdminUserCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal IsAdminUserCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// Same unboxing rule as VerifyCredentials: only a boxed bool at index 0 reads cleanly.
        /// </summary>
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }

    public delegate void GetMatchingRecordCountAndMinMaxCallIDCompletedEventHandler(object sender, GetMatchingRecordCountAndMinMaxCallIDCompletedEventArgs e);

    public partial class GetMatchingRecordCountAndMinMaxCallIDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal GetMatchingRecordCountAndMinMaxCallIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// The element must be an array whose runtime element type is
        /// MatchingRecordCountAndMinMaxCallID or derived from it. A plain object[] filled with such
        /// items still throws InvalidCastException, and a null element yields a null array.
        /// </summary>
        public MatchingRecordCountAndMinMaxCallID[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((MatchingRecordCountAndMinMaxCallID[])(this.results[0]));
            }
        }
    }

    public delegate void GetRecordedCallsToBeArchivedByIdCompletedEventHandler(object sender, GetRecordedCallsToBeArchivedByIdCompletedEventArgs e);

    public partial class GetRecordedCallsToBeArchivedByIdCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal GetRecordedCallsToBeArchivedByIdCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// Shares its RecordedCalls[] result type with GetRecordedCallsToBeArchived, so one handler
        /// body can serve both the by-id and the filtered request.
        /// </summary>
        public RecordedCalls[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((RecordedCalls[])(this.results[0]));
            }
        }
    }

    public delegate void GetRecordedCallsToBeArchivedCompletedEventHandler(object sender, GetRecordedCallsToBeArchivedCompletedEventArgs e);

    public partial class GetRecordedCallsToBeArchivedCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal GetRecordedCallsToBeArchivedCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public RecordedCalls[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((RecordedCalls[])(this.results[0]));
            }
        }
    }

    public delegate void GetMatchingVideoCallRecordCountCompletedEventHandler(object sender, GetMatchingVideoCallRecordCountCompletedEventArgs e);

    public partial class GetMatchingVideoCallRecordCountCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal GetMatchingVideoCallRecordCountCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// The video count comes back in the same MatchingRecordCountAndMinMaxCallID[] shape as the
        /// audio count, so callers can process both alike.
        /// </summary>
        public MatchingRecordCountAndMinMaxCallID[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((MatchingRecordCountAndMinMaxCallID[])(this.results[0]));
            }
        }
    }

    public delegate void GetRecordedCallsInRecycleBinCompletedEventHandler(object sender, GetRecordedCallsInRecycleBinCompletedEventArgs e);

    public partial class GetRecordedCallsInRecycleBinCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal GetRecordedCallsInRecycleBinCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// Calls in the recycle bin arrive as RecordedCalls[], the same type as calls to be
        /// archived.
        /// </summary>
        public RecordedCalls[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((RecordedCalls[])(this.results[0]));
            }
        }
    }

    public delegate void GetRecordedCallsInRecycleBinByIdCompletedEventHandler(object sender, GetRecordedCallsInRecycleBinByIdCompletedEventArgs e);

    public partial class GetRecordedCallsInRecycleBinByIdCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal GetRecordedCallsInRecycleBinByIdCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// The by-id form returns the same RecordedCalls[] shape as the filtered form above.
        /// </summary>
        public RecordedCalls[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((RecordedCalls[])(this.results[0]));
            }
        }
    }

    public delegate void RestoreRecordedCallCompletedEventHandler(object sender, RestoreRecordedCallCompletedEventArgs e);

    public partial class RestoreRecordedCallCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal RestoreRecordedCallCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// Unboxing to long needs a boxed long. For example, a boxed int 5 throws
        /// InvalidCastException even though 5 fits in a long.
        /// </summary>
        public long Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((long)(this.results[0]));
            }
        }
    }

    /// <summary>
    /// This operation has no return value, so there is no derived args class and no Result. A
    /// handler must check e.Error and e.Cancelled itself, or call nothing that would rethrow.
    /// </summary>
    public delegate void AddFileDataToRestoredCallCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);

    public delegate void AddArchiveCompletedEventHandler(object sender, AddArchiveCompletedEventArgs e);

    public partial class AddArchiveCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal AddArchiveCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// Needs a boxed int at index 0. A boxed long, even a small one, throws
        /// InvalidCastException.
        /// </summary>
        public int Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((int)(this.results[0]));
            }
        }
    }

    public delegate void UpdateArchiveLinkTableCompletedEventHandler(object sender, UpdateArchiveLinkTableCompletedEventArgs e);

    public partial class UpdateArchiveLinkTableCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal UpdateArchiveLinkTableCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// Same unboxing rule as the other bool results.
        /// </summary>
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }

    public delegate void GetArchivedScreenRecordingCompletedEventHandler(object sender, GetArchivedScreenRecordingCompletedEventArgs e);

    public partial class GetArchivedScreenRecordingCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal GetArchivedScreenRecordingCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// A single record, not an array. A null element passes through as a null result.
        /// </summary>
        public ScreenRecordingForArchival Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ScreenRecordingForArchival)(this.results[0]));
            }
        }
    }

    public delegate void GetArchivedScreenRecordingListCompletedEventHandler(object sender, GetArchivedScreenRecordingListCompletedEventArgs e);

    public partial class GetArchivedScreenRecordingListCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal GetArchivedScreenRecordingListCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// The list form returns ScreenRecordingForArchival[], the same element type as the
        /// single-record call above.
        /// </summary>
        public ScreenRecordingForArchival[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ScreenRecordingForArchival[])(this.results[0]));
            }
        }
    }

    public delegate void GetMatchingScreenRecordingsCountAndMinMaxIDCompletedEventHandler(object sender, GetMatchingScreenRecordingsCountAndMinMaxIDCompletedEventArgs e);

    public partial class GetMatchingScreenRecordingsCountAndMinMaxIDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal GetMatchingScreenRecordingsCountAndMinMaxIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// Screen recordings reuse the call-based MatchingRecordCountAndMinMaxCallID[] type rather
        /// than a type of their own.
        /// </summary>
        public MatchingRecordCountAndMinMaxCallID[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((MatchingRecordCountAndMinMaxCallID[])(this.results[0]));
            }
        }
    }

    public delegate void GetScreenRecordingsToBeArchivedByIdCompletedEventHandler(object sender, GetScreenRecordingsToBeArchivedByIdCompletedEventArgs e);

    public partial class GetScreenRecordingsToBeArchivedByIdCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal GetScreenRecordingsToBeArchivedByIdCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// Shares its result type with GetScreenRecordingsToBeArchived and with the archived list,
        /// so one handler body can process all three.
        /// </summary>
        public ScreenRecordingForArchival[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ScreenRecordingForArchival[])(this.results[0]));
            }
        }
    }

    public delegate void GetScreenRecordingsToBeArchivedCompletedEventHandler(object sender, GetScreenRecordingsToBeArchivedCompletedEventArgs e);

    public partial class GetScreenRecordingsToBeArchivedCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal GetScreenRecordingsToBeArchivedCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public ScreenRecordingForArchival[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ScreenRecordingForArchival[])(this.results[0]));
            }
        }
    }

    public delegate void GetMatchingSmsMessagesCountAndMinMaxIDsCompletedEventHandler(object sender, GetMatchingSmsMessagesCountAndMinMaxIDsCompletedEventArgs e);

    public partial class GetMatchingSmsMessagesCountAndMinMaxIDsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal GetMatchingSmsMessagesCountAndMinMaxIDsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// Message counts use MatchingRecordCountAndMinMaxMessageID[], not the call-id type. A
        /// handler written for call counts cannot take these args.
        /// </summary>
        public MatchingRecordCountAndMinMaxMessageID[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((MatchingRecordCountAndMinMaxMessageID[])(this.results[0]));
            }
        }
    }

    public delegate void GetAllSelectedMessagesToBeArchivedByIdCompletedEventHandler(object sender, GetAllSelectedMessagesToBeArchivedByIdCompletedEventArgs e);

    public partial class GetAllSelectedMessagesToBeArchivedByIdCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal GetAllSelectedMessagesToBeArchivedByIdCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// The by-id and the filtered message requests both yield Message[].
        /// </summary>
        public Message[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((Message[])(this.results[0]));
            }
        }
    }

    public delegate void GetAllSelectedMessagesToBeArchivedCompletedEventHandler(object sender, GetAllSelectedMessagesToBeArchivedCompletedEventArgs e);

    public partial class GetAllSelectedMessagesToBeArchivedCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal GetAllSelectedMessagesToBeArchivedCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public Message[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((Message[])(this.results[0]));
            }
        }
    }

    public delegate void GetRelatedMessagesCompletedEventHandler(object sender, GetRelatedMessagesCompletedEventArgs e);

    public partial class GetRelatedMessagesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal GetRelatedMessagesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// Related messages come back as Message[] too, in the same shape as the selected messages.
        /// </summary>
        public Message[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((Message[])(this.results[0]));
            }
        }
    }

    public delegate void GetAllSelectedMessageAttachmentsToBeArchivedCompletedEventHandler(object sender, GetAllSelectedMessageAttachmentsToBeArchivedCompletedEventArgs e);

    public partial class GetAllSelectedMessageAttachmentsToBeArchivedCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal GetAllSelectedMessageAttachmentsToBeArchivedCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// Attachments come as MessageAttachment[], a separate type from the messages they belong
        /// to.
        /// </summary>
        public MessageAttachment[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((MessageAttachment[])(this.results[0]));
            }
        }
    }

    public delegate void GetAllSelectedSupplementalMessageContentToBeArchivedCompletedEventHandler(object sender, GetAllSelectedSupplementalMessageContentToBeArchivedCompletedEventArgs e);

    public partial class GetAllSelectedSupplementalMessageContentToBeArchivedCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal GetAllSelectedSupplementalMessageContentToBeArchivedCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// Supplemental content arrives as MessageContentSupWS[]. A null element gives a null array
        /// rather than an empty one.
        /// </summary>
        public MessageContentSupWS[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((MessageContentSupWS[])(this.results[0]));
            }
        }
    }

    public delegate void GetAllSelectedMessageCategoryLinkRecsToBeArchivedCompletedEventHandler(object sender, GetAllSelectedMessageCategoryLinkRecsToBeArchivedCompletedEventArgs e);

    public partial class GetAllSelectedMessageCategoryLinkRecsToBeArchivedCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal GetAllSelectedMessageCategoryLinkRecsToBeArchivedCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// Category links come back as MessageCategoriesLink[]. As with every array Result here,
        /// the cast checks the array's runtime element type, not the items it holds.
        /// </summary>
        public MessageCategoriesLink[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((MessageCategoriesLink[])(this.results[0]));
            }
        }
    }

}
