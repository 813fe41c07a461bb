/*
 * Runs the background cleanup of the downloaded-files folder, the message viewer paging buttons,
 * the login check and the validation of the settings fields. It also handles the archive option
 * controls and the media grid's filter, drag-drop and select-all. For cleanup, DoWork calls
 * RemoveTempDirAsyncHandler, which deletes files while holding _writeIndexContentLock.
 * RunWorkerCompleted then waits on AutoEventRemoveTempDir before it resets the UI and drops the
 * reference objects. Most settings handlers copy a control's value into an ArcStateItems field
 * that other code reads later, and some also force related checkboxes. Validation handlers set or
 * clear an ErrorProvider message per control, and Authenticate adds a web service credential check
 * to the same blank-field checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;

namespace PelroNo
{
    public partial class SRIPArchiveClientForm : Form
   {
       private void ResumeMessageViewerGridBindings()
       {
           Log.LogWrite($"Enter {MethodBase.GetCurrentMethod().Name}()...");
           try
           {
               
           }
           finally
           {
               Log.LogWrite($"Exit {MethodBase.GetCurrentMethod().Name}()...");
           }
       }

        /// <summary>
        /// Worker body for the cleanup: it passes its boolean argument through as the result, so
        /// RunWorkerCompleted can tell a requested success from a failure.
        /// </summary>
        private void BgWorkerClearTempFolderContentOnDoWork(object sender, DoWorkEventArgs e)
        {
            var sw = new Stopwatch(); sw.Start();
            Log.LogWrite($"Enter {MethodBase.GetCurrentMethod().Name}()...");
            var worker = sender as BackgroundWorker;
            var argument = (bool)e.Argument;
            try
            {
                //
                // STARTING-PHASE-4a, drive
                ARCStateItems.ElapsedRestoreUiTime.Restart();
                // Resetting first means that a wait on this event in RunWorkerCompleted blocks
                // until this run's cleanup has signalled it again.
                ArcStateItems.AutoEventRemoveTempDir.Reset();
                RemoveTempDirAsyncHandler();
                // Set only after the cleanup call returns; if it throws, the catch below logs the
                // error and the result is left unset.
                e.Result = argument;
            }
            catch (Exception err)
            {
                Log.LogWrite($"Error {CreateExceptionDetailMessage(err)}");
            }
            finally 
            {
                if (worker != null)
                {
                    // Copies any pending cancellation into e.Cancel, which the worker reports to
                    // RunWorkerCompleted as Cancelled.
                    e.Cancel = worker.CancellationPending;
                }

                Log.LogWrite($"Exit {MethodBase.GetCurrentMethod().Name}()...{FormatElapsedTime(sw)}");
                // Both events are signalled in finally, so a waiter is released even when the
                // cleanup failed.
                ArcStateItems.AutoEventRemoveTempDirCompleted.Set();
                ArcStateItems.AutoEventRemoveTempDir.Set();
            }
        }

        private void BgWorkerClearTempFolderContentOnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Log.LogWrite($"Enter {MethodBase.GetCurrentMethod().Name}()...");
            try
            {
                // Shows the time elapsed since cleanup started, formatted through a resource
                // string; any failure here is swallowed so a status update cannot break the
                // worker.
                var msg = string.Format(Properties.Resources
                    .SRIPArchiveClientForm_RestoreUiTimerTick_ISO_Completion_Cleanup,
                    FormatElapsedTime(ARCStateItems.ElapsedRestoreUiTime));
                toolStripStatusLabel.Text = msg;
            }
            catch
            {
            }
            finally
            {
                Log.LogWrite($"Exit {MethodBase.GetCurrentMethod().Name}()...");
            }
        }

        /// <summary>
        /// Runs after the cleanup worker finishes and restores the form: it re-enables the
        /// controls, updates the progress bar, and drops the references to the loaded data so the
        /// next run starts empty.
        /// </summary>
        private void BgWorkerClearTempFolderContentOnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var sw = new Stopwatch(); sw.Start();

            Log.LogWrite($"Enter {MethodBase.GetCurrentMethod().Name}()...");
            //
            // ENDING-PHASE-4a TURN ON THE GATE
            Log.LogWrite("1. ENDING-PHASE-4a RemoveTempDirAsyncHandler(): AutoEventRemoveTempDir.WaitOne - hold XXXXXXXXXX");
            // Blocks until RemoveTempDirAsyncHandler or DoWork has signalled the event, so no UI
            // reset happens while files are still being deleted.
            ArcStateItems.AutoEventRemoveTempDir.WaitOne();
            Log.LogWrite("2. END-PHASE-4a RemoveTempDirAsyncHandler(): AutoEventRemoveTempDir.WaitOne - released XXXXXXXXXX");
            //
            try
            {
                // Success needs both conditions: not cancelled, and a true result. The && stops
                // before e.Result when Cancelled is true, because RunWorkerCompleted event
                // arguments throw InvalidOperationException on reading Result after cancellation.
                var finishedSuccessfully = e.Cancelled.Equals(false) && !((bool)e.Result).Equals(false);
                DisableControls(false);
                UpdateProgressBar(finishedSuccessfully, e.Cancelled);
                //
                ReportObjectGenerations();
                //
                // Clear out all reference objects
                _imageRepository = null;
                // These fields are set to null between two ReportObjectGenerations calls, so the
                // second report runs after the references are gone.
                WsSqlRecordedCalls = null;
                WsSqlRecycleBinCalls = null;
                ObjFileImageInfo = null;
                WsSqlScreenRecordingVideo = null;
                //
                ReportObjectGenerations();
                TotalElapsedTime();
                Cursor.Current = Cursors.Default;
            }
            finally
            {
                Log.LogWrite(
                    $"Exit {MethodBase.GetCurrentMethod().Name}()...{FormatElapsedTime(sw)}");
                // Signalled in finally so that code waiting for the whole cleanup to complete is
                // released even if the UI reset threw.
                ArcStateItems.AutoEventRemoveTempDirCompleted.Set();
            }
        }

        /// <summary>
        /// Deletes the files listed by ObjFileImageInfo from the folder that contains the ISO
        /// directory layout path. It only does this when deletion was marked safe and the user did
        /// not ask to keep downloaded files.
        /// </summary>
        private void RemoveTempDirAsyncHandler()
        {
            var sw = new Stopwatch(); sw.Start();

            Log.LogWrite($"Enter {MethodBase.GetCurrentMethod().Name}()...");
            try
            {
                //
                Log.LogWrite(
                    $"Did user tell us to delete the content? {ArcStateItems._doNotDeleteDownloadedFiles.Equals(false)}; Is it safe to delete directory content? {ArcStateItems._safeToDeleteTempDirectory}");
                //
                if (ArcStateItems._safeToDeleteTempDirectory &&
                    ArcStateItems._doNotDeleteDownloadedFiles.Equals(false))
                {
                    // The folder to clean is the parent of the configured layout path.
                    // FileInfo.DirectoryName returns null for a root path, which the next check
                    // handles.
                    var dir = new FileInfo(ArcStateItems._isoDirectoryLayout).DirectoryName;

                    if (dir != null)
                    {
                        var di = new DirectoryInfo(dir);
                        //
                        if (di.Exists)
                        {
                            try
                            {
                                // Counts every file in the folder and its subfolders before
                                // deletion, only for the log lines below.
                                var nrOfFilesBefore =
                                    di.GetFiles("*", SearchOption.AllDirectories).Count();
                                var msg = $"{nrOfFilesBefore} files found in {di.FullName}...";
                                Log.LogWrite(msg);
                                //
                                lock (ArcStateItems._writeIndexContentLock)
                                {
                                    //
                                    List<string>
                                        toBeDeleted =
                                            ObjFileImageInfo == null
                                                ? new List<string>()
                                                : ObjFileImageInfo
                                                    .PathsAndFileNames.ToList();
                                    //
                                    var nrToBeDeleted = toBeDeleted.Count;
                                    //
                                    msg =
                                        $"We will be deleting {nrToBeDeleted} files in {di.FullName}...";
                                    Log.LogWrite(msg);
                                    //
                                    DeleteFolder(di, toBeDeleted);
                                    //
                                    msg = $"Deleted {nrToBeDeleted} files in {di.FullName}...";
                                    Log.LogWrite(msg);
                                    //
                                    var nrOfFilesAfter =
                                        di.GetFiles("*", SearchOption.AllDirectories).Count();
                                    // When the file count did not grow, this logs the before-count
                                    // minus the planned deletions; otherwise it logs 0. For
                                    // example, with 50 files before, 40 planned and 10 left, it
                                    // logs 10.
                                    var count = nrOfFilesBefore - nrOfFilesAfter >= 0
                                        ? nrOfFilesBefore - nrToBeDeleted
                                        : 0;
                                    msg =
                                        $"Now have {count} files in {di.FullName}...";
                                    Log.LogWrite(msg);
                                }
                            }
                            catch (Exception err)
                            {
                                // Deletion errors are kept in _msgs and logged, not rethrown, so
                                // the flag reset and the event signal below still happen.
                                ArcStateItems._msgs = ErrorMessageString(err);
                                Log.LogWrite($"1. RemoveTempDirAsyncHandler Error: {ArcStateItems._msgs}");
                            }
                        }
                        else
                        {
                            Log.LogWrite($"Directory does not exists: {dir}");
                        }
                    }
                    else
                    {
                        Log.LogWrite($"No directory info found for: {ArcStateItems._isoDirectoryLayout}; nothing will be removed...");
                    }
                }
                // Clears the safe-to-delete flag after every pass, whether or not files were
                // deleted, so a later pass needs the flag set again. An exception thrown before
                // this point, for example by FileInfo on an invalid path, skips the reset.
                ArcStateItems._safeToDeleteTempDirectory = false;
            }
            catch (Exception err)
            {
                ArcStateItems._msgs = ErrorMessageString(err);
                Log.LogWrite($"2. RemoveTempDirAsyncHandler error: {ArcStateItems._msgs}");
            }
            finally
            {
                Log.LogWrite(
                    $"Exit {MethodBase.GetCurrentMethod().Name}()...{FormatElapsedTime(sw)}");
                // Releases RunWorkerCompleted, which waits on this event before touching the UI.
                ArcStateItems.AutoEventRemoveTempDir.Set();
            }
        }

        /*
        ***********************************************
        * Handlers:Message tab items code
        ***********************************************
        */
        private void MessagesToolStripSearchForTextBoxOnKeyUp(object sender, KeyEventArgs e)
        {
            // Any key but Enter is ignored, so the search runs only on Enter.
            if (e.KeyCode != Keys.Enter) return;
            LoadSearchResultsInMessageViewerPage();
        }

        /// <summary>
        /// Jumps to the page typed into the box when Enter is pressed; non-numeric input and page
        /// numbers outside 1..page count are silently ignored.
        /// </summary>
        private void MessagesToolStripGoToPageTextBoxOnKeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter) return; //Enter key

            var pageCount = GetMessageViewerPageAndRowCount(out _);

            if (int.TryParse(_messagesTsGoToPageTextBox.Text, out var pageNr) == false)
                return;

            // For example, with 4 pages an entry of 5 or 0 fails this check and the current page
            // stays unchanged.
            var validPageNr = pageNr >= 1 && pageNr <= pageCount;

            if (validPageNr == false)
                return;

            // The page number is 1-based and the index is 0-based; every paging handler keeps the
            // index exactly one below the page number.
            _currentMessageViewerPage = pageNr;
            _currentMessageViewerPageIndex = pageNr - 1;
            //
            BindMessageViewerPage(pageCount);
        }

        /// <summary>
        /// Moves to page 1 and rebinds the grid, passing the freshly computed page count.
        /// </summary>
        private void MessagesToolStripFirstBtnOnClick(object sender, EventArgs e)
        {
            var pageCount = GetMessageViewerPageAndRowCount(out _);

            _currentMessageViewerPage = 1;
            _currentMessageViewerPageIndex = 0;
            //
            BindMessageViewerPage(pageCount);
        }

        /// <summary>
        /// Advances one page and wraps from the last page to the first. For example, with 5 pages,
        /// page 5 goes to page 1 and index 0.
        /// </summary>
        private void MessagesToolStripNextBtnOnClick(object sender, EventArgs e)
        {
            var pageCount = GetMessageViewerPageAndRowCount(out _);
            var currentPage = _currentMessageViewerPage;
            //
            if (currentPage < pageCount)
            {
                // Both counters are incremented together so that the one-apart rule between page
                // number and index still holds.
                Interlocked.Increment(ref _currentMessageViewerPage);
                Interlocked.Increment(ref _currentMessageViewerPageIndex);
            }
            else
            {
                _currentMessageViewerPage = 1;
                _currentMessageViewerPageIndex = 0;
            }
            BindMessageViewerPage(pageCount);
        }

        /// <summary>
        /// Goes back one page and wraps from the first page to the last. For example, with 5 pages,
        /// page 1 goes to page 5 and index 4.
        /// </summary>
        private void MessagesToolStripPreviousBtnOnClick(object sender, EventArgs e)
        {
            var pageCount = GetMessageViewerPageAndRowCount(out _);
            var currentPage = _currentMessageViewerPage;
            
            if (currentPage > 1)
            {
                Interlocked.Decrement(ref _currentMessageViewerPage);
                Interlocked.Decrement(ref _currentMessageViewerPageIndex);
            }
            else
            {
                _currentMessageViewerPage = pageCount;
                _currentMessageViewerPageIndex = pageCount - 1;
            }

            BindMessageViewerPage(pageCount);
        }

        /// <summary>
        /// Moves to the last page, with the index set to one less than the page count.
        /// </summary>
        private void MessagesToolStripLastBtnOnClick(object sender, EventArgs e)
        {
            var pageCount = GetMessageViewerPageAndRowCount(out _);

            _currentMessageViewerPage = pageCount;
            _currentMessageViewerPageIndex = pageCount - 1;
            //
            BindMessageViewerPage(pageCount);
        }

        /// <summary>
        /// Opens a clicked link from the documentation text box with Process.Start; any failure is
        /// shown in the status box and logged instead of being thrown.
        /// </summary>
        private void RichTextBoxDocumentationLinkClicked(object sender, LinkClickedEventArgs e)
        {
            try
            {
                Process.Start(e.LinkText);
            }
            catch (Exception someException)
            {
                ArcStateItems._msgs = someException.Message;
                PopulateStatusTextBox(ArcStateItems._msgs, true);
                Log.LogWrite(ArcStateItems._msgs);
            }
        }

        /// <summary>
        /// Flags a blank username with an ErrorProvider message, a status bar message and a tinted
        /// background; any non-empty text, including spaces, clears both marks.
        /// </summary>
        private void TxtUserNameValidated(object sender, EventArgs e)
        {
            var control = (Control)sender;
            if (txtUserName.Text.Length.Equals(0))
            {
                _errProvider.SetError(control, Properties.Resources.RES_UserNameNotProvided);
                toolStripStatusLabel.Text =
                    string.Format(Properties.Resources.RES_ErrorUserNameNotProvided);
                //
                txtUserName.BackColor = Color.MistyRose;
                Log.LogWrite(
                    $"Username was left blank. {MethodBase.GetCurrentMethod().Name}()...");
                return;
            }

            _errProvider.SetError(control, "");
            txtUserName.BackColor = Color.White;
        }

        /// <summary>
        /// Same rule as the username check, applied to the password box; the status bar shows the
        /// password-not-provided resource.
        /// </summary>
        private void TxtPasswordValidated(object sender, EventArgs e)
        {
            var control = (Control)sender;
            if (txtPassword.Text.Length.Equals(0))
            {
                _errProvider.SetError(control, Properties.Resources.RES_PasswordNotProvided);
                toolStripStatusLabel.Text =
                    string.Format(Properties.Resources.RES_PasswordNotProvided);
                //
                txtPassword.BackColor = Color.MistyRose;
                Log.LogWrite(
                    $"Password was left blank. {MethodBase.GetCurrentMethod().Name}()...");
                return;
            }

            _errProvider.SetError(control, "");
            txtPassword.BackColor = Color.White;
        }

        /// <summary>
        /// Returns true only when both fields are filled and the web service confirms the
        /// credentials. Any other outcome returns false and moves the user to the tab that needs
        /// fixing, and a call failure does so after marking the URL field.
        /// </summary>
        private bool Authenticate()
        {
            bool retVal;

            try
            {
                txtWebServiceURL.BackColor = Color.White;
                //
                if (Controls.Find("tabControlISOWriter", true).FirstOrDefault() is not TabControl tabControl)
                {
                    Log.LogWrite(
                        $"Critical error.  Application could not find critical component by name ('tabControlISOWriter'). {MethodBase.GetCurrentMethod().Name}()...");
                    return false;
                }
                //
                if (txtPassword.Text.Length.Equals(0) || txtUserName.Text.Length.Equals(0))
                {
                    //
                    if (txtPassword.Text.Length.Equals(0))
                    {
                        _errProvider.SetError(txtPassword,
                            Properties.Resources.RES_PasswordNotProvided);
                        toolStripStatusLabel.Text =
                            string.Format(Properties.Resources.RES_PasswordNotProvided);
                        //
                        txtPassword.BackColor = Color.MistyRose;
                        Log.LogWrite(
                            $"Password was left blank. {MethodBase.GetCurrentMethod().Name}()...");
                    }

                    if (txtUserName.Text.Length.Equals(0))
                    {
                        _errProvider.SetError(txtUserName,
                            Properties.Resources.RES_UserNameNotProvided);
                        toolStripStatusLabel.Text =
                            string.Format(Properties.Resources.RES_ErrorUserNameNotProvided);
                        //
                        txtUserName.BackColor = Color.MistyRose;
                        Log.LogWrite(
                            $"Username was left blank. {MethodBase.GetCurrentMethod().Name}()...");
                    }

                    // This loop ends on its first pass, so it just selects the first tab page.
                    foreach (TabPage control in tabControl.TabPages)
                    {
                        {
                            Log.LogWrite(
                                $"Navigating to Properties tab. {MethodBase.GetCurrentMethod().Name}()...");
                            tabControl.SelectedTab = control;
                            break;
                        }
                    }

                    return false;
                }

                bool credentialsValid;
                //
                try
                {
                    Log.LogWrite(
                        $"Checking CallRecorder WebService URL. {MethodBase.GetCurrentMethod().Name}()...");
                    Log.LogWrite(
                        $"Checking Username and Password authentication. {MethodBase.GetCurrentMethod().Name}()...");

                    // An exception from this call is treated as an unreachable or wrong service
                    // URL, not as bad credentials.
                    credentialsValid = ClassicArchiveWS.VerifyCredentials(txtUserName.Text, txtPassword.Text);


                }
                catch (Exception)
                {
                    Log.LogWrite(
                        $"CallRecorder webservice URL is invalid or inaccessible. {MethodBase.GetCurrentMethod().Name}()...");
                    //
                    var tabCounter = 0;
                    // Counts tab pages and selects the one at position 1, the second tab.
                    foreach (TabPage control in tabControl.TabPages)
                    {
                        if (tabCounter == 1)
                        {
                            Log.LogWrite(
                                $"Navigating to Configuration tab. {MethodBase.GetCurrentMethod().Name}()...");
                            //
                            tabControl.SelectedTab = control;
                            break;
                        }

                        tabCounter++;
                    }

                    //
                    txtWebServiceURL.BackColor = Color.MistyRose;
                    toolStripStatusLabel.Text = Properties.Resources.RES_ErrorWebServiceURLNotProvided;
                    return false;
                }

                // Counted only after the service answered, so calls that throw never count. The
                // counter is increased before the result is checked: after ten failed calls in a
                // row, the eleventh exits the application even if its credentials are valid.
                _authenticationAttempts++;
                if (_authenticationAttempts > 10)
                {
                    Log.LogWrite(
                        $"More than 10 attempts with an invalid Username and Password combination.  Closing application. {MethodBase.GetCurrentMethod().Name}()...");
                    Application.Exit();
                    return false;
                }

                if (credentialsValid)
                {
                    Log.LogWrite(
                        $"User is authenticated. {MethodBase.GetCurrentMethod().Name}()...");
                    // A successful login resets the attempt counter.
                    _authenticationAttempts = 0;
                    toolStripStatusLabel.Text = "";
                    return true;
                }

                Log.LogWrite(
                    $"User is not authenticated. {MethodBase.GetCurrentMethod().Name}()...");
                //
                foreach (TabPage control in tabControl.TabPages)
                {
                    {
                        Log.LogWrite(
                            $"Navigating to properties tab. {MethodBase.GetCurrentMethod().Name}()...");
                        tabControl.SelectedTab = control;
                        break;
                    }
                }

                // Both fields are tinted because the service does not say which of the two was
                // wrong.
                txtUserName.BackColor = Color.MistyRose;
                txtPassword.BackColor = Color.MistyRose;
                //
                toolStripStatusLabel.Text = Properties.Resources.RES_ErrorNotAuthenticated;
                retVal = false;
            }
            catch (Exception err)
            {
                Log.LogWrite(
                    $"Error during authentication {CreateExceptionDetailMessage(err)}. {MethodBase.GetCurrentMethod().Name}()...");
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Checks that the start date and time are not after the end date and time, and that the
        /// date span is within _archiveNumberOfDaysLimit days. Each error goes on the control that
        /// needs changing.
        /// </summary>
        private void DtpStartDateValidated(object sender, EventArgs e)
        {
            Control ctrlStartDate = dtpStartDate;
            Control ctrlStartTime = dtpStartTime;
            var startDateTime = SetDate(dtpStartDate, dtpStartTime);
            var endDateTime = SetDate(dtpEndDate, dtpEndTime);
            var validStartEndDate = true;
            //
            if (startDateTime.Ticks > endDateTime.Ticks)
            {
                // When the combined start is later, a later start date puts the error on the date
                // picker. Otherwise the dates are equal and the times are at fault, so the error
                // goes on the time picker.
                if (dtpStartDate.Value > dtpEndDate.Value)
                {
                    _errProvider.SetError(ctrlStartDate,
                        Properties.Resources.RES_StartDateGreaterThanEndDate);
                }
                else
                {
                    _errProvider.SetError(ctrlStartTime,
                        Properties.Resources.RES_StartTimeGreaterThanEndTime);
                }

                validStartEndDate = false;
            }

            if (validStartEndDate)
            {
                // Whole days between the two picker values are compared with the limit. For
                // example, a span of 73 days with a limit of 60 gives diff 13, and the suggested
                // start is the current start plus 13 days.
                if (dtpEndDate.Value.Subtract(dtpStartDate.Value).Days >
                    ArcStateItems._archiveNumberOfDaysLimit)
                {
                    var diff =
                        dtpEndDate.Value.Subtract(dtpStartDate.Value).Days -
                        ArcStateItems._archiveNumberOfDaysLimit;
                    var suggestedStartDate = dtpStartDate.Value.AddDays(diff);
                    _errProvider.SetError(ctrlStartDate, string.Format(
                        Properties.Resources.RES_Search_Date_Range_Greater_Than_Max,
                        ArcStateItems._archiveNumberOfDaysLimit, suggestedStartDate));
                    validStartEndDate = false;
                }
            }

            if (validStartEndDate)
            {
                // Both errors are cleared only when both checks pass; a failed check leaves any
                // earlier error on the other control in place.
                _errProvider.SetError(ctrlStartDate, "");
                _errProvider.SetError(ctrlStartTime, "");
            }
        }

        private void DtpStartTimeValidated(object sender, EventArgs e)
        {
            // The start time and both end pickers reuse the start-date check, which reads all four
            // pickers itself and ignores the sender.
            DtpStartDateValidated(this, e);
        }

        private void DtpEndDateValidated(object sender, EventArgs e)
        {
            DtpStartDateValidated(this, e);
        }

        private void DtpEndTimeValidated(object sender, EventArgs e)
        {
            DtpStartDateValidated(this, e);
        }

        /// <summary>
        /// Requires a non-empty output location; any text clears the error, and no path check is
        /// done.
        /// </summary>
        private void TxtOutputLocationValidated(object sender, EventArgs e)
        {
            var control = (Control)sender;
            if (txtOutputLocation.Text.Length.Equals(0))
            {
                _errProvider.SetError(control, Properties.Resources.RES_OutputLocationNotProvided);
                return;
            }

            _errProvider.SetError(control, "");
        }

        /// <summary>
        /// Flags an empty volume label and a label whose length equals MaxLength plus one; every
        /// other label clears the error.
        /// </summary>
        private void TxtMediaVolumeNameValidated(object sender, EventArgs e)
        {
            var control = (Control)sender;
            //
            if (txtMediaVolumeName.Text.Length.Equals(0))
            {
                _errProvider.SetError(control,
                    Properties.Resources.RES_OutputVolumeLabelNotProvided);
                return;
            }

            if (txtMediaVolumeName.Text.Length.Equals(txtMediaVolumeName.MaxLength + 1))
            {
                _errProvider.SetError(control,
                    Properties.Resources.RES_OutputVolumeLabelExceedsMaxLength);
                return;
            }

            _errProvider.SetError(control, "");
        }

        /// <summary>
        /// Only checks that the URL box is not empty; whether the URL works is tested in
        /// Authenticate.
        /// </summary>
        private void TxtWebServiceURLValidated(object sender, EventArgs e)
        {
            var control = (Control)sender;
            if (txtWebServiceURL.Text.Length.Equals(0))
            {
                _errProvider.SetError(control, Properties.Resources.RES_WebServiceURLNotProvided);
                return;
            }

            _errProvider.SetError(control, "");
        }

        /// <summary>
        /// A non-empty layout directory is further tested by UserDirectoryLocalDirectoryMisMatch; a
        /// true result sets the invalid-path message, and false clears the error.
        /// </summary>
        private void TxtISODirectoryLayoutValidated(object sender, EventArgs e)
        {
            var control = (Control)sender;
            if (txtISODirectoryLayout.Text.Length.Equals(0))
            {
                _errProvider.SetError(control,
                    Properties.Resources.RES_ISODirectoryLayoutNotProvided);
                return;
            }

            _errProvider.SetError(control,
                UserDirectoryLocalDirectoryMisMatch(txtISODirectoryLayout.Text)
                    ? Properties.Resources.SRIPArchiveClientForm_ValidateConfigPage_ISO_Directory_Given_Is_Not_Valid_Path_
                    : "");
        }

        private void TxtISOFileReaderOutputDirValidated(object sender, EventArgs e)
        {
            var control = (Control)sender;
            if (txtISOFileReaderOutputDir.Text.Length.Equals(0))
            {
                _errProvider.SetError(control,
                    Properties.Resources.SRIPArchiveClientForm_txtISOFileReaderOutputDir_Validated_An_Output_Directory_For_Viewer_Was_Not_Provided_);
                return;
            }

            _errProvider.SetError(control,
                UserDirectoryLocalDirectoryMisMatch(txtISODirectoryLayout.Text)
                    ? Properties.Resources.SRIPArchiveClientForm_ValidateConfigPage_ISO_Directory_Given_Is_Not_Valid_Path_
                    : "");
        }

        private void ChkBoxIncludeArchivedCallsCheckedChanged(object sender, EventArgs e)
        {
            ArcStateItems._includeArchivedCalls = chkBoxIncludeArchivedCalls.Checked;
        }

        /// <summary>
        /// CheckedChanged fires both for the radio that gains the check and for the one that loses
        /// it; the guard lets only the newly checked option write its settings.
        /// </summary>
        private void RadioBtnOtherCheckedChanged(object sender, EventArgs e)
        {
            if (radioBtnOther.Checked)
            {
                ArcStateItems._udfFileSystemRequired = true;
                // Selecting this option turns the UDF flag on and stores this format size; the
                // other two options turn the flag off.
                ArcStateItems._formatFileSize = 9126805504;
            }
        }

        private void RadioBtnDvdCheckedChanged(object sender, EventArgs e)
        {
            if (radioBtnDVD.Checked)
            {
                ArcStateItems._udfFileSystemRequired = false;
                ArcStateItems._formatFileSize = 5042392268;
            }
        }

        private void RadioBtnCDCheckedChanged(object sender, EventArgs e)
        {
            if (radioBtnCD.Checked)
            {
                ArcStateItems._udfFileSystemRequired = false;
                ArcStateItems._formatFileSize = 731906048;
            }
        }

        /// <summary>
        /// Enter in the file box starts a load through the load button's handler, but only while
        /// that button is enabled.
        /// </summary>
        private void TxtISOFileKeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter && btnISOFileLoad.Enabled)
            {
                //Trigger the same event handler as clicking the Search button
                BtnISOFileLoadClick(this, e);
            }
        }

        /// <summary>
        /// Stores the concurrent download count and sets the connection count to three times that,
        /// capped at 12. For example, 3 files give 9 connections and 5 files give 12.
        /// </summary>
        private void NudMultiFileDownloadValueChanged(object sender, EventArgs e)
        {
            ArcStateItems._maxNumberOfFilesToDownloadConcurrently = int.Parse(
                nudConcurrentFileDownload.Value.ToString(CultureInfo.InvariantCulture));
            //
            if (12 <
                ArcStateItems._maxNumberOfFilesToDownloadConcurrently * 3)
            {
                // Setting nudConnections.Value raises its ValueChanged event, which copies the new
                // count into _numberOfCPUConnections.
                nudConnections.Value = 12;
            }
            else
            {
                nudConnections.Value =
                    (decimal)(ArcStateItems._maxNumberOfFilesToDownloadConcurrently * 3);
            }

            Log.LogWrite(
                $"Max number of files to download concurrently: {ArcStateItems._maxNumberOfFilesToDownloadConcurrently}");
        }

        private void NudNumberOfCPUsValueChanged(object sender, EventArgs e)
        {
            // The decimal value is formatted with the invariant culture before int.Parse, so the
            // current locale does not affect the text.
            ArcStateItems._numberOfCPUs =
                int.Parse(nudNumberOfCPUs.Value.ToString(CultureInfo.InvariantCulture));
            Log.LogWrite($"Number of CPU's: {ArcStateItems._numberOfCPUs}");
        }

        private void NudConnectionsValueChanged(object sender, EventArgs e)
        {
            ArcStateItems._numberOfCPUConnections =
                int.Parse(nudConnections.Value.ToString(CultureInfo.InvariantCulture));
            Log.LogWrite(
                $"Number of CPU connections: {ArcStateItems._numberOfCPUConnections}");
        }

        /// <summary>
        /// Keeping downloaded files and skipping the ISO image are linked: when the keep-files box
        /// is cleared, the skip-ISO box is cleared too.
        /// </summary>
        private void ChkBoxDoNotDeleteDownloadedFilesCheckedChanged(object sender, EventArgs e)
        {
            ArcStateItems._doNotDeleteDownloadedFiles = chkBoxDoNotDeleteDownloadedFiles.Checked;
            if (ArcStateItems._doNotDeleteDownloadedFiles == false)
            {
                chkBoxDoNotCreateISOImage.Checked = false;
            }
        }
        
        private void ChkBoxDoNotDownloadVideoFilesCheckedChanged(object sender, EventArgs e)
        {
            // The zip and srf options are hidden when screen recordings are not downloaded. Their
            // checked states are restored from _screenRecordingDownloadZip so exactly one of them
            // shows as selected.
            ArcStateItems._doNotDownloadScreenRecordingFiles = chkBoxDoNotDownloadScreenRecordingFiles.Checked;

            screenRecordingOptionsZip.Visible = !chkBoxDoNotDownloadScreenRecordingFiles.Checked;
            screenRecordingOptionsZip.Checked = ArcStateItems._screenRecordingDownloadZip;

            screenRecordingOptionsSrf.Visible = !chkBoxDoNotDownloadScreenRecordingFiles.Checked;
            screenRecordingOptionsSrf.Checked = !ArcStateItems._screenRecordingDownloadZip;
        }

        private void RadioScreenRecordingOptionsZipCheckedChanged(object sender, System.EventArgs e)
        {
            ArcStateItems._screenRecordingDownloadZip = screenRecordingOptionsZip.Checked;
        }

        private void RadioScreenRecordingOptionsSrfCheckedChanged(object sender, System.EventArgs e)
        {
            // Both screen recording radios write the same flag, from opposite sides, so either one
            // keeps it in step with the selection.
            ArcStateItems._screenRecordingDownloadZip = !screenRecordingOptionsSrf.Checked;
        }

        private void ChkBoxDoNotDownloadedVideoCallFilesCheckedChanged(object sender, EventArgs e)
        {
            ArcStateItems._doNotDownloadVideoCallZipFiles = chkBoxDoNotDownloadedVideoCallFiles.Checked;
        }

        private void ChkBoxUpdateArchiveTablesCheckedChanged(object sender, EventArgs e)
        {
            ArcStateItems._doNotUpdateArchiveDbTables = chkBoxDoNotUpdateArchiveTables.Checked;
        }

        /// <summary>
        /// Skipping the ISO image forces both the skip-table-update and keep-files boxes on, and
        /// disables the table box while ISO creation is off. Turning ISO creation back on only
        /// re-enables the table box and leaves both checks as they are.
        /// </summary>
        private void ChkBoxCreateISOImageCheckedChanged(object sender, EventArgs e)
        {
            ArcStateItems._doNotCreateISOImage = chkBoxDoNotCreateISOImage.Checked;
            chkBoxDoNotUpdateArchiveTables.Enabled = !ArcStateItems._doNotCreateISOImage;
            //
            if (ArcStateItems._doNotCreateISOImage)
            {
                chkBoxDoNotUpdateArchiveTables.Checked = true;
                chkBoxDoNotDeleteDownloadedFiles.Checked = true;
            }
        }

        private void ChkBoxDoNotIncludeFilesWithoutMD5CheckedChanged(object sender, EventArgs e)
        {
            ArcStateItems._doNotIncludeFilesWithoutMD5 =
                chkBoxDoNotIncludeFilesWithoutMD5.Checked;
        }

        /// <summary>
        /// Stores the chosen time zone. When a file can be loaded, it rebuilds the media viewer,
        /// repopulates the message viewer on a background worker and waits for that to finish
        /// before it reloads the current message page.
        /// </summary>
        private void ComboBoxTimeZoneListSelectedIndexChanged(object sender, EventArgs e)
        {
            //
            Log.LogWrite($"Enter {MethodBase.GetCurrentMethod().Name}()...");
            try
            {
                //
                ArcStateItems._currentTimeZoneSelected = comboBoxTimeZoneList.SelectedItem.ToString();
                Cursor.Current = Cursors.WaitCursor;
                //
                if (btnISOFileLoad.Enabled)
                {
                    PopulateMediaViewerPage();
                    //
                    ArcStateItems.AutoEventPopulateMessageViewerTab.Reset();
                    DisableControls(true);
                    SuspendMessageViewerGridBindings();
                    _bgWorkerPopulatesMessageViewerTab.RunWorkerAsync();
                    //
                    Log.LogWrite("Begin waiting for PopulateMessageViewerPage() to complete...");
                    // Blocks the UI thread, so the wait depends on the worker signalling the event
                    // from code that does not need the UI thread.
                    ArcStateItems.AutoEventPopulateMessageViewerTab.WaitOne();
                    Log.LogWrite($"Did we create any user message xml files? {_foundUserMessagesXml}");
                    //
                    if (_foundUserMessagesXml)
                    {
                        ReloadCurrentMessageViewerPage();
                    }
                }
            }
            finally
            {
                Log.LogWrite("Ready to enable controls...");
                // Runs in finally, so controls are re-enabled and the cursor is restored even when
                // nothing was reloaded or an exception was thrown.
                DisableControls(false);
                PopulateStatusTextBox(Properties.Resources.RES_ControlsEnabled, true);
                Cursor.Current = Cursors.Default;

                Log.LogWrite(
                    $"Exit {MethodBase.GetCurrentMethod().Name}()...");
            }
        }

        /// <summary>
        /// Applies a "like" row filter on the column chosen in the combo box. It recounts selected
        /// rows when select-all is on, and enables Select All only while the grid shows more than
        /// one row.
        /// </summary>
        private void ToolStripTextBoxFilterTextChanged(object sender, EventArgs e)
        {
            if (_recordedCallsBindingSource
                .List is DataView dv)
            {
                var dataPropertyName = MediaViewerSearchFieldData[toolStripComboBoxColumnNames.SelectedIndex]
                    .DataPropertyName;
                var filterText = EscapeRowFilterLikeValue(toolStripTextBoxFilter.Text);
                // The filter matches the escaped text anywhere in the column's values because it
                // sits between two % wildcards.
                dv.RowFilter = dataPropertyName+" like '%"+ filterText +"%'";
            }

            if (ArcStateItems._selectAllRows)
            {
                // With select-all on, the selected count becomes one less than the grid's row
                // count after filtering.
                _nrOfRowsSelected = _dgISOContentView.Rows.Count - 1;
            }

            btnSelectAll.Enabled = _dgISOContentView.Rows.Count > 1;
        }

        /// <summary>
        /// Makes user text literal inside a DataView LIKE pattern: *, %, [ and ] are wrapped in
        /// brackets and a single quote is doubled. For example, "50%" becomes "50[%]" and "it's"
        /// becomes "it''s". Null input gives an empty string.
        /// </summary>
        private static string EscapeRowFilterLikeValue(string value)
        {
            var escaped = new StringBuilder();
            foreach (var c in value ?? string.Empty)
            {
                if (c == '*' || c == '%' || c == '[' || c == ']')
                    escaped.Append('[').Append(c).Append(']');
                else if (c == '\'')
                    escaped.Append("''");
                else
                    escaped.Append(c);
            }
            return escaped.ToString();
        }

        private void DgISOContentViewDragDrop(object sender, DragEventArgs e)
        {
            // Only the first dropped file is used; it is put in the file box and loaded at once if
            // loading is allowed.
            if (e.Data.GetData(DataFormats.FileDrop) is Array array
                && array.Length > 0)
            {
                var arcFileName = array.GetValue(0) as string;
                txtISOFile.Text = arcFileName;

                if (btnISOFileLoad.Enabled)
                {
                    //Trigger the same event handler as clicking the Search button
                    BtnISOFileLoadClick(this, e);
                }
            }
        }

        private void DgISOContentViewDragEnter(object sender, DragEventArgs e)
        {
            // Shows a copy cursor only for dropped files that pass ValidISOContentViewerFile; the
            // None effect makes Windows Forms skip the drop for anything else.
            e.Effect =  e.Data.GetDataPresent(DataFormats.FileDrop) && ValidISOContentViewerFile(e)
                ? DragDropEffects.Copy : DragDropEffects.None;
        }
        
        /// <summary>
        /// The button's text doubles as the toggle state. Text equal to _strSelectAll turns
        /// selection of all rows on and changes the text to _strSelectNone, and any other text
        /// turns it off.
        /// </summary>
        private void BtnSelectAllClick(object sender, EventArgs e)
        {
            var text = btnSelectAll.Text;
            if(text.Equals(ArcStateItems._strSelectAll))
            {
                btnSelectAll.Text = ArcStateItems._strSelectNone;
                ArcStateItems._selectAllRows = true;
            }
            else
            {
                btnSelectAll.Text = ArcStateItems._strSelectAll;
                ArcStateItems._selectAllRows = false;
            }

            // The media viewer is rebuilt so that the new select-all state is applied to the rows,
            // then any pending cell edit is refreshed.
            PopulateMediaViewerPage();
            _dgISOContentView.RefreshEdit();
        }
    }
}
