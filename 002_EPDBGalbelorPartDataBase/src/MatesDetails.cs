using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GUI;
using Tools;

namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// The window of the PNs mating with a PN. Placeholder: filled by a later issue.
    /// </summary>
    public class MatesDetails : FormTemplate
    {
        public SmartSqlList m_SqlListPN;

        public MatesDetails(ManageDataBase x_DataBase, string x_strPN, SqlListParameters x_Params, ActionSQlList x_ActList, List<STParamsButton> x_BtnAdd,
            List<STParamsButton> x_Nav, List<STParamsButton> x_BtnBottom, Action<string> x_ActViewCase)
        {
            throw new NotImplementedException();
        }

        public string SelPartNumber { get { throw new NotImplementedException(); } }
        public string SelShortDesc { get { throw new NotImplementedException(); } }
        public string SelCase { get { throw new NotImplementedException(); } }
        public string CurPartNumber { get { throw new NotImplementedException(); } }

        public void RefreshList() { throw new NotImplementedException(); }
    }
}
