/*
 * Shows, for one PCBA, its manufacturing orders and delivery notes (DNs) in an upper list, and
 * below them a per-part-number delivery list whose content depends on a quantity-filter combo box
 * and a criteria filter. The constructor stores one set of list parameters and one Excel export
 * setting per filter mode, wires both lists and builds three button areas. InitEvent then hooks
 * the handlers and performs the first load. Every user change ends in UpdateFilter: it builds a
 * condition and calls UpdateSqlList, which picks the parameters, fills the request placeholders
 * through ManageSpecialChar and, for the synthesis modes, merges stock sums and prepared/sent sums
 * per part number. The combo box text is the shared mode key for queries, button enablement and
 * exports. m_updateMask stops the checkbox handlers from triggering one another, and two further
 * windows (potential return / in preparation, and PT stock preparation) are opened through
 * RecordViewer.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

using System;
using System.Windows.Forms;
using System.Drawing;
using Tools;
using Tools.CustomMessage;
using GUI;
namespace EPDB_GalbelorPartDataBase
{
    /*****************************************************************************************
	 * @details creates the Manufacturing Order/Stock/Print WindowForm
	 *****************************************************************************************/
    public class ManufacturingOrder : FormTemplate
    {
        /// <summary>
        /// Single database connection used by both lists, by the request and stock helpers, and by
        /// the RecordViewer windows opened from this form.
        /// </summary>
        private ManageDataBase m_ConnectedDataBase;
        private RequestSimplifier m_RequestSimplifier;
        private ManageStock m_StockManagement;
        /// <summary>
        /// Last manufacturing order seen in the upper list. RefreshBOMOnMfrListIndexChanged
        /// compares against it so that the quantity filter is reset to "Synthesis" only when the
        /// order itself changes, not when the user moves between DNs of the same order. It starts
        /// null, so the first non-null selection counts as a change.
        /// </summary>
        private string m_OldSelectedMFGOrder = null;

        //Param for SqlList Stock level =>CurrentPCB
        private SqlListParameters m_ParamsListStockOnly;
        private SqlListParameters m_ParamsListSentOnly;
        private SqlListParameters m_ParamsListInPrep;
        private SqlListParameters m_ParamsListSuppliedByMfr;
        /// <summary>
        /// Shared by three modes: "Synthesis", "Remaining" and "To return" all load with these
        /// parameters and differ only in the post-processing UpdateSqlList applies to the loaded
        /// table.
        /// </summary>
        private SqlListParameters m_ParamsListSynthesis;
        private SqlListParameters m_ParamsListAll;
        private SqlListParameters m_ParamsListReturned;

        /// <summary>
        /// Export settings, one per mode. Each is passed through Utils.ChangeExcelParam with the
        /// wildcard dictionary before use. Remaining and To return have their own export settings
        /// even though they share list parameters with Synthesis, and m_ExcelParamsDN is used only
        /// by PrintPreparePTStock.
        /// </summary>
        private ExportExcel m_ExcelParamsStockOnly;
        private ExportExcel m_ExcelParamsSentOnly;
        private ExportExcel m_ExcelParamsInPrep;
        private ExportExcel m_ExcelParamsSuppliedByMfr;
        private ExportExcel m_ExcelParamsSynthesis;
        private ExportExcel m_ExcelParamsAll;
        private ExportExcel m_ExcelParamsReturned;
        private ExportExcel m_ExcelParamsRemaining;
        private ExportExcel m_ExcelParamsToReturn;
        private ExportExcel m_ExcelParamsDN;

        /// <summary>
        /// Three button areas. The button positions that other code addresses (send DN, set/reset
        /// MFR supply, return PN and others) come from the index properties of m_ActMfrOrder.
        /// </summary>
        private CreateButtonArea m_BtnArea;
        private CreateButtonArea m_BtnAreaRight;
        private CreateButtonArea m_BtnAreaBottom;
        private MainActionMfrOrder m_ActMfrOrder;
        /// <summary>
        /// Keyed by the exact quantity-filter text. Each action sets the enabled state of five
        /// bottom buttons for that mode. UpdateEnableButton looks the current text up here.
        /// </summary>
        private Dictionary<String, Action> m_DictionaryEnBtn;

        /// <summary>
        /// Two-state toggle for FastSearchPN: in SearchPN the next call copies the selected part
        /// number into the criteria, and in ClearFilter it empties the criteria.
        /// </summary>
        private SearchMode m_TSearchMode = SearchMode.SearchPN;
        /// <summary>
        /// Readable description of the active filter, rebuilt by UpdateFilter. It is inserted as
        /// $UserFilter into export titles, so it can differ from the condition actually sent (for
        /// example "Qty KO" instead of the expression).
        /// </summary>
        private String m_userFilter = "";

        /// <summary>
        /// When true, RefreshBOMOnMfrListIndexChanged empties the criteria text box. RefreshMfrList
        /// lowers it only for the duration of a refresh that must keep the user's criteria, then
        /// sets it back to true.
        /// </summary>
        private bool m_clearCriteria = true;
        /// <summary>
        /// Raised while code changes checkbox states, so that the CheckStateChanged handlers skip
        /// their own UpdateFilter. Without it, a change made by code would trigger one more reload
        /// for each checkbox touched.
        /// </summary>
        private bool m_updateMask = false;
        //wrong SC_PN
        private String[] m_astrWrongSC_PN;

        //controls
        public SmartSqlList m_SqlListDelivery;
        private Label m_lbTitleSqlListMfr;
        /// <summary>
        /// Upper list. Its selected row supplies "MFG Order", "DN N°", "DN Sent", "Type" and
        /// "Boards Qty", which the properties, request placeholders and export wildcards all read.
        /// </summary>
        private SqlList m_SqlListMfr;
        private Label m_lbTitlePCBA;
        private Label m_lbTitle;
        private Label m_lbQtyFilter;
        /// <summary>
        /// Its text is the mode key compared as a literal string throughout the class, so the item
        /// texts added in the constructor must stay identical to the switch labels and dictionary
        /// keys.
        /// </summary>
        public ComboBox m_CBQtyFilter;
        private Label m_lbFilter;
        private Label m_lbCriteria;
        private TextBox m_TBCriteria;
        private ComboBox m_CBFilter;
        private Panel m_PanelBtnArea;
        private Panel m_PanelBtnRight;
        private Panel m_PanelBottom;
        /// <summary>
        /// Three-state box: Checked keeps only on-order stock matching the criteria, Unchecked
        /// excludes on-order stock, and Indeterminate keeps standard stock plus the matching
        /// on-order stock, as the tooltip set in the constructor states.
        /// </summary>
        private CheckBox m_CheckBoxOnOrder;
        private CheckBox m_CheckBoxReserved;
        private Label m_lbPCBAforPotReturn;
        private TextBox m_txtPCBAforPotReturn;
        private TextBox m_txtOnOrderCriteria;
        private TextBox m_txtReservedCriteria;
        /// <summary>
        /// Three-state box, set to Indeterminate in InitializeComponent so that by default both PT
        /// and standard stock are included. It is forced back to Indeterminate and disabled while
        /// the criteria filter is "Location".
        /// </summary>
        private CheckBox m_CheckBoxPaterNoster;
        private System.ComponentModel.IContainer components = null;

        #region properties
        /// <summary>
        /// Gives a value only in "To return" mode, where UpdateSqlList renames "Remaining Qty to
        /// prepare" to "Potential returned Qty". In any other mode it returns 0. The mode test is
        /// case-insensitive because both sides go through ToUpper.
        /// </summary>
        public int PotentialReturned
        {
            get
            {
                return m_CBQtyFilter.Text.ToUpper() == "To return".ToUpper() ? Utils.StringToInt(m_SqlListDelivery.GetData("Potential returned Qty")) : 0;
            }
        }
        /// <summary>
        /// Part number of the row after the current one in the delivery list. PreviousPN below
        /// gives the row before it.
        /// </summary>
        public String NextPN
        {
            get
            {
                return m_SqlListDelivery.GetNextData("Part Number");
            }
        }
        public String PreviousPN
        {
            get
            {
                return m_SqlListDelivery.GetPreviousData("Part Number");
            }
        }
        public String PartNumberSelected
        {
            get
            {
                return m_SqlListDelivery.GetData("Part Number");
            }
        }
        /// <summary>
        /// Required quantity of the selected row minus the total already in preparation or sent for
        /// that part over all DNs of the selected order. The template passed to SetConditionAllDN
        /// has its "='$AllDN'" turned into an in(...) list of those DNs. Example: Required Qty 50,
        /// with 20 and 10 prepared on two DNs, gives 20.
        /// </summary>
        public int RemainQuantity
        {
            get
            {
                return Convert.ToInt32(m_SqlListDelivery.GetData("Required Qty")) - m_RequestSimplifier.GetInPrepSentTot(PartNumberSelected, SetConditionAllDN("`BOMorder`.`DN N°`='$AllDN'", ""));
            }
        }
        /// <summary>
        /// The title label is the only place the PCBA name is stored. Changing it therefore also
        /// changes what $CurrentPCB becomes in every later request and export.
        /// </summary>
        public String PCBASelected
        {
            get
            {
                return m_lbTitlePCBA.Text;
            }
            set
            {
                m_lbTitlePCBA.Text = value;
            }
        }
        public String SelectedMFGOrder
        {
            get
            {
                return m_SqlListMfr.GetData("MFG Order");
            }
        }
        public String SelectedDN
        {
            get
            {
                return m_SqlListMfr.GetData("DN N°");
            }
        }
        /// <summary>
        /// Queries the database on each read, using the DN currently selected in the upper list.
        /// </summary>
        public String SelectedDNRemark
        {
            get
            {
                return m_RequestSimplifier.GetDNData(SelectedDN, "Remark");
            }
        }
        /// <summary>
        /// The list cell is compared with true.ToString(), that is "True", so any other text,
        /// including null when nothing is selected, counts as not sent.
        /// </summary>
        public bool IsDNSent
        {
            get
            {
                return m_SqlListMfr.GetData("DN Sent") == true.ToString();
            }
        }
        public String PCBAforPotReturn
        {
            get
            {
                return m_txtPCBAforPotReturn.Text;
            }
        }
        public CheckState OnOrderCheckedState
        {
            get
            {
                return m_CheckBoxOnOrder.CheckState;
            }
        }
        public CheckState ReservedCheckedState
        {
            get
            {
                return m_CheckBoxReserved.CheckState;
            }
        }
        /// <summary>
        /// Reads the row's "N°" column only in the modes listed, whose rows carry that column. In
        /// every other mode, and when the id reads as 0, it returns -1, so callers can treat -1 as
        /// "no BOMorder row".
        /// </summary>
        public int BOMorderID
        {
            get
            {
                int l_id = -1;
                if (m_CBQtyFilter.Text.ToUpper() == "In prep. only".ToUpper() || m_CBQtyFilter.Text.ToUpper() == "In prep. only (ALL DNs)".ToUpper() || 
                    m_CBQtyFilter.Text.ToUpper() == "All".ToUpper() || m_CBQtyFilter.Text.ToUpper() == "Supplied by MFR".ToUpper() 
                    || m_CBQtyFilter.Text.ToUpper() == "To return".ToUpper())
                {
                    l_id = Convert.ToInt32(m_SqlListDelivery.GetData("N°"));
                }
                // A zero id is mapped to -1 as well, so 0 and "not applicable" look the same to
                // callers.
                return l_id == 0 ? -1 : l_id;
            }
        }
        /// <summary>
        /// True when a DN is selected (not null and not empty) and has not been sent. Most of the
        /// prepare/check buttons depend on it.
        /// </summary>
        private bool IsDNNotSentAndSelected {
            get {
                return !IsDNSent && (SelectedDN ?? "") != "";
            }
        }
        /// <summary>
        /// Reads the DN's "ToPT" field. It decides whether the standard check button or the PT
        /// check button is the one enabled.
        /// </summary>
        private bool IsDNToPT {
            get {
                return m_RequestSimplifier.GetDNData(SelectedDN, "ToPT") == "True";
            }
        }
        #endregion

        /*****************************************************************************************
		 * @brief constructor
         * @param[in] x_DataBase database object we will request
         * @param [in] x_strPCB PCBA name
         * @param [in] x_ParamsListMfr list of parameters for the manufacturing order
         * @param [in] x_ActSqlListDelivery actions to perform when the delivery sql list is updated
         * @param [in] x_ParamsListStockOnly list of parameters for the "Stock only" filter
         * @param [in] x_ParamsListSentOnly list of parameters for the "Sent only" filters
         * @param [in] x_ParamsListInPrep list of parameters for the "In prep. only" filters
         * @param [in] x_ParamsListSuppliedByMfr list of parameters for the "Supplied by MFR" filter
         * @param [in] x_ParamsListSynthesis list of parameters for the "Synthesis", "Remaining" and "To return" filters
         * @param [in] x_ParamsListAll list of parameters for the "All" filter
         * @param [in] x_ParamsListReturned list of parameters for the "Returned" filter
         * @param [in] x_ActMfrOrder actions for the 3 button areas
         * @param [in] x_ExcelParamsStockOnly Config for excel export of the Stock only list
         * @param [in] x_ExcelParamsSentOnly Config for excel export of the Sent only list
         * @param [in] x_ExcelParamsInPrep Config for excel export of the In prep. list
         * @param [in] x_ExcelParamsSuppliedByMfr Config for excel export of the Supplied by MFR list
         * @param [in] x_ExcelParamsSynthesis Config for excel export of the Synthesis list
         * @param [in] x_ExcelParamsAll Config for excel export of the All list
         * @param [in] x_ExcelParamsReturned Config for excel export of the Returned list
         * @param [in] x_ExcelParamsRemaining Config for excel export of the Remaining list
         * @param [in] x_ExcelParamsToReturn Config for excel export of the To return list
         * @param [in] x_ExcelParamsDN Config for excel export of the PT stock prepared for a DN
         *****************************************************************************************/
        public ManufacturingOrder(ManageDataBase x_DataBase, String x_strPCB, 
            SqlListParameters x_ParamsListMfr, ActionSQlList x_ActSqlListDelivery,
            /*combobox STD only*/ SqlListParameters x_ParamsListStockOnly, SqlListParameters x_ParamsListSentOnly, SqlListParameters x_ParamsListInPrep, SqlListParameters x_ParamsListSuppliedByMfr, SqlListParameters x_ParamsListSynthesis, SqlListParameters x_ParamsListAll, SqlListParameters x_ParamsListReturned,
            /*Action for the 3 buttons area*/ MainActionMfrOrder x_ActMfrOrder,
            /*PDF and excel exports config*/ ExportExcel x_ExcelParamsStockOnly, ExportExcel x_ExcelParamsSentOnly, ExportExcel x_ExcelParamsInPrep, ExportExcel x_ExcelParamsSuppliedByMfr, ExportExcel x_ExcelParamsSynthesis, ExportExcel x_ExcelParamsAll, ExportExcel x_ExcelParamsReturned, ExportExcel x_ExcelParamsRemaining, ExportExcel x_ExcelParamsToReturn, ExportExcel x_ExcelParamsDN
            )
        {
            // Must run first: every later statement assigns to controls that InitializeComponent
            // creates.
            InitializeComponent();
            /*Connected database*/
            m_ConnectedDataBase = x_DataBase;
            // Set before any request is built, because ManageSpecialChar and GetAllWrongSC_PN both
            // read PCBASelected.
            PCBASelected = x_strPCB;

            m_ParamsListStockOnly = x_ParamsListStockOnly;
            m_ParamsListSentOnly = x_ParamsListSentOnly;
            m_ParamsListInPrep = x_ParamsListInPrep;
            m_ParamsListSuppliedByMfr = x_ParamsListSuppliedByMfr;
            m_ParamsListSynthesis = x_ParamsListSynthesis;
            m_ParamsListAll = x_ParamsListAll;
            m_ParamsListReturned = x_ParamsListReturned;

            m_ExcelParamsStockOnly = x_ExcelParamsStockOnly;
            m_ExcelParamsSentOnly = x_ExcelParamsSentOnly;
            m_ExcelParamsInPrep = x_ExcelParamsInPrep;
            m_ExcelParamsSuppliedByMfr = x_ExcelParamsSuppliedByMfr;
            m_ExcelParamsSynthesis = x_ExcelParamsSynthesis;
            m_ExcelParamsAll = x_ExcelParamsAll;
            m_ExcelParamsReturned = x_ExcelParamsReturned;
            m_ExcelParamsRemaining = x_ExcelParamsRemaining;
            m_ExcelParamsToReturn = x_ExcelParamsToReturn;
            m_ExcelParamsDN = x_ExcelParamsDN;

            /*Init method to help on request*/
            m_RequestSimplifier = new RequestSimplifier(m_ConnectedDataBase);
            // Both helpers share the form's connection.
            m_StockManagement = new ManageStock(m_ConnectedDataBase);

            /*Mfr list*/
            m_SqlListMfr.Params = x_ParamsListMfr.SqlList;
            m_SqlListMfr.ConnectedDataBase = m_ConnectedDataBase;
            // Selecting a row in the upper list runs the reset logic in
            // RefreshBOMOnMfrListIndexChanged, which also reloads the delivery list.
            m_SqlListMfr.ActionOnList.m_ActSelectedIndexChanged = () => {
                RefreshBOMOnMfrListIndexChanged();
            };

            /*Stock user list*/
            m_SqlListDelivery.Params = m_ParamsListStockOnly.SqlList;
            // Starts on the "Stock only" parameters. UpdateSqlList replaces both Params and
            // m_ParamsSmartList on every reload to match the current mode.
            m_SqlListDelivery.m_ParamsSmartList = m_ParamsListStockOnly.SmartSqlList;
            m_SqlListDelivery.ConnectedDataBase = m_ConnectedDataBase;
            m_SqlListDelivery.ActionOnList = x_ActSqlListDelivery;

            /*Init combobox*/
            m_CBQtyFilter.DropDownStyle = ComboBoxStyle.DropDownList;
            // These texts are the mode keys. The switches in UpdateSqlList and ExportCurrentTable,
            // the tests in UpdateFilter and the keys of m_DictionaryEnBtn all compare against them
            // literally, so renaming one item means renaming it everywhere.
            m_CBQtyFilter.Items.AddRange(new object[] {"All", 
                                                        "Stock only", "Sent only (ALL DNs)", "Sent only", "In prep. only (ALL DNs)", "In prep. only", "Supplied by MFR", "Remaining", "Synthesis", "To return", "Returned" });
            // Set before InitEvent attaches SelectedIndexChanged, so this initial choice triggers
            // no load. With DropDownList style, setting Text selects the matching item.
            m_CBQtyFilter.Text = "Synthesis";

            m_CBFilter.DropDownStyle = ComboBoxStyle.DropDownList;
            // Criteria filters. The two "Stock Level" entries parse the criteria text as a number,
            // and "Location", "Qty OK", "Qty KO" and the Stock Level entries are applied to the
            // loaded table rather than to the SQL request.
            m_CBFilter.Items.AddRange(new object[] {"Part Number",
                                                        "Description","Location","Qty OK","Qty KO","Stock Level KO (>crit)", "Stock Level KO % (>crit)" });
            m_CBFilter.Text = "Part Number";

            /*Button list and abilities*/
            m_ActMfrOrder = x_ActMfrOrder;
            // Each list's count decides how many buttons an area creates. ChangeParameter then
            // gives each created button its settings from the same list.
            List<STParamsButton> l_paramsList1 = x_ActMfrOrder.InitListMfrOrderBtnArea();
            List<STParamsButton> l_paramsList2 = x_ActMfrOrder.InitListMfrOrderBtnAreaRight();
            List<STParamsButton> l_paramsList3 = x_ActMfrOrder.InitListMfrOrderBtnAreaBottom();
            m_BtnArea = new CreateButtonArea(m_PanelBtnArea);
            m_BtnArea.PaddingHorizontal = 10;
            m_BtnArea.WidthButton = 110;
            // One button per column for the two top areas. The bottom area below uses two per
            // column.
            m_BtnArea.NbBtnPerCol = 1;
            m_BtnArea.CreateButton(l_paramsList1.Count);
            m_BtnArea.ChangeParameter(l_paramsList1);
            // The panel takes the size the area computed, so ResizeComponents can place the
            // following controls against it.
            m_PanelBtnArea.Size = m_BtnArea.GetSize();

            m_BtnAreaRight = new CreateButtonArea(m_PanelBtnRight);
            m_BtnAreaRight.PaddingHorizontal = 10;
            m_BtnAreaRight.WidthButton = 90;
            m_BtnAreaRight.NbBtnPerCol = 1;
            m_BtnAreaRight.CreateButton(l_paramsList2.Count);
            m_BtnAreaRight.ChangeParameter(l_paramsList2);
            m_PanelBtnRight.Size = m_BtnAreaRight.GetSize();

            m_BtnAreaBottom = new CreateButtonArea(m_PanelBottom);
            m_BtnAreaBottom.PaddingHorizontal = 15;
            m_BtnAreaBottom.WidthButton = 150;
            m_BtnAreaBottom.NbBtnPerCol = 2;
            m_BtnAreaBottom.CreateButton(l_paramsList3.Count);
            m_BtnAreaBottom.ChangeParameter(l_paramsList3);
            m_PanelBottom.Size = m_BtnAreaBottom.GetSize();
            /*Wrong SC_PN*/
            m_astrWrongSC_PN = m_RequestSimplifier.GetAllWrongSC_PN(PCBASelected, true);
            if (m_astrWrongSC_PN.Length != 0)
            {
                // The verb follows the count: 1 gives "There is 1 wrong SC_PN" and 3 gives "There
                // are 3 wrong SC_PN". The message also quotes the qty-filter label text.
                MessageDetails.Show("Error SC_PN", String.Format("There {0} {1} wrong SC_PN\nMore details in {2} Stock (or all)", m_astrWrongSC_PN.Length > 1 ? "are" : "is", m_astrWrongSC_PN.Length, m_lbQtyFilter.Text),
                m_astrWrongSC_PN, MessageBoxIcon.Error, false
                );
            }
            // Must exist before UpdateEnableButton is called just below and before any list
            // selection runs RefreshBOMOnMfrListIndexChanged, both of which index this dictionary.
            InitDictionaryEnableButton();

            ToolTip l_tt1 = new ToolTip();
            l_tt1.SetToolTip(m_CheckBoxOnOrder, "Enable to filter with 'On Order' stock : Checked=>Only OnOrder&Filter, Unchecked=>Exclude all OnOrder, Undetermined=>Standard Stock + OnOrder&Filter.\nFilter is on the 'PCBA prod.' field");
            ToolTip l_ttPaterNoster = new ToolTip();
            l_ttPaterNoster.SetToolTip(m_CheckBoxPaterNoster, "Enable to filter with Pater Noster (Cabinet/Shelf = 'PT') stock : Checked=>Only PT Stock, Unchecked=>Exclude all PT Stock, Undetermined=>PT+Standard Stock");
            ToolTip l_tt2 = new ToolTip();
            l_tt2.SetToolTip(m_CheckBoxReserved, "Enable to filter with or without or whatever the state of 'Reserved' stock : Checked=>Only Reserved&Filter, Unchecked=>Exclude all Reserved, Undetermined=>Standard Stock + Reserved&Filter.\nFilter is on the 'Cabinet/Shelf' field");
            ToolTip l_tt3 = new ToolTip();
            l_tt3.SetToolTip(m_txtPCBAforPotReturn, "Enter here the PCBA in order to search for the potential return PN re-affect");
            // The order matters: buttons are set for the initial "Synthesis" mode, the form is
            // shown, InitEvent attaches handlers and performs the first load, and only then is the
            // layout computed against the loaded lists.
            UpdateEnableButton();
            Show();
            InitEvent();
            ResizeComponents();
        }
        /*****************************************************************************************
		 * @brief to perform several action when the mfr order change
         *        it should not be used when user navigates between DN unless they changes the mfr order name (see lock sql list)
         *        it is not just a refresh, more a way to reset the view
         *****************************************************************************************/
        private void RefreshBOMOnMfrListIndexChanged() {
            // The view is reset to "Synthesis" only when a non-null order differs from the stored
            // one. If the text actually changes, the combo box's SelectedIndexChanged handler runs
            // RefreshForQtyFilter, and UpdateFilter at the end of this method reloads as well.
            if (m_OldSelectedMFGOrder != m_SqlListMfr.GetData("MFG Order") && m_SqlListMfr.GetData("MFG Order") != null)
            {
                m_OldSelectedMFGOrder = m_SqlListMfr.GetData("MFG Order");
                m_CBQtyFilter.Text = "Synthesis";
            }

            UpdateEnableButton();
            // The send button's caption follows the selected DN's state. The null-conditional call
            // skips this while the right button area does not exist yet.
            if (IsDNSent) m_BtnAreaRight?.ChangeText(m_ActMfrOrder.IndexButtonSendDN, "UnSend DN"); else m_BtnAreaRight?.ChangeText(m_ActMfrOrder.IndexButtonSendDN, "Send DN");
            // The criteria are cleared unless RefreshMfrList has lowered m_clearCriteria to keep
            // them during its refresh.
            if (m_clearCriteria)  m_TBCriteria.Text = "";            
            UpdateFilter();
        }
        /*****************************************************************************************
		 * @brief init the event of the interface
         *****************************************************************************************/
        private void InitEvent()
        {
            // Changing the mode reloads the list, re-enables the buttons and adjusts the MFR
            // supply button caption.
            m_CBQtyFilter.SelectedIndexChanged += new System.EventHandler((sender, e) =>
            {
                RefreshForQtyFilter();    
            });
            // The criteria are applied only when Enter is pressed, not on every keystroke.
            m_TBCriteria.KeyDown += new KeyEventHandler((sender, x_Keys) =>
            {
                if (x_Keys.KeyData == Keys.Return)
                {
                    UpdateFilter();
                }
            });
            m_CBFilter.SelectedIndexChanged += new System.EventHandler((sender, e) =>
            {
                // For "Location" the PT checkbox is forced to Indeterminate and disabled under the
                // mask, so its own handler does not reload. UpdateFilter below then reloads once.
                if (m_CBFilter.Text == "Location")
                {
                    m_updateMask = true;
                    m_CheckBoxPaterNoster.CheckState = CheckState.Indeterminate;
                    m_CheckBoxPaterNoster.Enabled = false;
                    m_updateMask = false;
                }
                else m_CheckBoxPaterNoster.Enabled = true;
                UpdateFilter();
            });            
            // The three stock checkboxes keep at most one of them in the Checked state. When this
            // one becomes Checked, any other that is Checked drops to Indeterminate under the
            // mask. Example: Reserved Checked, then On Order checked: Reserved becomes
            // Indeterminate and only one reload happens.
            m_CheckBoxOnOrder.CheckStateChanged += new EventHandler((sender, e) =>
            {
                if (!m_updateMask)
                {
                    if (m_CheckBoxOnOrder.CheckState == CheckState.Checked)
                    {
                        m_updateMask = true;
                        if (m_CheckBoxPaterNoster.CheckState == CheckState.Checked) m_CheckBoxPaterNoster.CheckState = CheckState.Indeterminate;
                        if (m_CheckBoxReserved.CheckState == CheckState.Checked) m_CheckBoxReserved.CheckState = CheckState.Indeterminate;
                        m_updateMask = false;
                    }
                    // true keeps the delivery list near the previously selected row after the
                    // reload.
                    UpdateFilter(true);
                }
            });
            // Enter in the on-order criteria reapplies the filter and keeps the row position, in
            // the same way as the reserved criteria box below.
            m_txtOnOrderCriteria.KeyDown += new KeyEventHandler((sender, x_Keys) =>
            {
                if (x_Keys.KeyData == Keys.Return)
                {
                    UpdateFilter(true);
                }
            });
            // Same exclusivity rule as the On Order handler, seen from the PT checkbox.
            m_CheckBoxPaterNoster.CheckStateChanged += new EventHandler((sender, e) =>
            {
                if (!m_updateMask)
                {
                    if (m_CheckBoxPaterNoster.CheckState == CheckState.Checked)
                    {
                        m_updateMask = true;
                        if (m_CheckBoxOnOrder.CheckState == CheckState.Checked) m_CheckBoxOnOrder.CheckState = CheckState.Indeterminate;
                        if (m_CheckBoxReserved.CheckState == CheckState.Checked) m_CheckBoxReserved.CheckState = CheckState.Indeterminate;
                        m_updateMask = false;
                    }
                    UpdateFilter(true);
                }
            });
            m_txtReservedCriteria.KeyDown += new KeyEventHandler((sender, x_Keys) =>
            {
                if (x_Keys.KeyData == Keys.Return)
                {
                    UpdateFilter(true);
                }
            });
            // Same exclusivity rule as the On Order handler, seen from the Reserved checkbox.
            m_CheckBoxReserved.CheckStateChanged += new EventHandler((sender, e) =>
            {
                if (!m_updateMask)
                {
                    if (m_CheckBoxReserved.CheckState == CheckState.Checked)
                    {
                        m_updateMask = true;
                        if (m_CheckBoxPaterNoster.CheckState == CheckState.Checked) m_CheckBoxPaterNoster.CheckState = CheckState.Indeterminate;
                        if (m_CheckBoxOnOrder.CheckState == CheckState.Checked) m_CheckBoxOnOrder.CheckState = CheckState.Indeterminate;
                        m_updateMask = false;
                    }
                    UpdateFilter(true);
                }
            });
            // First load of the upper list and, through RefreshForQtyFilter, of the delivery list.
            RefreshMfrList(false);
            // When the order list has no rows, UpdateFilter is run once more on the empty
            // selection.
            if (m_SqlListMfr.TotalRow <= 0) {
                UpdateFilter();
            }
        }
        /*****************************************************************************************
		 * @brief Resize method for components
         *****************************************************************************************/
        private void ResizeComponents()
        {
            // Lays out the controls from top to bottom, each placed relative to the one before it.
            // 20 is the horizontal gap between filter controls and the vertical offset of the
            // filter row under the button panel.
            int l_iXTBCriteria = 20;
            int l_iYTBCriteria = 20;
            // Centres the title and PCBA labels as one block. Example: form width 1268, title 585
            // and PCBA 141 wide give x = (1268-585-141)/2 = 271.
            m_lbTitle.Location = new Point((Size.Width - m_lbTitle.Size.Width - m_lbTitlePCBA.Size.Width)/2, 0);
            // The PCBA label is centred vertically on the larger title: with heights 32 and 25,
            // the integer offset is (32-25)/2 = 3.
            m_lbTitlePCBA.Location = new Point(m_lbTitle.Location.X + m_lbTitle.Size.Width, m_lbTitle.Location.Y + (m_lbTitle.Size.Height - m_lbTitlePCBA.Size.Height)/2);
            m_lbTitleSqlListMfr.Location = new Point(0, m_lbTitlePCBA.Location.Y + m_lbTitlePCBA.Size.Height + 10);
            m_SqlListMfr.Location = new Point(0, m_lbTitleSqlListMfr.Location.Y + m_lbTitleSqlListMfr.Size.Height);
            // The upper list takes the full form width, with 180 as the requested height.
            m_SqlListMfr.AdjustSize(new Size(Size.Width, 180));

            m_PanelBtnArea.Location = new Point(0, m_SqlListMfr.Size.Height + m_SqlListMfr.Location.Y);

            m_lbCriteria.Location = new Point(10, l_iYTBCriteria + m_PanelBtnArea.Location.Y + m_PanelBtnArea.Size.Height);
            // Text boxes and combo boxes sit 3 pixels higher than their labels so the text lines
            // up; each label is followed by a 3-pixel gap.
            m_TBCriteria.Location = new Point(3 + m_lbCriteria.Location.X + m_lbCriteria.Size.Width, m_lbCriteria.Location.Y - 3);
            m_lbFilter.Location = new Point(l_iXTBCriteria + m_TBCriteria.Location.X + m_TBCriteria.Size.Width, m_lbCriteria.Location.Y);
            m_CBFilter.Location = new Point(3 + m_lbFilter.Location.X + m_lbFilter.Size.Width, m_TBCriteria.Location.Y);
            m_lbQtyFilter.Location = new Point(l_iXTBCriteria + m_CBFilter.Location.X + m_CBFilter.Size.Width, m_lbCriteria.Location.Y);
            m_CBQtyFilter.Location = new Point(3 + m_lbQtyFilter.Location.X + m_lbQtyFilter.Size.Width, m_TBCriteria.Location.Y);
            m_CheckBoxOnOrder.Location = new Point(l_iXTBCriteria + m_CBQtyFilter.Location.X + m_CBQtyFilter.Size.Width, m_lbCriteria.Location.Y + 1);
            m_txtOnOrderCriteria.Location = new Point(l_iXTBCriteria + m_CheckBoxOnOrder.Location.X + m_CheckBoxOnOrder.Size.Width, m_CheckBoxOnOrder.Location.Y - 1);

            // The delivery list starts directly under the filter row, with 500 as its requested
            // height.
            m_SqlListDelivery.Location = new Point(0, m_CBQtyFilter.Location.Y + m_CBQtyFilter.Size.Height);
            m_SqlListDelivery.AdjustSize(new Size(Size.Width, 500));

            m_PanelBottom.Location = new Point(0, m_SqlListDelivery.Location.Y + m_SqlListDelivery.Size.Height);
            // The right button panel is aligned to the right edge of the bottom panel, at the same
            // height as the left button panel.
            m_PanelBtnRight.Location = new Point(m_PanelBottom.Location.X + m_PanelBottom.Size.Width - m_PanelBtnRight.Size.Width, m_PanelBtnArea.Location.Y);            
            // The PCBA-for-return box is right-aligned with the bottom panel on the criteria row,
            // and its label sits just to its left.
            m_txtPCBAforPotReturn.Location = new Point(m_PanelBottom.Location.X + m_PanelBottom.Size.Width - m_txtPCBAforPotReturn.Size.Width, m_lbCriteria.Location.Y - 3);            
            m_lbPCBAforPotReturn.Location = new Point(m_txtPCBAforPotReturn.Location.X - m_lbPCBAforPotReturn.Size.Width, m_txtPCBAforPotReturn.Location.Y + 2);
            // The reserved row is 21 pixels under the criteria row, aligned with the on-order
            // controls above it.
            m_txtReservedCriteria.Location = new Point(m_txtOnOrderCriteria.Location.X, m_lbCriteria.Location.Y + 21);
            m_CheckBoxReserved.Location = new Point(m_CheckBoxOnOrder.Location.X, m_txtReservedCriteria.Location.Y + 2);
            // The PT checkbox is placed to the left of Reserved, separated by the same 20-pixel
            // gap.
            m_CheckBoxPaterNoster.Location = new Point(m_CheckBoxReserved.Location.X - l_iXTBCriteria - m_CheckBoxPaterNoster.Size.Width, m_CheckBoxReserved.Location.Y);
            // The form height is fitted to the bottom panel plus a 50-pixel margin; the width is
            // unchanged.
            Size = new Size(Size.Width, m_PanelBottom.Location.Y + m_PanelBottom.Height + 50);
        }
        /*****************************************************************************************
		 * @brief Refresh the MFR order list
         * @param [in] x_BOMorderOnly only update the filter (because more optimized)
         * @param [in] x_sameMfrOrderListIndex is to keep the same order selected after refresh
		 *****************************************************************************************/
        public void RefreshMfrList(bool x_BOMorderOnly, bool x_sameMfrOrderListIndex = false)
        {
            // The delivery list's selection and row count are saved so the selection can be
            // restored after the reload.
            int l_selectedRow = m_SqlListDelivery.CurrentRowSelect;
            int l_oldTotalRow = m_SqlListDelivery.TotalRow;
            if (!x_BOMorderOnly)
            {
                int l_oldSelRow = m_SqlListMfr.CurrentRowSelect;
                // m_clearCriteria is set before the upper list is reloaded, so any
                // RefreshBOMOnMfrListIndexChanged that runs during this refresh keeps the criteria
                // when the same order must stay selected.
                m_clearCriteria = !x_sameMfrOrderListIndex;
                string l_request = MySQLRequestCreator.SelectInMultitable(m_SqlListMfr.Params);
                l_request = l_request.Replace("$CurrentPCB", PCBASelected);
                // The upper list is rebuilt from its parameters, with $CurrentPCB replaced by the
                // PCBA name.
                m_SqlListMfr.CurrentDataTable = m_ConnectedDataBase.SendRequest(l_request);
                // Restores the previously selected order row by index only, so it lands on a
                // different order if rows were inserted above it.
                if (x_sameMfrOrderListIndex) m_SqlListMfr.GoToRow(l_oldSelRow, true);
            } else
            {
                // A BOM-only refresh never reloads the upper list and always keeps the criteria.
                m_clearCriteria = false;
            }
            RefreshForQtyFilter();
            // The old row index is shifted by the change in row count. Example: row 10 was
            // selected, and 40 rows became 43, so row 13 is selected.
            m_SqlListDelivery.GoToRow(l_selectedRow + (m_SqlListDelivery.TotalRow - l_oldTotalRow), true);
            // Set back so that later user selections in the upper list clear the criteria again.
            m_clearCriteria = true;
            ResizeComponents();
        }
        /*****************************************************************************************
		 * @brief Refresh the when it is required
         *****************************************************************************************/
        private void RefreshForQtyFilter() {
            UpdateFilter();
            UpdateEnableButton();
            // In "Remaining" and "Synthesis" the button reads "Set MFR supply"; in every other
            // mode it reads "Reset MFR supply". Its enabled state comes from UpdateEnableButton
            // just above.
            if (m_CBQtyFilter.Text.ToUpper() == "Remaining".ToUpper() || m_CBQtyFilter.Text.ToUpper() == "Synthesis".ToUpper()) m_BtnAreaBottom.ChangeText(m_ActMfrOrder.IndexButtonSetResetMFRSupply, "Set MFR supply"); else m_BtnAreaBottom.ChangeText(m_ActMfrOrder.IndexButtonSetResetMFRSupply, "Reset MFR supply");
        }
        /*****************************************************************************************
		 * @brief Refresh the bom list with a specific data table
		 *****************************************************************************************/
        private void RefreshList(DataTable x_DataTableToDisplay)
        {
            // Displays the given table and resizes the list to the form width.
            m_SqlListDelivery.CurrentDataTable = x_DataTableToDisplay;
            m_SqlListDelivery.AdjustSize(new Size(Size.Width, 500));
        }
        /*****************************************************************************************
		 * @brief Update the delivery list depending on the qty filter
         * @param [in] x_strCondition user condition
         * @param [in] x_bCondOnDataTable apply the condition on the data table instead of the request
		 *****************************************************************************************/
        private void UpdateSqlList(String x_strCondition = "", bool x_bCondOnDataTable = false)
        {
            // The busy cursor is shown while the requests run and restored by DefaultCursor at the
            // end.
            Utils.WaitCursor();
            
            DataTable l_DataTable = null, l_DataTableExtra = null;
            String l_strRequest;
            String l_strRequestInPrep = "";
            // DataTable.Select filters used below: a positive remaining quantity means still to
            // prepare, and a negative one means more has been prepared or sent than required.
            String l_strCompletePrep = "`Remaining Qty to prepare` > 0";
            String l_strMissingInPrep = "`Remaining Qty to prepare` < 0";
            // Chooses the list parameters by mode. The "(ALL DNs)" variants share parameters with
            // their single-DN counterparts; the single-DN restriction is added after the
            // placeholders are filled.
            switch (m_CBQtyFilter.Text)
            {
                case "Stock only":
                    /*Sql list parameters*/
                    m_SqlListDelivery.m_ParamsSmartList = m_ParamsListStockOnly.SmartSqlList;
                    m_SqlListDelivery.Params = m_ParamsListStockOnly.SqlList;
                    break;
                case "Sent only (ALL DNs)":
                case "Sent only":
                    m_SqlListDelivery.m_ParamsSmartList = m_ParamsListSentOnly.SmartSqlList;
                    m_SqlListDelivery.Params = m_ParamsListSentOnly.SqlList;
                    break;
                case "In prep. only":
                case "In prep. only (ALL DNs)":
                    m_SqlListDelivery.m_ParamsSmartList = m_ParamsListInPrep.SmartSqlList;
                    m_SqlListDelivery.Params = m_ParamsListInPrep.SqlList;
                    break;
                case "Supplied by MFR":
                    m_SqlListDelivery.m_ParamsSmartList = m_ParamsListSuppliedByMfr.SmartSqlList;
                    m_SqlListDelivery.Params = m_ParamsListSuppliedByMfr.SqlList;
                    break;
                case "Synthesis":
                case "Remaining":
                case "To return":
                    m_SqlListDelivery.m_ParamsSmartList = m_ParamsListSynthesis.SmartSqlList;
                    m_SqlListDelivery.Params = m_ParamsListSynthesis.SqlList;
                    break;
                case "All":
                    m_SqlListDelivery.m_ParamsSmartList = m_ParamsListAll.SmartSqlList;
                    m_SqlListDelivery.Params = m_ParamsListAll.SqlList;
                    break;
                case "Returned":
                    m_SqlListDelivery.m_ParamsSmartList = m_ParamsListReturned.SmartSqlList;
                    m_SqlListDelivery.Params = m_ParamsListReturned.SqlList;
                    break;
                default: /*shouldn't happen, it is a security*/
                    MessageBox.Show("Error switch\nParameters not found in ManufacturingOrder.cs l178", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    break;
            }
            // The SELECT is built from the chosen parameters. String.Replace inserts a condition
            // in front of every "WHERE" in the request, not only the first.
            l_strRequest = MySQLRequestCreator.SelectInMultitable(m_SqlListDelivery.Params);
            // Only SQL-side conditions go into the request here; conditions flagged for the data
            // table are applied after loading.
            if (x_strCondition != "" && !x_bCondOnDataTable)
            {
                l_strRequest = l_strRequest.Replace("WHERE", $@"WHERE {x_strCondition} AND ").TrimEnd('D', 'N', 'A');
            }
            // Fills the placeholders ($CurrentPCBQty, $CurrentPCB, $SelectedMFGOrder and the
            // order/DN lists) and enables or disables the delivery list.
            l_strRequest = ManageSpecialChar(l_strRequest);

            if (m_CBQtyFilter.Text == "Sent only" || m_CBQtyFilter.Text == "In prep. only")
            {
                // Only the single-DN modes are restricted to the selected DN. With no DN selected,
                // the condition compares "DN N°" with the marker text "[Error no DN selected]".
                l_strRequest = l_strRequest.Replace("WHERE", $@"WHERE {MySQLRequestCreator.CreateCondition("BL", "DN N°", m_SqlListMfr.GetData("DN N°") == null ? "[Error no DN selected]" : m_SqlListMfr.GetData("DN N°"))} AND ").TrimEnd('D', 'N', 'A');
            }

            // The synthesis family starts from the required quantities keyed by Part Number. The
            // stock sums for the same part numbers, computed with the current checkbox filter, are
            // merged in. Setting primary keys makes Merge join columns onto rows with the same
            // part number instead of appending rows.
            if (m_CBQtyFilter.Text == "Synthesis" || m_CBQtyFilter.Text == "Remaining" || m_CBQtyFilter.Text == "To return")
            {
                l_DataTable = m_ConnectedDataBase.SendRequest(l_strRequest);
                l_DataTable.PrimaryKey = new DataColumn[] { l_DataTable.Columns["Part Number"] };
                l_DataTable = ManageDataTable.ConvertToInt64(l_DataTable);
                l_DataTableExtra = m_StockManagement.SumStockPN(ManageDataTable.DataColumn(l_DataTable, "Part Number"), getExtraFilter());
                l_DataTableExtra.PrimaryKey = new DataColumn[] { l_DataTableExtra.Columns["Part Number"] };
                l_DataTableExtra = ManageDataTable.ConvertToInt64(l_DataTableExtra);
                l_DataTable.Merge(l_DataTableExtra);

                // Builds the prepared/sent sum request for the same part numbers. "To return"
                // counts only DNs already sent, through $AllDNSent; the other two modes count
                // every DN of the order, through $AllDN.
                l_strRequestInPrep = m_StockManagement.SumSentInPrepRqst(ManageDataTable.DataColumn(l_DataTable, "Part Number"));
                if (m_CBQtyFilter.Text == "To return")
                {
                    l_strRequestInPrep = l_strRequestInPrep.Replace("WHERE", "WHERE `BOMorder`.`DN N°`='$AllDNSent' AND ").TrimEnd('D', 'N', 'A');
                } else
                {
                    l_strRequestInPrep = l_strRequestInPrep.Replace("WHERE", "WHERE `BOMorder`.`DN N°`='$AllDN' AND ").TrimEnd('D', 'N', 'A');
                }
                // Placeholders must be filled here, before the request is sent, because this
                // request did not go through the earlier ManageSpecialChar call.
                l_strRequestInPrep = ManageSpecialChar(l_strRequestInPrep);
                if (m_CBQtyFilter.Text == "Remaining" || m_CBQtyFilter.Text == "To return")
                {
                    // "Remaining" and "To return" count only rows not returned, and every part
                    // number that has a returned row (the same request with Returned='1') is
                    // removed from the table entirely.
                    l_strRequestInPrep = l_strRequestInPrep.Replace("WHERE", "WHERE `BOMorder`.`Returned`='0' AND ").TrimEnd('D', 'N', 'A');
                    l_DataTable = ManageDataTable.RemoveRows(l_DataTable, "Part Number", ManageDataTable.DataColumn(m_ConnectedDataBase.SendRequest(l_strRequestInPrep.Replace("`Returned`='0'", "`Returned`='1'")), "Part Number"));
                }
                l_DataTableExtra = m_ConnectedDataBase.SendRequest(l_strRequestInPrep);
                l_DataTableExtra.PrimaryKey = new DataColumn[] { l_DataTableExtra.Columns["Part Number"] };
                l_DataTableExtra = ManageDataTable.ConvertToInt64(l_DataTableExtra);
                l_DataTable.Merge(l_DataTableExtra);
                // Remaining Qty to prepare = Required Qty - In prep/Sent Qty. Example: 100
                // required and 120 prepared or sent gives -20. SetDefaultValue is applied to the
                // merged table, where rows can lack values from a table that had no entry for
                // their part number.
                l_DataTable = ManageDataTable.ComputeSubtract(l_DataTable, "Required Qty", new string[] { "In prep/Sent Qty" }, "Remaining Qty to prepare");
                l_DataTable = ManageDataTable.SetDefaultValue(l_DataTable);
            }

            if (m_CBQtyFilter.Text == "Remaining")
            {
                // "Remaining" keeps only parts with a positive remainder. When none match, Clone
                // returns an empty table with the same columns, since CopyToDataTable cannot be
                // called on an empty selection.
                l_DataTable = l_DataTable.Select(l_strCompletePrep).Any() ? l_DataTable.Select(l_strCompletePrep).CopyToDataTable() : l_DataTable.Clone();
            }
            if (m_CBQtyFilter.Text == "To return")
            {
                // "To return" shows nothing until the DN is sent. After that it keeps only parts
                // with a negative remainder, that is, over-prepared ones such as the -20 example
                // above.
                if (!IsDNSent) l_DataTable = l_DataTable.Clone();
                else {
                    l_DataTable = l_DataTable.Select(l_strMissingInPrep).Any() ? l_DataTable.Select(l_strMissingInPrep).CopyToDataTable() : l_DataTable.Clone();
                    l_DataTable = ManageDataTable.ComputeSubtract(l_DataTable, "Remaining Qty to prepare", 0);
                }
            }
            // "All" loads the base rows and merges in the sent, in-preparation and MFR-supplied
            // tables for the order.
            if (m_CBQtyFilter.Text == "All")
            {
                l_DataTable = m_ConnectedDataBase.SendRequest(l_strRequest);
                l_DataTable = ManageDataTable.ConvertToInt64(l_DataTable);
                l_DataTable.Merge(DataTableSent(""));
                l_DataTable.Merge(DataTableInPrep(""));
                l_DataTable.Merge(DataTableSupplied(""));
                l_DataTable = ManageDataTable.SetDefaultValue(l_DataTable);
            }

            // Every mode not handled above gets the plain result of the request.
            if (l_DataTable == null) {
                l_DataTable = m_ConnectedDataBase.SendRequest(l_strRequest); 
            }

            /*usual BOMorder filter*/
            if (x_strCondition != "" & x_bCondOnDataTable)
            {/*This route is for constraint on stock level specific variable*/
                String l_strCriteria = x_strCondition.Replace("Stock`.`","");
                l_strCriteria = l_strCriteria.Replace("`On Order`='0'", " `On Order`=false");
                l_strCriteria = l_strCriteria.Replace("`On Order`='1'", " `On Order`=true");
                l_strCriteria = l_strCriteria.Replace("`Reserved`='0'", " `Reserved`=false");
                l_strCriteria = l_strCriteria.Replace("`Reserved`='1'", " `Reserved`=true");
                l_strCriteria = l_strCriteria.Replace("`Cabinet/Shelf`", " `Location`");
                try {
                    l_DataTable = l_DataTable.Select(l_strCriteria).Any() ? l_DataTable.Select(l_strCriteria).CopyToDataTable() : l_DataTable.Clone();
                } catch (Exception) {
                    MessageBox.Show("Criteria error in SQL condition : '" + l_strCriteria + "'", "SQL request error");
                }
                
            }
            
            /*add the line for stock error*/
            if (m_astrWrongSC_PN.Length != 0 && (m_CBQtyFilter.Text.ToUpper() == "All".ToUpper() || m_CBQtyFilter.Text.ToUpper() == "Stock only".ToUpper()))
            {
                l_DataTable.PrimaryKey = null;
                l_DataTable.Columns["Part Number"].AllowDBNull = true;
                for (int i = 0; i < m_astrWrongSC_PN.Length; i++)
                {
                    l_DataTable.Rows.Add();
                    ManageDataTable.SafeActionColumn(() =>
                    {
                        l_DataTable.Rows[l_DataTable.Rows.Count-1]["Description"]=m_astrWrongSC_PN[i];
                    }
                    );
                }
            }
            // Renamed so that PotentialReturned and the "To return" export find the column under
            // this name.
            if(m_CBQtyFilter.Text == "To return") l_DataTable.Columns["Remaining Qty to prepare"].ColumnName = "Potential returned Qty";
            // Only rows with a positive required quantity are displayed in every mode; an empty
            // selection yields an empty clone.
            l_DataTable = l_DataTable.Select("`Required Qty` > 0").Any() ? l_DataTable.Select("`Required Qty` > 0").CopyToDataTable() : l_DataTable.Clone();
            RefreshList(l_DataTable);

            Utils.DefaultCursor();
        }
        /// <summary>
        /// get the extra filter to pass to the stockmanager
        /// </summary>
        /// <returns>the extra filter</returns>
        internal ManageStock.ExtraFilter getExtraFilter () {
            // Snapshot of the three stock checkboxes and the two criteria texts. SumStockPN and
            // CreateExtraCondition both receive it, so list conditions and stock sums use the same
            // stock filter.
            return new ManageStock.ExtraFilter() {
                    m_onOrder = m_CheckBoxOnOrder.CheckState,
                    m_onOrderCriteria = m_txtOnOrderCriteria.Text,
                    m_reserved = m_CheckBoxReserved.CheckState,
                    m_reservedCriteria = m_txtReservedCriteria.Text,
                    m_paterNoster = m_CheckBoxPaterNoster.CheckState,
                };
        }
        /*****************************************************************************************
		 * @brief Update user filter for the list
		 *****************************************************************************************/
        private void UpdateFilter(bool x_keepRow = false)
        {
            // The selection and row count are saved for x_keepRow. Conditions default to the
            // data-table route unless the filter case below sends them to SQL.
            int l_selectedRow = m_SqlListDelivery.CurrentRowSelect;
            int l_oldTotalRow = m_SqlListDelivery.TotalRow;
            String l_strCondition = "";
            bool l_OnDataTable = true;
            float l_fStock = 0;
            // Only the Stock Level filters need a number. Unparsable text is replaced by "0", and
            // the threshold then stays 0. Convert.ToSingle reads the text in the current culture.
            if (m_CBFilter.Text.Contains("Stock Level"))
            {
                try
                {
                    l_fStock = Convert.ToSingle(m_TBCriteria.Text);
                }
                catch
                {
                    m_TBCriteria.Text = "0";
                }
            }
            switch (m_CBFilter.Text)
            {
                case "Part Number":
                    // Part Number and Description conditions are put into the SQL request against
                    // the PartNumber table; an empty criteria text means no condition.
                    if (m_TBCriteria.Text != "") l_strCondition = MySQLRequestCreator.CreateCondition(new Condition { Table = "PartNumber", Restriction = "Part Number=" + m_TBCriteria.Text });
                    l_OnDataTable = false;
                    m_userFilter = l_strCondition;
                    break;
                case "Description":
                    if (m_TBCriteria.Text != "") l_strCondition = MySQLRequestCreator.CreateCondition(new Condition { Table = "PartNumber", Restriction = "Short Description=" + m_TBCriteria.Text });
                    l_OnDataTable = false;
                    m_userFilter = l_strCondition;
                    break;
                case "Location":
                    // Location is applied to the loaded table, where the location column exists.
                    if (m_TBCriteria.Text != "") l_strCondition = MySQLRequestCreator.CreateCondition(new Condition { Table = "", Restriction = "Location=" + m_TBCriteria.Text });
                    l_OnDataTable = true;
                    m_userFilter = l_strCondition;
                    break;
                case "Qty KO":
                    // A part is KO when what is still needed beyond what is prepared exceeds
                    // stock. Example: 100 required, 30 prepared and 60 in stock gives 70 > 60, so
                    // the part is KO.
                    l_strCondition = "(`Required Qty`-`In prep/Sent Qty`)>`Stock Qty`";
                    l_OnDataTable = true;
                    m_userFilter = "Qty KO";
                    break;
                case "Qty OK":
                    l_strCondition = "(`Required Qty`-`In prep/Sent Qty`)<=`Stock Qty`";
                    l_OnDataTable = true;
                    m_userFilter = "Qty OK";
                    break;
                default:
                    if (m_CBFilter.Text.Contains("Stock Level KO %"))
                    {
                        // A part is KO when the remaining need exceeds (100 - p)% of stock.
                        // Example: p = 10 gives 0.9, so a need of 95 against 100 in stock is KO
                        // (95 > 90). The invariant culture writes 0.9 with a dot so the expression
                        // parses.
                        l_strCondition = $"(`Required Qty`-`In prep/Sent Qty`)>{((100f - l_fStock) / 100f).ToString(System.Globalization.CultureInfo.InvariantCulture)}*`Stock Qty`";
                        l_OnDataTable = true;
                        m_userFilter = $"Stock Level KO > {m_TBCriteria.Text}%";
                    }
                    else if (m_CBFilter.Text.Contains("Stock Level KO"))
                    {
                        // A part is KO when need minus stock exceeds -n, that is, when less than n
                        // parts would be left. Example: n = 5, 100 in stock and a need of 96 gives
                        // -4 > -5, so the part is KO.
                        l_strCondition = $"(`Required Qty`-`Stock Qty`-`In prep/Sent Qty`)>'-{l_fStock.ToString(System.Globalization.CultureInfo.InvariantCulture)}'";
                        l_OnDataTable = true;
                        m_userFilter = $"Stock Level KO > {m_TBCriteria.Text}";
                    }
                    else MessageBox.Show("Error switch in ManufacturingOrder.cs l651", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    break;
            }
            //additional filters
            List<Condition> l_conds = new List<Condition>();
            string l_extra = m_StockManagement.CreateExtraCondition(l_conds, getExtraFilter());
            string l_cond = MySQLRequestCreator.CreateCondition(l_conds.ToArray(), true) + l_extra;
            if (l_cond != "") l_cond = " (" + l_cond + ") ";
            // In "Stock only" and "All" the stock condition is ANDed into the real condition. In
            // "Remaining" and "Synthesis" it is only added to the description, because those modes
            // apply it through SumStockPN. The other modes ignore the checkboxes.
            if (m_CBQtyFilter.Text == "Stock only" || m_CBQtyFilter.Text == "All")
            {
                if (l_strCondition != "" && l_cond != "") {
                    l_strCondition += " AND ";
                    m_userFilter += " AND ";
                }
                l_strCondition += l_cond;
                m_userFilter += l_cond;
            }
            else if (m_CBQtyFilter.Text == "Remaining" || m_CBQtyFilter.Text == "Synthesis")
            {
                if(l_strCondition != "" && l_cond != "") m_userFilter += " AND ";
                m_userFilter += l_cond;
            }
            // Emptying the criteria by hand ends the clear mode, so the shared button offers "get
            // PN" again.
            if (m_TSearchMode == SearchMode.ClearFilter && m_TBCriteria.Text == "")
            {
                m_TSearchMode = SearchMode.SearchPN;
                m_BtnAreaBottom.ChangeText(m_ActMfrOrder.IndexButtonGetPNClearFilter, "get PN(S+DClic)");
            }
            // An empty condition always goes the SQL route with no condition, whatever route the
            // filter case selected.
            if (l_strCondition != "")
                UpdateSqlList(l_strCondition, l_OnDataTable);
            else
                UpdateSqlList("", false);
            // Restores the selection shifted by the change in row count, as in RefreshMfrList.
            if(x_keepRow)m_SqlListDelivery.GoToRow(l_selectedRow + (m_SqlListDelivery.TotalRow - l_oldTotalRow), true);
        }
        /*****************************************************************************************
		 * @brief Manage special characters e.g.: block the sql list if mfr order error, set multiply by qty order...
         * @param [in] x_strRequest request to manage
         * @retval managed request
		 *****************************************************************************************/
        private String ManageSpecialChar (String x_strRequest)
        {
            String l_request = x_strRequest;
            int l_iMult = 0;
            // With no DN selected, or an order of type "PCB", the delivery list is disabled and
            // the multiplier stays 0. Otherwise the multiplier is the order's Boards Qty.
            if (string.IsNullOrEmpty(m_SqlListMfr.GetData("DN N°")) || m_SqlListMfr.GetData("Type") == "PCB")
                m_SqlListDelivery.Enabled = false;
            else
            {
                l_iMult = Convert.ToInt32(m_SqlListMfr.GetData("Boards Qty"));
                m_SqlListDelivery.Enabled = true;
            }
            // $CurrentPCBQty becomes, for example, "25*" with 25 boards, so the expression that
            // follows is multiplied by the board count. The form with a leading backtick is
            // replaced first, so that backtick is consumed too.
            l_request = l_request.Replace("`$CurrentPCBQty", l_iMult.ToString() + "*");
            l_request = l_request.Replace("$CurrentPCBQty", l_iMult.ToString() + "*");
            l_request = l_request.Replace("$CurrentPCB", PCBASelected);
            l_request = l_request.Replace("$SelectedMFGOrder", m_SqlListMfr.GetData("MFG Order"));
            // The order is needed: "$AllDN" is a prefix of "$AllDNSent", and SetConditionAllDN
            // replaces both placeholders. Handling $AllDNSent first, with the Sent=1 condition,
            // keeps it from being filled with every DN of the order.
            l_request = l_request.Contains("$AllMFGOrder") ? SetConditionAllMFGorder(l_request) : l_request;
            l_request = l_request.Contains("$AllDNSent") ? SetConditionAllDN(l_request, MySQLRequestCreator.CreateCondition("BL", "Sent", "1")): l_request;
            l_request = l_request.Contains("$AllDN") ? SetConditionAllDN(l_request, "") : l_request;

            return l_request; 
        }
        /*****************************************************************************************
		 * @brief Set a condition with All SelectedMFGOrder to perform sql request
         * @param [in] x_strRequest query
         * @retval request
		 *****************************************************************************************/
        private String SetConditionAllMFGorder (String x_strRequest)
        {
            // Turns "='$AllMFGOrder'" into an in(...) list of every order shown in the upper list.
            // Example: orders O1 and O2 give "in('O1','O2')". With no orders the list holds a
            // single marker text.
            String l_str = "in(";
            String[] l_listMFGOrder = m_SqlListMfr.GetColumn("MFG Order");
            l_str += l_listMFGOrder.Length == 0 ? "'[Error no MFG Order Selected]'" : "";
            for(int i = 0; i < l_listMFGOrder.Length; i++)
            {
                l_str += $"'{l_listMFGOrder[i]}'";
                if (i != l_listMFGOrder.Length - 1)
                {
                    l_str += ",";
                }
            }
            return x_strRequest.Replace("='$AllMFGOrder'", l_str+")");
        }
        /*****************************************************************************************
		 * @brief Set a condition with all DN of the selected order to perform sql request, depending on x_strCondition
         * @param [in] x_strRequest query
         * @param [in] x_strCondition condition on dn
         * @retval request
		 *****************************************************************************************/
        private String SetConditionAllDN (String x_strRequest, String x_strCondition)
        {
            String l_str = "in(";
            // Lists the DNs of the selected order that match x_strCondition (for example Sent=1);
            // with no order selected the list is empty. Example: DNs 7 and 9 give "in('7','9')",
            // and an empty list gives a single marker text.
            String[] l_listDN = SelectedMFGOrder == null ? new string[0] : m_RequestSimplifier.GetDNFromMfgOrder(SelectedMFGOrder, x_strCondition);
            l_str += l_listDN.Length == 0 ? "'[Error no DN Selected]'" : "";
            for(int i = 0; i < l_listDN.Length; i++)
            {
                l_str += $"'{l_listDN[i]}'";
                if (i != l_listDN.Length - 1)
                {
                    l_str += ",";
                }
            }
            // Both DN placeholders receive the same list, whichever condition built it.
            x_strRequest = x_strRequest.Replace("='$AllDNSent'", l_str + ")");
            x_strRequest = x_strRequest.Replace("='$AllDN'", l_str + ")");
            return x_strRequest;
        }
        /*****************************************************************************************
		 * @brief Get the List of all Sent PN . This List doesn't depend on the DN selected
         * @param [in] x_condition condition string, recommended "" if condition is in m_ParamsListSentOnly
		 *****************************************************************************************/
        private DataTable DataTableSent(String x_condition = "")
        {
            DataTable l_DataTable;
            // Always uses the sent-only parameters, whatever the current mode. The result is
            // passed through ConvertToInt64 like every table merged in UpdateSqlList.
            String l_request = MySQLRequestCreator.SelectInMultitable(m_ParamsListSentOnly.SqlList);
            if (x_condition != "") l_request = l_request.Replace("WHERE", $@"WHERE {x_condition} AND ").TrimEnd('D', 'N', 'A');
            l_request = ManageSpecialChar(l_request);            
            l_DataTable = m_ConnectedDataBase.SendRequest(l_request);
            return ManageDataTable.ConvertToInt64(l_DataTable);
        } // end DataTableSent
        /*****************************************************************************************
		 * @brief Get the list of all PN in Prep, this list doesn't depend on the DN selected
         * @param [in] x_condition condition string, recommended "" if condition is in m_ParamsListInPrep
		 *****************************************************************************************/
        private DataTable DataTableInPrep(String x_condition)
        {
            DataTable l_DataTable;            
            // Same steps as DataTableSent, with the in-preparation parameters.
            String l_request = MySQLRequestCreator.SelectInMultitable(m_ParamsListInPrep.SqlList);
            if (x_condition != "") l_request = l_request.Replace("WHERE", $@"WHERE {x_condition} AND ").TrimEnd('D', 'N', 'A');
            l_request = ManageSpecialChar(l_request);         
            l_DataTable = m_ConnectedDataBase.SendRequest(l_request);
            return ManageDataTable.ConvertToInt64(l_DataTable);
        } // end DataTableInPrep
        /*****************************************************************************************
		 * @brief Get the list of all PN SuppliedByMfr, this list doesn't depend on the DN selected
         * @param [in] x_condition condition string, recommended "" if condition is in m_ParamsListSuppliedByMfr
		 *****************************************************************************************/
        private DataTable DataTableSupplied(String x_condition)
        {
            DataTable l_DataTable;            
            // Same steps as DataTableSent, with the MFR-supplied parameters.
            String l_request = MySQLRequestCreator.SelectInMultitable(m_ParamsListSuppliedByMfr.SqlList);
            if (x_condition != "") l_request = l_request.Replace("WHERE", $@"WHERE {x_condition} AND ").TrimEnd('D', 'N', 'A');
            l_request = ManageSpecialChar(l_request);           
            l_DataTable = m_ConnectedDataBase.SendRequest(l_request);
            return ManageDataTable.ConvertToInt64(l_DataTable);
        } // end DataTableSupplied
        /*****************************************************************************************
         * @brief Export current list
         *****************************************************************************************/
        public void ExportCurrentTable()
        {
            ExportExcel l_ParamsExcel = null;
            // A copy, so renaming or removing columns for the export leaves the displayed table
            // unchanged.
            DataTable l_DataTableToExport = m_SqlListDelivery.CurrentDataTable.Copy();
            // Wildcards such as $MFGOrder, $DNN° and $UserFilter are filled in each export
            // configuration by Utils.ChangeExcelParam.
            Dictionary<string, string> l_dicoValue = InitDictionaryWildChar();
            String l_strFileName = "Error";
            switch (m_CBQtyFilter.Text)
            {
                case "Stock only":
                    // "Stock only" gets an index column and an empty "Left Qty" column at position
                    // 7, and loses "Remaining Stock Qty" when that column exists.
                    ManageDataTable.AddColumnIndex(l_DataTableToExport);
                    ManageDataTable.AddEmptyColumn(l_DataTableToExport, "Left Qty", 7);
                    l_ParamsExcel = Utils.ChangeExcelParam(m_ExcelParamsStockOnly, l_dicoValue);
                    l_strFileName = $@"{PCBASelected}_Stock_ODR{SelectedMFGOrder}";
                    ManageDataTable.SafeActionColumn(l_DataTableToExport, "Remaining Stock Qty", () =>
                    {
                        l_DataTableToExport.Columns.Remove("Remaining Stock Qty");
                    });
                    break;
                case "Sent only (ALL DNs)":
                    ManageDataTable.AddColumnIndex(l_DataTableToExport);
                    // The shared quantity column is renamed to match the mode: Sent, In prep., MFR
                    // supplied or In Sent.
                    l_DataTableToExport.Columns["In prep/Sent Qty"].ColumnName = "Sent Qty";
                    l_ParamsExcel = Utils.ChangeExcelParam(m_ExcelParamsSentOnly, l_dicoValue);
                    l_strFileName = $@"{PCBASelected}_Stock_Sent_ODR{SelectedMFGOrder}";
                    break;
                case "Sent only":
                    ManageDataTable.AddColumnIndex(l_DataTableToExport);
                    l_DataTableToExport.Columns["In prep/Sent Qty"].ColumnName = "Sent Qty";
                    l_ParamsExcel = Utils.ChangeExcelParam(m_ExcelParamsSentOnly, l_dicoValue);
                    // The single-DN exports overwrite this title cell with the DN number and its
                    // remark.
                    l_ParamsExcel.TitleText[5, 2] = $"Prepared PN for the DN N°{SelectedDN} only ({SelectedDNRemark})";
                    l_strFileName = $@"{PCBASelected}_Stock_Sent_DN{SelectedDN}";
                    break;
                case "In prep. only (ALL DNs)":
                    ManageDataTable.AddColumnIndex(l_DataTableToExport);
                    l_DataTableToExport.Columns["In prep/Sent Qty"].ColumnName = "In prep. Qty";
                    l_ParamsExcel = Utils.ChangeExcelParam(m_ExcelParamsInPrep, l_dicoValue);
                    l_strFileName = $@"{PCBASelected}_Stock_Prep_ODR{SelectedMFGOrder}";
                    break;
                case "In prep. only":
                    ManageDataTable.AddColumnIndex(l_DataTableToExport);
                    l_DataTableToExport.Columns["In prep/Sent Qty"].ColumnName = "In prep. Qty";
                    l_ParamsExcel = Utils.ChangeExcelParam(m_ExcelParamsInPrep, l_dicoValue);
                    l_ParamsExcel.TitleText[5, 2] = $"Prepared PN for the DN N°{SelectedDN} only ({SelectedDNRemark})";
                    l_strFileName = $@"{PCBASelected}_Stock_Prep_DN{SelectedDN}";
                    break;
                case "Supplied by MFR":
                    ManageDataTable.AddColumnIndex(l_DataTableToExport);
                    l_DataTableToExport.Columns["In prep/Sent Qty"].ColumnName = "MFR supplied Qty";
                    l_ParamsExcel = Utils.ChangeExcelParam(m_ExcelParamsSuppliedByMfr, l_dicoValue);
                    l_strFileName = $@"{PCBASelected}_Stock_Supplied_MFR_ODR{SelectedMFGOrder}";
                    break;
                case "Synthesis":
                    // The synthesis-family exports drop the "N°" column when it is present and add
                    // no index column.
                    l_ParamsExcel = Utils.ChangeExcelParam(m_ExcelParamsSynthesis, l_dicoValue);
                    l_strFileName = $@"{PCBASelected}_Stock_Synth_ODR{SelectedMFGOrder}";
                    ManageDataTable.SafeActionColumn(l_DataTableToExport, "N°", () =>
                    {
                        l_DataTableToExport.Columns.Remove("N°");
                    });
                    break;
                case "Remaining":
                    l_ParamsExcel = Utils.ChangeExcelParam(m_ExcelParamsRemaining, l_dicoValue);
                    l_strFileName = $@"{PCBASelected}_Stock_Remain_ODR{SelectedMFGOrder}";
                    ManageDataTable.SafeActionColumn(l_DataTableToExport, "N°", () =>
                    {
                        l_DataTableToExport.Columns.Remove("N°");
                    });
                    break;
                case "To return":
                    l_DataTableToExport.Columns["In prep/Sent Qty"].ColumnName = "In Sent Qty";
                    l_ParamsExcel = Utils.ChangeExcelParam(m_ExcelParamsToReturn, l_dicoValue);
                    l_strFileName = $@"{PCBASelected}_Stock_Return_ODR{SelectedMFGOrder}";
                    ManageDataTable.SafeActionColumn(l_DataTableToExport, "N°", () =>
                    {
                        l_DataTableToExport.Columns.Remove("N°");
                    });
                    break;
                case "All":
                    ManageDataTable.AddColumnIndex(l_DataTableToExport);
                    // "All" places its empty "Left Qty" column at position 8 instead of 7.
                    ManageDataTable.AddEmptyColumn(l_DataTableToExport, "Left Qty", 8);
                    l_ParamsExcel = Utils.ChangeExcelParam(m_ExcelParamsAll, l_dicoValue);
                    l_strFileName = $@"{PCBASelected}_Stock_All_ODR{SelectedMFGOrder}";
                    break;
                case "Returned":
                    ManageDataTable.AddColumnIndex(l_DataTableToExport);
                    l_ParamsExcel = Utils.ChangeExcelParam(m_ExcelParamsReturned, l_dicoValue);
                    l_strFileName = $@"{PCBASelected}_Stock_Returned_ODR{SelectedMFGOrder}";
                    break;
                default:
                    MessageBox.Show("Error switch\nParameters not found in ManufacturingOrder.cs l800\nCan't export the list", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    break;
            }

            // The configuration stays null only in the default case, so an unknown mode exports
            // nothing.
            if (l_ParamsExcel != null)
            {
                // Emptiness is checked on the displayed table. Rows are sorted by Part Number and
                // written to the PCBA folder's "Stock" subfolder; TrimEnd avoids a doubled
                // separator.
                if (m_SqlListDelivery.CurrentDataTable.Rows.Count > 0)
                {
                    ManageStock.ExportTable(l_DataTableToExport.Select(null, "Part Number").Any() ? l_DataTableToExport.Select(null, "Part Number").CopyToDataTable() : l_DataTableToExport.Clone(),
                    l_ParamsExcel,
                    $"{m_RequestSimplifier.PathPCBA(PCBASelected).TrimEnd('\\')}\\Stock\\",
                    true,
                    l_strFileName,
                    true
                    );
                } else
                {/*If datatable to export have no rows*/
                    MessageBox.Show("Nothing to export...", "Export list empty", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }
        
        /*****************************************************************************************
		 * @brief init buttons that should be enabled
         *****************************************************************************************/
        private void InitDictionaryEnableButton () {
            // Per-mode button rules: Delete prepared PN only in "All" and the in-prep modes with
            // an unsent DN; Check prepared or Check PT (chosen by IsDNToPT) when the DN is unsent;
            // set/reset MFR supply always in "Supplied by MFR" and with an unsent DN in
            // "Remaining"/"Synthesis"; Return PN in the sent modes and "To return" once the DN is
            // sent.
            m_DictionaryEnBtn = new Dictionary<string, Action>();
            m_DictionaryEnBtn.Add("All", () => {
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonDeletePreparedPN, IsDNNotSentAndSelected);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonCheckPreparedPN, IsDNNotSentAndSelected && !IsDNToPT);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonCheckPTPN, IsDNNotSentAndSelected && IsDNToPT);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonSetResetMFRSupply, false);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonReturnPN, false);
            });
            m_DictionaryEnBtn.Add("Stock only", () => {
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonDeletePreparedPN, false);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonCheckPreparedPN, IsDNNotSentAndSelected && !IsDNToPT);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonCheckPTPN, IsDNNotSentAndSelected && IsDNToPT);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonSetResetMFRSupply, false);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonReturnPN, false);
            });
            // Both sent modes allow only Return PN, and only once the selected DN has been sent.
            m_DictionaryEnBtn.Add("Sent only (ALL DNs)", () => {
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonDeletePreparedPN, false);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonCheckPreparedPN, false);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonCheckPTPN, false);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonSetResetMFRSupply, false);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonReturnPN, IsDNSent);
            });
            m_DictionaryEnBtn.Add("Sent only", () => {
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonDeletePreparedPN, false);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonCheckPreparedPN, false);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonCheckPTPN, false);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonSetResetMFRSupply, false);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonReturnPN, IsDNSent);
            });
            m_DictionaryEnBtn.Add("In prep. only", () => {
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonDeletePreparedPN, IsDNNotSentAndSelected);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonCheckPreparedPN, IsDNNotSentAndSelected && !IsDNToPT);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonCheckPTPN, IsDNNotSentAndSelected && IsDNToPT);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonSetResetMFRSupply, false);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonReturnPN, false);
            });
            m_DictionaryEnBtn.Add("In prep. only (ALL DNs)", () => {
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonDeletePreparedPN, IsDNNotSentAndSelected);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonCheckPreparedPN, IsDNNotSentAndSelected && !IsDNToPT);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonCheckPTPN, IsDNNotSentAndSelected && IsDNToPT);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonSetResetMFRSupply, false);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonReturnPN, false);
            });
            // The only mode in which set/reset MFR supply is enabled whatever the DN state.
            m_DictionaryEnBtn.Add("Supplied by MFR", () => {
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonDeletePreparedPN, false);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonCheckPreparedPN, false);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonCheckPTPN, false);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonSetResetMFRSupply, true);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonReturnPN, false);
            });
            m_DictionaryEnBtn.Add("Remaining", () => {
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonDeletePreparedPN, false);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonCheckPreparedPN, IsDNNotSentAndSelected && !IsDNToPT);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonCheckPTPN, IsDNNotSentAndSelected && IsDNToPT);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonSetResetMFRSupply, IsDNNotSentAndSelected);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonReturnPN, false);
            });
            m_DictionaryEnBtn.Add("Synthesis", () => {
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonDeletePreparedPN, false);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonCheckPreparedPN, IsDNNotSentAndSelected && !IsDNToPT);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonCheckPTPN, IsDNNotSentAndSelected && IsDNToPT);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonSetResetMFRSupply, IsDNNotSentAndSelected);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonReturnPN, false);
            });
            m_DictionaryEnBtn.Add("To return", () => {
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonDeletePreparedPN, false);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonCheckPreparedPN, false);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonCheckPTPN, false);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonSetResetMFRSupply, false);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonReturnPN, IsDNSent);
            });
            // "Returned" is view-only: every bottom button is disabled.
            m_DictionaryEnBtn.Add("Returned", () => {
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonDeletePreparedPN, false);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonCheckPreparedPN, false);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonCheckPTPN, false);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonSetResetMFRSupply, false);
                m_BtnAreaBottom.EnableButton(m_ActMfrOrder.IndexButtonReturnPN, false);
            });
        }
        /*****************************************************************************************
		 * @brief execute Action to update enable button depending on the m_CBQtyFilter.Text
		 *****************************************************************************************/
        private void UpdateEnableButton()
        {
            // A text that is not a key leaves the buttons as they were.
            if(m_DictionaryEnBtn.ContainsKey(m_CBQtyFilter.Text))m_DictionaryEnBtn[m_CBQtyFilter.Text].Invoke();
        }
        /*****************************************************************************************
		 * @brief Init dictionnary of wild char for excel export
		 *****************************************************************************************/
        private Dictionary<String, String> InitDictionaryWildChar()
        {
            // Values are read at export time from the current selections, so an export reflects
            // the order and DN selected at that moment.
            Dictionary<String, String> l_dicoValue = new Dictionary<string, string>();
            l_dicoValue.Add("$MFGName", m_SqlListMfr.GetData("MFG Name"));
            l_dicoValue.Add("$AssemblyType", m_SqlListMfr.GetData("Type"));
            l_dicoValue.Add("$PCBQuantity", m_SqlListMfr.GetData("Boards Qty"));
            l_dicoValue.Add("$MFGOrder", SelectedMFGOrder);
            l_dicoValue.Add("$PCBDesc", m_RequestSimplifier.DataPCBA(PCBASelected, "Description"));
            l_dicoValue.Add("$CurrentPCB", PCBASelected);
            l_dicoValue.Add("$DNN°", SelectedDN);
            l_dicoValue.Add("$Remark", SelectedDNRemark);
            l_dicoValue.Add("$UserFilter", m_userFilter);
            // Date taken from Global.CurrentDate.
            l_dicoValue.Add("$Date", Global.CurrentDate);
            return l_dicoValue;
        }
        public void FastSearchPN()
        {
            // Alternates between filtering on the selected row's part number and clearing the
            // criteria, and changes the shared button caption to offer the other action next.
            switch (m_TSearchMode)
            {
                case SearchMode.SearchPN:
                    m_TBCriteria.Text = m_SqlListDelivery.GetData("Part Number");
                    m_CBFilter.Text = "Part Number";
                    m_BtnAreaBottom.ChangeText(m_ActMfrOrder.IndexButtonGetPNClearFilter, "Clear filter (S+DClic)");
                    m_TSearchMode = SearchMode.ClearFilter;
                    break;
                case SearchMode.ClearFilter:
                    m_TBCriteria.Text = "";
                    m_BtnAreaBottom.ChangeText(m_ActMfrOrder.IndexButtonGetPNClearFilter, "get PN (S+DClic)");
                    m_TSearchMode = SearchMode.SearchPN;
                    break;
            }
            // Reloads in both cases, after the criteria have changed.
            UpdateFilter();
        }
        /*****************************************************************************************
		 * @brief Clean up any resources being used
		 *****************************************************************************************/
        protected override void Dispose(bool disposing)
        {
            // Frees the component container only when called with disposing true, then lets the
            // base form dispose its controls.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /*****************************************************************************************
		 * @brief creates the controls of the form
		 *****************************************************************************************/
        private void InitializeComponent()
        {
            ActionSQlList l_ActionSqlListDelivery = new ActionSQlList();
            ActionSQlList l_ActionSqlListMfr = new ActionSQlList();
            m_lbTitleSqlListMfr = new Label();
            m_lbTitlePCBA = new Label();
            m_lbTitle = new Label();
            m_lbQtyFilter = new Label();
            m_CBQtyFilter = new ComboBox();
            m_lbFilter = new Label();
            m_lbCriteria = new Label();
            m_TBCriteria = new TextBox();
            m_CBFilter = new ComboBox();
            m_PanelBtnArea = new Panel();
            m_PanelBtnRight = new Panel();
            m_PanelBottom = new Panel();
            m_SqlListDelivery = new SmartSqlList();
            m_SqlListMfr = new SqlList();
            m_CheckBoxOnOrder = new CheckBox();
            m_CheckBoxReserved = new CheckBox();
            m_lbPCBAforPotReturn = new Label();
            m_txtPCBAforPotReturn = new TextBox();
            m_txtOnOrderCriteria = new TextBox();
            m_txtReservedCriteria = new TextBox();
            m_CheckBoxPaterNoster = new CheckBox();
            SuspendLayout();
            // m_lbTitleSqlListMfr
            m_lbTitleSqlListMfr.AutoSize = true;
            m_lbTitleSqlListMfr.Font = new Font("Microsoft Sans Serif", 10.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            m_lbTitleSqlListMfr.Location = new Point(75, 67);
            m_lbTitleSqlListMfr.Name = "m_lbTitleSqlListMfr";
            m_lbTitleSqlListMfr.Size = new Size(302, 17);
            m_lbTitleSqlListMfr.TabIndex = 4;
            m_lbTitleSqlListMfr.Text = "Manufacturing Orders && Delivery Notes :";
            // m_lbTitlePCBA
            m_lbTitlePCBA.AutoSize = true;
            m_lbTitlePCBA.Font = new Font("Microsoft Sans Serif", 15.25F, FontStyle.Italic, GraphicsUnit.Point, ((byte)(0)));
            m_lbTitlePCBA.ForeColor = Color.FromArgb(255, 192, 128);
            m_lbTitlePCBA.Location = new Point(786, 15);
            m_lbTitlePCBA.Name = "m_lbTitlePCBA";
            m_lbTitlePCBA.Size = new Size(141, 25);
            m_lbTitlePCBA.TabIndex = 1;
            m_lbTitlePCBA.Text = "Not initialized";
            // m_lbTitle
            m_lbTitle.AutoSize = true;
            m_lbTitle.Font = new Font("Microsoft Sans Serif", 20.3F, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point, ((byte)(0)));
            m_lbTitle.ForeColor = Color.FromArgb(255, 128, 0);
            m_lbTitle.Location = new Point(195, 8);
            m_lbTitle.Name = "m_lbTitle";
            m_lbTitle.Size = new Size(585, 32);
            m_lbTitle.TabIndex = 0;
            m_lbTitle.Text = "MANUFACTURING ORDER & DN(s) PCBA :";
            // m_lbQtyFilter
            m_lbQtyFilter.AutoSize = true;
            m_lbQtyFilter.Location = new Point(462, 300);
            m_lbQtyFilter.Name = "m_lbQtyFilter";
            m_lbQtyFilter.Size = new Size(54, 13);
            m_lbQtyFilter.TabIndex = 12;
            m_lbQtyFilter.Text = "Qty filter : ";
            // m_CBQtyFilter
            m_CBQtyFilter.FormattingEnabled = true;
            m_CBQtyFilter.Location = new Point(522, 295);
            m_CBQtyFilter.Name = "m_CBQtyFilter";
            m_CBQtyFilter.Size = new Size(135, 21);
            m_CBQtyFilter.TabIndex = 13;
            // m_lbFilter
            m_lbFilter.AutoSize = true;
            m_lbFilter.Location = new Point(256, 298);
            m_lbFilter.Name = "m_lbFilter";
            m_lbFilter.Size = new Size(38, 13);
            m_lbFilter.TabIndex = 10;
            m_lbFilter.Text = "Filter : ";
            // m_lbCriteria
            m_lbCriteria.AutoSize = true;
            m_lbCriteria.Location = new Point(12, 297);
            m_lbCriteria.Name = "m_lbCriteria";
            m_lbCriteria.Size = new Size(45, 13);
            m_lbCriteria.TabIndex = 8;
            m_lbCriteria.Text = "Criteria :";
            // m_TBCriteria
            m_TBCriteria.Location = new Point(63, 296);
            m_TBCriteria.Name = "m_TBCriteria";
            m_TBCriteria.Size = new Size(187, 20);
            m_TBCriteria.TabIndex = 9;
            // m_CBFilter
            m_CBFilter.FormattingEnabled = true;
            m_CBFilter.ItemHeight = 13;
            m_CBFilter.Location = new Point(300, 295);
            m_CBFilter.Name = "m_CBFilter";
            m_CBFilter.Size = new Size(156, 21);
            m_CBFilter.TabIndex = 11;
            // m_PanelBtnArea
            m_PanelBtnArea.Location = new Point(51, 215);
            m_PanelBtnArea.Name = "m_PanelBtnArea";
            m_PanelBtnArea.Size = new Size(267, 46);
            m_PanelBtnArea.TabIndex = 6;
            // m_PanelBtnRight
            m_PanelBtnRight.Location = new Point(390, 215);
            m_PanelBtnRight.Name = "m_PanelBtnRight";
            m_PanelBtnRight.Size = new Size(267, 46);
            m_PanelBtnRight.TabIndex = 7;
            // m_PanelBottom
            m_PanelBottom.Location = new Point(69, 602);
            m_PanelBottom.Name = "m_PanelBottom";
            m_PanelBottom.Size = new Size(603, 95);
            m_PanelBottom.TabIndex = 15;
            // m_SqlListDelivery
            m_SqlListDelivery.ActionOnList = l_ActionSqlListDelivery;
            m_SqlListDelivery.ConnectedDataBase = null;
            m_SqlListDelivery.Desc = "PNs && locations";
            m_SqlListDelivery.Font = new Font("Microsoft Sans Serif", 6.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            m_SqlListDelivery.Location = new Point(69, 346);
            m_SqlListDelivery.Margin = new Padding(2, 4, 2, 4);
            m_SqlListDelivery.Name = "m_SqlListDelivery";
            m_SqlListDelivery.Params = null;
            m_SqlListDelivery.RowSelection = true;
            m_SqlListDelivery.Size = new Size(1059, 239);
            m_SqlListDelivery.TabIndex = 14;
            // m_SqlListMfr
            m_SqlListMfr.ActionOnList = l_ActionSqlListMfr;
            m_SqlListMfr.ConnectedDataBase = null;
            m_SqlListMfr.Font = new Font("Microsoft Sans Serif", 6.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            m_SqlListMfr.Location = new Point(78, 87);
            m_SqlListMfr.Margin = new Padding(2, 4, 2, 4);
            m_SqlListMfr.Name = "m_SqlListMfr";
            m_SqlListMfr.Params = null;
            m_SqlListMfr.RowSelection = true;
            m_SqlListMfr.Size = new Size(1144, 102);
            m_SqlListMfr.TabIndex = 5;
            // m_CheckBoxOnOrder
            m_CheckBoxOnOrder.AutoSize = true;
            m_CheckBoxOnOrder.Location = new Point(679, 298);
            m_CheckBoxOnOrder.Name = "m_CheckBoxOnOrder";
            m_CheckBoxOnOrder.Size = new Size(69, 17);
            m_CheckBoxOnOrder.TabIndex = 17;
            m_CheckBoxOnOrder.Text = "On Order";
            m_CheckBoxOnOrder.ThreeState = true;
            m_CheckBoxOnOrder.UseVisualStyleBackColor = true;
            // m_CheckBoxReserved
            m_CheckBoxReserved.AutoSize = true;
            m_CheckBoxReserved.Location = new Point(679, 321);
            m_CheckBoxReserved.Name = "m_CheckBoxReserved";
            m_CheckBoxReserved.Size = new Size(72, 17);
            m_CheckBoxReserved.TabIndex = 20;
            m_CheckBoxReserved.Text = "Reserved";
            m_CheckBoxReserved.ThreeState = true;
            m_CheckBoxReserved.UseVisualStyleBackColor = true;
            // m_lbPCBAforPotReturn
            m_lbPCBAforPotReturn.AutoSize = true;
            m_lbPCBAforPotReturn.Location = new Point(969, 319);
            m_lbPCBAforPotReturn.Name = "m_lbPCBAforPotReturn";
            m_lbPCBAforPotReturn.Size = new Size(113, 13);
            m_lbPCBAforPotReturn.TabIndex = 18;
            m_lbPCBAforPotReturn.Text = "PCBA for Pot. Return :";
            m_lbPCBAforPotReturn.TextAlign = ContentAlignment.MiddleRight;
            // m_txtPCBAforPotReturn
            m_txtPCBAforPotReturn.Location = new Point(1052, 319);
            m_txtPCBAforPotReturn.Name = "m_txtPCBAforPotReturn";
            m_txtPCBAforPotReturn.Size = new Size(76, 20);
            m_txtPCBAforPotReturn.TabIndex = 19;
            // m_txtOnOrderCriteria
            m_txtOnOrderCriteria.Location = new Point(754, 294);
            m_txtOnOrderCriteria.Name = "m_txtOnOrderCriteria";
            m_txtOnOrderCriteria.Size = new Size(99, 20);
            m_txtOnOrderCriteria.TabIndex = 19;
            // m_txtReservedCriteria
            m_txtReservedCriteria.Location = new Point(754, 319);
            m_txtReservedCriteria.Name = "m_txtReservedCriteria";
            m_txtReservedCriteria.Size = new Size(99, 20);
            m_txtReservedCriteria.TabIndex = 19;
            // m_CheckBoxPaterNoster
            m_CheckBoxPaterNoster.AutoSize = true;
            m_CheckBoxPaterNoster.Checked = true;
            m_CheckBoxPaterNoster.CheckState = CheckState.Indeterminate;
            m_CheckBoxPaterNoster.Location = new Point(585, 321);
            m_CheckBoxPaterNoster.Name = "m_CheckBoxPaterNoster";
            m_CheckBoxPaterNoster.Size = new Size(85, 17);
            m_CheckBoxPaterNoster.TabIndex = 20;
            m_CheckBoxPaterNoster.Text = "Pater Noster";
            m_CheckBoxPaterNoster.ThreeState = true;
            m_CheckBoxPaterNoster.UseVisualStyleBackColor = true;
            // ManufacturingOrder
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScroll = true;
            ClientSize = new Size(1268, 742);
            Controls.Add(m_CheckBoxPaterNoster);
            Controls.Add(m_CheckBoxReserved);
            Controls.Add(m_txtReservedCriteria);
            Controls.Add(m_txtOnOrderCriteria);
            Controls.Add(m_txtPCBAforPotReturn);
            Controls.Add(m_lbPCBAforPotReturn);
            Controls.Add(m_CheckBoxOnOrder);
            Controls.Add(m_PanelBottom);
            Controls.Add(m_PanelBtnRight);
            Controls.Add(m_PanelBtnArea);
            Controls.Add(m_lbFilter);
            Controls.Add(m_lbCriteria);
            Controls.Add(m_TBCriteria);
            Controls.Add(m_CBFilter);
            Controls.Add(m_lbQtyFilter);
            Controls.Add(m_CBQtyFilter);
            Controls.Add(m_SqlListDelivery);
            Controls.Add(m_lbTitleSqlListMfr);
            Controls.Add(m_SqlListMfr);
            Controls.Add(m_lbTitlePCBA);
            Controls.Add(m_lbTitle);
            Name = "ManufacturingOrder";
            Text = "ManufacturingOrder";
            ResumeLayout(false);
            PerformLayout();
        }
        //! owned data
        private enum SearchMode
        {
            /// <summary>
            /// Next FastSearchPN copies the selected part number into the criteria.
            /// </summary>
            SearchPN,
            /// <summary>
            /// Next FastSearchPN empties the criteria.
            /// </summary>
            ClearFilter
        }
        /// <summary>
        /// to view the inprep and pot return and synthesis
        /// </summary>
        public void ViewInPrepPotReturnSynthesis()
        {
            // Opens a RecordViewer over all orders. It starts on the potential-return view, and
            // two checkboxes switch between detail and condensed views and between potential
            // return and in preparation.
            String l_title = "Potential Return";
            SqlListParameters l_params = new SqlListParameters();// default parameters
            // The summed form of the delivered column used in the potential-return views. The
            // plain "Delivered Qty" replaces it in the in-prep detail view.
            String l_potReturnDeliveredQty = "(SUM)Delivered Qty(DEFAULT)0";
            String l_inPrepDeliveredQty = "Delivered Qty";

            l_params.SqlList = new ParamsSqlList();
            // Detail view columns; Index gives the display order. Requested Qty is unitary
            // quantity times boards, and Pot. Return Qty is delivered quantity minus that.
            Table[] l_potReturnNormalViewtables = new Table[] {
                new Table { TableName = "BOMorder", Columns = new Column[]{ 
                    new Column { Field = "PN", Index = 0, Width = 100 },
                    new Column { Field = l_potReturnDeliveredQty, Alias = "Delivered Qty", Index = 1, Width = 80 },
                    new Column { Field = "Unitary Qty", Index = 2, Width = 80 },
                    new Column { Field = "BOMorder.Unitary Qty(multiply)MFGorder.Boards Qty", Alias = "Requested Qty", Index = 3, Width = 80 },
                    new Column { Field = "Delivered Qty(minus)BOMorder.Unitary Qty(multiply)MFGorder.Boards Qty", Alias = "Pot. Return Qty", Index = 4, Width = 80 },
                    new Column { Field = "DN N°", Index = 5, Width = 60 },
                } },
                new Table { TableName = "BL", Columns = new Column[]{
                    new Column { Field = "MFG Order", Index = 6, Width = 60 },
                    new Column { Field = "Sent", Index = 7, Width = 40 },
                }},
                new Table { TableName = "MFGorder", Columns = new Column[]{
                    new Column { Field = "Boards Qty", Index = 8, Width = 60 },
                    new Column { Field = "PCBA", Index = 9, Width = 100 },
                }},
                new Table { TableName = "PCBAssembly", Columns = new Column[]{
                    new Column { Field = "Designer", Index = 10, Width = 100 },
                    new Column { Field = "Description", Index = 11, Width = 180 },
                }},
            };
            // Condensed view: one row per group with the number of BOMorder rows in "PN(s) NB".
            Table[] l_condensedViewtables = new Table[] {
                new Table { TableName = "BOMorder", Columns = new Column[]{
                    new Column { Field = "(COUNT)N°", Alias = "PN(s) NB", Index = 6, Width = 50 },
                }},
                new Table { TableName = "BL", Columns = new Column[]{
                    new Column { Field = "MFG Order", Index = 0, Width = 80 },
                    new Column { Field = "Sent", Index = 1, Width = 50 },
                }},
                new Table { TableName = "MFGorder", Columns = new Column[]{
                    new Column { Field = "Boards Qty", Index = 2, Width = 80 },
                    new Column { Field = "PCBA", Index = 3, Width = 100 },
                }},
                new Table { TableName = "PCBAssembly", Columns = new Column[]{
                    new Column { Field = "Designer", Index = 4, Width = 100 },
                    new Column { Field = "Description", Index = 5, Width = 180 },
                }},
            };
            // Join chain BOMorder → BL → MFGorder → PCBAssembly, through DN N°, MFG Order and
            // PCBA/PCB.
            l_params.SqlList.Associations = new Association[]{
                new Association { TableName1 = "BOMorder", Field1 = "DN N°", TableName2 = "BL", Field2 = "DN N°" },
                new Association { TableName1 = "BL", Field1 = "MFG Order", TableName2 = "MFGorder", Field2 = "MFG Order" },
                new Association { TableName1 = "MFGorder", Field1 = "PCBA", TableName2 = "PCBAssembly", Field2 = "PCB" }
            };
            //group bys
            TableField[] l_inPrepCondensedGroupBy = new TableField[] {
                new TableField { TableName = "MFGorder", Field = "PCBA" },
                new TableField { TableName = "BL", Field = "MFG Order" }
            };
            // Potential return sums delivered quantities per part number per DN.
            TableField[] l_potReturnGroupBy = new TableField[] {
                new TableField { TableName = "BOMorder", Field = "DN N°" },
                new TableField { TableName = "BOMorder", Field = "PN" }
            };
            //order by
            l_params.SqlList.OrderBys = new OrderBy[] {
                new OrderBy { TableName = "PCBAssembly", Field = "Designer", Desc = false },
                new OrderBy { TableName = "MFGorder", Field = "PCBA", Desc = false },
            };
            // have some conditions
            Condition[] l_potRetConditions = new Condition[] {
                    new Condition { Table = "BOMorder", Restriction = "SuppliedMFR=0"},
                    new Condition { Table = "BOMorder", Restriction = "Returned=0"},
                    new Condition { Table = "BL", Restriction = "Sent=1"},
                };
            // Same as the potential-return conditions except Sent=0: DNs not yet sent.
            Condition[] l_inPrepConditions = new Condition[] {
                    new Condition { Table = "BOMorder", Restriction = "SuppliedMFR=0"},
                    new Condition { Table = "BOMorder", Restriction = "Returned=0"},
                    new Condition { Table = "BL", Restriction = "Sent=0"},
                };
            // HAVING restriction comparing the summed delivered quantity, minus unitary quantity
            // times boards, with zero.
            Condition[] l_potReturnHavings = new Condition[] {
                new Condition { Table = "", Restriction = "SUM(IFNULL(`BOMorder`.`Delivered Qty`,0))-`BOMorder`.`Unitary Qty`(multiply)`MFGorder`.`Boards Qty`=>0"},
            };
            // Prefix and suffix that wrap the grouped potential-return query as derived table AA,
            // then count its rows per PCBA.
            string[] l_potReturnCondensedSurroundingFilterCondition = new string[] {
                "SELECT COUNT(*) AS `PN(s) NB`, AA.`MFG Order`, AA.`Sent`, AA.`Boards Qty`, AA.`PCBA`, AA.`Designer`, AA.`Description` FROM(",
                ") AA GROUP BY AA.`PCBA` ORDER BY AA.`Designer` ASC , AA.`PCBA` ASC",
            };
            // Initial state: potential-return detail view.
            l_params.SqlList.Tables = l_potReturnNormalViewtables;
            l_params.SqlList.Conditions = l_potRetConditions;
            l_params.SqlList.Havings = l_potReturnHavings;
            l_params.SqlList.GroupBys = l_potReturnGroupBy;
            // smart sql list parameters
            l_params.SmartSqlList = new ParamsSmartSqlList();
            l_params.SmartSqlList.HeaderHeight = 20;
            l_params.SmartSqlList.SpaceBetweenLabel = 0;
            l_params.SmartSqlList.TextToDisplay = "Record(s)";
            //filter params
            List<ParamsTextBox> l_listTextBoxFilters = new List<ParamsTextBox>() {
                new ParamsTextBox{ TableName = "BOMorder", Field = "PN", Description="", Type=ParamsTextBox.InputType.TextBox, Enabled=new bool[]{true}},
                new ParamsTextBox{ TableName = "BOMorder", Field = "DN N°", Description="", Type=ParamsTextBox.InputType.TextBox, Enabled=new bool[]{true}},
                new ParamsTextBox{ TableName = "BL", Field = "MFG Order", Description="", Type=ParamsTextBox.InputType.TextBox, Enabled=new bool[]{true}},
                new ParamsTextBox{ TableName = "MFGorder", Field = "PCBA", Description="", Type=ParamsTextBox.InputType.TextBox, Enabled=new bool[]{true}},
                new ParamsTextBox{ TableName = "PCBAssembly", Field = "Designer", Description="", Type=ParamsTextBox.InputType.TextBox, Enabled=new bool[]{true}},
            };
            ParamsFilter l_FilterRecord = new ParamsFilter
            {
                NbTextBox = l_listTextBoxFilters.Count,
                NbColumn = 5,
                HorizontalPaddingLeft = 0,
                HorizontalSpace = 5,
                VerticalSpace = 0,
                WidthColumn = new int[] { 290, 290, 290, 290, 290 }
            };

            RecordViewer l_rv = new RecordViewer(m_ConnectedDataBase, l_params, l_title, l_FilterRecord, l_listTextBoxFilters.ToArray());
            // The Designer filter starts on the current user's name.
            l_rv.SetFilterValue("PCBAssembly", "Designer", Global.UserAccess.Username);
            CheckBox l_chk1 = l_rv.GetCheckBox1, l_chk2 = l_rv.GetCheckBox2;
            l_chk1.Visible = true;
            l_chk1.Text = "Condensed View";
            // Rebuilds the query for the four combinations: condensed + in prep uses condensed
            // tables grouped by PCBA/order; condensed + potential return uses summed detail rows
            // wrapped by the surrounding query; detail + potential return uses summed rows grouped
            // by DN/PN; detail + in prep uses plain rows, ungrouped.
            l_chk1.CheckedChanged += (_, __)=> {
                // copy parameters
                ParamsSqlList l_sqlParams = l_rv.SqlListParam;
                // reset all
                l_sqlParams.GroupBys = null;
                l_sqlParams.Tables = null;
                l_rv.SurroundingFilterCondition = null;
                // replace the parameters
                l_sqlParams.Tables = l_potReturnNormalViewtables;
                if (l_chk1.Checked)
                {
                    if (l_chk2.Checked)
                    {
                        l_sqlParams.Tables = l_condensedViewtables;
                        l_sqlParams.GroupBys = l_inPrepCondensedGroupBy;
                    } else
                    {
                        // The detail table array is shared and its column is edited in place, so
                        // each branch must set Columns[1].Field explicitly rather than rely on its
                        // previous value.
                        l_sqlParams.Tables[0].Columns[1].Field = l_potReturnDeliveredQty;
                        l_sqlParams.GroupBys = l_potReturnGroupBy;
                        l_rv.SurroundingFilterCondition = l_potReturnCondensedSurroundingFilterCondition;
                    }
                    // The PN and DN filters are cleared whenever the condensed view is switched
                    // on.
                    l_rv.SetFilterValue("BOMorder", "PN", "");
                    l_rv.SetFilterValue("BOMorder", "DN N°", "");
                } else
                {
                    if (!l_chk2.Checked) {
                        l_sqlParams.Tables[0].Columns[1].Field = l_potReturnDeliveredQty;
                        l_sqlParams.GroupBys = l_potReturnGroupBy;
                    }
                    else l_sqlParams.Tables[0].Columns[1].Field = l_inPrepDeliveredQty;
                }
                l_rv.RefreshData();
            };
            l_chk2.Visible = true;
            l_chk2.Text = "In Prep.";
            // Switches between the in-preparation view (Sent=0, no HAVING) and the
            // potential-return view (Sent=1, HAVING, DN/PN grouping), keeping the condensed choice
            // and setting the window title.
            l_chk2.CheckedChanged += (_, __) =>
            {
                // copy parameters
                ParamsSqlList l_sqlParams = l_rv.SqlListParam;
                // reset all
                l_rv.SurroundingFilterCondition = null;
                l_sqlParams.Tables = l_potReturnNormalViewtables;
                if (l_chk2.Checked) //if checked inprep view
                {
                    l_sqlParams.GroupBys = null;
                    if (l_chk1.Checked)
                    {
                        l_sqlParams.Tables = l_condensedViewtables;
                        l_sqlParams.GroupBys = l_inPrepCondensedGroupBy;
                    } else l_sqlParams.Tables[0].Columns[1].Field = l_inPrepDeliveredQty;
                    l_sqlParams.Conditions = l_inPrepConditions;
                    l_sqlParams.Havings = null;
                    l_rv.SetTitle = "In Preparation";
                } else // if unchecked potential return view
                {
                    l_sqlParams.Tables[0].Columns[1].Field = l_potReturnDeliveredQty;
                    l_sqlParams.Conditions = l_potRetConditions;
                    l_sqlParams.GroupBys = l_potReturnGroupBy;
                    l_sqlParams.Havings = l_potReturnHavings;
                    if (l_chk1.Checked) l_rv.SurroundingFilterCondition = l_potReturnCondensedSurroundingFilterCondition;
                    l_rv.SetTitle = "Potential Return";
                }
                l_rv.RefreshData();
            };
            // Data, filter and checkbox states are read when printing, not when the viewer opens.
            l_rv.SetPrintAction = () => PrintInPrepPotReturnStock(l_rv.GetSqlDataTableCopy, l_rv.GetFilter, l_rv.GetCheckBox2.Checked, l_rv.GetCheckBox1.Checked);
            l_rv.Show();
        }
        private void PrintInPrepPotReturnStock(DataTable x_DataTableToExport, String x_userFilter, bool x_inPrep, bool x_condensedView)
        {
            // Built in code rather than taken from the constructor's settings. "&P&N" in the right
            // footer is the Excel page-number and page-count code.
            ExportExcel l_ParamsExcel = new ExportExcel();
            l_ParamsExcel.LeftHeaderPDF = x_inPrep? "All parts In Preparation Report" : "All Potential Return parts Report";
            l_ParamsExcel.RightHeaderPDF = "";
            l_ParamsExcel.LeftFooterPDF = "Example Laboratory - 1, Example Street - 00000 EXAMPLETOWN - EXAMPLELAND";
            l_ParamsExcel.RightFooterPDF = "&P&N";
            l_ParamsExcel.StyleHeader = new ExcelStyle { Bold = true, TextColor = Color.White, UnderlineTextColor = Color.DarkGreen };
            l_ParamsExcel.StyleHeaderTable = new ExcelStyle { Bold = false, UnderlineTextColor = Color.Transparent };
            l_ParamsExcel.TitleText = new String[,]{
                {"User filter :", x_userFilter },
                {"", "" },
            };
            if (x_condensedView)
            {
                // Seven column widths for the condensed view, ten for the detail view.
                l_ParamsExcel.WidthColumn = new float[] { 10, 10, 5, 10, 18, 12, 60 };
            } else l_ParamsExcel.WidthColumn = new float[] { 25, 10, 10, 10, 10, 5, 10, 18, 12, 60 };
            String l_strFileName = x_inPrep ? "AllInPrep" : "AllPotentialReturn";
            l_strFileName += "_" + Global.CurrentDate;
            // Reports go to a "Reports" folder under the current working directory, created if
            // missing. The file name carries the date from Global.CurrentDate.
            String l_strPath = System.IO.Directory.GetCurrentDirectory() + @"\Reports";
            if (!System.IO.Directory.Exists(l_strPath)) System.IO.Directory.CreateDirectory(l_strPath);
            l_strFileName = l_strPath + "\\" + l_strFileName;

            if (l_ParamsExcel != null)
            {
                if (x_DataTableToExport.Rows.Count > 0)
                {
                    // The confirmation is shown only when ExportTable reports success.
                    if(ManageStock.ExportTable(x_DataTableToExport.Select(null, null).Any() ? x_DataTableToExport.Select(null, null).CopyToDataTable() : x_DataTableToExport.Clone(),
                    l_ParamsExcel,
                    l_strPath,
                    true,
                    l_strFileName,
                    true
                    )) MessageBox.Show($"Report exported to '{l_strPath}'", "Report Export");
                }
                else
                {/*If datatable to export have no rows*/
                    MessageBox.Show("Nothing to export...", "Export list empty", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }
        /// <summary>
        /// to prepare a PT stock and print preparation
        /// </summary>
        public void PreparePTStock()
        {
            // Opens a RecordViewer of the BOMorderPT rows for the selected DN. For each part it
            // shows the required and delivered quantities, the stock location it is taken from and
            // the PT location it goes to.
            String l_title = "PT Stock to prepare for DN = "+SelectedDN;
            SqlListParameters l_params = new SqlListParameters();// default parameters
            l_params.SqlList = new ParamsSqlList();
            l_params.SqlList.Tables = new Table[] {
                new Table { TableName = "BOMorderPT", Columns = new Column[]{ 
                    new Column { Field = "PN", Index = 0, Width = 100 },
                    new Column { Field = "Delivered Qty",  Index = 2, Width = 80 },
                    new Column { Field = "MFGorder.Boards Qty(multiply)BOMorderPT.Unitary Qty", Alias = "Required Qty", Index = 3, Width = 80 },
                    new Column { Field = "BOMorderPT.Delivered Qty(minus)MFGorder.Boards Qty(multiply)BOMorderPT.Unitary Qty", Alias = "Remain. Qty after prod.", Index = 4, Width = 100 },
                } },
                new Table { TableName = "BL", Columns = new Column[]{
                    new Column { Field = "DN N°", Index = 7, Width = -1 },
                }},
                new Table { TableName = "MFGorder", Columns = new Column[]{
                    new Column { Field = "Boards Qty", Index = 8, Width = -1 },
                }},
                new Table { TableName = "PartNumber", Columns = new Column[]{
                    new Column { Field = "Short Description", Index = 1, Width = 300 },
                }},
                new Table { TableName = "STD", Columns = new Column[]{
                    new Column { Field = "(CONCAT)STD.Cabinet/Shelf(DEFAULT)'', \\ ,STD.Drawer(DEFAULT)'', \\ ,STD.Box(DEFAULT)'', \\ ,BOMorderPT.Remark(DEFAULT)''", Alias = "From Stock", Index = 5, Width = 210 },
                }},
                new Table { TableName = "PT", Columns = new Column[]{
                    new Column { Field = "(CONCAT)PT.Cabinet/Shelf(DEFAULT)'', \\ ,PT.Drawer(DEFAULT)'', \\ ,PT.Box(DEFAULT)''", Alias = "To PT Stock", Index = 6, Width = 150 },
                }},
            };
            // STD and PT are both joined through the "Stock" alias: by Stock ID for the source
            // location and by MovedToPTStockID for the PT location.
            l_params.SqlList.Associations = new Association[]{
                new Association { TableName1 = "BOMorderPT", Field1 = "DN N°", TableName2 = "BL", Field2 = "DN N°" },
                new Association { TableName1 = "BL", Field1 = "MFG Order", TableName2 = "MFGorder", Field2 = "MFG Order" },
                new Association { TableName1 = "BOMorderPT", Field1 = "PN", TableName2 = "PartNumber", Field2 = "Part Number" },
                new Association { TableName1 = "BOMorderPT", Field1 = "Stock ID", TableName2 = "STD", Field2 = "ID", Alias = "Stock" },
                new Association { TableName1 = "BOMorderPT", Field1 = "MovedToPTStockID", TableName2 = "PT", Field2 = "ID", Alias = "Stock" }
            };
            // have some conditions
            l_params.SqlList.OrderBys = new OrderBy[] {
                    new OrderBy { TableName = "BOMorderPT", Field = "PN", Desc = false }
                };
            // Restricted to the DN selected in the upper list when the window opens.
            l_params.SqlList.Conditions = new Condition[] {
                    new Condition { Table = "BOMorderPT", Restriction = "DN N°=" + SelectedDN }
                };
            // smart sql list parameters
            l_params.SmartSqlList = new ParamsSmartSqlList();
            l_params.SmartSqlList.HeaderHeight = 20;
            l_params.SmartSqlList.SpaceBetweenLabel = 0;
            l_params.SmartSqlList.TextToDisplay = "Parts(s)";
            //filter params
            List<ParamsTextBox> l_listTextBoxFilters = new List<ParamsTextBox>() {
                new ParamsTextBox{ TableName = "BOMorderPT", Field = "PN", Description="", Type=ParamsTextBox.InputType.TextBox, Enabled=new bool[]{true}},
                new ParamsTextBox{ TableName = "PartNumber", Field = "Short Description", Description="", Type=ParamsTextBox.InputType.TextBox, Enabled=new bool[]{true}},
            };
            ParamsFilter l_FilterRecord = new ParamsFilter
            {
                NbTextBox = l_listTextBoxFilters.Count,
                NbColumn = 2,
                HorizontalPaddingLeft = 0,
                HorizontalSpace = 5,
                VerticalSpace = 0,
                WidthColumn = new int[] { 290, 290 }
            };

            RecordViewer l_rv = new RecordViewer(m_ConnectedDataBase, l_params, l_title, l_FilterRecord, l_listTextBoxFilters.ToArray());
            // Prints with the viewer's current data and filter.
            l_rv.SetPrintAction = () => PrintPreparePTStock(l_rv.GetSqlDataTableCopy, l_rv.GetFilter);
            l_rv.Show();
        }
        private void PrintPreparePTStock(DataTable x_DataTableToExport, String x_userFilter)
        {
            Dictionary<string, string> l_dicoValue = InitDictionaryWildChar();
            // Starts from the DN export settings filled with the wildcard values. Nine widths
            // match the seven visible columns plus the two with width -1 (DN N° and Boards Qty),
            // which get 0.
            ExportExcel l_ParamsExcel = Utils.ChangeExcelParam(m_ExcelParamsDN, l_dicoValue);
            l_ParamsExcel.LeftHeaderPDF = $@"PT Stock Prepared for DN N°{SelectedDN} / ORDER N°{SelectedMFGOrder}";
            l_ParamsExcel.WidthColumn = new float[] { 25, 60, 10, 10, 11, 35, 20, 0, 0 };
            // The title grid is grown by two rows: existing rows are copied, then a "User filter
            // :" row and an empty row are appended.
            String[,] l_globalTitle = new String[l_ParamsExcel.TitleText.GetLength(0) + 2, l_ParamsExcel.TitleText.GetLength(1)];
            for (int i = 0; i < l_ParamsExcel.TitleText.GetLength(0); i++)
            {
                for (int j = 0; j < l_ParamsExcel.TitleText.GetLength(1); j++) l_globalTitle[i, j] = l_ParamsExcel.TitleText[i, j];
            }
            l_globalTitle[l_ParamsExcel.TitleText.GetLength(0), 0] = "User filter :";
            // A filter string of "1" is printed as an empty filter.
            l_globalTitle[l_ParamsExcel.TitleText.GetLength(0), 1] = x_userFilter == "1" ? "" : x_userFilter;
            l_globalTitle[l_ParamsExcel.TitleText.GetLength(0) + 1, 0] = "";
            l_globalTitle[l_ParamsExcel.TitleText.GetLength(0) + 1, 1] = "";
            l_ParamsExcel.TitleText = l_globalTitle;
            // File name from the PCBA, the order and the DN, saved in the PCBA folder's "Stock"
            // subfolder and sorted by PN.
            String l_strFileName = $@"{PCBASelected}_PT_Stock_Prepared_ODR{SelectedMFGOrder}_DN{SelectedDN}";

            if (l_ParamsExcel != null)
            {
                if (x_DataTableToExport.Rows.Count > 0)
                {
                    ManageStock.ExportTable(x_DataTableToExport.Select(null, "PN").Any() ? x_DataTableToExport.Select(null, "PN").CopyToDataTable() : x_DataTableToExport.Clone(),
                    l_ParamsExcel,
                    $"{m_RequestSimplifier.PathPCBA(PCBASelected).TrimEnd('\\')}\\Stock\\",
                    true,
                    l_strFileName,
                    true
                    );
                }
                else
                {/*If datatable to export have no rows*/
                    MessageBox.Show("Nothing to export...", "Export list empty", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }
    }
}
