using System;

namespace DorsaBex.IMan.FTP
{
	/// <summary>
	/// Indicates an error in the FTP connection
	/// </summary>
	public class FtpException : Exception
	{
        public FtpException(string message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// Chains with a null cause, so InnerException stays null.
        /// </summary>
        public FtpException(string message) : this(message, null) { }
	}
}
