/*
 * Declares the fields a stock count input save operation loads and supplies a shared date-range
 * helper. OnPreparePropertys lists fields so they are present on the entities that save validators
 * read. The static GetDate builds one organization's period from its stock close date or
 * start-stock date, and the push validators use that period for their range.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using IxbeNo.Core.SCM.STK;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.DE.App.SCM.ServicePlugIn.StockCountInput
{
    [Description("物料盘点作业表保存校验")]
    public class Save:AbstractOperationServicePlugIn
    {
        /// <summary>
        /// The validators read organization, date, scheme, backup date and material from the
        /// entities, so these keys are listed for loading.
        /// </summary>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            e.FieldKeys.Add("FId");
            e.FieldKeys.Add("FStockOrgId"); 
            e.FieldKeys.Add("FDate");
            e.FieldKeys.Add("FSCHEMEID");
            e.FieldKeys.Add("FBackUpDate");
            e.FieldKeys.Add("FCountQty");
            e.FieldKeys.Add("FSecUnitId");
            e.FieldKeys.Add("FSecCountQty");
            e.FieldKeys.Add("FMaterialId");
        }

        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            base.OnAddValidators(e);
        }

        /// <summary>
        /// 取得日期
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public static OrgDate GetDate(Context ctx, long orgId, DateTime endDate)
        {
            // Begins at the organization's stock close date when one exists. Otherwise it begins
            // at the start-stock date cut to midnight and moved back one day, so a start at 10:00
            // on day D gives midnight of day D−1. With neither date, OrgId and BeginDate stay as a
            // new OrgDate sets them. EndDate is always endDate.
            List<long> orgIds = new List<long>();
            orgIds.Add(orgId);
            Dictionary<long, DateTime> closeDates = IxbeNo.SCM.App.Core.CommonService.GetStkCloseDate(ctx, orgIds);

            IxbeNo.SCM.App.Core.StartStockService service = new IxbeNo.SCM.App.Core.StartStockService();
            Dictionary<string, object> stockDates = service.GetBatchStockDate(ctx, orgIds);
            Dictionary<long, DateTime> dates = new Dictionary<long, DateTime>();
            foreach (KeyValuePair<string, object> item in stockDates)
            {
                // Keeps start dates only for organizations without a close date, and skips
                // repeated keys because Add would throw on a duplicate.
                if (!closeDates.ContainsKey(Convert.ToInt64(item.Key)) && !dates.ContainsKey(Convert.ToInt64(item.Key)))
                {
                    dates.Add(Convert.ToInt64(item.Key), Convert.ToDateTime(item.Value.ToString()));
                }
            }
            OrgDate orgDate = new OrgDate();
            if (closeDates.ContainsKey(orgId))
            {
                orgDate.BeginDate = closeDates[orgId];
                orgDate.OrgId = orgId;
            }
            else if (dates.ContainsKey(orgId))
            {
                orgDate.BeginDate = dates[orgId].Date.AddDays(-1);
                orgDate.OrgId = orgId;
            }
            orgDate.EndDate = endDate;
            return orgDate;
        }
    }
}
