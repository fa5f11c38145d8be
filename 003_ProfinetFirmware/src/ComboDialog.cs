using System.Drawing;
using System.Windows.Forms;

namespace ProfinetFirmware
{
    /// <summary>
    /// Asks for one value with a label above a combo box.
    /// </summary>
    public class ComboDialog : Form
    {
        private Label m_label = new Label();
        private ComboBox m_combo = new ComboBox();
        public ComboDialog()
        {
            this.Text = "Device";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(360, 100);
            m_label.SetBounds(10, 10, 340, 20);
            m_combo.SetBounds(10, 35, 340, 21);
            this.Controls.Add(m_label);
            this.Controls.Add(m_combo);
            DeviceConfigDialog.AddOkCancel(this, 70);
        }
        public string LabelText
        {
            get { return m_label.Text; }
            set { m_label.Text = value; }
        }
        public ComboBox ComboBox { get { return m_combo; } }
    }
}
