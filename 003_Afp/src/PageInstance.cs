using System;
using System.Runtime.InteropServices;
using System.Text;
//========================================================

namespace Quabenor.DesktopSDK.AFP
{
	/// <summary>
	/// Wrapper class for the native "PageInstance" object.
	/// </summary>
	public class PageInstance : AFPObject, IDisposable
	{
        /// <summary>
        /// page and copy are forwarded unchecked. A zero result makes the constructor throw.
        /// </summary>
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern IntPtr	docCreatePageInstance(
											IntPtr    iptAD,
											int	ilPage,
											int	ilCopy
										);
	
        /// <summary>
        /// iullPA has the same type as GetPageAddress returns, so an address read from one instance
        /// can be passed straight back in.
        /// </summary>
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern IntPtr	docCreatePageInstanceFromPA(
											IntPtr    iptAD, 
											ulong		iullPA
											);

        /// <summary>
        /// Region and graphics file names are marshalled as ANSI strings for the call only.
        /// </summary>
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern IntPtr	piCreate(
											Int32		ilPageNbr,
											Int32		ilPageCopy,
											ulong		iullPageAddress,
									[MarshalAs(UnmanagedType.LPStr)] 
											string		ipRegionfile,
									[MarshalAs(UnmanagedType.LPStr)] 
											string		ipGfxfile,
											IntPtr	iptParentAFD
										);
	
        /// <summary>
        /// The handle goes by reference so the native side can update the stored field; pass the
        /// field itself.
        /// </summary>
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern void	piDestroy(ref  
										IntPtr	ipptPI
										);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern bool	piSaveGraphicsCollection(
											IntPtr		iptPI,
											IntPtr		tpGC
										);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern bool	piSaveAreaCollection(
											IntPtr		iptPI,
											IntPtr		tpAC
										);

        /// <summary>
        /// Returns int rather than bool so it can report the buffer size a value needs.
        /// </summary>
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern int	piGetProperty(
											IntPtr		iptPI,
											Int64		illRegionId,
									[MarshalAs(UnmanagedType.LPStr)]
											String		izPropertyName,
											StringBuilder
												ozValueBuffer,
											int			ilBufferSize
										);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern int	piSetProperty(
											IntPtr		iptPI,
											Int64		illRegionId,
									[MarshalAs(UnmanagedType.LPStr)]
											String		izPropertyName,
									[MarshalAs(UnmanagedType.LPStr)]
											String		izValue
										);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern bool	piSavePropertyCollection(
											IntPtr		iptPI,
											IntPtr		iptPC,
									[MarshalAs(UnmanagedType.LPStr)]
											String		ipFileSuffix
										);
	
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern IntPtr	piGetPropertyNames(
											IntPtr		iptPI
										);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern bool	piSaveStrokes(
											IntPtr		iptPI,
											IntPtr		iptAC,
											ulong		iullPenid
										);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern Int32	piGetPageNbr(
											IntPtr		iptPI
										);
	
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern Int32	piGetCopyNbr(
											IntPtr		iptPI
										);

	    [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern ulong	piGetPageAddress(
											IntPtr		iptPI
										);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern bool	piGetAreaFileName(
											IntPtr		iptPI,
											StringBuilder
												opFileNameBuf,
											Int32		ilSizeBuf
										);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern bool	piSetAreaFileName(
											IntPtr		iptPI,
									[MarshalAs(UnmanagedType.LPStr)]
											String		ipFileName
										);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern bool	piSetGfxFileName(
											IntPtr		iptPI,
									[MarshalAs(UnmanagedType.LPStr)]
										String		ipFileName
									);
    	
		/// <summary>
		/// Creates a new Pageinstance for a particular page and copy of a document. 
		/// </summary>
		/// <param name="ad">Valid document object</param> 
		/// <param name="page">Page number</param> 
		/// <param name="copy">Copy number</param>
		public PageInstance(
											LSDocument		ad,
											int		page,
											int		copy
										)
		{
			// Owned handle: Dispose or the finalizer destroys it. ad must be non-null, or
			// NullReferenceException is raised before the native call.
			ownsdata = true;
			ptr = docCreatePageInstance(
											ad.ptr,
											page,
											copy
										);	
			if (ptr == IntPtr.Zero)
			{
				throw new AFPException("Object Construction Failed");
			}
		}

		/// <summary>
		/// Creates a new Pageinstance for a particular page address of a document. 
		/// </summary>
		/// <param name="ad">Valid document object</param> 
		/// <param name="pa">Page address</param>
		public PageInstance(
											LSDocument		ad,
											ulong	pa
										)
		{
			ownsdata = true;
			ptr = docCreatePageInstanceFromPA(ad.ptr, pa);	
			if (ptr == IntPtr.Zero)
			{
				throw new AFPException("Object Construction Failed");
			}
		}

        /// <summary>
		/// Legacy-function for creating a <c>PageInstance</c> for a particular page address of a document. 
        /// </summary>
        /// <param name="pagenbr">Page number</param>
        /// <param name="pagecopy">Copy number</param>
        /// <param name="pageaddress">Page address</param>
        /// <param name="regionfile">Region file name</param>
        /// <param name="gfxfile">Gfx file name</param>
        /// <param name="parentafd">Valid parent <c>AFDCoreDoc</c> object</param>
        public PageInstance(int pagenbr, int pagecopy, ulong pageaddress, string regionfile, string gfxfile, AFDCoreDoc parentafd)
        {
            ownsdata = true;
            ptr = piCreate(pagenbr, pagecopy, pageaddress, regionfile, gfxfile, parentafd.ptr);
            if (ptr == IntPtr.Zero)
            {
                throw new AFPException("Object Construction Failed");
            }
        }

		/// <summary>
		/// Destroys a <c>PageInstance</c> object.
		/// </summary>
		public void Destroy()
		{
			// Clearing ownsdata first stops Dispose or the finalizer from destroying the handle
			// again. Call this only on a wrapper that owns its handle.
			ownsdata = false;
			piDestroy(ref ptr);
		}
	    
        /// <summary>
        /// Saves graphics collection to RAW file.
        /// N.B. This function does NOT verify that the RAW file is appropriate to the current PageInstance.
        /// </summary>
        /// <param name="gc">Graphics collection to save.</param>
        /// <returns><c>true</c> on success, otherwise <c>false</c>.</returns>
		public bool SaveGraphicsCollection(GraphicsCollection gc)
		{
			// gc must be non-null. Nothing in this wrapper checks that the collection belongs to
			// this page.
			bool	result = piSaveGraphicsCollection(ptr, gc.ptr);
			
            return result;
		}

        /// <summary>
        /// Saves region collection to RAW file.
        /// N.B. This function does NOT verify that the RAW file is appropriate to the current PageInstance.
        /// </summary>
        /// <param name="ac">Region collection to save.</param>
        /// <returns><c>true</c> on success, otherwise <c>false</c>.</returns>
		public bool SaveRegionCollection(RegionCollection ac)
		{
			bool	result = piSaveAreaCollection(ptr, ac.ptr);

			return result;
		}

        /// <summary>
        /// Gets a named property from a region.
        /// </summary>
        /// <param name="regionid">Id of the region to get property from.</param>
        /// <param name="propertyname">Name of property to retrieve.</param>
        /// <param name="valuebuffer">Retrieved value.</param>
        /// <returns>Zero on sucess, -1 on failure, or positive number indicating required buffer size (including null termination).</returns>
		public int	GetProperty(
											long		regionid,
											string		propertyname,
									out		string		valuebuffer
										)
		{
			int			result;
			// Uses the 256-character limit from DocumentInfo.MaxStrLen. A positive result above
			// 256 means the value did not fit; for example, 300 means 299 characters plus the null
			// were needed.
			StringBuilder	ozValueBuffer = new StringBuilder(DocumentInfo.MaxStrLen+1);
			
			result = piGetProperty(
											ptr,
											regionid,
											propertyname,
											ozValueBuffer,
											DocumentInfo.MaxStrLen+1
										);
			// valuebuffer is set on every outcome. Only a result of 0 means it holds the full
			// value.
			valuebuffer = ozValueBuffer.ToString();

			return result;
		}

        /// <summary>
        /// Sets a named property in a region.
        /// </summary>
        /// <param name="regionid">Id of the region to set the property in.</param>
        /// <param name="propertyname">Name of the property to set.</param>
        /// <param name="value">Value of the property to set.</param>
        /// <returns>Zero on success, -1 on failure</returns>
		public int	SetProperty(
											long		regionid,
											String		propertyname,
											String		value
										)
		{
			// No buffer-size case here, since the value is passed in: 0 on success, -1 on failure.
			int		result = piSetProperty(ptr, regionid, propertyname, value);

			return result;
		}
	  
        /// <summary>
        /// Saves property collection to RAW file.
        /// N.B. This function does NOT verify that the RAW file is appropriate to the current PageInstance.
        /// </summary>
        /// <param name="pc">Property collection to save.</param>
        /// <param name="filesuffix">Filesuffix to use (e.g. "_pen.raw").</param>
        /// <returns><c>true</c> on success, otherwise <c>false</c>.</returns>
		public bool	SavePropertyCollection(
											PropertyCollection	pc,
											String		filesuffix
										)
		{
			// filesuffix is passed through unchanged as an ANSI string.
			bool	result = piSavePropertyCollection(ptr, pc.ptr, filesuffix);
			
            return result;
		}

        /// <summary>
        /// Gets list of queryable property names belonging to this page instance.
        /// </summary>
        /// <returns>Queryable property names.</returns>
		public StringList	GetPropertyNames()
		{
			StringList	result = new StringList(piGetPropertyNames(ptr));

			return result;
		}

        /// <summary>
        /// Save stroke collection and set its pen id.
        /// </summary>
        /// <param name="ac">Stroke collection.</param>
        /// <param name="penid">Pen id to set.</param>
        /// <returns><c>true</c> on success, otherwise <c>false</c>.</returns>
		public bool	SaveStrokes(
											StrokeCollection	ac,
											ulong	penid
										)
		{
			// penid is a 64-bit unsigned value that is forwarded with the save.
			bool	result = piSaveStrokes(ptr, ac.ptr, penid);
			
            return result;
		}

        ///<summary>
        /// Gets the page number of a page instance.
        /// </summary>
        /// <returns>Page number.</returns>
		public int 	GetPageNbr()
		{
			int		result = piGetPageNbr(ptr);

			return result;
		}
		
        ///<summary>
        /// Gets the copy number of a page instance.
        /// </summary>
        /// <returns>Copy number.</returns>
		public int 	GetCopyNbr()
		{
			int		result = piGetCopyNbr(ptr);

			return result;
		}

        ///<summary>
        /// Gets the page address of a page instance.
        /// </summary>
        /// <returns>Page address.</returns>
		public ulong		GetPageAddress()
		{
			ulong		result = piGetPageAddress(ptr);

			return result;
		}
		
        ///<summary>
        /// Gets the current region file path for this page instance.
        /// </summary>
        /// <param name="filenamebuf">Current region file path on success.</param>
        /// <returns><c>true</c> on success, otherwise <c>false</c></returns>
		public bool	GetRegionFileName(out string filenamebuf)
		{
			// A region path longer than 255 characters cannot be returned in full.
			StringBuilder	ozValueBuffer = new StringBuilder(DocumentInfo.MaxStrLen+1);
			
			bool	result = piGetAreaFileName(
											ptr,
											ozValueBuffer,
											DocumentInfo.MaxStrLen+1
										);

			// Assigned even when the call fails; check result first.
			filenamebuf = ozValueBuffer.ToString();

			return result;
		}
	
        ///<summary>
        /// Overrides the path to the region file (*.ar) that's used by this page instance object.
        /// </summary>
        /// <param name="filename">Overriding region file path.</param>
        /// <returns><c>true</c> on success, otherwise <c>false</c></returns>
		public bool	SetRegionFileName(string filename)
		{
			// The path is converted to ANSI for the call. Characters outside the system code page
			// can change the path that is used.
			bool	result = piSetAreaFileName(ptr, filename);
			
            return result;
		}

        ///<summary>
        /// Overrides the path to the graphics file (*.raw) that's used by this page instance object.
        /// </summary>
        /// <param name="filename">Overriding graphics file path.</param>
        /// <returns><c>true</c> on success, otherwise <c>false</c></returns>
		public bool		SetGfxFileName(string filename)
		{
			bool	result = piSetGfxFileName(ptr, filename);

			return result;
		}

		/// <summary>
		/// Non-owning wrapper: this handle is never destroyed through it.
		/// </summary>
		internal PageInstance(IntPtr p)
		{
			ownsdata	= false;
			ptr = p;
		}
		
		/// <summary>
		/// Pass true only when no other wrapper will destroy the same handle.
		/// </summary>
		internal PageInstance(IntPtr p, bool ownsdata)
		{
			this.ownsdata	= ownsdata;
			ptr = p;
		} 
		
		/// <summary>
		/// Repeated calls destroy the handle at most once, because the first call clears ownsdata.
		/// </summary>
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
			// The zero check also covers objects whose constructor threw after a zero native
			// result.
			if(ownsdata && ptr != IntPtr.Zero) 
			{
				ownsdata = false;
				piDestroy(ref ptr);
			}
		}
	
		/// <summary>
		/// Runs only for objects never disposed, since Dispose suppresses finalization.
		/// </summary>
		~PageInstance()
		{
			// Call Dispose with false.  Since it is a garbage  
			// collected object, at this point in time its references  
			// are invalid.  
			Dispose(false);
		}
	}
}
