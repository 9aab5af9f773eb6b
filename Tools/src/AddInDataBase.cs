using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using GUI;

namespace Tools
{
    /// <summary>
    /// The add / modify / view form of one record, built from an insert filter: one labelled box a
    /// field. The record's table is the first box's table and its key the first box's field; a
    /// combo box of another table lists that table's values and stores the chosen row's first
    /// column in the record's column of the same name. The form shows itself (modeless).
    /// </summary>
    public class AddInDataBase : FormTemplate
    {
        public enum DBAccessMode
        {
            Insert,
            Update,
            View,
        }

        /// <summary>
        /// One field of the form: the table and field it stands for, the record's column it is
        /// stored in, its control (null until InitInsertFields), a combo box's stored values, and
        /// its browse button's settings.
        /// </summary>
        private class Box
        {
            public string Table;
            public string Field;
            public string Column;
            public string Label;
            public ParamsTextBox.InputType Type;
            public bool Wide;
            public Control Control;
            public List<string> Keys;
            public int NextX;
            public bool HasPath;
            public bool PathFolder;
            public string PathDir;
        }

        private const int m_iBoxX = 160;
        private ManageDataBase m_db;
        private List<Box> m_boxes;
        private string m_strTable;
        private string m_strPK;
        /// <summary>
        /// The key of the record modified (Update mode).
        /// </summary>
        private string m_strPKValue;
        /// <summary>
        /// The key of the record last loaded by FillWithPK: the prefix of "$Last".
        /// </summary>
        private string m_strFilledPK;
        private Control m_lastControl;
        private FlowLayoutPanel m_panelBottom;
        private Button m_btnSave;
        private bool m_bAutoModify;
        private ToolTip m_toolTip = new ToolTip();

        /// <summary>
        /// Checked before saving: false blocks the save.
        /// </summary>
        public Func<bool> OnAdditionalCondition;
        /// <summary>
        /// Raised once the form is closed.
        /// </summary>
        public Action OnAfterClosing;
        /// <summary>
        /// Checked before saving with the multi-update flag (true for the "all" button of
        /// AddButtonMultiModify): false blocks the save.
        /// </summary>
        public Func<bool, bool> OnBeforeUpdate;

        public DBAccessMode CurrentDBAccessMode { get; private set; }
        public bool HasBeenSentToDB { get; private set; }
        /// <summary>
        /// Set when the user edits a box; closing unsaved changes asks first.
        /// </summary>
        public bool DataChanged { get; set; }
        /// <summary>
        /// When true, an existing key typed in the key box of an add form switches it to modify
        /// that record.
        /// </summary>
        public bool AutoFillOnChangeMode { get; set; } = true;

        /// <summary>
        /// Locks (or unlocks) the key box.
        /// </summary>
        public bool LockModify
        {
            set { Lock(m_boxes[0].Control, value); }
        }

        /// <summary>
        /// Builds the boxes of x_params, runs x_addComponents, then shows the form.
        /// </summary>
        public AddInDataBase(ManageDataBase x_db, FilterParameters x_params, Action<AddInDataBase> x_addComponents = null)
        {
            m_db = x_db;
            m_boxes = x_params.TextBox.Select(x_tb => new Box { Table = x_tb.TableName, Field = x_tb.Field, Column = x_tb.Field, Label = x_tb.Description, Type = x_tb.Type }).ToList();
            m_strTable = m_boxes[0].Table;
            m_strPK = m_boxes[0].Field;
            Text = m_strTable;

            m_panelBottom = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 35, FlowDirection = FlowDirection.RightToLeft };
            AddBottomButton(new string[] { "Cancel", "Close without saving" }, Close).Name = "m_btnCancel";
            m_btnSave = AddBottomButton(new string[] { "Add", "Save the record" }, () => Save(false));
            m_btnSave.Name = "m_btnSave";
            Controls.Add(m_panelBottom);

            InitInsertFields();
            m_boxes[0].Control.Leave += delegate
            {
                string l_strKey = Read(m_boxes[0]);
                if (AutoFillOnChangeMode && CurrentDBAccessMode == DBAccessMode.Insert && FillWithPK(l_strKey))
                {
                    ChangeMode(l_strKey);
                    m_bAutoModify = true;
                }
            };
            // A form that switched itself to modify saves as an add again once its key changes.
            m_boxes[0].Control.TextChanged += delegate
            {
                if (m_bAutoModify && Read(m_boxes[0]) != m_strPKValue)
                {
                    m_bAutoModify = false;
                    CurrentDBAccessMode = DBAccessMode.Insert;
                    m_btnSave.Text = "Add";
                }
            };
            x_addComponents?.Invoke(this);

            FormClosing += (x_sender, x_e) =>
            {
                if (DataChanged && !HasBeenSentToDB && CurrentDBAccessMode != DBAccessMode.View)
                    x_e.Cancel = MessageBox.Show("The data has been modified, close without saving ?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No;
            };
            FormClosed += delegate { OnAfterClosing?.Invoke(); };
            Show();
        }

        public string GetValue(string x_strTable, string x_strField)
        {
            return Read(Find(x_strTable, x_strField));
        }

        /// <summary>
        /// Sets a box; DataChanged is left as it was unless x_bDataChanged.
        /// </summary>
        public void SetValue(string x_strTable, string x_strField, string x_strValue, bool x_bDataChanged = false)
        {
            bool l_bChanged = DataChanged;
            Write(Find(x_strTable, x_strField), x_strValue);
            DataChanged = l_bChanged || x_bDataChanged;
        }

        /// <summary>
        /// Adds a field of the record ("Field" or "Field$Label"), or with x_association a box
        /// listing TableName2.Field2 stored in Field1; x_bWide makes the box wider. The box appears
        /// at InitInsertFields. Returns the field's index.
        /// </summary>
        public int AddTextBoxWithParam(string x_strField, bool x_bWide = false, Association x_association = null)
        {
            string[] l_spec = x_strField.Split('$');
            Box l_box = new Box { Table = m_strTable, Field = l_spec[0], Column = l_spec[0], Label = l_spec.Length > 1 ? l_spec[1] : l_spec[0] + " :", Wide = x_bWide };
            if (x_association != null)
                l_box = new Box { Table = x_association.Alias ?? x_association.TableName2, Field = x_association.Field2, Column = x_association.Field1, Label = x_association.Field1 + " :", Type = ParamsTextBox.InputType.ComboBox };
            m_boxes.Add(l_box);
            return m_boxes.Count - 1;
        }

        /// <summary>
        /// Creates the boxes not created yet, one row each.
        /// </summary>
        public void InitInsertFields()
        {
            foreach (Box l_box in m_boxes.Where(x_b => x_b.Control == null))
            {
                int l_iY = ContentBottom();
                Controls.Add(new Label { Text = l_box.Label, Location = new Point(10, l_iY + 3), Size = new Size(m_iBoxX - 15, 20) });
                if (l_box.Type == ParamsTextBox.InputType.CheckBox)
                    l_box.Control = new CheckBox();
                else if (l_box.Type == ParamsTextBox.InputType.ComboBox)
                    l_box.Control = new ComboBox();
                else
                    l_box.Control = new TextBox();
                l_box.Control.Location = new Point(m_iBoxX, l_iY);
                l_box.Control.Width = l_box.Wide ? 450 : 250;
                l_box.Control.TextChanged += delegate { DataChanged = true; };
                if (l_box.Control is CheckBox)
                    ((CheckBox)l_box.Control).CheckedChanged += delegate { DataChanged = true; };
                l_box.NextX = l_box.Control.Right + 5;
                Controls.Add(l_box.Control);
                m_lastControl = l_box.Control;
                if (l_box.Control is ComboBox)
                    FillList(l_box);
            }
            Fit();
        }

        /// <summary>
        /// Makes the field of this index read-only.
        /// </summary>
        public void SetReadOnly(int x_iIndex)
        {
            Lock(m_boxes[x_iIndex].Control, true);
        }

        /// <summary>
        /// A browse button beside the field: a folder dialog (x_bFolder) or a file dialog, opened
        /// in x_strInitialDir. A second call on the same field changes its button.
        /// </summary>
        public void AddPath(string x_strField, bool x_bFolder, string x_strInitialDir)
        {
            Box l_box = m_boxes.First(x_b => Same(x_b.Field, x_strField));
            l_box.PathFolder = x_bFolder;
            l_box.PathDir = x_strInitialDir;
            if (l_box.HasPath)
                return;
            l_box.HasPath = true;
            AddBeside(l_box, new Button { Text = "...", Width = 30 }).Click += delegate
            {
                CommonDialog l_dialog = l_box.PathFolder ? (CommonDialog)new FolderBrowserDialog { SelectedPath = l_box.PathDir } : new OpenFileDialog { InitialDirectory = l_box.PathDir };
                using (l_dialog)
                {
                    if (l_dialog.ShowDialog() == DialogResult.OK)
                        Write(l_box, l_box.PathFolder ? ((FolderBrowserDialog)l_dialog).SelectedPath : ((OpenFileDialog)l_dialog).FileName);
                }
            };
        }

        /// <summary>
        /// A date picker beside the field, which writes the picked date in it (yyyy-MM-dd).
        /// </summary>
        public void AddCalendar(string x_strField)
        {
            Box l_box = m_boxes.First(x_b => Same(x_b.Field, x_strField));
            DateTimePicker l_picker = (DateTimePicker)AddBeside(l_box, new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 110 });
            l_picker.ValueChanged += delegate { Write(l_box, l_picker.Value.ToString("yyyy-MM-dd")); };
        }

        /// <summary>
        /// A button beside the field.
        /// </summary>
        public void AddButton(string x_strTable, string x_strField, string x_strText, Action x_action)
        {
            AddBeside(Find(x_strTable, x_strField), new Button { Text = x_strText, Width = TextRenderer.MeasureText(x_strText, Font).Width + 20 }).Click += delegate { x_action(); };
        }

        /// <summary>
        /// Reloads the values listed by a combo box from its table.
        /// </summary>
        public void RefreshList(string x_strTable, string x_strField)
        {
            FillList(Find(x_strTable, x_strField));
        }

        /// <summary>
        /// Lists the combo box's table: its Field shown, its first column stored.
        /// </summary>
        private void FillList(Box x_box)
        {
            ComboBox l_combo = (ComboBox)x_box.Control;
            x_box.Keys = new List<string>();
            l_combo.Items.Clear();
            foreach (DataRow l_row in m_db.SendRequest($"SELECT * FROM `{x_box.Table}` ORDER BY `{x_box.Field}`").Rows)
            {
                x_box.Keys.Add(ToText(l_row[0]));
                l_combo.Items.Add(ToText(l_row[x_box.Field]));
            }
        }

        /// <summary>
        /// Loads the record of this key and saves later as an update of it. The title is kept: the
        /// main window has registered the form under it (MainEventForm.InitEvent).
        /// </summary>
        public void ChangeMode(string x_strPK)
        {
            FillWithPK(x_strPK);
            CurrentDBAccessMode = DBAccessMode.Update;
            m_strPKValue = x_strPK;
            m_btnSave.Text = "Modify";
        }

        /// <summary>
        /// Shows the record of this key, read-only.
        /// </summary>
        public void SetViewMode(string x_strPK)
        {
            ChangeMode(x_strPK);
            CurrentDBAccessMode = DBAccessMode.View;
            foreach (Control l_control in Controls)
                if (l_control != m_panelBottom && !(l_control is Label))
                    Lock(l_control, true);
            foreach (Control l_control in m_panelBottom.Controls)
                l_control.Visible = l_control.Name == "m_btnCancel";
        }

        /// <summary>
        /// Copies the record of this key into the boxes (the mode is kept). False when no record
        /// has this key.
        /// </summary>
        public bool FillWithPK(string x_strPK)
        {
            DataTable l_dt = m_db.SendRequest($"SELECT * FROM `{m_strTable}` WHERE `{m_strPK}` = @p0", ManageDataBase.Access.Read, x_strPK);
            if (l_dt.Rows.Count == 0)
                return false;
            m_strFilledPK = x_strPK;
            foreach (Box l_box in m_boxes.Where(x_b => l_dt.Columns.Contains(x_b.Column)))
                Write(l_box, ToText(l_dt.Rows[0][l_box.Column]));
            DataChanged = false;
            return true;
        }

        /// <summary>
        /// Inserts the record (an existing key is overwritten; "$Last" as key becomes the next
        /// free one) or updates it in modify mode, then closes the form.
        /// </summary>
        public void SendToDataBase()
        {
            bool l_bInsert = CurrentDBAccessMode == DBAccessMode.Insert;
            if (l_bInsert && Read(m_boxes[0]) == "$Last")
                Write(m_boxes[0], NextKey());
            List<string> l_columns = new List<string>();
            List<object> l_values = new List<object>();
            foreach (Box l_box in m_boxes)
            {
                string l_strValue = Read(l_box);
                // An empty box leaves its column to its default on insert, and empties it on update.
                if (l_bInsert && l_strValue == "")
                    continue;
                l_columns.Add($"`{l_box.Column}` = @p{l_values.Count}");
                l_values.Add(l_strValue == "" ? (object)DBNull.Value : l_strValue);
            }
            string l_strSet = string.Join(", ", l_columns);
            string l_strRequest = $"INSERT INTO `{m_strTable}` SET {l_strSet} ON DUPLICATE KEY UPDATE {l_strSet}";
            if (!l_bInsert)
            {
                l_values.Add(m_strPKValue);
                l_strRequest = $"UPDATE `{m_strTable}` SET {l_strSet} WHERE `{m_strPK}` = @p{l_values.Count - 1}";
            }
            if (m_db.SendUpdateRequest(l_strRequest, ManageDataBase.Access.Update, l_values.ToArray()) >= 0)
            {
                HasBeenSentToDB = true;
                DataChanged = false;
                Close();
            }
        }

        public void EnableTB(string x_strTable, string x_strField, bool x_bEnable)
        {
            Find(x_strTable, x_strField).Control.Enabled = x_bEnable;
        }

        /// <summary>
        /// A check box placed at x_offset from the bottom right corner of the last box or check
        /// box; x_onChecked gets each new Checked state.
        /// </summary>
        public CheckBox AddCheckBox(string x_strText, Point x_offset, Action<bool> x_onChecked = null)
        {
            CheckBox l_check = new CheckBox { Text = x_strText, AutoSize = true };
            l_check.Location = new Point(m_lastControl.Right + x_offset.X, m_lastControl.Bottom + x_offset.Y);
            Controls.Add(l_check);
            if (x_onChecked != null)
                l_check.CheckedChanged += delegate { x_onChecked(l_check.Checked); };
            m_lastControl = l_check;
            Fit();
            return l_check;
        }

        /// <summary>
        /// Replaces the save button by two: x_single saves this record, x_multi runs
        /// OnBeforeUpdate(true) first. Each array is {caption, tooltip}.
        /// </summary>
        public void AddButtonMultiModify(string[] x_single, string[] x_multi)
        {
            m_btnSave.Visible = false;
            AddBottomButton(x_single, () => Save(false));
            AddBottomButton(x_multi, () => Save(true));
        }

        /// <summary>
        /// A button area under the boxes: x_iNbBtnPerCol buttons a column, x_iWidthButton wide.
        /// </summary>
        public void AddButtonArea(int x_iNbBtnPerCol, int x_iWidthButton, List<STParamsButton> x_buttons)
        {
            Panel l_panel = new Panel { Location = new Point(10, ContentBottom()) };
            new CreateButtonArea(l_panel) { NbBtnPerCol = x_iNbBtnPerCol, WidthButton = x_iWidthButton }.CreateButton(x_buttons);
            Controls.Add(l_panel);
            Fit();
        }

        /// <summary>
        /// The save buttons' path: the checks, then SendToDataBase.
        /// </summary>
        private void Save(bool x_bMulti)
        {
            if ((OnAdditionalCondition == null || OnAdditionalCondition()) && (OnBeforeUpdate == null || OnBeforeUpdate(x_bMulti)))
                SendToDataBase();
        }

        /// <summary>
        /// The key after the highest key made of the same prefix as the last loaded key (its
        /// trailing digits removed) and a number, e.g. "RES-0042" after "RES-0041".
        /// </summary>
        private string NextKey()
        {
            string l_strPrefix = Regex.Replace(m_strFilledPK ?? "", @"\d+$", "");
            long l_iMax = 0;
            int l_iWidth = 1;
            foreach (DataRow l_row in m_db.SendRequest($"SELECT `{m_strPK}` FROM `{m_strTable}` WHERE `{m_strPK}` LIKE @p0", ManageDataBase.Access.Read, l_strPrefix + "%").Rows)
            {
                Match l_match = Regex.Match(l_row[0].ToString(), "^" + Regex.Escape(l_strPrefix) + @"(\d+)$");
                if (l_match.Success && long.Parse(l_match.Groups[1].Value) >= l_iMax)
                {
                    l_iMax = long.Parse(l_match.Groups[1].Value);
                    l_iWidth = l_match.Groups[1].Length;
                }
            }
            return l_strPrefix + (l_iMax + 1).ToString().PadLeft(l_iWidth, '0');
        }

        private Box Find(string x_strTable, string x_strField)
        {
            return m_boxes.First(x_b => Same(x_b.Table, x_strTable) && Same(x_b.Field, x_strField));
        }

        private static bool Same(string x_str1, string x_str2)
        {
            return string.Equals(x_str1, x_str2, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A database value as the boxes show it: flags as 1/0, dates as yyyy-MM-dd.
        /// </summary>
        private static string ToText(object x_value)
        {
            if (x_value is bool)
                return (bool)x_value ? "1" : "0";
            if (x_value is DateTime)
                return ((DateTime)x_value).ToString("yyyy-MM-dd");
            return x_value.ToString();
        }

        private static string Read(Box x_box)
        {
            if (x_box.Control is CheckBox)
                return ((CheckBox)x_box.Control).Checked ? "1" : "0";
            if (x_box.Control is ComboBox)
            {
                int l_iIndex = ((ComboBox)x_box.Control).FindStringExact(x_box.Control.Text);
                return l_iIndex >= 0 ? x_box.Keys[l_iIndex] : x_box.Control.Text;
            }
            return x_box.Control.Text;
        }

        private static void Write(Box x_box, string x_strValue)
        {
            if (x_box.Control is CheckBox)
                ((CheckBox)x_box.Control).Checked = x_strValue == "1" || Same(x_strValue, "true");
            else if (x_box.Control is ComboBox && x_box.Keys.Contains(x_strValue))
                ((ComboBox)x_box.Control).SelectedIndex = x_box.Keys.IndexOf(x_strValue);
            else
                x_box.Control.Text = x_strValue;
        }

        /// <summary>
        /// A text box becomes read-only; any other control is disabled.
        /// </summary>
        private static void Lock(Control x_control, bool x_bLock)
        {
            if (x_control is TextBox)
                ((TextBox)x_control).ReadOnly = x_bLock;
            else
                x_control.Enabled = !x_bLock;
        }

        /// <summary>
        /// Places a control to the right of a box (after the ones already there).
        /// </summary>
        private Control AddBeside(Box x_box, Control x_control)
        {
            x_control.Location = new Point(x_box.NextX, x_box.Control.Top);
            x_box.NextX = x_control.Right + 5;
            Controls.Add(x_control);
            Fit();
            return x_control;
        }

        private Button AddBottomButton(string[] x_captionToolTip, Action x_action)
        {
            Button l_button = new Button { Text = x_captionToolTip[0], AutoSize = true };
            m_toolTip.SetToolTip(l_button, x_captionToolTip[1]);
            l_button.Click += delegate { x_action(); };
            m_panelBottom.Controls.Add(l_button);
            return l_button;
        }

        private int ContentBottom()
        {
            int l_iBottom = 5;
            foreach (Control l_control in Controls)
                if (l_control != m_panelBottom)
                    l_iBottom = Math.Max(l_iBottom, l_control.Bottom + 5);
            return l_iBottom;
        }

        /// <summary>
        /// Sizes the form to its content.
        /// </summary>
        private void Fit()
        {
            int l_iRight = 0;
            foreach (Control l_control in Controls)
                if (l_control != m_panelBottom)
                    l_iRight = Math.Max(l_iRight, l_control.Right);
            ClientSize = new Size(Math.Max(l_iRight, 250) + 10, ContentBottom() + m_panelBottom.Height);
        }
    }
}
