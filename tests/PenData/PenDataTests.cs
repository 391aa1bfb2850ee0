using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using Quabenor.DesktopSDK.AFP;
using Quabenor.DesktopSDK.PenData;
using Quabenor.DesktopSDK.PenData.Drawing;
using Xunit;

namespace Quabenor.DesktopSDK.Tests.PenData
{
    public class PenDataTests : IDisposable
    {
        const string Serial = "AJX-AAB-KCD-42", Serial2 = "AJX-AAB-KCD-43";
        const string Instance = "userdata/" + Serial + "/Paper Replay/1/";
        /// <summary>
        /// A separate folder per test, removed with its contents in Dispose.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "pendata-" + Guid.NewGuid().ToString("N"));

        public PenDataTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { Directory.Delete(dir, true); }

        [Fact]
        public void ContainerManifestIsSavedWrappedAndReadBack()
        {
            string path = Path.Combine(dir, "made.jar");
            Container c = Container.CreateNew(path);
            // "Penlet-Description: " plus 150 characters makes 170, more than two lines of at most
            // 70, so the value wraps onto continuation lines that start with a space.
            string description = new string('d', 150);
            c.Manifest.PenletName = "Notes";
            c.Manifest.PenletMultiInstance = true;
            c.Manifest.PenletDescription = description;
            c.Save();
            c.Close();
            // Creating over an existing file throws IOException instead of overwriting it.
            Assert.Throws<IOException>(() => Container.CreateNew(path));

            c = new Container(path);
            Assert.False(c.IsDocument());   // needs the stand-in's docOpen to refuse an archive that holds no document
            Assert.False(c.IsPenletData());
            Assert.Equal("Notes", c.Manifest.PenletName);
            Assert.True(c.Manifest.PenletMultiInstance);
            Assert.Equal(description, c.Manifest.PenletDescription);
            // An unset group reads as an empty string.
            Assert.Equal("", c.Manifest.PenletGroup);
            c.Close();

            var text = new MemoryStream();
            // The manifest can still be written after its container is closed.
            c.Manifest.Write(text);
            string[] lines = Encoding.UTF8.GetString(text.ToArray()).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.All(lines, l => Assert.True(l.Length <= 70));
            Assert.Equal(3, lines.Count(l => l.StartsWith("Penlet-Description: ") || l.StartsWith(" ")));
            // "Penlet-Group:" has nothing after the colon, and the next line must still parse.
            Assert.Equal("Notes", new Manifest(new MemoryStream(Encoding.ASCII.GetBytes("Penlet-Group:\nPenlet-Name: Notes\n"))).PenletName);   // an empty value
        }

        [Fact]
        public void PenletDataIsWalkedDownToItsFiles()
        {
            var c = new Container(PenletArchive());
            Assert.True(c.IsPenletData());
            Assert.False(c.IsDocument());
            PenItem pen = Assert.Single(c.PenletData.PenItems);   // "userdata/notapen" is no pen
            Assert.Equal(Serial, pen.penId.ToString());
            AppItem app = Assert.Single(pen.Cast<AppItem>());
            Assert.Equal("Paper Replay", app.ApplicationName);
            InstanceItem instance = Assert.Single(app.InstanceItems);   // "drafts" is no instance number
            Assert.Equal(Instance.TrimEnd('/'), instance.Path);
            // The notebook folder is listed alongside the instance's file.
            Assert.Equal(new[] { "Notebook A", "settings.txt" }, instance.Cast<LSFile>().Select(f => f.GetFileName()).OrderBy(n => n));
            using (var reader = new StreamReader(instance.OpenStream("settings.txt")))
                Assert.Equal("volume=3", reader.ReadToEnd());
            c.Close();
        }

        [Fact]
        public void PaperReplayListsNotebooksAndReadsTheirGrids()
        {
            var c = new Container(PenletArchive());
            NotebookInfo notebook = Assert.Single(new PaperReplayData(c.PenletData).Notebooks);
            Assert.Equal("Notebook A", notebook.Name);
            Assert.Equal(Serial, notebook.PenId.ToString());
            var grids = new LSFile(notebook.FileContext, notebook.Path + "/grids").Cast<LSFile>().Select(f => f.GetFileName());
            Assert.Equal(new[] { "bad", "g0", "negative" }, grids.OrderBy(n => n));

            // Grid "g0" is 300 x 200 with 100 x 100 cells, giving 2 rows and 3 columns. Its six
            // times are the unwritten marker, then 1000 to 5000, so [1, 2], the last cell, is
            // 5000.
            var grid = new GridInfo("g0", notebook);
            Assert.Equal(GridInfo.GRID_FILE_MAGIC, grid.HeaderMagic);
            Assert.Equal(new PageAddress("1.2.3.4.1").pageAddress, grid.PageAddress);
            Assert.Equal(1234567890123L, grid.CreationTime);
            Assert.Equal(2, grid.Rows);
            Assert.Equal(3, grid.Columns);
            Assert.Equal(GridInfo.UNWRITTEN_GRID, grid.Times[0, 0]);
            Assert.Equal(5000, grid.Times[1, 2]);
            c.Close();
        }

        [Fact]
        public void WhatIsNoContainerNoPenletDataOrNoGridIsRefused()
        {
            string text = Path.Combine(dir, "notes.txt");
            File.WriteAllText(text, "not a container");
            Assert.Throws<IOException>(() => new Container(text));
            Assert.Throws<IOException>(() => Container.CreateNew(text));

            // a pen folder with an application but no instance of it holds no penlet data
            Assert.False(new Container(Archive("empty.zip", ("userdata/" + Serial + "/Paper Replay/readme", new byte[] { 1 }))).IsPenletData());
            var other = new Container(Archive("other.zip", ("userdata/" + Serial + "/Notes/1/page", new byte[] { 1 })));
            // An application other than Paper Replay is refused.
            Assert.Throws<IOException>(() => new PaperReplayData(other.PenletData));

            var c = new Container(PenletArchive());
            NotebookInfo notebook = new PaperReplayData(c.PenletData).Notebooks[0];
            // A wrong magic, a negative cell height and a missing file are each refused with their
            // own message.
            Assert.Contains("headerMagic", Assert.ThrowsAny<Exception>(() => new GridInfo("bad", notebook)).Message);
            Assert.Contains("Invalid dimension", Assert.ThrowsAny<Exception>(() => new GridInfo("negative", notebook)).Message);
            Assert.Contains("Invalid grid file", Assert.ThrowsAny<Exception>(() => new GridInfo("missing", notebook)).Message);
        }

        [Fact]
        public void DocumentPagesGraphicsAndStrokesByPen()
        {
            var c = new Container(Afd());
            Assert.True(c.IsDocument());
            Document doc = c.Document;
            Assert.Equal(2, doc.Pages.Count);
            Assert.Equal(4000, doc.Pages[0].PageWidth);
            Assert.Equal(3000, doc.Pages[0].PageHeight);
            Assert.Equal(1, doc.Pages[0].GraphicsCollection.GetNumberOfElements());
            Assert.Equal(0, doc.Pages[1].GraphicsCollection.GetNumberOfElements());

            // Copy 0 of page 0 holds the two strokes of the first line pair written by Afd.
            StrokeOwner pen = Assert.Single(doc.GetPatternPage(0, 0).Cast<StrokeOwner>());
            Assert.Equal("Pen = " + Serial + " 2 Strokes", pen.ToString());
            Shape first = pen.Strokes.Cast<KeyValuePair<long, Stroke>>().First().Value;
            // The first vertex is the start of the line (500,1500)-(3500,1500).
            Assert.Equal(new System.Drawing.Point(500, 1500), first.GetVertices()[0]);

            PatternPage page = doc.GetPatternPage(1, 0);
            Assert.Equal(new[] { new PenId(Serial).id, new PenId(Serial2).id }, page.Pens.Keys.OrderBy(k => k));
            // Copy 1 of page 0 was never written.
            Assert.Empty(doc.GetPatternPage(0, 1).Pens);
            c.Close();
        }

        [Fact]
        public void PagesAreFoundByTheirNumbersWhenTheyDoNotStartAtZero()
        {
            // Only pages 1 and 3 get templates, so Pages is indexed by page number, with nulls at
            // 0 and 2 and a count of 4.
            string path = Path.Combine(dir, "gaps.afd");
            LSDocument made = LSDocument.CreateNewDoc(path, DocMountType.DocMountZip);
            made.AddPageTemplate(1, 4961, 7016, true, false);
            made.AddPageTemplate(3, 2000, 1000, true, false);
            made.SaveAndClose();

            var c = new Container(path);
            Assert.True(c.IsDocument());
            List<Page> pages = c.Document.Pages;
            Assert.Equal(4, pages.Count);
            Assert.Null(pages[0]);
            Assert.Null(pages[2]);
            Assert.Equal((4961, 7016), (pages[1].PageWidth, pages[1].PageHeight));
            Assert.Equal((2000, 1000), (pages[3].PageWidth, pages[3].PageHeight));
            // 2000 au at 200 dpi is 2000 * 200 / 677.33 = 590.5, so 591 px. 1000 au gives 295.3,
            // so 295 px.
            using (var image = new Renderer(c.Document) { PageNumber = 3 }.RenderToImage(200))
                Assert.Equal((591, 295), (image.Width, image.Height));
            c.Close();
        }

        [Fact]
        public void RendererDrawsThePageItsImageAndItsStrokes()
        {
            var doc = new Document(Afd());
            string png = Path.Combine(dir, "page.png");
            var renderer = new Renderer(doc);
            using (var rendered = renderer.RenderToImage(200))
                rendered.Save(png, ImageFormat.Png);
            renderer.PageNumber = 1;
            using (var two = (Bitmap)renderer.RenderToImage(200))   // the strokes of both pens
            {
                // Pixel row 221 is about 748 au. The first pen's diagonal (500,500)-(1000,1000)
                // crosses it near x 750 au, about 221 px.
                Assert.Contains(Enumerable.Range(215, 12).Select(x => two.GetPixel(x, 221)), p => p.B > 200 && p.R < 60);
                // The second pen's vertical stroke at x 2000 au falls at about 590 px.
                Assert.Contains(Enumerable.Range(584, 12).Select(x => two.GetPixel(x, 221)), p => p.B > 200 && p.R < 60);
            }
            doc.Close();
            using (var image = new Bitmap(png))
            {
                Assert.Equal(1181, image.Width);   // 4000 au at 677.33 au an inch
                // 3000 au at 200 dpi is 885.8 px, rounded to 886.
                Assert.Equal(886, image.Height);
                Assert.Equal(Color.White.ToArgb(), image.GetPixel(1100, 50).ToArgb());
                // 200 to 800 au is 59 to 236 px, so pixel 150 lies inside the image.
                Assert.Equal(Color.Red.ToArgb(), image.GetPixel(150, 150).ToArgb());   // logo.png at 200-800 au
                // y 1500 au is 442.9 px, and x 590 px is about 1998 au, inside the stroke's 500 to
                // 3500.
                Assert.Contains(Enumerable.Range(438, 10).Select(y => image.GetPixel(590, y)), p => p.B > 200 && p.R < 60);   // stroke at y 1500 au
            }
        }

        [Fact]
        public void ApplicationMappingIsSavedIntoTheDocumentAndReadBack()
        {
            string path = Afd();
            var doc = new Document(path);
            var map = new ApplicationMapping(doc.LSDocument);
            // Class ids are handed out from 0 in the order classes are first asked for; asking
            // again returns the same id.
            Assert.Equal(0, map.GetAndAddClass("com.example.Notes"));
            Assert.Equal(1, map.GetAndAddClass("com.example.Draw"));
            Assert.Equal(0, map.GetAndAddClass("com.example.Notes"));
            Assert.True(map.Save(doc.LSDocument));
            doc.Close();

            doc = new Document(path);
            map = new ApplicationMapping(doc.LSDocument);
            // The 1 in this RegionId is the id given to the Draw class above.
            Assert.Equal("com.example.Draw", map.GetClass(new RegionId(7, 1, 0)));
            map.RemoveMapping("com.example.Notes");
            Assert.Equal(0, map.GetAndAddClass("com.example.Write"));   // the freed id is taken again
            Assert.Equal("com.example.Write", map.GetClass(0));
            doc.Close();
        }

        // A penlet data archive: userdata/<serial>/<application>/<instance>/..., made through the AFP library.
        string PenletArchive()
        {
            // "drafts" is not an instance number and "notapen" is not a serial, so the walk must
            // skip both.
            return Archive("penlet.zip",
                (Instance + "Notebook A/grids/g0", Grid(GridInfo.GRID_FILE_MAGIC)),
                (Instance + "Notebook A/grids/bad", Grid(0xBEEF)),
                (Instance + "Notebook A/grids/negative", Grid(GridInfo.GRID_FILE_MAGIC, -1)),
                (Instance + "settings.txt", Encoding.ASCII.GetBytes("volume=3")),
                ("userdata/" + Serial + "/Paper Replay/drafts/x", new byte[] { 1 }),
                ("userdata/notapen/Paper Replay/1/x", new byte[] { 1 }));
        }

        /// <summary>
        /// Each entry is written through a zip-mounted file context; the archive is complete only
        /// after CloseContext.
        /// </summary>
        string Archive(string name, params (string path, byte[] data)[] files)
        {
            string path = Path.Combine(dir, name);
            var fc = new AFFileContext(path, DocMountType.DocMountZip);
            foreach (var f in files)
            {
                var s = new OutputStream(new LSFile(fc, f.path));
                s.Write(f.data, f.data.Length);
                s.Close();
            }
            fc.CloseContext();
            return path;
        }

        // A grid file: its header and cell times, least significant byte first as GridInfo reads them.
        static byte[] Grid(ushort magic, short cellHeight = 100)
        {
            // Each value is written least significant byte first: Put(0x1234, 2) adds 0x34, then
            // 0x12.
            var b = new List<byte>();
            // A negative value keeps its sign bits when shifted, so a cell height of -1 is stored
            // as 0xFFFF.
            void Put(long v, int n) { for (int i = 0; i < n; i++) b.Add((byte)(v >> (8 * i))); }
            Put(magic, 2); Put(1, 1); Put(0, 1);
            Put((long)new PageAddress("1.2.3.4.1").pageAddress, 8);
            Put(300, 4); Put(200, 4); Put(100, 2); Put(cellHeight, 2);   // page width, height; cell width, height
            Put(1234567890123L, 8); Put(10, 2);
            // The first cell is unwritten; the other five get 1000 to 5000.
            Put(GridInfo.UNWRITTEN_GRID, 4);
            for (int i = 1; i < 6; i++) Put(i * 1000, 4);
            return b.ToArray();
        }

        // An AFD with two pattern pages of 4000 x 3000 au: page 0 has a red image and two strokes of one
        // pen, page 1 a stroke of each of two pens and an empty one.
        string Afd()
        {
            // Each call gets its own document name, so repeated calls do not collide.
            string png = Path.Combine(dir, "logo.png"), path = Path.Combine(dir, "book" + Guid.NewGuid().ToString("N") + ".afd");
            using (var bmp = new Bitmap(8, 8))
            {
                using (var g = Graphics.FromImage(bmp)) g.Clear(Color.Red);
                bmp.Save(png, ImageFormat.Png);
            }
            LSDocument doc = LSDocument.CreateNewDoc(path, DocMountType.DocMountZip);
            doc.AddPageTemplate(0, 4000, 3000, true, false);
            doc.AddPageTemplate(1, 4000, 3000, true, false);
            doc.AddPARange(new PageAddress("1.2.3.4.1"), new PageAddress("1.2.3.4.20"));
            doc.AddLayoutResource("logo.png", new LSFile(png));
            var gc = new GraphicsCollection();
            gc.AddElement(new GfxImage(200, 200, 600, 600, 0, "logo.png", 0), new GraphicsId(1, 0).longId);
            doc.GetReferenceToPageTemplate(0).SaveGraphicsCollection(gc);
            // The page addresses of copy 0 of pages 0 and 1.
            ulong pa0 = doc.GetPAFromPageAndCopy(0, 0), pa1 = doc.GetPAFromPageAndCopy(1, 0);
            doc.SaveStrokes(pa0, Strokes(500, 1500, 3500, 1500, 500, 2500, 1500, 2000), new PenId(Serial));
            doc.SaveStrokes(pa1, Strokes(500, 500, 1000, 1000), new PenId(Serial));
            StrokeCollection two = Strokes(2000, 500, 2000, 1000);
            // An empty stroke at time 9000 must draw nothing.
            two.GetSuper().AddShape(new Stroke(0, 0), 9000);   // an empty stroke draws nothing
            doc.SaveStrokes(pa1, two, new PenId(Serial2));
            doc.SaveAndClose();
            return path;
        }

        // One straight stroke of 11 points for each (x0, y0, x1, y1).
        static StrokeCollection Strokes(params int[] lines)
        {
            var sc = new StrokeCollection();
            for (int k = 0; k < lines.Length; k += 4)
            {
                Shape shape = new Stroke(11, 0);
                for (int i = 0; i <= 10; i++)
                    shape.SetXY(i, (ushort)(lines[k] + (lines[k + 2] - lines[k]) * i / 10), (ushort)(lines[k + 1] + (lines[k + 3] - lines[k + 1]) * i / 10));
                sc.GetSuper().AddShape(shape, 1000 + k);
            }
            return sc;
        }
    }
}
