using System;
using System.Collections.Generic;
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
    /// The console clients' jobs against the server with the 1026 stand-in (their Main connects to
    /// the fixed port 4567, so the steps run here through their own methods on the fixture's port).
    /// </summary>
    public class ConsolesTests : IClassFixture<ServerWithMonitor>
    {
        ServerWithMonitor m_s;

        public ConsolesTests(ServerWithMonitor s)
        {
            m_s = s;
            m_s.ReadWhenConnected("/Objects/Monitor/MeasurementResults/InternalTemperature");
        }

        static object Invoke(Type type, string name, params object[] args)
        {
            return type.GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(null, args);
        }

        [Fact]
        public void SaveNodeStructureWalksMonitorAndLoadsBack()
        {
            Type program = typeof(NodeStructures).Assembly.GetType("SaveNodeStructureToFile.Program");
            object[] args = { m_s.Client, new NodeId[] { m_s.Client.TranslateBrowsePathsToNodeIds("/Objects/Monitor") }, new Dictionary<NodeId, Node>() };
            Invoke(program, "FillNodes", args);
            Dictionary<NodeId, Node> nodes = (Dictionary<NodeId, Node>)args[2];
            string path = Path.Combine(Path.GetTempPath(), "NodeStructure" + Guid.NewGuid() + ".xml");
            try
            {
                new NodeStructures() { Nodes = nodes.Values.ToArray() }.Save(path);
                NodeStructures loaded = (NodeStructures)Invoke(program, "LoadNodeStructures", path);
                Assert.Equal(nodes.Count, loaded.Nodes.Length);
                Node month = loaded.Nodes.Single(n => n.BrowseName.Name == "AuthMonth");
                Assert.Contains(month.References, r => !r.Forward && nodes[r.NodeId].BrowseName.Name == "AuthMMDD");
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// 019's hex and text register steps: the values the stand-in starts with parse as a month
        /// and a year, a written month reads back as its number and a year written back reads the same.
        /// </summary>
        [Fact]
        public void UnitTest1026WriteStepsPassOnStandIn()
        {
            NodeId month = m_s.Client.TranslateBrowsePathsToNodeIds("/Objects/Monitor/GeneralSetupAndStatus/AuthMMDD/AuthMonth");
            string old = (string)m_s.Client.Read(month);
            Assert.NotEqual(0, int.Parse(old));
            Assert.Equal(StatusCodes.Good, m_s.Client.Write(month, "05"));
            Assert.Equal(5, int.Parse((string)m_s.Client.Read(month)));
            Assert.Equal(0x05, m_s.Device[0x103] >> 8);
            Assert.Equal(StatusCodes.Good, m_s.Client.Write(month, old));

            NodeId year = m_s.Client.TranslateBrowsePathsToNodeIds("/Objects/Monitor/GeneralSetupAndStatus/AuthYYYY");
            string value = (string)m_s.Client.Read(year);
            Assert.True(int.Parse(value) > 0);
            Assert.Equal(StatusCodes.Good, m_s.Client.Write(year, value));
            Assert.Equal(value, m_s.Client.Read(year));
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
