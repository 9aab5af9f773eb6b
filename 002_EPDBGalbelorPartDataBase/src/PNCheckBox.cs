using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GUI;
using Tools;

namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// The window checking the PNs prepared for a delivery note. Placeholder: filled by a later issue.
    /// </summary>
    public class PNCheckBox : FormTemplate
    {
        public PNCheckBox(ManageDataBase x_DataBase, string x_strPN, string x_strMFGOrder, string x_strDN, SqlListParameters x_ParamsStock, SqlListParameters x_ParamsPotReturn,
            int x_iRequiredQty, MainActionPNCheckBox x_Act, int x_iBOMorderID, ManageStock.ExtraFilter x_extraFilter, bool x_bPNtoPT, string x_strPCBAforPotReturn)
        {
            throw new NotImplementedException();
        }

        public void RefreshData(bool x_bKeepSelection) { throw new NotImplementedException(); }
    }
}
