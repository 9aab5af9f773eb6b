using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GUI;
using Tools;
using EPDB_GalbelorPartDataBase.Properties;

namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// The actions of the PNStockView window, and the adding / editing of a stock location of a PN
    /// (a Stock row), whose PT and carousel places are checked to be valid and free.
    /// </summary>
    public class MainActionStockView
    {
        private MainForm m_Main;

        public MainActionStockView(MainForm x_Main)
        {
            m_Main = x_Main;
        }

        /// <summary>
        /// The PNStockView buttons: new location, edit the selected location, refresh.
        /// </summary>
        public List<STParamsButton> InitListStockView()
        {
            return new List<STParamsButton>
            {
                new STParamsButton
                {
                    m_ActButton = () => { PNStockView l_form = m_Main.FormViewStockPN; NewStockPN(l_form.CurrentPN, () => MainActionTabPN.refreshAllOpenedPNLists(m_Main)); },
                    m_bEnable = true,
                    m_iIndex = 0,
                    m_strBtnText = "New Location",
                    m_strToolTipText = "Add a new stock location for this PN",
                    m_icon = Resources.Add,
                },
                new STParamsButton
                {
                    m_ActButton = () => EditSelected(),
                    m_bEnable = true,
                    m_iIndex = 1,
                    m_strBtnText = "Edit Location (DClic)",
                    m_strToolTipText = "Edit the selected stock location",
                    m_icon = Resources.EditDoc,
                },
                new STParamsButton
                {
                    m_ActButton = () => m_Main.FormViewStockPN.RefreshAll(),
                    m_bEnable = true,
                    m_iIndex = 2,
                    m_strBtnText = "Refresh",
                    m_strToolTipText = "Reload the lists",
                    m_icon = Resources.Refresh,
                },
            };
        }

        /// <summary>
        /// Double-click on a stock location edits it.
        /// </summary>
        public ActionSQlList InitActionList()
        {
            return new ActionSQlList
            {
                m_ActDClickSqlList = () => EditSelected(),
            };
        }

        private void EditSelected()
        {
            PNStockView l_form = m_Main.FormViewStockPN;
            EditStockPN(l_form.CurrentPN, l_form.SelectedStockID, () => MainActionTabPN.refreshAllOpenedPNLists(m_Main));
        }

        /// <summary>
        /// Opens the form of a new stock location of the PN; x_onDone runs once it is saved.
        /// </summary>
        public void NewStockPN(string x_strPN, Action x_onDone)
        {
            StockForm(x_onDone);
            m_Main.FormAdd.SetValue("Stock", "Part Number", x_strPN);
        }

        /// <summary>
        /// Opens the form of the stock location x_strStockID of the PN; x_onDone runs once it is saved.
        /// </summary>
        public void EditStockPN(string x_strPN, string x_strStockID, Action x_onDone)
        {
            if (m_Main.RequestSimplifier.FieldValueExists("Stock", "ID", x_strStockID))
            {
                StockForm(x_onDone);
                m_Main.FormAdd.ChangeMode(x_strStockID);
            }
            else
            {
                MessageBox.Show(string.Format("Please select a stock location of the PN '{0}'\nOr add a new location if the list is empty", x_strPN), "Edit Location", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The Stock record form (ID given by the database, PN fixed): saving checks the place.
        /// </summary>
        private void StockForm(Action x_onDone)
        {
            AddInDataBase l_form = new AddInDataBase(m_Main.DVPELEC, m_Main.Params.InsertFilterStock, x_a =>
            {
                x_a.OnAdditionalCondition = () => CheckLocation(x_a);
                x_a.OnAfterClosing = () => { if (x_a.HasBeenSentToDB) x_onDone?.Invoke(); };
            });
            l_form.LockModify = true;
            l_form.EnableTB("Stock", "Part Number", false);
            m_Main.FormAdd = l_form;
        }

        /// <summary>
        /// A PT place must be a free PT drawer/box, a carousel (CA...) place a free drawer/box of
        /// that carousel; any other place is free-form. Shows the error and returns false otherwise.
        /// </summary>
        private bool CheckLocation(AddInDataBase x_form)
        {
            string l_strCabinet = x_form.GetValue("Stock", "Cabinet/Shelf");
            string l_strDrawer = x_form.GetValue("Stock", "Drawer");
            string l_strBox = x_form.GetValue("Stock", "Box");
            string l_strID = x_form.GetValue("Stock", "ID");
            string l_strError = null;
            if (l_strCabinet == "PT")
            {
                l_strError = PaterNoster.CheckNewPTStock(m_Main.DVPELEC, l_strDrawer, l_strBox, l_strID);
            }
            else if (l_strCabinet.StartsWith("CA"))
            {
                l_strError = PaterNoster.CheckNewCAStock(m_Main.DVPELEC, l_strCabinet, l_strDrawer, l_strBox, l_strID);
            }
            if (l_strError != null)
            {
                MessageBox.Show(l_strError, "Stock Location", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return l_strError == null;
        }
    }
}
