using System;

namespace Quabenor.DesktopSDK.PenComm
{
    /// <summary>
    /// PenId used to uniquely represent a pen by its 64-bit pen id
    /// </summary>
    public struct PenId
    {
        /// <summary>
        /// Holds the full 64-bit id, and the struct marshals like a ulong.
        /// </summary>
        private UInt64 _penId;

        /// <summary>
        /// Construct a PenId from a ulong
        /// </summary>
        public static explicit operator PenId(ulong i)
        {
            // Conversion from ulong is explicit so a plain number does not become an id by
            // accident.
            PenId penId;

            penId._penId = i;

            return penId;
        }

        /// <summary>
        /// Type conversion operator
        /// </summary>
        public static implicit operator ulong(PenId penId)
        {
            return penId._penId;
        }

        /// <summary>
        /// Equal test operator
        /// </summary>
        public static bool operator ==(PenId penId1, PenId penId2)
        {
            return (penId1._penId == penId2._penId);
        }

        /// <summary>
        /// Not equal test operator
        /// </summary>
        public static bool operator !=(PenId penId1, PenId penId2)
        {
            return (penId1._penId != penId2._penId);
        }

        /// <summary>
        /// Compares another Object to this type.  Returns true if the objects are equal, false otherwise.
        /// </summary>
        public override bool Equals(object obj)
        {
            // A boxed ulong with the same value is not equal; only a boxed PenId can be.
            if (!(obj is PenId))
            {
                return false;
            }

            return (this == (PenId) obj);
        }

        /// <summary>
        /// GetHashCode override
        /// </summary>
        public override int GetHashCode()
        {
            // UInt64 hashes by XOR of its two halves, so 0x1_0000_0001 and 0 both hash to 0.
            // Equality still tells them apart.
            return _penId.GetHashCode();
        }

        /// <summary>
        /// Construct a PenId with zero value (as though it were unititialized)
        /// </summary>
        public static PenId Zero()
        {
            PenId penId;

            penId._penId = 0;

            return penId;
        }

        /// <summary>
        /// Returns a string representation of this PenComm type.
        /// </summary>
        public override string ToString()
        {
            return _penId.ToString();
        }
    }
}
