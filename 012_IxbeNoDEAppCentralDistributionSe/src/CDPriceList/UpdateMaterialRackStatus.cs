/*
 * Keeps the on-sale (rack) status of store materials in line with a distribution price list's
 * audit and effective state. After an operation's transaction ends, the plug-in maps the operation
 * to a target status: "A" for audit or effective, "B" for unaudit or uneffective. It then builds a
 * SQL filter, either on whole bill ids or, for row-level operations, on the affected entry ids.
 * UpdateRackStatus finds the materials of the bill's default store that share a master id with
 * those entries. It moves their rack rows away from the opposite status and clears the material
 * cache for them.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.BD.Contracts;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.CDPriceList
{
    /// <summary>
    /// 物料上下架状态更新服务
    /// </summary>
    [Description("根据配送价目表更新物料上下架状态，示例客户个性化需求")]
    public class UpdateMaterialRackStatus : AbstractOperationServicePlugIn
    {

        /// <summary>
        /// Operation codes compared with FormOperation.Operation to choose the target status.
        /// </summary>
        private const string Audit = "Audit";

        private const string UnAudit = "UnAudit";

        private const string RowAudit = "RowAudit";

        private const string RowUnAudit = "RowUnAudit";

        /// <summary>
        /// Whole-list "UnEffective" goes with UnAudit and takes items off sale, and "Effective"
        /// goes with Audit and puts them on sale, matching the row-level operations.
        /// </summary>
        private const string Forbid = "UnEffective";

        private const string UnForbid = "Effective";

        private const string RowForbid = "SubUnEffective";

        private const string RowUnForbid = "SubEffective";

        private const string MaterialEntityProperty = "SCMS_PRICELISTENTRY";

        private const string StoreOrgEntityProperty = "SCMS_APPLYSTORES";
        /// <summary>
        /// These are loaded for the operation, but the status update itself reads from the
        /// database, not from these entities.
        /// </summary>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            base.OnPreparePropertys(e);
            e.FieldKeys.Add("FStoreId");
            e.FieldKeys.Add("FMaterialId");
            e.FieldKeys.Add("FEntryForbidStatus");
            e.FieldKeys.Add("FForbidStatus");
            e.FieldKeys.Add("FStoreDefault");
        }

        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);
            // With no bills there are no ids, and the IN clause below would be empty.
            if (e.DataEntitys.Count() == 0)
            {
                return;
            }
            if (base.FormOperation.Operation == Audit || base.FormOperation.Operation == UnForbid)
            {
                //审核信息提交事务后
                string billIds = string.Format("TSA.FID IN ({0})", string.Join(",", e.DataEntitys.Select(p => Convert.ToInt32(p["id"])).ToList()));
                UpdateRackStatus("A", billIds);
            }
            if (base.FormOperation.Operation == UnAudit || base.FormOperation.Operation == Forbid)
            {
                //反审核信息提交事务后
                string billIds = string.Format("TSA.FID IN ({0})", string.Join(",", e.DataEntitys.Select(p => Convert.ToInt32(p["id"])).ToList()));
                UpdateRackStatus("B", billIds);
            }
            if (base.FormOperation.Operation == RowAudit || base.FormOperation.Operation == RowUnForbid)
            {

                foreach (var billData in e.DataEntitys)
                {
                    // Row-level operations pass EndSetStatusTransactionArgs, whose PkEntryIds
                    // pairs a bill id (key) with an affected entry id (value). Only this bill's
                    // pairs are kept, so each bill runs its own update.
                    var entryIds = (e as EndSetStatusTransactionArgs).PkEntryIds.Where(p => Convert.ToInt32(p.Key) == Convert.ToInt32(billData["Id"]))?.ToList();
                    List<long> entryIdList = entryIds.Select(o => Convert.ToInt64(o.Value)).ToList();
                    string idSqlStr = string.Format("TSAE.FENTRYID IN ({0})", string.Join(",", entryIdList));
                    UpdateRackStatus("A", idSqlStr);

                }
            }
            if (base.FormOperation.Operation == RowUnAudit || base.FormOperation.Operation == RowForbid)
            {

                foreach (var billData in e.DataEntitys)
                {
                    var entryIds = (e as EndSetStatusTransactionArgs).PkEntryIds.Where(p => Convert.ToInt32(p.Key) == Convert.ToInt32(billData["Id"]))?.ToList();
                    List<long> entryIdList = entryIds.Select(o => Convert.ToInt64(o.Value)).ToList();
                    string idSqlStr = string.Format("TSAE.FENTRYID IN ({0})", string.Join(",", entryIdList));
                    UpdateRackStatus("B", idSqlStr);

                }
            }
        }
        /// <summary>
        /// 上下架物料
        /// </summary>
        private void UpdateRackStatus(string toPackStatus, string sqlStr)
        {

            // Status only moves from its opposite: "A" updates rows that are now "B", and "B"
            // updates rows that are now "A". Rows already at the target are left alone.
            string fromPackStatus = toPackStatus == "A" ? "B" : "A";
            // Only non-forbidden entries put materials on sale, while taking materials off sale
            // uses every entry in scope.
            string filterSql = toPackStatus == "A" ? " AND TSAE.FFORBIDSTATUS = 'A' " : "";

            // Each entry material is mapped through its master id to the material record whose use
            // organisation is the bill's default applied store.
            string strSql = $@"SELECT DISTINCT TBM2.FMATERIALID
                            FROM T_SCMS_ALLOTPRICELIST TSA
                            INNER JOIN T_SCMS_APPLYSTORES TSAS ON TSAS.FID = TSA.FID AND FSTOREDEFAULT = 1
                            INNER JOIN T_SCMS_AllotPriceListEntry TSAE ON TSAE.FID = TSA.FID {filterSql}
                            INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = TSAE.FMATERIALID 
                            INNER JOIN T_BD_MATERIAL TBM2 ON TBM2.FMASTERID = TBM.FMASTERID AND TBM2.FUSEORGID = TSAS.FSTOREID
                            WHERE {sqlStr}";
            DynamicObjectCollection columnValue = DBUtils.ExecuteDynamicObject(base.Context, strSql);
            // When no store material matches, neither the merge nor the cache clearing runs.
            if (columnValue.Count > 0)
            {
                // These ids are the same set the merge's source query selects, and they are kept
                // for cache clearing.
                List<string> ids = columnValue.Select(p => p["FMATERIALID"].ToString()).ToList();
             

                // The MERGE only changes existing T_DEBD_MaterialDining rows. A material with no
                // row there gets none created.
                strSql = $@"/*dialect*/
                        MERGE INTO T_DEBD_MaterialDining TCY
                            USING(
                            SELECT DISTINCT TBM2.FMATERIALID
                            FROM T_SCMS_ALLOTPRICELIST TSA
                            INNER JOIN T_SCMS_APPLYSTORES TSAS ON TSAS.FID = TSA.FID AND FSTOREDEFAULT = 1
                            INNER JOIN T_SCMS_AllotPriceListEntry TSAE ON TSAE.FID = TSA.FID {filterSql}
                            INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = TSAE.FMATERIALID 
                            INNER JOIN T_BD_MATERIAL TBM2 ON TBM2.FMASTERID = TBM.FMASTERID AND TBM2.FUSEORGID = TSAS.FSTOREID
                            WHERE {sqlStr}
                            ) ST
                            ON(TCY.FMATERIALID = ST.FMATERIALID AND TCY.FRACKSTATUS = '{fromPackStatus}')
                            WHEN MATCHED THEN 
                            UPDATE SET TCY.FRACKSTATUS = '{toPackStatus}';";
                DBUtils.Execute(base.Context, strSql);
                // Cached BD_MATERIAL objects for these ids are cleared, so later loads read them
                // again rather than from cache.
                FormMetadata material = MetaDataServiceHelper.Load(base.Context,"BD_MATERIAL", true) as FormMetadata;
                BusinessDataServiceHelper.ClearCache(base.Context, material.BusinessInfo.GetDynamicObjectType(), ids.ToArray());
            }
        }
    }
}
