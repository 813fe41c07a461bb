using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using DiscUtils.Iso9660;

namespace PelroNo
{
    /// <summary>
    /// Copies the tz data and the Windows-to-Olson map out of OlsonTimeZone.iso, found beside the
    /// executable, into the folders named by TzDataDir, WindowsToOlsonMapDir and DestinationDir in
    /// appSettings.
    /// </summary>
    public class OlsonTimeZoneObject
    {
        /// <summary>
        /// Static, so each new instance overwrites the result of the check for every other
        /// instance.
        /// </summary>
        private static bool _directoryExists = true;

        /// <summary>
        /// The drive the folders are written on: "C:" where the platform has drives, none where
        /// paths start at the root.
        /// </summary>
        internal static readonly string DrivePrefix = Path.VolumeSeparatorChar == ':' ? "C:" : String.Empty;

        private static string _tzDataDir
        {
            get
            {
                return ConfigurationManager.AppSettings["TzDataDir"];
            }
        }

        private static string _windowsToOlsonMapDir
        {
            get
            {
                return ConfigurationManager.AppSettings["WindowsToOlsonMapDir"];
            }
        }

        private static string _destinationDir
        {
            get
            {
                return ConfigurationManager.AppSettings["DestinationDir"];
            }
        }

        public OlsonTimeZoneObject()
        {
            // Checked without a drive prefix, so the path is taken relative to the current drive,
            // while extraction below writes under DrivePrefix.
            _directoryExists = OlsonDirectoriesExists();
        }

        /// <summary>
        /// Returns true when the folders were there at construction time or the image was found and
        /// unpacked; returns false when they were missing and there is no image, or when an error
        /// during one file's copy stopped that folder's extraction.
        /// </summary>
        public bool OlsonTimeZoneFolderPopulated()
        {
            var populated = _directoryExists;
            
            if (!_directoryExists)
            {
                String fileLocation = Application.StartupPath;
                string isoInput = new FileInfo(fileLocation + "\\OlsonTimeZone.iso").FullName;

                if (File.Exists(isoInput))
                {
                    if (!Directory.Exists(DrivePrefix + _destinationDir + _tzDataDir))
                    {
                        Directory.CreateDirectory(DrivePrefix + _destinationDir + _tzDataDir);
                    }

                    if (!Directory.Exists(DrivePrefix + _destinationDir + _windowsToOlsonMapDir))
                    {
                        Directory.CreateDirectory(DrivePrefix + _destinationDir + _windowsToOlsonMapDir);
                    }

                    // Shared by both leaf searches; the second search keeps the first value if it
                    // finds no leaf.
                    string leaf = String.Empty;
                    // These paths have no drive, so they also serve as paths inside the image, with
                    // its '\\' separators; the image must mirror the configured layout.
                    string parentDirTzData = _destinationDir + _tzDataDir;
                    string parentDirWindowsToOlson = _destinationDir + _windowsToOlsonMapDir;

                    using (Stream isoFileStream = File.Open(isoInput, FileMode.Open, FileAccess.Read))
                    {
                        // The second argument asks for Joliet names to be read, so long file names
                        // survive.
                        var cd = new CDReader(isoFileStream, true);

                        #region  Write the tzdata files and directory
                        // Finds the deepest directory under the configured path; only the files in
                        // that leaf are copied, not those in parent folders.
                        GetLeafDir(cd, parentDirTzData.Replace('/', '\\'), ref leaf);

                        List<string> lstTzData = new List<string>(cd.GetFiles(leaf));

                        populated = PopulateTimeZoneDirectory(parentDirTzData, cd, lstTzData);
                        #endregion

                        #region Write the WindowsToOlsonMap files and directory

                        GetLeafDir(cd, parentDirWindowsToOlson.Replace('/', '\\'), ref leaf);
                        
                        List<string> lstWindowsToOlsonMap = new List<string>(cd.GetFiles(leaf));

                        populated = PopulateTimeZoneDirectory(parentDirWindowsToOlson, cd, lstWindowsToOlsonMap) && populated;
                        #endregion
                    }
                }
            }
            return populated;
        }

        private bool PopulateTimeZoneDirectory(string outputFolder, CDReader cd, List<string> tzData)
        {
            try
            {
                foreach (string line in tzData)
                {
                    // Text after a ';' is cut off, for example the ";1" version suffix ISO 9660
                    // adds to file names.
                    string isoFilePath = line.Split(';')[0];
                    // Keeps only the file name and appends it to the folder path, flattening any
                    // nesting; the configured folder must end in a separator. A name without an
                    // extension reads "asia.;1": its dot goes, as Windows drops it.
                    string outputFilePath = outputFolder + isoFilePath.Substring(isoFilePath.LastIndexOf('\\') + 1).TrimEnd('.');
                    using (Stream file = cd.OpenFile(isoFilePath, FileMode.Open))
                    {
                        string value = outputFilePath.StartsWith(DrivePrefix).Equals(false) ? outputFilePath.Insert(0, DrivePrefix) : outputFilePath;
                        WriteFileOut(file, value);
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
 
        private bool OlsonDirectoriesExists()
        {
            var exists = false;
            
            if (Directory.Exists(_destinationDir) && Directory.Exists(_destinationDir + _tzDataDir) &&
                 Directory.Exists(_destinationDir + _windowsToOlsonMapDir))
            {
                exists = true;
            }
            return exists;
        }

        /// <summary>
        /// Depth-first, so leafNode ends up holding the last leaf reached, and the node itself is
        /// taken only when it has no children. With several branches, only the final one wins.
        /// </summary>
        private static void GetLeafDir(CDReader cd, string directory, ref string leafNode)
        {
            String[] directories = cd.GetDirectories(directory);

            foreach (String dir in directories)
            {
                GetLeafDir(cd, dir, ref leafNode);
            }

            if (cd.GetDirectories(directory).Length.Equals(0))
            {
                leafNode = directory;
            }
        }

        private static void WriteFileOut(Stream inStream, string sLocalPath)
        {
            int chunkSize = 4096;
            int totalBytesRead;
            var buffer = new Byte[chunkSize];
            using (var reader = new BinaryReader(inStream))
            {
                using (var writer = new BinaryWriter(new FileStream(sLocalPath, FileMode.Create, FileAccess.Write, FileShare.None)))
                {
                    // A short read shrinks buffer to the byte count. A zero-byte read leaves an
                    // empty buffer and ends the loop, and so does any exception in the loop.
                    totalBytesRead = reader.Read(buffer, 0, chunkSize);
                    FixBufferSizeAsNeeded(ref chunkSize, ref buffer, totalBytesRead);
                    if (buffer.Length == 0)
                    {
                        totalBytesRead = 0;
                    }
                    while (totalBytesRead > 0)
                    {
                        writer.Write(buffer, 0, totalBytesRead);
                        try
                        {
                            totalBytesRead = reader.Read(buffer, 0, chunkSize);
                            FixBufferSizeAsNeeded(ref chunkSize, ref buffer, totalBytesRead);
                            if (buffer.Length == 0)
                            {
                                totalBytesRead = 0;
                            }
                        }
                        catch
                        {
                            totalBytesRead = 0;
                        }
                    }
                    writer.Close();
                }
                reader.Close();
            }
        }

        /// <summary>
        /// Replaces buffer with a copy cut to bytesRead and lowers chunkSize to match, so the next
        /// Read asks for no more than that. After a 100-byte read, reads are capped at 100 bytes
        /// from then on.
        /// </summary>
        private static void FixBufferSizeAsNeeded(ref int chunkSize, ref byte[] buffer, int bytesRead)
        {
            if (bytesRead != buffer.Length)
            {
                chunkSize = bytesRead;
                var buffer2 = new Byte[bytesRead];
                Array.Copy(buffer, buffer2, bytesRead);
                buffer = buffer2;
            }
        }        
    }
}
