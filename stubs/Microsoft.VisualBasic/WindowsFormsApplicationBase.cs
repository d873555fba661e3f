// Stand-in for Microsoft.VisualBasic.ApplicationServices (WindowsFormsApplicationBase and its start-up event args):
// single instance through a per-user listener on 127.0.0.1, as Debian's Mono ships no runtime Microsoft.VisualBasic.dll.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Microsoft.VisualBasic.ApplicationServices
{
    public class StartupEventArgs : CancelEventArgs
    {
        public StartupEventArgs(ReadOnlyCollection<string> args) { CommandLine = args; }
        public ReadOnlyCollection<string> CommandLine { get; private set; }
    }

    public class StartupNextInstanceEventArgs : EventArgs
    {
        public StartupNextInstanceEventArgs(bool bringToForeground)
        {
            BringToForeground = bringToForeground;
        }
        public bool BringToForeground { get; set; }
    }

    public class WindowsFormsApplicationBase
    {
        private const string Magic = "WFAB-next-instance-1";
        private TcpListener listener;

        protected bool IsSingleInstance { get; set; }
        protected Form MainForm { get; set; }

        /// <summary> Return false to end without OnRun. </summary>
        protected virtual bool OnStartup(StartupEventArgs eventArgs)
        {
            return !eventArgs.Cancel;
        }

        /// <summary> Raised on the first instance's UI thread when a later start is made. </summary>
        protected virtual void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            if (eventArgs.BringToForeground && MainForm != null)
            {
                if (MainForm.WindowState == FormWindowState.Minimized) MainForm.WindowState = FormWindowState.Normal;
                MainForm.Activate();
            }
        }

        protected virtual void OnRun()
        {
            if (MainForm == null) throw new InvalidOperationException("MainForm is not set.");
            Application.Run(MainForm);
        }

        /// <summary> The first start listens and runs; a later start tells the first one and returns. </summary>
        public void Run(string[] commandLine)
        {
            ReadOnlyCollection<string> args = new ReadOnlyCollection<string>(commandLine ?? new string[0]);
            if (IsSingleInstance)
            {
                IPEndPoint ep = new IPEndPoint(IPAddress.Loopback, InstancePort());
                for (int i = 0; listener == null && i < 3; i++)
                {
                    TcpListener l = new TcpListener(ep);
                    try
                    {
                        l.ExclusiveAddressUse = true;   // (Mono's ReuseAddress also sets SO_REUSEPORT: two instances would share the port)
                        l.Start();
                        listener = l;
                        new Thread(Listen) { IsBackground = true, Name = "SingleInstance" }.Start();
                    }
                    catch (SocketException)
                    {
                        l.Server.Close();
                        if (HandOver(ep)) return;
                        Thread.Sleep(200);  // the port's owner did not answer: it may be closing, try again; then run alone
                    }
                }
            }
            try
            {
                if (OnStartup(new StartupEventArgs(args))) OnRun();
            }
            finally
            {
                if (listener != null) listener.Stop();
                listener = null;
            }
        }

        /// <summary> A port in 20000..59999 fixed by the program's folder and the user's name (one instance per user and installation). </summary>
        private static int InstancePort()
        {
            uint h = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\') + "|" + Environment.UserName))
                h = (h ^ b) * 16777619;
            return 20000 + (int)(h % 40000);
        }

        private static bool HandOver(IPEndPoint ep)
        {
            try
            {
                using (TcpClient c = new TcpClient())
                {
                    c.Connect(ep);
                    c.ReceiveTimeout = 5000;
                    NetworkStream s = c.GetStream();
                    BinaryWriter w = new BinaryWriter(s, Encoding.UTF8);
                    w.Write(Magic);
                    w.Flush();
                    return new BinaryReader(s, Encoding.UTF8).ReadString() == Magic;
                }
            }
            catch (IOException) { return false; }
            catch (SocketException) { return false; }
        }

        private void Listen()
        {
            TcpListener l = listener;
            while (l != null)
            {
                TcpClient c;
                try { c = l.AcceptTcpClient(); }
                catch (SocketException) { return; }       // stopped
                catch (ObjectDisposedException) { return; }
                try
                {
                    using (c)
                    {
                        c.ReceiveTimeout = 5000;
                        NetworkStream s = c.GetStream();
                        BinaryReader r = new BinaryReader(s, Encoding.UTF8);
                        if (r.ReadString() != Magic) continue;
                        BinaryWriter w = new BinaryWriter(s, Encoding.UTF8);
                        w.Write(Magic);
                        w.Flush();
                        s.ReadByte();   // let the later instance close first, so no TIME_WAIT stays on this port
                    }
                    StartupNextInstanceEventArgs e = new StartupNextInstanceEventArgs(true);
                    ThreadPool.QueueUserWorkItem(delegate { RaiseOnMainForm(e); });
                }
                catch (IOException) { }
                catch (SocketException) { }
            }
        }

        /// <summary> Waits (up to 30 s) for the main window's handle, then queues OnStartupNextInstance on its thread. </summary>
        private void RaiseOnMainForm(StartupNextInstanceEventArgs e)
        {
            for (int i = 0; i < 300; i++)
            {
                Form f = MainForm;
                if (f != null && f.IsDisposed) return;
                if (f != null && f.IsHandleCreated)
                {
                    try
                    {
                        f.BeginInvoke((MethodInvoker)delegate { OnStartupNextInstance(e); });
                    }
                    catch (InvalidOperationException) { }   // closed meanwhile
                    return;
                }
                Thread.Sleep(100);
            }
        }
    }
}
