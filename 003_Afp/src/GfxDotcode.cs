/*
 * Wraps a native dotcode graphics element behind an ownership flag. The public constructor creates
 * the native object and owns it. The implicit conversion hands that ownership to a GfxElement
 * built from the element's base pointer and leaves this wrapper without ownership. Dispose and the
 * finalizer free an owned object through that same base-pointer route.
 */
using System;
using System.Runtime.InteropServices;

namespace Quabenor.DesktopSDK.AFP {
    public class GfxDotcode : AFPObject, IDisposable {
        // void * gfxeCreateDotcode(float ifX, float ifY, float ifWidth, float ifHeight, long illRegionId,
        //				unsigned char iubMessageType, int ilTranspose, const char * izEncoding,
        //				char ** iupbData, int ilDataLen)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern IntPtr gfxeCreateDotcode(float ifX, float ifY, float ifWidth, float ifHeight, long illRegionId, byte iubMessageType, int ilTranspose, string izEncoding, out byte iupbData, int ilDataLen);

        // void* gfxeGetSuperForDotCode(void* iptElement)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern IntPtr gfxeGetSuperForDotCode(IntPtr iptElement);

        public GfxDotcode(float x, float y, float width, float height, long regionid,
                    byte messagetype, int transpose, String encoding,
                    out byte data, int datalen) {
            // Ownership is set before the native call, but if creation fails ptr stays zero, so
            // when the finalizer calls Dispose it skips the release.
            this.ownsdata = true;
            ptr = gfxeCreateDotcode(x, y, width, height, regionid, messagetype, transpose, encoding, out data, datalen);
            if (ptr == IntPtr.Zero) {
                throw new AFPException("Object Construction Failed");
            }
        }
        /// <summary>
        /// Consumes the source: the GfxElement inherits the ownsdata flag, then the flag here is
        /// cleared so the following Dispose frees nothing and the native object keeps a single
        /// owner.
        /// </summary>
        public static implicit operator GfxElement(GfxDotcode i) {
            GfxElement ret = new GfxElement(gfxeGetSuperForDotCode(i.ptr), i.ownsdata);
            i.ownsdata = false;
            i.Dispose();
            return ret;
        }

        internal GfxDotcode(IntPtr p) {
            this.ownsdata = false;
            this.ptr = p;
        }
        internal GfxDotcode(IntPtr p, bool ownsdata) {
            this.ownsdata = ownsdata;
            this.ptr = p;
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing) {
            if (ownsdata && (ptr != IntPtr.Zero)) {
                // Cleared first so a second Dispose, or the finalizer, cannot release the same
                // object again.
                this.ownsdata = false;
                new GfxElement(gfxeGetSuperForDotCode(ptr), true).Dispose();
            }
        }

        ~GfxDotcode() {
            Dispose(false);
        }
    }
}
