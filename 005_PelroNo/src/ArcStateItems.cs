/*
 * Holds the archive client's process-wide state as static fields: settings parsed by the small
 * helpers at the bottom, counters and flags for a run, and lock objects and AutoResetEvents for
 * coordinating threads. The settings are read once, in declaration order, when the class is first
 * used; later edits to the config file are not seen unless the fields are assigned again. Missing
 * or unparsable settings fall back to empty strings, false, 0 or the default passed to IntSetting.
 * Only the stopwatches belong to an instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Threading;

namespace PelroNo
{
    /// <summary>
    /// The archive client's shared state: settings read once from the appSettings keys that
    /// UpdateConfigSettings writes back, the run's counters and flags, the locks and the events
    /// the workers wait on. The static members are shared by every thread; the stopwatches belong
    /// to the form's instance (SRIPArchiveClientForm.ARCStateItems).
    /// </summary>
    public class ArcStateItems
    {
        #region Settings (appSettings)

        /// <summary>
        /// IntSetting falls back to its second argument when the key is missing or not an integer,
        /// so an absent TZIndex gives 0.
        /// </summary>
        public static int _tzIndex = IntSetting("TZIndex", 0);
        /// <summary>
        /// 2500 is used when MaxPipelineBufferSize is absent or not a whole number.
        /// </summary>
        public static int MaxPipelineBufferSize = IntSetting("MaxPipelineBufferSize", 2500);
        /// <summary>
        /// Setting gives an empty string, never null, for an absent key.
        /// </summary>
        public static string _userName = Setting("UserName");
        /// <summary>
        /// Not read from appSettings; starts empty and changes only by assignment.
        /// </summary>
        public static string _password = string.Empty;
        public static string _startDate = Setting("StartDate");
        public static string _endDate = Setting("EndDate");
        /// <summary>
        /// Here and below some key names differ from the field names (ArchiveRecycleBin,
        /// DoNotCreateISO, DoNotDownloadVideoFiles, SaveDownloadedFiles,
        /// DoNotDownloadVideoCallFiles, MaxNumberFilesToDownloadAtOnce, ISOViewerOutputLocation,
        /// ARCURL), so search the config by key, not by field.
        /// </summary>
        public static bool _archiveRecycleBinContents = BoolSetting("ArchiveRecycleBin");
        public static bool _includeArchivedCalls = BoolSetting("IncludeArchivedCalls");
        public static string _outputLocation = Setting("OutputLocation");
        public static string _mediaVolumeName = Setting("MediaVolumeName");
        public static int _archiveNumberOfDaysLimit = IntSetting("ArchiveNumberOfDaysLimit", 0);
        public static string _isoDirectoryLayout = Setting("ISODirectoryLayout");
        public static string _outputISOFileName = Setting("OutputISOFileName");
        public static string _callRecordingURL = Setting("ARCURL");
        /// <summary>
        /// True only for text that bool.TryParse reads as true, such as "true" or "True"; "1" or
        /// "yes" gives false.
        /// </summary>
        public static bool _doNotCreateISOImage = BoolSetting("DoNotCreateISO");
        public static bool _doNotUpdateArchiveDbTables = BoolSetting("DoNotUpdateArchiveDbTables");
        public static bool _doNotDownloadScreenRecordingFiles = BoolSetting("DoNotDownloadVideoFiles");
        public static bool _doNotDeleteDownloadedFiles = BoolSetting("SaveDownloadedFiles");
        public static bool _doNotDownloadVideoCallZipFiles = BoolSetting("DoNotDownloadVideoCallFiles");
        /// <summary>
        /// Defaults to 7 concurrent downloads when the key is absent or unparsable.
        /// </summary>
        public static int _maxNumberOfFilesToDownloadConcurrently = IntSetting("MaxNumberFilesToDownloadAtOnce", 7);
        /// <summary>
        /// Defaults to 1.
        /// </summary>
        public static int _numberOfCPUs = IntSetting("NumberOfCPUs", 1);
        public static string _isoReaderOutputLocation = Setting("ISOViewerOutputLocation");
        // The form caps this at 7 and checks the index file name, the format type and the
        // override as configured values.
        public static int _maxAttemptsToContactServer = IntSetting("MaxAttemptsToContactServer", 7);
        /// <summary>
        /// SRIPISOWriterUtilities' constructor turns any value other than a casing of Index.csv,
        /// including this empty default, into "Index.csv".
        /// </summary>
        public static string _indexCsvFileName = Setting("IndexCsvFileName");
        public static int _isoFileFormatType = IntSetting("ISOFileFormatType", 0);
        /// <summary>
        /// LongSetting gives 0 when the key is absent or not a whole number.
        /// </summary>
        public static long _overrideFormatMaxSize = LongSetting("OverrideFormatMaxSize");
        public static bool _maintainWindowPosition = BoolSetting("MaintainWindowPosition");

        #endregion

        #region Run state

        public static string _msgs = string.Empty;
        public static string _bgWorkerErrorMsgs = string.Empty;
        public static string _filesInUseByAnotherProcessMsg = string.Empty;
        public static string _totalBytesDownloadedTotalElapsedDownloadTimeMsg = string.Empty;
        public static string _contentsForVolumeName = string.Empty;
        public static string _currentTimeZoneSelected = string.Empty;
        public static string _isoReaderInputFile = string.Empty;
        public static string _strSelectAll = "Select All";
        public static string _strSelectNone = "Select None";
        /// <summary>
        /// Starts null; nothing in this class creates the dictionary.
        /// </summary>
        public static ConcurrentDictionary<string, string> TzDictionary;
        /// <summary>
        /// Ordinary List and Dictionary instances that take no lock themselves; the lock objects
        /// below are separate objects.
        /// </summary>
        public static List<string> _transportErrors = new List<string>();
        public static Dictionary<int, List<FileImageInfo.ArchiveDatabaseFields>> _dictionaryOfArchiveDatabaseTablesContent =
            new Dictionary<int, List<FileImageInfo.ArchiveDatabaseFields>>();
        /// <summary>
        /// Fixed when the class is first used; separate from the field of the same name in
        /// SRIPISOWriterUtilities.
        /// </summary>
        public static DateTime _holdDateTimeForName = DateTime.Now;
        /// <summary>
        /// Null until assigned.
        /// </summary>
        public static Version _protocolVersion;

        // -1 means the affinity-based processor count has not been measured yet.
        public static int _numberOfProcessorsAvailable = -1;
        /// <summary>
        /// Numeric run state starts at 0 and flags start at false; nothing in this class resets
        /// them between runs.
        /// </summary>
        public static int _numberOfCPUConnections;
        public static int _saveNumberOfCPUs;
        public static int _saveMaxNumberOfFilesToDownloadConcurrently;
        public static long _formatFileSize;
        public static long _downloadFileSizeRunningTotal;
        public static int _isoImageRepositoryIndex;
        public static int _isoIterateImageRepository;

        public static bool _showStartUpMsg;
        public static bool _selectAllRows;
        public static bool _udfFileSystemRequired;
        public static bool _screenRecordingDownloadZip;
        public static bool _doNotDownloadMessageFiles;
        public static bool _doNotIncludeFilesWithoutMD5;
        public static bool _safeToDeleteTempDirectory;

        public static bool _cancellationPendingWebService;
        public static bool _cancellationPendingAddingFilesToImageRepository;
        public static bool _cancellationISOWriter;
        public static bool _cancellationWebServiceError;
        public static bool _cancelledCOMRunTimeError;
        public static bool _filesNotFoundError;
        public static bool _arcDownLoadTimeOutError;
        public static bool _arcInvalidCredentialsError;
        public static bool _arcInvalidVersionError;

        /// <summary>
        /// Plain int fields; updates from several threads need Interlocked or one of the locks
        /// below to stay exact.
        /// </summary>
        public static int _countConcurrentFileDownloadRequests;
        public static int _countPhysicalFilesExpectedToDownLoad;
        public static int _countInitialNumberOfCallsExpectedToDownLoad;
        public static int _countOfFilesRemainingToDownload;
        public static int _countMessagesExpectedToDownLoad;
        public static int _countVideoCallZipFilesExpectedToDownLoad;
        public static int _countVideosExpectedToDownLoad;
        public static int _countAudioWithNoRecordingFileLocation;
        public static int _countScreenRecordingWithNoRecordingFileLocation;
        public static int _countMessageAttachmentsWithNoRecordingFileLocation;
        public static int _invalidHashCount;
        public static int _totalNumberOfAudioFilesToDownload;
        public static int _totalNumberOfScreenRecordingVideoFilesToDownload;
        public static int _totalNumberOfVideoCallZipFilesToDownload;
        public static int _totalNumberOfMessagesXmlFilesToDownload;
        public static int _totalNumberOfMessagesAttachmentsToDownload;

        #endregion

        #region Locks and events

        /// <summary>
        /// Readonly, so each lock object keeps one identity for the whole process; replacing one
        /// would let two threads each hold what they take to be the same lock.
        /// </summary>
        public static readonly object _createIndexNameLock = new object();
        public static readonly object _dgIsoContentViewerLock = new object();
        public static readonly object _downloadPadLock = new object();
        public static readonly object _genericObjectLock = new object();
        public static readonly object _modifyArchiveWebClientDictionaryLock = new object();
        public static readonly object _modifyIndexDataListLock = new object();
        public static readonly object _trackDownloadFileSizeAccumLock = new object();
        public static readonly object _verifyingContentWillFitOnImageLock = new object();
        public static readonly object _writeIndexContentLock = new object();

        /// <summary>
        /// Each event starts unsignalled. Set releases one waiting thread and then resets itself. A
        /// Set with no waiter stays signalled until the next WaitOne takes it, and two Sets before
        /// any wait count as one.
        /// </summary>
        public static readonly AutoResetEvent AutoEventAllSQLDataRetrieved = new AutoResetEvent(false);
        public static readonly AutoResetEvent AutoEventAllAudioFilesDownloaded = new AutoResetEvent(false);
        public static readonly AutoResetEvent AutoEventAllScreenRecordingFilesDownloaded = new AutoResetEvent(false);
        public static readonly AutoResetEvent AutoEventAllVideoCallZipFilesDownloaded = new AutoResetEvent(false);
        public static readonly AutoResetEvent AutoEventAllMessageAttachmentFilesDownloaded = new AutoResetEvent(false);
        public static readonly AutoResetEvent AutoEventMultiFileDownload = new AutoResetEvent(false);
        public static readonly AutoResetEvent AutoEventMaxMultiFileDownloadExceeded = new AutoResetEvent(false);
        public static readonly AutoResetEvent AutoEventRetrieveSqlResultSetInChunks = new AutoResetEvent(false);
        public static readonly AutoResetEvent AutoEventZeroByteFileDownload = new AutoResetEvent(false);
        public static readonly AutoResetEvent AutoEventFixZeroByteFileDownloadNoISO = new AutoResetEvent(false);
        public static readonly AutoResetEvent AutoEventCreateIsoImageRepository = new AutoResetEvent(false);
        public static readonly AutoResetEvent AutoEventIsoWriterCriticalLoop = new AutoResetEvent(false);
        public static readonly AutoResetEvent AutoEventIsoWriterWorking = new AutoResetEvent(false);
        public static readonly AutoResetEvent AutoEventCdBuilderIsoCreationInProgress = new AutoResetEvent(false);
        public static readonly AutoResetEvent AutoEventRemoveImageRepositoryObject = new AutoResetEvent(false);
        public static readonly AutoResetEvent AutoEventRemoveTempDir = new AutoResetEvent(false);
        public static readonly AutoResetEvent AutoEventRemoveTempDirCompleted = new AutoResetEvent(false);
        public static readonly AutoResetEvent AutoEventPopulateMessageViewerTab = new AutoResetEvent(false);
        public static readonly AutoResetEvent AutoEventLoadAudioVideoFileInGrid = new AutoResetEvent(false);

        #endregion

        #region Timers (per form)

        /// <summary>
        /// Each instance gets its own stopwatches, created stopped, and unlike the static members
        /// they are not shared between instances.
        /// </summary>
        public Stopwatch TimeRemainingEstimates { get; } = new Stopwatch();
        public Stopwatch ElapsedFileDownloadTime { get; } = new Stopwatch();
        public Stopwatch ElapsedFileDownloadIsoCreationTime { get; } = new Stopwatch();
        public Stopwatch ElapsedIsoCreationTime { get; } = new Stopwatch();
        public Stopwatch ElapsedCdBuilderCreationTime { get; } = new Stopwatch();
        public Stopwatch ElapsedRestoreUiTime { get; } = new Stopwatch();

        #endregion

        private static string Setting(string key)
        {
            // The indexer returns null for an absent key, which becomes an empty string.
            return ConfigurationManager.AppSettings[key] ?? string.Empty;
        }

        private static int IntSetting(string key, int notSet)
        {
            int value;
            // int.TryParse with default styles, so " 12 " gives 12 while "12.5" or "" gives
            // notSet.
            return int.TryParse(ConfigurationManager.AppSettings[key], out value) ? value : notSet;
        }

        private static long LongSetting(string key)
        {
            long value;
            // Same rule as IntSetting, with a fixed fallback of 0.
            return long.TryParse(ConfigurationManager.AppSettings[key], out value) ? value : 0;
        }

        private static bool BoolSetting(string key)
        {
            bool value;
            // Missing, unparsable and "false" values all give false.
            return bool.TryParse(ConfigurationManager.AppSettings[key], out value) && value;
        }
    }
}
