/*
 * Wraps a native printer list together with static entry points of the print library. An instance
 * owns a handle that the count, default-printer, name and qualification calls read by printer
 * index. PrinterListDestroy, Dispose and the finalizer release that handle, each clearing ownsdata
 * first. Five static methods print an AFD file or export it to PostScript, PDF or EPS; each takes
 * an optional License and returns the native int result. Text results come back through
 * StringBuilder buffers with capacity 256.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Quabenor.DesktopSDK.AFP
{
	public class PrinterList:AFPObject,IDisposable
	{
		/// <summary>
		/// This string equals the version suffix in the imported library file names.
		/// </summary>
		public const string PrintModuleVersion = "2.5.0.0_20";

		/// <summary>
		/// PrintOutOfCopies is -878, which lies outside the PrintingErrors range of -1 to -49.
		/// AfdprintPdlPs and NoLsTechSupport are both 0.
		/// </summary>
		public const int	PrintOutOfCopies = -878;
		public const int	AfdprintPdlPs = 0;
		public const int	NoLsTechSupport = 0;

		#region "Exceptions"
		/// <summary>
		/// These codes run consecutively from -1 (Unspecified) down to -49
		/// (PatternOutsideValidSpace). Every one is negative, so zero and positive values never
		/// match a member.
		/// </summary>
		public enum PrintingErrors
		{
			Unspecified				= -1 ,
			InputSwitch				= -2 ,
			OutOfMemory				= -3 ,
			FileNotFound			= -4 ,
			IO						= -5 ,
			XMLParsing				= -6 ,
			UnknownDotRenderer		= -7 ,
			ObsoleteGapatVersion	= -8 ,
			GridParamMissing		= -9 ,
			TemplateXMLInclude		= -10 ,
			TemplateXMLFileNotFound = -11 ,
			TemplateXMLError		= -12 ,
			UnrecognizedImageEncoder= -13 ,
			ExceededMaxPages		= -14 ,
			LicenseNotFound			= -15 ,
			InvalidLicense			= -16 ,
			LicenseExpired			= -17 ,
			NoLicenseForPattern		= -18 ,
			ImageConversionError	= -19 ,
			DotCodeErrorInData		= -20 ,
			DotcodeOutOfPage		= -21 ,
			PaperElementNotFound	= -22 ,
			IllegalPaperAddress		= -23 ,
			OutOfPostscriptForms	= -24 ,
			ErrorInStrokePayload	= -25 ,
			UnableToGetPrinters		= -26 ,
			PrintingFailed			= -27 ,
			UTF8ConversionFailed	= -28 ,
			HOMEDirectoryMissing	= -29 ,
			UnknownDocumentFormat	= -30 ,
			CopyOutOfRange			= -31 ,
			ErrorParsingAFD			= -32 ,
			ShapeMissing			= -33 ,
			NUPError				= -34 ,
			PrinterProfileNotFound	= -35 ,
			PrinterProfileSyntaxError = -36,
			InvalidPDL				= -37 ,
			PatternOutsideLicense   = -38 ,
			AFDVersionNotSupported  = -39 ,
			PageOutsideDocumentRange	= -40 ,
			PrinterCommunicationFailed	= -41 ,
			ErrorSettingColorSeparationMode = -42 ,
			ErrorInSettingsFile		= -43 ,
			GhostscriptPathMissing	= -44 ,
			GhostscritpPathInvalid	= -45 ,
			ImageMagickPathMissing	= -46 ,
			ImageMagickPathInvalid	= -47 ,
			TrueTypeDotFontNotFound = -48 ,
			PatternOutsideValidSpace= -49
		}
		#endregion

		#region "dllimports"

		[DllImport("afpprint_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern IntPtr afdPrinterListCreate();

		[DllImport("afpprint_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern void afdPrinterListDestroy(ref IntPtr iptPrinters);

		[DllImport("afpprint_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern int afdPrintGetNumberofPrinters(IntPtr iptPrinters);

		[DllImport("afpprint_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern int afdPrintGetDefaultPrinter(IntPtr iptPrinters);

		[DllImport("afpprint_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern IntPtr afdPrintGetNameReference(IntPtr iptPrinters,int ilPrinterIndex);

		[DllImport("afpprint_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern bool afdPrintIsQualified(IntPtr iptPrinters,int ilPrinterIndex, string ipPathToSettingsFile);

        /// <summary>
        /// This import loads from the document library, while the other imports in this class load
        /// from the print library.
        /// </summary>
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
          static private extern bool afdGetPrinterProfileName(IntPtr iptPrinters, int ilPrinterIndex, StringBuilder opPrintProfileName, string ipPathToSettingsFile);

		[DllImport("afpprint_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern bool afdPrintHasPDLSupport(int ilPDL, int ilPrinterIndex, out int oplErrorCode);

		[DllImport("afpprint_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern bool afdPrintGDIDriverSupportsLSTech(int ilPrinterIndex, out int oplVersion,  out int oplErrorCode);

		/// <summary>
		/// The license pointer is passed by reference together with a separate count, so native
		/// code receives the address of the License object's ptr field.
		/// </summary>
		[DllImport("afpprint_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern int afdPrint(string iAFDfilename, int ilNumberofCopies, int ilPrinterIndex, string iOptionalparams, ref IntPtr ipaLicenses, int ilNbrOfLicenses);

		[DllImport("afpprint_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern int afdPrintSpecified(string iAFDfilename, int ilStartPage, int ilEndPage, int ilStartCopy, int ilEndCopy, int ilPrinterIndex, string iOptionalparams, ref IntPtr ipaLicenses, int ilNbrOfLicenses);

		[DllImport("afpprint_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern int afdPrintGeneratePostscript(string iAFDfilename, int ilStartPage, int ilEndPage, int ilStartCopy, int ilEndCopy, string iPostscriptfilename, string iOptionalparams, ref IntPtr ipaLicenses, int ilNbrOfLicenses);

		[DllImport("afpprint_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern int afdPrintGeneratePDF(string iAFDfilename, int ilStartPage, int ilEndPage, int ilStartCopy, int ilEndCopy, string iPDFfilename, string iOptionalparams, ref IntPtr ipaLicenses, int ilNbrOfLicenses);

		[DllImport("afpprint_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern int afdPrintGenerateEPS(string iAFDfilename, int ilPage, int ilCopy, string iEPSOutputFilename, string iOptionalparams, ref IntPtr ipaLicenses, int ilNbrOfLicenses);

		[DllImport("afpprint_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern bool afdPrintGetModuleVersion(StringBuilder opVersionBuf, int ilBufSize);

		#endregion

		public PrinterList() { ownsdata = true; ptr = afdPrinterListCreate(); if(ptr == IntPtr.Zero) throw new AFPException("Object Construction Failed"); }
		/// <summary>
		/// Destroys the list directly, passing ptr by reference so the native call can update it.
		/// Clearing ownsdata first makes a later Dispose skip the release.
		/// </summary>
		public void PrinterListDestroy() 
		{
			ownsdata = false;	
			afdPrinterListDestroy(ref ptr); 
		}

		#region "Functions wrapped"
		public int PrintGetNumberofPrinters() { return afdPrintGetNumberofPrinters(ptr); }
		public int PrintGetDefaultPrinter() { return afdPrintGetDefaultPrinter(ptr); }
		/// <summary>
		/// PtrToStringAnsi copies the native ANSI text into a managed string and yields null when
		/// the native pointer is zero. The native string itself is left untouched.
		/// </summary>
		public string PrintGetNameReference(int printerindex) { string N; N = Marshal.PtrToStringAnsi(afdPrintGetNameReference(ptr,printerindex)); return N;}
		public bool PrintIsQualified(int printerindex, string pathtosettingsfile) { return afdPrintIsQualified(ptr,printerindex,pathtosettingsfile); }

	    /// <summary>
	    /// The profile name is read from a StringBuilder with capacity 256. The out string is set
	    /// even when the native call returns false, and the bool result is returned as is.
	    /// </summary>
	    public bool GetPrinterProfileName(int printerindex, out string printprofilename, string pathtosettingsfile)
        {
            StringBuilder SBprintprofilename = new StringBuilder(256);
            Boolean ret;
            ret = afdGetPrinterProfileName(ptr, printerindex, SBprintprofilename, pathtosettingsfile);
            printprofilename = SBprintprofilename.ToString();
            return ret;
        }
		
		/// <summary>
		/// These static calls query a printer by index without a PrinterList handle and report the
		/// native error code through the out parameter.
		/// </summary>
		public static bool PrintHasPDLSupport(int pdl, int printerindex, out int errorcode) { return afdPrintHasPDLSupport(pdl,printerindex,out errorcode); }
		public static bool PrintGDIDriverSupportsLSTech(int printerindex, out int version, out int errorcode) { return afdPrintGDIDriverSupportsLSTech(printerindex,out version, out errorcode); }
		/// <summary>
		/// A null License is replaced by a temporary License over IntPtr.Zero, so the native side
		/// receives a reference to a zero pointer. nbroflicenses is passed through unchanged.
		/// </summary>
		public static int Print(string afdfilename, int numberofcopies, int printerindex, string optionalparams, License licenses, int nbroflicenses) 
		{ return afdPrint(afdfilename, numberofcopies, printerindex, optionalparams, ref (licenses ?? new License(IntPtr.Zero)).ptr, nbroflicenses); }
		/// <summary>
		/// Works like Print, but passes page and copy bounds instead of a copy count; a null
		/// License is handled the same way, with a zero-pointer License.
		/// </summary>
		public static int PrintSpecified(string afdfilename, int startpage, int endpage, int startcopy, int endcopy, int printerindex, string optionalparams, License licenses, int nbroflicenses) 
		{ return afdPrintSpecified(afdfilename, startpage, endpage, startcopy, endcopy, printerindex, optionalparams, ref (licenses ?? new License(IntPtr.Zero)).ptr, nbroflicenses); }
		/// <summary>
		/// The PostScript and PDF exports take the same page and copy bounds as PrintSpecified,
		/// with an output file name in place of the printer index.
		/// </summary>
		public static int PrintGeneratePostscript(string afdfilename, int startpage, int endpage, int startcopy, int endcopy, string postscriptfilename, string optionalparams, License licenses, int nbroflicenses) 
		{ return afdPrintGeneratePostscript(afdfilename, startpage, endpage, startcopy, endcopy, postscriptfilename, optionalparams, ref (licenses ?? new License(IntPtr.Zero)).ptr, nbroflicenses); }
		public static int PrintGeneratePDF(string afdfilename, int startpage, int endpage, int startcopy, int endcopy, string pdffilename, string optionalparams, License licenses, int nbroflicenses) 
		{ return afdPrintGeneratePDF(afdfilename, startpage, endpage, startcopy, endcopy, pdffilename, optionalparams, ref (licenses ?? new License(IntPtr.Zero)).ptr, nbroflicenses); }
		/// <summary>
		/// The EPS export takes a single page and a single copy rather than ranges.
		/// </summary>
		public static int PrintGenerateEPS(string afdfilename, int page, int copy, string epsoutputfilename, string optionalparams, License licenses, int nbroflicenses)
		{ return afdPrintGenerateEPS(afdfilename, page, copy, epsoutputfilename, optionalparams, ref (licenses ?? new License(IntPtr.Zero)).ptr, nbroflicenses); }
		/// <summary>
		/// The buffer capacity of 256 is passed along with the buffer, and the version text is
		/// copied out even if the call returns false.
		/// </summary>
		public static bool PrintGetModuleVersion(out string versionbuf) 
		{ 
			StringBuilder SBversionbuf = new StringBuilder(256);
			Boolean ret;
			ret = afdPrintGetModuleVersion(SBversionbuf,256);
			versionbuf = SBversionbuf.ToString();
			return ret;
		}

		#endregion
		
		#region Internal Variables
		internal PrinterList(IntPtr p) { ownsdata = false; ptr = p; }
		internal PrinterList(IntPtr p, bool ownsdata) { this.ownsdata = ownsdata; ptr = p; }
		
		#endregion
		
		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			// Tell the garbage collector not to finalize.
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// The disposing flag is not consulted, so the finalizer performs the same native release
		/// as Dispose.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if(ownsdata && ptr != IntPtr.Zero) 
			{
				ownsdata = false;
				afdPrinterListDestroy(ref ptr);
			}
			
		}
		~PrinterList()
		{
			Dispose(false);
		}
		#endregion
	}
}
