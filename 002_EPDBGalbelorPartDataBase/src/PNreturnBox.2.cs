using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using GUI;
using Tools;

namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// Displays a list of part with 0 stock, to be used if this part is supplied by MFR
    /// for a quantity > 0
    /// </summary>
    public partial class PNreturnBox : FormTemplate
    {
        /// <summary>
        /// Bottom buttons management
        /// </summary>
        private CreateButtonArea m_BtnAreaTextBox, m_BtnAreaBottom;

        /// <summary>
        ///  Connected database
        /// </summary>
        private ManageDataBase m_ConnectedDataBase;
        /// <summary>
        /// Potential max return
        /// </summary>
        private int m_iPotRetMax;

        /// <summary>
        /// Request simplifier
        /// </summary>
        private RequestSimplifier m_RequestSimplifier;
        //DN
        private string m_strDN;
        /// <summary>
        /// Stored from the constructor arguments.
        /// </summary>
        private string m_strCurrentPCB;
        private string m_strMFGOrder;

        /// <summary>
        /// Gets the selected stock ID 
        /// </summary>
        public string strStockID
        {
            get
            {
                return m_SqlListStock.GetData("ID");
            }
        }

        /// <summary>
        /// Gets the current part number, be used to call back PartList if necessary
        /// </summary>
        public string CurrentPartNumber;
     
        /// <summary>
        /// Initializes the PN return box 
        /// </summary>
        /// <param name="x_DataBase">Database to request</param>
        /// <param name="x_ParamsListStock">list stock params reference</param>
        /// <param name="x_strPartNumber">Current partnumber</param>
        /// <param name="x_strPCB">Current PCB</param>
        /// <param name="x_iPotRetMax">Potential max return</param>
        /// <param name="x_strDN">DN selection</param>
        /// <param name="x_strMFGOrder">MFG Order selection</param>
        /// <param name="x_ParamsBtnTextBox">Parameters of Button text box</param>
        /// <param name="x_ParamsBtnBottom">Parameters of Button bottom params</param>
        public PNreturnBox(ManageDataBase x_DataBase,
            SqlListParameters x_ParamsListStock, 
            string x_strPartNumber,
            string x_strPCB,
            int x_iPotRetMax,
            string x_strDN,
            string x_strMFGOrder,
            List<STParamsButton> x_ParamsBtnTextBox ,
            List<STParamsButton> x_ParamsBtnBottom)
        {
            // Must run first: the fields set below and all controls come from the designer.
            InitializeComponent();
           
            CurrentPartNumber = x_strPartNumber;
            m_strCurrentPCB = x_strPCB;
            m_ConnectedDataBase = x_DataBase;
            m_iPotRetMax = x_iPotRetMax;
            m_strDN = x_strDN;
            m_strMFGOrder = x_strMFGOrder;
           



            //init button stock text box
            m_BtnAreaTextBox = new CreateButtonArea(m_PanelBtnTextBox);
            m_BtnAreaTextBox.NbBtnPerCol = 3;
            m_BtnAreaTextBox.HeightButton = 25;
            m_BtnAreaTextBox.PaddingVertical = 4;
            m_BtnAreaTextBox.WidthButton = 85;
            m_BtnAreaTextBox.CreateButton(x_ParamsBtnTextBox.Count);
            m_BtnAreaTextBox.ChangeParameter(x_ParamsBtnTextBox);

            //adjust panel size
            m_PanelBtnTextBox.Size = m_BtnAreaTextBox.GetSize();

            //init button bottom
            m_BtnAreaBottom = new CreateButtonArea(m_PanelBtnBottom);
            m_BtnAreaBottom.NbBtnPerCol = 1;
            m_BtnAreaBottom.HeightButton = 25;
            m_BtnAreaBottom.PaddingVertical = 0;
            m_BtnAreaBottom.WidthButton = 120;
            m_BtnAreaBottom.CreateButton(x_ParamsBtnBottom.Count);
            m_BtnAreaBottom.ChangeParameter(x_ParamsBtnBottom);

            //adjust panel size
            m_PanelBtnBottom.Size = m_BtnAreaBottom.GetSize();

            m_RequestSimplifier = new RequestSimplifier(m_ConnectedDataBase);

            //Connect the listTemplate with the data base and init SQL stock with wild char
            m_SqlListStock.ConnectedDataBase = m_ConnectedDataBase;

            // "$CurrentPN" uses CurrentPartNumber, so it must be assigned before this line.
            m_SqlListStock.Params = Tools.Utils.ChangeSqlListParameters(x_ParamsListStock, InitDictionnaryWildChar()).SqlList;

            //Init the text box
            m_lbQtyExpected.Text = m_iPotRetMax.ToString();
            // The returned quantity defaults to the full expected quantity.
            m_TBReturned.iValue = m_iPotRetMax;
            // Typing a negative value resets the box to 0 and selects it for retyping.
            m_TBReturned.m_ActNegativeValue = () =>
                {
                    m_TBReturned.iValue = 0;
                    m_TBReturned.SelectAll();
                };

            // Loads the list and sets button states before the form is shown.
            RefreshData();
            // Shown modeless: the constructor returns while the form stays open.
            Show();
        }
    }
}
