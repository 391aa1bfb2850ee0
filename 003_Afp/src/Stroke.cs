/*
 * Wraps a native stroke shape obtained in one of three ways: from a RegionCollection handle,
 * loaded from a StrokeStream along with a start time, or allocated from a vertex count and a
 * vertex-type byte. Each public constructor owns the result and throws AFPException on a zero
 * handle. Conversion to Shape passes the base handle and the ownership flag to a new Shape. An
 * owning Stroke is freed through a temporary owning Shape built on that base handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Quabenor.DesktopSDK.AFP {
    public class Stroke : AFPObject, IDisposable
    {
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern System.IntPtr acCreateStrokeFromPointCollection(System.IntPtr iptAC);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern System.IntPtr stcLoadStroke(System.IntPtr iptSS, out long ollStartTime);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern System.IntPtr shpCreateStroke(int ilNumvertices, byte iubVertexType);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern System.IntPtr shpGetSuperForStroke(System.IntPtr iptShape);

        public Stroke(RegionCollection ac)
        {
            ownsdata = true;
            this.ptr = acCreateStrokeFromPointCollection(ac.ptr);
            if(ptr==System.IntPtr.Zero)
            {
                throw new AFPException("Object Construction Failed");
            }
        }

        public Stroke(StrokeStream ss, out long starttime)
        {
            ownsdata = true;
            // starttime is filled by the native loader, but a zero handle throws, so the caller
            // gets no usable start time on failure.
            this.ptr = stcLoadStroke(ss.ptr, out starttime);
            if(ptr==System.IntPtr.Zero)
            {
                throw new AFPException("Object Construction Failed");
            }
        }

        public Stroke(int numvertices, byte vertextype)
        {
            ownsdata = true;
            this.ptr = shpCreateStroke(numvertices, vertextype);
            if(ptr==System.IntPtr.Zero)
            {
                throw new AFPException("Object Construction Failed");
            }
        }

        public static implicit operator Shape(Stroke i)
        {
            var retval = new Shape(shpGetSuperForStroke(i.ptr), i.ownsdata);
            // Clearing the flag before Dispose leaves only the returned Shape owning the handle; a
            // non-owning Stroke yields a non-owning Shape.
            i.ownsdata = false;
            i.Dispose();
            return retval;
        }


        internal Stroke(System.IntPtr p)
        {
            ownsdata = false;
            this.ptr = p;
        }
        internal Stroke(System.IntPtr p, bool ownsdata)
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
                // Release goes through the Shape base handle, the same handle the conversion to
                // Shape hands over, rather than through a stroke-specific destroy call.
                new Shape(shpGetSuperForStroke(ptr), true).Dispose();
            }
        }

        ~Stroke()
        {
            Dispose(false);
        }
    }
}
