/*
 * Exercises the GUI controls against a throwaway database and in memory. The RecordViewer test
 * builds its list and filter parameters from the helpers and seeds three parts. It then checks the
 * SQL filter text, the printed and refreshed rows, and a wrapping query. The double-click test
 * sets Mono's X11 key-state table by reflection so that SqlList sees the wanted modifier, then
 * raises the grid's double-click.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GUI;
using Tools;
using Xunit;

/// <summary>
/// The GUI controls: a RecordViewer filtered on a real table, and the list's double-click actions.
/// </summary>
public class GuiTests
{
    private static ParamsSqlList PartNumberList()
    {
        // Two columns of PartNumber, ordered by Part Number. Short Description gets Width -1, and
        // the test below expects that column to be hidden in the grid.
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
            // Values go in as @p0/@p1 parameters, so the quote in "Cap 1'u" is stored as is for
            // the escaping check.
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
        // 0x10 and 0x11 are Keys.ShiftKey and Keys.ControlKey, and 0x80 sets the pressed bit; only
        // the modifier asked for is held.
        l_state[0x10] = (byte)(x_modifiers == Keys.Shift ? 0x80 : 0);
        l_state[0x11] = (byte)(x_modifiers == Keys.Control ? 0x80 : 0);
        try
        {
            DataGridView l_grid = x_list.Controls.OfType<DataGridView>().Single();
            // OnCellDoubleClick is protected, so it is invoked by reflection on cell (0,0), the
            // first row of Table(1).
            typeof(DataGridView).GetMethod("OnCellDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(l_grid, new object[] { new DataGridViewCellEventArgs(0, 0) });
        }
        finally
        {
            // Cleared in finally so a failing handler does not leave a modifier held for later
            // tests.
            l_state[0x10] = l_state[0x11] = 0;
        }
    }

    private static DataTable Table(int x_iRows)
    {
        DataTable l_table = new DataTable();
        l_table.Columns.Add("A");
        l_table.Columns.Add("B");
        // Rows hold "a1","b1", then "a2","b2", and so on.
        for (int i = 1; i <= x_iRows; i++) { l_table.Rows.Add("a" + i, "b" + i); }
        return l_table;
    }

    [Fact]
    public void RecordViewerLoadsOnShowWithThePresetFilterAndSurrounding()
    {
        ManageDataBase l_db = PartNumberBase();
        SqlListParameters l_params = new SqlListParameters { SqlList = PartNumberList(), SmartSqlList = new ParamsSmartSqlList { HeaderHeight = 20, TextToDisplay = "Record(s)" } };
        RecordViewer l_viewer = new RecordViewer(l_db, l_params, "Parts", new ParamsFilter { NbTextBox = 2, NbColumn = 2, WidthColumn = new[] { 290, 290 } }, PartNumberBoxes());
        DataTable l_printed = null;
        // The print action copies the displayed table, so clicking Print exposes what the viewer
        // loaded.
        l_viewer.SetPrintAction = () => l_printed = l_viewer.GetSqlDataTableCopy;
        // Set before Show; the viewer is expected to load with this filter once shown.
        l_viewer.SetFilterValue("PartNumber", "Short Description", "Res");
        Assert.False(l_viewer.GetCheckBox1.Visible);
        try
        {
            l_viewer.Show();
            Assert.Equal("`PartNumber`.`Short Description` LIKE '%Res%'", l_viewer.GetFilter);
            AllControls(l_viewer).OfType<Button>().Single(b => b.Text == "Print").PerformClick();
            // Only R1 and R2 have "Res" in their description; C1 does not match.
            Assert.Equal(new[] { "R1", "R2" }, l_printed.Rows.Cast<DataRow>().Select(r => r["Part Number"]));
            Assert.False(AllControls(l_viewer).OfType<DataGridView>().Single().Columns["Short Description"].Visible);

            // The quote is escaped, not SQL.
            l_viewer.SetFilterValue("PartNumber", "Short Description", "1'u");
            l_viewer.RefreshData();
            Assert.Equal(new[] { "C1" }, l_viewer.GetSqlDataTableCopy.Rows.Cast<DataRow>().Select(r => r["Part Number"]));

            // The two strings wrap the filtered query as a derived table, so the single C1 match
            // comes back as N = 1.
            l_viewer.SurroundingFilterCondition = new[] { "SELECT COUNT(*) AS `N` FROM (", ") AA" };
            l_viewer.RefreshData();
            Assert.Equal("1", l_viewer.GetSqlDataTableCopy.Rows[0]["N"].ToString());

            l_viewer.SetFilterValue("PartNumber", "Short Description", "");
            // An empty value drops the condition, leaving the always-true filter "1".
            Assert.Equal("1", l_viewer.GetFilter);
        }
        finally
        {
            l_viewer.Close();
        }
    }

    [Theory]
    [InlineData(Keys.None, "plain")]
    [InlineData(Keys.Control, "ctrl")]
    [InlineData(Keys.Shift, "shift")]
    public void DoubleClickRunsTheActionOfTheHeldKey(Keys x_modifiers, string x_strExpected)
    {
        List<string> l_run = new List<string>();
        SqlList l_list = new SqlList { CurrentDataTable = Table(1) };
        // This first call comes before ActionOnList is set: it must not throw, and it must add
        // nothing to l_run.
        DoubleClick(l_list, x_modifiers);
        l_list.ActionOnList = new ActionSQlList
        {
            m_ActDClickSqlList = () => l_run.Add("plain"),
            m_ActDClickControlSqlList = () => l_run.Add("ctrl"),
            m_ActDClickShiftSqlList = () => l_run.Add("shift"),
        };
        DoubleClick(l_list, x_modifiers);
        // Exactly one action ran, the one for the held key.
        Assert.Equal(new[] { x_strExpected }, l_run);
    }
}
