/*
 * A Windows Forms window that connects to a GPS receiver over a serial port, decodes the NMEA
 * sentences it reports and shows position, fix and satellite data on three tabs. Connect runs
 * StartListening, which attaches gps_listener_CommandReceived to an NMEA listener on gps_port;
 * each valid sentence is added to a 20-entry history list and then routed by its name to the
 * matching labels or to the signal-strength chart. Buttons and checkboxes send fixed PSRF
 * sentences through SendGPSCommand, which writes to the port and logs the sentence in that same
 * history list. Two orientation handlers place every control at fixed coordinates for landscape or
 * portrait screens. Port settings are read under the "gps_" prefix at construction and written
 * back when the window closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DorsaBex.IMan.IO.Ports;
using DorsaBex.IMan.NMEA;
using static DorsaBex.IMan.CEAPI;
using ScreenOrientation = DorsaBex.IMan.CEAPI.ScreenOrientation;

namespace GPSListener
{
    public partial class GPS_Listener : Form
    {
        /// <summary>
        /// Current serial port. It may be replaced by PortSettingsButton_Click, and it is the port
        /// that StartListening hands to the listener.
        /// </summary>
        private DorsaBex.IMan.IO.Ports.SerialPort gps_port;
        /// <summary>
        /// Null whenever the form is not listening. StopListening and a port change both reset it
        /// to null, and StartListening recreates it when needed.
        /// </summary>
        private DorsaBex.IMan.NMEA.Listener gps_listener;

        /// <summary>
        /// Newest-first history of received and sent sentences, bound to ReceivedCommandsListBox. A
        /// List&lt;T&gt; raises no change events, so every edit is followed by a DataSource rebind.
        /// </summary>
        private List<string> _commands_list = new List<string>();
        private DorsaBex.IMan.ConfigurationManager configuration = new DorsaBex.IMan.ConfigurationManager("GPS_Listener");
        /// <summary>
        /// PRN-to-SNR map currently bound to the chart. It is replaced as a whole once a complete
        /// GPGSV group has arrived.
        /// </summary>
        private Dictionary<string, uint> _satellite_signal_strength = new Dictionary<string, uint>();
        /// <summary>
        /// Map that collects one GPGSV group while it is still arriving. It is only swapped into
        /// _satellite_signal_strength after the group's last message.
        /// </summary>
        private Dictionary<string, uint> _new_satellite_signal_strength = new Dictionary<string, uint>();

        public GPS_Listener()
        {
            // Controls must exist before the lines below set their data sources and before the
            // orientation handlers move them.
            this.InitializeComponent();

            // COM4 and 4800 baud are set before ReadConfiguration loads stored port settings under
            // the "gps_" prefix, which is the same prefix SaveConfiguration writes.
            this.gps_port = new DorsaBex.IMan.IO.Ports.SerialPort();
            this.gps_port.PortName = "COM4";
            this.gps_port.BaudRate = 4800;
            this.gps_port.ReadConfiguration(this.configuration, "gps_");

            this.ReceivedCommandsListBox.DataSource = _commands_list;
            this.SatelliteSignalStrengthChart.AutoScaleHeight = true;
            // The chart reads this dictionary by reference. Later GPGSV handling assigns a new
            // dictionary to DataSource rather than editing the bound one.
            this.SatelliteSignalStrengthChart.DataSource = _satellite_signal_strength;

            // The detector field is static, so each new GPS_Listener replaces it and attaches its
            // own handlers to the new detector.
            GPS_Listener.orientation_detector = new DorsaBex.IMan.CEAPI.OrientationDetector(this);
            GPS_Listener.orientation_detector.OrientationChangedToHorizontal += new DorsaBex.IMan.CEAPI.OrientationDetector.OrientationChangedHandler(orientation_detector_OrientationChangedToHorizontal);
            GPS_Listener.orientation_detector.OrientationChangedToVertical += new DorsaBex.IMan.CEAPI.OrientationDetector.OrientationChangedHandler(orientation_detector_OrientationChangedToVertical);

            // Called only after both handlers are attached, so any orientation notification it
            // raises reaches this form.
            orientation_detector.Check();
        }

        private static OrientationDetector orientation_detector;

        /// <summary>
        /// Landscape layout. It sets the form to a 318x187 client area and uses the designer's
        /// coordinates for every control, except ConnectButton, which is narrowed to 94 pixels and
        /// moved to x=213.
        /// </summary>
        void orientation_detector_OrientationChangedToHorizontal(object sender, ScreenOrientation previous_orientation, ScreenOrientation current_orientation)
        {
            // Layout is suspended so the many position and size changes are applied in a single
            // pass at ResumeLayout.
            this.SuspendLayout();
            // Assigning Maximized while the form is already maximized does not change the state.
            // Passing through Normal first forces the maximize to be applied again after the
            // screen changes shape.
            this.WindowState = FormWindowState.Normal;
            this.WindowState = FormWindowState.Maximized;

            this.GPSTabControl.Location = new Point(0, 0);
            this.GPSTabControl.Size = new Size(318, 187);

            this.GPSSettingsTab.Location = new Point(4, 25);
            this.GPSSettingsTab.Size = new Size(310, 158);

            this.ReceivedCommandsListBox.Location = new Point(4, 89);
            this.ReceivedCommandsListBox.Size = new Size(303, 66);

            this.PortSettingsButton.Location = new Point(213, 34);
            this.PortSettingsButton.Size = new Size(94, 19);

            this.HotStartButton.Location = new Point(205, 59);
            this.HotStartButton.Size = new Size(88, 28);

            this.WarmStartButton.Location = new Point(111, 59);
            this.WarmStartButton.Size = new Size(88, 28);

            this.ColdStartButton.Location = new Point(17, 59);
            this.ColdStartButton.Size = new Size(88, 28);

            this.WAASEGNOSCheckBox.Location = new Point(4, 35);
            this.WAASEGNOSCheckBox.Size = new Size(122, 20);

            this.PowerSaveCheckBox.Location = new Point(4, 8);
            this.PowerSaveCheckBox.Size = new Size(151, 20);

            this.ConnectButton.Location = new Point(213, 8);
            this.ConnectButton.Size = new Size(94, 20);



            this.GPSDataTab.Location = new Point(4, 25);
            this.GPSDataTab.Size = new Size(310, 158);

            this.CourseLabel.Location = new Point(97, 84);
            this.CourseLabel.Size = new Size(50, 20);

            this.label13.Location = new Point(5, 84);
            this.label13.Size = new Size(59, 20);

            this.AltitudeLabel.Location = new Point(234, 64);
            this.AltitudeLabel.Size = new Size(73, 20);

            this.label11.Location = new Point(153, 64);
            this.label11.Size = new Size(75, 20);

            this.SpeedLabel.Location = new Point(85, 64);
            this.SpeedLabel.Size = new Size(62, 20);

            this.label10.Location = new Point(5, 64);
            this.label10.Size = new Size(59, 20);

            this.TimeLabel.Location = new Point(97, 124);
            this.TimeLabel.Size = new Size(186, 23);

            this.FixTypeLabel.Location = new Point(97, 104);
            this.FixTypeLabel.Size = new Size(143, 20);

            this.label7.Location = new Point(5, 104);
            this.label7.Size = new Size(59, 20);

            this.ModeLabel.Location = new Point(234, 84);
            this.ModeLabel.Size = new Size(73, 20);

            this.label5.Location = new Point(169, 84);
            this.label5.Size = new Size(59, 20);

            this.LongitudeLabel.Location = new Point(80, 30);
            this.LongitudeLabel.Size = new Size(190, 29);

            this.LatitudeLabel.Location = new Point(80, 2);
            this.LatitudeLabel.Size = new Size(190, 28);

            this.label3.Location = new Point(5, 8);
            this.label3.Size = new Size(74, 20);

            this.label2.Location = new Point(3, 36);
            this.label2.Size = new Size(83, 19);

            this.label1.Location = new Point(5, 124);
            this.label1.Size = new Size(81, 23);



            this.SatelliteTab.Location = new Point(4, 25);
            this.SatelliteTab.Size = new Size(310, 158);

            this.FixQualityLabel.Location = new Point(193, 44);
            this.FixQualityLabel.Size = new Size(114, 20);

            this.label14.Location = new Point(109, 44);
            this.label14.Size = new Size(78, 20);

            this.SatellitesInUseLabel.Location = new Point(262, 24);
            this.SatellitesInUseLabel.Size = new Size(45, 20);

            this.label12.Location = new Point(109, 24);
            this.label12.Size = new Size(147, 20);

            this.SatellitesInViewLabel.Location = new Point(262, 4);
            this.SatellitesInViewLabel.Size = new Size(45, 20);

            this.label8.Location = new Point(109, 4);
            this.label8.Size = new Size(147, 20);

            this.label9.Location = new Point(1, 44);
            this.label9.Size = new Size(48, 20);

            this.VDOPLabel.Location = new Point(57, 44);
            this.VDOPLabel.Size = new Size(45, 20);

            this.label6.Location = new Point(1, 24);
            this.label6.Size = new Size(48, 20);

            this.HDOPLabel.Location = new Point(57, 24);
            this.HDOPLabel.Size = new Size(45, 20);

            this.label4.Location = new Point(1, 4);
            this.label4.Size = new Size(48, 20);

            this.PDOPLabel.Location = new Point(57, 4);
            this.PDOPLabel.Size = new Size(45, 20);

            this.SatelliteSignalStrengthChart.Location = new Point(3, 63);
            this.SatelliteSignalStrengthChart.Size = new Size(304, 92);

            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.ClientSize = new System.Drawing.Size(318, 187);



            // Resumes the layout suspended at the top, and Invalidate repaints the form with the
            // new positions.
            this.ResumeLayout();
            this.Invalidate();
        }

        /// <summary>
        /// Portrait layout. The tab pages become 230x240 and controls are stacked vertically; for
        /// example, ConnectButton becomes a 223x34 bar under the checkboxes, and the DOP values
        /// move to x=182 on the right.
        /// </summary>
        void orientation_detector_OrientationChangedToVertical(object sender, ScreenOrientation previous_orientation, ScreenOrientation current_orientation)
        {
            // Same suspend and Normal-then-Maximized sequence as the landscape handler, for the
            // same reasons.
            this.SuspendLayout();
            this.WindowState = FormWindowState.Normal;
            this.WindowState = FormWindowState.Maximized;

            this.GPSTabControl.Location = new Point(0, 0);
            this.GPSTabControl.Size = new Size(238, 269);

            this.GPSSettingsTab.Location = new Point(4, 25);
            this.GPSSettingsTab.Size = new Size(230, 240);

            this.ReceivedCommandsListBox.Location = new Point(3, 171);
            this.ReceivedCommandsListBox.Size = new Size(224, 66);

            this.PortSettingsButton.Location = new Point(71, 101);
            this.PortSettingsButton.Size = new Size(94, 19);

            this.HotStartButton.Location = new Point(158, 137);
            this.HotStartButton.Size = new Size(72, 28);

            this.WarmStartButton.Location = new Point(81, 137);
            this.WarmStartButton.Size = new Size(72, 28);

            this.ColdStartButton.Location = new Point(4, 137);
            this.ColdStartButton.Size = new Size(72, 28);

            this.WAASEGNOSCheckBox.Location = new Point(4, 35);
            this.WAASEGNOSCheckBox.Size = new Size(122, 20);

            this.PowerSaveCheckBox.Location = new Point(4, 9);
            this.PowerSaveCheckBox.Size = new Size(151, 20);

            this.ConnectButton.Location = new Point(4, 61);
            this.ConnectButton.Size = new Size(223, 34);



            this.GPSDataTab.Location = new Point(4, 25);
            this.GPSDataTab.Size = new Size(230, 240);

            this.CourseLabel.Location = new Point(168, 127);
            this.CourseLabel.Size = new Size(50, 20);

            this.label13.Location = new Point(18, 127);
            this.label13.Size = new Size(59, 20);

            this.AltitudeLabel.Location = new Point(145, 147);
            this.AltitudeLabel.Size = new Size(73, 20);

            this.label11.Location = new Point(3, 147);
            this.label11.Size = new Size(75, 20);

            this.SpeedLabel.Location = new Point(156, 107);
            this.SpeedLabel.Size = new Size(62, 20);

            this.label10.Location = new Point(18, 107);
            this.label10.Size = new Size(59, 20);

            this.TimeLabel.Location = new Point(83, 211);
            this.TimeLabel.Size = new Size(144, 23);

            this.FixTypeLabel.Location = new Point(83, 189);
            this.FixTypeLabel.Size = new Size(135, 20);

            this.label7.Location = new Point(18, 189);
            this.label7.Size = new Size(59, 20);

            this.ModeLabel.Location = new Point(145, 167);
            this.ModeLabel.Size = new Size(73, 20);

            this.label5.Location = new Point(18, 167);
            this.label5.Size = new Size(59, 20);

            this.LongitudeLabel.Location = new Point(28, 67);
            this.LongitudeLabel.Size = new Size(190, 29);

            this.LatitudeLabel.Location = new Point(28, 20);
            this.LatitudeLabel.Size = new Size(190, 28);

            this.label3.Location = new Point(3, 0);
            this.label3.Size = new Size(74, 20);

            this.label2.Location = new Point(3, 48);
            this.label2.Size = new Size(83, 19);

            this.label1.Location = new Point(4, 211);
            this.label1.Size = new Size(74, 23);



            this.SatelliteTab.Location = new Point(4, 25);
            this.SatelliteTab.Size = new Size(230, 240);

            this.FixQualityLabel.Location = new Point(113, 104);
            this.FixQualityLabel.Size = new Size(114, 20);

            this.label14.Location = new Point(3, 104);
            this.label14.Size = new Size(78, 20);

            this.SatellitesInUseLabel.Location = new Point(182, 84);
            this.SatellitesInUseLabel.Size = new Size(45, 20);

            this.label12.Location = new Point(25, 84);
            this.label12.Size = new Size(105, 20);

            this.SatellitesInViewLabel.Location = new Point(182, 64);
            this.SatellitesInViewLabel.Size = new Size(45, 20);

            this.label8.Location = new Point(13, 64);
            this.label8.Size = new Size(117, 20);

            this.label9.Location = new Point(1, 44);
            this.label9.Size = new Size(48, 20);

            this.VDOPLabel.Location = new Point(182, 44);
            this.VDOPLabel.Size = new Size(45, 20);

            this.label6.Location = new Point(1, 24);
            this.label6.Size = new Size(48, 20);

            this.HDOPLabel.Location = new Point(182, 24);
            this.HDOPLabel.Size = new Size(45, 20);

            this.label4.Location = new Point(1, 4);
            this.label4.Size = new Size(48, 20);

            this.PDOPLabel.Location = new Point(182, 4);
            this.PDOPLabel.Size = new Size(45, 20);

            this.SatelliteSignalStrengthChart.Location = new Point(3, 127);
            this.SatelliteSignalStrengthChart.Size = new Size(224, 110);


            // Unlike the landscape handler, ClientSize and AutoScaleDimensions are not reset here.
            this.ResumeLayout();
            this.Invalidate();
        }
        
        /// <summary>
        /// Persists the current port's settings under the "gps_" prefix that the constructor reads.
        /// Nothing is written when there is no port.
        /// </summary>
        public void SaveConfiguration()
        {
            if (this.gps_port != null)
            {
                this.gps_port.WriteConfiguration(this.configuration, "gps_");
            }
        }

        /// <summary>
        /// Opens the listener on gps_port and returns true on success. If the port cannot be
        /// opened, the user is offered Retry or Cancel; Retry loops back to try again, and Cancel
        /// returns false.
        /// </summary>
        public bool StartListening ()
        {
            DialogResult result = DialogResult.OK;

            do
            {
                // Reset on each pass so that a Retry chosen on the previous pass does not keep the
                // loop running after a successful Open.
                result = DialogResult.OK;

                // The listener is kept across retries and is only recreated after StopListening or
                // a port change has cleared it.
                if (this.gps_listener == null)
                {
                    this.gps_listener = new DorsaBex.IMan.NMEA.Listener(this.gps_port);
                }

                try
                {
                    // Reassigned on every attempt so the listener always uses the current
                    // gps_port.
                    this.gps_listener.Port = this.gps_port;
                    // Removing the handler before adding it ensures it is attached once, even when
                    // the same listener passes through this loop several times.
                    this.gps_listener.CommandReceived -= new DorsaBex.IMan.NMEA.Listener.NMEACommandReceivedHandler(this.gps_listener_CommandReceived);
                    this.gps_listener.CommandReceived += new DorsaBex.IMan.NMEA.Listener.NMEACommandReceivedHandler(this.gps_listener_CommandReceived);
                    this.gps_listener.Open();
                }
                catch (DorsaBex.IMan.IO.Ports.SerialPortException exception)
                {
                    // Only SerialPortException is caught here. Any other exception from Open
                    // propagates to the caller.
                    result = MessageBox.Show(
                        "Could not connect to " + this.gps_port.PortName + ": " + exception.Message,
                        "Connection Error",
                        MessageBoxButtons.RetryCancel,
                        MessageBoxIcon.Exclamation,
                        MessageBoxDefaultButton.Button1);
                }
            }
            while (result == DialogResult.Retry);

            if (result == DialogResult.OK)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Closes the listener and detaches the handler so no further sentences reach the form,
        /// then closes the port if it is still open. Repeated calls are harmless because of the
        /// null and IsOpen checks.
        /// </summary>
        public void StopListening ()
        {
            if (this.gps_listener != null)
            {
                this.gps_listener.Close();
                this.gps_listener.CommandReceived -= new DorsaBex.IMan.NMEA.Listener.NMEACommandReceivedHandler(this.gps_listener_CommandReceived);
                this.gps_listener = null;
            }

            if (this.gps_port != null &&
                this.gps_port.IsOpen == true)
            {
                this.gps_port.Close();
            }
        }

        /// <summary>
        /// The form counts as listening only when a listener exists and the port is open. A
        /// listener whose port is closed is reported as not listening.
        /// </summary>
        public bool IsListening ()
        {
            if (this.gps_listener != null &&
                this.gps_port != null &&
                this.gps_port.IsOpen == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Toggles the connection. Disconnecting locks the command controls and re-enables Port
        /// settings. A successful connect resets every display to its designer defaults and swaps
        /// the two button states.
        /// </summary>
        private void ConnectButton_Click(object sender, EventArgs e)
        {
            if (this.IsListening())
            {
                this.StopListening();
                this.DisableCommandButtons();
                this.PortSettingsButton.Enabled = true;
                this.ConnectButton.Text = "Connect";
            }
            else
            {
                if (this.StartListening())
                {
                    // Shows local time until the first GPGGA sentence replaces it with the
                    // receiver's time.
                    this.TimeLabel.Text = System.DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                    this.ModeLabel.Text = "N/A";
                    this.FixTypeLabel.Text = "N/A";
                    this.SpeedLabel.Text = "0 km/h";
                    this.AltitudeLabel.Text = "0 m";
                    this._commands_list.Clear();
                    // Setting DataSource to null and back forces the ListBox to re-read the list
                    // after Clear.
                    this.ReceivedCommandsListBox.DataSource = null;
                    this.ReceivedCommandsListBox.DataSource = this._commands_list;
                    // Clears the chart's highlighted satellites; the next GPGSA sentence sets them
                    // again.
                    this.SatelliteSignalStrengthChart.Selected = null;
                    this.SatelliteSignalStrengthChart.RefreshData();                    
                    this.PDOPLabel.Text = "0.0";
                    this.VDOPLabel.Text = "0.0";
                    this.HDOPLabel.Text = "0.0";
                    this.FixQualityLabel.Text = "Invalid";
                    this.SatellitesInViewLabel.Text = "0";
                    this.SatellitesInUseLabel.Text = "0";

                    this.EnableCommandButtons();
                    // The port cannot be changed while connected; ConnectButton_Click re-enables
                    // this button on disconnect.
                    this.PortSettingsButton.Enabled = false;
                    this.ConnectButton.Text = "Disconnect";
                }
            }
        }
        
        /// <summary>
        /// These five controls send commands through SendGPSCommand, so they are only enabled while
        /// the port is connected.
        /// </summary>
        public void EnableCommandButtons()
        {
            this.PowerSaveCheckBox.Enabled = true;
            this.WAASEGNOSCheckBox.Enabled = true;
            this.ColdStartButton.Enabled = true;
            this.WarmStartButton.Enabled = true;
            this.HotStartButton.Enabled = true;
        }

        public void DisableCommandButtons()
        {
            this.PowerSaveCheckBox.Enabled = false;
            this.WAASEGNOSCheckBox.Enabled = false;
            this.ColdStartButton.Enabled = false;
            this.WarmStartButton.Enabled = false;
            this.HotStartButton.Enabled = false;
        }

        /// <summary>
        /// Handles one NMEA sentence. It updates the history list and then the labels, chart or fix
        /// display that belong to the sentence's name. Names not listed in the switch are only
        /// logged in the history.
        /// </summary>
        private void gps_listener_CommandReceived(object sender, Command command)
        {
            // The listener may raise this event off the UI thread. Invoke re-runs the handler
            // synchronously on the UI thread before any control is touched.
            if (this.InvokeRequired)
            {
                this.Invoke(new DorsaBex.IMan.NMEA.Listener.NMEACommandReceivedHandler(this.gps_listener_CommandReceived), sender, command);
                return;
            }

            // Invalid sentences are dropped before they reach the history list or any decoder.
            if (command.IsValid == false)
            {
                return;
            }

            // The newest entry goes first. With 20 entries, the insert makes 21, and the line
            // below removes index 20, so the list never exceeds 20 entries here.
            this._commands_list.Insert(0, command.ToString().Trim());

            if (this._commands_list.Count > 20)
            {
                this._commands_list.RemoveAt(this._commands_list.Count - 1);
            }

            // Rebinding is needed because List<T> has no change notification for the ListBox to
            // observe.
            this.ReceivedCommandsListBox.DataSource = null;
            this.ReceivedCommandsListBox.DataSource = this._commands_list;
            this.ReceivedCommandsListBox.Refresh();

            switch (command.Name)
            {
                // Position, time, altitude, satellites in use and fix quality. GPRMC also writes
                // latitude and longitude, so whichever of the two arrives last is shown.
                case "GPGGA":
                    {
                        GPGGA gpgga = new DorsaBex.IMan.NMEA.GPGGA(command);
                        this.LatitudeLabel.Text = gpgga.Position.Latitude.ToString();
                        this.LongitudeLabel.Text = gpgga.Position.Longitude.ToString();
                        this.TimeLabel.Text = gpgga.Time.ToString("dd/MM/yyyy HH:mm:ss");
                        this.AltitudeLabel.Text = gpgga.Altitude.ToString() + " m";
                        this.SatellitesInUseLabel.Text = gpgga.TrackedSatellites.ToString();
                        this.FixQualityLabel.Text = gpgga.Quality.ToString();
                        break;
                    }
                case "GPGSA":
                    {
                        GPGSA gpgsa = new DorsaBex.IMan.NMEA.GPGSA(command);

                        // Mode values other than the three listed leave ModeLabel unchanged.
                        switch (gpgsa.Mode)
                        {
                            case GPGSA.OperatingMode.Fix2D:
                                {
                                    this.ModeLabel.Text = "2D";
                                    break;
                                }
                            case GPGSA.OperatingMode.Fix3D:
                                {
                                    this.ModeLabel.Text = "3D";
                                    break;
                                }
                            case GPGSA.OperatingMode.NoFix:
                                {
                                    this.ModeLabel.Text = "N/A";
                                    break;
                                }
                        }

                        this.PDOPLabel.Text = gpgsa.PDOP.ToString();
                        this.HDOPLabel.Text = gpgsa.HDOP.ToString();
                        this.VDOPLabel.Text = gpgsa.VDOP.ToString();

                        // PRNs are turned into strings so they match the string keys that the
                        // GPGSV branch stores in the chart's data source.
                        List<string> selected = new List<string>();

                        foreach (int prn in gpgsa.SatellitesInUse)
                        {
                            selected.Add(prn.ToString());
                        }

                        this.SatelliteSignalStrengthChart.Selected = selected;
                        break;
                    }
                // Satellites in view are spread across a group of GPGSV messages. Readings are
                // gathered into _new_satellite_signal_strength from message 1 until message
                // TotalNumberOfMessages. For example, in a group of 3, message 1 starts a fresh
                // map, messages 1 to 3 fill it, and message 3 hands it to the chart.
                case "GPGSV":
                    {
                        GPGSV gpgsv = new DorsaBex.IMan.NMEA.GPGSV(command);

                        if (gpgsv.MessageNumber == 1)
                        {
                            this._new_satellite_signal_strength = new Dictionary<string, uint>();
                        }

                        foreach (GPGSV.SVInfo sv in gpgsv.SVs)
                        {
                            // Satellites with no PRN, no SNR or an SNR of 0 are left out, so the
                            // chart only draws satellites with a measured signal.
                            if (sv.PRN.HasValue && sv.SNR.HasValue && sv.SNR.Value > 0)
                            {
                                string prn = sv.PRN.Value.ToString();

                                // If one PRN appears twice in a group, the later SNR replaces the
                                // earlier one.
                                if (this._new_satellite_signal_strength.ContainsKey(prn))
                                {
                                    this._new_satellite_signal_strength[prn] = (uint)sv.SNR.Value;
                                }
                                else
                                {
                                    this._new_satellite_signal_strength.Add(prn, (uint)sv.SNR.Value);
                                }
                            }
                        }

                        if (gpgsv.MessageNumber == gpgsv.TotalNumberOfMessages)
                        {
                            // After this assignment both fields point to the same dictionary. The
                            // next message 1 creates a new one, so the bound map is not refilled
                            // while a group is arriving.
                            this._satellite_signal_strength = this._new_satellite_signal_strength;
                            this.SatelliteSignalStrengthChart.DataSource = this._satellite_signal_strength;
                        }

                        // Updated on every GPGSV message, not only at the end of a group.
                        this.SatellitesInViewLabel.Text = gpgsv.SVInView.ToString();
                        break;
                    }
                case "GPRMC":
                    {
                        GPRMC gprmc = new DorsaBex.IMan.NMEA.GPRMC(command);
                        this.LatitudeLabel.Text = gprmc.Position.Latitude.ToString();
                        this.LongitudeLabel.Text = gprmc.Position.Longitude.ToString();

                        // GPRMC and GPVTG both write FixTypeLabel, so it reflects whichever of the
                        // two sentences arrived last.
                        if (gprmc.Fix != FixType.NoFix)
                        {
                            this.FixTypeLabel.Text = gprmc.Fix.ToString();
                        }
                        else
                        {
                            this.FixTypeLabel.Text = "N/A";
                        }

                        // The "##0.0" format always keeps one decimal place and at least one
                        // integer digit: 7.46 becomes "7.5°", and 123 becomes "123.0°".
                        this.CourseLabel.Text = gprmc.Course.ToString("##0.0") + "°";
                        break;
                    }
                case "GPVTG":
                    {
                        GPVTG gpvtg = new DorsaBex.IMan.NMEA.GPVTG(command);

                        if (gpvtg.Fix != FixType.NoFix)
                        {
                            this.FixTypeLabel.Text = gpvtg.Fix.ToString();
                        }
                        else
                        {
                            this.FixTypeLabel.Text = "N/A";
                        }

                        // SpeedKM is joined with its default string form, so the number of
                        // decimals is not fixed.
                        this.SpeedLabel.Text = gpvtg.SpeedKM + " km/h";
                        break;
                    }
            }
        }

        private void GPS_Listener_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Saves the port settings before StopListening closes the port and clears the listener.
        /// </summary>
        private void GPS_Listener_Closed(object sender, EventArgs e)
        {
            this.SaveConfiguration();
            this.StopListening();
        }

        /// <summary>
        /// The Cold, Warm and Hot Start buttons send fixed $PSRF104 sentences that differ only in
        /// their last field and checksum. SendGPSCommand ignores them while the port is closed.
        /// </summary>
        private void ColdStartButton_Click(object sender, EventArgs e)
        {
            this.SendGPSCommand(new PSRF("$PSRF104,0,0,0,96000,237759,922,12,4*2E\r\n"));
        }

        private void WarmStartButton_Click(object sender, EventArgs e)
        {
            this.SendGPSCommand(new PSRF("$PSRF104,0,0,0,96000,237759,922,12,2*28\r\n"));
        }

        private void HotStartButton_Click(object sender, EventArgs e)
        {
            this.SendGPSCommand(new PSRF("$PSRF104,0,0,0,96000,237759,922,12,1*2B\r\n"));
        }

        /// <summary>
        /// Both buttons are disabled while the modal port dialog is open. A non-null result closes
        /// the existing listener and port and becomes gps_port; a null result keeps the current
        /// port unchanged.
        /// </summary>
        private void PortSettingsButton_Click(object sender, EventArgs e)
        {
            this.PortSettingsButton.Enabled = false;
            this.ConnectButton.Enabled = false;

            DorsaBex.IMan.IO.Ports.SerialPort newPort = DorsaBex.IMan.PortSettingsWindow.ShowPortSettingsDialog(this.gps_port);

            if (newPort != null)
            {
                // Because the Port settings button is disabled while connected, the listener is
                // normally already null here.
                if (this.gps_listener != null)
                {
                    this.gps_listener.Close();
                    this.gps_listener = null;
                }
                if (this.gps_port != null)
                {
                    this.gps_port.Close();
                }

                // The new port is not opened here. It is first used on the next Connect, when
                // StartListening hands it to a new listener.
                this.gps_port = newPort;
            }

            this.PortSettingsButton.Enabled = true;
            this.ConnectButton.Enabled = true;
        }

        /// <summary>
        /// Sends one of two fixed $PSRF107 sentences depending on the new checked state. If the
        /// checkbox changes while the port is closed, nothing is sent.
        /// </summary>
        private void PowerSaveCheckBox_CheckStateChanged(object sender, EventArgs e)
        {
            if (this.PowerSaveCheckBox.Checked)
            {                
                this.SendGPSCommand(new PSRF("$PSRF107,0,400,1000*08\r\n"));
            }
            else
            {
                this.SendGPSCommand(new PSRF("$PSRF107,0,1000,1000*3D\r\n"));
            }
        }

        /// <summary>
        /// Sends the $PSRF108 sentence ending in 01 when checked and the one ending in 00 when
        /// unchecked.
        /// </summary>
        private void WAASEGNOSCheckBox_CheckStateChanged(object sender, EventArgs e)
        {
            if (this.WAASEGNOSCheckBox.Checked)
            {
                this.SendGPSCommand(new PSRF("$PSRF108,01*03\r\n"));
            }
            else
            {
                this.SendGPSCommand(new PSRF("$PSRF108,00*02\r\n"));
            }
        }

        /// <summary>
        /// Writes a command to the receiver and logs it in the history list. A closed or missing
        /// port is silently skipped, but an invalid command throws instead of being written.
        /// </summary>
        public void SendGPSCommand(Command cmd)
        {
            if (this.gps_port == null ||
                this.gps_port.IsOpen == false)
            {
                return;
            }

            if (cmd.IsValid == false)
            {
                throw new System.Exception("Trying to send invalid gps command; Aborted");
            }

            // The full string, including the trailing CR LF in the literals above, is written to
            // the port; the history entry below is trimmed of it.
            this.gps_port.Write(cmd.ToString());

            this._commands_list.Insert(0, cmd.ToString().Trim());

            // Rebinding makes the ListBox show the new first entry, as in
            // gps_listener_CommandReceived.
            this.ReceivedCommandsListBox.DataSource = null;
            this.ReceivedCommandsListBox.DataSource = this._commands_list;
            this.ReceivedCommandsListBox.Refresh();
        }
    }
}
