namespace DorsaBex.IMan
{
    partial class NetworkTestClient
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
            this.StartTestButton = new System.Windows.Forms.Button();
            this.TestProgressBar = new System.Windows.Forms.ProgressBar();
            this.StatusBar = new System.Windows.Forms.StatusBar();
            this.ServerIPTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.TestConnectionButton = new System.Windows.Forms.Button();
            this.AdaptersListView = new System.Windows.Forms.ListView();
            this.NameColumn = new System.Windows.Forms.ColumnHeader();
            this.TypeColumn = new System.Windows.Forms.ColumnHeader();
            this.IpColumn = new System.Windows.Forms.ColumnHeader();
            this.MacColumn = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // StartTestButton
            // 
            this.StartTestButton.Enabled = false;
            this.StartTestButton.Location = new System.Drawing.Point(243, 126);
            this.StartTestButton.Name = "StartTestButton";
            this.StartTestButton.Size = new System.Drawing.Size(72, 31);
            this.StartTestButton.TabIndex = 0;
            this.StartTestButton.Text = "Start test";
            this.StartTestButton.Click += new System.EventHandler(this.StartTestButton_Click);
            // 
            // TestProgressBar
            // 
            this.TestProgressBar.Location = new System.Drawing.Point(3, 126);
            this.TestProgressBar.Maximum = 3;
            this.TestProgressBar.Name = "TestProgressBar";
            this.TestProgressBar.Size = new System.Drawing.Size(234, 31);
            // 
            // StatusBar
            // 
            this.StatusBar.Location = new System.Drawing.Point(0, 163);
            this.StatusBar.Name = "StatusBar";
            this.StatusBar.Size = new System.Drawing.Size(318, 24);
            this.StatusBar.Text = "Click \"Test connection\" to check if test can be run";
            // 
            // ServerIPTextBox
            // 
            this.ServerIPTextBox.Location = new System.Drawing.Point(78, 3);
            this.ServerIPTextBox.Name = "ServerIPTextBox";
            this.ServerIPTextBox.Size = new System.Drawing.Size(117, 23);
            this.ServerIPTextBox.TabIndex = 3;
            this.ServerIPTextBox.Text = "192.168.1.2";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(3, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(69, 20);
            this.label1.Text = "Server IP:";
            // 
            // TestConnectionButton
            // 
            this.TestConnectionButton.Enabled = false;
            this.TestConnectionButton.Location = new System.Drawing.Point(201, 3);
            this.TestConnectionButton.Name = "TestConnectionButton";
            this.TestConnectionButton.Size = new System.Drawing.Size(114, 23);
            this.TestConnectionButton.TabIndex = 5;
            this.TestConnectionButton.Text = "Test connection";
            this.TestConnectionButton.Click += new System.EventHandler(this.TestConnectionButton_Click);
            // 
            // AdaptersListView
            // 
            this.AdaptersListView.Columns.Add(this.NameColumn);
            this.AdaptersListView.Columns.Add(this.TypeColumn);
            this.AdaptersListView.Columns.Add(this.IpColumn);
            this.AdaptersListView.Columns.Add(this.MacColumn);
            this.AdaptersListView.FullRowSelect = true;
            this.AdaptersListView.Location = new System.Drawing.Point(3, 32);
            this.AdaptersListView.Name = "AdaptersListView";
            this.AdaptersListView.Size = new System.Drawing.Size(312, 88);
            this.AdaptersListView.TabIndex = 6;
            this.AdaptersListView.View = System.Windows.Forms.View.Details;
            this.AdaptersListView.SelectedIndexChanged += new System.EventHandler(this.AdaptersListView_SelectedIndexChanged);
            // 
            // NameColumn
            // 
            this.NameColumn.Text = "Name";
            this.NameColumn.Width = 131;
            // 
            // TypeColumn
            // 
            this.TypeColumn.Text = "Type";
            this.TypeColumn.Width = 49;
            // 
            // IpColumn
            // 
            this.IpColumn.Text = "IP";
            this.IpColumn.Width = 93;
            // 
            // MacColumn
            // 
            this.MacColumn.Text = "MAC";
            this.MacColumn.Width = 123;
            // 
            // NetworkTestClient
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(318, 187);
            this.Controls.Add(this.AdaptersListView);
            this.Controls.Add(this.TestConnectionButton);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.ServerIPTextBox);
            this.Controls.Add(this.StatusBar);
            this.Controls.Add(this.TestProgressBar);
            this.Controls.Add(this.StartTestButton);
            this.Name = "NetworkTestClient";
            this.Text = "Network Test Client";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.NetworkTestClient_Closing);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Button StartTestButton;
        private System.Windows.Forms.ProgressBar TestProgressBar;
        private System.Windows.Forms.StatusBar StatusBar;
        private System.Windows.Forms.TextBox ServerIPTextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button TestConnectionButton;
        private System.Windows.Forms.ListView AdaptersListView;
        private System.Windows.Forms.ColumnHeader NameColumn;
        private System.Windows.Forms.ColumnHeader TypeColumn;
        private System.Windows.Forms.ColumnHeader MacColumn;
        private System.Windows.Forms.ColumnHeader IpColumn;
    }
}
