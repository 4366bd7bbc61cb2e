/*
 * A form for entering barcode data and sending it to a serial barcode printer, with a second tab
 * for editing the serial port. The constructor loads the saved barcode choices and port settings
 * and hooks an orientation detector. The detector's handlers set fixed landscape or portrait
 * positions for every control. Printing opens the port, offering a retry on failure, then sends
 * the height, width and caption settings before the barcode itself. Changing the port settings
 * closes the old port and opens the new one, and closing the form saves the settings and then
 * closes the port.
 */
#define TRACE

using System;
using System.Drawing;
using System.Windows.Forms;

using DorsaBex.IMan.IO;
using static DorsaBex.IMan.CEAPI;
using DorsaBex.IMan.IO.Ports;

namespace DorsaBex.IMan
{
    /// <summary>
    /// Holds one SerialPrinter for the form's lifetime. Only the port object inside it is replaced,
    /// when the settings tab reports a change.
    /// </summary>
    public class BarcodePrinter : System.Windows.Forms.Form
    {
		/// <summary>
		/// Static, so each new form replaces the detector of the one before.
		/// </summary>
		private static OrientationDetector orientation_detector;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TabControl BarcodePrinterTabs;
		private System.Windows.Forms.TabPage BarcodeTab;
		private System.Windows.Forms.TabPage PrinterSettingsTab;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.NumericUpDown BarcodeHeightNumericUpDown;
		private System.Windows.Forms.Button PrintBarcodeButton;
		private System.Windows.Forms.TextBox BarcodeDataTextBox;
		private System.Windows.Forms.NumericUpDown BarcodeWidthNumericUpDown;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox TypeComboBox;
		private System.Windows.Forms.ComboBox CaptionComboBox;
		private System.Windows.Forms.Label label5;
		/// <summary>
		/// Edits a SerialPort object. Its SettingsChanged event is what moves a port into the
		/// printer, in SerialPrinterPortSettings_SettingsChanged.
		/// </summary>
		private DorsaBex.Windows.Forms.SerialPortSettings SerialPrinterPortSettings;

		public BarcodePrinter()
        {
            InitializeComponent();

            // Runs after InitializeComponent, so stored values replace the designer defaults. The
            // keys and defaults here match the ones SaveConfiguration writes.
            TypeComboBox.SelectedItem = confiuration.Get("barcode_type", "UPC-A");
            // NumericUpDown throws when given a value outside its range, so stored height must
            // stay within 1..150 and width within 2..4.
            BarcodeHeightNumericUpDown.Value = confiuration.Get("barcode_height", 100);
            BarcodeWidthNumericUpDown.Value = confiuration.Get("barcode_width", 3);
            CaptionComboBox.SelectedItem = confiuration.Get("barcode_caption_location", "None");

			// COM3 at 9600 baud are set first. The stored settings under the "printer_" prefix are
			// then read into the same port. SaveConfiguration writes the printer's port under that
			// same prefix.
			SerialPort sp = new SerialPort();

			sp.PortName = "COM3";
			sp.BaudRate = 9600;
			sp.ReadConfiguration(confiuration, "printer_");

			SerialPrinterPortSettings.Port = sp;

			// Both handlers rebuild the layout for an orientation. Neither handler uses its
			// orientation arguments.
			orientation_detector = new OrientationDetector(this);
			orientation_detector.OrientationChangedToHorizontal += new OrientationDetector.OrientationChangedHandler(orientation_detector_OrientationChangedToHorizontal);
			orientation_detector.OrientationChangedToVertical += new OrientationDetector.OrientationChangedHandler(orientation_detector_OrientationChangedToVertical);

			// Applies the layout for the orientation the form opens in, since the designer layout
			// is landscape.
			orientation_detector.Check();
        }

		/// <summary>
		/// Restores the landscape coordinates, which are identical to those in InitializeComponent.
		/// </summary>
		void orientation_detector_OrientationChangedToHorizontal(object sender, CEAPI.ScreenOrientation previous_orientation, CEAPI.ScreenOrientation current_orientation)
		{
			this.SuspendLayout();
			// Leaving and re-entering Maximized makes the form fit the turned screen; setting
			// Maximized alone while already maximized changes nothing.
			WindowState = FormWindowState.Normal;
			WindowState = FormWindowState.Maximized;

			// The settings control lays out its own children, so it is only told which orientation
			// to use.
			SerialPrinterPortSettings.VerticalLayout = false;

			// Landscape sizes match the designer layout. Each tab page is the tab control less 8
			// wide and 29 high (318x187 gives 310x158), left by the page offset of 4,25.
			BarcodePrinterTabs.Location = new System.Drawing.Point(0, 0);
			BarcodePrinterTabs.Size = new System.Drawing.Size(318, 187);
			BarcodeTab.Location = new System.Drawing.Point(4, 25);
			BarcodeTab.Size = new System.Drawing.Size(310, 158);
			label5.Location = new System.Drawing.Point(3, 33);
			label5.Size = new System.Drawing.Size(89, 23);
			label4.Location = new System.Drawing.Point(4, 123);
			label4.Size = new System.Drawing.Size(107, 23);
			TypeComboBox.Location = new System.Drawing.Point(99, 33);
			TypeComboBox.Size = new System.Drawing.Size(208, 23);
			CaptionComboBox.Location = new System.Drawing.Point(117, 123);
			CaptionComboBox.Size = new System.Drawing.Size(190, 23);
			BarcodeWidthNumericUpDown.Location = new System.Drawing.Point(117, 92);
			BarcodeWidthNumericUpDown.Size = new System.Drawing.Size(124, 24);
			label3.Location = new System.Drawing.Point(4, 92);
			label3.Size = new System.Drawing.Size(89, 24);
			label2.Location = new System.Drawing.Point(4, 62);
			label2.Size = new System.Drawing.Size(89, 24);
			BarcodeHeightNumericUpDown.Location = new System.Drawing.Point(117, 62);
			BarcodeHeightNumericUpDown.Size = new System.Drawing.Size(124, 24);
			PrintBarcodeButton.Location = new System.Drawing.Point(247, 61);
			PrintBarcodeButton.Size = new System.Drawing.Size(60, 55);
			BarcodeDataTextBox.Location = new System.Drawing.Point(99, 3);
			BarcodeDataTextBox.Size = new System.Drawing.Size(208, 23);
			label1.Location = new System.Drawing.Point(3, 3);
			label1.Size = new System.Drawing.Size(90, 23);
			PrinterSettingsTab.Location = new System.Drawing.Point(4, 25);
			PrinterSettingsTab.Size = new System.Drawing.Size(310, 158);
			SerialPrinterPortSettings.Location = new System.Drawing.Point(0, 0);
			SerialPrinterPortSettings.Size = new System.Drawing.Size(310, 158);

			this.ResumeLayout();
			this.Invalidate();
		}

		/// <summary>
		/// Portrait layout: labels sit above or beside full-width inputs in a narrower, taller
		/// page.
		/// </summary>
		void orientation_detector_OrientationChangedToVertical(object sender, CEAPI.ScreenOrientation previous_orientation, CEAPI.ScreenOrientation current_orientation)
		{
			this.SuspendLayout();
			WindowState = FormWindowState.Normal;
			WindowState = FormWindowState.Maximized;

			SerialPrinterPortSettings.VerticalLayout = true;

			// Portrait uses the same margins: 238x269 tabs give 230x240 pages.
			BarcodePrinterTabs.Location = new System.Drawing.Point(0, 0);
			BarcodePrinterTabs.Size = new System.Drawing.Size(238, 269);
			BarcodeTab.Location = new System.Drawing.Point(4, 25);
			BarcodeTab.Size = new System.Drawing.Size(230, 240);
			label5.Location = new System.Drawing.Point(3, 55);
			label5.Size = new System.Drawing.Size(89, 23);
			label4.Location = new System.Drawing.Point(4, 171);
			label4.Size = new System.Drawing.Size(107, 23);
			// The type box moves below its label and spans 4..227, leaving a 3-pixel right margin
			// in the 230-wide page.
			TypeComboBox.Location = new System.Drawing.Point(4, 79);
			TypeComboBox.Size = new System.Drawing.Size(223, 23);
			CaptionComboBox.Location = new System.Drawing.Point(117, 171);
			CaptionComboBox.Size = new System.Drawing.Size(110, 23);
			BarcodeWidthNumericUpDown.Location = new System.Drawing.Point(99, 139);
			BarcodeWidthNumericUpDown.Size = new System.Drawing.Size(128, 24);
			label3.Location = new System.Drawing.Point(4, 138);
			label3.Size = new System.Drawing.Size(89, 24);
			label2.Location = new System.Drawing.Point(4, 108);
			label2.Size = new System.Drawing.Size(89, 24);
			BarcodeHeightNumericUpDown.Location = new System.Drawing.Point(99, 108);
			BarcodeHeightNumericUpDown.Size = new System.Drawing.Size(128, 24);
			// The Print button becomes a full-width strip from y=200 to 237, inside the 240-high
			// page.
			PrintBarcodeButton.Location = new System.Drawing.Point(4, 200);
			PrintBarcodeButton.Size = new System.Drawing.Size(223, 37);
			BarcodeDataTextBox.Location = new System.Drawing.Point(4, 29);
			BarcodeDataTextBox.Size = new System.Drawing.Size(223, 23);
			label1.Location = new System.Drawing.Point(3, 3);
			label1.Size = new System.Drawing.Size(90, 23);
			PrinterSettingsTab.Location = new System.Drawing.Point(4, 25);
			PrinterSettingsTab.Size = new System.Drawing.Size(230, 240);
			SerialPrinterPortSettings.Location = new System.Drawing.Point(0, 0);
			SerialPrinterPortSettings.Size = new System.Drawing.Size(230, 240);

			this.ResumeLayout();
			this.Invalidate();
		}

		/// <summary>
		/// Called from PrinterController_Closed. The null check skips the port settings when no
		/// port has been moved into the printer yet.
		/// </summary>
		public void SaveConfiguration()
		{
			if (printer.Port != null)
			{
				printer.Port.WriteConfiguration(confiuration, "printer_");
			}

			// Saved values are what the constructor reads back on the next run.
			confiuration.Set("barcode_type", (string)TypeComboBox.SelectedItem);
			confiuration.Set("barcode_height", (int)BarcodeHeightNumericUpDown.Value);
			confiuration.Set("barcode_width", (int)BarcodeWidthNumericUpDown.Value);
			confiuration.Set("barcode_caption_location", (string)CaptionComboBox.SelectedItem);
		}

		/// <summary>
		/// Static, so every instance of the form reads and writes the same "BarcodePrinter" store.
		/// </summary>
		private static ConfigurationManager confiuration = new ConfigurationManager("BarcodePrinter");
		/// <summary>
		/// The printer's Port is assigned only in SerialPrinterPortSettings_SettingsChanged.
		/// </summary>
		private SerialPrinter printer = new SerialPrinter();

		private void PrintBarcodeButton_Click(object sender, EventArgs e)
		{
			// Starts at OK, so only the catch block can make the loop repeat.
			DialogResult dialogResult = DialogResult.OK;

			// Repeats only while the user picks Retry. A successful open sets OK, so the loop
			// ends. Cancel is the default button, so pressing Enter on the dialog gives up.
			do
			{
				try
				{
					printer.Open();
					// Stops the static canceling thread that the settings handler started, before
					// this print sends anything.
					SerialPrinter.StopCancelingThread();
					dialogResult = DialogResult.OK;
				}
				catch (SerialPortException exception)
				{
					// The dialog names the port and shows the exception text. Its answer decides
					// whether the loop tries again.
					dialogResult = MessageBox.Show("Could not connect to printer port " + printer.Port.PortName + " " + exception.Message, "Connection Error",
						MessageBoxButtons.RetryCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
				}
			}
			while (dialogResult == DialogResult.Retry);

			// Past this point the port opened successfully, because the result is OK.
			if (dialogResult == DialogResult.Cancel) return;

			// Maps the combo box text, such as "Code 128B", to the printer's barcode type enum.
			SerialPrinter.BarcodeType type = SerialPrinter.StringToBarcodeType((string)TypeComboBox.SelectedItem);

			// The designer ranges keep both values within a byte.
			printer.SetBarcodeHeight((byte)BarcodeHeightNumericUpDown.Value);
			printer.SetBarcodeWidth((byte)BarcodeWidthNumericUpDown.Value);

			// Arguments are (top, bottom). Any other caption text sends nothing, and the printer
			// keeps its previous caption setting.
			switch (((string)CaptionComboBox.SelectedItem))
			{
				case "None":
					printer.SetBarcodeAutoText(false, false);
					break;
				case "Bottom":
					printer.SetBarcodeAutoText(false, true);
					break;
				case "Top":
					printer.SetBarcodeAutoText(true, false);
					break;
				case "Both":
					printer.SetBarcodeAutoText(true, true);
					break;
			}

			try
			{
				// The data is checked here as well as during typing. A SerialPrinterException
				// carries the printer's message about bad data.
				printer.WriteBarcode(type, BarcodeDataTextBox.Text);
				// Cleared only after a successful write; a rejected value stays in the box to be
				// corrected.
				BarcodeDataTextBox.Text = "";
			}
			catch (SerialPrinterException fe)
			{
				MessageBox.Show(fe.Message, "Format error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
			}
		}

		/// <summary>
		/// An open printer is asked to cancel its print and is then closed, before the new port
		/// object replaces the old one.
		/// </summary>
		private void SerialPrinterPortSettings_SettingsChanged(object sender, EventArgs args)
		{
			// The old port is canceled and closed before it is replaced by the new settings.
			SerialPrinter.StopCancelingThread();

			if (printer.IsOpen)
			{
				printer.CancelPrint();
				printer.Close();
			}

			printer.Port = SerialPrinterPortSettings.Port;

			try
			{
				printer.Open();
				// The canceling thread starts only after a successful open. The print path stops
				// it again.
				SerialPrinter.StartCancelingThread(printer);
			}
			catch (SerialPortException)
			{
				// A failed open is silent here; the next print attempt shows the error and offers
				// a retry.
				return;
			}
		}

		/// <summary>
		/// Runs once, when the form has closed.
		/// </summary>
		private void PrinterController_Closed(object sender, EventArgs e)
		{
			// Order: thread stopped, settings saved while printer.Port is still set, then the port
			// closed.
			SerialPrinter.StopCancelingThread();
			SaveConfiguration();

			printer.Close();
		}

		/// <summary>
		/// Shared by every control on the barcode tab. Enter prints from any of them, and letters
		/// or digits typed on another control are appended to the data box.
		/// </summary>
		private void BarcodeDataTextBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (char.IsLetterOrDigit(e.KeyChar))
			{
				// Checks the text as it will be with this key added. It only warns; the key is not
				// marked handled.
				string message = SerialPrinter.ValidateBarcodeData(SerialPrinter.StringToBarcodeType((string)TypeComboBox.SelectedItem), BarcodeDataTextBox.Text + e.KeyChar, false);
				if (message != null) MessageBox.Show(message, "Format error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
			}

			// Enter ('\r') from any barcode-tab control prints. The KeyPressEventArgs is passed in
			// as the click's EventArgs.
			if (e.KeyChar == '\r')
			{
				PrintBarcodeButton_Click(sender, e);
			}
			else
			{
				// The TextBox inserts its own keystrokes, so only keys aimed at other controls are
				// appended here. For example, typing "7" on the Print button adds "7" to the end
				// of the data.
				if (sender != BarcodeDataTextBox)
				{
					if (char.IsLetterOrDigit(e.KeyChar))
					{
						BarcodeDataTextBox.Text += e.KeyChar;
					}
				}
			}
		}

		/// <summary>
		/// Disposes the designer container when there is one, then lets the base Form dispose its
		/// controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the designer layout, which is landscape. All five input controls on the barcode
		/// tab send KeyPress to BarcodeDataTextBox_KeyPress. Width is limited to 2..4. Height is
		/// limited to 1..150 in steps of 5. The form opens maximized, and its Closed event runs the
		/// save-and-close handler.
		/// </summary>
		private void InitializeComponent()
		{
			this.BarcodePrinterTabs = new System.Windows.Forms.TabControl();
			this.BarcodeTab = new System.Windows.Forms.TabPage();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.TypeComboBox = new System.Windows.Forms.ComboBox();
			this.CaptionComboBox = new System.Windows.Forms.ComboBox();
			this.BarcodeWidthNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.BarcodeHeightNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.PrintBarcodeButton = new System.Windows.Forms.Button();
			this.BarcodeDataTextBox = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.PrinterSettingsTab = new System.Windows.Forms.TabPage();
			this.SerialPrinterPortSettings = new DorsaBex.Windows.Forms.SerialPortSettings();
			this.BarcodePrinterTabs.SuspendLayout();
			this.BarcodeTab.SuspendLayout();
			this.PrinterSettingsTab.SuspendLayout();
			this.SuspendLayout();
			// 
			// BarcodePrinterTabs
			// 
			this.BarcodePrinterTabs.Controls.Add(this.BarcodeTab);
			this.BarcodePrinterTabs.Controls.Add(this.PrinterSettingsTab);
			this.BarcodePrinterTabs.Dock = System.Windows.Forms.DockStyle.Fill;
			this.BarcodePrinterTabs.Location = new System.Drawing.Point(0, 0);
			this.BarcodePrinterTabs.Name = "BarcodePrinterTabs";
			this.BarcodePrinterTabs.SelectedIndex = 0;
			this.BarcodePrinterTabs.Size = new System.Drawing.Size(318, 187);
			this.BarcodePrinterTabs.TabIndex = 0;
			// 
			// BarcodeTab
			// 
			this.BarcodeTab.Controls.Add(this.label5);
			this.BarcodeTab.Controls.Add(this.label4);
			this.BarcodeTab.Controls.Add(this.TypeComboBox);
			this.BarcodeTab.Controls.Add(this.CaptionComboBox);
			this.BarcodeTab.Controls.Add(this.BarcodeWidthNumericUpDown);
			this.BarcodeTab.Controls.Add(this.label3);
			this.BarcodeTab.Controls.Add(this.label2);
			this.BarcodeTab.Controls.Add(this.BarcodeHeightNumericUpDown);
			this.BarcodeTab.Controls.Add(this.PrintBarcodeButton);
			this.BarcodeTab.Controls.Add(this.BarcodeDataTextBox);
			this.BarcodeTab.Controls.Add(this.label1);
			this.BarcodeTab.Location = new System.Drawing.Point(4, 25);
			this.BarcodeTab.Name = "BarcodeTab";
			this.BarcodeTab.Size = new System.Drawing.Size(310, 158);
			this.BarcodeTab.Text = "Barcode";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(3, 33);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(89, 23);
			this.label5.Text = "Type:";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(4, 123);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(107, 23);
			this.label4.Text = "Caption location:";
			// 
			// TypeComboBox
			// 
			this.TypeComboBox.Items.Add("UPC-A");
			this.TypeComboBox.Items.Add("UPC-B");
			this.TypeComboBox.Items.Add("EAN-13");
			this.TypeComboBox.Items.Add("EAN-8");
			this.TypeComboBox.Items.Add("Code 39");
			this.TypeComboBox.Items.Add("Interleaved 2 of 5");
			this.TypeComboBox.Items.Add("Code 128A");
			this.TypeComboBox.Items.Add("Code 128B");
			this.TypeComboBox.Items.Add("Code 128C");
			this.TypeComboBox.Items.Add("Code 93");
			this.TypeComboBox.Location = new System.Drawing.Point(99, 33);
			this.TypeComboBox.Name = "TypeComboBox";
			this.TypeComboBox.Size = new System.Drawing.Size(208, 23);
			this.TypeComboBox.TabIndex = 9;
			this.TypeComboBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.BarcodeDataTextBox_KeyPress);
			// 
			// CaptionComboBox
			// 
			this.CaptionComboBox.Items.Add("None");
			this.CaptionComboBox.Items.Add("Bottom");
			this.CaptionComboBox.Items.Add("Top");
			this.CaptionComboBox.Items.Add("Both");
			this.CaptionComboBox.Location = new System.Drawing.Point(117, 123);
			this.CaptionComboBox.Name = "CaptionComboBox";
			this.CaptionComboBox.Size = new System.Drawing.Size(190, 23);
			this.CaptionComboBox.TabIndex = 8;
			this.CaptionComboBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.BarcodeDataTextBox_KeyPress);
			// 
			// BarcodeWidthNumericUpDown
			// 
			this.BarcodeWidthNumericUpDown.Location = new System.Drawing.Point(117, 92);
			this.BarcodeWidthNumericUpDown.Maximum = new decimal(new int[] {
            4,
            0,
            0,
            0});
			this.BarcodeWidthNumericUpDown.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            0});
			this.BarcodeWidthNumericUpDown.Name = "BarcodeWidthNumericUpDown";
			this.BarcodeWidthNumericUpDown.Size = new System.Drawing.Size(124, 24);
			this.BarcodeWidthNumericUpDown.TabIndex = 7;
			this.BarcodeWidthNumericUpDown.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
			this.BarcodeWidthNumericUpDown.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.BarcodeDataTextBox_KeyPress);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(4, 92);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(89, 24);
			this.label3.Text = "Width:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(4, 62);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(89, 24);
			this.label2.Text = "Height:";
			// 
			// BarcodeHeightNumericUpDown
			// 
			this.BarcodeHeightNumericUpDown.Increment = new decimal(new int[] {
            5,
            0,
            0,
            0});
			this.BarcodeHeightNumericUpDown.Location = new System.Drawing.Point(117, 62);
			this.BarcodeHeightNumericUpDown.Maximum = new decimal(new int[] {
            150,
            0,
            0,
            0});
			this.BarcodeHeightNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.BarcodeHeightNumericUpDown.Name = "BarcodeHeightNumericUpDown";
			this.BarcodeHeightNumericUpDown.Size = new System.Drawing.Size(124, 24);
			this.BarcodeHeightNumericUpDown.TabIndex = 3;
			this.BarcodeHeightNumericUpDown.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
			this.BarcodeHeightNumericUpDown.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.BarcodeDataTextBox_KeyPress);
			// 
			// PrintBarcodeButton
			// 
			this.PrintBarcodeButton.Location = new System.Drawing.Point(247, 61);
			this.PrintBarcodeButton.Name = "PrintBarcodeButton";
			this.PrintBarcodeButton.Size = new System.Drawing.Size(60, 55);
			this.PrintBarcodeButton.TabIndex = 2;
			this.PrintBarcodeButton.Text = "Print";
			this.PrintBarcodeButton.Click += new System.EventHandler(this.PrintBarcodeButton_Click);
			this.PrintBarcodeButton.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.BarcodeDataTextBox_KeyPress);
			// 
			// BarcodeDataTextBox
			// 
			this.BarcodeDataTextBox.Location = new System.Drawing.Point(99, 3);
			this.BarcodeDataTextBox.Name = "BarcodeDataTextBox";
			this.BarcodeDataTextBox.Size = new System.Drawing.Size(208, 23);
			this.BarcodeDataTextBox.TabIndex = 1;
			this.BarcodeDataTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.BarcodeDataTextBox_KeyPress);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(3, 3);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(90, 23);
			this.label1.Text = "Barcode data:";
			// 
			// PrinterSettingsTab
			// 
			this.PrinterSettingsTab.AutoScroll = true;
			this.PrinterSettingsTab.Controls.Add(this.SerialPrinterPortSettings);
			this.PrinterSettingsTab.Location = new System.Drawing.Point(4, 25);
			this.PrinterSettingsTab.Name = "PrinterSettingsTab";
			this.PrinterSettingsTab.Size = new System.Drawing.Size(310, 158);
			this.PrinterSettingsTab.Text = "Printer Settings";
			// 
			// SerialPrinterPortSettings
			// 
			this.SerialPrinterPortSettings.AutoScroll = true;
			this.SerialPrinterPortSettings.Dock = System.Windows.Forms.DockStyle.Fill;
			this.SerialPrinterPortSettings.Location = new System.Drawing.Point(0, 0);
			this.SerialPrinterPortSettings.Name = "SerialPrinterPortSettings";
			this.SerialPrinterPortSettings.Size = new System.Drawing.Size(310, 158);
			this.SerialPrinterPortSettings.TabIndex = 0;
			this.SerialPrinterPortSettings.VerticalLayout = false;
			this.SerialPrinterPortSettings.SettingsChanged += new DorsaBex.Windows.Forms.SerialPortSettings.SerialPortSettingsChangedEventHandler(this.SerialPrinterPortSettings_SettingsChanged);
			// 
			// BarcodePrinter
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(318, 187);
			this.Controls.Add(this.BarcodePrinterTabs);
			this.Name = "BarcodePrinter";
			this.Text = "Barcode Printer (v.1.0.2)";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Closed += new System.EventHandler(this.PrinterController_Closed);
			this.BarcodePrinterTabs.ResumeLayout(false);
			this.BarcodeTab.ResumeLayout(false);
			this.PrinterSettingsTab.ResumeLayout(false);
			this.ResumeLayout(false);
		}
    }
}
