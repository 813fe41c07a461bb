using System;

namespace PelroNo
{
    /// <summary>
    /// Thrown when a file download from the archive server does not finish in time.
    /// </summary>
    [Serializable]
    public class ArcDownloadTimeoutException : Exception
    {
        public ArcDownloadTimeoutException(string message) : base(message) { }
    }
}
