/*
 * Runs the network test form on an MTA thread; any unhandled exception is written to the console,
 * which then waits for an input line.
 */
using System;
using System.Windows.Forms;

namespace DorsaBex.IMan
{
    static class Program
    {
        [MTAThread]
        static void Main()
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            Application.Run(new NetworkTestClient());
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Console.WriteLine(e.ExceptionObject.ToString());
            Console.ReadLine();
        }
    }
}
