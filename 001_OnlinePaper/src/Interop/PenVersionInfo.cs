using System.Runtime.InteropServices;

namespace Quabenor.DesktopSDK.PenComm.Interop
{
    /// <summary>
    /// Software and bootloader versions of a pen (pcGetVersionInfo).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public class PenVersionInfo
    {
        /// <summary>
        /// Each field is an inline ANSI buffer of MAX_VERSION_LEN bytes, one of which holds the
        /// terminating null. The field order must match the native struct.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PenAPI.MAX_VERSION_LEN)]
        public string SoftwareRev;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PenAPI.MAX_VERSION_LEN)]
        public string SoftwareSvnBranch;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PenAPI.MAX_VERSION_LEN)]
        public string SoftwareSvnRev;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PenAPI.MAX_VERSION_LEN)]
        public string SoftwareModified;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PenAPI.MAX_VERSION_LEN)]
        public string BootloaderSvnRev;
    }
}
