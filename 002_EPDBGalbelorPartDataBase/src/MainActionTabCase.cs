using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GUI;
using Tools;

namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// The actions of the cases (the case viewer). Placeholder: filled by a later issue.
    /// </summary>
    public class MainActionTabCase
    {
        private MainForm m_Main;

        public MainActionTabCase(MainForm x_Main)
        {
            m_Main = x_Main;
        }

        public void ViewCase(string x_strCase, SmartSqlList x_SqlSelectionList = null) { throw new NotImplementedException(); }
    }
}
