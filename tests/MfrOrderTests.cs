/*
 * Drives the manufacturing order and PCBA stock details windows through their buttons, combo boxes
 * and check boxes. The constructor wipes the temp export folder and seeds a fresh database: an
 * admin user, two parts, a PCBA whose Path is under that folder, a BOM, three stock rows, and
 * order 7 for 10 boards with an unsent DN 1. It then starts a logged-in MainForm. Each test opens
 * the windows through MainForm's actions and checks the delivery list's CurrentDataTable, database
 * rows, the messages collected by Support, or the .xls files exported under StockDir. Dispose
 * closes every form and clears a global handler so the next test starts clean.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EPDB_GalbelorPartDataBase;
using GUI;
using Tools;
using Xunit;

/// <summary>
/// The manufacturing order window (orders, delivery notes, quantity and stock filters, MFR supply,
/// prints) and the PCBA stock details window, driven through their buttons as the program joins
/// them, on a PCBA with a BOM (R1,R2 = RES-0001, C1 = CAP-0001, for 10 boards) and stock made here.
/// </summary>
public class MfrOrderTests : IDisposable
{
    private const string PCB = "MFRTEST_01A";
    /// <summary>
    /// Deleted in the constructor, so export counts such as Assert.Single only see files written by
    /// the current test.
    /// </summary>
    private static readonly string Dir = Path.Combine(Path.GetTempPath(), "epdb_mfr_t");
    /// <summary>
    /// The PCBA's Path plus Stock, where the exports checked below are written.
    /// </summary>
    private static readonly string StockDir = Path.Combine(Dir, "MFRTEST", "Stock");
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own seeded database.
    /// </summary>
    private readonly ManageDataBase m_db = Support.NewDataBase("mfr");
    private readonly MainForm m_main;

    public MfrOrderTests()
    {
        if (Directory.Exists(Dir))
            Directory.Delete(Dir, true);
        Sql("INSERT INTO `UserRights` VALUES ('admin', 'admin', 1, 1, 1, 1, 1, 1)");
        Sql("INSERT INTO `PartNumber` (`Part Number`, `Short Description`) VALUES ('RES-0001', 'Resistor 1k'), ('CAP-0001', 'Capacitor 1u')");
        Sql("INSERT INTO `PCBAssembly` (`PCB`, `Description`, `Designer`, `Path`) VALUES (@p0, 'Test board', 'admin', @p1)", PCB, Path.Combine(Dir, "MFRTEST"));
        // R3 is unfitted and has no Part Number, so it does not appear in the lists. For 10 boards
        // RES-0001 (R1, R2) needs 20 and CAP-0001 needs 10.
        Sql("INSERT INTO `BOM` (`PCB`, `Quantity`, `Value`, `Part Number`, `Part Reference`) VALUES (@p0, 1, '1k', 'RES-0001', 'R1'), (@p0, 1, '1k', 'RES-0001', 'R2'), " +
            "(@p0, 1, '1u', 'CAP-0001', 'C1'), (@p0, 1, 'NC', NULL, 'R3')", PCB);
        // RES-0001 has 30 in A and 100 in B, and B is on order. CAP-0001's 5 are in location PT,
        // which the PaterNoster filter selects.
        Sql("INSERT INTO `Stock` (`Part Number`, `Stock`, `Cabinet/Shelf`, `Drawer`, `Box`, `On Order`) VALUES ('RES-0001', 30, 'A', '1', '1', 0), " +
            "('RES-0001', 100, 'B', '1', '1', 1), ('CAP-0001', 5, 'PT', '1', '2', 0)");
        Sql("INSERT INTO `MFGorder` (`MFG Order`, `PCBA`, `MFG Name`, `Boards Qty`) VALUES (7, @p0, 'Maker', 10)", PCB);
        // DN 1 starts unsent, which is why "Sent only" is empty and Send DN can mark it sent.
        Sql("INSERT INTO `BL` (`DN N°`, `MFG Order`, `Sent`) VALUES (1, 7, 0)");
        m_main = Support.StartLoggedIn(() => new MainForm(m_db));
    }

    public void Dispose()
    {
        // ToList takes a snapshot before disposing, because disposing forms changes
        // Application.OpenForms.
        foreach (Form l_form in Application.OpenForms.Cast<Form>().Where(f => f != m_main).ToList())
            l_form.Dispose();
        m_main.CloseAlert = false;
        m_main.Close();
        // A static handler would otherwise carry over to the next test's MainForm.
        Global.ActionOnUserAccessReset = null;
    }

    private DataTable Sql(string x_strRequest, params object[] x_values)
    {
        return m_db.SendRequest(x_strRequest, ManageDataBase.Access.Write, x_values);
    }

    /// <summary>
    /// Flattens the control tree depth first, so buttons nested in panels are found too.
    /// </summary>
    private static IEnumerable<Control> All(Control x_parent) => x_parent.Controls.Cast<Control>().SelectMany(x_c => new[] { x_c }.Concat(All(x_c)));

    private static void Click(Form x_form, string x_strText)
    {
        // First throws when no button has that text. PerformClick runs the handler synchronously,
        // so its effects can be checked on the next line.
        All(x_form).OfType<Button>().First(x_b => x_b.Text == x_strText).PerformClick();
    }

    private ManufacturingOrder OpenOrders()
    {
        m_main.m_ActPCBAStockDetails.MfrOrderPCBA(PCB);
        return m_main.FormManufacturingOrder;
    }

    private static void SetQtyFilter(ManufacturingOrder x_mo, string x_strFilter)
    {
        // Setting the text is enough for the form to switch the list to that filter.
        x_mo.m_CBQtyFilter.Text = x_strFilter;
    }

    /// <summary>
    /// "PN:value of the column" for each row of the delivery list.
    /// </summary>
    private static string[] Rows(ManufacturingOrder x_mo, string x_strColumn)
    {
        // Sorted so that the checks do not depend on the grid's row order.
        return x_mo.m_SqlListDelivery.CurrentDataTable.Rows.Cast<DataRow>().Select(r => r["Part Number"] + ":" + r[x_strColumn]).OrderBy(x => x).ToArray();
    }

    private void InPrep(int x_iDN, string x_strPN, int x_iUnitary, int x_iDelivered, int x_iSuppliedMFR = 0)
    {
        // Unitary Qty is per board and Delivered Qty is the total. SuppliedMFR marks parts the
        // maker supplies rather than the lab.
        Sql("INSERT INTO `BOMorder` (`PN`, `DN N°`, `Unitary Qty`, `Delivered Qty`, `SuppliedMFR`) VALUES (@p0, @p1, @p2, @p3, @p4)", x_strPN, x_iDN, x_iUnitary, x_iDelivered, x_iSuppliedMFR);
    }

    [Fact]
    public void NewOrderIsSavedAndSelected()
    {
        ManufacturingOrder l_mo = OpenOrders();
        Click(l_mo, "New Order");
        AddInDataBase l_add = m_main.FormAdd;
        Assert.Equal(PCB, l_add.GetValue("MFGorder", "PCBA"));
        l_add.SetValue("MFGorder", "Boards Qty", "5");
        l_add.SetValue("MFGorder", "MFG Name", "Other maker");
        Click(l_add, "Add");
        DataTable l_new = m_db.SendRequest("SELECT `MFG Order`, `Boards Qty` FROM `MFGorder` WHERE `MFG Name`='Other maker'");
        Assert.Equal("5", l_new.Rows[0]["Boards Qty"].ToString());
        // After Add the new order becomes the selected one.
        Assert.Equal(l_new.Rows[0]["MFG Order"].ToString(), l_mo.SelectedMFGOrder);
    }

    [Fact]
    public void OrderWithANonIntegerBoardsQtyIsRefused()
    {
        ManufacturingOrder l_mo = OpenOrders();
        Click(l_mo, "New Order");
        m_main.FormAdd.SetValue("MFGorder", "Boards Qty", "ten");
        Click(m_main.FormAdd, "Add");
        Assert.Contains("MFGorder: Boards quantity must be an integer value", Support.Messages);
        // Only the seeded order remains, and the add form stays open for a correction.
        Assert.Equal(1, m_db.SendRequest("SELECT * FROM `MFGorder`").Rows.Count);
        Assert.False(m_main.FormAdd.IsDisposed);
    }

    /// <summary>
    /// Modify order loads the order; its "Update All MFG Supply Qty" sets the supplied parts to the new boards qty.
    /// </summary>
    [Fact]
    public void ModifyOrderUpdatesItAndItsMfrSupply()
    {
        // CAP-0001 is supplied by the maker at 1 per board, 10 for 10 boards.
        InPrep(1, "CAP-0001", 1, 10, 1);
        ManufacturingOrder l_mo = OpenOrders();
        Click(l_mo, "Modify Order");
        Assert.Equal("10", m_main.FormAdd.GetValue("MFGorder", "Boards Qty"));
        m_main.FormAdd.SetValue("MFGorder", "Boards Qty", "12");
        Click(m_main.FormAdd, "Update All MFG Supply Qty");
        Click(m_main.FormAdd, "Modify");
        // After the update it follows the new boards qty: 1 x 12 = 12.
        Assert.Equal("12", m_db.SendRequest("SELECT `Delivered Qty` FROM `BOMorder`").Rows[0][0].ToString());
        Assert.Equal("12", m_db.SendRequest("SELECT `Boards Qty` FROM `MFGorder`").Rows[0][0].ToString());
    }

    [Theory]
    [InlineData(true, "Delete order: There is 1 BL(s) attached to the order 7\nPlease delete the DN first!", 1)]
    [InlineData(false, "Delete order: Do you want to delete the order 7 ?", 0)]
    public void DeleteOrderOnlyWithoutDN(bool x_bWithDN, string x_strMessage, int x_iOrdersLeft)
    {
        if (!x_bWithDN)
            Sql("DELETE FROM `BL`");
        ManufacturingOrder l_mo = OpenOrders();
        Click(l_mo, "Delete Order");
        // Single also proves that only one message was shown.
        Assert.Equal(x_strMessage, Support.Messages.Single());
        Assert.Equal(x_iOrdersLeft, m_db.SendRequest("SELECT * FROM `MFGorder`").Rows.Count);
    }

    [Fact]
    public void AddDNAddsANotSentDNToTheOrder()
    {
        ManufacturingOrder l_mo = OpenOrders();
        Click(l_mo, "Add DN");
        // Any DN other than the seeded DN 1 is the one just added.
        DataTable l_dn = m_db.SendRequest("SELECT * FROM `BL` WHERE `DN N°`<>1");
        Assert.Equal("7", l_dn.Rows[0]["MFG Order"].ToString());
        Assert.Equal(false, l_dn.Rows[0]["Sent"]);
        Assert.Equal(false, l_dn.Rows[0]["ToPT"]);
        Assert.Equal(l_dn.Rows[0]["DN N°"].ToString(), l_mo.SelectedDN);
    }

    [Fact]
    public void AddDNIsRefusedForAPCBOrder()
    {
        // The refusal message calls this order type 'PCB'.
        Sql("UPDATE `MFGorder` SET `Type`=2");
        ManufacturingOrder l_mo = OpenOrders();
        Click(l_mo, "Add DN");
        Assert.Equal("Add DN: Manufacturing order type is 'PCB', can not add a Delivery Note", Support.Messages.Single());
        Assert.Equal(1, m_db.SendRequest("SELECT * FROM `BL`").Rows.Count);
    }

    [Fact]
    public void EditDNSetsItsRemark()
    {
        ManufacturingOrder l_mo = OpenOrders();
        // The handler below fills in and closes the modal dialog. Support's answer is set to None
        // for that time and back to OK in finally.
        Support.Answer(DialogResult.None);
        // Runs on each idle tick while the dialog's modal loop is running. It does nothing until
        // the dialog titled "Add DN" is open.
        EventHandler l_type = (s, e) =>
        {
            Form l_box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Text == "Add DN");
            if (l_box == null)
                return;
            l_box.Controls.OfType<TextBox>().Single().Text = "first batch";
            l_box.DialogResult = DialogResult.OK;
        };
        Application.Idle += l_type;
        try
        {
            Click(l_mo, "Edit DN");
        }
        finally
        {
            Application.Idle -= l_type;
            Support.Answer(DialogResult.OK);
        }
        Assert.Equal("first batch", m_db.SendRequest("SELECT `Remark` FROM `BL`").Rows[0][0]);
        Assert.Equal("first batch", l_mo.SelectedDNRemark);
    }

    /// <summary>
    /// Send DN writes the delivery note (parts sent by the lab, not those the MFR supplies) and
    /// marks the DN sent; the button then offers to unsend it.
    /// </summary>
    [Fact]
    public void SendDNWritesTheDeliveryNoteAndSetsItSent()
    {
        InPrep(1, "RES-0001", 2, 20);
        // Only RES-0001 is prepared by the lab, so only it may appear in the written note.
        InPrep(1, "CAP-0001", 1, 10, 1);
        ManufacturingOrder l_mo = OpenOrders();
        Click(l_mo, "Send DN");
        DataTable l_bl = m_db.SendRequest("SELECT `Sent`, `Emission Date` FROM `BL`");
        Assert.Equal(true, l_bl.Rows[0]["Sent"]);
        Assert.NotEqual(DBNull.Value, l_bl.Rows[0]["Emission Date"]);
        ManageExcel l_xl = new ManageExcel();
        l_xl.Open(Path.Combine(StockDir, PCB + "_DN1.xls"));
        string[] l_cells = l_xl.GetAllData().Rows.Cast<DataRow>().SelectMany(r => r.ItemArray.Select(c => c.ToString())).ToArray();
        l_xl.Close();
        Assert.Contains("RES-0001", l_cells);
        Assert.DoesNotContain("CAP-0001", l_cells);
        Assert.True(l_mo.IsDNSent);
        // The Send button's text flips once the DN is sent.
        Assert.Contains(All(l_mo).OfType<Button>(), b => b.Text == "UnSend DN");
    }

    [Fact]
    public void DeleteDNDeletesItAndItsPreparedPNs()
    {
        InPrep(1, "RES-0001", 2, 20);
        ManufacturingOrder l_mo = OpenOrders();
        Click(l_mo, "Delete DN");
        // The message counts the one BOMorder row that will be deleted along with the DN.
        Assert.StartsWith("Delete DN: Do you want to delete the DN 1 and its 1 PN associated.", Support.Messages.Single());
        Assert.Equal(0, m_db.SendRequest("SELECT * FROM `BL`").Rows.Count);
        Assert.Equal(0, m_db.SendRequest("SELECT * FROM `BOMorder`").Rows.Count);
    }

    /// <summary>
    /// 10 boards: RES-0001 needs 20 (5 in prep.), CAP-0001 10; the stock on order (RES-0001 in B)
    /// is left out by default.
    /// </summary>
    [Theory]
    [InlineData("Synthesis", "Remaining Qty to prepare", "CAP-0001:10|RES-0001:15")]
    [InlineData("Synthesis", "Stock Qty", "CAP-0001:5|RES-0001:30")]
    [InlineData("Remaining", "Required Qty", "CAP-0001:10|RES-0001:20")]
    [InlineData("Stock only", "Location", "CAP-0001:PT|RES-0001:A")]
    [InlineData("In prep. only", "In prep/Sent Qty", "RES-0001:5")]
    [InlineData("Sent only", "In prep/Sent Qty", "")]
    [InlineData("Supplied by MFR", "In prep/Sent Qty", "")]
    [InlineData("All", "In prep/Sent Qty", "CAP-0001:0|RES-0001:5|RES-0001:5")]
    public void QtyFilterShowsItsList(string x_strFilter, string x_strColumn, string x_strRows)
    {
        // 5 of the 20 RES-0001 are in prep on DN 1, so 15 remain to prepare. The stock in B is on
        // order and is not counted in Synthesis.
        InPrep(1, "RES-0001", 2, 5);
        ManufacturingOrder l_mo = OpenOrders();
        SetQtyFilter(l_mo, x_strFilter);
        Assert.Equal(x_strRows, string.Join("|", Rows(l_mo, x_strColumn)));
        // A longer list does not run under the bottom button panel.
        Assert.Same(l_mo.m_SqlListDelivery, l_mo.GetChildAtPoint(new System.Drawing.Point(10, l_mo.m_SqlListDelivery.Bottom - 5)));
    }

    [Fact]
    public void ToReturnListsTheSentSurplus()
    {
        // 26 were delivered for the 20 needed and the DN is sent, so 6 are counted as returnable.
        InPrep(1, "RES-0001", 2, 26);
        Sql("UPDATE `BL` SET `Sent`=1");
        ManufacturingOrder l_mo = OpenOrders();
        SetQtyFilter(l_mo, "To return");
        Assert.Equal(new[] { "RES-0001:6" }, Rows(l_mo, "Potential returned Qty"));
        Assert.Equal(6, l_mo.PotentialReturned);
    }

    [Theory]
    [InlineData("m_CheckBoxOnOrder", CheckState.Checked, "RES-0001:B")]
    [InlineData("m_CheckBoxOnOrder", CheckState.Indeterminate, "CAP-0001:PT|RES-0001:A|RES-0001:B")]
    [InlineData("m_CheckBoxPaterNoster", CheckState.Checked, "CAP-0001:PT")]
    [InlineData("m_CheckBoxPaterNoster", CheckState.Unchecked, "RES-0001:A")]
    [InlineData("m_CheckBoxReserved", CheckState.Checked, "")]
    public void StockFiltersChooseTheStockRows(string x_strCheckBox, CheckState x_state, string x_strRows)
    {
        ManufacturingOrder l_mo = OpenOrders();
        SetQtyFilter(l_mo, "Stock only");
        ((CheckBox)l_mo.Controls[x_strCheckBox]).CheckState = x_state;
        Assert.Equal(x_strRows, string.Join("|", Rows(l_mo, "Location")));
    }

    [Theory]
    [InlineData(CheckState.Unchecked, "CAP-0001:5|RES-0001:30")]
    [InlineData(CheckState.Checked, "RES-0001:100")]
    [InlineData(CheckState.Indeterminate, "CAP-0001:5|RES-0001:130")]
    public void OnOrderFilterSetsTheSynthesisStockQty(CheckState x_state, string x_strRows)
    {
        ManufacturingOrder l_mo = OpenOrders();
        ((CheckBox)l_mo.Controls["m_CheckBoxOnOrder"]).CheckState = x_state;
        Assert.Equal(x_strRows, string.Join("|", Rows(l_mo, "Stock Qty").Where(r => !r.EndsWith(":0"))));
    }

    /// <summary>
    /// RES-0001 needs 20 of 30, CAP-0001 10 of 5; the percent is read and written in a culture
    /// whose decimal separator is a comma.
    /// </summary>
    [Theory]
    [InlineData("Qty KO", "")]
    [InlineData("Stock Level KO % (>crit)", "25")]
    public void QtyKOFilterKeepsThePNsShortOfStock(string x_strFilter, string x_strCriteria)
    {
        System.Globalization.CultureInfo l_culture = System.Threading.Thread.CurrentThread.CurrentCulture;
        // A comma decimal separator checks that the percent is read and written in the thread
        // culture. The culture is restored in finally because it stays set on the thread.
        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
        try
        {
            ManufacturingOrder l_mo = OpenOrders();
            // Find with true searches nested controls as well.
            l_mo.Controls.Find("m_TBCriteria", true).Single().Text = x_strCriteria;
            ((ComboBox)All(l_mo).OfType<ComboBox>().First(c => c.Items.Contains("Qty KO"))).Text = x_strFilter;
            // CAP-0001 has 5 for the 10 it needs; RES-0001 has 30 for 20.
            Assert.Equal(new[] { "CAP-0001:5" }, Rows(l_mo, "Stock Qty"));
        }
        finally
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = l_culture;
        }
    }

    [Fact]
    public void GetPNFiltersOnTheSelectedPNThenClears()
    {
        ManufacturingOrder l_mo = OpenOrders();
        l_mo.m_SqlListDelivery.GoToRowWithValue("Part Number", "RES-0001");
        Click(l_mo, "get PN(S+DClic)");
        // Only the selected PN is listed.
        Assert.Equal(new[] { "RES-0001:20" }, Rows(l_mo, "Required Qty"));
        Click(l_mo, "Clear filter (S+DClic)");
        // Clearing brings back both PNs.
        Assert.Equal(2, l_mo.m_SqlListDelivery.TotalRow);
    }

    /// <summary>
    /// Set MFR supply records the remaining qty as supplied by the MFR; Reset (in the Supplied by
    /// MFR list) deletes it.
    /// </summary>
    [Fact]
    public void SetThenResetMfrSupply()
    {
        ManufacturingOrder l_mo = OpenOrders();
        l_mo.m_SqlListDelivery.GoToRowWithValue("Part Number", "CAP-0001");
        Click(l_mo, "Set MFR supply");
        DataTable l_row = m_db.SendRequest("SELECT `PN`, `Unitary Qty`, `Delivered Qty`, `SuppliedMFR` FROM `BOMorder`");
        // The remaining 10 for 10 boards are recorded as 1 per board and flagged as supplied by
        // the maker.
        Assert.Equal(new object[] { "CAP-0001", 1, 10, true }, l_row.Rows[0].ItemArray);
        SetQtyFilter(l_mo, "Supplied by MFR");
        Assert.Equal(new[] { "CAP-0001:10" }, Rows(l_mo, "In prep/Sent Qty"));
        Click(l_mo, "Reset MFR supply");
        Assert.Equal(0, m_db.SendRequest("SELECT * FROM `BOMorder`").Rows.Count);
        Assert.Equal(0, l_mo.m_SqlListDelivery.TotalRow);
    }

    [Fact]
    public void MfrSupplyOfAFullyPreparedPNIsRefused()
    {
        // 20 of the 20 are already delivered, so the remaining qty is 0.
        InPrep(1, "RES-0001", 2, 20);
        ManufacturingOrder l_mo = OpenOrders();
        l_mo.m_SqlListDelivery.GoToRowWithValue("Part Number", "RES-0001");
        Click(l_mo, "Set MFR supply");
        Assert.Contains("Set MFR supply: The quantity must be greater than 0", Support.Messages);
        Assert.Equal(1, m_db.SendRequest("SELECT * FROM `BOMorder`").Rows.Count);
    }

    [Fact]
    public void DeletePreparedPNDeletesTheSelectedRow()
    {
        InPrep(1, "RES-0001", 2, 5);
        InPrep(1, "CAP-0001", 1, 3);
        ManufacturingOrder l_mo = OpenOrders();
        SetQtyFilter(l_mo, "In prep. only");
        l_mo.m_SqlListDelivery.GoToRowWithValue("Part Number", "CAP-0001");
        Click(l_mo, "Delete Prepared PN");
        Assert.Equal(new[] { "RES-0001:5" }, Rows(l_mo, "In prep/Sent Qty"));
        // The other prepared row is kept.
        Assert.Equal("RES-0001", m_db.SendRequest("SELECT `PN` FROM `BOMorder`").Rows.Cast<DataRow>().Single()[0]);
    }

    [Theory]
    [InlineData("Synthesis", "_Stock_Synth_ODR7.xls")]
    [InlineData("Stock only", "_Stock_ODR7.xls")]
    [InlineData("In prep. only", "_Stock_Prep_DN1.xls")]
    [InlineData("All", "_Stock_All_ODR7.xls")]
    public void PrintWritesTheCurrentList(string x_strFilter, string x_strFile)
    {
        InPrep(1, "RES-0001", 2, 5);
        ManufacturingOrder l_mo = OpenOrders();
        SetQtyFilter(l_mo, x_strFilter);
        Click(l_mo, "Print...");
        Assert.True(File.Exists(Path.Combine(StockDir, PCB + x_strFile)));
    }

    [Fact]
    public void PrepPTStockListsTheDNMovesAndPrintsThem()
    {
        // Stock ID 1 is the first seeded stock row, location A/1/1.
        Sql("INSERT INTO `BOMorderPT` (`PN`, `DN N°`, `Unitary Qty`, `Delivered Qty`, `Stock ID`, `MovedToPTStockID`) VALUES ('RES-0001', 1, 2, 20, 1, 3)");
        ManufacturingOrder l_mo = OpenOrders();
        Click(l_mo, "Prep. PT Stock");
        RecordViewer l_rv = Application.OpenForms.OfType<RecordViewer>().Single();
        // Lets the viewer handle its pending messages before its data is read.
        Application.DoEvents();
        DataTable l_dt = l_rv.GetSqlDataTableCopy;
        // The location parts are joined with " \ ", and the empty part is kept at the end.
        Assert.Equal("A \\ 1 \\ 1 \\ ", l_dt.Rows.Cast<DataRow>().Single()["From Stock"]);
        Click(l_rv, "Print");
        Assert.True(File.Exists(Path.Combine(StockDir, PCB + "_PT_Stock_Prepared_ODR7_DN1.xls")));
    }

    [Fact]
    public void AllInPrepPotReturnListsTheUsersRecordsAndPrintsThem()
    {
        // 26 delivered for 20 needed on a sent DN gives 6 to return.
        InPrep(1, "RES-0001", 2, 26);
        Sql("UPDATE `BL` SET `Sent`=1");
        string l_strCwd = Directory.GetCurrentDirectory();
        Directory.CreateDirectory(Dir);
        // The report goes into Reports under the working directory, so the directory is moved into
        // the wiped temp folder and restored in finally.
        Directory.SetCurrentDirectory(Dir);
        try
        {
            ManufacturingOrder l_mo = OpenOrders();
            Click(l_mo, "All InPrep/PotReturn");
            RecordViewer l_rv = Application.OpenForms.OfType<RecordViewer>().Single();
            Application.DoEvents();
            Assert.Equal("6", l_rv.GetSqlDataTableCopy.Rows.Cast<DataRow>().Single()["Pot. Return Qty"].ToString());
            Click(l_rv, "Print");
            Assert.Contains(Support.Messages, m => m.StartsWith("Report Export: Report exported to"));
            Assert.Single(Directory.GetFiles(Path.Combine(Dir, "Reports"), "AllPotentialReturn_*.xls"));
        }
        finally
        {
            Directory.SetCurrentDirectory(l_strCwd);
        }
    }

    [Fact]
    public void OrdersOfAnUnknownPCBAAreRefused()
    {
        m_main.m_ActPCBAStockDetails.MfrOrderPCBA("NOPCB");
        // No window is opened, and exactly one message explains why.
        Assert.Null(m_main.FormManufacturingOrder);
        Assert.Equal("Manufacturing order: PCBA not found, please select a PCB in the list", Support.Messages.Single());
    }

    /// <summary>
    /// The five views of the PCBA stock details (a sent DN 2 has 15 CAP-0001 for 10 needed) and
    /// their exports.
    /// </summary>
    [Theory]
    [InlineData("All", "Cabinet/Shelf", "CAP-0001:PT|RES-0001:A|RES-0001:B")]
    [InlineData("Details", "Cabinet/Shelf", "CAP-0001:PT|RES-0001:A")]
    [InlineData("Sum", "Stock Qty", "CAP-0001:5|RES-0001:30")]
    [InlineData("In prep.", "In prep. Qty", "RES-0001:5")]
    [InlineData("Pot. return", "Pot. Return Qty", "CAP-0001:5")]
    public void StockDetailsViewsAndExports(string x_strView, string x_strColumn, string x_strRows)
    {
        // DN 1 is unsent with 5 RES-0001 in prep. DN 2 is sent with 15 CAP-0001 for the 10 needed,
        // so 5 can be returned.
        InPrep(1, "RES-0001", 2, 5);
        Sql("INSERT INTO `BL` (`DN N°`, `MFG Order`, `Sent`) VALUES (2, 7, 1)");
        InPrep(2, "CAP-0001", 1, 15);
        m_main.m_ActPCBADetails.PCBAStockView(PCB);
        PCBAStockDetails l_sd = m_main.FormPCBAStockDetails;
        Click(l_sd, x_strView);
        Assert.Equal(x_strRows, string.Join("|", l_sd.m_SqlListStock.CurrentDataTable.Rows.Cast<DataRow>().Select(r => r["Part Number"] + ":" + r[x_strColumn]).OrderBy(x => x)));
        Click(l_sd, "Export");
        // The folder was wiped, so exactly one export file exists.
        Assert.Single(Directory.GetFiles(StockDir, PCB + "_Stock_*.xls"));
    }

    [Fact]
    public void StockDetailsOpensTheManufacturingOrders()
    {
        m_main.m_ActPCBADetails.PCBAStockView(PCB);
        Click(m_main.FormPCBAStockDetails, "Manufacturing orders");
        Assert.Equal(PCB, m_main.FormManufacturingOrder.PCBASelected);
        // The window opens on the PCBA's only order.
        Assert.Equal("7", m_main.FormManufacturingOrder.SelectedMFGOrder);
    }
}
