using System;
using System.Drawing;
using System.Windows.Forms;
using DorsaBex.IMan.IO.Ports;
using DorsaBex.Windows.Forms;

namespace DorsaBex.IMan
{
	/// <summary>
	/// Modal dialog around a SerialPortSettings control, with OK and Cancel.
	/// </summary>
	public class PortSettingsWindow : Form
	{
		private SerialPortSettings PortSettings = new SerialPortSettings();
		private Button OKButton = new Button();
		private Button CancelButton = new Button();

		public PortSettingsWindow()
		{
			PortSettings.Location = new Point(0, 0);
			PortSettings.Size = new Size(310, 130);
			OKButton.Text = "OK";
			OKButton.DialogResult = DialogResult.OK;
			OKButton.Location = new Point(160, 134);
			OKButton.Size = new Size(72, 30);
			CancelButton.Text = "Cancel";
			CancelButton.DialogResult = DialogResult.Cancel;
			CancelButton.Location = new Point(236, 134);
			CancelButton.Size = new Size(72, 30);
			Controls.Add(PortSettings);
			Controls.Add(OKButton);
			Controls.Add(CancelButton);
			ClientSize = new Size(312, 168);
			Text = "Port settings";
			MaximizeBox = false;
			MinimizeBox = false;
			TopMost = true;
			Utils.CenterWindow(this);
		}

		/// <summary>
		/// Returns a new port built from the dialog's fields on OK, or null on Cancel or when a
		/// field is invalid (the control's message says so).
		/// </summary>
		public static SerialPort ShowPortSettingsDialog(SerialPort port)
		{
			PortSettingsWindow window = new PortSettingsWindow();
			window.PortSettings.Port = port;
			if (window.ShowDialog() != DialogResult.OK || !window.PortSettings.Apply())
			{
				return null;
			}
			return window.PortSettings.Port;
		}
	}
}
