/*
 * Writes records and '#' comment lines to a stream as ASCII text, one per line; both calls do
 * nothing while Stream is null.
 */
using System;
using System.Text;
using System.IO;

namespace DorsaBex.IMan.CSV
{
    public class CsvWriter
	{
		public Stream Stream;

		public CsvWriter(Stream stream) {
			this.Stream = stream;
		}

		public CsvWriter() : this(null) {
		}

		public void Write(CsvRecord record) {
			if (this.Stream == null) {
				return;
			}

			// Encoding.ASCII writes each non-ASCII character as '?'.
			Byte[] outBuffer = Encoding.ASCII.GetBytes(record.ToString () + Environment.NewLine);
			Stream.Write(outBuffer, 0, outBuffer.Length);
		}

		public void WriteComment(string comment) {
			if (this.Stream == null) {
				return;
			}

			Byte[] outBuffer = Encoding.ASCII.GetBytes("# " + comment + Environment.NewLine);
			Stream.Write(outBuffer, 0, outBuffer.Length);
		}

		public void Close() {
			Stream.Close ();
			Stream = null;
		}
	}
}
