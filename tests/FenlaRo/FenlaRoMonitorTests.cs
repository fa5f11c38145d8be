/*
 * Runs an xUnit fixture that starts the FenlaRoMonitor program on a free local port in a
 * background thread, points the server's monitor at it over TCP with the FenlaRo protocol, and
 * waits until the monitor reports responding. All tests share that one fixture through
 * IClassFixture, reading, writing and calling nodes under /Objects/Monitor. They cover device
 * info, MSE import and export, factory setup, and firmware flashing of raw images and tar bundles.
 * Flash drives the FirmwareFlashProgram in a fixed order of calls and polls its state, while Tar
 * builds bundle archives in memory. One test adds and removes a second monitor aimed at a listener
 * that never answers.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using DRAVAVAN.ServerSettings;
using ICSharpCode.SharpZipLib.Tar;
using Opc;
using Opc.Types;
using Tests.Modbus;
using Xunit;

namespace Tests.FenlaRo
{
    /// <summary>
    /// The 1x7x stand-in started as its program is, the server's start with a FenlaRo TCP monitor
    /// in its settings, and a client. The settings file is put back afterwards.
    /// </summary>
    public class ServerWithFenlaRo : ServerWithMonitor
    {
        public ServerWithFenlaRo() : base(StartDevice())
        {
            // The base constructor has already run StartDevice, so the device thread is live; this
            // polls every 100 ms and fails after 50 tries, about 5 seconds, so no test starts
            // before the monitor has connected.
            for (int i = 0; !(bool)Client.ReadByPath("/Objects/Monitor/Info/IsResponding"); i++)
            {
                Assert.True(i < 50, "the monitor did not connect");
                Thread.Sleep(100);
            }
        }

        static MonitorConfiguration StartDevice()
        {
            int port = FreePort();
            // A background thread keeps the device program, which may never return, from holding
            // the test process open.
            Thread device = new Thread(() => FenlaRoMonitor.Program.Main(new string[] { port.ToString() })) { IsBackground = true };
            device.Start();
            MonitorConfiguration monitor = Config("127.0.0.1:" + port);
            monitor.ComProtocol = "FenlaRo";
            return monitor;
        }

        public NodeId Node(string path)
        {
            // Node("") resolves to the Monitor object itself, which Call passes as the object that
            // owns the method.
            return Client.TranslateBrowsePathsToNodeIds("/Objects/Monitor/" + path);
        }

        public Variant[] Call(string method, params Variant[] args)
        {
            return Client.Call(Node(""), Node(method), args);
        }

        /// <summary>
        /// Uploads the image to the FirmwareFlashProgram, starts it, waits until it halts and
        /// returns its error message.
        /// </summary>
        public string Flash(byte[] image, bool isBundle)
        {
            // The order matters: IsBundle is written first, then the program is reset, loaded with
            // 0 and the whole image, and started.
            Assert.Equal(StatusCodes.Good, Client.Write(Node("FirmwareFlashProgram/BundleHeader/IsBundle"), isBundle));
            NodeId program = Node("FirmwareFlashProgram");
            Client.Call(program, Node("FirmwareFlashProgram/Reset"));
            Client.Call(program, Node("FirmwareFlashProgram/LoadBundleData"), new Variant(0), new Variant(image));
            Client.Call(program, Node("FirmwareFlashProgram/Start"));
            NodeId state = Node("FirmwareFlashProgram/CurrentState/Number");
            // Polls every 100 ms while the state number stays 2, failing after 300 tries, about 30
            // seconds.
            for (int i = 0; (uint)Client.Read(state) == 2; i++)
            {
                Assert.True(i < 300, "the flash did not end");
                Thread.Sleep(100);
            }
            // An empty message is what the tests below expect from a successful flash.
            return (string)Client.ReadByPath("/Objects/Monitor/FirmwareFlashProgram/FinalResultData/ErrorMessage");
        }
    }

    public class FenlaRoMonitorTests : IClassFixture<ServerWithFenlaRo>
    {
        ServerWithFenlaRo m_s;

        public FenlaRoMonitorTests(ServerWithFenlaRo s)
        {
            m_s = s;
        }

        static byte[] Tar(params string[] namesAndContents)
        {
            MemoryStream stream = new MemoryStream();
            using (TarOutputStream tar = new TarOutputStream(stream, Encoding.UTF8))
            {
                // Arguments alternate name and content, so Tar("a", "x", "b", "yz") makes two
                // entries of 1 and 2 bytes; an odd count throws on the last name.
                for (int i = 0; i < namesAndContents.Length; i += 2)
                {
                    byte[] content = Encoding.UTF8.GetBytes(namesAndContents[i + 1]);
                    TarEntry entry = TarEntry.CreateTarEntry(namesAndContents[i]);
                    // The size goes into the entry header, which PutNextEntry writes, so it must
                    // be set first.
                    entry.Size = content.Length;
                    tar.PutNextEntry(entry);
                    tar.Write(content, 0, content.Length);
                    tar.CloseEntry();
                }
            }
            // ToArray runs after the using block so the archive's closing records are included; it
            // still works on a closed MemoryStream.
            return stream.ToArray();
        }

        [Fact]
        public void InfoIsReadFromTheDevice()
        {
            // the stand-in's defaults: CCW 2510, type 1077, serial 12345678
            Assert.Equal("DRAVAVAN1077-2012345678", m_s.Client.ReadByPath("/Objects/Monitor/Info/SerialNumber"));
            Assert.Equal("DRAVAVAN1077", m_s.Client.ReadByPath("/Objects/Monitor/Info/MonitorType"));
            Assert.Equal("2510", m_s.Client.ReadByPath("/Objects/Monitor/Info/CCW"));
            Assert.Equal("2510", m_s.Client.ReadByPath("/Objects/Monitor/Info/MonitorCCW"));
            Assert.Equal("FenlaRo", m_s.Client.ReadByPath("/Objects/Monitor/Info/XmlType"));
            Assert.Equal(false, m_s.Client.ReadByPath("/Objects/Monitor/Info/IsInUpdate"));
        }

        [Fact]
        public void MseImportThenExportGivesTheValuesBack()
        {
            string mse = "<file version=\"1\"><data category=\"devicesettings\" type=\"1077\" ccw=\"2510\"><Flash>" +
                "<Sector name=\"measurement_sector\"><Data><Argument name=\"alarm_level\" value=\"2.5\"/>" +
                "<Argument name=\"channels\"><Argument value=\"1\"/><Argument value=\"0\"/><Argument value=\"1\"/><Argument value=\"1\"/></Argument></Data></Sector></Flash></data></file>";
            // ImportMSE returns parallel arrays: the imported section names and a status for each.
            Variant[] result = m_s.Call("ImportMSE", new Variant(mse));
            Assert.Equal(new string[] { "mse.measurement_sector" }, result[0].ConvertToObject());
            Assert.Equal(new string[] { "ok" }, result[1].ConvertToObject());
            // The imported alarm level shows up as a float on the sector's node.
            Assert.Equal(2.5f, m_s.Client.Read(m_s.Node("Flash/measurement_sector/alarm_level")));

            XmlDocument exported = new XmlDocument();
            // Exporting after the import checks that the device type and the value survive the
            // round trip.
            exported.LoadXml((string)m_s.Call("ExportMSE")[0].ConvertToObject());
            Assert.Equal("1077", exported.SelectSingleNode("/file/data/@type").Value);
            Assert.Equal("2.5", exported.SelectSingleNode("//Sector[@name='measurement_sector']/Data/Argument[@name='alarm_level']/@value").Value);
        }

        [Fact]
        public void SetupOpensTheFactoryAndTheTypeIsWrittenBack()
        {
            // Only the effect on IsFactoryOpen is checked, not the meaning of the arguments.
            m_s.Call("Setup", new Variant(26), new Variant(new int[] { 1, 0, 0, 0, 0, 0, 0, 0 }));
            Assert.Equal(true, m_s.Client.ReadByPath("/Objects/Monitor/Info/IsFactoryOpen"));
            NodeId type = m_s.Node("Flash/factory_sector/dravavan_type");
            // Writing the type changes MonitorType at once; it is written back to 1077 because the
            // fixture is shared and other tests expect the default info.
            Assert.Equal(StatusCodes.Good, m_s.Client.Write(type, (ushort)1078));
            Assert.Equal("DRAVAVAN1078", m_s.Client.ReadByPath("/Objects/Monitor/Info/MonitorType"));
            Assert.Equal(StatusCodes.Good, m_s.Client.Write(type, (ushort)1077));
            Assert.Equal((ushort)1077, m_s.Client.Read(type));
        }

        [Fact]
        public void RawImageIsFlashedAndVerified()
        {
            byte[] image = new byte[600];
            // The fixed seed 7 makes the 600-byte image the same on every run.
            new Random(7).NextBytes(image);
            Assert.Equal("", m_s.Flash(image, false));
            Assert.Equal(true, m_s.Client.ReadByPath("/Objects/Monitor/FirmwareFlashProgram/FinalResultData/Succeeded"));
        }

        [Fact]
        public void TarBundleFlashesItsFiles()
        {
            // The meta file names app.bin with sector 10 for type 1077, and app.bin follows it in
            // the archive.
            Assert.Equal("", m_s.Flash(Tar("meta.xml", "<Bundle cht=\"1077\"><File name=\"app.bin\" sector_no=\"10\"/></Bundle>", "app.bin", "application"), true));
            Assert.Equal(new string[] { "app.bin" }, m_s.Client.ReadByPath("/Objects/Monitor/FirmwareFlashProgram/FinalResultData/FlashedSections"));
            Assert.Equal(new string[] { "ok" }, m_s.Client.ReadByPath("/Objects/Monitor/FirmwareFlashProgram/FinalResultData/FlashedSectionsStatus"));
        }

        [Fact]
        public void BundleFileWithAWrongChecksumIsNotFlashed()
        {
            // The meta file's checksum does not match app.bin, so the flash reports an error and
            // the section's status says why.
            Assert.NotEqual("", m_s.Flash(Tar("meta.xml", "<Bundle cht=\"1077\"><File name=\"app.bin\" sector_no=\"10\" checksum=\"0000\"/></Bundle>", "app.bin", "application"), true));
            Assert.Equal(new string[] { "Error: wrong checksum" }, m_s.Client.ReadByPath("/Objects/Monitor/FirmwareFlashProgram/FinalResultData/FlashedSectionsStatus"));
        }

        [Fact]
        public void BundleWithoutMetaFileFails()
        {
            // Without meta.xml the upload fails before anything is flashed.
            Assert.Equal("Error during flash upload: No meta file in bundle", m_s.Flash(Tar("app.bin", "application"), true));
            Assert.Equal(false, m_s.Client.ReadByPath("/Objects/Monitor/FirmwareFlashProgram/FinalResultData/Succeeded"));
        }

        [Fact]
        public void DeviceThatDoesNotAnswerIsNotResponding()
        {
            // Port 0 lets the system choose a port; the listener is started but never accepts,
            // reads or writes, so the monitor gets no answer.
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                NodeId control = m_s.Client.TranslateBrowsePathsToNodeIds("/Objects/Server/MonitorControl");
                // AddMonitor returns an identifier in added[0], passed back to RemoveMonitor, and
                // the new monitor's node in added[1].
                Variant[] added = m_s.Client.Call(control, m_s.Client.TranslateBrowsePathsToNodeIds("AddMonitor", control), new Variant("TCP"), new Variant(0), new Variant(0), new Variant("FenlaRo"), new Variant(1),
                    new Variant("127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port), new Variant(300), new Variant(1));
                // IsResponding is read relative to the new monitor's node right after adding it.
                Assert.Equal(false, m_s.Client.ReadByPath("Info/IsResponding", (NodeId)added[1].ConvertToObject(), AttributeIds.Value));
                m_s.Client.Call(control, m_s.Client.TranslateBrowsePathsToNodeIds("RemoveMonitor", control), added[0]);
            }
            finally
            {
                // The listener is stopped even when an assertion fails.
                silent.Stop();
            }
        }
    }
}
