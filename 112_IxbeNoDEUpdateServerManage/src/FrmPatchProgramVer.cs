/*
 * Shows which patch version each shop's applications are on, either the newest per shop or a
 * history filtered by a date range. On load, a background task fetches two things: the
 * app-id-to-name map from the server at Host, and the shop list. It binds the shop list to the
 * combo box on the UI thread and re-enables the query button once it ends. A query stores its
 * whole result in dsCache and hands only the row count to the pager. The grid is filled one page
 * at a time in pager_OnPageChanged, which reads dsCache and listPatchAppInfo.
 */
using IxbeNo.DE.Update.BLL;
using IxbeNo.DE.Update.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace IxbeNo.DE.Update.ServerManage
{
    public partial class FrmPatchProgramVer : Form
    {
        /// <summary>
        /// Server address passed to the app-name mapping lookup.
        /// </summary>
        private string Host;
        /// <summary>
        /// App id to name map written by the load task through an out parameter; if that load fails
        /// it stays null and the grid shows raw app ids.
        /// </summary>
        private List<PatchAppInfo> listPatchAppInfo = null;
        /// <summary>
        /// Full result of the last query; each displayed page is cut from its first table.
        /// </summary>
        private DataSet dsCache = null;

        public FrmPatchProgramVer(string host)
        {
            this.Host = host;
            InitializeComponent();
        }

        /// <summary>
        /// Choosing newest patches hides the date-range panel, since that query takes no dates.
        /// </summary>
        private void radioButton2_CheckedChanged(object sender, EventArgs e)
        {
            this.panel2.Visible = false;
        }

        private void radioButton3_CheckedChanged(object sender, EventArgs e)
        {
            this.panel2.Visible = true;
        }


        private void FrmPatchProgramVer_Load(object sender, EventArgs e)
        {
            // The button stays disabled until the load task finishes, so a query cannot run before
            // the shop list is bound.
            btn_Query.Enabled = false;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // A return of -1 is reported as a server error, and exceptions are reported
                    // with their message; in both cases the task goes on to load the shop list.
                    int ret = Sys_FoldMapOper.GetPatchAppIdAndNameWeb(Host, out listPatchAppInfo);//加载映射表
                    if (ret == -1)
                        this.Invoke(new Action(() =>
                        {
                            MessageBox.Show(string.Format("加载应用程序映射失败，服务器内部错误，请联系管理员"));
                        }
                            ));
                }
                catch (Exception ex)
                {
                    this.Invoke(new Action(() =>
                    {
                        MessageBox.Show(string.Format("加载应用程序映射异常：{0}", ex.Message));
                    }
                        ));
                }

                //加载门店列表
                DataSet dsResult = null;
                // Return codes: 1 means rows were found, 0 none, -1 an error. UI work goes through
                // Invoke because this runs off the UI thread.
                int ret_shop = TaskManage.SelectALLShop(out dsResult, true);
                this.Invoke(new Action(() =>
                {
                    if (ret_shop == 1)
                    {
                        DataRow row;
                        // An "all shops" row with id -1 is put first, so selecting it sends -1 as
                        // the shop id to the query. This assumes column 0 holds shopId and column
                        // 1 holds shopName.
                        row = dsResult.Tables[0].NewRow();
                        row[0] = -1;
                        row[1] = "--------全部--------";
                        dsResult.Tables[0].Rows.InsertAt(row, 0);
                        cb_Shop.DataSource = dsResult.Tables[0];
                        cb_Shop.ValueMember = "shopId";
                        cb_Shop.DisplayMember = "shopName";
                    }
                    else if (ret_shop == 0)
                    {
                        cb_Shop.DataSource = null;
                        MessageBox.Show("获取门店信息为空");
                    }
                    else if (ret_shop == -1)
                    {
                        cb_Shop.DataSource = null;
                        this.Invoke(new Action(() =>
                        {
                            MessageBox.Show("获取门店信息异常，详情请查看更目录异常日志");
                        }
                        ));
                    }
                }

                ));
            }
            ).ContinueWith(p =>
            {
                // ContinueWith without options runs whether the task completed or threw, so the
                // button is re-enabled either way.
                this.Invoke(new Action(() =>
                {
                    btn_Query.Enabled = true;
                }
                ));
            }
            );

            // Paging only has data once a query has filled dsCache.
            pager.OnPageChanged += new CustomControl.PageChangedEventHander(pager_OnPageChanged);
        }

        private void btn_Query_Click(object sender, EventArgs e)
        {
            dgv_PatchVer.Rows.Clear();
            // With no data source, SelectedValue is null and Convert.ToInt32 turns it into 0.
            int shopId = Convert.ToInt32(cb_Shop.SelectedValue);
            dsCache = null;
            int ret = 0;
            // Newest mode ignores the dates. History mode passes whole days via .Date, plus the
            // flag from the hidden rb_UpgradeTime, which the designer leaves checked.
            if (this.rb_NewPatch.Checked)
                ret = Sys_PatchProgramVersionOper.GetNewPatch(shopId, out dsCache);
            else
                ret = Sys_PatchProgramVersionOper.GetHistoryPatch(shopId, rb_UpgradeTime.Checked, dtp_Start.Value.Date, dtp_End.Value.Date, out dsCache);
            // On error the grid stays cleared and the pager is not redrawn.
            if (ret == -1)
            {
                MessageBox.Show("查询异常，详情请查看更目录异常日志");
                return;
            }
            if (dsCache != null && dsCache.Tables.Count > 0)
            {
                // Only the row count goes to the pager; rows are added later, page by page.
                pager.DrawControl(dsCache.Tables[0].Rows.Count);
            }
        }





        void pager_OnPageChanged(object sender, CustomControl.PageChangedEventArgs e)
        {
            dgv_PatchVer.Rows.Clear();
            if (dsCache != null && dsCache.Tables.Count > 0)
            {
                // Pages are 1-based: PageIndex 3 with PageSize 100 gives start 200 and rows 200 to
                // 299; with 250 rows the loop stops at 249.
                int start = (e.PageIndex - 1) * e.PageSize;

                // A page past the end of the data leaves the grid empty.
                if (dsCache.Tables[0].Rows.Count > start)
                {
                    for (int i = start; i < dsCache.Tables[0].Rows.Count && i < start + e.PageSize; i++)
                    {
                        DataRow row = dsCache.Tables[0].Rows[i];
                        int r = dgv_PatchVer.Rows.Add();
                        dgv_PatchVer.Rows[r].Cells["shopId"].Value = row["shopId"];
                        dgv_PatchVer.Rows[r].Cells["shopName"].Value = row["shopName"] == DBNull.Value ? string.Empty : row["shopName"];
                        bool isFind = false;
                        if (listPatchAppInfo != null)
                        {
                            // A null app id becomes -1 and skips the name lookup.
                            int appID = row["patch_appid"] == DBNull.Value ? -1 : Convert.ToInt32(row["patch_appid"]);
                            if (appID >= 0)
                            {
                                PatchAppInfo info = listPatchAppInfo.Find(p => p.patch_Appid == appID);
                                if (info != null)
                                {
                                    dgv_PatchVer.Rows[r].Cells["APPName"].Value = info.patch_Appname;
                                    isFind = true;
                                }
                            }
                        }
                        // Without a name match the raw id is shown, so app id 7 missing from the
                        // map appears as 7.
                        if (!isFind)
                        {
                            dgv_PatchVer.Rows[r].Cells["APPName"].Value = row["patch_appid"] == DBNull.Value ? string.Empty : row["patch_appid"];
                        }
                        // Each null column becomes an empty string; other values are copied as
                        // stored.
                        dgv_PatchVer.Rows[r].Cells["ImplementPatchNo"].Value = row["Patch_No"] == DBNull.Value ? string.Empty : row["Patch_No"];
                        dgv_PatchVer.Rows[r].Cells["PatchVer"].Value = row["patchVersion"] == DBNull.Value ? string.Empty : row["patchVersion"];
                        dgv_PatchVer.Rows[r].Cells["FileVersion"].Value = row["FileVersion"] == DBNull.Value ? string.Empty : row["FileVersion"];
                        dgv_PatchVer.Rows[r].Cells["HostIP"].Value = row["HostIP"] == DBNull.Value ? string.Empty : row["HostIP"];
                        dgv_PatchVer.Rows[r].Cells["HostMAC"].Value = row["HostMAC"] == DBNull.Value ? string.Empty : row["HostMAC"];
                        dgv_PatchVer.Rows[r].Cells["HostName"].Value = row["HostName"] == DBNull.Value ? string.Empty : row["HostName"];
                        dgv_PatchVer.Rows[r].Cells["ImplementTime"].Value = row["Implement_Time"] == DBNull.Value ? string.Empty : row["Implement_Time"];
                        dgv_PatchVer.Rows[r].Cells["UpgradeTime"].Value = row["UpgradeTime"] == DBNull.Value ? string.Empty : row["UpgradeTime"];
                    }
                }
            }
        }
    }
}
