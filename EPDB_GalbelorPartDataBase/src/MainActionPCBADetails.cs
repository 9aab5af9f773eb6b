/*
 * Backs the PCBA details tab of the main form. Its actions delete a manually added BOM reference,
 * import and export BOM files, delete a BOM, export placements and open stock details, and it
 * builds the button and grid action lists that bind these actions to the tab. All database work
 * goes through the main form's DVPELEC connection, with SQL text built by MySQLRequestCreator and
 * simple lookups done through RequestSimplifier. ExportModifiedRef and ImportModifiedRef form a
 * round trip: the export writes the modified rows of one PCB as a semicolon CSV with its free-text
 * cells quoted, and the import reads that file back through CheckCsvLine and quotesLogic, matches
 * each line against the current BOM, writes a report and only then updates or inserts rows. Each
 * button lambda reads the selected PCBA, part number or BOM ID from the details form when it runs,
 * so the lists follow the selection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Tools;
using EPDB_GalbelorPartDataBase.Properties;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Diagnostics;


namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// Keeps no state other than the main form it was built with. Every action queries the database
    /// afresh and shows its own message boxes. Methods that can change the BOM return a flag, and
    /// the button lambdas below use it to decide whether to refresh the form's lists.
    /// </summary>
    public class MainActionPCBADetails
    {
        #region Constants
        /// <summary>
        /// Csv file grip separator
        /// </summary>
        const string m_csvSeparator = ";";
        #endregion

        #region Attributes
        /// <summary>
        /// Main form
        /// </summary>
        private MainForm m_Main;
        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="x_Main">Main form</param>
        public MainActionPCBADetails(MainForm x_Main)
        {
            // The main form supplies the database connection, the request helper, the parameters
            // and the details form whose current selection every action reads.
            m_Main = x_Main;
        }
        #endregion

        #region Action Methods

        /// <summary>
        /// Delete the selected reference on PCBA Details tab
        /// </summary>
        /// <param name="x_strBOMID">BOM ID to be deleted</param>
        /// <returns>true if control passed</returns>
        public bool DeleteSelectedRef(string x_strBOMID)
        {
            // Stays false unless the row exists, is flagged as added and the user answers Yes. The
            // delete below runs only in that case, and button 14 refreshes the lists only on a
            // true result.
            bool bControlPassed = false;

            // Reads only the three fields used for the added check and the confirmation text. An
            // unknown BOM ID returns no rows, which gives no message box and a false result.
            DataTable _Table = m_Main.DVPELEC.SendRequest(
                Tools.MySQLRequestCreator.SelectInTable("BOM", new string[] { "Part Number", "Part Reference", "Added"}, Tools.MySQLRequestCreator.CreateCondition("BOM", "BOM ID", x_strBOMID))
                , Tools.ManageDataBase.Access.Read);

            if (_Table.Rows.Count > 0)
            {
                // Added is compared as upper-case text against the upper-cased text of true. A
                // stored boolean True and a text "true" therefore both pass. Rows that came from
                // the CAD BOM, with Added false, get the error box instead and can't be removed
                // here.
                if (_Table.Rows[0]["Added"].ToString().ToUpper() == true.ToString().ToUpper())
                {
                    DialogResult resb = System.Windows.Forms.MessageBox.Show(string.Format("Do you want to delete the reference : {0}, corresponding to the PN : {1}", _Table.Rows[0]["Part Reference"], _Table.Rows[0]["Part Number"]), "Delete reference", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);

                    if (resb == System.Windows.Forms.DialogResult.Yes)
                        bControlPassed = true;
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("This is not a manual added reference : impossible to delete the reference", "Delete reference", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }


            if (bControlPassed)
            {
                // Deletes by the same BOM ID the select used. The condition here is passed as a
                // field=value string to DeleteTableRowFromFieldValue, not built with
                // CreateCondition.
                m_Main.DVPELEC.SendRequest(
                Tools.MySQLRequestCreator.DeleteTableRowFromFieldValue("BOM", string.Format("BOM ID={0}", x_strBOMID)), Tools.ManageDataBase.Access.Write);
            }

            return bControlPassed;
        }

        /// <summary>
        /// Export modified reference from BOM PCBA
        /// </summary>
        /// <param name="x_pcb">Pcb from which to export</param>
        private void ExportModifiedRef(string x_pcb)
        {
            // Writes only the modified rows of the given PCB. The dialog suggests a file name
            // built from the PCB, e.g. PCB X gives BOM_ModRef_X, and opens in the PCB's folder.
            System.Windows.Forms.SaveFileDialog csvExportDialog = new System.Windows.Forms.SaveFileDialog();

            csvExportDialog.FileName = "BOM_ModRef_" + x_pcb;
            csvExportDialog.Filter = "Import/Export Files|*.csv|All files|*.*";
            // When the PCB's stored path doesn't exist on disk, the dialog opens on a fixed drive
            // folder instead.
            string strPath = m_Main.RequestSimplifier.DataPCBA(x_pcb, "Path");
            csvExportDialog.InitialDirectory = Directory.Exists(strPath) ? strPath : @"V:\EnCours";

            if (csvExportDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Utils.WaitCursor();

                // Selects every column of the BOM rows that match both this PCB and Modified=1.
                // The column order of this result becomes the CSV header, and ImportModifiedRef
                // compares that header character for character with its own BOM column list.
                DataTable dt = m_Main.DVPELEC.SendRequest(
                    MySQLRequestCreator.SelectAllInTable(
                        "BOM", MySQLRequestCreator.CreateCondition("BOM", new string[] { $"PCB={x_pcb}", "Modified=1" })
                    ), ManageDataBase.Access.Read);

                // Collects the header line followed by one line per row. The whole list is written
                // in a single call once the dialog has returned OK.
                List<string> csvline = new List<string>();

                // Header
                string[] columns = dt.Columns.Cast<DataColumn>().
                             Select(column => column.ColumnName).
                             ToArray();
                // The header holds the column names joined by ';' with no quoting, e.g. the
                // columns PCB, Value and Comment give PCB;Value;Comment.
                csvline.Add(String.Join(m_csvSeparator, columns));

                // Each of the five column names used here must exist in the BOM table, because the
                // DataRow indexer throws for an unknown name.
                foreach (DataRow row in dt.Rows)
                {
                    // Wraps free-text columns in quotes, their own quotes doubled, so a ";" inside
                    // them stays in one cell when the file is read back by CheckCsvLine. Only the
                    // in-memory table is changed; nothing is written back to the database.
                    row["Value"] = "\"" + row["Value"].ToString().Replace("\"", "\"\"") + "\"";
                    row["Short Description"] = "\"" + row["Short Description"].ToString().Replace("\"", "\"\"") + "\"";
                    row["PCB Footprint"] = "\"" + row["PCB Footprint"].ToString().Replace("\"", "\"\"") + "\"";
                    row["ALT_SYMBOLS"] = "\"" + row["ALT_SYMBOLS"].ToString().Replace("\"", "\"\"") + "\"";
                    row["Comment"] = "\"" + row["Comment"].ToString().Replace("\"", "\"\"") + "\"";
                }

                // Datas
                var strlinedata = from row in dt.AsEnumerable()
                                  select string.Join(m_csvSeparator, row.ItemArray);
                // Each row's items are joined by ';' in column order, so every data line has one
                // item per header column. A quoted Value such as a;b is written as "a;b" and
                // splits into two pieces on import, which CheckCsvLine joins back together.
                csvline.AddRange(strlinedata);

                // Restores the normal cursor before the file write and its message boxes.
                Utils.DefaultCursor();

                // Any exception from the write, for example a file held open by another program,
                // ends in the single error box. Nothing is rethrown and the method simply returns.
                try
                {
                    System.IO.File.WriteAllLines(csvExportDialog.FileName, csvline);
                    System.Windows.Forms.MessageBox.Show($"{dt.Rows.Count} modified ref(s) have been exported to {csvExportDialog.FileName} file", "Export Modified Ref.", MessageBoxButtons.OK);
                }
                catch
                {
                    System.Windows.Forms.MessageBox.Show($"Can't write in the Export file\nCheck if it's not already open", "Export Modified Ref.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Import modified reference from BOM PCBA
        /// </summary>
        /// <param name="x_pcb">Pcb from which modified ref have been exported</param> 
        /// <returns>true if import succeeded</returns>
        private bool ImportModifiedRef(string x_pcb)
        {
            // Reads a file made by ExportModifiedRef and checks every data line against the
            // current BOM of x_pcb. It writes a report next to the file, and changes the database
            // only when no line is in error and the user accepts every prompt.
            System.Windows.Forms.OpenFileDialog csvImportDialog = new System.Windows.Forms.OpenFileDialog();
            string strPath = m_Main.RequestSimplifier.DataPCBA(x_pcb, "Path");
            // Uses the same folder fallback as the export dialog when the PCB path doesn't exist.
            if (!Directory.Exists(strPath)) strPath = @"V:\EnCours";
            csvImportDialog.InitialDirectory = strPath;
            csvImportDialog.Filter = "Import/Export Files|*.csv|All files|*.*";

            // Cancelling the dialog skips everything and ends in the false return at the bottom.
            if (csvImportDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                DataTable dtOrig;

                // Only the schema of this result is used. It provides the expected header and the
                // row template for NewRow. Its rows are cleared before any import line is added,
                // so whatever rows the condition returns play no part.
                dtOrig = m_Main.DVPELEC.SendRequest(
                    MySQLRequestCreator.SelectAllInTable(
                        "BOM", MySQLRequestCreator.CreateCondition("BOM", new string[] { "PCB=1"})
                    ), ManageDataBase.Access.Read);

                // Header
                string[] _HeaderOrig = dtOrig.Columns.Cast<DataColumn>().
                             Select(column => column.ColumnName).
                             ToArray();

                // This is the exact first line the file must have: the same names, in the same
                // order, with the same case, joined by the separator.
                string HeaderOrig = string.Join(m_csvSeparator, _HeaderOrig);

                string[] _csvLines;

                try
                {
                    // Reads the whole file in one call. A read failure returns false before any
                    // report is built or any database work is done.
                    _csvLines = File.ReadAllLines(csvImportDialog.FileName);
                }
                catch
                {
                    System.Windows.Forms.MessageBox.Show("Can't read the modified ref. import file\nCheck if it's not already open", "Import Modified Ref.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                // An empty file, or a first line that differs in any character from the BOM
                // columns, stops the import here, and no report file is written.
                if (_csvLines.Length == 0 || _csvLines[0] != HeaderOrig)
                {
                    {
                        System.Windows.Forms.MessageBox.Show("The columns in the import file does not correspond to the DataTable columns to be imported\nImpossible to Import", "Import Modified Ref.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }

                // Shows the wait cursor for the matching phase. It is switched back before the
                // first prompt and turned on again for the write phase.
                Utils.WaitCursor();

                // The report is built in memory across both phases and written to disk at the end,
                // whatever the outcome of the prompts. It begins with the header check and the
                // matching rules that the counters and messages below refer to by their numbers.
                StringBuilder _sb = new StringBuilder();
                _sb.AppendLine($"***************************************************");
                _sb.AppendLine($"****** BOM modified references Import report ******");
                _sb.AppendLine($"***************************************************");
                _sb.AppendLine();
                _sb.AppendLine($"---------------------------------------------------");
                _sb.AppendLine($"Header Check OK:");
                _sb.AppendLine(HeaderOrig);
                _sb.AppendLine();
                _sb.AppendLine($"---------------------------------------------------");
                _sb.AppendLine($"Check Import match criteria with new BOM is based on: ");
                _sb.AppendLine($" 1- PN AND Part Reference AND PCB_Footprint AND Quantity match, then");
                _sb.AppendLine($" 2a- if 1- returns a number of matches >1, ERROR: user must fix the error (BOM incoherence with multiple records) else");
                _sb.AppendLine($" 2b- if 1- returns 0 match and the imported ref. is not marked as' added', the import ref. is not imported in the new BOM (NOT MATCH) else");
                _sb.AppendLine($" 2c- if 1- returns 0 match and the imported ref. is marked as 'added' then goto 4a else");
                _sb.AppendLine($" 2d- if 1- returns 1 match then");
                _sb.AppendLine($" 3a- if value match => the import ref. is imported (IMPORTED) else");
                _sb.AppendLine($" 3b- if value mismatch but Import or BOM Value = NC OR SC => the import ref. can be imported (WARNING) if user accepts else");
                _sb.AppendLine($" 3c- if value mismatch => ERROR: user must fix the error (VALUE incoherence)");
                _sb.AppendLine($" 4a- if added ref exists : the import ref. is not imported in the new BOM (REF EXISTS) else");
                _sb.AppendLine($" 4b- if added ref does not exist : the import ref. is imported (IMPORTED) in the new BOM with same ref and current DB PN (not import PN properties)");
                _sb.AppendLine();
                _sb.AppendLine($"Columns imported (if not empty in import file): Short Description, Comment, NoExport, Added, SC_PN");
                _sb.AppendLine();
                _sb.AppendLine($"---------------------------------------------------");
                _sb.AppendLine($"Reading Import file with matching check:");

                // One counter per outcome. iNbImported and iNbMatchWarning count the lines queued
                // for writing, and the other three count the lines dropped. Their sums feed the
                // summary and decide which prompts are shown.
                int iNbImported = 0;
                int iNbMatchWarning = 0;
                int iNbErrors = 0;
                int iNbNotMatch = 0;
                int iNbRefExists = 0;

                // Runs parallel to dtOrig.Rows. Every row added to dtOrig gets exactly one entry
                // here: the BOM ID of the matched current row, or *NEW* for an added reference to
                // insert. Index iN in the write loop relies on that pairing to reach the right
                // target.
                List<String> OldBOMIdList = new List<string>();
                // Purge all data of DataTable datas =
                dtOrig.Clear();
                // Starts at 1 to skip the header. iN is therefore the zero-based index of the line
                // in the file, and the report quotes it as the import line number.
                for (int iN = 1; iN < _csvLines.Length; iN++)
                {
                    // Always returns an array sized to the header column count. Any cell position
                    // the line doesn't fill is left null in that array.
                    String[] _csvRow = CheckCsvLine(_csvLines[iN], _HeaderOrig.Length);
                    // The new row carries the schema of the BOM table, and its cells are filled by
                    // position in the same column order as the header.
                    DataRow dr = dtOrig.NewRow();
                    for (int iNbCol = 0; iNbCol < dtOrig.Columns.Count; iNbCol++)
                    {
                        dr[iNbCol] = _csvRow[iNbCol];
                    }
                    
                    string strPN = dr["Part Number"].ToString();
                    string strRef = dr["Part Reference"].ToString();
                    string strPCB_FP = dr["PCB Footprint"].ToString();
                    string strShortDesc = dr["Short Description"].ToString();
                    string strValue = dr["Value"].ToString();
                    string strQty = dr["Quantity"].ToString();
                    // The Added flag read from the file picks between rules 2b and 2c when no
                    // current row matches.
                    bool bAdded = (bool)dr["Added"];
                    // Matches on the same PCB plus part number, quantity, part reference and
                    // footprint together. Value is not part of the query but is compared
                    // afterwards, so a value change shows up as a warning or an error rather than
                    // as a non-match.
                    DataTable _tBOM = m_Main.DVPELEC.SendRequest(
                        MySQLRequestCreator.SelectAllInTable(
                            "BOM", MySQLRequestCreator.CreateCondition("BOM", new string[] { $"PCB={x_pcb}", $"Part Number={strPN}", $"Quantity={strQty}", $"Part Reference={strRef}", $"PCB Footprint={strPCB_FP}" })
                        ), ManageDataBase.Access.Read);

                    // Rule 2a: several current rows with the same key mean a duplicated BOM entry.
                    // The line counts as an error, and any error later blocks the whole import.
                    if (_tBOM.Rows.Count > 1)
                    {
                        _sb.AppendLine($"Error          : import ref. has been found more than once in current BOM, import ref=Ref:{strRef}, PN:{strPN}, Desc:{strShortDesc}, Value:{strValue} on import file line {iN}");
                        iNbErrors++;
                    }
                    else if (_tBOM.Rows.Count == 0)
                    {
                        // Rules 2b and 2c: with no match, only a line flagged as added can still
                        // go in, and it goes in as a new row.
                        if (bAdded == true)
                        {
                            // Searches by reference name alone on this PCB. Any existing row with
                            // that name, whatever its part number, means the added reference is
                            // already present (rule 4a).
                            DataTable _tRef = m_Main.DVPELEC.SendRequest(
                            MySQLRequestCreator.SelectAllInTable(
                                "BOM", MySQLRequestCreator.CreateCondition("BOM", new string[] { $"PCB={x_pcb}", $"Part reference={strRef}" })
                            ), ManageDataBase.Access.Read);

                            if (_tRef.Rows.Count == 0)
                            {
                                // Rule 4b requires the part number to exist in the database,
                                // because the write phase copies its properties from there and not
                                // from the file.
                                if (m_Main.RequestSimplifier.PNExist(strPN))
                                {
                                    _sb.AppendLine($"Import Added OK: import line {iN}, ref:{strRef}, PN:{strPN}, value:{strValue}");
                                    _sb.AppendLine($"               : (info) current DB PN properties will be imported");
                                    // Queued with the *NEW* marker, so the write loop inserts this
                                    // row instead of updating one.
                                    dtOrig.Rows.Add(dr);
                                    OldBOMIdList.Add("*NEW*");
                                    iNbImported++;
                                }
                                else
                                {
                                    _sb.AppendLine($"Error          : Added import ref. PN does not exists, import line {iN}, ref:{strRef}, PN:{strPN}, value:{strValue}");
                                    iNbErrors++;
                                }
                            }
                            else
                            {
                                _sb.AppendLine($"Add Ref Exists : import ref. already exists in BOM, import line {iN}, ref:{strRef}, PN:{strPN}, value:{strValue}");
                                iNbRefExists++;
                            }
                        }
                        else
                        {
                            _sb.AppendLine($"Not Match      : import ref. does not match in new BOM, import line {iN}, ref:{strRef}, PN:{strPN}, value:{strValue}");
                            iNbNotMatch++;
                        }
                    }
                    else
                    {
                        // Exactly one match (rule 2d). Only Value is compared from here on, and
                        // the first comparison is case-sensitive.
                        string strCurrentValue = _tBOM.Rows[0]["Value"].ToString();
                        if (strValue != strCurrentValue)
                        {
                            string strValupper = strValue.ToUpper();
                            string strCurrentValueupper = strCurrentValue.ToUpper();

                            // SC and NC are recognised on either side, ignoring case. For example,
                            // a file value of NC against a BOM value of 10k is a warning, while
                            // 10k against 4k7 is an error.
                            if (strValupper != "SC" && strValupper != "NC" && strCurrentValueupper != "SC" && strCurrentValueupper != "NC")
                            {
                                _sb.AppendLine($"Error          : import ref. value differs from BOM value, import line {iN}, ref:{strRef}, PN:{strPN}, value:{strValue}");
                                iNbErrors++;
                            }
                            else
                            {
                                _sb.AppendLine($"Warning        : import or BOM ref. is SC or NC and differs from the other value, import line {iN}, ref:{strRef}, PN:{strPN}, value:{strValue}");
                                // A different description doesn't block anything. It is only
                                // noted, because the write phase replaces the current description
                                // whenever the file cell is not empty.
                                if(strShortDesc != _tBOM.Rows[0]["Short Description"].ToString())
                                    _sb.AppendLine($"               : (info) import short description is different and will be imported: {strShortDesc}");
                                // Warnings are queued like plain imports but counted apart, so the
                                // user can confirm them before anything is written.
                                dtOrig.Rows.Add(dr);
                                OldBOMIdList.Add(_tBOM.Rows[0]["BOM ID"].ToString());
                                iNbMatchWarning++;
                            }
                        }
                        else
                        {
                            _sb.AppendLine($"Import OK      : import line {iN}, ref:{strRef}, PN:{strPN}, value:{strValue}");
                            if (strShortDesc != _tBOM.Rows[0]["Short Description"].ToString())
                                _sb.AppendLine($"               : (info) import short description different and will be imported: {strShortDesc}");
                            dtOrig.Rows.Add(dr);
                            // Records the BOM ID of the single matched current row, which the
                            // write loop then updates.
                            OldBOMIdList.Add(_tBOM.Rows[0]["BOM ID"].ToString());
                            iNbImported++;
                        }
                    }
                }

                _sb.AppendLine();
                _sb.AppendLine("Pre-Matching check between Import & current BOM:");
                // The number of lines read, minus the header.
                _sb.AppendLine($"  {_csvLines.Length - 1} ref(s) read in import file");
                _sb.AppendLine();
                _sb.AppendLine($"Not imported = {(iNbErrors + iNbNotMatch + iNbRefExists)}:");
                _sb.AppendLine($"  {iNbErrors} error(s) found (2a/3c- condition)");
                _sb.AppendLine($"  {iNbNotMatch} mismatching ref(s) found (2b- condition)");
                _sb.AppendLine($"  {iNbRefExists} already existing ref(s) for added ref(s) found (4a- condition)");
                _sb.AppendLine();
                _sb.AppendLine($"Potential imported = {iNbMatchWarning + iNbImported}:");
                _sb.AppendLine($"  {iNbMatchWarning} warning(s) found (3b condition)");
                _sb.AppendLine($"  {iNbImported} potential ref(s) to import found (3a/4b- condition)");

                // Builds the report path from the import file's folder and name, e.g.
                // BOM_ModRef_X.csv gives BOM_ModRef_X_report.txt in the same folder.
                string strReportFilePath = System.IO.Path.GetDirectoryName(csvImportDialog.FileName) + "\\" + Path.GetFileNameWithoutExtension(csvImportDialog.FileName) + "_report.txt";

                // Set when errors exist or when the user cancels a prompt. It decides whether the
                // write phase runs and what the method returns.
                bool bUserError = false;

                Utils.DefaultCursor();

                // Errors take priority: no question is asked and nothing is written to the
                // database, but the report below is still saved and opened.
                if (iNbErrors > 0)
                {
                    System.Windows.Forms.MessageBox.Show($"{iNbErrors} errors where found during the import, import is impossible, please first fix errors by checking the report file {strReportFilePath}", "Import Modified Ref.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    bUserError = true;
                }
                else if (iNbNotMatch > 0 || iNbRefExists > 0)
                {
                    System.Windows.Forms.DialogResult _RDialog;
                    _RDialog = System.Windows.Forms.MessageBox.Show($"{iNbNotMatch} mismatching ref(s) / {iNbRefExists} already existing ref(s) where found during the import.\nAre you sure you want to continue (OK) or cancel and check the report file {strReportFilePath} ?", "Import Modified Ref.", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                    if (System.Windows.Forms.DialogResult.Cancel == _RDialog)
                        bUserError = true;
                }
                // Runs only when the earlier checks passed, so a user can be asked twice: once
                // about dropped lines and once about warnings.
                if (iNbMatchWarning > 0 && bUserError == false)
                {
                    System.Windows.Forms.DialogResult _RDialog;
                    _RDialog = System.Windows.Forms.MessageBox.Show($"{iNbMatchWarning} warnings ref(s) will be imported.\nAre you sure you want to continue ?", "Import Modified Ref.", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                    if (System.Windows.Forms.DialogResult.Cancel == _RDialog)
                        bUserError = true;
                }
                // Write phase. It walks dtOrig, which now holds only the queued rows, in file
                // order.
                if (bUserError == false)
                {
                    Utils.WaitCursor();

                    _sb.AppendLine();
                    _sb.AppendLine($"---------------------------------------------------");
                    _sb.AppendLine($"Import {dtOrig.Rows.Count} ref(s) into database...");
                    for (int iN = 0; iN < dtOrig.Rows.Count; iN++)
                    {
                        if (OldBOMIdList[iN] == "*NEW*")
                        {
                            string strPN = dtOrig.Rows[iN]["Part Number"].ToString();

                            // Loads the part number's current properties. PNExist was checked in
                            // the first phase, and Rows[0] below depends on that row being
                            // present.
                            DataTable _tPN = m_Main.DVPELEC.SendRequest(
                            MySQLRequestCreator.SelectInTable(
                                "PartNumber",new string[] { "Part Number", "Value", "Short Description", "PCB_Footprint", "ALT_SYMBOLS" }, 
                                MySQLRequestCreator.CreateCondition(
                                    new Condition[] { new Condition() { Table = "PartNumber", Restriction = $"Part Number={strPN}" } }, true
                                )
                            ), ManageDataBase.Access.Read);


                            // Inserts a fresh row with item number 0 and quantity 1, flagged as
                            // both modified and added. Value, description, footprint and symbols
                            // come from the PartNumber table; only the reference and the comment
                            // come from the file.
                            m_Main.DVPELEC.SendRequest(
                                MySQLRequestCreator.InsertInTable(
                                      "BOM", // Insert into table
                                      new string[] {
                                            $"PCB={x_pcb}", // List of fields and their values to be inserted
                                            $"Item Number=0",
                                            $"Quantity=1",
                                            $"Value={_tPN.Rows[0]["Value"]}",
                                            $"Short Description={_tPN.Rows[0]["Short Description"]}",
                                            $"Part Number={strPN}",
                                            $"Part Reference={dtOrig.Rows[iN]["Part Reference"]}",
                                            $"BOM ID=NULL",
                                            $"PCB Footprint={_tPN.Rows[0]["PCB_Footprint"]}",
                                            $"ALT_SYMBOLS={_tPN.Rows[0]["ALT_SYMBOLS"]}",
                                            $"Comment={dtOrig.Rows[iN]["Comment"]}",
                                            $"NoExport=0",
                                            $"Modified=1",
                                            $"Added=1",
                                            $"SC_PN=NULL"
                                        }
                                ), ManageDataBase.Access.Write);
                        }
                        else
                        {
                            // Update for a matched row. It collects field=value pairs and leaves
                            // out an empty description or comment, so a blank cell in the file
                            // keeps the current text.
                            List<string> _lS = new List<string>();

                            string strValue = dtOrig.Rows[iN]["Value"].ToString();
                            string strShortDesc = dtOrig.Rows[iN]["Short Description"].ToString();
                            string strComment = dtOrig.Rows[iN]["Comment"].ToString();
                            // The boolean cell becomes 1 or 0 in the request text.
                            string strNoExport = (bool)dtOrig.Rows[iN]["NoExport"] == true ? "1" : "0";


                            if (!string.IsNullOrEmpty(strShortDesc))
                                _lS.Add("Short Description=" + strShortDesc);

                            // Value, the Modified flag and NoExport are always written, even when
                            // Value is empty.
                            _lS.Add("Value=" + strValue);
                            _lS.Add("Modified=1");
                            if (!string.IsNullOrEmpty(strComment))
                                _lS.Add("Comment=" + strComment);
                            _lS.Add("NoExport=" + strNoExport);
                            // SC_PN is carried over from the file only when the new value is SC,
                            // in any case.
                            if (strValue.ToUpper() == "SC")
                                _lS.Add("SC_PN=" + dtOrig.Rows[iN]["SC_PN"].ToString());

                            // OldFieldValue is written only while it is still empty. The value and
                            // description from before the first recorded change are therefore kept
                            // across later imports.
                            string strBOMOldFieldValue = m_Main.RequestSimplifier.DataBOM(OldBOMIdList[iN], "OldFieldValue");
                            if (string.IsNullOrEmpty(strBOMOldFieldValue))
                            {
                                // Stores the row's current Value and Short Description, read
                                // before the update below runs, tagged with the keys and separator
                                // defined in MainActionBOMReference.
                                _lS.Add($"OldFieldValue={MainActionBOMReference.OldFieldValueValueKey}{m_Main.RequestSimplifier.DataBOM(OldBOMIdList[iN], "Value")}" +
                                    $"{MainActionBOMReference.OldFieldValueSep}{MainActionBOMReference.OldFieldValueDescKey}{m_Main.RequestSimplifier.DataBOM(OldBOMIdList[iN], "Short Description")}");
                            }

                            // Applies the collected pairs to the one row whose BOM ID was recorded
                            // at this index.
                            m_Main.DVPELEC.SendRequest(
                            MySQLRequestCreator.UpdateTable(
                                "BOM", // Update this table
                                _lS.ToArray(), // With the values
                                MySQLRequestCreator.CreateCondition("BOM", "BOM ID", OldBOMIdList[iN])
                            ), ManageDataBase.Access.Read);
                        }


                    }

                    _sb.AppendLine();
                    _sb.AppendLine($"---------------------------------------------------");
                    // The imported count is imports plus warnings, which equals dtOrig.Rows.Count
                    // at this point.
                    string strFinish = $"Import succeeded : read {_csvLines.Length - 1} references from import file and imported {iNbImported + iNbMatchWarning} references to new BOM";
                    _sb.AppendLine(strFinish);

                    Utils.DefaultCursor();
                    System.Windows.Forms.MessageBox.Show(strFinish, "Import Modified Ref.", MessageBoxButtons.OK);
                }

                // The report is saved whether or not the write phase ran, so it covers every line
                // read, and it is then opened for the user.
                try
                {
                    System.IO.File.WriteAllText(strReportFilePath, _sb.ToString());
                    Utils.OpenFile(strReportFilePath);
                }
                catch (System.IO.FileNotFoundException)
                {
                    System.Windows.Forms.MessageBox.Show($"'{strReportFilePath}' report file not found", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                }
                catch
                {
                    System.Windows.Forms.MessageBox.Show($"Can't write in the report file {strReportFilePath}\nCheck if it's not already open", "Import Modified Ref.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // True only when the write phase ran, and that is what makes button 15 refresh the
                // lists.
                return bUserError == false;
            }

            return false;
        }

        /// <summary>
        /// Splits one CSV line into an array of exactly x_nbColumns cells, joining back together
        /// the pieces of a quoted cell that held the separator. The result is positional: cell j
        /// lands in column j of the BOM schema.
        /// </summary>
        private String[] CheckCsvLine(string x_row, int x_nbColumns)
        {
            string[] cs = x_row.Split(m_csvSeparator[0]); //split it into your cells by separator

            string[] cs2 = new string[x_nbColumns];
            StringBuilder Ligne = new StringBuilder();

            int iIndex = 0;
            int i = 0;
            int j = 0;
            while (i < cs.Count())
            {
                // An even quote count, including zero, means the piece is a whole cell. Only its
                // own outer quotes and doubled quotes are undone.
                if (cs[i].Count(x => x == '"') % 2 == 0)
                {
                    cs2[j] = quotesLogic(cs[i]);
                }
                else if (cs[i].Count(x => x == '"') % 2 != 0)
                {
                    int iNbq = cs[i].Count(x => x == '"');
                    iIndex = i;
                    Ligne.Clear();
                    // Keeps taking pieces until the quote count is even again or the line ends. i
                    // then points at the last piece used, so the i++ below moves past the whole
                    // merged cell.
                    while (iNbq % 2 != 0 && i < cs.Count() - 1)
                    {
                        // Puts back the separator that the split removed, so the merged cell keeps
                        // its inner ';'.
                        Ligne.Append(cs[i] + m_csvSeparator);
                        i++;
                        iNbq += cs[i].Count(x => x == '"');
                    }
                    Ligne.Append(cs[i]);
                    // For the example pieces, "a has one quote and takes in b", bringing the total
                    // to two. That rebuilds "a;b", which quotesLogic turns into a;b, so the line
                    // yields the cells 1, a;b and c.
                    cs2[j] = quotesLogic(Ligne.ToString());
                }
                // i advances once per piece and j once per cell, so after a merge j trails behind
                // i.
                i++;
                j++;
            }

            return cs2;
        }

        /// <summary>
        /// Reverses the quoting that ExportModifiedRef adds. It strips one outer pair of quotes and
        /// turns each doubled quote inside back into a single quote. Text that doesn't both start
        /// and end with a quote is returned unchanged.
        /// </summary>
        private string quotesLogic(string x_strIn)
        {
            StringBuilder Intermediate = new StringBuilder(x_strIn);
            if ((Intermediate.ToString().StartsWith("\"")) && (Intermediate.ToString().EndsWith("\"")))
            {
                Intermediate.Remove(0, 1);
                Intermediate.Remove(Intermediate.Length - 1, 1);
                // Worked example: the cell "x""y" becomes x""y after stripping. At i = 2 the scan
                // finds two adjacent quotes and removes one, leaving x"y.
                int i = Intermediate.Length - 1;
                // Scans from right to left, so removing a character never shifts the positions
                // still to be checked. After a removal, i moves past the kept quote of that pair,
                // so the next test compares the two characters before it.
                while (i > 0)
                {
                    if ((Intermediate[i] == '"') && (Intermediate[i - 1] == '"'))
                        Intermediate.Remove(i--, 1);
                    i--;
                }
            }
            return Intermediate.ToString();
        }

        /// <summary>
        /// Import the selected external BOM in database
        /// </summary>
        /// <param name="x_strPCB"></param>
        /// <returns>true if the import ended in error or was partial</returns>
        public bool ImportExtBom(string x_strPCB)
        {
            // Starts at Error, so every early exit reports failure to the caller: PCBA not found,
            // PCB archived, or a BOM already attached.
            Tools.ErrorType errorType = Tools.ErrorType.Error;

            // Guard chain: the PCB must exist in PCBAssembly, must not be archived, and must have
            // no BOM attached yet.
            if (m_Main.RequestSimplifier.FieldValueExists("PCBAssembly", "PCB", x_strPCB)) //if PCBA has been found
            {
                // The nested ifs have no braces. The first else below belongs to the attached-BOM
                // test and the second to this archived test. Archived is matched against the exact
                // text of true, with case kept.
                if (m_Main.RequestSimplifier.DataPCBA(x_strPCB, "Archived") != true.ToString()) //if this PCB is not archived
                    if (m_Main.RequestSimplifier.IsBOMAttachedToPCBA(x_strPCB))
                        System.Windows.Forms.MessageBox.Show("A BOM is already attached to this PCBA\nPlease delete it first before importing a new one", "Import BOM", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    else
                    { 
                        Utils.WaitCursor();
                        // The import work itself is done by ToolsBOM.ImportExtBOM. This method
                        // only guards the call and switches the cursor around it.
                        errorType = m_Main.ToolsBOM.ImportExtBOM(x_strPCB);
                        Utils.DefaultCursor();
                    }
                else
                    System.Windows.Forms.MessageBox.Show(String.Format("The PCB {0} is archived : can not import BOM", x_strPCB), "Import BOM", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("PCBA not found, please select a PCB in the list", "Import BOM", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }

            // True means failure or a partial import. Button 17 refreshes the lists only on a
            // false result.
            return errorType == Tools.ErrorType.Error || errorType == Tools.ErrorType.PartialImport;
        }

        /// <summary>
        /// Import the selected BOM in database
        /// </summary>
        /// <param name="x_strPCB"></param>
        /// <returns>true if the import ended in error or was partial</returns>
        public bool ImportBom(string x_strPCB)
        {
            // Same starting value, guards and return convention as ImportExtBom.
            Tools.ErrorType errorType = Tools.ErrorType.Error;

            if (m_Main.RequestSimplifier.FieldValueExists("PCBAssembly", "PCB", x_strPCB)) //if PCBA has been found
            {
                if (m_Main.RequestSimplifier.DataPCBA(x_strPCB, "Archived") != true.ToString()) //if this PCB is not archived
                    if (m_Main.RequestSimplifier.IsBOMAttachedToPCBA(x_strPCB))
                        System.Windows.Forms.MessageBox.Show("A BOM is already attached to this PCBA\nPlease delete it first before importing a new one", "Import BOM", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    else
                    {
                        Utils.WaitCursor();
                        // The only difference from ImportExtBom: it calls ToolsBOM.ImportBOM with
                        // the BOM import settings taken from Params.
                        errorType = m_Main.ToolsBOM.ImportBOM(x_strPCB, m_Main.Params.ImportBOM);
                        Utils.DefaultCursor();
                    }
                else
                    System.Windows.Forms.MessageBox.Show(String.Format("The PCB {0} is archived : can not import BOM", x_strPCB), "Import BOM", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("PCBA not found, please select a PCB in the list", "Import BOM", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }

            // Button 0 refreshes the lists only on a false result, meaning an import with neither
            // error nor partial outcome.
            return errorType == Tools.ErrorType.Error || errorType == Tools.ErrorType.PartialImport;
        }

        /// <summary>
        /// Delete PCBA BOM
        /// </summary>
        /// <param name="x_strPCB">PCB of the bill of material</param>
        /// <param name="x_bWarning">Display warning to user before deleting BOM</param>
        /// <returns>true is BOM is deleted</returns>
        public bool DeleteBom(string x_strPCB, bool x_bWarning)
        {
            // Starts true. With no warning requested, or with no BOM attached, the deletion goes
            // ahead without any prompt. Only an archived PCB or a No answer clears the flag.
            bool _bIsDeleted = true;
            string _sRequestCondition = "";

            if (m_Main.RequestSimplifier.FieldValueExists("PCBAssembly", "PCB", x_strPCB)) //if PCBA has been found
            {
                // Here Archived is compared ignoring case, unlike the exact comparison in the
                // import guards.
                if (m_Main.RequestSimplifier.DataPCBA(x_strPCB, "Archived").ToUpper() == true.ToString().ToUpper()) //if this PCB is archived
                {
                    System.Windows.Forms.MessageBox.Show(String.Format("The PCB {0} is archived : can not delete BOM", x_strPCB), "Delete BOM", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    _bIsDeleted = false;
                }
                else
                {
                    // With x_bWarning false, no question is asked and every BOM row of the PCB is
                    // deleted, added rows included.
                    if (x_bWarning)
                    {
                        if (m_Main.RequestSimplifier.IsBOMAttachedToPCBA(x_strPCB))
                        {
                            DialogResult result = System.Windows.Forms.MessageBox.Show(String.Format("Do you want to delete the BOM attached to the PCBA {0} ?", x_strPCB), "Delete BOM", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning);

                            switch (result)
                            {
                                case System.Windows.Forms.DialogResult.Yes: //delete without saving
                                    // A second confirmation appears when rows are modified but not
                                    // added, that is, imported references that were edited.
                                    // Answering No cancels the whole delete.
                                    if (m_Main.DVPELEC.SendRequest(
                                        Tools.MySQLRequestCreator.SelectInTable("BOM", new string[] { "PCB" }, Tools.MySQLRequestCreator.CreateCondition("BOM", new string[] { $"PCB={x_strPCB}", "Modified=1", "Added=0" }))
                                        , Tools.ManageDataBase.Access.Read).Rows.Count > 0)
                                    {
                                        DialogResult yn = System.Windows.Forms.MessageBox.Show("There is some modified references into this BOM, do you want to continue ?", "Delete BOM", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning);

                                        if (yn == System.Windows.Forms.DialogResult.No)
                                            _bIsDeleted = false;
                                    }
                                    break;
                                case System.Windows.Forms.DialogResult.No:
                                    _bIsDeleted = false;
                                    break;
                            }
                        }
                    }

                    if (_bIsDeleted)
                    {
                        // The default condition covers every BOM row of the PCB.
                        _sRequestCondition = Tools.MySQLRequestCreator.CreateCondition("BOM", "PCB", x_strPCB);
                        if (x_bWarning)
                        {
                            // Asked only in warning mode and only when added rows exist. Answering
                            // No narrows the delete to rows whose Added value is 0, so manually
                            // added references survive.
                            if (m_Main.DVPELEC.SendRequest(
                                    Tools.MySQLRequestCreator.SelectInTable("BOM", new string[] { "PCB" }, Tools.MySQLRequestCreator.CreateCondition("BOM", new string[] { $"PCB={x_strPCB}", "Added=1"}))
                                    , Tools.ManageDataBase.Access.Read).Rows.Count > 0)
                            {
                                DialogResult ynAdded = System.Windows.Forms.MessageBox.Show("There is some manual added references in this BOM, do you want to remove them also ?", "Delete BOM", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning);

                                if (ynAdded == System.Windows.Forms.DialogResult.No)
                                    _sRequestCondition = _sRequestCondition + " AND " + Tools.MySQLRequestCreator.CreateCondition("BOM", "Added", "0");
                            }
                        }

                        // Deletes the rows, then clears the PCBA's import date and import flag,
                        // then refreshes the PCBA tab. The reset runs even when added rows are
                        // kept.
                        m_Main.DVPELEC.SendRequest(
                            Tools.MySQLRequestCreator.DeleteTableRowFromCond(
                                "BOM", // Delete from table
                                _sRequestCondition // List of fields and their values to be searched
                            ), Tools.ManageDataBase.Access.Write);

                        // Reset BOM import date & flag to deactivate BOM import button
                        m_Main.DVPELEC.SendRequest(
                            Tools.MySQLRequestCreator.UpdateTable(
                                "PCBAssembly", // Update this table
                                new string[] { "Date Import=NULL", "Import OK=0" }, // With the values
                                Tools.MySQLRequestCreator.CreateCondition("PCBAssembly", "PCB", x_strPCB)
                            ), Tools.ManageDataBase.Access.Write);

                        m_Main.m_ActTabPCBA.ActionOnRefreshPCBA();
                    }
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("PCBA not found, please select a PCB in the list", "Delete BOM", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }

            // Also true when the PCBA was not found, because that branch leaves the flag at its
            // starting value.
            return _bIsDeleted;
        }

        /// <summary>
        /// Export all BOMs corresponded to PCB
        /// </summary>
        /// <param name="x_strPCB">PCB of the bill of material</param>
        /// <returns>Error type</returns>
        public Tools.ErrorType ExportBom(string x_strPCB)
        {
            DataTable _dt;
            string _sRequest = "";
            List<string> _lsErrors = new List<string>();
            List<string> _lsWarnings = new List<string>();
            List<string> _lsOperation = new List<string>();
            List<Condition> _lCond = new List<Condition>();

            // Stays NoError when the PCBA is not found, is protected, has wrong SC_PN entries, or
            // when the user cancels. Only ToolsBOM.ExportBOM sets any other value.
            Tools.ErrorType errorType = Tools.ErrorType.NoError;

            _lCond.AddRange(m_Main.Params.ExportBOM.BOMTable.Conditions);

            if (m_Main.RequestSimplifier.FieldValueExists("PCBAssembly", "PCB", x_strPCB)) //if PCBA has been found
            {
                // Protected is compared ignoring case with the text True.
                if (m_Main.RequestSimplifier.DataPCBA(x_strPCB, "Protected").ToUpper() == "True".ToUpper()) //if this PCB is protected
                {
                    System.Windows.Forms.MessageBox.Show(String.Format("The PCB {0} is protected : can not unprotect archive directory : export aborted", x_strPCB), "BOM Export", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                }
                else
                {
                    // The select text comes from the export parameters, and the $CurrentPCB
                    // placeholder in it is replaced with this PCB.
                    _sRequest = MySQLRequestCreator.SelectInMultitable(m_Main.Params.ExportBOM.BOMTable);
                    _sRequest = _sRequest.Replace("$CurrentPCB", x_strPCB);

                    _dt = m_Main.DVPELEC.SendRequest(_sRequest, Tools.ManageDataBase.Access.Read);

                    // A single wrong SC_PN stops the export, and all of them are listed in a
                    // detail box.
                    string[] wrongSCList = m_Main.RequestSimplifier.GetAllWrongSC_PN(x_strPCB, true);

                    if (wrongSCList.Length != 0)
                    {
                        Tools.CustomMessage.MessageDetails.Show("Error SC_PN", $"There {(wrongSCList.Length > 1 ? "are" : "is")} {wrongSCList.Length} wrong SC_PN\nCan't export BOM", wrongSCList, MessageBoxIcon.Error, false);
                    }
                    else
                    {
                        string strText = "Would you like to have a dash condensed BOM [e.g. R1-R10](Yes)\n" + "Or an expended BOM [e.g. R1,R2,R3...](No)";
                        string strTitle = "BOM Export";
                        // The default button is Cancel (Button3). Cancel matches no case in the
                        // switch, so nothing is exported.
                        DialogResult result = MessageBox.Show(strText, strTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3);
                        switch (result)
                        {
                            case DialogResult.No: //No Dash
                                // Both choices first merge rows according to the condensed-table
                                // settings, and only the first item of the returned tuple is kept.
                                _dt = Tools.ManageDataTable.CondenseList(_dt, m_Main.Params.ExportBOM.BOMTableCondensed).Item1;
                                errorType = m_Main.ToolsBOM.ExportBOM(x_strPCB, _dt, m_Main.Params.ExportBOM, m_Main.Params.ExportBOMAssembly);
                                break;
                            case DialogResult.Yes:
                                _dt = Tools.ManageDataTable.CondenseList(_dt, m_Main.Params.ExportBOM.BOMTableCondensed).Item1;
                                // Yes also condenses the Part Reference column into dash ranges,
                                // as the prompt's R1-R10 example shows.
                                _dt = Tools.ManageDataTable.DashCondensed(_dt, "Part Reference");
                                errorType = m_Main.ToolsBOM.ExportBOM(x_strPCB, _dt, m_Main.Params.ExportBOM, m_Main.Params.ExportBOMAssembly);
                                break;
                        }
                    }
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("PCBA not found, please select a PCB in the list", "PCBAStockView", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }

            return errorType;
        }

        /// <summary>
        /// Export Placement from Allegro "SM902Placement.txt" v2 file
        /// </summary>
        /// <param name="x_pcba">PCBA to export the placement of</param>
        private void ExportPlacement(string x_pcba)
        {
            // Same guards as the imports, but the BOM test is reversed: a BOM must already be
            // attached. The export itself runs in ToolsBOM.ExportPlacement with the SM902 path
            // from the application parameters.
            if (m_Main.RequestSimplifier.FieldValueExists("PCBAssembly", "PCB", x_pcba)) //if PCBA has been found
            {
                // The same unbraced nesting as the import guards: the first else pairs with the
                // BOM test and the second with this archived test.
                if (m_Main.RequestSimplifier.DataPCBA(x_pcba, "Archived") != true.ToString()) //if this PCB is not archived
                    if (!m_Main.RequestSimplifier.IsBOMAttachedToPCBA(x_pcba))
                        System.Windows.Forms.MessageBox.Show("A BOM is not already attached to this PCBA\nPlease attach one before exporting a placement file", "Export Placement", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    else
                    {
                        Utils.WaitCursor();
                        m_Main.ToolsBOM.ExportPlacement(x_pcba, m_Main.Params.Applications.SM902Path);
                        Utils.DefaultCursor();
                    }
                else
                    System.Windows.Forms.MessageBox.Show(String.Format("The PCB {0} is archived : can not export placement file", x_pcba), "Export Placement", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("PCBA not found, please select a PCB in the list", "Export Placements", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// View PCBA stock details
        /// </summary>
        /// <param name="x_strPCB">BOM to be viewed</param>
        public void PCBAStockView(string x_strPCB)
        {
            if (m_Main.RequestSimplifier.FieldValueExists("PCBAssembly", "PCB", x_strPCB)) //if PCBA has been found
            {
                // Builds a new stock details window from the SQL lists and export settings in
                // Params, plus the stock-details action object. It is stored on the main form,
                // replacing any earlier reference there.
                m_Main.FormPCBAStockDetails = new PCBAStockDetails(m_Main.DVPELEC, x_strPCB, m_Main.Params.SqlListPCBAStockDetails, m_Main.m_ActPCBAStockDetails.InitActionSqlListPCBA(), m_Main.Params.SqlListPCBAStockDetailsAll, m_Main.Params.SqlListPCBAStockDetailsDetails, m_Main.Params.SqlListPCBAStockDetailsSum, m_Main.Params.SqlListPCBAStockDetailsInPrep, m_Main.Params.SqlListPCBAStockDetailsPotRet, m_Main.m_ActPCBAStockDetails, m_Main.Params.ExportPCBAStockDetails, m_Main.Params.ExportPCBAStockSum, m_Main.Params.ExportPCBAStockInPrep, m_Main.Params.ExportPCBAStockPotRet, m_Main.Params.ExportPCBAStockAll);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("PCBA not found, please select a PCB in the list", "PCBAStockView", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        #region Init Action Button Area

        /// <summary>
        /// Init the button area 3/PCBA details of the main form (titles)
        /// </summary>
        /// <returns>Action and properties of buttons</returns>
        public List<STParamsButton> InitListPCBADetailsButtonAreaTitle()
        {
            // Seven entries, each with m_iIndex equal to its list position, 0 to 6. Each lambda
            // reads the selected PCBA only when it is clicked. The PCBA's stored paths feed
            // Capture, Allegro, the folder and the three PDF buttons, with tool paths built from
            // the Cadence install folder.
            List<STParamsButton> lActions = new List<STParamsButton>();

            //0
            lActions.Add(new STParamsButton
            {
                m_ActButton = () => Utils.OpenCaptureProject(m_Main.RequestSimplifier.CapturePathPCBA(m_Main.FormPCBADetails.PCBASelected), m_Main.Params.Applications.CadenceInstallDir + m_Main.Params.Applications.Capture, m_Main.Params.Applications.TempPath),
                m_bEnable = true,
                m_iIndex = 0,
                m_strBtnText = "Capture...",
                m_strToolTipText = "Open the schematics with Capture",
                m_icon = Resources.Capture,
            });
            //1
            lActions.Add(new STParamsButton
            {
                m_ActButton = () => Utils.OpenFileWithApp(m_Main.RequestSimplifier.AllegroBoardPathPCBA(m_Main.FormPCBADetails.PCBASelected), m_Main.Params.Applications.CadenceInstallDir + m_Main.Params.Applications.Allegro),
                m_bEnable = true,
                m_iIndex = 1,
                m_strBtnText = "Allegro...",
                m_strToolTipText = "Open the PCB with Allegro",
                m_icon = Resources.Allegro,
            });
            //2
            lActions.Add(new STParamsButton
            {
                m_ActButton = () => Utils.OpenFile(m_Main.RequestSimplifier.DataPCBA(m_Main.FormPCBADetails.PCBASelected, "Path")),
                m_bEnable = true,
                m_iIndex = 2,
                m_strBtnText = "Folder...",
                m_strToolTipText = "Open the schematics folder",
                m_icon = Resources.Folder,
            });
            //3
            lActions.Add(new STParamsButton
            {
                m_ActButton = () => Utils.OpenFile(m_Main.RequestSimplifier.DataPCBA(m_Main.FormPCBADetails.PCBASelected, "Schematic PDF")),
                m_bEnable = true,
                m_iIndex = 3,
                m_strBtnText = "Schem. PDF",
                m_strToolTipText = "Open the schematics PDF",
                m_icon = Resources.Pdf,
            });
            //4
            lActions.Add(new STParamsButton
            {
                m_ActButton = () => Utils.OpenFile(m_Main.RequestSimplifier.DataPCBA(m_Main.FormPCBADetails.PCBASelected, "Layout PDF")),
                m_bEnable = true,
                m_iIndex = 4,
                m_strBtnText = "Layout PDF",
                m_strToolTipText = "Open the layout PDF",
                m_icon = Resources.Pdf,
            });
            //5
            lActions.Add(new STParamsButton
            {
                m_ActButton = () => Utils.OpenFile(m_Main.RequestSimplifier.DataPCBA(m_Main.FormPCBADetails.PCBASelected, "PCB tech file")),
                m_bEnable = true,
                m_iIndex = 5,
                m_strBtnText = "Tech. file PDF",
                m_strToolTipText = "Open the technical file PDF",
                m_icon = Resources.Pdf,
            });
            //6
            lActions.Add(new STParamsButton
            {
                m_ActButton = () => m_Main.m_ActTabPCBA.ViewPCBA(m_Main.FormPCBADetails.PCBASelected),
                m_bEnable = true,
                m_iIndex = 6,
                m_strBtnText = "View PCBA",
                m_strToolTipText = "View the PCBA properties",
                m_icon = Resources.ViewDoc,
            });
            return lActions;
        }
        /// <summary>
        /// Init the button area 4/PCBA details of the main form (bottom)
        /// </summary>
        /// <returns>Action and properties of buttons</returns>
        public List<STParamsButton> InitListPCBADetailsButtonAreaBottom()
        {
            // Eighteen entries, each with m_iIndex equal to its list position, 0 to 17. Entries 8
            // and 11 are disabled, hidden placeholders. The import buttons refresh only on a false
            // result, Delete BOM always refreshes, and Add Reference and Delete Reference refresh
            // on true. Buttons 9 and 10 pass their own index to the form. Entries 15 to 17 set no
            // icon.
            List<STParamsButton> lActions = new List<STParamsButton>();

            //0
            lActions.Add(new STParamsButton
            {
                m_ActButton = () => { if (!ImportBom(m_Main.FormPCBADetails.PCBASelected)) m_Main.FormPCBADetails.RefreshLists(); },
                m_bEnable = true,
                m_iIndex = 0,
                m_strBtnText = "Import BOM",
                m_strToolTipText = "Import a new PN BOM issued from ORCAD CIS into the selected PCBA",
                m_icon = Resources.Import,
            });

            //1
            lActions.Add(new STParamsButton
            {
                m_ActButton = () => ExportBom(m_Main.FormPCBADetails.PCBASelected),
                m_bEnable = true,
                m_iIndex = 1,
                m_strBtnText = "Export BOM",
                m_strToolTipText = "Export the full MPN BOM (production use) of the selected PCBA",
                m_icon = Resources.Export,
            });

            //2
            lActions.Add(new STParamsButton
            {
                m_ActButton = () => { DeleteBom(m_Main.FormPCBADetails.PCBASelected, true); m_Main.FormPCBADetails.RefreshLists(); },
                m_bEnable = true,
                m_iIndex = 2,
                m_strBtnText = "Delete BOM",
                m_strToolTipText = "Delete the BOM attached to the selected PCBA",
                m_icon = Resources.DeleteBOM,
            });

            //3
            lActions.Add(new STParamsButton
            {
                m_ActButton = () => PCBAStockView(m_Main.FormPCBADetails.PCBASelected),
                m_bEnable = true,
                m_iIndex = 3,
                m_strBtnText = "Stock details",
                m_strToolTipText = "Open the stock details window",
                m_icon = Resources.Stock,
            });
            //4
            lActions.Add(new STParamsButton
            {
                m_ActButton = () => m_Main.m_ActPCBAStockDetails.MfrOrderPCBA(m_Main.FormPCBADetails.PCBASelected),
                m_bEnable = true,
                m_iIndex = 4,
                m_strBtnText = "Manufacturing orders",
                m_strToolTipText = "Open the manufacturing order window",
                m_icon = Resources.Manufacturing,
            });
            //5
            lActions.Add(new STParamsButton
            {
                m_ActButton = () => ExportPlacement(m_Main.FormPCBADetails.PCBASelected),
                m_bEnable = true,
                m_iIndex = 5,
                m_strBtnText = "Export placement",
                m_strToolTipText = "Export SM902 Placement file from Allegro 'SM902Placement.txt' v2 file",
                m_icon = Resources.ExportSM902,
            });
            //6
            lActions.Add(new STParamsButton
            {
                m_ActButton = () => m_Main.m_ActTabPN.PNDetails(m_Main.FormPCBADetails.PartNumberSelected, m_Main.FormPCBADetails.m_SqlListBOM),
                m_bEnable = true,
                m_iIndex = 6,
                m_strBtnText = "View PN/MPNs (DClic)",
                m_strToolTipText = "Show the MPNs of th selected PN",
                m_icon = Resources.ViewMPN,
            });
            //7
            lActions.Add(new STParamsButton
            {
                m_ActButton = () => m_Main.m_ActTabPN.SearchPNinPCBA(m_Main.FormPCBADetails.PartNumberSelected, m_Main.FormPCBADetails.m_SqlListBOM),
                m_bEnable = true,
                m_iIndex = 7,
                m_strBtnText = "Associated PCBAs",
                m_strToolTipText = "Search all PCBAs containing the selected PN",
                m_icon = Resources.Find,
            });
            //8
            lActions.Add(new STParamsButton
            {
                m_ActButton = () => { },
                m_bEnable = false,
                m_iIndex = 8,
                m_strBtnText = "Hidden button",
                m_bHide = true,
            });
            //9
            lActions.Add(new STParamsButton
            {
                m_ActButton = () => m_Main.FormPCBADetails.ChangeView(9),
                m_bEnable = true,
                m_iIndex = 9,
                m_strBtnText = "View Condensed",
                m_strToolTipText = "Show a condensed list of the BOM",
                m_icon = Resources.ViewCondensed,
            });
            //10
            lActions.Add(new STParamsButton
            {
                m_ActButton = () => m_Main.FormPCBADetails.UpdateCustomFilterAddModify(10),
                m_bEnable = true,
                m_iIndex = 10,
                m_strBtnText = "View Added/Modified Ref.",
                m_strToolTipText = "Show only modified/added or all references",
                m_icon = Resources.ViewDoc,
            });
            //11
            lActions.Add(new STParamsButton
            {
                m_ActButton = () => { },
                m_bEnable = false,
                m_iIndex = 11,
                m_strBtnText = "Hidden button",
                m_bHide = true,
            });
            //12
            lActions.Add(new STParamsButton
            {
                m_ActButton = () => { if(m_Main.FormPCBADetails.AddReference()) m_Main.FormPCBADetails.RefreshLists();  },
                m_bEnable = true,
                m_iIndex = 12,
                m_strBtnText = "Add Reference",
                m_strToolTipText = "Add manually a reference to the BOM",
                m_icon = Resources.Add,
            });
            //13
            lActions.Add(new STParamsButton
            {
                m_ActButton = () => m_Main.m_ActBOMReference.ModifyReference(m_Main.FormPCBADetails.SelectedBOMID),
                m_bEnable = true,
                m_iIndex = 13,
                m_strBtnText = "Modify Reference(s)\n(C+DClic)",
                m_strToolTipText = "Modify the selected reference",
                m_icon = Resources.EditDoc,
            });
            //14
            lActions.Add(new STParamsButton
            {
                m_ActButton = () => { if (DeleteSelectedRef(m_Main.FormPCBADetails.SelectedBOMID)) { m_Main.FormPCBADetails.RefreshLists(); } },
                m_bEnable = true,
                m_iIndex = 14,
                m_strBtnText = "Delete Reference",
                m_strToolTipText = "Delete a manually added reference of the BOM",
                m_icon = Resources.Remove,
            });
            //15
            lActions.Add(new STParamsButton
            {
                m_ActButton = () => { if (ImportModifiedRef(m_Main.FormPCBADetails.PCBASelected)) m_Main.FormPCBADetails.RefreshLists(); },
                m_bEnable = true,
                m_iIndex = 15,
                m_strBtnText = "Import modified Ref.",
                m_strToolTipText = "Import a XLS file containing all modified references of a previous BOM",
            });
            //16
            lActions.Add(new STParamsButton
            {
                m_ActButton = () => ExportModifiedRef(m_Main.FormPCBADetails.PCBASelected),
                m_bEnable = true,
                m_iIndex = 16,
                m_strBtnText = "Export Modified Ref.",
                m_strToolTipText = "Export a XLS file containing all modified references of this BOM",
            });
            //17
            lActions.Add(new STParamsButton
            {
                m_ActButton = () => { if (!ImportExtBom(m_Main.FormPCBADetails.PCBASelected)) m_Main.FormPCBADetails.RefreshLists(); },
                m_bEnable = true,
                m_iIndex = 17,
                m_strBtnText = "Import external BOM",
                m_strToolTipText = "Import an XLS file containing an external BOM with 2 columns format ('Ref. Des.' / 'PN' / 'NC')",
            });
            return lActions;
        }
        #endregion

        #region Init Action Datagrid
        /// <summary>
        /// Init the datagrid 1/PCBA details datagrid of the main form
        /// </summary>
        /// <returns>Action of datagrid</returns>
        public ActionSQlList InitActionSqlListBOM()
        {
            // A plain double click opens the selected part number's details. The second action
            // opens the modify dialog for the selected BOM ID. These are the same calls as buttons
            // 6 and 13.
            return new ActionSQlList
            {
                m_ActDClickSqlList = () => m_Main.m_ActTabPN.PNDetails(m_Main.FormPCBADetails.PartNumberSelected, m_Main.FormPCBADetails.m_SqlListBOM),
                m_ActDClickControlSqlList = () => m_Main.m_ActBOMReference.ModifyReference(m_Main.FormPCBADetails.SelectedBOMID),
            };
        }

        /// <summary>
        /// Init the datagrid 2/PCBA datagrid of the main form
        /// </summary>
        /// <returns>Action of datagrid</returns>
        public ActionSQlList InitActionSqlListPCBA()
        {
            // Sets no actions, so the PCBA grid keeps whatever defaults ActionSQlList has.
            return new ActionSQlList
            {
            };
        }

        #endregion

        #endregion
    }
}
