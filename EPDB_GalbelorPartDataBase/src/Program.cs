using System;
using System.Windows.Forms;

namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// The program's entry point: runs the main window.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
