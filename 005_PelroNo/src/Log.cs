/*
 * Writes timestamped lines to the file named by TaskLogPath through one shared static
 * StreamWriter. OpenLogger must run after TaskLogPath is set. Until it succeeds, and after
 * CloseLogger or LogError, LogWrite drops its message because the writer is null.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;

namespace PelroNo
{
    public static class Log
    {
        private static StreamWriter _applicationLog;
        public static string TaskLogPath;
        public static string ApplicationLocation;

        /// <summary>
        /// Builds a zero-padded prefix as year-month-day hours:minutes:seconds.milliseconds [thread
        /// id] ==&gt;; for example month 3 gives 03, 7 ms gives 0007 and thread 12 gives 00012.
        /// </summary>
        public static string CurrentDateTime
        {
            get
            {
                return string.Format
                    (
                    "{3:00}-{4:00}-{5:00} {0:00}:{1:00}:{2:00}.{6:0000} [{7:00000}] ==> ",
                    DateTime.Now.TimeOfDay.Hours,
                    DateTime.Now.TimeOfDay.Minutes,
                    DateTime.Now.TimeOfDay.Seconds,
                    DateTime.Now.Year,
                    DateTime.Now.Month,
                    DateTime.Now.Day,
                    DateTime.Now.TimeOfDay.Milliseconds,
                    Thread.CurrentThread.ManagedThreadId
                    );
            }
        }

        static void GetAsmLocation()
        {
            var asm = Assembly.GetExecutingAssembly();
            ApplicationLocation = asm.Location;
            // Keeps the path up to and including its last backslash; with no backslash,
            // LastIndexOf gives -1 and the result is empty.
            ApplicationLocation = ApplicationLocation.Substring(0, ApplicationLocation.LastIndexOf('\\') + 1);
        }

        private static void VerifyFileExists()
        {
            try
            {
                if (!File.Exists(TaskLogPath))
                {
                    // A null TaskLogPath makes FileInfo throw here. The catch swallows it, and the
                    // StreamWriter in OpenLogger then throws as well.
                    Directory.CreateDirectory(new FileInfo(TaskLogPath).DirectoryName);
                }
            }
            catch
            {
                // ignored
            }
        }

        public static void OpenLogger()
        {
            try
            {
                GetAsmLocation();
                VerifyFileExists();
                // Appends when the file already exists and otherwise creates it; AutoFlush pushes
                // each line to disk without waiting for Close.
                _applicationLog = new StreamWriter(TaskLogPath, File.Exists(TaskLogPath)) { AutoFlush = true };
                LogWrite("Executing assembly location = " + ApplicationLocation);
            }
            catch
            {
                // If the writer was never created, this writes nothing and CloseLogger has nothing
                // to close.
                LogError("Unable to create installation log file");
            }
        }

        /// <summary>
        /// Writes the message and then closes the log, so later LogWrite calls are dropped until
        /// the log is opened again.
        /// </summary>
        public static void LogError(string error)
        {
            LogWrite(error);
            CloseLogger();
        }

        public static void LogWrite(string log)
        {
            if (_applicationLog != null)
            {
                _applicationLog.WriteLine(CurrentDateTime + " " + log);
            }
        }

        public static void CloseLogger()
        {
            if (_applicationLog != null)
            {
                _applicationLog.Close();
                _applicationLog = null;
            }
        }

    }
}
