using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Tools;

namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// The main window: logs the user in, holds the services and settings every window uses, the
    /// part number and PCBA tabs, the admin tab, and the last opened window of each kind.
    /// </summary>
    public partial class MainForm : Form, IMessageFilter
    {
        public ManageDataBase DVPELEC { get; private set; }
        public IniParameters IniParameters { get; private set; }
        public Parameters Params { get; private set; }
        public RequestSimplifier RequestSimplifier { get; private set; }
        public ManageBOM ToolsBOM { get; private set; }
        public ManageStock StockManagement { get; private set; }
        public Dictionary<string, object> ListForms = new Dictionary<string, object>();
        public bool CloseAlert = true;

        public MainTab MTabPN { get; private set; }
        public MainTab MTabPCBA { get; private set; }

        public MainActionTabPN m_ActTabPN;
        public MainActionTabPCBA m_ActTabPCBA;
        public MainActionPCBADetails m_ActPCBADetails;
        public MainActionMfrOrder m_ActMfrOrder;
        public MainActionBOMReference m_ActBOMReference;
        public MainActionMatesDetails m_ActMatesDetails;
        public MainActionMPNDetails m_ActMPNDetails;
        public MainActionTabCase m_ActTabCase;
        public MainActionSearchPNinPCBA m_ActSearchPNinPCBA;
        public MainActionStockView m_ActStockView;
        public MainActionPNDetails m_ActPNDetails;
        public MainActionPCBAStockDetails m_ActPCBAStockDetails;
        public MainActionPNReturnBox m_ActPNReturnBox;
        public MainActionPNCheckBox m_ActPNCheckBox;

        private MainEventForm m_EventForm;
        private Dictionary<Type, Form> m_ChildForms = new Dictionary<Type, Form>();

        // The last opened window of each kind; null once it is closed.
        public AddInDataBase FormAdd { get { return GetChild<AddInDataBase>(); } set { SetChild(value); } }
        public PNDetails FormPNDetails { get { return GetChild<PNDetails>(); } set { SetChild(value); } }
        public MatesDetails FormMatesDetails { get { return GetChild<MatesDetails>(); } set { SetChild(value); } }
        public MPNDetails FormMPNDetails { get { return GetChild<MPNDetails>(); } set { SetChild(value); } }
        public PCBADetails FormPCBADetails { get { return GetChild<PCBADetails>(); } set { SetChild(value); } }
        public ManufacturingOrder FormManufacturingOrder { get { return GetChild<ManufacturingOrder>(); } set { SetChild(value); } }
        public PNStockView FormViewStockPN { get { return GetChild<PNStockView>(); } set { SetChild(value); } }
        public SearchPNinPCBA FormSearchPNinPCBA { get { return GetChild<SearchPNinPCBA>(); } set { SetChild(value); } }
        public PCBAStockDetails FormPCBAStockDetails { get { return GetChild<PCBAStockDetails>(); } set { SetChild(value); } }
        public PNreturnBox FormPNReturnBox { get { return GetChild<PNreturnBox>(); } set { SetChild(value); } }
        public PNCheckBox FormPNCheckBox { get { return GetChild<PNCheckBox>(); } set { SetChild(value); } }

        /// <summary>
        /// The program's main window, on the database named in EPDB.ini.
        /// </summary>
        public MainForm() : this(new IniParameters(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EPDB.ini")))
        {
        }

        public MainForm(IniParameters x_Ini) : this(new ManageDataBase(x_Ini.DataBase.Server, x_Ini.DataBase.Name, x_Ini.DataBase.Port))
        {
            IniParameters = x_Ini;
        }

        /// <summary>
        /// The main window on a given database; the user logs in when the window is shown.
        /// </summary>
        public MainForm(ManageDataBase x_DataBase)
        {
            InitializeComponent();
            DVPELEC = x_DataBase;
            m_EventForm = new MainEventForm(this);
            Application.AddMessageFilter(this);
            FormClosed += (sender, e) => Application.RemoveMessageFilter(this);
        }

        /// <summary>
        /// Logs the user in, then builds the tabs; closes the program when the user gives up.
        /// </summary>
        private void MainForm_Shown(object sender, EventArgs e)
        {
            if (LogInUser() == LogIn.ConnectionStatus.Cancel || !GetParams())
            {
                CloseAlert = false;
                Close();
                return;
            }
            Global.ResetUserAccess(DVPELEC);

            RequestSimplifier = new RequestSimplifier(DVPELEC);
            ToolsBOM = new ManageBOM(DVPELEC);
            StockManagement = new ManageStock(DVPELEC);
            m_ActTabPN = new MainActionTabPN(this);
            m_ActTabPCBA = new MainActionTabPCBA(this);
            m_ActPCBADetails = new MainActionPCBADetails(this);
            m_ActMfrOrder = new MainActionMfrOrder(this);
            m_ActBOMReference = new MainActionBOMReference(this);
            m_ActMatesDetails = new MainActionMatesDetails(this);
            m_ActMPNDetails = new MainActionMPNDetails(this);
            m_ActTabCase = new MainActionTabCase(this);
            m_ActSearchPNinPCBA = new MainActionSearchPNinPCBA(this);
            m_ActStockView = new MainActionStockView(this);
            m_ActPNDetails = new MainActionPNDetails(this);
            m_ActPCBAStockDetails = new MainActionPCBAStockDetails(this);
            m_ActPNReturnBox = new MainActionPNReturnBox(this);
            m_ActPNCheckBox = new MainActionPNCheckBox(this);

            MTabPN = new MainTab(DVPELEC, Params.SqlListPNDesign, Params.FilterPN,
                m_ActTabPN.InitListPNTabButtonArea(), m_ActTabPN.InitActionSqlListMainPN(), "PNs");
            m_TabPagePN.Controls.Add(MTabPN);
            MTabPCBA = new MainTab(DVPELEC, Params.SqlListPCBA, Params.FilterPCBA,
                m_ActTabPCBA.InitListPCBATabButtonArea(), m_ActTabPCBA.InitActionListTabPCBA(), "PCBAs");
            m_TabPagePCBA.Controls.Add(MTabPCBA);
            ChangeButtonStatePCBA();
            // The tabs keep the settings read above. Params is read again, so that the windows
            // that change their settings in place (ModifyPartNumber rewrites an association's
            // Field2) do not change the tabs' lists.
            GetParams();

            m_CBTable.DataSource = DVPELEC.SendRequest("SHOW TABLES").Rows.Cast<DataRow>().Select(x_row => x_row[0].ToString()).ToList();
        }

        /// <summary>
        /// Asks user and password until they are right or the user confirms leaving.
        /// </summary>
        private LogIn.ConnectionStatus LogInUser()
        {
            LogIn.ConnectionStatus l_result = LogIn.ConnectionStatus.Failed;
            while (l_result == LogIn.ConnectionStatus.Failed)
            {
                l_result = LogIn.Show(DVPELEC);
                if (l_result == LogIn.ConnectionStatus.Cancel
                    && MessageBox.Show("Do you want to exit the application ?", "Exit", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    l_result = LogIn.ConnectionStatus.Failed;
                }
            }
            return l_result;
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (CloseAlert && MessageBox.Show("Do you want to exit the application ?", "Exit", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Reloads the settings from Parameters.Json; shows the error and returns false when they
        /// cannot be read.
        /// </summary>
        public bool GetParams()
        {
            try
            {
                Params = Parameters.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Parameters.Json"));
                return true;
            }
            catch (Exception l_e)
            {
                MessageBox.Show("The settings cannot be read from Parameters.Json:\n" + l_e.Message, "Parameters", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        public void ChangeUserName(string x_user)
        {
            m_lbUser.Text = "User : " + x_user;
            Text = "EPDB - " + x_user;
        }

        /// <summary>
        /// Fits the PCBA tab buttons to the selected PCBA: protect and archive toggle their texts,
        /// and a BOM can be imported only into a PCBA neither archived nor already imported.
        /// </summary>
        public void ChangeButtonStatePCBA()
        {
            if (MTabPCBA == null)
            {
                return;
            }
            bool l_bArchived = MTabPCBA.GetSelectedValue("Archived") == true.ToString();
            MTabPCBA.ButtonArea.ChangeText(12, MTabPCBA.GetSelectedValue("Protected") == true.ToString() ? "Unprotect Folder" : "Protect Folder");
            MTabPCBA.ButtonArea.ChangeText(13, l_bArchived ? "Unarchive PCBA" : "Archive PCBA");
            MTabPCBA.ButtonArea.EnableButton(6, !l_bArchived && MTabPCBA.GetSelectedValue("Import OK") != true.ToString());
        }

        /// <summary>
        /// Opens the viewer of a table: double-click deletes the row, Shift+double-click refreshes.
        /// </summary>
        public TableViewer OpenTable(string x_strTable)
        {
            TableViewer l_viewer = null;
            l_viewer = new TableViewer(DVPELEC, x_strTable, new ActionSQlList()
            {
                m_ActDClickSqlList = () => l_viewer.DeleteRow(),
                m_ActDClickShiftSqlList = () => l_viewer.RefreshData(),
            });
            m_EventForm.InitEvent(l_viewer);
            return l_viewer;
        }

        /// <summary>
        /// Registers a window that no Form* field keeps (a dialog).
        /// </summary>
        public void InitEvent(Form x_form)
        {
            m_EventForm.InitEvent(x_form);
        }

        private void m_BtnOpenTable_Click(object sender, EventArgs e)
        {
            OpenTable(m_CBTable.Text);
        }

        private void m_BtnECADStatus_Click(object sender, EventArgs e)
        {
            MainActionTabPN.ECADStatusAllUpdate(DVPELEC);
            MTabPN.RefreshList();
        }

        private void m_BtnChangeUser_Click(object sender, EventArgs e)
        {
            m_EventForm.ChangeUser();
        }

        /// <summary>
        /// A click in a window makes it again the one of its kind, as activating it does (a window
        /// is not activated by a click on every system).
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            const int WM_LBUTTONDOWN = 0x0201;
            Form l_form = m.Msg == WM_LBUTTONDOWN ? Control.FromHandle(m.HWnd)?.FindForm() : null;
            if (l_form != null && m_ChildForms.ContainsKey(l_form.GetType()))
            {
                m_ChildForms[l_form.GetType()] = l_form;
            }
            return false;
        }

        private T GetChild<T>() where T : Form
        {
            Form l_form;
            m_ChildForms.TryGetValue(typeof(T), out l_form);
            return (T)l_form;
        }

        /// <summary>
        /// Keeps a newly opened window as the last of its kind and registers it; the field goes
        /// back to null after the window closes, once its own closing handlers have run.
        /// </summary>
        private void SetChild<T>(T x_form) where T : Form
        {
            m_ChildForms[typeof(T)] = x_form;
            if (x_form == null)
            {
                return;
            }
            x_form.FormClosed += (sender, e) =>
            {
                if (IsHandleCreated)
                {
                    BeginInvoke(new Action(() =>
                    {
                        if (GetChild<T>() == x_form)
                        {
                            m_ChildForms[typeof(T)] = null;
                        }
                    }));
                }
            };
            // The buttons of a window act on its Form* field: the window the user activates
            // becomes again the one of its kind.
            x_form.Activated += (sender, e) => m_ChildForms[typeof(T)] = x_form;
            m_EventForm.InitEvent(x_form);
        }
    }
}
