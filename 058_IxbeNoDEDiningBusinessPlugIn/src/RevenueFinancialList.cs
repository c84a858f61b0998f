/*
 * Adds two toolbar actions to the revenue bookkeeping bill list. TBRECONCILIATE opens a report in
 * a new tab. TBUPDATEDATE opens a modal form that returns "orgId|date|orgName". The date is then
 * checked in order: the shop's POS bills must be closed for the day, and any existing bill for
 * that organization and date must have no voucher. Only then is the bill data regenerated through
 * RevenueFinancialServiceHelper.UpdateZdData and the list refreshed.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("营收-财务记账单列表插件")]
    public class RevenueFinancialList : Kingdee.BOS.Core.List.PlugIn.AbstractListPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBUPDATEDATE":
                    UpdateZdData();

                    break;
                case "TBRECONCILIATE":
                    var sysRptshowParameter = new SysReportShowParameter();
                    sysRptshowParameter.FormId = "JALMEREN_ReventeFinanceRecRpt";
                    sysRptshowParameter.IsShowFilter = true;
                    sysRptshowParameter.OpenStyle.ShowType = Kingdee.BOS.Core.DynamicForm.ShowType.MainNewTabPage;
                    // The callback is empty; the report tab is opened and nothing is read back
                    // from it.
                    this.View.ShowForm(sysRptshowParameter, result =>
                    {
                    });
                    break;
            }
        }
        /// <summary>
        /// 更新营收-财务记账单
        /// </summary>
        private void UpdateZdData()
        {
            DynamicFormShowParameter showParameter = new DynamicFormShowParameter();
            showParameter.FormId = "JALMEREN_GXYSCWJXD";
            showParameter.OpenStyle.ShowType = Kingdee.BOS.Core.DynamicForm.ShowType.Modal;
            this.View.ShowForm(showParameter, result =>
            {
                if(result.ReturnData!=null)
                {
                    // Any return value that does not split into exactly three parts is ignored,
                    // and only the view refresh below runs.
                    string[] list = result.ReturnData.ToString().Split('|');
                    if (list.Length == 3)
                    {
                        int orgId = Convert.ToInt32(list[0]);
                        DateTime date = Convert.ToDateTime(list[1]);
                        string orgName = list[2];
                        // Regeneration is refused until HasEndDay finds a day-end flagged POS bill
                        // for this shop and business day.
                        if (!this.HasEndDay(orgId, date))
                        {
                            var message = string.Format("组织【{0}】营业日期【{1}】原始账单数据未上传完成！", orgName, date.ToShortDateString());
                            this.View.ShowMessage(message, Kingdee.BOS.Core.DynamicForm.MessageBoxType.Notice);
                            return;
                        }

                        //是否有凭证
                        string strSql = string.Format("select fid from T_TALNOVEL_JALMEREN_RevenueFinancial  where  FOrgId={0} AND FDate='{1}'", orgId, date.ToString("yyyy-MM-dd"));
                        var query = DBUtils.ExecuteDynamicObject(this.Context, strSql);
                        if (query != null && query.Count > 0)
                        {
                            var isBuildVoucher = IxbeNo.DE.ServiceHelper.CommonServiceHelper.IsBuildVoucher(this.Context, "JALMEREN_RevenueFinancial", Convert.ToInt64(query[0]["fid"]));
                            if (isBuildVoucher)
                            {
                                var message = string.Format("组织【{0}】营业日期【{1}】营收-财务记账单已经生成了凭证，请先删除凭证！", orgName, date.ToShortDateString());
                                this.View.ShowMessage(message, Kingdee.BOS.Core.DynamicForm.MessageBoxType.Notice);
                                return;
                            }
                        }

                        //下发财务记账单
                        var response = IxbeNo.DE.ServiceHelper.RevenueFinancialServiceHelper.UpdateZdData(this.Context, orgId, date);
                        // On success, the list is reloaded so it shows the regenerated bill; on
                        // failure, the service's ReturnValue text is shown as the message.
                        if (response.Result == true)
                        {
                            var message = string.Format("组织【{0}】营业日期【{1}】更新数据成功！", orgName, date.ToShortDateString());
                            this.View.ShowMessage(message);
                            this.ListView.Refresh();
                        }
                        else
                        {
                            string message = response.ReturnValue.ToString();
                            this.View.ShowMessage(message);
                        }
                    }
                }
                // Reached when the dialog returns nothing, returns an unexpected value, or an
                // update was attempted; the early returns above skip it.
                this.View.Refresh();
            });
        }

        /// <summary>
        /// 是否日结
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        private bool HasEndDay(int orgId, DateTime date)
        {
            // ExecuteScalar yields -1 when no row matches, so the method returns true only when a
            // POS bill with ISENDDAY '1' exists for that shop and day.
            string strSql = string.Format(" SELECT TOP 1 ISENDDAY FROM POS_BILL WHERE ISENDDAY='1' AND  FSHOPID={0} AND SHOPDAY='{1}'", orgId, date.ToString("yyyy-MM-dd"));
            int result = DBUtils.ExecuteScalar<int>(this.Context, strSql, -1);
            return result == 1;
        }
    }
}
