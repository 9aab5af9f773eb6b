using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EPDB_GalbelorPartDataBase.Properties;
using GUI;
using Tools;

namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// The buttons of the PNCheckBox window: previous/next PN of the manufacturing order list,
    /// OK (check the quantity) and Cancel; and the choice of the PT location of a move to PT.
    /// </summary>
    public class MainActionPNCheckBox
    {
        private MainForm m_Main;

        public MainActionPNCheckBox(MainForm x_Main)
        {
            m_Main = x_Main;
        }

        /// <summary>
        /// The buttons of a PNCheckBox window
        /// </summary>
        /// <param name="x_Form">The window the buttons act on</param>
        /// <returns>Previous PN, Next PN, OK, Cancel</returns>
        public List<STParamsButton> InitListPNCheckBox(PNCheckBox x_Form)
        {
            var btnList = new List<STParamsButton>();
            btnList.Add(
                new STParamsButton
                {
                    m_ActButton = () => CheckOtherPN(x_Form, m_Main.FormManufacturingOrder?.PreviousPN, -1),
                    m_bEnable = true,
                    m_iIndex = 0,
                    m_strBtnText = "< Previous PN",
                    m_strToolTipText = "Check the previous PN of the manufacturing order list"
                });
            btnList.Add(
                new STParamsButton
                {
                    m_ActButton = () => CheckOtherPN(x_Form, m_Main.FormManufacturingOrder?.NextPN, 1),
                    m_bEnable = true,
                    m_iIndex = 1,
                    m_strBtnText = "Next PN >",
                    m_strToolTipText = "Check the next PN of the manufacturing order list"
                });
            btnList.Add(
                new STParamsButton
                {
                    m_ActButton = () =>
                    {
                        if (x_Form.CheckStock())
                        {
                            x_Form.Close();
                            m_Main.m_ActMfrOrder.ActionRefreshMFGOrder(true);
                        }
                    },
                    m_bEnable = true,
                    m_iIndex = 2,
                    m_strBtnText = "OK",
                    m_strToolTipText = "Take the quantity from the selected stock (or put it back in stock) and close",
                    m_icon = Resources.Check
                });
            btnList.Add(
                new STParamsButton
                {
                    m_ActButton = () => x_Form.Close(),
                    m_bEnable = true,
                    m_iIndex = 3,
                    m_strBtnText = "Cancel",
                    m_strToolTipText = "Close without any change",
                    m_icon = Resources.Delete
                });
            return btnList;
        }

        /// <summary>
        /// Closes the window and checks the PN of the row x_iStep away in the manufacturing order
        /// list, if there is one.
        /// </summary>
        private void CheckOtherPN(PNCheckBox x_Form, string x_strPN, int x_iStep)
        {
            ManufacturingOrder l_Mfr = m_Main.FormManufacturingOrder;
            if (l_Mfr == null || x_strPN == null)
                return;
            x_Form.Close();
            l_Mfr.m_SqlListDelivery.GoToRow(l_Mfr.m_SqlListDelivery.CurrentRowSelect + x_iStep, true);
            m_Main.m_ActMfrOrder.CheckPrepPN(l_Mfr.PartNumberSelected, l_Mfr.RemainQuantity, l_Mfr.SelectedMFGOrder, l_Mfr.SelectedDN,
                l_Mfr.BOMorderID, l_Mfr.getExtraFilter(), x_Form.PNtoPT, l_Mfr.PCBAforPotReturn);
        }

        /// <summary>
        /// Asks the PT location the parts move to
        /// </summary>
        /// <param name="x_strPN">Part number</param>
        /// <param name="x_strRemark">Remark shown on the box</param>
        /// <returns>The stock ID chosen, null when cancelled</returns>
        public string ChoosePTStock(string x_strPN, string x_strRemark)
        {
            PNChooseStockBox l_Box = new PNChooseStockBox(m_Main, m_Main.Params.SqlListStockPNCheckBox, x_strPN);
            l_Box.Remark = x_strRemark;
            m_Main.InitEvent(l_Box);
            return l_Box.ShowDialog();
        }
    }
}
