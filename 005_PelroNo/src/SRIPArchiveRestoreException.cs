/*
 * Defines a serializable exception type whose constructors only pass a message, an inner cause or
 * serialization data on to System.Exception.
 */
using System;

namespace PelroNo
{
    [Serializable()]
    public class SRIPArchiveRestoreException:System.Exception
    {
        public SRIPArchiveRestoreException() : base() { }
        public SRIPArchiveRestoreException(string message) : base(message) { }
        public SRIPArchiveRestoreException(string message,
        System.Exception inner) : base(message, inner) { }
        /// <summary>
        /// Called during deserialization to rebuild the exception from its stored data.
        /// </summary>
        protected SRIPArchiveRestoreException(
        System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }
}
