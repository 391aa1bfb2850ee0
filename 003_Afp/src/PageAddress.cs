using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Quabenor.DesktopSDK.AFP {
    public class Vertex {
        public const int Empty = 0;			// no coordinate values
        public const int Xy = 1;			// coordinate values, no fan, no data
        public const int Xyf = 2;			// coordinate values,  fan, no data
        public const int Xyfd = 3;			// coordinate values, fan, data
        public const int Xyt = 4;			// coordinate values, no fan, data, type extension
        public const int Xyft = 5;			// coordinate values,  fan, data, type extension
        public const int Xyfa = 6;			// coordinate values, fan, and corresponding abs coords
        public const int Xyfda = 7;			// coordinate values, fan and data, and abs coords
        public const int Xyfta = 8;			// coordinate values, fan, type ext. and abs coords
        public const int Xyfdo1 = 9;		// coordinate values, fan and data, and optional data
        public const int Xyfdo2 = 10;		// coordinate values, fan and data, and 2 optional data
        public const int Xyfdo3 = 11;		// coordinate values, fan and data, and 3 optional data
        public const int Xyftao1 = 12;		// coordinate values, fan, type extn, abs, optional data
        public const int Xyftao2 = 13;		// coordinate values, fan, type extn, abs, 2 optional data
        public const int Xyftao3 = 14;		// coordinate values, fan, type extn, abs, 3 optional data

        public Vertex() {

        }
    }

    /// <summary>
    /// Page Address class <p/>
    /// Immutable copy of the underlying PageAddress encoding.  Can be converted
    /// to a long for closer interoperation with the C API and for use
    /// in a PageAddressList.
    /// <p/>
    /// PageAddress is designed as a decimal address with the following base allocations:
    /// Base 1,000,000,000 - "Series"
    /// Base 100,000,000 - "Segment"
    /// Base 1,000,000 - "Shelf"
    /// Base 10,000 - "Book"
    /// Base 1,000 - "Page"
    /// <p/>
    /// In addition, Page 0 is reserved for Cover pages.
    /// <p/>
    /// PageAddress not are meant to function as computible AFD file references.  The
    /// conversion from PageAddress to AFD file name is a function that will depend upon the
    /// paper configuration of CDA.
    /// </summary>
    public class PageAddress {
        /// <summary>
        /// Bit layout: page in bits 0-11, book in 12-23, shelf in 24-39 (16 bits), segment in
        /// 40-51, and series in 52-63. The fields are contiguous and use all 64 bits.
        /// </summary>
        public const int SeriesBitpos = 52;
        public const int SegmentBitpos = 40;
        public const int ShelfBitpos = 24;
        public const int BookBitpos = 12;
        public const int PageBitpos = 0;

        /// <summary>
        /// 4095L &lt;&lt; 52 sets bit 63, so this long constant is negative. Mixing it with the
        /// ulong field needs an unchecked cast.
        /// </summary>
        public const long PaMaskGetseries = (4095L << SeriesBitpos);
        public const long PaMaskGetsegment = (4095L << SegmentBitpos);
        public const long PaMaskGetshelf = (65535L << ShelfBitpos);
        public const long PaMaskGetbook = (4095L << BookBitpos);
        /// <summary>
        /// To read a field, mask and then shift. For book 2 and page 5, pa is (2 &lt;&lt; 12) | 5 =
        /// 8197, and (8197 &amp; PaMaskGetbook) &gt;&gt; 12 gives 2.
        /// </summary>
        public const long PaMaskGetpage = (4095L << PageBitpos);

        /// <summary>
        /// The complement masks clear one field with AND before a new value is ORed into it.
        /// </summary>
        public const long PaMaskSetseries = ~PaMaskGetseries;
        public const long PaMaskSetsegment = ~PaMaskGetsegment;
        public const long PaMaskSethelf = ~PaMaskGetshelf;
        public const long PaMaskSetbook = ~PaMaskGetbook;
        public const long PaMaskSetpage = ~PaMaskGetpage;

        /// <summary>
        /// Passed as the permission argument of CheckPermission.
        /// </summary>
        public const int PermissionStream = 3;

        /// <summary>
        /// Public and writable. The operators below never change it and always return a new
        /// PageAddress.
        /// </summary>
        public ulong pageAddress;
        
        // bool paCheckPermission(unsigned long long iullPA, int ilPermission)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool paCheckPermission(ulong iullPA, int ilPermission);

        // int paSubtract(unsigned long long iullStopPA, unsigned long long iullStartPA)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern int paSubtract(ulong iullStopPA, ulong iullStartPA);

        // unsigned long long	paAdd(unsigned long long iullPA, int ilOffset)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern ulong paAdd(ulong iullPA, int ilOffset);

        // void paSerializePA(char * ozBuffer, unsigned long long iullPA)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        private static extern void paSerializePA(StringBuilder ozBuffer, ulong iullPA);

        // bool paDeserializePA(const char * izBuffer, unsigned long long* oullPA)
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",
            CharSet = CharSet.Ansi,
            SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool paDeserializePA(String izBuffer, out ulong oullPA);

        /// <summary>
        /// Initializes a new instance of the PageAddress class.
        /// </summary>
        public PageAddress(String pageAddress) {
            // Parse failure throws, and the rejected text goes into the message.
            if (!DeserializePA(pageAddress, out this.pageAddress)) {
                throw new AFPException("Invalid PageAddress " + pageAddress);
            }
        }

        /// <summary>
        /// Initializes a new instance of the PageAddress class.<p/>
        /// This constructor is required to wrap a pageaddress
        /// obtained from a PageAddressList.
        /// </summary>
        public PageAddress(ulong pageAddress) {
            // Any ulong is accepted here without validation.
            this.pageAddress = pageAddress;
        }

        /// <summary>
        /// Gets the Pageaddress pageaddress from the PageAddress instance.
        /// </summary>
        public static implicit operator ulong(PageAddress i) {
            // A null PageAddress throws NullReferenceException here.
            return i.pageAddress;
        }

        /// <summary>
        /// Adds an integer to a PageAddress.
        /// </summary>
        public static PageAddress operator +(PageAddress p, int i) {
            // The addition is done by native paAdd, not by C# integer arithmetic, so carries
            // between fields follow the native rules.
            return new PageAddress(Add(p.pageAddress, i));
        }

        /// <summary>
        /// Adds an integer to a PageAddress
        /// </summary>
        public static PageAddress operator +(int i, PageAddress p) {
            return new PageAddress(Add(p.pageAddress, i));
        }

        /// <summary>
        /// Subtracts a PageAddress from a PageAddress.
        /// </summary>
        public static int operator -(PageAddress p, PageAddress i) {
            // The order matters: the result counts pages from i to p, because the stop address is
            // passed first and the start address second.
            return Subtract(p.pageAddress, i.pageAddress);
        }

        /// <summary>
        /// Produces a string representation of the PageAddress.
        /// </summary>
        public override string ToString() {
            String bufout;
            SerializePA(out bufout, pageAddress);
            return bufout;
        }

        /// <summary>
        /// Checks whether a page address carries the given permission.
        /// </summary>
        public static bool CheckPermission(ulong pa, int permission) {
            bool ret = paCheckPermission(pa, permission);
            return ret;
        }

        /// <summary>
        /// Calculates the number of pages between two given PageAddress locations.
        /// </summary>
        public static int Subtract(ulong stoppa, ulong startpa) {
            int ret = paSubtract(stoppa, startpa);
            return ret;
        }

        /// <summary>
        /// Calculates a page address that is the specified number of pages
        /// away from a given page.
        /// </summary>
        public static ulong Add(ulong pa, int offset) {
            ulong ret = paAdd(pa, offset);
            return ret;
        }

        /// <summary>
        /// Converts a PageAddress object representation back into a
        /// string.  Can be used for debugging purposes.
        /// </summary>
        public static void SerializePA(out String buffer, ulong pa) {
            // paSerializePA is given no buffer length, so the 256-character capacity is all the
            // room it has. Keep it at least as large as the longest serialized address.
            StringBuilder buf = new StringBuilder(256);
            paSerializePA(buf, pa);
            buffer = buf.ToString();
        }
        /// <summary>
        /// Parses a string into a PageAddress
        /// </summary>
        public static bool DeserializePA(String buffer, out ulong pa) {
            bool ret = paDeserializePA(buffer, out pa);
            return ret;
        }
    }
}
