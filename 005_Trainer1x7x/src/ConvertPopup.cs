/*
 * Shows a hex string as 16- and 32-bit integers and a float, read once in the machine's byte order
 * under Little-Endian and once byte-reversed under Big-Endian. Both SetConvertionText and typing
 * in the box lead to ConvertHexString, which refreshes the labels from at most the first four
 * bytes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Trainer1x7x
{
    public class ConvertPopup : Form
    {
        private Label m_selectionLabel;
        private GroupBox groupBox1;
        private Label m_floatLabel;
        private Label m_int32Label;
        private Label m_uint32Label;
        private Label m_int16Label;
        private Label m_uint16Label;
        private GroupBox groupBox2;
        private Label m_be_floatLabel;
        private Label m_be_int32Label;
        private Label m_be_uint32Label;
        private Label m_be_int16Label;
        private Label m_be_uint16Label;
        private TextBox m_selectionText;
        private System.ComponentModel.IContainer components = null;

        public ConvertPopup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Exchanges neighbouring bytes pair by pair from offset, while the index stays below both
        /// length and the array's last index. With offset 0 and length 2, only bytes 0 and 1 trade
        /// places, and a one-byte array is left as it is.
        /// </summary>
        private void swap(ref byte[] arr, int offset, int length)
        {
            byte tmp;
            for (int i = offset; i < length && i < arr.Length - 1; i += 2)
            {
                tmp = arr[i];
                arr[i] = arr[i + 1];
                arr[i + 1] = tmp;
            }
        }

        /// <summary>
        /// Null or empty text returns false and leaves the box unchanged. Otherwise, assigning Text
        /// may already raise TextChanged, and the explicit call converts again so that its result
        /// can be returned.
        /// </summary>
        public bool SetConvertionText(string hex_string)
        {
            if (String.IsNullOrEmpty(hex_string)) return false;
            m_selectionText.Text = hex_string;
            return ConvertHexString(m_selectionText.Text);
        }

        private bool ConvertHexString(string hex_string)
        {
            try
            {
                byte[] bytes = TrainerDialog.ConvertHexFromString(hex_string);
                // Bytes beyond the fourth are dropped, and a type wider than the byte count keeps
                // its label's previous text. Example: on a little-endian machine, 12 34 56 78
                // gives UInt16 0x3412 and UInt32 0x78563412.
                if (bytes.Length > 4) Array.Resize(ref bytes, 4);
                string check_string = TrainerDialog.ConvertStringFromHex(bytes, 0, bytes.Length);
                if (bytes.Length >= 2) m_uint16Label.Text = "UInt16: " + BitConverter.ToUInt16(bytes, 0);
                if (bytes.Length >= 2) m_int16Label.Text = "Int16: " + BitConverter.ToInt16(bytes, 0);
                if (bytes.Length >= 4) m_uint32Label.Text = "UInt32: " + BitConverter.ToUInt32(bytes, 0);
                if (bytes.Length >= 4) m_int32Label.Text = "Int32: " + BitConverter.ToInt32(bytes, 0);
                if (bytes.Length >= 4) m_floatLabel.Text = "Float: " + BitConverter.ToSingle(bytes, 0);
                // Swapping bytes 0 and 1 reverses the 16-bit order, so 34 12 reads as 0x1234. The
                // swap is undone before the full reverse, so 78 56 34 12 reads as 0x12345678.
                swap(ref bytes, 0, 2);
                if (bytes.Length >= 2) m_be_uint16Label.Text = "UInt16: " + BitConverter.ToUInt16(bytes, 0);
                if (bytes.Length >= 2) m_be_int16Label.Text = "Int16: " + BitConverter.ToInt16(bytes, 0);
                swap(ref bytes, 0, 2);
                Array.Reverse(bytes);
                if (bytes.Length >= 4) m_be_uint32Label.Text = "UInt32: " + BitConverter.ToUInt32(bytes, 0);
                if (bytes.Length >= 4) m_be_int32Label.Text = "Int32: " + BitConverter.ToInt32(bytes, 0);
                if (bytes.Length >= 4) m_be_floatLabel.Text = "Float: " + BitConverter.ToSingle(bytes, 0);
                return true;
            }
            catch (Exception) { }
            return false;
        }

        private void m_selectionText_TextChanged(object sender, EventArgs e)
        {
            ConvertHexString(m_selectionText.Text);
        }

        protected override void Dispose(bool disposing) { if (disposing && (components != null)) { components.Dispose(); } base.Dispose(disposing); }
        private void InitializeComponent()
        {
            this.m_selectionLabel = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_floatLabel = new System.Windows.Forms.Label();
            this.m_int32Label = new System.Windows.Forms.Label();
            this.m_uint32Label = new System.Windows.Forms.Label();
            this.m_int16Label = new System.Windows.Forms.Label();
            this.m_uint16Label = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.m_be_floatLabel = new System.Windows.Forms.Label();
            this.m_be_int32Label = new System.Windows.Forms.Label();
            this.m_be_uint32Label = new System.Windows.Forms.Label();
            this.m_be_int16Label = new System.Windows.Forms.Label();
            this.m_be_uint16Label = new System.Windows.Forms.Label();
            this.m_selectionText = new System.Windows.Forms.TextBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_selectionLabel
            // 
            this.m_selectionLabel.AutoSize = true;
            this.m_selectionLabel.Location = new System.Drawing.Point(12, 9);
            this.m_selectionLabel.Name = "m_selectionLabel";
            this.m_selectionLabel.Size = new System.Drawing.Size(54, 13);
            this.m_selectionLabel.TabIndex = 0;
            this.m_selectionLabel.Text = "Selection:";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.m_floatLabel);
            this.groupBox1.Controls.Add(this.m_int32Label);
            this.groupBox1.Controls.Add(this.m_uint32Label);
            this.groupBox1.Controls.Add(this.m_int16Label);
            this.groupBox1.Controls.Add(this.m_uint16Label);
            this.groupBox1.Location = new System.Drawing.Point(12, 32);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(112, 133);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Little-Endian";
            // 
            // m_floatLabel
            // 
            this.m_floatLabel.AutoSize = true;
            this.m_floatLabel.Location = new System.Drawing.Point(6, 105);
            this.m_floatLabel.Name = "m_floatLabel";
            this.m_floatLabel.Size = new System.Drawing.Size(33, 13);
            this.m_floatLabel.TabIndex = 10;
            this.m_floatLabel.Text = "Float:";
            // 
            // m_int32Label
            // 
            this.m_int32Label.AutoSize = true;
            this.m_int32Label.Location = new System.Drawing.Point(6, 82);
            this.m_int32Label.Name = "m_int32Label";
            this.m_int32Label.Size = new System.Drawing.Size(34, 13);
            this.m_int32Label.TabIndex = 9;
            this.m_int32Label.Text = "Int32:";
            // 
            // m_uint32Label
            // 
            this.m_uint32Label.AutoSize = true;
            this.m_uint32Label.Location = new System.Drawing.Point(6, 60);
            this.m_uint32Label.Name = "m_uint32Label";
            this.m_uint32Label.Size = new System.Drawing.Size(42, 13);
            this.m_uint32Label.TabIndex = 8;
            this.m_uint32Label.Text = "UInt32:";
            // 
            // m_int16Label
            // 
            this.m_int16Label.AutoSize = true;
            this.m_int16Label.Location = new System.Drawing.Point(6, 38);
            this.m_int16Label.Name = "m_int16Label";
            this.m_int16Label.Size = new System.Drawing.Size(34, 13);
            this.m_int16Label.TabIndex = 7;
            this.m_int16Label.Text = "Int16:";
            // 
            // m_uint16Label
            // 
            this.m_uint16Label.AutoSize = true;
            this.m_uint16Label.Location = new System.Drawing.Point(6, 16);
            this.m_uint16Label.Name = "m_uint16Label";
            this.m_uint16Label.Size = new System.Drawing.Size(42, 13);
            this.m_uint16Label.TabIndex = 6;
            this.m_uint16Label.Text = "UInt16:";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.m_be_floatLabel);
            this.groupBox2.Controls.Add(this.m_be_int32Label);
            this.groupBox2.Controls.Add(this.m_be_uint32Label);
            this.groupBox2.Controls.Add(this.m_be_int16Label);
            this.groupBox2.Controls.Add(this.m_be_uint16Label);
            this.groupBox2.Location = new System.Drawing.Point(130, 32);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(112, 133);
            this.groupBox2.TabIndex = 7;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Big-Endian";
            // 
            // m_be_floatLabel
            // 
            this.m_be_floatLabel.AutoSize = true;
            this.m_be_floatLabel.Location = new System.Drawing.Point(6, 105);
            this.m_be_floatLabel.Name = "m_be_floatLabel";
            this.m_be_floatLabel.Size = new System.Drawing.Size(33, 13);
            this.m_be_floatLabel.TabIndex = 10;
            this.m_be_floatLabel.Text = "Float:";
            // 
            // m_be_int32Label
            // 
            this.m_be_int32Label.AutoSize = true;
            this.m_be_int32Label.Location = new System.Drawing.Point(6, 82);
            this.m_be_int32Label.Name = "m_be_int32Label";
            this.m_be_int32Label.Size = new System.Drawing.Size(34, 13);
            this.m_be_int32Label.TabIndex = 9;
            this.m_be_int32Label.Text = "Int32:";
            // 
            // m_be_uint32Label
            // 
            this.m_be_uint32Label.AutoSize = true;
            this.m_be_uint32Label.Location = new System.Drawing.Point(6, 60);
            this.m_be_uint32Label.Name = "m_be_uint32Label";
            this.m_be_uint32Label.Size = new System.Drawing.Size(42, 13);
            this.m_be_uint32Label.TabIndex = 8;
            this.m_be_uint32Label.Text = "UInt32:";
            // 
            // m_be_int16Label
            // 
            this.m_be_int16Label.AutoSize = true;
            this.m_be_int16Label.Location = new System.Drawing.Point(6, 38);
            this.m_be_int16Label.Name = "m_be_int16Label";
            this.m_be_int16Label.Size = new System.Drawing.Size(34, 13);
            this.m_be_int16Label.TabIndex = 7;
            this.m_be_int16Label.Text = "Int16:";
            // 
            // m_be_uint16Label
            // 
            this.m_be_uint16Label.AutoSize = true;
            this.m_be_uint16Label.Location = new System.Drawing.Point(6, 16);
            this.m_be_uint16Label.Name = "m_be_uint16Label";
            this.m_be_uint16Label.Size = new System.Drawing.Size(42, 13);
            this.m_be_uint16Label.TabIndex = 6;
            this.m_be_uint16Label.Text = "UInt16:";
            // 
            // m_selectionText
            // 
            this.m_selectionText.Location = new System.Drawing.Point(72, 6);
            this.m_selectionText.Name = "m_selectionText";
            this.m_selectionText.Size = new System.Drawing.Size(170, 20);
            this.m_selectionText.TabIndex = 8;
            this.m_selectionText.TextChanged += new System.EventHandler(this.m_selectionText_TextChanged);
            // 
            // ConvertPopup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(256, 181);
            this.Controls.Add(this.m_selectionText);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.m_selectionLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConvertPopup";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Conversion";
            this.TopMost = true;
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
