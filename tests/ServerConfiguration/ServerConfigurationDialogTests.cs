/*
 * These tests drive the server configuration dialog and its general panel against a temporary
 * settings file that is saved and then loaded as the current settings. Each test makes its changes
 * through named controls, found by `Find`. The first two tests press OK and then read the file
 * back from disk to check which monitors were written. The third test checks that a bad port makes
 * `SaveSettings` throw while the settings in memory and the file stay as they were.
 */
using System;
using System.IO;
using System.Windows.Forms;
using DRAVAVAN.ServerSettings;
using ServerConfiguration;
using Xunit;

namespace ServerConfigurationTests
{
    public class ServerConfigurationDialogTests
    {
        /// <summary>
        /// A settings file with two monitors, loaded so that it is AppSettings.Default.
        /// </summary>
        static string LoadSettingsFile()
        {
            // A new GUID in each file name gives every test its own file, so tests never read each
            // other's changes.
            string path = Path.Combine(Path.GetTempPath(), "AppSettings-" + Guid.NewGuid() + ".xml");
            AppSettings doc = new AppSettings { ServerPort = 4840, ServerName = "Test server" };
            // The two monitors get addresses 1 and 2; the assertions rely on these values, e.g.
            // that address 2 sits at index 1 and is the one left after a removal.
            for (int address = 1; address <= 2; address++)
                doc.AddMonitor(new MonitorConfiguration { ComType = "RS485", ComProtocol = "Modbus_RTU", MonitorAddress = address,
                    ComPort = 1, ComBaudrate = 38400, ResponseTimeoutInMilliseconds = 1000, Retries = 3 });
            doc.Save(path);
            // This must follow `Save`, because `Load` reads the file back from the same path.
            AppSettings.Load(path);
            return path;
        }

        static T Find<T>(Control parent, string name) where T : Control
        {
            // Passing `true` searches nested controls too; if no control has that name, `[0]`
            // throws, and a control of another type makes the cast throw, so a renamed control
            // fails the test here.
            return (T)parent.Controls.Find(name, true)[0];
        }

        [Fact]
        public void AddedAndEditedMonitorIsSaved()
        {
            string path = LoadSettingsFile();
            using (ServerConfigurationDialog dialog = new ServerConfigurationDialog())
            {
                dialog.Show();
                dialog.NavigateMain(1);
                Find<Button>(dialog, "m_addButton").PerformClick();
                Find<ComboBox>(dialog, "m_communicationTypeCombo").Text = "TCP";
                Find<ComboBox>(dialog, "m_ComProtocolCombo").Text = "Modbus_TCP";
                Find<TextBox>(dialog, "m_tcpUrlText").Text = "127.0.0.1:5020";
                // Leaving the `using` block disposes the dialog; the file is read only after that.
                Find<Button>(dialog, "m_okButton").PerformClick();
            }

            AppSettings saved = AppSettings.Load(path);
            Assert.Equal(3, saved.Monitors.Length);
            // The new monitor is expected at the end of the array with ID 3, one past the two
            // monitors already there.
            Assert.Equal(3, saved.Monitors[2].ID);
            Assert.Equal("TCP", saved.Monitors[2].ComType);
            Assert.Equal("Modbus_TCP", saved.Monitors[2].ComProtocol);
            Assert.Equal("127.0.0.1:5020", saved.Monitors[2].TcpUrl);
            // This checks that an existing monitor is still written unchanged next to the added
            // one.
            Assert.Equal(2, saved.Monitors[1].MonitorAddress);
        }

        [Fact]
        public void RemovedMonitorIsLeftOutAndTheOtherKept()
        {
            string path = LoadSettingsFile();
            using (ServerConfigurationDialog dialog = new ServerConfigurationDialog())
            {
                dialog.Show();
                dialog.NavigateMonitor(0);
                Find<Button>(dialog, "m_RemoveButton").PerformClick();
                Find<Button>(dialog, "m_okButton").PerformClick();
            }

            AppSettings saved = AppSettings.Load(path);
            Assert.Single(saved.Monitors);
            Assert.Equal(2, saved.Monitors[0].MonitorAddress);
        }

        [Fact]
        public void NonNumericPortThrowsAndLeavesTheFile()
        {
            string path = LoadSettingsFile();
            // A byte snapshot lets the test prove the failed save did not touch the file.
            byte[] before = File.ReadAllBytes(path);
            GeneralPanel panel = new GeneralPanel();
            panel.LoadSettings(AppSettings.Default, null);
            Find<TextBox>(panel, "m_portText").Text = "48a0";

            // "48a0" is not a number, so parsing fails before the port in `AppSettings.Default` or
            // the file changes.
            Assert.Throws<FormatException>(() => panel.SaveSettings());
            Assert.Equal(4840, AppSettings.Default.ServerPort);
            Assert.Equal(before, File.ReadAllBytes(path));
        }
    }
}
