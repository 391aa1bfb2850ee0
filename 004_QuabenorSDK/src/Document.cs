using System;
using System.Collections.Generic;
using Quabenor.DesktopSDK.AFP;

namespace Quabenor.DesktopSDK.PenData
{
    /// <summary>
    /// A document container (AFD): its pages and the strokes written on them
    /// </summary>
    public class Document
    {
        // the underlying AFP document
        private LSDocument doc;

        // the pages of the document, by page number
        private List<Page> pages;

        /// <summary>
        /// Gets the underlying AFP document
        /// </summary>
        public LSDocument LSDocument {
            get {
                return doc;
            }
        }

        /// <summary>
        /// Gets the pages of the document
        /// </summary>
        public List<Page> Pages {
            get {
                return pages;
            }
        }

        /// <summary>
        /// Opens the document container at the given path
        /// </summary>
        /// <param name="path">path of an AFD</param>
        /// <exception cref="AFPException">if the path is not a document</exception>
        public Document(string path)
        {
            doc = new LSDocument(path, DocMountType.DocMountZip);
            pages = new List<Page>();
            // page numbers need not start at 0 nor follow each other: a number with no template holds null
            for (int i = 0, left = doc.GetNumberOfPageTemplates(); left > 0; i++) {
                PageTemplate pt = doc.GetReferenceToPageTemplate(i);
                // Templates at numbers 0 and 2 with a count of 2 give [page, null, page]. The loop
                // ends once the last counted template is found, so the list has no trailing nulls.
                // A count of zero leaves it empty.
                pages.Add(pt.ptr == IntPtr.Zero ? null : new Page(pt));
                if (pages[i] != null) left--;
            }
        }

        /// <summary>
        /// Gets the file context of the document
        /// </summary>
        public AFFileContext getFileContext()
        {
            // The context is fetched again on every call, including once per GetPatternPage.
            return doc.GetReferenceToAFD().GetFileContext();
        }

        /// <summary>
        /// Closes the document
        /// </summary>
        public void Close()
        {
            doc.Close();
        }

        /// <summary>
        /// Gathers the strokes written on a copy of a page, by pen
        /// </summary>
        /// <param name="page">page number</param>
        /// <param name="copy">copy number</param>
        public PatternPage GetPatternPage(int page, int copy)
        {
            PatternPage pp = new PatternPage();
            AFFileContext fc = getFileContext();
            // The filter selects every stroke transaction on the page address of this page and
            // copy. Each transaction's strokes are added under that transaction's pen id.
            Transaction filter = Transaction.CreateFilterAllStrokesOnPage(doc.GetPAFromPageAndCopy(page, copy));
            foreach (Transaction t in new TransactionList(fc, filter)) {
                pp.AddStrokes(t.GetPenId(), new StrokeCollection(t, fc));
            }
            return pp;
        }
    }
}
