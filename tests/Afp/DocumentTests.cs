using System;
using System.IO;
using System.Linq;
using System.Text;
using Quabenor.DesktopSDK.AFP;
using Xunit;

namespace Quabenor.DesktopSDK.Tests.Afp
{
    public class DocumentTests
    {
        // every AFP test's files, under one folder that each run empties first
        static readonly string root = Path.Combine(Path.GetTempPath(), "quabenor-afp-tests");

        /// <summary>
        /// The static constructor runs once, before the first Temp call, so only earlier runs'
        /// files are removed.
        /// </summary>
        static DocumentTests()
        {
            if (Directory.Exists(root)) Directory.Delete(root, true);
        }

        internal static string Temp(string name)
        {
            // A new GUID folder per file keeps tests that run in parallel from colliding. "N"
            // gives 32 hex digits without hyphens.
            string dir = Path.Combine(root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }

        internal static void Write(AFFileContext fc, string name, string text)
        {
            // Passing text.Length as the byte count is right only because ASCII encodes one byte
            // per char.
            using (var o = new OutputStream(fc, name))
                Assert.Equal(0, o.Write(Encoding.ASCII.GetBytes(text), text.Length));
        }

        internal static string Read(InputStream input)
        {
            // One read of at most 256 bytes, enough for the short texts these tests store.
            var buf = new byte[256];
            int n = input.Read(buf, buf.Length);
            input.Close();
            return Encoding.ASCII.GetString(buf, 0, n);
        }

        static ulong PA(string text) => new PageAddress(text).pageAddress;

        [Theory]
        [InlineData(DocMountType.DocMountDir)]
        [InlineData(DocMountType.DocMountZip)]
        public void DocumentKeepsItsPagesRangesAndFilesAfterReopen(DocMountType mount)
        {
            string path = Temp("book.afd");
            var doc = LSDocument.CreateNewDoc(path, mount);
            Assert.Equal(0, doc.AddPageTemplate(1, 4000, 6000, true, false));
            Assert.Equal(0, doc.AddPageTemplate(2, 5000, 5500, true, false));
            Assert.Equal(0, doc.AddPageTemplate(3, 100, 100, false, true));
            // Template 3 is added and then deleted, so the reopened document has 2 templates.
            Assert.True(doc.DeletePageTemplate(3, false));
            Assert.True(doc.AddPARange(PA("1.2.3.4.1"), PA("1.2.3.4.6")));
            // 1.2.3.4.5–9 overlaps the range 1–6 already added, so it is refused with
            // OverlappingPages.
            Assert.Equal(LSDocument.OverlappingPages, doc.AddPARange2(PA("1.2.3.4.5"), PA("1.2.3.4.9")));
            Assert.True(doc.SetPatternFilename("pattern.bin"));
            Write(doc.GetReferenceToAFD().GetFileContext(), "userdata/notes.txt", "hello");
            doc.Lock();
            // Once locked, adding a template returns a non-zero result.
            Assert.NotEqual(0, doc.AddPageTemplate(4, 1, 1, false, false));
            Assert.Equal(0, doc.SaveAndClose());

            doc = new LSDocument(path, mount, DocOpenMode.DocOpenRead);
            Assert.Equal(mount, doc.GetMountType());
            Assert.True(doc.IsLocked());
            Assert.Equal(2, doc.GetNumberOfPageTemplates());
            Assert.Equal(0, doc.GetPageSizeBoundingBox(out int w, out int h));
            // The page box takes the widest width (5000, template 2) and the tallest height (6000,
            // template 1).
            Assert.Equal((5000, 6000), (w, h));
            Assert.Equal(0, doc.GetPABoundingBox(out ulong low, out ulong high));
            Assert.Equal((PA("1.2.3.4.1"), PA("1.2.3.4.6")), (low, high));
            // 6 page addresses over 2 templates make 3 copies and 6 page instances.
            Assert.Equal(3, doc.GetNumberOfCopies());
            Assert.Equal(6, doc.GetTotalNumberOfPageInstances());
            // Copies count from 0 and pages from 1. Copy 0 uses .1 and .2, copy 1 uses .3 and .4,
            // so page 2 of copy 1 is 1.2.3.4.4.
            ulong pa = doc.GetPAFromPageAndCopy(2, 1);
            Assert.Equal("1.2.3.4.4", new PageAddress(pa).ToString());
            Assert.True(doc.GetPageNumberFromPA(pa, out int copy, out int page));
            Assert.Equal((1, 2), (copy, page));
            Assert.Equal(4000, doc.GetReferenceToPageTemplate(1).GetWidth());
            Assert.True(doc.GetPatternFilename(out string pattern));
            Assert.Equal("pattern.bin", pattern);
            Assert.Equal("hello", Read(new InputStream(doc.GetReferenceToAFD().GetFileContext(), "userdata/notes.txt")));
            Assert.True(doc.GetModuleVersion(out string version));
            Assert.Equal(LSDocument.UmentModuleVersion, version);
            // The GUID must not change when the document is closed and reopened.
            ulong guid = doc.CalculateGUID();
            Assert.True(doc.Close());
            Assert.Equal(guid, new LSDocument(path, mount).CalculateGUID());
        }

        [Fact]
        public void ReservedPatternPagesSpreadTheCopiesOverMorePageAddresses()
        {
            var doc = LSDocument.CreateNewDoc(Temp("a.afd"), DocMountType.DocMountDir);
            doc.AddPageTemplate(1, 10, 10, true, false);
            doc.AddPARange(PA("0.0.0.0.0"), PA("0.0.0.0.9"));
            // 10 addresses and 1 template give 10 copies before any pages are reserved.
            Assert.Equal(10, doc.GetNumberOfCopies());
            Assert.True(doc.SetReservedPatternPages(4));
            // With 4 reserved, copy 1 starts at .4. Address .5 maps to no page, and copy 2 does
            // not exist, so its address is 0.
            Assert.Equal(2, doc.GetNumberOfCopies());
            Assert.Equal(PA("0.0.0.0.4"), doc.GetPAFromPageAndCopy(1, 1));
            Assert.False(doc.GetPageNumberFromPA(PA("0.0.0.0.5"), out _, out _));
            Assert.Equal(0UL, doc.GetPAFromPageAndCopy(1, 2));
        }

        [Fact]
        public void MergeSplitAndConvertWorkOnThePenData()
        {
            // Pen data files sit under data/<pen id>/<page address>/.
            string pen1 = "data/00000000000000a1/1.0.0.0.1/s", pen2 = "data/00000000000000b2/1.0.0.0.2/s", path = Temp("a.afd");
            var a = LSDocument.CreateNewDoc(path, DocMountType.DocMountDir);
            a.AddPageTemplate(1, 10, 20, true, false);
            Write(a.GetReferenceToAFD().GetFileContext(), pen1, "one");
            var b = LSDocument.CreateNewDoc(Temp("b.afd"), DocMountType.DocMountZip);
            Write(b.GetReferenceToAFD().GetFileContext(), pen2, "two");

            string merged = Temp("m.afd");
            // With 0xb2 passed, the merged document holds only pen b2's file; pen a1's is absent.
            Assert.True(a.Merge(b, LSDocument.CreateNewDoc(merged, DocMountType.DocMountZip), 0, 0xb2));
            var fc = new AFFileContext(merged, DocMountType.DocMountZip, DocOpenMode.DocOpenRead);
            Assert.False(new LSFile(fc, pen1).Exists());
            Assert.Equal("two", Read(new InputStream(fc, pen2)));

            string streamed = Temp("s.zip");
            using (var o = new OutputStream(streamed))
                Assert.Equal(0, a.MergeToStream(b, o, 0, 0));
            var m = new LSDocument(streamed, DocMountType.DocMountZip);
            Assert.Equal(1, m.GetNumberOfPageTemplates());
            Assert.Equal("one", Read(new InputStream(m.GetReferenceToAFD().GetFileContext(), pen1)));

            string split = Temp("part");
            // This split yields 2 documents, each named prefix + "-" + a page address.
            Assert.True(m.Split(split, 0, 0, out int created));
            Assert.Equal(2, created);
            Assert.Equal("two", Read(new InputStream(new AFFileContext(split + "-1.0.0.0.2", DocMountType.DocMountZip, DocOpenMode.DocOpenRead), pen2)));

            // The destination may be one of the sources. a keeps its one template and gains b's
            // pen data.
            Assert.True(a.Merge(b, a, 0, 0));   // into a source: a keeps its layout
            var self = new LSDocument(path, DocMountType.DocMountDir, DocOpenMode.DocOpenRead);
            Assert.Equal(1, self.GetNumberOfPageTemplates());
            Assert.Equal("two", Read(new InputStream(self.GetReferenceToAFD().GetFileContext(), pen2)));

            Assert.Equal(LSDocument.AlreadyCurrentVersion, LSDocument.ConvertToCurrentVersion(streamed, DocMountType.DocMountZip, Temp("c.afd")));
            string description = Path.Combine(path, "document.txt"), converted = Temp("c.afd");
            // Removing the version lines makes the document look older, so conversion returns 0
            // instead of AlreadyCurrentVersion.
            File.WriteAllLines(description, File.ReadAllLines(description).Where(l => !l.StartsWith("version")));   // an older document
            Assert.Equal(0, LSDocument.ConvertToCurrentVersion(path, DocMountType.DocMountDir, converted));
            Assert.Equal(1, new LSDocument(converted, DocMountType.DocMountDir).GetNumberOfPageTemplates());
            Assert.Equal(LSDocument.AlreadyCurrentVersion, LSDocument.ConvertToCurrentVersion(converted, DocMountType.DocMountDir, Temp("d.afd")));
        }

        [Fact]
        public void AfdKeepsItsInfoAndRefusesWritesWhenReadOnly()
        {
            string path = Temp("core.afd");
            var afd = AFDCoreDoc.CreateNewAFD(path, DocMountType.DocMountZip);
            var info = new DocumentInfo();
            Assert.True(info.SetTitle("Core"));
            Assert.Equal(0, afd.SaveInfo(info));
            // The bytes include 0 and 200, so a text conversion or a stop at a zero byte would
            // change the stored data.
            byte[] image = { 1, 0, 200, 3 };
            // PageAddress and PenId convert to their ulong forms here.
            ulong pa = new PageAddress("1.2.3.4.1"), pen = new PenId("AJX-AAB-KCD-42");
            Assert.True(afd.StoreTransaction(image, image.Length, "img", pa, pen, 1, 2));
            afd.Close();

            afd = new AFDCoreDoc(path, DocMountType.DocMountZip, DocOpenMode.DocOpenRead);
            Assert.True(new DocumentInfo(afd).GetTitle(out string title));
            Assert.Equal("Core", title);
            Assert.True(Transaction.GetPathToTransaction(pen, pa, 1, 2, "img", out string stored));
            var back = new byte[8];
            // Read returns the byte count, and Take trims the 8-byte buffer to it.
            Assert.Equal(image, back.Take(new InputStream(afd.GetFileContext(), stored).Read(back, back.Length)));   // binary data kept whole
            Assert.Equal(DocOpenMode.DocOpenRead, afd.GetFileContext().GetOpenMode());
            // In read mode, saving returns IllegalMode while creating an output stream throws.
            Assert.Equal(LScommon.IllegalMode, afd.SaveInfo(info));
            Assert.Throws<AFPException>(() => new OutputStream(afd.GetFileContext(), "x"));
            afd.Close();
        }

        [Fact]
        public void MissingAndReadOnlyDocumentsAreRefused()
        {
            string path = Temp("none.afd");
            // A missing document throws for both the directory and the zip mount.
            Assert.Throws<AFPException>(() => new LSDocument(path, DocMountType.DocMountDir));
            Assert.Throws<AFPException>(() => new AFFileContext(path, DocMountType.DocMountZip, DocOpenMode.DocOpenRead));

            LSDocument.CreateNewDoc(path, DocMountType.DocMountDir).Close();
            // A document created as a directory cannot be opened with the zip mount.
            Assert.Throws<AFPException>(() => new LSDocument(path, DocMountType.DocMountZip));
            var doc = new LSDocument(path, DocMountType.DocMountDir, DocOpenMode.DocOpenRead);
            // In read mode, edits and saves return IllegalMode instead of throwing. A page
            // instance, or an input stream on a missing file, throws instead.
            Assert.Equal(LScommon.IllegalMode, doc.AddPageTemplate(1, 10, 10, false, false));
            Assert.Equal(LScommon.IllegalMode, doc.Save());
            Assert.Equal(LScommon.IllegalMode, doc.DeleteUserData("x"));
            Assert.Throws<AFPException>(() => new PageInstance(doc, 1, 0));
            Assert.Throws<AFPException>(() => new InputStream(doc.GetReferenceToAFD().GetFileContext(), "userdata/none"));
        }
    }
}
