/*
 * Turns a received NMEA Command into typed objects for GGA, GSA, GSV, RMC and VTG sentences. Each
 * constructor rebuilds the Command base from the received command's text, then reads values by
 * field position through the inherited Field, IntField, DoubleField, PositionField and FixField
 * helpers. Index 0 is the first field after the sentence name, as the summaries show. An empty
 * integer field falls back to a default through GetValueOrDefault rather than failing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DorsaBex.IMan.NMEA
{
    /// <summary>
    /// Fix data: $GPGGA,time,lat,N/S,lon,E/W,quality,satellites,HDOP,altitude,M,...
    /// </summary>
    public class GPGGA : Command
    {
        public enum FixQuality
        {
            Invalid,
            GPSFix,
            DGPSFix,
            PPSFix,
            RealTimeKinematic,
            FloatRTK,
            Estimated,
            ManualInput,
            Simulation
        }

        public DateTime Time;
        public GPSPosition Position;
        public FixQuality Quality;
        public int TrackedSatellites;
        public double Altitude;

        public GPGGA(Command command) : base(command.ToString())
        {
            Time = ParseTime(Field(0));
            // Latitude, N/S, longitude and E/W fill fields 1 to 4, so quality follows at 5.
            Position = PositionField(1);
            // An empty quality field gives 0, which is Invalid; the number is cast straight to the
            // enum, so 4 means RealTimeKinematic.
            Quality = (FixQuality)IntField(5).GetValueOrDefault();
            TrackedSatellites = IntField(6).GetValueOrDefault();
            // Field 8 is the altitude; field 7, the HDOP, is not read.
            Altitude = DoubleField(8);
        }

        /// <summary>
        /// hhmmss(.ss) in UTC on today's date; an empty or broken field gives today's midnight.
        /// </summary>
        internal static DateTime ParseTime(string field)
        {
            DateTime time;
            // Only the first six characters are parsed, so 123519.00 reads as 12:35:19 and the
            // fraction is dropped.
            DateTime.TryParseExact(field.Length >= 6 ? field.Substring(0, 6) : field, "HHmmss",
                CultureInfo.InvariantCulture, DateTimeStyles.None, out time);
            // The date part comes from the device clock in UTC, not from the sentence.
            return DateTime.UtcNow.Date + time.TimeOfDay;
        }
    }

    /// <summary>
    /// DOP and active satellites: $GPGSA,A/M,mode,sv1,...,sv12,PDOP,HDOP,VDOP
    /// </summary>
    public class GPGSA : Command
    {
        public enum OperatingMode
        {
            NoFix = 1,
            Fix2D = 2,
            Fix3D = 3
        }

        public OperatingMode Mode;
        public List<int> SatellitesInUse = new List<int>();
        public double PDOP;
        public double HDOP;
        public double VDOP;

        public GPGSA(Command command) : base(command.ToString())
        {
            // An empty mode field gives 1, which is NoFix.
            Mode = (OperatingMode)IntField(1).GetValueOrDefault(1);
            // Fields 2 to 13 are the twelve satellite slots; empty slots are skipped, so the list
            // holds only the PRNs present.
            for (int i = 2; i < 14; i++)
            {
                if (IntField(i).HasValue)
                {
                    SatellitesInUse.Add(IntField(i).Value);
                }
            }
            // The DOP values sit at fields 14 to 16, whatever the slots before them contain.
            PDOP = DoubleField(14);
            HDOP = DoubleField(15);
            VDOP = DoubleField(16);
        }
    }

    /// <summary>
    /// Satellites in view, up to four a sentence: $GPGSV,total,number,in view,(PRN,elevation,azimuth,SNR)...
    /// </summary>
    public class GPGSV : Command
    {
        public class SVInfo
        {
            public int? PRN;
            public int? SNR;
        }

        public int TotalNumberOfMessages;
        public int MessageNumber;
        public int SVInView;
        public List<SVInfo> SVs = new List<SVInfo>();

        public GPGSV(Command command) : base(command.ToString())
        {
            TotalNumberOfMessages = IntField(0).GetValueOrDefault();
            MessageNumber = IntField(1).GetValueOrDefault();
            SVInView = IntField(2).GetValueOrDefault();
            // Each satellite takes four fields starting at index 3; with four satellites the loop
            // visits 3, 7, 11 and 15.
            for (int i = 3; i < Fields.Count; i += 4)
            {
                SVInfo sv = new SVInfo();
                sv.PRN = IntField(i);
                // Only PRN and SNR are kept; elevation and azimuth at i + 1 and i + 2 are skipped,
                // and an empty SNR stays null.
                sv.SNR = IntField(i + 3);
                SVs.Add(sv);
            }
        }
    }

    /// <summary>
    /// Recommended minimum: $GPRMC,time,A/V,lat,N/S,lon,E/W,speed,course,date,variation,E/W,mode
    /// </summary>
    public class GPRMC : Command
    {
        public GPSPosition Position;
        public FixType Fix;
        public double Course;

        public GPRMC(Command command) : base(command.ToString())
        {
            // Position starts at field 2, after time and status; course is field 7, after speed at
            // 6.
            Position = PositionField(2);
            Course = DoubleField(7);
            // Status V (void) is no fix whatever the mode says; without a mode field A is taken
            // as autonomous.
            if (Field(1) != "A")
            {
                Fix = FixType.NoFix;
            }
            else
            {
                // Field 11 is the mode, and Count > 11 means it is present.
                Fix = Fields.Count > 11 ? FixField(11) : FixType.Autonomous;
            }
        }
    }

    /// <summary>
    /// Course and speed: $GPVTG,course,T,course,M,knots,N,km/h,K,mode
    /// </summary>
    public class GPVTG : Command
    {
        public FixType Fix;
        public double SpeedKM;

        public GPVTG(Command command) : base(command.ToString())
        {
            // Field 6 is speed in km/h; field 4, the knots, is not read, and field 8 is the mode.
            SpeedKM = DoubleField(6);
            Fix = FixField(8);
        }
    }
}
