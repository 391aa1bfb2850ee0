using System;
using System.Runtime.InteropServices;
using System.Text;
//========================================================
namespace Quabenor.DesktopSDK.AFP
{
	/// <summary>
	/// Wrapper class for the native "DocumentInfo" object.
	/// </summary>
	public class DocumentInfo : AFPObject, IDisposable
	{
		public const string	Version = "1.0";

		/// <summary>
		/// The same -1 is documented as the failure result of SetCustomParameter and
		/// RemoveCustomParameter.
		/// </summary>
		public const int	Error = -1;
		/// <summary>
		/// Buffers are sized MaxStrLen+1 (256) so a 255-character value still has room for its
		/// terminating null. PageInstance reuses this limit for its own buffers, so changing it
		/// affects both classes.
		/// </summary>
		public const int	MaxStrLen = 255;
		
        /// <summary>
        /// All imports use ANSI marshalling, so managed strings are converted to the system code
        /// page and characters it lacks may be altered. SetLastError lets Marshal.GetLastWin32Error
        /// read the native error right after a failed call. The bool returns are marshalled as
        /// 4-byte Win32 BOOL values.
        /// </summary>
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern IntPtr	afdLoadInfo(
											IntPtr		iptAFD
										);
        
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern IntPtr	diCreate();

        /// <summary>
        /// The handle goes by reference so the native side can update the stored field. Pass the
        /// ptr field itself, not a local copy, or the field keeps the old value.
        /// </summary>
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern void	diDestroy(ref  
 										IntPtr	ipptDI
											);
	
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern bool	diIsDirty(
											IntPtr		iptDI
										);
	
        /// <summary>
        /// ilBuffersize tells the native side how much room ozResult has. It must equal the
        /// StringBuilder capacity, or the native write can run past the managed buffer. The same
        /// rule holds for every getter below.
        /// </summary>
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern bool	diGetFileType(
										IntPtr		iptDI,
										StringBuilder
										ozResult,
										int			ilBuffersize
										);
	
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern bool	diGetAFDVersion(
										IntPtr		iptDI,
										StringBuilder
										ozResult,
										int			ilBuffersize
										);
	
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern bool	diGetInfoVersion(
										IntPtr		iptDI,
										StringBuilder
										ozResult,
										int			ilBuffersize
										);
	
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern bool	diGetGUID(
										IntPtr		iptDI,
										StringBuilder
										ozResult,
										int			ilBuffersize
										);
	
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern bool	diGetTargetURI(
										IntPtr		iptDI,
										StringBuilder
										ozResult,
										int			ilBuffersize
										);
	
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern bool	diGetOwner(
										IntPtr		iptDI,
										StringBuilder
										ozResult,
										int			ilBuffersize
										);
	
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern bool	diGetTitle(
										IntPtr		iptDI,
										StringBuilder
										ozResult,
										int			ilBuffersize
										);
	
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern bool	diGetAuthor(
										IntPtr		iptDI,
										StringBuilder
										ozResult,
										int			ilBuffersize
										);
	
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern bool	diGetBackgrounds(
										IntPtr		iptDI,
										StringBuilder
										ozResult,
										int			ilBuffersize
										);
	
        /// <summary>
        /// There is no failure return on the page getters. A failed call cannot be told apart from
        /// a real page value.
        /// </summary>
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern ulong	diGetPageStart(
											IntPtr		iptDI
										);
	
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern ulong	diGetPageStop(
											IntPtr		iptDI
										);
	
        /// <summary>
        /// -1 from the TotalCopies pair means no limit, so -1 cannot double as an error marker for
        /// those calls.
        /// </summary>
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern int	diGetCurrentCopy(
											IntPtr		iptDI
										);
		
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern int	diGetTotalCopies(
											IntPtr		iptDI
										);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern void	diSetDirty(
											IntPtr		iptDI
										);
	
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern bool	diSetFileType(
											IntPtr		iptDI,
									[MarshalAs(UnmanagedType.LPStr)] 
											string		izValue
										);
		
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern bool	diSetInfoVersion(
											IntPtr		iptDI,
									[MarshalAs(UnmanagedType.LPStr)] 
											string		izValue
										);
	
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern bool	diSetGUID(
											IntPtr		iptDI,
									[MarshalAs(UnmanagedType.LPStr)] 
											string		izValue
										);
	
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern bool	diSetTargetURI(
											IntPtr		iptDI,
									[MarshalAs(UnmanagedType.LPStr)] 
											string		izValue
										);
	
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern bool	diSetOwner(
											IntPtr		iptDI,
									[MarshalAs(UnmanagedType.LPStr)] 
											string		izValue
										);
	
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern bool	diSetTitle(
											IntPtr		iptDI,
									[MarshalAs(UnmanagedType.LPStr)] 
										string		izValue
										);
	
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern bool	diSetAuthor(
											IntPtr		iptDI,
									[MarshalAs(UnmanagedType.LPStr)] 
											string		izValue
										);
	
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern bool	diSetBackgrounds(
											IntPtr		iptDI,
									[MarshalAs(UnmanagedType.LPStr)] 
											string		izValue
										);
	
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern bool	diSetPageStart(
											IntPtr		iptDI,
											ulong		iullPageStart
										);
	
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern bool	diSetPageStop(
											IntPtr		iptDI,
											ulong		iullPageStop
										);
	
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern bool	diSetCurrentCopy(
											IntPtr		iptDI,
											int			ilCurrentCopy
										);
	
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern bool	diSetTotalCopies(
											IntPtr		iptDI,
											int			ilTotalCopies
										);
	
        /// <summary>
        /// Returns an int status, not bool: 0, 1 or -1, as described on the public wrappers.
        /// </summary>
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern int	diSetCustomParameter(
											IntPtr		iptDI,
									[MarshalAs(UnmanagedType.LPStr)] 
											string		izKey,
									[MarshalAs(UnmanagedType.LPStr)] 
											string		izValue
										);
	
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern int	diRemoveCustomParameter(
											IntPtr		iptDI,
									[MarshalAs(UnmanagedType.LPStr)] 
											string		izKey
										);
	
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern IntPtr	diLoad(
											IntPtr		iptStream
										);
	
        /// <summary>
        /// Returns 1 on success and 0 otherwise. This is the opposite sense from the custom
        /// parameter calls, where 0 means success.
        /// </summary>
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern int	diSave(
											IntPtr		iptDI,
											IntPtr		iptStream
										);

		/// <summary>
		/// Creates a new <c>DocumentInfo</c> object from an AFD file.
		/// </summary>
		/// <param name="afd"><c>AFDCoreDoc</c> object based on a valid AFD file.</param>
		public DocumentInfo(AFDCoreDoc afd) 
		{
			// Set before the native call. If the call yields zero and the constructor throws, the
			// finalizer still runs, but Dispose skips the destroy because ptr is zero.
			ownsdata = true;
			// afd must be non-null. A null afd raises NullReferenceException before any native
			// call is made.
			ptr	= afdLoadInfo(afd.ptr);
			if (ptr == IntPtr.Zero)
			{
				throw new AFPException("Object Construction Failed");
			}
		}

		/// <summary>
		/// Creates a new and empty <c>DocumentInfo</c> object.
		/// </summary>
		public DocumentInfo()
		{
			// Same ownership rule as the AFD constructor: this wrapper destroys the handle on
			// Dispose or finalization.
			ownsdata	= true;
			ptr = diCreate();
			if (ptr == IntPtr.Zero)
			{
				throw new AFPException("Object Construction Failed");
			}
		}
		
		/// <summary>
		/// Destroys this <c>DocumentInfo</c> object.
		/// </summary>
		public void	Destroy()
		{
			// Clearing ownsdata first stops a later Dispose or the finalizer from destroying the
			// same handle again. Unlike Dispose, this checks neither ownsdata nor a zero ptr. Call
			// it only on a wrapper that owns its handle.
			ownsdata	= false;
			diDestroy(ref ptr);
		}
		
		/// <summary>
		/// Returns the dirty flag value for this <c>DocumentInfo</c> object.
		/// </summary>
		/// <returns><c>true</c> when this <c>DocumentInfo</c> has been modified since load or creation.</returns>
		public bool	IsDirty()
		{
			bool	flResult;

			flResult = diIsDirty(ptr);

			return flResult;
		}
	
		/// <summary>
		/// Returns the FileType item in this <c>DocumentInfo</c>.
		/// </summary>
		/// <param name="result"> Contains the FileType item in this <c>DocumentInfo</c> when this method returns successfully.</param>
		/// <returns><c>true</c> on success; <c>false</c> on failure.</returns>
		public bool	GetFileType(out String result)
		{
			// 256 characters leaves room for MaxStrLen characters plus the terminating null. A
			// longer value cannot be returned in full.
			StringBuilder ozResult = new StringBuilder(MaxStrLen+1);
			bool	flResult;

			flResult = diGetFileType(ptr, ozResult, MaxStrLen+1);
			// result is assigned even when the call returns false. Check the return value before
			// using it.
			result = ozResult.ToString();

			return flResult;
		}
		
		/// <summary>
		/// Returns the AFDVersion item in this <c>DocumentInfo</c>.
		/// </summary>
		/// <param name="result"> Contains the AFDVersion item in this <c>DocumentInfo</c> when this method returns successfully.</param>
		/// <returns><c>true</c> on success; <c>false</c> on failure.</returns>
		public bool		GetAFDVersion(out String result)
		{
			// Same 256-character buffer and output rule as GetFileType.
			StringBuilder ozResult = new StringBuilder(MaxStrLen+1);
			bool	flResult;

			flResult = diGetAFDVersion(ptr, ozResult, MaxStrLen+1);
			result = ozResult.ToString();
			
			return flResult;
		}
		
		/// <summary>
		/// Returns the InfoVersion item in this <c>DocumentInfo</c>.
		/// </summary>
		/// <param name="result"> Contains the InfoVersion item in this <c>DocumentInfo</c> when this method returns successfully.</param>
		/// <returns><c>true</c> on success; <c>false</c> on failure.</returns>
		public bool	GetInfoVersion(out String result)
		{
			StringBuilder ozResult = new StringBuilder(MaxStrLen+1);
			bool	flResult;

			flResult = diGetInfoVersion(ptr, ozResult, MaxStrLen+1);
			result = ozResult.ToString();

			return flResult;
		}
		
		/// <summary>
		/// Returns the GUID item in this <c>DocumentInfo</c>.
		/// </summary>
		/// <param name="result"> Contains the GUID item in this <c>DocumentInfo</c> when this method returns successfully.</param>
		/// <returns><c>true</c> on success; <c>false</c> on failure.</returns>
		public bool	GetGUID(out String result)
		{
			StringBuilder ozResult = new StringBuilder(MaxStrLen+1);
			bool	flResult;

			flResult = diGetGUID(ptr, ozResult, MaxStrLen+1);
			result = ozResult.ToString();
			
			return flResult;
		}
		
		/// <summary>
		/// Returns the TargetURI item in this <c>DocumentInfo</c>.
		/// </summary>
		/// <param name="result"> Contains the TargetURI item in this <c>DocumentInfo</c> when this method returns successfully.</param>
		/// <returns><c>true</c> on success; <c>false</c> on failure.</returns>
		public bool	GetTargetURI(out String result)
		{
			StringBuilder ozResult = new StringBuilder(MaxStrLen+1);
			bool	flResult;

			flResult = diGetTargetURI(ptr, ozResult, MaxStrLen+1);
			result = ozResult.ToString();
			
			return flResult;
		}
		
		/// <summary>
		/// Returns the Owner item in this <c>DocumentInfo</c>.
		/// </summary>
		/// <param name="result"> Contains the Owner item in this <c>DocumentInfo</c> when this method returns successfully.</param>
		/// <returns><c>true</c> on success; <c>false</c> on failure.</returns>
		public bool	GetOwner(out String result)
		{
			StringBuilder ozResult = new StringBuilder(MaxStrLen+1);
			bool	flResult;

			flResult = diGetOwner(ptr, ozResult, MaxStrLen+1);
			result = ozResult.ToString();
			
			return flResult;
		}
		
		/// <summary>
		/// Returns the Title item in this <c>DocumentInfo</c>.
		/// </summary>
		/// <param name="result">Title of this <c>DocumentInfo</c> when this method returns successfully.</param>
		/// <returns><c>true</c> on success; <c>false</c> on failure.</returns>
		public bool GetTitle(out String result)
		{
			StringBuilder ozResult = new StringBuilder(MaxStrLen+1);
			bool	flResult;

			flResult = diGetTitle(ptr, ozResult, MaxStrLen+1);
			result = ozResult.ToString();
			
			return flResult;
		}
		
		/// <summary>
		/// Returns the Author in this <c>DocumentInfo</c>.
		/// </summary>
		/// <param name="result"> Contains the Author in this <c>DocumentInfo</c> when this method returns successfully.</param>
		/// <returns><c>true</c> on success; <c>false</c> on failure.</returns>
		public bool GetAuthor(out String result)
		{
			StringBuilder ozResult = new StringBuilder(MaxStrLen+1);
			bool	flResult;

			flResult = diGetAuthor(ptr, ozResult, MaxStrLen+1);
			result = ozResult.ToString();
			
			return flResult;
		}
		
		/// <summary>
		/// Returns the Backgrounds in this <c>DocumentInfo</c>.
		/// </summary>
		/// <param name="result"> Contains the Backgrounds in this <c>DocumentInfo</c> when this method returns successfully.</param>
		/// <returns><c>true</c> on success; <c>false</c> on failure.</returns>
		public bool	GetBackgrounds(out String result)
		{
			StringBuilder ozResult = new StringBuilder(MaxStrLen+1);
			bool	flResult;

			flResult = diGetBackgrounds(ptr, ozResult, MaxStrLen+1);
			result = ozResult.ToString();
			
			return flResult;
		}

		/// <summary>
		/// Returns the PageStart item in this <c>DocumentInfo</c>.
		/// </summary>
		/// <returns>PageStart item in this <c>DocumentInfo</c></returns> 
		public ulong	GetPageStart()
		{
			ulong	ullResult;

			// The value is returned as is, with no failure indication.
			ullResult = diGetPageStart(ptr);

			return ullResult;		
		}
		
		/// <summary>
		/// Returns the PageStop item in this <c>DocumentInfo</c>
		/// </summary>
		/// <returns>Pagestop item in this <c>DocumentInfo</c></returns> 
		public ulong	GetPageStop()
		{
			ulong	ullResult;

			ullResult = diGetPageStop(ptr);
			
			return ullResult;
		}
		
		/// <summary>
		/// Returns the CurrentCopy item in this <c>DocumentInfo</c>.
		/// </summary>
		/// <returns><c>CurrentCopy</c> item of this <c>DocumentInfo</c>.</returns>
		public int	GetCurrentCopy()
		{
			int	ilResult;

			ilResult = diGetCurrentCopy(ptr);

			return ilResult;
		}
		
		/// <summary>
		/// Returns the TotalCopies item in this <c>DocumentInfo</c>.
		/// </summary>
		/// <returns>Total copies	of this <c>DocumentInfo</c> value. (The		value -1 indicates no limit).  </returns>
		public int	GetTotalCopies()
		{
			int	ilResult;

			// -1 here is a valid result meaning no limit, not an error.
			ilResult = diGetTotalCopies(ptr);
	
			return ilResult;
		}

		/// <summary>
		/// Sets the dirty flag for this <c>DocumentInfo</c>.
		/// </summary>
		public void	SetDirty()
		{
			diSetDirty(ptr);
		}
		
		/// <summary>
		/// Set FileType of this <c>DocumentInfo</c>.
		/// </summary>
		/// <param name="value">The new FileType item in this <c>DocumentInfo</c></param>
		/// <returns><c>true</c> on success; <c>false</c> on failure.</returns>
		public bool	SetFileType(
											String		value
										)
		{
			bool	flResult;

			// value is marshalled to a null-terminated ANSI string only for the duration of the
			// call. A null value is passed as a null pointer.
			flResult = diSetFileType(ptr, value);
	
			return flResult;
		}
		
		/// <summary>
		/// Sets the InfoVersion item in this <c>DocumentInfo</c>.
		/// </summary>
		/// <param name="value">The new InfoVersion item in this <c>DocumentInfo</c></param>
		/// <returns><c>true</c> on success; <c>false</c> on failure.</returns>
		public bool SetInfoVersion(
											String		value
										)
		{
			bool	flResult;

			flResult = diSetInfoVersion(ptr, value);

			return flResult;
		}
		
		/// <summary>
		/// Sets the GUID item in this <c>DocumentInfo</c>.
		/// </summary>
		/// <param name="value">The new GUID item in this <c>DocumentInfo</c></param> 
		/// <returns><c>true</c> on success; <c>false</c> on failure.</returns>
		public bool	SetGUID(
											String		value
										)
		{
			bool	flResult;

			flResult = diSetGUID(ptr, value);
	
			return flResult;
		}
		
		/// <summary>
		/// Sets the TargetURI item in this <c>DocumentInfo</c>.
		/// </summary>
		/// <param name="value">The new TargetURI item in this <c>DocumentInfo</c></param> 
		/// <returns><c>true</c> on success; <c>false</c> on failure.</returns>
		public bool	SetTargetURI(
											String		value
										)
		{
			bool	flResult;

			flResult = diSetTargetURI(ptr, value);
			
			return flResult;
		}
		
		/// <summary>
		/// Sets the Owner item in this <c>DocumentInfo</c>.
		/// </summary>
		/// <param name="value">The new Owner item in this <c>DocumentInfo</c></param> 
		/// <returns><c>true</c> on success; <c>false</c> on failure.</returns>
		public bool SetOwner(
											String		value
										)
		{
			bool	flResult;

			flResult = diSetOwner(ptr, value);

			return flResult;
		}
		
		/// <summary>
		/// Sets the Title item in this <c>DocumentInfo</c>.
		/// </summary>
		/// <param name="value">The new Title item in this <c>DocumentInfo</c></param> 
		/// <returns><c>true</c> on success; <c>false</c> on failure.</returns>
		public bool SetTitle(
											String		value
										)
		{
			bool	flResult;

			flResult = diSetTitle(ptr, value);
	
			return flResult;
		}
		
		/// <summary>
		/// Sets the Author item in this <c>DocumentInfo</c>.
		/// </summary>
		/// <param name="value">The new Author item in this <c>DocumentInfo</c></param>
		/// <returns><c>true</c> on success; <c>false</c> on failure.</returns>
		public bool SetAuthor(
											String		value
										)
		{
			bool	flResult;

			flResult = diSetAuthor(ptr, value);
	
			return flResult;
		}
		
		/// <summary>
		/// Sets the Backgrounds item in this <c>DocumentInfo</c>.
		/// </summary>
		/// <param name="value">The new Backgrounds item in this <c>DocumentInfo</c></param> 
		/// <returns><c>true</c> on success; <c>false</c> on failure.</returns>
		public bool	SetBackgrounds(
											String		value
										)
		{
			bool	flResult;

			flResult = diSetBackgrounds(ptr, value);
			
			return flResult;
		}
		
		/// <summary>
		/// Sets the PageStart item in this <c>DocumentInfo</c>.
		/// </summary>
		/// <param name="pagestart">The new PageStart item in this <c>DocumentInfo</c></param>
		/// <returns><c>true</c> on success; <c>false</c> on failure.</returns>
		public bool	SetPageStart(
											ulong		pagestart
										)
		{
			bool	flResult;

			// This wrapper does not compare pagestart against PageStop.
			flResult = diSetPageStart(
											ptr, 
											pagestart
										);
	
			return flResult;
		}

		/// <summary>
		/// Sets the PageStop item in this <c>DocumentInfo</c>.
		/// </summary>
		/// <param name="pagestop">The new PageStop item in this <c>DocumentInfo</c></param>
		/// <returns><c>true</c> on success; <c>false</c> on failure.</returns>
		public bool	SetPageStop(
											ulong		pagestop
										)
		{
			bool	flResult;

			flResult = diSetPageStop(ptr, pagestop);
		
			return flResult;
		}

		/// <summary>
		/// Sets the CurrentCopy item in this <c>DocumentInfo</c>.
		/// </summary>
		/// <param name="currentcopy">The new CurrentCopy item in this <c>DocumentInfo</c></param>
		/// <returns><c>true</c> on success; <c>false</c> on failure.</returns>
		public bool	SetCurrentCopy(
											int		currentcopy
										)
		{
			bool	flResult;

			flResult = diSetCurrentCopy(ptr, currentcopy);
	
			return flResult;
		}

		/// <summary>
		/// Sets the TotalCopies item in this <c>DocumentInfo</c>.
		/// </summary>
		/// <param name="totalcopies">Total copies		item	of this <c>DocumentInfo</c> value. 
		/// (The value -1 indicates no limit).</param>
		/// <returns><c>true</c> on success; <c>false</c> on failure.</returns>
		public bool	SetTotalCopies(
											int		totalcopies
										)
		{
			bool	flResult;

			// Pass -1 for no limit. Other negative values are forwarded unchecked.
			flResult = diSetTotalCopies(ptr, totalcopies);

			return flResult;
		}

		/// <summary>
		/// Assigns a custom key/value pair to this <c>DocumentInfo</c>.
		/// <param name="key">Custom key</param>
		/// <param name="value">Custom value</param>
		/// </summary>
		/// <returns>1 if custom parameter already exists (but value is overwritten), and 0 on success; and -1 otherwise.</returns>
		public int		SetCustomParameter(
											String		key,
											String		value
										)
		{
			int		ilResult;

			// 0 means a new key was added, 1 means an existing key was overwritten, and -1 means
			// failure. A success test must accept both 0 and 1.
			ilResult = diSetCustomParameter(ptr, key, value);
		
			return ilResult;
		}
		
		/// <summary>
		/// Removes a custom parameter from this <c>DocumentInfo</c>.
		/// <param name="key">Key of custom parameter</param>
		/// </summary>
		/// <returns>1 if the key isn't a standard parameter or unknown key, and 0 on success; and -1 otherwise.</returns>
		public int		RemoveCustomParameter(
											String		key
										)
		{
			int		ilResult;

			// 1 reports a key that was not a removable custom key; only -1 signals failure.
			ilResult = diRemoveCustomParameter(ptr, key);
			
			return ilResult;
		}
		
		/// <summary>
		/// Constructs a <c>DocumentInfo</c> object from the data in the supplied stream.
		/// <param name="stream"><c>InputStream</c> object</param>
		/// </summary>
		public DocumentInfo(InputStream stream)
		{
			ownsdata	= true;
			// stream must be non-null. A zero handle from diLoad makes the constructor throw, and
			// the finalizer then skips the destroy.
			ptr = diLoad(stream.ptr);
			if (ptr == IntPtr.Zero)
			{
				throw new AFPException("Object Construction Failed");
			}
		}

		/// <summary>
		/// Saves the current <c>DocumentInfo</c> object to an open OutputStream.
		/// <param name="stream"><c>OutputStream</c> object</param>
		/// </summary>
		/// <returns>1 on success; 0 otherwise</returns>
		public int		Save(OutputStream stream)
		{
			int		ilResult;

			// 1 means success here, unlike the custom parameter methods where 0 means success.
			ilResult = diSave(ptr, stream.ptr);
			
			return ilResult;
		}

		/// <summary>
		/// Non-owning wrapper: Dispose and the finalizer leave this handle alone. The real owner
		/// must stay alive while this wrapper is used.
		/// </summary>
		internal DocumentInfo(IntPtr p)
		{
			ownsdata	= false;
			ptr = p;
		}
		
		/// <summary>
		/// Pass true only when no other wrapper will also destroy the same handle.
		/// </summary>
		internal DocumentInfo(IntPtr p, bool ownsdata)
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
			// The zero check also covers objects whose constructor threw after the native call
			// returned zero.
			if(ownsdata && ptr != IntPtr.Zero) 
			{
				ownsdata = false;
				// ownsdata is cleared before destroying, so a second call cannot reach diDestroy
				// again.
				diDestroy(ref ptr);
			}
		}
	
		/// <summary>
		/// Runs only for objects never disposed, since Dispose suppresses finalization.
		/// </summary>
		~DocumentInfo()
		{
			// Call Dispose with false.  Since it is a garbage  
			// collected object, at this point in time its references  
			// are invalid.  
			Dispose(false);
		}

	}
}
