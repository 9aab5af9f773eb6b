/*
 * Drives the delivery-note check and return dialogs of MainForm against a per-class test database
 * and asserts the BOMorder, BOMorderPT and Stock rows they leave. The constructor seeds the rows,
 * a test may add BOMorder rows, and then it calls Start, which writes a temporary ini file and
 * opens the main window logged in. Dispose closes that window and deletes the file. Dialogs are
 * driven from the test thread with PerformClick. The modal PNChooseStockBox is driven instead by
 * an Application.Idle handler that ClickInChooseStockBox queues beforehand. Value and BOMorderRows
 * read the results back as strings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using EPDB_GalbelorPartDataBase;
using GUI;
using Tools;
using Xunit;

/// <summary>
/// The parts of a delivery note: checked from stock into the DN (PNCheckBox), moved to a PT
/// location (PNChooseStockBox, which also drives the SM902), and returned to stock (PNreturnBox).
/// </summary>
public class CheckReturnTests : IDisposable
{
    private readonly ManageDataBase m_db = Support.NewDataBase("check");
    /// <summary>
    /// A GUID in the name gives each test instance its own ini file, which Dispose deletes.
    /// </summary>
    private readonly string m_strIni = Path.Combine(Path.GetTempPath(), "epdb_check_" + Guid.NewGuid().ToString("N") + ".ini");
    private readonly long m_lStockID, m_lPTStockID;
    /// <summary>
    /// Null until Start runs; Dispose closes it only when it was started and is still open.
    /// </summary>
    private MainForm m_main;

    /// <summary>
    /// PCBA PCB1 takes 2 x P1 and 1 x P2 a board; order 1 is for 10 boards, DN 1 is in
    /// preparation and DN 2 is sent. P1 has 100 parts at A1/1/1 and an empty PT/5/3.
    /// </summary>
    public CheckReturnTests()
    {
        m_db.SendRequest("INSERT INTO `UserRights` VALUES ('admin', 'admin', 1, 1, 1, 1, 1, 1)", ManageDataBase.Access.Insert);
        m_db.SendRequest("INSERT INTO `PartNumber` (`Part Number`) VALUES ('P1'), ('P2')", ManageDataBase.Access.Insert);
        m_db.SendRequest("INSERT INTO `PCBAssembly` (`PCB`) VALUES ('PCB1')", ManageDataBase.Access.Insert);
        m_db.SendRequest("INSERT INTO `BOM` (`PCB`, `Part Number`, `Quantity`) VALUES ('PCB1', 'P1', 2), ('PCB1', 'P2', 1)", ManageDataBase.Access.Insert);
        m_db.SendRequest("INSERT INTO `MFGorder` (`MFG Order`, `PCBA`, `Boards Qty`) VALUES (1, 'PCB1', 10)", ManageDataBase.Access.Insert);
        m_db.SendRequest("INSERT INTO `BL` (`DN N°`, `MFG Order`, `Sent`) VALUES (1, 1, 0), (2, 1, 1)", ManageDataBase.Access.Insert);
        // The A1/1/1 row is inserted before the PT row, so its ID is the lower one and
        // GROUP_CONCAT ... ORDER BY ID lists its stock first, as in "80,0".
        m_lStockID = m_db.SendInsertRequest("INSERT INTO `Stock` (`Part Number`, `Stock`, `Cabinet/Shelf`, `Drawer`, `Box`) VALUES ('P1', 100, 'A1', '1', '1')", ManageDataBase.Access.Insert);
        m_lPTStockID = m_db.SendInsertRequest("INSERT INTO `Stock` (`Part Number`, `Stock`, `Cabinet/Shelf`, `Drawer`, `Box`) VALUES ('P1', 0, 'PT', '5', '3')", ManageDataBase.Access.Insert);
    }

    public void Dispose()
    {
        if (m_main != null && !m_main.IsDisposed)
        {
            m_main.CloseAlert = false;
            m_main.Close();
        }
        // Cleared so the hook no longer refers to this test's closed window.
        Global.ActionOnUserAccessReset = null;
        // Restores the default OK answer that ClickInChooseStockBox switched to None.
        Support.Answer(DialogResult.OK);
        File.Delete(m_strIni);
    }

    /// <summary>
    /// Starts the program on the test database (the SM902 PT port given), logged in as admin.
    /// </summary>
    private void Start(string x_strPTPort = "/nonexistent/SM902PT")
    {
        // SM902 driving is enabled in every test and only the PT port varies. The default PT port
        // and the CA port are paths that do not exist.
        // ChooseStockBoxDrivesThePTToTheSelectedLocation passes a pseudo-terminal instead, to
        // capture what is written.
        File.WriteAllText(m_strIni, $"[DataBase]\nServer={Support.Server}\nPort=3306\nName=EPDB_t_check\n[Hardware]\nSM902driveEnable=true\nSM902PTdrivePort={x_strPTPort}\nSM902CAdrivePort=/nonexistent/SM902CA\n");
        m_main = Support.StartLoggedIn(() => new MainForm(new IniParameters(m_strIni)));
    }

    /// <summary>
    /// Depth-first walk: each control comes before its own children, down to any depth.
    /// </summary>
    private static IEnumerable<Control> All(Control x_parent) => x_parent.Controls.Cast<Control>().SelectMany(x_c => new[] { x_c }.Concat(All(x_c)));

    private static void Click(Form x_form, string x_strText)
    {
        // First throws InvalidOperationException when no button carries that text, so the test
        // fails rather than clicking nothing.
        All(x_form).OfType<Button>().First(x_b => x_b.Text == x_strText).PerformClick();
    }

    /// <summary>
    /// Clicks these buttons, in order, in the PNChooseStockBox dialog once it is open; any other
    /// dialog is answered OK.
    /// </summary>
    private static void ClickInChooseStockBox(params string[] x_astrTexts)
    {
        // One text is consumed per Idle event, so each click happens after the previous one has
        // been processed.
        Queue<string> l_texts = new Queue<string>(x_astrTexts);
        Support.Answer(DialogResult.None);
        // Declared before it is assigned so the lambda can remove itself from Application.Idle.
        EventHandler l_click = null;
        l_click = (s, e) =>
        {
            // ToList copies the matches before their DialogResult is set, since setting it closes
            // a modal form and changes Application.OpenForms.
            foreach (Form l_form in Application.OpenForms.Cast<Form>().Where(x_f => x_f.Modal && !(x_f is PNChooseStockBox)).ToList())
                l_form.DialogResult = DialogResult.OK;
            PNChooseStockBox l_box = Application.OpenForms.OfType<PNChooseStockBox>().FirstOrDefault();
            // Later Idle events keep waiting until the box exists and is visible; with no text
            // left the handler does nothing.
            if (l_box == null || !l_box.Visible || l_texts.Count == 0)
                return;
            string l_strText = l_texts.Dequeue();
            Button l_button = All(l_box).OfType<Button>().First(x_b => x_b.Text == l_strText);
            // A button that does not show in full in the box cannot be clicked: the box is closed.
            bool l_bShown = l_box.ClientRectangle.Contains(l_box.RectangleToClient(l_button.RectangleToScreen(l_button.ClientRectangle)));
            // The handler unhooks itself after the last queued text, or when the box is closed for
            // a hidden button, so leftover texts never reach a later box.
            if (l_texts.Count == 0 || !l_bShown)
                Application.Idle -= l_click;
            if (l_bShown)
                l_button.PerformClick();
            else
                l_box.Close();
        };
        // Subscribed before the caller opens the modal box, whose own message loop then raises
        // Application.Idle.
        Application.Idle += l_click;
    }

    private static ManageStock.ExtraFilter NoPTStock
    {
        get { return new ManageStock.ExtraFilter { m_onOrder = CheckState.Indeterminate, m_reserved = CheckState.Indeterminate, m_paterNoster = CheckState.Unchecked }; }
    }

    private string Value(string x_strRequest)
    {
        // Returns the first column of the first row, so the query has to return at least one row.
        return m_db.SendRequest(x_strRequest).Rows[0][0].ToString();
    }

    private string BOMorderRows()
    {
        // Each BOMorder row becomes PN,DN N°,Unitary Qty,Delivered Qty,Returned,SuppliedMFR in N°
        // order, and the rows are joined by ';'. An empty table gives "", as
        // CancelledPTChoiceChangesNothing expects. CONCAT_WS skips NULL values, so a NULL column
        // would shorten its row.
        return string.Join(";", m_db.SendRequest("SELECT CONCAT_WS(',', `PN`, `DN N°`, `Unitary Qty`, `Delivered Qty`, `Returned`, `SuppliedMFR`) FROM `BOMorder` ORDER BY `N°`")
            .Rows.Cast<System.Data.DataRow>().Select(x_r => x_r[0].ToString()));
    }

    /// <summary>
    /// The box also lists the potential returns of the PCBA given (the sent DN 2 has 5 too many).
    /// </summary>
    [Fact]
    public void CheckTakesTheQuantityFromTheSelectedStockIntoTheDN()
    {
        // Sent DN 2 already delivered 25 parts at 2 a board, and 10 boards × 2 is 20, so the list
        // is expected to show 5.
        m_db.SendRequest("INSERT INTO `BOMorder` (`PN`, `DN N°`, `Unitary Qty`, `Delivered Qty`) VALUES ('P1', 2, 2, 25)", ManageDataBase.Access.Insert);
        Start();
        m_main.m_ActMfrOrder.CheckPrepPN("P1", 20, "1", "1", -1, NoPTStock, false, "PCB1");
        PNCheckBox l_box = m_main.FormPNCheckBox;
        Assert.Equal("5", All(l_box).OfType<SmartSqlList>().Last().GetData("Potential returned Qty"));
        // 15 replaces the 20 asked for: the new DN 1 row gets Delivered Qty 15 and A1/1/1 falls
        // from 100 to 85.
        All(l_box).OfType<IntTextBox>().Single().iValue = 15;
        Click(l_box, "OK");

        Assert.True(l_box.IsDisposed);
        Assert.Equal("P1,2,2,25,0,0;P1,1,2,15,0,0", BOMorderRows());
        Assert.Equal("85", Value("SELECT `Stock` FROM `Stock` WHERE `ID`=" + m_lStockID));
        // Without the PT move no BOMorderPT row is written.
        Assert.Empty(m_db.SendRequest("SELECT * FROM `BOMorderPT`").Rows);
    }

    [Fact]
    public void CheckToPTRecordsTheMoveToThePTLocationChosen()
    {
        Start();
        m_main.m_ActMfrOrder.CheckPrepPN("P1", 20, "1", "1", -1, NoPTStock, true, "");
        // Queued before OK is clicked on the check box, because that click opens the modal
        // PNChooseStockBox and only returns once it closes.
        ClickInChooseStockBox("OK");
        Click(m_main.FormPNCheckBox, "OK");

        // The 20 parts leave A1/1/1 (100 down to 80) for DN 1 and the PT row keeps 0. BOMorderPT
        // records the source and destination stock IDs of the move.
        Assert.Equal("P1,1,2,20,0,0", BOMorderRows());
        Assert.Equal($"P1,1,2,20,{m_lStockID},{m_lPTStockID}", Value("SELECT CONCAT_WS(',', `PN`, `DN N°`, `Unitary Qty`, `Delivered Qty`, `Stock ID`, `MovedToPTStockID`) FROM `BOMorderPT`"));
        Assert.Equal("80,0", Value("SELECT GROUP_CONCAT(`Stock` ORDER BY `ID`) FROM `Stock`"));
    }

    [Fact]
    public void CancelledPTChoiceChangesNothing()
    {
        Start();
        m_main.m_ActMfrOrder.CheckPrepPN("P1", 20, "1", "1", -1, NoPTStock, true, "");
        ClickInChooseStockBox("Cancel");
        Click(m_main.FormPNCheckBox, "OK");

        // Cancelling the PT choice leaves the check box open.
        Assert.False(m_main.FormPNCheckBox.IsDisposed);
        Assert.Equal("", BOMorderRows());
        Assert.Equal("100,0", Value("SELECT GROUP_CONCAT(`Stock` ORDER BY `ID`) FROM `Stock`"));
    }

    /// <summary>
    /// A refused quantity gives its message and changes neither the stock nor the DN. Back in
    /// stock works on the prepared row (30 parts) and puts its parts back.
    /// </summary>
    [Theory]
    [InlineData(0, false, "The quantity must be greater than 0")]
    [InlineData(101, false, "Not enough parts at this location: 100 in stock for a quantity of 101")]
    [InlineData(31, true, "Only 30 prepared part(s) can be put back in stock")]
    [InlineData(30, true, null)]
    public void CheckRefusesAQuantityItCannotTake(int x_iQty, bool x_bBackInStock, string x_strMessage)
    {
        // A row of 30 parts already prepared on DN 1; back in stock works on this row.
        long l_lBOMorder = m_db.SendInsertRequest("INSERT INTO `BOMorder` (`PN`, `DN N°`, `Unitary Qty`, `Delivered Qty`) VALUES ('P1', 1, 2, 30)", ManageDataBase.Access.Insert);
        Start();
        // Back in stock passes the prepared row's ID, otherwise -1. The quantity passed is 0, and
        // the test sets the real one in the box.
        m_main.m_ActMfrOrder.CheckPrepPN("P1", 0, "1", "1", x_bBackInStock ? (int)l_lBOMorder : -1, NoPTStock, false, "");
        PNCheckBox l_box = m_main.FormPNCheckBox;
        All(l_box).OfType<IntTextBox>().Single().iValue = x_iQty;
        All(l_box).OfType<CheckBox>().Single().Checked = x_bBackInStock;
        Click(l_box, "OK");

        // Accepted case: putting 30 back takes Delivered Qty from 30 to 0 and the A1/1/1 stock
        // from 100 to 130.
        if (x_strMessage == null)
        {
            Assert.Equal("P1,1,2,0,0,0", BOMorderRows());
            Assert.Equal("130", Value("SELECT `Stock` FROM `Stock` WHERE `ID`=" + m_lStockID));
            return;
        }
        Assert.Contains(Support.Messages, x_m => x_m.Contains(x_strMessage));
        Assert.False(l_box.IsDisposed);
        Assert.Equal("P1,1,2,30,0,0", BOMorderRows());
        Assert.Equal("100", Value("SELECT `Stock` FROM `Stock` WHERE `ID`=" + m_lStockID));
    }

    [Fact]
    public void ChooseStockBoxDrivesThePTToTheSelectedLocation()
    {
        string l_dir = Path.Combine(Path.GetTempPath(), "epdb_pty_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(l_dir);
        string l_port = Path.Combine(l_dir, "x1"), l_peer = Path.Combine(l_dir, "x2");
        // socat links two raw, non-echoing pseudo-terminals: the program writes to x1 as its PT
        // port and the test reads what comes out at x2.
        Process l_socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={l_port} pty,raw,echo=0,link={l_peer}") { UseShellExecute = false });
        try
        {
            // Polls up to 100 × 50 ms, about 5 s, for socat to create both links, then goes on
            // either way.
            for (int i = 0; i < 100 && !(File.Exists(l_port) && File.Exists(l_peer)); i++)
                Thread.Sleep(50);
            Start(l_port);
            using (FileStream l_in = new FileStream(l_peer, FileMode.Open, FileAccess.Read))
            {
                // Eight bytes is the length of the two frames expected below, each one STX, two
                // characters and ETX.
                byte[] l_bytes = new byte[8];
                int l_iRead = 0;
                Task l_reader = Task.Run(() =>
                {
                    int l_n;
                    // Loops because one Read may return fewer bytes than asked. It stops at 8
                    // bytes or at the end of the stream, and l_iRead holds the count actually
                    // received.
                    while (l_iRead < l_bytes.Length && (l_n = l_in.Read(l_bytes, l_iRead, l_bytes.Length - l_iRead)) > 0)
                        l_iRead += l_n;
                });
                // The drive button sends the move to the PT, then Cancel closes the box without a
                // choice.
                ClickInChooseStockBox("SM902 Drive", "Cancel");

                // Cancel makes ChoosePTStock return null.
                Assert.Null(m_main.m_ActPNCheckBox.ChoosePTStock("P1", "20 x P1 from A1/1/1"));
                // Waits up to 5 s; if fewer bytes came, the comparison below fails on the shorter
                // string.
                l_reader.Wait(5000);
                Assert.Equal("\u0002L3\x03" + "\u0002A5\x03", Encoding.ASCII.GetString(l_bytes, 0, l_iRead));
            }
        }
        finally
        {
            // socat is killed even when an assertion fails, so its pseudo-terminals do not outlive
            // the test.
            l_socat.Kill();
            l_socat.WaitForExit();
            Directory.Delete(l_dir, true);
        }
    }

    [Fact]
    public void ReturnPutsTheQuantityBackInTheSelectedStock()
    {
        m_db.SendRequest("INSERT INTO `BOMorder` (`PN`, `DN N°`, `Unitary Qty`, `Delivered Qty`) VALUES ('P1', 2, 2, 25)", ManageDataBase.Access.Insert);
        Start();
        m_main.m_ActMfrOrder.ReturnPNs("P1", "PCB1", 5, "2", "1", new SmartSqlList());
        PNreturnBox l_box = m_main.FormPNReturnBox;
        // The box is expected to preselect the A1/1/1 stock row.
        Assert.Equal(m_lStockID.ToString(), l_box.strStockID);
        Click(l_box, "OK");

        Assert.True(l_box.IsDisposed);
        // Returned goes to 1 on the DN 2 row, and the 5 parts raise A1/1/1 from 100 to 105.
        Assert.Equal("P1,2,2,25,1,0", BOMorderRows());
        Assert.Equal("105", Value("SELECT `Stock` FROM `Stock` WHERE `ID`=" + m_lStockID));
    }

    [Fact]
    public void CleanAllSetsEveryPotentialReturnOfTheDNReturnedWithoutStockChange()
    {
        // Three rows: DN 2's P1 with 25 (5 more than 10 boards × 2), DN 2's P2 with 10 (exactly 10
        // × 1), and DN 1's P1 with 3 on the unsent DN.
        m_db.SendRequest("INSERT INTO `BOMorder` (`PN`, `DN N°`, `Unitary Qty`, `Delivered Qty`) VALUES ('P1', 2, 2, 25), ('P2', 2, 1, 10), ('P1', 1, 2, 3)", ManageDataBase.Access.Insert);
        Start();
        m_main.m_ActMfrOrder.ReturnPNs("P1", "PCB1", 5, "2", "1", new SmartSqlList());
        Click(m_main.FormPNReturnBox, "Clean All");

        Assert.Contains(Support.Messages, x_m => x_m.Contains("'1' potential return part(s) have been returned automatically"));
        // Only the DN 2 P1 row gets Returned 1, matching the count of 1 in the message, and no
        // stock moves: "100,0".
        Assert.Equal("P1,2,2,25,1,0;P2,2,1,10,0,0;P1,1,2,3,0,0", BOMorderRows());
        Assert.Equal("100,0", Value("SELECT GROUP_CONCAT(`Stock` ORDER BY `ID`) FROM `Stock`"));
    }
}
