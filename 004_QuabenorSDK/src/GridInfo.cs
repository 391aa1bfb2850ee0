/*
 * Loads a notebook grid file, named by the caller, from the notebook's grids folder and exposes
 * its header and a table of per-cell time values. The constructor reads the whole file at once
 * through an LSFile, an InputStream wrapped in ContainerStream, and a little-endian
 * EndianFileReader. Any failure surfaces as an exception from the constructor. The header holds a
 * magic number, version, flags, page address, page and cell sizes, creation time and cell time
 * base, followed by one Int32 per cell in row-major order.
 */
using System;
using System.IO;
using Quabenor.DesktopSDK.AFP;

namespace Quabenor.DesktopSDK.PenData
{
    public class GridInfo 
    {
        /// <summary>
        /// Two reserved cell values at the bottom of the Int32 range, distinct from each other.
        /// </summary>
        public const int UNWRITTEN_GRID = Int32.MinValue;
        public const int CLEARED_GRID = Int32.MinValue + 1;
        /// <summary>
        /// The first UInt16 of a valid grid file, read little-endian.
        /// </summary>
        public const int GRID_FILE_MAGIC = 0xCE11;

        private string fileName;

        private NotebookInfo notebook;

        private UInt16 headerMagic;
        private byte headerVersion;
        private byte headerFlags;
        private UInt64 pageAddress;
        private int pageHeight;
        private int pageWidth;
        private Int16 cellHeight;
        private Int16 cellWidth;
        private Int64 creationTime;
        private Int16 cellTimeBase;
        private int rows;
        private int columns;
        /// <summary>
        /// rows by columns cell values, indexed [row, column]; the Times property returns this
        /// array itself.
        /// </summary>
        private int[,] times;

        public string FileName {
            get {
                return fileName;
            }
        }

        public UInt16 HeaderMagic
        {
            get
            {
                return headerMagic;
            }
        }

        public byte HeaderVersion
        {
            get
            {
                return headerVersion;
            }
        }

        public byte HeaderFlags
        {
            get
            {
                return headerFlags;
            }
        }

        public UInt64 PageAddress
        {
            get
            {
                return pageAddress;
            }
        }

        public int PageHeight
        {
            get
            {
                return pageHeight;
            }
        }

        public int PageWidth
        {
            get
            {
                return pageWidth;
            }
        }

        public Int16 CellHeight
        {
            get
            {
                return cellHeight;
            }
        }

        public Int16 CellWidth {
            get {
                return cellWidth;
            }
        }

        public Int64 CreationTime {
            get {
                return creationTime;
            }
        }

        public Int16 CellTimeBase {
            get {
                return cellTimeBase;
            }
        }

        public int Rows {
            get {
                return rows;
            }
        }

        public int Columns {
            get {
                return columns;
            }
        }

        public int[,] Times {
            get {
                return times;
            }
        }

        public NotebookInfo Notebook {
            get {
                return notebook;
            }
        }

        /// <summary>
        /// FileContext and Path both come from the notebook and are null without one; ReadGridData
        /// opens the file with them.
        /// </summary>
        public AFFileContext FileContext {
            get {
                return notebook != null ? notebook.FileContext : null;
            }
        }

        public string Path {
            get {
                // Example: a notebook path "nb" and file name "g1" give "nb/grids/g1".
                return notebook != null ? notebook.Path + "/grids/" + fileName : null;
            }
        }

        public GridInfo(string gridFileName, NotebookInfo notebook) {
            fileName = gridFileName;
            this.notebook = notebook;

            ReadGridData();
        }

        private void ReadGridData()
        {
            // A missing file is rejected before any reading starts.
            LSFile gridfile = new LSFile(FileContext, Path);
            if (!gridfile.Exists())
            {
                throw new Exception("Invalid grid file: " + Path);
            }

            InputStream stream =  new InputStream(gridfile);
            ContainerStream containerstream = new ContainerStream(stream);
            EndianFileReader file = new EndianFileReader(containerstream);
            file.EndianMode = EndianMode.LittleEndian;
            // Read magic number
            headerMagic = file.ReadUInt16();
            // The reader is closed before each validation exception is thrown.
            if (headerMagic != GRID_FILE_MAGIC)
            {
                file.Close();
                throw new Exception("Invalid headerMagic number " + headerMagic + " in header of grid file: " + FileName);
            }

            headerVersion = file.ReadByte();
            headerFlags = file.ReadByte();
            pageAddress = file.ReadUInt64();
            pageWidth = file.ReadInt32();
            pageHeight = file.ReadInt32();
            cellWidth = file.ReadInt16();
            cellHeight = file.ReadInt16();
            // Only negative sizes are rejected; a zero cell width or height reaches the divisions
            // below and throws DivideByZeroException.
            if (pageWidth < 0 || pageHeight < 0 || cellWidth < 0 || cellHeight < 0)
            {
                file.Close();
                throw new Exception(string.Format("Invalid dimension specified: (W={0:d} H={1:d}, CW={2:d} CH={3:d} )", pageWidth, pageHeight, cellWidth, cellHeight));
            }
            creationTime = file.ReadInt64();
            cellTimeBase = file.ReadInt16();
            // Rounds up so a partial cell at the edge still gets its own row or column. Example:
            // pageHeight 1000 with cellHeight 300 gives (1000+299)/300 = 4 rows.
            rows = (pageHeight + cellHeight - 1) / cellHeight;
            columns = (pageWidth + cellWidth - 1) / cellWidth;
            times = new int[rows, columns];

            // Cell values follow the header as Int32s, row by row with the column varying fastest,
            // so the file must hold rows*columns of them.
            for (int r = 0; r < rows; ++r)
                for (int c = 0; c < columns; ++c)
                    times[r, c] = file.ReadInt32();

            file.Close();
        } // ReadGridData
    }
}
