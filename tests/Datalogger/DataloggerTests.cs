/*
 * Exercises the server's DataloggerUtilities methods through an OPC UA client session.
 * ServerWithSimulation builds on ServerWithMonitor: it adds a simulated Modbus RTU monitor through
 * MonitorControl.AddMonitor and then waits for that monitor to report that it responds. The xUnit
 * class fixture shares that one server among all tests in DataloggerTests. The tests turn node ids
 * into command frames and back, and read decode arguments. They also parse text and binary logs
 * into DataValues, and load a log into the simulation so that later reads see its values.
 */
using System;
using System.IO;
using Opc;
using Opc.Plugin;
using Opc.Types;
using Tests.Modbus;
using Xunit;

namespace Tests.Datalogger
{
    /// <summary>
    /// The server with the stand-in Modbus TCP monitor and a simulated (offline) Modbus RTU
    /// monitor of CCW 0680 at address 2, added through MonitorControl.
    /// </summary>
    public class ServerWithSimulation : ServerWithMonitor
    {
        /// <summary>
        /// Root node of the added simulated monitor, taken from output 1 of AddMonitor; the tests
        /// resolve relative browse paths under it.
        /// </summary>
        public NodeId Simulation;

        public ServerWithSimulation()
        {
            // Blocks until the fixture's first monitor answers, so AddMonitor below runs against a
            // server whose initial monitor is already up; it throws after about 10 s of failed
            // reads.
            ReadWhenConnected("/Objects/Monitor/Info/XmlType");
            NodeId control = Client.TranslateBrowsePathsToNodeIds("/Objects/Server/MonitorControl");
            // The arguments are passed by position in the order AddMonitor expects. Output 0 is
            // the new monitor's id and output 1 its root NodeId, which is kept here.
            Simulation = (NodeId)Client.Call(control, Client.TranslateBrowsePathsToNodeIds("AddMonitor", control), new Variant("Simulation"), new Variant(0), new Variant(0),
                new Variant("Modbus_RTU"), new Variant(2), new Variant(""), new Variant(500), new Variant(1), new Variant("0680"))[1].ConvertToObject();
            // its driver connects in the background (the forced CCW gives its nodes before that)
            for (int i = 0; i < 100; i++, System.Threading.Thread.Sleep(100))
            {
                // Reads fail with OpcException until the driver has built its nodes, so they are
                // swallowed and retried. After 100 tries 100 ms apart the constructor returns
                // whether or not the monitor answered, and the tests' own reads decide.
                try
                {
                    if ((bool)Client.ReadByPath("Info/IsResponding", Simulation, AttributeIds.Value))
                        break;
                }
                catch (OpcException) { }
            }
        }
    }

    /// <summary>
    /// The DataloggerUtilities methods of the server's start, called by the client. The logs are
    /// written in the format of the README; their commands and responses are Modbus RTU frames
    /// to and from address 2: reads of InternalTemperature (0x05) and MeasurementResultNo1 (0x10).
    /// </summary>
    public class DataloggerTests : IClassFixture<ServerWithSimulation>
    {
        /// <summary>
        /// Command frames for the two registers, as sent to address 2; the log calls pass them
        /// newline-terminated, one command per line.
        /// </summary>
        const string ReadTemperature = "02040005000261F9";
        const string ReadResult1 = "020400100002703D";
        ServerWithSimulation m_s;
        NodeId m_utils;

        public DataloggerTests(ServerWithSimulation s)
        {
            m_s = s;
            // xUnit makes a new instance of this class for each test, so this lookup repeats per
            // test while the server itself stays shared.
            m_utils = m_s.Client.TranslateBrowsePathsToNodeIds("/Objects/Server/DataloggerUtilities");
        }

        /// <summary>
        /// Resolves a path relative to the simulated monitor's root instead of from /Objects.
        /// </summary>
        NodeId Simulated(string path)
        {
            return m_s.Client.TranslateBrowsePathsToNodeIds(path, m_s.Simulation);
        }

        /// <summary>
        /// Looks up the method node by name under DataloggerUtilities on every call, invokes it
        /// with the given inputs and returns its output arguments.
        /// </summary>
        Variant[] Call(string method, params Variant[] args)
        {
            return m_s.Client.Call(m_utils, m_s.Client.TranslateBrowsePathsToNodeIds(method, m_utils), args);
        }

        [Fact]
        public void GetCommandThenGetNodeIdsGivesTheNodesBack()
        {
            NodeId temperature = m_s.Client.TranslateBrowsePathsToNodeIds("/Objects/Monitor/MeasurementResults/InternalTemperature");
            // GetCommand gives the command strings in output 0 and, in output 1, a response string
            // whose tail carries the register data.
            Variant[] got = Call("GetCommand", new Variant(new NodeId[] { temperature }));
            string[] commands = (string[])got[0].ConvertToObject();
            Assert.Single(commands);
            // the stand-in's answer: 5.5f
            Assert.EndsWith("40B00000", (string)got[1].ConvertToObject());
            // Round trip: the command made above must map back to a set of nodes that includes the
            // temperature node.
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

        [Fact]
        public void ParseOutputGivesTheValuesTheLogsResponsesCarry()
        {
            NodeId temperature = Simulated("MeasurementResults/InternalTemperature");
            // 10.0f, then 12.5f: the last entry is what the monitor holds
            string log = "2026-01-02T03:04:05Z;02040441200000DD72\n2026-01-02T03:04:06Z;020404414800005CAE\n";
            // The log holds one timestamp;response pair per line, and both lines answer the single
            // command; ParseOutput returns one value per node, taken from the later line.
            DataValue[] values = (DataValue[])Call("ParseOutput", new Variant(new NodeId[] { temperature }), new Variant(log), new Variant(ReadTemperature + "\n"))[0].ConvertToObject();
            Assert.Equal(StatusCodes.Good, values[0].StatusCode);
            Assert.Equal(12.5f, values[0].Value.ConvertToObject());
        }

        [Fact]
        public void ParseBinaryOutputGivesBadTimeoutForATimedOutCommand()
        {
            NodeId temperature = Simulated("MeasurementResults/InternalTemperature");
            NodeId result1 = Simulated("MeasurementResults/MeasurementResultNo1");
            // Writes one binary entry in the layout the parser reads: Int64 ticks, two Int32
            // fields, the response length as Int32 and then the response bytes. Only this one
            // entry is written, although two commands are passed.
            MemoryStream log = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(log);
            DateTime time = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            writer.Write(time.Ticks);
            writer.Write(0);
            writer.Write(-14);
            byte[] response = LogOutputParser.ConvertHex("02040442C800005D02"); // 100.0f
            writer.Write(response.Length);
            writer.Write(response);
            DataValue[] values = (DataValue[])Call("ParseBinaryOutput", new Variant(new NodeId[] { temperature, result1 }), new Variant(new ByteString() { String = log.ToArray() }),
                new Variant(ReadTemperature + "\n" + ReadResult1 + "\n"))[0].ConvertToObject();
            // That single entry yields a value for each node. The first command's value is
            // BadTimeout and carries the entry's timestamp; the second gets the float from the
            // response.
            Assert.Equal(StatusCodes.BadTimeout, values[0].StatusCode);
            Assert.Equal(time, values[0].SourceTimestamp);
            Assert.Equal(100.0f, values[1].Value.ConvertToObject());
        }

        [Fact]
        public void LoadDataChangesWhatTheSimulatedMonitorReads()
        {
            // LoadData takes a text log and a command list, like ParseOutput, but feeds the values
            // into the simulated monitor, so the read below goes through that monitor's own node.
            Call("LoadData", new Variant("2026-01-02T03:04:05Z;02040442C800005D02\n"), new Variant(ReadResult1 + "\n"));
            Assert.Equal(100.0f, m_s.Client.Read(Simulated("MeasurementResults/MeasurementResultNo1")));
        }
    }
}
