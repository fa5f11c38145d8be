/*
 * These tests run ServerConfiguration.exe under mono and read each switch's result from its exit
 * code: `/serverrunning` gives 1 while a server runs and 0 otherwise, and the test expects 1 from
 * the start, stop and restart switches. `WithServerSettings` writes the common settings file with
 * a free loopback port, runs a test body, and afterwards stops the server and restores the earlier
 * file. `Listens` confirms by polling that the server really accepts connections on that port.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using DRAVAVAN.ServerSettings;
using ServerConfiguration;
using Xunit;

namespace ServerConfigurationTests
{
    public class ServerSwitchesTests
    {
        /// <summary>
        /// Runs ServerConfiguration.exe as 019 does; the server it acts on is the OpcServer.exe
        /// beside it.
        /// </summary>
        internal static int Run(string arguments)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerConfiguration.exe");
            // Quoting the path keeps a directory name that contains spaces as one argument.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments);
            info.UseShellExecute = false;
            // The child's environment starts as a copy of this process's environment, so this
            // stops a value set by the panel test from reaching it.
            info.EnvironmentVariables.Remove("OPCSERVER_EXE");
            using (Process process = Process.Start(info))
            {
                // There is no timeout, so a switch that never returns blocks the test.
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        static bool Listens(int port)
        {
            // With 600 tries and a 100 ms pause after each refusal, polling gives up after about
            // 60 seconds plus connect time.
            for (int i = 0; i < 600; i++)
            {
                try
                {
                    using (TcpClient client = new TcpClient())
                    {
                        client.Connect(IPAddress.Loopback, port);
                        return true;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            return false;
        }

        /// <summary>
        /// The server reads the common settings file: it gets a free port while body runs; the
        /// server is stopped and the file put back afterwards.
        /// </summary>
        static void WithServerSettings(Action<int> body)
        {
            string settingsPath = AppSettings.CommonAppDataFilePath;
            byte[] kept = File.Exists(settingsPath) ? File.ReadAllBytes(settingsPath) : null;
            // Port 0 makes the OS choose a free port; the listener is stopped right away so the
            // server can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            new AppSettings { ServerPort = port, ServerName = "Test server" }.Save(settingsPath);
            try
            {
                body(port);
            }
            finally
            {
                // Stopping the server in `finally` means a failed assertion does not leave a
                // server running; the exit code is ignored here.
                Run("/stopserver");
                if (kept != null)
                    File.WriteAllBytes(settingsPath, kept);
                else
                    File.Delete(settingsPath);
            }
        }

        [Fact]
        public void SwitchesStopStartAndRestartARealServer()
        {
            WithServerSettings(port =>
            {
                // Stopping first gives a known state, which the next call confirms with 0.
                Assert.Equal(1, Run("/stopserver"));
                Assert.Equal(0, Run("/serverrunning"));
                Assert.Equal(1, Run("/startserver"));
                Assert.Equal(1, Run("/serverrunning"));
                // The exit code alone is not trusted; the server must also accept connections on
                // the configured port.
                Assert.True(Listens(port));
                Assert.Equal(1, Run("/restartserver"));
                Assert.Equal(1, Run("/serverrunning"));
                Assert.True(Listens(port));
            });
        }

        [Fact]
        public void GeneralPanelButtonsStartAndStopTheServer()
        {
            WithServerSettings(port =>
            {
                // This is set in the test process so the panel can find the server; `Run` removes
                // it for the child process.
                Environment.SetEnvironmentVariable("OPCSERVER_EXE", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OpcServer.exe"));
                GeneralPanel panel = new GeneralPanel();
                panel.LoadSettings(AppSettings.Load(AppSettings.CommonAppDataFilePath), null);
                ((RadioButton)panel.Controls.Find("m_startButton", true)[0]).Checked = true;
                Assert.Equal(1, Run("/serverrunning"));
                Assert.True(Listens(port));
                ((RadioButton)panel.Controls.Find("m_stopButton", true)[0]).Checked = true;
                Assert.Equal(0, Run("/serverrunning"));
            });
        }
    }
}
