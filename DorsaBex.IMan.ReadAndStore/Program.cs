/*
 * Starts the message loop with the ReadAndStore form as main window.
 */
using System;
using System.Windows.Forms;

namespace DorsaBex.IMan
{
    static class Program
    {
        [MTAThread()]
        static void Main()
        {
            Application.Run(new ReadAndStore());
        }
    }
}
