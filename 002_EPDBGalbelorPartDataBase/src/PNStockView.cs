using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GUI;
using Tools;

namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// The window of the stock of one PN: locations, in preparation, potential returns, on order. Placeholder: filled by a later issue.
    /// </summary>
    public class PNStockView : FormTemplate
    {
        public PNStockView(ManageDataBase x_DataBase, string x_strPN, SqlListParameters x_Stock, SqlListParameters x_InPrep, SqlListParameters x_PotRet, SqlListParameters x_OnOrder,
            List<STParamsButton> x_Btn, List<STParamsButton> x_Nav, ActionSQlList x_ActList, bool x_bOnOrder, CheckState x_reserved)
        {
            throw new NotImplementedException();
        }

        public Action ActDClickPicture { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public string CurrentCase { get { throw new NotImplementedException(); } }

        public void RefreshAll() { throw new NotImplementedException(); }
    }
}
