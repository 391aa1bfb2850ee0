/*
 * Wraps a native clear-pattern graphics element built from a float rectangle and a region id, and
 * lets it be used as a GfxElement. The implicit conversion gives the base element handle and the
 * ownership flag to a new GfxElement. It then disposes this wrapper with ownership already
 * cleared, so nothing is freed twice. An owning instance is freed through a temporary owning
 * GfxElement built on its base handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Quabenor.DesktopSDK.AFP {
    public class GfxClearPattern : AFPObject, IDisposable
    {
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern System.IntPtr gfxeCreateClearPattern(float ifX, float ifY, float ifWidth, float ifHeight, long illRegionId);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern System.IntPtr gfxeGetSuperForClearPattern(System.IntPtr iptElement);

        public GfxClearPattern(float x, float y, float width, float height, long regionid)
        {
            ownsdata = true;
            this.ptr = gfxeCreateClearPattern(x, y, width, height, regionid);
            if(ptr==System.IntPtr.Zero)
            {
                throw new AFPException("Object Construction Failed");
            }
        }

        public static implicit operator GfxElement(GfxClearPattern i)
        {
            // The returned GfxElement owns the handle only if this wrapper did; a non-owning
            // wrapper yields a non-owning element.
            var retval = new GfxElement(gfxeGetSuperForClearPattern(i.ptr), i.ownsdata);
            i.ownsdata = false;
            i.Dispose();
            return retval;
        }


        internal GfxClearPattern(System.IntPtr p)
        {
            ownsdata = false;
            this.ptr = p;
        }
        internal GfxClearPattern(System.IntPtr p, bool ownsdata)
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
                new GfxElement(gfxeGetSuperForClearPattern(ptr), true).Dispose();
            }
        }

        ~GfxClearPattern()
        {
            Dispose(false);
        }
    }
}
