using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Tools
{
    /// <summary>
    /// A condensed table (Item1) and the number of rows it was made from (Item2); it also converts
    /// to its DataTable.
    /// </summary>
    public class CondensedTable : Tuple<DataTable, int>
    {
        public CondensedTable(DataTable x_DataTable, int x_iNbRows) : base(x_DataTable, x_iNbRows) { }

        public static implicit operator DataTable(CondensedTable x_Table) { return x_Table.Item1; }
    }

    /// <summary>
    /// Operations on the DataTables of the lists and exports.
    /// </summary>
    public static class ManageDataTable
    {
        /// <summary>
        /// One single-column Table per column, keyed by the column's Index.
        /// </summary>
        public static Dictionary<int, Table> InitDictionary(Table[] x_Tables)
        {
            Dictionary<int, Table> l_dicTables = new Dictionary<int, Table>();
            foreach (Table l_table in x_Tables)
            {
                foreach (Column l_column in l_table.Columns)
                    l_dicTables.Add(l_column.Index, new Table { TableName = l_table.TableName, Columns = new Column[] { l_column } });
            }
            return l_dicTables;
        }

        public static Table[] OrderingTable(Dictionary<int, Table> x_dicTables)
        {
            return x_dicTables.OrderBy(p => p.Key).Select(p => p.Value).ToArray();
        }

        /// <summary>
        /// One row per GroupBy value (the first row of the group), with the Joined columns holding
        /// the group's values separated by ',' and the row count in CountColumn.
        /// </summary>
        public static CondensedTable CondenseList(DataTable x_DataTable, CondensedList x_Params)
        {
            DataTable l_result = x_DataTable.Clone();
            l_result.PrimaryKey = null;
            foreach (string l_strColumn in x_Params.Joined)
                l_result.Columns[l_strColumn].DataType = typeof(string);
            if (!l_result.Columns.Contains(x_Params.CountColumn))
                l_result.Columns.Add(x_Params.CountColumn, typeof(int));

            foreach (IGrouping<object, DataRow> l_group in x_DataTable.Rows.Cast<DataRow>().GroupBy(r => r[x_Params.GroupBy]))
            {
                DataRow l_row = l_result.Rows.Add(l_group.First().ItemArray);
                foreach (string l_strColumn in x_Params.Joined)
                    l_row[l_strColumn] = string.Join(",", l_group.Select(r => r[l_strColumn].ToString()));
                l_row[x_Params.CountColumn] = l_group.Count();
            }
            return new CondensedTable(l_result, x_DataTable.Rows.Count);
        }

        /// <summary>
        /// A copy where each run of consecutive references of the column is written first-last,
        /// e.g. "R3,R1,R2,C5" gives "C5,R1-R3".
        /// </summary>
        public static DataTable DashCondensed(DataTable x_DataTable, string x_strColumn)
        {
            DataTable l_result = x_DataTable.Copy();
            foreach (DataRow l_row in l_result.Rows)
            {
                // Each run is {first, last}; the references are sorted by letters then number so
                // that a run's members follow each other.
                List<string[]> l_liRuns = new List<string[]>();
                foreach (string l_strRef in l_row[x_strColumn].ToString().Split(',')
                    .OrderBy(r => Utils.GetLetterNumberPart(r)[0, 0], StringComparer.Ordinal).ThenBy(r => Utils.StringToInt(Utils.GetLetterNumberPart(r)[1, 0])))
                {
                    if (l_liRuns.Count > 0 && Follows(l_liRuns.Last()[1], l_strRef))
                        l_liRuns.Last()[1] = l_strRef;
                    else
                        l_liRuns.Add(new string[] { l_strRef, l_strRef });
                }
                l_row[x_strColumn] = string.Join(",", l_liRuns.Select(r => r[0] == r[1] ? r[0] : r[0] + "-" + r[1]));
            }
            return l_result;
        }

        /// <summary>
        /// True when x_strRef is the reference numbered one above x_strPrevious (R3 after R2).
        /// </summary>
        private static bool Follows(string x_strPrevious, string x_strRef)
        {
            string[,] l_previous = Utils.GetLetterNumberPart(x_strPrevious);
            string[,] l_ref = Utils.GetLetterNumberPart(x_strRef);
            return l_previous[0, 0] + l_previous[1, 0] == x_strPrevious && l_ref[0, 0] + l_ref[1, 0] == x_strRef
                && l_previous[1, 0] != "" && l_ref[1, 0] != "" && l_previous[0, 0] == l_ref[0, 0]
                && Utils.StringToInt(l_previous[1, 0]) + 1 == Utils.StringToInt(l_ref[1, 0]);
        }

        /// <summary>
        /// A copy where every integer or decimal column is Int64 (so that tables from different
        /// queries merge), with the same primary key.
        /// </summary>
        public static DataTable ConvertToInt64(DataTable x_DataTable)
        {
            Type[] l_types = { typeof(byte), typeof(sbyte), typeof(short), typeof(ushort), typeof(int), typeof(uint), typeof(long), typeof(ulong), typeof(decimal) };
            DataTable l_result = x_DataTable.Clone();
            foreach (DataColumn l_column in l_result.Columns)
            {
                if (l_types.Contains(l_column.DataType))
                    l_column.DataType = typeof(long);
            }
            foreach (DataRow l_row in x_DataTable.Rows)
                l_result.Rows.Add(l_row.ItemArray);
            return l_result;
        }

        /// <summary>
        /// The column's values as text.
        /// </summary>
        public static string[] DataColumn(DataTable x_DataTable, string x_strColumn)
        {
            return x_DataTable.Rows.Cast<DataRow>().Select(r => r[x_strColumn].ToString()).ToArray();
        }

        /// <summary>
        /// Removes the rows whose value in the column is one of x_strValues.
        /// </summary>
        public static DataTable RemoveRows(DataTable x_DataTable, string x_strColumn, string[] x_strValues)
        {
            foreach (DataRow l_row in x_DataTable.Rows.Cast<DataRow>().Where(r => x_strValues.Contains(r[x_strColumn].ToString())).ToList())
                x_DataTable.Rows.Remove(l_row);
            return x_DataTable;
        }

        /// <summary>
        /// Sets x_strResultColumn (added if missing) to the column minus the sum of the x_strSubtract
        /// columns; an empty cell counts as 0.
        /// </summary>
        public static DataTable ComputeSubtract(DataTable x_DataTable, string x_strColumn, string[] x_strSubtract, string x_strResultColumn)
        {
            if (!x_DataTable.Columns.Contains(x_strResultColumn))
                x_DataTable.Columns.Add(x_strResultColumn, typeof(long));
            foreach (DataRow l_row in x_DataTable.Rows)
                l_row[x_strResultColumn] = ToInt64(l_row[x_strColumn]) - x_strSubtract.Sum(c => ToInt64(l_row[c]));
            return x_DataTable;
        }

        /// <summary>
        /// Sets the column to x_iValue minus itself (e.g. a negative remaining quantity becomes the
        /// positive quantity to return).
        /// </summary>
        public static DataTable ComputeSubtract(DataTable x_DataTable, string x_strColumn, int x_iValue)
        {
            foreach (DataRow l_row in x_DataTable.Rows)
                l_row[x_strColumn] = x_iValue - ToInt64(l_row[x_strColumn]);
            return x_DataTable;
        }

        private static long ToInt64(object x_value)
        {
            return x_value == DBNull.Value ? 0 : Convert.ToInt64(x_value);
        }

        /// <summary>
        /// Fills the empty cells: 0 in number columns, "" in text columns.
        /// </summary>
        public static DataTable SetDefaultValue(DataTable x_DataTable)
        {
            foreach (DataColumn l_column in x_DataTable.Columns)
            {
                object l_default = l_column.DataType == typeof(string) ? "" : l_column.DataType.IsPrimitive || l_column.DataType == typeof(decimal) ? Convert.ChangeType(0, l_column.DataType) : null;
                if (l_default == null)
                    continue;
                foreach (DataRow l_row in x_DataTable.Rows)
                {
                    if (l_row[l_column] == DBNull.Value)
                        l_row[l_column] = l_default;
                }
            }
            return x_DataTable;
        }

        /// <summary>
        /// Runs the action; an error in it (such as a missing column) is ignored.
        /// </summary>
        public static void SafeActionColumn(Action x_Action)
        {
            try
            {
                x_Action();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs the action only if the table has the column.
        /// </summary>
        public static void SafeActionColumn(DataTable x_DataTable, string x_strColumn, Action x_Action)
        {
            if (x_DataTable.Columns.Contains(x_strColumn))
                x_Action();
        }

        /// <summary>
        /// Inserts a first column "ID" numbering the rows from 1.
        /// </summary>
        public static void AddColumnIndex(DataTable x_DataTable)
        {
            x_DataTable.Columns.Add("ID", typeof(int)).SetOrdinal(0);
            for (int i = 0; i < x_DataTable.Rows.Count; i++)
                x_DataTable.Rows[i]["ID"] = i + 1;
        }

        public static void AddEmptyColumn(DataTable x_DataTable, string x_strColumn, int x_iOrdinal)
        {
            x_DataTable.Columns.Add(x_strColumn).SetOrdinal(x_iOrdinal);
        }
    }
}
