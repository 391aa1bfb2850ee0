using System.Runtime.InteropServices;

namespace Quabenor.DesktopSDK.PenComm.Interop
{
    /// <summary>
    /// A package installed on the pen (pcGetPenletItem, PenletInfoCallback).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public class PackageInfo
    {
        /// <summary>
        /// ByValTStr fields are fixed-size ANSI arrays stored inline, so their order and each
        /// SizeConst must match the native struct. Longer text is cut to SizeConst minus one
        /// characters.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PenAPI.MAX_PACKAGE_NAME_LEN)]
        public string Name;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PenAPI.MAX_PENLET_CLASS_LEN)]
        public string PenletClass;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PenAPI.MAX_PACKAGE_PATH_LEN)]
        public string Path;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PenAPI.MAX_PACKAGE_CATEGORY_LEN)]
        public string Category;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PenAPI.MAX_PACKAGE_GROUP_LEN)]
        public string Group;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PenAPI.MAX_PACKAGE_VERSION_LEN)]
        public string Version;
    }
}
