using System.Windows.Forms;
using System.Drawing;
using GUI;

namespace EPDB_GalbelorPartDataBase
{
    partial class PNreturnBox
    {
        /// <summary>
        /// Panel besides the 2 text box
        /// </summary>
        private Panel m_PanelBtnTextBox;
        /// <summary>
        /// Stocking list
        /// </summary>
        private SqlList m_SqlListStock;
        /// <summary>
        /// Label's list Stock 
        /// </summary>
        private Label m_lbDescSqlList;
        /// <summary>
        /// Text box quantity expected
        /// </summary>
        private Label m_lbQtyExpected;
        /// <summary>
        /// Text box quantity reel returned
        /// </summary>
        private IntTextBox m_TBReturned;
        /// <summary>
        /// label for quantity return from MFR
        /// </summary>
        private Label m_lbDescRet;
        /// <summary>
        /// label for quantity Expected to return from MFR
        /// </summary>
        private Label m_lbDescQtyExpected;
        /// <summary>
        /// Panel in which bottom buttons are placed
        /// </summary>
        private Panel m_PanelBtnBottom;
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
            // Frees designer components only on explicit dispose, not from the finalizer.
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
            Tools.ActionSQlList actionSQlList1 = new Tools.ActionSQlList();
            this.m_PanelBtnTextBox = new System.Windows.Forms.Panel();
            this.m_lbDescSqlList = new System.Windows.Forms.Label();
            this.m_lbQtyExpected = new System.Windows.Forms.Label();
            this.m_lbDescRet = new System.Windows.Forms.Label();
            this.m_lbDescQtyExpected = new System.Windows.Forms.Label();
            this.m_SqlListStock = new GUI.SqlList();
            this.m_TBReturned = new GUI.IntTextBox();
            this.m_PanelBtnBottom = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // m_PanelBtnTextBox
            // 
            this.m_PanelBtnTextBox.Location = new System.Drawing.Point(258, 3);
            this.m_PanelBtnTextBox.Name = "m_PanelBtnTextBox";
            this.m_PanelBtnTextBox.Size = new System.Drawing.Size(127, 81);
            this.m_PanelBtnTextBox.TabIndex = 4;
            // 
            // m_lbDescSqlList
            // 
            this.m_lbDescSqlList.AutoSize = true;
            this.m_lbDescSqlList.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_lbDescSqlList.Location = new System.Drawing.Point(4, 120);
            this.m_lbDescSqlList.Name = "m_lbDescSqlList";
            this.m_lbDescSqlList.Size = new System.Drawing.Size(48, 13);
            this.m_lbDescSqlList.TabIndex = 5;
            this.m_lbDescSqlList.Text = "Stock :";
            // 
            // m_lbQtyExpected
            // 
            this.m_lbQtyExpected.AutoSize = true;
            this.m_lbQtyExpected.Location = new System.Drawing.Point(190, 46);
            this.m_lbQtyExpected.Name = "m_lbQtyExpected";
            this.m_lbQtyExpected.Size = new System.Drawing.Size(13, 13);
            this.m_lbQtyExpected.TabIndex = 1;
            this.m_lbQtyExpected.Text = "0";
            // 
            // m_lbDescRet
            // 
            this.m_lbDescRet.AutoSize = true;
            this.m_lbDescRet.Location = new System.Drawing.Point(12, 69);
            this.m_lbDescRet.Name = "m_lbDescRet";
            this.m_lbDescRet.Size = new System.Drawing.Size(146, 13);
            this.m_lbDescRet.TabIndex = 2;
            this.m_lbDescRet.Text = "Quantity put back into stock :";
            // 
            // m_lbDescQtyExpected
            // 
            this.m_lbDescQtyExpected.AutoSize = true;
            this.m_lbDescQtyExpected.Location = new System.Drawing.Point(12, 46);
            this.m_lbDescQtyExpected.Name = "m_lbDescQtyExpected";
            this.m_lbDescQtyExpected.Size = new System.Drawing.Size(148, 13);
            this.m_lbDescQtyExpected.TabIndex = 0;
            this.m_lbDescQtyExpected.Text = "Quantity expected from MFR :";
            // 
            // m_SqlListStock
            // 
            this.m_SqlListStock.ActionOnList = actionSQlList1;
            this.m_SqlListStock.ConnectedDataBase = null;
            this.m_SqlListStock.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_SqlListStock.Location = new System.Drawing.Point(7, 136);
            this.m_SqlListStock.Margin = new System.Windows.Forms.Padding(2, 4, 2, 4);
            this.m_SqlListStock.Name = "m_SqlListStock";
            this.m_SqlListStock.Params = null;
            this.m_SqlListStock.RowSelection = true;
            this.m_SqlListStock.Size = new System.Drawing.Size(612, 100);
            this.m_SqlListStock.TabIndex = 6;
            // 
            // m_TBReturned
            // 
            this.m_TBReturned.iValue = 0;
            this.m_TBReturned.Location = new System.Drawing.Point(190, 68);
            this.m_TBReturned.Name = "m_TBReturned";
            this.m_TBReturned.Size = new System.Drawing.Size(59, 20);
            this.m_TBReturned.TabIndex = 3;
            // 
            // m_PanelBtnBottom
            // 
            this.m_PanelBtnBottom.Location = new System.Drawing.Point(7, 242);
            this.m_PanelBtnBottom.Name = "m_PanelBtnBottom";
            this.m_PanelBtnBottom.Size = new System.Drawing.Size(200, 48);
            this.m_PanelBtnBottom.TabIndex = 7;
            // 
            // PNreturnBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1007, 306);
            this.Controls.Add(this.m_PanelBtnBottom);
            this.Controls.Add(this.m_PanelBtnTextBox);
            this.Controls.Add(this.m_SqlListStock);
            this.Controls.Add(this.m_lbDescSqlList);
            this.Controls.Add(this.m_lbQtyExpected);
            this.Controls.Add(this.m_TBReturned);
            this.Controls.Add(this.m_lbDescRet);
            this.Controls.Add(this.m_lbDescQtyExpected);
            this.Name = "PNreturnBox";
            this.Text = "PNreturnBox";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
