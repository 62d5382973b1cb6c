/*
 * Drives Form1 end to end through RunningForm and checks the status label, the log text box and
 * the captions of the dialogs that opened. Tests that expect a connection run inside
 * WithRdpListener, so something accepts TCP on loopback port 3389. Handler tests skip the control
 * and call Form1's event handlers by reflection. Parallel runs are switched off because the tests
 * share the process-wide RDP_CLIENT_VERSIONS variable and the fixed port 3389.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using AxMSTSCLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RdpTest_Net8.Tests
{
    public class Form1Tests
    {
        [Fact]
        public void Start_uses_client_11()
        {
            using (var app = new RunningForm())
            {
                Assert.Equal("Ready - Using MsRdpClient11", app.Status);
                Assert.Contains("SUCCESS: RdpClient11 initialized successfully", app.Log);
                Assert.Empty(app.Dialogs);
            }
        }

        [Fact]
        public void Connect_reaches_a_listener_on_the_rdp_port()
        {
            WithRdpListener(() =>
            {
                using (var app = new RunningForm())
                {
                    // Connect waits until the status reads Connected or a dialog opens, so the
                    // assertions below see the outcome of the attempt.
                    app.Connect("localhost");

                    Assert.Equal("Connected", app.Status);
                    Assert.Contains("  CredSSP support: Enabled", app.Log);
                    Assert.Contains("RDP settings configured", app.Log);
                    Assert.Contains("Connecting to: localhost", app.Log);
                    Assert.Contains("Connected successfully", app.Log);
                    Assert.Empty(app.Dialogs);
                }
            });
        }

        [Fact]
        public void Connect_with_a_blank_address_warns_and_does_not_connect()
        {
            using (var app = new RunningForm())
            {
                // Three spaces count as blank: one Connection Error dialog opens, the start-up
                // status stays and nothing containing Connecting is logged.
                app.Connect("   ");

                Assert.Equal(new[] { "Connection Error" }, app.Dialogs);
                Assert.Equal("Ready - Using MsRdpClient11", app.Status);
                Assert.DoesNotContain("Connecting", app.Log);
            }
        }

        [Fact]
        public void Connect_to_an_unknown_name_reports_the_dns_failure()
        {
            using (var app = new RunningForm())
            {
                app.Connect("no-such-host.invalid");

                Assert.Equal("Disconnected", app.Status);
                // 260 is 0x104 in hex (256 + 4), and the log must show both forms.
                Assert.Contains("Reason code: 260 (0x104)", app.Log);
                Assert.Contains("DNS name lookup failure", app.Log);
                Assert.Equal(new[] { "RDP Disconnected" }, app.Dialogs);
            }
        }

        [Fact]
        public void Normal_ends_show_no_dialog_and_unknown_codes_keep_their_number()
        {
            using (var app = new RunningForm())
            {
                // Codes 0, 1 and 2 are the normal ends here: each may set the status but must not
                // open a dialog.
                foreach (int code in new[] { 0, 1, 2 })
                {
                    app.Raise("RdpControl_OnDisconnected", new IMsTscAxEvents_OnDisconnectedEvent(code));
                }
                // Pumps pending messages so the closing timer gets a tick before the dialog list
                // is checked.
                Application.DoEvents();
                Assert.Empty(app.Dialogs);
                Assert.Equal("Disconnected", app.Status);

                app.Raise("RdpControl_OnDisconnected", new IMsTscAxEvents_OnDisconnectedEvent(9999));
                app.Raise("RdpControl_OnLogonError", new IMsTscAxEvents_OnLogonErrorEvent { lError = 9999 });

                Assert.Contains("Unknown disconnect reason (check Microsoft documentation for code 9999)", app.Log);
                // 9999 is 0x270F in hex (2 × 4096 + 7 × 256 + 15).
                Assert.Contains("Logon error: 9999 (0x270F)", app.Log);
                Assert.Contains("Error code 9999 - check Windows error codes documentation", app.Log);
                Assert.Equal(new[] { "RDP Disconnected", "Logon Error" }, app.Dialogs);
            }
        }

        [Fact]
        public void Start_falls_back_to_client_9_when_only_it_is_registered()
        {
            WithRdpListener(() =>
            {
                // Two class-not-registered failures, one of them for RdpClient10, must be logged
                // before client 9 succeeds, and that client must still connect.
                using (var app = new RunningForm("9"))
                {
                    Assert.Equal("Ready - Using MsRdpClient9", app.Status);
                    string log = app.Log;
                    Assert.Contains("Attempting to initialize RdpClient10...", log);
                    Assert.Equal(2, Occurrences(log, "COM Error Code: 0x80040154 (HRESULT)"));
                    Assert.Equal(2, Occurrences(log, "Class not registered (REGDB_E_CLASSNOTREG)"));
                    Assert.Contains("SUCCESS: RdpClient9 initialized successfully", log);

                    app.Connect("localhost");
                    Assert.Equal("Connected", app.Status);
                }
            });
        }

        [Fact]
        public void Start_with_no_registered_client_reports_and_disables_connecting()
        {
            using (var app = new RunningForm("none"))
            {
                Assert.Contains("=== CRITICAL ERROR ===", app.Log);
                Assert.Equal(new[] { "RDP Initialization Failed" }, app.Dialogs);
                Assert.False(app.Find<Button>("btnConnect").Enabled);
                Assert.False(app.Find<TextBox>("txtDestination").Enabled);
            }
        }

        /// <summary>
        /// Splitting gives one more piece than there are non-overlapping matches: "aXbX" split on
        /// "X" yields three pieces, so 2; text with no match gives one piece, so 0.
        /// </summary>
        private static int Occurrences(string text, string part) => text.Split(new[] { part }, StringSplitOptions.None).Length - 1;

        private static void WithRdpListener(Action test)
        {
            // Start throws a SocketException if the loopback port is already bound, so the test
            // stops before it runs.
            var listener = new TcpListener(IPAddress.Loopback, 3389);
            listener.Start();
            try
            {
                test();
            }
            finally
            {
                // Stopping in finally frees the port even when an assertion throws, so the next
                // listener test can bind it again.
                listener.Stop();
            }
        }
    }
}
