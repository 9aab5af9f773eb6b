/*
 * Runs the SQL built by MySQLRequestCreator against a real database through ManageDataBase, then
 * checks the stored values and the rows that come back. Each test seeds rows, either through the
 * creator's INSERT helpers or with raw SQL, and then checks selections, updates, deletions, joins
 * and typed round trips. The tests rely on the tables starting empty: several read Rows[0] or
 * expect an empty result after deleting the rows they added.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Tools;
using Xunit;

/// <summary>
/// The SQL built by MySQLRequestCreator, run on a real database, and the ManageDataBase
/// behaviour its callers rely on.
/// </summary>
public class MySQLRequestCreatorTests
{
    /// <summary>
    /// xUnit builds one instance per test, so each test gets its own database from
    /// Support.NewDataBase.
    /// </summary>
    private readonly ManageDataBase m_db = Support.NewDataBase("sql");

    /// <summary>
    /// Returns the Part Number of each row matching a raw WHERE condition, sorted so that
    /// assertions do not depend on row order; the tests pass "1" to match every row.
    /// </summary>
    private string[] PartNumbers(string x_strCond)
    {
        return m_db.SendRequest(MySQLRequestCreator.SelectInTable("PartNumber", new[] { "Part Number" }, x_strCond))
            .Rows.Cast<DataRow>().Select(r => (string)r["Part Number"]).OrderBy(s => s).ToArray();
    }

    private void AddPartNumber(string x_strPN, string x_strValue, string x_strSchematic, string x_strCase)
    {
        // Assignments are "Field=value" strings; the case goes into both Case and PCB_Footprint,
        // and ECAD Status starts at 2 so the later status update can be told apart.
        m_db.SendRequest(MySQLRequestCreator.InsertInTable("PartNumber", new[] { "Part Number=" + x_strPN, "Value=" + x_strValue,
            "Schematic Part=" + x_strSchematic, "Case=" + x_strCase, "PCB_Footprint=" + x_strCase, "ECAD Status=2" }), ManageDataBase.Access.Write);
    }

    [Fact]
    public void AssignmentsKeepTheirTextAndNullAndDeleteRemovesTheRow()
    {
        // NULL is SQL NULL; '|', '=', a quote and a trailing backslash are stored as written.
        AddPartNumber("A1", "it's a=b|c", "L:\\CAPTURE_LIB\\", "NULL");
        DataRow l_row = m_db.SendRequest(MySQLRequestCreator.SelectAllInTable("PartNumber", MySQLRequestCreator.CreateCondition("PartNumber", "Part Number", "A1"))).Rows[0];
        Assert.Equal("it's a=b|c", l_row["Value"]);
        Assert.Equal("L:\\CAPTURE_LIB\\", l_row["Schematic Part"]);
        // The text "NULL" becomes a database NULL, unlike the empty strings given for A2.
        Assert.Equal(DBNull.Value, l_row["Case"]);

        // "Value=NULL" clears the field, and a value holding a quote and a trailing backslash must
        // survive as written.
        m_db.SendRequest(MySQLRequestCreator.UpdateTable("PartNumber", new[] { "Value=NULL", "Case=0'402\\" },
            MySQLRequestCreator.CreateCondition("PartNumber", "Part Number", "A1")), ManageDataBase.Access.Read);
        // Only A1 exists at this point, so the unconditioned select's first row is A1.
        l_row = m_db.SendRequest(MySQLRequestCreator.SelectAllInTable("PartNumber")).Rows[0];
        Assert.Equal(DBNull.Value, l_row["Value"]);
        Assert.Equal("0'402\\", l_row["Case"]);

        AddPartNumber("A2", "", "", "");
        // DeleteTableRowFromFieldValue takes a single "Field=value" pair instead of a built
        // condition.
        m_db.SendRequest(MySQLRequestCreator.DeleteTableRowFromFieldValue("PartNumber", "Part Number=A1"), ManageDataBase.Access.Delete);
        Assert.Equal(new[] { "A2" }, PartNumbers("1"));
        // The two restrictions are ANDed; VOID matches A2's empty Value, so A2 is deleted.
        m_db.SendRequest(MySQLRequestCreator.DeleteTableRowFromCond("PartNumber", MySQLRequestCreator.CreateCondition("PartNumber", new[] { "Part Number=A2", "Value=VOID" })), ManageDataBase.Access.READ);
        Assert.Empty(PartNumbers("1"));
    }

    [Fact]
    public void ConditionsSelectTheRowsOfTheirGrammar()
    {
        AddPartNumber("R1", "10k", "L:\\CAPTURE_LIB\\", "0402");
        AddPartNumber("R2", "1k", "NONE", "0603");
        AddPartNumber("R3", "NULL", "NULL", "0603");
        AddPartNumber("C1", "TP", "L:\\CAPTURE_LIB\\C.OLB", "0402");
        AddPartNumber("C2", "it's", "", "NULL");

        Assert.Equal(new[] { "R1" }, PartNumbers(MySQLRequestCreator.CreateCondition("PartNumber", "Value", "10k")));
        Assert.Equal(new[] { "C2" }, PartNumbers(MySQLRequestCreator.CreateCondition("PartNumber", "Value", "it's")));
        // A negation keeps the rows where the field is NULL.
        Assert.Equal(new[] { "C2", "R1", "R2", "R3" }, PartNumbers(MySQLRequestCreator.CreateCondition("PartNumber", "Value", "!TP")));
        // Entries of one array are ANDed: excluding 10k, 1k and it's leaves TP (C1) and the NULL
        // value (R3), since negations keep NULLs.
        Assert.Equal(new[] { "C1", "R3" }, PartNumbers(MySQLRequestCreator.CreateCondition("PartNumber", new[] { "Value=!10k", "Value=!1k", "Value=!it's" })));
        // "|" separates alternatives that are ORed.
        Assert.Equal(new[] { "C1", "R1", "R2" }, PartNumbers(MySQLRequestCreator.CreateCondition("PartNumber", "Value", "10k|1k|TP")));
        // The alternatives are parenthesised, so an AND after them applies to all of them.
        Assert.Equal(new[] { "R2" }, PartNumbers(MySQLRequestCreator.CreateCondition("PartNumber", "Value", "10k|1k") + " AND " + MySQLRequestCreator.CreateCondition("PartNumber", "Case", "0603")));
        // A trailing "*" matches any ending, so R* selects R1, R2 and R3.
        Assert.Equal(new[] { "R1", "R2", "R3" }, PartNumbers(MySQLRequestCreator.CreateCondition("PartNumber", "Part Number", "R*")));
        // VOID matches both NULL (R3) and the empty string (C2).
        Assert.Equal(new[] { "C2", "R3" }, PartNumbers(MySQLRequestCreator.CreateCondition("PartNumber", "Schematic Part", "VOID")));
        Assert.Equal(new[] { "R2", "R3" }, PartNumbers(MySQLRequestCreator.CreateCondition(new Condition { Table = "PartNumber", Restriction = "Case=0603" })));
        // With true the conditions are ANDed; the empty Table leaves the backticked field as
        // written, and "=>a" compares with ">", which only TP of R1, C1 and R2 passes.
        Assert.Equal(new[] { "C1" }, PartNumbers(MySQLRequestCreator.CreateCondition(new[] {
            new Condition { Table = "PartNumber", Restriction = "Part Number=R1|C1|R2" }, new Condition { Table = "", Restriction = "`Value`=>a" } }, true)));
        // An empty condition array yields an empty string, not a dangling keyword.
        Assert.Equal("", MySQLRequestCreator.CreateCondition(new Condition[0], true));
        // GetRows returns the count in the first cell as a long: R1 and C1 have case 0402.
        Assert.Equal(2L, m_db.SendRequest(MySQLRequestCreator.GetRows("PartNumber", MySQLRequestCreator.CreateCondition("PartNumber", "Case", "0402"))).Rows[0][0]);

        // The ECAD status update of MainActionTabPN: the case, the footprint and a real schematic part are needed.
        m_db.SendRequest(MySQLRequestCreator.UpdateTable("PartNumber", new[] { "ECAD Status=1" }, MySQLRequestCreator.CreateCondition(
            new Condition { Table = "PartNumber", Restriction = "Schematic Part=!L:\\CAPTURE_LIB\\" },
            new Condition { Table = "PartNumber", Restriction = "Schematic Part=!NONE" },
            new Condition { Table = "PartNumber", Restriction = "Schematic Part=!VOID" },
            new Condition { Table = "PartNumber", Restriction = "Case=!VOID" },
            new Condition { Table = "PartNumber", Restriction = "PCB_Footprint=!VOID" }, true)), ManageDataBase.Access.Update);
        // Only C1 passes: R1 and R2 have a placeholder schematic part, R3 and C2 have NULL or
        // empty ones.
        Assert.Equal(new[] { "C1" }, PartNumbers(MySQLRequestCreator.CreateCondition("PartNumber", "ECAD Status", "1")));
    }

    [Fact]
    public void SelectInMultitableJoinsGroupsAndKeepsOneWhere()
    {
        // Only DN 1 is sent; R1 appears twice on DN 1, once with a NULL delivered quantity, and C2
        // sits on the unsent DN 2.
        m_db.SendRequest("INSERT INTO `MFGorder` (`MFG Order`,`PCBA`,`Boards Qty`) VALUES (1,'P1',2);" +
            "INSERT INTO `BL` (`DN N°`,`MFG Order`,`Sent`) VALUES (1,1,1),(2,1,0);" +
            "INSERT INTO `BOMorder` (`PN`,`DN N°`,`Unitary Qty`,`Delivered Qty`) VALUES ('R1',1,3,10),('R1',1,3,NULL),('C1',1,5,4),('C2',2,1,9);" +
            "INSERT INTO `Stock` (`ID`,`Part Number`,`Cabinet/Shelf`,`Drawer`,`Box`) VALUES (1,'R1','CA','3','4'),(2,'R1','PT','1','2');" +
            "INSERT INTO `BOMorderPT` (`PN`,`DN N°`,`Stock ID`,`MovedToPTStockID`) VALUES ('R1',1,1,2)", ManageDataBase.Access.Write);

        // "PCBA prod." is a column of Stock, not a table "PCBA prod".
        Assert.Equal(2, m_db.SendRequest(MySQLRequestCreator.SelectAllInTable("Stock", MySQLRequestCreator.CreateCondition("Stock", "PCBA prod.", "VOID"))).Rows.Count);

        // The potential return list of ManufacturingOrder: sums per DN and PN of the sent DNs, kept when positive.
        ParamsSqlList l_params = new ParamsSqlList
        {
            Tables = new[] {
                new Table { TableName = "BOMorder", Columns = new[] {
                    new Column { Field = "PN", Index = 0 },
                    new Column { Field = "(SUM)Delivered Qty(DEFAULT)0", Alias = "Delivered Qty", Index = 1 },
                    new Column { Field = "BOMorder.Unitary Qty(multiply)MFGorder.Boards Qty", Alias = "Requested Qty", Index = 3 },
                    new Column { Field = "Unitary Qty", Index = 4 } } },
                new Table { TableName = "BL", Columns = new[] { new Column { Field = "MFG Order", Index = 2 } } },
                new Table { TableName = "MFGorder", Columns = new[] { new Column { Field = "Boards Qty", Index = 5 } } } },
            Associations = new[] {
                new Association { TableName1 = "BOMorder", Field1 = "DN N°", TableName2 = "BL", Field2 = "DN N°" },
                new Association { TableName1 = "BL", Field1 = "MFG Order", TableName2 = "MFGorder", Field2 = "MFG Order" } },
            Conditions = new[] { new Condition { Table = "BL", Restriction = "Sent=1" } },
            GroupBys = new[] { new TableField { TableName = "BOMorder", Field = "DN N°" }, new TableField { TableName = "BOMorder", Field = "PN" } },
            Havings = new[] { new Condition { Table = "", Restriction = "SUM(IFNULL(`BOMorder`.`Delivered Qty`,0))-`BOMorder`.`Unitary Qty`(multiply)`MFGorder`.`Boards Qty`=>0" } },
            OrderBys = new[] { new OrderBy { TableName = "BOMorder", Field = "PN", Desc = true } },
        };
        // Column.Index orders the output across tables; (SUM) with (DEFAULT)0 sums the quantities
        // with NULL counted as 0, and (multiply) builds a product.
        DataTable l_dt = m_db.SendRequest(MySQLRequestCreator.SelectInMultitable(l_params));
        Assert.Equal(new[] { "PN", "Delivered Qty", "MFG Order", "Requested Qty", "Unitary Qty", "Boards Qty" }, l_dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        // For R1, 10+0 delivered minus 3×2 requested is 4, so the HAVING keeps it; C1 gives
        // 4−5×2=−6 and is dropped. SUM yields a decimal and the product a long.
        Assert.Equal(new object[] { "R1", 10m, 1, 6L, 3, 2 }, l_dt.Rows.Cast<DataRow>().Single().ItemArray);

        l_params.Havings = null;
        // Without HAVING both groups of the sent DN return, in descending PN order.
        Assert.Equal(new[] { "R1", "C1" }, m_db.SendRequest(MySQLRequestCreator.SelectInMultitable(l_params)).Rows.Cast<DataRow>().Select(r => r["PN"]));
        // The callers put their own condition in place of the WHERE, with or without conditions.
        l_params.Conditions = null;
        // Even without conditions the built request holds a WHERE clause, which the Replace below
        // relies on.
        string l_strReq = MySQLRequestCreator.SelectInMultitable(l_params);
        // Three groups come back, one per DN and PN pair, C2 included now that the sent filter is
        // gone.
        Assert.Equal(3, m_db.SendRequest(l_strReq).Rows.Count);
        // Prepending the condition and an AND after the keyword only works while the request
        // contains a single "WHERE".
        l_strReq = l_strReq.Replace("WHERE", "WHERE " + MySQLRequestCreator.CreateCondition("BOMorder", "PN", "C*") + " AND ");
        Assert.Equal(new[] { "C2", "C1" }, m_db.SendRequest(l_strReq).Rows.Cast<DataRow>().Select(r => r["PN"]));

        // The PT stock preparation: the Stock table joined twice under the aliases STD and PT.
        DataTable l_pt = m_db.SendRequest(MySQLRequestCreator.SelectInMultitable(
            new[] {
                new Table { TableName = "BOMorderPT", Columns = new[] { new Column { Field = "PN", Index = 0 } } },
                new Table { TableName = "STD", Columns = new[] { new Column { Field = "(CONCAT)STD.Cabinet/Shelf(DEFAULT)'', \\ ,STD.Drawer(DEFAULT)'', \\ ,STD.Box(DEFAULT)'', \\ ,BOMorderPT.Remark(DEFAULT)''", Alias = "From Stock", Index = 2 } } },
                new Table { TableName = "PT", Columns = new[] { new Column { Field = "(CONCAT)PT.Cabinet/Shelf(DEFAULT)'', \\ ,PT.Drawer(DEFAULT)''", Alias = "To PT Stock", Index = 1 } } } },
            new[] {
                new Association { TableName1 = "BOMorderPT", Field1 = "Stock ID", TableName2 = "STD", Field2 = "ID", Alias = "Stock" },
                new Association { TableName1 = "BOMorderPT", Field1 = "MovedToPTStockID", TableName2 = "PT", Field2 = "ID", Alias = "Stock" } },
            new[] { new Condition { Table = "BOMorderPT", Restriction = "DN N°=1" } }));
        // Each association joins Stock under the alias given as TableName2. NULL parts become ''
        // through DEFAULT, so the missing remark leaves "CA \ 3 \ 4 \ " ending with its separator.
        Assert.Equal(new object[] { "R1", "PT \\ 1", "CA \\ 3 \\ 4 \\ " }, l_pt.Rows.Cast<DataRow>().Single().ItemArray);
    }

    [Fact]
    public void DataBaseTypesInsertIdsAndErrors()
    {
        m_db.SendRequest("INSERT INTO `PCBAssembly` (`PCB`,`Date Creation`,`Protected`) VALUES ('B_01','2024-03-05',1)", ManageDataBase.Access.Write);
        DataTable l_pcb = m_db.SendRequest(MySQLRequestCreator.SelectAllInTable("PCBAssembly"));
        // The 1 written to Protected is read back as a bool.
        Assert.Equal(true, l_pcb.Rows[0]["Protected"]);
        Assert.True(m_db.FieldExist("BOM", "Part Number"));
        Assert.False(m_db.FieldExist("BOM", "Part"));

        // A typed row copied back (date, bool, NULL), as MainActionTabPN copies an MPN.
        l_pcb.Rows[0]["PCB"] = "B_02";
        // The DataTable overload inserts the typed row as it came back, so the date, the bool and
        // the NULL Path keep their values.
        m_db.SendRequest(MySQLRequestCreator.InsertInTable("PCBAssembly", l_pcb), ManageDataBase.Access.Insert);
        DataRow l_copy = m_db.SendRequest(MySQLRequestCreator.SelectAllInTable("PCBAssembly", MySQLRequestCreator.CreateCondition("PCBAssembly", "PCB", "B_02"))).Rows[0];
        Assert.Equal(new DateTime(2024, 3, 5), l_copy["Date Creation"]);
        Assert.Equal(true, l_copy["Protected"]);
        Assert.Equal(DBNull.Value, l_copy["Path"]);

        // "ID=NULL" lets the auto-increment choose the ID, which SendInsertRequest returns.
        long l_id = m_db.SendInsertRequest(MySQLRequestCreator.InsertInTable("MfrPartNumber", new[] { "ID=NULL", "Mfr Item No=X" }), ManageDataBase.Access.Insert);
        // The alternative 0 matches nothing here; only the new row comes back.
        DataTable l_mpn = m_db.SendRequest(MySQLRequestCreator.SelectAllInTable("MfrPartNumber", MySQLRequestCreator.CreateCondition("MfrPartNumber", "ID", "0|" + l_id)));
        // The ID column reads as int while SendInsertRequest returns a long.
        Assert.Equal((int)l_id, (int)l_mpn.Rows[0]["ID"]);
        // Without the ID column the copied row receives the next auto-increment value.
        l_mpn.Columns.Remove("ID");
        Assert.Equal(l_id + 1, m_db.SendInsertRequest(MySQLRequestCreator.InsertInTable("MfrPartNumber", l_mpn), ManageDataBase.Access.Insert));
        // @p0 is bound to the extra argument, and the result is the number of changed rows, the
        // two rows inserted above.
        Assert.Equal(2, m_db.SendUpdateRequest("UPDATE `MfrPartNumber` SET `WorkflowUser`=@p0", ManageDataBase.Access.WRITE, m_db.UserName));

        // Sets the answer for the message boxes the failing requests below raise; their texts are
        // read back from Support.Messages.
        Support.Answer(DialogResult.OK);
        DataTable l_bad = m_db.SendRequest("SELECT * FROM `NoTable`");
        // A failed select returns an empty DataTable instead of throwing.
        Assert.Equal(0, l_bad.Rows.Count + l_bad.Columns.Count);
        // A failed update returns −1.
        Assert.Equal(-1, m_db.SendUpdateRequest("UPDATE `NoTable` SET `a`=1", ManageDataBase.Access.Write));
        // Each failure leaves exactly one message naming the missing table.
        Assert.Equal(2, Support.Messages.Count(m => m.Contains("NoTable")));
    }
}
