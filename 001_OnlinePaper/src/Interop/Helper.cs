using System.IO;

namespace Quabenor.DesktopSDK.PenComm.Interop
{
    /// <summary>
    /// Helpers for the calls into the PenComm service.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Makes a file path absolute before it goes to the service, which does not share our current folder.
        /// A null or empty path is left as it is.
        /// </summary>
        public static void RefinePath(ref string path)
        {
            // GetFullPath resolves against this process's current folder, so call it before that
            // folder changes.
            if (!string.IsNullOrEmpty(path))
                path = Path.GetFullPath(path);
        }
    }
}
