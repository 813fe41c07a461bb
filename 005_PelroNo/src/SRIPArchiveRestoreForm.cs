/*
 * Restores selected archived call records to a remote archive SOAP service. After a credential
 * check, each call ticked in a supplied grid is copied into a local output folder, either from an
 * ISO 9660 or UDF disc image or from the directory of an index CSV. Its metadata is then sent with
 * RestoreRecordedCall and the local audio copy is streamed up in chunks. The Restore button starts
 * a BackgroundWorker whose DoWork runs UploadCallRecords, and the worker passes status lines to
 * the UI through the static _statusBoxMsgs queue, guarded by _statusBoxPadLock, plus one shared
 * ObjWebServiceInfo sent with each ReportProgress. ProgressChanged drains that queue and moves the
 * progress bar, while RunWorkerCompleted deletes the local copies, picks the final status text and
 * writes the restored and not-restored totals. While a run is active the Close button acts as
 * Cancel and requests cancellation, which the worker checks before each grid row and each upload
 * row.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Web.Services.Protocols;
using System.Threading;
using System.Windows.Forms;
using CTI.emPulse.Business;
using DiscUtils.Iso9660;
using DiscUtils.Udf;
using PelroNo.ArchiveWebRefClassic;

namespace PelroNo
{
    /// <summary>
    /// Built through the parameterized constructor, which supplies the grid of index rows, the
    /// image or CSV path, the output folder and the service address; the parameterless constructor
    /// only builds the controls.
    /// </summary>
    public class SRIPArchiveRestoreForm : Form
    {
        /// <summary>
        /// Static, like _arcURLDomainName, _serviceFolderAndName and _statusBoxMsgs, so these
        /// values are shared by every instance of the form; UploadCallRecords rebuilds it from the
        /// domain and _serviceFolderAndName at the start of each run.
        /// </summary>
        private static string _arcURLServiceName = string.Empty;
        /// <summary>
        /// Set by the constructor and then on every edit of the server URL box; UploadCallRecords
        /// appends a '/' when it lacks one, so after a run it keeps that trailing slash.
        /// </summary>
        private static string _arcURLDomainName = string.Empty;
        private string _userName = string.Empty;
        private string _password = string.Empty;
        /// <summary>
        /// Selected rows read from the grid by GetGridContents, in grid order; null until the first
        /// run, then reused and cleared on later runs. RunWorkerCompleted uses its count to decide
        /// whether local copies must be deleted.
        /// </summary>
        private List<IndexLayoutRecordedCallsCSV> _listIndexContents;
        /// <summary>
        /// Number of passes UploadCallRecords makes over the remaining rows before giving up; with
        /// 3, two failed passes are retried and the third failure is thrown.
        /// </summary>
        private int _maxAttemptsToContactServer = 3;
        /// <summary>
        /// Status lines produced on the worker thread and waiting for ProgressChanged to show them
        /// on the UI thread; every Enqueue and the drain happen under _statusBoxPadLock.
        /// </summary>
        private static Queue<string> _statusBoxMsgs = new Queue<string>();
        private string _appName = Application.ProductName;
        /// <summary>
        /// Last error or status text, written by the worker and by IsValidUser; RunWorkerCompleted
        /// shows it in the status label when the run was cancelled or the user was rejected.
        /// </summary>
        private string _msgs = string.Empty;
        /// <summary>
        /// Name of the file being restored, used to format the start, success and failure lines of
        /// the status box.
        /// </summary>
        private string _restoreThisFile = string.Empty;
        private static string _serviceFolderAndName = String.Empty;
        /// <summary>
        /// Path of the disc image, or of an index CSV whose directory holds the recordings;
        /// LoadISOContentToLocal chooses the reader by whether this path contains the index CSV
        /// file name.
        /// </summary>
        private string _isoReaderInputFile = string.Empty;
        /// <summary>
        /// Folder the recordings are copied into. LoadISOContentToLocal gives it a trailing
        /// backslash, and the path joins in UploadCallRecords and RemoveISOContentFromLocal rely on
        /// that.
        /// </summary>
        private string _isoReaderOutputLocation = string.Empty;
        /// <summary>
        /// Count of selected calls given by the caller; used as the progress total while copying
        /// and as the base of the not-restored figure at the end.
        /// </summary>
        private int _nrOfSelectedCalls;
        /// <summary>
        /// Calls whose RestoreRecordedCall returned without an exception and whose audio upload, if
        /// any, did not fail; reset by each Restore click.
        /// </summary>
        private int _nrOfSelecetdCallsRestored;
        private string _timeZoneApplied = string.Empty;
        /// <summary>
        /// Times the whole run, from the Restore click to RunWorkerCompleted.
        /// </summary>
        private readonly Stopwatch _restoreStopwatch = new Stopwatch();
        /// <summary>
        /// Guards _statusBoxMsgs and the fields of the shared ObjWebServiceInfo between the worker
        /// thread and ProgressChanged.
        /// </summary>
        private readonly Object _statusBoxPadLock = new Object();
        private DataGridView _dataGridContents;
        /// <summary>
        /// Set only by the Cancel button; gives the cancelled-by-user text priority over every
        /// other final status in RunWorkerCompleted.
        /// </summary>
        private bool _cancelRestore;
        /// <summary>
        /// Set by IsValidUser when the service rejects the credentials; the run then ends without
        /// an exception and RunWorkerCompleted shows _msgs.
        /// </summary>
        private bool _cancelInvalidUser;
        private static long _maxReceivedMsgSize;
        private System.ComponentModel.IContainer components;
        private Label lblUserName;
        private TextBox txtBoxUserName;
        private Label lblPassword;
        private TextBox txtBoxPassword;
        private StatusStrip _statusArchiveRestore;
        private Button btnArchiveRestore;
        private Button btnArchiveClose;
        private System.ComponentModel.BackgroundWorker _backGroundWorkerArchiveRestore;
        private ToolStripProgressBar _toolStripArchiveRestoreProgressBar;
        private ToolStripStatusLabel _toolStripArchiveRestoreStatusLabel;
        private SplitContainer _restoreSplitContainer;
        private GroupBox grpBoxStatus;
        private TextBox txtBoxStatus;
        private TextBox txtBoxServerUrl;
        private Label lblServerURL;
        /// <summary>
        /// Progress state sent as UserState with ReportProgress. One instance is made per run and
        /// changed in place by the worker, so the UI thread reads whatever values it holds when the
        /// event is handled, not a snapshot from the moment of the report.
        /// </summary>
        public class ObjWebServiceInfo
        {
            /// <summary>
            /// Stage the last report came from; ProgressChanged drains the queue for any non-null
            /// state, whatever its step.
            /// </summary>
            public enum RestoreStep { COPYTOLOCAL, RESTORETOSERVER, REMOVEFROMTEMP, CANCELLED, UPDATESTATUSBOX }

            public string _fileName;
            public int _recCount;
            public long _fileSize;
            /// <summary>
            /// Recordings still to handle after the current one, shown in the status label.
            /// </summary>
            public int _filesRemaining;
            public bool _startup;
            public bool _completed;
            public RestoreStep _restoreStep;
            public string _description = String.Empty;
        }

        /// <summary>
        /// Only builds the controls; the service, image and grid fields keep their defaults, so the
        /// grid stays null.
        /// </summary>
        public SRIPArchiveRestoreForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to this() so the controls exist before the fields are set.
        /// </summary>
        public SRIPArchiveRestoreForm(string arcURLServiceName, int maxAttemptsToContactServer, string isoReaderInputFile, string isoReaderOutputLocation, DataGridView dgISOContentView, int nrOfSelectedCalls, string timeZoneApplied, string arcURLDomainName, long maxReceivedMsgSize)
            : this()
        {
            _arcURLServiceName = arcURLServiceName;
            _maxAttemptsToContactServer = maxAttemptsToContactServer;
            _isoReaderInputFile = isoReaderInputFile;
            _isoReaderOutputLocation = isoReaderOutputLocation;
            _dataGridContents = dgISOContentView;
            _listIndexContents = null;
            _nrOfSelectedCalls = nrOfSelectedCalls;
            _timeZoneApplied = timeZoneApplied;
            _arcURLDomainName = arcURLDomainName;
            _maxReceivedMsgSize = maxReceivedMsgSize;
            // Keeps the service path below the domain so UploadCallRecords can put it behind
            // whatever server URL the user types: domain 'abcd' and service 'abcd/svc' give
            // '/svc'. The service name must be at least as long as the domain name, or Substring
            // throws ArgumentOutOfRangeException.
            _serviceFolderAndName = arcURLServiceName.Substring(arcURLDomainName.Length);
        }

        private void SRIPArchiveRestoreForm_Load(object sender, EventArgs e)
        {
            // Switches the labels and buttons to resource text in the current culture.
            LocalizeUIItems();
            btnArchiveRestore.Enabled = false;
            _toolStripArchiveRestoreStatusLabel.Text = string.Empty;
            _toolStripArchiveRestoreProgressBar.Visible = false;
            txtBoxPassword.PasswordChar = '*';

            // Setting the text raises TxtBoxServerUrlTextChanged, which writes the same value back
            // to _arcURLDomainName and re-evaluates the Restore button; with empty credentials the
            // button stays disabled.
            txtBoxServerUrl.Text = _arcURLDomainName;
        }

        private void LocalizeUIItems()
        {
            // Resources.Culture is static, so every later lookup through Properties.Resources uses
            // this culture.
            Properties.Resources.Culture = System.Globalization.CultureInfo.CurrentCulture;
            lblUserName.Text = Properties.Resources.RES_LBL_UserName;
            lblPassword.Text = Properties.Resources.RES_LBL_Password;
            btnArchiveClose.Text = Properties.Resources.RES_BTN_Close;
            btnArchiveRestore.Text = Properties.Resources.RES_BTN_Restorer;
        }

        /// <summary>
        /// Each of the three text handlers enables Restore only while user name, password and
        /// server URL are all non-empty, and copies its own box into the field the worker reads.
        /// </summary>
        private void TxtBoxServerUrlTextChanged(object sender, EventArgs e)
        {
            btnArchiveRestore.Enabled = (!txtBoxUserName.Text.Length.Equals(0) && !txtBoxPassword.Text.Length.Equals(0) && !txtBoxServerUrl.Text.Length.Equals(0));

            // Changes the static domain that UploadCallRecords combines with
            // _serviceFolderAndName.
            _arcURLDomainName = txtBoxServerUrl.Text;
        }

        private void TxtBoxUserNameTextChanged(object sender, EventArgs e)
        {
            btnArchiveRestore.Enabled = (!txtBoxUserName.Text.Length.Equals(0) && !txtBoxPassword.Text.Length.Equals(0) && !txtBoxServerUrl.Text.Length.Equals(0));

            _userName = txtBoxUserName.Text;
        }
        private void TxtBoxPasswordTextChanged(object sender, EventArgs e)
        {
            btnArchiveRestore.Enabled = (!txtBoxUserName.Text.Length.Equals(0) && !txtBoxPassword.Text.Length.Equals(0) && !txtBoxServerUrl.Text.Length.Equals(0));

            _password = txtBoxPassword.Text;
        }

        /// <summary>
        /// The button text picks the branch: BtnArchiveRestoreClick switches it to the Cancel
        /// resource and RunWorkerCompleted switches it back.
        /// </summary>
        private void BtnArchiveCloseClick(object sender, EventArgs e)
        {
            if (btnArchiveClose.Text.Equals(Properties.Resources.RES_BTN_Cancel))
            {
                // Cancellation is cooperative: the worker only stops at its next check of
                // CancellationPending, before a grid row or an upload row, so a file in flight is
                // finished first.
                _cancelRestore = true;
                _backGroundWorkerArchiveRestore.CancelAsync();
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// Order matters here: the status box, the queue and the counters are reset on the UI
        /// thread before RunWorkerAsync, because the worker starts queueing messages at once.
        /// </summary>
        private void BtnArchiveRestoreClick(object sender, EventArgs e)
        {
            _restoreStopwatch.Reset();
            _restoreStopwatch.Start();
            // The first line replaces text left by an earlier run; the following lines append.
            PopulateStatusTextBox(string.Format(Properties.Resources.RES_StartDateTime, DateTime.Now.ToString(CultureInfo.InvariantCulture)), false);
            PopulateStatusTextBox(string.Format(Properties.Resources.RES_RestoreDestinationServer, _arcURLDomainName.ToUpper()), true);
            PopulateStatusTextBox(string.Format(Properties.Resources.RES_RestoreNumberOfFilesToRestore, _nrOfSelectedCalls), true);
            PopulateStatusTextBox(Properties.Resources.RES_RestoreStatusSectionDivider, true);
            // Drops lines left over from an earlier run so they are not shown in this one.
            _statusBoxMsgs.Clear();
            _nrOfSelecetdCallsRestored = 0;
            // Disabling Restore keeps a second click from calling RunWorkerAsync while the worker
            // is busy, which BackgroundWorker rejects with an InvalidOperationException.
            _cancelInvalidUser = _cancelRestore = btnArchiveRestore.Enabled = false;
            btnArchiveClose.Text = Properties.Resources.RES_BTN_Cancel;
            _toolStripArchiveRestoreProgressBar.Visible = true;
            _toolStripArchiveRestoreStatusLabel.Text = Properties.Resources.RES_RestoreStartingStatusBar;
            _backGroundWorkerArchiveRestore.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on a thread-pool thread. Any exception from UploadCallRecords is turned into a
        /// cancelled result rather than an error: CancelAsync makes CancellationPending true, the
        /// finally block copies that into e.Cancel, and RunWorkerCompleted sees Cancelled with
        /// _msgs already holding the failure text.
        /// </summary>
        private void _backGroundWorkerArchiveRestore_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                UploadCallRecords();
                e.Result = "Success";
            }
            catch (SRIPArchiveRestoreException)
            {
                // e.Cancel is still false at this point, so cancellation is always requested after
                // a failure.
                if (!e.Cancel)
                {
                    _backGroundWorkerArchiveRestore.CancelAsync();
                }
                if (_backGroundWorkerArchiveRestore.CancellationPending)
                {
                    e.Cancel = true;
                }
                e.Result = "Web Service Failure";
            }
            catch (Exception)
            {
                if (!e.Cancel)
                {
                    _backGroundWorkerArchiveRestore.CancelAsync();
                }
                if (_backGroundWorkerArchiveRestore.CancellationPending)
                {
                    e.Cancel = true;
                }
                e.Result = "Web Service Failure";
            }
            finally
            {
                // Also covers a normal return after the worker saw a user cancel, so e.Cancel
                // follows CancellationPending on every path.
                e.Cancel = _backGroundWorkerArchiveRestore.CancellationPending;
            }
        }

        /// <summary>
        /// Raised on the thread that called RunWorkerAsync, the UI thread, so controls can be
        /// touched here. The reported number is a count of files, not a percentage.
        /// </summary>
        private void _backGroundWorkerArchiveRestore_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            var objWSI = e.UserState as ObjWebServiceInfo;

            #region monitor_status_box

            // Draining under the lock waits out a worker that is between queueing a line and
            // reporting it.
            lock (_statusBoxPadLock)
            {
                if (objWSI != null)
                {
                    // Each UPDATESTATUSBOX report is paired with one message queued just before
                    // it, but the step read here may be a later one, so every message queued so far
                    // is shown, in FIFO order. The final report after the loop queues nothing.
                    while (_statusBoxMsgs.Count > 0)
                    {
                        PopulateStatusTextBox(_statusBoxMsgs.Dequeue(), true);
                    }
                }
            }

            #endregion

            // The closing reports from GetGridContents and UploadCallRecords also arrive here with
            // a non-null state.
            if (objWSI != null)
            {
                // The bar's range is the file total because the reported value is a file count.
                _toolStripArchiveRestoreProgressBar.Maximum = objWSI._recCount;

                // For example, report 3 with _recCount 4 gives 3 / 4.0 * 100 = 75; the double
                // division keeps the fraction until the cast to int.
                var percentComplete = (int)((e.ProgressPercentage / double.Parse(objWSI._recCount.ToString(CultureInfo.InvariantCulture))) * 100);

                _toolStripArchiveRestoreStatusLabel.Text = string.Format(Properties.Resources.RES_CountRemainingPctCompleted, objWSI._description, objWSI._recCount, objWSI._filesRemaining, percentComplete.ToString(CultureInfo.InvariantCulture));
            }
            // ProgressBar.Value throws ArgumentOutOfRangeException outside Minimum to Maximum, so
            // a count above the total is clamped to it.
            _toolStripArchiveRestoreProgressBar.Value = e.ProgressPercentage > _toolStripArchiveRestoreProgressBar.Maximum ? _toolStripArchiveRestoreProgressBar.Maximum : e.ProgressPercentage;
        }

        /// <summary>
        /// Runs on the UI thread after DoWork ends, whether it returned, failed or was cancelled.
        /// The status label is set in rising priority: done or nothing selected, then the failure
        /// text on cancel, then the invalid-user text, then the user-cancel text, so the last true
        /// condition wins.
        /// </summary>
        private void _backGroundWorkerArchiveRestore_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (_listIndexContents != null && _listIndexContents.Count > 0)
            {
                // Deletes the local copies of every selected recording, after a failure or cancel
                // too; the flag only chooses the label shown while deleting.
                RemoveISOContentFromLocal(_listIndexContents, !e.Cancelled);
                // RemoveISOContentFromLocal leaves Maximum at the list count, so this fills the
                // bar.
                _toolStripArchiveRestoreProgressBar.Value = _listIndexContents.Count;
                _toolStripArchiveRestoreStatusLabel.Text = Properties.Resources.RES_Done;
            }
            else
            {
                _toolStripArchiveRestoreStatusLabel.Text = Properties.Resources.RES_NoItemsWereSelected;
            }
            if (e.Cancelled)
            {
                _toolStripArchiveRestoreStatusLabel.Text = _msgs;
            }
            if (_cancelInvalidUser)
            {
                _toolStripArchiveRestoreStatusLabel.Text = _msgs;
            }
            if (_cancelRestore)
            {
                _toolStripArchiveRestoreStatusLabel.Text = Properties.Resources.RES_CancelledByUser;
            }
            btnArchiveRestore.Enabled = true;
            _toolStripArchiveRestoreProgressBar.Visible = false;
            btnArchiveClose.Text = Properties.Resources.RES_BTN_Close;
            PopulateStatusTextBox(Properties.Resources.RES_RestoreStatusSectionDivider, true);
            PopulateStatusTextBox(string.Format(Properties.Resources.RES_RestoreNumberOfFilesActuallyRestored, _nrOfSelecetdCallsRestored), true);
            // Computed as the caller's selected count minus restored calls, so rows skipped by a
            // cancel or a failed pass count here as well as service faults; 10 selected and 7
            // restored prints 3.
            PopulateStatusTextBox(string.Format(Properties.Resources.RES_RestoreNumberOfFilesNotRestored, _nrOfSelectedCalls - _nrOfSelecetdCallsRestored), true);
            TotalElapsedTime(_restoreStopwatch);
        }

        #region archive-restore

        /// <summary>
        /// Runs on the worker thread. Builds the service address, checks the credentials, copies
        /// the selected recordings locally through GetGridContents, then restores each row in order
        /// with retries. A rejected user, an empty selection or a cancel ends it with a normal
        /// return; a failed credential check or a last failed pass throws
        /// SRIPArchiveRestoreException, and errors in GetGridContents pass out as they are.
        /// </summary>
        private void UploadCallRecords()
        {
            var sw = new Stopwatch();
            sw.Start();
            Log.LogWrite("Enter UploadCallRecords()...");

            try
            {
                // Adds a trailing '/' when the domain lacks one: 'host' becomes 'host/', while
                // 'host/' stays. An empty domain is left as is, since LastIndexOf gives -1, which
                // equals Length - 1.
                _arcURLDomainName = _arcURLDomainName.LastIndexOf('/').Equals(_arcURLDomainName.Length - 1) ? _arcURLDomainName : _arcURLDomainName + '/';

                // TrimStart drops the stored path's leading '/' so the join has one slash: 'host/'
                // plus '/svc' gives 'host/svc'.
                _arcURLServiceName = _arcURLDomainName + _serviceFolderAndName.TrimStart('/');
                Log.LogWrite("URL: " + _arcURLServiceName);

                // Setting Url points every call of this run at the address built above.
                var objArchiveWs = new ArchiveWS { Url = _arcURLServiceName };
                // A rejected user gives false and the run ends without reading the grid; a failing
                // check throws from IsValidUser.
                if (IsValidUser(objArchiveWs))
                {
                    Log.LogWrite("User validated...");
                    if (_listIndexContents == null)
                    {
                        _listIndexContents = new List<IndexLayoutRecordedCallsCSV>();
                    }
                    // This one instance is reused for every report of the run, from copying
                    // through restoring.
                    var objWSI = new ObjWebServiceInfo
                    {
                        _fileName = string.Empty,
                        _completed = false,
                        _fileSize = 0,
                        _filesRemaining = _listIndexContents.Count,
                        _recCount = _listIndexContents.Count,
                        _startup = true
                    };
                    // Copies each selected recording into the output folder and fills
                    // _listIndexContents; a cancel during it leaves the list partly filled, and
                    // the loop below then stops before its first row.
                    GetGridContents(objWSI);
                    Log.LogWrite("Item count: " + _listIndexContents.Count);

                    // With no selected rows nothing is sent, and RunWorkerCompleted reports that
                    // no items were selected.
                    if (_listIndexContents.Count > 0)
                    {
                        var contactAttempts = 0;
                        var success = false;
                        var nrOfFilesToUpload = _listIndexContents.Count;
                        var nrOfFilesUploaded = 0;
                        // Counts rows finished, restored or faulted; it survives failed passes and
                        // is where the next pass resumes.
                        var nrOfRowsDone = 0;

                        // Each attempt goes on from the row the last one stopped at. A service
                        // fault (SoapException) on one file is handled per file and the loop goes
                        // on. Any other exception abandons the pass and starts a new one; this
                        // includes a missing local copy in RestoreCallRecording. After
                        // _maxAttemptsToContactServer failed passes, the last failure is rethrown
                        // as SRIPArchiveRestoreException.
                        while (!success && contactAttempts < _maxAttemptsToContactServer)
                        {
                            try
                            {
                                Interlocked.Increment(ref contactAttempts);
                                // Restarts the per-pass count from the rows already done, so a
                                // resumed row is reported with the same number as in the failed
                                // pass: a failure on the third row leaves nrOfRowsDone at 2, and
                                // the next pass starts at the third row and reports 3 for it
                                // again.
                                nrOfFilesUploaded = nrOfRowsDone;
                                foreach (var row in _listIndexContents.Skip(nrOfRowsDone))
                                {
                                    // Cancel is checked only before each row; returning leaves
                                    // success false, and DoWork turns that into a cancelled run.
                                    if (_backGroundWorkerArchiveRestore.CancellationPending)
                                    {
                                        return;
                                    }

                                    _restoreThisFile = row.RecordedFileName;
                                   
                                    lock (_statusBoxPadLock)
                                    {
                                        Interlocked.Increment(ref nrOfFilesUploaded);
                                    }

                                    lock (_statusBoxPadLock)
                                    {
                                        objWSI._fileName = row.RecordedFileName;
                                        objWSI._recCount = nrOfFilesToUpload;
                                        objWSI._description = Properties.Resources.RES_RestoringFiles;
                                        objWSI._filesRemaining = (nrOfFilesToUpload - nrOfFilesUploaded);
                                        objWSI._fileSize = 0;
                                        // True only for the first row of the run, as
                                        // nrOfFilesUploaded is 1 only when no rows were done
                                        // before.
                                        objWSI._startup = (nrOfFilesUploaded.Equals(1));
                                        objWSI._completed = (objWSI._filesRemaining.Equals(0));
                                    }

                                    lock (_statusBoxPadLock)
                                    {
                                        // Queueing the line and reporting under one lock keeps
                                        // ProgressChanged from draining between the two.
                                        _statusBoxMsgs.Enqueue(string.Format(Properties.Resources.RES_RestoreStart, _restoreThisFile));
                                        objWSI._restoreStep = ObjWebServiceInfo.RestoreStep.UPDATESTATUSBOX;
                                        _backGroundWorkerArchiveRestore.ReportProgress(nrOfFilesUploaded, objWSI);
                                    }

                                    try
                                    {
                                        // When the service call throws, no audio is sent for
                                        // that row.
                                        long restoredCallID = -1;
                                        // Returns the id the service assigns. A value of -1 or
                                        // lower skips the audio upload, yet the call is still
                                        // counted as restored below.
                                        restoredCallID = RestoreCallRecord(objArchiveWs, row, restoredCallID);
                                        if (restoredCallID > -1)
                                        {
                                            // The local copy is looked up under the full
                                            // RecordedFileName inside the output folder, whose
                                            // trailing backslash comes from LoadISOContentToLocal.
                                            var filename = _isoReaderOutputLocation + row.RecordedFileName;
                                            RestoreCallRecording(objArchiveWs, restoredCallID, filename);
                                        }

                                        #region feedback_stuff

                                        lock (_statusBoxPadLock)
                                        {
                                            // Reached only when neither the record nor the audio
                                            // upload threw.
                                            Interlocked.Increment(ref _nrOfSelecetdCallsRestored);
                                        }

                                        lock (_statusBoxPadLock)
                                        {
                                            _statusBoxMsgs.Enqueue(
                                                string.Format(
                                                    Properties.Resources.RES_RestoreSuccessful,
                                                    _restoreThisFile));
                                            objWSI._restoreStep = ObjWebServiceInfo.RestoreStep.UPDATESTATUSBOX;
                                            _backGroundWorkerArchiveRestore.ReportProgress(
                                                nrOfFilesUploaded,
                                                objWSI);
                                        }

                                        lock (_statusBoxPadLock)
                                        {
                                            // A second report with the RESTORETOSERVER step
                                            // follows the status-box one and refreshes the bar and
                                            // label with the same count.
                                            objWSI._restoreStep = ObjWebServiceInfo.RestoreStep.RESTORETOSERVER;
                                            _backGroundWorkerArchiveRestore.ReportProgress(
                                                nrOfFilesUploaded,
                                                objWSI);
                                        }

                                        #endregion
                                    }
                                    catch (SoapException exception)
                                    {
                                        // The detailed text goes to the event log only; the status
                                        // box gets the shorter RES_RestoreFailed line below. The
                                        // row still counts as done, and the loop moves on to the
                                        // next one.
                                        _msgs = string.Format(Properties.Resources.RES_RestoreFailedFaultException, exception.Message, exception.InnerException, contactAttempts);
                                        UpdateEventViewer(_msgs, EventLogEntryType.Error);
                                        lock (_statusBoxPadLock)
                                        {
                                            _statusBoxMsgs.Enqueue(string.Format(Properties.Resources.RES_RestoreFailed, _restoreThisFile, exception.Message));
                                            objWSI._restoreStep = ObjWebServiceInfo.RestoreStep.UPDATESTATUSBOX;
                                            _backGroundWorkerArchiveRestore.ReportProgress(
                                                nrOfFilesUploaded,
                                                objWSI);
                                        }
                                    }
                                    // Skipped when any other exception leaves the row, so the next
                                    // pass retries that same row.
                                    Interlocked.Increment(ref nrOfRowsDone);
                                }
                        
                                // Final report with the full count so the bar ends at its maximum;
                                // nothing is queued with it.
                                lock (_statusBoxPadLock)
                                {
                                    objWSI._restoreStep = ObjWebServiceInfo.RestoreStep.UPDATESTATUSBOX;
                                    _backGroundWorkerArchiveRestore.ReportProgress(nrOfFilesToUpload, objWSI);
                                }
                                
                                success = true;
                            }
                            catch (Exception exception)
                            {
                                // The detailed text goes to the event log; _msgs is then replaced
                                // by the short status-bar text that RunWorkerCompleted shows after
                                // the cancel this failure leads to.
                                _msgs = string.Format(Properties.Resources.RES_RestoreWebServiceRequestFailedEventViewer, exception.Message, exception.InnerException, contactAttempts);
                                UpdateEventViewer(_msgs, EventLogEntryType.Error);
                          
                                _msgs = string.Format(Properties.Resources.RES_RestoreWebServiceRequestFailedStatusBar);
                                // Attempts count failed passes across the whole run, not per row,
                                // so failures on two different rows use up two of them.
                                if (contactAttempts >= _maxAttemptsToContactServer)
                                {
                                    throw new SRIPArchiveRestoreException(_msgs);
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                Log.LogWrite("Exit UploadCallRecords()... " + FormatElapsedTime(sw));
            }
        }

        /// <summary>
        /// Returns the service's verdict on the credentials. A false result sets _cancelInvalidUser
        /// and the invalid-user text; any exception, such as an unreachable server, goes to the
        /// event log and is rethrown as SRIPArchiveRestoreException, which DoWork turns into a
        /// cancelled run.
        /// </summary>
        private bool IsValidUser(ArchiveWS w)
        {
            bool isValid = false;
            try
            {
                isValid = w.VerifyCredentials(_userName, _password);

                if (!isValid)
                {
                    _cancelInvalidUser = true;
                    _msgs = string.Format(Properties.Resources.RES_RestoreInvalidUserPassword);
                }
            }
            catch (Exception exception)
            {
                _msgs = string.Format(Properties.Resources.RES_RestoreUnableToVerifyUser, exception.Message);
                UpdateEventViewer(_msgs, EventLogEntryType.Error);
                throw new SRIPArchiveRestoreException(_msgs);
            }

            return isValid;
        }

        /// <summary>
        /// Sends one row's metadata to RestoreRecordedCall and returns the call id the service
        /// gives back; the restoredCallID argument only seeds the result and is overwritten by the
        /// service's value.
        /// </summary>
        private long RestoreCallRecord(ArchiveWS w, IndexLayoutRecordedCallsCSV ilc, long restoredCallID)
        {
            var sw = new Stopwatch();
            sw.Start();
            Log.LogWrite("Enter RestoreCallRecord()...");

            try
            {
                // The "O" round-trip format logs the call time with full precision and its
                // DateTimeKind.
                Log.LogWrite($"Record - CallID: {ilc.CallID}, ExtnNumber: {ilc.ExtnNumber}, CallDateTime: {ilc.CallDateTime.ToString("O")}, RecordedFileName: {ilc.RecordedFileName}");

                // Any exception here, a service fault included, is logged and passed on to the
                // caller.
                restoredCallID = w.RestoreRecordedCall(_userName, _password, true, ilc.CallID, ilc.ExtnNumber,
                    ilc.ExtensionId, ilc.CallDateTime, ilc.FromNumber,
                    ilc.ToNumber, ilc.FromCallerID, ilc.ToCallerID,
                    ilc.Duration, ilc.DiskSize, ilc.RecordedFileName,
                    ilc.DirectionFlag,
                    ilc.Comments, ilc.LocLookupDisplay, ilc.Location,
                    ilc.Md5Hash);

                Log.LogWrite($"RestoredCallID: {restoredCallID}");
            }
            catch (Exception exception)
            {
                Log.LogWrite("Error during restore: " + exception.Message);
                throw;
            }
            finally
            {
                Log.LogWrite("Exit RestoreCallRecord()... " + FormatElapsedTime(sw));
            }

            return restoredCallID;
        }

        /// <summary>
        /// Uploads the local copy in pieces of up to 256 KiB, each sent with
        /// AddFileDataToRestoredCall for the given call id in file order. A 600 KiB file goes as
        /// 256, 256 and 88 KiB, and an empty file opens but sends nothing.
        /// </summary>
        private void RestoreCallRecording(ArchiveWS w, long restoredCallID, string localFilePath)
        {
            var sw = new Stopwatch();
            sw.Start();
            Log.LogWrite("Enter RestoreCallRecording()...");

            try
            {
                Log.LogWrite($"Record - CallID: {restoredCallID}, RecordedFileName: {localFilePath}");

                // There is no catch here. A missing or locked local copy throws out to
                // UploadCallRecords, which abandons the pass. A failed chunk goes out the same way:
                // a service fault counts the call as not restored, any other error abandons the pass.
                using (var sourceStream = File.OpenRead(localFilePath))
                {
                    byte[] buffer = new byte[256 * 1024];

                    while (true)
                    {
                        // Read may return fewer bytes than asked; 0 marks the end of the file.
                        int bytesRead = sourceStream.Read(buffer, 0, buffer.Length);
                        if (bytesRead <= 0)
                        {
                            break;
                        }

                        // The chunk is cut to the bytes read, so the last piece carries no stale
                        // bytes left in the buffer by the previous read.
                        byte[] chunk = new byte[bytesRead];
                        Array.Copy(buffer, chunk, bytesRead);

                        // A failed chunk is logged and its error passed on to UploadCallRecords;
                        // no later chunk is sent.
                        try
                        {
                            // Credentials are sent with every chunk.
                            w.AddFileDataToRestoredCall(_userName, _password, restoredCallID, chunk);

                            Log.LogWrite($"RestoredCallID: {restoredCallID}");
                        }
                        catch (Exception exception)
                        {
                            Log.LogWrite("Error during restore: " + exception.Message);
                            throw;
                        }
                    }
                }
            }
            finally
            {
                Log.LogWrite("Exit RestoreCallRecording()... " + FormatElapsedTime(sw));
            }
        }

        /// <summary>
        /// Runs on the worker thread. Walks every grid row in order; for each row whose UploadCall
        /// cell is ticked it copies the recording locally and appends a record built from that
        /// row's cells. A value that does not convert, such as an ExtensionId that is not a Guid,
        /// throws out to UploadCallRecords and DoWork.
        /// </summary>
        private void GetGridContents(ObjWebServiceInfo objWSI)
        {
            var sw = new Stopwatch();
            sw.Start();
            Log.LogWrite("Enter GetGridContents()...");

            try
            {
                // Clearing first keeps rows from an earlier run of this form out of the list.
                _listIndexContents.Clear();
                // The total is the count the caller passed in, not a recount of the ticked rows.
                var totalRecordingCount = _nrOfSelectedCalls;
                var recordingCount = 0;

                var uploadData = false;
                var selected = false;
                var tempName = string.Empty;
                for (var i = 0; i < _dataGridContents.RowCount; )
                {
                    if (_backGroundWorkerArchiveRestore.CancellationPending)
                    {
                        return;
                    }
                    // The FormattedValue of a check box cell is a bool and is cast directly.
                    selected = (bool) _dataGridContents.Rows[i].Cells["UploadCall"].FormattedValue;
                    if (selected)
                    {
                        uploadData = true;
                        // The file is copied before the record is added. When no match is found
                        // the record is still added with an empty local path returned, and a later
                        // audio upload then finds no local copy.
                        tempName = LoadISOContentToLocal(_dataGridContents["recordedFileNameDataGridViewTextBoxColumn", i].Value.ToString());

                        // The call time is taken from Value and passed through
                        // TimeZoneData.ConvertTimeZoneToUtc with _timeZoneApplied; the text cells
                        // come from FormattedValue, and the numeric and Guid cells are converted
                        // from Value.
                        _listIndexContents.Add(new IndexLayoutRecordedCallsCSV
                        {
                            UploadCall = true,
                            CallDateTime = (DateTime) TimeZoneData.ConvertTimeZoneToUtc(
                            Convert.ToDateTime(_dataGridContents.Rows[i].Cells["callDateTimeDataGridViewTextBoxColumn"].Value), _timeZoneApplied),
                            CallID = Convert.ToInt64(_dataGridContents.Rows[i].Cells["callIDDataGridViewTextBoxColumn"].Value),
                            Comments = (string) _dataGridContents.Rows[i].Cells["commentsDataGridViewTextBoxColumn"].FormattedValue,
                            DirectionFlag = (string) _dataGridContents.Rows[i].Cells["DirectionFlag"].FormattedValue,
                            DiskSize =
                                Convert.ToDecimal(
                                    _dataGridContents.Rows[i].Cells["StorageSize"].Value),
                            Duration =
                                Convert.ToInt32(_dataGridContents.Rows[i].Cells["durationDataGridViewTextBoxColumn"].Value),
                            ExtensionId = new Guid(_dataGridContents.Rows[i].Cells["ExtensionId"].Value.ToString()),
                            ExtnNumber = (string) _dataGridContents.Rows[i].Cells["extnNumberDataGridViewTextBoxColumn"].FormattedValue,
                            FromCallerID = (string) _dataGridContents.Rows[i].Cells["FromCallerID"].FormattedValue,
                            FromNumber = (string) _dataGridContents.Rows[i].Cells["fromNumberDataGridViewTextBoxColumn"].FormattedValue,
                            Location = (string) _dataGridContents.Rows[i].Cells["locationDataGridViewTextBoxColumn"].FormattedValue,
                            LocLookupDisplay = (string) _dataGridContents.Rows[i].Cells["LocLookupDisplay"].FormattedValue,
                            Md5Hash = (string) _dataGridContents.Rows[i].Cells["md5HashDataGridViewTextBoxColumn"].FormattedValue,
                            RecordedFileName = (string) _dataGridContents.Rows[i].Cells["recordedFileNameDataGridViewTextBoxColumn"].FormattedValue,
                            ToCallerID = (string) _dataGridContents.Rows[i].Cells["ToCallerID"].FormattedValue,
                            ToNumber = (string) _dataGridContents.Rows[i].Cells["toNumberDataGridViewTextBoxColumn"].FormattedValue
                        });
                        
                        objWSI._fileName = tempName;
                        objWSI._recCount = totalRecordingCount;
                        // Remaining counts down from the total: with 4 selected, the first ticked
                        // row reports 3 remaining with startup true, and the fourth reports 0 with
                        // completed true.
                        objWSI._filesRemaining = (totalRecordingCount - (Interlocked.Increment(ref recordingCount)));
                        objWSI._fileSize = 0;
                        objWSI._startup = (recordingCount.Equals(1));
                        objWSI._completed = (objWSI._filesRemaining.Equals(0));
                        objWSI._restoreStep = ObjWebServiceInfo.RestoreStep.COPYTOLOCAL;
                        objWSI._description = Properties.Resources.RES_FilesToCopyToLocal;

                        _backGroundWorkerArchiveRestore.ReportProgress(recordingCount, objWSI);
                    }

                    Interlocked.Increment(ref i);
                }

                if (uploadData)
                {
                    // A last report with the full total when anything was copied, so the bar
                    // reaches its maximum before restoring starts.
                    _backGroundWorkerArchiveRestore.ReportProgress(totalRecordingCount, objWSI);
                }
            }
            finally
            {
                Log.LogWrite("Exit GetGridContents()... " + FormatElapsedTime(sw));
            }
        }

        /// <summary>
        /// Copies one named file into the output folder and returns its local path, or an empty
        /// string when no match is found.
        /// </summary>
        private string LoadISOContentToLocal(string fileWeNeed)
        {
            var sw = new Stopwatch();
            sw.Start();
            Log.LogWrite("Enter LoadISOContentToLocal()...");

            string loadThis = string.Empty;
            try
            {
                // Gives the folder a trailing backslash for the rest of the run, so 'out' gains
                // one and a folder that already ends in one is kept. An empty location gets none,
                // as LastIndexOf returns -1, which equals Length - 1.
                if (_isoReaderOutputLocation.LastIndexOf('\\') != (_isoReaderOutputLocation.Length - 1))
                    _isoReaderOutputLocation = _isoReaderOutputLocation + '\\';

                if (!Directory.Exists(_isoReaderOutputLocation))
                    Directory.CreateDirectory(_isoReaderOutputLocation);

                // An input path containing the index CSV file name means the recordings sit as
                // plain files beside it; any other path is opened as a disc image.
                if (_isoReaderInputFile.Contains(Properties.Resources.RES_IndexCSVFileName))
                    loadThis = LoadFromPhysicalStorage(fileWeNeed, loadThis);
                else
                    loadThis = LoadFromFileStorage(fileWeNeed, loadThis);
            }
            finally
            {
                Log.LogWrite("Exit LoadISOContentToLocal()... " + FormatElapsedTime(sw));
            }

            return loadThis;
        }

        /// <summary>
        /// Opens the image and tests it for both ISO 9660 and UDF. When both are detected both
        /// readers run, and the UDF result replaces the ISO one because each reader sets loadThis
        /// on entry; when neither is, loadThis comes back unchanged. Only an access-denied error is
        /// caught here, and other open errors pass to the caller.
        /// </summary>
        private string LoadFromFileStorage(string fileWeNeed, string loadThis)
        {
            var sw = new Stopwatch();
            sw.Start();
            Log.LogWrite("Enter LoadFromFileStorage()...");

            try
            {
                using (FileStream isoStream = File.OpenRead(_isoReaderInputFile))
                {
                    // Both detection calls read the same open stream.
                    var jolietCd = CDReader.Detect(isoStream);
                    var udfCd = UdfReader.Detect(isoStream);

                    if (jolietCd)
                    {
                        ProcessJolietCD(fileWeNeed, out loadThis, isoStream);
                    }

                    if (udfCd)
                    {
                        ProcessUdfCD(fileWeNeed, out loadThis, isoStream);
                    }
                }
            }
            catch (UnauthorizedAccessException exception)
            {
                // Invoke is synchronous, so the worker waits until the message box is dismissed,
                // and the method then returns loadThis without a copy.
                _msgs = string.Format(Properties.Resources.RES_UnableToReadPhysicalMediaAccessDenied, exception.Message);
                // Runs on the restore worker's thread: the status box and the message box are
                // handed to the window's thread.
                Invoke((MethodInvoker)delegate
                {
                    PopulateStatusTextBox(_msgs, true);
                    MessageBox.Show(Properties.Resources.RES_UnableToReadPhysicalMediaAccessDeniedMsg);
                });
            }
            finally
            {
                Log.LogWrite("Exit LoadFromFileStorage()... " + FormatElapsedTime(sw));
            }

            return loadThis;
        }

        /// <summary>
        /// Reads the image with Joliet names enabled, searches only the single leaf directory
        /// chosen by GetLeafDir, and copies the first matching file into the output folder. Any
        /// exception inside is caught, logged, passed to PopulateStatusTextBox and the event log,
        /// and not rethrown, so the caller only sees an empty path.
        /// </summary>
        private void ProcessJolietCD(string fileWeNeed, out string loadThis, FileStream isoStream)
        {
            var sw = new Stopwatch();
            sw.Start();
            Log.LogWrite("Enter ProcessJolietCD()...");

            try
            {
            
                loadThis = string.Empty;
                try
                {
                    using (var cd = new CDReader(isoStream, true))
                    {
                        var leafNode = string.Empty;
                        // Only the files of this one directory are searched, so a recording stored
                        // elsewhere in the image is not found.
                        GetLeafDir(cd, string.Empty, ref leafNode);

                        var fileList = new List<string>(cd.GetFiles(leafNode));
                       
                        foreach (var file in fileList)
                        {
                            // Drops the ISO 9660 version suffix after ';', so 'CALL.WAV;1' matches
                            // 'CALL.WAV'.
                            var item = file.Split(char.Parse(";"))[0];
                            // Keeps the text after the last backslash, the bare file name.
                            var fName = item.Substring(item.LastIndexOf('\\') + 1);
                            var uploadable = _isoReaderOutputLocation + fName;
                            // A request naming the index CSV matches any file whose name contains
                            // the index CSV name, not only the exact one.
                            if (fName.Equals(fileWeNeed) || (fName.Contains(Properties.Resources.RES_IndexCSVFileName) && fileWeNeed.Contains(Properties.Resources.RES_IndexCSVFileName)))
                            {
                                // FileMode.Create overwrites a copy left by an earlier run.
                                using (var destStream = new FileStream(uploadable, FileMode.Create, FileAccess.ReadWrite))
                                {
                                    using (var isoFile = cd.OpenFile(item, FileMode.Open))
                                    {
                                        PumpStreams(isoFile, destStream);
                                        loadThis = uploadable;
                                    }
                                    // Stops after the first match; loadThis is set only once the
                                    // whole copy has finished.
                                    break;
                                }
                            }
                        }
                            
                    }
                }
                catch (Exception exception)
                {
                    Log.LogWrite("Error: " + exception.Message);
                    PopulateStatusTextBox(msg: exception.Message, append: true);
                    UpdateEventViewer(exception.Message, EventLogEntryType.Error);
                    
                }
            }
            finally
            {
                Log.LogWrite("Exit ProcessJolietCD()... " + FormatElapsedTime(sw));
            }
        }

        /// <summary>
        /// Same search, match rule and copy as ProcessJolietCD, using the UDF reader, with the same
        /// catch that leaves an empty path on error.
        /// </summary>
        private void ProcessUdfCD(string fileWeNeed, out string loadThis, FileStream isoStream)
        {
            var sw = new Stopwatch();
            sw.Start();
            Log.LogWrite("Enter ProcessUdfCD()...");

            try
            {
                loadThis = string.Empty;
                try
                {
                    using (var udfReader = new UdfReader(isoStream))
                    {
                        var leafNode = string.Empty;
                        GetLeafDir(udfReader, string.Empty, ref leafNode);
                        var fileList = new List<string>(udfReader.GetFiles(leafNode));

                        foreach (var file in fileList)
                        {
                            var item = file.Split(char.Parse(";"))[0];
                            var fName = item.Substring(item.LastIndexOf('\\') + 1);
                            var uploadable = _isoReaderOutputLocation + fName;
                            if (fName.Equals(fileWeNeed) || (fName.Contains(Properties.Resources.RES_IndexCSVFileName) && fileWeNeed.Contains(Properties.Resources.RES_IndexCSVFileName)))
                            {
                                using (var destStream = new FileStream(uploadable, FileMode.Create, FileAccess.ReadWrite))
                                {
                                    using (var isoFile = udfReader.OpenFile(item, FileMode.Open))
                                    {
                                        PumpStreams(isoFile, destStream);
                                        loadThis = uploadable;
                                    }
                                    break;
                                }
                            }
                        }  
                    }
                }
                catch (Exception exception)
                {
                    Log.LogWrite("Error: " + exception.Message);
                    PopulateStatusTextBox(msg: exception.Message, append: true);
                    UpdateEventViewer(exception.Message, EventLogEntryType.Error);
                }
            }
            finally
            {
                Log.LogWrite("Exit ProcessUdfCD()... " + FormatElapsedTime(sw));
            }
        }

        /// <summary>
        /// Looks in the directory that holds _isoReaderInputFile, copies the first file that
        /// matches by the same rule as the disc readers into the output folder, and returns its new
        /// path; with no match, or no directory, loadThis is returned unchanged.
        /// </summary>
        private string LoadFromPhysicalStorage(string fileWeNeed, string loadThis)
        {
            var sw = new Stopwatch();
            sw.Start();
            Log.LogWrite("Enter LoadFromPhysicalStorage()...");

            try
            {
                var isoDir = new System.IO.FileInfo(_isoReaderInputFile).Directory;
                if (isoDir != null)
                {
                    var filesInIsoDir = isoDir.GetFiles();
                    for (var i = 0; i < filesInIsoDir.Length; Interlocked.Increment(ref i))
                    {
                        var fName = filesInIsoDir[i].Name;
                        if (fName.Equals(fileWeNeed) || (fName.Contains(Properties.Resources.RES_IndexCSVFileName) && fileWeNeed.Contains(Properties.Resources.RES_IndexCSVFileName)))
                        {
                            // The source path is rebuilt from the input file's directory name, a
                            // backslash and the matched name.
                            var fileLocation = new System.IO.FileInfo(_isoReaderInputFile).DirectoryName + '\\' + filesInIsoDir[i].Name;
                            var uploadable = _isoReaderOutputLocation + fName;

                            using (var destStream = new FileStream(uploadable, FileMode.Create, FileAccess.ReadWrite))
                            {
                                using (var sourceStream = File.OpenRead(fileLocation))
                                {
                                    PumpStreams(sourceStream, destStream);
                                    loadThis = uploadable;
                                }
                                break;
                            }
                        }
                    }
                }
            }
            finally
            {
                Log.LogWrite("Exit LoadFromPhysicalStorage()... " + FormatElapsedTime(sw));
            }

            return loadThis;
        }

        /// <summary>
        /// Depth-first walk in which each name from GetDirectories is passed back in as the next
        /// path. It leaves in leafNode the last directory without subdirectories in visit order, or
        /// the root when there are none: a root holding A (with A1) and B yields B, because B is
        /// visited after A1.
        /// </summary>
        private static void GetLeafDir(CDReader cd, string fileName, ref string leafNode)
        {
           foreach (var d in cd.GetDirectories(fileName))
           {
               GetLeafDir(cd, d, ref leafNode);
           }
            if (cd.GetDirectories(fileName).Length.Equals(0))
            {
                leafNode = fileName;
            }
        }

        /// <summary>
        /// UDF counterpart of the walk above, with the same result rule.
        /// </summary>
        private void GetLeafDir(UdfReader udfReader, string fileName, ref string leafNode)
        {
            foreach (var d in udfReader.GetDirectories(fileName))
            {
                GetLeafDir(udfReader, d, ref leafNode);
            }
            if (udfReader.GetDirectories(fileName).Length.Equals(0))
            {
                leafNode = fileName;
            }
        }

        /// <summary>
        /// Copies inStream to outStream in 4096-byte reads until Read returns 0; neither stream is
        /// flushed or closed here, as the callers' using blocks do that.
        /// </summary>
        private static void PumpStreams(Stream inStream, Stream outStream)
        {
            var buffer = new byte[4096];
            var bytesRead = inStream.Read(buffer, 0, 4096);

            while (bytesRead != 0)
            {
                outStream.Write(buffer, 0, bytesRead);
                bytesRead = inStream.Read(buffer, 0, 4096);
            }
        }

        /// <summary>
        /// Runs on the UI thread from RunWorkerCompleted. Deletes each row's local copy and counts
        /// the bar down from the list size to zero. File.Delete does not throw for an absent file,
        /// but any other error stops the loop, leaving later copies in place, and is only logged.
        /// </summary>
        private void RemoveISOContentFromLocal(List<IndexLayoutRecordedCallsCSV> fileList, bool finished)
        {
            var sw = new Stopwatch();
            sw.Start();
            Log.LogWrite("Enter RemoveISOContentFromLocal()...");

            try
            {
                if (fileList != null && fileList.Count > 0)
                {
                    try
                    {
                        Log.LogWrite("Item count: " + fileList.Count);
                        _toolStripArchiveRestoreStatusLabel.Text = finished ? Properties.Resources.RES_RemovingDataFromTempFolderPleaseWait : Properties.Resources.RES_Cancelled;
                        _toolStripArchiveRestoreProgressBar.Minimum = 0;
                        _toolStripArchiveRestoreProgressBar.Maximum = fileList.Count;
                        _toolStripArchiveRestoreProgressBar.Value = fileList.Count;
                        _toolStripArchiveRestoreProgressBar.Step = 1;

                        foreach (var row in fileList)
                        {
                            var filename = row.RecordedFileName;
                            // Only the part after the last backslash is used, so a
                            // RecordedFileName carrying a folder still maps to a file directly in
                            // the output folder.
                            var tempName = _isoReaderOutputLocation + filename.Substring(filename.LastIndexOf('\\') + 1);

                            File.Delete(tempName);
                            // Prefix decrement of Value, then assigned back: with 3 files the bar
                            // shows 2, 1, 0.
                            _toolStripArchiveRestoreProgressBar.Value = --_toolStripArchiveRestoreProgressBar.Value;
                        }
                        _toolStripArchiveRestoreProgressBar.Value = _toolStripArchiveRestoreProgressBar.Minimum;
                    }
                    catch (Exception exception)
                    {
                        Log.LogWrite("Error: " + exception.Message);
                    }
                }
            }
            finally
            {
                Log.LogWrite("Exit RemoveISOContentFromLocal()... " + FormatElapsedTime(sw));
            }
        }

        #endregion

        #region util stuff

        /// <summary>
        /// Replaces the box text when append is false; otherwise adds the message and turns the
        /// literal two-character sequences backslash-r and backslash-n, as stored in resource text,
        /// into real line breaks. Each call ends the text with a line break, moves the caret to the
        /// end and scrolls there.
        /// </summary>
        private void PopulateStatusTextBox(String msg, bool append)
        {
            txtBoxStatus.Text = !append ? msg + "\r\n" : txtBoxStatus.Text = txtBoxStatus.Text + msg.Replace("\\r\\n", "\r\n") + "\r\n";
            txtBoxStatus.SelectionStart = txtBoxStatus.Text.Length;
            txtBoxStatus.ScrollToCaret();
        }

        /// <summary>
        /// Stops the run stopwatch and appends the total run time to the status box.
        /// </summary>
        private void TotalElapsedTime(Stopwatch stopwatch)
        {
            stopwatch.Stop();
            _msgs = string.Format(Properties.Resources.RES_TotalElapsedTime, FormatElapsedTime(stopwatch));
            PopulateStatusTextBox(_msgs, true);
        }

        /// <summary>
        /// Formats as hours:minutes:seconds.hundredths, with the hundredths padded to four digits:
        /// 1 h 2 min 3 s 456 ms gives '01:02:03.0045'. Days are not shown, so 25 hours prints as
        /// 01.
        /// </summary>
        private string FormatElapsedTime(Stopwatch stopwatch)
        {
            var ts = stopwatch.Elapsed;
            return $"{ts.Hours:00}:{ts.Minutes:00}:{ts.Seconds:00}.{ts.Milliseconds / 10:0000}";
        }

        /// <summary>
        /// Writes to the Windows event log with the product name as the event source.
        /// </summary>
        private void UpdateEventViewer(string eventMsg, EventLogEntryType logEntryType)
        {
            EventLog.WriteEntry(_appName, eventMsg, logEntryType);
        }

		#endregion


        /// <summary>
        /// Disposes the designer's component container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer-built layout: the credential and URL boxes and both buttons sit in the fixed
        /// top panel, and the read-only status box fills the bottom one. It also wires every event
        /// handler used above and turns on progress reports and cancellation for the worker,
        /// without which ReportProgress and CancelAsync throw InvalidOperationException.
        /// </summary>
        private void InitializeComponent()
        {
            #region component_creation

            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SRIPArchiveRestoreForm));
            this.lblUserName = new System.Windows.Forms.Label();
            this.txtBoxUserName = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtBoxPassword = new System.Windows.Forms.TextBox();
            this._statusArchiveRestore = new System.Windows.Forms.StatusStrip();
            this._toolStripArchiveRestoreProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this._toolStripArchiveRestoreStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.btnArchiveRestore = new System.Windows.Forms.Button();
            this.btnArchiveClose = new System.Windows.Forms.Button();
            this._backGroundWorkerArchiveRestore = new System.ComponentModel.BackgroundWorker();
            this._restoreSplitContainer = new System.Windows.Forms.SplitContainer();
            this.grpBoxStatus = new System.Windows.Forms.GroupBox();
            this.txtBoxStatus = new System.Windows.Forms.TextBox();
            this.lblServerURL = new System.Windows.Forms.Label();
            this.txtBoxServerUrl = new System.Windows.Forms.TextBox();
            this._statusArchiveRestore.SuspendLayout();
            this._restoreSplitContainer.Panel1.SuspendLayout();
            this._restoreSplitContainer.Panel2.SuspendLayout();
            this._restoreSplitContainer.SuspendLayout();
            this.grpBoxStatus.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblUserName
            // 
            this.lblUserName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblUserName.AutoSize = true;
            this.lblUserName.Location = new System.Drawing.Point(12, 12);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(60, 13);
            this.lblUserName.TabIndex = 0;
            this.lblUserName.Text = "UserName:";
            // 
            // txtBoxUserName
            // 
            this.txtBoxUserName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtBoxUserName.Location = new System.Drawing.Point(99, 12);
            this.txtBoxUserName.Name = "txtBoxUserName";
            this.txtBoxUserName.Size = new System.Drawing.Size(366, 20);
            this.txtBoxUserName.TabIndex = 1;
            this.txtBoxUserName.TextChanged += new System.EventHandler(this.TxtBoxUserNameTextChanged);
            // 
            // lblPassword
            // 
            this.lblPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(12, 38);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(56, 13);
            this.lblPassword.TabIndex = 2;
            this.lblPassword.Text = "Password:";
            // 
            // txtBoxPassword
            // 
            this.txtBoxPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtBoxPassword.Location = new System.Drawing.Point(99, 38);
            this.txtBoxPassword.Name = "txtBoxPassword";
            this.txtBoxPassword.Size = new System.Drawing.Size(366, 20);
            this.txtBoxPassword.TabIndex = 3;
            this.txtBoxPassword.TextChanged += new System.EventHandler(this.TxtBoxPasswordTextChanged);
            // 
            // _statusArchiveRestore
            // 
            this._statusArchiveRestore.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._toolStripArchiveRestoreProgressBar,
            this._toolStripArchiveRestoreStatusLabel});
            this._statusArchiveRestore.Location = new System.Drawing.Point(0, 276);
            this._statusArchiveRestore.Name = "_statusArchiveRestore";
            this._statusArchiveRestore.Size = new System.Drawing.Size(474, 22);
            this._statusArchiveRestore.TabIndex = 5;
            this._statusArchiveRestore.Text = "statusStrip1";
            // 
            // _toolStripArchiveRestoreProgressBar
            // 
            this._toolStripArchiveRestoreProgressBar.Name = "_toolStripArchiveRestoreProgressBar";
            this._toolStripArchiveRestoreProgressBar.Size = new System.Drawing.Size(100, 16);
            this._toolStripArchiveRestoreProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            // 
            // _toolStripArchiveRestoreStatusLabel
            // 
            this._toolStripArchiveRestoreStatusLabel.Name = "_toolStripArchiveRestoreStatusLabel";
            this._toolStripArchiveRestoreStatusLabel.Size = new System.Drawing.Size(357, 17);
            this._toolStripArchiveRestoreStatusLabel.Spring = true;
            this._toolStripArchiveRestoreStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnArchiveRestore
            // 
            this.btnArchiveRestore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnArchiveRestore.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnArchiveRestore.Location = new System.Drawing.Point(309, 108);
            this.btnArchiveRestore.Name = "btnArchiveRestore";
            this.btnArchiveRestore.Size = new System.Drawing.Size(75, 23);
            this.btnArchiveRestore.TabIndex = 6;
            this.btnArchiveRestore.Text = "Restore";
            this.btnArchiveRestore.UseVisualStyleBackColor = true;
            this.btnArchiveRestore.Click += new System.EventHandler(this.BtnArchiveRestoreClick);
            // 
            // btnArchiveClose
            // 
            this.btnArchiveClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnArchiveClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnArchiveClose.Location = new System.Drawing.Point(390, 108);
            this.btnArchiveClose.Name = "btnArchiveClose";
            this.btnArchiveClose.Size = new System.Drawing.Size(75, 23);
            this.btnArchiveClose.TabIndex = 7;
            this.btnArchiveClose.Text = "Close";
            this.btnArchiveClose.UseVisualStyleBackColor = true;
            this.btnArchiveClose.Click += new System.EventHandler(this.BtnArchiveCloseClick);
            // 
            // _backGroundWorkerArchiveRestore
            // 
            this._backGroundWorkerArchiveRestore.WorkerReportsProgress = true;
            this._backGroundWorkerArchiveRestore.WorkerSupportsCancellation = true;
            this._backGroundWorkerArchiveRestore.DoWork += new System.ComponentModel.DoWorkEventHandler(this._backGroundWorkerArchiveRestore_DoWork);
            this._backGroundWorkerArchiveRestore.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this._backGroundWorkerArchiveRestore_RunWorkerCompleted);
            this._backGroundWorkerArchiveRestore.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this._backGroundWorkerArchiveRestore_ProgressChanged);
            // 
            // _restoreSplitContainer
            // 
            this._restoreSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this._restoreSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this._restoreSplitContainer.IsSplitterFixed = true;
            this._restoreSplitContainer.Location = new System.Drawing.Point(0, 0);
            this._restoreSplitContainer.Name = "_restoreSplitContainer";
            this._restoreSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // _restoreSplitContainer.Panel1
            // 
            this._restoreSplitContainer.Panel1.Controls.Add(this.txtBoxServerUrl);
            this._restoreSplitContainer.Panel1.Controls.Add(this.lblServerURL);
            this._restoreSplitContainer.Panel1.Controls.Add(this.txtBoxUserName);
            this._restoreSplitContainer.Panel1.Controls.Add(this.btnArchiveClose);
            this._restoreSplitContainer.Panel1.Controls.Add(this.lblUserName);
            this._restoreSplitContainer.Panel1.Controls.Add(this.btnArchiveRestore);
            this._restoreSplitContainer.Panel1.Controls.Add(this.lblPassword);
            this._restoreSplitContainer.Panel1.Controls.Add(this.txtBoxPassword);
            // 
            // _restoreSplitContainer.Panel2
            // 
            this._restoreSplitContainer.Panel2.Controls.Add(this.grpBoxStatus);
            this._restoreSplitContainer.Size = new System.Drawing.Size(474, 276);
            this._restoreSplitContainer.SplitterDistance = 144;
            this._restoreSplitContainer.TabIndex = 0;
            // 
            // grpBoxStatus
            // 
            this.grpBoxStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpBoxStatus.AutoSize = true;
            this.grpBoxStatus.Controls.Add(this.txtBoxStatus);
            this.grpBoxStatus.Location = new System.Drawing.Point(10, 3);
            this.grpBoxStatus.Name = "grpBoxStatus";
            this.grpBoxStatus.Size = new System.Drawing.Size(455, 122);
            this.grpBoxStatus.TabIndex = 1;
            this.grpBoxStatus.TabStop = false;
            this.grpBoxStatus.Text = "Status";
            // 
            // txtBoxStatus
            // 
            this.txtBoxStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtBoxStatus.Location = new System.Drawing.Point(3, 16);
            this.txtBoxStatus.MaxLength = 65534;
            this.txtBoxStatus.Multiline = true;
            this.txtBoxStatus.Name = "txtBoxStatus";
            this.txtBoxStatus.ReadOnly = true;
            this.txtBoxStatus.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtBoxStatus.Size = new System.Drawing.Size(449, 103);
            this.txtBoxStatus.TabIndex = 0;
            this.txtBoxStatus.TabStop = false;
            // 
            // lblServerURL
            // 
            this.lblServerURL.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblServerURL.AutoSize = true;
            this.lblServerURL.Location = new System.Drawing.Point(12, 67);
            this.lblServerURL.Name = "lblServerURL";
            this.lblServerURL.Size = new System.Drawing.Size(66, 13);
            this.lblServerURL.TabIndex = 4;
            this.lblServerURL.Text = "Server URL:";
            // 
            // txtBoxServerUrl
            // 
            this.txtBoxServerUrl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtBoxServerUrl.Location = new System.Drawing.Point(99, 67);
            this.txtBoxServerUrl.Name = "txtBoxServerUrl";
            this.txtBoxServerUrl.Size = new System.Drawing.Size(366, 20);
            this.txtBoxServerUrl.TabIndex = 5;
            this.txtBoxServerUrl.TextChanged += new System.EventHandler(this.TxtBoxServerUrlTextChanged);
            // 
            // SRIPArchiveRestoreForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(474, 298);
            this.Controls.Add(this._restoreSplitContainer);
            this.Controls.Add(this._statusArchiveRestore);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimumSize = new System.Drawing.Size(482, 332);
            this.Name = "SRIPArchiveRestoreForm";
            this.Text = "Archive Restore";
            this.Load += new System.EventHandler(this.SRIPArchiveRestoreForm_Load);
            this._statusArchiveRestore.ResumeLayout(false);
            this._statusArchiveRestore.PerformLayout();
            this._restoreSplitContainer.Panel1.ResumeLayout(false);
            this._restoreSplitContainer.Panel1.PerformLayout();
            this._restoreSplitContainer.Panel2.ResumeLayout(false);
            this._restoreSplitContainer.Panel2.PerformLayout();
            this._restoreSplitContainer.ResumeLayout(false);
            this.grpBoxStatus.ResumeLayout(false);
            this.grpBoxStatus.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

            #endregion
        }
        #endregion
    }
}
