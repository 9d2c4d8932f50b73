/*
 * Entry point: installs handlers that show any unhandled exception in a message box and end the
 * process. Then, if an argument is given, it decodes that argument into the shared SQL connection
 * string and runs the sync form.
 */
using System;
using System.Windows.Forms;
using System.Text;

namespace Escales
{
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main(params string[] args)
        {
            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
            {
                try
                {
                    var exc = (Exception)e.ExceptionObject;
                    MessageBox.Show("" + exc.Message, "კრიტიკული შეცდომა", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    // Exit sits in finally so the process ends with code -1 even if showing the
                    // message box fails.
                    Environment.Exit(-1);
                }
            };

            Application.ThreadException += (s, e) =>
            {
                try
                {
                    MessageBox.Show("" + e.Exception.Message, "კრიტიკული შეცდომა", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    Environment.Exit(-1);
                }
            };

            // With no arguments the program returns before any window is shown.
            if (args == null || args.Length == 0) return;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // This must run before the form is built, because its constructor reads the connection
            // string.
            Statics.SqlConnection = Encoding.UTF8.GetString(Convert.FromBase64String(args[0]));
            Application.Run(new SyncForm());
        }
    }
}
