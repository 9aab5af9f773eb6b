/*
 * Shows one PN with its data, statuses, stock locations and MPNs. The constructor builds the four
 * button panels and sets up both lists with the PN in place of "$CurrentPN". InitData then reads
 * the PN's row and its three status names in one joined query, fills the labels and the case
 * tooltip, reloads both lists and lays the window out. InitData is public, so it can be run again
 * to reload everything. CurrentCase and ShortDesc give the values read by the last InitData that
 * found the PN.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using GUI;
using Tools;

namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// The window of one PN: its data and statuses, its stock locations and the MPNs attached to it.
    /// </summary>
    public class PNDetails : FormTemplate
    {
        private ManageDataBase m_ConnectedDataBase;
        private string m_strPN;
        /// <summary>
        /// Empty until InitData finds the PN. If the PN is later not found, it keeps the previous
        /// InitData's value, since only the found branch sets it.
        /// </summary>
        private string m_strCase = "";
        private string m_strShortDesc = "";

        private Label m_lbTitle;
        private Label m_lbTitlePN;
        private Label m_lbDesc;
        private Label m_lbStatus;

        /// <summary>
        /// The case picture: double-click views the case.
        /// </summary>
        private PictureBox m_PictureCase;
        /// <summary>
        /// One tooltip serves the form, so each InitData replaces the case picture's text instead
        /// of adding another tooltip.
        /// </summary>
        private ToolTip m_ToolTip = new ToolTip();
        private Panel m_PanelBtnLastTools;
        private Panel m_PanelBtnStock;
        private Panel m_PanelBtnTools;
        private Panel m_PanelBtnBottom;

        /// <summary>
        /// The stock locations of the PN.
        /// </summary>
        public SmartSqlList m_SqlListStock;

        /// <summary>
        /// The MPNs attached to the PN (column "MPN ID").
        /// </summary>
        public SmartSqlList m_SqlListMPN;

        /// <summary>
        /// The PN shown.
        /// </summary>
        public string PartNumber
        {
            get { return m_strPN; }
        }

        public string ShortDesc
        {
            get { return m_strShortDesc; }
        }

        /// <summary>
        /// The case of the PN shown.
        /// </summary>
        public string CurrentCase
        {
            get { return m_strCase; }
        }

        /// <summary>
        /// The ID of the selected MPN ("" when none).
        /// </summary>
        public string SelectedMPNID
        {
            get { return m_SqlListMPN.GetData("MPN ID") ?? ""; }
        }

        /// <summary>
        /// Shows x_strPN; the lists' "$CurrentPN" stands for the PN.
        /// </summary>
        /// <param name="x_BtnStock">Buttons on the stock list.</param>
        /// <param name="x_BtnTools">Buttons on the MPN list.</param>
        /// <param name="x_BtnLastTools">Previous / next buttons in the opener list.</param>
        /// <param name="x_BtnBottom">Buttons on the PN.</param>
        /// <param name="x_ActListStock">Actions of the stock list.</param>
        /// <param name="x_ActListMPN">Actions of the MPN list.</param>
        /// <param name="x_ActViewCase">Runs on a double-click on the case picture.</param>
        public PNDetails(ManageDataBase x_DataBase, SqlListParameters x_ParamsStock, SqlListParameters x_ParamsMPN, string x_strPN,
            List<STParamsButton> x_BtnStock, List<STParamsButton> x_BtnTools, List<STParamsButton> x_BtnLastTools, List<STParamsButton> x_BtnBottom,
            ActionSQlList x_ActListStock, ActionSQlList x_ActListMPN, Action x_ActViewCase)
        {
            InitializeComponent();
            m_ConnectedDataBase = x_DataBase;
            m_strPN = x_strPN;
            m_lbTitlePN.Text = x_strPN;
            // The action gets no argument; it can read CurrentCase.
            m_PictureCase.DoubleClick += (sender, e) => x_ActViewCase();

            // With as many buttons per column as there are buttons, each of these three panels
            // stacks all its buttons in one column.
            new CreateButtonArea(m_PanelBtnLastTools) { NbBtnPerCol = x_BtnLastTools.Count, WidthButton = 100 }.CreateButton(x_BtnLastTools);
            new CreateButtonArea(m_PanelBtnStock) { NbBtnPerCol = x_BtnStock.Count, WidthButton = 130 }.CreateButton(x_BtnStock);
            new CreateButtonArea(m_PanelBtnTools) { NbBtnPerCol = x_BtnTools.Count, WidthButton = 130 }.CreateButton(x_BtnTools);
            new CreateButtonArea(m_PanelBtnBottom) { NbBtnPerCol = 3, WidthButton = 160 }.CreateButton(x_BtnBottom);

            Dictionary<string, string> l_dicPN = new Dictionary<string, string> { { "$CurrentPN", x_strPN } };
            InitList(m_SqlListStock, Utils.ChangeSqlListParameters(x_ParamsStock, l_dicPN), x_ActListStock, "location(s)");
            InitList(m_SqlListMPN, Utils.ChangeSqlListParameters(x_ParamsMPN, l_dicPN), x_ActListMPN, "MPN(s)");

            // InitData also refreshes both lists, so they are not loaded here first.
            InitData();
            Show();
        }

        /// <summary>
        /// Sets up a list for the PN; the stock and MPN lists both use it, so they are wired alike.
        /// </summary>
        private void InitList(SmartSqlList x_list, SqlListParameters x_Params, ActionSQlList x_Act, string x_strDesc)
        {
            x_list.Params = x_Params.SqlList;
            x_list.m_ParamsSmartList = x_Params.SmartSqlList;
            x_list.ConnectedDataBase = m_ConnectedDataBase;
            x_list.ActionOnList = x_Act;
            x_list.Desc = x_strDesc;
        }

        /// <summary>
        /// Reloads the PN's data and statuses and both lists.
        /// </summary>
        public void InitData()
        {
            // The status labels are renamed: a DataTable does not tell "ECAD status" from "ECAD Status".
            DataTable l_dt = m_ConnectedDataBase.SendRequest("SELECT `PartNumber`.*, `ECADStatus`.`ECAD status` AS `ECAD`, `MultiSourceStatus`.`Multi-source status` AS `MultiSource`, "
                + "`WorkflowStatus`.`Workflow Status` AS `Workflow` FROM `PartNumber` "
                + "LEFT JOIN `ECADStatus` ON `ECADStatus`.`ID`=`PartNumber`.`ECAD Status` LEFT JOIN `MultiSourceStatus` ON `MultiSourceStatus`.`ID`=`PartNumber`.`Multi-Source Status` "
                + "LEFT JOIN `WorkflowStatus` ON `WorkflowStatus`.`ID`=`PartNumber`.`WorkflowStatus` WHERE `PartNumber`.`Part Number`=@p0", ManageDataBase.Access.Read, m_strPN);
            // There is no row when the PN is missing from PartNumber, for example when it was
            // deleted after the window opened.
            if (l_dt.Rows.Count > 0)
            {
                DataRow l_row = l_dt.Rows[0];
                m_strCase = l_row["Case"].ToString();
                m_strShortDesc = l_row["Short Description"].ToString();
                // The line break makes the label two lines high. Since the label is AutoSize,
                // ResizeComponents places the status label under its new bottom.
                m_lbDesc.Text = $"{m_strShortDesc}\nValue : {l_row["Value"]}    Part Type : {l_row["Part Type"]}    Case : {m_strCase}";
                // The LEFT JOINs give DBNull for a status ID with no matching row, which
                // interpolates as empty text. WorkflowUser comes from PartNumber.*.
                m_lbStatus.Text = $"ECAD status : {l_row["ECAD"]}    Multi-source status : {l_row["MultiSource"]}    Workflow status : {l_row["Workflow"]} ({l_row["WorkflowUser"]})";
            }
            else
            {
                m_lbDesc.Text = "This PN does not exist (any more)";
                m_lbStatus.Text = "";
            }
            // Set after the case is read, so the tooltip shows the current case, or an empty one
            // if no PN was ever found.
            m_ToolTip.SetToolTip(m_PictureCase, "Case : " + m_strCase + "\nDouble-click to view the case");
            m_SqlListStock.RefreshAll(null);
            m_SqlListMPN.RefreshAll(null);
            // Runs last, because the layout depends on the label heights just set.
            ResizeComponents();
        }

        /// <summary>
        /// Header and navigation on top, then the stock and the MPN lists with their buttons on
        /// the right, then the PN buttons.
        /// </summary>
        private void ResizeComponents()
        {
            // The lists are as wide as the client area minus the wider of the two side panels and
            // 20. With a client width of 1000 and panels 130 and 140 wide, the lists are 840 wide
            // and the panels start at x = 850, 10 past the lists' right edge.
            int l_iWidth = ClientSize.Width - Math.Max(m_PanelBtnStock.Width, m_PanelBtnTools.Width) - 20;
            m_PanelBtnLastTools.Location = new Point(ClientSize.Width - m_PanelBtnLastTools.Width - 10, 0);
            m_lbStatus.Location = new Point(m_lbDesc.Left, m_lbDesc.Bottom + 5);
            // The stock list starts 5 below the lowest of the case picture, the status label and
            // the navigation panel.
            int l_iY = Math.Max(Math.Max(m_PictureCase.Bottom, m_lbStatus.Bottom), m_PanelBtnLastTools.Bottom) + 5;
            m_SqlListStock.Location = new Point(0, l_iY);
            m_SqlListStock.AdjustSize(new Size(l_iWidth, 200));
            m_PanelBtnStock.Location = new Point(l_iWidth + 10, l_iY);
            // Each row starts below the taller of the list above and its panel, so a tall button
            // panel never overlaps the next list.
            l_iY = Math.Max(m_SqlListStock.Bottom, m_PanelBtnStock.Bottom) + 5;
            m_SqlListMPN.Location = new Point(0, l_iY);
            m_SqlListMPN.AdjustSize(new Size(l_iWidth, 250));
            m_PanelBtnTools.Location = new Point(l_iWidth + 10, l_iY);
            m_PanelBtnBottom.Location = new Point(0, Math.Max(m_SqlListMPN.Bottom, m_PanelBtnTools.Bottom) + 5);
        }

        /// <summary>
        /// Creates the controls (designer-like layout).
        /// </summary>
        private void InitializeComponent()
        {
            m_lbTitle = new Label();
            m_lbTitlePN = new Label();
            m_lbDesc = new Label();
            m_lbStatus = new Label();
            m_PictureCase = new PictureBox();
            m_PanelBtnLastTools = new Panel();
            m_PanelBtnStock = new Panel();
            m_PanelBtnTools = new Panel();
            m_PanelBtnBottom = new Panel();
            m_SqlListStock = new SmartSqlList();
            m_SqlListMPN = new SmartSqlList();
            SuspendLayout();
            // 
            // m_lbTitle
            // 
            m_lbTitle.AutoSize = true;
            m_lbTitle.Font = new Font("Microsoft Sans Serif", 20.3F, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point, 0);
            m_lbTitle.ForeColor = Color.FromArgb(255, 128, 0);
            m_lbTitle.Location = new Point(80, 10);
            m_lbTitle.Name = "m_lbTitle";
            m_lbTitle.Text = "PN DETAILS :";
            // 
            // m_lbTitlePN
            // 
            m_lbTitlePN.AutoSize = true;
            m_lbTitlePN.Font = new Font("Microsoft Sans Serif", 15.25F, FontStyle.Italic, GraphicsUnit.Point, 0);
            m_lbTitlePN.ForeColor = Color.FromArgb(255, 192, 128);
            m_lbTitlePN.Location = new Point(300, 16);
            m_lbTitlePN.Name = "m_lbTitlePN";
            m_lbTitlePN.UseMnemonic = false;
            // 
            // m_lbDesc, m_lbStatus
            // 
            m_lbDesc.AutoSize = true;
            m_lbDesc.Location = new Point(82, 50);
            m_lbDesc.Name = "m_lbDesc";
            m_lbDesc.UseMnemonic = false;
            m_lbStatus.AutoSize = true;
            m_lbStatus.Name = "m_lbStatus";
            m_lbStatus.UseMnemonic = false;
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
            // m_SqlListStock, m_SqlListMPN
            // 
            foreach (SmartSqlList l_list in new SmartSqlList[] { m_SqlListStock, m_SqlListMPN })
            {
                l_list.Font = new Font("Microsoft Sans Serif", 6.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
                l_list.RowSelection = true;
                l_list.Size = new Size(800, 200);
                Controls.Add(l_list);
            }
            m_SqlListStock.Name = "m_SqlListStock";
            m_SqlListMPN.Name = "m_SqlListMPN";
            // 
            // PNDetails
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScroll = true;
            ClientSize = new Size(1000, 800);
            Controls.Add(m_lbTitle);
            Controls.Add(m_lbTitlePN);
            Controls.Add(m_lbDesc);
            Controls.Add(m_lbStatus);
            Controls.Add(m_PictureCase);
            Controls.Add(m_PanelBtnLastTools);
            Controls.Add(m_PanelBtnStock);
            Controls.Add(m_PanelBtnTools);
            Controls.Add(m_PanelBtnBottom);
            Name = "PNDetails";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "PNDetails";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
