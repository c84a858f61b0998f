/*
 * Serves the third-party payment reconciliation report by handling two toolbar buttons and one row
 * button. The differences button opens a floating form and passes it the filter's date range and
 * the set of filtered organization IDs. The reconcile button keeps the checked rows that pass the
 * state and quantity rules, turns them into ThirdReconciliateInfo records and opens a
 * reconciliation tab. When that tab returns isReconciliate true, the report refreshes. A database
 * parameter decides whether rows with zero POS quantity are kept, and the row button opens the
 * matching third-party record bill read-only.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;

namespace IxbeNo.DE.Dining.Report.PlugIn
{

    [Description("第三方支付对账报表表单插件")]
    public class ThirdReconciliateRptEdit : AbstractSysReportPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // The base handler runs first, so the platform's own toolbar handling happens before
            // the custom keys below.
            base.BarItemClick(e);
            try
            {
                // The key is upper-cased before matching, so every case label must be written in
                // upper case.
                switch (e.BarItemKey.ToUpperInvariant())
                {
                    case "JALMEREN_TBDIFFER":  // 差异记录

                        // An empty or missing grid blocks the differences form, even though the
                        // form itself is driven by the filter and not by the grid rows.
                        if (SysReportView.Model.DataSource == null || SysReportView.Model.DataSource.Rows.Count <= 0)
                        {
                            this.View.ShowErrMessage("无差异数据！");
                            return;
                        }

                        // 本地过滤条件
                        var dt = SysReportModel.FilterParameter.CustomFilter;
                        // The dates come from the filter's custom filter object rather than the
                        // grid; Convert.ToDateTime turns a null value into DateTime.MinValue.
                        DateTime BeginDate = Convert.ToDateTime(dt["FBeginDate"]);
                        DateTime EndDate = Convert.ToDateTime(dt["FEndDate"]);

                        // The HashSet drops duplicate organization IDs. If FOrgid is not a
                        // collection, the foreach throws and the outer catch reports it.
                        HashSet<int> forgidList = new HashSet<int>();
                        foreach (DynamicObject item in dt["FOrgid"] as DynamicObjectCollection)
                        {
                            forgidList.Add(Convert.ToInt32(item["FOrgid_Id"]));
                        }

                        var showParameter = new DynamicFormShowParameter();
                        showParameter.ParentPageId = this.View.OpenParameter.FormId;
                        showParameter.OpenStyle.ShowType = ShowType.Floating;
                        // A new sequential GUID per click gives each opened form its own page, so
                        // repeated clicks open separate pages.
                        showParameter.PageId = SequentialGuid.NewGuid().ToString();
                        showParameter.FormId = "JALMEREN_DifferRecordDeal";
                        // Dates travel as ToShortDateString text, so the time part is dropped and
                        // the format follows the current culture.
                        showParameter.CustomParams.Add("BeginDate", BeginDate.ToShortDateString());
                        showParameter.CustomParams.Add("EndDate", EndDate.ToShortDateString());
                        // 父窗体
                        showParameter.CustomParams.Add("ParentFormId", this.View.OpenParameter.FormId);
                        // 复杂类型：组织ID明细
                        showParameter.CustomComplexParams.Add("forgidList", forgidList);

                        this.View.ShowForm(showParameter);
                        break;

                    case "TBRECONCILIATE":  // 对账

                        // Only checked rows are used; when nothing is checked, the method returns
                        // without a message.
                        DataRow[] rows = SysReportView.SelectedDataRows;
                        if (rows == null || rows.Length == 0)
                        {
                            return;
                        }

                        // 本地过滤条件
                        var d = SysReportModel.FilterParameter.CustomFilter;
                        DateTime dBeginDate = Convert.ToDateTime(d["FBeginDate"]);
                        DateTime dEndDate = Convert.ToDateTime(d["FEndDate"]);

                        // By default a row needs a nonzero POS quantity, a nonzero platform
                        // transaction quantity and state "5", which the row button treats as not
                        // yet reconciled. For example, a row with FPosQty 0, FTransactionFlowQty 3
                        // and state "5" is dropped here.
                        var availableRows = rows.Where(x => Convert.ToDecimal(x["FPosQty"]) != 0
                                                            && Convert.ToDecimal(x["FTransactionFlowQty"]) != 0
                                                            && x["FDifferState"].ToString() == "5");
                        // When the parameter is on, the POS quantity test is removed, so the
                        // example row above is kept. The query is lazy and runs once for Count and
                        // again in the foreach.
                        if (GetThirdReconciliateParam())
                        {
                            availableRows = rows.Where(x => Convert.ToDecimal(x["FTransactionFlowQty"]) != 0
                                                            && x["FDifferState"].ToString() == "5");
                        }

                        int count = availableRows.Count();

                        if (count == 0)
                        {
                            this.View.ShowErrMessage("勾选的数据剔除掉pos账单为空、平台交易数据为空、已对账数据后的条数为0，请核对数据！");

                            return;
                        }

                        List<ThirdReconciliateInfo> listInfo = new List<ThirdReconciliateInfo>();
                        foreach (DataRow item in availableRows)
                        {
                            var info = new ThirdReconciliateInfo();
                            // Each record carries the organization, the business date as a short
                            // date string and the settle type code and name; the child form
                            // receives the whole list through CustomComplexParams.
                            info.FORGID = Convert.ToInt32(item["FOrgid"]);
                            info.FORGNAME = item["forgidname"].ToString();
                            info.FSHOPDATE = Convert.ToDateTime(item["FDate"]).ToShortDateString();
                            info.FSETTLETYPE = Convert.ToInt32(item["FSettleTypeCode"]);
                            info.FSETTLENAME = item["fsettletypename"].ToString();

                            listInfo.Add(info);
                        }

                        //弹出对账窗体
                        var reconcilingShowParameter = new DynamicFormShowParameter();
                        reconcilingShowParameter.ParentPageId = this.View.PageId;
                        reconcilingShowParameter.OpenStyle.ShowType = ShowType.MainNewTabPage;
                        reconcilingShowParameter.PageId = SequentialGuid.NewGuid().ToString();
                        reconcilingShowParameter.FormId = "JALMEREN_TALNOVEL_BillReconciliating";
                        reconcilingShowParameter.CustomParams.Add("BeginDate", dBeginDate.ToShortDateString());
                        reconcilingShowParameter.CustomParams.Add("EndDate", dEndDate.ToShortDateString());
                        // ParentFormId here is a fixed form ID, whereas the differences branch
                        // passes the view's own FormId.
                        reconcilingShowParameter.CustomParams.Add("ParentFormId", "JALMEREN_ThirdReconciliateRpt");
                        // 复杂类型：组织ID明细
                        reconcilingShowParameter.CustomComplexParams.Add("ThirdReconciliateInfoList", listInfo);

                        // The callback runs when the reconciliation tab closes, and ReturnData is
                        // null when nothing was returned.
                        this.View.ShowForm(reconcilingShowParameter, result =>
                        {
                            var backResult = result.ReturnData;

                            if (backResult != null)
                            {
                                //result.ReturnData为子窗口返回的参数
                                Type type = backResult.GetType();
                                // The returned object must expose a public isReconciliate
                                // property; otherwise GetProperty yields null and GetValue throws.
                                var value = type.GetProperty("isReconciliate").GetValue(backResult, null);
                                // Only a true value refreshes the report, by clicking tbRefresh,
                                // which reruns the query with the current filter.
                                if (Convert.ToBoolean(value))
                                {
                                    // 刷新，走一遍带有过滤条件的查询
                                    (this.View as IDynamicFormViewService).MainBarItemClick("tbRefresh");
                                }
                            }
                        });

                        break;

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception in either branch shows one generic message; only ex.Message is
                // written to the log.
                this.View.ShowErrMessage("对账按钮事件出错！");
                Logger.Error("交易对账", ex.Message);
            }
        }

        /// <summary>
        /// Opens the third-party record bill behind a report row when its FQUERYDETAIL button is
        /// clicked.
        /// </summary>
        public override void EntryButtonCellClick(EntryButtonCellClickEventArgs e)
        {
            base.EntryButtonCellClick(e);

            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FQUERYDETAIL":
                    // A row of -1 is ignored. Otherwise the code reads Rows[e.Row - 1], so e.Row 3
                    // reads DataTable row 2.
                    if (e.Row == -1)
                        return;
                    int orgid = Convert.ToInt32(SysReportView.Model.DataSource.Rows[e.Row - 1]["FOrgid"]);
                    string fShopDate = Convert.ToDateTime(SysReportView.Model.DataSource.Rows[e.Row - 1]["FDate"]).ToShortDateString();
                    int settleType = Convert.ToInt32(SysReportView.Model.DataSource.Rows[e.Row - 1]["FSettleTypeCode"]);

                    // State "5" rows have no record to open, so the lookup is skipped.
                    if (SysReportView.Model.DataSource.Rows[e.Row - 1]["FDifferState"].ToString() == "5")
                    {
                        this.View.ShowErrMessage("该记录未对账，无明细可查！");
                        return;
                    }

                    // 查询
                    string sql = @"SELECT  Fid,fformid FROM T_TALNOVEL_ThirdRetRecord p
                   WHERE p.FShopDate = @FShopDate  AND p.FOrgId = @FOrgId AND FSETTLETYPE = @FSettleType";

                    // The record is matched on organization, settle type and shop date; the date
                    // is compared as the same short date string built above.
                    var sltRetRecord = DBUtils.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text,
                        new SqlParam("@FShopDate", KDDbType.String, fShopDate),
                        new SqlParam("@FOrgId", KDDbType.Int32, orgid),
                        new SqlParam("@FSettleType", KDDbType.Int32, settleType));
                    // When no record matches, a message is shown; when several match, only the
                    // first row's form ID and primary key are used.
                    if (sltRetRecord == null || sltRetRecord.Count() == 0)
                    {
                        this.View.ShowErrMessage("未查询到第三方对账记录单！,请确认单据是否存在！");
                        return;
                    }

                    //查询第三方对账记录单
                    QueryThirdReconciliateRecord(sltRetRecord[0]["fformid"].ToString(), sltRetRecord[0]["Fid"].ToString());
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 是否剔除pos账单为空的差异明细
        /// </summary>
        /// <returns></returns>
        private bool GetThirdReconciliateParam()
        {
            // Stays false when the parameter table has no row.
            bool result = false;

            // Takes the first row with a non-null fid; with no ORDER BY, the database decides
            // which row comes first when several exist.
            string sql = string.Format(@"select FIsPosNullCbx from  T_TALNOVEL_ThirdRecParam where fid IS NOT null");
            var _list = DBUtils.ExecuteDynamicObject(this.Context, sql);

            if (_list.Count() > 0)
            {
                // Only the stored value "1" counts as checked; null or any other value gives
                // false.
                result = _list[0]["FIsPosNullCbx"] != null && _list[0]["FIsPosNullCbx"].ToString() == "1";
            }

            return result;
        }

        /// <summary>
        /// Ignores the FormResult and refreshes the report through the same tbRefresh click used
        /// after reconciliation.
        /// </summary>
        protected void AfterShowLock(FormResult result)
        {
            // 刷新，走一遍带有过滤条件的查询
            (this.View as IDynamicFormViewService).MainBarItemClick("tbRefresh");
        }

        /// <summary>
        ///  第三方对账记录单
        /// </summary>
        /// <param name="formId"></param>
        /// <param name="pkId"></param>
        private void QueryThirdReconciliateRecord(string formId, string pkId)
        {
            // VIEW status opens the bill read-only; the form ID comes from the record's fformid
            // column, so the bill type follows the stored record.
            var showParameter = new BillShowParameter();
            showParameter.Status = OperationStatus.VIEW;
            showParameter.OpenStyle.ShowType = ShowType.Floating;
            showParameter.FormId = formId;
            showParameter.PKey = pkId;
            this.View.ShowForm(showParameter);
        }
    }
}
