namespace IxbeNo.DE.Update.ServerManage
{
    partial class FrmTaskManage
    {
        /// <summary>
        /// 必需的设计器变量。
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
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmTaskManage));
            this.panel1 = new System.Windows.Forms.Panel();
            this.cb_ReverseCheck = new System.Windows.Forms.CheckBox();
            this.cb_CheckAll = new System.Windows.Forms.CheckBox();
            this.pb_Search = new System.Windows.Forms.PictureBox();
            this.txt_Search = new System.Windows.Forms.TextBox();
            this.btn_In = new System.Windows.Forms.Button();
            this.clb_shop = new System.Windows.Forms.CheckedListBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.dgv_PatchStatus = new System.Windows.Forms.DataGridView();
            this.ShopId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ShopName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.patchNo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.curStatuInfo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panel5 = new System.Windows.Forms.Panel();
            this.btn_start = new System.Windows.Forms.Button();
            this.panel4 = new System.Windows.Forms.Panel();
            this.llb_clear = new System.Windows.Forms.LinkLabel();
            this.label3 = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.lb_patchName = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.启动任务ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.移除任务ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_Search)).BeginInit();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_PatchStatus)).BeginInit();
            this.panel5.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel3.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.cb_ReverseCheck);
            this.panel1.Controls.Add(this.cb_CheckAll);
            this.panel1.Controls.Add(this.pb_Search);
            this.panel1.Controls.Add(this.txt_Search);
            this.panel1.Controls.Add(this.btn_In);
            this.panel1.Controls.Add(this.clb_shop);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(200, 542);
            this.panel1.TabIndex = 0;
            this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
            // 
            // cb_ReverseCheck
            // 
            this.cb_ReverseCheck.AutoSize = true;
            this.cb_ReverseCheck.Location = new System.Drawing.Point(120, 59);
            this.cb_ReverseCheck.Name = "cb_ReverseCheck";
            this.cb_ReverseCheck.Size = new System.Drawing.Size(48, 16);
            this.cb_ReverseCheck.TabIndex = 7;
            this.cb_ReverseCheck.Text = "反选";
            this.cb_ReverseCheck.UseVisualStyleBackColor = true;
            this.cb_ReverseCheck.CheckedChanged += new System.EventHandler(this.cb_ReverseCheck_CheckedChanged);
            // 
            // cb_CheckAll
            // 
            this.cb_CheckAll.AutoSize = true;
            this.cb_CheckAll.Location = new System.Drawing.Point(13, 59);
            this.cb_CheckAll.Name = "cb_CheckAll";
            this.cb_CheckAll.Size = new System.Drawing.Size(48, 16);
            this.cb_CheckAll.TabIndex = 6;
            this.cb_CheckAll.Text = "全选";
            this.cb_CheckAll.UseVisualStyleBackColor = true;
            this.cb_CheckAll.CheckedChanged += new System.EventHandler(this.cb_CheckAll_CheckedChanged);
            // 
            // pb_Search
            // 
            this.pb_Search.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pb_Search.BackgroundImage")));
            this.pb_Search.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pb_Search.Image = ((System.Drawing.Image)(resources.GetObject("pb_Search.Image")));
            this.pb_Search.InitialImage = ((System.Drawing.Image)(resources.GetObject("pb_Search.InitialImage")));
            this.pb_Search.Location = new System.Drawing.Point(172, 13);
            this.pb_Search.Name = "pb_Search";
            this.pb_Search.Size = new System.Drawing.Size(25, 25);
            this.pb_Search.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pb_Search.TabIndex = 5;
            this.pb_Search.TabStop = false;
            this.pb_Search.Click += new System.EventHandler(this.pb_Search_Click);
            // 
            // txt_Search
            // 
            this.txt_Search.Font = new System.Drawing.Font("宋体", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.txt_Search.Location = new System.Drawing.Point(12, 13);
            this.txt_Search.Multiline = true;
            this.txt_Search.Name = "txt_Search";
            this.txt_Search.Size = new System.Drawing.Size(156, 25);
            this.txt_Search.TabIndex = 4;
            this.txt_Search.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_Search_KeyPress);
            // 
            // btn_In
            // 
            this.btn_In.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btn_In.BackColor = System.Drawing.SystemColors.ControlDark;
            this.btn_In.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btn_In.Location = new System.Drawing.Point(40, 499);
            this.btn_In.Name = "btn_In";
            this.btn_In.Size = new System.Drawing.Size(109, 31);
            this.btn_In.TabIndex = 3;
            this.btn_In.Text = "加入任务";
            this.btn_In.UseVisualStyleBackColor = false;
            this.btn_In.Click += new System.EventHandler(this.btn_In_Click);
            // 
            // clb_shop
            // 
            this.clb_shop.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.clb_shop.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.clb_shop.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.clb_shop.FormattingEnabled = true;
            this.clb_shop.Location = new System.Drawing.Point(12, 81);
            this.clb_shop.Name = "clb_shop";
            this.clb_shop.Size = new System.Drawing.Size(177, 400);
            this.clb_shop.TabIndex = 2;
            this.clb_shop.SelectedIndexChanged += new System.EventHandler(this.clb_shop_SelectedIndexChanged);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.dgv_PatchStatus);
            this.panel2.Controls.Add(this.panel5);
            this.panel2.Controls.Add(this.panel4);
            this.panel2.Controls.Add(this.panel3);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(200, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(594, 542);
            this.panel2.TabIndex = 1;
            // 
            // dgv_PatchStatus
            // 
            this.dgv_PatchStatus.AllowUserToAddRows = false;
            this.dgv_PatchStatus.AllowUserToDeleteRows = false;
            this.dgv_PatchStatus.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
            this.dgv_PatchStatus.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgv_PatchStatus.ColumnHeadersHeight = 30;
            this.dgv_PatchStatus.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ShopId,
            this.ShopName,
            this.patchNo,
            this.curStatuInfo});
            this.dgv_PatchStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgv_PatchStatus.Location = new System.Drawing.Point(0, 109);
            this.dgv_PatchStatus.Name = "dgv_PatchStatus";
            this.dgv_PatchStatus.ReadOnly = true;
            this.dgv_PatchStatus.RowTemplate.Height = 23;
            this.dgv_PatchStatus.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv_PatchStatus.Size = new System.Drawing.Size(594, 384);
            this.dgv_PatchStatus.TabIndex = 7;
            this.dgv_PatchStatus.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_PatchStatus_CellDoubleClick);
            this.dgv_PatchStatus.RowPostPaint += new System.Windows.Forms.DataGridViewRowPostPaintEventHandler(this.dgv_PatchStatus_RowPostPaint);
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
            this.ShopName.Width = 150;
            // 
            // patchNo
            // 
            this.patchNo.HeaderText = "补丁号";
            this.patchNo.Name = "patchNo";
            this.patchNo.ReadOnly = true;
            // 
            // curStatuInfo
            // 
            this.curStatuInfo.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.curStatuInfo.HeaderText = "状态信息";
            this.curStatuInfo.Name = "curStatuInfo";
            this.curStatuInfo.ReadOnly = true;
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.btn_start);
            this.panel5.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel5.Location = new System.Drawing.Point(0, 493);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(594, 49);
            this.panel5.TabIndex = 6;
            // 
            // btn_start
            // 
            this.btn_start.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btn_start.BackColor = System.Drawing.SystemColors.ControlDark;
            this.btn_start.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btn_start.Location = new System.Drawing.Point(237, 6);
            this.btn_start.Name = "btn_start";
            this.btn_start.Size = new System.Drawing.Size(109, 31);
            this.btn_start.TabIndex = 6;
            this.btn_start.Text = "启动任务";
            this.btn_start.UseVisualStyleBackColor = false;
            this.btn_start.Click += new System.EventHandler(this.btn_start_Click);
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.llb_clear);
            this.panel4.Controls.Add(this.label3);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel4.Location = new System.Drawing.Point(0, 65);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(594, 44);
            this.panel4.TabIndex = 3;
            this.panel4.Paint += new System.Windows.Forms.PaintEventHandler(this.panel3_Paint);
            // 
            // llb_clear
            // 
            this.llb_clear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.llb_clear.AutoSize = true;
            this.llb_clear.Location = new System.Drawing.Point(553, 18);
            this.llb_clear.Name = "llb_clear";
            this.llb_clear.Size = new System.Drawing.Size(29, 12);
            this.llb_clear.TabIndex = 4;
            this.llb_clear.TabStop = true;
            this.llb_clear.Text = "清空";
            this.llb_clear.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llb_clear_LinkClicked);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(20, 18);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(89, 12);
            this.label3.TabIndex = 3;
            this.label3.Text = "已添加的组织：";
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.lb_patchName);
            this.panel3.Controls.Add(this.label1);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(594, 65);
            this.panel3.TabIndex = 2;
            this.panel3.Paint += new System.Windows.Forms.PaintEventHandler(this.panel3_Paint);
            // 
            // lb_patchName
            // 
            this.lb_patchName.AutoSize = true;
            this.lb_patchName.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lb_patchName.Location = new System.Drawing.Point(20, 41);
            this.lb_patchName.Name = "lb_patchName";
            this.lb_patchName.Size = new System.Drawing.Size(0, 16);
            this.lb_patchName.TabIndex = 3;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(20, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(125, 12);
            this.label1.TabIndex = 2;
            this.label1.Text = "已添加的产品或补丁：";
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.启动任务ToolStripMenuItem,
            this.移除任务ToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(125, 48);
            // 
            // 启动任务ToolStripMenuItem
            // 
            this.启动任务ToolStripMenuItem.Name = "启动任务ToolStripMenuItem";
            this.启动任务ToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.启动任务ToolStripMenuItem.Text = "启动任务";
            // 
            // 移除任务ToolStripMenuItem
            // 
            this.移除任务ToolStripMenuItem.Name = "移除任务ToolStripMenuItem";
            this.移除任务ToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.移除任务ToolStripMenuItem.Text = "移除任务";
            // 
            // FrmTaskManage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(794, 542);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FrmTaskManage";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "补丁任务管理";
            this.Load += new System.EventHandler(this.FrmTaskManage_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_Search)).EndInit();
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgv_PatchStatus)).EndInit();
            this.panel5.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.CheckedListBox clb_shop;
        private System.Windows.Forms.Button btn_In;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label lb_patchName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.PictureBox pb_Search;
        private System.Windows.Forms.TextBox txt_Search;
        private System.Windows.Forms.DataGridView dgv_PatchStatus;
        private System.Windows.Forms.DataGridViewTextBoxColumn ShopId;
        private System.Windows.Forms.DataGridViewTextBoxColumn ShopName;
        private System.Windows.Forms.DataGridViewTextBoxColumn patchNo;
        private System.Windows.Forms.DataGridViewTextBoxColumn curStatuInfo;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.Button btn_start;
        private System.Windows.Forms.LinkLabel llb_clear;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem 启动任务ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 移除任务ToolStripMenuItem;
        private System.Windows.Forms.CheckBox cb_CheckAll;
        private System.Windows.Forms.CheckBox cb_ReverseCheck;
    }
}
