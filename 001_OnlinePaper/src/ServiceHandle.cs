using System;

namespace Quabenor.DesktopSDK.PenComm
{
    /// <summary>
    /// ServiceHandle used to uniquely represent a connection (service) opened on a pen
    /// </summary>
    public struct ServiceHandle
    {
        /// <summary>
        /// A single Int32 field, so it marshals like an int. Zero is what SmartpenHardware passes
        /// when no service connection is given, as in PenSerial and Update.
        /// </summary>
        private Int32 _serviceHandle;

        /// <summary>
        /// Construct a ServiceHandle from an int
        /// </summary>
        public static explicit operator ServiceHandle(int i)
        {
            // Conversion from int is explicit so a raw int does not become a service handle by
            // accident.
            ServiceHandle serviceHandle;

            serviceHandle._serviceHandle = i;

            return serviceHandle;
        }

        /// <summary>
        /// Type conversion operator
        /// </summary>
        public static implicit operator int(ServiceHandle serviceHandle)
        {
            return serviceHandle._serviceHandle;
        }

        /// <summary>
        /// Equal test operator
        /// </summary>
        public static bool operator ==(ServiceHandle serviceHandle1, ServiceHandle serviceHandle2)
        {
            return (serviceHandle1._serviceHandle == serviceHandle2._serviceHandle);
        }

        /// <summary>
        /// Not equal test operator
        /// </summary>
        public static bool operator !=(ServiceHandle serviceHandle1, ServiceHandle serviceHandle2)
        {
            return (serviceHandle1._serviceHandle != serviceHandle2._serviceHandle);
        }

        /// <summary>
        /// Compares another Object to this type.  Returns true if the objects are equal, false otherwise.
        /// </summary>
        public override bool Equals(object obj)
        {
            // A boxed int with the same value is not equal; only a boxed ServiceHandle can be.
            if (!(obj is ServiceHandle))
            {
                return false;
            }

            return (this == (ServiceHandle) obj);
        }

        /// <summary>
        /// GetHashCode override
        /// </summary>
        public override int GetHashCode()
        {
            return _serviceHandle.GetHashCode();
        }

        /// <summary>
        /// Construct a ServiceHandle with zero value (as though it were unititialized)
        /// </summary>
        public static ServiceHandle Zero()
        {
            // Same value as default(ServiceHandle).
            ServiceHandle serviceHandle;

            serviceHandle._serviceHandle = 0;

            return serviceHandle;
        }

        /// <summary>
        /// Returns a string representation of this PenComm type.
        /// </summary>
        public override string ToString()
        {
            return _serviceHandle.ToString();
        }
    }
}
