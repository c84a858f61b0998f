namespace IxbeNo.DE.BossReport.DataClear
{
    partial class FrmMain
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.系统ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.启动ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.关闭ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.配置ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.注册任务ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.退出ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.任务ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.启动任务ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.禁用任务ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.配置任务ToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.帮助ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.帮助ToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.关于ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripTop = new System.Windows.Forms.ToolStrip();
            this.tsbtn_Config = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbtn_Start = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbtn_Stop = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripProgressBar1 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbtn_Enable = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbtn__Forbid = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbtn_TaskConfig = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.p_Top = new System.Windows.Forms.Panel();
            this.menu_Enable = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Forbid = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_ConfigParm = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_ManualInvoke = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Config = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuThrd = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.p_Left = new System.Windows.Forms.Panel();
            this.tbTree = new System.Windows.Forms.TabControl();
            this.tab_Script = new System.Windows.Forms.TabPage();
            this.tv_Script = new System.Windows.Forms.TreeView();
            this.tab_DLL = new System.Windows.Forms.TabPage();
            this.tv_DLL = new System.Windows.Forms.TreeView();
            this.panel3 = new System.Windows.Forms.Panel();
            this.splitContainer_Log = new System.Windows.Forms.SplitContainer();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.dgv_Thrds = new System.Windows.Forms.DataGridView();
            this.TaskNo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TaskName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TaskType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.state = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.LastChangeTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.LastException = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.rtb_TaskLog = new System.Windows.Forms.RichTextBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.rtb_ErrorLog = new System.Windows.Forms.RichTextBox();
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ShowMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ExitMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.toolStripTop.SuspendLayout();
            this.p_Top.SuspendLayout();
            this.contextMenuThrd.SuspendLayout();
            this.p_Left.SuspendLayout();
            this.tbTree.SuspendLayout();
            this.tab_Script.SuspendLayout();
            this.tab_DLL.SuspendLayout();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer_Log)).BeginInit();
            this.splitContainer_Log.Panel1.SuspendLayout();
            this.splitContainer_Log.Panel2.SuspendLayout();
            this.splitContainer_Log.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_Thrds)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.系统ToolStripMenuItem,
            this.任务ToolStripMenuItem,
            this.帮助ToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(961, 25);
            this.menuStrip1.TabIndex = 2;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // 系统ToolStripMenuItem
            // 
            this.系统ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.启动ToolStripMenuItem,
            this.关闭ToolStripMenuItem,
            this.配置ToolStripMenuItem,
            this.注册任务ToolStripMenuItem,
            this.退出ToolStripMenuItem});
            this.系统ToolStripMenuItem.Name = "系统ToolStripMenuItem";
            this.系统ToolStripMenuItem.Size = new System.Drawing.Size(44, 21);
            this.系统ToolStripMenuItem.Text = "系统";
            // 
            // 启动ToolStripMenuItem
            // 
            this.启动ToolStripMenuItem.Name = "启动ToolStripMenuItem";
            this.启动ToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
            this.启动ToolStripMenuItem.Text = "启动系统";
            this.启动ToolStripMenuItem.Click += new System.EventHandler(this.btn_Start_Click);
            // 
            // 关闭ToolStripMenuItem
            // 
            this.关闭ToolStripMenuItem.Name = "关闭ToolStripMenuItem";
            this.关闭ToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
            this.关闭ToolStripMenuItem.Text = "关闭系统";
            this.关闭ToolStripMenuItem.Click += new System.EventHandler(this.btn_Stop_Click);
            // 
            // 配置ToolStripMenuItem
            // 
            this.配置ToolStripMenuItem.Name = "配置ToolStripMenuItem";
            this.配置ToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
            this.配置ToolStripMenuItem.Text = "配置系统";
            this.配置ToolStripMenuItem.Click += new System.EventHandler(this.tsbtn_Config_Click);
            // 
            // 注册任务ToolStripMenuItem
            // 
            this.注册任务ToolStripMenuItem.Name = "注册任务ToolStripMenuItem";
            this.注册任务ToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
            this.注册任务ToolStripMenuItem.Text = "开发者模式";
            this.注册任务ToolStripMenuItem.Click += new System.EventHandler(this.注册任务ToolStripMenuItem_Click);
            // 
            // 退出ToolStripMenuItem
            // 
            this.退出ToolStripMenuItem.Name = "退出ToolStripMenuItem";
            this.退出ToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
            this.退出ToolStripMenuItem.Text = "退出系统";
            this.退出ToolStripMenuItem.Click += new System.EventHandler(this.FrmMain_FormClosing);
            // 
            // 任务ToolStripMenuItem
            // 
            this.任务ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.启动任务ToolStripMenuItem,
            this.禁用任务ToolStripMenuItem,
            this.配置任务ToolStripMenuItem1});
            this.任务ToolStripMenuItem.Name = "任务ToolStripMenuItem";
            this.任务ToolStripMenuItem.Size = new System.Drawing.Size(44, 21);
            this.任务ToolStripMenuItem.Text = "任务";
            // 
            // 启动任务ToolStripMenuItem
            // 
            this.启动任务ToolStripMenuItem.Name = "启动任务ToolStripMenuItem";
            this.启动任务ToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.启动任务ToolStripMenuItem.Text = "启动任务";
            this.启动任务ToolStripMenuItem.Click += new System.EventHandler(this.tsbtn_Enable_Click);
            // 
            // 禁用任务ToolStripMenuItem
            // 
            this.禁用任务ToolStripMenuItem.Name = "禁用任务ToolStripMenuItem";
            this.禁用任务ToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.禁用任务ToolStripMenuItem.Text = "禁用任务";
            this.禁用任务ToolStripMenuItem.Click += new System.EventHandler(this.tsbtn__Forbid_Click);
            // 
            // 配置任务ToolStripMenuItem1
            // 
            this.配置任务ToolStripMenuItem1.Name = "配置任务ToolStripMenuItem1";
            this.配置任务ToolStripMenuItem1.Size = new System.Drawing.Size(124, 22);
            this.配置任务ToolStripMenuItem1.Text = "配置任务";
            this.配置任务ToolStripMenuItem1.Click += new System.EventHandler(this.tsbtn_TaskConfig_Click);
            // 
            // 帮助ToolStripMenuItem
            // 
            this.帮助ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.帮助ToolStripMenuItem1,
            this.关于ToolStripMenuItem});
            this.帮助ToolStripMenuItem.Name = "帮助ToolStripMenuItem";
            this.帮助ToolStripMenuItem.Size = new System.Drawing.Size(44, 21);
            this.帮助ToolStripMenuItem.Text = "帮助";
            // 
            // 帮助ToolStripMenuItem1
            // 
            this.帮助ToolStripMenuItem1.Name = "帮助ToolStripMenuItem1";
            this.帮助ToolStripMenuItem1.Size = new System.Drawing.Size(100, 22);
            this.帮助ToolStripMenuItem1.Text = "帮助";
            // 
            // 关于ToolStripMenuItem
            // 
            this.关于ToolStripMenuItem.Name = "关于ToolStripMenuItem";
            this.关于ToolStripMenuItem.Size = new System.Drawing.Size(100, 22);
            this.关于ToolStripMenuItem.Text = "关于";
            // 
            // toolStripTop
            // 
            this.toolStripTop.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripTop.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbtn_Config,
            this.toolStripSeparator6,
            this.tsbtn_Start,
            this.toolStripSeparator5,
            this.tsbtn_Stop,
            this.toolStripSeparator9,
            this.toolStripProgressBar1,
            this.toolStripLabel1,
            this.toolStripSeparator8,
            this.tsbtn_Enable,
            this.toolStripSeparator4,
            this.tsbtn__Forbid,
            this.toolStripSeparator3,
            this.tsbtn_TaskConfig,
            this.toolStripSeparator7});
            this.toolStripTop.Location = new System.Drawing.Point(0, 25);
            this.toolStripTop.Name = "toolStripTop";
            this.toolStripTop.Size = new System.Drawing.Size(961, 65);
            this.toolStripTop.TabIndex = 1;
            this.toolStripTop.Text = "toolStrip1";
            // 
            // tsbtn_Config
            // 
            this.tsbtn_Config.Image = global::IxbeNo.DE.BossReport.DataClear.Properties.Resources.配置系统;
            this.tsbtn_Config.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtn_Config.Name = "tsbtn_Config";
            this.tsbtn_Config.Size = new System.Drawing.Size(60, 62);
            this.tsbtn_Config.Text = "配置系统";
            this.tsbtn_Config.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.tsbtn_Config.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsbtn_Config.ToolTipText = "配置系统";
            this.tsbtn_Config.Click += new System.EventHandler(this.tsbtn_Config_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(6, 65);
            // 
            // tsbtn_Start
            // 
            this.tsbtn_Start.Image = global::IxbeNo.DE.BossReport.DataClear.Properties.Resources.启动系统;
            this.tsbtn_Start.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtn_Start.Name = "tsbtn_Start";
            this.tsbtn_Start.Size = new System.Drawing.Size(60, 62);
            this.tsbtn_Start.Text = "启动系统";
            this.tsbtn_Start.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.tsbtn_Start.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsbtn_Start.Click += new System.EventHandler(this.btn_Start_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(6, 65);
            // 
            // tsbtn_Stop
            // 
            this.tsbtn_Stop.Image = global::IxbeNo.DE.BossReport.DataClear.Properties.Resources.关闭系统;
            this.tsbtn_Stop.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtn_Stop.Name = "tsbtn_Stop";
            this.tsbtn_Stop.Size = new System.Drawing.Size(60, 62);
            this.tsbtn_Stop.Text = "关闭系统";
            this.tsbtn_Stop.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.tsbtn_Stop.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsbtn_Stop.Click += new System.EventHandler(this.btn_Stop_Click);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            this.toolStripSeparator9.Size = new System.Drawing.Size(6, 65);
            // 
            // toolStripProgressBar1
            // 
            this.toolStripProgressBar1.Name = "toolStripProgressBar1";
            this.toolStripProgressBar1.Size = new System.Drawing.Size(0, 62);
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(13, 62);
            this.toolStripLabel1.Text = "|";
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.toolStripSeparator8.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(6, 65);
            // 
            // tsbtn_Enable
            // 
            this.tsbtn_Enable.Checked = true;
            this.tsbtn_Enable.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tsbtn_Enable.Image = global::IxbeNo.DE.BossReport.DataClear.Properties.Resources.启用任务;
            this.tsbtn_Enable.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtn_Enable.Name = "tsbtn_Enable";
            this.tsbtn_Enable.Size = new System.Drawing.Size(60, 62);
            this.tsbtn_Enable.Text = "启用任务";
            this.tsbtn_Enable.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.tsbtn_Enable.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsbtn_Enable.Click += new System.EventHandler(this.tsbtn_Enable_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 65);
            // 
            // tsbtn__Forbid
            // 
            this.tsbtn__Forbid.Image = global::IxbeNo.DE.BossReport.DataClear.Properties.Resources.禁用任务;
            this.tsbtn__Forbid.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtn__Forbid.Name = "tsbtn__Forbid";
            this.tsbtn__Forbid.Size = new System.Drawing.Size(60, 62);
            this.tsbtn__Forbid.Text = "禁用任务";
            this.tsbtn__Forbid.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.tsbtn__Forbid.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsbtn__Forbid.Click += new System.EventHandler(this.tsbtn__Forbid_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 65);
            // 
            // tsbtn_TaskConfig
            // 
            this.tsbtn_TaskConfig.Image = global::IxbeNo.DE.BossReport.DataClear.Properties.Resources.配置任务;
            this.tsbtn_TaskConfig.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtn_TaskConfig.Name = "tsbtn_TaskConfig";
            this.tsbtn_TaskConfig.Size = new System.Drawing.Size(60, 62);
            this.tsbtn_TaskConfig.Text = "配置任务";
            this.tsbtn_TaskConfig.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.tsbtn_TaskConfig.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsbtn_TaskConfig.Click += new System.EventHandler(this.tsbtn_TaskConfig_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(6, 65);
            // 
            // p_Top
            // 
            this.p_Top.BackColor = System.Drawing.SystemColors.Control;
            this.p_Top.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.p_Top.Controls.Add(this.toolStripTop);
            this.p_Top.Controls.Add(this.menuStrip1);
            this.p_Top.Dock = System.Windows.Forms.DockStyle.Top;
            this.p_Top.Location = new System.Drawing.Point(0, 0);
            this.p_Top.Name = "p_Top";
            this.p_Top.Size = new System.Drawing.Size(963, 92);
            this.p_Top.TabIndex = 12;
            // 
            // menu_Enable
            // 
            this.menu_Enable.Name = "menu_Enable";
            this.menu_Enable.Size = new System.Drawing.Size(124, 22);
            this.menu_Enable.Text = "启用";
            this.menu_Enable.Click += new System.EventHandler(this.menu_Enable_Click);
            // 
            // menu_Forbid
            // 
            this.menu_Forbid.Name = "menu_Forbid";
            this.menu_Forbid.Size = new System.Drawing.Size(124, 22);
            this.menu_Forbid.Text = "禁用";
            this.menu_Forbid.Click += new System.EventHandler(this.menu_Forbid_Click);
            // 
            // menu_ConfigParm
            // 
            this.menu_ConfigParm.Name = "menu_ConfigParm";
            this.menu_ConfigParm.Size = new System.Drawing.Size(124, 22);
            this.menu_ConfigParm.Text = "配置参数";
            this.menu_ConfigParm.Click += new System.EventHandler(this.menu_ConfigParm_Click);
            // 
            // menu_ManualInvoke
            // 
            this.menu_ManualInvoke.Name = "menu_ManualInvoke";
            this.menu_ManualInvoke.Size = new System.Drawing.Size(124, 22);
            this.menu_ManualInvoke.Text = "人工执行";
            this.menu_ManualInvoke.Click += new System.EventHandler(this.menu_ManualInvoke_Click);
            // 
            // menu_Config
            // 
            this.menu_Config.Name = "menu_Config";
            this.menu_Config.Size = new System.Drawing.Size(124, 22);
            this.menu_Config.Text = "配置任务";
            this.menu_Config.Click += new System.EventHandler(this.menu_Config_Click);
            // 
            // contextMenuThrd
            // 
            this.contextMenuThrd.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menu_Enable,
            this.menu_Forbid,
            this.menu_ManualInvoke,
            this.menu_Config,
            this.menu_ConfigParm});
            this.contextMenuThrd.Name = "contextMenuThrd";
            this.contextMenuThrd.Size = new System.Drawing.Size(125, 114);
            this.contextMenuThrd.Text = "任务配置";
            // 
            // p_Left
            // 
            this.p_Left.Controls.Add(this.tbTree);
            this.p_Left.Dock = System.Windows.Forms.DockStyle.Left;
            this.p_Left.Location = new System.Drawing.Point(0, 92);
            this.p_Left.Name = "p_Left";
            this.p_Left.Size = new System.Drawing.Size(200, 419);
            this.p_Left.TabIndex = 13;
            // 
            // tbTree
            // 
            this.tbTree.Controls.Add(this.tab_Script);
            this.tbTree.Controls.Add(this.tab_DLL);
            this.tbTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbTree.Location = new System.Drawing.Point(0, 0);
            this.tbTree.Name = "tbTree";
            this.tbTree.SelectedIndex = 0;
            this.tbTree.Size = new System.Drawing.Size(200, 419);
            this.tbTree.TabIndex = 5;
            // 
            // tab_Script
            // 
            this.tab_Script.Controls.Add(this.tv_Script);
            this.tab_Script.Location = new System.Drawing.Point(4, 22);
            this.tab_Script.Name = "tab_Script";
            this.tab_Script.Padding = new System.Windows.Forms.Padding(3);
            this.tab_Script.Size = new System.Drawing.Size(192, 393);
            this.tab_Script.TabIndex = 2;
            this.tab_Script.Text = "脚本";
            this.tab_Script.UseVisualStyleBackColor = true;
            // 
            // tv_Script
            // 
            this.tv_Script.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tv_Script.Location = new System.Drawing.Point(3, 3);
            this.tv_Script.Name = "tv_Script";
            this.tv_Script.Size = new System.Drawing.Size(186, 387);
            this.tv_Script.TabIndex = 0;
            this.tv_Script.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tv_AfterCheck);
            // 
            // tab_DLL
            // 
            this.tab_DLL.Controls.Add(this.tv_DLL);
            this.tab_DLL.Location = new System.Drawing.Point(4, 22);
            this.tab_DLL.Name = "tab_DLL";
            this.tab_DLL.Padding = new System.Windows.Forms.Padding(3);
            this.tab_DLL.Size = new System.Drawing.Size(192, 393);
            this.tab_DLL.TabIndex = 1;
            this.tab_DLL.Text = "DLL";
            this.tab_DLL.UseVisualStyleBackColor = true;
            // 
            // tv_DLL
            // 
            this.tv_DLL.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tv_DLL.Location = new System.Drawing.Point(3, 3);
            this.tv_DLL.Name = "tv_DLL";
            this.tv_DLL.Size = new System.Drawing.Size(186, 387);
            this.tv_DLL.TabIndex = 0;
            this.tv_DLL.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tv_AfterCheck);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.splitContainer_Log);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(200, 92);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(763, 419);
            this.panel3.TabIndex = 15;
            // 
            // splitContainer_Log
            // 
            this.splitContainer_Log.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer_Log.Location = new System.Drawing.Point(0, 0);
            this.splitContainer_Log.Name = "splitContainer_Log";
            this.splitContainer_Log.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer_Log.Panel1
            // 
            this.splitContainer_Log.Panel1.Controls.Add(this.groupBox1);
            // 
            // splitContainer_Log.Panel2
            // 
            this.splitContainer_Log.Panel2.Controls.Add(this.splitContainer1);
            this.splitContainer_Log.Size = new System.Drawing.Size(763, 419);
            this.splitContainer_Log.SplitterDistance = 183;
            this.splitContainer_Log.TabIndex = 1;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.dgv_Thrds);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(763, 183);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "任务信息";
            // 
            // dgv_Thrds
            // 
            this.dgv_Thrds.AllowUserToAddRows = false;
            this.dgv_Thrds.AllowUserToDeleteRows = false;
            this.dgv_Thrds.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.ColumnHeader;
            this.dgv_Thrds.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
            this.dgv_Thrds.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.TaskNo,
            this.TaskName,
            this.TaskType,
            this.state,
            this.LastChangeTime,
            this.LastException});
            this.dgv_Thrds.ContextMenuStrip = this.contextMenuThrd;
            this.dgv_Thrds.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgv_Thrds.Location = new System.Drawing.Point(3, 17);
            this.dgv_Thrds.MultiSelect = false;
            this.dgv_Thrds.Name = "dgv_Thrds";
            this.dgv_Thrds.RowTemplate.Height = 23;
            this.dgv_Thrds.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv_Thrds.Size = new System.Drawing.Size(757, 163);
            this.dgv_Thrds.TabIndex = 2;
            this.dgv_Thrds.CurrentCellDirtyStateChanged += new System.EventHandler(this.dgv_Thrds_CurrentCellDirtyStateChanged);
            // 
            // TaskNo
            // 
            this.TaskNo.HeaderText = "TaskNo";
            this.TaskNo.Name = "TaskNo";
            this.TaskNo.Visible = false;
            this.TaskNo.Width = 66;
            // 
            // TaskName
            // 
            this.TaskName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.TaskName.DefaultCellStyle = dataGridViewCellStyle1;
            this.TaskName.HeaderText = "任务名称";
            this.TaskName.Name = "TaskName";
            this.TaskName.Width = 200;
            // 
            // TaskType
            // 
            this.TaskType.HeaderText = "类型";
            this.TaskType.Name = "TaskType";
            this.TaskType.Width = 54;
            // 
            // state
            // 
            this.state.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.state.DefaultCellStyle = dataGridViewCellStyle2;
            this.state.HeaderText = "当前状态";
            this.state.Name = "state";
            this.state.Width = 90;
            // 
            // LastChangeTime
            // 
            this.LastChangeTime.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.LastChangeTime.HeaderText = "最后处理时间";
            this.LastChangeTime.Name = "LastChangeTime";
            this.LastChangeTime.Width = 150;
            // 
            // LastException
            // 
            this.LastException.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.LastException.HeaderText = "最后异常";
            this.LastException.Name = "LastException";
            this.LastException.Width = 200;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.groupBox2);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.groupBox3);
            this.splitContainer1.Size = new System.Drawing.Size(763, 232);
            this.splitContainer1.SplitterDistance = 105;
            this.splitContainer1.TabIndex = 1;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.rtb_TaskLog);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox2.Location = new System.Drawing.Point(0, 0);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(763, 105);
            this.groupBox2.TabIndex = 0;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "任务日志";
            // 
            // rtb_TaskLog
            // 
            this.rtb_TaskLog.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rtb_TaskLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rtb_TaskLog.ForeColor = System.Drawing.Color.Black;
            this.rtb_TaskLog.Location = new System.Drawing.Point(3, 17);
            this.rtb_TaskLog.Name = "rtb_TaskLog";
            this.rtb_TaskLog.Size = new System.Drawing.Size(757, 85);
            this.rtb_TaskLog.TabIndex = 0;
            this.rtb_TaskLog.Text = "";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.rtb_ErrorLog);
            this.groupBox3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox3.Location = new System.Drawing.Point(0, 0);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(763, 123);
            this.groupBox3.TabIndex = 1;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "错误日志";
            // 
            // rtb_ErrorLog
            // 
            this.rtb_ErrorLog.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rtb_ErrorLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rtb_ErrorLog.Location = new System.Drawing.Point(3, 17);
            this.rtb_ErrorLog.Name = "rtb_ErrorLog";
            this.rtb_ErrorLog.Size = new System.Drawing.Size(757, 103);
            this.rtb_ErrorLog.TabIndex = 0;
            this.rtb_ErrorLog.Text = "";
            // 
            // notifyIcon
            // 
            this.notifyIcon.ContextMenuStrip = this.contextMenuStrip1;
            this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
            this.notifyIcon.Text = "数据清洗服务";
            this.notifyIcon.Visible = true;
            this.notifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseClick);
            this.notifyIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseDoubleClick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ShowMenuItem,
            this.ExitMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(101, 48);
            this.contextMenuStrip1.Click += new System.EventHandler(this.ShowMenuItem_Click);
            // 
            // ShowMenuItem
            // 
            this.ShowMenuItem.Name = "ShowMenuItem";
            this.ShowMenuItem.Size = new System.Drawing.Size(100, 22);
            this.ShowMenuItem.Text = "显示";
            this.ShowMenuItem.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ExitMenuItem
            // 
            this.ExitMenuItem.Name = "ExitMenuItem";
            this.ExitMenuItem.Size = new System.Drawing.Size(100, 22);
            this.ExitMenuItem.Text = "关闭";
            this.ExitMenuItem.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ExitMenuItem.Click += new System.EventHandler(this.ExitMenuItem_Click);
            // 
            // FrmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(963, 511);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.p_Left);
            this.Controls.Add(this.p_Top);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FrmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "示例报表数据清洗服务";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmMain_FormClosing);
            this.SizeChanged += new System.EventHandler(this.MainForm_SizeChanged);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.toolStripTop.ResumeLayout(false);
            this.toolStripTop.PerformLayout();
            this.p_Top.ResumeLayout(false);
            this.p_Top.PerformLayout();
            this.contextMenuThrd.ResumeLayout(false);
            this.p_Left.ResumeLayout(false);
            this.tbTree.ResumeLayout(false);
            this.tab_Script.ResumeLayout(false);
            this.tab_DLL.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.splitContainer_Log.Panel1.ResumeLayout(false);
            this.splitContainer_Log.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer_Log)).EndInit();
            this.splitContainer_Log.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgv_Thrds)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem 系统ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 启动ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 关闭ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 配置ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 退出ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 任务ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 启动任务ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 禁用任务ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 配置任务ToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 帮助ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 帮助ToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 关于ToolStripMenuItem;
        private System.Windows.Forms.ToolStrip toolStripTop;
        private System.Windows.Forms.ToolStripButton tsbtn_Config;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripButton tsbtn_Start;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripButton tsbtn_Stop;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
        private System.Windows.Forms.ToolStripLabel toolStripProgressBar1;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripButton tsbtn_Enable;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton tsbtn__Forbid;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton tsbtn_TaskConfig;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.Panel p_Top;
        private System.Windows.Forms.ToolStripMenuItem menu_Enable;
        private System.Windows.Forms.ToolStripMenuItem menu_Forbid;
        private System.Windows.Forms.ToolStripMenuItem menu_ConfigParm;
        private System.Windows.Forms.ToolStripMenuItem menu_ManualInvoke;
        private System.Windows.Forms.ToolStripMenuItem menu_Config;
        private System.Windows.Forms.ContextMenuStrip contextMenuThrd;
        private System.Windows.Forms.Panel p_Left;
        private System.Windows.Forms.TabControl tbTree;
        private System.Windows.Forms.TabPage tab_DLL;
        private System.Windows.Forms.TabPage tab_Script;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.SplitContainer splitContainer_Log;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.DataGridView dgv_Thrds;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RichTextBox rtb_TaskLog;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.RichTextBox rtb_ErrorLog;
        private System.Windows.Forms.ToolStripMenuItem 注册任务ToolStripMenuItem;
        private System.Windows.Forms.DataGridViewTextBoxColumn TaskNo;
        private System.Windows.Forms.DataGridViewTextBoxColumn TaskName;
        private System.Windows.Forms.DataGridViewTextBoxColumn TaskType;
        private System.Windows.Forms.DataGridViewTextBoxColumn state;
        private System.Windows.Forms.DataGridViewTextBoxColumn LastChangeTime;
        private System.Windows.Forms.DataGridViewTextBoxColumn LastException;
        private System.Windows.Forms.TreeView tv_DLL;
        private System.Windows.Forms.TreeView tv_Script;
        private System.Windows.Forms.NotifyIcon notifyIcon;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem ShowMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ExitMenuItem;
    }
}
