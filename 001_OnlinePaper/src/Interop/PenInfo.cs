using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Quabenor.DesktopSDK.PenComm.Interop
{
    /// <summary>
    /// The readings of a pen: id, type, memory, battery and versions, and its firmware update.
    /// A failing call throws (SmartpenExceptions.HandleResponse).
    /// </summary>
    public static class PenInfo
    {
        /// <summary>
        /// The firmware that Update puts on a pen: this file beside the PenComm library.
        /// </summary>
        public const string FirmwareFile = "firmware.dfu";

        /// <summary>
        /// The 64-bit id of the pen
        /// </summary>
        public static ulong PenId(PenHandle penHandle)
        {
            // Null buffer and zero length request the numeric id only; the zero service handle
            // means no open connection is used.
            ulong penId = 0;
            SmartpenExceptions.HandleResponse(PenAPI.pcGetPenId(penHandle, ref penId, ServiceHandle.Zero(), null, 0));
            return penId;
        }

        /// <summary>
        /// The serial of the pen (its id as text)
        /// </summary>
        public static bool PenId(PenHandle penHandle, ServiceHandle serviceHandle, ref string penSerial)
        {
            ulong penId = 0;
            // Holds MAX_PENID_LEN characters plus a terminator; the native call is told only
            // MAX_PENID_LEN.
            StringBuilder serial = new StringBuilder(PenAPI.MAX_PENID_LEN + 1);
            bool result = SmartpenExceptions.HandleResponse(PenAPI.pcGetPenId(penHandle, ref penId, serviceHandle, serial, PenAPI.MAX_PENID_LEN));
            penSerial = serial.ToString();
            return result;
        }

        /// <summary>
        /// The type of the pen
        /// </summary>
        public static PenTypeInfo PenType(PenHandle penHandle)
        {
            PenTypeInfo penType = new PenTypeInfo();
            // Returns null rather than a partly filled object when HandleResponse returns false.
            return SmartpenExceptions.HandleResponse(PenAPI.pcGetPenType(penHandle, penType, null, 0)) ? penType : null;
        }

        /// <summary>
        /// The type of the pen as text
        /// </summary>
        public static bool PenType(PenHandle penHandle, ref string penTypeText)
        {
            StringBuilder text = new StringBuilder(PenAPI.MAX_VERSION_LEN + 1);
            // A throwaway PenTypeInfo is passed because the call fills both; only the text is
            // kept.
            bool result = SmartpenExceptions.HandleResponse(PenAPI.pcGetPenType(penHandle, new PenTypeInfo(), text, PenAPI.MAX_VERSION_LEN));
            penTypeText = text.ToString();
            return result;
        }

        /// <summary>
        /// The memory figures of the pen
        /// </summary>
        public static PenMemoryStatus MemoryStatus(PenHandle penHandle)
        {
            PenMemoryStatus memory = new PenMemoryStatus();
            // The size tells the service how much it may write, so it must match the native
            // PenMemoryStatus layout.
            return SmartpenExceptions.HandleResponse(PenAPI.pcGetMemoryStatus(penHandle, memory,
                Marshal.SizeOf(typeof(PenMemoryStatus)), ServiceHandle.Zero())) ? memory : null;
        }

        /// <summary>
        /// The battery readings of the pen
        /// </summary>
        public static PenBatteryStatus BatteryData(PenHandle penHandle)
        {
            PenBatteryStatus battery = new PenBatteryStatus();
            return SmartpenExceptions.HandleResponse(PenAPI.pcGetBatteryStatus(penHandle, battery)) ? battery : null;
        }

        /// <summary>
        /// The software and bootloader versions of the pen
        /// </summary>
        public static PenVersionInfo VersionInfo(PenHandle penHandle)
        {
            PenVersionInfo version = new PenVersionInfo();
            return SmartpenExceptions.HandleResponse(PenAPI.pcGetVersionInfo(penHandle, version)) ? version : null;
        }

        /// <summary>
        /// Puts the pen in DFU mode and downloads FirmwareFile onto it.
        /// </summary>
        public static bool Update(PenHandle penHandle, ServiceHandle serviceHandle, PenAPI.ProgressCallback callback, object userData)
        {
            // Resolved from the assembly's folder rather than the current folder, so the file must
            // be deployed beside the library.
            string firmwareFile = Path.Combine(Path.GetDirectoryName(typeof(PenInfo).Assembly.Location), FirmwareFile);
            PenHandle dfuHandle = PenHandle.Zero();
            // Detaching yields a separate DFU handle, and the download below goes to that handle
            // rather than to penHandle.
            SmartpenExceptions.HandleResponse(PenAPI.pcDfuDetach(penHandle, ref dfuHandle, false));

            // userData is held only for the duration of the download and freed in finally, even on
            // a throw, so the callback must not use it afterwards.
            GCHandle handle = GCHandle.Alloc(userData);
            try
            {
                return SmartpenExceptions.HandleResponse(PenAPI.pcDfuDownload(dfuHandle, firmwareFile, callback, GCHandle.ToIntPtr(handle)));
            }
            finally
            {
                handle.Free();
            }
        }
    }
}
