/*
 * List plugin for marketing scheme calendars that checks toolbar actions before they run. The
 * submit and approve buttons are cancelled when a selected calendar's template is unaudited or
 * forbidden. The enable button repeats that check, then builds one SQL sum of per-scheme-table
 * counts and cancels if any entry references an audited but forbidden scheme. The sync button
 * checks a custom permission, fetches access parameters and a token, and hands the selection to
 * SchemeCalendarServiceHelper.SyncToO2O. GetInvalidSchemeCenter and GetSubSql supply the SQL for
 * these checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.App.Data;
using System.Data;
using IxbeNo.DE.Common;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.DE.Common.BusinessEntity.CRM;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.CRM.ServiceHelper;
using Kingdee.BOS;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// The constants below are keys into each list row's DynamicObject, one scheme id per scheme
    /// type. The enable check only considers a scheme type whose id on a row is non-zero.
    /// </summary>
    [Description("营销方案日历列表插件")]
    public class CRMSchemeCalendarList : AbstractListPlugIn
    {
        #region 属性
        /// <summary>
        /// 点菜价格方案
        /// </summary>
        public const string FFOODPRICESCHEME = "FFoodPriceScheme_Id";

        /// <summary>
        /// 储值方案
        /// </summary>
        public const string FSTORESCHEME = "FStoreScheme_Id";

        /// <summary>
        /// 消费方案
        /// </summary>
        public const string FCONSUMESCHEME = "FConsumeScheme_Id";

        /// <summary>
        /// 折扣优惠方案
        /// </summary>
        public const string FDISCOUNTSCHEME = "FDiscountScheme_Id";

        /// <summary>
        /// 营销活动方案
        /// </summary>
        public const string FMARKETINGSCHEME = "FMarketingScheme_Id";

        /// <summary>
        /// 转换积分方案
        /// </summary>
        public const string FCONVERTINTEGRALSCHEME = "FConvertIntegralScheme_Id";

        /// <summary>
        /// 普通折扣优惠
        /// </summary>
        public const string FNORMALDISCPREFSCHEME = "FNormalDiscPrefScheme_Id";

        /// <summary>
        /// 满送/买送方案
        /// </summary>
        public const string FBUYTAKESENDSCHEME = "FBuyTakeSendScheme_Id";

        /// <summary>
        /// 赠送菜品
        /// </summary>
        public const string FGIFTFOODSCHEME = "FGiftFoodScheme_Id";

        /// <summary>
        /// 赠送优惠券
        /// </summary>
        public const string FGIFTCOUPONSCHEME = "FGiftCouponScheme_Id";
        #endregion

        #region 重写事件
        /// <summary>
        /// 单击事件
        /// </summary>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            ListSelectedRowCollection selectedRows = this.ListView.SelectedRowsInfo;
            // Each failing calendar overwrites error, so only the last failure's message is shown.
            string error = "";
            // ToUpperInvariant lets the key match the upper-case case labels whatever its casing.
            switch (e.BarItemKey.ToUpperInvariant())
            {
                // All four submit and approve variants share one check: every selected calendar's
                // template must be audited and not forbidden.
                case "TBSPLITSUBMIT":
                case "TBSUBMIT":
                case "TBSPLITAPPROVE":
                case "TBAPPROVE":
                    // Every row is checked even after a failure. If calendars A and B both fail,
                    // only B's message appears.
                    for (int i = 0; i < selectedRows.Count; i++)
                    {
                        // Primary keys are strings on the row and are converted to long for the
                        // template lookup.
                        string invalidCalendatTemplate = GetInvalidSchemeCenter(Convert.ToInt64(selectedRows[i].PrimaryKeyValue));
                        if (!string.IsNullOrEmpty(invalidCalendatTemplate))
                        {
                            error = string.Format("营销方案日历【{0}】的营销方案日历模板【{1}】为未审核或失效状态，操作失败！", selectedRows[i].Name, 
                                invalidCalendatTemplate);
                        }
                    }
                    // Cancelling here stops the submit or approve from going ahead.
                    if (!string.IsNullOrEmpty(error))
                    {
                        this.View.ShowErrMessage(error);
                        e.Cancel = true;
                    }
                    break;
                case "TBENABE":
                    // With no rows selected, nothing is checked and the enable action proceeds.
                    if (selectedRows.Count > 0)
                    {
                        List<string> fids = new List<string>();
                        List<string> distinctTable = new List<string>();
                        string invalidCalendatTemplate;
                        string sql = string.Empty;
                        string judgeSql = "";

                        // The do-while reads row 0 before its first test, which the Count > 0
                        // guard above makes valid.
                        int row = 0;
                        do
                        {
                            // fids collects distinct primary keys for the IN list of the final
                            // query.
                            if (!fids.Contains(selectedRows[row].PrimaryKeyValue))
                            {
                                fids.Add(selectedRows[row].PrimaryKeyValue);
                            }
                            // The row's DynamicObject supplies the scheme ids that this calendar
                            // row references.
                            DynamicObject dyData = (selectedRows[row].DataRow as DynamicObjectDataRow).DynamicObject;
                            invalidCalendatTemplate = GetInvalidSchemeCenter(Convert.ToInt64(selectedRows[row].PrimaryKeyValue));
                            if (!string.IsNullOrEmpty(invalidCalendatTemplate))
                            {
                                error = string.Format("营销方案日历【{0}】的营销方案日历模板【{1}】为未审核或失效状态，无法反禁用！", selectedRows[row].Name,
                                    invalidCalendatTemplate);
                            }
                            // distinctTable makes each scheme table add at most one subquery
                            // however many rows reference it. A table is added once any row holds
                            // a non-zero id for it. For example, if rows 1 and 2 both set a store
                            // scheme, T_CRM_RechPrefScheme's subquery is appended once.
                            if (!distinctTable.Contains("T_TALNOVEL_FOODPRICESCHEME") && Convert.ToInt64(dyData[FFOODPRICESCHEME]) != 0)
                            {
                                judgeSql += GetSubSql("T_TALNOVEL_FOODPRICESCHEME", "FFOODPRICESCHEME");
                                distinctTable.Add("T_TALNOVEL_FOODPRICESCHEME");
                            }

                            if (!distinctTable.Contains("T_CRM_RechPrefScheme") && Convert.ToInt64(dyData[FSTORESCHEME]) != 0)
                            {
                                judgeSql += GetSubSql("T_CRM_RechPrefScheme", "FSTORESCHEME");
                                distinctTable.Add("T_CRM_RechPrefScheme");
                            }

                            if (!distinctTable.Contains("T_CRM_ConsPrefScheme") && Convert.ToInt64(dyData[FCONSUMESCHEME]) != 0)
                            {
                                judgeSql += GetSubSql("T_CRM_ConsPrefScheme", "FCONSUMESCHEME");
                                distinctTable.Add("T_CRM_ConsPrefScheme");
                            }
                            if (!distinctTable.Contains("T_CRM_DiscPrefScheme") && Convert.ToInt64(dyData[FDISCOUNTSCHEME]) != 0)
                            {
                                judgeSql += GetSubSql("T_CRM_DiscPrefScheme", "FDISCOUNTSCHEME");
                                distinctTable.Add("T_CRM_DiscPrefScheme");
                            }

                            if (!distinctTable.Contains("T_CRM_MarketCampScheme") && Convert.ToInt64(dyData[FMARKETINGSCHEME]) != 0)
                            {
                                judgeSql += GetSubSql("T_CRM_MarketCampScheme", "FMARKETINGSCHEME");
                                distinctTable.Add("T_CRM_MarketCampScheme");
                            }
                            if (!distinctTable.Contains("T_CRM_SetConvertIntegral") && Convert.ToInt64(dyData[FCONVERTINTEGRALSCHEME]) != 0)
                            {
                                judgeSql += GetSubSql("T_CRM_SetConvertIntegral", "FCONVERTINTEGRALSCHEME");
                                distinctTable.Add("T_CRM_SetConvertIntegral");
                            }
                            if (!distinctTable.Contains("T_CRM_Normal_DiscPrefScheme") && Convert.ToInt64(dyData[FNORMALDISCPREFSCHEME]) != 0)
                            {
                                judgeSql += GetSubSql("T_CRM_Normal_DiscPrefScheme", "FNORMALDISCPREFSCHEME");
                                distinctTable.Add("T_CRM_Normal_DiscPrefScheme");
                            }
                            if (!distinctTable.Contains("T_CRM_BuySendScheme") && Convert.ToInt64(dyData[FBUYTAKESENDSCHEME]) != 0)
                            {
                                judgeSql += GetSubSql("T_CRM_BuySendScheme", "FBUYTAKESENDSCHEME");
                                distinctTable.Add("T_CRM_BuySendScheme");
                            }
                            if (!distinctTable.Contains("T_CRM_GiftFoodScheme") && Convert.ToInt64(dyData[FGIFTFOODSCHEME]) != 0)
                            {
                                judgeSql += GetSubSql("T_CRM_GiftFoodScheme", "FGIFTFOODSCHEME");
                                distinctTable.Add("T_CRM_GiftFoodScheme");
                            }
                            if (!distinctTable.Contains("t_CRM_CouponScheme") && Convert.ToInt64(dyData[FGIFTCOUPONSCHEME]) != 0)
                            {
                                judgeSql += GetSubSql("t_CRM_CouponScheme", "FGIFTCOUPONSCHEME");
                                distinctTable.Add("t_CRM_CouponScheme");
                            }
                            row++;
                        }
                        while (row < selectedRows.Count);

                        // Template failures are reported first, and return skips the scheme query
                        // entirely.
                        if (!string.IsNullOrEmpty(error))
                        {
                            this.View.ShowErrMessage(error);
                            e.Cancel = true;
                            return;
                        }

                        //如果该营销方案日历下的任何一类营销方案存在“禁用状态=已禁用”且“单据状态=已审核”的记录，
                        //则提示错误信息：以上营销方案日历中存在失效的方案，无法反禁用！
                        if (!string.IsNullOrEmpty(judgeSql) != false)
                        {
                            //从T_CRM_SchemeCalendar表中查询出日历编码、名字、各个数量累加数量
                            sql = string.Format(@"SELECT A.FNUMBER,A.FNAME,SUM(A.CNT) CNT FROM (
SELECT sc.FNUMBER, scl.FNAME,
({0}) CNT FROM T_CRM_SchemeCalendar sc INNER JOIN T_CRM_SchemeCalendarEntry sce ON sc.fid = sce.FID
INNER JOIN T_CRM_SchemeCalendar_l scl ON sc.FID = scl.FID AND SCL.FLOCALEID = {1}
WHERE sc.FID IN ({2}))A GROUP BY A.FNUMBER,A.FNAME", judgeSql.TrimEnd('+'), Context.UserLocale.LCID, string.Join(",", fids.ToArray()));

                            // The query sums all subquery counts for every entry row, grouped by
                            // calendar number and name in the user's locale. For example, 'X +Y +'
                            // is trimmed to 'X +Y ', so each entry's CNT is X+Y. A calendar with
                            // two entries, each pointing to one audited but forbidden scheme,
                            // totals 2.
                            DynamicObjectCollection calendarRows
                                = DBUtils.ExecuteDynamicObject(Context, sql, null, null, CommandType.Text, new SqlParam[0]);
                            // A calendar without a name row for the user's locale drops out of the
                            // inner join and is not reported.
                            if (calendarRows != null && calendarRows.Count > 0)
                            {
                                string notTimelyMsg = string.Empty;
                                foreach (DynamicObject item in calendarRows)
                                {
                                    // Only calendars with a positive total are listed, one per
                                    // line, ahead of the closing sentence of the message.
                                    if (Convert.ToInt32(item["CNT"]) > 0)
                                    {
                                        notTimelyMsg = notTimelyMsg + string.Format("营销方案日历【{0}】【{1}】{2}", item["FNUMBER"], item["FNAME"], Environment.NewLine);
                                    }
                                }
                                if (!string.IsNullOrEmpty(notTimelyMsg))
                                {
                                    this.View.ShowErrMessage(notTimelyMsg + "以上营销方案日历中存在失效的方案，无法反禁用！");
                                    e.Cancel = true;
                                    return;
                                }
                            }
                        }
                    }
                    break;
                case "TBSYNCTOO2O":
                    // Without the custom permission, the handler shows a message and returns
                    // before any service call.
                    if (!DECommon.CustomBarItemHasPermission(this, e))
                    {
                        this.View.ShowMessage("您没有“营销方案日历”的“同步O2O”权限！");
                        return;
                    }

                    string msg = string.Empty;
                    // The access parameters supply the service URL, and the token is obtained from
                    // them before the sync.
                    CRMAccessParamInfo accessInfo = IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetCRMAccessParameter(Context);
                    string token = IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetToken(Context, accessInfo);

                    // SyncToO2O receives the whole selection and reports failure through msg,
                    // which is shown as a warning. Success shows a confirmation instead.
                    if (!SchemeCalendarServiceHelper.SyncToO2O(Context, ListView.SelectedRowsInfo, accessInfo.Url, token, out msg))
                    {
                        this.View.ShowWarnningMessage(msg);
                        return;
                    }
                    this.View.ShowMessage("发布成功！");
                    break;
            }
        }
        #endregion

        #region 自定义私有方法

        /// <summary>
        /// Builds one correlated count of rows in the table whose FID equals the entry column and
        /// that are forbidden ('B') and audited ('C'). The trailing '+' lets calls be concatenated,
        /// and the caller trims the last one.
        /// </summary>
        private string GetSubSql(string table, string field)
        {
            return string.Format(@"(SELECT COUNT(*) FROM {0} T WHERE T.FFORBIDSTATUS='B' AND T.FDOCUMENTSTATUS = 'C' AND T.FID = SCE.{1}) +", table, field);
        }

        /// <summary>
        /// 获取营销方案日历对应的营销方案日历模板是否审核且未失效
        /// </summary>
        /// <param name="calendarID">日历表ID</param>
        /// <returns>
        /// 空-表示营销方案日历对应的营销方案日历模板审核且未失效
        /// 否则返回营销方案日历模板名称
        /// </returns>
        private string GetInvalidSchemeCenter(long calendarID)
        {
            // The calendar is joined to its template through FSCHEMECALRULEID, and the template's
            // localized name is returned if it is unaudited or forbidden. An empty result comes
            // both from a valid template and from no matching row, including a missing name for
            // the user's locale.
            string sql = string.Format(@"select L.FNAME from T_CRM_SchemeCenter A
INNER JOIN T_CRM_SchemeCenter_l L ON A.FID = L.FID AND L.FLOCALEID = {0}
INNER JOIN T_CRM_SchemeCalendar C ON C.FSCHEMECALRULEID = A.FID
where (A.FDOCUMENTSTATUS <> 'C'
OR A.FFORBIDSTATUS = 'B')
AND C.FID={1}", Context.UserLocale.LCID, calendarID);
            return DBUtils.ExecuteScalar<string>(Context, sql, "");
        }
        #endregion
    }
}
