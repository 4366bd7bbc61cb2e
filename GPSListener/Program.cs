using System;
using System.Windows.Forms;

namespace GPSListener
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [MTAThread]
        static void Main()
        {
            // Blocks here, running the message loop until this form closes.
            Application.Run(new GPS_Listener());
        }
    }
}
