namespace GPSListener
{
    partial class GPS_Listener
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GPS_Listener));
            this.GPSTabControl = new System.Windows.Forms.TabControl();
            this.GPSSettingsTab = new System.Windows.Forms.TabPage();
            this.ReceivedCommandsListBox = new System.Windows.Forms.ListBox();
            this.PortSettingsButton = new System.Windows.Forms.Button();
            this.HotStartButton = new System.Windows.Forms.Button();
            this.WarmStartButton = new System.Windows.Forms.Button();
            this.ColdStartButton = new System.Windows.Forms.Button();
            this.WAASEGNOSCheckBox = new System.Windows.Forms.CheckBox();
            this.PowerSaveCheckBox = new System.Windows.Forms.CheckBox();
            this.ConnectButton = new System.Windows.Forms.Button();
            this.GPSDataTab = new System.Windows.Forms.TabPage();
            this.CourseLabel = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.AltitudeLabel = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.SpeedLabel = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.TimeLabel = new System.Windows.Forms.Label();
            this.FixTypeLabel = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.ModeLabel = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.LongitudeLabel = new System.Windows.Forms.Label();
            this.LatitudeLabel = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.SatelliteTab = new System.Windows.Forms.TabPage();
            this.FixQualityLabel = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.SatellitesInUseLabel = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.SatellitesInViewLabel = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.VDOPLabel = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.HDOPLabel = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.PDOPLabel = new System.Windows.Forms.Label();
            this.SatelliteSignalStrengthChart = new DorsaBex.IMan.Windows.Forms.BarChart();
            this.GPSTabControl.SuspendLayout();
            this.GPSSettingsTab.SuspendLayout();
            this.GPSDataTab.SuspendLayout();
            this.SatelliteTab.SuspendLayout();
            this.SuspendLayout();
            // 
            // GPSTabControl
            // 
            this.GPSTabControl.Controls.Add(this.GPSSettingsTab);
            this.GPSTabControl.Controls.Add(this.GPSDataTab);
            this.GPSTabControl.Controls.Add(this.SatelliteTab);
            this.GPSTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GPSTabControl.Location = new System.Drawing.Point(0, 0);
            this.GPSTabControl.Name = "GPSTabControl";
            this.GPSTabControl.SelectedIndex = 0;
            this.GPSTabControl.Size = new System.Drawing.Size(318, 187);
            this.GPSTabControl.TabIndex = 0;
            // 
            // GPSSettingsTab
            // 
            this.GPSSettingsTab.Controls.Add(this.ReceivedCommandsListBox);
            this.GPSSettingsTab.Controls.Add(this.PortSettingsButton);
            this.GPSSettingsTab.Controls.Add(this.HotStartButton);
            this.GPSSettingsTab.Controls.Add(this.WarmStartButton);
            this.GPSSettingsTab.Controls.Add(this.ColdStartButton);
            this.GPSSettingsTab.Controls.Add(this.WAASEGNOSCheckBox);
            this.GPSSettingsTab.Controls.Add(this.PowerSaveCheckBox);
            this.GPSSettingsTab.Controls.Add(this.ConnectButton);
            this.GPSSettingsTab.Location = new System.Drawing.Point(4, 25);
            this.GPSSettingsTab.Name = "GPSSettingsTab";
            this.GPSSettingsTab.Size = new System.Drawing.Size(310, 158);
            this.GPSSettingsTab.Text = "GPS Settings";
            // 
            // ReceivedCommandsListBox
            // 
            this.ReceivedCommandsListBox.Location = new System.Drawing.Point(4, 89);
            this.ReceivedCommandsListBox.Name = "ReceivedCommandsListBox";
            this.ReceivedCommandsListBox.Size = new System.Drawing.Size(303, 66);
            this.ReceivedCommandsListBox.TabIndex = 15;
            // 
            // PortSettingsButton
            // 
            this.PortSettingsButton.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.PortSettingsButton.Location = new System.Drawing.Point(213, 34);
            this.PortSettingsButton.Name = "PortSettingsButton";
            this.PortSettingsButton.Size = new System.Drawing.Size(94, 19);
            this.PortSettingsButton.TabIndex = 6;
            this.PortSettingsButton.Text = "Port settings";
            this.PortSettingsButton.Click += new System.EventHandler(this.PortSettingsButton_Click);
            // 
            // HotStartButton
            // 
            this.HotStartButton.Enabled = false;
            this.HotStartButton.Location = new System.Drawing.Point(205, 59);
            this.HotStartButton.Name = "HotStartButton";
            this.HotStartButton.Size = new System.Drawing.Size(88, 28);
            this.HotStartButton.TabIndex = 5;
            this.HotStartButton.Text = "Hot Start";
            this.HotStartButton.Click += new System.EventHandler(this.HotStartButton_Click);
            // 
            // WarmStartButton
            // 
            this.WarmStartButton.Enabled = false;
            this.WarmStartButton.Location = new System.Drawing.Point(111, 59);
            this.WarmStartButton.Name = "WarmStartButton";
            this.WarmStartButton.Size = new System.Drawing.Size(88, 28);
            this.WarmStartButton.TabIndex = 4;
            this.WarmStartButton.Text = "Warm Start";
            this.WarmStartButton.Click += new System.EventHandler(this.WarmStartButton_Click);
            // 
            // ColdStartButton
            // 
            this.ColdStartButton.Enabled = false;
            this.ColdStartButton.Location = new System.Drawing.Point(17, 59);
            this.ColdStartButton.Name = "ColdStartButton";
            this.ColdStartButton.Size = new System.Drawing.Size(88, 28);
            this.ColdStartButton.TabIndex = 3;
            this.ColdStartButton.Text = "Cold Start";
            this.ColdStartButton.Click += new System.EventHandler(this.ColdStartButton_Click);
            // 
            // WAASEGNOSCheckBox
            // 
            this.WAASEGNOSCheckBox.Enabled = false;
            this.WAASEGNOSCheckBox.Location = new System.Drawing.Point(4, 35);
            this.WAASEGNOSCheckBox.Name = "WAASEGNOSCheckBox";
            this.WAASEGNOSCheckBox.Size = new System.Drawing.Size(122, 20);
            this.WAASEGNOSCheckBox.TabIndex = 2;
            this.WAASEGNOSCheckBox.Text = "WAAS/EGNOS";
            this.WAASEGNOSCheckBox.CheckStateChanged += new System.EventHandler(this.WAASEGNOSCheckBox_CheckStateChanged);
            // 
            // PowerSaveCheckBox
            // 
            this.PowerSaveCheckBox.Enabled = false;
            this.PowerSaveCheckBox.Location = new System.Drawing.Point(4, 8);
            this.PowerSaveCheckBox.Name = "PowerSaveCheckBox";
            this.PowerSaveCheckBox.Size = new System.Drawing.Size(151, 20);
            this.PowerSaveCheckBox.TabIndex = 1;
            this.PowerSaveCheckBox.Text = "Power saving mode";
            this.PowerSaveCheckBox.CheckStateChanged += new System.EventHandler(this.PowerSaveCheckBox_CheckStateChanged);
            // 
            // ConnectButton
            // 
            this.ConnectButton.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.ConnectButton.Location = new System.Drawing.Point(161, 8);
            this.ConnectButton.Name = "ConnectButton";
            this.ConnectButton.Size = new System.Drawing.Size(146, 20);
            this.ConnectButton.TabIndex = 0;
            this.ConnectButton.Text = "Connect";
            this.ConnectButton.Click += new System.EventHandler(this.ConnectButton_Click);
            // 
            // GPSDataTab
            // 
            this.GPSDataTab.Controls.Add(this.CourseLabel);
            this.GPSDataTab.Controls.Add(this.label13);
            this.GPSDataTab.Controls.Add(this.AltitudeLabel);
            this.GPSDataTab.Controls.Add(this.label11);
            this.GPSDataTab.Controls.Add(this.SpeedLabel);
            this.GPSDataTab.Controls.Add(this.label10);
            this.GPSDataTab.Controls.Add(this.TimeLabel);
            this.GPSDataTab.Controls.Add(this.FixTypeLabel);
            this.GPSDataTab.Controls.Add(this.label7);
            this.GPSDataTab.Controls.Add(this.ModeLabel);
            this.GPSDataTab.Controls.Add(this.label5);
            this.GPSDataTab.Controls.Add(this.LongitudeLabel);
            this.GPSDataTab.Controls.Add(this.LatitudeLabel);
            this.GPSDataTab.Controls.Add(this.label3);
            this.GPSDataTab.Controls.Add(this.label2);
            this.GPSDataTab.Controls.Add(this.label1);
            this.GPSDataTab.Location = new System.Drawing.Point(4, 25);
            this.GPSDataTab.Name = "GPSDataTab";
            this.GPSDataTab.Size = new System.Drawing.Size(310, 158);
            this.GPSDataTab.Text = "GPS Data";
            // 
            // CourseLabel
            // 
            this.CourseLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.CourseLabel.Location = new System.Drawing.Point(97, 84);
            this.CourseLabel.Name = "CourseLabel";
            this.CourseLabel.Size = new System.Drawing.Size(50, 20);
            this.CourseLabel.Text = "0.0°";
            this.CourseLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label13
            // 
            this.label13.Location = new System.Drawing.Point(5, 84);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(59, 20);
            this.label13.Text = "Course:";
            this.label13.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // AltitudeLabel
            // 
            this.AltitudeLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.AltitudeLabel.Location = new System.Drawing.Point(234, 64);
            this.AltitudeLabel.Name = "AltitudeLabel";
            this.AltitudeLabel.Size = new System.Drawing.Size(73, 20);
            this.AltitudeLabel.Text = "0 m";
            this.AltitudeLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(153, 64);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(75, 20);
            this.label11.Text = "Altitude:";
            this.label11.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // SpeedLabel
            // 
            this.SpeedLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.SpeedLabel.Location = new System.Drawing.Point(85, 64);
            this.SpeedLabel.Name = "SpeedLabel";
            this.SpeedLabel.Size = new System.Drawing.Size(62, 20);
            this.SpeedLabel.Text = "0 km/h";
            this.SpeedLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(5, 64);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(59, 20);
            this.label10.Text = "Speed:";
            this.label10.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // TimeLabel
            // 
            this.TimeLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.TimeLabel.Location = new System.Drawing.Point(97, 124);
            this.TimeLabel.Name = "TimeLabel";
            this.TimeLabel.Size = new System.Drawing.Size(186, 23);
            // 
            // FixTypeLabel
            // 
            this.FixTypeLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.FixTypeLabel.Location = new System.Drawing.Point(97, 104);
            this.FixTypeLabel.Name = "FixTypeLabel";
            this.FixTypeLabel.Size = new System.Drawing.Size(143, 20);
            this.FixTypeLabel.Text = "N/A";
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(5, 104);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(59, 20);
            this.label7.Text = "Fix type:";
            this.label7.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // ModeLabel
            // 
            this.ModeLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.ModeLabel.Location = new System.Drawing.Point(234, 84);
            this.ModeLabel.Name = "ModeLabel";
            this.ModeLabel.Size = new System.Drawing.Size(73, 20);
            this.ModeLabel.Text = "N/A";
            this.ModeLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(169, 84);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(59, 20);
            this.label5.Text = "Mode:";
            this.label5.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // LongitudeLabel
            // 
            this.LongitudeLabel.Font = new System.Drawing.Font("Tahoma", 16F, System.Drawing.FontStyle.Bold);
            this.LongitudeLabel.Location = new System.Drawing.Point(80, 30);
            this.LongitudeLabel.Name = "LongitudeLabel";
            this.LongitudeLabel.Size = new System.Drawing.Size(190, 29);
            this.LongitudeLabel.Text = "00° 00' 00\" E";
            this.LongitudeLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // LatitudeLabel
            // 
            this.LatitudeLabel.Font = new System.Drawing.Font("Tahoma", 16F, System.Drawing.FontStyle.Bold);
            this.LatitudeLabel.Location = new System.Drawing.Point(80, 2);
            this.LatitudeLabel.Name = "LatitudeLabel";
            this.LatitudeLabel.Size = new System.Drawing.Size(190, 28);
            this.LatitudeLabel.Text = "00° 00' 00\" N";
            this.LatitudeLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(5, 8);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(74, 20);
            this.label3.Text = "Latitude:";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(3, 36);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(83, 19);
            this.label2.Text = "Longitude:";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(5, 124);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(81, 23);
            this.label1.Text = "UTC Time:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // SatelliteTab
            // 
            this.SatelliteTab.Controls.Add(this.FixQualityLabel);
            this.SatelliteTab.Controls.Add(this.label14);
            this.SatelliteTab.Controls.Add(this.SatellitesInUseLabel);
            this.SatelliteTab.Controls.Add(this.label12);
            this.SatelliteTab.Controls.Add(this.SatellitesInViewLabel);
            this.SatelliteTab.Controls.Add(this.label8);
            this.SatelliteTab.Controls.Add(this.label9);
            this.SatelliteTab.Controls.Add(this.VDOPLabel);
            this.SatelliteTab.Controls.Add(this.label6);
            this.SatelliteTab.Controls.Add(this.HDOPLabel);
            this.SatelliteTab.Controls.Add(this.label4);
            this.SatelliteTab.Controls.Add(this.PDOPLabel);
            this.SatelliteTab.Controls.Add(this.SatelliteSignalStrengthChart);
            this.SatelliteTab.Location = new System.Drawing.Point(4, 25);
            this.SatelliteTab.Name = "SatelliteTab";
            this.SatelliteTab.Size = new System.Drawing.Size(310, 158);
            this.SatelliteTab.Text = "Satellite status";
            // 
            // FixQualityLabel
            // 
            this.FixQualityLabel.Location = new System.Drawing.Point(193, 44);
            this.FixQualityLabel.Name = "FixQualityLabel";
            this.FixQualityLabel.Size = new System.Drawing.Size(114, 20);
            this.FixQualityLabel.Text = "Invalid";
            this.FixQualityLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label14
            // 
            this.label14.Location = new System.Drawing.Point(109, 44);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(78, 20);
            this.label14.Text = "Fix quality:";
            this.label14.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // SatellitesInUseLabel
            // 
            this.SatellitesInUseLabel.Location = new System.Drawing.Point(262, 24);
            this.SatellitesInUseLabel.Name = "SatellitesInUseLabel";
            this.SatellitesInUseLabel.Size = new System.Drawing.Size(45, 20);
            this.SatellitesInUseLabel.Text = "0";
            this.SatellitesInUseLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(109, 24);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(147, 20);
            this.label12.Text = "Satellites in use:";
            this.label12.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // SatellitesInViewLabel
            // 
            this.SatellitesInViewLabel.Location = new System.Drawing.Point(262, 4);
            this.SatellitesInViewLabel.Name = "SatellitesInViewLabel";
            this.SatellitesInViewLabel.Size = new System.Drawing.Size(45, 20);
            this.SatellitesInViewLabel.Text = "0";
            this.SatellitesInViewLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(109, 4);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(147, 20);
            this.label8.Text = "Satellites in view:";
            this.label8.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(1, 44);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(48, 20);
            this.label9.Text = "VDOP:";
            this.label9.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // VDOPLabel
            // 
            this.VDOPLabel.Location = new System.Drawing.Point(57, 44);
            this.VDOPLabel.Name = "VDOPLabel";
            this.VDOPLabel.Size = new System.Drawing.Size(45, 20);
            this.VDOPLabel.Text = "0.0";
            this.VDOPLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(1, 24);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(48, 20);
            this.label6.Text = "HDOP:";
            this.label6.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // HDOPLabel
            // 
            this.HDOPLabel.Location = new System.Drawing.Point(57, 24);
            this.HDOPLabel.Name = "HDOPLabel";
            this.HDOPLabel.Size = new System.Drawing.Size(45, 20);
            this.HDOPLabel.Text = "0.0";
            this.HDOPLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(1, 4);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(48, 20);
            this.label4.Text = "PDOP:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // PDOPLabel
            // 
            this.PDOPLabel.Location = new System.Drawing.Point(57, 4);
            this.PDOPLabel.Name = "PDOPLabel";
            this.PDOPLabel.Size = new System.Drawing.Size(45, 20);
            this.PDOPLabel.Text = "0.0";
            this.PDOPLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // SatelliteSignalStrengthChart
            // 
            this.SatelliteSignalStrengthChart.ColumnMargin = 3;
            this.SatelliteSignalStrengthChart.ColumnWidth = 135;
            this.SatelliteSignalStrengthChart.Font = new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Regular);
            this.SatelliteSignalStrengthChart.ForeColor = System.Drawing.SystemColors.Desktop;
            this.SatelliteSignalStrengthChart.Location = new System.Drawing.Point(3, 63);
            this.SatelliteSignalStrengthChart.Name = "SatelliteSignalStrengthChart";
            this.SatelliteSignalStrengthChart.SelectedColor = System.Drawing.Color.FromArgb(50, 158, 82);
            this.SatelliteSignalStrengthChart.Size = new System.Drawing.Size(304, 92);
            this.SatelliteSignalStrengthChart.TabIndex = 23;
            this.SatelliteSignalStrengthChart.Text = "barChart1";
            // 
            // GPS_Listener
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(318, 187);
            this.Controls.Add(this.GPSTabControl);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "GPS_Listener";
            this.Text = "GPS Listener (v 1.0.1)";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.GPS_Listener_Load);
            this.Closed += new System.EventHandler(this.GPS_Listener_Closed);
            this.GPSTabControl.ResumeLayout(false);
            this.GPSSettingsTab.ResumeLayout(false);
            this.GPSDataTab.ResumeLayout(false);
            this.SatelliteTab.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TabControl GPSTabControl;
        private System.Windows.Forms.TabPage GPSSettingsTab;
        private System.Windows.Forms.TabPage GPSDataTab;
        private System.Windows.Forms.Button ConnectButton;
        private System.Windows.Forms.CheckBox WAASEGNOSCheckBox;
        private System.Windows.Forms.CheckBox PowerSaveCheckBox;
        private System.Windows.Forms.Button HotStartButton;
        private System.Windows.Forms.Button WarmStartButton;
        private System.Windows.Forms.Button ColdStartButton;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label LongitudeLabel;
        private System.Windows.Forms.Label LatitudeLabel;
        private System.Windows.Forms.Button PortSettingsButton;
        private System.Windows.Forms.ListBox ReceivedCommandsListBox;
        private System.Windows.Forms.Label ModeLabel;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label FixTypeLabel;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label TimeLabel;
        private System.Windows.Forms.TabPage SatelliteTab;
        private DorsaBex.IMan.Windows.Forms.BarChart SatelliteSignalStrengthChart;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label PDOPLabel;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label VDOPLabel;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label HDOPLabel;
        private System.Windows.Forms.Label SpeedLabel;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label SatellitesInViewLabel;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label SatellitesInUseLabel;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label FixQualityLabel;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label AltitudeLabel;
        private System.Windows.Forms.Label CourseLabel;
        private System.Windows.Forms.Label label13;
    }
}
