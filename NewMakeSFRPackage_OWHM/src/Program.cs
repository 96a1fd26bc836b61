/*
 * Starts Windows Forms on a single-threaded apartment thread and runs the SFR-OWHM form until it
 * closes.
 */
using System;
using System.Windows.Forms;

namespace NewMakeSFRPackage_OWHM
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormMakeSFR_OWHM());
        }
    }
}
