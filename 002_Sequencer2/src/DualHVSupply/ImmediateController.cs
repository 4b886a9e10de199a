/*
 * A user control that shows the live state of one device held in Who and, when expanded, lets the
 * operator choose functions for two outputs, two meters and four digital outputs. The constructor
 * fills the combo boxes. The public UpdateStuff then refreshes the labels and status images from
 * Who's properties each time it is called. Set reads every input control, makes one call per
 * channel on Who, and calls DoAll last. MoreOrLess shows or collapses the right-hand panel
 * together with its table column.
 */
namespace DualHVSupply
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	public class ImmediateController : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// The device this control shows and drives; UpdateStuff and SetName treat a null value the
		/// same as a disconnected device.
		/// </summary>
		public HV Who;
		/// <summary>
		/// Base caption; SetName appends a status suffix to it before showing it.
		/// </summary>
		private string NameText;

		private System.Windows.Forms.Label txtArmNote;
		/// <summary>
		/// Shown by UpdateStuff as "Run Time: n"; callers assign it before refreshing.
		/// </summary>
		public int RunTime;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox cbhv1;
		private System.Windows.Forms.ComboBox cbhv2;
		private System.Windows.Forms.ComboBox cbtm1;
		private System.Windows.Forms.ComboBox cbtm2;
		private System.Windows.Forms.TextBox txtvhv1;
		private System.Windows.Forms.TextBox txtvhv2;
		private System.Windows.Forms.CheckBox cbImmediate;
		private System.Windows.Forms.Button bnSet;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Label txtil;
		private System.Windows.Forms.Label txthv1;
		private System.Windows.Forms.Label txt2hv1;
		private System.Windows.Forms.Label txthv2;
		private System.Windows.Forms.Label txt2hv2;
		private System.Windows.Forms.Label txttm1;
		private System.Windows.Forms.Label txt2tm2;
		private System.Windows.Forms.Label txt2tm1;
		private System.Windows.Forms.Label txttm2;
		private System.Windows.Forms.PictureBox pbHV2;
		private System.Windows.Forms.PictureBox pbHV1;
		private System.Windows.Forms.PictureBox pbTM2;
		private System.Windows.Forms.PictureBox pbTM1;
		private System.Windows.Forms.ImageList statusImages;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label txtName;
		private System.Windows.Forms.CheckBox cbMore;
		private System.Windows.Forms.PictureBox pbInterlock;
		private System.Windows.Forms.PictureBox pbDO4;
		private System.Windows.Forms.PictureBox pbDO3;
		private System.Windows.Forms.PictureBox pbDO2;
		private System.Windows.Forms.PictureBox pbDO1;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.CheckBox cbd4;
		private System.Windows.Forms.CheckBox cbd3;
		private System.Windows.Forms.CheckBox cbd2;
		private System.Windows.Forms.CheckBox cbd1;
		private System.Windows.Forms.Label txtRunTime;

		public ImmediateController(HV w)
		{
			RunTime = 0;

			Who = w;

			InitializeComponent();

			//Hook up combo boxes
			//have to do after initialization because the controls exist then
			cbhv1.Items.AddRange(Types.HVFuncNames(false));
			cbhv2.Items.AddRange(Types.HVFuncNames(false));
			cbtm1.Items.AddRange(Types.TMFuncNames(false));
			cbtm2.Items.AddRange(Types.TMFuncNames(false));

			// Setting index 0 fires SelectedIndexChanged. cbImmediate starts unchecked, so no Set
			// call reaches the device during construction.
			cbhv1.SelectedIndex = 0;
			cbhv2.SelectedIndex = 0;
			cbtm1.SelectedIndex = 0;
			cbtm2.SelectedIndex = 0;

			// Called with nulls because the handler ignores its arguments; it syncs bnSet with
			// cbImmediate's initial state.
			cbImmediate_CheckedChanged(null, null);

			// cbMore starts unchecked, so this hides panel2 and collapses its column before the
			// first refresh.
			MoreOrLess();
			UpdateStuff();
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImmediateController));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.cbhv1 = new System.Windows.Forms.ComboBox();
			this.cbhv2 = new System.Windows.Forms.ComboBox();
			this.cbtm1 = new System.Windows.Forms.ComboBox();
			this.cbtm2 = new System.Windows.Forms.ComboBox();
			this.txtvhv1 = new System.Windows.Forms.TextBox();
			this.txtvhv2 = new System.Windows.Forms.TextBox();
			this.cbImmediate = new System.Windows.Forms.CheckBox();
			this.bnSet = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.txtRunTime = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.Label();
			this.pbInterlock = new System.Windows.Forms.PictureBox();
			this.pbDO4 = new System.Windows.Forms.PictureBox();
			this.pbDO3 = new System.Windows.Forms.PictureBox();
			this.pbDO2 = new System.Windows.Forms.PictureBox();
			this.pbDO1 = new System.Windows.Forms.PictureBox();
			this.pbHV2 = new System.Windows.Forms.PictureBox();
			this.label5 = new System.Windows.Forms.Label();
			this.cbMore = new System.Windows.Forms.CheckBox();
			this.txtil = new System.Windows.Forms.Label();
			this.pbHV1 = new System.Windows.Forms.PictureBox();
			this.txthv1 = new System.Windows.Forms.Label();
			this.pbTM2 = new System.Windows.Forms.PictureBox();
			this.txt2hv1 = new System.Windows.Forms.Label();
			this.txthv2 = new System.Windows.Forms.Label();
			this.pbTM1 = new System.Windows.Forms.PictureBox();
			this.txt2hv2 = new System.Windows.Forms.Label();
			this.txttm1 = new System.Windows.Forms.Label();
			this.txt2tm2 = new System.Windows.Forms.Label();
			this.txt2tm1 = new System.Windows.Forms.Label();
			this.txttm2 = new System.Windows.Forms.Label();
			this.panel2 = new System.Windows.Forms.Panel();
			this.cbd4 = new System.Windows.Forms.CheckBox();
			this.cbd3 = new System.Windows.Forms.CheckBox();
			this.cbd2 = new System.Windows.Forms.CheckBox();
			this.cbd1 = new System.Windows.Forms.CheckBox();
			this.txtArmNote = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.statusImages = new System.Windows.Forms.ImageList(this.components);
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbInterlock)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbDO4)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbDO3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbDO2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbDO1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbHV2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbHV1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbTM2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbTM1)).BeginInit();
			this.panel2.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(3, 107);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(48, 13);
			this.label1.TabIndex = 10;
			this.label1.Text = "Output 1";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(3, 133);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(48, 13);
			this.label2.TabIndex = 15;
			this.label2.Text = "Output 2";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(3, 55);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(43, 13);
			this.label3.TabIndex = 2;
			this.label3.Text = "Meter 1";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(3, 81);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(43, 13);
			this.label4.TabIndex = 6;
			this.label4.Text = "Meter 2";
			// 
			// cbhv1
			// 
			this.cbhv1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbhv1.FormattingEnabled = true;
			this.cbhv1.Location = new System.Drawing.Point(60, 104);
			this.cbhv1.Name = "cbhv1";
			this.cbhv1.Size = new System.Drawing.Size(99, 21);
			this.cbhv1.TabIndex = 11;
			this.cbhv1.SelectedIndexChanged += new System.EventHandler(this.cbhv1_SelectedIndexChanged);
			// 
			// cbhv2
			// 
			this.cbhv2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbhv2.FormattingEnabled = true;
			this.cbhv2.Location = new System.Drawing.Point(60, 131);
			this.cbhv2.Name = "cbhv2";
			this.cbhv2.Size = new System.Drawing.Size(99, 21);
			this.cbhv2.TabIndex = 16;
			this.cbhv2.SelectedIndexChanged += new System.EventHandler(this.cbhv2_SelectedIndexChanged);
			// 
			// cbtm1
			// 
			this.cbtm1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbtm1.FormattingEnabled = true;
			this.cbtm1.Location = new System.Drawing.Point(60, 52);
			this.cbtm1.Name = "cbtm1";
			this.cbtm1.Size = new System.Drawing.Size(99, 21);
			this.cbtm1.TabIndex = 3;
			this.cbtm1.SelectedIndexChanged += new System.EventHandler(this.cbtm1_SelectedIndexChanged);
			// 
			// cbtm2
			// 
			this.cbtm2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbtm2.FormattingEnabled = true;
			this.cbtm2.Location = new System.Drawing.Point(60, 78);
			this.cbtm2.Name = "cbtm2";
			this.cbtm2.Size = new System.Drawing.Size(99, 21);
			this.cbtm2.TabIndex = 7;
			this.cbtm2.SelectedIndexChanged += new System.EventHandler(this.cbtm2_SelectedIndexChanged);
			// 
			// txtvhv1
			// 
			this.txtvhv1.Enabled = false;
			this.txtvhv1.Location = new System.Drawing.Point(165, 104);
			this.txtvhv1.Name = "txtvhv1";
			this.txtvhv1.Size = new System.Drawing.Size(52, 20);
			this.txtvhv1.TabIndex = 12;
			this.txtvhv1.TextChanged += new System.EventHandler(this.txtvhv1_TextChanged);
			// 
			// txtvhv2
			// 
			this.txtvhv2.Enabled = false;
			this.txtvhv2.Location = new System.Drawing.Point(165, 130);
			this.txtvhv2.Name = "txtvhv2";
			this.txtvhv2.Size = new System.Drawing.Size(52, 20);
			this.txtvhv2.TabIndex = 17;
			this.txtvhv2.TextChanged += new System.EventHandler(this.txtvhv2_TextChanged);
			// 
			// cbImmediate
			// 
			this.cbImmediate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cbImmediate.AutoSize = true;
			this.cbImmediate.Location = new System.Drawing.Point(6, 184);
			this.cbImmediate.Name = "cbImmediate";
			this.cbImmediate.Size = new System.Drawing.Size(114, 17);
			this.cbImmediate.TabIndex = 20;
			this.cbImmediate.Text = "Immediate Change";
			this.cbImmediate.UseVisualStyleBackColor = true;
			this.cbImmediate.Visible = false;
			this.cbImmediate.CheckedChanged += new System.EventHandler(this.cbImmediate_CheckedChanged);
			// 
			// bnSet
			// 
			this.bnSet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.bnSet.Enabled = false;
			this.bnSet.Location = new System.Drawing.Point(142, 180);
			this.bnSet.Name = "bnSet";
			this.bnSet.Size = new System.Drawing.Size(75, 23);
			this.bnSet.TabIndex = 21;
			this.bnSet.Text = "Set";
			this.bnSet.UseVisualStyleBackColor = true;
			this.bnSet.Click += new System.EventHandler(this.bnSet_Click);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.txtRunTime);
			this.panel1.Controls.Add(this.txtName);
			this.panel1.Controls.Add(this.pbInterlock);
			this.panel1.Controls.Add(this.pbDO4);
			this.panel1.Controls.Add(this.pbDO3);
			this.panel1.Controls.Add(this.pbDO2);
			this.panel1.Controls.Add(this.pbDO1);
			this.panel1.Controls.Add(this.pbHV2);
			this.panel1.Controls.Add(this.label5);
			this.panel1.Controls.Add(this.cbMore);
			this.panel1.Controls.Add(this.txtil);
			this.panel1.Controls.Add(this.pbHV1);
			this.panel1.Controls.Add(this.txthv1);
			this.panel1.Controls.Add(this.pbTM2);
			this.panel1.Controls.Add(this.txt2hv1);
			this.panel1.Controls.Add(this.txthv2);
			this.panel1.Controls.Add(this.pbTM1);
			this.panel1.Controls.Add(this.txt2hv2);
			this.panel1.Controls.Add(this.txttm1);
			this.panel1.Controls.Add(this.txt2tm2);
			this.panel1.Controls.Add(this.txt2tm1);
			this.panel1.Controls.Add(this.txttm2);
			this.panel1.Location = new System.Drawing.Point(3, 3);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(220, 210);
			this.panel1.TabIndex = 22;
			// 
			// txtRunTime
			// 
			this.txtRunTime.AutoSize = true;
			this.txtRunTime.Location = new System.Drawing.Point(8, 185);
			this.txtRunTime.Name = "txtRunTime";
			this.txtRunTime.Size = new System.Drawing.Size(13, 13);
			this.txtRunTime.TabIndex = 25;
			this.txtRunTime.Text = "0";
			this.txtRunTime.Visible = false;
			// 
			// txtName
			// 
			this.txtName.AutoSize = true;
			this.txtName.Location = new System.Drawing.Point(3, 0);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(77, 13);
			this.txtName.TabIndex = 24;
			this.txtName.Text = "Sequencer";
			// 
			// pbInterlock
			// 
			this.pbInterlock.Location = new System.Drawing.Point(7, 23);
			this.pbInterlock.MaximumSize = new System.Drawing.Size(18, 18);
			this.pbInterlock.Name = "pbInterlock";
			this.pbInterlock.Size = new System.Drawing.Size(18, 18);
			this.pbInterlock.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbInterlock.TabIndex = 1;
			this.pbInterlock.TabStop = false;
			// 
			// pbDO4
			// 
			this.pbDO4.Location = new System.Drawing.Point(194, 156);
			this.pbDO4.MaximumSize = new System.Drawing.Size(18, 18);
			this.pbDO4.Name = "pbDO4";
			this.pbDO4.Size = new System.Drawing.Size(18, 18);
			this.pbDO4.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbDO4.TabIndex = 0;
			this.pbDO4.TabStop = false;
			// 
			// pbDO3
			// 
			this.pbDO3.Location = new System.Drawing.Point(171, 156);
			this.pbDO3.MaximumSize = new System.Drawing.Size(18, 18);
			this.pbDO3.Name = "pbDO3";
			this.pbDO3.Size = new System.Drawing.Size(18, 18);
			this.pbDO3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbDO3.TabIndex = 0;
			this.pbDO3.TabStop = false;
			// 
			// pbDO2
			// 
			this.pbDO2.Location = new System.Drawing.Point(147, 156);
			this.pbDO2.MaximumSize = new System.Drawing.Size(18, 18);
			this.pbDO2.Name = "pbDO2";
			this.pbDO2.Size = new System.Drawing.Size(18, 18);
			this.pbDO2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbDO2.TabIndex = 0;
			this.pbDO2.TabStop = false;
			// 
			// pbDO1
			// 
			this.pbDO1.Location = new System.Drawing.Point(123, 156);
			this.pbDO1.MaximumSize = new System.Drawing.Size(18, 18);
			this.pbDO1.Name = "pbDO1";
			this.pbDO1.Size = new System.Drawing.Size(18, 18);
			this.pbDO1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbDO1.TabIndex = 0;
			this.pbDO1.TabStop = false;
			// 
			// pbHV2
			// 
			this.pbHV2.Location = new System.Drawing.Point(7, 130);
			this.pbHV2.MaximumSize = new System.Drawing.Size(18, 18);
			this.pbHV2.Name = "pbHV2";
			this.pbHV2.Size = new System.Drawing.Size(18, 18);
			this.pbHV2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbHV2.TabIndex = 0;
			this.pbHV2.TabStop = false;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(73, 159);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(44, 13);
			this.label5.TabIndex = 0;
			this.label5.Text = "Outputs";
			// 
			// cbMore
			// 
			this.cbMore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cbMore.Appearance = System.Windows.Forms.Appearance.Button;
			this.cbMore.Location = new System.Drawing.Point(152, 180);
			this.cbMore.Name = "cbMore";
			this.cbMore.Size = new System.Drawing.Size(60, 23);
			this.cbMore.TabIndex = 20;
			this.cbMore.Text = "More...";
			this.cbMore.UseVisualStyleBackColor = true;
			this.cbMore.CheckedChanged += new System.EventHandler(this.cbMore_CheckedChanged);
			// 
			// txtil
			// 
			this.txtil.Location = new System.Drawing.Point(29, 23);
			this.txtil.Name = "txtil";
			this.txtil.Size = new System.Drawing.Size(183, 21);
			this.txtil.TabIndex = 1;
			this.txtil.Text = "---";
			this.txtil.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// pbHV1
			// 
			this.pbHV1.Location = new System.Drawing.Point(7, 104);
			this.pbHV1.MaximumSize = new System.Drawing.Size(18, 18);
			this.pbHV1.Name = "pbHV1";
			this.pbHV1.Size = new System.Drawing.Size(18, 18);
			this.pbHV1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbHV1.TabIndex = 0;
			this.pbHV1.TabStop = false;
			// 
			// txthv1
			// 
			this.txthv1.Location = new System.Drawing.Point(29, 103);
			this.txthv1.Name = "txthv1";
			this.txthv1.Size = new System.Drawing.Size(74, 21);
			this.txthv1.TabIndex = 13;
			this.txthv1.Text = "---";
			this.txthv1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// pbTM2
			// 
			this.pbTM2.Location = new System.Drawing.Point(7, 78);
			this.pbTM2.MaximumSize = new System.Drawing.Size(18, 18);
			this.pbTM2.Name = "pbTM2";
			this.pbTM2.Size = new System.Drawing.Size(18, 18);
			this.pbTM2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbTM2.TabIndex = 0;
			this.pbTM2.TabStop = false;
			// 
			// txt2hv1
			// 
			this.txt2hv1.Location = new System.Drawing.Point(109, 104);
			this.txt2hv1.Name = "txt2hv1";
			this.txt2hv1.Size = new System.Drawing.Size(111, 21);
			this.txt2hv1.TabIndex = 14;
			this.txt2hv1.Text = "---";
			this.txt2hv1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txthv2
			// 
			this.txthv2.Location = new System.Drawing.Point(29, 129);
			this.txthv2.Name = "txthv2";
			this.txthv2.Size = new System.Drawing.Size(74, 21);
			this.txthv2.TabIndex = 18;
			this.txthv2.Text = "---";
			this.txthv2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// pbTM1
			// 
			this.pbTM1.Location = new System.Drawing.Point(7, 52);
			this.pbTM1.MaximumSize = new System.Drawing.Size(18, 18);
			this.pbTM1.Name = "pbTM1";
			this.pbTM1.Size = new System.Drawing.Size(18, 18);
			this.pbTM1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbTM1.TabIndex = 0;
			this.pbTM1.TabStop = false;
			// 
			// txt2hv2
			// 
			this.txt2hv2.Location = new System.Drawing.Point(109, 130);
			this.txt2hv2.Name = "txt2hv2";
			this.txt2hv2.Size = new System.Drawing.Size(111, 21);
			this.txt2hv2.TabIndex = 19;
			this.txt2hv2.Text = "---";
			this.txt2hv2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txttm1
			// 
			this.txttm1.Location = new System.Drawing.Point(29, 51);
			this.txttm1.Name = "txttm1";
			this.txttm1.Size = new System.Drawing.Size(74, 21);
			this.txttm1.TabIndex = 4;
			this.txttm1.Text = "Disconnected";
			this.txttm1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txt2tm2
			// 
			this.txt2tm2.Location = new System.Drawing.Point(109, 78);
			this.txt2tm2.Name = "txt2tm2";
			this.txt2tm2.Size = new System.Drawing.Size(111, 21);
			this.txt2tm2.TabIndex = 9;
			this.txt2tm2.Text = "---";
			this.txt2tm2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txt2tm1
			// 
			this.txt2tm1.Location = new System.Drawing.Point(109, 52);
			this.txt2tm1.Name = "txt2tm1";
			this.txt2tm1.Size = new System.Drawing.Size(111, 21);
			this.txt2tm1.TabIndex = 5;
			this.txt2tm1.Text = "---";
			this.txt2tm1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txttm2
			// 
			this.txttm2.Location = new System.Drawing.Point(29, 77);
			this.txttm2.Name = "txttm2";
			this.txttm2.Size = new System.Drawing.Size(74, 21);
			this.txttm2.TabIndex = 8;
			this.txttm2.Text = "---";
			this.txttm2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.cbd4);
			this.panel2.Controls.Add(this.cbd3);
			this.panel2.Controls.Add(this.cbd2);
			this.panel2.Controls.Add(this.cbd1);
			this.panel2.Controls.Add(this.label1);
			this.panel2.Controls.Add(this.bnSet);
			this.panel2.Controls.Add(this.label2);
			this.panel2.Controls.Add(this.cbImmediate);
			this.panel2.Controls.Add(this.label3);
			this.panel2.Controls.Add(this.txtvhv2);
			this.panel2.Controls.Add(this.txtArmNote);
			this.panel2.Controls.Add(this.label4);
			this.panel2.Controls.Add(this.label7);
			this.panel2.Controls.Add(this.txtvhv1);
			this.panel2.Controls.Add(this.cbhv1);
			this.panel2.Controls.Add(this.cbtm2);
			this.panel2.Controls.Add(this.cbhv2);
			this.panel2.Controls.Add(this.cbtm1);
			this.panel2.Location = new System.Drawing.Point(229, 3);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(220, 210);
			this.panel2.TabIndex = 23;
			// 
			// cbd4
			// 
			this.cbd4.AutoSize = true;
			this.cbd4.Location = new System.Drawing.Point(121, 158);
			this.cbd4.Name = "cbd4";
			this.cbd4.Size = new System.Drawing.Size(15, 14);
			this.cbd4.TabIndex = 22;
			this.cbd4.UseVisualStyleBackColor = true;
			// 
			// cbd3
			// 
			this.cbd3.AutoSize = true;
			this.cbd3.Location = new System.Drawing.Point(100, 158);
			this.cbd3.Name = "cbd3";
			this.cbd3.Size = new System.Drawing.Size(15, 14);
			this.cbd3.TabIndex = 22;
			this.cbd3.UseVisualStyleBackColor = true;
			// 
			// cbd2
			// 
			this.cbd2.AutoSize = true;
			this.cbd2.Location = new System.Drawing.Point(81, 158);
			this.cbd2.Name = "cbd2";
			this.cbd2.Size = new System.Drawing.Size(15, 14);
			this.cbd2.TabIndex = 22;
			this.cbd2.UseVisualStyleBackColor = true;
			// 
			// cbd1
			// 
			this.cbd1.AutoSize = true;
			this.cbd1.Location = new System.Drawing.Point(60, 158);
			this.cbd1.Name = "cbd1";
			this.cbd1.Size = new System.Drawing.Size(15, 14);
			this.cbd1.TabIndex = 22;
			this.cbd1.UseVisualStyleBackColor = true;
			// 
			// txtArmNote
			// 
			this.txtArmNote.Location = new System.Drawing.Point(3, 23);
			this.txtArmNote.Name = "txtArmNote";
			this.txtArmNote.Size = new System.Drawing.Size(149, 21);
			this.txtArmNote.TabIndex = 1;
			this.txtArmNote.Text = "Arm device to use controls";
			this.txtArmNote.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.txtArmNote.Visible = false;
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(3, 158);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(44, 13);
			this.label7.TabIndex = 0;
			this.label7.Text = "Outputs";
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.ColumnCount = 2;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.panel2, 1, 0);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 1;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(452, 216);
			this.tableLayoutPanel1.TabIndex = 24;
			// 
			// statusImages
			// 
			this.statusImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("statusImages.ImageStream")));
			this.statusImages.TransparentColor = System.Drawing.Color.Transparent;
			this.statusImages.Images.SetKeyName(0, "InterlockOpen.png");
			this.statusImages.Images.SetKeyName(1, "InterlockClosed.png");
			this.statusImages.Images.SetKeyName(2, "Lightning.png");
			this.statusImages.Images.SetKeyName(3, "ground.png");
			this.statusImages.Images.SetKeyName(4, "OpenCircuit.png");
			this.statusImages.Images.SetKeyName(5, "QuestionMark.png");
			this.statusImages.Images.SetKeyName(6, "CurrentControl.png");
			this.statusImages.Images.SetKeyName(7, "VoltageControl.png");
			this.statusImages.Images.SetKeyName(8, "Low.png");
			this.statusImages.Images.SetKeyName(9, "High.png");
			this.statusImages.Images.SetKeyName(10, "disconnected.png");
			this.statusImages.Images.SetKeyName(11, "LowCC.png");
			this.statusImages.Images.SetKeyName(12, "HighCC.png");
			// 
			// ImmediateController
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "ImmediateController";
			this.Size = new System.Drawing.Size(452, 216);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbInterlock)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbDO4)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbDO3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbDO2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbDO1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbHV2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbHV1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbTM2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbTM1)).EndInit();
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Indexes into statusImages, and they must match the SetKeyName order in
		/// InitializeComponent; reordering either side changes which picture appears.
		/// </summary>
		private static class ImageNames  {
			public const int InterlockOpen = 0;
			public const int InterlockClosed = 1;
			public const int Lightning = 2;
			public const int Ground = 3;
			public const int OpenCircuit = 4;
			public const int QuestionMark = 5;
			public const int CurrentControl = 6;
			public const int VoltageControl = 7;
			public const int Low = 8;
			public const int High = 9;
			public const int Disconnected = 10;
			public const int LowCC = 11;
			public const int HighCC = 12;
		}

		#region Update Status Lights

		/// <summary>
		/// Disconnected takes precedence over Disarmed. For example, with NameText "A", a connected
		/// device that is not OK gives "A (Disarmed)".
		/// </summary>
		private void SetName() {
			string s = NameText;

			if (Who == null || !Who.Connected)
				s += " (Disconnected)";
			else if (!Who.OK || Who.Interlock != InterlockState.InterlockOK)
				s += " (Disarmed)";

			txtName.Text = s;
		}

		public void UpdateStuff() {
			txtRunTime.Text = "Run Time: "+ RunTime.ToString();

			// interlockOK also requires OK, so a device that is not OK counts as not armed
			// whatever its interlock reports.
			bool olOK = Who != null && Who.OK;
			bool interlockOK = olOK && Who.Interlock == InterlockState.InterlockOK;

			panel1.Enabled = olOK;
			SetName();

			// Readings are blanked to "---" whenever the device is unusable, so stale values are
			// never left on screen.
			if (Who == null || !Who.Connected || !interlockOK) {
				panel2.Enabled = false;

				txthv1.Text = "---";
				txthv2.Text = "---";
				txttm1.Text = "---";
				txttm2.Text = "---";
				txt2hv1.Text = "---";
				txt2hv2.Text = "---";
				txt2tm1.Text = "---";
				txt2tm2.Text = "---";
			} else {
				txthv1.Text = Types.ToString(Who.HV1);
				txthv2.Text = Types.ToString(Who.HV2);
				txttm1.Text = Types.ToString(Who.TM1);
				txttm2.Text = Types.ToString(Who.TM2);

				// Each part appears only when its valid flag is set. With current 5 valid and
				// voltage invalid, this gives "5 µA "; with both invalid, it gives an empty
				// string.
				txt2hv1.Text = (Who.ReadingHV1_I_Valid ? (Who.ReadingHV1_I+" µA ") : "")
					+ (Who.ReadingHV1_V_Valid ? (Who.ReadingHV1_V + " V") : "");
				txt2hv2.Text = (Who.ReadingHV2_I_Valid ? (Who.ReadingHV2_I+" µA ") : "")
					+ (Who.ReadingHV2_V_Valid ? (Who.ReadingHV2_V + " V") : "");
				txt2tm1.Text = (Who.ReadingTM1_I_Valid ? (Who.ReadingTM1_I+" µA ") : "")
					+ (Who.ReadingTM1_V_Valid ? (Who.ReadingTM1_V + " V") : "");
				txt2tm2.Text = (Who.ReadingTM2_I_Valid ? (Who.ReadingTM2_I+" µA ") : "")
					+ (Who.ReadingTM2_V_Valid ? (Who.ReadingTM2_V + " V") : "");
			}

			//no lights
			if (Who == null || !Who.Connected) return;

			//set the Do images
			{
				// Four boxes are indexed by the DigOut entries, so DigOut must have at most four
				// elements.
				PictureBox[] dos = new PictureBox[] { pbDO1, pbDO2, pbDO3, pbDO4 };
				DOState[] state = Who.DigOut;
				bool pullup = Who.DOPullup;
				for (int i = 0; i < state.Length; i++) {
					Image im = null;
					switch (state[i]) {
						// DOPullup selects the High/Low images, otherwise the CC variants. Any
						// other state leaves im null, which clears the picture.
						case DOState.DOHigh: im = statusImages.Images[pullup ? ImageNames.High : ImageNames.HighCC]; break;
						case DOState.DOLow: im = statusImages.Images[pullup ? ImageNames.Low : ImageNames.LowCC]; break;
					}
					dos[i].Image = im;
				}
			}

			if (!tableLayoutPanel1.Visible) tableLayoutPanel1.Visible = true;


			//enable panel 2 as appropriate
			panel2.Enabled = interlockOK;
			// The arm hint replaces the disabled controls while the interlock is not OK.
			txtArmNote.Visible = !interlockOK;

			txtil.Text = Types.ToString(Who.Interlock);
			switch (Who.Interlock) {
				case InterlockState.InterlockOpen:
					pbInterlock.Image = statusImages.Images[ImageNames.InterlockOpen];
					break;
				case InterlockState.InterlockOK:
					pbInterlock.Image = statusImages.Images[ImageNames.InterlockClosed];
					break;
				default:
					pbInterlock.Image = statusImages.Images[ImageNames.QuestionMark];
					break;
			}

			// When not armed, NotReady is substituted so the default branch shows the question
			// mark instead of a possibly stale state.
			switch ((interlockOK) ? Who.HV1 : HVState.HVNotReady) {
				case HVState.HVGround: pbHV1.Image = statusImages.Images[ImageNames.Ground]; break;
				case HVState.HVOpenCircuit: pbHV1.Image = statusImages.Images[ImageNames.OpenCircuit]; break;
				case HVState.HVControlV: pbHV1.Image = statusImages.Images[ImageNames.VoltageControl]; break;
				case HVState.HVDisconnected: pbHV1.Image = statusImages.Images[ImageNames.Disconnected]; break;
				default: pbHV1.Image = statusImages.Images[ImageNames.QuestionMark]; break;
			}
			switch ((interlockOK) ? Who.HV2 : HVState.HVNotReady) {
				case HVState.HVControlV: pbHV2.Image = statusImages.Images[ImageNames.VoltageControl]; break;
				case HVState.HVGround: pbHV2.Image = statusImages.Images[ImageNames.Ground]; break;
				case HVState.HVOpenCircuit: pbHV2.Image = statusImages.Images[ImageNames.OpenCircuit]; break;
				case HVState.HVDisconnected: pbHV2.Image = statusImages.Images[ImageNames.Disconnected]; break;
				default: pbHV2.Image = statusImages.Images[ImageNames.QuestionMark]; break;
			}
			// Meters have no control-mode image, so any state other than open, ground or
			// disconnected shows the question mark.
			switch ((interlockOK) ? Who.TM1 : TMState.TMNotReady) {
				case TMState.TMOpenCircuit: pbTM1.Image = statusImages.Images[ImageNames.OpenCircuit]; break;
				case TMState.TMGround: pbTM1.Image = statusImages.Images[ImageNames.Ground]; break;
				case TMState.TMDisconnected: pbTM1.Image = statusImages.Images[ImageNames.Disconnected]; break;
				default: pbTM1.Image = statusImages.Images[ImageNames.QuestionMark]; break;
			}
			switch ((interlockOK) ? Who.TM2 : TMState.TMNotReady) {
				case TMState.TMOpenCircuit: pbTM2.Image = statusImages.Images[ImageNames.OpenCircuit]; break;
				case TMState.TMGround: pbTM2.Image = statusImages.Images[ImageNames.Ground]; break;
				case TMState.TMDisconnected: pbTM2.Image = statusImages.Images[ImageNames.Disconnected]; break;
				default: pbTM2.Image = statusImages.Images[ImageNames.QuestionMark]; break;
			}
		}
		#endregion

		#region Events

		//enable or disable voltage box as needed
		private void cbhv1_SelectedIndexChanged(object sender, System.EventArgs e) {
			// Combo index k stands for HVFunc value k+1, which Set also relies on. The voltage box
			// is editable only when HVGoControlV is selected.
			txtvhv1.Enabled = cbhv1.SelectedIndex == (int)HVFunc.HVGoControlV-1;
			if (cbImmediate.Checked) Set();
		}

		//enable or disable voltage box as needed
		private void cbhv2_SelectedIndexChanged(object sender, System.EventArgs e) {
			txtvhv2.Enabled = cbhv2.SelectedIndex == (int)HVFunc.HVGoControlV-1;
			if (cbImmediate.Checked) Set();
		}

		private void cbtm1_SelectedIndexChanged(object sender, System.EventArgs e) {
			if (cbImmediate.Checked) Set();
		}

		private void cbtm2_SelectedIndexChanged(object sender, System.EventArgs e) {
			if (cbImmediate.Checked) Set();
		}

		private void bnSet_Click(object sender, System.EventArgs e) {
			Set();
		}

		private void cbImmediate_CheckedChanged(object sender, System.EventArgs e) {
			// In immediate mode every edit already calls Set, so the button is disabled.
			bnSet.Enabled = !cbImmediate.Checked;
		}

		//set to selected mode
		private void Set() {
			// Each index is shifted by one to get the enum value, which matches the offset used in
			// the selection handlers.
			HVFunc hf1 = (HVFunc)(cbhv1.SelectedIndex+1);
			double v1 = 0;
			// Empty or unparsable text sends 0 volts. The value is sent even when the box is
			// disabled.
			if (!double.TryParse(txtvhv1.Text, out v1)) v1 = 0;
			HVFunc hf2 = (HVFunc)(cbhv2.SelectedIndex+1);
			double v2 = 0;
			if (!double.TryParse(txtvhv2.Text, out v2)) v2 = 0;
			TMFunc tf1 = (TMFunc)(cbtm1.SelectedIndex+1);
			TMFunc tf2 = (TMFunc)(cbtm2.SelectedIndex+1);

			//set immediately
			Who.HV1Do(hf1, v1);
			Who.HV2Do(hf2, v2);
			Who.TM1Do(tf1);
			Who.TM2Do(tf2);
			// The second argument is the output number: cbd1 through cbd4 map to 0 through 3.
			// Unchecked boxes drive their outputs low rather than leaving them unchanged.
			Who.DODo(cbd1.Checked ? DOFunc.DOGoHigh : DOFunc.DOGoLow, 0);
			Who.DODo(cbd2.Checked ? DOFunc.DOGoHigh : DOFunc.DOGoLow, 1);
			Who.DODo(cbd3.Checked ? DOFunc.DOGoHigh : DOFunc.DOGoLow, 2);
			Who.DODo(cbd4.Checked ? DOFunc.DOGoHigh : DOFunc.DOGoLow, 3);
			// Called only after all per-channel requests have been made.
			Who.DoAll();
		}

		#endregion

		private void txtvhv1_TextChanged(object sender, System.EventArgs e) {
			// In immediate mode each keystroke sends a Set, so typing "150" sends 1, then 15, then
			// 150.
			if (cbImmediate.Checked) Set();
		}
		private void txtvhv2_TextChanged(object sender, System.EventArgs e) {
			if (cbImmediate.Checked) Set();
		}


		/// <summary>
		/// Stores the base caption and refreshes the label at once, without waiting for
		/// UpdateStuff.
		/// </summary>
		public void SetName(string s) {
			NameText = s;
			SetName();
		}

		private void cbMore_CheckedChanged(object sender, System.EventArgs e) {
			MoreOrLess();
		}

		//apparently this is the only way to get a total 2 column setup resizing right
		//since the preferred width changes depending on controls in column 2
		//update panel2 to autosize each time it is hidden/shown
		private void MoreOrLess() {
			bool more = cbMore.Checked;
			panel2.Visible = more;

			// AutoSize lets column 1 fit panel2. Absolute width 0 removes the column, so the
			// GrowAndShrink control narrows to panel1 alone.
			if (more) tableLayoutPanel1.ColumnStyles[1].SizeType = SizeType.AutoSize;
			else {
				tableLayoutPanel1.ColumnStyles[1].SizeType = SizeType.Absolute;
				tableLayoutPanel1.ColumnStyles[1].Width = 0;
			}
		}

		public void ShowRunTime(bool show) {
			// Showing clears the text until the next UpdateStuff writes "Run Time: n".
			if (show) txtRunTime.Text = "";
			txtRunTime.Visible = show;
		}
	}
}
