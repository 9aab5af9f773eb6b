using System;
using System.Collections.Generic;
using System.Drawing;

namespace Tools
{
    /// <summary>
    /// One "Field=Value" restriction on a table (see MySQLRequestCreator.CreateCondition).
    /// </summary>
    public class Condition
    {
        public string Table;
        public string Restriction;
    }

    /// <summary>
    /// A table of a list query and the columns shown from it.
    /// </summary>
    public class Table
    {
        public string TableName;
        public Column[] Columns;
    }

    /// <summary>
    /// A shown column: Field is a column name or an expression, Index the display order over all
    /// tables, Width the list width (-1 = hidden).
    /// </summary>
    public class Column
    {
        public string Field;
        public string Alias;
        public int Index;
        public int Width;
    }

    /// <summary>
    /// A LEFT JOIN of TableName2 on TableName1.Field1 = TableName2.Field2; when Alias is set it is
    /// the real table and TableName2 the SQL alias.
    /// </summary>
    public class Association
    {
        public string TableName1;
        public string Field1;
        public string TableName2;
        public string Field2;
        public string Alias;
    }

    public class TableField
    {
        public string TableName;
        public string Field;
    }

    public class OrderBy
    {
        public string TableName;
        public string Field;
        public bool Desc;
    }

    /// <summary>
    /// The query behind a list (MySQLRequestCreator.SelectInMultitable).
    /// </summary>
    public class ParamsSqlList
    {
        public Table[] Tables;
        public Association[] Associations;
        public Condition[] Conditions;
        public Condition[] Havings;
        public TableField[] GroupBys;
        public OrderBy[] OrderBys;
    }

    /// <summary>
    /// The header strip of a smart list: "TextToDisplay Total Desc".
    /// </summary>
    public class ParamsSmartSqlList
    {
        public int HeaderHeight;
        public int SpaceBetweenLabel;
        public string TextToDisplay;
    }

    public class SqlListParameters
    {
        public ParamsSqlList SqlList;
        public ParamsSmartSqlList SmartSqlList;
    }

    /// <summary>
    /// The layout of a filter's text boxes.
    /// </summary>
    public class ParamsFilter
    {
        public int NbTextBox;
        public int NbColumn;
        public int HorizontalPaddingLeft;
        public int HorizontalSpace;
        public int VerticalSpace;
        public int[] WidthColumn;
    }

    /// <summary>
    /// One box of a filter or of a record form: the table and field it stands for, its label.
    /// </summary>
    public class ParamsTextBox
    {
        public enum InputType
        {
            TextBox,
            ComboBox,
            CheckBox,
        }

        public string TableName;
        public string Field;
        public string Description;
        public InputType Type;
        public bool[] Enabled;
    }

    /// <summary>
    /// A filter (or a record form): its layout and its boxes.
    /// </summary>
    public class FilterParameters
    {
        public ParamsFilter Filter;
        public IEnumerable<ParamsTextBox> TextBox;
    }

    /// <summary>
    /// How a BOM is condensed: the rows grouped by GroupBy, the Joined columns' values listed
    /// together, the row count put in CountColumn.
    /// </summary>
    public class CondensedList
    {
        public string GroupBy = "Part Number";
        public string[] Joined = new string[] { "Part Reference" };
        public string CountColumn = "PN Qty";
    }

    /// <summary>
    /// The mouse and selection actions of a list; each may be null.
    /// </summary>
    public class ActionSQlList
    {
        public Action m_ActDClickSqlList;
        public Action m_ActDClickControlSqlList;
        public Action m_ActDClickShiftSqlList;
        public Action m_ActDataBinded;
        public Action m_ActSelectedIndexChanged;
    }

    /// <summary>
    /// One button of a CreateButtonArea, placed at m_iIndex.
    /// </summary>
    public class STParamsButton
    {
        public Action m_ActButton;
        public bool m_bEnable;
        public int m_iIndex;
        public string m_strBtnText;
        public string m_strToolTipText;
        public Image m_icon;
        public int m_relWidth;
        public bool m_bHide;
    }

    /// <summary>
    /// The rules of a BOM import (ManageBOM.ImportBOM).
    /// </summary>
    public class ImportBomParameters
    {
        public string[] CheckValues;
        public string[] CountValues;
        public IEnumerable<CheckInfoPN> CheckInfoPN;
    }

    /// <summary>
    /// A BOM column checked against a part number column, and the error a mismatch gives.
    /// </summary>
    public class CheckInfoPN
    {
        public string BOMFieldName;
        public string PNFieldName;
        public ErrorType TErrorBOM;
    }

    public enum ErrorType
    {
        NoError,
        Warning,
        Error,
        Critical,
        PartialImport,
    }
}
