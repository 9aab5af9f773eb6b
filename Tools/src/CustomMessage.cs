using System;
using System.Drawing;
using System.Windows.Forms;

namespace Tools.CustomMessage
{
    /// <summary>
    /// A modal box asking for one text, or one whole number.
    /// </summary>
    public static class InputMessage
    {
        /// <summary>
        /// The text typed (an int when x_bNumeric), or null on Cancel.
        /// </summary>
        public static object Show(string x_strMessage, string x_strDefaultValue, string x_strTitle, bool x_bNumeric = false)
        {
            int l_iDefault;
            Control l_input = x_bNumeric
                ? new NumericUpDown { Minimum = int.MinValue, Maximum = int.MaxValue, Value = int.TryParse(x_strDefaultValue, out l_iDefault) ? l_iDefault : 0 }
                : (Control)new TextBox { Text = x_strDefaultValue };
            l_input.Width = 300;
            using (Form l_form = Dialog.Create(x_strTitle, x_strMessage, l_input, MessageBoxIcon.None, true))
            {
                if (l_form.ShowDialog() != DialogResult.OK)
                    return null;
                return x_bNumeric ? (object)(int)((NumericUpDown)l_input).Value : l_input.Text;
            }
        }
    }

    /// <summary>
    /// A modal message with a list of details under it.
    /// </summary>
    public static class MessageDetails
    {
        /// <summary>
        /// x_b is never true at the callers and changes nothing.
        /// </summary>
        public static void Show(string x_strTitle, string x_strMessage, string[] x_details, MessageBoxIcon x_icon, bool x_b = false)
        {
            ListBox l_list = new ListBox { Width = 300, Height = 150 };
            l_list.Items.AddRange(x_details);
            using (Form l_form = Dialog.Create(x_strTitle, x_strMessage, l_list, x_icon, false))
                l_form.ShowDialog();
        }
    }

    /// <summary>
    /// A modal box to pick one item of a list.
    /// </summary>
    public static class ListMessage
    {
        /// <summary>
        /// The index of the item chosen (double-click or OK), or -1 on Cancel.
        /// </summary>
        public static int Show(string x_strTitle, string x_strMessage, string[] x_items, MessageBoxIcon x_icon)
        {
            ListBox l_list = new ListBox { Width = 300, Height = 150 };
            l_list.Items.AddRange(x_items);
            using (Form l_form = Dialog.Create(x_strTitle, x_strMessage, l_list, x_icon, true))
            {
                l_list.DoubleClick += delegate { l_form.DialogResult = DialogResult.OK; };
                return l_form.ShowDialog() == DialogResult.OK ? l_list.SelectedIndex : -1;
            }
        }
    }

    /// <summary>
    /// The layout the boxes share: icon and message, one control under them, OK (and Cancel).
    /// </summary>
    internal static class Dialog
    {
        public static Form Create(string x_strTitle, string x_strMessage, Control x_body, MessageBoxIcon x_icon, bool x_bCancel)
        {
            Form l_form = new Form { Text = x_strTitle, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, MaximizeBox = false };
            Icon l_icon = Icon(x_icon);
            if (l_icon != null)
                l_form.Controls.Add(new PictureBox { Image = l_icon.ToBitmap(), Location = new Point(10, 10), Size = new Size(32, 32) });
            Label l_label = new Label { Text = x_strMessage, Location = new Point(50, 10) };
            l_label.Size = l_label.PreferredSize;
            l_form.Controls.Add(l_label);
            x_body.Location = new Point(50, l_label.Bottom + 10);
            l_form.Controls.Add(x_body);
            Button l_btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(x_body.Right - 75, x_body.Bottom + 10) };
            l_form.Controls.Add(l_btnOK);
            l_form.AcceptButton = l_btnOK;
            if (x_bCancel)
            {
                Button l_btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(l_btnOK.Left - 80, l_btnOK.Top) };
                l_form.Controls.Add(l_btnCancel);
                l_form.CancelButton = l_btnCancel;
            }
            l_form.ClientSize = new Size(Math.Max(x_body.Right, l_label.Right) + 10, l_btnOK.Bottom + 10);
            return l_form;
        }

        private static Icon Icon(MessageBoxIcon x_icon)
        {
            switch (x_icon)
            {
                case MessageBoxIcon.Error:
                    return SystemIcons.Error;
                case MessageBoxIcon.Warning:
                    return SystemIcons.Warning;
                case MessageBoxIcon.Question:
                    return SystemIcons.Question;
                case MessageBoxIcon.Information:
                    return SystemIcons.Information;
                default:
                    return null;
            }
        }
    }
}
