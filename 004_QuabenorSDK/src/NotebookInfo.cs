using System;
using Quabenor.DesktopSDK.AFP;

namespace Quabenor.DesktopSDK.PenData
{
    /// <summary>
    /// A Paper Replay notebook of a pen in an application instance
    /// </summary>
    public class NotebookInfo
    {
        private string name;
        private PenId penId;
        private InstanceItem instance;

        /// <summary>
        /// Gets the notebook name
        /// </summary>
        public string Name {
            get {
                return name;
            }
        }

        /// <summary>
        /// Gets the pen of the notebook
        /// </summary>
        public PenId PenId {
            get {
                return penId;
            }
        }

        public AFFileContext FileContext {
            get {
                // This delegates to the instance given at construction. The constructor does not
                // check instance, so a null one fails here and in Path.
                return instance.FileContext;
            }
        }

        /// <summary>
        /// Gets the notebook path from the root
        /// </summary>
        public string Path {
            get {
                // The notebook name is appended under its instance's path.
                return instance.Path + "/" + name;
            }
        }

        public NotebookInfo(string notebookName, PenId penId, InstanceItem instance)
        {
            this.name = notebookName;
            this.penId = penId;
            this.instance = instance;
        }
    }
}
