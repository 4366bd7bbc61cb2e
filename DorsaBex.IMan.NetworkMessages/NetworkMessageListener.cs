/*
 * Accepts TCP connections on a background thread and hands each one to ClientConnected, wrapped as
 * a NetworkMessageClient with its own receiving thread; it also defines the messages those clients
 * exchange. StartListening starts server_thread_main, which binds the socket and issues one
 * BeginAccept at a time. It then waits on wait_for_connection in 500 ms slices until
 * accept_callback signals or StopListening clears listening_enabled. Every message starts with a
 * four-byte total size, which SetTotalSize writes after all other bytes are added, and then one
 * type byte. CallMessage adds a length-prefixed UTF-16 procedure name and a counted list of
 * length-prefixed parameters. TestMessage and VersionMessage keep their fields in the leading
 * parameters, rebuilding that list when serialising and reading it back when parsing.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using System.Net.Sockets;

namespace DorsaBex.IMan.NetworkMessages
{
    /// <summary>
    /// Network message listener class.
    /// </summary>
    public class NetworkMessageListener
    {
        #region Network communication options

        /// <summary>Handler for connection event</summary>
        /// <param name="sender">The message clients that server has accepted</param>
        /// <param name="client">Accepted network message client</param>
        public delegate void ClientConnectedHadler(NetworkMessageListener sender, NetworkMessageClient client);
        /// <summary>Hanlder for message read</summary>
        /// <param name="sender">The message client that read the message</param>
        /// <param name="exception">The message that was read</param>
        public delegate void ConnectionErrorHandler(NetworkMessageListener sender, Exception exception);

        #endregion

        #region Properties

        /// <summary> Listening socket server</summary>
        public Socket Server = null;

        /// <summary>
        /// Defaults to every local IPv4 address on port 246; StartListening with a non-null
        /// endpoint overwrites it.
        /// </summary>
        public IPEndPoint LocalEndPoint = new IPEndPoint(IPAddress.Any, 246);

        #endregion

        #region Events

        /// <summary>Event occurs when server succseflully accepts a client</summary>
        public event ClientConnectedHadler ClientConnected;

        /// <summary>Event occurs when server fails to accept a client</summary>
        public event ConnectionErrorHandler ConnectionError;

        #endregion

        #region Listening thread handling

        private Thread server_thread;
        private volatile bool listening_enabled;

        /// <summary>
        /// True if server thread exists
        /// </summary>
        public bool IsListening { get { if (server_thread == null) return false; return true; } }

        /// <summary>
        /// Start a thread that will listen for incomming connections on a specified end point.
        /// </summary>
        /// <remarks>StartListening will call StartListening witout parameters
        /// if local_endpoint is null, wich may throw an Argument exception if
        /// LocalEndPoint is not specified</remarks>
        /// <param name="local_endpoint">Local endpoint on which the server will listen</param>
        public void StartListening(IPEndPoint local_endpoint)
        {
            // Any running listener is stopped and joined first, so a restart binds to the new
            // endpoint.
            StopListening();

            // A null argument falls back to LocalEndPoint; ArgumentNullException is thrown only
            // when both are null.
            if (local_endpoint==null)
            {
                if (LocalEndPoint == null)
                    throw new ArgumentNullException("LocalEndPoint is invalid");
            }
            else
            {
                LocalEndPoint = local_endpoint;
            }

            server_thread = new Thread(new ThreadStart(server_thread_main));
            server_thread.IsBackground = true;
            server_thread.Name = "NetworkMessageListener server thread";

            // Set before Start so the thread's loops see true from their first check.
            listening_enabled = true;

            server_thread.Start();
        }

        /// <summary>
        /// Uses the LocalEndPoint specified in LocalEndPoint.
        /// Start a thread that will listen for incomming connections on a specified end point.
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        /// <remarks>Method will throw an exception if LocalEndPoint is not specified.</remarks>
        public void StartListening()
        {
            // Passes the current LocalEndPoint, so it throws only when that is null.
            StartListening(LocalEndPoint);
        }

        /// <summary>
        /// Stop listening for connections
        /// </summary>
        public void StopListening()
        {
            if (server_thread == null)
                return;

            listening_enabled = false;
            // Usually returns within about 500 ms, because the accept wait re-checks the flag that
            // often, plus the time the thread takes to close the socket.
            server_thread.Join();
            server_thread = null;
        }

        /// <summary>
        /// Server thread's main function. Creates listening sockets an accepts
        /// incoming connections while server thread is alive.
        /// When new channel is created calls ClientConnect delegate.
        /// </summary>
        private void server_thread_main()
        {
            // Thrown on the listening thread rather than to the caller of StartListening, which
            // has already checked the endpoint.
            if (LocalEndPoint == null)
                throw new ArgumentNullException("LocalEndPoint is not defined");

            Server = new Socket(AddressFamily.InterNetwork,
                                SocketType.Stream, ProtocolType.Tcp);

            try
            {
                Server.Bind(LocalEndPoint);
                // The system queues up to 10 pending connections while the previous accept's
                // callback is still running.
                Server.Listen(10);
                do
                {
                    // Manual reset event wait accept AsyncCallback completion -> disables event loopback
                    wait_for_connection.Reset();
                    // The listening socket is passed as the async state, so the callback ends the
                    // accept on that socket without reading the Server field.
                    Server.BeginAccept(new AsyncCallback(accept_callback), Server);
                    // The inner loop ends when the accept completes or listening is disabled. In
                    // the second case the accept stays pending until Close below ends it, and its
                    // callback then returns early because listening_enabled is false.
                    do
                    {
                    } while ( listening_enabled && !wait_for_connection.WaitOne(500, false));   // wait for end of accept async call OR thread kill flag
                } while (listening_enabled);
            }
            catch (SocketException e)
            {
                // A bind failure, such as a port already in use, or an accept error raises
                // ConnectionError and ends the thread; the socket is still closed below.
                if (ConnectionError != null)
                    ConnectionError(this, e);
            }

            try
            {
                // Shutdown runs only on a connected socket, and its errors are ignored so that
                // Close always runs.
                if (Server.Connected)
                    Server.Shutdown(SocketShutdown.Both);
            }
            catch (SocketException)
            {
                // Ignore socket exceptions wile server is closing conections
            }
            Server.Close();
            // Server is null again once the thread ends, so it holds a socket only while
            // listening.
            Server = null;
        }

        #endregion

        #region Connection handling

        // Locking wait for async accept call within a while cycle
        private volatile ManualResetEvent wait_for_connection = new ManualResetEvent(false);

        /// <summary>
        /// Accepts result and creates network message client ccoresponding to the acepted socket
        /// </summary>
        /// <param name="result">Async result returned from BeginAccept call</param>
        private void accept_callback(IAsyncResult result)
        {
            // Once StopListening has cleared the flag, a completed accept, including one cancelled
            // by Close, gets no EndAccept and no signal.
            if (!listening_enabled || result == null)
                return;
            try
            {
                Socket server = result.AsyncState as Socket;
                if (server == null)
                    return;

                // EndAccept returns the new connected socket. The callback runs on a thread pool
                // thread, so ClientConnected handlers run there as well.
                Socket connection = server.EndAccept(result);

                // The client constructor starts its receiving thread at once because the socket is
                // connected. With no ClientConnected subscriber, the connection is closed straight
                // away.
                if (connection.Connected && ClientConnected != null)
                    ClientConnected(this, new NetworkMessageClient(connection));
                else
                    connection.Close();
            }
            catch (SocketException e)
            {
                if (ConnectionError != null)
                    ConnectionError(this, e);
            }

            // The signal lets the server thread issue the next BeginAccept; an accept error
            // signals too, so accepting continues after it.
            wait_for_connection.Set();
        }

        #endregion
    }

    #region XX Messages

    /// <summary>
    /// Base class for network message
    /// </summary>
    public class Message
    {
        #region Network message types

        /// <summary>
        /// Network message types
        /// </summary>
        public enum MessageType : byte { Unknown, Call, Response, Version, Test }

        #endregion

        #region Properties

        /// <summary>
        /// Message type property
        /// </summary>
        public MessageType Type;

        /// <summary>Total message size</summary>
        public int TotalSize = -1;

        #endregion

        #region Constructors

        /// <summary>
        /// Create message with specified type
        /// </summary>
        /// <param name="type">Network message type</param>
        public Message(MessageType type)
        {
            Type = type;
        }

        /// <summary>
        /// Parse network message
        /// </summary>
        /// <param name="msg">Network byte array</param>
        public Message(byte[] msg)
        {
            // Five bytes is the minimum: four for the size and one for the type.
            if (msg == null || msg.Length < 5)
                throw new ArgumentOutOfRangeException("NetworkMessage is misformatted");
            // The size is read in BitConverter's machine byte order and taken as written; it is
            // not compared with the array length.
            TotalSize = BitConverter.ToInt32(msg, 0);
            // Any byte value casts, even outside the enum; ReceiveMessage's switch then gives null
            // for it.
            Type = (MessageType)msg[4];
        }

        #endregion

        #region Methods

        /// <summary>
        /// Convert to byte list
        /// </summary>
        /// <returns>Network message byte list</returns>
        public virtual List<byte> ToByteList()
        {
            List<byte> msg = new List<byte>();
            // The current TotalSize is written as a placeholder to fill the first four bytes, and
            // SetTotalSize overwrites it once the length is known. Example: a base message
            // serialises to five bytes whose prefix holds 5.
            msg.AddRange(BitConverter.GetBytes(TotalSize));
            msg.Add((byte)Type);
            SetTotalSize(msg);
            return msg;
        }

        /// <summary>
        /// Writes the list's current length into its first four bytes and into TotalSize. It must
        /// run after the last byte is added, which is why CallMessage calls it again after
        /// appending its body.
        /// </summary>
        protected void SetTotalSize(List<byte> msg)
        {
            int total = msg.Count;
            // A list shorter than the header has no room for the four size bytes being
            // overwritten.
            if (total < 5)
                throw new ArgumentOutOfRangeException("NetworkMessage is too short");
            byte[] totalb = BitConverter.GetBytes(total);
            for (int i = 0; i < totalb.Length; i++)
            {
                msg[i] = totalb[i];
            }
            TotalSize = total;
        }

        #endregion
    }

    /// <summary>
    /// Network call message
    /// <para>Defined by ProcedureName string and ParameterList</para>
    /// <para>Paramaters are parsed as byte arrays</para>
    /// <para>Use Parameters</para>
    /// </summary>
    public class CallMessage : Message
    {
        /// <summary>
        /// Serialised as UTF-16; ToByteList refuses a null or empty name.
        /// </summary>
        public string ProcedureName;

        /// <summary>
        /// List of network call message parameters
        /// </summary>
        public readonly List<byte[]> Parameters = new List<byte[]>();

        /// <summary>
        /// Create network call message with parameters set to empty
        /// </summary>
        /// <param name="type">Network messsage type</param>
        /// <param name="procedure_name">Name of the call procedure at reciving end</param>
        public CallMessage(MessageType type, string procedure_name)
            : base(type)
        {
            ProcedureName = procedure_name;
        }

        /// <summary>
        /// Shorthand for a Call-type message; subclasses pass their own type through the
        /// two-argument constructor.
        /// </summary>
        public CallMessage(string procedure_name)
            : this(MessageType.Call, procedure_name)
        { }

        /// <summary>
        /// Makes full copy of the message
        /// </summary>
        /// <param name="other">Message to copy</param>
        public CallMessage(CallMessage other)
            : base(other.Type)
        {
            ProcedureName = other.ProcedureName;
            // A constructor may assign the readonly list. Each array is copied, so the two
            // messages share no parameter bytes.
            Parameters = new List<byte[]>(other.Parameters.Count);
            byte[] current;
            foreach (byte[] param in other.Parameters)
            {
                current = new byte[param.Length];
                param.CopyTo(current, 0);
                Parameters.Add(current);
            }
        }

        /// <summary>
        /// Add array parameter to end of parameters list
        /// </summary>
        /// <param name="parameter">Array parameter</param>
        public void AddInt32(Int32 parameter)
        {
            // Adds 4 bytes in BitConverter's byte order; GetInt32 reads them back the same way.
            Parameters.Add(BitConverter.GetBytes(parameter));
        }

        /// <summary>
        /// Add XX.Net.Message character parameter to list
        /// </summary>
        /// <param name="parameter">Char parameter</param>
        public void AddChar(char parameter)
        {
            // A char becomes 2 bytes.
            Parameters.Add(BitConverter.GetBytes(parameter));
        }
        /// <summary>
        /// Add XX.Net.Message double parameter to list
        /// </summary>
        /// <param name="parameter">Double parameter</param>
        public void AddDouble(double parameter)
        {
            // A double becomes 8 bytes.
            Parameters.Add(BitConverter.GetBytes(parameter));
        }

        /// <summary>
        /// Add XX.Net.Message array parameter to list
        /// </summary>
        /// <param name="parameter">Array parameter</param>
        public void AddString(string parameter)
        {
            // Encoding.Unicode is little-endian UTF-16, 2 bytes per code unit; a null string
            // throws ArgumentNullException.
            Parameters.Add(System.Text.Encoding.Unicode.GetBytes(parameter));
        }

        /// <summary>
        /// Add XX.Net.Message array parameter to list
        /// </summary>
        /// <param name="parameter">Array parameter</param>
        public void AddByteArray(byte[] parameter)
        {
            // The array is stored by reference, so changing it afterwards changes the message.
            Parameters.Add(parameter);
        }

        /// <summary>
        /// Extract int parameter on specified position from parameter list. 
        /// </summary>
        /// <param name="index">The postion in list</param>
        /// <returns>Requested parameter</returns>
        public Int32 GetInt32(int index)
        {
            // Only the index is checked here. BitConverter checks the array and throws
            // ArgumentException when fewer than 4 bytes are present, for example on a parameter
            // added by AddChar.
            if (index < 0 || index >= Parameters.Count)
                throw new ArgumentOutOfRangeException("There is no parameter with index " + index);

            return BitConverter.ToInt32(Parameters[index], 0);
        }

        /// <summary>
        /// Extract char parameter on specified position from parameter list. 
        /// </summary>
        /// <param name="index">The postion in list</param>
        /// <returns>Requested parameter</returns>
        public char GetChar(int index)
        {
            if (index < 0 || index >= Parameters.Count)
                throw new ArgumentOutOfRangeException("There is no parameter with index " + index);

            return BitConverter.ToChar(Parameters[index], 0);
        }

        /// <summary>
        /// Extract double parameter on specified position from parameter list. 
        /// </summary>
        /// <param name="index">The postion in list</param>
        /// <returns>Requested parameter</returns>
        public double GetDouble(int index)
        {
            if (index < 0 || index >= Parameters.Count)
                throw new ArgumentOutOfRangeException("There is no parameter with index " + index);

            // The parameter needs at least 8 bytes.
            return BitConverter.ToDouble(Parameters[index], 0);
        }

        /// <summary>
        /// Extract string parameter on specified position from parameter list.
        /// </summary>
        /// <param name="index">The postion in list</param>
        /// <returns>Requested parameter</returns>
        public string GetString(int index)
        {
            if (index < 0 || index >= Parameters.Count)
                throw new ArgumentOutOfRangeException("There is no parameter with index " + index);

            // Decodes the whole array as UTF-16, which reverses AddString.
            return System.Text.Encoding.Unicode.GetString(Parameters[index], 0, Parameters[index].Length);
        }

        /// <summary>
        /// Extract array parameter on specified position from parameter list. 
        /// </summary>
        /// <param name="index">The postion in list</param>
        /// <returns>Requested parameter</returns>
        public byte[] GetByteArray(int index)
        {
            if (index < 0 || index >= Parameters.Count)
                throw new ArgumentOutOfRangeException("There is no parameter with index " + index);

            // Returns the stored array itself, not a copy.
            return Parameters[index];
        }

        /// <summary>
        /// Convert XX.Net.Message network call message to byte list
        /// </summary>
        /// <returns>Network callmessage byte list representation</returns>
        public override List<byte> ToByteList()
        {
            // A message without a procedure name serialises to null.
            if (Parameters == null || ProcedureName == null || ProcedureName.Length < 1)
                return null;

            // The base writes the 5-byte header; its size is rewritten at the end.
            List<byte> msg = base.ToByteList();

            byte[] procb = System.Text.Encoding.Unicode.GetBytes(ProcedureName);
            // The name is preceded by its byte length, not its character count: "ab" gives 4.
            msg.AddRange(BitConverter.GetBytes(procb.Length));
            msg.AddRange(procb);

            // Example: name "ab" and one AddInt32 parameter give 5 header + 4 + 4 name + 4 count +
            // 4 + 4 = 25 bytes, so SetTotalSize writes 25 into the prefix.
            msg.AddRange(BitConverter.GetBytes(Parameters.Count));
            foreach (byte[] param in Parameters)
            {
                msg.AddRange(BitConverter.GetBytes(param.Length));
                msg.AddRange(param);
            }
            SetTotalSize(msg);
            return msg;
        }

        /// <summary>
        /// Parsing constructor. Convert network message to
        /// network message class
        /// </summary>
        /// <param name="type">Network message</param>
        /// <param name="msg">Network array</param>
        public CallMessage(MessageType type, byte[] msg) : base(msg)
        {
            // The type byte must match the type the subclass expects, so the Call parser rejects a
            // Version message, for example.
            if (Type != type)
                throw new ArgumentException("CallMessage is wrong type");

            // Parsing starts after the 4-byte size and the type byte.
            int pos = 5;

            byte[] current;

            if (msg.Length < pos + 4)
                throw new ArgumentException("CallMessage is too short");

            int param_len = BitConverter.ToInt32(msg, pos);
            pos += 4;

            // Comparing against the remaining length instead of computing pos + param_len keeps a
            // huge declared length from overflowing the sum; negative lengths are rejected.
            if (param_len < 0 || msg.Length - pos < param_len)
                throw new ArgumentException("CallMessage is too short");

            ProcedureName = System.Text.Encoding.Unicode.GetString(msg, pos, param_len);
            pos += param_len;

            if (msg.Length < pos + 4)
                throw new ArgumentException("CallMessage is too short");
            // A zero or negative count gives no parameters. Every declared parameter must fit
            // completely, or the whole parse throws.
            int parameter_count = BitConverter.ToInt32(msg, pos);
            pos += 4;

            current = null;
            int size = 0;
            for (int i = 0; i < parameter_count; i++)
            {
                if (msg.Length < pos + 4)
                    throw new ArgumentException("CallMessage parameter is too short");

                size = BitConverter.ToInt32(msg, pos);
                pos += 4;

                if (size < 0 || msg.Length - pos < size)
                    throw new ArgumentException("CallMessage parameter is too short");

                current = new byte[size];
                Array.Copy(msg, pos, current, 0, size);
                Parameters.Add(current);
                current = null;

                // Bytes after the last parameter are ignored.
                pos += size;
            }
        }

        /// <summary>
        /// Accepts only Call-type bytes.
        /// </summary>
        public CallMessage(byte[] msg) : this(MessageType.Call, msg) { }
    }

    /// <summary>
    /// Another class for test messages
    /// </summary>
    public class TestMessage : CallMessage
    {
        /// <summary>
        /// Id, TotalCount and Data travel as parameters 0, 1 and 2; ToByteList rebuilds the
        /// parameters from these fields.
        /// </summary>
        public int Id;
        public int TotalCount;
        public byte[] Data;

        public TestMessage GenerateNext()
        {
            // Stops when the sequence is complete. With TotalCount 3, Id 1 gives Id 2, Id 2 gives
            // Id 3, and Id 3 gives null.
            if (Data == null || Data.Length < 1 || Id+1 > TotalCount)
                return null;

            byte[] new_data = new byte[Data.Length];

            for (int i = 0; i < new_data.Length; i++)
            {
                // Each byte is shifted by the current Id modulo 255, so results lie between 0 and
                // 254. With Id 1, 10 becomes 11 and 254 becomes 0.
                new_data[i] = (byte)((Data[i] + Id)%255);
            }

            // The next message keeps the name and TotalCount and has Id + 1.
            TestMessage m = new TestMessage(ProcedureName, Id + 1, TotalCount);
            m.Data = new_data;
            return m;
        }

        /// <summary>
        /// Generate random data of a specified size
        /// </summary>
        /// <param name="size">Size of the data array to generate</param>
        public void GenerateData(int size)
        {
            // A size under 1 leaves Data unchanged.
            if (size < 1)
                return;

            // Seeded from the clock truncated to int; Next(255) gives values from 0 to 254.
            Random r = new Random((int)DateTime.Now.ToFileTimeUtc());
            Data = new byte[size];
            for (int i = 0; i < size; i++ )
                Data[i] = (byte)r.Next(255);
        }

        /// <summary>
        /// Test for equality
        /// </summary>
        /// <param name="other">Instance of a TestMessage to test against this</param>
        /// <returns>True if two test messge contain the same data</returns>
        public bool Equals(TestMessage other)
        {
            // Compares name, Id, TotalCount and every data byte. This overload is used only when
            // the argument is typed TestMessage.
            if (other == null)
                return false;

            if (ProcedureName != other.ProcedureName)
                return false;

            if (Id != other.Id)
                return false;

            if (TotalCount != other.TotalCount)
                return false;

            // Two null arrays count as equal, and one null array counts as unequal.
            if (Data == null || other.Data == null)
                return Data == other.Data;

            if (Data.Length != other.Data.Length)
                return false;

            for (int i = 0; i < Data.Length; i++)
            {
                if (Data[i] != other.Data[i])
                    return false;
            }
                
            return true;
        }

        public TestMessage(string name, int id, int total)
            : base(MessageType.Test, name)
        {
            Id = id;
            TotalCount = total;
        }

        /// <summary>
        /// Defaults to Id 1 and TotalCount 0, so GenerateNext returns null until TotalCount is
        /// raised.
        /// </summary>
        public TestMessage(string name)
            : this(name, 1, 0)
        { }

        /// <summary>
        /// The CallMessage copy constructor deep-copies Parameters, and Data is copied here.
        /// </summary>
        public TestMessage(TestMessage other)
            : base(other)
        {
            Id = other.Id;
            TotalCount = other.TotalCount;
            Data = new byte[other.Data.Length];
            other.Data.CopyTo(Data, 0);
        }

        /// <summary>
        /// Reads the three leading parameters. A message with fewer throws
        /// ArgumentOutOfRangeException, which ReceiveMessage catches as ArgumentException and turns
        /// into null.
        /// </summary>
        public TestMessage(byte[] msg):base(MessageType.Test, msg)
        {
            Id = GetInt32(0);
            TotalCount = GetInt32(1);
            // Data refers to the parameter array, not a copy.
            Data = GetByteArray(2);
        }

        public override List<byte> ToByteList()
        {
            // Without Data nothing is serialised and null is returned.
            if (Data == null)
                return null;

            // Clearing first stops repeated calls from appending the fields again, and it discards
            // any parameter added by hand.
            Parameters.Clear();

            AddInt32(Id);
            AddInt32(TotalCount);
            AddByteArray(Data);

            return base.ToByteList();
        }

        public override string ToString()
        {
            return "[" + ProcedureName + ", " + Id + ", " + TotalCount + "]";
        }
    }

    /// <summary>
    /// Version message
    /// </summary>
    public class VersionMessage : CallMessage
    {
        /// <summary>
        /// Major and Minor travel as parameters 0 and 1.
        /// </summary>
        public int Major;
        public int Minor;

        public VersionMessage(string name, int major, int minor)
            : base(MessageType.Version, name)
        {
            Major = major;
            Minor = minor;
        }

        /// <summary>
        /// Defaults to version 1.0.
        /// </summary>
        public VersionMessage(string name)
            : this(name, 1, 0)
        { }

        /// <summary>
        /// Requires the Version type byte and at least two parameters of four or more bytes each.
        /// </summary>
        public VersionMessage(byte[] msg)
            :base(MessageType.Version, msg)
        {
            Major = GetInt32(0);
            Minor = GetInt32(1);
        }

        public override List<byte> ToByteList()
        {
            // Rebuilt on every call, so the two fields always come first.
            Parameters.Clear();

            AddInt32(Major);
            AddInt32(Minor);

            return base.ToByteList();
        }

        public override string ToString()
        {
            // Formats as Major.Minor, for example 2.5.
            return Major + "."+Minor;
        }
    }

    #endregion
}
