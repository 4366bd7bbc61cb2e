/*
 * Runs the main window of a handheld data-entry tool. An ID typed into the Read tab is stored in
 * records with the current time, and with the last GPS position while GPS is enabled. That list
 * drives the rest: UpdateDataListBox rebuilds the view from it, Save and Load write and read CSV
 * files, Print sends a report to a serial printer, and Upload opens an FTP dialog. Settings come
 * from the shared ConfigurationManager in the constructor and return to it on close. A GPS
 * Listener feeds last_position, and an OrientationDetector swaps between two hand-placed layouts.
 */
namespace DorsaBex.IMan
{
	using System;
	using System.Drawing;
	using System.IO;
	using System.Reflection;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Globalization;
	using Microsoft.Win32;

	using DorsaBex.IMan.CSV;
	using DorsaBex.IMan.IO;
	using DorsaBex.IMan.IO.Ports;

	using DorsaBex.IMan.NMEA;

	using static DorsaBex.IMan.CEAPI;
	using ScreenOrientation = DorsaBex.IMan.CEAPI.ScreenOrientation;

	public class ReadAndStore : System.Windows.Forms.Form
	{
		#region Public fields
		/// <summary>
		/// Shared by all instances and read in field initializers, so it must exist before any form
		/// is built.
		/// </summary>
		public static ConfigurationManager configuration = new ConfigurationManager("ReadAndStore");

		/// <summary>
		/// Output of Print; its Port is swapped whenever the printer settings change, and it is
		/// closed when the form closes.
		/// </summary>
		public SerialPrinter printer = new SerialPrinter();
		/// <summary>
		/// Reassigned from GPSSerialPortSettings.Port on every StartListening pass; StopListening
		/// and IsListening read it.
		/// </summary>
		public SerialPort gps_port;
		/// <summary>
		/// Non-null from the first StartListening until StopListening; a failed start leaves it in
		/// place with its handler detached.
		/// </summary>
		public Listener gps_listener;
		/// <summary>
		/// Stays null until the first GGA or RMC sentence arrives, then holds the newest position.
		/// </summary>
		public GPSPosition last_position;

		/// <summary>
		/// Order matters: row i of DataListView is records[i], and Backspace deletion relies on
		/// that.
		/// </summary>
		public List<RFIDRecord> records = new List<RFIDRecord>();
		public bool using_gps;

		/// <summary>
		/// Falls back to the directory of the running assembly. The static configuration field is
		/// initialized before this instance field.
		/// </summary>
		string last_directory = configuration.Get(
			"last_directory", 
			Path.GetDirectoryName(
			Assembly.GetExecutingAssembly().Location));
		#endregion // Public fields

		#region Private fields
		/// <summary>
		/// Built in the constructor with this form; its two events call the layout handlers below.
		/// </summary>
		private static OrientationDetector orientation_detector;
		private bool EnableGPSCheckBox_internal_change = false;
		// note: internal_change variables are for the purpose of
		// avoiding recursive calls

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TextBox TextToStoreTextBox;
		private System.Windows.Forms.Button PrintButton;
		private System.Windows.Forms.TabControl ReadAndStoreTabs;
		private System.Windows.Forms.TabPage ReadTab;
		private System.Windows.Forms.TabPage FtpTab;
		private System.Windows.Forms.TabPage PrinterTab;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListView DataListView;
		private System.Windows.Forms.ColumnHeader RFIDColumn;
		private System.Windows.Forms.ColumnHeader DateColumn;
		private System.Windows.Forms.ColumnHeader TimeColumn;
		private System.Windows.Forms.Button LoadButton;
		private System.Windows.Forms.Button SaveButton;
		private System.Windows.Forms.Button UploadButton;
		public System.Windows.Forms.TextBox DestinationDirectoryTextBox;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label6;
		public System.Windows.Forms.TextBox PasswordTextBox;
		private System.Windows.Forms.Label label5;
		public System.Windows.Forms.TextBox LoginTextBox;
		private System.Windows.Forms.Label label4;
		private DorsaBex.Windows.Forms.SerialPortSettings PrinterSerialPortSettings;
		private System.Windows.Forms.TabPage GPSSettingsTab;
		private System.Windows.Forms.CheckBox EnableGPSCheckBox;
		private System.Windows.Forms.ColumnHeader PositionColumn;
		private DorsaBex.Windows.Forms.SerialPortSettings GPSSerialPortSettings;
		public System.Windows.Forms.NumericUpDown ServerPortNumericUpDown;
		public System.Windows.Forms.TextBox ServerAddressTextBox;
		#endregion // Private fields

		#region Construction
		/// <summary>
		/// InitializeComponent must run first, because the settings controls, text boxes and
		/// numeric box filled below are created there.
		/// </summary>
		public ReadAndStore()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// COM3 at 9600 baud is used unless values saved under the "printer_" prefix, the one
			// SaveConfiguration writes, replace it.
			SerialPort printer_port = new SerialPort();
			printer_port.PortName = "COM3";
			printer_port.BaudRate = 9600;
			// Called after the defaults are set, so saved values override them when present.
			printer_port.ReadConfiguration(configuration, "printer_");
			this.PrinterSerialPortSettings.Port = printer_port;

			// COM4 at 9600 baud is used unless values saved under the "gps_" prefix replace it.
			gps_port = new SerialPort();
			gps_port.PortName = "COM4";
			gps_port.BaudRate = 9600;
			gps_port.ReadConfiguration(configuration, "gps_");
			this.GPSSerialPortSettings.Port = gps_port;

			// Each Get returns the saved value for the key, or the second argument when nothing is
			// saved; SaveConfiguration writes the same keys.
			this.ServerAddressTextBox.Text = configuration.Get(
				"server_address",
				"yourftpserver.com");
			// The value must lie within the control's range of 0 to 32000, set in
			// InitializeComponent; the default 21 does.
			this.ServerPortNumericUpDown.Value = configuration.Get(
				"server_port",
				21);
			this.LoginTextBox.Text = configuration.Get(
				"login",
				"login");
			this.PasswordTextBox.Text = configuration.Get(
				"password",
				"password");
			this.DestinationDirectoryTextBox.Text = configuration.Get(
				"remote_directory",
				"/IMAN");

			// The handlers are attached before Check, so the startup layout goes through them.
			orientation_detector = new OrientationDetector(this);
			orientation_detector.OrientationChangedToHorizontal += new OrientationDetector.OrientationChangedHandler(orientation_detector_OrientationChangedToHorizontal);
			orientation_detector.OrientationChangedToVertical += new OrientationDetector.OrientationChangedHandler(orientation_detector_OrientationChangedToVertical);
			// Applies the layout for the current orientation at startup.
			orientation_detector.Check();

		}
		#endregion // Construction

		#region Delegates
		/// <summary>
		/// Used by EnableButtons to call itself through Invoke.
		/// </summary>
		private delegate void EnableButtonsDelegate(bool enable);
		#endregion // Delegates

		#region Event handlers
		/// <summary>
		/// Landscape layout for a 318 by 187 tab control. Every control gets a fixed position and
		/// size, and the vertical handler sets the same controls, so either handler fully replaces
		/// the other's layout.
		/// </summary>
		private void orientation_detector_OrientationChangedToHorizontal(object sender, ScreenOrientation previous_orientation, ScreenOrientation current_orientation)
		{
			// Layout is suspended while the many bounds change and resumed once at the end.
			this.SuspendLayout();

			// Switching to Normal and back to Maximized makes the form fit the rotated screen size
			// again.
			this.WindowState = FormWindowState.Normal;
			this.WindowState = FormWindowState.Maximized;

			// The two settings controls are switched through their VerticalLayout flag rather than
			// positioned field by field here.
			GPSSerialPortSettings.VerticalLayout = false;
			PrinterSerialPortSettings.VerticalLayout = false;

			TextToStoreTextBox.Location = new Point(139, 3);
			TextToStoreTextBox.Size = new Size(168, 23);

			PrintButton.Location = new Point(214, 132);
			PrintButton.Size = new Size(93, 23);

			ReadAndStoreTabs.Location = new Point(0, 0);
			ReadAndStoreTabs.Size = new Size(318, 187);
			
			ReadTab.Location = new Point(4, 25);
			ReadTab.Size = new Size(310, 158);

			LoadButton.Location = new Point(49, 132);
			LoadButton.Size = new Size(40, 23);

			SaveButton.Location = new Point(3, 132);
			SaveButton.Size = new Size(40, 23);

			UploadButton.Location = new Point(107, 132);
			UploadButton.Size = new Size(101, 23);

			DataListView.Location = new Point(3, 29);
			DataListView.Size = new Size(304, 97);
			this.PositionColumn.Text = "Location";

			label1.Location = new Point(3, 6);
			label1.Size = new Size(130, 20);

			FtpTab.Location = new Point(4, 25);
			FtpTab.Size = new Size(310, 158);

			DestinationDirectoryTextBox.Location = new Point(3, 121);
			DestinationDirectoryTextBox.Size = new Size(304, 23);

			label6.Location = new Point(3, 98);
			label6.Size = new Size(135, 20);

			PasswordTextBox.Location = new Point(109, 66);
			PasswordTextBox.Size = new Size(198, 23);

			label5.Location = new Point(3, 69);
			label5.Size = new Size(100, 20);

			LoginTextBox.Location = new Point(109, 37);
			LoginTextBox.Size = new Size(198, 23);

			label4.Location = new Point(3, 40);
			label4.Size = new Size(100, 20);

			ServerPortNumericUpDown.Location = new Point(256, 8);
			ServerPortNumericUpDown.Size = new Size(51, 24);

			label3.Location = new Point(215, 12);
			label3.Size = new Size(35, 20);

			ServerAddressTextBox.Location = new Point(109, 8);
			ServerAddressTextBox.Size = new Size(100, 23);

			label2.Location = new Point(3, 11);
			label2.Size = new Size(100, 20);

			PrinterTab.Location = new Point(4, 25);
			PrinterTab.Size = new Size(310, 158);

			PrinterSerialPortSettings.Location = new Point(0, 1);
			PrinterSerialPortSettings.Size = new Size(310, 144);

			GPSSettingsTab.Location = new Point(4, 25);
			GPSSettingsTab.Size = new Size(310, 158);

			EnableGPSCheckBox.Location = new Point(0, 140);
			EnableGPSCheckBox.Size = new Size(100, 18);

			GPSSerialPortSettings.Location = new Point(0, 1);
			GPSSerialPortSettings.Size = new Size(309, 142);

			this.ResumeLayout();
			// Forces a repaint after the new bounds are applied.
			Invalidate();
		}

		/// <summary>
		/// Portrait layout for a 238 by 269 tab control: most fields move below their labels, and
		/// Upload and Print become 48 pixels high.
		/// </summary>
		private void orientation_detector_OrientationChangedToVertical(object sender, ScreenOrientation previous_orientation, ScreenOrientation current_orientation)
		{
			this.SuspendLayout();

			this.WindowState = FormWindowState.Normal;
			this.WindowState = FormWindowState.Maximized;

			GPSSerialPortSettings.VerticalLayout = true;
			PrinterSerialPortSettings.VerticalLayout = true;

			TextToStoreTextBox.Location = new Point(3, 29);
			TextToStoreTextBox.Size = new Size(224, 23);
			
			PrintButton.Location = new Point(154, 189);
			PrintButton.Size = new Size(73, 48);

			ReadAndStoreTabs.Location = new Point(0, 0);
			ReadAndStoreTabs.Size = new Size(238, 269);
			
			ReadTab.Location = new Point(4, 25);
			ReadTab.Size = new Size(230, 240);

			LoadButton.Location = new Point(3, 214);
			LoadButton.Size = new Size(40, 23);

			SaveButton.Location = new Point(3, 189);
			SaveButton.Size = new Size(40, 23);

			UploadButton.Location = new Point(49, 189);
			UploadButton.Size = new Size(99, 48);

			DataListView.Location = new Point(3, 58);
			DataListView.Size = new Size(224, 125);
			this.PositionColumn.Text = "Location";

			label1.Location = new Point(3, 6);
			label1.Size = new Size(130, 20);

			FtpTab.Location = new Point(4, 25);
			FtpTab.Size = new Size(230, 240);

			DestinationDirectoryTextBox.Location = new Point(3, 182);
			DestinationDirectoryTextBox.Size = new Size(224, 23);

			label6.Location = new Point(3, 159);
			label6.Size = new Size(135, 20);

			PasswordTextBox.Location = new Point(3, 133);
			PasswordTextBox.Size = new Size(224, 23);

			label5.Location = new Point(3, 110);
			label5.Size = new Size(100, 20);

			LoginTextBox.Location = new Point(3, 84);
			LoginTextBox.Size = new Size(224, 23);

			label4.Location = new Point(3, 61);
			label4.Size = new Size(100, 20);

			ServerPortNumericUpDown.Location = new Point(149, 37);
			ServerPortNumericUpDown.Size = new Size(78, 24);

			label3.Location = new Point(68, 41);
			label3.Size = new Size(35, 20);

			ServerAddressTextBox.Location = new Point(109, 8);
			ServerAddressTextBox.Size = new Size(118, 23);
			
			label2.Location = new Point(3, 11);
			label2.Size = new Size(100, 20);

			PrinterTab.Location = new Point(4, 25);
			PrinterTab.Size = new Size(230, 240);

			PrinterSerialPortSettings.Location = new Point(0, 1);
			PrinterSerialPortSettings.Size = new Size(227, 236);

			GPSSettingsTab.Location = new Point(4, 25);
			GPSSettingsTab.Size = new Size(230, 240);

			EnableGPSCheckBox.Location = new Point(3, 219);
			EnableGPSCheckBox.Size = new Size(100, 18);

			GPSSerialPortSettings.Location = new Point(0, 1);
			GPSSerialPortSettings.Size = new Size(227, 212);

			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

			this.ResumeLayout();
			Invalidate();
		}

		/// <summary>
		/// Writes every value read in the constructor and in the last_directory initializer, under
		/// the same keys and prefixes. Called from ReadAndStore_Closed.
		/// </summary>
		public void SaveConfiguration()
		{
			try
			{
				// Each port is written only when its settings control holds one.
				if (PrinterSerialPortSettings.Port != null)
				{
					PrinterSerialPortSettings.Port.WriteConfiguration(configuration, "printer_");
				}
				if (GPSSerialPortSettings.Port != null)
				{
					GPSSerialPortSettings.Port.WriteConfiguration(configuration, "gps_");
				}

				configuration.Set(
					"server_address",
					this.ServerAddressTextBox.Text);
				// NumericUpDown.Value is decimal; the cast fits because the control's maximum is
				// 32000.
				configuration.Set(
					"server_port",
					(int)this.ServerPortNumericUpDown.Value);
				configuration.Set(
					"login",
					this.LoginTextBox.Text);
				configuration.Set(
					"password",
					this.PasswordTextBox.Text);
				configuration.Set(
					"remote_directory",
					this.DestinationDirectoryTextBox.Text);
				configuration.Set(
					"last_directory",
					this.last_directory);
			}
			catch
			{
				// Any failure shows one warning, and the settings after the failing one are not
				// written.
				MessageBox.Show("Error while saving configuration to system registry", "Configuration save error", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
			}
		}

		/// <summary>
		/// Opens the printer, asking Retry or Cancel on each failure. It then prints a header with
		/// the record count, one block per record and an end banner.
		/// </summary>
		private void PrintButton_Click(object sender, System.EventArgs e)
		{
			// The loop repeats only while the user picks Retry; a successful open sets result back
			// to OK.
			DialogResult result = DialogResult.OK;
			do
			{
				try
				{
					printer.Open();
					// The canceling thread started in SerialPortSettings_SettingsChanged is
					// stopped once the printer is open.
					SerialPrinter.StopCancelingThread();
					result = DialogResult.OK;
				}
				catch (SerialPortException exc)
				{
					result = MessageBox.Show(
						"Could not connect to printer on port " + printer.Port.PortName
						+ " " + exc.Message,
						"Connection Error",
						MessageBoxButtons.RetryCancel,
						MessageBoxIcon.Warning,
						MessageBoxDefaultButton.Button2);
				}
			} while (result == DialogResult.Retry);
			// Cancel, the default button, ends here without printing anything.
			if (result == DialogResult.Cancel) return;
			printer.Write("********* Report start *********\n");
			// {0,2} right-aligns the count in two characters, so 7 prints as " 7" and 123 prints
			// in full.
			printer.WriteLine(
				string.Format("      Total records: {0,2}", //removed spaces because of bug in printer
				records.Count));
			printer.Write("********************************\n");
			
			// Each record prints as a blank line, the ID line, the time line and, when present,
			// its location.
			foreach (RFIDRecord record in records)
			{
				printer.WriteLine();
				// {0,-32} pads to 32 characters, the width of the banner lines; longer values are
				// not cut.
				printer.WriteLine(string.Format("{0,-32}", record.Id));
				// Day first with a 24-hour clock, 19 characters before padding.
				printer.WriteLine(string.Format("{0,-32}", record.Time.ToString("dd-MM-yyyy HH:mm:ss")));

				if (record.Location != null)
				{
					// Written without a line break; the WriteLine that starts the next record, or
					// the one after the loop, ends this line.
					printer.Write(string.Format("{0,-32}", record.Location));
				}
			}

			printer.WriteLine();
			printer.Write("********** Report end **********\n");
			// These WriteLine calls feed blank lines after the end banner.
			printer.WriteLine();
			printer.WriteLine();
			printer.WriteLine();
			printer.WriteLine();
			printer.WriteLine();
		}

		private void UploadButton_Click(object sender, System.EventArgs e)
		{
			// ShowDialog blocks this form until the upload dialog closes.
			new FTPSendDialog(this).ShowDialog();
		}

		private void SaveButton_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Filter = "CSV files (*.csv)|*.csv|All Files|*.*";
			dlg.FilterIndex = 1;
			dlg.InitialDirectory = last_directory;
			// The default name is built from the current date and time, down to the minute.
			dlg.FileName = DateTime.Now.ToString("yyyyMMdd_HHmm") + ".csv";
			// When the dialog is canceled, nothing is written and last_directory keeps its value.
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				string filename = dlg.FileName;
				last_directory = Path.GetDirectoryName(filename);
				// The extension is added only when missing; last_directory is set first from the
				// chosen name.
				if (!filename.EndsWith(".csv"))
				{
					filename += ".csv";
				}
				SaveRecordsToFile(filename);
			}
		}

		/// <summary>
		/// Writes one CSV row per record: two fields without a location, ten with one. Times use
		/// the fr-FR culture, day first, and LoadButton_Click parses them with the same culture, so
		/// both sides must change together.
		/// </summary>
		public void SaveRecordsToFile(string file_name)
		{
			// FileMode.Create overwrites an existing file of the same name.
			CsvWriter writer = new CsvWriter(new FileStream(file_name, FileMode.Create));
			writer.WriteComment("File format:");
			writer.WriteComment("RFID_ID, Date and time, [Lattitude (degrees, minutes, seconds, direction), Longitude (degrees, minutes, seconds, direction),]");
			foreach (RFIDRecord record in records)
			{
				if (record.Location == null)
				{
					writer.Write(
						new CsvRecord(
						record.Id,
						record.Time.ToString(
						new CultureInfo("fr-FR"))));
				}
				else
				{
					// Ten fields in this order; LoadButton_Click reads them back by index 2 to 9.
					writer.Write(
						new CsvRecord(
						record.Id,
						record.Time.ToString(
						new CultureInfo("fr-FR")),
						record.Location.Latitude.Degrees,
						record.Location.Latitude.Minutes,
						record.Location.Latitude.Seconds,
						Angle.DirectionToString(record.Location.Latitude.Direction),
						record.Location.Longitude.Degrees,
						record.Location.Longitude.Minutes,
						record.Location.Longitude.Seconds,
						Angle.DirectionToString(record.Location.Longitude.Direction)));
				}
			}
			writer.Close();
		}

		/// <summary>
		/// Replaces records with the rows of a chosen CSV file, then refreshes the list and the
		/// buttons.
		/// </summary>
		private void LoadButton_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "CSV files (*.csv)|*.csv|All Files|*.*";
			dlg.FilterIndex = 1;
			dlg.InitialDirectory = last_directory;
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				// Updated as soon as a file is chosen, even when that file then cannot be read.
				last_directory = Path.GetDirectoryName(dlg.FileName);
				CsvReader reader = new CsvReader(new FileStream(dlg.FileName, FileMode.Open));
				// When the stream cannot be read the existing records are kept.
				if (!reader.Stream.CanRead)
				{
					return;
				}
				// Loading replaces the current records rather than appending to them.
				records.Clear();
				CsvRecord record;
				// Read returns null at the end of the file, which ends the loop.
				while ((record = reader.Read()) != null)
				{
					try
					{
						// Rows with any other field count are skipped without notice, and rows
						// failing to parse are dropped by the catch below.
						if (record.Count == 2) // file contains no GPS information
						{
							records.Add(
								new RFIDRecord(
								record[0].ToString(),
								DateTime.Parse(
								record[1].ToString(),
								new CultureInfo("fr-FR"))));
						}
						else if (record.Count == 10) // file contains GPS information
						{
							// Indices 2 to 5 rebuild the latitude and 6 to 9 the longitude, in the
							// order SaveRecordsToFile writes them. A direction other than N, S, E
							// or W throws FormatException from Angle, and the row is dropped.
							records.Add(
								new RFIDRecord(
								record[0].ToString(),
								DateTime.Parse(
								record[1].ToString(),
								new CultureInfo("fr-FR")),
								new GPSPosition(
								int.Parse(record[2].ToString()),
								int.Parse(record[3].ToString()),
								double.Parse(record[4].ToString()),
								record[5].ToString(),
								int.Parse(record[6].ToString()),
								int.Parse(record[7].ToString()),
								double.Parse(record[8].ToString()),
								record[9].ToString())));
						}
					}
					catch (FormatException)
					{
						// invalid file format
					}
					catch (OverflowException)
					{
						// a number out of range
					}
				}
				reader.Close();
				// Also re-enables Save, Upload and Print when at least one row was loaded.
				UpdateDataListBox();
			}
		}

		/// <summary>
		/// Shared KeyPress handler for the text box, the Load, Save and Upload buttons, the tab
		/// control and the list view. Enter with text present stores a record; with an empty box,
		/// Enter does nothing.
		/// </summary>
		private void TextToStoreTextBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r' && TextToStoreTextBox.Text.Length > 0)
			{
				// last_position keeps the most recent fix and is not cleared when GPS is turned
				// off, so the checkbox test is what keeps stale positions off new records.
				if (EnableGPSCheckBox.Checked && last_position != null)
				{
					AddRFIDRecord(
						new RFIDRecord(
						TextToStoreTextBox.Text,
						DateTime.Now,
						last_position));
				}
				else
				{
					AddRFIDRecord(
						new RFIDRecord(
						TextToStoreTextBox.Text,
						DateTime.Now));
				}
				// Cleared so the next ID starts empty.
				TextToStoreTextBox.Text = "";
			}
			else if (sender != TextToStoreTextBox && Char.IsLetterOrDigit(e.KeyChar))
			{
				// Letters and digits pressed while another control has focus are appended to the
				// box, so typing continues there; for example, key 7 on the Save button appends 7.
				// Keys for the box itself are left to the TextBox, so they are not entered twice.
				TextToStoreTextBox.Text += e.KeyChar;
			}
		}

		/// <summary>
		/// Rebinds the printer to the port chosen in the printer settings.
		/// </summary>
		private void SerialPortSettings_SettingsChanged(object sender, EventArgs args)
		{
			// The old port is canceled and closed before the printer is switched to the new
			// settings. An open failure is ignored, and the printer stays closed until Print
			// retries it.
			SerialPrinter.StopCancelingThread();

			if (printer.IsOpen)
			{
				printer.CancelPrint();
				printer.Close();
			}
			printer.Port = this.PrinterSerialPortSettings.Port;
			try
			{
				printer.Open();
				// The canceling thread starts only after a successful open.
				SerialPrinter.StartCancelingThread(printer);
			}
			catch (SerialPortException)
			{
			}
		}

		/// <summary>
		/// Turns GPS listening on or off with the box; a failed start unchecks it again.
		/// </summary>
		private void EnableGPSCheckBox_CheckStateChanged(object sender, EventArgs e)
		{
			if (EnableGPSCheckBox_internal_change)
			{
				return;
			}
			if (EnableGPSCheckBox.Checked)
			{
				if (!StartListening())
				{
					// Set around the programmatic uncheck so the CheckStateChanged event it raises
					// returns at once instead of calling StopListening or retrying the connection.
					EnableGPSCheckBox_internal_change = true;
					EnableGPSCheckBox.Checked = false;
					EnableGPSCheckBox_internal_change = false;
				}
			}
			else
			{
				StopListening();
			}
		}

		/// <summary>
		/// Opens the GPS listener on the port from the GPS settings, looping while the user answers
		/// Retry to a connection error. Returns true once it is open, and false after Cancel.
		/// </summary>
		public bool StartListening()
		{
			DialogResult result = DialogResult.OK;
			do
			{
				// Reset at the start of each pass, so an earlier Retry answer does not keep the
				// loop going after a successful open.
				result = DialogResult.OK;
				// Takes the port object that the settings control holds at this moment.
				gps_port = GPSSerialPortSettings.Port;
				// One Listener is kept across retries and only its Port is replaced; StopListening
				// nulls it so the next start builds a new one.
				if (gps_listener == null)
				{
					gps_listener = new Listener(gps_port);
				}
				try
				{
					gps_listener.Port = gps_port;
					// Attached on every pass and detached again in the catch, so after the loop
					// exactly one handler is attached when the open succeeded.
					gps_listener.CommandReceived += new Listener.NMEACommandReceivedHandler(gps_listener_CommandReceived);
					// Throws SerialPortException when the port cannot be opened, which leads to
					// the Retry/Cancel box.
					gps_listener.Open();
				}
				catch (SerialPortException exc)
				{
					result = MessageBox.Show(
						"Could not connect to GPS receiver on port " + gps_port.PortName
						+ " " + exc.Message,
						"Connection Error",
						MessageBoxButtons.RetryCancel,
						MessageBoxIcon.Warning,
						MessageBoxDefaultButton.Button2);
					// Detached again on failure because each pass of the loop attaches the
					// handler; without this a retry would register it twice.
					gps_listener.CommandReceived -= new Listener.NMEACommandReceivedHandler(gps_listener_CommandReceived);
				}
			} while (result == DialogResult.Retry);

			// Choosing Cancel in the error box returns false, which makes the checkbox handler
			// clear the box.
			return result == DialogResult.OK;
		}

		/// <summary>
		/// Builds the typed sentence from the received command and keeps its Position as
		/// last_position, which the next Enter in the ID box uses.
		/// </summary>
		private void gps_listener_CommandReceived(object sender, Command command)
		{
			switch (command.Name)
			{
				// Only GGA and RMC sentences update the position; all other sentences are ignored.
				case "GPGGA":
				{
					GPGGA gpgga = new GPGGA(command);
					this.last_position = gpgga.Position;
					break;
				}
				case "GPRMC":
				{
					GPRMC gprmc = new GPRMC(command);
					this.last_position = gprmc.Position;
					break;
				}
			}
		}

		/// <summary>
		/// Closes and discards the listener, then also closes the port when it is still open; does
		/// nothing when neither is open.
		/// </summary>
		public void StopListening()
		{
			if (gps_listener != null)
			{
				gps_listener.Close();
				// A new delegate with the same target and method removes the one added in
				// StartListening.
				gps_listener.CommandReceived -= new Listener.NMEACommandReceivedHandler(gps_listener_CommandReceived);
				// Nulled so IsListening reports false and StartListening creates a fresh listener.
				gps_listener = null;
			}
			if (gps_port != null && gps_port.IsOpen)
			{
				gps_port.Close();
			}
		}

		public bool IsListening()
		{
			// True only when a listener exists and its port is open.
			return gps_listener != null && gps_port != null && gps_port.IsOpen;
		}

		/// <summary>
		/// Adds a record to the end of the list and rebuilds the view.
		/// </summary>
		public void AddRFIDRecord(RFIDRecord new_record)
		{
			// A null record is ignored and the list is not refreshed.
			if (new_record == null)
			{
				return;
			}
			this.records.Add(new_record);
			UpdateDataListBox();
		}

		/// <summary>
		/// Rebuilds every list row from records and updates the button states. Rows get three
		/// columns, or four when the record has a location, shown through GPSPosition.ToString.
		/// </summary>
		public void UpdateDataListBox()
		{
			// BeginUpdate and EndUpdate keep the list from redrawing once per added row.
			this.DataListView.BeginUpdate();

			DataListView.Items.Clear();

			// Save, Upload and Print are enabled only while at least one record exists.
			this.EnableButtons(this.records.Count > 0);

			foreach (RFIDRecord record in records)
			{
				DateTime time = record.Time;
				if (record.Location != null)
				{
					DataListView.Items.Add(
						new ListViewItem(
						new string[]
							{
								record.Id,
								time.ToString("dd/MM/yyyy"),
								time.ToString("HH:mm:ss"),
								record.Location.ToString()
							}));
				}
				else
				{
					DataListView.Items.Add(
						new ListViewItem(
						new string[]
							{
								record.Id,
								time.ToString("dd/MM/yyyy"),
								time.ToString("HH:mm:ss")
							}));
				}
			}

			this.DataListView.EndUpdate();
			DataListView.Refresh();
		}
		#endregion // Event handlers

		#region Private methods
		/// <summary>
		/// Stopping first discards the listener, so the restart binds a new one to the changed port
		/// settings.
		/// </summary>
		private void GPSSerialPortSettings_SettingsChanged(object sender, EventArgs args)
		{
			// While GPS is enabled, the listener is restarted on the new settings; otherwise any
			// open listener is closed.
			if (EnableGPSCheckBox.Checked)
			{
				StopListening();
				// A port that does not open clears Enable GPS, as the check box itself does.
				if (!StartListening())
				{
					// This assignment is not wrapped in the internal-change flag, so
					// CheckStateChanged runs and, with the box now clear, calls StopListening.
					EnableGPSCheckBox.Checked = false;
				}
			}
			else
			{
				StopListening();
			}
		}

		private void ReadAndStore_Closed(object sender, EventArgs e)
		{
			// Settings are saved before the ports are closed.
			SaveConfiguration();
			StopListening();
			// The canceling thread is stopped before the printer port is closed.
			SerialPrinter.StopCancelingThread();
			printer.Close();
		}

		private void ReadAndStoreTabs_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Index 0 is the Read tab, which ReadAndStore_Load selects at startup.
			if (ReadAndStoreTabs.SelectedIndex == 0)
			{
				// Keys reach the entry box only while the Read tab is shown.
				TextToStoreTextBox_KeyPress(sender, e);
			}
		}

		private void DataListView_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Backspace deletes the first selected row. Its index is valid in records because
			// UpdateDataListBox rebuilds the list in the same order as records.
			if (e.KeyChar == '\b')
			{
				if (DataListView.SelectedIndices.Count > 0)
				{
					records.RemoveAt(DataListView.SelectedIndices[0]);
					UpdateDataListBox();
				}
			}
			else
			{
				TextToStoreTextBox_KeyPress(sender, e);
			}
		}

		/// <summary>
		/// Shows the Read tab first, so typed keys reach the ID box through
		/// ReadAndStoreTabs_KeyPress.
		/// </summary>
		private void ReadAndStore_Load(object sender, EventArgs e)
		{
			ReadAndStoreTabs.SelectedIndex = 0;
		}

		/// <summary>
		/// Re-evaluates the button states from the record count; the check state itself is not
		/// used.
		/// </summary>
		private void DataListView_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			EnableButtons(records.Count > 0);
		}

		private void EnableButtons(bool enable)
		{
			// Calls from another thread are passed to the UI thread, since the buttons may only be
			// changed there.
			if (this.InvokeRequired)
			{
				this.Invoke(new EnableButtonsDelegate(EnableButtons), new object[] { enable });
				return;
			}
			this.SaveButton.Enabled = enable;
			this.UploadButton.Enabled = enable;
			this.PrintButton.Enabled = enable;
		}

        /// <summary>
        /// Disposes the designer component container, when one exists, before the base form.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
        #endregion

        #region InitializeComponent
        /// <summary>
        /// Builds the controls in the landscape layout, which the orientation handlers later
        /// overwrite. Save, Upload and Print start disabled until a record exists, and the server
        /// port is limited to 0 to 32000. The buttons, the tabs and the list view route their key
        /// presses to the ID entry handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.TextToStoreTextBox = new System.Windows.Forms.TextBox();
            this.PrintButton = new System.Windows.Forms.Button();
            this.ReadAndStoreTabs = new System.Windows.Forms.TabControl();
            this.ReadTab = new System.Windows.Forms.TabPage();
            this.LoadButton = new System.Windows.Forms.Button();
            this.SaveButton = new System.Windows.Forms.Button();
            this.UploadButton = new System.Windows.Forms.Button();
            this.DataListView = new System.Windows.Forms.ListView();
            this.RFIDColumn = new System.Windows.Forms.ColumnHeader();
            this.DateColumn = new System.Windows.Forms.ColumnHeader();
            this.TimeColumn = new System.Windows.Forms.ColumnHeader();
            this.PositionColumn = new System.Windows.Forms.ColumnHeader();
            this.label1 = new System.Windows.Forms.Label();
            this.FtpTab = new System.Windows.Forms.TabPage();
            this.DestinationDirectoryTextBox = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.PasswordTextBox = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.LoginTextBox = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.ServerPortNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.ServerAddressTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.PrinterTab = new System.Windows.Forms.TabPage();
            this.PrinterSerialPortSettings = new DorsaBex.Windows.Forms.SerialPortSettings();
            this.GPSSettingsTab = new System.Windows.Forms.TabPage();
            this.EnableGPSCheckBox = new System.Windows.Forms.CheckBox();
            this.GPSSerialPortSettings = new DorsaBex.Windows.Forms.SerialPortSettings();
            this.ReadAndStoreTabs.SuspendLayout();
            this.ReadTab.SuspendLayout();
            this.FtpTab.SuspendLayout();
            this.PrinterTab.SuspendLayout();
            this.GPSSettingsTab.SuspendLayout();
            this.SuspendLayout();
            // 
            // TextToStoreTextBox
            // 
            this.TextToStoreTextBox.Location = new System.Drawing.Point(139, 3);
            this.TextToStoreTextBox.Name = "TextToStoreTextBox";
            this.TextToStoreTextBox.Size = new System.Drawing.Size(168, 23);
            this.TextToStoreTextBox.TabIndex = 1;
            this.TextToStoreTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TextToStoreTextBox_KeyPress);
            // 
            // PrintButton
            // 
            this.PrintButton.Enabled = false;
            this.PrintButton.Location = new System.Drawing.Point(214, 132);
            this.PrintButton.Name = "PrintButton";
            this.PrintButton.Size = new System.Drawing.Size(93, 23);
            this.PrintButton.TabIndex = 2;
            this.PrintButton.Text = "Print";
            this.PrintButton.Click += new System.EventHandler(this.PrintButton_Click);
            // 
            // ReadAndStoreTabs
            // 
            this.ReadAndStoreTabs.Controls.Add(this.ReadTab);
            this.ReadAndStoreTabs.Controls.Add(this.FtpTab);
            this.ReadAndStoreTabs.Controls.Add(this.PrinterTab);
            this.ReadAndStoreTabs.Controls.Add(this.GPSSettingsTab);
            this.ReadAndStoreTabs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ReadAndStoreTabs.Location = new System.Drawing.Point(0, 0);
            this.ReadAndStoreTabs.Name = "ReadAndStoreTabs";
            this.ReadAndStoreTabs.SelectedIndex = 0;
            this.ReadAndStoreTabs.Size = new System.Drawing.Size(318, 187);
            this.ReadAndStoreTabs.TabIndex = 3;
            this.ReadAndStoreTabs.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ReadAndStoreTabs_KeyPress);
            // 
            // ReadTab
            // 
            this.ReadTab.Controls.Add(this.LoadButton);
            this.ReadTab.Controls.Add(this.SaveButton);
            this.ReadTab.Controls.Add(this.UploadButton);
            this.ReadTab.Controls.Add(this.DataListView);
            this.ReadTab.Controls.Add(this.label1);
            this.ReadTab.Controls.Add(this.PrintButton);
            this.ReadTab.Controls.Add(this.TextToStoreTextBox);
            this.ReadTab.Location = new System.Drawing.Point(4, 25);
            this.ReadTab.Name = "ReadTab";
            this.ReadTab.Size = new System.Drawing.Size(310, 158);
            this.ReadTab.Text = "Read";
            // 
            // LoadButton
            // 
            this.LoadButton.Location = new System.Drawing.Point(49, 132);
            this.LoadButton.Name = "LoadButton";
            this.LoadButton.Size = new System.Drawing.Size(40, 23);
            this.LoadButton.TabIndex = 7;
            this.LoadButton.Text = "Load";
            this.LoadButton.Click += new System.EventHandler(this.LoadButton_Click);
            this.LoadButton.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TextToStoreTextBox_KeyPress);
            // 
            // SaveButton
            // 
            this.SaveButton.Enabled = false;
            this.SaveButton.Location = new System.Drawing.Point(3, 132);
            this.SaveButton.Name = "SaveButton";
            this.SaveButton.Size = new System.Drawing.Size(40, 23);
            this.SaveButton.TabIndex = 6;
            this.SaveButton.Text = "Save";
            this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
            this.SaveButton.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TextToStoreTextBox_KeyPress);
            // 
            // UploadButton
            // 
            this.UploadButton.Enabled = false;
            this.UploadButton.Location = new System.Drawing.Point(107, 132);
            this.UploadButton.Name = "UploadButton";
            this.UploadButton.Size = new System.Drawing.Size(101, 23);
            this.UploadButton.TabIndex = 5;
            this.UploadButton.Text = "Upload to FTP";
            this.UploadButton.Click += new System.EventHandler(this.UploadButton_Click);
            this.UploadButton.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TextToStoreTextBox_KeyPress);
            // 
            // DataListView
            // 
            this.DataListView.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.DataListView.Columns.Add(this.RFIDColumn);
            this.DataListView.Columns.Add(this.DateColumn);
            this.DataListView.Columns.Add(this.TimeColumn);
            this.DataListView.Columns.Add(this.PositionColumn);
            this.DataListView.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.DataListView.FullRowSelect = true;
            this.DataListView.Location = new System.Drawing.Point(3, 29);
            this.DataListView.Name = "DataListView";
            this.DataListView.Size = new System.Drawing.Size(304, 97);
            this.DataListView.TabIndex = 4;
            this.DataListView.View = System.Windows.Forms.View.Details;
            this.DataListView.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.DataListView_ItemCheck);
            this.DataListView.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.DataListView_KeyPress);
            // 
            // RFIDColumn
            // 
            this.RFIDColumn.Text = "RFID";
            this.RFIDColumn.Width = 130;
            // 
            // DateColumn
            // 
            this.DateColumn.Text = "Date";
            this.DateColumn.Width = 103;
            // 
            // TimeColumn
            // 
            this.TimeColumn.Text = "Time";
            this.TimeColumn.Width = 73;
            // 
            // PositionColumn
            // 
            this.PositionColumn.Text = "Location";
            this.PositionColumn.Width = 60;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(3, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(130, 20);
            this.label1.Text = "Enter EID number:";
            // 
            // FtpTab
            // 
            this.FtpTab.Controls.Add(this.DestinationDirectoryTextBox);
            this.FtpTab.Controls.Add(this.label6);
            this.FtpTab.Controls.Add(this.PasswordTextBox);
            this.FtpTab.Controls.Add(this.label5);
            this.FtpTab.Controls.Add(this.LoginTextBox);
            this.FtpTab.Controls.Add(this.label4);
            this.FtpTab.Controls.Add(this.ServerPortNumericUpDown);
            this.FtpTab.Controls.Add(this.label3);
            this.FtpTab.Controls.Add(this.ServerAddressTextBox);
            this.FtpTab.Controls.Add(this.label2);
            this.FtpTab.Location = new System.Drawing.Point(4, 25);
            this.FtpTab.Name = "FtpTab";
            this.FtpTab.Size = new System.Drawing.Size(310, 158);
            this.FtpTab.Text = "FTP Settings";
            // 
            // DestinationDirectoryTextBox
            // 
            this.DestinationDirectoryTextBox.Location = new System.Drawing.Point(3, 121);
            this.DestinationDirectoryTextBox.Name = "DestinationDirectoryTextBox";
            this.DestinationDirectoryTextBox.Size = new System.Drawing.Size(304, 23);
            this.DestinationDirectoryTextBox.TabIndex = 13;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(3, 98);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(135, 20);
            this.label6.Text = "Destination directory:";
            // 
            // PasswordTextBox
            // 
            this.PasswordTextBox.Location = new System.Drawing.Point(109, 66);
            this.PasswordTextBox.Name = "PasswordTextBox";
            this.PasswordTextBox.Size = new System.Drawing.Size(198, 23);
            this.PasswordTextBox.TabIndex = 10;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(3, 69);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(100, 20);
            this.label5.Text = "Password:";
            // 
            // LoginTextBox
            // 
            this.LoginTextBox.Location = new System.Drawing.Point(109, 37);
            this.LoginTextBox.Name = "LoginTextBox";
            this.LoginTextBox.Size = new System.Drawing.Size(198, 23);
            this.LoginTextBox.TabIndex = 8;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(3, 40);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(100, 20);
            this.label4.Text = "Login:";
            // 
            // ServerPortNumericUpDown
            // 
            this.ServerPortNumericUpDown.Location = new System.Drawing.Point(256, 8);
            this.ServerPortNumericUpDown.Maximum = new decimal(new int[] {
            32000,
            0,
            0,
            0});
            this.ServerPortNumericUpDown.Name = "ServerPortNumericUpDown";
            this.ServerPortNumericUpDown.Size = new System.Drawing.Size(51, 24);
            this.ServerPortNumericUpDown.TabIndex = 6;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(215, 12);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(35, 20);
            this.label3.Text = "port:";
            // 
            // ServerAddressTextBox
            // 
            this.ServerAddressTextBox.Location = new System.Drawing.Point(109, 8);
            this.ServerAddressTextBox.Name = "ServerAddressTextBox";
            this.ServerAddressTextBox.Size = new System.Drawing.Size(100, 23);
            this.ServerAddressTextBox.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(3, 11);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 20);
            this.label2.Text = "Server address:";
            // 
            // PrinterTab
            // 
            this.PrinterTab.Controls.Add(this.PrinterSerialPortSettings);
            this.PrinterTab.Location = new System.Drawing.Point(4, 25);
            this.PrinterTab.Name = "PrinterTab";
            this.PrinterTab.Size = new System.Drawing.Size(310, 158);
            this.PrinterTab.Text = "Printer Setings";
            // 
            // PrinterSerialPortSettings
            // 
            this.PrinterSerialPortSettings.AutoScroll = true;
            this.PrinterSerialPortSettings.Location = new System.Drawing.Point(0, 1);
            this.PrinterSerialPortSettings.Name = "PrinterSerialPortSettings";
            this.PrinterSerialPortSettings.Size = new System.Drawing.Size(310, 144);
            this.PrinterSerialPortSettings.TabIndex = 0;
            this.PrinterSerialPortSettings.VerticalLayout = false;
            this.PrinterSerialPortSettings.SettingsChanged += new DorsaBex.Windows.Forms.SerialPortSettings.SerialPortSettingsChangedEventHandler(this.SerialPortSettings_SettingsChanged);
            // 
            // GPSSettingsTab
            // 
            this.GPSSettingsTab.AutoScroll = true;
            this.GPSSettingsTab.Controls.Add(this.EnableGPSCheckBox);
            this.GPSSettingsTab.Controls.Add(this.GPSSerialPortSettings);
            this.GPSSettingsTab.Location = new System.Drawing.Point(4, 25);
            this.GPSSettingsTab.Name = "GPSSettingsTab";
            this.GPSSettingsTab.Size = new System.Drawing.Size(310, 158);
            this.GPSSettingsTab.Text = "GPS Settings";
            // 
            // EnableGPSCheckBox
            // 
            this.EnableGPSCheckBox.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.EnableGPSCheckBox.Location = new System.Drawing.Point(0, 140);
            this.EnableGPSCheckBox.Name = "EnableGPSCheckBox";
            this.EnableGPSCheckBox.Size = new System.Drawing.Size(100, 18);
            this.EnableGPSCheckBox.TabIndex = 1;
            this.EnableGPSCheckBox.Text = "Enable GPS";
            this.EnableGPSCheckBox.CheckStateChanged += new System.EventHandler(this.EnableGPSCheckBox_CheckStateChanged);
            // 
            // GPSSerialPortSettings
            // 
            this.GPSSerialPortSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.GPSSerialPortSettings.AutoScroll = true;
            this.GPSSerialPortSettings.Location = new System.Drawing.Point(0, 1);
            this.GPSSerialPortSettings.Name = "GPSSerialPortSettings";
            this.GPSSerialPortSettings.Size = new System.Drawing.Size(309, 142);
            this.GPSSerialPortSettings.TabIndex = 0;
            this.GPSSerialPortSettings.VerticalLayout = false;
            this.GPSSerialPortSettings.SettingsChanged += new DorsaBex.Windows.Forms.SerialPortSettings.SerialPortSettingsChangedEventHandler(this.GPSSerialPortSettings_SettingsChanged);
            // 
            // ReadAndStore
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(318, 187);
            this.Controls.Add(this.ReadAndStoreTabs);
            this.Name = "ReadAndStore";
            this.Text = "Read & Store (v 1.0.5)";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.ReadAndStore_Load);
            this.Closed += new System.EventHandler(this.ReadAndStore_Closed);
            this.ReadAndStoreTabs.ResumeLayout(false);
            this.ReadTab.ResumeLayout(false);
            this.FtpTab.ResumeLayout(false);
            this.PrinterTab.ResumeLayout(false);
            this.GPSSettingsTab.ResumeLayout(false);
            this.ResumeLayout(false);
        }
		#endregion // Private methods
	}
}
