/*
 * Reads the application settings into static fields when Program is first used, and holds the
 * run-wide state that the download code in the other part of this class shares with its completion
 * handlers. That state includes the option flags, the file counters, the AutoResetEvents that
 * signal finished stages, the locks, and the table of active web clients. The helpers here print
 * messages and usage text, write to the event log, and run the start-up checks: a single running
 * instance, a known time zone and the server address. They also derive file names and format
 * elapsed and remaining time for the progress output.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using CTI.emPulse.Business;
using Microsoft.Win32;
using PelroNo;
using TimezoneFunctions.TimeZoneInfo;

namespace GarmeTor
{
    partial class Program
    {
        #region Configuration (GarmeTor.exe.config)

        /// <summary>
        /// Unlike its neighbours this field is not readonly, so it can be reassigned after
        /// start-up. ValidDomainRequiredInstructions and WorkingParameterState print whatever value
        /// it holds at that moment.
        /// </summary>
        private static string _callRecordingURL = ConfigurationManager.AppSettings["ARCURL"];
        private static readonly string _isoDirectoryLayout = ConfigurationManager.AppSettings["ISODirectoryLayout"];
        private static readonly string _outputISOFileName = ConfigurationManager.AppSettings["OutputISOFileName"];
        private static readonly string _appName = ConfigurationManager.AppSettings["AppName"];
        private static readonly string _audioExtensionConfigItem = ConfigurationManager.AppSettings["AudioExtensionList"];
        private static readonly string _validFileExtensionsConfigItem = ConfigurationManager.AppSettings["ValidFileExtensions"];
        /// <summary>
        /// Math.Max sets a floor of one, so a setting of 0 or -2 still gives one attempt. A missing
        /// or non-numeric setting gives the default of 3.
        /// </summary>
        private static int _maxAttemptsToContactServer = Math.Max(1, ReadIntSetting("MaxAttemptsToContactServer", 3));
        /// <summary>
        /// Download slots, with the same floor of one. WaitForFreeDownloadSlot compares
        /// _currentDownloadFileCount against this value, so "0" in the config still lets one
        /// download run.
        /// </summary>
        private static readonly int _maxDownloadFileCount = Math.Max(1, ReadIntSetting("MaxNumberFilesToDownloadAtOnce", 4));
        /// <summary>
        /// No floor is applied here, so a zero or negative setting is kept exactly as written.
        /// </summary>
        private static readonly int _archiveNumberOfDaysLimit = ReadIntSetting("ArchiveNumberOfDaysLimit", 31);

        #endregion

        #region Run state

        /// <summary>
        /// Set during argument handling. IsValidTimeZone checks it against the loaded tz data, and
        /// WorkingParameterState prints it.
        /// </summary>
        private static string _timezone;
        private static string _username;
        /// <summary>
        /// Layout of the image: 1 is the single layout and 2 the digital layout, as the usage text
        /// lists them.
        /// </summary>
        private static int _isoFileFormatType = 1;
        private static bool _includeArchivedCalls;
        private static bool _updateArchiveDbTables;
        /// <summary>
        /// The download flags are stored negated: true means skip. Message and video call files are
        /// therefore left out unless a switch turns them on, and every reader has to invert the
        /// flag, as WorkingParameterState and DoWork do.
        /// </summary>
        private static bool _doNotDownloadMessageFiles = true;
        private static bool _doNotDownloadVideoCallZipFiles = true;
        private static bool _screenRecordingDownloadZip = true;
        private static bool _useTestDateRange;
        private static bool _oneDay10MinutesTest;

        private static List<string> _audioExtensionList = new List<string>();
        private static List<string> _validFileExtensionsList = new List<string>();

        /// <summary>
        /// Counters shared by the main loop and the download callbacks. The processors in the other
        /// part change _currentDownloadFileCount and _physicalFilesToDownLoadCount with
        /// Interlocked, because completions can arrive on other threads.
        /// </summary>
        private static int _filesFoundCount;
        private static int _physicalFilesToDownLoadCount;
        private static int _currentDownloadFileCount;
        private static int _countOfFilesThatHaveCompletelyDownloaded;
        private static int _totalNumberOfAudioFilesToDownload;
        private static int _totalNumberOfScreenRecordingFilesToDownload;
        private static int _screenRecordingsToDownLoadCount;
        private static int _countMessagesExpectedToDownLoad;
        private static int _countOfAudioWithNoRecordingFileLocation;
        private static int _countOfScreenRecordingWithNoRecordingFileLocation;

        /// <summary>
        /// Each Set releases one waiting thread and then resets the event. WaitForFreeDownloadSlot
        /// blocks on _autoEventMaxMultiFileDownloadExceeded whenever the download limit is reached.
        /// </summary>
        private static readonly AutoResetEvent _autoEventAllAudioFilesDownloaded = new AutoResetEvent(false);
        private static readonly AutoResetEvent _autoEventScreenRecordingFilesDownloaded = new AutoResetEvent(false);
        private static readonly AutoResetEvent _autoEventAllVideoCallZipFilesDownloaded = new AutoResetEvent(false);
        private static readonly AutoResetEvent _autoEventAllMessagesFilesDownloaded = new AutoResetEvent(false);
        private static readonly AutoResetEvent _autoEventMultiFileDownload = new AutoResetEvent(false);
        private static readonly AutoResetEvent _autoEventMaxMultiFileDownloadExceeded = new AutoResetEvent(false);

        /// <summary>
        /// _downloadPadLock serialises the starting of downloads. The second lock guards
        /// _archiveWebClientsDictionary, which the callbacks can touch while new downloads are
        /// being started.
        /// </summary>
        private static readonly object _downloadPadLock = new object();
        private static readonly object _modifyArchiveWebClientDictionaryLock = new object();
        /// <summary>
        /// Maps each client that StartFileDownLoad has started to the DownLoadFileObject it is
        /// downloading.
        /// </summary>
        private static readonly Dictionary<ArchiveWebClient, DownLoadFileObject> _archiveWebClientsDictionary = new Dictionary<ArchiveWebClient, DownLoadFileObject>();

        #endregion

        /// <summary>
        /// Parses an integer application setting and falls back to defaultValue on failure.
        /// </summary>
        private static int ReadIntSetting(string key, int defaultValue)
        {
            int value;
            // A missing key gives null, and TryParse fails on null, on "4x" and on values beyond
            // the int range, so all of these return the default. Surrounding spaces are accepted,
            // so " 6 " gives 6.
            return int.TryParse(ConfigurationManager.AppSettings[key], out value) ? value : defaultValue;
        }

        #region Messages

        /// <summary>
        /// Prints the message, and the usage text when asked.
        /// </summary>
        private static void DisplayError(string errorMessage, bool showUsage)
        {
            if (!string.IsNullOrEmpty(errorMessage))
            {
                Console.WriteLine("\n" + errorMessage);
            }

            // The message is printed first, so a call with showUsage true shows the error above
            // the usage text.
            if (!showUsage) return;

            Console.WriteLine(@"
GarmeTor writes the recorded calls, screen recordings and messages of a period into an ISO image,
with an index (CSV) of its files.

Usage:
  GarmeTor.exe /startDate:<date> /endDate:<date> /timezone:<zone> /volumeName:<name>
               /userName:<user> /password:<password> /imageOutputDirectory:<folder> [options]
  GarmeTor.exe /lastnDays:<n> ...              the last n days up to yesterday, instead of the dates
  GarmeTor.exe /archiveRecycleBin:true ...     the calls in the recycle bin, instead of the dates
  GarmeTor.exe /tz                             lists the names /timezone accepts
  GarmeTor.exe /?                              shows this text

The dates are days in the time zone given (00:00:00 to 23:59:59), e.g. 2024-01-15.
Parameters take the forms /name:value, -name value or --name=value.

Options (true or false):
  /isAdmin                     search the calls of all users
  /includeArchivedCalls        include calls that are archived already
  /downloadMessageFiles        add the messages, their attachments and related records
  /downloadVideoCallZipFiles   add the video call files
  /zipScreenRecordings         fetch screen recordings zipped (default true)
  /updateArchiveDbTables       record the archive on the server
  /useTestDateRange            take /startDate and /endDate with their own times
  /oneDay10MinutesTest with /tenMinuteStartHour:<HH>   with /lastnDays: ten minutes of yesterday
  /isoFileFormatType:<1|2>     1 single layout, 2 digital layout");
        }

        /// <summary>
        /// Builds the "Exception Details" text for the event log from the whole chain of inner
        /// exceptions.
        /// </summary>
        private static string ErrorMessageString(Exception ex)
        {
            var details = new StringBuilder();
            // Walks the chain from the outer exception inward and adds one block per exception,
            // formatted by ExceptionTypeMessageStacktraceFormat. An exception with one inner
            // exception therefore yields two blocks, outer first.
            for (var exception = ex; exception != null; exception = exception.InnerException)
            {
                details.AppendLine().AppendFormat(ExceptionTypeMessageStacktraceFormat, exception.GetType().Name, exception.Message, exception.StackTrace).AppendLine();
            }

            // A null ex adds nothing, so the result is an empty string rather than a bare heading.
            return details.Length > 0 ? "\r\n\r\nException Details:" + details : string.Empty;
        }

        /// <summary>
        /// Creating a source needs rights to the event log; any failure gives false.
        /// </summary>
        private static bool CreateEventLogSource()
        {
            try
            {
                // SourceExists can itself throw when some logs cannot be searched, so the check
                // sits inside the try together with the creation.
                if (!EventLog.SourceExists(_appName))
                {
                    // The source is registered under the Application log. Creating it normally
                    // needs administrative rights, and a refusal falls through to the catch.
                    EventLog.CreateEventSource(_appName, "Application");
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Writes to the event log under the application's source; a failure to write is ignored.
        /// </summary>
        private static void UpdateEventViewer(string eventMsg, EventLogEntryType logEntryType)
        {
            try
            {
                EventLog.WriteEntry(_appName, eventMsg, logEntryType);
            }
            catch (Exception ex)
            {
                // The event log is optional here. A failure to write is shown on the console and
                // the run carries on.
                Console.WriteLine("Unable to write to the event log: " + ex.Message);
            }
        }

        private static void ShowErrorAndOpenConfigFileInNotepad(string errorMessage)
        {
            // The path of the running program's .config file, which holds the settings read above.
            var configFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            Console.WriteLine("\n" + errorMessage);
            Console.WriteLine("Correct the settings in " + configFile);
            // The error is also written to the event log, so it is kept even when the console
            // window closes.
            UpdateEventViewer(errorMessage, EventLogEntryType.Error);
            try
            {
                // The path is quoted so that a folder containing spaces reaches Notepad as one
                // argument. If Notepad cannot be started, the only effect is a console line.
                Process.Start("notepad.exe", "\"" + configFile + "\"");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Unable to open it in Notepad: " + ex.Message);
            }
        }

        private static void ValidDomainRequiredInstructions()
        {
            ShowErrorAndOpenConfigFileInNotepad(string.Format(
                "The Call Recording URL, {0}, still holds the placeholder VALIDDOMAINNAMEREQUIREDHERE.\n" +
                "Replace it in the ARCURL setting with the name of the call recording server, or install again with /UXURL=<server>.",
                _callRecordingURL));
        }

        private static void WorkingParameterState(FileImageInfo objFileImageInfo)
        {
            Console.WriteLine("\nWorking parameters:");
            // Prints the address with ArchiveWebServiceURLPostPend appended, so the line shows the
            // full service address and not only the base setting.
            Console.WriteLine("  Call Recording URL:   " + _callRecordingURL + ArchiveWebServiceURLPostPend());
            Console.WriteLine("  ISO layout folder:    " + _isoDirectoryLayout);
            Console.WriteLine("  Archive file:         " + objFileImageInfo.ArchiveFileName);
            Console.WriteLine("  Volume name:          " + objFileImageInfo.VolumeName);
            Console.WriteLine("  User name:            " + objFileImageInfo.UserName);
            Console.WriteLine("  Time zone:            " + _timezone);
            // A recycle-bin run has no date range, so the dates are printed only for a dated run.
            if (objFileImageInfo.ArchiveRecyleBin)
            {
                Console.WriteLine("  Recycle bin:          true");
            }
            else
            {
                // The "s" format with the invariant culture prints a sortable form such as
                // 2024-01-15T05:00:00, whatever the machine's culture is.
                Console.WriteLine("  Start date (UTC):     " + objFileImageInfo.StartDateRange.ToString("s", CultureInfo.InvariantCulture));
                Console.WriteLine("  End date (UTC):       " + objFileImageInfo.EndDateRange.ToString("s", CultureInfo.InvariantCulture));
            }
            Console.WriteLine("  Admin:                " + objFileImageInfo.IsAdmin);
            Console.WriteLine("  Archived calls:       " + _includeArchivedCalls);
            // The negated skip flags are inverted here, so each line reads true when those files
            // are included.
            Console.WriteLine("  Message files:        " + !_doNotDownloadMessageFiles);
            Console.WriteLine("  Video call files:     " + !_doNotDownloadVideoCallZipFiles);
            Console.WriteLine("  Zip screen recordings:" + _screenRecordingDownloadZip);
            Console.WriteLine("  Update archive tables:" + _updateArchiveDbTables);
            Console.WriteLine("  ISO format type:      " + _isoFileFormatType);
            Console.WriteLine("  Downloads at once:    " + _maxDownloadFileCount);
            Console.WriteLine("  Server attempts:      " + _maxAttemptsToContactServer);
        }

        #endregion

        #region Start-up checks

        /// <summary>
        /// True when another process runs this program. Under Mono every program runs as the mono
        /// process, so its command line is read to tell them apart.
        /// </summary>
        private static bool HasPriorInstance()
        {
            // Any other process with the same process name counts as a prior instance. The current
            // process is excluded by its Id.
            var current = Process.GetCurrentProcess();
            var exeName = Path.GetFileName(typeof(Program).Assembly.Location);
            foreach (var process in Process.GetProcesses().Where(p => p.Id != current.Id))
            {
                try
                {
                    var cmdline = "/proc/" + process.Id + "/cmdline";
                    // On Linux, /proc/<id>/cmdline holds the arguments separated by NUL bytes.
                    // "mono\0/opt/app/GarmeTor.exe\0/tz\0" splits to mono, /opt/app/GarmeTor.exe,
                    // /tz and a trailing empty entry. Where /proc does not exist, the array stays
                    // empty and only the name test applies.
                    var args = File.Exists(cmdline) ? File.ReadAllText(cmdline).Split('\0') : new string[0];
                    if (process.ProcessName == current.ProcessName ||
                        (args.Length > 1 && Path.GetFileName(args[0]).StartsWith("mono") && args.Any(a => Path.GetFileName(a) == exeName)))
                    {
                        return true;
                    }
                }
                catch
                {
                    // the process has ended meanwhile
                }
            }
            return false;
        }

        private static bool IsValidTimeZone()
        {
            try
            {
                // A zone counts as valid when converting the current time succeeds. The first call
                // also loads the tz data through TimeZoneData, and any failure, such as unreadable
                // data files, makes the zone invalid.
                return !string.IsNullOrEmpty(_timezone) && TimeZoneData.ConvertTimeZoneToUtc(DateTime.Now, _timezone).HasValue;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Lists the zones of the Windows-to-Olson map, the names /timezone accepts.
        /// </summary>
        private static void ShowTimeZoneList()
        {
            // Built from the same two settings TimeZoneData uses, so this list names the same
            // zones it accepts.
            var mapDir = ConfigurationManager.AppSettings["DestinationDir"] + ConfigurationManager.AppSettings["WindowsToOlsonMapDir"];
            // The call fills this dictionary by reference. This listing does not use it.
            Dictionary<int, OlsonTimeZoneInfo> friendlyNames = null;
            try
            {
                var names = OlsonTimeZoneInfo.GetWindowsToOlsonNameMap(mapDir, ref friendlyNames);
                Console.WriteLine("\nTime zones for /timezone:");
                foreach (var name in names)
                {
                    // The Olson name is left-aligned in a 32-character column, followed by the
                    // Windows name.
                    Console.WriteLine("  {0,-32} {1}", name.OlsonName, name.WindowsName);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("\nUnable to read the time zone list in {0}: {1}", mapDir, ex.Message);
            }
        }

        /// <summary>
        /// Replaces the placeholder host with the address the user typed for this application in
        /// Internet Explorer (HKCU TypedURLs); without one the content comes back as it was.
        /// </summary>
        private static string GetApplicationUrl(string content)
        {
            var url = content;
            try
            {
                var trimmed = content.EndsWith("/") ? content.Remove(content.Length - 1) : content;
                var applicationName = trimmed.Substring(trimmed.LastIndexOf('/'));
                using (var typedUrls = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Internet Explorer\\TypedURLs"))
                {
                    // Without a TypedURLs key the content is returned as it is.
                    if (typedUrls == null) return url;
                    // Reads url1, url2 and so on, and stops at the first missing number, so a gap
                    // ends the scan.
                    for (var index = 1; typedUrls.GetValue("url" + index) != null; index++)
                    {
                        var typedUrl = typedUrls.GetValue("url" + index).ToString();
                        // Matches regardless of case. Later matches overwrite earlier ones, so the
                        // last matching urlN wins.
                        var at = typedUrl.ToUpper().IndexOf(applicationName.ToUpper(), StringComparison.Ordinal);
                        if (at >= 0)
                        {
                            url = typedUrl.Substring(0, at + applicationName.Length) + '/';
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UpdateEventViewer(ex.Message, EventLogEntryType.Warning);
            }
            return url;
        }

        #endregion

        #region Helpers

        private static string GetRecordingFileName(string recordingFileLocation)
        {
            // The Replace is used only to find the last separator. Because it keeps the length
            // unchanged, the index is valid in the original string. "\\srv\rec\abc.SRF" gives
            // "abc.SRF".
            var recordingFileName = recordingFileLocation.Substring(recordingFileLocation.Replace('/', '\\').LastIndexOf('\\') + 1);

            // Zipped screen recordings arrive as <name>.srf.zip.
            if (_screenRecordingDownloadZip && recordingFileName.ToLower().EndsWith(".srf"))
            {
                // The whole name is lowercased only in this case, so "abc.SRF" becomes
                // "abc.srf.zip", while other names keep their case.
                recordingFileName = recordingFileName.ToLower() + ".zip";
            }
            return recordingFileName;
        }

        private static string FormatElapsedTime(Stopwatch stopwatch)
        {
            var ts = stopwatch.Elapsed;
            // Days are folded into the hours. The last field is milliseconds divided by 10,
            // written with four digits, so 1 day 2:03:04.560 prints as "26:03:04.0056".
            return string.Format("{0:00}:{1:00}:{2:00}.{3:0000}", ts.Days * 24 + ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds / 10);
        }

        private static string TimeRemainingEstimate(Stopwatch stopwatch, int totalTasks, int completedTasks)
        {
            // Divides the elapsed time by the number of completed tasks and multiplies by the
            // tasks left. Math.Max avoids a division by zero when nothing has completed. For
            // example, 120 s with 10 of 50 done gives 12 s × 40 = 480 s, printed as "00:08:00".
            var remaining = TimeSpan.FromSeconds(stopwatch.Elapsed.TotalSeconds / Math.Max(1, completedTasks) * (totalTasks - completedTasks));
            return string.Format("{0:00}:{1:00}:{2:00}", remaining.Days * 24 + remaining.Hours, remaining.Minutes, remaining.Seconds);
        }

        #endregion
    }
}
