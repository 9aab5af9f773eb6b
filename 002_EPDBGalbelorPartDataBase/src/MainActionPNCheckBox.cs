using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GUI;
using Tools;

namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// The buttons and list actions of the PNCheckBox window. Placeholder: filled by a later issue.
    /// </summary>
    public class MainActionPNCheckBox
    {
        private MainForm m_Main;

        public MainActionPNCheckBox(MainForm x_Main)
        {
            m_Main = x_Main;
        }
    }
}
