/*
 * Wraps a native polygon shape sized by a vertex count and lets it be used as a Shape. The
 * implicit conversion hands the base shape handle and the ownership flag to a new Shape, then
 * disposes this wrapper with ownership already cleared. An owning Polygon is freed through a
 * temporary owning Shape built on its base handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Quabenor.DesktopSDK.AFP {
    public class Polygon : AFPObject, IDisposable
    {
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern System.IntPtr shpCreatePolygon(int ilNumvertices);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern System.IntPtr shpGetSuperForPolygon(System.IntPtr iptShape);

        public Polygon(int numvertices)
        {
            ownsdata = true;
            this.ptr = shpCreatePolygon(numvertices);
            if(ptr==System.IntPtr.Zero)
            {
                throw new AFPException("Object Construction Failed");
            }
        }

        public static implicit operator Shape(Polygon i)
        {
            var retval = new Shape(shpGetSuperForPolygon(i.ptr), i.ownsdata);
            // After conversion the Polygon keeps its ptr but no longer owns it, so only the
            // returned Shape can release the handle.
            i.ownsdata = false;
            i.Dispose();
            return retval;
        }


        internal Polygon(System.IntPtr p)
        {
            ownsdata = false;
            this.ptr = p;
        }
        internal Polygon(System.IntPtr p, bool ownsdata)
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
                new Shape(shpGetSuperForPolygon(ptr), true).Dispose();
            }
        }

        ~Polygon()
        {
            Dispose(false);
        }
    }
}
