/*
 * Wraps a native text graphic element made from a position, angle, font, font encoding, text, size
 * and region id, with the strings marshaled as ANSI. The public constructor owns the native object
 * and throws AFPException when creation returns a null handle. Converting to GfxElement moves
 * ownership to the element. Disposing an owned text frees it through a temporary owning GfxElement
 * over the same object.
 */
using System;
using System.Runtime.InteropServices;

namespace Quabenor.DesktopSDK.AFP
{
	public class GfxText:AFPObject,IDisposable
	{

		#region "dllimports"

		[DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern IntPtr gfxeCreateText(float ifX, float ifY, float ifAngle, string izFont, string izFontEncoding, string izText, float ifTextSize, Int64 illRegionId);

		[DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern IntPtr gfxeGetSuperForText(IntPtr iptElement);

		#endregion

		public GfxText(float x, float y, float angle, string font, string fontencoding, string text, float textsize, long regionid) { ownsdata = true; ptr = gfxeCreateText(x,y,angle,font,fontencoding,text,textsize,regionid); if(ptr == IntPtr.Zero) throw new AFPException("Object Construction Failed"); }
		
		#region "cast operator"
		/// <summary>
		/// Clearing ownsdata before Dispose turns that Dispose into a no-op, leaving the native
		/// text alive for the returned GfxElement.
		/// </summary>
		public static implicit operator GfxElement(GfxText i) { GfxElement o = new GfxElement(gfxeGetSuperForText(i.ptr), i.ownsdata);  i.ownsdata=false; i.Dispose(); return o;}
		#endregion

		#region Internal Variables
		internal GfxText(IntPtr p) { ownsdata = false; ptr = p; }
		internal GfxText(IntPtr p, bool ownsdata) { this.ownsdata = ownsdata; ptr = p; }
		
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
				new GfxElement(gfxeGetSuperForText(ptr), true).Dispose();
			}
			
		}
		~GfxText()
		{
			Dispose(false);
		}
		#endregion
	}
}
