/*
 * Enables visual styles and the default text rendering, then runs MainForm on a single-threaded
 * apartment thread until it closes.
 */
#region

using System;
using System.Windows.Forms;

#endregion

namespace GestureRecognizer
{
    internal static class Program 
    {
        [STAThread()]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Application.Run(new MainForm());
        }
    }
}
