namespace HandSpyInstaller
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.browseAFDButton = new System.Windows.Forms.Button();
            this.openAFDDialog = new System.Windows.Forms.OpenFileDialog();
            this.InstallButton = new System.Windows.Forms.Button();
            this.browsePenletButton = new System.Windows.Forms.Button();
            this.openPenletDialog = new System.Windows.Forms.OpenFileDialog();
            this.exitButton = new System.Windows.Forms.Button();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // browseAFDButton
            // 
            this.browseAFDButton.Location = new System.Drawing.Point(124, 12);
            this.browseAFDButton.Name = "browseAFDButton";
            this.browseAFDButton.Size = new System.Drawing.Size(103, 46);
            this.browseAFDButton.TabIndex = 0;
            this.browseAFDButton.Text = "Browse for AFD";
            this.browseAFDButton.UseVisualStyleBackColor = true;
            this.browseAFDButton.Click += new System.EventHandler(this.browseAFDButton_Click);
            // 
            // openAFDDialog
            // 
            this.openAFDDialog.FileName = "HandSpy.afd";
            // 
            // InstallButton
            // 
            this.InstallButton.Location = new System.Drawing.Point(51, 74);
            this.InstallButton.Name = "InstallButton";
            this.InstallButton.Size = new System.Drawing.Size(124, 23);
            this.InstallButton.TabIndex = 1;
            this.InstallButton.Text = "Install";
            this.InstallButton.UseVisualStyleBackColor = true;
            this.InstallButton.Click += new System.EventHandler(this.InstallButton_Click);
            // 
            // browsePenletButton
            // 
            this.browsePenletButton.Location = new System.Drawing.Point(2, 12);
            this.browsePenletButton.Name = "browsePenletButton";
            this.browsePenletButton.Size = new System.Drawing.Size(103, 46);
            this.browsePenletButton.TabIndex = 2;
            this.browsePenletButton.Text = "Browse for Penlet";
            this.browsePenletButton.UseVisualStyleBackColor = true;
            this.browsePenletButton.Click += new System.EventHandler(this.browsePenletButton_Click);
            // 
            // openPenletDialog
            // 
            this.openPenletDialog.FileName = "HWS.jar";
            // 
            // exitButton
            // 
            this.exitButton.Location = new System.Drawing.Point(194, 145);
            this.exitButton.Name = "exitButton";
            this.exitButton.Size = new System.Drawing.Size(33, 28);
            this.exitButton.TabIndex = 4;
            this.exitButton.Text = "Exit";
            this.exitButton.UseVisualStyleBackColor = true;
            this.exitButton.Click += new System.EventHandler(this.exitButton_Click);
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(51, 103);
            this.progressBar1.MarqueeAnimationSpeed = 0;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(124, 23);
            this.progressBar1.Step = 50;
            this.progressBar1.TabIndex = 6;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Text = "HandSpy Installer";
            this.ClientSize = new System.Drawing.Size(229, 174);
            this.ControlBox = false;
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.exitButton);
            this.Controls.Add(this.browsePenletButton);
            this.Controls.Add(this.InstallButton);
            this.Controls.Add(this.browseAFDButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "Form1";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button browseAFDButton;
        private System.Windows.Forms.OpenFileDialog openAFDDialog;
        private System.Windows.Forms.Button InstallButton;
        private System.Windows.Forms.Button browsePenletButton;
        private System.Windows.Forms.OpenFileDialog openPenletDialog;
        private System.Windows.Forms.Button exitButton;
        private System.Windows.Forms.ProgressBar progressBar1;

    }
}
