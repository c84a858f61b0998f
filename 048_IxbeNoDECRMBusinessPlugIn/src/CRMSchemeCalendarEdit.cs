/*
 * Guards the submit, approve and enable buttons of a marketing scheme calendar bill. Submit and
 * approve, including their split variants, are cancelled when a database lookup finds the
 * calendar's template unaudited or forbidden. Enable runs only for a bill whose forbid status is
 * B. It repeats the template check, then gathers the distinct non-zero scheme ids of ten kinds
 * from the entry rows into dicTempID. Each scheme table is then queried for records in document
 * status C with forbid status B, and any hit cancels the action.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata.EntityElement;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("营销方案日历单据插件")]
    public class CRMSchemeCalendarEdit : AbstractBillPlugIn 
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            string invalidMessage = "";

            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBSPLITSUBMIT":
                case "TBSUBMIT":
                case "TBSPLITAPPROVE":
                case "TBAPPROVE":
                    // SchemeCalRuleId_Id holds the template id. GetInvalidSchemeCenter returns an
                    // empty string unless the template is invalid, so any text here is the
                    // template's name and the action stops.
                    invalidMessage = GetInvalidSchemeCenter(Convert.ToInt64(this.View.Model.DataObject["SchemeCalRuleId_Id"]));

                    if (!string.IsNullOrEmpty(invalidMessage))
                    {
                        this.View.ShowErrMessage(string.Format("营销方案日历模板【{0}】为未审核或失效状态，操作失败！", invalidMessage));
                        e.Cancel = true;

                        return;
                    }
                    break;
                case "TBENABLE":
                    // With any forbid status other than B, the enable passes without these checks.
                    if (this.View.Model.GetValue("FForbidStatus").ToString() == "B")
                    {
                        invalidMessage = GetInvalidSchemeCenter(Convert.ToInt64(this.View.Model.DataObject["SchemeCalRuleId_Id"]));

                        if (!string.IsNullOrEmpty(invalidMessage))
                        {
                            this.View.ShowErrMessage(string.Format("营销方案日历模板【{0}】为未审核或失效状态，无法反禁用！", invalidMessage));
                            e.Cancel = true;

                            return;
                        }  

                        long id = Convert.ToInt64(this.View.Model.DataObject["Id"]);

                        Entity entity = this.View.Model.BillBusinessInfo.GetEntity("FEntity");
                        DynamicObjectCollection entryData = this.View.Model.GetEntityDataObject(entity);

                        // A fresh dictionary on each enable click keeps ids from an earlier click
                        // out of this check.
                        dicTempID = new Dictionary<string, List<string>>();

                        // With no entry rows, no scheme check runs and the enable is allowed.
                        if (entryData != null && entryData.Count > 0)
                        {
                            foreach (DynamicObject obj in entryData)
                            {
                                // Every one of the ten keys is created here even when a column
                                // holds no ids, which GetSchemeMessage relies on when it indexes
                                // dicTempID[key].
                                SetDictionary(obj, FFOODPRICESCHEME);
                                SetDictionary(obj, FSTORESCHEME);
                                SetDictionary(obj, FCONSUMESCHEME);
                                SetDictionary(obj, FDISCOUNTSCHEME);
                                SetDictionary(obj, FMARKETINGSCHEME);
                                SetDictionary(obj, FCONVERTINTEGRALSCHEME);
                                SetDictionary(obj, FNORMALDISCPREFSCHEME);
                                SetDictionary(obj, FBUYTAKESENDSCHEME);
                                SetDictionary(obj, FGIFTFOODSCHEME);
                                SetDictionary(obj, FGIFTCOUPONSCHEME);
                            }

                            // An empty result means none of the referenced schemes is in document
                            // status C with forbid status B.
                            string message = GetValidateMessage();
                            if (!string.IsNullOrEmpty(message))
                            {
                                this.View.ShowErrMessage(message + "当前营销方案日历使用的以上价格方案为失效状态，无法反禁用");
                                e.Cancel = true;

                                return;
                            }
                        }

                    }
                    break;
            }
        }

        /// <summary>
        /// Maps each scheme column name to the distinct ids found in the entry rows; it is filled
        /// and read only while handling the enable button.
        /// </summary>
        public Dictionary<string, List<string>> dicTempID;

        /// <summary>
        /// Creates the list for key on first use, then adds the row's value as text unless it is
        /// null, "0" or already present. Example: rows holding 101, 0 and 101 under
        /// ConsumeScheme_Id leave the list as [101].
        /// </summary>
        private void SetDictionary(DynamicObject obj, string key)
        {
            if (dicTempID.Keys.Contains(key) == false)
            {
                dicTempID[key] = new List<string>();
            }

            //父ID为0，过滤掉
            if (obj[key] != null && obj[key].ToString() != "0" && dicTempID[key].Contains(obj[key].ToString()) == false)
            {
                dicTempID[key].Add(obj[key].ToString());
            }
        }

        /// <summary>
        /// 食品价格方案
        /// </summary>
        public const string FFOODPRICESCHEME = "FoodPriceScheme_Id";

        /// <summary>
        /// 储值优惠方案
        /// </summary>
        public const string FSTORESCHEME = "StoreScheme_Id";

        /// <summary>
        /// 消费优惠方案
        /// </summary>
        public const string FCONSUMESCHEME = "ConsumeScheme_Id";
        
        /// <summary>
        ///会员折扣优惠方案
        /// </summary>
        public const string FDISCOUNTSCHEME = "DiscountScheme_Id";
        
        /// <summary>
        ///分项优惠方案
        /// </summary>
        public const string FMARKETINGSCHEME = "MarketingScheme_Id";

        /// <summary>
        ///积分兑换方案
        /// </summary>
        public const string FCONVERTINTEGRALSCHEME = "ConvertIntegralScheme_Id";

        /// <summary>
        ///客户折扣优惠方案
        /// </summary>
        public const string FNORMALDISCPREFSCHEME = "NormalDiscPrefScheme_Id";

        /// <summary>
        ///食品买送方案
        /// </summary>
        public const string FBUYTAKESENDSCHEME = "BuyTakeSendScheme_Id";

        /// <summary>
        ///整单送食品方案
        /// </summary>
        public const string FGIFTFOODSCHEME = "GiftFoodScheme_Id";

        /// <summary>
        ///优惠券赠送方案
        /// </summary>
        public const string FGIFTCOUPONSCHEME = "GiftCouponScheme_Id";

        private string GetValidateMessage()
        {
            // Joins the ten per-scheme results in a fixed order. Each part is either empty or ends
            // with a newline, so the combined text has one line per scheme kind with hits.
            return GetFoodPriceScheme() + GetFStoreScheme() + GetFConsumeScheme() + GetFDiscountScheme() + GetFMarketingScheme()
                   + GetFConvertIntegralScheme() + GetFNormalDiscPrefScheme() + GetFBuyTakeSendScheme() + GetFGiftFoodScheme() + GetFGiftCouponScheme();
        }              

        private string GetFoodPriceScheme()
        {
            // {0} takes the user's locale id for the name table, and {1} takes the comma-joined
            // ids. A row matches only with document status C and forbid status B.
            string sql = "SELECT FNUMBER,L.FNAME FROM T_TALNOVEL_FOODPRICESCHEME T INNER JOIN T_TALNOVEL_FOODPRICESCHEME_L L ON T.FID = L.FID AND L.FLOCALEID = {0} WHERE FFORBIDSTATUS='B' AND T.FDOCUMENTSTATUS = 'C' AND T.FID IN ({1})";

            return GetSchemeMessage(sql, FFOODPRICESCHEME, "食品价格方案");
        }

        private string GetFStoreScheme()
        {
            string sql = "SELECT T.FNUMBER, L.FNAME FROM T_CRM_RECHPREFSCHEME T INNER JOIN T_CRM_RECHPREFSCHEME_L L ON T.FID = L.FID AND L.FLOCALEID = {0} WHERE T.FFORBIDSTATUS='B' AND T.FDOCUMENTSTATUS = 'C' AND T.FID IN ({1});";

            return GetSchemeMessage(sql, FSTORESCHEME, "储值优惠方案");
        }

        private string GetFConsumeScheme()
        {
            string sql = "SELECT T.FNUMBER, L.FNAME FROM T_CRM_CONSPREFSCHEME T INNER JOIN T_CRM_CONSPREFSCHEME_L L ON T.FID = L.FID AND L.FLOCALEID = {0} WHERE T.FFORBIDSTATUS='B' AND T.FDOCUMENTSTATUS = 'C' AND T.FID IN ({1})";

            return GetSchemeMessage(sql, FCONSUMESCHEME, "消费优惠方案");
        }

        private string GetFDiscountScheme()
        {
            string sql = "SELECT T.FNUMBER, L.FNAME FROM T_CRM_DISCPREFSCHEME T INNER JOIN T_CRM_DISCPREFSCHEME_L L ON T.FID = L.FID AND L.FLOCALEID = {0} WHERE T.FFORBIDSTATUS='B' AND T.FDOCUMENTSTATUS = 'C' AND T.FID IN ({1})";

            return GetSchemeMessage(sql, FDISCOUNTSCHEME, "会员折扣优惠方案");
        }

        private string GetFMarketingScheme()
        {
            string sql = "SELECT T.FNUMBER, L.FNAME FROM T_CRM_MARKETCAMPSCHEME T INNER JOIN T_CRM_MARKETCAMPSCHEME_L L ON T.FID = L.FID AND L.FLOCALEID = {0} WHERE T.FFORBIDSTATUS='B' AND T.FDOCUMENTSTATUS = 'C' AND T.FID IN ({1})";

            return GetSchemeMessage(sql, FMARKETINGSCHEME, "分项优惠方案");
        }
        private string GetFConvertIntegralScheme()
        {
            string sql = "SELECT T.FNUMBER, L.FNAME FROM T_CRM_SETCONVERTINTEGRAL T INNER JOIN T_CRM_SETCONVERTINTEGRAL_L L ON T.FID = L.FID AND L.FLOCALEID = {0} WHERE T.FFORBIDSTATUS='B' AND T.FDOCUMENTSTATUS = 'C' AND T.FID IN ({1})";

            return GetSchemeMessage(sql, FCONVERTINTEGRALSCHEME, "积分兑换方案");
        }

        private string GetFNormalDiscPrefScheme()
        {
            string sql = "SELECT T.FNUMBER, L.FNAME FROM T_CRM_NORMAL_DISCPREFSCHEME T INNER JOIN T_CRM_NORMAL_DISCPREFSCHEME_L L ON T.FID = L.FID AND L.FLOCALEID = {0} WHERE T.FFORBIDSTATUS='B' AND T.FDOCUMENTSTATUS = 'C' AND T.FID IN ({1})";

            return GetSchemeMessage(sql, FNORMALDISCPREFSCHEME, "客户折扣优惠方案");
        }

        private string GetFBuyTakeSendScheme()
        {
            string sql = "SELECT T.FNUMBER, L.FNAME FROM T_CRM_BUYSENDSCHEME T INNER JOIN T_CRM_BUYSENDSCHEME_L L ON T.FID = L.FID AND L.FLOCALEID = {0} WHERE T.FFORBIDSTATUS='B' AND T.FDOCUMENTSTATUS = 'C' AND T.FID IN ({1})";

            return GetSchemeMessage(sql, FBUYTAKESENDSCHEME, "食品买送方案");
        }

        private string GetFGiftFoodScheme()
        {
            string sql = "SELECT T.FNUMBER, L.FNAME FROM T_CRM_GIFTFOODSCHEME T INNER JOIN T_CRM_GIFTFOODSCHEME_L L ON T.FID = L.FID AND L.FLOCALEID = {0} WHERE T.FFORBIDSTATUS='B' AND T.FDOCUMENTSTATUS = 'C' AND T.FID IN ({1})";

            return GetSchemeMessage(sql, FGIFTFOODSCHEME, "整单送食品方案");
        }

        private string GetFGiftCouponScheme()
        {
            string sql = "SELECT T.FNUMBER, L.FNAME FROM T_CRM_COUPONSCHEME T INNER JOIN T_CRM_COUPONSCHEME_L L ON T.FID = L.FID AND L.FLOCALEID = {0} WHERE T.FFORBIDSTATUS='B' AND T.FDOCUMENTSTATUS = 'C' AND T.FID IN ({1})";

            return GetSchemeMessage(sql, FGIFTCOUPONSCHEME, "优惠券赠送方案");
        }

        /// <summary>
        /// Returns an empty string when key has no ids, skipping the database. Otherwise it fills
        /// sql and formats each returned row as title【number】【name】;. Example: ids 101 and 102 give
        /// IN (101,102); two hits yield both entries on one line, with the last semicolon trimmed
        /// and a newline added.
        /// </summary>
        private string GetSchemeMessage(string sql,string key,string title)
        {
            string message = "";

            if (dicTempID[key].Count > 0)
            {
                sql = string.Format(sql, this.Context.UserLocale.LCID,
                    string.Join(",", dicTempID[key].ToArray()));

                DynamicObjectCollection foodPriceSchemeData =
                    DBUtils.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text);

                if (foodPriceSchemeData != null && foodPriceSchemeData.Count > 0)
                {
                    foreach (DynamicObject obj in foodPriceSchemeData)
                    {
                        message += string.Format("{0}【{1}】【{2}】;",title, obj["FNUMBER"], obj["FNAME"]);
                    }

                    message = message.TrimEnd(';') + Environment.NewLine;
                }
            }

            return message;
        }

        /// <summary>
        /// Returns the template's localized name when its document status is not C or its forbid
        /// status is B. When no such row exists, it returns the empty default, so a template that
        /// is not found also passes.
        /// </summary>
        private string GetInvalidSchemeCenter(long centerID)
        {
            string sql = string.Format(@"select L.FNAME from T_CRM_SchemeCenter A
inner join T_CRM_SchemeCenter_l L on A.FID = L.FID AND L.FLOCALEID = {0}
where (A.FDOCUMENTSTATUS <> 'C'
OR A.FFORBIDSTATUS = 'B')
AND A.FID={1}", this.Context.UserLocale.LCID, centerID);

            return DBUtils.ExecuteScalar(this.Context, sql, "");
        }
    }
}
