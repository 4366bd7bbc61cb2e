// Stand-in for the 32feet.NET Bluetooth library (InTheHand.Net) and the handheld's Bluetooth
// radio, with only what BluetoothComTest's Form1 uses. This machine has no radio: the local
// radio and the devices in range are read from the plain text file named by the environment
// variable BLUETOOTH_DEVICES, one per line, fields separated by blanks, the name last:
//   radio  <address> <mode> <class of device, hex> <name>
//   device <address> <PIN> <device path of its serial service> <name>
// Lines starting with '#' are comments. Without the file there is no radio.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace InTheHand.Net
{
    public class BluetoothAddress
    {
        private readonly ulong _value;

        private BluetoothAddress(ulong value)
        {
            _value = value;
        }

        /// <summary>
        /// Twelve hex digits, optionally separated by ':'.
        /// </summary>
        public static BluetoothAddress Parse(string text)
        {
            string digits = text.Replace(":", "");
            ulong value;
            if (digits.Length != 12 || !ulong.TryParse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
            {
                throw new FormatException("Not a Bluetooth address: " + text);
            }
            return new BluetoothAddress(value);
        }

        public override bool Equals(object obj)
        {
            return obj is BluetoothAddress && ((BluetoothAddress)obj)._value == _value;
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        public override string ToString()
        {
            return _value.ToString("X12");
        }
    }

    public class BluetoothEndPoint
    {
        public BluetoothAddress Address;
        public Guid Service;

        public BluetoothEndPoint(BluetoothAddress address, Guid service)
        {
            Address = address;
            Service = service;
        }
    }

    /// <summary>
    /// Reads the file named by BLUETOOTH_DEVICES.
    /// </summary>
    internal static class RadioFile
    {
        public static List<string[]> Lines(string kind)
        {
            List<string[]> result = new List<string[]>();
            string path = Environment.GetEnvironmentVariable("BLUETOOTH_DEVICES");
            if (path == null || !File.Exists(path))
            {
                return result;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                string[] fields = line.Trim().Split(new char[] { ' ', '\t' }, 5, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length == 5 && fields[0] == kind)
                {
                    result.Add(fields);
                }
            }
            return result;
        }

        public static string[] Device(BluetoothAddress address)
        {
            foreach (string[] fields in Lines("device"))
            {
                if (BluetoothAddress.Parse(fields[1]).Equals(address))
                {
                    return fields;
                }
            }
            return null;
        }
    }
}

namespace InTheHand.Net.Bluetooth
{
    public enum RadioMode
    {
        PowerOff,
        Connectable,
        Discoverable
    }

    public enum DeviceClass
    {
        Miscellaneous = 0x0000,
        Computer = 0x0100,
        Phone = 0x0200,
        AccessPoint = 0x0300,
        AudioVideo = 0x0400,
        Peripheral = 0x0500,
        Imaging = 0x0600,
        Uncategorized = 0x1F00
    }

    [Flags]
    public enum ServiceClass
    {
        None = 0,
        LimitedDiscoverableMode = 0x0001,
        Positioning = 0x0008,
        Network = 0x0010,
        Rendering = 0x0020,
        Capturing = 0x0040,
        ObjectTransfer = 0x0080,
        Audio = 0x0100,
        Telephony = 0x0200,
        Information = 0x0400
    }

    public class ClassOfDevice
    {
        private readonly uint _cod;

        public ClassOfDevice(uint cod)
        {
            _cod = cod;
        }

        /// <summary>
        /// The major device class, bits 8 to 12.
        /// </summary>
        public DeviceClass Device
        {
            get { return (DeviceClass)(_cod & 0x1F00); }
        }

        /// <summary>
        /// The service class bits, 13 to 23.
        /// </summary>
        public ServiceClass Service
        {
            get { return (ServiceClass)(_cod >> 13); }
        }

        public override string ToString()
        {
            return _cod.ToString("X");
        }
    }

    public class BluetoothRadio
    {
        public string Name;
        public BluetoothAddress LocalAddress;
        public RadioMode Mode;
        public ClassOfDevice ClassOfDevice;

        /// <summary>
        /// The radio of the file's "radio" line, or null when there is none.
        /// </summary>
        public static BluetoothRadio PrimaryRadio
        {
            get
            {
                foreach (string[] fields in RadioFile.Lines("radio"))
                {
                    BluetoothRadio radio = new BluetoothRadio();
                    radio.LocalAddress = BluetoothAddress.Parse(fields[1]);
                    radio.Mode = (RadioMode)Enum.Parse(typeof(RadioMode), fields[2], true);
                    radio.ClassOfDevice = new ClassOfDevice(uint.Parse(fields[3], NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                    radio.Name = fields[4];
                    return radio;
                }
                return null;
            }
        }
    }

    public static class BluetoothService
    {
        /// <summary>
        /// The Serial Port Profile's service class UUID.
        /// </summary>
        public static readonly Guid SerialPort = new Guid("00001101-0000-1000-8000-00805F9B34FB");
    }

    public static class BluetoothSecurity
    {
        /// <summary>
        /// Succeeds when the device is in range and the PIN is its own.
        /// </summary>
        public static bool PairRequest(BluetoothAddress device, string pin)
        {
            string[] fields = RadioFile.Device(device);
            return fields != null && fields[2] == pin;
        }
    }
}

namespace InTheHand.Net.Bluetooth.AttributeIds
{
    /// <summary>
    /// Form1 imports this namespace but uses none of its attribute ids.
    /// </summary>
    public static class UniversalAttributeId
    {
    }
}

namespace InTheHand.Net.Sockets
{
    using InTheHand.Net.Bluetooth;

    public class BluetoothDeviceInfo
    {
        public BluetoothAddress DeviceAddress;
        public string DeviceName;
    }

    public class BluetoothClient
    {
        /// <summary>
        /// The standard inquiry of 8 x 1.28 s.
        /// </summary>
        public TimeSpan InquiryLength = TimeSpan.FromSeconds(10.24);

        public bool Connected
        {
            get { return false; }
        }

        /// <summary>
        /// The devices of the file's "device" lines, in file order.
        /// </summary>
        public BluetoothDeviceInfo[] DiscoverDevices()
        {
            List<BluetoothDeviceInfo> devices = new List<BluetoothDeviceInfo>();
            foreach (string[] fields in RadioFile.Lines("device"))
            {
                BluetoothDeviceInfo device = new BluetoothDeviceInfo();
                device.DeviceAddress = BluetoothAddress.Parse(fields[1]);
                device.DeviceName = fields[4];
                devices.Add(device);
            }
            return devices.ToArray();
        }

        public void Close()
        {
        }
    }
}

namespace InTheHand.Net.Ports
{
    /// <summary>
    /// The local port bound to a remote device's serial service: here the device path that the
    /// file gives for the device.
    /// </summary>
    public class BluetoothSerialPort
    {
        public string PortName;

        public static BluetoothSerialPort CreateClient(BluetoothEndPoint endPoint)
        {
            string[] fields = RadioFile.Device(endPoint.Address);
            if (fields == null)
            {
                throw new IOException("Device " + endPoint.Address + " is not in range");
            }
            BluetoothSerialPort port = new BluetoothSerialPort();
            port.PortName = fields[3];
            return port;
        }

        public void Close()
        {
        }
    }
}
