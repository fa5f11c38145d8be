/*
 * A Windows Forms console that sends bytes typed by the user over one configured transport and
 * shows what comes back. Load first shows SetupDialog, then Init opens exactly one transport from
 * the saved settings: serial, FTDI USB, TCP client, named pipe, I2C or SPI on an FT2232H, or a
 * bridge between a serial port and one accepted TCP client. Each receive path reads into the
 * shared m_rx_buffer, raises DataRecieved, and appends a line to the console through Invoke,
 * because these paths run off the UI thread. The Char Format checkbox switches all input parsing
 * and output formatting between hex and ISO-8859-1 text. F12 reruns Init to reconnect.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO.Ports;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.Management;
using Microsoft.Win32;
using System.Timers;
using System.IO.Pipes;
using System.ComponentModel;

namespace Trainer1x7x
{
    /// <summary>
    /// Main trainer window; it owns every transport object and the console text boxes.
    /// </summary>
    public class TrainerDialog : Form
    {
        private System.ComponentModel.IContainer components = null;
        private TextBox m_consoleText;
        private TextBox m_inputText;
        private Button m_GenerateFenlaRoButton;
        private Button m_GenerateModbusButton;
        private Button m_ConvertSelectionButton;
        private CheckBox m_CharFormatCheck;
        private Button m_ScriptButton;
        private Button m_ClearButton;

        /// <summary>
        /// Serial port, used in ComMode 1 and as the serial side of the TCP bridge.
        /// </summary>
        private SerialPort m_port;
        /// <summary>
        /// FTDI USB port, opened only in ComMode 2.
        /// </summary>
        private UsbFtdiPort m_usb;
        /// <summary>
        /// TCP connection: the outgoing client in ComMode 3, or the accepted client in bridge mode.
        /// TcpReadThread reads from it and sets it back to null when its loop ends.
        /// </summary>
        private TcpClient m_client;
        /// <summary>
        /// Non-null only in bridge mode. TcpReadThread checks this field to decide whether received
        /// TCP bytes are forwarded to the serial port.
        /// </summary>
        private TcpListener m_server;
        private Thread m_thread;
        /// <summary>
        /// Environment.TickCount at the last send. Receive lines show TickCount minus this value,
        /// so a send at 10000 followed by a reply at 10250 prints "[250:n]".
        /// </summary>
        private int m_lastTransmissionTime;
        private NamedPipeClientStream m_pipe;
        /// <summary>
        /// FT2232H handle, opened in I2C mode (ComMode 5) or SPI mode (ComMode 6).
        /// </summary>
        private FTDI.FT2232H m_i2c_spi;
        /// <summary>
        /// One 1024-byte buffer shared by every receive path. Each path formats its bytes before
        /// the next read overwrites them. DataRecieved handlers get this same array, so they must
        /// copy anything they keep.
        /// </summary>
        private byte[] m_rx_buffer = new byte[1024];

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Forms Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TrainerDialog));
            this.m_consoleText = new System.Windows.Forms.TextBox();
            this.m_inputText = new System.Windows.Forms.TextBox();
            this.m_GenerateFenlaRoButton = new System.Windows.Forms.Button();
            this.m_GenerateModbusButton = new System.Windows.Forms.Button();
            this.m_ConvertSelectionButton = new System.Windows.Forms.Button();
            this.m_CharFormatCheck = new System.Windows.Forms.CheckBox();
            this.m_ScriptButton = new System.Windows.Forms.Button();
            this.m_ClearButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_consoleText
            // 
            this.m_consoleText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_consoleText.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_consoleText.Location = new System.Drawing.Point(2, 2);
            this.m_consoleText.Multiline = true;
            this.m_consoleText.Name = "m_consoleText";
            this.m_consoleText.ReadOnly = true;
            this.m_consoleText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.m_consoleText.Size = new System.Drawing.Size(948, 410);
            this.m_consoleText.TabIndex = 1;
            this.m_consoleText.Text = "Welcome to the 1x7x trainer console ...\r\nPress F12 for reconnect\r\n";
            // 
            // m_inputText
            // 
            this.m_inputText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_inputText.Location = new System.Drawing.Point(2, 418);
            this.m_inputText.Multiline = true;
            this.m_inputText.Name = "m_inputText";
            this.m_inputText.Size = new System.Drawing.Size(818, 132);
            this.m_inputText.TabIndex = 0;
            this.m_inputText.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_inputText_KeyDown);
            // 
            // m_GenerateFenlaRoButton
            // 
            this.m_GenerateFenlaRoButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_GenerateFenlaRoButton.Location = new System.Drawing.Point(826, 418);
            this.m_GenerateFenlaRoButton.Name = "m_GenerateFenlaRoButton";
            this.m_GenerateFenlaRoButton.Size = new System.Drawing.Size(114, 23);
            this.m_GenerateFenlaRoButton.TabIndex = 2;
            this.m_GenerateFenlaRoButton.Text = "Generate FenlaRo";
            this.m_GenerateFenlaRoButton.UseVisualStyleBackColor = true;
            this.m_GenerateFenlaRoButton.Click += new System.EventHandler(this.m_GenerateFenlaRoButton_Click);
            // 
            // m_GenerateModbusButton
            // 
            this.m_GenerateModbusButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_GenerateModbusButton.Location = new System.Drawing.Point(826, 447);
            this.m_GenerateModbusButton.Name = "m_GenerateModbusButton";
            this.m_GenerateModbusButton.Size = new System.Drawing.Size(114, 23);
            this.m_GenerateModbusButton.TabIndex = 3;
            this.m_GenerateModbusButton.Text = "Generate Modbus";
            this.m_GenerateModbusButton.UseVisualStyleBackColor = true;
            this.m_GenerateModbusButton.Click += new System.EventHandler(this.m_GenerateModbusButton_Click);
            // 
            // m_ConvertSelectionButton
            // 
            this.m_ConvertSelectionButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_ConvertSelectionButton.Location = new System.Drawing.Point(826, 476);
            this.m_ConvertSelectionButton.Name = "m_ConvertSelectionButton";
            this.m_ConvertSelectionButton.Size = new System.Drawing.Size(114, 23);
            this.m_ConvertSelectionButton.TabIndex = 4;
            this.m_ConvertSelectionButton.Text = "Convert Selection";
            this.m_ConvertSelectionButton.UseVisualStyleBackColor = true;
            this.m_ConvertSelectionButton.Click += new System.EventHandler(this.m_ConvertSelectionButton_Click);
            // 
            // m_CharFormatCheck
            // 
            this.m_CharFormatCheck.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_CharFormatCheck.AutoSize = true;
            this.m_CharFormatCheck.Location = new System.Drawing.Point(842, 533);
            this.m_CharFormatCheck.Name = "m_CharFormatCheck";
            this.m_CharFormatCheck.Size = new System.Drawing.Size(83, 17);
            this.m_CharFormatCheck.TabIndex = 5;
            this.m_CharFormatCheck.Text = "Char Format";
            this.m_CharFormatCheck.UseVisualStyleBackColor = true;
            // 
            // m_ScriptButton
            // 
            this.m_ScriptButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_ScriptButton.Location = new System.Drawing.Point(883, 505);
            this.m_ScriptButton.Name = "m_ScriptButton";
            this.m_ScriptButton.Size = new System.Drawing.Size(57, 23);
            this.m_ScriptButton.TabIndex = 6;
            this.m_ScriptButton.Text = "Script";
            this.m_ScriptButton.UseVisualStyleBackColor = true;
            this.m_ScriptButton.Click += new System.EventHandler(this.m_ScriptButton_Click);
            // 
            // m_ClearButton
            // 
            this.m_ClearButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_ClearButton.Location = new System.Drawing.Point(826, 505);
            this.m_ClearButton.Name = "m_ClearButton";
            this.m_ClearButton.Size = new System.Drawing.Size(51, 23);
            this.m_ClearButton.TabIndex = 7;
            this.m_ClearButton.Text = "Clear";
            this.m_ClearButton.UseVisualStyleBackColor = true;
            this.m_ClearButton.Click += new System.EventHandler(this.m_ClearButton_Click);
            // 
            // TrainerDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(952, 553);
            this.Controls.Add(this.m_ClearButton);
            this.Controls.Add(this.m_ScriptButton);
            this.Controls.Add(this.m_CharFormatCheck);
            this.Controls.Add(this.m_ConvertSelectionButton);
            this.Controls.Add(this.m_GenerateModbusButton);
            this.Controls.Add(this.m_GenerateFenlaRoButton);
            this.Controls.Add(this.m_inputText);
            this.Controls.Add(this.m_consoleText);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "TrainerDialog";
            this.Text = "1x7x Trainer";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TrainerDialog_FormClosing);
            this.Load += new System.EventHandler(this.TrainerDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public TrainerDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Cancelling the setup dialog exits the application; OK opens the transport with the
        /// settings the dialog saved.
        /// </summary>
        private void TrainerDialog_Load(object sender, EventArgs e)
        {
            SetupDialog setupDlg = new SetupDialog();

            if (setupDlg.ShowDialog(this) != DialogResult.OK)
            {
                Application.Exit();
            }
            else
            {
                Init();
            }
        }

        /// <summary>
        /// Completes the asynchronous accept started in Init or at the end of TcpReadThread. If the
        /// listener has been stopped by Init, it is no longer bound, so the method returns without
        /// calling EndAcceptTcpClient. Each accepted client gets its own read thread. The status
        /// line goes through Invoke because this callback runs on a thread-pool thread.
        /// </summary>
        public void DoAcceptTcpClientCallback(IAsyncResult ar)
        {
            TcpListener listener = (TcpListener)ar.AsyncState;
            if (listener == null || listener.Server == null || !listener.Server.IsBound)
                return;

            m_client = listener.EndAcceptTcpClient(ar);
            m_thread = new Thread(TcpReadThread);
            m_thread.Start();

            m_consoleText.Invoke((MethodInvoker)(() =>
            {
                m_consoleText.AppendText("Tcp client has entered\r\n");
            }));
        }

        /// <summary>
        /// Tears down every transport that exists, clears all the fields, then opens the one
        /// selected by the settings. Any exception while opening is shown in the console rather
        /// than thrown, so a failed connect leaves the form usable and F12 can retry.
        /// </summary>
        private void Init()
        {
            if (m_client != null)
                m_client.Close();
            if (m_usb != null)
                m_usb.Close();
            // Aborting raises ThreadAbortException inside TcpReadThread, which catches it and
            // leaves its loop.
            if (m_thread != null)
                m_thread.Abort();
            if (m_port != null)
                m_port.Close();
            if (m_server != null)
                m_server.Stop();
            if (m_i2c_spi != null)
                m_i2c_spi.Close();
            if (m_pipe != null)
                m_pipe.Close();

            m_pipe = null;
            m_client = null;
            m_thread = null;
            m_port = null;
            m_server = null;
            m_usb = null;
            m_i2c_spi = null;

            try
            {
                // TcpBridge is tested before ComMode, so bridge mode wins whatever ComMode holds.
                // Bytes from the serial port are forwarded to the TCP client and the other way
                // round. The listener accepts on every interface at TcpPort.
                if (Trainer1x7x.Properties.Settings.Default.TcpBridge)
                {
                    m_port = new SerialPort("COM" + Trainer1x7x.Properties.Settings.Default.ComPort,
                    Trainer1x7x.Properties.Settings.Default.ComBaud, Parity.None, 8, StopBits.One);
                    // Enabling DTR is what lets the attached board talk, per the existing note.
                    m_port.DtrEnable = true; // critical for arduino pro!
                    m_port.DataReceived += m_port_DataReceived;
                    m_port.Open();
                    m_server = new TcpListener(IPAddress.Any, Trainer1x7x.Properties.Settings.Default.TcpPort);
                    m_server.Start();
                    m_server.BeginAcceptTcpClient(DoAcceptTcpClientCallback, m_server);
                }
                else if (Trainer1x7x.Properties.Settings.Default.ComMode == 2)
                {
                    // ComMode 2: FTDI device chosen by its serial number; the DataReceived handler
                    // logs incoming bytes.
                    m_usb = new UsbFtdiPort(Trainer1x7x.Properties.Settings.Default.UsbSerial,
                    Trainer1x7x.Properties.Settings.Default.UsbBaud);
                    m_usb.DataReceived += m_usb_DataReceived;
                    m_usb.Open();
                }
                else if (Trainer1x7x.Properties.Settings.Default.ComMode == 1)
                {
                    m_port = new SerialPort("COM" + Trainer1x7x.Properties.Settings.Default.ComPort,
                    Trainer1x7x.Properties.Settings.Default.ComBaud, Parity.None, 8, StopBits.One);
                    m_port.DtrEnable = true; // critical for arduino pro!
                    m_port.DataReceived += m_port_DataReceived;
                    m_port.Open();
                }
                else if (Trainer1x7x.Properties.Settings.Default.ComMode == 3)
                {
                    // ComMode 3: the constructor connects synchronously, and a dedicated thread
                    // then blocks on reads.
                    m_client = new System.Net.Sockets.TcpClient(Trainer1x7x.Properties.Settings.Default.TcpHost,
                    Trainer1x7x.Properties.Settings.Default.TcpPort);
                    m_thread = new Thread(TcpReadThread);
                    m_thread.Start();
                }
                else if (Trainer1x7x.Properties.Settings.Default.ComMode == 4)
                {
                    // ComMode 4: pipe on the local machine ("."). Connect waits up to 3000 ms and
                    // throws if no server answers. The first asynchronous read is started here,
                    // and OnPipeDataRecieved chains each later read.
                    m_pipe = new NamedPipeClientStream(".", Trainer1x7x.Properties.Settings.Default.PipePort, 
                    PipeDirection.InOut, PipeOptions.Asynchronous);
                    m_pipe.Connect(3000);
                    m_pipe.BeginRead(m_rx_buffer, 0, m_rx_buffer.Length, 
                    new AsyncCallback(OnPipeDataRecieved), m_pipe);
                }
                else if (Trainer1x7x.Properties.Settings.Default.ComMode == 5)
                {
                    m_i2c_spi = new FTDI.FT2232H();
                    // A nonzero return from OpenI2C means failure. The field is cleared and an
                    // exception is thrown to the catch below, so the reason appears in the
                    // console.
                    if (m_i2c_spi.OpenI2C(Properties.Settings.Default.i2cBitrate) != 0)
                    {
                        m_i2c_spi = null;
                        throw (new Exception("Couldn't open i2c"));
                    }
                }
                else if (Trainer1x7x.Properties.Settings.Default.ComMode == 6)
                {
                    m_i2c_spi = new FTDI.FT2232H();
                    // Same pattern as I2C, using the SPI bitrate setting.
                    if (m_i2c_spi.OpenSPI(Properties.Settings.Default.spiBitrate) != 0)
                    {
                        m_i2c_spi = null;
                        throw (new Exception("Couldn't open spi"));
                    }
                }
            }
            catch (Exception ex)
            {
                m_consoleText.AppendText("Error in connect: " + ex.Message + "\r\n");
            }
        }

        /// <summary>
        /// Runs on an I/O thread for each completed pipe read. If EndRead throws, for example
        /// because Init closed the pipe, the read chain stops silently. A zero-length read means
        /// the server closed the pipe, so no new read is issued. Otherwise the bytes are raised,
        /// formatted and logged before BeginRead refills m_rx_buffer.
        /// </summary>
        private void OnPipeDataRecieved(IAsyncResult result)
        {
            NamedPipeClientStream pipe = (NamedPipeClientStream)result.AsyncState;
            int length;
            try
            {
                length = pipe.EndRead(result);
            }
            catch (Exception)
            {
                return;
            }
            if (length == 0)
            {
                m_consoleText.Invoke((MethodInvoker)(() =>
                {
                    m_consoleText.AppendText("Pipe closed\r\n");
                }));
                return;
            }

            if (DataRecieved != null)
                DataRecieved(this, m_rx_buffer, length);
            string consoletext = "[" + (Environment.TickCount - m_lastTransmissionTime) + ":" + length + "] " +
            ConvertStringFromBytes(m_rx_buffer, 0, length, !m_CharFormatCheck.Checked);
            m_consoleText.Invoke((MethodInvoker)(() =>
            {
                m_consoleText.AppendText(consoletext + "\r\n");
            }));
            pipe.BeginRead(m_rx_buffer, 0, m_rx_buffer.Length, 
            new AsyncCallback(OnPipeDataRecieved), pipe);
        }

        /// <summary>
        /// Blocks on reads until the form is disposed, the peer closes the connection (0 bytes),
        /// the thread is aborted, or an error occurs. In bridge mode the received bytes are written
        /// to the serial port and logged with "&gt; " as outgoing. Otherwise they are logged with
        /// the timing prefix. After the loop ends, the client is closed and, in bridge mode, a new
        /// accept is started so the next client can connect.
        /// </summary>
        private void TcpReadThread(object arg)
        {
            int br = 0;
            while (!IsDisposed)
            {
                try
                {
                    br = m_client.GetStream().Read(m_rx_buffer, 0, m_rx_buffer.Length);
                    if (br > 0)
                    {
                        if (DataRecieved != null)
                            DataRecieved(this, m_rx_buffer, br);
                        if (m_server != null)
                        {
                            string consoletext;
                            try
                            {
                                // The time is stamped before forwarding, so the serial reply lines
                                // show the delay since this forwarded data.
                                m_lastTransmissionTime = Environment.TickCount;
                                m_port.Write(m_rx_buffer, 0, br);
                            }
                            catch (Exception ex)
                            {
                                m_consoleText.Invoke((MethodInvoker)(() =>
                                {
                                    m_consoleText.AppendText("Error in write to serial: " + ex.Message + "\r\n");
                                }));
                            }
                            consoletext = "> " + ConvertStringFromBytes(m_rx_buffer, 0, br, !m_CharFormatCheck.Checked);
                            m_consoleText.Invoke((MethodInvoker)(() =>
                            {
                                m_consoleText.AppendText(consoletext + "\r\n");
                            }));
                        }
                        else
                        {
                            string consoletext = "[" + (Environment.TickCount - m_lastTransmissionTime) + ":" + br + "] " +
                            ConvertStringFromBytes(m_rx_buffer, 0, br, !m_CharFormatCheck.Checked);
                            m_consoleText.Invoke((MethodInvoker)(() =>
                            {
                                m_consoleText.AppendText(consoletext + "\r\n");
                            }));
                        }
                    }
                    else
                    {
                        m_consoleText.Invoke((MethodInvoker)(() =>
                        {
                            m_consoleText.AppendText("Closing down client ...\r\n");
                        }));
                        break;
                    }
                }
                catch (ThreadAbortException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    string consoletext = "Error in Tcp read thread: " + ex.Message + " (Please reconnect)";
                    // Invoke on a disposed control throws, so the error is printed only while the
                    // form is alive.
                    if (!IsDisposed)
                        m_consoleText.Invoke((MethodInvoker)(() =>
                        {
                            m_consoleText.AppendText(consoletext + "\r\n");
                        }));
                    break;
                }
            }
            try
            {
                if (m_client != null)
                {
                    m_client.Close();
                    m_client = null;
                }
            }
            catch { }
            // Restarts listening only in bridge mode and only while the form is alive.
            if (!IsDisposed && m_server != null)
                m_server.BeginAcceptTcpClient(DoAcceptTcpClientCallback, m_server);
        }

        /// <summary>
        /// Two uppercase hex digits per byte, with no separators: {0x0A, 0xFF} gives "0AFF". A
        /// length of zero returns an empty string.
        /// </summary>
        public static string ConvertStringFromHex(byte[] bytes, int offset, int length)
        {
            string ret = "";
            for (int i = offset; i < offset + length; i++)
            {
                ret += bytes[i].ToString("X2");
            }
            return ret;
        }

        /// <summary>
        /// ISO-8859-1 maps each byte to the character with the same code, so the text has one
        /// character per byte.
        /// </summary>
        public static string ConvertStringFromBytes(byte[] bytes, int offset, int length, bool use_hex)
        {
            if (use_hex)
                return ConvertStringFromHex(bytes, offset, length);
            else
                return System.Text.Encoding.GetEncoding("iso-8859-1").GetString(bytes, offset, length);
        }
        
        /// <summary>
        /// Raised on a secondary thread. It reads what is available, capped at the buffer size, so
        /// a burst larger than 1024 bytes arrives over several events. When a TCP client is
        /// connected (bridge mode), the bytes are also forwarded to it.
        /// </summary>
        void m_port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            if (m_port.BytesToRead <= 0)
                return;

            int br = m_port.Read(m_rx_buffer, 0, Math.Min(m_port.BytesToRead, m_rx_buffer.Length));
            if (DataRecieved != null)
                DataRecieved(this, m_rx_buffer, br);

            if (m_client != null)
            {
                try
                {
                    m_client.GetStream().Write(m_rx_buffer, 0, br);
                }
                catch (Exception ex)
                {
                    m_consoleText.Invoke((MethodInvoker)(() =>
                    {
                        m_consoleText.AppendText("Error in write to tcp: " + ex.Message + "\r\n");
                    }));
                }
            }

            string consoletext = "[" + (Environment.TickCount - m_lastTransmissionTime) + ":" + br + "] " +
            ConvertStringFromBytes(m_rx_buffer, 0, br, !m_CharFormatCheck.Checked);
            m_consoleText.Invoke((MethodInvoker)(() =>
            {
                m_consoleText.AppendText(consoletext + "\r\n");
            }));
        }

        /// <summary>
        /// USB counterpart of the serial handler, without any TCP forwarding.
        /// </summary>
        private void m_usb_DataReceived(object sender, EventArgs e)
        {
            if (m_usb.BytesToRead <= 0)
                return;

            int br = m_usb.Read(m_rx_buffer, Math.Min(m_usb.BytesToRead, m_rx_buffer.Length), 0);
            if (DataRecieved != null)
                DataRecieved(this, m_rx_buffer, br);

            string consoletext = "[" + (Environment.TickCount - m_lastTransmissionTime) + ":" + br + "] " +
            ConvertStringFromBytes(m_rx_buffer, 0, br, !m_CharFormatCheck.Checked);
            m_consoleText.Invoke((MethodInvoker)(() =>
            {
                m_consoleText.AppendText(consoletext + "\r\n");
            }));
        }

        /// <summary>
        /// Removes spaces, CR, LF and tabs, then parses the rest in pairs. For example, "0A ff\r\n"
        /// becomes "0Aff", which gives {0x0A, 0xFF}. An odd count returns an empty array instead of
        /// throwing. A pair that is not hex makes Convert.ToUInt32 throw FormatException.
        /// </summary>
        public static byte[] ConvertHexFromString(string str)
        {
            str = str.Trim();
            str = str.Replace("   ", "").Replace("  ", "").Replace(" ", "").Replace("\n", "").Replace("\r", "").Replace("\t", "");
            if (str.Length % 2 != 0)
                return new byte[0];
            byte[] ret = new byte[str.Length / 2];
            for (int i = 0; i < str.Length; i += 2)
            {
                ret[i / 2] = (byte)Convert.ToUInt32("0x" + str.Substring(i, 2), 16);
            }
            return ret;
        }

        /// <summary>
        /// Inverse of the ISO-8859-1 display mapping; characters above U+00FF are replaced by the
        /// encoder's fallback character.
        /// </summary>
        public static byte[] ConvertCharFromString(string str)
        {
            return System.Text.Encoding.GetEncoding("iso-8859-1").GetBytes(str);
        }
        
        public static byte[] ConvertBytesFromString(string str, bool use_hex)
        {
            if (use_hex)
                return ConvertHexFromString(str);
            return ConvertCharFromString(str);
        }

        /// <summary>
        /// An unchecked Char Format box means hex.
        /// </summary>
        public byte[] ConvertBytesFromString(string str)
        {
            return ConvertBytesFromString(str, !m_CharFormatCheck.Checked);
        }

        /// <summary>
        /// data is the shared receive buffer; only its first length bytes belong to this event.
        /// </summary>
        public delegate void DataRecievedHandler(TrainerDialog sender, byte[] data, int length);

        /// <summary>
        /// Raised from serial, USB, pipe and TCP receive threads, not the UI thread, so handlers
        /// that touch controls must marshal the call.
        /// </summary>
        public event DataRecievedHandler DataRecieved;

        /// <summary>
        /// Converts the text in the current format, echoes it with "&gt; ", stamps the send time,
        /// and writes it to the transport chosen by ComMode. TcpBridge is not consulted here. Any
        /// exception from conversion or writing is reported in the console.
        /// </summary>
        public void EnterData(string text)
        {
            byte[] buffer = null;
            try
            {
                buffer = ConvertBytesFromString(text, !m_CharFormatCheck.Checked);
                string consoletext = "> " + ConvertStringFromBytes(buffer, 0, buffer.Length, !m_CharFormatCheck.Checked);
                m_consoleText.AppendText(consoletext + "\r\n");
                // Trims the input box but keeps its content, so the same data can be sent again.
                m_inputText.Text = m_inputText.Text.Trim();
                m_lastTransmissionTime = Environment.TickCount;
                if (Trainer1x7x.Properties.Settings.Default.ComMode == 2)
                {
                    if (m_usb.Write(buffer, buffer.Length) != buffer.Length)
                        throw (new Exception("Couldn't write usb"));
                }
                else if (Trainer1x7x.Properties.Settings.Default.ComMode == 1)
                    m_port.Write(buffer, 0, buffer.Length);
                else if (Trainer1x7x.Properties.Settings.Default.ComMode == 3)
                    m_client.GetStream().Write(buffer, 0, buffer.Length);
                else if (Trainer1x7x.Properties.Settings.Default.ComMode == 4)
                    m_pipe.Write(buffer, 0, buffer.Length);
                else if (Trainer1x7x.Properties.Settings.Default.ComMode == 5)
                {
                    // I2C has no receive event. After a full write, a pool thread waits 100 ms and
                    // then reads a fixed 260 bytes from i2cPort. A read of any other length is
                    // reported as a failure.
                    if (m_i2c_spi.WriteI2C(Properties.Settings.Default.i2cPort, buffer, buffer.Length) != buffer.Length)
                        throw (new Exception("Couldn't write i2c"));
                    ThreadPool.QueueUserWorkItem(o =>
                        {
                            Thread.Sleep(100);
                            int br = 260;
                            if (m_i2c_spi.ReadI2C(Properties.Settings.Default.i2cPort, m_rx_buffer, br) != br)
                                m_consoleText.Invoke((MethodInvoker)(() =>
                                {
                                    m_consoleText.AppendText("Couldn't read i2c\r\n");
                                }));
                            else
                            {
                                consoletext = "[" + (Environment.TickCount - m_lastTransmissionTime) + ":" + br + "] " +
                                ConvertStringFromBytes(m_rx_buffer, 0, br, !m_CharFormatCheck.Checked);
                                m_consoleText.Invoke((MethodInvoker)(() =>
                                {
                                    m_consoleText.AppendText(consoletext + "\r\n");
                                }));
                            }
                        });
                }
                else if (Trainer1x7x.Properties.Settings.Default.ComMode == 6)
                {
                    if (m_i2c_spi.WriteSPI(buffer, (uint)buffer.Length) != buffer.Length)
                        throw (new Exception("Couldn't write spi"));
                    // Same scheme as I2C, but with a fixed 100-byte SPI read.
                    ThreadPool.QueueUserWorkItem(o =>
                        {
                            Thread.Sleep(100);
                            int br = 100;
                            if (m_i2c_spi.ReadSPI(m_rx_buffer, (uint)br) != br)
                                m_consoleText.Invoke((MethodInvoker)(() =>
                                {
                                    m_consoleText.AppendText("Couldn't read spi\r\n");
                                }));
                            else
                            {
                                consoletext = "[" + (Environment.TickCount - m_lastTransmissionTime) + ":" + br + "] " +
                                ConvertStringFromBytes(m_rx_buffer, 0, br, !m_CharFormatCheck.Checked);
                                m_consoleText.Invoke((MethodInvoker)(() =>
                                {
                                    m_consoleText.AppendText(consoletext + "\r\n");
                                }));
                            }
                        });
                }
            }
            catch (Exception ex)
            {
                m_consoleText.AppendText("Error in write: " + ex.Message + "\r\n");
            }
        }

        /// <summary>
        /// Return sends the selected text if there is a selection, otherwise the whole input box.
        /// F12 tears down and reopens the transport with the current settings.
        /// </summary>
        private void m_inputText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                if (m_inputText.SelectionLength <= 0)
                    EnterData(m_inputText.Text);
                else
                    EnterData(m_inputText.SelectedText);
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.F12)
            {
                m_consoleText.AppendText("Reconnecting ...\r\n");
                Init();
            }
        }

        /// <summary>
        /// Closes the transports while the form shuts down, so the read thread and serial events
        /// stop.
        /// </summary>
        private void TrainerDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (m_client != null)
                m_client.Close();
            if(m_thread != null)
                m_thread.Abort();
            if(m_port != null)
                m_port.Close();
            if(m_server != null)
                m_server.Stop();
            if(m_usb != null)
                m_usb.Close();
            m_client = null;
            m_thread = null;
            m_port = null;
            m_server = null;
            m_usb = null;
        }

        private void m_GenerateFenlaRoButton_Click(object sender, EventArgs e)
        {
            // The generator forms are offered only in hex mode.
            if (m_CharFormatCheck.Checked)
            {
                MessageBox.Show("Only useable with hex", "Not supported", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            GenerateFenlaRoForm form = new GenerateFenlaRoForm();
            form.Show();
        }

        /// <summary>
        /// Hex mode only. A selection in the console and one in the input box each open their own
        /// popup, so both can appear at once. A popup is shown only if SetConvertionText accepts
        /// the text.
        /// </summary>
        private void m_ConvertSelectionButton_Click(object sender, EventArgs e)
        {
            ConvertPopup popup;
            if (m_CharFormatCheck.Checked)
            {
                MessageBox.Show("Only useable with hex", "Not supported", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            if (m_consoleText.SelectionLength > 0)
            {
                popup = new ConvertPopup();
                popup.Owner = this;
                if (popup.SetConvertionText(m_consoleText.SelectedText))
                    popup.Show();
            }
            if (m_inputText.SelectionLength > 0)
            {
                popup = new ConvertPopup();
                popup.Owner = this;
                if (popup.SetConvertionText(m_inputText.SelectedText))
                    popup.Show();
            }
        }

        private void m_GenerateModbusButton_Click(object sender, EventArgs e)
        {
            if (m_CharFormatCheck.Checked)
            {
                MessageBox.Show("Only useable with hex", "Not supported", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            GenerateModbusForm form = new GenerateModbusForm();
            form.Show();
        }

        private void m_ScriptButton_Click(object sender, EventArgs e)
        {
            // Opens a non-modal script window owned by this form, with this form passed in as
            // ParentTrainer.
            new ScriptDialog() { ParentTrainer = this }.Show(this);
        }

        private void m_ClearButton_Click(object sender, EventArgs e)
        {
            // Clears the console log only; connections and the input box are untouched.
            m_consoleText.Clear();
        }
    }
}
