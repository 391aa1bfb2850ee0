using System;
using System.Collections.Generic;
using System.IO;
using Quabenor.DesktopSDK.AFP;

namespace Quabenor.DesktopSDK.PenData
{
    /// <summary>
    /// Images of a document's layout resources by name, each loaded once
    /// </summary>
    public class ImageCache
    {
        private LSDocument doc;
        private Dictionary<string, System.Drawing.Image> images = new Dictionary<string, System.Drawing.Image>();

        public ImageCache(LSDocument doc)
        {
            this.doc = doc;
        }

        /// <summary>
        /// A name is loaded and decoded on first request, and later requests return the same Image.
        /// GDI+ needs the source stream for the image's whole lifetime, so the MemoryStream copy is
        /// left open. A failed load caches nothing.
        /// </summary>
        public System.Drawing.Image GetImage(string storedImageName)
        {
            System.Drawing.Image image;
            if (!images.TryGetValue(storedImageName, out image)) {
                ContainerStream s = new ContainerStream(new InputStream(LSFile.CreateLayoutResourceFile(doc, storedImageName)));
                MemoryStream m = new MemoryStream();
                s.CopyTo(m);
                s.Close();
                m.Position = 0;
                image = System.Drawing.Image.FromStream(m);
                images[storedImageName] = image;
            }
            return image;
        }
    }
}
