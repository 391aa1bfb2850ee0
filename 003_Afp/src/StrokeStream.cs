/*
 * Wraps a native stroke stream in one of three modes: reading from an InputStream, writing to an
 * OutputStream, or writing through caller-supplied write and seek callbacks with opaque user data.
 * SaveStroke passes a Stroke handle and a start time to the open stream and returns the native int
 * status. The public constructors own the handle and throw AFPException if opening fails.
 * DestroyStream, Dispose and the finalizer release the handle, each clearing ownsdata first so it
 * is not released twice.
 */
using System;
using System.Runtime.InteropServices;

namespace Quabenor.DesktopSDK.AFP
{
	public class StrokeStream:AFPObject,IDisposable
	{

		#region "dllimports"

		[DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern IntPtr stcOpenReadStream(IntPtr iptStream);

		[DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern IntPtr stcOpenWriteStream(IntPtr iptStream);

		[DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern IntPtr stcOpenWriteStreamAppend(LSWriteFunc ifpWriteFunc, IntPtr ipUserData, LSSeekFunc ifpSeekFunc);

		[DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern void stcDestroyStream(ref IntPtr ipptSS);

		[DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern int stcSaveStroke(IntPtr iptSS, IntPtr iptStroke, Int64 illStartTime);

		#endregion

		public StrokeStream(InputStream stream) { ownsdata = true; ptr = stcOpenReadStream(stream.ptr); if(ptr == IntPtr.Zero) throw new AFPException("Object Construction Failed"); }
		public StrokeStream(OutputStream stream) { ownsdata = true; ptr = stcOpenWriteStream(stream.ptr); if(ptr == IntPtr.Zero) throw new AFPException("Object Construction Failed"); }
		/// <summary>
		/// The delegates are stored in fields before the native call, so they stay reachable by the
		/// garbage collector for as long as this object is. This keeps the native callbacks from
		/// referring to collected delegates.
		/// </summary>
		public StrokeStream(LSWriteFunc writefunc, IntPtr userdata, LSSeekFunc seekfunc) { this.writefunc = writefunc; this.seekfunc = seekfunc; ownsdata = true; ptr = stcOpenWriteStreamAppend(writefunc, userdata, seekfunc); if(ptr == IntPtr.Zero) throw new AFPException("Object Construction Failed"); }
		// native code calls these as long as the stream lives
		private LSWriteFunc writefunc;
		private LSSeekFunc seekfunc;
		/// <summary>
		/// Releases the stream directly, with ptr passed by reference so the native call can update
		/// it. Clearing ownsdata keeps Dispose from releasing it again.
		/// </summary>
		public void DestroyStream() 
		{
			ownsdata = false;
			stcDestroyStream(ref ptr);
		}

		#region "Functions wrapped"

		/// <summary>
		/// The stroke's handle is used as is, so the Stroke must stay alive for this call.
		/// </summary>
		public int SaveStroke(Stroke stroke, long starttime) { return stcSaveStroke(ptr,stroke.ptr,starttime); }

		#endregion
		
		#region Internal Variables
		internal StrokeStream(IntPtr p) { ownsdata = false; ptr = p; }
		internal StrokeStream(IntPtr p, bool ownsdata) { this.ownsdata = ownsdata; ptr = p; }
		
		#endregion
		
		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			// Tell the garbage collector not to finalize.
			GC.SuppressFinalize(this);
		}
		private void Dispose(bool disposing)
		{
			if(ownsdata && ptr != IntPtr.Zero) 
			{
				ownsdata = false;
				stcDestroyStream(ref ptr);
			}
			
		}
		~StrokeStream()
		{
			Dispose(false);
		}
		#endregion
	}
}
