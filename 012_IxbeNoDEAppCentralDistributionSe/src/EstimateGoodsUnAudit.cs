/*
 * Handles un-audit of estimate-goods bills by deleting linked apply-goods bills that have document
 * status 'Z'. This only happens for bills whose requisition org has FChkAutoYHSQ set to true.
 * EndOperationTransaction collects those bill ids, queries the linked apply-goods FIDs and passes
 * them to DeleteAskGoodsFromEstimateGoods. If the query or delete fails, the error is caught and
 * recorded in isError and errorStr instead of being thrown. AfterExecuteOperationTransaction runs
 * later on the same instance, raises the recorded text as a validation exception and resets both
 * fields.
 */
using System;
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using System.Linq;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Util;
using Kingdee.BOS.App;
using IxbeNo.DE.Contracts;


namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    /// <summary>
    /// 门店要货表取消审核引起临时保存的门店要货申请单自动删除
    /// </summary>
    public class EstimateGoodsUnAudit : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// These fields belong to this plugin instance; EndOperationTransaction sets them
        /// and AfterExecuteOperationTransaction reads and resets them.
        /// </summary>
        public bool isError = false;
        /// <summary>
        /// Holds the message text built in the catch block, with each message ending in a line
        /// break. It stays empty when nothing failed.
        /// </summary>
        public string errorStr = "";

        /// <summary>
        /// 操作完事务的插件调用,在操作事务已提交，且已释放锁的过程中执行。
        /// </summary>
        /// <param name="e"></param>
        public override void AfterExecuteOperationTransaction(AfterExecuteOperationTransaction e)
        {
            base.AfterExecuteOperationTransaction(e);

            if (isError)
            {
                // The message is copied and both fields are reset before the throw, so a reused
                // instance will not raise the same error again.
                string errorMessage = errorStr;
                isError = false;
                errorStr = "";
                // The existing comment places this step after the transaction is committed. The
                // un-audit therefore stays in effect, and the user only receives the list of
                // deletions to do by hand.
                throw new KDExceptionValidate("convert", ResManager.LoadKDString("以下关联的下游暂存单据自动删除没有成功，请手动删除：", "016009000000894", SubSystemType.BOS), errorMessage);
            }
        }

        /// <summary>
        /// 操作事务的抛出插件调用，操作事务完成前执行（负）。
        /// </summary>
        /// <param name="e"></param>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            string sql = "";

            IxbeNo.DE.Contracts.ICommonService service = IxbeNo.DE.Contracts.ServiceFactory.GetLocalService<IxbeNo.DE.Contracts.ICommonService>();
            // For bills 5 and 8 this gives "5,8", which is placed directly into the IN clause
            // below.
            string idStr = GetIdString(e.DataEntitys);

            // No mode filter is applied here, so every bill of the operation is read together with
            // its requisition org.
            string str = string.Format("SELECT FID,FREQUIREORGID,FBILLNO,FBILLTYPEID FROM T_DE_EstimateGoods WHERE FID in ({0}) ", idStr);
            var objs = DBUtils.ExecuteDynamicObject(this.Context, str);
            if (objs.Count() > 0)
            {
                // The setting is read for each bill's requisition org; only bills whose org has it
                // set are cleaned up.
                List<string> autoIds = new List<string>();
                foreach (var obj in objs)
                {
                Int64 orgId = Convert.ToInt64(obj["FREQUIREORGID"]);
                // The lookup runs once per bill, so bills from different orgs in one batch can be
                // handled differently.
                string chkAutoBHSQ = service.GetSystemProfile(this.Context, orgId, "DE_CD_SystemParameter", "FChkAutoYHSQ", false).ToString();
                if (StringUtils.EqualsIgnoreCase(chkAutoBHSQ, "true"))
                {
                    autoIds.Add(obj["FID"].ToString());
                }
                }
                // If no org has the setting on, no apply-goods query or delete is made.
                if (autoIds.Count > 0)
                {
                    #region 临时保存的门店要货申请单自动删除
                    try
                    {
                        // The join to the header keeps only apply-goods bills with FDOCUMENTSTATUS
                        // 'Z'. Their entries are matched to the chosen estimate-goods bills by
                        // source bill number.
                        sql = "SELECT A.FID FROM T_SCMS_APPLYGOOLSENTRY_R A";
                        sql += " INNER JOIN T_SCMS_APPLYGOOLS B ON A.FID = B.FID AND B.FDOCUMENTSTATUS = 'Z' ";
                        sql += " WHERE FSRCBILLTYPEID = 'DE_CD_EstimateGoods' ";
                        sql += string.Format(" AND FSRCBILLNO IN (SELECT FBILLNO FROM T_DE_EstimateGoods WHERE FID in ({0}) )", string.Join(",", autoIds));

                        var hisObjs = DBUtils.ExecuteDynamicObject(this.Context, sql);

                        DeleteAskGoodsFromEstimateGoods(hisObjs);
                    }
                    catch (Exception)
                    {
                        // Any exception from the query or delete is caught here, so it does not
                        // end the operation. It is reported once the transaction is complete.
                        isError = true;
                        errorStr += ResManager.LoadKDString("关联的门店要货申请单暂存单据自动删除没有成功！\r\n", "016009000000895", SubSystemType.BOS);
                    }

                    #endregion
                }
            }

        }


       

        /// <summary>
        /// 通过Ids获取Id字符串
        /// </summary>
        /// <param name="objs"></param>
        /// <returns></returns>
        private string GetIdString(DynamicObject[] objs)
        {
            // Joins each entity's Id with commas; for example, ids 3 and 4 give "3,4". No entities
            // give an empty string.
            if (objs.Count() < 1)
            {
                return "";
            }
            List<string> strIdList = new List<string>();
            foreach (var item in objs)
            {

                strIdList.Add(item["Id"].ToString());
            }
            return string.Join(",", strIdList);
        }

        /// <summary>
        /// Deletes the apply-goods bills with the given FIDs, using the DE_SCMS_ApplyGools form
        /// metadata and the platform delete service.
        /// </summary>
        private void DeleteAskGoodsFromEstimateGoods(DynamicObjectCollection objs)
        {
            // An empty list returns before any metadata or service is loaded.
            if (objs.Count() < 1)
            {
                return;
            }

            IMetaDataService metaDataService = Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>();

            int len = objs.Count();
            object[] objittem = new object[objs.Count()];
            for (int i = 0; i < objs.Count(); i++)
            {
                // Each FID is converted to Int32 for the delete service's primary-key array.
                objittem[i] = Convert.ToInt32(objs[i]["FID"]);
            }

            FormMetadata formMeta = (FormMetadata)metaDataService.Load(this.Context, "DE_SCMS_ApplyGools", true);
            IDeleteService service = Kingdee.BOS.Contracts.ServiceFactory.GetDeleteService(this.Context);
            var result = service.Delete(this.Context, formMeta.BusinessInfo, objittem);
            // The service is closed after Delete. An exception thrown by Delete reaches the
            // caller's catch block.
            Kingdee.BOS.Contracts.ServiceFactory.CloseService(service);
        }

    }
}
