using System;

namespace PelroNo
{
    /// <summary>
    /// Thrown when the archive client cannot go on with the current step.
    /// </summary>
    [Serializable]
    public class SRIPArchiveClientFormException : Exception
    {
        public SRIPArchiveClientFormException(string message) : base(message) { }
    }
}
