using System.Windows.Forms;
using GUI;
using Tools;

namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// The actions on the cases (packages): the view of a case record.
    /// </summary>
    public class MainActionTabCase
    {
        private MainForm m_Main;

        public MainActionTabCase(MainForm x_Main)
        {
            m_Main = x_Main;
        }

        /// <summary>
        /// Shows the case record (footprint, alternative symbols) read-only. With the list the case
        /// was chosen in, previous / next buttons move in that list and show the case of the row
        /// reached.
        /// </summary>
        public void ViewCase(string x_strCase, SmartSqlList x_SqlSelectionList = null)
        {
            if (m_Main.RequestSimplifier.FieldValueExists("Case", "Case", x_strCase ?? ""))
            {
                AddInDataBase l_form = new AddInDataBase(m_Main.DVPELEC, m_Main.Params.InsertFilterCase);
                m_Main.FormAdd = l_form;
                l_form.SetViewMode(x_strCase);
                if (x_SqlSelectionList != null)
                {
                    l_form.AddButtonArea(1, 100, m_Main.m_ActSearchPNinPCBA.InitActionSelectInList(delegate (string x_strNewCase)
                    {
                        l_form.Close();
                        ViewCase(x_strNewCase, x_SqlSelectionList);
                    }, x_SqlSelectionList, "Case"));
                }
            }
            else
            {
                MessageBox.Show($"Case '{x_strCase}' not found\nPlease select a PN with a case or check if the case exists", "View Case", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
