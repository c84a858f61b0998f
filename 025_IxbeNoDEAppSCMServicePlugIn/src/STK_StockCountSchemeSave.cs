/*
 * Blocks saving a stock count scheme when the point-of-sale data for its backup date is
 * incomplete. OnAddValidators registers a header-level validator with AlwaysValidate set. For each
 * scheme, the validator takes the stock organization and the backup date, then checks two
 * per-organization parameters. When IsEndDay is on, a sales bill for that organization and
 * business date flagged fisendday=1 must exist. When IsPushSPMATCUST is on, no sales bill for that
 * date may have FCLOSESTATUS 'A'. Each failed check adds an error against that scheme.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.App.SCM.ServicePlugIn
{
    [Description("盘点方案保存校验")]
    public class STK_StockCountSchemeSave : Kingdee.BOS.Core.DynamicForm.PlugIn.AbstractOperationServicePlugIn
    {
        public override void OnAddValidators(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.AddValidatorsEventArgs e)
        {
            POSSalesBillValidator validator = new POSSalesBillValidator();
            validator.AlwaysValidate = true;
            validator.EntityKey = "FBillHead";
            e.Validators.Add(validator);
            base.OnAddValidators(e);
        }

        internal class POSSalesBillValidator : AbstractValidator
        {
            public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
            {
                // Organization ids are collected first so that each parameter is fetched once for
                // all schemes rather than once per scheme.
                List<long> orgIdList = dataEntities.Select(p => Convert.ToInt64(p["StockOrgId_id"])).ToList();

                //1 盘点方案的库存组织上传数据后是否需要上传日结 2 盘点方案的库存组织服务中的食品材料去向，且食品材料方向为门店出库
                Dictionary<long, object> options = SystemParameterServiceHelper.GetParamter(this.Context, orgIdList, 0, "JALMEREN_StockParameter", "IsEndDay");
                Dictionary<long, object> isPushOptions = SystemParameterServiceHelper.GetParamter(this.Context, orgIdList, 0, "JALMEREN_StockParameter", "IsPushSPMATCUST");
                foreach (var item in dataEntities)
                {
                    long orgid = Convert.ToInt64(item["StockOrgId_id"]);
                    //备份日期
                    DateTime date = GetBackDate(item);
                    // An organization missing from the parameter result is treated as having the
                    // check switched off.
                    if (options.ContainsKey(orgid) && Convert.ToBoolean(options[orgid]))
                    {
                        if (!HasEndDayData(orgid, date))
                        {
                            string errorinfo = string.Format("备份日期对应的食品销售清单营业日期未上传清机数据！", item.BillNo);
                            ValidationErrorInfo error = new ValidationErrorInfo(
                                "", item["Id"].ToString(), item.DataEntityIndex, item.RowIndex, "0", errorinfo, "", ErrorLevel.Error);
                            validateContext.AddError(item, error);
                        }
                    }

                    if (isPushOptions.ContainsKey(orgid) && Convert.ToBoolean(isPushOptions[orgid]))
                    {
                        string closeStatusBillErr = GetNotCloseStatusBill(orgid, date);
                        if(!string.IsNullOrWhiteSpace(closeStatusBillErr))
                        {
                            string errorinfo = string.Format("备份日期对应的食品销售清单营业日期存在未下推食品材料耗用单的单据，请处理！！", item.BillNo, closeStatusBillErr);
                            ValidationErrorInfo error = new ValidationErrorInfo(
                                "", item["Id"].ToString(), item.DataEntityIndex, item.RowIndex, "0", errorinfo, "", ErrorLevel.Error);
                            validateContext.AddError(item, error);
                        }
                    }
                    
                }
            }

            private bool HasEndDayData(long orgId, DateTime date)
            {
                // Only the date part is used, since ToShortDateString drops the time of day. top 1
                // is enough because only existence is checked.
                string sql = string.Format("select top 1 FID from T_TALNOVEL_POSSalesBill WHERE  FOrgId = {0} and FBUSINESSDATE='{1}' and fisendday=1", orgId, date.ToShortDateString());
                var SaleBill = DBUtils.ExecuteDynamicObject(this.Context, sql);
                if (SaleBill.Count <= 0)
                    return false;

                return true;
            }

            private string GetNotCloseStatusBill(long orgId, DateTime date)
            {
                // Returns the open bill numbers joined by commas, e.g. two bills give "B1,B2". An
                // empty string means none, which the caller tests with IsNullOrWhiteSpace.
                string sql = string.Format("select FBILLNO from T_TALNOVEL_POSSalesBill WHERE FCLOSESTATUS = 'A' and  FOrgId = {0} and FBUSINESSDATE='{1}'", orgId, date.ToShortDateString());
                var billNos = DBUtils.ExecuteDynamicObject(this.Context, sql);
                if(billNos.Count() > 0)
                {
                    var nos = billNos.Select(x => x["FBILLNO"].ToString()).ToList();
                    return string.Join(",", nos);
                }
                return string.Empty;
            }

            private DateTime GetBackDate(Kingdee.BOS.Core.ExtendedDataEntity dataEntity)
            {
                // BackUpType "Inventory" uses the user's current date and time. Any other value
                // parses the text of the BackUpDATE field with Convert.ToDateTime, which follows
                // the current culture.
                var backupDateType = dataEntity["BackUpType"].ToString();
                DateTime date = DateTime.Now;
                if (backupDateType == "Inventory")
                {
                    date = TimeServiceHelper.GetUserDateTime(this.Context);
                }
                else
                {
                    date = Convert.ToDateTime(dataEntity["BackUpDATE"].ToString());
                }
                return date;
            }
        }
    }
}
