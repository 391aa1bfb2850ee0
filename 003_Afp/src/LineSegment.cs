/*
 * Wraps a native line segment from (x1, y1) to (x2, y2) in integer coordinates, which the implicit
 * conversion turns into a Shape. The public constructor owns the native segment and throws
 * AFPException on a null handle. The conversion passes that ownership to the Shape, and Dispose or
 * the finalizer frees an owned segment through a temporary owning Shape over its shape view.
 */
using System;
using System.Runtime.InteropServices;

namespace Quabenor.DesktopSDK.AFP
{
	public class LineSegment:AFPObject,IDisposable
	{

		#region "dllimports"

		[DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern IntPtr shpCreateLineSegment(int ilX1, int ilY1, int ilX2, int ilY2);

		[DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern IntPtr shpGetSuperForLine(IntPtr iptShape);

		#endregion

		public LineSegment(int x1, int y1, int x2, int y2) { ownsdata = true; ptr = shpCreateLineSegment(x1,y1,x2,y2); if(ptr == IntPtr.Zero) throw new AFPException("Object Construction Failed"); }
		
		#region "cast operator"
		/// <summary>
		/// Clearing ownsdata before Dispose makes that Dispose do nothing, so the native segment
		/// survives for the returned Shape.
		/// </summary>
		public static implicit operator Shape(LineSegment i) { Shape o = new Shape(shpGetSuperForLine(i.ptr), i.ownsdata);  i.ownsdata=false; i.Dispose(); return o;}
		#endregion

		#region Internal Variables
		internal LineSegment(IntPtr p) { ownsdata = false; ptr = p; }
		internal LineSegment(IntPtr p, bool ownsdata) { this.ownsdata = ownsdata; ptr = p; }
		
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
				new Shape(shpGetSuperForLine(ptr), true).Dispose();
			}
			
		}
		~LineSegment()
		{
			Dispose(false);
		}
		#endregion
	}
}
