using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Windows.Forms;

namespace Tools
{
    /// <summary>
    /// What a user may do: one row of table UserRights.
    /// </summary>
    public class UserRights
    {
        public string Username = "";
        public string WindowsName = "";
        public bool Update, AdminPanel, UserTools, CryptTools, TableTools, ArchiveProtect;

        /// <summary>
        /// The rights as "Name:Value" items separated by commas.
        /// </summary>
        public override string ToString()
        {
            return $"Update:{Update},AdminPanel:{AdminPanel},UserTools:{UserTools},CryptTools:{CryptTools},TableTools:{TableTools},ArchiveProtect:{ArchiveProtect}";
        }
    }

    /// <summary>
    /// State shared by the whole program: the user's rights, the open forms, today's date.
    /// </summary>
    public static class Global
    {
        /// <summary>
        /// The rights of the connected user (none until ResetUserAccess).
        /// </summary>
        public static UserRights UserAccess = new UserRights();

        /// <summary>
        /// Run after each ResetUserAccess.
        /// </summary>
        public static Action ActionOnUserAccessReset;

        /// <summary>
        /// The database the rights were last read from (where the workflow log is written).
        /// </summary>
        internal static ManageDataBase m_DataBase;

        private static List<Form> m_OpenedForms = new List<Form>();

        /// <summary>
        /// Reads the UserRights row of the database's user (no right when there is none).
        /// </summary>
        public static void ResetUserAccess(ManageDataBase x_db)
        {
            m_DataBase = x_db;
            UserAccess = new UserRights { Username = x_db.UserName };
            DataTable l_dt = x_db.SendRequest("SELECT * FROM `UserRights` WHERE `User`=@p0", ManageDataBase.Access.Read, x_db.UserName);
            if (l_dt.Rows.Count > 0)
            {
                DataRow l_row = l_dt.Rows[0];
                UserAccess.WindowsName = l_row["WindowsName"].ToString();
                UserAccess.Update = (bool)l_row["Update"];
                UserAccess.AdminPanel = (bool)l_row["AdminPanel"];
                UserAccess.UserTools = (bool)l_row["UserTools"];
                UserAccess.CryptTools = (bool)l_row["CryptTools"];
                UserAccess.TableTools = (bool)l_row["TableTools"];
                UserAccess.ArchiveProtect = (bool)l_row["ArchiveProtect"];
            }
            ActionOnUserAccessReset?.Invoke();
        }

        public static void NewFormOpened(Form x_form)
        {
            m_OpenedForms.Add(x_form);
        }

        public static void ClosedForm(string x_strFormName)
        {
            m_OpenedForms.Remove(m_OpenedForms.Find(x_f => x_f.Name == x_strFormName));
        }

        /// <summary>
        /// Today as a MySQL date (yyyy-MM-dd).
        /// </summary>
        public static string CurrentSQLDate
        {
            get { return DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture); }
        }

        public static string CurrentDateTime
        {
            get { return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// Today, usable in a file name.
        /// </summary>
        public static string CurrentDate
        {
            get { return CurrentSQLDate; }
        }
    }

    /// <summary>Named in a "using static" of the main form; holds nothing.</summary>
    public static class Dvp { }

    /// <summary>Named in a "using static" of the main form; holds nothing.</summary>
    public static class Tips { }

    /// <summary>Named in a "using static" of the main form; holds nothing.</summary>
    public static class Forms { }
}
