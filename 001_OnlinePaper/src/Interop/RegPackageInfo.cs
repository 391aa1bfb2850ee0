using System.Runtime.InteropServices;

namespace Quabenor.DesktopSDK.PenComm.Interop
{
    /// <summary>
    /// A package registered for an application and a pen (pcRegisterPenlet, pcGetRegisteredPenlet).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public class RegPackageInfo
    {
        /// <summary>
        /// PenId and AppHandle are embedded by value ahead of the strings, with PenId taking eight
        /// bytes. The order must match the native struct.
        /// </summary>
        public PenId PenId;
        public AppHandle AppHandle;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PenAPI.MAX_PENLET_CLASS_LEN)]
        public string PenletClass;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PenAPI.MAX_PACKAGE_NAME_LEN)]
        public string Name;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PenAPI.MAX_PACKAGE_VERSION_LEN)]
        public string Version;
    }
}
