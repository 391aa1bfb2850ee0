using System;
using Quabenor.DesktopSDK.PenComm.Interop;

namespace Quabenor.DesktopSDK.PenComm
{
    /// <summary>
    /// SmartpenHardware class
    /// This class encapsulates hardware related functions that can be used with a Smartpen.
    /// </summary>
    public class SmartpenHardware : IEquatable<SmartpenHardware>
    {
        /// <summary>
        /// Starts as Zero, and the parameterless constructor leaves it so until PenHandle is set.
        /// </summary>
        private PenHandle _PenHandle = Quabenor.DesktopSDK.PenComm.PenHandle.Zero();

        /// <summary>
        /// Default SmartpenHardware constructor (no arguments)
        /// </summary>
        public SmartpenHardware() { }

        /// <summary>
        /// SmartpenHardware constructor - only supports constructing from a PenHandle
        /// </summary>
        /// <param name="penHandle">The penHandle of a Smartpen device</param>
        public SmartpenHardware(PenHandle penHandle)
        {
            PenHandle = penHandle;
        }

        /// <summary>
        /// Sets/Gets the internal PenHandle, associated with this SmartpenHardware object.
        /// </summary>
        public PenHandle PenHandle
        {
            set { _PenHandle = value; }
            get { return _PenHandle; }
        }

        /// <summary>
        /// Return an encapsulated name of the PenID.
        /// </summary>
        public ulong PenID
        {
            // This and every property below queries the pen again through PenInfo. Nothing is
            // cached, so each read is a native call and two reads may differ.
            get { return Interop.PenInfo.PenId(this.PenHandle); }
        }

        /// <summary>
        /// Return an encapsulated name of the PenSerial.
        /// </summary>
        public string PenSerial
        {
            get
            {
                string serial = "";
                // serial starts empty and is filled by ref. The call uses a Zero ServiceHandle.
                Interop.PenInfo.PenId(this.PenHandle, ServiceHandle.Zero(), ref serial);
                return serial;
            }
        }

        /// <summary>
        /// Return an encapsulated name of the PenType.
        /// </summary>
        public Interop.PenTypeInfo PenType
        {
            get { return Interop.PenInfo.PenType(this.PenHandle); }
        }

        /// <summary>
        /// Return an encapsulated name of the PenTypeText.
        /// </summary>
        public string PenTypeText
        {
            get
            {
                string penTypeText = "";
                // penTypeText starts empty and is filled by ref.
                Interop.PenInfo.PenType(this.PenHandle, ref penTypeText);
                return penTypeText;
            }
        }

        /// <summary>
        /// Return an encapsulated name of the PenMemoryStatus object.
        /// </summary>
        public Interop.PenMemoryStatus Memory
        {
            get { return Interop.PenInfo.MemoryStatus(this.PenHandle); }
        }

        /// <summary>
        /// Return an encapsulated name of the Memory.MemoryFree.
        /// </summary>
        public ulong MemoryFree
        {
            get
            {
                // A null status yields 0, which reads the same as a pen that reports 0 bytes.
                Interop.PenMemoryStatus memory = Interop.PenInfo.MemoryStatus(this.PenHandle);
                return memory is null ? (ulong)0 : memory.MemoryFree;
            }
        }

        /// <summary>
        /// Return an encapsulated name of the Memory.MemoryTotal.
        /// </summary>
        public ulong MemoryTotal
        {
            get
            {
                // Each memory property fetches the whole status again for just one field.
                Interop.PenMemoryStatus memory = Interop.PenInfo.MemoryStatus(this.PenHandle);
                return memory is null ? (ulong)0 : memory.MemoryTotal;
            }
        }

        /// <summary>
        /// Return the PenSize of the Memory structure for the pen associated with this object.
        /// This is the total amount of memory available for data storage.
        /// </summary>
        public ulong PenSize
        {
            get
            {
                Interop.PenMemoryStatus memory = Interop.PenInfo.MemoryStatus(this.PenHandle);
                return memory is null ? (ulong)0 : memory.PenSize;
            }
        }

        /// <summary>
        /// Return an encapsulated name of the Memory.MemorySystem.
        /// This is the sum of all memory reserved and allocated for system use,
        /// including system firmware, System reserved, device status, store configuration, etc.
        /// </summary>
        public ulong MemorySystem
        {
            get
            {
                Interop.PenMemoryStatus memory = Interop.PenInfo.MemoryStatus(this.PenHandle);
                return memory is null ? (ulong)0 : memory.MemorySystem;
            }
        }

        /// <summary>
        /// Return an encapsulated name of the Memory.MemoryAppication.
        /// This is the sum of all memory reserved and allocated for application firmware.
        /// This may snot be the total applications currentnly installed on the pen.
        /// To get the total applications installed, you must perform a count of all 
        /// Penlets/Exbibits seen on the pen.
        /// </summary>
        public ulong MemoryApplication
        {
            get
            {
                Interop.PenMemoryStatus memory = Interop.PenInfo.MemoryStatus(this.PenHandle);
                return memory is null ? (ulong)0 : memory.MemoryApplication;
            }
        }

        /// <summary>
        /// Return an encapsulated name of the Memory.MemoryFiles.
        /// This is the sum of all memory reserved and allocated for file storage.
        /// </summary>
        public ulong MemoryFiles
        {
            get
            {
                Interop.PenMemoryStatus memory = Interop.PenInfo.MemoryStatus(this.PenHandle);
                return memory is null ? (ulong)0 : memory.MemoryFiles;
            }
        }

        /// <summary>
        /// Return an encapsulated name of the PenBatteryStatus object.
        /// </summary>
        public Interop.PenBatteryStatus Battery
        {
            get { return Interop.PenInfo.BatteryData(this.PenHandle); }
        }
        
        /// <summary>
        /// Return an encapsulated name of the Battery.Voltage.
        /// </summary>
        public string BatteryVoltage
        {
            get
            {
                Interop.PenBatteryStatus battery = Interop.PenInfo.BatteryData(this.PenHandle);
                // A null battery status yields an empty string rather than null.
                return battery is null ? string.Empty : battery.Voltage;
            }
        }

        /// <summary>
        /// Return an encapsulated name of the Battery.Level.
        /// </summary>
        public string BatteryLevel
        {
            get
            {
                Interop.PenBatteryStatus battery = Interop.PenInfo.BatteryData(this.PenHandle);
                return battery is null ? string.Empty : battery.Level;
            }
        }

        /// <summary>
        /// Return an encapsulated name of the Battery.Temperature.
        /// </summary>
        public string BatteryTemperature
        {
            get
            {
                Interop.PenBatteryStatus battery = Interop.PenInfo.BatteryData(this.PenHandle);
                return battery is null ? string.Empty : battery.Temperature;
            }
        }

        /// <summary>
        /// Return an encapsulated name of the PenVersionInfo object.
        /// </summary>
        public Interop.PenVersionInfo Version
        {
            get { return Interop.PenInfo.VersionInfo(this.PenHandle); }
        }

        /// <summary>
        /// Return an encapsulated name of the Version.SoftwareRev.
        /// This string contains the Quabenor Public Release identifier, suitable
        /// for display to a user.  This string does not provide the same level of
        /// detail as what is returned by the SoftwareSvnRev.
        /// </summary>
        public string SoftwareRev
        {
            get
            {
                // A null version info yields an empty string rather than null, which
                // SoftwareVersion then parses.
                Interop.PenVersionInfo version = Interop.PenInfo.VersionInfo(this.PenHandle);
                return version is null ? string.Empty : version.SoftwareRev;
            }
        }

        /// <summary>
        /// Return an encapsulated name of the Version.SoftwareSvnBranch.
        /// </summary>
        public string SoftwareSvnBranch
        {
            get
            {
                Interop.PenVersionInfo version = Interop.PenInfo.VersionInfo(this.PenHandle);
                return version is null ? string.Empty : version.SoftwareSvnBranch;
            }
        }

        /// <summary>
        /// Return an encapsulated name of the Version.SoftwareSvnRev.
        /// This string contains the Quabenor File System Identifier (LFSID)
        /// This is a time stamp string of UTC time and the seconds since EPOCH.
        /// It represents the base performance characteristics and capabilities
        /// for the pen.  LFSID specification details why the format was chosen.
        /// </summary>
        public string SoftwareSvnRev
        {
            get
            {
                Interop.PenVersionInfo version = Interop.PenInfo.VersionInfo(this.PenHandle);
                return version is null ? string.Empty : version.SoftwareSvnRev;
            }
        }

        /// <summary>
        /// Return an encapsulated name of the Version.SoftwareModified.
        /// </summary>
        public string SoftwareModified
        {
            get
            {
                Interop.PenVersionInfo version = Interop.PenInfo.VersionInfo(this.PenHandle);
                return version is null ? string.Empty : version.SoftwareModified;
            }
        }

        /// <summary>
        /// Return an encapsulated name of the Version.BootloaderSvnRev.
        /// </summary>
        public string BootloaderSvnRev
        {
            get
            {
                Interop.PenVersionInfo version = Interop.PenInfo.VersionInfo(this.PenHandle);
                return version is null ? string.Empty : version.BootloaderSvnRev;
            }
        }

        /// <summary>
        /// Return an encapsulated name of the major/minor/trivial version number from the relative version string.
        /// </summary>
        public Version SoftwareVersion()
        {
            // These zeros are the result whenever parsing fails.
            int major = 0;
            int minor = 0;
            int trivial = 0;

            // Parse string for major/minor/trivial
            try
            {
                string softwareRev = SoftwareRev;
                // The digits follow the last dash. With no dash, LastIndexOf gives -1, so parsing
                // starts at 0. Example: "X-021104" gives 2.11.4.
                int versionStart = softwareRev.LastIndexOf("-") + 1;
                // Two characters each for major, minor and trivial. Fewer than six characters from
                // the start throws ArgumentOutOfRangeException, and an empty SoftwareRev gives
                // 0.0.0.
                string major_str = softwareRev.Substring(versionStart, 2);
                string minor_str = softwareRev.Substring(versionStart + 2, 2);
                string trivial_str = softwareRev.Substring(versionStart + 4, 2);

                // int.Parse throws FormatException on non-digits. Both kinds of exception end in
                // the catch below.
                major = int.Parse(major_str);
                minor = int.Parse(minor_str);
                trivial = int.Parse(trivial_str);
            }
            catch (Exception)
            {
                // No version or an unknown format: the zero defaults stand
                major = minor = trivial = 0;
            }

            // Store/return new object
            return new Version(major, minor, trivial);
        }


        /// <summary>
        /// Upgrade the Smartpen with the latest and greatest desktop build.
        /// </summary>
        /// <returns>true when successful and false when failed</returns>
        public bool Update()
        {
            // No callback is passed, and IntPtr.Zero goes in boxed as the object userData.
            return Update(null, IntPtr.Zero, ServiceHandle.Zero());
        }

        /// <summary>
        /// Upgrade the Smartpen with the latest and greatest desktop build while catching the 
        /// desktop status calls via the PenAPI.ProgressCallback delegate implementation.
        /// </summary>
        public bool Update(PenAPI.ProgressCallback callback, object userData)
        {
            return Update(callback, userData, ServiceHandle.Zero());
        }

        /// <summary>
        /// If the serviceHandle is passed in, diagnostic information is returned as well.
        /// </summary>
        public bool Update(PenAPI.ProgressCallback callback, object userData, ServiceHandle serviceHandle)
        {
            // Uses the handle as it is now; the result and any exception come from PenInfo.Update.
            return Interop.PenInfo.Update(this.PenHandle, serviceHandle, callback, userData);
        }

        /// <summary>
        /// Return an encapsulated collection of SmartpenHardware properties.
        /// </summary>
        public override string ToString()
        {
            // Each property read is its own pen query, seventeen in all, so the report can mix
            // values read at different moments.
            string printableState = ("Pen ID: " + this.PenID.ToString())
                + "\nPen Serial: " + this.PenSerial
                + "\nPen Type: " + this.PenTypeText
                + "\nMemory Free: " + this.MemoryFree.ToString()
                + "\nMemory Total: " + this.MemoryTotal.ToString()
                + "\nPen Size: " + this.PenSize.ToString()
                + "\nMemory System: " + this.MemorySystem.ToString()
                + "\nMemory Application: " + this.MemoryApplication.ToString()
                + "\nMemory Files: " + this.MemoryFiles.ToString()
                + "\nBattery Voltage: " + this.BatteryVoltage.ToString()
                + "\nBattery Level: " + this.BatteryLevel.ToString()
                + "\nBattery Temperature: " + this.BatteryTemperature.ToString()
                + "\nSoftware Rev: " + this.SoftwareRev.ToString()
                + "\nSoftware Svn Branch: " + this.SoftwareSvnBranch.ToString()
                + "\nSoftware Svn Rev: " + this.SoftwareSvnRev.ToString()
                + "\nSoftware Modified: " + this.SoftwareModified.ToString()
                + "\nBootloader Svn Rev: " + this.BootloaderSvnRev.ToString()
                + "\n";

            return printableState;
        }

        /// <summary>
        /// Provides IEquatable's Equals method for the SmartpenHardware object.
        /// Equality is determined by comparing the PenID properties.
        /// </summary>
        public bool Equals(SmartpenHardware obj)
        {
            // Compares PenIDs, which queries both pens. Two objects with different handles but the
            // same id are equal. obj != null is a reference check.
            return obj != null && obj.PenID.Equals(this.PenID);
        }

    }
}
