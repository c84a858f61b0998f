/*
 * Reads the rows that stock planning needs from several sources: entries of summed and single
 * goods requests, BOM headers, machining plan entries with their latest BOM, and materials whose
 * rack status is 'B'. The first four methods share one pattern. The ID list is de-duplicated,
 * passed as an integer-table parameter and inner-joined through fn_StrSplit, so only rows whose ID
 * is in the list come back. Where an isSelectHead flag exists, true matches the IDs against header
 * FID and false against entry FENTRYID. The methods share no state and each runs a single query.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.KDThread;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.VerificationHelper;
using IxbeNo.DE.CentralDistribution.Contracts;
using IxbeNo.DE.Common.BusinessEntity.CD;
using IxbeNo.SCM.ServiceHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.CentralDistribution.App.Core
{
    public class StockPlanService : IStockPlanService
    {
        /// <summary>
        /// 获取叫货汇总单列表信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="lstIds"></param>
        /// <param name="isSelectHead">true：表头列表勾选；false：明细列表勾选</param>
        /// <returns></returns>
        public DynamicObjectCollection GetApplySumData(Context ctx, List<long> lstIds, bool isSelectHead)
        {
            // Each entry's material is mapped through FMASTERID to the copy used by the entry's
            // application org. Entries with no such copy, or whose copy has FERPCLSID '6', drop
            // out through the inner joins. onlyDirect is 1 only when that copy has FIsDirectCD 1
            // and FIsUnificationCD 0.
            string sqlStr = @"SELECT T2.FENTRYID,
                                T1.FBILLNO,
                                T1.FDistributionOrgId,
                                T2.FMATERIALID,
                                T2.FUNITID,
                                T2.FApproveQty,
                                T2.FApplicationDate,
                                ---T2.FBOMID,
                                T2.FBASEUNITID,
                                T2.FBASEUNITQTY,
                                T2.FAUXPROPID,
                                CASE WHEN TBMBZ.FIsDirectCD = 1 AND TBMBZ.FIsUnificationCD = 0 THEN 1 ELSE 0 END onlyDirect
                    FROM T_SCMH_ApplyGoolsSum T1
                    INNER JOIN T_SCMH_ApplyGoolsSumEntry T2 ON T2.FID = T1.FID
                    INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = T2.FMATERIALID
                    INNER JOIN T_BD_MATERIAL TBMZ ON TBMZ.FMASTERID = TBM.FMASTERID AND TBMZ.FUSEORGID = T2.FAPPLICATIONORGID
                    INNER JOIN T_BD_MATERIALBASE TBMBZ ON TBMBZ.FMATERIALID = TBMZ.FMATERIALID AND TBMBZ.FERPCLSID <> '6'
                    INNER JOIN TABLE(fn_StrSplit(@FID,',',1)) T3 ";
            // The split-table join has no ON clause until one of these branches appends it; true
            // treats the IDs as header FIDs and false as entry FENTRYIDs.
            if (isSelectHead)
            {
                sqlStr += "ON T3.FID = T1.FID ";
            }
            else
            {
                sqlStr += "ON T3.FID = T2.FENTRYID ";
            }

            List<SqlParam> lstSql = new List<SqlParam>();
            // Distinct removes repeated IDs before they reach the table parameter, so a repeated
            // ID does not return its rows twice through the inner join.
            lstSql.Add(new SqlParam("@FID", KDDbType.udt_inttable, lstIds.Distinct().ToArray()));

            return DBUtils.ExecuteDynamicObject(ctx, sqlStr, null, null, CommandType.Text, lstSql.ToArray());
        }

        /// <summary>
        /// 获取叫货列表信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="lstIds"></param>
        /// <returns></returns>
        public DynamicObjectCollection GetApplyGoodsData(Context ctx, List<long> lstIds,long orgId, bool isSelectHead)
        {
            // Unlike GetApplySumData, the FERPCLSID '6' filter and the onlyDirect flags use the
            // entry's own material, while the returned FMATERIALID is the copy that orgId uses.
            // Entries whose material has no copy in orgId are dropped by the inner join.
            string sqlStr = @"SELECT T2.FENTRYID,
                                T1.FBILLNO,
                                T1.FApplicationOrgId,
                                TBMZ.FMATERIALID,
                                T2.FUNITID,
                                T2.FApproveQty,
                                T1.FAPPLICATIONDATE,
                                T2.FBASEUNITID,
                                T2.FBASEUNITQTY,
                                T2.FAUXPROPID,
                                CASE WHEN TBMB.FIsDirectCD = 1 AND TBMB.FIsUnificationCD = 0 THEN 1 ELSE 0 END onlyDirect
                    FROM T_SCMS_ApplyGools T1
                    INNER JOIN T_SCMS_ApplyGoolsEntry T2 ON T2.FID = T1.FID
                    INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = T2.FMATERIALID
                    INNER JOIN T_BD_MATERIALBASE TBMB ON TBMB.FMATERIALID = TBM.FMATERIALID AND TBMB.FERPCLSID <> '6'
                    INNER JOIN T_BD_MATERIAL TBMZ ON TBMZ.FMASTERID = TBM.FMASTERID AND TBMZ.FuseOrgid = @orgId
                    INNER JOIN TABLE(fn_StrSplit(@FID,',',1)) T3 ";
            if (isSelectHead)
            {
                sqlStr += "ON T3.FID = T1.FID ";
            }
            else
            {
                sqlStr += "ON T3.FID = T2.FENTRYID ";
            }

            List<SqlParam> lstSql = new List<SqlParam>();
            lstSql.Add(new SqlParam("@FID", KDDbType.udt_inttable, lstIds.Distinct().ToArray()));
            lstSql.Add(new SqlParam("@orgId", KDDbType.Int64, orgId));

            return DBUtils.ExecuteDynamicObject(ctx, sqlStr, null, null, CommandType.Text, lstSql.ToArray());
        }

        /// <summary>
        /// 获取BOM版本信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="lstIds"></param>
        /// <returns></returns>
        public DynamicObjectCollection GetBOMSummaryData(Context ctx, List<long> lstIds)
        {
            // Here the IDs can only be BOM header FIDs, so there is no head or entry choice; each
            // matching BOM returns one row with its use org, material, units and auxiliary
            // property.
            string sqlStr = @"SELECT T1.FID,   
                                     T1.FUSEORGID,                              
                                     T1.FMATERIALID,
                                     T1.FUNITID,
                                     T1.FBASEUNITID,
                                     T1.FAUXPROPID
                            FROM T_ENG_BOM T1
                            INNER JOIN TABLE(fn_StrSplit(@FID,',',1)) T2 ON T2.FID = T1.FID ";

            List<SqlParam> lstSql = new List<SqlParam>();
            lstSql.Add(new SqlParam("@FID", KDDbType.udt_inttable, lstIds.Distinct().ToArray()));

            return DBUtils.ExecuteDynamicObject(ctx, sqlStr, null, null, CommandType.Text, lstSql.ToArray());
        }

        /// <summary>
        /// 获取计划单信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="lstIds"></param>
        /// <returns></returns>
        public DynamicObjectCollection GetProoductData(Context ctx, List<long> lstIds, bool isSelectHead)
        {
            // The LEFT JOIN attaches, per entry material, the approved ('C'), not forbidden ('A')
            // BOM with the latest FAPPROVEDATE; NOT EXISTS rejects any BOM that has a later one.
            // The match is on material alone, with no org condition. Entries with no such BOM
            // still return, with TEB.FID null.
            string sqlStr = @"SELECT T2.FENTRYID,
                            T1.FBILLNO,
                            T1.FPLANORGID,
                            T2.FMATERIALID,
                            T2.FUNITID,
                            T2.FPlanQty,
                            ---T2.FAPPLYDATE,
                            ---T2.FBOMID,
                            T2.FBASEUNITID,
                            T2.FBASEQTY,
                            T2.FAUXPROPID,
                            TEB.FID
                FROM T_CK_MachiningPlan T1
                INNER JOIN T_CK_MachiningPlanEntry T2 ON T2.FID = T1.FID                
                LEFT JOIN T_ENG_BOM TEB ON TEB.FMATERIALID = T2.FMATERIALID AND TEB.FDOCUMENTSTATUS = 'C' AND TEB.FFORBIDSTATUS = 'A'
                  AND NOT EXISTS (SELECT 1 FROM T_ENG_BOM WHERE FMATERIALID = TEB.FMATERIALID AND FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' AND FAPPROVEDATE > TEB.FAPPROVEDATE) 
                INNER JOIN TABLE(fn_StrSplit(@FID,',',1)) T3 ";
            if (isSelectHead)
            {
                sqlStr += "ON T3.FID = T1.FID ";
            }
            else
            {
                sqlStr += "ON T3.FID = T2.FENTRYID ";
            }

            List<SqlParam> lstSql = new List<SqlParam>();
            lstSql.Add(new SqlParam("@FID", KDDbType.udt_inttable, lstIds.Distinct().ToArray()));

            return DBUtils.ExecuteDynamicObject(ctx, sqlStr, null, null, CommandType.Text, lstSql.ToArray());
        }

        /// <summary>
        /// 获取已下架的物料
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="materialIdList">物料Id集合</param>
        /// <returns></returns>
        public List<long> GetDownRackMaterial(Context ctx, List<long> materialIdList)
        {
            // The IDs are joined with commas straight into the IN list; there is no DISTINCT, so a
            // material with several 'B' rows appears once per row.
            string sqlWhere = string.Format($"SELECT FMATERIALID FROM T_DEBD_MaterialDining WHERE FRACKSTATUS = 'B' AND FMATERIALID IN ({string.Join(",", materialIdList)})");
            DynamicObjectCollection downRackMaterial = DBUtils.ExecuteDynamicObject(ctx, sqlWhere);

            List<long> downRackMaterialIdList = new List<long>();
            // When nothing matches, the empty list created above is returned, not null.
            if (downRackMaterial.Count > 0)
            {
                downRackMaterialIdList = downRackMaterial.Select(p => Convert.ToInt64(p["FMATERIALID"])).ToList();
            }

            return downRackMaterialIdList;
        }

    }
}
