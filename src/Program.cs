using System;
using System.Windows.Forms;

namespace RdpTest_Net8
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The [STAThread] attribute above is needed because the ActiveX RDP controls are COM
            // objects that require a single-threaded apartment.
            Application.Run(new Form1());
        }
    }
}
