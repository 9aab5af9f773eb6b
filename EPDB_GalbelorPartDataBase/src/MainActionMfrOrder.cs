/*
 * Wires the manufacturing-order screen's buttons and list double-clicks to database work on
 * manufacturing orders (MFGorder table), delivery notes (BL table) and prepared part lines
 * (BOMorder table). The Init methods build lists of STParamsButton whose lambdas read the current
 * selection from m_Main.FormManufacturingOrder only when clicked, then pass it to the private
 * handlers. Each handler checks through RequestSimplifier that the referenced rows exist and asks
 * for confirmation in message boxes. It then sends write requests through m_Main.DVPELEC and calls
 * ActionRefreshMFGOrder so the open views reload. All state is reached through the MainForm given
 * to the constructor, except the Index properties, which two of the Init methods fill in as a side
 * effect.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using EPDB_GalbelorPartDataBase.Properties;
using GUI;
using Tools;
using static Tools.ManageStock;

namespace EPDB_GalbelorPartDataBase
{
    public class MainActionMfrOrder
    {
        /// <summary>
        /// Button positions assigned inside the object initializers of InitListMfrOrderBtnAreaRight
        /// (send DN) and InitListMfrOrderBtnAreaBottom (the others); each keeps the default 0 until
        /// its Init method has run, so callers must build the lists before relying on these values.
        /// </summary>
        public int IndexButtonSendDN { get; private set; }
        public int IndexButtonGetPNClearFilter { get; private set; }
        public int IndexButtonDeletePreparedPN { get; private set; }
        public int IndexButtonCheckPreparedPN { get; private set; }
        public int IndexButtonCheckPTPN { get; private set; }
        public int IndexButtonSetResetMFRSupply { get; private set; }
        public int IndexButtonReturnPN { get; private set; }

        /// <summary>
        /// Main form through which every handler reaches the database connection (DVPELEC), the
        /// query helper (RequestSimplifier), the parameters and the open child forms; handlers also
        /// store newly created forms back on it (FormAdd, FormPNCheckBox, FormPNReturnBox).
        /// </summary>
        private MainForm m_Main;

        public MainActionMfrOrder(MainForm x_Main)
        {
            m_Main = x_Main;
        }

        /// <summary>
        /// Opens an AddInDataBase form for a new MFGorder row tied to the given PCB, but only when
        /// that PCB exists in PCBAssembly; the form is kept in m_Main.FormAdd, which ModifyMfgOrder
        /// relies on to switch the same form into edit mode right after this call.
        /// </summary>
        private void AddMfgOrder(string x_strPCB)
        {
            if (m_Main.RequestSimplifier.FieldValueExists("PCBAssembly", "PCB", x_strPCB))
            {
                // Setup delegate handed to the AddInDataBase constructor; it adds the extra
                // controls and pre-fills the PCBA field with the captured PCB string.
                Action<AddInDataBase> l_actionInitForm = delegate(AddInDataBase x_a)
                {
                    string pathPcba = m_Main.RequestSimplifier.PathPCBA(x_strPCB);
                    // When no PCBA path is stored, the offer-link picker starts from the
                    // configured default project path instead of an empty path.
                    if (String.IsNullOrEmpty(pathPcba))
                        pathPcba = m_Main.Params.Applications.DefaultProjectPath;
                    x_a.AddPath("Offer link", false, pathPcba);
                    x_a.AddCalendar("Date");
                    // The two values are read from the form when the button is clicked, so what
                    // the user has typed is used; if either "Boards Qty" or "MFG Order" is not an
                    // integer (for example an empty order number), only a message is shown and
                    // nothing is written.
                    x_a.AddButton("MFGorder", "Boards Qty", "Update All MFG Supply Qty", delegate
                    {
                        int boardsQty = 0;
                        int mfgOrderId = 0;
                        if (int.TryParse(x_a.GetValue("MFGorder", "Boards Qty"), out boardsQty) &&
                            int.TryParse(x_a.GetValue("MFGorder", "MFG Order"), out mfgOrderId))
                            UpdateMFRSupply(boardsQty, mfgOrderId);
                        else
                            MessageBox.Show("Impossible to convert the quantity or MFG order value to an integer",
                                "Update All MFG Supply parts quantity");
                    });
                    x_a.SetValue("MFGorder", "PCBA", x_strPCB);
                };

                m_Main.FormAdd = new AddInDataBase(m_Main.DVPELEC, m_Main.Params.InsertFilterMFGOrder, l_actionInitForm);
                // Extra validation run by the form alongside its own checks; it rejects a
                // non-integer board quantity.
                m_Main.FormAdd.OnAdditionalCondition = CheckBoardQty;
                // The handler is added with += and refreshes every view when the form closes,
                // whether or not anything was saved.
                m_Main.FormAdd.OnAfterClosing += delegate { ActionRefreshMFGOrder(false); };
            }
            else
                MessageBox.Show("PCBA not found, please select a PCB in the list", "Add MFGorder", MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);
        }

        /// <summary>
        /// Returns true when "Boards Qty" converts with Convert.ToInt32. For example, "12" passes,
        /// while "12.5" or "abc" raises an exception that is caught here, shows a message and
        /// returns false.
        /// </summary>
        private bool CheckBoardQty()
        {
            bool invalid = false;
            try
            {
                Convert.ToInt32(m_Main.FormAdd.GetValue("MFGorder", "Boards Qty"));
            }
            catch
            {
                invalid = true;
                MessageBox.Show("Boards quantity must be an integer value", "MFGorder", MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);
            }
            return !invalid;
        }

        /// <summary>
        /// The null-conditional calls skip views that are not open. x_BOMorderOnly is passed to
        /// RefreshMfrList only; handlers that change BOMorder lines pass true, and order or DN
        /// changes use the default false.
        /// </summary>
        public void ActionRefreshMFGOrder(bool x_BOMorderOnly = false)
        {
            m_Main.FormViewStockPN?.RefreshAll();
            m_Main.FormPCBAStockDetails?.UpdateParams();
            m_Main.FormManufacturingOrder?.RefreshMfrList(x_BOMorderOnly);
        }

        /// <summary>
        /// Deletes an order only when it exists and no BL (delivery note) row still points to it.
        /// For example, with 2 attached rows the user sees "There are 2 BL(s)…" and must delete
        /// those DNs first.
        /// </summary>
        private void DeleteMfgOrder(string x_strMFGOrderID)
        {
            // Counts BL rows whose "MFG Order" matches; the count is taken before the existence
            // check and is used only when the order exists.
            int nbDnFromMfrOrder = m_Main.DVPELEC.SendRequest(MySQLRequestCreator.SelectInTable("BL",
                new[] { "MFG Order" },
                MySQLRequestCreator.CreateCondition("BL", "MFG Order", x_strMFGOrderID))).Rows.Count;
            if (m_Main.RequestSimplifier.FieldValueExists("MFGorder", "MFG Order", x_strMFGOrderID))
            {
                if (nbDnFromMfrOrder > 0)
                    MessageBox.Show(
                        $"There {(nbDnFromMfrOrder > 1 ? "are" : "is")} {nbDnFromMfrOrder} BL(s) attached to the order {x_strMFGOrderID}\nPlease delete the DN first!",
                        "Delete order", MessageBoxButtons.OK, MessageBoxIcon.Information);
                else if (MessageBox.Show($"Do you want to delete the order {x_strMFGOrderID} ?", "Delete order",
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
                {
                    // The delete condition is built by concatenating the field name and the raw ID
                    // string, so x_strMFGOrderID is expected to be a bare order number.
                    m_Main.DVPELEC.SendRequest(
                        MySQLRequestCreator.DeleteTableRowFromFieldValue("MFGorder", "MFG Order=" + x_strMFGOrderID),
                        ManageDataBase.Access.WRITE);
                    ActionRefreshMFGOrder();
                }
            }
            else
                MessageBox.Show(
                    "Manufacturing order does not exist, please select another or create a new one in the Mfg Order list",
                    "Delete MFG Order", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        /// <summary>
        /// Edits an existing order by reusing the add form. AddMfgOrder must run first, because it
        /// creates m_Main.FormAdd, which ChangeMode then switches to the given order ID; the edit
        /// is then locked with LockModify.
        /// </summary>
        private void ModifyMfgOrder(string x_strPCB, string x_strMFGOrderID)
        {
            if (m_Main.RequestSimplifier.FieldValueExists("PCBAssembly", "PCB", x_strPCB) &&
                m_Main.RequestSimplifier.FieldValueExists("MFGorder", "MFG order", x_strMFGOrderID))
            {
                // AddMfgOrder checks the PCB again and shows its own message if the check fails,
                // but the check above has already confirmed the PCB exists.
                AddMfgOrder(x_strPCB);
                m_Main.FormAdd.ChangeMode(x_strMFGOrderID);
                m_Main.FormAdd.LockModify = true;
            }
            else
                MessageBox.Show(
                    "Manufacturing order or PCBA does not exist, please select another or create a new one in the Mfg Order list",
                    "Modify MFG order", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        /// <summary>
        /// Sets Delivered Qty = Unitary Qty × x_quantity on every BOMorder line flagged
        /// SuppliedMFR=1 that belongs to any DN of the given order. For example, with Unitary Qty 3
        /// and 50 boards, a line becomes 150. It counts the matching lines first, asks for
        /// confirmation, then reports the count returned by SendUpdateRequest.
        /// </summary>
        public void UpdateMFRSupply(int x_quantity, int x_mfgOrder)
        {
            // The same join and WHERE text is used for both the counting SELECT and the UPDATE, so
            // the user confirms exactly the set of lines that will be changed; the UPDATE relies
            // on MySQL's multi-table UPDATE … JOIN … SET form.
            string table = "`BOMorder` " + "INNER JOIN `BL` ON `BOMorder`.`DN N°` = `BL`.`DN N°` ";
            string where = $"WHERE `BOMorder`.`SuppliedMFR`= 1 AND `BL`.`MFG Order`={x_mfgOrder}";
            DataTable req = m_Main.DVPELEC.SendRequest("SELECT `N°` FROM " + table + where);
            if (req.Rows.Count == 0)
            {
                MessageBox.Show($"No MFR Supply part found for the MFG Order '{x_mfgOrder}'",
                    "Update All MFG Supply parts quantity", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                // Only Cancel stops the update; any other dialog result goes on to the write.
                if (MessageBox.Show(
                        $"'{req.Rows.Count}' MFR Supply part(s) have been found, do you want to update their quantity associated to {x_quantity} boards for ALL DNs of the MFG order '{x_mfgOrder}' ?",
                        "Update All MFG Supply parts quantity", MessageBoxButtons.OKCancel) == DialogResult.Cancel)
                    return;
                int nbmodif = m_Main.DVPELEC.SendUpdateRequest("UPDATE " + table
                                                               +
                                                               $"SET `BOMorder`.`Delivered Qty`= `BOMorder`.`Unitary Qty` * {x_quantity} "
                                                               + where, ManageDataBase.Access.WRITE);
                MessageBox.Show($"'{nbmodif}' MFR Supply part(s) have been set to their required quantity",
                    "Update All MFG Supply parts quantity", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Puts a sent DN back to "not sent" by setting Sent=0 and clearing Emission Date, but
        /// refuses when any PN of that DN has already been returned. It returns true only when the
        /// write was made, and the caller refreshes the views on that result.
        /// </summary>
        private bool ResetDeliveryNote(string x_strSelectedDN)
        {
            bool refreshNeeded = false;
            if (m_Main.RequestSimplifier.FieldValueExists("BL", "DN N°", x_strSelectedDN))
            {
                DataTable req = m_Main.DVPELEC.SendRequest(m_Main.RequestSimplifier.GetPNReturned(x_strSelectedDN));
                if (req.Rows.Count > 0)
                    MessageBox.Show($"There are {req.Rows.Count} PN(s) that have been already returned.\nImpossible to change the DN status",
                        "Error reset DN", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                else if (MessageBox.Show($"Are you sure you want to set back the DN N°{x_strSelectedDN} to 'not sent' status ?",
                             "Reset DN", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    m_Main.DVPELEC.SendRequest(MySQLRequestCreator.UpdateTable("BL", new[] { "Sent=0", "Emission Date=NULL" },
                        MySQLRequestCreator.CreateCondition("BL", "DN N°", x_strSelectedDN)), ManageDataBase.Access.WRITE);
                    refreshNeeded = true;
                }
            }
            else
                MessageBox.Show("Delivery note does not exist, please select another or create a new one in the DN list",
                    "Reset DN", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return refreshNeeded;
        }

        /// <summary>
        /// Inserts a new BL row (delivery note) for an existing order after confirmation, unless
        /// the order's Type is "2", which the message calls a 'PCB' order. It refreshes the views
        /// itself and returns true only when a row was inserted.
        /// </summary>
        private bool AddDN(string x_strMFGorder)
        {
            bool refresh = false;
            if (m_Main.RequestSimplifier.FieldValueExists("MFGorder", "MFG Order", x_strMFGorder))
            {
                if (m_Main.RequestSimplifier.GetMFGData(x_strMFGorder, "Type") == "2")
                {
                    MessageBox.Show("Manufacturing order type is 'PCB', can not add a Delivery Note", "Add DN",
                        MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }
                if (MessageBox.Show($"Do you want to add a new delivery note to the Order {x_strMFGorder} ?", "New DN",
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    // A second Yes/No question sets ToPT to "1" or "0" on the new DN; there is no
                    // cancel at this step, because the first dialog already allowed cancelling.
                    string set_to_PT = (MessageBox.Show("Do you want to set this DN to a SM902 PT preparation ?", "Add DN",
                        MessageBoxButtons.YesNo) == DialogResult.Yes) ? "1" : "0";
                    m_Main.DVPELEC.SendRequest(MySQLRequestCreator.InsertInTable("BL",
                        new[]
                        {
                            "DN N°=NULL",
                            "MFG Order=" + x_strMFGorder,
                            "Emission Date=NULL",
                            "Sent=0",
                            "ToPT=" + set_to_PT
                        }),
                        ManageDataBase.Access.WRITE);
                    ActionRefreshMFGOrder();
                    refresh = true;
                }
            }
            else
                MessageBox.Show(
                    "Manufacturing order does not exist, please select another or create a new one in the Mfg Order list",
                    "Add DN", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return refresh;
        }

        /// <summary>
        /// Shows an input box pre-filled with the DN's current Remark and writes back whatever is
        /// entered. A null result means the dialog was cancelled, so nothing is written; an empty
        /// string is still written.
        /// </summary>
        private void EditDN(string x_strDN)
        {
            if (m_Main.RequestSimplifier.FieldValueExists("BL", "DN N°", x_strDN))
            {
                string actualRemark = m_Main.RequestSimplifier.GetDNData(x_strDN, "Remark");
                string remark = (string)Tools.CustomMessage.InputMessage.Show("DN remark :", actualRemark, "Add DN", false);
                if (remark != null)
                {
                    m_Main.DVPELEC.SendRequest(MySQLRequestCreator.UpdateTable("BL", new[] { "Remark=" + remark },
                            MySQLRequestCreator.CreateCondition("BL", "DN N°", x_strDN)),
                        ManageDataBase.Access.WRITE);
                    ActionRefreshMFGOrder();
                }
            }
            else
                MessageBox.Show("Delivery note does not exist, please select another or create a new one in the DN list",
                    "Edit DN", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        /// <summary>
        /// Deletes a DN and all its BOMorder lines after a confirmation whose wording depends on
        /// the sent state. IsDNSent returns 1 for a sent DN; elsewhere in this class -1 stands for
        /// a DN that cannot be found. Stock is not adjusted here, which the messages warn the user
        /// about.
        /// </summary>
        private bool DeleteDN(string x_strDN)
        {
            bool delete = false;
            int NPInPrepare = 0;
            if (m_Main.RequestSimplifier.FieldValueExists("BL", "DN N°", x_strDN))
            {
                // The count of PNs in preparation is shown only in the not-sent message, with "PN"
                // made plural when the count is above 1.
                NPInPrepare = m_Main.RequestSimplifier.CountPNInPrep(x_strDN);
                if (m_Main.RequestSimplifier.IsDNSent(x_strDN) == 1)
                {
                    if (MessageBox.Show($"The DN {x_strDN} has already been sent, do you still want to delete it.\n" +
                                        $"All prep./pot. return/returned PNs will be deleted and the stock might need to be updated manually",
                            "Delete DN", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
                        delete = true;
                }
                else
                {
                    if (MessageBox.Show($"Do you want to delete the DN {x_strDN} and its {NPInPrepare} PN{(NPInPrepare > 1 ? "s" : "")} associated.\n" +
                                        $"All prep.PNs will be deleted and the stock might need to be updated manually",
                            "Delete DN", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
                        delete = true;
                }

                if (delete)
                {
                    // BOMorder lines are deleted before the BL row, so the DN row is removed only
                    // after the lines that point to it.
                    m_Main.DVPELEC.SendRequest(MySQLRequestCreator.DeleteTableRowFromFieldValue("BOMorder", "DN N°=" + x_strDN),
                        ManageDataBase.Access.WRITE);
                    m_Main.DVPELEC.SendRequest(MySQLRequestCreator.DeleteTableRowFromFieldValue("BL", "DN N°=" + x_strDN),
                        ManageDataBase.Access.WRITE);
                    ActionRefreshMFGOrder();
                }
            }
            else
                MessageBox.Show("Delivery note does not exist, please select another or create a new one in the DN list",
                    "Delete DN", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return delete;
        }

        /// <summary>
        /// Deletes one BOMorder line after a confirmation that takes one of three forms: an
        /// MFR-supplied line, a prepared line with a delivered quantity above 0 (warning that stock
        /// must be corrected by hand), or a prepared line with no quantity. When the line has a
        /// linked BOMorderPT row, that row is deleted too. It returns true only when the deletion
        /// happened.
        /// </summary>
        private bool DeleteBOMorderID(string x_strBOMorderID)
        {
            bool delete = false;
            string idBOMorderPT = "0";
            int suppliedQty = Utils.StringToInt(m_Main.RequestSimplifier.BOMorderData(x_strBOMorderID, "Delivered Qty"));
            string PN = m_Main.RequestSimplifier.BOMorderData(x_strBOMorderID, "PN");

            if (m_Main.RequestSimplifier.FieldValueExists("BOMorder", "N°", x_strBOMorderID))
            {
                // The SuppliedMFR flag comes back as text, so it is compared with true.ToString(),
                // which is "True".
                if (m_Main.RequestSimplifier.BOMorderData(x_strBOMorderID, "SuppliedMFR") == (true).ToString())
                {
                    if (MessageBox.Show($"Are you sure you want to delete the PN{PN} supplied by MFR with a quantity = {suppliedQty}",
                            "Delete BOMorder", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                        delete = true;
                }
                else
                {
                    if (suppliedQty > 0)
                    {
                        string msg = $"Are you sure you want to delete the preparation associated to the PN {PN} ?\n";
                        msg += $"WARNING : if you press OK : check/update manually the stock due to {suppliedQty} PN(s) in preparation.\n";
                        msg += "SUGGESTED : If you want to return the PN(s) automatically, press Cancel and use 'Check Prepared PN' button with Back in stock mode";
                        // GetBOMMovedToPT gives the ID of the linked BOMorderPT row; an empty
                        // string and "0" both mean there is no link. The check is made in both
                        // prepared branches so that idBOMorderPT is set before the delete step
                        // below.
                        idBOMorderPT = m_Main.RequestSimplifier.GetBOMMovedToPT(x_strBOMorderID);
                        if (!String.IsNullOrEmpty(idBOMorderPT) && idBOMorderPT != "0")
                            msg += ".\n\nNB: The BOM order moved to PT information will also be deleted ...";
                        if (MessageBox.Show(msg,
                                "Delete BOMorder", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
                            delete = true;

                    }
                    else
                    {
                        string msg = $"Are you sure you want to delete the preparation associated to the PN {PN} ?\n";
                        idBOMorderPT = m_Main.RequestSimplifier.GetBOMMovedToPT(x_strBOMorderID);
                        if (!String.IsNullOrEmpty(idBOMorderPT) && idBOMorderPT != "0")
                            msg += ".\n\nNB: The BOM order moved to PT information will also be deleted ...";
                        if (MessageBox.Show(msg,
                                "Delete BOMorder", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                            delete = true;
                    }
                }
                if (delete)
                {
                    m_Main.DVPELEC.SendRequest(MySQLRequestCreator.DeleteTableRowFromFieldValue("BOMorder", "N°=" + x_strBOMorderID),
                        ManageDataBase.Access.WRITE);
                    // The PT row is deleted only when an ID was found above; MFR-supplied lines
                    // never look up a PT link, so for them idBOMorderPT stays "0".
                    if (!String.IsNullOrEmpty(idBOMorderPT) && idBOMorderPT != "0")
                        m_Main.DVPELEC.SendRequest(
                            MySQLRequestCreator.DeleteTableRowFromFieldValue("BOMorderPT", "N°=" + idBOMorderPT), ManageDataBase.Access.WRITE);

                    ActionRefreshMFGOrder(true);
                }
            }
            else
                MessageBox.Show(
                    "Manufacturing order BOM reference not found, please select another one the PN list",
                    "Reset DN", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return delete;
        }

        /// <summary>
        /// Adds a BOMorder line marked SuppliedMFR=1 with Returned=0 for the PN on the given DN,
        /// after checking that the PN, order and DN exist and that the quantity is at least 1.
        /// These are the lines UpdateMFRSupply later recalculates.
        /// </summary>
        private bool InsertMFRSupply(string x_strPartNumber, string x_strDN, int x_iSuppliedQty, string x_strMFGOrder)
        {
            bool refresh = false;
            if (checkPN_MFG_DN(x_strPartNumber, x_strDN, x_strMFGOrder))
            {
                int DNSentStatus = m_Main.RequestSimplifier.IsDNSent(x_strDN);

                // IsDNSent returning -1 is treated as "no DN selected"; the quantity check comes
                // next, so 0 or a negative value is rejected before any insert.
                if (DNSentStatus == -1)
                    MessageBox.Show("You must select or create a DN first to set the PN to be supplied", "Set MFR supply",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                else if (x_iSuppliedQty <= 0)
                    MessageBox.Show("The quantity must be greater than 0", "Set MFR supply", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                else
                {
                    m_Main.DVPELEC.SendRequest(
                        MySQLRequestCreator.InsertInTable("BOMorder",
                            new[]
                            {
                                $"PN={x_strPartNumber}",
                                "N°=NULL",
                                $"DN N°={x_strDN}",
                                $"Unitary Qty={m_Main.RequestSimplifier.GetUnitaryQty(x_strPartNumber, m_Main.RequestSimplifier.GetMFGData(x_strMFGOrder, "PCBA"))}",
                                $"Delivered Qty={x_iSuppliedQty}",
                                "Returned=0",
                                "SuppliedMFR=1"
                            }), ManageDataBase.Access.WRITE);
                    ActionRefreshMFGOrder(true);
                    refresh = true;
                }
            }
            return refresh;
        }

        /// <summary>
        /// Opens the PNCheckBox form for a PN line once the PN, order and DN have been checked, and
        /// stores it in m_Main.FormPNCheckBox. The two bottom buttons call this with x_PNtoPT false
        /// ("Check prepared PNs") or true ("Check PNs to PT"); all other arguments are the same.
        /// </summary>
        public void CheckPrepPN(string x_strPartNumber, int x_iRequiredQty, string x_strMFGOrder, string x_strDN, int x_iBOMorderID,
            ExtraFilter x_extraFilter, bool x_PNtoPT, string x_PCBAforPotReturn)
        {
            if (checkPN_MFG_DN(x_strPartNumber, x_strDN, x_strMFGOrder))
            {
                m_Main.FormPNCheckBox = new PNCheckBox(m_Main.DVPELEC, x_strPartNumber, x_strMFGOrder, x_strDN, m_Main.Params.SqlListStockPNCheckBox,
                    m_Main.Params.SqlListPotReturnPNCheckBox, x_iRequiredQty, m_Main.m_ActPNCheckBox, x_iBOMorderID, x_extraFilter, x_PNtoPT,
                    x_PCBAforPotReturn);
            }
        }

        /// <summary>
        /// Opens the PNreturnBox for returning PNs of a DN. The PCBA lookup runs first, so if both
        /// the PN/order/DN check and the PCBA check fail, the user sees both error messages one
        /// after the other.
        /// </summary>
        public void ReturnPNs(string x_strPartNumber, string x_strPCB, int x_iPotReturn, string x_strDN, string x_strMFGOrder, SmartSqlList x_SqlListOpener)
        {
            bool pcbaExist = m_Main.RequestSimplifier.FieldValueExists("PCBAssembly", "PCB", x_strPCB);
            if (checkPN_MFG_DN(x_strPartNumber, x_strDN, x_strMFGOrder) && pcbaExist)
            {
                // The return box's button actions are built by m_ActPNReturnBox; the text-box set
                // receives the list that opened the box.
                m_Main.FormPNReturnBox = new PNreturnBox(m_Main.DVPELEC, m_Main.Params.SqlListStockPNCheckBox,
                    x_strPartNumber, x_strPCB, x_iPotReturn, x_strDN, x_strMFGOrder,
                    m_Main.m_ActPNReturnBox.InitBtnPNReturnBoxTextBox(x_SqlListOpener), m_Main.m_ActPNReturnBox.InitBtnPNReturnBoxBottom());
            }
            else if (!pcbaExist)
                MessageBox.Show("PCBA does not exist", "CheckPrepPN", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        /// <summary>
        /// All three existence lookups always run, but only the first missing item is reported, in
        /// the order PN, then order, then DN; it returns true only when all three exist.
        /// </summary>
        private bool checkPN_MFG_DN(string x_strPartNumber, string x_strDN, string x_strMFGOrder)
        {
            bool check = false;
            bool pnExist = m_Main.RequestSimplifier.PNExist(x_strPartNumber);
            bool MFGorderExist = m_Main.RequestSimplifier.FieldValueExists("MFGorder", "MFG Order", x_strMFGOrder);
            bool DNExist = m_Main.RequestSimplifier.FieldValueExists("BL", "DN N°", x_strDN);

            if (!pnExist)
                MessageBox.Show("PN does not exist, please select another one in the PN list", "CheckPrepPN", MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);
            else if (!MFGorderExist)
                MessageBox.Show(
                    "Manufacturing order does not exist, please select another or create a new one in the Mfg Order list", "CheckPrepPN",
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
            else if (!DNExist)
                MessageBox.Show(
                    "Delivery note does not exist, please select another or create a new one in the DN list", "CheckPrepPN",
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
            else
                check = true;
            return check;
        }

        /// <summary>
        /// Builds the four order buttons (indices 0–3: new, modify, delete, view offer). Each
        /// lambda reads PCBASelected or SelectedMFGOrder when clicked, not when the list is built.
        /// </summary>
        public List<STParamsButton> InitListMfrOrderBtnArea()
        {
            var btnList = new List<STParamsButton>();

            btnList.Add(
                new STParamsButton
                {
                    m_ActButton =
                        () =>AddMfgOrder(m_Main.FormManufacturingOrder.PCBASelected),
                    m_bEnable = true,
                    m_iIndex = 0,
                    m_strBtnText = "New Order",
                    m_strToolTipText = "Add a new order to the PCBA",
                    m_icon = Resources.Add
                });
            btnList.Add(
                new STParamsButton
                {
                    m_ActButton = () => ModifyMfgOrder(m_Main.FormManufacturingOrder.PCBASelected, m_Main.FormManufacturingOrder.SelectedMFGOrder),
                    m_bEnable = true,
                    m_iIndex = 1,
                    m_strBtnText = "Modify Order",
                    m_strToolTipText = "Modify the selected order",
                    m_icon = Resources.EditDoc
                });
            btnList.Add(
                new STParamsButton
                {
                    m_ActButton =
                        () => DeleteMfgOrder(m_Main.FormManufacturingOrder.SelectedMFGOrder),
                    m_bEnable = true,
                    m_iIndex = 2,
                    m_strBtnText = "Delete Order",
                    m_strToolTipText = "Delete the selected order",
                    m_icon = Resources.Remove
                });
            // Opens the path stored in the order's "Offer link" field, which is the field
            // AddMfgOrder adds as a path picker.
            btnList.Add(
                new STParamsButton
                {
                    m_ActButton =
                        () =>
                            Utils.OpenFile(m_Main.RequestSimplifier.GetMFGData(m_Main.FormManufacturingOrder.SelectedMFGOrder,
                                "Offer link")),
                    m_bEnable = true,
                    m_iIndex = 3,
                    m_strBtnText = "View Offer",
                    m_strToolTipText = "View the associated offer",
                    m_icon = Resources.ViewDoc
                });
            return btnList;
        }

        /// <summary>
        /// Builds the four DN buttons (indices 0–3). Only the send button records its position, in
        /// IndexButtonSendDN.
        /// </summary>
        public List<STParamsButton> InitListMfrOrderBtnAreaRight()
        {
            var btnList = new List<STParamsButton>();
            btnList.Add(
                new STParamsButton
                {
                    m_ActButton = () =>
                    {
                        // Does nothing when no DN is selected. An unsent DN is sent through
                        // StockManagement with the export parameters, and a sent DN is reset; in
                        // both cases the views refresh only when the call returns true.
                        if (m_Main.FormManufacturingOrder.SelectedDN != null)
                            if (!m_Main.FormManufacturingOrder.IsDNSent)
                            {
                                if (m_Main.StockManagement.SentDeliveryNote(m_Main.FormManufacturingOrder.SelectedDN,
                                    m_Main.Params.ExportDeliveryNote))
                                    ActionRefreshMFGOrder();
                            }
                            else if (ResetDeliveryNote(m_Main.FormManufacturingOrder.SelectedDN))
                                ActionRefreshMFGOrder();
                    },
                    m_bEnable = true,
                    m_iIndex = IndexButtonSendDN = 0,
                    m_strBtnText = "Send DN",
                    m_strToolTipText = "Send or UnSend the delivery note",
                    m_icon = Resources.DNsend
                });
            btnList.Add(
                new STParamsButton
                {
                    m_ActButton =
                        () => EditDN(m_Main.FormManufacturingOrder.SelectedDN),
                    m_bEnable = true,
                    m_iIndex = 1,
                    m_strBtnText = "Edit DN",
                    m_strToolTipText = "Edit the delivery note properties",
                    m_icon = Resources.DNEdit
                });
            // AddDN's return value is ignored here because AddDN already refreshes the views when
            // it inserts a row.
            btnList.Add(
                new STParamsButton
                {
                    m_ActButton =
                        () => AddDN(m_Main.FormManufacturingOrder.SelectedMFGOrder),
                    m_bEnable = true,
                    m_iIndex = 2,
                    m_strBtnText = "Add DN",
                    m_strToolTipText = "Add a new delivery note to the selected order",
                    m_icon = Resources.DNadd
                });
            btnList.Add(
                new STParamsButton
                {
                    m_ActButton =
                        () => DeleteDN(m_Main.FormManufacturingOrder.SelectedDN),
                    m_bEnable = true,
                    m_iIndex = 3,
                    m_strBtnText = "Delete DN",
                    m_strToolTipText = "Delete the selected delivery note",
                    m_icon = Resources.DNremove
                });
            return btnList;
        }

        /// <summary>
        /// Builds the fourteen bottom buttons (indices 0–13), including two disabled hidden entries
        /// at 5 and 11. The buttons that other code looks up by position record their index in the
        /// Index properties while the list is built.
        /// </summary>
        public List<STParamsButton> InitListMfrOrderBtnAreaBottom()
        {
            var btnList = new List<STParamsButton>();
            btnList.Add(
                new STParamsButton
                {
                    m_ActButton = () => m_Main.FormManufacturingOrder.RefreshMfrList(true),
                    m_bEnable = true,
                    m_iIndex = 0,
                    m_strBtnText = "Refresh",
                    m_strToolTipText = "Refresh the current BOM order list",
                    m_relWidth = -30,
                    m_icon = Resources.Refresh
                });
            btnList.Add(
                new STParamsButton
                {
                    m_ActButton = () =>
                        m_Main.FormManufacturingOrder.ViewInPrepPotReturnSynthesis(),
                    m_bEnable = true,
                    m_iIndex = 1,
                    m_relWidth = -30,
                    m_strBtnText = "All InPrep/PotReturn",
                    m_strToolTipText = "View a synthesis of all database 'In. Preparation' and 'Potential Return' records (useful for cleanup)",
                });
            // Same action as the Shift + double-click on the delivery list (see
            // InitActionSqlListDelivery), as the "S+DClic" in its text shows.
            btnList.Add(
                new STParamsButton
                {
                    m_ActButton = () =>
                        m_Main.FormManufacturingOrder.FastSearchPN(),
                    m_bEnable = true,
                    m_iIndex = IndexButtonGetPNClearFilter = 2,
                    m_relWidth = -25,
                    m_strBtnText = "get PN(S+DClic)",
                    m_strToolTipText = "Get The PN and put it in filter criteria",
                    m_icon = Resources.DragHand
                });
            btnList.Add(
                new STParamsButton
                {
                    m_ActButton = () =>
                            m_Main.FormManufacturingOrder.PreparePTStock(),
                    m_bEnable = true,
                    m_iIndex = 3,
                    m_relWidth = -25,
                    m_strBtnText = "Prep. PT Stock",
                    m_strToolTipText = "Show a synthesis of this DN in order to prepare the PT stock",
                });
            btnList.Add(
                new STParamsButton
                {
                    m_ActButton = () =>
                            m_Main.FormManufacturingOrder.ExportCurrentTable(),
                    m_bEnable = true,
                    m_iIndex = 4,
                    m_relWidth = -40,
                    m_strBtnText = "Print...",
                    m_strToolTipText = "Print the current DN or preparation",
                    m_icon = Resources.Print
                });
            // Disabled, hidden entry with an empty action that keeps index 5 occupied, so the
            // buttons after it keep their positions.
            btnList.Add(
                new STParamsButton
                {
                    m_ActButton =
                        () =>
                        {
                        },
                    m_bEnable = false,
                    m_iIndex = 5,
                    m_strBtnText = "Hidden button",
                    m_bHide = true
                });
            btnList.Add(
                new STParamsButton
                {
                    m_ActButton = () =>
                    {
                        // A BOMorderID of -1 means no line is selected; the && stops
                        // DeleteBOMorderID from being called in that case. A successful delete
                        // refreshes the views, which DeleteBOMorderID has already done once.
                        int lBOMorderID = m_Main.FormManufacturingOrder.BOMorderID;
                        if (lBOMorderID != -1 && DeleteBOMorderID(lBOMorderID.ToString()))
                            ActionRefreshMFGOrder(true);
                    },
                    m_bEnable = true,
                    m_iIndex = IndexButtonDeletePreparedPN = 6,
                    m_strBtnText = "Delete Prepared PN",
                    m_strToolTipText = "Delete the selected prepared PN",
                    m_icon = Resources.Delete
                });
            btnList.Add(
                new STParamsButton
                {
                    m_ActButton = () =>
                            CheckPrepPN(m_Main.FormManufacturingOrder.PartNumberSelected, m_Main.FormManufacturingOrder.RemainQuantity,
                        m_Main.FormManufacturingOrder.SelectedMFGOrder, m_Main.FormManufacturingOrder.SelectedDN,
                        m_Main.FormManufacturingOrder.BOMorderID, m_Main.FormManufacturingOrder.getExtraFilter(), false,
                        m_Main.FormManufacturingOrder.PCBAforPotReturn),
                    m_bEnable = true,
                    m_iIndex = IndexButtonCheckPreparedPN = 7,
                    m_strBtnText = "Check prepared PNs",
                    m_strToolTipText = "Check the prepared PNs (qty taken from stock & stock update)",
                    m_icon = Resources.Check
                });
            btnList.Add(
                new STParamsButton
                {
                    m_ActButton = () =>
                    {
                        // The action depends on the quantity filter text, compared in upper case.
                        // With filter "Supplied by MFR" and a line selected, the line is deleted
                        // (reset). With filter "Remaining" or "Synthesis", the user is asked for a
                        // quantity that defaults to RemainQuantity and an MFR-supply line is
                        // inserted (set). Any other filter does nothing.
                        object setResetSupplyResult = null;
                        int bomOrderId = m_Main.FormManufacturingOrder.BOMorderID;
                        string filterText = m_Main.FormManufacturingOrder.m_CBQtyFilter.Text.ToUpper();
                        // This simplifies to: a line is selected, or the filter is "Remaining", or
                        // the filter is "Synthesis". For example, with no line selected (-1) and
                        // the filter "Supplied by MFR", nothing happens.
                        if (!(bomOrderId == -1 && filterText != "Remaining".ToUpper()) ||
                            filterText == "Synthesis".ToUpper())
                        {

                            if (filterText == "Supplied by MFR".ToUpper())
                                DeleteBOMorderID(bomOrderId.ToString());
                            else if (filterText == "Remaining".ToUpper() || filterText == "Synthesis".ToUpper())
                            {
                                setResetSupplyResult = Tools.CustomMessage.InputMessage.Show(
                                    $"Set the PN [{m_Main.FormManufacturingOrder.PartNumberSelected}] to be supplied by the\nmanufacturer for the following quantity :",
                                    $"{m_Main.FormManufacturingOrder.RemainQuantity}", "PN supplied by MFR", true);
                                // A null result means the input box was cancelled. The entered
                                // text is converted with Convert.ToInt32, and InsertMFRSupply then
                                // rejects values of 0 or less.
                                if (setResetSupplyResult != null)
                                {
                                    InsertMFRSupply(m_Main.FormManufacturingOrder.PartNumberSelected,
                                        m_Main.FormManufacturingOrder.SelectedDN, Convert.ToInt32(setResetSupplyResult),
                                        m_Main.FormManufacturingOrder.SelectedMFGOrder);
                                }
                            }
                        }
                    },
                    m_bEnable = true,
                    m_iIndex = IndexButtonSetResetMFRSupply = 8,
                    m_strBtnText = "Reset MFR supply",
                    m_strToolTipText = "Set/Reset the PN to manufacturer supply",
                    m_icon = Resources.SetReset
                });
            btnList.Add(
                new STParamsButton
                {
                    m_ActButton = () =>
                            CheckPrepPN(m_Main.FormManufacturingOrder.PartNumberSelected, m_Main.FormManufacturingOrder.RemainQuantity,
                        m_Main.FormManufacturingOrder.SelectedMFGOrder, m_Main.FormManufacturingOrder.SelectedDN,
                        m_Main.FormManufacturingOrder.BOMorderID, m_Main.FormManufacturingOrder.getExtraFilter(), true,
                        m_Main.FormManufacturingOrder.PCBAforPotReturn),
                    m_bEnable = true,
                    m_iIndex = IndexButtonCheckPTPN = 9,
                    m_strBtnText = "Check PNs to PT",
                    m_strToolTipText = "Check the PNs to the SM902 Pater Noster (qty taken from stock & stock update to PT)",
                    m_icon = Resources.CheckSM902
                });
            btnList.Add(
                new STParamsButton
                {
                    m_ActButton = () =>
                    {
                        // Switches the filter combo to "To return" unless it already shows that
                        // text, then opens the return box with the current selection and the
                        // potential-return quantity.
                        if (m_Main.FormManufacturingOrder.m_CBQtyFilter.Text != "To return")
                            m_Main.FormManufacturingOrder.m_CBQtyFilter.Text = "To return";

                        ReturnPNs(m_Main.FormManufacturingOrder.PartNumberSelected, m_Main.FormManufacturingOrder.PCBASelected,
                            m_Main.FormManufacturingOrder.PotentialReturned, m_Main.FormManufacturingOrder.SelectedDN,
                            m_Main.FormManufacturingOrder.SelectedMFGOrder, m_Main.FormManufacturingOrder.m_SqlListDelivery);
                    },
                    m_bEnable = true,
                    m_iIndex = IndexButtonReturnPN = 10,
                    m_strBtnText = "PNs return",
                    m_strToolTipText = "Check the returned PNs from manufacturer",
                    m_icon = Resources.Return
                });
            // Second disabled, hidden entry with an empty action, keeping index 11 occupied
            // between the return button and the PN view buttons.
            btnList.Add(
                new STParamsButton
                {
                    m_ActButton =
                        () =>
                        {
                        },
                    m_bEnable = false,
                    m_iIndex = 11,
                    m_strBtnText = "Hidden button",
                    m_bHide = true
                });
            btnList.Add(
                new STParamsButton
                {
                    m_ActButton =
                        () =>
                                m_Main.m_ActTabPN.PNDetails(m_Main.FormManufacturingOrder.PartNumberSelected,
                                    m_Main.FormManufacturingOrder.m_SqlListDelivery),
                    m_bEnable = true,
                    m_iIndex = 12,
                    m_strBtnText = "View PN/MPNs (DClic)",
                    m_strToolTipText = "Show the MPNs of the selected PN",
                    m_icon = Resources.ViewMPN
                });
            // The on-order flag is true for any state other than Unchecked, so both Checked and
            // Indeterminate count; the reserved state is passed through unchanged.
            btnList.Add(
                new STParamsButton
                {
                    m_ActButton =
                        () =>
                                m_Main.m_ActTabPN.ViewStockPn(m_Main.FormManufacturingOrder.PartNumberSelected,
                                    m_Main.FormManufacturingOrder.m_SqlListDelivery,
                                    m_Main.FormManufacturingOrder.OnOrderCheckedState != CheckState.Unchecked,
                                    m_Main.FormManufacturingOrder.ReservedCheckedState),
                    m_bEnable = true,
                    m_iIndex = 13,
                    m_strBtnText = "Stock (C+DClic)",
                    m_strToolTipText = "Show the current PN stock",
                    m_icon = Resources.Stock
                });

            return btnList;
        }

        /// <summary>
        /// Double-click actions for the delivery list, matching the button texts: Shift opens the
        /// fast PN search ("get PN(S+DClic)"), a plain double-click shows PN details ("View PN/MPNs
        /// (DClic)"), and Control shows the stock ("Stock (C+DClic)") with the same arguments as
        /// that button.
        /// </summary>
        public ActionSQlList InitActionSqlListDelivery()
        {
            return new ActionSQlList
            {
                m_ActDClickShiftSqlList = () => m_Main.FormManufacturingOrder.FastSearchPN(),
                m_ActDClickSqlList = () =>
                        m_Main.m_ActTabPN.PNDetails(m_Main.FormManufacturingOrder.PartNumberSelected,
                            m_Main.FormManufacturingOrder.m_SqlListDelivery),
                m_ActDClickControlSqlList = () =>
                        m_Main.m_ActTabPN.ViewStockPn(m_Main.FormManufacturingOrder.PartNumberSelected,
                            m_Main.FormManufacturingOrder.m_SqlListDelivery,
                            m_Main.FormManufacturingOrder.OnOrderCheckedState != CheckState.Unchecked, m_Main.FormManufacturingOrder.ReservedCheckedState),
            };
        }
    }
}
