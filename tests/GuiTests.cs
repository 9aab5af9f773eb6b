using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GUI;
using Tools;
using Xunit;

/// <summary>
/// The GUI controls: a smart list filtered through a ManageFilter on a real table, a RecordViewer,
/// the button layout, and the list rules the forms rest on.
/// </summary>
public class GuiTests
{
    private static ParamsSqlList PartNumberList()
    {
        return new ParamsSqlList
        {
            Tables = new[] { new Table { TableName = "PartNumber", Columns = new[] {
                new Column { Field = "Part Number", Index = 0, Width = 120 },
                new Column { Field = "Short Description", Index = 1, Width = -1 } } } },
            OrderBys = new[] { new OrderBy { TableName = "PartNumber", Field = "Part Number" } },
        };
    }

    private static ParamsTextBox[] PartNumberBoxes()
    {
        return new[] { new ParamsTextBox { TableName = "PartNumber", Field = "Part Number" }, new ParamsTextBox { TableName = "PartNumber", Field = "Short Description" } };
    }

    private static ManageDataBase PartNumberBase()
    {
        ManageDataBase l_db = Support.NewDataBase("gui");
        foreach (string[] l_pn in new[] { new[] { "R1", "Res 10k" }, new[] { "R2", "Res 1k" }, new[] { "C1", "Cap 1'u" } })
        {
            l_db.SendInsertRequest("INSERT INTO `PartNumber` (`Part Number`, `Short Description`) VALUES (@p0, @p1)", ManageDataBase.Access.Write, l_pn[0], l_pn[1]);
        }
        return l_db;
    }

    private static IEnumerable<Control> AllControls(Control x_control)
    {
        return x_control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c)));
    }

    private static void DoubleClick(SqlList x_list, Keys x_modifiers)
    {
        // Mono reads the modifier keys from its X11 keyboard state.
        object l_driver = Type.GetType("System.Windows.Forms.XplatUI, System.Windows.Forms").GetField("driver", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        object l_keyboard = l_driver.GetType().GetField("Keyboard", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance).GetValue(l_driver);
        byte[] l_state = (byte[])l_keyboard.GetType().GetField("key_state_table", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(l_keyboard);
        l_state[0x10] = (byte)(x_modifiers == Keys.Shift ? 0x80 : 0);
        l_state[0x11] = (byte)(x_modifiers == Keys.Control ? 0x80 : 0);
        try
        {
            DataGridView l_grid = x_list.Controls.OfType<DataGridView>().Single();
            typeof(DataGridView).GetMethod("OnCellDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(l_grid, new object[] { new DataGridViewCellEventArgs(0, 0) });
        }
        finally
        {
            l_state[0x10] = l_state[0x11] = 0;
        }
    }

    private static DataTable Table(int x_iRows)
    {
        DataTable l_table = new DataTable();
        l_table.Columns.Add("A");
        l_table.Columns.Add("B");
        for (int i = 1; i <= x_iRows; i++) { l_table.Rows.Add("a" + i, "b" + i); }
        return l_table;
    }

    [Fact]
    public void FilterEnterRefreshesTheSmartListWithTheTypedCondition()
    {
        ManageDataBase l_db = PartNumberBase();
        SmartSqlList l_list = new SmartSqlList { Desc = "rows" };
        l_list.m_ParamsSmartList = new ParamsSmartSqlList { HeaderHeight = 20, TextToDisplay = "Total :" };
        l_list.ConnectedDataBase = l_db;
        l_list.Params = PartNumberList();
        ManageFilter l_filter = new ManageFilter { ConnectedDatabase = l_db, Params = new ParamsFilter { NbTextBox = 2, NbColumn = 2, WidthColumn = new[] { 290, 290 } } };
        l_filter.TextBoxAssociation.AddRange(PartNumberBoxes());
        l_filter.Initialize(0);
        l_filter.ActValidationTextBox = () => l_list.RefreshAll(l_filter.Condition);
        TextBox l_description = l_filter.Controls.OfType<TextBox>().Last();
        DataGridView l_grid = l_list.Controls.OfType<DataGridView>().Single();

        l_description.Text = "Res";
        typeof(TextBox).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(l_description, new object[] { new KeyEventArgs(Keys.Enter) });
        Assert.Equal(new[] { "R1", "R2" }, l_list.GetColumn("Part Number"));
        Assert.Equal(2, l_list.TotalRow);
        Assert.Contains(AllControls(l_list), c => c.Text == "2 rows");
        Assert.Equal(120, l_grid.Columns["Part Number"].Width);
        Assert.False(l_grid.Columns["Short Description"].Visible);

        // The quote is escaped, not SQL.
        l_description.Text = "1'u";
        l_list.RefreshAll(l_filter.Condition);
        Assert.Equal(new[] { "C1" }, l_list.GetColumn("Part Number"));

        l_description.Text = "";
        Assert.Equal("", l_filter.Condition);
        l_list.RefreshAll(l_filter.Condition);
        Assert.Equal(3, l_list.TotalRow);
    }

    [Fact]
    public void RecordViewerLoadsOnShowWithThePresetFilterAndSurrounding()
    {
        ManageDataBase l_db = PartNumberBase();
        SqlListParameters l_params = new SqlListParameters { SqlList = PartNumberList(), SmartSqlList = new ParamsSmartSqlList { HeaderHeight = 20, TextToDisplay = "Record(s)" } };
        RecordViewer l_viewer = new RecordViewer(l_db, l_params, "Parts", new ParamsFilter { NbTextBox = 2, NbColumn = 2, WidthColumn = new[] { 290, 290 } }, PartNumberBoxes());
        DataTable l_printed = null;
        l_viewer.SetPrintAction = () => l_printed = l_viewer.GetSqlDataTableCopy;
        l_viewer.SetFilterValue("PartNumber", "Short Description", "Res");
        Assert.False(l_viewer.GetCheckBox1.Visible);
        try
        {
            l_viewer.Show();
            Assert.Equal("`PartNumber`.`Short Description` LIKE '%Res%'", l_viewer.GetFilter);
            AllControls(l_viewer).OfType<Button>().Single(b => b.Text == "Print").PerformClick();
            Assert.Equal(new[] { "R1", "R2" }, l_printed.Rows.Cast<DataRow>().Select(r => r["Part Number"]));

            l_viewer.SurroundingFilterCondition = new[] { "SELECT COUNT(*) AS `N` FROM (", ") AA" };
            l_viewer.RefreshData();
            Assert.Equal("2", l_viewer.GetSqlDataTableCopy.Rows[0]["N"].ToString());

            l_viewer.SetFilterValue("PartNumber", "Short Description", "");
            Assert.Equal("1", l_viewer.GetFilter);
        }
        finally
        {
            l_viewer.Close();
        }
    }

    [Fact]
    public void ButtonAreaLaysOutColumnByColumn()
    {
        Form l_form = new Form();
        Panel l_panel = new Panel();
        l_form.Controls.Add(l_panel);
        CreateButtonArea l_area = new CreateButtonArea(l_panel) { NbBtnPerCol = 2, WidthButton = 100, HeightButton = 25, PaddingHorizontal = 10, PaddingVertical = 5 };
        int l_iClicked = -1;
        List<STParamsButton> l_params = new List<STParamsButton>
        {
            new STParamsButton { m_iIndex = 0, m_bEnable = true, m_relWidth = -30, m_strBtnText = "A", m_ActButton = () => l_iClicked = 0 },
            new STParamsButton { m_iIndex = 1, m_bEnable = true, m_relWidth = -30 },
            new STParamsButton { m_iIndex = 2, m_bEnable = false, m_bHide = true },
            new STParamsButton { m_iIndex = 3, m_bEnable = true, m_relWidth = -20 },
            new STParamsButton { m_iIndex = 4, m_bEnable = false },
        };
        l_area.CreateButton(l_params.Count);
        l_area.ChangeParameter(l_params);
        l_panel.Size = l_area.GetSize();
        l_form.Show();
        try
        {
            Button[] l_buttons = l_panel.Controls.Cast<Button>().ToArray();
            // A column is as wide as its widest button, hidden ones included.
            Assert.Equal(new[] { new Rectangle(10, 5, 70, 25), new Rectangle(10, 35, 70, 25), new Rectangle(90, 5, 100, 25), new Rectangle(90, 35, 80, 25), new Rectangle(200, 5, 100, 25) },
                l_buttons.Select(b => b.Bounds));
            Assert.Equal(new Size(310, 65), l_panel.Size);
            Assert.Equal(new[] { true, true, false, true, true }, l_buttons.Select(b => b.Visible));
            Assert.Equal(new[] { true, true, false, true, false }, l_buttons.Select(b => b.Enabled));

            l_buttons[0].PerformClick();
            l_buttons[1].PerformClick();
            Assert.Equal(0, l_iClicked);

            // A short array leaves the other buttons as they are.
            l_area.EnableButton(new[] { false, false, true });
            Assert.Equal(new[] { false, false, true, true, false }, l_buttons.Select(b => b.Enabled));
            // EnableAllButton keeps the buttons whose m_bEnable is false disabled.
            l_area.EnableAllButton();
            Assert.Equal(new[] { true, true, false, true, false }, l_buttons.Select(b => b.Enabled));
        }
        finally
        {
            l_form.Close();
        }
    }

    [Fact]
    public void ListSelectionRules()
    {
        int l_iSelected = 0, l_iBound = 0;
        SmartSqlList l_list = new SmartSqlList { ActionOnList = new ActionSQlList { m_ActSelectedIndexChanged = () => l_iSelected++, m_ActDataBinded = () => l_iBound++ } };

        l_list.CurrentDataTable = Table(0);
        Assert.Null(l_list.GetData("A"));
        Assert.Equal(-1, l_list.CurrentRowSelect);
        Assert.Equal(new string[0], l_list.GetColumn("A"));
        Assert.Equal(new[] { 0, 1 }, new[] { l_iSelected, l_iBound });

        // Binding rows selects the first one and reports it once.
        l_list.CurrentDataTable = Table(3);
        Assert.Equal("a1", l_list.GetData("A"));
        Assert.Equal(new[] { 1, 2 }, new[] { l_iSelected, l_iBound });
        Assert.Null(l_list.GetPreviousData("A"));
        Assert.Equal("a2", l_list.GetNextData("A"));

        l_list.GoToRowWithValue(l_list.GetColumnName(1), "b3");
        Assert.Equal(2, l_list.CurrentRowSelect);
        Assert.Equal(2, l_iSelected);
        Assert.Null(l_list.GetNextData("A"));
        l_list.GoToRowWithValue("A", null);
        l_list.GoToRow(5, true);
        l_list.GoToRow(-1, true);
        Assert.Equal("a3", l_list.GetData("A"));
        Assert.Equal("b2", l_list.GetData(1, l_list.CurrentRowSelect - 1));
        Assert.Null(l_list.GetData(0, -1));
        Assert.Null(l_list.GetData(0, 3));
    }

    [Theory]
    [InlineData(Keys.None, "plain")]
    [InlineData(Keys.Control, "ctrl")]
    [InlineData(Keys.Shift, "shift")]
    public void DoubleClickRunsTheActionOfTheHeldKey(Keys x_modifiers, string x_strExpected)
    {
        List<string> l_run = new List<string>();
        SqlList l_list = new SqlList { CurrentDataTable = Table(1) };
        DoubleClick(l_list, x_modifiers);
        l_list.ActionOnList = new ActionSQlList
        {
            m_ActDClickSqlList = () => l_run.Add("plain"),
            m_ActDClickControlSqlList = () => l_run.Add("ctrl"),
            m_ActDClickShiftSqlList = () => l_run.Add("shift"),
        };
        DoubleClick(l_list, x_modifiers);
        Assert.Equal(new[] { x_strExpected }, l_run);
    }

    [Fact]
    public void IntTextBoxReportsNegativeValues()
    {
        IntTextBox l_box = new IntTextBox();
        l_box.m_ActNegativeValue = () => l_box.iValue = 0;
        l_box.Text = "12";
        Assert.Equal(12, l_box.iValue);
        l_box.Text = "-3";
        Assert.Equal("0", l_box.Text);
        l_box.Text = "x";
        Assert.Equal(0, l_box.iValue);
    }
}
