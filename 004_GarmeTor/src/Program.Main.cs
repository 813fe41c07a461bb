/*
 * Runs a command-line archiving job against an archive web service. Main parses the switches and
 * configuration, queries match counts and ID ranges for audio calls, screen recordings, video
 * calls and SMS messages, fetches the matching records, and totals how many physical files to
 * expect. It then hands everything to the download processor and calls DoWork when any files were
 * recorded. Argument parsing writes shared static fields (_timezone, _includeArchivedCalls, the
 * _doNotDownload flags and others) that the count queries and fetch steps read later, so parsing
 * must run first. The four count helpers start their outputs at -1 and log their results in
 * finally blocks. The video-call helper widens the call ID range the audio helper produced, so it
 * has to run after it.
 */
#region Application References...

using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Ports;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Runtime.InteropServices;
using System.Net.NetworkInformation;
using System.Web; // Reference ot HttpUtility
using System.Management;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Data.SqlTypes;
using System.Globalization;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Threading;
using PelroNo;
using ArchiveWebRefClassic = PelroNo.ArchiveWebRefClassic;
using CTI.emPulse.Business;

#endregion


namespace GarmeTor
{
    #region Class: Program

    partial class Program
    {
        #region Methods...

        /// <summary>
        /// Entry point. The run ends early, with nothing downloaded, on a help or time-zone switch,
        /// on another running instance, on a temp directory that cannot be created, on a service
        /// URL that cannot be resolved, or when argument parsing fails. Inside the main try,
        /// failures are written to the console and passed to DisplayError rather than rethrown.
        /// SRIPArchiveServerException is caught ahead of Exception so that only its own message is
        /// shown, without the generic wrapper text.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // params for this util app:
            // <MultiFileDownload>1</MultiFileDownload>
            // <VolumeName>SMS1</VolumeName>
            // <StartDate>09/07/2012 00:10:47</StartDate>
            // <EndDate>09/08/2012 23:57:09</EndDate>
            // <Username></Username>
            // <ImageOutputDirectory>C:\archivetest\</ImageOutputDirectory>
            // <Password></Password>
            // <LastnDays>-1</LastnDays>
            // <IsAdmin>1</IsAdmin>
            // <ExcludeArchivedFiles>0</ExcludeArchivedFiles>
            // <ArchiveRecycleBin>0</ArchiveRecycleBin>
            if (Environment.GetCommandLineArgs().Contains("-help") ||
                Environment.GetCommandLineArgs().Contains("-?") ||
                Environment.GetCommandLineArgs().Contains("/help") ||
                Environment.GetCommandLineArgs().Contains("/?"))
            {
                // An empty message is passed with the same true flag that every argument
                // validation error below uses.
                DisplayError("", true);
                return; // from main to help action
            }

            // Check for time zone list
            if (Environment.GetCommandLineArgs().Contains("/tz") ||
                Environment.GetCommandLineArgs().Contains("-tz"))
            {
                // The time-zone listing is a standalone action. No event log, instance check or
                // service call happens on this path.
                ShowTimeZoneList();
                return; // from main to timezone  action...
            }

            // A failure here only prints a notice. The run continues whether or not the source
            // exists.
            if(!CreateEventLogSource())
            {
                Console.WriteLine("\nINFO: Unable to create event log source...");
            }

            // Check to see if this instance is allowed to run!!!
            if (HasPriorInstance())
            {
                Console.WriteLine("\nAnother instance of this application is currently running in another process...");
                // The second instance records a warning and exits before touching the temp
                // directory or the service.
                UpdateEventViewer("Attempted to start application while it is currently running in another process; this instance was ended...", EventLogEntryType.Warning);
                return; // from main to another instance
            }

            // The lambdas are wrapped once and stored in static fields for the download code to
            // attach. The completed handler always forwards string.Empty as its extra argument.
            _downloadProgressChangedHandler = (sender, e) => WcDownloadProgressChanged(sender, e);
            _downloadFileCompletedHandler = (sender, e) => WcDownloadFileCompleted(sender, e, string.Empty);

            // Any exception from the existence check or from creation (bad path, access denied)
            // ends the run with error 3011.
            try
            {
                // check existence of temp iso dir...
                if (!Directory.Exists(_isoDirectoryLayout))
                    Directory.CreateDirectory(_isoDirectoryLayout);
            }
            catch
            {
                ShowErrorAndOpenConfigFileInNotepad("Error 3011 - Temp directory, " + _isoDirectoryLayout + ", doesn't exist...");
                return; // from main to dir exception...
            }

            // The timer starts before argument parsing, so the reported total run time includes
            // the count queries, the fetches and the downloads.
            Stopwatch elapsedTime = new Stopwatch();
            elapsedTime.Reset();
            elapsedTime.Start();

            // Caps the configured retry count at 7. A configured 10 becomes 7, and 3 stays 3.
            // There is no lower bound, so 0 or a negative value passes through unchanged.
            _maxAttemptsToContactServer = (_maxAttemptsToContactServer > 7) ? 7 : _maxAttemptsToContactServer; // pulled from config...

            // Each switch is later read through this indexer and checked against null to tell
            // whether it was supplied.
            Arguments cl = new Arguments(args);

            // Holds the run's credentials, date range and volume name, and later collects the
            // PathsAndFileNames that decide whether DoWork runs.
            FileImageInfo objFileImageInfo = new FileImageInfo();
            objFileImageInfo.Initialize();

            // new url determination because can't trust the Application.Windows.Url
            // If we find the multi url tag, then try and determine url to use local box
            if (_callRecordingURL.ToUpper().Contains("VALIDDOMAINNAMEREQUIREDHERE"))
            {
                // URL resolution is tried only when the configured URL contains the marker text.
                // ToUpper makes that match case-insensitive.
                _callRecordingURL = GetApplicationUrl(_callRecordingURL);
            }

            // If the resolved URL still carries the marker, the run stops with instructions before
            // any service call is made.
            if (_callRecordingURL.ToUpper().Contains("VALIDDOMAINNAMEREQUIREDHERE"))
            {
                ValidDomainRequiredInstructions();
                return; // of the process/utility here...stop/close
            }

            // The result arrays start empty rather than null. When a fetch is skipped, as the
            // message fetches are when message download is off, the later Length, Any and Count
            // checks then see zero items.
            ArchiveWebRefClassic.ArchiveWS objArchiveWebService = null;
            ArchiveWebRefClassic.RecordedCalls[] callDataRecordArray = new ArchiveWebRefClassic.RecordedCalls[0];
            ArchiveWebRefClassic.ScreenRecordingForArchival[] screenRecordingsArray = new ArchiveWebRefClassic.ScreenRecordingForArchival[0];
            ArchiveWebRefClassic.Message[] messagesArray = new ArchiveWebRefClassic.Message[0];
            ArchiveWebRefClassic.Message[] relatedMessagesArray = new ArchiveWebRefClassic.Message[0];
            ArchiveWebRefClassic.MessageAttachment[] messageAttachmentsArray = new ArchiveWebRefClassic.MessageAttachment[0];
            ArchiveWebRefClassic.MessageContentSupWS[] messageContentSupArray = new ArchiveWebRefClassic.MessageContentSupWS[0];
            ArchiveWebRefClassic.MessageCategoriesLink[] objMsgCatLinkArray = new ArchiveWebRefClassic.MessageCategoriesLink[0];

            // area for video call files...here
            VideoCallZipFile[] videoCallZipFilesCollection = new VideoCallZipFile[0];


            try
            {
                // Parsing must succeed before the service is used, because it sets the
                // credentials, date range and flags that every query below reads. A false return
                // means an error was already shown.
                if (!ProcessCommandLineAndConfigurationArgs(objFileImageInfo, cl, args))
                    return; // from main to param assignment false

                objArchiveWebService = ClassicArchiveWS;

                WorkingParameterState(objFileImageInfo);

                Console.WriteLine("\nAuthenticating user...\n");
                
                // One helper fills all ten values so that each fetch below gets its own ID range
                // and expected count.
                long minCallID, maxCallID; int totalCountOfAudioRecordsThatMatchCriteria, totalCountOfVideoCallsThatMatchCriteria;
                long minScreenRecordingID, maxScreenRecordingID; int totalCountOfVideoRecordsThatMatchCriteria;
                long minSmsMessageID, maxSmsMessageID; int totalCountOfSmsMessagesThatMatchCriteria;
                GetSqlResultSetCountsAndTheMinMaxIDs(objArchiveWebService, objFileImageInfo,
                    out minCallID, out maxCallID, out totalCountOfAudioRecordsThatMatchCriteria, out totalCountOfVideoCallsThatMatchCriteria,
                    out minScreenRecordingID, out maxScreenRecordingID, out totalCountOfVideoRecordsThatMatchCriteria,
                    out minSmsMessageID, out maxSmsMessageID, out totalCountOfSmsMessagesThatMatchCriteria);

                // The expected total is audio plus video-call matches, for example 40 + 5 = 45.
                // The video-call count is also passed alone, and the video zip file list is filled
                // through the ref argument.
                callDataRecordArray = GetRecordedCallDataFromWebServer(objFileImageInfo, objArchiveWebService, callDataRecordArray,
                    minCallID, maxCallID, (totalCountOfAudioRecordsThatMatchCriteria + totalCountOfVideoCallsThatMatchCriteria),
                    totalCountOfVideoCallsThatMatchCriteria, // <-- this passed param is used to reset the idx upper limit...
                    ref videoCallZipFilesCollection
                );
                // This step takes the call records and the video zip list, so it must follow the
                // call fetch.
                screenRecordingsArray = GetScreenRecordingVideoFromWebServer(objFileImageInfo, objArchiveWebService, screenRecordingsArray, callDataRecordArray,
                    minScreenRecordingID, maxScreenRecordingID, totalCountOfVideoRecordsThatMatchCriteria, videoCallZipFilesCollection);
                // _doNotDownloadMessageFiles is false only when downloadMessageFiles parsed as
                // true. Otherwise all five message arrays stay empty.
                if (!_doNotDownloadMessageFiles)
                {
                    messagesArray = GetMessagesFromWebServer(objFileImageInfo, objArchiveWebService, messagesArray,
                        minSmsMessageID, maxSmsMessageID, totalCountOfSmsMessagesThatMatchCriteria);
                    // Related messages, attachments, content-sup records and category links are
                    // looked up from the fetched messages, so they are requested only when at
                    // least one message came back.
                    if (messagesArray != null &&
                        messagesArray.Length > 0)
                    {
                        relatedMessagesArray = GetRelatedMessagesFromWebServer(objFileImageInfo, objArchiveWebService, messagesArray, relatedMessagesArray);
                        messageAttachmentsArray = GetMessageAttachmentsFromWebServer(objFileImageInfo, objArchiveWebService, messagesArray, messageAttachmentsArray);
                        messageContentSupArray = GetMessageContentSupFromWebServer(objFileImageInfo, objArchiveWebService, messagesArray, messageContentSupArray);
                        objMsgCatLinkArray = GetMessageCategoryLinks(objFileImageInfo, objArchiveWebService, messagesArray, objMsgCatLinkArray);
                    }
                }

                // take each and make a physical file version of the element all in the same folder
                _audioExtensionList = _audioExtensionConfigItem.ToUpper().Split(new char[] {';'}).ToList();
                // Both config lists are uppercased and split on ';', so "wav;Mp3" becomes WAV and
                // MP3. An empty config item gives a list holding one empty string.
                _validFileExtensionsList = _validFileExtensionsConfigItem.ToUpper().Split(new char[] { ';' }).ToList();
                
                // Only calls with a non-empty RecordingFileLocation count as files. Call records
                // without one add nothing to the expected total.
                int physicalFileCount = callDataRecordArray.Count(rfl => !string.IsNullOrEmpty(rfl.RecordingFileLocation));
                _totalNumberOfAudioFilesToDownload = physicalFileCount;

                // A null array becomes an empty list, so the download processor always receives a
                // list.
                List<ArchiveWebRefClassic.ScreenRecordingForArchival> allScreenRecordingsList = screenRecordingsArray != null ? new List<ArchiveWebRefClassic.ScreenRecordingForArchival>(screenRecordingsArray) : new List<ArchiveWebRefClassic.ScreenRecordingForArchival>();
                if (screenRecordingsArray != null)
                {
                    // Each screen recording counts as one file. Both static counters get the same
                    // number, and it is added to the running total.
                    _totalNumberOfScreenRecordingFilesToDownload = screenRecordingsArray.Length;
                    _screenRecordingsToDownLoadCount = _totalNumberOfScreenRecordingFilesToDownload;
                    physicalFileCount += _totalNumberOfScreenRecordingFilesToDownload;
                }
                
                List<VideoCallZipFile> videoCallZipFilesList = videoCallZipFilesCollection != null ? new List<VideoCallZipFile>(videoCallZipFilesCollection) : new List<VideoCallZipFile>();
                // Video zip files add to the expected total only when downloadVideoCallZipFiles
                // was enabled. The list itself is still passed on in full either way.
                if (videoCallZipFilesCollection != null && !_doNotDownloadVideoCallZipFiles)
                {
                    _totalNumberOfVideoCallZipFilesToDownload = videoCallZipFilesCollection.Length;
                    _countVideoCallZipFilesExpectedToDownLoad = _totalNumberOfVideoCallZipFilesToDownload;
                    physicalFileCount += _totalNumberOfVideoCallZipFilesToDownload;
                }

                // Expected message XML files are one main messages file when any message exists,
                // plus the supporting-file counts for each of the four file names. With the four
                // counts at 1, 2, 0 and 1, the total is 1 + 4 = 5.
                int totalSupportingMessageXmlFilesExpected;
                if (messagesArray != null)
                {
                    totalSupportingMessageXmlFilesExpected = 0;
                    totalSupportingMessageXmlFilesExpected += messagesArray.Any() ? 1 : 0;
                    totalSupportingMessageXmlFilesExpected += GetCountOfAllSupportingMessagingXmlFiles(messagesArray, _relatedMessagesXmlFileName);
                    totalSupportingMessageXmlFilesExpected += GetCountOfAllSupportingMessagingXmlFiles(messagesArray, _messageAttachmentsXmlFileName);
                    totalSupportingMessageXmlFilesExpected += GetCountOfAllSupportingMessagingXmlFiles(messagesArray, _messageContentSupXmlFileName);
                    totalSupportingMessageXmlFilesExpected += GetCountOfAllSupportingMessagingXmlFiles(messagesArray, _messageCategoriesLinkXmlFileName);
                    _totalNumberOfMessagesXmlFilesToDownload = totalSupportingMessageXmlFilesExpected;
                    
                    if(messageAttachmentsArray !=null &&
                        messageAttachmentsArray.Any())
                    {
                        // Each attachment counts as one file. With no attachments the field is
                        // left unchanged.
                        _totalNumberOfMessagesAttachmentsToDownload = messageAttachmentsArray.Length;
                    }

                    
                    // Message files to expect are XML files plus attachments. For example, 5 XML
                    // files and 4 attachments give 9, which is added to the physical file total.
                    _messagesToDownLoadCount = (_totalNumberOfMessagesXmlFilesToDownload + _totalNumberOfMessagesAttachmentsToDownload);
                    _countMessagesExpectedToDownLoad = _messagesToDownLoadCount;
                    Interlocked.Add(ref physicalFileCount, _messagesToDownLoadCount);
                }

                // Grand total example: 10 audio files + 2 screen recordings + 1 video zip + 9
                // message files = 22. This is the count that successful downloads are measured
                // against.
                _physicalFilesToDownLoadCount = physicalFileCount; // instance level count to evaluate succesfully downloaded files...
                // The tracking object starts with zero successes and an empty path and URL. It
                // carries the expected count and the run settings into the download processor.
                DownLoadFileObject downLoadFileObject = new DownLoadFileObject
                                                        {
                                                            _recCount = physicalFileCount,
                                                            _totalWeDownloadedSuccessfully = 0,
                                                            _rc = null,
                                                            _objFII = objFileImageInfo,
                                                            _downLoadPath = string.Empty,
                                                            _recordingLinkURL = string.Empty
                                                        };

                Console.WriteLine("Ready to start download call processor - file count: {0} ", _physicalFilesToDownLoadCount);
                // The processor receives every array and list built above. Its results show up
                // afterward in objFileImageInfo.PathsAndFileNames.
                DownLoadRecordedMediaProcessor(elapsedTime, objFileImageInfo, callDataRecordArray,
                                                            downLoadFileObject, allScreenRecordingsList, videoCallZipFilesList, physicalFileCount,
                                                            messagesArray, relatedMessagesArray, messageAttachmentsArray, messageContentSupArray,
                                                            objMsgCatLinkArray);

                // The archive step runs only when at least one path was recorded.
                if (objFileImageInfo.PathsAndFileNames.Count > 0)
                {
                    //  Since the compelted loop processed all requrested files, write out the archive as directed by the user...
                    DoWork(objFileImageInfo, objArchiveWebService, messageAttachmentsArray);
                    Console.WriteLine("Total Run Time: " + FormatElapsedTime(elapsedTime));
                }
                else // Found no calls to do any work with...
                {
                    // _filesFoundCount separates two cases: matches existed but nothing
                    // downloaded, or nothing matched at all.
                    Console.WriteLine(_filesFoundCount > 0 ? "Unable to download files, check event viewer." : "No calls found that match the search criteria");
                }
            }
            catch (SRIPArchiveServerException exArchiveSrv)
            {
                // The archive-server exception is written to the console, then its bare message
                // goes to DisplayError.
                Console.WriteLine(ErrorMessageString(exArchiveSrv));

                string errStrArchiveSrv = exArchiveSrv.Message;
                DisplayError(errStrArchiveSrv, false);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ErrorMessageString(ex));

                // Any other exception is reported with its message and its inner exception folded
                // into one text.
                string errStr = string.Format("An error occurred while running this application.\nError Msg: {0}\nInner Exception: {1}", ex.Message, ex.InnerException);
                DisplayError(errStr, false);
            }
            finally
            {
                // Null both objects out so they clean up
                cl = null;
                // The finally only clears the two locals. No other resources are released here.
                objFileImageInfo = null;
            }
        }

        /// <summary>
        /// Builds one line per argument with Aggregate. Any argument containing "password" is
        /// replaced by "/password:***", so "/userName:x" prints as given while "/password:y" prints
        /// masked. A null array throws ArgumentException.
        /// </summary>
        private static void PrintCommandLineArgs(string[] args)
        {
            if (args == null)
                throw new ArgumentException("args not found");

            string argsToprint = args.Aggregate(string.Empty,
                                                (current, arg) => current + ((!arg.Contains("password")) ? arg : ("/password:" + new string('*', 3))) + Environment.NewLine);
            Console.WriteLine("args:" + Environment.NewLine + argsToprint);
        }

        /// <summary>
        /// Reads the switches in a fixed order. A valid time zone, a date range (unless the recycle
        /// bin is archived), volumeName, userName, password and imageOutputDirectory are required,
        /// and each missing or invalid one shows an error and returns false. Boolean switches that
        /// fail bool.Parse fall back to a fixed default instead of failing.
        /// </summary>
        private static bool ProcessCommandLineAndConfigurationArgs(FileImageInfo objFileImageInfo, Arguments cl, string[] args)
        {
            // This timer is started here, before any service call or file work.
            objFileImageInfo.StartFileCreate = new Stopwatch();
            objFileImageInfo.StartFileCreate.Reset();
            objFileImageInfo.StartFileCreate.Start();

            // print args received...
            PrintCommandLineArgs(args);

            // Only 1 or 2 is accepted. Any other number, or text that TryParse turns into 0,
            // leaves _isoFileFormatType as it was.
            if (cl["isoFileFormatType"] != null && cl["isoFileFormatType"].ToString(CultureInfo.InvariantCulture).Length > 0)
            {
                int ISOLayoutValue;
                int.TryParse(cl["isoFileFormatType"].ToString(CultureInfo.InvariantCulture), out ISOLayoutValue);
                if (ISOLayoutValue > 0 && ISOLayoutValue < 3)   //   Single Layout(1, Digital Layout(2) and Mutli-Layout(3)
                {
                    _isoFileFormatType = ISOLayoutValue;
                }
            }
            // *******************************
            if (cl["multiFileDownload"] != null && cl["multiFileDownload"].ToString(CultureInfo.InvariantCulture).Length > 0)
            {
                int useMultiFileDownloadCode;
                int.TryParse(cl["multiFileDownload"].ToString(CultureInfo.InvariantCulture), out useMultiFileDownloadCode);
            }


            // tz is a required param

            if (cl["timezone"] != null && cl["timezone"].ToString(CultureInfo.InvariantCulture).Length > 0)
            {
                // A supplied timezone replaces the current _timezone. Without the switch the
                // existing value is kept, and it is still validated below.
                _timezone = cl["timezone"].ToString(CultureInfo.InvariantCulture);
            }

            // check the timezone and display error if invalid...
            if (!IsValidTimeZone())
            {
                // The run stops here before any date is converted, because every conversion below
                // depends on _timezone.
                DisplayError(_timezone + " is an invalid time zone name...", true);
                return false;
            }

            // bool.Parse accepts only true or false text, in any case. A value such as "1" throws
            // and falls back to false.
            if (cl["archiveRecycleBin"] != null) // Read the Archive Recyle Bin
            {
                try
                {
                    objFileImageInfo.ArchiveRecyleBin = bool.Parse(cl["archiveRecycleBin"].ToString(CultureInfo.InvariantCulture));
                }
                catch
                {
                    objFileImageInfo.ArchiveRecyleBin = false;
                }
            }
            else
                objFileImageInfo.ArchiveRecyleBin = false;

            // When true, startDate and endDate are parsed as full date-times instead of having
            // 00:00:00 and 23:59:59 appended.
            if (cl["useTestDateRange"] != null)
            {
                try
                {
                    _useTestDateRange = bool.Parse(cl["useTestDateRange"].ToString(CultureInfo.InvariantCulture));
                }
                catch
                {
                    _useTestDateRange = false;
                }
            }
            else
                _useTestDateRange = false;

            // validate params and print error messages if something is missing...
            if (!objFileImageInfo.ArchiveRecyleBin)
            {
                // A positive lastnDays takes precedence over startDate and endDate. Zero, a
                // negative value or an absent switch falls through to the explicit dates. When the
                // recycle bin is archived, no date switch is read at all.
                if (cl["lastnDays"] != null &&
                    int.Parse(cl["lastnDays"].ToString(CultureInfo.InvariantCulture)) > 0)
                {
                    try
                    {
                        // allow for custom hour range for 10 minute extended test due to our inability to fix timezone issues yet...
                        _oneDay10MinutesTest = false; // if families of products are affected then it has to be a db fix ultimately as the value they send is supposed to comepletely respect the user's env timezone
                        // Default start hour for the ten-minute test window. It is used when the
                        // test is on but the hour cannot be read.
                        string consoleArgSupportedCustomHoursValue = "13";
                        // This is the number of days back from today where the range starts.
                        int countback = int.Parse(cl["lastnDays"].ToString(CultureInfo.InvariantCulture));
                        // Test mode needs both switches present. When it is on, the window
                        // collapses to yesterday from HH:00:00 to HH:10:59, and countback is
                        // forced to 1.
                        if (cl["oneDay10MinutesTest"] != null && cl["tenMinuteStartHour"] != null)
                        {
                            try
                            {
                                _oneDay10MinutesTest = bool.Parse(cl["oneDay10MinutesTest"].ToString(CultureInfo.InvariantCulture));
                                if (_oneDay10MinutesTest)
                                {
                                    try
                                    {
                                        consoleArgSupportedCustomHoursValue = cl["tenMinuteStartHour"].ToString(CultureInfo.InvariantCulture);
                                    }
                                    catch
                                    {
                                        consoleArgSupportedCustomHoursValue = "13";
                                    }
                                    countback = 1;
                                }
                            }
                            catch
                            {
                                // An unparsable oneDay10MinutesTest value turns test mode off, and
                                // the normal whole-day range is used.
                                _oneDay10MinutesTest = false;
                            }
                        }
                        else
                            _oneDay10MinutesTest = false;

                        // Now apply overall if necessary...
                        objFileImageInfo.StartDateRange =
                            Convert.ToDateTime(
                                 TimeZoneData.ConvertTimeZoneToUtc(
                                        DateTime.Parse(DateTime.Now.AddDays(-countback).ToShortDateString() +
                                                                                            (_oneDay10MinutesTest ? " " + consoleArgSupportedCustomHoursValue + ":00:00.000" : " 00:00:00.000")), // 13, 14, 15, 16 are valid custom values for 10min video testing
                                         _timezone)
                                    .ToString());

                        // Both range ends are built as local date-time strings, converted from
                        // _timezone to UTC, then round-tripped through ToString and
                        // Convert.ToDateTime in the current culture. Run on day D with lastnDays
                        // 7, the start is D-7 at 00:00:00 and the end is D-1 at 23:59:59. Today is
                        // never included.
                        objFileImageInfo.EndDateRange =
                            Convert.ToDateTime(
                                 TimeZoneData.ConvertTimeZoneToUtc(
                                        DateTime.Parse(DateTime.Now.AddDays(-1).ToShortDateString() +
                                                                                            (_oneDay10MinutesTest ? (" " + consoleArgSupportedCustomHoursValue + ":10:59.000") : " 23:59:59.000")), // 13:10:59.000, 14:10:59.000, 15:10:59.000, 16:10:59.000, are ok...
                                         _timezone)
                                    .ToString());
                    }
                    catch
                    {
                        // Any failure in this block is reported as an invalid lastnDays value.
                        // That includes a bad tenMinuteStartHour such as "25", which makes
                        // DateTime.Parse throw.
                        DisplayError("Invalid lastnDays value...", true);
                        return false;
                    }
                }
                else
                {
                    // startDate gets " 00:00:00" appended unless the test range is on, so the
                    // whole first day is included.
                    if (cl["startDate"] != null)
                    {
                        try
                        {
                            objFileImageInfo.StartDateRange =
                                Convert.ToDateTime(
                                     TimeZoneData.ConvertTimeZoneToUtc(_useTestDateRange ? DateTime.Parse(cl["startDate"].ToString(CultureInfo.InvariantCulture)) : DateTime.Parse((cl["startDate"] + " 00:00:00").ToString(CultureInfo.InvariantCulture)),
                                           _timezone)
                                        .ToString());
                        }
                        catch
                        {
                            // Failures from parsing and from time-zone conversion both land here.
                            DisplayError("Invalid start date...", true);
                            return false;
                        }
                    }
                    else
                    {
                        DisplayError("Start date range not found...", true);
                        return false;
                    }
                    // endDate gets " 23:59:59" appended in the same way, so the whole last day is
                    // included.
                    if (cl["endDate"] != null)
                    {
                        try
                        {
                            objFileImageInfo.EndDateRange =
                                Convert.ToDateTime(
                                     TimeZoneData.ConvertTimeZoneToUtc(_useTestDateRange ? DateTime.Parse(cl["endDate"].ToString(CultureInfo.InvariantCulture)) : DateTime.Parse((cl["endDate"] + " 23:59:59").ToString(CultureInfo.InvariantCulture)),
                                            _timezone)
                                        .ToString());
                        }
                        catch
                        {
                            DisplayError("Invalid end date...", true);
                            return false;
                        }
                    }
                    else
                    {
                        DisplayError("End date range not found...", true);
                        return false;
                    }
                    // The comparison uses the converted UTC values. Equal start and end are
                    // allowed.
                    if (objFileImageInfo.StartDateRange.Ticks > objFileImageInfo.EndDateRange.Ticks)
                    {
                        DisplayError("Start date greater than end date...", true);
                        return false;
                    }
                }
            }
            // The volume name must be present and non-empty.
            if (cl["volumeName"] != null && cl["volumeName"].Length > 0)
            {
                objFileImageInfo.VolumeName = cl["volumeName"].ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                DisplayError("Volume name not found...", true);
                return false;
            }
            // Only an absent userName is rejected; an empty value is accepted. The name is stored
            // both statically and on the image info, and it later prefixes the output file name.
            if (cl["userName"] != null)
            {
                _username = cl["userName"];
                objFileImageInfo.UserName = cl["userName"];
            }
            else
            {
                DisplayError("User name not found...", true);
                return false;
            }
            // As with userName, only absence is rejected here.
            if (cl["password"] != null)
            {
                objFileImageInfo.PassWord = cl["password"].ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                DisplayError("password name not found...", true);
                return false;
            }
            // Same fallback rule as archiveRecycleBin: an absent or unparsable value gives false.
            if (cl["isAdmin"] != null)
            {
                try
                {
                    objFileImageInfo.IsAdmin = bool.Parse(cl["isAdmin"].ToString(CultureInfo.InvariantCulture));
                }
                catch
                {
                    objFileImageInfo.IsAdmin = false;
                }
            }
            else
            {
                objFileImageInfo.IsAdmin = false;
            }
            // This flag is passed to all four count queries.
            if (cl["includeArchivedCalls"] != null)
            {
                try
                {
                    _includeArchivedCalls = bool.Parse(cl["includeArchivedCalls"].ToString(CultureInfo.InvariantCulture));
                }
                catch
                {
                    _includeArchivedCalls = false;
                }
            }
            else
            {
                _includeArchivedCalls = false;
            }
            // This flag is handed to SRIPISOWriterUtilities below.
            if (cl["updateArchiveDbTables"] != null)
            {
                try
                {
                    _updateArchiveDbTables = bool.Parse(cl["updateArchiveDbTables"].ToString(CultureInfo.InvariantCulture));
                }
                catch
                {
                    _updateArchiveDbTables = false;
                }
            }
            else
            {
                _updateArchiveDbTables = false;
            }
            // Stored inverted. downloadMessageFiles=true enables message download, while an absent
            // or unparsable value disables it.
            if (cl["downloadMessageFiles"] != null)
            {
                try
                {
                    _doNotDownloadMessageFiles = !bool.Parse(cl["downloadMessageFiles"].ToString(CultureInfo.InvariantCulture));
                }
                catch
                {
                    _doNotDownloadMessageFiles = true;
                }
            }
            else
            {
                _doNotDownloadMessageFiles = true;
            }

            // test new file type download switch
            if (cl["downloadVideoCallZipFiles"] != null)
            {
                // Same inverted scheme for video zip files, which are skipped unless the switch
                // parses as true.
                try
                {
                    _doNotDownloadVideoCallZipFiles = !bool.Parse(cl["downloadVideoCallZipFiles"].ToString(CultureInfo.InvariantCulture));
                }
                catch
                {
                    _doNotDownloadVideoCallZipFiles = true;
                }
            }
            else
            {
                _doNotDownloadVideoCallZipFiles = true;
            }

            // Unlike the other flags, zipping screen recordings defaults to true when the switch
            // is absent or unparsable.
            if (cl["zipScreenRecordings"] != null)
            {
                try
                {
                    _screenRecordingDownloadZip = bool.Parse(cl["zipScreenRecordings"].ToString(CultureInfo.InvariantCulture));
                }
                catch
                {
                    _screenRecordingDownloadZip = true;
                }
            }
            else
            {
                _screenRecordingDownloadZip = true;
            }

            // The output directory is created when missing. A creation failure throws out of this
            // method to Main's catch, so the existence recheck reports only a directory that still
            // does not exist after the create call returned.
            if (cl["imageOutputDirectory"] != null)
            {
                string imageOutputdir = new DirectoryInfo(cl["imageOutputDirectory"]).ToString();
                if (!Directory.Exists(imageOutputdir))
                {
                    Directory.CreateDirectory(imageOutputdir);
                }
                if (new DirectoryInfo(imageOutputdir).Exists)
                {
                    // The writer is built from the parsed settings. The message and video-zip
                    // flags are passed as positive "download" values.
                    SRIPISOWriterUtilities srIP = new SRIPISOWriterUtilities(_maxAttemptsToContactServer, _outputISOFileName, _isoDirectoryLayout, _appName, string.Empty, objFileImageInfo.VolumeName, _updateArchiveDbTables, _doNotDownloadMessageFiles.Equals(false), _doNotDownloadVideoCallZipFiles.Equals(false));
                    string outputdir = Path.Combine(imageOutputdir, objFileImageInfo.UserName + "_");
                    objFileImageInfo.ArchiveFileName = srIP.CreateISOImageOutputFileName(outputdir, "0", true);
                }
                else
                {
                    DisplayError(cl["imageOutputDirectory"] + " not found...", true);
                    return false;
                }
            }
            else
            {
                DisplayError("imageOutputDirectory name not provided...", true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Every output is set to 0 first, then the four queries run in order. The audio query must
        /// come before the video-call query, because the latter merges its range into minCallID and
        /// maxCallID through ref.
        /// </summary>
        private static void GetSqlResultSetCountsAndTheMinMaxIDs(
                    ArchiveWebRefClassic.ArchiveWS objArchiveWebService,
                    FileImageInfo objFileImageInfo,
                    out long minCallID,
                    out long maxCallID,
                    out int totalCountOfAudioRecordsThatMatchCriteria,
                    out int totalCountOfVideoCallsThatMatchCriteria,
                    out long minScreenRecordingID,
                    out long maxScreenRecordingID,
                    out int totalCountOfVideoRecordsThatMatchCriteria,
                    out long minSmsMessageID,
                    out long maxSmsMessageID,
                    out int totalCountOfSmsMessagesThatMatchCriteria
            )
        {
            minCallID = 0;
            maxCallID = 0;
            totalCountOfAudioRecordsThatMatchCriteria = 0;

            totalCountOfVideoCallsThatMatchCriteria = 0;

            minScreenRecordingID = 0;
            maxScreenRecordingID = 0;
            totalCountOfVideoRecordsThatMatchCriteria = 0;

            minSmsMessageID = 0;
            maxSmsMessageID = 0;
            totalCountOfSmsMessagesThatMatchCriteria = 0;

           GetTotalCountOfAudioRecordsThatMatchSearchCriteriaAndTheMinAndMaxCallIds(objArchiveWebService,
                objFileImageInfo, out totalCountOfAudioRecordsThatMatchCriteria, out minCallID, out maxCallID);

            GetTotalCountOfVideoRecordsThatMatchSearchCriteriaAndTheMinAndMaxScreenRecordingIds(objArchiveWebService,
                objFileImageInfo, out totalCountOfVideoRecordsThatMatchCriteria, out minScreenRecordingID, out maxScreenRecordingID);

            GetTotalCountOfVideoCallRecordsThatMatchSearchCriteriaAndTheMinAndMaxCallIds(objArchiveWebService,
                objFileImageInfo, out totalCountOfVideoCallsThatMatchCriteria, ref minCallID, ref maxCallID);

            GetTotalCountOfMessageRecordsThatMatchSearchCriteriaAndTheMinAndMaxSmsMessageIds(objArchiveWebService,
                objFileImageInfo, out totalCountOfSmsMessagesThatMatchCriteria, out minSmsMessageID, out maxSmsMessageID);
        }


        /// <summary>
        /// Outputs start at -1, so a null result or a failed call stays distinguishable from zero
        /// matches. Exceptions are shown and swallowed, so Main continues with the -1 values. The
        /// finally block logs the values either way.
        /// </summary>
        private static void GetTotalCountOfAudioRecordsThatMatchSearchCriteriaAndTheMinAndMaxCallIds(
                ArchiveWebRefClassic.ArchiveWS objArchiveWebService,
                FileImageInfo objFileImageInfo,
                out int totalCountOfAudioRecordsThatMatchCriteria,
                out long minCallID,
                out long maxCallID)
        {
            totalCountOfAudioRecordsThatMatchCriteria = -1;
            minCallID = maxCallID = -1;

            try
            {
                ArchiveWebRefClassic.MatchingRecordCountAndMinMaxCallID[] sqlResultSetOfCallResultsThatMatchSearchCriteria =
                    // Call Archival Ws
                    objArchiveWebService.GetMatchingRecordCountAndMinMaxCallID(objFileImageInfo.UserName, objFileImageInfo.PassWord, objFileImageInfo.StartDateRange, objFileImageInfo.EndDateRange, objFileImageInfo.IsAdmin, _includeArchivedCalls);
                if (sqlResultSetOfCallResultsThatMatchSearchCriteria != null)
                {
                    // Only the first row of the result is read.
                    totalCountOfAudioRecordsThatMatchCriteria = sqlResultSetOfCallResultsThatMatchSearchCriteria[0].TotalRecordCount;
                    minCallID = sqlResultSetOfCallResultsThatMatchSearchCriteria[0].MinCallID;
                    maxCallID = sqlResultSetOfCallResultsThatMatchSearchCriteria[0].MaxCallID;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ErrorMessageString(ex));

                string errStr = string.Format("An error occurred while running this application.\nError Msg: {0}\nInner Exception: {1}", ex.Message, ex.InnerException);
                DisplayError(errStr, false);
            }
            finally
            {
                Console.WriteLine("[***AUDIO SEARCH CRITERIA RESULTS***] TotalMatchingRecords: {2}; MinCallID: {0}; MaxCallID: {1};", minCallID, maxCallID, totalCountOfAudioRecordsThatMatchCriteria);
            }
        }

        /// <summary>
        /// Follows the same -1 and swallow-and-log pattern as the audio query. The MinCallID and
        /// MaxCallID fields of the shared result type carry the screen recording IDs here.
        /// </summary>
        private static void GetTotalCountOfVideoRecordsThatMatchSearchCriteriaAndTheMinAndMaxScreenRecordingIds(
                ArchiveWebRefClassic.ArchiveWS objArchiveWebService,
                FileImageInfo objFileImageInfo,
                out int totalCountOfVideoRecordsThatMatchCriteria,
                out long minScreenRecordingID,
                out long maxScreenRecordingID)
        {
            totalCountOfVideoRecordsThatMatchCriteria = -1;
            minScreenRecordingID = maxScreenRecordingID = -1;

            try
            {
                ArchiveWebRefClassic.MatchingRecordCountAndMinMaxCallID[] sqlResultSetOfVideoResultsThatMatchSearchCriteria =
                    // Call Archival Ws
                    objArchiveWebService.GetMatchingScreenRecordingsCountAndMinMaxID(objFileImageInfo.UserName, objFileImageInfo.PassWord, objFileImageInfo.StartDateRange, objFileImageInfo.EndDateRange, objFileImageInfo.IsAdmin, _includeArchivedCalls);
                if (sqlResultSetOfVideoResultsThatMatchSearchCriteria != null)
                {
                    totalCountOfVideoRecordsThatMatchCriteria = sqlResultSetOfVideoResultsThatMatchSearchCriteria[0].TotalRecordCount;
                    minScreenRecordingID = sqlResultSetOfVideoResultsThatMatchSearchCriteria[0].MinCallID;
                    maxScreenRecordingID = sqlResultSetOfVideoResultsThatMatchSearchCriteria[0].MaxCallID;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ErrorMessageString(ex));

                string errStr = string.Format("An error occurred while running this application.\nError Msg: {0}\nInner Exception: {1}", ex.Message, ex.InnerException);
                DisplayError(errStr, false);
            }
            finally
            {
                Console.WriteLine("[***SCREEN RECORDINGS SEARCH CRITERIA RESULTS***] TotalMatchingRecords: {2}; MinScreenRecordingID: {0}; MaxScreenRecordingID: {1};",
                    minScreenRecordingID, maxScreenRecordingID, totalCountOfVideoRecordsThatMatchCriteria);
            }
        }

        /// <summary>
        /// Sets its own count, but widens the existing call ID range instead of replacing it. Audio
        /// 100–200 with video 80–250 gives 80–250, while video 120–150 leaves 100–200. A current
        /// min or max of 0 takes the video value outright.
        /// </summary>
        private static void GetTotalCountOfVideoCallRecordsThatMatchSearchCriteriaAndTheMinAndMaxCallIds(
                ArchiveWebRefClassic.ArchiveWS objArchiveWebService,
                FileImageInfo objFileImageInfo,
                out int totalCountOfVideoCallsThatMatchCriteria,
                ref long minCallID,
                ref long maxCallID)
        {
            totalCountOfVideoCallsThatMatchCriteria = -1;

            try
            {
                ArchiveWebRefClassic.MatchingRecordCountAndMinMaxCallID[] sqlResultSetOfVideoResultsThatMatchSearchCriteria =
                    // Call Archival Ws
                    objArchiveWebService.GetMatchingVideoCallRecordCount(objFileImageInfo.UserName, objFileImageInfo.PassWord, objFileImageInfo.StartDateRange, objFileImageInfo.EndDateRange, objFileImageInfo.IsAdmin, _includeArchivedCalls, objFileImageInfo.ArchiveRecyleBin);
                // Unlike the other queries, this one also requires at least one row before reading
                // row zero.
                if (sqlResultSetOfVideoResultsThatMatchSearchCriteria != null && sqlResultSetOfVideoResultsThatMatchSearchCriteria.Length > 0)
                {
                    totalCountOfVideoCallsThatMatchCriteria = sqlResultSetOfVideoResultsThatMatchSearchCriteria[0].TotalRecordCount;
                    long minCIDFromVideoRecordsQuery = sqlResultSetOfVideoResultsThatMatchSearchCriteria[0].MinCallID;
                    long maxCIDFromVideoRecordsQuery = sqlResultSetOfVideoResultsThatMatchSearchCriteria[0].MaxCallID;

                    // If Video call results then reset the idx for the audio call results method...
                    if (minCallID == 0 || (minCIDFromVideoRecordsQuery > 0 && minCIDFromVideoRecordsQuery < minCallID))
                        minCallID = minCIDFromVideoRecordsQuery;
                    // The max always takes the larger value, or the video max when the current max
                    // is 0.
                    if (maxCallID == 0 || maxCIDFromVideoRecordsQuery > maxCallID)
                        maxCallID = maxCIDFromVideoRecordsQuery;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ErrorMessageString(ex));

                string errStr = string.Format("An error occurred while running this application.\nError Msg: {0}\nInner Exception: {1}", ex.Message, ex.InnerException);
                DisplayError(errStr, false);
            }
            finally
            {
                Console.WriteLine("[***VIDEO CALLS SEARCH CRITERIA RESULTS***] TotalMatchingRecords: {2}; MinCallId: {0}; MaxCallId: {1};", minCallID, maxCallID, totalCountOfVideoCallsThatMatchCriteria);
            }
        }

        /// <summary>
        /// Uses the same -1 and swallow-and-log pattern. The message ID range arrives in the
        /// result's MinCallID and MaxCallID fields. Like the video-call query, this one passes
        /// ArchiveRecyleBin, which the audio and screen queries do not.
        /// </summary>
        private static void GetTotalCountOfMessageRecordsThatMatchSearchCriteriaAndTheMinAndMaxSmsMessageIds(
                ArchiveWebRefClassic.ArchiveWS objArchiveWebService,
                FileImageInfo objFileImageInfo,
                out int totalCountOfSMessagesThatMatchCriteria,
                out long minSmsMessageID,
                out long maxSmsMessageID)
        {
            totalCountOfSMessagesThatMatchCriteria =  -1;
            minSmsMessageID = maxSmsMessageID = -1;

            try
            {
                ArchiveWebRefClassic.MatchingRecordCountAndMinMaxMessageID[] sqlResultSetOfMessageResultsThatMatchSearchCriteria =
                    // Call Archival Ws
                    objArchiveWebService.GetMatchingSmsMessagesCountAndMinMaxIDs(objFileImageInfo.UserName, objFileImageInfo.PassWord, objFileImageInfo.StartDateRange, objFileImageInfo.EndDateRange, objFileImageInfo.IsAdmin, _includeArchivedCalls, objFileImageInfo.ArchiveRecyleBin);
                if (sqlResultSetOfMessageResultsThatMatchSearchCriteria != null)
                {
                    totalCountOfSMessagesThatMatchCriteria = sqlResultSetOfMessageResultsThatMatchSearchCriteria[0].TotalRecordCount;
                    minSmsMessageID = sqlResultSetOfMessageResultsThatMatchSearchCriteria[0].MinCallID;
                    maxSmsMessageID = sqlResultSetOfMessageResultsThatMatchSearchCriteria[0].MaxCallID;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ErrorMessageString(ex));

                string errStr = string.Format("An error occurred while running this application.\nError Msg: {0}\nInner Exception: {1}", ex.Message, ex.InnerException);
                DisplayError(errStr, false);
            }
            finally
            {
                // The counts are logged even after a failure, so a run with -1 values is visible
                // on the console.
                Console.WriteLine("[***SMS MESSAGE SEARCH CRITERIA RESULTS***] TotalMatchingRecords: {2}; MinSmsMessageId: {0}; MaxSmsMessageId: {1};", minSmsMessageID, maxSmsMessageID, totalCountOfSMessagesThatMatchCriteria);
            }
        }

        #endregion
    }

    #endregion
}
