using System.Windows.Forms;

namespace GUI
{
    /// <summary>
    /// The base of the program's windows.
    /// </summary>
    public class FormTemplate : Form
    {
    }
}
