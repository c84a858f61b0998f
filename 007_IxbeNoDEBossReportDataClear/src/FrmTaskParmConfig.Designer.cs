namespace IxbeNo.DE.BossReport.DataClear
{
    partial class FrmTaskParmConfig
    {
        private void InitializeComponent()
        {
            this.lbl_TaskName = new System.Windows.Forms.Label();
            this.lbl_StartDate = new System.Windows.Forms.Label();
            this.cmb_StartDate = new System.Windows.Forms.ComboBox();
            this.lbl_RunDateNum = new System.Windows.Forms.Label();
            this.num_RunDateNum = new System.Windows.Forms.NumericUpDown();
            this.lbl_StartDateExecName = new System.Windows.Forms.Label();
            this.txt_StartDateExecName = new System.Windows.Forms.TextBox();
            this.lbl_EndDateExecName = new System.Windows.Forms.Label();
            this.txt_EndDateExecName = new System.Windows.Forms.TextBox();
            this.chk_ParmActive = new System.Windows.Forms.CheckBox();
            this.dgv_Parm = new System.Windows.Forms.DataGridView();
            this.Parm_Name = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Parm_Value = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Parm_ExecName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btn_OK = new System.Windows.Forms.Button();
            this.btn_Cancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.num_RunDateNum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_Parm)).BeginInit();
            this.SuspendLayout();
            this.lbl_TaskName.Location = new System.Drawing.Point(12, 12);
            this.lbl_TaskName.Size = new System.Drawing.Size(250, 20);
            this.chk_ParmActive.Location = new System.Drawing.Point(270, 10);
            this.chk_ParmActive.Size = new System.Drawing.Size(100, 20);
            this.chk_ParmActive.Text = "参数有效";
            this.lbl_StartDate.Location = new System.Drawing.Point(12, 42);
            this.lbl_StartDate.Size = new System.Drawing.Size(100, 20);
            this.lbl_StartDate.Text = "开始日期";
            this.cmb_StartDate.Items.AddRange(new object[] { "当  天", "昨  天", "前  天" });
            this.cmb_StartDate.Location = new System.Drawing.Point(120, 38);
            this.cmb_StartDate.Size = new System.Drawing.Size(120, 20);
            this.lbl_RunDateNum.Location = new System.Drawing.Point(250, 42);
            this.lbl_RunDateNum.Size = new System.Drawing.Size(50, 20);
            this.lbl_RunDateNum.Text = "天数";
            this.num_RunDateNum.Location = new System.Drawing.Point(300, 38);
            this.num_RunDateNum.Maximum = new decimal(new int[] { 3650, 0, 0, 0 });
            this.num_RunDateNum.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.num_RunDateNum.Size = new System.Drawing.Size(70, 21);
            this.lbl_StartDateExecName.Location = new System.Drawing.Point(12, 72);
            this.lbl_StartDateExecName.Size = new System.Drawing.Size(100, 20);
            this.lbl_StartDateExecName.Text = "开始日期参数名";
            this.txt_StartDateExecName.Location = new System.Drawing.Point(120, 68);
            this.txt_StartDateExecName.Size = new System.Drawing.Size(250, 21);
            this.lbl_EndDateExecName.Location = new System.Drawing.Point(12, 102);
            this.lbl_EndDateExecName.Size = new System.Drawing.Size(100, 20);
            this.lbl_EndDateExecName.Text = "结束日期参数名";
            this.txt_EndDateExecName.Location = new System.Drawing.Point(120, 98);
            this.txt_EndDateExecName.Size = new System.Drawing.Size(250, 21);
            this.Parm_Name.HeaderText = "参数";
            this.Parm_Name.Name = "Parm_Name";
            this.Parm_Name.ReadOnly = true;
            this.Parm_Value.HeaderText = "参数值";
            this.Parm_Value.Name = "Parm_Value";
            this.Parm_ExecName.HeaderText = "执行参数名";
            this.Parm_ExecName.Name = "Parm_ExecName";
            this.Parm_ExecName.ReadOnly = true;
            this.dgv_Parm.AllowUserToAddRows = false;
            this.dgv_Parm.AllowUserToDeleteRows = false;
            this.dgv_Parm.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.Parm_Name, this.Parm_Value, this.Parm_ExecName });
            this.dgv_Parm.Location = new System.Drawing.Point(12, 130);
            this.dgv_Parm.Name = "dgv_Parm";
            this.dgv_Parm.RowHeadersVisible = false;
            this.dgv_Parm.Size = new System.Drawing.Size(358, 120);
            this.btn_OK.Location = new System.Drawing.Point(200, 262);
            this.btn_OK.Size = new System.Drawing.Size(75, 25);
            this.btn_OK.Click += new System.EventHandler(this.btn_OK_Click);
            this.btn_Cancel.Location = new System.Drawing.Point(295, 262);
            this.btn_Cancel.Size = new System.Drawing.Size(75, 25);
            this.btn_Cancel.Text = "取消";
            this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
            this.ClientSize = new System.Drawing.Size(384, 298);
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.lbl_TaskName, this.chk_ParmActive, this.lbl_StartDate, this.cmb_StartDate, this.lbl_RunDateNum, this.num_RunDateNum, this.lbl_StartDateExecName, this.txt_StartDateExecName, this.lbl_EndDateExecName, this.txt_EndDateExecName, this.dgv_Parm, this.btn_OK, this.btn_Cancel });
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmTaskParmConfig";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(this.num_RunDateNum)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_Parm)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lbl_TaskName;
        private System.Windows.Forms.Label lbl_StartDate;
        private System.Windows.Forms.ComboBox cmb_StartDate;
        private System.Windows.Forms.Label lbl_RunDateNum;
        private System.Windows.Forms.NumericUpDown num_RunDateNum;
        private System.Windows.Forms.Label lbl_StartDateExecName;
        private System.Windows.Forms.TextBox txt_StartDateExecName;
        private System.Windows.Forms.Label lbl_EndDateExecName;
        private System.Windows.Forms.TextBox txt_EndDateExecName;
        private System.Windows.Forms.CheckBox chk_ParmActive;
        private System.Windows.Forms.DataGridView dgv_Parm;
        private System.Windows.Forms.DataGridViewTextBoxColumn Parm_Name;
        private System.Windows.Forms.DataGridViewTextBoxColumn Parm_Value;
        private System.Windows.Forms.DataGridViewTextBoxColumn Parm_ExecName;
        private System.Windows.Forms.Button btn_OK;
        private System.Windows.Forms.Button btn_Cancel;
    }
}
