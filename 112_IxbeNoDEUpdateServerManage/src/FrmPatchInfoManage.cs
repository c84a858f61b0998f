/*
 * Queries published products and patches for the detected Cloud version and shows them as a paged
 * list of cards, letting the user pick one and make it the current task. On load, the organisation
 * ID and Cloud version are read first because the search needs both. The search then runs on a
 * background thread and hands the sorted results to the pager. Each page change slices
 * `list_Sys_PatchInfo` and reuses or creates `PatchInfoControl` cards on the UI thread through
 * `Invoke`. Clicking a card stores its number and name in `check_patch_no` and `check_patch_name`,
 * which `btn_In_Click` later writes as the current patch.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using IxbeNo.DE.Update.Model;
using IxbeNo.DE.Update.BLL;
using IxbeNo.DE.Utils;
using System.IO;
using System.Threading;
using System.Diagnostics;
using IxbeNo.DE.Update.ServerManage.CustomControl;
using IxbeNo.DE.DBAdapter;

namespace IxbeNo.DE.Update.ServerManage
{
    public partial class FrmPatchInfoManage : Form
    {
        #region 全局变量

        /// <summary>
        /// 主机地址
        /// </summary>
        private string Host;

        /// <summary>
        /// 集团组织ID
        /// </summary>
        private string orgID = string.Empty;

        /// <summary>
        /// cloud版本
        /// </summary>
        private string cloudVer = string.Empty;

        /// <summary>
        /// 查询补丁编号
        /// </summary>
        private string check_patch_no = string.Empty;
        /// <summary>
        /// 查询补丁名称
        /// </summary>
        private string check_patch_name = string.Empty;

        /// <summary>
        /// 产品及补丁信息集合
        /// </summary>
        private List<Sys_PatchInfo> list_Sys_PatchInfo;

        /// <summary>
        /// 产品及补丁控件集合
        /// </summary>
        private List<PatchInfoControl> listPatchInfoControl = new List<PatchInfoControl>();


        #endregion

        #region 初始化

        /// <summary>
        /// Takes the server host that is later passed to the web patch query.
        /// </summary>
        public FrmPatchInfoManage(string host)
        {
            // Host is stored before `InitializeComponent`, so it is already set when `Load` fires
            // and the first search runs.
            this.Host = host;
            InitializeComponent();
        }

        /// <summary>
        /// Order matters: `pb_Search_Click` reads `orgID` and `cloudVer`, and returns with a
        /// message if `cloudVer` is empty, so both are loaded before `RefreshData`.
        /// </summary>
        private void FrmPatchInfoManage_Load(object sender, EventArgs e)
        {
            //获取集团组织ID
            LoadOrgID();
            //获取cloud信息
            LoadCloudVer();
            //刷新数据
            RefreshData();
            pager.OnPageChanged += new PageChangedEventHander(pager_OnPageChanged);
        }

        /// <summary>
        /// 获取集团组织ID
        /// </summary>
        private void LoadOrgID()
        {
            // A result of -1 means the lookup failed; `orgID` then keeps whatever the out
            // parameter was given and is still sent to the search.
            int result = Sys_PatchGroupOrgOper.SelectPatchGroupOrgID(out orgID);
            if (result == -1)
                MessageBox.Show("获取集团组织ID异常");
        }

        /// <summary>
        /// 获取cloud信息
        /// </summary>
        private void LoadCloudVer()
        {
            // Reads the Cloud install path from the registry and takes the file version of the
            // core DLL under its `WebSite\bin` folder.
            string cloudRegisterPath = @"SOFTWARE\Kingdee\K3Cloud";
            try
            {
                string cloudPath = RegistryHelper.ReadRegistry(cloudRegisterPath, "Path");
                // No install path or no DLL leaves `cloudVer` empty and the label unchanged, so a
                // later search stops at its empty-version check.
                if (string.IsNullOrEmpty(cloudPath))
                    return;
                string corePath = Path.Combine(cloudPath, @"WebSite\bin\IxbeNo.DE.Core.dll");
                if (!File.Exists(corePath))
                    return;
                string version = FileVersionInfo.GetVersionInfo(corePath).FileVersion;
                lb_cloudVer.Text = "Cloud版本：" + version;
                // Only major and minor are kept, e.g. version "7.2.1234.5" gives `cloudVer` "7.2";
                // a version with fewer than two parts leaves `cloudVer` empty.
                string[] versionArr = version.Split(new char[] { '.' });
                if (versionArr != null && versionArr.Length >= 2)
                    cloudVer = string.Format("{0}.{1}", versionArr[0], versionArr[1]);
            }
            catch (Exception ex)
            {
                MessageBox.Show("获取cloud信息异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        public void RefreshData()
        {
            // Runs the search off the UI thread, so the window can finish loading while the patch
            // list is fetched; UI updates inside go through `Invoke`.
            Thread thread = new Thread(new ThreadStart(() =>
            {
                pb_Search_Click(null, null);
            }));
            thread.Start();
        }

        /// <summary>
        /// 加载产品及补丁控件
        /// </summary>
        /// <param name="list_Sys_PatchInfo"></param>
        private void LoadPatchInfoControl(List<Sys_PatchInfo> list_Sys_PatchInfo)
        {
            if (list_Sys_PatchInfo == null)
                return;

            // `i` is declared outside the loop and read inside the invoked lambdas; `Invoke`
            // blocks until the UI thread runs the delegate, so each run sees the current
            // iteration's value.
            int i = 0, index = 0;
            for (i = 0; i < list_Sys_PatchInfo.Count; i++)
            {
                PatchInfoControl patchInfoControl=null;
                Sys_PatchInfo info= list_Sys_PatchInfo[i];
                index = i;
                Invoke(new Action(() =>
                {
                    // Existing cards are reused by position and refilled; new cards are created
                    // only when the page has more entries than cards built so far.
                    if (i < listPatchInfoControl.Count)
                    {
                        patchInfoControl = listPatchInfoControl[i];
                        patchInfoControl.Refresh(info.patch_no, info.patch_name, info.publish_date, info.patch_content);
                    }
                    else
                    {
                        patchInfoControl = new PatchInfoControl(info.patch_no, info.patch_name, info.publish_date, info.patch_content);
                        listPatchInfoControl.Add(patchInfoControl);
                        p_center.Controls.Add(patchInfoControl);
                        patchInfoControl.CheckLinkDetailedEvent += new PatchInfoControl.CheckPatchInfo(patchInfoControl_CheckLinkDetailedEvent);
                        patchInfoControl.BackColor = SystemColors.Control;
                    }
                    patchInfoControl.Visible=true;
                    // Cards are 85 high and stacked with a 10 pixel gap from a 5 pixel top margin:
                    // i=0 → y=5, i=1 → y=100, i=2 → y=195.
                    patchInfoControl.Size = new Size(540, 85);
                    patchInfoControl.Location = new Point(20, i * patchInfoControl.Height + (i + 1) * 10 - 5);
                    // Selecting a card records its number and name for `btn_In_Click` and shows
                    // the name in the left panel.
                    patchInfoControl.CheckPatchInfoEvent += new PatchInfoControl.CheckPatchInfo((sender, e) =>
                    {
                        lb_Check_ModuleName.Text = e.Patch_Name;
                        check_patch_no = e.Patch_No;
                        check_patch_name = e.Patch_Name;
                    });
                }));
            }

            // Cards beyond the last index filled on this page are hidden, so a shorter page shows
            // no entries left over from the previous page.
            if (index + 1 < listPatchInfoControl.Count)
            {
                Action action=null; 
                for (i = index + 1; i < listPatchInfoControl.Count;i++ )
                {
                    if (action == null)
                        action = () =>
                    {
                        listPatchInfoControl[i].Visible = false;
                    };
                    Invoke(action);
                }
            }
        }

        /// <summary>
        /// Looks up the full record by patch number in the complete result list, not just the
        /// current page, and opens it in a modal detail dialog.
        /// </summary>
        void patchInfoControl_CheckLinkDetailedEvent(object sender, CustomCheckPatchInfoArgs e)
        {
            Sys_PatchInfo info = list_Sys_PatchInfo.Find(p => p.patch_no == e.Patch_No);
            FrmPatchInfoOper frmOper = new FrmPatchInfoOper(info.patch_no, info.patch_name, info.prepatch_no,
                info.publish_date, info.patch_content, (int)info.patch_type);
            frmOper.ShowDialog();
        }

        #endregion

        #region 事件

        #region 绘制边框

        /// <summary>
        /// 绘制产品面板边框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void p_left_top1_Paint(object sender, PaintEventArgs e)
        {
            // Draws a right and a bottom border line; width and height minus one keep the lines
            // inside the visible client area.
            Control ctr = sender as Control;
            e.Graphics.DrawLine(Pens.DarkOliveGreen, ctr.Width - 1, 0, ctr.Width - 1, ctr.Height);
            e.Graphics.DrawLine(Pens.DarkOliveGreen, 0, ctr.Height - 1, ctr.Width - 1, ctr.Height - 1);
        }

        /// <summary>
        /// 绘制搜索面板边框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void p_left_top2_Paint(object sender, PaintEventArgs e)
        {
            Control ctr = sender as Control;
            e.Graphics.DrawLine(Pens.DarkOliveGreen, ctr.Width - 1, 0, ctr.Width - 1, ctr.Height);
            e.Graphics.DrawLine(Pens.DarkOliveGreen, 0, ctr.Height - 1, ctr.Width - 1, ctr.Height - 1);
        }

        /// <summary>
        /// 绘制任务面板边框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void p_left_Bottom_Paint(object sender, PaintEventArgs e)
        {
            // Only the right edge is drawn here, as this panel fills the rest of the left column
            // below the two top panels.
            Control ctr = sender as Control;
            e.Graphics.DrawLine(Pens.DarkOliveGreen, ctr.Width - 1, 0, ctr.Width - 1, ctr.Height);
        }

        #endregion

        #region 搜索按钮

        /// <summary>
        /// 查询产品及补丁信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pb_Search_Click(object sender, EventArgs e)
        {
            // Called both from the background thread in `RefreshData` and directly on the UI
            // thread from the search icon and the Enter key.
            try
            {
                if (string.IsNullOrEmpty(cloudVer))
                {
                    MessageBox.Show("未检测到Cloud程序，无法获取自动升级补丁信息");
                    return;
                }

                // The trimmed search text is sent as a name filter; an empty string is passed
                // through unchanged.
                string patch_name_search = txt_Search.Text.Trim();

                // Result codes: -1 error, 0 nothing found, 1 records returned in
                // `list_Sys_PatchInfo`.
                int result = Sys_PatchInfoOper.SelectALLWeb(Host, orgID, cloudVer, patch_name_search, out list_Sys_PatchInfo);
                if (result == -1)
                {
                    Invoke(new Action(() =>
                    {
                        listPatchInfoControl.ForEach(p => p.Visible = false);
                    }));
                    Invoke(new Action(() => { MessageBox.Show("获取产品及补丁信息异常，请联系供应商"); }));
                    return;
                }
                else if (result == 0)
                {
                    // With no records, all cards are hidden and the pager is drawn for zero rows.
                    Invoke(new Action(() =>
                    {
                        listPatchInfoControl.ForEach(p => p.Visible = false);
                    }));
                    pager.DrawControl(0);
                }
                else if (result == 1)
                {
                    // Newest patches come first, and the pager is given the total count; with the
                    // designer page size of 5, 12 records give 3 pages.
                    list_Sys_PatchInfo = list_Sys_PatchInfo.OrderByDescending(p => p.publish_date).ToList();
                    pager.DrawControl(list_Sys_PatchInfo.Count);
                }


            }
            catch (Exception ex)
            {
                // The handle check avoids calling `Invoke` on a form whose window does not exist
                // yet or has been closed.
                if(this.IsHandleCreated)
                {
                    Invoke(new Action(() =>
                    {
                        listPatchInfoControl.ForEach(p => p.Visible = false);
                    }));
                    MessageBox.Show(string.Format("获取产品及补丁信息异常：{0}", ex));
                }
            }
        }

        /// <summary>
        /// 分页控件页码变更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void pager_OnPageChanged(object sender, PageChangedEventArgs e)
        {
            // Converts the 1-based page into a slice, e.g. page 2 with size 5 skips 5 and takes
            // records 6 to 10.
            if (list_Sys_PatchInfo != null)
                LoadPatchInfoControl(list_Sys_PatchInfo.Skip((e.PageIndex - 1) * e.PageSize).Take(e.PageSize).ToList());
        }

        #endregion

        #region 添加任务

        /// <summary>
        /// 添加任务
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_In_Click(object sender, EventArgs e)
        {
            // A patch must have been picked from a card first; the prompt appears only when both
            // number and name are empty.
            if(string.IsNullOrEmpty(check_patch_no)&&string.IsNullOrEmpty(check_patch_name))
            {
                MessageBox.Show("请选择需要加入任务的补丁");
                return;
            }

            DataSet ds = null;
            // Result 1 means some stores have not finished downloading; the user must confirm
            // before that task is replaced, and -1 aborts.
            int result_status = Sys_PatchStatusOper.SelectNotComplete(out ds);
            switch (result_status)
            {
                case -1:
                    MessageBox.Show("获取正在处理补丁发放状态失败，请检查数据连接");
                    return;
                case 1:
                    DialogResult dr = MessageBox.Show(string.Format("还有{0}家门店未完成下载\r\n是否删除任务，添加新的补丁", ds.Tables[0].Rows.Count), "警告", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    if (dr == DialogResult.No)
                        return;
                    break;
                default: break;
            }

            // Sets the chosen patch as current and clears the download status records; 1 is the
            // only value treated as success.
            int result = Sys_CurrentPatchOper.UpdateCurrentPatchAndDeletePatchStatus(check_patch_no, check_patch_name);
            if (result == 1)
                MessageBox.Show("加入任务成功");
            else
                MessageBox.Show("加入任务失败，详情请查看更目录异常日志");
        }

        #endregion

        #endregion

        private void txt_Search_KeyPress(object sender, KeyPressEventArgs e)
        {
            // `Handled` is set so the multiline box does not insert a line break after starting
            // the search.
            if(e.KeyChar==13)//回车
            {
                pb_Search_Click(null, null);
                e.Handled = true;
            }
        }
    }


}
