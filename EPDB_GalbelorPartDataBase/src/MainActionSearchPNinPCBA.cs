using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GUI;
using Tools;
using EPDB_GalbelorPartDataBase.Properties;

namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// The actions of the SearchPNinPCBA window (the PCBAs whose BOM holds a PN), the opening of
    /// the BOM window of a PCBA, and the previous / next buttons that move in an opener list.
    /// </summary>
    public class MainActionSearchPNinPCBA
    {
        private MainForm m_Main;

        public MainActionSearchPNinPCBA(MainForm x_Main)
        {
            m_Main = x_Main;
        }

        /// <summary>
        /// Opens the BOM window (PCBADetails) of the PCBA.
        /// </summary>
        public void PCBADetails(string x_strPCB)
        {
            if (m_Main.RequestSimplifier.FieldValueExists("PCBAssembly", "PCB", x_strPCB))
            {
                m_Main.FormPCBADetails = new PCBADetails(m_Main.DVPELEC, x_strPCB, m_Main.Params.SqlListPCBADetails, m_Main.m_ActPCBADetails.InitActionSqlListPCBA(),
                    m_Main.Params.FilterBOM, m_Main.Params.SqlListBOM, m_Main.Params.CondensedListBOM, m_Main.m_ActPCBADetails.InitActionSqlListBOM(),
                    m_Main.m_ActPCBADetails.InitListPCBADetailsButtonAreaTitle(), m_Main.m_ActPCBADetails.InitListPCBADetailsButtonAreaBottom());
            }
            else
            {
                MessageBox.Show(string.Format("PCBA '{0}' not found\nPlease select a PCBA or check if it exists", x_strPCB), "PCBADetails", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The "< Previous" (index 0) and "Next >" (index 1) buttons: each selects in the opener list
        /// the previous / next row whose column holds another value, then runs x_actOnNewValue with it.
        /// </summary>
        public List<STParamsButton> InitActionSelectInList(Action<string> x_actOnNewValue, SmartSqlList x_SqlSelectionList, string x_strColumn)
        {
            return new List<STParamsButton>
            {
                new STParamsButton
                {
                    m_ActButton = () => SelectInList(x_actOnNewValue, x_SqlSelectionList, x_strColumn, -1),
                    m_bEnable = true,
                    m_iIndex = 0,
                    m_strBtnText = "< Previous",
                    m_strToolTipText = "Show the previous " + x_strColumn + " of the list this window was opened from",
                },
                new STParamsButton
                {
                    m_ActButton = () => SelectInList(x_actOnNewValue, x_SqlSelectionList, x_strColumn, 1),
                    m_bEnable = true,
                    m_iIndex = 1,
                    m_strBtnText = "Next >",
                    m_strToolTipText = "Show the next " + x_strColumn + " of the list this window was opened from",
                },
            };
        }

        /// <summary>
        /// Steps x_iStep rows at a time from the selected row of the list until the column's value
        /// changes (a BOM lists a PN on several rows); does nothing at the end of the list.
        /// </summary>
        private static void SelectInList(Action<string> x_actOnNewValue, SmartSqlList x_list, string x_strColumn, int x_iStep)
        {
            int l_iColumn = x_list.CurrentDataTable == null ? -1 : x_list.CurrentDataTable.Columns.IndexOf(x_strColumn);
            string l_strCurrent = x_list.GetData(x_strColumn);
            int l_iRow = x_list.CurrentRowSelect + x_iStep;
            while (l_iColumn >= 0 && l_iRow >= 0 && l_iRow < x_list.TotalRow)
            {
                string l_strValue = x_list.GetData(l_iColumn, l_iRow);
                if (l_strValue != l_strCurrent)
                {
                    x_list.GoToRow(l_iRow, true);
                    x_actOnNewValue(l_strValue);
                    return;
                }
                l_iRow += x_iStep;
            }
        }

        /// <summary>
        /// The bottom buttons of SearchPNinPCBA: the BOM and the record of the selected PCBA.
        /// </summary>
        public List<STParamsButton> InitListSearchInPCBABottomBtn()
        {
            return new List<STParamsButton>
            {
                new STParamsButton
                {
                    m_ActButton = () => PCBADetails(m_Main.FormSearchPNinPCBA.SelectedPCB),
                    m_bEnable = true,
                    m_iIndex = 0,
                    m_strBtnText = "View BOM (DClic)",
                    m_strToolTipText = "Show the BOM of the selected PCBA",
                    m_icon = Resources.ViewBOM,
                },
                new STParamsButton
                {
                    m_ActButton = () => m_Main.m_ActTabPCBA.ViewPCBA(m_Main.FormSearchPNinPCBA.SelectedPCB),
                    m_bEnable = true,
                    m_iIndex = 1,
                    m_strBtnText = "View PCBA",
                    m_strToolTipText = "Show the record of the selected PCBA",
                    m_icon = Resources.ViewDoc,
                },
            };
        }

        /// <summary>
        /// Double-click on a PCBA of SearchPNinPCBA opens its BOM.
        /// </summary>
        public ActionSQlList InitActionSqlListSearchPNinPCBA()
        {
            return new ActionSQlList
            {
                m_ActDClickSqlList = () => PCBADetails(m_Main.FormSearchPNinPCBA.SelectedPCB),
            };
        }
    }
}
