/*
 * Drives the read-and-store form. Typed ids become list rows and records. Pty objects play the GPS
 * receiver and the printer under COM names. Files are picked through dialog steps queued on Modal,
 * and uploads go to a local FTP server. The last test shows that FTP fields, port names and the
 * last folder outlive closing the form.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DorsaBex.IMan.IO;
using DorsaBex.IMan.IO.Ports;
using DorsaBex.IMan.NMEA;
using DorsaBex.Windows.Forms;
using Xunit;

namespace DorsaBex.IMan.Tests
{
    public class ReadAndStoreTests
    {
        static ReadAndStore Start()
        {
            return Ui.Show(new ReadAndStore());
        }

        static void Read(ReadAndStore form, string id)
        {
            // Enter in the text box stores what it holds as a new record.
            TextBox box = Ui.Get<TextBox>(form, "TextToStoreTextBox");
            box.Text = id;
            Ui.Type(box, "\r");
        }

        static ListView List(ReadAndStore form)
        {
            return Ui.Get<ListView>(form, "DataListView");
        }

        /// <summary>
        /// 48° 7' 2.28" N and 11° 31' 0" W. West checks that the direction survives saving and
        /// loading.
        /// </summary>
        static readonly GPSPosition Somewhere = new GPSPosition(48, 7, 2.28, "N", 11, 31, 0, "W");

        [Fact]
        public void ReadNumbersBecomeRowsWithTimeAndWithGpsAPosition()
        {
            Ui.ClearSettings("ReadAndStore");
            using (Pty gps = new Pty().As("COM4"))
            {
                ReadAndStore form = Start();
                Button save = Ui.Get<Button>(form, "SaveButton");
                // Save starts disabled while the list is empty.
                Assert.False(save.Enabled);
                Read(form, "982000123");
                Assert.True(save.Enabled && Ui.Get<Button>(form, "UploadButton").Enabled && Ui.Get<Button>(form, "PrintButton").Enabled);
                ListViewItem row = List(form).Items[0];
                // A row holds the id and the date as dd/MM/yyyy in its first two columns. Without
                // a GPS fix it has only three columns, so no position.
                Assert.Equal(new[] { "982000123", DateTime.Now.ToString("dd/MM/yyyy") }, row.SubItems.Cast<ListViewItem.ListViewSubItem>().Take(2).Select(s => s.Text));
                Assert.Equal(3, row.SubItems.Count);

                Ui.Click(Ui.Get<CheckBox>(form, "EnableGPSCheckBox"));
                // An NMEA GGA sentence. 4807.038,N is 48 degrees and 7.038 minutes, and 0.038
                // minutes is 2.28 seconds, shown as 02". 01131.000,E gives 11° 31' 00" E.
                gps.Write("$GPGGA,123519,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,*47\r\n");
                Assert.True(Ui.Until(() => form.last_position != null));
                // Typing while the list has focus goes into the text box, so ids can be entered
                // from the list.
                Ui.Type(List(form), "A1");
                Assert.Equal("A1", Ui.Get<TextBox>(form, "TextToStoreTextBox").Text);
                Ui.Type(Ui.Get<TextBox>(form, "TextToStoreTextBox"), "\r");
                // Once a position is known, the new row gets it as a fourth column.
                Assert.Equal("48° 07' 02\" N 11° 31' 00\" E", List(form).Items[1].SubItems[3].Text);

                List(form).Items[0].Selected = true;
                // Backspace deletes the selected row and its record. The first press removes
                // 982000123 and leaves only A1.
                Ui.Type(List(form), "\b");
                Assert.Equal("A1", form.records.Single().Id);
                List(form).Items[0].Selected = true;
                Ui.Type(List(form), "\b");
                // Once the last record is gone, Save is disabled again.
                Assert.False(save.Enabled);
                form.Close();
            }
        }

        [Fact]
        public void SaveWritesTheCsvAndLoadReplacesTheRecordsSkippingBadLines()
        {
            Ui.ClearSettings("ReadAndStore");
            // A unique file name keeps runs from reading each other's files.
            string path = Path.Combine(Path.GetTempPath(), "records" + Guid.NewGuid().ToString("N") + ".csv");
            using (Modal modal = new Modal())
            {
                ReadAndStore form = Start();
                form.AddRFIDRecord(new RFIDRecord("A1", new DateTime(2024, 5, 6, 7, 8, 9)));
                form.AddRFIDRecord(new RFIDRecord("B2", new DateTime(2024, 5, 6, 7, 8, 10), Somewhere));
                // The queued step answers the save dialog with this path.
                modal.Steps.Enqueue(d => Ui.ChooseFile(d, path));
                Ui.Click(Ui.Get<Button>(form, "SaveButton"));
                string[] lines = File.ReadAllLines(path);
                // There are four lines: the format comment first, then the records from the third
                // line on. A record without a position ends in a comma after the time.
                Assert.Equal(4, lines.Length);
                Assert.StartsWith("# File format:", lines[0]);
                Assert.Equal("\"A1\",\"06/05/2024 07:08:09\",", lines[2]);
                // The position fields follow the time, unquoted except for the direction letters.
                // 2.28 is joined under the current culture, as the form writes it.
                Assert.Equal("\"B2\",\"06/05/2024 07:08:10\",48,7," + 2.28 + ",\"N\",11,31,0,\"W\",", lines[3]);

                // Two bad lines: one with a date that does not parse and one with a single
                // position field. Load must skip both.
                File.AppendAllText(path, "\"C3\",\"not a date\",\n\"D4\",\"06/05/2024 07:08:11\",1,\n");
                // A record added before loading must be gone afterwards, because Load replaces the
                // records.
                form.AddRFIDRecord(new RFIDRecord("gone", DateTime.Now));
                modal.Steps.Enqueue(d => Ui.ChooseFile(d, path));
                Ui.Click(Ui.Get<Button>(form, "LoadButton"));
                Assert.Equal(new[] { "A1", "B2" }, form.records.Select(r => r.Id));
                Assert.Null(form.records[0].Location);
                Assert.Equal(Somewhere.ToString(), form.records[1].Location.ToString());
                // The direction reads back as West.
                Assert.Equal(Angle.Directions.West, form.records[1].Location.Longitude.Direction);
                Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 10), form.records[1].Time);
                // The list shows only the loaded records.
                Assert.Equal(2, List(form).Items.Count);
                form.Close();
            }
            File.Delete(path);
        }

        [Fact]
        public void PrintSendsTheReportToThePrinter()
        {
            Ui.ClearSettings("ReadAndStore");
            using (Pty printer = new Pty().As("COM3"))
            {
                ReadAndStore form = Start();
                form.AddRFIDRecord(new RFIDRecord("A1", new DateTime(2024, 5, 6, 7, 8, 9)));
                form.AddRFIDRecord(new RFIDRecord("B2", new DateTime(2024, 5, 6, 7, 8, 10), Somewhere));
                printer.Read();
                Ui.Click(Ui.Get<Button>(form, "PrintButton"));
                string report = printer.ReadText().TrimStart('\x18');
                // Each report line is padded to 32 columns. Dates print as dd-MM-yyyy here, and
                // the degree sign arrives at the printer as '?'.
                Assert.Equal("********* Report start *********\n      Total records:  2\r\n********************************\n" +
                    "\r\nA1                              \r\n06-05-2024 07:08:09             \r\n" +
                    "\r\nB2                              \r\n06-05-2024 07:08:10             \r\n" + string.Format("{0,-32}", Somewhere).Replace('°', '?') +
                    "\r\n********** Report end **********\n\r\n\r\n\r\n\r\n\r\n", report);
                form.Close();
            }
        }

        [Fact]
        public void PrintCancelledOnAMissingPrinterWritesNothingAndGoesOn()
        {
            Ui.ClearSettings("ReadAndStore");
            Environment.SetEnvironmentVariable("COM3", null);
            // Cancel is the answer to the box shown when the printer port cannot be opened.
            using (Modal modal = new Modal { Answer = DialogResult.Cancel })
            {
                ReadAndStore form = Start();
                form.AddRFIDRecord(new RFIDRecord("A1", DateTime.Now));
                Ui.Click(Ui.Get<Button>(form, "PrintButton"));
                Assert.StartsWith("Could not connect to printer on port COM3: ", modal.Messages.Single());
                // After the cancel the printer port stays closed.
                Assert.False(form.printer.IsOpen);
                form.Close();
            }
        }

        [Fact]
        public void PrintRetriedOnceThePrinterIsTherePrintsTheReportOnce()
        {
            Ui.ClearSettings("ReadAndStore");
            using (Pty printer = new Pty())
            using (Modal modal = new Modal())
            {
                modal.RetryWhenPlugged(printer, "COM3");
                ReadAndStore form = Start();
                form.AddRFIDRecord(new RFIDRecord("A1", DateTime.Now));
                Ui.Bounded(() => Ui.Click(Ui.Get<Button>(form, "PrintButton")));
                string report = printer.ReadText();
                Assert.Single(modal.Messages);
                // "Report start" occurs only once, so trying again with the printer present must
                // not print the report twice.
                Assert.Equal(report.IndexOf("Report start"), report.LastIndexOf("Report start"));
                // The report ends with its footer and five CR LF pairs.
                Assert.EndsWith("********** Report end **********\n\r\n\r\n\r\n\r\n\r\n", report);
                form.Close();
            }
        }

        [Fact]
        public void EnableGpsRetriedOnceTheReceiverIsThereGivesTheNextRecordItsPosition()
        {
            Ui.ClearSettings("ReadAndStore");
            using (Pty gps = new Pty())
            using (Modal modal = new Modal())
            {
                modal.RetryWhenPlugged(gps, "COM4");
                ReadAndStore form = Start();
                CheckBox enable = Ui.Get<CheckBox>(form, "EnableGPSCheckBox");
                Ui.Bounded(() => Ui.Click(enable));
                Assert.Single(modal.Messages);
                // After the retry the box is checked and the form is listening.
                Assert.True(enable.Checked && form.IsListening());
                gps.Write("$GPGGA,123519,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,*47\r\n");
                Assert.True(Ui.Until(() => form.last_position != null));
                Read(form, "A1");
                // The record read after the fix carries its position.
                Assert.Equal("48° 07' 02\" N 11° 31' 00\" E", form.records.Single().Location.ToString());
                form.Close();
            }
        }

        [Fact]
        public void UploadSendsTheRecordsToTheFtpFolderAndReportsErrors()
        {
            Ui.ClearSettings("ReadAndStore");
            using (FtpServer server = new FtpServer())
            using (Modal modal = new Modal())
            {
                Directory.CreateDirectory(Path.Combine(server.Folder, "IMAN"));
                ReadAndStore form = Start();
                form.AddRFIDRecord(new RFIDRecord("A1", new DateTime(2024, 5, 6, 7, 8, 9)));
                // The first sends use a wrong password. The folder /IMAN was created under the
                // server's folder.
                form.ServerAddressTextBox.Text = "127.0.0.1";
                Ui.Get<NumericUpDown>(form, "ServerPortNumericUpDown").Value = server.Port;
                form.LoginTextBox.Text = "iman";
                form.PasswordTextBox.Text = "wrong";
                form.DestinationDirectoryTextBox.Text = "/IMAN";

                Func<FTPSendDialog, ProgressBar> progress = d => Ui.Get<ProgressBar>(d, "ConnectionProgressBar");
                // Runs when the upload dialog opens. Each send gives one outcome, in order: an
                // empty file name, the wrong password, a missing folder (with progress back at 0),
                // then success with progress at 4.
                modal.Then<FTPSendDialog>(d =>
                {
                    Ui.Get<TextBox>(d, "FTPFilenameTextBox").Text = "";
                    Ui.Click(Ui.Get<Button>(d, "SendButton"));
                    Ui.Get<TextBox>(d, "FTPFilenameTextBox").Text = "up.csv";
                    Ui.Click(Ui.Get<Button>(d, "SendButton"));
                    // Changing the form's fields between sends changes the login and folder the
                    // next send uses.
                    form.PasswordTextBox.Text = "secret";
                    form.DestinationDirectoryTextBox.Text = "/missing";
                    Ui.Click(Ui.Get<Button>(d, "SendButton"));
                    Assert.Equal(0, progress(d).Value);
                    form.DestinationDirectoryTextBox.Text = "/IMAN";
                    Ui.Click(Ui.Get<Button>(d, "SendButton"));
                    Assert.Equal(4, progress(d).Value);
                });
                Ui.Click(Ui.Get<Button>(form, "UploadButton"));
                // The queued dialog step has run.
                Assert.Empty(modal.Steps);
                Assert.Equal(new[] { "You must specify filename to upload", "Login or password is incorrect",
                    "Cannot change remote directory.\nCheck if it exists.", "File uploaded" }, modal.Messages);
                // The uploaded file holds the same CSV that Save writes, with A1 on its third
                // line.
                Assert.Equal("\"A1\",\"06/05/2024 07:08:09\",", File.ReadAllLines(Path.Combine(server.Folder, "IMAN", "up.csv"))[2]);
                // No copy named up.csv is left in the working folder.
                Assert.False(File.Exists("up.csv"));
                form.Close();
            }
        }

        [Fact]
        public void AppliedSettingsReopenTheirPortsAndAFailedGpsPortClearsEnableGps()
        {
            Ui.ClearSettings("ReadAndStore");
            Environment.SetEnvironmentVariable("COM4", null);
            using (Pty printer = new Pty().As("COM3"))
            using (Pty gps = new Pty().As("COM7"))
            using (Modal modal = new Modal { Answer = DialogResult.Cancel })
            {
                ReadAndStore form = Start();
                // The printer port opened at start. Applying a new baud rate must close this port
                // object and open another one.
                SerialPort old_printer = form.printer.Port;
                Assert.True(old_printer.IsOpen);
                SerialPortSettings printer_settings = Ui.Get<SerialPortSettings>(form, "PrinterSerialPortSettings");
                Ui.Get<ComboBox>(printer_settings, "BaudRateComboBox").Text = "19200";
                Ui.Click(Ui.Get<Button>(printer_settings, "ApplyButton"));
                Assert.False(old_printer.IsOpen);
                Assert.True(form.printer.Port.IsOpen);
                Assert.Equal(19200, form.printer.Port.BaudRate);

                CheckBox enable = Ui.Get<CheckBox>(form, "EnableGPSCheckBox");
                Ui.Click(enable);
                Assert.False(enable.Checked);
                // COM4 was cleared from the environment, so enabling GPS fails, gives one message
                // and leaves the box unchecked.
                Assert.StartsWith("Could not connect to GPS receiver on port COM4: ", modal.Messages.Single());

                SerialPortSettings gps_settings = Ui.Get<SerialPortSettings>(form, "GPSSerialPortSettings");
                // Moving GPS to COM7, where a Pty is set, lets enabling succeed.
                Ui.Get<ComboBox>(gps_settings, "PortNameComboBox").Text = "COM7";
                Ui.Click(Ui.Get<Button>(gps_settings, "ApplyButton"));
                Ui.Click(enable);
                Assert.True(enable.Checked && form.IsListening());
                Ui.Get<ComboBox>(gps_settings, "BaudRateComboBox").Text = "4800";
                // Changing the baud rate while listening reopens the GPS port at 4800 and keeps
                // listening.
                Ui.Click(Ui.Get<Button>(gps_settings, "ApplyButton"));
                Assert.True(form.IsListening());
                Assert.Equal(4800, Ui.Get<SerialPort>(form, "gps_port").BaudRate);
                form.Close();
            }
        }

        [Fact]
        public void ClosingKeepsFtpSettingsPortsAndTheLastFolder()
        {
            Ui.ClearSettings("ReadAndStore");
            // GetTempPath ends with a separator and the stored folder has none, so it is trimmed
            // to compare.
            string folder = Path.GetTempPath().TrimEnd('/');
            using (Modal modal = new Modal())
            {
                ReadAndStore form = Start();
                form.ServerAddressTextBox.Text = "127.0.0.1";
                Ui.Get<NumericUpDown>(form, "ServerPortNumericUpDown").Value = 2121;
                form.LoginTextBox.Text = "iman";
                form.PasswordTextBox.Text = "secret";
                form.DestinationDirectoryTextBox.Text = "/up";
                SerialPortSettings gps_settings = Ui.Get<SerialPortSettings>(form, "GPSSerialPortSettings");
                Ui.Get<ComboBox>(gps_settings, "PortNameComboBox").Text = "COM6";
                // Apply takes the new port names.
                Ui.Click(Ui.Get<Button>(gps_settings, "ApplyButton"));
                SerialPortSettings printer_settings = Ui.Get<SerialPortSettings>(form, "PrinterSerialPortSettings");
                Ui.Get<ComboBox>(printer_settings, "PortNameComboBox").Text = "COM5";
                Ui.Click(Ui.Get<Button>(printer_settings, "ApplyButton"));
                form.AddRFIDRecord(new RFIDRecord("A1", DateTime.Now));
                string path = Path.Combine(folder, "kept" + Guid.NewGuid().ToString("N") + ".csv");
                modal.Steps.Enqueue(d => Ui.ChooseFile(d, path));
                // Saving makes the temp folder the last folder used.
                Ui.Click(Ui.Get<Button>(form, "SaveButton"));
                File.Delete(path);
                form.Close();

                form = Start();
                Assert.Equal(new object[] { "127.0.0.1", 2121m, "iman", "secret", "/up" }, new object[] { form.ServerAddressTextBox.Text,
                    Ui.Get<NumericUpDown>(form, "ServerPortNumericUpDown").Value, form.LoginTextBox.Text, form.PasswordTextBox.Text, form.DestinationDirectoryTextBox.Text });
                // Port names come back with a colon after them.
                Assert.Equal("COM6:", Ui.Get<SerialPortSettings>(form, "GPSSerialPortSettings").Port.PortName);
                Assert.Equal("COM5:", form.printer.Port.PortName);
                Assert.Equal(folder, Ui.Get<string>(form, "last_directory"));
                form.Close();
            }
        }
    }
}
