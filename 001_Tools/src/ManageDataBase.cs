using System;
using System.Data;

namespace Tools
{
    /// <summary>
    /// Access to the MariaDB database of the lab: runs SQL text and returns its results.
    /// </summary>
    public class ManageDataBase
    {
        /// <summary>
        /// What a request is meant to do (advisory only: it never blocks a statement).
        /// </summary>
        public enum Access
        {
            Read,
            Write,
            READ = Read,
            Select = Read,
            SELECT = Read,
            WRITE = Write,
            Update = Write,
            UPDATE = Write,
            Insert = Write,
            Delete = Write,
            Set = Write,
        }

        public ManageDataBase(string x_strServer, string x_strDataBase, uint x_iPort = 3306)
        {
            throw new NotImplementedException();
        }

        public string UserName { get; private set; }

        public bool Connect(string x_strUser, string x_strPassword)
        {
            throw new NotImplementedException();
        }

        public DataTable SendRequest(string x_strRequest, Access x_access = Access.Read, params object[] x_values)
        {
            throw new NotImplementedException();
        }

        public int SendUpdateRequest(string x_strRequest, Access x_access, params object[] x_values)
        {
            throw new NotImplementedException();
        }

        public long SendInsertRequest(string x_strRequest, Access x_access, params object[] x_values)
        {
            throw new NotImplementedException();
        }

        public bool FieldExist(string x_strTable, string x_strField)
        {
            throw new NotImplementedException();
        }
    }
}
