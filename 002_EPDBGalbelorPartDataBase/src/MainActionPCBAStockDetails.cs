using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GUI;
using Tools;

namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// The actions of the PCBAStockDetails window and the opening of ManufacturingOrder. Placeholder: filled by a later issue.
    /// </summary>
    public class MainActionPCBAStockDetails
    {
        private MainForm m_Main;

        public MainActionPCBAStockDetails(MainForm x_Main)
        {
            m_Main = x_Main;
        }

        public void MfrOrderPCBA(string x_strPCB) { throw new NotImplementedException(); }
        public ActionSQlList InitActionSqlListPCBA() { throw new NotImplementedException(); }
    }
}
