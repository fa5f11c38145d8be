namespace Alarms
{
    using System;
    using System.Windows.Forms;

    public partial class AlarmsDialog : Form
    {
        private CheckBox m_BUSCANopenErrorCheck;
        private CheckBox m_selftestCheck;
        private CheckBox m_alarmInhibitCheck;
        private CheckBox m_relay3Check;
        private CheckBox m_relay4Check;
        private CheckBox m_relay1Check;
        private CheckBox m_relay2Check;
        private CheckBox m_monitorSettlingCheck;
        private CheckBox m_systemFailureCheck;
        private Button m_SelfTestButton;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Designer components go through the container. The checkboxes and the button are disposed
        /// through Controls by base.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_BUSCANopenErrorCheck = new System.Windows.Forms.CheckBox();
            this.m_selftestCheck = new System.Windows.Forms.CheckBox();
            this.m_alarmInhibitCheck = new System.Windows.Forms.CheckBox();
            this.m_relay3Check = new System.Windows.Forms.CheckBox();
            this.m_relay4Check = new System.Windows.Forms.CheckBox();
            this.m_relay1Check = new System.Windows.Forms.CheckBox();
            this.m_relay2Check = new System.Windows.Forms.CheckBox();
            this.m_monitorSettlingCheck = new System.Windows.Forms.CheckBox();
            this.m_systemFailureCheck = new System.Windows.Forms.CheckBox();
            this.m_SelfTestButton = new System.Windows.Forms.Button();
            GroupBox groupBox1 = new GroupBox();
            groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1

            groupBox1.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            groupBox1.Controls.Add(this.m_BUSCANopenErrorCheck);
            groupBox1.Controls.Add(this.m_selftestCheck);
            groupBox1.Controls.Add(this.m_alarmInhibitCheck);
            groupBox1.Controls.Add(this.m_relay3Check);
            groupBox1.Controls.Add(this.m_relay4Check);
            groupBox1.Controls.Add(this.m_relay1Check);
            groupBox1.Controls.Add(this.m_relay2Check);
            groupBox1.Controls.Add(this.m_monitorSettlingCheck);
            groupBox1.Controls.Add(this.m_systemFailureCheck);
            groupBox1.Location = new System.Drawing.Point(12, 12);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(559, 72);
            groupBox1.TabIndex = 0;
            groupBox1.TabStop = false;
            groupBox1.Text = "Monitor status";
            // 
            // m_BUSCANopenErrorCheck
            // 
            this.m_BUSCANopenErrorCheck.AutoSize = true;
            this.m_BUSCANopenErrorCheck.Location = new System.Drawing.Point(428, 19);
            this.m_BUSCANopenErrorCheck.Name = "m_BUSCANopenErrorCheck";
            this.m_BUSCANopenErrorCheck.Size = new System.Drawing.Size(124, 17);
            this.m_BUSCANopenErrorCheck.TabIndex = 8;
            this.m_BUSCANopenErrorCheck.Text = "BUS: CANopen error";
            this.m_BUSCANopenErrorCheck.UseVisualStyleBackColor = true;
            // 
            // m_selftestCheck
            // 
            this.m_selftestCheck.AutoSize = true;
            this.m_selftestCheck.Location = new System.Drawing.Point(311, 42);
            this.m_selftestCheck.Name = "m_selftestCheck";
            this.m_selftestCheck.Size = new System.Drawing.Size(118, 17);
            this.m_selftestCheck.TabIndex = 7;
            this.m_selftestCheck.Text = "Self test in progress";
            this.m_selftestCheck.UseVisualStyleBackColor = true;
            // 
            // m_alarmInhibitCheck
            // 
            this.m_alarmInhibitCheck.AutoSize = true;
            this.m_alarmInhibitCheck.Location = new System.Drawing.Point(311, 19);
            this.m_alarmInhibitCheck.Name = "m_alarmInhibitCheck";
            this.m_alarmInhibitCheck.Size = new System.Drawing.Size(82, 17);
            this.m_alarmInhibitCheck.TabIndex = 6;
            this.m_alarmInhibitCheck.Text = "Alarm inhibit";
            this.m_alarmInhibitCheck.UseVisualStyleBackColor = true;
            // 
            // m_relay3Check
            // 
            this.m_relay3Check.AutoSize = true;
            this.m_relay3Check.Location = new System.Drawing.Point(210, 19);
            this.m_relay3Check.Name = "m_relay3Check";
            this.m_relay3Check.Size = new System.Drawing.Size(95, 17);
            this.m_relay3Check.TabIndex = 5;
            this.m_relay3Check.Text = "Relay 3 Active";
            this.m_relay3Check.UseVisualStyleBackColor = true;
            // 
            // m_relay4Check
            // 
            this.m_relay4Check.AutoSize = true;
            this.m_relay4Check.Location = new System.Drawing.Point(210, 42);
            this.m_relay4Check.Name = "m_relay4Check";
            this.m_relay4Check.Size = new System.Drawing.Size(95, 17);
            this.m_relay4Check.TabIndex = 4;
            this.m_relay4Check.Text = "Relay 4 Active";
            this.m_relay4Check.UseVisualStyleBackColor = true;
            // 
            // m_relay1Check
            // 
            this.m_relay1Check.AutoSize = true;
            this.m_relay1Check.Location = new System.Drawing.Point(109, 19);
            this.m_relay1Check.Name = "m_relay1Check";
            this.m_relay1Check.Size = new System.Drawing.Size(95, 17);
            this.m_relay1Check.TabIndex = 3;
            this.m_relay1Check.Text = "Relay 1 Active";
            this.m_relay1Check.UseVisualStyleBackColor = true;
            // 
            // m_relay2Check
            // 
            this.m_relay2Check.AutoSize = true;
            this.m_relay2Check.Location = new System.Drawing.Point(109, 42);
            this.m_relay2Check.Name = "m_relay2Check";
            this.m_relay2Check.Size = new System.Drawing.Size(95, 17);
            this.m_relay2Check.TabIndex = 2;
            this.m_relay2Check.Text = "Relay 2 Active";
            this.m_relay2Check.UseVisualStyleBackColor = true;
            // 
            // m_monitorSettlingCheck
            // 
            this.m_monitorSettlingCheck.AutoSize = true;
            this.m_monitorSettlingCheck.Location = new System.Drawing.Point(6, 42);
            this.m_monitorSettlingCheck.Name = "m_monitorSettlingCheck";
            this.m_monitorSettlingCheck.Size = new System.Drawing.Size(97, 17);
            this.m_monitorSettlingCheck.TabIndex = 1;
            this.m_monitorSettlingCheck.Text = "Monitor settling";
            this.m_monitorSettlingCheck.UseVisualStyleBackColor = true;
            // 
            // m_systemFailureCheck
            // 
            this.m_systemFailureCheck.AutoSize = true;
            this.m_systemFailureCheck.Location = new System.Drawing.Point(6, 19);
            this.m_systemFailureCheck.Name = "m_systemFailureCheck";
            this.m_systemFailureCheck.Size = new System.Drawing.Size(91, 17);
            this.m_systemFailureCheck.TabIndex = 0;
            this.m_systemFailureCheck.Text = "System failure";
            this.m_systemFailureCheck.UseVisualStyleBackColor = true;
            // 
            // m_SelfTestButton
            // 
            this.m_SelfTestButton.Anchor = (System.Windows.Forms.AnchorStyles.Top);
            this.m_SelfTestButton.Location = new System.Drawing.Point(230, 90);
            this.m_SelfTestButton.Name = "m_SelfTestButton";
            this.m_SelfTestButton.Size = new System.Drawing.Size(122, 25);
            this.m_SelfTestButton.TabIndex = 1;
            this.m_SelfTestButton.Text = "Start self test";
            this.m_SelfTestButton.UseVisualStyleBackColor = true;
            this.m_SelfTestButton.Click += new System.EventHandler(this.m_SelfTestButton_Click);
            // 
            // AlarmsDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(583, 126);
            this.Controls.Add(this.m_SelfTestButton);
            this.Controls.Add(groupBox1);
            this.Name = "AlarmsDialog";
            this.Text = "Alarms";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AlarmsDialog_FormClosing);
            this.Load += new System.EventHandler(this.AlarmsDialog_Load);
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Windows Forms requires a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            // Must run before the first window is created.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new AlarmsDialog());
        }
    }
}
