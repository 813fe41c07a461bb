/*
 * Wraps one native movie-writer object from QTCreateMovie.dll, whose pointer the constructor
 * obtains and every wrapper method passes back. The expected order is construction, then
 * InitGraphicsWorld to bind a device context, bitmap and output file name, then AppendNewFrame for
 * each frame, with AddMP3Track for audio. Dispose or the finalizer releases the native object.
 */
using System;
using System.Runtime.InteropServices;

namespace ScreenRecordingExporter
{
	class CSUnmanagedQTCreateMovie : IDisposable
	{
		[DllImport("QTCreateMovie.dll")]
		private static extern  IntPtr CreateQTMovieFile();
		
		[DllImport("QTCreateMovie.dll")]
		private static extern void DisposeQTMovieFile(IntPtr pQTMovieFile);
		
		[DllImport("QTCreateMovie.dll", EntryPoint="InitGraphicsWorld")]
		private static extern Int64 InitGraphicsWorld(IntPtr pQTMovieFile, IntPtr hBackDC, IntPtr hBackBitmap, String strFileName);
		
		[DllImport("QTCreateMovie.dll", EntryPoint="AppendNewFrame")]
		private static extern Int64 AppendNewFrame(IntPtr pQTMovieFile, IntPtr hNewBitmap, Int32 x, Int32 y, Int32 width, Int32 height, Int64 durationPerSample);

		[DllImport("QTCreateMovie.dll", EntryPoint="AddMP3Track")]
		private static extern unsafe int AddMP3Track(IntPtr pQTMovieFile, String strFileName, Int32 trackId, Int64* startPos, Int64* duration);
		
		private IntPtr _NativeObject;
		private	Boolean _GWInitialized = false;
		public CSUnmanagedQTCreateMovie()
		{	_NativeObject = CreateQTMovieFile();	}
		
		public void Dispose()
		{	Dispose(true);	}
		
		/// <summary>
		/// Zeroing the pointer after release makes a second Dispose or a later finalizer run skip
		/// the native call; only the explicit Dispose path suppresses finalization.
		/// </summary>
		protected virtual void Dispose(Boolean bDisposing)
		{
			if (_NativeObject != IntPtr.Zero)
			{
				DisposeQTMovieFile(_NativeObject);
				_NativeObject = IntPtr.Zero;
			}
			
			if (bDisposing)
			{	GC.SuppressFinalize(this);	}

		}
		
		~CSUnmanagedQTCreateMovie()
		{	Dispose(false);	}
		
		public Boolean GWInitialized
		{
			get{ return this._GWInitialized;}
			set{this._GWInitialized = value;}
		}

		/// <summary>
		/// A repeat call returns 0 without touching the native object; the flag is set only for a
		/// non-negative native result, so a failed call can be retried.
		/// </summary>
		public Int64 InitGraphicsWorld(IntPtr hBackDC, IntPtr hBackBitmap, String strFileName)
		{	
			if (this.GWInitialized)
				return 0;
			Int64 lRet = InitGraphicsWorld(this._NativeObject, hBackDC, hBackBitmap, strFileName);
			this.GWInitialized = (lRet >= 0);
			return lRet;
		}
		
		public Int64 AppendNewFrame(IntPtr hNewBitmap, Int32 x, Int32 y, Int32 width, Int32 height, Int64 durationPerSample)
		{
			return AppendNewFrame(this._NativeObject, hNewBitmap, x, y, width, height, durationPerSample);
		}

		public unsafe int AddMP3Track( String strFileName, Int32 trackId, Int64 startPos, Int64 duration)
		{
			// startPos and duration are local copies, so anything the native call writes through
			// these pointers is not returned to the caller.
			return AddMP3Track(this._NativeObject, strFileName, trackId, &startPos, &duration);
		}
	}
}
