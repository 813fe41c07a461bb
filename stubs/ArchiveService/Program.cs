// Stand-in for the archive web service's server: starts Host on 127.0.0.1 with the settings in
// ArchiveService.exe.config and runs until it is stopped (Ctrl+C or kill). Not the real service.
using System;
using System.Configuration;
using System.IO;
using System.Threading;

namespace ArchiveService
{
    internal static class Program
    {
        private static void Main()
        {
            var settings = ConfigurationManager.AppSettings;
            var port = int.Parse(settings["Port"]);
            var dataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, settings["DataFolder"]);
            using (var host = new Host(port, dataFolder, settings["BaseUrl"]))
            {
                host.Start();
                Console.WriteLine($"Archive service stand-in: http://127.0.0.1:{port}{Host.ServicePath}, data in {dataFolder}");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
