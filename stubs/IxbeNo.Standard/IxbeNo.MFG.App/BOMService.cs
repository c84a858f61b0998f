// Stand-in for the platform maker's standard modules: the manufacturing module's BOM services over the
// BOM tables: a material's BOMs (T_ENG_BOM of the materials of its master id, T_BD_MATERIAL.FMASTERID;
// approved, enabled, the organisation's; the highest version the greatest number), and the BOMs'
// co-product rows as ENG_BOM's description loads them (whole bills by the view service).
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.MFG.Contracts.ENG;

namespace IxbeNo.MFG.App
{
    public class BOMService : IBOMService, IBomQueryService
    {
        public long GetHightVersionBomKey(Context ctx, long materialMasterId, long useOrgId)
        {
            return DBUtils.ExecuteScalar<long>(ctx, @"SELECT B.FID FROM T_ENG_BOM B JOIN T_BD_MATERIAL M ON M.FMATERIALID = B.FMATERIALID
                WHERE M.FMASTERID = @master AND B.FUSEORGID = @org AND B.FDOCUMENTSTATUS = 'C' AND B.FFORBIDSTATUS = 'A' ORDER BY B.FNUMBER DESC LIMIT 1", 0L,
                new SqlParam("@master", KDDbType.Int64, materialMasterId), new SqlParam("@org", KDDbType.Int64, useOrgId));
        }

        public List<DynamicObject> GetBomCobyData(Context ctx, List<long> bomIds)
        {
            var type = AppServiceContext.MetadataService.Load(ctx, "ENG_BOM", true).BusinessInfo.GetDynamicObjectType();
            return AppServiceContext.ViewService.Load(ctx, bomIds.Cast<object>().ToArray(), type)
                .SelectMany(bom => ((DynamicObjectCollection)bom["EntryBOMCOBY"]).Cast<DynamicObject>()).ToList();
        }
    }
}
