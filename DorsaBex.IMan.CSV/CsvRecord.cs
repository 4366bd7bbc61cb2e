/*
 * A record is a list of field values that can be parsed from one CSV line or formatted back into
 * one. Parsing yields only string fields, so a number comes back as its text, and null and empty
 * fields both come back as empty strings.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DorsaBex.IMan.CSV
{
    public class CsvRecord : List<object>
	{
		/// <summary>
		/// A single string argument binds to the line-parsing constructor rather than this one,
		/// because C# prefers the overload that needs no params expansion.
		/// </summary>
		public CsvRecord(params object[] _elements) {
			foreach (object e in _elements) {
				Add(e);
			}
		}

		public CsvRecord(int _size) {
			for (int i = 0; i < _size; ++i) {
				this.Add(null);
			}
		}

		/// <summary>
		/// A field is added only when an unquoted comma follows it, so the trailing comma from
		/// ToString keeps the last field; for example, "x",5, parses to x and 5.
		/// </summary>
		public CsvRecord(string csv_line) {
			StringBuilder current = new StringBuilder();
			bool inQuote = false;
			bool inEscapeMode = false;
			foreach (char c in csv_line) {
				switch (c) {
					case ',':
						if (inEscapeMode) {
							current.Append(c);
							inEscapeMode = false;
						} else if (inQuote) {
							current.Append(c);
						} else { // Start new value
							this.Add(current.ToString());
							current = new StringBuilder();
						}
						break;
					case '"':
						if (inEscapeMode) {
							current.Append(c);
							inEscapeMode = false;
						} else if (inQuote) {
							inQuote = false;
						} else {
							inQuote = true;
						}
						break;
					case '\\':
						if (inEscapeMode) {
							current.Append(c);
							inEscapeMode = false;
						} else if (inQuote) {
							inEscapeMode = true;
						} else { // Random '\' in string shouldn't be removed
							current.Append(c);
						}
						break;
					default:
						if (inEscapeMode) {
							current.Append('\\');
							inEscapeMode = false;
						}
						current.Append(c);
						break;
				}
			}
		}

		public CsvRecord() : this(0) {
		}

		/// <summary>
		/// For example, the fields a"b and 5 become "a\"b",5, and a null field becomes an empty
		/// field between commas. A backslash is doubled, so a\ becomes "a\\".
		/// </summary>
		public override string ToString() {
			StringBuilder result = new StringBuilder(Count);
			foreach (object o in this) {
				if (o != null) {
					if (o is String) {
						// Backslashes are doubled before the split on quotes, so the backslashes
						// that escape quotes are not doubled as well.
						string[] es = o.ToString().Replace("\\", "\\\\").Split('"');
						result.Append("\"");
						result.Append(es[0]);
						for (int ei = 1; ei < es.Length; ++ei) {
							result.Append("\\\"" + es[ei]);
						}
						result.Append("\"");
					} else {
					    result.Append(o.ToString());
					}
				}
				result.Append(",");
			}
			return result.ToString();
		}
	}
}
