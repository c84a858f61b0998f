using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;
using System;
using System.Collections.Generic;
using System.Data;

namespace IxbeNo.DE.App.Core
{
    /// <summary>
    ///  目标方案服务实现
    /// </summary>
    public class SchemeService:ISchemeService
    {
        /// <summary>
        /// 判断是否已生成日历
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="schemeCenterID">目标方案Id</param>
        public bool IsCreatedCalendar(Context ctx, long schemeCenterID)
        {
            // Returns true as soon as any calendar entry row exists for this scheme; the TOP 1 1
            // probe never counts rows.
            string strSql = @"SELECT TOP 1 1 FROM T_CRM_SchemeCalendarEntry where FSRCID=@schemeCenterID";
            List<SqlParam> pars = new List<SqlParam> { new SqlParam("@schemeCenterID", DbType.String, schemeCenterID) };
            // ExecuteScalar yields null when no row matches, and Convert.ToInt32(null) gives 0, so
            // "no calendar" reads as false.
            int result = Convert.ToInt32(DBUtils.ExecuteScalar(ctx, strSql, pars));
            if (result == 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断服务范围内是否存在与指定目标方案生效时间/过期时间重叠
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="schemeCenterID">目标方案Id</param>
        /// <param name="useOrgID">服务范围组织Id</param>
        /// <param name="startDate">起始日期</param>
        /// <param name="endDate">截至日期</param>
        public bool IsExistCenter(Context ctx, long schemeCenterID, long useOrgID, string startDate, string endDate)
        {
            // Two probes are used: one for a scheme whose period covers the start date, one for a
            // scheme whose period covers the end date or starts within the new period. Only enabled ('A') and audited ('C')
            // schemes of the same org count, and the scheme itself is excluded by FID.
            string strSql = @"SELECT TOP 1 1 FROM T_CRM_SchemeCenter where FUSEORGID = @useOrgID and FFORBIDSTATUS='A' and FDOCUMENTSTATUS='C' AND @startDate BETWEEN FEFFECTDATE AND FEXPIREDATE AND FID <> @schemeCenterID";
            // With UNION ALL both halves may return a row, but ExecuteScalar reads only the first
            // value, which is 1 either way.
            strSql += " UNION ALL";
            strSql += @" SELECT TOP 1 1 FROM T_CRM_SchemeCenter where FUSEORGID = @useOrgID and FFORBIDSTATUS='A' and FDOCUMENTSTATUS='C' AND (@endDate BETWEEN FEFFECTDATE AND FEXPIREDATE OR FEFFECTDATE BETWEEN @startDate AND @endDate) AND FID <> @schemeCenterID";
            List<SqlParam> pars = new List<SqlParam> {
                   new SqlParam("@schemeCenterID", DbType.String, schemeCenterID)
                  ,new SqlParam("@useOrgID", DbType.Int32, useOrgID)
                  ,new SqlParam("@startDate", DbType.String, startDate)
                  ,new SqlParam("@endDate", DbType.String, endDate)            
            };
            int result = Convert.ToInt32(DBUtils.ExecuteScalar(ctx, strSql, pars));
            if (result == 1)
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// 是否指定菜单用户可用
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="fromId">form表单ID</param>
        /// <param name="fItemId">功能菜单ID</param>
        public bool IsCanViewValid(Context ctx, string fromId, string fItemId)
        {
            //权限校验服务对象
            IPermissionService permissionService = Kingdee.BOS.Contracts.ServiceFactory.GetPermissionService(ctx);
            //权限服务校验
            var auth = permissionService.FuncPermissionAuth(ctx, new Kingdee.BOS.Core.Permission.BusinessObject()
            {
                Id = fromId
            }, fItemId);
            // The service is closed before the result is read, so the returned auth object must
            // not depend on the open service.
            Kingdee.BOS.Contracts.ServiceFactory.CloseService(permissionService);
            return auth.Passed;
        }

        /// <summary>
        /// 设置满足MOQ数量
        /// </summary>
        /// <param name="RealApplyQty">申请数量</param>
        /// <param name="dMaterialId">物料</param>
        /// <returns>满足条件的数量</returns>
        public decimal setToMinPoQTY(decimal RealApplyQty,DynamicObject dMaterialId)
        {
            //物料ID
            long lMaterialId = Convert.ToInt64(dMaterialId["Id"]); 
            //最小起订量
            decimal MinPOQty = Convert.ToDecimal((dMaterialId["MaterialPlan"] as DynamicObjectCollection)[0]["MinPOQty"]);
            //递增数量
            decimal IncreaseQty = Convert.ToDecimal((dMaterialId["MaterialPlan"] as DynamicObjectCollection)[0]["IncreaseQty"]);

            // Only the first MaterialPlan row is used. An empty collection throws before the
            // overload is reached.
            return setToMinPoQTY(RealApplyQty, lMaterialId, MinPOQty, IncreaseQty);
        }

        /// <summary>
        /// 设置满足MOQ数量
        /// </summary>
        /// <param name="RealApplyQty">申请数量</param>
        /// <param name="lMaterialId">物料ID</param>
        /// <param name="MinPOQty">最小起订量</param>
        /// <param name="IncreaseQty">递增数量</param>
        /// <returns>满足条件的数量</returns>
        public decimal setToMinPoQTY(decimal RealApplyQty, long lMaterialId, decimal MinPOQty, decimal IncreaseQty)
        {
            // Zero or negative requests always return 0, whatever the MOQ is, so no minimum order
            // is forced on an empty line.
            if (RealApplyQty <= 0) 
            {
                return 0; 
            }
            
            decimal L_MutIncreaseQty = 0; //递增数量*N
            //最终数量
            decimal OperationQty = RealApplyQty;

            if (IncreaseQty > 0)  //递增数量大于0时，满足数量需按照递增批量增加
            {
                // Rounds up to a whole number of increments. For example, 25 requested with
                // increment 10 gives 3 lots, which is 30.
                L_MutIncreaseQty = Math.Ceiling(RealApplyQty / IncreaseQty);   //向上取整 1.2==>2 1.5=2

                // The lot-rounded quantity still has to reach the MOQ. For example, with MOQ 50
                // the 30 above becomes 50. The returned MOQ is not itself rounded to the
                // increment.
                if (L_MutIncreaseQty * IncreaseQty > MinPOQty)
                {
                    OperationQty = L_MutIncreaseQty * IncreaseQty;
                }
                else
                {
                    OperationQty = MinPOQty;
                }

            }
            else if (MinPOQty > 0 && RealApplyQty < MinPOQty)  //递增数量等于0或者小于0时，满足MOQ数量就是最小起订量
            {
                // With no increment, a request below the MOQ is raised to the MOQ. A request at or
                // above the MOQ is returned unchanged.
                OperationQty = MinPOQty;
            }

            return OperationQty;
        }
    }
}
