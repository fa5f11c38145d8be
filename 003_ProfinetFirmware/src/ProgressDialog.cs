using System.Drawing;
using System.Windows.Forms;

namespace ProfinetFirmware
{
    /// <summary>
    /// Shows how far a device operation has come; its owner closes it at 100.
    /// </summary>
    public class ProgressDialog : Form
    {
        private ProgressBar m_bar = new ProgressBar();
        public ProgressDialog()
        {
            this.Text = "Progress";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(300, 40);
            m_bar.SetBounds(10, 10, 280, 20);
            this.Controls.Add(m_bar);
        }
        public int Progress
        {
            get { return m_bar.Value; }
            set { m_bar.Value = value; }
        }
    }
}
