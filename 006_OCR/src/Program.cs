/*
 * Runs an OCRForm as the main window of the message loop.
 */
using System;
using System.Windows.Forms;

namespace OCR
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.Run(new OCRForm());
        }
    }
}
