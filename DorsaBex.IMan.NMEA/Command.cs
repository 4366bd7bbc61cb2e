using System;
using System.Collections.Generic;
using System.Globalization;

namespace DorsaBex.IMan.NMEA
{
    /// <summary>
    /// One NMEA 0183 sentence, "$NAME,f1,f2,...*CS". Fields holds the values after the name.
    /// </summary>
    public class Command
    {
        private string _sentence;
        private string _checksum;
        private string _body;

        public string Name = "";
        public List<string> Fields = new List<string>();

        public Command(string sentence)
        {
            _sentence = sentence;

            string text = sentence.Trim();
            int start = text.IndexOf('$');
            if (start < 0)
            {
                return;
            }

            int end = text.IndexOf('*', start);
            if (end >= 0)
            {
                _checksum = text.Substring(end + 1);
            }
            else
            {
                end = text.Length;
            }

            _body = text.Substring(start + 1, end - start - 1);
            string[] parts = _body.Split(',');
            Name = parts[0];
            for (int i = 1; i < parts.Length; i++)
            {
                Fields.Add(parts[i]);
            }
        }

        /// <summary>
        /// True when the two hex digits after '*' equal the XOR of every character between '$'
        /// and '*'.
        /// </summary>
        public bool IsValid
        {
            get
            {
                int value;
                if (_checksum == null || _checksum.Length != 2 ||
                    !int.TryParse(_checksum, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                {
                    return false;
                }

                int sum = 0;
                foreach (char c in _body)
                {
                    sum ^= c;
                }
                return sum == value;
            }
        }

        /// <summary>
        /// The field at index, or an empty string past the end of the sentence.
        /// </summary>
        protected string Field(int index)
        {
            return index < Fields.Count ? Fields[index] : "";
        }

        protected double DoubleField(int index)
        {
            double value;
            double.TryParse(Field(index), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            return value;
        }

        protected int? IntField(int index)
        {
            int value;
            if (int.TryParse(Field(index), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return null;
        }

        /// <summary>
        /// Reads the position from four fields: latitude (ddmm.mmmm), N/S, longitude (dddmm.mmmm),
        /// E/W. Empty fields give 0.
        /// </summary>
        protected GPSPosition PositionField(int index)
        {
            return new GPSPosition(
                Angle.FromNMEA(DoubleField(index), Field(index + 1) == "" ? "N" : Field(index + 1)),
                Angle.FromNMEA(DoubleField(index + 2), Field(index + 3) == "" ? "E" : Field(index + 3)));
        }

        /// <summary>
        /// The mode indicator of NMEA 2.3 (A, D, E); N or a missing indicator is no fix.
        /// </summary>
        protected FixType FixField(int index)
        {
            switch (Field(index))
            {
                case "A": return FixType.Autonomous;
                case "D": return FixType.Differential;
                case "E": return FixType.Estimated;
                default: return FixType.NoFix;
            }
        }

        public override string ToString()
        {
            return _sentence;
        }
    }

    public enum FixType
    {
        NoFix,
        Autonomous,
        Differential,
        Estimated
    }

    /// <summary>
    /// A SiRF proprietary input sentence sent to the receiver.
    /// </summary>
    public class PSRF : Command
    {
        public PSRF(string sentence) : base(sentence)
        {
        }
    }
}
