using System.Collections.Generic;
using Quabenor.DesktopSDK.AFP;
using Xunit;
using static Quabenor.DesktopSDK.Tests.Afp.DocumentTests;

namespace Quabenor.DesktopSDK.Tests.Afp
{
    public class PropertyTests
    {
        [Fact]
        public void PropertiesAreMergedSavedAndLoadedBack()
        {
            var pc = new PropertyCollection();
            Assert.True(pc.AddProperty("red", 1));
            // Id 1 is taken, so the add is refused.
            Assert.False(pc.AddProperty("again", 1));
            var more = new PropertyCollection();
            more.AddProperty("two\nlines", 2);
            more.AddProperty("gone", 3);
            // Merging brings in ids 2 and 3. Removing id 3 returns its name and leaves no entry.
            pc.Merge(more);
            Assert.Equal("gone", pc.RemoveProperty(3));
            Assert.Null(pc.GetReferencetoProperty(3));

            string file = Temp("props.txt");
            using (var o = new OutputStream(file)) Assert.Equal(0, pc.Save(o));
            var back = new PropertyCollection(new InputStream(file));
            Assert.Equal(2, back.GetNumberOfProperties());
            var seen = new List<KeyValuePair<long, string>>();
            foreach (KeyValuePair<long, string> p in back) seen.Add(p);
            // The newline inside a name survives the save and load.
            Assert.Equal(new[] { new KeyValuePair<long, string>(1, "red"), new KeyValuePair<long, string>(2, "two\nlines") }, seen);
        }

        [Theory]
        [InlineData(DocMountType.DocMountDir)]
        [InlineData(DocMountType.DocMountZip)]
        public void PagePropertiesAreStoredInTheDocument(DocMountType mount)
        {
            string path = Temp("p.afd");
            var doc = LSDocument.CreateNewDoc(path, mount);
            doc.AddPageTemplate(1, 10, 10, true, false);
            doc.AddPARange(new PageAddress("0.0.0.0.1").pageAddress, new PageAddress("0.0.0.0.2").pageAddress);
            var pt = doc.GetReferenceToPageTemplate(1);
            // The template and the instance each keep their own value for the same property.
            Assert.Equal(0, pt.SetProperty(7, "colour", "blue"));
            var pc = new PropertyCollection();
            pc.AddProperty("first", 1);
            Assert.True(pt.SavePropertyCollection(pc, "names"));
            Assert.Equal(0, new PageInstance(doc, 1, 1).SetProperty(7, "colour", "green"));
            doc.SaveAndClose();

            doc = new LSDocument(path, mount, DocOpenMode.DocOpenRead);
            pt = doc.GetReferenceToPageTemplate(1);
            Assert.Equal(0, pt.GetProperty(7, "colour", out string value));
            Assert.Equal("blue", value);
            Assert.Equal("first", new PropertyCollection(pt, "names").GetReferencetoProperty(1));
            var it = new StringListIterator(pt.GetPropertyNames());
            var names = new List<string>();
            while (!it.ListIterEnd()) names.Add(it.ListIterNext());
            // Property names include the collection saved as "names".
            Assert.Equal(new[] { "colour", "names" }, names);
            var pi = new PageInstance(doc, 1, 1);
            Assert.Equal(0, pi.GetProperty(7, "colour", out value));
            Assert.Equal("green", value);
            Assert.Equal(LScommon.NotFound, pt.GetProperty(8, "colour", out _));
            // Copy 0 never had the property set.
            Assert.Equal(LScommon.NotFound, new PageInstance(doc, 1, 0).GetProperty(7, "colour", out _));
            // The document was opened read-only, so writing fails with IllegalMode.
            Assert.Equal(LScommon.IllegalMode, pt.SetProperty(7, "colour", "red"));
        }
    }
}
