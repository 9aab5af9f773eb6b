using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Tools
{
    /// <summary>
    /// The text style of a block of an Excel export; UnderlineTextColor is the cell background
    /// (Transparent = none).
    /// </summary>
    public class ExcelStyle
    {
        public bool Bold;
        public Color TextColor;
        public Color UnderlineTextColor;
    }

    /// <summary>
    /// The settings of an Excel export: title block, column widths, styles, page header and footer,
    /// and for a BOM export its queries.
    /// </summary>
    public class ExportExcel
    {
        public string[,] TitleText;
        public float[] WidthColumn;
        public ExcelStyle StyleTitle;
        public ExcelStyle StyleHeader;
        public ExcelStyle StyleHeaderTable;
        public string RightHeaderPDF;
        public string LeftHeaderPDF;
        public string RightFooterPDF;
        public string LeftFooterPDF;
        public ParamsSqlList BOMTable;
        public ParamsSqlList TableToExport;
        public CondensedList BOMTableCondensed;
    }

    /// <summary>
    /// Reads the first sheet of an .xls/.xlsx file and writes exports to .xls files (NPOI).
    /// </summary>
    public class ManageExcel
    {
        private IWorkbook m_Workbook;

        /// <summary>
        /// Loads the workbook; an empty (0-byte) file gives a new .xls workbook.
        /// </summary>
        public void Open(string x_strPath)
        {
            using (FileStream l_stream = new FileStream(x_strPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                m_Workbook = l_stream.Length == 0 ? new HSSFWorkbook() : WorkbookFactory.Create(l_stream);
            }
        }

        /// <summary>
        /// The first sheet as text: its first row gives the column names, each following row with
        /// a value gives a row.
        /// </summary>
        public DataTable GetAllData()
        {
            DataTable l_DataTable = new DataTable();
            ISheet l_sheet = m_Workbook.GetSheetAt(0);
            DataFormatter l_formatter = new DataFormatter();
            IRow l_header = l_sheet.GetRow(l_sheet.FirstRowNum);
            for (int i = 0; i < l_header.LastCellNum; i++)
                l_DataTable.Columns.Add(CellText(l_formatter, l_header.GetCell(i)), typeof(string));

            for (int r = l_sheet.FirstRowNum + 1; r <= l_sheet.LastRowNum; r++)
            {
                IRow l_row = l_sheet.GetRow(r);
                if (l_row == null)
                    continue;
                string[] l_strValues = new string[l_DataTable.Columns.Count];
                for (int i = 0; i < l_strValues.Length; i++)
                    l_strValues[i] = CellText(l_formatter, l_row.GetCell(i));
                if (l_strValues.Any(v => v != ""))
                    l_DataTable.Rows.Add(l_strValues);
            }
            return l_DataTable;
        }

        /// <summary>
        /// The cell as Excel shows it; a formula gives the result saved with the file.
        /// </summary>
        private static string CellText(DataFormatter x_formatter, ICell x_cell)
        {
            if (x_cell != null && x_cell.CellType == CellType.Formula)
                x_cell.SetCellType(x_cell.CachedFormulaResultType);
            return x_formatter.FormatCellValue(x_cell);
        }

        public void Close()
        {
            m_Workbook = null;
        }

        /// <summary>
        /// Writes a new sheet to x_strPath: the title block, the header row, then each table's rows
        /// (its first row in x_StyleHeaderTable), with the column widths (in characters) and the page
        /// header and footer (Excel codes such as "&amp;P" allowed).
        /// </summary>
        public void WriteDataTable(DataTable[] x_Tables, string x_strPath, float[] x_fWidths, string[,] x_strTitle, ExcelStyle x_StyleTitle,
            string[] x_strHeader, ExcelStyle x_StyleHeader, ExcelStyle x_StyleHeaderTable, bool x_bLandscape,
            string x_strRightHeader, string x_strLeftHeader, string x_strRightFooter, string x_strLeftFooter)
        {
            ISheet l_sheet = m_Workbook.CreateSheet();
            int l_iRow = 0;
            ICellStyle l_style = CreateStyle(x_StyleTitle);
            for (int i = 0; i < x_strTitle.GetLength(0); i++, l_iRow++)
            {
                for (int j = 0; j < x_strTitle.GetLength(1); j++)
                    WriteCell(l_sheet, l_iRow, j, x_strTitle[i, j], l_style);
            }

            l_style = CreateStyle(x_StyleHeader);
            for (int j = 0; j < x_strHeader.Length; j++)
                WriteCell(l_sheet, l_iRow, j, x_strHeader[j], l_style);
            l_iRow++;

            l_style = CreateStyle(x_StyleHeaderTable);
            foreach (DataTable l_table in x_Tables)
            {
                for (int i = 0; i < l_table.Rows.Count; i++, l_iRow++)
                {
                    for (int j = 0; j < l_table.Columns.Count; j++)
                        WriteCell(l_sheet, l_iRow, j, l_table.Rows[i][j], i == 0 ? l_style : null);
                }
            }

            for (int j = 0; j < x_fWidths.Length; j++)
                l_sheet.SetColumnWidth(j, (int)(x_fWidths[j] * 256));
            l_sheet.Header.Left = x_strLeftHeader;
            l_sheet.Header.Right = x_strRightHeader;
            l_sheet.Footer.Left = x_strLeftFooter;
            l_sheet.Footer.Right = x_strRightFooter;
            l_sheet.PrintSetup.Landscape = x_bLandscape;

            using (FileStream l_stream = new FileStream(x_strPath, FileMode.Create))
            {
                m_Workbook.Write(l_stream);
            }
        }

        /// <summary>
        /// Writes a number as a number and anything else as its text.
        /// </summary>
        private static void WriteCell(ISheet x_sheet, int x_iRow, int x_iColumn, object x_value, ICellStyle x_style)
        {
            ICell l_cell = (x_sheet.GetRow(x_iRow) ?? x_sheet.CreateRow(x_iRow)).CreateCell(x_iColumn);
            double l_dValue;
            if (x_value is string || x_value is bool || !double.TryParse(Convert.ToString(x_value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out l_dValue))
                l_cell.SetCellValue(Convert.ToString(x_value));
            else
                l_cell.SetCellValue(l_dValue);
            if (x_style != null)
                l_cell.CellStyle = x_style;
        }

        /// <summary>
        /// The cell style of an ExcelStyle (null for none); colours take the nearest .xls palette
        /// colour, and an empty or transparent colour is left out.
        /// </summary>
        private ICellStyle CreateStyle(ExcelStyle x_Style)
        {
            if (x_Style == null)
                return null;
            HSSFPalette l_palette = ((HSSFWorkbook)m_Workbook).GetCustomPalette();
            ICellStyle l_style = m_Workbook.CreateCellStyle();
            IFont l_font = m_Workbook.CreateFont();
            l_font.IsBold = x_Style.Bold;
            if (x_Style.TextColor.A != 0)
                l_font.Color = l_palette.FindSimilarColor(x_Style.TextColor.R, x_Style.TextColor.G, x_Style.TextColor.B).Indexed;
            l_style.SetFont(l_font);
            if (x_Style.UnderlineTextColor.A != 0)
            {
                l_style.FillForegroundColor = l_palette.FindSimilarColor(x_Style.UnderlineTextColor.R, x_Style.UnderlineTextColor.G, x_Style.UnderlineTextColor.B).Indexed;
                l_style.FillPattern = FillPattern.SolidForeground;
            }
            return l_style;
        }
    }
}
