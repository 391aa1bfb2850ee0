using System.Runtime.InteropServices;

namespace Quabenor.DesktopSDK.PenComm.Interop
{
    /// <summary>
    /// Battery readings of a pen (pcGetBatteryStatus).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public class PenBatteryStatus
    {
        /// <summary>
        /// Readings arrive as fixed-length ANSI text, not numbers; order and sizes must match the
        /// native layout.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PenAPI.MAX_BATTERY_VOLT_LEN)]
        public string Voltage;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PenAPI.MAX_BATTERY_LEVEL_LEN)]
        public string Level;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PenAPI.MAX_BATTERY_TEMP_LEN)]
        public string Temperature;
    }
}
