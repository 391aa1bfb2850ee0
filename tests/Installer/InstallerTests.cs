using System;
using System.Collections.Concurrent;
using System.IO;
using Quabenor.DesktopSDK.PenComm;
using Quabenor.DesktopSDK.PenComm.Interop;
using Xunit;

namespace Quabenor.DesktopSDK.Tests.Installer
{
    // The installer's pen manager as Form1 joins it. QUABENOR_PENS is one per process: the tests that set it run one at a time.
    [Collection("QUABENOR_PENS")]
    public class InstallerTests
    {
        /// <summary>
        /// xUnit makes a new instance per test, so each test watches its own pens folder.
        /// </summary>
        private readonly string pens = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "installer-" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly BlockingCollection<Smartpen> attached = new BlockingCollection<Smartpen>();
        private readonly BlockingCollection<Smartpen> detached = new BlockingCollection<Smartpen>();

        /// <summary>
        /// The variable must be set before Smartpens is built so the manager watches this folder.
        /// Events are queued into blocking collections so the test can wait on them with a timeout.
        /// </summary>
        private Smartpens Start(bool logging, string logFile)
        {
            Environment.SetEnvironmentVariable("QUABENOR_PENS", pens);
            var smartpens = new Smartpens(logging, logFile);
            smartpens.SmartpenAttachNormalEvent += attached.Add;
            smartpens.SmartpenDetachNormalEvent += detached.Add;
            return smartpens;
        }

        [Fact]
        public void StartLogsAndFindReportsAPenAlreadyAttached()
        {
            // The folder exists before Find runs, so the pen counts as already attached.
            Directory.CreateDirectory(Path.Combine(pens, "AJX-AAB-KCD-42"));
            string log = Path.Combine(pens, "Deploy.log");
            Start(true, log).Find();
            Assert.True(attached.TryTake(out Smartpen pen, 5000));
            Assert.Equal("AJX-AAB-KCD-42", pen.PenSerial);
            // With logging on, the log file must have been written to.
            Assert.NotEqual(0, new FileInfo(log).Length);
        }

        [Fact]
        public void InstallPutsPenletAndAfdOnThePenButNotAMissingOrSignedFile()
        {
            string penFolder = Directory.CreateDirectory(Path.Combine(pens, "AJX-AAB-KCD-43")).FullName;
            string jar = Path.Combine(pens, "HWS.jar"), afd = Path.Combine(pens, "HandSpy.afd");
            File.WriteAllText(jar, "penlet");
            File.WriteAllText(afd, "document");
            Start(false, "").Find();
            Assert.True(attached.TryTake(out Smartpen pen, 5000));

            ulong progress = 0;
            // The callback's last `done` is the byte count sent: "penlet" is 6 bytes.
            Assert.True(pen.Packages.Install(jar, (h, total, done, user) => { progress = done; return 0; }, null, ServiceHandle.Zero(), "", ""));
            // A null progress callback is accepted.
            Assert.True(pen.Packages.Install(afd, null, null, ServiceHandle.Zero(), "", ""));
            Assert.Equal(6UL, progress);
            Assert.Equal("penlet", File.ReadAllText(Path.Combine(penFolder, "packages", "HWS.jar")));
            Assert.Equal("document", File.ReadAllText(Path.Combine(penFolder, "packages", "HandSpy.afd")));

            Assert.Throws<SmartpenExceptions.SdkAPIException>(() => pen.Packages.Install(Path.Combine(pens, "missing.jar"), null, null, ServiceHandle.Zero(), "", ""));
            // A non-empty signature pair makes the install throw.
            Assert.Throws<SmartpenExceptions.SdkAPIException>(() => pen.Packages.Install(jar, null, null, ServiceHandle.Zero(), "HandSpy", "c2lnbmF0dXJl"));
            // Neither refused install left a file behind.
            Assert.Equal(2, Directory.GetFiles(Path.Combine(penFolder, "packages")).Length);
        }

        [Fact]
        public void APenAttachedLaterIsReportedAndItsDetachToo()
        {
            // Find runs before the pen folder exists, so the attach must be reported from
            // watching.
            Start(false, "").Find();
            string penFolder = Directory.CreateDirectory(Path.Combine(pens, "AJX-AAB-KCD-44")).FullName;
            Assert.True(attached.TryTake(out Smartpen pen, 5000));
            Assert.Equal("AJX-AAB-KCD-44", pen.PenSerial);

            Directory.Delete(penFolder);
            Smartpen gone;
            // Detach events are taken until the one for this pen's handle arrives, each wait
            // capped at 5 s.
            do Assert.True(detached.TryTake(out gone, 5000));
            while (gone.PenHandle != pen.PenHandle);
        }
    }
}
