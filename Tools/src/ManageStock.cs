using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Tools
{
    /// <summary>
    /// Stock requests of the manufacturing orders: locations, stock sums, delivery notes, exports.
    /// </summary>
    public class ManageStock
    {
        /// <summary>
        /// The stock filter check boxes of the manufacturing order window. Each state means:
        /// Checked = only the flagged stock meeting the criteria, Unchecked = no flagged stock,
        /// Indeterminate = the unflagged stock plus the flagged stock meeting the criteria.
        /// The On Order criteria is on 'PCBA prod.', the Reserved one on 'Cabinet/Shelf'.
        /// m_paterNoster: Checked = only PT, Unchecked = no PT, Indeterminate = all.
        /// </summary>
        public class ExtraFilter
        {
            public CheckState m_onOrder;
            public string m_onOrderCriteria;
            public CheckState m_reserved;
            public string m_reservedCriteria;
            public CheckState m_paterNoster;
        }

        private ManageDataBase m_DataBase;

        public ManageStock(ManageDataBase x_db)
        {
            m_DataBase = x_db;
        }

        /// <summary>
        /// The number of stock rows other than x_strStockID at that cabinet, drawer and box (0 =
        /// free); x_strOther lists their part numbers.
        /// </summary>
        public static int GetStockIDNb(ManageDataBase x_db, string x_strStockID, string x_strCabinet, string x_strDrawer, string x_strBox, out string x_strOther)
        {
            string[] l_strPN = ManageDataTable.DataColumn(x_db.SendRequest("SELECT `Part Number` FROM `Stock` WHERE `Cabinet/Shelf`=@p0 AND `Drawer`=@p1 AND `Box`=@p2 AND NOT (`ID` <=> @p3)",
                ManageDataBase.Access.Read, x_strCabinet, x_strDrawer, x_strBox, x_strStockID), "Part Number");
            x_strOther = string.Join(", ", l_strPN);
            return l_strPN.Length;
        }

        /// <summary>
        /// Adds the filter's simple Stock conditions to x_conds and returns the others as SQL, so
        /// that CreateCondition(x_conds, true) + the result is the whole condition.
        /// </summary>
        public string CreateExtraCondition(List<Condition> x_conds, ExtraFilter x_filter)
        {
            List<string> l_extra = new List<string>();
            AddStateCondition(x_conds, l_extra, x_filter.m_onOrder, "On Order", "PCBA prod.", x_filter.m_onOrderCriteria);
            AddStateCondition(x_conds, l_extra, x_filter.m_reserved, "Reserved", "Cabinet/Shelf", x_filter.m_reservedCriteria);
            if (x_filter.m_paterNoster == CheckState.Checked)
                x_conds.Add(new Condition { Table = "Stock", Restriction = "Cabinet/Shelf=PT" });
            else if (x_filter.m_paterNoster == CheckState.Unchecked)
                x_conds.Add(new Condition { Table = "Stock", Restriction = "Cabinet/Shelf=!PT" });
            string l_strExtra = string.Join(" AND ", l_extra);
            return (x_conds.Count > 0 && l_strExtra != "" ? " AND " : "") + l_strExtra;
        }

        /// <summary>
        /// The whole condition of the filter on Stock ("" when it has none).
        /// </summary>
        public string CreateCondition(ExtraFilter x_filter)
        {
            List<Condition> l_conds = new List<Condition>();
            string l_strExtra = CreateExtraCondition(l_conds, x_filter);
            return MySQLRequestCreator.CreateCondition(l_conds.ToArray(), true) + l_strExtra;
        }

        private static void AddStateCondition(List<Condition> x_conds, List<string> x_extra, CheckState x_state, string x_strFlag, string x_strField, string x_strCriteria)
        {
            bool l_bCriteria = !string.IsNullOrEmpty(x_strCriteria);
            if (x_state == CheckState.Unchecked)
                x_conds.Add(new Condition { Table = "Stock", Restriction = x_strFlag + "=0" });
            else if (x_state == CheckState.Checked)
            {
                x_conds.Add(new Condition { Table = "Stock", Restriction = x_strFlag + "=1" });
                if (l_bCriteria)
                    x_conds.Add(new Condition { Table = "Stock", Restriction = x_strField + "=" + x_strCriteria });
            }
            else if (l_bCriteria)
                x_extra.Add($"({MySQLRequestCreator.CreateCondition("Stock", x_strFlag, "0")} OR ({MySQLRequestCreator.CreateCondition("Stock", x_strFlag, "1")} AND {MySQLRequestCreator.CreateCondition("Stock", x_strField, x_strCriteria)}))");
        }

        /// <summary>
        /// "Part Number" and "Stock Qty" (sum of the stock rows passing the filter) of each PN.
        /// </summary>
        public DataTable SumStockPN(string[] x_PNs, ExtraFilter x_filter)
        {
            string l_strCond = CreateCondition(x_filter);
            string l_strIn = x_PNs.Length == 0 ? "NULL" : string.Join(",", x_PNs.Select((x_pn, x_i) => "@p" + x_i));
            return m_DataBase.SendRequest("SELECT `Stock`.`Part Number`, SUM(`Stock`.`Stock`) AS `Stock Qty` FROM `Stock` WHERE `Stock`.`Part Number` IN (" + l_strIn + ")"
                + (l_strCond == "" ? "" : " AND (" + l_strCond + ")") + " GROUP BY `Stock`.`Part Number`", ManageDataBase.Access.Read, x_PNs);
        }

        /// <summary>
        /// The SQL of "Part Number" and "In prep/Sent Qty" (delivered quantity in BOMorder) of each
        /// PN; callers add their conditions after its WHERE.
        /// </summary>
        public string SumSentInPrepRqst(string[] x_PNs)
        {
            return "SELECT `BOMorder`.`PN` AS `Part Number`, SUM(IFNULL(`BOMorder`.`Delivered Qty`,0)) AS `In prep/Sent Qty` FROM `BOMorder` WHERE "
                + MySQLRequestCreator.CreateCondition("BOMorder", "PN", string.Join("|", x_PNs)) + " GROUP BY `BOMorder`.`PN`";
        }

        /// <summary>
        /// Writes the table to &lt;dir&gt;\&lt;fileName&gt;.xls with the export settings (a rooted
        /// fileName ignores dir); creates dir first and opens the file after when asked. False,
        /// after a message, when the file can't be written.
        /// </summary>
        public static bool ExportTable(DataTable x_dt, ExportExcel x_params, string x_strDir, bool x_bCreateDir, string x_strFileName, bool x_bOpen)
        {
            string l_strPath = Path.Combine(x_strDir, x_strFileName) + ".xls";
            ManageExcel l_excel = new ManageExcel();
            try
            {
                if (x_bCreateDir)
                    Directory.CreateDirectory(x_strDir);
                File.Create(l_strPath).Close();
                l_excel.Open(l_strPath);
                l_excel.WriteDataTable(new DataTable[] { x_dt }, l_strPath, x_params.WidthColumn, x_params.TitleText, x_params.StyleTitle,
                    x_dt.Columns.Cast<DataColumn>().Select(x_c => x_c.ColumnName).ToArray(), x_params.StyleHeader, x_params.StyleHeaderTable, true,
                    x_params.RightHeaderPDF, x_params.LeftHeaderPDF, x_params.RightFooterPDF, x_params.LeftFooterPDF);
            }
            catch (Exception l_e)
            {
                MessageBox.Show($"Can't write the excel file '{l_strPath}'\nCheck if it's not already open\n{l_e.Message}", "Export", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            finally
            {
                l_excel.Close();
            }
            if (x_bOpen)
                Utils.OpenFile(l_strPath);
            return true;
        }

        /// <summary>
        /// Exports the DN's BOMorder rows (the TableToExport list of x_params) to
        /// &lt;PCBA path&gt;\Stock\&lt;PCBA&gt;_DN&lt;dn&gt;.xls, then marks the DN sent today.
        /// </summary>
        public bool SentDeliveryNote(string x_strDN, ExportExcel x_params)
        {
            DataTable l_dn = m_DataBase.SendRequest("SELECT `BL`.`MFG Order`, `BL`.`Remark`, `MFGorder`.`PCBA`, `MFGorder`.`MFG Name`, `MFGorder`.`Boards Qty`, " +
                "`PCBAssembly`.`Description`, `PCBAssembly`.`Path` FROM `BL` LEFT JOIN `MFGorder` ON `MFGorder`.`MFG Order`=`BL`.`MFG Order` " +
                "LEFT JOIN `PCBAssembly` ON `PCBAssembly`.`PCB`=`MFGorder`.`PCBA` WHERE `BL`.`DN N°`=@p0", ManageDataBase.Access.Read, x_strDN);
            if (l_dn.Rows.Count == 0)
                return false;
            DataRow l_row = l_dn.Rows[0];
            ExportExcel l_params = Utils.ChangeExcelParam(x_params, new Dictionary<string, string>
            {
                { "$DNN°", x_strDN }, { "$MFGOrder", l_row["MFG Order"].ToString() }, { "$Remark", l_row["Remark"].ToString() },
                { "$CurrentPCB", l_row["PCBA"].ToString() }, { "$MFGName", l_row["MFG Name"].ToString() }, { "$PCBQuantity", l_row["Boards Qty"].ToString() },
                { "$PCBDesc", l_row["Description"].ToString() }, { "$Date", Global.CurrentDate },
            });
            DataTable l_dt = m_DataBase.SendRequest(MySQLRequestCreator.SelectInMultitable(l_params.TableToExport)
                .Replace("WHERE", "WHERE " + MySQLRequestCreator.CreateCondition("BOMorder", "DN N°", x_strDN) + " AND "));
            if (!ExportTable(l_dt, l_params, l_row["Path"].ToString().TrimEnd('\\') + @"\Stock\", true, $"{l_row["PCBA"]}_DN{x_strDN}", true))
                return false;
            m_DataBase.SendUpdateRequest("UPDATE `BL` SET `Sent`=1, `Emission Date`=CURDATE() WHERE `DN N°`=@p0", ManageDataBase.Access.Write, x_strDN);
            return true;
        }
    }
}
