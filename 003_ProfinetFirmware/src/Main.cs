/*
 * Drives a Profinet device tool from a tabbed form. It finds devices with a DCP identify broadcast
 * on the chosen local interface, flashes firmware over Ethernet or a serial port, edits or resets
 * a device's name and IP, and runs a cyclic IO test that plots one input field. Flashing and
 * erasing run on pool threads and report back through the static ProgressChanged event, which is
 * marshalled onto the UI thread. For the IO test, LoadGSDML lays out input and output fields by
 * byte offset. The cyclic receive handler copies each frame into m_cyclic_input and queues graph
 * points, and on the UI thread m_IOTimer decodes inputs, drains the queue into the chart, packs
 * outputs into m_cyclic_output and sends them. OpenProfinetEthernet must succeed before a search
 * or connect because it attaches the DCP and cyclic handlers, and LoadGSDML must run before the
 * timer is enabled because each tick walks the grid objects it builds.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Net;
using System.Net.NetworkInformation;
using System.Xml;
using Profinet;

using Profinet.DCP;
using Profinet.RT;
using Utilities;

namespace ProfinetFirmware
{
    public partial class Main : Form
    {
        /// <summary>
        /// Created by the first progress report below 100 and closed and set back to null at 100;
        /// it is only touched inside Invoke, on the UI thread.
        /// </summary>
        private ProgressDialog m_progress_dialog = null;
        private ProfinetUdpTransport m_udp_connection;
        /// <summary>
        /// Starts empty so the IO timer skips decoding until the first cyclic frame arrives; the
        /// receive handler resizes it to each frame's length.
        /// </summary>
        private byte[] m_cyclic_input = new byte[0];
        /// <summary>
        /// Fixed 40-byte output image; output fields are written at their GSDML offsets, counted
        /// from 5, so every output field must end within these 40 bytes.
        /// </summary>
        private byte[] m_cyclic_output = new byte[40];
        /// <summary>
        /// Time of the last cyclic frame; the watchdog tick compares it with now against an 800 ms
        /// limit.
        /// </summary>
        private DateTime m_lastIODataStamp;
        /// <summary>
        /// Built by LoadGSDML; each property's Tag holds a (byte offset, length) pair that the
        /// timer uses to decode the field from m_cyclic_input.
        /// </summary>
        private DynamicPropertyGridContainer m_input_grid_object;
        private DynamicPropertyGridContainer m_output_grid_object;
        /// <summary>
        /// Passed both to ConnectIO and to StartCyclicOutput, so the connection and the output
        /// sender use the same cycle time.
        /// </summary>
        private const ushort OUTPUT_CYCLE_TIME_MS = 64;
        public Main()
        {
            InitializeComponent();
            // Under Mono a bound box does not show a change of its setting, so each firmware path
            // box hands its text to the other.
            m_FirmwarePathBasicText.TextChanged += delegate { m_FirmwarePathAdvancedText.Text = m_FirmwarePathBasicText.Text; };
            // Setting a TextBox to the text it already holds raises no TextChanged, so the two
            // handlers settle after one copy instead of calling each other forever.
            m_FirmwarePathAdvancedText.TextChanged += delegate { m_FirmwarePathBasicText.Text = m_FirmwarePathAdvancedText.Text; };
        }
        /// <summary>
        /// Runs once when the form loads, before the delayed start timer fires; interface IPs and
        /// the device search come later from m_delayedStart_Tick.
        /// </summary>
        private void Main_Load(object sender, EventArgs e)
        {
            m_COMCombo.Items.Clear();
            m_COMCombo.Items.AddRange(System.IO.Ports.SerialPort.GetPortNames());
            // When the bound COMPort setting is empty, the first port found is written to the
            // setting, and the data binding then shows it in the combo.
            if(String.IsNullOrEmpty(m_COMCombo.Text) && m_COMCombo.Items.Count > 0)
            {
                ProfinetFirmware.Properties.Settings.Default.COMPort = m_COMCombo.Items[0].ToString();
            }
            // The event is static and is raised from whichever thread runs a flash or erase, hence
            // the Invoke in the handler.
            ProfinetConsoleApp.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(ProfinetConsoleApp_ProgressChanged);
            this.Text += " - Version " + ProfinetConsoleApp.Version;

            // A saved size with zero height, as an unsaved setting would have, is ignored and the
            // designer size is kept.
            if(ProfinetFirmware.Properties.Settings.Default.FormSize.Height > 0)
            {
                this.Size = ProfinetFirmware.Properties.Settings.Default.FormSize;
            }
        }
        /// <summary>
        /// Any report below 100 opens the dialog if none is open and sets its bar, and 100 closes
        /// it. For example, 0, 35 and 70 update one dialog, 100 closes it, and a later 10 opens a
        /// fresh one.
        /// </summary>
        void ProfinetConsoleApp_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.Invoke(new MethodInvoker(() =>
            {
                if (e.ProgressPercentage == 100)
                {
                    if (m_progress_dialog != null)
                    {
                        m_progress_dialog.Close();
                        m_progress_dialog = null;
                    }
                }
                else
                {
                    if (m_progress_dialog == null)
                    {
                        m_progress_dialog = new ProgressDialog();
                        m_progress_dialog.Show(this);
                    }
                    m_progress_dialog.Progress = e.ProgressPercentage;
                }
            }));
        }
        /// <summary>
        /// Shuts down in order: the Ethernet capture, then any IO connection, then the settings
        /// save. Each step swallows its own exceptions, so one failure neither blocks the later
        /// steps nor stops the form from closing.
        /// </summary>
        private void Main_FormClosing(object sender, FormClosingEventArgs e)
        {
            if(ProfinetConsoleApp.Ethernet != null)
            {
                try
                {
                    ProfinetConsoleApp.Ethernet.Close();
                }
                catch
                {
                }
            }
            if (m_udp_connection != null)
            {
                try
                {
                    // Stops the watchdog timer and the cyclic output before the connection is
                    // dropped.
                    m_DisconnectIOButton_Click(this, null);
                }
                catch { }
            }
            try
            {
                // Mono's settings provider saves a setting still at its default as empty.
                ProfinetFirmware.Properties.Settings.Default.LocalIP = m_InterfaceIPCombo.Text;
                // Main_Load restores this size on the next start if its height is above zero.
                ProfinetFirmware.Properties.Settings.Default.FormSize = this.Size;
                ProfinetFirmware.Properties.Settings.Default.Save();
            }
            catch { }
        }
        /// <summary>
        /// Both firmware path boxes are bound to the FirmwarePath setting and show each other's
        /// text, so a choice here shows in both; the advanced button reuses this handler.
        /// </summary>
        private void m_FirmwarePathBasicButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Profinet TPS-1 Firmware|*.dat";
            // The dialog opens on the last chosen file when one is stored.
            if (!String.IsNullOrEmpty(ProfinetFirmware.Properties.Settings.Default.FirmwarePath))
            {
                ofd.FileName = ProfinetFirmware.Properties.Settings.Default.FirmwarePath;
            }
            if (ofd.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                // Writing only the basic box is enough: its TextChanged handler copies the text to
                // the advanced box, and the binding updates the FirmwarePath setting.
                m_FirmwarePathBasicText.Text = ofd.FileName;
            }
        }
        private void m_FirmwarePathAdvancedButton_Click(object sender, EventArgs e)
        {
            m_FirmwarePathBasicButton_Click(this, e);
        }
        /// <summary>
        /// Returns the MAC of the selected row, parsed from the item's Name, which the DCP handler
        /// sets to the source MAC string. A list with exactly one row and no selection gets that
        /// row selected first. With no selection, the user is asked for a MAC, prefilled with the
        /// last flashed one. Cancel or an unparsable entry returns null, after an error box in the
        /// second case, so every caller treats null as abort.
        /// </summary>
        private PhysicalAddress GetSelectedDeviceMac()
        {
            PhysicalAddress mac;
            if (m_list.SelectedItems.Count <= 0 && m_list.Items.Count == 1)
            {
                m_list.Items[0].Selected = true;
            }
            if (m_list.SelectedItems.Count <= 0)
            {
                // nothing selected, pop a dialog and ask for mac, maybe it will work
                ComboDialog cd = new ComboDialog();
                cd.LabelText = "No device is selected. Please provide mac for target device.";
                cd.ComboBox.Text = ProfinetFirmware.Properties.Settings.Default.LastFlashMac;
                if (cd.ShowDialog(this) != System.Windows.Forms.DialogResult.OK)
                {
                    return null;
                }
                try
                {
                    mac = PhysicalAddress.Parse(cd.ComboBox.Text);
                }
                catch
                {
                    MessageBox.Show(this, "Couldn't parse mac address", "Mac invalid", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return null;
                }
            }
            else
            {
                mac = PhysicalAddress.Parse(m_list.SelectedItems[0].Name);
            }
            return mac;
        }
        /// <summary>
        /// Uses the same single-row auto-select as GetSelectedDeviceMac and reads the IP from the
        /// second column. A row whose IP column is empty, as the DCP handler leaves it when no IP
        /// block came back, makes IPAddress.Parse throw.
        /// </summary>
        private IPAddress GetSelectedDeviceIp()
        {
            IPAddress ip = null;
            if (m_list.SelectedItems.Count <= 0 && m_list.Items.Count == 1)
            {
                m_list.Items[0].Selected = true;
            }
            if (m_list.SelectedItems.Count > 0)
            {
                ip = IPAddress.Parse(m_list.SelectedItems[0].SubItems[1].Text);
            }
            else
            {
                MessageBox.Show(this, "Please select device", "No device", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return null;
            }
            return ip;
        }
        /// <summary>
        /// Aborts when no MAC is chosen. Otherwise it shows the console dialog, parses the
        /// interface IP, stores the MAC as LastFlashMac so the next prompt is prefilled, and hands
        /// the flash to the thread pool so the UI stays responsive.
        /// </summary>
        private void m_FlashSelectedDeviceButton_Click(object sender, EventArgs e)
        {
            PhysicalAddress mac = GetSelectedDeviceMac();
            if (mac == null)
            {
                return;
            }
            ConsoleDialog cd = new ConsoleDialog();
            cd.Show(this);
            // Lets the console dialog paint before the parsing and the queued work start.
            Application.DoEvents();

            // Throws if the interface box does not hold a valid IP address.
            IPAddress ip = IPAddress.Parse(this.m_InterfaceIPCombo.Text);
            
            ProfinetFirmware.Properties.Settings.Default.LastFlashMac = mac.ToString();
            try
            {
                ProfinetFirmware.Properties.Settings.Default.Save();
            }
            catch { }
            // Progress from this pool thread reaches the form only through
            // ProfinetConsoleApp_ProgressChanged.
            ThreadPool.QueueUserWorkItem(delegate(Object o)
                {
                    ProfinetConsoleApp.flash_firmware_by_ethernet(mac, ip, this.m_FirmwarePathBasicText.Text);
                });
        }
        /// <summary>
        /// Reopens the transport only when the interface IP differs from the one already open, then
        /// attaches the DCP and cyclic handlers to the new transport. With the same IP it does
        /// nothing and returns true, so the handlers are attached once for each opened transport.
        /// </summary>
        private bool OpenProfinetEthernet()
        {
            string comp = this.m_InterfaceIPCombo.Text;
            if (comp != ProfinetConsoleApp.InterfaceIp)
            {
                if (!ProfinetConsoleApp.OpenProfinetEthernet(comp))
                {
                    return false;
                }
                ProfinetConsoleApp.Ethernet.OnDcpMessage += profi_port_OnDcpMessage;
                ProfinetConsoleApp.Ethernet.OnCyclicMessage += new ProfinetEthernetTransport.OnCyclicMessageHandler(profi_port_OnCyclicMessage);
            }
            return true;
        }
        /// <summary>
        /// Runs on the transport's receive thread, not the UI thread, so it only stores data; the
        /// IO timer does the display work.
        /// </summary>
        private void profi_port_OnCyclicMessage(ConnectionInfoEthernet sender, ushort CycleCounter, DataStatus DataStatus, TransferStatus TransferStatus, System.IO.Stream data, int data_length)
        {
            m_lastIODataStamp = DateTime.Now;
            if (m_cyclic_input.Length != data_length)
            {
                m_cyclic_input = new byte[data_length];
            }
            data.Read(m_cyclic_input, 0, data_length);
            // Input bytes 7 and 8 form a big-endian counter; for example, 0x01 and 0x2C give 300.
            ushort sequence = (ushort)(m_cyclic_input[7] << 8 | m_cyclic_input[8]);
            // The leap is counted only once a nonzero sequence has been seen. Frames 0, 0, 5, 6, 9
            // give leaps 1 and 3, so the maximum is 3. The subtraction is in int, so a wrap from
            // 65535 to 0 yields -65535, which Math.Max ignores.
            if (!m_first_sequence)
            {
                m_dravavan_max_sequence_leap = Math.Max(m_dravavan_max_sequence_leap, sequence - m_last_sequence_no);
            }
            m_last_sequence_no = sequence;
            if (sequence != 0)
            {
                m_first_sequence = false;
            }
            // m_graphField is set by SetGraphField and is null until a GSDML field is chosen, so
            // no points are queued before then.
            if (m_graphField != null)
            {
                // The decoded field is widened to double; for example, Unsigned16 bytes 0x01 0x02
                // decode to 258 and plot as 258.0.
                double val = (double)Convert.ChangeType(parse_input_value(m_graphField.Type, m_graphField.Position, m_graphField.Length, null), typeof(double));
                // The X value is seconds since the connect restarted m_connectTime.
                m_waiting_stream_data.Enqueue(new GraphPoint(m_connectTime.ElapsedMilliseconds / 1000.0, val, sequence));
            }
        }
        /// <summary>
        /// Handles only Identify responses. A missing or wrongly typed name or IP block leaves that
        /// column empty instead of failing.
        /// </summary>
        void profi_port_OnDcpMessage(ConnectionInfoEthernet sender, ServiceIds service_id, uint xid, ushort response_delay_factor, Dictionary<BlockOptions, object> blocks)
        {
            if (service_id == Profinet.DCP.ServiceIds.Identify)
            {
                string ip = "";
                string name = "";
                try
                {
                    name = (String)blocks[Profinet.DCP.BlockOptions.NameOfStation];
                }
                catch
                {
                }
                try
                {
                    ip = ((IpInfo)blocks[Profinet.DCP.BlockOptions.IpParameter]).Ip.ToString();
                }
                catch
                {
                }
                // Rows are keyed by source MAC, so repeated responses from one device give a
                // single row. Columns are MAC, IP and Name, matching the designer headers.
                this.Invoke(new MethodInvoker(() =>
                {
                    if (m_list.Items.ContainsKey(sender.Source.ToString()))
                    {
                        return;
                    }
                    ListViewItem lvi = m_list.Items.Add(sender.Source.ToString(), sender.Source.ToString(), 0);
                    lvi.SubItems.Add(ip);
                    lvi.SubItems.Add(name);
                }));
            }
        }
        /// <summary>
        /// The list is cleared before the transport is opened, so stale rows go even if opening
        /// fails; responses come in later through profi_port_OnDcpMessage.
        /// </summary>
        private void SearchDevices()
        {
            m_list.Items.Clear();
            if (!OpenProfinetEthernet())
            {
                return;
            }
            ProfinetConsoleApp.Ethernet.SendIdentifyBroadcast();
        }
        private void m_SearchButton_Click(object sender, EventArgs e)
        {
            SearchDevices();
        }
        /// <summary>
        /// Lists the IPv4 unicast addresses of every non-loopback interface whose physical address
        /// can be read.
        /// </summary>
        private void FillLocalIPs()
        {
            m_InterfaceIPCombo.Items.Clear();
            foreach (NetworkInterface iface in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (iface.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                {
                    continue;
                }
                try
                {
                    iface.GetPhysicalAddress();
                }
                catch (Exception)
                {
                    continue;
                }
                foreach (UnicastIPAddressInformation uipi in iface.GetIPProperties().UnicastAddresses)
                {
                    if (uipi.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        m_InterfaceIPCombo.Items.Add(uipi.Address.ToString());
                    }
                }
            }
            // An empty LocalIP setting takes the first address found, which the binding then shows
            // in the combo.
            if (String.IsNullOrEmpty(ProfinetFirmware.Properties.Settings.Default.LocalIP) && m_InterfaceIPCombo.Items.Count > 0)
            {
                ProfinetFirmware.Properties.Settings.Default.LocalIP = m_InterfaceIPCombo.Items[0].ToString();
            }
        }
        /// <summary>
        /// Enabled in the designer with a 200 ms interval and disabled on its first tick, so it
        /// runs once. It reports a missing capture library and stops, or else fills the interface
        /// IPs and searches.
        /// </summary>
        private void m_delayedStart_Tick(object sender, EventArgs e)
        {
            m_delayedStart.Enabled = false;
            // An empty PcapVersion is taken to mean no packet capture library is installed.
            if (String.IsNullOrEmpty(ProfinetEthernetTransport.PcapVersion))
            {
                MessageBox.Show(this, "Winpcap is not installed.\nThe program will not work without this.\nIt can be downloaded from https://www.winpcap.org/", "No Winpcap installed", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }
            FillLocalIPs();
            SearchDevices();
        }
        private void m_EraseDeviceButton_Click(object sender, EventArgs e)
        {
            // The port is read on the UI thread so the pool thread never touches the control.
            string com_port = this.m_COMCombo.Text;
            
            ConsoleDialog cd = new ConsoleDialog();
            cd.Show(this);
            Application.DoEvents();
            
            ThreadPool.QueueUserWorkItem(delegate(Object o)
                {
                    ProfinetConsoleApp.flash_erase(com_port);
                });
        }
        /// <summary>
        /// All three MACs must parse before anything starts. Values are copied into locals on the
        /// UI thread, and the pool thread uses only those copies.
        /// </summary>
        private void m_FlashFirmwareAdvancedButton_Click(object sender, EventArgs e)
        {
            PhysicalAddress mac1;
            PhysicalAddress mac2;
            PhysicalAddress mac3;
            Guid serial = Guid.Empty;
            string com_port = this.m_COMCombo.Text;
            string fw_path = this.m_FirmwarePathAdvancedText.Text;
            try
            {
                mac1 = PhysicalAddress.Parse(this.m_Mac1Text.Text);
                mac2 = PhysicalAddress.Parse(this.m_Mac2Text.Text);
                mac3 = PhysicalAddress.Parse(this.m_Mac3Text.Text);
            }
            catch
            {
                MessageBox.Show(this, "Couldn't parse macs", "Macs bad!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Conversion of the serial text is left to ProfinetConsoleApp.ParseSerial.
            serial = ProfinetConsoleApp.ParseSerial(this.m_SerialText.Text);

            ConsoleDialog cd = new ConsoleDialog();
            cd.Show(this);
            Application.DoEvents();
            ThreadPool.QueueUserWorkItem(delegate(Object o)
                {
                    ProfinetConsoleApp.flash_firmware_by_uart(com_port,
                    fw_path,
                    mac1, mac2, mac3, serial);
                });
        }
        private void m_FlashLEDsButton_Click(object sender, EventArgs e)
        {
            PhysicalAddress mac = GetSelectedDeviceMac();
            if (mac == null)
            {
                return;
            }
            // Runs synchronously on the UI thread, so the form waits until the call returns.
            ProfinetConsoleApp.blink_led(this.m_InterfaceIPCombo.Text, mac);
        }
        /// <summary>
        /// Maps each Text element's TextId to its Value under the primary language list. A missing
        /// element on the path makes an indexer return null and a duplicate TextId makes Add throw;
        /// LoadGSDML catches both as parse errors.
        /// </summary>
        private Dictionary<string, string> GetGSDMLTranslationTable(XmlDocument doc)
        {
            Dictionary<string, string> res = new Dictionary<string, string>();
            foreach (XmlNode node in doc["ISO15745Profile"]["ProfileBody"]["ApplicationProcess"]["ExternalTextList"]["PrimaryLanguage"].ChildNodes)
            {
                if (node.Name == "Text")
                {
                    res.Add(node.Attributes["TextId"].Value, node.Attributes["Value"].Value);
                }
            }
            return res;
        }
        /// <summary>
        /// Any DataType not listed throws NotImplementedException, which LoadGSDML reports as a
        /// parse error.
        /// </summary>
        private Type GetGSDMLType(string t)
        {
            switch (t)
            {
                case "Unsigned8":
                    return typeof(byte);
                case "Unsigned16":
                    return typeof(ushort);
                case "Unsigned32":
                    return typeof(uint);
                case "OctetString":
                    return typeof(string);
                case "Float32":
                    return typeof(float);
                default:
                    throw new NotImplementedException("Type not supported: " + t);
            }
        }
        /// <summary>
        /// Used only when an element has no Length attribute; OctetString has no case here, so
        /// string fields must carry Length.
        /// </summary>
        private int GetGSDMLTypeLength(string t)
        {
            switch (t)
            {
                case "Unsigned8":
                    return 1;
                case "Unsigned16":
                    return 2;
                case "Unsigned32":
                    return 4;
                case "Float32":
                    return 4;
                default:
                    throw new NotImplementedException("Type not supported: " + t);
            }
        }
        /// <summary>
        /// Gives zero for value types such as byte, ushort, uint and float, and null for string.
        /// </summary>
        public object GetDefaultValue(Type t)
        {
            if (t.IsValueType)
            {
                return Activator.CreateInstance(t);
            }
            return null;
        }
        /// <summary>
        /// Makes one bool property per child bit element. Its Tag pairs the register's byte
        /// position with the bit offset, and the decoder and the timer use Tag.Value as the bit
        /// index.
        /// </summary>
        private DynamicPropertyGridContainer GetGSMLBitFlagBag(Dictionary<string, string> translations, XmlNode node, int position, bool read_only)
        {
            DynamicPropertyGridContainer bag = new DynamicPropertyGridContainer();
            foreach (XmlNode bit in node.ChildNodes)
            {
                string key = translations[bit.Attributes["TextId"].Value];
                int bit_offset = int.Parse(bit.Attributes["BitOffset"].Value);
                bag.Add(new CustomProperty(key, false, typeof(bool), read_only, "", "", null, new KeyValuePair<int, int>(position, bit_offset)));
            }
            return bag;
        }
        /// <summary>
        /// Builds the input and output grids from the GSDML file, reading only the first ModuleItem
        /// and VirtualSubmoduleItem, since the XmlNode name indexer returns the first match. Input
        /// fields also fill m_InputFields and the log field combo. Any load or parse error shows a
        /// message and returns false; true means both grids are set.
        /// </summary>
        private bool LoadGSDML()
        {
            XmlDocument doc = new XmlDocument();
            // Stops external DTDs and entities from being fetched while the file loads.
            doc.XmlResolver = null;
            try
            {
                doc.Load(m_GSDMLPathText.Text);
            }
            catch (Exception e)
            {
                MessageBox.Show(this, "Couldn't load GSDML file: " + e.Message, "Couldn't load", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }
            try
            {
                Dictionary<string, string> translations = GetGSDMLTranslationTable(doc);
                // input area
                m_InputGrid.SelectedObject = null;
                LogFieldCombo.Items.Clear();
                // Cleared with the combo so SetGraphField can only match fields from this file.
                m_InputFields.Clear();

                DynamicPropertyGridContainer input_bag = new DynamicPropertyGridContainer();
                // Field offsets start at 5 and grow by each field's length; for example,
                // Unsigned16, Unsigned8 and Float32 sit at 5, 7 and 8, and the next field would
                // sit at 12.
                int position = 5;
                foreach (XmlNode node in doc["ISO15745Profile"]["ProfileBody"]["ApplicationProcess"]["ModuleList"]["ModuleItem"]["VirtualSubmoduleList"]["VirtualSubmoduleItem"]["IOData"]["Input"].ChildNodes)
                {
                    string key = translations[node.Attributes["TextId"].Value];
                    Type cell_type = GetGSDMLType(node.Attributes["DataType"].Value);
                    // Every element must carry UseAsBits; if it is absent, Attributes returns null
                    // and the load fails through the catch.
                    bool is_bit_flags = node.Attributes["UseAsBits"].Value == "true";
                    int cell_length;
                    if (node.Attributes["Length"] != null)
                    {
                        cell_length = int.Parse(node.Attributes["Length"].Value);
                    }
                    else
                    {
                        cell_length = GetGSDMLTypeLength(node.Attributes["DataType"].Value);
                    }
                    
                    if (!is_bit_flags)
                    {
                        // Input properties are read-only; the Tag (offset, length) is what the
                        // timer decodes with.
                        input_bag.Add(new CustomProperty(key, GetDefaultValue(cell_type), cell_type, true, "", "Offset: " + position, null, new KeyValuePair<int, int>(position, cell_length)));
                    }
                    else
                    {
                        // A bit-flag field's value is its own bag of bool properties, updated in
                        // place by parse_input_value.
                        input_bag.Add(new CustomProperty(key, GetGSMLBitFlagBag(translations, node, position, true), typeof(DynamicPropertyGridContainer), true, "", "Offset: " + position, null, new KeyValuePair<int, int>(position, cell_length)));
                    }
                    // Add throws on a duplicate translated name, which aborts the whole load
                    // through the catch.
                    m_InputFields.Add(key, new DataField(key, position, cell_length, cell_type));
                    LogFieldCombo.Items.Add(key);
                    position += cell_length;
                }
                m_input_grid_object = input_bag;
                m_InputGrid.SelectedObject = m_input_grid_object;
                m_InputGrid.ExpandAllGridItems();

                // output area
                m_OutputGrid.SelectedObject = null;

                DynamicPropertyGridContainer output_bag = new DynamicPropertyGridContainer();
                // Output offsets restart at 5, separate from the input layout.
                position = 5;
                foreach (XmlNode node in doc["ISO15745Profile"]["ProfileBody"]["ApplicationProcess"]["ModuleList"]["ModuleItem"]["VirtualSubmoduleList"]["VirtualSubmoduleItem"]["IOData"]["Output"].ChildNodes)
                {
                    string key = translations[node.Attributes["TextId"].Value];
                    Type cell_type = GetGSDMLType(node.Attributes["DataType"].Value);
                    bool is_bit_flags = node.Attributes["UseAsBits"].Value == "true";
                    int cell_length;
                    if (node.Attributes["Length"] != null)
                    {
                        cell_length = int.Parse(node.Attributes["Length"].Value);
                    }
                    else
                    {
                        cell_length = GetGSDMLTypeLength(node.Attributes["DataType"].Value);
                    }
                    
                    if (!is_bit_flags)
                    {
                        // Output properties are editable, but only bit-flag registers are packed
                        // by the IO timer.
                        output_bag.Add(new CustomProperty(key, GetDefaultValue(cell_type), cell_type, false, "", "Offset: " + position, null, new KeyValuePair<int, int>(position, cell_length)));
                    }
                    else
                    {
                        output_bag.Add(new CustomProperty(key, GetGSMLBitFlagBag(translations, node, position, false), typeof(DynamicPropertyGridContainer), false, "", "Offset: " + position, null, new KeyValuePair<int, int>(position, cell_length)));
                    }
                    position += cell_length;
                }
                m_output_grid_object = output_bag;
                m_OutputGrid.SelectedObject = m_output_grid_object;
                m_OutputGrid.ExpandAllGridItems();
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show(this, "Couldn't parse GSDML file: " + e.Message, "Couldn't parse", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }
        }
        /// <summary>
        /// Runs in a fixed order. It drops any old connection, resolves the selected device, gets
        /// its id over DCP, confirms an IP mismatch, opens the transport, loads the GSDML, resets
        /// test state and the chart, connects, pushes the first output image and optionally starts
        /// cyclic output. Every early return before the state reset leaves the timer off.
        /// </summary>
        private void m_ConnectIOButton_Click(object sender, EventArgs e)
        {
            if (m_udp_connection != null)
            {
                m_DisconnectIOButton_Click(this, null);
            }
            IPAddress ip = GetSelectedDeviceIp();
            if (ip == null)
            {
                return;
            }
            PhysicalAddress mac = GetSelectedDeviceMac();
            
            Profinet.DCP.DeviceIdInfo id = ProfinetConsoleApp.get_device_id(this.m_InterfaceIPCombo.Text, mac);
            if (id == null)
            {
                MessageBox.Show(this, "Couldn't get device id", "No response", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }
            // When GetIpMatch reports false, the user may still go ahead or stop here.
            if (!ProfinetEthernetTransport.GetIpMatch(this.m_InterfaceIPCombo.Text, ip.ToString())
                && MessageBox.Show(this, "The IP doesn't seem to match. Are you sure about this?", "Ip mismatch", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk) == System.Windows.Forms.DialogResult.No)
            {
                return;
            }
            if (!OpenProfinetEthernet())
            {
                return;
            }
            if (!LoadGSDML())
            {
                return;
            }
            // Leap tracking restarts, so frames from this connection alone count.
            m_dravavan_max_sequence_leap = 0;
            m_first_sequence = true;
            m_DRAVAVANSequenceLeapLabel.Text = m_dravavan_max_sequence_leap.ToString();
            // Five seconds in the past is beyond the 800 ms watchdog limit, so the indicator stays
            // red until the first frame arrives.
            m_lastIODataStamp = DateTime.Now.AddSeconds(-5);
            m_IODataState.State = StateIndicator.States.Red;
            m_IOTimer.Interval = 64;
            // Emptied so the timer skips decoding until this connection delivers a frame.
            m_cyclic_input = new byte[0];
            m_IOTimer.Enabled = true;

            // Clearing the field first stops the receive handler from queueing points while the
            // old queue is drained; SetGraphField later picks the field again from the combo.
            m_graphField = null;
            m_connectTime.Stop();
            m_connectTime.Reset();
            // Time offsets of graph points count from this restart.
            m_connectTime.Start();

            GraphPoint gp;
            // Discards points left over from an earlier session.
            while (m_waiting_stream_data.TryDequeue(out gp)) { }

            // The chart starts at 0 to 10 seconds and 0 to 0.1; with Auto checked,
            // AddValueToStream then slides X and widens Y.
            m_StreamChart.Series[0].Points.Clear();
            m_StreamChart.ChartAreas[0].AxisX.Minimum = 0;
            m_StreamChart.ChartAreas[0].AxisX.Maximum = 10;
            m_StreamChart.ChartAreas[0].AxisY.Minimum = 0;
            m_StreamChart.ChartAreas[0].AxisY.Maximum = .1;
            AutoCheck.Checked = true;
            m_StreamChart.Invalidate();
            SetGraphField();

            // set some cyclic data for output, fixes the poor "bad data set" error that reports 0x82 status in data dtatus at start
            m_cyclic_output[0] = 0x80;
            m_cyclic_output[1] = 0x80;
            m_cyclic_output[2] = 0x80;
            m_cyclic_output[3] = 0x80;
            m_cyclic_output[4] = 0x80;
            m_cyclic_output[9] = 0x80;

            try
            {
                // ushort.Parse throws if the cycle interval box holds no number. Only
                // TimeoutException is caught here, and it ends the connect with a message.
                m_udp_connection = ProfinetConsoleApp.ConnectIO(
                    this.m_InterfaceIPCombo.Text, 
                    ProfinetEthernetTransport.GetDeviceMac(this.m_InterfaceIPCombo.Text), 
                    ip.ToString(),
                    id,
                    ushort.Parse(m_CycleIntervalCombo.Text),
                    OUTPUT_CYCLE_TIME_MS);
            }
            catch (TimeoutException)
            {
                MessageBox.Show(this, "Couldn't connect to device", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }
            // Sends the prefilled image once; after that, each timer tick sends the updated image.
            ProfinetConsoleApp.SetCyclicData(m_cyclic_output);
            if (m_StartCyclicOutputCheck.Checked)
            {
                ProfinetConsoleApp.StartCyclicOutput(mac, OUTPUT_CYCLE_TIME_MS, 0xC001);
            }
        }
        /// <summary>
        /// Does nothing without a connection. The timer stops first so no tick sends new output
        /// while the cyclic output and the connection are torn down.
        /// </summary>
        private void m_DisconnectIOButton_Click(object sender, EventArgs e)
        {
            if (m_udp_connection == null)
            {
                return;
            }
            m_IOTimer.Enabled = false;
            m_IODataState.State = StateIndicator.States.Gray;
            ProfinetConsoleApp.StopCyclicOutput();
            ProfinetConsoleApp.DisconnectIO(m_udp_connection);
        }
        /// <summary>
        /// Reads big-endian values at pos in m_cyclic_input by reversing the bytes for
        /// BitConverter; for example, 0x12 0x34 at pos gives 0x1234, which is 4660. Strings are
        /// taken as len ASCII bytes. For a bit-flag field, each bool in bag_value is set from its
        /// bit, and the raw register is returned.
        /// </summary>
        private object parse_input_value(Type t, int pos, int len, DynamicPropertyGridContainer bag_value = null)
        {
            object value = null;
            // convert value into valid thing
            if (t == typeof(ushort))
            {
                value = BitConverter.ToUInt16(new byte[] { m_cyclic_input[pos + 1], m_cyclic_input[pos + 0] }, 0);
            }
            else if (t == typeof(uint))
            {
                value = BitConverter.ToUInt32(new byte[] { m_cyclic_input[pos + 3], m_cyclic_input[pos + 2], m_cyclic_input[pos + 1], m_cyclic_input[pos + 0] }, 0);
            }
            else if (t == typeof(float))
            {
                value = BitConverter.ToSingle(new byte[] { m_cyclic_input[pos + 3], m_cyclic_input[pos + 2], m_cyclic_input[pos + 1], m_cyclic_input[pos + 0] }, 0);
            }
            else if (t == typeof(string))
            {
                value = Encoding.ASCII.GetString(m_cyclic_input, pos, len);
            }
            else if (t == typeof(DynamicPropertyGridContainer))
            {
                // not sure if 16 or 8 bit
                if (len == 2)
                {
                    ushort register = BitConverter.ToUInt16(new byte[] { m_cyclic_input[pos + 1], m_cyclic_input[pos + 0] }, 0);
                    foreach (CustomProperty cp in bag_value)
                    {
                        KeyValuePair<int, int> spec = (KeyValuePair<int, int>)cp.Tag;
                        // For example, register 0x0005 sets bits 0 and 2 true and the rest false.
                        bool b = (register & (1 << spec.Value)) > 0;
                        cp.Value = b;
                    }
                    value = register;
                }
                else if (len == 1)
                {
                    byte register = m_cyclic_input[pos + 0];
                    foreach (CustomProperty cp in bag_value)
                    {
                        KeyValuePair<int, int> spec = (KeyValuePair<int, int>)cp.Tag;
                        bool b = (register & (1 << spec.Value)) > 0;
                        cp.Value = b;
                    }
                    value = register;
                }
                else
                {
                    throw new NotImplementedException("Type not implemented yet");
                }
            }
            else
            {
                throw new NotImplementedException("Type not implemented yet");
            }
            return value;
        }
        /// <summary>
        /// Runs on the UI thread every 64 ms while connected. It sets the indicator from frame age
        /// and shows the largest sequence leap. Once frames exist, it decodes inputs into the grid,
        /// moves queued points into the chart, and packs and sends the outputs.
        /// </summary>
        private void m_IOWatchdogTimer_Tick(object sender, EventArgs e)
        {
            // see if IO data is within timeout
            TimeSpan ts = (DateTime.Now - m_lastIODataStamp);
            if (ts.TotalMilliseconds > 800)
            {
                m_IODataState.State = StateIndicator.States.Red;
            }
            else
            {
                m_IODataState.State = StateIndicator.States.Green;
            }
            m_DRAVAVANSequenceLeapLabel.Text = m_dravavan_max_sequence_leap.ToString();

            // update fields
            if (m_cyclic_input.Length == 0)
            {
                return;
            }
            foreach (CustomProperty cp in m_input_grid_object)
            {
                if (cp.Tag is KeyValuePair<int, int>)
                {
                    KeyValuePair<int, int> pos = (KeyValuePair<int, int>)cp.Tag;
                    object new_value = parse_input_value(cp.Type, pos.Key, pos.Value, cp.Value as DynamicPropertyGridContainer);
                    // Bit-flag values were already updated inside their bags, so the property
                    // keeps its bag and only other types take the decoded value.
                    if (cp.Type != typeof(DynamicPropertyGridContainer))
                    {
                        cp.Value = new_value;
                    }
                }
            }
            // The selected row is captured before Refresh and set back after it, so the user's
            // current row is kept.
            System.Windows.Forms.GridItem selected_item = m_InputGrid.SelectedGridItem;
            m_InputGrid.Refresh();
            m_InputGrid.SelectedGridItem = selected_item;
            // update stream graph
            GraphPoint val;
            while (m_waiting_stream_data.TryDequeue(out val))
            {
                AddValueToStream(val);
            }
            // Bits are packed from the grid's bags on every tick, so an edit in the output grid
            // goes out on the next tick.
            foreach (CustomProperty cp in m_output_grid_object)
            {
                if (cp.Tag is KeyValuePair<int, int>)
                {
                    KeyValuePair<int, int> pos = (KeyValuePair<int, int>)cp.Tag;
                    if (cp.Type == typeof(DynamicPropertyGridContainer))
                    {
                        if (pos.Value == 2)
                        {
                            DynamicPropertyGridContainer bag = (DynamicPropertyGridContainer)cp.Value;
                            ushort register = 0;
                            foreach (CustomProperty cpi in bag)
                            {
                                KeyValuePair<int, int> posi = (KeyValuePair<int, int>)cpi.Tag;
                                register |= (ushort)(((bool)cpi.Value ? 1 : 0) << posi.Value);
                            }
                            // A 2-byte register is stored high byte first; for example, bits 0 and
                            // 9 give 0x0201, written as 0x02 then 0x01.
                            m_cyclic_output[pos.Key + 0] = (byte)((register & 0xff00) >> 8);
                            m_cyclic_output[pos.Key + 1] = (byte)((register & 0x00ff));
                        }
                        else if (pos.Value == 1)
                        {
                            DynamicPropertyGridContainer bag = (DynamicPropertyGridContainer)cp.Value;
                            byte register = 0;
                            foreach (CustomProperty cpi in bag)
                            {
                                KeyValuePair<int, int> posi = (KeyValuePair<int, int>)cpi.Tag;
                                register |= (byte)(((bool)cpi.Value ? 1 : 0) << posi.Value);
                            }
                            m_cyclic_output[pos.Key + 0] = register;
                        }
                        else
                        {
                            throw new NotImplementedException("Type not implemented yet");
                        }
                    }
                    else
                    {
                        // Only bit-flag outputs of 1 or 2 bytes are packed; any other output field
                        // throws NotImplementedException from this tick.
                        throw new NotImplementedException("Type not implemented yet");
                    }
                }
            }
            ProfinetConsoleApp.SetCyclicData(m_cyclic_output);
        }
        /// <summary>
        /// Appends one point. With Auto checked, the X window keeps its width and slides to end at
        /// the new time; for example, 0 to 10 and a point at 12.5 gives 2.5 to 12.5. Y only grows
        /// to take in the value. The limits are then copied into the number boxes, whose
        /// ValueChanged handlers write them back to the chart.
        /// </summary>
        private void AddValueToStream(GraphPoint val)
        {
            double value = (double)val.Data;
            double input_time = val.TimeOffset;
            m_StreamChart.Series[0].Points.AddXY(input_time, value);
            if (this.AutoCheck.Checked)
            {
                double diff_x = m_StreamChart.ChartAreas[0].AxisX.Maximum - m_StreamChart.ChartAreas[0].AxisX.Minimum;
                if (input_time > m_StreamChart.ChartAreas[0].AxisX.Maximum)
                {
                    m_StreamChart.ChartAreas[0].AxisX.Minimum = input_time - diff_x;
                    m_StreamChart.ChartAreas[0].AxisX.Maximum = input_time;
                }
                if (value > m_StreamChart.ChartAreas[0].AxisY.Maximum)
                    m_StreamChart.ChartAreas[0].AxisY.Maximum = value;
                if (value < m_StreamChart.ChartAreas[0].AxisY.Minimum)
                    m_StreamChart.ChartAreas[0].AxisY.Minimum = value;
                YMinValue.Value = (decimal)m_StreamChart.ChartAreas[0].AxisY.Minimum;
                // A NaN limit is skipped because casting NaN to decimal throws OverflowException.
                if (!double.IsNaN(m_StreamChart.ChartAreas[0].AxisY.Maximum))
                    YMaxValue.Value = (decimal)m_StreamChart.ChartAreas[0].AxisY.Maximum;
                if (!double.IsNaN(m_StreamChart.ChartAreas[0].AxisX.Minimum))
                    XMinValue.Value = (decimal)m_StreamChart.ChartAreas[0].AxisX.Minimum;
                XMaxValue.Value = (decimal)m_StreamChart.ChartAreas[0].AxisX.Maximum;
            }
        }
        private void m_GSDMLFilePathButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "GSML|*.xml";
            if (!String.IsNullOrEmpty(ProfinetFirmware.Properties.Settings.Default.GSDMLPath))
            {
                ofd.FileName = ProfinetFirmware.Properties.Settings.Default.GSDMLPath;
            }
            if (ofd.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                // The bound text box passes the path on to the GSDMLPath setting.
                m_GSDMLPathText.Text = ofd.FileName;
            }
        }
        /// <summary>
        /// Reads the device's name and IP over DCP, shows them for editing and, on OK, writes the
        /// name first and then the IP. If either write throws, a single error is shown and any
        /// later write is skipped. The list is searched again afterwards so the rows show the
        /// device's current values.
        /// </summary>
        private void m_EditButton_Click(object sender, EventArgs e)
        {
            PhysicalAddress mac = GetSelectedDeviceMac();
            if (mac == null)
            {
                return;
            }

            string name = ProfinetConsoleApp.get_device_name(this.m_InterfaceIPCombo.Text, mac);
            IpInfo ip_info = ProfinetConsoleApp.get_device_ip(this.m_InterfaceIPCombo.Text, mac);
            DeviceConfigDialog dcd = new DeviceConfigDialog();
            dcd.NameText.Text = name;
            dcd.IpText.Text = ip_info.Ip.ToString();
            dcd.SubnetMaskText.Text = ip_info.SubnetMask.ToString();
            dcd.GatewayText.Text = ip_info.Gateway.ToString();
            if (dcd.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    ProfinetConsoleApp.set_device_name(this.m_InterfaceIPCombo.Text, mac, dcd.NameText.Text);
                    ProfinetConsoleApp.set_device_ip(this.m_InterfaceIPCombo.Text, mac, new IpInfo(Profinet.DCP.BlockInfo.IpSet, dcd.IpText.Text, dcd.SubnetMaskText.Text, dcd.GatewayText.Text));
                }
                catch (Exception)
                {
                    System.Windows.Forms.MessageBox.Show(this, "Couldn't set device data", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                m_SearchButton_Click(this, null);
            }
        }
        private void m_ResetButton_Click(object sender, EventArgs e)
        {
            PhysicalAddress mac = GetSelectedDeviceMac();
            if (mac == null)
            {
                return;
            }
            // The list is searched again right after the reset is sent.
            ProfinetConsoleApp.set_device_reset(this.m_InterfaceIPCombo.Text, mac);
            m_SearchButton_Click(this, null);
        }
        private void m_list_DoubleClick(object sender, EventArgs e)
        {
            // A double-click on a row does the same as the Edit button.
            m_EditButton_Click(this, null);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            double value = new Random().NextDouble();
            m_StreamChart.Series[0].Points.AddY(value);
        }

        /// <summary>
        /// Each axis box writes its value straight to the chart, including when AddValueToStream
        /// sets it in auto mode.
        /// </summary>
        private void YMinValue_ValueChanged(object sender, EventArgs e)
        {
            double value = (double)((NumericUpDown)sender).Value;
            m_StreamChart.ChartAreas[0].AxisY.Minimum = value;
        }

        private void YMaxValue_ValueChanged(object sender, EventArgs e)
        {
            double value = (double)((NumericUpDown)sender).Value;
            m_StreamChart.ChartAreas[0].AxisY.Maximum = value;

        }

        private void XMinValue_ValueChanged(object sender, EventArgs e)
        {
            double value = (double)((NumericUpDown)sender).Value;
            m_StreamChart.ChartAreas[0].AxisX.Minimum = value;
        }

        private void XMaxValue_ValueChanged(object sender, EventArgs e)
        {
            double value = (double)((NumericUpDown)sender).Value;
            m_StreamChart.ChartAreas[0].AxisX.Maximum = value;
        }
        /// <summary>
        /// The receive handler plots the new field from its next frame; points already queued from
        /// the old field still go into the same series.
        /// </summary>
        private void LogFieldCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetGraphField();
        }
    }
}
