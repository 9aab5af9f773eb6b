using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using EPDB_GalbelorPartDataBase.Properties;
using GUI;
using Tools;
using Tools.CustomMessage;

namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// The buttons and list actions of the PNDetails window, and the links between a PN and its
    /// MPNs (table PartNumberAssembly).
    /// </summary>
    public class MainActionPNDetails
    {
        private MainForm m_Main;
        /// <summary>
        /// The list the PN details window was opened from, which its Previous / Next walk.
        /// </summary>
        private SmartSqlList m_SqlSelectionList;

        public MainActionPNDetails(MainForm x_Main)
        {
            m_Main = x_Main;
        }

        /// <summary>
        /// Attaches the MPN to the PN with that quantity. x_bWarning refuses, with a message, an
        /// unknown MPN or one already attached to the PN; x_bRefresh refreshes the open PN windows.
        /// </summary>
        public void AttachMPNPN(string x_strPN, string x_strMPNID, string x_strQty, bool x_bWarning, bool x_bRefresh)
        {
            if (x_bWarning)
            {
                if (!m_Main.RequestSimplifier.FieldValueExists("MfrPartNumber", "ID", x_strMPNID))
                {
                    MessageBox.Show($"MPN ID '{x_strMPNID}' not found\nPlease enter the ID of an existing MPN", "Attach MPN", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                if (m_Main.RequestSimplifier.GetMfrPartNumberID(x_strPN).Contains(x_strMPNID))
                {
                    MessageBox.Show($"The MPN ID '{x_strMPNID}' is already attached to the PN '{x_strPN}'", "Attach MPN", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
            m_Main.DVPELEC.SendInsertRequest("INSERT INTO `PartNumberAssembly` (`Part Number`, `Mfr Part Number ID`, `Quantity`) VALUES (@p0, @p1, @p2)", ManageDataBase.Access.Insert,
                x_strPN, x_strMPNID, x_strQty);
            if (x_bRefresh)
                MainActionTabPN.refreshAllOpenedPNLists(m_Main);
        }

        /// <summary>
        /// Detaches every MPN of the PN; x_bWarning asks first, x_bRefresh refreshes the open PN
        /// windows.
        /// </summary>
        public void DetachAllMPN(string x_strPN, bool x_bWarning, bool x_bRefresh)
        {
            if (x_bWarning && MessageBox.Show($"Do you want to detach the {m_Main.RequestSimplifier.GetMfrPartNumberID(x_strPN).Length} MPN(s) of the PN '{x_strPN}' ?", "Detach MPNs",
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                return;
            m_Main.DVPELEC.SendUpdateRequest("DELETE FROM `PartNumberAssembly` WHERE `Part Number`=@p0", ManageDataBase.Access.Delete, x_strPN);
            if (x_bRefresh)
                MainActionTabPN.refreshAllOpenedPNLists(m_Main);
        }

        /// <summary>
        /// Asks the quantity of the MPN on the PN; null on Cancel.
        /// </summary>
        private string AskQuantity(string x_strPN)
        {
            return InputMessage.Show($"Enter the quantity of this MPN for the PN '{x_strPN}'", "1", "Attach MPN", true)?.ToString();
        }

        /// <summary>
        /// Attaches to the PN an existing MPN, whose ID and quantity the user enters.
        /// </summary>
        private void AttachMPN(string x_strPN)
        {
            string l_strMPNID = $"{InputMessage.Show($"Enter the ID of the MPN to attach to the PN '{x_strPN}'", "", "Attach MPN")}";
            string l_strQty = l_strMPNID == "" ? null : AskQuantity(x_strPN);
            if (l_strQty != null)
                AttachMPNPN(x_strPN, l_strMPNID, l_strQty, true, true);
        }

        /// <summary>
        /// Creates an MPN (its Mfr item number and purchasing &amp; quality status entered by the
        /// user), logs it as new and attaches it to the PN.
        /// </summary>
        private void AddMPN(string x_strPN)
        {
            string l_strItem = $"{InputMessage.Show($"Enter the Mfr Item No of the new MPN of the PN '{x_strPN}'", "", "Add MPN")}";
            object l_status = l_strItem == "" ? null : InputMessage.Show("Enter the Purchasing & Quality Status of the MPN (1 accepted, 4 restricted)", "1", "Add MPN", true);
            string l_strQty = l_status == null ? null : AskQuantity(x_strPN);
            if (l_strQty != null)
            {
                string l_strMPNID = m_Main.DVPELEC.SendInsertRequest("INSERT INTO `MfrPartNumber` (`Mfr Item No`, `Purchasing & Quality Status`, `WorkflowUser`) VALUES (@p0, @p1, @p2)",
                    ManageDataBase.Access.Insert, l_strItem, l_status, Global.UserAccess.Username).ToString();
                ManageWorkflow.LogAppend(ManageWorkflow.Type.MPN, l_strMPNID, 1, $"MFR Item = [{l_strItem}]");
                AttachMPNPN(x_strPN, l_strMPNID, l_strQty, false, true);
            }
        }

        /// <summary>
        /// Opens the window of the MPN of this ID.
        /// </summary>
        private void MPNDetails(string x_strMPNID)
        {
            if (m_Main.RequestSimplifier.FieldValueExists("MfrPartNumber", "ID", x_strMPNID))
            {
                m_Main.FormMPNDetails = new MPNDetails(m_Main.DVPELEC, x_strMPNID, m_Main.Params.SqlListMPNDetails,
                    m_Main.m_ActMPNDetails.InitActionSqlListMPNDetails(), m_Main.m_ActMPNDetails.InitListMPNDetailsBottom());
            }
            else
            {
                MessageBox.Show($"MPN ID '{x_strMPNID}' not found\nPlease select an MPN or check if it exists", "MPNDetails", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The button beside the stock list: the stock window of the PN.
        /// </summary>
        public List<STParamsButton> InitListPNDetailsStock()
        {
            return new List<STParamsButton>
            {
                new STParamsButton
                {
                    m_ActButton = () => m_Main.m_ActTabPN.ViewStockPn(m_Main.FormPNDetails.PartNumber, m_SqlSelectionList),
                    m_bEnable = true,
                    m_iIndex = 0,
                    m_strBtnText = "Show stock (DClic)",
                    m_strToolTipText = "Show the stock of the PN",
                    m_icon = Resources.Stock
                },
            };
        }

        /// <summary>
        /// The buttons beside the MPN list: new MPN, attach an existing one, detach them all, the
        /// window of the selected one.
        /// </summary>
        public List<STParamsButton> InitListPNDetailsTools()
        {
            return new List<STParamsButton>
            {
                new STParamsButton
                {
                    m_ActButton = () => AddMPN(m_Main.FormPNDetails.PartNumber),
                    m_bEnable = true,
                    m_iIndex = 0,
                    m_strBtnText = "Add MPN",
                    m_strToolTipText = "Create a new MPN and attach it to the PN",
                    m_icon = Resources.Add
                },
                new STParamsButton
                {
                    m_ActButton = () => AttachMPN(m_Main.FormPNDetails.PartNumber),
                    m_bEnable = true,
                    m_iIndex = 1,
                    m_strBtnText = "Attach MPN",
                    m_strToolTipText = "Attach an existing MPN (by its ID) to the PN",
                    m_icon = Resources.PlugAdd
                },
                new STParamsButton
                {
                    m_ActButton = () => DetachAllMPN(m_Main.FormPNDetails.PartNumber, true, true),
                    m_bEnable = true,
                    m_iIndex = 2,
                    m_strBtnText = "Detach all MPNs",
                    m_strToolTipText = "Detach every MPN from the PN",
                    m_icon = Resources.PlugRemove
                },
                new STParamsButton
                {
                    m_ActButton = () => MPNDetails(m_Main.FormPNDetails.SelectedMPNID),
                    m_bEnable = true,
                    m_iIndex = 3,
                    m_strBtnText = "MPN details (DClic)",
                    m_strToolTipText = "Show the selected MPN and the PNs it is attached to",
                    m_icon = Resources.ViewMPN
                },
            };
        }

        /// <summary>
        /// Previous / next PN of the list the window was opened from.
        /// </summary>
        public List<STParamsButton> InitListPNDetailsLastTools(SmartSqlList x_SqlSelectionList)
        {
            m_SqlSelectionList = x_SqlSelectionList;
            return m_Main.m_ActSearchPNinPCBA.InitActionSelectInList(delegate (string x_strPN)
            {
                m_Main.FormPNDetails?.Close();
                m_Main.m_ActTabPN.PNDetails(x_strPN, x_SqlSelectionList);
            }, x_SqlSelectionList, "Part Number");
        }

        /// <summary>
        /// The buttons on the PN shown.
        /// </summary>
        public List<STParamsButton> InitListPNDetailsBottom()
        {
            List<STParamsButton> l_listButtons = new List<STParamsButton>();
            l_listButtons.Add(new STParamsButton
            {
                m_ActButton = () => m_Main.m_ActTabPN.ModifyPartNumber(m_Main.FormPNDetails.PartNumber),
                m_bEnable = true,
                m_iIndex = 0,
                m_strBtnText = "Modify PN",
                m_strToolTipText = "Modify the PN",
                m_icon = Resources.EditDoc
            });
            l_listButtons.Add(new STParamsButton
            {
                m_ActButton = () => m_Main.m_ActTabPN.ViewPartNumber(m_Main.FormPNDetails.PartNumber),
                m_bEnable = true,
                m_iIndex = 1,
                m_strBtnText = "View PN",
                m_strToolTipText = "View the PN properties",
                m_icon = Resources.ViewDoc
            });
            l_listButtons.Add(new STParamsButton
            {
                m_ActButton = () => m_Main.m_ActTabCase.ViewCase(m_Main.FormPNDetails.CurrentCase),
                m_bEnable = true,
                m_iIndex = 2,
                m_strBtnText = "View Case",
                m_strToolTipText = "View the PN Case",
                m_icon = Resources.ViewCase
            });
            l_listButtons.Add(new STParamsButton
            {
                m_ActButton = () => m_Main.FormPNDetails.PartNumber.SafeClipboard(),
                m_bEnable = true,
                m_iIndex = 3,
                m_strBtnText = "Clipboard PN",
                m_strToolTipText = "Copy the PN Name to the clipboard",
                m_icon = Resources.Clipboard
            });
            l_listButtons.Add(new STParamsButton
            {
                m_ActButton = () => m_Main.FormPNDetails.ShortDesc.SafeClipboard(),
                m_bEnable = true,
                m_iIndex = 4,
                m_strBtnText = "Clipboard Short Desc.",
                m_strToolTipText = "Copy the PN Short Description to the clipboard",
                m_icon = Resources.Clipboard
            });
            l_listButtons.Add(new STParamsButton
            {
                m_ActButton = () => m_Main.FormPNDetails.CurrentCase.SafeClipboard(),
                m_bEnable = true,
                m_iIndex = 5,
                m_strBtnText = "Clipboard Case",
                m_strToolTipText = "Copy the PN Case to the clipboard",
                m_icon = Resources.Clipboard
            });
            l_listButtons.Add(new STParamsButton
            {
                m_ActButton = () => m_Main.m_ActTabPN.SearchPNinPCBA(m_Main.FormPNDetails.PartNumber, m_SqlSelectionList),
                m_bEnable = true,
                m_iIndex = 6,
                m_strBtnText = "Associated PCBAs",
                m_strToolTipText = "Search all PCBAs containing the PN",
                m_icon = Resources.Find
            });
            return l_listButtons;
        }

        /// <summary>
        /// Double-click on a stock location shows the stock window of the PN.
        /// </summary>
        public ActionSQlList InitActionSqlListPNDetailsStock()
        {
            return new ActionSQlList
            {
                m_ActDClickSqlList = () => m_Main.m_ActTabPN.ViewStockPn(m_Main.FormPNDetails.PartNumber, m_SqlSelectionList),
            };
        }

        /// <summary>
        /// Double-click on an MPN opens its window.
        /// </summary>
        public ActionSQlList InitActionSqlListPNDetailsMPN()
        {
            return new ActionSQlList
            {
                m_ActDClickSqlList = () => MPNDetails(m_Main.FormPNDetails.SelectedMPNID),
            };
        }
    }
}
