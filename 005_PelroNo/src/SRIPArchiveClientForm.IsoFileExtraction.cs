/*
 * Copies one requested file out of an ISO image, or from the folder that holds the image, into a
 * local output location, and turns a CSV file into a DataTable. LoadFromFileStorage opens the
 * image, probes it as ISO 9660 and as UDF, and passes the open stream to the matching Process
 * method. Each Process method picks one leaf directory with GetLeafDir, takes the first file there
 * whose name matches, and copies it with WriteFileOut while holding _writeIndexContentLock.
 * LoadFromPhysicalStorage uses the same match rule on files beside the image. The copied path is
 * returned to the caller; when nothing is copied, the result is empty or the value passed in.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PelroNo.Properties;
using DiscUtils.Iso9660;
using DiscUtils.Udf;

namespace PelroNo
{
    public partial class SRIPArchiveClientForm : Form
    {
        /// <summary>
        /// Load particular file from file storage.
        /// </summary>
        /// <param name="fileWeNeed">The needed file name.</param>
        /// <param name="loadThis">Needed file path.</param>
        /// <returns>The file full path</returns>
        private string LoadFromFileStorage(string fileWeNeed, string loadThis)
        {
            Log.LogWrite("Enter " + MethodBase.GetCurrentMethod().Name + "()...");
            try
            {
                Log.LogWrite(string.Format("Retrieve '{0}' from ISO image...", fileWeNeed));
                // The image stream stays open for both probes and for whichever Process call runs,
                // and it closes when this block ends.
                using (FileStream isoStream = File.OpenRead(ArcStateItems._isoReaderInputFile))
                {
                    var isCd = CDReader.Detect(isoStream);
                    // Both formats are probed on the same stream. When both are detected, the UDF
                    // pass runs second and its out value replaces the ISO 9660 result, even with
                    // an empty string if UDF finds no match. When neither is detected, loadThis
                    // keeps the caller's value.
                    var isUdf = UdfReader.Detect(isoStream);

                    if (isCd)
                        ProcessJolietCD(fileWeNeed, out loadThis, isoStream);
                    if (isUdf)
                        ProcessUdfCD(fileWeNeed, out loadThis, isoStream);
                }
            }
            catch (UnauthorizedAccessException error)
            {
                // Only access-denied errors are handled here; any other exception from opening or
                // probing the image reaches the caller.
                ArcStateItems._msgs = string.Format(Resources.RES_UnableToReadPhysicalMediaAccessDenied, error.Message);
                PopulateStatusTextBox(ArcStateItems._msgs, true);
                MessageBox.Show(Resources.RES_UnableToReadPhysicalMediaAccessDeniedMsg);
            }
            finally
            {
                Log.LogWrite("Exit " + MethodBase.GetCurrentMethod().Name + "()...");
            }
            return loadThis;
        }

        /// <summary>
        /// Process CD files
        /// </summary>
        /// <param name="fileWeNeed">Needed file.</param>
        /// <param name="loadThis">Needed file full path.</param>
        /// <param name="isoStream">File Stream</param>
        private void ProcessJolietCD(string fileWeNeed, out string loadThis, FileStream isoStream)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            Log.LogWrite("Enter " + MethodBase.GetCurrentMethod().Name + "()...");
            // Cleared first so the caller gets an empty string when no file matches or the copy
            // fails.
            loadThis = string.Empty;
            try
            {
                // The true argument makes CDReader use Joliet names, and those are the names the
                // match below compares.
                using (var cd = new CDReader(isoStream, true))
                {
                    var leafNode = string.Empty;
                    // Only one directory is searched, the leaf that GetLeafDir settles on, not the
                    // whole tree.
                    GetLeafDir(cd, string.Empty, ref leafNode);
                    var files = new List<string>(cd.GetFiles(leafNode));
                    foreach (var file in files)
                    {
                        // ISO 9660 entries carry a ';' version suffix, so '\DIR\A.TXT;1' gives the
                        // path '\DIR\A.TXT' and then the name 'A.TXT'.
                        var path = file.Split(';')[0];
                        var name = path.Substring(path.LastIndexOf('\\') + 1);
                        var sLocalPath = ArcStateItems._isoReaderOutputLocation + name;
                        // A file matches on an exact name, or when both it and the request contain
                        // the index CSV name. The break below means only the first match in
                        // listing order is copied.
                        if (name.Equals(fileWeNeed) || (name.Contains(ArcStateItems._indexCsvFileName) && fileWeNeed.Contains(ArcStateItems._indexCsvFileName)))
                        {
                            try
                            {
                                // Serializes writes to the output location with other holders of
                                // _writeIndexContentLock; the finally releases it even if the copy
                                // throws.
                                Monitor.Enter(ArcStateItems._writeIndexContentLock);
                                using (var inStream = cd.OpenFile(path, FileMode.Open))
                                {
                                    WriteFileOut(inStream, sLocalPath);
                                    // Set only after WriteFileOut returns, so a failed copy leaves
                                    // loadThis empty.
                                    loadThis = sLocalPath;
                                    inStream.Flush();
                                }
                            }
                            finally
                            {
                                Monitor.Exit(ArcStateItems._writeIndexContentLock);
                            }
                            break;
                        }
                    }
                }
            }
            catch (Exception error)
            {
                // Every failure, including a directory or open error, is reported to the status
                // box, the event viewer and the log instead of being thrown, so the caller only
                // sees the empty result.
                ArcStateItems._msgs = string.Format(Resources.RES_UnableToOpenFileInViewer);
                PopulateStatusTextBox(ArcStateItems._msgs, true);
                ArcStateItems._msgs = string.Format(Resources.RES_UnableToOpenFileInViewerEventViewer,
                        error.Message, error.InnerException, error.StackTrace);
                UpdateEventViewer(ArcStateItems._msgs);
                Log.LogWrite(ErrorMessageString(error));
            }
            finally
            {
                Log.LogWrite("Exit " + MethodBase.GetCurrentMethod().Name + "()..." + FormatElapsedTime(stopwatch));
            }
        }
        /// <summary>
        /// Process UDF files.
        /// </summary>
        /// <param name="fileWeNeed">Needed file.</param>
        /// <param name="loadThis">Needed file full path.</param>
        /// <param name="isoStream">File Stream</param>
        private void ProcessUdfCD(string fileWeNeed, out string loadThis, FileStream isoStream)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            Log.LogWrite("Enter " + MethodBase.GetCurrentMethod().Name + "()...");
            loadThis = string.Empty;
            try
            {
                using (var udfReader = new UdfReader(isoStream))
                {
                    var leafNode = string.Empty;
                    // The UDF overload of GetLeafDir has no catch, so a listing error lands in the
                    // catch below with loadThis still empty.
                    GetLeafDir(udfReader, string.Empty, ref leafNode);
                    var files = new List<string>(udfReader.GetFiles(leafNode));
                    foreach (var file in files)
                    {
                        // When a path has no ';', Split returns the whole path unchanged.
                        var path = file.Split(';')[0];
                        var name = path.Substring(path.LastIndexOf('\\') + 1);
                        var sLocalPath = ArcStateItems._isoReaderOutputLocation + name;
                        // Same match rule as the ISO 9660 pass.
                        if (name.Equals(fileWeNeed) || (name.Contains(ArcStateItems._indexCsvFileName) && fileWeNeed.Contains(ArcStateItems._indexCsvFileName)))
                        {
                            try
                            {
                                Monitor.Enter(ArcStateItems._writeIndexContentLock);
                                using (var inStream = udfReader.OpenFile(path, FileMode.Open))
                                {
                                    WriteFileOut(inStream, sLocalPath);
                                    loadThis = sLocalPath;
                                    inStream.Flush();
                                }
                            }
                            finally
                            {
                                Monitor.Exit(ArcStateItems._writeIndexContentLock);
                            }
                            break;
                        }
                    }
                }
            }
            catch (Exception error)
            {
                ArcStateItems._msgs = string.Format(Resources.RES_UnableToOpenFileInViewer);
                PopulateStatusTextBox(ArcStateItems._msgs, true);
                ArcStateItems._msgs = string.Format(Resources.RES_UnableToOpenFileInViewerEventViewer,
                        error.Message, error.InnerException, error.StackTrace);
                UpdateEventViewer(ArcStateItems._msgs);
                Log.LogWrite(ErrorMessageString(error));
            }
            finally
            {
                Log.LogWrite("Exit " + MethodBase.GetCurrentMethod().Name + "()..." + FormatElapsedTime(stopwatch));
            }
        }
        /// <summary>
        /// Load particular file from physical media.
        /// </summary>
        /// <param name="fileWeNeed">The needed file name.</param>
        /// <param name="loadThis">Needed file path.</param>
        /// <returns>The file full path</returns>
        private static string LoadFromPhysicalStorage(string fileWeNeed, string loadThis)
        {
            Log.LogWrite("Enter " + MethodBase.GetCurrentMethod().Name + "()...");
            try
            {
                Log.LogWrite(string.Format("Retrieve '{0}' from ISO image...", fileWeNeed));
                // Searches the directory that holds the image file on disk, not the image
                // contents.
                var info = new FileInfo(ArcStateItems._isoReaderInputFile);
                var dInfo = info.Directory;
                // A path with no parent directory returns the caller's value unchanged.
                if (dInfo == null) return loadThis;
                var files = dInfo.GetFiles();
                for (var i = 0; i < files.Length; Interlocked.Increment(ref i))
                {
                    var strName = files[i].Name;
                    // Skips every file that neither equals the request nor, together with the
                    // request, contains the index CSV name. This is the same rule the image
                    // readers use.
                    if (!strName.Equals(fileWeNeed) && (!strName.Contains(ArcStateItems._indexCsvFileName) || !fileWeNeed.Contains(ArcStateItems._indexCsvFileName))) continue;
                    var strPath = new FileInfo(ArcStateItems._isoReaderInputFile).DirectoryName + '\\' + files[i].Name;
                    var sLocalPath = ArcStateItems._isoReaderOutputLocation + strName;
                    try
                    {
                        Monitor.Enter(ArcStateItems._writeIndexContentLock);
                        using (var inStream = File.OpenRead(strPath))
                        {
                            WriteFileOut(inStream, sLocalPath);
                            // Set only after the copy finishes, so a failed copy leaves the
                            // caller's value in place.
                            loadThis = sLocalPath;
                        }
                    }
                    finally
                    {
                        Monitor.Exit(ArcStateItems._writeIndexContentLock);
                    }
                    // Stops at the first match in the order GetFiles returns.
                    break;
                }
            }
            finally
            {
                // This method has no catch, so I/O errors reach the caller after this exit line is
                // logged.
                Log.LogWrite("Exit " + MethodBase.GetCurrentMethod().Name + "()...");
            }
            return loadThis;
        }

        /// <summary>
        /// Converts a CSV file to a datatable
        /// </summary>
        /// <param name="path">The path to the CSV file</param>
        /// <returns>A DataTable with the data read</returns>
        public static DataTable ParseCSVComplex(string path)
        {
            // Returns null for a missing file; ParseCSVSimple repeats the same check.
            return File.Exists(path) ? ParseCSVSimple(path) : null;
        }

        /// <summary>
        /// Converts a CSV file to a datatable
        /// </summary>
        /// <param name="path">The path to the CSV file</param>
        /// <returns>A DataTable with the data read</returns>
        private static DataTable ParseCSVSimple(string path)
        {
            if (!File.Exists(path))
                return null;

            using (var dt = new DataTable())
            {
                // _msgs holds the success text before any row is read; the catch branches below
                // overwrite it on failure.
                ArcStateItems._msgs = string.Format(Resources.RES_ReadIndexCSVFileSuccessfully, path);
                using (var csv = new CSVReader(path, true))
                {
                    // Columns are added by name only, so each one is a string column and every
                    // value is stored as text.
                    var colNames = csv.ColumnNames;

                    foreach (var column in colNames)
                        dt.Columns.Add(column);

                    try
                    {
                        while (csv.Read())
                        {
                            var row = dt.NewRow();
                            // Fields are placed by position, so a row with more fields than
                            // columns would throw and reach the general catch.
                            for (var i = 0; i < csv.FieldCount; i++)
                                row[i] = csv.GetValue(i);
                            dt.Rows.Add(row);
                        }
                    }
                    catch (CSVReadException x)
                    {
                        // A column count mismatch, matched without regard to case, stops reading
                        // but keeps the rows added so far. Any other CSVReadException is rethrown
                        // unchanged, because the later catch clauses of this try do not see it.
                        if (!x.Message.ToUpper().Equals("COLUMN COUNT MISMATCH"))
                            throw;
                    }
                    catch (InvalidOperationException x)
                    {
                        // Wraps only the original message, while the formatted text stays in _msgs
                        // for the caller.
                        ArcStateItems._msgs = string.Format(Resources.RES_UnableToReadIndexCSVFileInvalidOperationException, path, x.Message);
                        throw new SRIPArchiveClientFormException(x.Message);
                    }
                    catch (Exception x)
                    {
                        // Any other failure is wrapped with the formatted message that includes
                        // the path.
                        ArcStateItems._msgs = string.Format(Resources.RES_UnableToReadIndexCSVFile, path, x.Message);
                        throw new SRIPArchiveClientFormException(ArcStateItems._msgs);
                    }
                }
                return dt;
            }
        }

        /// <summary>
        /// Get the leaf node full path.
        /// </summary>
        /// <param name="cd">Save the result as CD reader object</param>
        /// <param name="fileName">The file name.</param>
        /// <param name="leafNode">Leaf node full path.</param>
        private static void GetLeafDir(CDReader cd, string fileName, ref string leafNode)
        {
            try
            {
                // Depth-first walk from fileName, where '' is the root. Each directory without
                // subdirectories overwrites leafNode, so the result is the last leaf in listing
                // order. For a root holding A (which holds A1) and B, leafNode becomes A1 and then
                // B, giving B. A root with no subdirectories gives ''.
                var directories = cd.GetDirectories(fileName);
                foreach (var dir in directories)
                {
                    GetLeafDir(cd, dir, ref leafNode);
                }
                if (cd.GetDirectories(fileName).Length.Equals(0))
                    leafNode = fileName;
            }
            catch
            {
                // An error ends this level silently, and leafNode keeps the last leaf found before
                // the failure.
                return;
            }
        }
        /// <summary>
        /// Get the leaf node full path.
        /// </summary>
        /// <param name="udfReader">Save the result as UDF reader object</param>
        /// <param name="fileName">The file name.</param>
        /// <param name="leafNode">Leaf node full path.</param>
        private static void GetLeafDir(UdfReader udfReader, string fileName, ref string leafNode)
        {
            // Same walk as the ISO 9660 overload but without a catch, so errors propagate to
            // ProcessUdfCD.
            var directories = udfReader.GetDirectories(fileName);
            foreach (var dir in directories)
            {
                GetLeafDir(udfReader, dir, ref leafNode);
            }
            if (udfReader.GetDirectories(fileName).Length.Equals(0))
                leafNode = fileName;
        }
        /// <summary>
        /// Write files out and save.
        /// </summary>
        /// <param name="inStream">The input content stream.</param>
        /// <param name="sLocalPath">The output file name.</param>
        private static void WriteFileOut(Stream inStream, string sLocalPath)
        {
            // read is the request size for each Read, and FixBufferSizeAsNeeded may lower it.
            var read = 4096;
            var buffer = new Byte[read];
            // Disposing the BinaryReader also closes inStream. The output file is created or
            // overwritten with FileShare.None.
            using (var br = new BinaryReader(inStream))
            using (var bw = new BinaryWriter(new FileStream(sLocalPath, FileMode.Create, FileAccess.Write, FileShare.None)))
            {
                var bytesRead = br.Read(buffer, 0, read);
                FixBufferSizeAsNeeded(ref read, ref buffer, bytesRead);
                if (buffer.Length == 0)
                    bytesRead = 0;
                // For a 10000-byte source, the reads return 4096, 4096 and then 1808. The 1808
                // read shrinks buffer and read to 1808, the next read returns 0, the buffer
                // becomes empty, and the loop ends.
                while (bytesRead > 0)
                {
                    bw.Write(buffer, 0, bytesRead);
                    // After one short read the chunk size never grows again, so later reads ask
                    // for at most that many bytes.
                    bytesRead = br.Read(buffer, 0, read);
                    FixBufferSizeAsNeeded(ref read, ref buffer, bytesRead);
                    if (buffer.Length == 0)
                        bytesRead = 0;
                }
                bw.Flush();
            }
        }
        /// <summary>
        /// Fix the buffer size if needed.
        /// </summary>
        /// <param name="chunkSize">The byte size.</param>
        /// <param name="buffer">The new buffer.</param>
        /// <param name="bytesRead">The needed size</param>
        private static void FixBufferSizeAsNeeded(ref int chunkSize, ref byte[] buffer, int bytesRead)
        {
            // A full read leaves buffer and chunkSize as they are. A shorter read replaces buffer
            // with a copy of exactly bytesRead bytes, so Write and the next Read use that length.
            // Zero gives an empty array.
            if (bytesRead != buffer.Length)
            {
                chunkSize = bytesRead;
                var copy = new byte[bytesRead];
                Array.Copy(buffer, copy, bytesRead);
                buffer = copy;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is released only on an explicit dispose, and base.Dispose runs in both
            // cases.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
