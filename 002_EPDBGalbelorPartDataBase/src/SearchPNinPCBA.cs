using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GUI;
using Tools;

namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// The window of the PCBAs whose BOM holds a PN. Placeholder: filled by a later issue.
    /// </summary>
    public class SearchPNinPCBA : FormTemplate
    {
        public SearchPNinPCBA(ManageDataBase x_DataBase, string x_strPN, SqlListParameters x_Params, List<STParamsButton> x_Nav, List<STParamsButton> x_BtnBottom,
            Action x_ActViewCase, ActionSQlList x_ActList, FilterParameters x_Filter)
        {
            throw new NotImplementedException();
        }

        public string CurrentCase { get { throw new NotImplementedException(); } }

        public void RefreshList(string x_strCondition) { throw new NotImplementedException(); }
    }
}
