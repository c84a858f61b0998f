namespace IxbeNo.DE.BossReport.DataClear
{
    partial class FrmTaskConfigSet
    {
        private void InitializeComponent()
        {
            this.lbl_TaskName = new System.Windows.Forms.Label();
            this.chk_Active = new System.Windows.Forms.CheckBox();
            this.taskTimeSet = new IxbeNo.DE.BossReport.DataClear.TaskTimeSet();
            this.btn_OK = new System.Windows.Forms.Button();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.lbl_TaskName.Location = new System.Drawing.Point(12, 12);
            this.lbl_TaskName.Size = new System.Drawing.Size(250, 20);
            this.chk_Active.Location = new System.Drawing.Point(270, 10);
            this.chk_Active.Size = new System.Drawing.Size(100, 20);
            this.chk_Active.Text = "任务有效";
            this.taskTimeSet.Location = new System.Drawing.Point(4, 36);
            this.btn_OK.Location = new System.Drawing.Point(200, 196);
            this.btn_OK.Size = new System.Drawing.Size(75, 25);
            this.btn_OK.Text = "保存";
            this.btn_OK.Click += new System.EventHandler(this.btn_OK_Click);
            this.btn_Cancel.Location = new System.Drawing.Point(290, 196);
            this.btn_Cancel.Size = new System.Drawing.Size(75, 25);
            this.btn_Cancel.Text = "取消";
            this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
            this.ClientSize = new System.Drawing.Size(384, 232);
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.lbl_TaskName, this.chk_Active, this.taskTimeSet, this.btn_OK, this.btn_Cancel });
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmTaskConfigSet";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "任务配置";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label lbl_TaskName;
        private System.Windows.Forms.CheckBox chk_Active;
        private IxbeNo.DE.BossReport.DataClear.TaskTimeSet taskTimeSet;
        private System.Windows.Forms.Button btn_OK;
        private System.Windows.Forms.Button btn_Cancel;
    }
}
