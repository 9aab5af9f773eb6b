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
    /// Handle a box giving access to the stock list and returning a stock number based on what part is selected
    /// to display a defined quantity.
    /// </summary>
    public partial class PNreturnBox
    {
        /// <summary>
        /// Inits the stock list parameters
        /// </summary>
        /// <returns>The stock list parameters</returns>
        private Dictionary<string, string> InitDictionnaryWildChar()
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
            bool bCleanReturn = false;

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
                        int lignInfected = m_ConnectedDataBase.SendUpdateRequest("UPDATE " + strFullCondition + "SET `Returned`=1 " + strCondition,
                                                                                    ManageDataBase.Access.WRITE);
                        MessageBox.Show(string.Format("'{0}' potential return part(s) have been returned automatically", lignInfected), "Clean Potential Return",
                            MessageBoxButtons.OK, MessageBoxIcon.None);
                        return true;
                    }
                }
            }
            else
            {
                MessageBox.Show(string.Format("No Delivery Note found for the DN '{0}', impossible to update the stock", m_strDN), "Clean Potential Return",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                return bCleanReturn;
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
}
