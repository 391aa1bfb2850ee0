using System.Runtime.InteropServices;

namespace Quabenor.DesktopSDK.PenComm.Interop
{
    /// <summary>
    /// Type of a pen (pcGetPenType).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public class PenTypeInfo
    {
        /// <summary>
        /// Marshals as the enum's underlying integer, so the enum values must match the native type
        /// codes.
        /// </summary>
        public PenAPI.PenTypeTypes Type;
    }
}
