using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Tools;

namespace GUI
{
    /// <summary>
    /// A grid of the rows of a multi-table SELECT (Params) or of a given DataTable, with the
    /// double-click and selection actions of ActionOnList.
    /// </summary>
    public class SqlList : UserControl
    {
        protected DataGridView m_Grid;
        private DataTable m_DataTable;
        private bool m_bRowSelection = true;
        /// <summary>
        /// While true, a selection change does not run m_ActSelectedIndexChanged.
        /// </summary>
        private bool m_bMute;
        /// <summary>
        /// The row selected at the last selection change (the grid reports one change several times).
        /// </summary>
        private int m_iSelectedRow = -1;

        /// <summary>
        /// The query; setting it runs nothing.
        /// </summary>
        public ParamsSqlList Params { get; set; }
        public ManageDataBase ConnectedDataBase { get; set; }
        public ActionSQlList ActionOnList { get; set; } = new ActionSQlList();

        /// <summary>
        /// Whether the selected row is highlighted.
        /// </summary>
        public bool RowSelection
        {
            get { return m_bRowSelection; }
            set
            {
                m_bRowSelection = value;
                m_Grid.DefaultCellStyle.SelectionBackColor = value ? SystemColors.Highlight : SystemColors.Window;
                m_Grid.DefaultCellStyle.SelectionForeColor = value ? SystemColors.HighlightText : SystemColors.ControlText;
            }
        }

        /// <summary>
        /// The shown table; setting it shows that table, selects its first row and runs the
        /// data-bound and (when there is a row) selection actions.
        /// </summary>
        public DataTable CurrentDataTable
        {
            get { return m_DataTable; }
            set
            {
                m_bMute = true;
                m_DataTable = value;
                m_Grid.DataSource = value;
                SetColumnWidths();
                GoToRow(0, false);
                m_iSelectedRow = CurrentRowSelect;
                m_bMute = false;
                OnDataBound();
                ActionOnList?.m_ActDataBinded?.Invoke();
                if (TotalRow > 0) { ActionOnList?.m_ActSelectedIndexChanged?.Invoke(); }
            }
        }

        public int TotalRow { get { return m_DataTable == null ? 0 : m_Grid.Rows.Count; } }

        /// <summary>
        /// The index of the selected row, -1 when there is none.
        /// </summary>
        public int CurrentRowSelect { get { return m_Grid.CurrentRow == null ? -1 : m_Grid.CurrentRow.Index; } }

        public SqlList()
        {
            m_Grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                MultiSelect = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
            };
            m_Grid.CellDoubleClick += (s, e) => { if (e.RowIndex >= 0) { DoubleClickRow(ModifierKeys); } };
            m_Grid.SelectionChanged += (s, e) => SelectionChanged();
            // A grid not shown yet makes its columns only when it is shown: the widths are set then.
            m_Grid.DataBindingComplete += (s, e) => SetColumnWidths();
            Controls.Add(m_Grid);
        }

        private void SelectionChanged()
        {
            if (CurrentRowSelect == m_iSelectedRow) { return; }
            m_iSelectedRow = CurrentRowSelect;
            if (!m_bMute && m_iSelectedRow >= 0) { ActionOnList?.m_ActSelectedIndexChanged?.Invoke(); }
        }

        /// <summary>
        /// Runs the double-click action of the held modifier key: Ctrl, Shift or none.
        /// </summary>
        private void DoubleClickRow(Keys x_modifiers)
        {
            Action l_action = (x_modifiers & Keys.Control) != 0 ? ActionOnList?.m_ActDClickControlSqlList
                            : (x_modifiers & Keys.Shift) != 0 ? ActionOnList?.m_ActDClickShiftSqlList
                            : ActionOnList?.m_ActDClickSqlList;
            l_action?.Invoke();
        }

        /// <summary>
        /// Width of each column of Params; -1 hides it.
        /// </summary>
        private void SetColumnWidths()
        {
            if (Params == null) { return; }
            foreach (Column l_column in Params.Tables.SelectMany(t => t.Columns))
            {
                DataGridViewColumn l_gridColumn = m_Grid.Columns[l_column.Alias ?? l_column.Field];
                if (l_gridColumn == null) { continue; }
                l_gridColumn.Visible = l_column.Width != -1;
                if (l_column.Width > 0) { l_gridColumn.Width = l_column.Width; }
            }
        }

        protected virtual void OnDataBound()
        {
        }

        /// <summary>
        /// Runs the Params query, with x_strCondition AND-ed into its WHERE and the whole wrapped
        /// in x_astrSurrounding {prefix, suffix} when given, and shows the result. Does nothing
        /// without a database.
        /// </summary>
        public void RefreshData(string x_strCondition, string[] x_astrSurrounding = null)
        {
            if (ConnectedDataBase == null) { return; }
            string l_request = MySQLRequestCreator.SelectInMultitable(Params);
            if (!string.IsNullOrEmpty(x_strCondition))
            {
                l_request = l_request.Insert(l_request.IndexOf("WHERE") + 5, " (" + x_strCondition + ") AND");
            }
            if (x_astrSurrounding != null) { l_request = x_astrSurrounding[0] + l_request + x_astrSurrounding[1]; }
            CurrentDataTable = ConnectedDataBase.SendRequest(l_request);
        }

        /// <summary>
        /// Takes the given size whatever its rows: the rows bound later scroll in it, and are never
        /// hidden under what the window placed below the list.
        /// </summary>
        public void AdjustSize(Size x_max)
        {
            Size = x_max;
        }

        /// <summary>
        /// The value of the column in the selected row; null when no row is selected.
        /// </summary>
        public string GetData(string x_strColumn)
        {
            return GetCell(CurrentRowSelect, x_strColumn);
        }

        public string[] GetColumn(string x_strColumn)
        {
            return Enumerable.Range(0, TotalRow).Select(i => GetCell(i, x_strColumn)).ToArray();
        }

        /// <summary>
        /// The value of the column in the shown row x_iRow; null out of range.
        /// </summary>
        protected string GetCell(int x_iRow, string x_strColumn)
        {
            if (x_iRow < 0 || x_iRow >= TotalRow || x_strColumn == null || !m_DataTable.Columns.Contains(x_strColumn)) { return null; }
            return ((DataRowView)m_Grid.Rows[x_iRow].DataBoundItem).Row[x_strColumn].ToString();
        }

        /// <summary>
        /// Selects row x_iRow (ignored out of range); x_bNotify runs the selection action.
        /// </summary>
        public void GoToRow(int x_iRow, bool x_bNotify)
        {
            DataGridViewColumn l_column = m_Grid.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.Visible);
            if (x_iRow < 0 || x_iRow >= TotalRow || l_column == null) { return; }
            bool l_bMute = m_bMute;
            m_bMute = !x_bNotify;
            m_Grid.CurrentCell = m_Grid.Rows[x_iRow].Cells[l_column.Index];
            m_bMute = l_bMute;
        }
    }

    /// <summary>
    /// A SqlList under a header strip "TextToDisplay TotalRow Desc" set by m_ParamsSmartList.
    /// </summary>
    public class SmartSqlList : SqlList
    {
        public ParamsSmartSqlList m_ParamsSmartList;
        private string m_strDesc;
        private Panel m_PanelHeader;
        private Label m_lbText;
        private Label m_lbTotal;

        /// <summary>
        /// The unit shown after the total.
        /// </summary>
        public string Desc
        {
            get { return m_strDesc; }
            set { m_strDesc = value; UpdateHeader(); }
        }

        public SmartSqlList()
        {
            m_lbText = new Label { AutoSize = true, Location = new Point(0, 0) };
            m_lbTotal = new Label { AutoSize = true };
            m_PanelHeader = new Panel { Dock = DockStyle.Top, Height = 0 };
            m_PanelHeader.Controls.Add(m_lbText);
            m_PanelHeader.Controls.Add(m_lbTotal);
            Controls.Add(m_PanelHeader);
        }

        protected override void OnDataBound()
        {
            UpdateHeader();
        }

        private void UpdateHeader()
        {
            ParamsSmartSqlList l_params = m_ParamsSmartList ?? new ParamsSmartSqlList();
            m_PanelHeader.Height = l_params.HeaderHeight;
            m_lbText.Text = l_params.TextToDisplay;
            m_lbTotal.Text = TotalRow + " " + m_strDesc;
            m_lbTotal.Location = new Point(m_lbText.PreferredWidth + l_params.SpaceBetweenLabel, 0);
        }

        /// <summary>
        /// RefreshData, then the header total (also without a database).
        /// </summary>
        public void RefreshAll(string x_strCondition, string[] x_astrSurrounding = null)
        {
            RefreshData(x_strCondition, x_astrSurrounding);
            UpdateHeader();
        }

        /// <summary>
        /// Shows another table (e.g. a condensed view of this one) without a query.
        /// </summary>
        public void ChangeDataSource(DataTable x_dataTable)
        {
            CurrentDataTable = x_dataTable;
        }

        /// <summary>
        /// AdjustSize, under the name the table viewer calls.
        /// </summary>
        public void MaxSize(Size x_max)
        {
            AdjustSize(x_max);
        }

        /// <summary>
        /// The value at column x_iColumn of row x_iRow; null out of range.
        /// </summary>
        public string GetData(int x_iColumn, int x_iRow)
        {
            return GetCell(x_iRow, GetColumnName(x_iColumn));
        }

        public string GetNextData(string x_strColumn)
        {
            return CurrentRowSelect < 0 ? null : GetCell(CurrentRowSelect + 1, x_strColumn);
        }

        public string GetPreviousData(string x_strColumn)
        {
            return GetCell(CurrentRowSelect - 1, x_strColumn);
        }

        public string GetColumnName(int x_iIndex)
        {
            return CurrentDataTable == null || x_iIndex < 0 || x_iIndex >= CurrentDataTable.Columns.Count ? null : CurrentDataTable.Columns[x_iIndex].ColumnName;
        }

        /// <summary>
        /// Selects the first row whose column holds x_strValue; no match changes nothing.
        /// </summary>
        public void GoToRowWithValue(string x_strColumn, string x_strValue)
        {
            for (int i = 0; i < TotalRow; i++)
            {
                if (GetCell(i, x_strColumn) == x_strValue)
                {
                    GoToRow(i, true);
                    return;
                }
            }
        }
    }
}
