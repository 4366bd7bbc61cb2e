#region Usings

using System;

#endregion

namespace DorsaBex.IMan.IO.Ports
{
    /// <summary>
    /// Carries the kind of data event raised by the port's receiver thread; the receiver always
    /// passes SerialData.Chars.
    /// </summary>
    public class SerialDataReceivedEventArgs : EventArgs
    {
        #region Constructors

        public SerialDataReceivedEventArgs(SerialData type)
        {
            EventType = type;
        }

        #endregion

        #region Properties

        /// <summary>
        ///   Gets or sets a value indicating the type of SerialData.
        /// </summary>
        public SerialData EventType { get; set; }

        #endregion
    }
}
