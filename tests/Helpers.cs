using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorsaBex.IMan.Tests
{
    /// <summary>
    /// A pseudo-terminal standing for a serial device: the port under test opens the slave
    /// (its path is put in the COMn variable), the test reads and writes the master.
    /// </summary>
    public sealed class Pty : IDisposable
    {
        [DllImport("libc", SetLastError = true)] static extern int posix_openpt(int flags);
        [DllImport("libc")] static extern int grantpt(int fd);
        [DllImport("libc")] static extern int unlockpt(int fd);
        [DllImport("libc")] static extern IntPtr ptsname(int fd);
        [DllImport("libc")] static extern int close(int fd);
        [DllImport("libc", SetLastError = true)] static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)] static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc")] static extern int poll(ref PollFd fds, uint count, int timeout);
        [DllImport("libc")] static extern int tcgetattr(int fd, uint[] termios);

        [StructLayout(LayoutKind.Sequential)]
        struct PollFd { public int fd; public short events; public short revents; }

        readonly int master;
        public readonly string Path;

        public Pty()
        {
            master = posix_openpt(2 | 0x100); // O_RDWR | O_NOCTTY
            grantpt(master);
            unlockpt(master);
            Path = Marshal.PtrToStringAnsi(ptsname(master));
        }

        /// <summary>Points the variable COMn at this device.</summary>
        public Pty As(string variable)
        {
            Environment.SetEnvironmentVariable(variable, Path);
            return this;
        }

        public void Write(string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            write(master, bytes, (IntPtr)bytes.Length);
        }

        /// <summary>Everything that arrives until nothing more comes for quietMs.</summary>
        public byte[] Read(int quietMs = 300)
        {
            List<byte> result = new List<byte>();
            byte[] buffer = new byte[4096];
            PollFd p = new PollFd { fd = master, events = 1 };
            while (poll(ref p, 1, quietMs) > 0 && (p.revents & 1) != 0)
            {
                int n = (int)read(master, buffer, (IntPtr)buffer.Length);
                if (n <= 0) break;
                result.AddRange(buffer.Take(n));
            }
            return result.ToArray();
        }

        public string ReadText(int quietMs = 300)
        {
            return Encoding.ASCII.GetString(Read(quietMs));
        }

        /// <summary>The device's termios flags as the port set them: input, output, control.</summary>
        public uint[] Flags()
        {
            uint[] termios = new uint[16];
            tcgetattr(master, termios);
            return termios;
        }

        public void Dispose()
        {
            close(master);
        }
    }

    /// <summary>
    /// Answers the modal windows that open on this thread while it lives: message boxes get
    /// Answer and their texts are kept in Messages; each time another modal form is on top, the
    /// next of Steps is run on it, after the timer's tick has returned (so a step may open a
    /// further dialog).
    /// </summary>
    public sealed class Modal : IDisposable
    {
        public readonly List<string> Messages = new List<string>();
        public DialogResult Answer = DialogResult.OK;
        public readonly Queue<Action<Form>> Steps = new Queue<Action<Form>>();
        public Exception Failure;
        /// <summary>Called with each message box's text while it is still shown.</summary>
        public Action<string> Shown;
        readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
        readonly HashSet<Form> answered = new HashSet<Form>();
        bool step_pending;

        public Modal()
        {
            timer.Tick += delegate
            {
                Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !answered.Contains(f));
                if (top == null || step_pending)
                    return;
                if (top.GetType().FullName == "System.Windows.Forms.MessageBox+MessageBoxForm")
                {
                    answered.Add(top);
                    Messages.Add((string)Ui.Get(top, "msgbox_text"));
                    if (Shown != null) Shown(Messages.Last());
                    top.DialogResult = Answer;
                }
                else if (Steps.Count > 0)
                {
                    Action<Form> step = Steps.Dequeue();
                    step_pending = true;
                    top.BeginInvoke(new Action(() =>
                    {
                        step_pending = false;
                        try
                        {
                            step(top);
                        }
                        catch (Exception e)
                        {
                            // Kept for Dispose; the dialog is closed so the call under test ends.
                            Failure = Failure ?? e;
                            top.Close();
                        }
                    }));
                }
            };
            timer.Start();
        }

        /// <summary>The next step, run on a dialog of type T.</summary>
        public void Then<T>(Action<T> step) where T : Form
        {
            Steps.Enqueue(form => step(Assert.IsType<T>(form)));
        }

        /// <summary>
        /// The device is missing until the first message box, which plugs it in as variable and
        /// is answered with Retry; any later box gets Cancel.
        /// </summary>
        public void RetryWhenPlugged(Pty device, string variable)
        {
            Environment.SetEnvironmentVariable(variable, null);
            Answer = DialogResult.Retry;
            Shown = text =>
            {
                if (Messages.Count == 1) device.As(variable);
                else Answer = DialogResult.Cancel;
            };
        }

        public void Dispose()
        {
            timer.Stop();
            timer.Dispose();
            if (Failure != null)
                throw new Exception("A step failed", Failure);
        }
    }

    /// <summary>The X display the tests run on, driven through the XTEST extension as a person would.</summary>
    public static class XTest
    {
        public const ulong Control = 0xffe3;
        [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(string name);
        [DllImport("libX11.so.6")] static extern byte XKeysymToKeycode(IntPtr display, ulong keysym);
        [DllImport("libX11.so.6")] static extern int XSync(IntPtr display, bool discard);
        [DllImport("libXtst.so.6")] static extern int XTestFakeKeyEvent(IntPtr display, uint keycode, bool press, ulong delay);
        [DllImport("libXtst.so.6")] static extern int XTestFakeButtonEvent(IntPtr display, uint button, bool press, ulong delay);
        [DllImport("libXtst.so.6")] static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, ulong delay);

        static readonly IntPtr display = XOpenDisplay(null);

        /// <summary>Runs the action while the key is held down.</summary>
        public static void WhileHeld(ulong keysym, Action action)
        {
            uint keycode = XKeysymToKeycode(display, keysym);
            XTestFakeKeyEvent(display, keycode, true, 0);
            XSync(display, false);
            try
            {
                action();
            }
            finally
            {
                XTestFakeKeyEvent(display, keycode, false, 0);
                XSync(display, false);
            }
        }

        /// <summary>A tap of the pointer in the middle of a control, then the events it raises.</summary>
        public static void Tap(Control control)
        {
            System.Drawing.Point point = control.PointToScreen(new System.Drawing.Point(control.Width / 2, control.Height / 2));
            XTestFakeMotionEvent(display, -1, point.X, point.Y, 0);
            XTestFakeButtonEvent(display, 1, true, 0);
            XTestFakeButtonEvent(display, 1, false, 0);
            XSync(display, false);
            Ui.Pump(300);
        }
    }

    /// <summary>Reaches a form's parts the way its own code does.</summary>
    public static class Ui
    {
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        public static object Get(object target, string name)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, All);
                if (field != null) return field.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        public static T Get<T>(object target, string name)
        {
            return (T)Get(target, name);
        }

        public static object Call(object target, string name, params object[] args)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo method = t.GetMethods(All).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
                if (method != null) return method.Invoke(target, args);
            }
            throw new MissingMethodException(target.GetType().Name, name);
        }

        /// <summary>Shows a form as its program does and lets it settle.</summary>
        public static T Show<T>(T form) where T : Form
        {
            form.Show();
            Pump(100);
            return form;
        }

        /// <summary>
        /// A user's click: the button's tab is brought to the front first, and a hidden or
        /// disabled button does nothing.
        /// </summary>
        public static void Click(Control control)
        {
            for (Control parent = control.Parent; parent != null; parent = parent.Parent)
            {
                TabPage page = parent as TabPage;
                if (page != null) ((TabControl)page.Parent).SelectedTab = page;
            }
            Application.DoEvents();
            if (control is Button) ((Button)control).PerformClick();
            else Call(control, "OnClick", EventArgs.Empty);
        }

        /// <summary>
        /// Forgets every setting the program has saved. The key is left open: under Mono,
        /// closing it would cut the program's own open key off from the stored values.
        /// </summary>
        public static void ClearSettings(string application)
        {
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"DorsaBex\" + application);
            foreach (string name in key.GetValueNames())
                key.DeleteValue(name);
        }

        /// <summary>Types a path into an open or save file dialog and accepts it.</summary>
        public static void ChooseFile(Form dialog, string path)
        {
            dialog.Controls.OfType<ComboBox>().Single(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
            dialog.Controls.OfType<Button>().Single(b => b.Text == "Open" || b.Text == "Save").PerformClick();
        }

        /// <summary>A key typed on a control, through its KeyPress event.</summary>
        public static void Type(Control control, string keys)
        {
            foreach (char key in keys)
                Call(control, "OnKeyPress", new KeyPressEventArgs(key));
        }

        /// <summary>Runs the message loop until the condition holds or the time is up.</summary>
        public static bool Until(Func<bool> condition, int timeoutMs = 5000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > timeoutMs) return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// Runs the action on this thread; if it still runs after ms, it is aborted and the test
        /// fails instead of hanging the run.
        /// </summary>
        public static void Bounded(Action action, int ms = 10000)
        {
            Thread thread = Thread.CurrentThread;
            object gate = new object();
            bool done = false;
            using (new System.Threading.Timer(state => { lock (gate) if (!done) thread.Abort(); }, null, ms, Timeout.Infinite))
            {
                try
                {
                    action();
                    lock (gate) done = true;
                }
                catch (ThreadAbortException)
                {
                    Thread.ResetAbort();
                    throw new TimeoutException("Still running after " + ms + " ms");
                }
            }
        }

        public static void Pump(int ms)
        {
            Until(() => false, ms);
        }

        /// <summary>A free port of 127.0.0.1 below 32000, the most Read &amp; Store's port box takes.</summary>
        public static int FreePort()
        {
            Random random = new Random();
            while (true)
            {
                TcpListener listener = new TcpListener(IPAddress.Loopback, random.Next(20000, 32000));
                try
                {
                    listener.Start();
                    int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                    listener.Stop();
                    return port;
                }
                catch (SocketException)
                {
                }
            }
        }
    }

    /// <summary>A real FTP server (pyftpdlib) on 127.0.0.1, with user "iman", password "secret".</summary>
    public sealed class FtpServer : IDisposable
    {
        public readonly int Port = Ui.FreePort();
        public readonly string Folder = Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ftp" + Guid.NewGuid().ToString("N"))).FullName;
        readonly Process process;

        public FtpServer()
        {
            process = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                "-m pyftpdlib -i 127.0.0.1 -p " + Port + " -w -u iman -P secret -d " + Folder)
            { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
            process.ErrorDataReceived += delegate { };
            process.BeginErrorReadLine();
            process.BeginOutputReadLine();
            Assert.True(Ui.Until(() =>
            {
                try { using (new TcpClient("127.0.0.1", Port)) return true; }
                catch (SocketException) { return false; }
            }, 10000), "pyftpdlib did not start");
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
            Directory.Delete(Folder, true);
        }
    }
}
