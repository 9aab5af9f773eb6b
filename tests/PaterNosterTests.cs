/*
 * Tests the PaterNoster stock helpers and two stock rules that the manufacturing order window
 * relies on. Each test inserts Stock rows, calls a PaterNoster, RequestSimplifier or ManageStock
 * method, and checks its result, the first line of its error, or a message collected by Support.
 * The serial tests start socat to make a linked pseudo-terminal pair. They pass one end to Drive
 * as the port and read the expected number of bytes from the other end on a background task.
 */
using System;
using System.Diagnostics;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Tools;
using Xunit;

/// <summary>
/// The SM902 pater noster (PT) and carousel (CA) stock: free locations, location checks, the
/// index export and the serial frames that drive the cabinets.
/// </summary>
public class PaterNosterTests
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so each test gets its own database from
    /// Support.NewDataBase.
    /// </summary>
    private readonly ManageDataBase m_db = Support.NewDataBase("paternoster");

    /// <summary>
    /// Inserts a Stock row with only its PN and place. The value returned by SendInsertRequest
    /// serves as the row id in the own-row check case.
    /// </summary>
    private long AddStock(string x_pn, string x_cabinet, string x_drawer, string x_box)
    {
        return m_db.SendInsertRequest("INSERT INTO `Stock` (`Part Number`, `Cabinet/Shelf`, `Drawer`, `Box`) VALUES (@p0, @p1, @p2, @p3)",
            ManageDataBase.Access.Insert, x_pn, x_cabinet, x_drawer, x_box);
    }

    [Fact]
    public void FirstEmptyPTIsTheFirstFreeBoxOfTheFirstDrawerNotFull()
    {
        // With no stock at all, the first free PT place is drawer 1, box 1.
        Assert.Equal(new[] { "1", "1" }, PaterNoster.getFirstEmptyPT(m_db));

        // Fills all 12 boxes of drawer 1. Drawer 2 then holds boxes 1, 2 and 4, so the first gap
        // is box 3, giving {"2","3"}.
        for (int l_box = 1; l_box <= 12; l_box++)
            AddStock("P1", "PT", "1", l_box.ToString());
        AddStock("P2", "PT", "2", "1");
        AddStock("P2", "PT", "2", "2");
        AddStock("P2", "PT", "2", "4");
        AddStock("P3", "CA_418_01", "2", "3");   // another cabinet does not fill PT

        Assert.Equal(new[] { "2", "3" }, PaterNoster.getFirstEmptyPT(m_db));
    }

    [Fact]
    public void FirstEmptyCAIsTheFirstDrawerWithoutStockInThatCabinet()
    {
        AddStock("P1", "CA_418_01", "1", "7");
        AddStock("P2", "CA_418_02", "2", "1");
        AddStock("P3", "PT", "2", "1");
        // Only drawer 1 of CA_418_01 holds stock. The drawer 2 rows sit in another carousel and in
        // PT, so the answer is drawer 2, box 1.
        Assert.Equal(new[] { "2", "1" }, PaterNoster.getFirstEmptyCA(m_db, "CA_418_01"));

        // Fills drawers 1 to 45 of CA_418_03, one row per value of the seq_1_to_45 table.
        m_db.SendRequest("INSERT INTO `Stock` (`Part Number`, `Cabinet/Shelf`, `Drawer`, `Box`) SELECT 'P4', 'CA_418_03', `seq`, '1' FROM `seq_1_to_45`", ManageDataBase.Access.Insert);
        // With all 45 drawers of an S45 carousel taken, the drawer returned is the empty string.
        Assert.Equal("", PaterNoster.getFirstEmptyCA(m_db, "CA_418_03", PaterNoster.CarouselSize.S45)[0]);
    }

    /// <summary>
    /// PT drawers range over 1..42 and boxes over 1..12, and a non-numeric drawer gets the range
    /// message. 5/3 is refused unless the checked row is P1's own row, whose id is passed. 5/4 is
    /// only taken in a carousel, so PT accepts it.
    /// </summary>
    [Theory]
    [InlineData("43", "1", false, "PT Stock Location drawer '43' is not within range [1..42]")]
    [InlineData("x", "1", false, "PT Stock Location drawer 'x' is not within range [1..42]")]
    [InlineData("5", "13", false, "PT Stock Location box '13' is not within range [1..12]")]
    [InlineData("5", "3", false, "Stock Location 'PT/5/3' for this PN located in PT also exists in PT for PN [P1]")]
    [InlineData("5", "3", true, null)]
    [InlineData("5", "4", false, null)]
    public void CheckNewPTStockRefusesOutOfRangeAndTakenLocations(string x_drawer, string x_box, bool x_ownRow, string x_error)
    {
        string l_id = AddStock("P1", "PT", "5", "3").ToString();
        AddStock("P2", "CA_418_01", "5", "4");

        string l_error = PaterNoster.CheckNewPTStock(m_db, x_drawer, x_box, x_ownRow ? l_id : "");

        // Compares only the first line of the error, with trailing spaces and periods trimmed. A
        // null error means the place is accepted.
        Assert.Equal(x_error, l_error?.Split('\n')[0].TrimEnd(' ', '.'));
    }

    /// <summary>
    /// With S45, drawers run 1..45 and boxes 1..90. 45/89 counts as free because its row is in
    /// CA_418_02, not CA_418_01.
    /// </summary>
    [Theory]
    [InlineData("46", "1", "CA Stock Location drawer '46' is not within range [1..45]")]
    [InlineData("45", "91", "CA Stock Location box '91' is not within range [1..90]")]
    [InlineData("45", "90", "Stock Location 'CA_418_01/45/90' for this PN located in CA also exists in CA for PN [P1]")]
    [InlineData("45", "89", null)]
    public void CheckNewCAStockFollowsTheCarouselSize(string x_drawer, string x_box, string x_error)
    {
        AddStock("P1", "CA_418_01", "45", "90");
        AddStock("P2", "CA_418_02", "45", "89");

        string l_error = PaterNoster.CheckNewCAStock(m_db, "CA_418_01", x_drawer, x_box, "", PaterNoster.CarouselSize.S45);

        Assert.Equal(x_error, l_error?.Split('\n')[0].TrimEnd(' ', '.'));
    }

    [Fact]
    public void ExportPaterNosterIndexWritesThePTStockAndKeepsAnOldFileOnCancel()
    {
        m_db.SendInsertRequest("INSERT INTO `PartNumber` (`Part Number`, `Value`, `Case`) VALUES ('P1', '10k', '0402'), ('P2', '1u', '0603')", ManageDataBase.Access.Insert);
        AddStock("P1", "PT", "5", "3");
        AddStock("P2", "CA_418_01", "7", "2");
        string l_dir = Path.Combine(Path.GetTempPath(), "epdb_ptindex_" + Guid.NewGuid().ToString("N"));

        string l_file = PaterNoster.ExportPaterNosterIndex(m_db, "P1", l_dir);
        try
        {
            // Only the PT row of P1 appears, so the count line is 1. The carousel row of P2 is
            // left out.
            Assert.Equal("@ VERSION 8.2.0\r\n03.01.2018\r\n1\r\n\"P1\",\"10k\",\"0402\",20503,F,1,1,10,0,0,\"\"\r\n", File.ReadAllText(l_file));

            // The file now exists, so the export asks about overwriting it. Answering Cancel makes
            // it return null and leave the existing content.
            Support.Answer(DialogResult.Cancel);
            File.WriteAllText(l_file, "old");
            Assert.Null(PaterNoster.ExportPaterNosterIndex(m_db, "P1", l_dir));
            Assert.Equal("old", File.ReadAllText(l_file));
            Assert.Contains(Support.Messages, x_m => x_m.Contains("'PaterNoster.sdx' already exists"));
        }
        finally
        {
            // Runs even when an assertion fails, so no export files are left in the temp folder.
            File.Delete(l_file);
            Directory.Delete(l_dir, true);
        }
    }

    /// <summary>
    /// Drives through one end of a socat pseudo-terminal pair and returns the bytes that came out
    /// of the other end.
    /// </summary>
    private static string DriveThroughPty(string x_cabinet, string x_drawer, string x_box, int x_iNbBytes)
    {
        // A unique folder per call keeps the socat links of different runs apart.
        string l_dir = Path.Combine(Path.GetTempPath(), "epdb_pty_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(l_dir);
        string l_port = Path.Combine(l_dir, "x1"), l_peer = Path.Combine(l_dir, "x2");
        // socat creates two raw, no-echo pseudo-terminals linked at x1 and x2. Bytes written to
        // one come out of the other.
        Process l_socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={l_port} pty,raw,echo=0,link={l_peer}") { UseShellExecute = false });
        try
        {
            // Waits up to 100 × 50 ms = 5 s for socat to create both links.
            for (int i = 0; i < 100 && !(File.Exists(l_port) && File.Exists(l_peer)); i++)
                Thread.Sleep(50);
            using (FileStream l_in = new FileStream(l_peer, FileMode.Open, FileAccess.Read))
            {
                byte[] l_bytes = new byte[x_iNbBytes];
                int l_iRead = 0;
                // The reader starts before Drive writes, so no byte is missed. It stops after
                // x_iNbBytes bytes or at end of stream.
                Task l_reader = Task.Run(() =>
                {
                    int l_n;
                    while (l_iRead < x_iNbBytes && (l_n = l_in.Read(l_bytes, l_iRead, x_iNbBytes - l_iRead)) > 0)
                        l_iRead += l_n;
                });
                // Mono opens the pseudo-terminal as a serial port through stubs/SM902/serialpty.c,
                // preloaded by .ci/run.
                Assert.True(PaterNoster.Drive(x_cabinet, x_drawer, x_box, l_port));
                // Bounds the wait to 5 s. Whatever was read by then is returned, so a short frame
                // fails the caller's comparison instead of hanging.
                l_reader.Wait(5000);
                return Encoding.ASCII.GetString(l_bytes, 0, l_iRead);
            }
        }
        finally
        {
            // Killing socat removes the pseudo-terminals before their folder is deleted.
            l_socat.Kill();
            l_socat.WaitForExit();
            Directory.Delete(l_dir, true);
        }
    }

    [Fact]
    public void DrivePTSendsTheBoxFrameThenTheDrawerFrame()
    {
        // PT takes two frames, STX 'L' box ETX and then STX 'A' drawer ETX, 4 + 4 = 8 bytes for
        // drawer 5, box 3.
        Assert.Equal("\u0002L3\x03" + "\u0002A5\x03", DriveThroughPty("PT", "5", "3", 8));
    }

    /// <summary>
    /// A carousel frame has no STX: 'A', the drawer in hex (42 → "2A"), a two-hex-digit checksum
    /// and ETX, 6 bytes.
    /// </summary>
    [Fact]
    public void DriveCarouselSendsTheDrawerInHexWithItsChecksum()
    {
        // CRC-8/MAXIM of "A2A" is 0x3E; the box is not checked nor sent.
        Assert.Equal("A2A3E\x03", DriveThroughPty("CA_418_01", "42", "x", 6));
    }

    /// <summary>
    /// In Drive, PT allows drawers 1..42 and boxes 1..12 and carousels allow drawers 1..90. Drawer
    /// 0 gets the message without a range.
    /// </summary>
    [Theory]
    [InlineData("PT", "43", "1", "The drawer '43' is not compatible with the Pater Noster format (byte range = [1..42])")]
    [InlineData("CA_418_01", "91", "1", "The drawer '91' is not compatible with the Carousel format (byte range = [1..90])")]
    [InlineData("PT", "0", "1", "The drawer '0' is not compatible with the Pater Noster/Carousel format")]
    [InlineData("PT", "5", "13", "The box '13' is not compatible with the Pater Noster format (byte range = [1..12])")]
    public void DriveRefusesAnOutOfRangeLocation(string x_cabinet, string x_drawer, string x_box, string x_message)
    {
        // The port path does not exist. The test only checks that Drive returns false and shows
        // the range message.
        Assert.False(PaterNoster.Drive(x_cabinet, x_drawer, x_box, "/nonexistent/port"));
        Assert.Contains(Support.Messages, x_m => x_m.Contains(x_message));
    }
}

/// <summary>
/// Stock and delivery-note rules that the manufacturing order window rests on.
/// </summary>
public class StockRulesTests
{
    /// <summary>
    /// Each test gets its own database, as in PaterNosterTests.
    /// </summary>
    private readonly ManageDataBase m_db = Support.NewDataBase("stockrules");

    [Fact]
    public void IsDNSentTellsAMissingDNApart()
    {
        // DN 1 is not sent and DN 2 is sent. DN 3 has no row.
        m_db.SendRequest("INSERT INTO `BL` (`DN N°`, `MFG Order`, `Sent`) VALUES (1, 1, 0), (2, 1, 1)", ManageDataBase.Access.Insert);
        RequestSimplifier l_rs = new RequestSimplifier(m_db);

        // IsDNSent gives 0 for unsent, 1 for sent and -1 for a DN with no row.
        Assert.Equal(new[] { 0, 1, -1 }, new[] { l_rs.IsDNSent("1"), l_rs.IsDNSent("2"), l_rs.IsDNSent("3") });
    }

    /// <summary>
    /// P1 rows: 10 plain, 5 on order for 'X', 7 on order for 'Y', 3 in PT and 2 reserved. Criteria
    /// "X" keeps the 5 and drops the 7, giving 20. PT unchecked drops the 3. Empty criteria keeps
    /// both on-order rows. A Checked filter keeps only matching rows: 5, 3 or 2.
    /// </summary>
    [Theory]
    [InlineData(CheckState.Indeterminate, "X", CheckState.Indeterminate, CheckState.Indeterminate, 10 + 5 + 3 + 2)]
    [InlineData(CheckState.Indeterminate, "X", CheckState.Indeterminate, CheckState.Unchecked, 10 + 5 + 2)]
    [InlineData(CheckState.Indeterminate, "", CheckState.Indeterminate, CheckState.Indeterminate, 10 + 5 + 7 + 3 + 2)]
    [InlineData(CheckState.Checked, "X", CheckState.Indeterminate, CheckState.Indeterminate, 5)]
    [InlineData(CheckState.Unchecked, "", CheckState.Unchecked, CheckState.Checked, 3)]
    [InlineData(CheckState.Indeterminate, "", CheckState.Checked, CheckState.Indeterminate, 2)]
    public void SumStockPNCountsOnlyTheStockThatPassesTheFilter(CheckState x_onOrder, string x_onOrderCriteria, CheckState x_reserved, CheckState x_pt, int x_expected)
    {
        m_db.SendRequest("INSERT INTO `Stock` (`Part Number`, `Stock`, `Cabinet/Shelf`, `On Order`, `Reserved`, `PCBA prod.`) VALUES " +
            "('P1', 10, 'A1', 0, 0, NULL), ('P1', 5, 'A1', 1, 0, 'X'), ('P1', 7, 'A1', 1, 0, 'Y'), ('P1', 3, 'PT', 0, 0, NULL), ('P1', 2, 'A2', 0, 1, NULL), ('P2', 100, 'A1', 0, 0, NULL)",
            ManageDataBase.Access.Insert);
        ManageStock.ExtraFilter l_filter = new ManageStock.ExtraFilter { m_onOrder = x_onOrder, m_onOrderCriteria = x_onOrderCriteria, m_reserved = x_reserved, m_reservedCriteria = "", m_paterNoster = x_pt };

        DataTable l_dt = new ManageStock(m_db).SumStockPN(new[] { "P1" }, l_filter);

        // No message was raised, so the sum query ran without error.
        Assert.Empty(Support.Messages);
        // P2's 100 is never counted because only P1 was asked for.
        Assert.Equal(x_expected, Convert.ToInt32(l_dt.Rows.Cast<DataRow>().Single(x_r => (string)x_r["Part Number"] == "P1")["Stock Qty"]));
    }
}
