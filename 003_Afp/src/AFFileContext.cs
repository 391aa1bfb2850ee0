/*
 * Wraps a native file-context handle kept in the inherited ptr field, with ownsdata deciding
 * whether this wrapper must close it. The public constructors create or open a context, take
 * ownership, and throw AFPException when the handle is still zero. The internal constructors adopt
 * an existing handle and own it only when told to. Dispose and the finalizer close an owned,
 * non-zero handle once.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Quabenor.DesktopSDK.AFP {
    public class AFFileContext : AFPObject, IDisposable
    {
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern System.IntPtr affcCreateContext(string iPath, Quabenor.DesktopSDK.AFP.DocMountType itMountType);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern int affcOpenContext(string iPath, Quabenor.DesktopSDK.AFP.DocMountType itMountType, Quabenor.DesktopSDK.AFP.DocOpenMode itMode, ref System.IntPtr opptAFFC);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern int affcOpenContextVerbose(string izPath, Quabenor.DesktopSDK.AFP.DocMountType itMountType, Quabenor.DesktopSDK.AFP.DocOpenMode itMode, ref System.IntPtr opptContext);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern void affcCloseContext(ref System.IntPtr ippAFFC);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern Quabenor.DesktopSDK.AFP.DocOpenMode affcGetOpenMode(System.IntPtr iptAFFC);

        public AFFileContext(string path, DocMountType mounttype)
        {
            ownsdata = true;
            this.ptr = affcCreateContext(path, mounttype);
            if(ptr==System.IntPtr.Zero)
            {
                throw new AFPException("Object Construction Failed");
            }
        }

        public AFFileContext(string path, DocMountType mounttype, DocOpenMode mode)
        {
            ownsdata = true;
            // The native call writes the handle through ref this.ptr, so failure is recognised
            // only by ptr still being zero after the call.
            affcOpenContext(path, mounttype, mode, ref this.ptr);
            if(ptr==System.IntPtr.Zero)
            {
                throw new AFPException("Object Construction Failed");
            }
        }

        public static int
        OpenContextVerbose(string path, DocMountType mounttype, DocOpenMode mode, AFFileContext context)
        {
            // Writes the opened handle straight into the given context's ptr and returns the
            // native status code unchanged, leaving that context's ownsdata as it was.
            var retval = affcOpenContextVerbose(path, mounttype, mode, ref context.ptr);
            return retval;
        }

        public void
        CloseContext()
        {
            // ownsdata is not changed here, so a later Dispose closes again only if ptr is still
            // non-zero after this by-reference close.
            affcCloseContext(ref ptr);
        }

        public DocOpenMode
        GetOpenMode()
        {
            var retval = affcGetOpenMode(ptr);
            return retval;
        }


        /// <summary>
        /// Adopts a handle owned elsewhere; Dispose never closes it.
        /// </summary>
        internal AFFileContext(System.IntPtr p)
        {
            ownsdata = false;
            this.ptr = p;
        }
        internal AFFileContext(System.IntPtr p, bool ownsdata)
        {
            this.ownsdata = ownsdata;
            this.ptr = p;
        }

        public void Dispose()
        {
            Dispose(true);
            // After an explicit Dispose the finalizer is suppressed, so it cannot run again for a
            // handle that is already released.
            GC.SuppressFinalize(this);
        }
        virtual protected void Dispose(bool disposing)
        {
            // Clearing ownsdata before closing turns any repeated Dispose call into a no-op.
            if(ownsdata && ptr!=System.IntPtr.Zero) {
                ownsdata = false;
                affcCloseContext(ref ptr);
            }
        }

        ~AFFileContext()
        {
            Dispose(false);
        }
    }
}
