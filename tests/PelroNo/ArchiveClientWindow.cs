using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Tests.PelroNo
{
    // SRIPArchiveClientForm.exe's own Main runs in an AppDomain of its own, which reads its settings from a
    // copy of the exe's config pointed at a time-zone folder made here (the shipped tz data, a map of two
    // zones); the window is read and driven on its own thread by static step methods of the tests.
    // Under the test runner the program's per-run log goes beside the runner (Application.ExecutablePath) and
    // its window settings under XDG_DATA_HOME: both are set aside and removed here.
    public sealed class ArchiveClientWindow : IDisposable
    {
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        private static readonly string Exe = Path.Combine(Bin, "SRIPArchiveClientForm.exe");
        public readonly string Work = Path.Combine(Path.GetTempPath(), "pelrono_" + Path.GetRandomFileName());
        public readonly string Config;
        private readonly DateTime started = DateTime.Now.AddSeconds(-1);
        private readonly string dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        private AppDomain domain;
        private Thread main;

        // settings: appSettings key, value, key, value... ({Work} in a value is the work folder)
        public ArchiveClientWindow(params string[] settings)
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Work);
            Directory.CreateDirectory(Path.Combine(Work, "tzdata"));
            foreach (var file in Directory.GetFiles(Path.Combine(Bin, "..", "..", "..", "002_TimezoneFunctions", "OlsonTimeZone", "tzdata")))
            {
                File.Copy(file, Path.Combine(Work, "tzdata", Path.GetFileName(file)));
            }
            Directory.CreateDirectory(Path.Combine(Work, "WindowsToOlsonMap"));
            File.WriteAllText(Path.Combine(Work, "WindowsToOlsonMap", "mapfile"),
                "# Windows name\tOlson zone\n(UTC) Coordinated Universal Time\tEtc/UTC\n(UTC+01:00) Amsterdam, Berlin\tEurope/Berlin\n");
            var document = XDocument.Load(Exe + ".config");
            settings = new[] { "DestinationDir", Work + "/" }.Concat(settings).ToArray();
            for (var i = 0; i < settings.Length; i += 2)
            {
                document.Root.Element("appSettings").Elements("add").Single(e => (string)e.Attribute("key") == settings[i])
                    .SetAttributeValue("value", settings[i + 1].Replace("{Work}", Work));
            }
            Config = Path.Combine(Work, "SRIPArchiveClientForm.exe.config");
            document.Save(Config);
        }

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

        public string[] Logs()
        {
            var runner = Path.GetFullPath(Environment.GetCommandLineArgs()[0]);
            return Directory.GetFiles(Path.GetDirectoryName(runner), Path.GetFileName(runner) + "_*.log")
                .Where(f => File.GetLastWriteTime(f) >= started).ToArray();
        }

        // Starts the program and waits until its window is shown.
        public void Start()
        {
            domain = AppDomain.CreateDomain("SRIPArchiveClientForm", null,
                new AppDomainSetup { ApplicationBase = Bin, ConfigurationFile = Config });
            main = new Thread(() => domain.ExecuteAssembly(Exe)) { IsBackground = true };
            main.SetApartmentState(ApartmentState.STA);
            main.Start();
            Wait(Text, s => s != null);
        }

        public void Stop()
        {
            while (Run(Close) != null)
            {
                Thread.Sleep(100);
            }
            // The program's Main ends before its domain goes.
            main.Join(10000);
            AppDomain.Unload(domain);
            domain = null;
        }

        // Runs a step (a static method of a test) on the window's thread in the program's domain and returns
        // what it reports; null while no window is shown.
        public string Run(Func<Form, string, string> step, string value = null)
        {
            domain.SetData("step", step.Method.DeclaringType.AssemblyQualifiedName + "|" + step.Method.Name);
            domain.SetData("value", value);
            domain.SetData("result", null);
            domain.DoCallBack(Step);
            return (string)domain.GetData("result");
        }

        // Runs a step until what it reports passes the check (at most 30 s) and returns it.
        public string Wait(Func<Form, string, string> step, Func<string, bool> done, string value = null)
        {
            string result = null;
            for (var i = 0; i < 300 && !done(result = Run(step, value)); i++)
            {
                Thread.Sleep(100);
            }
            return result;
        }

        private static void Step()
        {
            var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible);
            if (form == null)
            {
                return;
            }
            var step = ((string)AppDomain.CurrentDomain.GetData("step")).Split('|');
            var method = Type.GetType(step[0]).GetMethod(step[1], BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            var value = AppDomain.CurrentDomain.GetData("value");
            form.Invoke((MethodInvoker)(() => AppDomain.CurrentDomain.SetData("result", method.Invoke(null, new[] { form, value }))));
        }

        private static string Text(Form form, string value) => form.Text;

        // Closes the last window opened (a dialog before the main window); tells whether more are open.
        private static string Close(Form form, string value)
        {
            var forms = Application.OpenForms.Cast<Form>().ToList();
            forms.Last().Close();
            return forms.Count > 1 ? "more" : null;
        }

        // A control of the window by name, and a field or method of an object by name, whatever their access.
        public static Control Find(Control form, string name) => form.Controls.Find(name, true).Single();

        public static object Get(object o, string field) =>
            o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o);

        public static object Call(object o, string method, params object[] args) =>
            o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(o, args);
    }
}
