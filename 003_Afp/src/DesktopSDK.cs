/*
 * Wraps a native AFP document library in managed classes. Each class keeps an IntPtr to a native
 * object and an ownsdata flag, and each public method forwards that pointer to a P/Invoke entry
 * point in the document DLL. Public constructors that allocate set ownsdata to true and throw
 * AFPException when the native call returns a zero pointer, while internal constructors wrap
 * pointers obtained elsewhere and by default do not own them. Dispose and the finalizers destroy
 * the native object only when the wrapper owns it and the pointer is non-zero, and they clear
 * ownsdata first so a second Dispose or the later finalizer does not repeat the destroy.
 * TransactionList is enumerable through TransactionIterator, StringListIterator walks a
 * StringList, OutputStream can send native writes to managed callbacks, and a GfxImage can hand
 * its native object to a GfxElement.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;

namespace Quabenor.DesktopSDK.AFP {

//////////////////////////////AFPObject//////////////////////////////

    public class AFPObject
    {
        //The names of the AFP dlls
        internal const string AFP_DOCUMENT_DLL_NAME =  "afpdocument_win32_dyn_2.5.0.0_20.dll";
        internal const string AFP_PRINT_DLL_NAME =     "afpprint_win32_dyn_2.5.0.0_20.dll";

        //A pointer the data in the C++ SDK that this object reflects
        public IntPtr ptr;
        //Whether or not to delete the data pointed to by ptr when this object is deleted or garbage collected
        public bool ownsdata;


        /// <summary>
        /// Leaves ptr at IntPtr.Zero and ownsdata false, so every subclass constructor below must
        /// set both fields itself.
        /// </summary>
        internal AFPObject() {}

        //Constructor: takes in a pointer to previously created C++ data
        //This constructor assumes that the AFPObject does not 'own' the data.
        internal AFPObject(IntPtr ptr) {
            this.ptr = ptr;
            // A non-owning wrapper never destroys the native object in Dispose or its finalizer,
            // so whoever created that data stays responsible for freeing it.
            ownsdata = false;
        }


        public override string ToString() {
            // Shows the raw native handle in hexadecimal next to the ownership flag, which helps
            // when checking which wrapper will free which pointer.
            return "ptr = 0x" + string.Format("{0:X}", ptr) + " ownsdata = " + ownsdata;
        }

    }

/***************************************************TransactionList class***************************************************/

    public class TransactionList : AFPObject, IEnumerable, IDisposable{

        /// <summary>
        /// Adapts TransactionIterator to IEnumerator so foreach works over a TransactionList; it
        /// keeps the list it was built from and the last transaction fetched.
        /// </summary>
        private class TransactionEnumerator : IEnumerator {
            private TransactionIterator itr;
            private Transaction element;
            private TransactionList list;

            public TransactionEnumerator(TransactionList list) {
                this.list = list;
                itr = new TransactionIterator(this.list);
            }

            /// <summary>
            /// Holds null until the first successful MoveNext, then the transaction fetched most
            /// recently; it does not re-read the iterator.
            /// </summary>
            public object Current { get { return element; } }

            public bool MoveNext() {
                // Tests for the end before fetching, so GetNextTransaction is never called on an
                // exhausted iterator.
                if(itr.End()) { return false; }
                element = itr.GetNextTransaction();
                // A null result or one with a zero pointer also ends the enumeration, so a bad
                // element stops the loop rather than being handed to the caller.
                if(element != null && element.ptr != IntPtr.Zero) { return true; }
                else { return false; }
            }

            public void Reset() {
                // Rewinds the native iterator but leaves element as it was, so Current keeps its
                // old value until MoveNext runs again.
                itr.Start();
            }

        }

        /// <summary>
        /// With CharSet.Ansi, string arguments in these imports are marshalled as ANSI char
        /// pointers, and SetLastError lets callers read Marshal.GetLastWin32Error after a failed
        /// call.
        /// </summary>
        [ DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "piCreateTransactionList", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr piCreateTransactionList(IntPtr iptPI, ulong iullPenid);

        /// <summary>
        /// Each call builds a fresh enumerator with its own iterator, so nested or repeated foreach
        /// loops over the same list do not share a position.
        /// </summary>
        public IEnumerator GetEnumerator() {
            return new TransactionEnumerator(this);
        }

        /// <summary>
        /// Builds an owned list from a page instance and a pen id; both values go straight to the
        /// native call, and a zero result raises AFPException.
        /// </summary>
        public TransactionList(PageInstance pi, ulong penid) {
            ownsdata = true;
            ptr = piCreateTransactionList(pi.ptr, penid);
            if(ptr == IntPtr.Zero) { throw new AFPException("Object Construction Failed"); }
        }

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "tlCreate", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr tlCreate(IntPtr iptFC);

        /// <summary>
        /// Wraps whatever tlCreate returns as owned data; unlike the constructors it does not test
        /// the pointer, so a zero result comes back as a wrapper holding IntPtr.Zero.
        /// </summary>
        public static TransactionList Create(AFFileContext fc) {
            return new TransactionList(tlCreate(fc.ptr), true);
        }

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "tlDestroy", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern void tlDestroy(ref IntPtr ipptTL);

        /// <summary>
        /// Clears ownsdata before the native destroy so that Dispose and the finalizer later skip
        /// this object; ptr goes by reference so the native side can update the managed field.
        /// </summary>
        public void Destroy() {
            ownsdata = false;
            TransactionList.tlDestroy(ref ptr);
        }

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "tlLoadFiltered", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr tlLoadFiltered(IntPtr iptFC, IntPtr iptT);

        /// <summary>
        /// Loads an owned list from a file context, with the Transaction passed as the filter
        /// argument of tlLoadFiltered.
        /// </summary>
        public TransactionList(AFFileContext fc, Transaction t) {
            ownsdata = true;
            ptr = tlLoadFiltered(fc.ptr, t.ptr);
            if(ptr == IntPtr.Zero) { throw new AFPException("Object Construction Failed"); }
        }

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "tlLoad", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr tlLoad(IntPtr iptFC);

        public TransactionList(AFFileContext fc) {
            ownsdata = true;
            ptr = tlLoad(fc.ptr);
            if(ptr == IntPtr.Zero) { throw new AFPException("Object Construction Failed"); }
        }

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "tlLoadStroke", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr tlLoadStroke(IntPtr iptFC);

        /// <summary>
        /// Like Create, this wraps the returned pointer as owned without testing it for zero.
        /// </summary>
        public static TransactionList LoadStroke(AFFileContext fc) {
            return new TransactionList(tlLoadStroke(fc.ptr), true);
        }

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "tlCreateCopyFromFilter", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr tlCreateCopyFromFilter(IntPtr iptTL, IntPtr iptT);

        /// <summary>
        /// Makes a new owned list from an existing list and a filter Transaction; the source list
        /// keeps its own native data and ownership.
        /// </summary>
        public TransactionList(TransactionList tl, Transaction t) {
            ownsdata = true;
            ptr = tlCreateCopyFromFilter(tl.ptr, t.ptr);
            if(ptr == IntPtr.Zero) { throw new AFPException("Object Construction Failed"); }
        }

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "tlAddTransaction", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern bool tlAddTransaction(IntPtr iptTL, ref IntPtr iptT);

        public bool AddTransaction(Transaction t) {
            // Passes the transaction's pointer field by reference, so the native call can
            // overwrite t.ptr in place, and its bool result is returned unchanged.
            return TransactionList.tlAddTransaction(ptr, ref t.ptr);
        }

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "tlRemoveTransaction", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr tlRemoveTransaction(IntPtr iptTL, IntPtr iptT);

        public Transaction RemoveTransaction(Transaction t) {
            // Wraps the pointer returned by tlRemoveTransaction in a new Transaction built with
            // true, the flag the other wrappers here use for owned data; the Transaction passed in
            // is left as it was.
            return new Transaction(TransactionList.tlRemoveTransaction(ptr, t.ptr), true);
        }

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "tlGetNumberOfTransactions", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int tlGetNumberOfTransactions(IntPtr iptTL);

        public int GetNumberOfTransactions() {
            return TransactionList.tlGetNumberOfTransactions(ptr);
        }

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "tlGetReferenceToAFFC", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr tlGetReferenceToAFFC(IntPtr iptTL);

        public AFFileContext GetReferenceToAFFC() {
            // Each call wraps the returned pointer in a new AFFileContext through its
            // single-pointer constructor.
            return new AFFileContext(TransactionList.tlGetReferenceToAFFC(ptr));
        }

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "tlDeleteTransactionsFiltered", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern void tlDeleteTransactionsFiltered(IntPtr iptTL, IntPtr iptT);

        public void DeleteTransactionsFiltered(Transaction t) {
            // Deletes the transactions matching the filter Transaction inside the native list; the
            // managed wrappers already enumerated keep their old pointers.
            TransactionList.tlDeleteTransactionsFiltered(ptr, t.ptr);
        }

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "tlDeleteAllTransactions", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern void tlDeleteAllTransactions(IntPtr iptTL);

        public void DeleteAllTransactions() {
            // Empties the native list but keeps the list itself, so this wrapper stays usable and
            // still owns it.
            TransactionList.tlDeleteAllTransactions(ptr);
        }

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "tlDeleteTransaction", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern bool tlDeleteTransaction(IntPtr iptTL, IntPtr iptT);

        public bool DeleteTransaction(Transaction t) {
            // Returns the native bool result directly; the Transaction wrapper passed in keeps its
            // pointer and flag.
            return TransactionList.tlDeleteTransaction(ptr, t.ptr);
        }

        /// <summary>
        /// Wraps a list pointer obtained elsewhere without taking ownership, so disposing this
        /// wrapper leaves the native list alive.
        /// </summary>
        internal TransactionList(IntPtr p) { ownsdata = false; ptr = p; }
        /// <summary>
        /// Lets a caller choose ownership, as Create and LoadStroke do by passing true.
        /// </summary>
        internal TransactionList(IntPtr p, bool ownsdata) {this.ownsdata = ownsdata; ptr = p; }

        #region Implement IDisposable
        public void Dispose()
        {
            this.Dispose(true);
            // Once the native object is released, the finalizer has nothing to do, so it is
            // removed from the finalization queue.
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Both conditions must hold: non-owning wrappers and already destroyed ones are
            // skipped, and ownsdata is cleared before the destroy so a repeated Dispose does
            // nothing.
            if(ownsdata && ptr != IntPtr.Zero) {
                this.ownsdata = false;
                TransactionList.tlDestroy(ref ptr);
            }
        }
        ~TransactionList()
        {
            // Runs on the finalizer thread when Dispose was never called; the disposing flag is
            // not read, so the same native destroy takes place.
            this.Dispose(false);
        }

        #endregion

    }

/********************************************TransactionList class - non inclusion zone*********************************************/



/******************************************************StringListIterator class******************************************************/

    public class StringListIterator : AFPObject, IDisposable {


        /// <summary>
        /// The iterator is returned through the ref argument rather than as the return value; the
        /// int status returned is not checked by the constructor.
        /// </summary>
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "strListCreateIterator", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int strListCreateIterator(IntPtr iptList, ref IntPtr opptIter);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "strListIterNext", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr strListIterNext(IntPtr iptIter);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "strListIterEnd", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern bool strListIterEnd(IntPtr iptIter);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "strListIterDestroy", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int strListIterDestroy(ref IntPtr ipptIter);

        //Constructor
        public StringListIterator(StringList list) {
            ownsdata = true;
            // The constructor relies on ptr after the call, so a failed create that leaves it at
            // zero raises AFPException.
            strListCreateIterator(list.ptr, ref ptr);
            if(ptr == IntPtr.Zero) { throw new AFPException("Object Construction Failed"); }
        }

        public String ListIterNext() {
            // Converts the returned char pointer into a managed string by reading ANSI bytes up to
            // the terminating zero; a zero pointer yields null.
            return Marshal.PtrToStringAnsi(StringListIterator.strListIterNext(ptr));
        }

        public bool ListIterEnd() {
            // Reports the native iterator's end state; the iterator does not itself order this
            // call against ListIterNext.
            return StringListIterator.strListIterEnd(ptr);
        }

        public int ListIterDestroy() {
            // Passes ptr by reference to the native destroy and returns its status, but leaves
            // ownsdata unchanged, so the later Dispose relies on the pointer test.
            return StringListIterator.strListIterDestroy(ref ptr);
        }

        internal StringListIterator(IntPtr p) { ownsdata = false; ptr = p; }
        internal StringListIterator(IntPtr p, bool ownsdata) {this.ownsdata = ownsdata; ptr = p; }

        #region Implement IDisposable
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if(ownsdata && ptr != IntPtr.Zero) {
                this.ownsdata = false;
                StringListIterator.strListIterDestroy(ref ptr);
            }
        }
        ~StringListIterator()
        {
            this.Dispose(false);
        }
        #endregion
    }

/**************************************StringListIterator class - non inclusion zone*******************************************/



/********************************************************StringList class********************************************************/

    public class StringList : AFPObject, IDisposable {

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "strListCreate", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr strListCreate();

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "strListDestroy", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int strListDestroy(ref IntPtr ipptList);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "strListAdd", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int strListAdd(IntPtr iptList, string izString);

        [ DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "strListAppend", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int strListAppend(IntPtr iptList, string izString);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "strListRemove", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int strListRemove(IntPtr iptList, string izString);


        //Constructor
        public StringList() {
            ownsdata = true;
            // A zero result raises AFPException, so a StringList built with this constructor
            // always holds a non-zero pointer when the constructor returns.
            ptr = strListCreate();
            if(ptr == IntPtr.Zero) { throw new AFPException("Object Construction Failed"); }
        }

        public int ListDestroy() {
            // Destroys the native list through a reference to ptr and returns the native status;
            // ownsdata is left as it is.
            return StringList.strListDestroy(ref ptr);
        }

        public int ListAdd(string str) {
            // The managed string is copied out as an ANSI string for the call, and the native int
            // status is returned unchanged.
            return StringList.strListAdd(ptr, str);
        }

        public int ListAppend(string str) {
            return StringList.strListAppend(ptr, str);
        }

        public int ListRemove(string str) {
            return StringList.strListRemove(ptr, str);
        }

        internal StringList(IntPtr p) { ownsdata = false; ptr = p; }
        internal StringList(IntPtr p, bool ownsdata) {this.ownsdata = ownsdata; ptr = p; }

        #region Implement IDisposable
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if(ownsdata && ptr != IntPtr.Zero) {
                this.ownsdata = false;
                StringList.strListDestroy(ref ptr);
            }
        }
        ~StringList()
        {
            this.Dispose(false);
        }
        #endregion

    }

/********************************************StringList class - non inclusion zone*********************************************/



/*******************************************************OutputStream class*******************************************************/

    public class OutputStream : AFPObject, IDisposable
    {

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "affcOpenOutputStream", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr affcOpenOutputStream(IntPtr iptAFFC, string izPath);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "fileOpenOutputStream", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr fileOpenOutputStream(IntPtr iptFile);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "fileOpenOutputStreamAppend", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr fileOpenOutputStreamAppend(IntPtr iptFile);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "stdFileOpenOutputStream", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr stdFileOpenOutputStream(string izFileName);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "ostrCreate", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr ostrCreate(LSWriteFunc ipWriteFunc, IntPtr ipContext, OutputStreamCloseFunc ipClose);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "ostrClose", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern void ostrClose(ref IntPtr ipptStream);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "ostrGetWriteFunc", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern LSWriteFunc ostrGetWriteFunc(IntPtr iptStream);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "ostrGetContext", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr ostrGetContext(IntPtr iptStream);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "ostrWrite", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int ostrWrite(IntPtr iptStream, byte[] izBuffer, int ilBufferLength);


        public OutputStream(AFFileContext affc, string path){
            ownsdata = true;
            // Opens a stream from a file context and a path, both passed straight to the native
            // call.
            ptr = affcOpenOutputStream(affc.ptr, path);
            if(ptr == IntPtr.Zero) { throw new AFPException("Object Construction Failed"); }
        }

        //Constructor
        public OutputStream(LSFile file)
        {
            ownsdata = true;
            ptr = fileOpenOutputStream(file.ptr);
            if(ptr == IntPtr.Zero) { throw new AFPException("Object Construction Failed"); }
        }

        //static method get will open with append flag
        public static OutputStream OpenOutputStreamAppend(LSFile file) {
            // Uses the ownership constructor with true, so the append stream is closed on Dispose
            // just like streams from the public constructors; a zero pointer is not tested here.
            return new OutputStream(fileOpenOutputStreamAppend(file.ptr),true);
        }

        //This one defaults to overwrite (original behavior)
        public OutputStream(string filename) {
            ownsdata = true;
            // Opens the named file through the native standard-file call, which overwrites the
            // file rather than appending to it.
            ptr = stdFileOpenOutputStream(filename);
            if (ptr == IntPtr.Zero)
            {
                throw new AFPException("Object Construction Failed");
            }
        }

        /// <summary>
        /// Holding the delegates in a field keeps them reachable for as long as this wrapper lives,
        /// so the garbage collector does not collect them while native code still holds their
        /// function pointers.
        /// </summary>
        private Delegate[] callbacks; // native code calls them until the stream is closed
        public OutputStream(LSWriteFunc writefunc, IntPtr context, OutputStreamCloseFunc close) {
            ownsdata = true;
            // The delegates are stored before ostrCreate runs, so they are already referenced when
            // native code first receives them.
            callbacks = new Delegate[] { writefunc, close };
            ptr = ostrCreate(writefunc, context, close);
            if(ptr == IntPtr.Zero) { throw new AFPException("Object Construction Failed"); }
        }

        public void Close() {
            // Closes through a reference to ptr but leaves ownsdata set, so a later Dispose still
            // calls ostrClose if ptr is non-zero afterwards.
            OutputStream.ostrClose(ref ptr);
        }

        public LSWriteFunc GetWriteFunc() {
            // The native function pointer is marshalled back as an LSWriteFunc delegate.
            return OutputStream.ostrGetWriteFunc(ptr);
        }

        public IntPtr GetContext() {
            return OutputStream.ostrGetContext(ptr);
        }

        public int Write(byte[] buffer, int bufferlength) {
            // The byte array is marshalled as a pointer to its data, and bufferlength is passed
            // through as given to set how many bytes the native side reads.
            return OutputStream.ostrWrite(ptr, buffer, bufferlength);
        }

        internal OutputStream(IntPtr p) { ownsdata = false; ptr = p; }
        internal OutputStream(IntPtr p, bool ownsdata) {this.ownsdata = ownsdata; ptr = p; }

        #region Implement IDisposable
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if(ownsdata && ptr != IntPtr.Zero) {
                this.ownsdata = false;
                OutputStream.ostrClose(ref ptr);
            }
        }
        ~OutputStream()
        {
            this.Dispose(false);
        }
        #endregion
    }

/*****************************************OutputStream class - non inclusion zone********************************************/



/******************************************************GfxImage class*******************************************************/

    public class GfxImage : AFPObject , IDisposable
    {

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "gfxeCreateImage", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr gfxeCreateImage(float ifX, float ifY, float ifWidth, float ifHeight, int ilSourcePage, string izFilename, long illRegionId);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", EntryPoint = "gfxeGetSuperForImage", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr gfxeGetSuperForImage(IntPtr iptElement);


        //Constructor
        public GfxImage(float x, float y, float width, float height, int sourcepage, string filename, long regionid)
        {
            ownsdata = true;
            ptr = gfxeCreateImage(x, y, width, height, sourcepage, filename, regionid);
            if(ptr == IntPtr.Zero) { throw new AFPException("Object Construction Failed"); }
        }

        /// <summary>
        /// Moves ownership from the image to the new GfxElement: the element takes the image's
        /// ownsdata value, the image's flag is cleared, and the image's Dispose then only removes
        /// it from finalization.
        /// </summary>
        public static implicit operator GfxElement(GfxImage i)
        {
            GfxElement element = new GfxElement(GfxImage.gfxeGetSuperForImage(i.ptr), i.ownsdata);
            i.ownsdata = false;
            i.Dispose();
            return element;
        }


        #region Implement IDisposable
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if(ownsdata && ptr != IntPtr.Zero) {
                this.ownsdata = false;
                // Frees the image by wrapping its base element pointer in an owning GfxElement and
                // disposing that, so destruction goes through GfxElement's Dispose.
                new GfxElement(GfxImage.gfxeGetSuperForImage(ptr), true).Dispose();
            }
        }
        ~GfxImage()
        {
            this.Dispose(false);
        }
        #endregion

        /// <summary>
        /// Wraps an image pointer obtained elsewhere without owning it, so its Dispose and
        /// finalizer never free the native element.
        /// </summary>
        internal GfxImage(IntPtr p) { ownsdata = false; ptr = p; }
        internal GfxImage(IntPtr p, bool ownsdata) {this.ownsdata = ownsdata; ptr = p; }
    }

/**********************************************GfxImage class - non inclusion zone********************************************/



///////////////////////////////////DE Typedefs ////////////////////////////////


    public class Typedefs
    {
        /// <summary>
        /// Stored as long so the largest unsigned 32-bit value, 4294967295 (2^32 - 1), fits;
        /// TypeMaxS32 is 2^31 - 1.
        /// </summary>
        public const long TypeMaxU32 = 4294967295L;
        public const long TypeMaxS32 = 2147483647L;

        /// <summary>
        /// Integer truth values, 1 for true and 0 for false, kept as int rather than bool.
        /// </summary>
        public const int True = 1;
        public const int False = 0;
    }

}
