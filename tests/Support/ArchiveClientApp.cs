using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Tests.Support
{
    /// <summary>
    /// Runs SRIPArchiveClientForm.exe's own Main in an AppDomain of its own, from a copy of the exe's folder in a
    /// work folder, so that it reads its settings from the config copy there (Set changes a value in it) on
    /// every thread: once a web service call has been made, Mono reads the settings of the exe named in the
    /// domain's base folder, not the domain's ConfigurationFile. Run hands a step to the program's
    /// domain, where OnWindow runs it on the window's thread. Under the test runner the program's per-run log
    /// goes beside the runner (Application.ExecutablePath) and its window settings under XDG_DATA_HOME: both
    /// are set aside, and Dispose removes them with the work folder.
    /// </summary>
    public sealed class ArchiveClientApp : IDisposable
    {
        private readonly DateTime started = DateTime.Now.AddSeconds(-1);
        private readonly string dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        private AppDomain domain;
        private Thread main;

        public ArchiveClientApp()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Work);
            Directory.CreateDirectory(Work);
            foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
            {
                File.Copy(file, Path.Combine(Work, Path.GetFileName(file)));
            }
        }

        private string Exe => Path.Combine(Work, "SRIPArchiveClientForm.exe");

        public string Work { get; } = Path.Combine(Path.GetTempPath(), "pelrono_" + Path.GetRandomFileName());

        public string Config => Exe + ".config";

        /// <summary>The appSettings value of key in the config copy.</summary>
        public string this[string key]
        {
            get => Setting(XDocument.Load(Config), key).Attribute("value").Value;
            set
            {
                var document = XDocument.Load(Config);
                Setting(document, key).SetAttributeValue("value", value);
                document.Save(Config);
            }
        }

        private static XElement Setting(XDocument document, string key) =>
            document.Root.Element("appSettings").Elements("add").Single(e => (string)e.Attribute("key") == key);

        public void Dispose()
        {
            if (domain != null)
            {
                Stop();
            }
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            Directory.Delete(Work, true);
            foreach (var log in Logs())
            {
                File.Delete(log);
            }
        }

        /// <summary>The program's Application.ExecutablePath: the runner's, beside which it looks for its files.</summary>
        public static string ExecutablePath => Path.GetFullPath(Environment.GetCommandLineArgs()[0]);

        public string[] Logs()
        {
            return Directory.GetFiles(Path.GetDirectoryName(ExecutablePath), Path.GetFileName(ExecutablePath) + "_*.log")
                .Where(f => File.GetLastWriteTime(f) >= started).ToArray();
        }

        /// <summary>Starts the program and waits until its window is shown.</summary>
        public void Start()
        {
            domain = AppDomain.CreateDomain("SRIPArchiveClientForm", null,
                new AppDomainSetup { ApplicationBase = Work, ConfigurationFile = Config });
            // A domain unloaded before its Main returned (a test failing with a dialog open) ends the thread quietly.
            main = new Thread(() => { try { domain.ExecuteAssembly(Exe); } catch (AppDomainUnloadedException) { } }) { IsBackground = true };
            main.SetApartmentState(ApartmentState.STA);
            main.Start();
            for (var i = 0; i < 300 && Run(() => OnWindow(form => form.Text)) == null; i++)
            {
                Thread.Sleep(100);
            }
        }

        public void Stop()
        {
            Run(() => OnWindow(form => { form.Close(); return null; }));
            // The program's Main ends before its domain goes.
            main.Join(10000);
            AppDomain.Unload(domain);
            domain = null;
        }

        /// <summary>Runs step in the program's domain, with Value set to value, and returns what it reports.</summary>
        public string Run(CrossAppDomainDelegate step, string value = null)
        {
            domain.SetData("value", value);
            domain.SetData("result", null);
            domain.DoCallBack(step);
            return (string)domain.GetData("result");
        }

        // In the program's domain: the value handed to Run, and the step run on the window's thread.
        public static string Value => (string)AppDomain.CurrentDomain.GetData("value");

        public static void OnWindow(Func<Form, string> step)
        {
            // Only once the window's thread has made its handle does Invoke run the step there (before, on the caller's).
            var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.InvokeRequired);
            if (form != null)
            {
                AppDomain.CurrentDomain.SetData("result", (string)form.Invoke(step, form));
            }
        }

        public static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();
    }
}
