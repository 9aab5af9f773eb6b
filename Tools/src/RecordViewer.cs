/*
 * Shows a titled window where a filter narrows the rows of a database query listed in a grid below
 * it, with two optional check boxes and a Print button. The constructor wires the filter's box
 * validation and the form's Load to RefreshData. RefreshData hands the filter condition and any
 * surrounding prefix/suffix to the list, which reruns its query and updates its header total.
 * Place stacks the controls vertically and gives the list whatever height remains; it runs at
 * construction and on every resize.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Tools;

namespace GUI
{
    /// <summary>
    /// A window with a filter over a smart list, two check boxes (hidden until the caller uses
    /// them) and a Print button running SetPrintAction. The list is loaded when the window opens.
    /// </summary>
    public class RecordViewer : FormTemplate
    {
        private Label m_lbTitle;
        private ManageFilter m_Filter;
        private CheckBox m_CheckBox1;
        private CheckBox m_CheckBox2;
        private Button m_BtnPrint;
        private SmartSqlList m_SmartSqlList;
        /// <summary>
        /// Stays null until SurroundingFilterCondition is set, so the query is not wrapped.
        /// </summary>
        private string[] m_astrSurrounding;
        private Action m_ActPrint;

        public RecordViewer(ManageDataBase x_dataBase, SqlListParameters x_params, string x_strTitle, ParamsFilter x_filter, ParamsTextBox[] x_boxes)
        {
            m_lbTitle = new Label { AutoSize = true, Location = new Point(5, 5), Font = new Font(Font.FontFamily, 14F, FontStyle.Bold) };
            m_Filter = new ManageFilter { BorderStyle = BorderStyle.FixedSingle, ConnectedDatabase = x_dataBase, Params = x_filter };
            m_Filter.TextBoxAssociation.AddRange(x_boxes);
            m_Filter.Initialize(0);
            // Validating a filter box reruns the query with the new condition.
            m_Filter.ActValidationTextBox = RefreshData;
            m_CheckBox1 = new CheckBox { Visible = false, Width = 150 };
            m_CheckBox2 = new CheckBox { Visible = false, Width = 150 };
            m_BtnPrint = new Button { Text = "Print" };
            // The null-conditional makes Print do nothing until SetPrintAction supplies an action.
            m_BtnPrint.Click += (s, e) => m_ActPrint?.Invoke();
            m_SmartSqlList = new SmartSqlList { ConnectedDataBase = x_dataBase, Params = x_params.SqlList, m_ParamsSmartList = x_params.SmartSqlList };
            Controls.AddRange(new Control[] { m_lbTitle, m_Filter, m_CheckBox1, m_CheckBox2, m_BtnPrint, m_SmartSqlList });
            SetTitle = x_strTitle;
            // The width fits every filter column, but is never below 800. For example, padding 10,
            // widths {100,150}, 2 columns and spacing 15 give 10+250+30+20 = 310, so the width is
            // 800.
            ClientSize = new Size(Math.Max(800, x_filter.HorizontalPaddingLeft + x_filter.WidthColumn.Sum() + x_filter.NbColumn * x_filter.HorizontalSpace + 20), 700);
            Resize += (s, e) => Place();
            Place();
        }

        private void Place()
        {
            // Each position depends on the bottom of the control above it. The filter must be
            // sized before the check boxes read m_Filter.Bottom.
            m_Filter.Location = new Point(0, m_lbTitle.Bottom + 5);
            m_Filter.AutoAdjustSize(ClientSize);
            m_CheckBox1.Location = new Point(5, m_Filter.Bottom + 5);
            m_CheckBox2.Location = new Point(m_CheckBox1.Right + 5, m_CheckBox1.Top);
            m_BtnPrint.Location = new Point(m_CheckBox2.Right + 5, m_CheckBox1.Top);
            m_SmartSqlList.Location = new Point(0, m_BtnPrint.Bottom + 5);
            // The list takes the full width and the height left below the button row.
            m_SmartSqlList.MaxSize(new Size(ClientSize.Width, ClientSize.Height - m_SmartSqlList.Top));
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The first query runs after base.OnLoad has raised Load, so Load handlers can still
            // set the surrounding text or SqlListParam.
            RefreshData();
        }

        public CheckBox GetCheckBox1 { get { return m_CheckBox1; } }
        public CheckBox GetCheckBox2 { get { return m_CheckBox2; } }

        /// <summary>
        /// The list's own query parameters: changes show at the next RefreshData.
        /// </summary>
        public ParamsSqlList SqlListParam { get { return m_SmartSqlList.Params; } }

        /// <summary>
        /// {prefix, suffix} put around the list query, or null.
        /// </summary>
        public string[] SurroundingFilterCondition { set { m_astrSurrounding = value; } }

        public string SetTitle { set { m_lbTitle.Text = value; Text = value; } }
        public Action SetPrintAction { set { m_ActPrint = value; } }
        /// <summary>
        /// Returns a copy, so a caller editing it does not change the table the grid shows.
        /// </summary>
        public DataTable GetSqlDataTableCopy { get { return m_SmartSqlList.CurrentDataTable.Copy(); } }

        /// <summary>
        /// The filter condition, "1" when no box is filled.
        /// </summary>
        public string GetFilter { get { return m_Filter.Condition == "" ? "1" : m_Filter.Condition; } }

        public void SetFilterValue(string x_strTable, string x_strField, string x_strValue)
        {
            m_Filter.SetFilterValue(x_strTable, x_strField, x_strValue);
        }

        public void RefreshData()
        {
            // Passes the raw condition; an empty one leaves the list's WHERE clause unchanged.
            m_SmartSqlList.RefreshAll(m_Filter.Condition, m_astrSurrounding);
        }
    }
}
