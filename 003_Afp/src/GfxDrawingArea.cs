/*
 * Wraps a native drawing-area handle. The public constructor creates the native object, owns it,
 * and throws AFPException if creation returns IntPtr.Zero. The internal constructors wrap an
 * existing pointer with a given ownership flag. The native object is freed only through the
 * element handle that gfxeGetSuperForDrawingArea returns, both on conversion to GfxElement and in
 * Dispose.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Quabenor.DesktopSDK.AFP
{
	public class GfxDrawingArea : AFPObject, IDisposable 
	{

        [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
        private static extern IntPtr gfxeCreateDrawingArea(float ifX, float ifY, float ifWidth, float ifHeight, long illRegionId);



        [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
        private static extern IntPtr gfxeGetSuperForDrawingArea(IntPtr iptElement);


		public GfxDrawingArea(float x, float y, float width, float height, long regionid) 
		{
			ownsdata = true;

			ptr = gfxeCreateDrawingArea(x, y, width,height, regionid);

			if (ptr == IntPtr.Zero)
			{
				throw new AFPException("Object Construction Failed");
			}
		}

		/// <summary>
		/// Ownership moves rather than being shared. The new GfxElement takes i's ownsdata value,
		/// then i.ownsdata is cleared, so the Dispose that follows frees nothing. Only the element
		/// can free the native object afterwards; i still holds the pointer but no longer owns it.
		/// </summary>
		public static implicit operator GfxElement(GfxDrawingArea i)
		{
			GfxElement gfelm = new GfxElement(gfxeGetSuperForDrawingArea(i.ptr), i.ownsdata);
			i.ownsdata = false;
			i.Dispose();
			return gfelm;
		}

		internal GfxDrawingArea(IntPtr p)
		{
			ownsdata = false;
			ptr = p;

		}

		 internal GfxDrawingArea( IntPtr p, bool ownsdata)
		 {
			 this.ownsdata = ownsdata;
			 ptr=p;
		 }

     #region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// ownsdata is cleared before freeing, so a second Dispose or a later finalizer run does
		/// nothing. ptr itself is left unchanged.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (ownsdata && ptr != IntPtr.Zero)
			{
				ownsdata = false;

				//because we have subclassed, dispose will have to be done in the super element.
				new GfxElement(gfxeGetSuperForDrawingArea(ptr), true).Dispose();
			}
		}

		#endregion
		~GfxDrawingArea()
		{
			Dispose(false);
		}
	}
}
