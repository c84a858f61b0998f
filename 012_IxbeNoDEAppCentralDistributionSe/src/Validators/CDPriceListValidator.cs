/*
 * Stops a delivery price-list bill from holding a default store when another audited, enabled
 * price list of the same allotting organization already holds that store as default over an
 * overlapping date range. The check runs on each bill that is audited or enabled. It collects the
 * default stores from the bill's applicable-store rows, runs one parameterized query against the
 * stored price lists, and adds one error to the bill listing every clashing store and price-list
 * number.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.Validators
{
    public class CDPriceListValidator : AbstractValidator
    {
        public override string EntityKey
        {
            get
            {
                return "FBillHead";
            }
        }

        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            string incompatibleMsg = string.Empty;
            foreach (var exEntity in dataEntities)
            {
                // A bill is skipped only when its document status is not C and its forbid status
                // is not A. A bill with status B and forbid status A is therefore still checked.
                if (exEntity["DocumentStatus"].ToString() != "C" && exEntity["ForbidStatus"].ToString() != "A") continue;
                var dyAssistantPlanSEs = exEntity["SCMS_APPLYSTORES"] as DynamicObjectCollection;

                // Only applicable-store rows flagged as default count; if no row is flagged, the
                // bill is not checked.
                var query = dyAssistantPlanSEs.Where(p => Convert.ToBoolean(p["STOREDEFAULT"]));

                if (query.Count() != 0)
                {
                    // These store ids reach the query as an integer table parameter, which
                    // fn_StrSplit expands into rows joined on FSTOREID.
                    long[] fids = query.Select(q => Convert.ToInt64(q["STOREID_Id"])).ToArray();
                    // The creating organization of the bill stands for the allotting organization
                    // that the stored price lists are filtered by.
                    long allotOrgId = Convert.ToInt64(exEntity["CREATEORGID_id"]);
                    DateTime effectiveDate = Convert.ToDateTime(exEntity["EFFECTIVEDATE"]);
                    DateTime expiryDate = Convert.ToDateTime(exEntity["EXPIRYDATE"]);

                    // The overlap test has three branches: the new start lies in a stored range,
                    // the new end lies in it, or the new range covers it. For example, a new range
                    // 3–8 against a stored 1–5 matches on its start.
                    string sql = @" SELECT TS.FNUMBER,TOO_L.FName 
                FROM T_SCMS_ALLOTPRICELIST TS
                INNER JOIN T_SCMS_APPLYSTORES TAS ON TAS.FID = TS.FID 
                INNER JOIN T_ORG_Organizations_L TOO_L ON TOO_L.FORGID = TAS.FSTOREID AND TOO_L.FLocaleId = @LCID
                INNER JOIN TABLE(fn_StrSplit(@FID,',',1)) T ON T.FID = TAS.FSTOREID
                WHERE FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' 
                AND TS.FALLOTORGID = @ALLOTORGID  AND TAS.FSTOREDEFAULT = 1
                AND ((@EFFECTIVEDATE >= TS.FEFFECTIVEDATE AND @EFFECTIVEDATE <= TS.FEXPIRYDATE ) 
                OR (@EXPIRYDATE >= TS.FEFFECTIVEDATE AND @EXPIRYDATE <= TS.FEXPIRYDATE )
                OR (@EFFECTIVEDATE <= TS.FEFFECTIVEDATE AND @EXPIRYDATE >= TS.FEXPIRYDATE))";
                    List<SqlParam> pars = new List<SqlParam>();
                    // The LCID is passed as a string and selects the store names in the user's
                    // locale.
                    pars.Add(new SqlParam("@LCID", KDDbType.String, ctx.UserLocale.LCID.ToString()));
                    pars.Add(new SqlParam("@FID", KDDbType.udt_inttable, fids));
                    pars.Add(new SqlParam("@ALLOTORGID", KDDbType.Int64, allotOrgId));
                    pars.Add(new SqlParam("@EFFECTIVEDATE", KDDbType.DateTime, effectiveDate));
                    pars.Add(new SqlParam("@EXPIRYDATE", KDDbType.DateTime, expiryDate));

                    DynamicObjectCollection queryResult = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, pars.ToArray());

                    // Every matching stored row adds one line, so a bill clashing on two stores
                    // gets a two-line message.
                    if (queryResult.Count > 0)
                    {
                        StringBuilder sb = new StringBuilder();
                        foreach (var result in queryResult)
                        {
                            sb.AppendLine(string.Format("已存在适用门店为【{0}】的默认配送价目表【{1}】，其生效日期范围与当前生效日期范围重叠，请确认！", result["FName"].ToString(), result["FNUMBER"].ToString()));
                        }

                        // The built text is handed to LoadKDString as the default under a fixed
                        // resource id.
                        incompatibleMsg = ResManager.LoadKDString(sb.ToString(), "016061000001258", Kingdee.BOS.Resource.SubSystemType.CDS);
                        // This adds a single error per bill with an empty field key, so the error
                        // is not tied to a particular store row.
                        validateContext.AddError(exEntity.DataEntity,
                                        new ValidationErrorInfo(
                                            "",
                                            Convert.ToString(exEntity.DataEntity[0]),
                                            exEntity.DataEntityIndex,
                                            exEntity.RowIndex,
                                            "PLV",
                                            incompatibleMsg,
                                            incompatibleMsg, ErrorLevel.Error));
                    }
                }
            }
        }
    }
}
