/*
 * Serial line error kinds, carried by SerialErrorReceivedEventArgs.
 */
#region Usings


#endregion

namespace DorsaBex.IMan.IO.Ports
{
    public enum SerialError
    {
        TXFull,
        RXOver,
        Overrun,
        RXParity,
        Frame,
    }
}
