namespace Trend
{
    partial class TrendDialog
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_graphpanel = new ZedGraph.ZedGraphControl();
            this.m_startButton = new System.Windows.Forms.Button();
            this.m_graphList = new System.Windows.Forms.CheckedListBox();
            this.m_saveResultsCheck = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // m_graphpanel
            // 
            this.m_graphpanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_graphpanel.Location = new System.Drawing.Point(12, 17);
            this.m_graphpanel.Name = "m_graphpanel";
            this.m_graphpanel.ScrollGrace = 0D;
            this.m_graphpanel.ScrollMaxX = 0D;
            this.m_graphpanel.ScrollMaxY = 0D;
            this.m_graphpanel.ScrollMaxY2 = 0D;
            this.m_graphpanel.ScrollMinX = 0D;
            this.m_graphpanel.ScrollMinY = 0D;
            this.m_graphpanel.ScrollMinY2 = 0D;
            this.m_graphpanel.Size = new System.Drawing.Size(702, 474);
            this.m_graphpanel.TabIndex = 1;
            // 
            // m_startButton
            // 
            this.m_startButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_startButton.Location = new System.Drawing.Point(749, 357);
            this.m_startButton.Name = "m_startButton";
            this.m_startButton.Size = new System.Drawing.Size(102, 25);
            this.m_startButton.TabIndex = 2;
            this.m_startButton.Text = "Start";
            this.m_startButton.UseVisualStyleBackColor = true;
            this.m_startButton.Click += new System.EventHandler(this.m_startButton_Click);
            // 
            // m_graphList
            // 
            this.m_graphList.FormattingEnabled = true;
            this.m_graphList.Location = new System.Drawing.Point(725, 17);
            this.m_graphList.Name = "m_graphList";
            this.m_graphList.Size = new System.Drawing.Size(152, 334);
            this.m_graphList.TabIndex = 3;
            // 
            // m_saveResultsCheck
            // 
            this.m_saveResultsCheck.AutoSize = true;
            this.m_saveResultsCheck.Location = new System.Drawing.Point(749, 388);
            this.m_saveResultsCheck.Name = "m_saveResultsCheck";
            this.m_saveResultsCheck.Size = new System.Drawing.Size(112, 17);
            this.m_saveResultsCheck.TabIndex = 4;
            this.m_saveResultsCheck.Text = "Save results to file";
            this.m_saveResultsCheck.UseVisualStyleBackColor = true;
            // 
            // TrendDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(889, 503);
            this.Controls.Add(this.m_saveResultsCheck);
            this.Controls.Add(this.m_graphList);
            this.Controls.Add(this.m_startButton);
            this.Controls.Add(this.m_graphpanel);
            this.Name = "TrendDialog";
            this.Text = "Trend";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TrendDialog_FormClosing);
            this.Load += new System.EventHandler(this.TrendDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private ZedGraph.ZedGraphControl m_graphpanel;
        private System.Windows.Forms.Button m_startButton;
        private System.Windows.Forms.CheckedListBox m_graphList;
        private System.Windows.Forms.CheckBox m_saveResultsCheck;
    }
}
