namespace IxbeNo.DE.BossReport.DataClear
{
    partial class FrmAppConfigSet
    {
        private void InitializeComponent()
        {
            this.lbl_Server = new System.Windows.Forms.Label();
            this.txt_Server = new System.Windows.Forms.TextBox();
            this.lbl_DataBase = new System.Windows.Forms.Label();
            this.txt_DataBase = new System.Windows.Forms.TextBox();
            this.lbl_User = new System.Windows.Forms.Label();
            this.txt_User = new System.Windows.Forms.TextBox();
            this.lbl_Password = new System.Windows.Forms.Label();
            this.txt_Password = new System.Windows.Forms.TextBox();
            this.btn_Check = new System.Windows.Forms.Button();
            this.btn_OK = new System.Windows.Forms.Button();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.lbl_Server.Location = new System.Drawing.Point(12, 16);
            this.lbl_Server.Size = new System.Drawing.Size(80, 20);
            this.lbl_Server.Text = "服务器";
            this.txt_Server.Location = new System.Drawing.Point(100, 12);
            this.txt_Server.Size = new System.Drawing.Size(250, 21);
            this.lbl_DataBase.Location = new System.Drawing.Point(12, 46);
            this.lbl_DataBase.Size = new System.Drawing.Size(80, 20);
            this.lbl_DataBase.Text = "数据库";
            this.txt_DataBase.Location = new System.Drawing.Point(100, 42);
            this.txt_DataBase.Size = new System.Drawing.Size(250, 21);
            this.lbl_User.Location = new System.Drawing.Point(12, 76);
            this.lbl_User.Size = new System.Drawing.Size(80, 20);
            this.lbl_User.Text = "用户名";
            this.txt_User.Location = new System.Drawing.Point(100, 72);
            this.txt_User.Size = new System.Drawing.Size(250, 21);
            this.lbl_Password.Location = new System.Drawing.Point(12, 106);
            this.lbl_Password.Size = new System.Drawing.Size(80, 20);
            this.lbl_Password.Text = "密码";
            this.txt_Password.Location = new System.Drawing.Point(100, 102);
            this.txt_Password.Size = new System.Drawing.Size(250, 21);
            this.txt_Password.UseSystemPasswordChar = true;
            this.btn_Check.Location = new System.Drawing.Point(100, 140);
            this.btn_Check.Size = new System.Drawing.Size(80, 25);
            this.btn_Check.Text = "检测数据库";
            this.btn_Check.Click += new System.EventHandler(this.btn_Check_Click);
            this.btn_OK.Location = new System.Drawing.Point(190, 140);
            this.btn_OK.Size = new System.Drawing.Size(75, 25);
            this.btn_OK.Text = "保存";
            this.btn_OK.Click += new System.EventHandler(this.btn_OK_Click);
            this.btn_Cancel.Location = new System.Drawing.Point(275, 140);
            this.btn_Cancel.Size = new System.Drawing.Size(75, 25);
            this.btn_Cancel.Text = "取消";
            this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
            this.ClientSize = new System.Drawing.Size(370, 180);
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.lbl_Server, this.txt_Server, this.lbl_DataBase, this.txt_DataBase, this.lbl_User, this.txt_User, this.lbl_Password, this.txt_Password, this.btn_Check, this.btn_OK, this.btn_Cancel });
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmAppConfigSet";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "系统配置";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lbl_Server;
        private System.Windows.Forms.TextBox txt_Server;
        private System.Windows.Forms.Label lbl_DataBase;
        private System.Windows.Forms.TextBox txt_DataBase;
        private System.Windows.Forms.Label lbl_User;
        private System.Windows.Forms.TextBox txt_User;
        private System.Windows.Forms.Label lbl_Password;
        private System.Windows.Forms.TextBox txt_Password;
        private System.Windows.Forms.Button btn_Check;
        private System.Windows.Forms.Button btn_OK;
        private System.Windows.Forms.Button btn_Cancel;
    }
}
