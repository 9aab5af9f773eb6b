using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GUI;
using Tools;

namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// The buttons of the PNreturnBox window. Placeholder: filled by a later issue.
    /// </summary>
    public class MainActionPNReturnBox
    {
        private MainForm m_Main;

        public MainActionPNReturnBox(MainForm x_Main)
        {
            m_Main = x_Main;
        }

        public List<STParamsButton> InitBtnPNReturnBoxTextBox(SmartSqlList x_SqlListOpener) { throw new NotImplementedException(); }
        public List<STParamsButton> InitBtnPNReturnBoxBottom() { throw new NotImplementedException(); }
    }
}
