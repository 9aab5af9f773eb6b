namespace Tools
{
    /// <summary>
    /// The workflow log of part numbers and manufacturer parts (table WorkflowLog), written as the
    /// current user on the database of Global.ResetUserAccess.
    /// </summary>
    public static class ManageWorkflow
    {
        public enum Type { PN, MPN }

        /// <summary>
        /// Logs that the item got that status (1 New, 2 Qualification, 3 Rejected, 4 Implemented,
        /// 5 deleted) now.
        /// </summary>
        public static void LogAppend(Type x_type, string x_strItem, int x_iStatus, string x_strComment = null)
        {
            Global.m_DataBase.SendInsertRequest("INSERT INTO `WorkflowLog` (`Type`, `Item`, `Status`, `User`, `Date`, `Comment`) VALUES (@p0, @p1, @p2, @p3, NOW(), @p4)",
                ManageDataBase.Access.Insert, x_type.ToString(), x_strItem, x_iStatus, Global.UserAccess.Username, x_strComment);
        }
    }
}
