/*
 * Wraps a native box graphic element built from a position, size, line thickness, fill value and
 * region id. The public constructor creates the box, owns it, and throws AFPException when
 * creation returns a null handle. The implicit conversion hands that ownership to a GfxElement
 * over the same native object. While the box still owns the handle, Dispose or the finalizer
 * releases it through a temporary owning GfxElement.
 */
using System;
using System.Runtime.InteropServices;

namespace Quabenor.DesktopSDK.AFP
{
	public class GfxBox:AFPObject,IDisposable
	{

		#region "dllimports"

		[DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern IntPtr gfxeCreateBox(float ifX, float ifY, float ifWidth, float ifHeight, float ifThickness, int ilFill, Int64 illRegionId);

		[DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern IntPtr gfxeGetSuperForBox(IntPtr iptElement);

		#endregion

		public GfxBox(float x, float y, float width, float height, float thickness, int fill, long regionid) { ownsdata = true; ptr = gfxeCreateBox(x,y,width,height,thickness,fill,regionid); if(ptr == IntPtr.Zero) throw new AFPException("Object Construction Failed"); }
		
		#region "cast operator"
		/// <summary>
		/// The new GfxElement takes the box's ownership flag. Clearing ownsdata before Dispose
		/// turns that Dispose into a no-op, so the native box stays alive for the returned element.
		/// </summary>
		public static implicit operator GfxElement(GfxBox i) { GfxElement o = new GfxElement(gfxeGetSuperForBox(i.ptr), i.ownsdata);  i.ownsdata=false; i.Dispose(); return o;}
		#endregion

		#region Internal Variables
		internal GfxBox(IntPtr p) { ownsdata = false; ptr = p; }
		internal GfxBox(IntPtr p, bool ownsdata) { this.ownsdata = ownsdata; ptr = p; }
		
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
				// The box is released through its element view: a temporary GfxElement marked as
				// owner is built over it and disposed at once.
				new GfxElement(gfxeGetSuperForBox(ptr), true).Dispose();
			}
			
		}
		~GfxBox()
		{
			Dispose(false);
		}
		#endregion
	}
}
