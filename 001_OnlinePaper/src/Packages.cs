using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Quabenor.DesktopSDK.PenComm.Interop;

namespace Quabenor.DesktopSDK.PenComm
{
    /// <summary>
    /// Packages class
    /// The packages (penlets, AFDs) of a Smartpen.
    /// </summary>
    public class Packages
    {
        private readonly SmartpenHardware pen;

        /// <summary>
        /// Packages of the given pen
        /// </summary>
        public Packages(SmartpenHardware pen)
        {
            // The pen is read on every call, so a later change to its PenHandle applies to
            // Install.
            this.pen = pen;
        }

        /// <summary>
        /// Install a package file (penlet JAR or AFD) onto the pen. An empty certIdentifier and
        /// certSignature install it unsigned.
        /// </summary>
        /// <returns>true when successful; a failure throws SmartpenExceptions.SdkAPIException</returns>
        public bool Install(string path, PenAPI.ProgressCallback callback, object userData,
            ServiceHandle serviceHandle, string certIdentifier, string certSignature)
        {
            // Keeps userData reachable without pinning it. The callback gets it back with
            // GCHandle.FromIntPtr, and the handle is valid only until pcInstallPenlet returns and
            // the finally frees it.
            GCHandle handle = GCHandle.Alloc(userData);
            try
            {
                Helper.RefinePath(ref path);
                return SmartpenExceptions.HandleResponse(PenAPI.pcInstallPenlet(pen.PenHandle, serviceHandle, path,
                    certIdentifier, certSignature, PenAPI.DEFAULT_CONNECTION_TIMEOUT, callback, GCHandle.ToIntPtr(handle)));
            }
            catch (Win32Exception e)
            {
                // Error codes arrive as Win32Exception from HandleResponse and are wrapped here
                // with the call's name.
                throw new SmartpenExceptions.SdkAPIException("pcInstallPenlet", e);
            }
            finally
            {
                handle.Free();
            }
        }
    }
}
