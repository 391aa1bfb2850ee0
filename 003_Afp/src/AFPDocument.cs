using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Quabenor.DesktopSDK.AFP
{
    /// <summary>
    /// A main class that encapsulates an AFP Document associated with a quabenor notebook.
    /// Note that this is a wrapper around physical data which may be on disk or other media.
    /// That means that this object shouldn't be expected to perform to standard data-structure guarantees.
    /// Specifically, certain operations may potentially be slow.
    /// </summary>
    public class AFDCoreDoc : AFPObject, IDisposable
    {
        public const string CurrentVersion = "2.5";
        public const int VersionMaxLength = 16;

        /// <summary>
        /// Create a new AFD document pointed at the specified path.
        /// </summary>
        /// <param name="path">The path for this document.</param>
        /// <param name="doctype">The type of this document: network, or FILE.</param>
        /// <returns></returns>
        /// <seealso cref="DocMountType"/>
        public static AFDCoreDoc CreateNewAFD(string path, DocMountType doctype)
        {
            // The internal constructor takes ownership, so the new document is closed on Dispose
            // or finalization; a zero handle is rejected here rather than wrapped.
            AFDCoreDoc afd = new AFDCoreDoc(afdCreateNewAFD(path, doctype), true);
            if (afd.ptr == System.IntPtr.Zero)
            {
                throw new AFPException("Object Construction Failed");
            }
            return afd;
        }

        /// <summary>
        /// Creates an AFD document object. This method is more or less equivalent to the other constructor.
        /// </summary>
        /// <param name="path">The path to this document.</param>
        /// <param name="mounttype">The mount type of this document: network, or FILE</param>
        /// <exception cref="AFPException">if object fails to be created</exception>
        public AFDCoreDoc(string path, DocMountType mounttype)
        {
            // ownsdata is set before opening; if the open fails the constructor throws, and the
            // finalizer that still runs on this object skips the zero handle.
            ownsdata = true;
            ptr = afdOpen(path, mounttype);
            if (ptr == System.IntPtr.Zero) { throw new AFPException("Object Construction Failed"); }
        }

        /// <summary>
        /// Default constructor for constructing an AFDCoreDoc object.
        /// </summary>
        /// <exception cref="AFPException">if the object can't be constructed</exception>
        /// <param name="path">The path of this document.</param>
        /// <param name="mounttype">The mount type of this document: network, or FILE.</param>
        /// <param name="mode">The open mode of this document: read/write or read only</param>
        /// <seealso cref="DocOpenMode"/>
        public AFDCoreDoc(string path, DocMountType mounttype, DocOpenMode mode)
        {
            ownsdata = true;
            // The status code returned is not read; success is decided only by whether ptr is
            // non-zero after the call.
            afdOpenVerbose(path, mounttype, mode, ref ptr);
            if (ptr == System.IntPtr.Zero) { throw new AFPException("Object Construction Failed"); }
        }

        /// <summary>
        /// Close this AFD Doc. This cleans up all resources associated with this object.
        /// </summary>
        public void Close()
        {
            afdClose(ref ptr);
        }

        /// <summary>
        /// Write a collection of strokes to this AFD document.
        /// </summary>
        /// <param name="ac">The collection of strokes to save</param>
        /// <param name="transaction">the transaction ID. this recorded in metadata, and will filter the entries in the
        /// document.
        /// </param>
        /// <returns></returns>
        public bool SaveStrokes(StrokeCollection ac, Transaction transaction)
        {
            // Both arguments must wrap live handles; a null wrapper throws NullReferenceException
            // before the native call.
            bool ret = afdSaveStrokes(ptr, ac.ptr, transaction.ptr);
            return ret;
        }

        /// <summary>
        /// Write a binary image stream to this AFD document.
        /// </summary>
        /// <param name="buffer">The image data, optionally compressed with gzip. If the image is
        /// compressed, the bufferlength should be set to the decompressed size of the image.</param>
        /// <param name="bufferlength">the length of the image buffer. This will map directly to the
        /// length of the image data file in the afd document and to the actual buffer written to disk.</param>
        /// <param name="type">the type of the data stored in the buffer. This tells the AFD document
        /// (and potentially consumers of the AFD document) how to interpret the data.</param>
        /// <param name="pa">the page address for the image</param>
        /// <param name="penid">the pen id of the pen that generated the transaction.</param>
        /// <param name="timestamplow">create the stroke transaction corresponding to the stream.</param>
        /// <param name="timestamphigh">create the stroke transaction corresponding to the stream</param>
        /// <returns></returns>
        public bool StoreTransaction(byte[] buffer, int bufferlength, string type, 
            ulong pa, ulong penid, uint timestamplow, uint timestamphigh)
        {
            // bufferlength travels separately from the array, so the caller keeps the two
            // consistent; per the summary, for gzip data it is the decompressed size.
            bool ret = afdStoreTransaction(ptr, buffer, bufferlength, type, pa, penid, timestamplow, timestamphigh);
            return ret;
        }

        /// <summary>
        /// Save an DocumentInfo object into this AFD Document.
        /// </summary>
        /// <param name="di">the object to save.</param>
        /// <returns></returns>
        public int SaveInfo(DocumentInfo di)
        {
            int ret = afdSaveInfo(ptr, di.ptr);
            return ret;
        }

        /// <summary>
        /// Retrieves a reference to the open file context for this AFD Document.
        /// </summary>
        /// <returns>a reference to the open file context</returns>
        public AFFileContext GetFileContext()
        {
            // The context handle comes from this open document, so call this only while ptr is
            // valid.
            AFFileContext afc = new AFFileContext(afdGetFileContext(ptr));
            return afc;
        }

        /// <summary>
        /// Every import names the same native DLL; with ExactSpelling false and CharSet.Ansi,
        /// strings are marshaled as ANSI and the runtime also tries the entry point with an A
        /// suffix. SetLastError lets Marshal.GetLastWin32Error read the native error after a call.
        /// </summary>
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint="afdCreateNewAFD", ExactSpelling=false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern System.IntPtr afdCreateNewAFD(string iPath, DocMountType itDocType);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint="afdOpen", ExactSpelling=false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern System.IntPtr afdOpen(string iPath, DocMountType itMountType);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint="afdOpenVerbose", ExactSpelling=false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int afdOpenVerbose(string izPath, DocMountType itMountType, DocOpenMode itMode, ref System.IntPtr opptDoc);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint="afdClose", ExactSpelling=false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern void afdClose(ref System.IntPtr ipptPD);

        /// <summary>
        /// bool results use default marshaling, a 4-byte Win32 BOOL, so the native function must
        /// return an int-sized truth value.
        /// </summary>
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint="afdSaveStrokes", ExactSpelling=false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern bool afdSaveStrokes(System.IntPtr iptAFD, System.IntPtr iptAC, System.IntPtr iptTransaction);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint="afdStoreTransaction", ExactSpelling=false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern bool afdStoreTransaction(System.IntPtr iptAFD, byte[] ipBuffer, int ilBufferLength, string ipType, ulong iullPA, ulong iullPenID, uint iulTimeStampLow, uint iulTimeStampHigh);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint="afdSaveInfo", ExactSpelling=false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int afdSaveInfo(System.IntPtr iptAFD, System.IntPtr iptDI);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint="afdGetFileContext", ExactSpelling=false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern System.IntPtr afdGetFileContext(System.IntPtr iptAFD);

        /// <summary>
        /// Handles passed in here are borrowed: ownsdata stays false, so Dispose and the finalizer
        /// never release them.
        /// </summary>
        internal AFDCoreDoc(System.IntPtr p)
        {
            ownsdata = false;
            ptr = p;
        }
        /// <summary>
        /// Pass true only when this wrapper alone must release the handle; two owning wrappers over
        /// one handle would release it twice.
        /// </summary>
        internal AFDCoreDoc(System.IntPtr p, bool ownsdata)
        {
            this.ownsdata = ownsdata;
            ptr = p;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// ownsdata is cleared before the native close, so a second Dispose or the later finalizer
        /// skips the handle.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (ownsdata && ptr != System.IntPtr.Zero)
            {
                ownsdata = false;
                afdClose(ref ptr);
            }
        }
        /// <summary>
        /// Finalization releases the native handle when Dispose was never called; Dispose
        /// suppresses this.
        /// </summary>
        ~AFDCoreDoc()
        {
            Dispose(false);
        }
    };

    /// <summary>
    /// Iterator for a TransactionList structure. At an EMPTY or Default state, this seeks to the beginning of the
    /// object. For the duration of the objects life, the iterator changes based on the state of the TransactionList
    /// object. No consistency guarantees are made if the Transaction list object is modified during iteration.
    /// </summary>
    public class TransactionIterator : AFPObject, IDisposable
    {
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint="tlIteratorCreate", ExactSpelling=false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern System.IntPtr tlIteratorCreate(System.IntPtr iptTL);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint="tlIteratorDestroy", ExactSpelling=false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern void tlIteratorDestroy(ref System.IntPtr iptTI);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "tlIteratorGetNextTransaction", ExactSpelling = false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern System.IntPtr tlIteratorGetNextTransaction(System.IntPtr iptTI);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "tlIteratorStart", ExactSpelling = false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern void tlIteratorStart(System.IntPtr iptTI);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint="tlIteratorEnd", ExactSpelling=false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern bool tlIteratorEnd(System.IntPtr iptTI);

        public TransactionIterator(TransactionList tl)
        {
            ownsdata = true;
            // Per the class summary, changing tl while this iterator walks it gives no consistency
            // guarantee.
            ptr = tlIteratorCreate(tl.ptr);
            if (ptr == System.IntPtr.Zero) { throw new AFPException("Object Construction Failed"); }
        }

        /// <summary>
        /// Destroy this iterator.
        /// </summary>
        public void Destroy()
        {
            // ownsdata is cleared first so a later Dispose or the finalizer does not destroy the
            // handle again.
            ownsdata = false;
            tlIteratorDestroy(ref ptr);
        }

        /// <summary>
        /// Get the next transaction from this iterator.
        /// </summary>
        /// <returns></returns>
        public Transaction GetNextTransaction()
        {
            // The returned Transaction is borrowed (ownsdata false), so disposing it frees
            // nothing; it is built even when the native call returns a zero handle, so check End
            // first.
            Transaction t = new Transaction(tlIteratorGetNextTransaction(ptr));
            return t;
        }
        /// <summary>
        /// Start this iterator. This is more a semantic, or test method than a necessary operation.
        /// </summary>
        public void Start()
        {
            tlIteratorStart(ptr);
        }
        /// <summary>
        /// Check if this iterator is done iterating.
        /// </summary>
        /// <returns>Iff this iterator has iterated through the entire list; false otherwise.</returns>
        public bool End()
        {
            bool ret = tlIteratorEnd(ptr);
            return ret;
        }

        internal TransactionIterator(System.IntPtr p)
        {
            ownsdata = false;
            ptr = p;
        }
        internal TransactionIterator(System.IntPtr p, bool ownsdata)
        {
            this.ownsdata = ownsdata;
            ptr = p;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposing)
        {
            if (ownsdata && ptr != System.IntPtr.Zero)
            {
                ownsdata = false;
                tlIteratorDestroy(ref ptr);
            }
        }
        ~TransactionIterator()
        {
            Dispose(false);
        }
    };

    /// <summary>
    /// This is the transaction object. It consists of a penid, page, timestamps on the page and a file type wildcard. 
    /// </summary>
    public class Transaction : AFPObject, IDisposable
    {
        // the "enums"
        public const string TransTypeWild = "*";
        /// <summary>
        /// The type of strokes are stored in a stroke file.
        /// </summary>
        public const string TransStrokeType = "*STF";
        /// <summary>
        /// This a stroke file. Stroke files are the preferred storage format and are extremely efficient to store strokes.
        /// They are not readily human readable.
        /// </summary>
        public const string TransStrokesAsStf = "stf";
        /// <summary>
        /// This is an xml file (tools/strokeFile2Xml to convert an STF to an XML.) XML files
        /// are converted from STFs and are most human readable. The take up the most space and take the most parsing time.
        /// </summary>
        public const string TransStrokesAsAreas = "xtf";

        /// <summary>
        /// Number of characters in the file suffix
        /// </summary>
        public const int MaxSuffixSize = 8;
        /// <summary>
        /// Data folder name
        /// </summary>
        public const string TransPenDataFolder = "data";
        /// <summary>
        /// This is a FILE mode path separator.
        /// </summary>
        public const string TransPathSeparatorSlash = "/";
        /// <summary>
        /// This is a CUBE mode path separator
        /// </summary>
        public const string TransPathSeparatorDot = ".";
        /// <summary>
        /// Use this path as a FILE mode pen-data store
        /// </summary>
        public const string TransPenDataFilename = "0x%08x-0x%08x";

        /// <summary>
        /// Create a transaction based on the page, penid, timestamps, and type provided.
        /// </summary>
        /// <param name="pi">the page instance defining the page id and hash</param>
        /// <param name="penid">the pen id</param>
        /// <param name="timestamplow">the low timestamps</param>
        /// <param name="timestamphigh">the high timestamps</param>
        /// <param name="filetype">the file type: should be a file extension such as "stf" or "xtf"</param>
        public Transaction(PageInstance pi, ulong penid, uint timestamplow, uint timestamphigh, string filetype)
        {
            ownsdata = true;
            ptr = piCreateTransaction(pi.ptr, penid, timestamplow, timestamphigh, filetype);
            if (ptr == System.IntPtr.Zero) { throw new AFPException("Object Construction Failed"); }
        }
        /// <summary>
        /// Create a transaction based on a page, penid, timestamps, and file type
        /// </summary>
        /// <param name="penid"></param>
        /// <param name="page"></param>
        /// <param name="timestamplow">the low timestamps</param>
        /// <param name="timestamphigh">the high timestamps</param>
        /// <param name="filetype">the file type: should be a file extension such as "stf" or "xtf"</param>
        public Transaction(ulong penid, ulong page, uint timestamplow, uint timestamphigh, string filetype)
        {
            ownsdata = true;
            ptr = tCreate(penid, page, timestamplow, timestamphigh, filetype);
            if (ptr == System.IntPtr.Zero) { throw new AFPException("Object Construction Failed"); }
        }

        /// <summary>
        /// Destroy this transaction
        /// </summary>
        public void Destroy()
        {
            ownsdata = false;
            tDestroy(ref ptr);
        }

        /// <summary>
        /// Create a copy of this transaction.
        /// </summary>
        /// <param name="t"></param>
        public Transaction(Transaction t)
        {
            ownsdata = true;
            ptr = tCreateCopy(t.ptr);
            if (ptr == System.IntPtr.Zero) { throw new AFPException("Object Construction Failed"); }
        }

        /// <summary>
        /// Construct a transaction matching all transactions.
        /// </summary>
        public Transaction()
        {
            ownsdata = true;
            ptr = tCreateFilterAll();
            if (ptr == System.IntPtr.Zero) { throw new AFPException("Object Construction Failed"); }
        }
        /// <summary>
        /// Construct a transaction matching all transactions matching a specific page.
        /// </summary>
        /// <param name="page"></param>
        public Transaction(ulong page)
        {
            ownsdata = true;
            ptr = tCreateFilterAllOnPage(page);
            if (ptr == System.IntPtr.Zero) { throw new AFPException("Object Construction Failed"); }
        }
        /// <summary>
        /// Construct a transaction matching all transactions matching a specific page and pen id.
        /// </summary>
        /// <param name="page"></param>
        /// <param name="penid"></param>
        public Transaction(ulong page, ulong penid)
        {
            ownsdata = true;
            ptr = tCreateFilterAllOnPageAndPen(page, penid);
            if (ptr == System.IntPtr.Zero) { throw new AFPException("Object Construction Failed"); }
        }
        /// <summary>
        /// _all_ strokes.
        /// </summary>
        /// <returns></returns>
        public Transaction CreateFilterAllStrokes()
        {
            // Unlike the constructors, the factory methods wrap a zero handle without throwing;
            // the result owns its handle and frees it on Dispose.
            Transaction t = new Transaction(tCreateFilterAllStrokes(), true);
            return t;
        }
        /// <summary>
        /// Create a filter that matches stroke transactions on a specific page
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        public static Transaction CreateFilterAllStrokesOnPage(ulong page)
        {
            Transaction t = new Transaction(tCreateFilterAllStrokesOnPage(page), true);
            return t;
        }
        /// <summary>
        /// Create a filter that matches stroke transactions on a specific page and with a specific pen id.
        /// </summary>
        /// <param name="page"></param>
        /// <param name="penid"></param>
        /// <returns></returns>
        public static Transaction CreateFilterAllStrokesOnPageAndPen(ulong page, ulong penid)
        {
            Transaction t = new Transaction(tCreateFilterAllStrokesOnPageAndPen(page, penid), true);
            return t;
        }
        /// <summary>
        /// Get the page id of this transaction
        /// </summary>
        /// <returns></returns>
        public ulong GetPage()
        {
            ulong ret = tGetPage(ptr);
            return ret;
        }
        /// <summary>
        /// Get the pen id of this transaction.
        /// </summary>
        /// <returns></returns>
        public ulong GetPenId()
        {
            ulong ret = tGetPenId(ptr);
            return ret;
        }
        /// <summary>
        /// Get the timestamps for this transaction.
        /// </summary>
        /// <param name="timestamplow"></param>
        /// <param name="timestamphigh"></param>
        public void GetTimestamps(out uint timestamplow, out uint timestamphigh)
        {
            tGetTimestamps(ptr, out timestamplow, out timestamphigh);
        }
        /// <summary>
        /// retrieves the type of this transaction.
        /// </summary>
        /// <param name="dest"></param>
        public void GetTheType(out string dest)
        {
            // tGetType receives no buffer length, so the type it writes must fit the 256-character
            // capacity.
            StringBuilder destptr = new StringBuilder(256);
            tGetType(ptr, destptr);
            dest = destptr.ToString();
        }
        /// <summary>
        /// Sets the page portion of this transaction
        /// </summary>
        /// <param name="page"></param>
        public void SetPage(ulong page)
        {
            tSetPage(ptr, page);
        }
        /// <summary>
        /// Sets the pen id portion of this transaction.
        /// </summary>
        /// <param name="penid"></param>
        public void SetPenId(ulong penid)
        {
            tSetPenId(ptr, penid);
        }
        /// <summary>
        /// Sets the timestamps portion of this transaction.
        /// </summary>
        /// <param name="timestamplow"></param>
        /// <param name="timestamphigh"></param>
        public void SetTimestamps(uint timestamplow, uint timestamphigh)
        {
            tSetTimestamps(ptr, timestamplow, timestamphigh);
        }
        /// <summary>
        /// Sets the type portion of this transaction
        /// </summary>
        /// <param name="type"></param>
        public void SetType(string type)
        {
            tSetType(ptr, type);
        }
        /// <summary>
        /// Return the path relative to the parent of this data structure.
        /// </summary>
        /// <param name="dest"></param>
        /// <returns></returns>
        public bool GetPathTo(out string dest)
        {
            // The same 256-character limit applies to the path, and dest is filled from the buffer
            // even when the call returns false.
            StringBuilder destptr = new StringBuilder(256);
            bool ret = tGetPathTo(ptr, destptr);
            dest = destptr.ToString();
            return ret;
        }
        /// <summary>
        /// Get the path to the transaction: requires a valid, open AFD document.
        /// </summary>
        /// <param name="penid"></param>
        /// <param name="page"></param>
        /// <param name="timestamplow"></param>
        /// <param name="timestamphigh"></param>
        /// <param name="type"></param>
        /// <param name="dest"></param>
        /// <returns></returns>
        public static bool GetPathToTransaction(ulong penid, ulong page, uint timestamplow, uint timestamphigh, string type, out string dest)
        {
            // Static, so no Transaction handle is needed; the path still has to fit the
            // 256-character buffer.
            StringBuilder destptr = new StringBuilder(256);
            bool ret = tGetPathToTransaction(penid, page, timestamplow, timestamphigh, type, destptr);
            dest = destptr.ToString();
            return ret;
        }

        /// <summary>
        /// Delete the stroke transaction provided in a file context
        /// </summary>
        /// <param name="fc"></param>
        /// <returns></returns>
        public bool Delete(AFFileContext fc)
        {
            bool ret = tDelete(ptr, fc.ptr);
            return ret;
        }

        /// <summary>
        /// Save the stroke list provided to a file
        /// </summary>
        /// <param name="fc"></param>
        /// <param name="sc"></param>
        /// <returns></returns>
        public bool SaveStrokes(AFFileContext fc, StrokeCollection sc)
        {
            bool ret = tSaveStrokes(ptr, fc.ptr, sc.ptr);
            return ret;
        }
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint="piCreateTransaction", ExactSpelling=false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern System.IntPtr piCreateTransaction(System.IntPtr iptPI, ulong iullPenid, uint iulTimestampLow, uint iulTimestampHigh, string izFiletype);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint="tCreate", ExactSpelling=false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern System.IntPtr tCreate(ulong iullPenid, ulong iullPage, uint iulTimestampLow, uint iulTimeStampHigh, string filetype);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint="tDestroy", ExactSpelling=false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern void tDestroy(ref System.IntPtr ipT);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint="tCreateCopy", ExactSpelling=false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern System.IntPtr tCreateCopy(System.IntPtr iptT);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint="tCreateFilterAll", ExactSpelling=false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern System.IntPtr tCreateFilterAll();
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint="tCreateFilterAllOnPage", ExactSpelling=false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern System.IntPtr tCreateFilterAllOnPage(ulong iullPage);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint="tCreateFilterAllOnPageAndPen", ExactSpelling=false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern System.IntPtr tCreateFilterAllOnPageAndPen(ulong iullPage, ulong iullPenid);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint="tCreateFilterAllStrokes", ExactSpelling=false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern System.IntPtr tCreateFilterAllStrokes();
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint="tCreateFilterAllStrokesOnPage", ExactSpelling=false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern System.IntPtr tCreateFilterAllStrokesOnPage(ulong iullPage);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint="tCreateFilterAllStrokesOnPageAndPen", ExactSpelling=false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern System.IntPtr tCreateFilterAllStrokesOnPageAndPen(ulong iullPage, ulong iullPenid);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint="tGetPage", ExactSpelling=false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern ulong tGetPage(System.IntPtr iptT);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint="tGetPenId", ExactSpelling=false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern ulong tGetPenId(System.IntPtr iptT);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint="tGetTimestamps", ExactSpelling=false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern void tGetTimestamps(System.IntPtr iptT, out System.UInt32 opulTimestampLow, out System.UInt32 opulTimestampHigh);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint="tGetType", ExactSpelling=false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern void tGetType(System.IntPtr iptT, StringBuilder opDest);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint="tSetPage", ExactSpelling=false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern void tSetPage(System.IntPtr iptT, ulong iullPage);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint="tSetPenId", ExactSpelling=false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern void tSetPenId(System.IntPtr iptT, ulong iullPenId);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint="tSetTimestamps", ExactSpelling=false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern void tSetTimestamps(System.IntPtr iptT, uint iulTimestampLow, uint iulTimestampHigh);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint="tSetType", ExactSpelling=false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern void tSetType(System.IntPtr iptT, string ipType);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint="tGetPathTo", ExactSpelling=false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern bool tGetPathTo(System.IntPtr iptT, StringBuilder opDest);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint="tGetPathToTransaction", ExactSpelling=false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern bool tGetPathToTransaction(ulong iullPenid, ulong iullPage, uint iulTimestampLow, uint iulTimeStampHigh, string ipType, StringBuilder opDest);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint="tDelete", ExactSpelling=false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern bool tDelete(System.IntPtr ipT, System.IntPtr iptFC);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint="tSaveStrokes", ExactSpelling=false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern bool tSaveStrokes(System.IntPtr iptT, System.IntPtr iptFC, System.IntPtr iptSC);

        internal Transaction(System.IntPtr p)
        {
            ownsdata = false;
            ptr = p;
        }
        internal Transaction(System.IntPtr p, bool ownsdata)
        {
            this.ownsdata = ownsdata;
            ptr = p;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposing)
        {
            if (ownsdata && ptr != System.IntPtr.Zero)
            {
                ownsdata = false;
                tDestroy(ref ptr);
            }
        }
        ~Transaction()
        {
            Dispose(false);
        }
    };

    /// <summary>
    /// Encapsulates a Quabenor Pen Id. Pen ids are 64bit ulonges that uniquely identify a quabenor pen. Pen IDs
    /// were optional in earlier versions of AFP so all pen ids may not be unique
    /// </summary>
    public class PenId
    {
        public const int PenSerialSize = 15;

        public ulong id;


        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "penSerialToId", ExactSpelling = false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int penSerialToId(string izSerial, out System.UInt64 opullId);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "penIdToSerial", ExactSpelling = false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int penIdToSerial(ulong iullId, StringBuilder ozSerial, int ilSize);

        
        public const int InvalidPenIdError = -1;

        public PenId(string serial)
        {
            // Only the result -1 counts as failure; any other code keeps the id written by the
            // native call and the constructor succeeds.
            if (penSerialToId(serial, out id) == InvalidPenIdError)
            {
                throw new AFPException("Pen serial " + serial + " is invalid");
            }
        }
        public PenId(ulong penid)
        {
            id = penid;
        }
        /// <summary>
        /// Converting a null PenId throws NullReferenceException.
        /// </summary>
        public static implicit operator ulong(PenId i)
        {
            return i.id;
        }
        public override string ToString()
        {
            string ret;
            IdToSerial(id, out ret);
            return ret;
        }
        /// <summary>
        /// Converts a pen serial number to a pen ID. This method is more or less equivalent to the constructor method.
        /// </summary>
        /// <param name="serial"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static int SerialToId(string serial, out ulong id)
        {
            int ret = penSerialToId(serial, out id);
            return ret;
        }
        /// <summary>
        /// Convert an id into a serial number.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="serial"></param>
        /// <returns></returns>
        public static int IdToSerial(ulong id, out string serial)
        {
            StringBuilder
                destptr = new StringBuilder(256);

            // The capacity and the size argument are both 256, so the native call is told how much
            // it may write.
            int ret = penIdToSerial(id, destptr, 256);
            serial = destptr.ToString();
            return ret;
        }
    };

    /// <summary>
    /// Graphics elements have id's that consist of two parts: an identifying number and a
    /// reserved byte. Each graphics element has a unique, user-settable internal id consisting
    /// of its id and isControl values packed into an 8-byte quantity like this:
    ///
    /// 63                   16 15              0
    /// +---------------------+-----------------+
    /// | other flags         |     graphic id  |
    /// +---------------------+-----------------+
    ///
    /// The isControl flag is true if graphic is a virtual control.
    /// Values less than 0 are reserved.
    /// When creating a new element, if no id number is specified the current
    /// largest element id is automatically incremented and that value assigned
    /// to the new element.
    /// </summary>
    public class GraphicsId : ItemId
    {
        /// <summary>
        /// Takes the whole packed value; Id and IsControl are views over its bits.
        /// </summary>
        public GraphicsId(long id)
        {
            this.longId = id;
        }

        public GraphicsId(ushort graphicsId, ushort zOrder, bool isControl)
        {
            Id = graphicsId;
            IsControl = isControl;
            ZOrder = zOrder;
        }

        public GraphicsId(ushort graphicsId, ushort zOrder)
        {
            // IsControl is not set here, so bit 16 keeps whatever longId already holds.
            Id = graphicsId;
            ZOrder = zOrder;
        }
        const int IdBit = 0;
        /// <summary>
        /// Id occupies bits 0 to 15 of longId.
        /// </summary>
        const long IdMask = 0x000000000000ffff;

        /// <summary>
        /// Unique identifier for this element.
        /// The value specified here is used when the user has requested that a unique
        /// GraphicsElement ID id be generated
        /// An this value is the greatest value assigned by the user as gfxElementId.
        /// When an ID is not set by the user these fields are set by the parser
        /// </summary>
        public ushort Id
        {
            get { return (ushort)((longId & IdMask) >> IdBit); }
            set 
            {
                // Clears bits 0 to 15 and writes value into them; e.g. longId 0x10005 with value 7
                // gives 0x10007, keeping the control bit.
                longId = ((longId & ~IdMask) | (((long)value << IdBit) & IdMask));
            }
        }

        /// <summary>
        /// Bit 16 sits just above Id; Id 0x1234 with IsControl set packs to 0x11234.
        /// </summary>
        const int isControlBit = 16;
        const long isControlMask = 0x0000000000010000;
        
        /// <summary>
        /// Flag specifies whether or not this element is a virtual control.
        /// This flag is false when the element is created but is set if the element is
        /// marked as a virtual control using the GfxElementAsNavCtrl function.
        /// </summary>
        public bool IsControl
        {
            // Only bit 16 is read; all other bits are ignored.
            get { return ((longId & isControlMask) >> isControlBit) != 0; }
            set
            {
                if (value)
                {
                    // Setting or clearing touches bit 16 alone, leaving Id and the higher bits
                    // intact.
                    this.longId |= isControlMask;
                }
                else
                {
                    this.longId &= (~isControlMask);
                }
            }
        }

        public override string ToString()
        {
            StringBuilder ret = new StringBuilder();
            ret.Append("Id = ");
            ret.Append(Id);
            ret.Append(" Flags =");
            // " Control" is appended only when bit 16 is set; e.g. Id 5, control, ZOrder 2 gives
            // "Id = 5 Flags = Control Z-Order=2".
            if (IsControl) ret.Append(" Control");
            ret.Append(" Z-Order=");
            ret.Append(ZOrder);
            return ret.ToString();
        }
    };

    /// <summary>
    /// Encapsulates a collection of graphics elements. This class is also an enumerable and supports code like:
    /// <code>
    /// foreach (KeyValuePair&lt;GraphicsId, GfxElement>> ge in gc){
    ///		System.Console.WriteLine("value for key " + ge.Key + ": " + ge.Value);
    ///	}
    /// </code>
    /// </summary>
    public class GraphicsCollection : AFPObject, IDisposable
    {
        public const string GfxCurrentVersion = "1.1";

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "piLoadGraphicsCollection", ExactSpelling = false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern System.IntPtr piLoadGraphicsCollection(System.IntPtr iptPI);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "ptLoadGraphicsCollection", ExactSpelling = false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern System.IntPtr ptLoadGraphicsCollection(System.IntPtr iptPT);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "gfxcCreate", ExactSpelling = false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern System.IntPtr gfxcCreate();
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "gfxcCreateCopy", ExactSpelling = false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern System.IntPtr gfxcCreateCopy(System.IntPtr iptGfxEC);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "gfxcDestroy", ExactSpelling = false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern void gfxcDestroy(ref System.IntPtr ipptGfxEC);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "gfxcMerge", ExactSpelling = false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern void gfxcMerge(System.IntPtr iptGfxECTarget, ref System.IntPtr ipptGfxECSource);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "gfxcAddElement", ExactSpelling = false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern bool gfxcAddElement(System.IntPtr iptGfxEC, ref System.IntPtr ipptGfxElement, long ilGfxElemId);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "gfxcRemoveElement", ExactSpelling = false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern System.IntPtr gfxcRemoveElement(System.IntPtr iptGfxEC, long ilGfxElementID);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "gfxcLoad", ExactSpelling = false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern System.IntPtr gfxcLoad(string ipResourceBasePath, System.IntPtr iptStream);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "gfxcSave", ExactSpelling = false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int gfxcSave(System.IntPtr iptGfxEC, string ipResourceBasePath, System.IntPtr iptStream);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "gfxcGetNumberOfElements", ExactSpelling = false, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int gfxcGetNumberOfElements(System.IntPtr iptGfxEC);

        public GraphicsCollection(PageInstance pi)
        {
            ownsdata = true;
            ptr = piLoadGraphicsCollection(pi.ptr);
            if (ptr == System.IntPtr.Zero) { throw new AFPException("Object Construction Failed"); }
        }

        /// <summary>
        /// Load a GraphicsCollection found in a PageTemplate object.
        /// </summary>
        /// <param name="pt"></param>
        public GraphicsCollection(PageTemplate pt)
        {
            ownsdata = true;
            ptr = ptLoadGraphicsCollection(pt.ptr);
            if (ptr == System.IntPtr.Zero) { throw new AFPException("Object Construction Failed"); }
        }
        
        /// <summary>
        /// Default constructor, creates an empty graphics collection
        /// </summary>
        public GraphicsCollection()
        {
            ownsdata = true;
            ptr = gfxcCreate();
            if (ptr == System.IntPtr.Zero) { throw new AFPException("Object Construction Failed"); }
        }
        /// <summary>
        /// Create a copy constructor
        /// </summary>
        /// <param name="gfxec"></param>
        public GraphicsCollection(GraphicsCollection gfxec)
        {
            ownsdata = true;
            // The copy's handle is owned and released separately from gfxec's wrapper.
            ptr = gfxcCreateCopy(gfxec.ptr);
            if (ptr == System.IntPtr.Zero) { throw new AFPException("Object Construction Failed"); }
        }
        /// <summary>
        /// Destroy this graphics collection.
        /// </summary>
        public void Destroy()
        {
            ownsdata = false;
            gfxcDestroy(ref ptr);
        }

        /// <summary>
        /// Merges two collections together. If there is a clash in ids in the collection, the returned collection contains
        /// the union of that id.
        /// </summary>
        /// <param name="gfxecsource">the item to merge into this</param>
        public void Merge(GraphicsCollection gfxecsource)
        {
            // in this case gfxecsource will be destroyed, so we don't want its destructor to be called
            gfxecsource.ownsdata = false;
            // ptr is passed by ref, so the native merge can rewrite gfxecsource.ptr; the source
            // wrapper is not to be used afterwards.
            gfxcMerge(ptr, ref gfxecsource.ptr);
        }
        /// <summary>
        /// Add a graphics element to the collection at the provided gfxelementid. The ID provided must match with an ID
        /// in the ID stream exactly.
        /// </summary>
        /// <param name="gfxelement"></param>
        /// <param name="gfxelemid"></param>
        /// <returns></returns>
        public bool AddElement(GfxElement gfxelement, long gfxelemid)
        {
            // gfxelement.ptr is passed by ref, so the call can rewrite the element wrapper's
            // handle; its ownsdata is left unchanged.
            bool ret = gfxcAddElement(ptr, ref gfxelement.ptr, gfxelemid);
            return ret;
        }
        /// <summary>
        /// Remove a graphics element from the collection.
        /// </summary>
        /// <param name="gfxelementid"></param>
        /// <returns></returns>
        public GfxElement RemoveElement(long gfxelementid)
        {
            // The returned wrapper owns the removed element; a zero handle is wrapped without an
            // exception, and Dispose then does nothing.
            GfxElement gfxelement = new GfxElement(gfxcRemoveElement(ptr, gfxelementid), true);
            return gfxelement;
        }

        /// <summary>
        /// Load a graphics element with the provided resource base path and input stream
        /// </summary>
        /// <param name="resourcebasepath"></param>
        /// <param name="stream"></param>
        public GraphicsCollection(string resourcebasepath, InputStream stream)
        {
            ownsdata = true;
            ptr = gfxcLoad(resourcebasepath, stream.ptr);
            if (ptr == System.IntPtr.Zero) { throw new AFPException("Object Construction Failed"); }
        }
        /// <summary>
        /// Save a graphics element to the provided resource path and output stream;
        /// </summary>
        /// <param name="resourcebasepath"></param>
        /// <param name="stream"></param>
        /// <returns></returns>
        public int Save(string resourcebasepath, OutputStream stream)
        {
            int ret = gfxcSave(ptr, resourcebasepath, stream.ptr);
            return ret;
        }

        /// <summary>
        /// Get the number of elements contained in this collection.
        /// </summary>
        /// <returns></returns>
        public int GetNumberOfElements()
        {
            int ret = gfxcGetNumberOfElements(ptr);
            return ret;
        }
        // internal methods
        internal GraphicsCollection(System.IntPtr p)
        {
            ownsdata = false;
            ptr = p;
        }
        internal GraphicsCollection(System.IntPtr p, bool ownsdata)
        {
            this.ownsdata = ownsdata;
            ptr = p;
        }
        /// <summary>
        /// Disposal
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposing)
        {
            if (ownsdata && ptr != System.IntPtr.Zero)
            {
                ownsdata = false;
                gfxcDestroy(ref ptr);
            }
        }
        ~GraphicsCollection()
        {
            Dispose(false);
        }

        // internal class for the enumeration of graphics elements
        private class GraphicsEnumerator : System.Collections.IEnumerator
        {
            private GfxElementIterator itr;
            private GfxElement element;
            private GraphicsCollection collection;
            private long elementId;

            public GraphicsEnumerator(GraphicsCollection collection)
            {
                this.collection = collection;
                // Each GetEnumerator call creates a fresh native iterator over the collection.
                itr = new GfxElementIterator(this.collection);
            }

            /// <summary>
            /// Before the first MoveNext, element is null and elementId is 0, so Current yields a
            /// pair with Id 0 and a null value.
            /// </summary>
            public object Current
            {
                get 
                { 
                    // The key is rebuilt from the packed elementId on every read, so each read
                    // returns a new pair.
                    KeyValuePair<GraphicsId, GfxElement> kvp = 
                        new KeyValuePair<GraphicsId,GfxElement>(new GraphicsId(elementId), element);
                    return kvp; 
                }
            }
            public bool MoveNext()
            {
                // End is checked before fetching; a null or zero-handle element also ends
                // enumeration even when End was false.
                if (itr.End())
                    return false;
                else
                    element = itr.GetNextElement(out elementId);
                    return element != null && element.ptr != System.IntPtr.Zero;
            }
            public void Reset()
            {
                // Restarts the native iterator; element and elementId keep their last values until
                // the next MoveNext.
                itr.Start();
            }
        }
        /// <summary>
        /// GraphicsCollection does not declare IEnumerable, yet foreach still binds to this public
        /// method; Current is object, so the loop variable is cast per item.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return new GraphicsEnumerator(this);
        }

    };
}
