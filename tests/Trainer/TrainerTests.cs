/*
 * Drives the trainer application through its real forms. A monitor program is started once on a
 * background thread at a free loopback port, and each test starts a new TrainerDialog on its own
 * STA thread, fills in its setup dialog and clicks buttons. All control access goes onto the UI
 * thread through OnUi, and controls and private fields are reached by name, so the names here must
 * match the forms. WaitFor polls every 20 ms for a form, a state or console text, because the UI
 * thread moves on independently of the test thread. Dispose closes the open forms from the
 * trainer's assembly and then joins the UI thread.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Trainer1x7x;
using Xunit;

namespace Tests.Trainer
{
    /// <summary>
    /// Runs the trainer on its own UI thread against the stand-in 1x7x monitor, set up through
    /// SetupDialog, and works its forms through their own handlers.
    /// </summary>
    public class TrainerTests : IDisposable
    {
        /// <summary>
        /// Static, so the monitor starts once and every test that talks to it shares its port.
        /// </summary>
        private static int s_monitorPort = StartMonitor();
        private TrainerDialog m_trainer;
        private Thread m_ui;

        private static int StartMonitor()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            // Main gets the port as its only argument and serves on its own thread; as a
            // background thread it ends with the process.
            new Thread(() => FenlaRoMonitor.Program.Main(new[] { port.ToString() })) { IsBackground = true }.Start();
            // the trainer's first connect must find the device listening
            for (int i = 0; i < 100; i++, Thread.Sleep(50))
            {
                try { new TcpClient("127.0.0.1", port).Close(); break; }
                catch (SocketException) { }
            }
            return port;
        }

        public void Dispose()
        {
            // The trainer's forms, the generators shown without an owner too; the trainer last.
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Assembly == typeof(TrainerDialog).Assembly).Reverse().ToArray())
                if (!form.IsDisposed)
                    OnUi(form, () => { form.Close(); return null; });
            // Closing the main form ends Application.Run so the UI thread can finish; the join is
            // bounded at 5 seconds.
            m_ui.Join(5000);
        }

        /// <summary>
        /// Polls get every 20 ms until it returns non-null. The timeout counts sleeps, not wall
        /// time, so slow calls to get stretch it. On timeout it throws TimeoutException naming T.
        /// </summary>
        private static T WaitFor<T>(Func<T> get, int timeout = 10000) where T : class
        {
            for (int waited = 0; waited < timeout; waited += 20)
            {
                T t;
                // Application.OpenForms is read off the UI thread, which may change it meanwhile
                try { t = get(); }
                catch (InvalidOperationException) { t = null; }
                if (t != null)
                    return t;
                Thread.Sleep(20);
            }
            throw new TimeoutException("waited for " + typeof(T).Name);
        }

        private static F OpenForm<F>() where F : Form
        {
            // Only visible forms count, so a form that is constructed but not yet shown isn't
            // returned.
            return WaitFor(() => Application.OpenForms.OfType<F>().FirstOrDefault(f => f.Visible));
        }

        private static C Control<C>(Form form, string name) where C : Control
        {
            // Searches nested containers too; Single throws if the name matches no control or more
            // than one.
            return (C)form.Controls.Find(name, true).Single();
        }

        private static string OnUi(Form form, Func<string> action)
        {
            // A form is listed and visible before its window is made, and until then Mono's Invoke runs
            // the action on the calling thread: wait until the UI thread has made it.
            WaitFor(() => form.InvokeRequired ? form : null);
            // Invoke blocks until the action has run on the UI thread and returns its result;
            // actions return null where only their side effect matters.
            return (string)form.Invoke(action);
        }

        /// <summary>
        /// Starts the trainer, fills the setup dialog with TCP 127.0.0.1:port and presses OK.
        /// </summary>
        private void StartTrainer(int port, ComModes mode = ComModes.TCP)
        {
            // The FTDI stand-ins (D2XX, libMPSSE) lead to the monitor at this port.
            Environment.SetEnvironmentVariable("FTDI_MONITOR_PORT", port.ToString());
            // The dialog is created on the UI thread so its windows belong to that thread's
            // message loop. SetApartmentState must run before Start.
            m_ui = new Thread(() => { m_trainer = new TrainerDialog(); Application.Run(m_trainer); });
            m_ui.SetApartmentState(ApartmentState.STA);
            m_ui.Start();
            SetupDialog setup = OpenForm<SetupDialog>();
            // Load fills the dialog from the settings; it has run once a mode is selected, and the
            // dialog is up once its text boxes have their windows.
            WaitFor(() => OnUi(setup, () => Control<ComboBox>(setup, "m_ComModeCombo").SelectedIndex >= 0 && Control<TextBox>(setup, "m_TcpHostText").IsHandleCreated ? "" : null));
            OnUi(setup, () =>
            {
                // The mode's enum value is used as the combo index, so the ComModes order must
                // match the order of the combo's items.
                Control<ComboBox>(setup, "m_ComModeCombo").SelectedIndex = (int)mode;
                Control<ComboBox>(setup, "m_UsbSerialCombo").Text = "FT1X7X01";
                Control<NumericUpDown>(setup, "m_UsbBaudValue").Value = 3000000;
                Control<NumericUpDown>(setup, "m_i2cPortValue").Value = 32;
                Control<CheckBox>(setup, "m_TcpBridgeCheck").Checked = false;
                Control<TextBox>(setup, "m_TcpHostText").Text = "127.0.0.1";
                Control<NumericUpDown>(setup, "m_TcpPortValue").Value = port;
                Control<Button>(setup, "m_OkButton").PerformClick();
                return null;
            });
            // Init has run once the link of the mode is there or its error is shown.
            string link = mode == ComModes.TCP ? "m_client" : mode == ComModes.USB ? "m_usb" : "m_i2c_spi";
            System.Reflection.FieldInfo field = typeof(TrainerDialog).GetField(link, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            // A connect error in the console also ends the wait, which is what lets the no-monitor
            // test get past StartTrainer.
            WaitFor(() => OnUi(m_trainer, () => field.GetValue(m_trainer) != null || Control<TextBox>(m_trainer, "m_consoleText").Text.Contains("Error in connect") ? "" : null));
        }

        private string Console()
        {
            return OnUi(m_trainer, () => Control<TextBox>(m_trainer, "m_consoleText").Text);
        }

        private void WaitForConsole(string text)
        {
            // Polls the console for about 5 seconds, then asserts with the full console text as
            // the failure message.
            for (int waited = 0; waited < 5000 && !Console().Contains(text); waited += 20)
                Thread.Sleep(20);
            Assert.True(Console().Contains(text), Console());
        }

        private void Click(Form form, string button)
        {
            OnUi(form, () => { Control<Button>(form, button).PerformClick(); return null; });
        }

        [Theory]
        [InlineData(ComModes.TCP)]
        [InlineData(ComModes.USB)]
        [InlineData(ComModes.I2C)]
        [InlineData(ComModes.SPI)]
        public void ReadSectorFrameFromGenerateFenlaRoGetsTheSector(ComModes mode)
        {
            // TCP dials the monitor port directly; the other modes reach it through the port put
            // in the environment variable.
            StartTrainer(s_monitorPort, mode);
            OpenForm<TrainerDialog>();
            Click(m_trainer, "m_GenerateFenlaRoButton");
            GenerateFenlaRoForm generate = OpenForm<GenerateFenlaRoForm>();
            Click(generate, "m_InsertReadCommandButton");
            string frame = OnUi(generate, () => Control<TextBox>(generate, "m_CommandText").Text);
            Assert.Equal("5501EB0E00040005000007FE", frame);
            // EnterData sends the frame as if it had been typed into the input.
            OnUi(m_trainer, () => { m_trainer.EnterData(frame); return null; });
            // The reply: header, the sector number, then the sector with the CCW at byte 4.
            WaitForConsole("0006000007FEFFFFFFFF00002510");
        }

        [Fact]
        public void ScriptPassesOnTheExpectedReplyAndReportsAWrongOne()
        {
            StartTrainer(s_monitorPort);
            OpenForm<TrainerDialog>();
            // RunScript returns the text of the closing message box; with the matching expected
            // reply, the script ends with Done.
            string done = RunScript("> 5501FA0200000002\r\n[0:12] 5501F3050004000100000000\r\n");
            Assert.True(done == "Done", done + Console());
            // Changing only the last byte of the expected reply gives the Continue prompt, which
            // RunScript answers with No.
            Assert.Equal("Expected result not correct. Continue?", RunScript("> 5501FA0200000002\r\n[0:12] 5501F3050004000100000001\r\n"));
            // a lone quote is closed at the end of its line
            done = RunScript("> 5501FA0200000002 \"\r\n[0:12] 5501F3050004000100000000\r\n");
            Assert.True(done == "Done", done + Console());
        }

        /// <summary>
        /// Runs the script and returns the text of the message box it ends with, answering No.
        /// </summary>
        private string RunScript(string script)
        {
            Click(m_trainer, "m_ScriptButton");
            ScriptDialog dialog = OpenForm<ScriptDialog>();
            OnUi(dialog, () => { Control<TextBox>(dialog, "m_scriptText").Text = script; return null; });
            Click(dialog, "m_ExecuteButton");
            // The box is found by its caption, Done or Continue, and its message is read from the
            // private field msgbox_text.
            Form box = WaitFor(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && (f.Text == "Done" || f.Text == "Continue")));
            string text = (string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(box);
            // Setting DialogResult closes the modal box: OK for Done, and No for Continue so the
            // script stops.
            OnUi(box, () => { box.DialogResult = box.Text == "Done" ? DialogResult.OK : DialogResult.No; return null; });
            // Closing the dialog means the next RunScript's OpenForm finds a new visible
            // ScriptDialog rather than this one.
            OnUi(dialog, () => { dialog.Close(); return null; });
            return text;
        }

        [Fact]
        public void InputThatIsNotHexIsReportedInTheConsole()
        {
            StartTrainer(s_monitorPort);
            OpenForm<TrainerDialog>();
            // "zz" isn't hex, so the write fails and its error is reported in the console.
            OnUi(m_trainer, () => { m_trainer.EnterData("zz"); return null; });
            WaitForConsole("Error in write");
        }

        [Fact]
        public void CharFormatSendsAndShowsTheTypedCharacters()
        {
            // A bare listener takes the monitor's place so the test can see the raw bytes the
            // trainer sends.
            TcpListener device = new TcpListener(IPAddress.Loopback, 0);
            device.Start();
            StartTrainer(((IPEndPoint)device.LocalEndpoint).Port);
            // The trainer's connect completes against the listen backlog, so StartTrainer has
            // already returned when this accept runs.
            using (TcpClient link = device.AcceptTcpClient())
            {
                // With char format on, the input is sent as ASCII characters instead of being
                // parsed as hex, so "a+b" arrives as three bytes.
                OnUi(m_trainer, () => { Control<CheckBox>(m_trainer, "m_CharFormatCheck").Checked = true; m_trainer.EnterData("a+b"); return null; });
                link.ReceiveTimeout = 5000;
                byte[] sent = new byte[3];
                // A single Read may return fewer bytes, so it loops until all three arrive;
                // ReceiveTimeout bounds each read at 5 seconds.
                for (int read = 0; read < sent.Length; )
                    read += link.GetStream().Read(sent, read, sent.Length - read);
                Assert.Equal("a+b", System.Text.Encoding.ASCII.GetString(sent));
                // Echoing the bytes back makes the trainer print them as a received line ending in
                // "] a+b".
                link.GetStream().Write(sent, 0, sent.Length);
                WaitForConsole("] a+b");
            }
            device.Stop();
        }

        [Fact]
        public void ConvertSelectionShowsBothByteOrders()
        {
            StartTrainer(s_monitorPort);
            OpenForm<TrainerDialog>();
            // Selecting all makes the whole text the selection that the convert button works on.
            OnUi(m_trainer, () => { TextBox input = Control<TextBox>(m_trainer, "m_inputText"); input.Text = "3F800000"; input.SelectAll(); return null; });
            Click(m_trainer, "m_ConvertSelectionButton");
            ConvertPopup popup = OpenForm<ConvertPopup>();
            Func<string, string> label = name => OnUi(popup, () => Control<Label>(popup, name).Text);
            // For bytes 3F 80 00 00, the little-endian UInt16 of the first two is 0x803F = 32831,
            // and the big-endian one is 0x3F80 = 16256. Big-endian UInt32 0x3F800000 = 1065353216,
            // which read as an IEEE 754 float is 1.
            Assert.Equal("UInt16: 32831", label("m_uint16Label"));
            Assert.Equal("UInt16: 16256", label("m_be_uint16Label"));
            Assert.Equal("UInt32: 1065353216", label("m_be_uint32Label"));
            Assert.Equal("Float: 1", label("m_be_floatLabel"));
        }

        [Fact]
        public void GenerateModbusReadFrameHasTheRightCrc()
        {
            StartTrainer(s_monitorPort);
            OpenForm<TrainerDialog>();
            Click(m_trainer, "m_GenerateModbusButton");
            GenerateModbusForm generate = OpenForm<GenerateModbusForm>();
            // The count is set before the frame is built, so the asserted frame checks both the
            // count and the CRC computed over it.
            OnUi(generate, () => { Control<NumericUpDown>(generate, "m_CountValue").Value = 10; return null; });
            Click(generate, "m_InsertReadCommandButton");
            Assert.Equal("01040000000A700D", OnUi(generate, () => Control<TextBox>(generate, "m_CommandText").Text));
        }

        [Fact]
        public void NoMonitorAtThePortIsReportedInTheConsole()
        {
            // The port is released at once, so nothing listens there when the trainer connects.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            StartTrainer(port);
            OpenForm<TrainerDialog>();
            WaitForConsole("Error in connect:");
        }
    }
}
