/*
 * Exercises the screen recording exporter end to end: a three-frame .srf recording (and, in one
 * test, a synthetic MP3) is written to a temporary folder, the program's own entry point is run on
 * it, and the QuickTime file it writes is checked byte by byte. Atoms walks one container level,
 * Find follows a path of atom types down from a parent, and BE reads the big-endian integers
 * inside them. Tracks and Handler pick the video or sound track by the handler subtype in
 * mdia/hdlr.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Tests.ScreenRecordingExporter
{
    public class ScreenRecordingExporterTests : IDisposable
    {
        private readonly string work = Path.Combine(Path.GetTempPath(), "srexport_" + Path.GetRandomFileName());

        /// <summary>
        /// Each test creates this folder through MakeRecording before anything is written into it.
        /// </summary>
        public void Dispose() => Directory.Delete(work, true);

        // A .srf frame: start tag, ref, format, time in ticks, left, top, right, bottom, length, PNG, end tag.
        private static void WriteFrame(BinaryWriter w, char format, long ms, Rectangle rect, Color color)
        {
            byte[] png;
            using (var bitmap = new Bitmap(rect.Width, rect.Height))
            using (var g = Graphics.FromImage(bitmap))
            using (var stream = new MemoryStream())
            {
                g.Clear(color);
                bitmap.Save(stream, ImageFormat.Png);
                png = stream.ToArray();
            }
            w.Write(new byte[] { 70, 82, 77, 60 });
            w.Write(0);
            w.Write((byte)format);
            w.Write(ms * TimeSpan.TicksPerMillisecond);
            w.Write(rect.Left); w.Write(rect.Top); w.Write(rect.Right); w.Write(rect.Bottom);
            w.Write(png.Length);
            w.Write(png);
            w.Write(new byte[] { 60, 70, 82, 77 });
        }

        // A key frame (red), a partial frame (a green square) at 1 s, a key frame (blue) at 2 s.
        private string MakeRecording()
        {
            Directory.CreateDirectory(work);
            var srf = Path.Combine(work, "in.srf");
            using (var w = new BinaryWriter(File.Create(srf)))
            {
                w.Write(1);
                WriteFrame(w, 'K', 0, new Rectangle(0, 0, 64, 48), Color.Red);
                WriteFrame(w, 'P', 1000, new Rectangle(10, 10, 16, 16), Color.Lime);
                WriteFrame(w, 'K', 2000, new Rectangle(0, 0, 64, 48), Color.Blue);
            }
            return srf;
        }

        // Program.Main as the exe starts it; a failure shows a message box, so a run that hangs fails.
        private static int RunMain(params string[] args)
        {
            int result = -1;
            // Background, so a run stuck on a message box does not keep the test process alive
            // after Join gives up.
            var main = new Thread(() => result = (int)typeof(global::ScreenRecordingExporter.MovMaker).Assembly.EntryPoint.Invoke(null, new object[] { args })) { IsBackground = true };
            main.SetApartmentState(ApartmentState.STA);
            main.Start();
            Assert.True(main.Join(60000), "the export did not end");
            return result;
        }

        // The QuickTime atoms under a container, by type: (offset of the content, its length).
        private static List<(string Type, int At, int Length)> Atoms(byte[] d, int at, int end)
        {
            var atoms = new List<(string, int, int)>();
            while (at + 8 <= end)
            {
                long size = BE(d, at, 4);
                int head = 8;
                // A size of 1 means a 64-bit size follows the type, so the header is 16 bytes
                // instead of 8.
                if (size == 1) { size = BE(d, at + 8, 8); head = 16; }
                atoms.Add((System.Text.Encoding.ASCII.GetString(d, at + 4, 4), at + head, (int)size - head));
                // Advancing by the atom's own size steps to its next sibling; the loop stops once
                // fewer than 8 bytes remain before end.
                at += (int)size;
            }
            return atoms;
        }

        private static (string Type, int At, int Length) Find(byte[] d, (string Type, int At, int Length) parent, params string[] path)
        {
            foreach (var type in path)
                parent = Atoms(d, parent.At, parent.At + parent.Length).First(a => a.Type == type);
            return parent;
        }

        private static long BE(byte[] d, int at, int bytes)
        {
            long v = 0;
            // Big-endian: bytes 00 00 01 F4 give (1 << 8 | 0xF4) = 500.
            for (int i = 0; i < bytes; i++) v = (v << 8) | d[at + i];
            return v;
        }

        private static List<(string Type, int At, int Length)> Tracks(byte[] d)
        {
            var moov = Atoms(d, 0, d.Length).First(a => a.Type == "moov");
            return Atoms(d, moov.At, moov.At + moov.Length).Where(a => a.Type == "trak").ToList();
        }

        private static string Handler(byte[] d, (string, int, int) trak)
        {
            var hdlr = Find(d, trak, "mdia", "hdlr");
            // Skips the 4 bytes of version and flags and the 4-byte component type to reach the
            // subtype, such as vide or soun.
            return System.Text.Encoding.ASCII.GetString(d, hdlr.At + 8, 4);
        }

        [Fact]
        public void InlineExportWritesEachFrameForItsDuration()
        {
            var srf = MakeRecording();
            var mov = Path.Combine(work, "out.mov");

            Assert.Equal(0, RunMain(srf, "INLINE", mov, "5"));
            Assert.False(File.Exists(Path.Combine(work, "out.tmp")));
            var d = File.ReadAllBytes(mov);
            var video = Tracks(d).Single(t => Handler(d, t) == "vide");
            var stbl = Find(d, video, "mdia", "minf", "stbl");
            // Skips the version, flags and entry count of stsd to reach its first sample
            // description.
            var entry = Find(d, stbl, "stsd").At + 8;
            // Width and height sit 32 and 34 bytes into a visual sample description, after its
            // size, type, reserved bytes, data reference, version, revision, vendor and quality
            // fields.
            int width = (int)BE(d, entry + 32, 2), height = (int)BE(d, entry + 34, 2);
            Assert.Equal((64, 48), (width, height));

            var stts = Find(d, stbl, "stts");
            var durations = new List<long>();
            // The stts count is at +4, and its entries follow as (sample count, sample duration)
            // pairs expanded here into one duration per frame.
            for (int i = 0; i < BE(d, stts.At + 4, 4); i++)
                durations.AddRange(Enumerable.Repeat(BE(d, stts.At + 12 + 8 * i, 4), (int)BE(d, stts.At + 8 + 8 * i, 4)));
            // Frames at 0, 1000 and 2000 ms; the last lasts 3000 ms, up to the 5 seconds given on
            // the command line.
            Assert.Equal(new long[] { 1000, 1000, 3000 }, durations);

            var co64 = Find(d, stbl, "co64");
            Func<int, int, int, Color> pixel = (frame, x, y) =>
            {
                // The co64 table holds one 64-bit offset per frame; the test reads each frame
                // there as 3 bytes per pixel, row after row.
                int at = (int)BE(d, co64.At + 8 + 8 * frame, 8) + (y * width + x) * 3;
                return Color.FromArgb(d[at], d[at + 1], d[at + 2]);
            };
            Assert.Equal(Color.Red.ToArgb(), pixel(0, 15, 15).ToArgb());
            Assert.Equal(Color.Lime.ToArgb(), pixel(1, 15, 15).ToArgb());
            // The green square covers x and y from 10 to 25, so (15, 40) keeps the red of the key
            // frame before it.
            Assert.Equal(Color.Red.ToArgb(), pixel(1, 15, 40).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), pixel(2, 15, 15).ToArgb());
        }

        [Fact]
        public void Mp3ArgumentsAreReadInThreesAndAStrayOneIsLeft()
        {
            var srf = MakeRecording();
            var mp3 = Path.Combine(work, "song.mp3");
            // MPEG-1 layer III frames, 128 kbit/s, 44.1 kHz: 417 bytes and 1152 samples each.
            var frame = new byte[417];
            frame[0] = 0xFF; frame[1] = 0xFB; frame[2] = 0x90;
            File.WriteAllBytes(mp3, Enumerable.Repeat(frame, 100).SelectMany(f => f).ToArray());
            var mov = Path.Combine(work, "out.mov");

            // The three values after the length form one MP3 triple; the lone trailing argument is
            // expected not to fail the run.
            Assert.Equal(0, RunMain(srf, "INLINE", mov, "5", mp3, "500", "1500", "stray"));
            var d = File.ReadAllBytes(mov);
            var sound = Tracks(d).Single(t => Handler(d, t) == "soun");
            var elst = Find(d, sound, "edts", "elst");
            // Reads the first field of the first edit list entry.
            Assert.Equal(500, BE(d, elst.At + 8, 4));
            var mdhd = Find(d, sound, "mdia", "mdhd");
            Assert.Equal(44100, BE(d, mdhd.At + 12, 4));
            // 58 MP3 frames of 1152 samples each make up the sound track's duration in its 44.1
            // kHz timescale.
            Assert.Equal(58 * 1152, BE(d, mdhd.At + 16, 4));
        }
    }
}
