/*
 * Displays a live trend of values from a local OPC UA server that is reached over TCP without
 * security. Load deletes any old CSV file. Start connects, browses a setup node, creates one
 * MeasurementUnit and one ZedGraph curve per child measurement, and subscribes to the matching
 * result nodes. A BackgroundWorker calls Publish, and each completion plots enabled values as
 * percent of full scale against seconds since start. It then buffers every notification and starts
 * the next fetch. Buffered notifications are appended to a CSV file once there are more than 1000,
 * and again when the form closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ZedGraph;
using Opc.Types;
using Opc;
using System.Reflection;

namespace Trend
{
    public partial class TrendDialog : Form
    {
        /// <summary>
        /// Holds the settings and curve of one measurement, and its position in m_graphInfos equals
        /// the client handle given to its monitored item.
        /// </summary>
        public class MeasurementUnit
        {
            public string      Name;
            public float       FullScale;
            public float       DangerLevel;
            public float       AlertLevel;
            public bool        Enabled;
            public NodeId      MeasurementNodeIdentifier;
            /// <summary>
            /// Curve whose point list gets each new plotted value appended to it.
            /// </summary>
            public LineItem    CurveHandle;

            /// <summary>
            /// The CheckedListBox shows items through this override, so an item with a null Name
            /// appears as empty text.
            /// </summary>
            public override string ToString() 
            { 
                return Name == null? "" : Name; 
            }
        }

        /// <summary>
        /// Indexed by measurement position when curves are created, one colour per curve.
        /// </summary>
        private Color[]                              m_graphcolors = new Color[] { Color.Red, Color.Yellow, Color.DarkBlue, Color.Green, Color.Black, Color.Cyan, Color.Magenta, Color.LightPink, Color.Orange, Color.Purple, Color.Brown, Color.Gray};
        /// <summary>
        /// Also serves as the lock object, so that Publish on the worker thread and CloseSession on
        /// closing never run at the same time.
        /// </summary>
        private OpcTcpClient                         m_client;
        private BackgroundWorker                     m_eventFetcher;
        private MeasurementUnit[]                    m_graphInfos;
        /// <summary>
        /// Filled on the UI thread in the completion handler and drained by SaveResultsToFile.
        /// </summary>
        private Queue<MonitoredItemNotification>     m_valueBuffer = new Queue<MonitoredItemNotification>();
        /// <summary>
        /// UTC reference subtracted from each SourceTimestamp to give the X value in seconds.
        /// </summary>
        private DateTime                             m_startTime;
        private string                               m_savefile;

        public TrendDialog()
        {
            InitializeComponent();
            InitChart( m_graphpanel );
        }

        /// <summary>
        /// Writes one semicolon-separated line per buffered notification: client handle, source and
        /// server timestamps to the millisecond, status code and value. The buffer is cleared even
        /// when the box is unchecked, so those values are then dropped.
        /// </summary>
        private void SaveResultsToFile()
        {
            if (m_saveResultsCheck.Checked)
            {
                StreamWriter writer = File.AppendText(m_savefile);

                foreach (MonitoredItemNotification result in m_valueBuffer)
                {
                    writer.WriteLine(result.ClientHandle.ToString() + ";" + result.Value.SourceTimestamp.ToString("yyyyMMddHHmmssfff") + ";" + result.Value.ServerTimestamp.ToString("yyyyMMddHHmmssfff") + ";" + result.Value.StatusCode.ToString() + ";" + result.Value.Value.ToString((IFormatProvider)null));
                }

                writer.Dispose();
            }

            m_valueBuffer.Clear();
        }

        private void TrendDialog_Load(object sender, EventArgs e)
        {
            // The file sits next to the assembly and is deleted on each load, so every run starts
            // a new file that later flushes append to.
            m_savefile = Path.Combine(Path.GetDirectoryName(this.GetType().Assembly.Location), "DataValues.csv");

            if (File.Exists(m_savefile))
            {
                File.Delete(m_savefile);
            }
        }

        /// <summary>
        /// Shows a 30-second window on the X axis, with minor ticks every second and major ticks
        /// every 5 seconds. The completion handler later slides this window.
        /// </summary>
        public void InitChart( ZedGraphControl zgc )
        {
            GraphPane pane = zgc.GraphPane;

            pane.Title.Text = "Trend Management";
            pane.XAxis.Title.Text = "Time (s)";
            pane.YAxis.Title.Text = "% of fullscale";

            pane.Legend.IsVisible = false;

            // X Axis Range [0, 30]
            pane.XAxis.Scale.Min = 0;
            pane.XAxis.Scale.Max = 30;
            pane.XAxis.Scale.MinorStep = 1;
            pane.XAxis.Scale.MajorStep = 5;

            pane.Chart.Fill = new Fill( Color.White, Color.SteelBlue, 45.0f );

            // Recomputes the axis layout after the scale changes above.
            zgc.AxisChange();
            this.Refresh();
        }

        /// <summary>
        /// Connects, lists the endpoints and requires one that uses binary TCP with no security,
        /// then creates and activates a session. A failure throws out of the Start click handler.
        /// </summary>
        private void ConnectToOpcServer()
        {
            m_client = new OpcTcpClient();
            m_client.Connect(new Uri("opc.tcp://localhost:4567"), Opc.Types.MessageSecurityMode.None, "http://opcfoundation.org/UA/SecurityPolicy#None", 65535, null);
            
            // read endpoint information
            m_client.FindServers();

            EndpointDescription ep = null;

            foreach (EndpointDescription ep2 in m_client.GetEndpoints())
            {
                // If several endpoints match, the last one is kept, but it is used only to confirm
                // that one exists.
                if (ep2.TransportProfileUri.EndsWith("uatcp-uasc-uabinary") && ep2.SecurityMode == Opc.Types.MessageSecurityMode.None)
                {
                    ep = ep2;
                }
            }
            
            if (ep == null)
            {
                throw new Exception("Couldn't find unencrypted tcp endpoint");
            }
            
            // connect to server
            m_client.CreateSession();
            m_client.ActivateSession(null, null);
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new TrendDialog());
        }

        private void m_startButton_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            
            // connecting 
            ConnectToOpcServer();

            // A null result means the setup node is missing, so the cursor is reset and Start
            // stops before any subscription is made.
            NodeId measurementSetup = m_client.TranslateBrowsePathsToNodeIds("/Objects/Monitor/VibrationConditionSetup", null);

            if (measurementSetup == null)
            {
                Cursor = Cursors.Default;
                MessageBox.Show( "Couldn't find VibrationConditionSetup node. Perhaps no DRAVAVAN1026 is attached?", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
                return;
            }

            // Each forward hierarchical child of the setup node counts as one measurement.
            ReferenceDescription[] measurements = m_client.Browse( measurementSetup, Opc.Types.ReferenceTypeIds.HierarchicalReferences, Opc.Types.BrowseDirection.Forward );

            // creating each graph
            m_graphInfos = new MeasurementUnit[ measurements.Length ];

            Opc.Types.NodeId[] nodeIdentifiers = new Opc.Types.NodeId[measurements.Length];
            uint[] clientHandles = new uint[measurements.Length];

            for (int i = 0; i < measurements.Length; i++)
            { 
                m_graphInfos[i] = new MeasurementUnit();
                // Measurement i pairs with the result node numbered i+1, so the first child (i =
                // 0) maps to MeasurementResultNo1.
                m_graphInfos[i].MeasurementNodeIdentifier = m_client.TranslateBrowsePathsToNodeIds("/Objects/Monitor/MeasurementResults/MeasurementResultNo" + (i+1).ToString(), null);
                m_graphInfos[i].Name = (string)m_client.ReadByPath("UserDescription", measurements[i].NodeId, Opc.Types.AttributeIds.Value);
                m_graphInfos[i].AlertLevel = (float)m_client.ReadByPath("AlertLevel", measurements[i].NodeId, Opc.Types.AttributeIds.Value);
                m_graphInfos[i].DangerLevel = (float)m_client.ReadByPath("DangerLevel", measurements[i].NodeId, Opc.Types.AttributeIds.Value);
                // A measurement counts as enabled when AccelerometerSelect is 1 or more, and only
                // enabled measurements are plotted.
                m_graphInfos[i].Enabled = (ushort)m_client.ReadByPath("AccelerometerSelect", measurements[i].NodeId, Opc.Types.AttributeIds.Value) >= 1;
                m_graphInfos[i].FullScale = (float)m_client.ReadByPath("FullScaleLevel", measurements[i].NodeId, Opc.Types.AttributeIds.Value);

                nodeIdentifiers[i] = m_graphInfos[i].MeasurementNodeIdentifier;
                // Using the array index as the client handle lets the completion handler index
                // m_graphInfos directly.
                clientHandles[i] = (uint)i;

                PointPairList list = new PointPairList();

                LineItem curve = m_graphpanel.GraphPane.AddCurve(m_graphInfos[i].Name, list, m_graphcolors[i], SymbolType.None );

                curve.Line.Width = 1.5F;

                m_graphInfos[i].CurveHandle = curve;
            }

            m_graphList.Items.Clear();

            foreach (MeasurementUnit unit in m_graphInfos)
            {
                // The initial check state mirrors the Enabled flag read from the server.
                m_graphList.Items.Add(unit, unit.Enabled);
            }
            
            // create all of the monitored items.
            m_valueBuffer.Clear();
            // Set just before subscribing, so plotted times count from the start of monitoring.
            m_startTime = DateTime.UtcNow;

            uint subscriptionId2 = m_client.CreateSubscription(1000, 60, 5);
            m_client.CreateMonitoredItems(subscriptionId2, nodeIdentifiers, clientHandles, 1000, 0, Opc.Types.DataChangeTrigger.StatusValueTimestamp, Opc.Types.AttributeIds.Value);

            // start monitoring data changes.            
            if (m_eventFetcher != null)
            {
                // A worker from an earlier Start is disposed, and the sender check in the
                // completion handler ignores its pending result.
                m_eventFetcher.Dispose();
            }

            m_eventFetcher = new BackgroundWorker();
            m_eventFetcher.DoWork += new DoWorkEventHandler(m_eventFetcher_DoWork);
            m_eventFetcher.RunWorkerCompleted += new RunWorkerCompletedEventHandler(m_eventFetcher_RunWorkerCompleted);
            m_eventFetcher.RunWorkerAsync();
            
            Cursor = Cursors.Default;
        }

        void m_eventFetcher_DoWork(object sender, DoWorkEventArgs e)
        {
            // Publish runs off the UI thread, and its returned notifications go back through
            // e.Result.
            lock (m_client)
            {
                // get next value.
                Opc.Types.DataChangeNotification[] results = m_client.Publish();
                e.Result = results;
            }
        }

        /// <summary>
        /// Runs on the UI thread. It returns without starting another fetch if the form is
        /// disposed, the work failed or was cancelled, or the result came from an older worker;
        /// otherwise it plots, buffers, flushes if needed and runs the worker again.
        /// </summary>
        void m_eventFetcher_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // check if form disposed.
            if (this.IsDisposed || e.Cancelled || e.Error != null || sender != m_eventFetcher)
            {
                return;
            }
            
            Opc.Types.DataChangeNotification[] results = (Opc.Types.DataChangeNotification[])e.Result;
            
            if (results != null && results.Length > 0)
            {
                double maximumTime = 0;

                for (int i = 0; i < results.Length; i ++)
                {
                    foreach (Opc.Types.MonitoredItemNotification result in results[i].MonitoredItems)
                    {
                        // add point only if curve is enabled.
                        uint index = result.ClientHandle;

                        MeasurementUnit unit = m_graphInfos[index];

                        if (unit.Enabled)
                        {
                            IPointListEdit curveData = unit.CurveHandle.Points as IPointListEdit;
                            // For example, a sample taken 2.5 s after m_startTime gets X = 2.5,
                            // and a value of 5 with FullScale 20 plots at 25 percent.
                            double timestamp = (result.Value.SourceTimestamp - m_startTime).TotalMilliseconds / 1000;

                            // Tracks the latest time in this batch so the axis can be slid once
                            // for the whole batch.
                            maximumTime = Math.Max(maximumTime, timestamp);                                        
                            curveData.Add(timestamp, ((float)result.Value.Value) / unit.FullScale * 100);
                        }

                        // save values to a file, this is done after the values are written to screen to ensure optimal performance. 
                        m_valueBuffer.Enqueue(result);
                    }
                }
                
                Scale sc = m_graphpanel.GraphPane.XAxis.Scale;

                // With Max 30 and MajorStep 5, a point at 27 s exceeds 25, so Max becomes 32 and
                // Min becomes 2. The window stays 30 seconds wide with one step of headroom.
                if (maximumTime > (sc.Max - sc.MajorStep))
                {
                    sc.Max = maximumTime + sc.MajorStep;
                    sc.Min = sc.Max - 30;
                }

                // write data to screen.
                m_graphpanel.AxisChange();
                // Requests a repaint so the new points appear.
                m_graphpanel.Invalidate();
            }

            // save data points to disk.
            if (m_valueBuffer.Count > 1000)
            {
              // Notifications for disabled measurements were buffered as well, so they are also
              // written.
              SaveResultsToFile();
            }

            // schedule next fetch.
            m_eventFetcher.RunWorkerAsync();
        }

        /// <summary>
        /// Flushes whatever remains in the buffer. The client is null if Start was never pressed,
        /// and the lock keeps a Publish call from overlapping the session close.
        /// </summary>
        private void TrendDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            SaveResultsToFile();

            if (m_client != null)
            {
                lock (m_client)
                {
                    m_client.CloseSession();
                    m_client.Disconnect();
                }
            }
        }
    }
}
