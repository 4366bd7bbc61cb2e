using System;
using System.Text;
using DorsaBex.IMan.IO.Ports;

namespace DorsaBex.IMan.NMEA
{
    /// <summary>
    /// Reads NMEA sentences from a serial port and raises CommandReceived once for each line
    /// that holds a '$', however the bytes were split across reads.
    /// </summary>
    public class Listener
    {
        public delegate void NMEACommandReceivedHandler(object sender, Command command);

        public event NMEACommandReceivedHandler CommandReceived;

        public SerialPort Port;

        private StringBuilder _line = new StringBuilder();

        public Listener(SerialPort port)
        {
            Port = port;
        }

        /// <summary>
        /// Opens the port; a port that cannot be opened throws SerialPortException.
        /// </summary>
        public void Open()
        {
            _line.Length = 0;
            Port.DataReceived -= new SerialDataReceivedEventHandler(Port_DataReceived);
            Port.DataReceived += new SerialDataReceivedEventHandler(Port_DataReceived);
            Port.Open();
        }

        public void Close()
        {
            Port.Close();
            Port.DataReceived -= new SerialDataReceivedEventHandler(Port_DataReceived);
        }

        private void Port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            byte[] buffer = new byte[Port.BytesToRead];
            int count = Port.Read(buffer, 0, (uint)buffer.Length);

            for (int i = 0; i < count; i++)
            {
                char c = (char)buffer[i];
                _line.Append(c);
                if (c != '\n')
                {
                    continue;
                }

                string line = _line.ToString();
                _line.Length = 0;
                int start = line.IndexOf('$');
                if (start >= 0 && CommandReceived != null)
                {
                    CommandReceived(this, new Command(line.Substring(start)));
                }
            }
        }
    }
}
