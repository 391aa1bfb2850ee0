using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Quabenor.DesktopSDK.PenComm.Interop
{
    /// <summary>
    /// Static wrappers for OBEX connections and pen enumeration; failures surface as
    /// SdkAPIException.
    /// </summary>
    public class PenConnection
    {
        #region open/close
        /// <summary>
        /// Open a OBEX connection to the pen.
        /// </summary>
        /// <param name="penHandle">Pen Handle</param>
        /// <returns>Service Handle</returns>
        public static ServiceHandle Open(PenHandle penHandle)
        {
            ServiceHandle serviceHandle;

            // Only the handle is passed on; the success flag from the three-argument overload is
            // not returned.
            Open(out serviceHandle, penHandle, PenAPI.DEFAULT_CONNECTION_TIMEOUT);

            return serviceHandle;
        }

        /// <summary>
        /// Open a OBEX connection to the pen.
        /// </summary>
        /// <param name="penHandle">Pen Handle</param>
        /// <param name="timeoutMs">Timeout after x ms</param>
        /// <returns>Service Handle</returns>
        public static ServiceHandle Open(PenHandle penHandle, uint timeoutMs)
        {
            try
            {
                ServiceHandle serviceHandle;

                Open(out serviceHandle, penHandle, timeoutMs);

                return serviceHandle;
            }
            catch (Win32Exception e)
            {
                throw new SmartpenExceptions.SdkAPIException("pcStartObex", e);
            }
        }
        
        /// <summary>
        /// Open a OBEX connection to the pen.
        /// </summary>
        /// <param name="serviceHandle">Out Service Handle</param>
        /// <param name="penHandle">Pen Handle</param>
        /// <param name="timeoutMs">Timeout after x ms</param>
        /// <returns>If OBEX is successfully opened, the status is OK; Otherwise, the returned status will be the corresponding error</returns>
        public static bool Open(out ServiceHandle serviceHandle, PenHandle penHandle, uint timeoutMs)
        {
            try
            {
                // Assigned first because the native call takes it by ref; it stays zero unless the
                // service writes it.
                serviceHandle = ServiceHandle.Zero();

                return SmartpenExceptions.HandleResponse(PenAPI.pcStartObex(ref serviceHandle, penHandle, timeoutMs));
            }
            catch (Win32Exception e)
            {
                throw new SmartpenExceptions.SdkAPIException("pcStartObex", e);
            }
        }

        /// <summary>
        /// Close an established connection.  The Service Handle is removed from the list of
        /// available handles.
        /// </summary>
        /// <param name="serviceHandle">Service Handle</param>
        /// <returns>true if successful; otherwise, false.</returns>
        public static bool Close(ServiceHandle serviceHandle)
        {
            try
            {
                return SmartpenExceptions.HandleResponse(PenAPI.pcStopObex(serviceHandle));
            }
            catch (Win32Exception e)
            {
                throw new SmartpenExceptions.SdkAPIException("pcStopObex", e);
            }
        }

        /// <summary>
        /// This method quickly terminates current connection and puts all
        /// outstanding transfer requests (including the current one) in failed
        /// status. It can be used to gracefully terminate any data transfer
        /// request. This method is supported only by the Control Service.
        /// </summary>
        /// <param name="serviceHandle">Service Handle</param>
        public static bool Abort(ServiceHandle serviceHandle)
        {
            try
            {
                return SmartpenExceptions.HandleResponse(PenAPI.pcAbort(serviceHandle));
            }
            catch (Win32Exception e)
            {
                throw new SmartpenExceptions.SdkAPIException("pcAbort", e);
            }
        }
        #endregion

        #region misc
        /// <summary>
        /// Returns the number of paired pens.
        /// </summary>
        /// <returns>Number of paired pens</returns>
        public static int PenCount()
        {
            try
            {
                return PenAPI.pcGetPenCount();
            }
            catch (Win32Exception e)
            {
                throw new SmartpenExceptions.SdkAPIException("pcAbort", e);
            }
        }

        /// <summary>
        /// Returns a List of Pen Handles.
        /// </summary>
        /// <returns>List of Pen Handles</returns>
        public static ReadOnlyCollection<PenHandle> PenHandles()
        {
            try
            {
                List<PenHandle> penHandles = new List<PenHandle>(PenAPI.MAX_PENS);

                // Create temporary array and pass array to unmanaged code
                // to return array of PenHandles
                //
                // then add the PenHandles from this array to the generic List of
                // PenHandles

                PenHandle[] penh = new PenHandle[PenAPI.MAX_PENS];;
                // Returns how many entries of penh are valid. Only that many are copied, so a
                // count of zero or less gives an empty list, and a count above MAX_PENS would run
                // past the array and throw.
                int length = PenAPI.pcGetPenHandles(penh, PenAPI.MAX_PENS);

                for (int index = 0; index < length; index++)
                    penHandles.Add(penh[index]);

                // A read-only snapshot: it is not updated as pens come and go.
                return penHandles.AsReadOnly();
                
            }
            catch (Win32Exception e)
            {
                throw new SmartpenExceptions.SdkAPIException("pcGetPenHandles", e);
            }
        }

        /// <summary>
        /// Get the pen state
        /// </summary>
        /// <param name="penHandle">Pen Handle</param>
        public static bool PenState(PenHandle penHandle, out PenAPI.PenStateTypes penState)
        {
            try
            {
                // Seeded with PenStateUnknown because the native call takes it by ref; null and 0
                // ask for no state text.
                penState = PenAPI.PenStateTypes.PenStateUnknown;
                return SmartpenExceptions.HandleResponse(PenAPI.pcGetPenState(penHandle, ref penState, null, 0));
            }
            catch (Win32Exception e)
            {
                throw new SmartpenExceptions.SdkAPIException("pcGetPenState", e);
            }
        }
        
        /// <summary>
        /// Get the string representation of pen state 
        /// </summary>
        /// <param name="penState">Pen State</param>
        public static bool PenStateText(PenAPI.PenStateTypes penState, out string penStateText)
        {
            try
            {
                // One character more than the length passed below, leaving room for the
                // terminating null.
                System.Text.StringBuilder stateBuffer = new System.Text.StringBuilder(PenAPI.MAX_PENSTATE_LEN + 1);
                PenAPI.PenResponseCode responseCode = PenAPI.pcGetPenStateText(penState, stateBuffer, PenAPI.MAX_PENSTATE_LEN);
                // Read before HandleResponse, so the out value is set whichever way the method
                // returns.
                penStateText = stateBuffer.ToString();
                return SmartpenExceptions.HandleResponse(responseCode);
            }
            catch (Win32Exception e)
            {
                throw new SmartpenExceptions.SdkAPIException("pcGetPenStateText", e);
            }
        }
        #endregion
    }
}
