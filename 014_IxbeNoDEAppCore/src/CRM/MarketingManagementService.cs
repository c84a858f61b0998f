/*
 * Answers marketing queries by sending the second segment of the action name to a handler. Each
 * handler reads its filter fields from the posted JSON. One lists charge preferences for an
 * organisation and day with a dialect SQL query. The other fetches card deduct-rate settings
 * through a helper. Process turns any exception into a ResponseInfo with Result false and a built
 * message, and logs it.
 */
using Kingdee.BOS;
using IxbeNo.DE.Contracts.CRM;
using System;
using System.Linq;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Orm.Metadata;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.DE.Contracts;
using Newtonsoft.Json.Linq;
using IxbeNo.DE.CRM.Contracts;
using Kingdee.BOS.App.Data;
using System.Data;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core;
using IxbeNo.DE.CRM.ServiceHelper;
using IxbeNo.DE.CRM.App.Core;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.BusinessFlow;
using IxbeNo.DE.Common;
using Kingdee.BOS.Log;

namespace IxbeNo.DE.App.Core.CRM
{
    public class MarketingManagementService : IMarketingManagementService
    {
        public ResponseInfo Process(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfo response = new ResponseInfo() { Result = false };

            try
            {
                // Example: an action name of "CRM/GetChargePref" gives "GetChargePref", which
                // lower-cases to the first case. A name with no slash makes ElementAt(1) throw,
                // and the general catch below handles it.
                string method = contactInfo.ActionName.Split('/').ElementAt(1);
                switch (method.ToLower())
                {
                    //获取优惠活动
                    case "getchargepref":
                        response = GetChargePerference(ctx, contactInfo);
                        break;
					case "getdeductrate":
						response = GetCardDeductRateSetting(ctx, contactInfo);
						break;
					// An unknown method name leaves Result false and returns the message built
					// from code 303.
					default:
                        response.ReturnValue = MessageHelper.BuildMessage(303);
						break;
                }
            }
            catch (CustomerException ce)
            {
                // Handlers raise business errors as CustomerException with a code, such as the
                // invalid-params code from GetCardDeductRateSetting, and that code becomes the
                // returned message.
                response.Result = false;
                response.ReturnValue = MessageHelper.BuildMessage(ce.errorCode);

                Logger.Error("CY_MarketingManagementService", "Process:" + MessageHelper.BuildMessage(ce.errorCode), ce);
            }
            catch (Exception e)
            {
                response.Result = false;
                response.ReturnValue = MessageHelper.BuildExceptionMessage(e.Message);

                Logger.Error("CY_MarketingManagementService", "Process", e);
            }

            return response;
        }

        /// <summary>
        /// Result is true only when at least one preference row matches. It is false when nothing
        /// matches, even though the query succeeded.
        /// </summary>
        private ResponseInfo GetChargePerference(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfo result = new ResponseInfo() { Result = false, ReturnValue = string.Empty };
            string guestCardNo = string.Empty;
            DateTime date = DateTime.MinValue;
            int orgId = -1;
            contactInfo.PostData.HandleToken(delegate (JToken filter)
            {
                guestCardNo = filter.GetValue<string>("FGuestCardNo");
                date = filter.GetValue<DateTime>("FDate");
                orgId = filter.GetValue<int>("FOrgId");
            });

            // The sentinel defaults (-1 and DateTime.MinValue) make a missing or non-positive org
            // id, or an unset date, return message 302 without querying. The card number stays
            // optional.
            if (orgId <= 0 || DateTime.MinValue == date)
            {
				return new ResponseInfo() { Result = false, ReturnValue = MessageHelper.BuildMessage(302) };
			}

            // Rows are scheme details whose calendar entry for the organisation falls on the
            // requested day, filtered by document status, forbid status and the enabled flag. The
            // left joins keep detail rows that have no coupon, no card-kind name or no food name
            // in locale 2052.
            string sql = @"/*dialect*/
			SELECT
				ad.FDATAVALUE as FCardKindName,
				R.FCardKind, R.FPrefKind, R.FLowerAmt, R.FUpperAmt, R.FPrefStyle, R.FRate, R.FAmount,R.FReturnNum
				, R.FCouponId, R.FCouponQty
				, CB.FNAME FCouponName, CB.FCouponMedium, CB.FCouponKind, CB.FCouponType, CB.FDenomination, CB.FDiscRate, CB.FCouponFoodId
				, fl.FNAME FCouponFoodName
				FROM T_CRM_RechPrefSchemeDetail R 
				INNER JOIN T_CRM_RECHPREFSCHEME RH ON RH.FID = R.FID 
				INNER JOIN T_CRM_SCHEMECALENDARENTRY SE ON SE.FSTORESCHEME = R.FID
				LEFT JOIN T_BAS_ASSISTANTDATAENTRY_L ad on ad.FENTRYID=R.FCARDKIND AND ad.FLOCALEID=2052  
				LEFT JOIN T_CRM_CouponBatchCreate CB on CB.FID = R.FCouponId
				LEFT JOIN POS_FOODDEF_L fl on fl.FOODID = CB.FCOUPONFOODID and FL.FLOCALEID=2052
				WHERE RH.FUSEORGID = {0} AND RH.FFORBIDSTATUS = 'A'  And SE.FISENABLE='1' AND RH.FDOCUMENTSTATUS = 'C' 
				--AND SE.FDATE  = CONVERT(datetime, '{1}', 101)
				AND SE.FDATE  = CONVERT(date, CONVERT(datetime, '{1}', 101), 101)
				 AND EXISTS (SELECT 1 FROM T_CRM_SCHEMECALENDAR O 
					WHERE O.FDOCUMENTSTATUS='C' AND O.FFORBIDSTATUS='A' AND O.FUSEORGID={0}  AND O.FID=SE.FID)
				";

            // The date is formatted as MM/dd/yyyy with the invariant culture and then parsed by SQL
            // with style 101, so the two formats must agree.
            sql = string.Format(sql, orgId, date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture));

            if (!string.IsNullOrEmpty(guestCardNo))
            {
                // The clause is appended after the last EXISTS, so it ANDs onto the WHERE. It
                // narrows rows to the card type of the card whose number matches, with quotes
                // doubled.
                sql = sql + string.Format(@" AND R.FCARDKIND in (
								select FCARDTYPEID from T_CRM_GUESTCARD where FNUMBER ='{0}')", guestCardNo.Replace("'", "''"));
            }

            DynamicObjectCollection prefs = DBUtils.ExecuteDynamicObject(ctx, sql);

            result.Result = prefs.Count > 0;
            // The row collection is returned even when empty, so callers receive a collection
            // rather than the empty-string default.
            result.ReturnValue = prefs;
            return result;
        }

		/// <summary>
		/// A missing org id is thrown as CustomerException here rather than returned, and Process
		/// turns it into the matching message.
		/// </summary>
		private ResponseInfo GetCardDeductRateSetting(Context ctx, ContactInfo contactInfo)
		{
			ResponseInfo result = new ResponseInfo() { Result = false, ReturnValue = string.Empty };
			int orgId = 0;
			contactInfo.PostData.HandleToken(delegate (JToken filter)
			{
				orgId = filter.GetValue<int>("FOrgId");
			});

			if (orgId <= 0)
			{
				throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS);
			}

			CardBalanceDeduct deduct = CardCommon.GetDeductRateSettings(ctx, orgId);

			// Result is set to true whatever the helper returns; no check on the settings is made
			// here.
			result.Result = true;
			result.ReturnValue = deduct;

			return result;
		}
	}
}
