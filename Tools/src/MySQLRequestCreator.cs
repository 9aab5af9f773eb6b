using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Tools
{
    /// <summary>
    /// Builds the SQL text of the program's requests. A condition item is "Field=Value": the value
    /// may be "!V" (not V), "a|b" (a or b), "V*" (starts with V), "VOID" (empty), ">V" (greater).
    /// A field (Column.Field, or the field of an item) is a name of the table, "Tbl.Field", raw SQL
    /// when it holds a backtick, or an expression of those with (SUM), (COUNT), (CONCAT)p1,p2,..,
    /// x(DEFAULT)v, (multiply) and (minus). Values are quoted and escaped.
    /// </summary>
    public static class MySQLRequestCreator
    {
        /// <summary>
        /// One condition item on the table: `Table`.`Field`='Value' and its variants.
        /// </summary>
        public static string CreateCondition(string x_strTable, string x_strField, string x_strValue)
        {
            string l_strField = Field(x_strTable, x_strField);
            bool l_bNot = x_strValue.StartsWith("!");
            string[] l_alternatives = (l_bNot ? x_strValue.Substring(1) : x_strValue).Split('|').Select(v =>
            {
                if (v == "VOID")
                    return l_bNot ? $"({l_strField} IS NOT NULL AND {l_strField}<>'')" : $"({l_strField} IS NULL OR {l_strField}='')";
                string l_strOp = l_bNot ? "<>" : "=";
                if (v.StartsWith(">"))
                {
                    l_strOp = ">";
                    v = v.Substring(1);
                }
                else if (v.EndsWith("*"))
                {
                    l_strOp = l_bNot ? " NOT LIKE " : " LIKE ";
                    v = v.TrimEnd('*') + "%";
                }
                return l_bNot ? $"({l_strField}{l_strOp}{Quote(v)} OR {l_strField} IS NULL)" : l_strField + l_strOp + Quote(v);
            }).ToArray();
            return l_alternatives.Length == 1 ? l_alternatives[0] : "(" + string.Join(l_bNot ? " AND " : " OR ", l_alternatives) + ")";
        }

        /// <summary>
        /// "Field=Value" items on one table, AND-ed.
        /// </summary>
        public static string CreateCondition(string x_strTable, string[] x_fieldValues)
        {
            return CreateCondition(x_fieldValues.Select(fv => new Condition { Table = x_strTable, Restriction = fv }).ToArray(), true);
        }

        /// <summary>
        /// The conditions, each on its own table, AND-ed (or OR-ed); "" when there is none.
        /// </summary>
        public static string CreateCondition(Condition[] x_conds, bool x_bAnd)
        {
            return string.Join(x_bAnd ? " AND " : " OR ", x_conds.Select(c => CreateCondition(c)));
        }

        public static string CreateCondition(Condition x_cond)
        {
            int l_iEqual = x_cond.Restriction.IndexOf('=');
            return CreateCondition(x_cond.Table, x_cond.Restriction.Substring(0, l_iEqual), x_cond.Restriction.Substring(l_iEqual + 1));
        }

        public static string CreateCondition(Condition x_c1, Condition x_c2, Condition x_c3, Condition x_c4, Condition x_c5, bool x_bAnd)
        {
            return CreateCondition(new Condition[] { x_c1, x_c2, x_c3, x_c4, x_c5 }, x_bAnd);
        }

        public static string SelectInTable(string x_strTable, string[] x_fields, string x_strCond)
        {
            return $"SELECT {string.Join(",", x_fields.Select(f => "`" + f + "`"))} FROM `{x_strTable}` WHERE {x_strCond}";
        }

        public static string SelectAllInTable(string x_strTable, string x_strCond = null)
        {
            return $"SELECT * FROM `{x_strTable}`" + (string.IsNullOrEmpty(x_strCond) ? "" : " WHERE " + x_strCond);
        }

        /// <summary>
        /// The list query: columns in Index order, FROM the first table, a LEFT JOIN per
        /// association, always one WHERE (WHERE 1 without conditions), GROUP BY, HAVING, ORDER BY.
        /// </summary>
        public static string SelectInMultitable(ParamsSqlList x_params)
        {
            string l_strReq = SelectInMultitable(x_params.Tables, x_params.Associations, x_params.Conditions ?? new Condition[0]);
            if (x_params.GroupBys != null && x_params.GroupBys.Length > 0)
                l_strReq += " GROUP BY " + string.Join(", ", x_params.GroupBys.Select(g => $"`{g.TableName}`.`{g.Field}`"));
            if (x_params.Havings != null && x_params.Havings.Length > 0)
                l_strReq += " HAVING " + CreateCondition(x_params.Havings, true);
            if (x_params.OrderBys != null && x_params.OrderBys.Length > 0)
                l_strReq += " ORDER BY " + string.Join(" , ", x_params.OrderBys.Select(o => $"`{o.TableName}`.`{o.Field}` " + (o.Desc ? "DESC" : "ASC")));
            return l_strReq;
        }

        public static string SelectInMultitable(Table[] x_tables, Association[] x_assocs, Condition[] x_conds)
        {
            return SelectInMultitable(x_tables, x_assocs, CreateCondition(x_conds, true));
        }

        public static string SelectInMultitable(Table[] x_tables, Association[] x_assocs, string x_strCond)
        {
            string l_strColumns = string.Join(", ", x_tables.SelectMany(t => t.Columns.Select(c => new { c.Index, Sql = Field(t.TableName, c.Field) + (c.Alias == null ? "" : $" AS `{c.Alias}`") }))
                .OrderBy(c => c.Index).Select(c => c.Sql));
            string l_strJoins = string.Concat((x_assocs ?? new Association[0]).Select(a =>
                $" LEFT JOIN `{a.Alias ?? a.TableName2}`" + (a.Alias == null ? "" : $" `{a.TableName2}`") + $" ON `{a.TableName1}`.`{a.Field1}`=`{a.TableName2}`.`{a.Field2}`"));
            return $"SELECT {l_strColumns} FROM `{x_tables[0].TableName}`{l_strJoins} WHERE " + (string.IsNullOrEmpty(x_strCond) ? "1" : x_strCond);
        }

        /// <summary>
        /// INSERT of one row from "Field=Value" items; the value NULL is SQL NULL, any other is text.
        /// </summary>
        public static string InsertInTable(string x_strTable, string[] x_fieldValues)
        {
            return $"INSERT INTO `{x_strTable}` ({string.Join(",", x_fieldValues.Select(fv => "`" + fv.Split(new[] { '=' }, 2)[0] + "`"))}) " +
                $"VALUES ({string.Join(",", x_fieldValues.Select(fv => Value(fv.Split(new[] { '=' }, 2)[1])))})";
        }

        /// <summary>
        /// INSERT of every row of the table in one request, the columns named as the DataColumns.
        /// </summary>
        public static string InsertInTable(string x_strTable, DataTable x_dt)
        {
            return $"INSERT INTO `{x_strTable}` ({string.Join(",", x_dt.Columns.Cast<DataColumn>().Select(c => "`" + c.ColumnName + "`"))}) VALUES " +
                string.Join(",", x_dt.Rows.Cast<DataRow>().Select(r => "(" + string.Join(",", r.ItemArray.Select(v =>
                    v is DBNull ? "NULL" : v is bool ? ((bool)v ? "1" : "0") : v is DateTime ? Quote(((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss")) : Quote(Convert.ToString(v, CultureInfo.InvariantCulture)))) + ")"));
        }

        public static string UpdateTable(string x_strTable, string[] x_fieldValues, string x_strCond)
        {
            return $"UPDATE `{x_strTable}` SET {string.Join(",", x_fieldValues.Select(fv => "`" + fv.Split(new[] { '=' }, 2)[0] + "`=" + Value(fv.Split(new[] { '=' }, 2)[1])))} WHERE {x_strCond}";
        }

        public static string DeleteTableRowFromFieldValue(string x_strTable, string x_strFieldValue)
        {
            return DeleteTableRowFromCond(x_strTable, CreateCondition(new Condition { Table = x_strTable, Restriction = x_strFieldValue }));
        }

        public static string DeleteTableRowFromCond(string x_strTable, string x_strCond)
        {
            return $"DELETE FROM `{x_strTable}` WHERE {x_strCond}";
        }

        public static string DeleteFromTable(string x_strTable, string x_strCond)
        {
            return DeleteTableRowFromCond(x_strTable, x_strCond);
        }

        public static string GetInfoPrimaryKey(string x_strTable)
        {
            return $"SHOW KEYS FROM `{x_strTable}` WHERE Key_name='PRIMARY'";
        }

        public static string GetRows(string x_strTable, string x_strCond)
        {
            return $"SELECT COUNT(*) FROM `{x_strTable}` WHERE {x_strCond}";
        }

        /// <summary>
        /// A field of the table in SQL (expression language in the class summary).
        /// </summary>
        private static string Field(string x_strTable, string x_strField)
        {
            string[] l_parts = Regex.Split(x_strField, @"\((multiply|minus)\)");
            if (l_parts.Length > 1)
                return string.Concat(l_parts.Select((p, i) => i % 2 == 1 ? (p == "multiply" ? "*" : "-") : Field(x_strTable, p)));
            Match l_func = Regex.Match(x_strField, @"^\((SUM|COUNT|CONCAT)\)(.*)$");
            if (l_func.Success)
                return l_func.Groups[1].Value + "(" + (l_func.Groups[1].Value != "CONCAT" ? Field(x_strTable, l_func.Groups[2].Value)
                    : string.Join(",", l_func.Groups[2].Value.Split(',').Select(p => p.Any(char.IsLetterOrDigit) ? Field(x_strTable, p.Trim()) : Quote(p)))) + ")";
            int l_iDefault = x_strField.IndexOf("(DEFAULT)");
            if (l_iDefault >= 0)
                return $"IFNULL({Field(x_strTable, x_strField.Substring(0, l_iDefault))},{x_strField.Substring(l_iDefault + 9)})";
            if (x_strField.Contains("`"))
                return x_strField;
            Match l_tblField = Regex.Match(x_strField, @"^([^ .]+)\.(.+)$");
            if (l_tblField.Success)
                return $"`{l_tblField.Groups[1].Value}`.`{l_tblField.Groups[2].Value}`";
            return (string.IsNullOrEmpty(x_strTable) ? "" : $"`{x_strTable}`.") + $"`{x_strField}`";
        }

        /// <summary>
        /// An assignment value: NULL stays SQL NULL, any other is quoted text.
        /// </summary>
        private static string Value(string x_strValue)
        {
            return x_strValue == "NULL" ? "NULL" : Quote(x_strValue);
        }

        private static string Quote(string x_strValue)
        {
            return "'" + x_strValue.Replace("\\", "\\\\").Replace("'", "''") + "'";
        }
    }
}
