using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;
using DorsaBex.IMan.IO.Ports;

namespace DorsaBex.IMan
{
    #region SerialCommand Class

    /// <summary>
    /// Represents the message that may be sent via serial port, may be initialized with ASCII or hexadecimal strings
    /// </summary>
    public class SerialCommand
    {
        #region CommandFormatException Class

        /// <summary>
        /// Represents the exception that may be thrown while parsing string representation of command
        /// </summary>
        public class CommandFormatException : FormatException
        {
            /// <summary>
            /// The position of a malformed fragment in the char sequence 
            /// </summary>
            public int Position;

            /// <summary>
            /// Length of the malformed fragment
            /// </summary>
            public int Length;

            #region Constructors

            /// <summary>
            /// Initializes exception object
            /// </summary>
            /// <param name="message">Message for the exception</param>
            /// <param name="position">The position of the malformed fragment in the char sequence</param>
            /// <param name="length">Length of the malformed fragment</param>
            public CommandFormatException(string message, int position, int length)
                : base(message)
            {
                Position = position;
                Length = length;
            }

            /// <summary>
            ///  Initializes exception object with pre-configured message
            /// </summary>
            /// <param name="position">The position of the malformed fragment in the char sequence</param>
            /// <param name="length">Length of the malformed fragment</param>
            public CommandFormatException(int position, int length)
                : this("Syntax error in command string representation", position, length)
            {
            }

            /// <summary>
            /// Initializes exception object with pre-configured message 
            /// and unspecified position
            /// </summary>
            public CommandFormatException()
                : this("Syntax error in command string representation", 0, 0)
            {
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// Sequence of bytes to send via serial port. Usable for both ASCII and HEX submission.
        /// </summary>
        public byte[] Data;

        /// <summary>
        /// Command type
        /// </summary>
        public SerialCommandType Type;

        /// <summary>
        /// Predefined commands
        /// </summary>
        public static Dictionary<string, List<SerialCommand>> PredefinedCommands;

        /// <summary>
        /// User defined name for the command
        /// </summary>
        private string _name;

        /// <summary>
        /// Command name accessor
        /// </summary>
        public string Name
        {
            get
            {
                // An empty or null name falls back to the command text. Saving writes that text as
                // the name, so after a reload the name is stored explicitly.
                if (_name == null || _name.Length < 1)
                    return ToString();
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Command type
        /// </summary>
        public enum SerialCommandType
        {
            /// <summary>
            /// Command is sequence of hexadecimal numbers, for example, "FF510a"
            /// </summary>
            HEX,

            /// <summary>
            /// Command is ASCII sequence, with special characters thamt may be inputed in $XX (hexadecimal) form, for example, "CMD_ACTION$0dDATA$0d"
            /// </summary>
            ASCII
        };

        /// <summary>
        /// Initializes command object
        /// </summary>
        /// <param name="ascii_string">Command string representation</param>
        /// <param name="type">Command type: hexadecimal or ASCII byte sequence</param>
        /// <param name="name">User assigned name for predefined command</param>
        public SerialCommand(string ascii_string, SerialCommandType type, string name)
        {
            Type = type;
            Name = name;
            // Null or empty input leaves an empty, not null, array.
            Data = new byte[0];
            if (ascii_string == null || ascii_string.Length < 1)
                return;
            int index = 0;
            switch (Type)
            {
                case SerialCommandType.HEX:
                    // Only the ends are trimmed. Inner spaces reach Convert and are reported as a
                    // malformed pair.
                    ascii_string = ascii_string.Trim();
                    // The error points at the last character. For example, "FF5" gives position 2
                    // with length 1.
                    if (ascii_string.Length % 2 == 1)
                        throw new CommandFormatException("Command in hexadecimal representation should have even length", ascii_string.Length - 1, 1);
                    Data = new byte[ascii_string.Length / 2];
                    try
                    {
                        for (index = 0; index < ascii_string.Length; index += 2)
                        {
                            if (index + 1 >= ascii_string.Length)
                                throw new CommandFormatException(index - 1, 1);
                            // Each pair of characters becomes one byte. For example, "0a" becomes
                            // 10, and "FF510a" becomes { 255, 81, 10 }.
                            Data[index / 2] = (byte)Convert.ToInt32(ascii_string.Substring(index, 2), 16);
                        }
                    }
                    catch (FormatException e)
                    {
                        // Rethrow our own exception unchanged so its position survives. Other
                        // format errors are mapped to the current pair.
                        if (e is CommandFormatException)
                            throw (CommandFormatException)e;
                        throw new CommandFormatException(index, 2);
                    }
                    catch (OverflowException)
                    {
                        throw new CommandFormatException(index, 2);
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        throw new CommandFormatException(index, 2);
                    }
                    break;
                case SerialCommandType.ASCII:
                    // The capacity is an upper bound, because escapes make the result shorter than
                    // the text.
                    List<byte> bytes = new List<byte>(ascii_string.Length);
                    try
                    {
                        index = 0;
                        while (index < ascii_string.Length)
                        {
                            if (ascii_string[index] != '$')
                            {
                                // A character above 255 makes Convert.ToByte throw
                                // OverflowException. It is reported as a two-character fragment
                                // starting at that character.
                                bytes.Add(Convert.ToByte((int)ascii_string[index]));
                                ++index;
                                continue;
                            }
                            ++index;
                            // "$$" is a literal '$'. ToString doubles every '$' so the text parses
                            // back to the same bytes.
                            if (index < ascii_string.Length && ascii_string[index] == '$')
                            {
                                bytes.Add(Convert.ToByte((int)'$'));
                                ++index;
                                continue;
                            }
                            // A '$' at the end, or followed by only one character, is reported at
                            // the '$' itself. For example, "AB$0" gives index 4 here, so the error
                            // is at position 3 with length 1.
                            if (index + 1 >= ascii_string.Length)
                                throw new CommandFormatException(index - 1, 1);
                            // Two hex digits give one byte. For example, "$0d" gives 13 (CR).
                            var b = Convert.ToInt32(ascii_string.Substring(index, 2), 16);
                            bytes.Add(Convert.ToByte(b));
                            index += 2;
                        }
                    
                    }
                    catch(OverflowException)
                    {
                        throw new CommandFormatException(index, 2);
                    }
                    catch (FormatException fe)
                    {
                        if (fe is CommandFormatException)
                            throw (CommandFormatException)fe;
                        throw new CommandFormatException(index, 2);
                    }
                    Data = bytes.ToArray();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Initializes command object
        /// </summary>
        /// <param name="ascii_string">Command string representation</param>
        /// <param name="type">Command type: hexadecimal or ASCII byte sequence</param>
        public SerialCommand(string ascii_string, SerialCommandType type)
            : this(ascii_string, type, null)
        {
        }

        /// <summary>
        /// Initializes binary command
        /// </summary>
        /// <param name="byte_data">User supplied command byte sequence</param>
        public SerialCommand(byte[] byte_data)
        {
            // Type is left at its default value, HEX.
            Data = byte_data;
        }

        /// <summary>
        /// Returns string representation of the command
        /// </summary>
        /// <returns>String representation of the command (in ASCII format)</returns>
        public override string ToString()
        {
            return ToString(false);
        }

        /// <summary>
        /// Returns string representation of the command
        /// </summary>
        /// <param name="print_whitespaces"> CR and LF characters are not converted in HEX codes if this parameter is true</param>
        /// <returns>String representation of the command (in ASCII format)</returns>
        public string ToString(bool print_whitespaces)
        {
            if (Data == null || Data.Length < 1)
                return "";
            StringBuilder s = null;
            switch (Type)
            {
                case SerialCommandType.HEX:
                    s = new StringBuilder(Data.Length * 2);
                    foreach (byte b in Data)
                        s.AppendFormat("{0:x2}", b);
                    return s.ToString();
                case SerialCommandType.ASCII:
                    s = new StringBuilder(Data.Length);
                    char c = '\0';
                    foreach (byte b in Data)
                    {
                        c = Convert.ToChar(b);
                        // Only printable characters 0x20..0x7E are written literally. Everything
                        // else becomes $xx, except CR and LF when print_whitespaces is true. Such
                        // raw CR/LF output is not meant for the CSV file, since it would break a
                        // line.
                        if (c >= ' ' && c <= '~')
                        {
                            s.Append(c);
                            if (c == '$')
                                s.Append('$');
                        }
                        else
                        {
                            if (print_whitespaces)
                                if (c == Convert.ToChar(13) || c == Convert.ToChar(10))
                                {
                                    s.Append(c);
                                    continue;
                                }
                            s.Append('$');
                            s.AppendFormat("{0:x2}", b);
                        }
                    }
                    return s.ToString();
                default:
                    // Reached only for a Type value outside the enum members.
                    return "<<Unknown command>>";
            }
        }

        /// <summary>
        /// Initializes predefined commands dictionary
        /// </summary>
        static SerialCommand()
        {
            // Runs once, on first use of the class, so the command list is loaded before any
            // static member is touched.
            LoadPredefinedCommands();
        }

        /// <summary>
        /// Loads predefined commands list and initializes PredefinedCommands static variable
        /// </summary>
        /// <returns>Command loading operation's success status</returns>
        public static bool LoadPredefinedCommands()
        {
            // Location gives the path of the executing assembly, so the file lives next to the
            // program.
            string directory = Path.GetDirectoryName(
                Assembly.GetExecutingAssembly().Location);
            PredefinedCommands = ReadFromCSVFile(Path.Combine(directory, "commands.csv"));
            return PredefinedCommands != null;
        }

        /// <summary>
        /// Saves predefined commands list to a file
        /// </summary>
        /// <returns>Operation success status</returns>
        public static bool SavePredefinedCommands()
        {
            string directory = Path.GetDirectoryName(
                Assembly.GetExecutingAssembly().Location);
            return WriteToCSVFile(Path.Combine(directory, "commands.csv"), PredefinedCommands);
        }

        /// <summary>
        /// Adds predefined command to the list, maintainig its persistance
        /// </summary>
        /// <param name="category">Command category</param>
        /// <param name="command">Command to add</param>
        /// <returns>Operation success status</returns>
        public static bool AddPredefinedCommand(string category, SerialCommand command)
        {
            if (category == null || command == null)
                return false;
            if (PredefinedCommands == null)
                PredefinedCommands = new Dictionary<string, List<SerialCommand>>();
            if (!PredefinedCommands.ContainsKey(category))
                PredefinedCommands[category] = new List<SerialCommand>();
            PredefinedCommands[category].Add(command);
            // Every change rewrites the whole file. The result reflects only the in-memory change,
            // not whether the write succeeded.
            SavePredefinedCommands();
            return true;
        }

        /// <summary>
        /// Removes predefined command from the list, maintainig its persistance
        /// </summary>
        /// <param name="category">Command category</param>
        /// <param name="command">Command to remove</param>
        /// <returns>True if the command was found in the category and removed, false otherwice</returns>
        public static bool RemovePredefinedCommand(string category, SerialCommand command)
        {
            if (category == null || command == null)
                return false;
            if (PredefinedCommands == null)
                return false;
            if (!PredefinedCommands.ContainsKey(category))
                return false;
            // SerialCommand does not override Equals, so only the same instance is found and
            // removed.
            bool result = PredefinedCommands[category].Remove(command);
            // Empty categories are dropped so they are not written to the file.
            if (PredefinedCommands[category].Count < 1)
                PredefinedCommands.Remove(category);
            SavePredefinedCommands();
            return result;
        }

        /// <summary>
        /// Loads serial commands from the CSV file into dictionary structure
        /// </summary>
        /// <param name="filename">CSV file name</param>
        /// <returns>Command dictionary structure</returns>
        public static Dictionary<string, List<SerialCommand>> ReadFromCSVFile(string filename)
        {
            Dictionary<string, List<SerialCommand>> result = null;
            StreamReader file = null;
            // A missing file yields an empty dictionary, not null, so LoadPredefinedCommands
            // reports success.
            result = new Dictionary<string, List<SerialCommand>>();
            if (!File.Exists(filename))
                return result;
            try
            {
                file = new StreamReader(filename);
                while (!file.EndOfStream)
                {
                    string s = file.ReadLine();
                    s = s.Trim();
                    // Blank lines and lines starting with '#' are comments.
                    if (s.Length < 1 || s[0] == '#')
                        continue;
                    string[] parts = s.Split(new string[] { "," }, StringSplitOptions.None);
                    for (int i = 0; i < parts.Length; ++i)
                        parts[i] = parts[i].Trim();
                    // Lines with fewer than four fields, an empty category or empty data are
                    // skipped silently.
                    if (parts.Length < 4)
                        continue;
                    if (parts[0].Length < 1 || parts[3].Length < 1)
                        continue;
                    // Field order is category, name, type, data. Any type other than "hex" (in any
                    // letter case) is read as ASCII. Data that does not parse skips the line.
                    SerialCommand command;
                    try
                    {
                        command = new SerialCommand(parts[3], parts[2].ToLower() == "hex" ? SerialCommandType.HEX : SerialCommandType.ASCII, parts[1]);
                    }
                    catch (FormatException)
                    {
                        continue;
                    }
                    if (!result.ContainsKey(parts[0]))
                        result[parts[0]] = new List<SerialCommand>();
                    result[parts[0]].Add(command);
                }
            }
            catch (IOException e)
            {
                Console.WriteLine("Exception while reading file: " + e.Message);
            }
            finally
            {
                if (file != null)
                    file.Close();
            }
            return result;
        }

        /// <summary>
        /// Writes serial commands to the CSV file
        /// </summary>
        /// <param name="filename">CSV file name</param>
        /// <param name="commands">Command dictionary structure</param>
        /// <returns>Operation success status</returns>
        public static bool WriteToCSVFile(string filename, Dictionary<string, List<SerialCommand>> commands)
        {
            if (filename == null || commands == null || filename.Length < 1)
                return false;
            StreamWriter w = null;
            StringBuilder s = new StringBuilder();
            try
            {
                foreach (KeyValuePair<string, List<SerialCommand>> entry in commands)
                    foreach (SerialCommand command in entry.Value)
                        s.AppendFormat("{0}, {1}, {2}, {3},\n",
                            entry.Key, command.Name.Replace(",", "$2c"),
                            command.Type == SerialCommandType.ASCII ? "ASCII" : "HEX",
                            command.ToString().Replace(",", "$2c"));
                // All text is formatted before the file is opened, and the file is overwritten,
                // not appended to.
                w = new StreamWriter(filename, false);
                w.Write(s.ToString());
            }
            catch (IOException e)
            {
                Console.WriteLine("Exception while writing to file: " + e.Message);
                return false;
            }
            finally
            {
                if (w != null)
                    w.Close();
            }
            return true;
        }

        /// <summary>
        /// Validates command string to make sure, no user defined commands are (possibly) wrong
        /// </summary>
        /// <param name="command">Command string</param>
        /// <param name="mode">Command mode (ASCII or HEX)</param>
        /// <returns>Command validation status</returns>
        public static bool ValidateCommandText(string command, SerialCommandType mode)
        {
            switch (mode)
            {
                case SerialCommandType.ASCII:
                    return true;
                case SerialCommandType.HEX:
                    // Digits and the letters a-f in either case are accepted. ASCII text is
                    // never rejected here.
                    command = command.ToLower();
                    foreach (char ch in command)
                        if ((ch < '0' || ch > '9') &&
                            (ch < 'a' || ch > 'f'))
                            return false;
                    return true;
            }
            // Any value outside the two known types fails validation.
            return false;
        }
    }
    #endregion
}
