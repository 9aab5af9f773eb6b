using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GUI;
using Tools;

namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// The window of the stock situation of every PN of a PCBA BOM. Placeholder: filled by a later issue.
    /// </summary>
    public class PCBAStockDetails : FormTemplate
    {
        public PCBAStockDetails(ManageDataBase x_DataBase, string x_strPCB, SqlListParameters x_ParamsPCBA, ActionSQlList x_ActPCBA,
            SqlListParameters x_All, SqlListParameters x_Details, SqlListParameters x_Sum, SqlListParameters x_InPrep, SqlListParameters x_PotRet,
            MainActionPCBAStockDetails x_Act, ExportExcel x_XlDetails, ExportExcel x_XlSum, ExportExcel x_XlInPrep, ExportExcel x_XlPotRet, ExportExcel x_XlAll)
        {
            throw new NotImplementedException();
        }

        public void UpdateParams(bool x_bKeepSelection = false) { throw new NotImplementedException(); }
    }
}
