#region Usings

using System;

#endregion

namespace DorsaBex.IMan.IO.Ports
{
    /// <summary>
    /// Carries a SerialError kind for error notifications; the shown SerialPort never raises one.
    /// </summary>
    public class SerialErrorReceivedEventArgs : EventArgs
    {
        #region Constructors

        public SerialErrorReceivedEventArgs(SerialError type)
        {
            EventType = type;
        }

        #endregion

        #region Properties

        /// <summary>
        ///   Gets or sets a value indicating the types of errors.
        /// </summary>
        public SerialError EventType { get; set; }

        #endregion
    }
}
