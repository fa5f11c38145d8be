namespace ServerConfiguration
{
    partial class GeneralPanel
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.GroupBox groupBox2;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GeneralPanel));
            this.m_portText = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.m_nameText = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.m_serverstatusGroup = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.m_stopButton = new System.Windows.Forms.RadioButton();
            this.m_startButton = new System.Windows.Forms.RadioButton();
            groupBox2 = new System.Windows.Forms.GroupBox();
            this.m_serverstatusGroup.SuspendLayout();
            groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_portText
            // 
            this.m_portText.Location = new System.Drawing.Point(47, 45);
            this.m_portText.Name = "m_portText";
            this.m_portText.Size = new System.Drawing.Size(56, 20);
            this.m_portText.TabIndex = 3;
            this.m_portText.TextChanged += new System.EventHandler(this.m_Text_TextChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(26, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Port";
            // 
            // m_nameText
            // 
            this.m_nameText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_nameText.Location = new System.Drawing.Point(47, 19);
            this.m_nameText.Name = "m_nameText";
            this.m_nameText.Size = new System.Drawing.Size(261, 20);
            this.m_nameText.TabIndex = 1;
            this.m_nameText.TextChanged += new System.EventHandler(this.m_Text_TextChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(35, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Name";
            // 
            // m_serverstatusGroup
            // 
            this.m_serverstatusGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_serverstatusGroup.Controls.Add(this.label3);
            this.m_serverstatusGroup.Controls.Add(this.m_stopButton);
            this.m_serverstatusGroup.Controls.Add(this.m_startButton);
            this.m_serverstatusGroup.Location = new System.Drawing.Point(3, 3);
            this.m_serverstatusGroup.Name = "m_serverstatusGroup";
            this.m_serverstatusGroup.Size = new System.Drawing.Size(314, 62);
            this.m_serverstatusGroup.TabIndex = 0;
            this.m_serverstatusGroup.TabStop = false;
            this.m_serverstatusGroup.Text = "Server status";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 24);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(43, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "Service";
            // 
            // m_stopButton
            // 
            this.m_stopButton.Appearance = System.Windows.Forms.Appearance.Button;
            this.m_stopButton.AutoSize = true;
            this.m_stopButton.Image = ((System.Drawing.Image)(resources.GetObject("m_stopButton.Image")));
            this.m_stopButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_stopButton.Location = new System.Drawing.Point(159, 19);
            this.m_stopButton.Name = "m_stopButton";
            this.m_stopButton.Size = new System.Drawing.Size(55, 23);
            this.m_stopButton.TabIndex = 2;
            this.m_stopButton.TabStop = true;
            this.m_stopButton.Text = "Stop";
            this.m_stopButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.m_stopButton.UseVisualStyleBackColor = true;
            this.m_stopButton.CheckedChanged += new System.EventHandler(this.Button_CheckedChanged);
            // 
            // m_startButton
            // 
            this.m_startButton.Appearance = System.Windows.Forms.Appearance.Button;
            this.m_startButton.AutoSize = true;
            this.m_startButton.Image = ((System.Drawing.Image)(resources.GetObject("m_startButton.Image")));
            this.m_startButton.Location = new System.Drawing.Point(98, 19);
            this.m_startButton.Name = "m_startButton";
            this.m_startButton.Size = new System.Drawing.Size(55, 23);
            this.m_startButton.TabIndex = 1;
            this.m_startButton.TabStop = true;
            this.m_startButton.Text = "Start";
            this.m_startButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.m_startButton.UseVisualStyleBackColor = true;
            this.m_startButton.CheckedChanged += new System.EventHandler(this.Button_CheckedChanged);
            // 
            // groupBox2
            // 
            groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            groupBox2.Controls.Add(this.m_portText);
            groupBox2.Controls.Add(this.label2);
            groupBox2.Controls.Add(this.m_nameText);
            groupBox2.Controls.Add(this.label1);
            groupBox2.Location = new System.Drawing.Point(3, 71);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new System.Drawing.Size(314, 82);
            groupBox2.TabIndex = 1;
            groupBox2.TabStop = false;
            groupBox2.Text = "Server setup";
            // 
            // GeneralPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(groupBox2);
            this.Controls.Add(this.m_serverstatusGroup);
            this.Name = "GeneralPanel";
            this.Size = new System.Drawing.Size(320, 306);
            this.m_serverstatusGroup.ResumeLayout(false);
            this.m_serverstatusGroup.PerformLayout();
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TextBox m_portText;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox m_nameText;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.RadioButton m_stopButton;
        private System.Windows.Forms.RadioButton m_startButton;
        private System.Windows.Forms.GroupBox m_serverstatusGroup;
    }
}
