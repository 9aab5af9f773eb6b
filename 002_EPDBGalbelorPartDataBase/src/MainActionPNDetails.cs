using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GUI;
using Tools;

namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// The actions of the PNDetails window: stock and MPNs of a PN. Placeholder: filled by a later issue.
    /// </summary>
    public class MainActionPNDetails
    {
        private MainForm m_Main;

        public MainActionPNDetails(MainForm x_Main)
        {
            m_Main = x_Main;
        }

        public void AttachMPNPN(string x_strPN, string x_strMPNID, string x_strQty, bool x_bWarning, bool x_bRefresh) { throw new NotImplementedException(); }
        public void DetachAllMPN(string x_strPN, bool x_bWarning, bool x_bRefresh) { throw new NotImplementedException(); }
        public List<STParamsButton> InitListPNDetailsStock() { throw new NotImplementedException(); }
        public List<STParamsButton> InitListPNDetailsTools() { throw new NotImplementedException(); }
        public List<STParamsButton> InitListPNDetailsLastTools(SmartSqlList x_SqlSelectionList) { throw new NotImplementedException(); }
        public List<STParamsButton> InitListPNDetailsBottom() { throw new NotImplementedException(); }
        public ActionSQlList InitActionSqlListPNDetailsPN() { throw new NotImplementedException(); }
        public ActionSQlList InitActionSqlListPNDetailsMPN() { throw new NotImplementedException(); }
    }
}
