using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GUI;
using Tools;

namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// The content of a main tab (part numbers, PCBAs): its buttons, a filter and the list it
    /// filters.
    /// </summary>
    public class MainTab : UserControl
    {
        private Panel m_PanelButtons = new Panel();
        private ManageFilter m_Filter = new ManageFilter();
        private SmartSqlList m_SqlList = new SmartSqlList();

        public CreateButtonArea ButtonArea { get; private set; }

        public MainTab(ManageDataBase x_DataBase, SqlListParameters x_ParamsSqlList, FilterParameters x_ParamsFilter,
            List<STParamsButton> x_Buttons, ActionSQlList x_ActSqlList, string x_strDesc)
        {
            Dock = DockStyle.Fill;
            m_Filter.BorderStyle = BorderStyle.FixedSingle;
            Controls.Add(m_PanelButtons);
            Controls.Add(m_Filter);
            Controls.Add(m_SqlList);

            ButtonArea = new CreateButtonArea(m_PanelButtons)
            {
                PaddingHorizontal = 5,
                PaddingVertical = 5,
                WidthButton = 150,
                NbBtnPerCol = 3,
            };
            ButtonArea.CreateButton(x_Buttons);

            m_Filter.ClearAllFilter();
            m_Filter.ConnectedDatabase = x_DataBase;
            m_Filter.Params = x_ParamsFilter.Filter;
            m_Filter.TextBoxAssociation.AddRange(x_ParamsFilter.TextBox);
            m_Filter.Initialize(0, true);
            m_Filter.ActValidationTextBox = RefreshList;

            m_SqlList.Params = x_ParamsSqlList.SqlList;
            m_SqlList.m_ParamsSmartList = x_ParamsSqlList.SmartSqlList;
            m_SqlList.ConnectedDataBase = x_DataBase;
            m_SqlList.ActionOnList = x_ActSqlList;
            m_SqlList.RowSelection = true;
            m_SqlList.Desc = x_strDesc;

            Resize += (sender, e) => ResizeComponents();
            RefreshList();
        }

        /// <summary>
        /// Buttons on top, the filter under them, the list in the height left.
        /// </summary>
        private void ResizeComponents()
        {
            m_Filter.Location = new Point(0, m_PanelButtons.Height);
            m_Filter.AutoAdjustSize(new Size(Width - 20, Height));
            m_SqlList.Location = new Point(0, m_Filter.Location.Y + m_Filter.Height);
            m_SqlList.MaxSize(new Size(Width - 20, Height - m_SqlList.Location.Y));
        }

        /// <summary>
        /// Reloads the list with the filter's condition ("1" when the filter is empty); the row
        /// selected before is selected again, found by its first column.
        /// </summary>
        public void RefreshList()
        {
            string l_strSelected = m_SqlList.GetData(0, m_SqlList.CurrentRowSelect);
            if (m_Filter.Condition == "")
            {
                m_Filter.Condition = "1";
            }
            m_SqlList.RefreshAll(m_Filter.Condition);
            m_SqlList.GoToRowWithValue(m_SqlList.GetColumnName(0), l_strSelected);
        }

        public string GetSelectedValue(string x_strColumn)
        {
            return m_SqlList.GetData(x_strColumn);
        }

        public SmartSqlList GetList()
        {
            return m_SqlList;
        }
    }
}
