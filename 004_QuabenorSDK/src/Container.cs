using System;
using System.IO;
using Quabenor.DesktopSDK.AFP;

namespace Quabenor.DesktopSDK.PenData
{
	/// <summary>
	/// Container is the logical representation of all penlet data container and document container
	/// </summary>
	public class Container
	{
	    /// <summary>
	    /// Manifest location inside the container, following the JAR layout.
	    /// </summary>
	    static String ManifestPath = "META-INF/MANIFEST.MF";
	    
	    Manifest manifest;    // Handle for manifest of the container
	    Document document;    // Handle for document container
	    PenletData penlet;    // Handle for penlet data container
	    AFFileContext afFileContext;  // Underline context of this container
	    
        /// <summary>
        /// Returns the <c>Manifest</c> of this container
        /// </summary>
        public Manifest Manifest {
            get {
                return manifest;
            }
        }
        
        /// <summary>
        /// Returns the document handle of this container. It returns null if this
        /// contanier is not document container
        /// </summary>
        public Document Document {
            get {
                return document;
            }
        }
        
        /// <summary>
        /// Returns the penlet data hand of this container. It returns null if this
        /// contanier is not penlet data container
        /// </summary>
        public PenletData PenletData {
            get {
                return penlet;
            }
        }
        
        /// <summary>
        /// Gets <c>AFFileContext</c> for all container type.
        /// </summary>
        public AFFileContext FileContext {
            get {
                return afFileContext;
            }
        }
        
        /// <summary>
        /// Used only by CreateNew, which sets the context and manifest itself.
        /// </summary>
        private Container()
        {
        }
        
        /// <summary>
        /// Initialize the manifest for this container
        /// </summary>
        private void InitManifest()
        {
            // Any failure to read the manifest falls back to a default one, so the public
            // constructors always leave manifest set.
            try {
                LSFile file = new LSFile(afFileContext, ManifestPath);
                InputStream fis = new InputStream(file);
                ContainerStream s = new ContainerStream(fis);
                manifest = new Manifest(s);
                s.Close();
            } catch (Exception e){
                // ok to ignore exceptions
                // use default manifest
                manifest = new Manifest();
            }
        }

        /// <summary>
        /// Constructs a <see cref="Container" /> from the given path, as appropriate and return
        /// a handle to the contianer. It is up to the caller to explicitly close the handle
        /// or dispose of the handle.
        /// </summary>
        /// <param name="path">
        /// a path to desired <see cref="Container" /></param>
        public Container(string path)
        {
        	// try document container first
        	try {
        		// A document container is tried first. If that fails for any reason, the path is
        		// opened as a read-only zip instead, and only if both fail is an IOException
        		// thrown.
        		document = new Document(path);
                afFileContext = document.getFileContext();
            } catch (Exception) {
                // try penlet data container
                try {
					afFileContext = new AFFileContext(path, DocMountType.DocMountZip, DocOpenMode.DocOpenRead);
                } catch {
                	throw new IOException(path + " does not seem to be a valid container");
                }
	        }
        	
        	// try to get handle to penlet data
            try {
                // Penlet data is optional. A failure here leaves penlet null, which IsPenletData
                // reports.
                penlet = new PenletData(this);
            } catch {
            	penlet = null;
            }  	
            
            
            // no expection thrown, we have a contianer opened
            InitManifest();
        }

        /// <summary>
        /// Creates a container handle from document container
        /// </summary>
        /// <param name="doc">
        /// handle to document container</param>
        public Container(Document doc)
        {
            // Penlet data is not probed here, so IsPenletData returns false for containers built
            // this way.
            this.document = doc;
            this.afFileContext = doc.getFileContext();
            InitManifest();
        }

        /// <summary>
        /// Create a containers at the given path. will throw exception if file already exists
        /// </summary>
        /// <param name="path">
        /// Create a new document container at the designated path</param>
        /// <returns>
        /// returns a handle to the created document</returns>
        public static Container CreateNew(string path)
        {
            // An existing file is rejected before anything is created, so it is never overwritten.
            if (File.Exists(path)) {
                throw new IOException("File " + path + " already exists ");
            }

            Container cont = new Container();

            try {
                // Opens a new zip context. The manifest is saved right after, so a fresh container
                // always holds one.
                cont.afFileContext = new AFFileContext(path, DocMountType.DocMountZip);
                cont.manifest = new Manifest();
            } catch (Exception e){
                throw new IOException("Unable to create " + path);
            }
            
            // save this newly created container
            cont.Save();
            return cont;
        }
        
         /// <summary>
		 /// Checks whether it is document container
		 /// </summary>
        public bool IsDocument()
        {
            return (document != null);
        }
        
        /// <summary>
		 /// Checks whether it is penlet data container
		 /// </summary>
        public bool IsPenletData()
        {
            return (penlet != null);
        }

        /// <summary>
        /// Writes the manifest to the container.<br/>
        /// Only Writes the manifest to the container. This should conform to the
        /// <a href="http://java.sun.com/j2se/1.3/docs/guide/jar/jar.html#JAR Manifest">Jar
        /// file specification</a>. This means that the standard headers such as
        /// ManifestVersion, CreatedBy must be accounted for. You can make as many
        /// calls as needed to this method and changes will be dynamically changed.
        /// </summary>
        /// <exception cref="WriteToReadOnlyException">
        /// WriteToReadOnlyException - if this container is read-only.</exception>
        /// <exception cref="Exception">If any IO errors occur.</exception>
        public void Save()
        {
            LSFile file = new LSFile(afFileContext, ManifestPath);
            OutputStream fos = new OutputStream(file);
            ContainerStream s = new ContainerStream(fos);
            // The stream is closed even if writing the manifest throws.
            try {
                manifest.Write(s);
            } finally {
                s.Close();
            }
        }
        
        /// <summary>
        /// Closes the container. After calling this method all reads and writes
        /// to the container will fail
        /// </summary>
        public void Close()
        {
            // A document container is closed through the document alone. The file context is
            // closed and disposed directly only when there is no document.
            if (document != null) {
                document.Close();
                return;
            }
            
            if (afFileContext != null) {
                afFileContext.CloseContext();
                afFileContext.Dispose();
            }
        }
    }
}
