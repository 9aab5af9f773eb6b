/*
 * Handles the main window's child-form tracking and user-session changes. InitEvent gives each
 * opened form a numbered title, stores it in MainForm.ListForms and removes it again on close.
 * EnableGroupBox shows or hides the admin tab and its group boxes from the current user's access
 * flags. ChangeUser asks to log off, closes the other forms, then repeats the login dialog until
 * it succeeds or the user confirms exit. The constructor registers EnableGroupBox as the global
 * access-reset action.
 */
using System;
using System.Windows.Forms;
using System.Linq;
using static Tools.Dvp;
using static Tools.Parameters;
using static Tools.Tips;
using static Tools.Forms;

namespace EPDB_GalbelorPartDataBase
{
    public class MainEventForm
    {
        private MainForm m_Main;

        public MainEventForm(MainForm x_Main)
        {
            m_Main = x_Main;
            // This is a plain assignment, so it replaces any earlier action and the most recently
            // constructed instance wins.
            Tools.Global.ActionOnUserAccessReset = () =>
            {
                EnableGroupBox();
            };
        }

        public void InitEvent(object x_Form)
        {
            Form l_CurrentForm = (Form)x_Form;
            int l_iIndexForm = 1;

            l_CurrentForm.FormClosed += (sender, e) =>
               {
                   Tools.Global.ClosedForm(l_CurrentForm.Name);

                   m_Main.GetParams();

                   m_Main.ListForms.Remove(l_CurrentForm.Text);
                   m_Main.ListForms.Remove("");
               };

            // Picks the smallest suffix from 1 that no open form uses: with "Parts1" and "Parts2"
            // open, a new "Parts" becomes "Parts3"; with only "Parts2" open, it becomes "Parts1".
            while (Application.OpenForms.Cast<Form>().Where(x_FormsFound => x_FormsFound.Text == l_CurrentForm.Text + l_iIndexForm.ToString()).Count() > 0)
            {
                l_iIndexForm++;
            }

            l_CurrentForm.Text = l_CurrentForm.Text + l_iIndexForm.ToString();

            Tools.Global.NewFormOpened(l_CurrentForm);

            m_Main.ListForms.Add(l_CurrentForm.Text, x_Form);

            // If GetParams returns false, the form is closed right after being registered, and the
            // FormClosed handler above removes it from ListForms again.
            if (!m_Main.GetParams())
            {
                l_CurrentForm.Close();
            }
        }

        public void EnableGroupBox()
        {
            if (!Tools.Global.UserAccess.AdminPanel)
            {
                m_Main.m_tabControl.TabPages.Remove(m_Main.m_TabPageAdmin);
            }
            else
            {
                if (!m_Main.m_tabControl.TabPages.Contains(m_Main.m_TabPageAdmin))
                {
                    m_Main.m_tabControl.TabPages.Add(m_Main.m_TabPageAdmin);
                }
            }

            m_Main.m_GroupBoxUser.Enabled = Tools.Global.UserAccess.UserTools;
            m_Main.m_GroupBoxToolsPwd.Enabled = Tools.Global.UserAccess.CryptTools;
            m_Main.m_GroupBoxManageTable.Enabled = Tools.Global.UserAccess.TableTools;

            // Visibility follows the Enabled state, so any GroupBox on the admin tab that is
            // disabled, including by other code, is hidden here.
            foreach (GroupBox l_GroupBox in m_Main.m_TabPageAdmin.Controls.OfType<GroupBox>().Where(x_GroupBox => !x_GroupBox.Enabled))
            {
                l_GroupBox.Hide();
            }

            foreach (GroupBox l_GroupBox in m_Main.m_TabPageAdmin.Controls.OfType<GroupBox>().Where(x_GroupBox => x_GroupBox.Enabled))
            {
                l_GroupBox.Show();
            }

            m_Main.ChangeUserName(Tools.Global.UserAccess.Username);
        }

        private void CloseAllForm()
        {
            // Runs backward because closing a form removes it from OpenForms, which would shift
            // the indices of a forward loop and skip forms.
            for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
            {
                if (Application.OpenForms[i].GetType() != typeof(MainForm))
                {
                    Application.OpenForms[i].Close();
                }
            }
        }

        public void ChangeUser()
        {
            bool l_bLogOff = false;
            Tools.LogIn.ConnectionStatus l_result = Tools.LogIn.ConnectionStatus.Failed;

            DialogResult l_dialogresult = MessageBox.Show(string.Format("{0},do you want to log off ?", Tools.Global.UserAccess.Username), "Log off", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            if (l_dialogresult == DialogResult.Yes)
            {
                l_bLogOff = true;
                CloseAllForm();
            }

            if (l_bLogOff)
            {
                // Only Failed repeats the dialog; a Cancel answered "No" is turned back into
                // Failed so the login shows again, while Successful or a confirmed Cancel ends the
                // loop.
                while (l_result == Tools.LogIn.ConnectionStatus.Failed)
                {
                    l_result = Tools.LogIn.Show(m_Main.DVPELEC);

                    switch (l_result)
                    {
                        case Tools.LogIn.ConnectionStatus.Successful:
                            break;

                        case Tools.LogIn.ConnectionStatus.Cancel:

                            System.Windows.Forms.DialogResult l_exitDialogresult = MessageBox.Show("Do you want to exit the application ?", "Exit", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                            if (l_exitDialogresult == DialogResult.Yes)
                            {
                                l_result = Tools.LogIn.ConnectionStatus.Cancel;
                            }
                            else
                            {
                                l_result = Tools.LogIn.ConnectionStatus.Failed;
                            }
                            break;
                    }
                }

                // A confirmed exit closes the main window with CloseAlert cleared; otherwise the
                // access rights are reloaded for the newly logged-in user.
                if (l_result == Tools.LogIn.ConnectionStatus.Cancel)
                {
                    m_Main.CloseAlert = false;
                    m_Main.Close();
                }
                else
                {
                    Tools.Global.ResetUserAccess(m_Main.DVPELEC);
                }
            }
        }
    }
}
