using System;
using System.ComponentModel;
using System.Text;
using Quabenor.DesktopSDK.PenComm.Interop;

namespace Quabenor.DesktopSDK.PenComm
{
    /// <summary>
    /// Turns the response codes of the PenComm service into exceptions.
    /// </summary>
    public static class SmartpenExceptions
    {
        /// <summary>
        /// Throws a Win32Exception (error code and response text) when the response code is an error.
        /// </summary>
        /// <returns>true for LS_OK, false for the other codes that are not errors (LS_EOF)</returns>
        public static bool HandleResponse(PenAPI.PenResponseCode responseCode)
        {
            // Relies on error codes being ordered below LS_OK. Every code at or above it, LS_EOF
            // included, is a non-error, and only LS_OK gives true.
            if (responseCode >= PenAPI.PenResponseCode.LS_OK)
                return responseCode == PenAPI.PenResponseCode.LS_OK;

            // One more than the length passed to the native side, leaving room for the terminating
            // null.
            StringBuilder responseText = new StringBuilder(PenAPI.MAX_RESPONSETEXT_LEN + 1);
            PenAPI.pcGetResponseText(responseCode, responseText, PenAPI.MAX_RESPONSETEXT_LEN);
            // The message is the code's enum name, a colon and the service text. The code itself
            // is kept as NativeErrorCode.
            throw new Win32Exception((int)responseCode, responseCode + ": " + responseText);
        }

        /// <summary>
        /// A call of the PenComm service that failed; the inner exception holds its response code.
        /// </summary>
        public class SdkAPIException : Exception
        {
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="apiName">The PenComm call that failed</param>
            /// <param name="inner">Its error</param>
            public SdkAPIException(string apiName, Win32Exception inner)
                : base(apiName + " failed: " + inner.Message, inner)
            {
            }
        }
    }
}
