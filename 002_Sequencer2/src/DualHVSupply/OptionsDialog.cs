/*
 * Lets the user edit an HVOptions object: the serial port, whether the digital outputs work as
 * voltage level (TTL) or contact closure, and the front panel lights. The constructor copies the
 * current option values into the controls. FillPortList builds the port list from the system's
 * port names, sorted by CompareCOMNumber, and adds a device description to a name when a matching
 * device is found. The list is rebuilt each time it drops down. Only the OK handler writes back to
 * the options object, so Cancel leaves it unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DualHVSupply
{
	/// <summary>
	/// Preferences Dialog
	/// </summary>
	public class Options : System.Windows.Forms.Form
	{	private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button bnOK;
		private System.Windows.Forms.Button bnCancel;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.RadioButton rbTTL;
		private System.Windows.Forms.RadioButton rbCC;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.ComboBox cbSerialPort;
        private CheckBox cbLights;
		private HVOptions TheOptions;

		#region Windows Form Designer generated code
		/// <summary>
		/// This call is required by the Windows.Forms Designer.
		/// </summary>
		private void InitializeComponent()
		{
            this.label1 = new System.Windows.Forms.Label();
            this.bnOK = new System.Windows.Forms.Button();
            this.bnCancel = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.rbTTL = new System.Windows.Forms.RadioButton();
            this.rbCC = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.cbLights = new System.Windows.Forms.CheckBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.cbSerialPort = new System.Windows.Forms.ComboBox();
            this.groupBox2.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(58, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Serial Port:";
            // 
            // bnOK
            // 
            this.bnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bnOK.Location = new System.Drawing.Point(58, 218);
            this.bnOK.Name = "bnOK";
            this.bnOK.Size = new System.Drawing.Size(75, 23);
            this.bnOK.TabIndex = 3;
            this.bnOK.Text = "OK";
            this.bnOK.UseVisualStyleBackColor = true;
            this.bnOK.Click += new System.EventHandler(this.bnOK_Click);
            // 
            // bnCancel
            // 
            this.bnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bnCancel.Location = new System.Drawing.Point(138, 218);
            this.bnCancel.Name = "bnCancel";
            this.bnCancel.Size = new System.Drawing.Size(75, 23);
            this.bnCancel.TabIndex = 4;
            this.bnCancel.Text = "Cancel";
            this.bnCancel.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 29);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(79, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "Digital Outputs:";
            // 
            // rbTTL
            // 
            this.rbTTL.AutoSize = true;
            this.rbTTL.Location = new System.Drawing.Point(37, 45);
            this.rbTTL.Name = "rbTTL";
            this.rbTTL.Size = new System.Drawing.Size(119, 17);
            this.rbTTL.TabIndex = 6;
            this.rbTTL.TabStop = true;
            this.rbTTL.Text = "Voltage Level (TTL)";
            this.rbTTL.UseVisualStyleBackColor = true;
            // 
            // rbCC
            // 
            this.rbCC.AutoSize = true;
            this.rbCC.Location = new System.Drawing.Point(37, 66);
            this.rbCC.Name = "rbCC";
            this.rbCC.Size = new System.Drawing.Size(100, 17);
            this.rbCC.TabIndex = 6;
            this.rbCC.TabStop = true;
            this.rbCC.Text = "Contact Closure";
            this.rbCC.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.cbLights);
            this.groupBox2.Controls.Add(this.rbCC);
            this.groupBox2.Controls.Add(this.rbTTL);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Location = new System.Drawing.Point(12, 86);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(200, 120);
            this.groupBox2.TabIndex = 7;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "General";
            // 
            // cbLights
            // 
            this.cbLights.AutoSize = true;
            this.cbLights.Location = new System.Drawing.Point(9, 89);
            this.cbLights.Name = "cbLights";
            this.cbLights.Size = new System.Drawing.Size(111, 17);
            this.cbLights.TabIndex = 7;
            this.cbLights.Text = "Front Panel Lights";
            this.cbLights.UseVisualStyleBackColor = true;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.label1);
            this.groupBox4.Controls.Add(this.cbSerialPort);
            this.groupBox4.Location = new System.Drawing.Point(12, 12);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(200, 68);
            this.groupBox4.TabIndex = 8;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Connection";
            // 
            // cbSerialPort
            // 
            this.cbSerialPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSerialPort.FormattingEnabled = true;
            this.cbSerialPort.Location = new System.Drawing.Point(34, 37);
            this.cbSerialPort.Name = "cbSerialPort";
            this.cbSerialPort.Size = new System.Drawing.Size(138, 21);
            this.cbSerialPort.TabIndex = 9;
            this.cbSerialPort.DropDown += new System.EventHandler(this.cbSerialPort_DropDown);
            // 
            // Options
            // 
            this.AcceptButton = this.bnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bnCancel;
            this.ClientSize = new System.Drawing.Size(225, 253);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.bnCancel);
            this.Controls.Add(this.bnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "Options";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Preferences";
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion
        /// <summary>
        /// Sorts COM ports by number, so "COM2" comes before "COM10", which a plain string compare
        /// would reverse. A name that is shorter than four characters, does not start with "COM",
        /// or has a non-numeric suffix falls back to ordinary string comparison.
        /// </summary>
        int CompareCOMNumber(string n1, string n2)
        {
            if (n1.Length < 4 || n2.Length < 4 || n1.Substring(0, 3) != "COM" ||
                n2.Substring(0, 3) != "COM") return n1.CompareTo(n2);
            // They are both COM something.
            int i1, i2;
            bool b1 = int.TryParse(n1.Substring(3), out i1);
            bool b2 = int.TryParse(n2.Substring(3), out i2);
            // For example, "COM3" against "COM12" compares 3 with 12 and returns -1.
            if (b1 && b2) return i1.CompareTo(i2);
            return n1.CompareTo(n2);

        }

		/// <summary>
		/// When canChangeSerialPort is false the list is greyed out but still shows the current
		/// port.
		/// </summary>
		public Options(HVOptions o, bool canChangeSerialPort)
		{	// Constructor
			TheOptions = o;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.Icon = DualHVSupply.Properties.Resources.app;
			FillPortList();
            cbSerialPort.Enabled = canChangeSerialPort;
            // Exactly one radio button ends up checked, so TTL false means contact closure.
            if (TheOptions.TTL) rbTTL.Checked = true; else rbCC.Checked = true;
            cbLights.Checked = TheOptions.Lights;
			FillPortList();
		}

        private void FillPortList()
        {
            // If the device search returns null, an empty list is used instead, so every port is
            // listed by its bare name.
            allaTor.ComDB.DeviceList dl = allaTor.ComDB.FindDevices(true) ?? new allaTor.ComDB.DeviceList();
           string[] portNames = System.IO.Ports.SerialPort.GetPortNames();
           Array.Sort(portNames, (x,y) => CompareCOMNumber(x,y));
           // Keep the port the user has picked when the list is filled again
           string selected = cbSerialPort.SelectedIndex == -1 ? TheOptions.SerialPortToUse : cbSerialPort.Text.Split(' ')[0];
           // The selection is read before clearing, because clearing the items resets
           // SelectedIndex to -1.
           cbSerialPort.Items.Clear();
            foreach (string name in portNames)
            {
                // Skips duplicate names, so each port appears only once.
                if (!cbSerialPort.Items.Contains(name))
                {
                    // A labelled entry looks like "COM3 : <description>". The text before the
                    // first space is the port name, which the reselection and bnOK_Click recover
                    // with Split(' ')[0].
                    allaTor.ComDB.FoundDevice fd = dl.Find(x => x.PortName == name && x.IseDAQDevice);
                    if (fd != null)
                        cbSerialPort.Items.Add(name + " : " + fd.eDAQWhat);
                    else
                        cbSerialPort.Items.Add(name);
                    if (name == selected)
                        cbSerialPort.SelectedIndex = cbSerialPort.Items.Count - 1;
                }
              }
            // If the earlier port is gone, the first port is chosen. With no ports at all, nothing
            // is selected and Text stays empty.
            if (cbSerialPort.SelectedIndex == -1 && cbSerialPort.Items.Count > 0)
                cbSerialPort.SelectedIndex = 0;
        }
        private void bnOK_Click(object sender, System.EventArgs e)
        {
            // Only the port-name part of the entry is passed on, without any device description.
            TheOptions.SerialPortSelected(cbSerialPort.Text.Split(' ')[0]);
            TheOptions.TTL = rbTTL.Checked;
            TheOptions.Lights = cbLights.Checked;
            Close();
        }

        /// <summary>
        /// Rebuilding on every drop-down picks up ports that appeared after the dialog opened.
        /// </summary>
        private void cbSerialPort_DropDown(object sender, EventArgs e)
        {
            FillPortList();
        }

    }
}
