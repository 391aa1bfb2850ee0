using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Drawing;

namespace Quabenor.DesktopSDK.AFP
{
    public class Shape : AFPObject, IDisposable
    {
        #region Util
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern bool docUtilCreateTransposedShape(IntPtr iptShape, IntPtr iptGfxCo,
            IntPtr iptAC, int ilMargin, ref IntPtr opptShape);

        /// <summary>
        /// <para>Create a copy of the shape transformed as if  its underlying raster bit
        /// image was transposed in C2BPP config. This shape is defined by its vertices.
        /// They are all transformed through the following transformation:
        /// Vt.x = Vo.y and Vt.y = Ws - Vo.x where Ws = Width of the shape</para>
        /// Return value :
        /// <para>true if transposed successfully or no action required.</para>
        /// <para>false if error occurred</para>
        /// </summary>
        /// <param name="gfxco">containing the image data within the shape.</param>
        /// <param name="ac">alpha collection for later use</param>
        /// <param name="margin">pixel to expand the transposed shapes.</param>
        /// <param name="shape"></param>
        /// <returns>true if transposed successfully or no action required. false if error
        /// occured.</returns>
        public bool UtilCreateTransposedShape(GraphicsCollection gfxco,
            RegionCollection ac, int margin, Shape shape)
        {
            // shape.ptr goes by ref, so the native call can replace it with the transposed copy.
            // The old pointer is kept to tell whether it was replaced.
            IntPtr old = shape.ptr;
            bool success = docUtilCreateTransposedShape(ptr, gfxco.ptr, ac.ptr, margin, ref shape.ptr);
            // An unchanged pointer means nothing was replaced, so nothing is freed and ownership
            // stays as it was. On failure the ownership flags are also left alone.
            if (success && shape.ptr != old)
            {
                // the shape now holds the transposed copy: free what it held before
                if (shape.ownsdata) shpDestroy(ref old);
                // The wrapper now owns the new copy even if it held a borrowed pointer before.
                shape.ownsdata = true;
            }
            return success;
        }

        #endregion // Util

        #region Creation/Move/Copy/Destroy

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr shpCreateCopy(IntPtr iptShape);

        // exceptions: Object Construction Failed
        public Shape(Shape shape)
        {
            ownsdata = true;
            ptr = shpCreateCopy(shape.ptr);
            if (ptr == IntPtr.Zero)
            {
                throw (new AFPException("Object Construction Failed"));
            }
        }

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern void shpDestroy(ref IntPtr iopptShape);
        /// <summary>
        /// ownsdata is cleared first, so Dispose and the finalizer do not destroy again. ptr goes
        /// by ref, so the native call can update the field.
        /// </summary>
        public void Destroy()
        {
            ownsdata = false;
            shpDestroy(ref ptr);
        }

        #endregion // Creation/Move/Copy/Destroy

        // Methods ***********************************************************

        #region Memory Management

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int shpGetMemSize(IntPtr iptShape);
        public int GetMemSize()
        {
            int val = shpGetMemSize(ptr);
            return val;
        }

        #endregion // Memory Management

        #region Geometric Transform

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern bool shpTranslate(IntPtr iptShape, int ildx, int ildy);
        /// <summary>
        /// Translate all shapes with (ildx, ildy).
        /// Return value :
        /// <param></param>Success (bool)
        /// <para>true  - success</para>
        /// <para>false - fail</para>
        /// </summary>
        /// <param name="ildx">translate distance x</param>
        /// <param name="ildy">translate distance y</param>
        /// <returns>true if success, false if failed</returns>
        public bool Translate(int ildx, int ildy)
        {
            bool success = shpTranslate(ptr, ildx, ildy);
            return success;
        }

        /// <summary>
        /// The ratios are fixed point with 10 fractional bits. For example, 1024 keeps the size,
        /// 512 halves it and -1024 mirrors.
        /// </summary>
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern bool shpScale(IntPtr ipptShape, ushort iusOrigoX,
            ushort iusOrigoY, int ilsx, int ilsy);

        /// <summary>
        /// Scale the shape with given center position and ratio. All points are
        /// set to suitable position after the scaling, and maintain the geometric
        /// relation.
        /// Return value :
        /// <para>Success(bool)</para>
        /// <para>true  - success</para>
        /// <para>false - Failed</para>
        /// </summary>
        /// <param name="origox">x coordinate of center</param>
        /// <param name="origoy">y coordinate of center</param>
        /// <param name="ilsx">2^10 times the ratio of x, -1*2^10 &lt;= ratio &lt;= 1*2^10</param>
        /// <param name="ilsy">2^10 times the ratio of y, -1*2^10 &lt;= ratio &lt;= 1*2^10</param>
        /// <returns>true if succeeds, false if failed.</returns>
        public bool Scale(ushort origox, ushort origoy, int ilsx, int ilsy)
        {
            bool success = shpScale(ptr, origox, origoy, ilsx, ilsy);
            return success;
        }

        /// <summary>
        /// The array is marshalled [In, Out], so the native call can write back into the caller's
        /// array.
        /// </summary>
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern bool shpTransform(IntPtr ipptShape, ushort iusOrigoX,
            ushort iusOrigoY, [In, Out] int[] iaTrans);
        /// <summary>
        /// <para>Transform all points in a linesegment with (x,y) relative to the
        /// point  (imaxi,imaxj), using transform.</para>
        /// <para> | cos R  -sin R  0 | | x |   | imaxi |   | tx |</para>
        /// <para> | sin R   cos R  0 |*| y | + | imaxj | + | ty |</para>
        /// <para> |   0       0    1 | | 1 |</para>
        /// <para>Return value : success (bool)</para>
        /// <para>true  - success</para>
        /// <para>false - failed</para>
        /// </summary>
        /// <param name="origox">x of origo relative the shape point system</param>
        /// <param name="origoy">y of origo relative the shape point system</param>
        /// <param name="trans">trans[0]=tx, trans[1]=ty, trans[2,3,4,5]=sin cos -sin cos
        /// with 10 bit decimals. For example cos -sin =   1024  0 i.e. no rotation and
        /// zero translation and </param>
        /// <returns>true if success, false if failed</returns>
        public bool Transform(ushort origox, ushort origoy, int[] trans)
        {
            // trans needs at least six entries. The identity is { tx, ty, 0, 1024, 0, 1024 },
            // which gives only a translation by (tx, ty).
            bool success = shpTransform(ptr, origox, origoy, trans);
            return success;
        }
        #endregion // Geometric Transform

        #region Misc

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern void shpFixSquare(IntPtr iptShape);
        /// <summary>
        /// <para>Do adjustment of segment start end and for stroke and polylines first
        /// and fix the square.</para>
        /// <para> First fix the start- end segment To square of shape if type == type_polyline
        /// or type == type_stroke. The width is set to equal to the angle between the
        /// vertices of the middle segment. x and y coordinates is modified so that the
        /// area outside the shape is maintained and the covered area is the same.To get
        /// speed this procedure is approxmiated and is first allowed to be maximum the length
        /// of the middle segment.This adjustment is then compensated be shortening all
        /// vertices (!) coordinates.</para>
        /// </summary>
        public void FixSquare()
        {
            shpFixSquare(ptr);
        }

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern bool shpRemoveVertex(ref IntPtr ipptShape, int ilIndex);
        /// <summary>
        /// Remove the xy vertex pair in given index of a linesegment or stroke.
        /// Return value :
        /// <para></para>Success (bool)
        /// <para>true  - success</para>
        /// <para>false - fail</para>
        /// </summary>
        /// <param name="index">index of vertex 0..max-1</param>
        /// <returns>true if success, false if failed.</returns>
        public bool RemoveVertex(int index)
        {
            // ptr goes by ref because the native call can replace the shape pointer when the
            // vertex count changes. Other wrappers holding the old pointer are not updated.
            bool success = shpRemoveVertex(ref ptr, index);
            return success;
        }

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern bool shpAddVertex(ref IntPtr ipptShape, int ilIndex,
            ushort iusX, ushort iusY);
        /// <summary>
        /// Add the xy vertex pair in given index of a linesegment or stroke.
        /// Return value :
        /// <para>Success (bool)</para>
        /// <para>true  - success</para>
        /// <para>false - Failed</para>
        /// </summary>
        /// <param name="index">index of vertex 0..max-1</param>
        /// <param name="x">x coordinate</param>
        /// <param name="y">y coordinate</param>
        /// <returns>true if success, false if failed.</returns>
        public bool AddVertex(int index, ushort x, ushort y)
        {
            // Same by-ref pointer handling as RemoveVertex.
            bool success = shpAddVertex(ref ptr, index, x, y);
            return success;
        }

        /// <summary>
        /// The count is read once. A shape with no vertices gives an empty array.
        /// </summary>
        public System.Drawing.Point[] GetVertices()
        {
            int vertexCount = GetNbrVertices();
            // System.Drawing.Point is written out in full because inside Shape the simple name
            // Point is the int constant below.
            System.Drawing.Point[] result = new System.Drawing.Point[vertexCount];
            for (int i = 0; i < vertexCount; ++i)
            {
                ushort x, y;
                this.GetXY(i, out x, out y);
                result[i] = new System.Drawing.Point(x, y);
            }
            return result;
        }

        /// <summary>
        /// Write-only. It takes a flat array x0, y0, x1, y1 and so on, so three vertices need six
        /// entries. It only moves existing vertices and never adds or removes any. A null value
        /// throws NullReferenceException at value.Length.
        /// </summary>
        public ushort[] Vertices
        {
            set
            {
                int vertexCount = GetNbrVertices();
                if (vertexCount * 2 != value.Length) throw new ArgumentException("Input array length does not match number of vertices");
                for (int i = 0; i < vertexCount; ++i)
                {
                    this.SetXY(i, value[i * 2], value[i * 2 + 1]);
                }
            }
        }

        #endregion // Misc

        #region Load/Save

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr shpLoad(out long opllID, IntPtr iptStream);
        /// <summary>
        /// <para>Load a shape from a stream</para>
        /// </summary>
        /// <param name="id">AFP object identifier for the loaded shape</param>
        /// <param name="stream">Opened input stream</param>
        public Shape(out long id, InputStream stream)
        {
            ownsdata = true;
            // The loaded shape belongs to this wrapper. id is set by the native call, and a zero
            // result throws.
            ptr = shpLoad(out id, stream.ptr);
            if (ptr == IntPtr.Zero)
            {
                throw (new AFPException("Object Construction Failed"));
            }
        }

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern Int32 shpSave(IntPtr iptShape, long illID, IntPtr iptStream);
        /// <summary>
        /// Save a shape
        /// </summary>
        /// <param name="id">AFP object ID</param>
        /// <param name="stream">Opened output stream</param>
        /// <returns>Number of bytes in the saved shape</returns>
        public Int32 Save(long id, OutputStream stream)
        {
            // Returns the byte count of the saved shape.
            int val = shpSave(ptr, id, stream.ptr);
            return val;
        }
        #endregion // Load/Save

        #region Search Methods

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern Int32 shpIntersect(IntPtr iptShape1, IntPtr iptShape2);
        /// <summary>
        /// <para>Check if two shapes intersect</para>
        /// <para>Return value :</para>
        /// <para>0 = No intersection</para>
        /// <para>1 = Intersection</para>
        /// <para>-1 = Error</para>
        /// </summary>
        /// <param name="shape2"></param>
        /// <returns></returns>
        public Int32 Intersect(Shape shape2)
        {
            // Three results, not a bool: 0 means no intersection, 1 means intersection and -1
            // means error. Do not treat non-zero as true.
            int val = shpIntersect(ptr, shape2.ptr);
            return val;
        }

        #endregion // Search Methods

        #region Property Access Methods

        /// <summary>
        /// Type codes compared against GetTheType. NbrShapeTypes is the count of codes, not a shape
        /// type. Inside Shape these names hide the Point, Rectangle and Polyline classes.
        /// </summary>
        public const int Point = 0;
        public const int Linesegment = 1;
        public const int Rectangle = 2;
        public const int Ellipse = 3;
        public const int Polygon = 4;
        public const int Polyline = 5;
        public const int Stroke = 6;
        public const int NbrShapeTypes = 7;

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern Int32 shpGetType(IntPtr iptShape);

        /// <summary>
        /// Read the type (Linesegment, Rectangle etc.) of a shape
        /// </summary>
        /// <returns></returns>
        public Int32 GetTheType()
        {
            Int32 val = shpGetType(ptr);
            return val;
        }

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern Int32 shpGetNbrVertices(IntPtr iptShape);

        public int GetNbrVertices()
        {
            int val = shpGetNbrVertices(ptr);
            return val;
        }

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern Int32 shpGetSize(IntPtr iptShape);

        public int GetSize()
        {
            int val = shpGetSize(ptr);
            return val;
        }

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern void shpGetXY(IntPtr iptShape, Int32 ilIndex, out ushort opusX,
            out ushort opusY);
        public void GetXY(int index, out ushort x, out ushort y)
        {
            shpGetXY(ptr, index, out x, out y);
        }

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern void shpGetXYF(IntPtr iptShape, Int32 ilIndex, out ushort opusX,
            out ushort opusY, out char opbF);
        /// <summary>
        /// With CharSet.Ansi a char is marshalled as one byte.
        /// </summary>
        public void GetXYF(int index, out ushort x, out ushort y, out char f)
        {
            shpGetXYF(ptr, index, out x, out y, out f);
        }

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern void shpGetXYFD(IntPtr iptShape, Int32 ilIndex, out ushort opusX,
            out ushort opusY, out char opubF, out byte opubD);
        public void GetXYFD(int index, out ushort x, out ushort y, out char f, out byte d)
        {
            shpGetXYFD(ptr, index, out x, out y, out f, out d);
        }

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern void shpSetXY(IntPtr iptShape, Int32 ilIndex, ushort iusX, ushort iusY);
        public void SetXY(int index, ushort x, ushort y)
        {
            shpSetXY(ptr, index, x, y);
        }

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern void shpSetXYF(IntPtr iptShape, Int32 ilIndex, ushort iusX,
            ushort iusY, char ibF);
        public void SetXYF(int index, ushort x, ushort y, char f)
        {
            shpSetXYF(ptr, index, x, y, f);
        }

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern void shpSetXYFD(IntPtr iptShape, Int32 ilIndex, ushort iusX,
            ushort iusY, char ibF, byte iubD);
        public void SetXYFD(int index, ushort x, ushort y, char f, byte d)
        {
            shpSetXYFD(ptr, index, x, y, f, d);
        }

        #endregion // Property Access Methods

        #region Interop
        /// <summary>
        /// Non-owning wrapper: Dispose never calls shpDestroy on this pointer.
        /// </summary>
        internal Shape(IntPtr p)
        {
            ownsdata = false;
            ptr = p;
        }

        internal Shape(IntPtr p, bool ownsdata)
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
        /// ownsdata is cleared before shpDestroy, so a later Dispose or the finalizer does nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (ownsdata && (ptr != IntPtr.Zero))
            {
                ownsdata = false;
                shpDestroy(ref ptr);
            }
        }

        ~Shape()
        {
            Dispose(false);
        }
        #endregion // Destruction

        /// <summary>
        /// A code outside the constants prints "unknown". A type 1 shape with vertices (1,2) and
        /// (3,4) prints Linesegment[(1,2)-(3,4)].
        /// </summary>
        public override string ToString()
        {
            StringBuilder strBuilder = new StringBuilder();
            string typeName = "unknown";
            int type = this.GetTheType();
            if (type == Shape.Point)
            {
                typeName = "Point";
            }
            else if (type == Shape.Linesegment)
            {
                typeName = "Linesegment";
            }
            else if (type == Shape.Rectangle)
            {
                typeName = "Rectangle";
            }
            else if (type == Shape.Ellipse)
            {
                typeName = "Ellipse";
            }
            else if (type == Shape.Polygon)
            {
                typeName = "Polygon";
            }
            else if (type == Shape.Polyline)
            {
                typeName = "Polyline";
            }
            else if (type == Shape.Stroke)
            {
                typeName = "Stroke";
            }
            else if (type == Shape.NbrShapeTypes)
            {
                typeName = "NbrShapeTypes";
            }

            strBuilder.Append(typeName);
            strBuilder.Append("[");
            // The vertex count is read from the native side on every pass and again for the
            // separator test.
            for (int i = 0; i < this.GetNbrVertices(); ++i)
            {
                ushort x = 0, y = 0;
                GetXY(i, out x, out y);
                strBuilder.Append("(" + x + "," + y + ")");
                if (i < this.GetNbrVertices() - 1) strBuilder.Append("-");
            }
            strBuilder.Append("]");
            return strBuilder.ToString();
        }
    };

}
