/*
 * Shows one manufacturer part. The constructor builds the controls, puts the MPN ID into the PN
 * list's parameters, wires the list to the database and its actions, then calls RefreshList and
 * shows the window. RefreshList reads the Mfr item number and status for the labels, reloads the
 * list and stacks the list and the button panel below the description. The public properties read
 * columns of the list's selected row.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GUI;
using Tools;

namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// The window of one manufacturer part (MPN): its data and the PNs it is attached to; the
    /// buttons act on the selected PN.
    /// </summary>
    public class MPNDetails : FormTemplate
    {
        private RequestSimplifier m_RequestSimplifier;
        /// <summary>
        /// Kept for RefreshList, which queries the labels by this ID on every call.
        /// </summary>
        private string m_strMPNID;

        private Label m_lbTitle;
        private Label m_lbTitleMPN;
        private Label m_lbDesc;
        private Panel m_PanelBtnBottom;

        /// <summary>
        /// The PNs the MPN is attached to.
        /// </summary>
        public SmartSqlList m_SqlListMPN;

        /// <summary>
        /// The selected PN ("" when none).
        /// </summary>
        public string PartNumber
        {
            // Turns a null from GetData into an empty string, so callers need no null check.
            get { return m_SqlListMPN.GetData("Part Number") ?? ""; }
        }

        public string ShortDesc
        {
            get { return m_SqlListMPN.GetData("Short Description") ?? ""; }
        }

        /// <summary>
        /// The case of the selected PN.
        /// </summary>
        public string Case
        {
            get { return m_SqlListMPN.GetData("Case") ?? ""; }
        }

        /// <summary>
        /// Shows the MPN of this ID; the list's "$CurrentMPN" stands for the ID.
        /// </summary>
        public MPNDetails(ManageDataBase x_DataBase, string x_strMPNID, SqlListParameters x_Params, ActionSQlList x_ActList, List<STParamsButton> x_BtnBottom)
        {
            InitializeComponent();
            m_RequestSimplifier = new RequestSimplifier(x_DataBase);
            m_strMPNID = x_strMPNID;

            new CreateButtonArea(m_PanelBtnBottom) { NbBtnPerCol = 3, WidthButton = 160 }.CreateButton(x_BtnBottom);

            SqlListParameters l_Params = Utils.ChangeSqlListParameters(x_Params, new Dictionary<string, string> { { "$CurrentMPN", x_strMPNID } });
            m_SqlListMPN.Params = l_Params.SqlList;
            m_SqlListMPN.m_ParamsSmartList = l_Params.SmartSqlList;
            m_SqlListMPN.ConnectedDataBase = x_DataBase;
            m_SqlListMPN.ActionOnList = x_ActList;
            m_SqlListMPN.Desc = "PN(s)";

            // Runs only after the list has its parameters, database and actions, since it queries
            // through them.
            RefreshList();
            Show();
        }

        /// <summary>
        /// Reloads the MPN's data and its PNs.
        /// </summary>
        public void RefreshList()
        {
            m_lbTitleMPN.Text = m_RequestSimplifier.DataMfrPartNumber(m_strMPNID, "Mfr Item No");
            m_lbDesc.Text = $"MPN ID : {m_strMPNID}    Purchasing & Quality Status : {m_RequestSimplifier.DataMfrPartNumber(m_strMPNID, "Purchasing & Quality Status")}";
            m_SqlListMPN.RefreshAll(null);
            // The layout follows the label texts. The description is AutoSize, so its Bottom is
            // known only after its text is set. The list goes 10 below it, and the panel goes 5
            // below the list once AdjustSize has fixed the list's height. With the 720-wide client
            // area, the list is asked for a width of 700.
            m_SqlListMPN.Location = new Point(0, m_lbDesc.Bottom + 10);
            m_SqlListMPN.AdjustSize(new Size(ClientSize.Width - 20, 300));
            m_PanelBtnBottom.Location = new Point(0, m_SqlListMPN.Bottom + 5);
        }

        /// <summary>
        /// Creates the controls (designer-like layout).
        /// </summary>
        private void InitializeComponent()
        {
            m_lbTitle = new Label();
            m_lbTitleMPN = new Label();
            m_lbDesc = new Label();
            m_PanelBtnBottom = new Panel();
            m_SqlListMPN = new SmartSqlList();
            SuspendLayout();
            // 
            // m_lbTitle
            // 
            m_lbTitle.AutoSize = true;
            m_lbTitle.Font = new Font("Microsoft Sans Serif", 20.3F, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point, 0);
            m_lbTitle.ForeColor = Color.FromArgb(255, 128, 0);
            m_lbTitle.Location = new Point(10, 10);
            m_lbTitle.Name = "m_lbTitle";
            m_lbTitle.Text = "MPN DETAILS :";
            // 
            // m_lbTitleMPN
            // 
            m_lbTitleMPN.AutoSize = true;
            m_lbTitleMPN.Font = new Font("Microsoft Sans Serif", 15.25F, FontStyle.Italic, GraphicsUnit.Point, 0);
            m_lbTitleMPN.ForeColor = Color.FromArgb(255, 192, 128);
            m_lbTitleMPN.Location = new Point(260, 16);
            m_lbTitleMPN.Name = "m_lbTitleMPN";
            m_lbTitleMPN.UseMnemonic = false;
            // 
            // m_lbDesc
            // 
            m_lbDesc.AutoSize = true;
            m_lbDesc.Location = new Point(12, 50);
            m_lbDesc.Name = "m_lbDesc";
            m_lbDesc.UseMnemonic = false;
            // 
            // m_SqlListMPN
            // 
            m_SqlListMPN.Font = new Font("Microsoft Sans Serif", 6.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            m_SqlListMPN.RowSelection = true;
            m_SqlListMPN.Name = "m_SqlListMPN";
            m_SqlListMPN.Size = new Size(700, 300);
            // 
            // MPNDetails
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScroll = true;
            ClientSize = new Size(720, 560);
            Controls.Add(m_lbTitle);
            Controls.Add(m_lbTitleMPN);
            Controls.Add(m_lbDesc);
            Controls.Add(m_SqlListMPN);
            Controls.Add(m_PanelBtnBottom);
            Name = "MPNDetails";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "MPNDetails";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
