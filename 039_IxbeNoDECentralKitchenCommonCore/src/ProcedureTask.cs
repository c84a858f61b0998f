/*
 * Static helpers that build SQL text and run it through DBUtils.ExecuteDynamicObject, returning
 * rows for BOM and craftwork resource lookups. The two BOM methods first pick one BOM header, the
 * newest by FAPPROVEDATE among those with FDOCUMENTSTATUS 'C' and FFORBIDSTATUS 'A'. They then
 * join that BOM's child or co-product rows to material and unit names in the user's locale LCID,
 * and attach each row material's own newest such BOM id. The two resource methods read the detail
 * rows of one craftwork resource header. No state is kept between calls.
 */
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.CentralKitchen.Common.Core
{
    [HotUpdate]
    public class ProcedureTask
    {
        #region 根据物料ID去查一阶BOM
        /// <summary>
        /// 根据物料ID去查一阶BOM
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="materialId"></param>
        /// <returns></returns>
        public static DynamicObjectCollection GetBomChild(Context ctx, long materialId)
        {
            StringBuilder sbSql = new StringBuilder();
            // QTY comes from FNUMERATOR here, while the co-product query takes FQTY, so callers
            // read the same column name from different sources.
            sbSql.AppendLine("SELECT isnull(CDB.FID,0) BOMID,BC.FENTRYID,BC.FMATERIALID MATERIALID,BC.FUNITID UNITID,BC.FNUMERATOR QTY,M.FNUMBER MATERIALNUMBER,ML.FNAME MATERIALNAME,U.FNUMBER UNITNUMBER,UL.FNAME UNITNAME");
            // TOP 1 with a descending approve date keeps a single header; if the material has no
            // qualifying BOM, B is empty and the method returns no rows.
            sbSql.AppendLine($"FROM (select top 1 * from T_ENG_BOM where FMATERIALID={materialId} AND FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' order by FAPPROVEDATE DESC) B");
            sbSql.AppendLine("LEFT JOIN T_ENG_BOMCHILD BC ON B.FID=BC.FID ");
            sbSql.AppendLine("LEFT JOIN T_BD_MATERIAL M ON M.FMATERIALID=BC.FMATERIALID");
            sbSql.AppendLine($"LEFT JOIN T_BD_MATERIAL_L ML ON ML.FMATERIALID=M.FMATERIALID AND ML.FLOCALEID={ctx.UserLocale.LCID}");
            sbSql.AppendLine("LEFT JOIN T_BD_UNIT U ON U.FUNITID =BC.FUNITID ");
            sbSql.AppendLine($"LEFT JOIN T_BD_UNIT_L UL ON UL.FUNITID =U.FUNITID AND UL.FLOCALEID={ctx.UserLocale.LCID} ");
            // ROW_NUMBER partitioned by material with row=1 picks each child material's newest
            // qualifying BOM. For example, a child with BOMs approved on two dates gets the later
            // one's FID as BOMID, and a child with none gets 0 via isnull.
            sbSql.AppendLine("LEFT JOIN (select ROW_NUMBER() over (PARTITION by FMATERIALID order by FAPPROVEDATE DESC) row,* ");
            sbSql.AppendLine("    from T_ENG_BOM where FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' ");
            sbSql.AppendLine("    ) CDB ON CDB.FMATERIALID=BC.FMATERIALID AND row=1 ");
            // The null check drops the single all-null row the left join yields when the chosen
            // BOM has no children; only children with FMATERIALTYPE '1' are kept.
            sbSql.AppendLine("WHERE BC.FMATERIALID is not null AND BC.FMATERIALTYPE='1' ");
            return DBUtils.ExecuteDynamicObject(ctx, sbSql.ToString());
        }
        #endregion

        #region 根据物料ID去查多阶BOM/Copy页签
        /// <summary>
        /// 根据物料ID去查多阶BOM/Copy页签
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="materialId"></param>
        /// <returns></returns>
        public static DynamicObjectCollection GetBomCopyByDetail(Context ctx, long materialId)
        {
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine("SELECT isnull(CDB.FID,0) BOMID,BC.FENTRYID,BC.FMATERIALID MATERIALID,BC.FUNITID UNITID,BC.FQTY QTY,M.FNUMBER MATERIALNUMBER,ML.FNAME MATERIALNAME,U.FNUMBER UNITNUMBER,UL.FNAME UNITNAME,CDB.FWorkproduce PRODUCE,BC.FCOBYTYPE TYPE");
            // Unlike GetBomChild, this finds the newest qualifying BOM that lists the material as
            // a child, then reads that BOM's T_ENG_BOMCOBY rows.
            sbSql.AppendLine($"FROM (select top 1 T.FID from T_ENG_BOMCHILD T left join T_ENG_BOM T1 ON T.FID=T1.FID where T.FMATERIALID={materialId} AND T1.FDOCUMENTSTATUS='C' AND T1.FFORBIDSTATUS='A' order by T1.FAPPROVEDATE DESC) B");
            sbSql.AppendLine("LEFT JOIN T_ENG_BOMCOBY BC ON B.FID=BC.FID");
            sbSql.AppendLine("LEFT JOIN T_BD_MATERIAL M ON M.FMATERIALID=BC.FMATERIALID");
            sbSql.AppendLine($"LEFT JOIN T_BD_MATERIAL_L ML ON ML.FMATERIALID=M.FMATERIALID AND ML.FLOCALEID={ctx.UserLocale.LCID}");
            sbSql.AppendLine("LEFT JOIN T_BD_UNIT U ON U.FUNITID =BC.FUNITID ");
            sbSql.AppendLine($"LEFT JOIN T_BD_UNIT_L UL ON UL.FUNITID =U.FUNITID AND UL.FLOCALEID={ctx.UserLocale.LCID} ");
            sbSql.AppendLine("LEFT JOIN (select ROW_NUMBER() over (PARTITION by FMATERIALID order by FAPPROVEDATE DESC) row,* ");
            sbSql.AppendLine("    from T_ENG_BOM where FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' ");
            sbSql.AppendLine("    ) CDB ON CDB.FMATERIALID=BC.FMATERIALID AND row=1 ");
            // Filters out the empty left-join row when the found BOM has no co-product entries.
            sbSql.AppendLine("WHERE BC.FMATERIALID is not null");
            return DBUtils.ExecuteDynamicObject(ctx, sbSql.ToString());
        }
        #endregion

        #region 根据工服资源ID去查工服资源
        /// <summary>
        /// 根据工服资源ID去查工服资源
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="resourceId"></param>
        /// <returns></returns>
        public static DynamicObjectCollection GetWorkClothesRecource(Context ctx, int resourceId)
        {
            StringBuilder sbSql = new StringBuilder();
            // Returns the detail entries whose FID equals resourceId, and only while the status
            // filters match; otherwise the result is empty.
            sbSql.AppendLine($@"SELECT CD.FENTRYID,CD.FRESOURCEID RESOURCE,CD.FUNITID UNIT,CD.FREQUIREQTY QTY FROM T_CK_CraftworkSRCDetail CD LEFT JOIN T_CK_CraftworkResource CR ON CR.FID=CD.FID 
                            WHERE CD.FID={resourceId} AND FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' ");
            return DBUtils.ExecuteDynamicObject(ctx, sbSql.ToString());
        }
        #endregion

        #region 根据容器资源ID去查容器资源
        /// <summary>
        /// 根据容器资源ID去查容器资源
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="resourceId"></param>
        /// <returns></returns>
        public static DynamicObjectCollection GetContainerRecource(Context ctx, int resourceId)
        {
            StringBuilder sbSql = new StringBuilder();
            // Same shape as the detail query, but FVESSELID is aliased RESOURCE, so both resource
            // kinds yield identical column names.
            sbSql.AppendLine($@"SELECT CD.FENTRYID,CD.FVESSELID RESOURCE,CD.FUNITID UNIT,CD.FREQUIREQTY QTY FROM T_CK_CraftworkSRCVessel CD LEFT JOIN T_CK_CraftworkResource CR ON CR.FID=CD.FID 
                            WHERE CD.FID={resourceId} AND FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' ");
            return DBUtils.ExecuteDynamicObject(ctx, sbSql.ToString());
        }
        #endregion
    }
}
