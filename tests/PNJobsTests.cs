/*
 * Drives the part-number features of the main window end to end, the way a user would, against a
 * database seeded in the constructor with four PNs, three MPNs and one stock row. Each test
 * selects a PN in the PN tab and clicks a button through PerformClick, then checks database rows,
 * list columns or the messages that were shown. Modal dialogs never wait for a person: an
 * Application.Idle handler fills them and sets their DialogResult from shared state. That state is
 * m_inputs for input boxes and m_answer for message boxes, and it must be set before the click
 * that opens the dialog. Message titles, texts and list items are collected for the assertions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using EPDB_GalbelorPartDataBase;
using Tools;
using Xunit;

/// <summary>
/// The part-number jobs, run from their buttons in the program: add, modify, view, delete and copy
/// a PN, the PN details with its MPNs, the MPN details, the mating PNs and the case view.
/// </summary>
public class PNJobsTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance of the class for each test, so each test gets its own freshly
    /// seeded database and main window, and Dispose closes them.
    /// </summary>
    private readonly ManageDataBase m_db = Support.NewDataBase("pn");
    private readonly MainForm m_main;
    /// <summary>
    /// Typed, in order, in the input boxes that open.
    /// </summary>
    private readonly Queue<string> m_inputs = new Queue<string>();
    /// <summary>
    /// The answer to the message boxes, and their titles and texts.
    /// </summary>
    private DialogResult m_answer = DialogResult.OK;
    /// <summary>
    /// Each entry is the dialog title, then ": ", then the message text. Tests compare these
    /// strings exactly, including any embedded "\n".
    /// </summary>
    private readonly List<string> m_messages = new List<string>();
    /// <summary>
    /// The items of the lists shown in message boxes.
    /// </summary>
    private readonly List<string> m_listed = new List<string>();
    /// <summary>
    /// Modal forms already handled. Idle fires many times while a dialog stays open, and without
    /// this list the same input box would dequeue a second input.
    /// </summary>
    private readonly List<Form> m_answered = new List<Form>();

    /// <summary>
    /// Seeds the data the tests assert on: RES-0001 has MPNs 1, 2 and 3 attached with quantities 2,
    /// NULL and 1 and a stock of 100. CON-0001 has no MPN. CON-0002 has no case, and the HDR case
    /// has no footprint or symbol.
    /// </summary>
    public PNJobsTests()
    {
        m_db.SendRequest("INSERT INTO `UserRights` VALUES ('admin', 'admin', 1, 1, 1, 1, 1, 1)", ManageDataBase.Access.Insert);
        m_db.SendRequest("INSERT INTO `PartType` VALUES ('Resistor'), ('Connector')", ManageDataBase.Access.Insert);
        m_db.SendRequest("INSERT INTO `Case` VALUES ('0603', 'FP0603', 'SYM0603'), ('HDR', NULL, NULL)", ManageDataBase.Access.Insert);
        m_db.SendRequest("INSERT INTO `PartNumber` (`Part Number`, `Value`, `Short Description`, `Part Type`, `Case`, `Schematic Part`, `WorkflowStatus`) VALUES "
            + "('RES-0001', '1k', 'Resistor 1k', 'Resistor', '0603', 'L:\\\\CAPTURE_LIB\\\\RES.OLB', 2), ('CON-0001', 'J', 'Header', 'Connector', 'HDR', NULL, 1), "
            + "('CON-0002', 'J', 'Plug', 'Connector', NULL, NULL, 1), ('CON-0003', 'J', 'Socket', 'Connector', 'HDR', NULL, 1)", ManageDataBase.Access.Insert);
        m_db.SendRequest("INSERT INTO `MfrPartNumber` VALUES (1, 'MFR-A', 1, NULL), (2, 'MFR-B', 4, NULL), (3, 'MFR-C', 2, NULL)", ManageDataBase.Access.Insert);
        // The NULL quantity on MPN 2 is what the copy test expects to become 1 in the copied PN.
        m_db.SendRequest("INSERT INTO `PartNumberAssembly` (`Part Number`, `Mfr Part Number ID`, `Quantity`) VALUES ('RES-0001', 1, 2), ('RES-0001', 2, NULL), ('RES-0001', 3, 1)", ManageDataBase.Access.Insert);
        m_db.SendRequest("INSERT INTO `Stock` (`Part Number`, `Stock`, `Cabinet/Shelf`) VALUES ('RES-0001', 100, 'S1')", ManageDataBase.Access.Insert);

        // This class answers the dialogs itself (the log-in, the input boxes, the messages).
        Support.Answer(DialogResult.None);
        // The handler is subscribed before MainForm is built, so the log-in dialog that opens
        // while the form starts is answered too.
        Application.Idle += AnswerDialogs;
        m_main = new MainForm(m_db);
        m_main.Show();
        // Pumps messages for at most 30 seconds until the PN tab exists. If it never appears, the
        // loop just ends and the tests fail later on a null MTabPN.
        DateTime l_end = DateTime.Now.AddSeconds(30);
        while (m_main.MTabPN == null && DateTime.Now < l_end)
            Application.DoEvents();
    }

    /// <summary>
    /// m_answer goes back to OK first, so any message box raised while the forms close is answered
    /// with OK. The handler is unsubscribed and the static hook is cleared, so nothing from this
    /// test reaches the next test's instance.
    /// </summary>
    public void Dispose()
    {
        m_answer = DialogResult.OK;
        foreach (Form l_form in Application.OpenForms.Cast<Form>().Where(x_f => x_f != m_main).ToList())
            l_form.Close();
        m_main.CloseAlert = false;
        m_main.Close();
        Application.Idle -= AnswerDialogs;
        Global.ActionOnUserAccessReset = null;
        Support.Answer(DialogResult.OK);
    }

    /// <summary>
    /// Logs in as admin, types the next input in an input box, answers a message with m_answer
    /// (keeping its text, and the items of its list).
    /// </summary>
    private void AnswerDialogs(object sender, EventArgs e)
    {
        // The list is copied with ToList because setting DialogResult closes the dialog and
        // changes Application.OpenForms during the loop.
        foreach (Form l_dialog in Application.OpenForms.Cast<Form>().Where(x_f => x_f.Modal && !m_answered.Contains(x_f)).ToList())
        {
            m_answered.Add(l_dialog);
            // Each dialog is classed by its controls: a log-in form, an input box with a numeric
            // field or a text box, or else a message box.
            NumericUpDown l_number = l_dialog.Controls.OfType<NumericUpDown>().FirstOrDefault();
            TextBox l_text = l_dialog.Controls.OfType<TextBox>().FirstOrDefault();
            if (l_dialog is LogIn)
            {
                l_dialog.Controls["m_tbUser"].Text = Support.User;
                l_dialog.Controls["m_tbPassword"].Text = Support.Password;
                l_dialog.DialogResult = DialogResult.OK;
            }
            else if (l_number != null || l_text != null)
            {
                // A numeric box takes the input through decimal.Parse, so the queued string must
                // be a number. Dequeue throws if the test queued too few inputs.
                if (l_number != null)
                    l_number.Value = decimal.Parse(m_inputs.Dequeue());
                else
                    l_text.Text = m_inputs.Dequeue();
                // Setting DialogResult on a modal form closes it and returns that value to the
                // code that showed it.
                l_dialog.DialogResult = DialogResult.OK;
            }
            else
            {
                // Mono's message box draws its text itself, from a private field.
                object l_msg = l_dialog.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(l_dialog);
                // When the private field is absent, the text comes from the first Label. First
                // throws if the message box has no label.
                m_messages.Add(l_dialog.Text + ": " + (l_msg ?? l_dialog.Controls.OfType<Label>().First().Text));
                // List items are cast to string, so this assumes message lists hold only strings.
                // Items from every message accumulate in the order they were shown.
                m_listed.AddRange(l_dialog.Controls.OfType<ListBox>().SelectMany(x_l => x_l.Items.Cast<string>()));
                l_dialog.DialogResult = m_answer;
            }
        }
    }

    /// <summary>
    /// Walks the whole control tree depth first, each control before its children, so buttons
    /// nested in panels or tab pages are found.
    /// </summary>
    private static IEnumerable<Control> All(Control x_parent) => x_parent.Controls.Cast<Control>().SelectMany(x_c => new[] { x_c }.Concat(All(x_c)));

    /// <summary>
    /// Clicks the button of this caption in the window, as the user would.
    /// </summary>
    private static void Click(Control x_window, string x_strText)
    {
        // Matches the caption exactly and throws if no such button exists. DoEvents afterwards
        // lets the click handlers and the Idle answering run before the test goes on.
        All(x_window).OfType<Button>().First(x_b => x_b.Text == x_strText).PerformClick();
        Application.DoEvents();
    }

    /// <summary>
    /// Selects the PN in the PN tab and clicks the tab's button.
    /// </summary>
    private void ClickOnPN(string x_strPN, string x_strButton)
    {
        // The row is selected before the click because the tab's buttons act on the selected PN.
        m_main.MTabPN.GetList().GoToRowWithValue("Part Number", x_strPN);
        Click(m_main.MTabPN, x_strButton);
    }

    private string Field(string x_strTable, string x_strKey, string x_strKeyValue, string x_strField)
    {
        // Table, key and field names are put straight into the SQL text, and only the key value is
        // passed as @p0.
        DataTable l_dt = m_db.SendRequest($"SELECT `{x_strField}` FROM `{x_strTable}` WHERE `{x_strKey}`=@p0", ManageDataBase.Access.Read, x_strKeyValue);
        // Returns null only when no row matches, which the tests use to check that a row was
        // deleted. A NULL column gives "" instead.
        return l_dt.Rows.Count == 0 ? null : l_dt.Rows[0][0].ToString();
    }

    private string[] Rows(string x_strRequest)
    {
        // Flattens each row into its columns joined by ':', for example "RES-0001:1" for a part
        // number and a status.
        return m_db.SendRequest(x_strRequest).Rows.Cast<DataRow>().Select(x_r => string.Join(":", x_r.ItemArray)).ToArray();
    }

    private string[] WorkflowLog()
    {
        return Rows("SELECT `Type`, `Item`, `Status`, `User` FROM `WorkflowLog` ORDER BY `ID`");
    }

    [Theory]
    [InlineData("Add PN", "", "Resistor")]
    [InlineData("Add PN", "RES-0100", "")]
    [InlineData("Copy PN", "RES-0100", "")]
    public void AddAndCopyPNAreRefusedWithoutPartNumberOrPartType(string x_strButton, string x_strPN, string x_strPartType)
    {
        // RES-0001 is selected first so that Copy PN has a source PN to fill the form from.
        ClickOnPN("RES-0001", x_strButton);
        m_main.FormAdd.SetValue("PartNumber", "Part Number", x_strPN);
        m_main.FormAdd.SetValue("PartType", "Part Type", x_strPartType);
        Click(m_main.FormAdd, "Add");
        Assert.Contains("Add PN: Part Number and Part Type must be filled", m_messages);
        Assert.False(m_main.FormAdd.HasBeenSentToDB);
        // The four seeded PNs are still the only rows.
        Assert.Equal(4, m_db.SendRequest("SELECT * FROM `PartNumber`").Rows.Count);
    }

    [Fact]
    public void AddPNSavesItWithItsDerivedStatuses()
    {
        Click(m_main.MTabPN, "Add PN");
        m_main.FormAdd.SetValue("PartNumber", "Part Number", "RES-0100");
        m_main.FormAdd.SetValue("PartType", "Part Type", "Resistor");
        m_main.FormAdd.SetValue("Case", "Case", "0603");
        m_main.FormAdd.SetValue("PartNumber", "Schematic Part", "L:\\CAPTURE_LIB\\RES.OLB");
        Click(m_main.FormAdd, "Add");
        // The footprint and the symbol come from case 0603. The statuses and the user are derived
        // on saving, not typed into the form.
        Assert.Equal(new[] { "RES-0100:FP0603:SYM0603:1:0:1:admin" },
            Rows("SELECT `Part Number`, `PCB_Footprint`, `ALT_SYMBOLS`, `ECAD Status`, `Multi-Source Status`, `WorkflowStatus`, `WorkflowUser` FROM `PartNumber` WHERE `Part Number`='RES-0100'"));
        Assert.Equal(new[] { "PN:RES-0100:1:admin" }, WorkflowLog());
        Assert.Contains("RES-0100", m_main.MTabPN.GetList().GetColumn("Part Number"));
    }

    /// <summary>
    /// The ECAD status is OK only with a case that has a footprint and a schematic part other than
    /// the library root or NONE; the multi-source status counts the accepted MPNs.
    /// </summary>
    [Theory]
    [InlineData("0603", "L:\\CAPTURE_LIB\\RES.OLB", "1:FP0603")]
    [InlineData("HDR", "L:\\CAPTURE_LIB\\RES.OLB", "2:")]
    [InlineData("", "L:\\CAPTURE_LIB\\RES.OLB", "2:")]
    [InlineData("0603", "L:\\CAPTURE_LIB\\", "2:FP0603")]
    [InlineData("0603", "NONE", "2:FP0603")]
    public void ModifyPNDerivesTheECADAndMultiSourceStatuses(string x_strCase, string x_strSchematicPart, string x_strECAD)
    {
        // Case and schematic part are changed in the database before the form opens, so Modify
        // saves them as loaded. For example, case HDR has a NULL footprint, so its expected row
        // starts "2:" with an empty footprint.
        m_db.SendUpdateRequest("UPDATE `PartNumber` SET `Case`=@p0, `Schematic Part`=@p1 WHERE `Part Number`='RES-0001'", ManageDataBase.Access.Update, x_strCase, x_strSchematicPart);
        ClickOnPN("RES-0001", "Modify PN (C+DClic)");
        Assert.Equal(AddInDataBase.DBAccessMode.Update, m_main.FormAdd.CurrentDBAccessMode);
        Click(m_main.FormAdd, "Modify");
        // The multi-source status expected is 1 in every case, since the seeded MPNs stay the same
        // across all the cases.
        Assert.Equal(x_strECAD + ":1", Rows("SELECT `ECAD Status`, `PCB_Footprint`, `Multi-Source Status` FROM `PartNumber` WHERE `Part Number`='RES-0001'").Single());
    }

    /// <summary>
    /// Saving moves a PN in qualification or rejected to implemented, and gives a new PN without
    /// user the current one; each move is logged.
    /// </summary>
    [Theory]
    [InlineData(1, null, "1:admin", "PN:RES-0001:1:admin")]
    [InlineData(1, "bob", "1:bob", null)]
    [InlineData(2, "bob", "4:admin", "PN:RES-0001:4:admin")]
    public void ModifyPNMovesTheWorkflowAndLogsIt(int x_iStatus, string x_strUser, string x_strExpected, string x_strLog)
    {
        // The second case expects no log entry: status 1 with a user already set leaves both the
        // status and the user unchanged.
        m_db.SendUpdateRequest("UPDATE `PartNumber` SET `WorkflowStatus`=@p0, `WorkflowUser`=@p1 WHERE `Part Number`='RES-0001'", ManageDataBase.Access.Update, x_iStatus, x_strUser);
        ClickOnPN("RES-0001", "Modify PN (C+DClic)");
        Click(m_main.FormAdd, "Modify");
        Assert.Equal(x_strExpected, Rows("SELECT `WorkflowStatus`, `WorkflowUser` FROM `PartNumber` WHERE `Part Number`='RES-0001'").Single());
        Assert.Equal(x_strLog == null ? new string[0] : new[] { x_strLog }, WorkflowLog());
    }

    [Fact]
    public void ViewPNShowsThePNReadOnly()
    {
        ClickOnPN("RES-0001", "View PN");
        Assert.Equal(AddInDataBase.DBAccessMode.View, m_main.FormAdd.CurrentDBAccessMode);
        Assert.Equal("1k", m_main.FormAdd.GetValue("PartNumber", "Value"));
        Assert.Equal("2", m_main.FormAdd.GetValue("WorkflowStatus", "Workflow Status"));
    }

    [Fact]
    public void DeletePNIsRefusedWhileMPNsAreAttached()
    {
        // Refused because MPNs 1, 2 and 3 are still attached. Their IDs are the items listed in
        // the message, and nothing is logged.
        ClickOnPN("RES-0001", "Delete PN");
        Assert.Equal(new[] { "1", "2", "3" }, m_listed);
        Assert.NotNull(Field("PartNumber", "Part Number", "RES-0001", "Value"));
        Assert.Empty(WorkflowLog());
    }

    [Theory]
    [InlineData(DialogResult.Yes, true)]
    [InlineData(DialogResult.No, false)]
    public void DeletePNAsksThenDeletesAndLogs(DialogResult x_answer, bool x_bDeleted)
    {
        m_answer = x_answer;
        // CON-0001 has no MPN attached, so the confirmation question is asked and m_answer decides
        // whether the row is deleted.
        ClickOnPN("CON-0001", "Delete PN");
        Assert.Equal(x_bDeleted, Field("PartNumber", "Part Number", "CON-0001", "Value") == null);
        Assert.Equal(x_bDeleted ? new[] { "PN:CON-0001:5:admin" } : new string[0], WorkflowLog());
        Assert.Equal(x_bDeleted, !m_main.MTabPN.GetList().GetColumn("Part Number").Contains("CON-0001"));
    }

    /// <summary>
    /// The copy gets the next free PN; its MPNs are none, the source's accepted ones (restricted
    /// ones too on Yes), or new copies of those, with the source's quantities (1 when none).
    /// </summary>
    [Theory]
    [InlineData("Copy PN", DialogResult.Yes, new string[0])]
    [InlineData("Copy PN + MPNs", DialogResult.Yes, new[] { "1:MFR-A:2", "2:MFR-B:1" })]
    [InlineData("Copy PN + MPNs", DialogResult.No, new[] { "1:MFR-A:2" })]
    [InlineData("Copy PN + new MPNs", DialogResult.Yes, new[] { "4:Copied MFR-A:2", "5:Copied MFR-B:1" })]
    public void CopyPNCopiesItsMPNsByMode(string x_strButton, DialogResult x_answer, string[] x_expected)
    {
        ClickOnPN("RES-0001", x_strButton);
        // Another PN is selected while the copy form is open.
        m_main.MTabPN.GetList().GoToRowWithValue("Part Number", "CON-0001");
        // Set only now, because the Yes or No question comes while the copy is being saved, not
        // when the form opens.
        m_answer = x_answer;
        Click(m_main.FormAdd, "Add");
        Assert.Equal("Copied 1k", Field("PartNumber", "Part Number", "RES-0002", "Value"));
        Assert.Equal(x_expected, Rows("SELECT `MfrPartNumber`.`ID`, `Mfr Item No`, `Quantity` FROM `PartNumberAssembly` JOIN `MfrPartNumber` ON `MfrPartNumber`.`ID`=`Mfr Part Number ID` "
            + "WHERE `Part Number`='RES-0002' ORDER BY `MfrPartNumber`.`ID`"));
        // The multi-source status is "0" when the copy has no MPN and "1" otherwise.
        Assert.Equal(x_expected.Length == 0 ? "0" : "1", Field("PartNumber", "Part Number", "RES-0002", "Multi-Source Status"));
        // Only the new-MPNs mode creates MPNs, with IDs 4 and 5 following the three seeded ones,
        // and each creation is logged.
        Assert.Equal(x_strButton.EndsWith("new MPNs") ? 2 : 0, WorkflowLog().Count(x_l => x_l.StartsWith("MPN:")));
    }

    [Theory]
    [InlineData("Clipboard PN", "RES-0001")]
    [InlineData("Clipboard Short Desc.", "Resistor 1k")]
    [InlineData("Clipboard Case", "0603")]
    public void ClipboardButtonsCopyTheSelectedPN(string x_strButton, string x_strExpected)
    {
        ClickOnPN("RES-0001", x_strButton);
        Assert.Equal(x_strExpected, Clipboard.GetText());
    }

    [Fact]
    public void ECADStatusAllUpdateChecksEveryPN()
    {
        // Every PN first gets a footprint and a schematic path. Then CON-0001 gets NONE and
        // CON-0003 loses its footprint, and CON-0002 has no case, so only RES-0001 keeps status 1.
        m_db.SendUpdateRequest("UPDATE `PartNumber` SET `PCB_Footprint`='FP', `Schematic Part`='L:\\\\CAPTURE_LIB\\\\X.OLB'", ManageDataBase.Access.Update);
        m_db.SendUpdateRequest("UPDATE `PartNumber` SET `Schematic Part`='NONE' WHERE `Part Number`='CON-0001'", ManageDataBase.Access.Update);
        m_db.SendUpdateRequest("UPDATE `PartNumber` SET `PCB_Footprint`=NULL WHERE `Part Number`='CON-0003'", ManageDataBase.Access.Update);
        // The button sits on the admin page, which is selected and given a message pump before the
        // click.
        m_main.m_tabControl.SelectedTab = m_main.m_TabPageAdmin;
        Application.DoEvents();
        Click(m_main, "Update all ECAD status");
        Assert.Equal(new[] { "CON-0001:2", "CON-0002:2", "CON-0003:2", "RES-0001:1" }, Rows("SELECT `Part Number`, `ECAD Status` FROM `PartNumber` ORDER BY `Part Number`"));
    }

    [Fact]
    public void PNDetailsShowsTheStockAndTheMPNs()
    {
        ClickOnPN("RES-0001", "View PN/MPNs (DClic)");
        PNDetails l_details = m_main.FormPNDetails;
        Assert.Equal("0603", l_details.CurrentCase);
        Assert.Equal(new[] { "100" }, l_details.m_SqlListStock.GetColumn("Stock"));
        Assert.Equal(new[] { "1", "2", "3" }, l_details.m_SqlListMPN.GetColumn("MPN ID"));
    }

    [Fact]
    public void PNDetailsAttachesThenDetachesMPNs()
    {
        ClickOnPN("CON-0001", "View PN/MPNs (DClic)");
        // The two inputs are consumed in the order the dialogs open: the MPN ID 2 first, then the
        // quantity 3.
        m_inputs.Enqueue("2");
        m_inputs.Enqueue("3");
        Click(m_main.FormPNDetails, "Attach MPN");
        Assert.Equal(new[] { "CON-0001:2:3" }, Rows("SELECT `Part Number`, `Mfr Part Number ID`, `Quantity` FROM `PartNumberAssembly` WHERE `Part Number`='CON-0001'"));
        Assert.Equal(new[] { "2" }, m_main.FormPNDetails.m_SqlListMPN.GetColumn("MPN ID"));
        m_answer = DialogResult.Yes;
        Click(m_main.FormPNDetails, "Detach all MPNs");
        // Detaching clears only CON-0001's links, and RES-0001 keeps its three MPNs.
        Assert.Empty(m_main.RequestSimplifier.GetMfrPartNumberID("CON-0001"));
        Assert.Equal(0, m_main.FormPNDetails.m_SqlListMPN.TotalRow);
        Assert.Equal(3, m_main.RequestSimplifier.GetMfrPartNumberID("RES-0001").Length);
    }

    [Theory]
    [InlineData("99", "Attach MPN: MPN ID '99' not found\nPlease enter the ID of an existing MPN")]
    [InlineData("1", "Attach MPN: The MPN ID '1' is already attached to the PN 'RES-0001'")]
    public void AttachMPNRefusesAnUnknownOrAttachedMPN(string x_strMPNID, string x_strMessage)
    {
        ClickOnPN("RES-0001", "View PN/MPNs (DClic)");
        m_inputs.Enqueue(x_strMPNID);
        // The quantity input is queued in case a second box opens. Only the one refusal message is
        // expected, and RES-0001 keeps its three MPNs.
        m_inputs.Enqueue("1");
        Click(m_main.FormPNDetails, "Attach MPN");
        Assert.Equal(new[] { x_strMessage }, m_messages);
        Assert.Equal(3, m_main.RequestSimplifier.GetMfrPartNumberID("RES-0001").Length);
    }

    [Fact]
    public void AddMPNCreatesLogsAndAttachesIt()
    {
        ClickOnPN("CON-0001", "View PN/MPNs (DClic)");
        // Inputs in dialog order: the MPN name, the value stored in its third column (4 in the
        // expected row), and the quantity 2.
        foreach (string l_strInput in new[] { "MFR-NEW", "4", "2" })
            m_inputs.Enqueue(l_strInput);
        Click(m_main.FormPNDetails, "Add MPN");
        Assert.Equal(new[] { "4:MFR-NEW:4:admin" }, Rows("SELECT * FROM `MfrPartNumber` WHERE `ID`=4"));
        Assert.Equal(new[] { "CON-0001:4:2" }, Rows("SELECT `Part Number`, `Mfr Part Number ID`, `Quantity` FROM `PartNumberAssembly` WHERE `Part Number`='CON-0001'"));
        Assert.Equal(new[] { "MPN:4:1:admin" }, WorkflowLog());
    }

    [Fact]
    public void MPNListOpensMPNDetailsWhoseButtonsActOnTheSelectedPN()
    {
        m_db.SendRequest("INSERT INTO `PartNumberAssembly` (`Part Number`, `Mfr Part Number ID`, `Quantity`) VALUES ('CON-0002', 2, 1)", ManageDataBase.Access.Insert);
        ClickOnPN("RES-0001", "View PN/MPNs (DClic)");
        // The expected part-number list means the selected row is MPN 2, the one also linked to
        // CON-0002 just above.
        m_main.FormPNDetails.m_SqlListMPN.GoToRow(1, true);
        // The double-click action is invoked directly instead of simulating a mouse double-click
        // on the list.
        m_main.FormPNDetails.m_SqlListMPN.ActionOnList.m_ActDClickSqlList();
        MPNDetails l_mpn = m_main.FormMPNDetails;
        Assert.Equal(new[] { "RES-0001", "CON-0002" }, l_mpn.m_SqlListMPN.GetColumn("Part Number"));
        l_mpn.m_SqlListMPN.GoToRowWithValue("Part Number", "CON-0002");
        Assert.Equal("Plug", l_mpn.ShortDesc);
        Click(l_mpn, "View PN");
        Assert.Equal("CON-0002", m_main.FormAdd.GetValue("PartNumber", "Part Number"));
    }

    [Fact]
    public void MatesDetailsListsTheMatesWrittenEitherWay()
    {
        // CON-0001 is stored once as PartNumber1 and once as PartNumber2. The CON-0002/CON-0003
        // row does not involve it and must not be listed.
        m_db.SendRequest("INSERT INTO `MatesWith` (`PartNumber1`, `PartNumber2`) VALUES ('CON-0001', 'CON-0002'), ('CON-0003', 'CON-0001'), ('CON-0002', 'CON-0003')", ManageDataBase.Access.Insert);
        ClickOnPN("CON-0001", "Mates With...");
        // Sorted before comparing, because the order of the list is not what is tested.
        Assert.Equal(new[] { "CON-0002", "CON-0003" }, m_main.FormMatesDetails.m_SqlListPN.GetColumn("Part Number").OrderBy(x_pn => x_pn));
        Assert.Equal("CON-0001", m_main.FormMatesDetails.CurPartNumber);
    }

    [Theory]
    [InlineData("CON-0002", "RES-0001:CON-0002")]
    [InlineData("NOPE", null)]
    public void AddMatingPNLinksAnExistingPN(string x_strMate, string x_strRow)
    {
        ClickOnPN("RES-0001", "Mates With...");
        m_inputs.Enqueue(x_strMate);
        Click(m_main.FormMatesDetails, "Add Mating PN");
        Assert.Equal(x_strRow == null ? new string[0] : new[] { x_strRow }, Rows("SELECT `PartNumber1`, `PartNumber2` FROM `MatesWith`"));
        Assert.Equal(x_strRow == null ? 0 : 1, m_main.FormMatesDetails.m_SqlListPN.TotalRow);
        // Only an unknown PN produces the message. A known PN gives one row, written with the
        // current PN first.
        Assert.Equal(x_strRow == null, m_messages.Any(x_m => x_m.StartsWith("Add Mates With: The PN 'NOPE'")));
    }

    [Theory]
    [InlineData(DialogResult.OK, 1)]
    [InlineData(DialogResult.Cancel, 2)]
    public void DeleteMatingPNAsksFirst(DialogResult x_answer, int x_iLeft)
    {
        m_db.SendRequest("INSERT INTO `MatesWith` (`PartNumber1`, `PartNumber2`) VALUES ('CON-0001', 'CON-0002'), ('CON-0003', 'CON-0001')", ManageDataBase.Access.Insert);
        ClickOnPN("CON-0001", "Mates With...");
        // CON-0003 is the mate stored in PartNumber1 of its row, so deleting it tests the reversed
        // direction.
        m_main.FormMatesDetails.m_SqlListPN.GoToRowWithValue("Part Number", "CON-0003");
        m_answer = x_answer;
        Click(m_main.FormMatesDetails, "Delete Mating PN");
        Assert.Equal(x_iLeft, m_db.SendRequest("SELECT * FROM `MatesWith`").Rows.Count);
        Assert.Equal(x_iLeft, m_main.FormMatesDetails.m_SqlListPN.TotalRow);
        // After an OK, CON-0003's row is gone, so its ID lookup returns null.
        Assert.Equal(x_iLeft == 1, Field("MatesWith", "PartNumber1", "CON-0003", "ID") == null);
    }

    [Fact]
    public void ViewCaseShowsTheCaseThenTheNextOneOfTheList()
    {
        ClickOnPN("CON-0003", "View Case (S+DClic)");
        Assert.Equal(AddInDataBase.DBAccessMode.View, m_main.FormAdd.CurrentDBAccessMode);
        Assert.Equal("HDR", m_main.FormAdd.GetValue("Case", "Case"));
        // Next moves the PN tab to the following row, RES-0001, and the form then shows that PN's
        // case 0603.
        Click(m_main.FormAdd, "Next >");
        Assert.Equal("RES-0001", m_main.MTabPN.GetSelectedValue("Part Number"));
        Assert.Equal("FP0603", m_main.FormAdd.GetValue("Case", "Allegro_PCB_Footprint"));
    }

    [Fact]
    public void ViewCaseTellsWhenThePNHasNoCase()
    {
        ClickOnPN("CON-0002", "View Case (S+DClic)");
        // CON-0002's case is NULL, so the message names an empty case and no form is opened.
        Assert.Equal(new[] { "View Case: Case '' not found\nPlease select a PN with a case or check if the case exists" }, m_messages);
        Assert.Null(m_main.FormAdd);
    }
}
