using System;
using DorsaBex.IMan.NMEA;

namespace DorsaBex.IMan
{
	/// <summary>
	/// One read tag: its number, when it was read and, with GPS on, where (null otherwise).
	/// </summary>
	public class RFIDRecord
	{
		public string Id;
		public DateTime Time;
		public GPSPosition Location;

		public RFIDRecord(string id, DateTime time) : this(id, time, null)
		{
		}

		public RFIDRecord(string id, DateTime time, GPSPosition location)
		{
			Id = id;
			Time = time;
			Location = location;
		}
	}
}
