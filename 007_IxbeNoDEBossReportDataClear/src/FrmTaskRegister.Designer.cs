namespace IxbeNo.DE.BossReport.DataClear
{
    partial class FrmTaskRegister
    {
        private void InitializeComponent()
        {
            this.lbl_TaskName = new System.Windows.Forms.Label();
            this.txt_TaskName = new System.Windows.Forms.TextBox();
            this.lbl_TaskType = new System.Windows.Forms.Label();
            this.cmb_TaskType = new System.Windows.Forms.ComboBox();
            this.lbl_ModuleFileName = new System.Windows.Forms.Label();
            this.cmb_ModuleFileName = new System.Windows.Forms.ComboBox();
            this.lbl_ModuleInstanceName = new System.Windows.Forms.Label();
            this.txt_ModuleInstanceName = new System.Windows.Forms.TextBox();
            this.lbl_ExecProcedureName = new System.Windows.Forms.Label();
            this.txt_ExecProcedureName = new System.Windows.Forms.TextBox();
            this.btn_OK = new System.Windows.Forms.Button();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.lbl_TaskName.Location = new System.Drawing.Point(12, 16);
            this.lbl_TaskName.Size = new System.Drawing.Size(100, 20);
            this.lbl_TaskName.Text = "任务名称";
            this.txt_TaskName.Location = new System.Drawing.Point(120, 12);
            this.txt_TaskName.Size = new System.Drawing.Size(250, 21);
            this.lbl_TaskType.Location = new System.Drawing.Point(12, 46);
            this.lbl_TaskType.Size = new System.Drawing.Size(100, 20);
            this.lbl_TaskType.Text = "任务类型";
            this.cmb_TaskType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_TaskType.Location = new System.Drawing.Point(120, 42);
            this.cmb_TaskType.Size = new System.Drawing.Size(250, 20);
            this.cmb_TaskType.SelectedIndexChanged += new System.EventHandler(this.cmb_TaskType_SelectedIndexChanged);
            this.lbl_ModuleFileName.Location = new System.Drawing.Point(12, 76);
            this.lbl_ModuleFileName.Size = new System.Drawing.Size(100, 20);
            this.lbl_ModuleFileName.Text = "模块文件";
            this.cmb_ModuleFileName.Location = new System.Drawing.Point(120, 72);
            this.cmb_ModuleFileName.Size = new System.Drawing.Size(250, 20);
            this.lbl_ModuleInstanceName.Location = new System.Drawing.Point(12, 106);
            this.lbl_ModuleInstanceName.Size = new System.Drawing.Size(100, 20);
            this.lbl_ModuleInstanceName.Text = "实例类名";
            this.txt_ModuleInstanceName.Location = new System.Drawing.Point(120, 102);
            this.txt_ModuleInstanceName.Size = new System.Drawing.Size(250, 21);
            this.lbl_ExecProcedureName.Location = new System.Drawing.Point(12, 136);
            this.lbl_ExecProcedureName.Size = new System.Drawing.Size(100, 20);
            this.lbl_ExecProcedureName.Text = "存储过程名";
            this.txt_ExecProcedureName.Location = new System.Drawing.Point(120, 132);
            this.txt_ExecProcedureName.Size = new System.Drawing.Size(250, 21);
            this.btn_OK.Location = new System.Drawing.Point(200, 168);
            this.btn_OK.Size = new System.Drawing.Size(75, 25);
            this.btn_OK.Text = "注册";
            this.btn_OK.Click += new System.EventHandler(this.btn_OK_Click);
            this.btn_Cancel.Location = new System.Drawing.Point(295, 168);
            this.btn_Cancel.Size = new System.Drawing.Size(75, 25);
            this.btn_Cancel.Text = "取消";
            this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
            this.ClientSize = new System.Drawing.Size(384, 204);
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.lbl_TaskName, this.txt_TaskName, this.lbl_TaskType, this.cmb_TaskType, this.lbl_ModuleFileName, this.cmb_ModuleFileName, this.lbl_ModuleInstanceName, this.txt_ModuleInstanceName, this.lbl_ExecProcedureName, this.txt_ExecProcedureName, this.btn_OK, this.btn_Cancel });
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmTaskRegister";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "注册任务";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lbl_TaskName;
        private System.Windows.Forms.TextBox txt_TaskName;
        private System.Windows.Forms.Label lbl_TaskType;
        private System.Windows.Forms.ComboBox cmb_TaskType;
        private System.Windows.Forms.Label lbl_ModuleFileName;
        private System.Windows.Forms.ComboBox cmb_ModuleFileName;
        private System.Windows.Forms.Label lbl_ModuleInstanceName;
        private System.Windows.Forms.TextBox txt_ModuleInstanceName;
        private System.Windows.Forms.Label lbl_ExecProcedureName;
        private System.Windows.Forms.TextBox txt_ExecProcedureName;
        private System.Windows.Forms.Button btn_OK;
        private System.Windows.Forms.Button btn_Cancel;
    }
}
