using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace Tests.PelroNo
{
    // SRIPArchiveClientForm.exe's own Main runs in an AppDomain of its own, which reads its settings from a
    // copy of the exe's config pointed at a time-zone folder the test makes; the window is read on its own thread.
    // Under the test runner the program's per-run log goes beside the runner (Application.ExecutablePath) and its
    // window settings under XDG_DATA_HOME: both are set aside and removed here.
    public class ArchiveClientFormTests : IDisposable
    {
        private static readonly string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SRIPArchiveClientForm.exe");
        private readonly string work = Path.Combine(Path.GetTempPath(), "pelrono_" + Path.GetRandomFileName());
        private readonly string config;
        private readonly DateTime started = DateTime.Now.AddSeconds(-1);
        private readonly string dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public ArchiveClientFormTests()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", work);
            Directory.CreateDirectory(Path.Combine(work, "tzdata"));
            Directory.CreateDirectory(Path.Combine(work, "WindowsToOlsonMap"));
            File.WriteAllText(Path.Combine(work, "WindowsToOlsonMap", "mapfile"),
                "# Windows name\tOlson zone\n(UTC) Coordinated Universal Time\tEtc/UTC\n(UTC+01:00) Amsterdam, Berlin\tEurope/Berlin\n");
            var document = XDocument.Load(Exe + ".config");
            document.Root.Element("appSettings").Elements("add").Single(e => (string)e.Attribute("key") == "DestinationDir")
                .SetAttributeValue("value", work + "/");
            config = Path.Combine(work, "SRIPArchiveClientForm.exe.config");
            document.Save(config);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            Directory.Delete(work, true);
            foreach (var log in Logs())
            {
                File.Delete(log);
            }
        }

        private string[] Logs()
        {
            var runner = Path.GetFullPath(Environment.GetCommandLineArgs()[0]);
            return Directory.GetFiles(Path.GetDirectoryName(runner), Path.GetFileName(runner) + "_*.log")
                .Where(f => File.GetLastWriteTime(f) >= started).ToArray();
        }

        // Starts the program and waits until its window is shown.
        private AppDomain Start()
        {
            var domain = AppDomain.CreateDomain("SRIPArchiveClientForm", null,
                new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            var main = new Thread(() => domain.ExecuteAssembly(Exe)) { IsBackground = true };
            main.SetApartmentState(ApartmentState.STA);
            main.Start();
            for (var i = 0; i < 300 && Read(domain, "Text") == null; i++)
            {
                Thread.Sleep(100);
            }
            return domain;
        }

        private static void Stop(AppDomain domain)
        {
            Run(domain, "Close");
            AppDomain.Unload(domain);
        }

        // Runs one step (a name below) on the window's thread in the program's domain and returns what it reports.
        private static string Run(AppDomain domain, string step, string value = null)
        {
            domain.SetData("step", step);
            domain.SetData("value", value);
            domain.SetData("result", null);
            domain.DoCallBack(Step);
            return (string)domain.GetData("result");
        }

        private static string Read(AppDomain domain, string step) => Run(domain, step);

        private static void Step()
        {
            var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible);
            if (form == null)
            {
                return;
            }
            var step = (string)AppDomain.CurrentDomain.GetData("step");
            var value = (string)AppDomain.CurrentDomain.GetData("value");
            Func<string, Control> control = name => form.Controls.Find(name, true).Single();
            form.Invoke((MethodInvoker)(() =>
            {
                string result = null;
                switch (step)
                {
                    case "Text":
                        result = form.Text;
                        break;
                    case "Tabs":
                        result = string.Join("|", ((TabControl)control("tabControlISOWriter")).TabPages.Cast<TabPage>().Select(p => p.Text));
                        break;
                    case "TimeZones":
                        var zones = (ComboBox)control("comboBoxTimeZoneList");
                        result = string.Join("|", zones.Items.Cast<object>()) + "#" + zones.SelectedIndex;
                        break;
                    case "MessageSearchTypes":
                        result = string.Join("|", ((System.Collections.IEnumerable)form.GetType().GetProperty("MessageViewerSearchFieldData").GetValue(form))
                            .Cast<object>().Select(f => f.GetType().GetProperty("DataPropertyName").GetValue(f) + "=" + f.GetType().GetProperty("DataTypeName").GetValue(f)));
                        break;
                    case "WebServiceURL":
                        result = control("txtWebServiceURL").Text;
                        break;
                    case "SaveConfig":
                        // What a run does at its end: the Config tab's values go to the exe's config.
                        control("txtWebServiceURL").Text = value;
                        ((ComboBox)control("comboBoxTimeZoneList")).SelectedIndex = 1;
                        var range = Activator.CreateInstance(form.GetType().Assembly.GetType("PelroNo.FileImageInfo"));
                        range.GetType().GetProperty("StartDateRange").SetValue(range, DateTime.Today);
                        range.GetType().GetProperty("EndDateRange").SetValue(range, DateTime.Today);
                        form.GetType().GetProperty("ObjFileImageInfo").SetValue(form, range);
                        form.GetType().GetMethod("UpdateConfigSettings", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, null);
                        break;
                    case "Close":
                        form.Close();
                        break;
                }
                AppDomain.CurrentDomain.SetData("result", result);
            }));
        }

        [Fact]
        public void WindowOpensWithItsTextsAndTheTimeZonesAndWritesItsLog()
        {
            var domain = Start();
            try
            {
                Assert.StartsWith("Archive Client (v", Read(domain, "Text"));
                Assert.Equal("Parameters|Config|Media Viewer|Message Viewer|Documentation", Read(domain, "Tabs"));
                Assert.Equal("(UTC) Coordinated Universal Time|(UTC+01:00) Amsterdam, Berlin#0", Read(domain, "TimeZones"));
                // The last start-up steps: the message viewer's search fields, typed as the columns' bound properties.
                var searchTypes = Read(domain, "MessageSearchTypes").Split('|');
                Assert.Contains("MessageTime=System.DateTime", searchTypes);
                Assert.Contains("MessageID=System.Int64", searchTypes);
            }
            finally
            {
                Stop(domain);
            }
            Assert.Contains(Logs(), f => File.ReadAllText(f).Contains("Found the time zone library: Yes"));
        }

        [Fact]
        public void ConfigValuesSavedAtTheEndOfARunAreReadOnTheNextStart()
        {
            var domain = Start();
            try
            {
                Run(domain, "SaveConfig", "http://127.0.0.1:9");
            }
            finally
            {
                Stop(domain);
            }
            Assert.Equal("http://127.0.0.1:9", XDocument.Load(config).Root.Element("appSettings").Elements("add")
                .Single(e => (string)e.Attribute("key") == "ARCURL").Attribute("value").Value);

            domain = Start();
            try
            {
                Assert.Equal("http://127.0.0.1:9", Read(domain, "WebServiceURL"));
                Assert.EndsWith("#1", Read(domain, "TimeZones"));
            }
            finally
            {
                Stop(domain);
            }
        }
    }
}
