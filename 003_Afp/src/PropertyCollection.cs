/*
 * Wraps a handle to a native property collection held in the inherited ptr field, with every
 * operation forwarded to the native library through P/Invoke. The ownsdata flag decides whether
 * this wrapper frees the handle. The public constructors claim it, the internal ones wrap an
 * existing handle, and Destroy, Merge, Dispose and the finalizer give it up. Properties pair a
 * long ID with an ANSI string, and the nested enumerator walks them through a PropertyIterator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Quabenor.DesktopSDK.AFP
{
    public class PropertyCollection : AFPObject, IDisposable
    {
        public const string PcCurrentVersion = "1.0";

        #region Creation/Copy/Move/Delete

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr piLoadPropertyCollection(IntPtr iptPI, string ipFileSuffix);

        public PropertyCollection(PageInstance pi, string filesuffix)
        {
            // Ownership is set before the native call. If the call returns zero, the constructor
            // throws, and the zero check in Dispose(bool) keeps the finalizer from passing a null
            // handle to pcDestroy.
            ownsdata = true;
            ptr = piLoadPropertyCollection(pi.ptr, filesuffix);
            if (ptr == IntPtr.Zero)
            {
                // The same zero-handle check and exception are used by every public constructor,
                // so a constructed object always starts with a non-zero handle.
                throw (new AFPException("Object Construction Failed"));
            }
        }

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr ptLoadPropertyCollection(IntPtr iptPT, string izPropertyName);

        public PropertyCollection(PageTemplate pt, string propertyname)
        {
            ownsdata = true;
            ptr = ptLoadPropertyCollection(pt.ptr, propertyname);
            if (ptr == IntPtr.Zero)
            {
                throw (new AFPException("Object Construction Failed"));
            }
        }

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr pcCreate();

        public PropertyCollection()
        {
            ownsdata = true;
            ptr = pcCreate();
            if (ptr == IntPtr.Zero)
            {
                throw (new AFPException("Object Construction Failed"));
            }
        }

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern void pcDestroy(ref IntPtr ipptPC);
        /// <summary>
        /// Clears ownsdata before freeing, so a later Dispose or finalizer does not destroy the
        /// handle a second time. ptr is passed by reference, so the native call can rewrite it.
        /// </summary>
        public void Destroy()
        {
            ownsdata = false;
            pcDestroy(ref ptr);
        }

        #endregion // Creation/Copy/Move/Delete

        #region Methods
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern void pcMerge(IntPtr iptPCTarget, ref IntPtr ipptPCSource);

        /// <summary>
        /// The source wrapper gives up ownership before its handle is passed by reference.
        /// Disposing pcsource afterwards therefore never frees that handle; the native merge alone
        /// decides what becomes of it.
        /// </summary>
        public void Merge(PropertyCollection pcsource)
        {
            pcsource.ownsdata = false;
            pcMerge(ptr, ref pcsource.ptr);
        }

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern bool pcAddProperty(IntPtr iptPC, string ipProperty, long illPropertyID);
        public bool AddProperty(string property, long propertyid)
        {
            // Returns the native call's result unchanged; this wrapper makes no extra check on
            // duplicate IDs or null names.
            bool success = pcAddProperty(ptr, property, propertyid);
            return success;
        }

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr pcRemoveProperty(IntPtr iptPC, long illPropertyID);
        public string RemoveProperty(long propertyid)
        {
            // Marshal.PtrToStringAnsi copies the native string into a managed one and returns null
            // when the native side hands back a zero pointer.
            string val = Marshal.PtrToStringAnsi(pcRemoveProperty(ptr, propertyid));
            return val;
        }

        #endregion // Methods

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr pcLoad(IntPtr iptStream);
        /// <summary>
        /// <para>Load a PropertyCollection from file/stream</para>
        /// </summary>
        /// <param name="stream">Input stream</param>
        public PropertyCollection(InputStream stream)
        {
            ownsdata = true;
            ptr = pcLoad(stream.ptr);
            if (ptr == IntPtr.Zero)
            {
                throw (new AFPException("Object Construction Failed"));
            }
        }

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern Int32 pcSave(IntPtr iptPC, IntPtr iptStream);
        /// <summary>
        /// <para>Save a PropertyCollection to file/stream</para>
        /// </summary>
        /// <param name="stream">Output stream</param>
        /// <returns>Number of bytes written</returns>
        public Int32 Save(OutputStream stream)
        {
            int val = pcSave(ptr, stream.ptr);
            return val;
        }

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr pcGetReferencetoProperty(IntPtr iptPC, long illPropertyID);
        /// <summary>
        /// <para>Get the Property with the given PropertyID</para>
        /// </summary>
        /// <param name="propertyid">Global ID of the Property</param>
        /// <returns>zero-terminated 8-bit character string with the Property or zero-length string if the propertyContent does not exist</returns>
        public string GetReferencetoProperty(long propertyid)
        {
            // The conversion matches RemoveProperty, so a zero pointer from the native side comes
            // back as null rather than as an empty string.
            string val = Marshal.PtrToStringAnsi(pcGetReferencetoProperty(ptr, propertyid));
            return val;
        }

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern Int32 pcGetMemSize(IntPtr iptPC);
        /// <summary>
        /// Compute the memory size
        /// </summary>
        /// <returns>Number of bytes consumed by this object in memory</returns>
        public Int32 GetMemSize()
        {
            int val = pcGetMemSize(ptr);
            return val;
        }

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern Int32 pcGetNumberOfProperties(IntPtr iptPC);
        public Int32 GetNumberOfProperties()
        {
            int val = pcGetNumberOfProperties(ptr);
            return val;
        }
        #region Interop
        /// <summary>
        /// Wraps a handle owned elsewhere. Dispose and the finalizer skip it, and only an explicit
        /// Destroy would free it.
        /// </summary>
        internal PropertyCollection(IntPtr p)
        {
            ownsdata = false;
            ptr = p;
        }

        /// <summary>
        /// Lets the caller choose ownership. Pass true only when this wrapper alone should free the
        /// handle, or two wrappers may destroy it.
        /// </summary>
        internal PropertyCollection(IntPtr p, bool ownsdata)
        {
            this.ownsdata = ownsdata;
            ptr = p;
        }
        #endregion // Interop

        #region Destruction
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Both the explicit and the finalizer paths run the same check. The disposing argument
        /// changes nothing, and clearing ownsdata first makes a repeated call a no-op.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (ownsdata && (ptr != IntPtr.Zero))
            {
                ownsdata = false;
                pcDestroy(ref ptr);
            }
        }

        /// <summary>
        /// Reached only if Dispose was not called, because Dispose suppresses finalization.
        /// </summary>
        ~PropertyCollection()
        {
            Dispose(false);
        }
        #endregion // Destruction

        #region Enumerator

        /// <summary>
        /// Non-generic enumerator whose Current boxes a KeyValuePair&lt;long, string&gt; built from
        /// the fields set by the last MoveNext. Before the first MoveNext it yields (0, null).
        /// </summary>
        class PropertyEnumerator : IEnumerator
        {
            public PropertyEnumerator(PropertyCollection collection)
            {
                this.collection = collection;
                this.itr = new PropertyIterator(this.collection);
            }

            public object Current
            {
                get
                {
                    return new KeyValuePair<long, string>(propertyId,property);
                }
            }

            public bool MoveNext()
            {
                // Checks the iterator's end before fetching. A null string from the iterator also
                // ends the walk, so a null property value stops enumeration early.
                if (this.itr.PropertyEnd()) return false;
                property = this.itr.PropertyGetNextProperty(out propertyId);
                return (property!=null);
            }

            public void Reset()
            {
                // Only rewinds the iterator. property and propertyId keep their last values until
                // the next MoveNext.
                this.itr.PropertyStart();
            }

            private PropertyIterator itr;
            private String property;
            private PropertyCollection collection;
            private long propertyId;
        }
        #endregion //Enumerator
        /// <summary>
        /// The class does not implement IEnumerable, but this public method lets foreach work by
        /// pattern. Each loop gets a fresh enumerator with elements typed as object, so callers
        /// cast to KeyValuePair&lt;long, string&gt;.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return new PropertyEnumerator(this);
        }
    }
}
