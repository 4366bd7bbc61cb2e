/*
 * Starts the message loop with Form1 as the application's main window.
 */
using System;
using System.Windows.Forms;

namespace BluetoothComTest
{
    static class Program
    {
        [MTAThread()]
        static void Main()
        {
            Application.Run(new Form1());
        }
    }
}
