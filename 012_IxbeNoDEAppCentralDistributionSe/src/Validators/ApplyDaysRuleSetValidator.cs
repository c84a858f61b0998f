/*
 * Rejects order-application rule bills whose unexpired entries give the same store in the same
 * organization an overlapping effective-to-expiry date range. Validate first runs one query over
 * the whole batch, pairing each unexpired entry with every other unexpired entry in the batch, and
 * throws one exception listing every clash. If the batch has no clash, it checks each bill on its
 * own against audited bills already stored and records one error per clashing pair. Both queries
 * count an entry as unexpired when its expiry date is today or later.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.Validators
{
    /// <summary>
    /// 该校验规则主要针对订货申请规则的有效期重叠
    /// </summary>
    public class ApplyDaysRuleSetValidator : AbstractValidator
    {
        /// <summary>
        /// Bound to the bill header, so each extended entity is one bill and its "Id" is the FID
        /// that both queries filter on.
        /// </summary>
        public override string EntityKey
        {
            get
            {
                return "FBillHead";
            }
        }

        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            // These ids are joined straight into the IN lists of the batch query; for bills 1001
            // and 1002 the text becomes FID in (1001,1002).
            List<long> lstTopFID = dataEntities.Select(p=>Convert.ToInt64(p["Id"])).ToList();

            // T holds each unexpired batch entry with one row per store. The outer query joins
            // each unexpired batch entry to the T rows of the same organization and store whose
            // dates overlap it, and FEntryID keeps an entry from matching itself. The three OR
            // branches cover T starting inside, ending inside, or spanning the other range: an
            // entry 1–10 against a T row 5–20 matches by the first branch. Style 111 turns
            // GETDATE() into a yyyy/mm/dd date with no time, so an entry expiring today still
            // counts.
            string sql = string.Format(@"/*dialect*/WITH T AS(
                    SELECT TSC.FBILLNO,TSC.FORGID,TSCE.FEntryID,TSCE.FSEQ,TSCE.FEFFECTIVEDATE,TSCE.FEXPIRYDATE,TSCES.FSTORE
                    FROM T_SCMS_ApplyRule TSC
                    INNER JOIN T_SCMS_ApplyRuleEntry TSCE ON TSCE.FID = TSC.FID
                    INNER JOIN T_SCMS_ApplyRuleSubEntry TSCES ON TSCES.FEntryID = TSCE.FEntryID
                    WHERE TSCE.FEXPIRYDATE >= CONVERT(varchar(100), GETDATE(), 111) AND TSC.FID in ({0})) 
                SELECT TSC.FBILLNO num,T.FBILLNO,TSCE.FSEQ SEQ,TOrgL.FNAME OrgName,T.FSEQ,TOrgL2.FNAME ApplyOrgName
                FROM T_SCMS_ApplyRule TSC
                INNER JOIN T_SCMS_ApplyRuleEntry TSCE ON TSCE.FID = TSC.FID AND TSCE.FEXPIRYDATE >= CONVERT(varchar(100), GETDATE(), 111)
                LEFT JOIN T_SCMS_ApplyRuleSubEntry TSCES ON TSCES.FEntryID = TSCE.FEntryID 
                INNER JOIN T ON T.FEntryID <> TSCE.FEntryID AND T.FORGID = TSC.FORGID 
                AND (T.FEFFECTIVEDATE BETWEEN TSCE.FEFFECTIVEDATE AND TSCE.FEXPIRYDATE 
                    OR T.FEXPIRYDATE BETWEEN TSCE.FEFFECTIVEDATE AND TSCE.FEXPIRYDATE 
                    OR (T.FEFFECTIVEDATE <= TSCE.FEFFECTIVEDATE AND T.FEXPIRYDATE >= TSCE.FEXPIRYDATE))
                AND TSCES.FSTORE = T.FSTORE
                INNER JOIN T_ORG_ORGANIZATIONS_L TOrgL ON TOrgL.FORGID = T.FORGID AND TOrgL.FLOCALEID = {1}
                LEFT JOIN T_ORG_ORGANIZATIONS_L TOrgL2 ON TOrgL2.FORGID = T.FSTORE AND TOrgL2.FLOCALEID = {1}
                WHERE TSC.FID in ({0})", string.Join(",", lstTopFID), ctx.LogLocale.LCID);
            DynamicObjectCollection dyObj = DBUtils.ExecuteDynamicObject(ctx, sql);
            #region 前端校验
            // Any row means two entries inside the batch clash, so all messages are gathered and
            // thrown together instead of being added as errors on a bill.
            if (dyObj.Count > 0)
            {
                StringBuilder sb = new StringBuilder();

                foreach (DynamicObject item in dyObj)
                {
                    // A null or empty store name falls back to the all-stores label shown in the
                    // message.
                    string applyOrgName = "所有门店";
                    if (!ObjectUtils.IsNullOrEmpty(item["ApplyOrgName"])) applyOrgName = item["ApplyOrgName"].ToString();
                    // FBILLNO and FSEQ name the T side, while num and SEQ name the entry it
                    // overlaps.
                    sb.AppendFormat("组织【{0}】编码【{1}】行【{2}】适用门店【{3}】与编码【{4}】行【{5}】有效期重叠，请确认！",
                        item["OrgName"].ToString(),
                        item["FBILLNO"].ToString(), 
                        item["FSEQ"].ToString(),
                        applyOrgName,
                        item["num"].ToString(),
                        item.GetDynamicValue<int>("SEQ"));
                    sb.AppendLine("");
                }

                // Throwing ends Validate, so the per-bill check against audited bills below runs
                // only when the batch has no internal clash.
                throw new Exception(sb.ToString());
            }
            #endregion

            //反审核可以触发单据校验
            foreach (var exEntity in dataEntities)
            {
                // In the query below, T holds this bill's own unexpired entries and TSC is the
                // other audited bill, so FBILLNO and FSEQ refer to this bill and num and SEQ refer
                // to the audited one.
                long topFID = Convert.ToInt64(exEntity["Id"]);
                // Compares this bill's unexpired entries against every audited bill (status C) in
                // the same organization. The bill itself is excluded from the audited side.
                string sqluate = string.Format(@"/*dialect*/WITH T AS(
                    SELECT TSC.FBILLNO,TSC.FORGID,TSCE.FSEQ,TSCE.FEFFECTIVEDATE,TSCE.FEXPIRYDATE,TSCES.FSTORE
                    FROM T_SCMS_ApplyRule TSC
                    INNER JOIN T_SCMS_ApplyRuleEntry TSCE ON TSCE.FID = TSC.FID
                    INNER JOIN T_SCMS_ApplyRuleSubEntry TSCES ON TSCES.FEntryID = TSCE.FEntryID
                    WHERE TSCE.FEXPIRYDATE >= CONVERT(varchar(100), GETDATE(), 111) AND TSC.FID = {0}) 
                SELECT TSC.FBILLNO num,T.FBILLNO,TSCE.FSEQ SEQ,TOrgL.FNAME OrgName,T.FSEQ,TOrgL2.FNAME ApplyOrgName
                FROM T_SCMS_ApplyRule TSC
                INNER JOIN T_SCMS_ApplyRuleEntry TSCE ON TSCE.FID = TSC.FID AND TSCE.FEXPIRYDATE >= CONVERT(varchar(100), GETDATE(), 111)
                INNER JOIN T_SCMS_ApplyRuleSubEntry TSCES ON TSCES.FEntryID = TSCE.FEntryID 
                INNER JOIN T ON T.FORGID = TSC.FORGID 
                AND (T.FEFFECTIVEDATE BETWEEN TSCE.FEFFECTIVEDATE AND TSCE.FEXPIRYDATE 
                    OR T.FEXPIRYDATE BETWEEN TSCE.FEFFECTIVEDATE AND TSCE.FEXPIRYDATE 
                    OR (T.FEFFECTIVEDATE <= TSCE.FEFFECTIVEDATE AND T.FEXPIRYDATE >= TSCE.FEXPIRYDATE))
                AND TSCES.FSTORE = T.FSTORE
                INNER JOIN T_ORG_ORGANIZATIONS_L TOrgL ON TOrgL.FORGID = T.FORGID AND TOrgL.FLOCALEID = {1}
                LEFT JOIN T_ORG_ORGANIZATIONS_L TOrgL2 ON TOrgL2.FORGID = T.FSTORE AND TOrgL2.FLOCALEID = {1}
                WHERE TSC.FDOCUMENTSTATUS = 'C' AND TSC.FID <> {0} ", topFID, ctx.LogLocale.LCID);
                DynamicObjectCollection dyObju = DBUtils.ExecuteDynamicObject(ctx, sqluate);
                // A bill with no overlap gets no error, and the loop moves on to the next bill.
                if (dyObju.Count == 0) continue;

                foreach (DynamicObject item in dyObju)
                {
                    // FSEQ is this bill's entry sequence and picks the row that the error points
                    // at.
                    int fseq = item.GetDynamicValue<int>("FSEQ");
                    string applyOrgName = "所有门店";
                    if (!ObjectUtils.IsNullOrEmpty(item["ApplyOrgName"])) applyOrgName = item["ApplyOrgName"].ToString();
                    // Each clashing pair gets its own message, so an entry that overlaps two
                    // audited rows receives two errors.
                    string message = string.Format("组织【{0}】编码【{1}】行【{2}】适用门店【{3}】与编码【{4}】行【{5}】有效期重叠，请确认！",
                        item["OrgName"].ToString(),
                        item["FBILLNO"].ToString(),
                        fseq,
                        applyOrgName,
                        item["num"].ToString(),
                        item.GetDynamicValue<int>("SEQ"));
                    // The error is attached to the bill being checked, while the row index
                    // fseq-1 turns the 1-based entry sequence into a 0-based index.
                    validateContext.AddError(exEntity.DataEntity,
                        new ValidationErrorInfo(
                            "FStore",
                            Convert.ToString(exEntity.DataEntity[0]),
                            exEntity.DataEntityIndex,
                            fseq-1,
                            "Default",
                            message,
                            "与本单据组织+适用门店+有效期唯一性校验", ErrorLevel.Error));
                }
            }
        }

    }
}
