/*
 * Extends BinaryReader so that 16-, 32- and 64-bit integer reads follow a byte order that can be
 * switched. Each overridden read checks EndianMode first. LittleEndian defers to the base reader,
 * and any other value builds the number from single bytes with the first byte most significant.
 * Reads not overridden here, such as ReadUInt32, keep the base reader's order. EndianMode can be
 * changed between reads on the same stream.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace Quabenor.DesktopSDK.PenData
{
    class EndianFileReader:BinaryReader
    {
        /// <summary>
        /// Byte order for every overridden read; only LittleEndian takes the base reader's path.
        /// </summary>
        private EndianMode endianMode;

        public EndianFileReader(Stream stream, Encoding encoding):
                base(stream, encoding)
        {
        }

        public EndianFileReader(Stream stream):
                base(stream)
        {
        }
        
        public EndianMode EndianMode {
        	get { return endianMode; }
        	set { this.endianMode = value; }
        }
        
        public override short ReadInt16()
        {
            if (EndianMode == EndianMode.LittleEndian) {
            	return base.ReadInt16();
            }
            
            // Construct the value from two bytes - top being the most significant byte
            short c1 = (short)this.ReadByte();
            short c2 = (short)this.ReadByte();
            // Bytes 0x12 0x34 give 0x1234; the cast back to short makes a first byte of 0x80 or
            // more negative, e.g. 0xFF 0xFE gives -2.
            short n = (short)((c1 << 8) + c2);
            return n;
        }
        
        // Overridden method to read in a big endian number
        public override ushort ReadUInt16()
        {
            if (EndianMode == EndianMode.LittleEndian) {
            	return base.ReadUInt16();
            }
            
            // ReadByte throws EndOfStreamException when the stream runs out, so a truncated value
            // fails instead of returning a partial number.
            ushort c1 = (ushort)this.ReadByte();
            ushort c2 = (ushort)this.ReadByte();
            ushort n = (ushort)((c1 << 8) + c2);
            return n;
        }

        // Overridden method to read in a big endian number
        public override Int32 ReadInt32()
        {
            if (EndianMode == EndianMode.LittleEndian) {
            	return base.ReadInt32();
            }

            // Construct the value from four byte - top being the most significant byte
            Int16 c1 = (Int16)this.ReadByte();
            Int16 c2 = (Int16)this.ReadByte();
            Int16 c3 = (Int16)this.ReadByte();
            Int16 c4 = (Int16)this.ReadByte();

            // Each byte is 0 to 255, so the shifted parts never overlap; a first byte of 0x80 or
            // more sets the sign bit, e.g. 0xFF 0xFF 0xFF 0xFE gives -2.
            Int32 n = (c1 << 24) + (c2 << 16) + (c3 << 8) + (c4 << 0);
            return n;
        }
        
        // Overridden method to read in a big endian number
        public override Int64 ReadInt64()
        {
            if (EndianMode == EndianMode.LittleEndian) {
            	return base.ReadInt64();
            }
            
            byte c1 = this.ReadByte();
            byte c2 = this.ReadByte();
            byte c3 = this.ReadByte();
            byte c4 = this.ReadByte();
            byte c5 = this.ReadByte();
            byte c6 = this.ReadByte();
            byte c7 = this.ReadByte();
            byte c8 = this.ReadByte();
            // Reversing puts the last byte read first, so BitConverter, which on a little-endian
            // host reads the lowest byte first, treats the first byte read as most significant.
            byte[] b8 = {c8, c7, c6, c5, c4, c3, c2, c1};
            Int64 n = BitConverter.ToInt64(b8, 0);
            return n;
            
        }
        
        // Overridden method to read in a big endian number
        public override UInt64 ReadUInt64()
        {
            if (EndianMode == EndianMode.LittleEndian) {
            	return base.ReadUInt64();
            }
            
            byte c1 = this.ReadByte();
            byte c2 = this.ReadByte();
            byte c3 = this.ReadByte();
            byte c4 = this.ReadByte();
            byte c5 = this.ReadByte();
            byte c6 = this.ReadByte();
            byte c7 = this.ReadByte();
            byte c8 = this.ReadByte();
            byte[] b8 = {c8, c7, c6, c5, c4, c3, c2, c1};
            UInt64 n = BitConverter.ToUInt64(b8, 0);
            return n;
        }
    }
}
