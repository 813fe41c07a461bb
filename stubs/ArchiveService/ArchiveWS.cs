// Stand-in for the archive web service (ArchiveWS.asmx) that GarmeTor and the archive client call.
// Not the real service: it answers the web methods they use from a data folder (users, records,
// archives and media files) and writes archives, archive links and restored calls back to it.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Serialization;
using PelroNo.ArchiveWebRefClassic;

namespace ArchiveService
{
    public class ArchiveWS
    {
        private const string CallsFile = "RecordedCalls.xml";
        private static readonly Dictionary<Type, XmlSerializer> Serializers = new Dictionary<Type, XmlSerializer>();
        private readonly string _data;
        private readonly string _baseUrl;

        public ArchiveWS(string dataFolder, string baseUrl)
        {
            _data = dataFolder;
            _baseUrl = baseUrl.TrimEnd('/');
        }

        private class UserRow
        {
            public string Name, Password, Extn;
            public bool Admin;
        }

        private class LinkRow
        {
            public long CallId;
            public long? ScrRecordingId, MessageId;
        }

        public bool VerifyCredentials(string username, string password)
        {
            return FindUser(username, password) != null;
        }

        public MatchingRecordCountAndMinMaxCallID[] GetMatchingRecordCountAndMinMaxCallID(string username, string password, DateTime startDt, DateTime endDt, bool isAdmin, bool showAlreadyArchivedCalls)
        {
            // Recycle-bin calls are counted too: the recycle-bin search pages through this ID range.
            var ids = Calls(username, password, isAdmin, showAlreadyArchivedCalls, startDt, endDt).Select(c => c.CallID).ToList();
            return new[] { new MatchingRecordCountAndMinMaxCallID { TotalRecordCount = ids.Count, MinCallID = ids.DefaultIfEmpty().Min(), MaxCallID = ids.DefaultIfEmpty().Max() } };
        }

        public MatchingRecordCountAndMinMaxCallID[] GetMatchingVideoCallRecordCount(string username, string password, DateTime startDt, DateTime endDt, bool isAdmin, bool showAlreadyArchivedCalls, bool showAllVideoCallsInRecycleBin)
        {
            var ids = Calls(username, password, isAdmin, showAlreadyArchivedCalls, startDt, endDt)
                .Where(c => c.HasVideoRecordingFile && c.ToDelete == showAllVideoCallsInRecycleBin).Select(c => c.CallID).ToList();
            return new[] { new MatchingRecordCountAndMinMaxCallID { TotalRecordCount = ids.Count, MinCallID = ids.DefaultIfEmpty().Min(), MaxCallID = ids.DefaultIfEmpty().Max() } };
        }

        public RecordedCalls[] GetRecordedCallsToBeArchivedById(string username, string password, DateTime startDt, DateTime endDt, bool isAdmin, bool showAlreadyArchivedCalls, long minCallID, long maxCallID)
        {
            return Calls(username, password, isAdmin, showAlreadyArchivedCalls, startDt, endDt)
                .Where(c => !c.ToDelete && c.CallID >= minCallID && c.CallID <= maxCallID).Select(Fill).ToArray();
        }

        public RecordedCalls[] GetRecordedCallsToBeArchived(string username, string password, DateTime startDt, DateTime endDt, bool isAdmin, bool showAlreadyArchivedCalls)
        {
            return Calls(username, password, isAdmin, showAlreadyArchivedCalls, startDt, endDt).Where(c => !c.ToDelete).Select(Fill).ToArray();
        }

        public RecordedCalls[] GetRecordedCallsInRecycleBin(string username, string password, bool isAdmin, bool showAlreadyArchivedCalls)
        {
            return Calls(username, password, isAdmin, showAlreadyArchivedCalls, DateTime.MinValue, DateTime.MinValue).Where(c => c.ToDelete).Select(Fill).ToArray();
        }

        public RecordedCalls[] GetRecordedCallsInRecycleBinById(string username, string password, bool isAdmin, bool showAlreadyArchivedCalls, long minCallId, long maxCallId)
        {
            return GetRecordedCallsInRecycleBin(username, password, isAdmin, showAlreadyArchivedCalls).Where(c => c.CallID >= minCallId && c.CallID <= maxCallId).ToArray();
        }

        public MatchingRecordCountAndMinMaxCallID[] GetMatchingScreenRecordingsCountAndMinMaxID(string username, string password, DateTime startDt, DateTime endDt, bool isAdmin, bool showAlreadyArchivedCalls)
        {
            var links = Links();
            var ids = ScreenRecordings(username, password, isAdmin)
                .Where(s => InRange(s.StartTime, startDt, endDt) && (showAlreadyArchivedCalls || !links.Any(l => l.ScrRecordingId == s.RecordingId)))
                .Select(s => s.RecordingId).ToList();
            return new[] { new MatchingRecordCountAndMinMaxCallID { TotalRecordCount = ids.Count, MinCallID = ids.DefaultIfEmpty().Min(), MaxCallID = ids.DefaultIfEmpty().Max() } };
        }

        public ScreenRecordingForArchival[] GetScreenRecordingsToBeArchivedById(string username, string password, bool isAdmin, long minScreenRecordingId, long maxScreenRecordingId)
        {
            return ScreenRecordings(username, password, isAdmin).Where(s => s.RecordingId >= minScreenRecordingId && s.RecordingId <= maxScreenRecordingId).ToArray();
        }

        public ScreenRecordingForArchival[] GetScreenRecordingsToBeArchived(string username, string password, DateTime startDt, DateTime endDt, bool isAdmin)
        {
            return ScreenRecordings(username, password, isAdmin).Where(s => InRange(s.StartTime, startDt, endDt)).ToArray();
        }

        public MatchingRecordCountAndMinMaxMessageID[] GetMatchingSmsMessagesCountAndMinMaxIDs(string username, string password, DateTime startDt, DateTime endDt, bool isAdmin, bool showAlreadyArchivedMessages, bool showAllMessagesInRecycleBin)
        {
            var ids = Messages(username, password, isAdmin, startDt, endDt, showAlreadyArchivedMessages, showAllMessagesInRecycleBin).Select(m => m.MessageID).ToList();
            return new[] { new MatchingRecordCountAndMinMaxMessageID { TotalRecordCount = ids.Count, MinCallID = ids.DefaultIfEmpty().Min(), MaxCallID = ids.DefaultIfEmpty().Max() } };
        }

        public Message[] GetAllSelectedMessagesToBeArchivedById(string username, string password, bool isAdmin, DateTime startDt, DateTime endDt, long minSmsMessageId, long maxSmsMessageId, bool showAlreadyArchivedMessages, bool showAllMessagesInRecycleBin)
        {
            return Messages(username, password, isAdmin, startDt, endDt, showAlreadyArchivedMessages, showAllMessagesInRecycleBin)
                .Where(m => m.MessageID >= minSmsMessageId && m.MessageID <= maxSmsMessageId).ToArray();
        }

        public Message[] GetAllSelectedMessagesToBeArchived(string username, string password, DateTime startDt, DateTime endDt, bool isAdmin, bool showAlreadyArchivedMessages, bool showAllMessagesInRecycleBin)
        {
            return Messages(username, password, isAdmin, startDt, endDt, showAlreadyArchivedMessages, showAllMessagesInRecycleBin).ToArray();
        }

        public Message[] GetRelatedMessages(string username, string password, bool isAdmin, long messageId)
        {
            // Related messages are the other messages of the same dialog.
            var all = Messages(username, password, isAdmin, DateTime.MinValue, DateTime.MinValue, true, null).ToList();
            var message = all.FirstOrDefault(m => m.MessageID == messageId);
            return message?.DialogId == null ? new Message[0] : all.Where(m => m.DialogId == message.DialogId && m.MessageID != messageId).ToArray();
        }

        public MessageAttachment[] GetAllSelectedMessageAttachmentsToBeArchived(string username, string password, bool isAdmin, long messageId)
        {
            return VisibleMessage(username, password, isAdmin, messageId) == null ? new MessageAttachment[0] : Attachments(messageId);
        }

        public MessageContentSupWS[] GetAllSelectedSupplementalMessageContentToBeArchived(string username, string password, bool isAdmin, long messageId)
        {
            var message = VisibleMessage(username, password, isAdmin, messageId);
            return Load<MessageContentSupWS>("MessageContentSup.xml").Where(s => message?.MessageContentId == s.MessageContentId).ToArray();
        }

        public MessageCategoriesLink[] GetAllSelectedMessageCategoryLinkRecsToBeArchived(string username, string password, bool isAdmin, long messageId)
        {
            var message = VisibleMessage(username, password, isAdmin, messageId);
            return Load<MessageCategoriesLink>("MessageCategoriesLinks.xml").Where(l => message != null && l.MessageId == messageId).ToArray();
        }

        public int AddArchive(string username, string password, DateTime createDate, string archiveFileName, int itemCount, string md5Hash, bool isAdmin)
        {
            var user = Login(username, password);
            var rows = ReadCsv("Archives.csv");
            var id = rows.Select(r => int.Parse(r[0], CultureInfo.InvariantCulture)).DefaultIfEmpty().Max() + 1;
            AppendCsv("Archives.csv", id.ToString(CultureInfo.InvariantCulture), user.Name, Utc(createDate).ToString("o", CultureInfo.InvariantCulture), archiveFileName, itemCount.ToString(CultureInfo.InvariantCulture), md5Hash);
            return id;
        }

        public bool UpdateArchiveLinkTable(string username, string password, int archiveID, ArchiveData[] archiveDataObject)
        {
            Login(username, password);
            if (archiveDataObject == null || !ReadCsv("Archives.csv").Any(r => r[0] == archiveID.ToString(CultureInfo.InvariantCulture)))
                return false;
            foreach (var d in archiveDataObject)
                AppendCsv("ArchiveLinks.csv", archiveID.ToString(CultureInfo.InvariantCulture), d.CallId.ToString(CultureInfo.InvariantCulture),
                    Csv(d.ScrRecordingID), Csv(d.MessageId), Csv(d.MessageAttachmentId));
            return true;
        }

        public long RestoreRecordedCall(string username, string password, bool isAdmin, long callID, string extensionNumber, Guid extensionID, DateTime callTime, string fromNumber, string toNumber, string fromCallerID, string toCallerID, long duration, decimal diskSize, string recordedFileName, string directionFlag, string comment, string locLookupDisplay, string location, string md5hash)
        {
            Login(username, password);
            var calls = Load<RecordedCalls>(CallsFile).ToList();
            var id = calls.Select(c => c.CallID).DefaultIfEmpty().Max() + 1;
            var name = (recordedFileName ?? "").Replace('\\', '/');
            var call = new RecordedCalls
            {
                CallID = id, ExtnNumber = extensionNumber, ExtensionId = extensionID, CallTime = Utc(callTime), FromNumber = fromNumber, ToNumber = toNumber,
                FromCallerID = fromCallerID, ToCallerID = toCallerID, Duration = duration, DirectionFlag = directionFlag, Comments = comment, Location = location,
                CallGuid = Guid.NewGuid(), EncryptedCallID = Guid.NewGuid().ToString("N"),
                RecordingFileLocation = id.ToString(CultureInfo.InvariantCulture) + "_" + name.Substring(name.LastIndexOf('/') + 1)
            };
            Directory.CreateDirectory(Path.Combine(_data, "Media"));
            File.WriteAllBytes(MediaPath(call.RecordingFileLocation), new byte[0]);
            calls.Add(call);
            Save(CallsFile, calls.ToArray());
            return id;
        }

        public void AddFileDataToRestoredCall(string username, string password, long recordedCall, byte[] recordedFileData)
        {
            Login(username, password);
            var call = Load<RecordedCalls>(CallsFile).FirstOrDefault(c => c.CallID == recordedCall);
            if (call == null || string.IsNullOrEmpty(call.RecordingFileLocation))
                throw new ArgumentException("No restored call " + recordedCall);
            using (var f = new FileStream(MediaPath(call.RecordingFileLocation), FileMode.Append))
                f.Write(recordedFileData ?? new byte[0], 0, recordedFileData?.Length ?? 0);
        }

        /// <summary>
        /// The media file that a download link names: a call's recording (rcd= or eid=), a video
        /// call's zip (vczfid=), a screen recording (sid=, or sidz= to have it zipped; SRF= or SCR=
        /// carry its GUID) or a message attachment (maid=). Null when none matches.
        /// </summary>
        public string MediaFile(NameValueCollection query, out bool zip)
        {
            zip = query["sidz"] != null;
            string callKey = query["eid"] ?? query["rcd"], zipKey = query["vczfid"], sid = query["sid"] ?? query["sidz"], maid = query["maid"];
            if (callKey != null || zipKey != null)
            {
                var call = Load<RecordedCalls>(CallsFile).FirstOrDefault(c => c.EncryptedCallID == (callKey ?? zipKey));
                return Existing(callKey != null
                    ? call?.RecordingFileLocation
                    : call?.AvailableMediaFiles?.FirstOrDefault(m => m.MediaType == MediaType.Video)?.MediaFileLocation);
            }
            if (sid != null)
            {
                var guid = query["SCR"] ?? query["SRF"];
                return Existing(Load<ScreenRecordingForArchival>("ScreenRecordings.xml")
                    .FirstOrDefault(s => s.RecordingId.ToString(CultureInfo.InvariantCulture) == sid && (guid == null || guid == s.RecordingGuid))?.RecordingFileLocation);
            }
            return maid == null ? null : Existing(Load<MessageAttachment>("MessageAttachments.xml").FirstOrDefault(a => a.EncryptedMessageAttachmentID == maid)?.MessageAttachmentFileLocation);
        }

        private IEnumerable<RecordedCalls> Calls(string username, string password, bool isAdmin, bool showArchived, DateTime startDt, DateTime endDt)
        {
            var user = Login(username, password);
            var links = Links();
            return Load<RecordedCalls>(CallsFile).Where(c => Sees(user, isAdmin, c.ExtnNumber) && InRange(c.CallTime, startDt, endDt)
                                                             && (showArchived || !links.Any(l => l.CallId == c.CallID)));
        }

        private IEnumerable<ScreenRecordingForArchival> ScreenRecordings(string username, string password, bool isAdmin)
        {
            var user = Login(username, password);
            var calls = Load<RecordedCalls>(CallsFile);
            return Load<ScreenRecordingForArchival>("ScreenRecordings.xml")
                .Where(s => !s.ToDelete && Sees(user, isAdmin, calls.FirstOrDefault(c => c.CallID == s.CallId)?.ExtnNumber)).Select(s =>
                {
                    var file = Existing(s.RecordingFileLocation);
                    s.MD5Hash = Md5(file);
                    s.ContentLength = s.StorageSize = file == null ? 0 : new FileInfo(file).Length;
                    s.ScreenRecordingVideoLink = $"{_baseUrl}/userportal/ScreenRecording.aspx?sid={s.RecordingId}&SRF={s.RecordingGuid}";
                    return s;
                });
        }

        private IEnumerable<Message> Messages(string username, string password, bool isAdmin, DateTime startDt, DateTime endDt, bool showArchived, bool? inRecycleBin)
        {
            var user = Login(username, password);
            var links = Links();
            var all = Load<Message>("Messages.xml");
            return all.Where(m => Sees(user, isAdmin, m.ExtnNumber) && m.ToDelete == (inRecycleBin ?? m.ToDelete) && InRange(m.MessageTime, startDt, endDt)
                                  && (showArchived || !links.Any(l => l.MessageId == m.MessageID))).Select(m =>
            {
                m.RelatedMessagesCount = m.DialogId == null ? 0 : all.Count(o => o.DialogId == m.DialogId && o.MessageID != m.MessageID);
                m.MessageAttachmentLinks = string.Join(" ", Attachments(m.MessageID)
                    .Select(a => $"href=\"{_baseUrl}/userportal/MessageAttachment.aspx?maid={a.EncryptedMessageAttachmentID}\""));
                return m;
            });
        }

        private Message VisibleMessage(string username, string password, bool isAdmin, long messageId)
        {
            return Messages(username, password, isAdmin, DateTime.MinValue, DateTime.MinValue, true, null).FirstOrDefault(m => m.MessageID == messageId);
        }

        private MessageAttachment[] Attachments(long messageId)
        {
            return Load<MessageAttachment>("MessageAttachments.xml").Where(a => a.MessageId == messageId).Select(a =>
            {
                var file = Existing(a.MessageAttachmentFileLocation);
                a.HasMessageAttachmentFileLocation = file != null;
                a.MD5Hash = Md5(file);
                a.ContentLength = a.StorageSize = file == null ? 0 : new FileInfo(file).Length;
                return a;
            }).ToArray();
        }

        private RecordedCalls Fill(RecordedCalls c)
        {
            var file = Existing(c.RecordingFileLocation);
            var key = (c.EncryptedCallID ?? "").Replace("~", "TildeCode");
            c.ID = c.CallID;
            c.IsFileAvailable = file != null;
            c.MD5Hash = Md5(file);
            c.StorageSize = file == null ? 0 : new FileInfo(file).Length;
            c.ArchiveExternalLink = $"{_baseUrl}/userportal/Download.aspx?rcd={key}";
            c.RecordingFileLink = string.IsNullOrEmpty(c.RecordingFileLocation) ? null : $"{_baseUrl}/CallRecorder/Download.aspx?eid={key}";
            return c;
        }

        private UserRow Login(string username, string password)
        {
            // The callers look for "InvalidCredentials" in the fault's message.
            return FindUser(username, password) ?? throw new UnauthorizedAccessException("InvalidCredentials: unknown user name or wrong password.");
        }

        private UserRow FindUser(string username, string password)
        {
            return ReadCsv("Users.csv").Select(r => new UserRow { Name = r[0], Password = r[1], Admin = bool.Parse(r[2]), Extn = r[3] })
                .FirstOrDefault(u => string.Equals(u.Name, username, StringComparison.OrdinalIgnoreCase) && u.Password == password);
        }

        // An administrator asking as one sees every record; anyone else sees those of their own extension.
        private static bool Sees(UserRow user, bool isAdmin, string extn)
        {
            return (isAdmin && user.Admin) || extn == user.Extn;
        }

        // Times are UTC. A range left at its default on both ends (a recycle-bin run sends no dates) is no limit.
        private static bool InRange(DateTime t, DateTime startDt, DateTime endDt)
        {
            return (startDt == DateTime.MinValue && endDt == DateTime.MinValue) || (Utc(t) >= Utc(startDt) && Utc(t) <= Utc(endDt));
        }

        private static DateTime Utc(DateTime t)
        {
            return t.Kind == DateTimeKind.Local ? t.ToUniversalTime() : DateTime.SpecifyKind(t, DateTimeKind.Utc);
        }

        private List<LinkRow> Links()
        {
            return ReadCsv("ArchiveLinks.csv").Select(r => new LinkRow { CallId = long.Parse(r[1], CultureInfo.InvariantCulture), ScrRecordingId = Id(r[2]), MessageId = Id(r[3]) }).ToList();
        }

        private static long? Id(string s)
        {
            return s.Length == 0 ? (long?)null : long.Parse(s, CultureInfo.InvariantCulture);
        }

        private static string Csv(long? id)
        {
            return id?.ToString(CultureInfo.InvariantCulture) ?? "";
        }

        // CSV files: a header line, then one record a line, fields separated by commas.
        private List<string[]> ReadCsv(string file)
        {
            var path = Path.Combine(_data, file);
            return File.Exists(path) ? File.ReadAllLines(path).Skip(1).Where(l => l.Length > 0).Select(l => l.Split(',')).ToList() : new List<string[]>();
        }

        private void AppendCsv(string file, params string[] fields)
        {
            File.AppendAllText(Path.Combine(_data, file), string.Join(",", fields.Select(f => (f ?? "").Replace(",", " "))) + Environment.NewLine);
        }

        // XML files hold arrays of the web reference's own classes, in its data namespace.
        private static XmlSerializer SerializerOf<T>()
        {
            lock (Serializers)
            {
                if (!Serializers.TryGetValue(typeof(T), out var serializer))
                    serializer = Serializers[typeof(T)] = new XmlSerializer(typeof(T[]), "http://talrato.com/SmartRecord/ArchiveService");
                return serializer;
            }
        }

        private T[] Load<T>(string file)
        {
            var path = Path.Combine(_data, file);
            if (!File.Exists(path))
                return new T[0];
            using (var stream = File.OpenRead(path))
                return (T[])SerializerOf<T>().Deserialize(stream);
        }

        private void Save<T>(string file, T[] items)
        {
            using (var stream = File.Create(Path.Combine(_data, file)))
                SerializerOf<T>().Serialize(stream, items);
        }

        // Media files sit in the data folder's Media folder, named by the records' file locations.
        private string MediaPath(string location)
        {
            return Path.Combine(_data, "Media", location.Replace('\\', '/'));
        }

        private string Existing(string location)
        {
            return !string.IsNullOrEmpty(location) && File.Exists(MediaPath(location)) ? MediaPath(location) : null;
        }

        private static string Md5(string file)
        {
            if (file == null)
                return null;
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(file))
                return string.Concat(md5.ComputeHash(stream).Select(b => b.ToString("X2")));
        }
    }
}
