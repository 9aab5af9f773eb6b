/*
 * Builds the button lists of the return-to-stock box; every action reads m_Main.FormPNReturnBox at
 * click time, so it works on whichever box is open then. Return, OK and Clean All close the box
 * and refresh the manufacturing order only when the box reports success. Moving to another PN
 * closes the current box, selects that PN's row in the opener list and reopens the return through
 * the manufacturing order actions, using the selections of the open ManufacturingOrder window. The
 * SM902 button reads the stock row's location and drives the cabinet only for PT or CA places.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using EPDB_GalbelorPartDataBase.Properties;
using GUI;
using Tools;

namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// The buttons of the PNreturnBox window (the last one opened, m_Main.FormPNReturnBox): return
    /// to stock, previous/next PN of the opener list, edit location, SM902 drive, clean all
    /// potential returns of the DN; Cancel and OK.
    /// </summary>
    public class MainActionPNReturnBox
    {
        /// <summary>
        /// The main form, which supplies the current windows, the database link and the hardware
        /// settings these actions use.
        /// </summary>
        private MainForm m_Main;

        public MainActionPNReturnBox(MainForm x_Main)
        {
            m_Main = x_Main;
        }

        /// <summary>
        /// The buttons beside the quantity boxes; 0, 3 and 4 need a stock row
        /// </summary>
        /// <param name="x_SqlListOpener">The list of the PNs to return (column "Part Number")</param>
        /// <returns>Return &amp; Next, Previous PN, Next PN, Edit Location, SM902 Drive, Clean Pot. Return</returns>
        public List<STParamsButton> InitBtnPNReturnBoxTextBox(SmartSqlList x_SqlListOpener)
        {
            var btnList = new List<STParamsButton>();
            btnList.Add(
                new STParamsButton
                {
                    m_ActButton = () =>
                    {
                        // Read before the stock update and the refresh, so the target is the PN
                        // that followed the current row when the button was clicked.
                        string l_strNextPN = x_SqlListOpener.GetNextData("Part Number");
                        // A failed update keeps the box open with its entries, and nothing is
                        // refreshed or moved.
                        if (m_Main.FormPNReturnBox.UpdateStock())
                        {
                            m_Main.FormPNReturnBox.Close();
                            m_Main.m_ActMfrOrder.ActionRefreshMFGOrder(true);
                            // When l_strNextPN is null, ReturnOtherPN opens nothing and the return
                            // ends with the box closed.
                            ReturnOtherPN(x_SqlListOpener, l_strNextPN);
                        }
                    },
                    m_bEnable = true,
                    m_iIndex = 0,
                    m_strBtnText = "Return >",
                    m_strToolTipText = "Put the quantity back into the selected stock, then go to the next PN",
                    m_icon = Resources.Return
                });
            btnList.Add(
                new STParamsButton
                {
                    m_ActButton = () => GoToOtherPN(x_SqlListOpener, x_SqlListOpener.GetPreviousData("Part Number")),
                    m_bEnable = true,
                    m_iIndex = 1,
                    m_strBtnText = "< Previous"
                });
            btnList.Add(
                new STParamsButton
                {
                    m_ActButton = () => GoToOtherPN(x_SqlListOpener, x_SqlListOpener.GetNextData("Part Number")),
                    m_bEnable = true,
                    m_iIndex = 2,
                    m_strBtnText = "Next >"
                });
            btnList.Add(
                new STParamsButton
                {
                    m_ActButton = () =>
                    {
                        // Kept in a local so the refresh callback reloads this same box even if
                        // FormPNReturnBox points to another box by the time the edit is saved.
                        PNreturnBox l_Box = m_Main.FormPNReturnBox;
                        m_Main.m_ActStockView.EditStockPN(l_Box.CurrentPartNumber, l_Box.strStockID, () => l_Box.RefreshData());
                    },
                    m_bEnable = true,
                    m_iIndex = 3,
                    m_strBtnText = "Edit Loc.",
                    m_strToolTipText = "Edit the selected location",
                    m_icon = Resources.EditDoc
                });
            // m_bEnable is read from the ini settings once, when the list is built.
            btnList.Add(
                new STParamsButton
                {
                    m_ActButton = () => DriveSM902(m_Main.FormPNReturnBox.strStockID),
                    m_bEnable = m_Main.IniParameters.Hardware.SM902driveEnable,
                    m_iIndex = 4,
                    m_strBtnText = "SM902",
                    m_strToolTipText = "Drive the SM902 to the selected location",
                    m_icon = Resources.DriveSM902
                });
            btnList.Add(
                new STParamsButton
                {
                    m_ActButton = () =>
                    {
                        // Close and refresh only when CleanAllPotReturn reports success; otherwise
                        // the box stays as it is.
                        if (m_Main.FormPNReturnBox.CleanAllPotReturn())
                        {
                            m_Main.FormPNReturnBox.Close();
                            m_Main.m_ActMfrOrder.ActionRefreshMFGOrder(true);
                        }
                    },
                    m_bEnable = true,
                    m_iIndex = 5,
                    m_strBtnText = "Clean All",
                    m_strToolTipText = "Set all the potential returns of the DN returned, without any stock update"
                });
            return btnList;
        }

        /// <summary>
        /// The bottom buttons; OK needs a stock row
        /// </summary>
        /// <returns>Cancel, OK</returns>
        public List<STParamsButton> InitBtnPNReturnBoxBottom()
        {
            var btnList = new List<STParamsButton>();
            btnList.Add(
                new STParamsButton
                {
                    m_ActButton = () => m_Main.FormPNReturnBox.Close(),
                    m_bEnable = true,
                    m_iIndex = 0,
                    m_strBtnText = "Cancel",
                    m_strToolTipText = "Close without any change",
                    m_icon = Resources.Delete
                });
            btnList.Add(
                new STParamsButton
                {
                    m_ActButton = () =>
                    {
                        // Same update as Return, but the box does not move on to another PN.
                        if (m_Main.FormPNReturnBox.UpdateStock())
                        {
                            m_Main.FormPNReturnBox.Close();
                            m_Main.m_ActMfrOrder.ActionRefreshMFGOrder(true);
                        }
                    },
                    m_bEnable = true,
                    m_iIndex = 1,
                    m_strBtnText = "OK",
                    m_strToolTipText = "Put the quantity back into the selected stock and close",
                    m_icon = Resources.Check
                });
            return btnList;
        }

        /// <summary>
        /// Closes the box and opens the return of another PN of the opener list; nothing when
        /// there is none
        /// </summary>
        private void GoToOtherPN(SmartSqlList x_SqlListOpener, string x_strPN)
        {
            // A null PN leaves the current box open and unchanged, so Previous / Next do nothing.
            if (x_strPN != null)
            {
                m_Main.FormPNReturnBox.Close();
                ReturnOtherPN(x_SqlListOpener, x_strPN);
            }
        }

        /// <summary>
        /// Selects the PN in the opener list and opens the return of its row
        /// </summary>
        private void ReturnOtherPN(SmartSqlList x_SqlListOpener, string x_strPN)
        {
            // Without an open ManufacturingOrder window there is no PCBA, DN or order to return
            // against, so nothing opens.
            ManufacturingOrder l_Mfr = m_Main.FormManufacturingOrder;
            if (l_Mfr == null || x_strPN == null)
                return;
            // The opener list's selection is moved first so that its current row matches the PN
            // being returned, and later Previous / Next step from that row.
            x_SqlListOpener.GoToRowWithValue("Part Number", x_strPN);
            // The new box gets the same PCBA, potential-return state, DN and order as the
            // manufacturing order window, and the same opener list.
            m_Main.m_ActMfrOrder.ReturnPNs(x_strPN, l_Mfr.PCBASelected, l_Mfr.PotentialReturned, l_Mfr.SelectedDN, l_Mfr.SelectedMFGOrder, x_SqlListOpener);
        }

        /// <summary>
        /// Drives the SM902 cabinet (PT or CA*) of the stock row to its drawer and box
        /// </summary>
        private void DriveSM902(string x_strStockID)
        {
            // One row is expected for the stock ID: column 0 the cabinet, 1 the drawer, 2 the box.
            DataTable l_Stock = m_Main.DVPELEC.SendRequest("SELECT `Cabinet/Shelf`, `Drawer`, `Box` FROM `Stock` WHERE `ID`=@p0", ManageDataBase.Access.Read, x_strStockID);
            // No row gives an empty cabinet, which matches neither PT nor CA and leads to the
            // error message, so Rows[0] is read only when a row exists.
            string l_strCabinet = l_Stock.Rows.Count == 0 ? "" : l_Stock.Rows[0][0].ToString();
            // Example: a cabinet "PT" is driven on the PT port, "CA2" on the CA port, and "Shelf1"
            // only shows the message.
            if (l_strCabinet == "PT" || l_strCabinet.StartsWith("CA"))
                PaterNoster.Drive(l_strCabinet, l_Stock.Rows[0][1].ToString(), l_Stock.Rows[0][2].ToString(),
                    l_strCabinet == "PT" ? m_Main.IniParameters.Hardware.SM902PTdrivePort : m_Main.IniParameters.Hardware.SM902CAdrivePort);
            else
                MessageBox.Show("The 'Cabinet/Shelf' location should be 'PT' or starting with 'CA' in order to drive the SM902", "Drive SM902", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
