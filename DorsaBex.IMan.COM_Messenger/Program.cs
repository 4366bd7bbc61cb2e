using System;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace DorsaBex.IMan
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [MTAThread()]
        static void Main()
        {
            // Runs the main form on this thread until it closes.
            Application.Run(new COM_Messenger());
        }
    }
}
