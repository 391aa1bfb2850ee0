/*
 * Wraps native RGB and CMYK color handles in managed objects that share one ownership rule:
 * ownsdata decides whether disposing the wrapper releases the native color. A public constructor
 * creates the color natively, takes ownership and throws AFPException when the handle comes back
 * zero, while the internal constructors wrap an existing handle, by default without ownership.
 * Converting either color to GfxElement hands ownership to the new GfxElement and leaves the color
 * wrapper holding nothing to free. Release goes through the color's GfxElement view, so the native
 * color is freed by GfxElement's own disposal.
 */
using System;
using System.Runtime.InteropServices;

namespace Quabenor.DesktopSDK.AFP
{
 public class GfxRGBColor : AFPObject, IDisposable
 {
#region constants
#endregion
#region DLL imports
  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern IntPtr gfxeCreateRGBColor(float ifRed, float ifGreen, float ifBlue);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern IntPtr gfxeGetSuperForRGBColor(IntPtr iptElement);

#endregion
#region constructors

  /// <summary>
  /// Component values go to native code exactly as given; no range is checked here.
  /// </summary>
  public GfxRGBColor(float red, float green, float blue)
  {
   ownsdata = true;
   ptr = gfxeCreateRGBColor(red, green, blue);
   if( ptr == IntPtr.Zero )
   {
    throw new AFPException("Object Construction Failed");
   }
  }

#endregion
#region conversion operators
  /// <summary>
  /// Ownership moves instead of being shared: the GfxElement takes i.ownsdata, then the flag is
  /// cleared so the Dispose call below frees nothing. The same native object stays reachable
  /// through i, but only the GfxElement releases it.
  /// </summary>
  public static implicit operator GfxElement(GfxRGBColor i)
  {
   GfxElement result = new GfxElement(gfxeGetSuperForRGBColor(i.ptr), i.ownsdata);
   i.ownsdata = false;
   i.Dispose();
   return result;
  }
#endregion
#region invisible constructors
  internal GfxRGBColor(IntPtr p)
  {
   ownsdata = false;
   ptr = p;
  }

  internal GfxRGBColor(IntPtr p, bool ownsdata)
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
  /// The disposing flag is not read, so Dispose and the finalizer run the same release. Clearing
  /// ownsdata first turns any second call into a no-op.
  /// </summary>
  private void Dispose(bool disposing)
  {
   if( ownsdata && ptr != IntPtr.Zero )
   {
    ownsdata = false;
    // The temporary GfxElement is created owning, so its Dispose frees the object behind the super
    // handle.
    new GfxElement(gfxeGetSuperForRGBColor(ptr), true).Dispose();
   }
  }

  ~GfxRGBColor()
  {
   Dispose(false);
  }
#endregion
 }
 public class GfxCMYKColor : AFPObject, IDisposable
 {
#region constants
#endregion
#region DLL imports
  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern IntPtr gfxeCreateCMYKColor(float ifC, float ifM, float ifY, float ifK);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern IntPtr gfxeGetSuperForCMYKColor(IntPtr iptElement);

#endregion
#region constructors

  public GfxCMYKColor(float c, float m, float y, float k)
  {
   ownsdata = true;
   ptr = gfxeCreateCMYKColor(c, m, y, k);
   if( ptr == IntPtr.Zero )
   {
    throw new AFPException("Object Construction Failed");
   }
  }

#endregion
#region conversion operators
  /// <summary>
  /// Same hand-over as the RGB conversion: the GfxElement gets the ownership flag and this wrapper
  /// is left inert.
  /// </summary>
  public static implicit operator GfxElement(GfxCMYKColor i)
  {
   GfxElement result = new GfxElement(gfxeGetSuperForCMYKColor(i.ptr), i.ownsdata);
   i.ownsdata = false;
   i.Dispose();
   return result;
  }
#endregion
#region invisible constructors
  internal GfxCMYKColor(IntPtr p)
  {
   ownsdata = false;
   ptr = p;
  }

  internal GfxCMYKColor(IntPtr p, bool ownsdata)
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
  /// Mirrors the RGB release, reaching the native color through its GfxElement view with a
  /// temporary owning wrapper.
  /// </summary>
  private void Dispose(bool disposing)
  {
   if( ownsdata && ptr != IntPtr.Zero )
   {
    ownsdata = false;
    new GfxElement(gfxeGetSuperForCMYKColor(ptr), true).Dispose();
   }
  }

  ~GfxCMYKColor()
  {
   Dispose(false);
  }
#endregion
 }
}
