using System;
using Quabenor.DesktopSDK.PenComm.Interop;

namespace Quabenor.DesktopSDK.PenComm
{
    /// <summary>
    /// Smartpens class
    /// Starts the PenComm library and reports the Smartpens that are attached and detached.
    /// </summary>
    public class Smartpens
    {
        /// <summary>
        /// Called with the Smartpen that was attached or detached.
        /// </summary>
        public delegate void SmartpenChangeCallback(Smartpen pen);

        /// <summary>
        /// Raised when a pen is attached (or found by Find).
        /// </summary>
        public event SmartpenChangeCallback SmartpenAttachNormalEvent;

        /// <summary>
        /// Raised when a pen is detached.
        /// </summary>
        public event SmartpenChangeCallback SmartpenDetachNormalEvent;

        // The native library holds one event callback for the process: kept alive here until the next one replaces it.
        private static PenAPI.PenEventCallback penEventCallback;

        /// <summary>
        /// Starts the PenComm library, logging to logFile when logging is true.
        /// </summary>
        public Smartpens(bool logging, string logFile)
        {
            // Helper.RefinePath can rewrite logFile in place, so the native library receives the
            // refined path, not necessarily the string the caller passed.
            Helper.RefinePath(ref logFile);
            // Every native result goes through HandleResponse, so the first failing step throws
            // and the steps after it never run; logging is configured before the library is
            // initialised.
            SmartpenExceptions.HandleResponse(PenAPI.pcConfigureLogging(logging, logFile));
            SmartpenExceptions.HandleResponse(PenAPI.pcLibraryInit());
            // The field is static, so a second Smartpens instance overwrites it and only the
            // latest instance's PenEvent stays referenced.
            penEventCallback = new PenAPI.PenEventCallback(PenEvent);
            SmartpenExceptions.HandleResponse(PenAPI.pcRegisterEventCallback(penEventCallback, IntPtr.Zero, PenAPI.EVENTS_DEVICE));
        }

        /// <summary>
        /// Finds the pens attached now and reports each through SmartpenAttachNormalEvent.
        /// </summary>
        /// <returns>The number of pens found</returns>
        public int Find()
        {
            int penCount = 0;
            SmartpenExceptions.HandleResponse(PenAPI.pcFindPulse(ref penCount));
            // Attach events raised here reach only handlers already subscribed, so subscribe
            // before calling Find; the returned count comes from pcFindPulse, not from this loop.
            foreach (PenHandle penHandle in PenConnection.PenHandles())
                SmartpenAttachNormalEvent?.Invoke(new Smartpen(penHandle));
            return penCount;
        }

        private void PenEvent(PenHandle penHandle, PenAPI.PenEventTypes eventType, int dataSize, IntPtr data, IntPtr userData)
        {
            // Event types other than attach and detach are ignored; each event wraps the handle in
            // a new Smartpen, so compare pens by PenHandle, not by reference.
            if (eventType == PenAPI.PenEventTypes.PenEventAttached)
                SmartpenAttachNormalEvent?.Invoke(new Smartpen(penHandle));
            else if (eventType == PenAPI.PenEventTypes.PenEventDetached)
                SmartpenDetachNormalEvent?.Invoke(new Smartpen(penHandle));
        }
    }
}
