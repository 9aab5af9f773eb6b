/*
 * Shows a modal dialog that asks for a user name and password. When the user confirms, the dialog
 * tries them on the given ManageDataBase and reports Successful, Failed or Cancel.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Tools
{
    /// <summary>
    /// The log-in box: the user and password of a MariaDB account, tried on the database.
    /// </summary>
    public class LogIn : Form
    {
        /// <summary>
        /// Cancel means the dialog closed without OK, so no connection was tried.
        /// </summary>
        public enum ConnectionStatus
        {
            Successful,
            Failed,
            Cancel,
        }

        private TextBox m_tbUser = new TextBox { Name = "m_tbUser", Location = new Point(90, 10), Width = 180 };
        private TextBox m_tbPassword = new TextBox { Name = "m_tbPassword", Location = new Point(90, 40), Width = 180, UseSystemPasswordChar = true };

        /// <summary>
        /// The constructor is private, so a form is only built inside Show, which also disposes it.
        /// </summary>
        private LogIn()
        {
            Text = "Log in";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = MaximizeBox = false;
            Button l_btnOK = new Button { Name = "m_btnOK", Text = "OK", DialogResult = DialogResult.OK, Location = new Point(115, 75) };
            Button l_btnCancel = new Button { Name = "m_btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(195, 75) };
            Controls.AddRange(new Control[] {
                new Label { Text = "User :", Location = new Point(10, 13), Width = 75 }, m_tbUser,
                new Label { Text = "Password :", Location = new Point(10, 43), Width = 75 }, m_tbPassword,
                l_btnOK, l_btnCancel });
            // Enter and Escape press these buttons, and each button's DialogResult closes the
            // modal form with that result.
            AcceptButton = l_btnOK;
            CancelButton = l_btnCancel;
            ClientSize = new Size(280, 110);
        }

        /// <summary>
        /// Asks the user and password and connects x_db with them.
        /// </summary>
        public static ConnectionStatus Show(ManageDataBase x_db)
        {
            using (LogIn l_form = new LogIn())
            {
                // Closing the window in any way other than OK counts as Cancel.
                if (l_form.ShowDialog() != DialogResult.OK)
                    return ConnectionStatus.Cancel;
                // The boxes are read after ShowDialog returns but before the using block disposes
                // the form.
                if (x_db.Connect(l_form.m_tbUser.Text, l_form.m_tbPassword.Text))
                    return ConnectionStatus.Successful;
                // The message names the user but never the password.
                MessageBox.Show($"The connection failed for the user '{l_form.m_tbUser.Text}'", "Log in", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return ConnectionStatus.Failed;
            }
        }
    }
}
