namespace ProfinetFirmware
{
    partial class Main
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
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea1 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            System.Windows.Forms.DataVisualization.Charting.Series series1 = new System.Windows.Forms.DataVisualization.Charting.Series();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Main));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.label8 = new System.Windows.Forms.Label();
            this.m_InterfaceIPCombo = new System.Windows.Forms.ComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_ResetButton = new System.Windows.Forms.Button();
            this.m_EditButton = new System.Windows.Forms.Button();
            this.m_SearchButton = new System.Windows.Forms.Button();
            this.m_list = new System.Windows.Forms.ListView();
            this.columnHeader3 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader1 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader2 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.m_FlashSelectedDeviceButton = new System.Windows.Forms.Button();
            this.m_FirmwarePathBasicText = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.m_FirmwarePathBasicButton = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.m_EraseDeviceButton = new System.Windows.Forms.Button();
            this.m_COMCombo = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.m_SerialText = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.m_Mac3Text = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.m_Mac2Text = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.m_Mac1Text = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.m_FlashFirmwareAdvancedButton = new System.Windows.Forms.Button();
            this.m_FirmwarePathAdvancedText = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.m_FirmwarePathAdvancedButton = new System.Windows.Forms.Button();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.m_DRAVAVANSequenceLeapLabel = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.m_StartCyclicOutputCheck = new System.Windows.Forms.CheckBox();
            this.m_GSDMLFilePathButton = new System.Windows.Forms.Button();
            this.m_GSDMLPathText = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.m_IODataState = new System.Windows.Forms.StateIndicator();
            this.label9 = new System.Windows.Forms.Label();
            this.m_CycleIntervalCombo = new System.Windows.Forms.ComboBox();
            this.m_DisconnectIOButton = new System.Windows.Forms.Button();
            this.m_ConnectIOButton = new System.Windows.Forms.Button();
            this.m_FlashLEDsButton = new System.Windows.Forms.Button();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.m_InputGrid = new System.Windows.Forms.PropertyGrid();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.m_OutputGrid = new System.Windows.Forms.PropertyGrid();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.AutoCheck = new System.Windows.Forms.CheckBox();
            this.label16 = new System.Windows.Forms.Label();
            this.XMaxValue = new System.Windows.Forms.NumericUpDown();
            this.label17 = new System.Windows.Forms.Label();
            this.XMinValue = new System.Windows.Forms.NumericUpDown();
            this.label15 = new System.Windows.Forms.Label();
            this.YMaxValue = new System.Windows.Forms.NumericUpDown();
            this.label14 = new System.Windows.Forms.Label();
            this.YMinValue = new System.Windows.Forms.NumericUpDown();
            this.label13 = new System.Windows.Forms.Label();
            this.m_StreamChart = new System.Windows.Forms.DataVisualization.Charting.Chart();
            this.LogFieldCombo = new System.Windows.Forms.ComboBox();
            this.m_delayedStart = new System.Windows.Forms.Timer(this.components);
            this.m_IOTimer = new System.Windows.Forms.Timer(this.components);
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.groupBox5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_IODataState)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.tabPage4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.XMaxValue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.XMinValue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.YMaxValue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.YMinValue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_StreamChart)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Controls.Add(this.tabPage4);
            this.tabControl1.Location = new System.Drawing.Point(12, 12);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(528, 420);
            this.tabControl1.TabIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.groupBox4);
            this.tabPage1.Controls.Add(this.groupBox1);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(520, 394);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Search";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.label8);
            this.groupBox4.Controls.Add(this.m_InterfaceIPCombo);
            this.groupBox4.Location = new System.Drawing.Point(6, 6);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(383, 58);
            this.groupBox4.TabIndex = 5;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Network interface";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(13, 22);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(109, 13);
            this.label8.TabIndex = 1;
            this.label8.Text = "Interface IP (local IP):";
            // 
            // m_InterfaceIPCombo
            // 
            this.m_InterfaceIPCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_InterfaceIPCombo.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::ProfinetFirmware.Properties.Settings.Default, "LocalIP", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.m_InterfaceIPCombo.FormattingEnabled = true;
            this.m_InterfaceIPCombo.Location = new System.Drawing.Point(128, 19);
            this.m_InterfaceIPCombo.Name = "m_InterfaceIPCombo";
            this.m_InterfaceIPCombo.Size = new System.Drawing.Size(249, 21);
            this.m_InterfaceIPCombo.TabIndex = 0;
            this.m_InterfaceIPCombo.Text = global::ProfinetFirmware.Properties.Settings.Default.LocalIP;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.m_ResetButton);
            this.groupBox1.Controls.Add(this.m_EditButton);
            this.groupBox1.Controls.Add(this.m_SearchButton);
            this.groupBox1.Controls.Add(this.m_list);
            this.groupBox1.Location = new System.Drawing.Point(6, 70);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(508, 318);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Device list";
            // 
            // m_ResetButton
            // 
            this.m_ResetButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_ResetButton.Image = global::ProfinetFirmware.Properties.Resources.bomb;
            this.m_ResetButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_ResetButton.Location = new System.Drawing.Point(265, 289);
            this.m_ResetButton.Name = "m_ResetButton";
            this.m_ResetButton.Size = new System.Drawing.Size(75, 23);
            this.m_ResetButton.TabIndex = 3;
            this.m_ResetButton.Text = "Reset";
            this.m_ResetButton.UseVisualStyleBackColor = true;
            this.m_ResetButton.Click += new System.EventHandler(this.m_ResetButton_Click);
            // 
            // m_EditButton
            // 
            this.m_EditButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_EditButton.Image = global::ProfinetFirmware.Properties.Resources.application_edit;
            this.m_EditButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_EditButton.Location = new System.Drawing.Point(346, 289);
            this.m_EditButton.Name = "m_EditButton";
            this.m_EditButton.Size = new System.Drawing.Size(75, 23);
            this.m_EditButton.TabIndex = 2;
            this.m_EditButton.Text = "Edit";
            this.m_EditButton.UseVisualStyleBackColor = true;
            this.m_EditButton.Click += new System.EventHandler(this.m_EditButton_Click);
            // 
            // m_SearchButton
            // 
            this.m_SearchButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_SearchButton.Image = global::ProfinetFirmware.Properties.Resources.magnifier;
            this.m_SearchButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_SearchButton.Location = new System.Drawing.Point(427, 289);
            this.m_SearchButton.Name = "m_SearchButton";
            this.m_SearchButton.Size = new System.Drawing.Size(75, 23);
            this.m_SearchButton.TabIndex = 1;
            this.m_SearchButton.Text = "Search";
            this.m_SearchButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.m_SearchButton.UseVisualStyleBackColor = true;
            this.m_SearchButton.Click += new System.EventHandler(this.m_SearchButton_Click);
            // 
            // m_list
            // 
            this.m_list.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_list.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader3,
            this.columnHeader1,
            this.columnHeader2});
            this.m_list.FullRowSelect = true;
            this.m_list.GridLines = true;
            this.m_list.Location = new System.Drawing.Point(6, 19);
            this.m_list.Name = "m_list";
            this.m_list.Size = new System.Drawing.Size(496, 263);
            this.m_list.TabIndex = 0;
            this.m_list.UseCompatibleStateImageBehavior = false;
            this.m_list.View = System.Windows.Forms.View.Details;
            this.m_list.DoubleClick += new System.EventHandler(this.m_list_DoubleClick);
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Mac";
            this.columnHeader3.Width = 100;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "IP";
            this.columnHeader1.Width = 100;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Name";
            this.columnHeader2.Width = 150;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.groupBox2);
            this.tabPage2.Controls.Add(this.groupBox3);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(520, 394);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Firmware";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.m_FlashSelectedDeviceButton);
            this.groupBox2.Controls.Add(this.m_FirmwarePathBasicText);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.m_FirmwarePathBasicButton);
            this.groupBox2.Location = new System.Drawing.Point(3, 6);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(508, 82);
            this.groupBox2.TabIndex = 4;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Flash selected device";
            // 
            // m_FlashSelectedDeviceButton
            // 
            this.m_FlashSelectedDeviceButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.m_FlashSelectedDeviceButton.Image = global::ProfinetFirmware.Properties.Resources.basket_put;
            this.m_FlashSelectedDeviceButton.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.m_FlashSelectedDeviceButton.Location = new System.Drawing.Point(202, 45);
            this.m_FlashSelectedDeviceButton.Name = "m_FlashSelectedDeviceButton";
            this.m_FlashSelectedDeviceButton.Size = new System.Drawing.Size(104, 23);
            this.m_FlashSelectedDeviceButton.TabIndex = 3;
            this.m_FlashSelectedDeviceButton.Text = "Flash selected device";
            this.m_FlashSelectedDeviceButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.m_FlashSelectedDeviceButton.UseVisualStyleBackColor = true;
            this.m_FlashSelectedDeviceButton.Click += new System.EventHandler(this.m_FlashSelectedDeviceButton_Click);
            // 
            // m_FirmwarePathBasicText
            // 
            this.m_FirmwarePathBasicText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_FirmwarePathBasicText.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::ProfinetFirmware.Properties.Settings.Default, "FirmwarePath", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.m_FirmwarePathBasicText.Location = new System.Drawing.Point(92, 19);
            this.m_FirmwarePathBasicText.Name = "m_FirmwarePathBasicText";
            this.m_FirmwarePathBasicText.Size = new System.Drawing.Size(370, 20);
            this.m_FirmwarePathBasicText.TabIndex = 1;
            this.m_FirmwarePathBasicText.Text = global::ProfinetFirmware.Properties.Settings.Default.FirmwarePath;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(73, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Firmware path";
            // 
            // m_FirmwarePathBasicButton
            // 
            this.m_FirmwarePathBasicButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_FirmwarePathBasicButton.Location = new System.Drawing.Point(468, 19);
            this.m_FirmwarePathBasicButton.Name = "m_FirmwarePathBasicButton";
            this.m_FirmwarePathBasicButton.Size = new System.Drawing.Size(21, 21);
            this.m_FirmwarePathBasicButton.TabIndex = 2;
            this.m_FirmwarePathBasicButton.Text = "...";
            this.m_FirmwarePathBasicButton.UseVisualStyleBackColor = true;
            this.m_FirmwarePathBasicButton.Click += new System.EventHandler(this.m_FirmwarePathBasicButton_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox3.Controls.Add(this.m_EraseDeviceButton);
            this.groupBox3.Controls.Add(this.m_COMCombo);
            this.groupBox3.Controls.Add(this.label7);
            this.groupBox3.Controls.Add(this.m_SerialText);
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.Controls.Add(this.m_Mac3Text);
            this.groupBox3.Controls.Add(this.label5);
            this.groupBox3.Controls.Add(this.m_Mac2Text);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Controls.Add(this.m_Mac1Text);
            this.groupBox3.Controls.Add(this.label3);
            this.groupBox3.Controls.Add(this.m_FlashFirmwareAdvancedButton);
            this.groupBox3.Controls.Add(this.m_FirmwarePathAdvancedText);
            this.groupBox3.Controls.Add(this.label2);
            this.groupBox3.Controls.Add(this.m_FirmwarePathAdvancedButton);
            this.groupBox3.Location = new System.Drawing.Point(3, 94);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(508, 209);
            this.groupBox3.TabIndex = 5;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Flash virgin device";
            // 
            // m_EraseDeviceButton
            // 
            this.m_EraseDeviceButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_EraseDeviceButton.Location = new System.Drawing.Point(332, 180);
            this.m_EraseDeviceButton.Name = "m_EraseDeviceButton";
            this.m_EraseDeviceButton.Size = new System.Drawing.Size(82, 23);
            this.m_EraseDeviceButton.TabIndex = 14;
            this.m_EraseDeviceButton.Text = "Erase device";
            this.m_EraseDeviceButton.UseVisualStyleBackColor = true;
            this.m_EraseDeviceButton.Click += new System.EventHandler(this.m_EraseDeviceButton_Click);
            // 
            // m_COMCombo
            // 
            this.m_COMCombo.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::ProfinetFirmware.Properties.Settings.Default, "COMPort", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.m_COMCombo.FormattingEnabled = true;
            this.m_COMCombo.Location = new System.Drawing.Point(94, 19);
            this.m_COMCombo.Name = "m_COMCombo";
            this.m_COMCombo.Size = new System.Drawing.Size(121, 21);
            this.m_COMCombo.TabIndex = 13;
            this.m_COMCombo.Text = global::ProfinetFirmware.Properties.Settings.Default.COMPort;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(36, 22);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(52, 13);
            this.label7.TabIndex = 12;
            this.label7.Text = "COM port";
            // 
            // m_SerialText
            // 
            this.m_SerialText.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::ProfinetFirmware.Properties.Settings.Default, "Serial", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.m_SerialText.Location = new System.Drawing.Point(94, 150);
            this.m_SerialText.Name = "m_SerialText";
            this.m_SerialText.Size = new System.Drawing.Size(122, 20);
            this.m_SerialText.TabIndex = 11;
            this.m_SerialText.Text = global::ProfinetFirmware.Properties.Settings.Default.Serial;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(55, 153);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(33, 13);
            this.label6.TabIndex = 10;
            this.label6.Text = "Serial";
            // 
            // m_Mac3Text
            // 
            this.m_Mac3Text.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::ProfinetFirmware.Properties.Settings.Default, "Mac3", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.m_Mac3Text.Location = new System.Drawing.Point(94, 124);
            this.m_Mac3Text.Name = "m_Mac3Text";
            this.m_Mac3Text.Size = new System.Drawing.Size(122, 20);
            this.m_Mac3Text.TabIndex = 9;
            this.m_Mac3Text.Text = global::ProfinetFirmware.Properties.Settings.Default.Mac3;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(54, 127);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(34, 13);
            this.label5.TabIndex = 8;
            this.label5.Text = "Mac3";
            // 
            // m_Mac2Text
            // 
            this.m_Mac2Text.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::ProfinetFirmware.Properties.Settings.Default, "Mac2", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.m_Mac2Text.Location = new System.Drawing.Point(94, 98);
            this.m_Mac2Text.Name = "m_Mac2Text";
            this.m_Mac2Text.Size = new System.Drawing.Size(122, 20);
            this.m_Mac2Text.TabIndex = 7;
            this.m_Mac2Text.Text = global::ProfinetFirmware.Properties.Settings.Default.Mac2;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(54, 101);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(34, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "Mac2";
            // 
            // m_Mac1Text
            // 
            this.m_Mac1Text.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::ProfinetFirmware.Properties.Settings.Default, "Mac1", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.m_Mac1Text.Location = new System.Drawing.Point(94, 72);
            this.m_Mac1Text.Name = "m_Mac1Text";
            this.m_Mac1Text.Size = new System.Drawing.Size(122, 20);
            this.m_Mac1Text.TabIndex = 5;
            this.m_Mac1Text.Text = global::ProfinetFirmware.Properties.Settings.Default.Mac1;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(54, 75);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(34, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Mac1";
            // 
            // m_FlashFirmwareAdvancedButton
            // 
            this.m_FlashFirmwareAdvancedButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_FlashFirmwareAdvancedButton.Location = new System.Drawing.Point(420, 180);
            this.m_FlashFirmwareAdvancedButton.Name = "m_FlashFirmwareAdvancedButton";
            this.m_FlashFirmwareAdvancedButton.Size = new System.Drawing.Size(82, 23);
            this.m_FlashFirmwareAdvancedButton.TabIndex = 3;
            this.m_FlashFirmwareAdvancedButton.Text = "Flash device";
            this.m_FlashFirmwareAdvancedButton.UseVisualStyleBackColor = true;
            this.m_FlashFirmwareAdvancedButton.Click += new System.EventHandler(this.m_FlashFirmwareAdvancedButton_Click);
            // 
            // m_FirmwarePathAdvancedText
            // 
            this.m_FirmwarePathAdvancedText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_FirmwarePathAdvancedText.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::ProfinetFirmware.Properties.Settings.Default, "FirmwarePath", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.m_FirmwarePathAdvancedText.Location = new System.Drawing.Point(94, 46);
            this.m_FirmwarePathAdvancedText.Name = "m_FirmwarePathAdvancedText";
            this.m_FirmwarePathAdvancedText.Size = new System.Drawing.Size(370, 20);
            this.m_FirmwarePathAdvancedText.TabIndex = 1;
            this.m_FirmwarePathAdvancedText.Text = global::ProfinetFirmware.Properties.Settings.Default.FirmwarePath;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(15, 49);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(73, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Firmware path";
            // 
            // m_FirmwarePathAdvancedButton
            // 
            this.m_FirmwarePathAdvancedButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_FirmwarePathAdvancedButton.Location = new System.Drawing.Point(470, 46);
            this.m_FirmwarePathAdvancedButton.Name = "m_FirmwarePathAdvancedButton";
            this.m_FirmwarePathAdvancedButton.Size = new System.Drawing.Size(21, 21);
            this.m_FirmwarePathAdvancedButton.TabIndex = 2;
            this.m_FirmwarePathAdvancedButton.Text = "...";
            this.m_FirmwarePathAdvancedButton.UseVisualStyleBackColor = true;
            this.m_FirmwarePathAdvancedButton.Click += new System.EventHandler(this.m_FirmwarePathAdvancedButton_Click);
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.groupBox5);
            this.tabPage3.Controls.Add(this.splitContainer1);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(520, 394);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Test";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // groupBox5
            // 
            this.groupBox5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox5.Controls.Add(this.m_DRAVAVANSequenceLeapLabel);
            this.groupBox5.Controls.Add(this.label12);
            this.groupBox5.Controls.Add(this.m_StartCyclicOutputCheck);
            this.groupBox5.Controls.Add(this.m_GSDMLFilePathButton);
            this.groupBox5.Controls.Add(this.m_GSDMLPathText);
            this.groupBox5.Controls.Add(this.label11);
            this.groupBox5.Controls.Add(this.label10);
            this.groupBox5.Controls.Add(this.m_IODataState);
            this.groupBox5.Controls.Add(this.label9);
            this.groupBox5.Controls.Add(this.m_CycleIntervalCombo);
            this.groupBox5.Controls.Add(this.m_DisconnectIOButton);
            this.groupBox5.Controls.Add(this.m_ConnectIOButton);
            this.groupBox5.Controls.Add(this.m_FlashLEDsButton);
            this.groupBox5.Location = new System.Drawing.Point(6, 272);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(508, 116);
            this.groupBox5.TabIndex = 7;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Test";
            // 
            // m_DRAVAVANSequenceLeapLabel
            // 
            this.m_DRAVAVANSequenceLeapLabel.AutoSize = true;
            this.m_DRAVAVANSequenceLeapLabel.Location = new System.Drawing.Point(32, 81);
            this.m_DRAVAVANSequenceLeapLabel.Name = "m_DRAVAVANSequenceLeapLabel";
            this.m_DRAVAVANSequenceLeapLabel.Size = new System.Drawing.Size(13, 13);
            this.m_DRAVAVANSequenceLeapLabel.TabIndex = 12;
            this.m_DRAVAVANSequenceLeapLabel.Text = "0";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(6, 54);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(74, 13);
            this.label12.TabIndex = 11;
            this.label12.Text = "DRAVAVAN Seq leap";
            // 
            // m_StartCyclicOutputCheck
            // 
            this.m_StartCyclicOutputCheck.AutoSize = true;
            this.m_StartCyclicOutputCheck.Checked = true;
            this.m_StartCyclicOutputCheck.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_StartCyclicOutputCheck.Location = new System.Drawing.Point(76, 80);
            this.m_StartCyclicOutputCheck.Name = "m_StartCyclicOutputCheck";
            this.m_StartCyclicOutputCheck.Size = new System.Drawing.Size(81, 17);
            this.m_StartCyclicOutputCheck.TabIndex = 10;
            this.m_StartCyclicOutputCheck.Text = "Start output";
            this.m_StartCyclicOutputCheck.UseVisualStyleBackColor = true;
            // 
            // m_GSDMLFilePathButton
            // 
            this.m_GSDMLFilePathButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_GSDMLFilePathButton.Location = new System.Drawing.Point(463, 22);
            this.m_GSDMLFilePathButton.Name = "m_GSDMLFilePathButton";
            this.m_GSDMLFilePathButton.Size = new System.Drawing.Size(21, 21);
            this.m_GSDMLFilePathButton.TabIndex = 9;
            this.m_GSDMLFilePathButton.Text = "...";
            this.m_GSDMLFilePathButton.UseVisualStyleBackColor = true;
            this.m_GSDMLFilePathButton.Click += new System.EventHandler(this.m_GSDMLFilePathButton_Click);
            // 
            // m_GSDMLPathText
            // 
            this.m_GSDMLPathText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_GSDMLPathText.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::ProfinetFirmware.Properties.Settings.Default, "GSDMLPath", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.m_GSDMLPathText.Location = new System.Drawing.Point(73, 23);
            this.m_GSDMLPathText.Name = "m_GSDMLPathText";
            this.m_GSDMLPathText.Size = new System.Drawing.Size(384, 20);
            this.m_GSDMLPathText.TabIndex = 8;
            this.m_GSDMLPathText.Text = global::ProfinetFirmware.Properties.Settings.Default.GSDMLPath;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(6, 26);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(61, 13);
            this.label11.TabIndex = 7;
            this.label11.Text = "GSDML file";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(162, 81);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(44, 13);
            this.label10.TabIndex = 6;
            this.label10.Text = "IO Data";
            // 
            // m_IODataState
            // 
            this.m_IODataState.Image = ((System.Drawing.Image)(resources.GetObject("m_IODataState.Image")));
            this.m_IODataState.Location = new System.Drawing.Point(212, 81);
            this.m_IODataState.Name = "m_IODataState";
            this.m_IODataState.Size = new System.Drawing.Size(16, 16);
            this.m_IODataState.State = System.Windows.Forms.StateIndicator.States.Gray;
            this.m_IODataState.TabIndex = 5;
            this.m_IODataState.TabStop = false;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(233, 81);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(92, 13);
            this.label9.TabIndex = 4;
            this.label9.Text = "Cycle interval (ms)";
            // 
            // m_CycleIntervalCombo
            // 
            this.m_CycleIntervalCombo.FormattingEnabled = true;
            this.m_CycleIntervalCombo.Items.AddRange(new object[] {
            "1",
            "2",
            "4",
            "8",
            "16",
            "32",
            "64",
            "128",
            "256",
            "512"});
            this.m_CycleIntervalCombo.Location = new System.Drawing.Point(331, 78);
            this.m_CycleIntervalCombo.Name = "m_CycleIntervalCombo";
            this.m_CycleIntervalCombo.Size = new System.Drawing.Size(45, 21);
            this.m_CycleIntervalCombo.TabIndex = 3;
            this.m_CycleIntervalCombo.Text = "16";
            // 
            // m_DisconnectIOButton
            // 
            this.m_DisconnectIOButton.Image = global::ProfinetFirmware.Properties.Resources.control_stop;
            this.m_DisconnectIOButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_DisconnectIOButton.Location = new System.Drawing.Point(285, 49);
            this.m_DisconnectIOButton.Name = "m_DisconnectIOButton";
            this.m_DisconnectIOButton.Size = new System.Drawing.Size(91, 23);
            this.m_DisconnectIOButton.TabIndex = 2;
            this.m_DisconnectIOButton.Text = "Disconnect";
            this.m_DisconnectIOButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.m_DisconnectIOButton.UseVisualStyleBackColor = true;
            this.m_DisconnectIOButton.Click += new System.EventHandler(this.m_DisconnectIOButton_Click);
            // 
            // m_ConnectIOButton
            // 
            this.m_ConnectIOButton.Image = global::ProfinetFirmware.Properties.Resources.control_play;
            this.m_ConnectIOButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_ConnectIOButton.Location = new System.Drawing.Point(188, 49);
            this.m_ConnectIOButton.Name = "m_ConnectIOButton";
            this.m_ConnectIOButton.Size = new System.Drawing.Size(91, 23);
            this.m_ConnectIOButton.TabIndex = 1;
            this.m_ConnectIOButton.Text = "Connect IO";
            this.m_ConnectIOButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.m_ConnectIOButton.UseVisualStyleBackColor = true;
            this.m_ConnectIOButton.Click += new System.EventHandler(this.m_ConnectIOButton_Click);
            // 
            // m_FlashLEDsButton
            // 
            this.m_FlashLEDsButton.Image = global::ProfinetFirmware.Properties.Resources.lightbulb;
            this.m_FlashLEDsButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_FlashLEDsButton.Location = new System.Drawing.Point(91, 49);
            this.m_FlashLEDsButton.Name = "m_FlashLEDsButton";
            this.m_FlashLEDsButton.Size = new System.Drawing.Size(91, 23);
            this.m_FlashLEDsButton.TabIndex = 0;
            this.m_FlashLEDsButton.Text = "Flash LEDs";
            this.m_FlashLEDsButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.m_FlashLEDsButton.UseVisualStyleBackColor = true;
            this.m_FlashLEDsButton.Click += new System.EventHandler(this.m_FlashLEDsButton_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.groupBox6);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.groupBox7);
            this.splitContainer1.Size = new System.Drawing.Size(519, 270);
            this.splitContainer1.SplitterDistance = 248;
            this.splitContainer1.TabIndex = 10;
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.m_InputGrid);
            this.groupBox6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox6.Location = new System.Drawing.Point(0, 0);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(248, 270);
            this.groupBox6.TabIndex = 8;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Input";
            // 
            // m_InputGrid
            // 
            this.m_InputGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_InputGrid.CategoryForeColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.m_InputGrid.Location = new System.Drawing.Point(9, 19);
            this.m_InputGrid.Name = "m_InputGrid";
            this.m_InputGrid.PropertySort = System.Windows.Forms.PropertySort.NoSort;
            this.m_InputGrid.Size = new System.Drawing.Size(233, 245);
            this.m_InputGrid.TabIndex = 0;
            this.m_InputGrid.ToolbarVisible = false;
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.m_OutputGrid);
            this.groupBox7.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox7.Location = new System.Drawing.Point(0, 0);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new System.Drawing.Size(267, 270);
            this.groupBox7.TabIndex = 9;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = "Output";
            // 
            // m_OutputGrid
            // 
            this.m_OutputGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_OutputGrid.CategoryForeColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.m_OutputGrid.Location = new System.Drawing.Point(6, 19);
            this.m_OutputGrid.Name = "m_OutputGrid";
            this.m_OutputGrid.PropertySort = System.Windows.Forms.PropertySort.NoSort;
            this.m_OutputGrid.Size = new System.Drawing.Size(252, 245);
            this.m_OutputGrid.TabIndex = 1;
            this.m_OutputGrid.ToolbarVisible = false;
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.AutoCheck);
            this.tabPage4.Controls.Add(this.label16);
            this.tabPage4.Controls.Add(this.XMaxValue);
            this.tabPage4.Controls.Add(this.label17);
            this.tabPage4.Controls.Add(this.XMinValue);
            this.tabPage4.Controls.Add(this.label15);
            this.tabPage4.Controls.Add(this.YMaxValue);
            this.tabPage4.Controls.Add(this.label14);
            this.tabPage4.Controls.Add(this.YMinValue);
            this.tabPage4.Controls.Add(this.label13);
            this.tabPage4.Controls.Add(this.m_StreamChart);
            this.tabPage4.Controls.Add(this.LogFieldCombo);
            this.tabPage4.Location = new System.Drawing.Point(4, 22);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Size = new System.Drawing.Size(520, 394);
            this.tabPage4.TabIndex = 3;
            this.tabPage4.Text = "Stream";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // AutoCheck
            // 
            this.AutoCheck.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.AutoCheck.AutoSize = true;
            this.AutoCheck.Checked = true;
            this.AutoCheck.CheckState = System.Windows.Forms.CheckState.Checked;
            this.AutoCheck.Location = new System.Drawing.Point(255, 338);
            this.AutoCheck.Name = "AutoCheck";
            this.AutoCheck.Size = new System.Drawing.Size(48, 17);
            this.AutoCheck.TabIndex = 27;
            this.AutoCheck.Text = "Auto";
            this.AutoCheck.UseVisualStyleBackColor = true;
            // 
            // label16
            // 
            this.label16.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(412, 339);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(36, 13);
            this.label16.TabIndex = 26;
            this.label16.Text = "X-max";
            // 
            // XMaxValue
            // 
            this.XMaxValue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.XMaxValue.DecimalPlaces = 1;
            this.XMaxValue.Location = new System.Drawing.Point(451, 337);
            this.XMaxValue.Maximum = new decimal(new int[] {
            1215752191,
            23,
            0,
            0});
            this.XMaxValue.Minimum = new decimal(new int[] {
            1215752191,
            23,
            0,
            -2147483648});
            this.XMaxValue.Name = "XMaxValue";
            this.XMaxValue.Size = new System.Drawing.Size(58, 20);
            this.XMaxValue.TabIndex = 25;
            this.XMaxValue.ValueChanged += new System.EventHandler(this.XMaxValue_ValueChanged);
            // 
            // label17
            // 
            this.label17.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(412, 365);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(33, 13);
            this.label17.TabIndex = 24;
            this.label17.Text = "X-min";
            // 
            // XMinValue
            // 
            this.XMinValue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.XMinValue.DecimalPlaces = 1;
            this.XMinValue.Location = new System.Drawing.Point(451, 363);
            this.XMinValue.Maximum = new decimal(new int[] {
            99999999,
            0,
            0,
            0});
            this.XMinValue.Minimum = new decimal(new int[] {
            99999999,
            0,
            0,
            -2147483648});
            this.XMinValue.Name = "XMinValue";
            this.XMinValue.Size = new System.Drawing.Size(58, 20);
            this.XMinValue.TabIndex = 23;
            this.XMinValue.ValueChanged += new System.EventHandler(this.XMinValue_ValueChanged);
            // 
            // label15
            // 
            this.label15.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(309, 339);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(36, 13);
            this.label15.TabIndex = 22;
            this.label15.Text = "Y-max";
            // 
            // YMaxValue
            // 
            this.YMaxValue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.YMaxValue.DecimalPlaces = 1;
            this.YMaxValue.Location = new System.Drawing.Point(348, 337);
            this.YMaxValue.Maximum = new decimal(new int[] {
            1215752191,
            23,
            0,
            0});
            this.YMaxValue.Minimum = new decimal(new int[] {
            1215752191,
            23,
            0,
            -2147483648});
            this.YMaxValue.Name = "YMaxValue";
            this.YMaxValue.Size = new System.Drawing.Size(58, 20);
            this.YMaxValue.TabIndex = 21;
            this.YMaxValue.ValueChanged += new System.EventHandler(this.YMaxValue_ValueChanged);
            // 
            // label14
            // 
            this.label14.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(309, 365);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(33, 13);
            this.label14.TabIndex = 20;
            this.label14.Text = "Y-min";
            // 
            // YMinValue
            // 
            this.YMinValue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.YMinValue.DecimalPlaces = 1;
            this.YMinValue.Location = new System.Drawing.Point(348, 363);
            this.YMinValue.Maximum = new decimal(new int[] {
            1215752191,
            23,
            0,
            0});
            this.YMinValue.Minimum = new decimal(new int[] {
            1215752191,
            23,
            0,
            -2147483648});
            this.YMinValue.Name = "YMinValue";
            this.YMinValue.Size = new System.Drawing.Size(58, 20);
            this.YMinValue.TabIndex = 19;
            this.YMinValue.ValueChanged += new System.EventHandler(this.YMinValue_ValueChanged);
            // 
            // label13
            // 
            this.label13.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(8, 361);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(58, 13);
            this.label13.TabIndex = 18;
            this.label13.Text = "Field to log";
            // 
            // m_StreamChart
            // 
            this.m_StreamChart.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_StreamChart.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(211)))), ((int)(((byte)(223)))), ((int)(((byte)(240)))));
            this.m_StreamChart.BackGradientStyle = System.Windows.Forms.DataVisualization.Charting.GradientStyle.TopBottom;
            this.m_StreamChart.BackSecondaryColor = System.Drawing.Color.White;
            this.m_StreamChart.BorderlineColor = System.Drawing.Color.FromArgb(((int)(((byte)(26)))), ((int)(((byte)(59)))), ((int)(((byte)(105)))));
            this.m_StreamChart.BorderlineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Solid;
            this.m_StreamChart.BorderlineWidth = 2;
            this.m_StreamChart.BorderSkin.PageColor = System.Drawing.Color.Transparent;
            this.m_StreamChart.BorderSkin.SkinStyle = System.Windows.Forms.DataVisualization.Charting.BorderSkinStyle.Emboss;
            chartArea1.Area3DStyle.Inclination = 15;
            chartArea1.Area3DStyle.IsClustered = true;
            chartArea1.Area3DStyle.IsRightAngleAxes = false;
            chartArea1.Area3DStyle.Perspective = 10;
            chartArea1.Area3DStyle.Rotation = 10;
            chartArea1.Area3DStyle.WallWidth = 0;
            chartArea1.AxisX.LabelStyle.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Bold);
            chartArea1.AxisX.LabelStyle.Interval = 0D;
            chartArea1.AxisX.LabelStyle.IntervalType = System.Windows.Forms.DataVisualization.Charting.DateTimeIntervalType.Auto;
            chartArea1.AxisX.LineColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            chartArea1.AxisX.MajorGrid.Interval = 0D;
            chartArea1.AxisX.MajorGrid.IntervalType = System.Windows.Forms.DataVisualization.Charting.DateTimeIntervalType.Auto;
            chartArea1.AxisX.MajorGrid.LineColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            chartArea1.AxisX.MajorTickMark.Interval = 0D;
            chartArea1.AxisX.MajorTickMark.IntervalType = System.Windows.Forms.DataVisualization.Charting.DateTimeIntervalType.Auto;
            chartArea1.AxisY.IsLabelAutoFit = false;
            chartArea1.AxisY.LabelStyle.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Bold);
            chartArea1.AxisY.LineColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            chartArea1.AxisY.MajorGrid.LineColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            chartArea1.AxisY.Minimum = 0D;
            chartArea1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(165)))), ((int)(((byte)(191)))), ((int)(((byte)(228)))));
            chartArea1.BackGradientStyle = System.Windows.Forms.DataVisualization.Charting.GradientStyle.TopBottom;
            chartArea1.BackSecondaryColor = System.Drawing.Color.White;
            chartArea1.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            chartArea1.BorderDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Solid;
            chartArea1.InnerPlotPosition.Auto = false;
            chartArea1.InnerPlotPosition.Height = 85F;
            chartArea1.InnerPlotPosition.Width = 86F;
            chartArea1.InnerPlotPosition.X = 8.3969F;
            chartArea1.InnerPlotPosition.Y = 3.63068F;
            chartArea1.Name = "Default";
            chartArea1.Position.Auto = false;
            chartArea1.Position.Height = 86.76062F;
            chartArea1.Position.Width = 88F;
            chartArea1.Position.X = 5.089137F;
            chartArea1.Position.Y = 5.895753F;
            chartArea1.ShadowColor = System.Drawing.Color.Transparent;
            this.m_StreamChart.ChartAreas.Add(chartArea1);
            this.m_StreamChart.Location = new System.Drawing.Point(2, 2);
            this.m_StreamChart.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.m_StreamChart.Name = "m_StreamChart";
            series1.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(26)))), ((int)(((byte)(59)))), ((int)(((byte)(105)))));
            series1.ChartArea = "Default";
            series1.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
            series1.Color = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(64)))), ((int)(((byte)(10)))));
            series1.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Diamond;
            series1.Name = "Series1";
            series1.ShadowOffset = 1;
            this.m_StreamChart.Series.Add(series1);
            this.m_StreamChart.Size = new System.Drawing.Size(516, 335);
            this.m_StreamChart.SuppressExceptions = true;
            this.m_StreamChart.TabIndex = 16;
            // 
            // LogFieldCombo
            // 
            this.LogFieldCombo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.LogFieldCombo.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::ProfinetFirmware.Properties.Settings.Default, "LastLogField", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.LogFieldCombo.FormattingEnabled = true;
            this.LogFieldCombo.Location = new System.Drawing.Point(72, 358);
            this.LogFieldCombo.Name = "LogFieldCombo";
            this.LogFieldCombo.Size = new System.Drawing.Size(160, 21);
            this.LogFieldCombo.TabIndex = 17;
            this.LogFieldCombo.Text = global::ProfinetFirmware.Properties.Settings.Default.LastLogField;
            this.LogFieldCombo.SelectedIndexChanged += new System.EventHandler(this.LogFieldCombo_SelectedIndexChanged);
            // 
            // m_delayedStart
            // 
            this.m_delayedStart.Enabled = true;
            this.m_delayedStart.Interval = 200;
            this.m_delayedStart.Tick += new System.EventHandler(this.m_delayedStart_Tick);
            // 
            // m_IOTimer
            // 
            this.m_IOTimer.Tick += new System.EventHandler(this.m_IOWatchdogTimer_Tick);
            // 
            // Main
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(552, 444);
            this.Controls.Add(this.tabControl1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Main";
            this.Text = "1055 - Profinet Flash App GUI";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Main_FormClosing);
            this.Load += new System.EventHandler(this.Main_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_IODataState)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.groupBox6.ResumeLayout(false);
            this.groupBox7.ResumeLayout(false);
            this.tabPage4.ResumeLayout(false);
            this.tabPage4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.XMaxValue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.XMinValue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.YMaxValue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.YMinValue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_StreamChart)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

		private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Button m_FirmwarePathBasicButton;
        private System.Windows.Forms.TextBox m_FirmwarePathBasicText;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ListView m_list;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.Button m_SearchButton;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button m_FlashSelectedDeviceButton;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.TextBox m_Mac1Text;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button m_FlashFirmwareAdvancedButton;
        private System.Windows.Forms.TextBox m_FirmwarePathAdvancedText;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button m_FirmwarePathAdvancedButton;
        private System.Windows.Forms.ComboBox m_COMCombo;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox m_SerialText;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox m_Mac3Text;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox m_Mac2Text;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button m_EraseDeviceButton;
        private System.Windows.Forms.Timer m_delayedStart;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.ComboBox m_InterfaceIPCombo;
        private System.Windows.Forms.Timer m_IOTimer;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.StateIndicator m_IODataState;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.ComboBox m_CycleIntervalCombo;
        private System.Windows.Forms.Button m_DisconnectIOButton;
        private System.Windows.Forms.Button m_ConnectIOButton;
        private System.Windows.Forms.Button m_FlashLEDsButton;
        private System.Windows.Forms.Button m_GSDMLFilePathButton;
        private System.Windows.Forms.TextBox m_GSDMLPathText;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.GroupBox groupBox7;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.PropertyGrid m_InputGrid;
        private System.Windows.Forms.PropertyGrid m_OutputGrid;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.CheckBox m_StartCyclicOutputCheck;
        private System.Windows.Forms.Label m_DRAVAVANSequenceLeapLabel;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Button m_EditButton;
        private System.Windows.Forms.Button m_ResetButton;
        private System.Windows.Forms.TabPage tabPage4;
        private System.Windows.Forms.DataVisualization.Charting.Chart m_StreamChart;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.ComboBox LogFieldCombo;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.NumericUpDown YMaxValue;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.NumericUpDown YMinValue;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.NumericUpDown XMaxValue;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.NumericUpDown XMinValue;
        private System.Windows.Forms.CheckBox AutoCheck;

    }
}
