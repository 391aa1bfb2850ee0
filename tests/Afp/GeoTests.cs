using System;
using System.Collections.Generic;
using Quabenor.DesktopSDK.AFP;
using Xunit;
using static Quabenor.DesktopSDK.Tests.Afp.DocumentTests;

namespace Quabenor.DesktopSDK.Tests.Afp
{
    public class GeoTests
    {
        /// <summary>
        /// Only the id varies, so regions differ in their long id by that field alone.
        /// </summary>
        static long Id(ushort id) { return new RegionId(id, 0, 0, false, true).longId; }

        [Fact]
        public void RegionsAreMovedMeasuredSavedAndFoundAgain()
        {
            var ac = new RegionCollection();
            Assert.True(ac.AddShape(new Rectangle(100, 100, 300, 200), Id(1)));
            var triangle = new Polygon(3);
            Shape tri = triangle;
            tri.Vertices = new ushort[] { 400, 100, 600, 100, 400, 400 };
            Assert.True(ac.AddShape(tri, Id(2)));
            Assert.Equal(IntPtr.Zero, tri.ptr); // the collection owns it now

            var bb = new Rectangle(ac);
            // Bounding box: the minimum (100,100) comes from the rectangle, the maximum (600,400)
            // from the triangle.
            Assert.Equal(new[] { new System.Drawing.Point(100, 100), new System.Drawing.Point(600, 400) }, ((Shape)bb).GetVertices());
            // The point made from the triangle is (467,200): (400+600+400)/3 = 466.7 is shown as
            // 467, and (100+100+400)/3 = 200.
            Assert.Equal("Point[(467,200)]", new Shape(new Point(ac.GetReferenceToShape(Id(2)))).ToString());

            Assert.True(ac.Translate(10, 20));
            Assert.True(ac.Scale(110, 120, 2048, 1024));
            Assert.True(ac.Transform(0, 0, new[] { 5, 0, 1024, 0, 0, 1024 }));
            // Rectangle x: translated by 10 it spans 110..310. Scaled about x=110 by 2048/1024 it
            // spans 110..510. The transform then adds 5, giving 115..515. y only moves by 20.
            Assert.Equal("Rectangle[(115,120)-(515,220)]", ac.GetReferenceToShape(Id(1)).ToString());
            // Would push x below zero for ushort vertices, so it is refused.
            Assert.False(ac.Translate(-1000, 0));

            string file = Temp("regions.txt");
            using (var o = new OutputStream(file)) Assert.True(ac.Save(o) > 0);
            var back = new RegionCollection(new InputStream(file));
            var seen = new List<string>();
            foreach (KeyValuePair<RegionId, Shape> r in back) seen.Add(r.Key.Id + ":" + r.Value);
            // Triangle x 400/600 goes to 410/610, then 710/1110, then 715/1115, matching the
            // rectangle's steps. Loaded regions iterate in id order.
            Assert.Equal(new[] { "1:Rectangle[(115,120)-(515,220)]", "2:Polygon[(715,120)-(1115,120)-(715,420)]" }, seen);

            string docPath = Temp("regions.afd");
            var doc = LSDocument.CreateNewDoc(docPath, DocMountType.DocMountDir);
            Assert.Equal(0, doc.AddPageTemplate(1, 4000, 6000, false, false));
            Assert.True(doc.GetReferenceToPageTemplate(1).SaveRegionCollection(back));
            Assert.Equal(0, doc.SaveAndClose());
            doc = new LSDocument(docPath, DocMountType.DocMountDir);
            Assert.Equal(2, new RegionCollection(doc.GetReferenceToPageTemplate(1)).GetNumberOfShapes());
            doc.Close();
        }

        [Fact]
        public void IntersectTellsInsideOutsideAndAcross()
        {
            var ac = new RegionCollection();
            ac.AddShape(new Rectangle(10, 10, 100, 100), 1);
            ac.AddShape(new Ellipse(200, 0, 400, 100), 2);
            var dot = new Shape(new Point(300, 50));
            // (300,50) lies inside the ellipse only.
            Assert.Equal(1, ac.Intersect(dot, out long[] ids, out int[] types, 4));
            Assert.Equal((2L, Intersect.IntInternal1), (ids[0], types[0]));
            Assert.Equal(0, ac.Intersect(new Point(210, 5), out ids, out types, 4)); // inside the ellipse's box, outside the ellipse

            Shape line = new LineSegment(50, 50, 250, 50);
            // The line runs from inside the rectangle to inside the ellipse, so both count as
            // clipped.
            Assert.Equal(2, ac.Intersect(line, out ids, out types, 4));
            Assert.Equal(new[] { Intersect.IntClip, Intersect.IntClip }, new[] { types[0], types[1] });
            // A capacity of 1 caps the result at one entry even though the rectangle covers both
            // shapes.
            Assert.Equal(1, ac.Intersect(new Rectangle(5, 5, 500, 500), out ids, out types, 1));
            Assert.Equal(Intersect.IntInternal2, types[0]);
            Assert.Equal(1, dot.Intersect(ac.GetReferenceToShape(2)));
            Assert.Equal(0, dot.Intersect(ac.GetReferenceToShape(1)));

            // After removal, lookups and a second removal of id 2 give a wrapper with a null ptr.
            Shape removed = ac.RemoveShape(2);
            Assert.Equal("Ellipse[(200,0)-(400,100)]", removed.ToString());
            Assert.Equal(IntPtr.Zero, ac.GetReferenceToShape(2).ptr);
            Assert.Equal(0, ac.Intersect(dot, out ids, out types, 4));
            Assert.Equal(IntPtr.Zero, ac.RemoveShape(2).ptr);
            Assert.Equal((1L, 1L, 1), (ac.GetMinId(), ac.GetMaxId(), ac.GetNumberOfShapes()));
        }
    }
}
