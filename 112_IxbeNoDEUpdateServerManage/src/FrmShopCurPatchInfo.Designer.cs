namespace IxbeNo.DE.Update.ServerManage
{
    partial class FrmShopCurPatchInfo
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
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmShopCurPatchInfo));
            this.dgv_PatchStatus = new System.Windows.Forms.DataGridView();
            this.ShopId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ShopName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.patchNo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.curStatuInfo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.curStatuTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_PatchStatus)).BeginInit();
            this.SuspendLayout();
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
            this.curStatuInfo,
            this.curStatuTime});
            this.dgv_PatchStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgv_PatchStatus.Location = new System.Drawing.Point(0, 0);
            this.dgv_PatchStatus.Name = "dgv_PatchStatus";
            this.dgv_PatchStatus.ReadOnly = true;
            this.dgv_PatchStatus.RowTemplate.Height = 23;
            this.dgv_PatchStatus.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv_PatchStatus.Size = new System.Drawing.Size(695, 284);
            this.dgv_PatchStatus.TabIndex = 8;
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
            // curStatuTime
            // 
            this.curStatuTime.HeaderText = "状态时间";
            this.curStatuTime.Name = "curStatuTime";
            this.curStatuTime.ReadOnly = true;
            this.curStatuTime.Width = 120;
            // 
            // FrmShopCurPatchInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(695, 284);
            this.Controls.Add(this.dgv_PatchStatus);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmShopCurPatchInfo";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "补丁信息";
            ((System.ComponentModel.ISupportInitialize)(this.dgv_PatchStatus)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridView dgv_PatchStatus;
        private System.Windows.Forms.DataGridViewTextBoxColumn ShopId;
        private System.Windows.Forms.DataGridViewTextBoxColumn ShopName;
        private System.Windows.Forms.DataGridViewTextBoxColumn patchNo;
        private System.Windows.Forms.DataGridViewTextBoxColumn curStatuInfo;
        private System.Windows.Forms.DataGridViewTextBoxColumn curStatuTime;
    }
}
