using System;

namespace PelroNo
{
    /// <summary>
    /// Thrown when the archive web service reports a version this client does not support.
    /// </summary>
    [Serializable]
    public class ArcInvalidVersionException : Exception
    {
        public ArcInvalidVersionException(string message) : base(message) { }
    }
}
