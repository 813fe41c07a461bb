using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CTI.emPulse.Business;
using TimezoneFunctions.TimeZoneInfo;

namespace PelroNo
{
    public partial class SRIPArchiveClientForm : Form
    {
        /// <summary>
        /// The Windows time zone names of the map file under DestinationDir + WindowsToOlsonMapDir,
        /// in the file's order (TZIndex is a position in this list). Each name is noted in
        /// TzDictionary with its Olson zone, the name TimeZoneData converts with.
        /// </summary>
        private static List<string> PopulateTzList(ComponentResourceManager resourceManager)
        {
            Dictionary<int, OlsonTimeZoneInfo> friendlyNames = null;
            var names = new List<string>();
            foreach (var map in OlsonTimeZoneInfo.GetWindowsToOlsonNameMap(ConfigurationManager.AppSettings["DestinationDir"] + ConfigurationManager.AppSettings["WindowsToOlsonMapDir"], ref friendlyNames))
            {
                if (ArcStateItems.TzDictionary.TryAdd(map.WindowsName, map.OlsonName))
                {
                    names.Add(map.WindowsName);
                }
            }
            return names;
        }

        /// <summary>
        /// Fills the media viewer with the call rows of the index read from the image (or from the
        /// folder holding the index), call times shown in the chosen time zone and every row
        /// ticked when _selectAllRows is set.
        /// </summary>
        private void PopulateMediaViewerPage()
        {
            var index = ParseCSVComplex(LoadISOContentToLocal(ArcStateItems._indexCsvFileName)) ?? new DataTable();
            var rows = index.Clone();
            if (rows.Columns.Contains("UploadCall"))
            {
                rows.Columns["UploadCall"].DataType = typeof(bool);
            }
            // The message rows of the index belong to the message viewer.
            foreach (var row in index.Rows.Cast<DataRow>().Where(r => Convert.ToBoolean(r["RecordedCallEntry"])))
            {
                var callRow = rows.Rows.Add(row.ItemArray);
                callRow["UploadCall"] = ArcStateItems._selectAllRows;
                // The index keeps the call time as UTC ticks.
                var utc = new DateTime(Convert.ToInt64(row["CallDateTime"]));
                callRow["CallDateTime"] = TimeZoneData.ConvertUtcToTimeZone(utc, ArcStateItems.TzDictionary[comboBoxTimeZoneList.SelectedItem.ToString()]) ?? utc;
                ArcStateItems._contentsForVolumeName = Convert.ToString(row["VolumeName"]);
            }
            // Bound again, the grid reads its columns from the table (Mono keeps the designer's
            // item type otherwise and shows empty cells). Unbound while the table is set, the grid
            // starts no empty new row in it.
            _dgISOContentView.DataSource = null;
            _recordedCallsBindingSource.DataSource = rows;
            _dgISOContentView.DataSource = _recordedCallsBindingSource;
        }

        /// <summary>
        /// Loads the archive's Messages.xml into the message viewer's table, from the cache or else
        /// from the image, and notes whether it holds any message. Runs on the viewer worker while
        /// the UI thread waits, so it releases that wait itself.
        /// </summary>
        private void PopulateMessageViewerPage(BackgroundWorker worker)
        {
            try
            {
                if (!worker.CancellationPending)
                {
                    _messagesDataSource = PopulateDataTable(ArcStateItems._isoReaderOutputLocation + _messagesXmlFileName);
                    _foundUserMessagesXml = _messagesDataSource.Rows.Count > 0;
                }
            }
            finally
            {
                ArcStateItems.AutoEventPopulateMessageViewerTab.Set();
            }
        }

        /// <summary>
        /// True when the path does not suit the user running the tool: it is on a drive this
        /// machine does not have, or inside another user's profile folder (C:\Users\ann\... while
        /// bob is logged on).
        /// </summary>
        private static bool UserDirectoryLocalDirectoryMisMatch(string path)
        {
            var fullPath = Path.GetFullPath(path);
            if (!DriveInfo.GetDrives().Any(d => d.Name.Equals(Path.GetPathRoot(fullPath), StringComparison.OrdinalIgnoreCase)))
            {
                return true;
            }
            var profile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            var profiles = Path.GetDirectoryName(profile);
            // Where the profile sits at the root of its drive, there is no folder of profiles.
            if (string.IsNullOrEmpty(profiles) || profiles.Equals(Path.GetPathRoot(profile)))
            {
                return false;
            }
            return IsInFolder(fullPath, profiles) && !IsInFolder(fullPath, profile);
        }

        private static bool IsInFolder(string path, string folder)
        {
            return path.Equals(folder, StringComparison.OrdinalIgnoreCase)
                   || path.StartsWith(folder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Runs the checks the fields of the search and configuration pages run when they lose
        /// focus, and tells whether all of them passed.
        /// </summary>
        private bool ValidateUIContent()
        {
            TxtUserNameValidated(txtUserName, EventArgs.Empty);
            TxtPasswordValidated(txtPassword, EventArgs.Empty);
            DtpStartDateValidated(this, EventArgs.Empty);
            TxtOutputLocationValidated(txtOutputLocation, EventArgs.Empty);
            TxtMediaVolumeNameValidated(txtMediaVolumeName, EventArgs.Empty);
            TxtWebServiceURLValidated(txtWebServiceURL, EventArgs.Empty);
            TxtISODirectoryLayoutValidated(txtISODirectoryLayout, EventArgs.Empty);
            return new Control[] { txtUserName, txtPassword, dtpStartDate, dtpStartTime, txtOutputLocation, txtMediaVolumeName, txtWebServiceURL, txtISODirectoryLayout }
                .All(control => string.IsNullOrEmpty(_errProvider.GetError(control)));
        }

        /// <summary>
        /// Opens the restore window for the calls ticked in the media viewer: the archive server,
        /// the retries allowed, the image and cache folder the viewer reads, and the time zone the
        /// call times are shown in.
        /// </summary>
        private void RestoreSelectedCalls()
        {
            using (var restoreForm = new SRIPArchiveRestoreForm(ClassicArchiveWS.Url, ArcStateItems._maxAttemptsToContactServer,
                       ArcStateItems._isoReaderInputFile, ArcStateItems._isoReaderOutputLocation, _dgISOContentView, _nrOfRowsSelected,
                       ArcStateItems.TzDictionary[comboBoxTimeZoneList.SelectedItem.ToString()], ArcStateItems._callRecordingURL,
                       // The SOAP proxy sets no limit on the size of a message.
                       long.MaxValue))
            {
                restoreForm.ShowDialog(this);
            }
        }

        /// <summary>
        /// The file name as given, or an empty string for a name that is no time zone file: an
        /// empty name (a folder entry), or one that starts or ends with an entry of
        /// _timeZoneDirectoryExclusionList (".SQL", "TIMEZONEFUNCTIONS.DLL", "COPYOLSONFILES", ...).
        /// </summary>
        private string ValidatedTimeZoneFile(string fileName)
        {
            var name = fileName.ToUpperInvariant();
            return name.Length == 0 || _timeZoneDirectoryExclusionList.Any(x => name.StartsWith(x) || name.EndsWith(x))
                ? string.Empty
                : fileName;
        }

        /// <summary>
        /// Clears the attributes (read-only among them) of a file about to be overwritten.
        /// </summary>
        private static void FileAttributesHandler(string fileName, string directory)
        {
            var file = new FileInfo(directory + fileName);
            if (file.Exists)
            {
                file.Attributes = FileAttributes.Normal;
            }
        }
    }
}
