using System;
using System.Runtime.InteropServices;
//========================================================
namespace Quabenor.DesktopSDK.AFP
{
	/// <summary>
	/// Wrapper class for the native "StrokeIterator" object.
	/// </summary>
	public class StrokeIterator : AFPObject, IDisposable
	{
//==	Native functions ==
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern IntPtr	stcIteratorCreate(
											IntPtr		iptSC
										);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern void	stcIteratorDestroy(ref  
										IntPtr	iptSI
										);

        /// <summary>
        /// Returns the stroke handle and writes its associated time to ollTime.
        /// </summary>
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern IntPtr	stcIteratorGetNextStroke(
											IntPtr		iptSI,
									out		long		ollTime
										);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern void	stcIteratorStart(
											IntPtr		iptSI
										);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern bool	stcIteratorEnd(
											IntPtr		iptSI
										);

//=========================================================
		/// <summary>
		/// Creates a new <c>StrokeIterator</c> for a <c>StrokeCollection</c> object.
		/// </summary>
        /// <param name="sc">Valid <c>StrokeCollection</c> object.</param>
		public StrokeIterator(StrokeCollection sc)
		{
			// sc must be non-null. The iterator handle is owned and destroyed on Dispose or
			// finalization.
			ownsdata = true;
			ptr = stcIteratorCreate(sc.ptr);
			if (ptr == IntPtr.Zero)
			{
				throw new AFPException("Object Construction Failed");
			}
		}
 
		/// <summary>
		/// Destroys a <c>StrokeIterator</c> object. 
		/// </summary>
		public void	Destroy()
		{
			// Clearing ownsdata first stops a later Dispose or the finalizer from destroying the
			// handle twice.
			ownsdata = false;
			stcIteratorDestroy(ref ptr);
		}

		/// <summary>
		/// Returns the next <c>Stroke</c> object from the <c>StrokeCollection</c> that was used to create this <c>StrokeIterator</c>.
		/// </summary>
		/// <param name="time">Associated time for the stroke.</param>
		/// <returns>Next <c>Stroke</c></returns> 
		public Stroke GetNextStroke(out long time)
		{
			// The handle is wrapped without a zero check. Use End() to decide whether another call
			// is due, and read time only after a stroke was returned.
			Stroke	result = new Stroke(stcIteratorGetNextStroke(ptr, out time));

			return result;
		}
	  
		/// <summary>
		/// Resets a <c>StrokeIterator</c> back to the start of the <c>StrokeCollection</c>.
		/// </summary>
		public void	Start()
		{
			// Call this to walk the stroke collection again from the first stroke.
			stcIteratorStart(ptr);
		}
	
		/// <summary>
		/// Determines if the <c>StrokeIterator</c> has reached the end of the <c>StrokeCollection</c>.
		/// </summary>
		/// <returns><c>true</c> if the iterator has reached the end of the <c>StrokeCollection</c></returns>
		public bool End()
		{
			bool	result;

			result = stcIteratorEnd(ptr);

			return result;
		}

		/// <summary>
		/// Non-owning wrapper: Dispose and the finalizer leave this handle alone.
		/// </summary>
		internal StrokeIterator(IntPtr p)
		{
			ownsdata	= false;
			ptr = p;
		}
		
		internal StrokeIterator(IntPtr p, bool ownsdata)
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
				stcIteratorDestroy(ref ptr);
			}
		}
	
		~StrokeIterator()
		{
			// Call Dispose with false.  Since it is a garbage  
			// collected object, at this point in time its references  
			// are invalid.  
			Dispose(false);
		}
	}

}
