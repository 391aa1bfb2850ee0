using System.Runtime.InteropServices;

namespace Quabenor.DesktopSDK.PenComm.Interop
{
    /// <summary>
    /// Data sent by a pen to an application (DataCallback).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public class PenDataCallbackInfo
    {
    }
}
