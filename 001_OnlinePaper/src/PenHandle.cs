using System;

namespace Quabenor.DesktopSDK.PenComm
{
    /// <summary>
    /// PenHandle used to uniquely represent an attached pen
    /// </summary>
    public struct PenHandle
    {
        /// <summary>
        /// A struct with a single Int32 field, so it marshals like an int in native signatures.
        /// </summary>
        private Int32 _penHandle;

        /// <summary>
        /// Construct a PenHandle from an int
        /// </summary>
        public static explicit operator PenHandle(int i)
        {
            // Conversion from int is explicit so a raw int does not become a handle by accident.
            // Conversion back to int is implicit.
            PenHandle penHandle;

            penHandle._penHandle = i;

            return penHandle;
        }

        /// <summary>
        /// Type conversion operator
        /// </summary>
        public static implicit operator int(PenHandle penHandle)
        {
            return penHandle._penHandle;
        }

        /// <summary>
        /// Equal test operator
        /// </summary>
        public static bool operator ==(PenHandle penHandle1, PenHandle penHandle2)
        {
            return (penHandle1._penHandle == penHandle2._penHandle);
        }

        /// <summary>
        /// Not equal test operator
        /// </summary>
        public static bool operator !=(PenHandle penHandle1, PenHandle penHandle2)
        {
            return (penHandle1._penHandle != penHandle2._penHandle);
        }

        /// <summary>
        /// Compares another Object to this type.  Returns true if the objects are equal, false otherwise.
        /// </summary>
        public override bool Equals(object obj)
        {
            // A boxed int with the same value is not equal; only a boxed PenHandle can be.
            if (!(obj is PenHandle))
            {
                return false;
            }

            return (this == (PenHandle) obj);
        }

        /// <summary>
        /// GetHashCode override
        /// </summary>
        public override int GetHashCode()
        {
            // Consistent with ==, so equal handles share a hash.
            return _penHandle.GetHashCode();
        }

        /// <summary>
        /// Construct a PenHandle with zero value (as though it were unititialized)
        /// </summary>
        public static PenHandle Zero()
        {
            // Same value as default(PenHandle). SmartpenHardware holds it until a handle is set.
            PenHandle penHandle;

            penHandle._penHandle = 0;

            return penHandle;
        }

        /// <summary>
        /// Returns a string representation of this PenComm type.
        /// </summary>
        public override string ToString()
        {
            return _penHandle.ToString();
        }
    }
}
