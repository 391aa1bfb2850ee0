using System;
using System.IO;
using System.Collections.Generic;
using Quabenor.DesktopSDK.AFP;

namespace Quabenor.DesktopSDK.PenData
{
    /// <summary>
    /// Utility to retieve notebook lists from the penlet data container
    /// </summary>
    public class PaperReplayData : System.Collections.IEnumerable
    {
        private const string PAPER_REPLAY_NAME = "Paper Replay";

        private PenletData penletData;
        
        private List<NotebookInfo> notebooks;
        
        /// <summary>
        /// Gets the penlet data
        /// </summary>
        public PenletData PenletData {
            get { 
                return penletData;
            }
        }

        /// <summary>
        /// Gets the notebook list
        /// </summary>
        public List<NotebookInfo> Notebooks {
            get { 
                return notebooks;
            }
        }
        
        /// <summary>
        ///constructor
        /// </summary>
        public PaperReplayData(PenletData penletData)
        {
            this.penletData = penletData;
            // Reading happens during construction, so a source with no Paper Replay application
            // makes the constructor throw IOException.
            ReadData();
        }

        /// <summary>
        /// Enumerator for this class
        /// </summary>
        /// <returns>notebook enumerator</returns>
        public System.Collections.IEnumerator GetEnumerator()
        {
            if (notebooks == null) {
                return null; 
            }
            return notebooks.GetEnumerator();
        }

        private void ReadData()
        {
            notebooks = new List<NotebookInfo>();
            int count = 0;
	        foreach (PenItem pi in penletData) {
	            foreach (AppItem a in pi) {
	                
	                // Target Paper Replay application
	                if (a.ApplicationName != PAPER_REPLAY_NAME) {
	                    continue;
	                }
	                // count tallies matching applications, not notebooks. A Paper Replay app with
	                // no notebook folders still passes the check and leaves an empty list.
	                count ++;
	                
	                foreach (InstanceItem i in a.InstanceItems) {
	                    // Each instance could be a notebook
	                    foreach (LSFile n in i) {
	                        // Only existing sub-directories count as notebooks; plain files inside
	                        // an instance are skipped.
	                        if (n.Exists() && n.IsDirectory()) {
	                            // notebook name is sub folder name of each instance
	                            String notebookName = n.GetFileName();
	                            
	                            // Each entry keeps its pen id and instance, so the same folder
	                            // name under two pens or instances yields two separate notebooks.
	                            NotebookInfo nb = new NotebookInfo(notebookName, pi.penId, i);
	                            notebooks.Add(nb);
	                        }
	                    }
	                }
	            }
	        }
	        
	        if (count == 0) {
	            throw(new IOException("Invalid Paper Replay data file"));
	        }
        }
    }
}
