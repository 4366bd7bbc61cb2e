/*
 * Runs the GPS_Listener form against a Pty feeding NMEA sentences and checks several outputs.
 * These include the position labels, the satellite chart, the recent-sentence list and the
 * sentences its buttons send, along with port dialog handling and saved settings. The sentence
 * file is found by walking up from the test assembly to the folder holding the solution file.
 * NmeaTests parse single sentences into Command and the sentence classes. They also check that
 * Listener rebuilds sentences split across reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DorsaBex.IMan.IO.Ports;
using DorsaBex.IMan.NMEA;
using DorsaBex.Windows.Forms;
using GPSListener;
using Xunit;

namespace DorsaBex.IMan.Tests
{
    public class GpsListenerTests
    {
        /// <summary>The receiver stand-in's sentences, less its comment line.</summary>
        static readonly string Sentences = string.Concat(File.ReadAllLines(Path.Combine(Root(), "stubs", "gps", "nmea.txt")).Skip(1).Select(l => l + "\n"));

        /// <summary>
        /// Climbs one directory at a time from the test assembly's folder until that folder holds
        /// DorsaBexIMan.slnx.
        /// </summary>
        static string Root()
        {
            string dir = Path.GetDirectoryName(typeof(GpsListenerTests).Assembly.Location);
            while (!File.Exists(Path.Combine(dir, "DorsaBexIMan.slnx"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        static GPS_Listener Start()
        {
            return Ui.Show(new GPS_Listener());
        }

        static string Label(Form form, string name)
        {
            return Ui.Get<Label>(form, name).Text;
        }

        /// <summary>
        /// The enabled cold start button serves as the sign of a live connection.
        /// </summary>
        static bool Connected(GPS_Listener form)
        {
            return Ui.Get<Button>(form, "ColdStartButton").Enabled;
        }

        [Fact]
        public void ConnectShowsPositionSatellitesAndTheNewestSentences()
        {
            Ui.ClearSettings("GPS_Listener");
            using (Pty receiver = new Pty().As("COM4"))
            {
                GPS_Listener form = Start();
                Ui.Click(Ui.Get<Button>(form, "ConnectButton"));
                Assert.True(Connected(form));

                // A sentence with checksum 00 is sent first, then the file split at character 100
                // so sentences straddle two reads. The labels below must show the file's values,
                // not this first sentence's south-west position.
                receiver.Write("$GPGGA,000000,0000.000,S,00000.000,W,1,03,0.9,1.0,M,,,,*00\r\n");
                receiver.Write(Sentences.Substring(0, 100));
                receiver.Write(Sentences.Substring(100));
                // The form's own field, read directly; index 0 is the newest sentence.
                List<string> list = Ui.Get<List<string>>(form, "_commands_list");
                Assert.True(Ui.Until(() => list.Count == 7), string.Join("|", list));

                Assert.Equal("48° 07' 02\" N", Label(form, "LatitudeLabel"));
                Assert.Equal("11° 31' 00\" E", Label(form, "LongitudeLabel"));
                Assert.EndsWith(" 12:35:19", Label(form, "TimeLabel"));
                Assert.Equal(545.4 + " m", Label(form, "AltitudeLabel"));
                Assert.Equal(41.5 + " km/h", Label(form, "SpeedLabel"));
                Assert.Equal(84.4.ToString("##0.0") + "°", Label(form, "CourseLabel"));
                Assert.Equal("Autonomous", Label(form, "FixTypeLabel"));
                Assert.Equal("3D", Label(form, "ModeLabel"));
                Assert.Equal(2.5.ToString(), Label(form, "PDOPLabel"));
                Assert.Equal(1.3.ToString(), Label(form, "HDOPLabel"));
                Assert.Equal(2.1.ToString(), Label(form, "VDOPLabel"));
                Assert.Equal("11", Label(form, "SatellitesInViewLabel"));
                Assert.Equal("8", Label(form, "SatellitesInUseLabel"));
                Assert.Equal("GPSFix", Label(form, "FixQualityLabel"));
                Assert.StartsWith("$GPVTG", list[0]);

                var chart = Ui.Get<DorsaBex.IMan.Windows.Forms.BarChart>(form, "SatelliteSignalStrengthChart");
                // DataSource maps each PRN to its signal strength, and Selected lists the PRNs in
                // use.
                Assert.Equal(new Dictionary<string, uint> { { "16", 39 }, { "18", 40 }, { "22", 42 }, { "24", 43 } }, chart.DataSource);
                Assert.Equal(new[] { "4", "5", "9", "12", "24" }, chart.Selected);

                for (int i = 0; i < 3; i++) receiver.Write(Sentences);
                // Three more copies of the file must leave the list at 20 entries, with a GPVTG
                // sentence still first.
                Assert.True(Ui.Until(() => list.Count == 20 && list[0].StartsWith("$GPVTG")));
                form.Close();
            }
        }

        [Fact]
        public void SecondsJustBelowAMinuteShowAs59AndKeepTheirValue()
        {
            Ui.ClearSettings("GPS_Listener");
            const string sentence = "$GPGGA,123519,4807.995,N,01131.9999,E,1,08,0.9,545.4,M,46.9,M,,*79\r\n";
            using (Pty receiver = new Pty().As("COM4"))
            {
                GPS_Listener form = Start();
                Ui.Click(Ui.Get<Button>(form, "ConnectButton"));
                receiver.Write(sentence);
                Assert.True(Ui.Until(() => Label(form, "LatitudeLabel").StartsWith("48")));
                // 4807.995 gives 48° and 7.995 minutes, and 0.995 × 60 = 59.7 seconds. The label
                // truncates this to 59 rather than rounding up to 60, while Seconds keeps 59.7.
                // Likewise 01131.9999 gives 31' and 59.994 s, shown as 59.
                Assert.Equal("48° 07' 59\" N", Label(form, "LatitudeLabel"));
                Assert.Equal("11° 31' 59\" E", Label(form, "LongitudeLabel"));
                Assert.Equal(59.7, new GPGGA(new Command(sentence)).Position.Latitude.Seconds);
                form.Close();
            }
        }

        [Fact]
        public void CommandButtonsSendTheirSirfSentences()
        {
            Ui.ClearSettings("GPS_Listener");
            using (Pty receiver = new Pty().As("COM4"))
            {
                GPS_Listener form = Start();
                Ui.Click(Ui.Get<Button>(form, "ConnectButton"));
                // Each button writes one sentence in click order. The three start commands differ
                // only in the last field before the checksum.
                Ui.Click(Ui.Get<Button>(form, "ColdStartButton"));
                Ui.Click(Ui.Get<Button>(form, "WarmStartButton"));
                Ui.Click(Ui.Get<Button>(form, "HotStartButton"));
                Ui.Click(Ui.Get<CheckBox>(form, "PowerSaveCheckBox"));
                Ui.Click(Ui.Get<CheckBox>(form, "WAASEGNOSCheckBox"));
                Assert.Equal("$PSRF104,0,0,0,96000,237759,922,12,4*2E\r\n$PSRF104,0,0,0,96000,237759,922,12,2*28\r\n" +
                    "$PSRF104,0,0,0,96000,237759,922,12,1*2B\r\n$PSRF107,0,400,1000*08\r\n$PSRF108,01*03\r\n", receiver.ReadText());
                // The last sentence sent also becomes the newest list entry.
                Assert.Equal("$PSRF108,01*03", Ui.Get<List<string>>(form, "_commands_list")[0]);
                form.Close();
            }
        }

        [Fact]
        public void PortDialogReplacesThePortOnOkKeepsItOnCancelOrABadFieldAndAMissingPortIsReported()
        {
            Ui.ClearSettings("GPS_Listener");
            // COM8 is cleared from the environment, and connecting to it later is expected to
            // fail.
            Environment.SetEnvironmentVariable("COM8", null);
            using (Modal modal = new Modal { Answer = DialogResult.Cancel })
            {
                GPS_Listener form = Start();
                SerialPort first = Ui.Get<SerialPort>(form, "gps_port");
                modal.Then<PortSettingsWindow>(d => Ui.Click(Ui.Get<Button>(d, "CancelButton")));
                Ui.Click(Ui.Get<Button>(form, "PortSettingsButton"));
                // Cancel keeps the very same SerialPort instance.
                Assert.Same(first, Ui.Get<SerialPort>(form, "gps_port"));

                modal.Then<PortSettingsWindow>(d =>
                {
                    // A non-numeric baud rate makes OK report 'Invalid port settings' and leaves
                    // the port unchanged.
                    Ui.Get<ComboBox>(Ui.Get<SerialPortSettings>(d, "PortSettings"), "BaudRateComboBox").Text = "abc";
                    Ui.Click(Ui.Get<Button>(d, "OKButton"));
                });
                Ui.Click(Ui.Get<Button>(form, "PortSettingsButton"));
                Assert.Equal("Invalid port settings", modal.Messages.Single());
                Assert.Same(first, Ui.Get<SerialPort>(form, "gps_port"));

                modal.Then<PortSettingsWindow>(d =>
                {
                    SerialPortSettings settings = Ui.Get<SerialPortSettings>(d, "PortSettings");
                    // The dialog starts from the current port, whose baud rate is 4800.
                    Assert.Equal("4800", Ui.Get<ComboBox>(settings, "BaudRateComboBox").Text);
                    Ui.Get<ComboBox>(settings, "PortNameComboBox").Text = "COM8";
                    Ui.Click(Ui.Get<Button>(d, "OKButton"));
                });
                Ui.Click(Ui.Get<Button>(form, "PortSettingsButton"));
                SerialPort chosen = Ui.Get<SerialPort>(form, "gps_port");
                Assert.Equal("COM8:", chosen.PortName);
                Assert.Equal(4800, chosen.BaudRate);

                Ui.Click(Ui.Get<Button>(form, "ConnectButton"));
                // The failed connect leaves the form disconnected and adds a second message naming
                // 'COM8:'.
                Assert.False(Connected(form));
                Assert.Equal(2, modal.Messages.Count);
                Assert.StartsWith("Could not connect to COM8:: ", modal.Messages[1]);
                form.Close();
            }
        }

        [Fact]
        public void DisconnectClosesThePortAndClosingKeepsItsSettings()
        {
            Ui.ClearSettings("GPS_Listener");
            using (Pty receiver = new Pty().As("COM4"))
            using (Modal modal = new Modal())
            {
                GPS_Listener form = Start();
                modal.Then<PortSettingsWindow>(d =>
                {
                    SerialPortSettings settings = Ui.Get<SerialPortSettings>(d, "PortSettings");
                    Ui.Get<ComboBox>(settings, "BaudRateComboBox").Text = "9600";
                    Ui.Click(Ui.Get<Button>(d, "OKButton"));
                });
                Ui.Click(Ui.Get<Button>(form, "PortSettingsButton"));
                Ui.Click(Ui.Get<Button>(form, "ConnectButton"));
                SerialPort port = Ui.Get<SerialPort>(form, "gps_port");
                Assert.True(port.IsOpen && Connected(form));
                // ConnectButton toggles. The second click closes the port, disables the commands
                // and resets the caption.
                Ui.Click(Ui.Get<Button>(form, "ConnectButton"));
                Assert.False(port.IsOpen || Connected(form));
                Assert.Equal("Connect", Ui.Get<Button>(form, "ConnectButton").Text);
                form.Close();

                form = Start();
                Assert.Equal(9600, Ui.Get<SerialPort>(form, "gps_port").BaudRate);
                // The baud rate is stored under gps_port_baud_rate in the GPS_Listener
                // configuration, and the next form loads it.
                Assert.Equal(9600, new ConfigurationManager("GPS_Listener").Get("gps_port_baud_rate", 0));
                form.Close();
            }
        }
    }

    public class NmeaTests
    {
        [Fact]
        public void ChecksumIsTheXorBetweenDollarAndStar()
        {
            // The two hex digits after '*' must equal the XOR of the characters between '$' and
            // '*'. A changed digit, a missing checksum or a missing '$' each makes the sentence
            // invalid.
            Assert.True(new Command("$GPVTG,084.4,T,087.5,M,022.4,N,041.5,K,A*25\r\n").IsValid);
            Assert.False(new Command("$GPVTG,084.4,T,087.5,M,022.4,N,041.5,K,A*26\r\n").IsValid);
            Assert.False(new Command("$GPVTG,084.4,T,087.5,M,022.4,N,041.5,K,A\r\n").IsValid);
            Assert.False(new Command("GPVTG,084.4*25").IsValid);
            // Name is the first field without its '$'.
            Assert.Equal("GPVTG", new Command("$GPVTG,084.4,T*25").Name);
        }

        [Fact]
        public void SouthWestAndEmptyFieldsParse()
        {
            // 3351.300 gives 33° and 51.3 minutes, and 0.3 × 60 = 18 seconds. 15112.600 gives
            // 151°, 12' and 36 s. The .50 of 235959.50 does not appear in TimeOfDay, quality 2
            // maps to DGPSFix, and the negative altitude parses.
            GPGGA gga = new GPGGA(new Command("$GPGGA,235959.50,3351.300,S,15112.600,W,2,05,1.1,-3.5,M,,,,*00"));
            Assert.Equal("33° 51' 18\" S", gga.Position.Latitude.ToString());
            Assert.Equal(Angle.Directions.West, gga.Position.Longitude.Direction);
            Assert.Equal(new object[] { 151, 12, 36.0 }, new object[] { gga.Position.Longitude.Degrees, gga.Position.Longitude.Minutes, gga.Position.Longitude.Seconds });
            Assert.Equal(new TimeSpan(23, 59, 59), gga.Time.TimeOfDay);
            Assert.Equal(GPGGA.FixQuality.DGPSFix, gga.Quality);
            Assert.Equal(-3.5, gga.Altitude);

            // All-empty fields default to zero degrees north and east, and quality 0 maps to
            // Invalid.
            GPGGA empty = new GPGGA(new Command("$GPGGA,,,,,,0,00,,,M,,M,,*66"));
            Assert.Equal("00° 00' 00\" N 00° 00' 00\" E", empty.Position.ToString());
            Assert.Equal(GPGGA.FixQuality.Invalid, empty.Quality);

            // RMC status V maps to NoFix, GPVTG mode D to Differential, and GSA fix type 1 to
            // NoFix with no satellites in use.
            GPRMC rmc = new GPRMC(new Command("$GPRMC,123519,V,,,,,,,230394,,,N*00"));
            Assert.Equal(FixType.NoFix, rmc.Fix);
            Assert.Equal(FixType.Differential, new GPVTG(new Command("$GPVTG,,T,,M,1.0,N,1.9,K,D*00")).Fix);
            GPGSA gsa = new GPGSA(new Command("$GPGSA,A,1,,,,,,,,,,,,,,,*1E"));
            Assert.Equal(GPGSA.OperatingMode.NoFix, gsa.Mode);
            Assert.Empty(gsa.SatellitesInUse);
        }

        [Fact]
        public void SatellitesInViewComeInSetsWithEmptyValuesAsNull()
        {
            // The last of three messages carries the remaining three of eleven satellites. An
            // empty SNR becomes null, and an all-empty block still counts as an entry with a null
            // PRN.
            GPGSV last = new GPGSV(new Command("$GPGSV,3,3,11,22,42,067,,24,14,311,43,,,,*00"));
            Assert.Equal(new object[] { 3, 3, 11 }, new object[] { last.MessageNumber, last.TotalNumberOfMessages, last.SVInView });
            Assert.Equal(3, last.SVs.Count);
            Assert.Equal(22, last.SVs[0].PRN);
            Assert.Null(last.SVs[0].SNR);
            Assert.Equal(43, last.SVs[1].SNR);
            Assert.Null(last.SVs[2].PRN);
        }

        [Fact]
        public void ListenerJoinsSentencesSplitAcrossReads()
        {
            using (Pty receiver = new Pty().As("COM5"))
            {
                Listener listener = new Listener(new SerialPort("COM5"));
                List<string> names = new List<string>();
                // CommandReceived may fire off the test thread, so the list is locked. A trailing
                // '!' would mark an invalid sentence.
                listener.CommandReceived += (s, c) => { lock (names) names.Add(c.Name + (c.IsValid ? "" : "!")); };
                listener.Open();
                // The first chunk starts mid-sentence, and its fragment without '$' yields no
                // event. The GPVTG begun at its end is completed by the next write.
                receiver.Write("9,A*25\r\n$GPVTG,084.4,T,087.5,M,0");
                Ui.Pump(300);
                receiver.Write("22.4,N,041.5,K,A*25\r\n$GPGSA,A,1,,,,,,,,,,,,,,,*1E\r");
                Ui.Pump(300);
                // The final LF arrives in a separate write, and both sentences must still be
                // reported, in order.
                receiver.Write("\n");
                Assert.True(Ui.Until(() => { lock (names) return names.Count == 2; }));
                Assert.Equal(new[] { "GPVTG", "GPGSA" }, names);
                listener.Close();
                Assert.False(listener.Port.IsOpen);
                // Opening a Listener on a port with no device throws the port's exception.
                Assert.Throws<SerialPortException>(() => new Listener(new SerialPort("COM9")).Open());
            }
        }
    }
}
