/*
 * After the audit transaction, the audited bills are re-read from T_SCMS_DRB by id and split by
 * stock organization. Each organization's own system parameters decide whether its bills are
 * pushed automatically to downstream bills. Pushes go through CDConvertCommon.AutoPush, and each
 * result is passed to the inherited AddMsgResult.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    public class DistributionReturnAudit : BillAutoConvertAudit
    {
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            ICommonService service = ServiceFactory.GetLocalService<ICommonService>();

            // Comma-joined Ids, e.g. bills 101 and 102 give "101,102" for the IN list.
            string fidString = GetIdString(e.DataEntitys);
            string sql = $"SELECT FID,FSTOCKORGID,FBILLNO,FMRMODE,FREPLENISHMODE FROM T_SCMS_DRB WHERE FID in ({fidString}) ";
            DynamicObjectCollection dyList = DBUtils.ExecuteDynamicObject(this.Context, sql);
            // Each stock org's bills are handled with that org's own settings.
            if (dyList.Count() > 0)
            {
                // Distinct stock org ids, so each organization's parameters are read once and each
                // of its queries runs once.
                foreach (long orgid in dyList.Select(x => Convert.ToInt64(x["FSTOCKORGID"])).Distinct().ToList())
                {
                // Adds the org filter to the base query, which ends in a space. The @StockOrgId
                // value is bound when each query runs.
                string orgSql = sql + "AND FSTOCKORGID = @StockOrgId ";
                // The parameter is read only when at least one of this org's bills has replenish
                // mode "B" and request mode "A". The query then re-selects just those bills.
                if (dyList.Any(x => Convert.ToInt64(x["FSTOCKORGID"]) == orgid && x["FREPLENISHMODE"].ToString() == "B" && x["FMRMODE"].ToString() == "A")) //补货方式：门店补货，提报方式：门店要货申请
                {
                    // Compared to "true" ignoring case, so "True" also turns the push on.
                    string FChkAutoBHSQ = service.GetSystemProfile(this.Context, orgid, "JALMEREN_SCMS_OrderSystemParameter", "FChkAutoBHSQ", false).ToString();
                    if (StringUtils.EqualsIgnoreCase(FChkAutoBHSQ, "true"))
                        this.CreateAskGoodsFromMRB(DBUtils.ExecuteDynamicObject(this.Context, orgSql + "AND FREPLENISHMODE='B' AND FMRMODE='A' ", null, null, System.Data.CommandType.Text, new Kingdee.BOS.SqlParam("@StockOrgId", Kingdee.BOS.KDDbType.Int64, orgid)));
                }
                // Checked separately from the block above. All of the org's audited bills go to
                // SAL_RETURNSTOCK when set, so the same bills can be pushed twice, once per
                // target.
                string FIsAutoDRBTOCDR = service.GetSystemProfile(this.Context, orgid, "JALMEREN_SCMS_OrderSystemParameter", "FIsAutoDRBTOCDR", false).ToString();
                if (StringUtils.EqualsIgnoreCase(FIsAutoDRBTOCDR, "true"))
                    this.CreateCDRFromDRB(DBUtils.ExecuteDynamicObject(this.Context, orgSql, null, null, System.Data.CommandType.Text, new Kingdee.BOS.SqlParam("@StockOrgId", Kingdee.BOS.KDDbType.Int64, orgid)));
                }
            }
        }
        /// <summary>
        /// Returns "" for an empty array. Otherwise it joins each entity's Id text with commas.
        /// </summary>
        private string GetIdString(DynamicObject[] objs)
        {
            if (objs.Count() < 1)
            {
                return "";
            }
            List<String> fids = new List<string>();
            foreach (var obj in objs)
            {
                fids.Add(obj["Id"].ToString());
            }
            return string.Join(",", fids);
        }
        //创建门店要货申请单
        private void CreateAskGoodsFromMRB(DynamicObjectCollection objs)
        {
            // 生成下游单据
            AddMsgResult(CDConvertCommon.AutoPush(this.Context, objs, "DE_SCMS_DRB", "DE_SCMS_ApplyGools", ResManager.LoadKDString("下推【门店要货申请单】", "016009000000903", SubSystemType.SCM), "DEFAULT", FormOperationEnum.Audit, ""));
        }
        /// <summary>
        /// Passes a fixed rule id and a literal caption, where the other push uses a localized
        /// caption and an empty rule id.
        /// </summary>
        private void CreateCDRFromDRB(DynamicObjectCollection objs)
        {
            AddMsgResult(CDConvertCommon.AutoPush(this.Context, objs, "DE_SCMS_DRB", "SAL_RETURNSTOCK", "下推【配送退货单】", "DEFAULT", FormOperationEnum.Audit, "4dab5950aad4424fbe8777d415d4e632"));
        }
    }
}
