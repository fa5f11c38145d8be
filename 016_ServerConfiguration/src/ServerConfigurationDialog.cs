using System;
using System.Windows.Forms;
using DRAVAVAN.ServerSettings;

namespace ServerConfiguration
{
    /// <summary>
    /// Edits AppSettings.Default: the tree holds General, Monitors and one node per monitor, each
    /// with its panel in the node's Tag. OK saves every panel into the document and writes it.
    /// </summary>
    public partial class ServerConfigurationDialog : Form
    {
        AppSettings m_doc;
        /// <summary>
        /// Set while LoadMonitors rebuilds the monitor nodes, so the tree's own selection changes
        /// do not take the panel that called it off the form.
        /// </summary>
        bool m_loading;

        public ServerConfigurationDialog()
        {
            InitializeComponent();

            m_doc = AppSettings.Default;
            m_generalPanel.LoadSettings(m_doc, null);
            m_monitorsPanel.LoadSettings(m_doc, null);
            m_tree.Nodes[0].Tag = m_generalPanel;
            m_tree.Nodes[1].Tag = m_monitorsPanel;
            LoadMonitors();
            NavigateMain(0);
        }

        /// <summary>
        /// Rebuilds one node and MonitorsPanel per monitor of the document.
        /// </summary>
        public void LoadMonitors()
        {
            m_loading = true;
            TreeNode monitorsNode = m_tree.Nodes[1];
            monitorsNode.Nodes.Clear();

            if (m_doc.Monitors != null)
            {
                for (int i = 0; i < m_doc.Monitors.Length; i++)
                {
                    MonitorsPanel panel = new MonitorsPanel();
                    panel.LoadSettings(m_doc, i);
                    monitorsNode.Nodes.Add("Monitor " + m_doc.Monitors[i].ID).Tag = panel;
                }
            }

            monitorsNode.Expand();
            m_loading = false;
        }

        public void NavigateMonitor(int index)
        {
            Navigate(m_tree.Nodes[1].Nodes[index]);
        }

        /// <summary>
        /// 0 is General, 1 is Monitors.
        /// </summary>
        public void NavigateMain(int index)
        {
            Navigate(m_tree.Nodes[index]);
        }

        void Navigate(TreeNode node)
        {
            m_tree.SelectedNode = node;
            ShowPanel(node);
        }

        void ShowPanel(TreeNode node)
        {
            Control panel = (Control)node.Tag;
            if (m_panelHost.Controls.Contains(panel))
                return;

            m_panelHost.Controls.Clear();
            panel.Dock = DockStyle.Fill;
            m_panelHost.Controls.Add(panel);
        }

        private void m_tree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (!m_loading && e.Node != null)
                ShowPanel(e.Node);
        }

        private void m_okButton_Click(object sender, EventArgs e)
        {
            try
            {
                m_generalPanel.SaveSettings();
                foreach (TreeNode node in m_tree.Nodes[1].Nodes)
                    ((ISettingsControl)node.Tag).SaveSettings();
                m_doc.Save();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Couldn't save the settings: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            this.DialogResult = DialogResult.OK;
            Close();
        }
    }
}
