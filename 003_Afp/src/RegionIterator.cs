using System;
using System.Runtime.InteropServices;
//========================================================
namespace Quabenor.DesktopSDK.AFP
{
	/// <summary>
	/// Wrapper class for the native "RegionIterator" object.
	/// </summary>
	public class RegionIterator : AFPObject, IDisposable
	{
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern IntPtr	acIteratorCreate(
											IntPtr      iptAC
										);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern void	acIteratorDestroy(ref  
										IntPtr	iptSI
										);

        /// <summary>
        /// Returns the region handle and writes that region's shape id to ollShapeId.
        /// </summary>
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern IntPtr	acIteratorGetNext(
											IntPtr		iptSI,
									out		long		ollShapeId
										);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern void	acIteratorStart(
											IntPtr		iptSI
										);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern bool	acIteratorEnd(
											IntPtr		iptSI
										);

		/// <summary>
		/// Creates a new <c>RegionIterator</c> object.
		/// </summary>
		/// <param name="ac">Valid <c>RegionCollection</c> object</param>
		public RegionIterator(RegionCollection	ac)
		{
			// ac must be non-null. The iterator handle is owned and destroyed on Dispose or
			// finalization.
			ownsdata = true;
			ptr = acIteratorCreate(ac.ptr);
			if (ptr == IntPtr.Zero)
			{
				throw new AFPException("Object Construction Failed");
			}
		}
 
		/// <summary>
		/// Destroys a <c>RegionIterator</c> object. 
		/// </summary>
		public void	Destroy()
		{
			// Clearing ownsdata first stops a later Dispose from destroying the handle twice.
			ownsdata = false;
			acIteratorDestroy(ref ptr);
		}

		/// <summary>
		/// Returns the next <c>Region</c> from the <c>RegionCollection</c> that was used to construct this <c>RegionIterator</c>.
		/// </summary>
		/// <returns>Next <c>Region</c></returns>
		public Region GetNext(out long shapeid)
		{
			// The handle is wrapped without a zero check. Use End() to decide whether another call
			// is due.
			Region	result = new Region(acIteratorGetNext(ptr, out shapeid));

			return result;
		}
	  
 		/// <summary>
		/// Resets a <c>RegionIterator</c> back to the start of the <c>RegionCollection</c>.
		/// </summary>
		public void	Start()
		{
			// Call this to walk the collection again from its first region.
			acIteratorStart(ptr);
		}

 		/// <summary>
		/// Determines if the <c>RegionIterator</c> has reached the end of the <c>RegionCollection</c>.
		/// </summary>
        /// <returns><c>true</c> when the iterator has reached the end of the <c>RegionCollection</c></returns>
		public bool End()
		{
			bool	result;

			result = acIteratorEnd(ptr);

			return result;
		}
		
		/// <summary>
		/// Non-owning wrapper: Dispose and the finalizer leave this handle alone.
		/// </summary>
		internal RegionIterator(IntPtr p)
		{
			ownsdata	= false;
			ptr = p;
		}
		
		internal RegionIterator(IntPtr p, bool ownsdata)
		{
			this.ownsdata	= ownsdata;
			ptr = p;
		} 
		
		public void Dispose() 
		{
			Dispose(true);
			// Tell the system that the GC need not call finalize 	
			// System.GC.SuppressFinalize() is a static method that 
			// requests that the system not call the finalizer for the specified object.
			System.GC.SuppressFinalize(this);
		}
	
		private void Dispose(bool disposing) 
		{
			if(ownsdata && ptr != IntPtr.Zero) 
			{
				// Cleared before destroying, so repeated Dispose calls reach the native destroy
				// only once.
				ownsdata = false;
				acIteratorDestroy(ref ptr);
			}
		}
	
		~RegionIterator()
		{
			// Call Dispose with false.  Since it is a garbage  
			// collected object, at this point in time its references  
			// are invalid.  
			Dispose(false);
		} 
	}

}
