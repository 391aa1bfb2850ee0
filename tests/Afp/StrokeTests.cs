using System;
using System.Collections.Generic;
using Quabenor.DesktopSDK.AFP;
using Xunit;
using static Quabenor.DesktopSDK.Tests.Afp.DocumentTests;

namespace Quabenor.DesktopSDK.Tests.Afp
{
    /// <summary>
    /// Each test builds its own document or stream in a temp path, so the tests share no state.
    /// </summary>
    public class StrokeTests
    {
        /// <summary>
        /// Builds a collection with one stroke at `time`, taking points from consecutive x,y pairs.
        /// An odd trailing value is dropped. Point i gets 40 + i and 10 * i as its last two values,
        /// so point 2 carries 42 and 20.
        /// </summary>
        static StrokeCollection Strokes(long time, params ushort[] xy)
        {
            var points = new RegionCollection();
            for (int i = 0; i < xy.Length / 2; i++) points.AddShape(new Point(xy[2 * i], xy[2 * i + 1], (byte)(40 + i), (byte)(10 * i)), i);
            var sc = new StrokeCollection();
            Assert.True(sc.AddStroke(new Stroke(points), time));
            return sc;
        }

        /// <summary>
        /// Formats each stroke as "time:" plus the Shape's text, in the collection's enumeration
        /// order.
        /// </summary>
        static List<string> Read(StrokeCollection sc)
        {
            var seen = new List<string>();
            foreach (KeyValuePair<long, Stroke> s in sc) seen.Add(s.Key + ":" + (Shape)s.Value);
            return seen;
        }

        [Fact]
        public void StrokesSavedIntoADocumentComeBackThroughTransactions()
        {
            // Two pens whose serials differ only in the last group, so reads must tell them apart
            // by pen.
            ulong pen = new PenId("AJX-AAB-KCD-42").id, other = new PenId("AJX-AAB-KCD-43").id;
            string path = Temp("notes.afd");
            var doc = LSDocument.CreateNewDoc(path, DocMountType.DocMountDir);
            Assert.Equal(0, doc.AddPageTemplate(1, 4000, 6000, true, false));
            // Pages 1 to 4 of this range belong to the document; page 3 is used later as a page
            // with nothing on it.
            Assert.True(doc.AddPARange(new PageAddress("1.2.3.4.1").pageAddress, new PageAddress("1.2.3.4.4").pageAddress));
            var page = new PageInstance(doc, 1, 0);
            ulong pa = page.GetPageAddress();

            // The same page is written three ways: through the document with an address, through
            // the page, and through an explicit transaction for the other pen.
            Assert.True(doc.SaveStrokes(pa, Strokes(1000, 10, 20, 30, 40), pen));
            Assert.True(page.SaveStrokes(Strokes(2000, 50, 60), pen));
            var t = new Transaction(page, other, 3000, 3000, Transaction.TransStrokesAsStf);
            Assert.True(doc.GetReferenceToAFD().SaveStrokes(Strokes(3000, 70, 80), t));
            Assert.Equal(0, doc.Save());

            // Reading by page and pen returns only this pen's two strokes, in time order.
            Assert.Equal(new[] { "1000:Stroke[(10,20)-(30,40)]", "2000:Stroke[(50,60)]" }, Read(new StrokeCollection(doc, pa, pen)));
            Assert.Single(Read(new StrokeCollection(page, other)));
            var tl = new TransactionList(page, pen);
            Assert.Equal(2, tl.GetNumberOfTransactions());
            foreach (Transaction x in tl) Assert.Equal((pa, pen), (x.GetPage(), x.GetPenId()));

            AFFileContext fc = tl.GetReferenceToAFFC();   // the document's, for a list made from a page
            // An empty Transaction used as a filter matches every transaction in the file: the two
            // of `pen` plus the one of `other`.
            Assert.Equal(3, new TransactionList(fc, new Transaction()).GetNumberOfTransactions());
            var all = new TransactionList(fc, Transaction.CreateFilterAllStrokesOnPage(pa));
            Assert.Equal(3, Read(new StrokeCollection(all)).Count);
            Assert.Equal(new[] { "3000:Stroke[(70,80)]" }, Read(new StrokeCollection(all, Transaction.CreateFilterAllStrokesOnPageAndPen(pa, pen))));
            // Reading through a single transaction yields only the strokes saved with it.
            Assert.Equal(new[] { "3000:Stroke[(70,80)]" }, Read(new StrokeCollection(t, fc)));

            // a filter that matches nothing
            ulong elsewhere = new PageAddress("1.2.3.4.3").pageAddress;
            // Page 3 lies inside the range but was never written, so both the filter and the read
            // come back empty.
            Assert.Equal(0, new TransactionList(fc, Transaction.CreateFilterAllStrokesOnPageAndPen(elsewhere, pen)).GetNumberOfTransactions());
            Assert.Empty(Read(new StrokeCollection(doc, elsewhere, pen)));

            // Deleting the transaction removes the other pen's only stroke from the page.
            Assert.True(t.Delete(fc));
            Assert.Empty(Read(new StrokeCollection(page, other)));
            doc.Close();
        }

        [Fact]
        public void StrokesKeepPointsForcesAndTimesThroughAStrokeStream()
        {
            // Three points, so point 2 is (5,6) with 42 and 20 from the helper.
            var sc = Strokes(5000, 1, 2, 3, 4, 5, 6);
            Stroke first = new StrokeIterator(sc).GetNextStroke(out long time);
            Assert.Equal(5000, time);

            string file = Temp("strokes.stf");
            using (var o = new OutputStream(file))
            {
                var ss = new StrokeStream(o);
                // The same stroke is written twice under different times; each read returns its
                // own time.
                Assert.True(ss.SaveStroke(first, 5000) > 0);
                Assert.True(ss.SaveStroke(first, 7000) > 0);
                // The stream is destroyed before the using block disposes its output.
                ss.DestroyStream();
            }
            var input = new InputStream(file);
            var rs = new StrokeStream(input);
            Shape back = new Stroke(rs, out long t1);
            new Stroke(rs, out long t2);
            Assert.Equal((5000L, 7000L), (t1, t2));
            // A third read past the two written strokes throws rather than returning an empty
            // stroke.
            Assert.Throws<AFPException>(() => new Stroke(rs, out long _));
            back.GetXYFD(2, out ushort x, out ushort y, out char f, out byte d);
            Assert.Equal((5, 6, 42, 20), (x, y, (int)f, (int)d));
            Assert.Equal(Shape.Stroke, back.GetTheType());

            // Removing by time empties the collection. A second removal of the same time returns a
            // stroke with a zero pointer instead of throwing.
            Stroke removed = sc.RemoveStroke(5000);
            Assert.NotEqual(IntPtr.Zero, removed.ptr);
            Assert.Equal(0, sc.GetSuper().GetNumberOfShapes());
            Assert.Equal(IntPtr.Zero, sc.RemoveStroke(5000).ptr);
        }
    }
}
