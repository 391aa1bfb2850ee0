using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Quabenor.DesktopSDK.AFP;
using Xunit;
using static Quabenor.DesktopSDK.Tests.Afp.DocumentTests;

namespace Quabenor.DesktopSDK.Tests.Afp
{
    public class GfxTests
    {
        /// <summary>
        /// Every getter is applied to every element whatever its type. Any value lost by a save or
        /// load therefore changes the string.
        /// </summary>
        static List<string> Describe(GraphicsCollection gc)
        {
            var all = new List<string>();
            foreach (KeyValuePair<GraphicsId, GfxElement> pair in gc)
            {
                GfxElement e = pair.Value;
                e.GetImageFilename(out string image);
                e.GetText(out string text);
                e.GetSourceAFD(out string afd);
                all.Add(pair.Key.Id + " " + e + image + text + afd + e.GetFontSize() + e.GetRed() + e.GetK() + e.GetFill());
            }
            return all;
        }

        [Fact]
        public void GraphicsKeepTheirValuesInIdOrderThroughAStreamAndAPage()
        {
            var gc = new GraphicsCollection();
            // The digits are passed as a reference to the first byte plus a count.
            byte[] code = Encoding.ASCII.GetBytes("0042");
            GfxElement[] made = {
                new GfxImage(10, 20, 300, 400, 1, "res/logo.png", 7),
                new GfxText(5, 6, 90, "Arial", "UTF-8", "hello", 12, 8),
                new GfxBox(1, 2, 3, 4, 0.5f, GfxElement.BoxFill, 9),
                new GfxRGBColor(0.25f, 0.5f, 1),
                new GfxCMYKColor(0.1f, 0.2f, 0.3f, 0.4f),
                new GfxDotcode(1, 1, 50, 50, 3, 2, 0, "ascii", out code[0], code.Length),
                GfxPidget.CreatePidget(1, 2, 3, 4, 5, 6, "other.afd", 0.5f),
            };
            // Ids are handed out in reverse, first element 7 and last 1. Iterating in 1..7 order
            // therefore shows ordering by id, not by insertion.
            for (int i = 0; i < made.Length; i++)
                Assert.True(gc.AddElement(made[i], new GraphicsId((ushort)(made.Length - i), 0).longId));
            Assert.Equal(7, gc.GetNumberOfElements());

            var byId = new Dictionary<ushort, GfxElement>();
            foreach (KeyValuePair<GraphicsId, GfxElement> pair in gc)
                byId.Add(pair.Key.Id, pair.Value);
            Assert.Equal(new ushort[] { 1, 2, 3, 4, 5, 6, 7 }, byId.Keys);
            // The single & evaluates both getters, so both out values are assigned.
            Assert.True(byId[7].GetImageFilename(out string image) & byId[6].GetText(out string text));
            Assert.Equal(("res/logo.png", 400f, 7L, "hello", 12f), (image, byId[7].GetHeight(), byId[7].GetRegionId(), text, byId[6].GetFontSize()));
            Assert.Equal((GfxElement.BoxFill, 0.25f, 0.4f), (byId[5].GetFill(), byId[4].GetRed(), byId[3].GetK()));
            Assert.True(byId[2].GetData(out string data) & byId[1].GetSourceAFD(out string afd));
            Assert.Equal(("0042", "other.afd", GfxElement.Pidget), (data, afd, byId[1].GetTheType()));
            // A 300-byte payload must come back whole.
            byte[] big = Encoding.ASCII.GetBytes(new string('7', 300));
            GfxElement dot = new GfxDotcode(1, 1, 50, 50, 3, 2, 0, "ascii", out big[0], big.Length);
            Assert.True(dot.GetData(out string all));
            Assert.Equal(300, all.Length);
            List<string> described = Describe(gc);

            string file = Temp("gfx.txt");
            using (var o = new OutputStream(file))
                Assert.Equal(0, gc.Save("res", o));
            var moved = new GraphicsCollection("resources", new InputStream(file));
            Assert.Equal(described[6].Replace("res/", "resources/"), Describe(moved)[6]);
            Assert.Equal(described, Describe(new GraphicsCollection("res", new InputStream(file))));

            string path = Temp("book.afd");
            var doc = LSDocument.CreateNewDoc(path, DocMountType.DocMountZip);
            Assert.Equal(0, doc.AddPageTemplate(1, 5600, 7920, true, false));
            // A fresh page template has no graphics.
            Assert.Empty(Describe(new GraphicsCollection(doc.GetReferenceToPageTemplate(1))));
            Assert.True(doc.GetReferenceToPageTemplate(1).SaveGraphicsCollection(gc));
            Assert.Equal(0, doc.SaveAndClose());
            doc = new LSDocument(path, DocMountType.DocMountZip, DocOpenMode.DocOpenRead);
            Assert.Equal(described, Describe(new GraphicsCollection(doc.GetReferenceToPageTemplate(1))));
            doc.Close();
        }

        [Fact]
        public void ARemovedElementIsGoneAndAnUnknownScaleIsRefused()
        {
            var gc = new GraphicsCollection();
            Assert.True(gc.AddElement(new GfxScale("mm"), 1));
            Assert.True(gc.AddElement(new GfxClearPattern(1, 2, 3, 4, 5), 2));
            // Id 2 is already taken, so the add is refused.
            Assert.False(gc.AddElement(new GfxDrawingArea(1, 2, 3, 4, 5), 2));

            GfxElement removed = gc.RemoveElement(1);
            Assert.True(removed.GetScale(out string unit));
            Assert.Equal("mm", unit);
            // An unknown unit is refused by the setter here and by the constructor below.
            Assert.False(removed.SetScale("furlong"));
            Assert.Equal(IntPtr.Zero, gc.RemoveElement(1).ptr);
            // Only id 2 remains after the removal.
            Assert.StartsWith("2 Type=11 ", Assert.Single(Describe(gc)));
            Assert.Throws<AFPException>(() => new GfxScale("furlong"));
        }

        [Fact]
        public void MetricsConvertsUnitsAndMakesThePaperSizes()
        {
            Assert.Equal(Metrics.A4Width, Metrics.MM2AU(210));
            Assert.Equal(Metrics.A4Height, Metrics.MM2AU(297));
            Assert.Equal(Metrics.LetterWidth, Metrics.IN2AU(8.5f));
            Assert.Equal(Metrics.LetterHeight, Metrics.IN2AU(11));
            // 72 points make one inch.
            Assert.Equal(Metrics.IN2AU(1), Metrics.PT2AU(72));
            // One AD unit is 8 AU, so 80 AU convert back to 10.
            Assert.Equal(8, Metrics.AD2AU(1));
            Assert.Equal(210f, Metrics.AU2MM(Metrics.A4Width), 3);
            Assert.Equal(8.5f, Metrics.AU2IN(Metrics.LetterWidth), 3);
            Assert.Equal(72f, Metrics.AU2PT(Metrics.IN2AU(1)), 1);
            Assert.Equal(10f, Metrics.AU2AD(80));
        }

        [Fact]
        public void LicencesAreRefusedAndKeyPairsHoldNothing()
        {
            string lic = Temp("pattern.lic");
            File.WriteAllText(lic, "licence");
            var doc = LSDocument.CreateNewDoc(Temp("book.afd"), DocMountType.DocMountDir);
            using (var kp = new KeyPair())
            {
                // The same invalid licence gives a code from AddLicense2 and false from
                // AddLicense.
                Assert.Equal(LSDocument.InvalidLicenseFile, doc.AddLicense2(lic, true, kp));
                Assert.False(doc.AddLicense(lic, false, kp));
            }
            Assert.False(doc.RemoveLicense("any", true));
            Assert.Throws<AFPException>(() => new License(doc, "any"));
            Assert.Throws<AFPException>(() => new License(new InputStream(lic)));
            doc.Close();
        }

        [Fact]
        public void PrintersComeFromTheSettingAndPrintingNeedsALicence()
        {
            string settings = Temp("print.ini");
            File.WriteAllText(settings, "Lab=lab-profile\n");
            // The variable is read when the list is built and cleared right after. A list built
            // later therefore sees no printers.
            Environment.SetEnvironmentVariable("QUABENOR_PRINTERS", "Office,Lab");
            var printers = new PrinterList();
            Environment.SetEnvironmentVariable("QUABENOR_PRINTERS", null);
            Assert.Equal(2, printers.PrintGetNumberofPrinters());
            // Index 1 is "Lab", whose profile comes from the "Lab=lab-profile" line.
            Assert.Equal("Lab", printers.PrintGetNameReference(1));
            Assert.True(printers.GetPrinterProfileName(1, out string profile, settings));
            Assert.Equal("lab-profile", profile);
            Assert.False(printers.PrintIsQualified(0, settings));
            Assert.Equal(0, new PrinterList().PrintGetNumberofPrinters());

            // Printing without a licence fails with LicenseNotFound before anything else.
            Assert.Equal((int)PrinterList.PrintingErrors.LicenseNotFound, PrinterList.Print("book.afd", 1, 0, "", null, 0));
        }

        [Fact]
        public void EveryPrintOutputIsRefusedWithoutALicence()
        {
            var notFound = (int)PrinterList.PrintingErrors.LicenseNotFound;
            Assert.Equal(notFound, PrinterList.PrintSpecified("book.afd", 1, 2, 0, 1, 0, "", null, 0));
            Assert.Equal(notFound, PrinterList.PrintGeneratePostscript("book.afd", 1, 2, 0, 1, "out.ps", "", null, 0));
            Assert.Equal(notFound, PrinterList.PrintGeneratePDF("book.afd", 1, 2, 0, 1, "out.pdf", "", null, 0));
            Assert.Equal(notFound, PrinterList.PrintGenerateEPS("book.afd", 1, 0, "out.eps", "", null, 0));
        }
    }
}
