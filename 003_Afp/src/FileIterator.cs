/*
 * Walks the entries of a native directory file: the iterator is created from an LSFile's handle,
 * and this wrapper owns the handle it gets back. Callers check End before each GetNext, which is
 * the order LSFile's enumerator follows. Destroy and Dispose both release the handle, each
 * clearing ownsdata first, so a later Dispose or finalizer run does not release it again.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Quabenor.DesktopSDK.AFP {
    public class FileIterator : AFPObject, IDisposable
    {
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern System.IntPtr fileCreateFileIterator(System.IntPtr iptFile);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern void fileIteratorDestroy(ref System.IntPtr ipptIter);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern System.IntPtr fileIteratorGetNext(System.IntPtr iptIter);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern bool fileIteratorEnd(System.IntPtr iptIter);

        public FileIterator(LSFile file)
        {
            ownsdata = true;
            // Only the LSFile's raw handle is passed; the LSFile wrapper keeps its own ownership
            // flag.
            this.ptr = fileCreateFileIterator(file.ptr);
            if(ptr==System.IntPtr.Zero)
            {
                throw new AFPException("Object Construction Failed");
            }
        }

        public void
        Destroy()
        {
            ownsdata = false;
            fileIteratorDestroy(ref ptr);
        }

        public LSFile
        GetNext()
        {
            // Each entry is wrapped with the non-owning internal constructor, so disposing the
            // returned LSFile never destroys the native entry.
            LSFile retval = new LSFile(fileIteratorGetNext(ptr));
            return retval;
        }

        public bool
        End()
        {
            // The enumerator stops as soon as this returns true, without calling GetNext.
            var retval = fileIteratorEnd(ptr);
            return retval;
        }


        internal FileIterator(System.IntPtr p)
        {
            ownsdata = false;
            this.ptr = p;
        }
        internal FileIterator(System.IntPtr p, bool ownsdata)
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
                fileIteratorDestroy(ref ptr);
            }
        }

        ~FileIterator()
        {
            Dispose(false);
        }
    }
}
