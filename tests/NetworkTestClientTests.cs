using System;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using DorsaBex.IMan.NetworkMessages;
using Xunit;

namespace DorsaBex.IMan.Tests
{
    /// <summary>
    /// The client dials the fixed port 246, so the test server listens there on 127.0.0.1 (the
    /// tests run as root).
    /// </summary>
    public class NetworkTestClientTests
    {
        static readonly IPEndPoint Server = new IPEndPoint(IPAddress.Loopback, 246);

        static NetworkTestClient Start()
        {
            return Ui.Show(new NetworkTestClient());
        }

        static void SelectLoopback(NetworkTestClient form)
        {
            ListView list = Ui.Get<ListView>(form, "AdaptersListView");
            list.Items.Cast<ListViewItem>().Single(i => i.SubItems[2].Text == "127.0.0.1").Selected = true;
            Ui.Pump(50);
            Ui.Get<TextBox>(form, "ServerIPTextBox").Text = "127.0.0.1";
        }

        [Fact]
        public void AdaptersAreListedAndSelectingOneOffersItsGateway()
        {
            NetworkTestClient form = Start();
            ListView list = Ui.Get<ListView>(form, "AdaptersListView");
            ListViewItem loopback = list.Items.Cast<ListViewItem>().Single(i => i.SubItems[2].Text == "127.0.0.1");
            // The columns are name, type, address and MAC.
            Assert.Equal(new[] { "lo", "LAN", "127.0.0.1", "00-00-00-00-00-00" }, loopback.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
            // The start button stays disabled until an adapter is selected.
            Assert.False(Ui.Get<Button>(form, "StartTestButton").Enabled);
            loopback.Selected = true;
            Ui.Pump(50);
            Assert.True(Ui.Get<Button>(form, "StartTestButton").Enabled && Ui.Get<Button>(form, "TestConnectionButton").Enabled);
            Assert.Equal("0.0.0.0", Ui.Get<TextBox>(form, "ServerIPTextBox").Text);
            form.Close();
        }

        [Fact]
        public void TestConnectionReportsTheServerVersionOrWhyNot()
        {
            using (Modal modal = new Modal())
            {
                NetworkTestClient form = Start();
                SelectLoopback(form);
                Button test = Ui.Get<Button>(form, "TestConnectionButton");
                // This click comes before any server listens on port 246, so it must fail with the
                // connectivity message.
                Ui.Click(test);
                NetworkTestServer server = new NetworkTestServer(Server);
                Ui.Pump(600);
                Ui.Click(test);
                // With the server up, the status bar shows the server's version.
                Assert.Equal("Server is on-line (1.0)", Ui.Get<StatusBar>(form, "StatusBar").Text);
                server.Stop();
                // An address that does not parse gets its own message, not the connect failure,
                // even though the server has already stopped.
                Ui.Get<TextBox>(form, "ServerIPTextBox").Text = "127.0.0.x";
                Ui.Click(test);
                Assert.Equal(new[] { "Couldn't connect to server. Check server IP address and network connectivity.",
                    "Connection succesfull! Server vestion: 1.0", "Server IP address is invalid" }, modal.Messages);
                form.Close();
            }
        }

        [Fact]
        public void MessageTestRunsToTheEndAgainstTheTestServer()
        {
            NetworkTestServer server = new NetworkTestServer(Server);
            using (Modal modal = new Modal())
            {
                NetworkTestClient form = Start();
                SelectLoopback(form);
                ProgressBar bar = Ui.Get<ProgressBar>(form, "TestProgressBar");
                int filled = 0;
                // When the result box appears, this records the bar's value if the bar is full and
                // -1 otherwise. An expected 50 therefore means the bar had reached a maximum of 50
                // before the box showed.
                modal.Shown = text => filled = bar.Value == bar.Maximum ? bar.Value : -1;
                Ui.Pump(600);
                Ui.Click(Ui.Get<Button>(form, "StartTestButton"));
                Assert.True(Ui.Until(() => modal.Messages.Count == 1, 30000));
                // All 50 messages were sent and answered.
                Assert.Equal("Test completed. 50 of 50 total messages transfered.", modal.Messages[0]);
                Assert.Equal(50, filled);
                // The start button is enabled again once the test has ended.
                Assert.True(Ui.Until(() => Ui.Get<Button>(form, "StartTestButton").Enabled));
                form.Close();
            }
            server.Stop();
        }

        [Fact]
        public void AWrongAnswerEndsTheTestAsBadServerResponse()
        {
            bool version_only = false;
            NetworkMessageListener bad_server = new NetworkMessageListener();
            // A reply is built for every message the client sends: a TestMessage with id 1 and 16
            // generated bytes, or, when the client's message is a TestMessage, one with the same
            // Id and 16 zero bytes. With version_only set, a VersionMessage goes out instead, and
            // a "disconnect" call gets no reply.
            bad_server.ClientConnected += (listener, client) => client.MessageReceived += (c, message) =>
            {
                TestMessage answer = new TestMessage("test_master", 1, 10);
                answer.GenerateData(16);
                if (message is TestMessage)
                    answer = new TestMessage("test_master", ((TestMessage)message).Id, 10) { Data = new byte[16] };
                if (version_only)
                    c.SendMessage(new VersionMessage("server_version", 1, 0));
                else if (((CallMessage)message).ProcedureName != "disconnect")
                    c.SendMessage(answer);
            };
            bad_server.StartListening(Server);
            using (Modal modal = new Modal())
            {
                NetworkTestClient form = Start();
                SelectLoopback(form);
                Ui.Pump(600);
                Ui.Click(Ui.Get<Button>(form, "StartTestButton"));
                Assert.True(Ui.Until(() => modal.Messages.Count == 1, 30000));
                // Against these replies the client stops after counting 2 of 10 messages.
                Assert.Equal("Bad server response. 2 of 10 total messages transfered.", modal.Messages[0]);

                // An answer that is no test message ends the test too, and the view comes back.
                version_only = true;
                Assert.True(Ui.Until(() => Ui.Get<Button>(form, "StartTestButton").Enabled));
                Ui.Click(Ui.Get<Button>(form, "StartTestButton"));
                Assert.True(Ui.Until(() => modal.Messages.Count == 2, 10000));
                // This time the text carries no count.
                Assert.Equal("Bad server response", modal.Messages[1]);
                Assert.True(Ui.Until(() => Ui.Get<Button>(form, "StartTestButton").Enabled));
                form.Close();
            }
            bad_server.StopListening();
        }
    }
}
