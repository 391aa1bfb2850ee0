/*
 * Keeps a two-way mapping between application class names and small integer ids, stored as a
 * property collection in the document file "appmap.xml". The document constructor loads the map
 * and Save writes it back to the same file. GetAndAddClass hands out ids, GetClass turns an id or
 * a region's instance id back into a name, and RemoveMapping drops one entry.
 */
using System;
using Quabenor.DesktopSDK.AFP;
using Quabenor.DesktopSDK.PenData.Drawing;

namespace Quabenor.DesktopSDK.PenData
{
    public class ApplicationMapping
    {
        private const string path = "appmap.xml";

        // stores all application mappings

        public PropertyCollection appmap { get; private set; }

        public ApplicationMapping()
        {
            appmap = new PropertyCollection();
        }

        /// <summary>
        /// Any failure while opening or parsing the stored map is swallowed: the stream is closed
        /// if it was opened, and the mapping starts empty.
        /// </summary>
        public ApplicationMapping(LSDocument doc)
        {
            InputStream strm = null;
            try
            {
                LSFile file = new LSFile(doc, path);
                strm = new InputStream(file);

                appmap = new PropertyCollection(strm);
                strm.Close();
            }
            catch (Exception)
            {
                if (strm != null) strm.Close();
                appmap = new PropertyCollection();
            }
        }

        public bool Save(LSDocument doc)
        {
            LSFile file = new LSFile(doc, path);
            OutputStream strm = new OutputStream(file);

            // Success means the collection's Save returned 0; the stream is closed either way.
            bool status = appmap.Save(strm) == 0;

            strm.Close();

            return status;
        }

        public int GetAndAddClass(string classname)
        {
            PropertyIterator iter = new PropertyIterator(appmap);

            // max moves up only when the visited id equals it. Visiting ids 0, 1, 2 in that order
            // gives a new class id 3, while visiting 0 then 2 gives it 1.
            long max = 0;
            long index;

            while (!iter.PropertyEnd())
            {
                string current = iter.PropertyGetNextProperty(out index);
                if (index == max)
                    max = index + 1;
                if (current.Equals(classname))
                    return (int)index;
            }

            // not found
            appmap.AddProperty(classname, max);
            return (int)max;
        }

        public string GetClass(RegionId regionId)
        {
            return GetClass((int) regionId.InstanceId);
        }

        public string GetClass(int applicationid)
        {
            return appmap.GetReferencetoProperty(applicationid);
        }

        /// <summary>
        /// Only the first entry with a matching name is removed; an unknown name leaves the map
        /// unchanged.
        /// </summary>
        public void RemoveMapping(string classname)
        {
            PropertyIterator iter = new PropertyIterator(appmap);
            long key;

            while (!iter.PropertyEnd())
            {
                string name = iter.PropertyGetNextProperty(out key);
                if (name.Equals(classname))
                {
                    appmap.RemoveProperty(key);
                    return;
                }
            }
        }

    }

        /// <summary>
        /// Byte order selector; GridInfo sets LittleEndian on its reader.
        /// </summary>
        internal enum EndianMode
        {
            LittleEndian,
            BigEndian
        }
}
