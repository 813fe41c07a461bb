// Stand-in for System.Management (WMI), which Mono does not implement (it throws NotImplementedException).
// It answers the queries the archive client makes - Win32_ComputerSystem, Win32_processor,
// Win32_OperatingSystem, Win32_bios, Win32_timezone and a Win32_LogicalDisk's Size and FreeSpace -
// from this machine (/proc, /etc/os-release, /sys and the mounted drives).
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string _className;

        // "SELECT * FROM <class>"
        public ManagementObjectSearcher(string queryString)
        {
            var words = queryString.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).ToList();
            // Only the word after FROM is kept, so a WHERE clause filters nothing here, unlike
            // WMI.
            _className = words[words.FindIndex(w => w.Equals("FROM", StringComparison.OrdinalIgnoreCase)) + 1];
        }

        /// <summary>
        /// WMI returns a ManagementObjectCollection; this gives a lazy sequence that rereads the
        /// files on each enumeration.
        /// </summary>
        public IEnumerable<ManagementObject> Get()
        {
            var cpuInfo = ReadPairs("/proc/cpuinfo", ':');
            // A class not listed below yields no rows here, where WMI throws a ManagementException
            // for an invalid class.
            switch (_className.ToLowerInvariant())
            {
                case "win32_computersystem":
                    var memory = ReadPairs("/proc/meminfo", ':');
                    var kiloBytes = memory.Where(p => p.Key == "MemTotal").Select(p => long.Parse(p.Value.Split(' ')[0])).FirstOrDefault();
                    yield return new ManagementObject(new Dictionary<string, object>
                    {
                        { "NumberOfProcessors", Math.Max(1, cpuInfo.Where(p => p.Key == "physical id").Select(p => p.Value).Distinct().Count()) },
                        { "NumberOfLogicalProcessors", Environment.ProcessorCount },
                        { "TotalPhysicalMemory", kiloBytes * 1024 }
                    });
                    break;
                case "win32_processor":
                    // One row per socket, as on Windows.
                    var sockets = cpuInfo.Where(p => p.Key == "physical id").Select(p => p.Value).Distinct().DefaultIfEmpty("0");
                    foreach (var unused in sockets)
                    {
                        yield return new ManagementObject(new Dictionary<string, object>
                        {
                            { "NumberOfCores", cpuInfo.Where(p => p.Key == "cpu cores").Select(p => p.Value).FirstOrDefault() ?? Environment.ProcessorCount.ToString() },
                            { "NumberOfLogicalProcessors", cpuInfo.Where(p => p.Key == "siblings").Select(p => p.Value).FirstOrDefault() ?? Environment.ProcessorCount.ToString() }
                        });
                    }
                    break;
                case "win32_operatingsystem":
                    var release = ReadPairs("/etc/os-release", '=').ToDictionary(p => p.Key, p => p.Value.Trim('"'));
                    yield return new ManagementObject(new Dictionary<string, object>
                    {
                        { "Name", release.ContainsKey("PRETTY_NAME") ? release["PRETTY_NAME"] : Environment.OSVersion.VersionString },
                        { "Version", ReadText("/proc/sys/kernel/osrelease") ?? Environment.OSVersion.Version.ToString() },
                        { "Manufacturer", release.ContainsKey("NAME") ? release["NAME"] : string.Empty },
                        { "CSName", Environment.MachineName },
                        { "WindowsDirectory", string.Empty }
                    });
                    break;
                case "win32_bios":
                    yield return new ManagementObject(new Dictionary<string, object>
                    {
                        { "Version", ReadText("/sys/class/dmi/id/bios_version") ?? string.Empty }
                    });
                    break;
                case "win32_timezone":
                    yield return new ManagementObject(new Dictionary<string, object>
                    {
                        { "Caption", TimeZoneInfo.Local.DisplayName }
                    });
                    break;
            }
        }

        public void Dispose()
        {
        }

        private static List<KeyValuePair<string, string>> ReadPairs(string file, char separator)
        {
            return (File.Exists(file) ? File.ReadAllLines(file) : new string[0])
                .Where(l => l.IndexOf(separator) > 0)
                .Select(l => new KeyValuePair<string, string>(l.Substring(0, l.IndexOf(separator)).Trim(), l.Substring(l.IndexOf(separator) + 1).Trim()))
                .ToList();
        }

        private static string ReadText(string file)
        {
            try { return File.ReadAllText(file).Trim(); }
            catch (IOException) { return null; }
            catch (UnauthorizedAccessException) { return null; }
        }
    }

    public class ManagementObject : IDisposable
    {
        private readonly string _path;
        private Dictionary<string, object> _properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            _properties = new Dictionary<string, object>(properties, StringComparer.OrdinalIgnoreCase);
        }

        // An object path such as win32_logicaldisk.deviceid="C:"; read by Get().
        public ManagementObject(string path)
        {
            _path = path;
        }

        public object this[string propertyName]
        {
            // An unknown property name throws KeyNotFoundException here, where WMI throws
            // ManagementException.
            get { return _properties[propertyName]; }
        }

        // Win32_LogicalDisk: the device id is a drive letter on Windows; here it is a path, and the
        // drive is the mounted file system that holds it.
        public void Get()
        {
            if (!_path.StartsWith("win32_logicaldisk.", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException(_path);
            var deviceId = _path.Split('=')[1].Trim('"').TrimEnd(':');
            var fullPath = Path.GetFullPath(deviceId);
            var drive = DriveInfo.GetDrives()
                .Where(d => fullPath.StartsWith(d.RootDirectory.FullName, StringComparison.Ordinal))
                .OrderByDescending(d => d.RootDirectory.FullName.Length)
                .First();
            _properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
            {
                { "Size", drive.TotalSize },
                { "FreeSpace", drive.AvailableFreeSpace }
            };
        }

        public void Dispose()
        {
        }
    }
}
