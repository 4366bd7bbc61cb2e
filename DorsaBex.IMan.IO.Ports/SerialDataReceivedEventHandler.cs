/*
 * Signature for DataReceived handlers, called on SerialPort's receiver thread.
 */
#region Usings


#endregion

namespace DorsaBex.IMan.IO.Ports
{
    public delegate void SerialDataReceivedEventHandler( object sender, SerialDataReceivedEventArgs e );
}
