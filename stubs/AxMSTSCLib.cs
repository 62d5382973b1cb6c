// Stand-in for the AxMSTSCLib interop assembly, the Windows Forms wrappers of the Windows Remote
// Desktop ActiveX control (mstscax.dll). It draws nothing and speaks no RDP: Connect opens a TCP
// connection to port 3389 of Server and reports the outcome through the control's events.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MSTSCLib;

namespace AxMSTSCLib
{
    public delegate void IMsTscAxEvents_OnDisconnectedEventHandler(object sender, IMsTscAxEvents_OnDisconnectedEvent e);
    public delegate void IMsTscAxEvents_OnFatalErrorEventHandler(object sender, IMsTscAxEvents_OnFatalErrorEvent e);
    public delegate void IMsTscAxEvents_OnLogonErrorEventHandler(object sender, IMsTscAxEvents_OnLogonErrorEvent e);

    public class IMsTscAxEvents_OnDisconnectedEvent
    {
        public int discReason;
        public IMsTscAxEvents_OnDisconnectedEvent(int discReason) { this.discReason = discReason; }
    }

    public class IMsTscAxEvents_OnFatalErrorEvent
    {
        public int errorCode;
    }

    public class IMsTscAxEvents_OnLogonErrorEvent
    {
        public int lError;
    }

    /// <summary>
    /// Derives from Control here, while the real wrapper is an AxHost hosting the ActiveX control;
    /// the 9, 10 and 11 classes differ only in the version checked when the window is created.
    /// </summary>
    public class AxMsRdpClient9NotSafeForScripting : RdpClientControl
    {
        public AxMsRdpClient9NotSafeForScripting() : base(9) { }
    }

    public class AxMsRdpClient10NotSafeForScripting : RdpClientControl
    {
        public AxMsRdpClient10NotSafeForScripting() : base(10) { }
    }

    public class AxMsRdpClient11NotSafeForScripting : RdpClientControl
    {
        public AxMsRdpClient11NotSafeForScripting() : base(11) { }
    }

    /// <summary>
    /// What the three control versions share. The environment variable RDP_CLIENT_VERSIONS
    /// (for example "9,10"; "none"; unset means all) lists the versions that count as registered;
    /// creating the window of any other throws, as an unregistered COM class does.
    /// </summary>
    public abstract class RdpClientControl : Control, IMsRdpClientNonScriptable7
    {
        private const int RdpPort = 3389;
        private readonly int version;
        private TcpClient connection;

        protected RdpClientControl(int version)
        {
            this.version = version;
        }

        public event EventHandler OnConnecting;
        public event EventHandler OnConnected;
        public event IMsTscAxEvents_OnDisconnectedEventHandler OnDisconnected;
#pragma warning disable CS0067 // only a real RDP server's answers raise these
        public event IMsTscAxEvents_OnFatalErrorEventHandler OnFatalError;
        public event IMsTscAxEvents_OnLogonErrorEventHandler OnLogonError;
        public event EventHandler OnAuthenticationWarningDisplayed;
        public event EventHandler OnAuthenticationWarningDismissed;
#pragma warning restore CS0067

        public string Server { get; set; }

        public MsRdpClientAdvancedSettings AdvancedSettings2 { get; } = new MsRdpClientAdvancedSettings();

        public MsRdpClientAdvancedSettings AdvancedSettings7 => AdvancedSettings2;

        /// <summary>
        /// Returns this control itself, unlike the real wrapper, whose GetOcx gives the underlying
        /// COM object.
        /// </summary>
        public object GetOcx() => this;

        // A Windows DPI setting of the process: nothing to do here.
        void IMsRdpClientNonScriptable7.DisableDpiCursorScalingForProcess() { }

        public void Connect()
        {
            CloseConnection();
            OnConnecting?.Invoke(this, EventArgs.Empty);
            // The TCP connect then runs synchronously on the UI thread, so the form stops
            // responding until it succeeds or fails, unlike the real control, which connects in
            // the background.
            BeginInvoke(new Action(OpenConnection));
        }

        protected override void CreateHandle()
        {
            string registered = Environment.GetEnvironmentVariable("RDP_CLIENT_VERSIONS");
            if (registered != null && !registered.Split(',').Select(v => v.Trim()).Contains(version.ToString()))
            {
                throw new COMException("Class not registered", unchecked((int)0x80040154));
            }
            base.CreateHandle();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                CloseConnection();
            }
            base.Dispose(disposing);
        }

        private void OpenConnection()
        {
            IPAddress[] addresses;
            try
            {
                addresses = Dns.GetHostAddresses(Server);
            }
            catch (SocketException)
            {
                OnDisconnected?.Invoke(this, new IMsTscAxEvents_OnDisconnectedEvent(260));
                return;
            }

            foreach (IPAddress address in addresses)
            {
                var client = new TcpClient(address.AddressFamily);
                try
                {
                    client.Connect(address, RdpPort);
                    connection = client;
                    OnConnected?.Invoke(this, EventArgs.Empty);
                    return;
                }
                catch (SocketException)
                {
                    client.Close();
                }
            }
            OnDisconnected?.Invoke(this, new IMsTscAxEvents_OnDisconnectedEvent(516));
        }

        private void CloseConnection()
        {
            connection?.Close();
            connection = null;
        }
    }
}
