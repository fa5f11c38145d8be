using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Opc;
using Opc.Serializing.Xml;
using Opc.Types;
using Node = Opc.Serializing.Xml.Node;
using Tests.Modbus;
using Xunit;

namespace Tests.Consoles
{
    /// <summary>
    /// The console clients' jobs against the server with the 1026 stand-in, on 4567: the port
    /// their Main connects to (one at a time with SimulationTests, whose server takes it too).
    /// </summary>
    [Collection("Server on 4567")]
    public class ConsolesTests : IClassFixture<Tests.Clients.ClientsServer>
    {
        ServerWithMonitor m_s;

        public ConsolesTests(Tests.Clients.ClientsServer s)
        {
            m_s = s;
            m_s.ReadWhenConnected("/Objects/Monitor/MeasurementResults/InternalTemperature");
        }

        static object Invoke(Type type, string name, params object[] args)
        {
            return type.GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(null, args);
        }

        /// <summary>
        /// 015 run as a user runs it, against the server on 4567: the NodeStructure.xml it writes
        /// beside itself holds the monitor's nodes with the values the server reads.
        /// </summary>
        [Fact]
        public void SaveNodeStructureWritesMonitorsNodesAndValues()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NodeStructure.xml");
            File.Delete(path);
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SaveNodeStructureToFile.exe") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            try
            {
                using (Process save = Process.Start(start))
                {
                    save.StandardInput.WriteLine();
                    string output = save.StandardOutput.ReadToEnd();
                    Assert.True(save.WaitForExit(60000));
                    Assert.DoesNotContain("Error", output);
                }
                Node[] nodes = NodeStructures.Load(path).Nodes;
                Assert.Contains(nodes, n => n.NodeId == m_s.Client.TranslateBrowsePathsToNodeIds("/Objects/Monitor"));
                Assert.Equal(5.5f, nodes.Single(n => n.BrowseName.Name == "InternalTemperature").Value.ConvertToObject());
                NodeId month = m_s.Client.TranslateBrowsePathsToNodeIds("/Objects/Monitor/GeneralSetupAndStatus/AuthMMDD/AuthMonth");
                Assert.Equal(m_s.Client.Read(month), nodes.Single(n => n.NodeId == month).Value.ConvertToObject());
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// 019's spectrum steps through its own SpectrumResults.Decode and ConvertStruct.
        /// </summary>
        [Fact]
        public void UnitTest1026SpectrumStepsPassOnStandIn()
        {
            Type program = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UnitTest1026.exe")).GetType("UnitTest1026.Program");
            ExtensionObject results = (ExtensionObject)m_s.Client.ReadByPath("/Objects/Monitor/MeasurementResults/Spectrums/Results");
            object decoded = Invoke(program.GetNestedType("SpectrumResults"), "Decode", (byte[])(results.GetObject() as ByteString));
            Assert.True(((float[])decoded.GetType().GetProperty("Spectrum1YValues").GetValue(decoded)).Length >= 200);

            ByteString raw = (ByteString)m_s.Client.ReadByPath("/Objects/Monitor/MeasurementResults/SpectrumRaw");
            Type spectrumStruct = program.GetNestedType("SpectrumStruct");
            object rsm = program.GetMethod("ConvertStruct").MakeGenericMethod(spectrumStruct).Invoke(null, new object[] { raw });
            ushort validLines = (ushort)m_s.Client.ReadByPath("/Objects/Monitor/MeasurementResults/SpectrumRaw/ValidLines");
            Assert.Equal(860, raw.Length);
            Assert.NotEqual(validLines, (ushort)spectrumStruct.GetField("ValidLines").GetValue(rsm));
            Assert.InRange(validLines, 200, 400);
        }
    }
}
