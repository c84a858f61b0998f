namespace IxbeNo.DE.Update.ServerManage
{
    partial class FrmShopEnableManage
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
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmShopEnableManage));
            this.p_top_center = new System.Windows.Forms.Panel();
            this.p_center = new System.Windows.Forms.Panel();
            this.dgv_Shop = new System.Windows.Forms.DataGridView();
            this.shopId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.shopName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.enableStatus = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.p_center.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_Shop)).BeginInit();
            this.SuspendLayout();
            // 
            // p_top_center
            // 
            this.p_top_center.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.p_top_center.Dock = System.Windows.Forms.DockStyle.Top;
            this.p_top_center.Location = new System.Drawing.Point(0, 0);
            this.p_top_center.Name = "p_top_center";
            this.p_top_center.Size = new System.Drawing.Size(874, 1);
            this.p_top_center.TabIndex = 1;
            this.p_top_center.Paint += new System.Windows.Forms.PaintEventHandler(this.p_top_center_Paint);
            // 
            // p_center
            // 
            this.p_center.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.p_center.Controls.Add(this.dgv_Shop);
            this.p_center.Dock = System.Windows.Forms.DockStyle.Fill;
            this.p_center.Location = new System.Drawing.Point(0, 1);
            this.p_center.Name = "p_center";
            this.p_center.Size = new System.Drawing.Size(874, 544);
            this.p_center.TabIndex = 3;
            // 
            // dgv_Shop
            // 
            this.dgv_Shop.AllowUserToAddRows = false;
            this.dgv_Shop.AllowUserToDeleteRows = false;
            this.dgv_Shop.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
            this.dgv_Shop.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.shopId,
            this.shopName,
            this.enableStatus});
            this.dgv_Shop.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgv_Shop.Location = new System.Drawing.Point(0, 0);
            this.dgv_Shop.MultiSelect = false;
            this.dgv_Shop.Name = "dgv_Shop";
            this.dgv_Shop.ReadOnly = true;
            this.dgv_Shop.RowTemplate.Height = 23;
            this.dgv_Shop.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv_Shop.Size = new System.Drawing.Size(874, 544);
            this.dgv_Shop.TabIndex = 3;
            this.dgv_Shop.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_Shop_CellContentClick);
            this.dgv_Shop.CurrentCellDirtyStateChanged += new System.EventHandler(this.dgv_Shop_CurrentCellDirtyStateChanged);
            // 
            // shopId
            // 
            this.shopId.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.shopId.DefaultCellStyle = dataGridViewCellStyle1;
            this.shopId.HeaderText = "门店组织编号";
            this.shopId.Name = "shopId";
            this.shopId.ReadOnly = true;
            this.shopId.Width = 250;
            // 
            // shopName
            // 
            this.shopName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.shopName.DefaultCellStyle = dataGridViewCellStyle2;
            this.shopName.HeaderText = "门店名称";
            this.shopName.Name = "shopName";
            this.shopName.ReadOnly = true;
            this.shopName.Width = 200;
            // 
            // enableStatus
            // 
            this.enableStatus.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.enableStatus.HeaderText = "启用";
            this.enableStatus.Name = "enableStatus";
            this.enableStatus.ReadOnly = true;
            this.enableStatus.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.enableStatus.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.enableStatus.Width = 150;
            // 
            // FrmShopEnableManage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(874, 545);
            this.Controls.Add(this.p_center);
            this.Controls.Add(this.p_top_center);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FrmShopEnableManage";
            this.Text = "集团组织管理";
            this.Load += new System.EventHandler(this.FrmShopEnableManage_Load_1);
            this.p_center.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgv_Shop)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel p_top_center;
        private System.Windows.Forms.Panel p_center;
        private System.Windows.Forms.DataGridView dgv_Shop;
        private System.Windows.Forms.DataGridViewTextBoxColumn shopId;
        private System.Windows.Forms.DataGridViewTextBoxColumn shopName;
        private System.Windows.Forms.DataGridViewCheckBoxColumn enableStatus;

    }
}
