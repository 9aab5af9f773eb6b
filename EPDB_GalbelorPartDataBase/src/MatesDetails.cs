using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GUI;
using Tools;

namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// The window of the PNs mating with a PN (table MatesWith, where a pair is written once, the
    /// PN in either column); the buttons act on the selected mating PN.
    /// </summary>
    public class MatesDetails : FormTemplate
    {
        private string m_strPN;

        /// <summary>
        /// The list request with the two PN columns of MatesWith swapped.
        /// </summary>
        private string m_strRequestSwapped;

        private Label m_lbTitle;
        private Label m_lbTitlePN;
        private Label m_lbDesc;

        /// <summary>
        /// The case picture: double-click views the case of the selected PN.
        /// </summary>
        private PictureBox m_PictureCase;
        private Panel m_PanelBtnNav;
        private Panel m_PanelBtnAdd;
        private Panel m_PanelBtnBottom;

        /// <summary>
        /// The mating PNs (column "ID" = MatesWith.ID).
        /// </summary>
        public SmartSqlList m_SqlListPN;

        /// <summary>
        /// The selected mating PN ("" when none).
        /// </summary>
        public string SelPartNumber
        {
            get { return m_SqlListPN.GetData("Part Number") ?? ""; }
        }

        public string SelShortDesc
        {
            get { return m_SqlListPN.GetData("Short Description") ?? ""; }
        }

        public string SelCase
        {
            get { return m_SqlListPN.GetData("Case") ?? ""; }
        }

        /// <summary>
        /// The PN whose mates are listed.
        /// </summary>
        public string CurPartNumber
        {
            get { return m_strPN; }
        }

        /// <summary>
        /// Lists the mates of x_strPN; the list's "$CurrentPN" stands for the PN.
        /// </summary>
        /// <param name="x_BtnAdd">Add / delete a mating PN.</param>
        /// <param name="x_Nav">Previous / next buttons in the opener list.</param>
        /// <param name="x_BtnBottom">Buttons on the selected mating PN.</param>
        /// <param name="x_ActViewCase">Runs with the selected case on a double-click on the case picture.</param>
        public MatesDetails(ManageDataBase x_DataBase, string x_strPN, SqlListParameters x_Params, ActionSQlList x_ActList, List<STParamsButton> x_BtnAdd,
            List<STParamsButton> x_Nav, List<STParamsButton> x_BtnBottom, Action<string> x_ActViewCase)
        {
            InitializeComponent();
            m_strPN = x_strPN;
            m_lbTitlePN.Text = x_strPN;
            m_lbDesc.Text = new RequestSimplifier(x_DataBase).DataPartNumber(x_strPN, "Short Description");
            new ToolTip().SetToolTip(m_PictureCase, "Double-click to view the case of the selected PN");
            m_PictureCase.DoubleClick += (sender, e) => x_ActViewCase(SelCase);

            new CreateButtonArea(m_PanelBtnNav) { NbBtnPerCol = 1, WidthButton = 100 }.CreateButton(x_Nav);
            new CreateButtonArea(m_PanelBtnAdd) { NbBtnPerCol = 1, WidthButton = 130 }.CreateButton(x_BtnAdd);
            new CreateButtonArea(m_PanelBtnBottom) { NbBtnPerCol = 3, WidthButton = 160 }.CreateButton(x_BtnBottom);

            SqlListParameters l_Params = Utils.ChangeSqlListParameters(x_Params, new Dictionary<string, string> { { "$CurrentPN", x_strPN } });
            m_strRequestSwapped = MySQLRequestCreator.SelectInMultitable(l_Params.SqlList).Replace("`PartNumber1`", "`PartNumber0`").Replace("`PartNumber2`", "`PartNumber1`").Replace("`PartNumber0`", "`PartNumber2`");
            m_SqlListPN.Params = l_Params.SqlList;
            m_SqlListPN.m_ParamsSmartList = l_Params.SmartSqlList;
            m_SqlListPN.ConnectedDataBase = x_DataBase;
            m_SqlListPN.ActionOnList = x_ActList;
            m_SqlListPN.Desc = "PN(s)";

            RefreshList();
            Show();
        }

        /// <summary>
        /// Reloads the mates: the pairs written with the PN first, then those written with it second.
        /// </summary>
        public void RefreshList()
        {
            m_SqlListPN.RefreshAll(null, new string[] { "", " UNION " + m_strRequestSwapped });
            ResizeComponents();
        }

        /// <summary>
        /// Header, navigation and add / delete buttons on top, the list, then the buttons on the
        /// selected PN.
        /// </summary>
        private void ResizeComponents()
        {
            m_PanelBtnNav.Location = new Point(ClientSize.Width - m_PanelBtnNav.Width - 10, 0);
            m_PanelBtnAdd.Location = new Point(m_PanelBtnNav.Left - m_PanelBtnAdd.Width - 10, 0);
            int l_iY = Math.Max(Math.Max(m_PictureCase.Bottom, m_lbDesc.Bottom), Math.Max(m_PanelBtnNav.Bottom, m_PanelBtnAdd.Bottom)) + 5;
            m_SqlListPN.Location = new Point(0, l_iY);
            m_SqlListPN.AdjustSize(new Size(ClientSize.Width - 20, 400));
            m_PanelBtnBottom.Location = new Point(0, m_SqlListPN.Bottom + 5);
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
            m_PanelBtnAdd = new Panel();
            m_PanelBtnBottom = new Panel();
            m_SqlListPN = new SmartSqlList();
            SuspendLayout();
            // 
            // m_lbTitle
            // 
            m_lbTitle.AutoSize = true;
            m_lbTitle.Font = new Font("Microsoft Sans Serif", 20.3F, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point, 0);
            m_lbTitle.ForeColor = Color.FromArgb(255, 128, 0);
            m_lbTitle.Location = new Point(80, 10);
            m_lbTitle.Name = "m_lbTitle";
            m_lbTitle.Text = "MATES WITH :";
            // 
            // m_lbTitlePN
            // 
            m_lbTitlePN.AutoSize = true;
            m_lbTitlePN.Font = new Font("Microsoft Sans Serif", 15.25F, FontStyle.Italic, GraphicsUnit.Point, 0);
            m_lbTitlePN.ForeColor = Color.FromArgb(255, 192, 128);
            m_lbTitlePN.Location = new Point(330, 16);
            m_lbTitlePN.Name = "m_lbTitlePN";
            m_lbTitlePN.UseMnemonic = false;
            // 
            // m_lbDesc
            // 
            m_lbDesc.AutoSize = true;
            m_lbDesc.Location = new Point(82, 50);
            m_lbDesc.Name = "m_lbDesc";
            m_lbDesc.UseMnemonic = false;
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
            // m_SqlListPN
            // 
            m_SqlListPN.Font = new Font("Microsoft Sans Serif", 6.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            m_SqlListPN.RowSelection = true;
            m_SqlListPN.Name = "m_SqlListPN";
            m_SqlListPN.Size = new Size(800, 400);
            // 
            // MatesDetails
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScroll = true;
            ClientSize = new Size(900, 650);
            Controls.Add(m_lbTitle);
            Controls.Add(m_lbTitlePN);
            Controls.Add(m_lbDesc);
            Controls.Add(m_PictureCase);
            Controls.Add(m_PanelBtnNav);
            Controls.Add(m_PanelBtnAdd);
            Controls.Add(m_SqlListPN);
            Controls.Add(m_PanelBtnBottom);
            Name = "MatesDetails";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "MatesDetails";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
