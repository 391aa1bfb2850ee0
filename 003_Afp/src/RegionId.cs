/*
 * Packs a region's id, instance id, z-order and two flags into the single 64-bit value kept by
 * ItemId, so one long can be handed to the native collection and turned back into a RegionId from
 * the shape id the region enumerator returns.
 */
using System;
using System.Text;

namespace Quabenor.DesktopSDK.AFP {
    public class RegionId : ItemId {
        /// <summary>
        /// Bit layout: Id in bits 8-23, InstanceId in bits 24-39, ZOrder from ItemId in bits 48-62,
        /// StoreStrokes in bit 7 and Occlusive in bit 1, so no two fields overlap and each setter
        /// changes only its own bits.
        /// </summary>
        private const int InstanceBit = 24;
        private const long InstanceMask = (size16<<InstanceBit);
        private const int IdBit = 8;
        private const long IdMask = (size16<<IdBit);
        private const int StoreStrokesBit = 7;
        private const long StoreStrokesMask = (size1 << StoreStrokesBit);
        private const int OcclusiveBit = 1;
        private const long OcclusiveMask = (size1 << OcclusiveBit);

        public RegionId(long id) {
            longId = id;
        }

        /// <summary>
        /// Starts from a zero id, so each setter ORs in its field; id 5, instance 2, z-order 1,
        /// occlusive and no stroke storing give 0x0001000002000502.
        /// </summary>
        public RegionId(ushort id, ushort instanceid, ushort zorder, bool occlusive, bool storestrokes) {
            Id = id;
            InstanceId = instanceid;
            ZOrder = zorder;
            Occlusive = occlusive;
            StoreStrokes = storestrokes;
        }

        public RegionId(ushort id, ushort instanceid, ushort zorder) {
            Id = id;
            InstanceId = instanceid;
            ZOrder = zorder;
            // Defaults to occlusive with stroke storing cleared.
            Occlusive = true;
            StoreStrokes = false;
        }

        public ushort Id {
            get { return (ushort)((longId & IdMask) >> IdBit); }
            // Clears the field's bits, then shifts and masks the new value so it cannot spill into
            // a neighbouring field.
            set { longId = (longId & ~IdMask) | (((long)value << IdBit) & IdMask); }
        }
        public ushort InstanceId {
            get { return (ushort)((longId & InstanceMask) >> InstanceBit); }
            set { longId = (longId & ~InstanceMask) | (((long)value << InstanceBit) & InstanceMask); }
        }
        public bool Occlusive {
            get { bool val = !(((longId & OcclusiveMask) >> OcclusiveBit) == 0); return val; }
            set { if (value == true) longId = longId | OcclusiveMask; else longId = longId & ~OcclusiveMask; }
        }
        public bool StoreStrokes {
            get { bool val = !(((longId & StoreStrokesMask) >> StoreStrokesBit) == 0); return val; }
            set { if (value == true) longId = longId | StoreStrokesMask; else longId = longId & ~StoreStrokesMask; }
        }

        /// <summary> Utility to convert a RegionId to a string. </summary>
        /// <returns> A string with a nice representation of the RegionId. </returns>
        public override String ToString() {
            StringBuilder strb = new StringBuilder();
            strb.Append("Id = ");
            strb.Append(Id);
            strb.Append(" AppId = ");
            strb.Append(InstanceId);
            strb.Append(" Flags =");
            if (Occlusive == true)
                strb.Append(" Occ");
            if (StoreStrokes == true)
                strb.Append(" Store");
            strb.Append(" Z-Order=");
            strb.Append(ZOrder);
            return strb.ToString();

        }
    }
}
