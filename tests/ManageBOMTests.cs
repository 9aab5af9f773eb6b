/*
 * Tests the BOM export and the DataTable helpers it relies on. The export tests seed a database
 * with a three-part BOM and build export settings. They condense the BOM and have ManageBOM split
 * it into one table per Part Number. The file test writes those tables with ManageExcel and reads
 * them back both through ManageExcel and directly through NPOI. The remaining tests feed
 * hand-built DataTables to ManageDataTable's condense, dash, Int64 and subtract helpers and check
 * the rows they return.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using NPOI.SS.UserModel;
using Tools;
using Xunit;

/// <summary>
/// The BOM export of ManageBOM (its tables and its .xls files) and the DataTable rules the lists
/// and exports rest on.
/// </summary>
public class ManageBOMTests
{
    private const string PCB = "JALVEVIK123_01_01A";

    /// <summary>
    /// A database with a PCBA whose BOM has P1 on R1-R3 (two MPNs), P2 on C1 (one MPN) and P3 on
    /// U1 (none).
    /// </summary>
    private static ManageDataBase NewBOM()
    {
        ManageDataBase l_db = Support.NewDataBase("bom");
        l_db.SendRequest("INSERT INTO `PCBAssembly` (`PCB`,`Description`) VALUES (@p0,'Test board')", ManageDataBase.Access.Write, PCB);
        l_db.SendRequest("INSERT INTO `PartNumber` (`Part Number`,`Value`) VALUES ('P1','10k'),('P2','100nF'),('P3','IC')", ManageDataBase.Access.Write);
        // These IDs are the keys that PartNumberAssembly refers to below: P1 links to 1 and 2, P2
        // to 3.
        l_db.SendRequest("INSERT INTO `MfrPartNumber` (`ID`,`Mfr Item No`) VALUES (1,'RC0402-10K'),(2,'ERJ-2RKF1002'),(3,'GRM155')", ManageDataBase.Access.Write);
        // P3 gets no row here, so its group in the export has its BOM line and no MPN lines.
        l_db.SendRequest("INSERT INTO `PartNumberAssembly` (`Part Number`,`Mfr Part Number ID`) VALUES ('P1',1),('P1',2),('P2',3)", ManageDataBase.Access.Write);
        // The tests expect R1,R2,R3 in this order, which rests on the export sorting these rows by
        // BOM ID.
        l_db.SendRequest("INSERT INTO `BOM` (`PCB`,`Part Number`,`Part Reference`,`Value`) VALUES "
            + "(@p0,'P1','R1','10k'),(@p0,'P1','R2','10k'),(@p0,'P1','R3','10k'),(@p0,'P2','C1','100nF'),(@p0,'P3','U1','IC')", ManageDataBase.Access.Write, PCB);
        return l_db;
    }

    /// <summary>
    /// Export settings as Parameters.Json gives them: the BOM columns of the PCB, then the MPNs of
    /// each Part Number.
    /// </summary>
    private static ExportExcel NewExportParams()
    {
        // Each column Index places the field in the sheet after the ID column, which gives ID,
        // Part Number, Part Reference, Value, Mfr Item No. WidthColumn[2] = 30 is the width
        // checked in the file test. $CurrentPN is filled with each Part Number when its MPN rows
        // are queried.
        return new ExportExcel
        {
            TitleText = new string[,] { { "BOM of", "Test board", "", "", "" } },
            WidthColumn = new float[] { 5, 15, 30, 10, 20 },
            StyleTitle = new ExcelStyle { Bold = true },
            StyleHeader = new ExcelStyle { Bold = true, TextColor = Color.White, UnderlineTextColor = Color.DarkGreen },
            StyleHeaderTable = new ExcelStyle { Bold = true, UnderlineTextColor = Color.Transparent },
            RightHeaderPDF = "$CurrentPCB",
            LeftHeaderPDF = "BOM",
            RightFooterPDF = "&P/&N",
            LeftFooterPDF = "Lab",
            BOMTable = new ParamsSqlList
            {
                Tables = new Table[] { new Table { TableName = "BOM", Columns = new Column[] {
                    new Column { Field = "Part Number", Index = 1 }, new Column { Field = "Part Reference", Index = 2 }, new Column { Field = "Value", Index = 3 } } } },
                Conditions = new Condition[] { new Condition { Table = "BOM", Restriction = "PCB=$CurrentPCB" } },
                OrderBys = new OrderBy[] { new OrderBy { TableName = "BOM", Field = "BOM ID" } },
            },
            TableToExport = new ParamsSqlList
            {
                Tables = new Table[] { new Table { TableName = "MfrPartNumber", Columns = new Column[] { new Column { Field = "Mfr Item No", Index = 4 } } } },
                Associations = new Association[] { new Association { TableName1 = "MfrPartNumber", Field1 = "ID", TableName2 = "PartNumberAssembly", Field2 = "Mfr Part Number ID" } },
                Conditions = new Condition[] { new Condition { Table = "PartNumberAssembly", Restriction = "Part Number=$CurrentPN" } },
            },
            BOMTableCondensed = new CondensedList(),
        };
    }

    /// <summary>
    /// The condensed BOM of the PCB, as MainActionPCBADetails.ExportBom builds it.
    /// </summary>
    private static DataTable CondensedBOM(ManageDataBase x_db, ExportExcel x_Params)
    {
        // The PCB is put into the generated SQL by plain text replacement before the request is
        // sent.
        DataTable l_bom = x_db.SendRequest(MySQLRequestCreator.SelectInMultitable(x_Params.BOMTable).Replace("$CurrentPCB", PCB));
        // Item1 is the condensed table; Item2, the count checked in the condense test, is dropped
        // here.
        return ManageDataTable.CondenseList(l_bom, x_Params.BOMTableCondensed).Item1;
    }

    private static string Cells(DataRow x_row)
    {
        // string.Join turns DBNull into an empty string, so a blank cell shows as nothing between
        // the bars, e.g. the trailing empty Mfr Item No in "1|P1|R1,R2,R3|10k|".
        return string.Join("|", x_row.ItemArray);
    }

    [Fact]
    public void CreateDataTableExcel_GivesEachPartItsBOMLineThenItsMPNs()
    {
        ManageDataBase l_db = NewBOM();
        ExportExcel l_Params = NewExportParams();

        DataTable[] l_tables = new ManageBOM(l_db).CreateDataTableExcel(CondensedBOM(l_db, l_Params), l_Params, PCB);

        // One table per Part Number: P1, P2 and P3.
        Assert.Equal(3, l_tables.Length);
        Assert.Equal(new[] { "ID", "Part Number", "Part Reference", "Value", "Mfr Item No" }, l_tables[0].Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        // The ID keeps counting across groups (1 to 6 over the three tables). MPN rows leave the
        // BOM columns empty and fill only Mfr Item No.
        Assert.Equal(new[] { "1|P1|R1,R2,R3|10k|", "2||||RC0402-10K", "3||||ERJ-2RKF1002" }, l_tables[0].Rows.Cast<DataRow>().Select(Cells));
        Assert.Equal(new[] { "4|P2|C1|100nF|", "5||||GRM155" }, l_tables[1].Rows.Cast<DataRow>().Select(Cells));
        // P3 has no linked MPN, so its table holds only its BOM line.
        Assert.Equal(new[] { "6|P3|U1|IC|" }, l_tables[2].Rows.Cast<DataRow>().Select(Cells));
    }

    /// <summary>
    /// The steps of ManageBOM.ExportBOM past its save dialog (which Mono cancels when the test
    /// closes it): a 0-byte .xls, Open, WriteDataTable of the CreateDataTableExcel tables, then the
    /// file read back.
    /// </summary>
    [Fact]
    public void ExportedBOM_ReadsBackFromTheXlsFile()
    {
        ManageDataBase l_db = NewBOM();
        ExportExcel l_Params = NewExportParams();
        DataTable[] l_tables = new ManageBOM(l_db).CreateDataTableExcel(CondensedBOM(l_db, l_Params), l_Params, PCB);
        string l_strFile = Path.Combine(Path.GetTempPath(), PCB + "_C70.xls");
        // Close releases the handle so that ManageExcel can open the 0-byte file.
        File.Create(l_strFile).Close();
        ManageExcel l_Excel = new ManageExcel();
        l_Excel.Open(l_strFile);
        // The header row is taken from the column names of the first table. $CurrentPCB is
        // replaced in the right PDF header, which is checked on the sheet further down.
        l_Excel.WriteDataTable(l_tables, l_strFile, l_Params.WidthColumn, l_Params.TitleText, l_Params.StyleTitle,
            l_tables[0].Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray(), l_Params.StyleHeader, l_Params.StyleHeaderTable, true,
            l_Params.RightHeaderPDF.Replace("$CurrentPCB", PCB), l_Params.LeftHeaderPDF, l_Params.RightFooterPDF, l_Params.LeftFooterPDF);
        // The workbook is closed so that the reopen below reads what was saved.
        l_Excel.Close();

        l_Excel.Open(l_strFile);
        DataTable l_data = l_Excel.GetAllData();
        l_Excel.Close();
        // The title row comes first (so it names the columns), then the header and the lines.
        Assert.Equal("BOM of|Test board", string.Join("|", l_data.Columns.Cast<DataColumn>().Take(2).Select(c => c.ColumnName)));
        Assert.All(l_data.Columns.Cast<DataColumn>(), c => Assert.Equal(typeof(string), c.DataType));
        // 7 rows = the header row plus 6 lines (3 + 2 + 1); the title row is consumed as the
        // column names.
        Assert.Equal(7, l_data.Rows.Count);
        Assert.Equal("ID|Part Number|Part Reference|Value|Mfr Item No", Cells(l_data.Rows[0]));
        Assert.Equal("1|P1|R1,R2,R3|10k|", Cells(l_data.Rows[1]));
        Assert.Equal("6|P3|U1|IC|", Cells(l_data.Rows[6]));

        using (FileStream l_stream = File.OpenRead(l_strFile))
        {
            // NPOI reads the same file directly, to check page setup and styles that GetAllData
            // does not return.
            ISheet l_sheet = WorkbookFactory.Create(l_stream).GetSheetAt(0);
            Assert.Equal(PCB, l_sheet.Header.Right);
            Assert.Equal("&P/&N", l_sheet.Footer.Right);
            // NPOI column widths are in 1/256 of a character, so WidthColumn[2] = 30 becomes 7680.
            Assert.Equal(30 * 256, l_sheet.GetColumnWidth(2));
            // Row 0 holds the title and row 1 the header.
            ICellStyle l_header = l_sheet.GetRow(1).GetCell(0).CellStyle;
            Assert.Equal(FillPattern.SolidForeground, l_header.FillPattern);
            Assert.True(l_header.GetFont(l_sheet.Workbook).IsBold);
            // The group's first line is bold, its MPN lines are not.
            Assert.True(l_sheet.GetRow(2).GetCell(1).CellStyle.GetFont(l_sheet.Workbook).IsBold);
            Assert.False(l_sheet.GetRow(3).GetCell(1).CellStyle.GetFont(l_sheet.Workbook).IsBold);
        }
    }

    /// <summary>
    /// Columns are added without a type, so they are string columns, and each row array fills them
    /// by position.
    /// </summary>
    private static DataTable NewTable(string[] x_strColumns, params object[][] x_rows)
    {
        DataTable l_table = new DataTable();
        foreach (string l_strColumn in x_strColumns)
            l_table.Columns.Add(l_strColumn);
        foreach (object[] l_row in x_rows)
            l_table.Rows.Add(l_row);
        return l_table;
    }

    [Fact]
    public void CondenseList_GroupsByPartNumberAndCountsTheReferences()
    {
        // P1's rows are not contiguous and R3 comes first, to show that grouping does not depend
        // on order.
        DataTable l_bom = NewTable(new[] { "Part Number", "Part Reference", "Value" },
            new object[] { "P1", "R3", "10k" }, new object[] { "P2", "C1", "1n" }, new object[] { "P1", "R1", "10k" }, new object[] { "P1", "R2", "10k" });

        CondensedTable l_condensed = ManageDataTable.CondenseList(l_bom, new CondensedList());
        DataTable l_dashed = ManageDataTable.DashCondensed(l_condensed, "Part Reference");

        // Item2 is 4, the number of input rows.
        Assert.Equal(4, l_condensed.Item2);
        // Groups keep first-appearance order (P1, then P2), references keep their input order
        // (R3,R1,R2) and a count column is appended (3 for P1).
        Assert.Equal(new[] { "P1|R3,R1,R2|10k|3", "P2|C1|1n|1" }, ((DataTable)l_condensed).Rows.Cast<DataRow>().Select(Cells));
        // DashCondensed sorts the references and joins the run R1,R2,R3 into R1-R3.
        Assert.Equal(new[] { "R1-R3", "C1" }, ManageDataTable.DataColumn(l_dashed, "Part Reference"));
    }

    [Theory]
    [InlineData("R1,R2,R3", "R1-R3")]
    [InlineData("R5,R1,R2,R4", "R1-R2,R4-R5")]
    [InlineData("J10,J2,J1,C3", "C3,J1-J2,J10")]
    [InlineData("R1,R1,TP,X1A,R2", "R1,R1-R2,TP,X1A")]
    [InlineData("", "")]
    public void DashCondensed_JoinsOnlyConsecutiveReferences(string x_strReferences, string x_strExpected)
    {
        DataTable l_table = NewTable(new[] { "Part Reference" }, new object[] { x_strReferences });

        Assert.Equal(x_strExpected, ManageDataTable.DashCondensed(l_table, "Part Reference").Rows[0][0]);
        // The input cell is unchanged, so DashCondensed writes its result into a separate table.
        Assert.Equal(x_strReferences, l_table.Rows[0][0]);
    }

    [Fact]
    public void ConvertToInt64_KeepsThePrimaryKeySoThatTablesMerge()
    {
        DataTable l_required = new DataTable();
        l_required.Columns.Add("Part Number");
        l_required.Columns.Add("Required Qty", typeof(decimal));
        l_required.Rows.Add("P1", 10m);
        l_required.Rows.Add("P2", 4m);
        // The primary key is what lets Merge match P1 in both tables instead of appending a second
        // P1 row.
        l_required.PrimaryKey = new[] { l_required.Columns["Part Number"] };
        DataTable l_sent = new DataTable();
        l_sent.Columns.Add("Part Number");
        l_sent.Columns.Add("In prep/Sent Qty", typeof(int));
        l_sent.Rows.Add("P1", 3);
        l_sent.PrimaryKey = new[] { l_sent.Columns["Part Number"] };

        DataTable l_result = ManageDataTable.ConvertToInt64(l_required);
        // Merge adds the In prep/Sent Qty column and fills it for P1 by key.
        l_result.Merge(ManageDataTable.ConvertToInt64(l_sent));

        Assert.Equal("Part Number", l_result.PrimaryKey.Single().ColumnName);
        Assert.Equal(typeof(long), l_result.Columns["Required Qty"].DataType);
        // P2 has no sent row, so its In prep/Sent Qty is DBNull and prints as empty.
        Assert.Equal(new[] { "P1|10|3", "P2|4|" }, l_result.Rows.Cast<DataRow>().Select(Cells));
    }

    [Fact]
    public void ComputeSubtract_GivesRemainingThenQuantityToReturn()
    {
        DataTable l_table = new DataTable();
        l_table.Columns.Add("Required Qty", typeof(long));
        l_table.Columns.Add("In prep/Sent Qty", typeof(long));
        l_table.Columns.Add("Returned Qty", typeof(long));
        l_table.Rows.Add(10L, 3L, 1L);
        // DBNull counts as 0 in the subtraction: 4 - 0 - 0 = 4.
        l_table.Rows.Add(4L, DBNull.Value, DBNull.Value);
        // 2 - 5 - 0 = -3: a negative result is not clamped.
        l_table.Rows.Add(2L, 5L, 0L);

        ManageDataTable.ComputeSubtract(l_table, "Required Qty", new[] { "In prep/Sent Qty", "Returned Qty" }, "Remaining Qty to prepare");
        // DataColumn returns the values as strings, so they are parsed back to long for the
        // comparison.
        Assert.Equal(new object[] { 6L, 4L, -3L }, ManageDataTable.DataColumn(l_table, "Remaining Qty to prepare").Select(long.Parse).Cast<object>());

        // With 0 as the first operand the column is negated in place: 6 becomes -6 and -3 becomes
        // 3, so a positive value is a quantity to return.
        ManageDataTable.ComputeSubtract(l_table, "Remaining Qty to prepare", 0);
        Assert.Equal(new[] { "-6", "-4", "3" }, ManageDataTable.DataColumn(l_table, "Remaining Qty to prepare"));
    }
}
