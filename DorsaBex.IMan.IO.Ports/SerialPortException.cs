/*
 * IOException for serial port failures; a non-null sender is closed in the constructor, so the
 * port is shut before the exception is thrown.
 */
#region Usings

using System.IO;

#endregion

namespace DorsaBex.IMan.IO.Ports
{
    public class SerialPortException : IOException
    {
        public SerialPortException( SerialPort sender, string messege )
            : base( messege )
        {
            if( sender != null )
            {
                sender.Close();
            }
        }

        public SerialPortException( SerialPort sender )
            : this( sender, "DorsaBex.IMan.IO.Ports.SerialPortException" )
        {
        }
    }
}
