using System;

namespace PelroNo
{
    /// <summary>
    /// Thrown when the archive web service refuses the user name and password.
    /// </summary>
    [Serializable]
    public class ArcInvalidCredentialsException : Exception
    {
        public ArcInvalidCredentialsException(string message) : base(message) { }
    }
}
