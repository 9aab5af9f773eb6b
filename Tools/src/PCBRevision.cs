using System.Data;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Tools;

namespace PCBRevision
{
    /// <summary>
    /// A PCBA name split in its parts. The standard name is JALVEVIK{PCBNumber}_{PCBMajRev}_{PCBARev},
    /// e.g. JALVEVIK123_01_02B: major revision two digits, PCBA revision two digits and a letter,
    /// 01A being the first. Any name that starts that way (in any case, with digits not padded,
    /// or followed by more text) is valid; it is standard only if it equals its PCBAFullName.
    /// </summary>
    public class PCBStruct
    {
        public bool IsValid { get; private set; }
        public bool IsFirstRev { get; private set; }
        public string PCBNumber { get; private set; }
        public string PCBMajRev { get; private set; }
        public string PCBARev { get; private set; }
        /// <summary>
        /// The board: JALVEVIK{PCBNumber}_{PCBMajRev}.
        /// </summary>
        public string PCBFullName { get; private set; }
        /// <summary>
        /// The standard name: {PCBFullName}_{PCBARev}.
        /// </summary>
        public string PCBAFullName { get; private set; }

        public PCBStruct(string x_strPCBAName)
        {
            Match l_match = Regex.Match(x_strPCBAName ?? "", @"^JALVEVIK(\d+)_(\d+)_(\d+)([A-Z])", RegexOptions.IgnoreCase);
            IsValid = l_match.Success;
            if (IsValid)
            {
                PCBNumber = l_match.Groups[1].Value;
                PCBMajRev = int.Parse(l_match.Groups[2].Value).ToString("00");
                PCBARev = int.Parse(l_match.Groups[3].Value).ToString("00") + l_match.Groups[4].Value.ToUpper();
                IsFirstRev = PCBARev == "01A";
                PCBFullName = $"JALVEVIK{PCBNumber}_{PCBMajRev}";
                PCBAFullName = $"{PCBFullName}_{PCBARev}";
            }
        }
    }

    /// <summary>
    /// The box to choose a new revision of a board: its major and PCBA revisions, beside the list
    /// of the board's revisions already in the database.
    /// </summary>
    public class PCBRevision : Form
    {
        private TextBox m_tbMajRev = new TextBox { Name = "m_tbMajRev", Location = new Point(120, 10), Width = 60 };
        private TextBox m_tbPCBARev = new TextBox { Name = "m_tbPCBARev", Location = new Point(120, 40), Width = 60 };

        private PCBRevision(PCBStruct x_pcb, ManageDataBase x_db)
        {
            Text = "Revision of JALVEVIK" + x_pcb.PCBNumber;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            m_tbMajRev.Text = x_pcb.PCBMajRev;
            m_tbPCBARev.Text = x_pcb.PCBARev;
            ListBox l_list = new ListBox { Location = new Point(200, 10), Size = new Size(200, 100) };
            foreach (DataRow l_row in x_db.SendRequest("SELECT `PCB` FROM `PCBAssembly` WHERE `PCB` LIKE @p0 ORDER BY `PCB`", ManageDataBase.Access.Read, $"JALVEVIK{x_pcb.PCBNumber}\\_%").Rows)
                l_list.Items.Add(l_row[0].ToString());
            Button l_btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(245, 120) };
            Button l_btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(325, 120) };
            Controls.AddRange(new Control[] {
                new Label { Text = "Major revision :", Location = new Point(10, 13), Width = 105 }, m_tbMajRev,
                new Label { Text = "PCBA revision :", Location = new Point(10, 43), Width = 105 }, m_tbPCBARev,
                l_list, l_btnOK, l_btnCancel });
            AcceptButton = l_btnOK;
            CancelButton = l_btnCancel;
            ClientSize = new Size(410, 155);
        }

        /// <summary>
        /// The board of x_strDefaultPCB with the revisions chosen, or null on Cancel (or when
        /// x_strDefaultPCB is not a valid name).
        /// </summary>
        public static PCBStruct Show(string x_strDefaultPCB, ManageDataBase x_db)
        {
            PCBStruct l_pcb = new PCBStruct(x_strDefaultPCB);
            if (!l_pcb.IsValid)
            {
                MessageBox.Show($"'{x_strDefaultPCB}' is not a PCBA name of the standard syntax DPNCAAA_BB_CCD", "PCB revision", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            using (PCBRevision l_form = new PCBRevision(l_pcb, x_db))
            {
                while (l_form.ShowDialog() == DialogResult.OK)
                {
                    PCBStruct l_new = new PCBStruct($"JALVEVIK{l_pcb.PCBNumber}_{l_form.m_tbMajRev.Text}_{l_form.m_tbPCBARev.Text}");
                    if (l_new.IsValid)
                        return l_new;
                    MessageBox.Show("The revisions must be two digits (major) and two digits and a letter (PCBA), e.g. 01 and 02B", "PCB revision", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return null;
            }
        }
    }
}
