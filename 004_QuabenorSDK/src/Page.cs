using System;
using Quabenor.DesktopSDK.AFP;

namespace Quabenor.DesktopSDK.PenData
{
    /// <summary>
    /// A page of a document, from its page template
    /// </summary>
    public class Page
    {
        private int width;
        private int height;
        private GraphicsCollection graphics;

        /// <summary>
        /// Width and height are copied from the template once, at construction.
        /// </summary>
        public int PageWidth {
            get {
                return width;
            }
        }

        public int PageHeight {
            get {
                return height;
            }
        }

        // a page template has no crop box: the page starts at its origin
        public int CropOffsetX1 {
            get {
                return 0;
            }
        }

        public int CropOffsetY1 {
            get {
                return 0;
            }
        }

        /// <summary>
        /// Gets the graphics elements of the page
        /// </summary>
        public GraphicsCollection GraphicsCollection {
            get {
                return graphics;
            }
        }

        /// <summary>
        /// Later changes to pt do not change the size cached here, while the graphics collection is
        /// built from pt.
        /// </summary>
        internal Page(PageTemplate pt)
        {
            width = pt.GetWidth();
            height = pt.GetHeight();
            graphics = new GraphicsCollection(pt);
        }
    }
}
