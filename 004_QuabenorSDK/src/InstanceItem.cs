using System.IO;
using System.Collections.Generic;
using Quabenor.DesktopSDK.AFP;

namespace Quabenor.DesktopSDK.PenData
{
    /// <summary>
    /// Represents the instance nested level inside application level
    /// </summary>
    public class InstanceItem : System.Collections.IEnumerable
    {
        // file index number start from 1
        ushort insId;
        
        // parent application level object
        AppItem appItem;
        
        /// <summary>
        /// Gets the <c>InstantId</c>
        /// </summary>
        public ushort InstanceId {
            get { 
                return insId; 
            }
        }
        
        /// <summary>
        /// Gets the <c>AppItem</c>
        /// </summary>
        public AppItem ApplicationItem {
            get {
                return appItem;
            }
        }
        
        /// <summary>
        /// Gets the intance Path from the root
        /// </summary>
        public string Path { 
            get { 
                 // Without a parent application there is no path or file context, so the empty
                 // string is returned and FileContext is null.
                 if (appItem == null) {
                    return "";
                }
                // With parent path P and insId 3 this gives "P/3"; the id is written in decimal
                // with no padding.
                return appItem.Path + "/" + insId;
            }
        }

        public AFFileContext FileContext {
            get {
                if (appItem != null) {
                    return appItem.FileContext;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets file iterator the penIds of this container.
        /// </summary>
        /// <exception cref="AFException">Describes errors that occurred.</exception>
        /// <exception cref="IOException">Describes errors that occurred.</exception>
        public FileIterator GetFileIterator()
        {
			// Any exception from building or probing the file is swallowed here, so null means
			// either "not a directory" or "lookup failed"; callers cannot tell which.
			try {
				LSFile f = new LSFile(FileContext, Path);
				if (f.IsDirectory()) {
					return new FileIterator(f);
				}
			} catch {
			}
            return null;
        }
        
        /// <summary>
        /// Gets the file handle of the instance
        /// </summary>
		/// <exception cref="AFException">Describes errors that occurred.</exception>
        /// <exception cref="IOException">Describes errors that occurred.</exception>
        public LSFile GetFileHandle()
        {
			// Same catch-all as GetFileIterator: null covers both a non-directory path and any
			// exception.
			try {
				LSFile f = new LSFile(FileContext, Path);
				if (f.IsDirectory()) {
				    return f;
				}
			} catch {
			}
            return null;
        }

        /// <summary>
        /// Enumerator for instance file iterator list
        /// </summary>
		/// <exception cref="AFException">Describes errors that occurred.</exception>
        /// <exception cref="IOException">Describes errors that occurred.</exception>
        public System.Collections.IEnumerator GetEnumerator()
        {
            // GetFileHandle can return null, and that null is passed straight into the enumerator.
            return (new LSFile.FileEnumerator(GetFileHandle()));
        }
        
        /// <summary>
        /// Constructor for instance
        /// </summary>
        /// <param name="instanceId">instance index</param>
        /// <param name="appItem">parent application level object</param>
        public InstanceItem(ushort instanceId, AppItem appItem)
        {
            insId = instanceId;
            this.appItem = appItem;
        }
        
        /// <summary>
        /// Gets the streams for input for data retrieval
        /// </summary>
        /// <param name="filePath">containier file path</param>
        /// <returns>
		/// the input stream to read data from the <c>filePath</c>.
		/// The method caller responsible for opening/closing this stream.
		/// </returns> 
        /// <exception cref="AFException">Describes errors that occurred.</exception>
        /// <exception cref="IllegalArgumentException">Describes errors that occurred.</exception>
        /// <exception cref="IOException">Describes errors that occurred.</exception>
        public ContainerStream OpenStream(string filePath)
        {
            // filePath is joined to the instance Path with "/", and nothing here checks that it
            // exists. Unlike the methods above, exceptions are not caught and reach the caller.
            LSFile f = new LSFile(FileContext, this.Path + "/" + filePath);
            InputStream fis = new InputStream(f);
            // The caller owns the returned stream and must close it.
            ContainerStream s = new ContainerStream(fis);
            return s;
        }
    }
}
