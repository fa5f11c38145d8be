/*
 * Drives the Profinet tool's Main form end to end against a simulated device that answers on
 * loopback. MainFormFixture runs one Main on its own STA thread with a message loop and waits
 * until it is shown. Each test marshals its body onto that thread with OnUi, then reaches private
 * fields and click handlers by reflection. WaitFor pumps messages while it polls, so the form's
 * own work keeps running. Answer arms a timer that finds and answers a modal dialog from inside
 * that dialog's loop.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Profinet;
using Profinet.DCP;
using ProfinetFirmware;
using Utilities;
using Xunit;

namespace Tests.Profinet
{
    /// <summary>
    /// One Main form runs on its own UI thread for all tests, as in the program (the Profinet
    /// app's state is static); each test runs on that thread through the form's own handlers.
    /// </summary>
    public class MainFormFixture : IDisposable
    {
        public Main Form;
        private Thread m_thread;
        public MainFormFixture()
        {
            // Set from the form's Shown event, so the constructor returns only once the message
            // loop is running; the fixture fails after 30 s.
            ManualResetEvent shown = new ManualResetEvent(false);
            m_thread = new Thread(() =>
            {
                // The form is created on the UI thread so that this thread owns its handle; tests
                // read Form only after shown is set.
                Form = new Main();
                Form.Shown += (s, e) => shown.Set();
                Application.Run(Form);
            });
            // WinForms needs a single-threaded apartment for the thread that runs the message
            // loop.
            m_thread.SetApartmentState(ApartmentState.STA);
            m_thread.Start();
            Assert.True(shown.WaitOne(30000));
        }
        public void Dispose()
        {
            // Close must run on the UI thread; closing the main form ends Application.Run and so
            // the thread.
            Form.Invoke(new MethodInvoker(Form.Close));
            // Waits at most 10 s for the UI thread to finish.
            m_thread.Join(10000);
        }
    }

    public class MainTests : IClassFixture<MainFormFixture>
    {
        private Main m_form;
        private StandInDevice m_device = StandInDevice.Attached;
        /// <summary>
        /// Each test first sets the device's name, MAC and IP, since earlier tests rename, reset or
        /// readdress it.
        /// </summary>
        public MainTests(MainFormFixture fixture)
        {
            m_form = fixture.Form;
            m_device.Name = "standin-device";
            m_device.Mac = System.Net.NetworkInformation.PhysicalAddress.Parse("02-00-00-00-10-55");
            m_device.Ip = new IpInfo(BlockInfo.IpSet, "127.0.0.2", "255.0.0.0", "0.0.0.0");
        }
        private T Get<T>(string field)
        {
            // Reads a private instance field of Main by name; a misspelt name makes GetField
            // return null and the GetValue call then throws.
            return (T)typeof(Main).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_form);
        }
        private void Click(string handler)
        {
            // Calls a private event handler as a click would, with the form as sender. It runs on
            // the calling thread, so callers must already be on the UI thread.
            typeof(Main).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(m_form, new object[] { m_form, EventArgs.Empty });
        }
        private void OnUi(Action action)
        {
            // Invoke blocks the test thread until the action ends on the UI thread, and an
            // exception thrown there, including a failed assertion, is rethrown to the caller.
            m_form.Invoke(new MethodInvoker(() => action()));
        }
        /// <summary>
        /// Pumps the UI thread until the condition holds.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            // DoEvents lets timers, dialogs and work marshalled to the UI thread run while this
            // thread waits. After 15 s it stops, and the final Assert fails the test on timeout.
            DateTime end = DateTime.Now.AddSeconds(15);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(condition());
        }
        /// <summary>
        /// Answers the next modal dialog that matches, from inside its modal loop.
        /// </summary>
        private static void Answer(Func<Form, bool> match, Action<Form> answer)
        {
            // A WinForms timer ticks on the UI thread even while a modal dialog's loop runs, which
            // is how the answer reaches a dialog opened by a later Click.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(match);
                if (dialog != null)
                {
                    // Disposed before answering, so the timer acts on only one dialog.
                    timer.Dispose();
                    answer(dialog);
                }
            };
            timer.Start();
        }
        /// <summary>
        /// Searches from the loopback interface until the device is listed.
        /// </summary>
        private ListView Search()
        {
            ListView list = Get<ListView>("m_list");
            // Searches on the loopback interface, where the device answers.
            Get<ComboBox>("m_InterfaceIPCombo").Text = "127.0.0.1";
            // Waits for the form's delayed-start timer to stop, so the search does not overlap the
            // form's startup work.
            WaitFor(() => !Get<System.Windows.Forms.Timer>("m_delayedStart").Enabled);
            Click("m_SearchButton_Click");
            // Exactly one device must be listed.
            WaitFor(() => list.Items.Count == 1);
            return list;
        }

        [Fact]
        public void Search_lists_the_device()
        {
            OnUi(() =>
            {
                ListViewItem item = Search().Items[0];
                // The columns are the MAC text, then the IP, then the name.
                Assert.Equal(m_device.Mac.ToString(), item.Text);
                Assert.Equal("127.0.0.2", item.SubItems[1].Text);
                Assert.Equal("standin-device", item.SubItems[2].Text);
            });
        }

        [Fact]
        public void Edit_changes_the_device_name()
        {
            OnUi(() =>
            {
                ListView list = Search();
                // Armed before the click, because the dialog the handler opens blocks until it is
                // answered.
                Answer(f => f is DeviceConfigDialog, f =>
                {
                    Assert.Equal("standin-device", ((DeviceConfigDialog)f).NameText.Text);
                    ((DeviceConfigDialog)f).NameText.Text = "renamed";
                    f.DialogResult = DialogResult.OK;
                });
                Click("m_EditButton_Click");
                // Both the list row and the device itself must show the new name.
                WaitFor(() => list.Items.Count == 1 && list.Items[0].SubItems[2].Text == "renamed");
                Assert.Equal("renamed", m_device.Name);
            });
        }

        [Fact]
        public void Reset_clears_name_and_ip()
        {
            OnUi(() =>
            {
                ListView list = Search();
                Click("m_ResetButton_Click");
                WaitFor(() => list.Items.Count == 1 && list.Items[0].SubItems[1].Text == "0.0.0.0");
                Assert.Equal("", list.Items[0].SubItems[2].Text);
            });
        }

        [Fact]
        public void Flash_LEDs_signals_the_device()
        {
            // The count is taken before the click, so the check holds whatever earlier tests did.
            int blinks = m_device.LedBlinks;
            OnUi(() =>
            {
                Search();
                Click("m_FlashLEDsButton_Click");
            });
            // Checked off the UI thread, after the handler has returned through Invoke.
            Assert.Equal(blinks + 1, m_device.LedBlinks);
        }

        [Fact]
        public void Flash_by_uart_writes_firmware_macs_and_serial()
        {
            // A three-byte firmware file in a temporary path.
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, new byte[] { 1, 2, 3 });
            Guid serial = Guid.NewGuid();
            OnUi(() =>
            {
                Get<ComboBox>("m_COMCombo").Text = "ttyS0";
                Get<TextBox>("m_FirmwarePathAdvancedText").Text = path;
                Get<TextBox>("m_Mac1Text").Text = "02-00-00-00-00-01";
                Get<TextBox>("m_Mac2Text").Text = "02-00-00-00-00-02";
                Get<TextBox>("m_Mac3Text").Text = "02-00-00-00-00-03";
                Get<TextBox>("m_SerialText").Text = serial.ToString();
                Click("m_FlashFirmwareAdvancedButton_Click");
                // Waits until the device holds the new serial, then closes any console windows the
                // flash opened.
                WaitFor(() => m_device.Serial == serial);
                Application.OpenForms.OfType<ConsoleDialog>().ToList().ForEach(f => f.Close());
            });
            // The first MAC becomes the device MAC and the third the second port's MAC.
            // PhysicalAddress.ToString gives hex digits without separators.
            Assert.Equal("020000000001", m_device.Mac.ToString());
            Assert.Equal("020000000003", m_device.PortMacs[1].ToString());
            // In the device flash, the three firmware bytes are followed by 0xFF.
            Assert.Equal(new byte[] { 1, 2, 3, 0xFF }, m_device.Flash.Take(4));
            File.Delete(path);
        }

        [Fact]
        public void Flash_by_ethernet_stores_the_firmware()
        {
            // 10000 bytes from a seeded Random, so every run writes the same firmware and a
            // misplaced byte shows.
            byte[] firmware = new byte[10000];
            new Random(1).NextBytes(firmware);
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, firmware);
            OnUi(() =>
            {
                Search();
                Get<TextBox>("m_FirmwarePathBasicText").Text = path;
                Click("m_FlashSelectedDeviceButton_Click");
                // Done when the flash holds the firmware and the form's progress dialog field has
                // been cleared.
                WaitFor(() => m_device.Flash.Take(firmware.Length).SequenceEqual(firmware) && Get<ProgressDialog>("m_progress_dialog") == null);
                // The byte just after the firmware must still be 0xFF.
                Assert.Equal(0xFF, m_device.Flash[firmware.Length]);
                Application.OpenForms.OfType<ConsoleDialog>().ToList().ForEach(f => f.Close());
            });
            File.Delete(path);
        }

        [Fact]
        public void Connect_IO_fills_the_grids_and_exchanges_cyclic_data()
        {
            OnUi(() =>
            {
                Search();
                // The device description file is taken from the Profinet folder of the output
                // directory.
                Get<TextBox>("m_GSDMLPathText").Text = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Profinet", "device.xml");
                Click("m_ConnectIOButton_Click");
                DynamicPropertyGridContainer inputs = Get<DynamicPropertyGridContainer>("m_input_grid_object");
                CustomProperty counter = inputs.Single(p => p.Name == "Counter");
                // Waiting until the Counter input is above 2 shows that several cycles have
                // arrived; the value can't exceed the device's own InputCounter.
                WaitFor(() => counter.Value is ushort && (ushort)counter.Value > 2);
                Assert.True((ushort)counter.Value <= m_device.InputCounter);
                Assert.Equal(StateIndicator.States.Green, Get<StateIndicator>("m_IODataState").State);
                // Setting bit 9 of the output bag reaches the device, high byte first at offset 5.
                DynamicPropertyGridContainer control = (DynamicPropertyGridContainer)Get<DynamicPropertyGridContainer>("m_output_grid_object").Single().Value;
                // Reset is bit 9, value 0x0200, so the wait below expects 0x02 at offset 5 and
                // 0x00 at offset 6 of the 40-byte output.
                control.Single(p => p.Name == "Reset").Value = true;
                WaitFor(() => m_device.Output.Length == 40 && m_device.Output[5] == 0x02 && m_device.Output[6] == 0x00);
                Click("m_DisconnectIOButton_Click");
                // Disconnecting turns the IO state indicator gray.
                Assert.Equal(StateIndicator.States.Gray, Get<StateIndicator>("m_IODataState").State);
            });
        }

        [Fact]
        public void Connect_IO_to_an_IP_outside_the_subnet_asks_first()
        {
            // An address outside the loopback interface's subnet, which makes the form ask before
            // connecting.
            m_device.Ip = new IpInfo(BlockInfo.IpSet, "10.1.2.3", "255.255.255.0", "0.0.0.0");
            OnUi(() =>
            {
                Search();
                string caption = null;
                // Matches any modal form other than Main, records its caption and answers No.
                Answer(f => f != m_form && f.Modal, f =>
                {
                    caption = f.Text;
                    f.DialogResult = DialogResult.No;
                });
                Click("m_ConnectIOButton_Click");
                Assert.Equal("Ip mismatch", caption);
                // After No, the IO timer stays off, so no cyclic exchange starts.
                Assert.False(Get<System.Windows.Forms.Timer>("m_IOTimer").Enabled);
            });
        }
    }
}
