/*
 * Runs a VerticaliManMenu form as the main window on an MTA thread.
 */
using System;
using System.Windows.Forms;

namespace IMan_MainMenu
{
    static class Program
    {
        [MTAThread()]
        static void Main()
        {
            Application.Run(new VerticaliManMenu());
        }
    }
}
