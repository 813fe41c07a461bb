/*
 * Plain holder linking a call id to a download name and zip location.
 */
namespace GarmeTor
{
    public class VideoCallZipFile
    {
        public long CallId { get; set; }
        public string DownloadFileName { get; set; }
        public string ZipFileLocation { get; set; }

    }
}
