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
/// The jobs of the PCBA tab and of the BOM window (PCBADetails), clicked in the running main
/// window. The Windows paths of the code (V:\EnCours, L:\PCB_lib) reach the folders of the drive
/// stand-in stubs/iomap, which the test run preloads; the CAD programs, the ssh client and the
/// desktop opener are the stand-ins of stubs/, which append what they were asked to $EPDB_STUBLOG.
/// </summary>
public class PCBAJobsTests : IDisposable
{
    private const string PCB = "JALVEVIK901_01_01A";
    private const string Board = @"V:\EnCours\JALVEVIK901_01";
    private const string A60 = Board + @"\A60\";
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
    private DialogResult m_default = DialogResult.Yes;
    private MainForm m_main;

    public PCBAJobsTests()
    {
        Assert.True((Environment.GetEnvironmentVariable("LD_PRELOAD") ?? "").Contains("iomap.so"), "The drive stand-in stubs/iomap/iomap.so must be preloaded (LD_PRELOAD)");
        CleanUp();
        Directory.CreateDirectory(Dir);
        Directory.CreateDirectory(@"V:\Archives");
        Directory.CreateDirectory(A60);
        Directory.CreateDirectory(Board + @"\allegro\JALVEVIK901_01_01A\PDF");
        foreach (string l_strFile in new[] { A60 + "JALVEVIK901_01_01A_A60.opj", A60 + "JALVEVIK901_01_01A_A60.dsn", A60 + "JALVEVIK901_01_01a_a60.pdf", A60 + "old.bak",
            Board + @"\allegro\JALVEVIK901_01_01A.brd", Board + @"\allegro\JALVEVIK901_01_01A\PDF\JALVEVIK901_01_01A.pdf",
            Board + @"\allegro\JALVEVIK901_01_01A\JALVEVIK901_01_01A-a56-PCB technical specification.pdf" })
            File.WriteAllText(l_strFile, "JALVEVIK901_01_01A_A60 JALVEVIK901_01 " + Board);
        // The templates that a new Capture project and its allegro folder are copied from.
        Directory.CreateDirectory(@"L:\PCB_lib\pcbenv\capture");
        Directory.CreateDirectory(@"L:\PCB_lib\templates\artwork\params");
        File.WriteAllText(@"L:\PCB_lib\pcbenv\capture\new_jalvevik_pcb_01a_A60.DSN", "dsn");
        File.WriteAllText(@"L:\PCB_lib\pcbenv\capture\new_jalvevik_pcb_01a_A60.opj", "new_jalvevik_pcb_01A_A60.DSN new_jalvevik_pcb");
        foreach (string l_strFile in new[] { "art_param.txt", "ncroutebits.txt", "nc_param.txt" })
            File.WriteAllText(@"L:\PCB_lib\templates\artwork\params\" + l_strFile, "params");

        m_db.SendRequest("INSERT INTO `UserRights` VALUES ('admin', 'admin', 1, 1, 1, 1, 1, 1)", ManageDataBase.Access.Insert);
        m_db.SendRequest("INSERT INTO `PartNumber` (`Part Number`, `Value`, `Short Description`, `PCB_Footprint`, `ALT_SYMBOLS`) VALUES "
            + "('P1', '10k', 'RES 10k', 'R0402', 'R0402_HD'), ('P2', '100nF', 'CAP 100nF', 'C0402', ''), ('P3', 'IC', 'MCU', 'SOIC8', '')", ManageDataBase.Access.Insert);
        m_db.SendRequest("INSERT INTO `MfrPartNumber` (`ID`, `Mfr Item No`) VALUES (1, 'RC0402-10K'), (2, 'ERJ-2RKF1002'), (3, 'GRM155')", ManageDataBase.Access.Insert);
        m_db.SendRequest("INSERT INTO `PartNumberAssembly` (`Part Number`, `Mfr Part Number ID`) VALUES ('P1', 1), ('P1', 2), ('P2', 3)", ManageDataBase.Access.Insert);
        m_db.SendRequest("INSERT INTO `PCBAssembly` (`PCB`, `Revision`, `Description`, `Path`, `Schematic PDF`, `Layout PDF`, `PCB tech file`) VALUES (@p0, '01A', 'Test board', @p1, @p2, @p3, @p4)",
            ManageDataBase.Access.Insert, PCB, A60, A60 + "JALVEVIK901_01_01a_a60.pdf", Board + @"\allegro\JALVEVIK901_01_01A\PDF\JALVEVIK901_01_01A.pdf",
            Board + @"\allegro\JALVEVIK901_01_01A\JALVEVIK901_01_01A-a56-PCB technical specification.pdf");

        // The settings name the stand-ins relative to the program's folder, three levels under the
        // repository as the tests' folder is; the desktop opener is found in PATH.
        Environment.CurrentDirectory = Bin;
        Environment.SetEnvironmentVariable("EPDB_STUBLOG", Log);
        Environment.SetEnvironmentVariable("PATH", Path.GetFullPath(Path.Combine(Bin, "..", "..", "..", "stubs", "desktop")) + ":" + m_strPath);
        Application.Idle += AnswerBox;
        Answer(DialogResult.Yes, null, (Action<Form>)(x_logIn =>
        {
            x_logIn.Controls["m_tbUser"].Text = "admin";
            x_logIn.Controls["m_tbPassword"].Text = "admin";
            x_logIn.DialogResult = DialogResult.OK;
        }));
        m_main = new MainForm(m_db);
        m_main.Show();
        DateTime l_end = DateTime.Now.AddSeconds(30);
        while (m_main.MTabPCBA == null && DateTime.Now < l_end)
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
    /// From now on the boxes get x_answers in turn, then x_default: a DialogResult closes a box, a
    /// text is typed in its text box (then OK), an action does what it wants with it. A file
    /// dialog gets x_strFile (Cancel when null). m_messages keeps "title: text" of each box.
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
    /// Clicks the button of that text in the window (the first one when x_iNth is 0).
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
    private void ClickTab(string x_strText, string x_strPCB = PCB)
    {
        m_main.MTabPCBA.RefreshList();
        m_main.MTabPCBA.GetList().GoToRowWithValue("PCB", x_strPCB);
        Click(m_main.MTabPCBA, x_strText);
    }

    /// <summary>
    /// The BOM window of the PCBA, opened from the tab.
    /// </summary>
    private PCBADetails OpenBOM()
    {
        ClickTab("View BOM  (DClic)");
        return m_main.FormPCBADetails;
    }

    private string[] Rows(string x_strSelect, params object[] x_values)
    {
        return m_db.SendRequest(x_strSelect, ManageDataBase.Access.Read, x_values).Rows.Cast<DataRow>().Select(x_r => string.Join("|", x_r.ItemArray)).ToArray();
    }

    private void InsertBOM(params string[] x_rows)
    {
        foreach (string l_strRow in x_rows)
        {
            string[] l_cells = l_strRow.Split('|');
            m_db.SendRequest("INSERT INTO `BOM` (`PCB`, `Item Number`, `Quantity`, `Part Reference`, `Value`, `Part Number`, `Short Description`, `PCB Footprint`, `Modified`, `Added`) VALUES (@p0, 1, 1, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                ManageDataBase.Access.Insert, PCB, l_cells[0], l_cells[1], l_cells[2], l_cells[3], l_cells[4], l_cells[5], l_cells[6]);
        }
    }

    private void InsertBaseBOM()
    {
        InsertBOM("R1|10k|P1|RES 10k|R0402|0|0", "R2|10k|P1|RES 10k|R0402|0|0", "C1|100nF|P2|CAP 100nF|C0402|0|0", "U1|IC|P3|MCU|SOIC8|0|0");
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

    /// <summary>
    /// The rows of the first sheet of an .xls file, as "a|b|c".
    /// </summary>
    private static string[] ReadSheet(string x_strPath)
    {
        using (FileStream l_stream = File.OpenRead(x_strPath))
        {
            ISheet l_sheet = WorkbookFactory.Create(l_stream).GetSheetAt(0);
            DataFormatter l_formatter = new DataFormatter();
            return Enumerable.Range(0, l_sheet.LastRowNum + 1).Select(x_i => l_sheet.GetRow(x_i))
                .Select(x_r => string.Join("|", Enumerable.Range(0, x_r.LastCellNum).Select(x_j => l_formatter.FormatCellValue(x_r.GetCell(x_j))))).ToArray();
        }
    }

    /// <summary>
    /// The lines the stand-ins appended to the log, once x_iCount are there (they run apart).
    /// </summary>
    private static string[] Logged(int x_iCount)
    {
        DateTime l_end = DateTime.Now.AddSeconds(10);
        while ((!File.Exists(Log) || File.ReadAllLines(Log).Length < x_iCount) && DateTime.Now < l_end)
            Thread.Sleep(100);
        return File.Exists(Log) ? File.ReadAllLines(Log).OrderBy(x_l => x_l).ToArray() : new string[0];
    }

    /// <summary>
    /// Add PCBA with a new project: the form proposes the next board, first revision; the
    /// PCBRevision dialog may give another revision of it. Saving inserts the PCBA, then CreatePCB
    /// makes its folder (A60 and allegro for the first revision, C60_rev beside them for a later
    /// one) with the Capture project copied from the template under the new names.
    /// </summary>
    [Theory]
    [InlineData("01A", @"V:\EnCours\JALVEVIK902_01\A60\", "A60", @"A60\JALVEVIK902_01_01A_A60.opj", "JALVEVIK902_01_01A_A60.DSN JALVEVIK902_01")]
    [InlineData("02B", @"V:\EnCours\JALVEVIK902_01\C60_02B\", "C60_02B", @"C60_02B\JALVEVIK902_01_02B_C60.opj", "JALVEVIK902_01_02B_C60.DSN JALVEVIK902_01")]
    public void AddPCBA_InsertsItThenMakesItsFolderAndCaptureProject(string x_strRev, string x_strPath, string x_strFolder, string x_strProject, string x_strOpj)
    {
        if (x_strRev != "01A")
            Directory.CreateDirectory(@"V:\EnCours\JALVEVIK902_01");
        Answer(DialogResult.Yes, null);
        ClickTab("Add PCBA");
        AddInDataBase l_form = m_main.FormAdd;
        Assert.Equal("JALVEVIK902_01_01A", l_form.GetValue("PCBAssembly", "PCB"));
        Assert.Equal(@"V:\EnCours\JALVEVIK902_01\A60\", l_form.GetValue("PCBAssembly", "Path"));
        Answer(DialogResult.Yes, null, (Action<Form>)(x_dialog =>
        {
            x_dialog.Controls["m_tbPCBARev"].Text = x_strRev;
            x_dialog.DialogResult = DialogResult.OK;
        }), "New project");
        Click(l_form, "Set revisions ...");
        Click(l_form, "Add project...");
        Click(l_form, "Add");

        string l_strPCB = "JALVEVIK902_01_" + x_strRev;
        Assert.Equal(new[] { $"{l_strPCB}|{x_strRev}|{x_strPath}|New project|admin" }, Rows("SELECT `PCB`, `Revision`, `Path`, `Project`, `Designer` FROM `PCBAssembly` WHERE `PCB` LIKE 'JALVEVIK902%'"));
        Assert.Contains(m_messages, x_m => x_m.StartsWith("Add PCB: Do you want to create the folder"));
        Assert.Equal(x_strOpj, File.ReadAllText(@"V:\EnCours\JALVEVIK902_01\" + x_strProject));
        Assert.True(File.Exists(Path.ChangeExtension(@"V:\EnCours\JALVEVIK902_01\" + x_strProject, ".dsn")));
        Assert.Equal(x_strRev == "01A", File.Exists(@"V:\EnCours\JALVEVIK902_01\allegro\nc_param.txt"));
        Assert.True(Directory.Exists(@"V:\EnCours\JALVEVIK902_01\" + x_strFolder));
    }

    /// <summary>
    /// Modify PCBA: the three "Get PDF ..." buttons find the schematic (A60 folder), the layout
    /// (allegro\board\PDF) and the tech file (allegro\board) and fill them in; saving updates the
    /// PCBA. View PCBA shows the record read-only.
    /// </summary>
    [Fact]
    public void ModifyPCBA_GetsThePDFsThenViewShowsThem()
    {
        m_db.SendRequest("UPDATE `PCBAssembly` SET `Schematic PDF`=NULL, `Layout PDF`=NULL, `PCB tech file`=NULL", ManageDataBase.Access.Update);
        Answer(DialogResult.OK, null);
        ClickTab("Modify PCBA (C+DClic)");
        AddInDataBase l_form = m_main.FormAdd;
        for (int i = 0; i < 3; i++)
            Click(l_form, "Get PDF ...", i);
        l_form.SetValue("PCBAssembly", "Description", "Modified board", true);
        Click(l_form, "Modify");

        string[] l_row = m_db.SendRequest("SELECT `Description`, `Schematic PDF`, `Layout PDF`, `PCB tech file` FROM `PCBAssembly`").Rows[0].ItemArray.Select(x_v => x_v.ToString()).ToArray();
        Assert.Equal("Modified board", l_row[0]);
        Assert.EndsWith("JALVEVIK901_01_01a_a60.pdf", l_row[1]);
        Assert.EndsWith("JALVEVIK901_01_01A.pdf", l_row[2]);
        Assert.EndsWith("-a56-PCB technical specification.pdf", l_row[3]);
        Assert.All(l_row.Skip(1), x_strFile => Assert.True(File.Exists(x_strFile), x_strFile));
        ClickTab("View PCBA");
        Assert.Equal(AddInDataBase.DBAccessMode.View, m_main.FormAdd.CurrentDBAccessMode);
        Assert.Equal(l_row[1], m_main.FormAdd.GetValue("PCBAssembly", "Schematic PDF"));
    }

    /// <summary>
    /// Copy PCBA: the next board with the source's fields; saving copies the source's Capture
    /// project under the new names.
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
        InsertBaseBOM();
        m_db.SendRequest("UPDATE `PCBAssembly` SET `Archived`=@p0", ManageDataBase.Access.Update, x_bArchived);
        Answer(DialogResult.Yes, null);
        ClickTab("Delete PCBA");

        Assert.Equal(x_iLeft, Rows("SELECT * FROM `PCBAssembly`").Length);
        Assert.Equal(4 * x_iLeft, Rows("SELECT * FROM `BOM`").Length);
        Assert.StartsWith(x_strMessage, m_messages.Single());
    }

    /// <summary>
    /// Import BOM PN: the sheet is inserted only when every column is a BOM field, every PN is
    /// known and every CheckValues rule of the settings (Quantity=1) holds; otherwise nothing is
    /// inserted and the PCBA stays flagged not imported.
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
        Answer(DialogResult.No, Sheet("bom.xls", l_sheet.ToArray()));
        ClickTab("Import BOM PN");

        Assert.Equal(x_iRows, Rows("SELECT * FROM `BOM` WHERE `PCB`=@p0", PCB).Length);
        Assert.Equal(x_iRows > 0, (bool)m_db.SendRequest("SELECT `Import OK` FROM `PCBAssembly`").Rows[0][0]);
        Assert.StartsWith(x_strMessage, m_messages.Last());
        if (x_strRow != null && x_strRow.Contains("P3"))
            Assert.Contains("Error : the Part number P3 with value IC and Part reference U1 has not Quantity=1 but Quantity=2", File.ReadAllText(Path.Combine(Dir, "BOM_IMPORT.txt")));
    }

    /// <summary>
    /// Export BOM PN/MPN (dash condensed): the PN/MPN workbook, the assembly workbook and the
    /// report, which counts the PN without MPN as a warning.
    /// </summary>
    [Fact]
    public void ExportBOM_WritesTheTwoWorkbooksAndTheReport()
    {
        InsertBaseBOM();
        string l_strFile = Path.Combine(Dir, "export.xls");
        Answer(DialogResult.No, l_strFile, DialogResult.Yes);
        ClickTab("Export BOM PN/MPN");

        Assert.Equal(new[] { "PCBA :|JALVEVIK901_01_01A|Project :|", "Description :|Test board|Designer :|", "ID|Part Number|Value|Short Description|Part Reference|PN Qty|Mfr Item No",
            "1|P1|10k|RES 10k|R1-R2|2|", "2||||||RC0402-10K", "3||||||ERJ-2RKF1002", "4|P2|100nF|CAP 100nF|C1|1|", "5||||||GRM155", "6|P3|IC|MCU|U1|1|" }, ReadSheet(l_strFile));
        Assert.Equal(new[] { "ID|Part Reference|PN Qty|Part Number|Value|Short Description|Mfr Item No", "1|R1-R2|2|P1|10k|RES 10k|" },
            ReadSheet(Path.Combine(Dir, "export_ASSEMBLY.xls")).Skip(2).Take(2));
        string l_strReport = File.ReadAllText(Path.Combine(Dir, "BOM_Export.txt"));
        Assert.Contains(" 4 Part references read", l_strReport);
        Assert.Contains("Exportation OK with 1 PN without MPNs", l_strReport);
        Assert.StartsWith("ExportBOM: Exportation OK with 1 PN without MPN(s)", m_messages.Last());
    }

    [Fact]
    public void DeleteBOM_KeepsTheAddedRefsWhenAsked()
    {
        InsertBaseBOM();
        InsertBOM("C9|100nF|P2|CAP 100nF|C0402|1|1");
        m_db.SendRequest("UPDATE `BOM` SET `Modified`=1 WHERE `Part Reference`='R1'", ManageDataBase.Access.Update);
        m_db.SendRequest("UPDATE `PCBAssembly` SET `Import OK`=1, `Date Import`='2020-01-01'", ManageDataBase.Access.Update);
        Answer(DialogResult.Yes, null, DialogResult.Yes, DialogResult.Yes, DialogResult.No);
        ClickTab("Delete BOM");

        Assert.Equal(new[] { "C9" }, Rows("SELECT `Part Reference` FROM `BOM`"));
        Assert.Equal(new[] { "False|" }, Rows("SELECT `Import OK`, `Date Import` FROM `PCBAssembly`"));
        Assert.Equal(3, m_messages.Count);
    }

    /// <summary>
    /// Protect / unprotect the board folder (through the ssh stand-in), then archive it: the
    /// folder moves from EnCours to Archives, cleaned of its backup files and protected, with the
    /// paths of every revision and of their orders; unarchive brings all back. Under Mono the
    /// stored Path is the board folder itself (Directory.GetParent gives '/' paths, which the walk
    /// up to the board folder does not take).
    /// </summary>
    [Fact]
    public void ProtectThenArchive_MoveTheBoardFolderAndItsPaths()
    {
        m_db.SendRequest("UPDATE `PCBAssembly` SET `Path`=@p0", ManageDataBase.Access.Update, Board);
        m_db.SendRequest("INSERT INTO `PCBAssembly` (`PCB`, `Path`) VALUES ('JALVEVIK901_01_02B', @p0)", ManageDataBase.Access.Insert, Board + @"\C60_02B\");
        m_db.SendRequest("INSERT INTO `MFGorder` (`PCBA`, `Offer link`) VALUES (@p0, @p1)", ManageDataBase.Access.Insert, PCB, Board + @"\offer.pdf");
        Answer(DialogResult.Yes, null);
        ClickTab("Protect Folder");
        Assert.Equal(new[] { "True", "True" }, Rows("SELECT `Protected` FROM `PCBAssembly`"));
        Assert.True(new DirectoryInfo(Board).Attributes.HasFlag(FileAttributes.ReadOnly));
        ClickTab("Unprotect Folder");
        Assert.Equal(new[] { "False", "False" }, Rows("SELECT `Protected` FROM `PCBAssembly`"));
        Assert.False(new DirectoryInfo(Board).Attributes.HasFlag(FileAttributes.ReadOnly));

        ClickTab("Archive PCBA");
        Assert.False(Directory.Exists(Board));
        Assert.True(File.Exists(@"V:\Archives\JALVEVIK901_01\A60\JALVEVIK901_01_01A_A60.opj"));
        Assert.False(File.Exists(@"V:\Archives\JALVEVIK901_01\A60\old.bak"));
        Assert.Equal(new[] { @"JALVEVIK901_01_01A|True|True|V:\Archives\JALVEVIK901_01|V:\Archives\JALVEVIK901_01\A60\JALVEVIK901_01_01a_a60.pdf",
            @"JALVEVIK901_01_02B|True|True|V:\Archives\JALVEVIK901_01\C60_02B\|" }, Rows("SELECT `PCB`, `Archived`, `Protected`, `Path`, `Schematic PDF` FROM `PCBAssembly` ORDER BY `PCB`"));
        Assert.Equal(new[] { @"V:\Archives\JALVEVIK901_01\offer.pdf" }, Rows("SELECT `Offer link` FROM `MFGorder`"));
        ClickTab("Unarchive PCBA");
        Assert.True(Directory.Exists(Board));
        Assert.Equal(new[] { $"{PCB}|False|False|{Board}", $"JALVEVIK901_01_02B|False|False|{Board}\\C60_02B\\" }, Rows("SELECT `PCB`, `Archived`, `Protected`, `Path` FROM `PCBAssembly` ORDER BY `PCB`"));
        Assert.Contains($"ssh: chmod -R a-w '{Path.GetFullPath("/tmp/EPDB/drives/V/Archives/JALVEVIK901_01")}'", Logged(4));
    }

    /// <summary>
    /// The file buttons of the tab and of the BOM window: the PDFs and the folder go to the
    /// desktop opener, the project to Capture and the board to Allegro (the stand-ins).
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

        Assert.Equal(new[] {
            $@"allegro in {Bin.TrimEnd('/')}: {Board}\allegro\JALVEVIK901_01_01A.brd",
            $@"capture in /tmp: {A60}JALVEVIK901_01_01A_A60.opj",
            $@"xdg-open: {A60}",
            $@"xdg-open: {A60}JALVEVIK901_01_01a_a60.pdf",
            $@"xdg-open: {Board}\allegro\JALVEVIK901_01_01A\JALVEVIK901_01_01A-a56-PCB technical specification.pdf",
            $@"xdg-open: {Board}\allegro\JALVEVIK901_01_01A\PDF\JALVEVIK901_01_01A.pdf" }.OrderBy(x_l => x_l), Logged(6));
        Assert.Empty(m_messages);
        if (x_bBOMWindow)
        {
            Click(l_window, "View PCBA");
            Assert.Equal(AddInDataBase.DBAccessMode.View, m_main.FormAdd.CurrentDBAccessMode);
        }
    }

    /// <summary>
    /// The BOM window's views: condensed (one row a PN), dash condensed, detailed again, only the
    /// added / modified refs; and its filter.
    /// </summary>
    [Fact]
    public void BOMWindow_ViewsAndFilterShowTheirRows()
    {
        InsertBaseBOM();
        m_db.SendRequest("UPDATE `BOM` SET `Modified`=1 WHERE `Part Reference`='C1'", ManageDataBase.Access.Update);
        Answer(DialogResult.OK, null);
        PCBADetails l_window = OpenBOM();
        Func<string> l_refs = () => string.Join(" ", l_window.CurrentDataBOM.Rows.Cast<DataRow>().Select(x_r => x_r["Part Reference"]));

        Assert.Equal(PCB, l_window.PCBASelected);
        Assert.Equal("C1 R1 R2 U1", l_refs());
        Click(l_window, "View Condensed");
        Assert.Equal("C1 R1,R2 U1", l_refs());
        Click(l_window, "View Dash condensed\n(R1-R10)");
        Assert.Equal("C1 R1-R2 U1", l_refs());
        Click(l_window, "View Detailed");
        Click(l_window, "View Added/Modified Ref.");
        Assert.Equal("C1", l_refs());
        Click(l_window, "View All Ref.");
        GUI.ManageFilter l_filter = Descendants(l_window).OfType<GUI.ManageFilter>().Single();
        l_filter.SetFilterValue("BOM", "Part Reference", "R");
        l_filter.ActValidationTextBox();
        Assert.Equal("R1 R2", l_refs());
    }

    /// <summary>
    /// View PN/MPNs and Associated PCBAs open the windows of the selected ref's PN.
    /// </summary>
    [Fact]
    public void BOMWindow_OpensThePNAndItsPCBAs()
    {
        InsertBaseBOM();
        Answer(DialogResult.OK, null);
        PCBADetails l_window = OpenBOM();
        l_window.m_SqlListBOM.GoToRowWithValue("Part Reference", "R1");
        Click(l_window, "View PN/MPNs (DClic)");
        Click(l_window, "Associated PCBAs");

        Assert.Equal("P1", m_main.FormPNDetails.PartNumber);
        Assert.Equal(PCB, m_main.FormSearchPNinPCBA.SelectedPCB);
        Assert.Empty(m_messages);
    }

    [Fact]
    public void AddReference_AddsEachValidNewReferenceOfThePN()
    {
        InsertBaseBOM();
        Answer(DialogResult.OK, null);
        PCBADetails l_window = OpenBOM();
        Answer(DialogResult.OK, null, "P2", "C7 7C C1", DialogResult.Yes);
        Click(l_window, "Add Reference");

        Assert.Equal(new[] { "C7|100nF|CAP 100nF|C0402|True|True" }, Rows("SELECT `Part Reference`, `Value`, `Short Description`, `PCB Footprint`, `Modified`, `Added` FROM `BOM` WHERE `Added`=1"));
        Assert.Contains("C7", l_window.CurrentDataBOM.Rows.Cast<DataRow>().Select(x_r => x_r["Part Reference"]));
        Assert.Equal(new[] { "Add part reference", "Wrong part reference", "Wrong part reference" }, m_messages.Skip(2).Select(x_m => x_m.Split(':')[0]));
    }

    /// <summary>
    /// Modify Reference(s): this ref, then all refs with its PN, value and description; each keeps
    /// its first properties, which "Back This" / "Back All" set back.
    /// </summary>
    [Fact]
    public void ModifyReference_ChangesThisOrAllSameRefsThenSetsThemBack()
    {
        InsertBaseBOM();
        InsertBOM("R3|10k|P1|RES 10k|R0402|0|0");
        Answer(DialogResult.OK, null);
        PCBADetails l_window = OpenBOM();
        Action<string, string> l_modify = (x_strRef, x_strButton) =>
        {
            l_window.m_SqlListBOM.GoToRowWithValue("Part Reference", x_strRef);
            Click(l_window, "Modify Reference(s)\n(C+DClic)");
            if (x_strButton == " This reference")
                m_main.FormAdd.SetValue("BOM", "Short Description", "RES 10k 1%", true);
            else if (x_strButton == "Update All references")
                m_main.FormAdd.SetValue("BOM", "Value", "12k", true);
            Click(m_main.FormAdd, x_strButton);
        };
        Func<string[]> l_rows = () => Rows("SELECT `Part Reference`, `Value`, `Short Description`, `Modified`, `OldFieldValue` FROM `BOM` WHERE `Part Number`='P1' ORDER BY 1");

        l_modify("R1", " This reference");
        l_modify("R2", "Update All references");
        Assert.Equal(new[] { "R1|10k|RES 10k 1%|True|Val:10k|SDesc:RES 10k", "R2|12k|RES 10k|True|Val:10k|SDesc:RES 10k", "R3|12k|RES 10k|True|Val:10k|SDesc:RES 10k" }, l_rows());
        Assert.Contains("12k", l_window.CurrentDataBOM.Rows.Cast<DataRow>().Select(x_r => x_r["Value"]));
        l_modify("R3", "Back All to initial ref. prop.");
        l_modify("R1", "Back This to initial ref. prop.");
        Assert.Equal(new[] { "R1|10k|RES 10k|False|Val:10k|SDesc:RES 10k", "R2|10k|RES 10k|False|Val:10k|SDesc:RES 10k", "R3|10k|RES 10k|False|Val:10k|SDesc:RES 10k" }, l_rows());
    }

    /// <summary>
    /// Not Mounted gives the value NC; Short Circuit gives SC and needs a known SC_PN.
    /// </summary>
    [Fact]
    public void ModifyReference_NotMountedAndShortCircuitSetTheValue()
    {
        InsertBaseBOM();
        Answer(DialogResult.OK, null);
        PCBADetails l_window = OpenBOM();
        foreach (string l_strRef in new[] { "C1", "R1" })
        {
            l_window.m_SqlListBOM.GoToRowWithValue("Part Reference", l_strRef);
            Click(l_window, "Modify Reference(s)\n(C+DClic)");
            AddInDataBase l_form = m_main.FormAdd;
            Descendants(l_form).OfType<CheckBox>().Single(x_c => x_c.Text == (l_strRef == "C1" ? "Not Mounted" : "Short Circuit")).Checked = true;
            if (l_strRef == "R1")
            {
                l_form.SetValue("BOM", "SC_PN", "PX", true);
                Click(l_form, " This reference");
                Assert.Equal("Wrong SC_PN", m_messages.Last().Split(':')[0]);
                l_form.SetValue("BOM", "SC_PN", "P3", true);
            }
            Click(l_form, " This reference");
        }

        Assert.Equal(new[] { "C1|NC||True", "R1|SC|P3|True" }, Rows("SELECT `Part Reference`, `Value`, `SC_PN`, `Modified` FROM `BOM` WHERE `Modified`=1 ORDER BY 1"));
    }

    [Theory]
    [InlineData("C9", 0, "Delete reference: Do you want to delete the reference : C9, corresponding to the PN : P2")]
    [InlineData("C1", 1, "Delete reference: This is not a manual added reference : impossible to delete the reference")]
    public void DeleteReference_DeletesOnlyAnAddedRef(string x_strRef, int x_iLeft, string x_strMessage)
    {
        InsertBaseBOM();
        InsertBOM("C9|100nF|P2|CAP 100nF|C0402|1|1");
        Answer(DialogResult.Yes, null);
        PCBADetails l_window = OpenBOM();
        l_window.m_SqlListBOM.GoToRowWithValue("Part Reference", x_strRef);
        Click(l_window, "Delete Reference");

        Assert.Equal(x_iLeft, Rows("SELECT * FROM `BOM` WHERE `Part Reference`=@p0", x_strRef).Length);
        Assert.Equal(new[] { x_strMessage }, m_messages);
    }

    /// <summary>
    /// The modified refs of a BOM go to a CSV file; after the BOM is deleted and imported again,
    /// importing the file gives them back (a value changed to NC as a warning, an added ref as a
    /// new row). A file whose header is not the BOM's columns changes nothing.
    /// </summary>
    [Fact]
    public void ModifiedRefs_RoundTripThroughTheCSVFile()
    {
        InsertBOM("R1|NC|P1|RES 10k|R0402|1|0", "R2|10k|P1|RES 10k|R0402|0|0", "C1|100nF|P2|CAP 100nF|C0402|0|0", "C9|100nF|P2|CAP 100nF|C0402|1|1");
        m_db.SendRequest("UPDATE `BOM` SET `Item Number`=2, `Comment`='not fitted; see note', `OldFieldValue`='Val:10k|SDesc:RES 10k' WHERE `Part Reference`='R1'", ManageDataBase.Access.Update);
        m_db.SendRequest("UPDATE `BOM` SET `Item Number`=2 WHERE `Part Reference`='C1'", ManageDataBase.Access.Update);
        string l_strCsv = Path.Combine(Dir, "modified.csv");
        Answer(DialogResult.Yes, l_strCsv);
        PCBADetails l_window = OpenBOM();
        Click(l_window, "Export Modified Ref.");
        Assert.StartsWith("Export Modified Ref.: 2 modified ref(s) have been exported", m_messages.Single());
        Click(l_window, "Delete BOM");
        Assert.Empty(Rows("SELECT * FROM `BOM`"));
        Answer(DialogResult.No, Sheet("bom.xls", BOMSheet));
        Click(l_window, "Import BOM");
        Assert.Equal(3, Rows("SELECT * FROM `BOM`").Length);

        Answer(DialogResult.OK, l_strCsv);
        Click(l_window, "Import modified Ref.");
        Assert.Equal(new[] { "C9|100nF||True|True|", "R1|NC|not fitted; see note|True|False|Val:10k|SDesc:RES 10k", "R2|10k||False|False|" },
            Rows("SELECT `Part Reference`, `Value`, IFNULL(`Comment`, ''), `Modified`, `Added`, IFNULL(`OldFieldValue`, '') FROM `BOM` WHERE `Part Number`<>'P2' OR `Added`=1 ORDER BY 1"));
        Assert.Contains("Import succeeded : read 2 references from import file and imported 1 references to new BOM", File.ReadAllText(Path.Combine(Dir, "modified_report.txt")));

        File.WriteAllLines(Path.Combine(Dir, "wrong.csv"), new[] { "PCB;Part Reference", PCB + ";R2" });
        Answer(DialogResult.OK, Path.Combine(Dir, "wrong.csv"));
        Click(l_window, "Import modified Ref.");
        Assert.StartsWith("Import Modified Ref.: The columns in the import file does not correspond", m_messages.Single());
        Assert.Equal(4, Rows("SELECT * FROM `BOM`").Length);
    }

    /// <summary>
    /// Import external BOM: the rows of the three columns 'Ref. Des.', 'PN', 'NC' whose PN is
    /// known are added (NC as value NC); another layout is refused.
    /// </summary>
    [Theory]
    [InlineData("Ref. Des.|PN|NC", "R1|10k R2|NC", "BOM Import: Warning : Partial import of BOM")]
    [InlineData("Ref|PN|NC", "", ": The 3 columns 'Ref. Des.', 'PN' and 'NC' doesn't exist")]
    public void ImportExternalBOM_AddsTheKnownPNsOfTheThreeColumns(string x_strHeader, string x_strRows, string x_strMessage)
    {
        Answer(DialogResult.No, Sheet("external.xls", x_strHeader, "R1|P1|", "R2|P1|NC", "C1|PX|"));
        Click(OpenBOM(), "Import external BOM");

        Assert.Equal(x_strRows, string.Join(" ", Rows("SELECT `Part Reference`, `Value` FROM `BOM` ORDER BY 1")));
        Assert.StartsWith(x_strMessage, m_messages.Last());
    }

    /// <summary>
    /// Export placement: the SM902 file of the BOM's parts sorted by PN (a bottom part with side
    /// b), the top and bottom files (a bottom part mirrored: X negated, angle 180-a, side t) and
    /// the log of the refs not in the filtered BOM (NC, unknown); a file with another header gives
    /// its message and no file.
    /// </summary>
    [Theory]
    [InlineData("VERSION = 2.0", "Placement Export: SM902 Placement file successfully written in")]
    [InlineData("VERSION = 1.0", "Placement Export: Error: Placement Header Format error encountered while reading placement file")]
    public void ExportPlacement_WritesTheSM902FilesWithTheBottomPartsMirrored(string x_strVersion, string x_strMessage)
    {
        InsertBaseBOM();
        m_db.SendRequest("UPDATE `BOM` SET `Value`='NC' WHERE `Part Reference`='R2'", ManageDataBase.Access.Update);
        string l_strFile = Path.Combine(Dir, "SM902Placement.txt");
        File.WriteAllLines(l_strFile, new[] { x_strVersion, "UUNITS = MILLIMETERS", "", "", "",
            "C1!   4.00 !  2.00 !   0 ! m ! C0402 ! x !", "R1!  10.00 !  5.00 !  90 ! t ! R0402 ! x !", "R2!  12.00 !  5.00 !  90 ! t ! R0402 ! x !", "U9!  20.00 !  8.00 ! 180 ! t ! SOIC8 ! x !" });
        Answer(DialogResult.OK, l_strFile);
        Click(OpenBOM(), "Export placement");

        string l_strOut = @"/tmp/EPDB/SM902/JALVEVIK901_01\JALVEVIK901_01_01A\JALVEVIK901_01_01A_SM902Place";
        Assert.StartsWith(x_strMessage, m_messages.Single());
        if (x_strVersion != "VERSION = 2.0")
        {
            Assert.False(File.Exists(l_strOut + ".txt"));
            return;
        }
        Assert.Equal(new[] { "R1!  10.00 !  5.00 !  90 !t! R0402 ! P1!", "C1!   4.00 !  2.00 !   0 !b! C0402 ! P2!" }, File.ReadAllLines(l_strOut + ".txt"));
        Assert.Equal(new[] { "R1!  10.00 !  5.00 !  90 !t! R0402 ! P1!" }, File.ReadAllLines(l_strOut + "_Top.txt"));
        Assert.Equal(new[] { "C1!  -4.00 !  2.00 ! 180 !t! C0402 ! P2!" }, File.ReadAllLines(l_strOut + "_Bottom.txt"));
        string l_strLog = File.ReadAllText(l_strOut + "_Log.txt");
        Assert.Contains("R2 (R0402) not found in filtered BOM", l_strLog);
        Assert.Contains("U9 (SOIC8) not found in filtered BOM", l_strLog);
        Assert.Contains("=> 2 ref. des. found in BOM and exported in SM902 placement file", l_strLog);
        Assert.Equal(new[] { "xdg-open: " + l_strOut + "_Log.txt" }, Logged(1));
    }
}
