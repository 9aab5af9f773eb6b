/*
 * Drives three file-based workflows for a PCB assembly's bill of materials, each started from a
 * file dialog and ending with message boxes and a text report. ExportPlacement checks a placement
 * text file against the BOM rows in the database and writes sorted placement files plus a log.
 * ImportExtBOM and ImportBOM read an Excel sheet, validate its rows against the PartNumber and BOM
 * tables, insert rows into BOM and flag the PCBAssembly row. ExportBOM builds one small table per
 * BOM row through CreateDataTableExcel and InitHeaderText, then writes two Excel workbooks and a
 * report. All database access goes through one shared connection and the RequestSimplifier built
 * on it in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Text;
using System.Linq;
using System.IO;

namespace Tools
{
    public class ManageBOM
    {
        /// <summary>
        /// Database connection used for every query, insert and update here; it is public and is
        /// the same object handed to the RequestSimplifier, so both work on one connection.
        /// </summary>
        public ManageDataBase m_ConnectedDataBase;
        /// <summary>
        /// Helper for single-value lookups (PCBA fields, part number fields, PN existence), bound
        /// to m_ConnectedDataBase.
        /// </summary>
        private RequestSimplifier m_RequestSimplifier;

        /// <summary>
        /// Must be given the live connection before any method runs, since the helper is
        /// constructed on it here, once.
        /// </summary>
        public ManageBOM(ManageDataBase x_DataBase)
        {
            m_ConnectedDataBase = x_DataBase;
            m_RequestSimplifier = new RequestSimplifier(m_ConnectedDataBase);
        }

        /// <summary>
        /// Lets the user pick a placement text file and keeps only lines whose reference designator
        /// matches exactly one filtered BOM row with a matching footprint. It rewrites their part
        /// number field and writes a combined list, a top list, a bottom list and a log. Any
        /// validation failure shows a message and returns before a single output file is written.
        /// x_SM902Path is joined by plain concatenation, so it must end with a path separator.
        /// </summary>
        public void ExportPlacement(string x_pcba, string x_SM902Path)
        {
            // The start folder is derived from the PCBA's stored path: everything from the last
            // "\A60" segment (or "\C60" when there is none) is cut off and "\Allegro" appended.
            // Example: C:\X\Board\A60\Rev gives C:\X\Board\Allegro. If any step fails (folder
            // missing, neither segment found, Allegro folder missing), a fixed fallback folder is
            // used.
            string l_BaseLinePath = m_RequestSimplifier.DataPCBA(x_pcba, "Path");
            if (!Directory.Exists(l_BaseLinePath))
                l_BaseLinePath = @"V:\EnCours";
            else
            {
                int l_iIndex = l_BaseLinePath.LastIndexOf("\\A60");

                if (l_iIndex == -1)
                    l_iIndex = l_BaseLinePath.LastIndexOf("\\C60");

                if (l_iIndex == -1)
                    l_BaseLinePath = @"V:\EnCours";
                else
                {
                    l_BaseLinePath = l_BaseLinePath.Remove(l_iIndex) + @"\Allegro";
                    if (!Directory.Exists(l_BaseLinePath))
                        l_BaseLinePath = @"V:\EnCours";
                }
            }
            // Cancelling this dialog leaves the method without creating any folder or file.
            OpenFileDialog l_SelectPlacementDialog = new OpenFileDialog();
            l_SelectPlacementDialog.InitialDirectory = l_BaseLinePath;
            l_SelectPlacementDialog.Filter = "Placement Files|*.txt";
            if (l_SelectPlacementDialog.ShowDialog() == DialogResult.OK)
            {
                // The output folder is two levels deep: the PCBA name up to its last underscore,
                // then the full PCBA name. Example: x_pcba "BRD_02" gives
                // <x_SM902Path>BRD\BRD_02\BRD_02_SM902Place as the file stem. For a name without
                // an underscore, LastIndexOf returns -1 and Remove throws.
                string l_strOutputFileSM902 = x_SM902Path + x_pcba.Remove(x_pcba.LastIndexOf("_"));
                if (!Directory.Exists(l_strOutputFileSM902))
                    Directory.CreateDirectory(l_strOutputFileSM902);

                l_strOutputFileSM902 = l_strOutputFileSM902 + @"\" + x_pcba;
                if (!Directory.Exists(l_strOutputFileSM902))
                    Directory.CreateDirectory(l_strOutputFileSM902);

                // This is a stem, not a file: ".txt", "_Top.txt", "_Bottom.txt" and "_Log.txt" are
                // appended when the files are written.
                l_strOutputFileSM902 = l_strOutputFileSM902 + @"\" + x_pcba + "_SM902Place";

                StringBuilder l_stbLog = new StringBuilder();
                // Each dictionary maps a complete rewritten placement line to the part number
                // exported for it; the key is the output text and the value is used only for
                // sorting.
                Dictionary<string, string> l_dicFilter = new Dictionary<string, string>();
                Dictionary<string, string> l_dicFilterTop = new Dictionary<string, string>();
                Dictionary<string, string> l_dicFilterBottom = new Dictionary<string, string>();
                // Only the log file's existence decides whether an earlier export is present;
                // choosing OK lets the later writes overwrite all four files.
                if (File.Exists(l_strOutputFileSM902 + "_Log.txt"))
                {
                    if (MessageBox.Show(string.Format("Placement file '{0}' already exists, do you want to replace it ?", l_strOutputFileSM902), "Placement Export", MessageBoxButtons.OKCancel) == DialogResult.Cancel)
                        return;
                }
                Utils.WaitCursor();
                // The wait cursor is set before the file read and the BOM query, and every early
                // return below restores the default cursor first.
                string[] l_strFileSource = System.IO.File.ReadAllLines(l_SelectPlacementDialog.FileName);

                // Fetches the BOM rows for this PCBA, excluding rows flagged NoExport and rows
                // whose Value is TP, VIS or NC. Placement lines for such parts then count as not
                // found and are only logged.
                DataTable l_BOMfiltered = m_ConnectedDataBase.SendRequest(
                        MySQLRequestCreator.SelectInTable(
                            "BOM",
                            new string[] { "Part Number", "Part Reference", "PCB Footprint", "ALT_SYMBOLS", "Value", "SC_PN" },
                            MySQLRequestCreator.CreateCondition("BOM", new string[] { "PCB=" + x_pcba, "NoExport=0", "Value=!TP", "Value=!VIS", "Value=!NC" })),
                        ManageDataBase.Access.Read);

                // The first two lines must match exactly, spacing included. A file with fewer than
                // two lines makes the indexing throw instead of showing this message.
                if (l_strFileSource[0] != "VERSION = 2.0")
                {
                    Utils.DefaultCursor();
                    MessageBox.Show("Error: Placement Header Format error encountered while reading placement file", "Placement Export");
                    return;
                }

                if (l_strFileSource[1] != "UUNITS = MILLIMETERS")
                {
                    Utils.DefaultCursor();
                    MessageBox.Show("Error: Placement Unit Format error encountered while reading placement file", "Placement Export");
                    return;
                }

                // These counters feed only the log summary; the not-found count also decides
                // whether the log is opened at the end.
                int l_iExportCount = 0;
                int l_iNotFoundCount = 0;
                int l_iSCCount = 0;
                int l_iTopCount = 0;
                int l_iBottomCount = 0;
                l_stbLog.AppendLine($"{x_pcba} SM902 Placement export on {DateTime.Now.ToString()}");
                l_stbLog.AppendLine("");
                l_stbLog.AppendLine("BOM is read and filtered by removing all TP, VIS, NC and noExport, then checked with placement file");
                l_stbLog.AppendLine("Bottom references are modified wrt X coordinates : X location is inverted and orientation is mirrored wrt X (0=>180, 180=>0)");
                l_stbLog.AppendLine("");

                // Component lines start at index 5, so the three lines after the two checked
                // header lines are skipped unread. Every later line is treated as a component
                // line.
                for (int i = 5; i < l_strFileSource.Length; i++)
                {
                    // Fields are split on '!': 0 is the reference designator, 1 the X value, 3 the
                    // orientation, 4 the side marker, 5 the footprint and 6 the part number that
                    // gets replaced. Field 2 and any field after 6 pass through untouched. A line
                    // with fewer than seven fields throws on the index.
                    string[] l_strDataLine = l_strFileSource[i].Split('!');

                    // LIKE with no wildcard in the pattern behaves as an equality match on the
                    // Part Reference column of the filtered table.
                    DataRow[] l_PNData = l_BOMfiltered.Select(string.Format("`Part reference` LIKE '{0}'", l_strDataLine[0]));

                    // Not found is a warning, not an error: the line is left out of every output
                    // file and listed in the log with its footprint, spaces removed.
                    if (l_PNData.Length == 0)
                    {
                        l_stbLog.AppendLine($"{l_strDataLine[0]} ({l_strDataLine[5].Replace(" ", string.Empty)}) not found in filtered BOM");
                        l_iNotFoundCount++;
                    }
                    else
                    {
                        // A reference designator present twice in the BOM aborts the whole export,
                        // since the part number to write would be ambiguous.
                        if (l_PNData.Length > 1)
                        {
                            Utils.DefaultCursor();
                            MessageBox.Show(string.Format("Error: RefDes from placement file (line {0}) is found more than 1 in BOM", i + 1), "Placement Export");
                            return;
                        }

                        // Accepted footprints are the BOM's PCB Footprint plus each ';'-separated
                        // ALT_SYMBOLS entry, all uppercased. Example: footprint "R0402" with
                        // ALT_SYMBOLS "r0603;R0805" accepts R0402, R0603 and R0805. Entries are
                        // not trimmed, so a space after a ';' becomes part of that entry.
                        List<string> l_strlstFootprintAndAlt = new List<string>();
                        l_strlstFootprintAndAlt.Add(l_PNData[0]["PCB Footprint"].ToString().ToUpper());
                        string l_strALTSYMBOLS = l_PNData[0]["ALT_SYMBOLS"].ToString().ToUpper();
                        if (!String.IsNullOrEmpty(l_strALTSYMBOLS))
                        {
                            string[] l_strSplitAlt = l_strALTSYMBOLS.Split (';');
                            l_strlstFootprintAndAlt.AddRange(l_strSplitAlt);
                        }

                        // The placement footprint has spaces and tabs removed and is uppercased
                        // before the lookup, so " r0603\t" matches R0603; any mismatch aborts the
                        // export.
                        if (!l_strlstFootprintAndAlt.Contains(l_strDataLine[5].Replace(" ", string.Empty).Replace("\t", string.Empty).ToUpper()))
                        {
                            Utils.DefaultCursor();
                            MessageBox.Show(string.Format("Error: PCB footprint/ALT_SYMBOLS from placement file (line {0}) differs from BOM", i + 1), "Placement Export");
                            return;
                        }

                        string l_strPartNumber = l_PNData[0]["Value"].ToString();
                        string l_strPartNumberToExport;
                        // A BOM Value of SC, in any letter case, exports the SC_PN column instead
                        // of Part Number, and an empty SC_PN aborts. All other rows export Part
                        // Number.
                        if (l_strPartNumber.ToUpper() == "SC")
                        {
                            l_strPartNumberToExport = l_PNData[0]["SC_PN"].ToString();
                            if (string.IsNullOrEmpty(l_strPartNumberToExport))
                            {
                                Utils.DefaultCursor();
                                MessageBox.Show(string.Format("Error: SC_PN replacement part is EMPTY from placement file (line {0}) differs from BOM", i + 1), "Placement Export");
                                return;
                            }
                            l_iSCCount++;
                        }
                        else
                            l_strPartNumberToExport = l_PNData[0]["Part Number"].ToString();

                        // The part number field is replaced by the exported number with a leading
                        // space, whatever the original field width.
                        l_strDataLine[6] = " " + l_strPartNumberToExport;

                        // A side marker of "m", after spaces and tabs are stripped, selects the
                        // bottom handling. Any other marker is treated as top and rewritten to
                        // "t".
                        if (l_strDataLine[4].Replace(" ", string.Empty).Replace("\t", string.Empty) == "m")
                        {
                            l_strDataLine[4] = "t";
                            string l_strbackupXLoc = l_strDataLine[1];
                            string l_strbackupOrient = l_strDataLine[3];
                            // X is negated as text: a minus is put before the trimmed value, and a
                            // resulting "--" becomes two spaces. Example: "  12.50 " gives "-12.50
                            // ", padded to " -12.50 ". Likewise " -3.00 " gives "--3.00 " and then
                            // "  3.00 ", the same width as before.
                            l_strDataLine[1] = "-" + l_strDataLine[1].Replace(" ", string.Empty) + " ";
                            l_strDataLine[1] = l_strDataLine[1].Replace("--", "  ");
                            // PadLeft only adds leading spaces, so a result longer than the
                            // original field keeps its length and shifts the following columns.
                            l_strDataLine[1] = l_strDataLine[1].PadLeft(l_strbackupXLoc.Length);

                            int l_iOrientation;
                            if (!Int32.TryParse(l_strDataLine[3].Replace(" ", string.Empty), out l_iOrientation))
                            {
                                Utils.DefaultCursor();
                                MessageBox.Show(string.Format("Error: Orientation is not an integer (line {0})", i + 1), "Placement Export");
                                return;
                            }
                            // Mirrors the angle to go with the negated X: (540 - a) % 360.
                            // Examples: 0 gives 180, 90 gives 90, 180 gives 0, 270 gives 270 and
                            // 45 gives 135. Inputs from 0 to 540 give 0 to 359; C#'s % keeps the
                            // sign, so an input above 540 gives a negative result.
                            l_iOrientation = (540 - l_iOrientation) % 360;

                            // Same width rule as for X: a trailing space is added, then the text
                            // is left-padded to the original field width.
                            l_strDataLine[3] = (l_iOrientation.ToString() + " ").PadLeft(l_strbackupOrient.Length);

                            // Only the mirrored version, marked "t", goes to the bottom file.
                            // Dictionary.Add throws ArgumentException if an identical line was
                            // already added, which happens when two placement lines are the same
                            // character for character.
                            l_dicFilterBottom.Add(string.Join("!", l_strDataLine), l_strPartNumberToExport);

                            // The fields are restored and the side set to "b". The combined file
                            // therefore receives the original coordinates with a bottom marker,
                            // while the bottom file has the mirrored ones.
                            l_strDataLine[4] = "b";
                            l_strDataLine[1] = l_strbackupXLoc;
                            l_strDataLine[3] = l_strbackupOrient;

                            l_iBottomCount++;
                        }
                        else
                        {
                            // A top line carries the rewritten "t" marker and is the same in the
                            // top file and in the combined file.
                            l_strDataLine[4] = "t";
                            l_dicFilterTop.Add(string.Join("!", l_strDataLine), l_strPartNumberToExport);
                            l_iTopCount++;
                        }

                        // Every exported line, top or bottom, also goes into the combined file; an
                        // identical line here throws just as in the bottom dictionary.
                        l_dicFilter.Add(string.Join("!", l_strDataLine), l_strPartNumberToExport);

                        l_iExportCount++;
                    }
                }

                l_stbLog.AppendLine("");
                // The total is the line count minus the five header lines, so it includes every
                // line after the header, whether exported or not.
                l_stbLog.AppendLine($"{l_strFileSource.Length - 5} ref. des. found in placement file");
                l_stbLog.AppendLine($"{l_iNotFoundCount} ref. des. not found in filtered BOM and not exported");
                l_stbLog.AppendLine($"{l_iSCCount} short circuit ref. des. found in BOM and exported");
                l_stbLog.AppendLine($"=> {l_iExportCount} ref. des. found in BOM and exported in SM902 placement file");
                l_stbLog.AppendLine("");
                l_stbLog.AppendLine($"{l_iTopCount} Top ref. des. exported in '_Top' file");
                l_stbLog.AppendLine($"{l_iBottomCount} Bottom ref. des. exported in '_Bottom' file");

                // Each output is ordered by exported part number, so lines for the same part end
                // up next to each other. The queries are deferred and run during the WriteAllLines
                // calls.
                var l_Sorted = from entry in l_dicFilter orderby entry.Value ascending select entry.Key;
                var l_TopSorted = from entry in l_dicFilterTop orderby entry.Value ascending select entry.Key;
                var l_BottomSorted = from entry in l_dicFilterBottom orderby entry.Value ascending select entry.Key;

                // All four files are written only now, each overwriting any earlier file of the
                // same name.
                File.WriteAllText(l_strOutputFileSM902 + "_Log.txt", l_stbLog.ToString());
                File.WriteAllLines(l_strOutputFileSM902 + ".txt", l_Sorted);
                File.WriteAllLines(l_strOutputFileSM902 + "_Top.txt", l_TopSorted);
                File.WriteAllLines(l_strOutputFileSM902 + "_Bottom.txt", l_BottomSorted);

                Utils.DefaultCursor();

                // When there are warnings the log is opened automatically; otherwise only a
                // message is shown.
                if (l_iNotFoundCount > 0)
                {
                    MessageBox.Show($"SM902 Placement file successfully written in '{l_strOutputFileSM902}' with {l_iNotFoundCount} warnings (NoExport, NC...), check log file", "Placement Export");
                    Utils.OpenFile(l_strOutputFileSM902 + "_Log.txt");
                }
                else
                    MessageBox.Show($"SM902 Placement file successfully written in '{l_strOutputFileSM902}' (no warning)", "Placement Export");

            }
        }

        /// <summary>
        /// Adds to the BOM of x_strPCB one row per line of a three-column Excel sheet (reference
        /// designator, part number, NC marker). Lines whose PN is unknown, or whose reference
        /// designator is already in the BOM, are skipped and become warnings in a BOM_IMPORT.txt
        /// report written next to the sheet. Returns Critical when the sheet cannot be read or its
        /// first three column names differ. Returns Warning when any line was skipped, NoError when
        /// all were added, and Error when the file dialog is cancelled.
        /// </summary>
        public ErrorType ImportExtBOM(string x_strPCB)
        {
            // Stays Error only if the user cancels the dialog; every other path either returns
            // Critical or overwrites it below.
            ErrorType l_eReturn = ErrorType.Error;
            string l_strFileExcel = "";
            string l_strBaseLinePath = "";
            StringBuilder l_sbrRapport = new StringBuilder();
            List<string> l_liWarningReport = new List<string>();
            bool l_bError = false;
            DataTable l_tabData = new DataTable();
            OpenFileDialog l_SelectFileExcelDialog = new OpenFileDialog();
            ManageExcel l_ManageExcel = new ManageExcel();

            // Unlike ExportPlacement, the stored path is used directly as the start folder when it
            // exists.
            l_strBaseLinePath = m_RequestSimplifier.DataPCBA(x_strPCB, "Path");
            if (!Directory.Exists(l_strBaseLinePath))
                l_strBaseLinePath = @"V:\EnCours";

            //Select file
            l_SelectFileExcelDialog.InitialDirectory = l_strBaseLinePath;
            l_SelectFileExcelDialog.Filter = "Excel Files|*.xls;*.xlsx;*.xlsm";
            if (l_SelectFileExcelDialog.ShowDialog() == DialogResult.OK)
            {
                Utils.WaitCursor();
                l_strFileExcel = l_SelectFileExcelDialog.FileName;
                try
                {
                    // Close is called on both success and failure, so the workbook is released
                    // before any return.
                    l_ManageExcel.Open(l_strFileExcel);
                    l_tabData = l_ManageExcel.GetAllData();     //Get DataTable from the Excel file
                    l_ManageExcel.Close();
                }
                catch
                {
                    l_bError = true;
                    l_ManageExcel.Close();
                    System.Windows.Forms.MessageBox.Show("Error reading Excel file", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    Utils.DefaultCursor();
                    return ErrorType.Critical;
                }

                // Columns are checked by position: at least three must exist, and the first three
                // names must be exactly "Ref. Des.", "PN" and "NC" in that order, case included.
                // Extra columns are ignored.
                if (l_tabData.Columns.Count < 3)
                {
                    System.Windows.Forms.MessageBox.Show("The 3 columns 'Ref. Des.', 'PN' and 'NC' doesn't exist");
                    Utils.DefaultCursor();
                    return ErrorType.Critical;
                }
                string[] l_strColumnExpected = new string[3] { "Ref. Des.", "PN", "NC" };
                for (int j = 0; j < l_strColumnExpected.Length;j++)
                {
                    // The |= accumulates mismatches, so one wrong name among the three is enough
                    // to reject the sheet.
                    l_bError |= l_tabData.Columns[j].ColumnName != l_strColumnExpected[j]; 
                }

                if (l_bError)
                {
                    System.Windows.Forms.MessageBox.Show("The 3 columns 'Ref. Des.', 'PN' and 'NC' doesn't exist");
                    Utils.DefaultCursor();
                    return ErrorType.Critical;
                }

                int l_iImportCount = 0;
                // Row numbers written into warnings are the zero-based index of the DataTable row,
                // not the spreadsheet row number.
                for (int i = 0; i < l_tabData.Rows.Count; i++)
                {
                    bool l_bProblemData = false;
                    string l_strPN = "";
                    string l_strRefDes = "";
                    string l_strComment = "";

                    try
                    { l_strPN = l_tabData.Rows[i][1].ToString(); }
                    catch
                    {
                        l_liWarningReport.Add(string.Format("The 'PN' does not exist in the BOM Import Excel file at Row #{0}", i));
                        l_bProblemData = true;
                    }

                    try
                    { l_strRefDes = l_tabData.Rows[i][0].ToString(); }
                    catch
                    {
                        l_liWarningReport.Add(string.Format("The 'Ref. Des.' does not exist in the BOM Import Excel file at Row #{0}.", i));
                        l_bProblemData = true;
                    }

                    // The NC column is optional per row; if reading it fails, the comment stays
                    // empty and the part gets its normal Value.
                    try
                    { l_strComment = l_tabData.Rows[i][2].ToString(); }
                    catch { }

                    if (!l_bProblemData)
                    {
                        // An unknown PN only produces a warning; the row is skipped and the import
                        // continues with the next row.
                        if (!m_RequestSimplifier.PNExist(l_strPN))
                            l_liWarningReport.Add(string.Format("The PN '{0}' defined in the BOM Import Excel file for part reference '{1}' at Row #{2} does not exist in the DB. PN is skipped", l_strPN, l_strRefDes, i));
                        else
                        {
                            // Looks up existing BOM rows for this PCB with the same Part
                            // Reference. Any match means the designator is already present and the
                            // row is skipped, so rerunning the import does not add that designator
                            // twice.
                            DataTable l_tabRefDesData =
                                m_ConnectedDataBase.SendRequest(
                                 MySQLRequestCreator.SelectInTable("BOM", new string[] { "Part Number", "Item Number", "Short Description" },
                                    MySQLRequestCreator.CreateCondition(
                                        new Condition[] {
                                            new Condition()
                                            {Table = "BOM",Restriction=string.Format("PCB={0}",x_strPCB)},
                                            new Condition()
                                            {Table = "BOM",Restriction=string.Format("Part Reference={0}",l_strRefDes)}},true)),ManageDataBase.Access.Read);

                            if (l_tabRefDesData.Rows.Count > 0)
                                l_liWarningReport.Add(string.Format("The part reference '{1}' corresponding to the PN '{0}' already exists at row #{2}", l_strPN, l_strRefDes, i));
                            else
                            {
                                // Fetches Value, description and footprint data from PartNumber;
                                // Rows[0] relies on PNExist having confirmed just above that the
                                // part exists.
                                DataTable l_tabPNData =
                                m_ConnectedDataBase.SendRequest(
                                 MySQLRequestCreator.SelectInTable("PartNumber", new string[] { "Part Number", "Value", "Short Description", "PCB_Footprint", "ALT_SYMBOLS" },
                                    MySQLRequestCreator.CreateCondition(
                                        new Condition[] { new Condition() { 
                                            Table = "PartNumber", 
                                            Restriction=string.Format("Part Number={0}", l_strPN) } }, true)), ManageDataBase.Access.Read);

                                // Only an exact, case-sensitive "NC" in the third column replaces
                                // the part's Value with NC. Anything else keeps the PartNumber
                                // Value; for example, "nc" keeps the catalogue value.
                                string l_strValue = (l_strComment == "NC") ? "NC" : l_tabPNData.Rows[0]["Value"].ToString();
                                // Each new row gets Item Number 0, Quantity 1 and NoExport 0, with
                                // NULL Comment, BOM ID and SC_PN. Footprint and ALT_SYMBOLS are
                                // copied from PartNumber; ExportPlacement later compares placement
                                // footprints against these two columns.
                                m_ConnectedDataBase.SendRequest(
                                     MySQLRequestCreator.InsertInTable("BOM",
                                        new string[] 
                                        {
                                             string.Format("PCB={0}",x_strPCB),
                                             "Item Number=0",
                                             "Quantity=1",
                                             string.Format("Value={0}", l_strValue),
                                             string.Format("Short Description={0}", l_tabPNData.Rows[0]["Short Description"]),
                                             string.Format("Part Number={0}", l_strPN),
                                             string.Format("Part Reference={0}", l_strRefDes),
                                             "BOM ID=NULL",
                                             string.Format("PCB Footprint={0}", l_tabPNData.Rows[0]["PCB_Footprint"]),
                                             string.Format("ALT_SYMBOLS={0}", l_tabPNData.Rows[0]["ALT_SYMBOLS"]),
                                             "Comment=NULL",
                                             "NoExport=0",
                                             "Modified=0",
                                             "Added=0",
                                             "SC_PN=NULL"
                                        }), ManageDataBase.Access.Write);
                                // Counts only rows actually inserted; the report shows this beside
                                // the total number of rows read.
                                l_iImportCount++;
                            }
                        }
                    }
                }

                //Update Pcb Table - Import OK et date import
                m_ConnectedDataBase.SendRequest(MySQLRequestCreator.UpdateTable(
                        "PCBAssembly",
                        new string[] { "Import OK=1", "Date Import=" + Global.CurrentSQLDate },
                        MySQLRequestCreator.CreateCondition("PCBAssembly", "PCB", x_strPCB)),
                                ManageDataBase.Access.Read);

                //Create the report of the import
                l_sbrRapport.AppendLine("* * * * * * * * * * * * * * * * * * * * * * * * * * *");
                // Before this report is built, the PCBAssembly row has already been set to Import
                // OK=1 with the current date, whatever the number of warnings.
                l_sbrRapport.AppendLine("*          IMPORT REPORT FOR BOM PN                 *");
                l_sbrRapport.AppendLine("* * * * * * * * * * * * * * * * * * * * * * * * * * *");
                l_sbrRapport.AppendLine(string.Format("PCBA : {0}", x_strPCB));
                l_sbrRapport.AppendLine(string.Format("Date : {0}", Global.CurrentDateTime));
                l_sbrRapport.AppendLine();
                l_sbrRapport.AppendLine("Excel File import");
                l_sbrRapport.AppendLine(string.Format("File name : {0}", l_SelectFileExcelDialog.SafeFileName));
                l_sbrRapport.AppendLine("Excel File import : OK");
                // Rows read counts every sheet row, so rows read minus rows imported is the number
                // of skipped rows; each skipped row adds at least one warning.
                l_sbrRapport.AppendLine(string.Format(" {0} records read", l_tabData.Rows.Count));
                l_sbrRapport.AppendLine();
                l_sbrRapport.AppendLine(string.Format(" {0} records imported in database BOM", l_iImportCount));
                l_sbrRapport.AppendLine();
                l_sbrRapport.AppendLine(string.Format("Warnings detected : {0}", l_liWarningReport.Count));
                l_sbrRapport.AppendLine();
                for (int i = 0; i < l_liWarningReport.Count; i++)
                    l_sbrRapport.AppendLine(l_liWarningReport[i]);
                l_sbrRapport.AppendLine();
                if (l_liWarningReport.Count == 0)
                    l_sbrRapport.AppendLine("Import OK");
                else
                    l_sbrRapport.AppendLine("Partial Import OK");

                //Write the report
                l_strFileExcel = Path.GetDirectoryName(l_strFileExcel) + @"\BOM_IMPORT.txt";
                // The report always goes to BOM_IMPORT.txt in the Excel file's folder and replaces
                // any earlier report there, including one written by ImportBOM.
                StreamWriter l_StreamWriter = new StreamWriter(l_strFileExcel);
                l_StreamWriter.Write(l_sbrRapport.ToString());
                l_StreamWriter.Close();

                //Ask the user if he wants to open the report
                bool l_Reponse = false;
                // Any warning downgrades the result to Warning. The user is then asked whether to
                // open the report, and a missing file only produces a message.
                if (l_liWarningReport.Count > 0)
                {
                    l_eReturn = ErrorType.Warning;
                    l_Reponse = (MessageBox.Show(string.Format("Warning : Partial import of BOM\nMore details in the report with the path : {0}\nOpen the report ?", l_strFileExcel),
                        "BOM Import", MessageBoxButtons.YesNo, MessageBoxIcon.Hand) == System.Windows.Forms.DialogResult.Yes);
                }
                else
                {
                    l_eReturn = ErrorType.NoError;
                    l_Reponse = (MessageBox.Show(string.Format("Import OK\nMore details in the report with the path : {0}\nOpen the report ?", l_strFileExcel),
                        "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == System.Windows.Forms.DialogResult.Yes);
                }
                if (l_Reponse)
                {
                    try
                    {
                        Utils.OpenFile(l_strFileExcel);
                    }
                    catch (System.IO.FileNotFoundException)
                    {
                        System.Windows.Forms.MessageBox.Show(string.Format("'{0}' File not found", l_strFileExcel), "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                Utils.DefaultCursor();
            }
            return l_eReturn;
        }

        /// <summary>
        /// Imports a whole Excel sheet into the BOM of x_strPCB in one insert, but only when every
        /// row passes the checks configured in x_ParamsBOM. Each column must be an existing BOM
        /// field. For each row, the Part Number must exist, the configured fields must match the
        /// PartNumber table (unless the row's Value is in CountValues), and every CheckValues rule
        /// must hold. Missing columns, unknown PNs and unhandled error levels return Critical at
        /// once with nothing written. Counted errors leave the BOM untouched, clear the PCBAssembly
        /// import flag and still produce the report.
        /// </summary>
        public ErrorType ImportBOM(string x_strPCB, ImportBomParameters x_ParamsBOM)
        {
            ErrorType l_eReturn = ErrorType.Error;
            string l_strFileExcel = "";
            string l_strBaseLinePath = "";
            StringBuilder l_sbrRapport = new StringBuilder();
            string l_strListPNRemoved = "";
            int[] l_iCountsValues = null;
            int l_iErrorCount = 0;
            int l_iWarningCount = 0;
            List<string> l_liWarningHeaderReport = new List<string>();

            // One warning list per CheckValues rule, so the report can print each rule's failures
            // under its own heading.
            List<string>[] l_liWarningReport=new List<string>[x_ParamsBOM.CheckValues.Length];
            for (int i =0; i<l_liWarningReport.Length;i++)
            {
                l_liWarningReport[i] = new List<string>();
            }

            //Create List of Allowed Value
            List<string> l_liAllowedValue = new List<string>();
            // Flattens CountValues into single allowed values. Example: entries "TP|VIS" and "NC"
            // give TP, VIS and NC. Rows whose Value is in this list skip the CheckInfoPN
            // comparisons below; this membership test is case-sensitive.
            for (int i = 0; i < x_ParamsBOM.CountValues.Length; i++)
            {
                if (x_ParamsBOM.CountValues[i].Contains('|'))
                    l_liAllowedValue.AddRange(x_ParamsBOM.CountValues[i].Split('|'));
                else
                    l_liAllowedValue.Add(x_ParamsBOM.CountValues[i]);
            }

            DataTable l_tabData = new DataTable();
            OpenFileDialog l_SelectFileExcelDialog = new OpenFileDialog();
            ManageExcel l_ManageExcel = new ManageExcel();

            l_strBaseLinePath = m_RequestSimplifier.DataPCBA(x_strPCB, "Path");
            if (!Directory.Exists(l_strBaseLinePath))
                l_strBaseLinePath = @"V:\EnCours";

            l_SelectFileExcelDialog.InitialDirectory = l_strBaseLinePath;
            l_SelectFileExcelDialog.Filter = "Excel Files|*.xls;*.xlsx;*.xlsm";
            if (l_SelectFileExcelDialog.ShowDialog() == DialogResult.OK)
            {
                Utils.WaitCursor();
                l_strFileExcel = l_SelectFileExcelDialog.FileName;
                // Set when the sheet cannot be read or a column name is not a BOM field. It skips
                // all row processing and database writes, but the report is still produced.
                bool l_bError = false;
                try
                {
                    l_ManageExcel.Open(l_strFileExcel);
                    l_tabData = l_ManageExcel.GetAllData();     //Get DataTable from the Excel file
                    l_ManageExcel.Close();
                }
                catch 
                {
                    l_bError = true;
                    l_ManageExcel.Close();
                    System.Windows.Forms.MessageBox.Show("Error reading Excel file", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                // Every sheet column must exist in the BOM table, because the table is inserted as
                // it stands. After a read failure the table has no columns and this loop does
                // nothing.
                for (int i = 0; i < l_tabData.Columns.Count; i++)
                {
                     l_bError |= !m_ConnectedDataBase.FieldExist("BOM", l_tabData.Columns[i].ColumnName);
                }
                // A bad read or an unknown column counts as a single error, so the method ends
                // with Error.
                if (l_bError)
                    l_iErrorCount++;
                else
                {
                    // Adds the PCB key column, filled for every row below, so the inserted rows
                    // belong to this assembly; it is added only after the field check.
                    l_tabData.Columns.Add("PCB");

                    string l_strPN = "";
                    //Add the PCB number in the datatable
                    for (int i = 0; i < l_tabData.Rows.Count; i++)
                    {
                        l_tabData.Rows[i]["PCB"] = x_strPCB;

                        // A missing Part Number column is detected here, on the first row; an
                        // empty sheet never reaches this check.
                        try
                        { l_strPN = l_tabData.Rows[i]["Part Number"].ToString(); }
                        catch
                        {
                            MessageBox.Show("The Column 'PartN Number' does not exist in the BOM Import Excel file. BOM cannot be imported");
                            Utils.DefaultCursor();
                            return ErrorType.Critical;
                        }

                        //Check if PN exist
                        if (!m_RequestSimplifier.PNExist(l_strPN))
                        {
                            // One unknown PN stops the whole import with nothing written, unlike
                            // ImportExtBOM, which skips just that row.
                            MessageBox.Show(string.Format("The PN '{0}' defined in the BOM Import Excel file does not exist in the DB. BOM cannot be imported", l_strPN));
                            Utils.DefaultCursor();
                            return ErrorType.Critical;
                        }

                        //Check if the Value is not in the exception list
                        if (!l_liAllowedValue.Contains(l_tabData.Rows[i]["Value"].ToString()))
                        {
                            // Each configured pair compares a sheet column with a PartNumber
                            // field, ignoring case, so a sheet "abc" matches a database "ABC". A
                            // mismatch adds a line to the header warnings and is counted by its
                            // TErrorBOM level.
                            foreach (CheckInfoPN l_CheckInfoPN in x_ParamsBOM.CheckInfoPN)
                            {
                                //Check the field exist in the Excel Table
                                if (l_tabData.Columns.Contains(l_CheckInfoPN.BOMFieldName))
                                {
                                    //Check if the Data are corresponding to the box value
                                    if (l_tabData.Rows[i][l_CheckInfoPN.BOMFieldName].ToString().ToUpper()
                                        != m_RequestSimplifier.DataPartNumber(l_strPN, l_CheckInfoPN.PNFieldName).ToUpper())
                                    {
                                        l_liWarningHeaderReport.Add(string.Format("{0} : the Part number {1} with value {2} ", l_CheckInfoPN.TErrorBOM, l_strPN, l_tabData.Rows[i]["Value"])
                                            + string.Format("and Part reference {0} has not the same {1}", l_tabData.Rows[i]["Part Reference"], l_CheckInfoPN.BOMFieldName)
                                            + string.Format("({0}", l_tabData.Rows[i][l_CheckInfoPN.BOMFieldName])
                                            + string.Format(") than in PartNumber table({0})", m_RequestSimplifier.DataPartNumber(l_strPN, l_CheckInfoPN.PNFieldName)));
                                        // NoError only records the line, Warning and Error
                                        // increment their counters, and any other level, such as
                                        // Critical, aborts the import as not handled.
                                        switch (l_CheckInfoPN.TErrorBOM)
                                        {
                                            case ErrorType.NoError:
                                                break;
                                            case ErrorType.Warning:
                                                l_iWarningCount++;
                                                break;
                                            case ErrorType.Error:
                                                l_iErrorCount++;
                                                break;
                                            default:
                                                MessageBox.Show(string.Format("Error is defined in Parameters.Json for {0} but is not processed in the code. BOM cannot be imported", l_CheckInfoPN.BOMFieldName));
                                                Utils.DefaultCursor();
                                                return ErrorType.Critical;
                                        }
                                    }
                                }
                                else
                                {
                                    // A configured BOM field missing from the sheet aborts the
                                    // import, but only once a row reaches this loop, that is, a
                                    // row whose Value is not in the allowed list.
                                    MessageBox.Show(string.Format("The field {0} is not present in the BOM Import Excel file. BOM cannot be imported", l_CheckInfoPN.BOMFieldName));
                                    Utils.DefaultCursor();
                                    return ErrorType.Critical;
                                }
                            }
                        }

                        //Report the improper value :
                        for (int j = 0;j<x_ParamsBOM.CheckValues.Length;j++)
                        {
                            // Each rule has the form Field=Expected, split on '=', and the cell
                            // text must equal Expected exactly, case included. Example: the rule
                            // "Flag=0" flags a row whose Flag cell is "1" or empty. Rules apply to
                            // every row, including rows with an allowed Value.
                            if( l_tabData.Rows[i][x_ParamsBOM.CheckValues[j].Split('=')[0]].ToString()!=
                                x_ParamsBOM.CheckValues[j].Split('=')[1] )
                            {
                                l_liWarningReport[j].Add(string.Format("Error : the Part number {0} with value {1} ", l_strPN, l_tabData.Rows[i]["Value"])
                                            + string.Format("and Part reference {0} has not {1} but", l_tabData.Rows[i]["Part Reference"], x_ParamsBOM.CheckValues[j])
                                            + string.Format(" {0}={1}"
                                            , x_ParamsBOM.CheckValues[j].Split('=')[0]
                                            ,l_tabData.Rows[i][x_ParamsBOM.CheckValues[j].Split('=')[0]]));
                                // Every rule failure is an error, so one failing cell blocks the
                                // whole insert.
                                l_iErrorCount++;
                            } 
                        }
                    }

                    l_strListPNRemoved = l_strListPNRemoved.TrimEnd('\\');        //Remove last "\"

                    //Get count for values
                    l_iCountsValues = new int[x_ParamsBOM.CountValues.Length];
                    for (int l_i = 0; l_i < l_iCountsValues.Length; l_i++)
                    {
                        // Each CountValues entry counts the rows whose Value matches any of its
                        // '|' alternatives, ignoring case. Example: the entry "TP|VIS" counts rows
                        // with tp, TP or VIS.
                        l_iCountsValues[l_i] = l_tabData.AsEnumerable().Where(x_Row =>
                        x_ParamsBOM.CountValues[l_i].Split('|').Contains(x_Row.Field<string>("Value"), StringComparer.OrdinalIgnoreCase)).Count();
                    }

                    // The insert and the Import OK=1 flag happen only when no errors were counted;
                    // warnings do not block them.
                    if (l_iErrorCount == 0)
                    {
                        m_ConnectedDataBase.SendRequest(MySQLRequestCreator.InsertInTable("BOM", l_tabData),
                                ManageDataBase.Access.Read);

                        m_ConnectedDataBase.SendRequest(MySQLRequestCreator.UpdateTable(
                               "PCBAssembly",
                               new string[] { "Import OK=1", "Date Import=" + Global.CurrentSQLDate },
                               MySQLRequestCreator.CreateCondition("PCBAssembly", "PCB", x_strPCB)),
                               ManageDataBase.Access.Read);
                    }
                    else
                    {
                        // With errors the PCBAssembly row is reset to Import OK=0 and a NULL
                        // import date, so an earlier successful import is no longer marked.
                        m_ConnectedDataBase.SendRequest(MySQLRequestCreator.UpdateTable(
                               "PCBAssembly",
                               new string[] { "Import OK=0", "Date Import=NULL" },
                               MySQLRequestCreator.CreateCondition("PCBAssembly", "PCB", x_strPCB)),
                               ManageDataBase.Access.Read);
                    }
                }
                //Create the report of the import
                l_sbrRapport.AppendLine("* * * * * * * * * * * * * * * * * * * * * * * * * * *");
                l_sbrRapport.AppendLine("*          IMPORT REPORT FOR BOM PN                 *");
                l_sbrRapport.AppendLine("* * * * * * * * * * * * * * * * * * * * * * * * * * *");
                l_sbrRapport.AppendLine(string.Format("PCBA : {0}",x_strPCB));
                l_sbrRapport.AppendLine(string.Format("Date : {0}", Global.CurrentDateTime));
                l_sbrRapport.AppendLine();
                l_sbrRapport.AppendLine("Excel File import");
                l_sbrRapport.AppendLine(string.Format("File name : {0}", l_SelectFileExcelDialog.SafeFileName));
                // The report is written even after a read failure; the value counts below then
                // print 0 because l_iCountsValues was never filled.
                l_sbrRapport.AppendLine("Excel File import : " + (
                    l_bError ? "Something wrong happened while reading the Excel file (check the column name)" : "OK"));
                l_sbrRapport.AppendLine();
                l_sbrRapport.AppendLine("-- PN test according to DB --");
                l_sbrRapport.AppendLine("PN test according to DB : " + (
                            (l_strListPNRemoved == "") ? "OK" : string.Format("{0} wrong PN deleted : ", (l_strListPNRemoved.Split('\\').Length)) + l_strListPNRemoved));
                l_sbrRapport.AppendLine(string.Format(" {0} records read", l_tabData.Rows.Count));
                l_sbrRapport.AppendLine();
                l_sbrRapport.AppendLine("-- Value test according to DB --");
                l_sbrRapport.AppendLine("Value test according to DB : Done");
                l_sbrRapport.AppendLine(string.Format(" {0} records read", l_tabData.Rows.Count));
                foreach (string l_strWarning in l_liWarningHeaderReport)
                {
                    l_sbrRapport.AppendLine(l_strWarning);
                }
                // Alternatives are shown with '\' in place of '|'; for example, "TP|VIS" prints as
                // "TP\VIS".
                for (int i = 0; i < x_ParamsBOM.CountValues.Length; i++)
                {
                    l_sbrRapport.AppendLine(string.Format(" {0} {1} read",
                        (l_iCountsValues == null) ? 0 : l_iCountsValues[i],
                        x_ParamsBOM.CountValues[i].Replace('|', '\\')));
                }

                // Each rule gets its own section, listing only that rule's failures in row order.
                for (int i=0;i<x_ParamsBOM.CheckValues.Length;i++)
                {
                    l_sbrRapport.AppendLine();
                    l_sbrRapport.AppendLine(string.Format("-- {0} test according to the rule {1} --", 
                        x_ParamsBOM.CheckValues[i].Split('=')[0]
                        ,x_ParamsBOM.CheckValues[i]));
                    l_sbrRapport.AppendLine(string.Format("{0} test according to the rule {1} : Done"
                        , x_ParamsBOM.CheckValues[i].Split('=')[0]
                        , x_ParamsBOM.CheckValues[i]));
                    l_sbrRapport.AppendLine(string.Format(" {0} records read", l_tabData.Rows.Count));
                    for (int j=0;j<l_liWarningReport[i].Count;j++)
                    {
                        l_sbrRapport.AppendLine(l_liWarningReport[i][j]);
                    }
                }
                l_sbrRapport.AppendLine();
                // The footer repeats the outcome and the warning and error counts, with a plural
                // ending when a count is above one.
                if (l_iErrorCount > 0)
                    l_sbrRapport.AppendLine("Import failed");
                else
                    l_sbrRapport.AppendLine("Import OK");
                l_sbrRapport.AppendLine(string.Format("{0} Warning{1}", l_iWarningCount, l_iWarningCount > 1 ? "s" : ""));
                l_sbrRapport.AppendLine(string.Format("{0} Error{1}", l_iErrorCount, l_iErrorCount > 1 ? "s" : ""));

                //Write the report
                l_strFileExcel = Path.GetDirectoryName(l_strFileExcel) + @"\BOM_IMPORT.txt";
                // The report path and overwrite behaviour are the same as in ImportExtBOM.
                StreamWriter l_StreamWriter = new StreamWriter(l_strFileExcel);
                l_StreamWriter.Write(l_sbrRapport.ToString());
                l_StreamWriter.Close();

                //Ask the user if he wants to open the report
                bool l_Reponse=false;
                // Errors take precedence over warnings for both the return value and the prompt; a
                // cancelled dialog returns the initial Error.
                if (l_iErrorCount > 0)
                {
                    l_eReturn = ErrorType.Error;
                    l_Reponse = (MessageBox.Show(string.Format("Error can't import BOM\nMore details in the report with the path : {0}\nOpen the report ?", l_strFileExcel),
                        "BOM Import", MessageBoxButtons.YesNo, MessageBoxIcon.Hand) == System.Windows.Forms.DialogResult.Yes);
                }
                else if (l_iWarningCount > 0)
                {
                    l_eReturn = ErrorType.Warning;
                    l_Reponse = (MessageBox.Show(string.Format("Import OK with {0} Warning{1}\nMore details in the report with the path : {2}\nOpen the report ?", l_iWarningCount, l_iWarningCount > 1 ? "s" : "", l_strFileExcel),
                        "BOM Import", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Yes);
                }
                else 
                {
                    l_eReturn = ErrorType.NoError;
                    l_Reponse = (MessageBox.Show(string.Format("Import OK\nMore details in the report with the path : {0}\nOpen the report ?", l_strFileExcel),
                        "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == System.Windows.Forms.DialogResult.Yes);
                }
                if (l_Reponse)
                {
                    try
                    {
                        Utils.OpenFile(l_strFileExcel);
                    }
                    catch (System.IO.FileNotFoundException)
                    {
                        System.Windows.Forms.MessageBox.Show(string.Format("'{0}' File not found",l_strFileExcel), "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                Utils.DefaultCursor();
            }
            return l_eReturn;
        }

        /// <summary>
        /// Writes two Excel workbooks for x_strPCB from the rows of x_BOMTable, one per parameter
        /// set, then a BOM_Export.txt report in the same folder. The main workbook's tables from
        /// CreateDataTableExcel also feed the report. There, a part with no extra MPN rows is
        /// counted and turns the result into Warning. A failure in either workbook shows a message
        /// and sets Error but does not stop the other steps.
        /// </summary>
        public ErrorType ExportBOM(string x_strPCB, DataTable x_BOMTable, ExportExcel x_Params, ExportExcel x_ParamsAssembly)
        {
            string l_strPath = "";
            // This is the same array as x_Params.TitleText, so the '$' replacement below changes
            // the caller's parameters, and a later call finds those cells already replaced.
            string [,]l_strTitleText = x_Params.TitleText;
            SaveFileDialog l_SaveFileDialog = new SaveFileDialog();
            ManageExcel l_ManageExcel = new ManageExcel();
            FileStream l_FileStream = null;
            DataTable[] l_FullDataTable = null;
            StringBuilder l_stbRapport=new StringBuilder();
            int l_iCountBOM = 0;
            int l_iCountMPN = 0;
            string l_strBuff = "";
            ErrorType l_Retour=ErrorType.NoError;

            //Replace $CurrentPCB
            for (int i = 0; i < l_strTitleText.GetLength(1); i++)
            {
                // A cell containing '$' anywhere is replaced by a PCBA field; the whole cell text,
                // with its leading '$' removed, is taken as the field name. Example: "$Path"
                // becomes the assembly's stored Path.
                for (int j = 0; j < l_strTitleText.GetLength(0); j++)
                {
                    if (l_strTitleText[j, i].Contains('$'))
                        l_strTitleText[j, i] = m_RequestSimplifier.DataPCBA(x_strPCB, l_strTitleText[j, i].TrimStart('$'));
                }
            }

            // The suggested name is the PCB followed by "_C70". The start folder is the assembly's
            // stored path when it exists, otherwise a fixed folder.
            l_SaveFileDialog.FileName = x_strPCB + "_C70";
            l_SaveFileDialog.Filter = "Excel Files|*.xls;*.xlsx;*.xlsm|All files|*.*";
            string l_strFilePath = m_RequestSimplifier.DataPCBA(x_strPCB, "Path");
            l_SaveFileDialog.InitialDirectory = Directory.Exists(l_strFilePath)? l_strFilePath: @"V:\EnCours";

            if (l_SaveFileDialog.ShowDialog() == DialogResult.OK)
            {
                // The extension the user chose is dropped: the main workbook is always <name>.xls
                // and the second is <name>_ASSEMBLY.xls in the same folder.
                l_strPath = Path.GetDirectoryName(l_SaveFileDialog.FileName) + "\\" + Path.GetFileNameWithoutExtension(l_SaveFileDialog.FileName);
                try
                {
                    //Init a new file
                    l_FileStream = File.Create(l_strPath + ".xls");
                    // Creating and closing the file first leaves an empty file for ManageExcel to
                    // open, truncating an existing one. A failure here lands in the outer catch.
                    l_FileStream.Close();
                    try
                    {
                        // l_FullDataTable is kept because the report below reads it. If building
                        // it fails, it stays null and the report shows zero counts.
                        l_FullDataTable = CreateDataTableExcel(x_BOMTable, x_Params, x_strPCB);
                        l_ManageExcel.Open(l_strPath + ".xls");
                        l_ManageExcel.WriteDataTable(l_FullDataTable, l_strPath + ".xls", x_Params.WidthColumn, l_strTitleText, x_Params.StyleTitle,
                            InitHeaderText(x_Params), x_Params.StyleHeader, x_Params.StyleHeaderTable, true, x_Params.RightHeaderPDF.Replace("$CurrentPCB", x_strPCB),
                            x_Params.LeftHeaderPDF.Replace("$CurrentPCB", x_strPCB), x_Params.RightFooterPDF.Replace("$CurrentPCB", x_strPCB),
                            x_Params.LeftFooterPDF.Replace("$CurrentPCB", x_strPCB));
                        l_ManageExcel.Close();
                    }
                    catch
                    {
                        // The inner catch covers building and writing the tables, and the outer
                        // one covers only file creation, so each shows a different message.
                        MessageBox.Show("Can't write in the excel file\nCheck if it's not already open", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        l_Retour = ErrorType.Error;
                        l_ManageExcel.Close();
                    }
                }
                catch
                {
                    if (l_FileStream == null) { }
                    else
                        l_FileStream.Close();
                    MessageBox.Show("Can't create the excel file\nCheck if it's not already open", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    l_Retour = ErrorType.Error;
                }

                // The assembly path is built from the already stripped main path, so the report
                // later lands in the same folder.
                l_strPath = l_strPath + "_ASSEMBLY.xls";

                try
                {
                    //Init a new file
                    l_FileStream = File.Create(l_strPath);
                    l_FileStream.Close();
                    try
                    {
                        l_ManageExcel.Open(l_strPath);
                        // The assembly workbook takes its data, column widths and styles from
                        // x_ParamsAssembly. It reuses the title cells and the PDF header and
                        // footer texts of x_Params.
                        l_ManageExcel.WriteDataTable(CreateDataTableExcel(x_BOMTable, x_ParamsAssembly, x_strPCB), l_strPath, x_ParamsAssembly.WidthColumn, l_strTitleText, x_ParamsAssembly.StyleTitle,
                            InitHeaderText(x_ParamsAssembly), x_ParamsAssembly.StyleHeader, x_ParamsAssembly.StyleHeaderTable, true, x_Params.RightHeaderPDF.Replace("$CurrentPCB", x_strPCB),
                            x_Params.LeftHeaderPDF.Replace("$CurrentPCB", x_strPCB), x_Params.RightFooterPDF.Replace("$CurrentPCB", x_strPCB),
                            x_Params.LeftFooterPDF.Replace("$CurrentPCB", x_strPCB));
                        l_ManageExcel.Close();
                    }
                    catch
                    {
                        MessageBox.Show("Can't write in the excel file\nCheck if it's not already open", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        l_Retour = ErrorType.Error;
                        l_ManageExcel.Close();
                    }
                }
                catch
                {
                    if (l_FileStream == null) { }
                    else
                        l_FileStream.Close();
                    MessageBox.Show("Can't create the excel file\nCheck if it's not already open", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    l_Retour = ErrorType.Error;
                }

                //Create Report
                l_stbRapport.AppendLine("* * * * * * * * * * * * * * * * * * * * * * * * * * *");
                l_stbRapport.AppendLine("*          EXPORT REPORT FOR BOM PN /MPN            *");
                l_stbRapport.AppendLine("* * * * * * * * * * * * * * * * * * * * * * * * * * *");
                l_stbRapport.AppendLine(string.Format("PCBA : {0}", x_strPCB));
                l_stbRapport.AppendLine(string.Format("Date : {0}", Global.CurrentDateTime));
                l_stbRapport.AppendLine();
                l_stbRapport.AppendLine("Construct temporary compressed BOM");
                // Sums the PN Qty of each table's first row, which is the BOM row; MPN rows merged
                // below it are not counted. A table without that column contributes nothing.
                if (l_FullDataTable!=null)
                {
                    for (int i = 0; i < l_FullDataTable.Length; i++)
                    {
                        if (l_FullDataTable[i].Columns.Contains("PN Qty") && (l_FullDataTable[i].Rows.Count > 0))
                            l_iCountBOM += Utils.StringToInt(l_FullDataTable[i].Rows[0]["PN Qty"].ToString());
                    }
                }
                l_stbRapport.AppendLine(string.Format(" {0} Part references read",l_iCountBOM));
                // There is one table per BOM row, so this is the number of BOM rows exported.
                l_stbRapport.AppendLine(string.Format(" {0} different Part Number", l_FullDataTable == null ? 0 : l_FullDataTable.Length));
                // Lists the BOM-table restrictions of x_Params that contain no '$' placeholder.
                for (int i = 0;i<x_Params.BOMTable.Conditions.Length;i++)
                {
                    if(!x_Params.BOMTable.Conditions[i].Restriction.Contains('$')
                        && x_Params.BOMTable.Conditions[i].Table=="BOM")
                        l_stbRapport.AppendLine(string.Format(" With {0} in the BOM table", x_Params.BOMTable.Conditions[i].Restriction));
                }
                l_stbRapport.AppendLine();
                l_stbRapport.AppendLine("Construct temporary BOM PN/MPN");
                if (l_FullDataTable != null)
                {
                    for (int i = 0; i < l_FullDataTable.Length; i++)
                    {
                        l_strBuff = "";
                        if (l_strBuff == "")
                        {
                            // Each line gives the table index, the PN of its BOM row and how many
                            // MPN rows were merged; a leading "!" marks a table with no MPN row.
                            l_stbRapport.AppendLine(string.Format(" {0}Item :{1}, PN : ", l_FullDataTable[i].Rows.Count == 1 ? "!" : "", i)
                                + string.Format("{0}, MPN added :  {1}"
                                , l_FullDataTable[i].Rows[0]["Part Number"]
                                , l_FullDataTable[i].Rows.Count - 1));
                            // A part with no MPN rows, other than the "Not Mounted" placeholder,
                            // is counted and lowers NoError to Warning; an Error already set is
                            // kept.
                            if ((l_FullDataTable[i].Rows.Count == 1)
                                && (l_FullDataTable[i].Rows[0]["Part Number"].ToString() != "Not Mounted"))
                            {
                                l_iCountMPN++;

                                if(l_Retour!= ErrorType.Error)
                                {
                                    l_Retour = ErrorType.Warning;
                                }
                            }
                        }
                        else
                        {
                            l_stbRapport.AppendLine(l_strBuff);
                        }
                    }
                }
                l_stbRapport.AppendLine();
                l_stbRapport.AppendLine("------------------------------------------------------------------------------");
                // The report treats any Error as a failed export, whichever workbook failed.
                if (l_Retour == ErrorType.Error)
                {
                    l_stbRapport.AppendLine("Can't write in Excel File");
                    l_stbRapport.AppendLine("Exportation failed");
                }
                else
                {
                    l_stbRapport.AppendLine("Write to Excel File OK");
                    l_stbRapport.AppendLine(string.Format("Exportation OK with {0} PN{1} without MPNs",l_iCountMPN, l_iCountMPN >1? "s":""));
                }


                //Write the report
                l_strPath = Path.GetDirectoryName(l_strPath) + @"\BOM_Export.txt";

                StreamWriter l_StreamWriter = null;
                try
                {
                    // The report goes into the folder of the assembly workbook, which is the main
                    // workbook's folder. A write failure here also turns the result into Error.
                    l_StreamWriter = new StreamWriter(l_strPath);
                    l_StreamWriter.Write(l_stbRapport.ToString());
                    l_StreamWriter.Close();
                }
                catch 
                {
                    MessageBox.Show("Error while writting the report\nCheck path access permission\nCheck if the file already exist", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    l_Retour = ErrorType.Error;
                    if (l_StreamWriter == null) { }
                    else
                        l_StreamWriter.Close();

                    if (l_FileStream == null) { }
                    else
                        l_FileStream.Close();
                }

                bool l_bOpenReport = false;
                // Only NoError and Warning ask whether to open the report; with Error, the
                // messages already shown are the only feedback.
                switch (l_Retour)
                {
                    case ErrorType.NoError:
                        l_bOpenReport = (MessageBox.Show(string.Format("Exportation OK.\nDo you want to open the report file\n{0} ?", l_strPath), "ExportBOM", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == System.Windows.Forms.DialogResult.Yes);
                        break;
                    case ErrorType.Warning:
                        l_bOpenReport = (MessageBox.Show(string.Format("Exportation OK with {0} PN{1}", l_iCountMPN, l_iCountMPN > 1 ? "s" : "")
                            + string.Format(" without MPN(s)\nDo you want to open the report file\n{0} ?", l_strPath), 
                            "ExportBOM", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Yes);
                        break;
                }
                if (l_bOpenReport)
                {
                    try
                    {
                        Utils.OpenFile(l_strPath);
                    }
                    catch (System.IO.FileNotFoundException)
                    {
                        System.Windows.Forms.MessageBox.Show("File not found", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }

                }
            }
            // Returns NoError when the save dialog is cancelled, since nothing changed the initial
            // value.
            return l_Retour;
        }
        

        /// <summary>
        /// Column titles are "ID" followed by the first column of each table, in the order set by
        /// OrderingTable. The alias is used when present, and leading '$' characters are removed.
        /// </summary>
        private string[] InitHeaderText(ExportExcel x_Params)
        {
            // BOM tables go in before the component tables, and OrderingTable then decides the
            // final order of the combined set.
            List<Table> l_lstTable = new List<Table>();
            l_lstTable.AddRange(x_Params.BOMTable.Tables);                          //Add BOM table
            l_lstTable.AddRange(x_Params.TableToExport.Tables);                     //Add components tables
            Table[] l_tabTableOrdered =    ManageDataTable.OrderingTable(ManageDataTable.InitDictionary(l_lstTable.ToArray()));
            // One extra slot holds the ID column, so column i+1 corresponds to ordered table i.
            string[] l_strReturn = new string[l_tabTableOrdered.Length+1];

            //Set up the ID filed at beninning of the line
            l_strReturn[0] = "ID";

            for (int i = 0; i < l_tabTableOrdered.Length; i++)
            {
                l_strReturn[i +1] = (l_tabTableOrdered[i].Columns[0].Alias == null ? l_tabTableOrdered[i].Columns[0].Field : l_tabTableOrdered[i].Columns[0].Alias).TrimStart('$');
            }
            return l_strReturn;
        }

        /// <summary>
        /// Splits x_FullDataTable into one DataTable per row. Row 0 holds that BOM row's values
        /// under the InitHeaderText columns, followed by rows from a multi-table query filtered on
        /// its Part Number, and every row gets a running ID. ExportBOM relies on this layout,
        /// counting quantity on row 0 and treating the other rows as MPN rows.
        /// </summary>
        public DataTable[] CreateDataTableExcel(DataTable x_FullDataTable, ExportExcel x_Params, string x_strPCB)
        {
            List<DataTable> l_liReturn = new List<DataTable>();

            //Create header
            DataTable l_DataTableBase;
            string[] l_liHeader = InitHeaderText(x_Params);

            //Replace $CurrentPN by the PN corresponding
            List<Condition> l_liConditionReplaced = new List<Condition>();
            //Create the Id collumn            
            int ID = 1;

            // A fresh table is built for each BOM row, so the result has exactly as many tables as
            // x_FullDataTable has rows; an empty input gives an empty array.
            for (int ii = 0; ii < x_FullDataTable.Rows.Count; ii++)
            {
                l_DataTableBase = new DataTable();
                // Columns are added by name only, so all of them are string columns, and the ID
                // and the merged values are stored as text.
                for (int i = 0; i < l_liHeader.Length; i++)
                {
                    l_DataTableBase.Columns.Add(l_liHeader[i]);
                }

                //Fill the BOM line
                l_DataTableBase.Rows.Add();
                // Only header names that also exist as BOM columns are copied; the other cells of
                // row 0 stay empty.
                for (int i = 0; i < l_liHeader.Length; i++)
                {
                    if (x_FullDataTable.Columns.Contains(l_liHeader[i]))
                    {
                        l_DataTableBase.Rows[0][l_liHeader[i]] = x_FullDataTable.Rows[ii][l_liHeader[i]];
                    }
                }

                //Fill the TableToExport with Restriction where $CurrentPN is replace by the PN you have to work with
                l_liConditionReplaced.Clear();
                // A condition that mentions $CurrentPN is copied with the placeholder replaced by
                // this row's Part Number. The other conditions are reused as they are, so x_Params
                // itself is not modified.
                for (int i = 0; i < x_Params.TableToExport.Conditions.Length; i++)
                {
                    if (x_Params.TableToExport.Conditions[i].Restriction.Contains("$CurrentPN"))
                    {
                        l_liConditionReplaced.Add(new Condition
                        {
                            Table = x_Params.TableToExport.Conditions[i].Table,
                            Restriction = x_Params.TableToExport.Conditions[i].Restriction.Replace("$CurrentPN",
                                                                                                   x_FullDataTable.Rows[ii]["Part Number"].ToString())
                        });
                    }
                    else
                    {
                        l_liConditionReplaced.Add(x_Params.TableToExport.Conditions[i]);
                    }
                }

                // Merge appends the query rows below row 0 and keeps only the columns whose names
                // match the header, because MissingSchemaAction.Ignore drops the rest. Query
                // columns must therefore be named like the header entries to appear in the
                // workbook.
                l_DataTableBase.Merge(m_ConnectedDataBase.SendRequest(
                    MySQLRequestCreator.SelectInMultitable(x_Params.TableToExport.Tables, x_Params.TableToExport.Associations, l_liConditionReplaced.ToArray()),
                            ManageDataBase.Access.Read), true, MissingSchemaAction.Ignore);
                
                // The ID keeps counting across tables: if the first BOM row brings two MPN rows,
                // its table uses IDs 1 to 3 and the next table starts at 4.
                for (int i = 0; i < l_DataTableBase.Rows.Count; i++)
                {
                    l_DataTableBase.Rows[i]["ID"] = ID;
                    ID++;
                }
                l_liReturn.Add(l_DataTableBase);
            }
            return l_liReturn.ToArray();
        }

        /// <summary>
        /// Convert a string to an array of bytes adding new line at the end.
        /// </summary>
        /// <returns>String and new line in bytes</returns>
        public static byte[] NewLineToByte(string x_strDataToConvert)
        {
            //Create a buffer to write bytes
            List<Byte> ListByte = new List<Byte>();
            //Convert string to byte
            ListByte.AddRange(System.Text.Encoding.ASCII.GetBytes(x_strDataToConvert));
            // Characters outside ASCII become '?' in the output. Example: "AB" on Windows gives
            // the bytes 65, 66, 13, 10.
            ListByte.AddRange(NewLineToByte());

            return ListByte.ToArray();
        }

        /// <summary>
        /// Convert a new line to an array of bytes.
        /// </summary>
        /// <returns>New line in bytes</returns>
        public static byte[] NewLineToByte()
        {
            // On Windows, Environment.NewLine is CR LF, so this returns the two bytes 13 and 10.
            return System.Text.Encoding.ASCII.GetBytes(Environment.NewLine);
        }
    }
}
