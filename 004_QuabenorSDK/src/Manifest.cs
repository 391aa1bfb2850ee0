using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Quabenor.DesktopSDK.PenData
{
    /// <summary>
    /// Parses the Manifest file contained in a Container. The document
    /// Manifest Specification will the reader understand the mechanisms
    /// to make this more clear. Getters and Setters are provided to ensure
    /// that certain properties exist and to make it easier to update or add
    /// values proper to the document Manifest Specification.
    /// </summary>
    public class Manifest
    {
		/// <summary>
		/// Boolean properties store exactly these strings. Their getters use ordinal,
		/// case-sensitive Equals against YES, so "True", "yes" or "1" read back as false.
		/// </summary>
		private const String YES = "true";
		private const String NO = "false";
		
	    /// <summary>
	    /// Keys use the default ordinal, case-sensitive comparer, so "Built-by" and "Built-By" are
	    /// separate entries. Write and ToString follow the dictionary's enumeration order, not the
	    /// order lines were read.
	    /// </summary>
	    private Dictionary<String, String> values;

        /// <summary>
        /// Default constructor with default values
        /// </summary>
        public Manifest()
        {
            this.values = new Dictionary<string, string>();
        }

        /// <summary>
        /// Read the manifest file from <c>filepath</c> and construct the object
        /// </summary>
		/// <param name="filepath">The original manifest filepath </param>
		/// <exception cref="Exception">If any IO errors occur.</exception>
        public Manifest(String filepath)
        {
            // The reader is closed in the finally block even when Read throws partway through.
            StreamReader sr = new StreamReader(filepath);
            try {
                this.Read(sr);
            } finally {
                sr.Close();
            }
        }

        /// <summary>
        /// Read the manifest file from the given input stream and construct the object
        /// </summary>
		/// <param name="stream">The original container input stream of manifest file</param>
		/// <exception cref="Exception">If any IO errors occur.</exception>
        public Manifest(Stream stream)
        {
            // The caller's stream is always closed here, even when Read throws, so it cannot be
            // reused after this constructor.
            try {
                this.Read(new StreamReader(stream));
            } finally {
                stream.Close();
            }
        }

        /// <summary>
        /// Reads a Manifest <c>filepath</c>.
        /// A manifest file contains the attribute values for the container.
        /// Example line: manifest-version: 1.0
        /// Will produce values["manifest-version"] = "1.0". like a file
        /// properties reader of svc-types this will parse the file such that
        /// key/vaue represent a line in the file. There are some special cases
        /// such as tab-spaced lines that indicate a continuation of the current
        /// line.
        /// </summary>
		/// <param name="sr">The StreamReader </param>
        /// <exception cref="InvalidKeyException">Value read from the file is invalid.</exception>
        public bool Read(StreamReader sr)
        {
            // Read replaces every existing value rather than merging. A dictionary obtained
            // earlier from GetValues no longer reflects this manifest afterwards.
            this.values = new Dictionary<string, string>();
            // Starting empty makes the first addKeyValuePair call a no-op, because a string
            // without a colon is rejected.
            String strLine = "";

            while (sr.Peek() >= 0) {
                String line = sr.ReadLine();
                // Only a leading space marks a continuation, not a tab. Exactly one space is
                // dropped, matching the single space Write puts before each wrapped part.
                if (line.StartsWith(" ")) {
                	// manifest has wrapped this line
                    strLine = strLine + line.Substring(1);
                   
                } else {
                	// this line starts with key value pair, add previous one
                    addKeyValuePair(strLine);
                    // record current line for special wrapping case
                    strLine = line;
                }
            }
            // add last line
            addKeyValuePair(strLine);
           	// Always true; read failures surface only as exceptions.
           	return true;
        }

        // parse the value from the string
        private bool addKeyValuePair(String kvp)
        {
            // The split is at the first colon, so values may contain colons: "Penlet-Class: a:b"
            // gives key "Penlet-Class" and value "a:b".
            int position = kvp.IndexOf(':');

            // -1 means there is no colon and 0 means an empty key. Blank lines and such lines are
            // skipped, and the false result is ignored by Read.
            if (position < 1) return false;

            String value = kvp.Substring(position + 1);
            // Only one space after the colon is removed and the key is not trimmed.
            // "Manifest-Version:  1.0" stores " 1.0". For duplicate keys the last line wins.
            this.values[kvp.Substring(0, position)] = value.StartsWith(" ") ? value.Substring(1) : value;
            return true;
        }

        /// <summary>
        /// Writes the manifest file to a new File at the filepath presumably external of the container
		/// </summary>
		/// <param name="filepath">The original manifest filepath </param>
        public bool Write(String filepath)
        {
            // An existing file at filepath is overwritten.
            StreamWriter sw = new StreamWriter(filepath);
            bool ret = this.Write(sw);
            sw.Close();
            return ret;
        }

        /// <summary>
        /// Writes the manifest file from the stream
        /// </summary>
        /// <param name="stream">The original container output stream of manifest file</param>
		/// <exception cref="Exception">If any IO errors occur.</exception>
        public bool Write(Stream stream)
        {
            // The writer is not closed, so the caller's stream stays open. Write(StreamWriter)
            // flushes, so the content still reaches it.
            bool ret = this.Write(new StreamWriter(stream));
            return ret;
        }

        /// <summary>
        /// Writes the manifest out to the <c>StreamWriter</c>.
        /// </summary>
        /// <exception cref="IOException">An exception occured writing to the <c>StreamWriter</c>.</exception>
        public bool Write(StreamWriter sw)
        {
            // Keys must not contain ':' and values must not contain line breaks. Both are written
            // raw, and Read splits on lines and on the first colon.
            foreach (KeyValuePair<String, String> entry in this.values) {
                String strLine = entry.Key + ": " + entry.Value;
                // Each output line is at most 70 chars. Continuation lines spend one of them on
                // the leading space. A 150-char entry is written as 70, then " " + 69, then " " +
                // 11, and Read joins it back to 150.
                while (strLine.Length > 70) {// wrap
                    sw.WriteLine(strLine.Substring(0, 70));
                    strLine = " " + strLine.Substring(70);
                }
                sw.WriteLine(strLine);
            }
            // The flush is needed because neither Write(Stream) nor this method closes the writer.
            sw.Flush();
            return true;
        }
        
        /// <summary>
        /// Returns all values from the Manifest in a <c>Dictionary</c> with the
        /// <c>Key</c> and <c>Value</c>, respectively.
        /// </summary>
        /// <returns>
        /// Attributes as Dictionary<String, String>; maybe empty <c>Dictionary</c> but never <c>null</c>. 
        /// </returns>
        public Dictionary<String, String> GetValues(){
            // This is the live dictionary, not a copy, so changes the caller makes alter the
            // manifest directly.
            return values;
        }

        /// <summary>
        /// Returns the value by the <c>key</c>. Note there is no guarantee as to what key, value
        /// attributes will be returned other than ManifestVersion and CreatedBy will always have
        /// values and the other attributes maybe be null. Refer to the document
        /// <a href="http://java.sun.com/products/jdk/1.1/docs/guide/jar/index.html">Jar
        /// Specification</a> for further details of this file.
        /// </summary>
		/// <param name="key">key associated with the value that the developer/end-user would like</param>
        /// <returns>Value of the Attribute, empty string if not found</returns>
		public String GetValue(String key){
			// A missing key gives "" rather than null, so an absent key cannot be told from an
			// empty value.
			if (values.ContainsKey(key)) {
				return values[key];
			}
			return "";
		}
		
        /// <summary>
        /// Add <c>key</c> and <c>value</c>
        /// </summary>
		/// <param name="key">key associated with the value</param>
        ///  <param name="value">value</param>
		public void AddValue(String key, String value) {
			// An existing value for the key is overwritten.
			values[key] = value;
		}
		
		/// <summary>
		/// Remove the <c>key</c> and its attached <c>value</c>
		/// </summary>
		/// <param name="key">key to remove</param>
		public void RemoveKey(String key) {
		    // Removing an absent key is a no-op.
		    if (values.ContainsKey(key)) {
		        values.Remove(key);
            }
		}

		/// <summary>
		/// Overridden to print out all in the manifest
		/// </summary>
		public override String ToString() {
		    // Unlike Write, entries are not wrapped and "\n" is used on every platform.
		    StringBuilder sb = new StringBuilder();
		    
		    foreach (KeyValuePair<String, String> entry in this.values){
		    	sb.Append(entry.Key + ": " + entry.Value + "\n");
		    }
			return sb.ToString();
		}

        #region || Properties ||

        /// <summary>
        /// Get version of the <c>Manifest</c>. Will return "" if the value 
        /// against key <c>Penlet-Version</c> has not been previously set.
        /// </summary>
        /// <value>
        /// Returns the version of the manifest file in use
        /// </value>
        public String PenletVersion
        {
            get
            {
                return GetValue("Penlet-Version");
            }
            set
            {
                values["Penlet-Version"] = value;
            }
        }
        
        /// <summary>
        /// Get Manifest-Version. Will return "" if the value 
        /// against key <c>Manifest-Version</c> has not been previously set.
        /// </summary>
        /// <value>
        /// Returns <c>Manifest</c> Version
        /// </value>
        public String ManifestVersion
        {
            get
            {
                return GetValue("Manifest-Version");
            }
            set
            {
                values["Manifest-Version"] = value; 
            }
        }

        /// <summary>
        /// Gets the Ant version of the build. Will return "" if
        /// the value against key <c>Ant-Version</c> has not been previously set.
        /// </summary> 
        /// <value>
        /// Returns the version Ant used to build this container
        /// </value>
        public String AntVersion
        {
            get
            {
                return GetValue("Ant-Version");
            }
            set
            {
                values["Ant-Version"] = value;
            }
        }

        /// <summary>
        /// Gets the CreatedBy version of the build. Will return "" if the value
        /// against key <c>Created-By</c> has not been previously set.
        /// </summary> 
        /// <value>
        /// Returns the version of who created this container
        /// </value>
        public String CreatedBy
        {
            get
            {
                return GetValue("Created-By");
            }
            set
            {
                values["Created-By"] = value;
            }
        }

        /// <summary>
        /// Gets the Built By build. Will return "" if the value
        /// against key <c>Built-by</c> has not been previously set.
        /// </summary>
        /// <value>
        /// Returns the built by version of this container
        /// </value>
        public String BuiltBy
        {
            get
            {
                // The key is "Built-by" with a lowercase "by". Lookups are case-sensitive, so a
                // "Built-By" line is not found here.
                return GetValue("Built-by");
            }
            set
            {
                values["Built-by"] = value;
            }
        }

        /// <summary>
        /// Gets the Penlet Class property of the container. Will return "" if the value
        /// against key <c>Penlet-Class</c> has not been previously set.
        /// </summary>  
        /// <value>
        /// Returns the FULL name of the penllet class found within the container
        /// </value>
        public String PenletClass
        {
            get
            {
                return GetValue("Penlet-Class");
            }
            set
            {
                values["Penlet-Class"] = value;
            }
        }

        /// <summary>
        /// Gets the Penlet Name property of the container. Will return "" if the value
        /// against key <c>Penlet-Name</c> has not been previously set.
        /// </summary> 
        /// <value>
        /// Returns the name of the container
        /// </value>
        public String PenletName
        {
            get
            {
                return GetValue("Penlet-Name");
            }
            set
            {
                values["Penlet-Name"] = value;
            }
        }

        /// <summary>
        /// Gets the Penlet Type property of the container. Will return "" if the value
        /// against key <c>Penlet-Type</c> has not been previously set.
        /// </summary>  
        /// <value>
        /// Returns the type of container this is, "container"? 
        /// </value>
        public String PenletType
        {
            get
            {          
                return GetValue("Penlet-Type");
            }
            set
            {
                values["Penlet-Type"] = value;
            }
        }


        /// <summary>
        /// Gets the Penlet Multi Instance property of the container. Will return false if the value
        /// against key <c>Penlet-Multi-Instance</c> has not been previously set. This
        /// is slightly different then all read-only methods.
        /// </summary>   
        /// <value>
        /// Returns Penlet-Multi-Instance which indicates whether multiple instances
        /// of the container are allowed.
        /// </value>
        public Boolean PenletMultiInstance
        {
            get
            {
                // An absent key, or any value other than exactly "true", reads as false. The
                // setter only ever stores "true" or "false".
                return GetValue("Penlet-Multi-Instance").Equals(YES);
            }
            set
            {
                values["Penlet-Multi-Instance"] = value ? YES : NO;
            }
        }
        
        /// <summary>
        /// Gets the Penlet Provider property of the container. Will return "" if the value
        /// against key <c>Penlet-Provider</c> has not been previously set.
        /// </summary>  
        /// <value>
        /// Returns the creator/provider of the container
        /// </value>
        public String PenletProvider
        {
            get
            {
                return GetValue("Penlet-Provider");
            }
            set
            {
                values["Penlet-Provider"] = value;
            }
        }


        /// <summary>
        /// Gets the Penlet SDK Information property of the container. Will return "" if the value
        /// against key <c>Penlet-SDK-Info</c> has not been previously set.
        /// </summary>   
        /// <value>
        /// Returns information about the Container SDK release.
        /// </value>
        public String PenletSDKInfo
        {
            get
            {
                return GetValue("Penlet-SDK-Info");
            }
            set
            {
                values["Penlet-SDK-Info"] = value;
            }
        }

        /// <summary>
        /// Gets the Penlet Category property of the container. Will return "" if the value
        /// against key <c>Penlet-Category</c> has not been previously set.
        /// </summary>   
        /// <value>
        /// Returns the desired category the container should be grouped under.
        /// </value>
        public String PenletCategory
        {
            get
            {          
                return GetValue("Penlet-Category");
            }
            set
            {
                values["Penlet-Category"] = value;
            }
        }

        /// <summary>
        /// Gets the Required Platform Version property of the container. Will return "" if the value
        /// against key <c>Required-Platform-Version</c> has not been previously set.
        /// </summary>   
        /// <value>
        /// Returns the verison of the desktop SDK required to use this container
        /// </value>
        public String RequiredPlatformVersion
        {
            get
            {
                return GetValue("Required-Platform-Version");
            }
            set
            {
                values["Required-Platform-Version"] = value;
            }
        }

        /// <summary>
        /// Gets the Penlet Description property of the container. Will return "" if the value
        /// against key <c>Penlet-Description</c> has not been previously set.
        /// </summary>   
        /// <value>
        /// Returns a description of the desktop container resource.
        /// </value>
        public String PenletDescription
        {
            get
            {   
                return GetValue("Penlet-Description");
            }
            set
            {
                values["Penlet-Description"] = value;
            }
        }

       /// <summary>
        /// Gets the Penlet Group property of the container. Will return "" if the value
        /// against key <c>Penlet-Group</c> has not been previously set.
        /// </summary>   
        /// <value>
        /// Returns the group the container belongs to.
        /// </value>
        public String PenletGroup
        {
            get
            {
                return GetValue("Penlet-Group");
            }
            set
            {
                values["Penlet-Group"] = value;
            }
        }


        /// <summary>
        /// Gets the Penlet Group Version property of the container. Will return "" if the value
        /// against key <c>Penlet-Group-Version</c> has not been previously set.
        /// </summary>   
        /// <value>
        /// Returns the group version of the container.
        /// </value>
        public String PenletGroupVersion
        {
            get
            {          
                return GetValue("Penlet-Group-Version");
            }
            set
            {
                values["Penlet-Group-Version"] = value;
            }
        }


        /// <summary>
        /// Gets the Penlet Locked property of the container. Will return false if the value
        /// against key <c>Penlet-Locked</c> has not been previously set. This
        /// is slightly different then all read-only methods.
        /// </summary>   
        /// <value>
        /// Returns Penlet-Locked field which indicates whether the container
        /// should be locked from viewing.
        /// </value>
        public Boolean PenletLocked
        {    
            get
            {
                // Same exact-"true" rule as PenletMultiInstance.
                return GetValue("Penlet-Locked").Equals(YES);
            }
            set
            {
                values["Penlet-Locked"] = value ? YES : NO;
            }
        }


        /// <summary>
        /// Gets the Penlet Private property of the container. Will return false if the value
        /// against key <c>Penlet-Private</c> has not been previously set. This
        /// is slightly different then all read-only methods.
        /// </summary>   
        /// <value>
        /// Returns Penlet-Private field which indicates whether the penlet is private
        /// </value>
        public Boolean PenletPrivate
        {    
            get
            {
                return GetValue("Penlet-Private").Equals(YES);
            }
            set
            {
                values["Penlet-Private"] = value ? YES : NO;
            }
        }


        /// <summary>
        /// Gets the Penlet Hidden property of the container. Will return false if the value
        /// against key <c>Penlet-Hidden</c> has not been previously set. This
        /// is slightly different then all read-only methods.
        /// </summary>  
        /// <value>
        /// Returns Penlet-Hidde field to indicate whether the container should be
        /// hidden from viewing.
        /// </value>
        public Boolean PenletHidden
        {    
            get
            {
                return GetValue("Penlet-Hidden").Equals(YES);
            }
            set
            {
                values["Penlet-Hidden"] = value ? YES : NO;
            }
        }


        /// <summary>
        /// Gets the Penlet Printable property of the container. Will return false if the value
        /// against key <c>Penlet-Printable</c> has not been previously set. This
        /// is slightly different then all read-only methods.
        /// </summary>   
        /// <value>
        /// Returns Is-Printable field which indicates whether the penlet is printable.
        /// </value>
        public Boolean PenletPrintable
        {    
            get
            {
                return GetValue("Penlet-Printable").Equals(YES);
            }
            set
            {
                values["Penlet-Printable"] = value ? YES : NO;
            }
        }
        
        #endregion //  properties
    }
}
