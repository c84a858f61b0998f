/*
 * Provides database reads around the "DE_SCMS_ApplyGools" form. It can look up a bill's status,
 * check whether a link table points at given bills, count entry rows, and read material attributes
 * and outbound limit quantities across organizations. The private helpers load full bill objects
 * through the view service and renumber each bill's "FEntity" rows in memory. Nothing here saves
 * data; every public method runs one query and returns its result.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.CentralDistribution.Contracts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
namespace IxbeNo.DE.CentralDistribution.App.Core
{
    public class DistributionService : IDistributionService
    {
        /// <summary>
        /// 重新排单据体行号
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="primaryKeyValues"></param>
        /// <returns></returns>
        private DynamicObject[] ResortPurRequisitionEntryRow(Context ctx, string[] primaryKeyValues)
        {
            // Each key string becomes a long; a non-numeric key makes Convert.ToInt64 throw before
            // anything is loaded.
            var s = new List<object>();

            foreach (var item in primaryKeyValues)
            {
                s.Add(Convert.ToInt64(item));
            }

            // Renumbering only changes the loaded objects; the new Seq values persist only if the
            // caller saves the returned array.
            var pr = GetPurRequisition(ctx, s);
            foreach (var item in pr)
            {
                var entry = item["FEntity"] as DynamicObjectCollection;
                ResortEntry(entry);
            }

            return pr;
        }

        private DynamicObject[] GetPurRequisition(Context ctx, List<object> objlist)
        {
            // The dynamic type is built from the form metadata, so loaded objects carry the form's
            // full layout, including the "FEntity" collection that ResortEntry walks.
            var service = Kingdee.BOS.Contracts.ServiceFactory.GetMetaDataService(ctx);
            var meta = (FormMetadata)service.Load(ctx, "DE_SCMS_ApplyGools");
            BusinessInfo businessInfo = meta.BusinessInfo;
            Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType dyn = businessInfo.GetDynamicObjectType();
            Kingdee.BOS.Contracts.IViewService invService = Kingdee.BOS.App.ServiceHelper.GetService<Kingdee.BOS.Contracts.IViewService>();
            return invService.Load(ctx, objlist.ToArray(), dyn);
        }

        private void ResortEntry(DynamicObjectCollection entry)
        {
            // Seq is assigned in the collection's current order, starting at 1; for example, rows
            // numbered 2, 5, 9 become 1, 2, 3.
            int i = 1;
            foreach (var item in entry)
            {
                item["Seq"] = i++;
            }
        }

        public string GetBillStatus(Context ctx, long fid)
        {
            string str = "";

            List<SqlParam> parameters = new List<SqlParam>();

            parameters.Add(new SqlParam("@Fid", DbType.Int64, fid));

            string sql = "SELECT FDocumentStatus FROM T_SCMS_ApplyGools WHERE Fid=@Fid";

            using (IDataReader dr = DBUtils.ExecuteReader(ctx, sql, parameters))
            {
                // When no header row has this Fid, the method returns an empty string rather than
                // null.
                if (dr.Read())
                {
                    str = dr["FDocumentStatus"].ToString();
                    dr.Close();
                    return str;
                }
                return "";
            }
        }
        public bool BillIsAssociated(Context ctx, string linkTable, string[] fid)
        {
            // "top 1 1" yields 1 when any row in linkTable has fsbillid among the keys; with no
            // match, ExecuteScalar falls back to -1 and the method returns false.
            string sql = "select top 1 1 from {0} where fsbillid in ({1})";
            // Keys are parsed to long before being joined, so ["100","205"] becomes "in (100,205)"
            // and a non-numeric key throws.
            sql = string.Format(sql, linkTable, string.Join(",", fid.Select(x => Convert.ToInt64(x))));
            var found = DBUtils.ExecuteScalar<int>(ctx, sql, -1, null);
            return found == 1;
        }

        public int GetPURReqEntryEntryRowNum(Context ctx, long fid)
        {
            // count(*) always returns one row, so a bill without entries gives 0, not the -1
            // default.
            string sql = "SELECT count(*) FROM  T_SCMS_ApplyGoolsEntry WHERE fid = @fid ";

            SqlParam sqlParam = new SqlParam("@fid", DbType.Int64, fid);
            return DBUtils.ExecuteScalar<int>(ctx, sql, -1, new SqlParam[] { sqlParam });
        }

        public DynamicObjectCollection GetMaterialProperty(Context ctx, long stockOrgId, long relatedOrgId, List<long> materialIdList)
        {
            // For each material id in the stock organization, the query finds the copy with the
            // same master id in the related organization. It reads the produce, purchase and two
            // other flags from that copy's base record.
            string sql = string.Format(
                @"SELECT TBM.FMASTERID,TBMB.FISPRODUCE,TBMB.FISPURCHASE,TBMB.FISUNIFICATIONCD,TBMB.FISDIRECTCD 
                FROM T_BD_Material TBM
                INNER JOIN TABLE(fn_StrSplit(@FMaterialId,',',1)) LT ON LT.FId = TBM.FMATERIALID
                INNER JOIN T_BD_Material TBM2 ON TBM2.FMASTERID = TBM.FMASTERID AND TBM2.FUSEORGID = @FRelatedOrgId
                INNER JOIN T_BD_MaterialBase TBMB ON TBMB.FMATERIALID = TBM2.FMATERIALID
                WHERE TBM.FUSEORGID = @FStockOrgId ");

            var parameters = new List<SqlParam>()
            {
                new SqlParam("@FRelatedOrgId", KDDbType.Int64, relatedOrgId),
                new SqlParam("@FStockOrgId", KDDbType.Int64, stockOrgId),
                new SqlParam("@FMaterialId",KDDbType.Int64_2, materialIdList.Distinct().ToArray())
            };
            return DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, parameters.ToArray());
        }

        public DynamicObjectCollection GetMaterialLimitQty(Context ctx, Dictionary<long, List<long>> org_materialDic)
        {
            StringBuilder sb = new StringBuilder();
            // The seed row lets every real pair be appended as "union all select …", even when the
            // dictionary is empty.
            sb.Append("select 0 orgId, 0 materiaId ");
            foreach ( var item in org_materialDic )
            {
                foreach ( var materialId in item.Value)
                {
                    // Each organization/material pair becomes one literal row; for example,
                    // {10:[501,502]} adds "union all select 10 , 501 union all select 10 , 502".
                    sb.AppendFormat("union all select {0} , {1} ", item.Key, materialId);
                }
            }

            // Each pair's material is mapped to its master id, then to that master's copy in the
            // pair's organization, and FOUTSTOCKLMTH is read from that copy's sale data.
            string sql = string.Format(
                @"/*dialect*/WITH ST as ({0})
                SELECT ST.orgId,ST.materiaId,FOUTSTOCKLMTH
                FROM ST
                INNER JOIN T_BD_Material TBD ON TBD.FMATERIALID = ST.materiaId
                INNER JOIN T_BD_Material TBD2 ON TBD2.FMASTERID = TBD.FMASTERID AND TBD2.FUSEORGID = ST.orgId
                INNER JOIN T_BD_MATERIALSALE TBDS ON TBDS.FMATERIALID = TBD2.FMATERIALID ", sb.ToString());

            return DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text);
        }
    }
}
