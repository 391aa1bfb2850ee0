/*
 * Wraps a native input stream that can be opened from a file context and path, from an LSFile or
 * from a plain file name, or built from managed read and close callbacks. Every public constructor
 * takes ownership and throws AFPException when the native call returns a zero handle. The methods
 * forward the handle to native calls, and ConvertToCurrentVersion also passes a License's handle
 * by reference so native code can replace it. Dispose and the finalizer close the stream only
 * while ownsdata is set, and they clear it first so this path closes the stream at most once.
 */
using System;
using System.Runtime.InteropServices;

namespace Quabenor.DesktopSDK.AFP
{
 public class InputStream : AFPObject, IDisposable
 {
#region constants
#endregion
#region DLL imports
  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern IntPtr affcOpenInputStream(IntPtr iptAFFC, [MarshalAs(UnmanagedType.LPStr)] string izPath);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern IntPtr fileOpenInputStream(IntPtr iptFile);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern IntPtr stdFileOpenInputStream([MarshalAs(UnmanagedType.LPStr)] string izFileName);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern IntPtr istrCreate(
   [MarshalAs(UnmanagedType.FunctionPtr)] LSReadFunc ipReadFunc,
   IntPtr ipContext,
   [MarshalAs(UnmanagedType.FunctionPtr)] InputStreamCloseFunc ipClose);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern void istrClose(ref IntPtr ipptStream);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern LSReadFunc istrGetReadFunc(IntPtr iptStream);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern IntPtr istrGetContext(IntPtr iptStream);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern Int32 istrRead(IntPtr iptStream, byte[] ozBuffer, Int32 ilBufferLength);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern Int32 licConvertToCurrentVersion(IntPtr iptStream, ref IntPtr otppLicense);

#endregion
#region constructors

  public InputStream(AFFileContext affc, string path)
  {
   ownsdata = true;
   ptr = affcOpenInputStream(affc.ptr, path);
   if( ptr == IntPtr.Zero )
   {
    throw new AFPException("Object Construction Failed");
   }
  }

  public InputStream(LSFile file)
  {
   ownsdata = true;
   ptr = fileOpenInputStream(file.ptr);
   if( ptr == IntPtr.Zero )
   {
    throw new AFPException("Object Construction Failed");
   }
  }

  public InputStream(string filename)
  {
   ownsdata = true;
   ptr = stdFileOpenInputStream(filename);
   if( ptr == IntPtr.Zero )
   {
    throw new AFPException("Object Construction Failed");
   }
  }

  /// <summary>
  /// Keeping the delegates in this field keeps them reachable, because a function pointer
  /// marshalled from a delegate stops being valid once the delegate is garbage-collected.
  /// </summary>
  private Delegate[] callbacks; // native code calls them until the stream is closed
  /// <summary>
  /// context is handed to native code unchanged; nothing in this class reads or frees it.
  /// </summary>
  public InputStream(LSReadFunc readfunc, IntPtr context, InputStreamCloseFunc close)
  {
   ownsdata = true;
   callbacks = new Delegate[] { readfunc, close };
   ptr = istrCreate(readfunc, context, close);
   if( ptr == IntPtr.Zero )
   {
    throw new AFPException("Object Construction Failed");
   }
  }

#endregion
#region methods

  /// <summary>
  /// ptr is passed by reference so the native close can overwrite the field; ownsdata is left as it
  /// is.
  /// </summary>
  public void Close()
  {
   istrClose(ref ptr);
  }

  /// <summary>
  /// The native function pointer comes back marshalled as an LSReadFunc delegate.
  /// </summary>
  public LSReadFunc GetReadFunc()
  {
    LSReadFunc _result = istrGetReadFunc(ptr);
    return _result;
  }

  public IntPtr GetContext()
  {
    IntPtr _result = istrGetContext(ptr);
    return _result;
  }

  /// <summary>
  /// The array goes to native code directly and bufferlength separately. Nothing here checks that
  /// bufferlength fits within buffer.Length, so the caller has to keep it inside the array. The
  /// native count is returned untouched.
  /// </summary>
  public Int32 Read(
   byte[] buffer,
   Int32 bufferlength)
  {
    Int32 _result = istrRead(ptr, buffer, bufferlength);
    return _result;
  }

  /// <summary>
  /// license.ptr goes by reference, so the License object may end up holding a different handle
  /// while keeping its own ownsdata flag.
  /// </summary>
  public Int32 ConvertToCurrentVersion(
   License license)
  {
    Int32 _result = licConvertToCurrentVersion(ptr, ref license.ptr);
    return _result;
  }

#endregion
#region invisible constructors
  /// <summary>
  /// Non-owning wrap: disposing this object never closes the stream.
  /// </summary>
  internal InputStream(IntPtr p)
  {
   ownsdata = false;
   ptr = p;
  }

  internal InputStream(IntPtr p, bool ownsdata)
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
  /// disposing is not read; the close is identical from Dispose and from the finalizer.
  /// </summary>
  private void Dispose(bool disposing)
  {
   if( ownsdata && ptr != IntPtr.Zero )
   {
    ownsdata = false;
    istrClose(ref ptr);
   }
  }

  ~InputStream()
  {
   Dispose(false);
  }
#endregion
 }
}
