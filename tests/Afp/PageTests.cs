using Quabenor.DesktopSDK.AFP;
using Xunit;
using static Quabenor.DesktopSDK.Tests.Afp.DocumentTests;

namespace Quabenor.DesktopSDK.Tests.Afp
{
    public class PageTests
    {
        [Theory]
        [InlineData(DocMountType.DocMountDir)]
        [InlineData(DocMountType.DocMountZip)]
        public void PageTemplatesAndInstancesKeepTheirSettingsAndFiles(DocMountType mount)
        {
            string path = Temp("pages.afd");
            var doc = LSDocument.CreateNewDoc(path, mount);
            Assert.Equal(0, doc.AddPageTemplateVerbose(1, "layout/", "p1.regions", "p1.gfx", 100, 200, true, false));
            // The number 1 is already used, so the add fails with AlreadyExist.
            Assert.Equal(LScommon.AlreadyExist, doc.AddPageTemplate(1, 1, 1, false, false));
            doc.AddPageTemplate(2, 300, 400, true, false);
            // Template 2 gets addresses 2.0.0.0.0..2.0.0.0.3. The instance for copy 1 is expected
            // to have 2.0.0.0.3.
            doc.AddPARange(new PageAddress("2.0.0.0.0").pageAddress, new PageAddress("2.0.0.0.3").pageAddress);
            var pt = doc.GetReferenceToPageTemplate(2);
            Assert.True(pt.SetWidth(310) && pt.SetHidden(true) && pt.SetGfxFileName("art.gfx"));
            Assert.True(pt.GetAbsoluteGfxFileName(out string gfx));
            // A relative gfx name is resolved under pages/2/.
            Assert.Equal("pages/2/art.gfx", gfx);
            // Setting the height on the copy must leave the template's saved height of 400
            // unchanged.
            var copy = new PageTemplate(pt);
            Assert.True(copy.SetHeight(1));
            doc.SaveAndClose();

            doc = new LSDocument(path, mount);
            pt = doc.GetReferenceToPageTemplate(2);
            Assert.Equal((2, 310, 400), (pt.GetPageNbr(), pt.GetWidth(), pt.GetHeight()));
            Assert.True(pt.IsHidden() && pt.HasPattern() && !pt.IsLocked());
            Assert.True(doc.GetReferenceToPageTemplate(1).GetAbsoluteRegionFileName(out string regions));
            Assert.Equal("layout/p1.regions", regions);

            var pi = new PageInstance(doc, 2, 1);
            Assert.Equal((2, 1), (pi.GetPageNbr(), pi.GetCopyNbr()));
            Assert.Equal("2.0.0.0.3", new PageAddress(pi.GetPageAddress()).ToString());
            var same = new PageInstance(doc, pi.GetPageAddress());
            Assert.Equal((2, 1), (same.GetPageNbr(), same.GetCopyNbr()));
            Assert.True(pi.GetRegionFileName(out string area));
            Assert.Equal("pages/2/copy1/regions.txt", area);
            Assert.True(pi.SetRegionFileName("mine.regions"));
            Assert.True(pi.GetRegionFileName(out area));
            Assert.Equal("mine.regions", area);
            // Copy 2 has no address here, so construction throws.
            Assert.Throws<AFPException>(() => new PageInstance(doc, 2, 2));
            // After locking, setters return false.
            doc.Lock();
            Assert.True(pt.IsLocked());
            Assert.False(pt.SetWidth(1));
        }
    }
}
