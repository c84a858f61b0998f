namespace IxbeNo.DE.Update.ServerManage
{
    partial class FrmPatchProgramVer
    {
        /// <summary>
        /// 设计器施必需的变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmPatchProgramVer));
            this.panel1 = new System.Windows.Forms.Panel();
            this.btn_Query = new System.Windows.Forms.Button();
            this.rb_HistoryPatch = new System.Windows.Forms.RadioButton();
            this.rb_NewPatch = new System.Windows.Forms.RadioButton();
            this.panel2 = new System.Windows.Forms.Panel();
            this.rb_UpgradeTime = new System.Windows.Forms.RadioButton();
            this.label2 = new System.Windows.Forms.Label();
            this.rb_ImplementTime = new System.Windows.Forms.RadioButton();
            this.dtp_End = new System.Windows.Forms.DateTimePicker();
            this.dtp_Start = new System.Windows.Forms.DateTimePicker();
            this.label1 = new System.Windows.Forms.Label();
            this.cb_Shop = new System.Windows.Forms.ComboBox();
            this.dgv_PatchVer = new System.Windows.Forms.DataGridView();
            this.ShopId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ShopName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.APPName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ImplementPatchNo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PatchVer = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FileVersion = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.HostIP = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.HostMAC = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.HostName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ImplementTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.UpgradeTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pager = new IxbeNo.DE.Update.ServerManage.CustomControl.PagerControl();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_PatchVer)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btn_Query);
            this.panel1.Controls.Add(this.rb_HistoryPatch);
            this.panel1.Controls.Add(this.rb_NewPatch);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.cb_Shop);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(783, 66);
            this.panel1.TabIndex = 1;
            // 
            // btn_Query
            // 
            this.btn_Query.Location = new System.Drawing.Point(691, 22);
            this.btn_Query.Name = "btn_Query";
            this.btn_Query.Size = new System.Drawing.Size(75, 23);
            this.btn_Query.TabIndex = 6;
            this.btn_Query.Text = "查  询";
            this.btn_Query.UseVisualStyleBackColor = true;
            this.btn_Query.Click += new System.EventHandler(this.btn_Query_Click);
            // 
            // rb_HistoryPatch
            // 
            this.rb_HistoryPatch.AutoSize = true;
            this.rb_HistoryPatch.Location = new System.Drawing.Point(321, 28);
            this.rb_HistoryPatch.Name = "rb_HistoryPatch";
            this.rb_HistoryPatch.Size = new System.Drawing.Size(71, 16);
            this.rb_HistoryPatch.TabIndex = 5;
            this.rb_HistoryPatch.TabStop = true;
            this.rb_HistoryPatch.Text = "历史补丁";
            this.rb_HistoryPatch.UseVisualStyleBackColor = true;
            this.rb_HistoryPatch.CheckedChanged += new System.EventHandler(this.radioButton3_CheckedChanged);
            // 
            // rb_NewPatch
            // 
            this.rb_NewPatch.AutoSize = true;
            this.rb_NewPatch.Checked = true;
            this.rb_NewPatch.Location = new System.Drawing.Point(244, 28);
            this.rb_NewPatch.Name = "rb_NewPatch";
            this.rb_NewPatch.Size = new System.Drawing.Size(71, 16);
            this.rb_NewPatch.TabIndex = 4;
            this.rb_NewPatch.TabStop = true;
            this.rb_NewPatch.Text = "最新补丁";
            this.rb_NewPatch.UseVisualStyleBackColor = true;
            this.rb_NewPatch.CheckedChanged += new System.EventHandler(this.radioButton2_CheckedChanged);
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.panel2.Controls.Add(this.rb_UpgradeTime);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.rb_ImplementTime);
            this.panel2.Controls.Add(this.dtp_End);
            this.panel2.Controls.Add(this.dtp_Start);
            this.panel2.Location = new System.Drawing.Point(395, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(290, 66);
            this.panel2.TabIndex = 2;
            this.panel2.Visible = false;
            // 
            // rb_UpgradeTime
            // 
            this.rb_UpgradeTime.AutoSize = true;
            this.rb_UpgradeTime.Checked = true;
            this.rb_UpgradeTime.Location = new System.Drawing.Point(55, 3);
            this.rb_UpgradeTime.Name = "rb_UpgradeTime";
            this.rb_UpgradeTime.Size = new System.Drawing.Size(71, 16);
            this.rb_UpgradeTime.TabIndex = 8;
            this.rb_UpgradeTime.TabStop = true;
            this.rb_UpgradeTime.Text = "升级时间";
            this.rb_UpgradeTime.UseVisualStyleBackColor = true;
            this.rb_UpgradeTime.Visible = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(132, 30);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(17, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "至";
            // 
            // rb_ImplementTime
            // 
            this.rb_ImplementTime.AutoSize = true;
            this.rb_ImplementTime.Location = new System.Drawing.Point(155, 3);
            this.rb_ImplementTime.Name = "rb_ImplementTime";
            this.rb_ImplementTime.Size = new System.Drawing.Size(71, 16);
            this.rb_ImplementTime.TabIndex = 7;
            this.rb_ImplementTime.Text = "发布时间";
            this.rb_ImplementTime.UseVisualStyleBackColor = true;
            this.rb_ImplementTime.Visible = false;
            // 
            // dtp_End
            // 
            this.dtp_End.Location = new System.Drawing.Point(155, 25);
            this.dtp_End.Name = "dtp_End";
            this.dtp_End.Size = new System.Drawing.Size(123, 21);
            this.dtp_End.TabIndex = 1;
            // 
            // dtp_Start
            // 
            this.dtp_Start.Location = new System.Drawing.Point(3, 24);
            this.dtp_Start.Name = "dtp_Start";
            this.dtp_Start.Size = new System.Drawing.Size(123, 21);
            this.dtp_Start.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(39, 29);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(41, 12);
            this.label1.TabIndex = 1;
            this.label1.Text = "门店：";
            // 
            // cb_Shop
            // 
            this.cb_Shop.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Shop.FormattingEnabled = true;
            this.cb_Shop.Location = new System.Drawing.Point(86, 24);
            this.cb_Shop.Name = "cb_Shop";
            this.cb_Shop.Size = new System.Drawing.Size(146, 20);
            this.cb_Shop.TabIndex = 0;
            // 
            // dgv_PatchVer
            // 
            this.dgv_PatchVer.AllowUserToAddRows = false;
            this.dgv_PatchVer.AllowUserToDeleteRows = false;
            this.dgv_PatchVer.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
            this.dgv_PatchVer.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgv_PatchVer.ColumnHeadersHeight = 30;
            this.dgv_PatchVer.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ShopId,
            this.ShopName,
            this.APPName,
            this.ImplementPatchNo,
            this.PatchVer,
            this.FileVersion,
            this.HostIP,
            this.HostMAC,
            this.HostName,
            this.ImplementTime,
            this.UpgradeTime});
            this.dgv_PatchVer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgv_PatchVer.Location = new System.Drawing.Point(0, 66);
            this.dgv_PatchVer.Name = "dgv_PatchVer";
            this.dgv_PatchVer.ReadOnly = true;
            this.dgv_PatchVer.RowTemplate.Height = 23;
            this.dgv_PatchVer.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv_PatchVer.Size = new System.Drawing.Size(783, 372);
            this.dgv_PatchVer.TabIndex = 9;
            // 
            // ShopId
            // 
            this.ShopId.HeaderText = "门店ID";
            this.ShopId.Name = "ShopId";
            this.ShopId.ReadOnly = true;
            this.ShopId.Visible = false;
            // 
            // ShopName
            // 
            this.ShopName.HeaderText = "门店名称";
            this.ShopName.Name = "ShopName";
            this.ShopName.ReadOnly = true;
            // 
            // APPName
            // 
            this.APPName.HeaderText = "应用程序名";
            this.APPName.Name = "APPName";
            this.APPName.ReadOnly = true;
            // 
            // ImplementPatchNo
            // 
            this.ImplementPatchNo.HeaderText = "发布补丁号";
            this.ImplementPatchNo.Name = "ImplementPatchNo";
            this.ImplementPatchNo.ReadOnly = true;
            // 
            // PatchVer
            // 
            this.PatchVer.HeaderText = "当前版本号";
            this.PatchVer.Name = "PatchVer";
            this.PatchVer.ReadOnly = true;
            // 
            // FileVersion
            // 
            this.FileVersion.HeaderText = "文件版本";
            this.FileVersion.Name = "FileVersion";
            this.FileVersion.ReadOnly = true;
            // 
            // HostIP
            // 
            this.HostIP.HeaderText = "设备IP";
            this.HostIP.Name = "HostIP";
            this.HostIP.ReadOnly = true;
            this.HostIP.Width = 120;
            // 
            // HostMAC
            // 
            this.HostMAC.HeaderText = "设备MAC";
            this.HostMAC.Name = "HostMAC";
            this.HostMAC.ReadOnly = true;
            // 
            // HostName
            // 
            this.HostName.HeaderText = "设备主机名";
            this.HostName.Name = "HostName";
            this.HostName.ReadOnly = true;
            // 
            // ImplementTime
            // 
            this.ImplementTime.HeaderText = "发布时间";
            this.ImplementTime.Name = "ImplementTime";
            this.ImplementTime.ReadOnly = true;
            // 
            // UpgradeTime
            // 
            this.UpgradeTime.HeaderText = "更新时间";
            this.UpgradeTime.Name = "UpgradeTime";
            this.UpgradeTime.ReadOnly = true;
            // 
            // pager
            // 
            this.pager.BackColor = System.Drawing.SystemColors.ControlDark;
            this.pager.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pager.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(78)))), ((int)(((byte)(151)))));
            this.pager.JumpText = "Go";
            this.pager.Location = new System.Drawing.Point(0, 438);
            this.pager.Name = "pager";
            this.pager.PageIndex = 1;
            this.pager.PageSize = 100;
            this.pager.RecordCount = 0;
            this.pager.Size = new System.Drawing.Size(783, 29);
            this.pager.TabIndex = 0;
            // 
            // FrmPatchProgramVer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(783, 467);
            this.Controls.Add(this.dgv_PatchVer);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pager);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FrmPatchProgramVer";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "门店应用程序补丁版本";
            this.Load += new System.EventHandler(this.FrmPatchProgramVer_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_PatchVer)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private CustomControl.PagerControl pager;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.DataGridView dgv_PatchVer;
        private System.Windows.Forms.ComboBox cb_Shop;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.RadioButton rb_HistoryPatch;
        private System.Windows.Forms.RadioButton rb_NewPatch;
        private System.Windows.Forms.Button btn_Query;
        private System.Windows.Forms.DateTimePicker dtp_Start;
        private System.Windows.Forms.DateTimePicker dtp_End;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.RadioButton rb_UpgradeTime;
        private System.Windows.Forms.RadioButton rb_ImplementTime;
        private System.Windows.Forms.DataGridViewTextBoxColumn ShopId;
        private System.Windows.Forms.DataGridViewTextBoxColumn ShopName;
        private System.Windows.Forms.DataGridViewTextBoxColumn APPName;
        private System.Windows.Forms.DataGridViewTextBoxColumn ImplementPatchNo;
        private System.Windows.Forms.DataGridViewTextBoxColumn PatchVer;
        private System.Windows.Forms.DataGridViewTextBoxColumn FileVersion;
        private System.Windows.Forms.DataGridViewTextBoxColumn HostIP;
        private System.Windows.Forms.DataGridViewTextBoxColumn HostMAC;
        private System.Windows.Forms.DataGridViewTextBoxColumn HostName;
        private System.Windows.Forms.DataGridViewTextBoxColumn ImplementTime;
        private System.Windows.Forms.DataGridViewTextBoxColumn UpgradeTime;
    }
}
