/*
 * Hosts a Remote Desktop ActiveX client inside a WinForms panel, trying client versions 11, 10 and
 * 9 in turn when the form loads and keeping the first that can be set up. Each attempt adds the
 * control to panelRdpContainer with layout suspended, waits for the control to be created, wires
 * the same event handlers, resumes layout and then tries to turn off DPI cursor scaling; a failed
 * attempt disposes the control and clears the panel so the next version starts fresh. Startup
 * diagnostics collect in initializationLog and are written to txtLog once loading ends, after
 * which LogMessage appends timestamped lines straight to the textbox. The Connect button applies
 * security settings through dynamic calls, sets the server and connects on whichever version field
 * is non-null, and the event handlers turn disconnect and logon codes into text for the log and
 * message boxes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;

namespace RdpTest_Net8
{
    public partial class Form1 : Form
    {
        // Multiple RDP client references for fallback
        private MyAxMsRdpClient9NotSafeForScripting rdpClient9 = null;
        /// <summary>
        /// After InitializeRdpClientAll has run, at most one of the three version fields is
        /// non-null, and btnConnect_Click relies on this because it tests 11, then 10, then 9 and
        /// uses the first non-null one.
        /// </summary>
        private MyAxMsRdpClient10NotSafeForScripting rdpClient10 = null;
        private MyAxMsRdpClient11NotSafeForScripting rdpClient11 = null;
        
        // The active client that will be used
        private object activeRdpClient = null;
        
        // Track initialization attempts and errors
        private readonly List<string> initializationLog = new List<string>();

        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The fallback chain runs first because DisplayInitializationStatus reads both the
        /// collected log and activeRdpClient to decide whether the inputs stay enabled.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            InitializeRdpClientAll();
            DisplayInitializationStatus();
        }

        /// <summary>
        /// Tries to initialize RDP client with fallback chain: 11 → 10 → 9
        /// </summary>
        private void InitializeRdpClientAll()
        {
            // Log system information
            initializationLog.Add("=== Starting RDP Control Initialization ===");
            initializationLog.Add($"Time: {DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}");
            // Bitness is recorded because the loaded ActiveX control has to match the process; the
            // critical-error list below names a 32-bit versus 64-bit mismatch as one cause.
            initializationLog.Add($"Process: {(Environment.Is64BitProcess ? "64-bit" : "32-bit")}");
            initializationLog.Add($"OS: {Environment.OSVersion}");
            initializationLog.Add("");

            // Try RdpClient11 first (Windows 10/11)
            if (InitializeRdpClient11())
            {
                // Keep Client 11
            }
            else if (InitializeRdpClient10())
            {
                // Fall back to Client 10
                rdpClient11 = null;
            }
            else if (InitializeRdpClient9())
            {
                // Fall back to Client 9
                rdpClient11 = null;
                // Clearing the higher-version fields keeps at most one version field set, so the
                // connect handler cannot pick a failed client ahead of the one that worked.
                rdpClient10 = null;
            }
            else
            {
                // All failed
                rdpClient11 = null;
                // With every attempt failed, all three fields are null and activeRdpClient was
                // never assigned, so DisplayInitializationStatus disables the inputs and shows its
                // error box.
                rdpClient10 = null;
                rdpClient9 = null;
                
                // This block goes only into the log; the message box in
                // DisplayInitializationStatus lists its own, shorter set of causes.
                initializationLog.Add("");
                initializationLog.Add("=== CRITICAL ERROR ===");
                initializationLog.Add("No RDP client interface could be initialized!");
                initializationLog.Add("");
                initializationLog.Add("IMPORTANT: If mstsc.exe works on this machine, the issue is NOT that");
                initializationLog.Add("RDP is missing. The issue is with the ActiveX/COM control embedding.");
                initializationLog.Add("");
                initializationLog.Add("Common causes:");
                initializationLog.Add("1. GROUP POLICY blocking ActiveX controls (most common)");
                initializationLog.Add("2. Security software blocking COM instantiation");
                initializationLog.Add("3. Version mismatch between interop DLLs and installed RDP control");
                initializationLog.Add("4. 32-bit vs 64-bit mismatch");
                initializationLog.Add("5. Windows Server Core (no GUI components)");
                initializationLog.Add("6. Windows 10/11 in S Mode or restricted edition");
                initializationLog.Add("");
                initializationLog.Add("Less common causes:");
                initializationLog.Add("7. mstscax.dll not registered (check: regsvr32 /n /i mstscax.dll)");
                initializationLog.Add("8. Registry corruption");
                initializationLog.Add("");
                initializationLog.Add("Recommended steps:");
                initializationLog.Add("- Check Group Policy: gpedit.msc > Computer/User Config > Admin Templates");
                initializationLog.Add("- Check Event Viewer for COM/ActiveX errors");
                initializationLog.Add("- Run as Administrator and retry");
            }

            // Log final status
            initializationLog.Add("");
            // The closing marker is added on both the success and the failure path, so the
            // displayed log always ends with it.
            initializationLog.Add("=== Initialization Complete ===");
        }

        /// <summary>
        /// Try to initialize RDP Client 11 (Windows 10/11)
        /// </summary>
        private bool InitializeRdpClient11()
        {
            // Returns true only after the control has been created, wired and made active; any
            // exception thrown from construction through EndInitControl lands in the catch, which
            // undoes the panel changes and returns false so the caller moves on to version 10.
            initializationLog.Add("Attempting to initialize RdpClient11...");
            
            try
            {
                // If the constructor throws, the assignment never happens and the field keeps its
                // null value, so the null-conditional Dispose in the catch does nothing.
                rdpClient11 = new MyAxMsRdpClient11NotSafeForScripting();
                
                if (rdpClient11 == null)
                {
                    initializationLog.Add("  FAILED: rdpClient11 is null after creation");
                    return false;
                }

                // BeginInitControl suspends the panel's layout and adds the control to it; the
                // layout stays suspended until EndInitControl below or the catch block resumes it,
                // so both paths must call ResumeLayout.
                BeginInitControl(rdpClient11);
                SetControlValues(rdpClient11);
                
                // Every version subscribes the same handler methods, so logging and status updates
                // behave the same whichever client ends up active.
                rdpClient11.OnConnecting += RdpControl_OnConnecting;
                rdpClient11.OnConnected += RdpControl_OnConnected;
                rdpClient11.OnDisconnected += RdpControl_OnDisconnected;
                rdpClient11.OnFatalError += RdpControl_OnFatalError;
                rdpClient11.OnLogonError += RdpControl_OnLogonError;
                rdpClient11.OnAuthenticationWarningDisplayed += RdpControl_OnAuthenticationWarningDisplayed;
                rdpClient11.OnAuthenticationWarningDismissed += RdpControl_OnAuthenticationWarningDismissed;

                EndInitControl(rdpClient11);

                // Runs after EndInitControl, once the control is created and sited; it catches its
                // own errors, so a failure here never sends the chain on to the next version.
                DisableDpiCursorScaling(rdpClient11);
                
                // activeRdpClient is set only on success; DisplayInitializationStatus treats a
                // null value as total failure.
                activeRdpClient = rdpClient11;
                initializationLog.Add("  SUCCESS: RdpClient11 initialized successfully");
                return true;
            }
            catch (Exception ex)
            {
                // Disposes the failed control, drops the field, clears the panel and ends the layout
                // suspended by BeginInitControl, so the next fallback attempt starts with an empty
                // container whose layout still applies.
                rdpClient11?.Dispose();
                rdpClient11 = null;
                this.panelRdpContainer.Controls.Clear();
                this.panelRdpContainer.ResumeLayout(false);
                
                // The type name is logged with the message so a COMException can be told apart
                // from other failures before its HRESULT line.
                initializationLog.Add($"  FAILED: {ex.GetType().Name}: {ex.Message}");
                
                // Check for common COM errors
                if (ex is System.Runtime.InteropServices.COMException comEx)
                {
                    // ErrorCode is an int, so the X8 format prints all eight hex digits of the
                    // HRESULT, including the high bit that makes the value negative when signed.
                    initializationLog.Add($"    COM Error Code: 0x{comEx.ErrorCode:X8} (HRESULT)");
                    
                    // Common HRESULT error codes
                    switch ((uint)comEx.ErrorCode)
                    {
                        // The switch casts ErrorCode to uint so it can match these case labels,
                        // which exceed int.MaxValue; an HRESULT not listed here adds no extra
                        // lines.
                        case 0x80040154: // REGDB_E_CLASSNOTREG
                            initializationLog.Add("    → Class not registered (REGDB_E_CLASSNOTREG)");
                            initializationLog.Add("    → This usually means Group Policy is blocking it, NOT that it needs regsvr32");
                            break;
                        case 0x80070005: // E_ACCESSDENIED
                            initializationLog.Add("    → Access denied (E_ACCESSDENIED)");
                            initializationLog.Add("    → Security policy is blocking the control");
                            break;
                        case 0x80004005: // E_FAIL
                            initializationLog.Add("    → Unspecified error (E_FAIL)");
                            initializationLog.Add("    → Could be security policy, incompatible version, or initialization failure");
                            break;
                        case 0x8007007E: // ERROR_MOD_NOT_FOUND
                            initializationLog.Add("    → Module not found (ERROR_MOD_NOT_FOUND)");
                            initializationLog.Add("    → mstscax.dll or dependency is missing");
                            break;
                    }
                }
                
                // Only the inner exception's message is recorded, not its type or HRESULT.
                if (ex.InnerException != null)
                {
                    initializationLog.Add($"    Inner Exception: {ex.InnerException.Message}");
                }
                
                return false;
            }
        }

        /// <summary>
        /// Try to initialize RDP Client 10 (Windows 8.1+)
        /// </summary>
        private bool InitializeRdpClient10()
        {
            // Same sequence as InitializeRdpClient11 with the version 10 wrapper; it is reached
            // only after version 11 returned false, so rdpClient11 is already null and the panel
            // holds no control.
            initializationLog.Add("Attempting to initialize RdpClient10...");
            
            try
            {
                rdpClient10 = new MyAxMsRdpClient10NotSafeForScripting();
                
                if (rdpClient10 == null)
                {
                    initializationLog.Add("  FAILED: rdpClient10 is null after creation");
                    return false;
                }

                BeginInitControl(rdpClient10);
                SetControlValues(rdpClient10);
                
                rdpClient10.OnConnecting += RdpControl_OnConnecting;
                rdpClient10.OnConnected += RdpControl_OnConnected;
                rdpClient10.OnDisconnected += RdpControl_OnDisconnected;
                rdpClient10.OnFatalError += RdpControl_OnFatalError;
                rdpClient10.OnLogonError += RdpControl_OnLogonError;
                rdpClient10.OnAuthenticationWarningDisplayed += RdpControl_OnAuthenticationWarningDisplayed;
                rdpClient10.OnAuthenticationWarningDismissed += RdpControl_OnAuthenticationWarningDismissed;

                EndInitControl(rdpClient10);

                DisableDpiCursorScaling(rdpClient10);
                
                activeRdpClient = rdpClient10;
                initializationLog.Add("  SUCCESS: RdpClient10 initialized successfully");
                return true;
            }
            catch (Exception ex)
            {
                rdpClient10?.Dispose();
                rdpClient10 = null;
                this.panelRdpContainer.Controls.Clear();
                this.panelRdpContainer.ResumeLayout(false);
                
                initializationLog.Add($"  FAILED: {ex.GetType().Name}: {ex.Message}");
                
                // Check for common COM errors
                if (ex is System.Runtime.InteropServices.COMException comEx)
                {
                    initializationLog.Add($"    COM Error Code: 0x{comEx.ErrorCode:X8} (HRESULT)");
                    
                    // Common HRESULT error codes
                    switch ((uint)comEx.ErrorCode)
                    {
                        case 0x80040154: // REGDB_E_CLASSNOTREG
                            initializationLog.Add("    → Class not registered (REGDB_E_CLASSNOTREG)");
                            initializationLog.Add("    → This usually means Group Policy is blocking it, NOT that it needs regsvr32");
                            break;
                        case 0x80070005: // E_ACCESSDENIED
                            initializationLog.Add("    → Access denied (E_ACCESSDENIED)");
                            initializationLog.Add("    → Security policy is blocking the control");
                            break;
                        case 0x80004005: // E_FAIL
                            initializationLog.Add("    → Unspecified error (E_FAIL)");
                            initializationLog.Add("    → Could be security policy, incompatible version, or initialization failure");
                            break;
                        case 0x8007007E: // ERROR_MOD_NOT_FOUND
                            initializationLog.Add("    → Module not found (ERROR_MOD_NOT_FOUND)");
                            initializationLog.Add("    → mstscax.dll or dependency is missing");
                            break;
                    }
                }
                
                if (ex.InnerException != null)
                {
                    initializationLog.Add($"    Inner Exception: {ex.InnerException.Message}");
                }
                
                return false;
            }
        }

        /// <summary>
        /// Try to initialize RDP Client 9 (Windows 7/8)
        /// </summary>
        private bool InitializeRdpClient9()
        {
            // Last link of the chain; if it returns false the caller logs the critical-error block
            // and leaves every version field null.
            initializationLog.Add("Attempting to initialize RdpClient9...");
            
            try
            {
                rdpClient9 = new MyAxMsRdpClient9NotSafeForScripting();
                
                if (rdpClient9 == null)
                {
                    initializationLog.Add("  FAILED: rdpClient9 is null after creation");
                    return false;
                }

                BeginInitControl(rdpClient9);
                SetControlValues(rdpClient9);
                
                rdpClient9.OnConnecting += RdpControl_OnConnecting;
                rdpClient9.OnConnected += RdpControl_OnConnected;
                rdpClient9.OnDisconnected += RdpControl_OnDisconnected;
                rdpClient9.OnFatalError += RdpControl_OnFatalError;
                rdpClient9.OnLogonError += RdpControl_OnLogonError;
                rdpClient9.OnAuthenticationWarningDisplayed += RdpControl_OnAuthenticationWarningDisplayed;
                rdpClient9.OnAuthenticationWarningDismissed += RdpControl_OnAuthenticationWarningDismissed;

                EndInitControl(rdpClient9);

                DisableDpiCursorScaling(rdpClient9);
                
                activeRdpClient = rdpClient9;
                initializationLog.Add("  SUCCESS: RdpClient9 initialized successfully");
                return true;
            }
            catch (Exception ex)
            {
                rdpClient9?.Dispose();
                rdpClient9 = null;
                this.panelRdpContainer.Controls.Clear();
                this.panelRdpContainer.ResumeLayout(false);
                
                initializationLog.Add($"  FAILED: {ex.GetType().Name}: {ex.Message}");
                
                // Check for common COM errors
                if (ex is System.Runtime.InteropServices.COMException comEx)
                {
                    initializationLog.Add($"    COM Error Code: 0x{comEx.ErrorCode:X8} (HRESULT)");
                    
                    // Common HRESULT error codes
                    switch ((uint)comEx.ErrorCode)
                    {
                        case 0x80040154: // REGDB_E_CLASSNOTREG
                            initializationLog.Add("    → Class not registered (REGDB_E_CLASSNOTREG)");
                            initializationLog.Add("    → This usually means Group Policy is blocking it, NOT that it needs regsvr32");
                            break;
                        case 0x80070005: // E_ACCESSDENIED
                            initializationLog.Add("    → Access denied (E_ACCESSDENIED)");
                            initializationLog.Add("    → Security policy is blocking the control");
                            break;
                        case 0x80004005: // E_FAIL
                            initializationLog.Add("    → Unspecified error (E_FAIL)");
                            initializationLog.Add("    → Could be security policy, incompatible version, or initialization failure");
                            break;
                        case 0x8007007E: // ERROR_MOD_NOT_FOUND
                            initializationLog.Add("    → Module not found (ERROR_MOD_NOT_FOUND)");
                            initializationLog.Add("    → mstscax.dll or dependency is missing");
                            break;
                    }
                }
                
                if (ex.InnerException != null)
                {
                    initializationLog.Add($"    Inner Exception: {ex.InnerException.Message}");
                }
                
                return false;
            }
        }

        /// <summary>
        /// Adds the control to the panel before calling CreateControl so it already has a parent
        /// when its handle is made, then polls Created while pumping messages for at most 100
        /// rounds of 15 ms, roughly 1.5 seconds.
        /// </summary>
        private void BeginInitControl(Control ctrl)
        {
            this.panelRdpContainer.SuspendLayout();
            this.panelRdpContainer.Controls.Add(ctrl);
            ctrl.CreateControl();

            int pollRounds = 0;
            while (!ctrl.Created && pollRounds < 100)
            {
                Thread.Sleep(15);
                // DoEvents lets pending window messages be handled between sleeps, since this loop
                // otherwise blocks the UI thread during Load.
                Application.DoEvents();
                pollRounds += 1;
            }
            
            // Example: a control that never reports Created leaves the loop after 100 rounds and
            // the warning says 1500ms; nothing is thrown, so the caller carries on with the
            // control as it is.
            if (!ctrl.Created)
            {
                initializationLog.Add($"    WARNING: Control creation timed out after {pollRounds * 15}ms");
            }
        }

        /// <summary>
        /// Docking to Fill makes the client track the panel, which the designer anchors on all four
        /// sides, so the session area resizes with the window.
        /// </summary>
        private void SetControlValues(Control ctrl)
        {
            ctrl.Dock = DockStyle.Fill;
            ctrl.Enabled = true;
            // Every version gets the same name, since only one of them stays in the panel.
            ctrl.Name = "rdpCtrl";
        }

        /// <summary>
        /// Pairs with the SuspendLayout in BeginInitControl; passing false resumes without forcing
        /// an immediate layout pass.
        /// </summary>
        private void EndInitControl(Control ctrl)
        {
            this.panelRdpContainer.ResumeLayout(false);
        }

        /// <summary>
        /// Disable DPI cursor scaling - this is optional and not critical
        /// </summary>
        private void DisableDpiCursorScaling(object rdpClient)
        {
            // Picks a branch by the wrapper's ActiveX base type; each branch asks GetOcx for the
            // underlying COM object and casts it with as, so a null object or one without
            // IMsRdpClientNonScriptable7 skips the call, and the log line is added either way.
            try
            {
                if (rdpClient is AxMSTSCLib.AxMsRdpClient11NotSafeForScripting axClient11)
                {
                    var ocx = axClient11.GetOcx() as MSTSCLib.IMsRdpClientNonScriptable7;
                    ocx?.DisableDpiCursorScalingForProcess();
                    initializationLog.Add("  DPI cursor scaling disabled (Client 11)");
                }
                else if (rdpClient is AxMSTSCLib.AxMsRdpClient10NotSafeForScripting axClient10)
                {
                    var ocx = axClient10.GetOcx() as MSTSCLib.IMsRdpClientNonScriptable7;
                    ocx?.DisableDpiCursorScalingForProcess();
                    initializationLog.Add("  DPI cursor scaling disabled (Client 10)");
                }
                else if (rdpClient is AxMSTSCLib.AxMsRdpClient9NotSafeForScripting axClient9)
                {
                    // Client 9 may not have this feature, but try anyway
                    var ocx = axClient9.GetOcx() as MSTSCLib.IMsRdpClientNonScriptable7;
                    ocx?.DisableDpiCursorScalingForProcess();
                    initializationLog.Add("  DPI cursor scaling disabled (Client 9)");
                }
            }
            catch (Exception ex)
            {
                // This is optional - don't fail if it doesn't work
                initializationLog.Add($"  WARNING: Could not disable DPI cursor scaling: {ex.Message}");
            }
        }

        private void DisplayInitializationStatus()
        {
            // The startup log is joined into the textbox once; later entries from LogMessage are
            // appended straight to txtLog and are never added to initializationLog.
            this.txtLog.Text = string.Join(Environment.NewLine, initializationLog);
            
            if (activeRdpClient == null)
            {
                // With no active client both inputs are disabled, so btnConnect_Click is not
                // reached unless one of the version fields is set.
                this.btnConnect.Enabled = false;
                this.txtDestination.Enabled = false;
                MessageBox.Show(
                    "CRITICAL ERROR: RDP Control initialization failed!\r\n\r\n" +
                    "See the log for details. This test application cannot proceed." +
                    "\r\n\r\nCommon causes:\r\n" +
                    "- mstscax.dll not registered\r\n" +
                    "- Remote Desktop Client not installed\r\n" +
                    "- ActiveX control blocked by security policy",
                    "RDP Initialization Failed",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
            else
            {
                // Shortens the type name for display, for example MyAxMsRdpClient11NotSafeForScripting
                // becomes "MsRdpClient11".
                string clientType = activeRdpClient.GetType().Name.Replace("MyAxMs", "Ms").Replace("NotSafeForScripting", "");
                this.lblStatus.Text = $"Ready - Using {clientType}";
            }
        }

        private void btnConnect_Click(object sender, EventArgs e)
        {
            // Empty or whitespace-only input is rejected before any RDP call; the accepted text is
            // trimmed below, so leading or trailing spaces never reach Server.
            if (string.IsNullOrWhiteSpace(this.txtDestination.Text))
            {
                MessageBox.Show("Please enter a server address or IP.", "Connection Error", 
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                string server = this.txtDestination.Text.Trim();

                // Use Client 11 first (Windows 10/11 - best for modern RDP)
                if (rdpClient11 != null)
                {
                    // Settings are reapplied on every click, before Server and Connect;
                    // ConfigureRdpSettings catches its own errors, so a settings failure does not
                    // stop the connect attempt.
                    ConfigureRdpSettings(rdpClient11);
                    rdpClient11.Server = server;
                    // Connect returns without waiting for the session; progress and results arrive
                    // later through the OnConnecting, OnConnected, OnDisconnected and error
                    // handlers.
                    rdpClient11.Connect();
                }
                // Fall back to Client 10
                else if (rdpClient10 != null)
                {
                    ConfigureRdpSettings(rdpClient10);
                    rdpClient10.Server = server;
                    rdpClient10.Connect();
                }
                // Fall back to Client 9
                else if (rdpClient9 != null)
                {
                    ConfigureRdpSettings(rdpClient9);
                    rdpClient9.Server = server;
                    rdpClient9.Connect();
                }
                
                // Logged only when Connect returned without throwing; an exception skips this line
                // and goes to the catch, which logs the error and shows it.
                LogMessage($"Connecting to: {server}");
            }
            catch (Exception ex)
            {
                LogMessage($"ERROR: {ex.Message}");
                MessageBox.Show($"Error connecting to remote desktop:\r\n\r\n{ex.Message}", 
                    "Connection Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Takes object so one method serves all three wrapper types; each member access is bound
        /// at run time, and the first one that fails ends the block, leaving the later settings
        /// unset and logging a single warning.
        /// </summary>
        private void ConfigureRdpSettings(object rdpClient)
        {
            try
            {
                LogMessage("Configuring RDP settings...");
                
                // Using dynamic to invoke members that may or may not exist in the interop DLLs
                ((dynamic)rdpClient).AdvancedSettings7.EnableCredSspSupport = true;
                LogMessage("  CredSSP support: Enabled");
                
                ((dynamic)rdpClient).AdvancedSettings7.AuthenticationLevel = 2;
                LogMessage("  Authentication level: 2 (Warn if server authentication fails)");
                
                ((dynamic)rdpClient).AdvancedSettings7.NegotiateSecurityLayer = true;
                LogMessage("  Negotiate security layer: Enabled");
                
                ((dynamic)rdpClient).AdvancedSettings2.allowBackgroundInput = 1;
                LogMessage("RDP settings configured");
            }
            catch (Exception ex)
            {
                LogMessage($"Warning: Could not configure some RDP settings: {ex.Message}");
            }
        }

        private void LogMessage(string message)
        {
            // Each entry starts with a newline, so the first one after the joined startup log
            // lands on its own line; the stamp carries the time of day only, in HH:mm:ss form.
            this.txtLog.AppendText($"{Environment.NewLine}[{DateTime.Now:HH:mm:ss}] {message}");
        }

        // RDP Control Event Handlers

        private void RdpControl_OnConnected(object sender, EventArgs e)
        {
            LogMessage("Connected successfully");
            // Across the handlers the status label moves through Connecting..., Connected and
            // Disconnected as the events fire.
            this.lblStatus.Text = "Connected";
        }

        private void RdpControl_OnDisconnected(object sender, AxMSTSCLib.IMsTscAxEvents_OnDisconnectedEvent e)
        {
            // Example: discReason 264 is logged as "264 (0x108)", maps to "Connection timed out"
            // and, being outside 0 to 2, also raises a warning box.
            string reason = GetDisconnectReasonDescription(e.discReason);
            LogMessage($"Disconnected - Reason code: {e.discReason} (0x{e.discReason:X})");
            LogMessage($"  → {reason}");
            this.lblStatus.Text = "Disconnected";
            
            // Codes 0, 1 and 2 are the no-information, local and remote-user cases in
            // GetDisconnectReasonDescription, so only other reasons interrupt the user with a
            // message box.
            if (e.discReason != 0 && e.discReason != 1 && e.discReason != 2)
            {
                MessageBox.Show(
                    $"Connection was disconnected:\r\n\r\n" +
                    $"Reason Code: {e.discReason} (0x{e.discReason:X})\r\n\r\n{reason}",
                    "RDP Disconnected",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Codes not listed fall to the default text, which embeds the number so it still shows up
        /// in the log and the message box.
        /// </summary>
        private string GetDisconnectReasonDescription(int reasonCode)
        {
            switch (reasonCode)
            {
                case 0: return "No information available";
                case 1: return "Local disconnection (user initiated)";
                case 2: return "Remote disconnection by user";
                case 3: return "Disconnected by server";
                case 260: return "DNS name lookup failure";
                case 262: return "Out of memory";
                case 264: return "Connection timed out";
                case 516: return "Windows Sockets socket connection failed";
                case 518: return "Out of memory";
                case 520: return "Host not found error";
                case 772: return "Windows Sockets gethostbyname call failed";
                case 1030: return "Invalid IP address specified";
                case 1032: return "Security layer negotiation failure";
                case 2055: return "Internal error";
                case 2056: return "Socket closed";
                case 2308: return "Socket connect failed";
                case 2310: return "Licensing timeout";
                case 2312: return "Internal security error";
                case 2567: return "The specified computer name contains invalid characters";
                case 2825: return "CredSSP/NLA authentication failed or SSL/TLS certificate issue\r\n" +
                                  "   Common causes:\r\n" +
                                  "   - Server requires Network Level Authentication (NLA) but client cannot authenticate\r\n" +
                                  "   - SSL/TLS certificate is untrusted, expired, or has wrong hostname\r\n" +
                                  "   - CredSSP encryption oracle remediation policy mismatch\r\n" +
                                  "   - Authentication protocol negotiation failure\r\n\r\n" +
                                  "   Try:\r\n" +
                                  "   - Disable NLA on the server (for testing)\r\n" +
                                  "   - Set EnableCredSspSupport = true in code\r\n" +
                                  "   - Check certificate is valid and trusted\r\n" +
                                  "   - Verify domain/credentials are correct";
                case 3079: return "Decompression error";
                case 3080: return "Decryption error";
                case 4104: return "License protocol error";
                case 5127: return "Client could not establish a connection to remote computer";
                default: return $"Unknown disconnect reason (check Microsoft documentation for code {reasonCode})";
            }
        }

        private void RdpControl_OnFatalError(object sender, AxMSTSCLib.IMsTscAxEvents_OnFatalErrorEvent e)
        {
            // Only the raw error code is logged and shown; there is no description table for fatal
            // errors.
            LogMessage($"FATAL ERROR: Error code {e.errorCode}");
            MessageBox.Show($"Fatal RDP Error: {e.errorCode}", "Fatal Error", 
                MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void RdpControl_OnLogonError(object sender, AxMSTSCLib.IMsTscAxEvents_OnLogonErrorEvent e)
        {
            // Example: lError 1326 is logged as "1326 (0x52E)" and maps to the bad-password text;
            // the message box is shown for every logon error event, whatever its code.
            LogMessage($"Logon error: {e.lError} (0x{e.lError:X})");
            string description = GetLogonErrorDescription(e.lError);
            LogMessage($"  → {description}");
            MessageBox.Show($"Logon Error {e.lError} (0x{e.lError:X}):\r\n\r\n{description}", 
                "Logon Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void RdpControl_OnConnecting(object sender, EventArgs e)
        {
            LogMessage("Connecting...");
            this.lblStatus.Text = "Connecting...";
        }

        private void RdpControl_OnAuthenticationWarningDisplayed(object sender, EventArgs e)
        {
            LogMessage("Authentication warning displayed (certificate issue)");
        }

        private void RdpControl_OnAuthenticationWarningDismissed(object sender, EventArgs e)
        {
            LogMessage("Authentication warning dismissed");
        }

        /// <summary>
        /// Negative codes are matched as written, for example -2 gives the timeout text, and any
        /// unmatched code falls to the default, which includes the number.
        /// </summary>
        private string GetLogonErrorDescription(int errorCode)
        {
            switch (errorCode)
            {
                case 50331651: return "The specified server name cannot be found (DNS failure)";
                case 1326: return "Logon failure: unknown username or bad password";
                case 1331: return "Account disabled";
                case 1909: return "Account locked out";
                case 1907: return "Password has expired";
                case 2148: return "Password must be changed";
                case 5: return "Access denied - check username/password";
                case -2: return "Connection timeout or server not responding";
                case -1: return "General logon failure";
                case 0: return "No error";
                default: return $"Error code {errorCode} - check Windows error codes documentation";
            }
        }
    }
}
