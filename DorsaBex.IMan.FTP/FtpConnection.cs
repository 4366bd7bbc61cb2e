/*
 * Runs an FTP client session over an IPv4 TCP control socket whose replies are read by an
 * asynchronous receive into a shared text buffer. SendCommand sends the text form of an
 * FtpCommand, pauses, then calls ReceiveResponse. ReceiveResponse keeps waiting while data
 * arrives, splits the text into lines and folds them into a chain of FtpResponse objects, newest
 * first. The login, directory, type, port, passive-mode and upload operations each send commands
 * and judge success with FtpResponse.IsResponsePositive over the returned chain. Connect must
 * succeed first, because the command path throws FtpException on a closed connection.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace DorsaBex.IMan.FTP
{
    public class FtpConnection
    {
        public enum DataTransferType { ASCII, Image }

        #region Events

        public delegate void FtpConnectedHandler(FtpConnection sender, IPEndPoint endpoint);

        public event FtpConnectedHandler Connected;

        public delegate void FtpDisconnectedHandler(FtpConnection sender, IPEndPoint endpoint);

        public event FtpDisconnectedHandler Disconnected;

        public delegate void FtpCommandErrorHandler(FtpConnection sender, FtpResponse response);

        public event FtpCommandErrorHandler CommandError;

        public delegate void FtpResponseReceivedHandler(FtpConnection sender, FtpResponse response);

        public event FtpResponseReceivedHandler ResponseReceived;

        #endregion

        /// <summary>
        /// Control socket. IsConnected and the command methods check it, and SendCommand locks on
        /// it while sending.
        /// </summary>
        public Socket Connection;
        public IPEndPoint RemoteEndPoint;

        /// <summary>
        /// Data socket that UploadFile takes from OpenDataConnection and CloseDataConnection
        /// releases.
        /// </summary>
        public Socket DataConnection;
        /// <summary>
        /// Filled by EnablePassiveMode from the PASV reply, or by Port after a positive reply.
        /// </summary>
        public IPEndPoint DataEndPoint; // as sent by the server (if in passive mode).

        /// <summary>
        /// Set from whether the PASV reply was positive. When true, OpenDataConnection sends PASV
        /// again and connects to the endpoint it returns.
        /// </summary>
        public bool PassiveMode;

        public bool IsConnected { get { return (Connection != null && Connection.Connected); } }

        /// <summary>
        /// Milliseconds ReceiveResponse waits for each chunk of reply data. A wait that brings no
        /// data ends the reply.
        /// </summary>
        public int Timeout = 3000; // 3 seconds

        /// <summary>
        /// Buffer for the single outstanding BeginReceive; receive_callback decodes text from it.
        /// </summary>
        volatile byte[] buffer = new byte[2048];
        /// <summary>
        /// Signalled by receive_callback. ReceiveResponse replaces it on every wait, and the
        /// callback reads the field only when it finishes, so it signals whichever event is
        /// current.
        /// </summary>
        volatile ManualResetEvent wait_for_receive;
        /// <summary>
        /// Byte count of the last completed receive. The callback sets it and ReceiveResponse
        /// resets it to zero after each wait that saw data, so zero after a wait means a timeout or
        /// an empty receive.
        /// </summary>
        volatile int bytes_received;
        /// <summary>
        /// True while a BeginReceive is outstanding, so at most one receive uses buffer at a time.
        /// A receive that outlives a timed-out wait is waited on again by the next call.
        /// </summary>
        volatile bool receive_pending;

        /// <summary>
        /// Lines split from received text that await parsing. It is also the lock that keeps
        /// ReceiveResponse calls from running at the same time.
        /// </summary>
        List<string> response_lines = new List<string>();
        /// <summary>
        /// Text appended by the callback. ReceiveResponse splits it into lines, then reuses a fresh
        /// builder to gather the lines of each reply it parses.
        /// </summary>
        volatile StringBuilder received_response = new StringBuilder();

        public FtpConnection() { }

        /// <summary>
        ///   Connect to an ftp server.
        /// </summary>
        /// 
        /// <param name="endpoint">The IP and port of the ftp server.</param>
        /// 
        /// <returns>true if connection is successful, false otherwise.</returns>
        public bool Connect(IPEndPoint endpoint)
        {
            // A null endpoint fails without touching the current session.
            if (endpoint == null)
                return false;

            // Any open session is closed first, which sends QUIT on it.
            Disconnect();

            RemoteEndPoint = endpoint;
            Connection = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            receive_pending = false;
            Connection.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, 1024);

            try
            {
                Connection.Connect(RemoteEndPoint);
            }
            catch (SocketException)
            {
                Connection.Close();
                return false;
            }

            if (!IsConnected)
                return false;

            // For now this is the only valid response from the server we are accepting.
            // This means that the server thinks it is ready to accept communications.
            FtpResponse response = ReceiveResponse();
            // A missing reply reaches CommandError as null. Any code other than 220 also fails.
            if (response == null || response.Code != FtpResponse.ServerReady)
            {
                if (CommandError != null)
                    CommandError(this, response);

                return false;
            }

            // Connected is raised only after the 220 greeting has been read.
            if (Connected != null)
                Connected(this, RemoteEndPoint);

            return true;
        }

        /// <summary>
        ///   Try again to connect to a remote host using the last endpoint
        /// </summary>
        /// <returns>true if connection is successful, false otherwise.</returns>
        public bool Connect()
        {
            // Reuses RemoteEndPoint. Before any Connect(endpoint) call it is null, so this returns
            // false.
            return Connect(RemoteEndPoint);
        }

        /// <summary>
        ///   Disconnect from the current ftp server.
        /// </summary>
        /// 
        /// <returns>true if no error occurred, false otherwise.</returns>
        public bool Disconnect()
        {
            // With no live control socket there is nothing to close, and that counts as success.
            if (!IsConnected)
                return true;

            try
            {
                FtpResponse response = SendCommand(new FtpCommand("QUIT"));

                // A failed or missing QUIT reply is reported through CommandError and returns
                // false before either socket is closed.
                if (response == null || !response.IsPositive)
                {
                    if (CommandError != null)
                        CommandError(this, response);

                    return false;
                }

                // Disconnected is raised before the sockets are closed.
                if (Disconnected != null)
                    Disconnected(this, RemoteEndPoint);

                Connection.Close();

                if (DataConnection != null)
                    DataConnection.Close();
            }
            catch (FtpException)
            {
                // Failures inside SendCommand, such as a failed send, end as false rather than as
                // an exception.
                return false;
            }
            catch (SocketException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        ///   Login to a ftp server on which an ftp connection has already been established.
        /// </summary>
        /// 
        /// <param name="username">The username to login with.</param>
        /// <param name="password">The password to login with.</param>
        /// 
        /// <returns>true if the login was successful, false otherwise.</returns>
        public bool Login(string username, string password)
        {
            if (!IsConnected)
                throw new FtpException("Connection is closed");

            FtpResponse response;

            // With a password, it sends USER name, then PASS password. Each reply chain must be
            // positive: a 331 (PositiveIntermediate) after USER lets PASS proceed, while a 530
            // stops it.
            if (password != null && password.Length > 0)
            {
                response = SendCommand(new FtpCommand("USER", new string[] { username }));
                if (!FtpResponse.IsResponsePositive(response))
                    return false;

                response = SendCommand(new FtpCommand("PASS", new string[] { password }));
                return FtpResponse.IsResponsePositive(response);
            }

            // otherwise try to login anonymously.
            response = SendCommand(new FtpCommand("USER", new string[] { "anonymous" }));
            if (!FtpResponse.IsResponsePositive(response))
                return false;

            // For anonymous login, the given username is sent as the PASS value.
            response = SendCommand(new FtpCommand("PASS", new string[] { username }));
            return FtpResponse.IsResponsePositive(response);
        }

        /// <summary>
        ///   Change the current remote working directory.
        /// </summary>
        /// 
        /// <param name="remote_path">The path to change to.</param>
        /// 
        /// <returns>true if operation is successful, false otherwise.</returns>
        public bool ChangeWorkingDirectory(string remote_path)
        {
            if (!IsConnected)
                throw new FtpException("Connection is closed");

            // if they want to go up one we use a special command.
            FtpResponse response;
            // Only the exact string ".." maps to CDUP. Any other path, including "../x", goes to
            // CWD unchanged.
            if (remote_path == "..")
                response = SendCommand(new FtpCommand("CDUP"));
            else
                response = SendCommand(new FtpCommand("CWD", new string[] { remote_path }));

            return FtpResponse.IsResponsePositive(response);
        }

        public bool DataType(DataTransferType type)
        {
            if (!IsConnected)
                throw new FtpException("Connection is closed");

            string representation;

            // ASCII maps to TYPE A and Image to TYPE I. Any other enum value returns false without
            // sending anything.
            switch (type)
            {
                case DataTransferType.ASCII:
                    representation = "A";
                    break;
                case DataTransferType.Image:
                    representation = "I";
                    break;
                default:
                    return false;
            }

            FtpResponse response = SendCommand(new FtpCommand("TYPE", new string[] { representation }));

            return FtpResponse.IsResponsePositive(response);
        }

        public bool Port(IPAddress address, short in_port)
        {
            if (!IsConnected)
                throw new FtpException("Connection is closed");

            // The ushort cast restores ports above 32767 that arrived as negative shorts; for
            // example, short -15536 becomes 50000.
            int port_number = (ushort)in_port;

            // Only four address bytes are read, so the address must be IPv4. The port follows as
            // high byte then low byte, so 50000 is sent as 195,80 after the four address numbers.
            byte[] addrbytes = address.GetAddressBytes();
            string param = string.Format("{0},{1},{2},{3},{4},{5}",
                                         addrbytes[0],
                                         addrbytes[1],
                                         addrbytes[2],
                                         addrbytes[3],
                                         (port_number >> 8), (port_number & 0xFF));

            FtpResponse response = SendCommand(new FtpCommand("PORT", new string[] { param }));

            if (!FtpResponse.IsResponsePositive(response))
                return false;

            // The data endpoint is stored only after a positive reply.
            DataEndPoint = new IPEndPoint(address, port_number);

            return true;
        }

        public bool Port(IPAddress address)
        { 
            // Uses the control port minus one, e.g. 20 for a control connection on 21.
            // RemoteEndPoint must already be set.
            return Port(address, (short)(RemoteEndPoint.Port - 1));
        }

        public bool Port(IPEndPoint endpoint)
        {
            // A port above 32767 wraps negative in the short cast and is restored by the ushort
            // cast in Port(IPAddress, short).
            return Port(endpoint.Address, (short)endpoint.Port);
        }

        public bool UploadFile(string local_path, string remote_path)
        {
            if (!IsConnected)
                throw new FtpException("Connection is closed");

            FtpResponse response;
            FileStream file_stream = null;

            try
            {
                // I/O failures while opening or reading the file are rethrown below as
                // FtpException carrying the original message.
                file_stream = File.Open(local_path, FileMode.Open, FileAccess.Read);

                if (!file_stream.CanRead)
                    return false;

                // The data socket is opened before STOR is sent. In passive mode,
                // OpenDataConnection sends PASV again and connects to the endpoint from that
                // reply.
                DataConnection = OpenDataConnection(DataEndPoint);
                if (DataConnection == null || !DataConnection.Connected)
                    return false;

                // SendCommand reads the preliminary reply, such as 150, which must be positive
                // before any file bytes are sent.
                response = SendCommand(new FtpCommand("STOR", new string[] { remote_path }));

                if (!FtpResponse.IsResponsePositive(response))
                    return false;

                file_stream.Seek(0, SeekOrigin.Begin);
                byte[] buf = new byte[1024];
                int bytes_read = 0;

                // Streams the file in 1024-byte chunks. A short or failed send throws
                // FtpException, which the IOException handler does not catch.
                while ((bytes_read = file_stream.Read(buf, 0, buf.Length)) > 0)
                {
                    if (!SendData(buf, bytes_read))
                        throw new FtpException("Error while sending data");
                }

                // Closing the data socket marks the end of the file for the server. The finally
                // block then calls CloseDataConnection again, which only clears the field.
                CloseDataConnection();
            }
            catch (IOException e)
            {
                throw new FtpException("I/O error: " + e.Message);
            }
            finally
            {
                // Runs on every exit, including the early false returns, so the file and data
                // socket are released even when the final reply is never read.
                if (file_stream != null)
                    file_stream.Close();
                CloseDataConnection();
            }

            // The completion reply, such as 226, comes on the control socket after the data socket
            // closes, so it is read last.
            response = ReceiveResponse();
            return FtpResponse.IsResponsePositive(response);
        }

        public bool EnablePassiveMode()
        {
            FtpResponse response = SendCommand(new FtpCommand("PASV"));

            // PassiveMode follows the reply alone, so it stays true even if the endpoint below
            // cannot be parsed.
            PassiveMode = FtpResponse.IsResponsePositive(response);

            if (!PassiveMode)
                return false;

            // parse the server's response to find the ip and port values.
            int br = response.Text.IndexOf('(') + 1;
            int er = response.Text.IndexOf(')');
            // Without a '(' the search starts at index 0, and without a ')' er is -1; either way
            // this check can fail.
            if (er < br)
                return false;

            // Expects six comma-separated numbers, h1,h2,h3,h4,p1,p2. For example,
            // (h1,h2,h3,h4,195,80) gives port 195*256+80 = 50000.
            Regex address_and_port = new Regex("(\\d+),(\\d+),(\\d+),(\\d+),(\\d+),(\\d+)");
            Match m = address_and_port.Match(response.Text.Substring(br, er - br));

            if (!m.Success)
                return false;

            try
            {
                // The first four groups form the IPv4 address and the last two form the port, high
                // byte first.
                DataEndPoint = new IPEndPoint(
                                    new IPAddress(
                                        new byte[]
                                        {
                                                byte.Parse(m.Groups[1].Value), byte.Parse(m.Groups[2].Value),
                                                byte.Parse(m.Groups[3].Value), byte.Parse(m.Groups[4].Value),
                                        }),
                                    (byte.Parse(m.Groups[5].Value) << 8) + byte.Parse(m.Groups[6].Value)
                              );
            }
            catch (FormatException)
            {
                return false;
            }

            return true;
        }

        public FtpResponse SendCommand(FtpCommand cmd)
        {
            if (!IsConnected)
                throw new FtpException("Connection is closed");

            if (cmd == null || !cmd.IsValid)
                throw new FtpException("Cannot send invalid command");

            // Encoding.ASCII replaces non-ASCII characters with '?', so such text is sent altered
            // rather than rejected.
            byte[] cmd_ascii = Encoding.ASCII.GetBytes(cmd.ToString());
            if (cmd_ascii == null)
                throw new FtpException("Command has invalid ASCII representation");

            // Locking the control socket keeps concurrent senders from interleaving command bytes.
            lock (Connection)
            {
                try
                {
                    int bytes_sent = Connection.Send(cmd_ascii);

                    // A partial send counts as failure.
                    if (bytes_sent != cmd_ascii.Length)
                        throw new FtpException("Sending command failed");
                }
                catch (SocketException e)
                {
                    throw new FtpException("Sending command failed", e);
                }
            }

            // Waits 1.2 seconds before reading, so every command takes at least that long. The
            // reply is then collected with the default Timeout.
            Thread.Sleep(1200);
            return ReceiveResponse();
        }

        /// <summary>
        /// Gathers reply text until a wait of timeout milliseconds brings no data. It then parses
        /// the buffered lines into FtpResponse objects linked through Previous, newest first, and
        /// returns the newest, or null if no reply line was found.
        /// </summary>
        public FtpResponse ReceiveResponse(int timeout)
        {
            FtpResponse response = null;
            FtpResponse previous = null;

            lock (response_lines)
            {
                while(true) 
                {
                    // A new event is made for each wait. A receive still pending from an earlier
                    // wait signals this one, because the callback reads the field when it
                    // completes.
                    wait_for_receive = new ManualResetEvent(false);
                    wait_for_receive.Reset();

                    // A receive left pending by an earlier wait is waited on again rather than
                    // starting a second one on the same buffer.
                    if (!receive_pending)
                    {
                        receive_pending = true;
                        Connection.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None,
                                                new AsyncCallback(receive_callback), Connection);
                    }

                    // The wait's own result is ignored; bytes_received alone decides whether to
                    // keep waiting.
                    wait_for_receive.WaitOne(timeout, false);

                    // Any data means more may follow, such as the rest of a multi-line reply, so
                    // it waits again. A timeout or a zero-byte receive ends the loop.
                    if (bytes_received > 0)
                    {                        
                        // re-wait on data if multi-line response expected
                        bytes_received = 0;
                        continue;
                    }
                    else
                    {
                        // done recieving data.
                        break;
                    }
                }
                
                // Splitting on CR LF leaves an empty last entry after a trailing CR LF, which the
                // parser skips.
                response_lines.AddRange(Regex.Split(received_response.ToString(), "\r\n"));
                if (response_lines.Count < 1)
                   return null;

                // From here, received_response is the builder for the reply being parsed, reset
                // after each completed reply.
                received_response = new StringBuilder();
                int consumed = 0;
                bool multiline = false;
                int response_code = 0;
                // Lines "150 Opening" and "226 Done" give a 226 response whose Previous is the
                // 150. Lines "211-Status", "x" and "211 End" are joined without separators into
                // one 211 response.
                foreach (string response_line in response_lines)
                {
                    consumed++;
                    // Blank lines still count toward consumed.
                    if (response_line.Length < 1)
                        continue;

                    if (multiline)
                    {
                        received_response.Append(response_line);
                        if (ResponseEnd(response_line, response_code))
                        {
                            multiline = false;
                            previous = FtpResponse.Parse(received_response.ToString());
                            received_response = new StringBuilder();

                            previous.Previous = response;
                            response = previous;
                        }
                    }
                    else
                    {
                        // A line without a leading three-digit code is dropped here. So is one
                        // starting with 000, since zero means no code.
                        if ((response_code = ResponseBegin(response_line, ref multiline)) != 0)
                        {
                            received_response.Append(response_line);

                            // carry on if multi-line begin...
                            if (!multiline)
                            {
                                previous = FtpResponse.Parse(received_response.ToString());
                                received_response = new StringBuilder();

                                previous.Previous = response;
                                response = previous;
                            }
                        }
                    }
                }

                // Every line is removed. Text from a multi-line reply whose closing line has not
                // yet arrived remains only in received_response.
                response_lines.RemoveRange(0, consumed);
            }

            // ResponseReceived gets only the newest response; earlier ones are reachable through
            // Previous.
            if (response != null && ResponseReceived != null)
                ResponseReceived(this, response);

            return response;
        }

        public FtpResponse ReceiveResponse()
        {
            return ReceiveResponse(Timeout);
        }

        /// <summary>
        ///   Detect the beginning of a response.
        /// </summary>
        /// <param name="response_string"></param>
        /// <param name="multiline">
        ///   a boolean that will be set to true if the response is
        ///   the beginning of a multi-line reply.
        /// </param>
        /// <returns></returns>
        private int ResponseBegin(string response_string, ref bool multiline)
        {
            // Returns the three-digit code, or 0 for a line under three characters or one not
            // starting with a number. A '-' in position four sets multiline, e.g. "220-Welcome"
            // gives 220 and true.
            if (response_string == null || response_string.Length < 3)
                return 0;

            // case: multiline
            if (response_string.Length >= 4 && response_string[3] == '-')
                multiline = true;
            else
                multiline = false;

            // get the response code
            try
            {
                return int.Parse(response_string.Substring(0, 3));
            }
            catch (FormatException)
            {
                return 0;
            }
        }

        /// <summary>
        /// A multi-line reply ends only at a line with the same code followed by a space, e.g. "211
        /// End" for a reply opened by "211-". Lines with another code stay inside the reply.
        /// </summary>
        private bool ResponseEnd(string response_string, int code)
        {
            if (response_string == null || response_string.Length < 4)
                return false;

            // spot for the space after the response code
            if (response_string[3] != ' ')
                return false;

            try
            {
                int endcode = int.Parse(response_string.Substring(0, 3));
                if (code == endcode)
                    return true;
            }
            catch (FormatException) { }

            return false;
        }

        /// <summary>
        /// Completes the outstanding receive and appends the decoded ASCII text, with NUL
        /// characters trimmed from both ends, to received_response. It then clears receive_pending
        /// and wakes the waiting ReceiveResponse.
        /// </summary>
        private void receive_callback(IAsyncResult result)
        {
            if (result == null)
                return;

            Socket s = (Socket)result.AsyncState;
            if (s == null)
                return;

            try
            {
                // A zero count means the server closed the socket, and ReceiveResponse's loop then
                // ends.
                bytes_received = s.EndReceive(result);
                lock(received_response)
                    received_response.Append(Encoding.ASCII.GetString(buffer, 0, bytes_received).Trim(new char[] {'\0'}));
            }
            catch (SocketException)
            {
                // The only time this should occur is when the connection times out when FTP server terminates the connection due to inactivity
                Disconnect();
            }
            catch (ObjectDisposedException)
            {
            }

            // These steps run after success and after either caught exception, so the waiter is
            // woken and a new receive may start.
            receive_pending = false;
            wait_for_receive.Set();
        }

        #region Send Data Functions

        /// <summary>
        /// Returns false for null data, a missing or unconnected data socket, a short send or a
        /// socket error.
        /// </summary>
        public bool SendData(byte[] data, int size)
        {
            if (data == null)
                return false;

            if (DataConnection == null || !DataConnection.Connected)
                return false;

            try
            {
                if (size != DataConnection.Send(data, size, SocketFlags.None))
                    return false;
            }
            catch (SocketException)
            {
                return false;
            }

            return true;
        }

        public bool SendData(byte[] data)
        {
            if (data == null)
                return false;

            return SendData(data, data.Length);
        }

        #endregion

        #region Data Connection Methods

        /// <summary>
        ///   Opens an ftp data connection.
        /// </summary>
        /// <param name="endpoint">The endpoint the server is connected on.</param>
        /// <returns></returns>
        public Socket OpenDataConnection(IPEndPoint endpoint)
        {
            Socket data_connection = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            // In passive mode the endpoint argument is ignored; DataEndPoint comes from a fresh
            // PASV reply.
            if (PassiveMode)
            {
                if (!EnablePassiveMode())
                {
                    data_connection.Close();
                    return null;
                }
            }
            else
            {
                if (endpoint == null)
                {
                    // Without an endpoint, this uses the first address of the local host name with
                    // the control port minus one.
                    IPHostEntry my_entry = Dns.GetHostByName(Dns.GetHostName());
                    DataEndPoint = new IPEndPoint(my_entry.AddressList[0], RemoteEndPoint.Port - 1);
                }
                else
                    DataEndPoint = endpoint;
            }

            try 
            {
                if (PassiveMode)
                {
                    data_connection.Connect(DataEndPoint);
                }
                else
                {
                    throw new NotImplementedException("Opening data in active type connection is not yet supported");
                }
            }
            catch (SocketException)
            {
                // A failed connect closes the new socket and returns null, which UploadFile treats
                // as failure.
                data_connection.Close();
                return null;
            }

            return data_connection;
        }

        /// <summary>
        /// An unconnected or missing socket only has the field cleared. A connected one is closed,
        /// but the field keeps it until a later call sees it disconnected.
        /// </summary>
        public void CloseDataConnection()
        {
            if (DataConnection == null || !DataConnection.Connected)
            {
                DataConnection = null;
                return;
            }

            try
            {
                DataConnection.Close();
            }
            catch (SocketException)
            {
                return;
            }
        }

        #endregion
    }
}
