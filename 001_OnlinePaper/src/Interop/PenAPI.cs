/*
 * Declares the managed side of a native pen communication library, PenCommSdk.dll. It holds the
 * enums and size constants the native API exchanges, the P/Invoke signatures for each native entry
 * point, and the delegate types that native code calls back into. Handles flow through the imports
 * as values: pcStartObex, pcRegisterApp and pcRegisterPenlet write a ServiceHandle, AppHandle and
 * PackageHandle through ref parameters, and later calls take those handles by value. Most imports
 * return a PenResponseCode, whose text pcGetResponseText can produce. Delegates handed to native
 * code must stay referenced from managed code for as long as native code may call them, or the
 * garbage collector can reclaim them.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;

namespace Quabenor.DesktopSDK.PenComm.Interop {
    /// <summary>
    /// Static holder with no state of its own. Every native call goes through one of its internal
    /// extern methods, and the enums and constants are public.
    /// </summary>
    public static class PenAPI {
        /// <summary>
        /// Every import names this DLL, so it is loaded on the first extern call. If it is missing,
        /// that first call throws DllNotFoundException rather than failing at startup.
        /// </summary>
        private const string PENCOMM_DLL_NAME = "PenCommSdk.dll";


        // Define error codes that we will post from the SDK
        public enum PenResponseCode : int {
            /// <summary>
            /// LS_OK is zero and LS_EOF is the only positive code; every other value is negative.
            /// The negative codes fall into bands, such as -1 to -9, -100s, -200s, -300s, -400s,
            /// -1001 to -2000 and -8000s, so a result check is usually value &lt; 0 or value !=
            /// LS_OK.
            /// </summary>
            LS_OK = 0,
            LS_EOF = 1,
            LS_OUT_OF_MEMORY = -1,
            LS_PARSE_ERROR = -2,
            LS_DEVICE_ERROR = -3,
            LS_ILLEGAL_ARGUMENT = -4,
            LS_FILE_OPEN_ERROR = -5,
            LS_DATA_INVALID = -6,
            LS_IO_ERROR = -7,
            LS_IOCTL_ERROR = -8,
            LS_IOCTL_RESP_ERR = -9,
            /// <summary>
            /// Codes in the -100 band are returned with the pen name prefix; their wording can be
            /// fetched at run time through pcGetResponseText.
            /// </summary>
            LS_PEN_LOCKED = -100,
            LS_PEN_PENDING_REMOVAL = -101,
            LS_PEN_NOTFOUND = -102,
            LS_PEN_STATE_INVALID = -103,
            LS_PEN_SERVICE_INVALID = -104,
            LS_PEN_OUT_OF_SPACE = -105,
            LS_DFU_STATE_INVALID = -204,
            LS_DFU_STATUS_INVALID = -205,
            LS_DFU_FILE_INVALID = -206,
            LS_PIPE_OPEN_ERROR = -305,
            LS_PIPE_MAX = -306,
            LS_PIPE_TIMEOUT = -307,
            LS_PIPE_IO_ERROR = -308,
            LS_PIPE_RESP_ERROR = -309,
            LS_SERVICE_UNAVAILABLE = -400,
            LS_SERVICE_UNKNOWN_CMD = -401,
            /// <summary>
            /// The OBEX band runs from -1001 to -2000; -1998 and -1999 sit apart from the
            /// consecutive run -1001 to -1010.
            /// </summary>
            LS_OBEX_CONNECT_ERROR = -1001,
            LS_OBEX_OUT_OF_MEMORY = -1002,
            LS_OBEX_TRANSFER_ABORT = -1003,
            LS_OBEX_MEM_ERROR = -1004,
            LS_OBEX_SERVICE_ERROR = -1005,
            LS_OBEX_NOT_FOUND = -1006,
            LS_OBEX_CONFLICT = -1007,
            LS_OBEX_INTERNAL_ERROR = -1008,
            LS_OBEX_BAD_REQUEST = -1009,
            LS_OBEX_DATABASE_LOCKED = -1010,
            LS_OBEX_OTHER_ERROR = -1998,
            LS_OBEX_UNDEFINED = -1999,
            LS_OBEX_QUERY_TOO_LONG = -2000,
            /// <summary>
            /// The two driver codes are -8001 and -8002; -9999 is the lowest value in the enum.
            /// </summary>
            LS_DRIVER_ERROR_CDC = -8001,
            LS_DRIVER_ERROR_VENDOR = -8002,
            LS_UNEXPECTED_ERROR = -9999,
        }

        /// <summary>
        /// Values 0 to 3 are consecutive and Disabled stands apart at 100. Any code that
        /// range-checks this enum must allow that gap.
        /// </summary>
        public enum AutoStartTypes : int {
            NotSet = 0,
            StartAlways = 1,
            StartNewDataOnly = 2,
            StartNewDataOrNewPen = 3,
            Disabled = 100
        }

        /// <summary>
        /// Returned by a DataCallback to the native caller, so the handler's return value picks one
        /// of these three int values.
        /// </summary>
        public enum DataOpTypes : int {
            Continue = 0,
            AbortAndRetry = 1,
            AbortAndRemove = 2
        }

        /// <summary>
        /// Three int values, 0 to 2, with 2 combining both "last" meanings in a single value.
        /// </summary>
        public enum DataPacketStatus : int {
            MorePackets = 0,
            LastPacket = 1,
            LastPacketAndLastFile = 2
        }

        /// <summary>
        /// pcGetPenState writes one of these through a ref int. pcGetPenStateText turns a value
        /// into display text in a caller-sized buffer, for which MAX_PENSTATE_LEN (25) is the
        /// declared size.
        /// </summary>
        public enum PenStateTypes : int {
            PenStateUnknown = 0,
            PenStateNormal = 1,
            PenStateDfuDetach = 2,
            PenStateDfu = 3,
            PenStateDfuDownload = 4,
            PenStatePendingRemoval = 5,
            PenStateRemoved = 6
        }

        // Define mask values for event notifications
        public enum PenEventTypes : int {
            /// <summary>
            /// Apart from Unknown (0), each value is a single bit, so they combine with | into the
            /// regEventBitMask passed to pcRegisterEventCallback. Unknown cannot be selected by a
            /// mask, because 0 sets no bit.
            /// </summary>
            PenEventUnknown = 0,
            PenEventAttached = 1,
            PenEventDetached = 2,
            PenEventComplete = 4,
            PenEventDataAvail = 0x08,
            PenEventNewPenlet = 0x10,
            PenEventDataProgress = 0x20,
        }

        /// <summary>
        /// Emulator is 0xFFFF, which is 65535.
        /// </summary>
        public enum PenTypeTypes : int {
            Pulse = 1,
            Titanium_Pulse = 2,
            Echo = 3,
            Emulator = 0xFFFF,
            MemSize_1GB = 1,
            MemSize_2GB = 2,
            MemSize_4GB = 3,
            MemSize_8GB = 4
        }

        /// <summary>
        /// Seven consecutive values starting at 1, with no zero member, so
        /// default(PackageAttribType) is not a named value.
        /// </summary>
        public enum PackageAttribType : int {
            Category = 1,
            Group = 2,
            GroupVersion = 3,
            Locked = 4,
            Private = 5,
            Name = 6,
            Version = 7
        }

        /// <summary>
        /// pcSetPenProperty and pcGetPenProperty take the key as a plain int, so these members must
        /// be cast. PenId is 0, while the other keys start at 0x8000 (32768), and ACLicenseKey is
        /// 0x8100 (33024).
        /// </summary>
        public enum PenPropertyKeys : int {
            PenId = 0x0,
            WeddingRing = 0x8000,
            LastCrash = 0x8001,
            LastPenletChange = 0x8002,
            UserTime = 0x8003,
            RtcTime = 0x8004,
            MemoryInfo = 0x8005,
            PenType = 0x8006,
            UserCert = 0x8010,
            PenName = 0x8011,
            ACLicenseKey = 0x8100
        }

        // Define constants from PenCommSdk.h
        public const int MAX_PACKAGE_NAME_LEN = 64;
        /// <summary>
        /// Buffer sizes for the string fields and StringBuilder arguments exchanged with the native
        /// side; a StringBuilder's capacity should be at least the length passed with it.
        /// </summary>
        public const int MAX_PENLET_CLASS_LEN = 256;
        public const int MAX_PACKAGE_PATH_LEN = 128;
        public const int MAX_PACKAGE_CATEGORY_LEN = 256;
        public const int MAX_PACKAGE_GROUP_LEN = 128;
        public const int MAX_PACKAGE_VERSION_LEN = 16;
        public const int MAX_GUID_LEN = 48;

        /// <summary>
        /// Size limits for battery, memory, version and time text; the parentheses do not change
        /// the values.
        /// </summary>
        public const int MAX_BATTERY_VOLT_LEN = (7);
        public const int MAX_BATTERY_LEVEL_LEN = (5);
        public const int MAX_BATTERY_TEMP_LEN = (4);
        public const int MAX_MEMORY_LEN = (13);
        public const int MAX_VERSION_LEN = (32);
        public const int MAX_TIME_LEN = (21);
        /// <summary>
        /// Typed uint to match the uint timeoutMs parameters of pcStartObex and pcInstallPenlet;
        /// 30000 ms is 30 seconds.
        /// </summary>
        public const uint DEFAULT_CONNECTION_TIMEOUT = 30000;
        public const int MAX_PULSE_VER_LEN = (84);
        public const int MAX_PENSTATE_LEN = 25;
        public const int MAX_RESPONSETEXT_LEN = 50;   // Max length of response text entry
        public const int MAX_PENID_LEN = 24;   // Max length of pen ID
        public const int MAX_PACKAGE_ATTRIB_VAL_LEN = 256;	// Max length of values sent via setAttrib calls
        /// <summary>
        /// Upper bound on pens, usable as the size of the array given to pcGetPenHandles.
        /// </summary>
        public const int MAX_PENS = 20;
        /// <summary>
        /// 260 matches the classic Windows path length limit.
        /// </summary>
        public const int MAX_PATH = 260;
        public const int MAX_DESKTOP_APP_DESC = 256;
        public const int MAX_DESKTOP_APP_VER = 32;
        public const int MAX_DESKTOP_META_NAME = 64;
        public const int MAX_DESKTOP_META_VER = 32;
        public const int MAX_DESKTOP_META_SYS_INFO = 64;

        // Event Masks
        public const int EVENTS_ALL = 63;   // All events
        /// <summary>
        /// These three masks follow from PenEventTypes. EVENTS_ALL is 63 = 1+2+4+8+16+32,
        /// EVENTS_DEVICE is 3 = 1+2 (Attached, Detached) and EVENTS_DESKTOPSDK is 56 = 8+16+32.
        /// PenEventComplete (4) is therefore only included in EVENTS_ALL.
        /// </summary>
        public const int EVENTS_DEVICE = 3;    // All (Attached, Detached)
        public const int EVENTS_DESKTOPSDK = 56;   // All desktop SDK events (DataAvail, NewPenlet, DataProgress)


        #region Unmanaged API signatures

        /// <summary>
        /// All imports share this attribute pattern. CharSet.Ansi marshals string and StringBuilder
        /// arguments as 8-bit ANSI text, and SetLastError lets Marshal.GetLastWin32Error read the
        /// native error right after the call. The imports use the default platform calling
        /// convention, while the callback delegates below declare Cdecl.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcLibraryInit();

        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcLibraryDeInit();

        /// <summary>
        /// [In, Out] on a class argument copies fields both ways, so values native code writes into
        /// metaInfo appear in the managed object after the call.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcConfigureMetaInfo(
            [In, Out, MarshalAs(UnmanagedType.LPStruct)] DesktopMetaInfo metaInfo);

        /// <summary>
        /// Native code keeps this callback beyond the call, so the delegate instance must be held
        /// in a field for as long as events are wanted. userData comes back unchanged as the last
        /// callback argument, and the mask is usually built from the EVENTS_* constants.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcRegisterEventCallback(PenEventCallback callback,
            IntPtr userData, int regEventBitMask);

        /// <summary>
        /// The pen count comes back through the ref int rather than the return value, which carries
        /// only the response code.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcFindPulse(ref int iPenCount);

        /// <summary>
        /// MarshalAs Bool sends a 4-byte Win32 BOOL; szLogFile goes across as an ANSI string.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError=true, CharSet=CharSet.Ansi)]
        internal static extern PenResponseCode pcConfigureLogging(
            [MarshalAs(UnmanagedType.Bool)] bool bEnableLogging,
            String szLogFile);

        /// <summary>
        /// Fills both the versionInfo object (copied back via [In, Out]) and the szVer text. verLen
        /// should equal the StringBuilder's capacity, for example MAX_VERSION_LEN (32).
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcVersion(
            [In, Out, MarshalAs(UnmanagedType.LPStruct)] PenSdkVersionInfo versionInfo,
            StringBuilder szVer, int verLen); 

        /// <summary>
        /// Same shape as pcVersion, for the service rather than the library.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcServiceVersion(
            [In, Out, MarshalAs(UnmanagedType.LPStruct)] PenSdkVersionInfo versionInfo,
            StringBuilder szVer, int verLen);

        /// <summary>
        /// Returns the state twice, as the enum value written through ref and as text written into
        /// penStateText, up to stateLen characters.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcGetPenState(PenHandle penHandle, ref PenStateTypes penState, StringBuilder penStateText, int stateLen);

        /// <summary>
        /// Needs no pen handle and only translates an existing state value into text.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcGetPenStateText(PenStateTypes penState, StringBuilder penStateText, int stateLen);

        /// <summary>
        /// The only import here that writes a ServiceHandle; the ServiceHandle parameters of later
        /// calls take the value produced by this call. timeoutMs is in milliseconds, so
        /// DEFAULT_CONNECTION_TIMEOUT gives 30 seconds.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcStartObex(ref ServiceHandle serviceHandle, PenHandle penHandle, uint timeoutMs);

        /// <summary>
        /// Takes the ServiceHandle from pcStartObex by value; pcAbort below takes it the same way.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcStopObex(ServiceHandle serviceHandle);

        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcAbort(ServiceHandle serviceHandle);

        /// <summary>
        /// Unlike most imports, this returns the count as a plain int, not a PenResponseCode.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern int pcGetPenCount();

        /// <summary>
        /// The caller allocates penHandles, and arraySize tells the native side how many slots
        /// exist. The int result is returned directly rather than as a PenResponseCode.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern int pcGetPenHandles(PenHandle[] penHandles, int arraySize); 

        /// <summary>
        /// Writes XML text into XmlOut up to size characters. The progress callback and userData
        /// are passed through for the duration of the call.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcGetPenInfo(PenHandle penHandle, ServiceHandle serviceHandle,
            ProgressCallback callback, IntPtr userData, StringBuilder XmlOut, int size);

        /// <summary>
        /// Returns the numeric ID through the ref ulong and the serial text into penSerial, bounded
        /// by penSerialLen.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcGetPenId(PenHandle penHandle, ref ulong penId, ServiceHandle serviceHandle, StringBuilder penSerial, int penSerialLen);

        /// <summary>
        /// Native code fills batteryData, and [In, Out] copies the fields back into the managed
        /// object.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcGetBatteryStatus(PenHandle penHandle,
            [In, Out, MarshalAs(UnmanagedType.LPStruct)] PenBatteryStatus batteryData);

        /// <summary>
        /// Unlike the battery call, the struct size is passed explicitly and a ServiceHandle is
        /// required.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcGetMemoryStatus(PenHandle penHandle, 
            [In, Out, MarshalAs(UnmanagedType.LPStruct)] PenMemoryStatus memoryData,int memoryDataSize,  ServiceHandle serviceHandle);

        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcGetVersionInfo(PenHandle penHandle, 
            [In, Out, MarshalAs(UnmanagedType.LPStruct)] PenVersionInfo versionInfo);
            
        /// <summary>
        /// Fills the PenTypeInfo object and a text form in penTypeStr, limited to penTypeStrLen.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcGetPenType(PenHandle penHandle,
            [In, Out, MarshalAs(UnmanagedType.LPStruct)] PenTypeInfo penType, 
            StringBuilder penTypeStr, int penTypeStrLen);

        /// <summary>
        /// This overload takes the new-handle slot as a raw pointer, so a caller can pass
        /// IntPtr.Zero or its own unmanaged memory.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcDfuDetach(PenHandle penHandle, IntPtr newPenHandle, [MarshalAs(UnmanagedType.Bool)] bool isDebug);

        /// <summary>
        /// This overload receives the new handle directly through ref.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcDfuDetach(PenHandle penHandle, ref PenHandle newPenHandle, [MarshalAs(UnmanagedType.Bool)] bool isDebug);

        /// <summary>
        /// firmwareFile is a path marshaled as ANSI text. The callback delegate must stay reachable
        /// at least until the call returns.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcDfuDownload(PenHandle penHandle, string firmwareFile, ProgressCallback callback, IntPtr userData);

        /// <summary>
        /// Same output pattern as pcGetPenInfo: text into a caller-sized StringBuilder with
        /// progress reporting.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcGetPenletInfo(PenHandle penHandle, ServiceHandle serviceHandle, ProgressCallback callback, IntPtr userData, StringBuilder penletInfo, int size);
            
        /// <summary>
        /// Reports the count through ref int; pcGetPenletItem then fills one PackageInfo for a
        /// given packageIndex.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcGetPenletCount(PenHandle penHandle, ref int penletCount);

        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcGetPenletItem(PenHandle penHandle, int packageIndex,
            [In, Out, MarshalAs(UnmanagedType.LPStruct)] PackageInfo packageInfo);
            
        /// <summary>
        /// The certIdentifer and certSignature strings travel as ANSI text alongside the penlet
        /// path, and timeoutMs is in milliseconds.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcInstallPenlet(PenHandle penHandle,
            ServiceHandle serviceHandle, string penletPath, string certIdentifer, 
            string certSignature, uint timeoutMs, ProgressCallback callback, IntPtr userData);
           
        /// <summary>
        /// Identifies the penlet by class name, which MAX_PENLET_CLASS_LEN (256) bounds.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcUninstallPenlet(PenHandle penHandle,
            ServiceHandle serviceHandle, string className);

        /// <summary>
        /// pairCount must match the number of entries sent from attribPairs, and [In, Out] copies
        /// native changes back into the array elements.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcSetPenletAttrib(PenHandle penHandle,
            ServiceHandle serviceHandle, string className,
            [In, Out]PackageAttribPair[] attribPairs, int pairCount);

        //New SPP API
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcInstallCertificate(PenHandle penHandle,
            ServiceHandle serviceHandle, string certificate, int size);

        /// <summary>
        /// Offers two ways to receive results in one call: per-item ChangeListCallback calls and
        /// text written into changeList up to size characters. The time argument is a 64-bit
        /// unsigned value.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcGetChangeList(PenHandle penHandle,
            ServiceHandle serviceHandle, ulong time, ChangeListCallback dataCallback, 
            ProgressCallback progressCallback, IntPtr userData, StringBuilder changeList, 
            int size, string parameters);

        /// <summary>
        /// File variant of pcGetChangeList: output goes to destFile instead of a buffer or data
        /// callback.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcGetChangeListFile(PenHandle penHandle,
            ServiceHandle serviceHandle, ulong time, string destFile, ProgressCallback progressCallback,
            IntPtr userData, string parameters);

        /// <summary>
        /// Copies data for the named penlet into destFile; appParam is passed through as text.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcGetPenData(PenHandle penHandle,
            ServiceHandle serviceHandle, string penlet, ulong time, string destFile,
            ProgressCallback callback, IntPtr userData, string appParam);
        
        /// <summary>
        /// Counterpart of pcGetPenData, sending srcFile to the named penlet.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcPutPenData(PenHandle penHandle,
            ServiceHandle serviceHandle, string penlet, string srcFile, ProgressCallback callback, IntPtr userData); 
        
        /// <summary>
        /// Image transfers use a single fileName as destination here and as source in
        /// pcPutPenImage.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcGetPenImage(PenHandle penHandle, ServiceHandle serviceHandle,
            string fileName, ProgressCallback callback, IntPtr userData);
        
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcPutPenImage(PenHandle penHandle, ServiceHandle serviceHandle,
            string fileName, ProgressCallback callback, IntPtr userData);

        /// <summary>
        /// Sends a command string to a penlet. Reply text arrives through PackageCommandCallback as
        /// a buffer and size, and progress arrives through the second callback.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcLSPCommand(PenHandle penHandle, ServiceHandle serviceHandle,
            string penlet, string command, PackageCommandCallback dataCallback, 
            ProgressCallback progressCallback, IntPtr userData);

        /// <summary>
        /// No length is passed, so the native side determines how many bytes of weddingRing it
        /// reads.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcSetWeddingRing(PenHandle penHandle, ServiceHandle serviceHandle, byte[] weddingRing);
        
        /// <summary>
        /// Takes a raw pointer, so the caller must supply unmanaged memory large enough for the
        /// native write and free it afterwards.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcGetWeddingRing(PenHandle penHandle, ServiceHandle serviceHandle, IntPtr weddingRing);

        /// <summary>
        /// The property key is a plain int; cast a PenPropertyKeys member. A byte[] argument is
        /// pinned during the call, so valueSize should not exceed value.Length.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcSetPenProperty(PenHandle penHandle, ServiceHandle serviceHandle, int propery, byte[] value, int valueSize);

        /// <summary>
        /// Native code writes into the pinned value array and reports the real length in
        /// actualSize, which may differ from valueSize.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcGetPenProperty(PenHandle penHandle, ServiceHandle serviceHandle, int propery, byte[] value, int valueSize, ref int actualSize);
        
        /// <summary>
        /// Returns the pen clock as a 64-bit unsigned value through ref.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcGetRtcTime(PenHandle penHandle, ServiceHandle serviceHandle, ref ulong time);
        
        /// <summary>
        /// Reads two 64-bit values in one call; pcSetUserTime writes the same pair by value.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcGetUserTime(PenHandle penHandle, ServiceHandle serviceHandle, ref ulong userTime, ref ulong rtcTime);

        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcSetUserTime(PenHandle penHandle, ServiceHandle serviceHandle, ulong userTime, ulong rtcTime);

        /// <summary>
        /// Sends a command string, with its output written to the file named by outputFile.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcPenCommand(PenHandle penHandle, ServiceHandle serviceHandle, 
            string command, string outputFile);
       
        /// <summary>
        /// Like the next two calls, it takes only the pen and service handles and reports success
        /// through the response code.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcPenMasterReset(PenHandle penHandle, ServiceHandle serviceHandle);

        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcPenRemoveUserData(PenHandle penHandle, ServiceHandle serviceHandle);
        
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcPenFlushFS(PenHandle penHandle, ServiceHandle serviceHandle);

        /// <summary>
        /// filterJava is marshaled as a 4-byte BOOL; output goes to debugFile.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcGetDebugRam(PenHandle penHandle, ServiceHandle serviceHandle, string debugFile, [MarshalAs(UnmanagedType.Bool)] bool filterJava);
        
        /// <summary>
        /// Streams debug text through the callback instead of writing a file; the delegate must
        /// stay reachable while native code may call it.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcRealtimeDebug(PenHandle penHandle, ServiceHandle serviceHandle, RealtimeDebugCallback debugCallback, IntPtr userData);
        
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcGetRealtimeDebug(PenHandle penHandle, ServiceHandle serviceHandle, string debugFile, [MarshalAs(UnmanagedType.Bool)]bool filterJava);

        /// <summary>
        /// Writes its output to debugFile, like the other debug calls.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcGetDebugRamList(PenHandle penHandle, ServiceHandle serviceHandle, string debugFile);

        // -- PenCommSdk General Utility Methods -- //

        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcLogEvent(string eventCategory, string eventText);

        /// <summary>
        /// Turns any PenResponseCode into text in respBuf; respBufLen should be the buffer
        /// capacity, and MAX_RESPONSETEXT_LEN (50) is the declared limit.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcGetResponseText(PenResponseCode penResponseCode, StringBuilder respBuf, int respBufLen);



        // -------- Desktop SDK APIs ------ //

        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcLockPen(PenHandle penHandle);

        /// <summary>
        /// Takes only a pen handle, like pcLockPen.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcUnLockPen(PenHandle penHandle);

        /// <summary>
        /// The only import that writes an AppHandle; the app calls below take that handle by value.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcRegisterApp(ref AppHandle appHandle, 
            [In, Out, MarshalAs(UnmanagedType.LPStruct)] RegAppInfo regAppInfo);

        // -- Auto start pen service on pen comms attach
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcSetAutoStartPens(AppHandle appHandle, string penTypes);

        /// <summary>
        /// Takes the AppHandle produced by pcRegisterApp.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcUnRegisterApp(AppHandle appHandle);

        /// <summary>
        /// Each registered app is reported through one RegAppCallback call, with userData passed
        /// back unchanged.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcListRegisteredApps(RegAppCallback registeredAppCallback, IntPtr userData);

        /// <summary>
        /// The Get and Set pair share one RegAppInfo shape; [In, Out] copies native writes back in
        /// both.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcGetRegisteredApp(AppHandle appHandle, 
            [In, Out, MarshalAs(UnmanagedType.LPStruct)] RegAppInfo regAppInfo);

        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcSetRegisteredApp(AppHandle appHandle, 
            [In, Out, MarshalAs(UnmanagedType.LPStruct)] RegAppInfo regAppInfo);

        /// <summary>
        /// The only import that writes a PackageHandle; pcUnRegisterPenlet and
        /// pcGetRegisteredPenlet consume it.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcRegisterPenlet(ref PackageHandle packageHandle, 
            [In, Out, MarshalAs(UnmanagedType.LPStruct)] RegPackageInfo regPackageInfo);

        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcUnRegisterPenlet(PackageHandle packageHandle);

        /// <summary>
        /// Enumerates through RegPenletCallback, filtered by an AppHandle and a PenId passed by
        /// value.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcListRegisteredPenlets(AppHandle appHandle,
            PenId penId, RegPenletCallback regPenletCallback, IntPtr userData);

        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcGetRegisteredPenlet(PackageHandle p_packageHandle, 
            [In, Out, MarshalAs(UnmanagedType.LPStruct)] RegPackageInfo regPenletInfo);

        /// <summary>
        /// Native code keeps this callback, so keep the DataCallback instance referenced; its
        /// DataOpTypes return value goes back to native code.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcRegisterDataCallback(AppHandle appHandle, DataCallback dataCallback, IntPtr userData);

        // -- Auto start system on login
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcSetAutoLaunch(bool autoLaunch);

        /// <summary>
        /// A bool without MarshalAs is marshaled by default as a 4-byte Win32 BOOL, both here and
        /// in pcSetAutoLaunch.
        /// </summary>
        [DllImport(PENCOMM_DLL_NAME, SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern PenResponseCode pcGetAutoLaunch(ref bool autoLaunch);

        #endregion

        //------- CallBack Delegates -------- //

        // Delegate definition for the PenEventCallback.
        //   parameter-1  penHandle     Pen handle of the pen for which this callback is being fired
        //   parameter-2  eventType     Actual event that triggered the callback
        //   parameter-3  dataSize      Size in bytes of the data present in data argument
        //   parameter-4  data          Data returned with the event
        //   parameter-5  userData      User data passed at registration

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void PenEventCallback(PenHandle penHandle, PenEventTypes eventType, int dataSize, IntPtr data, IntPtr userData);

        /// <summary>
        /// Native code supplies the start time and two objects per call; [In, Out] lets the
        /// handler's edits reach native memory.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ChangeListCallback(ulong startTime,[In, Out, MarshalAs(UnmanagedType.LPStruct)] LspInfo lspInfo,
            [In, Out, MarshalAs(UnmanagedType.LPStruct)] PageChangeItem lspPageInfo, IntPtr userData);

        /// <summary>
        /// The handler's DataOpTypes result is sent back to native code as an int.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate DataOpTypes DataCallback(
            [In, Out, MarshalAs(UnmanagedType.LPStruct)] PenDataCallbackInfo dataInfo, IntPtr userParam);

        /// <summary>
        /// buffer arrives already converted to a managed string, and size is passed alongside it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void PackageCommandCallback(string buffer, int size, IntPtr userData);

        /// <summary>
        /// total and progress are 64-bit unsigned counts; the int result goes back to native code.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int ProgressCallback(PenHandle penHandle, ulong total, ulong progress, IntPtr userData);

        /// <summary>
        /// Receives one PackageInfo per call with userParam passed through; returns an int to
        /// native code.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int PenletInfoCallback(
            [In, Out, MarshalAs(UnmanagedType.LPStruct)] PackageInfo packageInfo, IntPtr userParam);

        /// <summary>
        /// Debug text arrives as a managed string with its size; the int result goes back to native
        /// code.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int RealtimeDebugCallback(PenHandle penHandle, string buffer, int size, IntPtr userData);

        /// <summary>
        /// Called once per registered app during pcListRegisteredApps, with the app's handle and
        /// details.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int RegAppCallback(AppHandle p_appHandle,
            [In, Out, MarshalAs(UnmanagedType.LPStruct)] RegAppInfo regAppInfo, 
            IntPtr userData);

        /// <summary>
        /// Called once per penlet during pcListRegisteredPenlets, with its PackageHandle and
        /// details.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int RegPenletCallback(PackageHandle penletHandle,
            [In, Out, MarshalAs(UnmanagedType.LPStruct)] RegPackageInfo regPenletInfo, 
            IntPtr userData);
    }    // end of PenAPI
}
