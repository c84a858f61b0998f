/*
 * Blocks auditing of T_SCMS_CustWYUsage bills whose entries overlap in validity with other entries
 * for the same use organization, food and applicable store. A first query compares the selected
 * bills' unexpired entries with each other. On any overlap it throws one exception listing every
 * conflict, and nothing further is checked. Otherwise each bill's unexpired entries are compared,
 * one bill per query, with entries of bills that are audited and not forbidden, and each overlap
 * becomes a row-level validation error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common;

namespace IxbeNo.DE.App.Dining.ServicePlugIn.Validators
{
    /// <summary>
    /// 客用品使用审核校验
    /// </summary>
    public class CustWYUsageAuditValidator : AbstractValidator
    {
        /// <summary>
        /// Binds the validator to the bill header, so each data entity is one whole bill and its Id
        /// is the FID that the queries filter on.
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
            // Bill ids of the whole batch, joined into one IN list that limits both sides of the
            // first query.
            List<long> fids = dataEntities.Select(p => Convert.ToInt64(p["Id"])).ToList();

            // Two entries overlap when one range's start or end falls inside the other range, or
            // one range encloses the other; e.g. days 1–10 against days 5–15 match because 10 lies
            // between 5 and 15. Stores match when both rows have no store sub-entry or the stores
            // are equal, and FEntryID <> keeps an entry from matching itself. Entries that expired
            // before today are ignored, since style 111 compares on the date without its time.
            string querySql = string.Format(@"/*dialect*/WITH T AS(
                    SELECT TSC.FNUMBER,TSC.FUSEORGID,TSCE.FEntryID,TSCE.FSEQ,TSCE.FFOODID,TSCE.FEFFECTIVEDATE,TSCE.FEXPIRYDATE,TSCES.FSTORE
                    FROM T_SCMS_CustWYUsage TSC
                    INNER JOIN T_SCMS_CustWYUsageEntry TSCE ON TSCE.FID = TSC.FID
                    LEFT JOIN T_SCMS_CustWYUsageSubEntry TSCES ON TSCES.FEntryID = TSCE.FEntryID
                    WHERE TSCE.FEXPIRYDATE >= CONVERT(varchar(100), GETDATE(), 111) AND TSC.FID IN ({0})) 
                SELECT TSC.FNUMBER num,T.FNUMBER,TSCE.FSEQ SEQ,TOrgL.FNAME OrgName,T.FSEQ,TFoodL.FNAME FoodName,TOrgL2.FNAME ApplyOrgName
                FROM T_SCMS_CustWYUsage TSC
                INNER JOIN T_SCMS_CustWYUsageEntry TSCE ON TSCE.FID = TSC.FID AND TSCE.FEXPIRYDATE >= CONVERT(varchar(100), GETDATE(), 111)
                LEFT JOIN T_SCMS_CustWYUsageSubEntry TSCES ON TSCES.FEntryID = TSCE.FEntryID 
                INNER JOIN T ON T.FEntryID <> TSCE.FEntryID AND T.FUSEORGID = TSC.FUSEORGID AND T.FFOODID = TSCE.FFOODID  
                AND (T.FEFFECTIVEDATE BETWEEN TSCE.FEFFECTIVEDATE AND TSCE.FEXPIRYDATE 
                    OR T.FEXPIRYDATE BETWEEN TSCE.FEFFECTIVEDATE AND TSCE.FEXPIRYDATE 
                    OR (T.FEFFECTIVEDATE <= TSCE.FEFFECTIVEDATE AND T.FEXPIRYDATE >= TSCE.FEXPIRYDATE))
                AND ((TSCES.FSTORE IS NULL AND T.FSTORE IS NULL)
                    OR (TSCES.FSTORE = T.FSTORE))
                INNER JOIN T_ORG_ORGANIZATIONS_L TOrgL ON TOrgL.FORGID = T.FUSEORGID AND TOrgL.FLOCALEID = {1}
                INNER JOIN POS_FoodDEF_L TFoodL ON TFoodL.FOODID = T.FFOODID AND TFoodL.FLOCALEID = {1}
                LEFT JOIN T_ORG_ORGANIZATIONS_L TOrgL2 ON TOrgL2.FORGID = T.FSTORE AND TOrgL2.FLOCALEID = {1}
                WHERE TSC.FID IN ({0})", string.Join(",", fids), ctx.LogLocale.LCID);
            // Org and food names come through inner joins in the session's log locale, so a
            // conflict whose org or food has no name in that locale returns no row.
            DynamicObjectCollection dyo = DBUtils.ExecuteDynamicObject(ctx, querySql);
            if (dyo.Count > 0)
            {
                StringBuilder sbErrMsg = new StringBuilder();
                // The overlap test is symmetric, so each conflicting pair inside the batch comes
                // back twice, once from each side.
                foreach (DynamicObject item in dyo)
                {
                    // ApplyOrgName is null when the matched entry has no store, and the message
                    // then shows 所有门店.
                    string storeName = "所有门店";
                    if (!ObjectUtils.IsNullOrEmpty(item["ApplyOrgName"]))
                    {
                        storeName = item["ApplyOrgName"].ToString();
                    }
                    // Code {1} and row {2} belong to the entry from T, and code {5} and row {6}
                    // belong to the entry it was compared with.
                    sbErrMsg.AppendFormat("组织【{0}】编码【{1}】行【{2}】食品【{3}】适用门店【{4}】与编码【{5}】行【{6}】有效期重叠，请确认！"
                        , item["OrgName"].ToString(), item["FNUMBER"].ToString(), item["FSEQ"].ToString(), item["FoodName"].ToString()
                        , storeName, item["num"].ToString(), item["SEQ"].ToString());
                    sbErrMsg.AppendLine("");
                }
                // Throwing stops validation of the whole batch, so the check against audited bills
                // runs only when the batch has no internal conflict.
                throw new Exception(sbErrMsg.ToString());
            }

            foreach (ExtendedDataEntity item in dataEntities)
            {
                long fid = Convert.ToInt64(item["Id"]);
                string sql = string.Format(@"/*dialect*/WITH T AS(
                    SELECT TSC.FNUMBER,TSC.FUSEORGID,TSCE.FEntryID,TSCE.FSEQ,TSCE.FFOODID,TSCE.FEFFECTIVEDATE,TSCE.FEXPIRYDATE,TSCES.FSTORE
                    FROM T_SCMS_CustWYUsage TSC
                    INNER JOIN T_SCMS_CustWYUsageEntry TSCE ON TSCE.FID = TSC.FID
                    LEFT JOIN T_SCMS_CustWYUsageSubEntry TSCES ON TSCES.FEntryID = TSCE.FEntryID
                    WHERE TSCE.FEXPIRYDATE >= CONVERT(varchar(100), GETDATE(), 111) AND TSC.FID = {0}) 
                SELECT TSC.FNUMBER num,T.FNUMBER,TSCE.FSEQ SEQ,TOrgL.FNAME OrgName,T.FSEQ,TFoodL.FNAME FoodName,TOrgL2.FNAME ApplyOrgName
                FROM T_SCMS_CustWYUsage TSC
                INNER JOIN T_SCMS_CustWYUsageEntry TSCE ON TSCE.FID = TSC.FID AND TSCE.FEXPIRYDATE >= CONVERT(varchar(100), GETDATE(), 111)
                LEFT JOIN T_SCMS_CustWYUsageSubEntry TSCES ON TSCES.FEntryID = TSCE.FEntryID 
                INNER JOIN T ON T.FUSEORGID = TSC.FUSEORGID AND T.FFOODID = TSCE.FFOODID  
                AND (T.FEFFECTIVEDATE BETWEEN TSCE.FEFFECTIVEDATE AND TSCE.FEXPIRYDATE 
                    OR T.FEXPIRYDATE BETWEEN TSCE.FEFFECTIVEDATE AND TSCE.FEXPIRYDATE 
                    OR (T.FEFFECTIVEDATE <= TSCE.FEFFECTIVEDATE AND T.FEXPIRYDATE >= TSCE.FEXPIRYDATE))
                AND ((TSCES.FSTORE IS NULL AND T.FSTORE IS NULL)
                    OR (TSCES.FSTORE = T.FSTORE))
                INNER JOIN T_ORG_ORGANIZATIONS_L TOrgL ON TOrgL.FORGID = T.FUSEORGID AND TOrgL.FLOCALEID = {1}
                INNER JOIN POS_FoodDEF_L TFoodL ON TFoodL.FOODID = T.FFOODID AND TFoodL.FLOCALEID = {1}
                LEFT JOIN T_ORG_ORGANIZATIONS_L TOrgL2 ON TOrgL2.FORGID = T.FSTORE AND TOrgL2.FLOCALEID = {1}
                WHERE TSC.FDOCUMENTSTATUS = 'C' AND TSC.FFORBIDSTATUS = 'A' ", fid, ctx.LogLocale.LCID);
                DynamicObjectCollection queryCol = DBUtils.ExecuteDynamicObject(ctx, sql);
                if (queryCol.Count == 0)
                {
                    continue;
                }
                foreach (DynamicObject query in queryCol)
                {
                    // FSEQ is the row of this bill's entry from T, used both in the message and to
                    // place the error; a missing value reads as 0.
                    int seq = query.GetDynamicValue<int>("FSEQ", 0);
                    string storeName = "所有门店";
                    if (!ObjectUtils.IsNullOrEmpty(query["ApplyOrgName"]))
                    {
                        storeName = query["ApplyOrgName"].ToString();
                    }
                    string errMsg = string.Format("组织【{0}】编码【{1}】行【{2}】食品【{3}】适用门店【{4}】与编码【{5}】行【{6}】有效期重叠，请确认！"
                        , query["OrgName"].ToString(), query["FNUMBER"].ToString(), seq, query["FoodName"].ToString()
                        , storeName, query["num"].ToString(), query.GetDynamicValue<int>("SEQ", 0));
                    // Each overlap adds its own error on the FStore field, with seq - 1 as the row
                    // index, so row 1 maps to index 0.
                    validateContext.AddError(item.DataEntity, new ValidationErrorInfo(
                        "FStore",
                        Convert.ToString(item.DataEntity[0]),
                        item.DataEntityIndex,
                        seq - 1,
                        "Default",
                        errMsg,
                        "使用组织+食品+适用门店有效期唯一性",
                        ErrorLevel.Error));
                }
            }
        }
    }
}
