using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

namespace Quabenor.DesktopSDK.AFP {
    /// <summary>
    /// Managed wrapper over a native stroke collection handle. When ownsdata is set, Dispose or the
    /// finalizer destroys the native collection and, per the native contract, every stroke it
    /// holds.
    /// </summary>
    public class StrokeCollection : AFPObject, IDisposable, IEnumerable {
        /// <summary>
        /// Yields each stroke as a KeyValuePair of absolute start time and Stroke, so foreach
        /// callers must cast Current.
        /// </summary>
        private class StrokeEnumerator : IEnumerator {
            private StrokeIterator itr;
            private Stroke stroke;
            private StrokeCollection collection;
            private long time;

            public StrokeEnumerator(StrokeCollection collection) {
                this.collection = collection;
                itr = new StrokeIterator(this.collection);
            }

            #region IEnumerator Members

            public object Current {
                get {
                    // Before the first MoveNext this returns a zero time and a null stroke.
                    return new KeyValuePair<long, Stroke>(time, stroke);
                }
            }

            public bool MoveNext() {
                if (itr.End()) {
                    return false;
                }
                stroke = itr.GetNextStroke(out time);
                // Enumeration also ends when the iterator hands back a null or zero-pointer
                // stroke, even if End has not yet reported true.
                return stroke != null && stroke.ptr != IntPtr.Zero;
            }

            public void Reset() {
                // Restarts the native iterator. The last stroke and time stay cached until the
                // next MoveNext.
                itr.Start();
            }

            #endregion
        }

        /* Loads all strokes stored in LSDocument for a specific PA. */
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        private static extern IntPtr docLoadStrokes(IntPtr iptAD, ulong iullPA, ulong iullPenid);

        /* Loads all strokes stored in PageInstance for a specific penid. */
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        private static extern IntPtr piLoadStrokes(IntPtr iptPI, ulong iullPenid);

        /* Loads all strokes stored in a transaction a StrokeCollection object from an open
         * AFFileContext. */
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        private static extern IntPtr tLoadStrokes(IntPtr iptT, IntPtr iptFC);

        /* Creates a stroke collection contaning all strokes found in the transactionlist, but
         * only those strokes who will not be modified by the transaction given in t. */
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        private static extern IntPtr tlCreateStrokeObjectFromTransactionListFiltered(IntPtr iptTL, IntPtr iptT);

        /* Creates a stroke collection contaning all strokes found in the transactionlist*/
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        private static extern IntPtr tlCreateStrokeObjectFromTransactionList(IntPtr iptTL);

        /* Creates a new StrokeCollection object and allocates a pointer for it. */
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        private static extern IntPtr stcCreate();

        /* Returns a ptr to a Shape Collection object. The client still owns the object
         * and may not invoke acDestroy on it. */
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        private static extern IntPtr stcGetSuper(IntPtr ptSC);
      
        /* Destroys a Stroke Collection object, this function will also invoke destroy on all
         * strokes garnered in this collection. */
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        private static extern void stcDestroy(ref IntPtr ipptSC);

        /* Adds a pointer to a Stroke to this StrokeCollection. The ptr to the Stroke that
         * was added to the StrokeCollection will now be contolled by this StrokeCollection.
         * (THIS FUNCTION WILL RETURN FALSE IF PTR = 0 ) */
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        private static extern bool stcAddStroke(IntPtr iptSC, ref IntPtr ipptStroke, long illAbsoluteStartTime);

        /* Removes a Stroke from StrokeCollection. Control of ptr to Stroke is returned */
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        private static extern IntPtr stcRemoveStroke(IntPtr iptSC, long illShapeID);
      
        /* Returns the lowest timeorder in ShapeCollection */
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        private static extern long stcGetLowTime(IntPtr iptSC);

        /* Returns the highest timeorder in ShapeCollection */
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        private static extern long stcGetHighTime(IntPtr iptSC);

        /* Load a StrokeCollection object directly from a Stream */
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        private static extern IntPtr stcLoadStrokes(IntPtr iptStream);

        /* Saves a StrokeCollection object directly into a Stream */
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        private static extern int stcSaveStrokes(IntPtr iptSC, IntPtr iptStream);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        private static extern IntPtr stcLoad(IntPtr iptIStream);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        private static extern int stcSave(IntPtr ptSC, IntPtr iptOStream);
        
        #region Constructors
        /// <summary>
        /// Each public constructor takes ownership of the new native handle and throws if the
        /// native side returns zero, so an instance built this way never holds a zero handle.
        /// </summary>
        public StrokeCollection(LSDocument ad, ulong pa, ulong penid) {
            ownsdata = true;
            this.ptr = docLoadStrokes(ad.ptr, pa, penid);
            if (this.ptr == IntPtr.Zero) {
                throw new AFPException("Object Construction Failed");
            }
        }

        public StrokeCollection(PageInstance pi, ulong penid) {
            ownsdata = true;
            this.ptr = piLoadStrokes(pi.ptr, penid);
            if (this.ptr == IntPtr.Zero)
            {
                throw new AFPException("Object Construction Failed");
            }
        }

        public StrokeCollection(Transaction t, AFFileContext fc) {
            ownsdata = true;
            this.ptr = tLoadStrokes(t.ptr, fc.ptr);
            if (this.ptr == IntPtr.Zero)
            {
                throw new AFPException("Object Construction Failed");
            }
        }

        /// <summary>
        /// Only strokes that transaction t will not modify are included.
        /// </summary>
        public StrokeCollection(TransactionList tl, Transaction t) {
            ownsdata = true;
            this.ptr = tlCreateStrokeObjectFromTransactionListFiltered(tl.ptr, t.ptr);
            if (this.ptr == IntPtr.Zero)
            {
                throw new AFPException("Object Construction Failed");
            }
        }
        public StrokeCollection(TransactionList tl) {
            ownsdata = true;
            this.ptr = tlCreateStrokeObjectFromTransactionList(tl.ptr);
            if (this.ptr == IntPtr.Zero)
            {
                throw new AFPException("Object Construction Failed");
            }
        }

        public StrokeCollection() {
            ownsdata = true;
            this.ptr = stcCreate();
            if (this.ptr == IntPtr.Zero)
            {
                throw new AFPException("Object Construction Failed");
            }
        }
        #endregion

        /// <summary>
        /// The returned pointer stays owned by this collection and must not be destroyed through
        /// the returned wrapper.
        /// </summary>
        public RegionCollection GetSuper() {
            RegionCollection res = new RegionCollection(stcGetSuper(ptr));
            return res;
        }

        public void Destroy() {
            // Ownership is cleared before destroying so that a later Dispose or the finalizer does
            // not destroy the handle a second time.
            ownsdata = false;
            stcDestroy(ref ptr);
        }

        public bool AddStroke(Stroke stroke, long absolutestarttime) {
            // The stroke's pointer is passed by reference because control of the native stroke
            // moves to this collection. A zero pointer makes the call return false.
            bool res = stcAddStroke(ptr, ref stroke.ptr, absolutestarttime);
            return res;
        }

        public Stroke RemoveStroke(long shapeid) {
            // The removed stroke comes back under caller control, so it is wrapped as owning.
            Stroke res = new Stroke(stcRemoveStroke(ptr, shapeid), true);
            return res;
        }

        public long GetLowTime() {
            long res = stcGetLowTime(ptr);
            return res;
        }

        public long GetHighTime() {
            long res = stcGetHighTime(ptr);
            return res;
        }

        public static StrokeCollection LoadStrokes(InputStream stream) {
            // The handle is wrapped through the owning internal constructor before the check. If
            // the handle is zero, the throw leaves a wrapper that Dispose skips.
            StrokeCollection res = new StrokeCollection(stcLoadStrokes(stream.ptr), true);
            if (res.ptr == IntPtr.Zero) {
                throw new AFPException("Object Construction Failed");
            }
            return res;
        }

        public int SaveStrokes(OutputStream stream) {
            int res = stcSaveStrokes(ptr, stream.ptr);
            return res;
        }

        public StrokeCollection(InputStream istream) {
            ownsdata = true;
            this.ptr = stcLoad(istream.ptr);
            if (this.ptr == IntPtr.Zero) {
                throw new AFPException("Object Construction Failed");
            }
        
        }

        public int Save(OutputStream ostream) {
            int res = stcSave(ptr, ostream.ptr);
            return res;
        }

        /// <summary>
        /// Non-owning wrapper: disposal leaves the native collection alone.
        /// </summary>
        internal StrokeCollection(IntPtr p) {
            ownsdata = false;
            ptr = p;
        }

        internal StrokeCollection(IntPtr p, bool ownsdata) {
            this.ownsdata = ownsdata;
            ptr = p;
        }
        #region IDisposable Members
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposing) {
            if (ownsdata && ptr != IntPtr.Zero)
            {
                // Cleared first so that repeated Dispose calls and the finalizer destroy the
                // handle at most once.
                ownsdata = false;
                stcDestroy(ref ptr);
            }
        }
        ~StrokeCollection() {
            Dispose(false);
        }
        #endregion
        #region IEnumerable Members

        public IEnumerator GetEnumerator() {
            return new StrokeEnumerator(this);
        }

        #endregion
    }
}
