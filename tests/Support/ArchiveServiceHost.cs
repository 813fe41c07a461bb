extern alias ArchiveServiceStub;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Tests.Support
{
    /// <summary>
    /// Runs the archive service stand-in (stubs/ArchiveService) in the test process on a free port of
    /// 127.0.0.1, on a fresh copy of its sample data; Dispose stops it and deletes the copy.
    /// Point a program's ARCURL at ArcUrl: its ArchiveWebService, "ArchiveServices/ArchiveWS.asmx", follows.
    /// </summary>
    public sealed class ArchiveServiceHost : IDisposable
    {
        public const string AdminUser = "admin", AdminPassword = "admin-pass", AgentUser = "agent", AgentPassword = "agent-pass";
        private readonly ArchiveServiceStub::ArchiveService.Host _host;

        public ArchiveServiceHost()
        {
            DataFolder = Path.Combine(Path.GetTempPath(), "ArchiveServiceData-" + Guid.NewGuid().ToString("N"));
            Copy(SampleData, DataFolder);
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port;
            _host = new ArchiveServiceStub::ArchiveService.Host(port, DataFolder, BaseUrl);
            _host.Start();
        }

        /// <summary>http://127.0.0.1:port, the start of every link in the records.</summary>
        public string BaseUrl { get; }

        /// <summary>The address the installers give ARCURL, http://server/CallRecorder/.</summary>
        public string ArcUrl => BaseUrl + "/CallRecorder/";

        /// <summary>The copy of the sample data that this stand-in reads and writes.</summary>
        public string DataFolder { get; }

        public static string SampleData =>
            Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "stubs", "ArchiveService", "SampleData"));

        public void Dispose()
        {
            _host.Dispose();
            Directory.Delete(DataFolder, true);
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (var dir in Directory.GetDirectories(from))
                Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
        }
    }
}
