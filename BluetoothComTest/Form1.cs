/*
 * A window that shows the local Bluetooth radio's details, searches for nearby devices, pairs with
 * a chosen one using a PIN, and sends a line of text to it over a Bluetooth serial link. Loading
 * the form fills the radio tab. A search click starts a worker thread, while a timer moves the
 * progress bar, and the worker hands its results back through Invoke to AssignDataSource, which
 * fills the list and restores the controls. Pairing and sending both pick from the shared devices
 * array by the list's selected index, so they do nothing until a search has completed.
 */
namespace BluetoothComTest
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;

    using InTheHand.Net;
    using InTheHand.Net.Bluetooth;
    using InTheHand.Net.Bluetooth.AttributeIds;
    using InTheHand.Net.Ports;
    using InTheHand.Net.Sockets;

    using Microsoft.Win32;

    public class Form1 : Form
    {
        /// <summary>
        /// Holds AssignDataSource so the worker thread can pass it to Invoke; it must be set before
        /// any search starts.
        /// </summary>
        private SendDataSource myDataSourceDelegate;

        public Form1()
        {
            // The cursor stays hidden except while waiting. Every Show below is paired with a
            // Hide.
            Cursor.Hide();
            InitializeComponent();

            this.myDataSourceDelegate = AssignDataSource;
        }

        private static void GetBluetoothComPort()
        {
            RegistryKey key
                = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
                    @"Software\Microsoft\Bluetooth\Serial\Ports",
                    writable: false);
            // Subkeys whose names do not parse as a Bluetooth address are skipped.
            foreach (string addrKeyName in key.GetSubKeyNames())
            {
                // Filter out corruption in the areas we are interested in.
                try
                {
                    BluetoothAddress.Parse(addrKeyName);
                }
                catch (FormatException)
                {
                    // Skip.
                    continue;
                }

                RegistryKey btAddressKey = key.OpenSubKey(addrKeyName);
                string port = (string)btAddressKey.GetValue("Port");
            }
        }

        /// <summary>
        /// Writes one line per radio property into labelMyRadio; called once from Form1_Load.
        /// </summary>
        private void BluetoothInfo()
        {
            // Any failure here, including having no radio at all, ends the application.
            try
            {
                BluetoothRadio primaryRadio = BluetoothRadio.PrimaryRadio;

                var info = new StringBuilder();

                info.AppendLine("Name :" + primaryRadio.Name);
                info.AppendLine("MAC :" + primaryRadio.LocalAddress);

                info.AppendLine("Mode :" + primaryRadio.Mode);
                info.AppendLine("Class :" + primaryRadio.ClassOfDevice);
                // The whole class of device is shown first, then its Device and Service parts
                // separately.
                info.AppendLine("Device :" + primaryRadio.ClassOfDevice.Device);
                info.AppendLine("Service :" + primaryRadio.ClassOfDevice.Service);
                this.labelMyRadio.Text = info.ToString();
            }
            catch (Exception)
            {
                MessageBox.Show("No known Blutooth Radio found!\nApplication will now exti.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                this.Close();
            }
        }

        /// <summary>
        /// Signature matches AssignDataSource so it can be marshalled through Control.Invoke with
        /// the array as its only argument.
        /// </summary>
        delegate void SendDataSource(BluetoothDeviceInfo[] devices);

        /// <summary>
        /// Runs only on the UI thread and undoes what the search click set up: it hides the bar,
        /// hides the cursor, shows the buttons again and stops the timer. An empty array leaves the
        /// list empty but still brings the buttons back.
        /// </summary>
        private void AssignDataSource(BluetoothDeviceInfo[] devices)
        {
            this.progressBar1.Visible = false;
            this.devices = devices;
            // List box items are added in the same order as the array, so SelectedIndex can index
            // devices directly.
            foreach (var device in devices)
            {
                this.listBoxDevicesList.Items.Add(device.DeviceName);
            }

            Cursor.Current = Cursors.Default;
            Cursor.Hide();
            this.buttonPair.Visible = true;
            this.buttonSearchforDevices.Visible = true;
            timer1.Enabled = false;
        }

        /// <summary>
        /// Replaced as a whole by each search and null until the first one finishes; the pair and
        /// send handlers index it by the list's SelectedIndex.
        /// </summary>
        BluetoothDeviceInfo[] devices = null;
        private void buttonSearchDorDevices_Click(object sender, EventArgs e)
        {
            // After this clear, SelectedIndex is -1 until new results arrive, so a Send click
            // during a search returns early instead of using the old array.
            this.listBoxDevicesList.Items.Clear();
            // DiscoverDevices blocks for the whole inquiry, so it runs off the UI thread. The
            // search and pair buttons stay hidden until AssignDataSource runs, which prevents a
            // second search from overlapping.
            Thread t = new Thread(this.SerachFordevices);
            Cursor.Current = Cursors.WaitCursor;
            Cursor.Show();
            // The cast applies to TotalSeconds before the multiply, so fractional seconds are
            // dropped: 10.24 s gives 10, times 10 gives a maximum of 100. The factor of 10 matches
            // the timer's default 100 ms interval, which gives ten ticks per second.
            BluetoothClient inquiry_client = new BluetoothClient();
            this.progressBar1.Maximum = (int)(inquiry_client.InquiryLength).TotalSeconds * 10;
            // This client only supplies InquiryLength; the worker creates its own for the actual
            // inquiry.
            inquiry_client.Close();
            this.progressBar1.Value = 0;
            this.buttonPair.Visible = false;
            this.buttonSearchforDevices.Visible = false;
            this.progressBar1.Visible = true;
            t.Start();
            // AssignDataSource cannot run before this handler returns, because Invoke waits for
            // the UI thread, so the timer is always disabled after it is enabled here.
            timer1.Enabled = true;
        }
        private void SerachFordevices()
        {
            BluetoothClient client = new BluetoothClient();

            // A failed search lists no devices, so the buttons come back.
            BluetoothDeviceInfo[] result = new BluetoothDeviceInfo[0];
            try
            {
                result = client.DiscoverDevices();
            }
            catch (Exception)
            {
            }
            // Reached whether or not discovery threw, since the catch swallows every exception.
            client.Close();

            // Controls may only be touched on the UI thread, so the results are marshalled back
            // with Invoke, which also blocks this worker until the list is filled.
            this.Invoke(this.myDataSourceDelegate, new object[] { result });
        }
        /// <summary>
        /// Each click opens a fresh connection, writes one line and tears everything down again in
        /// the finally block.
        /// </summary>
        private void buttonSendViaCOM_Click(object sender, EventArgs e)
        {

            System.IO.Ports.SerialPort serialPort1 = null;
            BluetoothSerialPort bluetoothSerialPort1 = null;

            // Nothing is sent until a device found by a search is selected.
            if (this.devices == null || this.listBoxDevicesList.SelectedIndex < 0)
            {
                return;
            }

            BluetoothClient client = new BluetoothClient();

            // Valid because the list was filled in array order and the guard above rules out -1.
            var device = this.devices[this.listBoxDevicesList.SelectedIndex];
            BluetoothAddress address = device.DeviceAddress;
            try
            {
                BluetoothEndPoint remoteEP
                    = new BluetoothEndPoint(address, BluetoothService.SerialPort);
                if (client.Connected)
                {
                    client.Close();
                }

                // This creates a virtual COM port bound to the remote device's serial port
                // service, which is then opened by name like any local port.
                bluetoothSerialPort1
                    = BluetoothSerialPort.CreateClient(remoteEP);

                // Only the port name is set, so the SerialPort defaults apply for speed and
                // framing.
                serialPort1 = new System.IO.Ports.SerialPort(
                    bluetoothSerialPort1.PortName);
                if (!serialPort1.IsOpen)
                {
                    serialPort1.Open();
                }

                // With the box checked, a tag "A1" goes out as A1, a tab, the day and month as two
                // digits with a four-digit year, then 24-hour time, and CR LF.
                if (checkBoxWithDate.Checked)
                {
                    // The tag is sent as typed; the tab separates it from the date.
                    serialPort1.Write(this.textBoxTag.Text + DateTime.Now.ToString("\tdd.MM.yyyy HH:mm:ss\r\n"));
                }
                else
                {
                    serialPort1.Write(this.textBoxTag.Text + "\r\n");
                }
                // The text is cleared only after a successful write, so it survives a failed send.
                this.textBoxTag.Text = "";

            }
            catch (Exception exc)
            {
                // Failures while creating the virtual port, opening it or writing all end here,
                // and the tag text stays in the box.
                MessageBox.Show(exc.Message);
            }
            finally
            {
                // The serial port is closed before the virtual port is removed, so no open handle
                // refers to a port that is gone.
                if (serialPort1 != null)
                {
                    serialPort1.Close();
                }
                if (bluetoothSerialPort1 != null)
                {
                    bluetoothSerialPort1.Close();
                }
                // The client is closed on every path, including the early failures.
                client.Close();
            }
        }

        /// <summary>
        /// Uses the PIN currently in textBoxPin, which InitializeComponent sets to 1111.
        /// </summary>
        private void buttonPair_Click(object sender, EventArgs e)
        {
            // Nothing is paired until a device found by a search is selected.
            if (this.devices == null || this.listBoxDevicesList.SelectedIndex < 0)
            {
                return;
            }

            Cursor.Current = Cursors.WaitCursor;
            Cursor.Show();

            var device = this.devices[this.listBoxDevicesList.SelectedIndex];
            BluetoothAddress address = device.DeviceAddress;
            // This call runs on the UI thread and blocks it until pairing completes.
            bool result = BluetoothSecurity.PairRequest(address, this.textBoxPin.Text);
            // The dialog is modal, so the cursor below is restored only after it is dismissed.
            if (result == false)
            {
                MessageBox.Show("Pair Request Failed.");
            }
            else
            {
                MessageBox.Show("Pair Request Successful.");
            }

            Cursor.Current = Cursors.Default;
            Cursor.Hide();
        }

        /// <summary>
        /// Fires at the timer's interval only between the search click and AssignDataSource, which
        /// switch it on and off.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            // Setting Value above Maximum throws, so the bar stops at full if the search outlasts
            // the estimate.
            if ((progressBar1.Value + 1) <= progressBar1.Maximum)
            {
                progressBar1.Value = progressBar1.Value + 1;
            }
        }

        /// <summary>
        /// Fills the radio tab, or shows the error and closes the form, before the user can act.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            this.BluetoothInfo();
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Label labelMyRadio;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.Button buttonSearchforDevices;
        private System.Windows.Forms.Button buttonSendViaCOM;
        private System.Windows.Forms.ListBox listBoxDevicesList;
        private System.Windows.Forms.TextBox textBoxPin;
        private System.Windows.Forms.Label labelPin;
        private System.Windows.Forms.TextBox textBoxTag;
        private System.Windows.Forms.CheckBox checkBoxWithDate;
        private System.Windows.Forms.Button buttonPair;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Timer timer1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds three tabs: radio details with the PIN box, the device list with search and pair,
        /// and the tag box with timestamp option and send. The pair button and the progress bar
        /// occupy the same spot, so the bar starts hidden and the search code shows one while
        /// hiding the other. The timer keeps its default interval, which the progress maximum
        /// relies on.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.textBoxPin = new System.Windows.Forms.TextBox();
            this.labelPin = new System.Windows.Forms.Label();
            this.labelMyRadio = new System.Windows.Forms.Label();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.buttonPair = new System.Windows.Forms.Button();
            this.listBoxDevicesList = new System.Windows.Forms.ListBox();
            this.buttonSearchforDevices = new System.Windows.Forms.Button();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.textBoxTag = new System.Windows.Forms.TextBox();
            this.checkBoxWithDate = new System.Windows.Forms.CheckBox();
            this.buttonSendViaCOM = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            //
            // tabControl1
            //
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Location = new System.Drawing.Point(3, 3);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(312, 178);
            this.tabControl1.TabIndex = 0;
            //
            // tabPage1
            //
            this.tabPage1.Controls.Add(this.textBoxPin);
            this.tabPage1.Controls.Add(this.labelPin);
            this.tabPage1.Controls.Add(this.labelMyRadio);
            this.tabPage1.Location = new System.Drawing.Point(4, 25);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(304, 149);
            this.tabPage1.Text = "Bluetooth";
            //
            // textBoxPin
            //
            this.textBoxPin.Location = new System.Drawing.Point(49, 110);
            this.textBoxPin.Name = "textBoxPin";
            this.textBoxPin.Size = new System.Drawing.Size(100, 23);
            this.textBoxPin.TabIndex = 2;
            this.textBoxPin.Text = "1111";
            //
            // labelPin
            //
            this.labelPin.Location = new System.Drawing.Point(3, 113);
            this.labelPin.Name = "labelPin";
            this.labelPin.Size = new System.Drawing.Size(40, 20);
            this.labelPin.Text = "PIN";
            //
            // labelMyRadio
            //
            this.labelMyRadio.Location = new System.Drawing.Point(3, 11);
            this.labelMyRadio.Name = "labelMyRadio";
            this.labelMyRadio.Size = new System.Drawing.Size(298, 96);
            //
            // tabPage3
            //
            this.tabPage3.Controls.Add(this.buttonPair);
            this.tabPage3.Controls.Add(this.listBoxDevicesList);
            this.tabPage3.Controls.Add(this.buttonSearchforDevices);
            this.tabPage3.Controls.Add(this.progressBar1);
            this.tabPage3.Location = new System.Drawing.Point(4, 25);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(304, 149);
            this.tabPage3.Text = "Available devices";
            //
            // buttonPair
            //
            this.buttonPair.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.buttonPair.Location = new System.Drawing.Point(3, 126);
            this.buttonPair.Name = "buttonPair";
            this.buttonPair.Size = new System.Drawing.Size(298, 20);
            this.buttonPair.TabIndex = 5;
            this.buttonPair.Text = "Pair";
            this.buttonPair.Click += new System.EventHandler(this.buttonPair_Click);
            //
            // listBoxDevicesList
            //
            this.listBoxDevicesList.Location = new System.Drawing.Point(3, 3);
            this.listBoxDevicesList.Name = "listBoxDevicesList";
            this.listBoxDevicesList.Size = new System.Drawing.Size(298, 98);
            this.listBoxDevicesList.TabIndex = 4;
            //
            // buttonSearchforDevices
            //
            this.buttonSearchforDevices.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.buttonSearchforDevices.Location = new System.Drawing.Point(3, 105);
            this.buttonSearchforDevices.Name = "buttonSearchforDevices";
            this.buttonSearchforDevices.Size = new System.Drawing.Size(298, 20);
            this.buttonSearchforDevices.TabIndex = 3;
            this.buttonSearchforDevices.Text = "Serach for Devices";
            this.buttonSearchforDevices.Click += new System.EventHandler(this.buttonSearchDorDevices_Click);
            //
            // progressBar1
            //
            this.progressBar1.Location = new System.Drawing.Point(3, 126);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(298, 20);
            this.progressBar1.Visible = false;
            //
            // tabPage2
            //
            this.tabPage2.Controls.Add(this.textBoxTag);
            this.tabPage2.Controls.Add(this.checkBoxWithDate);
            this.tabPage2.Controls.Add(this.buttonSendViaCOM);
            this.tabPage2.Location = new System.Drawing.Point(4, 25);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new System.Drawing.Size(304, 149);
            this.tabPage2.Text = "Send Data";
            //
            // textBoxTag
            //
            this.textBoxTag.Location = new System.Drawing.Point(3, 30);
            this.textBoxTag.Name = "textBoxTag";
            this.textBoxTag.Size = new System.Drawing.Size(187, 23);
            this.textBoxTag.TabIndex = 2;
            //
            // checkBoxWithDate
            //
            this.checkBoxWithDate.Location = new System.Drawing.Point(3, 3);
            this.checkBoxWithDate.Name = "checkBoxWithDate";
            this.checkBoxWithDate.Size = new System.Drawing.Size(137, 20);
            this.checkBoxWithDate.TabIndex = 1;
            this.checkBoxWithDate.Text = "With TimeStamp";
            //
            // buttonSendViaCOM
            //
            this.buttonSendViaCOM.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.buttonSendViaCOM.Location = new System.Drawing.Point(196, 30);
            this.buttonSendViaCOM.Name = "buttonSendViaCOM";
            this.buttonSendViaCOM.Size = new System.Drawing.Size(93, 20);
            this.buttonSendViaCOM.TabIndex = 0;
            this.buttonSendViaCOM.Text = "Send";
            this.buttonSendViaCOM.Click += new System.EventHandler(this.buttonSendViaCOM_Click);
            //
            // timer1
            //
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            //
            // Form1
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(318, 184);
            this.Controls.Add(this.tabControl1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form1";
            this.Text = "Bluetooth Test";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
