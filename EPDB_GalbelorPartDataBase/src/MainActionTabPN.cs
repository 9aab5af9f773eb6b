/*
 * Drives the Part Number tab of the main form: adding, modifying, viewing, copying and deleting
 * part numbers, plus opening the detail, stock, PCBA-search and mates windows for a selected PN.
 * Every action goes through the shared MainForm, which holds the database connection, the request
 * helper, the parameter lists and the current add/edit form, so a new action replaces the previous
 * form stored there. Add, modify and copy all build their form through AddPartNumber. When that
 * form closes after a database send, ActionOnRefreshPN recomputes derived columns (footprint, ECAD
 * status, multi-source status, workflow), optionally copies MPNs through CopyMPN, and then
 * refreshes every open window that lists PNs. The button list and the double-click actions bind
 * these methods to the currently selected row at click time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using EPDB_GalbelorPartDataBase.Properties;
using GUI;
using Tools;
using Tools.CustomMessage;

namespace EPDB_GalbelorPartDataBase
{
    public class MainActionTabPN
    {
        //######################################################################
        //PN
        //######################################################################
        #region PN
        private MainForm m_Main;
        /// <summary>
        /// Keeps the main form, whose connection, parameters and form slots (FormAdd,
        /// FormPNDetails, and so on) every method here reads and overwrites.
        /// </summary>
        public MainActionTabPN(MainForm x_Main)
        {
            m_Main = x_Main;
        }

        /// <summary>
        /// Builds a new add/edit form and stores it in m_Main.FormAdd, which ModifyPartNumber,
        /// ViewPartNumber and CopyPartNumber then configure further. Pass x_noOnAfterClosingAction
        /// = true when the caller attaches its own close handler. CopyPartNumber does this so
        /// ActionOnRefreshPN runs once, with its copy mode, instead of a second time with
        /// MPNCopyMODE.None.
        /// </summary>
        public void AddPartNumber(bool x_noOnAfterClosingAction = false, Action<AddInDataBase> x_addComponents = null)
        {
            // Wraps the caller's builder so the "Schematic Part" path field is always added first,
            // with the configured default library path, and any extra fields from x_addComponents
            // come after it.
            Action<AddInDataBase> l_addComponents = delegate (AddInDataBase x_a)
            {
                x_a.AddPath("Schematic Part", false, m_Main.Params.Applications.DefaultSchematicLibPath);
                x_addComponents?.Invoke(x_a);
            };
            m_Main.FormAdd = new AddInDataBase(m_Main.DVPELEC, m_Main.Params.InsertFilterPartNumber, l_addComponents);
            if (!x_noOnAfterClosingAction)
            {
                // The refresh only runs if the form reports it was sent to the database, so
                // closing or cancelling without saving leaves the data untouched.
                m_Main.FormAdd.OnAfterClosing += delegate ()
                {
                    if (m_Main.FormAdd.HasBeenSentToDB)
                        ActionOnRefreshPN(MPNCopyMODE.None);
                };
            }
            // Extra validation hook on the form; CheckPNandPartType blocks the send when Part
            // Number or Part Type is empty.
            m_Main.FormAdd.OnAdditionalCondition = CheckPNandPartType;
        }

        /// <summary>
        /// Opens the add form in modify mode for an existing PN, with three extra status fields and
        /// a workflow-user field. Shows an error and opens nothing when the PN is not in the
        /// database.
        /// </summary>
        public void ModifyPartNumber(string x_strPartNumber)
        {
            if (m_Main.RequestSimplifier.PNExist(x_strPartNumber))
            {
                // Captured by the builder delegate below, so its value is only meaningful after
                // AddPartNumber has run that delegate.
                int l_indexStart = 0;
                // Adds the status boxes in a fixed order: ECAD, multi-source, then workflow. The
                // read-only loop after AddPartNumber relies on that order.
                Action<AddInDataBase> l_addComponents = delegate (AddInDataBase x_a)
                {
                    Association l_as;
                    //##################################################################
                    //ECAD STATUS
                    //##################################################################
                    l_as = m_Main.Params.SqlListPNDesign.SqlList.Associations.First(x_as => x_as.Field1 == "ECAD Status");
                    l_as.Field2 = "ECAD status";
                    // Keeps the index of the first status box so the three boxes can be locked
                    // after the form exists.
                    l_indexStart = x_a.AddTextBoxWithParam("", false, l_as);
                    //##################################################################
                    //MULTI-SOURCE STATUS
                    //##################################################################
                    l_as = m_Main.Params.SqlListPNQuality.SqlList.Associations.First(x_as => x_as.Field1 == "Multi-Source Status");
                    l_as.Field2 = "Multi-source status";
                    x_a.AddTextBoxWithParam("", false, l_as);
                    //#######################################################
                    //TYPE WORKFLOW STATUS
                    //#######################################################
                    l_as = m_Main.Params.SqlListPNDesign.SqlList.Associations.First(x_as => x_as.Field1 == "WorkflowStatus");
                    l_as.Field2 = "Workflow Status";
                    x_a.AddTextBoxWithParam("", false, l_as);
                    x_a.AddTextBoxWithParam("WorkflowUser$Workflow User:", false);
                    // Called after the extra fields are added so they are included when the insert
                    // fields are set up.
                    x_a.InitInsertFields();
                };
                AddPartNumber(false, l_addComponents);
                // Locks three consecutive fields starting at the ECAD status box (ECAD,
                // multi-source and workflow status), so the user cannot edit these computed
                // columns. The loop must stay after AddPartNumber because l_indexStart is only
                // filled in by the builder.
                for (int l_j = 0; l_j < 3; l_j++)
                    m_Main.FormAdd.SetReadOnly(l_j + l_indexStart);
                // Switches the form to edit the existing record keyed by x_strPartNumber;
                // LockModify is set after this switch.
                m_Main.FormAdd.ChangeMode(x_strPartNumber);
                m_Main.FormAdd.LockModify = true;
            }
            else
            {
                MessageBox.Show($"Part Number '{x_strPartNumber}' not found\nPlease select a Part Number or check if it exists", "Modify PN", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Validation used by the add form and by CopyPNCondition. Returns false and shows an error
        /// if either Part Number or Part Type is an empty string.
        /// </summary>
        private bool CheckPNandPartType()
        {
            bool l_bRet = true;
            string l_strPN = m_Main.FormAdd.GetValue("PartNumber", "Part Number");
            if (l_strPN == "" || m_Main.FormAdd.GetValue("PartType", "Part Type") == "")
            {
                l_bRet = false;
                MessageBox.Show("Part Number and Part Type must be filled", "Add PN", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return l_bRet;
        }

        /// <summary>
        /// Recomputes ECAD Status for every row in the PartNumber table in two passes. The first
        /// pass sets every row to "2" (not OK); the second sets "1" on the rows that match all five
        /// conditions. The order matters: without the reset, rows that no longer match would keep
        /// an old "1". The wait cursor is shown for the duration.
        /// </summary>
        public static void ECADStatusAllUpdate(Tools.ManageDataBase x_db)
        {
            Tools.Utils.WaitCursor();
            // Raw statement with no WHERE clause, so it touches every PartNumber row.
            x_db.SendRequest("UPDATE `PartNumber` SET `ECAD Status`='2'", Tools.ManageDataBase.Access.Update);

            // The five conditions are combined by CreateCondition with its final flag set to true,
            // and they check the Schematic Part, Case and PCB_Footprint columns against the listed
            // values.
            x_db.SendRequest(Tools.MySQLRequestCreator.UpdateTable("PartNumber", new string[] { "ECAD Status=1" }, Tools.MySQLRequestCreator.CreateCondition(
                new Condition() { Table = "PartNumber", Restriction = "Schematic Part=!L:\\CAPTURE_LIB\\" },
                new Condition() { Table = "PartNumber", Restriction = "Schematic Part=!NONE" },
                new Condition() { Table = "PartNumber", Restriction = "Schematic Part=!VOID" },
                new Condition() { Table = "PartNumber", Restriction = "Case=!VOID" },
                new Condition() { Table = "PartNumber", Restriction = "PCB_Footprint=!VOID" }
                , true)), Tools.ManageDataBase.Access.Update);
            Tools.Utils.DefaultCursor();
        }

        /// <summary>
        /// Get the part number footprint from the case associated
        /// </summary>
        public void ActionOnRefreshPN(MPNCopyMODE x_TCopyMPN, string x_PNsource = null)
        {
            if (Tools.Global.UserAccess.Update)
            {
                // The null-conditional check lets this run with no form open; in that case only
                // the list refresh below happens.
                if (m_Main.FormAdd?.HasBeenSentToDB == true)
                {
                    //## GET DATA FROM CASE
                    string l_Case = m_Main.FormAdd.GetValue("Case", "Case");
                    string l_SPN = m_Main.FormAdd.GetValue("PartNumber", "Schematic Part");
                    string l_PN = m_Main.FormAdd.GetValue("PartNumber", "Part Number");
                    // Footprint and alternate symbols come from the Case record, not from the PN
                    // form, so changing a case's data only reaches a PN when this runs again.
                    string l_Footprint = (m_Main.RequestSimplifier.DataCase(l_Case, "Allegro_PCB_Footprint"));
                    string l_Symbol = (m_Main.RequestSimplifier.DataCase(l_Case, "ALT_SYMBOLS"));

                    // Copies MPNs before the multi-source status is computed further down, so that
                    // status reflects the MPNs just attached.
                    if (x_TCopyMPN == MPNCopyMODE.Copy)
                        CopyMPN(x_PNsource, l_PN, false);
                    else if (x_TCopyMPN == MPNCopyMODE.CopyNew)
                        CopyMPN(x_PNsource, l_PN, true);
                    string l_ECADStatus = "2";//Not OK
                    // ECAD status is "1" only if Case, footprint and schematic part are all
                    // non-empty and the schematic part is neither "L:\CAPTURE_LIB\" nor "NONE".
                    // For example, Case "C1" with footprint "F" but schematic part "NONE" stays at
                    // "2".
                    if (!string.IsNullOrEmpty(l_Case) && !string.IsNullOrEmpty(l_Footprint) && !string.IsNullOrEmpty(l_SPN) && l_SPN != "L:\\CAPTURE_LIB\\" && l_SPN != "NONE")
                        l_ECADStatus = "1";//OK
                    List<string> l_details = new List<string>();
                    l_details.Add("PCB_Footprint=" + l_Footprint);
                    l_details.Add("ALT_SYMBOLS=" + l_Symbol);
                    l_details.Add("ECAD Status=" + l_ECADStatus);
                    l_details.Add("Multi-Source Status=" + m_Main.RequestSimplifier.GetMultiSourceStatus(l_PN));
                    // Moves the workflow forward based on the stored status. On New ("1"), the
                    // current user is recorded only if no workflow user is set yet. On
                    // Qualification or Rejected ("2" or "3"), the status becomes Implemented ("4")
                    // and the user is overwritten. Any other status leaves both columns unchanged.
                    switch(m_Main.RequestSimplifier.DataPartNumber(l_PN, "WorkflowStatus"))
                    {
                        case "1": //New
                            if(string.IsNullOrEmpty(m_Main.RequestSimplifier.DataPartNumber(l_PN, "WorkflowUser")))
                            {
                                l_details.Add("WorkflowUser=" + Tools.Global.UserAccess.Username);
                                ManageWorkflow.LogAppend(ManageWorkflow.Type.PN,l_PN,1);
                            }
                            break;
                        case "2": //Qualification
                        case "3": //Rejected
                            l_details.Add("WorkflowUser=" + Tools.Global.UserAccess.Username);
                            l_details.Add("WorkflowStatus=4");//Implemented
                            ManageWorkflow.LogAppend(ManageWorkflow.Type.PN, l_PN, 4);
                            break;
                    }
                    // One UPDATE on the PartNumber row whose Part Number equals l_PN, setting
                    // every "column=value" entry collected in l_details.
                    m_Main.DVPELEC.SendRequest(Tools.MySQLRequestCreator.UpdateTable("PartNumber", l_details.ToArray(), Tools.MySQLRequestCreator.CreateCondition("PartNumber", "Part Number", l_PN)), Tools.ManageDataBase.Access.Select);
                }
                MainActionTabPN.refreshAllOpenedPNLists(m_Main);
            }
        }
        /// <summary>
        /// Refreshes the main PN tab and then every open window of each listed form type, so edits
        /// show up everywhere. Any new window type that lists PNs needs its own loop here to stay
        /// in sync.
        /// </summary>
        public static void refreshAllOpenedPNLists(MainForm x_main)
        {
            x_main.MTabPN.RefreshList();
            foreach (PNDetails l_PNDetails in Application.OpenForms.OfType<PNDetails>())
            {
                l_PNDetails.InitData();
            }
            foreach (PNStockView l_PNSV in Application.OpenForms.OfType<PNStockView>())
            {
                l_PNSV.RefreshAll();
            }
            foreach (SearchPNinPCBA l_SPNinPCBA in Application.OpenForms.OfType<SearchPNinPCBA>())
            {
                l_SPNinPCBA.RefreshList("1");
            }
            foreach (PCBADetails l_PCBAD in Application.OpenForms.OfType<PCBADetails>())
            {
                l_PCBAD.RefreshLists();
            }
            foreach (PCBAStockDetails l_PCBAStockDetails in Application.OpenForms.OfType<PCBAStockDetails>())
            {
                l_PCBAStockDetails.UpdateParams(true);
            }
            foreach (ManufacturingOrder l_MfrOrder in Application.OpenForms.OfType<ManufacturingOrder>())
            {
                l_MfrOrder.RefreshMfrList(false,true);
            }
            foreach (MPNDetails l_MPNDetails in Application.OpenForms.OfType<MPNDetails>())
            {
                l_MPNDetails.RefreshList();
            }
            foreach (PNCheckBox l_PNCheckBox in Application.OpenForms.OfType<PNCheckBox>())
            {
                l_PNCheckBox.RefreshData(false);
            }
        }

        /// <summary>
        /// Opens a prefilled add form copied from x_PNsource. x_TCopyMPN controls what happens to
        /// MPNs once the copy is saved: None skips MPNs, Copy attaches the source's existing MPNs,
        /// and CopyNew creates duplicates of them. Shows an error and opens nothing when the source
        /// PN does not exist.
        /// </summary>
        private void CopyPartNumber(string x_PNsource, MPNCopyMODE x_TCopyMPN)
        {
            //check if the PN was found
            if (m_Main.RequestSimplifier.PNExist(x_PNsource))
            {
                //new add window with first exit action already loaded and linked with a new read-only window
                AddPartNumber(true);
                // Loads every field from the source record. The edits that follow override the key
                // and mark the text fields as copies.
                m_Main.FormAdd.FillWithPK(x_PNsource); //fill the Part Number data from x_PNsource
                m_Main.FormAdd.AutoFillOnChangeMode = false;
                // The Part Number field is set to the literal "$Last" rather than left at the
                // source value.
                m_Main.FormAdd.SetValue("PartNumber", "Part Number", "$Last", false);
                // Prefixes "Copied " to the source's Value; Short Description below gets the same
                // prefix.
                m_Main.FormAdd.SetValue("PartNumber", "Value", "Copied " + m_Main.FormAdd.GetValue("PartNumber", "Value"), false);
                m_Main.FormAdd.SetValue("PartNumber", "Short Description", "Copied " + m_Main.FormAdd.GetValue("PartNumber", "Short Description"), false);
                // Replaces the plain validation with one that also asks before overwriting an
                // existing PN.
                m_Main.FormAdd.OnAdditionalCondition = CopyPNCondition;
                // The close handler is attached here rather than inside AddPartNumber, because
                // only this method knows the copy mode and the source PN.
                m_Main.FormAdd.OnAfterClosing += delegate ()
                {
                    if (m_Main.FormAdd.HasBeenSentToDB)
                        ActionOnRefreshPN(x_TCopyMPN, x_PNsource);
                };
            }
            else
            {
                MessageBox.Show($"Part Number source '{x_PNsource}' not found\nPlease select a Part Number or check if it exists", "Copy PN", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Runs the basic Part Number/Part Type check first. If that passes and the entered PN
        /// already exists, the user must confirm with OK; Cancel blocks the send.
        /// </summary>
        private bool CopyPNCondition()
        {
            bool l_bRet = CheckPNandPartType();
            string l_PN = "";
            if (l_bRet)
            {
                l_PN = m_Main.FormAdd.GetValue("PartNumber", "Part Number");
                if (m_Main.RequestSimplifier.PNExist(l_PN))
                    l_bRet = MessageBox.Show($"WARNING: The PN {l_PN} already exist, are you sure you want to replace it with this new data ?", "Copy PN", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK;
            }
            return l_bRet;
        }

        //deletePNclick
        private bool DeletePN(string x_strPartNumber)
        {
            bool l_bRet = false;
            // The attached MPN IDs are fetched before the existence check and are also listed in
            // the refusal message.
            string[] l_strMpnId = m_Main.RequestSimplifier.GetMfrPartNumberID(x_strPartNumber);
            if (m_Main.RequestSimplifier.PNExist(x_strPartNumber))
            {
                if (l_strMpnId.Length != 0)
                {
                    MessageDetails.Show("Delete PN", $"You can't delete this PN because it has {l_strMpnId.Length} attached MPNs", l_strMpnId, MessageBoxIcon.Error);
                }
                else
                {
                    DialogResult l_dlgRes = MessageBox.Show($"Do you want to delete the PN {x_strPartNumber}", "Delete PN", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    if (l_dlgRes != DialogResult.Yes) return l_bRet; //must be before 'l_bRet = true'
                    l_bRet = true;
                }
                if (l_bRet)
                {
                    ManageWorkflow.LogAppend(ManageWorkflow.Type.PN, x_strPartNumber, 5);
                    m_Main.DVPELEC.SendRequest(Tools.MySQLRequestCreator.DeleteTableRowFromFieldValue("PartNumber", "Part Number=" + x_strPartNumber), Tools.ManageDataBase.Access.Delete);
                    MainActionTabPN.refreshAllOpenedPNLists(m_Main);
                }
            }
            else
            {
                MessageBox.Show($"Part Number '{x_strPartNumber}' not found\nPlease select a Part Number or check if it exists", "Delete PN", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return l_bRet;
        }

        /// <summary>
        /// Attaches the MPNs of x_PNsource to x_PNdest. With x_bCreateNewMPN false, it links the
        /// existing MPN records. With true, it inserts a copy of each accepted MPN and links the
        /// copies. It returns false only when the user cancels the prompt about MPNs already on the
        /// destination; every other path returns true, including the one where a PN is missing.
        /// </summary>
        private bool CopyMPN(string x_PNsource, string x_PNdest, bool x_bCreateNewMPN)
        {
            string[] l_strMpnIdSource = m_Main.RequestSimplifier.GetMfrPartNumberID(x_PNsource);
            // Only the number of MPNs already on the destination is needed, to decide whether to
            // ask the merge question.
            int l_MpnIdDestLength = m_Main.RequestSimplifier.GetMfrPartNumberID(x_PNdest).Length;

            string l_strQty = "";
            if (m_Main.RequestSimplifier.PNExist(x_PNsource) && m_Main.RequestSimplifier.PNExist(x_PNdest))
            {
                if (l_MpnIdDestLength > 0)
                {
                    // Yes keeps the destination's current MPNs and adds the copied ones. No
                    // detaches all of them first. Cancel, or closing the box, returns false with
                    // nothing changed.
                    switch (MessageBox.Show($"{l_MpnIdDestLength} MPN(s) already attached to this source PN '{x_PNsource}'\nDo you want to add them (Yes), detach and replace the older MPN(s) (No) or Cancel ?", "Copy MPN", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning))
                    {
                        case DialogResult.Yes:
                            break;
                        case DialogResult.No:
                            m_Main.m_ActPNDetails.DetachAllMPN(x_PNdest, false, false);
                            break;
                        default:
                            return false;
                    }
                }
                // An MPN is accepted when its "Purchasing & Quality Status" is "1". If the user
                // answers Yes here, status "4" is also accepted. MPNs with any other status are
                // skipped.
                bool l_bAcceptRestricted = MessageBox.Show("Do you want to copy also restricted MPNs ?", "Copy MPN", MessageBoxButtons.YesNo) == DialogResult.Yes;
                int l_iCount = 0;//count number of Mpn imported
                DataTable l_dt;
                // Sized to the number of source MPNs, which is the largest number that can be
                // queued. Only the first reqMpnIdImportCount entries are used.
                string[] reqQty = new string[l_strMpnIdSource.Length];
                string strReqMpnIdImport = "";
                int reqMpnIdImportCount = 0;
                // Example: source MPN IDs 10 (status 1), 11 (status 4) and 12 (status 2), with
                // restricted MPNs accepted. IDs 10 and 11 pass, and 12 is skipped in both modes.
                for (int l_j = 0; l_j < l_strMpnIdSource.Length; l_j++)//for each MPN attached to source PN
                {
                    string l_strMPNstatus = m_Main.RequestSimplifier.DataMfrPartNumber(l_strMpnIdSource[l_j], "Purchasing & Quality Status");
                    bool l_bAcceptMPN = l_strMPNstatus == "1";
                    if (l_bAcceptRestricted)
                        l_bAcceptMPN = l_bAcceptMPN || l_strMPNstatus == "4";
                    if (!x_bCreateNewMPN)//if old MPNs must be attached(no recreation), attach those who do not contain the MPN already
                    {
                        // In attach mode, an MPN is linked only if no PartNumberAssembly row
                        // already pairs it with the destination PN, so running the copy twice does
                        // not create duplicate links.
                        if (l_bAcceptMPN && m_Main.DVPELEC.SendRequest(Tools.MySQLRequestCreator.SelectAllInTable("PartNumberAssembly", Tools.MySQLRequestCreator.CreateCondition("PartNumberAssembly", "Part Number", x_PNdest) + " AND " + Tools.MySQLRequestCreator.CreateCondition("PartNumberAssembly", "Mfr Part Number ID", l_strMpnIdSource[l_j])), Tools.ManageDataBase.Access.Select).Rows.Count <= 0)
                        {
                            l_strQty = m_Main.RequestSimplifier.GetQuantity(l_strMpnIdSource[l_j], x_PNsource);
                            // A missing quantity on the source link defaults to "1".
                            if (string.IsNullOrEmpty(l_strQty))
                                l_strQty = "1";
                            m_Main.m_ActPNDetails.AttachMPNPN(x_PNdest, l_strMpnIdSource[l_j], l_strQty, false, false);
                            l_iCount++;
                        }
                    }
                    else//if MPNs must be recreated, register their ID to be attached to the PN after dt creation
                    {
                        if (l_bAcceptMPN)
                        {
                            // In create mode, accepted IDs are only queued, as a '|'-joined string
                            // with a matching quantity slot. In the example above this gives
                            // "10|11|" with two quantities queued.
                            strReqMpnIdImport += l_strMpnIdSource[l_j] + "|";
                            reqQty[reqMpnIdImportCount] = m_Main.RequestSimplifier.GetQuantity(l_strMpnIdSource[l_j], x_PNsource);
                            if (string.IsNullOrEmpty(reqQty[reqMpnIdImportCount]))
                                reqQty[reqMpnIdImportCount] = "1";
                            reqMpnIdImportCount++;
                        }
                    }
                }
                if (x_bCreateNewMPN)
                {
                    // Drops the trailing separator ("10|11|" becomes "10|11") before building one
                    // condition on the ID column that fetches all queued MfrPartNumber rows in a
                    // single query.
                    strReqMpnIdImport = strReqMpnIdImport.TrimEnd('|');
                    l_dt = m_Main.DVPELEC.SendRequest(Tools.MySQLRequestCreator.SelectAllInTable("MfrPartNumber", Tools.MySQLRequestCreator.CreateCondition("MfrPartNumber", "ID", strReqMpnIdImport)), Tools.ManageDataBase.Access.Select);
                    // Each new MPN takes its quantity by row position: the j-th row returned is
                    // paired with the j-th queued quantity.
                    for (int l_j = 0; l_j < l_dt.Rows.Count; l_j++)//init and modify for each new MPN
                    {
                        // Clones the schema and imports a single row, so each insert is built from
                        // one row.
                        DataTable l_dtRow = l_dt.Clone();
                        l_dtRow.ImportRow(l_dt.Rows[l_j]);
                        // Removing ID lets the insert create a new record and return its new ID,
                        // instead of reusing the source's key.
                        l_dtRow.Columns.Remove("ID");
                        l_dtRow.Rows[0]["Mfr Item No"] = "Copied " + l_dtRow.Rows[0]["Mfr Item No"];
                        l_dtRow.Rows[0]["WorkflowUser"] = Tools.Global.UserAccess.Username;
                        // SendInsertRequest returns the new row's ID. That ID is used for the
                        // workflow log and the attach below.
                        string l_id = m_Main.DVPELEC.SendInsertRequest(Tools.MySQLRequestCreator.InsertInTable("MfrPartNumber", l_dtRow), Tools.ManageDataBase.Access.Insert).ToString();

                        ManageWorkflow.LogAppend(ManageWorkflow.Type.MPN, l_id, 1
                            , $"MFR Item = [{m_Main.RequestSimplifier.DataMfrPartNumber(l_id, "Mfr Item No")}]");
                        m_Main.m_ActPNDetails.AttachMPNPN(x_PNdest, l_id, reqQty[l_j], false, false);
                    }
                    // Reports the number of rows the select returned, which is the number of MPNs
                    // created and attached.
                    MessageBox.Show($"{l_dt.Rows.Count} MPN(s) from PN '{x_PNsource}' copied to PN '{x_PNdest}'", "Copy MPN", MessageBoxButtons.OK);
                }
                else
                    MessageBox.Show($"{l_iCount} MPN(s) from PN '{x_PNsource}' attached to PN '{x_PNdest}'", "Copy MPN", MessageBoxButtons.OK);
            }
            else
            {
                MessageBox.Show($"Source PN '{x_PNsource}' or Destination PN '{x_PNdest}' is not found while trying to attach or attach new MPN(s)", "Copy MPN", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return true;
        }

        /// <summary>
        /// Opens the same form layout as ModifyPartNumber (schematic path plus three status fields
        /// and the workflow user) in view mode for an existing PN. Unlike modify, it does not
        /// explicitly lock the status fields.
        /// </summary>
        public void ViewPartNumber(string x_strPartNumber)
        {
            if (m_Main.RequestSimplifier.PNExist(x_strPartNumber))
            {
                Action<AddInDataBase> l_addComponents = delegate (AddInDataBase x_a)
                {
                    Association l_as;
                    //##################################################################
                    //ECAD STATUS
                    //##################################################################
                    l_as = m_Main.Params.SqlListPNDesign.SqlList.Associations.First(x_as => x_as.Field1 == "ECAD Status");
                    l_as.Field2 = "ECAD status";
                    x_a.AddTextBoxWithParam("", false, l_as);
                    //##################################################################
                    //MULTI-SOURCE STATUS
                    //##################################################################
                    l_as = m_Main.Params.SqlListPNQuality.SqlList.Associations.First(x_as => x_as.Field1 == "Multi-Source Status");
                    l_as.Field2 = "Multi-source status";
                    x_a.AddTextBoxWithParam("", false, l_as);
                    //#######################################################
                    //TYPE WORKFLOW STATUS
                    //#######################################################
                    l_as = m_Main.Params.SqlListPNDesign.SqlList.Associations.First(x_as => x_as.Field1 == "WorkflowStatus");
                    l_as.Field2 = "Workflow Status";
                    x_a.AddTextBoxWithParam("", false, l_as);
                    x_a.AddTextBoxWithParam("WorkflowUser$Workflow User:", false);
                    x_a.InitInsertFields();
                };

                AddPartNumber(false, l_addComponents);
                // Switches the new form to display x_strPartNumber.
                m_Main.FormAdd.SetViewMode(x_strPartNumber);
            }
            else
            {
                MessageBox.Show($"Part Number '{x_strPartNumber}' not found\nPlease select a Part Number or check if it exists", "Delete PN", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Opens the mates window for an existing PN and stores it in m_Main.FormMatesDetails. The
        /// list-selection action closes the current mates window and calls this method again for
        /// the newly picked PN, so only the latest window stays in that slot. The case callback
        /// opens the given case against the mates window's PN list.
        /// </summary>
        public void DoMatesDetails(string x_PN, SmartSqlList x_SqlSelectionList)
        {
            if (m_Main.RequestSimplifier.PNExist(x_PN))
            {
                m_Main.FormMatesDetails = new MatesDetails(m_Main.DVPELEC, x_PN, m_Main.Params.SqlListMatesDetails
                    , m_Main.m_ActMatesDetails.InitActionSqlListMatesDetails(), m_Main.m_ActMatesDetails.InitListMatesDetailsAdd()
                    , m_Main.m_ActSearchPNinPCBA.InitActionSelectInList(delegate (string x_strPN) { m_Main.FormMatesDetails?.Close(); DoMatesDetails(x_strPN, x_SqlSelectionList); }, x_SqlSelectionList, "Part Number")
                    , m_Main.m_ActMatesDetails.InitListMatesDetailsBottom(),
                    x_case => m_Main.m_ActTabCase.ViewCase(x_case, m_Main.FormMatesDetails.m_SqlListPN));
            }
            else
            {
                MessageBox.Show("Part Number not found\nPlease select a PN or check if it exists", "MatesDetails", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Opens the PN details window (stock and MPN lists) for an existing PN and stores it in
        /// m_Main.FormPNDetails. The case callback reads CurrentCase from that stored window when
        /// it fires, not when the window is built.
        /// </summary>
        public void PNDetails(string x_PN, SmartSqlList x_SqlSelectionList)
        {
            if (m_Main.RequestSimplifier.PNExist(x_PN))
            {
                m_Main.FormPNDetails = new PNDetails(m_Main.DVPELEC, m_Main.Params.SqlListPNDetailsStock, m_Main.Params.SqlListPNDetailsMPN, x_PN
                    , m_Main.m_ActPNDetails.InitListPNDetailsStock(), m_Main.m_ActPNDetails.InitListPNDetailsTools(), m_Main.m_ActPNDetails.InitListPNDetailsLastTools(x_SqlSelectionList), m_Main.m_ActPNDetails.InitListPNDetailsBottom()
                    , m_Main.m_ActPNDetails.InitActionSqlListPNDetailsStock()
                    , m_Main.m_ActPNDetails.InitActionSqlListPNDetailsMPN()
                    , () => m_Main.m_ActTabCase.ViewCase(m_Main.FormPNDetails.CurrentCase)
                    );
            }
            else
            {
                MessageBox.Show(string.Format("Part Number '{0}' not found\nPlease select a Part Number or check if it exists", x_PN), "PNDetails", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Opens the search for PCBAs that contain an existing PN. As in DoMatesDetails, picking
        /// another PN from x_SqlSelectionList closes this window and reopens the search for the new
        /// PN.
        /// </summary>
        public void SearchPNinPCBA(string x_PN, SmartSqlList x_SqlSelectionList)
        {
            if (m_Main.RequestSimplifier.PNExist(x_PN))
            {
                m_Main.FormSearchPNinPCBA = new SearchPNinPCBA(m_Main.DVPELEC, x_PN, m_Main.Params.SqlListSearchPNinPCBA
                    , m_Main.m_ActSearchPNinPCBA.InitActionSelectInList(delegate (string x_strPN) { m_Main.FormSearchPNinPCBA?.Close(); SearchPNinPCBA(x_strPN, x_SqlSelectionList); }, x_SqlSelectionList, "Part Number")
                    , m_Main.m_ActSearchPNinPCBA.InitListSearchInPCBABottomBtn()
                    , () => m_Main.m_ActTabCase.ViewCase(m_Main.FormSearchPNinPCBA.CurrentCase)
                    , m_Main.m_ActSearchPNinPCBA.InitActionSqlListSearchPNinPCBA()
                    , m_Main.Params.FilterSearchPNinPCBA);
            }
            else
            {
                MessageBox.Show(string.Format("Part Number '{0}' not found\nPlease select a Part Number or check if it exists", x_PN), "SearchPNinPCBA", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Opens the stock view for an existing PN, with the on-order and reserved filters passed
        /// straight through. Picking another PN closes the window and reopens it with the default
        /// filters, because the recursive call omits x_onOrder and x_reserved.
        /// </summary>
        public void ViewStockPn(string x_PN, SmartSqlList x_SqlSelectionList, bool x_onOrder = false, CheckState x_reserved = CheckState.Indeterminate)
        {
            if (m_Main.RequestSimplifier.PNExist(x_PN))
            {
                m_Main.FormViewStockPN = new PNStockView(m_Main.DVPELEC, x_PN
                    , m_Main.Params.SqlListStockDetailsStock, m_Main.Params.SqlListStockDetailsInPrep, m_Main.Params.SqlListStockDetailsPotRet, m_Main.Params.SqlListStockDetailsOnOrder
                    , m_Main.m_ActStockView.InitListStockView()
                    , m_Main.m_ActSearchPNinPCBA.InitActionSelectInList(delegate (string x_strPN) { m_Main.FormViewStockPN?.Close(); ViewStockPn(x_strPN, x_SqlSelectionList); }, x_SqlSelectionList, "Part Number")
                    , m_Main.m_ActStockView.InitActionList()
                    , x_onOrder, x_reserved);
                // Set after construction because it reads m_Main.FormViewStockPN, which is only
                // assigned once the constructor returns.
                m_Main.FormViewStockPN.ActDClickPicture = () => { m_Main.m_ActTabCase.ViewCase(m_Main.FormViewStockPN.CurrentCase); };
            }
            else
            {
                MessageBox.Show(string.Format("Part Number '{0}' not found\nPlease select a Part Number or check if it exists", x_PN), "SearchPNinPCBA", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        
        /// <summary>
        /// Builds the PN tab's buttons; m_iIndex runs from 0 to 14 in list order. Every action
        /// reads the selected row when clicked, so buttons always act on the current selection. An
        /// empty selection is passed through to the target method, whose existence check then shows
        /// the not-found message.
        /// </summary>
        public List<STParamsButton> InitListPNTabButtonArea()
        {
            List<STParamsButton> l_li = new List<STParamsButton>();
            // Plain add with the default close handler, which refreshes the lists after a save.
            l_li.Add(new STParamsButton()
            {
                m_ActButton = delegate () { AddPartNumber(); },
                m_bEnable = true,
                m_iIndex = 0,
                m_strBtnText = "Add PN",
                m_strToolTipText = "Add a new PN",
                m_icon = Resources.Add
            });
            l_li.Add(new STParamsButton()
            {
                m_ActButton = delegate () { ModifyPartNumber(m_Main.MTabPN.GetSelectedValue(("Part Number"))); },
                m_bEnable = true,
                m_iIndex = 1,
                m_strBtnText = "Modify PN (C+DClic)",
                m_strToolTipText = "Modify the selected PN",
                m_icon = Resources.EditDoc
            });
            l_li.Add(new STParamsButton()
            {
                m_ActButton = delegate () { DeletePN(m_Main.MTabPN.GetSelectedValue(("Part Number"))); },
                m_bEnable = true,
                m_iIndex = 2,
                m_strBtnText = "Delete PN",
                m_strToolTipText = "Delete the selected PN",
                m_icon = Resources.Remove
            });
            l_li.Add(new STParamsButton()
            {
                m_ActButton = delegate () { PNDetails(m_Main.MTabPN.GetSelectedValue(("Part Number")), m_Main.MTabPN.GetList()); },
                m_bEnable = true,
                m_iIndex = 3,
                m_strBtnText = "View PN/MPNs (DClic)",
                m_strToolTipText = "View the MPN attached to the selected PN",
                m_relWidth = -10,
                m_icon = Resources.ViewMPN
            });
            l_li.Add(new STParamsButton()
            {
                m_ActButton = delegate () { ViewPartNumber(m_Main.MTabPN.GetSelectedValue(("Part Number"))); },
                m_bEnable = true,
                m_iIndex = 4,
                m_strBtnText = "View PN",
                m_strToolTipText = "View the selected PN properties",
                m_relWidth = -10,
                m_icon = Resources.ViewDoc
            });
            l_li.Add(new STParamsButton()
            {
                m_ActButton = delegate () { SearchPNinPCBA(m_Main.MTabPN.GetSelectedValue(("Part Number")), m_Main.MTabPN.GetList()); },
                m_bEnable = true,
                m_iIndex = 5,
                m_strBtnText = "Associated PCBAs",
                m_strToolTipText = "Search all PCBAs containing the selected PN",
                m_relWidth = -10,
                m_icon = Resources.Find
            });
            // The three copy buttons differ only in MPNCopyMODE: None, Copy (attach the existing
            // MPNs) and CopyNew (create duplicate MPNs).
            l_li.Add(new STParamsButton()
            {
                m_ActButton = delegate () { CopyPartNumber(m_Main.MTabPN.GetSelectedValue(("Part Number")), MPNCopyMODE.None); },
                m_bEnable = true,
                m_iIndex = 6,
                m_strBtnText = "Copy PN",
                m_strToolTipText = "Copy the selected PN to a new one without its MPNs attached",
                m_relWidth = -8,
                m_icon = Resources.Copy
            });
            l_li.Add(new STParamsButton()
            {
                m_ActButton = delegate () { CopyPartNumber(m_Main.MTabPN.GetSelectedValue(("Part Number")), MPNCopyMODE.Copy); },
                m_bEnable = true,
                m_iIndex = 7,
                m_strBtnText = "Copy PN + MPNs",
                m_strToolTipText = "Copy the selected PN to a new one and attach the same MPNs of the source PN",
                m_relWidth = -8,
                m_icon = Resources.Copy
            });
            l_li.Add(new STParamsButton()
            {
                m_ActButton = delegate () { CopyPartNumber(m_Main.MTabPN.GetSelectedValue(("Part Number")), MPNCopyMODE.CopyNew); },
                m_bEnable = true,
                m_iIndex = 8,
                m_strBtnText = "Copy PN + new MPNs",
                m_strToolTipText = "Copy the selected PN to a new one, create new MPNs from those attached to the source PN and attached them to the new PN",
                m_relWidth = -8,
                m_icon = Resources.Copy
            });
            // The three clipboard buttons copy the Part Number, Short Description and Case columns
            // of the selected row.
            l_li.Add(new STParamsButton()
            {
                m_ActButton = delegate () { Utils.SafeClipboard(m_Main.MTabPN.GetSelectedValue(("Part Number"))); },
                m_bEnable = true,
                m_iIndex = 9,
                m_strBtnText = "Clipboard PN",
                m_strToolTipText = "Copy the selected PN Name to the clipboard",
                m_relWidth = -15,
                m_icon = Resources.Clipboard
            });
            l_li.Add(new STParamsButton()
            {
                m_ActButton = delegate () { Utils.SafeClipboard(m_Main.MTabPN.GetSelectedValue(("Short Description"))); },
                m_bEnable = true,
                m_iIndex = 10,
                m_strBtnText = "Clipboard Short Desc.",
                m_strToolTipText = "Copy the selected PN Short Description to the clipboard",
                m_relWidth = -15,
                m_icon = Resources.Clipboard
            });
            l_li.Add(new STParamsButton()
            {
                m_ActButton = delegate () { Utils.SafeClipboard(m_Main.MTabPN.GetSelectedValue(("Case"))); },
                m_bEnable = true,
                m_iIndex = 11,
                m_strBtnText = "Clipboard Case",
                m_strToolTipText = "Copy the selected PN Case to the clipboard",
                m_relWidth = -15,
                m_icon = Resources.Clipboard
            });
            l_li.Add(new STParamsButton()
            {
                m_ActButton = () => m_Main.m_ActTabCase.ViewCase(m_Main.MTabPN.GetSelectedValue(("Case")), m_Main.MTabPN.GetList()),
                m_bEnable = true,
                m_iIndex = 12,
                m_strBtnText = "View Case (S+DClic)",
                m_strToolTipText = "View the selected PN Case",
                m_icon = Resources.ViewCase
            });
            l_li.Add(new STParamsButton()
            {
                m_ActButton = delegate () { ViewStockPn(m_Main.MTabPN.GetSelectedValue(("Part Number")), m_Main.MTabPN.GetList()); },
                m_bEnable = true,
                m_iIndex = 13,
                m_strBtnText = "Show stock",
                m_strToolTipText = "Show the selected PN stock",
                m_icon = Resources.Stock
            });
            l_li.Add(new STParamsButton()
            {
                m_ActButton = delegate () { DoMatesDetails(m_Main.MTabPN.GetSelectedValue(("Part Number")), m_Main.MTabPN.GetList()); },
                m_bEnable = true,
                m_iIndex = 14,
                m_strBtnText = "Mates With...",
                m_strToolTipText = "Show the Mates with PNs of the selected PN",
                m_icon = Resources.Plug
            });
            return l_li;
        }

        /// <summary>
        /// Double-click bindings for the main PN list, matching the button labels:
        /// Ctrl+double-click modifies, a plain double-click opens PN details, and
        /// Shift+double-click views the case. They go through m_Main.m_ActTabPN rather than this
        /// instance, so they act through whichever handler the main form currently holds.
        /// </summary>
        public ActionSQlList InitActionSqlListMainPN()
        {
            return new ActionSQlList()
            {
                m_ActDClickControlSqlList = delegate () { m_Main.m_ActTabPN.ModifyPartNumber(m_Main.MTabPN.GetSelectedValue(("Part Number"))); },
                m_ActDClickSqlList = delegate () { m_Main.m_ActTabPN.PNDetails(m_Main.MTabPN.GetSelectedValue(("Part Number")), m_Main.MTabPN.GetList()); },
                m_ActDClickShiftSqlList = delegate () { m_Main.m_ActTabCase.ViewCase(m_Main.MTabPN.GetSelectedValue(("Case")), m_Main.MTabPN.GetList()); }
            };
        }
        #endregion
    }
}
