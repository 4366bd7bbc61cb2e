/*
 * Drives a BarcodePrinter form through its controls and checks what bytes reach a Pty bound to the
 * printer's port name and which dialogs the form shows. Each test first clears the stored
 * BarcodePrinter settings so the form starts from defaults. A Pty is bound to a name such as COM3
 * before the form starts, because the form opens its port when it starts. Modal collects message
 * box texts and supplies their answer, and Ui.Pump lets queued UI work run before the asserts.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DorsaBex.IMan.IO;
using DorsaBex.IMan.IO.Ports;
using DorsaBex.Windows.Forms;
using Xunit;

namespace DorsaBex.IMan.Tests
{
    public class BarcodePrinterTests
    {
        static BarcodePrinter Start()
        {
            return Ui.Show(new BarcodePrinter());
        }

        /// <summary>What the printer received, less the cancel bytes sent while it was idle.</summary>
        static byte[] Received(Pty printer)
        {
            // SkipWhile stops at the first byte that is not 0x18, so only the leading run is
            // dropped; a 0x18 inside the print job itself would be kept.
            return printer.Read().SkipWhile(b => b == 0x18).ToArray();
        }

        [Fact]
        public void PrintSendsTheSettingsAndTheBarcodeAndEmptiesTheBox()
        {
            Ui.ClearSettings("BarcodePrinter");
            using (Pty printer = new Pty().As("COM3"))
            using (Modal modal = new Modal())
            {
                BarcodePrinter form = Start();
                Ui.Get<ComboBox>(form, "TypeComboBox").SelectedItem = "EAN-8";
                Ui.Get<NumericUpDown>(form, "BarcodeHeightNumericUpDown").Value = 80;
                Ui.Get<NumericUpDown>(form, "BarcodeWidthNumericUpDown").Value = 2;
                Ui.Get<ComboBox>(form, "CaptionComboBox").SelectedItem = "Both";
                TextBox data = Ui.Get<TextBox>(form, "BarcodeDataTextBox");
                data.Text = "1234567";
                // A carriage return typed into the data box prints, just as the Print button does
                // in the other tests; the pump gives the write time to reach the Pty.
                Ui.Type(data, "\r");
                Ui.Pump(200);

                // Traced from the inputs above: height 80 follows 0x1D 0x68 and width 2 follows
                // 0x1D 0x77; the Both caption gives the 3 after 0x1D 0x48, and EAN-8 gives the 3
                // after 0x1D 0x6B. The seven digits and a closing 0 come last.
                Assert.Equal(new byte[] { 0x1D, 0x68, 80, 0x1D, 0x77, 2, 0x1D, 0x48, 3, 0x1D, 0x6B, 3,
                    (byte)'1', (byte)'2', (byte)'3', (byte)'4', (byte)'5', (byte)'6', (byte)'7', 0 }, Received(printer));
                // The box is emptied only after a successful print; the refused and failed cases
                // below keep the text.
                Assert.Equal("", data.Text);
                Assert.Empty(modal.Messages);
                form.Close();
            }
        }

        [Fact]
        public void DataThatDoesNotFitTheTypeIsRefusedAndKept()
        {
            Ui.ClearSettings("BarcodePrinter");
            using (Pty printer = new Pty().As("COM3"))
            using (Modal modal = new Modal())
            {
                BarcodePrinter form = Start();
                TextBox data = Ui.Get<TextBox>(form, "BarcodeDataTextBox");
                // Five digits checked against the type the cleared settings start with, which the
                // expected message shows needs 11.
                data.Text = "12345";
                Ui.Click(Ui.Get<Button>(form, "PrintBarcodeButton"));
                Ui.Pump(200);
                Assert.Equal(new[] { "SerialPrinter: Data length must be 11 for this type of barcode" }, modal.Messages);
                // 0x6B precedes the barcode data in the first test, so its absence shows no print
                // command went out.
                Assert.DoesNotContain((byte)0x6B, Received(printer));
                Assert.Equal("12345", data.Text);

                // A letter is refused as it is typed, so the message appears without a pump.
                Ui.Type(data, "A");
                Assert.Equal("This type of barcode uses only numeric data", modal.Messages.Last());
                form.Close();
            }
        }

        [Fact]
        public void NoPrinterShowsTheConnectionErrorAndCancelGivesUp()
        {
            Ui.ClearSettings("BarcodePrinter");
            // With no COM3 variable set, nothing answers on the default port and the form's
            // connect attempt fails.
            Environment.SetEnvironmentVariable("COM3", null);
            // Answering Cancel to the connection error makes the form give up instead of asking
            // again, which is why exactly one message is expected.
            using (Modal modal = new Modal { Answer = DialogResult.Cancel })
            {
                BarcodePrinter form = Start();
                TextBox data = Ui.Get<TextBox>(form, "BarcodeDataTextBox");
                data.Text = "12345678901";
                Ui.Click(Ui.Get<Button>(form, "PrintBarcodeButton"));
                Assert.Single(modal.Messages);
                Assert.StartsWith("Could not connect to printer port COM3: ", modal.Messages[0]);
                Assert.Equal("12345678901", data.Text);
                form.Close();
            }
        }

        [Fact]
        public void AppliedPortSettingsCloseTheOldPortAndOpenTheNew()
        {
            Ui.ClearSettings("BarcodePrinter");
            using (Pty old_printer = new Pty().As("COM3"))
            using (Pty new_printer = new Pty().As("COM8"))
            {
                BarcodePrinter form = Start();
                SerialPort old_port = Ui.Get<SerialPrinter>(form, "printer").Port;
                Assert.True(old_port.IsOpen);

                SerialPortSettings settings = Ui.Get<SerialPortSettings>(form, "SerialPrinterPortSettings");
                // The name is typed in lowercase; the assert below shows the port ends up named
                // "COM8:".
                Ui.Get<ComboBox>(settings, "PortNameComboBox").Text = "com8";
                Ui.Get<ComboBox>(settings, "BaudRateComboBox").Text = "19200";
                Ui.Click(Ui.Get<Button>(settings, "ApplyButton"));
                // The longer pump covers closing the old port and opening the new one.
                Ui.Pump(600);

                SerialPort new_port = Ui.Get<SerialPrinter>(form, "printer").Port;
                Assert.False(old_port.IsOpen);
                Assert.True(new_port.IsOpen);
                Assert.Equal("COM8:", new_port.PortName);
                Assert.Equal(19200, new_port.BaudRate);
                // Opening the new port sends it a cancel byte, the same kind Received strips from
                // the idle printer.
                Assert.Contains((byte)0x18, new_printer.Read());
                form.Close();
            }
        }

        [Fact]
        public void ClosingKeepsTheSettingsForTheNextStart()
        {
            Ui.ClearSettings("BarcodePrinter");
            // No printer is needed here; only the saved settings are checked.
            Environment.SetEnvironmentVariable("COM3", null);
            BarcodePrinter form = Start();
            Ui.Get<ComboBox>(form, "TypeComboBox").SelectedItem = "Code 39";
            Ui.Get<NumericUpDown>(form, "BarcodeHeightNumericUpDown").Value = 50;
            Ui.Get<NumericUpDown>(form, "BarcodeWidthNumericUpDown").Value = 4;
            Ui.Get<ComboBox>(form, "CaptionComboBox").SelectedItem = "Top";
            SerialPortSettings settings = Ui.Get<SerialPortSettings>(form, "SerialPrinterPortSettings");
            Ui.Get<ComboBox>(settings, "PortNameComboBox").Text = "COM7";
            Ui.Get<ComboBox>(settings, "ParityComboBox").SelectedItem = "Odd";
            // Apply comes before Close so the port settings are part of what is kept.
            Ui.Click(Ui.Get<Button>(settings, "ApplyButton"));
            form.Close();

            form = Start();
            Assert.Equal("Code 39", Ui.Get<ComboBox>(form, "TypeComboBox").SelectedItem);
            Assert.Equal(50, Ui.Get<NumericUpDown>(form, "BarcodeHeightNumericUpDown").Value);
            Assert.Equal(4, Ui.Get<NumericUpDown>(form, "BarcodeWidthNumericUpDown").Value);
            Assert.Equal("Top", Ui.Get<ComboBox>(form, "CaptionComboBox").SelectedItem);
            settings = Ui.Get<SerialPortSettings>(form, "SerialPrinterPortSettings");
            Assert.Equal("COM7:", Ui.Get<ComboBox>(settings, "PortNameComboBox").Text);
            Assert.Equal("Odd", Ui.Get<ComboBox>(settings, "ParityComboBox").SelectedItem);
            // The baud rate was never changed, so the restored value is the 9600 that cleared
            // settings start with.
            Assert.Equal("9600", Ui.Get<ComboBox>(settings, "BaudRateComboBox").Text);
            form.Close();
        }
    }
}
