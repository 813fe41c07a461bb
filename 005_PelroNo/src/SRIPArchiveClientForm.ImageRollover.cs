/*
 * Moves the archive to a new ISO image once the running download size passes the image capacity,
 * and re-downloads recordings that arrived as zero-byte files. Both rollover methods work the same
 * way. They take the same locks in the same order and write a CSV index for the closing image from
 * the entries that stay on it. They store a copy of its database rows in the shared dictionary
 * under the track index. When the index file is found on disk, they switch _imageRepository to a
 * fresh ImageRepository and return the track index plus one. The message variant carries a named
 * group of files plus the messages XML over to the next image, while the other carries only the
 * last entry of each list. The zero-byte handlers find the call record by CallID, turn an
 * asynchronous download into a blocking one by waiting on an event, and compare the file's MD5
 * hash with the database value; only the list-based overload adds the real size to the running
 * total.
 */
#region NameSpaces

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using ISOFileImage;

#endregion

namespace PelroNo
{
    public partial class SRIPArchiveClientForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Does anything only when the running download total is above the image capacity. Entries
        /// for the files in fileDictionary are taken out of what stays on the closing image and,
        /// with the messages XML entry, become the starting lists of the next image. Because the
        /// parameter is a copy, the caller must keep the returned value: it is trackIndexItems plus
        /// one when the new index file was found, otherwise the value passed in. path is used only
        /// for its directory, where the index file and messages XML are expected to be.
        /// </summary>
        private int VerifyThisMessageWillFitOnISOImage(int trackIndexItems,
            ref List<FileImageInfo.ISOIndexFileDetails> listIsoIndexFileDetails,
            ref List<FileImageInfo.ArchiveDatabaseFields> listArchiveDatabaseFields, string path,
            Dictionary<string, SupportedDownloadFileTypes> fileDictionary)
        {
            var classMethodDescription = MethodBase.GetCurrentMethod().Name;

            // Times the whole call, including any wait to acquire the locks below; the finally
            // block logs the elapsed time.
            var sw = new Stopwatch();

            sw.Start();

            Log.LogWrite(String.Format("Enter {0}()...", classMethodDescription));

            try
            {
                // Serialises the capacity check so two callers can't both see the total over the
                // limit and both roll the image. Locks are taken in this order: this one, then
                // _trackDownloadFileSizeAccumLock, then the list, dictionary or index-name locks.
                // Taking them in another order elsewhere risks deadlock.
                lock (ArcStateItems._verifyingContentWillFitOnImageLock)
                {
                    // ReSharper disable once InvertIf
                    // ReSharper disable once ConditionIsAlwaysTrueOrFalse
                    if (ArcStateItems._downloadFileSizeRunningTotal > ArcStateItems._formatFileSize)
                    {

                        // These two lists collect the entries carried to the next image; they
                        // replace the caller's lists only once the new index file is confirmed.
                        List<FileImageInfo.ISOIndexFileDetails> addListFileDetails =
                            new List<FileImageInfo.ISOIndexFileDetails>();
                        List<FileImageInfo.ArchiveDatabaseFields> addListDatabaseFields =
                            new List<FileImageInfo.ArchiveDatabaseFields>();
                        // Expected number of entries removed from each list, one per dictionary
                        // key. The messages XML entry is not part of this count because it is
                        // added to the carry lists without being removed from the temp copies.
                        var theCountOfItemsToBeRemoved = fileDictionary.Count;
                        // These keep the references exactly as passed in. All removals go to the
                        // temp copies, so these still hold every entry and can be put back if the
                        // index file is not found.
                        var originalListIsoIndexFileDetails = listIsoIndexFileDetails;
                        var originalListArchiveDatabaseFields = listArchiveDatabaseFields;

                        // Held across the whole split so the running total can't change while
                        // files are moved. The nested lock on the same object further down is
                        // taken again by the same thread, which Monitor allows.
                        lock (ArcStateItems._trackDownloadFileSizeAccumLock)
                        {
                            Log.LogWrite(
                                $"Download FileSize '{ArcStateItems._downloadFileSizeRunningTotal.ToString("#,#")}' is " +
                                $"greater than disk capacity '{ArcStateItems._formatFileSize.ToString("#,#")}' --- " +
                                "need to create a new ISO image file...");

                            // If either list is null the split is skipped entirely, and the later
                            // steps run with whatever the lists are.
                            if (listIsoIndexFileDetails != null && listArchiveDatabaseFields != null)
                            {
                                Log.LogWrite(String.Format("Old Index Count (count of items in ISO index): {0}",
                                    listIsoIndexFileDetails.Count));
                                Log.LogWrite(
                                    String.Format("Old DTC Count (count of ARC Data Table items on ISO image): {0}",
                                        listArchiveDatabaseFields.Count));

                                // Shallow copies of the lists. Removals happen here, so the
                                // caller's lists stay intact unless the counts check out.
                                var tempListIsoIndexFileDetails =
                                    new List<FileImageInfo.ISOIndexFileDetails>(listIsoIndexFileDetails);
                                var tempListArchiveDatabaseFields =
                                    new List<FileImageInfo.ArchiveDatabaseFields>(listArchiveDatabaseFields);

                                Log.LogWrite(
                                    String.Format("Old Index Count (count of items in temp ISO index): {0}",
                                        tempListIsoIndexFileDetails.Count));
                                Log.LogWrite(
                                    String.Format(
                                        "Old DTC Count (count of temp ARC Data Table items on ISO image): {0}",
                                        tempListArchiveDatabaseFields.Count));

                                // Finds the messages XML entry by its MessagesXmlFileName alone,
                                // case-insensitively, taking the first match.
                                var isoIndexFileDetails =
                                    (from i in listIsoIndexFileDetails.ToList()
                                        where
                                            (GetRecordingFileName(i.MessagesXmlFileName)).ToUpper()
                                            .Equals(_messagesXmlFileName.ToUpper())
                                        select i).FirstOrDefault();
                                var archiveDatabaseFields =
                                    (from i in listArchiveDatabaseFields.ToList()
                                        where
                                            (GetRecordingFileName(i.MessagesXmlDownLoadPathAndFileName))
                                            .ToUpper()
                                            .Equals(_messagesXmlFileName.ToUpper())
                                        select i).FirstOrDefault();

                                // The messages XML entry is added to the carry list but not
                                // removed from the temp copy, so it ends up both in the closing
                                // image's index and in the next image's lists.
                                if (isoIndexFileDetails != null)
                                {
                                    addListFileDetails.Add(isoIndexFileDetails);
                                }
                                else
                                {
                                    Log.LogWrite(
                                        String.Format("Unable to find '{0}' in listIsoIndexFileDetails",
                                            _messagesXmlFileName));
                                }

                                if (archiveDatabaseFields != null)
                                {
                                    addListDatabaseFields.Add(archiveDatabaseFields);
                                }
                                else
                                {
                                    Log.LogWrite(
                                        String.Format("Unable to find '{0}' in listArchiveDatabaseFields",
                                            _messagesXmlFileName));
                                }

                                // Each key of fileDictionary is one file to move; its value is not
                                // used here.
                                foreach (var pair in fileDictionary)
                                {
                                    var fileToMoveToNewIsoImage =
                                        (GetRecordingFileName(pair.Key)).ToUpper();
                                    Log.LogWrite("file to move to new ISO: " + fileToMoveToNewIsoImage);

                                    // Matching is a case-insensitive equality test on the bare
                                    // file name, and only the first hit is taken.
                                    isoIndexFileDetails =
                                        (from i in listIsoIndexFileDetails.ToList()
                                            where
                                                (GetRecordingFileName(i.MessagesXmlFileName)).ToUpper()
                                                    .Equals(fileToMoveToNewIsoImage) ||
                                                (GetRecordingFileName(i.MessageAttachmentFileName)).ToUpper()
                                                    .Equals(fileToMoveToNewIsoImage)
                                            select i).FirstOrDefault();
                                    // Matches the database rows on the download path fields in the
                                    // same way as the index entries above.
                                    archiveDatabaseFields =
                                        (from i in listArchiveDatabaseFields.ToList()
                                            where
                                                (GetRecordingFileName(i.MessagesXmlDownLoadPathAndFileName)).ToUpper()
                                                    .Equals(fileToMoveToNewIsoImage) ||
                                                (GetRecordingFileName(i.MessageAttachmentDownLoadPathAndFileName)).ToUpper()
                                                    .Equals(fileToMoveToNewIsoImage)
                                            select i).FirstOrDefault();

                                    // The searches run against the unmodified input list. If a
                                    // second key matches an entry that was already moved, the same
                                    // entry is found again, Remove returns false, and the count
                                    // check below then fails.
                                    if (isoIndexFileDetails != null)
                                    {
                                        var result = tempListIsoIndexFileDetails.Remove(isoIndexFileDetails);
                                        Log.LogWrite(
                                            String.Format("Are we moving '{0}'? {1}", fileToMoveToNewIsoImage, result));

                                        // Added to the carry list whatever Remove returned.
                                        addListFileDetails.Add(isoIndexFileDetails);
                                    }
                                    else
                                    {
                                        Log.LogWrite(
                                            String.Format("Unable to find '{0}' in listIsoIndexFileDetails",
                                                fileToMoveToNewIsoImage));
                                    }

                                    if (archiveDatabaseFields != null)
                                    {
                                        var result = tempListArchiveDatabaseFields.Remove(archiveDatabaseFields);
                                        Log.LogWrite(
                                            String.Format("Are we moving '{0}'? {1}", fileToMoveToNewIsoImage, result));

                                        addListDatabaseFields.Add(archiveDatabaseFields);
                                    }
                                    else
                                    {
                                        Log.LogWrite(
                                            String.Format("Unable to find '{0}' in listArchiveDatabaseFields",
                                                fileToMoveToNewIsoImage));
                                    }
                                }

                                Log.LogWrite(String.Format("New Index Count (count of items in temp ISO index): {0}",
                                    tempListIsoIndexFileDetails.Count));
                                Log.LogWrite(
                                    String.Format(
                                        "New DTC Count (count of temp ARC Data Table items on ISO image): {0}",
                                        tempListArchiveDatabaseFields.Count));

                                // Number of entries actually removed from each list. Example: 10
                                // index entries and 2 dictionary keys that both match give a temp
                                // count of 8, so idxCount = 10 - 8 = 2, which equals
                                // theCountOfItemsToBeRemoved.
                                var idxCount = listIsoIndexFileDetails.Count - tempListIsoIndexFileDetails.Count;
                                var dtcCount = listArchiveDatabaseFields.Count - tempListArchiveDatabaseFields.Count;

                                var match = idxCount.Equals(theCountOfItemsToBeRemoved) &&
                                            dtcCount.Equals(theCountOfItemsToBeRemoved);

                                Log.LogWrite($"Count of items to be removed: {theCountOfItemsToBeRemoved}");
                                Log.LogWrite($"ISO index files that will be moving: {idxCount}");
                                Log.LogWrite($"DTC files that will be moving: {dtcCount}");

                                // When either count differs, the full input lists stay in place,
                                // so the closing index is written with the moving files still in
                                // it.
                                if (match)
                                {
                                    lock (ArcStateItems._modifyIndexDataListLock)
                                    {
                                        // The parameters are ref, so the caller's variables now
                                        // point at the reduced lists that go into the closing
                                        // image's index.
                                        listIsoIndexFileDetails = tempListIsoIndexFileDetails;
                                        listArchiveDatabaseFields = tempListArchiveDatabaseFields;
                                    }
                                }
                            }

                            // Stores a snapshot of the closing image's database rows under
                            // trackIndexItems. Dictionary.Add throws on a duplicate key, which is
                            // why an existing entry is removed first.
                            lock (ArcStateItems._genericObjectLock)
                            {
                                if (listArchiveDatabaseFields != null)
                                {
                                    // If the shared dictionary is null, nothing is stored and
                                    // nothing is logged.
                                    if (ArcStateItems._dictionaryOfArchiveDatabaseTablesContent != null)
                                    {
                                        if (ArcStateItems._dictionaryOfArchiveDatabaseTablesContent.ContainsKey(
                                            trackIndexItems))
                                        {
                                            Log.LogWrite(String.Format(
                                                "1. DTC object already contains key: {0}",
                                                trackIndexItems));

                                            ArcStateItems._dictionaryOfArchiveDatabaseTablesContent.Remove(
                                                trackIndexItems);
                                            Log.LogWrite(String.Format(
                                                "1. Removed key {0} from object",
                                                trackIndexItems));
                                        }

                                        ArcStateItems._dictionaryOfArchiveDatabaseTablesContent.Add(trackIndexItems,
                                            new List<FileImageInfo.ArchiveDatabaseFields>(
                                                listArchiveDatabaseFields));
                                    }
                                }
                                else
                                {
                                    Log.LogWrite("ListArchiveDataTableContent is null...");
                                }
                            }

                            string indexName;
                            lock (ArcStateItems._createIndexNameLock)
                            {
                                // The name joins the text made from the track index with the
                                // shared CSV name, so each image gets its own index file as long
                                // as trackIndexItems differs per image. Building the name and
                                // writing the file share one lock so another writer can't
                                // interleave.
                                indexName = CreateIndexTextValue(trackIndexItems) + "_" +
                                            ArcStateItems._indexCsvFileName;
                                CreateArchiveIndexFile(listIsoIndexFileDetails, indexName);
                            }

                            // The index file is looked for beside path, using a Windows backslash.
                            // CreateArchiveIndexFile must write into that same directory, or the
                            // rollover does not go ahead.
                            var file =
                                new FileInfo(path).DirectoryName + "\\" + indexName;

                            // The existence of the index file decides the outcome. If it is there,
                            // the image rolls over; if not, the lists are restored and the track
                            // index is returned unchanged.
                            if (File.Exists(file))
                            {
                                // The index file is added before the repository switch, so it
                                // belongs to the image being closed.
                                AddFileToImageRepository(file);

                                Log.LogWrite(String.Format("Added new index file, '{0}', to ImageRepository",
                                    file));

                                // Relies on _isoImageRepositoryIndex being the position of the
                                // last repository before the Add. Example: two repositories and
                                // index 1; after the Add there are three, and Increment returns 2,
                                // which selects the new one.
                                _imageRepositoryList.Add(new ImageRepository());
                                _imageRepository =
                                    _imageRepositoryList[
                                        Interlocked.Increment(ref ArcStateItems._isoImageRepositoryIndex)];

                                // Sums FileInfo.Length over the dictionary keys, so every key must
                                // still exist on disk; a missing file makes Length throw
                                // FileNotFoundException. Example: carried files of 4,000 and 6,000
                                // bytes start the new total at 10,000.
                                lock (ArcStateItems._trackDownloadFileSizeAccumLock)
                                {
                                    // The new image starts with the carried-over files.
                                    ArcStateItems._downloadFileSizeRunningTotal = fileDictionary.Keys.Sum(f => new FileInfo(f).Length);

                                    Log.LogWrite(String.Format("New _downloadFileSizeRunningTotal: {0}",
                                        ArcStateItems._downloadFileSizeRunningTotal.ToString("#,#")));

                                    lock (ArcStateItems._modifyIndexDataListLock)
                                    {
                                        // The list files holds all of the files we will delete from the disk
                                        // as each of the files have been committed to the ISO image.

                                        listIsoIndexFileDetails = new List<FileImageInfo.ISOIndexFileDetails>(
                                            addListFileDetails);

                                        Log.LogWrite(String.Format("New Index Count: {0}",
                                            listIsoIndexFileDetails.Count));

                                        listArchiveDatabaseFields = new List<FileImageInfo.ArchiveDatabaseFields>(
                                            addListDatabaseFields);

                                        Log.LogWrite(String.Format("New DTC Count: {0}",
                                            listArchiveDatabaseFields.Count));

                                        // The messages XML is expected in the same directory as
                                        // path.
                                        var messagesFile = new FileInfo(path).DirectoryName + "\\" + _messagesXmlFileName;

                                        if (File.Exists(messagesFile))
                                        {
                                            AddFileToImageRepository(messagesFile);
                                            // Its size is added only when no dictionary key
                                            // already has that name, so it isn't counted twice.
                                            // This test is case-sensitive, unlike the upper-cased
                                            // lookups above.
                                            if (!fileDictionary.Keys.Any(k => GetRecordingFileName(k).Equals(_messagesXmlFileName)))
                                                ArcStateItems._downloadFileSizeRunningTotal += new FileInfo(messagesFile).Length;
                                            Log.LogWrite(String.Format("Added '{0}', to ImageRepository",
                                                messagesFile));
                                        }
                                        else
                                        {
                                            Log.LogWrite(String.Format("Unable to add '{0}', to ImageRepository",
                                                messagesFile));
                                        }
                                    }

                                    // Increments the local copy only; the caller sees the new
                                    // value through the return value.
                                    Interlocked.Increment(ref trackIndexItems);
                                }
                            }
                            else
                            {
                                // Nothing is thrown on this branch. The lists go back to the
                                // references passed in and the image is not rolled.
                                Log.LogWrite("throw an exception");

                                lock (ArcStateItems._modifyIndexDataListLock)
                                {
                                    listIsoIndexFileDetails = originalListIsoIndexFileDetails;
                                    listArchiveDatabaseFields = originalListArchiveDatabaseFields;
                                }
                            }
                        }
                    }

                    // Returned unchanged when the total was within capacity.
                    return trackIndexItems;
                }
            }
            finally
            {
                // Runs on every exit, including when no rollover was needed or an exception is
                // propagating, so AutoEventIsoWriterCriticalLoop is set on each call.
                Log.LogWrite(String.Format("Exit {0}()...{1}", classMethodDescription, FormatElapsedTime(sw)));

                // Set flag indicating buffer loop critical phase can be entered i.e. updating ISO data tables, lists and indexes etc.
                ArcStateItems.AutoEventIsoWriterCriticalLoop.Set();
            }
        }

        /// <summary>
        /// Single-file rollover. When the total is over capacity, the last entry of each list is
        /// treated as the file that crossed the limit, and the remaining entries are written to the
        /// closing image's index. Both lists are then cleared in place and left holding only those
        /// popped entries for the next image. Returns trackIndexItems plus one when the index file
        /// was found, otherwise the value passed in.
        /// </summary>
        private int VerifyThisWillFitOnISOImage(int trackIndexItems,
            ref List<FileImageInfo.ISOIndexFileDetails> listIsoIndexFileDetails,
            ref List<FileImageInfo.ArchiveDatabaseFields> listArchiveDatabaseFields, string path)
        {
            var classMethodDescription = MethodBase.GetCurrentMethod().Name;

            var sw = new Stopwatch();

            sw.Start();

            Log.LogWrite(String.Format("Enter {0}()...", classMethodDescription));

            try
            {
                // Same lock and the same lock order as the message variant, so the two rollovers
                // can never run at the same time.
                lock (ArcStateItems._verifyingContentWillFitOnImageLock)
                {
                    // ReSharper disable once InvertIf
                    if (ArcStateItems._downloadFileSizeRunningTotal > ArcStateItems._formatFileSize)
                    {
                        // Global disk capacity exceeded - create new iso image file and add file to image repository i.e. removing 
                        // object not required.
                        FileImageInfo.ISOIndexFileDetails isoIndexData = null;
                        // Both stay null when either list is null, and then nothing is carried
                        // over.
                        FileImageInfo.ArchiveDatabaseFields archiveDatabaseFields = null;

                        lock (ArcStateItems._trackDownloadFileSizeAccumLock)
                        {
                            Log.LogWrite(
                                $"Download FileSize '{ArcStateItems._downloadFileSizeRunningTotal.ToString("#,#")}' is " +
                                $"greater than disk capacity '{ArcStateItems._formatFileSize.ToString("#,#")}' --- " +
                                "need to create a new ISO image file...");

                            if (listIsoIndexFileDetails != null && listArchiveDatabaseFields != null)
                            {
                                lock (ArcStateItems._modifyIndexDataListLock)
                                {
                                    // The last file got all the way through the processing code - before we could determine disk
                                    //  capacity exceeded, so we want to make sure we grab the data that was added to the lists, 
                                    // so we can save it - as the lists will get cleared below.
                                    Log.LogWrite(String.Format("Old Index Count (count of items in ISO index): {0}",
                                        listIsoIndexFileDetails.Count));

                                    // Takes the last position. Example: 5 entries gives index 4,
                                    // and 4 entries remain for the closing index. An empty list
                                    // gives index -1, the indexer throws
                                    // ArgumentOutOfRangeException, and the exception leaves the
                                    // method after the finally block sets the event.
                                    var index = listIsoIndexFileDetails.Count - 1;
                                    isoIndexData = listIsoIndexFileDetails[index];
                                    listIsoIndexFileDetails.RemoveAt(index);

                                    Log.LogWrite(
                                        String.Format("Old DTC Count (count of ARC Data Table items on ISO image): {0}",
                                            listArchiveDatabaseFields.Count));

                                    // The database list is popped on its own. The two popped items
                                    // are paired only by their position at the end of their lists.
                                    index = listArchiveDatabaseFields.Count - 1;
                                    archiveDatabaseFields = listArchiveDatabaseFields[index];
                                    listArchiveDatabaseFields.RemoveAt(index);
                                }
                            }
                        }

                        // The copy matters here: the caller's list is cleared in place further
                        // down, and the stored snapshot must not be emptied with it.
                        lock (ArcStateItems._genericObjectLock)
                        {
                            if (listArchiveDatabaseFields != null)
                            {
                                if (ArcStateItems._dictionaryOfArchiveDatabaseTablesContent != null)
                                {
                                    if (ArcStateItems._dictionaryOfArchiveDatabaseTablesContent.ContainsKey(
                                        trackIndexItems))
                                    {
                                        Log.LogWrite(String.Format(
                                            "1. DTC object already contains key: {0}",
                                            trackIndexItems));

                                        ArcStateItems._dictionaryOfArchiveDatabaseTablesContent.Remove(
                                            trackIndexItems);
                                        Log.LogWrite(String.Format(
                                            "1. Removed key {0} from object",
                                            trackIndexItems));
                                    }

                                    ArcStateItems._dictionaryOfArchiveDatabaseTablesContent.Add(trackIndexItems,
                                        new List<FileImageInfo.ArchiveDatabaseFields>(
                                            listArchiveDatabaseFields));
                                }
                            }
                            else
                            {
                                Log.LogWrite("ListArchiveDataTableContent is null...");
                            }
                        }

                        string indexName;
                        lock (ArcStateItems._createIndexNameLock)
                        {
                            // The index is written from the remaining entries, without the popped
                            // one, which moves to the next image.
                            indexName = CreateIndexTextValue(trackIndexItems) + "_" +
                                        ArcStateItems._indexCsvFileName;
                            CreateArchiveIndexFile(listIsoIndexFileDetails, indexName);
                        }

                        var file =
                            new FileInfo(path).DirectoryName + "\\" + indexName;

                        // If the index file is missing, the popped entries are not put back, no
                        // switch happens, and the index is returned unchanged.
                        if (File.Exists(file))
                        {
                            AddFileToImageRepository(file);

                            Log.LogWrite("Added new index file, " + file + ", to ImageRepository");

                            // Same switch as in the message variant: append a repository, then
                            // select it with the incremented shared index.
                            _imageRepositoryList.Add(new ImageRepository());
                            _imageRepository =
                                _imageRepositoryList[
                                    Interlocked.Increment(ref ArcStateItems._isoImageRepositoryIndex)];

                            lock (ArcStateItems._trackDownloadFileSizeAccumLock)
                            {
                                // The total restarts at 0; this method adds nothing for the
                                // carried-over entry.
                                ArcStateItems._downloadFileSizeRunningTotal = 0;

                                Log.LogWrite("New _downloadFileSizeRunningTotal: " +
                                             ArcStateItems._downloadFileSizeRunningTotal.ToString("#,#"));

                                lock (ArcStateItems._modifyIndexDataListLock)
                                {
                                    // Clear and Add change the caller's list object in place,
                                    // unlike the reference swap in the message variant, so every
                                    // holder of that reference sees the one-entry list.
                                    if (isoIndexData != null)
                                    {
                                        // Add the file whose FileSize put us overover the edge - this 
                                        // way we do not loose this data.
                                        if (listIsoIndexFileDetails != null)
                                        {
                                            listIsoIndexFileDetails.Clear();
                                            listIsoIndexFileDetails.Add(isoIndexData);
                                            Log.LogWrite("New Index Count: " + listIsoIndexFileDetails.Count);
                                        }
                                    }


                                    if (archiveDatabaseFields != null)
                                    {
                                        // Add the file whose FileSize put us overover the edge - this 
                                        // way we do not loose this data.
                                        if (listArchiveDatabaseFields != null)
                                        {
                                            listArchiveDatabaseFields.Clear();
                                            listArchiveDatabaseFields.Add(archiveDatabaseFields);
                                            Log.LogWrite("New DTC Count: " + listArchiveDatabaseFields.Count);
                                        }
                                    }
                                }

                                // Increments the local copy only; the new value reaches the caller
                                // through the return value.
                                Interlocked.Increment(ref trackIndexItems);
                            }
                        }
                    }

                    return trackIndexItems;
                }
            }
            finally
            {
                Log.LogWrite(String.Format("Exit {0}()...{1}", classMethodDescription, FormatElapsedTime(sw)));

                // Set flag indicating buffer loop critical phase can be entered i.e. updating ISO data tables, lists and indexes etc.
                ArcStateItems.AutoEventIsoWriterCriticalLoop.Set();
            }
        }

        /// <summary>
        /// Re-downloads an empty recording whose recorded duration is above zero, checks its MD5
        /// hash against the database and adds its real size to the running total. fileIndex is a position
        /// in ObjFileImageInfo's index list, and the match into listIsoIndexDetails is made by
        /// CallID. timeout is in milliseconds; 300000 is five minutes.
        /// </summary>
        private void ZeroByteFilesHandler(ref List<FileImageInfo.ISOIndexFileDetails> listIsoIndexDetails,
            ObjProgressInfo objPI, int fileIndex, int timeout = 300000)
        {
            var classMethodDescription = MethodBase.GetCurrentMethod().Name;

            var sw = new Stopwatch();

            sw.Start();

            Log.LogWrite(String.Format("Enter {0}()...", classMethodDescription));

            try
            {
                // Step through each call object - downloading the recording file and computing and storing the file size.

                var fileImageInfo = ObjFileImageInfo;
                // A null ObjFileImageInfo gives an empty list, so any fileIndex then fails the lookup
                // below and nothing is downloaded.
                var localIndexFileDataList = fileImageInfo == null
                    ? new List<FileImageInfo.ISOIndexFileDetails>()
                    : fileImageInfo.ISOIndexFileDetailsList.ToList();

                // Takes a snapshot of the recorded-calls array. A null source gives an empty
                // array, so the First lookup further down throws and is caught, and nothing is
                // downloaded.
                var sqlRecordedCalls = WsSqlRecordedCalls == null
                    ? new List<ArchiveWebRefClassic.RecordedCalls>().ToArray()
                    : WsSqlRecordedCalls.ToArray();

                var index = 0;
                // Copies fileIndex into a local that the lambda below captures.
                Interlocked.Exchange(ref index, fileIndex);

                FileImageInfo.ISOIndexFileDetails fileImageInfoIndexData = null;

                try
                {
                    // Keeps other code from changing listIsoIndexDetails while Find walks it.
                    lock (ArcStateItems._modifyIndexDataListLock)
                    {
                        // An out-of-range fileIndex or an unmatched CallID is caught or yields null, and
                        // the method then does nothing further.
                        fileImageInfoIndexData =
                            listIsoIndexDetails.Find(i => i.CallID.Equals(localIndexFileDataList[index].CallID));
                    }
                }
                catch (Exception ex)
                {
                    // The index is logged so an out-of-range position can be traced.
                    Log.LogWrite("ZeroByteFilesHandler: " + ErrorMessageString(ex));
                    Log.LogWrite(String.Format("Index: {0}", index));
                }

                if (fileImageInfoIndexData != null)
                {
                    // A positive duration means the recording should hold data, so the empty file
                    // is fetched again. A duration of zero is treated as a genuinely empty
                    // recording and is only logged.
                    if (fileImageInfoIndexData.Duration > 0)
                    {
                        // Call could be in progress, but zero bytes written already...
                        try
                        {
                            // Wrapped separately so a failure while logging does not skip the
                            // download below.
                            try
                            {
                                Log.LogWrite(String.Format("Zero-byte file: {0} - Recording Duration: {1}",
                                    objPI.FileName,
                                    fileImageInfoIndexData.Duration));
                            }
                            catch (Exception ex)
                            {
                                Log.LogWrite(ErrorMessageString(ex));
                            }

                            // Ensure that the file is not in use before downloading it for MD5 comparison...
                            if (IsFileNotInUse(objPI.FileName))
                            {
                                // First throws InvalidOperationException when no record has this
                                // CallID; the surrounding catch logs it and nothing is added to
                                // the total. The null check only guards against a null element in
                                // the array.
                                var recordedCalls =
                                    sqlRecordedCalls.First(n => n.CallID.Equals(fileImageInfoIndexData.CallID));

                                if (recordedCalls != null)
                                {
                                    var recordingFileName = GetRecordingFileName(recordedCalls.RecordingFileLocation);
                                    // Plain concatenation, so _isoDirectoryLayout must end with a
                                    // path separator for the file to land inside that directory.
                                    var downloadPath =
                                        ArcStateItems._isoDirectoryLayout + recordingFileName;

                                    // The client is disposed as soon as the wait and the size and
                                    // hash checks are done.
                                    using (var awc = new ArchiveWebClient(timeout))
                                    {
                                        // To track asynchronous file download...
                                        ArcStateItems.AutoEventZeroByteFileDownload.Reset();

                                        awc.UseDefaultCredentials = true;
                                        // The handler is subscribed before the download starts, so
                                        // the completion can't fire before anyone is listening.
                                        awc.DownloadFileCompleted += AwcDownloadFileCompleted;
                                        // recordingFileName is passed as the user token, which
                                        // makes it available to the completion handler.
                                        awc.DownloadFileAsync(new Uri(recordedCalls.RecordingFileLink),
                                            downloadPath, recordingFileName);

                                        // To track asynchronous file download...
                                        ArcStateItems.AutoEventZeroByteFileDownload.WaitOne();

                                        // Read only after the wait returns. WaitOne with no
                                        // timeout blocks this thread until the event is signalled,
                                        // and if the file is absent FileInfo.Length throws into
                                        // the catch below.
                                        objPI.FileSize = new FileInfo(downloadPath).Length; // Size in bytes

                                        var hashFromDb = recordedCalls.MD5Hash;
                                        var hashFromDisk = ComputeMD5Hash(downloadPath);
                                        // String Equals is ordinal and case-sensitive, so two hex
                                        // strings that differ only in letter case count as a
                                        // mismatch; a null database hash throws into the catch.
                                        var isHashValid = hashFromDb.Equals(hashFromDisk);

                                        Log.LogWrite(String.Format(
                                            "MD5 Hash: {0} --- Computed MD5 Hash: {1} --- Valid: {2}",
                                            hashFromDb, hashFromDisk, isHashValid));

                                        // Hash provided from the db may not be valid...
                                        if (!isHashValid)
                                        {
                                            // A mismatch is only logged and counted; the
                                            // downloaded size is still added to the running total.
                                            Log.LogWrite("******* MD5 Hash invalid - see above. *******");
                                            Interlocked.Increment(ref ArcStateItems._invalidHashCount);
                                        }

                                        // Takes the lock the rollover methods use to read and
                                        // reset the total, so this addition can't land between
                                        // their check and their reset.
                                        lock (ArcStateItems._trackDownloadFileSizeAccumLock)
                                        {
                                            Interlocked.Add(ref ArcStateItems._downloadFileSizeRunningTotal,
                                                objPI.FileSize);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Download, size and hash failures all end here, and the running total
                            // is left unchanged.
                            Log.LogWrite(ErrorMessageString(ex));
                        }
                    }
                    else
                    {
                        Log.LogWrite(String.Format("Recording duration is 0 - valid zero-byte file: {0}",
                            objPI.FileName));
                    }
                }
            }
            finally
            {
                Log.LogWrite(String.Format("Exit {0}()...{1}", classMethodDescription, FormatElapsedTime(sw)));
            }
        }

        /// <summary>
        /// Checks a single recording by CallID without a progress object. It downloads the file,
        /// logs its size and compares its hash, but adds nothing to the running total and changes
        /// no list.
        /// </summary>
        private void ZeroByteFilesHandler(long callID, string fileName)
        {
            var classMethodDescription = MethodBase.GetCurrentMethod().Name;

            var sw = new Stopwatch();

            sw.Start();

            Log.LogWrite(String.Format("Enter {0}(int,string)...", classMethodDescription));

            try
            {
                // Step through each call object - downloading the recording file and computing and storing the file size.

                var sqlRecordedCalls = WsSqlRecordedCalls == null
                    ? new List<ArchiveWebRefClassic.RecordedCalls>().ToArray()
                    : WsSqlRecordedCalls.ToArray();

                // The file must not be in use before it is replaced by a fresh download.
                if (IsFileNotInUse(fileName))
                {
                    ArchiveWebRefClassic.RecordedCalls recordedCalls = null;

                    try
                    {
                        // Wrapped so a missing CallID is logged as error 1 and then falls through
                        // to the not-found message instead of leaving the method.
                        recordedCalls = sqlRecordedCalls.First(n => n.CallID.Equals(callID));
                    }
                    catch (Exception ex)
                    {
                        Log.LogWrite(String.Format("1. Error occurred in {0} - {1}", classMethodDescription,
                            ErrorMessageString(ex))
                        );
                    }

                    if (recordedCalls != null)
                    {
                        var recordingFileName = GetRecordingFileName(recordedCalls.RecordingFileLocation);

                        var downloadPath =
                            ArcStateItems._isoDirectoryLayout + recordingFileName;

                        // A fixed timeout of 150000 ms, two and a half minutes, is passed to the
                        // client, half the default of the list-based overload.
                        using (var awc = new ArchiveWebClient(150000))
                        {
                            // To track asynchronous file download...
                            ArcStateItems.AutoEventZeroByteFileDownload.Reset();

                            awc.UseDefaultCredentials = true;
                            awc.DownloadFileCompleted += AwcDownloadFileCompleted;
                            awc.DownloadFileAsync(new Uri(recordedCalls.RecordingFileLink), downloadPath,
                                recordingFileName);

                            // To track asynchronous file download...
                            ArcStateItems.AutoEventZeroByteFileDownload.WaitOne();

                            // The size is only logged here; it is not added to the running total.
                            var fileSize = new FileInfo(downloadPath).Length; // Size in bytes

                            Log.LogWrite(String.Format("FileName: {0} FileSize: {1}", fileName, fileSize));

                            var hashFromDb = recordedCalls.MD5Hash;
                            var hashFromDisk = ComputeMD5Hash(downloadPath);
                            // Same ordinal, case-sensitive comparison as the other overload; a
                            // null database hash throws into the outer catch.
                            var isHashValid = hashFromDb.Equals(hashFromDisk);

                            Log.LogWrite(String.Format("MD5 Hash: {0} --- Computed MD5 Hash: {1} --- Valid: {2}",
                                hashFromDb, hashFromDisk, isHashValid));

                            // Hash provided from the db may not be valid...
                            if (!isHashValid)
                            {
                                // A mismatch is logged and counted, and the downloaded file stays
                                // on disk.
                                Log.LogWrite("******* MD5 Hash invalid - see above. *******");
                                Interlocked.Increment(ref ArcStateItems._invalidHashCount);
                            }
                        }
                    }
                    else
                    {
                        Log.LogWrite(String.Format("CALLID {0} not found in CallsArray...", callID));
                    }
                }
                else
                {
                    Log.LogWrite(String.Format("{0} is currently in use and can't be viewed...", fileName));
                }
            }
            catch (Exception ex)
            {
                // Download, size or hash failures are logged as error 2 and swallowed, so the
                // caller gets no exception.
                Log.LogWrite(String.Format("2. Error occurred in {0} - {1}", classMethodDescription,
                    ErrorMessageString(ex))
                );
            }
            finally
            {
                Log.LogWrite(String.Format("Exit {0}(int,string)...{1}", classMethodDescription,
                    FormatElapsedTime(sw)));
            }
        }
    }
}
