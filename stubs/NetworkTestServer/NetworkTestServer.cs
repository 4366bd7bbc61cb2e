// Stand-in for the network test server that NetworkTestClient talks to, built on the
// project's own NetworkMessageListener, NetworkMessageClient and messages:
//   VersionMessage "client_version" -> answered with VersionMessage "server_version" 1.0;
//   CallMessage "test_slave"        -> starts a test: TestMessage("test_master", 1, N) with
//                                      generated data; each TestMessage "test_slave" that comes
//                                      back must equal the next of this server's own
//                                      GenerateNext() sequence and is answered renamed
//                                      "test_master"; a wrong one ends the connection;
//   CallMessage "disconnect"        -> ends the client's connection.
// Usage: NetworkTestServer <address> <port>   (the client dials port 246)
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using DorsaBex.IMan.NetworkMessages;

namespace DorsaBex.IMan
{
    public class NetworkTestServer
    {
        public const int MessageCount = 50;
        public const int DataSize = 512;

        private NetworkMessageListener listener = new NetworkMessageListener();
        private Dictionary<NetworkMessageClient, TestMessage> last_sent = new Dictionary<NetworkMessageClient, TestMessage>();

        public NetworkTestServer(IPEndPoint endpoint)
        {
            listener.ClientConnected += new NetworkMessageListener.ClientConnectedHadler(listener_ClientConnected);
            listener.StartListening(endpoint);
        }

        public void Stop()
        {
            listener.StopListening();
        }

        private void listener_ClientConnected(NetworkMessageListener sender, NetworkMessageClient client)
        {
            client.MessageReceived += new NetworkMessageClient.MessageReceivedHandler(client_MessageReceived);
        }

        private void client_MessageReceived(NetworkMessageClient client, Message message)
        {
            CallMessage call = message as CallMessage;
            if (call == null)
                return;

            if (call is VersionMessage && call.ProcedureName == "client_version")
            {
                client.SendMessage(new VersionMessage("server_version", 1, 0));
            }
            else if (call is TestMessage && call.ProcedureName == "test_slave")
            {
                TestMessage expected;
                lock (last_sent)
                {
                    last_sent.TryGetValue(client, out expected);
                }
                TestMessage answer = new TestMessage((TestMessage)call);
                answer.ProcedureName = "test_master";
                expected = (expected == null) ? null : expected.GenerateNext();
                if (expected == null || !answer.Equals(expected))
                {
                    client.Disconnect();
                    return;
                }
                Send(client, answer);
            }
            else if (call.Type == Message.MessageType.Call && call.ProcedureName == "test_slave")
            {
                TestMessage first = new TestMessage("test_master", 1, MessageCount);
                first.GenerateData(DataSize);
                Send(client, first);
            }
            else if (call.Type == Message.MessageType.Call && call.ProcedureName == "disconnect")
            {
                lock (last_sent)
                {
                    last_sent.Remove(client);
                }
                client.Disconnect();
            }
        }

        private void Send(NetworkMessageClient client, TestMessage message)
        {
            lock (last_sent)
            {
                last_sent[client] = message;
            }
            client.SendMessage(message);
        }

        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("Usage: NetworkTestServer <address> <port>");
                return;
            }
            new NetworkTestServer(new IPEndPoint(IPAddress.Parse(args[0]), int.Parse(args[1])));
            Console.WriteLine("Listening on " + args[0] + ":" + args[1]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
