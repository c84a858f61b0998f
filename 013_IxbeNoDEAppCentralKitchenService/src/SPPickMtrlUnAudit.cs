/*
 * Runs after the un-audit transaction of pick-material bills and removes the miscellaneous
 * outbound bills generated from them. EndOperationTransaction builds a comma-separated ID list
 * from the processed bills. It checks whether any of them has the given bill type and a non-zero
 * FDEPTSTOCKID. If so, it finds the miscellaneous entries whose source is those bills and passes
 * their FIDs to DeleteAskGoodsFromMRB. That method clears FISDEPTINSTOCK on those bills, deletes
 * them through the platform delete service, and throws when deletion fails.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeNo.DE.App.CentralKitchen.ServicePlugIn
{
    /// <summary>
    /// 反审核清空出库单的领料单关联字段
    /// </summary>
    public class SPPickMtrlUnAudit : AbstractOperationServicePlugIn
    {
        // 事务提交阶段的处理逻辑。
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            IxbeNo.DE.Contracts.ICommonService com = IxbeNo.DE.Contracts.ServiceFactory.GetLocalService<IxbeNo.DE.Contracts.ICommonService>();

            var s = e.DataEntitys;
            // Produces the IN-list used by both queries; for example, bills with Id 101 and 102
            // give "101,102".
            var strIdsInWhere = this.GetIdString(s);
            var sql = string.Format("SELECT FID,FSTOCKORGID,FBILLNO FROM T_SP_PICKMTRL WHERE FID in ({0}) AND FBILLTYPE = '3b8d043c962f4d1d8d669c37314f2311' AND FDEPTSTOCKID <> 0 ", strIdsInWhere);
            DynamicObjectCollection resTotal = DBUtils.ExecuteDynamicObject(this.Context, sql);

            // This query only decides whether to continue; the lookup below matches source bill
            // numbers of every processed bill, not just the rows returned here.
            if (resTotal.Count() > 0)
            {
                string sSearchMaterialRequisitose = $@" SELECT FID FROM T_STK_MISCELLANEOUSENTRY_R ";
                sSearchMaterialRequisitose += $@" WHERE FSRCBILLTYPEID = 'SP_PickMtrl' ";
                sSearchMaterialRequisitose += $@" AND FSRCBILLNO IN (SELECT FBILLNO FROM T_SP_PICKMTRL WHERE FID in ({strIdsInWhere}) )";
                DynamicObjectCollection resSearchMisCollection = DBUtils.ExecuteDynamicObject(this.Context, sSearchMaterialRequisitose);
                //删除由领料单生成的其他出库单
                DeleteAskGoodsFromMRB(resSearchMisCollection);
            }
        }

        /// <summary>
        /// Joins each entity's "Id" value with commas; an empty array yields an empty string.
        /// </summary>
        private string GetIdString(DynamicObject[] objs)
        {
            if (objs.Count() < 1)
            {
                return "";
            }
            var ids = new List<string>();
            foreach (var item in objs)
            {
                ids.Add(item["Id"].ToString());
            }
            return string.Join(",", ids);
        }

        /// <summary>
        /// Does nothing when no miscellaneous bill was found, so no UPDATE or delete runs.
        /// </summary>
        private void DeleteAskGoodsFromMRB(DynamicObjectCollection objs)
        {
            string sql;
            string strIdsInWhere = "";
            if (objs.Count() < 1)
            {
                return;
            }
            IMetaDataService metaDataService = Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>();
            int count = objs.Count();
            Object[] ids = new Object[objs.Count()];
            for (int i = 0; i < objs.Count(); i++)
            {
                ids[i] = Convert.ToInt32(objs[i]["FID"]);
                // Each FID is appended with a trailing comma, which the Substring below strips,
                // e.g. "5,7," becomes "5,7".
                strIdsInWhere = strIdsInWhere + Convert.ToInt32(objs[i]["FID"]) + ",";

            }
            // The flag is cleared by direct SQL before the delete service runs on the same IDs.
            sql = string.Format(@" UPDATE T_STK_MISCELLANEOUS SET FISDEPTINSTOCK = 0 WHERE FID IN ({0})"
                , strIdsInWhere.Substring(0, strIdsInWhere.Length - 1));

            DBUtils.Execute(this.Context, sql);
            Kingdee.BOS.Core.Metadata.FormMetadata meta = (FormMetadata)metaDataService.Load(this.Context, "STK_MISCELLANEOUS", true);
            IDeleteService service = Kingdee.BOS.Contracts.ServiceFactory.GetDeleteService(this.Context);
            var deleteResult = service.Delete(this.Context, meta.BusinessInfo, ids, null, "");
            Kingdee.BOS.Contracts.ServiceFactory.CloseService(service);
            // A null result counts as success; only an explicit failure raises the exception.
            if (deleteResult != null && !deleteResult.IsSuccess)
            {
                throw new Kingdee.BOS.KDException("", "删除由领料单生成的其他出库单失败");
            }
        }
    }
}
