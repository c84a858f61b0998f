/*
 * Rejects order-day bills whose entries clash with others on the same organisation, store and
 * apply date, counting only entries dated today or later. Date style 111 gives today's date with
 * no time part. First, one query over all bills in the batch finds clashes among them and throws
 * an exception that lists every pair, which stops the operation. Then, for each bill, two queries
 * compare its entries with approved (status 'C') bills of the same table and with approved
 * T_SCMS_ApplyRule entries whose date range covers the apply date, and these clashes become
 * row-level errors.
 */
using Kingdee.BOS.Core.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common;


namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.Validators
{
    /// <summary>
    /// 门店订货日规则设置保存审核校验器
    /// </summary>
    public class ApplyDaySetValidator : AbstractValidator
    {
        /// <summary>
        /// Fixing the entity key to the header makes each data entity a whole bill, whose Id feeds
        /// the queries below.
        /// </summary>
        public override string EntityKey
        {
            get { return "FBillHead"; }
        }
        public override void Validate(Kingdee.BOS.Core.ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            // The ids form the batch query's IN list. Joining on different entry ids pairs any two
            // clashing rows, even two rows of one bill, so each clash returns twice, once from
            // each side.
            List<long> ids = dataEntities.Select(p => Convert.ToInt64(p["Id"])).ToList();
            //先查询本次保存的单据之间有效期范围内是否重叠
            #region
            string sql = string.Format(@"/*dialect*/WITH T AS(
                    SELECT TSC.FBILLNO,TSC.FORGID,TSCE.FEntryID,TSCE.FSEQ,TSCE.FAPPLYDATE,TSCE.FSTORE
                    FROM T_SCMS_ApplyDaySet TSC
                    INNER JOIN T_SCMS_ApplyDaySetEntry TSCE ON TSCE.FID = TSC.FID
                    WHERE TSCE.FAPPLYDATE >= CONVERT(varchar(100), GETDATE(), 111) AND TSC.FID in ({0})) 
                SELECT TSC.FBILLNO num,T.FBILLNO,TSCE.FSEQ SEQ,TOrgL.FNAME OrgName,T.FSEQ,TOrgL2.FNAME ApplyOrgName
                FROM T_SCMS_ApplyDaySet TSC
                INNER JOIN T_SCMS_ApplyDaySetEntry TSCE ON TSCE.FID = TSC.FID AND TSCE.FAPPLYDATE >= CONVERT(varchar(100), GETDATE(), 111)
                INNER JOIN T ON T.FEntryID <> TSCE.FEntryID AND TSC.FORGID = T.FORGID AND T.FAPPLYDATE = TSCE.FAPPLYDATE AND T.FSTORE = TSCE.FSTORE 
                INNER JOIN T_ORG_ORGANIZATIONS_L TOrgL ON TOrgL.FORGID = T.FORGID AND TOrgL.FLOCALEID = {1}
                LEFT JOIN T_ORG_ORGANIZATIONS_L TOrgL2 ON TOrgL2.FORGID = T.FSTORE AND TOrgL2.FLOCALEID = {1} 
                where TSC.FID in ({0})", string.Join(",", ids.ToList()), ctx.LogLocale.LCID);
            DynamicObjectCollection lst = DBUtils.ExecuteDynamicObject(ctx, sql);
            // Any clash inside the batch aborts with an exception instead of row errors, so the
            // per-bill checks below do not run.
            if (lst.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (DynamicObject obj in lst)
                {
                    // When the LEFT JOIN finds no organisation name for the store, the row is
                    // labelled as applying to all stores.
                    string store = "所有门店";
                    if (!ObjectUtils.IsNullOrEmpty(obj["ApplyOrgName"]))
                    {
                        store = obj["ApplyOrgName"].ToString();
                    }
                    // Bills A and B clashing on one row give two lines: one with A as the first
                    // code, and one with B.
                    sb.AppendFormat("组织【{0}】编码【{1}】行【{2}】门店【{3}】与编码【{4}】行【{5}】有效期重叠，请确认！", obj["OrgName"].ToString(), obj["FBILLNO"].ToString(), obj["FSEQ"].ToString(), store, obj["num"].ToString(), obj["SEQ"].ToString());
                    sb.AppendLine();
                }
                // All lines are joined into one exception message, so the user sees every clash in
                // the batch at once.
                throw new Exception(sb.ToString());
            }
            #endregion
            foreach (ExtendedDataEntity entity in dataEntities)
            {
                // The queries below run per bill, so a batch of n bills runs 2n more queries.
                long id = Convert.ToInt64(entity["Id"]);
                //检查是否重复的数据并生成sql
                string applyDaySql = string.Format(@"/*dialect*/WITH T AS(
                    SELECT TSC.FBILLNO,TSC.FORGID,TSCE.FSEQ,TSCE.FAPPLYDATE,TSCE.FSTORE
                    FROM T_SCMS_ApplyDaySet TSC
                    INNER JOIN T_SCMS_ApplyDaySetEntry TSCE ON TSCE.FID = TSC.FID
                    WHERE TSCE.FAPPLYDATE >= CONVERT(varchar(100), GETDATE(), 111) AND TSC.FID = {0}) 
                SELECT TSC.FBILLNO num,T.FBILLNO,TSCE.FSEQ SEQ,TOrgL.FNAME OrgName,T.FSEQ,TOrgL2.FNAME ApplyOrgName
                FROM T_SCMS_ApplyDaySet TSC
                INNER JOIN T_SCMS_ApplyDaySetEntry TSCE ON TSCE.FID = TSC.FID AND TSCE.FAPPLYDATE >= CONVERT(varchar(100), GETDATE(), 111)
                INNER JOIN T ON TSC.FORGID = T.FORGID AND T.FAPPLYDATE = TSCE.FAPPLYDATE AND T.FSTORE = TSCE.FSTORE 
                INNER JOIN T_ORG_ORGANIZATIONS_L TOrgL ON TOrgL.FORGID = T.FORGID AND TOrgL.FLOCALEID = {1}
                LEFT JOIN T_ORG_ORGANIZATIONS_L TOrgL2 ON TOrgL2.FORGID = T.FSTORE AND TOrgL2.FLOCALEID = {1}
                WHERE TSC.FDOCUMENTSTATUS = 'C' AND TSC.FID <> {0} ", id, ctx.LogLocale.LCID);
                // The bill itself is excluded from the approved side, so an approved bill
                // re-checked does not match its own rows.
                DynamicObjectCollection applyDayInfos = DBUtils.ExecuteDynamicObject(ctx, applyDaySql);
                //检查是否门店订货日门存在重复数据并生成sql
                string applyRuleSql = string.Format(@"/*dialect*/WITH T AS(
                    SELECT TSC.FBILLNO,TSC.FORGID,TSCE.FSEQ,TSCE.FAPPLYDATE,TSCE.FSTORE
                    FROM T_SCMS_ApplyDaySet TSC
                    INNER JOIN T_SCMS_ApplyDaySetEntry TSCE ON TSCE.FID = TSC.FID
                    WHERE TSCE.FAPPLYDATE >= CONVERT(varchar(100), GETDATE(), 111) AND TSC.FID = {0}) 
                SELECT TSC.FBILLNO num,T.FBILLNO,TSCE.FSEQ SEQ,TOrgL.FNAME OrgName,T.FSEQ,TOrgL2.FNAME ApplyOrgName
                FROM T_SCMS_ApplyRule TSC
                INNER JOIN T_SCMS_ApplyRuleEntry TSCE ON TSCE.FID = TSC.FID AND TSCE.FEXPIRYDATE >= CONVERT(varchar(100), GETDATE(), 111)
                INNER JOIN T_SCMS_ApplyRuleSubEntry TSCES ON TSCES.FEntryID = TSCE.FEntryID 
                INNER JOIN T ON T.FORGID = TSC.FORGID AND (T.FAPPLYDATE BETWEEN TSCE.FEFFECTIVEDATE AND TSCE.FEXPIRYDATE) AND TSCES.FSTORE = T.FSTORE
                INNER JOIN T_ORG_ORGANIZATIONS_L TOrgL ON TOrgL.FORGID = T.FORGID AND TOrgL.FLOCALEID = {1}
                LEFT JOIN T_ORG_ORGANIZATIONS_L TOrgL2 ON TOrgL2.FORGID = T.FSTORE AND TOrgL2.FLOCALEID = {1}
                WHERE TSC.FDOCUMENTSTATUS = 'C' ", id, ctx.LogLocale.LCID);
                // A clash with a rule bill needs the same organisation, a sub-entry store equal to
                // this row's store, an apply date between the rule entry's effective and expiry
                // dates, and an expiry date no earlier than today.
                DynamicObjectCollection applyRuleInfos = DBUtils.ExecuteDynamicObject(ctx, applyRuleSql);
                // A bill with no match in either query adds nothing.
                if (applyDayInfos.Count == 0 && applyRuleInfos.Count == 0)
                    continue;

                //组织【AAA】编码【XSSK000092】行【1】门店【所有门店】与编码【XSSK000051】行【1】有效期重叠，请确认！
                foreach (DynamicObject dy in applyDayInfos)
                {
                    // FSEQ is this bill's row, because the CTE T holds this bill, and SEQ is the
                    // other bill's row; a missing value reads as 0.
                    int seq = CommonExpand.GetDynamicValue<int>(dy, "FSEQ", 0);
                    string store = "所有门店";
                    if (!ObjectUtils.IsNullOrEmpty(dy["ApplyOrgName"]))
                    {
                        store = dy["ApplyOrgName"].ToString();
                    }
                    // For example, when this bill's row 2 clashes with row 1 of an approved bill,
                    // the message names both rows and the error goes on row index 1, because seq -
                    // 1 turns the 1-based FSEQ into a 0-based index.
                    string message = string.Format("组织【{0}】编码【{1}】行【{2}】门店【{3}】与编码【{4}】行【{5}】有效期重叠，请确认！", dy["OrgName"].ToString(), dy["FBILLNO"].ToString(), seq, store, dy["num"].ToString(), CommonExpand.GetDynamicValue<int>(dy, "SEQ", 0)); ;
                    // Errors are attached to the entity of the bill that raised them.
                    validateContext.AddError(entity.DataEntity, new ValidationErrorInfo("FStore",
                       Convert.ToString(entity.DataEntity[0]), entity.DataEntityIndex,
                       seq - 1, "Default", message,
                       "与本单据组织+门店+订货日期唯一性校验", ErrorLevel.Error));
                }

                foreach (DynamicObject dy in applyRuleInfos)
                {
                    int seq = CommonExpand.GetDynamicValue<int>(dy, "FSEQ", 0);
                    string store = "所有门店";
                    if (!ObjectUtils.IsNullOrEmpty(dy["ApplyOrgName"]))
                    {
                        store = dy["ApplyOrgName"].ToString();
                    }
                    string message = string.Format("组织【{0}】编码【{1}】行【{2}】门店【{3}】与编码【{4}】门店订货日规则设置行【{5}】有效期重叠，请确认！", dy["OrgName"].ToString(), dy["FBILLNO"].ToString(), seq, store, dy["num"].ToString(), CommonExpand.GetDynamicValue<int>(dy, "SEQ", 0)); ;
                    // These errors, like the ones above, are always ErrorLevel.Error, with no
                    // setting that lowers them; only the message and title mark the rule-setting
                    // check.
                    validateContext.AddError(entity.DataEntity, new ValidationErrorInfo("FStore",
                       Convert.ToString(entity.DataEntity[0]), entity.DataEntityIndex,
                       seq - 1, "Default", message,
                       "与门店订货日规则设置组织+门店+订货日期唯一性校验", ErrorLevel.Error));
                }
            }
        }
    }
}
