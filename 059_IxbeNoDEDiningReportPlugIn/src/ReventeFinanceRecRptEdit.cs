/*
 * Runs the reconciliation report's toolbar and row-button actions. The "TBADDRECORD" toolbar
 * action walks the selected report rows and sends each one down one of several branches, based on
 * its amounts and counts. Each branch calls RevenueFinancialServiceHelper or writes a failure, and
 * every outcome goes into the shared opResultS collection. The report is then refreshed, and the
 * collected results are shown as one batch. The "FQUERYDETAIL" row button checks that the row has
 * both sides of the data, then opens a modal detail form for that row's organisation and business
 * day.
 */
using System;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Report.PlugIn;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Metadata;
using IxbeNo.DE.Contracts;
using Kingdee.BOS.ServiceHelper;
using System.Data;
using IxbeNo.DE.Core;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.DE.Dining.Report.PlugIn
{
	/// <summary>
	/// 营收-财务对账报表表单插件
	/// </summary>
	[Description("营收-财务对账报表表单插件")]
	public class ReventeFinanceRecRptEdit: AbstractSysReportPlugIn
    {
        /// <summary>
        /// Filled only during a "TBADDRECORD" run; SetOperateResultList appends to it, so it must
        /// be created before the row loop starts.
        /// </summary>
        private OperateResultCollection opResultS;
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            try
            {
                // Upper-casing the key makes the case labels match however the button key is
                // cased.
                string barItemKey = e.BarItemKey.ToUpperInvariant();
              
                switch (barItemKey)
                {
                    case "TBADDRECORD":
                        {
                            // A new collection for each click keeps results from earlier runs out
                            // of this batch.
                            opResultS = new OperateResultCollection();
                            DataRow[] drArray = SysReportView.SelectedDataRows;
                            // With nothing selected the click ends here, so there is no refresh
                            // and no result dialog.
                            if (drArray == null || drArray.Length == 0)
                            {
                                return;
                            }
                            SupplyReventeFinanceDate(drArray);
                            ((IDynamicFormViewService)View).MainBarItemClick("tbRefresh");
                            this.View.ShowOperateResult(opResultS, "BOS_BatchTips");
                        }
                        break;

                }
                  
            }
            catch (Exception ex)
            {
                // Any exception that the loop does not handle itself, such as one thrown by
                // UpdateZdData, ends up here. In that case the refresh and the result dialog are
                // skipped, and only the message text is passed on.
                throw new Exception(ex.Message);
            }

        }
        public override void EntryButtonCellClick(EntryButtonCellClickEventArgs e)
        {
            base.EntryButtonCellClick(e);
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FQUERYDETAIL":

                    // A value of -1 means the click was not on a data row.
                    if (e.Row == -1) { return; }
                    int forgid = Convert.ToInt32(this.SysReportView.Model.DataSource.Rows[e.Row - 1]["FOrgid"]);
                    string date = Convert.ToDateTime(this.SysReportView.Model.DataSource.Rows[e.Row - 1]["FDate"]).ToShortDateString();
                    int posNum = Convert.ToInt32(this.SysReportView.Model.DataSource.Rows[e.Row - 1]["FPosBillNum"]);
                    int reventeNum = Convert.ToInt32(this.SysReportView.Model.DataSource.Rows[e.Row - 1]["FRevenueFinancialNum"]);
                    // The POS count is checked first, so a row with both counts at zero reports
                    // only the business-summary message.
                    if (posNum == 0)
                        {
                            this.View.ShowErrMessage("该记录营业汇总数据不存在！");
                            return;
                        }
                        else if (reventeNum==0)
                    {
                         this.View.ShowErrMessage("该记录营收-财务记账单数据不存在！");
                            return;
                    }

                    // The detail form gets the organisation id and the date as strings; the date
                    // comes from ToShortDateString, so its format follows the current culture.
                    DynamicFormShowParameter param = new DynamicFormShowParameter();
                    param.FormId = "JALMEREN_ReventeFinanceRecDetail";
                    param.CustomParams["orgid"] = forgid.ToString();
                    param.CustomParams["shopDay"] = date;
                    param.OpenStyle.ShowType = ShowType.Modal;
                    this.View.ShowForm(param);

                    break;

            }
        }
        /// <summary>
        /// 补录
        /// </summary>
        /// <param name="drArray"></param>
        private void SupplyReventeFinanceDate(DataRow[] drArray)
        {
            foreach (DataRow r in drArray)
            {
                // Rows whose FDifferState is "1" are skipped silently and add no entry to the
                // result list.
                if (r["FDifferState"].ToString() == "1") { continue; }
                
                int orgid= Convert.ToInt32(r["FOrgid"]);
                string orgname=r["forgidname"].ToString();
                DateTime date= Convert.ToDateTime(r["FDate"]);
                // Each result line is labelled with the row's identity value, organisation name
                // and short date. For example, identity 3 produces "第3条：" followed by the name and
                // the date.
                string prefix = string.Format("第{0}条：{1},{2}" ,
                     r["FIDENTITYID"],
                    orgname,
                    date.ToShortDateString()
                    );
                //存在POS明细的账单且差异是营业汇总数据为空的状态，则只更新POS表数据
                if (Convert.ToDecimal(r["FPosAmt"]) > 0 && Convert.ToDecimal(r["FRevenueFinancialAmt"])==0)
                {
                    var ret= RevenueFinancialServiceHelper.UpdateZdData(this.Context, orgid, date);
                    if (ret.Result)
                    {
                       string succStr = string.Format("组织【{0}】营业日期【{1}】更新数据成功！", orgname, date.ToShortDateString());
                        SetOperateResultList(succStr, prefix, true);
                    }
                    else
                    {
                        // On failure, the service's ReturnValue text becomes the message shown to
                        // the user.
                        string errorStr = ret.ReturnValue.ToString();
                        SetOperateResultList(errorStr, prefix, false);

                    }
                    continue;
                }
                //1营收-财务记账单数据为空，提示营收-财务记账单POS明细为空
                if (Convert.ToInt32( r["FRevenueFinancialNum"]) == 0 )
                {
                    SetOperateResultList("营收-财务记账单POS明细为空！", prefix, false);
                    continue;
                }//2POS明细不为空
                else if (Convert.ToDecimal(r["FPosAmt"]) == 0 || Convert.ToInt32(r["FPosBillNum"])==0)
                {
                    SetOperateResultList("营业汇总数据为空！", prefix, false);
                    continue;

                }//2.2营业汇总数据不为空，则更新营收-财务记账单POS表数据
                else
                {
                    try
                    {
                        
                        // Success is reported using the first returned row's FBillNo. A null or
                        // empty result is recorded as a failure with a "nothing to update"
                        // message.
                        var result = RevenueFinancialServiceHelper.SupplyData(this.Context, orgid, date, true);
                        if (result != null && result.Count() > 0)
                        {
                            string succStr = string.Format("单据编号为{0}的营收-财务记账单生成成功！", result[0]["FBillNo"].ToString());
                           
                            SetOperateResultList(succStr, prefix, true);
                        }
                        else
                        {
                            string errorStr = string.Format("没有需要更新的数据，请核查！");
                            SetOperateResultList(errorStr, prefix, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The message is cut to 200 characters; a 350-character exception message
                        // keeps only its first 200. Exceptions here are recorded, and the loop
                        // goes on to the next row.
                        SetOperateResultList(ex.Message.Length > 200 ? ex.Message.Substring(0, 200) : ex.Message, prefix, false);
                      
                    }
                    
                    continue;
                }
               
            }
        }

        /// <summary>
        /// 记录输出
        /// </summary>
        /// <param name="message"></param>
        /// <param name="name"></param>
        /// <param name="successstatus"></param>
        private void SetOperateResultList(string message, String name, Boolean successstatus)
        {
            // Each call adds one entry to opResultS, in the order the rows were processed; every
            // entry carries the same fixed PKValue "Exists".
            OperateResult operateResult = new OperateResult();
            operateResult.Message = message;
            operateResult.Name = name;
            operateResult.SuccessStatus = successstatus;
            operateResult.PKValue = "Exists";
            opResultS.Add(operateResult);
        }
    }
}
