/*
 * Shows the stock of a PCBA's BOM in one of five views, with the PCBA's own row above. The
 * constructor keys the list settings and the excel export settings of each view by StockView.
 * UpdateParams then puts the PCB in place of "$CurrentPCB" in the PCBA settings and in those of
 * the current view, and reloads both lists. ChangeView only sets the current view and calls
 * UpdateParams again, and ExportCurrentView writes what the stock list holds with the current
 * view's export settings.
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
    /// The stock situation of the PNs of a PCBA BOM: the PCBA row on top, then one of five views
    /// (All, Details, Sum, In prep., Pot. return), each exportable to excel.
    /// </summary>
    public class PCBAStockDetails : FormTemplate
    {
        /// <summary>
        /// The views, in the order of their buttons.
        /// </summary>
        public enum StockView
        {
            All,
            Details,
            Sum,
            InPrep,
            PotRet
        }

        private RequestSimplifier m_RequestSimplifier;
        private string m_strPCB;
        /// <summary>
        /// Details, not All, is the view that the constructor's first UpdateParams loads.
        /// </summary>
        private StockView m_TView = StockView.Details;
        private SqlListParameters m_ParamsPCBA;
        /// <summary>
        /// The constructor gives both dictionaries an entry for each of the five views.
        /// UpdateParams and ExportCurrentView index them by m_TView, so a view without an entry
        /// would throw KeyNotFoundException.
        /// </summary>
        private Dictionary<StockView, SqlListParameters> m_dicParams;
        private Dictionary<StockView, ExportExcel> m_dicExport;

        //controls
        private Label m_lbTitle;
        private SqlList m_SqlListPCBA;
        private Panel m_PanelBtn;
        public SmartSqlList m_SqlListStock;

        public string PCBASelected
        {
            get { return m_strPCB; }
        }

        public string PartNumberSelected
        {
            get { return m_SqlListStock.GetData("Part Number"); }
        }

        /// <summary>
        /// The export settings arrive in the order Details, Sum, InPrep, PotRet, All, unlike the
        /// list settings. m_dicExport binds each one to its view by key, so this argument order
        /// matters only here.
        /// </summary>
        public PCBAStockDetails(ManageDataBase x_DataBase, string x_strPCB, SqlListParameters x_ParamsPCBA, ActionSQlList x_ActPCBA,
            SqlListParameters x_All, SqlListParameters x_Details, SqlListParameters x_Sum, SqlListParameters x_InPrep, SqlListParameters x_PotRet,
            MainActionPCBAStockDetails x_Act, ExportExcel x_XlDetails, ExportExcel x_XlSum, ExportExcel x_XlInPrep, ExportExcel x_XlPotRet, ExportExcel x_XlAll)
        {
            InitializeComponent();
            m_RequestSimplifier = new RequestSimplifier(x_DataBase);
            m_strPCB = x_strPCB;
            m_lbTitle.Text = "PCBA STOCK DETAILS : " + x_strPCB;
            m_ParamsPCBA = x_ParamsPCBA;
            m_dicParams = new Dictionary<StockView, SqlListParameters>
            {
                { StockView.All, x_All }, { StockView.Details, x_Details }, { StockView.Sum, x_Sum }, { StockView.InPrep, x_InPrep }, { StockView.PotRet, x_PotRet },
            };
            m_dicExport = new Dictionary<StockView, ExportExcel>
            {
                { StockView.All, x_XlAll }, { StockView.Details, x_XlDetails }, { StockView.Sum, x_XlSum }, { StockView.InPrep, x_XlInPrep }, { StockView.PotRet, x_XlPotRet },
            };

            m_SqlListPCBA.ConnectedDataBase = x_DataBase;
            m_SqlListPCBA.ActionOnList = x_ActPCBA;
            m_SqlListStock.ConnectedDataBase = x_DataBase;
            m_SqlListStock.ActionOnList = x_Act.InitActionSqlListStock();

            new CreateButtonArea(m_PanelBtn) { PaddingHorizontal = 10, WidthButton = 120, NbBtnPerCol = 1 }.CreateButton(x_Act.InitListPCBAStockDetails());

            UpdateParams();
            Show();
        }

        /// <summary>
        /// Applies the PCBA to the list settings and reloads both lists; x_bKeepSelection keeps the
        /// selected row of the view.
        /// </summary>
        public void UpdateParams(bool x_bKeepSelection = false)
        {
            // Read before the reload so it can be restored afterwards, but only as a row index. If
            // the reload changes the order or count of rows, the restored row can hold another PN.
            int l_iRow = m_SqlListStock.CurrentRowSelect;
            Dictionary<string, string> l_dic = new Dictionary<string, string> { { "$CurrentPCB", m_strPCB } };
            m_SqlListPCBA.Params = Utils.ChangeSqlListParameters(m_ParamsPCBA, l_dic).SqlList;
            m_SqlListPCBA.RefreshData("");
            // The view's settings are looked up on every call, so ChangeView only needs to change
            // m_TView.
            SqlListParameters l_view = Utils.ChangeSqlListParameters(m_dicParams[m_TView], l_dic);
            m_SqlListStock.Params = l_view.SqlList;
            m_SqlListStock.m_ParamsSmartList = l_view.SmartSqlList;
            m_SqlListStock.RefreshAll("");
            if (x_bKeepSelection)
                m_SqlListStock.GoToRow(l_iRow, false);
            ResizeComponents();
        }

        /// <summary>
        /// Shows another view.
        /// </summary>
        public void ChangeView(StockView x_view)
        {
            m_TView = x_view;
            UpdateParams();
        }

        /// <summary>
        /// Writes the current view to &lt;PCBA path&gt;\Stock\&lt;PCB&gt;_Stock_&lt;view&gt;.xls with its export settings.
        /// </summary>
        public void ExportCurrentView()
        {
            if (m_SqlListStock.TotalRow == 0)
            {
                MessageBox.Show("Nothing to export...", "Export list empty", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            ExportExcel l_ParamsExcel = Utils.ChangeExcelParam(m_dicExport[m_TView], new Dictionary<string, string>
            {
                { "$CurrentPCB", m_strPCB }, { "$PCBDesc", m_RequestSimplifier.DataPCBA(m_strPCB, "Description") }, { "$Date", Global.CurrentDate },
            });
            // The folder is the PCBA's path with trailing backslashes trimmed, plus Stock\, so the
            // path gets one separator whether or not it ends with one. The file name uses the enum
            // name: PCB P1 in the InPrep view gives P1_Stock_InPrep.
            ManageStock.ExportTable(m_SqlListStock.CurrentDataTable, l_ParamsExcel, $"{m_RequestSimplifier.PathPCBA(m_strPCB).TrimEnd('\\')}\\Stock\\", true,
                $"{m_strPCB}_Stock_{m_TView}", true);
        }

        private void ResizeComponents()
        {
            // Centred: with a client width of 1100 and a title 300 wide, the title starts at x =
            // 400.
            m_lbTitle.Location = new Point((ClientSize.Width - m_lbTitle.Width) / 2, 5);
            m_SqlListPCBA.Location = new Point(0, m_lbTitle.Bottom + 10);
            m_SqlListPCBA.AdjustSize(new Size(ClientSize.Width, 80));
            m_PanelBtn.Location = new Point(0, m_SqlListPCBA.Bottom + 5);
            m_SqlListStock.Location = new Point(0, m_PanelBtn.Bottom + 5);
            // Takes the height left below its top, but at least 100. With a client height of 750
            // and a top at 200 it gets 550; with less than 100 left it gets 100 and runs past the
            // window's bottom.
            m_SqlListStock.MaxSize(new Size(ClientSize.Width, Math.Max(100, ClientSize.Height - m_SqlListStock.Top)));
        }

        /// <summary>
        /// Creates the controls of the form.
        /// </summary>
        private void InitializeComponent()
        {
            m_lbTitle = new Label();
            m_SqlListPCBA = new SqlList();
            m_PanelBtn = new Panel();
            m_SqlListStock = new SmartSqlList();
            SuspendLayout();
            // m_lbTitle
            m_lbTitle.AutoSize = true;
            m_lbTitle.Font = new Font("Microsoft Sans Serif", 16F, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point, ((byte)(0)));
            m_lbTitle.ForeColor = Color.FromArgb(255, 128, 0);
            m_lbTitle.Name = "m_lbTitle";
            // m_SqlListPCBA
            m_SqlListPCBA.Font = new Font("Microsoft Sans Serif", 6.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            m_SqlListPCBA.Name = "m_SqlListPCBA";
            m_SqlListPCBA.RowSelection = false;
            // m_PanelBtn
            m_PanelBtn.Name = "m_PanelBtn";
            // m_SqlListStock
            m_SqlListStock.Desc = "row(s)";
            m_SqlListStock.Font = new Font("Microsoft Sans Serif", 6.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            m_SqlListStock.Name = "m_SqlListStock";
            m_SqlListStock.RowSelection = true;
            // PCBAStockDetails
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1100, 750);
            Controls.Add(m_lbTitle);
            Controls.Add(m_SqlListPCBA);
            Controls.Add(m_PanelBtn);
            Controls.Add(m_SqlListStock);
            Name = "PCBAStockDetails";
            Text = "PCBAStockDetails";
            Resize += (sender, e) => ResizeComponents();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
