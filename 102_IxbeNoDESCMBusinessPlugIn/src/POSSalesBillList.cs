/*
 * Adds button handling and operation checks to the POS sales bill list. BarItemClick routes three
 * buttons. The revise button opens the revise dialog, then checks and revises each
 * organization/date pair it returns. The delete button is cancelled unless ifDeleteAllDayData
 * passes. A third button opens a floating form that refreshes the list when it closes.
 * BeforeDoOperation guards the push operation: it rejects mixed bill types, bills dated on or
 * before their organization's latest stock close date, and organizations whose warehouse setup is
 * incomplete, gathering every message before cancelling.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common;
using IxbeNo.DE.Common.BusinessEntity;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.ServiceHelper.Stock;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.SCM.Business.PlugIn {
    [Description("POS销售单列表插件")]
    public class POSSalesBillList : AbstractListPlugIn {
        /// <summary>
        /// Rebuilt each time the revise dialog returns data and passed to ShowOperateResult; it
        /// holds one entry per organization/date pair.
        /// </summary>
        private OperateResultCollection opResultList;
        public override void BarItemClick(BarItemClickEventArgs e) {
            base.BarItemClick(e);

            switch (e.BarItemKey) {
                case "tbRevise":
                    Revise(e);
                    break;
                case "tbDelete":
                    ListSelectedRowCollection listSelectedRowCollection = this.ListView.SelectedRowsInfo;
                    // Cancels with a prompt when nothing is selected, so the delete checks never
                    // receive an empty key list.
                    if (listSelectedRowCollection.Count <= 0) {
                        this.View.ShowMessage("请勾选需要操作的数据！");
                        e.Cancel = true; return;
                    }
                    string[] pks = listSelectedRowCollection.GetPrimaryKeyValues();
                    // ifDeleteAllDayData returns true when a rule fails, and that value becomes
                    // e.Cancel directly; false lets the delete continue.
                    e.Cancel = ifDeleteAllDayData(listSelectedRowCollection.Count, pks);
                    break;
                case "tbTakeoutOrderToFoodSalesBill":
                    DynamicFormShowParameter para = new DynamicFormShowParameter();
                    para.ParentPageId = this.View.PageId;
                    para.OpenStyle.ShowType = ShowType.Floating;
                    // A new GUID page id is generated on every click.
                    para.PageId = SequentialGuid.NewGuid().ToString();
                    para.FormId = "JALMEREN_TakeoutOrderToFoodSaleBill";
                    // AfterShowLock runs when the floating form returns and clicks the list's
                    // refresh button.
                    this.View.ShowForm(para, new Action<FormResult>(this.AfterShowLock));
                    break;
            }
        }

        public override void BeforeDoOperation(BeforeDoOperationEventArgs e) {
            base.BeforeDoOperation(e);
            // The operation code is upper-cased before matching, so any casing of push reaches the
            // same case.
            switch (e.Operation.FormOperation.Operation.ToUpper()) {
                case "PUSH":
                    if (ListView.SelectedRowsInfo.GetPrimaryKeyValues().Length > 1) { //多选
                        // Grouping by BillTypeID gives more than one group when the types differ;
                        // for example, two rows of type A and one of type B give two groups, and
                        // the push is cancelled.
                        if (ListView.SelectedRowsInfo.ToLookup(obj => obj.BillTypeID).Count > 1) {
                            e.Cancel = true;
                            ListView.ShowErrMessage("不能同时选择多单据类型下推！");
                            return;
                        }
                    }
                    if (ListView.SelectedRowsInfo.GetPrimaryKeyValues().Length > 0) {
                        var selectedIds = ListView.SelectedRowsInfo.GetPrimaryKeyValues();
                        // Joins each selected bill to the latest STK close date of its
                        // organization and returns bills whose business date is on or before it,
                        // so any row blocks the push; organizations with no close profile give no
                        // row and pass.
                        string strSql = string.Format(
                            @"SELECT DISTINCT FBILLNO FROM T_TALNOVEL_POSSalesBill a 
                                            INNER JOIN (SELECT forgid, max(fclosedate) as fclosedate from t_stk_closeprofile where fcategory = 'STK' group by forgid) b ON a.FORGID=b.forgid AND a.FBUSINESSDATE <= b.fclosedate
                                             where fid in ({0})", string.Join(",", selectedIds));

                        var rets = DBUtils.ExecuteDynamicObject(this.Context, strSql);
                        if (rets.Count > 0) {
                            var billNoList = new List<string>();
                            foreach (var item in rets) {
                                billNoList.Add(item["FBILLNO"].ToString());
                            }
                            ListView.ShowErrMessage(string.Format("单据编号为{0}的单据营业日期超过当前组织的库存关账日期，不可下推！", string.Join(",", billNoList)));
                            e.Cancel = true;
                            return;
                        }
                    }

                    // Loads organization, department name and the department's stock field for the
                    // selected bills, then groups them by organization id, with 0L given as the
                    // default.
                    var query = new QueryBuilderParemeter();
                    query.FormId = View.BillBusinessInfo.GetForm().Id;
                    query.SelectItems = SelectorItemInfo.CreateItems("FID,FOrgId,FDeptId");
                    query.FilterClauseWihtKey = string.Format("FID in ({0})", string.Join(",", ListView.SelectedRowsInfo.GetPrimaryKeyValues()));
                    query.SelectItems.Add(new SelectorRefItemInfo("FOrgId.FName") { PropertyName = "FOrgId_Name" });
                    query.SelectItems.Add(new SelectorRefItemInfo("FDeptId.FName") { PropertyName = "FDeptId_Name" });
                    query.SelectItems.Add(new SelectorRefItemInfo("FDeptId.FDeptStockID") { PropertyName = "FDeptId_Stock" });
                    var list = QueryServiceHelper.GetDynamicObjectCollection(this.Context, query);
                    var groups = list.GroupBy(p => CommonExpand.GetDynamicValue(p, "FOrgId", 0L));

                    var sb = new StringBuilder();
                    // Messages for all organizations accumulate in sb, so the user sees every
                    // problem at once instead of only the first.
                    foreach (var group in groups) {
                        //根据组织集获取委托库存组织
                        var invOrgId = OrganizationServiceHelper.GetOrgByBizRelationship(this.Context, group.Key, 2020L);
                        var orgName = CommonExpand.GetDynamicValue<string>(group.First(), "FOrgId_Name");
                        // When no relationship is found, only departments with an empty
                        // FDeptId_Stock are reported; names are de-duplicated, so two bills from
                        // one department give one entry.
                        if (invOrgId == null || invOrgId.Count() == 0) { //判断是否有委托关系
                            //若没有，判断是否维护仓库：取部门上维护的库存组织
                            var depts = group.Where(p => p["FDeptId_Stock"] == null)
                                .Select(p => CommonExpand.GetDynamicValue<string>(p, "FDeptId_Name")).Distinct().ToList();
                            if (depts.Count > 0) {
                                sb.AppendFormat("组织【{0}】中部门【{1}】未维护仓库信息，请确认！", orgName, string.Join("】,【", depts));
                            }
                        } else {
                            // Only the first organization returned by the relationship lookup is
                            // used.
                            var orgId = Convert.ToInt64(invOrgId[0]);
                            var stockId = StockServiceHelper.GetStockID(this.Context, orgId, group.Key);
                            // A non-positive stock id means no warehouse was found, so this
                            // group's bills are checked for materials without a default warehouse.
                            // The receiving organization name comes from the first returned
                            // material.
                            if (stockId <= 0) {
                                var billIds = group.Select(p => CommonExpand.GetDynamicValue<long>(p, "FID", 0L)).ToList();
                                //找到已经委托扣料但是没有设置受托组织对应仓库的物料，然后负责物料的领料/生产用料清单的下推
                                var matInfoList = StockServiceHelper.GetNonDefaultStockMat(this.Context, orgId, billIds);
                                if (matInfoList != null && matInfoList.Count != 0) {
                                    var invOrgName = CommonExpand.GetDynamicValue<string>(matInfoList.First(), "OrgName");
                                    sb.AppendLine(string.Format("组织【{0}】已设置委托扣库，但未设置受托组织【{1}】下对应组织为自己的仓库!", orgName, invOrgName));
                                    sb.AppendLine(string.Format("且受托组织【{0}】下物料【{1}】未设置默认仓库!", invOrgName, string.Join(",", matInfoList.Select(p => CommonExpand.GetDynamicValue<string>(p, "MatNumber")))));
                                }
                            }

                        }
                    }
                    // Cancelling waits until every group is checked; an empty builder lets the
                    // push proceed.
                    if (sb.Length > 0) {
                        e.Cancel = true;
                        this.View.ShowErrMessage(sb.ToString());
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns true, meaning cancel, when a delete rule fails, and shows that rule's message
        /// itself.
        /// </summary>
        private bool ifDeleteAllDayData(int selectRowsCount, string[] pkArray) {
            bool isHave = false;
            string sql = @"/*dialect*/ SELECT top 1 *  FROM t_talnovel_postopossalebill";
            var ret = DBUtils.ExecuteDynamicObject(this.Context, sql);
            // Both checks run only when t_talnovel_postopossalebill holds at least one row; otherwise
            // deleting is allowed.
            if (ret.Count > 0) {
                // Returns every bill that shares an organization and business date with any
                // selected bill. A count that differs from the selection means whole days were not
                // selected; for example, choosing 2 of 3 bills for one shop and day returns 3 rows
                // and blocks the delete.
                string sqlAllDay = string.Format(@"/*dialect*/ select c.FBUSINESSDATE,c.forgid from T_TALNOVEL_POSSalesBill c 
inner join
(select distinct a.FBUSINESSDATE,a.forgid from T_TALNOVEL_POSSalesBill a where  a.fid in ({0}))b on c.FBUSINESSDATE=b.FBUSINESSDATE and c.forgid = b.forgid ",
string.Join(",", pkArray.ToList<string>()));
                var retDataCount = DBUtils.ExecuteDynamicObject(this.Context, sqlAllDay);

                if (retDataCount.Count != selectRowsCount) {
                    if (retDataCount != null && retDataCount.Count > 0) {
                        isHave = true;
                        string msg = "手工删除食品销售清单时,必须勾选删除所选组织下同一营业日期内所有食品销售清单！";
                        this.View.ShowErrMessage(msg);
                        return isHave;
                    }
                }

                // Counts selected bills whose status is A, Z or D; a selected bill in any other
                // status makes the count smaller than the selection and blocks the delete.
                string sqlFDocumentStatus = string.Format(@"/*dialect*/ select count(*) from T_TALNOVEL_POSSalesBill where fid in ({0}) and FDocumentStatus  in ('A','Z','D')",
                    string.Join(",", pkArray.ToList<string>()));
                int retFdocumentStatus = DBUtils.ExecuteScalar<int>(this.Context, sqlFDocumentStatus, 0);
                if (retFdocumentStatus != selectRowsCount) {
                    isHave = true;
                    string msg = "当前选中数据包含审核中、已审核的数据，只能删除创建，暂存，重新审核状态的数据！";
                    this.View.ShowErrMessage(msg, "", MessageBoxType.Advise);
                }
            }
            return isHave;
        }

        /// <summary>
        /// Opens the revise dialog modally; all revising happens in the callback after the dialog
        /// closes.
        /// </summary>
        private void Revise(BarItemClickEventArgs e) {
            DynamicFormShowParameter para = new DynamicFormShowParameter();
            para.FormId = "JALMEREN_POSSalesBillRevise";
            para.OpenStyle.ShowType = ShowType.Modal;

            this.View.ShowForm(para, delegate (FormResult result) {
                // When ReturnData is null, nothing is revised and only the view is refreshed.
                if (result.ReturnData != null) {
                    var list = result.ReturnData as List<FoodSalesBillRevise>;
                    opResultList = new OperateResultCollection(); //新建集合
                    foreach (var item in list) {
                        var operateResult = new OperateResult();
                        operateResult.Name = "更新数据";
                        operateResult.PKValue = "Exists";

                        var forgid = item.Forgid;
                        var start = Convert.ToDateTime(item.FstartDate);
                        var forgname = item.Forgname;

                        //需先上传所有原始账单数据才能修正数据
                        if (!HasEndDay(this.Context, forgid, start)) {
                            var msg = string.Format("组织【{0}】营业日期【{1}】原始账单数据未上传完成！", forgname, start.ToShortDateString());
                            operateResult.Message = msg;
                            operateResult.SuccessStatus = false;
                            opResultList.Add(operateResult);
                            continue;
                        }

                        // Start and end are the same date, so only that single business day is
                        // checked.
                        Dictionary<long, string> pushBillDict = POSSalesBillServiceHelper.IsPushBills(this.Context, forgid, start, start);
                        if (pushBillDict.Count > 0) {
                            var pushBillStr = string.Join(",", pushBillDict.Values.ToArray());
                            var msg = string.Format("组织【{0}】营业日期【{1}】单据【{2}】已生成下游单据！", forgname, start.ToShortDateString(), pushBillStr);
                            operateResult.Message = msg;
                            operateResult.SuccessStatus = false;
                            opResultList.Add(operateResult);
                            continue;
                        }

                        // A false return is reported as another task still running, not as a data
                        // error.
                        if (FoodSalesBillServiceHelper.Revise(this.Context, forgid, start)) {
                            var msg = string.Format("组织【{0}】营业日期【{1}】更新数据成功！", forgname, start.ToShortDateString());
                            operateResult.Message = msg;
                            operateResult.SuccessStatus = true;
                            opResultList.Add(operateResult);

                        } else {
                            var msg = string.Format("当前有任务正执行，请稍后处理！", forgname, start.ToShortDateString());
                            operateResult.Message = msg;

                            operateResult.SuccessStatus = false;
                            opResultList.Add(operateResult);
                        }
                    }
                    // Results for all pairs are shown together in one batch tips dialog, then the
                    // list reloads.
                    this.View.ShowOperateResult(opResultList, "BOS_BatchTips");
                    ListView.Refresh();
                }
                this.View.Refresh();
            });

        }

        /// <summary>
        /// True only when POS_BILL has a row with ISENDDAY='1' for the shop and day; when no row is
        /// found, the -1 default is returned and the result is false.
        /// </summary>
        private bool HasEndDay(Context ctx, int orgId, DateTime date) {
            string sql = string.Format(" SELECT TOP 1 ISENDDAY FROM POS_BILL WHERE ISENDDAY='1' AND  FSHOPID={0} AND SHOPDAY='{1}'", orgId, date.ToShortDateString());
            int returnValue = DBUtils.ExecuteScalar<int>(ctx, sql, -1);
            return returnValue == 1;
        }

        /// <summary>
        /// Callback for the floating form; clicking tbRefresh reloads the list after the form
        /// closes.
        /// </summary>
        protected void AfterShowLock(FormResult result) {
            this.View.MainBarItemClick("tbRefresh");
        }
    }
}
