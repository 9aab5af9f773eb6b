using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GUI;
using Tools;

namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// The window of one manufacturer part (MPN) and its PN. Placeholder: filled by a later issue.
    /// </summary>
    public class MPNDetails : FormTemplate
    {
        public SmartSqlList m_SqlListMPN;

        public string PartNumber { get { throw new NotImplementedException(); } }
        public string ShortDesc { get { throw new NotImplementedException(); } }
        public string Case { get { throw new NotImplementedException(); } }

        public void RefreshList() { throw new NotImplementedException(); }
    }
}
