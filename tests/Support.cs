using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EPDB_GalbelorPartDataBase;
using MySqlConnector;
using Tools;
using Xunit;

// The tests share one display and the database server: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// What the tests share: a fresh database made from the shipped schema, and the answer to the
/// message boxes that the code under test shows.
/// </summary>
public static class Support
{
    public const string Server = "127.0.0.1";
    public const string User = "admin";
    public const string Password = "admin";

    /// <summary>
    /// The texts of the message boxes shown since the last NewDataBase or Answer.
    /// </summary>
    public static readonly List<string> Messages = new List<string>();
    private static DialogResult m_answer = DialogResult.OK;
    private static string m_file;
    private static Timer m_timer;
    private static readonly Dictionary<Form, DateTime> m_fileDialogsSeen = new Dictionary<Form, DateTime>();

    public static string SchemaPath
    {
        get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "EPDB_GalbelorPartDataBase", "src", "Schema.sql"); }
    }

    /// <summary>
    /// Creates the database EPDB_t_name anew from Schema.sql and returns it connected as admin.
    /// </summary>
    public static ManageDataBase NewDataBase(string x_name)
    {
        string l_db = "EPDB_t_" + x_name;
        using (MySqlConnection l_cn = new MySqlConnection($"Server={Server};User ID={User};Password={Password};AllowUserVariables=true"))
        {
            l_cn.Open();
            new MySqlCommand($"DROP DATABASE IF EXISTS `{l_db}`; CREATE DATABASE `{l_db}` CHARACTER SET utf8mb4; USE `{l_db}`;" + File.ReadAllText(SchemaPath), l_cn).ExecuteNonQuery();
        }
        ManageDataBase l_dataBase = new ManageDataBase(Server, l_db);
        Assert.True(l_dataBase.Connect(User, Password));
        Answer(DialogResult.OK);
        return l_dataBase;
    }

    /// <summary>
    /// Shows the main window that x_create makes, logs in as admin when it asks, and returns it
    /// once its tabs are built; message boxes are then answered OK.
    /// </summary>
    public static MainForm StartLoggedIn(Func<MainForm> x_create)
    {
        Answer(DialogResult.None);
        EventHandler l_logIn = (s, e) =>
        {
            LogIn l_box = Application.OpenForms.OfType<LogIn>().FirstOrDefault(x_f => x_f.DialogResult == DialogResult.None);
            if (l_box == null)
                return;
            l_box.Controls["m_tbUser"].Text = User;
            l_box.Controls["m_tbPassword"].Text = Password;
            l_box.DialogResult = DialogResult.OK;
        };
        Application.Idle += l_logIn;
        MainForm l_main = x_create();
        l_main.Show();
        for (DateTime l_end = DateTime.Now.AddSeconds(30); l_main.MTabPN == null && DateTime.Now < l_end;)
            Application.DoEvents();
        Application.Idle -= l_logIn;
        Answer(DialogResult.OK);
        return l_main;
    }

    /// <summary>
    /// From now on every message box or dialog that opens is closed at once with this result, and
    /// its text is kept in Messages; a file dialog is given x_file (Cancel when null).
    /// </summary>
    public static void Answer(DialogResult x_result, string x_file = null)
    {
        Messages.Clear();
        m_answer = x_result;
        m_file = x_file;
        if (m_timer == null)
        {
            m_timer = new Timer { Interval = 50 };
            m_timer.Tick += (s, e) =>
            {
                foreach (Form l_form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    // Mono's file dialog reads its folder in the background first: it is answered
                    // a second after it opened, through its own name box and buttons.
                    Button l_open = l_form.Controls.OfType<Button>().FirstOrDefault(b => b.Text == "Save" || b.Text == "Open");
                    if (l_open != null)
                    {
                        if (!m_fileDialogsSeen.ContainsKey(l_form))
                        {
                            m_fileDialogsSeen[l_form] = DateTime.Now;
                        }
                        else if (DateTime.Now - m_fileDialogsSeen[l_form] > TimeSpan.FromSeconds(1))
                        {
                            m_fileDialogsSeen.Remove(l_form);
                            Messages.Add(l_form.Text + ": " + m_file);
                            l_form.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = m_file;
                            (m_file == null ? l_form.Controls.OfType<Button>().First(b => b.Text == "Cancel") : l_open).PerformClick();
                        }
                        continue;
                    }
                    // Mono's message box draws its text itself, from a private field.
                    object l_text = l_form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(l_form);
                    Messages.Add(l_form.Text + ": " + (l_text ?? string.Join(" ", l_form.Controls.Cast<Control>().Select(c => c.Text))));
                    l_form.DialogResult = m_answer;
                }
            };
            m_timer.Start();
        }
    }
}
