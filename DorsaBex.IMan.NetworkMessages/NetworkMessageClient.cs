/*
 * Wraps a TCP socket that sends size-prefixed messages and reads them back, either on demand
 * through ReceiveMessage or on a background thread that raises MessageReceived. Connect and the
 * socket constructor start that thread, which calls ReceiveMessage with ReceiveTimeout over and
 * over. A timed-out read makes it loop, while any other null result raises Disconnected and ends
 * it. ReceiveMessage and receive_callback share one pending BeginReceive, a 2048-byte buffer and
 * an event: the callback stores the byte count and signals, and ReceiveMessage appends those bytes
 * to received_data until a whole message is held, then cuts it off and parses it by its type byte.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using System.Net.Sockets;


namespace DorsaBex.IMan.NetworkMessages
{
    /// <summary>
    /// Network message client class
    /// can connect and send network messages to remote location.
    /// Every sendMessage call waits for a response message.
    /// </summary>
    public class NetworkMessageClient
    {
        #region Events

        /// <summary>Occurs successfuly conneting to the remote endpoint</summary>
        public event ConnectedHadler Connected;

        /// <summary>Occurs when the connection to remote endpoint fails</summary>
        public event DisconnectedHadler Disconnected;

        /// <summary>Ocurs when a call message is received</summary>
        public event MessageReceivedHandler MessageReceived;

        /// <summary>Occurs when network connection error occurs</summary>
        public event ConnectionErrorHandler ConnectionError;

        #endregion

        #region XX Handlers

        /// <summary>Event handler delegat for for succsessful connection</summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="endpoint">The end point to which this client has successfuly connected</param>
        public delegate void ConnectedHadler(NetworkMessageClient sender, EndPoint endpoint);

        /// <summary>Event handler delegat for lost connection with endpoint</summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="endpoint">The end point to which this client has lost connection with</param>
        public delegate void DisconnectedHadler(NetworkMessageClient sender, EndPoint endpoint);

        /// <summary>Event handler delegate for received call message</summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="message">Received call message</param>
        public delegate void MessageReceivedHandler(NetworkMessageClient sender, Message message);

        /// <summary>Event handler delegate for connection related error</summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="exception">XX Socket exception</param>
        public delegate void ConnectionErrorHandler(NetworkMessageClient sender, Exception exception);

        #endregion

        #region Properties

        /// <summary>
        /// Connect replaces this with a fresh socket whenever it finds no connection, and
        /// Disconnect sets it to null, so ReceiveMessage takes a local copy once and works on that.
        /// </summary>
        public Socket Connection;
        /// <summary>
        /// The parameterless Connect uses this target, and so does SendMessage when it reconnects;
        /// after the default constructor it stays null until it is set or passed to Connect.
        /// </summary>
        public EndPoint RemoteEndPoint;

        /// <summary>
        /// Milliseconds the receiving thread waits on each ReceiveMessage call. A timeout only
        /// makes the thread loop again, so this mostly limits how long StopReceiving's Join can
        /// block.
        /// </summary>
        public int ReceiveTimeout = 20000;

        /// <summary>
        /// True if client has valid socket and is connected to a remote location
        /// </summary>
        public bool IsConnected
        {
            // Socket.Connected reflects the state after the last send or receive, so a dropped
            // peer shows up here only after an operation on the socket has failed.
            get
            {
                if ( Connection == null)
                    return false;
                return Connection.Connected;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Create a new NetworkMessage underliying socket with this constructor.
        /// This constructor does not assume remote location.
        /// If remote location is assumed use <see cref="Connect()"/> method.
        /// </summary>
        public NetworkMessageClient()
        {
            // An unconnected IPv4 TCP socket; Connect always closes and replaces it before
            // connecting.
            Connection = new Socket(AddressFamily.InterNetwork,
                                    SocketType.Stream, ProtocolType.Tcp);
        }

        /// <summary>
        /// Use this constructor to create a NetworkMessage around an existing socket.
        /// Constructor will check if socket has an open connection.
        /// If it does send receive thread will be created.
        /// </summary>
        /// <param name="connection">The connection socket</param>
        public NetworkMessageClient(Socket connection)
        {
            if (connection == null)
                throw new ArgumentNullException("Connection socket cannot be null");

            // The socket is adopted as given, such as one the listener accepts; its remote
            // endpoint is kept so Disconnected can report it.
            Connection = connection;
            RemoteEndPoint = connection.RemoteEndPoint;

            // The receiving thread starts only for a socket that is already connected; otherwise
            // Connect must be called, and it replaces this socket.
            if (connection.Connected)
                StartReceiving();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Call this method to connect to an remote endpoint specified in RemoteEndPoint property.
        /// If socket is already connected method will return true.
        /// </summary>
        /// <returns>True on success and false on failure</returns>
        public bool Connect()
        {
            // Throws ArgumentNullException when RemoteEndPoint was never set.
            return Connect(RemoteEndPoint);
        }

        /// <summary>
        /// Call this method to connect to a remote endpoint. Socket will be set up with base
        /// constructor.<br/>
        /// If socket is already connected method will return true.
        /// </summary>
        /// <param name="endpoint">Remote endpoint to which NetworkMessage should connect.</param>
        /// <returns>True on success and false on failure</returns>
        public bool Connect(EndPoint endpoint)
        {
            if (IsConnected)
                return true;

            // A socket that was closed or failed to connect cannot connect again, so every attempt
            // builds a new one.
            if (Connection != null)
                Connection.Close();
            Connection = new Socket(AddressFamily.InterNetwork,
                                    SocketType.Stream, ProtocolType.Tcp);
            // A receive begun on the old socket may still be marked pending. Clearing the flag
            // makes the next ReceiveMessage issue a fresh BeginReceive on the new socket instead
            // of waiting on the old one.
            receive_pending = false;

            if (Connection == null)
                throw new ArgumentNullException("NetworkMessageClient.Connection socket cannot be null");

            // This check runs after the socket swap, so a null endpoint leaves a fresh unconnected
            // socket in Connection.
            if (endpoint == null)
                throw new ArgumentNullException("RemoteEndPoint is invalid");

            RemoteEndPoint = endpoint;

            try
            {
                Connection.Connect(RemoteEndPoint);
            }
            catch (SocketException e)
            {
                // On failure the new socket is closed, ConnectionError is raised if anyone
                // subscribes, and false is returned; socket errors are never thrown from here.
                Connection.Close();
                if (ConnectionError != null)
                    ConnectionError(this, e);
                return false;
            }
            // StartReceiving first stops and joins any earlier receiving thread, then starts one
            // for the new socket, all before Connected is raised.
            StartReceiving();

            if (Connected != null)
                Connected(this, RemoteEndPoint);

            return true;
        }

        /// <summary>
        /// Method disconects the client. 
        /// It closes the underlying socket and chanels null to Connection property
        /// </summary>
        public void Disconnect()
        {
            // Does nothing for a client that is not connected, including one whose Connection is
            // already null.
            if (!IsConnected)
                return;

            // The receiving thread ends once its pending receive returns on the closed socket.
            receiving_enabled = false;
            try
            {
                Connection.Shutdown(SocketShutdown.Both);
                Connection.Close();
                Connection = null;
            }
            catch (SocketException e)
            {
                Connection.Close();
                Connection = null;
                // With no ConnectionError handler the socket error is rethrown to the caller; with
                // one, it is only reported. Either way Connection is already null.
                if (ConnectionError == null)
                    throw e;

                ConnectionError(this, e);
            }
        }

        /// <summary>
        /// Call this method to send a NetworkMessage to a remote location.
        /// If client has no connection connection is made to RemoteEndPoint specified in Connection.
        /// </summary>
        /// <param name="message">The call message to send</param>
        /// <returns>True on successful call and false on error</returns>
        public bool SendMessage(Message message)
        {
            if (message == null)
                throw new ArgumentNullException("Cannot send null NetworkMessage");

            // An unconnected client first reconnects to RemoteEndPoint; if that fails,
            // ConnectionError has already been raised and false is returned.
            if (!IsConnected && !Connect())
                return false;

            try
            {
                // The serialised bytes already carry the total size in their first four bytes,
                // which is how ReceiveMessage on the other end finds where the message stops.
                Connection.Send(message.ToByteList().ToArray());
            }
            catch (SocketException e)
            {
                if (ConnectionError != null)
                    ConnectionError(this, e);
                return false;
            }

            return true;
        }


        /// <summary>
        /// Byte count of the last completed receive. receive_callback writes it before signalling
        /// wait_for_receive; 0 means the peer closed or EndReceive failed.
        /// </summary>
        private volatile int bytes_received = 0;
        // A receive still pending after a timed out wait keeps this buffer, and the next call
        // waits on it again.
        private byte[] receive_buffer = new byte[2048];
        /// <summary>
        /// Stays true from BeginReceive until its callback runs, so a wait that timed out resumes
        /// later on the same receive instead of starting a second one.
        /// </summary>
        private volatile bool receive_pending;
        /// <summary>
        /// Set by receive_callback. ReceiveMessage resets it before each wait so an old signal is
        /// not taken as new data.
        /// </summary>
        private volatile ManualResetEvent wait_for_receive = new ManualResetEvent(false);
        // tu blok v lock chunke vstavljaj v ta array
        private List<byte> received_data = new List<byte>();

        /// <summary>
        /// Try to receive a NetworkMessage from the remote connection.
        /// Method blocks for a maximum of <paramref name="timeout"/> milisec while waiting for data.
        /// Method will try to read all the data that is in the send queue. If remote location has not finished
        /// sending data so that a complete message could be received on the remote location
        /// it can end up that only a part of the message is received. Specified timeout specifies how long will
        /// the parser wait for message at the remote location to self clean.
        /// </summary>
        /// <param name="timeout">Time to wait for message reception</param>
        /// <returns>Returns parsed message on success and null on error</returns>
        public Message ReceiveMessage(int timeout)
        {
            // Local alias of the shared buffer. Later it is pointed at a new array holding only
            // the extracted message, which leaves the field untouched.
            byte[] receive_buffer = this.receive_buffer;
            // -1 means this call has not yet read the size prefix.
            int message_header_size = -1;
            Socket connection = Connection;
            if (connection == null)
                return null;

            // buffer all data received on this thread
            lock (received_data)
            {
                try
                {
                    // Loops until the whole message is buffered. Example: one receive brings 50
                    // bytes holding a 30-byte and a 20-byte message. This call reads 30 and
                    // extracts that message; the next call reads 20 from the leftover bytes and
                    // returns without touching the socket.
                    while (received_data.Count < message_header_size || message_header_size == -1)
                    {
                        // The size is read from the first four bytes held, which may have come
                        // with an earlier receive.
                        if (message_header_size == -1 && received_data.Count >= 4)
                        {
                            message_header_size = BitConverter.ToInt32(received_data.ToArray(), 0);
                            // Anything under 5 cannot hold the size prefix and the type byte that
                            // Message needs, so the call returns null. A prefix of 10 passes, and
                            // the loop then waits until 10 bytes are held in all.
                            if (message_header_size < 5)
                                return null;
                            continue;
                        }
                        wait_for_receive.Reset();
                        // At most one BeginReceive is outstanding at a time; a call after a
                        // timeout just waits again on the one already started.
                        if (!receive_pending)
                        {
                            receive_pending = true;
                            connection.BeginReceive(receive_buffer, 0, receive_buffer.Length, SocketFlags.None,
                                new AsyncCallback(receive_callback), connection);
                        }
                        // On timeout null is returned and the bytes buffered so far stay in
                        // received_data, so a later call continues the same message.
                        if (wait_for_receive.WaitOne(timeout, false))
                        {
                            // No bytes: the remote side has closed the connection.
                            if (bytes_received < 1)
                                return null;
                            // Only the first bytes_received bytes of the shared buffer are valid,
                            // and they are copied out before the next receive can reuse the
                            // buffer.
                            byte[] data_received = new byte[bytes_received];
                            Array.Copy(receive_buffer, data_received, data_received.Length);
                            received_data.AddRange(data_received);
                        }
                        else
                        {
                            return null;
                        }
                    }

                    // create receive buffer that contains full network envelope
                    receive_buffer = new byte[message_header_size];
                    // The message is copied into an exact-size array and removed from the front,
                    // which leaves the bytes of any following message for the next call.
                    Array.Copy(received_data.ToArray(), receive_buffer, receive_buffer.Length);
                    received_data.RemoveRange(0, message_header_size);

                }
                catch (SocketException e)
                {
                    if (ConnectionError != null)
                        ConnectionError(this, e);
                    return null;
                }
                catch (ObjectDisposedException)
                {
                    // A disposed socket, such as one closed by Disconnect, ends the read with
                    // null.
                    return null;
                }
            }

            // Parse message type
            Message message = null;
            try
            {
                // The base parse reads only the size prefix and the type byte, which are enough to
                // pick the class that parses the rest.
                message = new Message(receive_buffer);
            }
            catch (ArgumentOutOfRangeException)
            {
                return null;
            }
            try
            {
                // Response messages and unknown type bytes give null, and the receiving thread
                // treats that like a lost connection.
                switch (message.Type)
                {
                    case Message.MessageType.Call:
                        message = new CallMessage(receive_buffer);
                        break;
                    case Message.MessageType.Version:
                        message = new VersionMessage(receive_buffer);
                        break;
                    case Message.MessageType.Test:
                        message = new TestMessage(receive_buffer);
                        break;
                    case Message.MessageType.Unknown:
                        message = null;
                        break;
                    default:
                        message = null;
                        break;
                }
            }
            catch (ArgumentException)
            {
                // Subclass parsers throw ArgumentException, including ArgumentOutOfRangeException
                // for missing parameters, when a body doesn't match their layout.
                return null;
            }
            return message;
        }

        /// <summary>
        /// Call ReceiveMessage(timeout) method without timeout, welcome to live lock
        /// </summary>
        /// <returns>Returns first message in receive buffer on remote location</returns>
        public Message ReceiveMessage()
        {
            return ReceiveMessage(Timeout.Infinite);
        }

        /// <summary>
        /// Async call back. Gets total number of bytes received.
        /// </summary>
        /// <param name="result">Receive async result</param>
        private void receive_callback(IAsyncResult result)
        {
            if (result == null)
                return;

            Socket socket = result.AsyncState as Socket;
            if (socket == null)
                return;

            // Reset before EndReceive so that a failed or disposed receive reads as 0 bytes, which
            // ReceiveMessage treats as a closed connection.
            bytes_received = 0;
            try
            {
                bytes_received = socket.EndReceive(result);
            }
            catch (SocketException e)
            {
                if (ConnectionError != null)
                    ConnectionError(this, e);
            }
            catch (ObjectDisposedException)
            {
                // ignore obwerver disposed exceptions
            }

            // The count is stored and the pending flag cleared before the event is set, so the
            // woken ReceiveMessage sees both.
            receive_pending = false;
            wait_for_receive.Set();
        }

        #endregion

        #region Thread handling

        private Thread receive_message_thread;
        private volatile bool receiving_enabled;

        /// <summary>
        /// Start message receiving thread at message client
        /// </summary>
        protected void StartReceiving()
        {
            // At most one receiving thread runs, because the previous one is joined first.
            StopReceiving();

            receive_message_thread = new Thread(new ThreadStart(receive_message_thread_main));
            // A background thread does not keep the process alive.
            receive_message_thread.IsBackground = true;
            receive_message_thread.Name = "NetworkMessageClient receiving thread";

            receiving_enabled = true;

            receive_message_thread.Start();
        }

        /// <summary>
        /// Stop network message receive thread
        /// </summary>
        protected void StopReceiving()
        {
            if (receive_message_thread == null)
                return;

            // Join blocks until the loop checks the flag again. While a read is waiting that can
            // take up to ReceiveTimeout, and up to 500 ms while no handler is attached.
            receiving_enabled = false;
            receive_message_thread.Join();
            receive_message_thread = null;
        }

        /// <summary>
        /// Receiving thread main function, loops for the life of thread
        /// while receiving data.
        /// </summary>
        private void receive_message_thread_main()
        {
            Message message = null;

            while (receiving_enabled && Connection != null && Connection.Connected)
            {
                // With no subscriber nothing is read, so incoming data stays queued in the socket
                // until a handler is added.
                if (MessageReceived == null)
                {
                    Thread.Sleep(500);
                    continue;
                }

                message = ReceiveMessage(ReceiveTimeout);

                // A wait that timed out leaves its receive pending; the connection is still there.
                if (message == null && receive_pending)
                    continue;

                // Any other null ends the thread after Disconnected is raised: a closed
                // connection, a socket error, or a message that could not be parsed.
                if (message == null)
                {
                    if (Disconnected != null)
                        Disconnected(this, RemoteEndPoint);
                    return;
                }

                if (MessageReceived!= null)
                    MessageReceived(this, message);
            }
        }

        #endregion
    }
}
