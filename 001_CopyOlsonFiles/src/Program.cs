/*
 * Copies files from two configured subfolders of a source folder into matching subfolders under a
 * destination folder, with settings read from the application config. For each subfolder, Main
 * creates the destination if needed, clears the attributes of the files already there, then copies
 * the source files over them. Progress messages are collected in a shared list and printed by
 * WrapUp only when ViewLog is true. Main returns 0 on success and 1 when a SystemException is
 * caught.
 */
using System;
using System.IO;
using System.Configuration;
using System.Collections.Generic;

namespace CopyOlsonFiles
{
    internal class Program
    {
        private static string _currentDir = Environment.CurrentDirectory;
        private static string m_tzdataDir = ConfigurationManager.AppSettings["TzDataDir"]; //Global
        private static string m_wtomDir = ConfigurationManager.AppSettings["WindowsToOlsonMapDir"]; //Global
        private static string m_destDir = ConfigurationManager.AppSettings["DestinationDir"]; //Global
        private static string m_inputDir = ConfigurationManager.AppSettings["InputDir"]; //Global
        private static string m_tzFolderName = ConfigurationManager.AppSettings["TzFolderName"]; //Global
        /// <summary>
        /// A missing or non-boolean setting makes Boolean.Parse throw while the type initializes,
        /// before Main's try block runs.
        /// </summary>
        private static bool m_viewLog = Boolean.Parse(ConfigurationManager.AppSettings["ViewLog"]); //Global
        private static bool m_overrideCurrentDir = Boolean.Parse(ConfigurationManager.AppSettings["OverrideCurrentDir"]); //Global
        private static List<string> logToScreen = new List<string>(); //Global

        private static int Main(string[] args)
        {
            int exitCode = 0;

            try
            {
                if(m_overrideCurrentDir) { _currentDir = m_inputDir;  }

                // Paths are joined by plain concatenation, so a separator must sit between them,
                // e.g. "D:\out\" + "tzdata" gives "D:\out\tzdata".
                CreateDestination(m_destDir + m_tzdataDir);
                // Resetting attributes to Normal clears ReadOnly on existing files so the
                // overwriting CopyTo can replace them; only top-level files are touched.
                SetDestinationFileAttributes(m_destDir + m_tzdataDir);
                CopyFilesToDestination(_currentDir, m_destDir, m_tzdataDir);
                
                CreateDestination(m_destDir + m_wtomDir);
                SetDestinationFileAttributes(m_destDir + m_wtomDir);
                CopyFilesToDestination(_currentDir, m_destDir, m_wtomDir);

                WrapUp(exitCode);
            }
            catch (SystemException ex)
            {
                exitCode = 1;
                WrapUp(exitCode);
                Console.WriteLine("Error Msg ===>\n" + ex.Message + "\nInner Exception: " + (ex.InnerException != null ? ex.InnerException.Message : string.Empty));
            }

            return exitCode;

        } //MAIN

        private static void SetDestinationFileAttributes(string destinationDir)
        {

            DirectoryInfo destination = new DirectoryInfo(destinationDir);

            foreach (FileInfo fi in destination.GetFiles())
            {
                fi.Attributes = FileAttributes.Normal;
            }

        }

        /// <summary>
        /// With exitCode 1 this prints "no", otherwise "yes"; nothing is printed unless ViewLog is
        /// true.
        /// </summary>
        private static void WrapUp(int exitCode)
        {
            if (m_viewLog)
            {
                foreach (var item in logToScreen)
                {
                    Console.WriteLine(item);
                    Console.WriteLine();
                }

                Console.WriteLine();
                Console.WriteLine("Copy successful? " + (exitCode == 1 ? "no" : "yes"));
            }
        }

        private static void CreateDestination(string targetPath) {

            if (!Directory.Exists(targetPath))
            {
                Directory.CreateDirectory(targetPath);
            }

            // Added even when ViewLog is false, but only WrapUp prints the list.
            logToScreen.Add("Destination Path ===>\n" + targetPath);
        }

        private static void CopyFilesToDestination(string currentDir, string destDir, string subfolderName)
        {
            
            if (m_viewLog) { logToScreen.Add("CurrentDir ===>\n" + currentDir); }

            DirectoryInfo dir = new DirectoryInfo(currentDir);
            DirectoryInfo dest = new DirectoryInfo(destDir);

            // The source is either the tz folder itself, when its name contains TzFolderName, or a
            // parent whose child folders match TzFolderName as a search pattern.
            if(dir.Name.Contains(m_tzFolderName))
            {
                // Backslashes are stripped so a setting like "\tzdata\" works as the pattern
                // "tzdata".
                foreach (DirectoryInfo srcSubDir in dir.GetDirectories(subfolderName.Replace("\\", string.Empty)))
                {
                    foreach (FileInfo fi in srcSubDir.GetFiles())
                    {
                        // Here any extension containing ".scc" is skipped; the other branch skips
                        // only an exact ".scc".
                        if (!fi.Extension.Contains(".scc"))
                        {
                            Console.WriteLine(@"Copying {0}\{1}", dest.FullName + srcSubDir.Name, fi.Name);
                            // DirectoryInfo.ToString gives the path as passed in, so this target
                            // matches the folder made in Main only when the subfolder setting
                            // equals the source folder's name.
                            fi.CopyTo(Path.Combine(dest.ToString() + srcSubDir.Name, fi.Name), true);
                        }
                    }
                }
            } else
            {
                foreach(DirectoryInfo di in dir.GetDirectories(m_tzFolderName))
                {
                    foreach (DirectoryInfo srcSubDir in di.GetDirectories(subfolderName.Replace("\\", string.Empty)))
                    {
                        foreach (FileInfo fi in srcSubDir.GetFiles())
                        {
                            if (!fi.Extension.Equals(".scc"))
                            {
                                Console.WriteLine(@"Copying {0}\{1}", dest.FullName + srcSubDir.Name, fi.Name);
                                fi.CopyTo(Path.Combine(dest.ToString() + srcSubDir.Name, fi.Name), true);
                            }
                        }
                    }
                }
            }
            
        }

     }//PROGRAM
} //NAMESPACE
