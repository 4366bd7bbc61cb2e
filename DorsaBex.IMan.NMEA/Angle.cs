/*
 * Holds geographic angles as degrees, minutes, seconds and a compass direction, and pairs two of
 * them into a latitude and longitude position. FromNMEA converts the packed NMEA ddmm.mm form.
 * StringToDirection and DirectionToString map between enum values and one-letter codes. ToString
 * prints a compact degree, minute and second text that the position display joins.
 */
using System;
using System.Globalization;

namespace DorsaBex.IMan.NMEA
{
    public class Angle
    {
        public enum Directions
        {
            North,
            South,
            East,
            West
        }

        public int Degrees;
        public int Minutes;
        /// <summary>
        /// May hold a fraction; FromNMEA gives it two decimals and ToString drops the fraction.
        /// </summary>
        public double Seconds;
        public Directions Direction;

        public Angle(int degrees, int minutes, double seconds, Directions direction)
        {
            Degrees = degrees;
            Minutes = minutes;
            Seconds = seconds;
            Direction = direction;
        }

        public Angle(int degrees, int minutes, double seconds, string direction)
            : this(degrees, minutes, seconds, StringToDirection(direction))
        {
        }

        /// <summary>
        /// An NMEA angle is degrees * 100 plus decimal minutes, e.g. 4916.45 is 49° 16.45'.
        /// </summary>
        public static Angle FromNMEA(double value, string direction)
        {
            // Worked: 4916.45 gives degrees 49, minutes about 16.45, whole minutes 16 and seconds
            // round(0.45 × 60, 2) = 27, so 49° 16' 27".
            int degrees = (int)(value / 100);
            double minutes = value - degrees * 100;
            return new Angle(degrees, (int)minutes, Math.Round((minutes - (int)minutes) * 60, 2), direction);
        }

        public static Directions StringToDirection(string direction)
        {
            // Matching is exact and case-sensitive, so a lowercase letter, empty text or any other
            // string throws FormatException, and a null direction also reaches the default case.
            switch (direction)
            {
                case "S": return Directions.South;
                case "E": return Directions.East;
                case "W": return Directions.West;
                case "N": return Directions.North;
                default: throw new FormatException("Unknown direction '" + direction + "'");
            }
        }

        public static string DirectionToString(Directions direction)
        {
            // Takes the first letter of the enum name, so North gives N and West gives W, the
            // inverse of StringToDirection.
            return direction.ToString().Substring(0, 1);
        }

        /// <summary>
        /// Whole seconds are shown, cut and not rounded, so 59.7 shows as 59 and never as 60.
        /// </summary>
        public override string ToString()
        {
            // The 00 format pads to at least two digits: 5 degrees prints as 05, and 123 prints in
            // full.
            return string.Format(CultureInfo.InvariantCulture, "{0:00}° {1:00}' {2:00}\" {3}",
                Degrees, Minutes, (int)Seconds, DirectionToString(Direction));
        }
    }

    public class GPSPosition
    {
        public Angle Latitude;
        public Angle Longitude;

        public GPSPosition(Angle latitude, Angle longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public GPSPosition(int latitude_degrees, int latitude_minutes, double latitude_seconds, string latitude_direction,
            int longitude_degrees, int longitude_minutes, double longitude_seconds, string longitude_direction)
            : this(new Angle(latitude_degrees, latitude_minutes, latitude_seconds, latitude_direction),
                   new Angle(longitude_degrees, longitude_minutes, longitude_seconds, longitude_direction))
        {
        }

        public override string ToString()
        {
            // Joins both angles with one space, latitude first, each through Angle.ToString.
            return Latitude + " " + Longitude;
        }
    }
}
