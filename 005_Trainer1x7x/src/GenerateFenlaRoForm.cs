/*
 * Builds hex command frames and shows them in an editable text box. A frame is a marker byte
 * (0x55, or 0xA5 with I2c version checked), the address, a checksum, the data length and the
 * command code, each of the last three 16-bit big-endian at bytes 2, 4 and 6, followed by data.
 * The handlers lay out the header, fill in the data and call CalculateChecksum last. The
 * recalculate button applies the same step to hand-edited text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Trainer1x7x
{
    public class GenerateFenlaRoForm : Form
    {
        private GroupBox groupBox1;
        private TextBox m_CommandText;
        private GroupBox groupBox2;
        private NumericUpDown m_MonitorAddressValue;
        private Label label1;
        private Button button1;
        private Button m_InsertCommandButton;
        private ComboBox m_CommandCombo;
        private Label label2;
        private Button m_InsertReadCommandButton;
        private NumericUpDown m_SectorValue;
        private Label label3;
        private CheckBox m_i2c_version_check;
        private System.ComponentModel.IContainer components = null;

        public GenerateFenlaRoForm()
        {
            InitializeComponent();
        }

        enum FenlaRoCommands
        {
            SelectRequest = 0x00,
            AckResponse = 0x01,
            UnlockRequest = 0x02,
            LockRequest = 0x03,
            WriteRequest = 0x04,
            ReadRequest = 0x05,
            ReadResponse = 0x06,
            StatusRequest = 0x07,
            StatusResponse = 0x08,
            SetupRequest = 0x09,
            StreamRequest = 0x0A,
            StreamResponse = 0x0B,
            MultidropRequest = 0x0C,
            WriteExRequest = 0x0D,
            ReadExRequest = 0x0E,
            ReadExResponse = 0x0F,
            FirmwareRequest = 0x10,
            FirmwareResponse = 0x11,
            BridgeRequest = 0x12,
            BridgeResponse = 0x13,
        }

        private void SetCommand(byte[] command)
        {
        }
        /// <summary>
        /// Adds byte b to the low half of the sum and its complement to the high half, and carries
        /// from the low byte spill upward. Example: 0 plus 0x12 gives 0x12 + 0xED00 = 0xED12, and
        /// adding 0x00 then gives 0xED12 + 0xFF00 = 0x1EC12, kept as 0xEC12.
        /// </summary>
        ushort checksum_add(ushort a, ushort b)
        {
            return (ushort)((a + b + ((~b << 8) & 0xFF00)) & 0xFFFF);
        }
        ushort get_checksum(byte[] buffer, int offset, int length)
        {
            ushort sum = 0;

            for (int i = 0; i < length; i++)
                sum = checksum_add(sum, buffer[offset + i]);

            return sum;
        }
        /// <summary>
        /// The length is written first because the checksum covers byte 4 to the end, including the
        /// length and the command, but not bytes 0–3. Arrays shorter than six bytes are left
        /// unchanged.
        /// </summary>
        void CalculateChecksum(ref byte[] command, int data_length)
        {
            if (command == null || command.Length < 6) return;

            command[4] = (byte)((data_length >> 8) & 0xFF);
            command[5] = (byte)((data_length) & 0xFF);

            ushort sum = get_checksum(command, 4, command.Length - 4);

            command[2] = (byte)((sum >> 8) & 0xFF);
            command[3] = (byte)((sum) & 0xFF);
        }

        /// <summary>
        /// Replaces the designer's list with every enum name, so each code defined here can be
        /// chosen.
        /// </summary>
        private void GenerateFenlaRoForm_Load(object sender, EventArgs e)
        {
            m_CommandCombo.Items.Clear();
            m_CommandCombo.Items.AddRange(Enum.GetNames(typeof(FenlaRoCommands)));
        }

        private void button1_Click(object sender, EventArgs e)
        {
            byte[] command = TrainerDialog.ConvertHexFromString(m_CommandText.Text);
            // The spin-box address overwrites byte 1. The data length is the byte count minus the
            // 8- or 13-byte header, and the checksum is recomputed from it.
            if (command != null && command.Length > 1) command[1] = (byte)m_MonitorAddressValue.Value;
            int data_length = command.Length - (m_i2c_version_check.Checked ? 13 : 8);
            CalculateChecksum(ref command, data_length);
            m_CommandText.Text = TrainerDialog.ConvertStringFromHex(command, 0, command.Length);
        }

        byte[] GenerateCommand(int slave_address, FenlaRoCommands cmd, int data_length, bool i2c_version)
        {
            byte[] command;
            if (!i2c_version) command = new byte[8 + data_length]; else command = new byte[13 + data_length];

            command[0] = i2c_version ? (byte)0xA5 : (byte)0x55;
            command[1] = (byte)slave_address;
            command[6] = (byte)(((ushort)cmd >> 8) & 0xFF);
            command[7] = (byte)(((ushort)cmd) & 0xFF);

            return command;
        }

        private void m_InsertCommandButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Enum.Parse throws on an empty or unknown name, and the catch reports this as an
                // unknown command. It also accepts a numeric string.
                FenlaRoCommands cmd = (FenlaRoCommands)Enum.Parse(typeof(FenlaRoCommands), m_CommandCombo.Text);
                byte[] command = GenerateCommand((int)m_MonitorAddressValue.Value, cmd, 0, m_i2c_version_check.Checked);
                CalculateChecksum(ref command, 0);
                m_CommandText.Text = TrainerDialog.ConvertStringFromHex(command, 0, command.Length);
            }
            catch (Exception)
            {
                MessageBox.Show("Unknown command", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void m_InsertReadCommandButton_Click(object sender, EventArgs e)
        {
            // The sector fills the last four bytes as big-endian data. Example: the default 2046
            // (0x7FE) gives 00 00 07 FE, making a 12-byte plain frame.
            byte[] command = GenerateCommand((int)m_MonitorAddressValue.Value, FenlaRoCommands.ReadRequest, 4, m_i2c_version_check.Checked);
            command[command.Length - 4] = (byte)(((int)m_SectorValue.Value & 0xFF000000) >> 24);
            command[command.Length - 3] = (byte)(((int)m_SectorValue.Value & 0x00FF0000) >> 16);
            command[command.Length - 2] = (byte)(((int)m_SectorValue.Value & 0x0000FF00) >> 8);
            command[command.Length - 1] = (byte)(((int)m_SectorValue.Value & 0x000000FF) >> 0);
            CalculateChecksum(ref command, 4);
            m_CommandText.Text = TrainerDialog.ConvertStringFromHex(command, 0, command.Length);
        }

        protected override void Dispose(bool disposing) { if (disposing && (components != null)) { components.Dispose(); } base.Dispose(disposing); }
        /// <summary>
        /// The spin boxes limit the address to 0–255, so the byte cast keeps it whole, and limit
        /// the sector to 0–99999, preset to 2046.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GenerateFenlaRoForm));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_CommandText = new System.Windows.Forms.TextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.m_i2c_version_check = new System.Windows.Forms.CheckBox();
            this.m_InsertReadCommandButton = new System.Windows.Forms.Button();
            this.m_SectorValue = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.m_InsertCommandButton = new System.Windows.Forms.Button();
            this.m_CommandCombo = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.m_MonitorAddressValue = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_SectorValue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_MonitorAddressValue)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.m_CommandText);
            this.groupBox1.Location = new System.Drawing.Point(12, 188);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(286, 132);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Command";
            // 
            // m_CommandText
            // 
            this.m_CommandText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.m_CommandText.Location = new System.Drawing.Point(6, 19);
            this.m_CommandText.Multiline = true;
            this.m_CommandText.Name = "m_CommandText";
            this.m_CommandText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.m_CommandText.Size = new System.Drawing.Size(274, 107);
            this.m_CommandText.TabIndex = 0;
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.m_i2c_version_check);
            this.groupBox2.Controls.Add(this.m_InsertReadCommandButton);
            this.groupBox2.Controls.Add(this.m_SectorValue);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.m_InsertCommandButton);
            this.groupBox2.Controls.Add(this.m_CommandCombo);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.button1);
            this.groupBox2.Controls.Add(this.m_MonitorAddressValue);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Location = new System.Drawing.Point(12, 12);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(286, 170);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Params";
            // 
            // m_i2c_version_check
            // 
            this.m_i2c_version_check.AutoSize = true;
            this.m_i2c_version_check.Location = new System.Drawing.Point(87, 140);
            this.m_i2c_version_check.Name = "m_i2c_version_check";
            this.m_i2c_version_check.Size = new System.Drawing.Size(78, 17);
            this.m_i2c_version_check.TabIndex = 10;
            this.m_i2c_version_check.Text = "I2c version";
            this.m_i2c_version_check.UseVisualStyleBackColor = true;
            // 
            // m_InsertReadCommandButton
            // 
            this.m_InsertReadCommandButton.Location = new System.Drawing.Point(206, 112);
            this.m_InsertReadCommandButton.Name = "m_InsertReadCommandButton";
            this.m_InsertReadCommandButton.Size = new System.Drawing.Size(51, 23);
            this.m_InsertReadCommandButton.TabIndex = 9;
            this.m_InsertReadCommandButton.Text = "Insert";
            this.m_InsertReadCommandButton.UseVisualStyleBackColor = true;
            this.m_InsertReadCommandButton.Click += new System.EventHandler(this.m_InsertReadCommandButton_Click);
            // 
            // m_SectorValue
            // 
            this.m_SectorValue.Location = new System.Drawing.Point(87, 114);
            this.m_SectorValue.Maximum = new decimal(new int[] { 99999, 0, 0, 0 });
            this.m_SectorValue.Name = "m_SectorValue";
            this.m_SectorValue.Size = new System.Drawing.Size(71, 20);
            this.m_SectorValue.TabIndex = 8;
            this.m_SectorValue.Value = new decimal(new int[] { 2046, 0, 0, 0 });
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(19, 117);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(65, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "Read sector";
            // 
            // m_InsertCommandButton
            // 
            this.m_InsertCommandButton.Location = new System.Drawing.Point(206, 85);
            this.m_InsertCommandButton.Name = "m_InsertCommandButton";
            this.m_InsertCommandButton.Size = new System.Drawing.Size(51, 23);
            this.m_InsertCommandButton.TabIndex = 5;
            this.m_InsertCommandButton.Text = "Insert";
            this.m_InsertCommandButton.UseVisualStyleBackColor = true;
            this.m_InsertCommandButton.Click += new System.EventHandler(this.m_InsertCommandButton_Click);
            // 
            // m_CommandCombo
            // 
            this.m_CommandCombo.FormattingEnabled = true;
            this.m_CommandCombo.Items.AddRange(new object[] {
            "ReadRequest",
            "ReadResponse",
            "WriteRequest",
            "LockRequest",
            "UnlockRequest",
            "StatusRequest",
            "StatusResponse",
            "SetupRequest",
            "StreamRequest",
            "StreamResponse",
            "MultidropRequest",
            "AckResponse",
            "SelectRequest",
            "BridgeRequest",
            "BridgeResponse"});
            this.m_CommandCombo.Location = new System.Drawing.Point(87, 87);
            this.m_CommandCombo.Name = "m_CommandCombo";
            this.m_CommandCombo.Size = new System.Drawing.Size(113, 21);
            this.m_CommandCombo.TabIndex = 4;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(19, 90);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(54, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Command";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(22, 53);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(235, 23);
            this.button1.TabIndex = 2;
            this.button1.Text = "Recalculate checksum and length";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // m_MonitorAddressValue
            // 
            this.m_MonitorAddressValue.Location = new System.Drawing.Point(107, 27);
            this.m_MonitorAddressValue.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
            this.m_MonitorAddressValue.Name = "m_MonitorAddressValue";
            this.m_MonitorAddressValue.Size = new System.Drawing.Size(47, 20);
            this.m_MonitorAddressValue.TabIndex = 1;
            this.m_MonitorAddressValue.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(19, 29);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(82, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Monitor-address";
            // 
            // GenerateFenlaRoForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(310, 332);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "GenerateFenlaRoForm";
            this.Text = "GenerateFenlaRoForm";
            this.Load += new System.EventHandler(this.GenerateFenlaRoForm_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_SectorValue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_MonitorAddressValue)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
