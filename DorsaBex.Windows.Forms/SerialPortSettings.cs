using System;
using System.Drawing;
using System.Windows.Forms;
using DorsaBex.IMan;
using DorsaBex.IMan.IO.Ports;

namespace DorsaBex.Windows.Forms
{
	/// <summary>
	/// Shows and edits the settings of a serial port. Apply builds a new port from the fields,
	/// makes it the Port and raises SettingsChanged.
	/// </summary>
	public class SerialPortSettings : UserControl
	{
		public delegate void SerialPortSettingsChangedEventHandler(object sender, EventArgs args);

		/// <summary>
		/// Raised after Port holds a new port: when Apply is pressed or another port is set.
		/// </summary>
		public event SerialPortSettingsChangedEventHandler SettingsChanged;

		private SerialPort m_port;
		private bool m_vertical_layout;

		private Label[] m_labels = new Label[6];
		private ComboBox PortNameComboBox = new ComboBox();
		private ComboBox BaudRateComboBox = new ComboBox();
		private ComboBox DataBitsComboBox = new ComboBox();
		private ComboBox ParityComboBox = new ComboBox();
		private ComboBox StopBitsComboBox = new ComboBox();
		private ComboBox HandshakeComboBox = new ComboBox();
		private Button ApplyButton = new Button();

		public SerialPortSettings()
		{
			string[] captions = { "Port:", "Baud rate:", "Data bits:", "Parity:", "Stop bits:", "Handshake:" };
			ComboBox[] fields = Fields;
			for (int i = 0; i < fields.Length; i++)
			{
				m_labels[i] = new Label();
				m_labels[i].Text = captions[i];
				m_labels[i].Size = new Size(68, 20);
				fields[i].Size = new Size(80, 23);
				fields[i].DropDownStyle = ComboBoxStyle.DropDownList;
				Controls.Add(m_labels[i]);
				Controls.Add(fields[i]);
			}

			PortNameComboBox.DropDownStyle = ComboBoxStyle.DropDown;
			PortNameComboBox.Items.AddRange(SerialPort.GetPortNames());
			BaudRateComboBox.DropDownStyle = ComboBoxStyle.DropDown;
			BaudRateComboBox.Items.AddRange(new object[] { "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200" });
			DataBitsComboBox.Items.AddRange(new object[] { "5", "6", "7", "8" });
			ParityComboBox.Items.AddRange(Enum.GetNames(typeof(CEAPI.Parity)));
			StopBitsComboBox.Items.AddRange(Enum.GetNames(typeof(CEAPI.StopBits)));
			HandshakeComboBox.Items.AddRange(Enum.GetNames(typeof(Handshake)));

			ApplyButton.Text = "Apply";
			ApplyButton.Size = new Size(72, 25);
			ApplyButton.Click += new EventHandler(ApplyButton_Click);
			Controls.Add(ApplyButton);

			UpdateControl();
			VerticalLayout = false;
		}

		private ComboBox[] Fields
		{
			get { return new ComboBox[] { PortNameComboBox, BaudRateComboBox, DataBitsComboBox, ParityComboBox, StopBitsComboBox, HandshakeComboBox }; }
		}

		/// <summary>
		/// The port shown. Setting null keeps the fields as they are; with none held, the getter
		/// builds a port from the fields and keeps it.
		/// </summary>
		public SerialPort Port
		{
			get
			{
				if (m_port == null)
				{
					m_port = PortFromFields();
				}
				return m_port;
			}
			set
			{
				bool changed = (value != null && value != m_port);
				m_port = value;
				if (m_port != null)
				{
					UpdateControl();
				}
				if (changed && SettingsChanged != null)
				{
					SettingsChanged(this, EventArgs.Empty);
				}
			}
		}

		private SerialPort PortFromFields()
		{
			SerialPort port = new SerialPort(PortNameComboBox.Text);
			port.BaudRate = int.Parse(BaudRateComboBox.Text);
			port.DataBits = int.Parse(DataBitsComboBox.Text);
			port.Parity = (CEAPI.Parity)Enum.Parse(typeof(CEAPI.Parity), ParityComboBox.Text);
			port.StopBits = (CEAPI.StopBits)Enum.Parse(typeof(CEAPI.StopBits), StopBitsComboBox.Text);
			port.Handshake = (Handshake)Enum.Parse(typeof(Handshake), HandshakeComboBox.Text);
			return port;
		}

		/// <summary>
		/// Shows the settings of the held port; with none held, the defaults of a new port.
		/// </summary>
		public void UpdateControl()
		{
			SerialPort port = (m_port != null) ? m_port : new SerialPort();
			PortNameComboBox.Text = port.PortName;
			BaudRateComboBox.Text = port.BaudRate.ToString();
			DataBitsComboBox.SelectedItem = port.DataBits.ToString();
			ParityComboBox.SelectedItem = port.Parity.ToString();
			StopBitsComboBox.SelectedItem = port.StopBits.ToString();
			HandshakeComboBox.SelectedItem = port.Handshake.ToString();
		}

		/// <summary>
		/// True puts every label above its field in one column (portrait), false puts label and
		/// field side by side in two columns (landscape).
		/// </summary>
		public bool VerticalLayout
		{
			get { return m_vertical_layout; }
			set
			{
				m_vertical_layout = value;
				SuspendLayout();
				ComboBox[] fields = Fields;
				for (int i = 0; i < fields.Length; i++)
				{
					if (m_vertical_layout)
					{
						m_labels[i].Location = new Point(4, 4 + i * 36);
						fields[i].Location = new Point(80, 2 + i * 36);
					}
					else
					{
						m_labels[i].Location = new Point(4 + (i / 3) * 155, 4 + (i % 3) * 30);
						fields[i].Location = new Point(74 + (i / 3) * 155, 2 + (i % 3) * 30);
					}
				}
				ApplyButton.Location = m_vertical_layout ? new Point(80, 4 + fields.Length * 36) : new Point(4, 94);
				ResumeLayout();
			}
		}

		private void ApplyButton_Click(object sender, EventArgs e)
		{
			Apply();
		}

		/// <summary>
		/// Makes a port built from the fields the Port. A bad field shows a message, puts the held
		/// port's settings back in the fields and returns false.
		/// </summary>
		internal bool Apply()
		{
			try
			{
				Port = PortFromFields();
				return true;
			}
			catch (FormatException)
			{
				MessageBox.Show("Invalid port settings", "Port settings", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
				UpdateControl();
				return false;
			}
		}
	}
}
