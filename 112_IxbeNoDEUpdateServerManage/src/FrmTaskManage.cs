/*
 * Lets an operator check stores in a list, queue them in a grid against the current patch, and
 * submit the queued stores as patch tasks. LoadData fills the store list, reads the current patch
 * into fields and adds grid rows for stores that already have a task. btn_start_Click sends every
 * grid row with an empty status to Sys_PatchStatusOper.AddPatchTask, then reloads. A worker thread
 * started on Load wakes every 60 seconds and, while isFocus is true, merges fresh statuses into
 * the grid. Grid writes go through AddUpdateDgvRow, which keys rows by shop id and runs on the UI
 * thread via Invoke.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using IxbeNo.DE.Update.BLL;
using IxbeNo.DE.Update.Model;

namespace IxbeNo.DE.Update.ServerManage
{
    public partial class FrmTaskManage : Form
    {
        /// <summary>
        /// This Load handler runs alongside FrmTaskManage_Load, which InitializeComponent
        /// registers, so loading both fills the data and starts the polling thread. Closing only
        /// clears isStart, so the loop ends after its current wait; Stop also signals waitEvent to
        /// end it at once.
        /// </summary>
        public FrmTaskManage()
        {
            InitializeComponent();
            Load += (sender, e) =>
            {
                new Thread(RefreshMothod).Start();
            };
            FormClosing += (sender, e) => { isStart = false; };
        }

        /// <summary>
        /// Full store table kept as the source for search filtering; while it is null,
        /// pb_Search_Click does nothing.
        /// </summary>
        DataTable shopTable = null;
        /// <summary>
        /// Filled by LoadData from the first row of the current-patch query and used when queuing
        /// and submitting stores.
        /// </summary>
        string cur_patch_no;
        string cur_patch_name;
        DateTime cur_implement_time;

        /// <summary>
        /// The refresh loop skips its work while this is false; nothing in this class sets it.
        /// </summary>
        public bool isFocus = false;
        private bool isStart = true;
        /// <summary>
        /// Paces the refresh loop: WaitOne(60000) returns after 60 seconds or as soon as Set is
        /// called, and auto-reset means each Set releases one wait.
        /// </summary>
        AutoResetEvent waitEvent=new AutoResetEvent(false);

        /// <summary>
        /// Draws a one-pixel line along the right edge, dividing the store list from the grid;
        /// panel3_Paint draws the bottom edge for panel3 and panel4.
        /// </summary>
        private void panel1_Paint(object sender, PaintEventArgs e)
        {
            Control control = sender as Control;
            e.Graphics.DrawLine(Pens.DarkOliveGreen, control.Width - 1, 0, control.Width - 1, control.Height);
        }

        private void panel3_Paint(object sender, PaintEventArgs e)
        {
            Control control = sender as Control;
            e.Graphics.DrawLine(Pens.DarkOliveGreen, 0, control.Height - 1, control.Width - 1, control.Height - 1);
        }

        /// <summary>
        /// Result codes are 1 for data, 0 for empty and -1 for an error. Any store-list failure
        /// returns before the patch query runs. The patch query yields two tables: Tables[0] row 0
        /// is the current patch and Tables[1] lists stores already tasked.
        /// </summary>
        private void LoadData()
        {
            DataSet ds = null;
            int selectResult = TaskManage.SelectALLEnableShop(out ds);
            if (selectResult == 1)
            {
                shopTable = ds.Tables[0];
                clb_shop.DataSource = shopTable;
                clb_shop.ValueMember = "shopId";
                clb_shop.DisplayMember = "shopName";
            }
            else if (selectResult == 0)
            {
                clb_shop.DataSource = null;
                MessageBox.Show("获取门店信息为空");
                return;
            }
            else if (selectResult == -1)
            {
                clb_shop.DataSource = null;
                MessageBox.Show("获取门店信息异常，详情请查看更目录异常日志");
                return;
            }
            // Any code other than -1 or 1 falls through to the final else and is reported as no
            // patch.
            selectResult = TaskManage.SelectCurrentPatchAndStatus(out ds);
            if (selectResult == -1)
            {
                MessageBox.Show("获取补丁信息异常，详情请查看更目录异常日志");
                return;
            }
            else if (selectResult == 1)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    cur_patch_no = ds.Tables[0].Rows[0]["patch_no"].ToString();
                    cur_patch_name = ds.Tables[0].Rows[0]["patch_name"].ToString();
                    cur_implement_time = Convert.ToDateTime(ds.Tables[0].Rows[0]["implement_time"]);
                    lb_patchName.Text = ds.Tables[0].Rows[0]["patch_name"].ToString();
                }
                else
                {
                    MessageBox.Show("获取已添加的产品或补丁失败");
                    return;
                }
                //已添加的任务门店
                foreach (DataRow row in ds.Tables[1].Rows)
                {
                    string shopId = row["shopId"].ToString();
                    string shopName = row["shopName"].ToString();
                    string statuInfo = row["curstatuInfo"].ToString();
                    string patchNo = row["patch_no"].ToString();
                    AddUpdateDgvRow(shopId, shopName, statuInfo, patchNo);
                }
            }
            else
            {
                MessageBox.Show("获取补丁信息失败,请先添加补丁");
            }
        }

        /// <summary>
        /// Runs on the worker thread. It waits 60 seconds before the first pass, so the first
        /// update comes after the Load-time LoadData. Each pass removes rows that have status text
        /// and then merges rows from SelectPatchStatus.
        /// </summary>
        private void RefreshMothod()
        {
            waitEvent.WaitOne(60000);
            while (isStart)
            {
                DataSet ds = null;
                if (isFocus)
                {
                    //清除已完成的行数
                    for (int i = dgv_PatchStatus.Rows.Count-1; i>0; i--)
                    {
                        DataGridViewRow dgvr = dgv_PatchStatus.Rows[i];
                        if (dgvr.Cells["curstatuInfo"].Value != null
                            && !string.IsNullOrEmpty(dgvr.Cells["curstatuInfo"].Value.ToString()))
                            Invoke(new Action(() => 
                            {
                                dgv_PatchStatus.Rows.Remove(dgvr);
                            }));
                    }

                    int selectResult = TaskManage.SelectPatchStatus(out ds);
                    // Both 0 and 1 go ahead; -1 skips this pass without a message.
                    if (selectResult != -1)
                    {
                        foreach (DataRow row in ds.Tables[0].Rows)
                        {
                            string shopId = row["shopId"].ToString();
                            string shopName = row["shopName"].ToString();
                            string statuInfo = row["curstatuInfo"].ToString();
                            string patchNo = row["patch_no"].ToString();
                            AddUpdateDgvRow(shopId, shopName, statuInfo, patchNo);
                        }
                    }
                }
                waitEvent.WaitOne(60000);
            }
        }

        /// <summary>
        /// Searches rows by shop id as a string. A match gets its name and patch number updated,
        /// plus its status only when the new one is non-empty. No match appends a new row. Example:
        /// btn_In queues shop "12" with an empty status; a later poll returning "12" with status
        /// text updates that same row, not a second one.
        /// </summary>
        private void AddUpdateDgvRow(string shopId, string shopName, string statusInfo, string patchNo)
        {
            for (int i = 0; i < dgv_PatchStatus.Rows.Count; i++)
            {
                DataGridViewRow dgvr = dgv_PatchStatus.Rows[i];
                if (dgvr.Cells["shopId"].Value.ToString() == shopId)
                {
                    Invoke(new Action(() =>
                    {
                        dgvr.Cells["shopName"].Value = shopName;
                        if (!string.IsNullOrEmpty(statusInfo))
                            dgvr.Cells["curstatuInfo"].Value = statusInfo;
                        dgvr.Cells["patchNo"].Value = patchNo;
                    }));
                    return;
                }
            }
            // Invoke blocks until the UI thread has run this, so the caller sees the row before
            // continuing.
            Invoke(new Action(() =>
            {
                int index = dgv_PatchStatus.Rows.Add();
                DataGridViewRow dgvr = dgv_PatchStatus.Rows[index];
                dgvr.Cells["shopId"].Value = shopId;
                dgvr.Cells["shopName"].Value = shopName;
                dgvr.Cells["patchNo"].Value = patchNo;
                if (!string.IsNullOrEmpty(statusInfo))
                    dgvr.Cells["curstatuInfo"].Value = statusInfo;
            }));
            return;
        }

        private void clb_shop_SelectedIndexChanged(object sender, EventArgs e)
        {
            
        }

        private void FrmTaskManage_Load(object sender, EventArgs e)
        {
            LoadData();
        }       

        /// <summary>
        /// Blank or whitespace text restores the full table. Otherwise matches are copied into a
        /// clone, so shopTable stays complete for the next search. With no match, the list keeps
        /// what it showed.
        /// </summary>
        private void pb_Search_Click(object sender, EventArgs e)
        {
            if (shopTable != null)
            {
                if (string.IsNullOrEmpty(txt_Search.Text.Trim()))
                    clb_shop.DataSource = shopTable;
                else
                {
                    // Emptiness is tested on trimmed text, but the LIKE pattern uses the text
                    // untrimmed.
                    DataRow[] rows = shopTable.Select(string.Format("shopName like '%{0}%'", EscapeLikeValue(txt_Search.Text)));
                    if (rows.Length > 0)
                    {
                        DataTable dt = shopTable.Clone();
                        rows.ToList().ForEach(p =>
                            {
                                DataRow dr = dt.NewRow();
                                foreach (DataColumn column in dt.Columns)
                                    dr[column.ColumnName] = p[column.ColumnName];
                                dt.Rows.Add(dr);
                            });
                        clb_shop.DataSource = dt;
                    }
                }
                // Set again after DataSource changes so items keep showing names and yielding ids.
                clb_shop.ValueMember = "shopId";
                clb_shop.DisplayMember = "shopName";
            }
        }

        /// <summary>
        /// Escapes text for a DataTable.Select LIKE literal: '[', ']', '*' and '%' are wrapped in
        /// brackets so they match literally, and a single quote is doubled. Example: 50%'s becomes
        /// 50[%]''s.
        /// </summary>
        private static string EscapeLikeValue(string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                if (c == '[' || c == ']' || c == '*' || c == '%')
                    sb.Append('[').Append(c).Append(']');
                else if (c == '\'')
                    sb.Append("''");
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        private void txt_Search_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter runs the same search, and marking it handled keeps the multiline box from
            // taking a newline.
            if (e.KeyChar == '\r')
            {
                pb_Search_Click(null, null);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Checked items are DataRowView because the list is bound to a DataTable. Each one is
        /// queued with an empty status, which marks it not yet submitted.
        /// </summary>
        private void btn_In_Click(object sender, EventArgs e)
        {
            foreach (DataRowView row in clb_shop.CheckedItems)
            {
                string shopId = row.Row["shopId"].ToString();
                string shopName = row.Row["shopName"].ToString();
                AddUpdateDgvRow(shopId, shopName, string.Empty, cur_patch_no);
            }
        }

        /// <summary>
        /// Removes only rows with no status, that is, queued but not submitted; rows that already
        /// have a task stay.
        /// </summary>
        private void llb_clear_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            for (int i = dgv_PatchStatus.Rows.Count - 1; i >= 0; i--)
            {
                if (dgv_PatchStatus.Rows[i].Cells["curStatuInfo"].Value == null
                    || string.IsNullOrEmpty(dgv_PatchStatus.Rows[i].Cells["curStatuInfo"].Value.ToString()))
                    dgv_PatchStatus.Rows.RemoveAt(i);
            }
        }

        /// <summary>
        /// Collects the rows with an empty status. The shop id cell is parsed as an int for
        /// ShopInfo. AddPatchTask returns 1 on success, and any other code is shown. After success,
        /// LoadData merges the new statuses by shop id without clearing the grid.
        /// </summary>
        private void btn_start_Click(object sender, EventArgs e)
        {
            List<ShopInfo> list = new List<ShopInfo>();
            for (int i = 0; i < dgv_PatchStatus.Rows.Count; i++)
            {
                DataGridViewRow row = dgv_PatchStatus.Rows[i];
                if (row.Cells["curStatuInfo"].Value == null
                    || string.IsNullOrEmpty(row.Cells["curStatuInfo"].Value.ToString()))
                {
                    int shopId = Convert.ToInt32(row.Cells["shopId"].Value);
                    string shopName = row.Cells["shopName"].Value.ToString();
                    list.Add(new ShopInfo() { ShopID = shopId, ShopName = shopName });
                }
            }
            if (list.Count > 0)
            {
                int addResult = Sys_PatchStatusOper.AddPatchTask(cur_patch_no, cur_implement_time, list);
                if (addResult == 1)
                {
                    MessageBox.Show("添加任务成功");
                    LoadData();
                    return;
                }
                else
                {
                    MessageBox.Show(string.Format("加入失败，错误码：{0},详情请查看更目录异常日志",addResult));
                    return;
                }
            }
            else
            {
                MessageBox.Show("请将没有启动任务的门店添加到任务中");
                return;
            }
        }

        /// <summary>
        /// Unlike the load path, this clears the grid first, so rows queued but not submitted are
        /// dropped.
        /// </summary>
        public void RefreshData()
        {
            dgv_PatchStatus.Rows.Clear();
            LoadData();
        }

        /// <summary>
        /// Sets every item to the box's new state, so unchecking it also unchecks all items.
        /// </summary>
        private void cb_CheckAll_CheckedChanged(object sender, EventArgs e)
        {
            for (int i = 0; i < clb_shop.Items.Count; i++)
            {
                clb_shop.SetItemChecked(i, cb_CheckAll.Checked);
            }
        }

        /// <summary>
        /// Flips each item whichever way the box changes, so each click inverts the current
        /// selection.
        /// </summary>
        private void cb_ReverseCheck_CheckedChanged(object sender, EventArgs e)
        {
            for (int i = 0; i < clb_shop.Items.Count; i++)
            {
                clb_shop.SetItemChecked(i, !clb_shop.GetItemChecked(i));
            }
        }

        public void Stop()
        {
            isStart = false;
            waitEvent.Set();
        }

        /// <summary>
        /// Draws the 1-based row number centered in the row header; RowIndex 0 shows "1".
        /// </summary>
        private void dgv_PatchStatus_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        { 
            DataGridView dgv = sender as DataGridView;
            string rowIndex=(e.RowIndex+1).ToString();
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;
            Rectangle verRect = new Rectangle(e.RowBounds.Left, e.RowBounds.Top, dgv.RowHeadersWidth, e.RowBounds.Height);
            e.Graphics.DrawString(rowIndex, this.Font, SystemBrushes.ControlText, verRect, sf);
        }

        /// <summary>
        /// Header cells report index -1 and are ignored. A data cell opens a modal detail view for
        /// that row's shop and patch.
        /// </summary>
        private void dgv_PatchStatus_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex >= 0 && e.RowIndex >= 0)
            {
                int shopId = Convert.ToInt32(dgv_PatchStatus.Rows[e.RowIndex].Cells["ShopId"].Value);
                string shopName=dgv_PatchStatus.Rows[e.RowIndex].Cells["ShopName"].Value.ToString();
                string patchNo = dgv_PatchStatus.Rows[e.RowIndex].Cells["patchNo"].Value.ToString();
                FrmShopCurPatchInfo fspi = new FrmShopCurPatchInfo(shopId, shopName, patchNo);
                fspi.ShowDialog();
            }
        }
    }
}
