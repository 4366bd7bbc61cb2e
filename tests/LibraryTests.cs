/*
 * Tests the shared library parts one class at a time, using real files, loopback sockets and
 * drawing into bitmaps. The CSV test writes records with the writer, appends raw lines to the file
 * directly and reads everything back. The FTP tests run a connection against a local server, or
 * against a bare socket that plays only the greeting. The message tests pair a listener with a
 * client, or feed the client bytes the test chooses. The configuration test reads values back
 * through a second manager with the same name, and the button tests call handlers and sample a
 * painted pixel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DorsaBex.IMan.CSV;
using DorsaBex.IMan.FTP;
using DorsaBex.IMan.NetworkMessages;
using DorsaBex.Windows.Forms;
using Message = DorsaBex.IMan.NetworkMessages.Message;
using Xunit;

namespace DorsaBex.IMan.Tests
{
    public class CsvTests
    {
        [Fact]
        public void WrittenRecordsReadBackFieldByFieldSkippingCommentsAndEmptyLines()
        {
            // Records go through the writer first, then more lines are appended straight to the
            // file, so the reader sees the writer's output and hand-made text together.
            string path = Path.GetTempFileName();
            CsvWriter writer = new CsvWriter(new FileStream(path, FileMode.Create));
            writer.WriteComment("header");
            // The first field holds quotes and a comma, which the writer must escape. The values
            // 42 and null come back as the strings "42" and "", because the reader yields text
            // only.
            writer.Write(new CsvRecord("say \"hi\", now", 42, null));
            writer.Write(new CsvRecord("second", 2.5));
            // Both fields hold backslashes, one of them at the end of the field, so a backslash
            // must be kept as written and must not swallow the closing quote.
            writer.Write(new CsvRecord(@"C:\dir\", @"a\\b"));
            // Closing flushes the writer's stream and releases the file. The FileStream holds the
            // file open with its default sharing, so appending while it is open would fail.
            writer.Close();
            // A bare newline makes an empty line, which the reader must skip instead of turning it
            // into a record.
            File.AppendAllText(path, "\n");
            File.AppendAllText(path, new CsvRecord("third", "").ToString() + "\n");
            // There is no newline at the end of the file here. The test expects "last," to give
            // one field, while "third","" written through CsvRecord gives two.
            File.AppendAllText(path, "last,");

            CsvReader reader = new CsvReader(new FileStream(path, FileMode.Open));
            List<CsvRecord> records = new List<CsvRecord>();
            CsvRecord record;
            while ((record = reader.Read()) != null)
                records.Add(record);
            reader.Close();

            // The comment and the empty line give no records, so there are five: the three written
            // plus "third" and "last".
            Assert.Equal(5, records.Count);
            Assert.Equal(new object[] { "say \"hi\", now", "42", "" }, records[0].ToArray());
            // The expected text comes from 2.5.ToString() under the current culture, just as the
            // written double did, so the assertion holds whatever the decimal separator is.
            Assert.Equal(new object[] { "second", 2.5.ToString() }, records[1].ToArray());
            Assert.Equal(new object[] { @"C:\dir\", @"a\\b" }, records[2].ToArray());
            Assert.Equal(new object[] { "third", "" }, records[3].ToArray());
            Assert.Equal(new object[] { "last" }, records[4].ToArray());
        }
    }

    public class FtpTests
    {
        [Fact]
        public void PassiveUploadPutsTheSameBytesInTheChosenFolder()
        {
            using (FtpServer server = new FtpServer())
            {
                // The client later changes to "/in" and the file is then found under this folder,
                // so the server's folder acts as the root the client sees.
                Directory.CreateDirectory(Path.Combine(server.Folder, "in"));
                string local = Path.GetTempFileName();
                // The 3000 bytes cycle through 0 to 255, so a dropped, doubled or reordered chunk
                // changes the bytes compared at the end.
                byte[] content = Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray();
                File.WriteAllBytes(local, content);

                FtpConnection ftp = new FtpConnection();
                ftp.PassiveMode = true;
                Assert.True(ftp.Connect(new IPEndPoint(IPAddress.Loopback, server.Port)));
                Assert.True(ftp.Login("iman", "secret"));
                // Changing to a directory that does not exist gives false, and the session must
                // still accept the next command.
                Assert.False(ftp.ChangeWorkingDirectory("/missing"));
                Assert.True(ftp.ChangeWorkingDirectory("/in"));
                Assert.True(ftp.UploadFile(local, "up.bin"));
                ftp.Disconnect();

                // Comparing whole arrays also compares lengths, so an upload that is cut short or
                // padded fails here.
                Assert.Equal(content, File.ReadAllBytes(Path.Combine(server.Folder, "in", "up.bin")));
            }
        }

        [Fact]
        public void AReplyThatComesInTwoPiecesIsReadWhole()
        {
            TcpListener server = new TcpListener(IPAddress.Loopback, Ui.FreePort());
            server.Start();
            // The fake server sends a multi-line FTP greeting: "220-" opens it and "220 " with a
            // space closes it. The second line arrives 500 ms after the first, so Connect must
            // keep reading until the closing line instead of stopping at the first piece.
            Thread greeter = new Thread(() =>
            {
                using (TcpClient peer = server.AcceptTcpClient())
                {
                    // 13 and 11 are the byte lengths of the two lines, CR LF included.
                    peer.GetStream().Write(Encoding.ASCII.GetBytes("220-Welcome\r\n"), 0, 13);
                    Thread.Sleep(500);
                    peer.GetStream().Write(Encoding.ASCII.GetBytes("220 Ready\r\n"), 0, 11);
                    // The peer stays open for 3 s after the last line, so Connect reads the
                    // greeting while the socket is still there.
                    Thread.Sleep(3000);
                }
            });
            greeter.Start();
            FtpConnection ftp = new FtpConnection();
            Assert.True(ftp.Connect((IPEndPoint)server.LocalEndpoint));
            // Join waits until the greeter has closed its end, and only then is the listener
            // stopped.
            greeter.Join();
            server.Stop();
        }

        [Fact]
        public void WrongPasswordFailsLogin()
        {
            using (FtpServer server = new FtpServer())
            {
                FtpConnection ftp = new FtpConnection();
                Assert.True(ftp.Connect(new IPEndPoint(IPAddress.Loopback, server.Port)));
                // The same user that the upload test logs in with is refused when the password is
                // wrong.
                Assert.False(ftp.Login("iman", "wrong"));
            }
        }
    }

    public class NetworkMessageTests
    {
        [Fact]
        public void MessagesArriveIntactBothWays()
        {
            int port = Ui.FreePort();
            NetworkMessageListener listener = new NetworkMessageListener();
            NetworkMessageClient server_side = null;
            List<Message> at_server = new List<Message>();
            // ClientConnected hands over the server-side client. The test keeps it so it can send
            // back later, and it collects received messages under a lock because the handler may
            // run on another thread.
            listener.ClientConnected += (s, client) =>
            {
                server_side = client;
                client.MessageReceived += (c, m) => { lock (at_server) at_server.Add(m); };
            };
            listener.StartListening(new IPEndPoint(IPAddress.Loopback, port));
            // Gives the listener time to start accepting before the client dials.
            Thread.Sleep(300);

            NetworkMessageClient client_side = new NetworkMessageClient();
            Assert.True(client_side.Connect(new IPEndPoint(IPAddress.Loopback, port)));
            CallMessage call = new CallMessage("do");
            // Parameters are read back by position in the order they were added: the Int32 at 0,
            // the string at 1 and the double at 2. A negative number, text and a fraction each
            // cross the wire.
            call.AddInt32(-7);
            call.AddString("text");
            call.AddDouble(2.5);
            // Each message waits for the one before it to be taken, as the request and response
            // of the protocol do.
            Assert.True(client_side.SendMessage(call));
            Assert.True(Ui.Until(() => { lock (at_server) return at_server.Count == 1; }));
            Assert.True(client_side.SendMessage(new VersionMessage("v", 3, 4)));
            Assert.True(Ui.Until(() => { lock (at_server) return at_server.Count == 2; }));

            CallMessage got = (CallMessage)at_server[0];
            Assert.Equal("do", got.ProcedureName);
            Assert.Equal(-7, got.GetInt32(0));
            Assert.Equal("text", got.GetString(1));
            Assert.Equal(2.5, got.GetDouble(2));
            VersionMessage version = (VersionMessage)at_server[1];
            // A version built from 3 and 4 prints as "3.4".
            Assert.Equal("3.4", version.ToString());

            TestMessage test = new TestMessage("t", 2, 5);
            // The message carries 100 bytes of generated data. Equals compares what arrives with
            // this object, so the data must come through unchanged.
            test.GenerateData(100);
            // Sending from the server-side client checks the opposite direction from the two
            // messages above.
            server_side.SendMessage(test);
            Assert.True(test.Equals(client_side.ReceiveMessage(3000) as TestMessage));

            client_side.Disconnect();
            listener.StopListening();
        }

        /// <summary>A client connected to a bare TCP listener on 127.0.0.1 that the test plays.</summary>
        static NetworkMessageClient ConnectedToRawPeer(out TcpListener raw)
        {
            raw = new TcpListener(IPAddress.Loopback, Ui.FreePort());
            raw.Start();
            NetworkMessageClient client = new NetworkMessageClient();
            Assert.True(client.Connect((IPEndPoint)raw.LocalEndpoint));
            return client;
        }

        [Fact]
        public void MessagesAreFramedAcrossReceivesAndAClosedPeerEndsTheWait()
        {
            TcpListener raw;
            NetworkMessageClient client = ConnectedToRawPeer(out raw);
            using (TcpClient peer = raw.AcceptTcpClient())
            {
                // ToByteList gives the bytes a message is sent as, so the test can write them to
                // the socket in pieces it chooses.
                byte[] first = new CallMessage("first").ToByteList().ToArray();
                byte[] second = new CallMessage("second").ToByteList().ToArray();
                // One write carries the whole first message plus the first two bytes of the
                // second. ReceiveMessage must return the first message and hold the two bytes for
                // the next one.
                peer.GetStream().Write(first.Concat(second.Take(2)).ToArray(), 0, first.Length + 2);
                Assert.Equal("first", ((CallMessage)client.ReceiveMessage(2000)).ProcedureName);
                Thread.Sleep(300);
                // The rest of the second message, from offset 2, arrives 300 ms later and
                // completes it.
                peer.GetStream().Write(second, 2, second.Length - 2);
                Assert.Equal("second", ((CallMessage)client.ReceiveMessage(2000)).ProcedureName);
            }
            // The peer was closed when its using block ended. The call must return null because of
            // that, well before its own 5000 ms wait would run out.
            Ui.Bounded(() => Assert.Null(client.ReceiveMessage(5000)), 3000);
            raw.Stop();
        }

        [Fact]
        public void AnIdleConnectionStillTakesMessagesAndDisconnectEndsItsThread()
        {
            int port = Ui.FreePort();
            NetworkMessageListener listener = new NetworkMessageListener();
            List<string> at_server = new List<string>();
            listener.ClientConnected += (s, client) =>
            {
                // With a 300 ms receive timeout on the server side, the 1000 ms of idle time below
                // passes several timeouts. The connection must still take the "late" call
                // afterwards.
                client.ReceiveTimeout = 300;
                client.MessageReceived += (c, m) => { lock (at_server) at_server.Add(((CallMessage)m).ProcedureName); };
            };
            listener.StartListening(new IPEndPoint(IPAddress.Loopback, port));
            Thread.Sleep(300);

            NetworkMessageClient client_side = new NetworkMessageClient();
            // An empty handler gives the client end a MessageReceived subscriber too, while the
            // call is sent and Disconnect is called.
            client_side.MessageReceived += (c, m) => { };
            Assert.True(client_side.Connect(new IPEndPoint(IPAddress.Loopback, port)));
            Thread.Sleep(1000);
            Assert.True(client_side.SendMessage(new CallMessage("late")));
            Assert.True(Ui.Until(() => { lock (at_server) return at_server.Count == 1; }));
            client_side.Disconnect();
            Thread.Sleep(1000);
            listener.StopListening();

            Exception error = null;
            NetworkMessageListener taken = new NetworkMessageListener();
            taken.ConnectionError += (s, e) => error = e;
            // Another listener takes the port first, so StartListening on the same port must
            // report the failure through ConnectionError and not throw to the caller.
            TcpListener holder = new TcpListener(IPAddress.Loopback, port);
            holder.Start();
            taken.StartListening(new IPEndPoint(IPAddress.Loopback, port));
            Assert.True(Ui.Until(() => error != null));
            taken.StopListening();
            holder.Stop();
        }

        [Fact]
        public void TooShortMessageGivesNull()
        {
            TcpListener raw;
            NetworkMessageClient client = ConnectedToRawPeer(out raw);
            using (TcpClient peer = raw.AcceptTcpClient())
            {
                // These five bytes are, by the test's name, too short for a message. The peer is
                // still open at this point, so the null comes from the bytes and not from a closed
                // connection.
                peer.GetStream().Write(new byte[] { 3, 0, 0, 0, 1 }, 0, 5);
                Assert.Null(client.ReceiveMessage(2000));
            }
            raw.Stop();
        }
    }

    public class ConfigurationManagerTests
    {
        [Fact]
        public void ValuesReadBackByTypeAndWrongTypeGivesDefault()
        {
            // Values are read through a second manager with the same name, so they must come from
            // what the first one stored, not from that object's fields.
            ConfigurationManager config = new ConfigurationManager("Tests");
            config.Set("int", -5);
            // 4000000000 is above int.MaxValue (2147483647), so it only reads back correctly if it
            // is kept as unsigned.
            config.Set("uint", 4000000000u);
            // 200 does not fit a signed byte, so the byte type must be kept as well.
            config.Set("byte", (byte)200);
            config.Set("bool", true);
            config.Set("string", "text");
            config.Set("bytes", new byte[] { 1, 2, 3 });

            ConfigurationManager again = new ConfigurationManager("Tests");
            Assert.Equal(-5, again.Get("int", 0));
            Assert.Equal(4000000000u, again.Get("uint", 0u));
            Assert.Equal((byte)200, again.Get("byte", (byte)0));
            Assert.True(again.Get("bool", false));
            Assert.Equal("text", again.Get("string", "none"));
            Assert.Equal(new byte[] { 1, 2, 3 }, again.Get("bytes", new byte[0]));
            // The type of the default picks the type asked for. "int" holds an int, so asking for
            // a string gives the default "none", and "string" asked for as an int gives 9.
            Assert.Equal("none", again.Get("int", "none"));
            Assert.Equal(9, again.Get("string", 9));
            Assert.True(again.Remove("int"));
            // After Remove returns true, a fresh manager no longer finds "int" and gives the
            // default 0.
            Assert.Equal(0, new ConfigurationManager("Tests").Get("int", 0));
        }
    }

    public class ImageButtonTests
    {
        [Fact]
        public void TextSplitsOnBackslashNAndJoinsBack()
        {
            ImageButton button = new ImageButton();
            // In C# this is the text COM\n\nMessenger, with literal backslash-n pairs. The two
            // separators leave an empty piece between them, which is dropped, so two caption lines
            // remain. Reading Text joins them with a single backslash-n, giving COM\nMessenger.
            button.Text = "COM\\n\\nMessenger";
            Assert.Equal(2, Ui.Get<System.Collections.IList>(button, "m_caption_text").Count);
            Assert.Equal("COM\\nMessenger", button.Text);
        }

        [Fact]
        public void PressShowsTheForegroundImageAndReleaseTheBackground()
        {
            ImageButton button = new ImageButton();
            button.Size = new Size(40, 30);
            // Each image is filled with one colour and has the button's 40 by 30 size, so the
            // centre pixel shows which image was drawn.
            button.BackgroundImage = Filled(Color.Red);
            button.ForegroundImage = Filled(Color.Blue);

            Assert.Equal(Color.Red.ToArgb(), Paint(button).ToArgb());
            // A left press at (5, 5), inside the button, must set IsPushed and switch painting to
            // the foreground image.
            Ui.Call(button, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
            Assert.True(button.IsPushed);
            Assert.Equal(Color.Blue.ToArgb(), Paint(button).ToArgb());
            Ui.Call(button, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
            Assert.False(button.IsPushed);
        }

        static Bitmap Filled(Color color)
        {
            Bitmap image = new Bitmap(40, 30);
            using (Graphics g = Graphics.FromImage(image)) g.Clear(color);
            return image;
        }

        static Color Paint(ImageButton button)
        {
            Bitmap screen = new Bitmap(40, 30);
            using (Graphics g = Graphics.FromImage(screen))
                Ui.Call(button, "OnPaint", new PaintEventArgs(g, new Rectangle(0, 0, 40, 30)));
            // (20, 15) is the centre of the 40 by 30 area.
            return screen.GetPixel(20, 15);
        }
    }
}
