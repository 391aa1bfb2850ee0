using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Quabenor.DesktopSDK.PenComm;
using Quabenor.DesktopSDK.PenComm.Interop;
using Xunit;

namespace Quabenor.DesktopSDK.Tests.PenComm
{
    // QUABENOR_PENS is one setting of the process: tests that attach pens run one at a time.
    [Collection("QUABENOR_PENS")]
    public class PenCommTests : IDisposable
    {
        const string Serial = "AJX-AAB-KCD-42", Other = "BBB-CCC-DDD-07";
        /// <summary>
        /// A fresh root per test; the constructor points QUABENOR_PENS at it, and Dispose removes
        /// it with everything under it.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "pencomm-" + Guid.NewGuid().ToString("N"));

        public PenCommTests()
        {
            Directory.CreateDirectory(root);
            Environment.SetEnvironmentVariable("QUABENOR_PENS", root);
        }

        public void Dispose() => Directory.Delete(root, true);

        // Attaches a pen with these pen.txt lines and returns its handle.
        PenHandle Attach(string serial, params string[] readings)
        {
            Directory.CreateDirectory(Path.Combine(root, serial));
            File.WriteAllLines(Path.Combine(root, serial, "pen.txt"), readings);
            // Single throws unless exactly one attached pen reports this serial.
            return PenConnection.PenHandles().Single(h => new SmartpenHardware(h).PenSerial == serial);
        }

        /// <summary>
        /// SdkAPIException carries the Win32Exception as its inner exception; a bare Win32Exception
        /// is read directly. Any other exception type fails the cast.
        /// </summary>
        static int Code(Exception e) => ((Win32Exception)(e.InnerException ?? e)).NativeErrorCode;

        [Fact]
        public void AppsAreRegisteredReadBackListedAndUnregistered()
        {
            var am = new ApplicationManagement();
            var info = new RegAppInfo { Guid = "{6c1f}", Description = "Notes", Version = "1.0", Path = "/opt/notes", AutoStart = PenAPI.AutoStartTypes.StartAlways };
            AppHandle app = am.RegisterApp(info);
            Assert.Equal("Notes", am.GetRegisteredApp(app).Description);

            info.Version = "2.0";
            Assert.True(am.SetRegisteredApp(app, info));
            // Autostart pens are set by their own call; the read back must show them together with
            // the values from SetRegisteredApp.
            am.SetAutoStartPens(app, "Pulse,Echo");
            RegAppInfo back = am.GetRegisteredApp(app);
            Assert.Equal(("2.0", "/opt/notes", PenAPI.AutoStartTypes.StartAlways, "Pulse,Echo"), (back.Version, back.Path, back.AutoStart, back.AutoStartPens));
            Assert.Contains(am.GetRegisteredAppList(), i => i.Handle == app && i.AppInfo.Guid == "{6c1f}");
            Assert.True(am.RegisterDataCallback(app, (data, user) => PenAPI.DataOpTypes.Continue, null));

            Assert.True(am.UnRegisterApp(app));
            Assert.DoesNotContain(am.GetRegisteredAppList(), i => i.Handle == app);
            // A handle that has been unregistered is refused with LS_ILLEGAL_ARGUMENT.
            var e = Assert.Throws<SmartpenExceptions.SdkAPIException>(() => am.GetRegisteredApp(app));
            Assert.Equal((int)PenAPI.PenResponseCode.LS_ILLEGAL_ARGUMENT, Code(e));
        }

        [Fact]
        public void PackagesAreRegisteredPerAppAndPen()
        {
            var am = new ApplicationManagement();
            AppHandle app = am.RegisterApp(new RegAppInfo { Description = "Notes" });
            // The pen id is the AFP PenId's numeric id cast to the PenComm type.
            var pen = (PenId)new Quabenor.DesktopSDK.AFP.PenId(Serial).id;
            PackageHandle package = am.RegisterPackage(new RegPackageInfo { AppHandle = app, PenId = pen, PenletClass = "com.quabenor.Notes", Name = "Notes", Version = "1.2" });

            RegPackageInfo back = am.GetRegisteredPackage(package);
            Assert.Equal(("com.quabenor.Notes", "1.2", pen, app), (back.PenletClass, back.Version, back.PenId, back.AppHandle));
            Assert.Equal(package, am.GetRegisteredPackageList(app, pen).Single().Handle);
            // Packages are listed per pen: the same app under another pen has none.
            Assert.Empty(am.GetRegisteredPackageList(app, (PenId)new Quabenor.DesktopSDK.AFP.PenId(Other).id));

            Assert.True(am.UnRegisterPackage(package));
            Assert.Empty(am.GetRegisteredPackageList(app, pen));
            // App handle 0 is refused.
            Assert.Throws<SmartpenExceptions.SdkAPIException>(() => am.RegisterPackage(new RegPackageInfo { AppHandle = (AppHandle)0 }));
        }

        [Fact]
        public void AutoLaunchIsReadBack()
        {
            var am = new ApplicationManagement();
            // Both values are tried, so a getter that always returns the same value cannot pass.
            foreach (bool on in new[] { true, false })
            {
                Assert.True(am.SetAutoLaunch(on));
                Assert.True(am.GetAutoLaunch(out bool back));
                Assert.Equal(on, back);
            }
        }

        [Fact]
        public void AttachedPensAreCountedOpenedClosedAndAborted()
        {
            PenHandle pen = Attach(Serial), other = Attach(Other);
            Assert.Equal(2, PenConnection.PenCount());
            // Both sides are sorted by handle value, because PenHandles gives no fixed order.
            Assert.Equal(new[] { pen, other }.OrderBy(h => (int)h), PenConnection.PenHandles().OrderBy(h => (int)h));
            Assert.True(PenConnection.PenState(pen, out PenAPI.PenStateTypes state));
            Assert.True(PenConnection.PenStateText(state, out string text));
            Assert.Equal("Normal", text);

            ServiceHandle service = PenConnection.Open(pen);
            Assert.True(PenConnection.Close(service));
            service = PenConnection.Open(pen, 1000);
            Assert.True(PenConnection.Abort(service));
            // After Abort the service is gone, so Close on it throws.
            Assert.Throws<SmartpenExceptions.SdkAPIException>(() => PenConnection.Close(service));

            Directory.Delete(Path.Combine(root, Other), true);
            Assert.Equal(new[] { pen }, PenConnection.PenHandles());
            // A removed pen still answers PenState with PenStateRemoved, but Open on it throws.
            PenConnection.PenState(other, out state);
            Assert.Equal(PenAPI.PenStateTypes.PenStateRemoved, state);
            Assert.Throws<SmartpenExceptions.SdkAPIException>(() => PenConnection.Open(other));
        }

        [Fact]
        public void PenUtilitiesWorkOnThePenOverAConnection()
        {
            PenHandle pen = Attach(Serial);
            string folder = Path.Combine(root, Serial), userData = Path.Combine(folder, "userdata");
            Directory.CreateDirectory(userData);
            File.WriteAllText(Path.Combine(userData, "note.txt"), "hello");
            File.WriteAllText(Path.Combine(folder, "debug.log"), "java: Notes started\n");
            ServiceHandle service = PenConnection.Open(pen);

            var lines = new List<string>();
            Assert.True(PenUtil.RealtimeDebug(pen, service, (h, buffer, size, user) => { lines.Add(buffer); return 0; }, IntPtr.Zero));
            Assert.True(PenUtil.GetRealtimeDebug(pen, service, Path.Combine(root, "live.txt"), false));
            // Unix milliseconds taken before the command; the pen's time must fall within 60 s
            // after it.
            ulong before = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            Assert.True(PenUtil.PenCommand(pen, service, "getTime", Path.Combine(root, "time.txt")));
            Assert.InRange(ulong.Parse(File.ReadAllText(Path.Combine(root, "time.txt"))), before, before + 60000);
            Assert.True(PenUtil.PenFlushFS(pen, service));
            Assert.True(PenUtil.PenRemoveUserData(pen, service));
            Assert.False(Directory.Exists(userData));

            // The debug log's own line, then one system line per command, in the order they ran.
            string[] all = { "java: Notes started", "system: getTime", "system: file system flushed", "system: user data removed" };
            Assert.True(PenUtil.GetDebugRam(pen, service, Path.Combine(root, "ram.txt"), false));
            Assert.Equal(all, File.ReadAllLines(Path.Combine(root, "ram.txt")));
            Assert.Equal(all, lines);
            Assert.Equal(all, File.ReadAllLines(Path.Combine(root, "live.txt")));
            // With true, only the "java:" lines are kept.
            Assert.True(PenUtil.GetDebugRam(pen, service, Path.Combine(root, "java.txt"), true));
            Assert.Equal(new[] { "java: Notes started" }, File.ReadAllLines(Path.Combine(root, "java.txt")));
            Assert.True(PenUtil.GetDebugRamList(pen, service, Path.Combine(root, "list.txt")));
            // The list numbers its lines from 1, so the fourth line is the last.
            Assert.Equal("4 system: user data removed", File.ReadAllLines(Path.Combine(root, "list.txt")).Last());

            Assert.True(PenUtil.PenMasterReset(pen, service));
            Assert.Throws<Win32Exception>(() => PenUtil.PenFlushFS(pen, service));   // the reset dropped the connection
            Assert.True(PenUtil.LogEvent("Notes", "synced"));
            Assert.True(PenUtil.GetaResponseCodeText(PenAPI.PenResponseCode.LS_PEN_NOTFOUND, out string text));
            Assert.Equal("Pen not found", text);
        }

        [Fact]
        public void HardwareReadingsComeFromThePenAndUpdateBringsNewFirmware()
        {
            // pen.txt holds the readings as key=value lines, one per line.
            PenHandle handle = Attach(Serial, "type=Echo", "battery.voltage=3.91", "battery.level=87", "battery.temperature=24",
                "memory.total=1000000", "software.rev=Release-020305", "software.branch=trunk", "bootloader.svnrev=77");
            File.WriteAllBytes(Path.Combine(root, Serial, "notes.afd"), new byte[500]);
            Directory.CreateDirectory(Path.Combine(root, Serial, "packages"));
            File.WriteAllBytes(Path.Combine(root, Serial, "packages", "notes.jar"), new byte[1000]);
            var pen = new SmartpenHardware(handle);

            Assert.Equal(new Quabenor.DesktopSDK.AFP.PenId(Serial).id, pen.PenID);
            Assert.Equal((Serial, "Echo", PenAPI.PenTypeTypes.Echo), (pen.PenSerial, pen.PenTypeText, pen.PenType.Type));
            Assert.Equal(("3.91", "87", "24"), (pen.BatteryVoltage, pen.BatteryLevel, pen.BatteryTemperature));
            // System memory is the size of pen.txt. Application memory is the 1000-byte jar and
            // file memory the 500-byte afd. With a 200-byte pen.txt, free memory would be 1000000
            // - 200 - 1500 = 998300.
            ulong system = (ulong)new FileInfo(Path.Combine(root, Serial, "pen.txt")).Length;
            Assert.Equal((1000000UL, 1000000 - system, system, 1000UL, 500UL, 1000000 - system - 1500),
                (pen.MemoryTotal, pen.PenSize, pen.MemorySystem, pen.MemoryApplication, pen.MemoryFiles, pen.MemoryFree));
            Assert.Equal(("trunk", "77"), (pen.SoftwareSvnBranch, pen.BootloaderSvnRev));
            // "Release-020305" reads as two digits per part: 2.3.5.
            Assert.Equal(new Version(2, 3, 5), pen.SoftwareVersion());
            Assert.Contains("\nPen Serial: " + Serial + "\nPen Type: Echo\n", pen.ToString());
            Assert.True(pen.Equals(new SmartpenHardware(handle)));
            Assert.False(pen.Equals(new SmartpenHardware(Attach(Other))));

            // The firmware file sits next to the assembly. Without it, Update throws and leaves
            // the pen in DFU state.
            string firmware = Path.Combine(Path.GetDirectoryName(typeof(PenInfo).Assembly.Location), PenInfo.FirmwareFile);
            File.Delete(firmware);
            Assert.Throws<Win32Exception>(() => pen.Update());
            PenConnection.PenState(handle, out PenAPI.PenStateTypes state);
            Assert.Equal(PenAPI.PenStateTypes.PenStateDfu, state);
            try
            {
                File.WriteAllText(firmware, "software.rev=Release-030100\nsoftware.svnrev=4711\n");
                ulong done = 0;
                // Progress ends at the firmware file's length in bytes.
                Assert.True(pen.Update((h, total, progress, user) => { done = progress; return 0; }, "user data"));
                Assert.Equal((ulong)new FileInfo(firmware).Length, done);
            }
            finally
            {
                // Deleted in finally so no later test finds firmware next to the assembly.
                File.Delete(firmware);
            }
            // The revision and svn revision come from the firmware file; the branch keeps its
            // earlier value.
            Assert.Equal((new Version(3, 1, 0), "4711", "trunk"), (pen.SoftwareVersion(), pen.SoftwareSvnRev, pen.SoftwareSvnBranch));
            Assert.True(File.Exists(Path.Combine(root, Serial, "firmware.dfu")));
            PenConnection.PenState(handle, out state);
            Assert.Equal(PenAPI.PenStateTypes.PenStateNormal, state);
        }

        [Fact]
        public void ErrorsComeThroughSmartpenExceptions()
        {
            // 9999 is not one of the attached handles.
            PenHandle pen = Attach(Serial, "software.rev=v1.2.30"), unknown = (PenHandle)9999;
            var e = Assert.Throws<SmartpenExceptions.SdkAPIException>(() => PenConnection.PenState(unknown, out _));
            Assert.Equal((int)PenAPI.PenResponseCode.LS_PEN_NOTFOUND, Code(e));
            Assert.Contains("Pen not found", e.Message);
            // PenState wraps the error in SdkAPIException, while the hardware property throws the
            // Win32Exception itself.
            Assert.Equal((int)PenAPI.PenResponseCode.LS_PEN_NOTFOUND, Code(Assert.Throws<Win32Exception>(() => new SmartpenHardware(unknown).PenSerial)));

            ServiceHandle service = PenConnection.Open(pen);
            Assert.Equal((int)PenAPI.PenResponseCode.LS_SERVICE_UNKNOWN_CMD, Code(Assert.Throws<Win32Exception>(() => PenUtil.PenCommand(pen, service, "selfDestruct", null))));
            // A zero service handle is refused with LS_PEN_SERVICE_INVALID, whatever the pen.
            Assert.Equal((int)PenAPI.PenResponseCode.LS_PEN_SERVICE_INVALID, Code(Assert.Throws<Win32Exception>(() => PenUtil.PenFlushFS(pen, ServiceHandle.Zero()))));
            // "v1.2.30" does not have the Release-xxxxxx form, so it reads as 0.0.0.
            Assert.Equal(new Version(0, 0, 0), new SmartpenHardware(pen).SoftwareVersion());
        }
    }
}
