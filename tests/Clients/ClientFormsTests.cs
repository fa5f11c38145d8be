using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DRAVAVAN.ServerSettings;
using Opc;
using Opc.Types;
using Tests.Modbus;
using Xunit;

namespace Tests.Clients
{
    /// <summary>
    /// The server's start with the stand-in monitor, on 4567: the port the WinForms clients
    /// connect to (opc.tcp://localhost:4567, written in each of them). The settings file of the
    /// common data folder is put back afterwards.
    /// </summary>
    public class ClientsServer : ServerWithMonitor
    {
        // the monitor connects in the background: wait until a register answers; the server
        // keeps it connected while the fixture's session is open
        public ClientsServer() : base(4567)
        {
            ReadWhenConnected("/Objects/Monitor/MeasurementResults/InternalTemperature");
        }
    }

    /// <summary>
    /// A form run by Application.Run on its own UI thread, as its program runs it (its Load
    /// handler runs there); the tests call its handlers on that thread.
    /// </summary>
    /// <summary>
    /// One UI thread for all forms: Mono's WinForms loses a form's thread when several threads
    /// run their own message loops one after another in one process.
    /// </summary>
    public static class UiThread
    {
        static Control s_host;

        public static object Run(Func<object> action)
        {
            if (s_host == null)
            {
                ManualResetEvent ready = new ManualResetEvent(false);
                Thread ui = new Thread(() =>
                {
                    s_host = new Control();
                    s_host.CreateControl();
                    ready.Set();
                    Application.Run();
                });
                ui.IsBackground = true;
                ui.SetApartmentState(ApartmentState.STA);
                ui.Start();
                ready.WaitOne();
            }
            return s_host.Invoke(action);
        }
    }

    public class FormThread<T> : IDisposable where T : Form, new()
    {
        public T Form;

        public FormThread()
        {
            ManualResetEvent shown = new ManualResetEvent(false);
            UiThread.Run(() =>
            {
                Form = new T();
                Form.Shown += (s, e) => shown.Set();
                Form.Show();
                return null;
            });
            Assert.True(shown.WaitOne(30000));
        }

        public object On(Func<object> action)
        {
            return Form.Invoke(action);
        }

        public TField Field<TField>(string name)
        {
            return (TField)On(() => typeof(T).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form));
        }

        /// <summary>
        /// Posts to the form's thread. Mono's WinForms context posts to the thread of the first
        /// control of the process, which in a test run may be another test's finished thread; the
        /// forms' BackgroundWorkers need their completions on the form's thread, as in the program.
        /// </summary>
        class FormContext : SynchronizationContext
        {
            Control m_form;
            public FormContext(Control form) { m_form = form; }
            public override void Post(SendOrPostCallback d, object state) { m_form.BeginInvoke(d, state); }
        }

        public void Handler(string name, EventArgs e = null)
        {
            On(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new FormContext(Form));
                return typeof(T).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, new object[] { Form, e ?? EventArgs.Empty });
            });
        }

        public void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 300 && !(bool)On(() => condition()); i++)
                Thread.Sleep(50);
            Assert.True((bool)On(() => condition()));
        }

        public void Dispose()
        {
            On(() => { Form.Close(); return null; });
        }
    }

    public class ClientFormsTests : IClassFixture<ClientsServer>
    {
        ModbusMonitor.Monitor m_device;
        OpcTcpClient m_client;

        public ClientFormsTests(ClientsServer server)
        {
            m_device = server.Device;
            m_client = server.Client;
        }

        [Fact]
        public void AlarmsSelfTestButtonWritesTheDeviceRegister()
        {
            using (FormThread<Alarms.AlarmsDialog> alarms = new FormThread<Alarms.AlarmsDialog>())
            {
                // the stand-in's SelfTestControl (0x100) starts at 0: not running
                Button button = alarms.Field<Button>("m_SelfTestButton");
                Assert.Equal("Start self test", alarms.On(() => button.Text));
                alarms.Handler("m_SelfTestButton_Click");
                Assert.Equal(1, m_device[0x100]);
                Assert.Equal("Stop self test", alarms.On(() => button.Text));
                alarms.Handler("m_SelfTestButton_Click");
                Assert.Equal(0, m_device[0x100]);
            }
        }

        static TreeNode Expand(TreeNode node, string child)
        {
            TreeNode found = node.Nodes.Cast<TreeNode>().First(n => n.Text == child);
            found.Expand();
            return found;
        }

        /// <summary>
        /// The grid's item of the selected node's attribute (under its category).
        /// </summary>
        static GridItem Attribute(PropertyGrid grid, string label)
        {
            GridItem root = grid.SelectedGridItem;
            while (root.Parent != null)
                root = root.Parent;
            return root.GridItems.Cast<GridItem>().SelectMany(c => c.GridItems.Cast<GridItem>()).First(g => g.Label == label);
        }

        [Fact]
        public void ExplorerBrowsesFromTheRootAndWritesAnEditedValue()
        {
            using (FormThread<Explorer.ExplorerDialog> explorer = new FormThread<Explorer.ExplorerDialog>())
            {
                explorer.Handler("m_connectButton_Click");
                TreeView tree = explorer.Field<TreeView>("m_tree");
                PropertyGrid grid = explorer.Field<PropertyGrid>("m_nodeAttributesList");
                explorer.On(() =>
                {
                    // no repaint while expanding: Mono's X11 scroll can wait for ever for its expose
                    tree.BeginUpdate();
                    // server, its endpoint, the Root folder's children
                    TreeNode server = tree.Nodes[0];
                    server.Expand();
                    Assert.Equal("Test server", server.Text);
                    TreeNode endpoint = server.Nodes[0];
                    endpoint.Expand();
                    Assert.Equal(new[] { "Objects", "Types", "Views" }, endpoint.Nodes.Cast<TreeNode>().Select(n => n.Text).OrderBy(t => t));

                    TreeNode objects = Expand(endpoint, "Objects");
                    tree.SelectedNode = objects;
                    Assert.Equal("Objects", ((Explorer.ExplorerDialog.DisplayNodeAttributes)grid.SelectedObject).BrowseName);
                    Assert.Contains(explorer.Field<ListView>("m_referenceList").Items.Cast<ListViewItem>(), i => i.SubItems[1].Text == "Monitor");

                    // the grid's edit of AuthHHMM's Value: the converter parses the text, the handler writes it
                    tree.SelectedNode = Expand(Expand(Expand(objects, "Monitor"), "GeneralSetupAndStatus"), "AuthHHMM");
                    GridItem value = Attribute(grid, "Value");
                    object old = value.Value;
                    value.PropertyDescriptor.SetValue(grid.SelectedObject, value.PropertyDescriptor.Converter.ConvertFrom((ITypeDescriptorContext)value, null, "1234"));
                    typeof(PropertyGrid).GetMethod("OnPropertyValueChanged", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { new PropertyValueChangedEventArgs(value, old) });
                    return null;
                });
                Assert.Equal(1234, m_device[0x104]);
                // the edit of its DataType: the handler writes the type's NodeId (posted: a failure shows a box)
                NodeId node = (NodeId)explorer.On(() =>
                {
                    GridItem dataType = Attribute(grid, "DataType");
                    object old = dataType.Value;
                    dataType.PropertyDescriptor.SetValue(grid.SelectedObject, DataTypeIds.Int32);
                    grid.BeginInvoke((MethodInvoker)(() => typeof(PropertyGrid).GetMethod("OnPropertyValueChanged", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { new PropertyValueChangedEventArgs(dataType, old) })));
                    return NodeId.Parse(((Explorer.ExplorerDialog.DisplayNodeAttributes)grid.SelectedObject).NodeId);
                });
                explorer.WaitFor(() => new NodeId(DataTypeIds.Int32).Equals(m_client.Read(node, AttributeIds.DataType)));
                // an empty array value is shown as {}
                Assert.Equal("{}", new Explorer.ExplorerDialog.DisplayVariant(new int[0]).ToString());
            }
        }

        [Fact]
        public void TrendPlotsTheChannelsAndSavesDataValues()
        {
            string csv;
            using (FormThread<Trend.TrendDialog> trend = new FormThread<Trend.TrendDialog>())
            {
                csv = Path.Combine(Path.GetDirectoryName(typeof(Trend.TrendDialog).Assembly.Location), "DataValues.csv");
                trend.On(() => trend.Field<CheckBox>("m_saveResultsCheck").Checked = true);
                trend.Handler("m_startButton_Click");
                CheckedListBox list = trend.Field<CheckedListBox>("m_graphList");
                Assert.Equal(2, trend.On(() => list.Items.Count));
                ZedGraph.ZedGraphControl graph = trend.Field<ZedGraph.ZedGraphControl>("m_graphpanel");
                trend.WaitFor(() => graph.GraphPane.CurveList.All(c => c.Points.Count >= 2));
                // MeasurementResultNo1 (16.5 in the stand-in) in % of Page1's FullScaleLevel (525.5)
                Assert.Equal(16.5 / 525.5 * 100, (double)trend.On(() => graph.GraphPane.CurveList[0].Points[0].Y), 4);
            }
            // closing the form appends the values received to DataValues.csv
            string[] rows = File.ReadAllLines(csv);
            Assert.Contains(rows, r => r.StartsWith("0;") && r.EndsWith(";Good;16.5"));
            Assert.Contains(rows, r => r.StartsWith("1;") && r.EndsWith(";Good;18.5"));
        }

        [Fact]
        public void SpectrumViewerStartPlotsASpectrumFromTheDevice()
        {
            using (FormThread<SpectrumViewer.SpectrumDialog> viewer = new FormThread<SpectrumViewer.SpectrumDialog>())
            {
                viewer.Handler("m_startButton_Click");
                ZedGraph.BarItem curve = viewer.Field<ZedGraph.BarItem>("m_curve");
                viewer.WaitFor(() => viewer.Field<SpectrumViewer.SpectrumDialog.SpectrumResults>("m_lastSpectrum") != null);
                Assert.Equal(200, viewer.On(() => curve.Points.Count));
                Assert.Contains(Enumerable.Range(0, 200), i => (double)viewer.On(() => curve.Points[i].Y) != 0);
            }
        }
    }

    public class ClientWithoutServerTests
    {
        /// <summary>
        /// With nothing on 4567 the form's Load throws the connect failure (the program reports it)
        /// and closing the form afterwards throws nothing.
        /// </summary>
        [Fact]
        public void AlarmsWithoutServerReportsTheFailureAndCloses()
        {
            UiThread.Run(() =>
            {
                Alarms.AlarmsDialog form = new Alarms.AlarmsDialog();
                Func<string, EventArgs, object> handler = (name, e) => typeof(Alarms.AlarmsDialog).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, e });
                TargetInvocationException error = Assert.Throws<TargetInvocationException>(() => handler("AlarmsDialog_Load", EventArgs.Empty));
                Assert.IsType<OpcException>(error.InnerException);
                handler("AlarmsDialog_FormClosing", new FormClosingEventArgs(CloseReason.UserClosing, false));
                // a Publish that failed (the session closed) ends the fetch loop
                handler("m_eventFetcher_RunWorkerCompleted", new RunWorkerCompletedEventArgs(null, new OpcException("closed", StatusCodes.BadSessionIdInvalid), false));
                form.Dispose();
                return null;
            });
        }
    }
}
