/*
 * Shows a modal list of stock locations for one part number and returns the chosen stock ID to the
 * caller. The constructor builds six bottom buttons and binds the list to the main form's
 * database, replacing the $CurrentPN placeholder in the list parameters with the part number.
 * ShowDialog loads the list, blocks until the form closes, and returns the ID stored by the OK
 * button. Actions that change stock rows (New PT, New/Edit Location) reload the list afterwards,
 * and each reload also sets which buttons are enabled and moves the button panel below the list.
 * SM902 Drive reads cabinet, drawer and box from the selected row and sends them to a port chosen
 * by cabinet kind.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using GUI;
using Tools;

namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// Allow to choose a stocking point
    /// </summary>
    public class PNChooseStockBox : FormTemplate
    {
        /// <summary>
        /// Bottom button management
        /// </summary>
        private CreateButtonArea m_BtnAreaBottom;
        /// <summary>
        /// MAinform (Father)
        /// </summary>
        private MainForm m_Main;
        /// <summary>
        /// Contains a reference to the list of all stock
        /// </summary>
        private SqlList m_SqlListStock;
        /// <summary>
        /// Label's list Stock 
        /// </summary>
        private Label m_lbDescSqlList;
        /// <summary>
        /// Contains a reference of the label remark
        /// </summary>
        private Label m_lblRemark;
        /// <summary>
        /// Panel Button Bottom
        /// </summary>
        private Panel m_PanelBtnBottom;
        /// <summary>
        /// Gets ID of the selected stock
        /// </summary>
        private string StockID { get { return m_SqlListStock.GetData("ID"); } }
        /// <summary>
        /// Write a remark on the form
        /// </summary>
        public string Remark
        {
            // The label starts hidden in InitializeComponent, so setting a remark also makes it
            // visible; there is no getter.
            set
            {
                m_lblRemark.Text = value;
                m_lblRemark.Visible = true;
            }
        }
        /// <summary>
        /// Best stock found
        /// </summary>
        string m_stockID = null;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Initializes all mandatory complonents and variable for this form
        /// </summary>
        /// <param name="x_Main">Reference on main form</param>
        /// <param name="x_ParamsListStock">Sql param list stock</param>
        /// <param name="x_strPartNumber">Associated part number</param>
        public PNChooseStockBox(MainForm x_Main, SqlListParameters x_ParamsListStock, string x_strPartNumber)
        {
            // Must run first: the list, panels and labels used below are created here, and the
            // constructor would hit null references otherwise.
            InitializeComponent();

            m_Main = x_Main;

            //init button bottom
            m_BtnAreaBottom = new CreateButtonArea(m_PanelBtnBottom);
            // One button per column lays the six buttons out in a single row, each 120 wide and 25
            // high.
            m_BtnAreaBottom.NbBtnPerCol = 1;
            m_BtnAreaBottom.HeightButton = 25;
            m_BtnAreaBottom.PaddingVertical = 0;
            m_BtnAreaBottom.WidthButton = 120;

            List<STParamsButton> paramsBtnBottom = InitBtnChooseStockBoxBottom(x_strPartNumber);
            // Buttons are created first and then configured from the parameter list, whose
            // m_iIndex values 0 to 5 follow the list order.
            m_BtnAreaBottom.CreateButton(paramsBtnBottom.Count);
            m_BtnAreaBottom.ChangeParameter(paramsBtnBottom);

            //adjust panel size
            m_PanelBtnBottom.Size = m_BtnAreaBottom.GetSize();

            //Init the SQL list
            m_SqlListStock.ConnectedDataBase = x_Main.DVPELEC;
            // The dictionary maps $CurrentPN to the part number, so the list's SQL only returns
            // locations for that part.
            m_SqlListStock.Params = Utils.ChangeSqlListParameters(x_ParamsListStock, InitDictionaryWildChar(x_strPartNumber)).SqlList;
        }

        /// <summary>
        /// Initializes bottom buttons parameters
        /// </summary>
        /// <returns>The parameters of the bottom buttons</returns>
        List<STParamsButton> InitBtnChooseStockBoxBottom(string x_strPartNumber)
        {
            #region PARAMETERS_BTN_BOTTON

            STParamsButton newPT = new STParamsButton();
            // Reloads the list afterwards even when the user cancels the confirmation or no empty
            // location is found.
            newPT.m_ActButton = () =>
            {
                NewPT(x_strPartNumber);
                RefreshData();
            };
            newPT.m_bEnable = true;
            newPT.m_iIndex = 0;
            newPT.m_strBtnText = "New PT";
            newPT.m_strToolTipText = "Add a new automatically filled PT location for this PN";
            newPT.m_icon = Properties.Resources.New;

            STParamsButton newLoc = new STParamsButton();
            newLoc.m_ActButton = () =>
            {
                // The stock view calls RefreshData back when it finishes, so a new location shows
                // up in this list.
                m_Main.m_ActStockView.NewStockPN(x_strPartNumber, () => { RefreshData(); });
            };
            newLoc.m_bEnable = true;
            newLoc.m_iIndex = 1;
            newLoc.m_strBtnText = "New Location";
            newLoc.m_strToolTipText = "Add a new location for this PN";
            newLoc.m_icon = Properties.Resources.Add;

            STParamsButton editLoc = new STParamsButton();
            editLoc.m_ActButton = () =>
            {
                // Edits the selected row's location; EnableButtons disables this button while the
                // list is empty.
                m_Main.m_ActStockView.EditStockPN(x_strPartNumber, StockID, () => { RefreshData(); });
            };
            editLoc.m_bEnable = true;
            editLoc.m_iIndex = 2;
            editLoc.m_strBtnText = "Edit Location";
            editLoc.m_strToolTipText = "Edit the current location";
            editLoc.m_icon = Properties.Resources.EditDoc;

            STParamsButton SM902drive = new STParamsButton();
            SM902drive.m_ActButton = () =>
            {
                DriveSM902(StockID);
            };
            // Enabled only when the hardware section of the ini parameters allows driving the
            // SM902.
            SM902drive.m_bEnable = m_Main.IniParameters.Hardware.SM902driveEnable;
            SM902drive.m_iIndex = 3;
            SM902drive.m_strBtnText = "SM902 Drive";
            SM902drive.m_icon = Properties.Resources.DriveSM902;
            SM902drive.m_relWidth = -10;

            STParamsButton Ok = new STParamsButton();
            Ok.m_ActButton = () =>
            {
                // The selected ID is copied before Close so ShowDialog can return it; Cancel or
                // closing the window leaves m_stockID at null.
                m_stockID = StockID;
                Close();
            };
            Ok.m_bEnable = true;
            Ok.m_iIndex = 4;
            Ok.m_strBtnText = "OK";
            Ok.m_strToolTipText = "Choose the stock selection and close the form";
            Ok.m_icon = Properties.Resources.Check;
            Ok.m_relWidth = -20;

            STParamsButton Cancel = new STParamsButton();
            Cancel.m_ActButton = () =>
            {
                Close();
            };
            Cancel.m_bEnable = true;
            Cancel.m_iIndex = 5;
            Cancel.m_strBtnText = "Cancel";
            Cancel.m_strToolTipText = "Cancel the stock selection and close the form";
            Cancel.m_icon = Properties.Resources.Delete;
            Cancel.m_relWidth = -20;

            // The order here must match m_iIndex and the positional flags passed in EnableButtons.
            return new List<STParamsButton> { newPT, newLoc, editLoc, SM902drive, Ok, Cancel };

            #endregion PARAMETERS_BTN_BOTTON
        }

        /// <summary>
        /// Drives the SM902
        /// </summary>
        /// <param name="x_strStockID">Stock iD</param>
        void DriveSM902(string x_strStockID)
        {
            // Checking that the selected ID exists in the Stock table catches an empty list or no
            // selection before any location fields are read.
            if (m_Main.RequestSimplifier.FieldValueExists("Stock","ID", x_strStockID))
            {
                string cabinet = GetInfoSelected("Cabinet/Shelf");
                string drawer = GetInfoSelected("Drawer");
                string box = GetInfoSelected("Box");

                // Only "PT" or a cabinet such as "CA12" can be driven; a shelf named "B3" gets the
                // error message instead.
                if (cabinet == "PT" || cabinet.StartsWith("CA"))
                {
                    // Port depends on the cabinet kind (PT or CAxxx)
                    string port = (cabinet == "PT") ? m_Main.IniParameters.Hardware.SM902PTdrivePort : m_Main.IniParameters.Hardware.SM902CAdrivePort;
                    PaterNoster.Drive(cabinet, drawer, box, port);
                }
                else
                {
                    MessageBox.Show("The 'Cabinet/Shelf' location should be 'PT' or starting with 'CA' in order to drive the SM902", "Drive SM902", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                
            }
            else
            {
                MessageBox.Show("Please select a PN Location in the list\nOr add a new location if the list is empty", "Drive SM902", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Add a new PT for the stock
        /// </summary>
        /// <param name="x_pn">PN</param>
        void NewPT(string x_pn)
        {
            // Index 0 holds the drawer and index 1 the box of the first empty PT location.
            string[] DrawerBox = PaterNoster.getFirstEmptyPT(m_Main.DVPELEC); 

            // An empty drawer is taken to mean that no free PT location exists.
            if (string.IsNullOrEmpty(DrawerBox[0]))
            { MessageBox.Show("The 1st empty PT drawer/box has not been found", "Get 1st Empty PT drawer/box"); }
            else
            {
                if (MessageBox.Show(string.Format("Set the stock location to 1st empty PT location found : PT/{0}/{1} ?", DrawerBox[0], DrawerBox[1]),
                    "Get 1st Empty PT drawer/box", MessageBoxButtons.OKCancel) == DialogResult.OK)
                {
                    // The new location is created with Stock=0 and Conditioning=1, so it records a
                    // place for the part but no quantity.
                    m_Main.DVPELEC.SendRequest(MySQLRequestCreator.InsertInTable("Stock",
                        new string[]
                        {
                            string.Format("Part Number={0}", x_pn),
                            "Stock=0",
                            "Cabinet/Shelf=PT",
                            string.Format("Drawer={0}", DrawerBox[0]),
                            string.Format("Box={0}", DrawerBox[1]),
                            "Conditioning=1"
                        }),
                        ManageDataBase.Access.WRITE);
                }
            }
        }

        /// <summary>
        /// Call the form and retrun the best stock
        /// </summary>
        /// <returns>Stock ID found, null if no stock found</returns>
        public string ShowDialog()
        {
            // Loading the list before base.ShowDialog lets the rows, the sizes and the button
            // states be correct when the modal form first appears.
            RefreshData();
            Utils.DefaultCursor();
            base.ShowDialog();
            // Null unless OK was pressed during this dialog.
            return m_stockID;
        }
        /// <summary>
        /// Creates part number dictionnary wildchar
        /// </summary>
        /// <param name="x_strPartNumber">Part number</param>
        Dictionary<string, string> InitDictionaryWildChar(string x_strPartNumber)
        {
            return new Dictionary<string, string>
            {
                { "$CurrentPN", x_strPartNumber },
            };
        }

        /// <summary>
        /// Refreshes data 
        /// </summary>
        void RefreshData()
        {
            // Only PT locations that are not on order are listed, on top of the part number filter
            // in the parameters.
            m_SqlListStock.RefreshData("`On Order`=0 AND `Cabinet/Shelf`='PT'");
            // The list fills the height left above the button panel with a 10 pixel margin; with a
            // client height of 193, list Y of 20 and a 48 high panel, it gets 193-20-48-10=115.
            int iSizeY = ClientSize.Height - m_SqlListStock.Location.Y - m_PanelBtnBottom.Size.Height - 10;
            m_SqlListStock.AdjustSize(new Size(ClientSize.Width - m_SqlListStock.Location.X, iSizeY));
            EnableButtons();
            ResizeComponents();
        }

        private void EnableButtons()
        {
            // With at least one row every button can act on a selection.
            if (m_SqlListStock.TotalRow > 0)
            {
                m_BtnAreaBottom.EnableAllButton();
            }
            else
            {
                // With an empty list, the first five flags keep New PT, New Location and OK on and
                // switch off Edit Location and SM902 Drive, which need a selected row.
                m_BtnAreaBottom.EnableButton(new bool[]{true, true, false, false, true});//new PT, New Loc
            }
        }

        /// <summary>
        /// Gets selected info
        /// </summary>
        /// <param name="x_strField">Table field</param>
        /// <returns>Info selected</returns>
        public string GetInfoSelected(string x_strField)
        {
            // Reads the given column of the selected row, such as "Cabinet/Shelf" or "Drawer".
            return m_SqlListStock.GetData(x_strField);
        }

        /// <summary>
        /// Rezzies all components
        /// </summary>
        void ResizeComponents()
        {
            // Keeps the button panel directly under the list after AdjustSize has changed the
            // list's height.
            m_PanelBtnBottom.Location = new Point(0, m_SqlListStock.Location.Y + m_SqlListStock.Size.Height);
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            Tools.ActionSQlList actionSQlList1 = new Tools.ActionSQlList();
            this.m_lbDescSqlList = new System.Windows.Forms.Label();
            this.m_SqlListStock = new GUI.SqlList();
            this.m_PanelBtnBottom = new System.Windows.Forms.Panel();
            this.m_lblRemark = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_lbDescSqlList
            // 
            this.m_lbDescSqlList.AutoSize = true;
            this.m_lbDescSqlList.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_lbDescSqlList.Location = new System.Drawing.Point(4, 4);
            this.m_lbDescSqlList.Name = "m_lbDescSqlList";
            this.m_lbDescSqlList.Size = new System.Drawing.Size(68, 13);
            this.m_lbDescSqlList.TabIndex = 5;
            this.m_lbDescSqlList.Text = "PT Stock :";
            // 
            // m_SqlListStock
            // 
            this.m_SqlListStock.ActionOnList = actionSQlList1;
            this.m_SqlListStock.ConnectedDataBase = null;
            this.m_SqlListStock.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_SqlListStock.Location = new System.Drawing.Point(7, 20);
            this.m_SqlListStock.Margin = new System.Windows.Forms.Padding(2, 4, 2, 4);
            this.m_SqlListStock.Name = "m_SqlListStock";
            this.m_SqlListStock.Params = null;
            this.m_SqlListStock.RowSelection = true;
            this.m_SqlListStock.Size = new System.Drawing.Size(612, 100);
            this.m_SqlListStock.TabIndex = 6;
            // 
            // m_PanelBtnBottom
            // 
            this.m_PanelBtnBottom.Location = new System.Drawing.Point(7, 126);
            this.m_PanelBtnBottom.Name = "m_PanelBtnBottom";
            this.m_PanelBtnBottom.Size = new System.Drawing.Size(200, 48);
            this.m_PanelBtnBottom.TabIndex = 7;
            // 
            // m_lblRemark
            // 
            this.m_lblRemark.AutoSize = true;
            this.m_lblRemark.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_lblRemark.Location = new System.Drawing.Point(139, 4);
            this.m_lblRemark.Name = "m_lblRemark";
            this.m_lblRemark.Size = new System.Drawing.Size(47, 13);
            this.m_lblRemark.TabIndex = 5;
            this.m_lblRemark.Text = "Remark:";
            this.m_lblRemark.Visible = false;
            // 
            // PNChooseStockBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(841, 193);
            this.Controls.Add(this.m_PanelBtnBottom);
            this.Controls.Add(this.m_SqlListStock);
            this.Controls.Add(this.m_lblRemark);
            this.Controls.Add(this.m_lbDescSqlList);
            this.Name = "PNChooseStockBox";
            this.Text = "Choose Stock";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
