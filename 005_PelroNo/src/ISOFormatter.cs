using System;
using IMAPI2.Interop;

namespace FileImage
{
    /// <summary>
    /// The formatting step of an image: it reports its progress through Update and stops on
    /// CancelOp.
    /// </summary>
    public class ISOFormatter : IDisposable
    {
        public event DiscFormat2Data_EventsHandler Update;

        public bool Cancelled { get; private set; }

        public void CancelOp()
        {
            Cancelled = true;
        }

        public void Dispose()
        {
            Update = null;
        }
    }
}
