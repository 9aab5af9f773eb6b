using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EPDB_GalbelorPartDataBase;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Tools;
using Xunit;

/// <summary>
/// The jobs of the PCBA tab and of the BOM window (PCBADetails), clicked in the main window. The
/// code's Windows paths (V:\EnCours, L:\PCB_lib) reach the drive stand-in stubs/iomap, which the
/// run preloads; the CAD programs, ssh and the desktop opener are the stand-ins of stubs/, which
/// append what they were asked to $EPDB_STUBLOG.
/// </summary>
public class PCBAJobsTests : IDisposable
{
    private const string PCB = "JALVEVIK901_01_01A";
    private const string Board = @"V:\EnCours\JALVEVIK901_01";
    private const string A60 = Board + @"\A60\";
    private const string Allegro = Board + @"\allegro\JALVEVIK901_01_01A";
    private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
    private static readonly string Dir = Path.Combine(Path.GetTempPath(), "epdb-pcba-tests");
    private static readonly string Log = Path.Combine(Dir, "stubs.log");
    private static readonly string[] BOMSheet = { "Item Number|Quantity|Part Reference|Value|Part Number|PCB Footprint|Short Description",
        "1|1|R1|10k|P1|R0402|RES 10k", "1|1|R2|10k|P1|R0402|RES 10k", "2|1|C1|100nF|P2|C0402|CAP 100nF" };

    private readonly ManageDataBase m_db = Support.NewDataBase("pcba");
    private readonly string m_strCurrentDir = Environment.CurrentDirectory;
    private readonly string m_strPath = Environment.GetEnvironmentVariable("PATH");
    private readonly Queue<object> m_answers = new Queue<object>();
    private readonly List<Form> m_answered = new List<Form>();
    private readonly List<string> m_messages = new List<string>();
    private DialogResult m_default;
    private MainForm m_main;

    public PCBAJobsTests()
    {
        Assert.True((Environment.GetEnvironmentVariable("LD_PRELOAD") ?? "").Contains("iomap.so"), "stubs/iomap/iomap.so must be preloaded");
        CleanUp();
        foreach (string l_strDir in new[] { Dir, @"V:\Archives", A60, Allegro + @"\PDF", @"L:\PCB_lib\pcbenv\capture", @"L:\PCB_lib\templates\artwork\params" })
            Directory.CreateDirectory(l_strDir);
        foreach (string l_strFile in new[] { A60 + "JALVEVIK901_01_01A_A60.opj", A60 + "JALVEVIK901_01_01A_A60.dsn", A60 + "JALVEVIK901_01_01a_a60.pdf", A60 + "old.bak",
            Allegro + ".brd", Allegro + @"\PDF\JALVEVIK901_01_01A.pdf", Allegro + @"\JALVEVIK901_01_01A-a56-PCB technical specification.pdf",
            @"L:\PCB_lib\pcbenv\capture\new_jalvevik_pcb_01a_A60.DSN", @"L:\PCB_lib\templates\artwork\params\nc_param.txt",
            @"L:\PCB_lib\templates\artwork\params\art_param.txt", @"L:\PCB_lib\templates\artwork\params\ncroutebits.txt" })
            File.WriteAllText(l_strFile, "JALVEVIK901_01_01A_A60 JALVEVIK901_01 " + Board);
        File.WriteAllText(@"L:\PCB_lib\pcbenv\capture\new_jalvevik_pcb_01a_A60.opj", "new_jalvevik_pcb_01A_A60.DSN new_jalvevik_pcb");

        Sql("INSERT INTO `UserRights` VALUES ('admin', 'admin', 1, 1, 1, 1, 1, 1)");
        Sql("INSERT INTO `PartNumber` (`Part Number`, `Value`, `Short Description`, `PCB_Footprint`, `ALT_SYMBOLS`) VALUES "
            + "('P1', '10k', 'RES 10k', 'R0402', 'R0402_HD'), ('P2', '100nF', 'CAP 100nF', 'C0402', ''), ('P3', 'IC', 'MCU', 'SOIC8', '')");
        Sql("INSERT INTO `MfrPartNumber` (`ID`, `Mfr Item No`) VALUES (1, 'RC0402-10K'), (2, 'ERJ-2RKF1002'), (3, 'GRM155')");
        Sql("INSERT INTO `PartNumberAssembly` (`Part Number`, `Mfr Part Number ID`) VALUES ('P1', 1), ('P1', 2), ('P2', 3)");
        Sql("INSERT INTO `PCBAssembly` (`PCB`, `Revision`, `Description`, `Path`, `Schematic PDF`, `Layout PDF`, `PCB tech file`) VALUES (@p0, '01A', 'Test board', @p1, @p2, @p3, @p4)",
            PCB, A60, A60 + "JALVEVIK901_01_01a_a60.pdf", Allegro + @"\PDF\JALVEVIK901_01_01A.pdf", Allegro + @"\JALVEVIK901_01_01A-a56-PCB technical specification.pdf");

        // The settings name the stand-ins relative to the program's folder, which is three levels
        // under the repository as the tests' folder is; the desktop opener is found in PATH.
        Environment.CurrentDirectory = Bin;
        Environment.SetEnvironmentVariable("EPDB_STUBLOG", Log);
        Environment.SetEnvironmentVariable("PATH", Path.GetFullPath(Path.Combine(Bin, "..", "..", "..", "stubs", "desktop")) + ":" + m_strPath);
        Application.Idle += AnswerBox;
        Answer(DialogResult.Yes, null, (Action<Form>)(x_logIn =>
        {
            x_logIn.Controls["m_tbUser"].Text = x_logIn.Controls["m_tbPassword"].Text = "admin";
            x_logIn.DialogResult = DialogResult.OK;
        }));
        m_main = new MainForm(m_db);
        m_main.Show();
        for (DateTime l_end = DateTime.Now.AddSeconds(30); m_main.MTabPCBA == null && DateTime.Now < l_end;)
            Application.DoEvents();
        m_main.m_tabControl.SelectedTab = (TabPage)m_main.MTabPCBA.Parent;
    }

    public void Dispose()
    {
        foreach (Form l_form in Application.OpenForms.Cast<Form>().Where(x_f => x_f != m_main).ToList())
            l_form.Close();
        m_main.CloseAlert = false;
        m_main.Close();
        Application.Idle -= AnswerBox;
        Global.ActionOnUserAccessReset = null;
        Environment.CurrentDirectory = m_strCurrentDir;
        Environment.SetEnvironmentVariable("PATH", m_strPath);
        Support.Answer(DialogResult.OK);
        CleanUp();
    }

    private static void CleanUp()
    {
        foreach (string l_strDir in new[] { Dir, Board, @"V:\EnCours\JALVEVIK902_01", @"V:\Archives\JALVEVIK901_01", "/tmp/EPDB/SM902/JALVEVIK901_01" })
        {
            if (Directory.Exists(l_strDir))
                Directory.Delete(l_strDir, true);
        }
    }

    /// <summary>
    /// The next boxes get x_answers in turn, then x_default: a DialogResult closes a box, a text is
    /// typed in its text box (then OK), an action handles it. A file dialog gets x_strFile.
    /// m_messages keeps "title: text" of each box.
    /// </summary>
    private void Answer(DialogResult x_default, string x_strFile, params object[] x_answers)
    {
        Support.Answer(DialogResult.None, x_strFile);
        m_default = x_default;
        m_answers.Clear();
        foreach (object l_answer in x_answers)
            m_answers.Enqueue(l_answer);
        m_messages.Clear();
    }

    private void AnswerBox(object sender, EventArgs e)
    {
        Form l_box = Application.OpenForms.Cast<Form>().LastOrDefault(x_f => x_f.Modal && !m_answered.Contains(x_f)
            && !x_f.Controls.OfType<Button>().Any(x_b => x_b.Text == "Open" || x_b.Text == "Save"));
        if (l_box == null)
            return;
        m_answered.Add(l_box);
        object l_text = l_box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(l_box);
        m_messages.Add(l_box.Text + ": " + (l_text ?? string.Join(" ", l_box.Controls.OfType<Label>().Select(x_c => x_c.Text))));
        object l_answer = m_answers.Count > 0 ? m_answers.Dequeue() : m_default;
        if (l_answer is string)
        {
            l_box.Controls.OfType<TextBox>().First().Text = (string)l_answer;
            l_answer = DialogResult.OK;
        }
        if (l_answer is Action<Form>)
            ((Action<Form>)l_answer)(l_box);
        else
            l_box.DialogResult = (DialogResult)l_answer;
    }

    /// <summary>
    /// Clicks the x_iNth button of that text in the window.
    /// </summary>
    private static void Click(Control x_window, string x_strText, int x_iNth = 0)
    {
        Button l_button = Descendants(x_window).OfType<Button>().Where(x_b => x_b.Text == x_strText).ElementAt(x_iNth);
        Assert.True(l_button.Enabled, x_strText);
        l_button.PerformClick();
        Application.DoEvents();
    }

    private static IEnumerable<Control> Descendants(Control x_control)
    {
        return x_control.Controls.Cast<Control>().SelectMany(x_c => new[] { x_c }.Concat(Descendants(x_c)));
    }

    /// <summary>
    /// Clicks a button of the PCBA tab with the PCBA selected.
    /// </summary>
    private void ClickTab(string x_strText)
    {
        m_main.MTabPCBA.RefreshList();
        m_main.MTabPCBA.GetList().GoToRowWithValue("PCB", PCB);
        Click(m_main.MTabPCBA, x_strText);
    }

    private PCBADetails OpenBOM()
    {
        ClickTab("View BOM  (DClic)");
        return m_main.FormPCBADetails;
    }

    /// <summary>
    /// Clicks a button of the BOM window with that reference selected.
    /// </summary>
    private void ClickRef(PCBADetails x_window, string x_strRef, string x_strText)
    {
        x_window.m_SqlListBOM.GoToRowWithValue("Part Reference", x_strRef);
        Click(x_window, x_strText);
    }

    private static string Refs(PCBADetails x_window, string x_strColumn = "Part Reference")
    {
        return string.Join(" ", x_window.CurrentDataBOM.Rows.Cast<DataRow>().Select(x_r => x_r[x_strColumn]));
    }

    private void Sql(string x_strRequest, params object[] x_values)
    {
        m_db.SendRequest(x_strRequest, ManageDataBase.Access.Write, x_values);
    }

    private string[] Rows(string x_strSelect, params object[] x_values)
    {
        return m_db.SendRequest(x_strSelect, ManageDataBase.Access.Read, x_values).Rows.Cast<DataRow>().Select(x_r => string.Join("|", x_r.ItemArray)).ToArray();
    }

    /// <summary>
    /// BOM rows "ref|value|PN|description|footprint|modified|added" (item 1, quantity 1); none: the base BOM.
    /// </summary>
    private void InsertBOM(params string[] x_rows)
    {
        foreach (string l_strRow in x_rows.Length > 0 ? x_rows : new[] { "R1|10k|P1|RES 10k|R0402|0|0", "R2|10k|P1|RES 10k|R0402|0|0", "C1|100nF|P2|CAP 100nF|C0402|0|0", "U1|IC|P3|MCU|SOIC8|0|0" })
            Sql("INSERT INTO `BOM` (`PCB`, `Item Number`, `Quantity`, `Part Reference`, `Value`, `Part Number`, `Short Description`, `PCB Footprint`, `Modified`, `Added`) "
                + "VALUES (@p0, 1, 1, @p1, @p2, @p3, @p4, @p5, @p6, @p7)", new object[] { PCB }.Concat(l_strRow.Split('|')).ToArray());
    }

    /// <summary>
    /// An .xls file whose first sheet holds these rows ("a|b|c"), the first one naming the columns.
    /// </summary>
    private static string Sheet(string x_strName, params string[] x_rows)
    {
        HSSFWorkbook l_book = new HSSFWorkbook();
        ISheet l_sheet = l_book.CreateSheet();
        for (int i = 0; i < x_rows.Length; i++)
        {
            string[] l_cells = x_rows[i].Split('|');
            for (int j = 0; j < l_cells.Length; j++)
                (l_sheet.GetRow(i) ?? l_sheet.CreateRow(i)).CreateCell(j).SetCellValue(l_cells[j]);
        }
        string l_strPath = Path.Combine(Dir, x_strName);
        using (FileStream l_stream = File.Create(l_strPath))
            l_book.Write(l_stream);
        return l_strPath;
    }

    private static string[] ReadSheet(string x_strPath)
    {
        using (FileStream l_stream = File.OpenRead(x_strPath))
        {
            ISheet l_sheet = WorkbookFactory.Create(l_stream).GetSheetAt(0);
            return Enumerable.Range(0, l_sheet.LastRowNum + 1).Select(x_i => l_sheet.GetRow(x_i))
                .Select(x_r => string.Join("|", x_r.Cells.Select(x_c => new DataFormatter().FormatCellValue(x_c)))).ToArray();
        }
    }

    /// <summary>
    /// The lines the stand-ins appended to the log, sorted, once x_iCount are there.
    /// </summary>
    private static string[] Logged(int x_iCount)
    {
        for (DateTime l_end = DateTime.Now.AddSeconds(10); (!File.Exists(Log) || File.ReadAllLines(Log).Length < x_iCount) && DateTime.Now < l_end;)
            Thread.Sleep(100);
        return File.Exists(Log) ? File.ReadAllLines(Log).OrderBy(x_l => x_l).ToArray() : new string[0];
    }

    /// <summary>
    /// Add PCBA with a new project and a revision from the PCBRevision dialog: the PCBA is inserted,
    /// then its folder made (A60 and allegro for a first revision, C60_rev for a later one) with the
    /// Capture project copied from the template under the new names.
    /// </summary>
    [Theory]
    [InlineData("01A", @"A60\JALVEVIK902_01_01A_A60", "JALVEVIK902_01_01A_A60.DSN JALVEVIK902_01")]
    [InlineData("02B", @"C60_02B\JALVEVIK902_01_02B_C60", "JALVEVIK902_01_02B_C60.DSN JALVEVIK902_01")]
    public void AddPCBA_InsertsItThenMakesItsFolderAndCaptureProject(string x_strRev, string x_strProject, string x_strOpj)
    {
        const string l_strBoard = @"V:\EnCours\JALVEVIK902_01\";
        if (x_strRev != "01A")
            Directory.CreateDirectory(l_strBoard);
        Answer(DialogResult.Yes, null);
        ClickTab("Add PCBA");
        AddInDataBase l_form = m_main.FormAdd;
        Assert.Equal("JALVEVIK902_01_01A|" + l_strBoard + @"A60\", l_form.GetValue("PCBAssembly", "PCB") + "|" + l_form.GetValue("PCBAssembly", "Path"));
        Answer(DialogResult.Yes, null, (Action<Form>)(x_dialog =>
        {
            x_dialog.Controls["m_tbPCBARev"].Text = x_strRev;
            x_dialog.DialogResult = DialogResult.OK;
        }), "New project");
        Click(l_form, "Set revisions ...");
        Click(l_form, "Add project...");
        Click(l_form, "Add");

        string l_strPath = l_strBoard + x_strProject.Split('\\')[0] + @"\";
        Assert.Equal(new[] { $"JALVEVIK902_01_{x_strRev}|{x_strRev}|{l_strPath}|New project|admin" }, Rows("SELECT `PCB`, `Revision`, `Path`, `Project`, `Designer` FROM `PCBAssembly` WHERE `PCB` LIKE 'JALVEVIK902%'"));
        Assert.Contains(m_messages, x_m => x_m.StartsWith("Add PCB: Do you want to create the folder"));
        Assert.Equal(x_strOpj, File.ReadAllText(l_strBoard + x_strProject + ".opj"));
        Assert.True(File.Exists(l_strBoard + x_strProject + ".dsn"));
        Assert.Equal(x_strRev == "01A", File.Exists(l_strBoard + @"allegro\nc_param.txt"));
    }

    /// <summary>
    /// Add PCBA on an existing board loads it (the form turns to Modify); a new revision from
    /// "Set revisions ..." makes the form add again: a new row and its folder, the board unchanged.
    /// </summary>
    [Fact]
    public void AddPCBA_ANewRevisionOfAnExistingBoardIsAdded()
    {
        Answer(DialogResult.Yes, null);
        ClickTab("Add PCBA");
        AddInDataBase l_form = m_main.FormAdd;
        l_form.SetValue("PCBAssembly", "PCB", PCB);
        TextBox l_key = Descendants(l_form).OfType<TextBox>().First(x_t => x_t.Text == PCB);
        typeof(Control).GetMethod("OnLeave", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(l_key, new object[] { EventArgs.Empty });
        Assert.Equal(AddInDataBase.DBAccessMode.Update, l_form.CurrentDBAccessMode);
        Answer(DialogResult.Yes, null, (Action<Form>)(x_dialog =>
        {
            x_dialog.Controls["m_tbPCBARev"].Text = "02B";
            x_dialog.DialogResult = DialogResult.OK;
        }));
        Click(l_form, "Set revisions ...");
        Click(l_form, "Add");

        Assert.Equal(new[] { $"{PCB}|01A|{A60}", $@"JALVEVIK901_01_02B|02B|{Board}\C60_02B\" }, Rows("SELECT `PCB`, `Revision`, `Path` FROM `PCBAssembly` ORDER BY 1"));
        Assert.True(File.Exists(Board + @"\C60_02B\JALVEVIK901_01_02B_C60.opj"));
    }

    /// <summary>
    /// Modify PCBA: the three "Get PDF ..." buttons find the schematic (A60), layout (allegro\board\PDF)
    /// and tech file (allegro\board) PDFs; saving updates the PCBA; View PCBA shows it read-only.
    /// </summary>
    [Fact]
    public void ModifyPCBA_GetsThePDFsThenViewShowsThem()
    {
        Sql("UPDATE `PCBAssembly` SET `Schematic PDF`=NULL, `Layout PDF`=NULL, `PCB tech file`=NULL");
        Answer(DialogResult.OK, null);
        ClickTab("Modify PCBA (C+DClic)");
        AddInDataBase l_form = m_main.FormAdd;
        for (int i = 0; i < 3; i++)
            Click(l_form, "Get PDF ...", i);
        l_form.SetValue("PCBAssembly", "Description", "Modified board", true);
        Click(l_form, "Modify");

        string[] l_row = Rows("SELECT `Description`, `Schematic PDF`, `Layout PDF`, `PCB tech file` FROM `PCBAssembly`").Single().Split('|');
        Assert.Equal("Modified board", l_row[0]);
        Assert.Equal(new[] { "JALVEVIK901_01_01a_a60.pdf", "JALVEVIK901_01_01A.pdf", "JALVEVIK901_01_01A-a56-PCB technical specification.pdf" }, l_row.Skip(1).Select(Path.GetFileName));
        Assert.All(l_row.Skip(1), x_strFile => Assert.True(File.Exists(x_strFile), x_strFile));
        ClickTab("View PCBA");
        Assert.Equal(AddInDataBase.DBAccessMode.View, m_main.FormAdd.CurrentDBAccessMode);
        Assert.Equal(l_row[1], m_main.FormAdd.GetValue("PCBAssembly", "Schematic PDF"));
    }

    /// <summary>
    /// Get layout PDF on a board folder without a PDF folder tells so.
    /// </summary>
    [Fact]
    public void GetLayoutPDF_TellsWhenTheBoardHasNoPDFFolder()
    {
        Directory.Delete(Allegro + @"\PDF", true);
        Answer(DialogResult.OK, null);
        ClickTab("Modify PCBA (C+DClic)");
        Click(m_main.FormAdd, "Get PDF ...", 1);
        Assert.StartsWith("Get layout PDF: No layout PDF found in ", m_messages.Single());
    }

    /// <summary>
    /// Copy PCBA: the next board with the source's fields, and the source's Capture project copied
    /// under the new names.
    /// </summary>
    [Fact]
    public void CopyPCBA_CopiesTheRecordAndTheCaptureProject()
    {
        Answer(DialogResult.Yes, null);
        ClickTab("Copy PCBA");
        Click(m_main.FormAdd, "Add");

        Assert.Equal(new[] { @"JALVEVIK902_01_01A|Test board|V:\EnCours\JALVEVIK902_01\A60\" }, Rows("SELECT `PCB`, `Description`, `Path` FROM `PCBAssembly` WHERE `PCB` LIKE 'JALVEVIK902%'"));
        Assert.Equal(@"JALVEVIK902_01_01A_A60 JALVEVIK902_01 V:\EnCours\JALVEVIK902_01", File.ReadAllText(@"V:\EnCours\JALVEVIK902_01\A60\JALVEVIK902_01_01A_A60.opj"));
    }

    [Theory]
    [InlineData(false, 0, "Delete PCB: Do you want to delete the PCB JALVEVIK901_01_01A.")]
    [InlineData(true, 1, "Delete PCBA: The PCBA JALVEVIK901_01_01A is archived: can not delete PCBA")]
    public void DeletePCBA_DeletesItWithItsBOMUnlessArchived(bool x_bArchived, int x_iLeft, string x_strMessage)
    {
        InsertBOM();
        Sql("UPDATE `PCBAssembly` SET `Archived`=@p0", x_bArchived);
        Answer(DialogResult.Yes, null);
        ClickTab("Delete PCBA");

        Assert.Equal(new[] { x_iLeft, 4 * x_iLeft }, new[] { Rows("SELECT * FROM `PCBAssembly`").Length, Rows("SELECT * FROM `BOM`").Length });
        Assert.StartsWith(x_strMessage, m_messages.Single());
    }

    /// <summary>
    /// Import BOM PN inserts the sheet only when every column is a BOM field, every PN is known and
    /// the CheckValues rule of the settings (Quantity=1) holds; else nothing, and not imported.
    /// </summary>
    [Theory]
    [InlineData(null, null, 3, "Warning: Import OK")]
    [InlineData("Foo", null, 0, "BOM Import: Error can't import BOM")]
    [InlineData(null, "3|1|U1|IC|PX|SOIC8|MCU", 0, ": The PN 'PX' defined in the BOM Import Excel file does not exist in the DB")]
    [InlineData(null, "3|2|U1|IC|P3|SOIC8|MCU", 0, "BOM Import: Error can't import BOM")]
    public void ImportBOM_InsertsTheSheetOnlyWhenEveryRuleHolds(string x_strColumn, string x_strRow, int x_iRows, string x_strMessage)
    {
        List<string> l_sheet = BOMSheet.Select((x_r, i) => x_strColumn == null ? x_r : x_r + (i == 0 ? "|" + x_strColumn : "|x")).ToList();
        if (x_strRow != null)
            l_sheet.Add(x_strRow);
        Answer(DialogResult.Yes, Sheet("bom.xls", l_sheet.ToArray()));
        ClickTab("Import BOM PN");

        Assert.Equal(x_iRows, Rows("SELECT * FROM `BOM`").Length);
        Assert.Equal(new[] { (x_iRows > 0).ToString() }, Rows("SELECT `Import OK` FROM `PCBAssembly`"));
        Assert.StartsWith(x_strMessage, m_messages.Last());
        if (x_strRow != null && x_strRow.Contains("P3"))
            Assert.Contains("Part reference U1 has not Quantity=1 but Quantity=2", File.ReadAllText(Path.Combine(Dir, "BOM_IMPORT.txt")));
        if (m_messages.Last().Contains("Open the report"))
            Assert.Equal(new[] { $@"xdg-open: {Dir}\BOM_IMPORT.txt" }, Logged(1));
    }

    /// <summary>
    /// Export BOM PN/MPN (dash condensed): the PN/MPN and assembly workbooks, and the report, where a
    /// PN without MPN is a warning.
    /// </summary>
    [Fact]
    public void ExportBOM_WritesTheTwoWorkbooksAndTheReport()
    {
        InsertBOM();
        Answer(DialogResult.Yes, Path.Combine(Dir, "export.xls"));
        ClickTab("Export BOM PN/MPN");

        Assert.Equal(new[] { "PCBA :|JALVEVIK901_01_01A|Project :|", "Description :|Test board|Designer :|", "ID|Part Number|Value|Short Description|Part Reference|PN Qty|Mfr Item No",
            "1|P1|10k|RES 10k|R1-R2|2|", "2||||||RC0402-10K", "3||||||ERJ-2RKF1002", "4|P2|100nF|CAP 100nF|C1|1|", "5||||||GRM155", "6|P3|IC|MCU|U1|1|" }, ReadSheet(Path.Combine(Dir, "export.xls")));
        Assert.Equal(new[] { "ID|Part Reference|PN Qty|Part Number|Value|Short Description|Mfr Item No", "1|R1-R2|2|P1|10k|RES 10k|" },
            ReadSheet(Path.Combine(Dir, "export_ASSEMBLY.xls")).Skip(2).Take(2));
        Assert.Contains(" 4 Part references read", File.ReadAllText(Path.Combine(Dir, "BOM_Export.txt")));
        Assert.StartsWith("ExportBOM: Exportation OK with 1 PN without MPN(s)", m_messages.Last());
        Assert.Equal(new[] { $@"xdg-open: {Dir}\BOM_Export.txt" }, Logged(1));
    }

    [Fact]
    public void DeleteBOM_KeepsTheAddedRefsWhenAsked()
    {
        InsertBOM();
        InsertBOM("C9|100nF|P2|CAP 100nF|C0402|1|1");
        Sql("UPDATE `BOM` SET `Modified`=1 WHERE `Part Reference`='R1'");
        Sql("UPDATE `PCBAssembly` SET `Import OK`=1, `Date Import`='2020-01-01'");
        Answer(DialogResult.Yes, null, DialogResult.Yes, DialogResult.Yes, DialogResult.No);
        ClickTab("Delete BOM");

        Assert.Equal(new[] { "C9" }, Rows("SELECT `Part Reference` FROM `BOM`"));
        Assert.Equal(new[] { "False|" }, Rows("SELECT `Import OK`, `Date Import` FROM `PCBAssembly`"));
        Assert.Equal(3, m_messages.Count);
    }

    /// <summary>
    /// Protect / unprotect the board folder (ssh stand-in), then archive: the folder moves from
    /// EnCours to Archives, cleaned and protected, with the paths of every revision and order; then
    /// back. The stored Path is the A60 folder: the code walks up to the board folder.
    /// </summary>
    [Fact]
    public void ProtectThenArchive_MoveTheBoardFolderAndItsPaths()
    {
        Sql("INSERT INTO `PCBAssembly` (`PCB`, `Path`) VALUES ('JALVEVIK901_01_02B', @p0)", Board + @"\C60_02B\");
        Sql("INSERT INTO `MFGorder` (`PCBA`, `Offer link`) VALUES (@p0, @p1)", PCB, Board + @"\offer.pdf");
        Answer(DialogResult.Yes, null);
        ClickTab("Protect Folder");
        Assert.Equal(new[] { "True", "True" }, Rows("SELECT `Protected` FROM `PCBAssembly`"));
        Assert.True(new DirectoryInfo(Board).Attributes.HasFlag(FileAttributes.ReadOnly));
        ClickTab("Unprotect Folder");
        Assert.Equal(new[] { "False", "False" }, Rows("SELECT `Protected` FROM `PCBAssembly`"));
        Assert.False(new DirectoryInfo(Board).Attributes.HasFlag(FileAttributes.ReadOnly));

        ClickTab("Archive PCBA");
        Assert.False(Directory.Exists(Board));
        Assert.Equal(new[] { "JALVEVIK901_01_01A_A60.dsn", "JALVEVIK901_01_01A_A60.opj", "JALVEVIK901_01_01a_a60.pdf" },
            Directory.GetFiles(@"V:\Archives\JALVEVIK901_01\A60").Select(Path.GetFileName).OrderBy(x_f => x_f));
        Assert.Equal(new[] { @"JALVEVIK901_01_01A|True|True|V:\Archives\JALVEVIK901_01\A60\|V:\Archives\JALVEVIK901_01\A60\JALVEVIK901_01_01a_a60.pdf",
            @"JALVEVIK901_01_02B|True|True|V:\Archives\JALVEVIK901_01\C60_02B\|" }, Rows("SELECT `PCB`, `Archived`, `Protected`, `Path`, `Schematic PDF` FROM `PCBAssembly` ORDER BY 1"));
        Assert.Equal(new[] { @"V:\Archives\JALVEVIK901_01\offer.pdf" }, Rows("SELECT `Offer link` FROM `MFGorder`"));
        ClickTab("Unarchive PCBA");
        Assert.True(Directory.Exists(Board));
        Assert.Equal(new[] { $"{PCB}|False|False|{A60}", $@"JALVEVIK901_01_02B|False|False|{Board}\C60_02B\" }, Rows("SELECT `PCB`, `Archived`, `Protected`, `Path` FROM `PCBAssembly` ORDER BY 1"));
        Assert.Contains("ssh: chmod -R a-w '/tmp/EPDB/drives/V/Archives/JALVEVIK901_01'", Logged(4));
    }

    /// <summary>
    /// Archive of a board whose path holds no board folder tells that the path is not found.
    /// </summary>
    [Fact]
    public void Archive_RefusesAPathWithoutTheBoardFolder()
    {
        Sql("UPDATE `PCBAssembly` SET `Path`=@p0", @"V:\EnCours\Other\A60\");
        Answer(DialogResult.Yes, null);
        ClickTab("Archive PCBA");
        Assert.Equal(new[] { "Toggle archive: PCBA path not found\nArchive/Unarchive action can't be done" }, m_messages);
        Assert.True(Directory.Exists(Board));
    }

    /// <summary>
    /// The file buttons of the tab and of the BOM window: the PDFs and the folder go to the desktop
    /// opener, the project to Capture and the board to Allegro.
    /// </summary>
    [Theory]
    [InlineData(false, "Schematic PDF", "Layout PDF", "Tech. file", "Folder...", "Capture...", "Allegro...")]
    [InlineData(true, "Schem. PDF", "Layout PDF", "Tech. file PDF", "Folder...", "Capture...", "Allegro...")]
    public void FileButtons_OpenTheFilesAndStartTheCADPrograms(bool x_bBOMWindow, params string[] x_buttons)
    {
        Answer(DialogResult.OK, null);
        PCBADetails l_window = x_bBOMWindow ? OpenBOM() : null;
        foreach (string l_strButton in x_buttons)
        {
            if (x_bBOMWindow)
                Click(l_window, l_strButton);
            else
                ClickTab(l_strButton);
        }

        Assert.Equal(new[] { $"allegro in {Bin.TrimEnd('/')}: {Allegro}.brd", $"capture in /tmp: {A60}JALVEVIK901_01_01A_A60.opj", $"xdg-open: {A60}",
            $"xdg-open: {A60}JALVEVIK901_01_01a_a60.pdf", $@"xdg-open: {Allegro}\JALVEVIK901_01_01A-a56-PCB technical specification.pdf",
            $@"xdg-open: {Allegro}\PDF\JALVEVIK901_01_01A.pdf" }.OrderBy(x_l => x_l), Logged(6));
        Assert.Empty(m_messages);
        if (x_bBOMWindow)
        {
            Click(l_window, "View PCBA");
            Assert.Equal(AddInDataBase.DBAccessMode.View, m_main.FormAdd.CurrentDBAccessMode);
        }
    }

    /// <summary>
    /// The BOM window's views (condensed, dash condensed, detailed, added / modified refs only), its
    /// filter, and the windows of the selected ref's PN.
    /// </summary>
    [Fact]
    public void BOMWindow_ViewsFilterAndPNWindows()
    {
        InsertBOM();
        Sql("UPDATE `BOM` SET `Modified`=1 WHERE `Part Reference`='C1'");
        Answer(DialogResult.OK, null);
        PCBADetails l_window = OpenBOM();

        Assert.Equal("C1 R1 R2 U1", Refs(l_window));
        Click(l_window, "View Condensed");
        Assert.Equal("C1 R1,R2 U1", Refs(l_window));
        Click(l_window, "View Dash condensed\n(R1-R10)");
        Assert.Equal("C1 R1-R2 U1", Refs(l_window));
        Click(l_window, "View Detailed");
        Click(l_window, "View Added/Modified Ref.");
        Assert.Equal("C1", Refs(l_window));
        Click(l_window, "View All Ref.");
        GUI.ManageFilter l_filter = Descendants(l_window).OfType<GUI.ManageFilter>().Single();
        l_filter.SetFilterValue("BOM", "Part Reference", "R");
        l_filter.ActValidationTextBox();
        Assert.Equal("R1 R2", Refs(l_window));
        ClickRef(l_window, "R1", "View PN/MPNs (DClic)");
        Click(l_window, "Associated PCBAs");
        Assert.Equal("P1|" + PCB, m_main.FormPNDetails.PartNumber + "|" + m_main.FormSearchPNinPCBA.SelectedPCB);
        Assert.Empty(m_messages);
    }

    /// <summary>
    /// Add Reference adds each new, well-formed reference of the PN; Delete Reference deletes only
    /// an added one.
    /// </summary>
    [Fact]
    public void AddThenDeleteReference()
    {
        InsertBOM();
        Answer(DialogResult.OK, null);
        PCBADetails l_window = OpenBOM();
        Answer(DialogResult.OK, null, "P2", "C7 7C C1", DialogResult.Yes);
        Click(l_window, "Add Reference");
        Assert.Equal(new[] { "C7|100nF|CAP 100nF|C0402|True|True" }, Rows("SELECT `Part Reference`, `Value`, `Short Description`, `PCB Footprint`, `Modified`, `Added` FROM `BOM` WHERE `Added`=1"));
        Assert.Contains("C7", Refs(l_window));
        Assert.Equal(new[] { "Add part reference", "Wrong part reference", "Wrong part reference" }, m_messages.Skip(2).Select(x_m => x_m.Split(':')[0]));

        Answer(DialogResult.Yes, null);
        ClickRef(l_window, "C1", "Delete Reference");
        ClickRef(l_window, "C7", "Delete Reference");
        Assert.Equal("C1 R1 R2 U1", string.Join(" ", Rows("SELECT `Part Reference` FROM `BOM` ORDER BY 1")));
        Assert.Equal(new[] { "Delete reference: This is not a manual added reference : impossible to delete the reference",
            "Delete reference: Do you want to delete the reference : C7, corresponding to the PN : P2" }, m_messages);
    }

    /// <summary>
    /// Modify Reference(s): this ref, then all refs with its PN, value and description, each keeping
    /// its first properties, which "Back This" / "Back All" set back; Not Mounted gives NC, Short
    /// Circuit gives SC and needs a known SC_PN.
    /// </summary>
    [Fact]
    public void ModifyReference_ChangesThisOrAllSameRefsThenSetsThemBack()
    {
        InsertBOM();
        InsertBOM("R3|10k|P1|RES 10k|R0402|0|0");
        Answer(DialogResult.OK, null);
        PCBADetails l_window = OpenBOM();
        Action<string, string, string, string> l_modify = (x_strRef, x_strField, x_strValue, x_strButton) =>
        {
            ClickRef(l_window, x_strRef, "Modify Reference(s)\n(C+DClic)");
            if (x_strField != null)
                m_main.FormAdd.SetValue("BOM", x_strField, x_strValue, true);
            Click(m_main.FormAdd, x_strButton);
        };
        string l_strQuery = "SELECT `Part Reference`, `Value`, `Short Description`, `Modified`, `OldFieldValue` FROM `BOM` WHERE `Part Number`='P1' ORDER BY 1";

        l_modify("R1", "Short Description", "RES 10k 1%", " This reference");
        l_modify("R2", "Value", "12k", "Update All references");
        Assert.Equal(new[] { "R1|10k|RES 10k 1%|True|Val:10k|SDesc:RES 10k", "R2|12k|RES 10k|True|Val:10k|SDesc:RES 10k", "R3|12k|RES 10k|True|Val:10k|SDesc:RES 10k" }, Rows(l_strQuery));
        Assert.Contains("12k", Refs(l_window, "Value"));
        l_modify("R3", null, null, "Back All to initial ref. prop.");
        l_modify("R1", null, null, "Back This to initial ref. prop.");
        Assert.Equal(new[] { "R1|10k|RES 10k|False|Val:10k|SDesc:RES 10k", "R2|10k|RES 10k|False|Val:10k|SDesc:RES 10k", "R3|10k|RES 10k|False|Val:10k|SDesc:RES 10k" }, Rows(l_strQuery));

        foreach (string l_strRef in new[] { "C1", "U1" })
        {
            ClickRef(l_window, l_strRef, "Modify Reference(s)\n(C+DClic)");
            Descendants(m_main.FormAdd).OfType<CheckBox>().Single(x_c => x_c.Text == (l_strRef == "C1" ? "Not Mounted" : "Short Circuit")).Checked = true;
            foreach (string l_strSCPN in l_strRef == "U1" ? new[] { "PX", "P3" } : new string[] { null })
            {
                m_main.FormAdd.SetValue("BOM", "SC_PN", l_strSCPN, true);
                Click(m_main.FormAdd, " This reference");
            }
        }
        Assert.Equal(new[] { "C1|NC||True", "U1|SC|P3|True" }, Rows("SELECT `Part Reference`, `Value`, `SC_PN`, `Modified` FROM `BOM` WHERE `Part Number`<>'P1' ORDER BY 1"));
        Assert.Equal("Wrong SC_PN", m_messages.Last().Split(':')[0]);
    }

    /// <summary>
    /// The modified refs go to a CSV file; once the BOM is deleted and imported again, the file gives
    /// them back (a value changed to NC as a warning, an added ref as a new row). A file whose header
    /// is not the BOM's columns changes nothing.
    /// </summary>
    [Fact]
    public void ModifiedRefs_RoundTripThroughTheCSVFile()
    {
        InsertBOM("R1|NC|P1|RES 10k|R0402|1|0", "R2|10k|P1|RES 10k|R0402|0|0", "C1|100nF|P2|CAP 100nF|C0402|0|0", "C9|100nF|P2|CAP 100nF|C0402|1|1");
        Sql("UPDATE `BOM` SET `Item Number`=2, `Comment`='not fitted; see 5\" note', `OldFieldValue`='Val:10k|SDesc:RES 10k 1/2\"' WHERE `Part Reference`='R1'");
        Sql("UPDATE `BOM` SET `Item Number`=2 WHERE `Part Reference`='C1'");
        string l_strCsv = Path.Combine(Dir, "modified.csv");
        Answer(DialogResult.Yes, l_strCsv);
        PCBADetails l_window = OpenBOM();
        Click(l_window, "Export Modified Ref.");
        Assert.StartsWith("Export Modified Ref.: 2 modified ref(s) have been exported", m_messages.Single());
        Click(l_window, "Delete BOM");
        Answer(DialogResult.No, Sheet("bom.xls", BOMSheet));
        Click(l_window, "Import BOM");
        Assert.Equal(3, Rows("SELECT * FROM `BOM`").Length);

        Answer(DialogResult.OK, l_strCsv);
        Click(l_window, "Import modified Ref.");
        Assert.Equal(new[] { "C9|100nF||True|True|", "R1|NC|not fitted; see 5\" note|True|False|Val:10k|SDesc:RES 10k", "R2|10k||False|False|" },
            Rows("SELECT `Part Reference`, `Value`, IFNULL(`Comment`, ''), `Modified`, `Added`, IFNULL(`OldFieldValue`, '') FROM `BOM` WHERE `Part Number`<>'P2' OR `Added`=1 ORDER BY 1"));
        Assert.Contains("Import succeeded : read 2 references from import file and imported 2 references", File.ReadAllText(Path.Combine(Dir, "modified_report.txt")));
        Assert.Equal(new[] { $@"xdg-open: {Dir}\modified_report.txt" }, Logged(1));

        File.WriteAllLines(Path.Combine(Dir, "wrong.csv"), new[] { "PCB;Part Reference", PCB + ";R2" });
        Answer(DialogResult.OK, Path.Combine(Dir, "wrong.csv"));
        Click(l_window, "Import modified Ref.");
        Assert.StartsWith("Import Modified Ref.: The columns in the import file does not correspond", m_messages.Single());
        Assert.Equal(4, Rows("SELECT * FROM `BOM`").Length);
    }

    /// <summary>
    /// Import external BOM adds the rows of the columns 'Ref. Des.', 'PN', 'NC' whose PN is known
    /// (NC as value NC); another layout is refused.
    /// </summary>
    [Theory]
    [InlineData("Ref. Des.|PN|NC", "R1|10k R2|NC", "BOM Import: Warning : Partial import of BOM")]
    [InlineData("Ref|PN|NC", "", ": The 3 columns 'Ref. Des.', 'PN' and 'NC' doesn't exist")]
    public void ImportExternalBOM_AddsTheKnownPNsOfTheThreeColumns(string x_strHeader, string x_strRows, string x_strMessage)
    {
        Answer(DialogResult.Yes, Sheet("external.xls", x_strHeader, "R1|P1|", "R2|P1|NC", "C1|PX|"));
        PCBADetails l_window = OpenBOM();
        Click(l_window, "Import external BOM");

        Assert.Equal(x_strRows, string.Join(" ", Rows("SELECT `Part Reference`, `Value` FROM `BOM` ORDER BY 1")));
        Assert.StartsWith(x_strMessage, m_messages.Last());
        Assert.Equal(l_window.m_SqlListBOM.TotalRow, l_window.m_SqlListBOM.Controls.OfType<DataGridView>().Single().DisplayedRowCount(false));
        if (x_strRows != "")
            Assert.Equal(new[] { $@"xdg-open: {Dir}\BOM_IMPORT.txt" }, Logged(1));
    }

    /// <summary>
    /// Export placement: the SM902 file sorted by PN (bottom side b), the top and bottom files (a
    /// bottom part mirrored: X negated, angle 180-a, side t), the log of the refs not in the filtered
    /// BOM (NC, unknown), opened; another header gives its message and no file.
    /// </summary>
    [Theory]
    [InlineData("VERSION = 2.0", "Placement Export: SM902 Placement file successfully written in")]
    [InlineData("VERSION = 1.0", "Placement Export: Error: Placement Header Format error encountered while reading placement file")]
    public void ExportPlacement_WritesTheSM902FilesWithTheBottomPartsMirrored(string x_strVersion, string x_strMessage)
    {
        InsertBOM();
        Sql("UPDATE `BOM` SET `Value`='NC' WHERE `Part Reference`='R2'");
        Sql("UPDATE `BOM` SET `ALT_SYMBOLS`=NULL WHERE `Part Reference`='C1'");
        string l_strFile = Path.Combine(Dir, "SM902Placement.txt");
        File.WriteAllLines(l_strFile, new[] { x_strVersion, "UUNITS = MILLIMETERS", "", "", "", "C1!   4.00 !  2.00 !   0 ! m ! C0402 ! x !",
            "R1!  10.00 !  5.00 !  90 ! t ! R0402 ! x !", "R2!  12.00 !  5.00 !  90 ! t ! R0402 ! x !", "U9!  20.00 !  8.00 ! 180 ! t ! SOIC8 ! x !" });
        Answer(DialogResult.OK, l_strFile);
        Click(OpenBOM(), "Export placement");

        string l_strOut = @"/tmp/EPDB/SM902/JALVEVIK901_01\JALVEVIK901_01_01A\JALVEVIK901_01_01A_SM902Place";
        Assert.StartsWith(x_strMessage, m_messages.Single());
        Assert.Equal(x_strVersion == "VERSION = 2.0", File.Exists(l_strOut + ".txt"));
        if (x_strVersion == "VERSION = 2.0")
        {
            Assert.Equal(new[] { "R1!  10.00 !  5.00 !  90 !t! R0402 ! P1!", "C1!   4.00 !  2.00 !   0 !b! C0402 ! P2!" }, File.ReadAllLines(l_strOut + ".txt"));
            Assert.Equal(new[] { "R1!  10.00 !  5.00 !  90 !t! R0402 ! P1!" }, File.ReadAllLines(l_strOut + "_Top.txt"));
            Assert.Equal(new[] { "C1!  -4.00 !  2.00 ! 180 !t! C0402 ! P2!" }, File.ReadAllLines(l_strOut + "_Bottom.txt"));
            string l_strLog = File.ReadAllText(l_strOut + "_Log.txt");
            Assert.Contains("R2 (R0402) not found in filtered BOM", l_strLog);
            Assert.Contains("U9 (SOIC8) not found in filtered BOM", l_strLog);
            Assert.Contains("=> 2 ref. des. found in BOM and exported", l_strLog);
            Assert.Equal(new[] { "xdg-open: " + l_strOut + "_Log.txt" }, Logged(1));
        }
    }
}
