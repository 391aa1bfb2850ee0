/*
 * Wraps a native document handle kept in ptr and forwards most operations to a matching native
 * entry point, passing the handle first. Instances come from the public constructors and
 * CreateNewDoc, which own the handle and throw AFPException when the native open or create yields
 * IntPtr.Zero, or from internal constructors that wrap an existing handle with a chosen ownership
 * flag. Most results come back as raw ints or bools with no checking. Close, SaveAndClose and
 * Dispose all end the handle; Dispose and the finalizer call docClose only while ownsdata is set
 * and ptr is non-zero.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Quabenor.DesktopSDK.AFP
{
/// <summary>
/// Passed to the native functions as a plain integer, so renumbering these members changes what the
/// native side receives.
/// </summary>
public enum DocMountType
{
	DocMountDir = 0,
	DocMountZip = 1
}

/// <summary>
/// Marshaled as its integer value, like DocMountType; only the three-argument constructor passes
/// it.
/// </summary>
public enum DocOpenMode
{
	DocOpenRead  = 0,
	DocOpenReadWrite = 1
}

	public class LSDocument: AFPObject , IDisposable 
	{
   
		/// <summary>
		/// A block of named negative status values, -1100 through -1104. Nothing in this class
		/// compares results against them, so callers must check the int results themselves.
		/// </summary>
		public const int UnsupportedMajorVersion    =    -1100;
		public const int UnsupportedMinorVersion    =    -1101;
		public const int AlreadyCurrentVersion      =    -1102;
		public const int InvalidLicenseFile         =    -1103;
		public const int OverlappingPages           =    -1104;


		public const String DocumentCurrentVersion  =   "1.0"  ;
		public const String PatternCurrentVersion   =   "1.0"   ;
		/// <summary>
		/// The same text is embedded in every DllImport library name in this document, so the
		/// constant and the imports have to change together.
		/// </summary>
		public const String UmentModuleVersion      =   "2.5.0.0_20"      ;


    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern IntPtr docCreateNewDoc(string izPath, DocMountType itDocType);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern IntPtr docOpen(string izPath, DocMountType itDocType);

    /// <summary>
    /// Returns an int status and writes the new handle through the ref argument rather than
    /// returning it.
    /// </summary>
    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern int docOpenVerbose(string izPath, DocMountType itDocType, DocOpenMode itDocMode, ref IntPtr opptDoc);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern int docSave(IntPtr iptAD);

		[DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
		private static extern int docSaveAndClose(ref IntPtr ipptAD);

    /// <summary>
    /// Takes the handle by ref, so the native side can overwrite the caller's field. Close,
    /// SaveAndClose and Dispose pass the ptr field itself, not a copy.
    /// </summary>
    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern bool docClose(ref IntPtr ipptPD);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern IntPtr docGetReferenceToPageTemplate(IntPtr iptAD, int ilPageNbr);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern int docAddPageTemplate(IntPtr iptAD, int ilPageno, int ilWidth, int ilHeight, bool ieHasPattern, bool ieHidden);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern int docAddPageTemplateVerbose(IntPtr iptAD, int ilPageno, string ipBasePath, string ipRegionfile, string ipGfxfile, int ilWidth, int ilHeight, bool ieHasPattern, bool ieHidden);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern bool docDeletePageTemplate(IntPtr iptAD, int ilPageno, bool ieUsingVerbosePageSetting);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern bool docSetReservedPatternPages(IntPtr iptAD, int lPatternPages);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern int docGetReservedPatternPages(IntPtr iptAD);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern int docGetPageSizeBoundingBox(IntPtr iptAD, out int oplWidth, out int oplHeight);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern int docGetNumberOfPageTemplates(IntPtr iptAD);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern int docGetNumberOfPatternPageTemplates(IntPtr iptAD);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern int docGetNumberOfCopies(IntPtr iptAD);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern int docGetTotalNumberOfPageInstances(IntPtr iptAD);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern bool docIsLocked(IntPtr iptAD);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern void docLock(IntPtr iptAD);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern void docUnLock(IntPtr iptAD);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern int docAddLayoutResource(IntPtr iptAD, string izResourcePath, IntPtr iptSource);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern int docDeleteLayoutResource(IntPtr iptAD, string izResourcePath);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern int docAddUserData(IntPtr iptAD, string izUserDataPath, IntPtr iptSource);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern int docDeleteUserData(IntPtr iptAD, string izUserDataPath);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern bool docSaveStrokes(IntPtr iptAD, ulong iullPA, IntPtr iptAC, ulong iullPenid);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern int docAddLicense2(IntPtr iptAD, string ipLicFilename, bool ieVerifyAndSetGUID, IntPtr itpKP);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern bool docAddLicense(IntPtr iptAD, string ipLicFilename, bool ieVerifyAndSetGUID, IntPtr itpKP);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern bool docRemoveLicense(IntPtr iptAD, string ipUniqueId, bool ieKeepPARanges);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern bool docRemoveAllLicenses(IntPtr iptAD, bool ieKeepPARanges);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern int docGetPABoundingBox(IntPtr iptAD, out ulong opullPALow, out ulong opullPAHigh);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern int docAddPARange2(IntPtr iptAD, ulong iullStartPA, ulong iullStopPA);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern bool docAddPARange(IntPtr iptAD, ulong iullStartPA, ulong iullStopPA);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern bool docDeletePARange(IntPtr iptAD, ulong iullStartPA);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern bool docSetPatternFilename(IntPtr iptAD, string ipBuffer);

    /// <summary>
    /// The caller supplies both the buffer and its capacity; the wrappers below pass 256 for both.
    /// </summary>
    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern bool docGetPatternFilename(IntPtr iptAD, StringBuilder opBuffer, int buffersize);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern IntPtr docGetReferenceToAFD(IntPtr ipPD);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern IntPtr docGetReferenceToInfo(IntPtr iptAD);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern ulong docGetPAFromPageAndCopy(IntPtr iptAD, int ilPage, int ilCopy);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern bool docGetPageNumberFromPA(IntPtr iptAD, ulong ipullPA, out int olCopy, out int olPage);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern bool docMerge(IntPtr iptDocSource1, IntPtr iptDocSource2, IntPtr iptDocDest, ulong iullPageAddress, ulong iullPenId);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern int docMergeToStream(IntPtr iptDocSource1, IntPtr iptDocSource2, IntPtr iptOutStream, ulong iullPageAddress, ulong iullPenId);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern bool docSplit(IntPtr iptAD, string ipBaseOutputFileName, ulong iullPageAddress, ulong iullPenId, out int ilNbrOfCreatedDocs);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern ulong docCalculateGUID(IntPtr iptAD);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern bool docGetModuleVersion(IntPtr iptAD, StringBuilder opVersionBuf, int ilBufSize);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern DocMountType docGetMountType(IntPtr iptAD);

    [DllImport ("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
    private static extern int docConvertToCurrentVersion(string izSource, DocMountType itSourceMount, string izTarget);

		/// <summary>
		/// The result is wrapped in an owning instance before the zero check. If the check throws,
		/// that abandoned instance is later finalized, sees ptr == IntPtr.Zero and closes nothing.
		/// </summary>
		public static LSDocument CreateNewDoc(string path, DocMountType doctype)
		{
			LSDocument doc = new  LSDocument(docCreateNewDoc( path, doctype) , true);
			if (doc.ptr == IntPtr.Zero)
			{
				throw new AFPException("Object Construction Failed");
			}
			return doc;
		}

		/// <summary>
		/// If this constructor throws, the object's finalizer still runs later. Because ptr is
		/// zero, Dispose(false) skips docClose.
		/// </summary>
		public LSDocument(string path, DocMountType doctype)
		{
			ownsdata = true;

			ptr= docOpen( path, doctype);

			if (ptr == IntPtr.Zero)
			{
				throw new AFPException("Object Construction Failed");
			}
		}

		public LSDocument(string path, DocMountType doctype, DocOpenMode docmode)
		{
			ownsdata = true;

			// The int status is discarded. Failure is detected only by ptr still being IntPtr.Zero
			// after the call.
			docOpenVerbose( path, doctype, docmode, ref ptr);

			if (ptr == IntPtr.Zero)
			{
				throw new AFPException("Object Construction Failed");
			}
		}

		public int Save()
		{
			return docSave(ptr);
		}

		/// <summary>
		/// ownsdata stays true after this call. A later Dispose calls docClose again only if the
		/// native call left ptr non-zero.
		/// </summary>
		public int SaveAndClose()
		{
			return docSaveAndClose(ref ptr);
		}

		/// <summary>
		/// As with SaveAndClose, whether a later Dispose closes again depends on what the native
		/// call left in ptr.
		/// </summary>
		public bool Close()
		{
			return docClose(ref ptr);
		}

		/// <summary>
		/// The native result is wrapped without comparing it to IntPtr.Zero, so a failed lookup
		/// reaches the caller as a zero handle rather than an exception.
		/// </summary>
		public PageTemplate GetReferenceToPageTemplate(int pagenbr)
		{
			return new PageTemplate(docGetReferenceToPageTemplate(ptr,pagenbr));
		}

		public int AddPageTemplate(int pageno,	int width, int	height,	bool haspattern,  bool hidden)
		{
			return docAddPageTemplate( ptr,  pageno,  width,  height,  haspattern,   hidden);
		}

		public int AddPageTemplateVerbose(int pageno, string	basepath, string	regionfile, string	gfxfile,  int width, int	height,	bool haspattern, bool hidden)
		{
			return docAddPageTemplateVerbose( ptr, pageno,  basepath,  regionfile,  gfxfile,  width,  height, haspattern,  hidden);
		}

		public bool DeletePageTemplate(int pageno, bool usingverbosepagesetting) 
		{
			return docDeletePageTemplate( ptr, pageno, usingverbosepagesetting);
		}

		public bool SetReservedPatternPages(int patternpages) 
		{
			return docSetReservedPatternPages(ptr, patternpages);
		}

		public int GetReservedPatternPages() 
		{
			return docGetReservedPatternPages(ptr);
		}

		public int GetPageSizeBoundingBox(out int width, out int height)
		{
			return docGetPageSizeBoundingBox(ptr, out width, out height);
		}

		public int GetNumberOfPageTemplates()
		{
			return docGetNumberOfPageTemplates(ptr);
		}

		public int GetNumberOfPatternPageTemplates() 
		{
			return docGetNumberOfPatternPageTemplates(ptr);
		}

		public int GetNumberOfCopies() 
		{
			return docGetNumberOfCopies(ptr);
		}
		public int GetTotalNumberOfPageInstances()
		{
			return docGetTotalNumberOfPageInstances(ptr);
		}

		public bool IsLocked() 
		{
			return docIsLocked(ptr);
		}

		public void Lock() 
		{
			docLock(ptr);
		}

		public void UnLock() 
		{
			docUnLock(ptr);
		}

		/// <summary>
		/// Only source.ptr is passed on; source's ownership flag is not touched, so source's
		/// lifetime stays with the caller. A null source throws NullReferenceException before any
		/// native call.
		/// </summary>
		public int AddLayoutResource(string resourcepath, LSFile	source) 
		{
			return docAddLayoutResource(ptr, resourcepath, source.ptr);
		}

		public int DeleteLayoutResource(string resourcepath)
		{
			return docDeleteLayoutResource(ptr, resourcepath);
		}

		public int AddUserData(string userdatapath, LSFile	source)
		{
			return docAddUserData(ptr, userdatapath, source.ptr);
		}

		public int DeleteUserData(string userdatapath) 
		{
			return docDeleteUserData(ptr, userdatapath);
		}

		/// <summary>
		/// Like AddLayoutResource, this lends ac.ptr without changing ac's ownership.
		/// </summary>
		public bool SaveStrokes(ulong pa, StrokeCollection ac, ulong penid)
		{
			bool b = docSaveStrokes( ptr, pa, ac.ptr, penid);
			return b;
		} 

		/// <summary>
		/// AddLicense2 and AddLicense take identical arguments but call separate native entry
		/// points; this one returns an int status instead of a bool.
		/// </summary>
		public int AddLicense2(string licfilename, bool verifyandsetguid, KeyPair kp)
		{
			return docAddLicense2(ptr, licfilename, verifyandsetguid, kp.ptr);
		}


		public bool AddLicense(string licfilename, bool verifyandsetguid, KeyPair kp)
		{
			return docAddLicense(ptr, licfilename, verifyandsetguid, kp.ptr);
		}

		public bool RemoveLicense(string uniqueid, bool keepparanges)
		{
			return docRemoveLicense( ptr, uniqueid , keepparanges);
		}

		public bool RemoveAllLicenses(bool keepparanges)
		{
			return docRemoveAllLicenses( ptr, keepparanges);
		}

		/// <summary>
		/// Both out values are filled by the native call, and the int result is its status.
		/// </summary>
		public int GetPABoundingBox(out ulong palow, out ulong pahigh)
		{
			return docGetPABoundingBox(ptr, out palow,out  pahigh);
		}

		public int AddPARange2(ulong startpa, ulong stoppa)
		{
			return docAddPARange2(ptr,startpa,stoppa);
		}

	  	public bool AddPARange(ulong startpa, ulong stoppa)
		{
			return docAddPARange(ptr, startpa, stoppa);
		}

		public bool DeletePARange(ulong startpa)
		{
			return docDeletePARange( ptr, startpa);
		} 

		public bool SetPatternFilename(string buffer) 
		{
			return docSetPatternFilename(ptr, buffer);
		}

		/// <summary>
		/// A 256-character buffer is allocated, and the same capacity is passed so the native side
		/// knows its limit. The buffer's contents are copied to the out parameter even when the
		/// native call returns false.
		/// </summary>
		public bool GetPatternFilename(out String buffer)
		{
			StringBuilder buf = new StringBuilder(256);
			bool b = docGetPatternFilename(ptr, buf, 256);
			buffer = buf.ToString();
			return b;
		}

		/// <summary>
		/// Builds the wrapper with the one-argument constructor and does no zero check, the same as
		/// GetReferenceToInfo.
		/// </summary>
		public AFDCoreDoc GetReferenceToAFD()
		{
			return new AFDCoreDoc( docGetReferenceToAFD(ptr));
		}

		public DocumentInfo GetReferenceToInfo() 
		{
			return new DocumentInfo(docGetReferenceToInfo(ptr));
		}

		public UInt64 GetPAFromPageAndCopy(int page, int copy) 
		{
			return docGetPAFromPageAndCopy( ptr, page,copy);
		}

		/// <summary>
		/// The out parameters come in copy, page order, the reverse of GetPAFromPageAndCopy's page,
		/// copy arguments, so swapping them silently mixes the two values.
		/// </summary>
		public bool GetPageNumberFromPA(UInt64 pa, out int copy, out int page)
		{
			return docGetPageNumberFromPA( ptr, pa, out copy,out page);
		}

		/// <summary>
		/// This document is the first source. docsource2 and docdest only lend their handles;
		/// neither wrapper's ownership flag changes.
		/// </summary>
		public bool Merge(LSDocument docsource2,LSDocument docdest, ulong pageaddress, ulong penid) 
		{
			return docMerge( ptr,docsource2.ptr,docdest.ptr, pageaddress, penid);
		}

		/// <summary>
		/// outstream.ptr is lent the same way, and the int result is the native status.
		/// </summary>
		public int MergeToStream( LSDocument docsource2, OutputStream outstream, ulong pageaddress, ulong penid)
		{
			return docMergeToStream( ptr, docsource2.ptr, outstream.ptr, pageaddress, penid);
		}

		/// <summary>
		/// nbrofcreateddocs is written by the native call; the output files are named from
		/// baseoutputfilename.
		/// </summary>
		public bool Split(string baseoutputfilename, ulong pageaddress, ulong penid, out int nbrofcreateddocs)
		{
			return docSplit( ptr, baseoutputfilename, pageaddress, penid, out nbrofcreateddocs);
		}

		public UInt64 CalculateGUID() 
		{
			return docCalculateGUID(ptr);
		}

		/// <summary>
		/// Uses the same fixed 256-character buffer pattern as GetPatternFilename.
		/// </summary>
		public bool GetModuleVersion(out string versionbuf)
		{
			StringBuilder buf = new StringBuilder(256);
			bool b = docGetModuleVersion(ptr, buf, 256);
			versionbuf = buf.ToString();
			return b;
		}

		public DocMountType GetMountType()
		{
			return docGetMountType(ptr);
		}

		/// <summary>
		/// Static and path-based, so it needs no open document or handle. The int result is the
		/// native status.
		/// </summary>
		public static int ConvertToCurrentVersion(string source, DocMountType sourcemount, string target)	
		{
			return docConvertToCurrentVersion(source, sourcemount,target);
		}


		/// <summary>
		/// Non-owning: Dispose and the finalizer never close a handle wrapped this way.
		/// </summary>
		internal LSDocument(IntPtr p)
		{
			ownsdata = false;
			ptr = p;
		}

		/// <summary>
		/// CreateNewDoc uses this constructor with ownsdata true, which makes the instance
		/// responsible for docClose.
		/// </summary>
		internal LSDocument( IntPtr p, bool ownsdata)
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

		/// <summary>
		/// The disposing flag does not change the work done, so explicit disposal and finalization
		/// behave the same. ownsdata is cleared before docClose, so repeated calls are no-ops.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (ownsdata && ptr != IntPtr.Zero)
			{
				ownsdata = false;

				docClose(ref ptr);
			}
		}

		#endregion
		/// <summary>
		/// Closes the native document if Dispose was never called. This runs on the finalizer
		/// thread.
		/// </summary>
		~LSDocument()
		{
			Dispose(false);
		}
	}
}
