/*
 * Wraps a native pidget graphics element created from destination coordinates, a region id, a
 * source page, copy and region, a file name and a margin. The static factory returns a wrapper
 * that does not own the native object. The implicit conversion passes this wrapper's ownsdata flag
 * to a GfxElement built from the element's base pointer, then clears the flag here and disposes
 * this object.
 */
using System;
using System.Runtime.InteropServices;

namespace Quabenor.DesktopSDK.AFP {
    public class GfxPidget : AFPObject, IDisposable {
        // void * gfxeCreatePidget(float ifDestX, float ifDestY, long illRegionId, int ilSourcePage,
        //					  int ilSourceCopy, long illSourceRegionId, const char * ipAFDfilename,
        //					  float ifMargin)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern IntPtr gfxeCreatePidget(float ifDestX, float ifDestY, long illRegionId, int ilSourcePage, int ilSourceCopy, long illSourceRegionId, String ipAFDfilename, float ifMargin);

        // void * gfxeGetSuperForPidget(void * iptElement)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern IntPtr gfxeGetSuperForPidget(IntPtr iptElement);

        public static GfxPidget CreatePidget(float destx, float desty, long regionid, int sourcepage, int sourcecopy, long sourceregionid, String afdfilename, float margin) {
            // Wraps the native result through the one-argument constructor, so the returned
            // wrapper starts with ownsdata false and holds the pointer exactly as the native call
            // returned it.
            GfxPidget ret = new GfxPidget(gfxeCreatePidget(destx, desty, regionid, sourcepage, sourcecopy, sourceregionid, afdfilename, margin));
            return ret;
        }
        /// <summary>
        /// After this conversion any ownership rests only with the returned GfxElement, so the
        /// source wrapper should not be relied on afterwards.
        /// </summary>
        public static implicit operator GfxElement(GfxPidget i) {
            GfxElement ret = new GfxElement(gfxeGetSuperForPidget(i.ptr), i.ownsdata);
            i.ownsdata = false;
            i.Dispose();
            return ret;
        }

        internal GfxPidget(IntPtr p){
            this.ownsdata = false;
            this.ptr = p;
        }
        internal GfxPidget(IntPtr p, bool ownsdata) {
            this.ownsdata = ownsdata;
            this.ptr = p;
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing) {
            // Once the flag is cleared, later calls from Dispose or the finalizer fail the test
            // and skip the block.
            if (ownsdata && (ptr != IntPtr.Zero)) {
                this.ownsdata = false;
            }
        }

        ~GfxPidget() {
            Dispose(false);
        }
    }
}
