/*
 * Runs the Windows Forms message loop with a ConvertToUnicode window as its main form.
 */
using System;
using System.Windows.Forms;

namespace Excel_to_Excel
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.Run(new ConvertToUnicode());
        }
    }
}
