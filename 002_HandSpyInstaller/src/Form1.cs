using System;
using System.Windows.Forms;
using Quabenor.DesktopSDK.PenComm;
using Quabenor.DesktopSDK.PenComm.Interop;
using System.IO;

namespace HandSpyInstaller
{
    public partial class Form1 : Form
    {
        private const string PENCOMM_LOG = "Deploy.log"; // data log for PenComm library
        private string afdName = "";
        private string penletName = "";
        /// <summary>
        /// These are static so the static pen callbacks can reach them; currentPen is the only pen
        /// an install goes to.
        /// </summary>
        private static Smartpens smartpens;
        private static Smartpen currentPen = null;

        public Form1()
        {
            InitializeComponent();
            InitializePenCommLib();           
        }
        private static void InitializePenCommLib()
        {
            // Initialize PenCommLib
            smartpens = new Smartpens(true,PENCOMM_LOG);
            // Handlers are attached before Find, so pens already connected at startup also raise
            // PenAttachEvent and become currentPen.
            smartpens.SmartpenAttachNormalEvent += new Smartpens.SmartpenChangeCallback(PenAttachEvent);
            smartpens.SmartpenDetachNormalEvent += new Smartpens.SmartpenChangeCallback(PenDetachEvent);
            
            // Find for already attached pens
            smartpens.Find();
        }

        // Called when a new pen has been attached.
        static private void PenAttachEvent(Smartpen pen)
        {
            // Each attach replaces currentPen, so with several pens connected the one attached
            // last receives the install.
            currentPen = pen;
            MessageBox.Show("New pen " + pen.PenSerial + " connected.");
            return;         
        }

        // Called when a pen has been detached.
        static private void PenDetachEvent(Smartpen pen)
        {
            // Forget it if it was the current pen, nothing to report.
            if (currentPen != null && currentPen.PenHandle == pen.PenHandle)
                currentPen = null;
            return;
        }
        
        private void browsePenletButton_Click(object sender, EventArgs e)
        {
            openPenletDialog.Filter = "JAR files|*.jar";
            if (openPenletDialog.ShowDialog() == DialogResult.OK)
            {
                penletName = openPenletDialog.FileName;                
            }
        }

        private void browseAFDButton_Click(object sender, EventArgs e)
        {
            openAFDDialog.Filter = "AFD files|*.afd";
            if (openAFDDialog.ShowDialog() == DialogResult.OK)
            {
                afdName = openAFDDialog.FileName;                
            }
        }

        private void InstallButton_Click(object sender, EventArgs e)
        {
            // The designer sets Step to 50 and Maximum stays at its default of 100, so the bar
            // shows 50% while installing and 100% after both packages succeed.
            progressBar1.Value = 0;
            progressBar1.PerformStep();
            if (currentPen != null)
            {               
                if (File.Exists(afdName) && File.Exists(penletName))
                {
                    try
                    {
                        // The penlet is installed first; && short-circuits, so the AFD is not
                        // installed when the penlet install returns false.
                        if (currentPen.Packages.Install(penletName,null, null, ServiceHandle.Zero(), "", "")
                            && currentPen.Packages.Install(afdName,null, null, ServiceHandle.Zero(), "", ""))
                        {
                            progressBar1.PerformStep();
                            MessageBox.Show("Connect new pen or press Exit button.");
                            return;
                        }
                    }
                    catch (SmartpenExceptions.SdkAPIException)
                    {
                        // a failed install is reported below
                    }
                    // Reached when either Install returns false or throws SdkAPIException; any
                    // other exception propagates out of the click handler.
                    MessageBox.Show("Installation failed.");
                    progressBar1.Value = 0;
                }
                else
                {
                    MessageBox.Show("Please choose valid files.");
                    progressBar1.Value = 0;
                    return;                
                }
            }
            else
            {
                MessageBox.Show("Please connect a pen.");
                progressBar1.Value = 0;
            }           
        }      

        private void exitButton_Click(object sender, EventArgs e)
        {
            Close();
        }                      
    }  
}
