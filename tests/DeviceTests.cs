/*
 * Exercises SerialPort, SerialPrinter and CEAPI against a Pty attached under a port name. Tests
 * check on the device side the exact bytes written and on the port side what reads return. Port
 * tests cover round trips, timeouts, line splitting, events, handshake flags and saved settings.
 * Printer tests check command bytes, barcode validation and the canceling thread. CEAPI tests
 * check orientation events and the adapter list.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using DorsaBex.IMan.IO;
using DorsaBex.IMan.IO.Ports;
using Xunit;

namespace DorsaBex.IMan.Tests
{
    public class SerialPortTests
    {
        [Fact]
        public void WritesReachTheDeviceAndItsBytesComeBack()
        {
            using (Pty device = new Pty().As("COM5"))
            {
                SerialPort port = new SerialPort("COM5");
                port.Open();
                port.Write("AB");
                // Write sends text as is and WriteLine appends CR LF, so the device reads one
                // 'ABCD\r\n'.
                port.WriteLine("CD");
                Assert.Equal("ABCD\r\n", device.ReadText());

                device.Write("xy");
                byte[] buffer = new byte[10];
                Assert.Equal(2, port.Read(buffer, 0, 10));
                Assert.Equal("xy", Encoding.ASCII.GetString(buffer, 0, 2));
                device.Write("line\r\n");
                // ReadLine drops the line ending.
                Assert.Equal("line", port.ReadLine());

                Stopwatch watch = Stopwatch.StartNew();
                // With nothing pending, Read returns 0 after waiting instead of blocking forever.
                // The range allows 50 to 1000 ms.
                Assert.Equal(0, port.Read(buffer, 0, 10));
                Assert.InRange(watch.ElapsedMilliseconds, 50, 1000);

                int events = 0;
                // DataReceived may be raised on another thread, hence Interlocked. The bytes stay
                // buffered, as BytesToRead reaching 3 shows, until Read takes them.
                port.DataReceived += (s, e) => Interlocked.Increment(ref events);
                device.Write("evt");
                Assert.True(Ui.Until(() => port.BytesToRead == 3));
                Assert.True(events > 0);
                Assert.Equal(3, port.Read(buffer, 0, 10));
                port.Close();
                Assert.False(port.IsOpen);
            }
        }

        [Fact]
        public void OffsetsMultiByteTextSplitLinesAndHandshakeAreKept()
        {
            using (Pty device = new Pty().As("COM5"))
            {
                SerialPort port = new SerialPort("COM5");
                port.Handshake = Handshake.XOnXOff;
                port.Open();
                Assert.Equal(0x400u | 0x1000u, device.Flags()[0] & (0x400u | 0x1000u)); // IXON | IXOFF
                byte[] data = Encoding.ASCII.GetBytes("xxAB");
                // Offset 2 and count 2 skip the 'xx' prefix, so each call sends 'AB'. Switching
                // Encoding after Open makes 'é' go out as two UTF-8 bytes.
                port.Write(data, 2, 2);
                port.WriteLine(data, 2, 2);
                port.Encoding = Encoding.UTF8;
                port.WriteLine("é");
                Assert.Equal(Encoding.UTF8.GetBytes("ABAB\r\né\r\n"), device.Read());

                byte[] buffer = new byte[6];
                device.Write("xy");
                Assert.Equal(2, port.Read(buffer, 2, 2));
                device.Write("li");
                // A partial line makes ReadLine return empty while the bytes are kept. The next
                // chunk ends in a bare LF and completes 'line'.
                Assert.Equal("", port.ReadLine());
                device.Write("ne\n");
                Assert.Equal("line", port.ReadLine());

                port.DataReceived += (s, e) => { };
                device.Write("zw");
                Assert.True(Ui.Until(() => port.BytesToRead == 2));
                Assert.Equal(2, port.Read(buffer, 4, 2));
                // The reads at offsets 2 and 4 leave the first two bytes zero.
                Assert.Equal("\0\0xyzw", Encoding.ASCII.GetString(buffer));
                port.Close();

                // A handshake changed while the port is closed takes effect at the next Open.
                port.Handshake = Handshake.RequestToSend;
                port.Open();
                Assert.Equal(0x80000000u, device.Flags()[2] & 0x80000000u); // CRTSCTS
                port.Close();
            }
        }

        [Fact]
        public void OpeningAPortWithNoDeviceThrows()
        {
            // COM9 is cleared from the environment before opening. The exception message names the
            // port with its colon, and the port stays closed.
            Environment.SetEnvironmentVariable("COM9", null);
            SerialPort port = new SerialPort("COM9");
            SerialPortException error = Assert.Throws<SerialPortException>(() => port.Open());
            Assert.Contains("COM9:", error.Message);
            Assert.False(port.IsOpen);
        }

        [Fact]
        public void ConfigurationRoundTripsEverySetting()
        {
            // Every setting is written under the 'rt_' prefix and read into a fresh port. The
            // lower-case name comes back as 'COM7:', and the timeouts come back as unsigned
            // values.
            SerialPort port = new SerialPort("com7");
            port.BaudRate = 4800;
            port.DataBits = 7;
            port.Parity = CEAPI.Parity.Even;
            port.StopBits = CEAPI.StopBits.Two;
            port.Handshake = Handshake.RequestToSend;
            port.DiscardNull = true;
            port.RtsEnable = true;
            port.DtrEnable = true;
            port.ReadTimeout = 250;
            port.WriteTimeout = 300;
            port.ReadBufferSize = 64;
            port.WriteBufferSize = 32;
            port.ReceivedBytesThreshold = 5;
            port.Encoding = Encoding.UTF8;
            ConfigurationManager config = new ConfigurationManager("Tests");
            port.WriteConfiguration(config, "rt_");

            SerialPort copy = new SerialPort();
            copy.ReadConfiguration(config, "rt_");
            Assert.Equal(port.ToString(), copy.ToString());
            Assert.Equal("COM7:", copy.PortName);
            Assert.Equal(Handshake.RequestToSend, copy.Handshake);
            Assert.True(copy.DiscardNull && copy.RtsEnable && copy.DtrEnable);
            Assert.Equal(new object[] { 250u, 300u, 64, 32, 5, Encoding.UTF8.CodePage },
                new object[] { copy.ReadTimeout, copy.WriteTimeout, copy.ReadBufferSize, copy.WriteBufferSize, copy.ReceivedBytesThreshold, copy.Encoding.CodePage });
        }
    }

    public class SerialPrinterTests
    {
        [Fact]
        public void CommandsAndBarcodeBytesGoToThePort()
        {
            using (Pty device = new Pty().As("COM6"))
            {
                SerialPrinter printer = new SerialPrinter(new SerialPort("COM6"));
                printer.Open();
                printer.SetMode(SerialPrinter.FontMode.Font1, true, false, true);
                printer.SetBarcodeHeight(80);
                printer.SetBarcodeWidth(3);
                printer.SetBarcodeAutoText(true, true);
                printer.WriteBarcode(SerialPrinter.BarcodeType.EAN_8, "1234567");
                printer.WriteBorder("F-7");
                // Each call's bytes reach the device in call order. The seven barcode digits are
                // followed by a zero byte, and the border string yields three bytes.
                Assert.Equal(new byte[] { 27, 33, 0x51, 0x1D, 0x68, 80, 0x1D, 0x77, 3, 0x1D, 0x48, 3,
                    0x1D, 0x6B, 3, (byte)'1', (byte)'2', (byte)'3', (byte)'4', (byte)'5', (byte)'6', (byte)'7', 0,
                    218, 196, 191 }, device.Read());

                // A too-short UPC-A value and one containing a letter both throw before writing,
                // so the device reads nothing.
                Assert.Throws<SerialPrinterException>(() => printer.WriteBarcode(SerialPrinter.BarcodeType.UPC_A, "12345"));
                Assert.Throws<SerialPrinterException>(() => printer.WriteBarcode(SerialPrinter.BarcodeType.UPC_A, "1234567890A"));
                Assert.Empty(device.Read());
                printer.Close();
            }
        }

        [Fact]
        public void CancelingThreadRepeatsCancelUntilStopped()
        {
            using (Pty device = new Pty().As("COM6"))
            {
                SerialPrinter printer = new SerialPrinter(new SerialPort("COM6"));
                // StartCancelingThread is static and takes the printer. Within one second it
                // writes two to four 0x18 bytes, and after StopCancelingThread nothing more
                // arrives in the next half second.
                SerialPrinter.StartCancelingThread(printer);
                Thread.Sleep(1000);
                SerialPrinter.StopCancelingThread();
                byte[] sent = device.Read();
                Assert.InRange(sent.Length, 2, 4);
                Assert.All(sent, b => Assert.Equal(0x18, b));
                Thread.Sleep(500);
                Assert.Empty(device.Read());
                printer.Close();
            }
        }
    }

    public class CeapiTests
    {
        [Fact]
        public void OrientationChangesRaiseTheirEvents()
        {
            CEAPI.OrientationDetector detector = new CEAPI.OrientationDetector();
            string seen = "";
            detector.OrientationChangedToVertical += (s, p, c) => seen += "V" + c;
            detector.OrientationChangedToHorizontal += (s, p, c) => seen += "H" + c;
            Assert.Contains(CEAPI.ScreenOrientation.Right, CEAPI.GetAvailableScreenOrientationModes());

            Assert.True(CEAPI.SetCurrentScreenOrientation(CEAPI.ScreenOrientation.Right));
            // Check raises an event only when the orientation differs from the last one seen. The
            // second Check at Right adds nothing, giving 'VRightHTop'.
            detector.Check();
            detector.Check();
            Assert.True(CEAPI.SetCurrentScreenOrientation(CEAPI.ScreenOrientation.Top));
            detector.Check();
            Assert.Equal("VRightHTop", seen);
        }

        [Fact]
        public void AdaptersListTheLoopback()
        {
            CEAPI.AdapterInfo loopback = CEAPI.GetAdapters().Single(a => a.IpAddress.Equals(IPAddress.Loopback));
            Assert.Equal(CEAPI.AdapterInfo.AdapterType.Loopback, loopback.Type);
            Assert.Equal(IPAddress.Parse("255.0.0.0"), loopback.IpAddressMask);
            Assert.Equal(IPAddress.Any, loopback.Gateway);
            Assert.Equal("lo", loopback.Name);
            Assert.False(loopback.IsWireless);
        }
    }
}
