using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using DRAVAVAN.ServerSettings;
using Microsoft.Win32;
using Opc;
using Opc.Types;
using Xunit;

namespace Tests.Consoles
{
    /// <summary>
    /// Tests in the "Server on 4567" collection run one at a time, since each starts a server on
    /// that fixed port and rewrites the machine-wide settings file.
    /// </summary>
    [Collection("Server on 4567")]
    public class SimulationTests
    {
        /// <summary>
        /// 019 run as a user runs it, against a server on 4567 whose monitor is the simulation:
        /// it stops with "Simulation monitor detected".
        /// </summary>
        [Fact]
        public void UnitTest1026ReportsASimulationMonitor()
        {
            // The shared settings file is kept here and written back in finally.
            string saved = File.Exists(AppSettings.CommonAppDataFilePath) ? File.ReadAllText(AppSettings.CommonAppDataFilePath) : null;
            AppSettings settings = new AppSettings() { ServerPort = 4567, ServerName = "Test server" };
            settings.AddMonitor(new MonitorConfiguration() { MonitorAddress = 1, ComProtocol = "Modbus_RTU", ComType = "Simulation", ForceCCW = "0680", ResponseTimeoutInMilliseconds = 500, Retries = 1 });
            settings.Save(AppSettings.CommonAppDataFilePath);
            AppSettings.Clear();
            Thread listen;
            OpcTcpServer server = OpcServer.Program.Start(out listen);
            OpcTcpClient client = new OpcTcpClient();
            try
            {
                // the session keeps the monitor connected; wait for its nodes
                client.Connect(new Uri("opc.tcp://127.0.0.1:4567"), MessageSecurityMode.None);
                client.CreateSession();
                client.ActivateSession();
                // At most 100 polls of 100 ms, about 10 s; the loop never fails by itself, so a
                // monitor that never shows "1026" fails only in the assertion below.
                for (int i = 0; i < 100 && !"1026".Equals(TryRead(client, "/Objects/Monitor/Info/XmlType")); i++)
                    Thread.Sleep(100);

                Assert.Contains("ERROR: Simulation monitor detected", RunUnitTest1026());
            }
            finally
            {
                client.Disconnect();
                server.Dispose();
                if (saved != null)
                    File.WriteAllText(AppSettings.CommonAppDataFilePath, saved);
                AppSettings.Clear();
            }
        }

        /// <summary>
        /// 019 run as a user runs it, on the 1026 stand-in: the server started as the service
        /// (ServerConfiguration.exe /startserver), its install folder in the registry, and a client
        /// that has come and gone first (the server then links the monitor again for 019's
        /// session). The whole sequence (100 clients at once, the MSE import, the server's
        /// switches) ends with no ERROR line.
        /// </summary>
        [Fact]
        public void UnitTest1026RunsItsSequenceOnTheStandIn()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string saved = File.Exists(AppSettings.CommonAppDataFilePath) ? File.ReadAllText(AppSettings.CommonAppDataFilePath) : null;
            ModbusMonitor.Monitor device = new ModbusMonitor.Monitor(Path.Combine(dir, "CCWs", "RegDef_DRAVAVAN1026c068x.xml"), 0);
            AppSettings settings = new AppSettings() { ServerPort = 4567, ServerName = "Test server" };
            settings.AddMonitor(Tests.Modbus.ServerWithMonitor.Config("127.0.0.1:" + device.Port));
            settings.Save(AppSettings.CommonAppDataFilePath);
            // Creating a key under HKLM needs administrator rights; the old InstallDir is kept so
            // finally can restore it, or delete it when there was none.
            RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\DRAVAVAN Engineering\OPC Server");
            object installDir = key.GetValue("InstallDir");
            key.SetValue("InstallDir", dir);
            try
            {
                // /startserver must return 1 before any client connects.
                Assert.Equal(1, ServerConfigurationTests.ServerSwitchesTests.Run("/startserver"));
                OpcTcpClient client = new OpcTcpClient();
                client.Connect(new Uri("opc.tcp://127.0.0.1:4567"), MessageSecurityMode.None);
                client.CreateSession();
                client.ActivateSession();
                // Any XmlType value, not only "1026", ends the wait.
                for (int i = 0; i < 100 && TryRead(client, "/Objects/Monitor/Info/XmlType") == null; i++)
                    Thread.Sleep(100);
                // This session is closed before 019 runs, so 019's session is the one for which
                // the server links the monitor again.
                client.CloseSession();
                client.Disconnect();

                string output = RunUnitTest1026();
                Assert.Contains("Connection closed succesfully!", output);
                // A single "ERROR:" anywhere in 019's output fails the sequence.
                Assert.DoesNotContain("ERROR:", output);
            }
            finally
            {
                // Runs even when /startserver failed; its result is not checked.
                ServerConfigurationTests.ServerSwitchesTests.Run("/stopserver");
                device.Dispose();
                if (installDir != null)
                    key.SetValue("InstallDir", installDir);
                else
                    key.DeleteValue("InstallDir");
                if (saved != null)
                    File.WriteAllText(AppSettings.CommonAppDataFilePath, saved);
                else
                    File.Delete(AppSettings.CommonAppDataFilePath);
                AppSettings.Clear();
            }
        }

        static string RunUnitTest1026()
        {
            // The executable path is quoted so a base directory with spaces stays one argument to
            // mono.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UnitTest1026.exe") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            using (Process unitTest = Process.Start(start))
            {
                // ReadToEnd blocks until the process closes its output, so any input it waits for
                // has to be written before it, not after.
                unitTest.StandardInput.WriteLine();
                string output = unitTest.StandardOutput.ReadToEnd();
                // Called once the output is fully read, so the exit cannot stall on a full output
                // pipe; 30 s at most.
                Assert.True(unitTest.WaitForExit(30000));
                return output;
            }
        }

        /// <summary>
        /// OpcException becomes null so the polling loops treat a node that is not there yet as not
        /// ready; any other exception still fails the test.
        /// </summary>
        static object TryRead(OpcTcpClient client, string path)
        {
            try
            {
                return client.ReadByPath(path);
            }
            catch (OpcException)
            {
                return null;
            }
        }
    }
}
