/*
 * Wraps a native polyline created from a vertex count, which the implicit conversion turns into a
 * Shape. The public constructor owns it and throws AFPException on a null handle. Converting hands
 * ownership to the Shape, and Dispose or the finalizer frees an owned polyline through a temporary
 * owning Shape over its shape view.
 */
using System;
using System.Runtime.InteropServices;

namespace Quabenor.DesktopSDK.AFP
{
	public class Polyline:AFPObject,IDisposable
	{

		#region "dllimports"

		[DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern IntPtr shpCreatePolyline(int ilNumvertices);

		[DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern IntPtr shpGetSuperForPolyline(IntPtr iptShape);

		#endregion

		public Polyline(int numvertices) { ownsdata = true; ptr = shpCreatePolyline(numvertices); if(ptr == IntPtr.Zero) throw new AFPException("Object Construction Failed"); }
		
		#region "cast operator"
		/// <summary>
		/// Clearing ownsdata first makes the following Dispose a no-op, so the native polyline
		/// stays valid for the Shape.
		/// </summary>
		public static implicit operator Shape(Polyline i) { Shape o = new Shape(shpGetSuperForPolyline(i.ptr), i.ownsdata);  i.ownsdata=false; i.Dispose(); return o;}
		#endregion

		#region Internal Variables
		internal Polyline(IntPtr p) { ownsdata = false; ptr = p; }
		internal Polyline(IntPtr p, bool ownsdata) { this.ownsdata = ownsdata; ptr = p; }
		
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
				new Shape(shpGetSuperForPolyline(ptr), true).Dispose();
			}
			
		}
		~Polyline()
		{
			Dispose(false);
		}
		#endregion
	}
}
