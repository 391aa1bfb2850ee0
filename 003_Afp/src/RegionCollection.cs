using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

namespace Quabenor.DesktopSDK.AFP {
    /// <summary>
    /// Wraps a native area collection pointer. The ownsdata flag decides whether Dispose or the
    /// finalizer frees it with acDestroy.
    /// </summary>
    public class RegionCollection : AFPObject, IDisposable, IEnumerable {
        /// <summary>
        /// Yields one KeyValuePair of RegionId and Shape per region that the native iterator
        /// returns.
        /// </summary>
        private class RegionEnumerator : IEnumerator {
            private RegionIterator itr;
            private Region region;
            private RegionCollection collection;
            private long shapeId;

             public RegionEnumerator(RegionCollection collection) {
                 this.collection = collection;
                 itr = new RegionIterator(this.collection);
             }

            #region IEnumerator Members

            public object Current {
                get {
                    // A new pair and RegionId are built on every read of Current, so two reads of
                    // the same step give different objects.
                    return new KeyValuePair<RegionId, Shape>(new RegionId( shapeId), region.GetShape());
                }
            }

            public bool MoveNext() {
                if (itr.End()) return false;
                region = itr.GetNext(out shapeId);
                // Enumeration ends early if the iterator hands back a null region or one with a
                // zero pointer, even when End() has not been reached.
                return region != null && region.ptr != IntPtr.Zero;
            }

            public void Reset() {
                itr.Start();
            }

            #endregion
        }
        
        public const string CurrentVersion = "1.2"; 

        public const int AreaAlreadyInCollection = -1050;
        public const int TargetIdTaken = -1051;
        public const int SourceIdTaken = -1052;
        
        /* Loads an AreaCollection from a PageInstance and return a new RegionCollection object */
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        static extern IntPtr piLoadAreaCollection(IntPtr iptPI);

        /* Loads an AreaCollection from a PageTemplate and return a new RegionCollection object */
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        static extern IntPtr ptLoadAreaCollection(IntPtr iptPT);

        /* Creates an RegionCollection object by allocating memory from the heap. */
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        static extern IntPtr acCreate();

        /* Creates a copy of an existing RegionCollection object */
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        static extern IntPtr acCreateCopy(IntPtr iptAC);

        /* AFP free function For AreaCollection objects. This function is meant to free
           objects that were obtained indirectly through the use of functions like
           piLoadAreaCollection() and ptLoadAreaCollection(). */
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        static extern void acDestroy(ref IntPtr ipptAC);

        /* Adds all Shapes from source to target that is not already present in target.
           It adds a reference only. The collection we merge will loose ownership of the
           data stored while it keeps a reference to target region collection. Data
           will be deleted when target is deleted. */
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        private static extern void acMerge(IntPtr iptACTarget, ref IntPtr ipptACSource);

        /* Adds a pointer to a Shape (Region) in this ShapeCollection. You can only add a ptr
           to a Shape. Regions and Strokes are special types of Shapes so do not use this
           function to add a ptr to Region or Stroke. The pointer to the Shape that was added
           to the ShapeCollection will now be contolled by this ShapeCollection. To delete a
           Shape from a ShapeCollection you use acDestroyShape(ipptAC, id)
           (THIS FUNCTION WILL RETURN IF PTR = 0) */
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        private static extern bool acAddShape(IntPtr iptAC, ref IntPtr ipptShape, long llId);

        /* Removes a Shape from ShapeCollection. Control of ptr to Shape is returned
           to caller. The pointer will no longer be valid if acDestroy() is called.
           If we can not find the right shape to remove we return NULL. */
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        private static extern IntPtr acRemoveShape(IntPtr iptAC, long illShapeID);

        /* Gets a Shape from the RegionCollection. Ownershipt is not returned to caller.
           You must not call any destroy member function on the shape returned from
           this function. You can check out a ShapeCollection object's shapes from
           function acMoveFirstShape() and acMoveNextShape(). */
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        private static extern IntPtr acGetReferenceToShape(IntPtr iptAC, long illID);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        private static extern int acGetMemSize(IntPtr iptAC);

        /* Returns the number of Shapes in ShapeCollection object. */
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        private static extern int acGetNumberOfShapes(IntPtr iptAC);

        /* Returns the number of Shapes stored in ShapeCollection object. */
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        private static extern int acGetSize(IntPtr iptAC);

        /* Returns the number of Shapes that intersects iptShape and their shapeids and
           intersectiontypes. If the parameter ilMaxIntersects is reached no more checks
           for intersection are made. When an intersection occur a shapeid to the shape
           that the intersections occur with and also the locaction of the intersection
           in regard to shape1, shape2 or both is stored in collection. */
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        private static extern int acIntersect(IntPtr iptAC, IntPtr iptShape, IntPtr opllShapeIDs, IntPtr opIntersectionTypes, int ilMaxIntersects);

        /* Returns the min value for id of Shapes stored in ShapeCollection object. */
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        private static extern long acGetMinId(IntPtr iptAC);

        /* Returns the max value for id of Shapes stored in ShapeCollection object. */
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        private static extern long acGetMaxId(IntPtr iptAC);

        /* Moves the whole ShapeCollection as much as ildx and ildy indicates. */
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        private static extern bool acTranslate(IntPtr iptAC, int ildx, int ildy);

        /* Scales the whole ShapeCollection to the scale that ilsx and ilsy indicate please
           see Shape::stScale for more information or function prototypes. */
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        private static extern bool acScale(IntPtr iptAC, ushort iusOrigoX, ushort iusOrigoY, int ilsx, int ilsy);

        /* Transforms the whole RegionCollection using a matrix, see function
           shVectorTransformation32 for information about trans. */
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        private static extern bool acTransform(IntPtr iptAC, ushort iusOrigoX, ushort iusOrigoY, [In][Out]int[] iaTrans);

        /* Load a ShapeCollection object directly from an object stream */
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        private static extern IntPtr acLoad(IntPtr iptStream);

        /* Saves a ShapeCollection object directly from an object stream */
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true)]
        private static extern int acSave(IntPtr iptAC, IntPtr iptStream);

        /// <summary>
        /// Every public constructor throws rather than leave a zero pointer, so ptr is nonzero for
        /// any object they return.
        /// </summary>
        public RegionCollection(PageInstance pi) {
            ownsdata = true;
            this.ptr = piLoadAreaCollection(pi.ptr);
            if (this.ptr == IntPtr.Zero) {
                throw new AFPException("Object Construction Failed");
            }
        }

        public RegionCollection(PageTemplate pt) {
            ownsdata = true;
            this.ptr = ptLoadAreaCollection(pt.ptr);
            if (this.ptr == IntPtr.Zero) {
                throw new AFPException("Object Construction Failed");
            }

        }

        public RegionCollection() {
            ownsdata = true;
            this.ptr = acCreate();
            if (this.ptr == IntPtr.Zero) {
                throw new AFPException("Object Construction Failed");
            }
        }

        public RegionCollection(RegionCollection ac) {
            ownsdata = true;
            this.ptr = acCreateCopy(ac.ptr);
            if (this.ptr == IntPtr.Zero) {
                throw new AFPException("Object Construction Failed");
            }
        }

        /// <summary>
        /// ownsdata is cleared first so that a later Dispose or the finalizer does not call
        /// acDestroy a second time.
        /// </summary>
        public void Destroy() {
            ownsdata = false;
            acDestroy(ref ptr);
        }

        /// <summary>
        /// The source gives up ownership before the call. Per the native comment, the merged data
        /// is deleted with the target, so disposing the source must not free it.
        /// </summary>
        public void Merge(RegionCollection acsource) {
            acsource.ownsdata = false;
            acMerge(ptr, ref acsource.ptr);
        }

        /// <summary>
        /// Per the native comment, the collection takes control of the shape's data. shape.ptr is
        /// passed by ref so the native side can change the caller's handle.
        /// </summary>
        public bool AddShape(Shape shape, long id) {
            bool res = acAddShape(ptr, ref shape.ptr, id);
            return res;
        }

        /// <summary>
        /// The Shape is built with the flag true because control of the removed shape returns to
        /// the caller. If no shape has that id, the native call returns NULL and the Shape wraps a
        /// zero pointer.
        /// </summary>
        public Shape RemoveShape(long shapeid) {
            Shape res=new Shape(acRemoveShape(ptr, shapeid),true);
            return res;
        }

        /// <summary>
        /// The Shape is built without the flag because ownership stays with the collection. Per the
        /// native comment, it must not be destroyed.
        /// </summary>
        public Shape GetReferenceToShape(long id) {
            Shape res = new Shape(acGetReferenceToShape(ptr, id));
            return res;
        }

        public int GetMemSize() {
            int res = acGetMemSize(ptr);
            return res;
        }

        public int GetNumberOfShapes() {
            int res = acGetNumberOfShapes(ptr);
            return res;
        }

        public int GetSize() {
            int res = acGetSize(ptr);
            return res;
        }

        /// <summary>
        /// Both out arrays always have length maxintersects, but only the first entries, up to the
        /// returned count, are filled by acIntersect. AllocHGlobal does not zero memory, so the
        /// remaining entries hold leftover bytes.
        /// </summary>
        public int Intersect(Shape shape, out long[] shapeids, out int[] intersectiontypes, int maxintersects) {
            // Buffers are sized for the cap. For example, maxintersects 16 gives 16 * 8 = 128
            // bytes of ids and 16 * 4 = 64 bytes of types.
            IntPtr iptShapeIds = Marshal.AllocHGlobal(sizeof(long) * maxintersects);
            IntPtr optIntersectionTypes = Marshal.AllocHGlobal(sizeof(int) * maxintersects);
            int res = acIntersect(ptr, shape.ptr, iptShapeIds, optIntersectionTypes, maxintersects);
            shapeids = new long[maxintersects]; intersectiontypes = new int[maxintersects];
            // Results must be copied out before FreeHGlobal below, which invalidates both buffers.
            Marshal.Copy(iptShapeIds, shapeids, 0, maxintersects);
            Marshal.Copy(optIntersectionTypes, intersectiontypes, 0, maxintersects);
            Marshal.FreeHGlobal(iptShapeIds);
            Marshal.FreeHGlobal(optIntersectionTypes);
            return res;
        }

        public long GetMinId() {
            long res = acGetMinId(ptr);
            return res;
        }

        public long GetMaxId() {
            long res = acGetMaxId(ptr);
            return res;
        }

        public bool Translate(int ildx, int ildy) {
            bool res = acTranslate(ptr, ildx, ildy);
            return res;
        }

        public bool Scale(ushort origox, ushort origoy, int ilsx, int ilsy) {
            bool res = acScale(ptr, origox, origoy, ilsx, ilsy);
            return res;
        }

        /// <summary>
        /// trans is marshalled In and Out, so the native side may write back into the caller's
        /// array.
        /// </summary>
        public bool Transform(ushort origox, ushort origoy, int[] trans) {
            bool res = acTransform(ptr, origox, origoy, trans);
            return res;
        }

        public RegionCollection(InputStream stream) {
            ownsdata = true;
            this.ptr = acLoad(stream.ptr);
            if (this.ptr == IntPtr.Zero) {
                throw new AFPException("Object Construction Failed");
            }
        }

        public int Save(OutputStream stream) {
            int res = acSave(ptr, stream.ptr);
            return res;

        }
        
        /// <summary>
        /// Wraps a pointer owned elsewhere. Dispose and the finalizer will never free it.
        /// </summary>
        internal RegionCollection(IntPtr p) {
            ownsdata = false;
            ptr = p;
        }

        internal RegionCollection(IntPtr p, bool ownsdata) {
            this.ownsdata = ownsdata;
            ptr = p;
        }
        #region IDisposable Members
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposing) {
            // ownsdata is cleared before acDestroy, so repeated Dispose calls, or the finalizer
            // running after Dispose, free the native collection only once.
            if (ownsdata && ptr != IntPtr.Zero)
            {
                ownsdata = false;
                acDestroy(ref ptr);
            }
        }
        /// <summary>
        /// Frees owned native memory if Dispose was never called.
        /// </summary>
        ~RegionCollection() {
            Dispose(false);
        }
        #endregion
        #region IEnumerable Members

        /// <summary>
        /// Each call creates a fresh RegionIterator, so separate foreach loops do not share
        /// position.
        /// </summary>
        public IEnumerator GetEnumerator() {
            return new RegionEnumerator(this);
        }
        #endregion
    }
}
