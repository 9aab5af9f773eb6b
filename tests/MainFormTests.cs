using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using EPDB_GalbelorPartDataBase;
using Tools;
using Xunit;

/// <summary>
/// The main window: the log-in, the tabs built from Parameters.Json, the admin tab given by the
/// user's rights, the windows it keeps, and the table viewer of the admin tab.
/// </summary>
public class MainFormTests : IDisposable
{
    private const string OtherUser = "epdb_t_app_user";
    private readonly ManageDataBase m_db = Support.NewDataBase("app");
    private Queue<string[]> m_logIns;
    private Queue<DialogResult> m_answers;
    private readonly List<Form> m_answered = new List<Form>();
    private readonly List<string> m_messages = new List<string>();
    private MainForm m_main;

    public MainFormTests()
    {
        m_db.SendRequest("INSERT INTO `UserRights` VALUES ('admin', 'admin', 1, 1, 1, 1, 1, 1)", ManageDataBase.Access.Insert);
        m_db.SendRequest("INSERT INTO `PartNumber` (`Part Number`, `Value`, `ECAD Status`) VALUES ('RES-0001', '1k', 1), ('RES-0002', '2k', 2)", ManageDataBase.Access.Insert);
        m_db.SendRequest("INSERT INTO `PCBAssembly` (`PCB`, `Archived`) VALUES ('JALVEVIK100_01A', 0), ('JALVEVIK101_01A', 1)", ManageDataBase.Access.Insert);
        m_db.SendRequest("INSERT INTO `Projects` VALUES ('P1'), ('P2')", ManageDataBase.Access.Insert);
    }

    public void Dispose()
    {
        Application.Idle -= AnswerDialog;
        if (m_main != null && !m_main.IsDisposed)
        {
            m_main.CloseAlert = false;
            m_main.Close();
        }
        // The hook still points at this test's window; other tests reset the rights too.
        Global.ActionOnUserAccessReset = null;
    }

    /// <summary>
    /// Answers each new dialog: a log-in box with the next account of m_logIns (null = Cancel),
    /// any other with the next of m_answers. The message-box closer is idle meanwhile, so it
    /// cannot answer a log-in box first.
    /// </summary>
    private void AnswerDialog(object sender, EventArgs e)
    {
        Form l_dialog = Application.OpenForms.Cast<Form>().LastOrDefault(x_f => x_f.Modal && !m_answered.Contains(x_f));
        if (l_dialog == null)
            return;
        m_answered.Add(l_dialog);
        if (!(l_dialog is LogIn))
            m_messages.Add(l_dialog.Text);
        string[] l_account = l_dialog is LogIn ? m_logIns.Dequeue() : null;
        if (l_account != null)
        {
            l_dialog.Controls["m_tbUser"].Text = l_account[0];
            l_dialog.Controls["m_tbPassword"].Text = l_account[1];
        }
        l_dialog.DialogResult = l_dialog is LogIn ? (l_account == null ? DialogResult.Cancel : DialogResult.OK) : m_answers.Dequeue();
    }

    /// <summary>
    /// Shows the main window on the test database and answers its dialogs (log-in boxes with
    /// these accounts, the others with x_answers); returns once the tabs are built or the window
    /// is closed, with the titles of the dialogs other than log-in boxes in m_messages.
    /// </summary>
    private void Start(DialogResult[] x_answers, params string[][] x_logIns)
    {
        m_logIns = new Queue<string[]>(x_logIns);
        m_answers = new Queue<DialogResult>(x_answers);
        Support.Answer(DialogResult.None);
        Application.Idle += AnswerDialog;
        m_main = new MainForm(m_db);
        m_main.Show();
        DateTime l_end = DateTime.Now.AddSeconds(30);
        while (m_main.MTabPN == null && !m_main.IsDisposed && DateTime.Now < l_end)
            Application.DoEvents();
        Application.Idle -= AnswerDialog;
        Support.Answer(DialogResult.OK);
    }

    private void Start(params string[][] x_logIns)
    {
        Start(new DialogResult[0], x_logIns);
    }

    [Fact]
    public void LogInRetriesAWrongPasswordThenShowsTheTabs()
    {
        Start(new[] { DialogResult.OK }, new[] { "admin", "wrong" }, new[] { "admin", "admin" });
        Assert.NotNull(m_main.MTabPN);
        Assert.Equal(new[] { "Log in" }, m_messages);
        Assert.Equal("EPDB - admin", m_main.Text);
        Assert.Equal(2, m_main.MTabPN.GetList().TotalRow);
        Assert.Equal(2, m_main.MTabPCBA.GetList().TotalRow);
    }

    [Fact]
    public void RefreshingATabKeepsItsSelectedRow()
    {
        Start(new[] { "admin", "admin" });
        m_main.MTabPCBA.GetList().GoToRowWithValue("PCB", "JALVEVIK101_01A");
        m_db.SendRequest("INSERT INTO `PCBAssembly` (`PCB`) VALUES ('JALVEVIK999_01A')", ManageDataBase.Access.Insert);
        m_main.MTabPCBA.RefreshList();
        Assert.Equal("JALVEVIK101_01A", m_main.MTabPCBA.GetSelectedValue("PCB"));
    }

    /// <summary>
    /// Cancel asks whether to leave: Yes closes the program, No shows the log-in box again.
    /// </summary>
    [Theory]
    [InlineData(DialogResult.Yes, true)]
    [InlineData(DialogResult.No, false)]
    public void CancelledLogInAsksToExit(DialogResult x_answer, bool x_bExits)
    {
        Start(new[] { x_answer }, null, new[] { "admin", "admin" });
        Assert.Equal(new[] { "Exit" }, m_messages);
        Assert.Equal(x_bExits, m_main.IsDisposed);
        Assert.Equal(x_bExits, m_main.MTabPN == null);
    }

    [Theory]
    [InlineData(false, false)]
    [InlineData(true, false)]
    [InlineData(true, true)]
    public void AdminTabFollowsTheUserRights(bool x_bAdminPanel, bool x_bTableTools)
    {
        m_db.SendUpdateRequest($"CREATE USER IF NOT EXISTS '{OtherUser}'@'%' IDENTIFIED BY 'user'", ManageDataBase.Access.Write);
        m_db.SendUpdateRequest($"GRANT ALL PRIVILEGES ON `EPDB_t_app`.* TO '{OtherUser}'@'%'", ManageDataBase.Access.Write);
        m_db.SendInsertRequest("INSERT INTO `UserRights` (`User`, `AdminPanel`, `UserTools`, `TableTools`) VALUES (@p0, @p1, 1, @p2)", ManageDataBase.Access.Insert,
            OtherUser, x_bAdminPanel, x_bTableTools);
        Start(new[] { OtherUser, "user" });
        Assert.Equal("EPDB - " + OtherUser, m_main.Text);
        Assert.Equal(x_bAdminPanel, m_main.m_tabControl.TabPages.Contains(m_main.m_TabPageAdmin));
        if (x_bAdminPanel)
        {
            m_main.m_tabControl.SelectedTab = m_main.m_TabPageAdmin;
            Application.DoEvents();
            Assert.True(m_main.m_GroupBoxUser.Visible);
            Assert.False(m_main.m_GroupBoxToolsPwd.Visible);
            Assert.Equal(x_bTableTools, m_main.m_GroupBoxManageTable.Visible);
        }
    }

    /// <summary>
    /// A window opened through a Form* field is registered under its numbered title, and the
    /// field is emptied once the window is closed.
    /// </summary>
    [Fact]
    public void OpenedWindowIsRegisteredThenForgottenWhenClosed()
    {
        Start(new[] { "admin", "admin" });
        m_main.m_ActTabPN.AddPartNumber();
        AddInDataBase l_form = m_main.FormAdd;
        Assert.Same(l_form, m_main.ListForms[l_form.Text]);
        l_form.Close();
        Application.DoEvents();
        Assert.Null(m_main.FormAdd);
        Assert.Empty(m_main.ListForms);
    }

    [Theory]
    [InlineData(DialogResult.Yes, 1)]
    [InlineData(DialogResult.No, 2)]
    public void TableViewerDeletesTheSelectedRowWhenConfirmed(DialogResult x_answer, int x_iRowsLeft)
    {
        // A key with a space in its name, as most of the schema's keys have.
        m_db.SendRequest("INSERT INTO `MFGorder` (`MFG Order`) VALUES (1), (2)", ManageDataBase.Access.Insert);
        Start(new[] { "admin", "admin" });
        TableViewer l_viewer = m_main.OpenTable("MFGorder");
        try
        {
            string l_strOrder = l_viewer.PrimaryKeySelected;
            Assert.Contains(l_strOrder, new[] { "1", "2" });
            Assert.Same(l_viewer, m_main.ListForms["TableViewer1"]);
            Support.Answer(x_answer);
            l_viewer.DeleteRow();
            Assert.StartsWith("Delete row:", Support.Messages.First());
            Assert.Equal(x_iRowsLeft, m_db.SendRequest("SELECT * FROM `MFGorder`").Rows.Count);
            Assert.Equal(x_iRowsLeft == 2, m_db.SendRequest("SELECT * FROM `MFGorder` WHERE `MFG Order`=@p0", ManageDataBase.Access.Read, l_strOrder).Rows.Count == 1);
        }
        finally
        {
            l_viewer.Close();
        }
    }
}
