/*
 * Before the audit transaction, this collects the stores from the sub-entries of entry rows whose
 * ExecuteStatus and RowCancelStatus are both 'A'. If any of those stores is a target org of a
 * material control policy that locks FRackStatus, it throws and stops the audit. After the
 * transaction commits, it looks up the schedule for scheduleTypeId, runs it if one exists, and
 * clears the cached schedule-type data for that id. OnPreparePropertys makes sure the fields read
 * in BeginOperationTransaction are loaded.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    /// <summary>
    /// 物料上下架动态表单，添加 上下架状态-逻辑处理 插件
    /// 1.审核后，平台为调度实例加版添加按需化任务
    /// </summary>
    [Description("物料上下架申请单审核插件")]
    public class MaterialRackAudit : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// The schedule type id serves two purposes: it finds the schedule to run and it is the key
        /// whose cache is cleared.
        /// </summary>
        string scheduleTypeId = "5cf88b85a5485b";

        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // The two status fields and the store field are read in BeginOperationTransaction.
            // They are requested here so that they are loaded.
            e.FieldKeys.Add("FExecuteStatus");
            e.FieldKeys.Add("FRowCancelStatus");
            e.FieldKeys.Add("FStore");
            
        }
        public override void BeginOperationTransaction(BeginOperationTransactionArgs e)
        {
            base.BeginOperationTransaction(e);

            // Holds the distinct store ids in order of first appearance. The Contains check below
            // drops repeats.
            List<long> storeIds = new List<long>();
            foreach (var item in e.DataEntitys)
            {
                DynamicObjectCollection dycol = item["FEntity"] as DynamicObjectCollection;
                foreach (var subitem in dycol)
                {
                    // Only rows with both statuses equal to 'A' contribute stores; other rows are
                    // skipped entirely.
                    if (CommonExpand.GetDynamicValue<string>(subitem, "ExecuteStatus", null).Equals("A") &&
                        CommonExpand.GetDynamicValue<string>(subitem, "RowCancelStatus", null).Equals("A"))
                    {
                        DynamicObjectCollection dcSubCols = subitem["FSubEntity"] as DynamicObjectCollection;
                        foreach (DynamicObject subDO in dcSubCols)
                        {
                            // A missing store reads as 0, and that value is collected like any
                            // other id.
                            long storeId = CommonExpand.GetDynamicValue<long>(subDO, "Store_Id", 0);
                            if (!storeIds.Contains(storeId))
                            {
                                storeIds.Add(storeId);
                            }
                        }
                    }
                }

            }

            // With no qualifying rows, the policy query is skipped and the audit continues.
            if (storeIds.Count == 0)
            {
                return;
            }

            //过滤 发布组织，即门店组织，是否有门店组织下的物料可以维护上下架状态 
            string querySql = string.Format(@"SELECT FTARGETORGID,TOL.FNAME
                FROM T_ORG_BDCtrlPolicy TOB       
                INNER JOIN T_ORG_BDCtrlTOrgEntry TOBE ON TOBE.FPOLICYID = TOB.FPOLICYID
                INNER JOIN T_ORG_BDCtrlPropEntry TOBP ON TOBP.FTARGETORGENTRYID = TOBE.FTARGETORGENTRYID
                INNER JOIN {0} ST ON ST.FID = FTARGETORGID
                INNER JOIN T_ORG_ORGANIZATIONS_L TOL ON TOL.FORGID = FTARGETORGID AND TOL.FLOCALEID = @LocId
                WHERE TOB.FBASEDATATYPEID = 'BD_MATERIAL' AND TOBP.FKEY = 'FRackStatus' AND FLOCKED = '1' ;", StringUtils.GetSqlWithCardinality(storeIds.Count, "@FID"));

            // The query keeps material control policies where FRackStatus is locked. It limits the
            // target orgs to the store ids passed as an int table and returns org names in the
            // user's locale.
            List<SqlParam> paramList = new List<SqlParam>();
            // The ids go in as a table-valued parameter that matches the cardinality placeholder
            // built from storeIds.Count.
            paramList.Add(new SqlParam("@FID", KDDbType.udt_inttable, storeIds.ToArray()));
            paramList.Add(new SqlParam("@LocId", KDDbType.Int64, this.Context.UserLocale.LCID));

            DynamicObjectCollection lockedStores = DBUtils.ExecuteDynamicObject(Context, querySql, null, null, CommandType.Text, paramList.ToArray());
            // Any locked store blocks the whole audit. For example, two locked stores produce one
            // message with both names separated by commas.
            if (lockedStores.Count > 0)
            {
                List<string> storeNames = lockedStores.Select(p => p.GetDynamicValue<string>("FNAME")).ToList();
                throw new KDException("Audit",
                    string.Format("组织【{0}】下物料的控制策略,字段上下架状态为不可修改,无法执行上下级状态变更，请登录Administrator设置！", string.Join(",", storeNames)));
            }

        }

        /// <summary>
        /// 操作完事务的插件调用。
        /// 在操作事务已提交，且已释放锁的过程中执行
        /// </summary>
        /// <param name="e"></param>
        public override void AfterExecuteOperationTransaction(AfterExecuteOperationTransaction e)
        {
            base.AfterExecuteOperationTransaction(e);
            // If no schedule of this type exists, or it has no ScheduleId, nothing is run and the
            // cache is left unchanged.
            var schedule = ScheduleBusinessServiceHelper.GetScheduleByTypeId(this.Context, this.scheduleTypeId);
            if (schedule != null && !string.IsNullOrEmpty(schedule.ScheduleId))
            {
                schedule.IsDebug = true;
                PaaSScheduleServiceHelper.RunSchedule(this.Context, schedule);
                // The cache is cleared only after a run.
                this.CleanScheduleCache();
            }
           
        }

        /// <summary>
        /// 清除指定调度缓存
        /// </summary>
        private void CleanScheduleCache()
        {
            // Loads the BOS_SCHEDULETYPE metadata to get its dynamic object type, then clears the
            // cached data for the single scheduleTypeId key.
            var formMeta = MetaDataServiceHelper.Load(this.Context, "BOS_SCHEDULETYPE", true) as FormMetadata;
            BusinessDataServiceHelper.ClearCache(this.Context, formMeta.BusinessInfo.GetDynamicObjectType(), new string[] { this.scheduleTypeId }); 
        }
    }
}
