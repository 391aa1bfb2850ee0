/*
 * Wraps a native ellipse shape built from four integer bounds and lets it be used as a Shape.
 * Converting to Shape hands the base shape handle and the ownership flag to a new Shape. It then
 * disposes the Ellipse without releasing anything. An owning Ellipse is freed by wrapping its base
 * handle in a temporary owning Shape and disposing that.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Quabenor.DesktopSDK.AFP {
    public class Ellipse : AFPObject, IDisposable
    {
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern System.IntPtr shpCreateEllipse(int ilLeft, int ilTop, int ilRight, int ilBottom);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern System.IntPtr shpGetSuperForEllipse(System.IntPtr iptShape);

        public Ellipse(int left, int top, int right, int bottom)
        {
            ownsdata = true;
            this.ptr = shpCreateEllipse(left, top, right, bottom);
            if(ptr==System.IntPtr.Zero)
            {
                throw new AFPException("Object Construction Failed");
            }
        }

        public static implicit operator Shape(Ellipse i)
        {
            var retval = new Shape(shpGetSuperForEllipse(i.ptr), i.ownsdata);
            // Ownership moves to the returned Shape, so clearing the flag first makes the
            // following Dispose only suppress finalization; the Ellipse keeps its ptr but no
            // longer owns it.
            i.ownsdata = false;
            i.Dispose();
            return retval;
        }


        internal Ellipse(System.IntPtr p)
        {
            ownsdata = false;
            this.ptr = p;
        }
        internal Ellipse(System.IntPtr p, bool ownsdata)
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
                new Shape(shpGetSuperForEllipse(ptr), true).Dispose();
            }
        }

        ~Ellipse()
        {
            Dispose(false);
        }
    }
}
