/*
 * Wraps a native file or directory handle and offers file-system operations on it: path and name
 * queries, existence checks, removal, copy, move and directory creation. Handles come from several
 * factories (a document, a file context, a parent file, or a bare file name), and each public
 * constructor or static factory marks the wrapper as owner. Handles from the iterator are wrapped
 * without ownership. Enumerating a directory drives a FileIterator through the nested
 * FileEnumerator, and Destroy and Dispose release an owned handle once.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Security;

namespace Quabenor.DesktopSDK.AFP {
    public class LSFile : AFPObject, IDisposable, IEnumerable
    {
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern System.IntPtr afdCreateResourceFile(System.IntPtr iptAFD, string izResourcePath);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern System.IntPtr afdCreateUserDataFile(System.IntPtr iptAFD, string izUserDataPath);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern System.IntPtr afdCreateFile(System.IntPtr iptAFD, string izFileName);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern System.IntPtr affcCreateFile(System.IntPtr iptAFFC, string izPath);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern System.IntPtr docCreateLayoutResourceFile(System.IntPtr iptAD, string izResourcePath);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern System.IntPtr docCreateUserDataFile(System.IntPtr iptAD, string izUserDataPath);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern System.IntPtr docCreateLicenseDir(System.IntPtr iptDoc);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern void fileDestroy(ref System.IntPtr iopptFile);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern System.IntPtr fileGetPath(System.IntPtr iptFile);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern System.IntPtr fileGetFileName(System.IntPtr iptFile);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern bool fileIsDirectory(System.IntPtr iptFile);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern bool fileExists(System.IntPtr iptFile);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern int fileRemove(System.IntPtr iptFile);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern int fileRemoveRecursive(System.IntPtr iptFile);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern int fileCopy(System.IntPtr iptDestFile, System.IntPtr iptSrcFile);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern int fileMove(System.IntPtr iptDestFile, System.IntPtr iptSrcFile);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern int fileMakeDirectories(System.IntPtr iptFile);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern System.IntPtr fileCreateLocalFile(System.IntPtr iptFile, string izRelPath);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern int fileRemoveAllFilesInDir(System.IntPtr iptFile);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern System.IntPtr stdFileCreate(string izFileName);

        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", SetLastError=true, CharSet = CharSet.Ansi)]
        static extern int stdFileCreateVerbose(string izFileName, Quabenor.DesktopSDK.AFP.DocOpenMode itMode, ref System.IntPtr opptFile);

        public static LSFile
        CreateResourceFile(AFDCoreDoc afd, string resourcepath)
        {
            // No zero check is made in the static factories: a failed native call still returns an
            // owning LSFile, with a zero handle that Dispose leaves alone.
            LSFile retval = new LSFile(afdCreateResourceFile(afd.ptr, resourcepath), true);
            return retval;
        }

        public static LSFile
        CreateUserDataFile(AFDCoreDoc afd, string userdatapath)
        {
            LSFile retval = new LSFile(afdCreateUserDataFile(afd.ptr, userdatapath), true);
            return retval;
        }

        public LSFile(AFDCoreDoc afd, string filename)
        {
            ownsdata = true;
            this.ptr = afdCreateFile(afd.ptr, filename);
            if(ptr==System.IntPtr.Zero)
            {
                throw new AFPException("Object Construction Failed");
            }
        }

        public LSFile(AFFileContext affc, string path)
        {
            ownsdata = true;
            this.ptr = affcCreateFile(affc.ptr, path);
            if(ptr==System.IntPtr.Zero)
            {
                throw new AFPException("Object Construction Failed");
            }
        }

        public static LSFile
        CreateLayoutResourceFile(LSDocument ad, string resourcepath)
        {
            LSFile retval = new LSFile(docCreateLayoutResourceFile(ad.ptr, resourcepath), true);
            return retval;
        }


        /// <summary>
        /// Overload resolution on the first argument picks the native call: with an LSDocument this
        /// string is a user-data path, while the AFDCoreDoc overload treats it as a file name.
        /// </summary>
        public LSFile(LSDocument ad, string userdatapath)
        {
            ownsdata = true;
            this.ptr = docCreateUserDataFile(ad.ptr, userdatapath);
            if(ptr==System.IntPtr.Zero)
            {
                throw new AFPException("Object Construction Failed");
            }
        }

        /// <summary>
        /// The single-argument LSDocument overload builds the document's license directory, not a
        /// file named by the caller.
        /// </summary>
        public LSFile(LSDocument doc)
        {
            ownsdata = true;
            this.ptr = docCreateLicenseDir(doc.ptr);
            if(ptr==System.IntPtr.Zero)
            {
                throw new AFPException("Object Construction Failed");
            }
        }

        public void
        Destroy()
        {
            // Clearing ownsdata before destroying keeps a later Dispose or finalizer from
            // destroying the same handle again.
            ownsdata = false;
            fileDestroy(ref ptr);
        }

        public String
        GetPath()
        {
            // The native string is copied with ANSI decoding into a managed string; a zero pointer
            // gives null, and the native buffer is not freed here.
            var retval = Marshal.PtrToStringAnsi(fileGetPath(ptr));
            return retval;
        }

        public String
        GetFileName()
        {
            var retval = Marshal.PtrToStringAnsi(fileGetFileName(ptr));
            return retval;
        }

        public bool
        IsDirectory()
        {
            var retval = fileIsDirectory(ptr);
            return retval;
        }

        public bool
        Exists()
        {
            var retval = fileExists(ptr);
            return retval;
        }

        public int
        Remove()
        {
            // The native status code is returned unchanged; no exception is raised whatever it is.
            var retval = fileRemove(ptr);
            return retval;
        }

        public int
        RemoveRecursive()
        {
            var retval = fileRemoveRecursive(ptr);
            return retval;
        }

        public int
        Copy(LSFile srcfile)
        {
            // This file is the destination and srcfile the source, matching the native (dest, src)
            // argument order.
            var retval = fileCopy(ptr, srcfile.ptr);
            return retval;
        }

        public int
        Move(LSFile srcfile)
        {
            // Same order as Copy: this file is the destination and srcfile the source.
            var retval = fileMove(ptr, srcfile.ptr);
            return retval;
        }

        public int
        MakeDirectories()
        {
            var retval = fileMakeDirectories(ptr);
            return retval;
        }

        public LSFile(LSFile file, string relpath)
        {
            ownsdata = true;
            // The new handle is built from the given file's handle plus relpath; the given wrapper
            // keeps its own ownership.
            this.ptr = fileCreateLocalFile(file.ptr, relpath);
            if(ptr==System.IntPtr.Zero)
            {
                throw new AFPException("Object Construction Failed");
            }
        }

        public int
        RemoveAllFilesInDir()
        {
            var retval = fileRemoveAllFilesInDir(ptr);
            return retval;
        }

        public LSFile(string filename)
        {
            ownsdata = true;
            this.ptr = stdFileCreate(filename);
            if(ptr==System.IntPtr.Zero)
            {
                throw new AFPException("Object Construction Failed");
            }
        }

        public static int
        FileCreateVerbose(string filename, DocOpenMode mode, LSFile file)
        {
            // Writes the new handle into file.ptr by reference and returns the status code, so
            // file must be an existing LSFile instance, and its ownsdata flag stays as it was.
            var retval = stdFileCreateVerbose(filename, mode, ref file.ptr);
            return retval;
        }


        /// <summary>
        /// Non-owning wrapper, used by FileIterator.GetNext for entries; disposing it never
        /// destroys the handle.
        /// </summary>
        internal LSFile(System.IntPtr p)
        {
            ownsdata = false;
            this.ptr = p;
        }
        internal LSFile(System.IntPtr p, bool ownsdata)
        {
            this.ownsdata = ownsdata;
            this.ptr = p;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        virtual protected void Dispose(bool disposing)
        {
            if(ownsdata && ptr!=System.IntPtr.Zero) {
                ownsdata = false;
                fileDestroy(ref ptr);
            }
        }

        ~LSFile()
        {
            Dispose(false);
        }

        public IEnumerator GetEnumerator()
        {
            // Each call builds a fresh enumerator with its own FileIterator, so a non-directory
            // throws AFPException here, when foreach starts, before any iteration.
            return new FileEnumerator(this);
        }

        public class FileEnumerator : IEnumerator
        {
            /// <summary>
            /// itr owns the native iterator for directory, and element holds the last entry
            /// returned, which Current exposes.
            /// </summary>
            private FileIterator itr;
            private LSFile element;
            private LSFile directory;

            public FileEnumerator(LSFile directory)
            {
                // Checking first means no native iterator is created for a non-directory.
                if(!directory.IsDirectory()) {
                    throw new AFPException("LSFile '" + directory.GetFileName()
                            + "' is not a directory");
                }
                this.directory = directory;
                this.itr = new FileIterator(this.directory);
            }

            public object Current
            {
                get {
                    // Before the first MoveNext this is null, and after MoveNext returns false on
                    // End it still holds the previous entry.
                    return element;
                }
            }

            public bool MoveNext()
            {
                // End is tested before GetNext, so an empty directory finishes without any GetNext
                // call.
                if (itr.End())
                    return false;

                element = itr.GetNext();

                // A zero handle from GetNext also ends the enumeration, even when End had not yet
                // reported the end.
                return (element != null && element.ptr != null && element.ptr != System.IntPtr.Zero);
            }

            public void Reset()
            {
                // FileIterator offers no restart, so Reset always throws; enumerating again needs
                // a new GetEnumerator call.
                throw new AFPException(
                        "FileIterator does not support Reset()");
            }
        }

    }
}
