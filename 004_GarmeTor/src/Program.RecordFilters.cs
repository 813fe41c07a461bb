/*
 * Trims and checks the arrays of recorded calls and screen-recording videos. Two methods rewrite
 * an array passed by ref: one removes videos that repeat a file name for the same CallId, the
 * other removes calls that have neither a recording location nor a video file. Each kept record is
 * copied into a new object before the array is replaced. A third method only reads the arrays and
 * counts video CallIds that have no call with the same CallID. It also logs how many files to
 * expect once those orphans are left out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.ServiceModel;
using System.Net.Cache;
using System.Net.Http;
using System.Security.Cryptography;
using System.Web;
using System.Diagnostics;
using Microsoft.Win32;
using PelroNo.ArchiveWebRefClassic;

namespace GarmeTor
{
    partial class Program
    {
        /// <summary>
        /// Returns the incoming videoDuplicates plus the extra copies found in this array, so a
        /// caller can build up a count across batches. The count key is GetRecordingFileName of the
        /// location joined with CallId, while the removal below builds its key from the text after
        /// the last backslash. The rewrite checks the accumulated total, so a positive incoming
        /// count triggers it even when this array has no repeats.
        /// </summary>
        private static int ProcessVideoDuplicates(int videoDuplicates, ref ScreenRecordingForArchival[] screenRecordingVideoArray)
        {
            // Videos with an empty location are filtered out before grouping, so they never count
            // as duplicates. Only groups of two or more are kept.
            var groups =
                from v in screenRecordingVideoArray.ToList()
                let x = new
                {
                    v,
                    recordingFileLocation = v.RecordingFileLocation
                }
                where !string.IsNullOrEmpty(x.recordingFileLocation)
                group x.v by string.Format("{0}-{1}", GetRecordingFileName(x.recordingFileLocation), x.v.CallId) into g
                where g.Count() > 1
                select new { FileName = g.Key, FileCount = g.Count() };

            // Each group adds its size minus one, the copies beyond the first. Groups of 3 and 2
            // add 2 + 1 = 3 to the running total.
            videoDuplicates = videoDuplicates + groups.Sum(item => item.FileCount - 1);

            //we have an issue with duplicates
            if (videoDuplicates > 0)
            {
                Console.WriteLine("Number of video downloaded: {0}", screenRecordingVideoArray.Length);
                Console.WriteLine("Number of video duplicates: {0}", videoDuplicates);

                // This de-duplication keys on the text after the last backslash joined with the
                // CallId, so two calls that share a file name keep one entry each. Videos without
                // a recording location are never merged. If there is no backslash, LastIndexOf
                // returns -1, so the whole location becomes the key.
                var videosByFileNameAndCall =
                    from v in screenRecordingVideoArray.ToList()
                    group v by string.IsNullOrEmpty(v.RecordingFileLocation)
                                ? (object)v
                                : string.Format("{0}-{1}", v.RecordingFileLocation.Substring(v.RecordingFileLocation.LastIndexOf("\\", StringComparison.Ordinal) + 1), v.CallId)
                                into g
                    select g.First();

                // g.First() keeps the first entry in the original array order for each file name and call.
                List<ScreenRecordingForArchival> firstVideoPerGroup = videosByFileNameAndCall.ToList();

                // Example: locations \x\a.mp4 and \y\a.mp4 on CallId 5 plus \z\a.mp4 on CallId 6
                // give keys a.mp4-5, a.mp4-5 and a.mp4-6, so the first and third entries remain.
                // An empty array yields no groups, and the caller's array is left as it was.
                if (firstVideoPerGroup.Any())
                {
                    //get rid of nulls
                    screenRecordingVideoArray = firstVideoPerGroup.FindAll(delegate(ScreenRecordingForArchival i)
                    {
                        // Null entries from the grouped result are dropped before copying.
                        return i != null;
                    })
                        .ConvertAll(delegate(ScreenRecordingForArchival i)
                        {
                            // Each kept video is copied into a new ScreenRecordingForArchival, so
                            // the array written back through ref holds fresh objects. Any property
                            // not assigned here keeps its default value on the copy.
                            return i == null ? null : new ScreenRecordingForArchival
                            {
                                AudioPosition = i.AudioPosition,
                                CallId = i.CallId,
                                Comments = i.Comments,
                                ContentLength = i.ContentLength,
                                DiskSize = i.DiskSize,
                                Duration = i.Duration,
                                EmployeeId = i.EmployeeId,
                                EndPos = i.EndPos,
                                EndTime = i.EndTime,
                                MD5Hash = i.MD5Hash,
                                MovieFileLocation = i.MovieFileLocation,
                                RecordingExpires = i.RecordingExpires,
                                RecordingFileLocation = i.RecordingFileLocation,
                                RecordingGuid = i.RecordingGuid,
                                RecordingId = i.RecordingId,
                                ScreenRecordingVideoLink = i.ScreenRecordingVideoLink,
                                StartPos = i.StartPos,
                                StartTime = i.StartTime,
                                ToDelete = i.ToDelete
                            };
                        })
                        .ToArray();
                }

                // Prints the size after the rewrite. When no rewrite happened, this is the
                // original length.
                if (screenRecordingVideoArray != null) Console.WriteLine("New ScreenRecordingVideoArray List Count: " + screenRecordingVideoArray.Length);
            }

            // The running total is returned whether or not the array was rewritten.
            return videoDuplicates;
        }
        
        /// <summary>
        /// Rewrites the caller's array through ref. A call is kept when it has a recording location
        /// or is flagged as having a video file, and the kept calls stay in their original order.
        /// </summary>
        private static void RemoveAllRecordsWithNoRecordingFileLocation(ref RecordedCalls[] callsArray)
        {
            // This deferred query only decides whether a rebuild is needed. It is evaluated by the
            // Any call below.
            var callsWithoutRecordingOrVideo =
                from v in callsArray.ToList()
                let x = new
                {
                    v,
                    recordingFileLocation = v.RecordingFileLocation
                }
                where String.IsNullOrEmpty(x.recordingFileLocation)
                && x.v.HasVideoRecordingFile == false
                select x.v;

            //we have records where there is not RecordingFileLocation
            if (callsWithoutRecordingOrVideo.Any())
            {
                // This keeps exactly the complement of callsWithoutRecordingOrVideo. The array is only rebuilt when at
                // least one record would be dropped. Otherwise the caller's reference is left as
                // is.
                var newCallArray =
                    new List<RecordedCalls>(callsArray).Where(
                        rfl => !String.IsNullOrEmpty(rfl.RecordingFileLocation) || rfl.HasVideoRecordingFile);

                //end our array ...
                callsArray = newCallArray.ToList().FindAll(delegate (RecordedCalls i)
                {
                    return i != null;
                })
                    .ConvertAll(delegate (RecordedCalls i)
                    {
                        // Each surviving call is copied into a new RecordedCalls with the listed
                        // properties, so the new array does not hold the caller's original
                        // instances.
                        return i == null ? null : new RecordedCalls
                        {
                            CallExpires = i.CallExpires,
                            CallID = i.CallID,
                            CallTime = i.CallTime,
                            CategoryIconUrl = i.CategoryIconUrl,
                            CategoryID = i.CategoryID,
                            CategoryName = i.CategoryName,
                            ChannelName = i.ChannelName,
                            Comments = i.Comments,
                            StorageSize = i.StorageSize,
                            Duration = i.Duration,
                            ExtensionId = i.ExtensionId,
                            ExtnNumber = i.ExtnNumber,
                            FromCallerID = i.FromCallerID,
                            FromNumber = i.FromNumber,
                            ID = i.ID,
                            ISOFileID = i.ISOFileID,
                            Location = i.Location,
                            MD5Hash = i.MD5Hash,
                            RecorderAddress = i.RecorderAddress,
                            RecordingFileLink = i.RecordingFileLink,
                            RecordingFileLocation = i.RecordingFileLocation,
                            SaveRecording = i.SaveRecording,
                            TimeZoneDisplayName = i.TimeZoneDisplayName,
                            ToCallerID = i.ToCallerID,
                            ToDelete = i.ToDelete,
                            ToNumber = i.ToNumber,
                            ExternalLink = i.ExternalLink,
                            DirectionFlag = i.DirectionFlag,
                            CallGuid = i.CallGuid,
                            CallSurveyID = i.CallSurveyID,
                            ExtnDescription = i.ExtnDescription,
                            HasAudioMiningHit = i.HasAudioMiningHit,
                            RedirectFrom = i.RedirectFrom,
                            RedirectTo = i.RedirectTo,
                            SyncStatus = i.SyncStatus,
                            HasVideoRecordingFile = i.HasVideoRecordingFile,
                            ArchiveExternalLink = i.ArchiveExternalLink
                        };
                    })
                    .ToArray();

                // This count is logged only when a rebuild happened.
                if (callsArray != null) Console.WriteLine("2. New CallArray List Count: " + callsArray.Length);
            }
        } //RemoveAllRecordsWithNoRecordingFileLocation

        /// <summary>
        /// Reads the three arrays without changing them and returns how many distinct video CallIds
        /// have no call with the same CallID. Either of the first two arrays may be null.
        /// videoCallZipFiles is looked at only for calls with no recording location. Elapsed time
        /// is logged on exit, including when an exception escapes.
        /// </summary>
        private static int CountOfOrphanedVideos(RecordedCalls[] CallsArray,
                                                    ScreenRecordingForArchival[] ScreenRecordingVideoArray,
                                                    VideoCallZipFile[] videoCallZipFiles)
        {
            var sw = new Stopwatch();
            sw.Start();

            Console.WriteLine("Enter CountOfOrphanedVideos()...");

            try
            {
                // ourVideoFilesList collects distinct prefixed names from both videos and calls
                // and feeds only the count in the final message. The two CallId lists drive the
                // orphan comparison.
                var ourVideoFilesList = new List<string>();
                var ourCallIdList = new List<long>();
                var ourVideoCallIdList = new List<long>();
                List<long> orphanedVideoCallIds = new List<long>();

                // Every name gets the same layout prefix plus a backslash, so entries differ only
                // by the part after it.
                var layout = _isoDirectoryLayout;

                if (ScreenRecordingVideoArray != null)
                {
                    foreach (var v in ScreenRecordingVideoArray.ToList())
                    {
                        // Video entries keep their file extension, while call entries (added in
                        // the CallsArray loop below) drop it. A call and a video with the same
                        // base name therefore both stay in the list.
                        var sr = layout + @"\" + v.RecordingFileLocation.Substring(v.RecordingFileLocation.LastIndexOf(@"\", StringComparison.Ordinal) + 1);

                        //lets skip any dups here ...
                        if (!(ourVideoFilesList.Contains(sr)))
                            ourVideoFilesList.Add(sr);

                        // Each video CallId is recorded once.
                        if (!(ourVideoCallIdList.Contains(v.CallId)))
                            ourVideoCallIdList.Add(v.CallId);

                    }
                }

                if (CallsArray != null)
                {
                    var ourCallList = new List<RecordedCalls>(CallsArray).ToList(); //call list

                    foreach (RecordedCalls call in ourCallList)
                    {
                        string fileNameToLookfor = string.Empty;

                        if (string.IsNullOrEmpty(call.RecordingFileLocation))
                        {
                            // A call with no recording location falls back to the DownloadFileName
                            // of the first zip file entry with the same CallId. With no match, the
                            // name stays empty.
                            var cFile = videoCallZipFiles.Where(vList => vList.CallId == call.CallID).FirstOrDefault();
                            if (cFile != null)
                            {
                                fileNameToLookfor = cFile.DownloadFileName;
                            }
                        }
                        else
                        {
                            fileNameToLookfor = call.RecordingFileLocation;
                        }

                        // Strips both directory and extension, so C:\rec\123.wav becomes 123.
                        fileNameToLookfor = Path.GetFileNameWithoutExtension(fileNameToLookfor);

                        // With no location and no zip match, the entry is just the layout followed
                        // by a backslash, and all such calls share it.
                        var sa = layout + @"\" + fileNameToLookfor;

                        //lets skip any dups here ...
                        if (!(ourVideoFilesList.Contains(sa)))
                            ourVideoFilesList.Add(sa);

                        if (!(ourCallIdList.Contains(call.CallID)))
                            ourCallIdList.Add(call.CallID);
                    }
                }

                // When no video supplied a CallId, the method returns 0 without logging a count.
                if (ourVideoCallIdList.Count > 0)
                {
                    // Except yields the distinct video CallIds absent from the call list. Videos
                    // {5, 6, 7} against calls {5, 9} give {6, 7}, a count of 2.
                    orphanedVideoCallIds = ourVideoCallIdList.Except(ourCallIdList).ToList();

                    Console.WriteLine(string.Format("Count Of Videos Without Matching Audio CallIDs: {0}", orphanedVideoCallIds.Count));

                    if (CallsArray != null && ScreenRecordingVideoArray != null)
                    {
                        // Counts one file per call and per video, so 4 calls and 3 videos with 2
                        // orphans expect 7 - 2 = 5 files. The first figure in the message is the
                        // distinct name count, not this total.
                        int expectedTotal = (CallsArray.Length + ScreenRecordingVideoArray.Length);
                        var message = string.Format("{2} files matched search criteria; however, we found {0} orphan video file(s), so your final total will have {0} less file(s). Now expecting {1} total files...",
                            orphanedVideoCallIds.Count, expectedTotal - orphanedVideoCallIds.Count, ourVideoFilesList.Count);
                        Console.WriteLine(message);
                    }
                }

                return orphanedVideoCallIds.Count;
            }
            finally
            {
                // Runs in finally, so the exit line and elapsed time appear even if a lookup
                // throws.
                Console.WriteLine("Exit CountOfOrphanedVideos()... " + FormatElapsedTime(sw));
            }
        } //CountOfOrphanedVideos

    } //Program
} //GarmeTor
