/*
 * A dialog that assembles Modbus RTU request frames as hex text in the command box. It offers
 * three paths: re-stamping the slave address and CRC onto a frame typed by hand, building a frame
 * from a chosen function name and hex data, and building a read-input-registers frame from a
 * register number and a count. Each path converts between text and bytes through TrainerDialog.
 * Each also ends in CalculateCrc, which overwrites the frame's last two bytes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Trainer1x7x
{
    /// <summary>
    /// Builds Modbus RTU request frames: [0] slave address, [1] function code, data (multi-byte
    /// fields big-endian), CRC16 at the end, low byte first.
    /// </summary>
    public class GenerateModbusForm : Form
    {
        private GroupBox groupBox1;
        private TextBox m_CommandText;
        private GroupBox groupBox2;
        private NumericUpDown m_SlaveAddressValue;
        private Button m_RecalculateButton;
        private ComboBox m_FunctionCombo;
        private TextBox m_DataText;
        private Button m_InsertCommandButton;
        private NumericUpDown m_RegisterValue;
        private NumericUpDown m_CountValue;
        private Button m_InsertReadCommandButton;

        public GenerateModbusForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The names of these members fill the function combo, and Enum.Parse maps the chosen text
        /// back, so the numeric value of each member is the function byte written into the frame.
        /// </summary>
        enum ModbusFunctions
        {
            ReadCoils = 0x01,
            ReadDiscreteInputs = 0x02,
            ReadHoldingRegisters = 0x03,
            ReadInputRegisters = 0x04,
            WriteSingleCoil = 0x05,
            WriteSingleRegister = 0x06,
            WriteMultipleRegisters = 0x10,
            ReportSlaveId = 0x11,
        }

        /// <summary>
        /// Modbus CRC16: polynomial 0xA001 (reflected 0x8005), start value 0xFFFF.
        /// </summary>
        static ushort get_crc(byte[] buffer, int offset, int length)
        {
            ushort crc = 0xFFFF;
            for (int i = offset; i < offset + length; i++)
            {
                crc ^= buffer[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
            }
            return crc;
        }

        /// <summary>
        /// Writes the CRC of everything before the last two bytes into them, low byte first.
        /// Frames shorter than 4 bytes are left unchanged.
        /// </summary>
        void CalculateCrc(byte[] command)
        {
            if (command == null || command.Length < 4) return;
            ushort crc = get_crc(command, 0, command.Length - 2);
            command[command.Length - 2] = (byte)(crc & 0xFF);
            command[command.Length - 1] = (byte)((crc >> 8) & 0xFF);
        }

        byte[] GenerateCommand(int slave_address, ModbusFunctions function, byte[] data)
        {
            // The frame has 2 header bytes, the data and 2 CRC bytes, so 4 data bytes give an
            // 8-byte frame. The CRC slots stay zero until CalculateCrc fills them.
            byte[] command = new byte[4 + data.Length];
            command[0] = (byte)slave_address;
            command[1] = (byte)function;
            Array.Copy(data, 0, command, 2, data.Length);
            CalculateCrc(command);
            return command;
        }

        private void GenerateModbusForm_Load(object sender, EventArgs e)
        {
            m_FunctionCombo.Items.Clear();
            m_FunctionCombo.Items.AddRange(Enum.GetNames(typeof(ModbusFunctions)));
            // Setting Text preselects function 4 as the default. The combo still accepts free
            // text, which is why the insert handler parses it inside a try.
            m_FunctionCombo.Text = ModbusFunctions.ReadInputRegisters.ToString();
        }

        private void m_RecalculateButton_Click(object sender, EventArgs e)
        {
            byte[] command = TrainerDialog.ConvertHexFromString(m_CommandText.Text);
            // The typed frame's first byte is replaced with the numeric control's address before
            // the CRC is recomputed. This lets a new address be applied to an existing frame. Text
            // shorter than 4 bytes comes back with only the address changed.
            if (command.Length > 0) command[0] = (byte)m_SlaveAddressValue.Value;
            CalculateCrc(command);
            m_CommandText.Text = TrainerDialog.ConvertStringFromHex(command, 0, command.Length);
        }

        private void m_InsertCommandButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Enum.Parse is case-sensitive and throws on a name that doesn't match. Any
                // exception raised in this block is reported with the same "Unknown function"
                // message.
                ModbusFunctions function = (ModbusFunctions)Enum.Parse(typeof(ModbusFunctions), m_FunctionCombo.Text);
                byte[] command = GenerateCommand((int)m_SlaveAddressValue.Value, function, TrainerDialog.ConvertHexFromString(m_DataText.Text));
                m_CommandText.Text = TrainerDialog.ConvertStringFromHex(command, 0, command.Length);
            }
            catch (Exception)
            {
                MessageBox.Show("Unknown function", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Function 4 with the first register and the count, both 16 bits big-endian.
        /// </summary>
        private void m_InsertReadCommandButton_Click(object sender, EventArgs e)
        {
            int register = (int)m_RegisterValue.Value;
            int count = (int)m_CountValue.Value;
            // Register 300 (0x012C) with count 10 gives data 01 2C 00 0A, so slave 1 yields 01 04
            // 01 2C 00 0A followed by the CRC.
            byte[] data = new byte[] { (byte)(register >> 8), (byte)register, (byte)(count >> 8), (byte)count };
            byte[] command = GenerateCommand((int)m_SlaveAddressValue.Value, ModbusFunctions.ReadInputRegisters, data);
            m_CommandText.Text = TrainerDialog.ConvertStringFromHex(command, 0, command.Length);
        }

        /// <summary>
        /// The control limits keep the frame fields in range: slave address 0–247, register 0–65535
        /// (fits the two bytes in the read command), and count 1–125, the Modbus limit for one
        /// register read.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new GroupBox() { Name = "groupBox1", Text = "Command", Location = new Point(12, 188), Size = new Size(286, 132) };
            this.m_CommandText = new TextBox() { Name = "m_CommandText", Multiline = true, ScrollBars = ScrollBars.Vertical, Location = new Point(6, 19), Size = new Size(274, 107) };
            this.groupBox2 = new GroupBox() { Name = "groupBox2", Text = "Params", Location = new Point(12, 12), Size = new Size(286, 170) };
            this.m_SlaveAddressValue = new NumericUpDown() { Name = "m_SlaveAddressValue", Maximum = 247, Value = 1, Location = new Point(107, 19), Size = new Size(47, 20) };
            this.m_RecalculateButton = new Button() { Name = "m_RecalculateButton", Text = "Recalculate CRC", Location = new Point(22, 45), Size = new Size(235, 23) };
            this.m_FunctionCombo = new ComboBox() { Name = "m_FunctionCombo", Location = new Point(87, 76), Size = new Size(170, 21) };
            this.m_DataText = new TextBox() { Name = "m_DataText", Location = new Point(87, 103), Size = new Size(113, 20) };
            this.m_InsertCommandButton = new Button() { Name = "m_InsertCommandButton", Text = "Insert", Location = new Point(206, 101), Size = new Size(51, 23) };
            this.m_RegisterValue = new NumericUpDown() { Name = "m_RegisterValue", Maximum = 65535, Location = new Point(87, 134), Size = new Size(60, 20) };
            this.m_CountValue = new NumericUpDown() { Name = "m_CountValue", Minimum = 1, Maximum = 125, Value = 1, Location = new Point(151, 134), Size = new Size(49, 20) };
            this.m_InsertReadCommandButton = new Button() { Name = "m_InsertReadCommandButton", Text = "Insert", Location = new Point(206, 132), Size = new Size(51, 23) };
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            this.groupBox1.Controls.Add(this.m_CommandText);
            this.groupBox2.Controls.Add(new Label() { Text = "Slave address", Location = new Point(19, 21), AutoSize = true });
            this.groupBox2.Controls.Add(this.m_SlaveAddressValue);
            this.groupBox2.Controls.Add(this.m_RecalculateButton);
            this.groupBox2.Controls.Add(new Label() { Text = "Function", Location = new Point(19, 79), AutoSize = true });
            this.groupBox2.Controls.Add(this.m_FunctionCombo);
            this.groupBox2.Controls.Add(new Label() { Text = "Data", Location = new Point(19, 106), AutoSize = true });
            this.groupBox2.Controls.Add(this.m_DataText);
            this.groupBox2.Controls.Add(this.m_InsertCommandButton);
            this.groupBox2.Controls.Add(new Label() { Text = "Read regs", Location = new Point(19, 137), AutoSize = true });
            this.groupBox2.Controls.Add(this.m_RegisterValue);
            this.groupBox2.Controls.Add(this.m_CountValue);
            this.groupBox2.Controls.Add(this.m_InsertReadCommandButton);
            this.m_RecalculateButton.Click += new EventHandler(this.m_RecalculateButton_Click);
            this.m_InsertCommandButton.Click += new EventHandler(this.m_InsertCommandButton_Click);
            this.m_InsertReadCommandButton.Click += new EventHandler(this.m_InsertReadCommandButton_Click);
            this.ClientSize = new Size(310, 332);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "GenerateModbusForm";
            this.Text = "GenerateModbusForm";
            this.Load += new EventHandler(this.GenerateModbusForm_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
