/*
 * Scheduled job that applies today's material shelving requests. When an approved, uncancelled
 * request row dated today is still pending, the job writes that request's apply type into the rack
 * status of the affected materials, marks those rows executed and then clears the material cache.
 * Run stores the context in a field that every query method reads, so Run must set it before any
 * helper runs. The existence check, the update and the cache query all use the same filters and
 * the same date. The cache query relies on the rows having already been switched from 'A' to 'B'.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.SCM.App.Core
{
    /// <summary>
    /// 物料上下架申请单执行计划插件
    /// </summary>
    [Description("物料上下架申请单执行计划插件")]
    public class SPMaterialRackService : IScheduleService
    {
        /// <summary>
        /// Set by Run on each execution and read by all the query methods; the instance holds no
        /// other state.
        /// </summary>
        private Context ctx;

        public void Run(Context ctx, Schedule schedule)
        {
            this.ctx = ctx;
            SPMaterialRack(schedule);
        }

        private void SPMaterialRack(Schedule schedule)
        {
            //获取系统日期
            DateTime sysDate = Convert.ToDateTime(TimeServiceHelper.GetSystemDateTime(ctx).ToShortDateString());
            //判断是否存在当日需执行的物料上下架申请数据
            bool hasBeExecuteData = FoundBeExecuteData(sysDate);

            // Returns before any SQL write when nothing is pending, so a run with no due rows
            // leaves the rack status and the cache untouched.
            if (!hasBeExecuteData)
            {
                return;
            }

            //物料上下架申请单
            ExecuteMtrlRack(sysDate);
        }

        /// <summary>
        /// 执行物料上下架
        /// </summary>
        /// <param name="sysDate">系统日期</param>
        private void ExecuteMtrlRack(DateTime sysDate)
        {
            // ST lists, for material base data, the create org and target orgs whose control
            // policy locks FRackStatus. BT finds each pending row's store and the material that
            // shares its master id with that store as use org. The MERGE sets FRACKSTATUS to the
            // apply type for those materials and for their copies allocated from the store to a
            // locked target org. Materials with no MaterialDining row get no new row, because
            // there is only a WHEN MATCHED branch.
            string sql = $@"/*dialect*/WITH ST AS (
	            SELECT TOB.FCREATEORGID,TOBE.FTargetOrgId 
	            FROM T_ORG_BDCtrlPolicy TOB       --基础资料控制策略 
	            INNER JOIN T_ORG_BDCtrlTOrgEntry TOBE ON TOBE.FPOLICYID = TOB.FPOLICYID
	            INNER JOIN T_ORG_BDCtrlPropEntry TOBP ON TOBP.FTARGETORGENTRYID = TOBE.FTARGETORGENTRYID
	            WHERE TOB.FBASEDATATYPEID = 'BD_MATERIAL' AND TOBP.FKEY = 'FRackStatus'
	            AND TOBP.FCONTROLTYPEID = 1 AND TOBP.FLOCKED = 1 )
            ,BT AS (
	            SELECT DISTINCT TSM.FAPPLYTYPE,TSMS.FSTORE,TBM.FMATERIALID
	            FROM T_SCMH_MaterialRackApply TSM
	            INNER JOIN T_SCMH_MatRackEntry TSME ON TSME.FID = TSM.FID
	            INNER JOIN T_SCMH_MatRackSubEntry TSMS ON TSMS.FEntryID = TSME.FEntryID
	            INNER JOIN T_BD_MATERIAL TBMB ON TBMB.FMATERIALID = TSME.FMATERIALID
	            INNER JOIN T_BD_MATERIAL TBM ON TBMB.FMASTERID = TBM.FMASTERID AND TBM.FUSEORGID = TSMS.FSTORE
	            WHERE FEXECUTEDATE = @DATE 
	            AND TSM.FDOCUMENTSTATUS = 'C' AND TSM.FCANCELSTATUS = 'A' AND TSME.FROWCANCELSTATUS = 'A' AND TSME.FEXECUTESTATUS = 'A')
            MERGE INTO T_DEBD_MaterialDining TDM
            USING (SELECT DISTINCT FAPPLYTYPE,TOBA.FDESTID MatId
	            FROM BT
	            INNER JOIN T_ORG_BASEDATAALLOCATEENTRY TOBA ON TOBA.FSOURCEORGID = BT.FSTORE AND FSOURCEID = BT.FMATERIALID 
	            INNER JOIN ST ON ST.FCREATEORGID = BT.FSTORE AND ST.FTargetOrgId = TOBA.FDESTORGID 
            UNION SELECT DISTINCT FAPPLYTYPE,FMATERIALID FROM BT) T2
            ON(TDM.FMATERIALID = T2.MatId)
            WHEN MATCHED 
            THEN UPDATE SET TDM.FRACKSTATUS = T2.FAPPLYTYPE; ";

            // Flags the same set of rows as executed ('B'), so a later run on the same day no
            // longer finds them pending.
            string markExecutedSql = $@"UPDATE T_SCMH_MatRackEntry 
            SET FEXECUTESTATUS = 'B' 
            FROM T_SCMH_MaterialRackApply TSM,T_SCMH_MatRackEntry TSME
            WHERE TSME.FID = TSM.FID 
            AND FEXECUTEDATE = @DATE  
            AND TSM.FDOCUMENTSTATUS = 'C' AND FCANCELSTATUS = 'A' AND TSME.FROWCANCELSTATUS = 'A' AND FEXECUTESTATUS = 'A';";

            List<SqlParam> parameter = new List<SqlParam>();
            parameter.Add(new SqlParam("@DATE", KDDbType.DateTime, sysDate));

            // Both statements go in one call that shares one @DATE parameter, with the merge text
            // first, so the rows are still 'A' while the merge reads them.
            DBUtils.Execute(ctx, sql + markExecutedSql, parameter);

            // Runs after the rows are set to 'B', so its query filters on FEXECUTESTATUS =
            // 'B' to find the materials whose rows were just marked executed.
            ClearMatCache(sysDate);
        }

        /// <summary>
        /// 清除物料缓存
        /// </summary>
        /// <param name="sysDate"></param>
        private void ClearMatCache(DateTime sysDate)
        {
            // Repeats the store, master id and allocation logic of the merge, but for rows already
            // in state 'B'. It therefore also returns materials from rows for the same date that
            // were marked executed by an earlier run.
            string sql = $@"/*dialect*/WITH ST AS (
	            SELECT TOB.FCREATEORGID,TOBE.FTargetOrgId 
	            FROM T_ORG_BDCtrlPolicy TOB       --基础资料控制策略 
	            INNER JOIN T_ORG_BDCtrlTOrgEntry TOBE ON TOBE.FPOLICYID = TOB.FPOLICYID
	            INNER JOIN T_ORG_BDCtrlPropEntry TOBP ON TOBP.FTARGETORGENTRYID = TOBE.FTARGETORGENTRYID
	            WHERE TOB.FBASEDATATYPEID = 'BD_MATERIAL' AND TOBP.FKEY = 'FRackStatus'
	            AND TOBP.FCONTROLTYPEID = 1 AND TOBP.FLOCKED = 1 )
            ,BT AS (
	            SELECT DISTINCT TSMS.FSTORE,TBM.FMATERIALID
	            FROM T_SCMH_MaterialRackApply TSM
	            INNER JOIN T_SCMH_MatRackEntry TSME ON TSME.FID = TSM.FID
	            INNER JOIN T_SCMH_MatRackSubEntry TSMS ON TSMS.FEntryID = TSME.FEntryID
	            INNER JOIN T_BD_MATERIAL TBMB ON TBMB.FMATERIALID = TSME.FMATERIALID
	            INNER JOIN T_BD_MATERIAL TBM ON TBMB.FMASTERID = TBM.FMASTERID AND TBM.FUSEORGID = TSMS.FSTORE
	            WHERE FEXECUTEDATE = @DATE 
	            AND TSM.FDOCUMENTSTATUS = 'C' AND TSM.FCANCELSTATUS = 'A' AND TSME.FROWCANCELSTATUS = 'A' AND TSME.FEXECUTESTATUS = 'B')
            SELECT DISTINCT TOBA.FDESTID MatId
	            FROM BT
	            INNER JOIN T_ORG_BASEDATAALLOCATEENTRY TOBA ON TOBA.FSOURCEORGID = BT.FSTORE AND FSOURCEID = BT.FMATERIALID 
	            INNER JOIN ST ON ST.FCREATEORGID = BT.FSTORE AND ST.FTargetOrgId = TOBA.FDESTORGID 
            UNION SELECT DISTINCT FMATERIALID FROM BT; ";

            List<SqlParam> parameter = new List<SqlParam>();
            parameter.Add(new SqlParam("@DATE", KDDbType.DateTime, sysDate));

            DynamicObjectCollection dyColMatId = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, parameter.ToArray());

            // The MatId values become strings and are passed as keys for the entity type built
            // from the BD_MATERIAL metadata.
            List<string> matIdList = dyColMatId.Select(p => CommonExpand.GetDynamicValue<string>(p, "MatId")).ToList();

            FormMetadata meta = MetaDataServiceHelper.Load(ctx, "BD_MATERIAL") as FormMetadata;
            BusinessDataServiceHelper.ClearCache(ctx, meta.BusinessInfo.GetDynamicObjectType(), matIdList.ToArray());

        }

        /// <summary>
        /// 判断是否存在要执行的数据
        /// </summary>
        /// <param name="sysDate">系统日期</param>
        /// <returns></returns>
        private bool FoundBeExecuteData(DateTime sysDate)
        {
            // Counts with the same filters as the update statement, so a positive count means at
            // least one row will be merged and marked.
            string sql = $@"SELECT COUNT(*) 
            FROM T_SCMH_MaterialRackApply TSM
            INNER JOIN T_SCMH_MatRackEntry TSME ON TSME.FID = TSM.FID 
            WHERE FEXECUTEDATE = @DATE 
            AND TSM.FDOCUMENTSTATUS = 'C' AND FCANCELSTATUS = 'A' AND TSME.FROWCANCELSTATUS = 'A' AND FEXECUTESTATUS = 'A' ";
            int result = DBUtils.ExecuteScalar<int>(ctx, sql, 0, new SqlParam[] { new SqlParam("@DATE", KDDbType.DateTime, sysDate) });
            return result > 0;
        }
    }
}
