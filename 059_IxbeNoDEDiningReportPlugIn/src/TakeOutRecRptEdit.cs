/*
 * Handles toolbar and row-button clicks on the take-out bill reconciliation report. The difference
 * button opens JALMEREN_DifferRecordDeal in a new tab, passing it the filter's dates and
 * organization IDs. The reconcile button turns the qualifying checked rows into TakeOutRecInfo
 * objects and opens JALMEREN_TALNOVEL_BillReconciliating modally, with
 * JALMEREN_TakeOutReconciliateRpt as the parent form. The report reloads when that form returns
 * success. The detail cell button looks up t_TALNOVEL_TakeOutRetRecord by shop date, organization
 * and channel, and opens the found bill through QueryThirdReconciliateRecord.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS;
using IxbeNo.DE.Business;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;

namespace IxbeNo.DE.Dining.Report.PlugIn
{
    /// <summary>
    /// 外卖账单对账报表表单插件
    /// </summary>
    [Description("外卖账单对账报表表单插件")]
    public class TakeOutRecRptEdit : AbstractSysReportPlugIn
    {
        /// <summary>
        /// Calls the base handler first, then gives the same arguments to
        /// DECommon.VirifyWMDDGLFeature before the report opens.
        /// </summary>
        public override void PreOpenForm(PreOpenFormEventArgs e)
        {
            base.PreOpenForm(e);
            DECommon.VirifyWMDDGLFeature(e);
        }

        /// <summary>
        /// 按钮单击事件
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            try
            {
                // Upper-casing with the invariant culture makes the key match the case labels
                // whatever its casing; unmatched keys get only the base handling.
                switch (e.BarItemKey.ToUpperInvariant())
                {
                    case "JALMEREN_TBDIFFER":
                        {
                            //1、获取参数
                            if (SysReportView.Model.DataSource == null || SysReportView.Model.DataSource.Rows.Count <= 0)
                            {
                                // Shown when the report has no data source or no rows; the
                                // difference form is then not opened.
                                View.ShowErrMessage("无差异数据！", "");
                                return;
                            }
                            // Values come from the filter behind the current report rather than
                            // from the grid, so the difference form covers the whole queried
                            // range.
                            var filter = SysReportModel.FilterParameter.CustomFilter;
                            var beginDate = Convert.ToDateTime(filter["FBeginDate"]);
                            var endDate = Convert.ToDateTime(filter["FEndDate"]);
                            // Duplicate organization IDs collapse in the set; for example,
                            // FOrgid_Id values 7, 9 and 7 yield {7, 9}.
                            HashSet<int> forgidList = new HashSet<int>();
                            foreach (DynamicObject item in filter["FOrgid"] as DynamicObjectCollection)
                            {
                                forgidList.Add(Convert.ToInt32(item["FOrgid_Id"]));
                            }
                            var formListPar = new DynamicFormShowParameter();
                            formListPar.ParentPageId = View.OpenParameter.FormId;
                            formListPar.OpenStyle.ShowType = ShowType.MainNewTabPage;
                            formListPar.PageId = SequentialGuid.NewGuid().ToString();
                            formListPar.FormId = "JALMEREN_DifferRecordDeal";
                            // Dates are sent as short-date text, without any time of day.
                            formListPar.CustomParams.Add("BeginDate", beginDate.ToShortDateString());
                            formListPar.CustomParams.Add("EndDate", endDate.ToShortDateString());
                            formListPar.CustomParams.Add("ParentFormId", View.OpenParameter.FormId);
                            formListPar.CustomComplexParams.Add("forgidList", forgidList);
                            View.ShowForm(formListPar, null);
                            break;
                        }
                        
                    //对账
                    case "TBRECONCILIATE":
                        {
                            var rowDatas = SysReportView.SelectedDataRows;
                            if (rowDatas == null || rowDatas.Length == 0)
                            {
                                // No checked rows means the click silently does nothing.
                                return;
                            }

                            var filter = SysReportModel.FilterParameter.CustomFilter;
                            var beginDate = Convert.ToDateTime(filter["FBeginDate"]);
                            var endDate = Convert.ToDateTime(filter["FEndDate"]);

                            // Keeps checked rows whose FPosQty and FTakeOutQty are both non-zero
                            // and whose FDifferState is "5", the state the detail button reports
                            // as not yet reconciled. For example, if rows have take-out quantity
                            // 0, state "2", and quantities 3 and 5 with state "5", only the last
                            // survives.
                            List<DataRow> selectdDRs = rowDatas.Where(x => Convert.ToDecimal(x["FPosQty"]) != 0 && Convert.ToDecimal(x["FTakeOutQty"]) != 0 && x["FDifferState"].ToString() == "5").ToList();

                            if (selectdDRs.Count == 0)
                            {
                                View.ShowErrMessage("勾选的数据剔除掉pos账单为空、平台外卖数据为空、已对账数据后的条数为0，请核对数据！", "");
                                return;
                            }

                            // One TakeOutRecInfo per kept row carries the organization ID and
                            // name, the shop date as short-date text, and the channel code and
                            // name.
                            List<TakeOutRecInfo> recInfoList = new List<TakeOutRecInfo>();
                            foreach (DataRow row in selectdDRs)
                            {
                                var recInfo = new TakeOutRecInfo();
                                recInfo.FORGID = Convert.ToInt32(row["FOrgid"]);
                                recInfo.FORGNAME = row["forgidname"].ToString();
                                recInfo.FSHOPDATE = Convert.ToDateTime(row["FDate"]).ToShortDateString();
                                recInfo.FTAKEOUTCHANNEL = row["FTakeOutChannel"].ToString();
                                recInfo.FTAKEOUTCHNNAME = row["FTakeOutchnName"].ToString();
                                recInfoList.Add(recInfo);
                            }

                            var recFormPar = new DynamicFormShowParameter();
                            recFormPar.ParentPageId = View.PageId;
                            // Modal display with this report's page as parent, so the user
                            // finishes reconciling before returning here.
                            recFormPar.OpenStyle.ShowType = ShowType.Modal;
                            recFormPar.PageId = SequentialGuid.NewGuid().ToString();
                            recFormPar.FormId = "JALMEREN_TALNOVEL_BillReconciliating";
                            recFormPar.CustomParams.Add("BeginDate", beginDate.ToShortDateString());
                            recFormPar.CustomParams.Add("EndDate", endDate.ToShortDateString());
                            recFormPar.CustomParams.Add("ParentFormId", "JALMEREN_TakeOutReconciliateRpt");
                            recFormPar.CustomComplexParams.Add("TakeOutRecInfoList", recInfoList);
                            // Runs when the modal form closes. Only a ReturnData object whose
                            // isReconciliate property converts to true triggers tbRefresh to
                            // reload the report. A null ReturnData changes nothing.
                            View.ShowForm(recFormPar, result =>
                            {
                                object returnData = result.ReturnData;
                                if (returnData != null)
                                {
                                    // ReturnData is typed as object, so isReconciliate is read by
                                    // name through reflection.
                                    object isReconciliate = returnData.GetType().GetProperty("isReconciliate").GetValue(returnData, null);
                                    if (Convert.ToBoolean(isReconciliate))
                                    {
                                        ((IDynamicFormViewService)View).MainBarItemClick("tbRefresh");
                                    }
                                }
                            });
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                // Errors from either branch show one generic message, and only the exception's
                // message text is logged, under the bill reconciliation category.
                View.ShowErrMessage("对账按钮事件出错！", "");
                Logger.Error("外卖账单对账", ex.Message, null);
                
            }


        }

        /// <summary>
        /// 实体控件按钮单击
        /// </summary>
        /// <param name="e"></param>
        public override void EntryButtonCellClick(EntryButtonCellClickEventArgs e)
        {
            base.EntryButtonCellClick(e);
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FQUERYDETAIL":
                    {
                        // Row -1 means no data row was clicked; otherwise the row read is the one
                        // at e.Row - 1.
                        if (e.Row == -1)
                            return;
                        int orgid = Convert.ToInt32(SysReportView.Model.DataSource.Rows[e.Row - 1]["FOrgid"]);
                        var formatDate = Convert.ToDateTime(SysReportView.Model.DataSource.Rows[e.Row - 1]["FDate"]).ToShortDateString();
                        var _channel = SysReportView.Model.DataSource.Rows[e.Row - 1]["FTakeOutChannel"].ToString();
                       
                        // A row in state "5" has no reconciliation record to open, so the query is
                        // not run.
                        if (SysReportView.Model.DataSource.Rows[e.Row - 1]["FDifferState"].ToString() == "5")
                        {
                            View.ShowErrMessage("该记录未对账，无明细可查！", "");
                            return;
                        }
                        // Looks up the bill reconciliation record with bound parameters for shop
                        // date, organization and channel, comparing the date as the short-date
                        // text built above.
                        string sql = @"SELECT  Fid,fformid FROM t_TALNOVEL_TakeOutRetRecord p
                   WHERE p.FShopDate = @FShopDate  AND p.FOrgId = @FOrgId AND FTAKEOUTCHANNEL = @FTakeOutChannel";
                        DynamicObjectCollection dyoc = DBUtils.ExecuteDynamicObject(Context, sql, null, null, CommandType.Text,
                            new SqlParam("@FShopDate", KDDbType.String, formatDate),
                            new SqlParam("@FOrgId", KDDbType.Int32, orgid),
                            new SqlParam("@FTakeOutChannel", KDDbType.String, _channel));
                        if (dyoc == null || dyoc.Count() == 0)
                        {
                            View.ShowErrMessage("未查询到外卖账单对账记录单！,请确认单据是否存在！", "");
                            return;
                        }
                        // Only the first returned row is used; fformid names the bill form to open
                        // and Fid is its key.
                        QueryThirdReconciliateRecord(dyoc[0]["fformid"].ToString(), dyoc[0]["Fid"].ToString());
                    } break;
            }
        }

        /// <summary>
        /// Shows the bill of the given form and key in VIEW status in a new main-console tab.
        /// </summary>
        private void QueryThirdReconciliateRecord(string formId, string pkId)
        {
            var showParameter = new BillShowParameter();

            showParameter.Status = OperationStatus.VIEW;
            // 主控台新页签显示
            showParameter.OpenStyle.ShowType = ShowType.MainNewTabPage;
            showParameter.FormId = formId;
            showParameter.PKey = pkId;
            View.ShowForm(showParameter);
        }

    }


}
