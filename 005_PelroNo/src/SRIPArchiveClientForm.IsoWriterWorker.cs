/*
 * Fills an image repository with files and folders, then writes its contents to an ISO 9660 image
 * on a BackgroundWorker and walks through each repository in a list in turn. RunISOWriterProcessor
 * starts the worker. BgWorkerISOWriterDoWork waits for the previous phase to signal, loads the
 * repository into a DiscUtils CDBuilder under a shared lock, and hands the builder to a
 * thread-pool thread that writes the file. The worker then waits until that thread signals before
 * it returns. BgWorkerISOWriterRunWorkerCompleted reports the outcome and then either moves on to
 * the next repository or finishes the run. All coordination goes through wait handles, flags and
 * locks held on ArcStateItems, so the order in which events are reset and set matters.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using DiscUtils.Iso9660;

using IMAPI2.Interop;


using PelroNo.Properties;

namespace PelroNo
{
    public partial class SRIPArchiveClientForm : Form
    {
        #region ISO Repository Population

        /// <summary>
        /// Completion handler for an asynchronous download. It checks Error before Cancelled, so a
        /// download that has both is logged as an error, and e.UserState is logged as whatever
        /// token the caller passed in.
        /// </summary>
        private static void AwcDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));
            try
            {
                if (e.Error != null)
                {
                    Log.LogWrite(string.Format("Error downloading {0}: {1}", e.UserState, e.Error));
                }
                else if (e.Cancelled)
                {
                    Log.LogWrite(string.Format("Download of {0} cancelled.", e.UserState));
                }
                else
                {
                    Log.LogWrite(string.Format("Successfully downloaded {0}", e.UserState));
                }
            }
            catch (Exception ex)
            {
                Log.LogWrite(ErrorMessageString(ex));
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(stopWatch)));
                // Set in finally so that a thread waiting on a download is released on success,
                // error and cancellation alike, and also when logging throws.
                ArcStateItems.AutoEventZeroByteFileDownload.Set();
            }
        }

        /// <summary>
        /// Adds one file path to the current repository. Null or empty paths and paths already
        /// listed are skipped. Exceptions are logged and not rethrown, so the caller gets no sign
        /// that the add failed.
        /// </summary>
        private void AddFileToImageRepository(string path)
        {
            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));
            try
            {
                if (string.IsNullOrEmpty(path))
                {
                    Log.LogWrite(string.Format("'{0}' is an empty string and cannot be added to ISO file image repository...", path));
                    return;
                }
                Log.LogWrite(string.Format("Attempting to add '{0}' to ISO file image repository...", path));
                // string.Equals is ordinal and case-sensitive here, so "C:\Data\a.txt" and
                // "c:\data\a.txt" are not treated as duplicates and both get added.
                if (_imageRepository.Items.Any(fileSystemInfo => fileSystemInfo.FullName.Equals(path)))
                {
                    Log.LogWrite("Found file " + path + " in an image repository list...");
                    return;
                }
                _imageRepository.AddNewFileUpdated(path);
                Log.LogWrite("Successfully selected an image repository for " + path);
            }
            catch (Exception ex)
            {
                Log.LogWrite(string.Format("Failed to add '{0}' to ISO file image repository...", path));
                Log.LogWrite(ErrorMessageString(ex));
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...", MethodBase.GetCurrentMethod().Name));
            }
        }

        /// <summary>
        /// Folder counterpart of AddFileToImageRepository. It uses the same empty-path and
        /// duplicate guards and checks against the same Items list, so a folder whose path equals a
        /// listed file's path is skipped.
        /// </summary>
        private void AddFolderToImageRepository(string path)
        {
            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));
            try
            {
                if (string.IsNullOrEmpty(path))
                {
                    Log.LogWrite(string.Format("'{0}' is an empty string and cannot be added to ISO file image repository...", path));
                    return;
                }
                Log.LogWrite(string.Format("Attempting to add '{0}' to ISO file image repository...", path));
                if (_imageRepository.Items.Any(fileSystemInfo => fileSystemInfo.FullName.Equals(path)))
                {
                    Log.LogWrite("Found folder " + path + " in an image repository list...");
                    return;
                }
                _imageRepository.AddNewFolder(path);
                Log.LogWrite("Successfully selected an image repository for " + path);
            }
            catch (Exception ex)
            {
                Log.LogWrite(string.Format("Failed to add '{0}' to ISO file image repository...", path));
                Log.LogWrite(ErrorMessageString(ex));
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...", MethodBase.GetCurrentMethod().Name));
            }
        }

        #endregion

        #region ISO Image Writer

        /// <summary>
        /// Posts the phase message and starts the ISO writer worker. RunWorkerAsync throws if the
        /// worker is already busy, and that exception is not caught here, although the finally
        /// block still logs the exit.
        /// </summary>
        private void RunISOWriterProcessor()
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));
            try
            {
                ArcStateItems._msgs = Resources.SRIPArchiveClientForm_RunISOWriterProcessor_PHASE_3_of_5_ISO_Writer_Processor;
                PopulateStatusTextBox(ArcStateItems._msgs, true);
                btnBeginAllArcProcesses.Enabled = true;
                // Returns at once: the worker thread itself blocks in BgWorkerISOWriterDoWork
                // until the critical-loop event is signalled.
                _bgWorkerISOWriter.RunWorkerAsync(txtOutputLocation.Text);
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(stopWatch)));
            }
        }

        /// <summary>
        /// Worker body for one repository. It resets the two events that later waits depend on,
        /// returns early when the repository is empty, and otherwise clears the cache and fills a
        /// CDBuilder. The finally block then waits for the pool-thread build to end. On failure it
        /// marks the run for cancellation through _cancellationISOWriter and stores the exception
        /// message in _bgWorkerErrorMsgs.
        /// </summary>
        private void BgWorkerISOWriterDoWork(object sender, DoWorkEventArgs e)
        {
            Log.LogWrite("1. WAITFOR-PHASE-2 ProcessImageRepositoryObject(): _autoEventIsoWriterCriticalLoop.WaitOne - hold XXXXXXXXXX");
            // Blocks this worker thread, not the UI thread, until the previous phase signals that
            // the ISO writer may proceed.
            ArcStateItems.AutoEventIsoWriterCriticalLoop.WaitOne();
            Log.LogWrite("2. START-PHASE-3 BgWorkerISOWriterDoWork(): _autoEventIsoWriterCriticalLoop.WaitOne - released XXXXXXXXXX");

            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));
            var localBackgroundWorker = sender as BackgroundWorker;
            // Reset before any build is queued, so the WaitOne in finally blocks until
            // BuildIsoImage or the catch block sets it again.
            ArcStateItems.AutoEventCdBuilderIsoCreationInProgress.Reset();
            // Reset so that the WaitOne in BgWorkerISOWriterRunWorkerCompleted blocks until this
            // method sets the event again on its way out.
            ArcStateItems.AutoEventIsoWriterWorking.Reset();
            ARCStateItems.ElapsedIsoCreationTime.Reset();
            ARCStateItems.ElapsedIsoCreationTime.Start();
            ArcStateItems._msgs = string.Format("Begin ISO Writer - repository item count: {0}", _imageRepository.Items.Count.ToString(CultureInfo.InvariantCulture));
            UpdateEventViewer(ArcStateItems._msgs);
            // This early return comes before the try block, so the finally block that waits on the
            // build event is skipped. The Working event is set here instead, so the completed
            // handler is not left waiting.
            if (_imageRepository.Items.Count < 1)
            {
                e.Result = null;
                ArcStateItems.AutoEventIsoWriterWorking.Set();
                return;
            }
            try
            {
                // ReSharper disable once PossibleNullReferenceException
                if (localBackgroundWorker != null)
                {
                    // A report with no user state: the progress handler only disables the start
                    // button and switches the bar to marquee, and no text is shown.
                    localBackgroundWorker.ReportProgress(0);
                }
                // In case of "unhandled exception" the clean-up folder wasn't being deleted. 
                // This added logic insures the folder is deleted before the next ISO write.
                DeleteFilesInCache();
                // Returns as soon as BuildIsoImage is queued. The image file is written on a pool
                // thread, so "Success" here means only that the files were loaded.
                CdBuilderIsoCreationProcessor(localBackgroundWorker);
                e.Result = "Success";
            }
            catch (Exception ex)
            {
                ArcStateItems.AutoEventCdBuilderIsoCreationInProgress.Set();
                ArcStateItems._msgs = ErrorMessageString(ex);
                UpdateEventViewer(ArcStateItems._msgs, EventLogEntryType.Error);
                e.Result = null;
                // The completed handler treats this flag like a cancellation: it zeroes the
                // remaining-repository count and calls WrapUpCancelledEvent.
                ArcStateItems._cancellationISOWriter = true;
                if (!e.Cancel)
                {
                    // ReSharper disable once PossibleNullReferenceException
                    if (localBackgroundWorker != null)
                    {
                        localBackgroundWorker.CancelAsync();
                    }
                }
                // The finally block later overwrites e.Cancel with CancellationPending, so this
                // assignment is not what decides the final state.
                e.Cancel = true;
                e.Result = "File Download Failure";
                ArcStateItems._bgWorkerErrorMsgs = ex.Message;
            }
            finally
            {
                // Holds this worker until BuildIsoImage signals that the pool-thread build has
                // ended. Without this wait, RunWorkerCompleted would run while the image file is
                // still being written. If CdBuilderIsoCreationProcessor throws, the catch block
                // sets this event, so the wait returns.
                ArcStateItems.AutoEventCdBuilderIsoCreationInProgress.WaitOne();
                if (localBackgroundWorker != null)
                {
                    // Overrides any earlier e.Cancel assignment. The run counts as cancelled
                    // exactly when cancellation was requested, whether by the catch block above or
                    // by other code calling CancelAsync.
                    e.Cancel = localBackgroundWorker.CancellationPending;
                }
                Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(stopWatch)));
                // Releases BgWorkerISOWriterRunWorkerCompleted, which waits on this event before
                // starting its wrap-up.
                ArcStateItems.AutoEventIsoWriterWorking.Set();
            }
        }

        /// <summary>
        /// Loads the repository into a new CDBuilder that uses the configured volume identifier,
        /// all under _createIndexNameLock. Every file that passes the in-use check goes into one
        /// destination directory taken from the layout string and is recorded in the cache. Files
        /// that fail the check are logged and left out. Progress reaches the UI as StringBuilder
        /// reports, and the builder is then handed to BuildIsoImage on the thread pool.
        /// </summary>
        private void CdBuilderIsoCreationProcessor(BackgroundWorker localBackgroundWorker)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));
            try
            {
                var strBuilder = new StringBuilder();
                var cdBuilder = new CDBuilder
                {
                    VolumeIdentifier = ArcStateItems._mediaVolumeName
                };
                bool lockTaken = false;
                object monitorObj = null;
                try
                {
                    // Monitor.Enter with a lockTaken flag means Exit runs only if the lock was
                    // really acquired. The completed handler takes the same lock while it builds
                    // the next output file name, so the two never overlap.
                    Monitor.Enter(monitorObj = ArcStateItems._createIndexNameLock, ref lockTaken);
                    // The loop runs over a list copied at this point, not over Items itself.
                    var imageRepositoryList = _imageRepository.Items.ToList();
                    // Keeps the text that starts two characters after the first ':', which skips
                    // the colon and the character after it. For example, "Layout: Disc\\Files"
                    // gives "Disc\\Files". If there is no ':', IndexOf returns -1 and the whole
                    // string from index 1 is kept ("/tmp/Files/" gives "tmp\\Files\\": the image
                    // builder separates folders with backslashes only).
                    var remainder = ArcStateItems._isoDirectoryLayout.Substring(ArcStateItems._isoDirectoryLayout.IndexOf(':') + 2).Replace('/', '\\');
                    // count is the size of that copy. When progress equals count, the final
                    // wording is chosen: with 3 files, the third file added gives progress 3,
                    // which equals count 3. If any file is skipped, progress never reaches count
                    // and the final wording does not appear.
                    var count = imageRepositoryList.Count;
                    var progress = 0;
                    foreach (var file in imageRepositoryList)
                    {
                        if (IsFileNotInUse(file))
                        {
                            var destination = remainder;
                            // The same destination path is passed on every pass through the loop,
                            // once before each file is added.
                            cdBuilder.AddDirectory(destination);
                            cdBuilder.AddFile(destination + "\\" + file.Name, file.FullName);
                            Log.LogWrite(string.Format("Added to ISO Image: '{0}' - '{1}'", destination + "\\" + file.Name, file.FullName));
                            // Records the file through StoreFileInCache. DoWork empties that cache
                            // with DeleteFilesInCache before each run.
                            StoreFileInCache(file.Name, file.FullName);
                            if (localBackgroundWorker != null)
                            {
                                Interlocked.Increment(ref progress);
                                // The format arguments are {0} files added so far, {1} total, {2}
                                // file name and {3} suffix. The suffix is empty except on the last
                                // file.
                                string prefix = count.Equals(progress) ? Resources.SRIPArchiveClientForm_CdBuilderIsoCreationProcessor_Loaded_file_on_the_ISO_image : Resources.SRIPArchiveClientForm_CdBuilderIsoCreationProcessor_Loaded_file_of_into_ISO_builder_stream;
                                string suffix = count.Equals(progress) ? Resources.SRIPArchiveClientForm_CdBuilderIsoCreationProcessor_the_ISO_builder_is_binding_these_objects_now_please_wait : "";
                                var message = string.Format(prefix, progress, count, file.Name, suffix);
                                // One StringBuilder is reused for every report. Sending a
                                // StringBuilder rather than a string makes the progress handler
                                // show the text in the status label, not in the status text box.
                                strBuilder.Clear();
                                strBuilder.Append(message);
                                localBackgroundWorker.ReportProgress(0, strBuilder);
                            }
                        }
                        else
                        {
                            Log.LogWrite("File in use - ignore: " + file);
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(monitorObj);
                    }
                }
                if (localBackgroundWorker != null)
                {
                    // A string user state routes this message to the status text box in
                    // BgWorkerISOWriterProgressChanged.
                    localBackgroundWorker.ReportProgress(0, Resources.SRIPArchiveClientForm_CdBuilderIsoCreationProcessor_All_files_loaded_into_image_structure_ready_to_start_building_ISO_image__please_wait);
                }
                // WaitCallback takes a single object, so the builder is wrapped in an array whose
                // element 0 BuildIsoImage unpacks. This call does not wait for the build.
                ThreadPool.QueueUserWorkItem(BuildIsoImage, new object[]{cdBuilder});
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(stopWatch)));
            }
        }

        /// <summary>
        /// Runs on a pool thread and writes the image to ArcStateItems._outputLocation through the
        /// blocking CDBuilder.Build. Build failures are logged and any partly written file is
        /// deleted, but nothing is rethrown, so DoWork still reports "Success". The signal set in
        /// finally ends DoWork's wait on every path.
        /// </summary>
        private static void BuildIsoImage(object state)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));
            try
            {
                var myStateArray = state as object[];
                // This early return, like the one below, still runs the finally block, so DoWork's
                // wait ends even when the state is not what was expected.
                if (myStateArray == null)
                {
                    return;
                }
                Log.LogWrite(string.Format("BuildIsoImage Array Size: {0}", myStateArray.Length));
                var cdBuilder0 = myStateArray[0] as CDBuilder;
                if (cdBuilder0 == null)
                {
                    return;
                }
                try
                {
                    Log.LogWrite(string.Format("Begin BuildIsoImage() blocking call..."));
                    cdBuilder0.Build(ArcStateItems._outputLocation);
                    cdBuilder0 = null;
                    Log.LogWrite("Set cd builder to null...");
                }
                catch (Exception ex)
                {
                    Log.LogWrite("Error building ISO image...");
                    Log.LogWrite(ErrorMessageString(ex));
                    // Removes a partly written image so that it is not later found by the
                    // File.Exists check in WrapUpCompletedEvent and reported as created.
                    if (File.Exists(ArcStateItems._outputLocation))
                    {
                        File.Delete(ArcStateItems._outputLocation);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogWrite(ErrorMessageString(ex));
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(stopWatch)));
                ArcStateItems.AutoEventCdBuilderIsoCreationInProgress.Set();
            }
        }

        /// <summary>
        /// Treats a file as free when it can be opened for writing while sharing only write access.
        /// Any exception counts as "in use" and returns false. FileMode.Open never creates a file,
        /// so a missing, read-only or access-denied file also gives false. The stream is closed at
        /// once.
        /// </summary>
        private static bool IsFileNotInUse(FileSystemInfo file)
        {
            FileStream fileStream = null;
            try
            {
                fileStream = new FileStream(file.FullName, FileMode.Open, FileAccess.Write, FileShare.Write);
            }
            catch (Exception ex)
            {
                Log.LogWrite(ex.Message);
                return false;
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
            return true;
        }

        /// <summary>
        /// String-path overload with the same test. A null or empty path skips the open attempt and
        /// returns true, so "" counts as not in use.
        /// </summary>
        private static bool IsFileNotInUse(string fileFullName)
        {
            FileStream fileStream = null;
            try
            {
                if (!string.IsNullOrEmpty(fileFullName))
                {
                    fileStream = new FileStream(fileFullName, FileMode.Open, FileAccess.Write, FileShare.Write);
                }
            }
            catch (Exception ex)
            {
                Log.LogWrite(ex.Message);
                return false;
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
            return true;
        }

        /// <summary>
        /// Runs on the UI thread for each report. Every call disables the start button and sets the
        /// bar to marquee. A non-empty string is added to the status text box, a StringBuilder
        /// replaces the trimmed status label text, and any other user state changes nothing
        /// further. Exceptions are swallowed.
        /// </summary>
        private void BgWorkerISOWriterProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));
            try
            {
                if (e == null)
                {
                    Log.LogWrite("1. BgWorkerISOWriterProgressChanged msg: N/A");
                    return;
                }
                btnBeginAllArcProcesses.Enabled = false;
                toolStripProgressBar.Style = ProgressBarStyle.Marquee;
                var statusList = e.UserState as string;
                if (!string.IsNullOrEmpty(statusList))
                {
                    Log.LogWrite("2. BgWorkerISOWriterProgressChanged msg: " + statusList);
                    PopulateStatusTextBox(statusList, true);
                    return;
                }
                var replacementText = e.UserState as StringBuilder;
                if (replacementText != null)
                {
                    Log.LogWrite("3. BgWorkerISOWriterProgressChanged msg: " + replacementText);
                    toolStripStatusLabel.Text = replacementText.ToString().Trim();
                }
            }
            catch
            {
                // ignored
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...", MethodBase.GetCurrentMethod().Name));
            }
        }

        /// <summary>
        /// Finishes one repository and decides what comes next. A cancellation or the failure flag
        /// ends the run through WrapUpCancelledEvent. Otherwise WrapUpCompletedEvent reports the
        /// result. Then, if repositories remain, the next one is selected, given a new output name
        /// and started with ProcessImageRepositoryObject. For example, with index 2 and iterate 0,
        /// the next state is index 1 and iterate 1, then index 0 and iterate 2, after which
        /// FinalCallToUpdateViewerContent runs.
        /// </summary>
        private void BgWorkerISOWriterRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            btnBeginAllArcProcesses.Enabled = true;

            Log.LogWrite("1. ENDING-PHASE-3a BgWorkerISOWriterDoWork(): _autoEventIsoWriterWorking.WaitOne - hold XXXXXXXXXX");
            // DoWork sets this event on its return paths before this handler runs, so this wait on
            // the UI thread normally returns at once.
            ArcStateItems.AutoEventIsoWriterWorking.WaitOne();
            Log.LogWrite("2. END-PHASE-3a BgWorkerISOWriterDoWork(): _autoEventIsoWriterWorking.WaitOne - released XXXXXXXXXX");

            Cursor.Current = Cursors.Default;
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();

            bool lockTaken;
            object fitLock = null, indexNameLock = null;

            try
            {
                Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));
                // Zeroing the remaining count here keeps a cancelled or failed run from starting
                // another repository.
                if (e.Cancelled || ArcStateItems._cancellationISOWriter)
                {
                    ArcStateItems._isoImageRepositoryIndex = 0;
                }
                ARCStateItems.TimeRemainingEstimates.Stop();
                if (e.Cancelled || ArcStateItems._cancellationISOWriter)
                {
                    WrapUpCancelledEvent();
                    return;
                }
                WrapUpCompletedEvent(e);

                try
                {
                    if (ArcStateItems._isoImageRepositoryIndex > 0)
                    {
                        Interlocked.Decrement(ref ArcStateItems._isoImageRepositoryIndex);
                        Interlocked.Increment(ref ArcStateItems._isoIterateImageRepository);
                        lockTaken = false;
                        try
                        {
                            Monitor.Enter(fitLock = ArcStateItems._verifyingContentWillFitOnImageLock, ref lockTaken);
                            // The repository swap is done under the fit-verification lock, so code
                            // that holds that lock does not see _imageRepository change partway
                            // through.
                            _imageRepository = _imageRepositoryList[ArcStateItems._isoIterateImageRepository];
                        }
                        finally
                        {
                            if (lockTaken)
                            {
                                Monitor.Exit(fitLock);
                            }
                        }
                        lockTaken = false;
                        try
                        {
                            Monitor.Enter(indexNameLock = ArcStateItems._createIndexNameLock, ref lockTaken);
                            var userName = txtUserName.Text.Replace("\\", "_");
                            txtOutputLocation.Text = CreateISOImageOutputFileName(Path.Combine(new FileInfo(txtOutputLocation.Text).DirectoryName, userName + "_"), CreateIndexTextValue(ArcStateItems._isoIterateImageRepository), false);
                        }
                        finally
                        {
                            if (lockTaken)
                            {
                                Monitor.Exit(indexNameLock);
                            }
                        }
                        ARCStateItems.TimeRemainingEstimates.Reset();
                        ARCStateItems.TimeRemainingEstimates.Start();
                        ProcessImageRepositoryObject();
                    }
                    else if (!e.Cancelled)
                    {
                        FinalCallToUpdateViewerContent();
                    }
                    else
                    {
                        ArcStateItems._msgs = Resources.SRIPArchiveClientForm_BgWorkerISOWriterRunWorkerCompleted_PHASE_5_of_5_Request_Cancelled;
                        PopulateStatusTextBox(ArcStateItems._msgs, true);
                    }
                }
                catch (Exception ex)
                {
                    UpdateEventViewer(string.Format("Error in BgWorkerISOWriterRunWorkerCompleted(): {0}", ex.Message));
                }
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(stopWatch)));
            }
        }

        /// <summary>
        /// Deletes the output file, removes the repository object with a null formatter and
        /// restores the UI in its cancelled state. File.Delete does nothing for a missing file but
        /// throws if the directory is missing, and that exception is not caught here.
        /// </summary>
        private void WrapUpCancelledEvent()
        {
            File.Delete(txtOutputLocation.Text);
            RemoveImageRepositoryObject(null);
            RestoreUI(true, true);
        }

        /// <summary>
        /// Reports one of three outcomes: cancelled, error, or a created image with its size. Only
        /// when the run succeeded with items does it update the database tables unless
        /// _doNotUpdateArchiveDbTables is set, save the settings and remove the repository object.
        /// The finally block signals and restores the UI only when no repositories remain.
        /// </summary>
        private void WrapUpCompletedEvent(RunWorkerCompletedEventArgs e)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));
            using (var formatter = e.Result != null ? e.Result as FileImage.ISOFormatter : null)
            {
                var completedSuccessfully = true;
                try
                {
                    if (e.Cancelled)
                    {
                        completedSuccessfully = false;
                        var suffix = Resources.RES_Authenticating;
                        // LastIndexOf greater than 0 means the word appears after the first
                        // character, so a match at position 0 is ignored. "Formatting" is checked
                        // before "Adding", and "Authenticating" is the default.
                        if (txtBoxStatus.Text.LastIndexOf(Resources.RES_Formatting, StringComparison.Ordinal) > 0)
                        {
                            suffix = Resources.RES_Formatting;
                        }
                        else if (txtBoxStatus.Text.LastIndexOf(Resources.RES_Adding, StringComparison.Ordinal) > 0)
                        {
                            suffix = Resources.RES_Adding;
                        }
                        var output = Resources.RES_CanceledWhileThisRecording;
                        var split = txtBoxStatus.Text.Split(new[] { '\\' });
                        // Takes the text after the last backslash in the status box. For example,
                        // a status ending in "C:\Out\disk1.iso" gives "disk1.iso", and text with
                        // no backslash is used whole.
                        ArcStateItems._msgs = string.Format(output, split[txtBoxStatus.Text.Split(new[] { '\\' }).Length - 1], suffix);
                        PopulateStatusTextBox(ArcStateItems._msgs, true);
                        UpdateEventViewer(ArcStateItems._msgs);
                        File.Delete(txtOutputLocation.Text);
                    }
                    else if (e.Error != null)
                    {
                        completedSuccessfully = false;
                        // When _cancelledCOMRunTimeError is set, _msgs keeps its earlier value,
                        // and that older message is what gets shown and logged.
                        if (!ArcStateItems._cancelledCOMRunTimeError)
                        {
                            ArcStateItems._msgs = string.Format(Resources.RES_ErrorFileSizeBytes, e.Error.Message, _imageRepository.CurrentFileProcessing, _imageRepository.CurrentFileProcessingFileSize);
                        }
                        try
                        {
                            File.Delete(txtOutputLocation.Text);
                        }
                        catch (Exception ex)
                        {
                            ArcStateItems._msgs = ErrorMessageString(ex);
                            Log.LogWrite(ArcStateItems._msgs);
                        }
                        PopulateStatusTextBox(ArcStateItems._msgs, true);
                        UpdateEventViewer(ArcStateItems._msgs);
                    }
                    // show success message
                    else if (_imageRepository.Items.Count > 0)
                    {
                        string fileName = null;
                        try
                        {
                            fileName = Path.GetFileName(txtOutputLocation.Text);
                        }
                        catch (Exception ex)
                        {

                            ArcStateItems._msgs = "File not found: " + txtOutputLocation.Text;
                            Log.LogWrite(ArcStateItems._msgs);
                            Log.LogWrite(ErrorMessageString(ex));
                        }
                        if (fileName != null && File.Exists(txtOutputLocation.Text))
                        {
                            // "#,#" groups digits, so 1234567 becomes "1,234,567", but a length of
                            // 0 formats as an empty string. The item count shown is Items.Count
                            // minus 1, the same figure InitRepository stores in
                            // ObjFileImageInfo.ItemCount.
                            ArcStateItems._msgs = string.Format(Resources.RES_CreatedFileSizeBytesElapsedTime, FormatElapsedTime(ARCStateItems.ElapsedIsoCreationTime), fileName.ToUpper(), new FileInfo(txtOutputLocation.Text).Length.ToString("#,#"), _imageRepository.Items.Count - 1);
                        }
                        else
                        {
                            completedSuccessfully = false;
                            ArcStateItems._msgs = "File not found: " + txtOutputLocation.Text;
                            Log.LogWrite(ArcStateItems._msgs);
                        }
                        PopulateStatusTextBox(ArcStateItems._msgs, true);
                        UpdateEventViewer(ArcStateItems._msgs);
                    }

                    // The database, settings and repository clean-up run only after a real success
                    // with items. Any branch above that cleared completedSuccessfully skips them.
                    if (completedSuccessfully && e.Error == null && _imageRepository.Items.Count > 0)
                    {
                        if (ArcStateItems._doNotUpdateArchiveDbTables.Equals(false))
                        {
                            UpdateTables();
                        }
                        UpdateConfigSettings();
                        RemoveImageRepositoryObject(formatter);
                    }
                }
                finally
                {
                    // _isoImageRepositoryIndex has not yet been decremented for this pass, so 0
                    // here means this was the last repository and the UI can be restored.
                    if (ArcStateItems._isoImageRepositoryIndex <= 0)
                    {
                        ArcStateItems.AutoEventRemoveImageRepositoryObject.Set();
                        RestoreUI(completedSuccessfully, e.Cancelled);
                    }
                    Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(stopWatch)));
                }
            }
        }

        /// <summary>
        /// Prepares the repository at _isoIterateImageRepository for formatting through the IMAPI2
        /// IFileSystemImage interface. It sets the file systems and volume name, copies archive
        /// metadata into ObjFileImageInfo, wires the Stop and Update events and calculates the
        /// input size. It then chooses UDF when needed, warns when the size is over the limit and
        /// checks free temp space on the output drive. It returns false for an empty repository or
        /// on any exception, which is logged.
        /// </summary>
        private bool InitRepository()
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));
            _imageRepository = _imageRepositoryList[ArcStateItems._isoIterateImageRepository];
            // ReSharper disable once UseObjectOrCollectionInitializer
            IFileSystemImage fileSystemImage = _imageRepository;
            // Returns before any configuration or event wiring, so an empty repository leaves
            // ObjFileImageInfo and the event handlers untouched.
            if (_imageRepository.Items.Count < 1)
            {
                return false;
            }
            fileSystemImage.FileSystemsToCreate = FsiFileSystems.FsiFileSystemISO9660 | FsiFileSystems.FsiFileSystemJoliet;
            fileSystemImage.VolumeName = txtMediaVolumeName.Text;
            ObjFileImageInfo.ArchiveFileName = ArcStateItems._outputLocation;
            ObjFileImageInfo.ItemCount = _imageRepository.Items.Count - 1;
            ObjFileImageInfo.ArchiveDatabaseFieldsList = ArcStateItems._dictionaryOfArchiveDatabaseTablesContent[ArcStateItems._isoIterateImageRepository];
            fileSystemImage.ChooseImageDefaultsForMediaType(IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_DISK);
            Stop += _imageRepository.CancelOp;
            Stopwatch sw;
            try
            {
                if (ObjFileImageInfo.UseObjectDates)
                {
                    _imageRepository.StartDateRange = ObjFileImageInfo.StartDateRange;
                    _imageRepository.EndDateRange = ObjFileImageInfo.EndDateRange;
                }
                _imageRepository.Update += AsyncRepositoryUpdate;
                Cursor.Current = Cursors.WaitCursor;
                ArcStateItems._msgs = string.Format(Resources.RES_CalculatingSizeFor, txtOutputLocation.Text);
                PopulateStatusTextBox(ArcStateItems._msgs, true);
                // ReSharper disable once UseObjectOrCollectionInitializer
                sw = new Stopwatch();
                sw.Start();
                try
                {
                    toolStripProgressBar.Style = ProgressBarStyle.Marquee;
                    _imageRepository.CalculateSizeBeforeFormatting();
                    // Larger images require the UDF file system
                    const long udfThresholdBytes = 5044489420L;
                    // Replaces ISO 9660 and Joliet with UDF alone, rather than adding UDF to them.
                    // This happens either above the size threshold or when _udfFileSystemRequired
                    // is set.
                    if (_imageRepository.SizeBeforeFormatting > udfThresholdBytes || ArcStateItems._udfFileSystemRequired)
                    {
                        fileSystemImage.FileSystemsToCreate = FsiFileSystems.FsiFileSystemUDF;
                    }
                    // maximum amount of space for a dual layer DVD - 8.5 GB
                    const long maxImageSizeBytes = 9126805504L;
                    if (_imageRepository.SizeBeforeFormatting > maxImageSizeBytes)
                    {
                        ArcStateItems._msgs = string.Format(Resources.SRIPArchiveClientForm_InitRepository_Warning_Image_size_bytes_exceeds_max_size, _imageRepository.SizeBeforeFormatting.ToString("#,#"), maxImageSizeBytes.ToString("#,#"));
                        PopulateStatusTextBox(ArcStateItems._msgs, true);
                        UpdateEventViewer(ArcStateItems._msgs);
                    }
                    // Builds a WMI object path from the drive letter. "D:\Images\x.iso" splits on
                    // ':' to "D" and gives win32_logicaldisk.deviceid="D:". A path with no ':'
                    // uses the whole text.
                    var queryPath = string.Format("win32_logicaldisk.deviceid=\"{0}:\"", txtOutputLocation.Text.Split(new[] { ':' })[0]);
                    VerifyTempFolderFreeSpaceAcceptableForSelectedFileImage(queryPath);
                }
                finally
                {
                    // Runs even when the size calculation or the free-space check throws, so the
                    // bar never stays in marquee.
                    toolStripProgressBar.Style = ProgressBarStyle.Continuous;
                }
                sw.Stop();
                ArcStateItems._msgs = string.Format(Resources.RES_CalculatedTotalInputFileSize, FormatElapsedTime(sw), _imageRepository.SizeBeforeFormatting.ToString("#,#"));
                PopulateStatusTextBox(ArcStateItems._msgs, true);
                UpdateEventViewer(ArcStateItems._msgs);
            }
            catch (Exception ex)
            {
                Log.LogWrite(ErrorMessageString(ex));
                return false;
            }
            finally
            {
                fileSystemImage = null;
                Cursor.Current = Cursors.Default;
                Log.LogWrite(string.Format("Exit InitRepository()...{0}", FormatElapsedTime(stopWatch)));
            }
            return true;
        }

        #endregion

        #region Message Viewer Page Worker and Associated Methods

        /// <summary>
        /// Fills the message viewer tab on a worker thread. With no BackgroundWorker sender it only
        /// sets the tab event. Otherwise a failure requests cancellation, and the final e.Cancel
        /// comes from CancellationPending. When cancelled, the tab event is set here as well as in
        /// the completed handler.
        /// </summary>
        private void BgWorkerPopulatesMessageViewerTabOnDoWork(object sender, DoWorkEventArgs e)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));
            var localBackgroundWorker = sender as BackgroundWorker;
            try
            {
                if (localBackgroundWorker != null)
                {
                    try
                    {
                        PopulateMessageViewerPage(localBackgroundWorker);
                        e.Result = "Success";
                    }
                    catch (Exception ex)
                    {
                        if (!e.Cancel)
                        {
                            localBackgroundWorker.CancelAsync();
                        }
                        e.Cancel = true;
                        e.Result = "Populate Message Viewer Error";
                        Log.LogWrite(ErrorMessageString(ex));
                    }
                    finally
                    {
                        // Overrides the e.Cancel value set in the catch block, so the result
                        // depends only on whether cancellation is pending.
                        e.Cancel = localBackgroundWorker.CancellationPending;
                        if (e.Cancel)
                        {
                            ArcStateItems.AutoEventPopulateMessageViewerTab.Set();
                        }
                    }
                }
                else
                {
                    ArcStateItems.AutoEventPopulateMessageViewerTab.Set();
                }
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(stopWatch)));
            }
        }

        /// <summary>
        /// Uses the same routing as the ISO writer progress handler: a string goes to the status
        /// text box and a StringBuilder to the status label. Unlike that handler, it leaves the
        /// button and progress bar alone.
        /// </summary>
        private void BgWorkerPopulatesMessageViewerTabOnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));
            try
            {
                if (e == null)
                {
                    Log.LogWrite("1. BgWorkerPopulateMessageViewerPageProgressChanged msg: N/A");
                    return;
                }
                var statusList = e.UserState as string;
                if (!string.IsNullOrEmpty(statusList))
                {
                    Log.LogWrite("2. BgWorkerPopulateMessageViewerPageProgressChanged msg: " + statusList);
                    PopulateStatusTextBox(statusList, true);
                    return;
                }
                var replacementText = e.UserState as StringBuilder;
                if (replacementText != null)
                {
                    Log.LogWrite("3. BgWorkerPopulateMessageViewerPageProgressChanged msg: " + replacementText);
                    toolStripStatusLabel.Text = replacementText.ToString().Trim();
                }
            }
            catch
            {
                // ignored
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...", MethodBase.GetCurrentMethod().Name));
            }
        }

        /// <summary>
        /// Sets the tab event in finally, so a thread waiting on it is released whenever the worker
        /// completes, whether it succeeded, failed or was cancelled.
        /// </summary>
        private void BgWorkerPopulatesMessageViewerTabOnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));
            try
            {
                Log.LogWrite("PopulateMessageViewerPage Completed...");
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(stopWatch)));
                ArcStateItems.AutoEventPopulateMessageViewerTab.Set();
            }
        }

        #endregion

        private void SuspendMessageViewerGridBindings()
        {
            Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));
            try
            {
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...", MethodBase.GetCurrentMethod().Name));
            }
        }
    }
}
