using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using DRAVAVAN.ServerSettings;
using Opc;
using Opc.Types;
using Xunit;

namespace Tests.Consoles
{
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
                for (int i = 0; i < 100 && !"1026".Equals(TryRead(client, "/Objects/Monitor/Info/XmlType")); i++)
                    Thread.Sleep(100);

                ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UnitTest1026.exe") + "\"")
                {
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true
                };
                using (Process unitTest = Process.Start(start))
                {
                    unitTest.StandardInput.WriteLine();
                    string output = unitTest.StandardOutput.ReadToEnd();
                    Assert.True(unitTest.WaitForExit(30000));
                    Assert.Contains("ERROR: Simulation monitor detected", output);
                }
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
