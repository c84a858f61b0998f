/*
 * Shows the patch log rows for one shop and patch number in a read-only grid. The three-argument
 * constructor stores the shop ID, name and patch number and hooks the Load event, so LoadData runs
 * when the form first loads. The parameterless constructor hooks nothing. LoadData queries
 * Sys_PatchLogOper on a background task, then copies each returned row into the grid through
 * Invoke.
 */
using IxbeNo.DE.Update.BLL;
using System;
using System.Data;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace IxbeNo.DE.Update.ServerManage
{
    public partial class FrmShopCurPatchInfo : Form
    {
        public FrmShopCurPatchInfo()
        {
            InitializeComponent();
        }
        /// <summary>
        /// These are the query filter set by the three-argument constructor; they stay 0 and empty
        /// when the parameterless constructor is used.
        /// </summary>
        int curShopId = 0;
        string curShopName = string.Empty;
        string curPatchNo = string.Empty;
        /// <summary>
        /// 带参数构造函数
        /// </summary>
        /// <param name="shopId">门店ID</param>
        /// <param name="shopName">门店名称</param>
        /// <param name="patchNo">补丁号</param>
        public FrmShopCurPatchInfo(int shopId,string shopName,string patchNo)
        {
            InitializeComponent();
            this.curShopId = shopId;
            this.curShopName = shopName;
            this.curPatchNo = patchNo;
            this.Load += FrmShopCurPatchInfo_Load;
        }
        private void FrmShopCurPatchInfo_Load(object sender, EventArgs e)
        {
            LoadData();
        }
        /// <summary>
        /// 加载数据
        /// </summary>
        public void LoadData()
        {
            // The query runs on a thread-pool task so the form stays responsive. The out DataSet
            // and the result code are packed into one Tuple, since the task returns a single
            // value.
            Task<Tuple<int, DataSet>> taskShopInfo = new Task<Tuple<int, DataSet>>(() =>
            {
                DataSet ds = null;
                int result = Sys_PatchLogOper.SelectPatchLog(curShopId, curPatchNo, out ds);
                return new Tuple<int, DataSet>(result, ds);
            });
            taskShopInfo.Start();
            taskShopInfo.ContinueWith(p =>
            {
                int success = p.Result.Item1;
                DataSet ds = p.Result.Item2;
                // A result of -1 shows an error box and 1 fills the grid from the first table; any
                // other code leaves the grid unchanged.
                if (success == -1)
                    MessageBox.Show("获取异常");
                else if (success == 1)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        string shopId = dr["shopId"].ToString();
                        string shopName = dr["shopName"].ToString();
                        string statusInfo = dr["log_text"].ToString();
                        string patchNo = dr["patch_no"].ToString();
                        string curStatuTime = dr["log_time"].ToString();
                        // The continuation runs off the UI thread, so each row is added through
                        // Invoke. The cell values are read into per-row locals first, so each
                        // closure keeps its own strings.
                        Invoke(new Action(() =>
                        {
                            int newRowIndex = this.dgv_PatchStatus.Rows.Add();
                            var newRow = this.dgv_PatchStatus.Rows[newRowIndex];
                            newRow.Cells["shopId"].Value = shopId;
                            newRow.Cells["shopName"].Value = shopName;
                            newRow.Cells["patchNo"].Value = patchNo;
                            newRow.Cells["curstatuInfo"].Value = statusInfo;
                            newRow.Cells["curStatuTime"].Value = curStatuTime;
                        }));
                    }
                }
            });
        }
    }
}
