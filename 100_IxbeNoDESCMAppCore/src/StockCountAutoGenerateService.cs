/*
 * Scheduled job that reads the IDs of stock count scheme templates matching fixed status and
 * auto-plan filters, then asks the stock count service helper to generate count input for all of
 * them in one call. A failed generation result becomes an exception, which is logged and rethrown
 * to the scheduler.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.SCM.ServiceHelper;
using System;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.SCM.App.Core
{
    public class StockCountAutoGenerateService : IScheduleService
    {
        public void Run(Context ctx, Schedule schedule)
        {
            try
            {
                long[] stockCountSchemeTempletIds = GetStockCountSchemeTempletIds(ctx);

                // When no templates match, the query helper returns null, so the job ends without
                // calling the generator.
                if (stockCountSchemeTempletIds != null && stockCountSchemeTempletIds.Length > 0)
                {
                    ResponseInfo generateStockCountInput = null;
                    generateStockCountInput = StockCountServiceHelper.GenerateStockCountInput(ctx, stockCountSchemeTempletIds);
                    if (!generateStockCountInput.Result)
                    {
                        // The failure reason from ReturnValue goes into the message, so it reaches
                        // the log in the catch below.
                        throw new Exception(string.Format("生成物料盘点作业表失败！失败原因：{0}", generateStockCountInput.ReturnValue));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("StockCountAutoGenerateService", "盘点方案模板自动生成盘点单", ex);
                // Rethrowing after logging lets the schedule runner see the run as failed.
                throw;
            }
        }

        private long[] GetStockCountSchemeTempletIds(Context ctx)
        {
            string sql = string.Format(@"select FID from T_TALNOVEL_StkCountTemplet where FDOCUMENTSTATUS='C' and FFORBIDSTATUS='A' and FAutoPlan='1' and FTempletType<>{0}", 4);
            DynamicObjectCollection result = DBUtils.ExecuteDynamicObject(ctx, sql);
            if (result != null && result.Count > 0)
            {
                return result.Select(p => Convert.ToInt64(p["FID"])).ToArray();
            }

            return null;
        }
    }
}
