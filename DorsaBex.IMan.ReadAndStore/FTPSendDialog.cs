/*
 * Uploads records to an FTP server from a small dialog. A Send click resolves the server name from
 * the parent form and opens a connection. The Connected event then logs in, changes directory,
 * writes the records to a local file named in the text box, uploads it and deletes the local copy,
 * advancing the progress bar through four steps. Failures and the final success go through
 * ShowError or ShowInfo, which show a message box and then call EndConnection to detach the error
 * handler, disconnect and re-enable the controls.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Net;
using DorsaBex.IMan.FTP;

namespace DorsaBex.IMan
{
	public class FTPSendDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label ConnectionStatusLabel;
		private System.Windows.Forms.Button SendButton;
		private System.Windows.Forms.ProgressBar ConnectionProgressBar;
		private System.Windows.Forms.TextBox FTPFilenameTextBox;
		/// <summary>
		/// Parent form that supplies the server address, port, credentials, destination directory
		/// and the records to save.
		/// </summary>
		private ReadAndStore _parent;
		private FtpConnection _ftp;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public FTPSendDialog(ReadAndStore parent)
		{
			InitializeComponent();
			_parent = parent;
			_ftp = new FtpConnection();
			_ftp.Timeout = 2000; // 2sec
			_ftp.PassiveMode = true;
			// Only Connected is wired here; CommandError is attached once a session is up and
			// detached in EndConnection, so command errors are reported only during a session.
			_ftp.Connected += new FtpConnection.FtpConnectedHandler(_ftp_Connected);
			Utils.CenterWindow(this);
		}


		/// <summary>
		/// A null response still reports an error. No status text is passed, so the label keeps its
		/// last step while the session is torn down.
		/// </summary>
		private void _ftp_CommandError(FtpConnection sender, FtpResponse response)
		{
			if( response != null )
			{
				ShowError(response.Text, "FTP error");
			}
			else
			{
				ShowError("Unknown FTP error", "FTP error");
			}
		}

		private delegate void _ftp_ConnectedDelegate(FtpConnection sender, IPEndPoint endpoint);
		private void _ftp_Connected(FtpConnection sender, IPEndPoint endpoint)
		{
			// Invoke re-runs this whole method synchronously on the form's thread. The login and
			// upload below therefore run there, and the helpers' own InvokeRequired checks pass
			// straight through.
			if( this.InvokeRequired == true )
			{
				this.Invoke(new _ftp_ConnectedDelegate(_ftp_Connected), new object[]{sender, endpoint});
				return;
			}
			_ftp.CommandError += new FtpConnection.FtpCommandErrorHandler(_ftp_CommandError);

			// Connection established
			SetStatus("Connected to: " + endpoint.ToString());
			SetProgress(1, 4);

			// Logging
			try
			{
				// Both a false result and an FtpException end the session through ShowError.
				if( _ftp.Login( _parent.LoginTextBox.Text, _parent.PasswordTextBox.Text ) == false )
				{
					ShowError("Login or password is incorrect",
						"Authentication error",
						"Authentication error");
					return;
				}
			}
			catch(FtpException ex)
			{
				ShowError("Authentication error:\n" + ex.Message,
					"Authentication error", "Authentication error");
				return;
			}

			// Loggin ok
			SetStatus("Logged on");
			SetProgress(2, 4);

				// Change directory:
			try
			{
				if( _ftp.ChangeWorkingDirectory(_parent.DestinationDirectoryTextBox.Text) == false )
				{
					ShowError("Cannot change remote directory.\nCheck if it exists.", "FTP error",
						"Wrong remote directory");
					return;
				}
			}
			catch(FtpException ex)
			{
				ShowError("FTP error:\n" + ex.Message, "FTP error", "FTP error");
				return;
			}

			SetStatus("Changed directory to: " + _parent.DestinationDirectoryTextBox.Text);
			SetProgress(3, 4);

			//--------------
			// Write records to file to be uploaded
			//--------------
			_parent.SaveRecordsToFile( FTPFilenameTextBox.Text );
			// The text box value serves as both the local path and the remote name in the
			// directory just entered.
			SetStatus( "Uploading..." );

			//--------------
			// Store(upload) file
			//--------------
			try
			{
				// Uploading
				if( _ftp.UploadFile( FTPFilenameTextBox.Text, FTPFilenameTextBox.Text ) == false )
				{
					ShowError( "Error while uploading file", "FTP error", "FTP error" );
					return;
				}
			}
			catch(FtpException ex)
			{
				ShowError( "Error while uploading file: " + ex.Message,
						   "FTP error", "FTP error" );
				return;
			}
			catch(IOException ex)
			{
				ShowError( "Error while opening file: " + ex.Message,
							"I/O error", "I/O error" );
				return;
			}
			finally
			{
				// Delete temporary file
				File.Delete( FTPFilenameTextBox.Text );
			}
			// The finally block deletes the local file on every outcome, so it exists only during
			// the upload. Reaching here means UploadFile returned true.
			ShowInfo("File uploaded", "FTP status", "Success");
		}

		/// <summary>
		/// Removing with a new delegate works because delegates for the same target and method
		/// compare equal. Progress drops to 0 of 4 on error and goes to 4 of 4 on success.
		/// </summary>
		private void EndConnection(bool error)
		{
			_ftp.CommandError -= new FtpConnection.FtpCommandErrorHandler(_ftp_CommandError);
			_ftp.Disconnect();
			EnableView( true );
			if( error == true )
				SetProgress(0, 4);
			else
				SetProgress(4, 4);
		}

		private delegate void SetStatusDelegate(string status);
		private void SetStatus(string status)
		{
			if( this.InvokeRequired == true )
			{
				this.Invoke( new SetStatusDelegate(SetStatus), new object[]{status} );
				return;
			}
			ConnectionStatusLabel.Text = status;
		}

		/// <summary>
		/// If message or caption is null, nothing happens, not even EndConnection. Otherwise the
		/// modal box blocks until it is dismissed, and only then are the status set and the session
		/// ended.
		/// </summary>
		private void ShowError(string message, string caption, string status)
		{
			if( message == null || caption == null )
				return;

			MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Stop,
				MessageBoxDefaultButton.Button1);
			if( status != null )
				SetStatus(status);
			EndConnection( true );
		}
		private void ShowError(string message, string caption)
		{
			ShowError(message, caption, null);
		}

		private void ShowInfo(string message, string caption, string status)
		{
			if( message == null || caption == null )
				return;

			MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Information,
				MessageBoxDefaultButton.Button1);
			if( status != null )
				SetStatus(status);
			EndConnection( false );
			// A successful upload closes the dialog after the session is ended.
			this.Close();
		}
		private void ShowInfo(string message, string caption)
		{
			ShowInfo(message, caption, null);
		}

		private delegate void SetProgressDelegate(int value, int max);
		private void SetProgress(int value, int max)
		{
			if( this.InvokeRequired == true )
			{
				this.Invoke( new SetProgressDelegate(SetProgress), new object[]{value, max} );
				return;
			}
			// Value is set before Maximum, so each value must fit the current Maximum. The first
			// call (1, 4) fits the designer's Maximum of 2 and then raises it to 4 for later
			// steps.
			ConnectionProgressBar.Value = value;
			ConnectionProgressBar.Maximum = max;
		}

		private delegate void EnableButtonDelegate(bool enable);
		private void EnableView(bool enable)
		{
			if( this.InvokeRequired == true )
			{
				this.Invoke( new EnableButtonDelegate(EnableView), new object[]{enable} );
				return;
			}
			SendButton.Enabled = enable;
			FTPFilenameTextBox.Enabled = enable;
		}

		private void SendButton_Click(object sender, System.EventArgs e)
		{
			// An empty name is refused before any network work. EnableView(false) below locks the
			// button and the name box until EndConnection re-enables them.
			if( FTPFilenameTextBox.Text.Length < 1 )
			{
				MessageBox.Show("You must specify filename to upload",
					"Error" ,MessageBoxButtons.OK, MessageBoxIcon.Warning,
					MessageBoxDefaultButton.Button1);
				FTPFilenameTextBox.Focus();
				return;
			}
			SetStatus("Connecting...");

			// Name to IP address
			EnableView(false);
			IPHostEntry hostEnt;
			try
			{
				hostEnt = Dns.GetHostEntry(_parent.ServerAddressTextBox.Text);
			}
			catch(System.Net.Sockets.SocketException ex)
			{
				ShowError("Server address couldn't be resolved: "+ex.Message, "DNS error", "DNS error");
				EnableView(true);
				return;
			}

			if( hostEnt.AddressList.Length < 1 )
			{
				ShowError("Server address couldn't be resolved",
					"DNS error", "DNS error");
				EnableView(true);
				return;
			}
			try
			{
				// Only the first resolved address is tried, and the decimal port from the parent's
				// NumericUpDown is truncated to int.
				SetStatus("Connecting to: " + hostEnt.AddressList[0].ToString() + "...");
				if( _ftp.Connect(new IPEndPoint(hostEnt.AddressList[0],
					(int)_parent.ServerPortNumericUpDown.Value)) == false )
				{
					ShowError("Couldn't initialize connection",
						"Connection error", "Connection error");
					EnableView(true);
					return;
				}
			}
			catch(FtpException ex)
			{
				ShowError("FTP interal error:\n" + ex.Message, "FTP error", "FTP error");
				EnableView(true);
			}
		}

		/// <summary>
		/// The default name is the local time to the minute: eight date digits, an underscore and
		/// four time digits, then .csv. Two sends within the same minute get the same default.
		/// </summary>
		private void FTPSendDialog_Load(object sender, System.EventArgs e)
		{
			FTPFilenameTextBox.Text =  System.DateTime.Now.ToString("yyyyMMdd_HHmm")+".csv";
			FTPFilenameTextBox.Focus();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			// The base Form disposal also disposes the child controls added in
			// InitializeComponent.
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.ConnectionStatusLabel = new System.Windows.Forms.Label();
			this.SendButton = new System.Windows.Forms.Button();
			this.ConnectionProgressBar = new System.Windows.Forms.ProgressBar();
			this.FTPFilenameTextBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// ConnectionStatusLabel
			// 
			this.ConnectionStatusLabel.Font = new System.Drawing.Font("Tahoma", 9F);
			this.ConnectionStatusLabel.Location = new System.Drawing.Point(4, 4);
			this.ConnectionStatusLabel.Name = "ConnectionStatusLabel";
			this.ConnectionStatusLabel.Size = new System.Drawing.Size(139, 32);
			this.ConnectionStatusLabel.Text = "Enter filename:";
			this.ConnectionStatusLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// SendButton
			// 
			this.SendButton.Location = new System.Drawing.Point(40, 94);
			this.SendButton.Name = "SendButton";
			this.SendButton.Size = new System.Drawing.Size(69, 30);
			this.SendButton.TabIndex = 1;
			this.SendButton.Text = "Send";
			this.SendButton.Click += new System.EventHandler(this.SendButton_Click);
			// 
			// ConnectionProgressBar
			// 
			this.ConnectionProgressBar.Location = new System.Drawing.Point(4, 68);
			this.ConnectionProgressBar.Maximum = 2;
			this.ConnectionProgressBar.Name = "ConnectionProgressBar";
			this.ConnectionProgressBar.Size = new System.Drawing.Size(139, 20);
			// 
			// FTPFilenameTextBox
			// 
			this.FTPFilenameTextBox.Location = new System.Drawing.Point(4, 39);
			this.FTPFilenameTextBox.Name = "FTPFilenameTextBox";
			this.FTPFilenameTextBox.Size = new System.Drawing.Size(139, 23);
			this.FTPFilenameTextBox.TabIndex = 3;
			// 
			// FTPSendDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(149, 131);
			this.Controls.Add(this.FTPFilenameTextBox);
			this.Controls.Add(this.ConnectionProgressBar);
			this.Controls.Add(this.SendButton);
			this.Controls.Add(this.ConnectionStatusLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FTPSendDialog";
			this.Text = "FTP upload";
			this.Load += new System.EventHandler(this.FTPSendDialog_Load);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
