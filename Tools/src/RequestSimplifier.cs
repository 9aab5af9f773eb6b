using System;
using System.Data;
using System.Linq;

namespace Tools
{
    /// <summary>
    /// Short ready-made requests on the program's tables: existence checks and single values.
    /// Getters return "" when no row is found.
    /// </summary>
    public class RequestSimplifier
    {
        private ManageDataBase m_DataBase;

        public RequestSimplifier(ManageDataBase x_db)
        {
            m_DataBase = x_db;
        }

        /// <summary>
        /// The first column of every row of a request, as text.
        /// </summary>
        private string[] Column(string x_strRequest, params object[] x_values)
        {
            return m_DataBase.SendRequest(x_strRequest, ManageDataBase.Access.Read, x_values).Rows.Cast<DataRow>().Select(x_r => x_r[0].ToString()).ToArray();
        }

        /// <summary>
        /// The field of the row whose key field has that value, or "".
        /// </summary>
        private string Value(string x_strTable, string x_strKey, string x_strKeyValue, string x_strField)
        {
            return Column($"SELECT `{x_strField}` FROM `{x_strTable}` WHERE `{x_strKey}`=@p0", x_strKeyValue).FirstOrDefault() ?? "";
        }

        public bool FieldValueExists(string x_strTable, string x_strField, string x_strValue)
        {
            return Column($"SELECT 1 FROM `{x_strTable}` WHERE `{x_strField}`=@p0 LIMIT 1", x_strValue).Length > 0;
        }

        public bool PNExist(string x_strPN)
        {
            return FieldValueExists("PartNumber", "Part Number", x_strPN);
        }

        public bool MatesIDExist(string x_strID)
        {
            return FieldValueExists("MatesWith", "ID", x_strID);
        }

        public bool IsBOMAttachedToPCBA(string x_strPCB)
        {
            return FieldValueExists("BOM", "PCB", x_strPCB);
        }

        public string DataPCBA(string x_strPCB, string x_strField)
        {
            return Value("PCBAssembly", "PCB", x_strPCB, x_strField);
        }

        public string DataBOM(string x_strBOMID, string x_strField)
        {
            return Value("BOM", "BOM ID", x_strBOMID, x_strField);
        }

        public string DataPartNumber(string x_strPN, string x_strField)
        {
            return Value("PartNumber", "Part Number", x_strPN, x_strField);
        }

        public string DataCase(string x_strCase, string x_strField)
        {
            return Value("Case", "Case", x_strCase, x_strField);
        }

        public string DataMfrPartNumber(string x_strID, string x_strField)
        {
            return Value("MfrPartNumber", "ID", x_strID, x_strField);
        }

        public string BOMorderData(string x_strN, string x_strField)
        {
            return Value("BOMorder", "N°", x_strN, x_strField);
        }

        public string GetMFGData(string x_strMFGOrder, string x_strField)
        {
            return Value("MFGorder", "MFG Order", x_strMFGOrder, x_strField);
        }

        public string GetDNData(string x_strDN, string x_strField)
        {
            return Value("BL", "DN N°", x_strDN, x_strField);
        }

        public string PathPCBA(string x_strPCB)
        {
            return DataPCBA(x_strPCB, "Path");
        }

        /// <summary>
        /// The Capture project of the PCBA: &lt;Path&gt;&lt;PCB&gt;_A60.opj in an A60 folder (first
        /// revision), &lt;Path&gt;&lt;PCB&gt;_C60.opj in a C60_&lt;rev&gt; folder.
        /// </summary>
        public string CapturePathPCBA(string x_strPCB)
        {
            string l_strPath = PathPCBA(x_strPCB);
            return l_strPath + x_strPCB + (l_strPath.TrimEnd('\\').EndsWith("A60") ? "_A60.opj" : "_C60.opj");
        }

        /// <summary>
        /// The board file in the allegro folder beside the A60/C60 folder: &lt;PCB&gt;.brd, or else
        /// the first .brd found there.
        /// </summary>
        public string AllegroBoardPathPCBA(string x_strPCB)
        {
            string l_strPath = PathPCBA(x_strPCB).TrimEnd('\\');
            string l_strDir = l_strPath.Substring(0, Math.Max(l_strPath.LastIndexOf('\\'), 0)) + @"\allegro";
            string l_strFile = l_strDir + @"\" + x_strPCB + ".brd";
            if (!System.IO.File.Exists(l_strFile) && System.IO.Directory.Exists(l_strDir))
                l_strFile = System.IO.Directory.GetFiles(l_strDir, "*.brd").FirstOrDefault() ?? l_strFile;
            return l_strFile;
        }

        /// <summary>
        /// The template with $PCB replaced, once per PCBA archived and not protected.
        /// </summary>
        public string[] WarningPCBA(string x_strTemplate)
        {
            return Column("SELECT `PCB` FROM `PCBAssembly` WHERE `Archived`=1 AND `Protected`=0").Select(x_pcb => x_strTemplate.Replace("$PCB", x_pcb)).ToArray();
        }

        /// <summary>
        /// One message per "SC" BOM line of the PCB whose SC_PN is empty or not a known part
        /// number. x_bAll is always true at the callers and changes nothing.
        /// </summary>
        public string[] GetAllWrongSC_PN(string x_strPCB, bool x_bAll)
        {
            return m_DataBase.SendRequest("SELECT `BOM`.`Part Reference`, `BOM`.`SC_PN` FROM `BOM` LEFT JOIN `PartNumber` ON `PartNumber`.`Part Number`=`BOM`.`SC_PN` " +
                "WHERE `BOM`.`PCB`=@p0 AND `BOM`.`Value`='SC' AND `PartNumber`.`Part Number` IS NULL", ManageDataBase.Access.Read, x_strPCB)
                .Rows.Cast<DataRow>().Select(x_r => $"{x_r[0]} : SC_PN '{x_r[1]}' is not a known part number").ToArray();
        }

        public string[] GetMfrPartNumberID(string x_strPN)
        {
            return Column("SELECT `Mfr Part Number ID` FROM `PartNumberAssembly` WHERE `Part Number`=@p0", x_strPN);
        }

        public string GetQuantity(string x_strMPNID, string x_strPN)
        {
            return Column("SELECT `Quantity` FROM `PartNumberAssembly` WHERE `Mfr Part Number ID`=@p0 AND `Part Number`=@p1", x_strMPNID, x_strPN).FirstOrDefault() ?? "";
        }

        /// <summary>
        /// The MultiSourceStatus code of the PN: its number of accepted MPNs ("Purchasing &amp;
        /// Quality Status" 1), 0, 1, or 2 for two and more.
        /// </summary>
        public string GetMultiSourceStatus(string x_strPN)
        {
            return Column("SELECT LEAST(COUNT(*),2) FROM `PartNumberAssembly` JOIN `MfrPartNumber` ON `MfrPartNumber`.`ID`=`PartNumberAssembly`.`Mfr Part Number ID` " +
                "WHERE `PartNumberAssembly`.`Part Number`=@p0 AND `MfrPartNumber`.`Purchasing & Quality Status`=1", x_strPN).FirstOrDefault() ?? "";
        }

        /// <summary>
        /// The SQL selecting the BOMorder rows of the DN that were returned.
        /// </summary>
        public string GetPNReturned(string x_strDN)
        {
            return MySQLRequestCreator.SelectAllInTable("BOMorder", MySQLRequestCreator.CreateCondition("BOMorder", new string[] { "DN N°=" + x_strDN, "Returned=1" }));
        }

        /// <summary>
        /// The N° of the BOMorderPT row of the same DN and PN as the BOMorder row, or "".
        /// </summary>
        public string GetBOMMovedToPT(string x_strBOMorderN)
        {
            return Column("SELECT `BOMorderPT`.`N°` FROM `BOMorderPT` JOIN `BOMorder` ON `BOMorder`.`DN N°`=`BOMorderPT`.`DN N°` AND `BOMorder`.`PN`=`BOMorderPT`.`PN` " +
                "WHERE `BOMorder`.`N°`=@p0", x_strBOMorderN).FirstOrDefault() ?? "";
        }

        /// <summary>
        /// How many of the PN one board of the PCBA takes: the sum of its BOM quantities.
        /// </summary>
        public int GetUnitaryQty(string x_strPN, string x_strPCBA)
        {
            return Convert.ToInt32(Column("SELECT IFNULL(SUM(`Quantity`),0) FROM `BOM` WHERE `Part Number`=@p0 AND `PCB`=@p1", x_strPN, x_strPCBA).FirstOrDefault());
        }

        public int CountPNInPrep(string x_strDN)
        {
            return Convert.ToInt32(Column("SELECT COUNT(*) FROM `BOMorder` WHERE `DN N°`=@p0", x_strDN).FirstOrDefault());
        }

        /// <summary>
        /// 1 when the DN is sent, 0 when not, -1 when there is no such DN.
        /// </summary>
        public int IsDNSent(string x_strDN)
        {
            string[] l_strSent = Column("SELECT `Sent` FROM `BL` WHERE `DN N°`=@p0", x_strDN);
            return l_strSent.Length == 0 ? -1 : l_strSent[0] == true.ToString() ? 1 : 0;
        }

        /// <summary>
        /// The delivered quantity of the PN over the BOMorder rows that meet the condition.
        /// </summary>
        public int GetInPrepSentTot(string x_strPN, string x_strCond)
        {
            return Convert.ToInt32(Column("SELECT IFNULL(SUM(`Delivered Qty`),0) FROM `BOMorder` WHERE `BOMorder`.`PN`=@p0 AND " + x_strCond, x_strPN).FirstOrDefault());
        }

        /// <summary>
        /// The DNs of the manufacturing order, also meeting the extra condition when it is not "".
        /// </summary>
        public string[] GetDNFromMfgOrder(string x_strMFGOrder, string x_strExtraCond)
        {
            return Column("SELECT `BL`.`DN N°` FROM `BL` WHERE `BL`.`MFG Order`=@p0" + (x_strExtraCond == "" ? "" : " AND " + x_strExtraCond), x_strMFGOrder);
        }
    }
}
