using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GUI;
using Tools;

namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// The actions of the PNStockView window: stock locations of a PN. Placeholder: filled by a later issue.
    /// </summary>
    public class MainActionStockView
    {
        private MainForm m_Main;

        public MainActionStockView(MainForm x_Main)
        {
            m_Main = x_Main;
        }

        public List<STParamsButton> InitListStockView() { throw new NotImplementedException(); }
        public ActionSQlList InitActionList() { throw new NotImplementedException(); }
        public void NewStockPN(string x_strPN, Action x_onDone) { throw new NotImplementedException(); }
        public void EditStockPN(string x_strPN, string x_strStockID, Action x_onDone) { throw new NotImplementedException(); }
    }
}
