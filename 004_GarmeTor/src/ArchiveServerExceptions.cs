using System;

namespace GarmeTor
{
    /// <summary>
    /// The archive server could not be used (refused credentials, wrong URL, time-out); the
    /// message is meant for the user.
    /// </summary>
    public class SRIPArchiveServerException : Exception
    {
        public SRIPArchiveServerException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The same failure, raised by the message and recycle-bin searches.
    /// </summary>
    public class ZALRAREXArchiveServerException : SRIPArchiveServerException
    {
        public ZALRAREXArchiveServerException(string message) : base(message)
        {
        }
    }
}
