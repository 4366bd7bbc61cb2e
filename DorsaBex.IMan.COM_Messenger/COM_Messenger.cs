/*
 * A Windows CE form that exchanges text or raw bytes with a serial port and echoes both directions
 * into a read-only console. Port settings are loaded from a ConfigurationManager into a
 * SerialPortSettings control at construction and written back on Closing. A settings change or
 * Closed closes the port, and the next send or Console-tab focus opens it again through
 * ConfigureSerialPort. Commands come from the text box, the BINARY and COMMAND dialogs or five
 * custom buttons, and SendCommand writes them and records their type in LastCommandType.
 * SerialPort_DataReceived reads that type to decide whether incoming bytes are gathered into
 * carriage-return lines or shown as one chunk per event.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using DorsaBex.IMan;

using IN = DorsaBex.IMan.CEAPI;
using WM = Microsoft.WindowsCE.Forms;
using DorsaBex.Windows.Forms;
using DorsaBex.IMan.IO.Ports;

namespace DorsaBex.IMan
{
	public class COM_Messenger : Form
	{
		/// <summary>
		/// Port in use; null until ConfigureSerialPort takes it from SerialPortSettings.Port, and
		/// set back to null by CloseSerialPort.
		/// </summary>
		private DorsaBex.IMan.IO.Ports.SerialPort _serial_port = null;

		/// <summary>
		/// Static, so every instance shares one configuration section; the constructor reads it and
		/// SaveConfiguration writes it, both with an empty prefix.
		/// </summary>
		private static ConfigurationManager configuration = new ConfigurationManager( "COM_Messenger" );
		/// <summary>
		/// Type of the most recently sent command, which picks the receive parsing mode; it starts
		/// as ASCII, so data that arrives before any send is assembled into lines.
		/// </summary>
		private SerialCommand.SerialCommandType LastCommandType = SerialCommand.SerialCommandType.ASCII;
		/// <summary>
		/// Received ASCII text not yet ended by '\r'. It is static and CloseSerialPort never clears
		/// it, so a partial line survives across events and port reopenings.
		/// </summary>
		private static StringBuilder _line_buffer_builder = new StringBuilder();

		private static IN.OrientationDetector orientation_detector;

		/// <summary>
		/// Command staged for the next Send; the CurrentCommand setter mirrors its text into
		/// CommandTextBox.
		/// </summary>
		private SerialCommand _current_command;

		private System.ComponentModel.IContainer components = null;
		private WM.InputPanel InputPanel;
		private TabControl TabControl;
		private TabPage SettingsTab;
		private TabPage ConsoleTab;
		private Button SendButton;
		private TextBox CommandTextBox;
		private TextBox ConsoleWindow;
		private ComboBox InputModeSelector;
		private Button CustomCommand5Button;
		private Button CustomCommand4Button;
		private Button CustomCommand3Button;
		private Button CustomCommand2Button;
		private Button CustomCommand1Button;
		private SerialPortSettings SerialPortSettings;

		/// <summary>
		/// Saved settings are read before UpdateControl so the control shows them. SettingsChanged
		/// is wired to CloseSerialPort, so the next send reopens the port with the new values.
		/// Check runs only after both orientation handlers are attached.
		/// </summary>
		public COM_Messenger()
		{
			this.InitializeComponent();

			this.SerialPortSettings.Port.ReadConfiguration( configuration, "" );
			this.SerialPortSettings.UpdateControl();
			this.SerialPortSettings.SettingsChanged += new SerialPortSettings.SerialPortSettingsChangedEventHandler( this.CloseSerialPort );

			orientation_detector = new IN.OrientationDetector( this );
			orientation_detector.OrientationChangedToHorizontal += new IN.OrientationDetector.OrientationChangedHandler( this.orientation_detector_OrientationChangedToHorizontal );
			orientation_detector.OrientationChangedToVertical += new IN.OrientationDetector.OrientationChangedHandler( this.orientation_detector_OrientationChangedToVertical );
			orientation_detector.Check();
		}

		/// <summary>
		/// Landscape layout for a 318x187 client, with the custom buttons stacked in a column at
		/// x=281, 26 pixels apart (y = 1, 27, 53, 79, 105). Switching to Normal and back to
		/// Maximized sizes the form to the new screen shape.
		/// </summary>
		private void orientation_detector_OrientationChangedToHorizontal( object sender, IN.ScreenOrientation previous_orientation, IN.ScreenOrientation current_orientation )
		{
			this.SuspendLayout();
			this.WindowState = FormWindowState.Normal;
			this.WindowState = FormWindowState.Maximized;

			this.SerialPortSettings.VerticalLayout = false;

			this.TabControl.Location = new Point( 0, 0 );
			this.TabControl.Size = new Size( 318, 187 );

			this.SettingsTab.Location = new Point( 4, 25 );
			this.SettingsTab.Size = new Size( 310, 158 );

			this.SerialPortSettings.Location = new Point( 0, 0 );
			this.SerialPortSettings.Size = new Size( 310, 158 );

			this.ConsoleTab.Location = new Point( 4, 25 );
			this.ConsoleTab.Size = new Size( 310, 158 );

			this.CustomCommand5Button.Location = new Point( 281, 105 );
			this.CustomCommand5Button.Size = new Size( 26, 23 );

			this.CustomCommand4Button.Location = new Point( 281, 79 );
			this.CustomCommand4Button.Size = new Size( 26, 23 );

			this.CustomCommand3Button.Location = new Point( 281, 53 );
			this.CustomCommand3Button.Size = new Size( 26, 23 );

			this.CustomCommand2Button.Location = new Point( 281, 27 );
			this.CustomCommand2Button.Size = new Size( 26, 23 );

			this.CustomCommand1Button.Location = new Point( 281, 1 );
			this.CustomCommand1Button.Size = new Size( 26, 23 );

			this.InputModeSelector.Location = new Point( 4, 132 );
			this.InputModeSelector.Size = new Size( 65, 23 );

			this.ConsoleWindow.Location = new Point( 0, 0 );
			this.ConsoleWindow.Size = new Size( 275, 126 );

			this.SendButton.Location = new Point( 263, 132 );
			this.SendButton.Size = new Size( 44, 23 );

			this.CommandTextBox.Location = new Point( 75, 132 );
			this.CommandTextBox.Size = new Size( 182, 23 );
			
			this.ResumeLayout();
			this.Invalidate();
		}

		/// <summary>
		/// Portrait layout for a 238x269 tab control. The custom buttons form a row at y=177, 32
		/// pixels apart (x = 75, 107, 139, 171, 203), and the text box and Send drop to a second
		/// row at y=206.
		/// </summary>
		private void orientation_detector_OrientationChangedToVertical( object sender, IN.ScreenOrientation previous_orientation, IN.ScreenOrientation current_orientation )
		{
			this.SuspendLayout();
			this.WindowState = FormWindowState.Normal;
			this.WindowState = FormWindowState.Maximized;

			this.SerialPortSettings.VerticalLayout = true;

			this.TabControl.Location = new Point( 0, 0 );
			this.TabControl.Size = new Size( 238, 269 );

			this.SettingsTab.Location = new Point( 4, 25 );
			this.SettingsTab.Size = new Size( 230, 240 );

			this.SerialPortSettings.Location = new Point( 0, 0 );
			this.SerialPortSettings.Size = new Size( 230, 240 );

			this.ConsoleTab.Location = new Point( 4, 25 );
			this.ConsoleTab.Size = new Size( 230, 240 );

			this.CustomCommand5Button.Location = new Point( 203, 177 );
			this.CustomCommand5Button.Size = new Size( 26, 23 );

			this.CustomCommand4Button.Location = new Point( 171, 177 );
			this.CustomCommand4Button.Size = new Size( 26, 23 );

			this.CustomCommand3Button.Location = new Point( 139, 177 );
			this.CustomCommand3Button.Size = new Size( 26, 23 );

			this.CustomCommand2Button.Location = new Point( 107, 177 );
			this.CustomCommand2Button.Size = new Size( 26, 23 );

			this.CustomCommand1Button.Location = new Point( 75, 177 );
			this.CustomCommand1Button.Size = new Size( 26, 23 );

			this.InputModeSelector.Location = new Point( 3, 177 );
			this.InputModeSelector.Size = new Size( 65, 23 );

			this.ConsoleWindow.Location = new Point( 3, 3 );
			this.ConsoleWindow.Size = new Size( 224, 168 );

			this.SendButton.Location = new Point( 186, 206 );
			this.SendButton.Size = new Size( 44, 23 );

			this.CommandTextBox.Location = new Point( 3, 206 );
			this.CommandTextBox.Size = new Size( 177, 23 );
			
			this.ResumeLayout();
			this.Invalidate();
		}

		/// <summary>
		/// Called from Closing, which runs before the Closed handler nulls Port in CloseSerialPort;
		/// when Port is already null, nothing is written.
		/// </summary>
		public void SaveConfiguration()
		{
			if ( this.SerialPortSettings.Port != null )
			{
				this.SerialPortSettings.Port.WriteConfiguration( configuration, "" );
			}
		}

		/// <summary>
		/// Used to convert typed text to bytes and received bytes to text; ConfigureSerialPort
		/// defaults it to ASCII when it is null.
		/// </summary>
		public System.Text.Encoding Encoding { get; set; }

		public SerialCommand CurrentCommand
		{
			get
			{
				return this._current_command;
			}

			// Assigning null leaves the text box as it is, so callers clear the text themselves.
			set
			{
				this._current_command = value;

				if ( this._current_command != null )
				{
					this.CommandTextBox.Text = this._current_command.ToString();
				}
			}
		}

		/// <summary>
		/// Returns at once if the current port is already open. If a port object exists but is
		/// closed, CloseSerialPort first discards it; the port is then taken again from the
		/// settings control and opened.
		/// </summary>
		private void ConfigureSerialPort()
		{
			if ( ( this._serial_port != null ) && ( ! this._serial_port.IsOpen ) )
			{
				this.CloseSerialPort( this, null );
			}
			else if ( ( this._serial_port != null ) && ( this._serial_port.IsOpen ) )
			{
				return;
			}

			this._serial_port = this.SerialPortSettings.Port;

			if ( this.Encoding == null )
			{
				this.Encoding = System.Text.Encoding.ASCII;
			}

			// A threshold of 1 raises DataReceived as soon as any byte arrives, so each event may
			// carry only part of a line.
			this._serial_port.ReceivedBytesThreshold = 1;
			this._serial_port.WriteBufferSize = 128;
			this._serial_port.ReadBufferSize = 128;
			// The port's own encoding stays ASCII whatever the Encoding property holds; that
			// property affects only the conversions this form does.
			this._serial_port.Encoding = System.Text.Encoding.ASCII;
			// The handler is attached each time a port is configured; CloseSerialPort detaches it
			// only if the port was open.
			this._serial_port.DataReceived += new SerialDataReceivedEventHandler( this.SerialPort_DataReceived );

			// result is reset on each pass, so a successful Open ends the loop.
			DialogResult result = DialogResult.Cancel;
			do
			{
				result = DialogResult.Cancel;
				try
				{
					this._serial_port.Open();
					this._serial_port.DiscardInBuffer();
					this._serial_port.DiscardOutBuffer();
					this.ConsoleWindow.Text += "<< Transmission start >>\r\n";
				}
				catch ( Exception ex )
				{
					// Retry, the default button, repeats the open. On Cancel the port stays closed
					// and SendCommand then returns false.
					result = MessageBox.Show( "Could not connect to " + this._serial_port.PortName + ": " + ex.Message, "Connection Error", MessageBoxButtons.RetryCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1 );
				}
			}
			while ( result == DialogResult.Retry );
		}

		/// <summary>
		/// Invoke blocks the port thread until the UI thread has handled the data, because the
		/// handler writes to ConsoleWindow. In ASCII mode, with chunks "OK" and then "\r\n", the
		/// first event buffers "OK" and shows nothing. The second finds '\r' at index 2, takes
		/// "OK\r", trims it to "OK" and leaves "\n" in the buffer. Only one line is taken per
		/// event, so a second '\r' in the same chunk waits for the next event.
		/// </summary>
		private void SerialPort_DataReceived( object sender, SerialDataReceivedEventArgs e )
		{
			if ( this.InvokeRequired )
			{
				this.Invoke( new SerialDataReceivedEventHandler( this.SerialPort_DataReceived ), new object[] { sender, e } );
				return;
			}

			DorsaBex.IMan.IO.Ports.SerialPort serial_port = ( DorsaBex.IMan.IO.Ports.SerialPort )sender;

			try
			{
				int bytes_read = 0;
				int new_line_index = -1;
				byte[] data = new byte[ serial_port.BytesToRead ];
				SerialCommand command = null;

				switch ( LastCommandType )
				{
					case SerialCommand.SerialCommandType.ASCII:
						bytes_read = serial_port.Read( data, 0, ( uint )data.Length );
						if ( bytes_read > 0 )
						{
							_line_buffer_builder.Append( this.Encoding.GetString( data, 0, data.Length ) );
						}

						new_line_index = _line_buffer_builder.ToString().IndexOf( '\r' );
						if ( new_line_index >= 0 )
						{
							string line = _line_buffer_builder.ToString().Substring( 0, new_line_index + 1 ).Trim();
							_line_buffer_builder.Remove( 0, new_line_index + 1 );
							command = new SerialCommand( this.Encoding.GetBytes( line ) );
							command.Type = SerialCommand.SerialCommandType.ASCII;
						}
						break;

					// In HEX mode no framing is applied: whatever bytes this event read are shown
					// as one command.
					case SerialCommand.SerialCommandType.HEX:
						bytes_read = serial_port.Read( data, 0, ( uint )data.Length );
						if ( bytes_read > 0 )
						{
							command = new SerialCommand( data );
							command.Type = SerialCommand.SerialCommandType.HEX;
						}
						break;
				}

				// A line that trims to nothing, such as a bare "\r", gives empty Data and is not
				// shown.
				if ( ( command != null ) && ( command.Data.Length > 0 ) )
				{
					// Starts a new console line when the text does not end in '\n'; a console
					// holding a single character is left as it is.
					if ( ( this.ConsoleWindow.TextLength > 1 ) && ( this.ConsoleWindow.Text[ this.ConsoleWindow.TextLength - 1 ] != '\n' ) )
					{
						this.ConsoleWindow.Text += "\r\n";
					}

					this.ConsoleWindow.Text += command.ToString( true );
				}
			}
			catch ( TimeoutException )
			{
				int bytes_read = 0;
				int new_line_index = -1;
				byte[] data = new byte[ serial_port.BytesToRead ];
				SerialCommand command = null;

				switch ( LastCommandType )
				{
					case SerialCommand.SerialCommandType.ASCII:
						bytes_read = serial_port.Read( data, 0, ( uint )data.Length );
						if ( bytes_read > 0 )
						{
							_line_buffer_builder.Append( this.Encoding.GetString( data, 0, data.Length ) );
						}

						new_line_index = _line_buffer_builder.ToString().IndexOf( '\r' );
						if ( new_line_index >= 0 )
						{
							string line = _line_buffer_builder.ToString().Substring( 0, new_line_index + 1 ).Trim();
							_line_buffer_builder.Remove( 0, new_line_index + 1 );
							command = new SerialCommand( this.Encoding.GetBytes( line ) );
							command.Type = SerialCommand.SerialCommandType.ASCII;
						}
						break;

					case SerialCommand.SerialCommandType.HEX:
						bytes_read = serial_port.Read( data, 0, ( uint )data.Length );
						if ( bytes_read > 0 )
						{
							command = new SerialCommand( data );
							command.Type = SerialCommand.SerialCommandType.HEX;
						}
						break;
				}

				if ( ( command != null ) && ( command.Data.Length > 0 ) )
				{
					if ( ( this.ConsoleWindow.TextLength > 1 ) && ( this.ConsoleWindow.Text[ this.ConsoleWindow.TextLength - 1 ] != '\n' ) )
					{
						this.ConsoleWindow.Text += "\r\n";
					}

					this.ConsoleWindow.Text += command.ToString( true );
				}
			}
		}

		/// <summary>
		/// The port is opened before the command is checked. Returns false for a null or empty
		/// command, a port left closed by Cancel or a write timeout, and true otherwise. Only true
		/// lets callers clear the input.
		/// </summary>
		private bool SendCommand( SerialCommand command )
		{
			try
			{
				this.ConfigureSerialPort();

				// ConfigureSerialPort has already run here, so a null command still opens the port
				// before false is returned.
				if ( command == null || command.Data.Length < 1 || ! this._serial_port.IsOpen )
				{
					return false;
				}

				if ( ( this.ConsoleWindow.TextLength > 1 ) && ( this.ConsoleWindow.Text[ this.ConsoleWindow.TextLength - 1 ] != '\n' ) )
				{
					this.ConsoleWindow.Text += "\r\n";
				}

				// Set before writing, so the reply to this command is parsed in the same mode.
				this.LastCommandType = command.Type;

				switch ( command.Type )
				{
					case SerialCommand.SerialCommandType.ASCII:
						// ASCII sends are echoed as ">text"; HEX sends use the plain ToString and
						// are wrapped in "><".
						this.ConsoleWindow.Text += ( ">" + command.ToString( true ) + "\r\n" );
						this._serial_port.WriteLine( command.Data, 0, command.Data.Length );
						break;

					case SerialCommand.SerialCommandType.HEX:
						this.ConsoleWindow.Text += ( ">" + command.ToString() + "<\r\n" );
						this._serial_port.Write( command.Data, 0, command.Data.Length );
						break;
				}
			}
			catch ( TimeoutException )
			{
				this.ConsoleWindow.Text += "<< Write timeout >>\r\n";
				return false;
			}

			// Return focus to console window.
			this.ConsoleWindow.Focus();

			return true;
		}

		/// <summary>
		/// A command staged by a dialog is sent unchanged; only when nothing is staged is one built
		/// from the text box. The input is cleared only when SendCommand returns true.
		/// </summary>
		private void SendButton_Click( object sender, EventArgs e )
		{
			if ( this.CurrentCommand == null )
			{
				this.CurrentCommand = new SerialCommand( ( this.Encoding ?? System.Text.Encoding.ASCII ).GetBytes( this.CommandTextBox.Text ) ) { Type = SerialCommand.SerialCommandType.ASCII };
			}

			if ( this.SendCommand( this.CurrentCommand ) )
			{
				this.CommandTextBox.Text = "";
				this.CurrentCommand = null;
			}
		}

		/// <summary>
		/// Enter or Return always builds a new ASCII command from the text, which replaces any
		/// command staged by a dialog.
		/// </summary>
		private void CommandTextBox_KeyPress( object sender, KeyPressEventArgs e )
		{
			if ( ( e.KeyChar == '\n' || e.KeyChar == '\r' ) )
			{
				if ( this.Encoding != null )
				{
					this.CurrentCommand = new SerialCommand( this.Encoding.GetBytes( this.CommandTextBox.Text ) ) { Type = SerialCommand.SerialCommandType.ASCII };
				}
				else
				{
					this.CurrentCommand = new SerialCommand( System.Text.Encoding.ASCII.GetBytes( this.CommandTextBox.Text ) ) { Type = SerialCommand.SerialCommandType.ASCII };
				}

				if ( this.SendCommand( this.CurrentCommand ) )
				{
					this.CommandTextBox.Text = "";
					this.CurrentCommand = null;
				}
			}
		}

		private void CommandTextBox_GotFocus( object sender, EventArgs e )
		{
			// In BINARY and COMMAND modes nothing is typed into the box. Once this focus change has
			// finished, focus moves to Send and a dialog sets CurrentCommand, as on a mode change.
			// ASCII mode shows the soft input panel.
			switch ( ( string )this.InputModeSelector.SelectedItem )
			{
				case "ASCII":
					this.InputPanel.Enabled = true;
					break;

				case "BINARY":
				case "COMMAND":
					this.BeginInvoke( new EventHandler( this.InputModeSelector_SelectedIndexChanged ), new object[] { sender, e } );
					break;
			}
		}

		/// <summary>
		/// Hides the input panel that GotFocus showed in ASCII mode; the other modes never show it.
		/// </summary>
		private void CommandTextBox_LostFocus( object sender, EventArgs e )
		{
			switch ( ( string )this.InputModeSelector.SelectedItem )
			{
				case "ASCII":
					this.InputPanel.Enabled = false;
					break;

				case "BINARY":
				case "COMMAND":
					break;
			}
		}

		/// <summary>
		/// Selecting index 0 chooses ASCII and raises SelectedIndexChanged, whose ASCII case does
		/// nothing.
		/// </summary>
		private void COM_Messenger_Load( object sender, EventArgs e )
		{
			this.InputModeSelector.SelectedIndex = 0;
		}

		/// <summary>
		/// Handles both SettingsChanged and Closed; BeginInvoke posts the work to the UI thread
		/// without waiting. The console is cleared only if an open port was closed. Both references
		/// are nulled in every case, so the next ConfigureSerialPort builds the port again.
		/// </summary>
		private void CloseSerialPort( object sender, EventArgs ee )
		{
			if ( this.InvokeRequired )
			{
				this.BeginInvoke( new EventHandler( this.CloseSerialPort ), new object[] { sender, ee } );
				return;
			}

			if ( ( this._serial_port != null ) && ( this._serial_port.IsOpen ) )
			{
				this._serial_port.DataReceived -= new SerialDataReceivedEventHandler( this.SerialPort_DataReceived );
				this._serial_port.Close();
				this.ConsoleWindow.Text = "";
			}

			this.SerialPortSettings.Port = null;
			this._serial_port = null;
		}


		/// <summary>
		/// Moves the caret to the end on every change so that the newest output stays in view.
		/// </summary>
		private void ConsoleWindow_TextChanged( object sender, EventArgs e )
		{
			this.ConsoleWindow.SelectionStart = this.ConsoleWindow.TextLength;
			this.ConsoleWindow.ScrollToCaret();
		}

		/// <summary>
		/// Opens the port only when the Console tab is selected and no port object exists; a closed
		/// but existing port is not retried here.
		/// </summary>
		private void TabControl_GotFocus( object sender, EventArgs e )
		{
			if ( this.TabControl.TabPages[ this.TabControl.SelectedIndex ] == this.ConsoleTab )
			{
				if ( this._serial_port == null )
				{
					this.ConfigureSerialPort();
				}
			}
		}

		/// <summary>
		/// BINARY passes the staged command into the dialog, as HEX, so it can be edited; COMMAND
		/// opens a fresh picker. A null result clears CurrentCommand but leaves the text box
		/// unchanged, as the setter does not touch it for null.
		/// </summary>
		private void InputModeSelector_SelectedIndexChanged( object sender, EventArgs e )
		{
			switch ( ( string )this.InputModeSelector.SelectedItem )
			{
				case "ASCII":
					break;

				case "BINARY":
					this.SendButton.Focus();
					this.CurrentCommand = BinaryCommandDialog.ShowInputDialog( this.CurrentCommand, SerialCommand.SerialCommandType.HEX );
					break;

				case "COMMAND":
					this.SendButton.Focus();
					this.CurrentCommand = CommandSelectionDialog.ShowInputDialog();
					break;
			}
		}

		/// <summary>
		/// Maps each custom button to its command; it starts empty and is held only in memory,
		/// since SaveConfiguration writes only the port settings.
		/// </summary>
		private Dictionary<System.Windows.Forms.Button, SerialCommand> _custom_command_map = new Dictionary<Button,SerialCommand>();

		private void CustomCommandButton_Click( object sender, EventArgs e )
		{
			Button button = ( Button )sender;

			// If the SHORT_MSB bit of Ctrl's key state is clear and the button has a stored command, the
			// command is sent. Otherwise the picker opens, and a non-null pick replaces the
			// button's command.
			if ( ( IN.GetKeyState( IN.VK_CONTROL ) & IN.SHORT_MSB ) == 0 && this._custom_command_map.ContainsKey( button ) )
			{
				// The result of the send is ignored, and the button keeps its command either way.
				this.SendCommand( this._custom_command_map[ button ] );
			}
			else
			{
				SerialCommand command = CommandSelectionDialog.ShowInputDialog();
				if ( command != null )
				{
					this._custom_command_map[ button ] = command;
				}
			}
		}

		/// <summary>
		/// Saves the settings on Closing, before the Closed handler closes the port.
		/// </summary>
		private void COM_Messenger_Closing( object sender, System.ComponentModel.CancelEventArgs e )
		{
			this.SaveConfiguration();
		}

		/// <summary>
		/// Disposing components also disposes InputPanel, which was created inside that container.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( this.components != null ) )
			{
				this.components.Dispose();
			}

			base.Dispose( disposing );
		}

		/// <summary>
		/// Builds the control tree at the landscape sizes and wires every handler, including both
		/// Closing (save) and Closed (close the port).
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.InputPanel = new WM.InputPanel( this.components );
			this.TabControl = new TabControl();
			this.SettingsTab = new TabPage();
			this.SerialPortSettings = new SerialPortSettings();
			this.ConsoleTab = new TabPage();
			this.CustomCommand5Button = new Button();
			this.CustomCommand4Button = new Button();
			this.CustomCommand3Button = new Button();
			this.CustomCommand2Button = new Button();
			this.CustomCommand1Button = new Button();
			this.InputModeSelector = new ComboBox();
			this.ConsoleWindow = new TextBox();
			this.SendButton = new Button();
			this.CommandTextBox = new TextBox();
			this.TabControl.SuspendLayout();
			this.SettingsTab.SuspendLayout();
			this.ConsoleTab.SuspendLayout();
			this.SuspendLayout();

			this.TabControl.Controls.Add( this.SettingsTab );
			this.TabControl.Controls.Add( this.ConsoleTab );
			this.TabControl.Dock = DockStyle.Fill;
			this.TabControl.Location = new Point( 0, 0 );
			this.TabControl.Name = "TabControl";
			this.TabControl.SelectedIndex = 0;
			this.TabControl.Size = new Size( 318, 187 );
			this.TabControl.TabIndex = 8;
			this.TabControl.GotFocus += new EventHandler( this.TabControl_GotFocus );

			this.SettingsTab.Controls.Add( this.SerialPortSettings );
			this.SettingsTab.Location = new Point( 4, 25 );
			this.SettingsTab.Name = "SettingsTab";
			this.SettingsTab.Size = new Size( 310, 158 );
			this.SettingsTab.Text = "Settings";

			this.SerialPortSettings.AutoScroll = true;
			this.SerialPortSettings.Dock = DockStyle.Fill;
			this.SerialPortSettings.Location = new Point( 0, 0 );
			this.SerialPortSettings.Name = "SerialPortSettings";
			this.SerialPortSettings.Size = new Size( 310, 158 );
			this.SerialPortSettings.TabIndex = 0;
			this.SerialPortSettings.VerticalLayout = false;

			this.ConsoleTab.Controls.Add( this.CustomCommand5Button );
			this.ConsoleTab.Controls.Add( this.CustomCommand4Button );
			this.ConsoleTab.Controls.Add( this.CustomCommand3Button );
			this.ConsoleTab.Controls.Add( this.CustomCommand2Button );
			this.ConsoleTab.Controls.Add( this.CustomCommand1Button );
			this.ConsoleTab.Controls.Add( this.InputModeSelector );
			this.ConsoleTab.Controls.Add( this.ConsoleWindow );
			this.ConsoleTab.Controls.Add( this.SendButton );
			this.ConsoleTab.Controls.Add( this.CommandTextBox );
			this.ConsoleTab.Location = new Point( 4, 25 );
			this.ConsoleTab.Name = "ConsoleTab";
			this.ConsoleTab.Size = new Size( 310, 158 );
			this.ConsoleTab.Text = "Console";

			this.CustomCommand5Button.Location = new Point( 281, 105 );
			this.CustomCommand5Button.Name = "CustomCommand5Button";
			this.CustomCommand5Button.Size = new Size( 26, 23 );
			this.CustomCommand5Button.TabIndex = 8;
			this.CustomCommand5Button.Text = "C5";
			this.CustomCommand5Button.Click += new EventHandler( this.CustomCommandButton_Click );

			this.CustomCommand4Button.Location = new Point( 281, 79 );
			this.CustomCommand4Button.Name = "CustomCommand4Button";
			this.CustomCommand4Button.Size = new Size( 26, 23 );
			this.CustomCommand4Button.TabIndex = 7;
			this.CustomCommand4Button.Text = "C4";
			this.CustomCommand4Button.Click += new EventHandler( this.CustomCommandButton_Click );

			this.CustomCommand3Button.Location = new Point( 281, 53 );
			this.CustomCommand3Button.Name = "CustomCommand3Button";
			this.CustomCommand3Button.Size = new Size( 26, 23 );
			this.CustomCommand3Button.TabIndex = 6;
			this.CustomCommand3Button.Text = "C3";
			this.CustomCommand3Button.Click += new EventHandler( this.CustomCommandButton_Click );

			this.CustomCommand2Button.Location = new Point( 281, 27 );
			this.CustomCommand2Button.Name = "CustomCommand2Button";
			this.CustomCommand2Button.Size = new Size( 26, 23 );
			this.CustomCommand2Button.TabIndex = 5;
			this.CustomCommand2Button.Text = "C2";
			this.CustomCommand2Button.Click += new EventHandler( this.CustomCommandButton_Click );

			this.CustomCommand1Button.Location = new Point( 281, 1 );
			this.CustomCommand1Button.Name = "CustomCommand1Button";
			this.CustomCommand1Button.Size = new Size( 26, 23 );
			this.CustomCommand1Button.TabIndex = 4;
			this.CustomCommand1Button.Text = "C1";
			this.CustomCommand1Button.Click += new EventHandler( this.CustomCommandButton_Click );

			this.InputModeSelector.Items.Add( "ASCII" );
			this.InputModeSelector.Items.Add( "BINARY" );
			this.InputModeSelector.Items.Add( "COMMAND" );
			this.InputModeSelector.Location = new Point( 4, 132 );
			this.InputModeSelector.Name = "InputModeSelector";
			this.InputModeSelector.Size = new Size( 65, 23 );
			this.InputModeSelector.TabIndex = 3;
			this.InputModeSelector.SelectedIndexChanged += new EventHandler( this.InputModeSelector_SelectedIndexChanged );

			this.ConsoleWindow.Anchor = ( AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left );
			this.ConsoleWindow.Location = new Point( 0, 0 );
			this.ConsoleWindow.Multiline = true;
			this.ConsoleWindow.Name = "ConsoleWindow";
			this.ConsoleWindow.ReadOnly = true;
			this.ConsoleWindow.ScrollBars = ScrollBars.Vertical;
			this.ConsoleWindow.Size = new Size( 275, 126 );
			this.ConsoleWindow.TabIndex = 2;
			this.ConsoleWindow.TabStop = false;
			this.ConsoleWindow.TextChanged += new EventHandler( this.ConsoleWindow_TextChanged );

			this.SendButton.Location = new Point( 263, 132 );
			this.SendButton.Name = "SendButton";
			this.SendButton.Size = new Size( 44, 23 );
			this.SendButton.TabIndex = 0;
			this.SendButton.Text = "Send";
			this.SendButton.Click += new EventHandler( this.SendButton_Click );

			this.CommandTextBox.Location = new Point( 75, 132 );
			this.CommandTextBox.Name = "CommandTextBox";
			this.CommandTextBox.Size = new Size( 182, 23 );
			this.CommandTextBox.TabIndex = 1;
			this.CommandTextBox.GotFocus += new EventHandler( this.CommandTextBox_GotFocus );
			this.CommandTextBox.KeyPress += new KeyPressEventHandler( this.CommandTextBox_KeyPress );
			this.CommandTextBox.LostFocus += new EventHandler( this.CommandTextBox_LostFocus );

			this.AutoScaleDimensions = new SizeF( 96F, 96F );
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.ClientSize = new Size( 318, 187 );
			this.Controls.Add( this.TabControl );
			this.Name = "COM_Messenger";
			this.Text = "COM Messenger (v 1.0.4)";
			this.WindowState = FormWindowState.Maximized;
			this.Load += new EventHandler( this.COM_Messenger_Load );
			this.Closed += new EventHandler( this.CloseSerialPort );
			this.Closing += new System.ComponentModel.CancelEventHandler( this.COM_Messenger_Closing );

			this.TabControl.ResumeLayout( false );
			this.SettingsTab.ResumeLayout( false );
			this.ConsoleTab.ResumeLayout( false );
			this.ResumeLayout( false );
		}
	}
}
