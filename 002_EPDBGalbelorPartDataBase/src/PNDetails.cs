using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GUI;
using Tools;

namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// The window of one PN: its stock and its MPNs. Placeholder: filled by a later issue.
    /// </summary>
    public class PNDetails : FormTemplate
    {
        public PNDetails(ManageDataBase x_DataBase, SqlListParameters x_ParamsStock, SqlListParameters x_ParamsMPN, string x_strPN,
            List<STParamsButton> x_BtnStock, List<STParamsButton> x_BtnTools, List<STParamsButton> x_BtnLastTools, List<STParamsButton> x_BtnBottom,
            ActionSQlList x_ActListPN, ActionSQlList x_ActListMPN, Action x_ActViewCase)
        {
            throw new NotImplementedException();
        }

        public string CurrentCase { get { throw new NotImplementedException(); } }

        public void InitData() { throw new NotImplementedException(); }
    }
}
