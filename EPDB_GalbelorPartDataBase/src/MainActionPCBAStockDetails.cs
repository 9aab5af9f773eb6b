/*
 * Builds the button and double-click actions of the PCBA stock details window and opens the
 * manufacturing order window of a PCBA. Each lambda reads m_Main.FormPCBAStockDetails when it
 * fires, not when it is built, so it acts on the window's selection at that moment. The PCBA
 * list's double-click and the last button both go through MfrOrderPCBA, which checks that the PCB
 * exists first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EPDB_GalbelorPartDataBase.Properties;
using GUI;
using Tools;

namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// The actions of the PCBAStockDetails window (its views, export and lists) and the opening of
    /// the ManufacturingOrder window of a PCBA.
    /// </summary>
    public class MainActionPCBAStockDetails
    {
        private MainForm m_Main;

        public MainActionPCBAStockDetails(MainForm x_Main)
        {
            m_Main = x_Main;
        }

        /// <summary>
        /// Opens the manufacturing orders and delivery notes of the PCBA.
        /// </summary>
        public void MfrOrderPCBA(string x_strPCB)
        {
            // A PCB absent from PCBAssembly falls to the error message instead of opening a window
            // on a missing PCBA.
            if (m_Main.RequestSimplifier.FieldValueExists("PCBAssembly", "PCB", x_strPCB))
            {
                Parameters l_p = m_Main.Params;
                // The window is stored in m_Main.FormManufacturingOrder, which the PNCheckBox
                // previous and next buttons read. The arguments are positional: the order list, a
                // new delivery-list action set, seven delivery list parameter sets, the order
                // action object and ten export settings, so their order must match the
                // constructor.
                m_Main.FormManufacturingOrder = new ManufacturingOrder(m_Main.DVPELEC, x_strPCB, l_p.SqlListMfrOrder, m_Main.m_ActMfrOrder.InitActionSqlListDelivery(),
                    l_p.SqlListDeliveryStockOnly, l_p.SqlListDeliverySentOnly, l_p.SqlListDeliveryInPrep, l_p.SqlListDeliverySuppliedByMfr,
                    l_p.SqlListDeliverySynthesis, l_p.SqlListDeliveryAll, l_p.SqlListDeliveryReturned,
                    m_Main.m_ActMfrOrder,
                    l_p.ExportDeliveryStockOnly, l_p.ExportDeliverySentOnly, l_p.ExportDeliveryInPrep, l_p.ExportDeliverySuppliedByMfr, l_p.ExportDeliverySynthesis,
                    l_p.ExportDeliveryAll, l_p.ExportDeliveryReturned, l_p.ExportDeliveryRemaining, l_p.ExportDeliveryToReturn, l_p.ExportDeliveryNote);
            }
            else
            {
                MessageBox.Show("PCBA not found, please select a PCB in the list", "Manufacturing order", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The PCBA list: double-click opens its manufacturing orders.
        /// </summary>
        public ActionSQlList InitActionSqlListPCBA()
        {
            return new ActionSQlList
            {
                m_ActDClickSqlList = () => MfrOrderPCBA(m_Main.FormPCBAStockDetails.PCBASelected),
            };
        }

        /// <summary>
        /// The stock list: double-click shows the PN details, Ctrl+double-click its stock.
        /// </summary>
        public ActionSQlList InitActionSqlListStock()
        {
            // Both actions pass the stock list along with the selected PN.
            return new ActionSQlList
            {
                m_ActDClickSqlList = () => m_Main.m_ActTabPN.PNDetails(m_Main.FormPCBAStockDetails.PartNumberSelected, m_Main.FormPCBAStockDetails.m_SqlListStock),
                m_ActDClickControlSqlList = () => m_Main.m_ActTabPN.ViewStockPn(m_Main.FormPCBAStockDetails.PartNumberSelected, m_Main.FormPCBAStockDetails.m_SqlListStock),
            };
        }

        /// <summary>
        /// The buttons: one per view (index = PCBAStockDetails.StockView), then export, refresh and
        /// manufacturing orders.
        /// </summary>
        public List<STParamsButton> InitListPCBAStockDetails()
        {
            List<STParamsButton> l_btnList = new List<STParamsButton>();
            // The order must match StockView, since each index is cast to it: i = 2 gives the
            // "Sum" button and StockView value 2. The five views take indexes 0 to 4, so the later
            // buttons start at 5.
            string[] l_astrViews = { "All", "Details", "Sum", "In prep.", "Pot. return" };
            for (int i = 0; i < l_astrViews.Length; i++)
            {
                // This is a copy per pass, and the lambda captures l_view. Capturing i, which is
                // one variable for the whole loop, would make every view button call ChangeView
                // with 5 once the loop has ended.
                PCBAStockDetails.StockView l_view = (PCBAStockDetails.StockView)i;
                l_btnList.Add(new STParamsButton
                {
                    m_ActButton = () => m_Main.FormPCBAStockDetails.ChangeView(l_view),
                    m_bEnable = true,
                    m_iIndex = i,
                    m_strBtnText = l_astrViews[i],
                    m_strToolTipText = "Show the " + l_astrViews[i] + " view",
                });
            }
            l_btnList.Add(new STParamsButton
            {
                m_ActButton = () => m_Main.FormPCBAStockDetails.ExportCurrentView(),
                m_bEnable = true,
                m_iIndex = 5,
                m_strBtnText = "Export",
                m_strToolTipText = "Export the current view to excel",
                m_icon = Resources.Export,
            });
            l_btnList.Add(new STParamsButton
            {
                m_ActButton = () => m_Main.FormPCBAStockDetails.UpdateParams(true),
                m_bEnable = true,
                m_iIndex = 6,
                m_strBtnText = "Refresh",
                m_strToolTipText = "Refresh the lists",
                m_icon = Resources.Refresh,
            });
            // This takes the same path as the PCBA list's double-click, so an unknown PCB gives
            // the same error message.
            l_btnList.Add(new STParamsButton
            {
                m_ActButton = () => MfrOrderPCBA(m_Main.FormPCBAStockDetails.PCBASelected),
                m_bEnable = true,
                m_iIndex = 7,
                m_strBtnText = "Manufacturing orders",
                m_strToolTipText = "Open the manufacturing order window",
                m_icon = Resources.Manufacturing,
            });
            // Eight buttons in all, with indexes 0 to 7.
            return l_btnList;
        }
    }
}
