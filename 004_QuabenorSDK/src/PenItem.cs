using System;
using System.Collections.Generic;
using Quabenor.DesktopSDK.AFP;

namespace Quabenor.DesktopSDK.PenData
{
    /// <summary>
    /// Represents the pen level in penlet data container
    /// </summary>
    public class PenItem : PenInfo, System.Collections.IEnumerable
    {
        // the application item list
        private List<AppItem> apps;

        // the penlet data to which it belongs
        private PenletData penletData;

        /// <summary>
        /// Gets the penlet data to which it belongs
        /// </summary>
        public PenletData PenletData {
            get {
                return penletData;
            }
        }

        /// <summary>
        /// Gets the <c>FileContext</c>.
        /// </summary>
        public AFFileContext FileContext {
            get {
                return penletData.FileContext;
            }
        }

        /// <summary>
        /// Gets the path from the root
        /// </summary>
        public string Path {
            get {
                // This must match the folder name ReadPenlet parsed, so it relies on the pen id
                // printing as the serial.
                return PenletData.PENLET_DATA_ROOT + "/" + penId;
            }
        }

        /// <summary>
        /// Constructor for structured penlet data container pen level
        /// </summary>
        /// <param name="penId">The pen id.</param>
        /// <param name="penletData">The penlet data.</param>
        public PenItem(UInt64 penId, PenletData penletData) : base(penId)
        {
            // Assigned first because FileContext and Path, used in the loop below, both go through
            // penletData.
            this.penletData = penletData;
            apps = new List<AppItem>();
            // The folder is listed once, here. Only subdirectories become applications, and plain
            // files at pen level are ignored.
            foreach (LSFile sub in new LSFile(FileContext, Path)) {
                if (sub.IsDirectory()) {
                    apps.Add(new AppItem(sub.GetFileName(), this));
                }
            }
        }

        /// <summary>
        /// Gets the enumerator for application list
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return apps.GetEnumerator();
        }
    }
}
