/*
 * Runs the reconciliation dialog opened from one of three report forms. Once the user confirms, it
 * compares third-party payment or takeout platform records against POS receipt records for each
 * organization and shop day, then bulk-inserts the results as reconciliation header and entry
 * rows. OnInitialize reads the row list and date range from the open parameters. AfterBindData
 * asks for confirmation and hands the list to GetThirdBills or GetTakeOutBills, which group the
 * rows by organization and start background threads running RecBillIng or RecTakeOutBillIng. Each
 * worker claims an organization in a static set, builds DataTables through CreateBillTable,
 * CreateBillItemTable and the detail builders, skips saving when matching headers already exist,
 * and releases the claim. Every finished organization adds its row count through SetRecNum, and
 * OnQueryProgressValue turns that count into the percentage that BeforeClosed waits on.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using System;
using System.ComponentModel;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;


namespace IxbeNo.DE.Dining.Report.PlugIn
{
    /// <summary>
    /// Dialog plug-in that owns one reconciliation run. Its instance fields are written by the
    /// worker threads it starts. The static sets and locks are shared with every other instance in
    /// the same process.
    /// </summary>
    [Description("对账弹出框动态表单插件")]
    public class BillReconciliating : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// 交易支付对账数据
        /// </summary>
        List<ThirdReconciliateInfo> tirdReconciliateInfoList;
        /// <summary>
        /// 外卖账单交易
        /// </summary>
        List<TakeOutRecInfo> takeOutRecInfoList;

        /// <summary>
        /// 判重交易支付对账数据
        /// </summary>
        private static HashSet<int> thirdObjDic = new HashSet<int>();
        /// <summary>
        /// Lock taken by ExistsCahce and RemoveCache when changing thirdObjDic. That set is static,
        /// so an organization claimed by one dialog's trade-payment run is skipped by any other
        /// dialog in the process until it is released.
        /// </summary>
        private static object thirdDicObj = new object();
        /// <summary>
        /// 判重外卖订单交易对账数据
        /// </summary>
        private static HashSet<int> takeOutOrderRecDic = new HashSet<int>();
        /// <summary>
        /// Lock for takeOutOrderRecDic, the claim set used by the takeout order branch of
        /// RecTakeOutBillIng.
        /// </summary>
        private static object takeOutOrderDicObj = new object();
        /// <summary>
        /// 判重外卖账单交易对账数据
        /// </summary>
        private static HashSet<int> takeOutRecDic = new HashSet<int>();
        /// <summary>
        /// Lock for takeOutRecDic, the claim set used by the takeout bill branch of
        /// RecTakeOutBillIng. Bill runs and order runs claim organizations in separate sets, so the
        /// same organization can be in both at once.
        /// </summary>
        private static object takeOutRecDicObj = new object();

        /// <summary>
        /// 多线程对账数据获取开始日期
        /// </summary>
        DateTime beginDate;
        /// <summary>
        /// 多线程对账数据获取结束日期
        /// </summary>
        DateTime endDate;
        /// <summary>
        /// 父窗口
        /// </summary>
        string parentFormId;
        /// <summary>
        /// 若继续对账，则不许关闭页面
        /// </summary>
        bool isReconciliate;
        /// <summary>
        /// 进度条
        /// </summary>
        private ProgressBar _progressBar;
        /// <summary>
        /// 进度条进度值
        /// </summary>
        private int _progressValue;
        /// <summary>
        /// 需要对账的单据数
        /// </summary>
        private int _needRecBillNum;
        /// <summary>
        /// 已经对账的单据数
        /// </summary>
        private int _hasRecBillNum;

        /// <summary>
        /// 单据锁，也是操作_hasRecBillNum锁
        /// </summary>
        private static object dicNum = new object();
        /// <summary>
        /// 交易支付对账，主表锁
        /// </summary>
        private static object dicMainSequence = new object();
        /// <summary>
        /// Lock around entry-id allocation for the trade-payment entry table in SetDetailTable. It
        /// is kept apart from dicMainSequence, which covers header ids.
        /// </summary>
        private static object dicDetailSequence = new object();
        /// <summary>
        /// 资金流水账对账
        /// </summary>
        private static object dicTakeMainSequence = new object();
        /// <summary>
        /// Lock around entry-id allocation in SetTakeDetailTable. It is shared by both takeout
        /// entry tables, just as dicTakeMainSequence is shared by both takeout header tables.
        /// </summary>
        private static object dicTakeDetailSequence = new object();
        //对账，是否开启外卖按0在匹配
        private bool takeawayparame = false;
        //是否按0判定

        private bool ftakeawayposzero = false;

        //对账，异常情况展示，1在平台未发现记录2发现记录，但是金额不一致

        /// <summary>
        /// 作用：线程是否报错的标记
        /// </summary>
        private bool threadError = true;
        /// <summary>
        /// Reads the caller's form id, the row list and the date range from the open parameters.
        /// The list's count becomes _needRecBillNum, the denominator of the progress percentage. It
        /// equals the sum of the per-organization counts that the workers later add through
        /// SetRecNum.
        /// </summary>
        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
            // The parent form id selects which list parameter is read here and, in AfterBindData,
            // which reconciliation path runs.
            this.parentFormId = this.View.OpenParameter.GetCustomParameter("ParentFormId").ToString();
            switch (this.parentFormId)
            {
                case "JALMEREN_ThirdReconciliateRpt":
                    this.tirdReconciliateInfoList = this.View.OpenParameter.GetCustomParameter("ThirdReconciliateInfoList") as List<ThirdReconciliateInfo>;
                    this._needRecBillNum = this.tirdReconciliateInfoList.Count();
                    break;
                // The takeout bill and takeout order reports share one list parameter and one list
                // field. formId later picks the branch inside RecTakeOutBillIng.
                case "JALMEREN_TakeOutReconciliateRpt":
                case "JALMEREN_TakeOutOrderRecRpt":
                    this.takeOutRecInfoList = this.View.OpenParameter.GetCustomParameter("TakeOutRecInfoList") as List<TakeOutRecInfo>;
                    this._needRecBillNum = this.takeOutRecInfoList.Count();
                    break;
                // An unknown caller closes the dialog; no list is loaded and nothing is
                // reconciled.
                default:
                    this.View.Close();
                    break;
            }
            // The date range is passed unchanged to every detail query made by the worker threads.
            this.beginDate = Convert.ToDateTime(this.View.OpenParameter.GetCustomParameter("BeginDate"));
            this.endDate = Convert.ToDateTime(this.View.OpenParameter.GetCustomParameter("EndDate"));
            // The progress bar and its labels stay hidden until the user confirms the run.
            this.SetControlVisible(false);
            this.View.GetControl("FLabelErrorResult").SetCustomPropertyValue("visible", false);
        }
        /// <summary>
        /// 作用：查询并刷新对账进度
        /// </summary>
        /// <param name="e"></param>
        public override void OnQueryProgressValue(QueryProgressValueEventArgs e)
        {
            // Integer percentage of reconciled rows. With 37 of 120 rows done, 37 * 100 / 120
            // gives 30. It reaches exactly 100 only when every organization group has reported its
            // full row count, which is also what BeforeClosed waits for.
            this._progressValue = this._hasRecBillNum * 100 / this._needRecBillNum;
            if (this._progressValue == 100)
            {
                this.View.GetControl<global::Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel.Control>("FLabelResult").Text = "对账完成，请关闭此页面查询结果！";
                // threadError starts true and is set false in a worker's catch block, so the error
                // label appears only after at least one organization failed.
                if (!this.threadError)
                {
                    this.View.GetControl<global::Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel.Control>("FLabelErrorResult").Text = "对账多线程出错，请联系管理员查看后台日志！";
                    this.View.GetControl("FLabelErrorResult").SetCustomPropertyValue("visible", true);
                }
            }
            // The label, the caption and the bar value all show the same percentage.
            this.View.GetControl<global::Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel.Control>("FLabelProgress").Text = $"当前进度：{ this._progressValue }%";
            e.Caption = $"{ this._progressValue }%";
            e.Value = this._progressValue;
        }
        /// <summary>
        /// For each known caller, shows the row count and waits for a Yes before starting. The
        /// takeout callers first load the takeout flags, so they are set before any worker thread
        /// reads them. Answering No closes the dialog with isReconciliate still false.
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            switch (this.parentFormId)
            {
                case "JALMEREN_ThirdReconciliateRpt":
                    // The callback runs only after the user answers, so nothing is reconciled
                    // while the prompt is open.
                    this.View.ShowMessage(string.Format("当前对账数据有{0}条，是否确认对账？", this.tirdReconciliateInfoList.Count()), MessageBoxOptions.YesNo, (msgResult) =>
                    {
                        if (msgResult == MessageBoxResult.Yes)
                        {
                            // Set before any thread starts, so BeforeClosed refuses to close the
                            // dialog while the run is in progress.
                            this.isReconciliate = true;
                            this.SetControlVisible(true);
                            this._progressBar = this.View.GetControl<ProgressBar>("FRecProgressBar");
                            this.View.GetControl<global::Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel.Control>("FLabelResult").Text = "正在对账，请稍后...";
                            // Starting the bar makes the form poll OnQueryProgressValue for the
                            // percentage.
                            this._progressBar.Start(1);
                            // Returns as soon as the worker threads are started; the dialog keeps
                            // polling progress while they run.
                            this.GetThirdBills(this.tirdReconciliateInfoList, beginDate, endDate);
                        }
                        else
                        {
                            this.View.Close();
                        }
                    });
                    break;
                case "JALMEREN_TakeOutReconciliateRpt":
                    // Loads takeawayparame and ftakeawayposzero from the parameter table before
                    // the prompt. The trade-payment path does not use these flags.
                    this.GetTakeAwaySetData();
                    this.View.ShowMessage(string.Format("当前对账数据有{0}条，是否确认对账？", this.takeOutRecInfoList.Count()), MessageBoxOptions.YesNo, (msgResult) =>
                    {
                        if (msgResult == MessageBoxResult.Yes)
                        {
                            this.isReconciliate = true;
                            this.SetControlVisible(true);
                            this._progressBar = this.View.GetControl<ProgressBar>("FRecProgressBar");
                            this.View.GetControl<global::Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel.Control>("FLabelResult").Text = "正在对账，请稍后...";
                            this._progressBar.Start(1);
                            // formId is passed through so the workers choose between the takeout
                            // bill and takeout order branches.
                            this.GetTakeOutBills(this.takeOutRecInfoList, beginDate, endDate,this.parentFormId);
                        }
                        else
                        {
                            this.View.Close();
                        }
                    });
                    break;
                // Takeout order reconciliation goes through the same entry point as takeout bills;
                // only the form id differs.
                case "JALMEREN_TakeOutOrderRecRpt":
                    this.GetTakeAwaySetData();
                    this.View.ShowMessage(string.Format("当前对账数据有{0}条，是否确认对账？", this.takeOutRecInfoList.Count()), MessageBoxOptions.YesNo, (msgResult) =>
                    {
                        if (msgResult == MessageBoxResult.Yes)
                        {
                            this.isReconciliate = true;
                            this.SetControlVisible(true);
                            this._progressBar = this.View.GetControl<ProgressBar>("FRecProgressBar");
                            this.View.GetControl<global::Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel.Control>("FLabelResult").Text = "正在对账，请稍后...";
                            this._progressBar.Start(1);
                            this.GetTakeOutBills(this.takeOutRecInfoList, beginDate, endDate, this.parentFormId);
                        }
                        else
                        {
                            this.View.Close();
                        }
                    });
                    break;
                default:
                    this.View.Close();
                    break;
            }
        }
        /// <summary>
        /// 作用：窗体关闭前，控制用户主动关闭页面,closedStatus窗体关闭等状态
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeClosed(BeforeClosedEventArgs e)
        {
            // Once a run has started, the dialog can close only at 100 percent. A dialog whose
            // prompt was answered No has isReconciliate false and closes freely.
            if ((bool)(this.isReconciliate) && this._progressValue != 100)
            {
                this.View.ShowMessage("正在对账，不能关闭当前页面！");
                e.Cancel = true;
                return;
            }
            // The parent window receives whether a reconciliation was started in this dialog.
            this.View.ReturnToParentWindow(new { isReconciliate = this.isReconciliate });    //返回参数到父窗口
            base.BeforeClosed(e);

        }
        /// <summary>
        /// 作用：记录已经对账的单据数
        /// </summary>
        /// <param name="addNum"></param>
        private void SetRecNum(int addNum)
        {
            // Several worker threads add their group counts concurrently, so each increment is
            // made under the shared lock.
            lock (dicNum)
            {
                this._hasRecBillNum += addNum;
            }
        }
        /// <summary>
        /// 作用：设置控件的可见性
        /// </summary>
        /// <param name="visible"></param>
        private void SetControlVisible(bool visible)
        {
            // The three progress controls are shown or hidden together; the error label is handled
            // separately.
            this.View.GetControl("FRecProgressBar").SetCustomPropertyValue("visible", visible);
            this.View.GetControl("FLabelProgress").SetCustomPropertyValue("visible", visible);
            this.View.GetControl("FLabelResult").SetCustomPropertyValue("visible", visible);
        }
        /// <summary>
        /// 作用：批量插入，保存数据
        /// </summary>
        /// <param name="dts"></param>
        private void SaveData(params DataTable[] dts)
        {
            // Tables are inserted in the order passed, so callers pass the header table before the
            // entry table.
            foreach (DataTable item in dts)
            {
                // A table with more than 5000 rows is written in chunks of 5000 through a
                // schema-only clone. For 12,345 rows, inserts happen after rows 5000 and 10000,
                // and the last 2,345 rows go when the final index is reached.
                if (item.Rows.Count > 5000)
                {
                    DataTable newItem = item.Clone();
                    for (int i = 0; i < item.Rows.Count; i++)
                    {
                        DataRow newRow = newItem.NewRow();
                        // 复制旧table的行
                        newRow.ItemArray = item.Rows[i].ItemArray;
                        newItem.Rows.Add(newRow);
                        // When the row count is an exact multiple of 5000, this branch flushes the
                        // last chunk and the else-if is not reached, so no empty insert is made.
                        if (newItem.Rows.Count == 5000)
                        {
                            DBUtils.BulkInserts(base.Context, newItem);
                            // The clone is cleared after every flush and refilled for the next
                            // chunk.
                            newItem.Rows.Clear();
                        }
                        else if (i == (item.Rows.Count - 1))
                        {
                            DBUtils.BulkInserts(base.Context, newItem);
                            newItem.Rows.Clear();
                        }
                    }

                }
                else
                {
                    // A table with 5000 rows or fewer goes in a single bulk insert.
                    DBUtils.BulkInserts(base.Context, item);
                }
            }
        }
        /// <summary>
        /// 作用：新建单据头数据表
        /// </summary>
        /// <returns></returns>
        private DataTable CreateBillTable(string tableName)
        {
            // The table name is the only destination that SaveData's bulk insert receives, so
            // callers pass the database table name here.
            DataTable billTable = new DataTable(tableName);
            DataColumn dcId = new DataColumn("FID", typeof(long));
            DataColumn dcFormId = new DataColumn("FFormId", typeof(string));
            DataColumn dcBillNo = new DataColumn("FBILLNO", typeof(string));
            DataColumn dcOrgId = new DataColumn("FORGID", typeof(int));
            DataColumn dcBillStatus = new DataColumn("FBILLSTATUS", typeof(char));
            DataColumn dcCreatorId = new DataColumn("FCREATORID", typeof(int));
            DataColumn dcCreateDate = new DataColumn("FCREATEDATE", typeof(DateTime));
            DataColumn dcModifierId = new DataColumn("FMODIFIERID", typeof(int));
            DataColumn dcModifyDate = new DataColumn("FMODIFYDATE", typeof(DateTime));
            DataColumn dcApproverId = new DataColumn("FAPPROVERID", typeof(int));
            DataColumn dcApproveDate = new DataColumn("FAPPROVEDATE", typeof(DateTime));
            DataColumn dcShopDate = new DataColumn("FSHOPDATE", typeof(DateTime));
            DataColumn dcReconciliateDate = new DataColumn("FRECONCILIATEDATE", typeof(DateTime));
            DataColumn dcReconciliateId = new DataColumn("FRECONCILIATEID", typeof(int));
            DataColumn dcBookedAmt = new DataColumn("FBOOKEDAMT", typeof(decimal));
            DataColumn dcAutoAmtSum = new DataColumn("FAUTOAMTSUM", typeof(decimal));
            DataColumn dcDifferStatus = new DataColumn("FDIFFERSTATUS", typeof(string));

            // The trade-payment header stores the settlement type. Any other name gets the takeout
            // channel column instead, which RecTakeOutBillIng fills from FTAKEOUTCHANNEL.
            if (tableName == "T_TALNOVEL_ThirdRetRecord")
            {
                DataColumn dcSettleType = new DataColumn("FSETTLETYPE", typeof(int));
                billTable.Columns.Add(dcSettleType);
            }
            else
            {
                DataColumn dcTakeoutChannel = new DataColumn("FTAKEOUTCHANNEL", typeof(string));
                billTable.Columns.Add(dcTakeoutChannel);
            }

            billTable.Columns.Add(dcId);
            billTable.Columns.Add(dcFormId);
            billTable.Columns.Add(dcBillNo);
            billTable.Columns.Add(dcOrgId);
            billTable.Columns.Add(dcBillStatus);
            billTable.Columns.Add(dcCreatorId);
            billTable.Columns.Add(dcCreateDate);
            billTable.Columns.Add(dcModifierId);
            billTable.Columns.Add(dcModifyDate);
            billTable.Columns.Add(dcApproverId);
            billTable.Columns.Add(dcApproveDate);
            billTable.Columns.Add(dcShopDate);
            billTable.Columns.Add(dcReconciliateDate);
            billTable.Columns.Add(dcReconciliateId);
            billTable.Columns.Add(dcBookedAmt);
            billTable.Columns.Add(dcAutoAmtSum);
            billTable.Columns.Add(dcDifferStatus);
            return billTable;
        }
        /// <summary>
        /// 作用：新建单据体数据表
        /// </summary>
        /// <returns></returns>
        private DataTable CreateBillItemTable(string tableName)
        {
            // Entry table used by both paths: shared POS and amount columns, plus one
            // side-specific set for the compared platform's bill number, time and amount.
            DataTable billItemTable = new DataTable(tableName);
            DataColumn dcEntryId = new DataColumn("FEntryID", typeof(long));
            DataColumn dcId = new DataColumn("FID", typeof(long));
            DataColumn dcSettleListNo = new DataColumn("FSETTLELISTNO", typeof(string)); //流水编码
            DataColumn dcPosBillNo = new DataColumn("FPOSBILLNO", typeof(string));
            DataColumn dcPosDateTime = new DataColumn("FPOSDATETIME", typeof(DateTime));
            DataColumn dcPosAmt = new DataColumn("FPOSAMT", typeof(decimal));
            DataColumn dcAutoAmt = new DataColumn("FAUTOAMT", typeof(decimal));
            DataColumn dcSureAmt = new DataColumn("FSUREAMT", typeof(decimal));
            DataColumn dcSeq = new DataColumn("FSeq", typeof(int));
            DataColumn dcEntityDifferStatus = new DataColumn("FENTITYDIFFERSTATUS", typeof(string));
            DataColumn dcDifferExplain = new DataColumn("FDIFFEREXPLAIN", typeof(string));
            // Only the trade-payment entry table gets the third-party columns that SetDetailTable
            // fills. Every other name gets the takeout columns that SetTakeDetailTable fills.
            if (tableName == "T_TALNOVEL_ThirdRetRecordEntity")
            {
                DataColumn dcthirdBillNo = new DataColumn("FTHIRDBILLNO", typeof(string));
                DataColumn dcthirdDateTime = new DataColumn("FTHIRDDATETIME", typeof(DateTime));
                DataColumn dcthidAmt = new DataColumn("FTHIRDAMT", typeof(decimal));
                billItemTable.Columns.Add(dcthirdBillNo);
                billItemTable.Columns.Add(dcthirdDateTime);
                billItemTable.Columns.Add(dcthidAmt);
            }
            else
            {
                DataColumn dctakeoutBillNo = new DataColumn("FTAKEBILLNO", typeof(string));
                DataColumn dctakeoutDateTime = new DataColumn("FTAKEDATETIME", typeof(DateTime));
                DataColumn dctakeoutAmt = new DataColumn("FTAKEOUTAMT", typeof(decimal));
                billItemTable.Columns.Add(dctakeoutBillNo);
                billItemTable.Columns.Add(dctakeoutDateTime);
                billItemTable.Columns.Add(dctakeoutAmt);
            }

            billItemTable.Columns.Add(dcEntryId);
            billItemTable.Columns.Add(dcId);
            billItemTable.Columns.Add(dcSettleListNo);
            billItemTable.Columns.Add(dcPosBillNo);
            billItemTable.Columns.Add(dcPosDateTime);
            billItemTable.Columns.Add(dcPosAmt);
            billItemTable.Columns.Add(dcAutoAmt);
            billItemTable.Columns.Add(dcSureAmt);
            billItemTable.Columns.Add(dcSeq);
            billItemTable.Columns.Add(dcEntityDifferStatus);
            billItemTable.Columns.Add(dcDifferExplain);

            return billItemTable;
        }

        /// <summary>
        /// 目的：记录公司Id是否存在已经对账的项目，存在则不进行此次对账
        /// </summary>
        /// <param name="outBillNoDic"></param>
        /// <param name="orgid"></param>
        /// <returns></returns>
        private bool ExistsCahce(HashSet<int> outBillNoDic, int orgid, object dicObj)
        {
            // Returns false only to the caller that added orgid; that caller then owns the
            // organization until RemoveCache. A caller that finds the id already present gets true
            // and skips the organization.
            if (!outBillNoDic.Contains(orgid))
            {
                lock (dicObj)
                {
                    // Second check under the lock. Of two threads that both passed the outer
                    // check, the second finds the id here and falls through to return true.
                    if (!outBillNoDic.Contains(orgid))
                    {
                        outBillNoDic.Add(orgid);
                        return false;
                    }
                }
            }
            // Reached when the id was present either before the lock or inside it.
            return true;
        }
        /// <summary>
        /// 目的：处理异常的公司id移除去，这样下次还能再次对账，否则lock里需要try cath
        /// </summary>
        /// <param name="outBillNoDic"></param>
        /// <param name="orgid"></param>
        private void RemoveCache(HashSet<int> outBillNoDic, int orgid, object dicObj)
        {
            // Removal mirrors ExistsCahce's check, lock, check. An id that is not in the set is
            // left alone.
            if (outBillNoDic.Contains(orgid))
            {
                lock (dicObj)
                {
                    if (outBillNoDic.Contains(orgid))
                    {
                        outBillNoDic.Remove(orgid);
                    }
                }
            }
        }
        /// <summary>
        /// 交易对账
        /// </summary>
        private void GetThirdBills(List<ThirdReconciliateInfo> tirdReconciliateInfoList, DateTime beginDate, DateTime endDate)
        {
            // One group per organization; each group's rows are handled together by a single
            // worker.
            List<IGrouping<int, ThirdReconciliateInfo>> queryResult = tirdReconciliateInfoList.GroupBy(a => a.FORGID).ToList();
            // Fewer than ten organizations run on one background thread.
            if (queryResult.Count() < 10)
            {
                new Thread(() =>
                {
                    this.RecBillIng(beginDate, endDate, queryResult);
                }).Start();
                return;
            }
            // Ten buckets of n / 10 groups each, with the last bucket also taking the remainder.
            // With 23 groups, buckets 0-8 take two each (indices 0-17) and bucket 9 takes indices
            // 18-22, so every group lands in exactly one bucket.
            int hasNum = queryResult.Count() / 10;//每个桶装载的数量都是平均数 
            for (int i = 0; i < 10; i++)
            {
                // Declared inside the loop so each thread's lambda captures its own list rather
                // than one shared variable.
                List<IGrouping<int, ThirdReconciliateInfo>> inbillno = new List<IGrouping<int, ThirdReconciliateInfo>>();
                if (i < 9)
                {
                    for (int a = i * hasNum; a < (i + 1) * hasNum; a++)
                    {
                        inbillno.Add(queryResult[a]);
                    }
                }
                else
                {
                    for (int a = i * hasNum; a < queryResult.Count(); a++)
                    {
                        inbillno.Add(queryResult[a]);
                    }
                }
                // The threads are started and not joined; their completion is seen only through
                // the progress count.
                new Thread(() =>
                {
                    this.RecBillIng(beginDate, endDate, inbillno);
                }).Start();
            }
        }
        /// <summary>
        /// 交易对账进行数据比对
        /// </summary>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <param name="queryResult"></param>
        private void RecBillIng(DateTime beginDate, DateTime endDate, List<IGrouping<int, ThirdReconciliateInfo>> queryResult)
        {
            #region 交易对账处理并保存对账数据

            // Organizations are processed independently. An exception is caught per organization,
            // so the remaining groups in this bucket still run.
            foreach (IGrouping<int, ThirdReconciliateInfo> item in queryResult)
            {
                try
                {
                    // Skips an organization that another run in the process has claimed. Its rows
                    // are still counted so the progress can reach 100.
                    if (ExistsCahce(thirdObjDic, item.Key, thirdDicObj))
                    {
                        //当前多线程已经有此组织的数据对账，此处，直接跳出循环
                        Logger.Error("交易支付对账并发组织缓存:", $"用户名{base.Context.UserName}，组织{item.Key}");
                        this.SetRecNum(item.Count());
                        continue;
                    }
                    //获取交易支付明细
                    var fthirdReconciliateSet = ThirdReconciliateServiceHelper.GetReconciliateDetail(base.Context, beginDate, endDate, item.Key);//三方
                    //获取Pos收款单明细
                    var fpayBillDetailDy = ThirdReconciliateServiceHelper.GetPosBilLDetail(base.Context, beginDate, endDate, item.Key);// POS
                    // Without third-party detail the organization is skipped, released and
                    // counted. An empty POS set does not stop it; all third-party groups then end
                    // up unmatched.
                    if (fthirdReconciliateSet == null || fthirdReconciliateSet.Count == 0)
                    {
                        Logger.Error("交易对账出错！", $"请核对组织{item.Key}的明细数据");
                        this.RemoveCache(thirdObjDic, item.Key, thirdDicObj);//直接把判重信息出去，多线程要判重，也能对账之间的独立性
                        this.SetRecNum(item.Count());
                        continue;
                    }

                    // Fresh header and entry tables per organization, so one SaveData call writes
                    // exactly this organization's records.
                    var reconciliateTable = CreateBillTable("T_TALNOVEL_ThirdRetRecord");
                    var reconciliateItemTable = this.CreateBillItemTable("T_TALNOVEL_ThirdRetRecordEntity");
                    IDBService service = ServiceFactory.GetService<Kingdee.BOS.Contracts.IDBService>(base.Context);
                    //获取主键ID
                    List<long> billIds;
                    // One header id per input row of this organization is reserved in a single
                    // sequence call. The lock serializes these calls across threads.
                    lock (dicMainSequence)
                    {
                        billIds = service.GetSequenceInt64(base.Context, "T_TALNOVEL_ThirdRetRecord", item.Count()).ToList();
                    }
                    // All rows of this organization share one timestamp and one user for creation,
                    // reconciliation and, when consistent, approval.
                    var thisDate = TimeServiceHelper.GetUserDateTime(base.Context);
                    long userId = base.Context.UserId;
                    // index ties each input row to billIds[index]. SetDetailTable uses the same
                    // index for the entries' FID, so it must be called before index is advanced.
                    int index = 0;
                    // Each input row becomes one header. Both detail sets are narrowed to the
                    // row's shop day and settlement type: third-party rows by FDATE and
                    // FPaymentMethod, POS rows by SHOPDAY and jsfsfid.
                    foreach (var shopVo in item)
                    {
                        //获得结算点的汇总信息
                        var ftotalSetItems = fthirdReconciliateSet.Where(row => Convert.ToDateTime(row["FDATE"]) == Convert.ToDateTime(shopVo.FSHOPDATE) && Convert.ToInt32(row["FPaymentMethod"]) == shopVo.FSETTLETYPE).ToList();
                        var ftotalChargeBillItems = fpayBillDetailDy.Where(row => Convert.ToDateTime(row["SHOPDAY"]) == Convert.ToDateTime(shopVo.FSHOPDATE) && Convert.ToInt32(row["jsfsfid"]) == shopVo.FSETTLETYPE).ToList();

                        // Counts inconsistent entries for this row; SetRecDetail increments it
                        // through ref. Zero means the header is marked consistent and approved.
                        int fdifferstatus = 0;
                        // A new set per input row: it records which POS groups were matched within
                        // this row only.
                        HashSet<string> posEntryIdList = new HashSet<string>();//判重posVolList集合，避免重复读取
                        var entryInfoList = SetRecDetail(ftotalSetItems, ftotalChargeBillItems, ref fdifferstatus, posEntryIdList);
                        this.SetDetailTable(reconciliateItemTable, service, billIds, index, entryInfoList);

                        //行数据
                        var reconciliateRow = reconciliateTable.NewRow();
                        reconciliateRow["FID"] = billIds[index];
                        reconciliateRow["FFormId"] = "JALMEREN_ThirdReconciliateRecord";
                        // The bill number is built from the header id; see GetBillNO.
                        reconciliateRow["FBILLNO"] = GetBillNO(billIds[index]);
                        reconciliateRow["FORGID"] = shopVo.FORGID;
                        reconciliateRow["FCREATORID"] = userId;
                        reconciliateRow["FCREATEDATE"] = thisDate;
                        reconciliateRow["FSHOPDATE"] = Convert.ToDateTime(shopVo.FSHOPDATE);
                        reconciliateRow["FRECONCILIATEDATE"] = thisDate;
                        reconciliateRow["FSETTLETYPE"] = shopVo.FSETTLETYPE;
                        reconciliateRow["FRECONCILIATEID"] = userId;
                        // Header totals come from the entries. Entries with FSUREAMT 100, 50 and
                        // 30 and FAUTOAMT 100, 0 and 30 give FBOOKEDAMT 180 and FAUTOAMTSUM 130.
                        reconciliateRow["FBOOKEDAMT"] = entryInfoList.Sum(a => a.FSUREAMT);
                        reconciliateRow["FAUTOAMTSUM"] = entryInfoList.Sum(a => a.FAUTOAMT);
                        // Any inconsistent entry gives the header status '1' and bill status 'A',
                        // with modifier and approver 0. A fully consistent row gets '2' and 'C',
                        // with the current user and time as modifier and approver.
                        reconciliateRow["FDIFFERSTATUS"] = fdifferstatus == 0 ? "2" : "1";//不一致就是1，否则2
                        reconciliateRow["FBILLSTATUS"] = fdifferstatus == 0 ? "C" : "A";
                        if (fdifferstatus == 0)
                        {
                            reconciliateRow["FMODIFIERID"] = userId;
                            reconciliateRow["FMODIFYDATE"] = thisDate;
                            reconciliateRow["FAPPROVERID"] = userId;
                            reconciliateRow["FAPPROVEDATE"] = thisDate;

                        }
                        else
                        {

                            reconciliateRow["FMODIFIERID"] = 0;
                            reconciliateRow["FAPPROVERID"] = 0;
                        }
                        reconciliateTable.Rows.Add(reconciliateRow);
                        index++;

                    }

                    //【判重】
                    var billNoStrArr = item.Select(p => p.FSHOPDATE).ToArray();
                    // Counts existing header rows for this organization whose shop day is among
                    // this group's shop days. The list is passed as a table-valued parameter and
                    // split by fn_StrSplit.
                    string countsql = @" SELECT COUNT(*) AS cut FROM  T_TALNOVEL_ThirdRetRecord  T 
                                INNER JOIN TABLE(fn_StrSplit(@FID, ',', 3)) b ON t.FSHOPDATE=b.fid AND t.FORGID=@FORGID ";
                    var param = new Kingdee.BOS.SqlParam[]{
                        new Kingdee.BOS.SqlParam("@FID", KDDbType.udt_nvarchartable, billNoStrArr),
                        new Kingdee.BOS.SqlParam("@FORGID", KDDbType.Int32, item.Key)};
                    int billcount = DBUtils.ExecuteScalar<int>(base.Context, countsql, 0, param);
                    // If any such row exists, nothing built for this organization is saved, not
                    // even rows for shop days that had no earlier record. The claim is still
                    // released.
                    if (billcount > 0)
                    {
                        Logger.Error("交易支付对账判重:", $"用户名{base.Context.UserName}，组织{item.Key}");
                        this.RemoveCache(thirdObjDic, item.Key, thirdDicObj);
                    }
                    else
                    {
                        // The header and entry tables are written only here, after the duplicate
                        // check has passed.
                        this.SaveData(reconciliateTable, reconciliateItemTable);
                        this.RemoveCache(thirdObjDic, item.Key, thirdDicObj);
                    }

                    // Counted after saving, so an organization's rows count toward 100 only once
                    // its insert has returned.
                    this.SetRecNum(item.Count());
                    //当前组织对账完成后，进度条需要更新
                }
                catch (Exception em)
                {
                    // A failure is logged with its exception, counted, and flagged for the error
                    // label. The claim is then released so the organization can be reconciled
                    // again.
                    Logger.Error("交易支付对账", em.Message, em);
                    this.SetRecNum(item.Count());
                    this.threadError = false;
                    this.RemoveCache(thirdObjDic, item.Key, thirdDicObj);
                    continue;
                }

            }
            #endregion
        }
        /// <summary>
        /// 目的：新建对账单体数据
        /// </summary>
        /// <param name="billItemTable"></param>
        /// <param name="service"></param>
        /// <param name="billIds"></param>
        /// <param name="billIdSeq"></param>
        /// <param name="entryInfoList"></param>
        private void SetDetailTable(DataTable billItemTable, IDBService service, List<long> billIds, int billIdSeq, List<ThirdReconciliateEntryInfo> entryInfoList)
        {

            // Reserves one entry id per entry of this header in a single sequence call.
            List<long> detailIds;
            lock (dicDetailSequence)
            {
                detailIds = service.GetSequenceInt64(base.Context, "T_TALNOVEL_ThirdRetRecordEntity", entryInfoList.Count()).ToList();
            }
            int index = 0;
            foreach (ThirdReconciliateEntryInfo entryInfo in entryInfoList)
            {
                var detailRow = billItemTable.NewRow();
                // FID points each entry at its header, billIds[billIdSeq].
                detailRow["FEntryID"] = detailIds[index];
                detailRow["FID"] = billIds[billIdSeq];
                // Null text is stored as an empty string.
                detailRow["FSETTLELISTNO"] = string.IsNullOrEmpty(entryInfo.FSETTLELISTNO) ? "" : entryInfo.FSETTLELISTNO;
                detailRow["FTHIRDBILLNO"] = string.IsNullOrEmpty(entryInfo.FTHIRDBILLNO) ? "" : entryInfo.FTHIRDBILLNO;
                detailRow["FPOSBILLNO"] = string.IsNullOrEmpty(entryInfo.FPOSBILLNO) ? "" : entryInfo.FPOSBILLNO;
                // A time column is left unset when the entry has no time on that side, such as the
                // POS time of an unmatched third-party entry.
                if (!string.IsNullOrEmpty(entryInfo.FPOSDATETIME))
                {
                    detailRow["FPOSDATETIME"] = Convert.ToDateTime(entryInfo.FPOSDATETIME);
                }
                if (!string.IsNullOrEmpty(entryInfo.FTHIRDDATETIME))
                {
                    detailRow["FTHIRDDATETIME"] = Convert.ToDateTime(entryInfo.FTHIRDDATETIME);
                }
                detailRow["FTHIRDAMT"] = entryInfo.FTHIRDAMT;
                detailRow["FPOSAMT"] = entryInfo.FPosAmt;
                detailRow["FAUTOAMT"] = entryInfo.FAUTOAMT;
                detailRow["FSUREAMT"] = entryInfo.FSUREAMT;
                // FSeq numbers entries from 1 within each header, since index restarts on every
                // call.
                detailRow["FSeq"] = index + 1;
                detailRow["FENTITYDIFFERSTATUS"] = entryInfo.FENTITYDIFFERSTATUS;
                detailRow["FDIFFEREXPLAIN"] = entryInfo.FDIFFEREXPLAIN;

                billItemTable.Rows.Add(detailRow);
                index++;
            }

        }

        /// <summary>
        /// 处理对比逻辑
        /// </summary>
        /// <param name="thirdReconciliateDyE"></param>
        /// <param name="posReconciliateDyDz"></param>
        /// <param name="fdifferstatus"></param>
        /// <param name="posEntryIdList"></param>
        private static List<ThirdReconciliateEntryInfo> SetRecDetail(IEnumerable<DynamicObject> thirdReconciliateDyE, IEnumerable<DynamicObject> posReconciliateDyDz, ref int fdifferstatus, HashSet<string> posEntryIdList)
        {
            // Third-party rows that share organization, day, trade number (null read as empty) and
            // payment method collapse into one group. The amounts are summed, the latest time and
            // the first FEntryID are kept, and the bill numbers are joined with commas. Rows B1 of
            // 30 and B2 of 20 with the same trade number become one group of 50 with FBILLNO
            // 'B1,B2'.
            var thirdVoList = thirdReconciliateDyE.GroupBy(p => new { forgid = Convert.ToInt32(p["FORGID"]), fdate = Convert.ToDateTime(p["FDATE"]), zflsh = p["zflsh"] == null ? "" : p["zflsh"].ToString(), fpaymentmethod = p["FPaymentMethod"].ToString() }).Select(g =>
                new { forgid = g.Key.forgid, fdate = g.Key.fdate, zflsh = g.Key.zflsh, fpaymentmethod = g.Key.fpaymentmethod, zfje = g.Sum(x => Convert.ToDecimal(x["zfje"])), zfsj = g.Max(x => Convert.ToDateTime(x["zfsj"])), entityid = g.First()["FEntryID"].ToString(), FBILLNO = string.Join(",", g.Select(k => k["FBILLNO"].ToString()).ToArray()) }
                ); //按流水相同且结算方式相同的款项汇总第三方的实收金额

            // POS rows are grouped the same way by shop, day, trade number and settlement type,
            // summing ORGAMT, keeping the latest donetime and first entityid, and joining streamno
            // values. The query is deferred, so each later enumeration regroups; matches are
            // therefore tracked by the entityid string, not by object.
            var posVoList = posReconciliateDyDz.GroupBy(p => new { fshopid = Convert.ToInt32(p["FSHOPID"]), shopday = Convert.ToDateTime(p["SHOPDAY"]), ftradeno = p["Ftradeno"] == null ? "" : p["Ftradeno"].ToString(), jsfsfid = p["jsfsfid"].ToString() }).Select(g =>
               new { fshopid = g.Key.fshopid, shopday = g.Key.shopday, ftradeno = g.Key.ftradeno, jsfsfid = g.Key.jsfsfid, zfje = g.Sum(x => Convert.ToDecimal(x["ORGAMT"])), zfsj = g.Max(x => Convert.ToDateTime(x["donetime"])), entityid = g.First()["entityid"].ToString(), FBILLNO = string.Join(",", g.Select(k => k["streamno"].ToString()).ToArray()) }
               ); ; //按流水相同且结算方式相同的款项汇总Pos的实收金额

            List<ThirdReconciliateEntryInfo> entryInfoList = new List<ThirdReconciliateEntryInfo>();

            // Each third-party group yields exactly one entry. POS groups left unmatched are added
            // afterwards.
            foreach (var thirdVo in thirdVoList)
            {
                // Without a trade number a group cannot be matched. It becomes an inconsistent
                // entry with explanation code '3', and its own amount is the confirmed amount.
                if (thirdVo.zflsh == null || String.IsNullOrEmpty(thirdVo.zflsh))
                {
                    ThirdReconciliateEntryInfo entryInfo_1 = new ThirdReconciliateEntryInfo();
                    entryInfo_1.FSETTLELISTNO = "";
                    entryInfo_1.FTHIRDBILLNO = thirdVo.FBILLNO;
                    entryInfo_1.FPOSBILLNO = "";
                    entryInfo_1.FTHIRDDATETIME = thirdVo.zfsj.ToString();

                    entryInfo_1.FTHIRDAMT = thirdVo.zfje;
                    entryInfo_1.FPosAmt = 0;
                    entryInfo_1.FAUTOAMT = 0;
                    entryInfo_1.FENTITYDIFFERSTATUS = "2";
                    fdifferstatus = fdifferstatus + 1;
                    entryInfo_1.FSUREAMT = entryInfo_1.FTHIRDAMT;
                    entryInfo_1.FDIFFEREXPLAIN = "3";
                    entryInfoList.Add(entryInfo_1);
                    continue;
                }

                // Matching uses only the trade number, because the caller has already narrowed
                // both sides to one shop day and settlement type.
                var voPos = posVoList.FirstOrDefault(a => (a.ftradeno == null ? "" : a.ftradeno) == thirdVo.zflsh);
                if (voPos != null)
                {
                    ThirdReconciliateEntryInfo entryInfo_1 = new ThirdReconciliateEntryInfo();
                    entryInfo_1.FSETTLELISTNO = thirdVo.zflsh;
                    entryInfo_1.FTHIRDBILLNO = thirdVo.FBILLNO;
                    entryInfo_1.FPOSBILLNO = voPos.FBILLNO;
                    entryInfo_1.FTHIRDDATETIME = thirdVo.zfsj.ToString();
                    entryInfo_1.FPOSDATETIME = voPos.zfsj.ToString();

                    entryInfo_1.FTHIRDAMT = thirdVo.zfje;
                    entryInfo_1.FPosAmt = voPos.zfje;
                    // Equal amounts make the entry consistent, with the auto amount equal to that
                    // amount. Otherwise the auto amount is 0, the status '2' and the explanation
                    // '2'. Either way the confirmed amount is the third-party amount: third 50
                    // against POS 45 gives FAUTOAMT 0 and FSUREAMT 50.
                    entryInfo_1.FAUTOAMT = entryInfo_1.FTHIRDAMT == entryInfo_1.FPosAmt ? entryInfo_1.FTHIRDAMT : 0;//相同则是实收金额
                    entryInfo_1.FENTITYDIFFERSTATUS = entryInfo_1.FTHIRDAMT == entryInfo_1.FPosAmt ? "1" : "2";
                    if (entryInfo_1.FENTITYDIFFERSTATUS == "2")
                    {
                        fdifferstatus = fdifferstatus + 1;
                        entryInfo_1.FDIFFEREXPLAIN = "2";//代表由于金额不一致
                    }
                    else
                    {
                        entryInfo_1.FDIFFEREXPLAIN = "";
                    }

                    entryInfo_1.FSUREAMT = entryInfo_1.FTHIRDAMT;
                    entryInfoList.Add(entryInfo_1);

                    // Marks this POS group as used so the second pass does not report it as
                    // POS-only.
                    posEntryIdList.Add(voPos.entityid);
                    continue;
                }
                // A trade number with no POS counterpart gives an inconsistent entry with no POS
                // side.
                ThirdReconciliateEntryInfo entryInfo = new ThirdReconciliateEntryInfo();
                entryInfo.FSETTLELISTNO = thirdVo.zflsh;
                entryInfo.FTHIRDBILLNO = thirdVo.FBILLNO;
                entryInfo.FPOSBILLNO = "";
                entryInfo.FTHIRDDATETIME = thirdVo.zfsj.ToString();

                entryInfo.FTHIRDAMT = thirdVo.zfje;
                entryInfo.FPosAmt = 0;
                entryInfo.FAUTOAMT = 0;
                entryInfo.FENTITYDIFFERSTATUS = "2";
                fdifferstatus = fdifferstatus + 1;
                entryInfo.FSUREAMT = entryInfo.FTHIRDAMT;
                // A comma means several third-party rows were merged into this group. The code is
                // '4' when they sum to zero (for example 30 and -30) and '5' otherwise; a single
                // unmatched row gets '3'.
                if (thirdVo.FBILLNO.Contains(","))
                {
                    entryInfo.FDIFFEREXPLAIN = thirdVo.zfje == 0 ? "4" : "5";
                }
                else
                {
                    entryInfo.FDIFFEREXPLAIN = "3";
                }
                entryInfoList.Add(entryInfo);
                continue;
            }

            // When every POS group has been matched, the counts agree and this pass is skipped.
            // Otherwise each unmatched POS group becomes a POS-only entry with code '1' and the
            // POS amount as its confirmed amount.
            if (posEntryIdList.Count() != posVoList.Count())
            {
                //继续Pos数据比对
                foreach (var posVo in posVoList)
                {
                    if (!posEntryIdList.Contains(posVo.entityid))
                    {
                        ThirdReconciliateEntryInfo entryInfo = new ThirdReconciliateEntryInfo();
                        entryInfo.FSETTLELISTNO = posVo.ftradeno == null ? "" : posVo.ftradeno;
                        entryInfo.FTHIRDBILLNO = "";
                        entryInfo.FPOSBILLNO = posVo.FBILLNO;
                        entryInfo.FPOSDATETIME = posVo.zfsj.ToString();

                        entryInfo.FTHIRDAMT = 0;
                        entryInfo.FPosAmt = posVo.zfje;
                        entryInfo.FAUTOAMT = 0;
                        entryInfo.FENTITYDIFFERSTATUS = "2";
                        fdifferstatus = fdifferstatus + 1;
                        entryInfo.FSUREAMT = entryInfo.FPosAmt;
                        entryInfo.FDIFFEREXPLAIN = "1";
                        entryInfoList.Add(entryInfo);
                    }
                }
            }
            // Entries come back in processing order, third-party-driven entries first and POS-only
            // ones after. SetDetailTable numbers them in that order.
            return entryInfoList;
        }
        /// <summary>
        /// 目的：拼装三方实体数据，和Pos用统一的格式存储
        /// </summary>
        /// <param name="fdifferstatus"></param>
        /// <param name="entryInfoList"></param>
        /// <param name="thirdVo"></param>
        /// <param name="voPos"></param>
        /// <returns></returns>
        static int SetThirdRecEntryInfo(int fdifferstatus, List<ThirdReconciliateEntryInfo> entryInfoList, DynamicObject thirdVo, DynamicObject voPos)
        {
            // Builds one entry from an ungrouped third-party row and POS row, either of which may
            // be null, and appends it to entryInfoList. It returns fdifferstatus plus one when the
            // amounts differ; the int is passed by value, so only the return value carries the new
            // count.
            ThirdReconciliateEntryInfo entryInfo = new ThirdReconciliateEntryInfo();
            if (thirdVo != null)
            {
                entryInfo.FSETTLELISTNO = thirdVo["zflsh"] == null ? "" : thirdVo["zflsh"].ToString();
                entryInfo.FTHIRDDATETIME = thirdVo["zfsj"].ToString();
                entryInfo.FTHIRDBILLNO = thirdVo["FBILLNO"] == null ? "" : thirdVo["FBILLNO"].ToString();
                entryInfo.FTHIRDAMT = thirdVo["zfje"] == null ? 0 : Convert.ToDecimal(thirdVo["zfje"]);
            }
            else
            {
                //薪哪过来的空对象
                entryInfo.FTHIRDBILLNO = "";
                entryInfo.FTHIRDAMT = 0;
            }

            if (voPos != null)
            {
                // When both rows are present, the POS trade number replaces the third-party one in
                // FSETTLELISTNO.
                entryInfo.FSETTLELISTNO = voPos["Ftradeno"] == null ? "" : voPos["Ftradeno"].ToString();
                entryInfo.FPOSBILLNO = voPos["streamno"] == null ? "" : voPos["streamno"].ToString();
                entryInfo.FPOSDATETIME = voPos["donetime"].ToString();
                entryInfo.FPosAmt = voPos["ORGAMT"] == null ? 0 : Convert.ToDecimal(voPos["ORGAMT"]);
            }
            else
            {
                entryInfo.FPOSBILLNO = "";
                entryInfo.FPosAmt = 0;
            }

            // A missing side counts as 0, so a lone side is unequal unless its amount is also 0.
            entryInfo.FAUTOAMT = entryInfo.FTHIRDAMT == entryInfo.FPosAmt ? entryInfo.FTHIRDAMT : 0;//相同则是实收金额
            entryInfo.FENTITYDIFFERSTATUS = entryInfo.FTHIRDAMT == entryInfo.FPosAmt ? "1" : "2";
            if (entryInfo.FENTITYDIFFERSTATUS == "2")
            {
                fdifferstatus++;
            }
            // The confirmed amount is the third-party amount unless that is 0. A null third-party
            // row with POS 25 gives status '2', FSUREAMT 25 and a returned count raised by one.
            entryInfo.FSUREAMT = entryInfo.FTHIRDAMT == 0 ? entryInfo.FPosAmt : entryInfo.FTHIRDAMT;
            entryInfoList.Add(entryInfo);
            return fdifferstatus;
        }
        /// <summary>
        /// 作用：获取单据编号
        /// </summary>
        /// <param name="billId"></param>
        /// <returns></returns>
        private string GetBillNO(long billId)
        {
            // Header ids shorter than 8 digits are zero-padded: id 12345 gives 'DSFDZJLD00012345'.
            // Longer ids are used as they are.
            string billIdStr = billId.ToString();
            return $"DSFDZJLD{(billIdStr.Length < 8 ? billIdStr.PadLeft(8, '0') : billIdStr)}";
        }

        /// <summary>
        /// 获取外卖0在平台不存在的参数
        /// </summary>
        private void GetTakeAwaySetData()
        {
            // Reads the takeout flags from the first row of the parameter table. A flag is true
            // only when its value is '1'. Both stay false when the column is null or no row
            // exists.
            StringBuilder strsql = new StringBuilder();
            strsql.Append("select FTAKEAWAYCBX,FTAKEAWAYPOSZERO from  T_TALNOVEL_TAKEAWAYPARAM where fid IS NOT null;");
            var objs = DBUtils.ExecuteDynamicObject(Context, strsql.ToString());
            if (objs.Count() > 0)
            {
                // takeawayparame is passed to the POS query of the takeout bill branch.
                // ftakeawayposzero decides in SetTakeOutDetail whether zero POS amounts count as
                // differences.
                this.takeawayparame = objs[0]["FTAKEAWAYCBX"] == null ? false : objs[0]["FTAKEAWAYCBX"].ToString() == "1" ? true : false;//默认是false
                this.ftakeawayposzero = objs[0]["FTAKEAWAYPOSZERO"] == null ? false : objs[0]["FTAKEAWAYPOSZERO"].ToString() == "1" ? true : false;//默认是false
            }
        }
        /// <summary>
        /// 外卖对账
        /// </summary>
        private void GetTakeOutBills(List<TakeOutRecInfo> takeOutRecInfoList, DateTime beginDate, DateTime endDate, string formId)
        {
            // Splits organizations over one thread, or over ten threads, exactly as GetThirdBills
            // does, and passes formId through to each worker.
            List<IGrouping<int, TakeOutRecInfo>> queryResult = takeOutRecInfoList.GroupBy(a => a.FORGID).ToList();
            if (queryResult.Count() < 10)
            {
                new Thread(() =>
                {
                    this.RecTakeOutBillIng(beginDate, endDate, queryResult, formId);
                }).Start();
                return;
            }
            int hasNum = queryResult.Count() / 10;//每个桶装载的数量都是平均数 
            for (int i = 0; i < 10; i++)
            {
                // A per-iteration list, so each thread captures its own bucket.
                List<IGrouping<int, TakeOutRecInfo>> inbillno = new List<IGrouping<int, TakeOutRecInfo>>();
                if (i < 9)
                {
                    for (int a = i * hasNum; a < (i + 1) * hasNum; a++)
                    {
                        inbillno.Add(queryResult[a]);
                    }
                }
                else
                {
                    for (int a = i * hasNum; a < queryResult.Count(); a++)
                    {
                        inbillno.Add(queryResult[a]);
                    }
                }
                new Thread(() =>
                {
                    this.RecTakeOutBillIng(beginDate, endDate, inbillno, formId);
                }).Start();
            }
        }
        /// <summary>
        /// 外卖对账进行数据比对
        /// </summary>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <param name="queryResult"></param>
        private void RecTakeOutBillIng(DateTime beginDate, DateTime endDate, List<IGrouping<int, TakeOutRecInfo>> queryResult, string formId)
        {
            #region 交易对账处理并保存对账数据
            // Each organization is claimed, reconciled and released within one iteration. The
            // takeout bill and takeout order branches differ in claim set, detail queries, target
            // tables, form id and bill-number prefix.
            foreach (IGrouping<int, TakeOutRecInfo> item in queryResult)
            {
                try
                {
                    // Takeout bill reconciliation: claims the organization in takeOutRecDic and
                    // queries takeout bill detail.
                    if (formId == "JALMEREN_TakeOutReconciliateRpt")
                    {
                        if (ExistsCahce(takeOutRecDic, item.Key, takeOutRecDicObj))
                        {
                            //当前多线程已经有此组织的数据对账，此处，直接跳出循环
                            Logger.Error("外卖账单对账并发组织缓存:", $"用户名{base.Context.UserName}，组织{item.Key}");
                            this.SetRecNum(item.Count());
                            continue;
                        }

                        //获取交易支付明细
                        var fthirdReconciliateSet = TakeOutRecServiceHelper.GetTakeOutDetail(base.Context, beginDate, endDate, item.Key);//三方
                        //获取Pos收款单明细
                        var fpayBillDetailDy = TakeOutRecServiceHelper.GetPosBilLDetail(base.Context, beginDate, endDate, item.Key, this.takeawayparame);// POS
                        // Unlike the trade-payment path, an empty set on either side skips the
                        // organization.
                        if (fthirdReconciliateSet == null || fthirdReconciliateSet.Count == 0 || fpayBillDetailDy == null || fpayBillDetailDy.Count == 0)
                        {
                            Logger.Error($"{formId}外卖对账出错！", $"请核对组织{item.Key}的明细数据");
                            this.SetRecNum(item.Count());
                            this.RemoveCache(takeOutRecDic, item.Key, takeOutRecDicObj);//直接把判重信息出去，多线程要判重，也能对账之间的独立性
                            continue;
                        }

                        string billTableName = "";
                        string billDetailTableName = "";
                        // Header and entry table names for takeout bill records. They select the
                        // takeout columns in CreateBillTable and CreateBillItemTable and are also
                        // used for the id sequences and the duplicate check.
                        billTableName = "t_TALNOVEL_TakeOutRetRecord";
                        billDetailTableName = "t_TALNOVEL_TakeRetRecordEntity";

                        var reconciliateTable = CreateBillTable(billTableName);
                        var reconciliateItemTable = CreateBillItemTable(billDetailTableName);
                        IDBService service = ServiceFactory.GetService<Kingdee.BOS.Contracts.IDBService>(base.Context);
                        //获取主键ID
                        List<long> billIds;
                        // Header ids for both takeout branches are reserved under the same lock.
                        lock (dicTakeMainSequence)
                        {
                            billIds = service.GetSequenceInt64(base.Context, billTableName, item.Count()).ToList();
                        }
                        var thisDate = TimeServiceHelper.GetUserDateTime(base.Context);
                        long userId = base.Context.UserId;
                        int index = 0;
                        foreach (var qr in item)
                        {
                            int fdifferstatus = 0;
                            List<TakeOutRecEntryInfo> entryInfoList;
                            // SetTakeOutDetail receives the organization's full detail sets and
                            // narrows them to this row's shop day and takeout channel itself.
                            // fdifferstatus comes back through out.
                            SetTakeOutDetail(fthirdReconciliateSet, fpayBillDetailDy, qr, out fdifferstatus, out entryInfoList);
                            this.SetTakeDetailTable(reconciliateItemTable, service, billIds, index, entryInfoList, billDetailTableName);

                            //行数据
                            var reconciliateRow = reconciliateTable.NewRow();
                            reconciliateRow["FID"] = billIds[index];
                            reconciliateRow["FFormId"] = "JALMEREN_TakeOutRecRecord";
                            // The prefix depends on formId; see GetTakeBillNO.
                            reconciliateRow["FBILLNO"] = GetTakeBillNO(billIds[index], formId);
                            reconciliateRow["FORGID"] = qr.FORGID;
                            reconciliateRow["FCREATORID"] = userId;
                            reconciliateRow["FCREATEDATE"] = thisDate;
                            reconciliateRow["FSHOPDATE"] = Convert.ToDateTime(qr.FSHOPDATE);
                            reconciliateRow["FRECONCILIATEDATE"] = thisDate;
                            reconciliateRow["FTAKEOUTCHANNEL"] = qr.FTAKEOUTCHANNEL;
                            reconciliateRow["FRECONCILIATEID"] = userId;
                            // Totals and statuses follow the same rules as the trade-payment
                            // header.
                            reconciliateRow["FBOOKEDAMT"] = entryInfoList.Sum(a => a.FSUREAMT);
                            reconciliateRow["FAUTOAMTSUM"] = entryInfoList.Sum(a => a.FAUTOAMT);
                            reconciliateRow["FDIFFERSTATUS"] = fdifferstatus == 0 ? "2" : "1";//不一致就是1，否则2
                            reconciliateRow["FBILLSTATUS"] = fdifferstatus == 0 ? "C" : "A";
                            if (fdifferstatus == 0)
                            {
                                reconciliateRow["FMODIFIERID"] = userId;
                                reconciliateRow["FMODIFYDATE"] = thisDate;
                                reconciliateRow["FAPPROVERID"] = userId;
                                reconciliateRow["FAPPROVEDATE"] = thisDate;

                            }
                            else
                            {

                                reconciliateRow["FMODIFIERID"] = 0;
                                reconciliateRow["FAPPROVERID"] = 0;
                            }
                            reconciliateTable.Rows.Add(reconciliateRow);
                            index++;

                        }

                        //【判重】
                        var billNoStrArr = item.Select(p => p.FSHOPDATE).ToArray();
                        // The table name is interpolated from the constant chosen above; the
                        // shop-day list and the organization go in as parameters.
                        string countsql = $@" SELECT COUNT(*) AS cut FROM  {billTableName}  T 
                                INNER JOIN TABLE(fn_StrSplit(@FID, ',', 3)) b ON t.FSHOPDATE=b.fid AND t.FORGID=@FORGID ";
                        var param = new Kingdee.BOS.SqlParam[]{
                            new Kingdee.BOS.SqlParam("@FID", KDDbType.udt_nvarchartable, billNoStrArr),
                            new Kingdee.BOS.SqlParam("@FORGID", KDDbType.Int32, item.Key)};
                        int billcount = DBUtils.ExecuteScalar<int>(base.Context, countsql, 0, param);
                        // Existing rows for any of these shop days discard the whole
                        // organization's batch.
                        if (billcount > 0)
                        {
                            Logger.Error("交易支付对账判重:", $"用户名{base.Context.UserName}，组织{item.Key}");
                            // Inside this branch formId is the takeout bill form, so the claim
                            // released is the takeOutRecDic one taken above.
                            if (formId == "JALMEREN_TakeOutReconciliateRpt")
                            {
                                this.RemoveCache(takeOutRecDic, item.Key, takeOutRecDicObj);
                            }
                            else
                            {
                                this.RemoveCache(takeOutOrderRecDic, item.Key, takeOutOrderDicObj);
                            }

                        }
                        else
                        {
                            // Header table first, then entries, both through the chunking in
                            // SaveData.
                            this.SaveData(reconciliateTable, reconciliateItemTable);
                            if (formId == "JALMEREN_TakeOutReconciliateRpt")
                            {
                                this.RemoveCache(takeOutRecDic, item.Key, takeOutRecDicObj);
                            }
                            else
                            {
                                this.RemoveCache(takeOutOrderRecDic, item.Key, takeOutOrderDicObj);
                            }
                        }

                        // Counted only after the save or the discard, as in the trade-payment
                        // path.
                        this.SetRecNum(item.Count());
                        //当前组织对账完成后，进度条需要更新
                    }
                    else
                    {
                        // Takeout order reconciliation: claims the organization in
                        // takeOutOrderRecDic and uses the order detail queries, whose POS query
                        // takes no takeout flag.
                        if (ExistsCahce(takeOutOrderRecDic, item.Key, takeOutOrderDicObj))
                        {
                            //当前多线程已经有此组织的数据对账，此处，直接跳出循环
                            Logger.Error("外卖订单对账并发组织缓存:", $"用户名{base.Context.UserName}，组织{item.Key}");
                            this.SetRecNum(item.Count());
                            continue;
                        }

                        //获取交易支付明细
                        var fthirdReconciliateSet = TakeOutRecServiceHelper.GetTakeOutOrderDetail(base.Context, beginDate, endDate, item.Key);//三方
                        //获取Pos收款单明细
                        var fpayBillDetailDy = TakeOutRecServiceHelper.GetPosOrderBilLDetail(base.Context, beginDate, endDate, item.Key);// POS
                        // An empty set on either side skips, releases and counts the organization.
                        if (fthirdReconciliateSet == null || fthirdReconciliateSet.Count == 0 || fpayBillDetailDy == null || fpayBillDetailDy.Count == 0)
                        {
                            Logger.Error($"{formId}外卖对账出错！", $"请核对组织{item.Key}的明细数据");
                            this.SetRecNum(item.Count());
                            this.RemoveCache(takeOutOrderRecDic, item.Key, takeOutOrderDicObj);//直接把判重信息出去，多线程要判重，也能对账之间的独立性
                            continue;
                        }

                        string billTableName = "";
                        string billDetailTableName = "";

                        // Takeout order record tables. Any name other than the trade-payment one
                        // gets the takeout columns.
                        billTableName = "T_TALNOVEL_TakeOrderRecRecord";
                        billDetailTableName = "T_TALNOVEL_TakeOrderRecRecordEntity";

                        // The table layouts are the same as in the bill branch; only the names
                        // differ.
                        var reconciliateTable = CreateBillTable(billTableName);
                        var reconciliateItemTable = CreateBillItemTable(billDetailTableName);
                        IDBService service = ServiceFactory.GetService<Kingdee.BOS.Contracts.IDBService>(base.Context);
                        //获取主键ID
                        List<long> billIds;
                        // Shares the header-id lock with the takeout bill branch.
                        lock (dicTakeMainSequence)
                        {
                            billIds = service.GetSequenceInt64(base.Context, billTableName, item.Count()).ToList();
                        }
                        var thisDate = TimeServiceHelper.GetUserDateTime(base.Context);
                        long userId = base.Context.UserId;
                        int index = 0;
                        foreach (var qr in item)
                        {
                            int fdifferstatus = 0;
                            List<TakeOutRecEntryInfo> entryInfoList;
                            // Same per-row comparison as the bill branch, including the
                            // ftakeawayposzero rule.
                            SetTakeOutDetail(fthirdReconciliateSet, fpayBillDetailDy, qr, out fdifferstatus, out entryInfoList);
                            this.SetTakeDetailTable(reconciliateItemTable, service, billIds, index, entryInfoList, billDetailTableName);

                            //行数据
                            var reconciliateRow = reconciliateTable.NewRow();
                            reconciliateRow["FID"] = billIds[index];
                            // Order records carry their own form id; the rest of the header is
                            // filled as in the bill branch.
                            reconciliateRow["FFormId"] = "JALMEREN_TakeOutOrderRecRecord";
                            reconciliateRow["FBILLNO"] = GetTakeBillNO(billIds[index], formId);
                            reconciliateRow["FORGID"] = qr.FORGID;
                            reconciliateRow["FCREATORID"] = userId;
                            reconciliateRow["FCREATEDATE"] = thisDate;
                            reconciliateRow["FSHOPDATE"] = Convert.ToDateTime(qr.FSHOPDATE);
                            reconciliateRow["FRECONCILIATEDATE"] = thisDate;
                            reconciliateRow["FTAKEOUTCHANNEL"] = qr.FTAKEOUTCHANNEL;
                            reconciliateRow["FRECONCILIATEID"] = userId;
                            reconciliateRow["FBOOKEDAMT"] = entryInfoList.Sum(a => a.FSUREAMT);
                            reconciliateRow["FAUTOAMTSUM"] = entryInfoList.Sum(a => a.FAUTOAMT);
                            reconciliateRow["FDIFFERSTATUS"] = fdifferstatus == 0 ? "2" : "1";//不一致就是1，否则2
                            reconciliateRow["FBILLSTATUS"] = fdifferstatus == 0 ? "C" : "A";
                            if (fdifferstatus == 0)
                            {
                                reconciliateRow["FMODIFIERID"] = userId;
                                reconciliateRow["FMODIFYDATE"] = thisDate;
                                reconciliateRow["FAPPROVERID"] = userId;
                                reconciliateRow["FAPPROVEDATE"] = thisDate;

                            }
                            else
                            {

                                reconciliateRow["FMODIFIERID"] = 0;
                                reconciliateRow["FAPPROVERID"] = 0;
                            }
                            reconciliateTable.Rows.Add(reconciliateRow);
                            index++;

                        }

                        //【判重】
                        var billNoStrArr = item.Select(p => p.FSHOPDATE).ToArray();
                        string countsql = $@" SELECT COUNT(*) AS cut FROM  {billTableName}  T 
                                INNER JOIN TABLE(fn_StrSplit(@FID, ',', 3)) b ON t.FSHOPDATE=b.fid AND t.FORGID=@FORGID ";
                        var param = new Kingdee.BOS.SqlParam[]{
                            new Kingdee.BOS.SqlParam("@FID", KDDbType.udt_nvarchartable, billNoStrArr),
                            new Kingdee.BOS.SqlParam("@FORGID", KDDbType.Int32, item.Key)};
                        int billcount = DBUtils.ExecuteScalar<int>(base.Context, countsql, 0, param);
                        // The same duplicate rule applies: any existing shop day for this
                        // organization discards the batch.
                        if (billcount > 0)
                        {
                            Logger.Error("交易支付对账判重:", $"用户名{base.Context.UserName}，组织{item.Key}");
                            // Here formId is not the takeout bill form, so the order claim is
                            // released.
                            if (formId == "JALMEREN_TakeOutReconciliateRpt")
                            {
                                this.RemoveCache(takeOutRecDic, item.Key, takeOutRecDicObj);
                            }
                            else
                            {
                                this.RemoveCache(takeOutOrderRecDic, item.Key, takeOutOrderDicObj);
                            }

                        }
                        else
                        {
                            // Written only when no existing record matched, as in the other paths.
                            this.SaveData(reconciliateTable, reconciliateItemTable);
                            if (formId == "JALMEREN_TakeOutReconciliateRpt")
                            {
                                this.RemoveCache(takeOutRecDic, item.Key, takeOutRecDicObj);
                            }
                            else
                            {
                                this.RemoveCache(takeOutOrderRecDic, item.Key, takeOutOrderDicObj);
                            }
                        }

                        this.SetRecNum(item.Count());
                        //当前组织对账完成后，进度条需要更新
                    }

                }
                catch (Exception em)
                {
                    // The log title names the takeout kind from formId. The claim set matching
                    // formId is released so the organization can be reconciled again.
                    string errorTitle = formId == "JALMEREN_TakeOutReconciliateRpt" ? "外卖账单对账" : "外卖订单对账";
                    Logger.Error(errorTitle, em.Message);
                    this.SetRecNum(item.Count());
                    this.threadError = false;
                    if (formId == "JALMEREN_TakeOutReconciliateRpt")
                    {
                        this.RemoveCache(takeOutRecDic, item.Key, takeOutRecDicObj);
                    }
                    else
                    {
                        this.RemoveCache(takeOutOrderRecDic, item.Key, takeOutOrderDicObj);
                    }

                    continue;
                }

            }
            #endregion

        }
        /// <summary>
        /// 作用：获取单据编号
        /// </summary>
        /// <param name="billId"></param>
        /// <returns></returns>
        private string GetTakeBillNO(long billId, string formId)
        {
            // Id 12345 gives 'WMZDDZJLD00012345' for takeout bills and 'WMDDDZJLD00012345' for
            // takeout orders. Ids of 8 or more digits are not padded.
            string billIdStr = billId.ToString();
            if (formId == "JALMEREN_TakeOutReconciliateRpt")
            {
                return $"WMZDDZJLD{(billIdStr.Length < 8 ? billIdStr.PadLeft(8, '0') : billIdStr)}";
            }
            else
            {
                return $"WMDDDZJLD{(billIdStr.Length < 8 ? billIdStr.PadLeft(8, '0') : billIdStr)}";
            }
        }
        /// <summary>
        /// 目的：新建对账单体数据
        /// </summary>
        /// <param name="billItemTable"></param>
        /// <param name="service"></param>
        /// <param name="billIds"></param>
        /// <param name="billIdSeq"></param>
        /// <param name="entryInfoList"></param>
        private void SetTakeDetailTable(DataTable billItemTable, IDBService service, List<long> billIds, int billIdSeq, List<TakeOutRecEntryInfo> entryInfoList, string detailTable)
        {

            // Entry ids come from the sequence of the detail table named by the caller, one per
            // entry.
            List<long> detailIds;
            lock (dicTakeDetailSequence)
            {
                detailIds = service.GetSequenceInt64(base.Context, detailTable, entryInfoList.Count()).ToList();
            }
            int index = 0;
            foreach (TakeOutRecEntryInfo entryInfo in entryInfoList)
            {
                var detailRow = billItemTable.NewRow();
                detailRow["FEntryID"] = detailIds[index];
                // Every entry references the header id at billIdSeq.
                detailRow["FID"] = billIds[billIdSeq];
                detailRow["FSETTLELISTNO"] = string.IsNullOrEmpty(entryInfo.FSETTLELISTNO) ? "" : entryInfo.FSETTLELISTNO;
                detailRow["FTAKEBILLNO"] = string.IsNullOrEmpty(entryInfo.FTAKEBILLNO) ? "" : entryInfo.FTAKEBILLNO;
                detailRow["FPOSBILLNO"] = string.IsNullOrEmpty(entryInfo.FPOSBILLNO) ? "" : entryInfo.FPOSBILLNO;
                // An empty time string leaves the column unset; unmatched entries have no time on
                // the missing side.
                if (!string.IsNullOrEmpty(entryInfo.FPOSDATETIME))
                {
                    detailRow["FPOSDATETIME"] = Convert.ToDateTime(entryInfo.FPOSDATETIME);
                }
                if (!string.IsNullOrEmpty(entryInfo.FTAKEDATETIME))
                {
                    detailRow["FTAKEDATETIME"] = Convert.ToDateTime(entryInfo.FTAKEDATETIME);
                }
                detailRow["FTAKEOUTAMT"] = entryInfo.FTAKEOUTAMT;
                detailRow["FPOSAMT"] = entryInfo.FPosAmt;
                detailRow["FAUTOAMT"] = entryInfo.FAUTOAMT;
                detailRow["FSUREAMT"] = entryInfo.FSUREAMT;
                // FSeq restarts at 1 for each header.
                detailRow["FSeq"] = index + 1;
                detailRow["FENTITYDIFFERSTATUS"] = entryInfo.FENTITYDIFFERSTATUS;
                detailRow["FDIFFEREXPLAIN"] = entryInfo.FDIFFEREXPLAIN;

                billItemTable.Rows.Add(detailRow);
                index++;
            }

        }
        /// <summary>
        /// 处理对比逻辑
        /// </summary>
        /// <param name="takeOutRecDy"></param>
        /// <param name="posReconciliateDy"></param>
        /// <param name="qr"></param>
        /// <param name="fdifferstatus"></param>
        /// <param name="entryInfoList"></param>
        private void SetTakeOutDetail(DynamicObjectCollection takeOutRecDy, DynamicObjectCollection posReconciliateDy, TakeOutRecInfo qr, out int fdifferstatus, out List<TakeOutRecEntryInfo> entryInfoList)
        {
            // Takeout rows are grouped by organization, day, trade number and takeout channel,
            // with summed amounts, the latest time, the first FEntryID and comma-joined bill
            // numbers. The anonymous type uses the same property names as the POS groups below.
            var thirdVoList = takeOutRecDy.GroupBy(p => new { forgid = Convert.ToInt32(p["FORGID"]), fdate = Convert.ToDateTime(p["FDATE"]), zflsh = p["zflsh"] == null ? "" : p["zflsh"].ToString(), ftakeoutchannel = p["ftakeoutchannel"].ToString() }).Select(g =>
                new { FORGID = g.Key.forgid, FDATE = g.Key.fdate, ZFLSH = g.Key.zflsh, FTAKEOUTCHANNEL = g.Key.ftakeoutchannel, ZFJE = g.Sum(x => Convert.ToDecimal(x["zfje"])), ZFSJ = g.Max(x => Convert.ToDateTime(x["zfsj"])), ENTITYID = g.First()["FEntryID"].ToString(), FBILLNO = string.Join(",", g.Select(k => k["FBILLNO"].ToString()).ToArray()) }
                ); //按流水相同且结算方式相同的款项汇总第三方的实收金额

            // POS rows are grouped by shop, day, trade number and takeout channel. As in
            // SetRecDetail, the query is deferred and regrouped on each enumeration, so matches
            // are kept as entityid strings.
            var posVoList = posReconciliateDy.GroupBy(p => new { fshopid = Convert.ToInt32(p["FSHOPID"]), shopday = Convert.ToDateTime(p["SHOPDAY"]), ftradeno = p["Ftradeno"] == null ? "" : p["Ftradeno"].ToString(), ftakeoutchannel = p["ftakeoutchannel"].ToString() }).Select(g =>
               new { FORGID = g.Key.fshopid, FDATE = g.Key.shopday, ZFLSH = g.Key.ftradeno, FTAKEOUTCHANNEL = g.Key.ftakeoutchannel, ZFJE = g.Sum(x => Convert.ToDecimal(x["ORGAMT"])), ZFSJ = g.Max(x => Convert.ToDateTime(x["donetime"])), ENTITYID = g.First()["entityid"].ToString(), FBILLNO = string.Join(",", g.Select(k => k["streamno"].ToString()).ToArray()) }
               ); ; //按流水相同且结算方式相同的款项汇总Pos的实收金额

            // fdifferstatus starts at 0 for every row; as an out parameter it carries nothing in
            // from the caller.
            fdifferstatus = 0;//是否一致状态
            HashSet<string> posEntryIdList = new HashSet<string>();//判重posVolList集合，避免重复读取
            entryInfoList = new List<TakeOutRecEntryInfo>();
            // Both group lists are narrowed to the row's shop day and takeout channel. Each call
            // regroups the organization's full detail sets.
            var thirdFilterList = thirdVoList.Where(item => item.FDATE == Convert.ToDateTime(qr.FSHOPDATE) && item.FTAKEOUTCHANNEL == qr.FTAKEOUTCHANNEL);
            var posFilterList = posVoList.Where(item => item.FDATE == Convert.ToDateTime(qr.FSHOPDATE) && item.FTAKEOUTCHANNEL == qr.FTAKEOUTCHANNEL);
            foreach (var thirdVo in thirdFilterList)
            {
                // No trade number: an inconsistent entry with code '3', the takeout amount as the
                // confirmed amount, and no POS side.
                if (string.IsNullOrEmpty(thirdVo.ZFLSH))
                {
                    TakeOutRecEntryInfo entryInfo_1 = new TakeOutRecEntryInfo();
                    entryInfo_1.FSETTLELISTNO = "";
                    entryInfo_1.FTAKEDATETIME = thirdVo.ZFSJ.ToString();
                    entryInfo_1.FTAKEBILLNO = thirdVo.FBILLNO;
                    entryInfo_1.FTAKEOUTAMT = thirdVo.ZFJE;
                    entryInfo_1.FAUTOAMT = 0;
                    entryInfo_1.FENTITYDIFFERSTATUS = "2";
                    fdifferstatus = fdifferstatus + 1;
                    entryInfo_1.FSUREAMT = entryInfo_1.FTAKEOUTAMT;
                    entryInfo_1.FDIFFEREXPLAIN = "3";
                    entryInfoList.Add(entryInfo_1);
                    continue;
                }
                // Matches on the trade number alone within the filtered POS groups.
                var voPos = posFilterList.FirstOrDefault(a => (a.ZFLSH == null ? "" : a.ZFLSH) == thirdVo.ZFLSH);
                if (voPos != null)
                {
                    TakeOutRecEntryInfo entryInfo_1 = new TakeOutRecEntryInfo();
                    entryInfo_1.FSETTLELISTNO = thirdVo.ZFLSH;
                    entryInfo_1.FTAKEBILLNO = thirdVo.FBILLNO;
                    entryInfo_1.FPOSBILLNO = voPos.FBILLNO;
                    entryInfo_1.FTAKEDATETIME = thirdVo.ZFSJ.ToString();
                    entryInfo_1.FPOSDATETIME = voPos.ZFSJ.ToString();

                    entryInfo_1.FTAKEOUTAMT = thirdVo.ZFJE;
                    entryInfo_1.FPosAmt = voPos.ZFJE;
                    entryInfo_1.FAUTOAMT = entryInfo_1.FTAKEOUTAMT == entryInfo_1.FPosAmt ? entryInfo_1.FTAKEOUTAMT : 0;//相同则是实收金额
                    entryInfo_1.FENTITYDIFFERSTATUS = entryInfo_1.FTAKEOUTAMT == entryInfo_1.FPosAmt ? "1" : "2";
                    if (entryInfo_1.FENTITYDIFFERSTATUS == "2")
                    {
                        // With ftakeawayposzero on, a mismatch whose POS amount is 0 is still
                        // stored with status '2' and code '2' but is not counted. The header can
                        // therefore still be consistent and approved: takeout 18.5 against POS 0
                        // leaves fdifferstatus unchanged.
                        if (!(this.ftakeawayposzero && voPos.ZFJE == 0))
                        {
                            fdifferstatus = fdifferstatus + 1;
                        }
                        entryInfo_1.FDIFFEREXPLAIN = "2";//代表由于金额不一致
                    }
                    else
                    {
                        entryInfo_1.FDIFFEREXPLAIN = "";
                    }

                    entryInfo_1.FSUREAMT = entryInfo_1.FTAKEOUTAMT;
                    entryInfoList.Add(entryInfo_1);

                    posEntryIdList.Add(voPos.ENTITYID);
                    continue;
                }

                // Unmatched trade number. FPOSBILLNO is left null here and written as an empty
                // string by SetTakeDetailTable.
                TakeOutRecEntryInfo entryInfo = new TakeOutRecEntryInfo();
                entryInfo.FSETTLELISTNO = thirdVo.ZFLSH;
                entryInfo.FTAKEBILLNO = thirdVo.FBILLNO;
                entryInfo.FTAKEDATETIME = thirdVo.ZFSJ.ToString();

                entryInfo.FTAKEOUTAMT = thirdVo.ZFJE;
                entryInfo.FAUTOAMT = 0;
                entryInfo.FENTITYDIFFERSTATUS = "2";
                fdifferstatus = fdifferstatus + 1;
                entryInfo.FSUREAMT = entryInfo.FTAKEOUTAMT;
                // A merged group gets '4' when its sum is 0 and '5' otherwise; a single row gets
                // '3'.
                if (thirdVo.FBILLNO.Contains(","))
                {
                    entryInfo.FDIFFEREXPLAIN = thirdVo.ZFJE == 0 ? "4" : "5";
                }
                else
                {
                    entryInfo.FDIFFEREXPLAIN = "3";
                }
                entryInfoList.Add(entryInfo);
                continue;
            }

            // POS groups not matched above become POS-only entries with code '1'. With
            // ftakeawayposzero on, the zero-amount ones are recorded but not counted as
            // differences.
            if (posEntryIdList.Count() != posFilterList.Count())
            {
                //继续Pos数据比对
                foreach (var posVo in posFilterList)
                {
                    if (!posEntryIdList.Contains(posVo.ENTITYID))
                    {
                        TakeOutRecEntryInfo entryInfo = new TakeOutRecEntryInfo();
                        // ZFLSH is already empty rather than null here, because the grouping key
                        // replaced null trade numbers.
                        entryInfo.FSETTLELISTNO = posVo.ZFLSH;
                        entryInfo.FPOSBILLNO = posVo.FBILLNO;
                        entryInfo.FPOSDATETIME = posVo.ZFSJ.ToString();
                        entryInfo.FPosAmt = posVo.ZFJE;
                        entryInfo.FAUTOAMT = 0;
                        entryInfo.FENTITYDIFFERSTATUS = "2";
                        if (!(this.ftakeawayposzero && posVo.ZFJE == 0))
                        {
                            fdifferstatus = fdifferstatus + 1;
                        }
                        entryInfo.FSUREAMT = entryInfo.FPosAmt;
                        entryInfo.FDIFFEREXPLAIN = "1";
                        entryInfoList.Add(entryInfo);
                    }
                }
            }
        }
        /// <summary>
        /// 目的：拼装三方实体数据，和Pos用统一的格式存储
        /// </summary>
        /// <param name="fdifferstatus"></param>
        /// <param name="entryInfoList"></param>
        /// <param name="thirdVo"></param>
        /// <param name="voPos"></param>
        /// <returns></returns>
        static int SetTakeRecEntryInfo(int fdifferstatus, List<TakeOutRecEntryInfo> entryInfoList, DynamicObject thirdVo, DynamicObject voPos)
        {
            // Same as SetThirdRecEntryInfo, but for takeout entries: builds one entry from raw
            // rows that may be null, appends it, and returns fdifferstatus raised by one on an
            // amount mismatch. The ftakeawayposzero flag is not applied here.
            TakeOutRecEntryInfo entryInfo = new TakeOutRecEntryInfo();
            if (thirdVo != null)
            {
                entryInfo.FSETTLELISTNO = thirdVo["zflsh"] == null ? "" : thirdVo["zflsh"].ToString();
                entryInfo.FTAKEDATETIME = thirdVo["zfsj"].ToString();
                entryInfo.FTAKEBILLNO = thirdVo["FBILLNO"] == null ? "" : thirdVo["FBILLNO"].ToString();
                entryInfo.FTAKEOUTAMT = thirdVo["zfje"] == null ? 0 : Convert.ToDecimal(thirdVo["zfje"]);
            }
            else
            {
                //薪哪过来的空对象
                entryInfo.FTAKEBILLNO = "";
                entryInfo.FTAKEOUTAMT = 0;
            }

            if (voPos != null)
            {
                // The POS trade number overrides the takeout one when both rows are given.
                entryInfo.FSETTLELISTNO = voPos["Ftradeno"] == null ? "" : voPos["Ftradeno"].ToString();
                entryInfo.FPOSBILLNO = voPos["streamno"] == null ? "" : voPos["streamno"].ToString();
                entryInfo.FPOSDATETIME = voPos["donetime"].ToString();
                entryInfo.FPosAmt = voPos["ORGAMT"] == null ? 0 : Convert.ToDecimal(voPos["ORGAMT"]);
            }
            else
            {
                entryInfo.FPOSBILLNO = "";
                entryInfo.FPosAmt = 0;
            }

            entryInfo.FAUTOAMT = entryInfo.FTAKEOUTAMT == entryInfo.FPosAmt ? entryInfo.FTAKEOUTAMT : 0;//相同则是实收金额
            entryInfo.FENTITYDIFFERSTATUS = entryInfo.FTAKEOUTAMT == entryInfo.FPosAmt ? "1" : "2";
            if (entryInfo.FENTITYDIFFERSTATUS == "2")
            {
                fdifferstatus++;
            }
            // The confirmed amount falls back to the POS amount only when the takeout amount is 0.
            entryInfo.FSUREAMT = entryInfo.FTAKEOUTAMT == 0 ? entryInfo.FPosAmt : entryInfo.FTAKEOUTAMT;
            entryInfoList.Add(entryInfo);
            return fdifferstatus;
        }
    }
}
