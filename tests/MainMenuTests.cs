/*
 * Opens the menu form and checks its button layout in the upright and the rotated screen
 * orientation, then clicks its buttons. Buttons for programs that are present must start them,
 * hide the menu while they run and show it again once they end; the child process is found by
 * scanning /proc. Buttons for the remaining programs must each give an error while the menu stays
 * open, and Quit must dispose the form.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DorsaBex.Windows.Forms;
using IMan_MainMenu;
using Xunit;

namespace DorsaBex.IMan.Tests
{
    public class MainMenuTests
    {
        /// <summary>
        /// The menu's eleven image buttons, looked up by field name.
        /// </summary>
        static readonly string[] Buttons = { "ButtonCOMMessenger", "ButtonGPSListener", "ButtonReadAndStore", "ButtonBarcodePrinter",
            "ButtonKeyboardTest", "ButtonNetworkTestClient", "ButtonReadersManager", "ButtonSystemInfo", "ButtonBluetooth", "ButtonSVProg", "ButtonQuit" };

        static VerticaliManMenu Start()
        {
            return Ui.Show(new VerticaliManMenu());
        }

        [Fact]
        public void MenuOpensFullScreenWithItsImageButtonsInEitherGrid()
        {
            VerticaliManMenu menu = Start();
            Assert.Equal(FormBorderStyle.None, menu.FormBorderStyle);
            List<ImageButton> buttons = Buttons.Select(name => Ui.Get<ImageButton>(menu, name)).ToList();
            // Every button carries a background and a foreground image of 73 by 65.
            Assert.All(buttons, b => Assert.Equal(new Size(73, 65), b.BackgroundImage.Size));
            Assert.All(buttons, b => Assert.Equal(new Size(73, 65), b.ForegroundImage.Size));
            Assert.Equal(new Point(241, 144), Ui.Get<ImageButton>(menu, "ButtonQuit").Location);
            // Eleven distinct locations mean no two buttons sit at the same place in the grid.
            Assert.Equal(11, buttons.Select(b => b.Location).Distinct().Count());
            menu.Close();

            // Rotating to Right before opening the form again gives the other grid, where Quit
            // moves from (241, 144) to (162, 223).
            CEAPI.SetCurrentScreenOrientation(CEAPI.ScreenOrientation.Right);
            menu = Start();
            Assert.Equal(new Point(162, 223), Ui.Get<ImageButton>(menu, "ButtonQuit").Location);
            Assert.Equal(new Point(4, 223), Ui.Get<ImageButton>(menu, "ButtonCOMMessenger").Location);
            menu.Close();
            // Orientation is set back to Top, so later tests open the menu in the upright layout
            // checked first.
            CEAPI.SetCurrentScreenOrientation(CEAPI.ScreenOrientation.Top);
        }

        /// <summary>The process running the program file, once it is there.</summary>
        static Process Running(string program)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Searches for up to 20 s, trying again every 100 ms.
            while (watch.ElapsedMilliseconds < 20000)
            {
                foreach (string dir in Directory.GetDirectories("/proc"))
                {
                    int pid;
                    // Only the numeric entries under /proc are processes.
                    if (!int.TryParse(Path.GetFileName(dir), out pid)) continue;
                    // A process can end between the listing and the read, which makes the read
                    // throw; such entries are skipped.
                    try
                    {
                        // cmdline holds the arguments separated by NUL bytes. A separator before
                        // the name and a NUL after it match an argument whose path ends in exactly
                        // that file name, not in a longer name that contains it.
                        if (File.ReadAllText(dir + "/cmdline").Contains(Path.DirectorySeparatorChar + program + "\0"))
                            return Process.GetProcessById(pid);
                    }
                    catch (Exception) { }
                }
                Thread.Sleep(100);
            }
            // Null after 20 s lets the caller report which program did not start.
            return null;
        }

        [Fact]
        public void EachProgramButtonStartsItsProgramWhileTheMenuHides()
        {
            VerticaliManMenu menu = Start();
            string[,] programs = { { "ButtonCOMMessenger", "com_messenger.exe" }, { "ButtonGPSListener", "gpslistener.exe" },
                { "ButtonReadAndStore", "read&store.exe" }, { "ButtonBarcodePrinter", "barcodeprinter.exe" },
                { "ButtonNetworkTestClient", "NetworkTestClient.exe" }, { "ButtonBluetooth", "BluetoothComTest.exe" } };
            for (int i = 0; i < programs.GetLength(0); i++)
            {
                string program = programs[i, 1];
                Ui.Bounded(() => Ui.Click(Ui.Get<ImageButton>(menu, programs[i, 0])));
                Process child = Running(program);
                Assert.True(child != null, program + " did not start");
                // After 1.5 s the child must still be running and the menu must be hidden.
                Ui.Pump(1500);
                Assert.False(child.HasExited, program + " did not keep running");
                Assert.False(menu.Visible, "the menu stayed visible while " + program + " ran");
                child.Kill();
                // Killing the child must bring the menu back within 10 s, before the next button
                // is tried.
                Assert.True(Ui.Until(() => menu.Visible, 10000), "the menu did not come back after " + program);
            }
            menu.Close();
        }

        [Fact]
        public void ProgramsOutsideTheProjectCannotStartAndQuitCloses()
        {
            using (Modal modal = new Modal())
            {
                VerticaliManMenu menu = Start();
                foreach (string button in new[] { "ButtonKeyboardTest", "ButtonReadersManager", "ButtonSystemInfo", "ButtonSVProg" })
                    Ui.Click(Ui.Get<ImageButton>(menu, button));
                Assert.Equal(4, modal.Messages.Count);
                // These four buttons name programs outside the project, so each click gives one
                // error text and none of them hides the menu.
                Assert.All(modal.Messages, m => Assert.StartsWith("Couldn't start executable: ", m));
                // The third button, ButtonSystemInfo, names ctlpnl.exe in its error.
                Assert.EndsWith("ctlpnl.exe", modal.Messages[2]);
                Assert.True(menu.Visible);
                Ui.Click(Ui.Get<ImageButton>(menu, "ButtonQuit"));
                // Quit disposes the form instead of only hiding it.
                Assert.True(menu.IsDisposed);
            }
        }
    }
}
