using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GUI;
using Tools;

namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// The window of the stock of one PN: its stock locations, the parts in preparation on
    /// delivery notes, the potential returns and (when asked) the stock on order.
    /// </summary>
    public class PNStockView : FormTemplate
    {
        /// <summary>
        /// The case of the PN.
        /// </summary>
        private string m_strCase;

        /// <summary>
        /// Whether the stock on order is shown.
        /// </summary>
        private bool m_bOnOrder;

        /// <summary>
        /// The "Reserved" condition of the stock lists ("" = reserved or not).
        /// </summary>
        private string m_strReservedCondition;

        private Label m_lbTitle;
        private Label m_lbTitlePN;
        private Label m_lbDesc;

        /// <summary>
        /// The case picture: double-click runs ActDClickPicture.
        /// </summary>
        private PictureBox m_PictureCase;
        private Panel m_PanelBtnNav;
        private Panel m_PanelBtn;
        private SmartSqlList m_SqlListStock;
        private SmartSqlList m_SqlListInPrep;
        private SmartSqlList m_SqlListPotRet;
        private SmartSqlList m_SqlListOnOrder;

        /// <summary>
        /// Runs on a double-click on the case picture.
        /// </summary>
        public Action ActDClickPicture { get; set; }

        /// <summary>
        /// The case of the PN shown.
        /// </summary>
        public string CurrentCase
        {
            get { return m_strCase; }
        }

        /// <summary>
        /// The PN shown.
        /// </summary>
        public string CurrentPN
        {
            get { return m_lbTitlePN.Text; }
        }

        /// <summary>
        /// The ID of the selected stock location (null when none).
        /// </summary>
        public string SelectedStockID
        {
            get { return m_SqlListStock.GetData("ID"); }
        }

        /// <summary>
        /// Shows the stock of x_strPN; the lists' "$CurrentPN" stands for the PN.
        /// </summary>
        /// <param name="x_Btn">Buttons on the stock locations.</param>
        /// <param name="x_Nav">Previous / next buttons in the opener list.</param>
        /// <param name="x_ActList">Actions of the stock location list.</param>
        /// <param name="x_bOnOrder">Shows the stock on order too.</param>
        /// <param name="x_reserved">Checked: only the reserved stock, Unchecked: none of it, Indeterminate: all.</param>
        public PNStockView(ManageDataBase x_DataBase, string x_strPN, SqlListParameters x_Stock, SqlListParameters x_InPrep, SqlListParameters x_PotRet, SqlListParameters x_OnOrder,
            List<STParamsButton> x_Btn, List<STParamsButton> x_Nav, ActionSQlList x_ActList, bool x_bOnOrder, CheckState x_reserved)
        {
            InitializeComponent();
            RequestSimplifier l_RequestSimplifier = new RequestSimplifier(x_DataBase);
            m_lbTitlePN.Text = x_strPN;
            m_lbDesc.Text = l_RequestSimplifier.DataPartNumber(x_strPN, "Short Description");
            m_strCase = l_RequestSimplifier.DataPartNumber(x_strPN, "Case");
            new ToolTip().SetToolTip(m_PictureCase, "Case : " + m_strCase + "\nDouble-click to view the case");
            m_PictureCase.DoubleClick += (sender, e) => ActDClickPicture?.Invoke();
            m_bOnOrder = x_bOnOrder;
            m_strReservedCondition = x_reserved == CheckState.Indeterminate ? "" : MySQLRequestCreator.CreateCondition("Stock", "Reserved", x_reserved == CheckState.Checked ? "1" : "0");

            new CreateButtonArea(m_PanelBtnNav) { NbBtnPerCol = 1, WidthButton = 100 }.CreateButton(x_Nav);
            new CreateButtonArea(m_PanelBtn) { NbBtnPerCol = x_Btn.Count, WidthButton = 130 }.CreateButton(x_Btn);

            Dictionary<string, string> l_dicPN = new Dictionary<string, string> { { "$CurrentPN", x_strPN } };
            InitList(m_SqlListStock, x_DataBase, Utils.ChangeSqlListParameters(x_Stock, l_dicPN), "location(s)");
            m_SqlListStock.ActionOnList = x_ActList;
            InitList(m_SqlListInPrep, x_DataBase, Utils.ChangeSqlListParameters(x_InPrep, l_dicPN), "DN(s)");
            InitList(m_SqlListPotRet, x_DataBase, Utils.ChangeSqlListParameters(x_PotRet, l_dicPN), "DN(s)");
            InitList(m_SqlListOnOrder, x_DataBase, Utils.ChangeSqlListParameters(x_OnOrder, l_dicPN), "location(s)");
            m_SqlListOnOrder.Visible = x_bOnOrder;

            RefreshAll();
            Show();
        }

        private static void InitList(SmartSqlList x_list, ManageDataBase x_DataBase, SqlListParameters x_Params, string x_strDesc)
        {
            x_list.Params = x_Params.SqlList;
            x_list.m_ParamsSmartList = x_Params.SmartSqlList;
            x_list.ConnectedDataBase = x_DataBase;
            x_list.Desc = x_strDesc;
        }

        /// <summary>
        /// Reloads every list.
        /// </summary>
        public void RefreshAll()
        {
            m_SqlListStock.RefreshAll(m_strReservedCondition);
            m_SqlListInPrep.RefreshAll(null);
            m_SqlListPotRet.RefreshAll(null);
            if (m_bOnOrder)
            {
                m_SqlListOnOrder.RefreshAll(m_strReservedCondition);
            }
            ResizeComponents();
        }

        /// <summary>
        /// Header and navigation on top, then the lists one under the other, the buttons on the
        /// right of the stock locations.
        /// </summary>
        private void ResizeComponents()
        {
            int l_iWidth = ClientSize.Width - m_PanelBtn.Width - 20;
            m_PanelBtnNav.Location = new Point(ClientSize.Width - m_PanelBtnNav.Width - 10, 0);
            int l_iY = Math.Max(m_PictureCase.Bottom, m_PanelBtnNav.Bottom) + 5;
            foreach (SmartSqlList l_list in new SmartSqlList[] { m_SqlListStock, m_SqlListInPrep, m_SqlListPotRet, m_SqlListOnOrder })
            {
                l_list.Location = new Point(0, l_iY);
                l_list.AdjustSize(new Size(l_iWidth, 200));
                if (l_list != m_SqlListOnOrder || m_bOnOrder)
                {
                    l_iY = l_list.Bottom + 5;
                }
            }
            m_PanelBtn.Location = new Point(l_iWidth + 10, m_SqlListStock.Top);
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
            m_PanelBtn = new Panel();
            m_SqlListStock = new SmartSqlList();
            m_SqlListInPrep = new SmartSqlList();
            m_SqlListPotRet = new SmartSqlList();
            m_SqlListOnOrder = new SmartSqlList();
            SuspendLayout();
            // 
            // m_lbTitle
            // 
            m_lbTitle.AutoSize = true;
            m_lbTitle.Font = new Font("Microsoft Sans Serif", 20.3F, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point, 0);
            m_lbTitle.ForeColor = Color.FromArgb(255, 128, 0);
            m_lbTitle.Location = new Point(80, 10);
            m_lbTitle.Name = "m_lbTitle";
            m_lbTitle.Text = "STOCK OF :";
            // 
            // m_lbTitlePN
            // 
            m_lbTitlePN.AutoSize = true;
            m_lbTitlePN.Font = new Font("Microsoft Sans Serif", 15.25F, FontStyle.Italic, GraphicsUnit.Point, 0);
            m_lbTitlePN.ForeColor = Color.FromArgb(255, 192, 128);
            m_lbTitlePN.Location = new Point(270, 16);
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
            // m_PanelBtnNav, m_PanelBtn
            // 
            m_PanelBtnNav.Name = "m_PanelBtnNav";
            m_PanelBtn.Name = "m_PanelBtn";
            // 
            // m_SqlListStock, m_SqlListInPrep, m_SqlListPotRet, m_SqlListOnOrder
            // 
            foreach (SmartSqlList l_list in new SmartSqlList[] { m_SqlListStock, m_SqlListInPrep, m_SqlListPotRet, m_SqlListOnOrder })
            {
                l_list.Font = new Font("Microsoft Sans Serif", 6.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
                l_list.RowSelection = l_list == m_SqlListStock;
                l_list.Size = new Size(900, 200);
                Controls.Add(l_list);
            }
            m_SqlListStock.Name = "m_SqlListStock";
            m_SqlListInPrep.Name = "m_SqlListInPrep";
            m_SqlListPotRet.Name = "m_SqlListPotRet";
            m_SqlListOnOrder.Name = "m_SqlListOnOrder";
            // 
            // PNStockView
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScroll = true;
            ClientSize = new Size(1060, 900);
            Controls.Add(m_lbTitle);
            Controls.Add(m_lbTitlePN);
            Controls.Add(m_lbDesc);
            Controls.Add(m_PictureCase);
            Controls.Add(m_PanelBtnNav);
            Controls.Add(m_PanelBtn);
            Name = "PNStockView";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "PNStockView";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
