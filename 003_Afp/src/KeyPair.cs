/*
 * Wraps a native key-pair handle. The public constructor creates and owns it and throws
 * AFPException on IntPtr.Zero. Destroy, Dispose and the finalizer free it through kpDestroy.
 * Internal constructors wrap a pointer with a chosen ownership flag.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Quabenor.DesktopSDK.AFP
{
	public class KeyPair: AFPObject , IDisposable  {

  		[DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
        private static extern IntPtr kpCreate();

		[DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
		private static extern void kpDestroy(ref IntPtr itppKeyPair);

		public KeyPair()
		{
			ownsdata = true;

			ptr = kpCreate();

			if (ptr == IntPtr.Zero)
			{
				throw new AFPException("Object Construction Failed");
			}
		}

		/// <summary>
		/// Frees the native object whatever ownsdata was, then leaves ownsdata false, so a later
		/// Dispose does not call kpDestroy a second time. ptr is passed by ref, so the native call
		/// can rewrite the field.
		/// </summary>
		public void Destroy()
		{
			ownsdata = false;
			kpDestroy(ref ptr);
		}


		internal KeyPair(IntPtr p)
		{
            ownsdata = false;
            ptr = p;
		}

		 internal KeyPair( IntPtr p, bool ownsdata)
		 {
			 this.ownsdata = ownsdata;
             ptr=p;
		 }

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if (ownsdata && ptr != IntPtr.Zero)
			{
				ownsdata = false;
                kpDestroy(ref ptr);
			}
		}

		#endregion
		~KeyPair()
		{
			Dispose(false);
		}
	}
}
