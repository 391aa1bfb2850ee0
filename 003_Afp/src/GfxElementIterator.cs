/*
 * Steps through the elements of a GraphicsCollection using a native iterator created from the
 * collection's handle. Start, End and GetNextElement all pass the same iterator handle to the
 * native side, which keeps the position. The public constructor owns the handle and throws
 * AFPException if creation fails. ElementDestroy, Dispose and the finalizer release the handle,
 * and each clears ownsdata first so a later Dispose or finalizer does not destroy it again.
 */
using System;
using System.Runtime.InteropServices;

namespace Quabenor.DesktopSDK.AFP
{
	public class GfxElementIterator:AFPObject,IDisposable
	{

		#region "dllimports"

		[DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern IntPtr gfxcElementIteratorCreate(IntPtr iptGfxEC);

		[DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern void gfxcElementIteratorDestroy(ref IntPtr ipptGfxElemIter);

		[DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern IntPtr gfxcIteratorGetNextElement(IntPtr iptGfxElemIter, out long oplGfxElementId);

		[DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern void gfxcIteratorStart(IntPtr iptGfxElemIter);

		[DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern bool gfxcIteratorEnd(IntPtr iptGfxElemIter);

		#endregion

		public GfxElementIterator(GraphicsCollection gfxec) { ownsdata = true; ptr = gfxcElementIteratorCreate(gfxec.ptr); if(ptr == IntPtr.Zero) throw new AFPException("Object Construction Failed"); }
		/// <summary>
		/// Destroys the native iterator directly. The handle is passed by reference so the native
		/// call can update ptr, and clearing ownsdata keeps Dispose from destroying it a second
		/// time.
		/// </summary>
		public void ElementDestroy() 
		{
			ownsdata = false;
			gfxcElementIteratorDestroy(ref ptr);
		}

		#region "Functions wrapped"

		/// <summary>
		/// The returned native pointer is wrapped with GfxElement's single-argument constructor,
		/// and the element's id comes back through the out parameter.
		/// </summary>
		public GfxElement GetNextElement(out long gfxelementid) { GfxElement E = new GfxElement(gfxcIteratorGetNextElement(ptr,out gfxelementid)); return E; }
		public void Start() { gfxcIteratorStart(ptr); }
		public bool End() { return gfxcIteratorEnd(ptr); }

		#endregion
		
		#region Internal Variables
		internal GfxElementIterator(IntPtr p) { ownsdata = false; ptr = p; }
		internal GfxElementIterator(IntPtr p, bool ownsdata) { this.ownsdata = ownsdata; ptr = p; }
		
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
				gfxcElementIteratorDestroy(ref ptr);
			}
			
		}
		~GfxElementIterator()
		{
			Dispose(false);
		}
		#endregion
	}
}
