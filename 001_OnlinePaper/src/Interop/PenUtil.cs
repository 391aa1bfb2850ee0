using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Quabenor.DesktopSDK.PenComm.Interop
{
    /// <summary>
    ///  Utility functions for a smartpen.  It is recommended that you set the AutoDetect  
    ///  property to 'true' in the Settings class to avoid disconnecting the pen.
    /// </summary>
    public class PenUtil
    {
        /// <summary>
        /// Send command to the app deck
        /// </summary>
        /// <param name="penHandle">Pen Handle</param>
        /// <param name="serviceHandle">Service Handle</param>
        /// <param name="command">Command one of (getTime, resetPen, masterReset, recalibrate, autostart, resetLog)</param>
        /// <param name="outputFile">Output File</param>
        public static bool PenCommand(PenHandle penHandle,
                               ServiceHandle serviceHandle,
                               string command,
                               string outputFile)
        {
            // RefinePath takes outputFile by ref, so the native call gets the refined path. Error
            // codes throw Win32Exception unwrapped, and other non-OK codes return false.
            Helper.RefinePath(ref outputFile);
            return SmartpenExceptions.HandleResponse(PenAPI.pcPenCommand(penHandle,
                                                       serviceHandle,
                                                       command,
                                                       outputFile));
        }

        /// <summary>
        /// This function will cause the pen to perform a warm reset. 
        /// As a result, the pen will momentarily stop responding and restart.
        /// </summary>
        /// <param name="penHandle">Pen Handle</param>
        /// <param name="serviceHandle">Service Handle</param>
        public static bool PenMasterReset(PenHandle penHandle, ServiceHandle serviceHandle)
        {
            // As in every wrapper here, true means LS_OK, false means another non-error code, and
            // error codes throw Win32Exception.
            return SmartpenExceptions.HandleResponse(PenAPI.pcPenMasterReset(penHandle, serviceHandle));
        }

        /// <summary>
        /// This function erases all data written by Smartpen Apps from the pen including Settings,
        /// Preferences, Texts and Notes. In addition, it will delete any third party
        /// data or files created by Apps. In such a case, the App owner is
        /// expected to remove such App data from the cloud expediently.
        ///
        /// WARNING:  The results returned from this API call do not guarantee that
        /// the pen data was removed.  Please check your return codes.
        /// </summary>
        /// <param name="penHandle">Pen Handle</param>
        /// <param name="serviceHandle">Service Handle</param>
        public static bool PenRemoveUserData(PenHandle penHandle, ServiceHandle serviceHandle)
        {
            // true only reflects the service's answer. false means a non-error code other than
            // LS_OK.
            return SmartpenExceptions.HandleResponse(PenAPI.pcPenRemoveUserData(penHandle, serviceHandle));
        }

        /// <summary>
        /// This function triggers the flushing of the pen's filesystem cache to nvram.
        /// User data, in particular audio files, use a filesystem cache for performance.
        /// This function ensures any cached data is written to the pen's nvram.
        /// </summary>
        /// <param name="penHandle">Pen Handle</param>
        /// <param name="serviceHandle">Service Handle</param>
        public static bool PenFlushFS(PenHandle penHandle, ServiceHandle serviceHandle)
        {
            return SmartpenExceptions.HandleResponse(PenAPI.pcPenFlushFS(penHandle, serviceHandle));
        }

        /// <summary>
        /// Retrieves the on-board Diagnostics and Debug information from the target pen
        /// and saves the to the file system.
        /// </summary>
        /// <param name="penHandle">Pen Handle</param>
        /// <param name="serviceHandle">Service Handle</param>
        /// <param name="fileName">The filesystem location to save the raw data</param>
        /// <param name="filterJava">Refines the results of the output to only Java log data</param>
        public static bool GetDebugRam(PenHandle penHandle, ServiceHandle serviceHandle, string fileName, bool filterJava)
        {
            // fileName is refined in place before the native call sees it.
            Helper.RefinePath(ref fileName);
            return SmartpenExceptions.HandleResponse(PenAPI.pcGetDebugRam(penHandle, serviceHandle, fileName, filterJava));
        }

        /// <summary>
        /// Retrieves the on-board Diagnostics and Debug information from the target pen
        /// and saves the list to the file system.
        /// </summary>
        /// <param name="penHandle">Pen Handle</param>
        /// <param name="serviceHandle">Service Handle</param>
        /// <param name="fileName">The filesystem location to save the output</param>
        public static bool GetDebugRamList(PenHandle penHandle, ServiceHandle serviceHandle, string fileName)
        {
            // fileName is refined in place before the native call sees it.
            Helper.RefinePath(ref fileName);
            return SmartpenExceptions.HandleResponse(PenAPI.pcGetDebugRamList(penHandle, serviceHandle, fileName));
        }

        /// <summary>
        /// Retrieves the real time Diagnostics and Debug information from the target pen
        /// and saves the to the file system.  The difference between GetDebugRam and
        /// GetRealtimeDebug is that GetRealtimeDebug continues to update the target file
        /// while GetDebugRam only gets the pen information at the time the call was made.
        /// </summary>
        /// <param name="penHandle">Pen Handle</param>
        /// <param name="serviceHandle">Service Handle</param>
        /// <param name="fileName">The filesystem location to save the raw data</param>
        /// <param name="filterJava">Refines the results of the output to only Java log data</param>
        public static bool GetRealtimeDebug(PenHandle penHandle, ServiceHandle serviceHandle, string fileName, bool filterJava)
        {
            // The file is refined in place first. The native side keeps writing to this path after
            // the call returns.
            Helper.RefinePath(ref fileName);
            return SmartpenExceptions.HandleResponse(PenAPI.pcGetRealtimeDebug(penHandle, serviceHandle, fileName, filterJava));
        }

        /// <summary>
        /// A static reference keeps the marshaled delegate from being collected while native code
        /// may still call it. A later RealtimeDebug call replaces it, so only the latest callback
        /// stays referenced here.
        /// </summary>
        private static PenAPI.RealtimeDebugCallback realtimeDebugCallback;

        /// <summary>
        /// Retrieves the real time Diagnostics and Debug information from the target pen
        /// via a callback mechanism.
        /// </summary>
        /// <param name="penHandle">Pen Handle</param>
        /// <param name="serviceHandle">Service Handle</param>
        /// <param name="debugCallback">The callback delegate implemented by the host application</param>
        /// <param name="userData">User data passed back in the callback</param>
        public static bool RealtimeDebug(PenHandle penHandle, ServiceHandle serviceHandle, PenAPI.RealtimeDebugCallback debugCallback, IntPtr userData)
        {
            realtimeDebugCallback = debugCallback;   // held by the native library until the connection closes
            // debugCallback is the same instance stored above, so the function pointer handed to
            // native code stays valid while the field holds it.
            return SmartpenExceptions.HandleResponse(PenAPI.pcRealtimeDebug(penHandle, serviceHandle, debugCallback, userData));
        }

        /// <summary>
        /// Write message to gateway event log.
        /// </summary>
        /// <param name="eventCategory">The event category to assign to the event log.</param>
        /// <param name="eventText">The event text to assign to the event log.</param>
        public static bool LogEvent(string eventCategory, string eventText)
        {
            // Takes no pen or service handle. Error codes throw Win32Exception unwrapped.
            return SmartpenExceptions.HandleResponse(PenAPI.pcLogEvent(eventCategory, eventText));
        }

        /// <summary>
        /// Get the response string for a given response code
        /// </summary>
        /// <param name="penResponseCode">Response Code</param>
        /// <param name="penResponseText">response string</param>
        /// <returns>true if the function succeeds; otherwise, false.</returns>
        public static bool GetaResponseCodeText(PenAPI.PenResponseCode penResponseCode, out string penResponseText)
        {
            try
            {
                // Capacity is one more than the length passed to pcGetResponseText, leaving room
                // for the terminating null.
                System.Text.StringBuilder responseText = new System.Text.StringBuilder(PenAPI.MAX_RESPONSETEXT_LEN + 1);

                PenAPI.PenResponseCode responseCode = PenAPI.pcGetResponseText(penResponseCode, responseText, PenAPI.MAX_RESPONSETEXT_LEN);

                // Assigned before HandleResponse, which may throw, so the out value is only seen
                // on a normal return.
                penResponseText = responseText.ToString();

                // An error code from pcGetResponseText itself throws Win32Exception here, and the
                // catch below rewraps it.
                return SmartpenExceptions.HandleResponse(responseCode);
            }
            catch (Win32Exception e)
            {
                // Only Win32Exception is wrapped with the call name; other exceptions pass through
                // unchanged.
                throw new SmartpenExceptions.SdkAPIException("pcGetResponseText", e);
            }
        }
    }
}
