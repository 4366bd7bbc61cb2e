#region Usings

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

#endregion

// ReSharper disable InconsistentNaming

namespace DorsaBex.IMan.IO.Ports
{
    /// <summary>
    /// Serial port over native Windows CE handle calls; settings changed while closed are applied
    /// only when Open runs.
    /// </summary>
    public class SerialPort
    {

        #region Fields

        #region Protected

        protected uint readTimeout = 100;
        protected uint writeTimeout = 100;
        protected string portName;

        protected int _write_buffer_size;
        protected int _read_buffer_size;
        protected List<Byte> _in_buffer = new List<Byte>();
        protected StringBuilder _line_buffer = new StringBuilder( 128 );

        public Encoding Encoding;

        /// <summary>
        /// Gets or sets the thread used by accessing the serial port.
        /// </summary>
        /// <value>The thread used by accessing the serial port.</value>
        protected Thread _data_receiver_thread;

        #endregion

        #region Internal

        /// <summary>
        /// Gets the handle for the serial port.
        /// </summary>
        /// <value>The internal handle for the serial port.</value>
        internal int _hPort = CEAPI.INVALID_HANDLE_VALUE;

        #endregion

        #region Private

        /// <summary>
        /// Gets or sets the data received event handler.
        /// </summary>
        /// <value>The data received event handler.</value>
        private SerialDataReceivedEventHandler _sync_data_received;

        private volatile bool receive_enabled;

        #endregion

        #endregion

        #region Constants

        /// <summary>
        /// Zero means reads and writes wait without a time limit, as SetTimeouts maps it to
        /// all-zero native timeouts.
        /// </summary>
        public const uint InfiniteTimeout = 0;
        /// <summary>
        /// All bits set makes reads return at once with whatever is buffered and turns off the
        /// write timeout check.
        /// </summary>
        public const uint NoTimeout = 0xFFFFFFFF;

        #endregion

        #region Properties

        public String PortName
        {
            get { return portName; }
            set
            {
                // Names are stored upper-case with a trailing colon, so "com2" becomes "COM2:".
                portName = value.ToUpper(); //CE Devices use this format.
                if ( !portName.EndsWith( ":" ) )
                {
                    portName += ":";
                }
            }
        }

        public int BaudRate { get; set; }
        public int DataBits { get; set; }
        public CEAPI.Parity Parity { get; set; }
        public CEAPI.StopBits StopBits { get; set; }
        public bool DiscardNull { get; set; }
        public bool DtrEnable { get; set; }
        public Handshake Handshake { get; set; }
        public bool RtsEnable { get; set; }

        /// <summary>
        /// Setting this on an open port applies it at once; on a closed port it is kept until Open.
        /// </summary>
        public uint ReadTimeout
        {
            get { return readTimeout; }
            set
            {
                readTimeout = value;
                SetTimeouts();
            }
        }

        public uint WriteTimeout
        {
            get { return writeTimeout; }
            set
            {
                writeTimeout = value;
                SetTimeouts();
            }
        }

        public int ReceivedBytesThreshold { get; set; }

        public int WriteBufferSize
        {
            get { return _write_buffer_size; }
            set
            {
                _write_buffer_size = value;
                SetBuffers();
            }
        }

        public int ReadBufferSize
        {
            get { return _read_buffer_size; }
            set
            {
                _read_buffer_size = value;
                SetBuffers();
            }
        }

        /// <summary>
        /// Counts only bytes queued by the receiver thread; bytes still held by the driver are not
        /// included.
        /// </summary>
        public UInt32 BytesToRead
        {
            get
            {
                if( _in_buffer != null )
                {
                    return ( uint )_in_buffer.Count;
                }

                return 0;
            }
        }

        /// <summary>
        /// A handle value of -1 marks the closed state, set by Close and left by a failed Open.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                if( _hPort == CEAPI.INVALID_HANDLE_VALUE )
                {
                    return false;
                }

                return true;
            }
        }

        protected event SerialDataReceivedEventHandler _dataReceived
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                _sync_data_received += value;
            }
            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                _sync_data_received -= value;
            }
        }

        /// <summary>
        /// Adding or removing a handler restarts the receiver thread so the change takes effect; on
        /// a closed port the thread stays stopped.
        /// </summary>
        public event SerialDataReceivedEventHandler DataReceived
        {
            add
            {
                StopWorkerThread();
                _sync_data_received += value;
                StartWorkerThread();
            }
            remove
            {
                StopWorkerThread();
                _sync_data_received -= value;
                StartWorkerThread();
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Property setters run here while the port is closed, so no native calls are made.
        /// </summary>
        public SerialPort()
        {
            PortName            = "COM1:";
            BaudRate            = 115200;
            DataBits            = 8;
            Parity              = CEAPI.Parity.None;
            StopBits            = CEAPI.StopBits.One;
            DiscardNull         = false;
            DtrEnable           = false;
            Handshake           = Handshake.None;
            RtsEnable           = false;
            ReadTimeout         = 100;
            WriteTimeout        = 100;
            ReceivedBytesThreshold = 1;
            WriteBufferSize     = 1024;
            ReadBufferSize      = 1024;
            Encoding            = Encoding.ASCII;
        }

        public SerialPort( String portname ) : this()
        {
            PortName = portname;
        }

        #endregion

        #region Port Functions

        /// <summary>
        /// Opens the serial port with the current settings.
        /// </summary>
        public void Open()
        {
            // Reopening an open port first closes it, which stops the receiver and purges both
            // buffers.
            Close(); //Close the serial port if it is open.

            //GENERIC_READ | GENERIC_WRITE in the CreateFile parameters indicate R/W acces.  See http://msdn.microsoft.com/en-us/library/aa363874.aspx for a list of access code options.
            _hPort = CEAPI.CreateFile( PortName, CEAPI.GENERIC_READ | CEAPI.GENERIC_WRITE, CEAPI.FILE_SHARE_READ | CEAPI.FILE_SHARE_WRITE, 0, CEAPI.OPEN_EXISTING, 0, 0 );

            if( _hPort == CEAPI.INVALID_HANDLE_VALUE )
            {
                throw new SerialPortException( this, "Failed to open port '" + PortName + "': " + Convert.ToString( CEAPI.GetLastError() ) );
            }

            //Configure the port with the current instance settings.
            ConfigurePort();
            // ConfigurePort already applied buffers and timeouts, so these two calls apply them a
            // second time.
            SetBuffers();
            SetTimeouts();

            //Start the reader if necessary.
            if( _sync_data_received != null )
            {
                // Reads then come from the background thread, and Read takes bytes from the
                // in-memory queue instead of the driver.
                StartWorkerThread();
            }
        }

        /// <summary>
        /// Closes the serial port.
        /// </summary>
        public void Close()
        {
            //Stop the thread that reads the port
            StopWorkerThread();

            //Clear the input and output buffers.
            DiscardOutBuffer();
            // Only the driver buffers are purged; bytes already queued in _in_buffer are kept.
            DiscardInBuffer();

            //If the port is open then close it.
            if( IsOpen )
            {
                // A failed close throws without closing again, since null is passed as sender, and
                // the handle keeps its value.
                if( !CEAPI.CloseHandle( _hPort ) )
                {
                    throw new SerialPortException( null, "Failed to close port '" + PortName + "'" );
                }

                _hPort = CEAPI.INVALID_HANDLE_VALUE;
            }
        }

        #endregion

        #region Reading

        /// <summary>
        /// Returns the number of bytes placed in buffer, which may be fewer than count or zero when
        /// a timeout passes.
        /// </summary>
        public int Read( Byte[ ] buffer, int offset, uint count )
        {
            if( !IsOpen )
            {
                throw new SerialPortException( this, "Couldn't read from closed port '" + PortName + "'" );
            }

            if( buffer == null )
            {
                throw new ArgumentNullException( "buffer", "buffer array must be present" );
            }
            else if( buffer.Length < offset + count )
            {
                throw new ArgumentOutOfRangeException( "buffer", "buffer array is to small for given offset and count" );
            }

            int received_bytes = 0;

            // If the reading thread is disabled
            if( _data_receiver_thread == null )
            {
                //Attempt to read count bytes from the serial port into the buffer array at offset.
                var read_buffer = new Byte[ count ];
                if( !CEAPI.ReadFile( _hPort, read_buffer, ( int )count, ref received_bytes, 0 ) )
                {
                    throw new SerialPortException( this, "Failed to read " + count + " bytes from port '" + PortName + "'" );
                }
                Array.Copy( read_buffer, 0, buffer, offset, received_bytes );
            }
            else
            {
                // The lock keeps the receiver thread from appending while bytes are copied and
                // removed.
                lock( _in_buffer )
                {
                    foreach( Byte b in _in_buffer )
                    {
                        // Stops once count bytes are copied; for example a count of 3 with 5
                        // queued copies 3 and leaves 2.
                        if( count-- < 1 )
                            break;

                        buffer[ offset + received_bytes ] = b;
                        received_bytes++;
                    }
                    // Removes from the front exactly what was copied, so the queue keeps arrival
                    // order.
                    _in_buffer.RemoveRange( 0, received_bytes );
                }
            }

            return received_bytes;
        }

        /// <summary>
        /// Reads data from the serial port until line_terminator is found.
        /// </summary>
        /// <param name="line_terminator">
        /// The string to look for to determine the end of the receive.
        /// </param>
        /// <returns> Either the data read from the serial port, or if the data read is just the line_terminator, null.</returns>
        public String ReadLine( string line_terminator )
        {
            if( line_terminator == null )
            {
                return null;
            }

            Byte[ ] buffer = new byte[ 1 ];
            // Bytes of a line not yet complete are kept for the next call.
            StringBuilder str = _line_buffer;

            try
            {
                do //Read one byte at a time until we reach the line_terminator. 
                {
                    // If we received 1btye then add it to the string.
                    if( Read( buffer, 0, ( uint )buffer.Length ) > 0 )
                    {
                        // Each byte becomes one char, so multi-byte encodings are not decoded
                        // here.
                        str.Append( Convert.ToChar( buffer[ 0 ] ) );
                    }
                    else
                    {
                        // A read that returns nothing gives an empty string; the partial line
                        // stays in _line_buffer.
                        return "";
                    }
                }
                while( !str.ToString().EndsWith( line_terminator ) );
            }
            catch( TimeoutException )
            {
                // if the timeout happens then just return null.
                return null;
            }
            // return the string.
            _line_buffer = new StringBuilder( 128 );
            return str.ToString();
        }

        /// <summary>
        ///   Reads data from the serial port until a newline (\n) is found.
        /// </summary>
        /// <returns> Either the data read from the serial port, or if the data read is just the line_terminator, null.</returns>
        public String ReadLine()
        {
            // Trim removes the terminator and any carriage return, so "OK\r\n" becomes "OK".
            return ReadLine( "\n" ).Trim();

        }

        #endregion

        #region Writing

        public void Write( Byte[ ] buffer, Int32 offset, Int32 count )
        {
            if( !IsOpen )
            {
                throw new SerialPortException( this, "Couldn't write to closed port '" + PortName + "'" );
            }

            if( buffer == null )
            {
                throw new ArgumentNullException( "buffer", "buffer array must be present" );
            }
            else if( buffer.Length < offset + count )
            {
                throw new ArgumentOutOfRangeException( "buffer", "buffer array is to small for given offset and count" );
            }

            int wrote_bytes = 0;

            // Write count bytes to the serial port (start at offset in the buffer array)
            var write_buffer = new Byte[ count ];
            Array.Copy( buffer, offset, write_buffer, 0, count );
            if( !CEAPI.WriteFile( _hPort, write_buffer, count, ref wrote_bytes, 0 ) )
            {
                throw new SerialPortException( this, "Failed to write " + count + " bytes to port '" + PortName + "'" );
            }

            // If a time out happened
            if( WriteTimeout != NoTimeout && wrote_bytes < count )
            {
                throw new TimeoutException( "Timeout occured while writing to port '" + PortName + "'" );
            }
        }

        public void Write( string text )
        {
            var bytes = Encoding.GetBytes( text );
            Write( bytes, 0, bytes.Length );
        }

        public void WriteLine( Byte[ ] buffer, Int32 offset, Int32 count )
        {
            // Adds CR LF after count bytes, so 4 data bytes become a 6-byte write.
            var newbuffer = new Byte[ count + 2 ];
            Array.Copy( buffer, offset, newbuffer, 0, count );
            newbuffer[ count ] = 0x0D;
            newbuffer[ count + 1 ] = 0x0A;
            Write( newbuffer, 0, newbuffer.Length );
        }

        public void WriteLine( String line )
        {
            Write( line + "\r\n" );
        }

        #endregion

        #region Buffers

        public void DiscardInBuffer()
        {
            if( IsOpen && !CEAPI.PurgeComm( _hPort, CEAPI.PURGE_RXCLEAR ) )
            {
                throw new SerialPortException( this, "Failed to clear input buffer of port '" + PortName + "'" );
            }
        }

        public void DiscardOutBuffer()
        {
            if( IsOpen && !CEAPI.PurgeComm( _hPort, CEAPI.PURGE_TXCLEAR ) )
            {
                throw new SerialPortException( this, "Failed to clear output buffer of port '" + PortName + "'" );
            }
        }

        #endregion

        #region Utility Functions

        /// <summary>
        /// Lists only ports that can be opened right now, each with a trailing colon added to match
        /// PortName.
        /// </summary>
        public static string[] GetPortNames()
        {
            var ports = new List<String>();

            foreach( string port_name in System.IO.Ports.SerialPort.GetPortNames() )
            {
                try
                {
                    var port = new System.IO.Ports.SerialPort( port_name );
                    port.Open();
                    if( port.IsOpen )
                    {
                        ports.Add( port_name + ":" );
                        port.Close();
                    }
                }
                catch( Exception )
                {
                }
            }

            ports.Sort();
            return ports.ToArray();
        }

        public override String ToString()
        {
            return String.Format( "SerialPort[Name: {0}|BaudRate: {1}|DataBits: {2}|StopBits: {3}|Parity: {4}]",
                                  PortName, BaudRate, DataBits, StopBits, Parity );
        }

        /// <summary>
        /// A null prefix counts as empty, and ReadConfiguration must use the same key names to read
        /// the values back.
        /// </summary>
        public void WriteConfiguration( ConfigurationManager manager, String prefix )
        {
            if( prefix == null )
                prefix = "";

            manager.Set( prefix + "port_name", PortName );
            manager.Set( prefix + "port_baud_rate", BaudRate );
            manager.Set( prefix + "port_data_bits", DataBits );
            manager.Set( prefix + "port_stop_bits", ( Byte )StopBits );
            manager.Set( prefix + "port_parity", ( Byte )Parity );
            manager.Set( prefix + "port_discard_null", DiscardNull );
            manager.Set( prefix + "port_rts", RtsEnable );
            manager.Set( prefix + "port_dtr", DtrEnable );
            manager.Set( prefix + "port_read_timeout", ReadTimeout );
            manager.Set( prefix + "port_write_timeout", WriteTimeout );
            manager.Set( prefix + "port_read_buffer", ReadBufferSize );
            manager.Set( prefix + "port_write_buffer", WriteBufferSize );
            manager.Set( prefix + "port_received_tytes_threshold", ReceivedBytesThreshold );
            manager.Set( prefix + "port_encoding", Encoding.CodePage );
            manager.Set( prefix + "port_handshake", ( Int32 )Handshake );
        }

        /// <summary>
        /// Each current value is the fallback for a missing key, so absent settings stay unchanged.
        /// </summary>
        public void ReadConfiguration( ConfigurationManager manager, String prefix )
        {
            if( prefix == null )
                prefix = "";

            PortName = manager.Get( prefix + "port_name", PortName );
            BaudRate = manager.Get( prefix + "port_baud_rate", BaudRate );
            DataBits = manager.Get( prefix + "port_data_bits", DataBits );
            StopBits = ( CEAPI.StopBits )manager.Get( prefix + "port_stop_bits", ( Byte )StopBits );
            Parity = ( CEAPI.Parity )manager.Get( prefix + "port_parity", ( Byte )Parity );
            DiscardNull = manager.Get( prefix + "port_discard_null", DiscardNull );
            RtsEnable = manager.Get( prefix + "port_rts", RtsEnable );
            DtrEnable = manager.Get( prefix + "port_dtr", DtrEnable );
            ReadTimeout = manager.Get( prefix + "port_read_timeout", ReadTimeout );
            WriteTimeout = manager.Get( prefix + "port_write_timeout", WriteTimeout );
            ReadBufferSize = manager.Get( prefix + "port_read_buffer", ReadBufferSize );
            WriteBufferSize = manager.Get( prefix + "port_write_buffer", WriteBufferSize );
            ReceivedBytesThreshold = manager.Get( prefix + "port_received_tytes_threshold", ReceivedBytesThreshold );
            // The stored code page is turned back into an Encoding, which needs a code page the
            // device supports.
            Encoding = Encoding.GetEncoding( manager.Get( prefix + "port_encoding", Encoding.CodePage ) );
            Handshake = ( Handshake )manager.Get( prefix + "port_handshake", ( Int32 )Handshake );
        }

        #endregion
        
        #region Receiver Thread

        internal void CreateWorkerThread()
        {
            //Stop the serial port thread
            if( _data_receiver_thread != null )
                StopWorkerThread();

            _data_receiver_thread = new Thread( DataReceiver_ThreadFunction );
            _data_receiver_thread.Name = "SerialPort::DataReceiver";
            // A foreground thread keeps the process alive until Close or a handler change stops
            // it.
            _data_receiver_thread.IsBackground = false;
        }

        internal void StartWorkerThread()
        {
            if( IsOpen )
            {
                if( _data_receiver_thread == null )
                {
                    //Create one if one isn't already running.
                    CreateWorkerThread();
                }
                // The flag must be set before Start, or the loop would exit at once.
                receive_enabled = true;
                // A new thread is always created after StopWorkerThread, since a Thread object
                // cannot be started twice.
                _data_receiver_thread.Start(); //Start the thread.
            }
        }

        internal void StopWorkerThread()
        {
            if( _data_receiver_thread == null )
            {
                return;
            }

            //Wait until the thread notifies us that it died.
            try
            {
                receive_enabled = false;
                // Waits up to 1.5 seconds for the loop to notice the cleared flag before aborting
                // the thread.
                if( !_data_receiver_thread.Join( 1500 ) )
                {
                    _data_receiver_thread.Abort();
                }
            }
            catch( ThreadStateException )
            {
                //Do nothing if the thread refuses to die.
            }

            //Reset the thread so it maybe restarted again.
            _data_receiver_thread = null;
        }

        #endregion

        #region Internal Helper functions
        
        internal void SetTimeouts()
        {
            // Can't set the timeouts if the port isn't open.
            if( !IsOpen )
            {
                return;
            }
            var comm_timeouts = new CEAPI.COMMTIMEOUTS();

            //Get the current settings.
            if( !CEAPI.GetCommTimeouts( _hPort, ref comm_timeouts ) )
            {
                throw new SerialPortException( this, "Failed to get timeouts from port: '" + PortName + "'" );
            }

            // check to see which read timeout we want to implement.
            if( ReadTimeout == InfiniteTimeout )
            {
                comm_timeouts.ReadIntervalTimeout = 0;
                comm_timeouts.ReadTotalTimeoutMultiplier = 0;
                comm_timeouts.ReadTotalTimeoutConstant = 0;
            }
            else if( ReadTimeout == NoTimeout )
            {
                // An interval of all bits set with zero totals makes reads return immediately with
                // whatever is buffered.
                comm_timeouts.ReadIntervalTimeout = NoTimeout;
                comm_timeouts.ReadTotalTimeoutMultiplier = 0;
                comm_timeouts.ReadTotalTimeoutConstant = 0;
            }
            else
            {
                // Total read limit is ReadTimeout plus 1 ms per byte; for example 100 ms and 10
                // bytes gives 110 ms.
                comm_timeouts.ReadIntervalTimeout = ReadTimeout;
                comm_timeouts.ReadTotalTimeoutMultiplier = 1;
                comm_timeouts.ReadTotalTimeoutConstant = ReadTimeout;
            }
            //Check to see which write timeout we want to implement
            if( WriteTimeout == InfiniteTimeout || WriteTimeout == NoTimeout )
            {
                comm_timeouts.WriteTotalTimeoutMultiplier = 0;
                comm_timeouts.WriteTotalTimeoutConstant = 0;
            }
            else
            {
                // Total write limit is WriteTimeout plus 1 ms per byte; for example 100 ms and 20
                // bytes gives 120 ms.
                comm_timeouts.WriteTotalTimeoutMultiplier = 1;
                comm_timeouts.WriteTotalTimeoutConstant = WriteTimeout;
            }

            //Write the timeout settings.
            if( !CEAPI.SetCommTimeouts( _hPort, ref comm_timeouts ) )
            {
                throw new SerialPortException( this, "Failed to set timeouts for port: '" + PortName + "'" );
            }
        }

        internal void SetBuffers()
        {
            //Can't set them if the port isn't open
            if( !IsOpen )
            {
                return;
            }

            // Set the input and output buffer sizes.
            if( !CEAPI.SetupComm( _hPort, ReadBufferSize, WriteBufferSize ) )
            {
                throw new SerialPortException( this, "Failed to set input/output buffer sizes for port '" + PortName + "'" );
            }
        }

        internal void SetPortParameters()
        {
            //Can't set them if the port isn't open.
            if( !IsOpen )
            {
                return;
            }

            // Current state is read first so fields not set below keep their driver values.
            var dcb = new CEAPI.DCB();

            //Get the current port settings.
            if( !CEAPI.GetCommState( _hPort, ref dcb ) )
            {
                throw new SerialPortException( this, "Failed to get parameters from port '" + PortName + "'" );
            }

            dcb.BaudRate = ( uint )BaudRate;

            dcb.Binary = true;
            dcb.OutxCtsFlow = ( Handshake == Handshake.RequestToSend || Handshake == Handshake.RequestToSendXOnXOff );
            dcb.OutxDsrFlow = false;

            if( DtrEnable )
            {
                dcb.DtrControl = CEAPI.DtrControl.Enable;
            }
            else
            {
                dcb.DtrControl = CEAPI.DtrControl.Disable;
            }

            dcb.DsrSensitivity = false;
            dcb.TxContinueOnXoff = false;
            dcb.OutX = ( Handshake == Handshake.XOnXOff || Handshake == Handshake.RequestToSendXOnXOff );
            dcb.InX = dcb.OutX;
            dcb.Null = DiscardNull;
            dcb.ReplaceErrorChar = false;
            dcb.ErrorChar = 0;
            dcb.AbortOnError = false;

            if( dcb.OutxCtsFlow )
            {
                dcb.RtsControl = CEAPI.RtsControl.Handshake;
            }
            else if( RtsEnable )
            {
                dcb.RtsControl = CEAPI.RtsControl.Enable;
            }
            else
            {
                dcb.RtsControl = CEAPI.RtsControl.Disable;
            }

            // The cast keeps only the low byte of DataBits.
            dcb.ByteSize = ( byte )DataBits;

            dcb.StopBits = StopBits;

            dcb.Parity = Parity;
            
            //If there was a problem setting the settings.
            if( !CEAPI.SetCommState( _hPort, ref dcb ) )
            {
                throw new SerialPortException( this, "Failed to set parameters for port '" + PortName + "'" );
            }
        }


        /// <summary>
        /// Buffer sizes are set before timeouts and line parameters.
        /// </summary>
        internal void ConfigurePort()
        {
            SetBuffers();
            SetTimeouts();
            SetPortParameters();
        }

        #endregion

        internal void DataReceiver_ThreadFunction()
        {
            var dataType = SerialData.Chars;
            var bytes_read = 0;

            // Buffer size is fixed when the thread starts, so a later change to ReadBufferSize
            // needs a restart.
            var buffer = new byte[ ReadBufferSize ];

            while( receive_enabled )
            {
                if( !IsOpen ) return;

                // Only read if there's an event handler
                if( _sync_data_received == null )
                {
                    // With no handler attached, the thread checks every 500 ms instead of reading
                    // the port.
                    Thread.Sleep( 500 ); //Don't waste resources looping when there isn't anything to do.
                    continue;
                }

                // Read from the serial port
                if( !CEAPI.ReadFile( _hPort, buffer, buffer.Length, ref bytes_read, 0 ) )
                {
                    // A failed read closes the port and ends the thread.
                    CEAPI.CloseHandle( _hPort );
                    _hPort = CEAPI.INVALID_HANDLE_VALUE;
                    return;
                }

                // If more bytes than the buffer holds were reported, discard the read...
                if( bytes_read > buffer.Length )
                {
                    bytes_read = 0;
                    continue;
                }
                else
                {
                    // ... otherwise put read bytes in the SerialPort buffer.
                    lock( _in_buffer )
                    {
                        for( int i = 0; i < bytes_read; i++ )
                        {
                            _in_buffer.Add( buffer[ i ] );
                        }
                    }
                }

                // If there's an event handler and the configured minimum 
                // number of bytes are read, raise the event.
                if( _in_buffer.Count >= ReceivedBytesThreshold && _sync_data_received != null )
                {
                    _sync_data_received( this, new SerialDataReceivedEventArgs( dataType ) );
                }

            }
        }
    }
}
