using System.Drawing;
using System.Windows.Forms;

namespace ProfinetFirmware
{
    /// <summary>
    /// Edits a device's station name and IP parameters.
    /// </summary>
    public class DeviceConfigDialog : Form
    {
        public TextBox NameText { get; } = new TextBox();
        public TextBox IpText { get; } = new TextBox();
        public TextBox SubnetMaskText { get; } = new TextBox();
        public TextBox GatewayText { get; } = new TextBox();
        public DeviceConfigDialog()
        {
            this.Text = "Device configuration";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(280, 150);
            string[] labels = { "Name", "IP", "Subnet mask", "Gateway" };
            TextBox[] boxes = { NameText, IpText, SubnetMaskText, GatewayText };
            for (int i = 0; i < boxes.Length; i++)
            {
                this.Controls.Add(new Label { Text = labels[i], Location = new Point(10, 13 + i * 26), AutoSize = true });
                boxes[i].SetBounds(100, 10 + i * 26, 170, 20);
                this.Controls.Add(boxes[i]);
            }
            AddOkCancel(this, 118);
        }
        /// <summary>
        /// Puts OK and Cancel at the bottom right of a dialog, at height y.
        /// </summary>
        internal static void AddOkCancel(Form dialog, int y)
        {
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            ok.Location = new Point(dialog.ClientSize.Width - 166, y);
            cancel.Location = new Point(dialog.ClientSize.Width - 85, y);
            dialog.Controls.Add(ok);
            dialog.Controls.Add(cancel);
            dialog.AcceptButton = ok;
            dialog.CancelButton = cancel;
        }
    }
}
