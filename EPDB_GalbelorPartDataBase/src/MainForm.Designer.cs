using System.Drawing;
using System.Windows.Forms;

namespace EPDB_GalbelorPartDataBase
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_PanelTop = new System.Windows.Forms.Panel();
            this.m_lbUser = new System.Windows.Forms.Label();
            this.m_BtnChangeUser = new System.Windows.Forms.Button();
            this.m_tabControl = new System.Windows.Forms.TabControl();
            this.m_TabPagePN = new System.Windows.Forms.TabPage();
            this.m_TabPagePCBA = new System.Windows.Forms.TabPage();
            this.m_TabPageAdmin = new System.Windows.Forms.TabPage();
            this.m_GroupBoxUser = new System.Windows.Forms.GroupBox();
            this.m_GroupBoxToolsPwd = new System.Windows.Forms.GroupBox();
            this.m_GroupBoxManageTable = new System.Windows.Forms.GroupBox();
            this.m_CBTable = new System.Windows.Forms.ComboBox();
            this.m_BtnOpenTable = new System.Windows.Forms.Button();
            this.m_BtnECADStatus = new System.Windows.Forms.Button();
            this.m_PanelTop.SuspendLayout();
            this.m_tabControl.SuspendLayout();
            this.m_TabPageAdmin.SuspendLayout();
            this.m_GroupBoxManageTable.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_PanelTop
            // 
            this.m_PanelTop.Controls.Add(this.m_lbUser);
            this.m_PanelTop.Controls.Add(this.m_BtnChangeUser);
            this.m_PanelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_PanelTop.Name = "m_PanelTop";
            this.m_PanelTop.Size = new System.Drawing.Size(1400, 34);
            // 
            // m_lbUser
            // 
            this.m_lbUser.AutoSize = true;
            this.m_lbUser.Location = new System.Drawing.Point(8, 10);
            this.m_lbUser.Name = "m_lbUser";
            this.m_lbUser.Text = "User :";
            // 
            // m_BtnChangeUser
            // 
            this.m_BtnChangeUser.Location = new System.Drawing.Point(220, 4);
            this.m_BtnChangeUser.Name = "m_BtnChangeUser";
            this.m_BtnChangeUser.Size = new System.Drawing.Size(140, 26);
            this.m_BtnChangeUser.Text = "Log off / log on";
            this.m_BtnChangeUser.Click += new System.EventHandler(this.m_BtnChangeUser_Click);
            // 
            // m_tabControl
            // 
            this.m_tabControl.Controls.Add(this.m_TabPagePN);
            this.m_tabControl.Controls.Add(this.m_TabPagePCBA);
            this.m_tabControl.Controls.Add(this.m_TabPageAdmin);
            this.m_tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_tabControl.Name = "m_tabControl";
            this.m_tabControl.SelectedIndex = 0;
            // 
            // m_TabPagePN
            // 
            this.m_TabPagePN.Name = "m_TabPagePN";
            this.m_TabPagePN.Text = "Part Numbers";
            // 
            // m_TabPagePCBA
            // 
            this.m_TabPagePCBA.Name = "m_TabPagePCBA";
            this.m_TabPagePCBA.Text = "PCBAs";
            // 
            // m_TabPageAdmin
            // 
            this.m_TabPageAdmin.Controls.Add(this.m_GroupBoxUser);
            this.m_TabPageAdmin.Controls.Add(this.m_GroupBoxToolsPwd);
            this.m_TabPageAdmin.Controls.Add(this.m_GroupBoxManageTable);
            this.m_TabPageAdmin.Name = "m_TabPageAdmin";
            this.m_TabPageAdmin.Text = "Admin";
            // 
            // m_GroupBoxUser
            // 
            this.m_GroupBoxUser.Location = new System.Drawing.Point(10, 10);
            this.m_GroupBoxUser.Name = "m_GroupBoxUser";
            this.m_GroupBoxUser.Size = new System.Drawing.Size(300, 120);
            this.m_GroupBoxUser.Text = "Users";
            // 
            // m_GroupBoxToolsPwd
            // 
            this.m_GroupBoxToolsPwd.Location = new System.Drawing.Point(320, 10);
            this.m_GroupBoxToolsPwd.Name = "m_GroupBoxToolsPwd";
            this.m_GroupBoxToolsPwd.Size = new System.Drawing.Size(300, 120);
            this.m_GroupBoxToolsPwd.Text = "Password tools";
            // 
            // m_GroupBoxManageTable
            // 
            this.m_GroupBoxManageTable.Controls.Add(this.m_CBTable);
            this.m_GroupBoxManageTable.Controls.Add(this.m_BtnOpenTable);
            this.m_GroupBoxManageTable.Controls.Add(this.m_BtnECADStatus);
            this.m_GroupBoxManageTable.Location = new System.Drawing.Point(630, 10);
            this.m_GroupBoxManageTable.Name = "m_GroupBoxManageTable";
            this.m_GroupBoxManageTable.Size = new System.Drawing.Size(300, 120);
            this.m_GroupBoxManageTable.Text = "Manage tables";
            // 
            // m_CBTable
            // 
            this.m_CBTable.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_CBTable.Location = new System.Drawing.Point(10, 25);
            this.m_CBTable.Name = "m_CBTable";
            this.m_CBTable.Size = new System.Drawing.Size(170, 21);
            // 
            // m_BtnOpenTable
            // 
            this.m_BtnOpenTable.Location = new System.Drawing.Point(190, 23);
            this.m_BtnOpenTable.Name = "m_BtnOpenTable";
            this.m_BtnOpenTable.Size = new System.Drawing.Size(100, 25);
            this.m_BtnOpenTable.Text = "View table";
            this.m_BtnOpenTable.Click += new System.EventHandler(this.m_BtnOpenTable_Click);
            // 
            // m_BtnECADStatus
            // 
            this.m_BtnECADStatus.Location = new System.Drawing.Point(10, 60);
            this.m_BtnECADStatus.Name = "m_BtnECADStatus";
            this.m_BtnECADStatus.Size = new System.Drawing.Size(280, 25);
            this.m_BtnECADStatus.Text = "Update all ECAD status";
            this.m_BtnECADStatus.Click += new System.EventHandler(this.m_BtnECADStatus_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1400, 900);
            this.Controls.Add(this.m_tabControl);
            this.Controls.Add(this.m_PanelTop);
            this.Name = "MainForm";
            this.Text = "EPDB";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.m_PanelTop.ResumeLayout(false);
            this.m_PanelTop.PerformLayout();
            this.m_tabControl.ResumeLayout(false);
            this.m_TabPageAdmin.ResumeLayout(false);
            this.m_GroupBoxManageTable.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private Panel m_PanelTop;
        private Label m_lbUser;
        private Button m_BtnChangeUser;
        public TabControl m_tabControl;
        private TabPage m_TabPagePN;
        private TabPage m_TabPagePCBA;
        public TabPage m_TabPageAdmin;
        public GroupBox m_GroupBoxUser;
        public GroupBox m_GroupBoxToolsPwd;
        public GroupBox m_GroupBoxManageTable;
        private ComboBox m_CBTable;
        private Button m_BtnOpenTable;
        private Button m_BtnECADStatus;
    }
}
