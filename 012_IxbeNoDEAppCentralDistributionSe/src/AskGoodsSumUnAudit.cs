/*
 * Removes draft documents that were generated from requirement summaries when those summaries are
 * unaudited, and reports any it could not remove. EndOperationTransaction looks up the summaries
 * being unaudited and groups them by distribution org. For each org it checks five system
 * parameters, and for every one set to true it finds draft downstream bills of that type whose
 * source bill number matches one of the group's summaries. It passes their IDs to the matching
 * delete helper, which loads the form metadata and calls the platform delete service. Failures are
 * caught per bill type and collected in isError and errorStr, which
 * AfterExecuteOperationTransaction later turns into one validation exception, so both calls must
 * run on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;
using Kingdee.BOS.Resource;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Util;
using Kingdee.BOS.App;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm;
using IxbeNo.DE.App;
namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    /// <summary>
    /// 需求汇总单反审核服务插件
    /// </summary>
    [System.ComponentModel.Description("需求汇总单反审核服务插件")]
    public class AskGoodsSumUnAudit : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// Held per plug-in instance; EndOperationTransaction
        /// resets it at the start of each run and AfterExecuteOperationTransaction reads it
        /// afterwards.
        /// </summary>
        public bool isError = false;
        /// <summary>
        /// Collects one localized line per failed bill type and org group. It starts empty for each
        /// run and is only appended to during that run.
        /// </summary>
        public string errorStr = "";

        /// <summary>
        /// Calls the base first. Then, if any deletion failed, raises a validation exception whose
        /// detail is errorStr, so the user sees every bill type that still has a draft to remove by
        /// hand.
        /// </summary>
        public override void AfterExecuteOperationTransaction(AfterExecuteOperationTransaction e)
        {
            base.AfterExecuteOperationTransaction(e);
            if (isError)
            {
                throw new KDExceptionValidate("convert", ResManager.LoadKDString("以下关联的下游暂存单据自动删除没有成功，请手动删除：", "016009000000894", SubSystemType.PUR), errorStr);
            }
        }


        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            // Both fields are reset here so that an earlier run's failures on this instance
            // do not show up again.
            isError = false;
            errorStr = "";
            // Each deletion block below reuses this variable and overwrites it with its own query.
            string sql = "";
            IxbeNo.DE.Contracts.ICommonService commonCtrl = IxbeNo.DE.Contracts.ServiceFactory.GetLocalService<IxbeNo.DE.Contracts.ICommonService>();
            // For entities with Id 1001 and 1002 this yields "1001,1002", which goes straight into
            // the IN list of the query below.
            string ids = GetIdString(e.DataEntitys);
            string askGoodsSumSql = string.Format(@"SELECT FID,FDISTRIBUTIONORGID,FBILLNO FROM T_SCMH_ApplyGoolsSum WHERE FID in ({0}) ", ids);
            DynamicObjectCollection objAskGoods = DBUtils.ExecuteDynamicObject(this.Context, askGoodsSumSql);
            // When no summary rows match, nothing is deleted and isError stays false.
            if (objAskGoods.Count() > 0)
            {
                // Summaries are grouped by distribution org, so each org's parameters govern
                // only its own summaries.
                foreach (var orgGroup in objAskGoods.GroupBy(x => Convert.ToInt64(x["FDISTRIBUTIONORGID"])))
                {
                long checkOrgId = orgGroup.Key;
                // ids is overwritten with only this org's FIDs, so every later query sees just
                // this group. For example, summary 1001 in org 1 and summary 1002 in org 2 give
                // two passes, with ids "1001" and then "1002".
                ids = string.Join(",", orgGroup.Select(x => x["FID"].ToString()));
                #region 删除配送出库单暂存
                // The parameter is read for this org with a default of false. Only a value equal
                // to "true", ignoring case, enables the delete, and the four blocks below follow
                // the same pattern.
                string isAutoCreateOutStock = commonCtrl.GetSystemProfile(this.Context, checkOrgId, "DE_SCMS_SystemParameter", "FIsAutoCreateOutStock", false).ToString();
                if (StringUtils.EqualsIgnoreCase(isAutoCreateOutStock, "true"))
                {
                    // Each block has its own try/catch, so a failure on one bill type stops
                    // neither the remaining types nor the remaining orgs; it only sets isError and
                    // adds a line. Because the line is added per org, a type that fails in two
                    // orgs is listed twice.
                    try
                    {
                        // Reads the entry table joined to its header in draft status ('Z') and
                        // matches the source type and source bill number against the summaries'
                        // FBILLNO. An FID comes back once per matching entry row, so the list can
                        // repeat a header id.
                        sql = "SELECT A.FID FROM T_SAL_OUTSTOCKENTRY_R A";
                        sql += " INNER JOIN T_SAL_OUTSTOCK B ON A.FID = B.FID AND B.FDOCUMENTSTATUS = 'Z' ";
                        sql += " WHERE FSRCTYPE = 'DE_SCMH_ApplyGoodsSum' ";
                        sql += string.Format(" AND FSRCBILLNO IN (SELECT FBILLNO FROM T_SCMH_ApplyGoolsSum WHERE FID in ({0}) )", ids);
                        DynamicObjectCollection objsSale = DBUtils.ExecuteDynamicObject(this.Context, sql);
                        DeleteOutStockFromAskGoodsSum(objsSale);
                    }
                    catch
                    {
                        isError = true;
                        errorStr += ResManager.LoadKDString("关联的配送出库单暂存单据自动删除没有成功！\r\n", "016009000000895", SubSystemType.PUR);
                    }
                }
                #endregion
                #region 删除采购申请暂存
                string isAutoCreatePurReq = commonCtrl.GetSystemProfile(this.Context, checkOrgId, "DE_SCMS_SystemParameter", "FAutoCreatePurApply", false).ToString();
                if (StringUtils.EqualsIgnoreCase(isAutoCreatePurReq, "true"))
                {
                    try
                    {
                        // Purchase requisition entries hold the source type in FSRCBILLTYPEID
                        // rather than FSRCTYPE; otherwise the query has the same shape as the
                        // outbound block.
                        sql = "SELECT A.FID FROM T_PUR_ReqEntry_R A";
                        sql += " INNER JOIN T_PUR_Requisition B ON A.FID = B.FID AND B.FDOCUMENTSTATUS = 'Z' ";
                        sql += " WHERE FSRCBILLTYPEID = 'DE_SCMH_ApplyGoodsSum' ";
                        sql += string.Format(" AND FSRCBILLNO IN (SELECT FBILLNO FROM T_SCMH_ApplyGoolsSum WHERE FID in ({0}) )", ids);                        
                        DynamicObjectCollection objsPURReq = DBUtils.ExecuteDynamicObject(this.Context, sql);
                        DeletePUR_RequisitionFromAskGoodsSum(objsPURReq);
                    }
                    catch
                    {
                        isError = true;
                        errorStr += ResManager.LoadKDString("关联的采购申请单暂存单据自动删除没有成功！\r\n", "016009000000896", SubSystemType.PUR);
                    }
                }
                #endregion
                #region 删除采购订单暂存
                string isAutoCreatePurOrder = commonCtrl.GetSystemProfile(this.Context, checkOrgId, "DE_SCMS_SystemParameter", "FAutoCreatePurOrder", false).ToString();
                if (StringUtils.EqualsIgnoreCase(isAutoCreatePurOrder, "true"))
                {
                    try
                    {
                        // Purchase order entries also link to the source through FSRCBILLTYPEID
                        // and FSRCBILLNO.
                        sql = "SELECT A.FID FROM t_PUR_POOrderEntry_R A";
                        sql += " INNER JOIN t_PUR_POOrder B ON A.FID = B.FID AND B.FDOCUMENTSTATUS = 'Z' ";
                        sql += " WHERE FSRCBILLTYPEID = 'DE_SCMH_ApplyGoodsSum' ";
                        sql += string.Format(" AND FSRCBILLNO IN (SELECT FBILLNO FROM T_SCMH_ApplyGoolsSum WHERE FID in ({0}) )", ids);
                        DynamicObjectCollection objsPUROrder = DBUtils.ExecuteDynamicObject(this.Context, sql);
                        DeletePUR_PurchaseOrderFromAskGoodsSum(objsPUROrder);
                    }
                    catch
                    {
                        isError = true;
                        errorStr += ResManager.LoadKDString("关联的采购订单暂存单据自动删除没有成功！\r\n", "016009000000897", SubSystemType.PUR);
                    }
                }
                #endregion
                #region 删除加工计划单暂存
                string isAutoCreateMachiningPlan = commonCtrl.GetSystemProfile(this.Context, checkOrgId, "DE_SCMS_SystemParameter", "FAutoCreateProdPlan", false).ToString();
                if (StringUtils.EqualsIgnoreCase(isAutoCreateMachiningPlan, "true"))
                {
                    try
                    {
                        // Machining plan entries link to the source through FSOURCEBILLTYPE and
                        // FSOURCEBILLNO.
                        sql = "SELECT A.FID FROM T_CK_MachiningPlanEntry A";
                        sql += " INNER JOIN T_CK_MachiningPlan B ON A.FID = B.FID AND B.FDOCUMENTSTATUS = 'Z' ";
                        sql += " WHERE FSOURCEBILLTYPE = 'DE_SCMH_ApplyGoodsSum' ";
                        sql += string.Format(" AND FSOURCEBILLNO IN (SELECT FBILLNO FROM T_SCMH_ApplyGoolsSum WHERE FID in ({0}) )", ids);
                        DynamicObjectCollection objs = DBUtils.ExecuteDynamicObject(this.Context, sql);
                        DeleteMachiningPlanFromAskGoodsSum(objs);
                    }
                    catch
                    {
                        isError = true;
                        errorStr += ResManager.LoadKDString("关联的加工计划单暂存单据自动删除没有成功！\r\n", "016009000000898", SubSystemType.PUR);
                    }
                }
                #endregion
                #region 删除加工订单暂存
                string isAutoCreateMO = commonCtrl.GetSystemProfile(this.Context, checkOrgId, "DE_SCMS_SystemParameter", "FAutoCreateProdOrder", false).ToString();
                if (StringUtils.EqualsIgnoreCase(isAutoCreateMO, "true"))
                {
                    try
                    {
                        // Production order entries link to the source through FSRCBILLTYPE and
                        // FSRCBILLNO.
                        sql = "SELECT A.FID FROM T_PRD_MOENTRY A";
                        sql += " INNER JOIN T_PRD_MO B ON A.FID = B.FID AND B.FDOCUMENTSTATUS = 'Z' ";
                        sql += " WHERE FSRCBILLTYPE = 'DE_SCMH_ApplyGoodsSum' ";
                        sql += string.Format(" AND FSRCBILLNO IN (SELECT FBILLNO FROM T_SCMH_ApplyGoolsSum WHERE FID in ({0}) )", ids);
                        DynamicObjectCollection objsMO = DBUtils.ExecuteDynamicObject(this.Context, sql);
                        DeletePRD_MOFromAskGoodsSum(objsMO);
                    }
                    catch
                    {
                        isError = true;
                        errorStr += ResManager.LoadKDString("关联的加工订单暂存单据自动删除没有成功！\r\n", "016009000000899", SubSystemType.PUR);
                    }
                }
                #endregion
                }
            }
        }

        /// <summary>
        /// Joins the Id property of each entity with commas, in array order. An empty array returns
        /// an empty string.
        /// </summary>
        private string GetIdString(DynamicObject[] objs)
        {
            if (objs.Count() < 1)
            {
                return "";
            }
            List<String> idList = new List<string>();
            foreach (DynamicObject d in objs)
            {
                idList.Add(d["Id"].ToString());
            }
            return string.Join(",", idList);
        }

        /// <summary>
        /// Deletes the outbound bills whose FIDs are in objs, using the business info of the
        /// SAL_OUTSTOCK form, and returns at once on an empty collection. The other four helpers
        /// take the same steps and differ only in the form id they load. Any exception from loading
        /// or deleting propagates to the caller's catch.
        /// </summary>
        private void DeleteOutStockFromAskGoodsSum(DynamicObjectCollection objs)
        {
            if (objs.Count() < 1)
            {
                return;
            }
            var service = Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>();
            var cnt = objs.Count();
            object[] fids = new object[objs.Count()];
            for (var i = 0; i < objs.Count(); i++)
            {
                // Each FID is converted to Int32, and the array goes to Delete unchanged,
                // including any repeated ids.
                fids[i] = Convert.ToInt32(objs[i]["FID"]);
            }
            FormMetadata meta = (FormMetadata)service.Load(this.Context, "SAL_OUTSTOCK");
            var sc = Kingdee.BOS.Contracts.ServiceFactory.GetDeleteService(this.Context);
            sc.Delete(this.Context, meta.BusinessInfo, fids);
            // Releases the delete service obtained above once Delete has returned.
            Kingdee.BOS.Contracts.ServiceFactory.CloseService(sc);


        }
        /// <summary>
        /// Same steps as DeleteOutStockFromAskGoodsSum, against the PUR_Requisition form.
        /// </summary>
        private void DeletePUR_RequisitionFromAskGoodsSum(DynamicObjectCollection objs)
        {
            if (objs.Count() < 1)
            {
                return;
            }
            var service = Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>();
            var cnt = objs.Count();
            object[] fids = new object[objs.Count()];
            for (var i = 0; i < objs.Count(); i++)
            {
                fids[i] = Convert.ToInt32(objs[i]["FID"]);
            }
            FormMetadata meta = (FormMetadata)service.Load(this.Context, "PUR_Requisition");
            var sc = Kingdee.BOS.Contracts.ServiceFactory.GetDeleteService(this.Context);
            sc.Delete(this.Context, meta.BusinessInfo, fids);
            Kingdee.BOS.Contracts.ServiceFactory.CloseService(sc);
        }
        /// <summary>
        /// Same steps as DeleteOutStockFromAskGoodsSum, against the PUR_PurchaseOrder form.
        /// </summary>
        private void DeletePUR_PurchaseOrderFromAskGoodsSum(DynamicObjectCollection objs)
        {
            if (objs.Count() < 1)
            {
                return;
            }
            var service = Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>();
            var cnt = objs.Count();
            object[] fids = new object[objs.Count()];
            for (var i = 0; i < objs.Count(); i++)
            {
                fids[i] = Convert.ToInt32(objs[i]["FID"]);
            }
            FormMetadata meta = (FormMetadata)service.Load(this.Context, "PUR_PurchaseOrder");
            var sc = Kingdee.BOS.Contracts.ServiceFactory.GetDeleteService(this.Context);
            sc.Delete(this.Context, meta.BusinessInfo, fids);
            Kingdee.BOS.Contracts.ServiceFactory.CloseService(sc);
        }
        /// <summary>
        /// Same steps as DeleteOutStockFromAskGoodsSum, against the DE_CK_MachiningPlan form.
        /// </summary>
        private void DeleteMachiningPlanFromAskGoodsSum(DynamicObjectCollection objs)
        {
            if (objs.Count() < 1)
            {
                return;
            }
            var service = Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>();
            var cnt = objs.Count();
            object[] fids = new object[objs.Count()];
            for (var i = 0; i < objs.Count(); i++)
            {
                fids[i] = Convert.ToInt32(objs[i]["FID"]);
            }
            FormMetadata meta = (FormMetadata)service.Load(this.Context, "DE_CK_MachiningPlan");
            var sc = Kingdee.BOS.Contracts.ServiceFactory.GetDeleteService(this.Context);
            sc.Delete(this.Context, meta.BusinessInfo, fids);
            Kingdee.BOS.Contracts.ServiceFactory.CloseService(sc);
        }
        /// <summary>
        /// Same steps as DeleteOutStockFromAskGoodsSum, against the PRD_MO form.
        /// </summary>
        private void DeletePRD_MOFromAskGoodsSum(DynamicObjectCollection objs)
        {
            if (objs.Count() < 1)
            {
                return;
            }
            var service = Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>();
            var cnt = objs.Count();
            object[] fids = new object[objs.Count()];
            for (var i = 0; i < objs.Count(); i++)
            {
                fids[i] = Convert.ToInt32(objs[i]["FID"]);
            }
            FormMetadata meta = (FormMetadata)service.Load(this.Context, "PRD_MO");
            var sc = Kingdee.BOS.Contracts.ServiceFactory.GetDeleteService(this.Context);
            sc.Delete(this.Context, meta.BusinessInfo, fids);
            Kingdee.BOS.Contracts.ServiceFactory.CloseService(sc);
        }
    }
}
