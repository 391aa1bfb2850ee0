/*
 * Wraps a native region handed out by other code, since it has only internal constructors, and
 * reads its shape through arGetShape.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace Quabenor.DesktopSDK.AFP
{
 public class Region : AFPObject, IDisposable
 {
#region constants
#endregion
#region DLL imports
  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern Int32 arGetShape(IntPtr iptRegion, ref IntPtr opptShape);

#endregion
#region methods

  /// <summary>
  /// A non-owning Shape with a zero handle gets the native result written into its ptr field, and a
  /// negative status returns null instead.
  /// </summary>
  public Shape GetShape()
  {
   Shape opShapePointer = new Shape(IntPtr.Zero);
    Int32 _result = arGetShape(ptr, ref opShapePointer.ptr);
   if (_result < 0) return null;
   else return opShapePointer;
  }

  /// <summary>
  /// Overwrites shape.ptr in the caller's Shape without touching its ownsdata and returns the
  /// native status; shape must not be null.
  /// </summary>
  public Int32 GetShape(
   ref Shape shape)
  {
    Int32 _result = arGetShape(ptr, ref shape.ptr);
    return _result;
  }

#endregion
#region invisible constructors
  internal Region(IntPtr p)
  {
   ownsdata = false;
   ptr = p;
  }

  internal Region(IntPtr p, bool ownsdata)
  {
   this.ownsdata = ownsdata;
   ptr = p;
  }
#endregion
#region disposal
  public void Dispose()
  {
   Dispose(true);
   GC.SuppressFinalize(this);
  }

  private void Dispose(bool disposing)
  {
   if( ownsdata && ptr != IntPtr.Zero )
   {
    ownsdata = false;
   }
  }

  ~Region()
  {
   Dispose(false);
  }
#endregion
 }
}
