/*
 * Lets the user edit the server name and port held in an AppSettings document, and start or stop a
 * Windows service with two push-style radio buttons. LoadSettings must run first: it keeps the
 * document, fills the controls while the loaded flag is cleared, and checks the matching button
 * for the service's status. SaveSettings writes the text back, text edits raise ValueChange, and
 * button changes ask Program to start or stop the service.
 */
using System;
using System.Windows.Forms;
using System.ServiceProcess;
using DRAVAVAN.ServerSettings;

namespace ServerConfiguration
{
    public partial class GeneralPanel : UserControl, ISettingsControl
    {
        /// <summary>
        /// Stays false while LoadSettings fills the controls, so both handlers ignore changes made
        /// from code rather than by the user.
        /// </summary>
        bool m_isLoaded;
        ServiceController m_service;
        AppSettings m_doc;

        public event System.EventHandler ValueChange;

        public GeneralPanel()
        {
            InitializeComponent();
        }

        #region ISettingsControl Members

        public void LoadSettings(DRAVAVAN.ServerSettings.AppSettings doc, object tag)
        {
            if (doc == null) return;

            m_doc = doc;
            // Must be cleared before setting Text and Checked below, because those raise
            // TextChanged and CheckedChanged, which would otherwise raise ValueChange or start or
            // stop the service.
            m_isLoaded = false;
            m_portText.Text = doc.ServerPort.ToString();
            m_nameText.Text = doc.ServerName;
            m_service = Program.GetService();

            try
            {
                if (m_service.Status == ServiceControllerStatus.Running)
                    m_startButton.Checked = true;
                else
                    m_stopButton.Checked = true;
            }
            catch
            {
                // If the status cannot be read, the start and stop buttons are disabled rather
                // than left in a guessed state.
                m_serverstatusGroup.Enabled = false;
            }

            m_isLoaded = true;
        }

        public void SaveSettings()
        {
            if (m_doc == null) return;

            // int.Parse throws on text that is not a whole number, and that exception goes to the
            // caller.
            m_doc.ServerPort = int.Parse(m_portText.Text);
            m_doc.ServerName = m_nameText.Text;
        }

        #endregion

        private void m_Text_TextChanged(object sender, EventArgs e)
        {
            if (m_isLoaded && ValueChange != null)
                ValueChange(this, null);
        }

        private void Button_CheckedChanged(object sender, EventArgs e)
        {
            if (m_service == null || !m_isLoaded)
                return;

            this.Cursor = Cursors.WaitCursor;

            try
            {
                if (m_startButton.Checked)
                {
                    if (m_service.Status != ServiceControllerStatus.Running && 
                        m_service.Status != ServiceControllerStatus.StartPending)
                    {
                        // Reverting the buttons raises CheckedChanged again and re-enters this
                        // handler, since the loaded flag is still set.
                        if (!Program.StartService())
                        {
                            m_startButton.Checked = false;
                            m_stopButton.Checked = true;
                            MessageBox.Show(this, "Couldn't start service", "Couldn't start", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        // The service is fetched again, so later checks read a fresh status.
                        m_service = Program.GetService();
                    }
                }
                else
                {
                    if (m_service.Status != ServiceControllerStatus.Stopped && 
                        m_service.Status != ServiceControllerStatus.StopPending)
                    {
                        if (!Program.StopService())
                        {
                            m_startButton.Checked = true;
                            m_stopButton.Checked = false;
                            MessageBox.Show(this, "Couldn't stop service", "Couldn't stop", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        m_service = Program.GetService();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error during service admin: " + ex.Message,"Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
            }

            // Runs after the catch, so the wait cursor is also cleared when an exception was
            // shown.
            this.Cursor = Cursors.Default;
        }

    }
}
