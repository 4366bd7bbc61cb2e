/*
 * Flow-control mode: RequestToSend values enable CTS/RTS, XOnXOff values enable XON/XOFF.
 */
#region Usings

#endregion

namespace DorsaBex.IMan.IO.Ports
{
    public enum Handshake
    {
        None,
        XOnXOff,
        RequestToSend,
        RequestToSendXOnXOff,
    }
}
