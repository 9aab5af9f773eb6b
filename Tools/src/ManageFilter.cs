using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Tools;

namespace GUI
{
    /// <summary>
    /// Filter boxes laid out from Params, one per ParamsTextBox of TextBoxAssociation; Condition is
    /// the SQL condition of the filled boxes.
    /// </summary>
    public class ManageFilter : UserControl
    {
        private List<Label> m_Labels = new List<Label>();
        private List<TextBox> m_TextBoxes = new List<TextBox>();
        private string m_strCondition = "";

        public ManageDataBase ConnectedDatabase { get; set; }
        public ParamsFilter Params { get; set; }
        public List<ParamsTextBox> TextBoxAssociation { get; } = new List<ParamsTextBox>();

        /// <summary>
        /// Run when Enter is pressed in a box.
        /// </summary>
        public Action ActValidationTextBox { get; set; }

        /// <summary>
        /// `Table`.`Field` LIKE '%text%' of each filled box, AND-ed; with every box empty, the
        /// value last set ("" at first).
        /// </summary>
        public string Condition
        {
            get
            {
                string l_strCondition = string.Join(" AND ", m_TextBoxes.Where(b => b.Text != "").Select(b => string.Format("`{0}`.`{1}` LIKE '%{2}%'",
                    ((ParamsTextBox)b.Tag).TableName, ((ParamsTextBox)b.Tag).Field, b.Text.Replace("\\", "\\\\").Replace("'", "''"))));
                return l_strCondition == "" ? m_strCondition : l_strCondition;
            }
            set { m_strCondition = value; }
        }

        /// <summary>
        /// Removes the boxes and their associations.
        /// </summary>
        public void ClearAllFilter()
        {
            Controls.Clear();
            m_Labels.Clear();
            m_TextBoxes.Clear();
            TextBoxAssociation.Clear();
        }

        /// <summary>
        /// Builds the boxes of the first x_iNbTextBox associations (Params.NbTextBox when 0), each
        /// labelled with its Description when x_bDescription, else with its Field.
        /// </summary>
        public void Initialize(int x_iNbTextBox, bool x_bDescription = false)
        {
            Controls.Clear();
            m_Labels.Clear();
            m_TextBoxes.Clear();
            foreach (ParamsTextBox l_param in TextBoxAssociation.Take(x_iNbTextBox > 0 ? x_iNbTextBox : Params.NbTextBox))
            {
                Label l_label = new Label { Text = x_bDescription ? l_param.Description : l_param.Field };
                TextBox l_box = new TextBox { Tag = l_param };
                l_box.KeyDown += (s, e) =>
                {
                    if (e.KeyCode == Keys.Enter)
                    {
                        e.SuppressKeyPress = true;
                        ActValidationTextBox?.Invoke();
                    }
                };
                m_Labels.Add(l_label);
                m_TextBoxes.Add(l_box);
                Controls.Add(l_label);
                Controls.Add(l_box);
            }
            AutoAdjustColumn();
        }

        /// <summary>
        /// Places the boxes row by row, NbColumn per row; in each column the labels take the width
        /// of the longest one and the boxes the rest of WidthColumn.
        /// </summary>
        public void AutoAdjustColumn()
        {
            int l_iNbColumn = Math.Max(1, Params.NbColumn);
            int[] l_aiLabelWidth = new int[l_iNbColumn];
            for (int i = 0; i < m_Labels.Count; i++)
            {
                l_aiLabelWidth[i % l_iNbColumn] = Math.Max(l_aiLabelWidth[i % l_iNbColumn], m_Labels[i].PreferredWidth);
            }
            for (int i = 0; i < m_TextBoxes.Count; i++)
            {
                int l_iColumn = i % l_iNbColumn;
                int l_iX = Params.HorizontalPaddingLeft + Params.WidthColumn.Take(l_iColumn).Sum() + l_iColumn * Params.HorizontalSpace;
                int l_iY = i / l_iNbColumn * (m_TextBoxes[i].Height + Params.VerticalSpace);
                m_Labels[i].SetBounds(l_iX, l_iY + 3, l_aiLabelWidth[l_iColumn], m_TextBoxes[i].Height - 3);
                m_TextBoxes[i].SetBounds(l_iX + l_aiLabelWidth[l_iColumn], l_iY, Params.WidthColumn[l_iColumn] - l_aiLabelWidth[l_iColumn], m_TextBoxes[i].Height);
            }
        }

        /// <summary>
        /// Takes the given width and the height of the rows of boxes, at most x_max.Height.
        /// </summary>
        public void AutoAdjustSize(Size x_max)
        {
            int l_iBottom = m_TextBoxes.Count == 0 ? 0 : m_TextBoxes.Max(b => b.Bottom);
            Size = new Size(x_max.Width, Math.Min(x_max.Height, l_iBottom + Height - ClientSize.Height));
        }

        /// <summary>
        /// Writes x_strValue in the box of that table and field.
        /// </summary>
        public void SetFilterValue(string x_strTable, string x_strField, string x_strValue)
        {
            foreach (TextBox l_box in m_TextBoxes.Where(b => ((ParamsTextBox)b.Tag).TableName == x_strTable && ((ParamsTextBox)b.Tag).Field == x_strField))
            {
                l_box.Text = x_strValue;
            }
        }
    }

    /// <summary>
    /// A text box holding an integer (0 when its text is not one); typing a negative number runs
    /// m_ActNegativeValue.
    /// </summary>
    public class IntTextBox : TextBox
    {
        public Action m_ActNegativeValue;

        public int iValue
        {
            get { int.TryParse(Text, out int l_iValue); return l_iValue; }
            set { Text = value.ToString(); }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (iValue < 0) { m_ActNegativeValue?.Invoke(); }
        }
    }
}
