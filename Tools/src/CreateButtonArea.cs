using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Tools;

namespace GUI
{
    /// <summary>
    /// Buttons laid out in a panel column by column: button i is in column i / NbBtnPerCol, row
    /// i % NbBtnPerCol; a column is as wide as its widest button.
    /// </summary>
    public class CreateButtonArea
    {
        private Panel m_Panel;
        private List<Button> m_Buttons = new List<Button>();
        /// <summary>
        /// The parameters of each button (click action, allowed state, width change).
        /// </summary>
        private List<STParamsButton> m_Params = new List<STParamsButton>();
        private ToolTip m_ToolTip = new ToolTip();

        public int NbBtnPerCol { get; set; } = 1;
        public int WidthButton { get; set; } = 100;
        public int HeightButton { get; set; } = 40;
        public int PaddingHorizontal { get; set; } = 5;
        public int PaddingVertical { get; set; } = 5;

        public CreateButtonArea(Panel x_panel)
        {
            m_Panel = x_panel;
        }

        /// <summary>
        /// Adds x_iCount buttons to the panel.
        /// </summary>
        public void CreateButton(int x_iCount)
        {
            for (int i = 0; i < x_iCount; i++)
            {
                int l_iIndex = m_Buttons.Count;
                Button l_button = new Button { TextImageRelation = TextImageRelation.ImageBeforeText };
                l_button.Click += (s, e) => m_Params[l_iIndex].m_ActButton?.Invoke();
                m_Buttons.Add(l_button);
                m_Params.Add(new STParamsButton { m_bEnable = true, m_iIndex = l_iIndex });
                m_Panel.Controls.Add(l_button);
            }
            Place();
        }

        /// <summary>
        /// Adds a button for each parameter, gives it its parameters and sizes the panel to the
        /// buttons.
        /// </summary>
        public void CreateButton(List<STParamsButton> x_params)
        {
            CreateButton(x_params.Count);
            ChangeParameter(x_params);
            m_Panel.Size = GetSize();
        }

        private void Place()
        {
            int l_iX = PaddingHorizontal;
            for (int i = 0; i < m_Buttons.Count; i++)
            {
                int l_iRow = i % NbBtnPerCol;
                if (l_iRow == 0 && i > 0) { l_iX = m_Buttons.Skip(i - NbBtnPerCol).Take(NbBtnPerCol).Max(b => b.Right) + PaddingHorizontal; }
                m_Buttons[i].SetBounds(l_iX, PaddingVertical + l_iRow * (HeightButton + PaddingVertical), WidthButton + m_Params[i].m_relWidth, HeightButton);
            }
        }

        /// <summary>
        /// Gives each listed button (at its m_iIndex) its text, tooltip, icon, click action,
        /// state, visibility and width (WidthButton + m_relWidth).
        /// </summary>
        public void ChangeParameter(List<STParamsButton> x_params)
        {
            foreach (STParamsButton l_param in x_params)
            {
                Button l_button = m_Buttons[l_param.m_iIndex];
                m_Params[l_param.m_iIndex] = l_param;
                l_button.Text = l_param.m_strBtnText;
                l_button.Image = l_param.m_icon;
                l_button.Enabled = l_param.m_bEnable;
                l_button.Visible = !l_param.m_bHide;
                m_ToolTip.SetToolTip(l_button, l_param.m_strToolTipText);
            }
            Place();
        }

        /// <summary>
        /// The size the panel needs to show every button.
        /// </summary>
        public Size GetSize()
        {
            if (m_Buttons.Count == 0) { return new Size(0, 0); }
            return new Size(m_Buttons.Max(b => b.Right) + PaddingHorizontal, m_Buttons.Max(b => b.Bottom) + PaddingVertical);
        }

        /// <summary>
        /// Enables each button its m_bEnable allows.
        /// </summary>
        public void EnableAllButton()
        {
            for (int i = 0; i < m_Buttons.Count; i++) { m_Buttons[i].Enabled = m_Params[i].m_bEnable; }
        }

        /// <summary>
        /// Sets the state of the first x_abEnable.Length buttons; the others keep theirs.
        /// </summary>
        public void EnableButton(bool[] x_abEnable)
        {
            for (int i = 0; i < x_abEnable.Length && i < m_Buttons.Count; i++) { m_Buttons[i].Enabled = x_abEnable[i]; }
        }

        public void EnableButton(int x_iIndex, bool x_bEnable)
        {
            m_Buttons[x_iIndex].Enabled = x_bEnable;
        }

        public void ChangeText(int x_iIndex, string x_strText)
        {
            m_Buttons[x_iIndex].Text = x_strText;
        }
    }
}
