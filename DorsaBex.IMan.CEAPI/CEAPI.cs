/*
 * Wraps Windows CE native calls from coredll.dll and iphlpapi.dll, with the constants, enums and
 * marshalled structs they take, for serial ports, display rotation, network adapters and keyboard
 * hooks. Rotation goes through ChangeDisplaySettingsEx with a DEVMODE whose dmSize and dmFields
 * are set first, and OrientationDetector compares GetCurrentScreenOrientation with the last value
 * it saw. GetAdapters sizes a buffer with one GetAdaptersInfo call, fills it with a second and
 * walks the native list, turning each node into an AdapterInfo that also queries the NDISUIO
 * driver. DCB, COMMTIMEOUTS and COMSTAT mirror native layouts for the comm functions.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Net;

using System.Windows.Forms;

namespace DorsaBex.IMan
{
	/// <summary>
	/// Every member is a constant, a nested type, or a static method or import, so the class is
	/// used without creating instances.
	/// </summary>
	public class CEAPI
	{
		public const UInt32 ERROR_SUCCESS	= 0x00;
		public const UInt32 TRUE		= 0x01;
		public const UInt32 FALSE		= 0x00;
		/// <summary>
		/// GetKeyState returns a short whose high bit, this value, is set while the key is down,
		/// and whose low bit holds a toggle key's state.
		/// </summary>
		public const UInt16 SHORT_MSB	= 0x8000;
		public const UInt16 SHORT_LSB	= 0x0001;
		public const Int32 NULL		= 0x00;
		/// <summary>
		/// CreateFile returns -1 instead of a handle when it fails, and is_wireless checks for this
		/// value before using the handle.
		/// </summary>
		public const Int32 INVALID_HANDLE_VALUE= -1;
		public const Int32 OPEN_EXISTING = 0x03;
		public const UInt32 GENERIC_READ = 0x80000000;
		public const UInt32 GENERIC_WRITE = 0x40000000;
		public const UInt32 FILE_SHARE_READ = 0x00000001;
		public const UInt32 FILE_SHARE_WRITE = 0x00000002;
		public const UInt32 FILE_FLAG_OVERLAPPED = 0x40000000;
		public const UInt32 FILE_FLAG_NO_BUFFERING = 0x20000000;
		public const UInt32 FILE_FLAG_WRITE_THROUGH = 0x80000000;
		public const UInt32 PURGE_TXABORT		= 0x00000001;
		public const UInt32 PURGE_RXABORT       = 0x00000002;
		public const UInt32 PURGE_TXCLEAR       = 0x00000004;
		public const UInt32 PURGE_RXCLEAR       = 0x00000008;
		public const UInt32 DTR_CONTROL_DISABLE	= 0x00000000;
		public const UInt32 DTR_CONTROL_ENABLE	= 0x00000001;
		public const UInt32 DTR_CONTROL_HANDSHAKE = 0x00000002;
		public const UInt32 RTS_CONTROL_DISABLE	= 0x00000000;
		public const UInt32 RTS_CONTROL_ENABLE	= 0x00000001;
		public const UInt32 RTS_CONTROL_HANDSHAKE = 0x00000002;
		public const UInt32 RTS_CONTROL_TOGGLE	= 0x00000003;
		public const Byte EVENPARITY = 2;
		public const Byte MARKPARITY = 3;
		public const Byte NOPARITY   = 0;
		public const Byte ODDPARITY  = 1;
		public const Byte SPACEPARITY = 4;
		public const Int32 VK_SHIFT = 16;
		public const Int32 VK_LSHIFT = 160;
		public const Int32 VK_RSHIFT = 161;
		public const Int32 VK_CONTROL = 17;
		public const Int32 VK_LCONTROL = 162;
		public const Int32 VK_RCONTROL = 163;
		public const Int32 VK_F1 = 0x70;
		public const Int32 VK_F2 = 0x71;
		public const Int32 VK_F3 = 0x72;
		public const Int32 VK_F4 = 0x73;

		public const Int32 ENUM_CURRENT_SETTINGS = -1;
		/// <summary>
		/// Values for the dwflags argument of ChangeDisplaySettingsEx: CDS_TEST asks and reports
		/// without changing the display, and CDS_SET (0) applies the change.
		/// </summary>
		public const Int32 CDS_UPDATEREGISTRY	= 0x00000001;
		public const Int32 CDS_TEST	= 0x00000002;
		public const Int32 CDS_SET	= 0x00000000;
		public const Int32 DM_DISPLAYORIENTATION	= 0x00800000;
		public const Int32 DM_DISPLAYQUERYORIENTATION	= 0x01000000;
		public const Int32 DISP_CHANGE_SUCCESSFUL	= 0;
		public const Int32 DISP_CHANGE_RESTART	= 1;
		public const Int32 DISP_CHANGE_FAILED	= -1;
		public const Int32 DMDO_0			= 0;
		public const Int32 DMDO_90			= 1;
		public const Int32 DMDO_180			= 2;
		public const Int32 DMDO_270			= 4;

		/// <summary>
		/// Sizes of the fixed native buffers inside IP_ADAPTER_INFO; ERROR_BUFFER_OVERFLOW is the
		/// result GetAdapters expects from its first, sizing call.
		/// </summary>
		public const Int32 MAX_ADAPTER_ADDRESS_LENGTH		= 8;
		public const Int32 MAX_ADAPTER_DESCRIPTION_LENGTH	= 128;
		public const Int32 MAX_ADAPTER_NAME_LENGTH		= 256;
		public const Int32 ERROR_BUFFER_OVERFLOW		= 111;

		public const Int32 MIB_IF_TYPE_OTHER		= 1;
		public const Int32 MIB_IF_TYPE_ETHERNET	= 6;
		public const Int32 MIB_IF_TYPE_TOKENRING	= 9;
		public const Int32 MIB_IF_TYPE_FDDI		= 15;
		public const Int32 MIB_IF_TYPE_PPP			= 23;
		public const Int32 MIB_IF_TYPE_LOOPBACK	= 24;
		public const Int32 MIB_IF_TYPE_SLIP		= 28;

		public const Int32 FILE_ATTRIBUTE_NORMAL		= 0x00000080;
		/// <summary>
		/// Device opened with CreateFile by is_wireless; OID_802_11_WEP_STATUS is the object id its
		/// query asks the driver for.
		/// </summary>
		public const string NDISUIO_DEVICE_NAME		= "UIO1:";
		public const Int32 OID_802_11_WEP_STATUS		= unchecked((Int32)0x0D01011B);
		public const Int32 FSCTL_NDISUIO_BASE		= 18;
		/// <summary>
		/// Built in CTL_CODE layout with the access bits left at zero: (18 &lt;&lt; 16) + (0x0201
		/// &lt;&lt; 2) + 0 = 1179648 + 2052 = 1181700, that is 0x120804.
		/// </summary>
		public const Int32 IOCTL_NDISUIO_QUERY_OID_VALUE	= ((FSCTL_NDISUIO_BASE << 16) + (0x0201 << 2) + 0);
		public const Int32 WH_KEYBOARD_LL			= 20;

		/// <summary>
		/// Stored in the two-bit DtrControl section of DCB.Flags, so values above 3 would not fit.
		/// </summary>
		public enum DtrControl
		{
			Disable = 0x000,
			Enable = 0x001,
			Handshake = 0x002
		}

		public enum RtsControl
		{
			Disable = 0x000,
			Enable = 0x001,
			Handshake = 0x002,
			Toggle = 0x003
		}

		/// <summary>
		/// Backed by byte so that DCB.Parity takes one byte, as in the native structure.
		/// </summary>
		public enum Parity: byte
		{
			None = CEAPI.NOPARITY,
			Odd = CEAPI.ODDPARITY,
			Even = CEAPI.EVENPARITY,
			Mark = CEAPI.MARKPARITY,
			Space = CEAPI.SPACEPARITY
		}

		public enum StopBits : byte
		{
			One = 0,
			OnePointFive = 1,
			Two = 2
		}

		/// <summary>
		/// Values mirror the DMDO constants, which are single bits (1, 2, 4) so a query for
		/// supported modes can report several at once as a mask; Top is 0 and cannot appear in such
		/// a mask. GetCurrentScreenOrientation never returns Unknown, so Unknown serves as
		/// OrientationDetector's starting value.
		/// </summary>
		public enum ScreenOrientation
		{
			Unknown = -1,
			Top = 0,
			Right = DMDO_90,
			Bottom = DMDO_180,
			Left = DMDO_270
		}


		public delegate void HookEventHandler(HookEventArgs e, KeyBoardInfo keyBoardInfo);

		/// <summary>
		/// Argument for HookEventHandler. 
		/// </summary>
		public class HookEventArgs : EventArgs
		{
			// Summary:
			//     Creates new event args for the hook event.
			public HookEventArgs()
			{
			}

			// Summary:
			//     The code.
			public int Code;

			// Summary:
			//     wParam
			public IntPtr wParam;

			// Summary:
			//     lParam
			public IntPtr lParam;
		}

		/// <summary>
		/// Detects rotation by comparing GetCurrentScreenOrientation with the last value it
		/// recorded, on each Paint of the attached form and on each call to Check or
		/// CurrentOrientation. Because the recorded value starts as Unknown and the query never
		/// returns Unknown, the first check always raises OrientationChanged and, if subscribed,
		/// one of the vertical or horizontal events.
		/// </summary>
		public class OrientationDetector
		{
			/// <summary>
			/// A null window leaves _window null and hooks no Paint handler, so changes are seen
			/// only when Check or CurrentOrientation is used, and Check() then passes a null
			/// sender.
			/// </summary>
			public OrientationDetector(Form window)
			{
				if( window != null )
				{
					_window = window;
					_window.Paint += new PaintEventHandler(window_Paint);
				}
			}

			public OrientationDetector() : this(null)
			{
			}

			/// <summary>
			/// Runs the check on every repaint of the form, passing the form on as sender.
			/// </summary>
			private void window_Paint(object sender, PaintEventArgs e)
			{
				Check(sender);
			}


			public delegate void OrientationChangedHandler( object sender, ScreenOrientation previous_orientation, ScreenOrientation current_orientation );

			/// <summary>
			/// OrientationChanged fires for any change; the vertical and horizontal events fire
			/// only when the new orientation belongs to their group.
			/// </summary>
			public event OrientationChangedHandler OrientationChanged;
			public event OrientationChangedHandler OrientationChangedToVertical;
			public event OrientationChangedHandler OrientationChangedToHorizontal;


			/// <summary>
			/// Events fire only when the queried value differs from the recorded one, in the order
			/// general, vertical, horizontal.
			/// </summary>
			public void Check( object sender )
			{
				_current_orientation = GetCurrentScreenOrientation();

				if( _previous_orientation != _current_orientation )
				{
					if( OrientationChanged != null )
					{
						OrientationChanged( sender, _previous_orientation, _current_orientation );
					}
					if( OrientationChangedToVertical != null )
					{
						// Left (DMDO_270) and Right (DMDO_90) count as vertical; turning from Top
						// to Right raises OrientationChanged and then
						// OrientationChangedToVertical.
						if( _current_orientation == ScreenOrientation.Left || 
							_current_orientation == ScreenOrientation.Right )
						{
							OrientationChangedToVertical( sender, _previous_orientation, _current_orientation );
						}
					}
					if( OrientationChangedToHorizontal != null )
					{
						if( _current_orientation == ScreenOrientation.Top || 
							_current_orientation == ScreenOrientation.Bottom )
						{
							OrientationChangedToHorizontal( sender, _previous_orientation, _current_orientation );
						}
					}
					// Recording here, after all handlers return, means _previous_orientation still
					// holds the old value while they run.
					_previous_orientation = _current_orientation;
				}
			}

			/// <summary>
			/// Uses the attached form as sender, or null when none was given.
			/// </summary>
			public void Check()
			{
				Check(_window);
			}


			private ScreenOrientation _previous_orientation = ScreenOrientation.Unknown;
			private ScreenOrientation _current_orientation = ScreenOrientation.Unknown;
			private Form _window;

			/// <summary>
			/// Reading this property runs a full Check, so it can raise the change events as a side
			/// effect.
			/// </summary>
			public ScreenOrientation CurrentOrientation
			{
				get 
				{
					Check();
					return _current_orientation; 
				}
			}
		}

		/// <summary>
		/// Retrieves contains information about the low-level keyboard input event.
		/// </summary>
		public class KeyBoardInfo
		{
			public KeyBoardInfo()
			{
			}

			/// <summary>
			/// Same fields, in the same order, as the first four of KBDLLHOOKSTRUCT.
			/// </summary>
			public int vkCode;
			public int scanCode;
			public int flags;
			public int time;
		}


		/// <summary>
		/// Field order and fixed array sizes must match the native node, since GetAdapters reads
		/// each node with Marshal.PtrToStructure; Next holds the address of the following node and
		/// is zero at the end. The +4 on the name and description lengths follows the native
		/// declarations.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		public struct IP_ADAPTER_INFO
		{
			public IntPtr Next;
			public Int32 ComboIndex;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_ADAPTER_NAME_LENGTH + 4)]
			public Byte[] AdapterName;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_ADAPTER_DESCRIPTION_LENGTH + 4)]
			public Byte[] AdapterDescription;
			/// <summary>
			/// Number of meaningful bytes in Address; AdapterInfo copies just this many.
			/// </summary>
			public UInt32 AddressLength;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_ADAPTER_ADDRESS_LENGTH)]
			public Byte[] Address;
			public Int32 Index;
			public UInt32 Type;
			public UInt32 DhcpEnabled;
			public IntPtr CurrentIpAddress;
			/// <summary>
			/// These list heads are inline first entries; AdapterInfo reads the first entry of each
			/// and does not follow their Next pointers.
			/// </summary>
			public IP_ADDR_STRING IpAddressList;
			public IP_ADDR_STRING GatewayList;
			public IP_ADDR_STRING DhcpServer;
			public Boolean HaveWins;
			public IP_ADDR_STRING PrimaryWinsServer;
			public IP_ADDR_STRING SecondaryWinsServer;
			/// <summary>
			/// Seconds since the Unix epoch; AdapterInfo turns them into local DateTime values.
			/// </summary>
			public Int32 LeaseObtained;
			public Int32 LeaseExpires;
		}

		public struct IP_ADDR_STRING
		{
			public IntPtr Next;
			public IP_ADDRESS_STRING IpAddress;
			public IP_ADDRESS_STRING IpMask;
			public Int32 Context;
		}

		/// <summary>
		/// Holds a dotted-decimal IPv4 address as NUL-padded ASCII text; 16 bytes fit the longest
		/// form, 15 characters, plus its terminator.
		/// </summary>
		public struct IP_ADDRESS_STRING
		{
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4 * 4)]
			public Byte[] Address;
		}

		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
		public struct IP_PER_ADAPTER_INFO
		{
			private UInt32 AutoconfigEnabled;
			private UInt32 AutoconfigActive;
			private IntPtr CurrentDnsServer;
			private IP_ADDR_STRING DnsServerList;
		}


		/// <summary>
		/// Managed copy of one IP_ADAPTER_INFO node, with names and addresses decoded from their
		/// byte buffers; every field is set once by the constructor.
		/// </summary>
		public class AdapterInfo
		{
			/// <summary>
			/// Values are the MIB_IF_TYPE codes carried in the native Type field; a code not listed
			/// still casts, it simply has no name.
			/// </summary>
			public enum AdapterType : uint
			{
				Other = MIB_IF_TYPE_OTHER,
				Ethernet = MIB_IF_TYPE_ETHERNET,
				TokenRing = MIB_IF_TYPE_TOKENRING,
				FDDI = MIB_IF_TYPE_FDDI,
				PPP = MIB_IF_TYPE_PPP,
				Loopback = MIB_IF_TYPE_LOOPBACK,
				Slip = MIB_IF_TYPE_SLIP
			}

			public Int32 ComboIndex = 0;
			public Int32 Index = 0;
			public string Name = null;
			public string Description = null;
			public AdapterType Type;
			public byte[] Address = null;
			public Boolean DhcpEnabled;
			public IPAddress IpAddress = null;
			public IPAddress IpAddressMask = null;
			public IPAddress Gateway = null;
			public IPAddress DhcpServer = null;
			public IPAddress PrimaryWinsServer = null;
			public IPAddress PrimaryWinsServerMask = null;
			public IPAddress SecondaryWinsServer = null;
			public IPAddress SecondaryWinsServerMask = null;
			public Boolean HaveWins;
			public DateTime LeaseObtained;
			public DateTime LeaseExpires;
			public bool IsWireless = false;

			public AdapterInfo(IP_ADAPTER_INFO info)
			{
				ComboIndex = info.ComboIndex;
				Index = info.Index;
				Name = ByteArrayToString(info.AdapterName);
				Description = ByteArrayToString(info.AdapterDescription);
				Type = (AdapterType)info.Type;
				// Sizing the copy by AddressLength makes Address.Length the real hardware address
				// size, for example 6 for Ethernet, rather than the 8-byte native buffer;
				// AddressLength must not exceed that buffer.
				Address = new byte[info.AddressLength];
				for (int i=0; i<Address.Length; i++)
				{
					Address[i] = info.Address[i];
				}

				DhcpEnabled = (info.DhcpEnabled != 0);
				// Without DHCP the server field is set to IPAddress.Any instead of being parsed.
				if (DhcpEnabled)
				{
					DhcpServer = ByteArrayToIPAddress(info.DhcpServer.IpAddress.Address);
				}
				else
				{
					DhcpServer = System.Net.IPAddress.Any;
				}
				// Each address field parses the first entry's text only; text that does not parse
				// becomes IPAddress.Any.
				IpAddress = ByteArrayToIPAddress(info.IpAddressList.IpAddress.Address);
				IpAddressMask = ByteArrayToIPAddress(info.IpAddressList.IpMask.Address);
				Gateway = ByteArrayToIPAddress(info.GatewayList.IpAddress.Address);
				HaveWins = info.HaveWins;
				PrimaryWinsServer = ByteArrayToIPAddress(info.PrimaryWinsServer.IpAddress.Address);
				PrimaryWinsServerMask = ByteArrayToIPAddress(info.PrimaryWinsServer.IpMask.Address);
				SecondaryWinsServer = ByteArrayToIPAddress(info.SecondaryWinsServer.IpAddress.Address);
				SecondaryWinsServerMask = ByteArrayToIPAddress(info.SecondaryWinsServer.IpMask.Address);
				// The epoch DateTime has unspecified kind, which ToLocalTime treats as UTC, so a
				// native value of 3600 becomes one hour past the epoch in UTC, shifted to local
				// time.
				LeaseObtained = (new DateTime(1970, 1, 1)).AddSeconds(info.LeaseObtained).ToLocalTime();
				LeaseExpires = (new DateTime(1970, 1, 1)).AddSeconds(info.LeaseExpires).ToLocalTime();
				IsWireless = false;
				// is_wireless reads Name, so it has to run after Name is assigned above.
				IsWireless = is_wireless();
			}

			/// <summary>
			/// Decodes the buffer as ASCII through ByteArrayToString and parses it; a
			/// FormatException yields IPAddress.Any, so this never returns null.
			/// </summary>
			static private IPAddress ByteArrayToIPAddress(byte[] ip_bytes)
			{
				try
				{
					return IPAddress.Parse(ByteArrayToString(ip_bytes));
				}
				catch (FormatException)
				{
				}
				return IPAddress.Any;
			}

			/// <summary>
			/// The device handle and both unmanaged buffers it creates are released before the
			/// result is returned; a failed open returns false after a console message.
			/// </summary>
			private bool is_wireless()
			{
				// asks the NDISUIO driver for the adapter's WEP status; an adapter
				// that answers this query is taken to be a wireless one
				int dev_handle = CreateFile(CEAPI.NDISUIO_DEVICE_NAME, CEAPI.GENERIC_READ, 
					CEAPI.FILE_SHARE_READ | CEAPI.FILE_SHARE_WRITE, 0, CEAPI.OPEN_EXISTING, CEAPI.FILE_ATTRIBUTE_NORMAL, 0);
				if (dev_handle == CEAPI.INVALID_HANDLE_VALUE)
				{
					Console.WriteLine("ERROR:_____ Invalid dev_handle");
					return (false);
				}

				int bytes_returned = 0;
				CEAPI.NDISUIO_QUERY_OID query_oid = new CEAPI.NDISUIO_QUERY_OID();
				// The adapter name goes to the driver as a NUL-terminated UTF-16 string in
				// unmanaged memory, freed after the ioctl.
				IntPtr device_name_ptr = StringToIntPtr(Name);
				query_oid.ptcDeviceName = device_name_ptr;
				query_oid.Oid = CEAPI.OID_802_11_WEP_STATUS;
				// The same unmanaged block is passed as both input and output, so the driver
				// writes its answer over the request.
				int size = Marshal.SizeOf(typeof(NDISUIO_QUERY_OID));
				IntPtr ptr = Marshal.AllocHGlobal(size);
				Marshal.StructureToPtr(query_oid, ptr, true);

				int rc = CEAPI.DeviceIoControlCE(dev_handle, IOCTL_NDISUIO_QUERY_OID_VALUE, ptr, size, ptr, size, ref bytes_returned, IntPtr.Zero);

				Marshal.FreeHGlobal(device_name_ptr);
				Marshal.FreeHGlobal(ptr);
				CEAPI.CloseHandle(dev_handle);

				// DeviceIoControl returns nonzero on success; the answer data itself is not read,
				// success alone decides the result.
				return (rc != 0);
			}

			/// <summary>
			/// Builds one "label: value" line per field, each ended by a newline; WINS lines appear
			/// only when HaveWins is set, and DHCP server and lease lines only when DhcpEnabled is
			/// set.
			/// </summary>
			public override string ToString()
			{
				StringBuilder builder = new StringBuilder();

				builder.AppendFormat("Index: {0}\n", Index);
				builder.AppendFormat("ComboIndex: {0}\n", ComboIndex);
				builder.AppendFormat("Name: {0}\n", Name);
				builder.AppendFormat("Description: {0}\n", Description);
				builder.AppendFormat("Type: {0}\n", Type);
				// Prints the hardware address length, not its bytes.
				builder.AppendFormat("Address.Length: {0}\n", Address.Length);
				builder.AppendFormat("HaveWins: {0}\n", HaveWins);
				if (HaveWins)
				{
					builder.AppendFormat("PrimaryWINS IP: {0}\n", PrimaryWinsServer);
					builder.AppendFormat("PrimaryWINS mask: {0}\n", PrimaryWinsServerMask);
					builder.AppendFormat("SecondaryWINS IP: {0}\n", SecondaryWinsServer);
					builder.AppendFormat("SecondaryWINS mask: {0}\n", SecondaryWinsServerMask);
				}
				builder.AppendFormat("DhcpEnabled: {0}\n", DhcpEnabled);
				if (DhcpEnabled)
				{
					builder.AppendFormat("DhcpServer IP: {0}\n", DhcpServer);
					builder.AppendFormat("LeaseObtained: {0}\n", LeaseObtained);
					builder.AppendFormat("LeaseExpires: {0}\n", LeaseExpires);
				}
				builder.AppendFormat("IP address: {0}\n", IpAddress);
				builder.AppendFormat("IP mask: {0}\n", IpAddressMask);
				builder.AppendFormat("Gateway IP: {0}\n", Gateway);
				builder.AppendFormat("Is Wireless: {0}\n", IsWireless);

				return (builder.ToString());
			}
		}


		/// <summary>
		/// Mirrors the native serial settings block passed by reference to GetCommState and
		/// SetCommState; instance fields must keep native order, while the static mask and section
		/// fields take no space in an instance. Thirteen flags are packed into the one 32-bit Flags
		/// word and exposed through the properties below.
		/// </summary>
		public struct DCB
		{
			public UInt32 DCBLength;
			public UInt32 BaudRate;
			/// <summary>
			/// BitVector32 wraps a single int, so this marshals as the native bit-field word.
			/// </summary>
			private BitVector32 Flags;
			private static readonly int              fBinary;
			private static readonly int				fParity;
			private static readonly int				fOutxCtsFlow;
			private static readonly int				fOutxDsrFlow;
			private static readonly BitVector32.Section fDtrControl;
			private static readonly int              fDsrSensitivity;
			private static readonly int				fTXContinueOnXoff;
			private static readonly int				fOutX;
			private static readonly int				fInX;
			private static readonly int				fErrorChar;
			private static readonly int				fNull;
			private static readonly BitVector32.Section fRtsControl;
			private static readonly int				fAbortOnError;

			/// <summary>
			/// Builds masks for the one-bit flags and sections for the two-bit control fields with
			/// matching positions: Binary bit 0, CheckParity 1, OutxCtsFlow 2, OutxDsrFlow 3,
			/// DtrControl bits 4-5, DsrSensitivity 6, TxContinueOnXoff 7, OutX 8, InX 9,
			/// ReplaceErrorChar 10, Null 11, RtsControl bits 12-13, AbortOnError 14.
			/// </summary>
			static DCB()
			{
				fBinary = BitVector32.CreateMask();
				fParity = BitVector32.CreateMask(fBinary);
				fOutxCtsFlow = BitVector32.CreateMask(fParity);
				fOutxDsrFlow = BitVector32.CreateMask(fOutxCtsFlow);
				// The two discarded masks, 16 and 32, step over the DtrControl bits so that
				// fDsrSensitivity lands on 64.
				int previousMask = BitVector32.CreateMask(fOutxDsrFlow);
				previousMask = BitVector32.CreateMask(previousMask);
				fDsrSensitivity = BitVector32.CreateMask(previousMask);
				fTXContinueOnXoff = BitVector32.CreateMask(fDsrSensitivity);
				fOutX = BitVector32.CreateMask(fTXContinueOnXoff);
				fInX = BitVector32.CreateMask(fOutX);
				fErrorChar = BitVector32.CreateMask(fInX);
				fNull = BitVector32.CreateMask(fErrorChar);
				// In the same way 4096 and 8192 are stepped over for RtsControl, putting
				// fAbortOnError at 16384.
				previousMask = BitVector32.CreateMask(fNull);
				previousMask = BitVector32.CreateMask(previousMask);
				fAbortOnError = BitVector32.CreateMask(previousMask);

				// The one-bit sections only chain offsets: each CreateSection places its field
				// just above the section it is given.
				BitVector32.Section fBinarySection = BitVector32.CreateSection(0x01);
				BitVector32.Section fParitySection = BitVector32.CreateSection(0x01, fBinarySection);
				BitVector32.Section fOutxCtsFlowSection = BitVector32.CreateSection(0x01, fParitySection);
				BitVector32.Section fOutxDsrFlowSection = BitVector32.CreateSection(0x01, fOutxCtsFlowSection);
				// A maximum of 2 needs two bits, so fDtrControl covers bits 4-5; setting
				// DtrControl to Handshake (2) stores 2 << 4, which is 0x20 in Flags.
				fDtrControl = BitVector32.CreateSection(0x02, fOutxDsrFlowSection);

				BitVector32.Section fDsrSensitivitySection = BitVector32.CreateSection(0x01, fDtrControl);
				BitVector32.Section fTXContinueOnXoffSection = BitVector32.CreateSection(0x01, fDsrSensitivitySection);
				BitVector32.Section fOutXxSection = BitVector32.CreateSection(0x01, fTXContinueOnXoffSection);
				BitVector32.Section fInXxSection = BitVector32.CreateSection(0x01, fOutXxSection);
				BitVector32.Section fErrorCharSection = BitVector32.CreateSection(0x01, fInXxSection);
				BitVector32.Section fNullSection = BitVector32.CreateSection(0x01, fErrorCharSection);
				// A maximum of 3 also takes two bits, bits 12-13, so RtsControl Toggle (3) stores
				// 0x3000.
				fRtsControl = BitVector32.CreateSection(0x03, fNullSection);
			}

			/// <summary>
			/// Reserved words keep the following fields at their native offsets and are not
			/// exposed.
			/// </summary>
			private ushort wReserved;
			public UInt16 XonLim;
			public UInt16 XoffLim;
			public byte ByteSize;
			public Parity Parity;
			public StopBits StopBits;
			public sbyte XonChar;
			public sbyte XoffChar;
			public sbyte ErrorChar;
			public sbyte EofChar;
			public sbyte EvtChar;
			private UInt16 wReserved1;
			public bool Binary
			{
				get	{ return(Flags[fBinary]); }
				set	{ Flags[fBinary] = value; }
			}
			public bool CheckParity
			{
				get	{ return(Flags[fParity]); }
				set	{ Flags[fParity] = value; }
			}
			public bool OutxCtsFlow
			{
				get	{ return(Flags[fOutxCtsFlow]); }
				set	{ Flags[fOutxCtsFlow] = value; }
			}
			public bool OutxDsrFlow
			{
				get	{ return(Flags[fOutxDsrFlow]); }
				set	{ Flags[fOutxDsrFlow] = value; }
			}
			/// <summary>
			/// The getter casts whatever two-bit value is stored, so a stored 3 yields a DtrControl
			/// value with no name.
			/// </summary>
			public DtrControl DtrControl
			{
				get { return(DtrControl)Flags[fDtrControl]; }
				set { Flags[fDtrControl] = (int)value; }
			}
			public bool DsrSensitivity
			{
				get { return(Flags[fDsrSensitivity]); }
				set { Flags[fDsrSensitivity] = value; }
			}
			public bool TxContinueOnXoff
			{
				get { return(Flags[fTXContinueOnXoff]); }
				set { Flags[fTXContinueOnXoff] = value; }
			}
			public bool OutX
			{
				get { return(Flags[fOutX]); }
				set { Flags[fOutX] = value; }
			}
			public bool InX
			{
				get { return(Flags[fInX]); }
				set { Flags[fInX] = value;}
			}
			public bool ReplaceErrorChar
			{
				get { return(Flags[fErrorChar]); }
				set { Flags[fErrorChar] = value; }
			}
			public bool Null
			{
				get { return(Flags[fNull]); }
				set { Flags[fNull] = value; }
			}
			public RtsControl RtsControl
			{
				get { return(RtsControl)Flags[fRtsControl]; }
				set { Flags[fRtsControl] = (int)value; }
			}
			public bool AbortOnError
			{
				get { return(Flags[fAbortOnError]); }
				set { Flags[fAbortOnError] = value; }
			}
		}


		/// <summary>
		/// The total read timeout in milliseconds is ReadTotalTimeoutMultiplier times the bytes
		/// requested plus ReadTotalTimeoutConstant; 10 and 100 with a 50-byte read give 600 ms, and
		/// writes work the same way.
		/// </summary>
		public struct COMMTIMEOUTS
		{
			// unsigned long ReadIntervalTimeout        // Maximum time between read chars
			public UInt32 ReadIntervalTimeout;
			// unsigned long ReadTotalTimeoutMultiplier // Multiplier of characters
			public UInt32 ReadTotalTimeoutMultiplier;
			// unsigned long ReadTotalTimeoutConstant   // Constant in milliseconds
			public UInt32 ReadTotalTimeoutConstant;
			// unsigned long WriteTotalTimeoutMultiplier// Multiplier of characters
			public UInt32 WriteTotalTimeoutMultiplier;
			// unsigned long WriteTotalTimeoutConstant  // Constant in milliseconds
			public UInt32 WriteTotalTimeoutConstant;
		}

		/// <summary>
		/// Filled in by ClearCommError; Flags holds the hold and state bits named by the constants
		/// here, and cbInQue and cbOutQue count bytes waiting in the receive and transmit queues.
		/// </summary>
		public struct COMSTAT
		{
			public const uint fCtsHold			= 0x1; // Tx waiting for CTS signal 
			public const uint fDsrHold			= 0x2; // Tx waiting for DSR signal 
			public const uint fRlsdHold		= 0x4; // Tx waiting for RLSD signal 
			public const uint fXoffHold		= 0x8; // Tx waiting, XOFF char rec 
			public const uint fXoffSent		= 0x10; // Tx waiting, XOFF char sent 
			public const uint fEof				= 0x20; // EOF character sent 
			public const uint fTxim			= 0x40; // Character waiting for Tx 

			public uint Flags;
			public uint cbInQue;
			public uint cbOutQue;
		}
		
		/// <summary>
		/// Request block for the query ioctl: the OID asked for, a pointer to the adapter name, and
		/// a four-byte data area for the answer; is_wireless marshals it into unmanaged memory
		/// before the call.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		public struct NDISUIO_QUERY_OID
		{
			public Int32 Oid;
			public IntPtr ptcDeviceName;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
			public Byte[] Data;
		}

		//stuff for ce keyboard hook

		public delegate int HookProc(int code, IntPtr wParam, IntPtr lParam);


		/// <summary>
		/// Layout of the record a low-level keyboard hook receives through lParam.
		/// </summary>
		public struct KBDLLHOOKSTRUCT
		{
			public int    vkCode; 
			public int    scanCode; 
			public int    flags; 
			public int    time; 
			public IntPtr dwExtraInfo; 
		}

		/// <summary>
		/// Returns an empty list when the query fails, so an empty result means the modes are
		/// unknown, not that none exist.
		/// </summary>
		public static List<ScreenOrientation> GetAvailableScreenOrientationModes()
		{
			DEVMODE dm;
			dm = new DEVMODE();
			dm.dmSize = (short)Marshal.SizeOf(typeof(DEVMODE));
			List<ScreenOrientation> orientation_modes = new List<ScreenOrientation>();

			int result;
			// With CDS_TEST and DM_DISPLAYQUERYORIENTATION the display is left as it is, and
			// dmDisplayOrientation comes back as a mask of supported rotations.
			dm.dmFields = DM_DISPLAYQUERYORIENTATION;
			result = ChangeDisplaySettingsEx(null, ref dm, IntPtr.Zero, CDS_TEST, IntPtr.Zero);
			if (result != DISP_CHANGE_SUCCESSFUL)
				return (orientation_modes);
			// Top is 0 and cannot be tested as a bit, so it never appears in the list; a mask of 5
			// yields Right and Left.
			if ((dm.dmDisplayOrientation & (int)ScreenOrientation.Right) != 0)
				orientation_modes.Add(ScreenOrientation.Right);
			if ((dm.dmDisplayOrientation & (int)ScreenOrientation.Bottom) != 0)
				orientation_modes.Add(ScreenOrientation.Bottom);
			if ((dm.dmDisplayOrientation & (int)ScreenOrientation.Left) != 0)
				orientation_modes.Add(ScreenOrientation.Left);

			return (orientation_modes);
		}

		/// <summary>
		/// A failed query and a value outside 0, 1, 2 and 4 both fall back to Top, so the result is
		/// never Unknown; a reported 3 returns Top.
		/// </summary>
		public static ScreenOrientation GetCurrentScreenOrientation()
		{
			DEVMODE dm;
			dm = new DEVMODE();
			dm.dmSize = (short)Marshal.SizeOf(typeof(DEVMODE));
			dm.dmFields = DM_DISPLAYORIENTATION;
			int result = CEAPI.ChangeDisplaySettingsEx(null, ref dm, IntPtr.Zero, CDS_TEST, IntPtr.Zero);
			if (result != DISP_CHANGE_SUCCESSFUL)
				return (ScreenOrientation.Top);
			if (dm.dmDisplayOrientation == (int)ScreenOrientation.Top ||
					dm.dmDisplayOrientation == (int)ScreenOrientation.Right ||
					dm.dmDisplayOrientation == (int)ScreenOrientation.Bottom ||
					dm.dmDisplayOrientation == (int)ScreenOrientation.Left)
				return ((ScreenOrientation)dm.dmDisplayOrientation);
			return (ScreenOrientation.Top);
		}

		/// <summary>
		/// Applies the rotation without CDS_UPDATEREGISTRY, so it is not written to the registry;
		/// any result other than DISP_CHANGE_SUCCESSFUL, DISP_CHANGE_RESTART included, returns
		/// false.
		/// </summary>
		public static bool SetCurrentScreenOrientation(ScreenOrientation orientation)
		{
			DEVMODE dm;
			dm = new DEVMODE();
			dm.dmSize = (short)Marshal.SizeOf(typeof(DEVMODE));
			dm.dmFields = DM_DISPLAYORIENTATION;
			dm.dmDisplayOrientation = (int)orientation;
			int result = ChangeDisplaySettingsEx(null, ref dm, IntPtr.Zero, CDS_SET, IntPtr.Zero);
			if (result != DISP_CHANGE_SUCCESSFUL)
				return (false);
			return (true);
		}

		[Flags]
		private enum DM : int
		{
			Orientation = 0x00000001,
			PaperSize = 0x00000002,
			PaperLength = 0x00000004,
			PaperWidth = 0x00000008,
			Scale = 0x00000010,
			Position = 0x00000020,
			NUP = 0x00000040,
			DisplayOrientation = 0x00000080,
			Copies = 0x00000100,
			DefaultSource = 0x00000200,
			PrintQuality = 0x00000400,
			Color = 0x00000800,
			Duplex = 0x00001000,
			YResolution = 0x00002000,
			TTOption = 0x00004000,
			Collate = 0x00008000,
			FormName = 0x00010000,
			LogPixels = 0x00020000,
			BitsPerPixel = 0x00040000,
			PelsWidth = 0x00080000,
			PelsHeight = 0x00100000,
			DisplayFlags = 0x00200000,
			DisplayFrequency = 0x00400000,
			ICMMethod = 0x00800000,
			ICMIntent = 0x01000000,
			MediaType = 0x02000000,
			DitherType = 0x04000000,
			PanningWidth = 0x08000000,
			PanningHeight = 0x10000000,
			DisplayFixedOutput = 0x20000000
		}

		/// <summary>
		/// Field order must match the native display settings record; each caller sets dmSize to
		/// its marshalled size and dmFields to the field it uses before calling
		/// ChangeDisplaySettingsEx.
		/// </summary>
		public struct DEVMODE
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string dmDeviceName;
			public Int16 dmSpecVersion;
			public Int16 dmDriverVersion;
			public Int16 dmSize;
			public Int16 dmDriverExtra;
			public Int32 dmFields;
			public Int16 dmOrientation;
			public Int16 dmPaperSize;
			public Int16 dmPaperLength;
			public Int16 dmPaperWidth;
			public Int16 dmScale;
			public Int16 dmCopies;
			public Int16 dmDefaultSource;
			public Int16 dmPrintQuality;
			public Int16 dmColor;
			public Int16 dmDuplex;
			public Int16 dmYResolution;
			public Int16 dmTTOption;
			public Int16 dmCollate;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string dmFormName;
			public Int16 dmLogPixels;
			public Int32 dmBitsPerPel;
			public Int32 dmPelsWidth;
			public Int32 dmPelsHeight;
			public Int32 dmDisplayFlags;
			public Int32 dmDisplayFrequency;
			public Int32 dmDisplayOrientation;
		}

		// Summary
		//     Converts the specified string into the pointer.
		public static IntPtr StringToIntPtr(string text)
		{
			// Allocates the UTF-16 bytes plus a two-byte zero terminator: "ab" gives 4 bytes of
			// text in a 6-byte block with the terminator at offset 4. The caller owns the block
			// and must free it with Marshal.FreeHGlobal.
			byte[] text_bytes = Encoding.Unicode.GetBytes(text);
			IntPtr ret = Marshal.AllocHGlobal(text_bytes.Length + 2);
			Marshal.Copy(text_bytes, 0, ret, text_bytes.Length);
			Marshal.WriteInt16(ret, text_bytes.Length, 0);
			return (ret);
		}

		public static string ByteArrayToString(byte[] array)
		{
			// Decodes every byte as ASCII and trims NUL characters from both ends, so a
			// zero-padded fixed native text buffer comes back as the bare text.
			return(Encoding.ASCII.GetString(array, 0, array.Length).Trim(new char[] {'\0'}));
		}

		public static List<AdapterInfo> GetAdapters()
		{
			// The first call, with no buffer, is expected to return ERROR_BUFFER_OVERFLOW and
			// store the needed size here; any other result leaves the list empty.
			Int64 buffer_length = 0;
			List<AdapterInfo> list = new List<AdapterInfo>();
			if (CEAPI.GetAdaptersInfo(IntPtr.Zero, ref buffer_length) == CEAPI.ERROR_BUFFER_OVERFLOW)
			{
				IntPtr ptrInfo = Marshal.AllocHGlobal((int)buffer_length);
				// If this second call fails, the buffer is still freed below and the empty list
				// returned.
				if (CEAPI.GetAdaptersInfo(ptrInfo, ref buffer_length) == CEAPI.ERROR_SUCCESS)
				{
					IP_ADAPTER_INFO info;
					IntPtr current = ptrInfo;
					while (current != IntPtr.Zero)
					{
						// Each node is copied into a managed struct and AdapterInfo keeps its own
						// copies, so nothing refers into the buffer once it is freed; a zero Next
						// ends the walk.
						info = (IP_ADAPTER_INFO)Marshal.PtrToStructure(current, typeof(CEAPI.IP_ADAPTER_INFO));
						list.Add(new AdapterInfo(info));
						current = info.Next;
					}
				}
				Marshal.FreeHGlobal(ptrInfo);
			}
			return (list);
		}


		/// <summary>
		/// Handles in these imports are plain ints, as returned by CreateFile; serial settings are
		/// read and written through the DCB and COMMTIMEOUTS structs above.
		/// </summary>
		[DllImport("coredll.dll")]
		public static extern bool SetCommTimeouts(int hFile, ref CEAPI.COMMTIMEOUTS lpCommTimeouts);

		[DllImport("coredll.dll")]
		public static extern bool GetCommTimeouts(int hFile, ref CEAPI.COMMTIMEOUTS lpCommTimeouts);

		[DllImport("coredll.dll")]
		public static extern bool SetCommState(int hFile, ref CEAPI.DCB m_structDCB);

		[DllImport("coredll.dll")]
		public static extern bool GetCommState(int hFile, ref CEAPI.DCB m_structDCB);

		[DllImport("coredll.dll")]
		public static extern bool ClearCommError(int hFile, ref UInt32 lpErrors, ref CEAPI.COMSTAT lpStat);

		[DllImport("coredll.dll")]
		public static extern int ChangeDisplaySettingsEx(string lpszDeviceName,
			ref DEVMODE lpDevMode, IntPtr hwnd, int dwflags, IntPtr lParam);

		/// <summary>
		/// lpOverlapped is a plain int here, and passing 0 requests ordinary synchronous I/O.
		/// </summary>
		[DllImport("coredll.dll")]
		public static extern bool WriteFile(int hFile, byte[] lpBuffer,
			int nNumberOfBytesToWrite, ref int lpNumberOfBytesWritten, int lpOverlapped);

		[DllImport("coredll.dll")]
		public static extern bool ReadFile(int hFile,  byte[] lpBuffer,
			int nNumberOfBytesToRead, ref int lpNumberOfBytesRead, int lpOverlapped);

		[DllImport("coredll.dll")]
		public static extern bool SetupComm(int hFile, int inBuffSize, int outBuffSize);

		[DllImport("coredll.dll")]
		public static extern bool PurgeComm(int hFile, uint flags);

		[DllImport("coredll.dll")]
		public static extern int CreateFile(string lpFileName, UInt32 dwDesiredAccess,
			UInt32 dwShareMode,	int lpSecurityAttributes, int dwCreationDisposition,
			int dwFlagsAndAttributes, int hTemplateFile);

		[DllImport("coredll.dll")]
		public static extern bool CloseHandle(int hObject);

		[DllImport("coredll.dll")]
		public static extern bool DuplicateHandle(
			int hSourceProcessHandle,  // handle to the source process
			int hSourceHandle,         // handle to duplicate
			int hTargetProcessHandle,  // handle to target process
			ref int lpTargetHandle,    // duplicate handle
			uint dwDesiredAccess,      // requested access for duplicate handle
			bool bInheritHandle,       // handle inheritance flag
			uint dwOptions             // optional actions
			);

		[DllImport("coredll.dll")]
		public static extern int GetLastError();

		[DllImport("coredll.dll")]
		public static extern short GetKeyState(int nVirtKey);

		[DllImport("iphlpapi.dll")]
		public static extern int GetAdaptersInfo(IntPtr pAdapterInfo, ref Int64 pBufOutLen);

		[DllImport("iphlpapi.dll")]
		public static extern int GetPerAdapterInfo(UInt64 IfIndex, ref IP_PER_ADAPTER_INFO pPerAdapterInfo, ref Int64 pOutBufLen);

		/// <summary>
		/// SetLastError lets the failure code be read with Marshal.GetLastWin32Error after the
		/// call.
		/// </summary>
		[DllImport("coredll.dll", EntryPoint="DeviceIoControl", SetLastError=true)]
		internal extern static int DeviceIoControlCE(int hDevice, int dwIoControlCode, 
			IntPtr lpInBuffer, int nInBufferSize, IntPtr lpOutBuffer, int nOutBufferSize, 
			ref int lpBytesReturned, IntPtr lpOverlapped);

		[DllImport("coredll.dll")]
		public static extern int AllKeys(bool bEnable);
 
		/// <summary>
		/// Same as SetWindowsHookEx but the WH_KEYBOARD hook is for desktop versions only. For CE use WH_KEYBOARD_LL.
		/// </summary>
		/// <param name="type">idHook argument</param>
		/// <param name="hookProc">lpfn argument</param>
		/// <param name="hInstance">hMod argument</param>
		/// <param name="m">dwThreadId argument</param>
		/// <returns>Hook id</returns>
		[DllImport("coredll.dll")]
		public static extern int SetWindowsHookEx(int type,
			CEAPI.HookProc hookProc, System.IntPtr hInstance, int m);

		// GetModuleHandle - Win32
		[DllImport("coredll.dll")]
		public static extern IntPtr GetModuleHandle(string mod); 

		/// <summary>
		/// Hook procedures pass events on through this call; the HookProc delegate given to
		/// SetWindowsHookEx must stay referenced in managed code while the hook is installed,
		/// because the native side keeps just a function pointer that the garbage collector does
		/// not track.
		/// </summary>
		[DllImport("coredll.dll")]
		public static extern int CallNextHookEx(CEAPI.HookProc hhk,
			int nCode, IntPtr wParam, IntPtr lParam);
		
		[DllImport("coredll.dll")]
		public static extern int GetCurrentThreadId();

		// UnhookWindowsHookEx - Win32 CE (KEYBOARD_LL hooks only)
		// Call this at final termination to unhook.
		[DllImport("coredll.dll", SetLastError=true)]
		public static extern int UnhookWindowsHookEx(int idHook);
	}
}
