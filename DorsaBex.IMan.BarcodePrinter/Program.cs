/*
 * Runs a BarcodePrinter form on the main thread until it closes.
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
			Application.Run(new BarcodePrinter());
        }
    }
}
