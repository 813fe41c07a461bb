using System;
using System.Net;

namespace GarmeTor
{
    /// <summary>
    /// A WebClient whose requests time out after ArchiveTimeout milliseconds (two minutes unless
    /// given) and go straight to the server, one connection each.
    /// </summary>
    class ArchiveWebClient : WebClient
    {
        public int ArchiveTimeout { get; set; }

        public ArchiveWebClient() : this(120 * 1000)
        {
        }

        public ArchiveWebClient(int timeout)
        {
            ArchiveTimeout = timeout;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            var request = base.GetWebRequest(address) as HttpWebRequest;
            if (request == null) return null;

            request.Proxy = null;
            request.KeepAlive = false;
            request.Timeout = ArchiveTimeout;
            return request;
        }
    }
}
