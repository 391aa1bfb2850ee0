/*
 * Wraps one graphics element that lives in the native AFP document library and is reached only
 * through an unmanaged handle. Every getter and setter passes that handle to a matching native
 * function and returns its result unchanged. The one-argument internal constructor borrows a
 * handle. The copy constructor makes a new native copy that the wrapper owns. The ownership flag
 * decides whether Dispose or the finalizer destroys the native object. Text getters copy into
 * fixed 256-character buffers. GetData instead sizes its buffer from the element's reported data
 * size.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Quabenor.DesktopSDK.AFP
{
    /// <summary>
    /// The handle field ptr and the ownsdata flag are not declared here, so they come from
    /// AFPObject. Every member below assumes ptr still refers to a live native element, because
    /// none of them checks it before calling across.
    /// </summary>
    public class GfxElement : AFPObject, IDisposable
    {
        /// <summary>
        /// All imports share the same settings. CharSet.Ansi marshals strings through the ANSI code
        /// page, so characters outside it do not survive. SetLastError lets a caller read
        /// Marshal.GetLastWin32Error right after a failed call.
        /// </summary>
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi,SetLastError=true)]
        static extern IntPtr gfxeCreateCopy(IntPtr iptGfxElem);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern void gfxeDestroy(ref IntPtr iopptGfxElem);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern int gfxeGetMemSize(IntPtr iptGfxElem);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern int gfxeGetType(IntPtr iptGfxElem);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern long gfxeGetAreaId(IntPtr iptGfxElem);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern float gfxeGetX(IntPtr iptGfxElem);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern float gfxeGetY(IntPtr iptGfxElem);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern float gfxeGetWidth(IntPtr iptGfxElem);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern float gfxeGetHeight(IntPtr iptGfxElem);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern float gfxeGetAngle(IntPtr iptGfxElem);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern float gfxeGetMargin(IntPtr iptGfxElem);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern int gfxeGetImagePage(IntPtr iptGfxElem);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeGetImageFilename(IntPtr iptGfxElem, StringBuilder ozFilenameBuf,Int32 ilSizeBuf);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeGetFont(IntPtr iptGfxElem, StringBuilder ozFontBuf, Int32 lSizeBuf);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeGetFontEncoding(IntPtr iptGfxElem, StringBuilder ozFontBuf, Int32 lSizeBuf);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeGetText(IntPtr iptGfxElem, StringBuilder ozTextBuf, Int32 lSizeBuf);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern float gfxeGetFontSize(IntPtr iptGfxElem);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern float gfxeGetRed(IntPtr iptGfxElem);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern float gfxeGetGreen(IntPtr iptGfxElem);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern float gfxeGetBlue(IntPtr iptGfxElem);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern float gfxeGetCyan(IntPtr iptGfxElem);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern float gfxeGetMagenta(IntPtr iptGfxElem);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern float gfxeGetYellow(IntPtr iptGfxElem);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern float gfxeGetK(IntPtr iptGfxElem);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeGetScale(IntPtr iptGfxElem, StringBuilder ozScale, Int32 lSizeBuf);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern int gfxeGetScaleToAu(IntPtr iptGfxElem);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern int gfxeGetPage(IntPtr iptGfxElem);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern int gfxeGetCopy(IntPtr iptGfxElem);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern long gfxeGetSourceAreaId(IntPtr iptGfxElem);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeGetSourceAFD(IntPtr iptGfxElem, System.Text.StringBuilder ozFilenameBuf, Int32 lSizeBuf);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern float gfxeGetThickness(IntPtr iptGfxElem);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern int gfxeGetFill(IntPtr iptGfxElem);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern int gfxeGetMessageType(IntPtr iptGfxElem);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern int gfxeGetTranspose(IntPtr iptGfxElem);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeGetEncoding(IntPtr iptGfxElem, System.Text.StringBuilder ozEncoding, Int32 lSizeBuf);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern int gfxeGetDataSize(IntPtr iptGfxElem);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeGetData(IntPtr iptGfxElem, StringBuilder opData);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern int gfxeGetSize(IntPtr iptGfxElem);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern int gfxeGetActionAreaType(IntPtr iptGfxElem);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern int gfxeGetActionAreaValue(IntPtr iptGfxElem);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeSetAreaId(IntPtr iptGfxElem, long illRegionId);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeSetX(IntPtr iptGfxElem, float ifX);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeSetY(IntPtr iptGfxElem, float ifY);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeSetAngle(IntPtr iptGfxElem, float ifAngle);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeSetWidth(IntPtr iptGfxElem, float ifWidth);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeSetHeight(IntPtr iptGfxElem, float ifHeight);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeSetImagePage(IntPtr iptGfxElem, int ilSourcePage);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeSetImageFilename(IntPtr iptGfxElem, string izFilename);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeSetFont(IntPtr iptGfxElem, string izFont);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeSetFontEncoding(IntPtr iptGfxElem, string izFontEncoding);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeSetText(IntPtr iptGfxElem, string izText);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeSetFontSize(IntPtr iptGfxElem, float ifFontSize);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeSetRed(IntPtr iptGfxElem, float ifRed);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeSetGreen(IntPtr iptGfxElem, float ifGreen);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeSetBlue(IntPtr iptGfxElem, float ifBlue);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeSetCyan(IntPtr iptGfxElem, float ifC);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeSetMagenta(IntPtr iptGfxElem, float ifM);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeSetYellow(IntPtr iptGfxElem, float ifY);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeSetK(IntPtr iptGfxElem, float ifK);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeSetScale(IntPtr iptScaleElem, string izScale);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeSetPage(IntPtr iptGfxElem, int ilPage);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeSetCopy(IntPtr iptGfxElem, int ilCopy);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeSetSourceAreaId(IntPtr iptGfxElem, long illSourceRegionId);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeSetMargin(IntPtr iptGfxElem, float ifMargin);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeSetSourceAFD(IntPtr iptGfxElem, string izFilename);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeSetThickness(IntPtr iptGfxElem, float ifThickness);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeSetFill(IntPtr iptGfxElem, int ilFill);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeSetMessageType(IntPtr iptGfxElem, byte iubMessageType);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeSetTranspose(IntPtr iptGfxElem, int ilOrientation);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeSetEncoding(IntPtr iptGfxElem, string izEncoding);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeSetData(IntPtr iptGfxElem, out byte ipubData, int ilDataLen);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeSetSize(IntPtr iptGfxElem, byte iubSize);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeSetActionAreaType(IntPtr iptGfxElem, byte iubActionRegionType);
        [DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool gfxeSetActionAreaValue(IntPtr iptGfxElem, ushort iusActionRegionValue);

        /// <summary>
        /// All five sentinels have the same value, -1. A returned -1 cannot be told apart by
        /// comparing against one name or another; the meaning depends on which call produced it.
        /// </summary>
        public const int Error = -1;
        public const int NoArea = -1;
        public const int CurrentPage = -1;
        public const int CurrentCopy = -1;
        public const int Default = -1;

        /*     Fill Type           */
        public const int BoxNoFill = 50;      /*  BoxNoFill... Draw box with no fill             */
        public const int BoxFill = 51;        /*  BoxFill... Fill box with current color         */

        /*     Type of Margin           */
        public const int Horizontal = 52;     /*  Horizontal... Expands horizontally       */
        public const int Vertical = 53;       /*  Vertical...   Expands vertically         */

        /// <summary>
        /// Element-kind codes, numbered consecutively from 0. The entries without trailing
        /// comments, 10 to 13, continue the same sequence.
        /// </summary>
        public const int Graphics = 0;        /* Graphics Element. */
        public const int Text = 1;            /* Text Element.    */
        public const int Image = 2;           /* Image Element.  */
        public const int Box = 3;             /* Box Element.    */
        public const int Pidgetbox = 4;       /* Pidgetbox Element.   */
        public const int Rgbcolor = 5;        /* Rgb Color Element.  */
        public const int Cmykcolor = 6;       /* Cmyk Color Element.  */
        public const int Scale = 7;           /* Scale Element.  */
        public const int Drawingarea = 8;     /* Drawing Area Element.  */
        public const int Pattern = 9;         /* Pattern Element.  */
        public const int Pidget = 10;
        public const int Clearpattern = 11;
        public const int Dotcode = 12;
        public const int Actionarea = 13;

        /// <summary>
        /// Builds a one-line summary by making thirteen separate native calls in the order shown.
        /// The handle must still be valid, because each part is read live rather than from a cache.
        /// Numbers are appended with the current culture's formatting, so the float separators
        /// depend on the machine's locale.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Type=");
            sb.Append(this.GetTheType());
            sb.Append(" RegionType=");
            sb.Append(this.GetActionRegionType());
            sb.Append(" RegionValue=");
            sb.Append(this.GetActionRegionValue());
            sb.Append(" SourceRegionId=");
            sb.Append(this.GetSourceRegionId());
            sb.Append(" Angle=");
            sb.Append(this.GetAngle());
            sb.Append(" RegionId=");
            sb.Append(this.GetRegionId());
            sb.Append(" DataSize=");
            sb.Append(this.GetDataSize());
            sb.Append(" X=");
            sb.Append(this.GetX());
            sb.Append(" Y=");
            sb.Append(this.GetY());
            sb.Append(" Width=");
            sb.Append(this.GetWidth());
            sb.Append(" Height=");
            sb.Append(this.GetHeight());
            sb.Append(" Size=");
            sb.Append(this.GetSize());
            return sb.ToString();
        }

        /// <summary>
        /// Produces an independent native copy and marks it as owned, so disposing this wrapper
        /// frees only the copy and leaves the source element alone. Passing null fails when its ptr
        /// is read, before any native call is made.
        /// </summary>
        public GfxElement(GfxElement gfxelem)
        {
            ownsdata = true;
            ptr = gfxeCreateCopy((gfxelem).ptr);
            // A zero handle from the copy call is turned into an AFPException. A constructed
            // wrapper therefore never starts out holding a zero pointer.
            if (ptr == System.IntPtr.Zero) throw new AFPException("Object Construction Failed");
        }

        /// <summary>
        /// Frees the native element whether or not this wrapper owned it. ownsdata is cleared
        /// first, so a later Dispose call or the finalizer sees the flag off and does not destroy
        /// the handle again.
        /// </summary>
        public void Destroy()
        {
            ownsdata = false;
            // The handle is passed by reference, so the native function is able to overwrite the
            // managed field as well as free the object.
            gfxeDestroy(ref this.ptr);
        }
        /// <summary>
        /// Reports a size computed by the native library, as distinct from GetDataSize and GetSize,
        /// which read other fields.
        /// </summary>
        public int GetMemSize()
        {
            int res = gfxeGetMemSize(this.ptr);
            return res;
        }
        /// <summary>
        /// Returns the raw int kind code, which can be compared with the Graphics to Actionarea
        /// constants declared above.
        /// </summary>
        public int GetTheType()
        {
            int res = gfxeGetType(this.ptr);
            return res;
        }
        /// <summary>
        /// Region ids travel as long values in both directions, matching the long used by
        /// SetRegionId and the source-region pair.
        /// </summary>
        public long GetRegionId()
        {
            long res = gfxeGetAreaId(this.ptr);
            return res;
        }
        /// <summary>
        /// Position, size and angle are floats taken straight from the native element, with no unit
        /// conversion on this side.
        /// </summary>
        public float GetX()
        {
            float res = gfxeGetX(this.ptr);
            return res;
        }
        public float GetY()
        {
            float res = gfxeGetY(this.ptr);
            return res;
        }
        public float GetWidth()
        {
            float res = gfxeGetWidth(this.ptr);
            return res;
        }
        public float GetHeight()
        {
            float res = gfxeGetHeight(this.ptr);
            return res;
        }
        public float GetAngle()
        {
            float res = gfxeGetAngle(this.ptr);
            return res;
        }
        public float GetMargin()
        {
            float res = gfxeGetMargin(this.ptr);
            return res;
        }
        /// <summary>
        /// The image page is a plain int, settable through SetImagePage. It is separate from the
        /// element's own page read by GetPage.
        /// </summary>
        public int GetImagePage()
        {
            int res = gfxeGetImagePage(this.ptr);
            return res;
        }
        /// <summary>
        /// The out string is assigned from the buffer whatever the native call returned, so check
        /// the bool before trusting the text.
        /// </summary>
        public bool GetImageFilename(out string filenamebuf)
        {
            // The capacity of 256 is both the builder's size and the limit announced to the native
            // call. A name longer than that cannot come back whole through this method.
            StringBuilder filenamebuf_sb = new StringBuilder(256);
            bool res = gfxeGetImageFilename(this.ptr, filenamebuf_sb, 256);
            filenamebuf = filenamebuf_sb.ToString();
            return res;
        }
        /// <summary>
        /// Follows the same 256-character buffer pattern as GetImageFilename, with the result
        /// assigned even when the call reports false.
        /// </summary>
        public bool GetFont(out string fontbuf)
        {
            StringBuilder fontbuf_sb = new StringBuilder(256);
            bool res = gfxeGetFont(this.ptr, fontbuf_sb, 256);
            fontbuf = fontbuf_sb.ToString();
            return res;
        }
        /// <summary>
        /// The font encoding is read through the same fixed 256-character buffer. It is a separate
        /// native field from the one read by GetEncoding further down.
        /// </summary>
        public bool GetFontEncoding(out string fontbuf)
        {
            StringBuilder fontbuf_sb = new StringBuilder(256);
            bool res = gfxeGetFontEncoding(this.ptr, fontbuf_sb, 256);
            fontbuf = fontbuf_sb.ToString();
            return res;
        }
        /// <summary>
        /// Element text is capped by the same 256-character buffer. Longer text needs GetData or
        /// another route, because this method never grows the buffer.
        /// </summary>
        public bool GetText(out string textbuf)
        {
            StringBuilder textbuf_sb = new StringBuilder(256);
            bool res = gfxeGetText(this.ptr, textbuf_sb, 256);
            textbuf = textbuf_sb.ToString();
            return res;
        }
        public float GetFontSize()
        {
            float res = gfxeGetFontSize(this.ptr);
            return res;
        }
        /// <summary>
        /// The RGB channels and the CMYK channels below are separate native fields, and reading one
        /// set does not convert from the other. Any allowed range of values is enforced, if at all,
        /// on the native side.
        /// </summary>
        public float GetRed()
        {
            float res = gfxeGetRed(this.ptr);
            return res;
        }
        public float GetGreen()
        {
            float res = gfxeGetGreen(this.ptr);
            return res;
        }
        public float GetBlue()
        {
            float res = gfxeGetBlue(this.ptr);
            return res;
        }
        public float GetCyan()
        {
            float res = gfxeGetCyan(this.ptr);
            return res;
        }
        public float GetMagenta()
        {
            float res = gfxeGetMagenta(this.ptr);
            return res;
        }
        public float GetYellow()
        {
            float res = gfxeGetYellow(this.ptr);
            return res;
        }
        public float GetK()
        {
            float res = gfxeGetK(this.ptr);
            return res;
        }
        /// <summary>
        /// The scale comes back as a string. GetScaleToAu returns a separate int value from its own
        /// native call.
        /// </summary>
        public bool GetScale(out string scale)
        {
            StringBuilder scale_sb = new StringBuilder(256);
            bool res = gfxeGetScale(this.ptr, scale_sb, 256);
            scale = scale_sb.ToString();
            return res;
        }
        public int GetScaleToAu()
        {
            int res = gfxeGetScaleToAu(this.ptr);
            return res;
        }
        /// <summary>
        /// Page and copy numbers are ints. The CurrentPage and CurrentCopy constants share the
        /// value -1 with Error.
        /// </summary>
        public int GetPage()
        {
            int res = gfxeGetPage(this.ptr);
            return res;
        }
        public int GetCopy()
        {
            int res = gfxeGetCopy(this.ptr);
            return res;
        }
        public long GetSourceRegionId()
        {
            long res = gfxeGetSourceAreaId(this.ptr);
            return res;
        }
        /// <summary>
        /// Reads the source file name through the same fixed 256-character buffer as the other
        /// string getters.
        /// </summary>
        public bool GetSourceAFD(out string filenamebuf)
        {
            StringBuilder filenamebuf_sb = new StringBuilder(256);
            bool res = gfxeGetSourceAFD(this.ptr, filenamebuf_sb, 256);
            filenamebuf = filenamebuf_sb.ToString();
            return res;
        }

        public float GetThickness()
        {
            float res = gfxeGetThickness(this.ptr);
            return res;
        }

        /// <summary>
        /// The returned int can be compared with BoxNoFill and BoxFill.
        /// </summary>
        public int GetFill()
        {
            int res = gfxeGetFill(this.ptr);
            return res;
        }
        public int GetMessageType()
        {
            // C interface returns an integer value.
            int res = gfxeGetMessageType(this.ptr);
            return res;
        }
        /// <summary>
        /// The transpose value is an int that is set through SetTranspose's orientation argument.
        /// </summary>
        public int GetTranspose()
        {
            int res = gfxeGetTranspose(this.ptr);
            return res;
        }
        /// <summary>
        /// The encoding string uses the fixed 256-character buffer, and the out value is set even
        /// on failure.
        /// </summary>
        public bool GetEncoding(out string encoding)
        {
            StringBuilder encoding_sb = new StringBuilder(256);
            bool res = gfxeGetEncoding(this.ptr, encoding_sb, 256);
            encoding = encoding_sb.ToString();
            return res;
        }
        /// <summary>
        /// The size reported here is also used by GetData to size its buffer, so the two calls must
        /// agree for a data read to fit.
        /// </summary>
        public int GetDataSize()
        {
            int res = gfxeGetDataSize(this.ptr);
            return res;
        }
        /// <summary>
        /// Two native calls are made in sequence: one to learn the size and one to copy the data.
        /// If the element's data changed between them, the buffer would no longer match.
        /// </summary>
        public bool GetData(out string data)
        {
            // One slot beyond the reported size is reserved. For example, a reported size of 10
            // gives a builder capacity of 11, and the native call writes into it with no length
            // argument.
            StringBuilder data_sb = new StringBuilder(gfxeGetDataSize(this.ptr) + 1);
            bool res = gfxeGetData(this.ptr, data_sb);
            data=data_sb.ToString();
            return res;
        }
        /// <summary>
        /// This size is read as an int but set as a byte through SetSize, so only 0 to 255 can be
        /// written back.
        /// </summary>
        public int GetSize()
        {
            int res = gfxeGetSize(this.ptr);
            return res;
        }
        /// <summary>
        /// The action-region type is read as an int but set as a byte. Values above 255 reported by
        /// the native side cannot be round-tripped through SetActionRegionType.
        /// </summary>
        public int GetActionRegionType()
        {
            int res = gfxeGetActionAreaType(this.ptr);
            return res;
        }
        /// <summary>
        /// The action-region value is read as an int but set as a ushort, which limits what can be
        /// written back to 0 to 65535.
        /// </summary>
        public int GetActionRegionValue()
        {
            int res = gfxeGetActionAreaValue(this.ptr);
            return res;
        }
        /// <summary>
        /// Each setter returns the native success flag untouched. A false result leaves the managed
        /// side unchanged, because no value is cached here.
        /// </summary>
        public bool SetRegionId(long regionid)
        {
            bool res = gfxeSetAreaId(this.ptr, regionid);
            return res;
        }
        /// <summary>
        /// Coordinates and sizes are passed as floats without validation. Range checks, if any,
        /// happen in the native library.
        /// </summary>
        public bool SetX(float x)
        {
            bool res = gfxeSetX(this.ptr, x);
            return res;
        }
        public bool SetY(float y)
        {
            bool res = gfxeSetY(this.ptr, y);
            return res;
        }
        public bool SetAngle(float angle)
        {
            bool res = gfxeSetAngle(this.ptr, angle);
            return res;
        }
        public bool SetWidth(float width)
        {
            bool res = gfxeSetWidth(this.ptr, width);
            return res;
        }
        public bool SetHeight(float height)
        {
            bool res = gfxeSetHeight(this.ptr, height);
            return res;
        }
        public bool SetImagePage(int sourcepage)
        {
            bool res = gfxeSetImagePage(this.ptr, sourcepage);
            return res;
        }
        /// <summary>
        /// The file name is marshalled as an ANSI string for the duration of the call only. The
        /// wrapper keeps no reference to it afterwards.
        /// </summary>
        public bool SetImageFilename(string filename)
        {
            bool res = gfxeSetImageFilename(this.ptr, filename);
            return res;
        }
        public bool SetFont(string font)
        {
            bool res = gfxeSetFont(this.ptr, font);
            return res;
        }
        public bool SetFontEncoding(string fontencoding)
        {
            bool res = gfxeSetFontEncoding(this.ptr, fontencoding);
            return res;
        }
        public bool SetText(string text)
        {
            bool res = gfxeSetText(this.ptr, text);
            return res;
        }
        public bool SetFontSize(float fontsize)
        {
            bool res = gfxeSetFontSize(this.ptr, fontsize);
            return res;
        }
        /// <summary>
        /// Colour setters send one channel per call, so setting a full RGB or CMYK colour takes
        /// three or four calls. Each call can fail on its own.
        /// </summary>
        public bool SetRed(float red)
        {
            bool res = gfxeSetRed(this.ptr, red);
            return res;
        }
        public bool SetGreen(float green)
        {
            bool res = gfxeSetGreen(this.ptr, green);
            return res;
        }
        public bool SetBlue(float blue)
        {
            bool res = gfxeSetBlue(this.ptr, blue);
            return res;
        }
        public bool SetCyan(float c)
        {
            bool res = gfxeSetCyan(this.ptr, c);
            return res;
        }
        public bool SetMagenta(float m)
        {
            bool res = gfxeSetMagenta(this.ptr, m);
            return res;
        }
        public bool SetYellow(float y)
        {
            bool res = gfxeSetYellow(this.ptr, y);
            return res;
        }
        public bool SetK(float k)
        {
            bool res = gfxeSetK(this.ptr, k);
            return res;
        }
        /// <summary>
        /// The scale is sent as a string, mirroring GetScale, which returns a string through a
        /// buffer.
        /// </summary>
        public bool SetScale(string scale)
        {
            bool res = gfxeSetScale(this.ptr, scale);
            return res;
        }
        /// <summary>
        /// Page and copy are sent as plain ints. The CurrentPage and CurrentCopy constants, both
        /// -1, fit this parameter type.
        /// </summary>
        public bool SetPage(int page)
        {
            bool res = gfxeSetPage(this.ptr, page);
            return res;
        }
        public bool SetCopy(int copy)
        {
            bool res = gfxeSetCopy(this.ptr, copy);
            return res;
        }
        public bool SetSourceRegionId(long sourceregionid)
        {
            bool res = gfxeSetSourceAreaId(this.ptr, sourceregionid);
            return res;
        }
        public bool SetMargin(float margin)
        {
            bool res = gfxeSetMargin(this.ptr, margin);
            return res;
        }
        public bool SetSourceAFD(string filename)
        {
            bool res = gfxeSetSourceAFD(this.ptr, filename);
            return res;
        }
        public bool SetThickness(float thickness)
        {
            bool res = gfxeSetThickness(this.ptr, thickness);
            return res;
        }
        /// <summary>
        /// The fill argument is an int, so BoxNoFill or BoxFill can be passed directly.
        /// </summary>
        public bool SetFill(int fill)
        {
            bool res = gfxeSetFill(this.ptr, fill);
            return res;
        }
        /// <summary>
        /// The byte parameter caps the message type at 255 before the call reaches native code.
        /// </summary>
        public bool SetMessageType(byte messagetype)
        {
            bool res = gfxeSetMessageType(this.ptr, messagetype);
            return res;
        }
        public bool SetTranspose(int orientation)
        {
            bool res = gfxeSetTranspose(this.ptr, orientation);
            return res;
        }
        public bool SetEncoding(string encoding)
        {
            bool res = gfxeSetEncoding(this.ptr, encoding);
            return res;
        }
        public bool SetData(out byte data, int datalen)
        {
            bool res = gfxeSetData(this.ptr, out data, datalen);
            return res;
        }
        /// <summary>
        /// The size is narrowed to a byte here, while GetSize reports an int.
        /// </summary>
        public bool SetSize(byte size)
        {
            bool res = gfxeSetSize(this.ptr, size);
            return res;
        }
        /// <summary>
        /// The action-region type is narrowed to a byte, so callers holding an int from
        /// GetActionRegionType must cast it before setting it back.
        /// </summary>
        public bool SetActionRegionType(byte actionregiontype)
        {
            bool res = gfxeSetActionAreaType(this.ptr, actionregiontype);
            return res;
        }
        /// <summary>
        /// The ushort parameter caps the action-region value at 65535.
        /// </summary>
        public bool SetActionRegionValue(ushort actionregionvalue)
        {
            bool res = gfxeSetActionAreaValue(this.ptr, actionregionvalue);
            return res;
        }

        /// <summary>
        /// Wraps a handle owned elsewhere. This wrapper never destroys it on Dispose or in the
        /// finalizer, so the native object must outlive any use of this wrapper.
        /// </summary>
        internal GfxElement(IntPtr p)
        {
            ownsdata = false;
            ptr = p;
        }
        /// <summary>
        /// Lets internal callers choose ownership. When the flag is true, the wrapper takes over
        /// freeing the native element.
        /// </summary>
        internal GfxElement(IntPtr p, bool ownsdata)
        {
            this.ownsdata = ownsdata;
            ptr = p;
        }

        /// <summary>
        /// Frees an owned handle at once and then removes the object from the finalization queue,
        /// so the finalizer does not run again for the same instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Destroys only when the wrapper owns the element and the handle is non-zero. Borrowed
        /// handles and already-released ones are left untouched.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if ((this.ownsdata == true) && (this.ptr != System.IntPtr.Zero))
            {
                // The flag is cleared before the native call, so a second Dispose or a later
                // finalizer finds it off and skips the destroy.
                this.ownsdata = false;
                GfxElement.gfxeDestroy(ref this.ptr);
            }
        }
        /// <summary>
        /// Runs only when Dispose was never called. It releases an owned handle through the same
        /// guarded path that Dispose uses.
        /// </summary>
        ~GfxElement()
        {
            this.Dispose(false);
        }
    }
}
