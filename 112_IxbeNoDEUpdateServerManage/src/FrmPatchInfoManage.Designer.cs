namespace IxbeNo.DE.Update.ServerManage
{
    partial class FrmPatchInfoManage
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
        /// 设计器支持所需的方法
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmPatchInfoManage));
            this.p_left = new System.Windows.Forms.Panel();
            this.p_left_Bottom = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.lb_Check_ModuleName = new System.Windows.Forms.Label();
            this.btn_In = new System.Windows.Forms.Button();
            this.p_left_top2 = new System.Windows.Forms.Panel();
            this.pb_Search = new System.Windows.Forms.PictureBox();
            this.txt_Search = new System.Windows.Forms.TextBox();
            this.p_left_top1 = new System.Windows.Forms.Panel();
            this.lb_cloudVer = new System.Windows.Forms.Label();
            this.p_center = new System.Windows.Forms.Panel();
            this.pager = new IxbeNo.DE.Update.ServerManage.CustomControl.PagerControl();
            this.p_left.SuspendLayout();
            this.p_left_Bottom.SuspendLayout();
            this.p_left_top2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_Search)).BeginInit();
            this.p_left_top1.SuspendLayout();
            this.SuspendLayout();
            // 
            // p_left
            // 
            this.p_left.Controls.Add(this.p_left_Bottom);
            this.p_left.Controls.Add(this.p_left_top2);
            this.p_left.Controls.Add(this.p_left_top1);
            this.p_left.Dock = System.Windows.Forms.DockStyle.Left;
            this.p_left.Location = new System.Drawing.Point(0, 0);
            this.p_left.Name = "p_left";
            this.p_left.Size = new System.Drawing.Size(200, 460);
            this.p_left.TabIndex = 2;
            // 
            // p_left_Bottom
            // 
            this.p_left_Bottom.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.p_left_Bottom.Controls.Add(this.label2);
            this.p_left_Bottom.Controls.Add(this.lb_Check_ModuleName);
            this.p_left_Bottom.Controls.Add(this.btn_In);
            this.p_left_Bottom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.p_left_Bottom.Location = new System.Drawing.Point(0, 152);
            this.p_left_Bottom.Name = "p_left_Bottom";
            this.p_left_Bottom.Size = new System.Drawing.Size(200, 308);
            this.p_left_Bottom.TabIndex = 2;
            this.p_left_Bottom.Paint += new System.Windows.Forms.PaintEventHandler(this.p_left_Bottom_Paint);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(55, 13);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(89, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "已选产品或补丁";
            // 
            // lb_Check_ModuleName
            // 
            this.lb_Check_ModuleName.AutoSize = true;
            this.lb_Check_ModuleName.Location = new System.Drawing.Point(34, 52);
            this.lb_Check_ModuleName.Name = "lb_Check_ModuleName";
            this.lb_Check_ModuleName.Size = new System.Drawing.Size(125, 24);
            this.lb_Check_ModuleName.TabIndex = 1;
            this.lb_Check_ModuleName.Text = "- K3 食神餐饮 Cloud \r\nPOS V6.1";
            // 
            // btn_In
            // 
            this.btn_In.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btn_In.BackColor = System.Drawing.SystemColors.ControlDark;
            this.btn_In.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btn_In.Location = new System.Drawing.Point(57, 237);
            this.btn_In.Name = "btn_In";
            this.btn_In.Size = new System.Drawing.Size(102, 37);
            this.btn_In.TabIndex = 0;
            this.btn_In.Text = "加入任务";
            this.btn_In.UseVisualStyleBackColor = false;
            this.btn_In.Click += new System.EventHandler(this.btn_In_Click);
            // 
            // p_left_top2
            // 
            this.p_left_top2.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.p_left_top2.Controls.Add(this.pb_Search);
            this.p_left_top2.Controls.Add(this.txt_Search);
            this.p_left_top2.Dock = System.Windows.Forms.DockStyle.Top;
            this.p_left_top2.Location = new System.Drawing.Point(0, 74);
            this.p_left_top2.Name = "p_left_top2";
            this.p_left_top2.Size = new System.Drawing.Size(200, 78);
            this.p_left_top2.TabIndex = 1;
            this.p_left_top2.Paint += new System.Windows.Forms.PaintEventHandler(this.p_left_top2_Paint);
            // 
            // pb_Search
            // 
            this.pb_Search.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pb_Search.BackgroundImage")));
            this.pb_Search.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pb_Search.Image = ((System.Drawing.Image)(resources.GetObject("pb_Search.Image")));
            this.pb_Search.InitialImage = ((System.Drawing.Image)(resources.GetObject("pb_Search.InitialImage")));
            this.pb_Search.Location = new System.Drawing.Point(166, 26);
            this.pb_Search.Name = "pb_Search";
            this.pb_Search.Size = new System.Drawing.Size(25, 25);
            this.pb_Search.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pb_Search.TabIndex = 3;
            this.pb_Search.TabStop = false;
            this.pb_Search.Click += new System.EventHandler(this.pb_Search_Click);
            // 
            // txt_Search
            // 
            this.txt_Search.Font = new System.Drawing.Font("宋体", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.txt_Search.Location = new System.Drawing.Point(6, 26);
            this.txt_Search.Multiline = true;
            this.txt_Search.Name = "txt_Search";
            this.txt_Search.Size = new System.Drawing.Size(156, 25);
            this.txt_Search.TabIndex = 2;
            this.txt_Search.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_Search_KeyPress);
            // 
            // p_left_top1
            // 
            this.p_left_top1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.p_left_top1.Controls.Add(this.lb_cloudVer);
            this.p_left_top1.Dock = System.Windows.Forms.DockStyle.Top;
            this.p_left_top1.Location = new System.Drawing.Point(0, 0);
            this.p_left_top1.Name = "p_left_top1";
            this.p_left_top1.Size = new System.Drawing.Size(200, 74);
            this.p_left_top1.TabIndex = 0;
            this.p_left_top1.Paint += new System.Windows.Forms.PaintEventHandler(this.p_left_top1_Paint);
            // 
            // lb_cloudVer
            // 
            this.lb_cloudVer.AutoSize = true;
            this.lb_cloudVer.Location = new System.Drawing.Point(43, 32);
            this.lb_cloudVer.Name = "lb_cloudVer";
            this.lb_cloudVer.Size = new System.Drawing.Size(119, 12);
            this.lb_cloudVer.TabIndex = 3;
            this.lb_cloudVer.Text = " 未检测到已安装产品";
            // 
            // p_center
            // 
            this.p_center.AutoScroll = true;
            this.p_center.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.p_center.Dock = System.Windows.Forms.DockStyle.Fill;
            this.p_center.Location = new System.Drawing.Point(200, 0);
            this.p_center.Name = "p_center";
            this.p_center.Size = new System.Drawing.Size(594, 431);
            this.p_center.TabIndex = 7;
            // 
            // pager
            // 
            this.pager.BackColor = System.Drawing.SystemColors.ControlDark;
            this.pager.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pager.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(78)))), ((int)(((byte)(151)))));
            this.pager.JumpText = "Go";
            this.pager.Location = new System.Drawing.Point(200, 431);
            this.pager.Name = "pager";
            this.pager.PageIndex = 1;
            this.pager.PageSize = 5;
            this.pager.RecordCount = 0;
            this.pager.Size = new System.Drawing.Size(594, 29);
            this.pager.TabIndex = 6;
            // 
            // FrmPatchInfoManage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(794, 460);
            this.Controls.Add(this.p_center);
            this.Controls.Add(this.pager);
            this.Controls.Add(this.p_left);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FrmPatchInfoManage";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "产品及补丁信息管理";
            this.Load += new System.EventHandler(this.FrmPatchInfoManage_Load);
            this.p_left.ResumeLayout(false);
            this.p_left_Bottom.ResumeLayout(false);
            this.p_left_Bottom.PerformLayout();
            this.p_left_top2.ResumeLayout(false);
            this.p_left_top2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_Search)).EndInit();
            this.p_left_top1.ResumeLayout(false);
            this.p_left_top1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel p_left;
        private System.Windows.Forms.Panel p_left_top1;
        private System.Windows.Forms.Panel p_left_top2;
        private System.Windows.Forms.Panel p_left_Bottom;
        private System.Windows.Forms.Button btn_In;
        private System.Windows.Forms.Label lb_Check_ModuleName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lb_cloudVer;
        private System.Windows.Forms.PictureBox pb_Search;
        private System.Windows.Forms.TextBox txt_Search;
        private System.Windows.Forms.Panel p_center;
        private IxbeNo.DE.Update.ServerManage.CustomControl.PagerControl pager;
    }
}
