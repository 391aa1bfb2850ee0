/*
 * Wraps a native license, loaded either from a document by unique id or from an InputStream, and
 * exposes its fields through thin forwarding methods. The public constructors take ownership and
 * throw AFPException on a zero handle, while GetRootLicPart and the internal constructors wrap
 * handles without ownership unless told otherwise. Text fields are read into fixed 256-character
 * buffers and handed back through out parameters next to the native bool result. Release goes
 * through licDestroy, reached by Destroy or by Dispose and the finalizer, and ownsdata is cleared
 * before the call so these paths destroy the handle once.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Quabenor.DesktopSDK.AFP
{
 public class License : AFPObject, IDisposable
 {
#region constants
  /// <summary>
  /// These are const, so every caller that references them compiles the value in, and changing one
  /// means rebuilding those callers.
  /// </summary>
  public const string LicenseModuleVersion = "2.5.0.0_20";
  /// <summary>
  /// Negative codes -1200 to -1205, each a fixed named value that Int32 results can be compared
  /// against.
  /// </summary>
  public const Int32 LmHashError = -1200;
  public const Int32 LmRsaCryptoError = -1201;
  public const Int32 LmRsaKeyGenError = -1202;
  public const Int32 LmRsaKeyError = -1203;
  public const Int32 LmUnsupportedMajorVersion = -1204;
  public const Int32 LmUnsupportedMinorVersion = -1205;
  /// <summary>
  /// Ids 0 to 2, suited to the permissionid argument of AskPermission.
  /// </summary>
  public const Int32 SublicensingPermissionId = 0;
  public const Int32 DeallocationPermissionId = 1;
  public const Int32 PrintPermissionId = 2;
  public const string LicenseVersion = "2.0";
  public const string LicenseSpecVersion = "1.0";
#endregion
#region DLL imports
  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern IntPtr docLoadLicense(IntPtr iptAD, [MarshalAs(UnmanagedType.LPStr)] string ipUniqueId);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern IntPtr licLoad(IntPtr iptStream);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern void licDestroy(ref IntPtr ipptLicense);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern bool licAskPermission(IntPtr iptLicense, Int32 ilPermissionId, Int32 ilPermissionValue);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern bool licPAInLicense(IntPtr iptLicense, UInt64 iullPageAddress);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern Int32 licVerify(IntPtr iptLicense);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern Int32 licGetTotalNbrOfPagesLeft(IntPtr iptLicense);

  /// <summary>
  /// Each StringBuilder is marshalled as a writable ANSI buffer; the Int32 after it is the capacity
  /// the wrappers pass, which is 256 in every method below.
  /// </summary>
  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern bool licGetUniqueId(IntPtr iptLicense, StringBuilder opUId, Int32 lSize);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern Int32 licGetPermission(IntPtr iptLic, Int32 ilIndex);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern bool licGetPermissionName(IntPtr iptLic, Int32 ilIndex, StringBuilder opPerName, Int32 lSize);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern bool licGetParentUniqueId(IntPtr iptLic, StringBuilder opUId, Int32 lSize);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern bool licGetTypeName(IntPtr iptLic, StringBuilder opLicTypeName, Int32 ilSize);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern bool licGetName(IntPtr iptLic, StringBuilder opLicName, Int32 ilSize);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern bool licGetOwner(IntPtr iptLic, StringBuilder opLicOwner, Int32 ilSize);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern UInt64 licGetUserId(IntPtr iptLic);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern Int32 licGetNbrOfPermissions(IntPtr iptLic);

  /// <summary>
  /// [In, Out] makes the marshaller copy the array to native code and copy it back afterwards, so
  /// values written there reach the caller's array.
  /// </summary>
  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern bool licGetPermissions(IntPtr iptLic, [In, Out] Int32[] olaLicPermissions, Int32 ilSize);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern Int32 licGetExpireDate(IntPtr iptLic);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern Int32 licGetCreationDate(IntPtr iptLic);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern Int32 licGetPageHeight(IntPtr iptLic);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern Int32 licGetPageWidth(IntPtr iptLic);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern Int32 licGetSubLicenseLevel(IntPtr iptLic);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern Int32 licGetNbrOfPARanges(IntPtr iptLic);

  /// <summary>
  /// The three results come back through out parameters, which the marshaller fills from native
  /// memory after the call.
  /// </summary>
  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern bool licGetPageAddressRange(IntPtr iptLic, Int32 ilIndex,
                                  out UInt64 opullPAStart,
                                  out UInt64 opullPAStop,
                                  out Int32 opullPagesLeft);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern Int32 licGetTotalNbrOfPages(IntPtr iptLic);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern Int32 licGetPagesPerBook(IntPtr iptLic);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern bool licGetInfo(IntPtr iptLic, StringBuilder opInfo, Int32 ilSize);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern bool licGetPatternCategoryName(IntPtr iptLic, StringBuilder opCategoryName, Int32 ilSize);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern bool licGetVersion(IntPtr iptLic, StringBuilder opVersion, Int32 ilSize);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern bool licGetSignature(IntPtr iptLic, out byte opSignature, Int32 ilSize);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern UInt64 licGetAFDGUID(IntPtr iptLic);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern IntPtr licGetRootLicPart(IntPtr iptLicense);

  [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet=CharSet.Ansi, SetLastError=true)]
  private static extern bool licGetModuleVersion(IntPtr itpLic, StringBuilder opVersionBuf, Int32 ilBufSize);

#endregion
#region constructors

  /// <summary>
  /// uniqueid is marshalled as an ANSI string. A failed load shows up only as a zero handle, which
  /// is reported as AFPException.
  /// </summary>
  public License(LSDocument ad, string uniqueid)
  {
   ownsdata = true;
   ptr = docLoadLicense(ad.ptr, uniqueid);
   if( ptr == IntPtr.Zero )
   {
    throw new AFPException("Object Construction Failed");
   }
  }

  /// <summary>
  /// Only the stream's handle is used: the InputStream wrapper is not stored or disposed here, and
  /// its ownsdata stays unchanged.
  /// </summary>
  public License(InputStream stream)
  {
   ownsdata = true;
   ptr = licLoad(stream.ptr);
   if( ptr == IntPtr.Zero )
   {
    throw new AFPException("Object Construction Failed");
   }
  }

#endregion
#region methods

  /// <summary>
  /// ownsdata is cleared before the native destroy, so later Dispose and finalizer calls skip the
  /// release. ptr goes by reference, so the native call can overwrite it.
  /// </summary>
  public void Destroy()
  {
   ownsdata = false;
   licDestroy(ref ptr);
  }

  /// <summary>
  /// Both values go to native code unchecked; the PermissionId constants above supply the ids 0 to
  /// 2.
  /// </summary>
  public bool AskPermission(Int32 permissionid, Int32 permissionvalue)
  {
    bool _result = licAskPermission(ptr, permissionid, permissionvalue);
    return _result;
  }

  /// <summary>
  /// The address is passed as a raw UInt64 and the answer is the native bool.
  /// </summary>
  public bool PAInLicense(UInt64 pageaddress)
  {
    bool _result = licPAInLicense(ptr, pageaddress);
    return _result;
  }

  public Int32 Verify()
  {
    Int32 _result = licVerify(ptr);
    return _result;
  }

  public Int32 GetTotalNbrOfPagesLeft()
  {
    Int32 _result = licGetTotalNbrOfPagesLeft(ptr);
    return _result;
  }

  /// <summary>
  /// A fresh 256-character buffer is filled by native code. uid is set from it whatever bool comes
  /// back, so check the result before relying on the text.
  /// </summary>
  public bool GetUniqueId(
   out string uid)
  {
   StringBuilder uidBuf = new StringBuilder(256);
    bool _result = licGetUniqueId(ptr, uidBuf, 256);
   uid = uidBuf.ToString();
    return _result;
  }

  public Int32 GetPermission(Int32 index)
  {
    Int32 _result = licGetPermission(ptr, index);
    return _result;
  }

  /// <summary>
  /// Same buffer pattern as GetUniqueId; index is passed through without a range check.
  /// </summary>
  public bool GetPermissionName(
   Int32 index,
   out string pername)
  {
   StringBuilder pernameBuf = new StringBuilder(256);
    bool _result = licGetPermissionName(ptr, index, pernameBuf, 256);
   pername = pernameBuf.ToString();
    return _result;
  }

  /// <summary>
  /// Same 256-character buffer pattern, reading the parent's id instead of this license's own.
  /// </summary>
  public bool GetParentUniqueId(
   out string uid)
  {
   StringBuilder uidBuf = new StringBuilder(256);
    bool _result = licGetParentUniqueId(ptr, uidBuf, 256);
   uid = uidBuf.ToString();
    return _result;
  }

  /// <summary>
  /// The public name differs from the native export licGetTypeName; the buffer handling is the same
  /// as the other text getters.
  /// </summary>
  public bool GetTheTypeName(
   out string lictypename)
  {
   StringBuilder lictypenameBuf = new StringBuilder(256);
    bool _result = licGetTypeName(ptr, lictypenameBuf, 256);
   lictypename = lictypenameBuf.ToString();
    return _result;
  }

  /// <summary>
  /// Same buffer pattern: licname is taken from the buffer whatever the bool result is.
  /// </summary>
  public bool GetName(
   out string licname)
  {
   StringBuilder licnameBuf = new StringBuilder(256);
    bool _result = licGetName(ptr, licnameBuf, 256);
   licname = licnameBuf.ToString();
    return _result;
  }

  /// <summary>
  /// Same buffer pattern; licowner is set even when the native call returns false.
  /// </summary>
  public bool GetOwner(
   out string licowner)
  {
   StringBuilder licownerBuf = new StringBuilder(256);
    bool _result = licGetOwner(ptr, licownerBuf, 256);
   licowner = licownerBuf.ToString();
    return _result;
  }

  public UInt64 GetUserId()
  {
    UInt64 _result = licGetUserId(ptr);
    return _result;
  }

  public Int32 GetNbrOfPermissions()
  {
    Int32 _result = licGetNbrOfPermissions(ptr);
    return _result;
  }

  /// <summary>
  /// The caller allocates licpermissions. size is passed as given, and nothing here checks it
  /// against licpermissions.Length.
  /// </summary>
  public bool GetPermissions(
   Int32[] licpermissions,
   Int32 size)
  {
    bool _result = licGetPermissions(ptr, licpermissions, size);
    return _result;
  }

  /// <summary>
  /// Returned as the raw native Int32 with no conversion to a DateTime.
  /// </summary>
  public Int32 GetExpireDate()
  {
    Int32 _result = licGetExpireDate(ptr);
    return _result;
  }

  /// <summary>
  /// Raw native Int32, handled like GetExpireDate.
  /// </summary>
  public Int32 GetCreationDate()
  {
    Int32 _result = licGetCreationDate(ptr);
    return _result;
  }

  public Int32 GetPageHeight()
  {
    Int32 _result = licGetPageHeight(ptr);
    return _result;
  }

  public Int32 GetPageWidth()
  {
    Int32 _result = licGetPageWidth(ptr);
    return _result;
  }

  public Int32 GetSubLicenseLevel()
  {
    Int32 _result = licGetSubLicenseLevel(ptr);
    return _result;
  }

  public Int32 GetNbrOfPARanges()
  {
    Int32 _result = licGetNbrOfPARanges(ptr);
    return _result;
  }

  /// <summary>
  /// All three outputs are assigned by the native call through out parameters; index is not
  /// range-checked here.
  /// </summary>
  public bool GetPageAddressRange(
   Int32 index,
   out UInt64 pastart,
   out UInt64 pastop,
   out Int32 pagesleft)
  {
    bool _result = licGetPageAddressRange(ptr, index, out pastart, out pastop, out pagesleft);
    return _result;
  }

  public Int32 GetTotalNbrOfPages()
  {
    Int32 _result = licGetTotalNbrOfPages(ptr);
    return _result;
  }

  public Int32 GetPagesPerBook()
  {
    Int32 _result = licGetPagesPerBook(ptr);
    return _result;
  }

  /// <summary>
  /// Same 256-character buffer pattern; info is assigned from the buffer on either result.
  /// </summary>
  public bool GetInfo(
   out string info)
  {
   StringBuilder infoBuf = new StringBuilder(256);
    bool _result = licGetInfo(ptr, infoBuf, 256);
   info = infoBuf.ToString();
    return _result;
  }

  /// <summary>
  /// Same buffer pattern as the other text getters.
  /// </summary>
  public bool GetPatternCategoryName(
   out string categoryname)
  {
   StringBuilder categorynameBuf = new StringBuilder(256);
    bool _result = licGetPatternCategoryName(ptr, categorynameBuf, 256);
   categoryname = categorynameBuf.ToString();
    return _result;
  }

  /// <summary>
  /// Reads the version held by this license handle, which is separate from the LicenseVersion
  /// constant above.
  /// </summary>
  public bool GetVersion(
   out string version)
  {
   StringBuilder versionBuf = new StringBuilder(256);
    bool _result = licGetVersion(ptr, versionBuf, 256);
   version = versionBuf.ToString();
    return _result;
  }

  /// <summary>
  /// signature is a single byte out parameter, while size is forwarded to native code unchanged.
  /// </summary>
  public bool GetSignature(
   out byte signature,
   Int32 size)
  {
    bool _result = licGetSignature(ptr, out signature, size);
    return _result;
  }

  public UInt64 GetAFDGUID()
  {
    UInt64 _result = licGetAFDGUID(ptr);
    return _result;
  }

  /// <summary>
  /// The result is wrapped without ownership, so disposing it never destroys the native part. A
  /// zero handle is wrapped as it is instead of raising AFPException.
  /// </summary>
  public License GetRootLicPart()
  {
    License result = new License(licGetRootLicPart(ptr));
    return result;
  }

  /// <summary>
  /// Same buffer pattern; the text comes from the license handle, not from the LicenseModuleVersion
  /// constant.
  /// </summary>
  public bool GetModuleVersion(
   out string versionbuf)
  {
   StringBuilder versionbufBuf = new StringBuilder(256);
    bool _result = licGetModuleVersion(ptr, versionbufBuf, 256);
   versionbuf = versionbufBuf.ToString();
    return _result;
  }

#endregion
#region invisible constructors
  /// <summary>
  /// Non-owning wrap, used by GetRootLicPart.
  /// </summary>
  internal License(IntPtr p)
  {
   ownsdata = false;
   ptr = p;
  }

  /// <summary>
  /// Lets internal callers choose whether this wrapper will destroy the handle on disposal.
  /// </summary>
  internal License(IntPtr p, bool ownsdata)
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
  /// disposing is not read, so the release is the same from Dispose and from the finalizer.
  /// </summary>
  private void Dispose(bool disposing)
  {
   if( ownsdata && ptr != IntPtr.Zero )
   {
    ownsdata = false;
    licDestroy(ref ptr);
   }
  }

  ~License()
  {
   Dispose(false);
  }
#endregion
 }
}
