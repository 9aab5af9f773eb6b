using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using GUI;
using Tools;
using System.Data;

namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// Displays a list of part with 0 stock, to be used if this part is supplied by MFR
    /// for a quantity > 0
    /// </summary>
    public partial class PNreturnBox : FormTemplate
    {
        /// <summary>
        /// Bottom buttons management
        /// </summary>
        private CreateButtonArea m_BtnAreaTextBox, m_BtnAreaBottom;

        /// <summary>
        ///  Connected database
        /// </summary>
        private ManageDataBase m_ConnectedDataBase;
        /// <summary>
        /// Potential max return
        /// </summary>
        private int m_iPotRetMax;

        /// <summary>
        /// Request simplifier
        /// </summary>
        private RequestSimplifier m_RequestSimplifier;
        //DN
        private string m_strDN;
        /// <summary>
        /// Stored from the constructor arguments.
        /// </summary>
        private string m_strCurrentPCB;
        private string m_strMFGOrder;

        /// <summary>
        /// Gets the selected stock ID 
        /// </summary>
        public string strStockID
        {
            get
            {
                return m_SqlListStock.GetData("ID");
            }
        }

        /// <summary>
        /// Gets the current part number, be used to call back PartList if necessary
        /// </summary>
        public string CurrentPartNumber;
     
        /// <summary>
        /// Initializes the PN return box 
        /// </summary>
        /// <param name="x_DataBase">Database to request</param>
        /// <param name="x_ParamsListStock">list stock params reference</param>
        /// <param name="x_strPartNumber">Current partnumber</param>
        /// <param name="x_strPCB">Current PCB</param>
        /// <param name="x_iPotRetMax">Potential max return</param>
        /// <param name="x_strDN">DN selection</param>
        /// <param name="x_strMFGOrder">MFG Order selection</param>
        /// <param name="x_ParamsBtnTextBox">Parameters of Button text box</param>
        /// <param name="x_ParamsBtnBottom">Parameters of Button bottom params</param>
        public PNreturnBox(ManageDataBase x_DataBase,
            SqlListParameters x_ParamsListStock, 
            string x_strPartNumber,
            string x_strPCB,
            int x_iPotRetMax,
            string x_strDN,
            string x_strMFGOrder,
            List<STParamsButton> x_ParamsBtnTextBox ,
            List<STParamsButton> x_ParamsBtnBottom)
        {
            // Must run first: the fields set below and all controls come from the designer.
            InitializeComponent();
           
            CurrentPartNumber = x_strPartNumber;
            m_strCurrentPCB = x_strPCB;
            m_ConnectedDataBase = x_DataBase;
            m_iPotRetMax = x_iPotRetMax;
            m_strDN = x_strDN;
            m_strMFGOrder = x_strMFGOrder;
           



            //init button stock text box
            m_BtnAreaTextBox = new CreateButtonArea(m_PanelBtnTextBox);
            m_BtnAreaTextBox.NbBtnPerCol = 3;
            m_BtnAreaTextBox.HeightButton = 25;
            m_BtnAreaTextBox.PaddingVertical = 4;
            m_BtnAreaTextBox.WidthButton = 85;
            m_BtnAreaTextBox.CreateButton(x_ParamsBtnTextBox.Count);
            m_BtnAreaTextBox.ChangeParameter(x_ParamsBtnTextBox);

            //adjust panel size
            m_PanelBtnTextBox.Size = m_BtnAreaTextBox.GetSize();

            //init button bottom
            m_BtnAreaBottom = new CreateButtonArea(m_PanelBtnBottom);
            m_BtnAreaBottom.NbBtnPerCol = 1;
            m_BtnAreaBottom.HeightButton = 25;
            m_BtnAreaBottom.PaddingVertical = 0;
            m_BtnAreaBottom.WidthButton = 120;
            m_BtnAreaBottom.CreateButton(x_ParamsBtnBottom.Count);
            m_BtnAreaBottom.ChangeParameter(x_ParamsBtnBottom);

            //adjust panel size
            m_PanelBtnBottom.Size = m_BtnAreaBottom.GetSize();

            m_RequestSimplifier = new RequestSimplifier(m_ConnectedDataBase);

            //Connect the listTemplate with the data base and init SQL stock with wild char
            m_SqlListStock.ConnectedDataBase = m_ConnectedDataBase;

            // "$CurrentPN" uses CurrentPartNumber, so it must be assigned before this line.
            m_SqlListStock.Params = Tools.Utils.ChangeSqlListParameters(x_ParamsListStock, InitDictionaryWildChar()).SqlList;

            //Init the text box
            m_lbQtyExpected.Text = m_iPotRetMax.ToString();
            // The returned quantity defaults to the full expected quantity.
            m_TBReturned.iValue = m_iPotRetMax;
            // Typing a negative value resets the box to 0 and selects it for retyping.
            m_TBReturned.m_ActNegativeValue = () =>
                {
                    m_TBReturned.iValue = 0;
                    m_TBReturned.SelectAll();
                };

            // Loads the list and sets button states before the form is shown.
            RefreshData();
            // Shown modeless: the constructor returns while the form stays open.
            Show();
        }
    }

    /// <summary>
    /// Handle a box giving access to the stock list and returning a stock number based on what part is selected
    /// to display a defined quantity.
    /// </summary>
    public partial class PNreturnBox
    {
        /// <summary>
        /// Inits the stock list parameters
        /// </summary>
        /// <returns>The stock list parameters</returns>
        private Dictionary<string, string> InitDictionaryWildChar()
        {
            return new Dictionary<string, string>
            {
                { "$CurrentPN", CurrentPartNumber },
            };
        }

        /// <summary>
        /// Quotes a value to be used as an SQL literal
        /// </summary>
        /// <param name="x_strValue">Value</param>
        /// <returns>Quoted and escaped value</returns>
        private static string SqlLiteral(string x_strValue)
        {
            // Backslashes are doubled and single quotes are doubled so the value stays one quoted
            // SQL literal; null becomes ''. Example: O'Neil becomes 'O''Neil'.
            return "'" + (x_strValue ?? string.Empty).Replace("\\", "\\\\").Replace("'", "''") + "'";
        }

        /// <summary>
        /// Refreshes data & members
        /// </summary>
        public void RefreshData()
        {
            // Unlike the choose form, any cabinet is listed as long as the row is not on order.
            m_SqlListStock.RefreshData("`On Order`=0");
            //Adjust size of the listbox (to the bottom of the form)
            m_SqlListStock.AdjustSize(new Size(Size.Width, 100));
            EnableButtons();
            // Keeps the bottom buttons directly under the list after it is resized.
            m_PanelBtnBottom.Location = new Point(m_PanelBtnBottom.Location.X, m_SqlListStock.Location.Y + m_SqlListStock.Size.Height);
        }

        /// <summary>
        /// Enables the buttons kind of return button for example based on different project condition
        /// </summary>
        private void EnableButtons()
        {
            if (m_SqlListStock.TotalRow > 0)
            {
                m_TBReturned.Enabled = true;
                m_BtnAreaTextBox.EnableAllButton();
                m_BtnAreaBottom.EnableAllButton();
            }
            else
            {
                // With no stock row there is nowhere to add the returned quantity, so the quantity
                // box is disabled.
                m_TBReturned.Enabled = false;
                m_BtnAreaTextBox.EnableButton(new bool[] { false, true, true, false, false, true });
                m_BtnAreaBottom.EnableButton(new bool[] { true, false });
            }
        }


        /// <summary>
        /// Clean Return Fonction (to analyze if come back)
        /// </summary>
        /// <returns></returns>
        public bool CleanAllPotReturn()
        {
            // Without a delivery note number no return can be matched, so nothing is changed.
            if (!string.IsNullOrEmpty(m_strDN))
            {
                // The subquery keeps parts whose delivered quantity is more than needed; e.g. 120
                // delivered, unit qty 2 and 50 boards gives 120-100=20 > 0.
                string strFullCondition = "`BOMorder` LEFT JOIN `BL` ON `BOMorder`.`DN N°`=`BL`.`DN N°` LEFT JOIN `MFGorder` ON `BL`.`MFG Order`=`MFGorder`.`MFG Order`, ";
                strFullCondition += "(SELECT `BOMorder`.`PN`, SUM(IFNULL(`BOMorder`.`Delivered Qty`, 0)) AS `Delivered Qty`, `BOMorder`.`Unitary Qty`, `MFGorder`.`Boards Qty` ";
                strFullCondition += "FROM `BOMorder` LEFT JOIN `BL` ON `BOMorder`.`DN N°`=`BL`.`DN N°` LEFT JOIN `MFGorder` ON `BL`.`MFG Order`=`MFGorder`.`MFG Order` ";
                strFullCondition += "WHERE `BOMorder`.`SuppliedMFR`= '0' AND `BOMorder`.`Returned`= '0' AND `BL`.`Sent`= '1' AND `BL`.`DN N°` = " + SqlLiteral(m_strDN);
                strFullCondition += " GROUP BY `BOMorder`.`DN N°`, `BOMorder`.`PN` ";
                strFullCondition += "HAVING SUM(IFNULL(`BOMorder`.`Delivered Qty`, 0)) -`BOMorder`.`Unitary Qty`*`MFGorder`.`Boards Qty`> '0') AS MYSUMTABLE ";

                // The outer filter repeats the subquery conditions and joins on PN so only those
                // excess parts are affected.
                string strCondition = "WHERE `BOMorder`.`SuppliedMFR`='0' AND `BOMorder`.`Returned`='0' AND `BL`.`Sent`='1' AND `BL`.`DN N°` = " + SqlLiteral(m_strDN);
                strCondition += " AND `BOMorder`.`PN`= MYSUMTABLE.`PN`";

                DataTable DTPN_Return = m_ConnectedDataBase.SendRequest("SELECT `BOMorder`.`N°` FROM " + strFullCondition + strCondition, ManageDataBase.Access.READ);
                if (DTPN_Return.Rows.Count == 0)
                {
                    MessageBox.Show(string.Format("No Potential return part(s) found for the DN '{0}', impossible to update the stock", m_strDN), "Clean Potential Return",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                else
                {
                    // Cleaning marks rows as returned without adding anything to stock, so the
                    // user must confirm.
                    if (MessageBox.Show(string.Format("WARNING : '{0}' potential return part(s) have been found for the DN '{1}', ARE YOU SURE you want to clean ALL of them ? NB: this will remove them form the list and WILL NOT UPDATE THE STOCK", DTPN_Return.Rows.Count, m_strDN), "Clean Potential Return",
                        MessageBoxButtons.OKCancel) == DialogResult.Cancel)
                        return false;
                    else
                    {
                        // The same join and condition used for counting are reused so the update
                        // touches exactly the counted rows.
                        int iRowsAffected = m_ConnectedDataBase.SendUpdateRequest("UPDATE " + strFullCondition + "SET `Returned`=1 " + strCondition,
                                                                                    ManageDataBase.Access.WRITE);
                        MessageBox.Show(string.Format("'{0}' potential return part(s) have been returned automatically", iRowsAffected), "Clean Potential Return",
                            MessageBoxButtons.OK, MessageBoxIcon.None);
                        return true;
                    }
                }
            }
            else
            {
                MessageBox.Show(string.Format("No Delivery Note found for the DN '{0}', impossible to update the stock", m_strDN), "Clean Potential Return",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Updates the corresponding partnumber's stock
        /// </summary>
        /// <returns>Success or not</returns>
        public bool UpdateStock()
        {
            bool bSucceed = false;
            // Negative values are reset to 0 by the text box callback set in the constructor.
            int iQtyMFR = m_TBReturned.iValue;

            // Falls back to "1" when no row is selected.
            string strWhereStockID = string.IsNullOrEmpty(m_SqlListStock.GetData("ID")) ? "1" : m_SqlListStock.GetData("ID");

            // Nothing is written with an empty list or a negative quantity; the method then
            // returns false.
            if (iQtyMFR >= 0 && m_SqlListStock.TotalRow > 0 )
            {
                DataTable myData = m_ConnectedDataBase.SendRequest("SELECT `MFG Order` FROM `BL` WHERE `DN N°`= " + SqlLiteral(m_strDN), ManageDataBase.Access.READ);
                
                if (myData.Rows.Count == 0)
                {
                    MessageBox.Show(string.Format("No Manufacturing order found for the DN '{0}', impossible to update the stock", m_strDN), "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                // Only the first MFG order found for this delivery note is used.
                string strMFGOrder = myData.Rows[0][0].ToString();
                // The returned flag is set before stock is updated, so a failing stock update
                // leaves parts flagged but stock unchanged.
                SetReturned(m_ConnectedDataBase, strMFGOrder, CurrentPartNumber);
                int iCurrentStock = Utils.StringToInt(m_SqlListStock.GetData("Stock"));

                // New stock is the listed stock plus the returned quantity, e.g. 30 + 20 = 50.
                m_ConnectedDataBase.SendRequest(MySQLRequestCreator.UpdateTable("Stock",
                    new string[] { "Stock=" + (iCurrentStock + iQtyMFR).ToString() },
                    MySQLRequestCreator.CreateCondition("Stock", "ID", strWhereStockID)),
                    ManageDataBase.Access.WRITE);
                bSucceed = true;
            }
            return bSucceed;
        }


        /// <summary>
        /// Sets the returned flag to supplied parts
        /// </summary>
        /// <param name="x_db">Database</param>
        /// <param name="x_mfgOrder">MFG order</param>
        /// <param name="x_PN">Part number</param>
        public static void SetReturned(ManageDataBase x_db, string x_mfgOrder, string x_PN)
        {
            // A manufacturing order can have several delivery notes; the part is flagged returned
            // on each of them.
            DataTable myData = x_db.SendRequest("SELECT `DN N°` FROM `BL` WHERE `MFG Order`= " + SqlLiteral(x_mfgOrder), ManageDataBase.Access.READ);

            for (int i = 0; i < myData.Rows.Count; i++)
            {
                x_db.SendRequest(MySQLRequestCreator.UpdateTable("BOMorder", new string[] { "Returned=1" }, MySQLRequestCreator.CreateCondition("BOMorder", "PN", x_PN) + " AND " + MySQLRequestCreator.CreateCondition("BOMorder", "DN N°", myData.Rows[i][0].ToString())), ManageDataBase.Access.WRITE);
            }
        }
    }

    partial class PNreturnBox
    {
        /// <summary>
        /// Panel besides the 2 text box
        /// </summary>
        private Panel m_PanelBtnTextBox;
        /// <summary>
        /// Stocking list
        /// </summary>
        private SqlList m_SqlListStock;
        /// <summary>
        /// Label's list Stock 
        /// </summary>
        private Label m_lbDescSqlList;
        /// <summary>
        /// Text box quantity expected
        /// </summary>
        private Label m_lbQtyExpected;
        /// <summary>
        /// Text box quantity reel returned
        /// </summary>
        private IntTextBox m_TBReturned;
        /// <summary>
        /// label for quantity return from MFR
        /// </summary>
        private Label m_lbDescRet;
        /// <summary>
        /// label for quantity Expected to return from MFR
        /// </summary>
        private Label m_lbDescQtyExpected;
        /// <summary>
        /// Panel in which bottom buttons are placed
        /// </summary>
        private Panel m_PanelBtnBottom;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Frees designer components only on explicit dispose, not from the finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            Tools.ActionSQlList actionSQlList1 = new Tools.ActionSQlList();
            this.m_PanelBtnTextBox = new System.Windows.Forms.Panel();
            this.m_lbDescSqlList = new System.Windows.Forms.Label();
            this.m_lbQtyExpected = new System.Windows.Forms.Label();
            this.m_lbDescRet = new System.Windows.Forms.Label();
            this.m_lbDescQtyExpected = new System.Windows.Forms.Label();
            this.m_SqlListStock = new GUI.SqlList();
            this.m_TBReturned = new GUI.IntTextBox();
            this.m_PanelBtnBottom = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // m_PanelBtnTextBox
            // 
            this.m_PanelBtnTextBox.Location = new System.Drawing.Point(258, 3);
            this.m_PanelBtnTextBox.Name = "m_PanelBtnTextBox";
            this.m_PanelBtnTextBox.Size = new System.Drawing.Size(127, 81);
            this.m_PanelBtnTextBox.TabIndex = 4;
            // 
            // m_lbDescSqlList
            // 
            this.m_lbDescSqlList.AutoSize = true;
            this.m_lbDescSqlList.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_lbDescSqlList.Location = new System.Drawing.Point(4, 120);
            this.m_lbDescSqlList.Name = "m_lbDescSqlList";
            this.m_lbDescSqlList.Size = new System.Drawing.Size(48, 13);
            this.m_lbDescSqlList.TabIndex = 5;
            this.m_lbDescSqlList.Text = "Stock :";
            // 
            // m_lbQtyExpected
            // 
            this.m_lbQtyExpected.AutoSize = true;
            this.m_lbQtyExpected.Location = new System.Drawing.Point(190, 46);
            this.m_lbQtyExpected.Name = "m_lbQtyExpected";
            this.m_lbQtyExpected.Size = new System.Drawing.Size(13, 13);
            this.m_lbQtyExpected.TabIndex = 1;
            this.m_lbQtyExpected.Text = "0";
            // 
            // m_lbDescRet
            // 
            this.m_lbDescRet.AutoSize = true;
            this.m_lbDescRet.Location = new System.Drawing.Point(12, 69);
            this.m_lbDescRet.Name = "m_lbDescRet";
            this.m_lbDescRet.Size = new System.Drawing.Size(146, 13);
            this.m_lbDescRet.TabIndex = 2;
            this.m_lbDescRet.Text = "Quantity put back into stock :";
            // 
            // m_lbDescQtyExpected
            // 
            this.m_lbDescQtyExpected.AutoSize = true;
            this.m_lbDescQtyExpected.Location = new System.Drawing.Point(12, 46);
            this.m_lbDescQtyExpected.Name = "m_lbDescQtyExpected";
            this.m_lbDescQtyExpected.Size = new System.Drawing.Size(148, 13);
            this.m_lbDescQtyExpected.TabIndex = 0;
            this.m_lbDescQtyExpected.Text = "Quantity expected from MFR :";
            // 
            // m_SqlListStock
            // 
            this.m_SqlListStock.ActionOnList = actionSQlList1;
            this.m_SqlListStock.ConnectedDataBase = null;
            this.m_SqlListStock.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_SqlListStock.Location = new System.Drawing.Point(7, 136);
            this.m_SqlListStock.Margin = new System.Windows.Forms.Padding(2, 4, 2, 4);
            this.m_SqlListStock.Name = "m_SqlListStock";
            this.m_SqlListStock.Params = null;
            this.m_SqlListStock.RowSelection = true;
            this.m_SqlListStock.Size = new System.Drawing.Size(612, 100);
            this.m_SqlListStock.TabIndex = 6;
            // 
            // m_TBReturned
            // 
            this.m_TBReturned.iValue = 0;
            this.m_TBReturned.Location = new System.Drawing.Point(190, 68);
            this.m_TBReturned.Name = "m_TBReturned";
            this.m_TBReturned.Size = new System.Drawing.Size(59, 20);
            this.m_TBReturned.TabIndex = 3;
            // 
            // m_PanelBtnBottom
            // 
            this.m_PanelBtnBottom.Location = new System.Drawing.Point(7, 242);
            this.m_PanelBtnBottom.Name = "m_PanelBtnBottom";
            this.m_PanelBtnBottom.Size = new System.Drawing.Size(200, 48);
            this.m_PanelBtnBottom.TabIndex = 7;
            // 
            // PNreturnBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1007, 306);
            this.Controls.Add(this.m_PanelBtnBottom);
            this.Controls.Add(this.m_PanelBtnTextBox);
            this.Controls.Add(this.m_SqlListStock);
            this.Controls.Add(this.m_lbDescSqlList);
            this.Controls.Add(this.m_lbQtyExpected);
            this.Controls.Add(this.m_TBReturned);
            this.Controls.Add(this.m_lbDescRet);
            this.Controls.Add(this.m_lbDescQtyExpected);
            this.Name = "PNreturnBox";
            this.Text = "PNreturnBox";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
