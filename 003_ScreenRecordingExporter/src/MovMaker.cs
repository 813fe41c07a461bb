/*
 * Turns a recorded capture file into a movie. MakeMovie opens the capture, and ProcessStream reads
 * a 4-byte header and then one frame record after another until a record can't be read.
 * ProcessImage keeps one composed bitmap: key frames replace it and partial frames paint into
 * their rectangle. Whenever the frame clock moves on, the previous composition is appended through
 * CSUnmanagedQTCreateMovie for the elapsed milliseconds. At the end AdjustDuration pads to the
 * requested length, MP3 tracks are added, and the native FinalizeMovie turns the temporary .tmp
 * movie into the requested file.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace ScreenRecordingExporter {
    public class MovMaker {
        #region Properties
        /// <summary>
        /// Starts as the final movie path. MakeMovie replaces it with the same name ending in .tmp,
        /// and InitializeGW hands that temporary path to the native writer.
        /// </summary>
        private string MovieFilePath = String.Empty;

        #endregion

        #region Movie writer engine

        /// <summary>
        /// Native call that reads the in-progress movie and writes the finished one; 0 means
        /// success, and any other value is treated as an error code.
        /// </summary>
        [DllImport("QTCreateMovie.dll", EntryPoint = "FinalizeMovie")]
        private static extern int FinalizeMovie(string srcMovieName, string dstMovieName);

        /// <summary>
        /// Frees the GDI handles made by Bitmap.GetHbitmap, which the garbage collector does not
        /// release.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// When a progress bar is given, it is stepped once for every frame appended to the movie.
        /// </summary>
        public MovMaker(string movieFilePath, ProgressBar progressBar)
        {
            MovieFilePath = movieFilePath;
            _progressBar = progressBar;
        }
        public MovMaker(string movieFilePath)
        {
            MovieFilePath = movieFilePath;
        }
        private void FlattenAndFinalizeMovie( string movieFileInProgress, string finalMoviePath)
        {
            int finalizeResult = FinalizeMovie(movieFileInProgress, finalMoviePath);
            // On success the temporary movie and a .#res file next to the final path are deleted.
            // On failure anything at the final path is deleted first, because File.Move will not
            // overwrite. The unfinished movie is then moved there, and the error code is thrown.
            if (finalizeResult == 0)
            {
                File.Delete(movieFileInProgress);
                File.Delete(finalMoviePath+".#res");
            }
            else
            {
                File.Delete(finalMoviePath);
                File.Move(movieFileInProgress, finalMoviePath);
                throw new Exception("Failed to flatten movie data with code " + finalizeResult);
            }
        }

        #endregion

        /// <summary>
        /// One frame record: the encoded image bytes, the screen rectangle they cover, and whether
        /// they are a full key frame or a partial update.
        /// </summary>
        private class CaptureImage
        {
            // video
            public byte[] CapturedImage;
            public Rectangle ImageRect;
            public bool KeyFrame;
        }
        /// <summary>
        /// 4 frames per second matches the 250 ms interval below (1000 / 250 = 4).
        /// </summary>
        const int _frameRate = 4;
        const int ImageTimerInterval = 250; // msec
        /// <summary>
        /// Read and written only by GetCurrentImage.
        /// </summary>
        private Image CurrentImage;
        private Image LastKeyImage;
        private CSUnmanagedQTCreateMovie QTCreateMovie;
        private ProgressBar _progressBar;
        /// <summary>
        /// Composed screen image: set from the first key frame, replaced by later key frames and
        /// patched by partial frames; copies of it are what get appended.
        /// </summary>
        private Bitmap _myCurrentWriteFrame = null;
        private long _clock = 0;
        /// <summary>
        /// Time offset in ms up to which the movie has been written; each appended frame's duration
        /// is measured from here.
        /// </summary>
        private long _lastFrameClock = 0;
        private int _framesWritten = 0;
        private int _captureFrameCount = 0;
        public bool MakeMovie(string scrFilePath, long durationSeconds, string[] mp3Paths, long[] startPositions, long[] durations)
        {
            try
            {
                DateTime processStartDate = DateTime.Now;
                
                Stream scrStream = new FileStream(scrFilePath, FileMode.Open, FileAccess.Read);
                long t1 = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;

                var finalPath = MovieFilePath;
                // For rec.mov the temporary path is rec.tmp. A path with no dot makes LastIndexOf
                // return -1 and Substring throw, which the catch turns into a false return.
                MovieFilePath = MovieFilePath.Substring(0, MovieFilePath.LastIndexOf(".")) + ".tmp";

                QTCreateMovie = new CSUnmanagedQTCreateMovie();
                ProcessStream(scrStream);

                // Must follow ProcessStream, because it pads from the clock and image left by the
                // last frame.
                AdjustDuration(durationSeconds);

                // trackId starts at 1 and grows by whatever each AddMP3Track call returns, and
                // that value is the id passed for the next file. The three arrays are indexed
                // together, so each must be at least as long as mp3Paths.
                int trackId = 1;
                for (int i = 0; i < mp3Paths.Length; ++i)
                {
                    trackId += QTCreateMovie.AddMP3Track(mp3Paths[i], trackId, startPositions[i], durations[i]);
                }

                // The writer is disposed before the temporary movie is finalized.
                if (QTCreateMovie != null)
                {
                    QTCreateMovie.Dispose();
                }

                FlattenAndFinalizeMovie(MovieFilePath, finalPath);
                long t2 = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            }
            catch (Exception excp)
            {
                // Any failure, including a missing capture file or a bad frame, is shown in a
                // message box and reported as false instead of thrown.
                MessageBox.Show(string.Format("MakeMovie Error for {0}, error detail: {1}", scrFilePath, excp.Message));
                return false;
            }
            return true;
        }
        
        private void WriteAudioStreamToFile(string targetFile, Stream stream)
        {
            // Copies in 4096-byte chunks; the loop ends after the first read that returns fewer
            // bytes than that, including 0.
            const int bufferSize = 4096;
            var buffer = new byte[bufferSize];

            using (var fs = File.Open(targetFile, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
            {
                int bytesRead;
                do
                {
                    bytesRead = stream.Read(buffer, 0, bufferSize);
                    fs.Write(buffer, 0, bytesRead);
                } while (bytesRead != 0 && bytesRead >= bufferSize);
            }
        }
        private void ProcessStream(Stream scrStream)
        {
            // The 4-byte header's value is not used here; reading it only moves the stream to the
            // first frame record.
            ReadVersion(scrStream);
            while (ProcessFrame(scrStream))
            {
            }
        }
        private string ByteArrayToStr(byte[] dBytes)
        {
            UTF8Encoding enc = new UTF8Encoding();
            return enc.GetString(dBytes);
        }
        private int  ReadVersion(Stream scrStream)
        {
            byte[] tagBytes = new byte[4];
            scrStream.Read(tagBytes, 0, tagBytes.Length);
            // BitConverter uses the machine's byte order.
            return BitConverter.ToInt32(tagBytes, 0);
        }
        private bool ProcessFrame(Stream scrStream)
        {
            // Also counted for the final attempt that finds no more records.
            _captureFrameCount++;

            byte[] intBytes = new byte[4];
            byte[] longBytes = new byte[8];
            byte[] tagBytes = new byte[4];
            CaptureImage captureImage = new CaptureImage();
            // Record layout: 4-byte start tag, int, format byte, 8-byte clock in ticks,
            // left/top/right/bottom ints, payload length, payload, 4-byte end tag.
            int cnt = scrStream.Read(tagBytes, 0, tagBytes.Length);
            // A short read here is the normal end of the capture.
            if (cnt < tagBytes.Length)
            {
                return false;
            }
            String startTag = ByteArrayToStr(tagBytes); // Ref
            scrStream.Read(intBytes, 0, intBytes.Length);
            int refValue = BitConverter.ToInt32(intBytes, 0);
            char frameFormat = (char)scrStream.ReadByte();
            scrStream.Read(longBytes, 0, longBytes.Length);
            long clockLong = BitConverter.ToInt64(longBytes, 0);
            // 10,000 ticks per millisecond, so a clock of 25,000,000 ticks becomes 2,500 ms.
            long timeOffSetMs = clockLong / TimeSpan.TicksPerMillisecond;
            scrStream.Read(intBytes, 0, intBytes.Length);
            int left = BitConverter.ToInt32(intBytes, 0);
            scrStream.Read(intBytes, 0, intBytes.Length);
            int top = BitConverter.ToInt32(intBytes, 0);
            scrStream.Read(intBytes, 0, intBytes.Length);
            int right = BitConverter.ToInt32(intBytes, 0);
            scrStream.Read(intBytes, 0, intBytes.Length);
            int bottom = BitConverter.ToInt32(intBytes, 0);
            scrStream.Read(intBytes, 0, intBytes.Length);
            int capturedBytesLength = BitConverter.ToInt32(intBytes, 0);
            // A length outside 1..100,000,000 ends processing as if the stream had ended.
            if (capturedBytesLength <= 0 || capturedBytesLength > 100000000)
                return false;
            byte[] CapturedBytes = new byte[capturedBytesLength];
            scrStream.Read(CapturedBytes, 0, CapturedBytes.Length);
            // Only 'K' marks a full image; any other byte means a partial update.
            captureImage.KeyFrame = frameFormat == 'K'; // key frame, or increment frame
            // Width and height come from the edges, e.g. left 100 and right 300 give width 200.
            captureImage.ImageRect = new Rectangle(left, top, (right - left), (bottom - top));
            captureImage.CapturedImage = CapturedBytes;
            // Read to keep the stream aligned on the next record; the tag is not checked.
            scrStream.Read(tagBytes, 0, tagBytes.Length);
            String endTag = ByteArrayToStr(tagBytes); // Ref
            ProcessImage(captureImage, timeOffSetMs);
            return true;
        }
        private void AdjustDuration(long durationSeconds)
        {
            // If the requested length is past the last written time, the final image is held for
            // the rest, e.g. 60 s with the last write at 58,500 ms gives 1,500 ms; otherwise it is
            // held for 2 ms. With no key frame read the image is null and the clone throws, so
            // MakeMovie returns false.
            if (durationSeconds * 1000 > _lastFrameClock + 1)
            {
                AddCurrentImageToVideo(_myCurrentWriteFrame, (durationSeconds * 1000 - _lastFrameClock));
            }
            else
            {
                AddCurrentImageToVideo(_myCurrentWriteFrame, 2);
            }
        }
        private void ProcessImage(CaptureImage captureImage, long timeOffSetMs)
        {
            if ((_myCurrentWriteFrame == null) && (captureImage.KeyFrame)) // first frame must be key frame.
            {
                using (Bitmap tmpWriteFrame = (Bitmap)System.Drawing.Image.FromStream(new MemoryStream(captureImage.CapturedImage)))
                {
                    // Copying through GetThumbnailImage at full size gives a bitmap that no longer
                    // depends on the MemoryStream, which GDI+ needs open for images loaded from
                    // streams.
                    _myCurrentWriteFrame = tmpWriteFrame.GetThumbnailImage(tmpWriteFrame.Width, tmpWriteFrame.Height, null, IntPtr.Zero) as Bitmap;
                }
                // The writer is created from the first key frame; until then no frame can be
                // appended.
                InitializeGW(_myCurrentWriteFrame);
                _lastFrameClock = timeOffSetMs;
            }
            else
            {
                // The composition as it stood before this frame is written for the time since the
                // last write, e.g. 1,000 ms to 1,250 ms gives 250 ms. Gaps of 1 ms or less write
                // nothing and leave the clock alone, so those frames are folded into the next
                // write.
                if (timeOffSetMs > _lastFrameClock + 1)
                {
                    AddCurrentImageToVideo(_myCurrentWriteFrame, (timeOffSetMs - _lastFrameClock));
                    _lastFrameClock = timeOffSetMs;
                }

                if (captureImage.KeyFrame) // full image
                {
                    if (_myCurrentWriteFrame != null)
                    {
                        _myCurrentWriteFrame.Dispose();
                    }
                    using (Bitmap tmpWriteFrame = (Bitmap)System.Drawing.Image.FromStream(new MemoryStream(captureImage.CapturedImage)))
                    {
                        _myCurrentWriteFrame = tmpWriteFrame.GetThumbnailImage(tmpWriteFrame.Width, tmpWriteFrame.Height, null, IntPtr.Zero) as Bitmap;
                    }
                    Thread.Sleep(0);
                }
                else  // partial image
                {
                    using (Graphics g = Graphics.FromImage(_myCurrentWriteFrame))
                    {
                        using (Bitmap partialImage = (Bitmap)System.Drawing.Image.FromStream(new MemoryStream(captureImage.CapturedImage)))
                        {
                            // The patch is scaled to fill ImageRect, its destination on the
                            // composed image.
                            g.DrawImage(partialImage, captureImage.ImageRect, new Rectangle(0, 0, partialImage.Width, partialImage.Height), GraphicsUnit.Pixel);
                        }
                    }
                }
            }

            _clock = timeOffSetMs;
        }
        private void AddCurrentImageToVideo(Bitmap bitmap, long durationMs)
        {
            // The copy is flipped, not the composed frame, so later partial updates still land in
            // the right place. Rotating 180 degrees and flipping horizontally together turn the
            // image upside down.
            using (Bitmap CurrWriteFrame = bitmap.Clone() as Bitmap)
            {
                CurrWriteFrame.RotateFlip(RotateFlipType.Rotate180FlipX);
                AddCurrentImageToVideoRaw(CurrWriteFrame, durationMs);
            }
            _framesWritten++;

            if (_progressBar != null)
            {
                // The bar wraps back to its minimum when full, so it keeps cycling for any number
                // of frames.
                if (_progressBar.Value >= _progressBar.Maximum)
                {
                    _progressBar.Value = _progressBar.Minimum;
                }
                _progressBar.PerformStep();
            }
        }
        private void AddCurrentImageToVideoRaw(Bitmap currBitmap, long durationMs)
        {
            // Frames sent before the writer exists are dropped silently.
            if (!QTCreateMovie.GWInitialized)
            {
                return;
            }
            int width = currBitmap.Width;
            int height = currBitmap.Height;
            nint hBitmap = currBitmap.GetHbitmap();
            try
            {
                QTCreateMovie.AppendNewFrame(hBitmap, 0, 0, width, height, durationMs);
            }
            finally
            {
                // The GDI handle is freed even if the append throws.
                DeleteObject(hBitmap);
            }
        }
        private void GetCurrentImage(CaptureImage captureImage)
        {
            // Keeps CurrentImage stored upside down: key frames are flipped once after decoding.
            // For a partial frame the stored image is flipped upright, the patch is drawn at its
            // rectangle unscaled, and the image is flipped back.
            Image image = null;
            try
            {
                if (captureImage.KeyFrame)
                {
                    using (Bitmap tmpBackImage = (Bitmap)Bitmap.FromStream(new MemoryStream(captureImage.CapturedImage)))
                    {
                        image = new Bitmap(tmpBackImage);
                    }
                    image.RotateFlip(RotateFlipType.Rotate180FlipX);
                    CurrentImage = image;
                    LastKeyImage = image;
                    InitializeGW(null);
                    Thread.Sleep(0);
                }
                else
                {
                    image = CurrentImage;
                    image.RotateFlip(RotateFlipType.Rotate180FlipX);
                    using (Graphics g = Graphics.FromImage(image))
                    {
                        using (Bitmap partialImage = (Bitmap)System.Drawing.Image.FromStream(new MemoryStream(captureImage.CapturedImage)))
                        {
                            g.DrawImageUnscaled(partialImage, captureImage.ImageRect);
                        }
                    }
                    image.RotateFlip(RotateFlipType.Rotate180FlipX);
                    CurrentImage = image;
                }
            }
            catch (Exception excp)
            {
                // Any error is rethrown with only its message kept.
                throw new Exception(string.Format("GetCurrentImage error detail: {0}", excp.Message));
            }
        }
        private void InitializeGW(Bitmap bitmap)
        {
            // init graphics of frames
            if (!QTCreateMovie.GWInitialized)
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    nint hdc = g.GetHdc();
                    nint hbitmap = bitmap.GetHbitmap();
                    QTCreateMovie.InitGraphicsWorld(hdc, hbitmap, MovieFilePath);
                    // The device context must be released before the Graphics object can be used
                    // or disposed.
                    g.ReleaseHdc();
                }
                // The temporary file existing is the only check that native initialization worked.
                if (!File.Exists(MovieFilePath))
                {
                    throw new Exception(string.Format("Movie file {0} could not be initialized", MovieFilePath));
                }
            }
        }

        /// <summary>
        /// A System.Timers.Timer with no added members.
        /// </summary>
        private class ATimer : System.Timers.Timer
        {
            public ATimer()
            {
            }
        }
    }
}
