/*
 * A form where the user types a script of byte commands and runs it against a TrainerDialog, with
 * any reply bytes checked as the script goes. Execute copies the lines and works through them on a
 * thread-pool thread. Lines starting with "#" are skipped. Lines starting with "[" or "R " are
 * expected replies, checked byte by byte against a queue that the ParentTrainer's DataRecieved
 * event fills. Other non-blank lines are turned into hex and passed to ParentTrainer.EnterData on
 * that dialog's own thread. ParentTrainer must be set before Execute is clicked.
 */
using System;
using System.Windows.Forms;

using System.Threading;
using System.Collections.Generic;

namespace Trainer1x7x
{
    /// <summary>
    /// Script is a list of commands that is sent to the TargetTrainer
    /// Lines can contain comments (start with #), T Data or R data and empty lines
    /// </summary>
    public class ScriptDialog : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Button m_ExecuteButton;
        private TextBox m_scriptText;

        /// <summary>
        /// Filled by the DataRecieved callback and drained by the script worker; Enqueue, Dequeue
        /// and Clear all lock on this queue object.
        /// </summary>
        Queue<byte> m_data_recieved = new Queue<byte>();

        public ScriptDialog()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a script box that stretches with the form and an Execute button pinned
        /// bottom-right; the button's Click starts the script run.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScriptDialog));
            this.m_ExecuteButton = new System.Windows.Forms.Button();
            this.m_scriptText = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // m_ExecuteButton
            // 
            this.m_ExecuteButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_ExecuteButton.Location = new System.Drawing.Point(494, 382);
            this.m_ExecuteButton.Name = "m_ExecuteButton";
            this.m_ExecuteButton.Size = new System.Drawing.Size(75, 23);
            this.m_ExecuteButton.TabIndex = 0;
            this.m_ExecuteButton.Text = "Execute";
            this.m_ExecuteButton.UseVisualStyleBackColor = true;
            this.m_ExecuteButton.Click += new System.EventHandler(this.m_ExecuteButton_Click);
            // 
            // m_scriptText
            // 
            this.m_scriptText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_scriptText.Location = new System.Drawing.Point(5, 4);
            this.m_scriptText.Multiline = true;
            this.m_scriptText.Name = "m_scriptText";
            this.m_scriptText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.m_scriptText.Size = new System.Drawing.Size(564, 372);
            this.m_scriptText.TabIndex = 2;
            this.m_scriptText.Text = "# Insert script here\r\n# These are comments\r\n# This is input: \"> 000105\"\r\n# This is expected output: \"[10:15] 010205\"\r\n\r\n";
            // 
            // ScriptDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(574, 417);
            this.Controls.Add(this.m_scriptText);
            this.Controls.Add(this.m_ExecuteButton);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ScriptDialog";
            this.Text = "Script";
            this.Load += new System.EventHandler(this.ScriptDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void ScriptDialog_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Writes each char's UTF-16 code as at least two uppercase hex digits, e.g. "AB" gives
        /// "4142"; an empty string gives "".
        /// </summary>
        public static string ConvertCharToHex(string str)
        {
            string s = "";
            foreach (char c in str)
            {
                s += ((int)c).ToString("X2");
            }
            return s;
        }

        /// <summary>
        /// Replaces each quoted part with the hex of its characters and then removes all spaces,
        /// e.g. 01 "A" 02 gives "014102". A lone quote is closed at the end of the line.
        /// </summary>
        public static string TrimInputString(string str)
        {
            str = str.Trim();
            // Each pass replaces the first quoted pair, and hex output holds no quotes, so the
            // loop ends once every quote is gone.
            while (str.IndexOf('\"') >= 0)
            {
                // get index of '"'
                int first = str.IndexOf('\"');
                // get end of string
                if (str.IndexOf('\"', first + 1) < 0)
                    str += "\"";
                // Always found here, because a missing closing quote was appended just above.
                int last = str.IndexOf('\"', first + 1);
                string hex = ConvertCharToHex(str.Substring(first + 1, last - first - 1));

                str = str.Substring(0, first) + hex + str.Substring(last + 1);
            }
            // Only the space character is removed; spaces inside quotes are already hex, e.g. "a
            // b" in quotes gives "612062".
            str = str.Replace(" ", "");
            return str;
        }

        private byte[] GetExpectData(string str)
        {
            byte[] res;
            string sSanitized = "";

            // "[10:15] 010205" keeps the text after the first ']', giving "010205"; "R 01 02"
            // drops the leading 'R', giving "0102".
            if (str.StartsWith("["))
            {
                // R [mm:ss] xx yy...
                // get timestamp between []
                sSanitized = TrimInputString(str.Substring(str.IndexOf(']') + 1));
            }
            else
            {
                // R xx yy...
                sSanitized = TrimInputString(str.Remove(0, 1));
            }

            // The hex-to-byte conversion belongs to ParentTrainer, so this needs the property to
            // be set.
            res = ParentTrainer.ConvertBytesFromString(sSanitized);
            return res;
        }
        // this holds the the special TrainerDialog
        TrainerDialog r;
        /// <summary>
        /// Used from the worker thread for byte conversion, event subscription and Invoke calls.
        /// </summary>
        public TrainerDialog ParentTrainer
        {
            get { return r; }
            set { r = value; }
        }

        private void m_ExecuteButton_Click(object sender, EventArgs e)
        {
            // Lines are read here on the UI thread, so the worker never has to touch the TextBox.
            string[] scriptLines = m_scriptText.Lines;
            // Clear Read Data
            ThreadPool.QueueUserWorkItem(o =>
            {

                // clear input
                lock (m_data_recieved)
                {
                    // Drops bytes left over from an earlier run, so they are not matched against
                    // this script.
                    m_data_recieved.Clear();
                }

                // register for callbacks
                ParentTrainer.DataRecieved -= new TrainerDialog.DataRecievedHandler(
                    ParentTrainer_DataRecieved);
                // Removing the handler just before adding it keeps a single subscription across
                // repeated Execute clicks, so each received byte is queued once.
                ParentTrainer.DataRecieved += new TrainerDialog.DataRecievedHandler(
                    ParentTrainer_DataRecieved);

                // True after a send and reset after an expect line; it adds a pause only between
                // sends that come straight after one another.
                bool gotData = false;

                foreach (string line in scriptLines)
                {

                    if (line.StartsWith("#"))
                    {
                        // Skip comments
                    }

                    // expecting
                    else if (line.StartsWith("[") || line.StartsWith("R "))
                    {

                        // evaluate Expect

                        byte[] ExpectData = GetExpectData(line);

                        for (int i = 0; i < ExpectData.Length; i++)
                        {
                            int j = 0;
                            // Polls every 100 ms; after 50 polls (about 5 s) with nothing
                            // received, the user is asked whether to go on.
                            while (m_data_recieved.Count == 0)
                            {
                                Thread.Sleep(100);
                                j++;
                                if (j >= 50)
                                {
                                    if (MessageBox.Show("Not expected Timeout. Continue?", "Continue", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                    {
                                        Thread.Sleep(500);
                                        lock (m_data_recieved)
                                        {
                                            m_data_recieved.Clear();
                                        }
                                        break;
                                    }
                                    else
                                    {
                                        // Answering No ends the worker at once, without the "Done"
                                        // message.
                                        return;
                                    }
                                }
                            }


                            // Reached after a timeout the user chose to continue past; the rest of
                            // this expect line is skipped.
                            if (m_data_recieved.Count == 0)
                            {
                                break;
                            }

                            byte rd;
                            lock (m_data_recieved)
                            {
                                rd = m_data_recieved.Dequeue();
                            }

                            // On a mismatch, Yes waits 500 ms so the rest of the reply can arrive,
                            // clears it, and skips the remaining expected bytes.
                            if (rd != (byte)ExpectData[i])
                            {
                                if (MessageBox.Show("Expected result not correct. Continue?", "Continue", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                {
                                    Thread.Sleep(500);
                                    lock (m_data_recieved)
                                    {
                                        m_data_recieved.Clear();
                                    }
                                    break;
                                }
                                else
                                {
                                    return;
                                }
                            }
                        }

                        // Bytes still queued after every expected byte matched mean the reply was
                        // longer, e.g. expect 010205 but receive 01020506.
                        if (m_data_recieved.Count != 0)
                        {
                            if (MessageBox.Show("Expected length not correct. Continue?", "Continue", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            {
                                Thread.Sleep(500);
                                lock (m_data_recieved)
                                {
                                    m_data_recieved.Clear();
                                }
                            }
                            else
                            {
                                return;
                            }
                        }
                        // Lets the next send go out without the 500 ms pause.
                        gotData = false;
                    }
                    // send data
                    else if (line.StartsWith(">") || line.StartsWith("T"))
                    {

                        // only needed for new lines because else old data is interpreted as expected (for next command).
                        // needs some time until Trainer answers
                        if (gotData)
                        {
                            // Two send lines in a row get a half-second gap; a send right after an
                            // expect line gets none.
                            Thread.Sleep(500);
                        }

                        // Drops the leading '>' or 'T', e.g. "> 000105" gives "000105".
                        string Sanitized = TrimInputString(line.Remove(0, 1));

                        // Invoke runs EnterData on the TrainerDialog's thread and blocks the
                        // worker until it returns.
                        ParentTrainer.Invoke(new MethodInvoker(() =>
                        {
                            ParentTrainer.EnterData(Sanitized);
                        }));
                        gotData = true;
                    }
                    else
                    {
                        // Blank or whitespace-only lines are skipped and leave gotData unchanged.
                        if (line.Trim().Length == 0)
                        {
                            // ignore white spaces
                            continue;
                        }
                        // only needed for new lines because else old data is interpreted as expected (for next command).
                        // needs some time until Trainer answers
                        if (gotData)
                        {
                            Thread.Sleep(500);
                        }

                        // Any other line is sent whole, with no prefix dropped; this includes a
                        // line starting with 'R' but not "R ", e.g. "01 02" gives "0102".
                        string Sanitized = TrimInputString(line);

                        ParentTrainer.Invoke(new MethodInvoker(() =>
                        {
                            ParentTrainer.EnterData(Sanitized);
                        }));

                        gotData = true;
                    }
                }

                // Shown from the worker thread only after every line has been handled.
                MessageBox.Show(
                    "Done", "Done", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            });
        }

        // TargetTrainer callback
        // We add the Data to our Queue, it is sent to clientsocket which calls this callback
        void ParentTrainer_DataRecieved(TrainerDialog sender, byte[] data, int length)
        {
            // Runs on whichever thread raises DataRecieved and queues the first length bytes of
            // data, under the same lock the worker uses.
            lock (m_data_recieved)
            {
                for (int i = 0; i < length; i++)
                    m_data_recieved.Enqueue(data[i]);
            }
        }
    }
}
