/*
 * Drives the COM_Messenger form and SerialCommand end to end. Each form test clears the saved
 * COM_Messenger settings, attaches a Pty under a port name and shows the form. It then checks both
 * the bytes the peer reads and the text in the console box. Steps queued with Modal.Then before an
 * action name the dialog type each expects, and asserting that Steps is empty afterwards shows
 * every expected dialog appeared. Tests using predefined commands write commands.csv, reload it
 * and delete it at the end. SerialCommandTests check escapes, error locations and the CSV format
 * without a form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DorsaBex.IMan.IO.Ports;
using DorsaBex.Windows.Forms;
using Xunit;

namespace DorsaBex.IMan.Tests
{
    public class ComMessengerTests
    {
        /// <summary>
        /// Lies beside the assembly that defines SerialCommand; the tests overwrite it before each
        /// LoadPredefinedCommands call and delete it afterwards.
        /// </summary>
        static readonly string CommandsFile = Path.Combine(Path.GetDirectoryName(typeof(SerialCommand).Assembly.Location), "commands.csv");

        static COM_Messenger Start()
        {
            return Ui.Show(new COM_Messenger());
        }

        static string Console(COM_Messenger form)
        {
            return Ui.Get<TextBox>(form, "ConsoleWindow").Text;
        }

        /// <summary>Types text into a dialog's box and presses OK.</summary>
        static void Enter(Form dialog, string box, string text)
        {
            Ui.Get<TextBox>(dialog, box).Text = text;
            Ui.Click(Ui.Get<Button>(dialog, "OKButton"));
        }

        [Fact]
        public void AsciiCommandIsEchoedSentWithCrLfAndTheReplyShown()
        {
            // Cleared first so port settings applied or saved by an earlier test do not decide
            // which port the form opens.
            Ui.ClearSettings("COM_Messenger");
            using (Pty peer = new Pty().As("COM1"))
            {
                COM_Messenger form = Start();
                TextBox box = Ui.Get<TextBox>(form, "CommandTextBox");
                box.Text = "AT";
                // A carriage return typed into the command box sends the line. The peer receives
                // it with CR LF appended, and the box is emptied.
                Ui.Type(box, "\r");
                Assert.Equal("AT\r\n", peer.ReadText());
                Assert.Equal("", box.Text);

                // The reply comes in two writes with a pause between. The leading empty line must
                // not show in the console, which holds only the start marker, the command echoed
                // after '>' and the reply.
                peer.Write("\r\n");
                Ui.Pump(300);
                peer.Write("OK\r\n");
                Assert.True(Ui.Until(() => Console(form).EndsWith("OK")), Console(form));
                Assert.Equal("<< Transmission start >>\r\n>AT\r\nOK", Console(form));
                form.Close();
            }
        }

        [Fact]
        public void SendAsTheFirstActionSendsTheTypedLine()
        {
            Ui.ClearSettings("COM_Messenger");
            using (Pty peer = new Pty().As("COM1"))
            {
                COM_Messenger form = Start();
                Ui.Get<TextBox>(form, "CommandTextBox").Text = "first";
                // Send is the very first action here, so it has to open the port itself rather
                // than rely on an earlier Enter.
                Ui.Click(Ui.Get<Button>(form, "SendButton"));
                Assert.Equal("first\r\n", peer.ReadText());
                form.Close();
            }
        }

        [Fact]
        public void RetryOnceTheDeviceIsThereSendsTheLineOnce()
        {
            Ui.ClearSettings("COM_Messenger");
            using (Pty peer = new Pty())
            using (Modal modal = new Modal())
            {
                // No device is attached yet, and the step registered here is expected to attach
                // the peer as COM1 and answer Retry. After that the line must reach the peer
                // exactly once, not be lost or sent twice.
                modal.RetryWhenPlugged(peer, "COM1");
                COM_Messenger form = Start();
                TextBox box = Ui.Get<TextBox>(form, "CommandTextBox");
                box.Text = "line";
                Ui.Bounded(() => Ui.Type(box, "\r"));
                Assert.Equal("line\r\n", peer.ReadText());
                peer.Write("OK\r\n");
                Assert.True(Ui.Until(() => Console(form).EndsWith("OK")), Console(form));
                // Exactly one message box may have been shown: the failed connection that Retry
                // answered.
                Assert.Single(modal.Messages);
                form.Close();
            }
        }

        [Fact]
        public void BinaryModeSendsTheTypedBytesAndRefusesBadHex()
        {
            Ui.ClearSettings("COM_Messenger");
            using (Pty peer = new Pty().As("COM1"))
            using (Modal modal = new Modal())
            {
                COM_Messenger form = Start();
                // '0G' is not valid hex, so the dialog must reopen with the whole bad pair
                // selected (start 0, length 2).
                modal.Then<BinaryCommandDialog>(d => Enter(d, "CommandTextBox", "0G"));
                modal.Then<BinaryCommandDialog>(d =>
                {
                    TextBox text = Ui.Get<TextBox>(d, "CommandTextBox");
                    Assert.Equal(0, text.SelectionStart);
                    Assert.Equal(2, text.SelectionLength);
                    // '0d0A4' has an odd length, so the dialog reopens with only the trailing
                    // digit selected (start 4, length 1).
                    Enter(d, "CommandTextBox", "0d0A4");
                });
                modal.Then<BinaryCommandDialog>(d =>
                {
                    TextBox text = Ui.Get<TextBox>(d, "CommandTextBox");
                    Assert.Equal(4, text.SelectionStart);
                    Assert.Equal(1, text.SelectionLength);
                    Enter(d, "CommandTextBox", "0d0A41");
                });
                // Switching to BINARY opens the dialog. All three queued steps must have run, and
                // the accepted text is kept in lower case.
                Ui.Get<ComboBox>(form, "InputModeSelector").SelectedItem = "BINARY";
                Assert.Empty(modal.Steps);
                Assert.Equal("0d0a41", Ui.Get<TextBox>(form, "CommandTextBox").Text);

                Ui.Click(Ui.Get<Button>(form, "SendButton"));
                Assert.Equal(new byte[] { 0x0D, 0x0A, 0x41 }, peer.Read());
                // The console echoes sent hex between '>' and '<'.
                Assert.EndsWith(">0d0a41<\r\n", Console(form));
                peer.Write("\x01\x02");
                // Received bytes are printed as hex, so 0x01 0x02 shows as '0102'.
                Assert.True(Ui.Until(() => Console(form).EndsWith("0102")), Console(form));

                // A tap into the box opens the dialog once; Send then sends its command.
                modal.Then<BinaryCommandDialog>(d => Enter(d, "CommandTextBox", "0304"));
                // This step only runs if the dialog opens a second time. Single(modal.Steps) below
                // proves it was never taken, so one tap opened the dialog only once.
                modal.Then<BinaryCommandDialog>(d =>
                {
                    Ui.Get<ComboBox>(form, "InputModeSelector").SelectedItem = "ASCII";
                    Ui.Click(Ui.Get<Button>(d, "CancelButton"));
                });
                XTest.Tap(Ui.Get<TextBox>(form, "CommandTextBox"));
                XTest.Tap(Ui.Get<Button>(form, "SendButton"));
                Assert.Equal(new byte[] { 0x03, 0x04 }, peer.Read());
                Assert.Single(modal.Steps);
                form.Close();
            }
        }

        [Fact]
        public void CommandModeListsAddsDeletesAndSendsPredefinedCommands()
        {
            Ui.ClearSettings("COM_Messenger");
            // 'modem, bad' has too few fields and is dropped, so the dialog lists only modem and
            // raw, in file order.
            File.WriteAllText(CommandsFile, "# category, name, type, data\nmodem, reset, ASCII, ATZ,\nmodem, bad\nraw, bell, HEX, 07,\n");
            SerialCommand.LoadPredefinedCommands();
            using (Pty peer = new Pty().As("COM1"))
            using (Modal modal = new Modal())
            {
                COM_Messenger form = Start();
                modal.Then<CommandSelectionDialog>(d =>
                {
                    ListBox categories = Ui.Get<ListBox>(d, "CategoryListBox");
                    Assert.Equal(new[] { "modem", "raw" }, categories.Items.Cast<KeyValuePair<string, List<SerialCommand>>>().Select(p => p.Key));
                    Ui.Click(Ui.Get<Button>(d, "NewCommandButton"));
                });
                // The new command's data is typed as ASCII escapes. It is saved with type ASCII
                // under category 'extra' and name 'comma'.
                modal.Then<BinaryCommandDialog>(d => Enter(d, "CommandTextBox", "AT$2c$$"));
                modal.Then<CommandCategoryAndName>(d =>
                {
                    Ui.Get<ComboBox>(d, "CategorySelector").Text = "extra";
                    Enter(d, "CommandNameTextBox", "comma");
                });
                modal.Then<CommandSelectionDialog>(d =>
                {
                    Assert.Contains("extra, comma, ASCII, AT$2c$$,", File.ReadAllText(CommandsFile));
                    // Categories keep insertion order (modem, raw, extra), so index 1 is raw, and
                    // Delete removes every raw line from the file.
                    Ui.Get<ListBox>(d, "CategoryListBox").SelectedIndex = 1;
                    Ui.Click(Ui.Get<Button>(d, "DeleteCommandButton"));
                    Assert.DoesNotContain("raw", File.ReadAllText(CommandsFile));
                    Ui.Get<ListBox>(d, "CategoryListBox").SelectedIndex = 0;
                    // The first command of modem is chosen, which puts ATZ into the command box.
                    Ui.Get<ListBox>(d, "CommandListBox").SelectedIndex = 0;
                    Ui.Click(Ui.Get<Button>(d, "OKButton"));
                });
                Ui.Get<ComboBox>(form, "InputModeSelector").SelectedItem = "COMMAND";
                Assert.Empty(modal.Steps);
                Assert.Equal("ATZ", Ui.Get<TextBox>(form, "CommandTextBox").Text);

                Ui.Click(Ui.Get<Button>(form, "SendButton"));
                Assert.Equal("ATZ\r\n", peer.ReadText());
                form.Close();
            }
            File.Delete(CommandsFile);
        }

        [Fact]
        public void CustomButtonPicksItsCommandOnceThenSendsIt()
        {
            Ui.ClearSettings("COM_Messenger");
            File.WriteAllText(CommandsFile, "modem, hello, ASCII, HI$0d,\nmodem, bye, ASCII, BYE,\n");
            SerialCommand.LoadPredefinedCommands();
            using (Pty peer = new Pty().As("COM1"))
            using (Modal modal = new Modal())
            {
                COM_Messenger form = Start();
                Button c1 = Ui.Get<Button>(form, "CustomCommand1Button");
                // The button has no command yet, so the first click only opens the picker. OK
                // takes the preselected first entry (hello), and nothing is sent.
                modal.Then<CommandSelectionDialog>(d => Ui.Click(Ui.Get<Button>(d, "OKButton")));
                Ui.Click(c1);
                Assert.Empty(peer.Read());

                Ui.Click(c1);
                Ui.Click(c1);
                // 'HI$0d' decodes to HI plus CR, and sending appends CR LF. Each of the two clicks
                // therefore yields 'HI\r\r\n'.
                Assert.Equal("HI\r\r\nHI\r\r\n", peer.ReadText());

                // With Ctrl held the picker reassigns the button.
                modal.Then<CommandSelectionDialog>(d =>
                {
                    Ui.Get<ListBox>(d, "CommandListBox").SelectedIndex = 1;
                    Ui.Click(Ui.Get<Button>(d, "OKButton"));
                });
                // With Ctrl held the click reopens the picker instead of sending. Index 1 assigns
                // bye, and the peer receives nothing.
                XTest.WhileHeld(XTest.Control, () => Ui.Click(c1));
                Assert.Empty(modal.Steps);
                Assert.Empty(peer.Read());
                Ui.Click(c1);
                Assert.Equal("BYE\r\n", peer.ReadText());
                form.Close();
            }
            File.Delete(CommandsFile);
        }

        [Fact]
        public void AppliedSettingsReopenOnTheNextSendAndAMissingPortIsReported()
        {
            Ui.ClearSettings("COM_Messenger");
            using (Pty first = new Pty().As("COM1"))
            using (Pty second = new Pty().As("COM2"))
            using (Modal modal = new Modal { Answer = DialogResult.Cancel })
            {
                COM_Messenger form = Start();
                TextBox box = Ui.Get<TextBox>(form, "CommandTextBox");
                box.Text = "one";
                Ui.Type(box, "\r");
                Assert.Equal("one\r\n", first.ReadText());
                // Kept so the test can show the old port object is closed once new settings are
                // applied.
                SerialPort first_port = Ui.Get<SerialPort>(form, "_serial_port");

                SerialPortSettings settings = Ui.Get<SerialPortSettings>(form, "SerialPortSettings");
                Ui.Get<ComboBox>(settings, "PortNameComboBox").Text = "COM2";
                Ui.Click(Ui.Get<Button>(settings, "ApplyButton"));
                Ui.Pump(200);
                Assert.False(first_port.IsOpen);

                box.Text = "two";
                Ui.Type(box, "\r");
                // The next send opens COM2 with the applied settings.
                Assert.Equal("two\r\n", second.ReadText());

                Ui.Get<ComboBox>(settings, "PortNameComboBox").Text = "COM9";
                Ui.Click(Ui.Get<Button>(settings, "ApplyButton"));
                Ui.Pump(200);
                // COM9 is removed from the environment before the send, and the send is expected
                // to fail.
                Environment.SetEnvironmentVariable("COM9", null);
                box.Text = "three";
                // After Cancel nothing is sent and the typed text stays.
                Ui.Type(box, "\r");
                Assert.Equal("three", box.Text);
                Assert.DoesNotContain(">three", Console(form));
                Assert.Single(modal.Messages);
                // Port names carry a trailing colon (compare 'COM2:' below), which produces the
                // double colon after COM9.
                Assert.StartsWith("Could not connect to COM9:: ", modal.Messages[0]);
                form.Close();
            }
        }

        [Fact]
        public void ClosingKeepsThePortSettingsForTheNextStart()
        {
            Ui.ClearSettings("COM_Messenger");
            COM_Messenger form = Start();
            SerialPortSettings settings = Ui.Get<SerialPortSettings>(form, "SerialPortSettings");
            Ui.Get<ComboBox>(settings, "PortNameComboBox").Text = "COM2";
            Ui.Get<ComboBox>(settings, "BaudRateComboBox").Text = "4800";
            Ui.Get<ComboBox>(settings, "StopBitsComboBox").SelectedItem = "Two";
            Ui.Click(Ui.Get<Button>(settings, "ApplyButton"));
            form.Close();

            form = Start();
            SerialPort port = Ui.Get<SerialPortSettings>(form, "SerialPortSettings").Port;
            // The name comes back with its trailing colon, and baud rate and stop bits survive
            // closing and restarting the form.
            Assert.Equal("COM2:", port.PortName);
            Assert.Equal(4800, port.BaudRate);
            Assert.Equal(CEAPI.StopBits.Two, port.StopBits);
            form.Close();
        }
    }

    public class SerialCommandTests
    {
        [Fact]
        public void AsciiEscapesParseToBytesAndPrintBack()
        {
            // '$$' is a literal '$', and '$' plus two hex digits is that byte, so 'A$$B$2c$0d'
            // gives A, $, B, comma, CR. ToString keeps '$$' escaped, prints the comma as text and
            // writes CR as '$0d'. ToString(true) emits the raw CR instead.
            SerialCommand command = new SerialCommand("A$$B$2c$0d", SerialCommand.SerialCommandType.ASCII);
            Assert.Equal(new byte[] { 0x41, 0x24, 0x42, 0x2C, 0x0D }, command.Data);
            Assert.Equal("A$$B,$0d", command.ToString());
            Assert.Equal("A$$B,\r", command.ToString(true));
        }

        [Theory]
        [InlineData("AB$0", SerialCommand.SerialCommandType.ASCII, 2, 1)]
        [InlineData("AB$zz", SerialCommand.SerialCommandType.ASCII, 3, 2)]
        [InlineData("0102x", SerialCommand.SerialCommandType.HEX, 4, 1)]
        [InlineData("01zz", SerialCommand.SerialCommandType.HEX, 2, 2)]
        public void MalformedFragmentIsLocated(string text, SerialCommand.SerialCommandType type, int position, int length)
        {
            // Position and Length mark the bad fragment. In ASCII, the cut-short '$0' marks the
            // '$' at 2 and the bad digits of '$zz' sit at 3, length 2. In HEX, the lone 'x' sits
            // at 4 and the pair 'zz' at 2.
            SerialCommand.CommandFormatException error = Assert.Throws<SerialCommand.CommandFormatException>(() => new SerialCommand(text, type));
            Assert.Equal(position, error.Position);
            Assert.Equal(length, error.Length);
        }

        [Fact]
        public void CsvFileRoundTripSkipsCommentsAndBadLines()
        {
            string path = Path.GetTempFileName();
            // Comment, empty, two-field and empty-data lines are skipped, as is the odd-length hex
            // '0d0'. Type names match in any case. The c3 line has an empty name.
            File.WriteAllText(path, "# comment\n\nc1, only two\nc1, , ASCII, ,\nc1, a, ascii, X$2cY$$,\nc2, b, hex, 00ff,\nc2, odd, hex, 0d0,\nc3, , ascii, p$2cq,\n");
            Dictionary<string, List<SerialCommand>> commands = SerialCommand.ReadFromCSVFile(path);
            Assert.Equal(new[] { "c1", "c2", "c3" }, commands.Keys);
            Assert.Equal(new byte[] { (byte)'X', (byte)',', (byte)'Y', (byte)'$' }, commands["c1"].Single().Data);
            Assert.Equal(SerialCommand.SerialCommandType.HEX, commands["c2"][0].Type);

            Assert.True(SerialCommand.WriteToCSVFile(path, commands));
            // Written back one line per kept command with upper-case types. The nameless c3
            // command takes its data text as its name.
            Assert.Equal("c1, a, ASCII, X$2cY$$,\nc2, b, HEX, 00ff,\nc3, p$2cq, ASCII, p$2cq,\n", File.ReadAllText(path));
            Assert.Equal(commands["c1"][0].Data, SerialCommand.ReadFromCSVFile(path)["c1"][0].Data);
            Assert.Equal(new byte[] { (byte)'p', (byte)',', (byte)'q' }, SerialCommand.ReadFromCSVFile(path)["c3"][0].Data);
        }
    }
}
