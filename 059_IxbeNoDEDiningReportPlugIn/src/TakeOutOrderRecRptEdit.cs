/*
 * Handles toolbar and row-button clicks on the take-out order reconciliation report. The
 * difference button copies the date range and organization IDs from the current filter and opens
 * JALMEREN_DifferRecordDeal in a new tab. The reconcile button keeps only the checked rows that
 * qualify and packs them into TakeOutRecInfo objects. It then opens
 * JALMEREN_TALNOVEL_BillReconciliating as a modal form and refreshes the report if that form
 * reports success. The detail cell button finds the matching T_TALNOVEL_TakeOrderRecRecord row by
 * shop date, organization and channel, and opens that bill through QueryThirdReconciliateRecord.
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
    /// 外卖订单对账报表表单插件
    /// </summary>
    [Description("外卖订单对账报表表单插件")]
    public class TakeOutOrderRecRptEdit : AbstractSysReportPlugIn
    {
        /// <summary>
        /// Runs the base open handling first, then passes the same event arguments to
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
                // The key is upper-cased with the invariant culture so the case labels match
                // regardless of how the item key is cased; any other key gets only the base
                // handling.
                switch (e.BarItemKey.ToUpperInvariant())
                {
                    case "JALMEREN_TBDIFFER":
                        {
                            //1、获取参数
                            if (SysReportView.Model.DataSource == null || SysReportView.Model.DataSource.Rows.Count <= 0)
                            {
                                // Reached when the report has no data source or zero rows, so the
                                // difference form is not opened.
                                View.ShowErrMessage("无差异数据！", "");
                                return;
                            }
                            // Dates and organizations come from the filter that produced the
                            // current report, not from the grid rows, so the opened form covers
                            // the whole queried range.
                            var filter = SysReportModel.FilterParameter.CustomFilter;
                            var beginDate = Convert.ToDateTime(filter["FBeginDate"]);
                            var endDate = Convert.ToDateTime(filter["FEndDate"]);
                            // The HashSet drops repeated organization IDs taken from each entry's
                            // FOrgid_Id; for example, filter IDs 100, 100 and 200 give the set
                            // {100, 200}.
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
                            // Dates travel as short-date text, so any time part of the filter
                            // dates is dropped.
                            formListPar.CustomParams.Add("BeginDate", beginDate.ToShortDateString());
                            formListPar.CustomParams.Add("EndDate", endDate.ToShortDateString());
                            formListPar.CustomParams.Add("ParentFormId", View.OpenParameter.FormId);
                            // The organization set goes through CustomComplexParams as an object,
                            // while the dates and parent form ID go through CustomParams as
                            // strings.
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
                                // With no checked rows the click does nothing and shows no
                                // message.
                                return;
                            }

                            var filter = SysReportModel.FilterParameter.CustomFilter;
                            var beginDate = Convert.ToDateTime(filter["FBeginDate"]);
                            var endDate = Convert.ToDateTime(filter["FEndDate"]);

                            // A checked row is kept only when FPosQty and FTakeOutQty are both
                            // non-zero and FDifferState is the text "5", the state the detail
                            // button treats as not yet reconciled. For example, take three checked
                            // rows: one with POS quantity 0, one in state "1", and one with both
                            // quantities 4 and state "5". Only the third is kept.
                            List<DataRow> selectdDRs = rowDatas.Where(x => Convert.ToDecimal(x["FPosQty"]) != 0 && Convert.ToDecimal(x["FTakeOutQty"]) != 0 && x["FDifferState"].ToString() == "5").ToList();

                            if (selectdDRs.Count == 0)
                            {
                                View.ShowErrMessage("勾选的数据剔除掉pos账单为空、平台外卖数据为空、已对账数据后的条数为0，请核对数据！", "");
                                return;
                            }

                            // Each kept row becomes one TakeOutRecInfo with the organization ID
                            // and name, the shop date as short-date text, and the channel code and
                            // name, in the order of the checked rows.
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
                            // The reconciliation form opens modally with this report's page as its
                            // parent, unlike the difference form, which opens in a main-console
                            // tab.
                            recFormPar.OpenStyle.ShowType = ShowType.Modal;
                            recFormPar.PageId = SequentialGuid.NewGuid().ToString();
                            recFormPar.FormId = "JALMEREN_TALNOVEL_BillReconciliating";
                            recFormPar.CustomParams.Add("BeginDate", beginDate.ToShortDateString());
                            recFormPar.CustomParams.Add("EndDate", endDate.ToShortDateString());
                            recFormPar.CustomParams.Add("ParentFormId", "JALMEREN_TakeOutOrderRecRpt");
                            recFormPar.CustomComplexParams.Add("TakeOutRecInfoList", recInfoList);
                            // The callback runs when the modal form closes. The report reloads
                            // through the tbRefresh bar item only when ReturnData exposes an
                            // isReconciliate property that converts to true. A null return leaves
                            // the grid unchanged.
                            View.ShowForm(recFormPar, result =>
                            {
                                object returnData = result.ReturnData;
                                if (returnData != null)
                                {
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
                // Any exception in either branch ends here. The user sees one generic message, and
                // only the exception's message text is logged under the order reconciliation
                // category.
                View.ShowErrMessage("对账按钮事件出错！", "");
                Logger.Error("外卖订单对账", ex.Message, null);
                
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
                        // A row index of -1 means no data row was clicked, so nothing happens;
                        // otherwise the data row read is the one at e.Row - 1.
                        if (e.Row == -1)
                            return;
                        int orgid = Convert.ToInt32(SysReportView.Model.DataSource.Rows[e.Row - 1]["FOrgid"]);
                        var formatDate = Convert.ToDateTime(SysReportView.Model.DataSource.Rows[e.Row - 1]["FDate"]).ToShortDateString();
                        var _channel = SysReportView.Model.DataSource.Rows[e.Row - 1]["FTakeOutChannel"].ToString();
                        
                        // Rows still in state "5" have no reconciliation record yet, so the lookup
                        // is skipped.
                        if (SysReportView.Model.DataSource.Rows[e.Row - 1]["FDifferState"].ToString() == "5")
                        {
                            View.ShowErrMessage("该记录未对账，无明细可查！", "");
                            return;
                        }
                        // Finds the reconciliation record for the clicked row's shop date,
                        // organization and channel using bound parameters; the date is compared as
                        // the short-date text built above.
                        string sql = @"SELECT  Fid,fformid FROM T_TALNOVEL_TakeOrderRecRecord p
                   WHERE p.FShopDate = @FShopDate  AND p.FOrgId = @FOrgId AND FTAKEOUTCHANNEL = @FTakeOutChannel";
                        DynamicObjectCollection dyoc = DBUtils.ExecuteDynamicObject(Context, sql, null, null, CommandType.Text,
                            new SqlParam("@FShopDate", KDDbType.String, formatDate),
                            new SqlParam("@FOrgId", KDDbType.Int32, orgid),
                            new SqlParam("@FTakeOutChannel", KDDbType.String, _channel));
                        if (dyoc == null || dyoc.Count() == 0)
                        {
                            View.ShowErrMessage("未查询到外卖订单对账记录单！,请确认单据是否存在！", "");
                            return;
                        }
                        // When several records match, only the first returned row is opened; its
                        // fformid column picks the bill form and Fid is the bill's key.
                        QueryThirdReconciliateRecord(dyoc[0]["fformid"].ToString(), dyoc[0]["Fid"].ToString());
                    } break;
            }
        }

        /// <summary>
        /// Opens the bill with the given form ID and primary key in VIEW status, in a new
        /// main-console tab.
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
