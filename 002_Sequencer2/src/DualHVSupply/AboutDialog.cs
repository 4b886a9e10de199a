/*
 * Shows a fixed-size About window with a name label, a version label and one OK button bound to
 * both Enter and Escape; the constructor adds the window icon and the running assembly's version.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace DualHVSupply
{
	/// <summary>
	/// About Dialog
	/// </summary>
	public class About : System.Windows.Forms.Form
	{	private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Button bnOK;

		#region Windows Form Designer generated code
		/// <summary>
		/// This call is required by the Windows.Forms Designer.
		/// </summary>
		private void InitializeComponent()
		{
            this.lblName = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.bnOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Location = new System.Drawing.Point(14, 20);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(104, 13);
            this.lblName.TabIndex = 0;
            this.lblName.Text = "ER230 HV Sequencer";
            // 
            // lblVersion
            // 
            this.lblVersion.AutoSize = true;
            this.lblVersion.Location = new System.Drawing.Point(14, 42);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(42, 13);
            this.lblVersion.TabIndex = 1;
            this.lblVersion.Text = "Version";
            // 
            // bnOK
            // 
            this.bnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bnOK.Location = new System.Drawing.Point(138, 72);
            this.bnOK.Name = "bnOK";
            this.bnOK.Size = new System.Drawing.Size(75, 23);
            this.bnOK.TabIndex = 2;
            this.bnOK.Text = "OK";
            this.bnOK.UseVisualStyleBackColor = true;
            // 
            // About
            // 
            this.AcceptButton = this.bnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bnOK;
            this.ClientSize = new System.Drawing.Size(225, 107);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.bnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "About";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About Sequencer";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		public About()
		{	// Constructor
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.Icon = DualHVSupply.Properties.Resources.app;
			Version v = Assembly.GetExecutingAssembly().GetName().Version;
			// Only the first three version parts are shown; the revision part is left out.
			lblVersion.Text = "Version " + v.Major + "." + v.Minor + "." + v.Build;
		}
	}
}
