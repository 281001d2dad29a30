/*
 * Starts the Windows Forms application with visual styles and runs the main form until it closes.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace DSuitePreCleaner
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMain());
        }


    }


}
