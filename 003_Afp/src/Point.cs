using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace Quabenor.DesktopSDK.AFP {
    /// <summary>
    /// The point class.   This is used in constructing a region
    /// </summary>
    public class Point : AFPObject, IDisposable {
        // void * acCreateCenterOfMass(void * iptAC)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern IntPtr acCreateCenterOfMass(IntPtr iptAC);
        // void * shpCreatePoint(int ilX, int ilY)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern IntPtr shpCreatePoint(int ilX, int ilY);
        // void * shpCreatePointXYFD(int ilX, int ilY, unsigned char iubF, unsigned char iubD)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern IntPtr shpCreatePointXYFD(int ilX, int ilY, byte iubF, byte iubD);
        // void * shpGetSuperForPoint(void * iptShape)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern IntPtr shpGetSuperForPoint(IntPtr iptShape);
        // void * shpCreateCenterOfMass(void * iptShape)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern IntPtr shpCreateCenterOfMass(IntPtr iptShape);

       
	   /// <summary>
	   /// Builds a new point at the centre of mass of the region collection. The new native object
	   /// belongs to this wrapper, and a zero result from the native call throws.
	   /// </summary>
	   public Point(RegionCollection ac) {
            ownsdata = true;
	    	ptr = acCreateCenterOfMass(ac.ptr);
            if (ptr == IntPtr.Zero) {
                throw new AFPException("Object Construction Failed");
            }
        }

	   /// <summary>
	   /// Instantiates a new instance of the Point.
	   /// </summary>
	   public Point(int x, int y) {
            ownsdata = true;
            ptr = shpCreatePoint(x, y);
            if (ptr == IntPtr.Zero) {
                throw new AFPException("Object Construction Failed");
            }
        }

       /// <summary>
       /// Instantiates a new instance of the Point.
       /// </summary>
        public Point(int x, int y, byte f, byte d) {
            ownsdata = true;
            ptr = shpCreatePointXYFD(x, y, f, d);
            if (ptr == IntPtr.Zero) {
                throw new AFPException("Object Construction Failed");
            }
        }

        /// <summary>
        /// Enables assignment of an object of this type to an object of the Shape class.
        /// </summary>
        public static implicit operator Shape(Point i) {
            // Hands ownership to the returned Shape. ownsdata is cleared before Dispose, so the
            // Dispose call frees nothing. The Point must not be used as an owner afterwards.
            Shape ret = new Shape(shpGetSuperForPoint(i.ptr), i.ownsdata);
            i.ownsdata = false;
            i.Dispose();
            return ret;
        }

	   public Point (Shape shape) {
            ownsdata = true;
	    	ptr = shpCreateCenterOfMass(shape.ptr);
            if (ptr == IntPtr.Zero) {
                throw new AFPException("Object Construction Failed");
            }
	   }

	   /// <summary>
	   /// Initializes a new instance of the Point object.
	   /// </summary>
	   internal Point(IntPtr p) {
            // Non-owning wrapper: Dispose and the finalizer never free this pointer.
            this.ownsdata = false;
            this.ptr = p;
        }
        /// <summary>
        /// Initializes a new instance of the Point object.
        /// </summary>
        internal Point(IntPtr p, bool ownsdata) {
            this.ownsdata = ownsdata;
            this.ptr = p;
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// ownsdata is cleared first, so a second Dispose or the finalizer does nothing.
        /// </summary>
        private void Dispose(bool disposing) {
            if (ownsdata && (ptr != IntPtr.Zero)) {
                this.ownsdata = false;
                // The point is freed through its Shape view: a temporary owning Shape is disposed,
                // which calls shpDestroy.
                new Shape(shpGetSuperForPoint(ptr), true).Dispose();
            }
        }

        ~Point() {
            Dispose(false);
        }
    }
}
