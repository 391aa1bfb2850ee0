using System;

namespace Quabenor.DesktopSDK.PenComm
{
    /// <summary>
    /// AppHandle used to uniquely represent an application registered with PenComm service
    /// </summary>
    public struct AppHandle
    {
        /// <summary>
        /// The int the service hands out is the whole identity: equality, hashing and text all use
        /// only this value.
        /// </summary>
        private Int32 _appHandle;

        /// <summary>
        /// Construct a AppHandle from an int
        /// </summary>
        public static explicit operator AppHandle(int i)
        {
            AppHandle appHandle;

            appHandle._appHandle = i;

            return appHandle;
        }

        /// <summary>
        /// Type conversion operator
        /// </summary>
        public static implicit operator int(AppHandle appHandle)
        {
            return appHandle._appHandle;
        }

        /// <summary>
        /// Equal test operator
        /// </summary>
        public static bool operator ==(AppHandle appHandle1, AppHandle appHandle2)
        {
            return (appHandle1._appHandle == appHandle2._appHandle);
        }

        /// <summary>
        /// Not equal test operator
        /// </summary>
        public static bool operator !=(AppHandle appHandle1, AppHandle appHandle2)
        {
            return (appHandle1._appHandle != appHandle2._appHandle);
        }

        /// <summary>
        /// Compares another Object to this type.  Returns true if the objects are equal, false otherwise.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Null and boxed values of other types compare unequal here instead of failing the
            // cast below.
            if (!(obj is AppHandle))
            {
                return false;
            }

            return (this == (AppHandle) obj);
        }

        /// <summary>
        /// GetHashCode override
        /// </summary>
        public override int GetHashCode()
        {
            return _appHandle.GetHashCode();
        }

        /// <summary>
        /// Construct a AppHandle with zero value (as though it were unititialized)
        /// </summary>
        public static AppHandle Zero()
        {
            AppHandle appHandle;

            // Same value as default(AppHandle); callers pass it by ref for the service to fill.
            appHandle._appHandle = 0;

            return appHandle;
        }

        /// <summary>
        /// Returns a string representation of this PenComm type.
        /// </summary>
        public override string ToString()
        {
            return _appHandle.ToString();
        }
    }
}
