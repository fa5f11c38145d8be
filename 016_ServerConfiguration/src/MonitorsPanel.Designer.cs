namespace ServerConfiguration
{
    partial class MonitorsPanel
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private System.Windows.Forms.ComboBox m_communicationTypeCombo;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox m_ComProtocolCombo;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox m_baudRateCombo;
        private System.Windows.Forms.Label m_baudRateLabel;
        private System.Windows.Forms.ComboBox m_comPortCombo;
        private System.Windows.Forms.Label m_comPortLabel;
        private System.Windows.Forms.NumericUpDown m_monitorAddressNumber;
        private System.Windows.Forms.Label label5;
        internal System.Windows.Forms.GroupBox m_configgroup;
        private System.Windows.Forms.Button m_addButton;
        private System.Windows.Forms.Button m_RemoveButton;
        private System.Windows.Forms.TextBox m_tcpUrlText;
        private System.Windows.Forms.Label m_tcpLabel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.NumericUpDown m_responseTimeoutNumber;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.NumericUpDown m_retriesNumber;
        private System.Windows.Forms.TextBox m_forceCCWText;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox m_PasswordText;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox m_UsernameText;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox m_UsbMacText;
        private System.Windows.Forms.Label label8;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MonitorsPanel));
            this.m_configgroup = new System.Windows.Forms.GroupBox();
            this.m_forceCCWText = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.m_retriesNumber = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.m_responseTimeoutNumber = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.m_tcpUrlText = new System.Windows.Forms.TextBox();
            this.m_tcpLabel = new System.Windows.Forms.Label();
            this.m_monitorAddressNumber = new System.Windows.Forms.NumericUpDown();
            this.label5 = new System.Windows.Forms.Label();
            this.m_baudRateCombo = new System.Windows.Forms.ComboBox();
            this.m_baudRateLabel = new System.Windows.Forms.Label();
            this.m_comPortCombo = new System.Windows.Forms.ComboBox();
            this.m_comPortLabel = new System.Windows.Forms.Label();
            this.m_ComProtocolCombo = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.m_communicationTypeCombo = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.m_addButton = new System.Windows.Forms.Button();
            this.m_RemoveButton = new System.Windows.Forms.Button();
            this.m_UsbMacText = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.m_UsernameText = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.m_PasswordText = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.m_configgroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_retriesNumber)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_responseTimeoutNumber)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_monitorAddressNumber)).BeginInit();
            this.SuspendLayout();
            // 
            // m_configgroup
            // 
            this.m_configgroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_configgroup.Controls.Add(this.m_PasswordText);
            this.m_configgroup.Controls.Add(this.label10);
            this.m_configgroup.Controls.Add(this.m_UsernameText);
            this.m_configgroup.Controls.Add(this.label9);
            this.m_configgroup.Controls.Add(this.m_UsbMacText);
            this.m_configgroup.Controls.Add(this.label8);
            this.m_configgroup.Controls.Add(this.m_forceCCWText);
            this.m_configgroup.Controls.Add(this.label7);
            this.m_configgroup.Controls.Add(this.label6);
            this.m_configgroup.Controls.Add(this.m_retriesNumber);
            this.m_configgroup.Controls.Add(this.label4);
            this.m_configgroup.Controls.Add(this.m_responseTimeoutNumber);
            this.m_configgroup.Controls.Add(this.label3);
            this.m_configgroup.Controls.Add(this.m_tcpUrlText);
            this.m_configgroup.Controls.Add(this.m_tcpLabel);
            this.m_configgroup.Controls.Add(this.m_monitorAddressNumber);
            this.m_configgroup.Controls.Add(this.label5);
            this.m_configgroup.Controls.Add(this.m_baudRateCombo);
            this.m_configgroup.Controls.Add(this.m_baudRateLabel);
            this.m_configgroup.Controls.Add(this.m_comPortCombo);
            this.m_configgroup.Controls.Add(this.m_comPortLabel);
            this.m_configgroup.Controls.Add(this.m_ComProtocolCombo);
            this.m_configgroup.Controls.Add(this.label2);
            this.m_configgroup.Controls.Add(this.m_communicationTypeCombo);
            this.m_configgroup.Controls.Add(this.label1);
            this.m_configgroup.Location = new System.Drawing.Point(3, 3);
            this.m_configgroup.Name = "m_configgroup";
            this.m_configgroup.Size = new System.Drawing.Size(314, 344);
            this.m_configgroup.TabIndex = 2;
            this.m_configgroup.TabStop = false;
            this.m_configgroup.Text = "Monitor";
            // 
            // m_forceCCWText
            // 
            this.m_forceCCWText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_forceCCWText.Location = new System.Drawing.Point(114, 179);
            this.m_forceCCWText.Name = "m_forceCCWText";
            this.m_forceCCWText.Size = new System.Drawing.Size(58, 20);
            this.m_forceCCWText.TabIndex = 18;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(6, 182);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(62, 13);
            this.label7.TabIndex = 17;
            this.label7.Text = "Force CCW";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(6, 235);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(40, 13);
            this.label6.TabIndex = 16;
            this.label6.Text = "Retries";
            // 
            // m_retriesNumber
            // 
            this.m_retriesNumber.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.m_retriesNumber.Location = new System.Drawing.Point(114, 233);
            this.m_retriesNumber.Maximum = new decimal(new int[] {
            65000,
            0,
            0,
            0});
            this.m_retriesNumber.Name = "m_retriesNumber";
            this.m_retriesNumber.Size = new System.Drawing.Size(58, 20);
            this.m_retriesNumber.TabIndex = 15;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(178, 209);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(63, 13);
            this.label4.TabIndex = 14;
            this.label4.Text = "milliseconds";
            // 
            // m_responseTimeoutNumber
            // 
            this.m_responseTimeoutNumber.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.m_responseTimeoutNumber.Location = new System.Drawing.Point(114, 207);
            this.m_responseTimeoutNumber.Maximum = new decimal(new int[] {
            65000,
            0,
            0,
            0});
            this.m_responseTimeoutNumber.Name = "m_responseTimeoutNumber";
            this.m_responseTimeoutNumber.Size = new System.Drawing.Size(58, 20);
            this.m_responseTimeoutNumber.TabIndex = 13;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 209);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(92, 13);
            this.label3.TabIndex = 12;
            this.label3.Text = "Response timeout";
            // 
            // m_tcpUrlText
            // 
            this.m_tcpUrlText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_tcpUrlText.Location = new System.Drawing.Point(114, 153);
            this.m_tcpUrlText.Name = "m_tcpUrlText";
            this.m_tcpUrlText.Size = new System.Drawing.Size(184, 20);
            this.m_tcpUrlText.TabIndex = 11;
            // 
            // m_tcpLabel
            // 
            this.m_tcpLabel.AutoSize = true;
            this.m_tcpLabel.Location = new System.Drawing.Point(6, 156);
            this.m_tcpLabel.Name = "m_tcpLabel";
            this.m_tcpLabel.Size = new System.Drawing.Size(42, 13);
            this.m_tcpLabel.TabIndex = 10;
            this.m_tcpLabel.Text = "Tcp Url";
            // 
            // m_monitorAddressNumber
            // 
            this.m_monitorAddressNumber.Location = new System.Drawing.Point(114, 73);
            this.m_monitorAddressNumber.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.m_monitorAddressNumber.Name = "m_monitorAddressNumber";
            this.m_monitorAddressNumber.Size = new System.Drawing.Size(58, 20);
            this.m_monitorAddressNumber.TabIndex = 9;
            this.m_monitorAddressNumber.ValueChanged += new System.EventHandler(this.Number_ValueChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 75);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(83, 13);
            this.label5.TabIndex = 8;
            this.label5.Text = "Monitor Address";
            // 
            // m_baudRateCombo
            // 
            this.m_baudRateCombo.FormattingEnabled = true;
            this.m_baudRateCombo.Items.AddRange(new object[] {
            "1200",
            "2400",
            "4800",
            "9600",
            "14400",
            "19200",
            "38400",
            "57600",
            "115200"});
            this.m_baudRateCombo.Location = new System.Drawing.Point(114, 126);
            this.m_baudRateCombo.Name = "m_baudRateCombo";
            this.m_baudRateCombo.Size = new System.Drawing.Size(113, 21);
            this.m_baudRateCombo.TabIndex = 7;
            this.m_baudRateCombo.TextChanged += new System.EventHandler(this.Combo_TextChanged);
            // 
            // m_baudRateLabel
            // 
            this.m_baudRateLabel.AutoSize = true;
            this.m_baudRateLabel.Location = new System.Drawing.Point(6, 129);
            this.m_baudRateLabel.Name = "m_baudRateLabel";
            this.m_baudRateLabel.Size = new System.Drawing.Size(53, 13);
            this.m_baudRateLabel.TabIndex = 6;
            this.m_baudRateLabel.Text = "Baud rate";
            // 
            // m_comPortCombo
            // 
            this.m_comPortCombo.FormattingEnabled = true;
            this.m_comPortCombo.Items.AddRange(new object[] {
            "1026",
            "1028"});
            this.m_comPortCombo.Location = new System.Drawing.Point(114, 99);
            this.m_comPortCombo.Name = "m_comPortCombo";
            this.m_comPortCombo.Size = new System.Drawing.Size(113, 21);
            this.m_comPortCombo.TabIndex = 5;
            this.m_comPortCombo.TextChanged += new System.EventHandler(this.Combo_TextChanged);
            // 
            // m_comPortLabel
            // 
            this.m_comPortLabel.AutoSize = true;
            this.m_comPortLabel.Location = new System.Drawing.Point(6, 102);
            this.m_comPortLabel.Name = "m_comPortLabel";
            this.m_comPortLabel.Size = new System.Drawing.Size(49, 13);
            this.m_comPortLabel.TabIndex = 4;
            this.m_comPortLabel.Text = "Com port";
            // 
            // m_ComProtocolCombo
            // 
            this.m_ComProtocolCombo.FormattingEnabled = true;
            this.m_ComProtocolCombo.Location = new System.Drawing.Point(114, 46);
            this.m_ComProtocolCombo.Name = "m_ComProtocolCombo";
            this.m_ComProtocolCombo.Size = new System.Drawing.Size(113, 21);
            this.m_ComProtocolCombo.TabIndex = 3;
            this.m_ComProtocolCombo.TextChanged += new System.EventHandler(this.Combo_TextChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 49);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(46, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Protocol";
            // 
            // m_communicationTypeCombo
            // 
            this.m_communicationTypeCombo.FormattingEnabled = true;
            this.m_communicationTypeCombo.Location = new System.Drawing.Point(114, 19);
            this.m_communicationTypeCombo.Name = "m_communicationTypeCombo";
            this.m_communicationTypeCombo.Size = new System.Drawing.Size(113, 21);
            this.m_communicationTypeCombo.TabIndex = 1;
            this.m_communicationTypeCombo.SelectedIndexChanged += new System.EventHandler(this.m_communicationTypeCombo_SelectedIndexChanged);
            this.m_communicationTypeCombo.TextChanged += new System.EventHandler(this.Combo_TextChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(102, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Communication type";
            // 
            // m_addButton
            // 
            this.m_addButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_addButton.Image = ((System.Drawing.Image)(resources.GetObject("m_addButton.Image")));
            this.m_addButton.Location = new System.Drawing.Point(12, 353);
            this.m_addButton.Name = "m_addButton";
            this.m_addButton.Size = new System.Drawing.Size(116, 26);
            this.m_addButton.TabIndex = 3;
            this.m_addButton.Text = "Add new monitor";
            this.m_addButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.m_addButton.UseVisualStyleBackColor = true;
            this.m_addButton.Click += new System.EventHandler(this.m_addButton_Click);
            // 
            // m_RemoveButton
            // 
            this.m_RemoveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_RemoveButton.Enabled = false;
            this.m_RemoveButton.Image = ((System.Drawing.Image)(resources.GetObject("m_RemoveButton.Image")));
            this.m_RemoveButton.Location = new System.Drawing.Point(134, 353);
            this.m_RemoveButton.Name = "m_RemoveButton";
            this.m_RemoveButton.Size = new System.Drawing.Size(114, 26);
            this.m_RemoveButton.TabIndex = 4;
            this.m_RemoveButton.Text = "Remove monitor";
            this.m_RemoveButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.m_RemoveButton.UseVisualStyleBackColor = true;
            this.m_RemoveButton.Click += new System.EventHandler(this.m_RemoveButton_Click);
            // 
            // m_UsbMacText
            // 
            this.m_UsbMacText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_UsbMacText.Location = new System.Drawing.Point(114, 259);
            this.m_UsbMacText.Name = "m_UsbMacText";
            this.m_UsbMacText.Size = new System.Drawing.Size(113, 20);
            this.m_UsbMacText.TabIndex = 20;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(6, 262);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(47, 13);
            this.label8.TabIndex = 19;
            this.label8.Text = "UsbMac";
            // 
            // m_UsernameText
            // 
            this.m_UsernameText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_UsernameText.Location = new System.Drawing.Point(114, 285);
            this.m_UsernameText.Name = "m_UsernameText";
            this.m_UsernameText.Size = new System.Drawing.Size(113, 20);
            this.m_UsernameText.TabIndex = 22;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(6, 288);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(55, 13);
            this.label9.TabIndex = 21;
            this.label9.Text = "Username";
            // 
            // m_PasswordText
            // 
            this.m_PasswordText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_PasswordText.Location = new System.Drawing.Point(114, 311);
            this.m_PasswordText.Name = "m_PasswordText";
            this.m_PasswordText.Size = new System.Drawing.Size(113, 20);
            this.m_PasswordText.TabIndex = 24;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(6, 314);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(53, 13);
            this.label10.TabIndex = 23;
            this.label10.Text = "Password";
            // 
            // MonitorsPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_RemoveButton);
            this.Controls.Add(this.m_addButton);
            this.Controls.Add(this.m_configgroup);
            this.Name = "MonitorsPanel";
            this.Size = new System.Drawing.Size(320, 394);
            this.m_configgroup.ResumeLayout(false);
            this.m_configgroup.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_retriesNumber)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_responseTimeoutNumber)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_monitorAddressNumber)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
