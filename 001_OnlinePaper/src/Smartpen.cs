namespace Quabenor.DesktopSDK.PenComm
{
    /// <summary>
    /// Smartpen class
    /// An attached Smartpen: its hardware and the packages installed on it.
    /// </summary>
    public class Smartpen : SmartpenHardware
    {
        /// <summary>
        /// Smartpen constructor from the PenHandle of an attached pen
        /// </summary>
        public Smartpen(PenHandle penHandle) : base(penHandle)
        {
            // Created after the base constructor has set the handle. Packages reads pen.PenHandle
            // on each call, so later handle changes carry over.
            Packages = new Packages(this);
        }

        /// <summary>
        /// The packages (penlets, AFDs) on this pen.
        /// </summary>
        public Packages Packages { get; }
    }
}
