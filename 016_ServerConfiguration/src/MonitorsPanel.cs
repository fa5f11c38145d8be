/*
 * Edits one monitor entry of an AppSettings document through combo boxes, number fields and text
 * boxes. LoadSettings copies the entry picked by an integer index tag into the controls, and
 * SaveSettings writes the controls back into that same entry. The add and remove buttons change
 * the document's monitor list, then ask the parent ServerConfigurationDialog to reload its
 * monitors and navigate. m_isLoaded is false while LoadSettings fills the controls, so the change
 * handlers raise ValueChange only for edits made after loading.
 */
using System;
using System.Windows.Forms;
using DRAVAVAN.ServerSettings;
using System.IO.Ports;

namespace ServerConfiguration
{
    public partial class MonitorsPanel : System.Windows.Forms.UserControl, ISettingsControl
    {
        /// <summary>
        /// -1 means no entry is loaded; SaveSettings and the remove button do nothing until
        /// LoadSettings gets a non-null tag.
        /// </summary>
        int m_monitorConfigIndex = -1;
        AppSettings m_doc;
        bool m_isLoaded = false;

        public event EventHandler ValueChange;

        private System.ComponentModel.IContainer components;

        public MonitorsPanel()
        {
            InitializeComponent();

            m_ComProtocolCombo.Items.Clear();

            string[] protocols = Enum.GetNames(typeof(CommunicationProtocols));

            if (protocols != null)
            {
                foreach (string name in protocols)
                {
                    // Enum names are listed except "Unspecified", so that value is not offered in
                    // the drop-down list.
                    if (name !="Unspecified")
                        m_ComProtocolCombo.Items.Add(name);
                }
            }

            m_communicationTypeCombo.Items.Clear();

            protocols = Enum.GetNames(typeof(CommunicationTypes));

            if (protocols != null)
            {
                foreach (string name in protocols)
                {
                    if (name != "Unspecified")
                        m_communicationTypeCombo.Items.Add(name);
                }
            }

        }

        public void LoadSettings(AppSettings doc, object tag)
        {
            if (doc == null)
                return;

            m_doc = doc;
            m_isLoaded = false;

            if (tag != null)
            {
                // The tag must be a boxed int; any other type fails the unboxing cast, and an
                // index outside doc.Monitors throws when the array is read.
                m_monitorConfigIndex = (int)tag;

                MonitorConfiguration config = doc.Monitors[m_monitorConfigIndex];

                m_communicationTypeCombo.Text = config.ComType;
                m_ComProtocolCombo.Text = config.ComProtocol;
                // NumericUpDown.Value throws if the stored number lies outside the designer
                // ranges: 0 to 255 for the address, 0 to 65000 for timeout and retries.
                m_monitorAddressNumber.Value = config.MonitorAddress;
                m_comPortCombo.Text = config.ComPort.ToString();
                m_baudRateCombo.Text = config.ComBaudrate.ToString();
                m_tcpUrlText.Text = config.TcpUrl;
                m_responseTimeoutNumber.Value = config.ResponseTimeoutInMilliseconds;
                // A zero or negative retry count is replaced by 3 in the stored configuration
                // itself, so the document changes even if SaveSettings is never called.
                if (config.Retries <= 0)
                    config.Retries = 3;
                m_retriesNumber.Value = config.Retries;
                m_forceCCWText.Text = config.ForceCCW;
                m_UsbMacText.Text = config.UsbMac;
                m_UsernameText.Text = config.Username;
                m_PasswordText.Text = config.Password;

                // The designer's sample port items are replaced by the ports present now, and the
                // configured port is written into the text again after the list is rebuilt.
                m_comPortCombo.Items.Clear();

                int[] comPorts = GetAvailableComPorts();

                foreach (int port in comPorts)
                    m_comPortCombo.Items.Add(port.ToString());

                m_comPortCombo.Text = config.ComPort.ToString();

                m_RemoveButton.Enabled = true;
            }

            m_isLoaded = true;
        }

        /// <summary>
        /// Turns names such as "COM3" into 3 by stripping the "COM" prefix. A name that does not
        /// parse leaves 0 in its slot, so the array has one entry per port name and may hold zeros.
        /// </summary>
        public static int[] GetAvailableComPorts()
        {
            string[] ports = SerialPort.GetPortNames();

            if (ports == null || ports.Length == 0)
                return new int[0];

            int[] comPorts = new int[ports.Length];

            for (int i = 0; i < ports.Length; i++)
            {
                string port = ports[i];

                if (port.StartsWith("COM"))
                    port = port.Substring(3);

                try
                {
                    comPorts[i] = int.Parse(port);
                }
                catch
                {
                }
            }

            return comPorts;
        }

        public void SaveSettings()
        {
            if (m_doc == null || m_monitorConfigIndex == -1)
                return;

            MonitorConfiguration config = m_doc.Monitors[m_monitorConfigIndex];

            config.ComType = m_communicationTypeCombo.Text;
            config.ComProtocol= m_ComProtocolCombo.Text;
            config.MonitorAddress = (int)m_monitorAddressNumber.Value;
            // int.Parse throws if the port or baud text is empty or not a number; the fields
            // assigned above are already updated by then.
            config.ComPort = int.Parse(m_comPortCombo.Text);
            config.ComBaudrate = int.Parse(m_baudRateCombo.Text);
            config.TcpUrl = m_tcpUrlText.Text;
            config.ResponseTimeoutInMilliseconds = (int)m_responseTimeoutNumber.Value;
            config.Retries = (int)m_retriesNumber.Value;
            config.ForceCCW = m_forceCCWText.Text;
            config.UsbMac = m_UsbMacText.Text;
            config.Username = m_UsernameText.Text;
            config.Password = m_PasswordText.Text;
        }

        private void Combo_TextChanged(object sender, EventArgs e)
        {
            if (m_isLoaded == false)
                return;

            if (ValueChange != null)
                ValueChange(this, null);
        }

        private void Number_ValueChanged(object sender, EventArgs e)
        {
            if (m_isLoaded == false)
                return;

            if (ValueChange != null)
                ValueChange(this, null);
        }

        private void m_addButton_Click(object sender, EventArgs e)
        {
            // Defaults for a new entry; ComType is left at whatever MonitorConfiguration starts
            // with.
            MonitorConfiguration config = new MonitorConfiguration();

            config.ComBaudrate = 38400;
            config.ComPort = 0;
            config.MonitorAddress = 1;
            config.ComProtocol="Modbus_RTU";
            config.TcpUrl = "localhost:4568";
            config.ResponseTimeoutInMilliseconds = 1000;

            // Needs m_doc from an earlier LoadSettings, and ParentForm must be a
            // ServerConfigurationDialog for the casts below; the dialog then opens the last entry
            // of Monitors.
            m_doc.AddMonitor(config, true);

            ((ServerConfigurationDialog)this.ParentForm).LoadMonitors();
            ((ServerConfigurationDialog)this.ParentForm).NavigateMonitor(m_doc.Monitors.Length - 1);

            if (m_isLoaded == false)
                return;

            if (ValueChange != null)
                ValueChange(this, null);
        }

        private void m_RemoveButton_Click(object sender, EventArgs e)
        {
            if (m_doc == null || m_monitorConfigIndex == -1)
                return;

            MonitorConfiguration config = m_doc.Monitors[m_monitorConfigIndex];
            m_doc.RemoveMonitor(config);
            // The panel forgets the document and index, so later saves and remove clicks do
            // nothing until LoadSettings runs again.
            m_doc = null;
            m_monitorConfigIndex = -1;

            ((ServerConfigurationDialog)this.ParentForm).LoadMonitors();
            ((ServerConfigurationDialog)this.ParentForm).NavigateMain(1);

            if (m_isLoaded == false)
                return;

            if (ValueChange != null)
                ValueChange(this, null);
        }

        private void m_communicationTypeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An exact, case-sensitive match on "TCP" enables the URL field and disables port and
            // baud rate; any other text does the reverse.
            if (m_communicationTypeCombo.Text == "TCP")
            {
                m_tcpLabel.Enabled = true;
                m_tcpUrlText.Enabled = true;
                m_comPortLabel.Enabled = false;
                m_comPortCombo.Enabled = false;
                m_baudRateLabel.Enabled = false;
                m_baudRateCombo.Enabled = false;
            }
            else
            {
                m_tcpLabel.Enabled = false;
                m_tcpUrlText.Enabled = false;
                m_comPortLabel.Enabled = true;
                m_comPortCombo.Enabled = true;
                m_baudRateLabel.Enabled = true;
                m_baudRateCombo.Enabled = true;
            }
        }

    }
}
