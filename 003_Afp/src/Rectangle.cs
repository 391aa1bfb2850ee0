/*
 * Wraps a native rectangle shape, created from explicit edges, as the bounding box of a
 * RegionCollection, or as the bounding box of a Shape. IncreaseBB and IncreaseBBwithBB change the
 * native box in place through its handle. Converting to Shape hands ownership to the new Shape
 * wrapper. Disposal frees the rectangle through a temporary owning Shape, so the Shape side holds
 * the release path.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace Quabenor.DesktopSDK.AFP
{
 /// <summary>
 /// Inside this namespace the name Rectangle resolves to this class, not System.Drawing.Rectangle,
 /// because types of the enclosing namespace are found before using-directive imports.
 /// </summary>
 public class Rectangle : AFPObject, IDisposable
 {
#region constants
#endregion
#region DLL imports
  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern IntPtr acCreateBoundingBox(IntPtr iptAC);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern IntPtr shpCreateRectangle(Int32 ilLeft, Int32 ilTop, Int32 ilRight, Int32 ilBottom);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern IntPtr shpCreateBoundingBox(IntPtr iptShape);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern void shpIncreaseBB(IntPtr ioptBoundingBox, Int32 x, Int32 y);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern void shpIncreaseBBwithBB(IntPtr ioptBoundingBox, IntPtr iptBB);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern IntPtr shpGetSuperForRectangle(IntPtr iptShape);

#endregion
#region constructors

  public Rectangle(RegionCollection ac)
  {
   ownsdata = true;
   ptr = acCreateBoundingBox(ac.ptr);
   if( ptr == IntPtr.Zero )
   {
    throw new AFPException("Object Construction Failed");
   }
  }

  /// <summary>
  /// The edges go to native code as given; nothing here checks that left is below right or that top
  /// and bottom are in order.
  /// </summary>
  public Rectangle(Int32 left, Int32 top, Int32 right, Int32 bottom)
  {
   ownsdata = true;
   ptr = shpCreateRectangle(left, top, right, bottom);
   if( ptr == IntPtr.Zero )
   {
    throw new AFPException("Object Construction Failed");
   }
  }

  public Rectangle(Shape shape)
  {
   ownsdata = true;
   ptr = shpCreateBoundingBox(shape.ptr);
   if( ptr == IntPtr.Zero )
   {
    throw new AFPException("Object Construction Failed");
   }
  }

#endregion
#region methods

  public void IncreaseBB(Int32 x, Int32 y)
  {
   shpIncreaseBB(ptr, x, y);
  }

  /// <summary>
  /// bb is only read through its handle; its ownership is unchanged.
  /// </summary>
  public void IncreaseBBwithBB(Rectangle bb)
  {
   shpIncreaseBBwithBB(ptr, bb.ptr);
  }

#endregion
#region conversion operators
  /// <summary>
  /// ownsdata moves to the Shape and is cleared here, so the Dispose call that follows frees
  /// nothing.
  /// </summary>
  public static implicit operator Shape(Rectangle i)
  {
   Shape result = new Shape(shpGetSuperForRectangle(i.ptr), i.ownsdata);
   i.ownsdata = false;
   i.Dispose();
   return result;
  }
#endregion
#region invisible constructors
  internal Rectangle(IntPtr p)
  {
   ownsdata = false;
   ptr = p;
  }

  internal Rectangle(IntPtr p, bool ownsdata)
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

  /// <summary>
  /// The temporary Shape is created owning, so its Dispose frees the rectangle through its super
  /// handle.
  /// </summary>
  private void Dispose(bool disposing)
  {
   if( ownsdata && ptr != IntPtr.Zero )
   {
    ownsdata = false;
    new Shape(shpGetSuperForRectangle(ptr), true).Dispose();
   }
  }

  ~Rectangle()
  {
   Dispose(false);
  }
#endregion
 }
}
