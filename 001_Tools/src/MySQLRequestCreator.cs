using System;
using System.Data;

namespace Tools
{
    /// <summary>
    /// Builds the SQL text of the program's requests from tables, fields and "Field=Value" items.
    /// </summary>
    public static class MySQLRequestCreator
    {
        public static string CreateCondition(string x_strTable, string x_strField, string x_strValue) { throw new NotImplementedException(); }
        public static string CreateCondition(string x_strTable, string[] x_fieldValues) { throw new NotImplementedException(); }
        public static string CreateCondition(Condition[] x_conds, bool x_bAnd) { throw new NotImplementedException(); }
        public static string CreateCondition(Condition x_cond) { throw new NotImplementedException(); }
        public static string CreateCondition(Condition x_c1, Condition x_c2, Condition x_c3, Condition x_c4, Condition x_c5, bool x_bAnd) { throw new NotImplementedException(); }
        public static string SelectInTable(string x_strTable, string[] x_fields, string x_strCond) { throw new NotImplementedException(); }
        public static string SelectAllInTable(string x_strTable, string x_strCond = null) { throw new NotImplementedException(); }
        public static string SelectInMultitable(ParamsSqlList x_params) { throw new NotImplementedException(); }
        public static string SelectInMultitable(Table[] x_tables, Association[] x_assocs, Condition[] x_conds) { throw new NotImplementedException(); }
        public static string SelectInMultitable(Table[] x_tables, Association[] x_assocs, string x_strCond) { throw new NotImplementedException(); }
        public static string InsertInTable(string x_strTable, string[] x_fieldValues) { throw new NotImplementedException(); }
        public static string InsertInTable(string x_strTable, DataTable x_dt) { throw new NotImplementedException(); }
        public static string UpdateTable(string x_strTable, string[] x_fieldValues, string x_strCond) { throw new NotImplementedException(); }
        public static string DeleteTableRowFromFieldValue(string x_strTable, string x_strFieldValue) { throw new NotImplementedException(); }
        public static string DeleteTableRowFromCond(string x_strTable, string x_strCond) { throw new NotImplementedException(); }
        public static string DeleteFromTable(string x_strTable, string x_strCond) { throw new NotImplementedException(); }
        public static string GetInfoPrimaryKey(string x_strTable) { throw new NotImplementedException(); }
        public static string GetRows(string x_strTable, string x_strCond) { throw new NotImplementedException(); }
    }
}
