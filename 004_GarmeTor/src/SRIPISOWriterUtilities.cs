/*
 * Builds one archive from files already downloaded: it picks a free ISO file name, writes a CSV
 * index, builds a Joliet ISO image from the files and the index, and then deletes those files.
 * CreateISOImageOutputFileName and WriteArchive are separate steps, and the caller passes the
 * chosen name back in as FileImageInfo.ArchiveFileName. When _updateArchiveDbTables is set, the
 * server records are written after a successful build and before the files are deleted. Server
 * calls go through TryServer, which retries any request that throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using DiscUtils.Iso9660;
using PelroNo;
using ArchiveWebRefClassic = PelroNo.ArchiveWebRefClassic;

namespace GarmeTor
{
    /// <summary>
    /// Writes one archive from the files downloaded into the ISO layout folder: the CSV index of
    /// its entries, the ISO image holding the files and the index, and, when asked, the archive's
    /// records on the archive server (AddArchive, UpdateArchiveLinkTable).
    /// </summary>
    public class SRIPISOWriterUtilities
    {
        private readonly int _maxAttemptsToContactServer;
        private readonly string _outputISOFileName;
        private readonly string _isoDirectoryLayout;
        private readonly string _appName;
        private readonly string _indexCsvFileName;
        private readonly string _volumeName;
        private readonly bool _updateArchiveDbTables;
        private readonly bool _downloadMessageFiles;
        private readonly bool _downloadVideoCallZipFiles;
        /// <summary>
        /// Set once at construction and updated by CreateISOImageOutputFileName, so a later call
        /// with setDate false reuses the date of the last name handed out.
        /// </summary>
        private DateTime _holdDateTimeForName = DateTime.Now;

        /// <param name="indexCsvFileName">name of the index file; anything but Index.csv (any case) gives "Index.csv"</param>
        public SRIPISOWriterUtilities(int maxAttemptsToContactServer, string outputISOFileName, string isoDirectoryLayout, string appName,
            string indexCsvFileName, string volumeName, bool updateArchiveDbTables, bool downloadMessageFiles, bool downloadVideoCallZipFiles)
        {
            _maxAttemptsToContactServer = maxAttemptsToContactServer;
            // A null name becomes empty, so the IndexOf and IsNullOrEmpty checks in
            // CreateISOImageOutputFileName never see null.
            _outputISOFileName = outputISOFileName ?? string.Empty;
            _isoDirectoryLayout = isoDirectoryLayout;
            _appName = appName;
            // The comparison ignores case and keeps the caller's spelling, so "index.CSV" stays
            // "index.CSV" while "calls.csv" or null becomes "Index.csv".
            _indexCsvFileName = "INDEX.CSV".Equals((indexCsvFileName ?? string.Empty).ToUpper()) ? indexCsvFileName : "Index.csv";
            _volumeName = volumeName;
            _updateArchiveDbTables = updateArchiveDbTables;
            _downloadMessageFiles = downloadMessageFiles;
            _downloadVideoCallZipFiles = downloadVideoCallZipFiles;
        }

        /// <summary>
        /// outputLocationPath + "yyyy_MM_ddTHHmmss_seq_name.iso": the date is now when setDate is
        /// true, else the one of the last name made; a name taken on disk moves it to now.
        /// </summary>
        public string CreateISOImageOutputFileName(string outputLocationPath, string seq, bool setDate)
        {
            string result;
            while (true)
            {
                // Only text before the first dot is kept, so "calls.iso" gives "calls". A name
                // that starts with a dot has IndexOf equal to 0 and is kept whole.
                var name = _outputISOFileName.IndexOf('.') > 0 ? _outputISOFileName.Remove(_outputISOFileName.IndexOf('.')) : _outputISOFileName;
                var nameDate = setDate ? DateTime.Now : _holdDateTimeForName;
                // The "s" format gives yyyy-MM-ddTHH:mm:ss. Colons are then removed and every
                // hyphen in the whole result becomes an underscore, including any in
                // outputLocationPath or the name. With seq "3" and "calls.iso" the result ends
                // "T<HHmmss>_3_calls.iso".
                result = outputLocationPath + (($"{nameDate:s}" + (string.IsNullOrEmpty(seq) ? "" : "_" + seq) +
                                                (string.IsNullOrEmpty(_outputISOFileName) ? "" : "_")).Replace(":", string.Empty) + name + ".iso").Replace('-', '_');
                if (new FileInfo(result).Exists)
                {
                    // Names have only one-second resolution, so a taken name makes the loop retry
                    // with the current time until it reaches a name that is not on disk.
                    setDate = true;
                    continue;
                }
                _holdDateTimeForName = nameDate;
                return result;
            }
        }

        /// <summary>
        /// Writes the index and the image, records the archive when asked and then clears the
        /// archived files out of the layout folder. False, with the files left, when the image
        /// could not be written.
        /// </summary>
        public bool WriteArchive(FileImageInfo objFileImageInfo, ArchiveWebRefClassic.ArchiveWS archiveWebService)
        {
            // Paths that are not on disk are dropped, and repeated paths are kept once; Distinct
            // compares the strings exactly.
            var files = objFileImageInfo.PathsAndFileNames.Where(File.Exists).Distinct().ToList();
            try
            {
                var indexFile = CreateIndexFile(objFileImageInfo.ISOIndexFileDetailsList);
                // The index goes into the same list, so it is written into the image and deleted
                // with the other files.
                files.Add(indexFile);

                var cdBuilder = new CDBuilder { UseJoliet = true, VolumeIdentifier = _volumeName };
                foreach (var file in files)
                {
                    // Each file is added under its bare name at the root of the image, so any
                    // folder structure is not kept.
                    cdBuilder.AddFile(Path.GetFileName(file), file);
                    Console.WriteLine("Added to ISO Image: " + Path.GetFileName(file));
                }
                cdBuilder.Build(objFileImageInfo.ArchiveFileName);
                Console.WriteLine("ISO image written: {0} ({1} file(s))", objFileImageInfo.ArchiveFileName, files.Count);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Unable to write the ISO image {0}: {1}", objFileImageInfo.ArchiveFileName, ex.Message);
                UpdateEventViewer("Unable to write the ISO image " + objFileImageInfo.ArchiveFileName + ": " + ex, EventLogEntryType.Error);
                return false;
            }

            // This runs only after Build succeeded. A failed AddArchive or link update does not
            // stop the deletion below or change the true result.
            if (_updateArchiveDbTables)
            {
                UpdateArchiveTables(objFileImageInfo, archiveWebService);
            }

            foreach (var file in files)
            {
                File.Delete(file);
            }
            return true;
        }

        /// <summary>
        /// The index, one quoted and comma-ended line per entry under a header line, in the layout
        /// folder; the file names in it are without folders.
        /// </summary>
        private string CreateIndexFile(List<FileImageInfo.ISOIndexFileDetails> list)
        {
            // The index is placed in the parent folder of the layout path: "out/layout" puts it in
            // "out".
            var indexFile = Path.Combine(new FileInfo(_isoDirectoryLayout).DirectoryName, _indexCsvFileName);
            var version = typeof(SRIPISOWriterUtilities).Assembly.GetName().Version.ToString();
            var sb = new StringBuilder();
            sb.AppendLine(CsvLine("UserName", "ExtnNumber", "CallID", "CallDateTime", "FromNumber", "ToNumber", "Duration", "StorageSize", "Location",
                "Comments", "ExtensionId", "Md5Hash", "RecordedFileName", "FromCallerID", "ToCallerID", "DirectionFlag", "LocLookupDisplay",
                "UploadCall", "VolumeName", "RecordingId", "RecordingGuid", "ScreenRecordingFileName", "AudioPosition", "StartPos", "EndPos",
                "Version", "MessagesXmlFileName", "MessageAttachmentFileName", "RecordedCallEntry", "VideoCallZipFileName"));
            foreach (var entry in list)
            {
                // CallDateTime is written as ticks. Runs of whitespace in Comments collapse to one
                // space, so a line break cannot split a row. Selected fills the UploadCall column
                // and RecordedCallEntry is the negation of MessageEntry. The message and video zip
                // columns stay blank unless their download flag is set.
                sb.AppendLine(CsvLine(entry.UserName, entry.ExtnNumber, entry.CallID, entry.CallDateTime.Ticks, entry.FromNumber, entry.ToNumber,
                    entry.Duration, entry.StorageSize, entry.Location, Regex.Replace(entry.Comments ?? string.Empty, @"\s+", " "), entry.ExtensionId,
                    entry.Md5Hash, FileName(entry.RecordedFileName), entry.FromCallerID, entry.ToCallerID, entry.DirectionFlag, entry.LocLookupDisplay,
                    entry.Selected, _volumeName, entry.RecordingId, entry.RecordingGuid, FileName(entry.ScreenRecordingFileName), entry.AudioPosition,
                    entry.StartPos, entry.EndPos, version, _downloadMessageFiles ? FileName(entry.MessagesXmlFileName) : string.Empty,
                    _downloadMessageFiles ? FileName(entry.MessageAttachmentFileName) : string.Empty, !entry.MessageEntry,
                    _downloadVideoCallZipFiles ? FileName(entry.VideoCallZipFileName) : string.Empty));
            }
            File.WriteAllText(indexFile, sb.ToString());
            return indexFile;
        }

        /// <summary>
        /// Each field is quoted and followed by a comma, so each line ends with one. A null field
        /// becomes empty. For fields a"b and 5 the line is "a""b","5",
        /// </summary>
        private static string CsvLine(params object[] fields)
        {
            // A double quote inside a field is written twice, so the field's quoting holds.
            return string.Concat(fields.Select(f => "\"" + Convert.ToString(f).Replace("\"", "\"\"") + "\","));
        }

        private static string FileName(string path)
        {
            return string.IsNullOrEmpty(path) ? string.Empty : Path.GetFileName(path);
        }

        /// <summary>
        /// Records the archive (AddArchive) and then each of its entries (UpdateArchiveLinkTable),
        /// trying each up to the configured number of attempts.
        /// </summary>
        private void UpdateArchiveTables(FileImageInfo objFileImageInfo, ArchiveWebRefClassic.ArchiveWS archiveWebService)
        {
            // The image's creation time in UTC and its MD5 hash are sent along with the item
            // count. If every attempt throws, TryServer gives -1 and nothing further is sent.
            var archiveId = TryServer("AddArchive", () => archiveWebService.AddArchive(objFileImageInfo.UserName, objFileImageInfo.PassWord,
                new FileInfo(objFileImageInfo.ArchiveFileName).CreationTime.ToUniversalTime(), objFileImageInfo.ArchiveFileName,
                objFileImageInfo.ItemCount, ComputeMD5Hash(objFileImageInfo.ArchiveFileName), objFileImageInfo.IsAdmin));
            if (archiveId < 0) return;
            Console.WriteLine("Archive recorded on the server, ArchiveID: " + archiveId);

            // A MessageId or MessageAttachmentId of -1 is sent as null, which marks an entry with
            // no message or no attachment.
            var archiveData = objFileImageInfo.ArchiveDatabaseFieldsList.Select(field => new ArchiveWebRefClassic.ArchiveData
            {
                CallId = field.CallId,
                ScrRecordingID = field.ScrRecordingID,
                MessageId = field.MessageId.Equals(-1) ? null : (long?)field.MessageId,
                MessageAttachmentId = field.MessageAttachmentId.Equals(-1) ? null : (long?)field.MessageAttachmentId
            }).ToArray();
            // The bool result is mapped to the entry count on success and -1 on false. A false
            // reply is not retried, because TryServer retries only thrown exceptions.
            var linked = TryServer("UpdateArchiveLinkTable", () =>
                archiveWebService.UpdateArchiveLinkTable(objFileImageInfo.UserName, objFileImageInfo.PassWord, archiveId, archiveData) ? archiveData.Length : -1);
            // Only the success text has a {0} placeholder, so the count shows only when the update
            // succeeded.
            Console.WriteLine(linked < 0 ? "Unable to update the archive link table..." : "Archive link table updated with {0} entries.", linked);
        }

        /// <summary>
        /// This returns the request's first result that does not throw. Each failure is logged and
        /// followed by a one-second pause, including the last one. If the attempt limit is zero or
        /// less, the request is never made and the result is -1.
        /// </summary>
        private int TryServer(string operation, Func<int> request)
        {
            for (var attempt = 1; attempt <= _maxAttemptsToContactServer; attempt++)
            {
                try
                {
                    return request();
                }
                catch (Exception ex)
                {
                    var msg = string.Format("{0} failed. Attempt #{1} of {2}. Msg: {3}", operation, attempt, _maxAttemptsToContactServer, ex.Message);
                    Console.WriteLine(msg);
                    UpdateEventViewer(msg, EventLogEntryType.Error);
                    Thread.Sleep(1000);
                }
            }
            return -1;
        }

        private static string ComputeMD5Hash(string file)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(file))
            {
                // The hash is written as 32 uppercase hex characters with the separators removed.
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty);
            }
        }

        private void UpdateEventViewer(string eventMsg, EventLogEntryType logEntryType)
        {
            try
            {
                // _appName is used as the event source. Any failure to write the event is
                // swallowed, so logging cannot abort an archive run.
                EventLog.WriteEntry(_appName, eventMsg, logEntryType);
            }
            catch
            {
            }
        }
    }
}
