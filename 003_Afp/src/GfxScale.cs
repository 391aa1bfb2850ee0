/*
 * Wraps a native scale graphics element created from a scale string. The public constructor owns
 * the native object. Converting to GfxElement moves ownership to a wrapper around the base pointer
 * and disposes this one. An owned object is freed by wrapping its base pointer in an owning
 * GfxElement and disposing that.
 */
using System;
using System.Runtime.InteropServices;

namespace Quabenor.DesktopSDK.AFP {
    public class GfxScale : AFPObject, IDisposable {
        // void * gfxeCreateScale(const char * izScale)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern IntPtr gfxeCreateScale(String izScale);

        // void * gfxeGetSuperForScale(void * iptElement)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern IntPtr gfxeGetSuperForScale(IntPtr iptElement);

        public GfxScale(String scale) {
            // If the native call returns zero the constructor throws, and the finalizer later sees
            // a zero ptr and frees nothing.
            this.ownsdata = true;
            ptr = gfxeCreateScale(scale);
            if (ptr == IntPtr.Zero) {
                throw new AFPException("Object Construction Failed");
            }
        }
        public static implicit operator GfxElement(GfxScale i) {
            GfxElement ret = new GfxElement(gfxeGetSuperForScale(i.ptr), i.ownsdata);
            i.ownsdata = false;
            i.Dispose();
            return ret;
        }
        internal GfxScale(IntPtr p) {
            this.ownsdata = false;
            this.ptr = p;
        }
        internal GfxScale(IntPtr p, bool ownsdata) {
            this.ownsdata = ownsdata;
            this.ptr = p;
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing) {
            if (ownsdata && (ptr != IntPtr.Zero)) {
                // Cleared before the release so that repeated disposal does nothing.
                this.ownsdata = false;
                new GfxElement(gfxeGetSuperForScale(ptr), true).Dispose();
            }
        }

        ~GfxScale() {
            Dispose(false);
        }
    }
}
