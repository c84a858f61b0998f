/*
 * Save-time validator for rule rows. Each row's rule type picks one field check: type 1 (week)
 * needs WeekId, 2 (month) needs DayId, 3 (year) needs MonthId and DayId, and 9 (fixed date) needs
 * FixDate. Every row must also reference at least one of ten schemes. Validate first stores the
 * form name and the localized name of the form's Save operation in properties. It must do this
 * before calling the helpers, because each helper puts those values into its message. A failed
 * check adds an error to the ValidateContext and the loop goes on, so one batch can collect
 * several errors.
 */
using System;

using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Log;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using IxbeNo.DE.Core;
using System.ComponentModel;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Resource;
using IxbeNo.DE.ServiceHelper;
namespace IxbeNo.DE.App.CRM.ServicePlugIn
{
    /// <summary>
    ///工作日历模板必录项校验
    /// </summary>
    [Description("工作日历模板必录项校验")]
    public class MustInputValidator : AbstractValidator
    {
        #region 字段处理
        /// <summary>
        /// Week rule type value, used by ValidateWeek; the month, year and fixed-date checks
        /// compare with the literals 2, 3 and 9 instead.
        /// </summary>
        private const int RULETYPE_WEEK = 1;
        private const int DAYCOUNT_WEEK = 7;

        // 模型键-规则数据
        private const string ORMENTITYKEY_RULEDATA = "SchemeCenterEntry";
        // 模型键-规则类型
        private const string ORMENTITYKEY_RULETYPE = "RuleType";
        // 模型键-周ID
        private const string ORMENTITYKEY_WEEKID = "WeekId";
        // 模型键-日ID
        private const string ORMENTITYKEY_DAYID = "DayId";
        // 模型键-月ID
        private const string ORMENTITYKEY_MONTHID = "MonthId";
        // 模型键-自定义时间
        private const string ORMENTITYKEY_FIXDATE = "FixDate";

        // 实体键-规则数据
        private const string ENTITYKEY_RULEDATA = "FEntity";
        // 字段-规则类型
        private const string FIELDKEY_RULETYPE = "FRuleType";
        // 字段-优先级ID
        private const string FIELDKEY_PRIORITYID = "FPriorityId";
        // 字段-周ID
        private const string FIELDKEY_WEEKID = "FWeekId";
        // 字段-日ID
        private const string FIELDKEY_DAYID = "FDayId";
        // 字段-月ID
        private const string FIELDKEY_MONTHID = "FMonthId";
        // 字段-日期类型
        private const string FIELDKEY_DATESTYLE = "FDateStyle";
        // 字段-自定义时间
        private const string FIELDKEY_FIXDATE = "FFixDate";

        // 食品价格方案是否引用
        private const string ORMENTITYKEY_FOODPRICESCHEME = "FoodPriceScheme";
        // 储值方案是否引用
        private const string ORMENTITYKEY_STORESCHEME = "StoreScheme";
        // 消费积分方案是否引用
        private const string ORMENTITYKEY_CONSUMESCHEME = "ConsumeScheme";
        // 折扣方案是否引用
        private const string ORMENTITYKEY_DISCOUNTSCHEME = "DiscountScheme";
        // 促销方案是否引用
        private const string ORMENTITYKEY_MARKETINGSCHEME = "MarketingScheme";
        // 积分兑换方案是否引用
        private const string ORMENTITYKEY_CONVERTINTEGRALSCHEME = "ConvertIntegralScheme";
        // 折扣优惠方案是否引用
        private const string ORMENTITYKEY_NORMALDISCPREFSCHEME = "NormalDiscPrefScheme";
        // 买满赠方案是否引用
        private const string ORMENTITYKEY_BUYTAKESENDSCHEME = "BuyTakeSendScheme";
        // 特价菜品赠送方案是否引用
        private const string ORMENTITYKEY_GIFTFOODSCHEME = "GiftFoodScheme";
        // 折扣优惠方案是否引用
        private const string ORMENTITYKEY_COUPONSCHEME = "GiftCouponScheme";
        #endregion
        private ExtendedDataEntity[] curDataEntities { get; set; }
        /// <summary>
        /// CurForm, BillName and OperationName are written by Validate and read by every Validate*
        /// helper when it formats its message, so they hold the values of the latest Validate call.
        /// </summary>
        protected Form CurForm { get; set; }
        protected string BillID { get; set; }
        protected string BillName { get; set; }
        protected string OperationName { get; set; }
        public OperateOption Option { get; set; }
        #region 逻辑处理
        /// <summary>
        /// 周规则必录项校验
        /// </summary>
        /// <param name="objc"></param>
        /// <param name="validateContext"></param>
        private void ValidateWeek(ExtendedDataEntity objc, ValidateContext validateContext)
        {
						// Entity id that goes into the ValidationErrorInfo, so the error points at
						// this record.
						string id = objc["Id"].ToString();
            // The rule type is checked again even though Validate already switches on it, so
            // calling this for a row of another type does nothing.
            if (Convert.ToInt32(objc[ORMENTITYKEY_RULETYPE]) == RULETYPE_WEEK)
            {
                // Trim makes null, empty and whitespace-only values all count as missing, e.g. a
                // WeekId of "  " fails.
                if (objc[ORMENTITYKEY_WEEKID] == null || objc[ORMENTITYKEY_WEEKID].ToString().Trim() == "")
                {
										// Message arguments in order are the form name, the bill
										// number, the row's Seq, the form name again and the Save
										// operation's localized name. The resource id selects the
										// translated template.
										string message = string.Format(ResManager.LoadKDString("{0}{1}第{2}行分录规则类型是周，周字段不能为空，{3}{4}不成功！", "016025000000417", SubSystemType.CRMS), BillName, objc.BillNo, objc["Seq"], this.BillName, OperationName);
										// All five checks share error code CRMValid010 at
										// ErrorLevel.Error, so only the message template tells
										// them apart. DataEntityIndex locates the failing record
										// within the batch.
										ValidationErrorInfo error = new ValidationErrorInfo("", id, objc.DataEntityIndex, 0, "CRMValid010", message, "", ErrorLevel.Error);
                    // The error is registered against the entity's parent object, not the extended
                    // entity itself.
                    validateContext.AddError(objc.DataEntity.Parent, error);
                    return;
                }
            }
        }

        /// <summary>
        /// 月规则必录项校验
        /// </summary>
        /// <param name="objc"></param>
        /// <param name="validateContext"></param>
        private void ValidateMonth(ExtendedDataEntity objc, ValidateContext validateContext)
        {
						string id = objc["Id"].ToString();
            // Month rule: only DayId is required.
            if (Convert.ToInt32(objc[ORMENTITYKEY_RULETYPE]) == 2)
            {
                if (objc[ORMENTITYKEY_DAYID] == null || objc[ORMENTITYKEY_DAYID].ToString().Trim() == "")
                {
										string message = string.Format(ResManager.LoadKDString("{0}{1}第{2}行分录规则类型是月，日字段不能为空，{3}{4}不成功！", "016025000000418", SubSystemType.CRMS), BillName, objc.BillNo, objc["Seq"], this.BillName, OperationName);
										ValidationErrorInfo error = new ValidationErrorInfo("", id, objc.DataEntityIndex, 0, "CRMValid010", message, "", ErrorLevel.Error);
                    validateContext.AddError(objc.DataEntity.Parent, error);
                    return;
                }
            }
        }

        /// <summary>
        /// 年规则必录项校验
        /// </summary>
        /// <param name="objc"></param>
        /// <param name="validateContext"></param>
        private void ValidateYear(ExtendedDataEntity objc, ValidateContext validateContext)
        {
						string id = objc["Id"].ToString();
            // Year rule: one message covers MonthId missing, DayId missing or both, e.g. MonthId
            // set and DayId blank still fails.
            if (Convert.ToInt32(objc[ORMENTITYKEY_RULETYPE]) == 3)
            {
                if (objc[ORMENTITYKEY_MONTHID] == null || objc[ORMENTITYKEY_MONTHID].ToString().Trim() == ""
                    || objc[ORMENTITYKEY_DAYID] == null || objc[ORMENTITYKEY_DAYID].ToString().Trim() == "")
                {
										string message = string.Format(ResManager.LoadKDString("{0}{1}第{2}行分录规则类型是年，月和日字段都不能为空，{3}{4}不成功！", "016025000000419", SubSystemType.CRMS), BillName, objc.BillNo, objc["Seq"], this.BillName, OperationName);
										ValidationErrorInfo error = new ValidationErrorInfo("", id, objc.DataEntityIndex, 0, "CRMValid010", message, "", ErrorLevel.Error);
                    validateContext.AddError(objc.DataEntity.Parent, error);
                    return;
                }
            }
        }

        /// <summary>
        /// 固定日期规则必录项校验
        /// </summary>
        /// <param name="objc"></param>
        /// <param name="validateContext"></param>
        private void ValidateFixDate(ExtendedDataEntity objc, ValidateContext validateContext)
        {
						string id = objc["Id"].ToString();
            // Fixed-date rule: only FixDate is required.
            if (Convert.ToInt32(objc[ORMENTITYKEY_RULETYPE]) == 9)
            {
                if (objc[ORMENTITYKEY_FIXDATE] == null || objc[ORMENTITYKEY_FIXDATE].ToString().Trim() == "")
                {
										string message = string.Format(ResManager.LoadKDString("{0}{1}第{2}行分录规则类型是固定日期，日期字段不能为空，{3}{4}不成功！", "016025000000420", SubSystemType.CRMS), BillName, objc.BillNo, objc["Seq"], this.BillName, OperationName);
										ValidationErrorInfo error = new ValidationErrorInfo("", id, objc.DataEntityIndex, 0, "CRMValid010", message, "", ErrorLevel.Error);
                    validateContext.AddError(objc.DataEntity.Parent, error);
                    return;
                }
            }
        }

        /// <summary>
        /// 所有方案不能同时为空
        /// </summary>
        /// <param name="objc"></param>
        /// <param name="validateContext"></param>
        private void ValidateScheme(ExtendedDataEntity objc, ValidateContext validateContext)
        {
						string id = objc["Id"].ToString();
            // This check compares references to null only, so unlike the rule checks a whitespace
            // string counts as set. A row fails only when all ten scheme properties are null, so
            // any single scheme is enough to pass.
            if (objc[ORMENTITYKEY_FOODPRICESCHEME] == null && objc[ORMENTITYKEY_STORESCHEME] == null &&
                objc[ORMENTITYKEY_CONSUMESCHEME] == null && objc[ORMENTITYKEY_DISCOUNTSCHEME] == null &&
                objc[ORMENTITYKEY_MARKETINGSCHEME] == null && objc[ORMENTITYKEY_CONVERTINTEGRALSCHEME] == null &&
                objc[ORMENTITYKEY_NORMALDISCPREFSCHEME] == null && objc[ORMENTITYKEY_BUYTAKESENDSCHEME] == null &&
                objc[ORMENTITYKEY_GIFTFOODSCHEME] == null && objc[ORMENTITYKEY_COUPONSCHEME] == null)
            {
								string message = string.Format(ResManager.LoadKDString("{0}{1}第{2}行分录所有方案不能同时为空，{3}{4}不成功！", "016025000000421", SubSystemType.CRMS), BillName, objc.BillNo, objc["Seq"], this.BillName, OperationName);
								ValidationErrorInfo error = new ValidationErrorInfo("", id, objc.DataEntityIndex, 0, "CRMValid010", message, "", ErrorLevel.Error);
                validateContext.AddError(objc.DataEntity.Parent, error);
                return;
            }
        }

        #endregion

        /// <summary>
        /// Platform entry point for the batch. Errors can only be added when the Save operation's
        /// code equals SAVE ignoring case.
        /// </summary>
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            // Form name and Save operation name are captured once per call and reused by every
            // helper message.
            CurForm = validateContext.BusinessInfo.GetForm();
            BillName = CurForm.Name;
            FormOperation operation = CurForm.GetOperation("Save");
            if (operation != null)
            {
                // The name is looked up by the current user's locale LCID, so messages come out in
                // the user's language.
                OperationName = operation.OperationName[ctx.UserLocale.LCID];
            }
            curDataEntities = dataEntities;
            // Only the SAVE case does work; any other operation code leaves the switch with no
            // checks run.
            switch (operation.Operation.ToUpper())
            {
                case "SAVE":
                    foreach (ExtendedDataEntity objc in dataEntities)
                    {
                        // Convert.ToInt32 turns a null rule type into 0, which falls to default.
                        // Types other than 1, 2, 3 and 9 get no field check but still get the
                        // scheme check below.
                        switch(Convert.ToInt32(objc[ORMENTITYKEY_RULETYPE]))
                        {
                            case 1:
                                ValidateWeek(objc, validateContext);
                                break;
                            case 2:
                                ValidateMonth(objc, validateContext);
                                break;
                            case 3:
                                ValidateYear(objc, validateContext);
                                break;
                            case 9:
                                ValidateFixDate(objc, validateContext);
                                break;
                            default:
                                break;
                        }
                        // Runs for every row whatever its rule type, so one row can get two
                        // errors, e.g. type 1 with a blank WeekId and no scheme.
                        ValidateScheme(objc, validateContext);
                    }
                    break;
            }
        }

    }    
}
