using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using Quabenor.DesktopSDK.AFP;
using Xunit;
using static Quabenor.DesktopSDK.Tests.Afp.DocumentTests;

namespace Quabenor.DesktopSDK.Tests.Afp
{
    public class FileTests
    {
        static byte[] Bytes(string s) => Encoding.ASCII.GetBytes(s);

        [Theory]
        [InlineData(DocMountType.DocMountDir)]
        [InlineData(DocMountType.DocMountZip)]
        public void FilesOfADocumentAreWrittenAppendedListedAndRemoved(DocMountType mount)
        {
            // The file on disk is the source for both added entries, so each should read back as
            // "from disk".
            string path = Temp("files.afd"), disk = Temp("source.txt");
            File.WriteAllText(disk, "from disk");
            var doc = LSDocument.CreateNewDoc(path, mount);
            Assert.Equal(0, doc.AddUserData("a/one.txt", new LSFile(disk)));
            Assert.Equal(0, doc.AddLayoutResource("logo.png", new LSFile(disk)));
            var two = new LSFile(doc, "a/two.txt");
            using (var o = new OutputStream(two)) o.Write(Bytes("two"), 3);
            // The first stream is disposed before the append stream opens, so the file reads back
            // as "two" followed by "+more", i.e. "two+more".
            using (var o = OutputStream.OpenOutputStreamAppend(two)) o.Write(Bytes("+more"), 5);
            Assert.Equal(0, doc.SaveAndClose());

            var fc = new AFFileContext(path, mount, DocOpenMode.DocOpenReadWrite);
            var folder = new LSFile(fc, "userdata/a");
            Assert.True(folder.IsDirectory());
            var names = new List<string>();
            // The folder enumerates its entries in name order, one.txt before two.txt.
            foreach (LSFile f in folder) names.Add(f.GetFileName());
            Assert.Equal(new[] { "one.txt", "two.txt" }, names);
            Assert.Equal("two+more", Read(new InputStream(new LSFile(folder, "two.txt"))));
            Assert.Equal("from disk", Read(new InputStream(fc, "resources/logo.png")));

            var copy = new LSFile(fc, "copy.txt");
            Assert.Equal(0, copy.Move(new LSFile(folder, "one.txt")));
            Assert.Equal("copy.txt", copy.GetFileName());
            // Deletes the folder together with two.txt. The moved file survives because it no
            // longer lives under the folder.
            Assert.Equal(0, folder.RemoveRecursive());
            Assert.False(new LSFile(fc, "userdata/a/two.txt").Exists());
            // The read-write context is closed before the same path is opened again read-only.
            fc.CloseContext();
            Assert.Equal("from disk", Read(new InputStream(new AFFileContext(path, mount, DocOpenMode.DocOpenRead), "copy.txt")));
        }

        [Theory]
        [InlineData(DocMountType.DocMountDir)]
        [InlineData(DocMountType.DocMountZip)]
        public void ListedFilesOutliveTheFolderThatListedThem(DocMountType mount)
        {
            var fc = new AFFileContext(Temp("list.afd"), mount);
            Write(fc, "d/one.txt", "1");
            Write(fc, "d/two.txt", "2");
            var kept = new List<LSFile>();
            // ListBothWays is NoInlining, so no local here still references the folder LSFiles.
            // The collection and finalizer wait below then show that listed files and the iterator
            // don't depend on the folder object staying alive.
            FileIterator it = ListBothWays(fc, kept);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // The iterator has not advanced yet, so it yields the first entry, d/one.txt.
            kept.Add(it.GetNext());
            Assert.Equal(new[] { "d/one.txt", "d/two.txt", "d/one.txt" }, kept.Select(f => f.GetPath()));
            fc.CloseContext();
        }

        // Lists folder d through the LSFile enumerator into kept, and starts an iterator over d; once this
        // returns, nothing holds either folder LSFile.
        [MethodImpl(MethodImplOptions.NoInlining)]
        static FileIterator ListBothWays(AFFileContext fc, List<LSFile> kept)
        {
            foreach (LSFile f in new LSFile(fc, "d")) kept.Add(f);
            return new FileIterator(new LSFile(fc, "d"));
        }

        [Fact]
        public void DiskFilesAndCallbackStreamsCarryTheBytes()
        {
            string path = Temp("out/disk.txt");
            using (var o = new OutputStream(path)) o.Write(Bytes("abc"), 3);
            using (var o = OutputStream.OpenOutputStreamAppend(new LSFile(path))) o.Write(Bytes("def"), 3);
            Assert.Equal("abcdef", Read(new InputStream(path)));
            var readOnly = new LSFile(Temp("x"));
            // Opens the file read-only, so the Remove below must fail with IllegalMode rather than
            // delete it.
            Assert.Equal(0, LSFile.FileCreateVerbose(path, DocOpenMode.DocOpenRead, readOnly));
            Assert.Equal(LScommon.IllegalMode, readOnly.Remove());

            var written = new MemoryStream();
            bool closed = false;
            // The write callback copies exactly size bytes out of the native buffer and reports
            // size as written. The close callback only records that it ran.
            var cb = new OutputStream((buf, size, h) => { var b = new byte[size]; Marshal.Copy(buf, b, 0, size); written.Write(b, 0, size); return size; }, IntPtr.Zero, (ref IntPtr p) => closed = true);
            var info = new DocumentInfo();
            info.SetTitle("Called back");
            Assert.Equal(0, info.Save(cb));
            byte[] binary = { 7, 0, 200 };
            Assert.Equal(0, cb.Write(binary, binary.Length));
            cb.Close();
            Assert.True(closed);
            Assert.Contains("title\tCalled back", Encoding.ASCII.GetString(written.ToArray()));
            // The bytes 0 and 200 arrive unchanged as the last three bytes after the text.
            Assert.Equal(binary, written.ToArray().Skip((int)written.Length - 3));
            var back = new byte[8];
            // The read callback delivers 3 bytes although 8 were asked for, so n is 3 and only
            // back[0..3] is compared.
            int n = new InputStream((buf, size, h) => { Marshal.Copy(binary, 0, buf, binary.Length); return binary.Length; }, IntPtr.Zero, null).Read(back, back.Length);
            Assert.Equal(binary, back.Take(n));
            Assert.Throws<AFPException>(() => new InputStream(Temp("missing.txt")));
        }

        [Fact]
        public void StringListKeepsAddedStringsInFrontAndAppendedOnesBehind()
        {
            var list = new StringList();
            list.ListAppend("b");
            list.ListAppend("c");
            // ListAdd inserts at the front and ListAppend at the back, so the list is a, b, c.
            // Removing c once succeeds, and the second removal gives NotFound.
            list.ListAdd("a");
            Assert.Equal(0, list.ListRemove("c"));
            Assert.Equal(LScommon.NotFound, list.ListRemove("c"));
            var it = new StringListIterator(list);
            var items = new List<string>();
            while (!it.ListIterEnd()) items.Add(it.ListIterNext());
            Assert.Equal(new[] { "a", "b" }, items);
        }
    }
}
