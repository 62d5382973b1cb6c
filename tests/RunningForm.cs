/*
 * Shows a real Form1 and gives tests its status, its log and its controls by name. The
 * RDP_CLIENT_VERSIONS value applies only while Form1 is built and shown, and then the earlier
 * value comes back. A 50 ms WinForms timer records and closes every other open form. Modal message
 * boxes keep pumping messages, so this timer lets Show, button clicks and invoked handlers return.
 * The waiting loops call DoEvents so that queued messages and timer ticks run on the test thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace RdpTest_Net8.Tests
{
    /// <summary>
    /// Form1 shown as the program shows it, with the registered control versions set for its
    /// start-up. Every message box that opens is recorded by its caption and closed.
    /// </summary>
    internal sealed class RunningForm : IDisposable
    {
        private const string VersionsVariable = "RDP_CLIENT_VERSIONS";
        private readonly System.Windows.Forms.Timer dialogCloser = new System.Windows.Forms.Timer { Interval = 50 };

        public RunningForm(string registeredVersions = null)
        {
            dialogCloser.Tick += (sender, e) =>
            {
                // ToList copies the open forms first, because closing a form changes
                // Application.OpenForms while it is being enumerated.
                foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f != Form).ToList())
                {
                    Dialogs.Add(dialog.Text);
                    dialog.Close();
                }
            };
            dialogCloser.Start();

            string saved = Environment.GetEnvironmentVariable(VersionsVariable);
            // A null value deletes the variable, so a test that passes no value starts with it
            // unset.
            Environment.SetEnvironmentVariable(VersionsVariable, registeredVersions);
            try
            {
                Form = new Form1();
                Form.Show();
            }
            finally
            {
                // The earlier value comes back even if Form1 throws, so later tests see it.
                Environment.SetEnvironmentVariable(VersionsVariable, saved);
            }
        }

        public Form1 Form { get; }
        public List<string> Dialogs { get; } = new List<string>();
        public string Status => Find<Label>("lblStatus").Text;
        public string Log => Find<TextBox>("txtLog").Text;

        /// <summary>
        /// Searches nested controls too; Single throws unless exactly one control has the name.
        /// </summary>
        public T Find<T>(string name) where T : Control => (T)Form.Controls.Find(name, true).Single();

        public void Connect(string server)
        {
            Find<TextBox>("txtDestination").Text = server;
            Find<Button>("btnConnect").PerformClick();
            WaitFor(() => Status == "Connected" || Dialogs.Count > 0);
        }

        /// <summary>Calls one of Form1's own event handlers, as the control's event would.</summary>
        public void Raise(string handler, object eventArgs)
        {
            typeof(Form1).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(Form, new[] { null, eventArgs });
        }

        public void WaitFor(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            // Gives up after 10 seconds without throwing, and the caller's assertions then report
            // the state that was reached.
            while (!condition() && clock.ElapsedMilliseconds < 10000)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public void Dispose()
        {
            dialogCloser.Dispose();
            Form.Dispose();
        }
    }
}
