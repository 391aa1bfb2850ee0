using System;

namespace Quabenor.DesktopSDK.PenComm
{
    /// <summary>
    /// PackageHandle used to uniquely represent a package registered with PenComm service
    /// </summary>
    public struct PackageHandle
    {
        private Int32 _packageHandle;

        /// <summary>
        /// Construct a packageHandle from an int32
        /// </summary>
        /// <param name="i">package handle as an int32 type</param>
        public static explicit operator PackageHandle(int i)
        {
            // No constructor call is needed: assigning the only field makes the local definitely
            // assigned, as C# requires before returning a struct.
            PackageHandle penletHandle;

            // Any int is accepted unchecked, including zero and negatives, so a cast can produce
            // the same value as Zero().
            penletHandle._packageHandle = i;

            return penletHandle;
        }

        /// <summary>
        /// Type conversion operator
        /// </summary>
        public static implicit operator int(PackageHandle penletHandle)
        {
            // The widening back to int is lossless, so (int)(PackageHandle)i always returns i.
            return penletHandle._packageHandle;
        }

        /// <summary>
        /// Equal test operator
        /// </summary>
        public static bool operator==(PackageHandle penletHandle1, PackageHandle penletHandle2)
        {
            return (penletHandle1._packageHandle == penletHandle2._packageHandle);
        }

        /// <summary>
        /// Not equal test operator
        /// </summary>
        public static bool operator !=(PackageHandle penletHandle1, PackageHandle penletHandle2)
        {
            return (penletHandle1._packageHandle != penletHandle2._packageHandle);
        }

        /// <summary>
        /// Compares another Object to this type.  Returns true if the objects are equal, false otherwise.
        /// </summary>
        /// <param name="obj">The object to compare to</param>
        /// <returns>Equality</returns>
        public override bool Equals(object obj)
        {
            // A boxed int holding the same value is still not equal, because only a boxed
            // PackageHandle passes this test.
            if (!(obj is PackageHandle))
            {
                return false;
            }

            return (this == (PackageHandle) obj);
        }

        /// <summary>
        /// GetHashCode override
        /// </summary>
        /// <returns>hash value</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Construct a PackageHandle with zero value (as though it were unititialized)
        /// </summary>
        /// <returns>PackageHandle</returns>
        public static PackageHandle Zero()
        {
            PackageHandle penletHanlde;

            // This equals default(PackageHandle), so an unset field or array element compares
            // equal to Zero().
            penletHanlde._packageHandle = 0;

            return penletHanlde;
        }

        /// <summary>
        /// Returns a string representation of this PenComm type.
        /// </summary>
        /// <returns>String representing this.</returns>
        public override string ToString()
        {
            return _packageHandle.ToString();
        }
    }
}
