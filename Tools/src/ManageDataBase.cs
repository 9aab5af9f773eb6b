using System;
using System.Data;
using System.Windows.Forms;
using MySqlConnector;

namespace Tools
{
    /// <summary>
    /// Access to the MariaDB database of the lab: runs SQL text (values bound to @p0, @p1, ...)
    /// on a connection opened per request. An SQL error is shown to the user and gives an empty
    /// result.
    /// </summary>
    public class ManageDataBase
    {
        /// <summary>
        /// What a request is meant to do. Advisory only: it never blocks a statement.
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

        private readonly MySqlConnectionStringBuilder m_connection;

        public ManageDataBase(string x_strServer, string x_strDataBase, uint x_iPort = 3306)
        {
            m_connection = new MySqlConnectionStringBuilder { Server = x_strServer, Database = x_strDataBase, Port = x_iPort };
        }

        /// <summary>
        /// The MariaDB account given to the last successful Connect.
        /// </summary>
        public string UserName { get; private set; }

        /// <summary>
        /// Keeps the account and tells whether it can open the database.
        /// </summary>
        public bool Connect(string x_strUser, string x_strPassword)
        {
            MySqlConnectionStringBuilder l_try = new MySqlConnectionStringBuilder(m_connection.ConnectionString) { UserID = x_strUser, Password = x_strPassword };
            try
            {
                using (MySqlConnection l_cn = new MySqlConnection(l_try.ConnectionString))
                    l_cn.Open();
            }
            catch (MySqlException)
            {
                return false;
            }
            m_connection.UserID = x_strUser;
            m_connection.Password = x_strPassword;
            UserName = x_strUser;
            return true;
        }

        /// <summary>
        /// Runs the request and returns its (first) result set; empty on error, never null.
        /// </summary>
        public DataTable SendRequest(string x_strRequest, Access x_access = Access.Read, params object[] x_values)
        {
            DataTable l_dt = new DataTable();
            Run(x_strRequest, x_values, l_cmd => new MySqlDataAdapter(l_cmd).Fill(l_dt));
            return l_dt;
        }

        /// <summary>
        /// Runs the request and returns the number of rows it matched; -1 on error.
        /// </summary>
        public int SendUpdateRequest(string x_strRequest, Access x_access, params object[] x_values)
        {
            int l_iRows = -1;
            Run(x_strRequest, x_values, l_cmd => l_iRows = l_cmd.ExecuteNonQuery());
            return l_iRows;
        }

        /// <summary>
        /// Runs an INSERT and returns the new AUTO_INCREMENT id (LAST_INSERT_ID); 0 on error.
        /// </summary>
        public long SendInsertRequest(string x_strRequest, Access x_access, params object[] x_values)
        {
            long l_iId = 0;
            Run(x_strRequest, x_values, l_cmd => { l_cmd.ExecuteNonQuery(); l_iId = l_cmd.LastInsertedId; });
            return l_iId;
        }

        /// <summary>
        /// True when the table has this column.
        /// </summary>
        public bool FieldExist(string x_strTable, string x_strField)
        {
            return SendRequest("SELECT 1 FROM information_schema.COLUMNS WHERE TABLE_SCHEMA=DATABASE() AND TABLE_NAME=@p0 AND COLUMN_NAME=@p1",
                Access.Read, x_strTable, x_strField).Rows.Count > 0;
        }

        /// <summary>
        /// Opens a connection, binds the values and runs x_run on the command; shows an SQL error.
        /// </summary>
        private void Run(string x_strRequest, object[] x_values, Action<MySqlCommand> x_run)
        {
            try
            {
                using (MySqlConnection l_cn = new MySqlConnection(m_connection.ConnectionString))
                using (MySqlCommand l_cmd = new MySqlCommand(x_strRequest, l_cn))
                {
                    for (int i = 0; i < x_values.Length; i++)
                        l_cmd.Parameters.AddWithValue("@p" + i, x_values[i]);
                    l_cn.Open();
                    x_run(l_cmd);
                }
            }
            catch (MySqlException l_e)
            {
                MessageBox.Show(l_e.Message + "\n\n" + x_strRequest, "SQL request error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
