/*
 * Blocks audit of a stock count scheme while its stock org still has food damage bills, in any
 * status other than 'C', dated inside the org's open stock period. The plugin registers
 * FoodDamageAduitValidator on the bill header. The validator loads the submitted schemes through
 * the view service. For each scheme it takes an end date: the system time, or the backup date when
 * the backup type is CloseDate. GetStockOrgDate adds a start date, and T_TALNOVEL_FOODDAMAGE is
 * queried for bills in that range. Each bill found adds its own error to the scheme.
 */
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.Core.SCM.STK;
using IxbeNo.SCM.App.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.App.SCM.ServicePlugIn.StockCountScheme
{
    /// <summary>
    /// 盘点方案审核-客户甲专用
    /// </summary>
    [Description("盘点方案审核-客户甲专用")]
    public class AduitForRENROVEX : AbstractOperationServicePlugIn 
    {
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            base.OnAddValidators(e);
            FoodDamageAduitValidator countSchemeValidate = new FoodDamageAduitValidator();
            countSchemeValidate.AlwaysValidate = true;
            countSchemeValidate.EntityKey = "FBillHead";
            e.Validators.Add(countSchemeValidate);
        }
    }

    public class FoodDamageAduitValidator : AbstractValidator
    {
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            // The ids come from Convert.ToInt64, so the FID IN filter built from them holds only
            // numbers.
            var countSchemeIds = dataEntities.Select(p => Convert.ToInt64(p["Id"])).ToArray();
            var viewService = ServiceFactory.GetViewService(ctx);
            OQLFilter fieldStr = new OQLFilter();
            //按单据内码过滤
            fieldStr.Add(new OQLFilterHeadEntityItem() { EntityKey = "FBillHead", FilterString = $@" FID IN ({string.Join(",", countSchemeIds)}) " });
            
            // Loads the scheme records so the loop can read BackUpType, BackUpDATE and
            // StockOrgId_Id.
            var cntSchemes = viewService.Load(ctx, "STK_StockCountScheme", null, fieldStr);
            foreach (var scheme in cntSchemes)
            {
                // The server's current time is the default end of the range, and it is fetched
                // again for each scheme.
                var locktime = Kingdee.BOS.App.ServiceHelper.GetService<ITimeService>().GetSystemDateTime(ctx);
                if(scheme["BackUpType"].ToString() == "CloseDate")
                {
                    // A scheme backed up by close date is judged only up to its backup date. Bills
                    // dated after that day do not block it.
                    locktime = Convert.ToDateTime(scheme["BackUpDATE"]);
                }
                var stockOrgDate = GetStockOrgDate(ctx, Convert.ToInt64(scheme["StockOrgId_Id"]), locktime);

                // BETWEEN includes both ends, so bills dated exactly on the begin or end date
                // count.
                string chkMaxDateSql = @"select FBillNo from T_TALNOVEL_FOODDAMAGE" +
                                                " where FDocumentStatus<>'C' and FOrgId=@OrgId and FDate BETWEEN @BeginDate AND @EndDate ";
                // Both dates are passed as strings made by DateTime.ToString(). When the org has
                // neither a close date nor a start date, BeginDate is left as GetStockOrgDate did
                // not set it.
                var sqlParams = new SqlParam[] {
                    new SqlParam("@OrgId", KDDbType.Int64, Convert.ToInt64(scheme["StockOrgId_Id"])),
                    new SqlParam("@BeginDate", KDDbType.String, stockOrgDate.BeginDate.ToString()),
                    new SqlParam("@EndDate", KDDbType.String, stockOrgDate.EndDate.ToString())
                };
                DynamicObjectCollection dyBills = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(ctx, chkMaxDateSql, null, null, System.Data.CommandType.Text, sqlParams);
                if (dyBills != null && dyBills.Count > 0)
                {
                    foreach (DynamicObject dyBill in dyBills)
                    {
                        // One error per unaudited bill, naming its bill number. All of them attach
                        // to the entity whose Id equals the scheme's Id.
                        ValidationErrorInfo error = new ValidationErrorInfo("",
                              scheme["Id"].ToString(),
                              dataEntities.SingleOrDefault(p => Convert.ToInt64(p["Id"]) == Convert.ToInt64(scheme["Id"])).DataEntityIndex,
                              0,
                              "FoodDamageAduit", string.Format("食品报损单中单据{0}未审核，不允许审核此盘点方案！",(dyBill["FBillNO"].ToString())),
                              "",
                              ErrorLevel.Error);
                        validateContext.AddError(dataEntities.SingleOrDefault(p => Convert.ToInt64(p["Id"]) == Convert.ToInt64(scheme["Id"])).DataEntity, error);
                    }
                }
            }
        }

        /// <summary>
        /// 获取库存组织从关账次日（或库存启用日期）到截止日期的日期范围
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        private OrgDate GetStockOrgDate(Context ctx, long orgId, DateTime endDate)
        {
            // The service calls take a list, so the single org is wrapped in one.
            List<long> orglist = new List<long>();
            orglist.Add(orgId);
            var dicStkCloseDate = CommonService.GetStkCloseDate(ctx, orglist);
            var startService = new StartStockService();
            //先取出第一次库存启用开始日期
            var dicbeginStockDate = startService.GetBatchStockDate(ctx, orglist);
            var dicbeginDate = new Dictionary<long, DateTime>();

            // Only orgs without a close date get their start date recorded. A closed org always
            // begins from its close date.
            foreach (var stockDate in dicbeginStockDate)
            {
                //把没有关账日期的组织的库存启用日期赋值
                if (!dicStkCloseDate.ContainsKey(Convert.ToInt64(stockDate.Key)) && !dicbeginDate.ContainsKey(Convert.ToInt64(stockDate.Key)))
                    dicbeginDate.Add(Convert.ToInt64(stockDate.Key), Convert.ToDateTime(stockDate.Value.ToString()));
            }
            OrgDate date = new OrgDate();
            if (dicStkCloseDate.ContainsKey(orgId))
            {
                // The range starts the day after closing. For example, an org closed on the last
                // day of a month starts from the first day of the next month.
                date.BeginDate = dicStkCloseDate[orgId].AddDays(1);
                date.OrgId = orgId;
            }
            else if (dicbeginDate.ContainsKey(orgId))
            {
                date.BeginDate = dicbeginDate[orgId];
                date.OrgId = orgId;
            }
            // EndDate is always set, even when neither branch above set BeginDate and OrgId.
            date.EndDate = endDate;
            return date;
        }
    }
}
