using System;
using System.IO;
using System.Collections.Generic;
using Quabenor.DesktopSDK.AFP;

namespace Quabenor.DesktopSDK.PenData
{
    /// <summary>
    /// Represents the application logical level in penlet data container
    /// </summary>
    public class AppItem : System.Collections.IEnumerable
    {
        // the instance item list
        private List<InstanceItem> instances = null;

        // the pen class
        private PenItem pen = null;

        // the application id
        private string appName;

        /// <summary>
        /// Gets the application name
        /// </summary>
        public string ApplicationName { 
            get { 
                return appName; 
            }
        }
        
        /// <summary>
        /// Gets the application instance list 
        /// </summary>
        public List<InstanceItem> InstanceItems { 
            get { 
                return instances; 
            }
        }

        /// <summary>
        /// Gets the pen item to which it belongs
        /// </summary>
        public PenItem PenItem {
            get { 
                return pen; 
            }
        }
        
       
        /// <summary>
        /// Get the size of the instance list
        /// </summary>
        public int Count {
			get {
				if (instances == null) {
					return 0;
				}
				return instances.Count;
			}
        }
        
        /// <summary>
        /// Gets the <c>FileContext</c>.
        /// </summary>
        public AFFileContext FileContext {
            get { 
	            if (pen != null) {
	                return pen.FileContext; 
	            }
	            return null;
			}
        }
        
        /// <summary>
        /// Gets the path from the root
        /// </summary> 
        public string Path {
            get { 
                if (pen == null) {
                    return "";
                }
                // Joins the pen path and the app name with "/". For example, "pen1" and "notes"
                // give "pen1/notes". Without a pen the path is empty.
                return pen.Path + "/" + appName; 
            }
        }
        
        /// <summary>
        /// Constructor for structured penlet data contianer application level
        /// </summary>
        /// <param name="appName">The application name.</param>
        /// <param name="penItem">The penlet data pen level.</param>
        /// <exception cref="AFException">Describes errors that occurred.</exception>
        /// <exception cref="IOException">Describes errors that occurred.</exception>
        public AppItem(string appName, PenItem penItem)
        {
            // Both fields are set before ReadInstances, which needs pen and appName. A null pen
            // item makes construction fail.
            this.appName = appName;
            this.pen = penItem;
            ReadInstances();  
        }

        /// <summary>
        /// Gets the enumerator for instance list 
        /// </summary>
        /// <returns>The IEnumerator</returns>
        public System.Collections.IEnumerator GetEnumerator()
        {
            if (instances == null) {
                return null; 
            }
            return instances.GetEnumerator();
        }

        /// <summary>
        /// Initialize this instance
        /// </summary>
        /// <exception cref="AFException">Describes errors that occurred.</exception>
        /// <exception cref="FormatException">Describes errors that occurred.</exception>
        private void ReadInstances()
        {
	        instances = new List<InstanceItem>();
	        AFFileContext afFileContext = pen.PenletData.Container.FileContext;
	        // Instances live under "userdata/<penId>/<appName>" in the container's file context.
	        // For example, pen id 7 and app "notes" give "userdata/7/notes".
	        LSFile f = new LSFile(afFileContext, "userdata/" + pen.penId + "/" + appName);
	        if (!f.IsDirectory()) {
	            throw new IOException("Invalid App Item");
	        }
	        // Only subdirectories named by a number in the ushort range become instances. "12" is
	        // kept, while "abc" or "70000" fail to parse and are skipped.
	        foreach (LSFile sub in f){
	            if (sub.IsDirectory()) {
	                string str = sub.GetFileName();
	                try {
	                    InstanceItem itemInst = new InstanceItem(ushort.Parse(str), this);
                        instances.Add(itemInst);
                    } catch (Exception e) {
                        // Don't include as instance if not named by a number
                    }
                }
            }
        }
    }
}
