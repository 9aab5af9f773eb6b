using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GUI;
using Tools;

namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// The actions of the SearchPNinPCBA window and the opening of PCBADetails. Placeholder: filled by a later issue.
    /// </summary>
    public class MainActionSearchPNinPCBA
    {
        private MainForm m_Main;

        public MainActionSearchPNinPCBA(MainForm x_Main)
        {
            m_Main = x_Main;
        }

        public void PCBADetails(string x_strPCB) { throw new NotImplementedException(); }
        public List<STParamsButton> InitActionSelectInList(Action<string> x_actOnNewValue, SmartSqlList x_SqlSelectionList, string x_strColumn) { throw new NotImplementedException(); }
        public List<STParamsButton> InitListSearchInPCBABottomBtn() { throw new NotImplementedException(); }
        public ActionSQlList InitActionSqlListSearchPNinPCBA() { throw new NotImplementedException(); }
    }
}
