/*
 * Generates POS retail bills on a schedule by running a stored procedure once per organization.
 * Run fills in a missing schedule type, then reads that type's settings row. A generate type of
 * "1" limits the run to the organization stored in that row; any other value, including no
 * matching row, runs every chain-enabled organization from GetOrgIds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.DE.TALNOVEL.App.Core
{
    public class POSBillGenerateService:IScheduleService
    {
        public void Run(Context ctx, Schedule schedule)
        {
			// The schedule passed in may lack its type id, so it is reloaded by ScheduleId to give
			// the settings lookup a key.
			if (string.IsNullOrWhiteSpace(schedule.ScheduleTypeId))
			{
				var schedule2 = Kingdee.BOS.Contracts.ServiceFactory.GetScheduleBusinessService(ctx).GetSchedule(ctx, schedule.ScheduleId);
				schedule.ScheduleTypeId = schedule2.ScheduleTypeId;
			}
            string fGENERATETYPE = string.Empty;
            int fORGID = 0;
            // Only the first matching row is read. For example, FGENERATETYPE "1" with FORGID 100
            // gives orgids = [100].
            DynamicObjectCollection posbillgenerates = GetSchedulePOSBillInfo(ctx, schedule.ScheduleTypeId);
            if (posbillgenerates != null && posbillgenerates.Count > 0)
            {
                fGENERATETYPE = posbillgenerates[0]["FGENERATETYPE"].ToString();
                fORGID = Convert.ToInt32(posbillgenerates[0]["FORGID"]);
            }
            List<int> orgids = new List<int>();
            if (fGENERATETYPE == "1")
            {
                orgids.Add(fORGID);
            }
            else
            {
                orgids = GetOrgIds(ctx);
            }
            POSBillGenerate(ctx, orgids);
            
        }

        private DynamicObjectCollection GetSchedulePOSBillInfo(Context ctx, string scheduleTypeId)
        {
            // The FSCHEDULEID column is matched against the schedule type id, not the schedule's
            // own id.
            string sql = "SELECT FID,FSCHEDULEID,FORGID,FGENERATETYPE FROM T_TALNOVEL_SCHEDULEPOSBILL WHERE FSCHEDULEID=@ScheduleId";
            return DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, new SqlParam("@ScheduleId", KDDbType.String, scheduleTypeId));
        }


        /// <summary>
        /// 生成POS零售单
        /// </summary>
        private void POSBillGenerate(Context ctx, List<int> orgIds)
        {
            List<SqlParam> paramsList;
            // Each organization gets its own procedure call with a fresh parameter list; an empty
            // list makes no calls.
            foreach (var orgid in orgIds)
            {
                paramsList = new List<SqlParam>();
                paramsList.Add(new SqlParam("@UseOrgID", KDDbType.Int32, orgid));
                // The current user's locale id is passed along with the organization.
                paramsList.Add(new SqlParam("@LocalID", KDDbType.Int32, ctx.UserLocale.LCID));
                DBUtils.ExecuteStoreProcedure(ctx, "SP_UpPOSGenerateBill", paramsList);
            }
        }

        /// <summary>
        /// 获取启用连锁的组织
        /// </summary>
        private List<int> GetOrgIds(Context ctx)
        {
            string sql = "SELECT FORGID FROM T_ORG_ORGANIZATIONS WHERE FDOCUMENTSTATUS='C' "
                       + "AND FFORBIDSTATUS='A' AND FIsChain='1'";
            DynamicObjectCollection orgids = DBUtils.ExecuteDynamicObject(ctx, sql);
            List<int> orgIds = new List<int>();
            foreach (DynamicObject org in orgids)
            {
                orgIds.Add(Convert.ToInt32(org["FORGID"]));
            }
            return orgIds;
        }

    }
}
