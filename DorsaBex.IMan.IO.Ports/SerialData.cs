/*
 * Kind of data reported with DataReceived; SerialPort's receiver thread raises only Chars.
 */
#region Usings

#endregion

namespace DorsaBex.IMan.IO.Ports
{
    public enum SerialData
    {
        Chars,
        Eof,
    }
}
