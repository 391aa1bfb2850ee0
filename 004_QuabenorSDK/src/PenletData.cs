using System;
using System.IO;
using System.Collections.Generic;
using Quabenor.DesktopSDK.AFP;

namespace Quabenor.DesktopSDK.PenData
{
    /// <summary>
    /// PenletData is the logical representation of a penlet data container, which also represent
    /// the first level (pen) of the penlet data
    /// </summary>
    public class PenletData : System.Collections.IEnumerable
    {
        // constants
        internal const String PENLET_DATA_ROOT = "userdata";
        
        // container handle
        Container container;
        
        // pen list of penlet data
        List<PenItem> penItems;
        
        /// <summary>
        /// Gets the underlying container
        /// </summary>
        public Container Container { 
            get {
                return container; 
            }
        }
        
        /// <summary>
        /// Gets the pen list of this penlet data.
        /// </summary>
        public List<PenItem> PenItems { 
            get { 
                return penItems; 
            }
        }
        
        /// <summary>
        /// Gets the size of the pen list 
        /// </summary>
        public int Count {
			get {
				if (penItems == null) {
					return 0;
				}
				return penItems.Count;
			}
        }

        public AFFileContext FileContext {
            get { 
	            // Null only when there is no container. ReadPenlet reads Container.FileContext
	            // directly, so a null container fails during construction.
	            if (container != null) {
	                return container.FileContext; 
	            }
	            return null;
            }
        }      
        
        /// <summary>
        /// Create a penlet data container from an containier object
        /// </summary>
        /// <param name="container">container container of a penlet data</param>
        internal PenletData(Container container)
        {
            this.container = container;
            ReadPenlet();  
        }

        /// <summary>
        /// Enumerator interface for pen list.
        /// </summary>
        /// <returns>
        /// Enumerator for List<PenItem> penItems.
        /// </returns>
        public System.Collections.IEnumerator GetEnumerator()
        {
            if (penItems == null) {
                return null; 
            }
            return penItems.GetEnumerator();
        }
        
        /// <summary>
        /// Constructing Penlet Data Object
        /// </summary>
		/// <exception cref="AFException">Describes errors that occurred.</exception>
        /// <exception cref="FormatException">Describes errors that occurred.</exception>
        /// <exception cref="IOException">Describes errors that occurred.</exception>
        private void ReadPenlet()
        {
            penItems = new List<PenItem>();
            AFFileContext afFileContext = this.Container.FileContext;
            LSFile userdata = new LSFile(afFileContext, PENLET_DATA_ROOT);
            if (!userdata.Exists() || !userdata.IsDirectory()) {
                throw new IOException("The Container does not contain penlet data");
            }
            foreach (LSFile p in userdata) {
                if (p.IsDirectory()) {
                    String serial = p.GetFileName();
                    // 0 marks a folder that is not a pen: a name that fails to parse, or parses to
                    // 0, adds no pen.
                    UInt64 penId = 0;
                    try {
                        PenId.SerialToId(serial, out penId);
                    } catch {
                        // do not include as device if not devide id
                    }

                    if (penId != 0) {
                        // Building a PenItem lists that pen's application folders right away.
                        PenItem penItem = new PenItem(penId, this);     
                        PenItems.Add(penItem);
                    }
                }
            }

            // return if we have expected data structure
            foreach (PenItem pi in PenItems) {
	            foreach (AppItem a in pi) {
	                // we expect an application
	                foreach (InstanceItem i in a.InstanceItems) {
	                    // and an instance within the application
	                    return;
	                }
                }
            }
            
            // Also reached when userdata holds no pen folders at all.
            throw new IOException("The Container does not contain valid penlet data");
        }         
    }
}
