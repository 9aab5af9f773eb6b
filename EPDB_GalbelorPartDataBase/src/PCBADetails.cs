namespace EPDB_GalbelorPartDataBase
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Data;
    using System.Linq;
    using System.Windows.Forms;
    using Tools;
    using GUI;

    /// <summary>
    /// Class that establish the gui links for the
    /// pcba and boms informations.
    /// </summary>
    public class PCBADetails : FormTemplate
    {
        /// <summary>
        /// The database that holds the informations from pcbas and boms.
        /// </summary>
        private ManageDataBase m_ConnectedDataBase;

        /// <summary>
        /// The <see cref="Tools.RequestSimplifier"/> used to execute more easily MySQL request that has been
        /// made for the software.
        /// </summary>
        private RequestSimplifier m_RequestSimplifier;

        /// <summary>
        /// Different form display mode for the BOM:
        /// - Detailled -> One row by item number.
        /// - Condensed -> One row by part number.
        /// - DashCondensed -> One row by part number with condensed references (e.g. R1 to R8 instead 
        /// of R1,R2,R3,R4,R5,R6,R7,R8. 
        /// </summary>
        public enum ViewMode
        {
            Detailled,
            Condensed,
            DashCondensed
        }

        /// <summary>
        /// State of the custom filter (to know if there is a custom filter implemented or not to see
        /// all the pcba from database or just the modified/added).
        /// </summary>
        private enum CustomFilterAddModify
        {
            On,
            Off
        }

        /// <summary>
        /// The current active view mode.
        /// </summary>
        private ViewMode m_TViewMode = ViewMode.Detailled;

        /// <summary>
        /// Current activation state of the custom filter.
        /// </summary>
        private CustomFilterAddModify m_TStateCustomFilter = CustomFilterAddModify.Off;

        /// <summary>
        /// Height of the pcba liste box.
        /// </summary>
        private int m_iHeightSqlListPCBA = 100;

        /// <summary>
        /// Height of the bom list box.
        /// </summary>
        private int m_iHeightSqlListBOM = 500;

        /// <summary>
        /// Label that print the pcba to set.
        /// </summary>
        private System.Windows.Forms.Label m_lbTitlePCBA;

        /// <summary>
        /// Title label of the form.
        /// </summary>
        private System.Windows.Forms.Label m_lbTitle;

        /// <summary>
        /// Title label of the pcba list.
        /// </summary>
        private System.Windows.Forms.Label m_lbTitleSqlListPCBA;

        /// <summary>
        /// List of the selected pcba.
        /// </summary>
        private GUI.SqlList m_SqlListPCBA;

        /// <summary>
        /// Filter of the bom list.
        /// </summary>
        private GUI.ManageFilter m_FilterBOM;

        /// <summary>
        /// List of the bom of the selected pcba.
        /// </summary>
        public GUI.SmartSqlList m_SqlListBOM;

        /// <summary>
        /// Panel that holds the upper buttons.
        /// </summary>
        private System.Windows.Forms.Panel m_PanelBtnTitle;

        /// <summary>
        /// Panel that holds the lower buttons.
        /// </summary>
        private System.Windows.Forms.Panel m_PanelBtnBottom;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Area that holds the upper buttons.
        /// </summary>
        private CreateButtonArea m_BtnAreaTitle;

        /// <summary>
        /// Area that holds the lower buttons.
        /// </summary>
        private CreateButtonArea m_BtnAreaBottom;

        /// <summary>
        /// Condensed columns
        /// </summary>
        private CondensedList m_ParamsCondenseList;

        /// <summary>
        /// Get the current <see cref="SqlList"/> data table of reference in pcba of the bom.
        /// </summary>
        public DataTable CurrentDataBOM
        {
            get { return m_SqlListBOM.CurrentDataTable; }
        }

        /// <summary>
        /// Get the bom id selected.
        /// </summary>
        public string SelectedBOMID
        {
            get { return m_SqlListBOM.GetData("BOM ID"); }
        }

        /// <summary>
        /// Get selected pcba part number.
        /// </summary>
        public string PartNumberSelected
        {
            get { return m_SqlListBOM.GetData("Part Number"); }
        }

        /// <summary>
        /// Gets or sets the value of the pcba label.
        /// </summary>
        public string PCBASelected
        {
            get { return m_lbTitlePCBA.Text; }
            set { m_lbTitlePCBA.Text = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PCBADetails"/> class.
        /// </summary>
        /// <param name="x_DataBase">Database that holds the pcbas and boms.</param>
        /// <param name="x_strPCBA">Selected pcba.</param>
        /// <param name="x_ParamsSqlListPCBA">Sql list parameters for the pcba.</param>
        /// <param name="x_ActSqlListPCBA">Action on the pcba list double click.</param>
        /// <param name="x_ParamsFilterBOM">Filter parameters for bom.</param>
        /// <param name="x_ParamsSqlListBOM">Sql list parameters for bom.</param>
        /// <param name="x_ParamsCondenseList">Condensed columns for bom.</param>
        /// <param name="x_ActSqlListBOM">Action on the bom list double click.</param>
        /// <param name="x_ActBtnTitle">Buttons of title area.</param>
        /// <param name="x_ActBtnBottom">Button of bottom area.</param>
        public PCBADetails(
                           ManageDataBase x_DataBase,
                           string x_strPCBA,
                           SqlListParameters x_ParamsSqlListPCBA,
                           ActionSQlList x_ActSqlListPCBA,
                           FilterParameters x_ParamsFilterBOM,
                           SqlListParameters x_ParamsSqlListBOM,
                           CondensedList x_ParamsCondenseList,
                           ActionSQlList x_ActSqlListBOM,
                           List<STParamsButton> x_ActBtnTitle,
                           List<STParamsButton> x_ActBtnBottom)
        {
            InitializeComponent();
            m_ConnectedDataBase = x_DataBase;
            PCBASelected = x_strPCBA;
            m_ParamsCondenseList = x_ParamsCondenseList;
            m_RequestSimplifier = new RequestSimplifier(m_ConnectedDataBase);

            // Create a variable to see what is the name of the columns in SQL database.
            m_SqlListPCBA.Params = Utils.ChangeSqlListParameters(x_ParamsSqlListPCBA,
                                                                 GetValueWildChar()).SqlList;
            m_SqlListPCBA.ConnectedDataBase = m_ConnectedDataBase;
            m_SqlListPCBA.RowSelection = false;
            m_SqlListPCBA.ActionOnList = x_ActSqlListPCBA;

            // Initialize controls.
            m_FilterBOM.ClearAllFilter();
            m_FilterBOM.ConnectedDatabase = m_ConnectedDataBase;
            m_FilterBOM.Params = x_ParamsFilterBOM.Filter;
            m_FilterBOM.TextBoxAssociation.AddRange(x_ParamsFilterBOM.TextBox);
            m_FilterBOM.Initialize(0, true);
            m_FilterBOM.ActValidationTextBox = (() =>
            {
                RefreshLists();
            });

            m_SqlListBOM.Params = Utils.ChangeSqlListParameters(x_ParamsSqlListBOM,
                                                                GetValueWildChar()).SqlList;
            m_SqlListBOM.m_ParamsSmartList = x_ParamsSqlListBOM.SmartSqlList;
            m_SqlListBOM.ConnectedDataBase = m_ConnectedDataBase;
            m_SqlListBOM.ActionOnList = x_ActSqlListBOM;
            m_SqlListBOM.Desc = "part(s)";

            CreateButton(x_ActBtnTitle, x_ActBtnBottom);

            RefreshLists();

            Show();
            // Now resize the Form house :)
            ResizeComponents();
        }

        /// <summary>
        /// Create the two button areas of the form.
        /// </summary>
        /// <param name="x_buttonParamTitleArea">Parameters of the title button area.</param>
        /// <param name="x_buttonParamBottomArea">Parameter of the bottom button area.</param>
        private void CreateButton(List<STParamsButton> x_buttonParamTitleArea,
                                  List<STParamsButton> x_buttonParamBottomArea)
        {
            // Create upper buttons (new ref, (&associated change view button), BOM update (&associated modify button
            // Get all little LEGO part to build the wall x').
            m_BtnAreaTitle = new CreateButtonArea(m_PanelBtnTitle)
            {
                PaddingHorizontal = 5,
                PaddingVertical = 5,
                WidthButton = 100,
                NbBtnPerCol = 3,
            };

            // Draw all the LEGO parts :) the muwhahaha.
            m_BtnAreaTitle.CreateButton(x_buttonParamTitleArea.Count);

            m_BtnAreaTitle.ChangeParameter(x_buttonParamTitleArea);

            // Define form size to view upper buttons.
            m_PanelBtnTitle.Size = m_BtnAreaTitle.GetSize();

            // Create lower buttons (history view, delete, edit).
            m_BtnAreaBottom = new CreateButtonArea(m_PanelBtnBottom)
            {
                PaddingHorizontal = 30,
                PaddingVertical = 5,
                WidthButton = 160,
                NbBtnPerCol = 3,
            };

            // Ok, let's draw this LEGO wall x'(, y(z
            m_BtnAreaBottom.CreateButton(x_buttonParamBottomArea.Count);

            m_BtnAreaBottom.ChangeParameter(x_buttonParamBottomArea);

            // Define form size to view lower buttons.
            m_PanelBtnBottom.Size = m_BtnAreaBottom.GetSize();
        }

        /// <summary>
        /// Get the value that is going to replace the wild char in the sql list request.
        /// </summary>
        /// <returns>Array that countain tthe values sent by the sql list.</returns>
        private Dictionary<string, string> GetValueWildChar()
        {
            // Get value of $CurrentPCB.
            Dictionary<string, string> strRetVal = new Dictionary<string, string>();
            strRetVal.Add("$CurrentPCB", PCBASelected);

            return strRetVal;
        }

        /// <summary>
        /// Resize the form to fit the inner items sizes.
        /// </summary>
        private void ResizeComponents()
        {
            // Place label print and button that print the PCBA board that had been selected.
            m_lbTitle.Location = new Point((Size.Width - m_lbTitle.Size.Width - m_lbTitlePCBA.Size.Width) / 2, 0);
            m_lbTitlePCBA.Location = new Point(
                                               m_lbTitle.Location.X + m_lbTitle.Size.Width,
                                               m_lbTitle.Location.Y + (m_lbTitle.Size.Height - m_lbTitlePCBA.Size.Height) / 2);
            m_PanelBtnTitle.Location = new Point(
                                                 (m_lbTitlePCBA.Location.X + m_lbTitlePCBA.Size.Width) + 10,
                                                 0);

            // Place list view pcba of the form and size it.
            m_lbTitleSqlListPCBA.Location = new Point(0, m_PanelBtnTitle.Size.Height + m_PanelBtnTitle.Location.Y);
            m_SqlListPCBA.Location = new Point(0, m_lbTitleSqlListPCBA.Location.Y + m_lbTitleSqlListPCBA.Height);
            m_SqlListPCBA.AdjustSize(new Size(Size.Width, m_iHeightSqlListPCBA));

            // Auto ajust filter colunm.
            m_FilterBOM.AutoAdjustColumn();

            // Place filter BOM.
            m_FilterBOM.Location = new Point(0, m_SqlListPCBA.Location.Y + m_SqlListPCBA.Size.Height);

            // Place liste view BOM of the form and size it.
            m_SqlListBOM.Location = new Point(0, m_FilterBOM.Location.Y + m_FilterBOM.Height);

            m_SqlListBOM.AdjustSize(new Size(Size.Width - 20, m_iHeightSqlListBOM));

            // Place lower button panel
            m_PanelBtnBottom.Location = new Point(0, m_SqlListBOM.Location.Y + m_SqlListBOM.Size.Height);
        }

        /// <summary>
        /// Refresh the pcba list and the associated bom list.
        /// </summary>
        public void RefreshLists()
        {
            //Create condition to see only modified ref in specific pcba of the list by user.
            string stModify = MySQLRequestCreator.CreateCondition("BOM", "Modified", "1") +
                              " OR " + MySQLRequestCreator.CreateCondition("BOM", "Added", "1");
            stModify = string.Format("({0})", stModify);

            if (m_FilterBOM.Condition == "")
            {
                // Can not send empty string
                m_FilterBOM.Condition = "1";
            }

            m_SqlListPCBA.RefreshData(null, null);
            m_SqlListBOM.RefreshAll(m_FilterBOM.Condition + 
                ((m_TStateCustomFilter == CustomFilterAddModify.On) ? " AND " + stModify : null), null);
            switch (m_TViewMode)
            {
                case ViewMode.Detailled:
                    m_SqlListBOM.Desc = "part(s)";
                    break;
                case ViewMode.Condensed:
                    m_SqlListBOM.Desc = "PNs";
                    m_SqlListBOM.ChangeDataSource(ManageDataTable.CondenseList(m_SqlListBOM.CurrentDataTable, m_ParamsCondenseList));
                    break;
                case ViewMode.DashCondensed:
                    m_SqlListBOM.Desc = "PNs";
                    m_SqlListBOM.ChangeDataSource(ManageDataTable.DashCondensed(ManageDataTable.CondenseList(m_SqlListBOM.CurrentDataTable, m_ParamsCondenseList), "Part Reference"));
                    break;
                default:
                    MessageBox.Show("Error switch PCBADetails.cs l196");
                    break;
            }
        }

        /// <summary>
        /// Change the view of the BOM according to the enum ViewMode.
        /// </summary>
        /// <param name="x_iIndexButton">Index of the button that is associated to the view mode change.</param>
        public void ChangeView(int x_iIndexButton)
        {
            switch (m_TViewMode)
            {
                case ViewMode.Detailled:
                    m_BtnAreaBottom.ChangeText(x_iIndexButton, "View Dash condensed\n(R1-R10)");
                    m_TViewMode = ViewMode.Condensed;
                    break;
                case ViewMode.Condensed:
                    m_BtnAreaBottom.ChangeText(x_iIndexButton, "View Detailed");
                    m_TViewMode = ViewMode.DashCondensed;
                    break;
                case ViewMode.DashCondensed:
                    m_BtnAreaBottom.ChangeText(x_iIndexButton, "View Condensed");
                    m_TViewMode = ViewMode.Detailled;
                    break;
                default:
                    MessageBox.Show("Error switch PCBADetails.cs l180");
                    break;
            }

            RefreshLists();
        }

        /// <summary>
        /// Change the state to the custom filter for pcba modify/added.
        /// </summary>
        /// <param name="x_iIndexButton">Index of the button (to change the text).</param>
        public void UpdateCustomFilterAddModify(int x_iIndexButton)
        {
            switch (m_TStateCustomFilter)
            {
                case CustomFilterAddModify.On:
                    m_BtnAreaBottom.ChangeText(x_iIndexButton, "View Added/Modified Ref.");
                    m_TStateCustomFilter = CustomFilterAddModify.Off;
                    break;
                case CustomFilterAddModify.Off:
                    m_BtnAreaBottom.ChangeText(x_iIndexButton, "View All Ref.");
                    m_TStateCustomFilter = CustomFilterAddModify.On;
                    break;
                default:
                    MessageBox.Show("Error switch PCBADetails.cs l199");
                    break;
            }

            RefreshLists();
        }

        /// <summary>
        /// Add a new reference to the selected pcba.
        /// </summary>
        /// <returns>If refs were added or not.</returns>
        public bool AddReference()
        {
            bool bError = false;
            int iNbAdded = 0;
            DataTable dtTemp, dtPartNumber;
            string stPN = Tools.CustomMessage.InputMessage.Show("Enter the PN for the new reference(s) to be added :", "", "Add BOM reference", false) + "";
            if (!m_RequestSimplifier.PNExist(stPN))
            {
                MessageBox.Show(string.Format("The PN '{0}' does not exist, impossible to ADD a reference with a wrong PN", stPN), "Add BOM reference", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            string stPartReference = Tools.CustomMessage.InputMessage.Show(
                String.Format("Enter the Part Reference(s) for the PN '{0}'", stPN) + 
                String.Format("\n({0}).", m_RequestSimplifier.DataPartNumber(stPN, "Short Description")) +
                "\nNB:Multiple references can be added and must be separated with space",
                "",
                "Add BOM reference",
                false) + "";

            string[] stParts = stPartReference.Split(' ');
            foreach (var s in stParts)
            {
                var result = Utils.GetLetterNumberPart(s);

                if (s != result[0, 0] + result[1,0])
                {
                    MessageBox.Show(string.Format("The part reference ({0}) must have a part letter followed by a number part.\ni.e. LLNN and not LLNLN neither NNLL (e.g. VIS32 and not VI3S2 neither 3VIS).\n Impossible to add this reference", s), "Wrong part reference", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    bError = true;
                }
                else if (s == result[0, 0])
                {
                    MessageBox.Show(string.Format("The part reference ({0}) doesn't have a numeric part.\n Impossible to add this reference", s), "Wrong part reference", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    bError = true;
                }
                else if(s == result[1,0])
                {
                    MessageBox.Show(string.Format("The part reference ({0}) doesn't have a letter part.\n Impossible to add this reference", s), "Wrong part reference", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    bError = true;

                }

                if (!bError)
                {
                    // Check if the ref is already attributed to an other pn in the PCBA.
                    dtTemp = m_ConnectedDataBase.SendRequest(
                        MySQLRequestCreator.SelectInTable(
                            "BOM",
                            new string[] { "Part Number","Item Number","Short Description"},
                            MySQLRequestCreator.CreateCondition(
                                new Condition[] {
                                    new Condition { Table = "BOM", Restriction = string.Format("PCB={0}", PCBASelected) },
                                    new Condition { Table = "BOM", Restriction = string.Format("Part Reference={0}", s) } },
                                true)));
                    if (dtTemp.Rows.Count > 0)
                    {
                        MessageBox.Show(string.Format("The part reference ({0}) already exists.\nCorresponding to the PN {1} : ({2}) with the item number : {3}.\n Impossible to add this reference", s,dtTemp.Rows[0]["Part Number"], dtTemp.Rows[0]["Short Description"], dtTemp.Rows[0]["Item Number"]), "Wrong part reference", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        bError = true;

                    }
                    else if (!bError)
                    {
                        DialogResult dlgrep = MessageBox.Show(string.Format("Do you want to add this ref : {0} to the PN {1} ?", s, stPN), "Add part reference", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                        if (dlgrep != DialogResult.Yes)
                        {
                            bError = true;
                        }
                    }
                }
                
                if (!bError)
                {

                    // Request to get the footprint and the alternative symbol to insert directly into the API
                    dtPartNumber = m_ConnectedDataBase.SendRequest(
                    MySQLRequestCreator.SelectInTable(
                        "PartNumber",
                        new string[] { "Part Number", "Value", "Short Description", "PCB_Footprint", "ALT_SYMBOLS" },
                        MySQLRequestCreator.CreateCondition(
                        new Condition[] {
                            new Condition { Table = "PartNumber", Restriction = string.Format("Part Number={0}", stPN) } },
                        true)));

                    // Send the request to add the new ref of the pn indicated to the current pcba.
                    m_ConnectedDataBase.SendRequest(
                        MySQLRequestCreator.InsertInTable(
                            "BOM", new string[] {
                                 string.Format("PCB={0}", PCBASelected),
                                 "Item Number=0",
                                 "Quantity=1",
                                 string.Format("Value={0}", dtPartNumber.Rows[0]["Value"]),
                                 string.Format("Short Description={0}", dtPartNumber.Rows[0]["Short Description"]),
                                 string.Format("Part Number={0}", stPN),
                                 string.Format("Part Reference={0}", s),
                                 "BOM ID=NULL",
                                 string.Format("PCB Footprint={0}",dtPartNumber.Rows[0]["PCB_Footprint"]),
                                 string.Format("ALT_SYMBOLS={0}", dtPartNumber.Rows[0]["ALT_SYMBOLS"]),
                                 "Comment=NULL",
                                 "NoExport=0",
                                 "Modified=1",
                                 "Added=1",
                                 "SC_PN=NULL"}),
                                 ManageDataBase.Access.Set);
                    iNbAdded++;

                }

                // Bypass help by set bError to false; 
                bError = false;


            }

           // Tell to caller that refs had been added or not.
            return iNbAdded > 0;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_lbTitlePCBA = new System.Windows.Forms.Label();
            this.m_lbTitle = new System.Windows.Forms.Label();
            this.m_lbTitleSqlListPCBA = new System.Windows.Forms.Label();
            this.m_PanelBtnTitle = new System.Windows.Forms.Panel();
            this.m_PanelBtnBottom = new System.Windows.Forms.Panel();
            this.m_SqlListBOM = new GUI.SmartSqlList();
            this.m_FilterBOM = new GUI.ManageFilter();
            this.m_SqlListPCBA = new GUI.SqlList();
            this.SuspendLayout();
            // 
            // m_lbTitlePCBA
            // 
            this.m_lbTitlePCBA.AutoSize = true;
            this.m_lbTitlePCBA.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_lbTitlePCBA.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
            this.m_lbTitlePCBA.Location = new System.Drawing.Point(645, 20);
            this.m_lbTitlePCBA.Name = "m_lbTitlePCBA";
            this.m_lbTitlePCBA.Size = new System.Drawing.Size(146, 25);
            this.m_lbTitlePCBA.TabIndex = 5;
            this.m_lbTitlePCBA.Text = "Not initialized";
            // 
            // m_lbTitle
            // 
            this.m_lbTitle.AutoSize = true;
            this.m_lbTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 20.3F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_lbTitle.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
            this.m_lbTitle.Location = new System.Drawing.Point(394, 13);
            this.m_lbTitle.Name = "m_lbTitle";
            this.m_lbTitle.Size = new System.Drawing.Size(245, 32);
            this.m_lbTitle.TabIndex = 4;
            this.m_lbTitle.Text = "PCBA DETAILS :";
            // 
            // m_lbTitleSqlListPCBA
            // 
            this.m_lbTitleSqlListPCBA.AutoSize = true;
            this.m_lbTitleSqlListPCBA.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_lbTitleSqlListPCBA.Location = new System.Drawing.Point(12, 65);
            this.m_lbTitleSqlListPCBA.Name = "m_lbTitleSqlListPCBA";
            this.m_lbTitleSqlListPCBA.Size = new System.Drawing.Size(113, 17);
            this.m_lbTitleSqlListPCBA.TabIndex = 7;
            this.m_lbTitleSqlListPCBA.Text = "PCBA Details :";
            // 
            // m_PanelBtnTitle
            // 
            this.m_PanelBtnTitle.Location = new System.Drawing.Point(990, 3);
            this.m_PanelBtnTitle.Name = "m_PanelBtnTitle";
            this.m_PanelBtnTitle.Size = new System.Drawing.Size(200, 100);
            this.m_PanelBtnTitle.TabIndex = 10;
            // 
            // m_PanelBtnBottom
            // 
            this.m_PanelBtnBottom.Location = new System.Drawing.Point(15, 651);
            this.m_PanelBtnBottom.Name = "m_PanelBtnBottom";
            this.m_PanelBtnBottom.Size = new System.Drawing.Size(1046, 100);
            this.m_PanelBtnBottom.TabIndex = 11;
            // 
            // m_SqlListBOM
            // 
            this.m_SqlListBOM.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_SqlListBOM.Location = new System.Drawing.Point(15, 281);
            this.m_SqlListBOM.RowSelection = true;
            this.m_SqlListBOM.Desc = "Total";
            this.m_SqlListBOM.Margin = new System.Windows.Forms.Padding(2, 4, 2, 4);
            this.m_SqlListBOM.Name = "m_SqlListBOM";
            this.m_SqlListBOM.Size = new System.Drawing.Size(1212, 416);
            this.m_SqlListBOM.TabIndex = 9;
            // 
            // m_FilterBOM
            // 
            this.m_FilterBOM.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_FilterBOM.Location = new System.Drawing.Point(15, 157);
            this.m_FilterBOM.Name = "m_FilterBOM";
            this.m_FilterBOM.Size = new System.Drawing.Size(712, 118);
            this.m_FilterBOM.TabIndex = 8;
            // 
            // m_SqlListPCBA
            // 
            this.m_SqlListPCBA.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_SqlListPCBA.Location = new System.Drawing.Point(15, 85);
            this.m_SqlListPCBA.RowSelection = true;
            this.m_SqlListPCBA.Margin = new System.Windows.Forms.Padding(2, 4, 2, 4);
            this.m_SqlListPCBA.Name = "m_SqlListPCBA";
            this.m_SqlListPCBA.Size = new System.Drawing.Size(1144, 56);
            this.m_SqlListPCBA.TabIndex = 6;
            // 
            // PCBADetails
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(1204, 893);
            this.Controls.Add(this.m_PanelBtnBottom);
            this.Controls.Add(this.m_PanelBtnTitle);
            this.Controls.Add(this.m_SqlListBOM);
            this.Controls.Add(this.m_FilterBOM);
            this.Controls.Add(this.m_lbTitleSqlListPCBA);
            this.Controls.Add(this.m_SqlListPCBA);
            this.Controls.Add(this.m_lbTitlePCBA);
            this.Controls.Add(this.m_lbTitle);
            this.Name = "PCBADetails";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "PCBADetails";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
