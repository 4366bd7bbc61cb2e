/*
 * Reads a stream one byte at a time into trimmed text lines and parses each line into a CsvRecord,
 * returning null once the stream runs out or when no stream is set.
 */
using System;
using System.Text;
using System.IO;

namespace DorsaBex.IMan.CSV
{
	public class CsvReader
	{
		public Stream Stream;

		public CsvReader(Stream stream) {
			this.Stream = stream;
		}

		public CsvReader() : this(null) {
		}

		public CsvRecord Read() {
			if (this.Stream == null) {
				return null;
			}

			string line;
			// Lines come back already trimmed, so this skips blank lines and '#' comment lines
			// such as the ones CsvWriter.WriteComment writes.
			do {
				line = ReadLine(Stream);
				if (line == null) {
					return null;
				}
			} while (line.Length < 1 || line[0] == '#');
			return new CsvRecord(line);
		}

		private static string ReadLine(Stream stream)
		{
			StringBuilder result = new StringBuilder();
			int value;
			do {
				value = stream.ReadByte();
				// Each byte becomes one char, so this reading only suits single-byte text.
				if (value == -1 || ((char) value) == '\n') {
					break;
				}
				result.Append((char) value);
			} while (value != -1);

			// A last line without a newline is still a line.
			if (value == -1 && result.Length == 0) {
				return null;
			}

			return result.ToString().Trim();
		}

		public void Close() {
			Stream.Close ();
			Stream = null;
		}
	}
}
