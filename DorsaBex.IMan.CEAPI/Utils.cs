using System;
using System.Drawing;
using System.Windows.Forms;

namespace DorsaBex.IMan
{
	public class Utils
	{
		/// <summary>
		/// Places the window in the middle of the screen's working area.
		/// </summary>
		public static void CenterWindow(Form window)
		{
			Rectangle screen = Screen.PrimaryScreen.WorkingArea;
			window.StartPosition = FormStartPosition.Manual;
			window.Location = new Point(
				screen.Left + (screen.Width - window.Width) / 2,
				screen.Top + (screen.Height - window.Height) / 2);
		}
	}
}
