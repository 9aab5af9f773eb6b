using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GUI;
using Tools;

namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// Checks the parts of a PN prepared for a delivery note: the quantity taken from the selected
    /// stock location is added to the DN's BOMorder and removed from that stock (in "Back in stock"
    /// mode, on a prepared row, it goes the other way). To PT, the parts also move to a PT location
    /// chosen in a PNChooseStockBox (BOMorderPT). The potential returns of another PCBA are listed.
    /// </summary>
    public class PNCheckBox : FormTemplate
    {
        private ManageDataBase m_ConnectedDataBase;
        private RequestSimplifier m_RequestSimplifier;
        private ManageStock m_StockManagement;
        private MainActionPNCheckBox m_Act;
        private string m_strDN;
        private string m_strMFGOrder;
        /// <summary>
        /// The BOMorder row checked, -1 for a new preparation
        /// </summary>
        private int m_iBOMorderID;
        private ManageStock.ExtraFilter m_extraFilter;

        private Label m_lbTitle;
        private Label m_lbDescQtyRequired;
        private Label m_lbQtyRequired;
        private Label m_lbDescQty;
        private IntTextBox m_TBQty;
        private CheckBox m_CBBackInStock;
        private SmartSqlList m_SqlListStock;
        private SmartSqlList m_SqlListPotReturn;
        private Panel m_PanelBtn;

        /// <summary>
        /// The PN checked
        /// </summary>
        public string CurrentPartNumber { get; private set; }

        /// <summary>
        /// Whether the parts move to a PT location
        /// </summary>
        public bool PNtoPT { get; private set; }

        /// <summary>
        /// Initializes the check box
        /// </summary>
        /// <param name="x_DataBase">Database to request</param>
        /// <param name="x_strPN">PN to check</param>
        /// <param name="x_strMFGOrder">MFG order</param>
        /// <param name="x_strDN">DN the parts are prepared for</param>
        /// <param name="x_ParamsStock">Stock list ($CurrentPN)</param>
        /// <param name="x_ParamsPotReturn">Potential return list ($CurrentPN, $PCBAforPotReturn)</param>
        /// <param name="x_iRequiredQty">Quantity still to prepare</param>
        /// <param name="x_Act">Buttons</param>
        /// <param name="x_iBOMorderID">Prepared BOMorder row, -1 for none</param>
        /// <param name="x_extraFilter">Stock filter of the manufacturing order</param>
        /// <param name="x_bPNtoPT">Move the parts to PT</param>
        /// <param name="x_strPCBAforPotReturn">PCBA whose potential returns are listed</param>
        public PNCheckBox(ManageDataBase x_DataBase, string x_strPN, string x_strMFGOrder, string x_strDN, SqlListParameters x_ParamsStock, SqlListParameters x_ParamsPotReturn,
            int x_iRequiredQty, MainActionPNCheckBox x_Act, int x_iBOMorderID, ManageStock.ExtraFilter x_extraFilter, bool x_bPNtoPT, string x_strPCBAforPotReturn)
        {
            InitializeComponent();

            m_ConnectedDataBase = x_DataBase;
            m_RequestSimplifier = new RequestSimplifier(x_DataBase);
            m_StockManagement = new ManageStock(x_DataBase);
            m_Act = x_Act;
            m_strDN = x_strDN;
            m_strMFGOrder = x_strMFGOrder;
            m_iBOMorderID = x_iBOMorderID;
            m_extraFilter = x_extraFilter;
            CurrentPartNumber = x_strPN;
            PNtoPT = x_bPNtoPT;

            Text = x_bPNtoPT ? "Check PN to PT" : "Check prepared PN";
            m_lbTitle.Text = $"PN {x_strPN} for the DN N°{x_strDN} (MFG order {x_strMFGOrder})";
            m_lbQtyRequired.Text = x_iRequiredQty.ToString();
            m_TBQty.iValue = Math.Max(x_iRequiredQty, 0);
            // Back in stock needs a prepared row to take the parts from.
            m_CBBackInStock.Visible = x_iBOMorderID != -1;

            Dictionary<string, string> l_dicWildChar = new Dictionary<string, string>
            {
                { "$CurrentPN", x_strPN },
                { "$PCBAforPotReturn", x_strPCBAforPotReturn ?? "" },
            };
            SqlListParameters l_ParamsStock = Utils.ChangeSqlListParameters(x_ParamsStock, l_dicWildChar);
            m_SqlListStock.ConnectedDataBase = x_DataBase;
            m_SqlListStock.Params = l_ParamsStock.SqlList;
            m_SqlListStock.m_ParamsSmartList = l_ParamsStock.SmartSqlList;
            SqlListParameters l_ParamsPotReturn = Utils.ChangeSqlListParameters(x_ParamsPotReturn, l_dicWildChar);
            m_SqlListPotReturn.ConnectedDataBase = x_DataBase;
            m_SqlListPotReturn.Params = l_ParamsPotReturn.SqlList;
            m_SqlListPotReturn.m_ParamsSmartList = l_ParamsPotReturn.SmartSqlList;

            new CreateButtonArea(m_PanelBtn) { NbBtnPerCol = 1, HeightButton = 25, PaddingVertical = 0, WidthButton = 120 }.CreateButton(x_Act.InitListPNCheckBox(this));

            RefreshData(false);
            Show();
        }

        /// <summary>
        /// Reloads the stock (with the manufacturing order's filter) and potential return lists
        /// </summary>
        /// <param name="x_bKeepSelection">Keep the selected stock row</param>
        public void RefreshData(bool x_bKeepSelection)
        {
            int l_iRow = m_SqlListStock.CurrentRowSelect;
            m_SqlListStock.RefreshAll(m_StockManagement.CreateCondition(m_extraFilter));
            if (x_bKeepSelection)
                m_SqlListStock.GoToRow(l_iRow, false);
            m_SqlListPotReturn.RefreshAll("");

            m_SqlListStock.AdjustSize(new Size(ClientSize.Width - 14, 250));
            m_SqlListPotReturn.Location = new Point(7, m_SqlListStock.Bottom + 5);
            m_SqlListPotReturn.AdjustSize(new Size(ClientSize.Width - 14, 150));
            m_PanelBtn.Location = new Point(7, m_SqlListPotReturn.Bottom + 5);
            ClientSize = new Size(ClientSize.Width, m_PanelBtn.Bottom + 5);
        }

        /// <summary>
        /// Takes the quantity from the selected stock into the DN's BOMorder (and to PT, records
        /// the move to the PT location chosen), or in Back in stock mode puts it back from the
        /// prepared row into the selected stock.
        /// </summary>
        /// <returns>False, after a message, when the quantity is refused or no PT location is chosen</returns>
        public bool CheckStock()
        {
            int l_iQty = m_TBQty.iValue;
            bool l_bBackInStock = m_iBOMorderID != -1 && m_CBBackInStock.Checked;
            string l_strStockID = m_SqlListStock.GetData("ID");
            int l_iStock = Utils.StringToInt(m_SqlListStock.GetData("Stock"));
            int l_iPrepared = m_iBOMorderID == -1 ? 0 : Utils.StringToInt(m_RequestSimplifier.BOMorderData(m_iBOMorderID.ToString(), "Delivered Qty"));

            string l_strError = null;
            if (string.IsNullOrEmpty(l_strStockID))
                l_strError = "Please select a stock location in the list";
            else if (l_iQty <= 0)
                l_strError = "The quantity must be greater than 0";
            else if (!l_bBackInStock && l_iQty > l_iStock)
                l_strError = $"Not enough parts at this location: {l_iStock} in stock for a quantity of {l_iQty}";
            else if (l_bBackInStock && l_iQty > l_iPrepared)
                l_strError = $"Only {l_iPrepared} prepared part(s) can be put back in stock";
            if (l_strError != null)
            {
                MessageBox.Show(l_strError, Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }

            string l_strPTStockID = null;
            if (PNtoPT && !l_bBackInStock)
            {
                l_strPTStockID = m_Act.ChoosePTStock(CurrentPartNumber, $"{l_iQty} x {CurrentPartNumber} from {m_SqlListStock.GetData("Cabinet/Shelf")}/{m_SqlListStock.GetData("Drawer")}/{m_SqlListStock.GetData("Box")}");
                if (string.IsNullOrEmpty(l_strPTStockID))
                    return false;
            }

            int l_iMoved = l_bBackInStock ? -l_iQty : l_iQty;
            int l_iUnitaryQty = m_RequestSimplifier.GetUnitaryQty(CurrentPartNumber, m_RequestSimplifier.GetMFGData(m_strMFGOrder, "PCBA"));
            if (m_iBOMorderID == -1)
                m_ConnectedDataBase.SendInsertRequest("INSERT INTO `BOMorder` (`PN`, `DN N°`, `Unitary Qty`, `Delivered Qty`, `Returned`, `SuppliedMFR`) VALUES (@p0, @p1, @p2, @p3, 0, 0)",
                    ManageDataBase.Access.Insert, CurrentPartNumber, m_strDN, l_iUnitaryQty, l_iQty);
            else
                m_ConnectedDataBase.SendUpdateRequest("UPDATE `BOMorder` SET `Delivered Qty`=`Delivered Qty`+@p0 WHERE `N°`=@p1", ManageDataBase.Access.Write, l_iMoved, m_iBOMorderID);
            m_ConnectedDataBase.SendUpdateRequest("UPDATE `Stock` SET `Stock`=`Stock`-@p0 WHERE `ID`=@p1", ManageDataBase.Access.Write, l_iMoved, l_strStockID);
            if (l_strPTStockID != null)
                m_ConnectedDataBase.SendInsertRequest("INSERT INTO `BOMorderPT` (`PN`, `DN N°`, `Unitary Qty`, `Delivered Qty`, `Stock ID`, `MovedToPTStockID`) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                    ManageDataBase.Access.Insert, CurrentPartNumber, m_strDN, l_iUnitaryQty, l_iQty, l_strStockID, l_strPTStockID);
            return true;
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            m_lbTitle = new Label();
            m_lbDescQtyRequired = new Label();
            m_lbQtyRequired = new Label();
            m_lbDescQty = new Label();
            m_TBQty = new IntTextBox();
            m_CBBackInStock = new CheckBox();
            m_SqlListStock = new SmartSqlList();
            m_SqlListPotReturn = new SmartSqlList();
            m_PanelBtn = new Panel();
            SuspendLayout();
            // m_lbTitle
            m_lbTitle.AutoSize = true;
            m_lbTitle.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold);
            m_lbTitle.Location = new Point(4, 4);
            m_lbTitle.Name = "m_lbTitle";
            // m_lbDescQtyRequired
            m_lbDescQtyRequired.AutoSize = true;
            m_lbDescQtyRequired.Location = new Point(12, 32);
            m_lbDescQtyRequired.Name = "m_lbDescQtyRequired";
            m_lbDescQtyRequired.Text = "Quantity remaining to prepare :";
            // m_lbQtyRequired
            m_lbQtyRequired.AutoSize = true;
            m_lbQtyRequired.Location = new Point(190, 32);
            m_lbQtyRequired.Name = "m_lbQtyRequired";
            // m_lbDescQty
            m_lbDescQty.AutoSize = true;
            m_lbDescQty.Location = new Point(12, 58);
            m_lbDescQty.Name = "m_lbDescQty";
            m_lbDescQty.Text = "Quantity taken from stock :";
            // m_TBQty
            m_TBQty.Location = new Point(190, 55);
            m_TBQty.Name = "m_TBQty";
            m_TBQty.Size = new Size(59, 20);
            // m_CBBackInStock
            m_CBBackInStock.AutoSize = true;
            m_CBBackInStock.Location = new Point(270, 57);
            m_CBBackInStock.Name = "m_CBBackInStock";
            m_CBBackInStock.Text = "Back in stock (from the prepared PN to the selected stock)";
            // m_SqlListStock
            m_SqlListStock.Font = new Font("Microsoft Sans Serif", 6.75F);
            m_SqlListStock.Location = new Point(7, 85);
            m_SqlListStock.Name = "m_SqlListStock";
            m_SqlListStock.Size = new Size(786, 200);
            // m_SqlListPotReturn
            m_SqlListPotReturn.Font = new Font("Microsoft Sans Serif", 6.75F);
            m_SqlListPotReturn.Name = "m_SqlListPotReturn";
            m_SqlListPotReturn.Size = new Size(786, 100);
            // m_PanelBtn
            m_PanelBtn.Name = "m_PanelBtn";
            // PNCheckBox
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(800, 450);
            Controls.Add(m_lbTitle);
            Controls.Add(m_lbDescQtyRequired);
            Controls.Add(m_lbQtyRequired);
            Controls.Add(m_lbDescQty);
            Controls.Add(m_TBQty);
            Controls.Add(m_CBBackInStock);
            Controls.Add(m_SqlListStock);
            Controls.Add(m_SqlListPotReturn);
            Controls.Add(m_PanelBtn);
            Name = "PNCheckBox";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
