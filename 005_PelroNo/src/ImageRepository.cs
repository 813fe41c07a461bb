using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IMAPI2.Interop;

namespace ISOFileImage
{
    /// <summary>
    /// The files and folders that go on one image, and their sizes. The image itself is written
    /// from Items by DiscUtils' CDBuilder; the file systems and volume name kept here are the
    /// choices the form makes for it.
    /// </summary>
    public class ImageRepository : IFileSystemImage, IDisposable
    {
        public delegate void CancelingHandler();

        /// <summary>
        /// Raised for each file counted, with the file's name and the number of items.
        /// </summary>
        public DiscFormat2Data_EventsHandler Update;

        private volatile bool _cancel;

        public List<FileSystemInfo> Items { get; } = new List<FileSystemInfo>();

        /// <summary>Bytes of all the files on the image, from CalculateSizeBeforeFormatting.</summary>
        public long SizeBeforeFormatting { get; private set; }

        /// <summary>Bytes of the files counted so far.</summary>
        public long ActualSize { get; private set; }

        public string CurrentFileProcessing { get; private set; }
        public long CurrentFileProcessingFileSize { get; private set; }

        public DateTime StartDateRange { get; set; }
        public DateTime EndDateRange { get; set; }

        FsiFileSystems IFileSystemImage.FileSystemsToCreate { get; set; }
        string IFileSystemImage.VolumeName { get; set; }

        void IFileSystemImage.ChooseImageDefaultsForMediaType(IMAPI_MEDIA_PHYSICAL_TYPE value)
        {
            // The form sets the file systems itself right after this call.
        }

        public void AddNewFileUpdated(string path)
        {
            Items.Add(new FileInfo(path));
        }

        public void AddNewFolder(string path)
        {
            Items.Add(new DirectoryInfo(path));
        }

        /// <summary>
        /// Sums the sizes of the files and of everything under the folders, then raises Update
        /// file by file while ActualSize catches up. CancelOp stops it.
        /// </summary>
        public void CalculateSizeBeforeFormatting()
        {
            _cancel = false;
            var files = Items.Where(item => item != null)
                .SelectMany(item => item is DirectoryInfo folder
                    ? folder.GetFiles("*", SearchOption.AllDirectories)
                    : new[] { (FileInfo)item })
                .Where(file => file.Exists)
                .ToList();
            SizeBeforeFormatting = files.Sum(file => file.Length);
            ActualSize = 0;
            foreach (var file in files)
            {
                if (_cancel)
                {
                    return;
                }
                CurrentFileProcessing = file.FullName;
                CurrentFileProcessingFileSize = file.Length;
                ActualSize += file.Length;
                Update?.Invoke(file.Name, Items.Count);
            }
        }

        public void CancelOp()
        {
            _cancel = true;
        }

        public void Dispose()
        {
            Update = null;
            Items.Clear();
        }
    }
}
