using System;
using System.Text;

namespace Quabenor.DesktopSDK.AFP {

    /// <summary> Base class for all AFP item ids including stroke ids, point ids, region ids, etc. </summary>
    public class ItemId {
        internal const long size1 = 1;
        internal const long size15 = 32767;
        internal const long size16 = 65535;
        private const int zOrderBit = 48;
        /// <summary>
        /// The mask covers bits 48 to 62 (15 bits) and leaves the sign bit 63 out of the Z-order
        /// field.
        /// </summary>
        private const long zOrderMask = (size15 << zOrderBit);

        private long id;
        
        public long longId {
            get { return id; }
            set { id = value; }
           }

        public static implicit operator long(ItemId i) {
            return i.longId;
        }

        public ItemId() {
        }

        public ItemId(long id) {
            longId = id;
        }

        public ushort ZOrder {
            get { return (ushort)((longId & zOrderMask) >> zOrderBit); }
            // Clears the field, then writes the shifted value. Masking after the shift drops bit
            // 15 of the ushort, so storing 40000 reads back as 7232 (40000 & 32767).
            set { longId = (longId & ~zOrderMask) | (((long)value << zOrderBit) & zOrderMask); }
        }


        /// <summary> Utility to convert an ItemId to a string. </summary>
        /// <returns> A string with a nice representation of the ItemId. </returns>
        public override String ToString() {
            StringBuilder strb = new StringBuilder();
            strb.Append(" Z-Order=");
            strb.Append(ZOrder);
            return strb.ToString();
        }
    }
}
