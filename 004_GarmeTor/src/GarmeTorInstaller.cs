/*
 * Registers an event log source and rewrites URL settings in the installed program's config file
 * when the installer runs. The constructor finds the install directory from the running assembly
 * and builds the log and config paths from it. Install then creates the event source, opens a log
 * file, rewrites the config URLs from the UXURL installer parameter and closes the log. Every
 * failure goes through logError, which writes the message, closes the log and throws
 * InstallException, so the first problem stops the install.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml;

namespace GarmeTor
{
    /// <summary>
    /// RunInstaller(true) lets installer tools such as installutil find and run this class in the
    /// assembly.
    /// </summary>
    [RunInstaller(true)]
    // Declare a class that inherits System.Configuration.Install.Installer
    public class GarmeTorInstaller : Installer
    {
        // These variables will be used to store configuration information

        private string installLocation;
        private string installationLogPath;
        private string appConfigFilePath;
        /// <summary>
        /// Stays null until openLogger succeeds; logWrite and closeLogger check for null, so they
        /// do nothing before then.
        /// </summary>
        private StreamWriter installationLog;
        private IContainer components;


        public GarmeTorInstaller()
        {
            InitializeComponent();

            // Get the installation location of this executable
            Assembly assem = Assembly.GetExecutingAssembly();
            installLocation = assem.Location;
            // Keeps the trailing backslash so file names can be appended directly, e.g.
            // "C:\App\GarmeTor.exe" gives "C:\App\".
            installLocation = installLocation.Substring(0, installLocation.LastIndexOf('\\') + 1);
            installationLogPath = installLocation + @"Installation.log";
            appConfigFilePath = installLocation + @"GarmeTor.exe.config";

        }

        // Override the 'Install' method.
        public override void Install(IDictionary savedState)
        {
            // The log is opened before UpdateAppConfigFile so that its progress and error messages
            // are written to Installation.log.
            base.Install(savedState);
            CreateLogSource();
            openLogger();
            UpdateAppConfigFile();
            closeLogger();
        }


        void CreateLogSource()
        {
            // CreateEventSource throws when the source already exists, so the check comes first
            // and a repeated install passes.
            if (!EventLog.SourceExists("GarmeTor"))
                EventLog.CreateEventSource("GarmeTor", "Application");
        }

        /// <summary>
        /// Update the GarmeTor.exe.config file with the UX IP address
        /// </summary>
        void UpdateAppConfigFile()
        {
            logWrite("Updating the app.Config file settings...");

            // A missing or empty UXURL parameter throws here, before the config file is read or
            // changed.
            String uxServerAddress = GetParam("UXURL");
            logWrite(@" appConfigFilePath = " + appConfigFilePath);
            var appConfigFileInfo = new FileInfo(appConfigFilePath);
            if (!appConfigFileInfo.Exists)
            {
                logError(@" Missing app.config file!");
            }

            logWrite(@" ConfigFileInfo.FullName = " + appConfigFileInfo.FullName);
            var doc = new XmlDocument();
            // With no resolver, loading does not fetch external resources such as DTDs referenced
            // by the file.
            doc.XmlResolver = null;

            doc.Load(appConfigFileInfo.FullName);

            // Each indexer returns the first child element with that name, or null when there is
            // none.
            XmlNode appSettings = doc["configuration"]["appSettings"];
            if (appSettings == null)
            {
                logError(@" Can't get appSettings info");
            }

            for (int i = 0; i < appSettings.ChildNodes.Count; i++)
            {
                // Only "add" elements carry settings; the upper-case comparison accepts any letter
                // case and skips comments and other nodes.
                if (appSettings.ChildNodes[i].Name.ToUpper() != "ADD") 
                    continue;

                // Upper-casing the key makes the match below case-insensitive, so "uxUrl" and
                // "UXURL" are both rewritten.
                String settingKey = appSettings.ChildNodes[i].Attributes["key"].Value.ToUpper();
                if (settingKey == null)
                {
                    logError(@" Can't get appSettings 'key' value");
                }

                XmlAttribute valueAttribute = appSettings.ChildNodes[i].Attributes["value"];
                if (valueAttribute == null)
                {
                    logError(@" Can't get appSettings 'value' attribute");
                }
                String settingValue = valueAttribute.Value;
                if (settingValue == null)
                {
                    logError(@" Can't get appSettings 'value' value");
                }

                // Update the UXURL and ARCURL with the new address
                if (settingKey.Equals("UXURL") || settingKey.Equals("ARCURL"))
                {
                    valueAttribute.Value = @"http://" + uxServerAddress + @"/CallRecorder/";
                }
            }

            // application settings
            XmlNode node = doc["configuration"]["applicationSettings"]["ZALRAREXArchiveClient.Properties.Settings"]["setting"]["value"];
            if (node == null)
            {
                logError(@" Can't get settings for ZALRAREXArchiveClient.Properties info");
            }
            node.InnerText = "http://" + uxServerAddress + "/CallRecorder/ArchiveServices/ArchiveWS.asmx";

            //Save the document to the updated
            doc.Save(appConfigFileInfo.FullName);

            logWrite(@" Completed app.Config settings update");
        }

        private void openLogger()
        {
            // Open installation log
            try
            {
                // This constructor overwrites any earlier Installation.log. AutoFlush pushes each
                // line to disk at once, so the log stays complete when a later step throws.
                installationLog = new StreamWriter(installationLogPath);

                // some configuration code
                installationLog.AutoFlush = true;
                installationLog.WriteLine("Executing assembly location = " + installLocation);
            }
            catch
            {
                // If the writer could not be created, the field is still null, so logError writes
                // and closes nothing and only throws InstallException.
                logError("Unable to create installation log file");
            }
        }

        // helper functions
        private void logError(string errorString)
        {
            logWrite(errorString);
            closeLogger();
            // Throwing ends the calling method, so code after a logError call runs only when no
            // error was raised.
            throw new InstallException(errorString);
        }

        private void logWrite(string logString)
        {
            if (installationLog != null)
                installationLog.WriteLine(logString);
        }

        private void closeLogger()
        {
            if (installationLog != null)
                installationLog.Close();
        }

        private string GetParam(string paramName)
        {
            var paramValue = Context.Parameters[paramName];

            // Context.Parameters returns null for an absent key, which this check also catches.
            if (string.IsNullOrEmpty(paramValue))
            {
                logError("\"" + paramName + "\" parameter not specified!");
            }
            else
            {
                logWrite(" Parameter \"" + paramName + "\" = " + paramValue);
            }
            return paramValue;
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
        }

        protected override void Dispose(bool disposing)
        {
            // The container created in InitializeComponent is released only on an explicit
            // dispose, not from a finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

    }
}
