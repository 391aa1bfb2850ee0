/*
 * Iterates a native property collection, returning a string and a long id at each step. The
 * iterator is created from a PropertyCollection handle and owned by this wrapper. PropertyStart,
 * PropertyEnd and PropertyGetNextProperty pass straight through to the native iterator.
 * PropertyDestroy and Dispose release it, with ownsdata cleared first, so this wrapper destroys it
 * at most once.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Quabenor.DesktopSDK.AFP {
    public class PropertyIterator : AFPObject, IDisposable
    {
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern System.IntPtr pcPropertyIteratorCreate(System.IntPtr iptPC);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern void pcPropertyIteratorDestroy(ref System.IntPtr iptPCI);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern System.IntPtr pcPropertyIteratorGetNextProperty(System.IntPtr iptPCI, out long opllPropertyId);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern void pcPropertyIteratorStart(System.IntPtr iptPCI);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern bool pcPropertyIteratorEnd(System.IntPtr iptPCI);

        public PropertyIterator(PropertyCollection pc)
        {
            ownsdata = true;
            this.ptr = pcPropertyIteratorCreate(pc.ptr);
            if(ptr==System.IntPtr.Zero)
            {
                throw new AFPException("Object Construction Failed");
            }
        }

        public void
        PropertyDestroy()
        {
            ownsdata = false;
            pcPropertyIteratorDestroy(ref ptr);
        }

        public String
        PropertyGetNextProperty(out long propertyid)
        {
            // The string is copied from the native pointer with ANSI decoding, giving null for a
            // zero pointer; the id comes back through the out parameter.
            var retval = Marshal.PtrToStringAnsi(pcPropertyIteratorGetNextProperty(ptr, out propertyid));
            return retval;
        }

        public void
        PropertyStart()
        {
            // No enumerator wraps this class, so the caller sequences PropertyStart, PropertyEnd
            // and PropertyGetNextProperty itself.
            pcPropertyIteratorStart(ptr);
        }

        public bool
        PropertyEnd()
        {
            var retval = pcPropertyIteratorEnd(ptr);
            return retval;
        }


        /// <summary>
        /// Non-owning wrapper: Dispose leaves the handle alone, but PropertyDestroy still destroys
        /// it, since it does not check ownsdata.
        /// </summary>
        internal PropertyIterator(System.IntPtr p)
        {
            ownsdata = false;
            this.ptr = p;
        }
        internal PropertyIterator(System.IntPtr p, bool ownsdata)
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
                pcPropertyIteratorDestroy(ref ptr);
            }
        }

        ~PropertyIterator()
        {
            Dispose(false);
        }
    }
}
