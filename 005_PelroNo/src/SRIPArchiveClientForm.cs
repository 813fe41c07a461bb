/*
 * Sets up the archive client form: the constructor opens a timestamped log, normalizes the index
 * file name and thread culture, creates the background workers, and then copies settings held in
 * static ArcStateItems fields into the controls, clamping several limits along the way. The static
 * properties read and write those same ArcStateItems fields, so every instance of the form sees
 * one shared set of values. The order matters: InitializeComponent must come first, and
 * SetCultureInfo must run before LocalizeUIItems and LoadDocumentation because both depend on
 * Resources.Culture. The helper methods write an Enter line and an Exit line to the log, with the
 * Exit line in a finally block. The #define on this line is scoped to this file only.
 */
#define SHOWPROGRESSCHANGE

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ISOFileImage;
using PelroNo.ArchiveWebRefClassic;
using PelroNo.Properties;
// ReSharper disable UnusedMember.Global
// ReSharper disable BitwiseOperatorOnEnumWithoutFlags

namespace PelroNo
{
    /// <summary>
    /// Provides the SRIP archive services.
    /// </summary>
    [SuppressMessage("Microsoft.Code", "CA1303:Do not pass literals as localized parameters", MessageId = "PelroNo.PelroNo.PopulateList(System.Collections.Hashtable,System.Windows.Forms.ListView,System.String,System.String[])", Justification = "None necessary.")]
    public partial class SRIPArchiveClientForm : Form
    {
        /// <summary>
        /// Settable from outside the form; the constructor never assigns this or the other result
        /// arrays below, so they stay null until something else sets them.
        /// </summary>
        public RecordedCalls[] WsSqlRecordedCalls { get; set; }
        public ScreenRecordingForArchival[] WsSqlScreenRecordingVideo { get; set; }

        public FileImageInfo ObjFileImageInfo { get; set; }

        // to be used when recycle bin contents are retrieved from database.
        public RecordedCalls[] WsSqlRecycleBinCalls { get; set; }

        public List<SearchField> MediaViewerSearchFieldData { get; set; }

        public VideoCallZipFile[] WsSqlVideoCallZipFiles { get; set; }
        public static int RequestedConnectionLimit { get; set; }
        
        // ReSharper disable once MemberCanBePrivate.Global
        // ReSharper disable once UnusedMember.Global
        public static ArchiveWS ClassicArchiveWS
        {
            // Each read builds a new ArchiveWS proxy rather than caching one, so a change to
            // _callRecordingURL, such as the replacement the constructor can make, applies on the
            // next read.
            get
            {
                // The endpoint is the stored base URL with the suffix from
                // ArchiveWebServiceURLPostPend() appended directly, with no separator added.
                return new ArchiveWS { Url = ArcStateItems._callRecordingURL + ArchiveWebServiceURLPostPend() };
            }
        }

        /// <summary>
        /// Random utility/background functions and data object.
        /// </summary>
        private ArcStateItems _arcStateItems;
        public ArcStateItems ARCStateItems
        {
            // The instance is created on the first read and reused after that. The code in this
            // file reaches settings through static ArcStateItems members instead of through this
            // instance.
            get { return _arcStateItems ?? (_arcStateItems = new ArcStateItems()); }
        }

        private static string AppVersionNumber
        {
            // The product version is computed on the first read and cached. If GetProductVersion
            // returns null, the ?? check runs it again on the next read.
            get { return _appVersionNumber ?? (_appVersionNumber = GetProductVersion()); }
        }

        public static int NumberOfProcessorsAvailable
        {
            get
            {
                // A value of -1 means the count has not been computed yet. The first read stores
                // the affinitized count in the shared static field, and later reads return that
                // cached value. The constructor uses it as the CPU picker's maximum, and
                // SetThreadPoolMinimums uses it as the base for its thread count.
                if (ArcStateItems._numberOfProcessorsAvailable == -1)
                {
                    ArcStateItems._numberOfProcessorsAvailable = GetAffinitizedProcessorCount();                
                }
                return ArcStateItems._numberOfProcessorsAvailable;
            }
        }

        /// <summary>
        /// This property and the two that follow pass straight through to static ArcStateItems
        /// fields, so a value set through one form instance is visible to every instance.
        /// </summary>
        public static int NumberOfCPUs
        {
            get { return ArcStateItems._numberOfCPUs; }
            set { ArcStateItems._numberOfCPUs = value; }
        }

        public static int NumberOfCPUConnections
        {
            get { return ArcStateItems._numberOfCPUConnections; }
            set { ArcStateItems._numberOfCPUConnections = value; }
        }

        public static Version ProtocolVersion
        {
            get { return ArcStateItems._protocolVersion; }
            set { ArcStateItems._protocolVersion = value; }
        }

        public List<SearchField> MessageViewerSearchFieldData { get; set; }

        private event ImageRepository.CancelingHandler Stop;

        private string _holdFormattingMsg = string.Empty;
        private string _holdUpdatingMsg = string.Empty;

        private List<ImageRepository> _imageRepositoryList = new List<ImageRepository>();
        
        private readonly List<string> _timeZoneDirectoryExclusionList = new List<string>();


        /// <summary>
        /// Signals toolform startup.
        /// </summary>
        public SRIPArchiveClientForm()
        {
            // This call has to come first, because every later step writes to controls that it
            // creates.
            InitializeComponent();

            // An exception from any step below skips the remaining steps and is only written to
            // the log, so the form can still open with some controls left unpopulated.
            try
            {
                // The log name is the executable path plus "_" and the sortable "s" timestamp,
                // with colons turned into hyphens because Windows file names cannot contain ':'.
                // For example, "Tool.exe" becomes "Tool.exe_yyyy-MM-ddTHH-mm-ss.log".
                Log.TaskLogPath = Application.ExecutablePath + "_" + DateTime.Now.ToString("s").Replace(":", "-") + ".log";
                Log.OpenLogger();

                Log.LogWrite("Entered Archive Client Tool...");

                _arcInternalResourceManager = new ComponentResourceManager(typeof(SRIPArchiveClientForm));

                // Each constructor call replaces the shared timezone dictionary with an empty one.
                ArcStateItems.TzDictionary = new ConcurrentDictionary<string, string>();

                SetIndexCsvFileToValidFileName();

                // This has to run before LocalizeUIItems and LoadDocumentation, since both rely on
                // the Resources.Culture value that it sets.
                SetCultureInfo();

                InitializeBackgroundWorkers();

                CreateEventLogSource();

                GetEnvironmentData();

                // string.Format with no arguments simply returns the text unchanged.
                ArcStateItems._msgs = string.Format("Localize UI Items...");
                UpdateEventViewer(ArcStateItems._msgs, EventLogEntryType.Information);
                LocalizeUIItems(_arcInternalResourceManager);

                ArcStateItems._msgs = string.Format("Restore window position? {0}", ArcStateItems._maintainWindowPosition);
                UpdateEventViewer(ArcStateItems._msgs, EventLogEntryType.Information);
                if (ArcStateItems._maintainWindowPosition)
                {
                    RestoreWindow();
                }
                
                ArcStateItems._msgs = string.Format("Check timezone library availabiltiy...");
                UpdateEventViewer(ArcStateItems._msgs, EventLogEntryType.Information);

                var olsonTimeZoneObject = new OlsonTimeZoneObject();
                // The form cannot work without the timezone library. If the library is missing,
                // the user sees an error and the process ends.
                var foundTz = olsonTimeZoneObject.OlsonTimeZoneFolderPopulated();

                ArcStateItems._msgs = string.Format(Resources.SRIPArchiveClientForm_SRIPArchiveClientForm_Found_timezone_library,
                    foundTz ? Resources.RES_True : Resources.RES_False);
                PopulateStatusTextBox(ArcStateItems._msgs, true);
                UpdateEventViewer(ArcStateItems._msgs, EventLogEntryType.Information);
                
                if (!foundTz)
                {
                    MessageBox.Show(Resources.ARC_Timezone_input_file_not_found, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Close();
                    // Environment.Exit(0) ends the process with exit code 0, so no step after this
                    // runs when the library is missing.
                    Environment.Exit(0);
                }
                // Reached only when the timezone folder was found.
                UpdateTimeZoneFiles();

                // Storing the handlers as delegates keeps one instance of each, so the same
                // delegate can be passed both when subscribing and when unsubscribing.
                _downloadProgressChangedHandler = WcDownloadProgressChanged;
                _downloadFileCompletedHandler = WcDownloadFileCompleted;
                
                btnSelectAll.Visible = false;

                txtUserName.Text = ArcStateItems._userName;
                txtPassword.PasswordChar = '*';

                comboBoxTimeZoneList.DataSource = PopulateTzList(_arcInternalResourceManager);
                // A saved index outside the list falls back to the first entry. With 5 entries, a
                // saved index of 7 or -1 selects 0, while a saved 3 is kept.
                comboBoxTimeZoneList.SelectedIndex = ArcStateItems._tzIndex < 0 || ArcStateItems._tzIndex > comboBoxTimeZoneList.Items.Count - 1
                                    ? 0
                                    : ArcStateItems._tzIndex;

                try
                {
                    // Convert.ToDateTime parses the saved text with the thread's current culture.
                    // An empty setting means today.
                    dtpStartDate.Value = ! string.IsNullOrEmpty(ArcStateItems._startDate)
                        ? Convert.ToDateTime(ArcStateItems._startDate)
                        : DateTime.Now;
                    dtpEndDate.Value = ! string.IsNullOrEmpty(ArcStateItems._endDate)
                        ? Convert.ToDateTime(ArcStateItems._endDate)
                        : DateTime.Now;
                    // The time pickers are built from the date pickers' values that were just
                    // assigned. A saved value keeps its time of day. Without a saved value, the
                    // start defaults to 00:00:00 and the end to 23:59:59, which together cover the
                    // whole selected day.
                    dtpStartTime.Value = ! string.IsNullOrEmpty(ArcStateItems._startDate)
                        ? new DateTime(dtpStartDate.Value.Year, dtpStartDate.Value.Month, dtpStartDate.Value.Day,
                                       dtpStartDate.Value.Hour, dtpStartDate.Value.Minute, dtpStartDate.Value.Second)
                        : new DateTime(dtpStartDate.Value.Year, dtpStartDate.Value.Month, dtpStartDate.Value.Day, 0,
                                       0, 0);
                    dtpEndTime.Value = ! string.IsNullOrEmpty(ArcStateItems._endDate)
                        ? new DateTime(dtpEndDate.Value.Year, dtpEndDate.Value.Month, dtpEndDate.Value.Day,
                                       dtpEndDate.Value.Hour, dtpEndDate.Value.Minute, dtpEndDate.Value.Second)
                        : new DateTime(dtpEndDate.Value.Year, dtpEndDate.Value.Month, dtpEndDate.Value.Day, 23, 59, 59);
                }
                catch (Exception exception)
                {
                    // A date that fails to parse leaves the pickers as they were and only logs a
                    // warning, and startup carries on.
                    ArcStateItems._msgs = string.Format(Resources.RES_ErrorSettingDefaultDateTime, exception.Message,
                                     exception.InnerException, exception.StackTrace, ArcStateItems._startDate,
                                     ArcStateItems._endDate);
                    UpdateEventViewer(ArcStateItems._msgs, EventLogEntryType.Warning);
                }

                chkBoxArchiveRecylceBin.Checked = ArcStateItems._archiveRecycleBinContents;
                chkBoxIncludeArchivedCalls.Checked = ArcStateItems._includeArchivedCalls;
                txtOutputLocation.Text = ArcStateItems._outputLocation;
                txtMediaVolumeName.Text = ArcStateItems._mediaVolumeName;
                //  Force a limitation that a media labels can only be 29 characters or less.
                txtMediaVolumeName.MaxLength = 29;

                // ToUpper makes the placeholder check case-insensitive. Only a URL that still
                // contains the placeholder text is replaced.
                if (ArcStateItems._callRecordingURL.ToUpper().Contains("VALIDDOMAINNAMEREQUIREDHERE"))
                {
                    ArcStateItems._callRecordingURL = GetApplicationUrl(ArcStateItems._callRecordingURL);
                }

                // Maximum is set before Value because NumericUpDown throws
                // ArgumentOutOfRangeException for a value outside its range. The picker ends up
                // hidden with a range of 1 up to the processor count.
                nudNumberOfCPUs.Minimum = 1;
                nudNumberOfCPUs.Maximum = NumberOfProcessorsAvailable;
                nudNumberOfCPUs.Value = NumberOfProcessorsAvailable;
                nudNumberOfCPUs.Visible = false;
                lblNrOfCPUs.Visible = false;

                nudConnections.Increment = 1;
                nudConnections.Minimum = 1;
                // The connections picker is limited to 1 to 12 and hidden, and its Value is not
                // set here.
                nudConnections.Maximum = 12;
                nudConnections.Visible = false;
                lblNrOfConnections.Visible = false;

                nudConcurrentFileDownload.Minimum = 1;
                nudConcurrentFileDownload.Maximum = 7;
                // The saved concurrency is capped at the picker maximum of 7, so 10 becomes 7 and
                // 3 stays 3. No lower bound is applied. The picker itself is then set to 7 no
                // matter what the saved value is.
                ArcStateItems._maxNumberOfFilesToDownloadConcurrently = ArcStateItems._maxNumberOfFilesToDownloadConcurrently > (int)nudConcurrentFileDownload.Maximum
                    ? (int)nudConcurrentFileDownload.Maximum
                    : ArcStateItems._maxNumberOfFilesToDownloadConcurrently;
                nudConcurrentFileDownload.Value = 7;
                nudConcurrentFileDownload.Visible = false;
                lblNrOfFilesDownloaded.Visible = false;
                
                txtWebServiceURL.Text = ArcStateItems._callRecordingURL;
                txtISODirectoryLayout.Text = ArcStateItems._isoDirectoryLayout;
                txtCustomFileName.Text = ArcStateItems._outputISOFileName;
                txtISOFileReaderOutputDir.Text = ArcStateItems._isoReaderOutputLocation;

                // Force the viewer cache folder configuration to not be visible.
                lblISOFileReaderOutput.Visible = txtISOFileReaderOutputDir.Visible = btnISOReaderOutputDir.Visible = false;

                // Caps the number of server contact attempts at 7. Smaller values, including zero
                // or negative ones, are left as they are.
                ArcStateItems._maxAttemptsToContactServer = ArcStateItems._maxAttemptsToContactServer > 7
                    ? 7
                    : ArcStateItems._maxAttemptsToContactServer;

                // Initial default maximum value for a CD or DVD segment.
                ArcStateItems._formatFileSize = 698L * 1048576;

                // The stored format type is turned into invariant-culture text and parsed back. If
                // that text is a number that matches no ISOFileType member, Enum.Parse still
                // returns it and the switch default selects CD.
                var parsedEnum = (ISOFileType)Enum.Parse(
                                                            typeof(ISOFileType),
                                                            ArcStateItems._isoFileFormatType.ToString(CultureInfo.InvariantCulture)
                                                        );

                switch (parsedEnum)
                {
                    case ISOFileType.CD:
                        radioBtnCD.Checked = true;
                        break;
                    case ISOFileType.DVD:
                        radioBtnDVD.Checked = true;
                        break;
                    case ISOFileType.UDF:
                        radioBtnOther.Checked = true;
                        break;
                    default:
                        radioBtnCD.Checked = true;
                        break;
                }

                // The override can only lower the segment size. It has to be positive and below
                // 698 × 1048576 = 731,906,048 bytes, so an override of 500 MiB is applied while 1
                // GiB is ignored.
                if ((ArcStateItems._overrideFormatMaxSize > 0) && (ArcStateItems._overrideFormatMaxSize < ArcStateItems._formatFileSize))
                {
                    ArcStateItems._formatFileSize = ArcStateItems._overrideFormatMaxSize;
                }

                ArcStateItems._msgs = string.Format("Create ISO viewer support...");
                UpdateEventViewer(ArcStateItems._msgs, EventLogEntryType.Information);

                AddMediaViewerGridFilterSupport();

                // FileInfo treats the output location as a file, so DirectoryName gives its parent
                // folder. For example, "C:\Arc\Files" gives "C:\Arc".
                txtISOFile.Text = new FileInfo(ArcStateItems._outputLocation).DirectoryName;
                ArcStateItems._transportErrors.Clear();
                btnCopyText.Enabled = false;

                chkBoxDoNotDownloadScreenRecordingFiles.Checked = ArcStateItems._doNotDownloadScreenRecordingFiles;
                // The ZIP and SRF options are shown only when screen recordings are going to be
                // downloaded. ZIP is checked even when both options are hidden.
                screenRecordingOptionsZip.Visible =  ! ArcStateItems._doNotDownloadScreenRecordingFiles;
                screenRecordingOptionsZip.Checked = true; // Default to ZIP option.
                screenRecordingOptionsSrf.Visible = !ArcStateItems._doNotDownloadScreenRecordingFiles;

                chkBoxDoNotCreateISOImage.Checked = ArcStateItems._doNotCreateISOImage;
                chkBoxDoNotUpdateArchiveTables.Checked = ArcStateItems._doNotUpdateArchiveDbTables;
                chkBoxDoNotDeleteDownloadedFiles.Checked = ArcStateItems._doNotDeleteDownloadedFiles;
                chkBoxDoNotDownloadedVideoCallFiles.Checked = ArcStateItems._doNotDownloadVideoCallZipFiles;
                chkBoxDoNotIncludeFilesWithoutMD5.Checked = ArcStateItems._doNotIncludeFilesWithoutMD5;

                // Both config strings are split on ';' after uppercasing, so "wav;mp3" becomes
                // ["WAV", "MP3"]. An empty string gives a list with a single empty entry.
                _audioExtensionList = AudioExtensionConfigItem.ToUpper().Split(';').ToList();
                _validFileExtensionsList = ValidFileExtensionsConfigItem.ToUpper().Split(';').ToList();

                // Caps the pipeline buffer size at 2500, leaving smaller values as they are.
                ArcStateItems.MaxPipelineBufferSize = ArcStateItems.MaxPipelineBufferSize > 2500 ? 2500 : ArcStateItems.MaxPipelineBufferSize;

                // These paging handlers are added once per form instance. Subscribing them again
                // would make each click run its handler more than once.
                _messagesTsFirstBtn.Click += MessagesToolStripFirstBtnOnClick;
                _messagesTsNextBtn.Click += MessagesToolStripNextBtnOnClick;
                _messagesTsPreviousBtn.Click += MessagesToolStripPreviousBtnOnClick;
                _messagesTsLastBtn.Click += MessagesToolStripLastBtnOnClick;
                _messagesTsGoToPageTextBox.KeyUp += MessagesToolStripGoToPageTextBoxOnKeyUp;
                _messagesTsSearchForTextBox.KeyUp += MessagesToolStripSearchForTextBoxOnKeyUp;

                AddMessageViewerGridFilterSupport();
                ApplyArcToolTips();
                LoadDocumentation();
            }
            catch (Exception exception)
            {
                // Startup failures go only to the file log and not to the event viewer.
                ArcStateItems._msgs = ErrorMessageString(exception);
                Log.LogWrite(ArcStateItems._msgs);
            }
        }

        /// <summary>
        /// This throws if the name is null. With no catch here, the exception reaches the
        /// constructor's catch, which logs it and skips the rest of startup.
        /// </summary>
        private static void SetIndexCsvFileToValidFileName()
        {
            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));
            try
            {
                // Any name other than "INDEX.CSV", compared case-insensitively, is replaced.
                // "index.CSV" keeps its own spelling, while "data.csv" becomes "Index.csv".
                ArcStateItems._indexCsvFileName =
                    ArcStateItems._indexCsvFileName.ToUpper().Equals("INDEX.CSV") ? ArcStateItems._indexCsvFileName : "Index.csv"; 
                Log.LogWrite(string.Format("Index file name: {0}", ArcStateItems._indexCsvFileName));
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...", MethodBase.GetCurrentMethod().Name));
            }
        }

        /// <summary>
        /// Lets force culture sync local UICulture and Auto-Detected (Current) Culture.
        /// </summary>
        private static void SetCultureInfo()
        {
            // Only the UI culture is changed, and only when its name differs from the formatting
            // culture's name. For example, a UI culture of "en-US" with a current culture of
            // "de-DE" makes the UI culture "de-DE".
            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));
            try
            {
                Log.LogWrite(string.Format("Current Culture: '{0}' -- Current UICulture: '{1}'", Thread.CurrentThread.CurrentCulture, Thread.CurrentThread.CurrentUICulture));
                Log.LogWrite(string.Format("Current Resources.Culture: '{0}'", Resources.Culture));

                // Force language to more regional specift (Current) Culture.
                if (Thread.CurrentThread.CurrentUICulture.Name != Thread.CurrentThread.CurrentCulture.Name)
                {
                    Log.LogWrite(string.Format("Current UI Culture: '{0}' != Current Culture: '{1}' - change now.", Thread.CurrentThread.CurrentUICulture, Thread.CurrentThread.CurrentCulture));
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(Thread.CurrentThread.CurrentCulture.Name);
                }

                Log.LogWrite(string.Format("**NEW** Current Culture: '{0}' -- **NEW** Current UICulture: '{1}'", Thread.CurrentThread.CurrentCulture, Thread.CurrentThread.CurrentUICulture));
                // Resource lookups, and the file name LoadDocumentation builds, follow the
                // regional formatting culture instead of the UI language the user installed.
                Resources.Culture = CultureInfo.CurrentCulture;
                Log.LogWrite(string.Format("**NEW** Current Resources.Culture: '{0}'", Resources.Culture));
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...", MethodBase.GetCurrentMethod().Name));
            }
        }


        /// <summary>
        /// Five workers are created, and each one gets DoWork, RunWorkerCompleted and
        /// ProgressChanged handlers. Only the first three support cancellation, so calling
        /// CancelAsync on the temp-folder worker or the message-viewer worker would throw
        /// InvalidOperationException.
        /// </summary>
        private void InitializeBackgroundWorkers()
        {
            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));
            try
            {
                _bgWorkerSqlDataWebService = new BackgroundWorker();
                _bgWorkerAddFilesToImageRepository = new BackgroundWorker();
                _bgWorkerISOWriter = new BackgroundWorker();
                _bgWorkerClearTempFolderContent = new BackgroundWorker();
                _bgWorkerPopulatesMessageViewerTab = new BackgroundWorker();

                _bgWorkerSqlDataWebService.DoWork += BgWorkerSqlDataWebServiceDoWork;
                _bgWorkerSqlDataWebService.RunWorkerCompleted += BgWorkerSqlDataWebServiceRunWorkerCompleted;
                _bgWorkerAddFilesToImageRepository.DoWork += BgWorkerAddFilesToImageRepositoryDoWork;
                _bgWorkerAddFilesToImageRepository.RunWorkerCompleted += BgWorkerAddFilesToImageRepositoryRunWorkerCompleted;
                _bgWorkerISOWriter.DoWork += BgWorkerISOWriterDoWork;
                _bgWorkerISOWriter.RunWorkerCompleted += BgWorkerISOWriterRunWorkerCompleted;
                _bgWorkerClearTempFolderContent.DoWork += BgWorkerClearTempFolderContentOnDoWork;
                _bgWorkerClearTempFolderContent.RunWorkerCompleted += BgWorkerClearTempFolderContentOnRunWorkerCompleted;
                _bgWorkerPopulatesMessageViewerTab.DoWork += BgWorkerPopulatesMessageViewerTabOnDoWork;
                _bgWorkerPopulatesMessageViewerTab.RunWorkerCompleted += BgWorkerPopulatesMessageViewerTabOnRunWorkerCompleted;

                _bgWorkerSqlDataWebService.WorkerReportsProgress = true;
                _bgWorkerSqlDataWebService.ProgressChanged += BgWorkerSqlDataWebServiceProgressChanged;
                _bgWorkerAddFilesToImageRepository.WorkerReportsProgress = true;
                _bgWorkerAddFilesToImageRepository.ProgressChanged += BgWorkerAddFilesToImageRepositoryProgressChanged;
                _bgWorkerISOWriter.WorkerReportsProgress = true;
                _bgWorkerISOWriter.ProgressChanged += BgWorkerISOWriterProgressChanged;
                _bgWorkerClearTempFolderContent.WorkerReportsProgress = true;
                _bgWorkerClearTempFolderContent.ProgressChanged += BgWorkerClearTempFolderContentOnProgressChanged;
                _bgWorkerPopulatesMessageViewerTab.WorkerReportsProgress = true;
                _bgWorkerPopulatesMessageViewerTab.ProgressChanged += BgWorkerPopulatesMessageViewerTabOnProgressChanged;

                _bgWorkerSqlDataWebService.WorkerSupportsCancellation = true;
                _bgWorkerAddFilesToImageRepository.WorkerSupportsCancellation = true;
                _bgWorkerISOWriter.WorkerSupportsCancellation = true;
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...", MethodBase.GetCurrentMethod().Name));
            }
        }

        /// <summary>
        /// The target is three times the processor count, so 4 processors give 12. The minimums are
        /// only ever raised, never lowered.
        /// </summary>
        private static void SetThreadPoolMinimums()
        {
            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));
            try
            {
                var minWorkerThreads = NumberOfProcessorsAvailable * 3;                                                      // Start by going with ergonomic numer of processors
                int minWt, minIoc;

                ThreadPool.GetMinThreads(out minWt, out minIoc);
                Log.LogWrite(string.Format("Current: ThreadPool Minimum Worker Threads: {0} ThreadPool Minimum Completion Port Threads: {1}", minWt, minIoc));

                if (minWorkerThreads > minWt)
                {
                    var minCompletionPortThreads = minWorkerThreads;
                    // The worker minimum and the completion-port minimum are both set to the same
                    // target value.
                    ThreadPool.SetMinThreads(minWorkerThreads, minCompletionPortThreads);

                    // Retrieve the current value.
                    ThreadPool.GetMinThreads(out minWt, out minIoc);
                    Log.LogWrite(string.Format("Updated: ThreadPool Minimum Worker Threads: {0} ThreadPool Minimum IOC Threads: {1}", minWt, minIoc));
                }
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...", MethodBase.GetCurrentMethod().Name));
            }
        }

        private void SetIsoViewerCacheDirectory()
        {
            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));
            try
            {
                // Set a sub-cache directory located at the same place as the "Files" output directory only named "Cache".
                var outputDir = new DirectoryInfo(ArcStateItems._outputLocation);
                // Everything up to and including the last separator is kept. For example,
                // "C:\Arc\Files" becomes "C:\Arc\" and then "C:\Arc\Cache". A path without a
                // separator yields just "Cache".
                var parentDir = outputDir.ToString().Substring(0, outputDir.ToString().LastIndexOf(Path.DirectorySeparatorChar) + 1);
                // The result goes into a text box that the constructor has hidden.
                txtISOFileReaderOutputDir.Text = parentDir + @"Cache";
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...", MethodBase.GetCurrentMethod().Name));
            }
        }

        private void LoadDocumentation()
        {
            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));
            try
            {
                // The lookup tries the full culture name first, then the parent culture, then the
                // file with no culture suffix. For "de-DE" that means ArchiveToIsoImage.de-DE.rtf,
                // then ArchiveToIsoImage.de.rtf, then ArchiveToIsoImage.rtf.
                var documentationFileName =
                    string.Format(@"{0}\ArchiveToIsoImage.{1}.rtf",
                        new FileInfo(Application.ExecutablePath).DirectoryName,
                        Resources.Culture);

                Log.LogWrite(string.Format(@"Documentation folder (resourced 1): '{0}'", documentationFileName));

                if (! File.Exists(documentationFileName))
                {
                    documentationFileName =
                        string.Format(@"{0}\ArchiveToIsoImage.{1}.rtf",
                            new FileInfo(Application.ExecutablePath).DirectoryName,
                            Resources.Culture.Parent);
                    Log.LogWrite(string.Format(@"Documentation folder (resourced 2): '{0}'", documentationFileName));

                    if (!File.Exists(documentationFileName))
                    {
                        documentationFileName =
                            string.Format(@"{0}\ArchiveToIsoImage.rtf",
                            new FileInfo(Application.ExecutablePath).DirectoryName);
                        Log.LogWrite(string.Format(@"Documentation folder (default): '{0}'", documentationFileName));
                    }
                }

                // The default file name is used without checking that it exists. If it is missing,
                // LoadFile throws, the catch below logs the error, and the documentation box stays
                // empty.
                richTextBoxDocumentation.LoadFile(documentationFileName, RichTextBoxStreamType.RichText);
            }
            catch (Exception exception)
            {
                Log.LogWrite(ErrorMessageString(exception));
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...", MethodBase.GetCurrentMethod().Name));
            }
        }
    }
}
