using Quabenor.DesktopSDK.AFP;
using Xunit;
using static Quabenor.DesktopSDK.Tests.Afp.DocumentTests;

namespace Quabenor.DesktopSDK.Tests.Afp
{
    public class DocumentInfoTests
    {
        [Theory]
        [InlineData(DocMountType.DocMountDir)]
        [InlineData(DocMountType.DocMountZip)]
        public void DocumentInfoIsSavedWithTheDocumentAndToAStream(DocMountType mount)
        {
            // Each Temp call gets its own folder, so the two mount types never share files.
            string path = Temp("info.afd"), file = Temp("info.txt");
            var doc = LSDocument.CreateNewDoc(path, mount);
            var info = doc.GetReferenceToInfo();
            // A fresh info is clean; any successful setter marks it dirty.
            Assert.False(info.IsDirty());
            Assert.True(info.SetTitle("Notebook") && info.SetAuthor("Ann") && info.SetPageStart(5) && info.SetTotalCopies(3));
            // Custom parameters report 0 on success. Removing the same key twice gives NotFound
            // the second time.
            Assert.Equal(0, info.SetCustomParameter("colour", "blue"));
            Assert.Equal(0, info.SetCustomParameter("size", "A5"));
            Assert.Equal(0, info.RemoveCustomParameter("size"));
            Assert.Equal(LScommon.NotFound, info.RemoveCustomParameter("size"));
            // An owner longer than MaxStrLen is refused and never stored, which is why GetOwner
            // fails after reopening.
            Assert.False(info.SetOwner(new string('x', DocumentInfo.MaxStrLen + 1)));
            Assert.True(info.IsDirty());
            Assert.Equal(0, doc.SaveAndClose());

            doc = new LSDocument(path, mount);
            info = doc.GetReferenceToInfo();
            Assert.True(info.GetTitle(out string title));
            Assert.Equal("Notebook", title);
            Assert.True(info.GetAFDVersion(out string version));
            // The AFD version is written on save without being set.
            Assert.Equal(AFDCoreDoc.CurrentVersion, version);
            Assert.False(info.GetOwner(out _));
            Assert.Equal(5UL, info.GetPageStart());
            // Info saved to a stream and read into a new DocumentInfo comes back clean.
            using (var o = new OutputStream(file)) Assert.Equal(0, info.Save(o));
            var back = new DocumentInfo(new InputStream(file));
            Assert.True(back.GetAuthor(out string author));
            Assert.Equal("Ann", author);
            Assert.Equal(3, back.GetTotalCopies());
            Assert.False(back.IsDirty());
            Assert.Equal("Notebook", new DocumentInfo(doc.GetReferenceToAFD()).GetTitle(out title) ? title : null);
        }
    }
}
