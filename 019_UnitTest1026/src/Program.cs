/*
 * Runs an end-to-end console test against an OPC UA server at a fixed local endpoint, checking a
 * monitor whose XmlType reads "1026" and stopping at the first failed check. Main holds one client
 * session throughout: it validates the monitor, clears self-test mode, waits for settling, reads
 * and decodes spectra, exercises subscriptions and publishing, toggles self-test, writes registers
 * and restores them, and stresses the server with 100 concurrent TinyTestClient threads. It then
 * imports an MSE file and stops, starts and restarts the server through an external configuration
 * program. Because of that, the session is rebuilt before the final diagnostics check. Every
 * failure is raised as an Exception, which Main's single catch prints before waiting for a key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;

/// <summary>
/// This program tests the rich OPC UA service
/// </summary>

namespace UnitTest1026
{
    class Program
    {
        /// <summary>
        /// Decoded form of the ExtensionObject read from the Spectrums/Results node.
        /// </summary>
        public class SpectrumResults
        {
            public UInt16 ID { get; set; }

            public Single[] Spectrum1YValues { get; set; }
            public Single[] Spectrum2YValues { get; set; }

            /// <summary>
            /// Decodes the fields in a fixed order: a UInt16 ID, then two Float arrays. The shared
            /// istart offset is passed by ref, so each call starts where the previous one stopped.
            /// Reordering these calls would read the arrays from the wrong byte offsets.
            /// </summary>
            public static SpectrumResults Decode(byte[] buffer)
            {
                SpectrumResults result = new SpectrumResults();
                int istart = 0;

                result.ID = (UInt16)Opc.Serializing.Serialize.Decode(Opc.Types.NodeIds.UInt16, buffer, ref istart);
                result.Spectrum1YValues = Opc.Serializing.Serialize.DecodeArray<Single>(Opc.Types.NodeIds.Float, buffer, ref istart);
                result.Spectrum2YValues = Opc.Serializing.Serialize.DecodeArray<Single>(Opc.Types.NodeIds.Float, buffer, ref istart);
                
                return result;
            }
        }

        /// <summary>
        /// Layout of the SpectrumRaw byte string, filled by ConvertStruct through marshalling. The
        /// sizes add up to 860 bytes: 14 UInt16 (28), 2 Single (8), 4 UInt16 (8), 8 UInt16 (16) and
        /// 400 Int16 (800). Main requires exactly that length. Field order and types must not
        /// change, or the offsets and that total stop matching.
        /// </summary>
        public struct SpectrumStruct
        {
            public UInt16 HeaderVersion;
            public UInt16 SpectrumNo;
            public UInt16 TransducerOne;
            public UInt16 TransducerTwo;
            public UInt16 SpLogStatus;
            public UInt16 SpectrumType;
            public UInt16 WindowType;
            public UInt16 ValidLines;
            public UInt16 AveragingType;
            public UInt16 NoOfAverages;
            public UInt16 Parameter;
            public UInt16 FFTSetupTableCHTn;
            public UInt16 FFTSetupTableCHTv;
            public UInt16 FFTSetupIdx;

            public Single k1_factor;
            public Single k2_factor;

            public UInt16 FreqDet1pin;
            public UInt16 FreqDet1val;
            public UInt16 FreqDet2pin;
            public UInt16 FreqDet2val;

            /// <summary>
            /// ByValArray with SizeConst keeps these arrays inline at a fixed size, so
            /// Marshal.SizeOf counts 16 bytes here rather than a reference.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] 
            public UInt16[] tbd_;

            /// <summary>
            /// The 400 inline Int16 values make up 800 of the 860 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 400)] 
            public Int16[] Spectrum;
        }

        /// <summary>
        /// Each step depends on the state left by the one before it, such as the active session,
        /// subscriptionId or self_test_path. Steps are therefore not independent and must keep
        /// their order.
        /// </summary>
        static void Main(string[] args)
        {
            try
            {
                //Create Client
                Console.WriteLine("Connection to server...");
                Opc.OpcTcpClient client = new Opc.OpcTcpClient();

                string url = "opc.tcp://localhost:4567";

                // Connects with no message security. The same endpoint, mode and policy are used
                // again for the reconnect and by every TinyTestClient.
                client.Connect(new Uri(url), Opc.Types.MessageSecurityMode.None,
                        @"http://opcfoundation.org/UA/SecurityPolicy#None", 65535, null);

                client.CreateSession();

                client.ActivateSession(null, null);
                
                Console.WriteLine("Validating 1026 monitor...");
                //1. Test if we have arrived at the correct monitor
                String monType = (String)client.ReadByPath("/Objects/Monitor/Info/XmlType");
                // The rest of the test writes to nodes of this monitor type, so it aborts early on
                // any other type.
                if(monType!="1026")
                {
                    throw new Exception("Couldn't locate 1026 monitor");
                }
                
                //Get monitor ID, for checking if the monitor is Real or the Simulation
                String monitor_id = (String)client.ReadByPath("/Objects/Monitor/Info/MonitorId");
                if (string.IsNullOrEmpty(monitor_id))
                {
                    throw new Exception("No monitor ID read");
                }
                // A MonitorId beginning with "Offline" is treated as the simulation and rejected,
                // so only a non-simulated monitor passes.
                if (monitor_id.StartsWith("Offline"))
                {
                    throw new Exception("Simulation monitor detected");
                }
                
                Console.WriteLine("Validating test mode ...");
                //Leave test mode, if in test mode
                if((UInt16)client.ReadByPath("/Objects/Monitor/GeneralSetupAndStatus/SelfTestControl")==1)
                {
                    //Disable testmode
                    var res = client.TranslateBrowsePathsToNodeIds("/Objects/Monitor/GeneralSetupAndStatus/SelfTestControl");
                    //Write to the module
                    if(client.Write(res, (UInt16)0)!=0)
                    {
                        throw new Exception("StatusCode for Write not Good");
                    }
                    //Wait for zero to settle...
                    Console.WriteLine("Wait for settle...");
                    System.Threading.Thread.Sleep(3000);
                }
                

                bool isSettling = true;
                Console.WriteLine("Validating settling ...");
                // Polls MonitorSettling once per second until it reads false. The sleep follows
                // the read, so this waits at least 1 s even when the monitor is already settled.
                do
                {
                    isSettling = (bool)client.ReadByPath("/Objects/Monitor/MeasurementResults/MonitoringStatus/MonitorSettling");
                    System.Threading.Thread.Sleep(1000);
                } while (isSettling);
                

                Console.WriteLine("Testing calculated spectrum...");
                //Simply read spectrum
                var spect_path = client.TranslateBrowsePathsToNodeIds("/Objects/Monitor/MeasurementResults/Spectrums/Results");
                // Environment.TickCount is in milliseconds. The printed time is (tick2 - tick1) /
                // 1000, so 250 ticks prints 0.25 s.
                var tick1 = Environment.TickCount;
                var spect_v = (Opc.Types.ExtensionObject)client.Read(spect_path, Opc.Types.AttributeIds.Value);
                var tick2 = Environment.TickCount;

                if (spect_v == null)
                {
                    throw new Exception("Spectrum not fetched");
                }

                //Test if we got a proper spectrum
                var ch = SpectrumResults.Decode((byte[])(spect_v.GetObject() as Opc.Types.ByteString));
                // A spectrum is accepted only when the first Y array has at least 200 values.
                if (ch == null || ch.Spectrum1YValues == null || ch.Spectrum1YValues.Length<200)
                {
                    throw new Exception("Spectrum not fethced");
                }
                Console.WriteLine("Operation time: " + (((double)(tick2 - tick1)) / 1000.0) + " s");
                Console.WriteLine("Spectrum values: " + ch.Spectrum1YValues.Length);

                //Testing non-calculated spectrum
                Console.WriteLine("Testing internal spectrum...");
                spect_path = client.TranslateBrowsePathsToNodeIds("/Objects/Monitor/MeasurementResults/SpectrumRaw");
                tick1 = Environment.TickCount;
                Opc.Types.ByteString raw_spectrum_v = (Opc.Types.ByteString)client.Read(spect_path, Opc.Types.AttributeIds.Value);
                tick2 = Environment.TickCount;
                // ConvertStruct is applied to the raw bytes, and ValidLines is read from the
                // resulting struct.
                var rsm = ConvertStruct<SpectrumStruct>(raw_spectrum_v);
                // The length must equal Marshal.SizeOf(SpectrumStruct), which is 860 bytes, so
                // every field was filled from server data.
                if (raw_spectrum_v == null || raw_spectrum_v.Length != 860 || rsm.ValidLines<200)
                {
                    throw new Exception("Raw spectrum couldn't be fetched");
                }
                Console.WriteLine("Operation time: " + (((double)(tick2 - tick1)) / 1000.0) + " s");

                //Try to use some vendor objects structure..
                var app = client.TranslateBrowsePathsToNodeIds("Objects/Monitor/MeasurementResults/SpectrumRaw/ValidLines");
                // Reads ValidLines from its own child node under SpectrumRaw, for comparison with
                // the field decoded from the raw bytes.
                UInt16 rsm_appv = (UInt16)client.Read(app, Opc.Types.AttributeIds.Value);
                if(rsm_appv == rsm.ValidLines)
                {
                    throw new Exception("Raw (sub) spectrum might be wrong endianness");
                }
                // The accepted range is 200 to 400 inclusive. The upper bound matches the 400
                // entries of SpectrumStruct.Spectrum.
                if(rsm_appv<200 || rsm_appv>400)
                {
                    throw new Exception("Validlines seems incorrect?");
                }

                //Subscription Test
                Console.WriteLine("Subscribing for spectrum...");
                spect_path = client.TranslateBrowsePathsToNodeIds("/Objects/Monitor/MeasurementResults/Spectrums/Results");
                //Create subscription, with interval 1s
                UInt32 subscriptionId = client.CreateSubscription(1000.0, 60, 5);
                //Attach 1 monitored item
                var monItems = client.CreateMonitoredItems(subscriptionId, spect_path, (UInt32)1, 1, 0.0, Opc.Types.DataChangeTrigger.StatusValue, Opc.Types.AttributeIds.Value);

                //Publish Test
                Opc.Types.DataChangeNotification[] notification = null;
                var tstart = DateTime.Now;
                var tstop = DateTime.Now;

                // Publish is called repeatedly until the first notification carries at least one
                // monitored item, or until 5000 ms have passed since tstart. After a timeout,
                // notification may still be empty, and the check that follows reports it.
                while (notification == null || notification.Length == 0 || notification[0].MonitoredItems == null || notification[0].MonitoredItems.Length == 0)
                {
                    notification = client.Publish();
                    tstop = DateTime.Now;
                    if ((tstop - tstart).TotalMilliseconds >= 5000)
                    {
                        break;
                    }
                }

                // Passes only when the first item of the first notification has client handle 1
                // and a non-null value. The conditions are ordered so that each null test guards
                // the member access after it.
                if (notification == null || notification.Length == 0 ||
                    notification[0].MonitoredItems == null || notification[0].MonitoredItems.Length == 0 ||
                    notification[0].MonitoredItems[0].ClientHandle!=1 ||
                    notification[0].MonitoredItems[0].Value == null ||
                    notification[0].MonitoredItems[0].Value.Value==null ||
                    (Opc.Types.ExtensionObject)notification[0].MonitoredItems[0].Value.Value==null
                    )                    
                {
                    throw new Exception("Didn't fetch expected spectrum");
                }
                
                Console.WriteLine("Create and delete subscriptions...");

                //Monitor list
                var monitor_paths = client.TranslateBrowsePathsToNodeIds
                    (
                        null,
                        "/Objects/Monitor/MeasurementResults/MeasurementResultNo1",
                        "/Objects/Monitor/MeasurementResults/MeasurementResultNo2",
                        "/Objects/Monitor/MeasurementResults/MeasurementResultNo3",
                        "/Objects/Monitor/MeasurementResults/MeasurementResultNo4",
                        "/Objects/Monitor/MeasurementResults/MeasurementResultNo5",
                        "/Objects/Monitor/MeasurementResults/MeasurementResultNo6",
                        "/Objects/Monitor/MeasurementResults/MeasurementResultNo7",
                        "/Objects/Monitor/MeasurementResults/MeasurementResultNo8",
                        "/Objects/Monitor/MeasurementResults/MeasurementResultNo9",
                        "/Objects/Monitor/MeasurementResults/MeasurementResultNo10"
                    );
                
                //Try to make 10 create / delete 
                for (int i = 0; i < 10; i++)
                {
                    // Handles 2 to 11 keep these items apart from handle 1, which the spectrum
                    // item already uses in the same subscription.
                    UInt32[] client_handle = new UInt32[] { 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
                    // The return value of CreateMonitoredItems overwrites client_handle and is
                    // what DeleteMonitoredItems receives. Deletion therefore uses whatever
                    // identifiers the create call returned.
                    client_handle = client.CreateMonitoredItems(subscriptionId, monitor_paths, client_handle, 10, 0.0, Opc.Types.DataChangeTrigger.StatusValue, Opc.Types.AttributeIds.Value);
                    Console.WriteLine("Sleeping");
                    System.Threading.Thread.Sleep(500);
                    client.DeleteMonitoredItems(subscriptionId, client_handle);
                    Console.WriteLine("Sleeping");
                    System.Threading.Thread.Sleep(500);
                }
                
                
                

                Console.WriteLine("Going into test mode...");
                //Put into test mode
                var self_test_path = client.TranslateBrowsePathsToNodeIds("/Objects/Monitor/GeneralSetupAndStatus/SelfTestControl");
                {
                    //Write to the module
                    if (client.Write(self_test_path, (UInt16)1)!=0)
                    {
                        throw new Exception("StatusCode for Write not Good");
                    }
                }

                Console.WriteLine("Waiting...");
                System.Threading.Thread.Sleep(3000);

                Console.WriteLine("Going out of test mode...");
                //Put out of test mode
                {
                    //Disable testmode
                    //Write to the module
                    if (client.Write(self_test_path, (UInt16)0)!=0)
                    {
                        throw new Exception("StatusCode for Write not Good");
                    }

                    //Wait for zero to settle...
                    Console.WriteLine("Wait for settle...");
                    System.Threading.Thread.Sleep(3000);
                }

                //Check the tricky hex code
                Console.WriteLine("Testing tricky hex register...");
                //Check HEX
                {
                    //Read register
                    var res = client.TranslateBrowsePathsToNodeIds("/Objects/Monitor/GeneralSetupAndStatus/AuthMMDD/AuthMonth");
                    // AuthMonth is read as a string and parsed as an integer. A value that does
                    // not parse throws FormatException, which reaches the outer catch.
                    String val = (String)client.Read(res);

                    //Active devices do not like 0
                    int ch_set = Int32.Parse(val);
                    if (ch_set == 0)
                    {
                        throw new Exception("AuthMonth seems to be 0");
                    }
                    
                    //Write new
                    if (client.Write(res, "05") !=0)
                    {
                        throw new Exception("StatusCode for Write not Good");
                    }
                    if(Int32.Parse((String)client.Read(res))!=5)
                    {
                        throw new Exception("Couldn't write to AuthMonth");
                    }
                    
                    //Write old value
                    if(client.Write(res, val) != 0)
                    {
                        throw new Exception("StatusCode for Write not Good");
                    }
                }

                //Check some time
                {
                    var res = client.TranslateBrowsePathsToNodeIds("/Objects/Monitor/GeneralSetupAndStatus/AuthYYYY");
                    String val = (String)client.Read(res);
                    // AuthYYYY must parse to a positive number. The value is then written back
                    // unchanged, and the read-back string must equal it exactly, which checks a
                    // round trip without changing the register.
                    if (Int32.Parse(val) <= 0)
                    {
                        throw new Exception("AuthYYYY seems to be 0");
                    }
                    if(client.Write(res, val)!=0)
                    {
                        throw new Exception("StatusCode for Write not Good");
                    }
                    if((String)client.Read(res)!=val)
                    {
                        throw new Exception("Couldn't write AuthYYYY");
                    }
                }

                //Multiple connections
                Console.WriteLine("Testing multiple connections (threads) ...");
                // Each of the 100 TinyTestClient objects opens its own connection and session on
                // its own thread, and all of them run against the server at the same time as this
                // main session.
                List<TinyTestClient> clients = new List<TinyTestClient>();
                for (int i = 0; i < 100; i++)
                {
                    clients.Add(new TinyTestClient(url));
                }
                foreach (var item in clients)
                {
                    item.Start();
                }
                int wait_sec = 20;
                Console.WriteLine("Running for " + wait_sec + " seconds ...");
                // The threads run for wait_sec seconds (20 s) before all of them are aborted.
                System.Threading.Thread.Sleep(wait_sec * 1000);
                
                Console.WriteLine("Stopping ...");
                foreach (var item in clients)
                {
                    item.Stop();
                }

                // Each number is that client's count of non-Good notifications. A value of -1
                // means its thread ended with an exception other than the abort.
                Console.Write("Showing bad values: (Zero is good) ");
                foreach (var item in clients)
                {
                    Console.Write(item.BadValues + " ");
                }
                Console.Write("\n");

                //Testing MSE file
                Console.WriteLine("Testing MSE file...");
                // OriginalValues.mse is expected next to the running assembly. It is read with
                // Encoding.Default, the system's default text encoding.
                var mse_path = Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location), "OriginalValues.mse");
                var mse_content = File.ReadAllText(mse_path, Encoding.Default);
                if (string.IsNullOrEmpty(mse_content))
                {
                    throw new Exception("Couldn't read OriginalValues.mse");
                }
                var test_node = client.TranslateBrowsePathsToNodeIds("/Objects/Monitor/ImportMSE");
                
                tick1 = Environment.TickCount;
                // Timeout is set to 60000 before the ImportMSE call and stays at that value on
                // this client afterwards. The MSE text is passed as one Variant argument, and null
                // is passed as the first argument.
                client.Timeout = 60000;
                client.Call(null, test_node, new Opc.Types.Variant(mse_content));
                tick2 = Environment.TickCount;
                Console.WriteLine("Operation time: " + (((double)(tick2 - tick1)) / 1000.0) + " s");
                
                //Test server watchdog controls
                TestServerWatchdogControls();
                
                //Reconnect
                Console.WriteLine("Reconnecting...");
                client.Connect(new Uri(url), Opc.Types.MessageSecurityMode.None,
                        @"http://opcfoundation.org/UA/SecurityPolicy#None", 65535, null);
                client.CreateSession();
                client.ActivateSession(null, null);

                //Verify log state
                Console.WriteLine("Verifing log state...");
                // The standard Server_ServerDiagnostics_EnabledFlag node must read false after the
                // restarts, or the test fails.
                bool log_state = (bool)client.Read(new Opc.Types.NodeId(Opc.Types.NodeIds.Server_ServerDiagnostics_EnabledFlag));
                if(log_state==true)
                {
                    throw new Exception("Log state is enabled!");
                }
                
                //Test done, extra tests
                Console.WriteLine("=======================================");
                Console.WriteLine("Extra tests to be considered:");
                Console.WriteLine("1. Pull plug while working");
                Console.WriteLine("2. Replug and continnue");
                Console.WriteLine("3. Restart the Windows7 and connect");
                Console.WriteLine("4. Start server unplugged. (And then plug)");
                Console.WriteLine("5. Hibernation & Standby");
                Console.WriteLine("=======================================");

                Console.WriteLine("Closing connection ...");
                client.CloseSession();
                client.Disconnect();
                Console.WriteLine("Connection closed succesfully!");
            }
            catch (Exception e)
            {
                // Any failure above ends up here. Later steps do not run, and the session is not
                // closed by this path.
                Console.WriteLine("ERROR: " + e.Message + "\r\nStack: " + e.StackTrace);
            }
            finally
            {
                Console.WriteLine("Press the ANY key!");
                // Runs on both success and failure, so the console stays open until a key is
                // pressed.
                Console.ReadKey(true);
            }
        }

        /// <summary>
        /// Reads InstallDir from a three-level key path under HKLM\SOFTWARE. If any key along the
        /// path is missing, OpenSubKey returns null and the next call throws. The catch turns that
        /// into "". A missing value casts to null, and the caller's IsNullOrEmpty check handles
        /// both cases.
        /// </summary>
        private static string GetServerInstallPath()
        {
            try
            {
                return (string)Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE").OpenSubKey("DRAVAVAN Engineering").OpenSubKey("OPC Server").GetValue("InstallDir");
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Drives the server through ServerConfiguration.exe switches and judges each step by exit
        /// code. 1 means the command succeeded or the server is running, and 0 from /serverrunning
        /// means it is stopped. After every stop, start or restart, the running state is checked
        /// again. The final check is a restart issued while the server is stopped, which must leave
        /// it running.
        /// </summary>
        private static void TestServerWatchdogControls()
        {
            Console.WriteLine("Testing server watchdog controls...");
            {
                string installDir = GetServerInstallPath();
                if (string.IsNullOrEmpty(installDir))
                {
                    throw new Exception("Server install path could not be found");
                }
                // The configuration program is looked up in the installation directory read from
                // the registry.
                string config_exe = Path.Combine(installDir, "ServerConfiguration.exe");
                
                int res = RunExe(config_exe, "/serverrunning");
                if (res != 1)
                {
                    throw new Exception("Server is not running .. which is wrong");
                }

                //Stop
                Console.WriteLine("Stopping server...");
                res = RunExe(config_exe, "/stopserver");
                if (res != 1)
                {
                    throw new Exception("Couldn't stop server? (Maybe you should run this test program in administrator mode)");
                }
                res = RunExe(config_exe, "/serverrunning");
                if (res != 0)
                {
                    throw new Exception("Server is running .. which is wrong");
                }

                //Start
                Console.WriteLine("Starting server...");
                res = RunExe(config_exe, "/startserver");
                if (res != 1)
                {
                    throw new Exception("Couldn't start server?");
                }
                res = RunExe(config_exe, "/serverrunning");
                if (res != 1)
                {
                    throw new Exception("Server is not running .. which is wrong");
                }

                //Restart (Explicit)
                Console.WriteLine("Restarting server...");
                res = RunExe(config_exe, "/restartserver");
                if (res != 1)
                {
                    throw new Exception("Couldn't restart server?");
                }
                res = RunExe(config_exe, "/serverrunning");
                if (res != 1)
                {
                    throw new Exception("Server is not running .. which is wrong");
                }

                //Implicit restart
                Console.WriteLine("Stopping then restarting server...");
                // This sequence checks /restartserver from a stopped state, unlike the earlier
                // restart, which was issued while the server was running.
                res = RunExe(config_exe, "/stopserver");
                if (res != 1)
                {
                    throw new Exception("Couldn't stop server?");
                }
                res = RunExe(config_exe, "/serverrunning");
                if (res != 0)
                {
                    throw new Exception("Server is running .. which is wrong");
                }
                res = RunExe(config_exe, "/restartserver");
                if (res != 1)
                {
                    throw new Exception("Couldn't restart server?");
                }
                res = RunExe(config_exe, "/serverrunning");
                if (res != 1)
                {
                    throw new Exception("Server is not running .. which is wrong");
                }
            }
        }

        /// <summary>
        /// Starts the program, blocks until it exits and returns its exit code. There is no time
        /// limit, so a program that never exits blocks the test.
        /// </summary>
        private static int RunExe(string exefile, string arguments)
        {
            Process server = Process.Start(exefile, arguments);
            server.WaitForExit();
            return server.ExitCode;
        }

        /// <summary>
        /// Helper to read offset structs 
        /// </summary>
        public static T ConvertStruct<T>(Opc.Types.ByteString data)
        {
            // The copy always starts at the first byte of the data.
            int offset = 0;

            Type t = typeof(T);
            // Marshal.SizeOf gives the unmanaged size of T, which is 860 for SpectrumStruct.
            var structSize = Marshal.SizeOf(t);// structure size (octets)
            IntPtr p1 = Marshal.AllocHGlobal(structSize);
            // At most structSize bytes are copied into the unmanaged buffer. Longer data is
            // truncated, and shorter data fills only the leading part.
            Marshal.Copy((byte[])data, offset, p1, Math.Min(structSize, data.Length - offset));
            // PtrToStructure builds a managed T from the buffer, including the inline arrays.
            // After that the buffer can be freed.
            T yourStruct = (T)Marshal.PtrToStructure(p1, t);
            Marshal.FreeHGlobal(p1);

            return yourStruct;
        }

    }

    

    /// <summary>
    /// Stress client: owns one connection, one session and one worker thread. It counts non-Good
    /// notifications on two monitored items until its thread is aborted.
    /// </summary>
    public class TinyTestClient
    {
        private Opc.OpcTcpClient m_client;
        private System.Threading.Thread m_thread;
        private String m_url;
        private int m_badValues;

        /// <summary>
        /// Read from the main thread after Stop. It is the count of non-Good values, or -1 if the
        /// worker failed.
        /// </summary>
        public int BadValues { get { return m_badValues; } }

        public TinyTestClient(String url)
        {
            m_url = url;
            // The thread is created here but runs only after Start. A thread can be started once,
            // so Start must not be called twice.
            m_thread = new System.Threading.Thread(Thread_DoWork);
        }

        public void Start()
        {
            m_thread.Start();
        }
        public void Stop()
        {
            // Aborting raises ThreadAbortException inside the Publish loop. Thread_DoWork catches
            // it separately, so an abort does not set m_badValues to -1.
            m_thread.Abort();
        }

        /// <summary>
        /// Connects, reads two values, creates one subscription with items for Spectrums/Results
        /// (handle 1) and GeneralStatus (handle 2), then calls Publish in an endless loop. The loop
        /// ends only through an abort or an exception.
        /// </summary>
        public void Thread_DoWork(object data)
        {
            try
            {
                m_client = new Opc.OpcTcpClient();
                m_client.Connect(new Uri(m_url), Opc.Types.MessageSecurityMode.None,
                        @"http://opcfoundation.org/UA/SecurityPolicy#None", 65535, null);

                m_client.CreateSession();
                
                m_client.ActivateSession(null, null);
                
                //Make JUST a bit calls..
                var test_path = m_client.TranslateBrowsePathsToNodeIds("/Objects/Monitor/GeneralSetupAndStatus/SelfTestControl");
                // These two reads only put load on the server. Their results are not checked.
                UInt16 self_test_control = (UInt16)m_client.Read(test_path);
                bool log_state = (bool)m_client.Read(new Opc.Types.NodeId(Opc.Types.NodeIds.Server_ServerDiagnostics_EnabledFlag));

                //Make a subscription as well
                var spect_path = m_client.TranslateBrowsePathsToNodeIds("/Objects/Monitor/MeasurementResults/Spectrums/Results");
                UInt32 subscriptionId = m_client.CreateSubscription(1000.0, 60, 5);
                var monItems = m_client.CreateMonitoredItems(subscriptionId, spect_path, (UInt32)1, 1, 0.0, Opc.Types.DataChangeTrigger.StatusValue, Opc.Types.AttributeIds.Value);

                var status_paht = m_client.TranslateBrowsePathsToNodeIds("/Objects/Monitor/MeasurementResults/GeneralStatus");
                monItems = m_client.CreateMonitoredItems(subscriptionId, status_paht, (UInt32)2, 1, 0.0, Opc.Types.DataChangeTrigger.StatusValue, Opc.Types.AttributeIds.Value);

                //Try to flood the monitor with publish requests...
                while (true)
                {
                    var notification = m_client.Publish();
                    // Only the first item of the first notification is examined. Other items in
                    // the same response are not counted.
                    if (notification != null && notification.Length != 0 && notification[0].MonitoredItems != null && notification[0].MonitoredItems.Length != 0)
                    {
                        if (notification[0].MonitoredItems[0].ClientHandle == 1 || notification[0].MonitoredItems[0].ClientHandle == 2)
                        {
                            // A status other than Good on handle 1 or 2 increases the count. Items
                            // with any other handle are ignored.
                            if (notification[0].MonitoredItems[0].Value.StatusCode != Opc.Types.StatusCodes.Good)
                            {
                                m_badValues++;
                            }
                        }
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                //Some thread abort..
            }
            catch (Exception)
            {
                // Any failure other than the abort, including connection errors at startup, is
                // reported as -1. This replaces any count gathered so far.
                m_badValues = -1;
            }
        }
    }
}
