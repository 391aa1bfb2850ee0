using System.Runtime.InteropServices;

namespace Quabenor.DesktopSDK.PenComm.Interop
{
    /// <summary>
    /// An application registered with the PenComm service (pcRegisterApp, pcGetRegisteredApp, pcSetRegisteredApp).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public class RegAppInfo
    {
        /// <summary>
        /// Inline ANSI buffers in native order. Each string fits its SizeConst less one byte for
        /// the terminating null.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PenAPI.MAX_GUID_LEN)]
        public string Guid;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PenAPI.MAX_DESKTOP_APP_DESC)]
        public string Description;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PenAPI.MAX_DESKTOP_APP_VER)]
        public string Version;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PenAPI.MAX_PATH)]
        public string Path;
        /// <summary>
        /// Sits between Path and AutoStartPens, so moving it shifts every later offset.
        /// </summary>
        public PenAPI.AutoStartTypes AutoStart;
        /// <summary>Comma separated pen types set by SetAutoStartPens</summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PenAPI.MAX_DESKTOP_APP_DESC)]
        public string AutoStartPens;
    }
}
