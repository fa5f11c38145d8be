using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace ProfinetFirmware
{
    /// <summary>
    /// Shows what the device operations write to the console while it is open.
    /// </summary>
    public class ConsoleDialog : Form
    {
        private TextBox m_text = new TextBox();
        private TextWriter m_previous_out;
        public ConsoleDialog()
        {
            this.Text = "Console";
            this.ClientSize = new Size(500, 300);
            m_text.Multiline = true;
            m_text.ReadOnly = true;
            m_text.ScrollBars = ScrollBars.Vertical;
            m_text.Dock = DockStyle.Fill;
            this.Controls.Add(m_text);
            m_previous_out = Console.Out;
            Console.SetOut(new DialogWriter(this));
        }
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Console.SetOut(m_previous_out);
            base.OnFormClosed(e);
        }
        private class DialogWriter : TextWriter
        {
            private ConsoleDialog m_dialog;
            public DialogWriter(ConsoleDialog dialog)
            {
                m_dialog = dialog;
            }
            public override Encoding Encoding { get { return Encoding.UTF8; } }
            public override void Write(char value)
            {
                Write(new char[] { value }, 0, 1);
            }
            public override void Write(char[] buffer, int index, int count)
            {
                string text = new string(buffer, index, count);
                // Writes come from worker threads; the text box is changed on its own thread, and
                // what comes once the dialog is gone is dropped.
                try
                {
                    m_dialog.BeginInvoke(new MethodInvoker(() => m_dialog.m_text.AppendText(text)));
                }
                catch (InvalidOperationException)
                {
                }
            }
        }
    }
}
