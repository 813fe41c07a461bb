/*
 * Declares the state and the Windows Forms control fields of a partial form class; the logic that
 * uses them is not in this file. The private section holds file-name constants, a page size, five
 * BackgroundWorker references, an ImageRepository, counters, several static collections and
 * delegates, a System.Timers.Timer and a resource manager. The controls section declares layout
 * containers, tab pages, inputs, dialogs, DataGridViews with their BindingSources and navigators,
 * and many grid column objects. The only code that runs here is the field initializers. Static
 * fields are created once per process and shared by every instance of the form.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ISOFileImage;


namespace PelroNo
{
    public partial class SRIPArchiveClientForm : Form
    {
        #region Private Declarations

        /// <summary>
        /// This is the only name constant that includes the .xml extension. The four names below
        /// have no extension, so any path built from them ends with whatever the combining code
        /// adds.
        /// </summary>
        private const string _messagesXmlFileName = "Messages.xml";
        private const string _relatedMessagesXmlFileName = "RelatedMessages";
        private const string _messageAttachmentsXmlFileName = "MessageAttachments";
        private const string _messageContentSupXmlFileName = "MessageContentSup";
        private const string _messageCategoriesLinkXmlFileName = "MessageCategoriesLink";
        /// <summary>
        /// Because this is a const, its value is copied into each place that uses it, so changing
        /// it means recompiling those places. At 20 rows per page, 45 rows fill two full pages plus
        /// a third page holding 5 rows.
        /// </summary>
        private const int MessageViewerPageSize = 20;

        /// <summary>
        /// Each BackgroundWorker runs its DoWork handler on a thread-pool thread. It raises
        /// ProgressChanged and RunWorkerCompleted through the synchronization context that was
        /// current when RunWorkerAsync was called, which is the UI thread when called from UI code.
        /// Calling RunWorkerAsync while IsBusy is true throws InvalidOperationException, so each
        /// worker can run only one job at a time.
        /// </summary>
        private BackgroundWorker _bgWorkerSqlDataWebService;
        private BackgroundWorker _bgWorkerAddFilesToImageRepository;
        private BackgroundWorker _bgWorkerISOWriter;
        private BackgroundWorker _bgWorkerClearTempFolderContent;
        private BackgroundWorker _bgWorkerPopulatesMessageViewerTab;

        /// <summary>
        /// This field has no access modifier, so it is private by C# default. It stays null until
        /// another part of the class assigns it.
        /// </summary>
        ImageRepository _imageRepository;
  
        /// <summary>
        /// These are long rather than int because int stops at 2,147,483,647. A byte count such as
        /// 4,700,000,000 fits only in a long. Both fields start at zero.
        /// </summary>
        private long _freeSpace = 0;
        private long _hdSize = 0;


        /// <summary>
        /// In integer arithmetic, processed / total stays 0 until the two are equal; for example, 3
        /// / 8 gives 0. Multiplying first, as in 3 * 100 / 8, gives 37. A total of 0 used as a
        /// divisor throws DivideByZeroException.
        /// </summary>
        private int _totalTasksToProcess = 0;
        private int _totalTasksProcessed = 0;

        /// <summary>
        /// This is instance state that starts at zero. Each open form keeps its own count.
        /// </summary>
        private int _nrOfRowsSelected = 0;

        /// <summary>
        /// This list is static, so it is created once when the type is first initialized. Every
        /// form instance shares it, and its entries stay there after a form closes until code
        /// clears them.
        /// </summary>
        private static List<string> _recordingFileLinks = new List<string>();

        /// <summary>
        /// This static map is keyed by ArchiveWebClient instance. Calling Add with a key that is
        /// already present throws ArgumentException, while the indexer silently replaces the stored
        /// DownLoadFileObject. Like the list above, every form instance shares it.
        /// </summary>
        private static Dictionary<ArchiveWebClient, DownLoadFileObject> _archiveWebClientsDictionary = new Dictionary<ArchiveWebClient, DownLoadFileObject>();

        /// <summary>
        /// This static list is shared across form instances and lasts for the whole process.
        /// </summary>
        private static List<string> _dropOuts = new List<string>();

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread unless SynchronizingObject is
        /// set. A handler that touches controls therefore has to marshal back to the UI thread. The
        /// field stays null until a timer is assigned.
        /// </summary>
        private static System.Timers.Timer _removeTempDirectoryTimer;

        /// <summary>
        /// This counter has no initializer, so it starts at zero for each form instance.
        /// </summary>
        int _stepCounter = 0;

        /// <summary>
        /// This stays null until a table is assigned. Code that reads its Rows before then throws
        /// NullReferenceException.
        /// </summary>
        System.Data.DataTable _messagesDataSource;

        /// <summary>
        /// This starts false for each form instance.
        /// </summary>
        bool _foundUserMessagesXml = false;

        /// <summary>
        /// Neither page field has an initializer, so both start at zero. Because they are static,
        /// every form instance reads and writes the same two values, and they persist when a form
        /// is reopened within the same process.
        /// </summary>
        static int _currentMessageViewerPageIndex;
        static int _currentMessageViewerPage;

        /// <summary>
        /// This field's type is a delegate nested in ImageRepository. It is null until assigned,
        /// and invoking a null delegate throws NullReferenceException.
        /// </summary>
        ImageRepository.CancelingHandler _cancelOnFormClosed;

        // Delegates are used for file download progress/completed events
        static System.Net.DownloadProgressChangedEventHandler _downloadProgressChangedHandler;
        /// <summary>
        /// Keeping the handler in a static field lets the same delegate instance be passed to both
        /// += and -=, because -= removes only a delegate equal to the one that was added.
        /// AsyncCompletedEventArgs reports failure through Error and cancellation through
        /// Cancelled.
        /// </summary>
        static System.ComponentModel.AsyncCompletedEventHandler _downloadFileCompletedHandler;

        /// <summary>
        /// This field is static and null until assigned. One instance then serves every form.
        /// </summary>
        static System.ComponentModel.ComponentResourceManager _arcInternalResourceManager;

        /// <summary>
        /// This starts at zero for each form instance.
        /// </summary>
        int _authenticationAttempts;

        #endregion

        #region Controls

        /// <summary>
        /// This is declared as the IContainer interface, so any container implementation can be
        /// assigned to it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// SplitContainer divides its area into Panel1 and Panel2, separated by a movable splitter.
        /// </summary>
        private SplitContainer splitContainerMain;
        private Button btnBeginAllArcProcesses;
        /// <summary>
        /// FolderBrowserDialog returns the chosen path in SelectedPath, which is meaningful only
        /// when ShowDialog returns DialogResult.OK.
        /// </summary>
        private FolderBrowserDialog _fbDlg;
        private TabControl tabControlISOWriter;
        private TabPage tabPageParameters;
        private TabPage tabPageConfig;
        private GroupBox grpBoxAuthenticate;
        private Panel pnlGrpBoxAuthenticate;
        private TextBox txtPassword;
        private Label lblPassword;
        private TextBox txtUserName;
        private Label lblUserName;
        private GroupBox grpDateRange;
        private Panel pnlDateRange;
        /// <summary>
        /// Each DateTimePicker's Value is a DateTime that is kept between MinDate and MaxDate.
        /// Setting a value outside that range throws ArgumentOutOfRangeException.
        /// </summary>
        private DateTimePicker dtpEndDate;
        private Label lblStartDate;
        private Label lblEndDate;
        private DateTimePicker dtpStartDate;
        private GroupBox grpBoxImageDetails;
        private Panel pnlImageDetails;
        private TextBox txtMediaVolumeName;
        private Label lblMediaVolumeName;
        private Button btnSaveLocation;
        private TextBox txtOutputLocation;
        private Label lblLocation;
        private GroupBox grpBoxSettings;
        private TextBox txtWebServiceURL;
        private Label lblWebServiceURL;
        private TextBox txtISODirectoryLayout;
        private Label lblISOFileStructure;
        private TextBox txtCustomFileName;
        private Label lblCustomFileName;
        private TextBox txtDefWebServiceURL;
        private TextBox txtDefISODirectoryLayout;
        private TextBox txtDefCustomFileName;
        /// <summary>
        /// A CheckBox exposes Checked as a bool, and CheckState as a three-state value when
        /// ThreeState is enabled.
        /// </summary>
        private CheckBox chkBoxArchiveRecylceBin;
        /// <summary>
        /// These time pickers are declared separately from the date pickers above, so a full date
        /// and time comes from combining two controls' values.
        /// </summary>
        private DateTimePicker dtpStartTime;
        private DateTimePicker dtpEndTime;
        /// <summary>
        /// A StatusStrip hosts the progress bar and label below. ToolStripProgressBar.Value must
        /// lie between Minimum and Maximum, or it throws ArgumentOutOfRangeException.
        /// </summary>
        private StatusStrip _statusArchiveClientForm;
        private ToolStripProgressBar toolStripProgressBar;
        private ToolStripStatusLabel toolStripStatusLabel;
        private GroupBox grpBoxStatus;
        private TextBox txtBoxStatus;
        private TabPage tabPageIndexViewer;
        private GroupBox grpBoxISOFile;
        private TextBox txtISOFile;
        private Button btnISOFileBrowse;
        private Button btnISOFileLoad;
        private GroupBox grpBoxIndexContents;
        /// <summary>
        /// A BindingNavigator's move buttons and position box change the Position of the
        /// BindingSource assigned to it. The numbered bindingNavigator fields that follow are the
        /// items it shows.
        /// </summary>
        private BindingSource _recordedCallsBindingSource;
        private BindingNavigator _recordedCallsBindingNavigator;
        private ToolStripLabel bindingNavigatorCountItem;
        private ToolStripButton bindingNavigatorMoveFirstItem;
        private ToolStripButton bindingNavigatorMovePreviousItem;
        private ToolStripSeparator bindingNavigatorSeparator;
        private ToolStripTextBox bindingNavigatorPositionItem;
        private ToolStripSeparator bindingNavigatorSeparator1;
        private ToolStripButton bindingNavigatorMoveNextItem;
        private ToolStripButton bindingNavigatorMoveLastItem;
        private ToolStripSeparator bindingNavigatorSeparator2;
        /// <summary>
        /// A DataGridView shows whatever its DataSource supplies. When that DataSource is a
        /// BindingSource, the grid's current row follows the source's Position.
        /// </summary>
        private DataGridView _dgISOContentView;
        /// <summary>
        /// OpenFileDialog returns the selected path in FileName after ShowDialog returns
        /// DialogResult.OK.
        /// </summary>
        private OpenFileDialog _ofDlg;
        private Label lblISOFileReaderInput;
        private TextBox txtISOFileReaderOutputDir;
        private Button btnISOReaderOutputDir;
        private Label lblISOFileReaderOutput;
        private Button btnSelectAll;
        /// <summary>
        /// These toolbar items sit on the navigator strip next to its built-in move buttons.
        /// </summary>
        private ToolStripComboBox toolStripComboBoxColumnNames;
        private ToolStripTextBox toolStripTextBoxFilter;
        private ToolStripLabel toolStripLabelSearchText;
        private ToolStripLabel toolStripLabelSearchCriteria;
        /// <summary>
        /// A ComboBox reports the chosen entry through SelectedItem. The value is null when nothing
        /// is selected.
        /// </summary>
        private ComboBox comboBoxTimeZoneList;
        private Label lblTimeZone;
        private CheckBox chkBoxIncludeArchivedCalls;
        /// <summary>
        /// Radio buttons that share the same parent container uncheck one another automatically.
        /// </summary>
        private RadioButton radioBtnDVD;
        private RadioButton radioBtnCD;
        private GroupBox grpBoxCDOptions;
        private RadioButton radioBtnOther;
        private Label lblNrOfFilesDownloaded;
        /// <summary>
        /// NumericUpDown.Value is a decimal that is kept between Minimum and Maximum, which default
        /// to 0 and 100. Code that needs an int has to convert it.
        /// </summary>
        private NumericUpDown nudConcurrentFileDownload;
        /// <summary>
        /// ErrorProvider shows an icon beside a control after SetError is called with non-empty
        /// text, and clears the icon when the text is empty.
        /// </summary>
        private ErrorProvider _errProvider;
        private Button btnCopyText;
        private GroupBox grpBoxDiagnostics;
        private Panel panel1;
        private CheckBox chkBoxDoNotCreateISOImage;
        private CheckBox chkBoxDoNotDownloadScreenRecordingFiles;
        private CheckBox chkBoxDoNotUpdateArchiveTables;
        private CheckBox chkBoxDoNotDeleteDownloadedFiles;
        /// <summary>
        /// This is another NumericUpDown, so its value is a decimal limited to its own Minimum and
        /// Maximum.
        /// </summary>
        private NumericUpDown nudNumberOfCPUs;
        private Label lblNrOfCPUs;
        private NumericUpDown nudConnections;
        private Label lblNrOfConnections;
        /// <summary>
        /// One ToolTip component can hold text for many controls, each set through SetToolTip.
        /// </summary>
        private ToolTip _arcToolTips;
        private Label lblMediaOption;
        private TabPage tabPageDocumentation;
        /// <summary>
        /// RichTextBox can load formatted RTF as well as plain text.
        /// </summary>
        private RichTextBox richTextBoxDocumentation;
        private TabPage tabPageMessageViewer;
        private SplitContainer splitContainerMessageView;
        private GroupBox grpBoxMessages;
        private GroupBox grpBoxConversation;
        private SplitContainer splitContainerRelatedDetails;
        private GroupBox grpBoxAttachments;
        /// <summary>
        /// Three separate grids are declared for the message viewer, and each is paired with a
        /// BindingSource further down.
        /// </summary>
        private DataGridView _dgvMessages;
        private DataGridView _dgvRelatedMessages;
        private DataGridView _dgvMessageAttachments;
        private BindingSource _messagesBindingSource;
        private BindingSource _messageAttachmentBindingSource;
        /// <summary>
        /// This second navigator has its own numbered item fields, which keeps them apart from the
        /// first navigator's items.
        /// </summary>
        private BindingNavigator _messagessBindingNavigator;
        private ToolStripLabel bindingNavigatorCountItem1;
        private ToolStripButton bindingNavigatorMoveFirstItem1;
        private ToolStripButton bindingNavigatorMovePreviousItem1;
        private ToolStripSeparator bindingNavigatorSeparator3;
        private ToolStripTextBox bindingNavigatorPositionItem1;
        private ToolStripSeparator bindingNavigatorSeparator4;
        private ToolStripButton bindingNavigatorMoveNextItem1;
        private ToolStripButton bindingNavigatorMoveLastItem1;
        /// <summary>
        /// A DataGridViewColumn can belong to only one grid at a time. Where the same bound
        /// property appears in more than one grid, each grid needs its own column object, which is
        /// why several names differ only by a trailing number.
        /// </summary>
        private DataGridViewTextBoxColumn directionFlagDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn messageIDDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn extnNumberDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn messageContentDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn dayOfWeekDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn messageTimeDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn fromNumberDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn fromNameDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn toNumberDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn toNameDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn relatedMessagesCountDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn convertedMessageTimeDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn dateStringDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn timeStringDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn numberStringDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn extensionsRidDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn messageGuidDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn extensionIdDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn dialogIdDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn externalDialogIdDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn fromDisplayDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn toDisplayDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn encryptedMessageIDDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn timeZoneDisplayNameDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn timeStringMinutesDataGridViewTextBoxColumn;
        /// <summary>
        /// Checkbox columns display and edit a bool cell value rather than text.
        /// </summary>
        private DataGridViewCheckBoxColumn hasMessageContentDataGridViewCheckBoxColumn;
        private DataGridViewTextBoxColumn commentsDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn categoryIDDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn categoryNameDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn categoryIconUrlDataGridViewTextBoxColumn;
        private DataGridViewCheckBoxColumn messageExpiresDataGridViewCheckBoxColumn;
        private DataGridViewCheckBoxColumn toDeleteDataGridViewCheckBoxColumn;
        private DataGridViewTextBoxColumn mD5HashDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn encryptionKeyIdDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn syncStatusDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn messageAttachmentLinksDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn messageLinkWithRelatedDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn messageLinkWithoutRelatedDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn messageContentForEmailBodyDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn messageContentForEmailBodyWithLinkDataGridViewTextBoxColumn;
        /// <summary>
        /// This BindingSource and the one below are declared separately from the message and
        /// attachment sources above it.
        /// </summary>
        private BindingSource indexLayoutMessagesCSVBindingSource;
        private BindingSource _relatedMessagesBindingSource;
        private DataGridViewTextBoxColumn messageIdDataGridViewTextBoxColumn1;
        /// <summary>
        /// Despite its name, this field is a DataGridViewLinkColumn, which draws its cells as
        /// links. A click on one raises the grid's CellContentClick event.
        /// </summary>
        private DataGridViewLinkColumn messageAttachmentFileLocationDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn originalFilenameDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn storageSizeDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn fileSizeInMBDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn mD5HashDataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn messageAttachmentIDDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn encryptedMessageAttachmentIDDataGridViewTextBoxColumn;
        private DataGridViewCheckBoxColumn uploadMessageAttachmentDataGridViewCheckBoxColumn;
        private DataGridViewTextBoxColumn contentLengthDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewCheckBoxColumn hasMessageAttachmentFileLocationDataGridViewCheckBoxColumn;
        private DataGridViewTextBoxColumn extensionsRidDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn messageAttachmentPathDataGridViewTextBoxColumn;
        /// <summary>
        /// This run of columns repeats the property names of the earlier message columns with
        /// numeric suffixes, so each grid showing those properties has its own set.
        /// </summary>
        private DataGridViewTextBoxColumn messageIDDataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn directionFlagDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn messageTimeDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn fromDisplayDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn messageContentDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn encryptedMessageIDDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn timeStringDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn messageGuidDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn timeStringMinutesDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn timeZoneDisplayNameDataGridViewTextBoxColumn1;
        private DataGridViewCheckBoxColumn uploadMessagesDataGridViewCheckBoxColumn;
        private DataGridViewTextBoxColumn convertedMessageTimeDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dayOfWeekDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dateStringDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn extnNumberDataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn numberStringDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn extensionsRidDataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn extensionIdDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dialogIdDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn externalDialogIdDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn fromNumberDataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn toNumberDataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn fromNameDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn toNameDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn toDisplayDataGridViewTextBoxColumn1;
        private DataGridViewCheckBoxColumn hasMessageContentDataGridViewCheckBoxColumn1;
        private DataGridViewTextBoxColumn commentsDataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn categoryIDDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn categoryNameDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn categoryIconUrlDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn relatedMessagesCountDataGridViewTextBoxColumn1;
        private DataGridViewCheckBoxColumn messageExpiresDataGridViewCheckBoxColumn1;
        private DataGridViewCheckBoxColumn toDeleteDataGridViewCheckBoxColumn1;
        private DataGridViewTextBoxColumn mD5HashDataGridViewTextBoxColumn3;
        private DataGridViewTextBoxColumn encryptionKeyIdDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn syncStatusDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn messageAttachmentLinksDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn messageLinkWithRelatedDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn messageLinkWithoutRelatedDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn messageContentForEmailBodyDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn messageContentForEmailBodyWithLinkDataGridViewTextBoxColumn1;
        /// <summary>
        /// These toolbar items are declared apart from the navigators' built-in buttons and their
        /// numbered items.
        /// </summary>
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripLabel _messagesTsPagesLabel;
        private ToolStripButton _messagesTsNextBtn;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton _messagesTsPreviousBtn;
        private ToolStripButton _messagesTsLastBtn;
        private ToolStripButton _messagesTsFirstBtn;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripLabel _tsbGoToPageText;
        /// <summary>
        /// ToolStripTextBox.Text is always a string, so a page number typed here must be parsed
        /// before it can be used as an index.
        /// </summary>
        private ToolStripTextBox _messagesTsGoToPageTextBox;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripLabel _tsbSearchText;
        /// <summary>
        /// ToolStripComboBox wraps a ComboBox, and its SelectedItem is null when nothing is chosen.
        /// </summary>
        private ToolStripComboBox _tsbSearchDDL;
        private ToolStripLabel _tsbForText;
        private ToolStripTextBox _messagesTsSearchForTextBox;
        /// <summary>
        /// A checkbox cell edit is committed to the bound value only when the edit ends, for
        /// example through CommitEdit or by leaving the cell. Until then, the cell's Value can
        /// differ from what the user sees.
        /// </summary>
        private DataGridViewCheckBoxColumn UploadCall;
        private DataGridViewLinkColumn recordedFileNameDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn extnNumberDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn callDateTimeDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn fromNumberDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn FromCallerID;
        private DataGridViewTextBoxColumn toNumberDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn ToCallerID;
        private DataGridViewTextBoxColumn durationDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn StorageSize;
        private DataGridViewTextBoxColumn locationDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn commentsDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn md5HashDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn userNameDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn callIDDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn ExtensionId;
        private DataGridViewTextBoxColumn DirectionFlag;
        private DataGridViewTextBoxColumn LocLookupDisplay;
        /// <summary>
        /// These two are link columns too, so clicks on them arrive through CellContentClick, like
        /// the attachment location column.
        /// </summary>
        private DataGridViewLinkColumn VideoCallZipFileName;
        private DataGridViewLinkColumn ScreenRecordingFileName;
        private DataGridViewTextBoxColumn RecordingId;
        private DataGridViewTextBoxColumn RecordingGuid;
        private DataGridViewTextBoxColumn AudioPosition;
        private DataGridViewTextBoxColumn StartPos;
        private DataGridViewTextBoxColumn EndPos;
        /// <summary>
        /// These diagnostic-style checkboxes each expose an independent Checked flag.
        /// </summary>
        private CheckBox chkBoxDoNotDownloadedVideoCallFiles;
        /// <summary>
        /// These two radio buttons exclude each other only if they share a parent container.
        /// </summary>
        private RadioButton screenRecordingOptionsZip;
        private RadioButton screenRecordingOptionsSrf;
        /// <summary>
        /// This is the last control field, another independent CheckBox.
        /// </summary>
        private CheckBox chkBoxDoNotIncludeFilesWithoutMD5;

        #endregion
    }
}
