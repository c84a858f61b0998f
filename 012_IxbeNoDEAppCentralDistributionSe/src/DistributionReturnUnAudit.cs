/*
 * Runs when the un-audit operation's transaction ends. It reads the processed return bills that
 * have FREPLENISHMODE 'B' and FMRMODE 'A'. For each one whose stock org has FChkAutoBHSQ set to
 * true, it deletes the apply-goods bills whose entries name that return as their source.
 * GetIdString turns the operation's entities into a comma list for the IN clause.
 * DeleteAskGoodsFromMRB passes the FIDs it finds to the platform delete service.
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
    public class DistributionReturnUnAudit : AbstractOperationServicePlugIn 
    {
        

        /// <summary>
        /// 操作事务的抛出插件调用
        /// </summary>
        /// <param name="e"></param>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {


            
            // The common service is fetched once and reused for every row's profile lookup in the
            // loop below.
            IxbeNo.DE.Contracts.ICommonService service = IxbeNo.DE.Contracts.ServiceFactory.GetLocalService<IxbeNo.DE.Contracts.ICommonService>();
 
            // For entities with ids 101 and 102 this gives "101,102", which is placed directly
            // into the IN clause.
            string idStr = GetIdString(e.DataEntitys);

            // Only returns with both mode filters are read; other bills in the operation get no
            // cleanup.
            string str = string.Format("SELECT FID,FSTOCKORGID,FBILLNO,FMRMODE FROM T_SCMS_DRB WHERE FID in ({0}) AND FREPLENISHMODE='B' AND FMRMODE = 'A'", idStr);
            var objs = DBUtils.ExecuteDynamicObject(this.Context, str);
            if (objs.Count() > 0)
            {
                 
                    #region 临时保存的门店要货申请单自动删除
                   
                    // The parameter is read for each row's stock org and applied to that row's return.
                    foreach (var obj in objs)
                    {
                    // The profile is read per organization, so each row uses its own stock org
                    // rather than one org for the whole batch.
                    Int64 orgId = Convert.ToInt64(obj["FSTOCKORGID"]);
                    string chkAutoBHSQ = service.GetSystemProfile(this.Context, orgId, "JALMEREN_SCMS_OrderSystemParameter", "FChkAutoBHSQ", false).ToString();
                    // The comparison ignores case, so "True" and "true" both turn the cleanup on.
                    if (StringUtils.EqualsIgnoreCase(chkAutoBHSQ, "true"))
                    {
                         
                        // Matches apply-goods entry rows whose source bill type is the return bill
                        // and whose source bill number belongs to this one return. The link is
                        // made by bill number, not by id.
                        string sql = "SELECT FID FROM T_SCMS_ApplyGoolsEntry_R ";
                        sql += " WHERE FSRCBILLTYPEID = 'DE_SCMS_DRB' ";
                        sql += string.Format(" AND FSRCBILLNO IN (SELECT FBILLNO FROM T_SCMS_DRB WHERE FID in ({0}) AND FREPLENISHMODE='B' AND FMRMODE = 'A')", obj["FID"]);
 
                        var hisObjs = DBUtils.ExecuteDynamicObject(this.Context, sql);

                        // An empty result returns early inside the delete helper, so a return with
                        // no linked bills costs only this query.
                        DeleteAskGoodsFromMRB(hisObjs);
                    }
                    }
                    #endregion
                    
            }

        }

       
       

        /// <summary>
        /// 通过Ids获取Id字符串
        /// </summary>
        /// <param name="objs"></param>
        /// <returns></returns>
        private string GetIdString(DynamicObject[] objs)
        {
            // Joins each entity's Id with commas; for example, ids 7 and 9 give "7,9". No entities
            // give an empty string.
            if (objs.Count()<1)
            {
                return "";
            }
            List<string> strIdList = new List<string>();
            foreach (var item in objs)
            {

                strIdList.Add(item["Id"].ToString());
            }
            return String.Join(",", strIdList);
        }

        /// <summary>
        /// Loads the DE_SCMS_ApplyGools form metadata and deletes the given FIDs through the
        /// platform delete service.
        /// </summary>
        private void DeleteAskGoodsFromMRB(DynamicObjectCollection objs) { 

            if (objs.Count() < 1)
            {
                return;
            }

            IMetaDataService metaDataService = Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>();

            int len = objs.Count();
            object[] objittem = new object[objs.Count()];
            for (int i = 0; i < objs.Count(); i++)
            {
                // Each FID is converted to Int32 and placed in the primary-key array that Delete
                // receives.
                objittem[i] = Convert.ToInt32(objs[i]["FID"]);
            }

            FormMetadata formMeta = (FormMetadata)metaDataService.Load(this.Context, "DE_SCMS_ApplyGools", true);
            IDeleteService service = Kingdee.BOS.Contracts.ServiceFactory.GetDeleteService(this.Context);
            var result = service.Delete(this.Context, formMeta.BusinessInfo, objittem);
            // The delete service is closed right after the single Delete call.
            Kingdee.BOS.Contracts.ServiceFactory.CloseService(service);
        }
    }
}
