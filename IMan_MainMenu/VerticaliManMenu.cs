/*
 * Runs a full-screen launcher menu of eleven image buttons: ten start a separate program and one
 * closes the form. The constructor builds the designer controls, loads a pair of bitmaps for every
 * button from a Resources folder beside the executable, and then wires an OrientationDetector
 * whose vertical and horizontal events move the buttons into one of two fixed grids. Every launch
 * button goes through the string overload of StartApplication, which hides the menu only after the
 * child process has started and shows it again from the process's Exited event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Reflection;

using static DorsaBex.IMan.CEAPI;
using ScreenOrientation = DorsaBex.IMan.CEAPI.ScreenOrientation;

namespace IMan_MainMenu
{
    public partial class VerticaliManMenu : System.Windows.Forms.Form
    {

        /// <summary>
        /// Location is the program's file path. GetDirectoryName drops the trailing
        /// separator, so every launch path below is joined to it with Path.Combine.
        /// </summary>
        private string application_directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);


        /// <summary>
        /// Static, so all instances of the form share one detector; each constructor call replaces
        /// it with a detector bound to the newest form.
        /// </summary>
        private static OrientationDetector orientation_detector;

        /// <summary>
        /// InitializeComponent must run before LoadIcons, because LoadIcons assigns images to
        /// buttons that only exist once the designer code has created them.
        /// </summary>
        public VerticaliManMenu()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            LoadIcons();

            orientation_detector = new OrientationDetector(this);
            // Both layout handlers are attached before Check is called, so if Check reports an
            // orientation, the matching placement routine already receives it.
            orientation_detector.OrientationChangedToVertical += new OrientationDetector.OrientationChangedHandler(PlaceControlsVertically);
            orientation_detector.OrientationChangedToHorizontal += new OrientationDetector.OrientationChangedHandler(PlaceControlsHorizontally);
            orientation_detector.Check();
        }

        //------------------------------------------------
        //function: LoadIcons
        //------------------------------------------------
        private void LoadIcons()
        {
            // For a directory D the prefix becomes D, then Resources, then a trailing separator,
            // so file names below can be appended by plain concatenation; if the directory string
            // is empty, the prefix stays empty and bitmaps are opened by bare file name.
            string ApplicationDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (ApplicationDirectory.Length > 0) ApplicationDirectory = Path.Combine(ApplicationDirectory, "Resources") + Path.DirectorySeparatorChar;

            // Each button takes two bitmaps, BackgroundImage from the plain name and
            // ForegroundImage from the _nohl variant; a missing file makes the Bitmap constructor
            // throw, and because this runs inside the constructor, the form is then never created.
            ButtonCOMMessenger.BackgroundImage = new Bitmap(ApplicationDirectory + "terminal.png");
            ButtonCOMMessenger.ForegroundImage = new Bitmap(ApplicationDirectory + "terminal_nohl.png");

            ButtonGPSListener.BackgroundImage = new Bitmap(ApplicationDirectory + "gps_listener.png");
            ButtonGPSListener.ForegroundImage = new Bitmap(ApplicationDirectory + "gps_listener_nohl.png");

            ButtonReadAndStore.BackgroundImage = new Bitmap(ApplicationDirectory + "read_and_store.png");
            ButtonReadAndStore.ForegroundImage = new Bitmap(ApplicationDirectory + "read_and_store_nohl.png");

            ButtonBarcodePrinter.BackgroundImage = new Bitmap(ApplicationDirectory + "barcode_printer.png");
            ButtonBarcodePrinter.ForegroundImage = new Bitmap(ApplicationDirectory + "barcode_printer_nohl.png");

            ButtonKeyboardTest.BackgroundImage = new Bitmap(ApplicationDirectory + "keyboard_test.png");
            ButtonKeyboardTest.ForegroundImage = new Bitmap(ApplicationDirectory + "keyboard_test_nohl.png");

            ButtonNetworkTestClient.BackgroundImage = new Bitmap(ApplicationDirectory + "network_test.png");
            ButtonNetworkTestClient.ForegroundImage = new Bitmap(ApplicationDirectory + "network_test_nohl.png");

            ButtonReadersManager.BackgroundImage = new Bitmap(ApplicationDirectory + "readers_manager.png");
            ButtonReadersManager.ForegroundImage = new Bitmap(ApplicationDirectory + "readers_manager_nohl.png");

            ButtonSystemInfo.BackgroundImage = new Bitmap(ApplicationDirectory + "system_info.png");
            ButtonSystemInfo.ForegroundImage = new Bitmap(ApplicationDirectory + "system_info_nohl.png");

            ButtonBluetooth.BackgroundImage = new Bitmap(ApplicationDirectory + "bluetooth.png");
            ButtonBluetooth.ForegroundImage = new Bitmap(ApplicationDirectory + "bluetooth_nohl.png");

            ButtonSVProg.BackgroundImage = new Bitmap(ApplicationDirectory + "svprog.png");
            ButtonSVProg.ForegroundImage = new Bitmap(ApplicationDirectory + "svprog_nohl.png");

            ButtonQuit.BackgroundImage = new Bitmap(ApplicationDirectory + "exit.png");
            ButtonQuit.ForegroundImage = new Bitmap(ApplicationDirectory + "exit_nohl.png");
        }

        /// <summary>
        /// Places the buttons so they match horizontal screen orientation.
        /// Buttons are all placed manually.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="previous_orientation"></param>
        /// <param name="current_orientation"></param>
        private void PlaceControlsHorizontally(object sender, ScreenOrientation previous_orientation, ScreenOrientation current_orientation)
        {
            // Suspend layout to speed up process
            this.SuspendLayout();

            // Maximize screen to compute properly
            this.WindowState = FormWindowState.Normal;
            // Passing through Normal first makes the Maximized assignment a real state change
            // instead of a repeat of the current value, so the window is resized to the screen's
            // new dimensions before the buttons are placed.
            this.WindowState = FormWindowState.Maximized;

            // These are the designer's coordinates: a four-column by three-row grid with columns
            // at x = 4, 83, 162, 241 (73-pixel buttons plus 6-pixel gaps) and rows at y = 3, 73,
            // 144; the right edge is 241 + 73 = 314 and the bottom is 144 + 65 = 209, inside the
            // 320 by 212 client size; the cell at (162, 144) stays empty.
            this.ButtonQuit.Location = new Point(241, 144);
            this.ButtonQuit.Size = new Size(73, 65);
            this.ButtonSVProg.Location = new Point(162, 73);
            this.ButtonSVProg.Size = new Size(73, 65);
            this.ButtonBluetooth.Location = new Point(241, 3);
            this.ButtonBluetooth.Size = new Size(73, 65);
            this.ButtonSystemInfo.Location = new Point(241, 73);
            this.ButtonSystemInfo.Size = new Size(73, 65);
            this.ButtonReadersManager.Location = new Point(4, 3);
            this.ButtonReadersManager.Size = new Size(73, 65);
            this.ButtonNetworkTestClient.Location = new Point(83, 73);
            this.ButtonNetworkTestClient.Size = new Size(73, 65);
            this.ButtonKeyboardTest.Location = new Point(4, 73);
            this.ButtonKeyboardTest.Size = new Size(73, 65);
            this.ButtonBarcodePrinter.Location = new Point(162, 3);
            this.ButtonBarcodePrinter.Size = new Size(73, 65);
            this.ButtonReadAndStore.Location = new Point(83, 3);
            this.ButtonReadAndStore.Size = new Size(73, 65);
            this.ButtonGPSListener.Location = new Point(4, 144);
            this.ButtonGPSListener.Size = new Size(73, 65);
            this.ButtonCOMMessenger.Location = new Point(83, 144);
            this.ButtonCOMMessenger.Size = new Size(73, 65);

            // Resume layout
            this.ResumeLayout();
            // Refresh form
            this.Invalidate();
        }

        /// <summary>
        /// Places the buttons so they match vertical screen orientation.
        /// Buttons are all placed manually.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="previous_orientation"></param>
        /// <param name="current_orientation"></param>
        private void PlaceControlsVertically(object sender, ScreenOrientation previous_orientation, ScreenOrientation current_orientation)
        {
            // Suspend layout to speed up process
            this.SuspendLayout();

            // Maximize screen to compute properly
            this.WindowState = FormWindowState.Normal;
            // Same Normal-then-Maximized toggle as the horizontal layout, so the client area
            // reflects the portrait dimensions.
            this.WindowState = FormWindowState.Maximized;

            this.label1.Location = new Point(0, 0);
            this.label1.Size = new Size(100, 23);
            this.button1.Location = new Point(0, 0);
            this.button1.Size = new Size(75, 23);
            // A three-column by four-row grid: columns at x = 4, 83, 162 and rows at y = 5, 77,
            // 150, 223 (a 73-pixel step after the first row), so it needs about 235 by 288 pixels;
            // the cell at (83, 223) stays empty, and buttons occupy different cells than in the
            // horizontal grid.
            this.ButtonQuit.Location = new Point(162, 223);
            this.ButtonQuit.Size = new Size(73, 65);
            this.ButtonSVProg.Location = new Point(83, 150);
            this.ButtonSVProg.Size = new Size(73, 65);
            this.ButtonBluetooth.Location = new Point(4, 77);
            this.ButtonBluetooth.Size = new Size(73, 65);
            this.ButtonSystemInfo.Location = new Point(162, 150);
            this.ButtonSystemInfo.Size = new Size(73, 65);
            this.ButtonReadersManager.Location = new Point(4, 5);
            this.ButtonReadersManager.Size = new Size(73, 65);
            this.ButtonNetworkTestClient.Location = new Point(162, 77);
            this.ButtonNetworkTestClient.Size = new Size(73, 65);
            this.ButtonKeyboardTest.Location = new Point(83, 77);
            this.ButtonKeyboardTest.Size = new Size(73, 65);
            this.ButtonBarcodePrinter.Location = new Point(162, 5);
            this.ButtonBarcodePrinter.Size = new Size(73, 65);
            this.ButtonReadAndStore.Location = new Point(83, 5);
            this.ButtonReadAndStore.Size = new Size(73, 65);
            this.ButtonGPSListener.Location = new Point(4, 150);
            this.ButtonGPSListener.Size = new Size(73, 65);
            this.ButtonCOMMessenger.Location = new Point(4, 223);
            this.ButtonCOMMessenger.Size = new Size(73, 65);

            // Resume layout
            this.ResumeLayout();
            // Refresh form
            this.Invalidate();
        }

        /// <summary>
        /// In-process variant: the menu comes back when the given form raises Closed, and the
        /// handler is attached before Show so even a form that closes at once restores the menu.
        /// </summary>
        private void StartApplication(Form app)
        {
            app.Closed += new EventHandler((s, ea) => { this.Show(); });

            app.Show();
            this.Hide();
        }

        /// <summary>
        /// The menu hides while the child process runs and shows again from its Exited event, so
        /// the UI thread is not blocked in the meantime.
        /// </summary>
        private void StartApplication(string file_path, string args)
        {
            // A fresh Process object is used for each launch; it is disposed either on a failed
            // start or from its own Exited handler.
            Process application_process = new Process();
            if (application_process == null)
            {
                MessageBox.Show("Couldn't start executable: " + file_path, "Process error",
                                MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                return;

            }

            // Exited is only raised when EnableRaisingEvents is true, so this must be set before
            // Start.
            application_process.EnableRaisingEvents = true;
            // Exited is raised on another thread; Invoke shows the menu on the UI thread, whether
            // the child ended normally or not.
            application_process.Exited += new EventHandler((s, ea) => { this.Invoke(new MethodInvoker(this.Show)); application_process.Dispose(); });
            // file_path and args are passed through unchanged; a bare name such as the control
            // panel executable is left for the operating system to locate.
            application_process.StartInfo = new ProcessStartInfo(file_path, args);
            try
            {
                // Start returning false is treated like an error: the process object is disposed
                // and the early return skips Hide, so the menu stays visible.
                if (!application_process.Start())
                {
                    application_process.Dispose();
                    MessageBox.Show("Couldn't start executable: " + file_path, "Process error",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    return;
                }
            }
            catch (Exception)
            {
                // Any exception from Start lands here and is reported under the "File not found"
                // caption whatever its actual cause.
                application_process.Dispose();
                MessageBox.Show("Couldn't start executable: " + file_path, "File not found",
                                MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                return;
            }

            // Hiding happens only after a successful start, so every failure path above leaves the
            // menu on screen.
            this.Hide();
        }

        private void MainWindow_Load(object sender, System.EventArgs e)
        {
        }
        
        private void ButtonCOMMessenger_Click(object sender, System.EventArgs e)
        {
            // Bundled tools are resolved against application_directory, so they are found however
            // the current directory is set.
            StartApplication(Path.Combine(application_directory, "com_messenger.exe"), "");
        }

        private void ButtonGPSListener_Click(object sender, System.EventArgs e)
        {
            StartApplication(Path.Combine(application_directory, "gpslistener.exe"), "");
        }

        private void ButtonReadAndStore_Click(object sender, System.EventArgs e)
        {
            StartApplication(Path.Combine(application_directory, "read&store.exe"), "");
        }

        private void ButtonBarcodePrinter_Click(object sender, System.EventArgs e)
        {
            StartApplication(Path.Combine(application_directory, "barcodeprinter.exe"), "");
        }

        private void ButtonKeyboardTest_Click(object sender, System.EventArgs e)
        {
            StartApplication(Path.Combine(application_directory, "keyboardtest.exe"), "");
        }

        private void ButtonNetworkTestClient_Click(object sender, System.EventArgs e)
        {
            StartApplication(Path.Combine(application_directory, "NetworkTestClient.exe"), "");
        }

        private void ButtonQuit_Click(object sender, System.EventArgs e)
        {
            // Closing the menu form does not stop child processes that were already started from
            // it.
            Close();
        }

        private void ButtonReadersManager_Click(object sender, System.EventArgs e)
        {
            // Unlike the bundled tools, this launch uses a fixed absolute path instead of the
            // application directory.
            StartApplication("\\Windows\\RdMgr.exe", "");
        }

        private void ButtonSystemInfo_Click(object sender, System.EventArgs e)
        {
            // The argument string is handed to the executable unchanged.
            StartApplication("ctlpnl.exe", "cplmain.cpl,6");
        }        

        private void ButtonBluetooth_Click(object sender, System.EventArgs e)
        {
            StartApplication(Path.Combine(application_directory, "BluetoothComTest.exe"), "");
        }

        private void ButtonSVProg_Click(object sender, System.EventArgs e)
        {
            // Same pattern as the other bundled tools: the executable file name joined to
            // application_directory, with no arguments.
            StartApplication(Path.Combine(application_directory, "SVProg.exe"), "");
        }
    }
}
