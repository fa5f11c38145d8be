/*
 * Connects to an OPC UA server on the local machine, subscribes to a spectrum results node and
 * plots each new spectrum as a 200-bar chart coloured by a Z gradient. The Start button connects,
 * creates the subscription and monitored item, then starts a BackgroundWorker that makes one
 * Publish call. The completion handler runs on the UI thread, where it decodes the notifications,
 * updates the bars and the counters for lost and repeated spectra, and starts the worker again, so
 * the fetch runs as a loop. A 15-second timer reads several status nodes. The worker, the timer
 * and form closing all lock on the shared client object.
 */
using System;
using System.Linq;
using System.Threading;

using System.Windows.Forms;

using System.ComponentModel;
using System.ComponentModel;

using Opc;
using Opc.Types;
using Opc.Serializing;

using System.Drawing;
using System.Linq;
using ZedGraph;

namespace SpectrumViewer
{
    public partial class SpectrumDialog : Form
    {
        /// <summary>
        /// Stays true until the first spectrum with Y values arrives; that spectrum sets the X axis
        /// range and the ID baseline instead of being counted.
        /// </summary>
        private bool m_firstRun = true;
        /// <summary>
        /// ID of the previous spectrum that had Y values; the next ID is compared against it to
        /// count gaps and repeats.
        /// </summary>
        private int m_lastSpectrumId = -1;

        ZedGraphControl m_graphpanel;
        private Button m_startButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label m_lostSpectrumsLabel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label m_looseRateLabel;
        private System.Windows.Forms.Timer m_testTimer;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label m_doubleHitLabel;
        private IContainer components;
        /// <summary>
        /// Created by each Start click and shared by the UI thread and the worker; it is also the
        /// lock object for every client call.
        /// </summary>
        OpcTcpClient m_client;
        /// <summary>
        /// Bar item whose 200 points are overwritten in place with each new spectrum.
        /// </summary>
        BarItem m_curve;
        /// <summary>
        /// Replaced on each Start click; the completion handler ignores a worker that is no longer
        /// this one.
        /// </summary>
        BackgroundWorker m_eventFetcher;
        /// <summary>
        /// Largest Y value seen so far; it only grows, so the Y axis is raised but never lowered.
        /// </summary>
        double m_maxY = 0;
        Int32 m_lostSpectrums = 0;
        Int32 m_doubleHits = 0;
        DateTime m_startTime;
        SpectrumResults m_lastSpectrum = null;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Graph is anchored on all sides so it resizes with the form, and the timer interval of
        /// 15000 ms gives the 15-second status reads.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_graphpanel = new ZedGraph.ZedGraphControl();
            this.m_startButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.m_lostSpectrumsLabel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.m_looseRateLabel = new System.Windows.Forms.Label();
            this.m_testTimer = new System.Windows.Forms.Timer(this.components);
            this.label3 = new System.Windows.Forms.Label();
            this.m_doubleHitLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_graphpanel
            // 
            this.m_graphpanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_graphpanel.Location = new System.Drawing.Point(12, 12);
            this.m_graphpanel.Name = "m_graphpanel";
            this.m_graphpanel.ScrollGrace = 0D;
            this.m_graphpanel.ScrollMaxX = 0D;
            this.m_graphpanel.ScrollMaxY = 0D;
            this.m_graphpanel.ScrollMaxY2 = 0D;
            this.m_graphpanel.ScrollMinX = 0D;
            this.m_graphpanel.ScrollMinY = 0D;
            this.m_graphpanel.ScrollMinY2 = 0D;
            this.m_graphpanel.Size = new System.Drawing.Size(731, 548);
            this.m_graphpanel.TabIndex = 2;
            // 
            // m_startButton
            // 
            this.m_startButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_startButton.Location = new System.Drawing.Point(749, 533);
            this.m_startButton.Name = "m_startButton";
            this.m_startButton.Size = new System.Drawing.Size(113, 27);
            this.m_startButton.TabIndex = 3;
            this.m_startButton.Text = "Start";
            this.m_startButton.UseVisualStyleBackColor = true;
            this.m_startButton.Click += new System.EventHandler(this.m_startButton_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(749, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(68, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Lost spectra:";
            // 
            // m_lostSpectrumsLabel
            // 
            this.m_lostSpectrumsLabel.AutoSize = true;
            this.m_lostSpectrumsLabel.Location = new System.Drawing.Point(833, 12);
            this.m_lostSpectrumsLabel.Name = "m_lostSpectrumsLabel";
            this.m_lostSpectrumsLabel.Size = new System.Drawing.Size(13, 13);
            this.m_lostSpectrumsLabel.TabIndex = 5;
            this.m_lostSpectrumsLabel.Text = "0";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(749, 36);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(60, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Loose rate:";
            // 
            // m_looseRateLabel
            // 
            this.m_looseRateLabel.AutoSize = true;
            this.m_looseRateLabel.Location = new System.Drawing.Point(833, 36);
            this.m_looseRateLabel.Name = "m_looseRateLabel";
            this.m_looseRateLabel.Size = new System.Drawing.Size(13, 13);
            this.m_looseRateLabel.TabIndex = 7;
            this.m_looseRateLabel.Text = "0";
            // 
            // m_testTimer
            // 
            this.m_testTimer.Interval = 15000;
            this.m_testTimer.Tick += new System.EventHandler(this.m_testTimer_Tick);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(749, 61);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(58, 13);
            this.label3.TabIndex = 8;
            this.label3.Text = "Double hit:";
            // 
            // m_doubleHitLabel
            // 
            this.m_doubleHitLabel.AutoSize = true;
            this.m_doubleHitLabel.Location = new System.Drawing.Point(833, 61);
            this.m_doubleHitLabel.Name = "m_doubleHitLabel";
            this.m_doubleHitLabel.Size = new System.Drawing.Size(13, 13);
            this.m_doubleHitLabel.TabIndex = 9;
            this.m_doubleHitLabel.Text = "0";
            // 
            // SpectrumDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(874, 572);
            this.Controls.Add(this.m_doubleHitLabel);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.m_looseRateLabel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.m_lostSpectrumsLabel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_startButton);
            this.Controls.Add(this.m_graphpanel);
            this.Name = "SpectrumDialog";
            this.Text = "Spectrum";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SpectrumDialog_FormClosing);
            this.Load += new System.EventHandler(this.SpectrumDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new SpectrumDialog());
        }
        public SpectrumDialog()
        {
            InitializeComponent();

        }
        /// <summary>
        /// The chart and its 200 zero bars exist before any data arrives, so the completion handler
        /// can write into m_curve.Points.
        /// </summary>
        private void SpectrumDialog_Load(object sender, EventArgs e)
        {
            CreateGraph_GradientByZBars(this.m_graphpanel);
        }



        /// <summary>
        /// Z runs from 0 to 3.98 (x / 50), and RangeMin 0 to RangeMax 4 spreads it over the five
        /// colours; for example x = 100 gives z = 2, the middle of the range, near Green.
        /// </summary>
        private void CreateGraph_GradientByZBars(ZedGraphControl z1)
        {
            // get a reference to the GraphPane
            GraphPane myPane = z1.GraphPane;

            // Set the Titles
            myPane.Title.Text = "Spectrum";
            myPane.XAxis.Title.Text = "Frequency";
            myPane.YAxis.Title.Text = "Value";

            // Make up 200 empty data points with a z value for the color gradient
            PointPairList list = new PointPairList();
            // The bar count limits how many spectrum values are shown, because updates only write
            // indexes below list.Count.
            for (int x = 0; x < 200; x++)
            {
                double xValue = x;
                double yValue = 0.0;
                double z = (double)x / 50.0;

                list.Add(xValue, yValue, z);
            }

            // Generate a blue bar with "FFT-Spectrum" in the legend
            m_curve = myPane.AddBar("FFT-Spectrum", list, Color.Blue);

            // Fill the bars with a gradient by z value and hide the bar borders
            m_curve.Bar.Fill = new Fill(new Color[] { Color.Red, Color.Yellow, Color.Green, Color.Blue, Color.Purple });
            m_curve.Bar.Fill.Type = FillType.GradientByZ;
            m_curve.Bar.Fill.RangeMin = 0;
            m_curve.Bar.Fill.RangeMax = 4;
            m_curve.Bar.Border.IsVisible = false;

            // Fill the axis background with a color gradient
            myPane.Chart.Fill = new Fill(Color.White, Color.FromArgb(220, 220, 255), 45.0f);

            // Hide the legend
            myPane.Legend.IsVisible = false;

            // Fill the pane background with a color gradient
            myPane.Fill = new Fill(Color.White, Color.FromArgb(255, 255, 225), 45.0f);

            // Calculate the Axis Scale Ranges
            z1.AxisChange();
        }

        /// <summary>
        /// Throws when the server offers no endpoint with binary TCP transport and no security, so
        /// no session is created in that case.
        /// </summary>
        private void ConnectToOpcServer()
        {
            m_client = new OpcTcpClient();
            m_client.Connect(new Uri("opc.tcp://localhost:4567"), MessageSecurityMode.None, "http://opcfoundation.org/UA/SecurityPolicy#None", 65535u, null);
            m_client.FindServers();

            EndpointDescription endpoint = null;

            foreach (EndpointDescription ep in m_client.GetEndpoints())
            {
                if (ep.TransportProfileUri.EndsWith("uatcp-uasc-uabinary") && ep.SecurityMode == MessageSecurityMode.None)
                {
                    endpoint = ep;
                }
            }

            if (endpoint == null)
            {
                throw new Exception("Couldn't find unencrypted tcp endpoint");
            }

            m_client.CreateSession();
            m_client.ActivateSession(null, null);
        }
        /// <summary>
        /// Order matters: the client must be connected before the node lookup and subscription, and
        /// the monitored item must exist before the worker starts publishing.
        /// </summary>
        private void m_startButton_Click(object sender, EventArgs e)
        {
            ConnectToOpcServer();
            
            NodeId SpectrumNode = m_client.TranslateBrowsePathsToNodeIds("/Objects/Monitor/MeasurementResults/Spectrums/Results", null);
            
            UInt32 subscriptionId = m_client.CreateSubscription(1000, 60, 5);
            // The completion handler only plots notifications whose client handle is 1.
            m_client.CreateMonitoredItems(subscriptionId, SpectrumNode, 1, 5u, 0, DataChangeTrigger.StatusValue, AttributeIds.Value);

            if(m_eventFetcher != null)
            {
                m_eventFetcher.Dispose();
            }

            // Set before the worker starts so the loss rate counts from this Start click.
            m_startTime = DateTime.Now;

            m_eventFetcher = new BackgroundWorker();
            m_eventFetcher.DoWork += m_eventFetcher_DoWork;
            m_eventFetcher.RunWorkerCompleted += m_eventFetcher_RunWorkerCompleted;
            // Runs a single Publish; later calls are started by the completion handler.
            m_eventFetcher.RunWorkerAsync();

            m_testTimer.Start();
        }

        /// <summary>
        /// Runs on a worker thread. The lock keeps Publish from overlapping the timer's reads and
        /// the session close. An exception is passed on in e.Error so the completion handler can
        /// report it.
        /// </summary>
        private void m_eventFetcher_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                lock (m_client)
                {
                    DataChangeNotification[] responses = m_client.Publish();

                    e.Result = responses;
                }
            }
            catch (Exception)
            {
                e.Result = null;
                throw;
            }
        }

        /// <summary>
        /// Runs on the UI thread, so it may update the chart and labels directly. It restarts the
        /// worker only on success, so an error or a closed form ends the loop.
        /// </summary>
        private void m_eventFetcher_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Results from a worker replaced by a later Start click are dropped, and that
                // worker is not restarted.
                if (IsDisposed || e.Cancelled || sender != m_eventFetcher)
                {
                    return;
                }

                if (e.Error != null)
                {
                    // A failed Publish ends the fetch loop instead of retrying at once.
                    MessageBox.Show(this, e.Error.Message, this.Text);
                    return;
                }

                // Result is read only after the Error check, since reading Result when Error is
                // set throws.
                DataChangeNotification[] responses = (DataChangeNotification[])e.Result;

                if (responses != null && responses.Length > 0)
                {
                    for (int i = 0; i < responses.Length; i++)
                    {
                        foreach (MonitoredItemNotification notification in responses[i].MonitoredItems)
                        {
                            if (notification.ClientHandle == 1)
                            {
                                ExtensionObject encodedObject = (ExtensionObject)notification.Value.Value;
                                // A null body is passed to Decode as null, which yields an empty
                                // result with no Y values, so nothing is plotted for it.
                                SpectrumResults spectrum = SpectrumResults.Decode((byte[])((encodedObject != null) ? ((ByteString)(encodedObject.GetObject())) : null));

                                PointPairList list = (PointPairList)m_curve.Points;

                                if (spectrum.Spectrum1YValues != null)
                                {
                                    // Copies at most 200 values; with 512 values only the first
                                    // 200 are shown, and with 100 values bars 100 to 199 keep
                                    // their old heights.
                                    for (int y = 0; y < spectrum.Spectrum1YValues.Length && y < list.Count; y++)
                                    {
                                        list[y].Y = spectrum.Spectrum1YValues[y];
                                        m_maxY = Math.Max(m_maxY, list[y].Y);
                                    }

                                    if (m_maxY > this.m_graphpanel.GraphPane.YAxis.Scale.Max)
                                    {
                                        this.m_graphpanel.GraphPane.YAxis.Scale.Max = m_maxY;
                                        this.m_graphpanel.AxisChange();
                                    }

                                    if (m_firstRun)
                                    {
                                        this.m_graphpanel.GraphPane.XAxis.Scale.Min = -1;
                                        // For 200 values the X axis spans -1 to 201, leaving a
                                        // margin of one unit on each side.
                                        this.m_graphpanel.GraphPane.XAxis.Scale.Max = spectrum.Spectrum1YValues.Length + 1;
                                        this.m_graphpanel.AxisChange();
                                        m_lastSpectrumId = spectrum.ID;
                                        m_firstRun = false;
                                    }
                                    else
                                    {
                                        // Gap between consecutive IDs; last 10 and now 13 gives 2
                                        // lost, while the same ID again gives -1, which is counted
                                        // as a double hit. After the UInt16 ID wraps from 65535 to
                                        // 0 the difference is -65536 and counts as a double hit.
                                        Int32 lost = (spectrum.ID - m_lastSpectrumId - 1);
                                        if (lost > 0)
                                        {
                                            m_lostSpectrums += lost;
                                            m_lostSpectrumsLabel.Text = m_lostSpectrums.ToString();
                                        }
                                        else if(lost < 0)
                                        {
                                            m_doubleHits += 1;
                                            m_doubleHitLabel.Text = m_doubleHits.ToString();
                                        }

                                        var secondsFromStart = (DateTime.Now - m_startTime).TotalSeconds;

                                        // Losses per minute since Start; for example 3 lost after
                                        // 90 seconds gives 3 / 90 * 60 = 2.
                                        m_looseRateLabel.Text = Math.Round((m_lostSpectrums / secondsFromStart) * 60).ToString();

                                        m_lastSpectrumId = spectrum.ID;
                                    }
                                }
                                m_lastSpectrum = spectrum;
                                this.m_graphpanel.Invalidate();
                            }
                        }
                    }
                }

                m_eventFetcher.RunWorkerAsync();
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }
        /// <summary>
        /// m_client is null when Start was never clicked. The lock waits for an in-progress Publish
        /// or timer read before closing.
        /// </summary>
        private void SpectrumDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (m_client != null)
            {
                lock (m_client)
                {
                    m_client.CloseSession();
                    m_client.Disconnect();
                }
            }
        }

        /// <summary>
        /// Each path is resolved again on every tick, and each read takes the lock separately, so a
        /// Publish on the worker can run between them.
        /// </summary>
        private void m_testTimer_Tick(object sender, EventArgs e)
        {
            NodeId nodeId;

            lock (m_client)
            {
                nodeId = m_client.TranslateBrowsePathsToNodeIds("/Objects/Monitor/MeasurementResults/GeneralStatus", null);
                m_client.Read(nodeId, AttributeIds.Value);
            }

            lock (m_client)
            {
                nodeId = m_client.TranslateBrowsePathsToNodeIds("/Objects/Monitor/MeasurementResults/InternalTemperature", null);
                m_client.Read(nodeId, AttributeIds.Value);
            }

            lock (m_client)
            {
                nodeId = m_client.TranslateBrowsePathsToNodeIds("/Objects/Server/Auditing", null);
                m_client.Read(nodeId, AttributeIds.Value);
            }

            lock (m_client)
            {
                nodeId = m_client.TranslateBrowsePathsToNodeIds("/Objects/Monitor/GeneralSetupAndStatus/SelfTestControl", null);
                m_client.Read(nodeId, AttributeIds.Value);
            }
        }
    }
}
