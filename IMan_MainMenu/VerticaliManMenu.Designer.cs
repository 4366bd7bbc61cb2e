namespace IMan_MainMenu
{
    partial class VerticaliManMenu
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VerticaliManMenu));
            this.label1 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.ButtonQuit = new DorsaBex.Windows.Forms.ImageButton();
            this.ButtonSVProg = new DorsaBex.Windows.Forms.ImageButton();
            this.ButtonBluetooth = new DorsaBex.Windows.Forms.ImageButton();
            this.ButtonSystemInfo = new DorsaBex.Windows.Forms.ImageButton();
            this.ButtonReadersManager = new DorsaBex.Windows.Forms.ImageButton();
            this.ButtonNetworkTestClient = new DorsaBex.Windows.Forms.ImageButton();
            this.ButtonKeyboardTest = new DorsaBex.Windows.Forms.ImageButton();
            this.ButtonBarcodePrinter = new DorsaBex.Windows.Forms.ImageButton();
            this.ButtonReadAndStore = new DorsaBex.Windows.Forms.ImageButton();
            this.ButtonGPSListener = new DorsaBex.Windows.Forms.ImageButton();
            this.ButtonCOMMessenger = new DorsaBex.Windows.Forms.ImageButton();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 23);
            this.label1.Text = "Hello Windows CE";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(0, 0);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 0;
            // 
            // ButtonQuit
            // 
            this.ButtonQuit.BackColor = System.Drawing.Color.White;
            this.ButtonQuit.BackgroundImage = null;
            this.ButtonQuit.BorderColor = System.Drawing.Color.Transparent;
            this.ButtonQuit.ForegroundImage = null;
            this.ButtonQuit.HighlightColor = System.Drawing.Color.Wheat;
            this.ButtonQuit.ImageHorizontalAlign = DorsaBex.Windows.Forms.ImageButton.HorizontalAlignment.Center;
            this.ButtonQuit.ImageScaling = true;
            this.ButtonQuit.ImageVerticalAlign = DorsaBex.Windows.Forms.ImageButton.VerticalAlignment.Center;
            this.ButtonQuit.Location = new System.Drawing.Point(241, 144);
            this.ButtonQuit.Name = "ButtonQuit";
            this.ButtonQuit.Size = new System.Drawing.Size(73, 65);
            this.ButtonQuit.TabIndex = 15;
            this.ButtonQuit.Text = "";
            this.ButtonQuit.TextHorizontalAlign = DorsaBex.Windows.Forms.ImageButton.HorizontalAlignment.Center;
            this.ButtonQuit.TextVerticalAlign = DorsaBex.Windows.Forms.ImageButton.VerticalAlignment.Center;
            this.ButtonQuit.Click += new System.EventHandler(this.ButtonQuit_Click);
            // 
            // ButtonSVProg
            // 
            this.ButtonSVProg.BackColor = System.Drawing.Color.White;
            this.ButtonSVProg.BackgroundImage = null;
            this.ButtonSVProg.BorderColor = System.Drawing.Color.Transparent;
            this.ButtonSVProg.ForegroundImage = null;
            this.ButtonSVProg.HighlightColor = System.Drawing.Color.Wheat;
            this.ButtonSVProg.ImageHorizontalAlign = DorsaBex.Windows.Forms.ImageButton.HorizontalAlignment.Left;
            this.ButtonSVProg.ImageScaling = true;
            this.ButtonSVProg.ImageVerticalAlign = DorsaBex.Windows.Forms.ImageButton.VerticalAlignment.Center;
            this.ButtonSVProg.Location = new System.Drawing.Point(162, 73);
            this.ButtonSVProg.Name = "ButtonSVProg";
            this.ButtonSVProg.Size = new System.Drawing.Size(73, 65);
            this.ButtonSVProg.TabIndex = 13;
            this.ButtonSVProg.Text = "";
            this.ButtonSVProg.TextHorizontalAlign = DorsaBex.Windows.Forms.ImageButton.HorizontalAlignment.Center;
            this.ButtonSVProg.TextVerticalAlign = DorsaBex.Windows.Forms.ImageButton.VerticalAlignment.Center;
            this.ButtonSVProg.Click += new System.EventHandler(this.ButtonSVProg_Click);
            // 
            // ButtonBluetooth
            // 
            this.ButtonBluetooth.BackColor = System.Drawing.Color.White;
            this.ButtonBluetooth.BackgroundImage = null;
            this.ButtonBluetooth.BorderColor = System.Drawing.Color.Transparent;
            this.ButtonBluetooth.ForegroundImage = null;
            this.ButtonBluetooth.HighlightColor = System.Drawing.Color.Wheat;
            this.ButtonBluetooth.ImageHorizontalAlign = DorsaBex.Windows.Forms.ImageButton.HorizontalAlignment.Left;
            this.ButtonBluetooth.ImageScaling = true;
            this.ButtonBluetooth.ImageVerticalAlign = DorsaBex.Windows.Forms.ImageButton.VerticalAlignment.Center;
            this.ButtonBluetooth.Location = new System.Drawing.Point(241, 3);
            this.ButtonBluetooth.Name = "ButtonBluetooth";
            this.ButtonBluetooth.Size = new System.Drawing.Size(73, 65);
            this.ButtonBluetooth.TabIndex = 12;
            this.ButtonBluetooth.Text = "";
            this.ButtonBluetooth.TextHorizontalAlign = DorsaBex.Windows.Forms.ImageButton.HorizontalAlignment.Center;
            this.ButtonBluetooth.TextVerticalAlign = DorsaBex.Windows.Forms.ImageButton.VerticalAlignment.Center;
            this.ButtonBluetooth.Click += new System.EventHandler(this.ButtonBluetooth_Click);
            // 
            // ButtonSystemInfo
            // 
            this.ButtonSystemInfo.BackColor = System.Drawing.Color.White;
            this.ButtonSystemInfo.BackgroundImage = null;
            this.ButtonSystemInfo.BorderColor = System.Drawing.Color.Transparent;
            this.ButtonSystemInfo.ForegroundImage = null;
            this.ButtonSystemInfo.HighlightColor = System.Drawing.Color.Wheat;
            this.ButtonSystemInfo.ImageHorizontalAlign = DorsaBex.Windows.Forms.ImageButton.HorizontalAlignment.Left;
            this.ButtonSystemInfo.ImageVerticalAlign = DorsaBex.Windows.Forms.ImageButton.VerticalAlignment.Top;
            this.ButtonSystemInfo.Location = new System.Drawing.Point(241, 73);
            this.ButtonSystemInfo.Name = "ButtonSystemInfo";
            this.ButtonSystemInfo.Size = new System.Drawing.Size(73, 65);
            this.ButtonSystemInfo.TabIndex = 11;
            this.ButtonSystemInfo.Text = "";
            this.ButtonSystemInfo.TextHorizontalAlign = DorsaBex.Windows.Forms.ImageButton.HorizontalAlignment.Center;
            this.ButtonSystemInfo.TextVerticalAlign = DorsaBex.Windows.Forms.ImageButton.VerticalAlignment.Center;
            this.ButtonSystemInfo.Click += new System.EventHandler(this.ButtonSystemInfo_Click);
            // 
            // ButtonReadersManager
            // 
            this.ButtonReadersManager.BackColor = System.Drawing.Color.White;
            this.ButtonReadersManager.BackgroundImage = null;
            this.ButtonReadersManager.BorderColor = System.Drawing.Color.Transparent;
            this.ButtonReadersManager.ForegroundImage = null;
            this.ButtonReadersManager.HighlightColor = System.Drawing.Color.Wheat;
            this.ButtonReadersManager.ImageHorizontalAlign = DorsaBex.Windows.Forms.ImageButton.HorizontalAlignment.Left;
            this.ButtonReadersManager.ImageVerticalAlign = DorsaBex.Windows.Forms.ImageButton.VerticalAlignment.Top;
            this.ButtonReadersManager.Location = new System.Drawing.Point(4, 3);
            this.ButtonReadersManager.Name = "ButtonReadersManager";
            this.ButtonReadersManager.Size = new System.Drawing.Size(73, 65);
            this.ButtonReadersManager.TabIndex = 10;
            this.ButtonReadersManager.Text = "";
            this.ButtonReadersManager.TextHorizontalAlign = DorsaBex.Windows.Forms.ImageButton.HorizontalAlignment.Left;
            this.ButtonReadersManager.TextVerticalAlign = DorsaBex.Windows.Forms.ImageButton.VerticalAlignment.Center;
            this.ButtonReadersManager.Click += new System.EventHandler(this.ButtonReadersManager_Click);
            // 
            // ButtonNetworkTestClient
            // 
            this.ButtonNetworkTestClient.BackColor = System.Drawing.Color.White;
            this.ButtonNetworkTestClient.BackgroundImage = null;
            this.ButtonNetworkTestClient.BorderColor = System.Drawing.Color.Transparent;
            this.ButtonNetworkTestClient.ForegroundImage = null;
            this.ButtonNetworkTestClient.HighlightColor = System.Drawing.Color.Wheat;
            this.ButtonNetworkTestClient.ImageHorizontalAlign = DorsaBex.Windows.Forms.ImageButton.HorizontalAlignment.Left;
            this.ButtonNetworkTestClient.ImageVerticalAlign = DorsaBex.Windows.Forms.ImageButton.VerticalAlignment.Top;
            this.ButtonNetworkTestClient.Location = new System.Drawing.Point(83, 73);
            this.ButtonNetworkTestClient.Name = "ButtonNetworkTestClient";
            this.ButtonNetworkTestClient.Size = new System.Drawing.Size(73, 65);
            this.ButtonNetworkTestClient.TabIndex = 9;
            this.ButtonNetworkTestClient.Text = "";
            this.ButtonNetworkTestClient.TextHorizontalAlign = DorsaBex.Windows.Forms.ImageButton.HorizontalAlignment.Left;
            this.ButtonNetworkTestClient.TextVerticalAlign = DorsaBex.Windows.Forms.ImageButton.VerticalAlignment.Center;
            this.ButtonNetworkTestClient.Click += new System.EventHandler(this.ButtonNetworkTestClient_Click);
            // 
            // ButtonKeyboardTest
            // 
            this.ButtonKeyboardTest.BackColor = System.Drawing.Color.White;
            this.ButtonKeyboardTest.BackgroundImage = null;
            this.ButtonKeyboardTest.BorderColor = System.Drawing.Color.Transparent;
            this.ButtonKeyboardTest.ForegroundImage = null;
            this.ButtonKeyboardTest.HighlightColor = System.Drawing.Color.Wheat;
            this.ButtonKeyboardTest.ImageHorizontalAlign = DorsaBex.Windows.Forms.ImageButton.HorizontalAlignment.Left;
            this.ButtonKeyboardTest.ImageVerticalAlign = DorsaBex.Windows.Forms.ImageButton.VerticalAlignment.Top;
            this.ButtonKeyboardTest.Location = new System.Drawing.Point(4, 73);
            this.ButtonKeyboardTest.Name = "ButtonKeyboardTest";
            this.ButtonKeyboardTest.Size = new System.Drawing.Size(73, 65);
            this.ButtonKeyboardTest.TabIndex = 8;
            this.ButtonKeyboardTest.Text = "";
            this.ButtonKeyboardTest.TextHorizontalAlign = DorsaBex.Windows.Forms.ImageButton.HorizontalAlignment.Left;
            this.ButtonKeyboardTest.TextVerticalAlign = DorsaBex.Windows.Forms.ImageButton.VerticalAlignment.Center;
            this.ButtonKeyboardTest.Click += new System.EventHandler(this.ButtonKeyboardTest_Click);
            // 
            // ButtonBarcodePrinter
            // 
            this.ButtonBarcodePrinter.BackColor = System.Drawing.Color.White;
            this.ButtonBarcodePrinter.BackgroundImage = null;
            this.ButtonBarcodePrinter.BorderColor = System.Drawing.Color.Transparent;
            this.ButtonBarcodePrinter.ForegroundImage = null;
            this.ButtonBarcodePrinter.HighlightColor = System.Drawing.Color.Wheat;
            this.ButtonBarcodePrinter.ImageHorizontalAlign = DorsaBex.Windows.Forms.ImageButton.HorizontalAlignment.Left;
            this.ButtonBarcodePrinter.ImageVerticalAlign = DorsaBex.Windows.Forms.ImageButton.VerticalAlignment.Top;
            this.ButtonBarcodePrinter.Location = new System.Drawing.Point(162, 3);
            this.ButtonBarcodePrinter.Name = "ButtonBarcodePrinter";
            this.ButtonBarcodePrinter.Size = new System.Drawing.Size(73, 65);
            this.ButtonBarcodePrinter.TabIndex = 7;
            this.ButtonBarcodePrinter.Text = "";
            this.ButtonBarcodePrinter.TextHorizontalAlign = DorsaBex.Windows.Forms.ImageButton.HorizontalAlignment.Left;
            this.ButtonBarcodePrinter.TextVerticalAlign = DorsaBex.Windows.Forms.ImageButton.VerticalAlignment.Center;
            this.ButtonBarcodePrinter.Click += new System.EventHandler(this.ButtonBarcodePrinter_Click);
            // 
            // ButtonReadAndStore
            // 
            this.ButtonReadAndStore.BackColor = System.Drawing.Color.White;
            this.ButtonReadAndStore.BackgroundImage = null;
            this.ButtonReadAndStore.BorderColor = System.Drawing.Color.Transparent;
            this.ButtonReadAndStore.ForegroundImage = null;
            this.ButtonReadAndStore.HighlightColor = System.Drawing.Color.Wheat;
            this.ButtonReadAndStore.ImageHorizontalAlign = DorsaBex.Windows.Forms.ImageButton.HorizontalAlignment.Left;
            this.ButtonReadAndStore.ImageVerticalAlign = DorsaBex.Windows.Forms.ImageButton.VerticalAlignment.Top;
            this.ButtonReadAndStore.Location = new System.Drawing.Point(83, 3);
            this.ButtonReadAndStore.Name = "ButtonReadAndStore";
            this.ButtonReadAndStore.Size = new System.Drawing.Size(73, 65);
            this.ButtonReadAndStore.TabIndex = 6;
            this.ButtonReadAndStore.Text = "";
            this.ButtonReadAndStore.TextHorizontalAlign = DorsaBex.Windows.Forms.ImageButton.HorizontalAlignment.Left;
            this.ButtonReadAndStore.TextVerticalAlign = DorsaBex.Windows.Forms.ImageButton.VerticalAlignment.Center;
            this.ButtonReadAndStore.Click += new System.EventHandler(this.ButtonReadAndStore_Click);
            // 
            // ButtonGPSListener
            // 
            this.ButtonGPSListener.BackColor = System.Drawing.Color.White;
            this.ButtonGPSListener.BackgroundImage = null;
            this.ButtonGPSListener.BorderColor = System.Drawing.Color.Transparent;
            this.ButtonGPSListener.ForegroundImage = null;
            this.ButtonGPSListener.HighlightColor = System.Drawing.Color.Wheat;
            this.ButtonGPSListener.ImageHorizontalAlign = DorsaBex.Windows.Forms.ImageButton.HorizontalAlignment.Left;
            this.ButtonGPSListener.ImageVerticalAlign = DorsaBex.Windows.Forms.ImageButton.VerticalAlignment.Top;
            this.ButtonGPSListener.Location = new System.Drawing.Point(4, 144);
            this.ButtonGPSListener.Name = "ButtonGPSListener";
            this.ButtonGPSListener.Size = new System.Drawing.Size(73, 65);
            this.ButtonGPSListener.TabIndex = 5;
            this.ButtonGPSListener.Text = "";
            this.ButtonGPSListener.TextHorizontalAlign = DorsaBex.Windows.Forms.ImageButton.HorizontalAlignment.Left;
            this.ButtonGPSListener.TextVerticalAlign = DorsaBex.Windows.Forms.ImageButton.VerticalAlignment.Center;
            this.ButtonGPSListener.Click += new System.EventHandler(this.ButtonGPSListener_Click);
            // 
            // ButtonCOMMessenger
            // 
            this.ButtonCOMMessenger.BackColor = System.Drawing.Color.White;
            this.ButtonCOMMessenger.BackgroundImage = null;
            this.ButtonCOMMessenger.BorderColor = System.Drawing.Color.Transparent;
            this.ButtonCOMMessenger.ForegroundImage = null;
            this.ButtonCOMMessenger.HighlightColor = System.Drawing.Color.Wheat;
            this.ButtonCOMMessenger.ImageHorizontalAlign = DorsaBex.Windows.Forms.ImageButton.HorizontalAlignment.Left;
            this.ButtonCOMMessenger.ImageVerticalAlign = DorsaBex.Windows.Forms.ImageButton.VerticalAlignment.Top;
            this.ButtonCOMMessenger.Location = new System.Drawing.Point(83, 144);
            this.ButtonCOMMessenger.Name = "ButtonCOMMessenger";
            this.ButtonCOMMessenger.Size = new System.Drawing.Size(73, 65);
            this.ButtonCOMMessenger.TabIndex = 4;
            this.ButtonCOMMessenger.Text = "";
            this.ButtonCOMMessenger.TextHorizontalAlign = DorsaBex.Windows.Forms.ImageButton.HorizontalAlignment.Left;
            this.ButtonCOMMessenger.TextVerticalAlign = DorsaBex.Windows.Forms.ImageButton.VerticalAlignment.Center;
            this.ButtonCOMMessenger.Click += new System.EventHandler(this.ButtonCOMMessenger_Click);
            // 
            // VerticaliManMenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(320, 212);
            this.ControlBox = false;
            this.Controls.Add(this.ButtonQuit);
            this.Controls.Add(this.ButtonSVProg);
            this.Controls.Add(this.ButtonBluetooth);
            this.Controls.Add(this.ButtonSystemInfo);
            this.Controls.Add(this.ButtonReadersManager);
            this.Controls.Add(this.ButtonNetworkTestClient);
            this.Controls.Add(this.ButtonKeyboardTest);
            this.Controls.Add(this.ButtonBarcodePrinter);
            this.Controls.Add(this.ButtonReadAndStore);
            this.Controls.Add(this.ButtonGPSListener);
            this.Controls.Add(this.ButtonCOMMessenger);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "VerticaliManMenu";
            this.Text = "iMan Menu";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.MainWindow_Load);
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button1;
        private DorsaBex.Windows.Forms.ImageButton ButtonCOMMessenger;
        private DorsaBex.Windows.Forms.ImageButton ButtonGPSListener;
        private DorsaBex.Windows.Forms.ImageButton ButtonReadAndStore;
        private DorsaBex.Windows.Forms.ImageButton ButtonBarcodePrinter;
        private DorsaBex.Windows.Forms.ImageButton ButtonSystemInfo;
        private DorsaBex.Windows.Forms.ImageButton ButtonReadersManager;
        private DorsaBex.Windows.Forms.ImageButton ButtonNetworkTestClient;
        private DorsaBex.Windows.Forms.ImageButton ButtonKeyboardTest;
        private DorsaBex.Windows.Forms.ImageButton ButtonQuit;
        private DorsaBex.Windows.Forms.ImageButton ButtonSVProg;
        private DorsaBex.Windows.Forms.ImageButton ButtonBluetooth;
    }
}
