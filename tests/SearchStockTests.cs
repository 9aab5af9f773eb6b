using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using EPDB_GalbelorPartDataBase;
using GUI;
using Tools;
using Xunit;

/// <summary>
/// The PCBAs whose BOM holds a PN (SearchPNinPCBA), the BOM window it opens, the stock of a PN
/// (PNStockView) with its stock location form, and the previous / next buttons of these windows.
/// </summary>
public class SearchStockTests : IDisposable
{
    private readonly ManageDataBase m_db = Support.NewDataBase("search");
    private readonly MainForm m_main;

    public SearchStockTests()
    {
        m_db.SendRequest("INSERT INTO `UserRights` VALUES ('admin', 'admin', 1, 1, 1, 1, 1, 1)", ManageDataBase.Access.Insert);
        m_db.SendRequest("INSERT INTO `PartNumber` (`Part Number`, `Short Description`, `Case`) VALUES ('RES-0001', 'Res 1k', '0603'), ('RES-0002', 'Res 2k', '0603'), ('RES-0003', 'Res 3k', '0805')", ManageDataBase.Access.Insert);
        m_db.SendRequest("INSERT INTO `PCBAssembly` (`PCB`, `Description`) VALUES ('JALVEVIK100_01A', 'Power'), ('JALVEVIK101_01A', 'Sensor'), ('JALVEVIK102_01A', 'Other')", ManageDataBase.Access.Insert);
        m_db.SendRequest("INSERT INTO `BOM` (`PCB`, `Item Number`, `Part Number`, `Part Reference`) VALUES ('JALVEVIK100_01A', 1, 'RES-0001', 'R1'), ('JALVEVIK100_01A', 1, 'RES-0001', 'R2'), " +
            "('JALVEVIK100_01A', 2, 'RES-0002', 'R3'), ('JALVEVIK101_01A', 1, 'RES-0001', 'R7'), ('JALVEVIK102_01A', 1, 'RES-0002', 'R1')", ManageDataBase.Access.Insert);
        m_db.SendRequest("INSERT INTO `Stock` (`Part Number`, `Stock`, `Cabinet/Shelf`, `Drawer`, `Box`, `On Order`, `Reserved`) VALUES ('RES-0002', 5, 'PT', '3', '4', 0, 0), " +
            "('RES-0002', 7, 'CA_418_01', '10', '1', 0, 1), ('RES-0001', 100, 'SHELF A', '1', '1', 1, 0)", ManageDataBase.Access.Insert);
        m_main = Support.StartLoggedIn(() => new MainForm(m_db));
    }

    public void Dispose()
    {
        foreach (Form l_form in Application.OpenForms.Cast<Form>().Where(x_f => x_f != m_main).ToList())
            l_form.Dispose();
        m_main.CloseAlert = false;
        m_main.Close();
        Global.ActionOnUserAccessReset = null;
    }

    private static IEnumerable<Control> All(Control x_parent) => x_parent.Controls.Cast<Control>().SelectMany(x_c => new[] { x_c }.Concat(All(x_c)));

    /// <summary>
    /// Clicks the button of this caption, as the user would.
    /// </summary>
    private static void Click(Form x_form, string x_strText)
    {
        All(x_form).OfType<Button>().First(x_b => x_b.Text == x_strText).PerformClick();
        Application.DoEvents();
    }

    private static SmartSqlList List(Form x_form, string x_strName)
    {
        return (SmartSqlList)x_form.Controls[x_strName];
    }

    /// <summary>
    /// Opens the stock of the PN from the PN tab, the PN selected there.
    /// </summary>
    private PNStockView ViewStock(string x_strPN, bool x_bOnOrder = false, CheckState x_reserved = CheckState.Indeterminate)
    {
        m_main.MTabPN.GetList().GoToRowWithValue("Part Number", x_strPN);
        m_main.m_ActTabPN.ViewStockPn(x_strPN, m_main.MTabPN.GetList(), x_bOnOrder, x_reserved);
        return m_main.FormViewStockPN;
    }

    /// <summary>
    /// Opens the PN details of the PN from the PN tab, then its stock window.
    /// </summary>
    private PNStockView ViewStockFromDetails(string x_strPN)
    {
        m_main.MTabPN.GetList().GoToRowWithValue("Part Number", x_strPN);
        m_main.m_ActTabPN.PNDetails(x_strPN, m_main.MTabPN.GetList());
        Click(m_main.FormPNDetails, "Show stock (DClic)");
        return m_main.FormViewStockPN;
    }

    /// <summary>
    /// "New Location" in the stock window, the place typed in the form, then "Add".
    /// </summary>
    private AddInDataBase AddLocation(PNStockView x_view, string x_strCabinet, string x_strDrawer, string x_strBox)
    {
        Click(x_view, "New Location");
        AddInDataBase l_form = m_main.FormAdd;
        l_form.SetValue("Stock", "Stock", "20", true);
        l_form.SetValue("Stock", "Cabinet/Shelf", x_strCabinet, true);
        l_form.SetValue("Stock", "Drawer", x_strDrawer, true);
        l_form.SetValue("Stock", "Box", x_strBox, true);
        Click(l_form, "Add");
        return l_form;
    }

    private int StockRows(string x_strPN)
    {
        return m_db.SendRequest("SELECT * FROM `Stock` WHERE `Part Number`=@p0", ManageDataBase.Access.Read, x_strPN).Rows.Count;
    }

    [Fact]
    public void SearchListsThePCBAsWhoseBOMHoldsThePN()
    {
        m_main.MTabPN.GetList().GoToRowWithValue("Part Number", "RES-0001");
        m_main.m_ActTabPN.SearchPNinPCBA("RES-0001", m_main.MTabPN.GetList());
        SmartSqlList l_list = List(m_main.FormSearchPNinPCBA, "m_SqlList");
        Assert.Equal(new[] { "JALVEVIK100_01A", "JALVEVIK101_01A" }, l_list.GetColumn("PCB"));
        Assert.Equal(new[] { "2", "1" }, l_list.GetColumn("Qty"));
        Assert.Equal(new[] { "R1 R2", "R7" }, l_list.GetColumn("Part Reference"));
        Assert.Equal("0603", m_main.FormSearchPNinPCBA.CurrentCase);
    }

    [Fact]
    public void SearchFilterKeepsTheMatchingPCBAs()
    {
        m_main.m_ActTabPN.SearchPNinPCBA("RES-0001", m_main.MTabPN.GetList());
        ManageFilter l_filter = (ManageFilter)m_main.FormSearchPNinPCBA.Controls["m_Filter"];
        l_filter.SetFilterValue("PCBAssembly", "Description", "sens");
        l_filter.ActValidationTextBox();
        Assert.Equal(new[] { "JALVEVIK101_01A" }, List(m_main.FormSearchPNinPCBA, "m_SqlList").GetColumn("PCB"));
        m_main.FormSearchPNinPCBA.RefreshList("1");
        Assert.Equal(2, List(m_main.FormSearchPNinPCBA, "m_SqlList").TotalRow);
    }

    /// <summary>
    /// "View BOM" on a PCBA of the search opens its BOM window; an unknown PCBA is refused.
    /// </summary>
    [Fact]
    public void ViewBOMOpensTheBOMWindowOfThePCBA()
    {
        m_main.m_ActTabPN.SearchPNinPCBA("RES-0002", m_main.MTabPN.GetList());
        List(m_main.FormSearchPNinPCBA, "m_SqlList").GoToRowWithValue("PCB", "JALVEVIK102_01A");
        Click(m_main.FormSearchPNinPCBA, "View BOM (DClic)");
        Assert.Equal("JALVEVIK102_01A", m_main.FormPCBADetails.PCBASelected);
        Assert.Equal(new[] { "RES-0002" }, m_main.FormPCBADetails.CurrentDataBOM.Rows.Cast<System.Data.DataRow>().Select(x_r => x_r["Part Number"].ToString()));

        m_main.m_ActSearchPNinPCBA.PCBADetails("JALVEVIK999_01A");
        Assert.Equal(new[] { "PCBADetails: PCBA 'JALVEVIK999_01A' not found\nPlease select a PCBA or check if it exists" }, Support.Messages);
    }

    /// <summary>
    /// The new location shows in the stock window and in the open PN details window.
    /// </summary>
    [Fact]
    public void NewLocationAddsAStockRow()
    {
        PNStockView l_view = ViewStockFromDetails("RES-0001");
        AddInDataBase l_form = AddLocation(l_view, "PT", "3", "5");
        Assert.True(l_form.IsDisposed);
        Assert.Equal("20", m_db.SendRequest("SELECT `Stock` FROM `Stock` WHERE `Part Number`='RES-0001' AND `Cabinet/Shelf`='PT' AND `Drawer`='3' AND `Box`='5'").Rows[0][0].ToString());
        Assert.Equal(new[] { "PT" }, List(l_view, "m_SqlListStock").GetColumn("Cabinet/Shelf"));
        Assert.Equal(new[] { "SHELF A", "PT" }, m_main.FormPNDetails.m_SqlListStock.GetColumn("Cabinet/Shelf"));
    }

    [Fact]
    public void NewLocationAtATakenPTPlaceIsRefused()
    {
        AddInDataBase l_form = AddLocation(ViewStock("RES-0001"), "PT", "3", "4");
        Assert.False(l_form.IsDisposed);
        Assert.Contains("'PT/3/4'", Support.Messages.Single());
        Assert.Equal(1, StockRows("RES-0001"));
        l_form.DataChanged = false;
    }

    /// <summary>
    /// A carousel place must be free of other rows (the ranges are PaterNosterTests'); other
    /// shelves are free-form.
    /// </summary>
    [Theory]
    [InlineData("CA_418_01", "10", "1", "'CA_418_01/10/1'")]
    [InlineData("CA_418_02", "10", "1", null)]
    [InlineData("SHELF B", "3", "4", null)]
    public void StockPlaceRules(string x_strCabinet, string x_strDrawer, string x_strBox, string x_strError)
    {
        AddInDataBase l_form = AddLocation(ViewStock("RES-0001"), x_strCabinet, x_strDrawer, x_strBox);
        Assert.Equal(x_strError == null ? 2 : 1, StockRows("RES-0001"));
        if (x_strError != null)
        {
            Assert.Contains(x_strError, Support.Messages.Single());
            l_form.DataChanged = false;
        }
    }

    /// <summary>
    /// Editing a location keeps its own place; with no location selected it is refused.
    /// </summary>
    [Fact]
    public void EditLocationSavesTheSelectedRow()
    {
        PNStockView l_view = ViewStock("RES-0002");
        List(l_view, "m_SqlListStock").GoToRowWithValue("Cabinet/Shelf", "PT");
        Click(l_view, "Edit Location (DClic)");
        m_main.FormAdd.SetValue("Stock", "Stock", "9", true);
        Click(m_main.FormAdd, "Modify");
        Assert.Empty(Support.Messages);
        Assert.Equal(new[] { "9", "7" }, List(l_view, "m_SqlListStock").GetColumn("Stock"));

        m_main.m_ActStockView.EditStockPN("RES-0002", null, null);
        Assert.StartsWith("Edit Location: Please select a stock location", Support.Messages.Single());
    }

    /// <summary>
    /// The window lists the stock, the parts in preparation on unsent DNs, the parts delivered
    /// beyond need on sent DNs, and the stock on order when asked; the reserved filter applies.
    /// </summary>
    [Theory]
    [InlineData(false, CheckState.Indeterminate, 2, 0)]
    [InlineData(true, CheckState.Checked, 1, 1)]
    [InlineData(true, CheckState.Unchecked, 1, 0)]
    public void StockViewListsStockInPrepPotentialReturnsAndOnOrder(bool x_bOnOrder, CheckState x_reserved, int x_iStock, int x_iOnOrder)
    {
        m_db.SendRequest("UPDATE `Stock` SET `On Order`=1, `Reserved`=1, `Part Number`='RES-0002' WHERE `Cabinet/Shelf`='SHELF A'", ManageDataBase.Access.Update);
        m_db.SendRequest("INSERT INTO `MFGorder` (`MFG Order`, `PCBA`, `Boards Qty`) VALUES (1, 'JALVEVIK100_01A', 10)", ManageDataBase.Access.Insert);
        m_db.SendRequest("INSERT INTO `BL` (`DN N°`, `MFG Order`, `Sent`) VALUES (11, 1, 0), (12, 1, 1), (13, 1, 1)", ManageDataBase.Access.Insert);
        m_db.SendRequest("INSERT INTO `BOMorder` (`PN`, `DN N°`, `Unitary Qty`, `Delivered Qty`) VALUES ('RES-0002', 11, 1, 10), ('RES-0002', 12, 1, 8), ('RES-0002', 12, 1, 5), ('RES-0002', 13, 1, 10)", ManageDataBase.Access.Insert);
        PNStockView l_view = ViewStock("RES-0002", x_bOnOrder, x_reserved);
        Assert.Equal(x_iStock, List(l_view, "m_SqlListStock").TotalRow);
        Assert.Equal(new[] { "11" }, List(l_view, "m_SqlListInPrep").GetColumn("DN N°"));
        Assert.Equal(new[] { "12" }, List(l_view, "m_SqlListPotRet").GetColumn("DN N°"));
        Assert.Equal(new[] { "3" }, List(l_view, "m_SqlListPotRet").GetColumn("Pot. Return Qty"));
        Assert.Equal(x_iOnOrder, List(l_view, "m_SqlListOnOrder").TotalRow);
    }

    /// <summary>
    /// The stock window opened from PN details walks the list PN details was opened from.
    /// </summary>
    [Fact]
    public void NextAndPreviousShowTheNeighbourPNsOfTheOpenerList()
    {
        PNStockView l_first = ViewStockFromDetails("RES-0002");
        Click(l_first, "Next >");
        Assert.True(l_first.IsDisposed);
        Assert.Equal("RES-0003", m_main.FormViewStockPN.CurrentPN);
        Assert.Equal("RES-0003", m_main.MTabPN.GetSelectedValue("Part Number"));
        Click(m_main.FormViewStockPN, "Next >");
        Assert.Equal("RES-0003", m_main.FormViewStockPN.CurrentPN);
        Click(m_main.FormViewStockPN, "< Previous");
        Click(m_main.FormViewStockPN, "< Previous");
        Assert.Equal("RES-0001", m_main.FormViewStockPN.CurrentPN);
    }

    /// <summary>
    /// In a BOM a PN takes several rows: next, in the PCBAs of a PN opened from its details,
    /// skips them to the next PN of the BOM.
    /// </summary>
    [Fact]
    public void NextSkipsTheRowsOfTheSamePN()
    {
        m_main.m_ActSearchPNinPCBA.PCBADetails("JALVEVIK100_01A");
        SmartSqlList l_bom = m_main.FormPCBADetails.m_SqlListBOM;
        l_bom.GoToRowWithValue("Part Reference", "R1");
        Click(m_main.FormPCBADetails, "View PN/MPNs (DClic)");
        Click(m_main.FormPNDetails, "Associated PCBAs");
        Click(m_main.FormSearchPNinPCBA, "Next >");
        Assert.Equal("R3", l_bom.GetData("Part Reference"));
        Assert.Equal(new[] { "JALVEVIK100_01A", "JALVEVIK102_01A" }, List(m_main.FormSearchPNinPCBA, "m_SqlList").GetColumn("PCB"));
    }
}
