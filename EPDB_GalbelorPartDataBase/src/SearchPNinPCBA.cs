using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GUI;
using Tools;

namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// The window of the PCBAs whose BOM holds a PN, with a filter on them, the previous / next
    /// buttons of the list it was opened from and the case of the PN.
    /// </summary>
    public class SearchPNinPCBA : FormTemplate
    {
        /// <summary>
        /// The case of the PN.
        /// </summary>
        private string m_strCase;

        private Label m_lbTitle;
        private Label m_lbTitlePN;
        private Label m_lbDesc;

        /// <summary>
        /// The case picture: double-click views the case.
        /// </summary>
        private PictureBox m_PictureCase;
        private Panel m_PanelBtnNav;
        private ManageFilter m_Filter;
        private SmartSqlList m_SqlList;
        private Panel m_PanelBtnBottom;

        /// <summary>
        /// The case of the PN shown.
        /// </summary>
        public string CurrentCase
        {
            get { return m_strCase; }
        }

        /// <summary>
        /// The PCB of the selected row.
        /// </summary>
        public string SelectedPCB
        {
            get { return m_SqlList.GetData("PCB"); }
        }

        /// <summary>
        /// Shows the PCBAs whose BOM holds x_strPN.
        /// </summary>
        /// <param name="x_Params">The list, "$CurrentPN" standing for the PN.</param>
        /// <param name="x_Nav">Previous / next buttons in the opener list.</param>
        /// <param name="x_ActViewCase">Runs on a double-click on the case picture.</param>
        public SearchPNinPCBA(ManageDataBase x_DataBase, string x_strPN, SqlListParameters x_Params, List<STParamsButton> x_Nav, List<STParamsButton> x_BtnBottom,
            Action x_ActViewCase, ActionSQlList x_ActList, FilterParameters x_Filter)
        {
            InitializeComponent();
            RequestSimplifier l_RequestSimplifier = new RequestSimplifier(x_DataBase);
            m_strCase = l_RequestSimplifier.DataPartNumber(x_strPN, "Case");
            m_lbTitlePN.Text = x_strPN;
            m_lbDesc.Text = l_RequestSimplifier.DataPartNumber(x_strPN, "Short Description");
            new ToolTip().SetToolTip(m_PictureCase, "Case : " + m_strCase + "\nDouble-click to view the case");
            m_PictureCase.DoubleClick += (sender, e) => x_ActViewCase();

            new CreateButtonArea(m_PanelBtnNav) { NbBtnPerCol = 1, WidthButton = 100 }.CreateButton(x_Nav);

            m_Filter.ClearAllFilter();
            m_Filter.ConnectedDatabase = x_DataBase;
            m_Filter.Params = x_Filter.Filter;
            m_Filter.TextBoxAssociation.AddRange(x_Filter.TextBox);
            m_Filter.Initialize(0, true);
            m_Filter.ActValidationTextBox = () => RefreshList(m_Filter.Condition);

            SqlListParameters l_Params = Utils.ChangeSqlListParameters(x_Params, new Dictionary<string, string> { { "$CurrentPN", x_strPN } });
            m_SqlList.Params = l_Params.SqlList;
            m_SqlList.m_ParamsSmartList = l_Params.SmartSqlList;
            m_SqlList.ConnectedDataBase = x_DataBase;
            m_SqlList.ActionOnList = x_ActList;
            m_SqlList.Desc = "PCBA(s)";

            new CreateButtonArea(m_PanelBtnBottom) { NbBtnPerCol = 1, WidthButton = 160, PaddingHorizontal = 30 }.CreateButton(x_BtnBottom);

            RefreshList(m_Filter.Condition);
            Show();
        }

        /// <summary>
        /// Reloads the list with this condition ("" or "1" for all the PCBAs).
        /// </summary>
        public void RefreshList(string x_strCondition)
        {
            m_SqlList.RefreshAll(x_strCondition);
            ResizeComponents();
        }

        /// <summary>
        /// Header and buttons on top, then the filter, the list and the bottom buttons.
        /// </summary>
        private void ResizeComponents()
        {
            m_PanelBtnNav.Location = new Point(ClientSize.Width - m_PanelBtnNav.Width - 10, 0);
            m_Filter.Location = new Point(0, Math.Max(m_PictureCase.Bottom, m_PanelBtnNav.Bottom) + 5);
            m_Filter.AutoAdjustSize(new Size(ClientSize.Width, 200));
            m_SqlList.Location = new Point(0, m_Filter.Bottom + 5);
            m_SqlList.AdjustSize(new Size(ClientSize.Width - 20, 400));
            m_PanelBtnBottom.Location = new Point(0, m_SqlList.Bottom + 5);
        }

        /// <summary>
        /// Creates the controls (designer-like layout).
        /// </summary>
        private void InitializeComponent()
        {
            m_lbTitle = new Label();
            m_lbTitlePN = new Label();
            m_lbDesc = new Label();
            m_PictureCase = new PictureBox();
            m_PanelBtnNav = new Panel();
            m_Filter = new ManageFilter();
            m_SqlList = new SmartSqlList();
            m_PanelBtnBottom = new Panel();
            SuspendLayout();
            // 
            // m_lbTitle
            // 
            m_lbTitle.AutoSize = true;
            m_lbTitle.Font = new Font("Microsoft Sans Serif", 20.3F, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point, 0);
            m_lbTitle.ForeColor = Color.FromArgb(255, 128, 0);
            m_lbTitle.Location = new Point(80, 10);
            m_lbTitle.Name = "m_lbTitle";
            m_lbTitle.Text = "PN IN PCBAs :";
            // 
            // m_lbTitlePN
            // 
            m_lbTitlePN.AutoSize = true;
            m_lbTitlePN.Font = new Font("Microsoft Sans Serif", 15.25F, FontStyle.Italic, GraphicsUnit.Point, 0);
            m_lbTitlePN.ForeColor = Color.FromArgb(255, 192, 128);
            m_lbTitlePN.Location = new Point(330, 16);
            m_lbTitlePN.Name = "m_lbTitlePN";
            // 
            // m_lbDesc
            // 
            m_lbDesc.AutoSize = true;
            m_lbDesc.Location = new Point(82, 50);
            m_lbDesc.Name = "m_lbDesc";
            // 
            // m_PictureCase
            // 
            m_PictureCase.Image = Properties.Resources.ViewCase;
            m_PictureCase.Location = new Point(10, 10);
            m_PictureCase.Name = "m_PictureCase";
            m_PictureCase.Size = new Size(60, 60);
            m_PictureCase.SizeMode = PictureBoxSizeMode.Zoom;
            m_PictureCase.BorderStyle = BorderStyle.FixedSingle;
            // 
            // m_PanelBtnNav
            // 
            m_PanelBtnNav.Name = "m_PanelBtnNav";
            // 
            // m_Filter
            // 
            m_Filter.BorderStyle = BorderStyle.FixedSingle;
            m_Filter.Name = "m_Filter";
            // 
            // m_SqlList
            // 
            m_SqlList.Font = new Font("Microsoft Sans Serif", 6.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            m_SqlList.Name = "m_SqlList";
            m_SqlList.RowSelection = true;
            m_SqlList.Size = new Size(1000, 400);
            // 
            // m_PanelBtnBottom
            // 
            m_PanelBtnBottom.Name = "m_PanelBtnBottom";
            // 
            // SearchPNinPCBA
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScroll = true;
            ClientSize = new Size(1020, 700);
            Controls.Add(m_lbTitle);
            Controls.Add(m_lbTitlePN);
            Controls.Add(m_lbDesc);
            Controls.Add(m_PictureCase);
            Controls.Add(m_PanelBtnNav);
            Controls.Add(m_Filter);
            Controls.Add(m_SqlList);
            Controls.Add(m_PanelBtnBottom);
            Name = "SearchPNinPCBA";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "SearchPNinPCBA";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
