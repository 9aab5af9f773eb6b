/*
 * Shows a table in a SmartSqlList, either from a supplied DataTable, with no database and the
 * filter hidden, or from a named database table, with a ManageFilter whose condition is passed to
 * each refresh. In database mode the constructor looks up the table's primary key column, which
 * PrimaryKeySelected and DeleteRow use to target the selected row. ResizeComponents stacks the
 * title, the filter and the list from top to bottom, and it runs at construction, after each
 * ResizeEnd and at the end of RefreshData.
 */
using GUI;
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Tools;

namespace EPDB_GalbelorPartDataBase
{
    public partial class TableViewer : FormTemplate
    {
        private ManageDataBase m_ConnectedDataBase;
        private ManageFilter m_Filter;
        private SmartSqlList m_SmartSqlList;
        private Label m_lbTitleTable;
        private Label m_lbTitle;
        private Label m_lbInfo;

        /// <summary>
        /// The table name is stored in the title label's text, so setting it also updates the
        /// heading. In DataTable mode it holds "Custom DataTable".
        /// </summary>
        private string m_strCurrentTable { get { return m_lbTitleTable.Text; } set { m_lbTitleTable.Text = value; } }
        /// <summary>
        /// Set only when the key lookup returns exactly one row; otherwise it stays null and
        /// PrimaryKeySelected returns null.
        /// </summary>
        private string m_strFieldID { get; set; }

        public string Info
        {
            set
            {
                m_lbInfo.Text = value;
            }
        }
        //Return the value in the FieldID column source of the row selected
        public string PrimaryKeySelected { get { return m_strFieldID == null ? null : m_SmartSqlList.GetData(m_strFieldID); } }

        public TableViewer(DataTable x_DataTable, ActionSQlList x_ActionSqlList) : base()
        {
            InitializeComponent();
            m_strCurrentTable = "Custom DataTable";
            // m_strCurrentTable is already set, so the list text reads "Total in Custom DataTable
            // :". m_ConnectedDataBase is null here, so the label spacing is 0.
            m_SmartSqlList.m_ParamsSmartList = CreateParamSqlList();
            m_SmartSqlList.Params = Utils.CreateParamSqlList(x_DataTable);
            m_SmartSqlList.Desc = "rows";
            m_lbInfo.Text = "";
            m_SmartSqlList.CurrentDataTable = x_DataTable;
            m_SmartSqlList.ActionOnList = x_ActionSqlList;
            ResizeEnd += (sender,e)=> ResizeComponents();

            ResizeComponents();
            Show();
        }
        public TableViewer(ManageDataBase x_ConnectedDatabase, string x_strTable, ActionSQlList x_ActionSqlList) : base()
        {
            InitializeComponent();
            m_ConnectedDataBase = x_ConnectedDatabase;
            m_strCurrentTable = x_strTable;
            // The key column name is read from the "Column_name" field of the returned row.
            DataTable dt = m_ConnectedDataBase.SendRequest(MySQLRequestCreator.GetInfoPrimaryKey(m_strCurrentTable), ManageDataBase.Access.READ);
            if (dt.Rows.Count == 1) { m_strFieldID = dt.Rows[0]["Column_name"].ToString(); }
            else { m_strFieldID = null; }
            //Filter
            m_Filter.ClearAllFilter();
            m_Filter.ConnectedDatabase = m_ConnectedDataBase;
            // Params must be set before the next line, because that line reads Params.NbTextBox.
            m_Filter.Params = CreateParamFilter();
            m_Filter.TextBoxAssociation.AddRange(Utils.CreateParamFilter(m_ConnectedDataBase, m_strCurrentTable, m_Filter.Params.NbTextBox));
            m_Filter.Initialize(0);//initialize Textbox count as the sql parameter is only a "*"
            // When the filter is validated, RefreshData reruns, so the list follows the new filter
            // condition.
            m_Filter.ActValidationTextBox = new Action(() => { RefreshData(); }); //Validation by SMARTscanner from smartSQLlist and double click on item in smartsqllist  
            m_Filter.AutoAdjustColumn();

            //SmartSqlList
            m_SmartSqlList.ConnectedDataBase = m_ConnectedDataBase;
            // m_ConnectedDataBase is assigned above, so this gives a label spacing of 180 rather
            // than 0.
            m_SmartSqlList.m_ParamsSmartList = CreateParamSqlList();
            m_SmartSqlList.Params = Utils.CreateParamSqlList(m_ConnectedDataBase, m_strCurrentTable);
            m_SmartSqlList.ActionOnList = x_ActionSqlList;
            m_SmartSqlList.RowSelection = true; //Can de select item in smart sql list
            ResizeEnd += (sender, e) => ResizeComponents();
            RefreshData();
            Show();
        }

        private void ResizeComponents()
        {
            // Centres the title and table name as one block. For example, with a width of 1350 and
            // labels 251 and 146 wide, X = (1350-251-146)/2 = 476. The table label then starts at
            // 727 and is lowered by (32-25)/2 = 3 to centre it against the taller title.
            m_lbTitle.Location = new Point((Size.Width - m_lbTitle.Size.Width - m_lbTitleTable.Size.Width) / 2, 0);
            m_lbTitleTable.Location = new Point(m_lbTitle.Location.X + m_lbTitle.Size.Width, m_lbTitle.Location.Y + (m_lbTitle.Size.Height - m_lbTitleTable.Size.Height) / 2);
            // A null database means DataTable mode: the filter is collapsed to zero size at Y 50,
            // so the list starts right under the title.
            if (m_ConnectedDataBase == null)
            {
                m_Filter.Location = new Point(0, 50);
                m_Filter.Size = new Size(0, 0);
                m_Filter.Hide();
            }
            else
            {
                m_Filter.Location = new Point(0, m_lbTitleTable.Location.Y + m_lbTitleTable.Size.Height + 10);
                m_Filter.AutoAdjustSize(new Size(Size.Width- 20, Size.Height));
            }
            m_SmartSqlList.Location = new Point(0, m_Filter.Location.Y + m_Filter.Size.Height);
            // The list takes the window width minus 20 and the height left below its top edge
            // minus 50.
            m_SmartSqlList.MaxSize(new Size(Size.Width-20, Size.Height - m_SmartSqlList.Location.Y -50));
        }
        private ParamsFilter CreateParamFilter()
        {
            ParamsFilter param = new ParamsFilter();
            // Runs a select-all query only to count columns, giving one filter text box per
            // column.
            param.NbTextBox = m_ConnectedDataBase.SendRequest(MySQLRequestCreator.SelectAllInTable(m_strCurrentTable), ManageDataBase.Access.READ).Columns.Count;
            param.NbColumn = 4;
            param.HorizontalPaddingLeft = 0;
            param.HorizontalSpace = 5;
            param.VerticalSpace = 0;
            param.WidthColumn = new int[] { 290, 290, 290, 290 };
            return param;
        }

        //Refresh le filter SmartSqlList et ajuste en conséquence la taille de la fenetre
        public void RefreshData()
        {
            // The row count and the first-column values of the selected row and the row above it
            // are read before the refresh. If the count then drops by exactly one, a deletion is
            // assumed and the row above is reselected. For example, with 10 rows and row 4
            // selected and deleted, 9 rows remain and the value from row 3 is found again. In any
            // other case the same value is reselected.
            int l_iBeforeTotalRow = m_SmartSqlList.TotalRow;
            string strBeforeSelect = m_SmartSqlList.GetData(0, m_SmartSqlList.CurrentRowSelect);
            string strAfterTheCurrentDelete = m_SmartSqlList.GetData(0, m_SmartSqlList.CurrentRowSelect - 1);
            m_SmartSqlList.RefreshAll(m_Filter.Condition);

            if (l_iBeforeTotalRow - 1 == m_SmartSqlList.TotalRow)
            {
                //On a supprimé un row dans la table
                m_SmartSqlList.GoToRowWithValue(m_SmartSqlList.GetColumnName(0), strAfterTheCurrentDelete);
            }
            else
            {
                //On est juste rentré dans la fenentre et tout est ok
                m_SmartSqlList.GoToRowWithValue(m_SmartSqlList.GetColumnName(0), strBeforeSelect);
            }

            ResizeComponents();
        }
        private ParamsSmartSqlList CreateParamSqlList()
        {
            ParamsSmartSqlList smartListParams = new ParamsSmartSqlList();
            smartListParams.HeaderHeight = 30;
            smartListParams.SpaceBetweenLabel = m_ConnectedDataBase == null ? 0 : 180;
            smartListParams.TextToDisplay= string.Format("Total in {0} :",m_strCurrentTable);
            return smartListParams;
        }

        //Delete Out Database and In database viewer
        public void DeleteRow()
        {
            string PrimaryKey = this.PrimaryKeySelected;
            DialogResult res = MessageBox.Show(string.Format("Do you want to delete the row corresponding with the primary key : '{0}' ?", PrimaryKey), "Delete row", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (res == DialogResult.Yes)
            {
                // The WHERE clause is `key`='value', with the value escaped. The refresh
                // afterwards reloads the list and moves the selection to the row above.
                m_ConnectedDataBase.SendRequest(MySQLRequestCreator.DeleteFromTable(m_strCurrentTable, string.Format("`{0}`='{1}'", m_strFieldID, EscapeSqlValue(PrimaryKey))), ManageDataBase.Access.WRITE);
                RefreshData();
            }
        }

        private static string EscapeSqlValue(string x_strValue)
        {
            if (x_strValue == null) { return ""; }
            // Doubles backslashes and single quotes so the value stays inside the quoted literal;
            // for example, it's becomes it''s. A null value gives an empty string.
            return x_strValue.Replace("\\", "\\\\").Replace("'", "''");
        }

        public string GetData(string x_strColumn)
        {
            return m_SmartSqlList.GetData(x_strColumn);
        }
    }
}
