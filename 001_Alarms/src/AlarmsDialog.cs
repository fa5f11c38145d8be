/*
 * Connects to a local OPC UA server when the form loads, looks up one self-test control node and
 * nine status nodes by browse path, and subscribes to the status nodes. Their boolean values are
 * then shown in the checkboxes. A BackgroundWorker runs one blocking Publish per cycle. Its
 * completion handler updates the checkboxes and starts the worker again, so the two form a loop
 * that runs until the form closes or Publish fails. m_client is the lock object shared by the
 * button write, the Publish call and the teardown on closing, so none of these ever uses the
 * client at the same time as another.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Opc.Types;
using Opc;

namespace Alarms
{
    public partial class AlarmsDialog : Form
    {
        public AlarmsDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Uses port 4567 with security mode None, then scans the endpoints. When several match the
        /// binary TCP profile with no security, the last one in the list wins. If none match, the
        /// exception ends Load before any node lookup, subscription or worker start.
        /// </summary>
        private void ConnectToOpcServer()
        {
            m_client = new OpcTcpClient();
            m_client.Connect(new Uri("opc.tcp://localhost:4567"), MessageSecurityMode.None, "http://opcfoundation.org/UA/SecurityPolicy#None", 0xFFFF, null);

            m_client.FindServers();

            EndpointDescription endpoint = null;

            foreach (EndpointDescription endpoint2 in m_client.GetEndpoints())
            {
                if (endpoint2.TransportProfileUri.EndsWith("uatcp-uasc-uabinary") && endpoint2.SecurityMode == MessageSecurityMode.None)
                {
                    endpoint = endpoint2;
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
        /// m_alarmNodes maps a status key to its NodeId. m_alarmIndex maps the subscription client
        /// handle back to that key, so each notification can be routed to its checkbox.
        /// </summary>
        private Dictionary<string, NodeId> m_alarmNodes = new Dictionary<string, NodeId>();
        private Dictionary<uint, string> m_alarmIndex = new Dictionary<uint, string>();

        /// <summary>
        /// Writes 0 to stop the self test when the local state says it is running, and 1 otherwise,
        /// as a ushort. The lock makes this click wait for any Publish in progress to return. The
        /// local flag and the caption are flipped without reading the node back.
        /// </summary>
        private void m_SelfTestButton_Click(object sender, EventArgs e)
        {
            lock (m_client)
            {
                if (m_selftestButtonState)
                {
                    m_client.Write(m_selftestControlNode, ((ushort)0));
                }
                else
                {
                    m_client.Write(m_selftestControlNode, ((ushort)1));
                }
            }

            m_selftestButtonState = !m_selftestButtonState;

            if (m_selftestButtonState)
            {
                m_SelfTestButton.Text = "Stop self test";
            }
            else
            {

                m_SelfTestButton.Text = "Start self test";
            }

        }

        /// <summary>
        /// The order matters: the connection comes first, then the control node and its current
        /// value, then the status nodes, the subscription, and last the worker that consumes its
        /// notifications.
        /// </summary>
        private void AlarmsDialog_Load(object sender, EventArgs e)
        {
            // connect the client
            ConnectToOpcServer();

            // fetch the control node for the self test button
            m_selftestControlNode = m_client.TranslateBrowsePathsToNodeIds(
                  "/Objects/Monitor/GeneralSetupAndStatus/SelfTestControl");

            // A null here means the browse path did not resolve. Returning at this point means no
            // subscription is made and the worker is never started.
            if (m_selftestControlNode == null)
            {
                MessageBox.Show(this, "Couldn't find DRAVAVAN1026 SelfTestControl node\nPerhaps no DRAVAVAN1026 is attached?", "Not DRAVAVAN1026 Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // read initial value of the self test control node
            ushort value =(ushort) m_client.Read(m_selftestControlNode);
            // Any nonzero value counts as running. For example, a read of 1 sets the caption to
            // "Stop self test".
            this.m_selftestButtonState = value > 0;

            if (m_selftestButtonState)
            {
                m_SelfTestButton.Text = "Stop self test";
            }
            else
            {

                m_SelfTestButton.Text = "Start self test";
            }

            // fetch all the interesting alarm node identifiers
            m_alarmNodes.Add("ActiveRelayNo1", m_client.TranslateBrowsePathsToNodeIds(
                "/Objects/Monitor/MeasurementResults/GeneralStatus/ActiveRelayNo1"));
            m_alarmNodes.Add("ActiveRelayNo2", m_client.TranslateBrowsePathsToNodeIds(
                "/Objects/Monitor/MeasurementResults/GeneralStatus/ActiveRelayNo2"));
            m_alarmNodes.Add("ActiveRelayNo3", m_client.TranslateBrowsePathsToNodeIds(
                "/Objects/Monitor/MeasurementResults/GeneralStatus/ActiveRelayNo3"));
            m_alarmNodes.Add("ActiveRelayNo4", m_client.TranslateBrowsePathsToNodeIds(
                "/Objects/Monitor/MeasurementResults/GeneralStatus/ActiveRelayNo4"));
            m_alarmNodes.Add("SystemFailure", m_client.TranslateBrowsePathsToNodeIds(
                "/Objects/Monitor/MeasurementResults/GeneralStatus/SystemFailure"));
            m_alarmNodes.Add("HWInhibit", m_client.TranslateBrowsePathsToNodeIds(
                "/Objects/Monitor/MeasurementResults/GeneralStatus/HWInhibit"));
            m_alarmNodes.Add("ErrorFromMultiBus", m_client.TranslateBrowsePathsToNodeIds(
                "/Objects/Monitor/MeasurementResults/GeneralStatus/ErrorFromMultiBus"));

            // These two keys come from MonitoringStatus, while the other seven come from
            // GeneralStatus.
            m_alarmNodes.Add("SelfTest", m_client.TranslateBrowsePathsToNodeIds(
                "/Objects/Monitor/MeasurementResults/MonitoringStatus/SelfTest"));
            m_alarmNodes.Add("MonitorSettling", m_client.TranslateBrowsePathsToNodeIds(
                "/Objects/Monitor/MeasurementResults/MonitoringStatus/MonitorSettling"));

            // convert to an array
            NodeId[] nodeIds = new NodeId[m_alarmNodes.Count];
            uint[] handles = new uint[m_alarmNodes.Count];

            // fetches all the alarm nodes
            uint ii = 0;
            foreach (KeyValuePair<string, NodeId> kvp in m_alarmNodes)
            {
                nodeIds[ii] = kvp.Value;
                // The handle is the entry's position in the enumeration. For example, the third
                // entry gets handle 2, and m_alarmIndex[2] holds its key. Both arrays and the
                // index are filled in the same loop, so they agree whatever order the dictionary
                // enumerates in.
                handles[ii] = ii;

                m_alarmIndex.Add((uint)ii, kvp.Key);

                ii++;
            }

            // create subscription
            var subscription = m_client.CreateSubscription(1000.0, 60, 5);
            // Each item is registered with the handle at the same array position, so notifications
            // come back carrying the ClientHandle values stored in m_alarmIndex.
            m_client.CreateMonitoredItems(
                subscription,
                nodeIds,
                handles,
                100);

            // Disposes any worker left from an earlier Load before creating a new one.
            if (m_eventFetcher != null)
            {
                m_eventFetcher.Dispose();
            }

            m_eventFetcher = new BackgroundWorker();
            m_eventFetcher.DoWork += new DoWorkEventHandler(m_eventFetcher_DoWork);
            m_eventFetcher.RunWorkerCompleted += new RunWorkerCompletedEventHandler(m_eventFetcher_RunWorkerCompleted);
            // Starts the first Publish cycle. Each later cycle is started by the completion
            // handler.
            m_eventFetcher.RunWorkerAsync();
        }

        /// <summary>
        /// Runs off the UI thread. Publish blocks while it holds the lock. Its return value becomes
        /// e.Result, and any exception it throws is delivered as e.Error.
        /// </summary>
        private void m_eventFetcher_DoWork(object sender, DoWorkEventArgs e)
        {
            lock (m_client)
            {
                e.Result = m_client.Publish();
            }
        }

        /// <summary>
        /// Runs on the UI thread, which makes it possible to set the checkboxes directly.
        /// </summary>
        void m_eventFetcher_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Once the form is disposed, the run was cancelled or Publish failed, the method
            // returns before the requeue at the end, so the Publish loop stops and no checkbox of
            // a closed form is touched.
            if (IsDisposed || e.Cancelled || e.Error != null)
            {
                return;
            }

            // This is read only after the error check, because reading e.Result when e.Error is
            // set throws.
            DataChangeNotification[] notificaions = (DataChangeNotification[])e.Result;

            // A null or empty result changes no checkbox, but the loop is still restarted below.
            if (notificaions != null && notificaions.Length > 0)
            {
                for (int ii = 0; ii < notificaions.Length; ii++)
                {
                    foreach (MonitoredItemNotification notification
                        in notificaions[ii].MonitoredItems)
                    {
                        // Do we know about this alarm
                        if (m_alarmIndex.ContainsKey(notification.ClientHandle))
                        {
                            string alarmName = m_alarmIndex[notification.ClientHandle];
                            // The cast requires each monitored value to be a boolean.
                            bool alarmState = (bool)notification.Value.Value;

                            // A key that has no case here is ignored.
                            switch (alarmName)
                            {
                                case "ActiveRelayNo1":
                                    m_relay1Check.Checked = alarmState;
                                    break;
                                case "ActiveRelayNo2":
                                    m_relay2Check.Checked = alarmState;
                                    break;
                                case "ActiveRelayNo3":
                                    m_relay3Check.Checked = alarmState;
                                    break;
                                case "ActiveRelayNo4":
                                    m_relay4Check.Checked = alarmState;
                                    break;
                                case "SystemFailure":
                                    m_systemFailureCheck.Checked = alarmState;
                                    break;
                                case "HWInhibit":
                                    m_alarmInhibitCheck.Checked = alarmState;
                                    break;
                                case "ErrorFromMultiBus":
                                    m_BUSCANopenErrorCheck.Checked = alarmState;
                                    break;
                                case "SelfTest":
                                    m_selftestCheck.Checked = alarmState;
                                    break;
                                case "MonitorSettling":
                                    m_monitorSettlingCheck.Checked = alarmState;
                                    break;
                            }
                        }
                    }
                }
            }

            // start async operation again
            m_eventFetcher.RunWorkerAsync();
        }

        /// <summary>
        /// The lock makes the teardown wait for an in-flight Publish to return. After that, the
        /// checks on IsDisposed and e.Error in the completion handler stop the loop. The null check
        /// covers a close before ConnectToOpcServer has run.
        /// </summary>
        private void AlarmsDialog_FormClosing(object sender, FormClosingEventArgs e)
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
        /// This also serves as the lock object, so it must be set before any handler locks on it.
        /// </summary>
        private OpcTcpClient m_client;
        private BackgroundWorker m_eventFetcher;
        /// <summary>
        /// Local copy of the self-test control state. It is set from the read in Load and flipped
        /// on each click.
        /// </summary>
        private bool m_selftestButtonState;
        /// <summary>
        /// Stays null when the SelfTestControl path does not resolve.
        /// </summary>
        private NodeId m_selftestControlNode;
    }
}
