/*
 * Integer codes from 0 to 5, kept as constants of a plain class instead of an enum.
 */
namespace Quabenor.DesktopSDK.AFP {
    public class Intersect
    {
        public const int IntExternal = 0;
        public const int IntInternal1 = 1;
        public const int IntInternal2 = 2;
        public const int IntClip = 3;
        public const int IntUnknown = 4;
        public const int IntPosClip = 5;
    }
}
