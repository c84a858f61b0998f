using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using IxbeNo.DE.Untils;
using IxbeNo.DE.Update.BLL;

namespace IxbeNo.DE.Update.ServerManage
{
    /// <summary>
    /// The shell Program.Main runs: holds the patch platform address (appSettings "host"), shows
    /// the group this server is registered under and registers it (Sys_PatchGroupOrgOper), and
    /// opens the four forms in its centre panel. Only the task form refreshes by itself, and
    /// only while it is shown (isFocus); closing the shell stops its refresh thread.
    /// </summary>
    public class FrmMain : Form
    {
        private string host;
        private FrmPatchInfoManage frmPatchInfoManage;
        private FrmTaskManage frmTaskManage;
        private FrmPatchProgramVer frmPatchProgramVer;
        private FrmShopEnableManage frmShopEnableManage;
        private Form curForm;

        public FrmMain()
        {
            // Trailing slashes are removed so the host can be joined with a path.
            host = ConfigHelper.GetAppSetting("host").TrimEnd('/');
            InitializeComponent();
            // The group is loaded and the patch form opened on Load, once the handles exist.
            Load += (sender, e) =>
            {
                LoadGroupInfo();
                btn_PatchInfo_Click(btn_PatchInfo, EventArgs.Empty);
            };
            FormClosing += (sender, e) =>
            {
                // frmTaskManage exists only if the task form was ever opened. Stopping it ends its
                // refresh thread.
                if (frmTaskManage != null)
                    frmTaskManage.Stop();
            };
        }

        private void LoadGroupInfo()
        {
            DataSet ds;
            // 1 means registered, and the first row of the first table is used. 0 means not
            // registered. Any other value shows the log message.
            int ret = Sys_PatchGroupOrgOper.SelectPatchGroupInfo(out ds);
            if (ret == 1)
            {
                DataRow row = ds.Tables[0].Rows[0];
                lb_Group.Text = string.Format("集团组织：{0}（{1}）", row["orgName"], row["orgId"]);
                txt_OrgId.Text = row["orgId"].ToString();
            }
            else if (ret == 0)
                lb_Group.Text = "集团组织：未注册";
            else
                lb_Group.Text = "集团组织：获取异常，详情请查看日志";
        }

        /// <summary>
        /// Asks the patch platform for the group of the entered id and, when it is enabled there,
        /// registers it locally.
        /// </summary>
        private void btn_Register_Click(object sender, EventArgs e)
        {
            string orgId = txt_OrgId.Text.Trim();
            if (string.IsNullOrEmpty(orgId))
            {
                MessageBox.Show("请输入集团组织ID");
                return;
            }
            string orgName = string.Empty;
            int ret;
            try
            {
                // 1 means enabled on the platform and 0 means not enabled. Otherwise orgName
                // carries the text shown in the failure message.
                ret = Sys_PatchGroupOrgOper.GetPatchGroupInfoByOrgId(host, orgId, ref orgName);
            }
            catch (Exception ex)
            {
                MessageBox.Show("连接补丁平台异常：" + ex.Message);
                return;
            }
            if (ret == 1)
            {
                // Only a group enabled on the platform is registered locally.
                if (Sys_PatchGroupOrgOper.RegPatchGroup(orgId, orgName) == 1)
                {
                    MessageBox.Show(string.Format("集团【{0}】注册成功", orgName));
                    LoadGroupInfo();
                    // The patch form is dropped so the next open builds it for the new group. If
                    // it was the form shown, it is reopened at once.
                    if (frmPatchInfoManage != null)
                        frmPatchInfoManage.Close();
                    frmPatchInfoManage = null;
                    if (curForm == null || curForm.IsDisposed)
                        btn_PatchInfo_Click(btn_PatchInfo, EventArgs.Empty);
                }
                else
                    MessageBox.Show("本地注册集团组织失败，详情请查看日志");
            }
            else if (ret == 0)
                MessageBox.Show(string.Format("集团【{0}】在补丁平台未启用", orgName));
            else
                MessageBox.Show("注册失败：" + orgName);
        }

        private void btn_PatchInfo_Click(object sender, EventArgs e)
        {
            // Only a reused form is refreshed here.
            bool isNew = frmPatchInfoManage == null || frmPatchInfoManage.IsDisposed;
            if (isNew)
                frmPatchInfoManage = new FrmPatchInfoManage(host);
            ShowForm(frmPatchInfoManage);
            if (!isNew)
                frmPatchInfoManage.RefreshData();
        }

        private void btn_TaskManage_Click(object sender, EventArgs e)
        {
            bool isNew = frmTaskManage == null || frmTaskManage.IsDisposed;
            if (isNew)
                frmTaskManage = new FrmTaskManage();
            ShowForm(frmTaskManage);
            if (!isNew)
                frmTaskManage.RefreshData();
        }

        private void btn_ProgramVer_Click(object sender, EventArgs e)
        {
            // The program version form is reused without a refresh.
            if (frmPatchProgramVer == null || frmPatchProgramVer.IsDisposed)
                frmPatchProgramVer = new FrmPatchProgramVer(host);
            ShowForm(frmPatchProgramVer);
        }

        private void btn_ShopEnable_Click(object sender, EventArgs e)
        {
            bool isNew = frmShopEnableManage == null || frmShopEnableManage.IsDisposed;
            if (isNew)
                frmShopEnableManage = new FrmShopEnableManage();
            ShowForm(frmShopEnableManage);
            if (!isNew)
                frmShopEnableManage.RefreshData();
        }

        /// <summary>
        /// Shows the form borderless in the centre panel and hides the one shown before.
        /// </summary>
        private void ShowForm(Form form)
        {
            // Hidden, not closed, so each form keeps its state when shown again.
            if (curForm != null && curForm != form && !curForm.IsDisposed)
                curForm.Hide();
            // isFocus is true only while the task form is the one shown, so it refreshes only
            // then.
            if (frmTaskManage != null)
                frmTaskManage.isFocus = form == frmTaskManage;
            // Embedded once per form. TopLevel must be false before Parent is set, because a
            // top-level form cannot be added to a control.
            if (form.Parent != p_center)
            {
                form.FormBorderStyle = FormBorderStyle.None;
                form.TopLevel = false;
                form.Parent = p_center;
                form.ControlBox = false;
                form.Dock = DockStyle.Fill;
            }
            curForm = form;
            form.Show();
            form.BringToFront();
            lb_Title.Text = form.Text;
        }

        private Button AddNavButton(string text, int y, EventHandler click)
        {
            Button button = new Button() { Text = text, Location = new Point(10, y), Size = new Size(140, 32) };
            button.Click += click;
            p_left.Controls.Add(button);
            return button;
        }

        private void InitializeComponent()
        {
            this.p_top = new Panel() { Dock = DockStyle.Top, Height = 40, BackColor = SystemColors.ControlLight };
            this.p_left = new Panel() { Dock = DockStyle.Left, Width = 160 };
            this.p_center = new Panel() { Dock = DockStyle.Fill };
            this.lb_Title = new Label() { Location = new Point(10, 12), AutoSize = true, Font = new Font(Font, FontStyle.Bold) };
            this.lb_Group = new Label() { Location = new Point(200, 12), AutoSize = true };
            this.txt_OrgId = new TextBox() { Location = new Point(560, 9), Size = new Size(130, 21) };
            this.btn_Register = new Button() { Text = "集团注册", Location = new Point(696, 8), Size = new Size(80, 23) };
            this.btn_Register.Click += btn_Register_Click;
            this.SuspendLayout();
            this.p_top.Controls.AddRange(new Control[] { lb_Title, lb_Group, txt_OrgId, btn_Register });
            this.btn_PatchInfo = AddNavButton("产品及补丁信息", 10, btn_PatchInfo_Click);
            AddNavButton("补丁任务管理", 50, btn_TaskManage_Click);
            AddNavButton("门店程序版本", 90, btn_ProgramVer_Click);
            AddNavButton("集团组织管理", 130, btn_ShopEnable_Click);
            this.Controls.Add(this.p_center);
            this.Controls.Add(this.p_left);
            this.Controls.Add(this.p_top);
            this.ClientSize = new Size(1240, 720);
            this.Name = "FrmMain";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "补丁升级服务器管理";
            this.ResumeLayout(false);
        }

        private Panel p_top;
        private Panel p_left;
        private Panel p_center;
        private Label lb_Title;
        private Label lb_Group;
        private TextBox txt_OrgId;
        private Button btn_Register;
        private Button btn_PatchInfo;
    }
}
