/*
 * Builds a fixed-size form with one labelled field per link setting. It fills the fields from
 * Settings.Default when the form loads, and writes them back and saves only when OK is clicked.
 * InitializeComponent creates the controls and stacks them top to bottom through AddRow, which
 * moves m_nextRow down one row per call. The buttons and the client height are then placed from
 * the final m_nextRow.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Trainer1x7x.Properties;

namespace Trainer1x7x
{
    /// <summary>
    /// Edits the link settings (Properties.Settings) before the trainer connects. OK saves them,
    /// Cancel leaves them as they were. ComMode is stored as the index in ComModes.
    /// </summary>
    public class SetupDialog : Form
    {
        private ComboBox m_ComModeCombo;
        private NumericUpDown m_ComPortValue;
        private NumericUpDown m_ComBaudValue;
        private TextBox m_TcpHostText;
        private NumericUpDown m_TcpPortValue;
        private CheckBox m_TcpBridgeCheck;
        private ComboBox m_UsbSerialCombo;
        private NumericUpDown m_UsbBaudValue;
        private TextBox m_PipePortText;
        private NumericUpDown m_i2cPortValue;
        private NumericUpDown m_i2cBitrateValue;
        private NumericUpDown m_spiBitrateValue;
        private Button m_OkButton;
        private Button m_CancelButton;
        /// <summary>
        /// Y position of the next row. It starts at 12 and grows by 26 per AddRow, so after the
        /// twelve rows it is 324: the buttons sit at 332 and the client height is 368.
        /// </summary>
        private int m_nextRow = 12;

        public SetupDialog()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.m_ComModeCombo = new ComboBox() { Name = "m_ComModeCombo", DropDownStyle = ComboBoxStyle.DropDownList };
            this.m_ComModeCombo.Items.AddRange(Enum.GetNames(typeof(ComModes)));
            this.m_ComPortValue = NewNumber("m_ComPortValue", 255);
            this.m_ComBaudValue = NewNumber("m_ComBaudValue", 12000000);
            this.m_TcpHostText = new TextBox() { Name = "m_TcpHostText" };
            this.m_TcpPortValue = NewNumber("m_TcpPortValue", 65535);
            this.m_TcpBridgeCheck = new CheckBox() { Name = "m_TcpBridgeCheck", Text = "Bridge COM to TCP clients" };
            this.m_UsbSerialCombo = new ComboBox() { Name = "m_UsbSerialCombo" };
            this.m_UsbBaudValue = NewNumber("m_UsbBaudValue", 12000000);
            this.m_PipePortText = new TextBox() { Name = "m_PipePortText" };
            this.m_i2cPortValue = NewNumber("m_i2cPortValue", 127);
            this.m_i2cBitrateValue = NewNumber("m_i2cBitrateValue", 3400000);
            this.m_spiBitrateValue = NewNumber("m_spiBitrateValue", 30000000);
            this.m_OkButton = new Button() { Name = "m_OkButton", Text = "OK", DialogResult = DialogResult.OK };
            this.m_CancelButton = new Button() { Name = "m_CancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel };
            this.SuspendLayout();
            AddRow("Mode", this.m_ComModeCombo);
            AddRow("COM port", this.m_ComPortValue);
            AddRow("COM baud", this.m_ComBaudValue);
            AddRow("TCP host", this.m_TcpHostText);
            AddRow("TCP port", this.m_TcpPortValue);
            AddRow("", this.m_TcpBridgeCheck);
            AddRow("USB serial", this.m_UsbSerialCombo);
            AddRow("USB baud", this.m_UsbBaudValue);
            AddRow("Pipe name", this.m_PipePortText);
            AddRow("I2C address", this.m_i2cPortValue);
            AddRow("I2C bitrate", this.m_i2cBitrateValue);
            AddRow("SPI bitrate", this.m_spiBitrateValue);
            this.m_OkButton.Location = new Point(116, m_nextRow + 8);
            this.m_OkButton.Click += new EventHandler(this.m_OkButton_Click);
            this.m_CancelButton.Location = new Point(197, m_nextRow + 8);
            this.Controls.Add(this.m_OkButton);
            this.Controls.Add(this.m_CancelButton);
            this.AcceptButton = this.m_OkButton;
            this.CancelButton = this.m_CancelButton;
            this.ClientSize = new Size(290, m_nextRow + 44);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetupDialog";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "1x7x Trainer setup";
            this.Load += new EventHandler(this.SetupDialog_Load);
            this.ResumeLayout(false);
        }

        private static NumericUpDown NewNumber(string name, int maximum)
        {
            // Minimum keeps its default of 0, so each field takes whole numbers from 0 up to
            // maximum; a stored setting outside that range makes the Value assignment in
            // SetupDialog_Load throw.
            return new NumericUpDown() { Name = name, Maximum = maximum };
        }

        private void AddRow(string label, Control control)
        {
            this.Controls.Add(new Label() { Text = label, Location = new Point(12, m_nextRow + 3), Size = new Size(95, 17) });
            control.Location = new Point(113, m_nextRow);
            control.Size = new Size(165, 20);
            this.Controls.Add(control);
            // Each row is 26 pixels tall: a 20-pixel control plus spacing, with the label offset
            // by 3 to line up with the control's text.
            m_nextRow += 26;
        }

        private void SetupDialog_Load(object sender, EventArgs e)
        {
            Settings settings = Settings.Default;
            // Clamps the stored mode to a valid index: a negative value selects the first name,
            // and a value past the end selects the last.
            m_ComModeCombo.SelectedIndex = Math.Max(0, Math.Min(settings.ComMode, m_ComModeCombo.Items.Count - 1));
            m_ComPortValue.Value = settings.ComPort;
            m_ComBaudValue.Value = settings.ComBaud;
            m_TcpHostText.Text = settings.TcpHost;
            m_TcpPortValue.Value = settings.TcpPort;
            m_TcpBridgeCheck.Checked = settings.TcpBridge;
            // The adapters the D2XX driver lists; without a driver the serial is typed in.
            try
            {
                // If this call fails, the list stays empty. The combo keeps its default editable
                // style, so the saved serial is still shown and can be typed in.
                m_UsbSerialCombo.Items.AddRange(DRAVAVAN.Ftdi.GetFtdiPortsNative());
            }
            catch (Exception)
            {
            }
            m_UsbSerialCombo.Text = settings.UsbSerial;
            m_UsbBaudValue.Value = settings.UsbBaud;
            m_PipePortText.Text = settings.PipePort;
            m_i2cPortValue.Value = settings.i2cPort;
            m_i2cBitrateValue.Value = settings.i2cBitrate;
            m_spiBitrateValue.Value = settings.spiBitrate;
        }

        private void m_OkButton_Click(object sender, EventArgs e)
        {
            // The button's DialogResult closes the dialog only after this handler returns, so the
            // settings are stored before the caller sees OK.
            Settings settings = Settings.Default;
            settings.ComMode = m_ComModeCombo.SelectedIndex;
            settings.ComPort = (int)m_ComPortValue.Value;
            settings.ComBaud = (int)m_ComBaudValue.Value;
            settings.TcpHost = m_TcpHostText.Text.Trim();
            settings.TcpPort = (int)m_TcpPortValue.Value;
            settings.TcpBridge = m_TcpBridgeCheck.Checked;
            settings.UsbSerial = m_UsbSerialCombo.Text.Trim();
            settings.UsbBaud = (int)m_UsbBaudValue.Value;
            settings.PipePort = m_PipePortText.Text.Trim();
            // These casts cannot overflow, because the fields' maxima (127, 3400000, 30000000) fit
            // in byte and uint.
            settings.i2cPort = (byte)m_i2cPortValue.Value;
            settings.i2cBitrate = (uint)m_i2cBitrateValue.Value;
            settings.spiBitrate = (uint)m_spiBitrateValue.Value;
            settings.Save();
        }
    }
}
