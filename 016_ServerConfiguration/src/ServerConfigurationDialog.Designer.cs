namespace ServerConfiguration
{
    partial class ServerConfigurationDialog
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
            System.Windows.Forms.Panel buttonPanel;
            this.m_tree = new System.Windows.Forms.TreeView();
            this.m_panelHost = new System.Windows.Forms.Panel();
            this.m_okButton = new System.Windows.Forms.Button();
            this.m_cancelButton = new System.Windows.Forms.Button();
            this.m_generalPanel = new ServerConfiguration.GeneralPanel();
            this.m_monitorsPanel = new ServerConfiguration.MonitorsPanel();
            buttonPanel = new System.Windows.Forms.Panel();
            buttonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_tree
            // 
            this.m_tree.Dock = System.Windows.Forms.DockStyle.Left;
            this.m_tree.HideSelection = false;
            this.m_tree.Name = "m_tree";
            this.m_tree.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            new System.Windows.Forms.TreeNode("General"),
            new System.Windows.Forms.TreeNode("Monitors")});
            this.m_tree.Size = new System.Drawing.Size(150, 400);
            this.m_tree.TabIndex = 0;
            this.m_tree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.m_tree_AfterSelect);
            // 
            // m_panelHost
            // 
            this.m_panelHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_panelHost.Name = "m_panelHost";
            this.m_panelHost.TabIndex = 1;
            // 
            // m_okButton
            // 
            this.m_okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_okButton.Location = new System.Drawing.Point(308, 8);
            this.m_okButton.Name = "m_okButton";
            this.m_okButton.Size = new System.Drawing.Size(75, 23);
            this.m_okButton.TabIndex = 0;
            this.m_okButton.Text = "OK";
            this.m_okButton.Click += new System.EventHandler(this.m_okButton_Click);
            // 
            // m_cancelButton
            // 
            this.m_cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancelButton.Location = new System.Drawing.Point(389, 8);
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_cancelButton.Size = new System.Drawing.Size(75, 23);
            this.m_cancelButton.TabIndex = 1;
            this.m_cancelButton.Text = "Cancel";
            // 
            // buttonPanel
            // 
            buttonPanel.Controls.Add(this.m_okButton);
            buttonPanel.Controls.Add(this.m_cancelButton);
            buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            buttonPanel.Name = "buttonPanel";
            buttonPanel.Size = new System.Drawing.Size(474, 40);
            buttonPanel.TabIndex = 2;
            // 
            // ServerConfigurationDialog
            // 
            this.AcceptButton = this.m_okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_cancelButton;
            this.ClientSize = new System.Drawing.Size(474, 440);
            this.Controls.Add(this.m_panelHost);
            this.Controls.Add(this.m_tree);
            this.Controls.Add(buttonPanel);
            this.Name = "ServerConfigurationDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Server Configuration";
            buttonPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TreeView m_tree;
        private System.Windows.Forms.Panel m_panelHost;
        private System.Windows.Forms.Button m_okButton;
        private System.Windows.Forms.Button m_cancelButton;
        private ServerConfiguration.GeneralPanel m_generalPanel;
        private ServerConfiguration.MonitorsPanel m_monitorsPanel;
    }
}
