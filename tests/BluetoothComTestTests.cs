/*
 * Tests BluetoothComTest's Form1 against a radio and device list read from a text file that the
 * BLUETOOTH_DEVICES environment variable names. Radio writes that file with a reader whose serial
 * path the test chooses and a printer whose path does not exist, so a send succeeds or fails by
 * which device is selected. Search presses the search button and waits until the pair button
 * shows, which the later tests need before they pick a device. Modal records dialog texts so each
 * test can assert on exactly which messages appeared.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BluetoothComTest;
using Xunit;

namespace DorsaBex.IMan.Tests
{
    public class BluetoothComTestTests
    {
        /// <summary>A radio and two devices in range, the reader's serial service on the pty.</summary>
        static void Radio(string reader_path)
        {
            string file = Path.GetTempFileName();
            // As the tests use them, a device line holds the MAC, the PIN, the serial port path
            // and then the display name.
            File.WriteAllText(file, "# radio and devices in range\n" +
                "radio 00:80:98:12:34:56 Discoverable 5A020C Handheld\n" +
                "device 00:11:22:33:44:55 1234 " + reader_path + " Tag Reader\n" +
                "device 00:11:22:33:44:66 0000 /nonexistent/port Printer\n");
            Environment.SetEnvironmentVariable("BLUETOOTH_DEVICES", file);
        }

        static Form1 Start()
        {
            return Ui.Show(new Form1());
        }

        static void Search(Form1 form)
        {
            Ui.Click(Ui.Get<Button>(form, "buttonSearchforDevices"));
            Assert.True(Ui.Get<ProgressBar>(form, "progressBar1").Visible);
            Assert.True(Ui.Until(() => Ui.Get<Button>(form, "buttonPair").Visible));
        }

        [Fact]
        public void RadioIsShownAndWithoutOneTheProgramEnds()
        {
            Radio("/dev/null");
            Form1 form = Start();
            // The MAC is shown without colons; Replace turns the expected CRLFs into the platform
            // newline so the comparison holds on any system.
            Assert.Equal("Name :Handheld\r\nMAC :008098123456\r\nMode :Discoverable\r\nClass :5A020C\r\nDevice :Phone\r\nService :Network, Capturing, ObjectTransfer, Telephony\r\n".Replace("\r\n", Environment.NewLine),
                Ui.Get<Label>(form, "labelMyRadio").Text);
            form.Close();

            // A file that does not exist leaves no radio, so starting shows one message and the
            // form is already disposed when Start returns.
            Environment.SetEnvironmentVariable("BLUETOOTH_DEVICES", "/nonexistent");
            using (Modal modal = new Modal())
            {
                form = Start();
                Assert.Equal("No known Blutooth Radio found!\nApplication will now exti.", modal.Messages.Single());
                Assert.True(form.IsDisposed);
            }
        }

        [Fact]
        public void SearchListsTheDevicesByName()
        {
            Radio("/dev/null");
            Form1 form = Start();
            Search(form);
            // Devices are listed by name in the order the file gives them.
            Assert.Equal(new object[] { "Tag Reader", "Printer" }, Ui.Get<ListBox>(form, "listBoxDevicesList").Items.Cast<object>());
            Assert.False(Ui.Get<ProgressBar>(form, "progressBar1").Visible);
            form.Close();
        }

        [Fact]
        public void PairSucceedsOnlyWithTheDevicesPin()
        {
            Radio("/dev/null");
            using (Modal modal = new Modal())
            {
                Form1 form = Start();
                // Pair and Send pressed before any search add no dialog, since the final list
                // holds only the two pair results.
                Ui.Click(Ui.Get<Button>(form, "buttonPair"));
                Ui.Click(Ui.Get<Button>(form, "buttonSendViaCOM"));
                Search(form);
                Ui.Get<ListBox>(form, "listBoxDevicesList").SelectedIndex = 0;
                Ui.Get<TextBox>(form, "textBoxPin").Text = "1234";
                // 1234 is the PIN of the first device in the file, so this pairing succeeds and
                // the 1111 attempt fails.
                Ui.Click(Ui.Get<Button>(form, "buttonPair"));
                Ui.Get<TextBox>(form, "textBoxPin").Text = "1111";
                Ui.Click(Ui.Get<Button>(form, "buttonPair"));
                Assert.Equal(new[] { "Pair Request Successful.", "Pair Request Failed." }, modal.Messages);
                form.Close();
            }
        }

        [Fact]
        public void SendWritesTheTagToTheDevicesSerialPort()
        {
            // Checked first so a missing preload shows as this message rather than as a failed
            // serial open further on.
            Assert.True((Environment.GetEnvironmentVariable("LD_PRELOAD") ?? "").Contains("libptyserial.so"),
                "Run the tests as the README says: Mono's SerialPort opens a pty only with bin/libptyserial.so preloaded");
            using (Pty reader = new Pty())
            using (Modal modal = new Modal())
            {
                Radio(reader.Path);
                Form1 form = Start();
                Search(form);
                ListBox devices = Ui.Get<ListBox>(form, "listBoxDevicesList");
                devices.SelectedIndex = 0;
                TextBox tag = Ui.Get<TextBox>(form, "textBoxTag");
                tag.Text = "TAG1";
                Ui.Click(Ui.Get<Button>(form, "buttonSendViaCOM"));
                // A plain send ends the tag with CRLF and clears the box.
                Assert.Equal("TAG1\r\n", reader.ReadText());
                Assert.Equal("", tag.Text);

                tag.Text = "TAG2dms";
                Ui.Click(Ui.Get<CheckBox>(form, "checkBoxWithDate"));
                // Taken before the click so the expected timestamp is not later than the one the
                // form writes.
                string before = DateTime.Now.ToString("dd.MM.yyyy HH:mm");
                Ui.Click(Ui.Get<Button>(form, "buttonSendViaCOM"));
                // With the date box checked, a tab and the date follow the tag.
                Assert.StartsWith("TAG2dms\t" + before, reader.ReadText());

                devices.SelectedIndex = 1;
                tag.Text = "TAG3";
                Ui.Click(Ui.Get<Button>(form, "buttonSendViaCOM"));
                // The second device's port path does not exist; the failure text is shown and the
                // tag stays in the box.
                Assert.Equal("No such file or directory", modal.Messages.Single());
                Assert.Equal("TAG3", tag.Text);
                form.Close();
            }
        }
    }
}
