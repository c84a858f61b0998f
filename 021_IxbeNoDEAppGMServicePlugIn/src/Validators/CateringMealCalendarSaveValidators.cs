/*
 * Rejects a meal calendar when another calendar already exists for the same use organization and
 * year-month. For each document, the code runs one query against T_GM_MealCalendar. That query
 * considers only calendars whose forbid status is A and whose document status is not Z, and it
 * leaves out the document's own number when that number is set. If any row matches, one error is
 * attached to the document on the YearMonth field, naming the organization, month and number taken
 * from the first match.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS.Core.DynamicForm;

namespace IxbeNo.DE.App.GM.ServicePlugIn.Validators
{
    public class CateringMealCalendarSaveValidators : AbstractValidator
    {
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            if (dataEntities == null || dataEntities.Length == 0)
            {
                return;
            }
            foreach (var dataEntity in dataEntities)
            {
                // 获取食堂网点和报餐年月
                string fnumber = dataEntity.DataEntity["Number"] == null ? "" : dataEntity.DataEntity["Number"].ToString();
                // An empty number adds no exclusion, so every active calendar for that
                // organization and month counts as a duplicate. A non-empty number excludes only
                // the document itself, which lets an existing calendar be saved again.
                string fnumberstr = "";
                var sqlParams = new List<SqlParam>();
                if (!string.IsNullOrEmpty(fnumber))
                {
                    fnumberstr = " and FNumber <> @FNumber";
                    sqlParams.Add(new SqlParam("@FNumber", KDDbType.String, fnumber));
                }
                long fuseorgid = Convert.ToInt64(dataEntity.DataEntity["UseOrgId_Id"]);
                // The SQL side uses CONVERT style 120 trimmed to seven characters, which gives the
                // same yyyy-MM form; for example, 2024-03-15 becomes "2024-03" on both sides.
                string fyearmonth = Convert.ToDateTime(dataEntity.DataEntity["FYearMonth"]).ToString("yyyy-MM");
                // 根据食堂网点和报餐年月获取是否存在相同的单据，如果存在则提示不保存
                string sql= string.Format(@"/*dialect*/ select a.FNumber,b.FName,convert(varchar,year(FYEARMONTH))+'年'+convert(varchar,month(FYEARMONTH))+'月' as FYearMonth 
                    from T_GM_MealCalendar a left join T_ORG_ORGANIZATIONS_L b on a.FUseOrgId=b.FOrgID and b.FLOCALEID=2052 
                    where FUseOrgId={0} and CONVERT(varchar(7), FYearMonth, 120)='{1}' and a.FFORBIDSTATUS='A' and a.FDOCUMENTSTATUS <> 'Z' {2}",fuseorgid,fyearmonth,fnumberstr);
                // The number goes in as a parameter, while the organization ID and month are
                // formatted into the SQL text.
                var useOrgIdList = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, sqlParams.ToArray());
                // However many duplicates match, only the first row is reported, and each document
                // gets at most one error.
                if (useOrgIdList.Any())
                {
                    var error = string.Format("已经存在相同食堂网点【{0}】和报餐年月【{1}】的报餐日历，编码为：{2}，请检查！", ((string)useOrgIdList[0]["FName"]).ToString(), ((string)useOrgIdList[0]["FYearMonth"]).ToString(), ((string)useOrgIdList[0]["FNumber"]).ToString());
                    validateContext.AddError(dataEntity.DataEntity,
                        new ValidationErrorInfo(
                            "",
                            dataEntity.DataEntity["Id"].ToString(),
                            dataEntity.DataEntityIndex,
                            0,
                            "YearMonth",
                            error,
                            "重复检验",
                            ErrorLevel.Error));
                }
            }
        }
    }
}
