/*
 * Wraps a native pidget box graphics element defined by position, size and region id. The factory
 * produces a wrapper that does not own the native object. The implicit conversion moves the
 * ownsdata flag to a GfxElement made from the element's base pointer, clears the flag on this
 * object and then disposes it.
 */
using System;
using System.Runtime.InteropServices;

namespace Quabenor.DesktopSDK.AFP {
    public class GfxPidgetBox : AFPObject, IDisposable {
        // void * gfxeCreatePidgetBox(float ifX, float ifY, float ifWidth, float ifHeight, long illRegionId)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern IntPtr gfxeCreatePidgetBox(float ifX, float ifY, float ifWidth, float ifHeight, long illRegionId);

        // void * gfxeGetSuperForPidgetBox(void * iptElement)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern IntPtr gfxeGetSuperForPidgetBox(IntPtr iptElement);

        /// <summary>
        /// The native result goes through the one-argument constructor, so the wrapper starts with
        /// ownsdata false.
        /// </summary>
        public static GfxPidgetBox CreatePidgetBox(float x, float y, float width, float height, long regionid) {
            GfxPidgetBox ret = new GfxPidgetBox(gfxeCreatePidgetBox(x, y, width, height, regionid));
            return ret;
        }

        /// <summary>
        /// The source wrapper should not be used to free the element afterwards, because only the
        /// returned GfxElement may hold ownership.
        /// </summary>
        public static implicit operator GfxElement(GfxPidgetBox i) {
            GfxElement ret = new GfxElement(gfxeGetSuperForPidgetBox(i.ptr), i.ownsdata);
            i.ownsdata = false;
            i.Dispose();
            return ret;
        }

        internal GfxPidgetBox(IntPtr p) {
            this.ownsdata = false;
            this.ptr = p;
        }
        internal GfxPidgetBox(IntPtr p, bool ownsdata) {
            this.ownsdata = ownsdata;
            this.ptr = p;
        }
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposing) {
            if (ownsdata && (ptr != IntPtr.Zero)) {
                this.ownsdata = false;
            }
        }
        ~GfxPidgetBox() {
            Dispose(false);
        }
    }
}
