/*
 * Wraps a native page template: page number, width, height, pattern, hidden and locked flags, a
 * base path, region and graphics file names, and per-region properties. Every member passes the
 * wrapper's ptr to a native call and returns the native result unchanged. String results come back
 * through fixed 256-character StringBuilder buffers. Ownership follows the ownsdata flag. The
 * public constructors create owned objects, and the internal ones wrap pointers owned elsewhere.
 * Destroy and Dispose both clear the flag before calling ptDestroy, so whichever runs first is the
 * only one that frees the object.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Quabenor.DesktopSDK.AFP {
    public class PageTemplate : AFPObject, IDisposable {
        // void * ptCreate(int ilPageNbr, int ilWidth, int ilHeight, bool ieHasPattern, bool ieHidden,
        //			   const char * ipBasePath, const char * ipRegionfile, const char * ipGfxfile,
        //			   bool ieLocked, void * iptParentAFD)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern IntPtr ptCreate(int ilPageNbr, int ilWidth, int ilHeight, bool ieHasPattern, bool ieHidden, string ipBasePath, string ipRegionfile, string ipGfxfile, bool ieLocked, IntPtr iptParentAFD);

        // void ptDestroy(void * ipptPT)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern void ptDestroy(ref IntPtr ipptPT);

        // void * ptCreateCopy(void * iptPT)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern IntPtr ptCreateCopy(IntPtr iptPT);

        // bool ptSaveGraphicsCollection(void * iptPT, void *iptGC)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern bool ptSaveGraphicsCollection(IntPtr iptPT, IntPtr iptGC);

        // bool ptSaveAreaCollection(void * iptPT, void *itpAC)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern bool ptSaveAreaCollection(IntPtr iptPT, IntPtr itpAC);

        // int ptGetProperty(void * iptPT, long illRegionId, const char * izPropertyName, char * ozValueBuffer, int ilBufferSize)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern int ptGetProperty(IntPtr iptPT, long illRegionId, string izPropertyName, StringBuilder ozValueBuffer, int ilBufferSize);

        // int ptSetProperty(void * iptPT, long illRegionId, const char * izPropertyName, const char * izValue)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern int ptSetProperty(IntPtr iptPT, long illRegionId, string izPropertyName, string izValue);

        // bool ptSavePropertyCollection(void * iptPT, void * iptPC, const char * izPropertyName)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern bool ptSavePropertyCollection(IntPtr iptPT, IntPtr iptPC, string izPropertyName);

        // void * ptGetPropertyNames(void * iptPT)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern IntPtr ptGetPropertyNames(IntPtr iptPT);

        // int ptGetWidth(void * iptPT)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern int ptGetWidth(IntPtr iptPT);

        // int ptGetHeight(void * iptPT);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern int ptGetHeight(IntPtr iptPT);

        // int ptGetPageNbr(void * iptPT);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern int ptGetPageNbr(IntPtr iptPT);

        // bool ptIsLocked(void * iptPT);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern bool ptIsLocked(IntPtr iptPT);

        // bool ptHasPattern(void * iptPI)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern bool ptHasPattern(IntPtr iptPI);

        // bool ptGetAreaFileName(void * iptPT, char * opFileNameBuf, int ilSizeBuf)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern bool ptGetAreaFileName(IntPtr iptPT, StringBuilder opFileNameBuf, int ilSizeBuf);

        // bool ptGetGfxFileName(void * iptPT, char * opFileNameBuf, int ilSizeBuf)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern bool ptGetGfxFileName(IntPtr iptPT, StringBuilder opFileNameBuf, int ilSizeBuf);

        // bool ptGetBasePath(void * iptPT, char * opFileNameBuf, int ilSizeBuf)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern bool ptGetBasePath(IntPtr iptPT, StringBuilder opFileNameBuf, int ilSizeBuf);

        // bool ptGetAbsoluteAreaFileName(void * iptPT, char * oipFileNameBuf, int ilSizeBuf)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern bool ptGetAbsoluteAreaFileName(IntPtr iptPT, StringBuilder oipFileNameBuf, int ilSizeBuf);

        // bool ptGetAbsoluteGfxFileName(void * iptPT, char * oipFileNameBuf, int ilSizeBuf)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern bool ptGetAbsoluteGfxFileName(IntPtr iptPT, StringBuilder oipFileNameBuf, int ilSizeBuf);

        // bool ptIsHidden(void * iptPT)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern bool ptIsHidden(IntPtr iptPT);

        // bool ptSetWidth(void * iptPT, int ilWidth)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern bool ptSetWidth(IntPtr iptPT, int ilWidth);

        // bool ptSetHeight(void * iptPT, int ilHeight)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern bool ptSetHeight(IntPtr iptPT, int ilHeight);

        // bool ptSetHasPattern(void * iptPT, bool ieHasPattern)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern bool ptSetHasPattern(IntPtr iptPT, bool ieHasPattern);

        // bool ptSetBasePath(void * iptPT, const char * ipFileName)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern bool ptSetBasePath(IntPtr iptPT, string ipFileName);

        // bool ptSetAreaFileName(void * iptPT, const char * ipFileName)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern bool ptSetAreaFileName(IntPtr iptPT, string ipFileName);

        // bool ptSetGfxFileName(void * iptPT, const char * ipFileName)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern bool ptSetGfxFileName(IntPtr iptPT, string ipFileName);

        // bool ptSetHidden(void * iptPT, bool ieHidden)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern bool ptSetHidden(IntPtr iptPT, bool ieHidden);

        /// <summary>
        /// Creates a new owned native template bound to the parent document's native pointer, so
        /// parentafd must not be null. The flag is set before creation; if the native call returns
        /// zero an AFPException is thrown and ptr stays zero, which makes the later finalizer skip
        /// ptDestroy.
        /// </summary>
        public PageTemplate(int pagenbr, int width, int height, bool haspattern, bool hidden, String basepath, String regionfile, String gfxfile, bool locked, AFDCoreDoc parentafd) {
            this.ownsdata = true;
            ptr = ptCreate(pagenbr, width, height, haspattern, hidden, basepath, regionfile, gfxfile, locked, parentafd.ptr);
            if (ptr == IntPtr.Zero) {
                throw new AFPException("Object Construction Failed");
            }
        }
        /// <summary>
        /// Clears ownsdata first so a later Dispose or the finalizer will not destroy the object a
        /// second time. ptr is passed by reference, so whatever the native call writes back becomes
        /// the field's new value. Unlike Dispose, this does not suppress finalization, but the
        /// cleared flag makes the finalizer do nothing.
        /// </summary>
        public void Destroy() {
            this.ownsdata = false;
            ptDestroy(ref ptr);
        }
        /// <summary>
        /// Makes an independent native copy of pt's object, which this wrapper owns. pt keeps its
        /// own object and ownership, and a null pt throws before any native call.
        /// </summary>
        public PageTemplate(PageTemplate pt){
            this.ownsdata = true;
            ptr = ptCreateCopy(pt.ptr);
            if (ptr == IntPtr.Zero) {
                throw new AFPException("Object Construction Failed");
            }
        }
        /// <summary>
        /// Passes the collection's native pointer alongside this template's. The collection
        /// wrapper's ownership is not changed here, and the native success flag is returned as is.
        /// </summary>
        public bool SaveGraphicsCollection(GraphicsCollection gc) {
            bool ret = ptSaveGraphicsCollection(ptr, gc.ptr);
            return ret;
        }
        /// <summary>
        /// The public Region naming maps onto the native Area functions. The same mapping applies
        /// to GetRegionFileName, GetAbsoluteRegionFileName and SetRegionFileName.
        /// </summary>
        public bool SaveRegionCollection(RegionCollection ac) {
            bool ret = ptSaveAreaCollection(ptr, ac.ptr);
            return ret;
        }
        /// <summary>
        /// Gives the native call a 256-character buffer and tells it that size, so at most 256
        /// characters come back. valuebuffer is set from the buffer whatever the native return code
        /// is, so callers should check the returned int before trusting the text.
        /// </summary>
        public int GetProperty(long regionid, String propertyname, out String valuebuffer) {
            StringBuilder buf = new StringBuilder(256);
            int ret = ptGetProperty(ptr, regionid, propertyname, buf, 256);
            valuebuffer = buf.ToString();
            return ret;
        }
        /// <summary>
        /// The region id selects which region the named property belongs to. The native int result
        /// is handed back without interpretation.
        /// </summary>
        public int SetProperty(long regionid, String propertyname, String value) {
            int ret = ptSetProperty(ptr, regionid, propertyname, value);
            return ret;
        }
        public bool SavePropertyCollection(PropertyCollection pc, String propertyname) {
            bool ret = ptSavePropertyCollection(ptr, pc.ptr, propertyname);
            return ret;
        }
        /// <summary>
        /// Wraps the native list pointer through StringList's IntPtr constructor. How long that
        /// list lives is decided by StringList, not by this template.
        /// </summary>
        public StringList GetPropertyNames() {
            StringList ret = new StringList(ptGetPropertyNames(ptr));
            return ret;
        }
        /// <summary>
        /// Like the other simple getters below, this reads straight from the native object, so it
        /// needs a live ptr that has not been released by Destroy or Dispose.
        /// </summary>
        public int GetWidth() {
            int ret = ptGetWidth(ptr);
            return ret;
        }
        public int GetHeight() {
            int ret = ptGetHeight(ptr);
            return ret;
        }
        public int GetPageNbr() {
            int ret = ptGetPageNbr(ptr);
            return ret;
        }
        public bool IsLocked() {
            bool ret = ptIsLocked(ptr);
            return ret;
        }
        public bool HasPattern() {
            bool ret = ptHasPattern(ptr);
            return ret;
        }
        /// <summary>
        /// Follows the same 256-character buffer pattern as GetProperty. filenamebuf is always
        /// assigned, even when the native call returns false, so the bool result is what tells the
        /// caller whether the name is valid.
        /// </summary>
        public bool GetRegionFileName(out String filenamebuf) {
            StringBuilder buf = new StringBuilder(256);
            bool ret = ptGetAreaFileName(ptr, buf, 256);
            filenamebuf = buf.ToString();
            return ret;
        }
        public bool GetGfxFileName(out String filenamebuf) {
            StringBuilder buf = new StringBuilder(256);
            bool ret = ptGetGfxFileName(ptr, buf, 256);
            filenamebuf = buf.ToString();
            return ret;
        }
        public bool GetBasePath(out String filenamebuf) {
            StringBuilder buf = new StringBuilder(256);
            bool ret = ptGetBasePath(ptr, buf, 256);
            filenamebuf = buf.ToString();
            return ret;
        }
        /// <summary>
        /// Same buffer handling as GetRegionFileName, but the native call fills in the absolute
        /// form of the region file name.
        /// </summary>
        public bool GetAbsoluteRegionFileName(out String filenamebuf) {
            StringBuilder buf = new StringBuilder(256);
            bool ret = ptGetAbsoluteAreaFileName(ptr, buf, 256);
            filenamebuf = buf.ToString();
            return ret;
        }
        public bool GetAbsoluteGfxFileName(out String filenamebuf) {
            StringBuilder buf = new StringBuilder(256);
            bool ret = ptGetAbsoluteGfxFileName(ptr, buf, 256);
            filenamebuf = buf.ToString();
            return ret;
        }
        public bool IsHidden() {
            bool ret = ptIsHidden(ptr);
            return ret;
        }
        /// <summary>
        /// Setters forward the value to the native object and return its success flag. A false
        /// result is not turned into an exception.
        /// </summary>
        public bool SetWidth(int width) {
            bool ret = ptSetWidth(ptr, width);
            return ret;
        }
        public bool SetHeight(int height) {
            bool ret = ptSetHeight(ptr, height);
            return ret;
        }
        public bool SetHasPattern(bool haspattern) {
            bool ret = ptSetHasPattern(ptr, haspattern);
            return ret;
        }
        /// <summary>
        /// The string is marshalled as an ANSI C string, as set by CharSet.Ansi on the import.
        /// </summary>
        public bool SetBasePath(String filename) {
            bool ret = ptSetBasePath(ptr, filename);
            return ret;
        }
        public bool SetRegionFileName(String filename) {
            bool ret = ptSetAreaFileName(ptr, filename);
            return ret;
        }
        public bool SetGfxFileName(String filename) {
            bool ret = ptSetGfxFileName(ptr, filename);
            return ret;
        }
        public bool SetHidden(bool hidden) {
            bool ret = ptSetHidden(ptr, hidden);
            return ret;
        }
        /// <summary>
        /// Non-owning wrapper for a pointer owned elsewhere. Dispose and the finalizer leave the
        /// native object alone.
        /// </summary>
        internal PageTemplate(IntPtr p) {
            this.ownsdata = false;
            this.ptr = p;
        }
        /// <summary>
        /// Lets the caller decide ownership. Passing true makes this wrapper responsible for
        /// calling ptDestroy.
        /// </summary>
        internal PageTemplate(IntPtr p, bool ownsdata) {
            this.ownsdata = ownsdata;
            this.ptr = p;
        }

        /// <summary>
        /// Releases the object now and suppresses finalization, so the finalizer will not run for
        /// this instance.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Frees only an owned, non-null object. The flag is cleared before ptDestroy so that a
        /// second call, or the finalizer after a Destroy, skips the release.
        /// </summary>
        private void Dispose(bool disposing) {
            if (ownsdata && (ptr != IntPtr.Zero)) {
                this.ownsdata = false;
                ptDestroy(ref ptr);
            }
        }

        /// <summary>
        /// Runs only if neither Dispose nor GC.SuppressFinalize has already been called. It frees
        /// the native object only while ownsdata is still set.
        /// </summary>
        ~PageTemplate() {
            Dispose(false);
        }
    }
}
