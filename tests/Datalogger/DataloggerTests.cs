using System;
using Opc;
using Opc.Types;
using Tests.Modbus;
using Xunit;

namespace Tests.Datalogger
{
    /// <summary>
    /// The DataloggerUtilities methods of the server's start, called by the client, on the
    /// stand-in Modbus TCP monitor.
    /// </summary>
    public class DataloggerTests : IClassFixture<ServerWithMonitor>
    {
        ServerWithMonitor m_s;
        NodeId m_utils;

        public DataloggerTests(ServerWithMonitor s)
        {
            m_s = s;
            m_s.ReadWhenConnected("/Objects/Monitor/Info/XmlType");
            m_utils = m_s.Client.TranslateBrowsePathsToNodeIds("/Objects/Server/DataloggerUtilities");
        }

        Variant[] Call(string method, params Variant[] args)
        {
            return m_s.Client.Call(m_utils, m_s.Client.TranslateBrowsePathsToNodeIds(method, m_utils), args);
        }

        [Fact]
        public void GetCommandThenGetNodeIdsGivesTheNodesBack()
        {
            NodeId temperature = m_s.Client.TranslateBrowsePathsToNodeIds("/Objects/Monitor/MeasurementResults/InternalTemperature");
            Variant[] got = Call("GetCommand", new Variant(new NodeId[] { temperature }));
            string[] commands = (string[])got[0].ConvertToObject();
            Assert.Single(commands);
            NodeId[] ids = (NodeId[])Call("GetNodeIds", new Variant(commands[0]))[0].ConvertToObject();
            Assert.Contains(temperature, ids);
        }

        [Fact]
        public void GetDecodeArgumentsGivesTheRegistersPlace()
        {
            NodeId temperature = m_s.Client.TranslateBrowsePathsToNodeIds("/Objects/Monitor/MeasurementResults/InternalTemperature");
            Variant[] got = Call("GetDecodeArguments", new Variant(new NodeId[] { temperature }));
            // a float of two registers at address 5
            Assert.Equal(new int[] { 10 }, got[0].ConvertToObject());
            Assert.Equal(new int[] { 4 }, got[1].ConvertToObject());
            Assert.Equal(new string[] { "tfloat" }, got[4].ConvertToObject());
        }
    }
}
