using System.Runtime.InteropServices;

namespace Quabenor.DesktopSDK.PenComm.Interop
{
    /// <summary>
    /// Meta information of the desktop application (pcConfigureMetaInfo).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public class DesktopMetaInfo
    {
    }
}
