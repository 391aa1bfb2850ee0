/*
 * Wraps a native pattern graphics element built from a destination point, a region id, a source
 * page, copy and region id, and a margin, and lets it be used as a GfxElement. The implicit
 * conversion passes the base element handle and the ownership flag to a new GfxElement. It then
 * disposes this wrapper with ownership already cleared.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Quabenor.DesktopSDK.AFP {
    public class GfxPattern : AFPObject, IDisposable
    {
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern System.IntPtr gfxeCreatePattern(float ifDestX, float ifDestY, long illRegionId, int ilSourcePage, int ilSourceCopy, long illSourceRegionId, float ifMargin);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern System.IntPtr gfxeGetSuperForPattern(System.IntPtr iptElement);

        public GfxPattern(float destx, float desty, long regionid, int sourcepage, int sourcecopy, long sourceregionid, float margin)
        {
            ownsdata = true;
            this.ptr = gfxeCreatePattern(destx, desty, regionid, sourcepage, sourcecopy, sourceregionid, margin);
            if(ptr==System.IntPtr.Zero)
            {
                throw new AFPException("Object Construction Failed");
            }
        }

        public static implicit operator GfxElement(GfxPattern i)
        {
            var retval = new GfxElement(gfxeGetSuperForPattern(i.ptr), i.ownsdata);
            // Clearing the flag before Dispose leaves only the returned GfxElement able to release
            // the handle.
            i.ownsdata = false;
            i.Dispose();
            return retval;
        }


        internal GfxPattern(System.IntPtr p)
        {
            ownsdata = false;
            this.ptr = p;
        }
        internal GfxPattern(System.IntPtr p, bool ownsdata)
        {
            this.ownsdata = ownsdata;
            this.ptr = p;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        virtual protected void Dispose(bool disposing)
        {
            if(ownsdata && ptr!=System.IntPtr.Zero) {
                ownsdata = false;
                // Release goes through the element base: the base handle is wrapped in a temporary
                // owning GfxElement whose Dispose frees it.
                new GfxElement(gfxeGetSuperForPattern(ptr), true).Dispose();
            }
        }

        ~GfxPattern()
        {
            Dispose(false);
        }
    }
}
