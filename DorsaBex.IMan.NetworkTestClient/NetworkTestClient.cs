/*
 * Lists the device's network adapters and uses one shared message client to talk to a server on a
 * fixed port, either as a version probe or as a message-exchange test. In a test, the Start
 * handler makes the connection and receives the server's first message, then subscribes the
 * client's event handlers. Each later message from the server is checked against the message the
 * form expects next, and the form answers with the following message in the sequence. EndTest is
 * the single exit from a test: it unsubscribes the handlers, reports the result, disconnects and
 * re-enables the controls. The status, progress and enable helpers check InvokeRequired, so client
 * callbacks can update the form through them.
 */
using System;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;

using DorsaBex.IMan.NetworkMessages;
using Message = DorsaBex.IMan.NetworkMessages.Message;

namespace DorsaBex.IMan
{
    public partial class NetworkTestClient : Form
    {
        /// <summary>
        /// Both the version probe and the test connect to this port, combined with the address
        /// typed in the IP box.
        /// </summary>
        private const int server_port = 246;

        /// <summary>
        /// These delegates let EnableView, SetProgress and SetStatus invoke themselves again on the
        /// UI thread.
        /// </summary>
        private delegate void EnableViewDelegate(bool enabled);
        private delegate void SetProgressDelegate(int num, int total);
        private delegate void SetStatusDelegate(string status_text);

        /// <summary>
        /// The order of this list matches the order of the list view rows, and GetSelectedAdapter
        /// relies on that to map a selected row index back to an adapter.
        /// </summary>
        private List<CEAPI.AdapterInfo> adapters = new List<CEAPI.AdapterInfo>();
        /// <summary>
        /// Set on every selection change; Start does nothing while it is null.
        /// </summary>
        private CEAPI.AdapterInfo current_adapter = null;

        /// <summary>
        /// One client instance serves the probe, the test and the close handler, so only one of
        /// them can use the connection at a time.
        /// </summary>
        private NetworkMessageClient nm_client = new NetworkMessageClient();

        public NetworkTestClient()
        {
            InitializeComponent();
            adapters = CEAPI.GetAdapters();
            FillAdaptersList();

            orientation_detector = new CEAPI.OrientationDetector(this);
            orientation_detector.OrientationChangedToHorizontal += new CEAPI.OrientationDetector.OrientationChangedHandler(orientation_detector_OrientationChangedToHorizontal);
            orientation_detector.OrientationChangedToVertical += new CEAPI.OrientationDetector.OrientationChangedHandler(orientation_detector_OrientationChangedToVertical);
            orientation_detector.Check();
        }

        /// <summary>
        /// These coordinates repeat the designer layout, so a change to one should be copied to the
        /// other.
        /// </summary>
        private void orientation_detector_OrientationChangedToHorizontal(object sender, CEAPI.ScreenOrientation previous_orientation, CEAPI.ScreenOrientation current_orientation)
        {
            SuspendLayout();

            // Switching to Normal and back to Maximized makes the form maximize again at the new
            // screen size before the controls are placed.
            WindowState = FormWindowState.Normal;
            WindowState = FormWindowState.Maximized;

            StartTestButton.Location = new Point(243, 126);
            StartTestButton.Size = new Size(72, 31);
            TestProgressBar.Location = new Point(3, 126);
            TestProgressBar.Size = new Size(234, 31);
            StatusBar.Location = new Point(0, 163);
            StatusBar.Size = new Size(318, 24);

            ServerIPTextBox.Location = new Point(78, 3);
            ServerIPTextBox.Size = new Size(117, 23);
            label1.Location = new Point(3, 6);
            label1.Size = new Size(69, 20);
            TestConnectionButton.Location = new Point(201, 3);
            TestConnectionButton.Size = new Size(114, 23);
            AdaptersListView.Location = new Point(3, 32);
            AdaptersListView.Size = new Size(312, 88);

            ResumeLayout();
            Invalidate();
        }

        /// <summary>
        /// The portrait layout puts the two buttons side by side under the IP box, gives the
        /// adapter list more height, and moves the progress bar and status bar lower.
        /// </summary>
        private void orientation_detector_OrientationChangedToVertical(object sender, CEAPI.ScreenOrientation previous_orientation, CEAPI.ScreenOrientation current_orientation)
        {
            SuspendLayout();

            WindowState = FormWindowState.Normal;
            WindowState = FormWindowState.Maximized;

            StartTestButton.Location = new Point(131, 32);
            StartTestButton.Size = new Size(104, 31);
            TestProgressBar.Location = new Point(4, 208);
            TestProgressBar.Size = new Size(231, 31);
            StatusBar.Location = new Point(0, 245);
            StatusBar.Size = new Size(238, 24);

            ServerIPTextBox.Location = new Point(78, 3);
            ServerIPTextBox.Size = new Size(157, 23);
            label1.Location = new Point(3, 6);
            label1.Size = new Size(69, 20);
            TestConnectionButton.Location = new Point(3, 32);
            TestConnectionButton.Size = new Size(122, 31);
            AdaptersListView.Location = new Point(4, 69);
            AdaptersListView.Size = new Size(231, 133);

            ResumeLayout();
            Invalidate();
        }

        /// <summary>
        /// Because this field is static, each new form built replaces the detector held here.
        /// </summary>
        static CEAPI.OrientationDetector orientation_detector;


        /// <summary>
        /// Adds one row per adapter: name, "WLAN" or "LAN", IP, and MAC, matching the four designer
        /// columns in that order.
        /// </summary>
        private void FillAdaptersList()
        {
            AdaptersListView.Items.Clear();
            foreach (CEAPI.AdapterInfo adapter in adapters)
            {
                AdaptersListView.Items.Add(new ListViewItem(new string[] { adapter.Name, adapter.IsWireless ? "WLAN" : "LAN", adapter.IpAddress.ToString(), MacToString(adapter.Address) }));
            }
        }

        /// <summary>
        /// Writes each byte as two lower-case hex digits joined by dashes, so {0x00, 0x1A, 0xFF}
        /// becomes "00-1a-ff". An input shorter than two bytes gives an empty string. The capacity
        /// of three characters per byte covers two digits and one dash.
        /// </summary>
        private string MacToString(byte[] mac_bytes)
        {
            if (mac_bytes.Length < 2)
                return "";

            StringBuilder mac_string = new StringBuilder(mac_bytes.Length * 3);

            mac_string.AppendFormat("{0:x2}", mac_bytes[0]);
            for (int i = 1; i < mac_bytes.Length; ++i)
                mac_string.AppendFormat("-{0:x2}", mac_bytes[i]);

            return mac_string.ToString();
        }

        /// <summary>
        /// Returns null unless exactly one row is selected and its index falls inside the adapters
        /// list.
        /// </summary>
        private CEAPI.AdapterInfo GetSelectedAdapter()
        {
            if (AdaptersListView.SelectedIndices.Count != 1)
                return null;

            if (AdaptersListView.SelectedIndices[0] >= adapters.Count)
                return null;

            return adapters[AdaptersListView.SelectedIndices[0]];
        }

        /// <summary>
        /// Invoke is synchronous, so when this is called from another thread it returns only after
        /// the controls have changed.
        /// </summary>
        private void EnableView(bool enabled)
        {
            if (InvokeRequired)
            {
                Invoke(new EnableViewDelegate(EnableView), enabled);
                return;
            }

            ServerIPTextBox.Enabled = enabled;
            TestConnectionButton.Enabled = enabled;
            AdaptersListView.Enabled = enabled;
            StartTestButton.Enabled = enabled;
        }





        /// <summary>
        /// Marked volatile because the Disconnected handler reads it. It becomes true when the
        /// first test message is accepted and false again in EndTest.
        /// </summary>
        private volatile bool in_test_mode = false;
        /// <summary>
        /// The message the server must send next. It is seeded from a copy of the first request and
        /// advanced by GenerateNext after each match.
        /// </summary>
        private TestMessage next_test_message = null;

        private void StartTestButton_Click(object sender, EventArgs e)
        {
            // This guard covers the case where the button is enabled while no single adapter is
            // selected.
            if (current_adapter == null)
                return;

            EnableView(false);

            IPEndPoint server = null;
            try
            {
                server = new IPEndPoint(IPAddress.Parse(ServerIPTextBox.Text), server_port);
            }
            catch (FormatException)
            {
                ServerIPTextBox.SelectAll();
                MessageBox.Show("Server IP address is invalid", "Misformatted IP address", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                EnableView(true);
                return;
            }

            SetStatus("Trying to connect...");
            // This replaces the previous status at once with the same text plus the endpoint.
            SetStatus("Trying to connect to "+server.ToString()+"...");
            SetProgress(0, 1);

            if (nm_client.Connect(server))
            {
                SetStatus("Server is on-line");
                // Progress moves through three handshake steps here: connected, call sent, reply
                // received.
                SetProgress(1, 3);

                //send call to establish test session
                nm_client.SendMessage(new CallMessage("test_slave"));
                SetProgress(2, 3);

                //getting response and checking if it is valid
                Message response = nm_client.ReceiveMessage(3000);
                // A null reply also fails this check and ends as "Bad server response".
                if (response is TestMessage)
                {
                    TestMessage response_message = (TestMessage)response;

                    //check if it is server mode
                    if (response_message.ProcedureName != "test_master")
                    {
                        // Passing -1 for both counts means EndTest shows only the summary. Because
                        // progress then equals total, the bar is also reset to 0 of 1.
                        EndTest("Server cannot be the test server.", "Test error", MessageBoxIcon.Warning, -1, -1);
                        return;
                    }
                    SetStatus("Starting test...");

                    // The handlers are attached only after the handshake succeeds, and EndTest
                    // detaches them, so they are active only during a test.
                    nm_client.MessageReceived += nm_client_TestMessageReceived;
                    nm_client.ConnectionError += nm_client_TestConnectionError;
                    nm_client.Disconnected += nm_client_Disconnected;

                    // ReceiveMessage has already consumed the first test message, so it is passed
                    // to the handler directly to start the exchange.
                    nm_client_TestMessageReceived(nm_client, response_message);
                }
                else
                {
                    EndTest("Bad server response", "Test error", MessageBoxIcon.Warning, -1, -1);
                }
            }
            else
            {
                EndTest("Could not connect to server. Check server IP address and network connectivity.", "Connection error", MessageBoxIcon.Warning, -1, -1);
            }
        }

        void nm_client_Disconnected(NetworkMessageClient sender, EndPoint endpoint)
        {
            // A disconnect outside a running test is not reported.
            if (in_test_mode)
                EndTest("Disconnected from server", "Connection error", MessageBoxIcon.Warning, -1, -1);
        }

        void nm_client_TestConnectionError(NetworkMessageClient sender, Exception exception)
        {
            EndTest(exception.Message, "Connection error", MessageBoxIcon.Warning, -1, -1);
        }

        

        /// <summary>
        /// Messages that are not TestMessage are ignored. A "test_master" message is renamed to
        /// "test_slave" before it is compared, so both the stored expected message and the replies
        /// built from it use the slave name.
        /// </summary>
        void nm_client_TestMessageReceived(NetworkMessageClient sender, Message message)
        {
            if (!(message is TestMessage))
                return;

            TestMessage request_message = (TestMessage)message;
            if (request_message.ProcedureName == "test_master")
            {
                request_message.ProcedureName = "test_slave";
            }
            else
            {
                EndTest("Unknown server response: " + request_message.ProcedureName, "Test error", MessageBoxIcon.Warning, request_message.Id, request_message.TotalCount);
                return;
            }
            
            // On the first message, the expected message is a copy of the request itself.
            if (!in_test_mode)
            {
                in_test_mode = true;
                next_test_message = new TestMessage(request_message);
            }

            // Any message other than the expected one ends the test, and the dialog reports the
            // request's Id against its TotalCount.
            if (!request_message.Equals(next_test_message))
            {
                EndTest("Bad server response", "Test error", MessageBoxIcon.Warning, request_message.Id, request_message.TotalCount);
                return;
            }

            // For example, Id 4 with TotalCount 10 sets the bar to 4 out of 10.
            SetProgress(request_message.Id, request_message.TotalCount);

            // When GenerateNext returns null the sequence has no further messages, and the test
            // ends as a success.
            next_test_message = next_test_message.GenerateNext();
            if (next_test_message == null)
            {
                EndTest("Test completed", "Test success", MessageBoxIcon.Information, request_message.Id, request_message.TotalCount);
                return;
            }


            // The reply sent is the new expected message, and the server's next message must equal
            // it.
            if (!sender.SendMessage(next_test_message))
            {
                EndTest("Couldn't send response to test server", "Connection error", MessageBoxIcon.Warning, request_message.Id, request_message.TotalCount);
                return;
            }
        }



        /// <summary>
        /// The handlers are detached and the flag cleared before anything else, so messages
        /// arriving later are not processed. With total 10 and progress 7, the dialog reads
        /// "summary. 7 of 10 total messages transfered." The bar is reset only when progress equals
        /// total, which covers a completed run and the -1/-1 failures. Every path ends by asking
        /// the server to disconnect, closing the connection and re-enabling the controls.
        /// </summary>
        private void EndTest(string summary, string caption, MessageBoxIcon icon, int progress, int total)
        {
            nm_client.MessageReceived -= nm_client_TestMessageReceived;
            nm_client.ConnectionError -= nm_client_TestConnectionError;
            nm_client.Disconnected -= nm_client_Disconnected;
            in_test_mode = false;

            SetStatus(caption);
            if (total > 0)
                MessageBox.Show(summary + ". " + progress.ToString() + " of " + total.ToString() + " total messages transfered.", caption, MessageBoxButtons.OK, icon, MessageBoxDefaultButton.Button1);
            else
                MessageBox.Show(summary, caption, MessageBoxButtons.OK, icon, MessageBoxDefaultButton.Button1);

            if (progress == total)
                SetProgress(0, 1);

            nm_client.SendMessage(new CallMessage("disconnect"));
            nm_client.Disconnect();
            EnableView(true);
        }














        /// <summary>
        /// Connects, sends a version request and waits for the reply using 3000 as the timeout
        /// argument. No reply is reported as off-line even though the connection was made. A reply
        /// of another type, or with a procedure name other than "server_version", is reported as an
        /// unknown version.
        /// </summary>
        private void TestConnectionButton_Click(object sender, EventArgs e)
        {
            EnableView(false);


            IPEndPoint server = null;
            try
            {
                server = new IPEndPoint(IPAddress.Parse(ServerIPTextBox.Text), server_port);
            }
            catch (FormatException)
            {
                ServerIPTextBox.Select(0, ServerIPTextBox.Text.Length);
                MessageBox.Show("Server IP address is invalid", "Misformatted IP address", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                EnableView(true);
                return;
            }


            SetStatus("Trying to connect...");
            SetStatus("Trying to connect to " + server.ToString() + "...");

            if (nm_client.Connect(server))
            {
                SetStatus("Server is on-line");

                //sending version request
		nm_client.SendMessage(new VersionMessage("client_version", 1, 1));
                Message response = nm_client.ReceiveMessage(3000);
                if (response != null)
                {
                    if (response is VersionMessage)
                    {
                        VersionMessage response_message = (VersionMessage)response;
                        if (response_message.ProcedureName == "server_version")
                        {
                            try
                            {
                                SetStatus("Server is on-line (" + response_message.Major + "." + response_message.Minor + ")");

                                MessageBox.Show("Connection succesfull! Server vestion: " + response_message.Major + "." + response_message.Minor, "Connection status", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                            }
                            catch (ArgumentOutOfRangeException)
                            {
                                SetStatus("Server is on-line (unknown version)");

                                MessageBox.Show("Connected to server with unknown version (version data is malformed).", "Connection status", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                            }
                        }
                        else
                        {
                            SetStatus("Server is on-line (unknown version)");

                            MessageBox.Show("Connected to server with unknown version (unknown version command: " + response_message.ProcedureName + ").", "Connection status", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                        }
                    }
                    else
                    {
                        SetStatus("Server is on-line (unknown version)");

                        MessageBox.Show("Connected to server with unknown version.", "Connection status", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                    }
                }
                else
                {
                    SetStatus("Server is off-line");

                    MessageBox.Show("Couldn't get response from server. Check your firewall settings.", "Connection status", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                }

                // Whatever the reply was, an open connection is closed here with a disconnect call
                // followed by Disconnect.
                nm_client.SendMessage(new CallMessage("disconnect"));
                nm_client.Disconnect();
            }
            else
            {
                SetStatus("Server is off-line");

                MessageBox.Show("Couldn't connect to server. Check server IP address and network connectivity.", "Connection status", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }

            EnableView(true);
        }


        /// <summary>
        /// Selecting an adapter enables both buttons and overwrites the IP box with that adapter's
        /// gateway. Clearing the selection disables the buttons but leaves the typed text as it is.
        /// </summary>
        private void AdaptersListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            current_adapter = GetSelectedAdapter();
            if (current_adapter != null)
            {
                StartTestButton.Enabled = true;
                TestConnectionButton.Enabled = true;
                ServerIPTextBox.Text = current_adapter.Gateway.ToString();
            }
            else
            {
                StartTestButton.Enabled = false;
                TestConnectionButton.Enabled = false;
            }
        }

        private void SetProgress(int num, int total)
        {
            if (InvokeRequired)
            {
                Invoke(new SetProgressDelegate(SetProgress), num, total);
                return;
            }

            // The value is set before the maximum. An ObjectDisposedException is ignored, so
            // updates that arrive after the form is gone do nothing.
            try
            {
                TestProgressBar.Value = num;
                TestProgressBar.Maximum = total;
            }
            catch (ObjectDisposedException)
            { }
        }

        private void SetStatus(string status_text)
        {
            if (InvokeRequired)
            {
                Invoke(new SetStatusDelegate(SetStatus), status_text);
                return;
            }

            try
            {
                StatusBar.Text = status_text;
                // Update repaints the status bar at once, because the click handlers block the UI
                // thread during Connect and ReceiveMessage.
                StatusBar.Update();
            }
            catch (ObjectDisposedException)
            { }
        }

        /// <summary>
        /// A connection still open when the form closes gets a disconnect call before Disconnect.
        /// </summary>
        private void NetworkTestClient_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (nm_client != null)
            {
                if (nm_client.IsConnected)
                {
                    nm_client.SendMessage(new CallMessage("disconnect"));
                    nm_client.Disconnect();
                }
            }
            adapters.Clear();
        }
    }
}
