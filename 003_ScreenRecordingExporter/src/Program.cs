/*
 * Runs the exporter either headless or as a Windows Forms app. With at least four arguments and a
 * second argument of INLINE in any case, it reads the capture path, destination, duration in
 * seconds and audio triples, then runs MovMaker directly. Otherwise it opens the Exporter form on
 * the first argument.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ScreenRecordingExporter
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            // With no arguments the form gets an empty path.
            var filePath = args.Length > 0 ? args[0] : string.Empty;
            
            if(args.Length >= 4 && args[1].ToUpper().Equals("INLINE"))
            {
                try
                {
                    var destination = args[2];
                    // A non-numeric duration or audio number throws and ends in exit code 1, e.g.
                    // "rec.scr INLINE out.mov 60 a.mp3 0 5000" gives 60 seconds and one track.
                    var duration = Int64.Parse(args[3]);

                    var exporter = new MovMaker(destination);
                    
                    var mp3s = new List<string>();
                    var mp3StartPositions = new List<long>();
                    var mp3Durations = new List<long>();

                    int i = 4;
                    while(i < args.Length)
                    {
                        // Audio arguments come in triples: path, start, length. Arguments left over
                        // after the last whole triple are not read.
                        if(args.Length - i < 3)
                        {
                            break;
                        }
                        mp3s.Add(args[i++]);
                        mp3StartPositions.Add(Int64.Parse(args[i++]));
                        mp3Durations.Add(Int64.Parse(args[i++]));
                    }

                    // MakeMovie shows its own errors and returns false instead of throwing, so
                    // those failures still end with exit code 0.
                    exporter.MakeMovie(filePath, duration, mp3s.ToArray(), mp3StartPositions.ToArray(), mp3Durations.ToArray());
                }
                catch
                {
                    return 1;
                }
            }
            else
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new Exporter(filePath));
            }
            return 0;
        }
    }
}
