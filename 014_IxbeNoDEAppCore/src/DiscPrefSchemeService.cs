/*
 * Finds the discount that applies to one dish for an organization, day, customer level, card type,
 * room type and time period, using the discount scheme on the scheme calendar. GetDiscAmt returns
 * every matching rule, with the discounted amount computed in SQL and the rows ordered by
 * FDiscKind descending. GetDiscInfo takes the first of these rows or, when none match, builds a
 * row that leaves the amount unchanged.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Contracts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.Core
{
    internal class DiscPrefSchemeService
    {
        /// <summary>
        /// 根据查询到满足的折扣信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="datetime"></param>
        /// <param name="guestLevelID"></param>
        /// <param name="cardTypeID"></param>
        /// <param name="prdId"></param>
        /// <param name="amt"></param>
        /// <returns></returns>
        public static DynamicObjectCollection GetDiscAmt(Context ctx, long orgId, DateTime datetime, string guestLevelID, string cardTypeID, Int32 prdId, Int32 roomTypeId, decimal amt, Int32 foodId)
        {
            StringBuilder sb = new StringBuilder();
            // With FDiscStyle 1 the amount is cut by FDiscRate percent: amount 200 at rate 15
            // gives 200*(100-15)*0.01 = 170. Any other style uses the rule's fixed FAfterDiscAmt
            // and ignores @amt.
            sb.AppendLine(" SELECT FExpFoodId,FDiscStyle,FDiscRate,FIsContainFeel,CASE FDiscStyle WHEN 1 THEN @amt*(100-FDiscRate)*0.01 ELSE FAfterDiscAmt END FAmt");
            sb.AppendLine(" FROM T_CRM_SchemeCalendarEntry TSAE ");
            sb.AppendLine(" LEFT JOIN T_CRM_DiscPrefScheme TDPS ON TSAE.FDISCOUNTSCHEME = TDPS.FID");
            sb.AppendLine(" LEFT JOIN V_CRM_DiscPrefSchemeRule VDPSR ON TSAE.FDISCOUNTSCHEME = VDPSR.FID");
            // The calendar entry must be enabled and must fall on the day of @date; the time of
            // day plays no part.
            sb.AppendLine(" WHERE TSAE.FISENABLE='1' AND TSAE.FDATE = TOCHAR(@date, 'YYYY-MM-DD')");
            sb.AppendLine(" AND TDPS.FUSEORGID=@FOrgId AND TDPS.FFORBIDSTATUS = 'A' And  TDPS.FDOCUMENTSTATUS = 'C' ");
            sb.AppendLine(" AND VDPSR.FCustLevel = @guestLevelID ");
            sb.AppendLine(" AND VDPSR.FCardKind = @cardTypeID");
            // A rule with room type 0 or time period 0 matches any value, so general and specific
            // rules can come back together.
            sb.AppendLine(" AND (VDPSR.FRoomTypeId=@roomTypeID OR VDPSR.FRoomTypeId=0)");
            sb.AppendLine(" AND (VDPSR.FTimeId=@timePeriodID OR VDPSR.FTimeId=0)");
            sb.AppendLine(" AND VDPSR.FExpFoodId=@foodId");
            sb.AppendLine(" AND EXISTS (SELECT 1 FROM T_CRM_SCHEMECALENDAR O WHERE O.FDOCUMENTSTATUS='C' AND O.FFORBIDSTATUS='A' AND O.FUSEORGID=@FOrgId AND O.FID=TSAE.FID )");
            // Descending FDiscKind puts first the row that GetDiscInfo will use.
            sb.AppendLine(" Order by FDiscKind desc");
            List<SqlParam> parms = new List<SqlParam>
            {
                new SqlParam("@FOrgId",DbType.Int64, orgId),
                new SqlParam("@date",DbType.DateTime, datetime),
                new SqlParam("@guestLevelID",DbType.String, guestLevelID),
                new SqlParam("@cardTypeID",DbType.String, cardTypeID),
                new SqlParam("@roomTypeID",DbType.Int32, roomTypeId),
                new SqlParam("@timePeriodID",DbType.Int32, prdId),
                new SqlParam("@foodId", DbType.Int32, foodId),
                new SqlParam("@amt",DbType.Decimal, amt)
            };

            return DBUtils.ExecuteDynamicObject(ctx, sb.ToString(), null, null, CommandType.Text, parms.ToArray());
        }

        /// <summary>
        /// 获取折扣信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="datetime"></param>
        /// <param name="guestLevelID"></param>
        /// <param name="cardTypeID"></param>
        /// <param name="prdId"></param>
        /// <param name="amt"></param>
        /// <param name="foodId"></param>
        /// <returns></returns>
        public static DynamicObject GetDiscInfo(Context ctx, long orgId, DateTime datetime, string guestLevelID, string cardTypeID, Int32 prdId, Int32 roomTypeId, decimal amt, Int32 foodId)
        {
            DynamicObjectCollection dyCol = GetDiscAmt(ctx, orgId, datetime, guestLevelID, cardTypeID, prdId, roomTypeId, amt, foodId);
            DynamicObject dy = null;
            // Only the first row is used, which is the one with the highest FDiscKind.
            if (dyCol.Count > 0)
            {
                dy = dyCol[0];
            }
            else
            {
                // The empty collection still carries the query's row type, so the fallback row has
                // the same columns as a real result. FDiscStyle -1 and rate 0 differ from any rule
                // row, FAmt keeps the original amount, and FIsContainFeel is left at its default.
                dy = new DynamicObject(dyCol.DynamicCollectionItemPropertyType);
                dy["FExpFoodId"] = foodId;
                dy["FDiscStyle"] = -1;
                dy["FDiscRate"] = 0;
                dy["FAmt"] = amt;
            }
            return dy;
        }
    }
}
