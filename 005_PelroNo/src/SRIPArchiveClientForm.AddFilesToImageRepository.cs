/*
 * Part of the archive client form: lookup, naming, hashing and XML helpers, plus the phase that
 * sorts downloaded files into image repositories and then hands off to the ISO writer phase.
 * RunFilesToImageRepositoryProcessor starts a BackgroundWorker whose DoWork runs
 * ParsePathsAndFileNames. That method parses audio and then message entries into the current
 * image, writes the last index file and records each image's database fields. Its finally sets
 * AutoEventCreateIsoImageRepository, which RunWorkerCompleted waits on before it reports and calls
 * ProcessImageRepositoryObject for phase 3. The steps share state through static ArcStateItems and
 * ARCStateItems fields, several of them guarded by lock objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using PelroNo.Properties;
using Message = PelroNo.ArchiveWebRefClassic.Message;

namespace PelroNo
{
    public partial class SRIPArchiveClientForm : Form
    {
        /// <summary>
        /// Returns the first list entry whose CallId equals callID. A null list, no match, or an
        /// exception during the lookup all fall through to the default object built by
        /// CreateDefaultVideCallZipFileObject, so callers always get a non-null result and can test
        /// CallId against -1 instead.
        /// </summary>
        private static VideoCallZipFile GetVideoCallZipFileByCallId(List<VideoCallZipFile> listVCZF, long callID)
        {
            var functionTimer = new Stopwatch();
            functionTimer.Start();
            Log.LogWrite(string.Format("Enter {0}()...", (System.Reflection.MethodBase.GetCurrentMethod().Name)));

            VideoCallZipFile videoCallZipFile = null;

            try
            {
                if (listVCZF != null)
                {
                    Log.LogWrite("Perform lookup for Video Zip Call object that matches the callID: " + callID);
                    // List.Find stops at the first match, so when several entries share a CallId
                    // only the earliest one in list order is returned.
                    videoCallZipFile = listVCZF.Find(i => i.CallId.Equals(callID));
                    if (videoCallZipFile == null)
                    {
                        Log.LogWrite("No Video Zip Call object found that matches the callID: " + callID);
                    }
                    else
                    {
                        Log.LogWrite("Found Video Zip Call object that matches the callID: " + callID + " Zip File: " + videoCallZipFile.DownloadFileName);
                    }
                }
                else
                {
                    Log.LogWrite("listOfVideoCallZipFiles is null...");
                }
            }
            catch (Exception ex)
            {
                string msg = ErrorMessageString(ex);
                Log.LogWrite(msg);
            }
            finally
            {
                // The exit line prints the elapsed time as hours, minutes, seconds and
                // Milliseconds/10 padded to four digits. For 2.345 s this reads 00:00:02.0034.
                var ts = functionTimer.Elapsed;
                Log.LogWrite(string.Format("Exit {1}()... {0}",
                    String.Format("{0:00}:{1:00}:{2:00}.{3:0000}",
                        ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds/10), (System.Reflection.MethodBase.GetCurrentMethod().Name)));
            }

            // Substitutes the sentinel object whenever no match was stored, including after a
            // caught exception.
            return videoCallZipFile ?? CreateDefaultVideCallZipFileObject();
        }

        /// <summary>
        /// Sentinel for "no zip file": CallId -1 and empty name and location strings, never null.
        /// </summary>
        private static VideoCallZipFile CreateDefaultVideCallZipFileObject()
        {
            return new VideoCallZipFile
                       {
                           CallId = -1,
                           DownloadFileName = string.Empty,
                           ZipFileLocation = string.Empty
                       };
        }

        /// <summary>
        /// Builds the full ISO path as outputLocationPath + timestamp [+ "_" + seq] [+ "_"] + base
        /// name + ".iso". Colons are removed and every '-' becomes '_'. With setDate false it
        /// reuses the timestamp held from the previous call, so sequenced images of one run share a
        /// timestamp. The loop repeats until it finds a name that does not exist on disk.
        /// </summary>
        private static string CreateISOImageOutputFileName(string outputLocationPath, string seq, bool setDate)
        {
            string result;

            while (true)
            {
                // Re-read on each pass so a retry starts again from the configured name.
                var locOutputISOFileName = ArcStateItems._outputISOFileName;
                // Ensure one output file extension only
                if (ArcStateItems._outputISOFileName.IndexOf('.') > 0)
                {
                    locOutputISOFileName = ArcStateItems._outputISOFileName.Remove(
                        ArcStateItems._outputISOFileName.IndexOf('.'));
                }

                locOutputISOFileName = locOutputISOFileName + ".iso";

                // Hold the outputISOFileName datetime value between runs...
                var locHoldDateTimeForName = setDate ? DateTime.Now : ArcStateItems._holdDateTimeForName;
                // The "s" format gives yyyy-MM-ddTHH:mm:ss. Removing ':' and then replacing '-'
                // gives yyyy_MM_ddTHHmmss. With seq "2" and base "Archive" the name is
                // yyyy_MM_ddTHHmmss_2_Archive.iso. The '-' replacement also applies to the base
                // name, and an empty configured name yields just the timestamp plus ".iso".
                result =
                    (($"{locHoldDateTimeForName:s}" + (string.IsNullOrEmpty(seq) ? "" : "_" + seq) +
                      (string.IsNullOrEmpty(ArcStateItems._outputISOFileName) ? "" : "_")).Replace(":",
                        string.Empty) + locOutputISOFileName).Replace('-', '_');
                // Plain concatenation: outputLocationPath must already end with a directory
                // separator or the timestamp merges into the last folder name.
                result = outputLocationPath + result;

                // If the file exists, rebuild the location and names with a unique datetime, else just return the values...
                if (new FileInfo(result).Exists)
                {
                    setDate = true;
                    continue;
                }

                // The timestamp is stored only once a free name is found, so the next call with
                // setDate false reuses exactly the value that went into this file name.
                ArcStateItems._holdDateTimeForName = locHoldDateTimeForName;
                break;
            }

            return result;
        }

        /// <summary>
        /// Returns the MD5 of the file's bytes as uppercase hex. If the file does not exist or
        /// reading fails, it returns an empty string, and a failure is only logged.
        /// FileShare.ReadWrite lets it open a file another process still holds open for writing.
        /// </summary>
        private static string ComputeMD5Hash(string file)
        {
            var functionTimer = new Stopwatch();
            functionTimer.Start();
            Log.LogWrite(string.Format("Enter {0}()...", (System.Reflection.MethodBase.GetCurrentMethod().Name)));
            Log.LogWrite(string.Format("Computing hash for: {0}", file));

            var hash = string.Empty;

            try
            {
                if (File.Exists(file))
                {
                    using (var md5 = System.Security.Cryptography.MD5.Create())
                    {
                        using (Stream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            var fileBytes = md5.ComputeHash(stream);
                            var sb = new StringBuilder();
                            foreach (var b in fileBytes)
                            {
                                // "X2" writes each byte as two uppercase hex digits, so the
                                // 16-byte MD5 digest becomes a 32-character string.
                                sb.Append(b.ToString("X2"));
                            }
                            hash = sb.ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogWrite(string.Format("Error trying to compute hash for {0}", file));
                Log.LogWrite(ErrorMessageString(ex));
            }
            finally
            {
                var ts = functionTimer.Elapsed;
                Log.LogWrite(string.Format("Exit {1}()...{0}",
                    String.Format("{0:00}:{1:00}:{2:00}.{3:0000}",
                        ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds / 10), (System.Reflection.MethodBase.GetCurrentMethod().Name)));
            }

            return hash;
        }

        /// <summary>
        /// Writes the items as an XML data table with embedded schema into the parent folder of
        /// _isoDirectoryLayout. A null or empty list writes nothing, and so does a missing folder.
        /// The finally still logs the exit on those early returns. Exceptions are not caught here.
        /// </summary>
        private static void CreateXmlFromIEnumerable<T>(IList<T> items, string xmlOutputFile)
        {
            Log.LogWrite(string.Format("Enter {0}()...", (System.Reflection.MethodBase.GetCurrentMethod().Name)));

            try
            {
                if (items == null)
                {
                    return;
                }

                if (items.Count <= 0)
                {
                    return;
                }

                // Try to expand the output folder and create the file
                var isoImageLayoutDirectory = new FileInfo(ArcStateItems._isoDirectoryLayout);
                var isoImageLayoutDirectoryPath = isoImageLayoutDirectory.DirectoryName;
                if (!string.IsNullOrEmpty(isoImageLayoutDirectoryPath))
                {
                    var dir = new DirectoryInfo(isoImageLayoutDirectoryPath);
                    if (dir.Exists)
                    {
                        // The table is named after the text before the first '.', so "Index.xml"
                        // gives table "Index". A name without '.' makes IndexOf return -1, and
                        // Substring then throws ArgumentOutOfRangeException to the caller.
                        var index = xmlOutputFile.IndexOf('.');
                        using (var dt = items.ToDataTable(xmlOutputFile.Substring(0, index)))
                        {
                            // XmlWriteMode.WriteSchema stores column definitions with the rows, so
                            // reading the file back restores the column types.
                            dt.WriteXml(string.Format("{0}\\{1}", dir.FullName, xmlOutputFile), XmlWriteMode.WriteSchema);
                        }
                    }
                }
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...", (System.Reflection.MethodBase.GetCurrentMethod().Name)));
            }
        }

        /// <summary>
        /// Returns the first table read from the XML file at fileNameAndPath. If the file is not
        /// local, it first asks LoadISOContentToLocal for it by bare file name and then checks
        /// again. If the file is still absent, an empty DataTable is added so that Tables[0] exists
        /// and the caller gets an empty table instead of an exception.
        /// </summary>
        private DataTable PopulateDataTable(string fileNameAndPath)
        {
            Log.LogWrite(string.Format("Enter {0}()...", (System.Reflection.MethodBase.GetCurrentMethod().Name)));

            try
            {
                Log.LogWrite("File Submitted: " + fileNameAndPath);

                using (var result = new DataSet())
                {
                    var fileNameWithoutLocalDirectories = Path.GetFileName(fileNameAndPath);

                    if (!File.Exists(fileNameAndPath))
                    {
                        // Only the file name is passed, without directories; the second
                        // File.Exists below decides whether the retrieval produced the file at the
                        // expected path.
                        var fileTransfer = LoadISOContentToLocal(fileNameWithoutLocalDirectories);
                        Log.LogWrite("File Retrieved: " + fileTransfer);
                    }


                    if (File.Exists(fileNameAndPath))
                    {
                        Log.LogWrite(String.Format("File '{0}' found...", fileNameWithoutLocalDirectories));
                        // Merge copies the loaded tables into this set, and only the first of them
                        // is returned below.
                        result.Merge(PopulateDatasetFromXml(String.Format(@"{0}", fileNameAndPath)));
                    }
                    else
                    {
                        Log.LogWrite(String.Format("File '{0}' not found...", fileNameWithoutLocalDirectories));
                        result.Tables.Add(new DataTable());
                    }

                    Log.LogWrite(string.Format("Tables: '{0}' Rows: '{1}'", result.Tables.Count,
                        result.Tables[0].Rows.Count));
                    return result.Tables[0];
                }
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...", (System.Reflection.MethodBase.GetCurrentMethod().Name)));
            }
        }

        /// <summary>
        /// Reads an XML file into a new DataSet. A missing file gives an empty set with no tables
        /// rather than an error.
        /// </summary>
        private static DataSet PopulateDatasetFromXml(String filename)
        {
            Log.LogWrite(string.Format("Enter {0}()...", (System.Reflection.MethodBase.GetCurrentMethod().Name)));

            try
            {
                using (var ds = new DataSet())
                {
                    if (File.Exists(filename))
                    {
                        ds.ReadXml(filename);
                    }

                    return ds;
                }
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...", (System.Reflection.MethodBase.GetCurrentMethod().Name)));
            }
        }

        /// <summary>
        /// Splits MessageAttachmentLinks on single spaces and keeps only tokens longer than 30
        /// characters. From each token it takes the text after the first '='. A token without '='
        /// is kept whole, because IndexOf returns -1 and the substring starts at 0. A null message
        /// gives an empty list, while a null MessageAttachmentLinks makes Regex.Split throw
        /// ArgumentNullException.
        /// </summary>
        private static List<string> GetMessageAttachmentLinks(Message msg)
        {
            if (msg == null)
            {
                return new List<string>();
            }

            var listOfFileNames =
                Regex.Split(msg.MessageAttachmentLinks, " ").Where(
                    i => !string.IsNullOrEmpty(i) && i.Length > 30).Select(
                        s => s.Substring(s.IndexOf("=", StringComparison.Ordinal) + 1)).ToList();
            return listOfFileNames;
        }

        /// <summary>
        /// Wraps the attachment names in a one-entry dictionary keyed by MessageID, or returns an
        /// empty dictionary for a null message.
        /// </summary>
        private static Dictionary<long, List<string>> GetMessageAttachmentLinksDictionary(Message msg)
        {
            if (msg == null)
            {
                return new Dictionary<long, List<string>>();
            }

            var listOfFileNames =
                new Dictionary<long, List<string>>
                    {
                        {msg.MessageID, GetMessageAttachmentLinks(msg)}
                    };
            return listOfFileNames;
        }

        /// <summary>
        /// Counts the messages in WsSqlMessages that have a matching XML file in the parent folder
        /// of _isoDirectoryLayout. The file name is fileName with the MessageID appended directly,
        /// so fileName "Msg_" and MessageID 42 check &lt;folder&gt;\Msg_42.xml. It returns 0 when
        /// the folder or the message list is missing.
        /// </summary>
        private int GetCountOfAllSupportingMessagingXmlFiles(string fileName)
        {
            var countFound = 0;

            var locIsoImageLayoutDirectory = new FileInfo(ArcStateItems._isoDirectoryLayout);
            var isoImageLayoutDirectoryPath = locIsoImageLayoutDirectory.DirectoryName;
            if (!string.IsNullOrEmpty(isoImageLayoutDirectoryPath))
            {
                var dir =
                    new DirectoryInfo(isoImageLayoutDirectoryPath);
                if (dir.Exists)
                {
                    // Look for message XML files on the pull
                    var locWsSqlMessages = WsSqlMessages == null
                                               ? new List<Message>().ToArray()
                                               : WsSqlMessages.ToArray();

                    foreach (var msg in locWsSqlMessages.ToList().Where(msg => msg != null))
                    {
                        // Location of the message XML attachment file
                        var xmlMessageAttachmentFileName =
                            string.Format(@"{0}{1}.xml", Path.Combine(isoImageLayoutDirectoryPath, fileName),
                                          msg.MessageID);

                        // Check if the file exists...
                        if (File.Exists(xmlMessageAttachmentFileName))
                        {
                            Interlocked.Increment(ref countFound);
                        }
                    }
                }
            }

            return countFound;
        }

        /// <summary>
        /// Yields the same paths that GetCountOfAllSupportingMessagingXmlFiles counts. Because it
        /// is an iterator, nothing runs until the result is enumerated: the folder check, the
        /// WsSqlMessages snapshot and the File.Exists tests happen at enumeration time and run
        /// again on every enumeration.
        /// </summary>
        private IEnumerable<string> GetSupportingMessagingXmlFile(string fileName)
        {
            var locIsoImageLayoutDirectory = new FileInfo(ArcStateItems._isoDirectoryLayout);
            var isoImageLayoutDirectoryPath = locIsoImageLayoutDirectory.DirectoryName;
            if (!string.IsNullOrEmpty(isoImageLayoutDirectoryPath))
            {
                var dir =
                    new DirectoryInfo(isoImageLayoutDirectoryPath);
                if (dir.Exists)
                {
                    // Look for message XML files on the pull
                    var locWsSqlMessages = WsSqlMessages == null
                                               ? new List<Message>().ToArray()
                                               : WsSqlMessages.ToArray();

                    foreach (var msg in locWsSqlMessages.ToList().Where(msg => msg != null))
                    {
                        // Location of the message XML attachment file
                        var xmlMessageAttachmentFileName =
                            string.Format(@"{0}{1}.xml", Path.Combine(isoImageLayoutDirectoryPath, fileName),
                                          msg.MessageID);

                        // Check if the file exists...
                        if (File.Exists(xmlMessageAttachmentFileName))
                        {
                            yield return xmlMessageAttachmentFileName;
                        }
                    }
                }
            }
        }

        #region Custom DataGridView Tools

        /// <summary>
        /// Returns the index of the first column whose DataPropertyName, the bound data member and
        /// not the column Name or header, equals columnName with case-sensitive ordinal comparison.
        /// It returns -1 when no column matches.
        /// </summary>
        private static int GetColumnIndex(DataGridView dataGridView, string columnName)
        {
            var indexFound = -1;

            foreach (DataGridViewColumn col in dataGridView.Columns)
            {
                if (col == null)
                {
                    continue;
                }

                if (!col.DataPropertyName.Equals(columnName))
                {
                    continue;
                }

                indexFound = col.Index;
                break;
            }

            return indexFound;
        }

        #endregion Custom DataGridView Tools

        #region ADD FILES TO IMAGE REPOSITORY

        /// <summary>
        /// Entry to phase 2. It posts the status text, enables the begin button and starts the ISO
        /// creation stopwatch. It then returns at once while the background worker runs. If the
        /// worker is still busy, RunWorkerAsync throws InvalidOperationException and the finally
        /// still logs the exit.
        /// </summary>
        private void RunFilesToImageRepositoryProcessor()
        {
            var functionTimer = new Stopwatch();
            functionTimer.Start();
            Log.LogWrite(string.Format("Enter {0}()...", (System.Reflection.MethodBase.GetCurrentMethod().Name)));

            try
            {
                ArcStateItems._msgs = Resources.SRIPArchiveClientForm_RunFilesToImageRepositoryProcessor_PHASE_2_of_5_Run_Files_Through_Image_Processor;
                PopulateStatusTextBox(ArcStateItems._msgs, true);

                btnBeginAllArcProcesses.Enabled = true;

                // Used to measure elapsed time
                ARCStateItems.ElapsedIsoCreationTime.Start();

                // Set the informational message for the background worker
                ArcStateItems._msgs = string.Format(Resources.RES_ValidatingEachFileHashPleaseWait);
                PopulateStatusTextBox(ArcStateItems._msgs, true);

                // Start the background worker
                _bgWorkerAddFilesToImageRepository.RunWorkerAsync();
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...{1}", (System.Reflection.MethodBase.GetCurrentMethod().Name),
                    FormatElapsedTime(functionTimer)));
            }
        }

        /// <summary>
        /// Run the background thread to parse file paths and names into the list of downloadFileSizesFoundList
        /// </summary>
        private void BgWorkerAddFilesToImageRepositoryDoWork(object sender, DoWorkEventArgs e)
        {
            // Worker body for phase 2. It resets the hand-off event, clears the cancel flag, logs
            // transport errors and runs ParsePathsAndFileNames. On an exception it logs to the
            // event viewer and requests cancellation. It also sets
            // _cancellationPendingAddingFilesToImageRepository and stores ex.Message in
            // _bgWorkerErrorMsgs for the completed handler's cancellation message.
            var functionTimer = new Stopwatch();
            functionTimer.Start();
            var locBgWorkerAddFilesToImageRepository = sender as BackgroundWorker;
            try
            {
                Log.LogWrite(string.Format("Enter {0}()...", (System.Reflection.MethodBase.GetCurrentMethod().Name)));

                // Reset here so RunWorkerCompleted cannot pass its WaitOne until
                // ParsePathsAndFileNames reaches its finally and sets the event again.
                ArcStateItems.AutoEventCreateIsoImageRepository.Reset();

                // Reset the canceled flag
                ArcStateItems._cancellationPendingAddingFilesToImageRepository = false;

                // Write out transport errors (if any)
                WriteTransportErrorsToEventViewer();

                // Invoke primary method for the background worker
                ParsePathsAndFileNames(locBgWorkerAddFilesToImageRepository);

                // NOTE: this result is only significant if not cancelled
                e.Result = "Success";
            }
            catch (Exception ex)
            {
                // Wrap-up error messages
                ArcStateItems._msgs = ErrorMessageString(ex);

                // Log the Exception had taken place
                UpdateEventViewer(ArcStateItems._msgs, EventLogEntryType.Error);

                // CancelAsync is requested only once, and only when a worker reference exists.
                if (!e.Cancel)
                {
                    if (locBgWorkerAddFilesToImageRepository != null)
                    {
                        locBgWorkerAddFilesToImageRepository.CancelAsync();
                    }
                }

                e.Cancel = true;
                ArcStateItems._cancellationPendingAddingFilesToImageRepository = true;
                e.Result = "File Download Failure";

                ArcStateItems._bgWorkerErrorMsgs = ex.Message;
            }
            finally
            {
                if (locBgWorkerAddFilesToImageRepository != null)
                {
                    // Runs last, so e.Cancel ends up equal to the worker's CancellationPending and
                    // overrides the value set in the catch. The completed handler therefore also
                    // checks the static cancel flag, which stays true after an error even if no
                    // cancellation was pending.
                    e.Cancel = locBgWorkerAddFilesToImageRepository.CancellationPending;
                }

                Log.LogWrite(string.Format("Exit {0}()...{1}", (System.Reflection.MethodBase.GetCurrentMethod().Name),
                    FormatElapsedTime(functionTimer)));
            }
        }

        /// <summary>
        /// Treats ProgressPercentage as the count of files handled so far and turns it into a
        /// percentage of RecCount. For 25 of 50 files the meter is 50, the bar is set to 100 and
        /// the label shows 50. Each handled report also increments _totalTasksProcessed for the
        /// remaining-time estimate. Any exception, such as a value outside the bar's range, is
        /// swallowed.
        /// </summary>
        private void BgWorkerAddFilesToImageRepositoryProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Log.LogWrite(string.Format("Enter {0}()...", (System.Reflection.MethodBase.GetCurrentMethod().Name)));

            try
            {
                // Process the ProgressChanged event.
                var progressObj = e.UserState as ObjProgressInfo;
                if (progressObj != null)
                {
                    // RecCount is converted to a double through its invariant string form; with
                    // RecCount 0 the division gives a non-finite value.
                    var progressMeter = (int) ((e.ProgressPercentage/double.Parse(progressObj.RecCount.ToString(CultureInfo.InvariantCulture))) * 100);
                    toolStripProgressBar.Value = progressMeter * 2;
                    toolStripStatusLabel.Text =
                        string.Format(Resources.RES_FileCountFilesRemainingPctCompletedFileSizeTimeRemaining, progressObj.RecCount, progressObj.FilesRemaining, (toolStripProgressBar.Value / 2).ToString(CultureInfo.InvariantCulture), progressObj.FileSize, TimeRemainingEstimate(_totalTasksToProcess, Interlocked.Increment(ref _totalTasksProcessed)));
                }
            }
            catch
            {
                // Do nothing due to just reporting progress...
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...", (System.Reflection.MethodBase.GetCurrentMethod().Name)));
            }
        }

        private void BgWorkerAddFilesToImageRepositoryRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Log.LogWrite("1. ENDING-PHASE-2 BgWorkerAddFilesToImageRepositoryDoWork(): _autoEventCreateIsoImageRepository.WaitOne - hold XXXXXXXXXX");
            // Blocks until ParsePathsAndFileNames has set the event in its finally, so phase 3
            // never starts while repository state from phase 2 could still be written.
            ArcStateItems.AutoEventCreateIsoImageRepository.WaitOne();
            Log.LogWrite("2. END-PHASE-2 BgWorkerAddFilesToImageRepositoryDoWork(): _autoEventCreateIsoImageRepository.WaitOne - released XXXXXXXXXX");

            var functionTimer = new Stopwatch();
            functionTimer.Start();
            Log.LogWrite(string.Format("Enter {0}()...", (System.Reflection.MethodBase.GetCurrentMethod().Name)));

            try
            {
                // stop the timer
                ARCStateItems.ElapsedIsoCreationTime.Stop();

                // Was the bgWorker canceled? 
                if (e.Cancelled || ArcStateItems._cancellationPendingAddingFilesToImageRepository)
                {
                    // Wrap-up error messages
                    ArcStateItems._msgs =
                        string.Format(
                            Resources.RES_ValidatingEachFileHashCancelledDueTo,
                            FormatElapsedTime(ARCStateItems.ElapsedIsoCreationTime), ArcStateItems._bgWorkerErrorMsgs);
                    PopulateStatusTextBox(ArcStateItems._msgs, true);
                    RestoreUI();
                    return;
                }

                ArcStateItems._msgs =
                    string.Format(
                        Resources.RES_ValidatingEachFileHashCompleted,
                        FormatElapsedTime(ARCStateItems.ElapsedIsoCreationTime));
                PopulateStatusTextBox(ArcStateItems._msgs, true);
                Log.LogWrite(string.Format("Images Remaining To Process: {0}", ArcStateItems._isoImageRepositoryIndex));

                // Reset before Start so the CD builder timer measures phase 3 from zero instead of
                // adding to an earlier run.
                ARCStateItems.ElapsedCdBuilderCreationTime.Reset();
                ARCStateItems.ElapsedCdBuilderCreationTime.Start();

                // PHASE 3 - Process the Image Repository
                ProcessImageRepositoryObject();
            }
            catch (Exception ex)
            {
                Log.LogWrite(ErrorMessageString(ex));
                PopulateStatusTextBox(ex.Message, true);
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...{1}", (System.Reflection.MethodBase.GetCurrentMethod().Name),
                    FormatElapsedTime(functionTimer)));
            }
        }

        /// <summary>
        /// Process the image repository content into the CD-WRITER Path
        /// </summary>
        private void ProcessImageRepositoryObject()
        {
            // Runs phase 3: InitRepository and then RunISOWriterProcessor. A false result from
            // InitRepository becomes an exception, so every failure reaches one handler. That
            // handler sets _cancellationISOWriter, signals AutoEventIsoWriterWorking to release
            // anything waiting on it, and calls WrapUpCancelledEvent.
            var functionTimer = new Stopwatch();
            functionTimer.Start();
            Log.LogWrite(string.Format("Enter {0}()...", (System.Reflection.MethodBase.GetCurrentMethod().Name)));

            // Held reset for the whole method and set again in the finally, so anything waiting on
            // the critical-loop event resumes only after this method ends, whether it succeeded or
            // failed.
            ArcStateItems.AutoEventIsoWriterCriticalLoop.Reset();

            try
            {
                bool initRepositoryCompleted;
                try
                {
                    initRepositoryCompleted = InitRepository();
                }
                catch (Exception ex)
                {
                    // The numbered prefixes tell the log reader which of the two steps failed
                    // before the shared handler logs the full error.
                    Log.LogWrite("Error 1: " + ex.Message);
                    throw;
                }

                Log.LogWrite(string.Format("Image Repository Initialized? {0}", initRepositoryCompleted));
                if (!initRepositoryCompleted)
                {
                    throw new Exception("Repository unavailable...");
                }

                try
                {
                    RunISOWriterProcessor();
                }
                catch (Exception ex)
                {
                    Log.LogWrite("Error 2: " + ex.Message);
                    throw;
                }
            }
            catch (Exception ex)
            {
                Log.LogWrite("ProcessImageRepositoryObject canceled: " + ErrorMessageString(ex));
                ArcStateItems._cancellationISOWriter = true;

                ArcStateItems.AutoEventIsoWriterWorking.Set();
                WrapUpCancelledEvent();
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...{1}", (System.Reflection.MethodBase.GetCurrentMethod().Name),
                    FormatElapsedTime(functionTimer)));

                ArcStateItems.AutoEventIsoWriterCriticalLoop.Set();
            }
        }

        /// <summary>
        /// Run the actual task to parse file paths and names in our local List
        /// </summary>
        /// <param name="localBackgroundWorker"></param>
        private void ParsePathsAndFileNames(BackgroundWorker localBackgroundWorker)
        {
            // Snapshots the file, database field and index detail lists and splits them into audio
            // and message subsets. It parses the audio subset first and then the message subset,
            // passing the same counters and current-image lists by ref so messages keep filling
            // the image the audio pass left open. It then logs a recap and throws when no file had
            // a valid hash. For the image still open, it writes its index file and stores its
            // database fields under isoIndex.
            var functionTimer = new Stopwatch();
            functionTimer.Start();
            Log.LogWrite(string.Format("Enter {0}()...", (System.Reflection.MethodBase.GetCurrentMethod().Name)));

            try
            {
                var localFileCountToProcessIndex = 0;
                var localObjFileImageInfo = ObjFileImageInfo;
                // ToList copies each list, so later changes to ObjFileImageInfo do not affect this
                // run. A null ObjFileImageInfo gives empty lists.
                var localPathsAndFileNames = localObjFileImageInfo == null
                                                 ? new List<string>()
                                                 : localObjFileImageInfo.PathsAndFileNames.ToList();
                var localArchiveDatabaseFieldsList = localObjFileImageInfo == null
                                                         ? new List<FileImageInfo.ArchiveDatabaseFields>()
                                                         : localObjFileImageInfo.ArchiveDatabaseFieldsList.ToList();
                var localIsoIndexFileDetailsList = localObjFileImageInfo == null
                                                       ? new List<FileImageInfo.ISOIndexFileDetails>()
                                                       : localObjFileImageInfo.ISOIndexFileDetailsList.ToList();
                List<FileImageInfo.ArchiveDatabaseFields> localArchiveDatabaseFieldsListAudio;
                // The helper returns the audio index details and passes out the matching audio
                // database fields, so the two stay paired for ParseAudioPathsAndFileNames.
                var localIsoIndexFileDetailsListAudio =
                    CreateLocalISOIndexFileDetailsListAudioList(localIsoIndexFileDetailsList,
                                                                localArchiveDatabaseFieldsList,
                                                                out
                                                                    localArchiveDatabaseFieldsListAudio);
                List<FileImageInfo.ArchiveDatabaseFields> localArchiveDatabaseFieldsListMessages;
                var localIsoIndexFileDetailsListMessages =
                    CreateLocalISOIndexFileDetailsListMessagesList(localIsoIndexFileDetailsList,
                                                                   localArchiveDatabaseFieldsList,
                                                                   out localArchiveDatabaseFieldsListMessages);

                // The total comes from the path list, not from the audio and message subsets, and
                // it drives both the progress counts and the invalid-hash check below.
                var localFileCountToProcess = localPathsAndFileNames.Count;

                Log.LogWrite(String.Format("localPathsAndFileNames count: {0}", localPathsAndFileNames.Count));
                Log.LogWrite(String.Format("localArchiveDatabaseFieldsList count: {0}",
                                           localArchiveDatabaseFieldsList.Count));
                Log.LogWrite(String.Format("localISOIndexFileDetailsList count: {0}",
                                           localIsoIndexFileDetailsList.Count));
                Log.LogWrite(String.Format("localISOIndexFileDetailsListAudio count: {0}",
                                           localIsoIndexFileDetailsListAudio.Count));
                Log.LogWrite(String.Format("localArchiveDatabaseFieldsListAudio count: {0}",
                                           localArchiveDatabaseFieldsListAudio.Count));
                Log.LogWrite(String.Format("localISOIndexFileDetailsListMessages count: {0}",
                                           localIsoIndexFileDetailsListMessages.Count));
                Log.LogWrite(String.Format("localArchiveDatabaseFieldsListMessages count: {0}",
                                           localArchiveDatabaseFieldsListMessages.Count));

                // Calculate the records to process...
                _totalTasksToProcess = localFileCountToProcess;
                _totalTasksProcessed = 0;

                var isoIndex = 0;
                var currentImageIndexDetails = new List<FileImageInfo.ISOIndexFileDetails>();
                var currentImageDatabaseFields = new List<FileImageInfo.ArchiveDatabaseFields>();

                // One progress object is shared by both parse passes; RecCount stays at the full
                // total so percentages run across audio and messages together.
                var objProgress = new ObjProgressInfo
                                      {
                                          FileName = String.Empty,
                                          Completed = false,
                                          FileSize = 0,
                                          FilesRemaining =
                                              localFileCountToProcess,
                                          RecCount =
                                              localFileCountToProcess,
                                          Startup = false
                                      };

                // Dump list for debug
                Log.LogWrite("========================================================================================");
                Log.LogWrite("Dump parsing list...");
                Log.LogWrite("========================================================================================");
                // Dump out the list of items...
                try
                {
                    Log.LogWrite(string.Format("localPathsAndFileNames count: '{0}'", localPathsAndFileNames.Count));
                    // Logs each queued path. Any error while logging is ignored so the dump cannot
                    // stop the run.
                    Action<string> logFileNamesUtilityAction = LogFileNamesUtilityAction();
                    localPathsAndFileNames.ForEach(logFileNamesUtilityAction);
                }
                catch
                {
                }
                Log.LogWrite("==========================================================================================");

                Log.LogWrite("==========================================================================================");
                Log.LogWrite("Begin parsing the items in the download file list for storage in the image repositories...");
                Log.LogWrite("==========================================================================================");

                // Write audio files
                ParseAudioPathsAndFileNames(localFileCountToProcess, ref localFileCountToProcessIndex, ref isoIndex,
                    ref currentImageIndexDetails, ref currentImageDatabaseFields,
                    localBackgroundWorker, localArchiveDatabaseFieldsListAudio, localIsoIndexFileDetailsListAudio, objProgress);

                // Process messages
                ParseMessagePathsAndFileNames(localFileCountToProcess, ref localFileCountToProcessIndex, ref isoIndex,
                    ref currentImageIndexDetails, ref currentImageDatabaseFields,
                    localBackgroundWorker, localArchiveDatabaseFieldsListMessages, localIsoIndexFileDetailsListMessages, objProgress);

                Log.LogWrite("========================================================================================");
                Log.LogWrite("End parsing the items in the download file list for storage in the image repositories...");
                Log.LogWrite("========================================================================================");
                // Double check the list to ensure valid file hashes are present
                int totalFilesWithValidHashes;
                lock (ArcStateItems._modifyIndexDataListLock)
                {
                    // Example: with 10 files parsed and 4 entries still in the open image, this
                    // gives 6. That value, or a repository index still at 0, decides below whether
                    // the final index is written.
                    totalFilesWithValidHashes = localFileCountToProcess - currentImageIndexDetails.Count;
                }
                lock (ArcStateItems._trackDownloadFileSizeAccumLock)
                {
                    // The image count printed is the dictionary's entry count plus one, counting
                    // the image still open.
                    Log.LogWrite(
                        String.Format(
                            "\r\n\t=====[ RECAP ]=====" +
                            "\r\n\tTotal Records Parsed: {0}" +
                            "\r\n\tFinal ISO Index Record Count: {1}" +
                            "\r\n\tFinal ARC Database Tables Entries: {5}" +
                            "\r\n\tBytes On Final Image: {2}" +
                            "\r\n\tImage Capacity: {3}" +
                            "\r\n\tImage(s): {4}" +
                            "\r\n\tInvalid hash count: {6}",
                            localFileCountToProcess, currentImageIndexDetails.Count,
                            ArcStateItems._downloadFileSizeRunningTotal.ToString("#,#"),
                            ArcStateItems._formatFileSize.ToString("#,#"),
                            ArcStateItems._dictionaryOfArchiveDatabaseTablesContent.Count + 1,
                            currentImageDatabaseFields.Count, ArcStateItems._invalidHashCount));
                }

                // Quit if all DataGridView records had invalid hash values...
                if (ArcStateItems._invalidHashCount >= localFileCountToProcess)
                {
                    var msg =
                        string.Format("\r\n\tRecords that match search criteria: {0} ---" +
                                      "\r\n\tRecs with invalid hash values: {1} ---" +
                                      "\r\n\tNo data to process; session ended...",
                                      localFileCountToProcess, ArcStateItems._invalidHashCount);
                    throw new Exception(msg);
                }

                // Write any records left in the list...
                if ((totalFilesWithValidHashes > 0) || (ArcStateItems._isoImageRepositoryIndex.Equals(0)))
                {
                    // Set the source file location to the 
                    // repository location so we can add the file 
                    // from it's source here...
                    string srcFileLocation = localPathsAndFileNames[0];

                    // Create XML index file
                    string finalNewIndexFile;
                    // The index name is CreateIndexTextValue(isoIndex) + "_" + _indexCsvFileName.
                    // Naming and creating it under one lock keeps callers that share the lock from
                    // interleaving these two steps.
                    lock (ArcStateItems._createIndexNameLock)
                    {
                        finalNewIndexFile = CreateIndexTextValue(isoIndex) + "_" + ArcStateItems._indexCsvFileName;
                        CreateArchiveIndexFile(currentImageIndexDetails, finalNewIndexFile);
                    }
                    // Create XML index from the ISO details objects for this image

                    // Add files to repository
                    var finalNewIndexFileLocationAndName = new FileInfo(srcFileLocation).DirectoryName + "\\" + finalNewIndexFile;

                    if (File.Exists(finalNewIndexFileLocationAndName))
                    {
                        Log.LogWrite(String.Format("Added new item, {0}, to ImageRepository", finalNewIndexFileLocationAndName));
                        AddFileToImageRepository(finalNewIndexFileLocationAndName);
                    }
                    else
                    {
                        Log.LogWrite(String.Format("finalNewIndexFile, {0}, not found...", finalNewIndexFileLocationAndName));
                    }

                    // If exists, remove this ISO index key from the dictionary, this replaces old with new record set...
                    lock (ArcStateItems._genericObjectLock)
                    {
                        if (ArcStateItems._dictionaryOfArchiveDatabaseTablesContent != null)
                        {
                            if (ArcStateItems._dictionaryOfArchiveDatabaseTablesContent.ContainsKey(isoIndex))
                            {
                                Log.LogWrite(String.Format("2. DTC object already contains key: {0}", isoIndex));

                                ArcStateItems._dictionaryOfArchiveDatabaseTablesContent.Remove(isoIndex);
                                Log.LogWrite(String.Format("2. Removed key {0} from object", isoIndex));
                            }
                            ArcStateItems._dictionaryOfArchiveDatabaseTablesContent.Add(isoIndex,
                                                                                        new List
                                                                                            <
                                                                                            FileImageInfo.
                                                                                            ArchiveDatabaseFields
                                                                                            >(
                                                                                            currentImageDatabaseFields));
                            Log.LogWrite("Added new item to _dictionaryOfArchiveDataTableContent");

                            foreach (var dtc in ArcStateItems._dictionaryOfArchiveDatabaseTablesContent)
                            {
                                Log.LogWrite("DTC Key: " + dtc.Key);
                            }
                        }
                    }
                }
            }
            finally
            {
                Log.LogWrite(string.Format("Exit {0}()...{1}", (System.Reflection.MethodBase.GetCurrentMethod().Name),
                    FormatElapsedTime(functionTimer)));

                // Signal the next thread it can run...
                ArcStateItems.AutoEventCreateIsoImageRepository.Set();
            }
        }
        #endregion ADD FILES TO IMAGE REPOSITORY
    }
}
