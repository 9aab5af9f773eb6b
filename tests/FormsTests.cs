using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PCBRevision;
using Tools;
using Xunit;

/// <summary>
/// The record form (AddInDataBase), the log-in box and the PCBA naming rules.
/// </summary>
public class FormsTests
{
    private readonly ManageDataBase m_db = Support.NewDataBase("forms");

    public FormsTests()
    {
        m_db.SendRequest("INSERT INTO `PartType` VALUES ('Capacitor'), ('Resistor')", ManageDataBase.Access.Insert);
        m_db.SendRequest("INSERT INTO `PartNumber` (`Part Number`, `Value`, `Part Type`, `ECAD Status`) VALUES ('RES-0009', '1k', 'Resistor', 2), ('RES-0041', '10k', 'Resistor', 1), ('CAP-0100', '1u', 'Capacitor', 2)", ManageDataBase.Access.Insert);
    }

    /// <summary>
    /// The part-number form as the settings give it: the key, a value, and the part type combo.
    /// </summary>
    private AddInDataBase NewPNForm(Action<AddInDataBase> x_addComponents = null)
    {
        return new AddInDataBase(m_db, new FilterParameters
        {
            TextBox = new[]
            {
                new ParamsTextBox { TableName = "PartNumber", Field = "Part Number", Description = "Part Number :" },
                new ParamsTextBox { TableName = "PartNumber", Field = "Value", Description = "Value :" },
                new ParamsTextBox { TableName = "PartType", Field = "Part Type", Description = "Part Type :", Type = ParamsTextBox.InputType.ComboBox },
            }
        }, x_addComponents);
    }

    private static IEnumerable<Control> All(Control x_parent) => x_parent.Controls.Cast<Control>().SelectMany(x_c => new[] { x_c }.Concat(All(x_c)));

    /// <summary>
    /// Clicks the button of this caption, as the user would.
    /// </summary>
    private static void Click(Form x_form, string x_strText)
    {
        All(x_form).OfType<Button>().First(x_b => x_b.Text == x_strText).PerformClick();
    }

    private string PNField(string x_strPN, string x_strField)
    {
        return m_db.SendRequest($"SELECT `{x_strField}` FROM `PartNumber` WHERE `Part Number` = @p0", ManageDataBase.Access.Read, x_strPN).Rows[0][0].ToString();
    }

    [Fact]
    public void AddSavesTheRecordAndCloses()
    {
        bool l_bClosedAfterSend = false;
        AddInDataBase l_form = NewPNForm(x_a => x_a.SetValue("PartNumber", "Value", "4k7"));
        l_form.OnAfterClosing += () => l_bClosedAfterSend = l_form.HasBeenSentToDB;
        Assert.Equal(new[] { "Capacitor", "Resistor" }, All(l_form).OfType<ComboBox>().Single().Items.Cast<string>());
        l_form.SetValue("PartNumber", "Part Number", "RES-0100");
        l_form.SetValue("PartType", "Part Type", "Resistor");
        Click(l_form, "Add");
        Assert.True(l_bClosedAfterSend);
        Assert.Equal(AddInDataBase.DBAccessMode.Insert, l_form.CurrentDBAccessMode);
        Assert.Equal("4k7", PNField("RES-0100", "Value"));
        Assert.Equal("Resistor", PNField("RES-0100", "Part Type"));
    }

    [Fact]
    public void ModifyLoadsAndUpdatesTheRecord()
    {
        // The ECAD status box shows the status's label and keeps its ID.
        AddInDataBase l_form = NewPNForm(x_a =>
        {
            x_a.AddTextBoxWithParam("", false, new Association { TableName1 = "PartNumber", Field1 = "ECAD Status", TableName2 = "ECADStatus", Field2 = "ECAD status" });
            x_a.InitInsertFields();
        });
        l_form.ChangeMode("RES-0041");
        l_form.LockModify = true;
        Assert.Equal("10k", l_form.GetValue("PartNumber", "Value"));
        Assert.Equal("Resistor", l_form.GetValue("PartType", "Part Type"));
        Assert.Equal("OK", All(l_form).OfType<ComboBox>().Last().Text);
        Assert.True(All(l_form).OfType<TextBox>().First().ReadOnly);
        l_form.SetValue("PartNumber", "Value", "12k");
        l_form.SetValue("PartType", "Part Type", "Capacitor");
        Click(l_form, "Modify");
        Assert.True(l_form.HasBeenSentToDB);
        Assert.Equal("12k", PNField("RES-0041", "Value"));
        Assert.Equal("Capacitor", PNField("RES-0041", "Part Type"));
        Assert.Equal("1", PNField("RES-0041", "ECAD Status"));
        Assert.Equal(3, m_db.SendRequest("SELECT * FROM `PartNumber`").Rows.Count);
    }

    [Theory]
    [InlineData(false, true)]
    [InlineData(true, false)]
    public void AFalseCheckBlocksTheSave(bool x_bCondition, bool x_bBeforeUpdate)
    {
        bool l_bMulti = false;
        AddInDataBase l_form = NewPNForm();
        l_form.ChangeMode("RES-0041");
        l_form.SetValue("PartNumber", "Value", "12k");
        l_form.OnAdditionalCondition = () => x_bCondition;
        l_form.OnBeforeUpdate += x_multi => { l_bMulti = x_multi; return x_bBeforeUpdate; };
        l_form.AddButtonMultiModify(new[] { "This", "" }, new[] { "All", "" });
        Click(l_form, "All");
        Assert.Equal(x_bCondition, l_bMulti);
        Assert.False(l_form.HasBeenSentToDB);
        Assert.Equal("10k", PNField("RES-0041", "Value"));
        l_form.Close();
    }

    [Fact]
    public void LastCopiesUnderTheNextFreeKey()
    {
        AddInDataBase l_form = NewPNForm();
        l_form.FillWithPK("RES-0009");
        l_form.SetValue("PartNumber", "Part Number", "$Last");
        l_form.SendToDataBase();
        Assert.Equal("RES-0042", l_form.GetValue("PartNumber", "Part Number"));
        Assert.Equal("1k", PNField("RES-0042", "Value"));
    }

    [Theory]
    [InlineData("admin", LogIn.ConnectionStatus.Successful)]
    [InlineData("wrong", LogIn.ConnectionStatus.Failed)]
    public void LogInConnectsWithTheTypedAccount(string x_strPassword, LogIn.ConnectionStatus x_expected)
    {
        ManageDataBase l_db = new ManageDataBase(Support.Server, "EPDB_t_forms");
        // The log-in box is left open for the timer to type in it and press OK; the message box
        // that may follow is answered.
        Support.Answer(DialogResult.None);
        Timer l_timer = new Timer { Interval = 10 };
        l_timer.Tick += delegate
        {
            Form l_login = Application.OpenForms.OfType<LogIn>().FirstOrDefault();
            if (l_login == null)
                return;
            l_timer.Dispose();
            Support.Answer(DialogResult.OK);
            l_login.Controls["m_tbUser"].Text = Support.User;
            l_login.Controls["m_tbPassword"].Text = x_strPassword;
            Click(l_login, "OK");
        };
        l_timer.Start();
        Assert.Equal(x_expected, LogIn.Show(l_db));
        Assert.Equal(x_expected == LogIn.ConnectionStatus.Failed, Support.Messages.Any(x_m => x_m.Contains("connection failed")));
    }

    [Theory]
    [InlineData("JALVEVIK123_01_01A", true, true, true, "JALVEVIK123_01", "01A")]
    [InlineData("JALVEVIK123_02_02B", true, true, false, "JALVEVIK123_02", "02B")]
    [InlineData("jalvevik123_2_2b", true, false, false, "JALVEVIK123_02", "02B")]
    [InlineData("JALVEVIK123_01_01A_old", true, false, true, "JALVEVIK123_01", "01A")]
    [InlineData("JALVEVIK123_01A", false, false, false, null, null)]
    public void PCBNamesFollowTheStandardSyntax(string x_strName, bool x_bValid, bool x_bStandard, bool x_bFirstRev, string x_strPCB, string x_strRev)
    {
        PCBStruct l_pcb = new PCBStruct(x_strName);
        Assert.Equal(x_bValid, l_pcb.IsValid);
        Assert.Equal(x_bStandard, x_strName == l_pcb.PCBAFullName);
        Assert.Equal(x_bFirstRev, l_pcb.IsFirstRev);
        Assert.Equal(x_strPCB, l_pcb.PCBFullName);
        Assert.Equal(x_strRev, l_pcb.PCBARev);
    }
}
