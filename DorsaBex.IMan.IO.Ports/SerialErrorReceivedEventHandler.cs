/*
 * Handler signature taking a sender and a SerialErrorReceivedEventArgs describing the error.
 */
#region Usings


#endregion

namespace DorsaBex.IMan.IO.Ports
{
    public delegate void SerialErrorReceivedEventHandler( object sender, SerialErrorReceivedEventArgs e );
}
