/*
 * Drives the monitor-level methods of the server against a Modbus device simulator. These cover
 * MSE export, compare and import, setup authorization, spectrum and orbit reads, firmware flashing
 * through a program node, offline monitors and factory login. The constructor waits until the
 * shared monitor answers, and methods are called by resolving their name under a given object
 * node. Tests that need another device or monitor add it through MonitorControl and remove it in a
 * finally block. The flashing tests build their bundle byte stream in memory with Bundle.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using DRAVAVAN;
using DRAVAVAN.ServerSettings;
using Opc;
using Opc.Types;
using Tests.Modbus;
using Xunit;

namespace Tests.ModbusMse
{
    /// <summary>
    /// MSE files, setup authorization, spectra, firmware flashing and the offline monitor on the
    /// server's start with the stand-in device.
    /// </summary>
    public class ModbusMseTests : IClassFixture<ServerWithMonitor>
    {
        ServerWithMonitor m_s;
        /// <summary>
        /// Node of the fixture's monitor; the Call overload without a node targets it.
        /// </summary>
        NodeId m_monitor;

        public ModbusMseTests(ServerWithMonitor s)
        {
            m_s = s;
            // Runs for every test instance; once the monitor has answered, it returns at the first
            // read.
            m_s.ReadWhenConnected("/Objects/Monitor/MeasurementResults/InternalTemperature");
            m_monitor = m_s.Client.TranslateBrowsePathsToNodeIds("/Objects/Monitor");
        }

        Variant[] Call(string method, params Variant[] args)
        {
            return Call(m_monitor, method, args);
        }

        /// <summary>
        /// The method is looked up by browse name under the given object, so one helper serves the
        /// monitor, MonitorControl, the orbit node and the flash program node.
        /// </summary>
        Variant[] Call(NodeId monitor, string method, params Variant[] args)
        {
            return m_s.Client.Call(monitor, m_s.Client.TranslateBrowsePathsToNodeIds(method, monitor), args);
        }

        [Fact]
        public void ExportedMseImportsBackAndCompareFindsTheDifference()
        {
            string mse = (string)Call("ExportMSE")[0].ConvertToObject();
            Assert.Contains("<AlertLevel>520.5</AlertLevel>", mse);   // the stand-in's float at 0x208
            Assert.DoesNotContain("InternalTemperature", mse);        // read-only: no setting

            NodeId alert = m_s.Client.TranslateBrowsePathsToNodeIds("/Objects/Monitor/VibrationConditionSetup/Page1/AlertLevel");
            // Changes one setting so that the device and the exported MSE differ in exactly that
            // entry.
            Assert.Equal(StatusCodes.Good, m_s.Client.Write(alert, 7.25f));
            Variant[] differences = Call("CompareWithMSE", new Variant(mse));
            // Output 0 lists the differing settings by name. Output 1 gives, for each, the device
            // value then the MSE value: 7.25 now, 520.5 in the file.
            Assert.Equal(new[] { "VibrationConditionSetup.AlertLevel" }, (string[])differences[0].ConvertToObject());
            Assert.Equal(new[] { "7.25 520.5" }, (string[])differences[1].ConvertToObject());

            Variant[] status = Call("ImportMSE", new Variant(mse));
            // An empty status list means the import raised no problem, and the device register
            // then holds the exported value again.
            Assert.Empty((string[])status[0].ConvertToObject());
            Assert.Equal(0x4402, m_s.Device[0x208]);   // 520.5f, high word first
            // After the import, comparing against the same MSE finds no difference.
            Assert.Empty((string[])Call("CompareWithMSE", new Variant(mse))[0].ConvertToObject());
        }

        [Fact]
        public void MseOfAnotherCcwIsRefused()
        {
            string mse = (string)Call("ExportMSE")[0].ConvertToObject();
            // Only the ccw attribute is changed, so the refusal comes from that mismatch alone.
            OpcException e = Assert.Throws<OpcException>(() => Call("ImportMSE", new Variant(mse.Replace("ccw=\"0680\"", "ccw=\"0700\""))));
            Assert.Equal(StatusCodes.BadInternalError, e.Status);
        }

        [Fact]
        public void AuthorizeSetupStampsTheSetup()
        {
            // Output 0 reports success; the first argument is stored in AuthCHFNo, and
            // AuthTimeStamp is set to about the current time.
            Variant[] result = Call("AuthorizeSetup", new Variant("CHF1"), new Variant("3"), new Variant("CHT2"), new Variant("4"));
            Assert.True((bool)result[0].ConvertToObject());
            Assert.Equal("CHF1", m_s.Client.ReadByPath("/Objects/Monitor/GeneralSetupAndStatus/AuthCHFNo"));
            DateTime stamp = (DateTime)m_s.Client.ReadByPath("/Objects/Monitor/GeneralSetupAndStatus/AuthTimeStamp");
            // Allows two minutes either way between the stamped time and the test's clock.
            Assert.True(Math.Abs((DateTime.Now - stamp).TotalMinutes) < 2);
        }

        [Fact]
        public void SpectrumResultsDecodeWithTheSpectrumViewer()
        {
            // The Results node holds an ExtensionObject whose body is a ByteString, decoded here
            // with the spectrum viewer's own Decode.
            ExtensionObject results = (ExtensionObject)m_s.Client.ReadByPath("/Objects/Monitor/MeasurementResults/Spectrums/Results");
            var spectrum = SpectrumViewer.SpectrumDialog.SpectrumResults.Decode((ByteString)results.GetObject());
            Assert.Equal(200, spectrum.Spectrum1YValues.Length);
            Assert.Equal(200, spectrum.Spectrum2YValues.Length);
            // channel 1 of the stand-in: 2 mm/s at line 20
            Assert.Equal(2.0f, spectrum.Spectrum1YValues[20], 2);
            // ValidLines must equal the simulator's SpectrumLines, and the raw spectrum node is
            // expected to be 860 bytes long.
            Assert.Equal((ushort)ServerWithMonitor_SpectrumLines, m_s.Client.ReadByPath("/Objects/Monitor/MeasurementResults/SpectrumRaw/ValidLines"));
            Assert.Equal(860, ((byte[])(ByteString)m_s.Client.ReadByPath("/Objects/Monitor/MeasurementResults/SpectrumRaw")).Length);
        }

        [Fact]
        public void OrbitOfA1046IsStartedAndRead()
        {
            // A second simulator with another register definition file. The using block disposes
            // of it only after the finally block below has removed its monitor.
            string regdef = Path.Combine(Path.GetDirectoryName(typeof(ServerWithMonitor).Assembly.Location), "CCWs", "RegDef_DRAVAVAN1046c070x.xml");
            using (ModbusMonitor.Monitor device = new ModbusMonitor.Monitor(regdef, 0))
            {
                NodeId control = m_s.Client.TranslateBrowsePathsToNodeIds("/Objects/Server/MonitorControl");
                Variant[] added = Call(control, "AddMonitor", new Variant("TCP"), new Variant(0), new Variant(0), new Variant("Modbus_TCP"), new Variant(1), new Variant("127.0.0.1:" + device.Port));
                try
                {
                    NodeId root = (NodeId)added[1].ConvertToObject(), orbit = null;
                    // The new monitor builds its nodes in the background, so the orbit node is
                    // looked up until it exists: at most 100 tries, 100 ms apart. If it never
                    // appears, orbit stays null and the call below fails.
                    for (int i = 0; i < 100 && orbit == null; i++, Thread.Sleep(100))
                    {
                        try { orbit = m_s.Client.TranslateBrowsePathsToNodeIds("MeasurementResults/OrbitResults", root); }
                        catch (OpcException) { }
                    }
                    // Starting with 3 and true must write 3 to both 0x400 and 0x401, which are
                    // checked directly on the simulator.
                    Call(orbit, "StartOrbitMeasuring", new Variant((ushort)3), new Variant(true));
                    Assert.Equal(3, device[0x400]);
                    Assert.Equal(3, device[0x401]);   // StartRecording and StartRampTest

                    float[] ch1 = (float[])m_s.Client.ReadByPath("Ch1Samples", orbit, AttributeIds.Value);
                    float[] times = (float[])m_s.Client.ReadByPath("ChSampleTimes", orbit, AttributeIds.Value);
                    Assert.Equal(180, ch1.Length);
                    Assert.Equal(180, times.Length);
                    // Consecutive sample times differ by 1/5000 s, that is 0.0002 s, checked to
                    // five decimals.
                    Assert.Equal(1 / 5000f, times[1] - times[0], 5);
                    // Compared at zero decimals, so any speed that rounds to 1200 passes.
                    Assert.Equal(1200f, (float)m_s.Client.ReadByPath("SpeedRPM", orbit, AttributeIds.Value), 0);
                }
                finally
                {
                    Call(control, "RemoveMonitor", added[0]);
                }
            }
        }

        /// <summary>
        /// The simulator's spectrum line count, as a local constant used by the spectrum test.
        /// </summary>
        const int ServerWithMonitor_SpectrumLines = ModbusMonitor.Monitor.SpectrumLines;

        /// <summary>
        /// A bundle (layout in BundleFileDecode) of one part: code of the given bytes.
        /// </summary>
        static byte[] Bundle(byte[] code)
        {
            // BinaryWriter writes each field little-endian. The stream holds a header (three
            // ushorts, time ticks, a 32-byte name, and a part count with a length-prefixed
            // description), then one part's descriptor, and then the code.
            MemoryStream s = new MemoryStream();
            BinaryWriter w = new BinaryWriter(s);
            byte[] description = Encoding.ASCII.GetBytes("test bundle");
            w.Write((ushort)0x1026); w.Write((ushort)0x0102); w.Write((ushort)0x0680); w.Write(new DateTime(2024, 5, 6).Ticks);
            // The name is padded with NUL characters to a fixed 32 bytes.
            w.Write(Encoding.ASCII.GetBytes("tester".PadRight(32, '\0'))); w.Write((ushort)1); w.Write((ushort)description.Length);
            w.Write(description);
            w.Write((ushort)1); w.Write((ushort)1); w.Write((ushort)1); w.Write((ushort)1); w.Write((ushort)0); w.Write((ushort)0x8014); w.Write((ushort)3);
            // The code length appears twice, once here and once in the next group of Int32 fields.
            w.Write(code.Length); w.Write((ushort)0); w.Write((ushort)0);
            w.Write(0); w.Write(code.Length); w.Write(0); w.Write(0); w.Write(0); w.Write(0);
            // Offset of the code in the bundle: the current length plus the 4 bytes of this uint
            // itself, which is where the code begins.
            w.Write((uint)(s.Length + 4));
            w.Write(code);
            return s.ToArray();
        }

        [Fact]
        public void FlashedBundleLandsInTheDevice()
        {
            // 300 bytes counting 0 to 255 and then 0 to 43, so a shifted or dropped byte shows in
            // the comparison.
            byte[] code = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
            NodeId program = m_s.Client.TranslateBrowsePathsToNodeIds("/Objects/Monitor/FirmwareFlashProgram");
            // Reset comes first because the one flash program node is shared by all tests of this
            // class.
            Call(program, "Reset");
            // Loads the whole bundle at offset 0; the header nodes read below are filled in from
            // it before Start.
            Call(program, "LoadBundleData", new Variant(0), new Variant(Bundle(code)));
            Assert.Equal("1026", m_s.Client.ReadByPath("BundleHeader/Type", program, AttributeIds.Value));
            Assert.Equal("test bundle", m_s.Client.ReadByPath("BundleHeader/Description", program, AttributeIds.Value));
            Call(program, "Start");
            // Polls Progress up to 200 times, 100 ms apart, until it reaches 100.
            for (int i = 0; i < 200 && (float)m_s.Client.ReadByPath("Progress", program, AttributeIds.Value) < 100; i++)
                Thread.Sleep(100);

            Assert.Equal("", m_s.Client.ReadByPath("FinalResultData/ErrorMessage", program, AttributeIds.Value));
            Assert.True((bool)m_s.Client.ReadByPath("FinalResultData/Succeeded", program, AttributeIds.Value));
            byte[] flashed = m_s.Device.Flashed(1, 0);
            Assert.Equal(code, flashed.Take(300));
            Assert.Equal(384, flashed.Length);   // three blocks of 128, the last filled with 0xFF
            Assert.All(flashed.Skip(300), b => Assert.Equal(0xFF, b));
            // Read with the retrying helper, since the monitor's info may not answer at once after
            // flashing; cht_type must then show the bundle's type.
            Assert.Equal((ushort)0x1026, m_s.ReadWhenConnected("/Objects/Monitor/Info/MypFirmware/cht_type"));
        }

        [Fact]
        public void FlashOfATruncatedBundleEndsHalted()
        {
            // the flash ends at once, racing the start's own state change: repeated, each start
            // after a pause, to catch it
            NodeId program = m_s.Client.TranslateBrowsePathsToNodeIds("/Objects/Monitor/FirmwareFlashProgram");
            // Each run resets, loads only the first 111 bytes of a bundle and starts. It then
            // polls while the state number is 2, for up to 50 × 20 ms, and requires the run to end
            // in state 4.
            for (int run = 0; run < 20; run++)
            {
                Thread.Sleep(100);
                Call(program, "Reset");
                Call(program, "LoadBundleData", new Variant(0), new Variant(Bundle(new byte[300]).Take(111).ToArray()));
                Call(program, "Start");
                for (int i = 0; i < 50 && (uint)m_s.Client.ReadByPath("CurrentState/Number", program, AttributeIds.Value) == 2; i++)
                    Thread.Sleep(20);

                Assert.Equal(4u, m_s.Client.ReadByPath("CurrentState/Number", program, AttributeIds.Value));
            }
            // Only the last run's error message is checked.
            Assert.StartsWith("Couldn't read bundle file", (string)m_s.Client.ReadByPath("FinalResultData/ErrorMessage", program, AttributeIds.Value));
        }

        [Fact]
        public void AddOfflineMonitorStopsAtTheFactoryLoginAndLeavesASimulation()
        {
            // The fixture monitor's MSE, with its AlertLevel changed to 9.5, serves as the offline
            // monitor's definition.
            string mse = (string)Call("ExportMSE")[0].ConvertToObject();
            NodeId control = m_s.Client.TranslateBrowsePathsToNodeIds("/Objects/Server/MonitorControl");
            // LoginFactory needs the encrypted factory register map, which does not ship
            Assert.Throws<OpcException>(() => Call(control, "AddOfflineMonitor", new Variant(mse.Replace("520.5", "9.5"))));
            // Although the call throws, a monitor with ComType Simulation stays in the settings;
            // Single requires there to be exactly one.
            MonitorConfiguration config = AppSettings.Load().Monitors.Single(m => m.ComType == "Simulation");
            try
            {
                // The failed call returned no outputs, so the root node is found in the in-process
                // server's datastores by matching the configuration id.
                NodeId root = m_s.Server.DataStore.Datastores.Values.OfType<IDriverDataStore>().Single(d => d.ID == config.ID).RootNodeId;
                string id = null;
                // Waits up to about 10 s for the simulation's MonitorId to become readable.
                for (int i = 0; i < 100 && id == null; i++, Thread.Sleep(100))
                {
                    try { id = (string)m_s.Client.ReadByPath("Info/MonitorId", root, AttributeIds.Value); }
                    catch (OpcException) { }
                }
                Assert.StartsWith("Offline", id);
                Assert.True((bool)m_s.Client.ReadByPath("Info/IsSimulation", root, AttributeIds.Value));
                // Importing on the simulation's own root sets its AlertLevel to 9.5, which is read
                // back there.
                Call(root, "ImportMSE", new Variant(mse.Replace("520.5", "9.5")));
                Assert.Equal(9.5f, m_s.Client.ReadByPath("VibrationConditionSetup/Page1/AlertLevel", root, AttributeIds.Value));
            }
            finally
            {
                // Removed by id in finally, so the simulation leaves the settings even when an
                // assertion fails.
                Call(control, "RemoveMonitor", new Variant(config.ID));
            }
        }

        [Fact]
        public void LoginFactoryIsRefusedWithoutTheFactoryMap()
        {
            // The password value plays no part in the check; the expected status is
            // BadInternalError.
            OpcException e = Assert.Throws<OpcException>(() => Call("LoginFactory", new Variant(true), new Variant("any password")));
            Assert.Equal(StatusCodes.BadInternalError, e.Status);
        }
    }
}
