/*
 * List plug-in for store requisition bills that adjusts the toolbar, push targets and list filter
 * from custom open parameters, and runs merge and split through a conversion service. When the
 * open parameter IsFromSamePeriod is "1", AfterBindData sets a flag, shows the split-push button
 * and writes the passed ApplyDate onto the loaded bills. OnShowConvertOpForm reads that flag to
 * decide which push targets to drop. PrepareFilterParameter narrows the list by the passed
 * organizations and a same-period date. MergeBill runs only after SatisfyBillMergeConditions
 * passes, while SplitBill checks its own preconditions; each picks a fixed conversion rule, calls
 * the merge/split service and refreshes the list.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Common;
using IxbeNo.DE.CentralDistribution.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 门店要货申请列表插件
    /// </summary>
    public class AskGoodsList : AbstractListPlugIn
    {
        /// <summary>
        /// 数据绑定后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);

            //取消按钮
            this.View.GetMainBarItem("tbSplitPushEstimateGoods").Visible = false;

            // The flag set here stays false unless the parameter is exactly "1", and
            // OnShowConvertOpForm relies on it later.
            var isFromSamePeriodObj = ((DynamicFormOpenParameter)this.ListView.OpenParameter).GetCustomParameter("IsFromSamePeriod");
            if (isFromSamePeriodObj != null && isFromSamePeriodObj.ToString() == "1")
            {
                isFromSamePeriod = true;
                this.View.GetMainBarItem("tbSplitPushEstimateGoods").Visible = true;
                //更新“申请日期（预）”
                List<string> intid = new List<string>();
                // Reads at most the first 10000 list rows. Distinct collapses repeated FIDs, so
                // three rows of one bill yield one id.
                var data = this.ListModel.GetData(0, 10000, false);
                intid = data.Select(o => o["FID"].ToString()).Distinct().ToList();
                var applydate = ((DynamicFormOpenParameter)this.ListView.OpenParameter).GetCustomParameter("ApplyDate");
                string firstDate = "";
                // If ApplyDate is not passed, the update still runs and writes an empty string
                // into FAPPLYDATEADV.
                if (applydate != null)
                {
                    firstDate = applydate.ToString();
                }
                // The update is skipped when no ids were loaded, which avoids building an empty IN
                // () list.
                if (intid.Count > 0)
                {
                    // Single quotes in the date are doubled so the value stays inside its SQL
                    // literal; the ids are joined as a comma-separated list.
                    string sqlApply = string.Format(@" UPDATE T_SCMS_APPLYGOOLS SET FAPPLYDATEADV='{0}' WHERE FID IN ({1})", firstDate.Replace("'", "''"), string.Join(",", intid));
                    DBServiceHelper.Execute(this.Context, sqlApply);
                }
            }
        }

        /// <summary>
        /// 仅取消同期转门店订货    从申请单跳转转换窗体事件
        /// </summary>
        /// <param name="e"></param>
        public override void OnShowConvertOpForm(ShowConvertOpFormEventArgs e)
        {
            base.OnShowConvertOpForm(e);
            // Outside same-period mode, the estimate-goods target is removed from the push list
            // and the purchase order target is relabelled. In same-period mode the targets are
            // left unchanged. The list is sorted in both cases.
            if (e.ConvertOperation == FormOperationEnum.Push && !isFromSamePeriod)
            {
                var Bills = e.Bills as List<ConvertBillElement>;
                var converElement = Bills.Where(c => c.FormID == "DE_CD_EstimateGoods").FirstOrDefault();
                Bills.Remove(converElement);
                var converElement1 = Bills.Where(c => c.FormID == "PUR_PurchaseOrder").FirstOrDefault();
                if (converElement1 != null)
                {
                    converElement1.Name = new LocaleValue("门店自采订单");
                }
            }
            this.SortConvertOpForm(e);
        }

        /// <summary>
        /// 准备查询页过滤参数
        /// </summary>
        public override void PrepareFilterParameter(FilterArgs e)
        {
            base.PrepareFilterParameter(e);
            // Loads FIsPayment into each list row so that IsPaymentDifferent can read it from the
            // selected rows' DataRow.
            e.AppendLoadFieldList.Add("FIsPayment");

            string ApplyOrgs = "";//申请组织-门店
            string SamePeriodDate = "";//同期日期
            string key = string.Empty;//表体主键
            // Matching is done by bill id unless a material-group SQL fragment is passed. In that
            // case it matches by entry id, because that fragment works at entry level.
            string fieldKey = "FID";
            object ApplyOrgsObj = ((DynamicFormOpenParameter)this.ListView.OpenParameter).GetCustomParameter("ApplyOrgs");
            if (ApplyOrgsObj != null)
                ApplyOrgs = ApplyOrgsObj.ToString();

            object SamePeriodDateObj = ((DynamicFormOpenParameter)this.ListView.OpenParameter).GetCustomParameter("SamePeriodDate");
            if (SamePeriodDateObj != null)
                SamePeriodDate = SamePeriodDateObj.ToString();

            object SqlWhereMaterialGroup = ((DynamicFormOpenParameter)this.ListView.OpenParameter).GetCustomParameter("SqlWhereMaterialGroup");
            if (SqlWhereMaterialGroup != null && SqlWhereMaterialGroup.ToString() != "")
            {
                // The fragment is inserted verbatim after the table alias A in the subqueries
                // below.
                key = SqlWhereMaterialGroup.ToString();
                fieldKey = "FENTRYID";
            }

            // The filter is added only when both organizations and a same-period date are passed;
            // otherwise the list is not narrowed here.
            if (ApplyOrgs != "" && SamePeriodDate != "")
            {
                // The value "LastDate" selects each organization's latest audited application day
                // instead of a fixed date.
                if (SamePeriodDate == "LastDate")
                {

                    // The inner query finds, per application organization, the latest
                    // FAPPLICATIONDATE among audited (status C) bills. The outer query keeps
                    // audited bills of the listed organizations whose date falls on that same
                    // calendar day, since DATEDIFF in days equals 0. For example, org 1 with
                    // latest date day D keeps only its bills dated D.
                    e.AppendQueryFilter(string.Format(@" t1.{2} IN (SELECT {2} FROM T_SCMS_ApplyGools A 
                    INNER JOIN (SELECT  MAX(FAPPLICATIONDATE) AS LastDate,FAPPLICATIONORGID FROM T_SCMS_ApplyGools A {1} WHERE A.FDOCUMENTSTATUS='C' GROUP BY FAPPLICATIONORGID )T
                    ON A.FAPPLICATIONORGID=T.FAPPLICATIONORGID AND DATEDIFF(DD,LastDate,A.FAPPLICATIONDATE)=0 
                    {1} where A.FAPPLICATIONORGID IN({0}) AND A.FDOCUMENTSTATUS='C' )", ApplyOrgs, key, fieldKey));

                }
                else
                {
                    // Any other value is taken as a date and quote-escaped before it is embedded
                    // in the timestamp literals.
                    string safeDate = SamePeriodDate.Replace("'", "''");
                    // Bills are kept from d 00:00:00 inclusive up to d 23:59:59 exclusive, using
                    // ODBC {ts'...'} literals, for a passed date d.
                    e.AppendQueryFilter(string.Format(@" t1.{4} IN ( SELECT {4} FROM T_SCMS_ApplyGools A {3}
                    where A.FDOCUMENTSTATUS='C' AND FAPPLICATIONORGID IN({0}) AND FAPPLICATIONDATE >={1} AND FAPPLICATIONDATE <{2}) ", ApplyOrgs, $"{{ts'{safeDate} 00:00:00'}}", $"{{ts'{safeDate} 23:59:59'}}", key, fieldKey));
                }
            }
        }

        /// <summary>
        /// 操作之后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            switch (e.Operation.Operation)
            {
                case "MergeBill":
                    // When the checks fail, the operation is marked unsuccessful and its own
                    // message is suppressed, because SatisfyBillMergeConditions has already shown
                    // a specific error.
                    if (this.SatisfyBillMergeConditions())
                    {
                        MergeBill();
                    }
                    else
                    {
                        e.ExecuteResult = false;
                        e.OperationResult.IsShowMessage = false;
                    }
                    break;
                case "SplitBill":
                    SplitBill();
                    break;
            }
        }


        #region 单据合并
        /// <summary>
        /// 单据合并要满足的条件
        /// </summary>
        /// <returns></returns>
        private bool SatisfyBillMergeConditions()
        {
            ListSelectedRowCollection selectedRows = this.ListView.SelectedRowsInfo;
            // Merging needs at least two selected primary key values.
            if (selectedRows.GetPrimaryKeyValues().Length < 2)
            {
                this.View.ShowErrMessage("", ResManager.LoadKDString("请选择2张以上的申请单记录进行合并！", "016061000000930", SubSystemType.SCM));
                return false;
            }
            const string DocumentStatus = "FDocumentStatus,FCancelStatus,FBillTypeID,FApplicationOrgId";
            // Reads the status, cancel status, bill type and application organization of every
            // selected bill in one query.
            QueryBuilderParemeter para = new QueryBuilderParemeter();
            para.FormId = "DE_SCMS_ApplyGools";
            para.SelectItems = SelectorItemInfo.CreateItems(DocumentStatus);
            para.FilterClauseWihtKey = string.Format("FID in ({0})", string.Join(",", selectedRows.GetPrimaryKeyValues()));
            DynamicObjectCollection objs = QueryServiceHelper.GetDynamicObjectCollection(this.Context, para);
            // 判断非创建状态或已作废的申请单
            var count = 0;
            // Rejects the merge if any bill is not in Create status ("A") or has a cancel status
            // other than not-cancelled ("A").
            count = objs.Where(p => !DECommon.StringEqualsOrdinalIgnoreCase(p["FDocumentStatus"], Status.Create)
                || !DECommon.StringEqualsOrdinalIgnoreCase(p["FCancelStatus"], CancelStatus.NoInvalid)).Count();
            if (count > 0)
            {
                this.View.ShowErrMessage("", ResManager.LoadKDString("创建、且未作废的申请单才允许合并，请重新选择！", "016061000000931", SubSystemType.SCM));
                return false;
            }
            count = 0;
            // 是否相同单据类型。
            count = objs.Select(p => p["FBillTypeID"]).Distinct().Count();
            if (count > 1)
            {
                this.View.ShowErrMessage("", ResManager.LoadKDString("单据类型相同的申请单才能进行合并，请重新选择！", "016061000000932", SubSystemType.SCM));
                return false;
            }
            count = 0;
            // 是否相同申请组织
            count = objs.Select(p => p["FApplicationOrgId"]).Distinct().Count();
            if (count > 1)
            {
                this.View.ShowErrMessage("", ResManager.LoadKDString("申请组织相同的申请单才能进行合并，请重新选择！", "016061000000933", SubSystemType.SCM));
                return false;
            }


            var isHasReqSubtrace = false;
            //是否存在需求跟踪
            if (isHasReqSubtrace)
            {
                this.View.ShowErrMessage("", ResManager.LoadKDString("门店要货申请单存在需求跟踪，不能进行合并!", "016061000000934", SubSystemType.SCM));
                return false;
            }

            return true;
        }

        /// <summary>
        /// 根据选中行调用申请单合并服务
        /// </summary>
        private void MergeBill()
        {
            DECommon.GetListSelectRowsData(this, "DE_SCMS_ApplyGools");

            List<ConvertRuleElement> rules = ConvertServiceHelper.GetConvertRules(this.View.Context, "DE_SCMS_ApplyGools", "DE_SCMS_ApplyGools");
            // Uses only the self-to-self conversion rule with this fixed key. Without it the merge
            // stops with a message.
            ConvertRuleElement rule = rules.FirstOrDefault(t => t.Key == "34781510-512e-4861-8cc6-10e67dd4c5fe");
            // 如果没有启用申请单自己到申请单的单据转换规则则不允许合并。
            if (rule == null || rules.Count == 0)
            {
                this.View.ShowMessage(ResManager.LoadKDString("请先启用单据转换流程！", "016061000000935", SubSystemType.SCM));
                return;
            }
            //从ListSelectedRow中复制出来，作为参数
            ListSelectedRowCollection newCol = new ListSelectedRowCollection();
            // Each selected row is copied keeping its primary key, row key and form id, and the
            // copy is passed to the merge service instead of the live selection.
            foreach (ListSelectedRow oldRow in this.ListView.SelectedRowsInfo)
            {
                ListSelectedRow newRow = new ListSelectedRow(oldRow.PrimaryKeyValue, string.Empty, oldRow.RowKey, oldRow.FormID);
                newCol.Add(newRow);
            }
            
            // Mode "M" merges, with empty entry table and field names. The first returned object
            // is taken as the new bill.
            DynamicObject[] newObjs = MergeOrSplitBillServiceHelper.AskGoodsMergeOrSplitBill(this.Context, rule, this.ListView.BillBusinessInfo, newCol, "M", "", "");

            // 调用服务刷新列表
            this.ListView.Refresh();
            this.View.ShowNotificationMessage(ResManager.LoadKDString("单据合并成功! 新单单据编码是", "016061000000936", SubSystemType.SCM) + newObjs[0]["BillNo"].ToString());
        }
        #endregion

        #region 单据拆分
        /// <summary>
        /// 单据拆分
        /// </summary>
        private void SplitBill()
        {
            //  如果选择多张单据则提示不能同时对多张申请单进行拆分
            ListSelectedRowCollection selectedRows = this.ListView.SelectedRowsInfo;
            // Exactly one bill may be split. Entry rows selected from that bill choose what moves
            // to the new bill.
            if (selectedRows.GetPrimaryKeyValues().Length != 1)
            {
                this.View.ShowErrMessage("", ResManager.LoadKDString("不允许同时对多张申请单进行拆分，请重新选择。", "016061000000937", SubSystemType.SCM));
                return;
            }
            long intid;
            // A key that does not parse leaves intid at 0, and that value is passed on to the
            // status lookup.
            long.TryParse(selectedRows[0].PrimaryKeyValue, out intid);
            // Statuses Z, B and C stop the split below; any other status, such as A or D,
            // continues.
            string BillStatus = DistributionServiceHelper.GetBillStatus(this.Context, intid);
            // 如果当前单据为暂存就不允许进行拆分
            if (BillStatus.Equals(Status.ZanCun))
            {
                this.View.ShowMessage(ResManager.LoadKDString("暂存不允许拆分", "016061000000938", SubSystemType.SCM));
                return;
            }
            // 如果当前单据在审核中就不允许进行拆分
            if (BillStatus.Equals(Status.Audit))
            {
                this.View.ShowMessage(ResManager.LoadKDString("审核中不允许拆分", "016061000000939", SubSystemType.SCM));
                return;
            }

            // 如果当前单据已经审核就不允许进行拆分
            if (BillStatus.Equals(Status.Audited))
            {
                this.View.ShowMessage(ResManager.LoadKDString("已审核不允许拆分", "016061000000940", SubSystemType.SCM));
                return;
            }

            // Total entry rows of the bill, compared with the number of selected entry rows.
            int EntryEntityRowNum = DistributionServiceHelper.GetPURReqEntryEntryRowNum(this.Context, intid);

            //如果所选中行的数据等于当前单据的总记录数，也就是把当前单据的所有记录行数都拆分
            //这种情况则提示，拆分时至少要保留一行
            if (selectedRows.GetEntryPrimaryKeyValues().Length >= EntryEntityRowNum)
            {
                this.View.ShowErrMessage("", ResManager.LoadKDString("不允许对一张单据的所有记录行进行拆分。", "016061000000941", SubSystemType.SCM));
                return;
            }

            List<ConvertRuleElement> rules = ConvertServiceHelper.GetConvertRules(this.View.Context, "DE_SCMS_ApplyGools", "DE_SCMS_ApplyGools");
            // A different fixed rule key from the merge rule, checked the same way.
            ConvertRuleElement rule = rules.FirstOrDefault(t => t.Key == "2bec781b-e0b0-4b55-8d3b-8039cda1a2e4");
            // 如果没有启用申请单自己到申请单的单据转换规则则不允许拆分。
            if (rule == null || rules.Count == 0)
            {
                this.View.ShowMessage(ResManager.LoadKDString("请先启用单据转换流程！", "016061000000935", SubSystemType.SCM));
                return;
            }
            EntryEntity entity = ListView.BillBusinessInfo.GetEntryEntity("FEntity");
            // Mode "S" is given the entry table name and FEntryID so the service can identify
            // which entry rows to move. It receives the original selection.
            DynamicObject[] newObjs = MergeOrSplitBillServiceHelper.AskGoodsMergeOrSplitBill(this.Context, rule, this.ListView.BillBusinessInfo, selectedRows, "S", entity.TableName, "FEntryID");
            // 调用服务刷新列表
            this.ListView.Refresh();
            this.View.ShowNotificationMessage(ResManager.LoadKDString("单据拆分成功! 新单单据编码是", "016061000000942", SubSystemType.SCM) + newObjs[0]["BillNo"].ToString());
        }
        #endregion

        /// <summary>
        /// 按钮单击事件
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey)
            {
                case "tbBusinessPush":
                    if (this.ListView.SelectedRowsInfo.GetPrimaryKeyValues().Length > 1)
                    {
                        // When more than one bill is selected, ToLookup groups them by bill type.
                        // More than one group cancels the push.
                        if (this.ListView.SelectedRowsInfo.ToLookup(obj => obj.BillTypeID).Count() > 1)
                        {
                            e.Cancel = true;
                            this.View.ShowErrMessage(ResManager.LoadKDString("不能同时选择多单据类型下推！", "016061000000929", SubSystemType.SCM));
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// 是否存在付款与非付款的申请单
        /// </summary>
        /// <returns></returns>
        private bool IsPaymentDifferent()
        {
            // True when the selected rows include both paying and non-paying bills, meaning
            // FIsPayment yields two groups.
            return this.ListView.SelectedRowsInfo.ToLookup(e => Convert.ToBoolean(e.DataRow["FIsPayment"])).Count() > 1;
        }

        /// <summary>
        /// 转换窗体排序
        /// </summary>
        /// <param name="e"></param>
        private void SortConvertOpForm(Kingdee.BOS.Core.List.PlugIn.Args.ShowConvertOpFormEventArgs e)
        {
            // Ordering applies only to push. Other conversion operations keep their list as given.
            if (e.ConvertOperation != FormOperationEnum.Push) return;

            Dictionary<string, int> formSort = new Dictionary<string, int>();
            formSort.Add("AP_REFUNDBILL", 1); //付款退款
            formSort.Add("JALMEREN_RefundApply", 2); //退款申请单
            formSort.Add("AP_PAYBILL", 3); //付款单
            formSort.Add("DE_SCMH_ApplyGoodsSum", 4); //统配订货合单
            formSort.Add("AR_REFUNDBILL", 5); // 退款
            formSort.Add("PUR_PurchaseOrder", 6); //采购订单
            formSort.Add("AR_RECEIVEBILL", 7); // 收款单
            formSort.Add("SAL_OUTSTOCK", 8); //统配出库单

            var Bills = e.Bills as List<ConvertBillElement>;
            // The comparator returns 1 when x ranks lower, so the order is by descending rank:
            // SAL_OUTSTOCK (8) comes first and AP_REFUNDBILL (1) comes last among listed forms.
            // Unlisted forms get 0 from TryGetValue and end up after all listed ones. List.Sort is
            // not stable, so forms with equal rank may change relative order.
            Bills.Sort((x, y) =>
            {
                formSort.TryGetValue(x.FormID, out int xValue);
                formSort.TryGetValue(y.FormID, out int yValue);
                if (xValue < yValue) return 1;
                if (xValue == yValue) return 0;
                else return -1;
            });
        }

        #region 参数定义

        /// <summary>
        /// Document status codes compared against FDocumentStatus and against the value from
        /// GetBillStatus.
        /// </summary>
        struct Status
        {
            public static string ZanCun = "Z";//暂存
            public static string Create = "A";//创建
            public static string Audit = "B";//审核中
            public static string Audited = "C";//已审核
            public static string ReAudit = "D";//重新审核
        }

        /// <summary>
        /// Cancel status codes compared against FCancelStatus during the merge check.
        /// </summary>
        struct CancelStatus
        {
            public static string NoInvalid = "A";//未作废
            public static string Invalid = "B";//已作废
        }

        /// <summary>
        /// Set only in AfterBindData and never reset, so it keeps its value for the life of this
        /// plug-in instance.
        /// </summary>
        private bool isFromSamePeriod;
        #endregion
    }
}
