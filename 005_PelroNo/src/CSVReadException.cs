/*
 * A plain Exception subclass whose constructors pass message and inner exception unchanged to the
 * base.
 */
using System;

namespace PelroNo {
    [Serializable]
    public class CSVReadException : Exception {
        public CSVReadException() {}
        public CSVReadException( string message ) : base( message ) {}
        /// <summary>
        /// Keeps the underlying failure reachable through InnerException.
        /// </summary>
        public CSVReadException( string message, Exception innerException ) : base( message, innerException ) {}
    }
}
