using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace PelroNo
{
    /// <summary>
    /// This attribute lets the setup custom action or installutil find and run this installer.
    /// </summary>
    [RunInstaller(true)]
    public class SRIPArchiveClientFormInstaller : Installer
    {
        private String installLocation;                                     // directory for install log file
        private String installationLogPath;                                 // path to log file
        private String appConfigFilePath;                                   // path to app.config file
        private System.IO.StreamWriter installationLog = null;              // log file writer
        private System.ComponentModel.IContainer components;

        public SRIPArchiveClientFormInstaller()
        {
            // required by Installer components
            InitializeComponent();

            // get the directory of the executing assembly - should be the install dir
            System.Reflection.Assembly exe = System.Reflection.Assembly.GetExecutingAssembly();

            // store the directory of the executing assembly (install dir)
            installLocation = exe.Location;

            // start trimming off assembly name to get install dir path
            installLocation = installLocation.Substring(0, installLocation.LastIndexOf('\\') + 1);

            // get pathnames for log file and app.config file
            installationLogPath = installLocation + "Installation.log";
            appConfigFilePath = installLocation + "SRIPArchiveClientForm.exe.config";
            
        }

        /// <summary>
        /// Overridden install() from parent Installer class
        /// </summary>
        /// <param name="savedState"></param>
        public override void Install(IDictionary savedState)
        {
           
            // The base install runs first, so any nested installers finish before the event
            // source, log and config steps below.
            base.Install(savedState);

            // This runs before the log file is opened, so a failure here leaves no install log.
            CreateLogSource();                                              // write "SRIPArchiveClientForm" entry into EventLog

            openLogger();                                                   // creates an install log file in the install directory

            // The logger must already be open here, or every logWrite and logError message from
            // the config update is dropped.
            UpdateAppConfigFile();                                          // update the service URLs in the app.config file
             
            closeLogger();                                                  // closes the install log file   

        }

        
        /// <summary>
        /// create a write-only entry in the Event Viewer with an identifying source name
        /// </summary>
        private void CreateLogSource()
        {
            // The source is only created when absent, so reinstalling over an existing source does
            // not throw.
            if (!EventLog.SourceExists("SRIPArchiveClientForm"))             // SourceExists "throws" SecurityException, need to be local Admin
            {
                EventLog.CreateEventSource("SRIPArchiveClientForm", "Application");
            }
       
           
        }
        






        /// <summary>
        /// update AppConfigFile with the server URL
        /// </summary>
        private void UpdateAppConfigFile()
        {
            logWrite("Updating the app.Config file settings...");
            String serverAddress = GetParam("UXURL");                                 // get server address passed in as a parameter during installation

            logWrite(" appConfigFilePath = " + appConfigFilePath);

            FileInfo ConfigFileInfo = new FileInfo(appConfigFilePath);   // get app config file info
            if (!ConfigFileInfo.Exists)
            {
                logError(" Missing app.config file!");
            }
            logWrite(" ConfigFileInfo.FullName = " + ConfigFileInfo.FullName);


            XmlDocument xmlDoc = new XmlDocument();
          
            xmlDoc.Load(ConfigFileInfo.FullName);

            XmlNode appSettings = (xmlDoc["configuration"])["appSettings"];
            if (appSettings == null)
            {
                logError(" Can't get appSettings info");
            }

            for (int i = 0; i < appSettings.ChildNodes.Count; i++)
            {
                // Comments, whitespace and other non-"add" children are skipped by this name
                // check.
                if (appSettings.ChildNodes[i].Name.ToUpper() == "ADD")        // is this an "add" element?
                {
                    // The key is uppercased, so the UXURL and ARCURL matches below ignore case in
                    // the config file.
                    String key = appSettings.ChildNodes[i].Attributes["key"].Value.ToUpper();
                    if (key == null)
                    {
                        logError(" Can't get appSettings 'key' value");
                    }
                    XmlAttribute attr = appSettings.ChildNodes[i].Attributes["value"];
                    if (attr == null)
                    {
                        logError(" Can't get appSettings 'value' attribute");
                    }
                    String value = attr.Value;
                    if (value == null)
                    {
                        logError(" Can't get appSettings 'value' value");
                    }

                    // Both keys receive the same server URL, and all other "add" entries keep
                    // their values.
                    if (key.Equals("UXURL") || key.Equals("ARCURL"))
                    {
                        attr.Value = "http://" + serverAddress + "/CallRecorder/";
                    }

                }
            }
            // The document is saved even when no matching key was found; in that case the file is
            // only re-serialised.
            xmlDoc.Save(ConfigFileInfo.FullName);
            logWrite(" Completed app.Config settings update");
        }

        /// <summary>
        /// open a log file in the install directory
        /// </summary>
        private void openLogger()
        {
            try
            {
                installationLog = new System.IO.StreamWriter(installationLogPath);
                // AutoFlush puts each line on disk at once, so the log is complete up to the point
                // where an install aborts.
                installationLog.AutoFlush = true;
                installationLog.WriteLine("Executing assembly location = " + installLocation);
            }
            catch
            {
                // Here installationLog is still null, so logWrite inside logError writes nothing
                // and only the exception carries the message.
                logError("Unable to create installation log file");
            }
        }

        /// <summary>
        /// report errors to log and throw an InstallException to kill the install process
        /// </summary>
        /// <param name="errorString"></param>
        /// <exception cref="InstallException">InstallException</exception>
        private void logError(String errorString)
        {
            logWrite(errorString);

            // The log is closed before throwing, so the file is released and its last line kept
            // when the install aborts.
            closeLogger();

            // An InstallException makes the installer fail and roll back. Callers rely on this
            // method never returning normally.
            throw new InstallException(errorString);
        }

        /// <summary>
        /// determine if installLog is open and appendd logString to it
        /// </summary>
        /// <param name="logString"></param>
        private void logWrite(String logString)
        {
            if (installationLog != null)
                installationLog.WriteLine(logString);
        }

        /// <summary>
        /// close installation log file
        /// </summary>
        private void closeLogger()
        {
            if (installationLog != null)
                installationLog.Close();
        }

        /// <summary>
        ///  return the value of a passed-in param value then write it to the install log
        /// </summary>
        /// <param name="paramName"></param>
        /// <returns></returns>
        private String GetParam(String paramName)
        {
            String param = Context.Parameters[paramName];
            // A missing or empty value is rejected here. Any other value is logged and returned
            // unchanged.
            if (String.IsNullOrEmpty(param))
            {
                logError("\"" + paramName + "\" parameter not specified!");
            }
            else
            {
                logWrite(" Parameter \"" + paramName + "\" = " + param);
            }
            return param;
        }

        /// <summary>
        /// clean up system resources when releasing memory
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
