using System;
using Quabenor.DesktopSDK.AFP;

namespace Quabenor.DesktopSDK.PenData
{
    /// <summary>
    /// The pen that data belongs to
    /// </summary>
    public class PenInfo
    {
        /// <summary>
        /// The pen id; it prints as the pen serial
        /// </summary>
        public readonly PenId penId;

        public PenInfo(UInt64 penId)
        {
            // The raw id is wrapped unchecked, so zero is accepted here even though PenletData
            // never builds a pen from id 0.
            this.penId = new PenId(penId);
        }
    }
}
