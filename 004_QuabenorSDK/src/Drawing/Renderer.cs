/*
 * Draws one page of a Document onto a GDI+ Graphics: an optional white sheet, the page's image
 * elements fetched through an ImageCache, and the pen strokes of the selected page and copy as
 * filled outline paths. GenerateStroke builds strokes in coordinates multiplied by 256, so integer
 * Points keep sub-unit precision. Render undoes that with a 1/256 scale just before filling. The
 * built paths are cached in graphicsPaths and rebuilt by StrokesDirty, which Render calls only
 * when PageNumber or CopyNumber differ from the last render. RenderToImage sizes a bitmap for a
 * given dpi and renders into it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Xml.Serialization;
using Quabenor.DesktopSDK.AFP;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace Quabenor.DesktopSDK.PenData.Drawing
{
    public class Renderer
    {
        /// <summary>
        /// Fixed-point factor for stroke geometry: GenerateStroke multiplies input points and the
        /// stroke width by it, calcThickness divides distances by it, and Render scales by its
        /// inverse.
        /// </summary>
        private const int scale = 256;
        private Document doc;
        private ImageCache cache = null;        // stores all book images for quick access

        private int pageNumber = 0;
        private int copyNumber = 0;

        /// <summary>
        /// One filled path per stroke of the current page and copy; replaced as a whole each time
        /// StrokesDirty runs.
        /// </summary>
        private GraphicsPath[] graphicsPaths;

        private bool allowCrop = false;
        private Rectangle crop;

        public bool AllowCrop
        {
            get { return allowCrop; }
            set { allowCrop = value; }
        }

        public Rectangle Crop
        {
            get { return crop; }
            set { crop = value; }
        }

        public int PageNumber
        {
            get { return pageNumber; }
            set { pageNumber = value; }
        }

        public int CopyNumber
        {
            get { return copyNumber; }
            set { copyNumber = value; }
        }

        public bool DrawPaper
        {
            get { return drawPaper; }
            set { drawPaper = value; }
        }

        public bool DrawImages
        {
            get { return drawImages; }
            set { drawImages = value; }
        }

        public bool DrawStrokes
        {
            get { return drawStrokes; }
            set { drawStrokes = value; }
        }

        public bool DrawControls
        {
            get { return drawControls; }
            set { drawControls = value; }
        }

        public GraphicsPath[] paths
        {
            get { return graphicsPaths; }
            set { graphicsPaths = value; }
        }


        //Stroke Settings
        private int width = 7;
        /// <summary>
        /// The width is read only when paths are built, so a new StrokeWidth shows after the next
        /// StrokesDirty. The brush is read on every Render.
        /// </summary>
        private Brush brush = Brushes.Blue;

        public int StrokeWidth
        {
            get { return width; }
            set { width = value; }
        }

        public Brush StrokeBrush
        {
            get { return brush; }
            set { brush = value; }
        }
        
        private bool drawPaper = true;
        private bool drawImages = true;
        private bool drawStrokes = true;
        private bool drawControls = true;
    
        public Renderer(Document document)
        {
            this.doc = document;
            cache = new ImageCache(document.LSDocument);
            graphicsPaths = new GraphicsPath[0];
        }

        /// <summary>
        /// Page and copy the cached paths were built for; -1 forces a build on the first Render
        /// with strokes enabled.
        /// </summary>
        private int oldpage = -1;
        private int oldcopy = -1;

        /// <summary>
        /// For each stroke owner on the pattern page, grows the array by that owner's shape count
        /// and fills the new slots with one outline per stroke, built from the vertices and the
        /// current StrokeWidth. It can also be called directly to force a rebuild.
        /// </summary>
        public void StrokesDirty()
        {
            graphicsPaths = new GraphicsPath[0];
            PatternPage page = doc.GetPatternPage(pageNumber,copyNumber);         

            foreach (StrokeOwner so in page)
            {
                int i = graphicsPaths.Length;
                Array.Resize(ref graphicsPaths, i + so.Strokes.GetSuper().GetNumberOfShapes());
                foreach (KeyValuePair<long, Stroke> strokeentry in so.Strokes)
                {
                    Shape shape = strokeentry.Value;
                    System.Drawing.Point[] pts = shape.GetVertices();
                    graphicsPaths[i++] = GenerateStroke(pts, width);
                }
            } // for all strokeowners
        }

        public void Render(Graphics g)
        {
            GraphicsState state = g.Save();
            List<Page> pages = doc.Pages;
            // PageNumber must be a valid index into doc.Pages, otherwise the list indexer throws.
            Page page = pages[pageNumber];          

            Rectangle rect = new Rectangle(0, 0, page.PageWidth, page.PageHeight);

            g.SmoothingMode = SmoothingMode.HighQuality;
            g.InterpolationMode = InterpolationMode.High;
            g.CompositingMode = CompositingMode.SourceOver;
            g.CompositingQuality = CompositingQuality.HighQuality;

            // Crop mode fits the crop rectangle to the page with one uniform ratio, the smaller of
            // the two axis ratios. Example: a 1000 by 800 page with a 500 by 200 crop gives ratios
            // 2 and 4, so 2 is used. The crop's top-left, shifted by the page's crop offsets, is
            // then moved to the origin.
            if (allowCrop)
            {
                // The clip is set before the transforms, in the coordinates in effect when Render
                // was called.
                g.SetClip(rect);
                float ratioX = (float) page.PageWidth / (float) crop.Width;
                float ratioY = (float) page.PageHeight / (float) crop.Height;
                float ratio = ratioX < ratioY ? ratioX : ratioY;
                g.TranslateTransform(-(page.CropOffsetX1 + crop.Left) * ratio, -(page.CropOffsetY1 + crop.Top) * ratio);
                g.ScaleTransform(ratio, ratio);
            }
            else
            {
                g.SetClip(rect);
                // Without a crop, the page's crop offsets are moved to the origin at 1:1.
                g.TranslateTransform(-page.CropOffsetX1, -page.CropOffsetY1);
            }

            if (drawPaper)
            {
                g.FillRectangle(Brushes.White, rect);
            }

            // Draw Images
            if (drawImages)
            {
                foreach (KeyValuePair<GraphicsId, GfxElement> pair in page.GraphicsCollection)
                {
                    if (pair.Value.GetTheType() == GfxElement.Image)
                    {
                        // Control images are skipped unless DrawControls is on; other images are
                        // drawn whenever DrawImages is on.
                        if (!pair.Key.IsControl || drawControls)
                        {
                            string storedImageName;

                            float x = pair.Value.GetX();
                            float y = pair.Value.GetY();
                            float width = pair.Value.GetWidth();
                            float height = pair.Value.GetHeight();

                            RectangleF imageSpec = new RectangleF(x, y, width, height);

                            pair.Value.GetImageFilename(out storedImageName);

                            // A missing or undrawable image skips only that element; the rest of
                            // the page still renders.
                            try
                            {
                                Image image = cache.GetImage(storedImageName);
                                g.DrawImage(image, imageSpec);
                            }
                            catch (Exception)
                            {
                                // unable to find/draw image, skip high-level command
                            }
                        }
                    }
                }
            }

            // Now do strokes            
            if (drawStrokes)
            {
                if (oldpage != pageNumber || oldcopy != copyNumber)
                {
                    this.StrokesDirty();
                    oldpage = pageNumber;
                    oldcopy = copyNumber;
                }
                // Stroke paths are in 256x units, so this scale is added on top of the page
                // transform just before filling.
                float scale = 1.0f / Renderer.scale;
                g.ScaleTransform(scale,scale);
                foreach (GraphicsPath path in graphicsPaths)
                {
                    g.FillPath(brush, path);
                }
            }
            // Restoring the saved state undoes the clip, the transforms and the quality settings,
            // leaving the caller's Graphics as it was.
            g.Restore(state);
        }

        public Image RenderToImage(double dpi)
        {
            List<Page> pages = this.doc.Pages;

            const double inch = 0.0014763779527559055;
            double scale = inch * dpi;

            // Adding 0.5 before the int cast rounds the scaled page size to the nearest pixel. The
            // same factor is applied to the Graphics, so Render's page units fill the bitmap.
            int newwidth = (int)(pages[pageNumber].PageWidth * scale + 0.5);
            int newheight = (int)(pages[pageNumber].PageHeight * scale + 0.5);

            Image newImage = new Bitmap(newwidth, newheight);
            // The Graphics is disposed here; the bitmap is returned to the caller, who then owns
            // it.
            using (Graphics g = Graphics.FromImage(newImage))
            {
                g.ScaleTransform((float)scale, (float)scale);

                this.Render(g);
            }
            return newImage;
        }

        #region Vector Drawing Functions
        /// <summary>
        /// Turns (x, y) into a unit vector in place and returns its original length. Lengths below
        /// 0.01 are divided by 0.01 instead, so a zero vector stays zero rather than becoming NaN.
        /// calcSeg relies on this to detect a missing neighbour.
        /// </summary>
        private static double normalize(ref double x, ref double y)
        {
            double l;

            l = Math.Sqrt(x * x + y * y);

            if (l < 0.01)
            {
                l = 0.01;
            }

            x /= l;
            y /= l;

            return l;
        }

        /// <summary>
        /// Thickness factor from segment length in unscaled units: t = 1 - length/250, never below
        /// 0.4. Example: points 25600 apart in scaled units are 100 units apart, giving 0.6. Any
        /// segment of 150 units or more gives 0.4, so longer segments draw thinner.
        /// </summary>
        private static double calcThickness(Point a, Point b)
        {
            // use distance to reduce thickness
            double vx = (double)b.X - (double)a.X; 
            double vy = (double)b.Y - (double)a.Y; 
            double length = Math.Sqrt(vx*vx+vy*vy) / (double)(scale); 

            double t = 1.0 - length / 250;
            if (t < 0.4)
                t = 0.4;

            return t;
        }

        /// <summary>
        /// Offsets a by thickness1 and b by thickness2 along the same normal (vy, -vx) of the
        /// segment from a to b, truncating to int. Calling it again with the ends swapped gives the
        /// opposite side.
        /// </summary>
        private static void calcSimpleSeg(Point a, Point b, ref Point o1, ref Point o2, double thickness1, double thickness2)
        {
            double vx = (double)b.X - (double)a.X;
            double vy = (double)b.Y - (double)a.Y;
            normalize(ref vx, ref vy);

            o1.X = a.X + (int)(vy * thickness1);
            o1.Y = a.Y - (int)(vx * thickness1);

            o2.X = b.X + (int)(vy * thickness2);
            o2.Y = b.Y - (int)(vx * thickness2);
        }

        /// <summary>
        /// Writes the outline point or points for vertex i on one side of the stroke into o at k,
        /// advancing k. u is the unit direction into the vertex and v the one out of it. At the
        /// first vertex u stays zero, and at the last vertex v stays zero.
        /// </summary>
        private static void calcSeg(Point[] p, int i, int ncoords, ref Point[] o, ref int k, double dir, double thickness, GraphicsPath circlepath)
        {
            double ux = 0;
            double uy = 0;
            double vx = 0;
            double vy = 0;

            // Compute unthickened segment normals
            if (i > 0)
            {
                ux = (double)(p[i].X) - (double)(p[i - 1].X);
                uy = (double)(p[i].Y) - (double)(p[i - 1].Y);

                normalize(ref ux, ref uy);
            }

            if (i < ncoords - 1)
            {
                vx = (double)(p[i + 1].X) - (double)(p[i].X);
                vy = (double)(p[i + 1].Y) - (double)(p[i].Y);

                normalize(ref vx, ref vy);
            }

            // Flip normals for reverse pass
            if (dir < 0)
            {
                // On the reverse pass the travel direction flips, so the in and out directions
                // trade places, and dir negates the offsets to reach the other side.
                double tempx = ux;
                ux = vx;
                vx = tempx;

                double tempy = uy;
                uy = vy;
                vy = tempy;
            }

            // If segments meet at less than a right angle
            if (vx * ux + vy * uy >= 0)
            {
                // Miter it
                ux += vx;
                // Reached when the dot product is non-negative, a turn of at most 90 degrees, and
                // the summed direction gives a single miter point. At an end one vector is zero,
                // so the dot is 0 and the point is offset along the other segment's normal.
                uy += vy;

                double len = normalize(ref ux, ref uy);

                // Skipped when the two directions cancel out, which leaves no miter direction.
                if (len > 0.01)
                {
                    o[k].X = p[i].X + (int)(dir * uy * thickness);
                    o[k].Y = p[i].Y - (int)(dir * ux * thickness);

                    k++;
                }
            }
            else // Create bevel, place circle in gap
            {
                // Sharper turns get one point per adjoining segment's normal. A circle of the
                // local thickness at the vertex, added to circlepath, fills the notch between
                // them.
                if (ux != 0 || uy != 0)
                {
                    o[k].X = p[i].X + (int)(dir * uy * thickness);
                    o[k].Y = p[i].Y - (int)(dir * ux * thickness);

                    k++;
                }

                if (vx != 0 || vy != 0)
                {
                    o[k].X = p[i].X + (int)(dir * vy * thickness);
                    o[k].Y = p[i].Y - (int)(dir * vx * thickness);

                    k++;
                }

                // Add rounded corner here since in-between two plqys with no common
                // vertex
                addCircle(circlepath, ref p[i], thickness);
            }
        }

        // Adds a circle to a specified graphicspath.

        private static void addCircle(GraphicsPath path, ref Point p, double radius)
        {
            // Full 360-degree arc in a square of side 2*radius centred on p, with sizes truncated
            // to int. Any exception from AddArc is swallowed, so that circle is simply left out.
            try
            {
                path.AddArc(p.X - (int)radius, p.Y - (int)radius, (int)(radius * 2), (int)(radius * 2), 0.0F, 360.0F);
            }
            catch (Exception)
            {
            }
        }

        // generate a GraphicsPath for a stroke.

        public static GraphicsPath GenerateStroke(Point[] stroke, int nStrokeWidth)
        {
            // Any exception while building ends in the empty path returned below. This includes an
            // empty input array failing at stroke[i].
            try
            {
                int nCount = stroke.Length;
                GraphicsPath ret = new GraphicsPath();
                GraphicsPath path = new GraphicsPath();

                ret.FillMode = FillMode.Winding;
                path.FillMode = FillMode.Winding;

                // The width is scaled by 256 like the points, so all geometry below is in 256x
                // units.
                double strokeWidth = nStrokeWidth * scale;
                int j = 0;

                float bias = 0.5f;

                Point[] wet = new Point[nCount];
                j = 0;

                // Copy over nonwet points, scale by 256
                int i = 0;
                // A point is kept only when it differs from the next one, and the last point is
                // always kept, so runs of repeats collapse. Example: (1,1),(1,1),(2,3) becomes
                // (256,256),(512,768).
                while (i < nCount - 1)
                {
                    if (stroke[i] != stroke[i + 1])
                    {
                        wet[j++] = new Point(scale * stroke[i].X, scale * stroke[i].Y);
                    }

                    i++;
                }

                wet[j++] = new Point(scale * stroke[i].X, scale * stroke[i].Y);
                Point[] p = new Point[j];
                nCount = j;

                p[0] = wet[0];
                p[nCount - 1] = wet[nCount - 1];

                // Interior points are smoothed with weights 1, 2, 1 over 4, while the two ends
                // keep their positions. Example: x values 0, 512, 512 give a middle x of
                // (0+1024+512)/4 = 384.
                i = 1;
                while (i < nCount - 1)
                {
                    p[i] = new Point((wet[i - 1].X + 2 * wet[i].X + wet[i + 1].X) / 4, (wet[i - 1].Y + 2 * wet[i].Y + wet[i + 1].Y) / 4);
                    i++;
                }

                // Each calcSeg call adds at most two points, so for two or more points
                // 4*(nCount-1) slots hold the up to 2*nCount points of one pass. o is reused for
                // both passes, with k reset.
                Point[] o = new Point[(nCount - 1) * 2 * 2];
                double[] m = new double[nCount];
                double[] thickness = new double[nCount];

                switch (nCount)
                {
                    case 0:
                        break;

                    // A lone point becomes a dot of radius strokeWidth.
                    case 1:
                        addCircle(ret, ref p[0], strokeWidth);
                        break;

                    case 2:
                        // Compute thickness and fatten ends to avoid resemblance
                        // of a cylinder

                        double t = calcThickness(p[1], p[0]) * strokeWidth;

                        // Two points give a quadrilateral with width t at the first point and 0.7t
                        // at the second, then end circles of the same radii.
                        calcSimpleSeg(p[0], p[1], ref o[0], ref o[1], t, t * 0.7);
                        calcSimpleSeg(p[1], p[0], ref o[2], ref o[3], t * 0.7, t);

                        ret.AddPolygon(o);

                        // Add rounded corners
                        addCircle(ret, ref p[0], t);
                        addCircle(ret, ref p[1], 0.7 * t);
                        break;

                    default:
                        int k = 0;

                        // Process body vertices
                        for (i = 0; i < nCount - 1; i++)
                        {
                            // One thickness per segment, stored at the index of the segment's
                            // starting point.
                            m[i] = calcThickness(p[i + 1], p[i]) * strokeWidth;
                        }

                        // Taper the last three thicknesses
                        // (tune as needed)
                        m[i] = m[i - 1] * 0.3;
                        // After the loop i is nCount-1, and m[i] was set just above from m[i-1]
                        // before m[i-1] is reduced here. The tail then runs 0.8, 0.55 and 0.3 of
                        // the original values. The default case has at least three points, so i-2
                        // is valid.
                        m[i - 1] = m[i - 1] * 0.55;
                        m[i - 2] = m[i - 2] * 0.8;

                        // Interior thicknesses average each value with its two neighbours, and the
                        // ends average with their single neighbour, smoothing width changes along
                        // the stroke.
                        for (i = 1; i < nCount - 1; i++)
                        {
                            // Blur (avg) kernel thicknesses - works well but is SLOW
                            thickness[i] = (m[i - 1] + m[i] + m[i + 1]) / 3.0f;
                        }

                        thickness[0] = (m[0] + m[1]) / 2;
                        thickness[nCount - 1] = (m[nCount - 1] + m[nCount - 2]) / 2.0;

                        // Copy over path stroke
                        k = 0;
                        // Forward pass: one side of the outline, fitted with a cardinal spline of
                        // tension 0.5 through the exact-length copy og.
                        for (i = 0; i < nCount; i++)
                        {
                            calcSeg(p, i, nCount, ref o, ref k, 1, thickness[i], path);
                        }

                        // copy to an exact length array
                        Point[] og = new Point[k];

                        for (i = 0; i < k; i++)
                            og[i] = o[i];

                        // do magic blending
                        ret.AddCurve(og, bias);

                        // Reverse pass
                        k = 0;
                        // The reverse pass walks the points backward with dir -1 to trace the
                        // other side, added to ret after the forward curve.
                        for (i = nCount - 1; i >= 0; i--)
                        {
                            calcSeg(p, i, nCount, ref o, ref k, -1, thickness[i], path);
                        }

                        // copy to an exact length array
                        og = new Point[k];

                        for (i = 0; i < k; i++)
                            og[i] = o[i];

                        // do magic blending
                        ret.AddCurve(og, bias);

                        // Add rounded corners
                        addCircle(path, ref p[0], thickness[0]);
                        addCircle(path, ref p[nCount - 1], thickness[nCount - 1]);
                        // The circle path, holding end caps and any bevel circles, is appended
                        // without connecting it to the outline. The Winding fill mode makes the
                        // overlapping pieces fill instead of cancelling.
                        ret.AddPath(path, false);

                        break;
                }
            
                // path can be disposed here because its figures have been added to ret.
                path.Dispose();
                return ret;
            }
            catch(Exception)
            {

            }
	        return new GraphicsPath();	// a stroke that cannot be drawn draws nothing
	    }

        #endregion

    }
}
