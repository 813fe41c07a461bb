namespace PelroNo
{
   using System;
   using System.Collections.Generic;
   using System.ComponentModel;
   using System.Diagnostics;
   using System.Globalization;
   using System.IO;
   using System.Management;
   using System.Reflection;
   using System.Threading;
   using System.Windows.Forms;
   using Microsoft.Win32;

   /// <summary>
   /// Archive utility that lets customers of the product
   /// obtain archived application data.
   /// </summary>
   public partial class SRIPArchiveClientForm : Form
   {
      #region Tooltips 

      /// <summary>
      /// Tooltip texts come from the resources, so their wording can be changed without touching
      /// this method. AutomaticDelay sets the related popup delays from one value, and ShowAlways
      /// lets tips appear even when the form is not the active window.
      /// </summary>
      private void ApplyArcToolTips()
      {
         _arcToolTips.AutomaticDelay = 550;
         _arcToolTips.ShowAlways = true;
         _arcToolTips.SetToolTip(comboBoxTimeZoneList, Properties.Resources.SRIPArchiveClientForm_ApplyArcToolTips_Select_Timezone_The_Data_Will_Belong_To_);
         _arcToolTips.SetToolTip(txtUserName, Properties.Resources.SRIPArchiveClientForm_ApplyArcToolTips_User_Name_With_Access_To_Data_);
         _arcToolTips.SetToolTip(txtPassword, Properties.Resources.SRIPArchiveClientForm_ApplyArcToolTips_Password_For_The_User_);
         _arcToolTips.SetToolTip(dtpStartDate, Properties.Resources.SRIPArchiveClientForm_ApplyArcToolTips_Search_For_Data_Beginning_At_This_Date_);
         _arcToolTips.SetToolTip(dtpStartTime, Properties.Resources.SRIPArchiveClientForm_ApplyArcToolTips_Search_For_Date_Starting_At_This_Time_);
         _arcToolTips.SetToolTip(dtpEndDate, Properties.Resources.SRIPArchiveClientForm_ApplyArcToolTips_Search_For_Data_Up_To_This_Date_);
         _arcToolTips.SetToolTip(dtpEndTime, Properties.Resources.SRIPArchiveClientForm_ApplyArcToolTips_Search_For_Data_Up_To_This_Time_);
         _arcToolTips.SetToolTip(chkBoxArchiveRecylceBin, Properties.Resources.SRIPArchiveClientForm_ApplyArcToolTips_Search_For_Data_In_Recycle_Bin_Only_);
         _arcToolTips.SetToolTip(chkBoxIncludeArchivedCalls, Properties.Resources.SRIPArchiveClientForm_ApplyArcToolTips_Calls_That_Have_Been_Archived_Will_Be_Retrieved_);
         _arcToolTips.SetToolTip(txtOutputLocation, Properties.Resources.SRIPArchiveClientForm_ApplyArcToolTips_The_Location_Of_The_ISO_Image_);
         _arcToolTips.SetToolTip(txtMediaVolumeName, Properties.Resources.SRIPArchiveClientForm_ApplyArcToolTips_ISO_Internal_Media_Name_);
         _arcToolTips.SetToolTip(btnSaveLocation, Properties.Resources.SRIPArchiveClientForm_ApplyArcToolTips_Select_Location_To_Save_The_ISO_Image_);
         _arcToolTips.SetToolTip(radioBtnCD, Properties.Resources.SRIPArchiveClientForm_ApplyArcToolTips_Create_CD_FormatISO_Image_);
         _arcToolTips.SetToolTip(radioBtnDVD, Properties.Resources.SRIPArchiveClientForm_ApplyArcToolTips_Create_DVD_FormatISO_Image_);
         _arcToolTips.SetToolTip(radioBtnOther, Properties.Resources.SRIPArchiveClientForm_ApplyArcToolTips_Create_DVD_DL_FormatISO_Image_);
         _arcToolTips.SetToolTip(btnCopyText, Properties.Resources.SRIPArchiveClientForm_ApplyArcToolTips_Copies_All_Or_Selected_Data_From_The_Status_Window_To_The_Clipboard_);
         _arcToolTips.SetToolTip(txtWebServiceURL, Properties.Resources.SRIPArchiveClientForm_ApplyArcToolTips_URL_Where_Recordings_Are_Located_);
         _arcToolTips.SetToolTip(txtISODirectoryLayout, Properties.Resources.SRIPArchiveClientForm_ApplyArcToolTips_The_Directory_Structure_That_Will_Be_Used_On_The_ISO_Image_);
         _arcToolTips.SetToolTip(txtCustomFileName, Properties.Resources.SRIPArchiveClientForm_ApplyArcToolTips_Additonal_Information_That_Can_Be_Included_In_The_ISO_File_Name_);
         _arcToolTips.SetToolTip(chkBoxDoNotDownloadScreenRecordingFiles, Properties.Resources.SRIPArchiveClientForm_ApplyArcToolTips_Select_This_To_Exclude_Downloading_Video_Files_);
         _arcToolTips.SetToolTip(chkBoxDoNotCreateISOImage,
            Properties.Resources.SRIPArchiveClientForm_ApplyArcToolTips_Select_This_To_Bypass_Creating_ISO_Image_);
         _arcToolTips.SetToolTip(chkBoxDoNotUpdateArchiveTables, Properties.Resources.SRIPArchiveClientForm_ApplyArcToolTips_Select_This_To_Prevent_Updating_The_System_Database_);
         _arcToolTips.SetToolTip(chkBoxDoNotDeleteDownloadedFiles, Properties.Resources.SRIPArchiveClientForm_ApplyArcToolTips_Select_This_To_Ignore_Deleting_Files_Downloaded_Into_Work_Directory_);
         _arcToolTips.SetToolTip(chkBoxDoNotDownloadedVideoCallFiles, Properties.Resources.SRIPArchiveClientForm_ApplyArcToolTips_Select_This_To_Bypass_Downloading_Video_Call_Zip_Files);
         _arcToolTips.SetToolTip(chkBoxDoNotIncludeFilesWithoutMD5, Properties.Resources.DoNotIncludeFilesWithoutMD5_Tooltip);
         _arcToolTips.SetToolTip(nudConcurrentFileDownload, Properties.Resources.SRIPArchiveClientForm_ApplyArcToolTips_The_Number_Of_Files_To_Download_Concurrently_);
         _arcToolTips.SetToolTip(nudConnections, Properties.Resources.SRIPArchiveClientForm_ApplyArcToolTips_The_Number_Of_Concurrent_Persistent_Connections_To_The_Server_);
         _arcToolTips.SetToolTip(nudNumberOfCPUs, Properties.Resources.SRIPArchiveClientForm_ApplyArcToolTips_The_number_of_CPU_On_Local_Computer_);
         _arcToolTips.SetToolTip(txtISOFile, Properties.Resources.SRIPArchiveClientForm_ApplyArcToolTips_Location_Of_ISO_File_To_Be_Rendered_In_Viewer_Below_);
         _arcToolTips.SetToolTip(btnISOFileBrowse, Properties.Resources.SRIPArchiveClientForm_ApplyArcToolTips_Select_Location_Of_ISO_File_);
         _arcToolTips.SetToolTip(txtISOFileReaderOutputDir, Properties.Resources.SRIPArchiveClientForm_ApplyArcToolTips_Path_To_ISO_Viewer_Output_Work_Directory_);
         _arcToolTips.SetToolTip(btnISOReaderOutputDir, Properties.Resources.SRIPArchiveClientForm_ApplyArcToolTips_Select_ISO_Viewer_Output_Work_Directory_);
         _arcToolTips.SetToolTip(btnISOFileLoad, Properties.Resources.SRIPArchiveClientForm_ApplyArcToolTips_Load_ISO_Input_File_In_Viewer_);
         _arcToolTips.SetToolTip(btnBeginAllArcProcesses, Properties.Resources.SRIPArchiveClientForm_ApplyArcToolTips_Create__Restore_or_Cancel_ISO_content_or_processing_);
      }
      #endregion
      #region Helper Related
      /// <summary>
      /// Writes a snapshot of the process, the machine and the operating system to the log. Any
      /// failure is logged and swallowed, so a WMI query error never stops start-up. Whatever was
      /// written before the failure stays in the log.
      /// </summary>
      private static void GetEnvironmentData()
      {
         var sw = new Stopwatch();
         sw.Start();
         Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));
         try
         {
            Log.LogWrite(string.Format("CurrentDirectory: {0}", Environment.CurrentDirectory));
            Log.LogWrite(string.Format("ProcessorCount (cores): {0}", Environment.ProcessorCount));
            Log.LogWrite(string.Format("Affinity Count: {0}", NumberOfProcessorsAvailable));
            Log.LogWrite(string.Format("UserName: {0}", Environment.UserName));
            Log.LogWrite(string.Format("UserDomainName: {0}", Environment.UserDomainName));
            Log.LogWrite(string.Format("CLR Version: {0}", Environment.Version));
            Log.LogWrite(string.Format("OS Version: {0}", Environment.OSVersion));
            Log.LogWrite(string.Format("Platform: {0}", Environment.OSVersion.Platform));
            Log.LogWrite(string.Format("WorkingSet: {0}", Environment.WorkingSet.ToString("#,#")));
            Log.LogWrite(string.Format("Product Version: {0}", AppVersionNumber));


            // Each WMI searcher is disposed in its own finally block before the variable is reused
            // for the next query. Each returned ManagementObject is disposed in a using block.
            var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_ComputerSystem");

            try
            {
               foreach (ManagementObject item in searcher.Get())
               {
                  using (item)
                  {
                     Log.LogWrite("CS - Number Of Physical Processors : " + item["NumberOfProcessors"]);
                     Log.LogWrite("CS - Number Of Logical Processors : " + item["NumberOfLogicalProcessors"]);

                     //Calculate Physical Memory
                     Int64 physicalMemory = 0;
                     // The memory total is parsed as Int64 because it is a byte count that can
                     // exceed Int32 on machines with more than 2 GB. An empty value is logged as
                     // zero.
                     string sysMem = item["totalphysicalmemory"].ToString();
                     if (!string.IsNullOrEmpty(sysMem))
                     {
                        physicalMemory = Int64.Parse(sysMem);
                     }

                     Log.LogWrite("CS - Total Physical Memory : " + physicalMemory.ToString("#,#"));
                  }
               }
            }
            finally
            {
               if (searcher != null)
                  searcher.Dispose();
            }

            searcher = new ManagementObjectSearcher("SELECT * FROM Win32_processor");
            try
            {
               // A multi-socket machine returns one Win32_processor row per socket. Duplicate
               // lines are collected once here so identical sockets are logged only once.
               var lstUniqueItem = new List<string>();
               foreach (ManagementObject item in searcher.Get())
               {
                  using (item)
                  {
                     var cores = "PROC - Number Of Cores : " + item["NumberOfCores"];
                     var logicalProc = "PROC - Number Of Logical Processors : " + item["NumberOfLogicalProcessors"];
                     if (lstUniqueItem.Contains(cores).Equals(false))
                     {
                        lstUniqueItem.Add(cores);
                     }

                     if (lstUniqueItem.Contains(logicalProc).Equals(false))
                     {
                        lstUniqueItem.Add(logicalProc);
                     }
                  }
               }

               foreach (var lstItem in lstUniqueItem)
               {
                  Log.LogWrite(lstItem);
               }
            }
            finally
            {
               if (searcher != null)
                  searcher.Dispose();
            }

            // Operation system 
            searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");
            try
            {
               foreach (ManagementObject item in searcher.Get())
               {
                  using (item)
                  {
                     Log.LogWrite("OS - Name : " + item["name"]);
                     Log.LogWrite("OS - Version : " + item["version"]);
                     Log.LogWrite("OS - Manufacturer : " + item["Manufacturer"]);
                     Log.LogWrite("OS - Computer Name : " + item["csname"]);
                     Log.LogWrite("OS - Windows Directory : " + item["WindowsDirectory"]);
                  }
               }
            }
            finally
            {
               if (searcher != null)
                  searcher.Dispose();
            }

            /**
             * BIOS Information
             */
            searcher = new ManagementObjectSearcher("SELECT * FROM Win32_bios");
            try
            {
               foreach (ManagementObject item in searcher.Get())
               {
                  using (item)
                  {
                     Log.LogWrite("BIOS - Version : " + item["version"]);
                  }
               }
            }
            finally
            {
               if (searcher != null)
                  searcher.Dispose();
            }

            // Timezone Name 
            searcher = new ManagementObjectSearcher("SELECT * FROM Win32_timezone");
            try
            {
               foreach (ManagementObject item in searcher.Get())
               {
                  using (item)
                  {
                     Log.LogWrite("TIMEZONE - Name : " + item["caption"]);
                  }
               }
            }
            finally
            {
               if (searcher != null)
                  searcher.Dispose();
            }
            // Get memory currently allocated on the managed heap
            var totalMemory = GC.GetTotalMemory(false);

            Log.LogWrite(string.Format("Estimated amount of memory currently allocated on the managed heap: {0}", totalMemory.ToString("#,#")));
         }
         catch (Exception ex)
         {
            Log.LogWrite(ErrorMessageString(ex));
         }
         finally
         {
            Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(sw)));
         }
      }

      /// <summary>
      /// Get Processor Count
      /// </summary>
      /// <returns>int</returns>
      private static int GetAffinitizedProcessorCount()
      {
         Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));
         // Returns 0 if reading the affinity fails, because the exception is logged and cpuCount
         // is never incremented.
         var cpuCount = 0;
         try
         {
            // Get current process
            using (var theProcess = Process.GetCurrentProcess())
            {
               var theProcessorAffinity = (long)theProcess.ProcessorAffinity;


               // Check for Any processor - default value = 0
               if (theProcessorAffinity == 0)
               {
                  theProcessorAffinity = (long)Math.Pow(Environment.ProcessorCount, 2) - 1;
               }

               // Count the processors set in the affinity mask
               int bitSize = (IntPtr.Size * 8);
               // Counts the set bits of the mask across the pointer width (32 or 64 bits). For
               // example, a mask of binary 1011 gives 3.
               for (int i = 0; i < bitSize; i++)
               {
                  if (((theProcessorAffinity >> i) & 1) == 1)
                  {
                     cpuCount++;
                  }
               }
            }
         }
         catch (Exception ex)
         {
            Log.LogWrite(ErrorMessageString(ex));
         }
         finally
         {
            Log.LogWrite(string.Format("Exit {0}()...", MethodBase.GetCurrentMethod().Name));
         }

         return cpuCount;
      }
      /// <summary>
      /// Given a string directory that contains a portion of URL application name
      /// retrieve full URL
      /// </summary>
      /// <param name="content">Contains the location where the application URL is located</param>
      /// <returns>String containing URL</returns>
      private static string GetApplicationUrl(string content)
      {
         // If nothing in the registry matches, the caller gets back the content it passed in.
         var url = content;
         try
         {
            // From here on, content holds only the trailing path segment, including its leading
            // slash, for example "/app".
            content = FindApplicationNameInURL(content);


            var browserRegKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Internet Explorer\\TypedURLs");

            var registryIndex = 1;
            try
            {
               // This loop has no exit condition of its own. It runs through url1, url2, and so
               // on, and ends when reading a missing value throws; the empty catch swallows that
               // exception. A later match replaces an earlier one.
               while (true)
               {
                  var registryKey = "url" + registryIndex.ToString(CultureInfo.InvariantCulture);

                  var oRetVal = browserRegKey.GetValue(registryKey).ToString();

                  if (string.IsNullOrEmpty(oRetVal).Equals(false))
                  {
                     if (oRetVal.ToUpper().Contains(content.ToUpper()))
                        url = oRetVal.Substring(0, oRetVal.ToUpper().IndexOf(content.ToUpper(), StringComparison.Ordinal) + content.Length) + '/';
                  }

                  registryIndex++;
               }
            }
            catch
            {
               // no-op
            }
         }
         catch (Exception ex)
         {
            UpdateEventViewer(ex.Message, EventLogEntryType.Warning);
         }
         return url;
      }

      /// <summary>
      /// Examines a given content to find the application name portion
      /// of a string that contains a URL.  This name is used to find full URL
      /// from the registry.
      /// </summary>
      /// <param name="content">String that is used to find application name</param>
      /// <returns>String containing application name</returns>
      private static string FindApplicationNameInURL(string content)
      {
         var temp = content.EndsWith("/") ? content.Remove(content.Length - 1) : content;
         temp = temp.Substring(temp.LastIndexOf('/'));
         return temp;
      }

      /// <summary>
      /// Get Product Version number
      /// </summary>
      /// <returns> Product Version from the assembly file</returns>
      private static string GetProductVersion()
      {
         // GetEntryAssembly can be null when the code is hosted, so the executing assembly is used
         // as a fallback.
         var ass = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
         var fileVerInfo = FileVersionInfo.GetVersionInfo(ass.Location);
         return fileVerInfo.ProductVersion;
      }
      #endregion
      #region Background Worker Related
      /// <summary>
      /// Get data via Web Services 
      /// </summary>
      private void RunGetSqlDataViaWebServices()
      {
         var sw = new Stopwatch();
         sw.Start();
         Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

         try
         {
            // Clears the web-service cancel flag left over from any previous run before the new
            // one starts.
            ArcStateItems._cancellationPendingWebService = false;
            btnBeginAllArcProcesses.Enabled = true;

            ArcStateItems._msgs = string.Format(Properties.Resources.RES_RestoreStatusSectionDivider);
            // The section divider starts on a new line only when the status box already holds more
            // than four characters.
            PopulateStatusTextBox(ArcStateItems._msgs, (txtBoxStatus.Text.Length > 4));

            ArcStateItems._msgs = Properties.Resources.SRIPArchiveClientForm_RunGetSqlDataViaWebServices_PHASE_1_of_5_Get_SQL_Data;
            PopulateStatusTextBox(ArcStateItems._msgs, true);

            ArcStateItems._msgs = string.Format(Properties.Resources.RES_StartDateTime,  DateTime.Now.ToString("u"));
            PopulateStatusTextBox(ArcStateItems._msgs, true);

            ArcStateItems._msgs = string.Format(Properties.Resources.RES_AuthenticatingRequestPleaseWait);
            PopulateStatusTextBox(ArcStateItems._msgs, true);

            // Controls are disabled before the worker starts so the run's settings cannot be
            // changed while it executes.
            DisableControls(true);
            _bgWorkerSqlDataWebService.RunWorkerAsync();
         }
         finally
         {
            Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(sw)));
         }
      }

      #region SRIPArchiveClientForm.cs
      /// <summary>
      /// Perform the data retrieval in the background worker so as to not block the UI.
      /// </summary>
      /// <param name="sender">Object the event handler is attached to.</param>
      /// <param name="e">Provides event data</param>
      private void BgWorkerSqlDataWebServiceDoWork(object sender, DoWorkEventArgs e)
      {
         var sw = new Stopwatch();
         sw.Start();
         Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

         var isInvalidVersionError = false;
         var isInvalidCredentialsError = false;

         var backgroundWorker = sender as BackgroundWorker;

         try
         {
            // All coordination events are reset before a new run. Otherwise a signal left over
            // from an earlier run would release waits at once.
            ArcStateItems.AutoEventMultiFileDownload.Reset();
            ArcStateItems.AutoEventMaxMultiFileDownloadExceeded.Reset();
            ArcStateItems.AutoEventAllSQLDataRetrieved.Reset();
            ArcStateItems.AutoEventAllAudioFilesDownloaded.Reset();
            ArcStateItems.AutoEventAllScreenRecordingFilesDownloaded.Reset();
            ArcStateItems.AutoEventAllMessageAttachmentFilesDownloaded.Reset();
            ArcStateItems.AutoEventAllVideoCallZipFilesDownloaded.Reset();

            _recordingFileLinks = new List<string>();
            // The dictionary is replaced under the same lock that other threads use to change it,
            // so none of them sees it half-swapped.
            lock (ArcStateItems._modifyArchiveWebClientDictionaryLock)
            {
               _archiveWebClientsDictionary = new Dictionary<ArchiveWebClient, DownLoadFileObject>();
            }

            _dropOuts = new List<string>();

            // check existence of temp iso dir...
            if (!Directory.Exists(ArcStateItems._isoDirectoryLayout))
               Directory.CreateDirectory(ArcStateItems._isoDirectoryLayout);

            // Get SQL data 
            GetSQLData(backgroundWorker);
            // Each catch below records its own error flag and result text in ArcStateItems for the
            // completion handler, and requests cancellation.
            e.Result = "Success";
         }
         catch (ArcInvalidVersionException ex)
         {
            isInvalidVersionError = true;
            ArcStateItems._arcInvalidVersionError = true;
            ArcStateItems._msgs = ErrorMessageString(ex);
            UpdateEventViewer(ArcStateItems._msgs, EventLogEntryType.Error);

            if (e.Cancel == false && backgroundWorker != null)
            {
               backgroundWorker.CancelAsync();
            }

            e.Cancel = true;
            e.Result = "4. File Download Failure";
            ArcStateItems._bgWorkerErrorMsgs = ex.Message;
         }
         catch (ArcInvalidCredentialsException ex)
         {
            isInvalidCredentialsError = true;
            ArcStateItems._arcInvalidCredentialsError = true;
            ArcStateItems._msgs = ErrorMessageString(ex);
            UpdateEventViewer(ArcStateItems._msgs, EventLogEntryType.Error);

            if (e.Cancel == false && backgroundWorker != null)
            {
               backgroundWorker.CancelAsync();
            }

            e.Cancel = true;
            e.Result = "3. File Download Failure";
            ArcStateItems._bgWorkerErrorMsgs = ex.Message;
         }
         catch (ArcDownloadTimeoutException ex)
         {
            ArcStateItems._arcDownLoadTimeOutError = true;
            if (e.Cancel == false && backgroundWorker != null)
            {
               backgroundWorker.CancelAsync();
            }

            e.Cancel = true;
            e.Result = "File Download Timeout";
            ArcStateItems._bgWorkerErrorMsgs = ex.Message;
         }
         catch (SRIPArchiveClientFormException ex)
         {
            ArcStateItems._cancellationWebServiceError = true;
            if (e.Cancel == false && backgroundWorker != null)
            {
               backgroundWorker.CancelAsync();
            }

            e.Cancel = true;
            e.Result = "Web Service Failure";
            ArcStateItems._bgWorkerErrorMsgs = ex.Message;
         }
         catch (FileNotFoundException ex)
         {
            ArcStateItems._filesNotFoundError = true;
            if (e.Cancel == false && backgroundWorker != null)
            {
               backgroundWorker.CancelAsync();
            }

            e.Cancel = true;
            e.Result = "1. File Download Failure";
            ArcStateItems._bgWorkerErrorMsgs = ex.Message;
         }
         catch (Exception ex)
         {
            ArcStateItems._msgs = ErrorMessageString(ex);
            UpdateEventViewer(ArcStateItems._msgs, EventLogEntryType.Error);
            if (e.Cancel == false && backgroundWorker != null)
            {
               backgroundWorker.CancelAsync();
            }

            e.Cancel = true;
            e.Result = "2. File Download Failure";
            ArcStateItems._bgWorkerErrorMsgs = ex.Message;
         }
         finally
         {
            if (backgroundWorker != null)
            {
               // e.Cancel is overwritten here with the worker's CancellationPending state,
               // replacing the values set in the catch blocks. After a cancel, the method waits
               // for in-flight downloads to finish, except after version or credential errors,
               // which skip the wait.
               e.Cancel = backgroundWorker.CancellationPending;
               if ((e.Cancel) && !isInvalidVersionError && !isInvalidCredentialsError)
               {
                  WaitForDownloadsToComplete(backgroundWorker);
               }

            }

            Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(sw)));
         }
      }
      /// <summary>
      /// Reflect progress updates in the status text box and the status bar.
      /// </summary>
      /// <param name="sender">Object the event handler is attached to</param>
      /// <param name="e">Provides event progress data</param>
      private void BgWorkerSqlDataWebServiceProgressChanged(object sender, ProgressChangedEventArgs e)
      {
         // The UserState type selects the update: a string is appended to the status box, a
         // StringBuilder replaces the status label, and an ObjProgressInfo drives the progress
         // display. Any other type is ignored.
         try
         {
            if (e == null)
            {
               return;
            }

            // Status message
            var message = e.UserState as string;
            if (!string.IsNullOrEmpty(message))
            {
               PopulateStatusTextBox(message, true);
               return;
            }

            // Status update
            if (e.UserState is System.Text.StringBuilder)
            {
               toolStripStatusLabel.Text = e.UserState.ToString().Trim();
               return;
            }

            var i = e.UserState as ObjProgressInfo;
            if (i == null)
            {
               return;
            }

            // The start-up summary is written once per run, on the first ObjProgressInfo report,
            // and the flag is then cleared.
            if (ArcStateItems._showStartUpMsg)
            {
               PopulateStatusTextBox(
                  string.Format(Properties.Resources.RES_AuthenticatedSuccessfullyFoundData,
                  ArcStateItems._countInitialNumberOfCallsExpectedToDownLoad,
                  ArcStateItems._maxNumberOfFilesToDownloadConcurrently),
                  true);

               PopulateStatusTextBox(
                  string.Format(
                    Properties.Resources.RES_AuthenticatedSuccessfullyFoundDataPartTwoUpdated,
                  !ArcStateItems._doNotCreateISOImage ? Properties.Resources.RES_True : Properties.Resources.RES_False,
                  !ArcStateItems._doNotUpdateArchiveDbTables ? Properties.Resources.RES_True : Properties.Resources.RES_False,
                  ArcStateItems._doNotDeleteDownloadedFiles ? Properties.Resources.RES_True : Properties.Resources.RES_False,
                  NumberOfCPUs,
                  NumberOfCPUConnections,
                  NumberOfCPUs * NumberOfCPUConnections,
                  RequestedConnectionLimit,
                  SetDate(dtpStartDate, dtpStartTime).ToString("u"),
                  SetDate(dtpEndDate, dtpEndTime).ToString("u"),
                  ArcStateItems._includeArchivedCalls ? Properties.Resources.RES_True : Properties.Resources.RES_False),
                  true);

               Log.LogWrite(string.Format(Properties.Resources.RES_AuthenticatedSuccessfullyFoundDataPartTwo,
                  !ArcStateItems._doNotCreateISOImage,
                  !ArcStateItems._doNotUpdateArchiveDbTables,
                  ArcStateItems._doNotDeleteDownloadedFiles,
                  NumberOfCPUs,
                  NumberOfCPUConnections,
                  NumberOfCPUs * NumberOfCPUConnections,
                  RequestedConnectionLimit,
                  SetDate(dtpStartDate, dtpStartTime),
                  SetDate(dtpEndDate, dtpEndTime),
                  ArcStateItems._includeArchivedCalls)
                           .Replace(string.Format(@"\r\n"), Environment.NewLine));

               ArcStateItems._showStartUpMsg = false;
            }

            // For example, a ProgressPercentage of 25 with a RecCount of 200 gives 12. The result
            // is cut down to an int, not rounded.
            var percentComplete = (int)((e.ProgressPercentage / double.Parse(i.RecCount.ToString(CultureInfo.InvariantCulture))) * 100);
           

            toolStripProgressBar.Value = percentComplete * 2;
            // Each report counts as one processed task. The increment is interlocked because the
            // counter is shared with the download threads.
            var count = Interlocked.Increment(ref _totalTasksProcessed);

            toolStripStatusLabel.Text = string.Format(Properties.Resources.RES_FileCountFilesRemainingPctCompletedTimeRemaining,
               i.RecCount, ArcStateItems._countOfFilesRemainingToDownload, Math.Ceiling((count*100.0)/i.RecCount).ToString("0"), TimeRemainingEstimate(_totalTasksToProcess, count));

            // The final report also writes how many files went into the archive, with its name and
            // the elapsed time.
            if (i.Completed)
            {
               PopulateStatusTextBox(string.Format(Properties.Resources.RES_DownloadedXNumberOfFilesForArchive,
                  ObjFileImageInfo.PathsAndFileNames.Count.ToString(CultureInfo.InvariantCulture),
                  ObjFileImageInfo.ArchiveFileName, FormatElapsedTime(ARCStateItems.TimeRemainingEstimates)), true);
            }
         }
         catch
         {
            // No-op
         }
      }
      #endregion
      #endregion
   }
}
