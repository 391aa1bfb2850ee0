using System.Runtime.InteropServices;

namespace Quabenor.DesktopSDK.PenComm.Interop
{
    /// <summary>
    /// Memory figures of a pen in bytes (pcGetMemoryStatus).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public class PenMemoryStatus
    {
        /// <summary>
        /// Six ulong fields of eight bytes each, 48 bytes in all. Their order must match the native
        /// struct.
        /// </summary>
        public ulong PenSize;
        public ulong MemoryTotal;
        public ulong MemoryFree;
        public ulong MemorySystem;
        public ulong MemoryApplication;
        public ulong MemoryFiles;
    }
}
