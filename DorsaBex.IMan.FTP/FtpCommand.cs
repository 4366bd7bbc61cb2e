/*
 * Holds one FTP command verb with its parameters and renders them as the line sent on the control
 * socket. A command counts as valid only when its verb is non-empty.
 */
using System.Text;
using System.Collections.Generic;

namespace DorsaBex.IMan.FTP
{
    public class FtpCommand
    {
        public string Command;
        public List<string> Parameters = new List<string>();

        public FtpCommand() { }

        public FtpCommand(string command, string[] parameters)
        {
            Command = command;

            if (parameters != null)
                foreach (string param in parameters)
                    Parameters.Add(param);
        }

        public FtpCommand(string command)
            : this(command, null)
        {
        }

        public bool IsValid
        {
            get
            {
                return Validate();
            }
        }

        public virtual bool Validate()
        {
            if (Command == null || Command.Length < 1)
                return false;

            return true;
        }

        /// <summary>
        /// Joins the verb and each parameter with single spaces and ends with CR LF. For example,
        /// USER with parameter anonymous gives "USER anonymous" followed by CR LF. Parameters are
        /// not quoted.
        /// </summary>
        public override string ToString()
        {
            StringBuilder buffer = new StringBuilder();

            buffer.Append(Command);
            if (Parameters != null)
            {
                foreach (string param in Parameters)
                {
                    buffer.Append(" ");
                    buffer.Append(param);
                }
            }

            buffer.Append("\r\n");

            return buffer.ToString();
        }

    }
}
