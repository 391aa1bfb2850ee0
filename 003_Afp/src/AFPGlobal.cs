/*
 * Declares the cdecl callback signatures that native code calls into managed code with: an
 * assertion-failure handler taking expression, file and line, and read, write, seek and close
 * callbacks for streams. Each stream callback receives back an opaque handle as IntPtr.
 */
using System;

namespace Quabenor.DesktopSDK.AFP
{
	/// <summary>
	/// Cdecl means the caller cleans the stack. A delegate passed to native code must stay
	/// referenced from managed code for as long as native code may call it, or the garbage
	/// collector can reclaim it.
	/// </summary>
	[System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
	public delegate void aAssertionFailedHandler(string izExpr, string izFile, int ilLine);


	/// <summary>
	/// As defined in afpcore.h
	/// </summary>
	[System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
	unsafe public delegate int LSReadFunc(IntPtr buffer, int bufferSize, IntPtr readHandle);

	/// <summary>
	/// As defined in afpcore.h
	/// </summary>
	[System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
	unsafe public delegate int LSWriteFunc(IntPtr buffer, int dataSize, IntPtr writeHandle);

	/// <summary>
	/// As defined in afpcore.h
	/// </summary>
	[System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
	unsafe public delegate int LSSeekFunc( int offset, int lOrigin, IntPtr readHandle);

	/// <summary>
	/// As defined in afpcore.h
	/// </summary>
	[System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
	unsafe public delegate void InputStreamCloseFunc(ref IntPtr ipptStream);

	/// <summary>
	/// The stream is passed by ref, so the callee can overwrite the caller's pointer variable.
	/// </summary>
	[System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
	unsafe public delegate void OutputStreamCloseFunc(ref IntPtr ipptStream);

}
