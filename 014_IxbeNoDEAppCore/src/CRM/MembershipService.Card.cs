/*
 * Serves member-card requests for the contact point: reading a card's journal and its details with
 * discount, changing points, checking a card before POS use, recharging through Charge, and
 * gathering coupon numbers. Each request method reads its parameters from PostData through
 * HandleToken. Bad input is signalled by throwing CustomerException with a MessageHelper code
 * rather than by returning a failed response. Card balances and points are changed directly in
 * T_CRM_GUESTCARD with SQL.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.CRM;
using Newtonsoft.Json.Linq;

namespace IxbeNo.DE.App.Core.CRM
{
    public partial class MembershipService : IMembershipService
    {
        /// <summary>
        /// 会员卡流水：FGuestCardId 卡的储值/消费流水，可按营业日 FBeginDate～FEndDate 过滤，新的在前
        /// </summary>
        private ResponseInfo GetCardJournal(Context ctx, ContactInfo contactInfo)
        {
            // Both dates stay at MinValue when they are not supplied, which later means no bound
            // on that side.
            long guestCardId = 0;
            DateTime begin = DateTime.MinValue, end = DateTime.MinValue;
            contactInfo.PostData.HandleToken(filter =>
            {
                guestCardId = filter.GetValue<long>("FGuestCardId");
                begin = filter.GetValue<DateTime>("FBeginDate");
                end = filter.GetValue<DateTime>("FEndDate");
            });
            // A missing or non-positive card id is rejected before any query runs.
            if (guestCardId <= 0)
            {
                throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS, "");
            }
            var sqlParams = new List<SqlParam> { new SqlParam("@FGuestCardId", KDDbType.Int64, guestCardId) };
            string sql = @"select FID, FBILLNO, FORGID, FDATE, FDIRECTIONID, FPOSFLOWID, FSTOREAMOUNT, FPRESENTAMOUNT, FCONSUMEAMOUNT,
                FCURRENTBALANCE, FPRINCIPALBALANCE, FPRESENTBALANCE, FPOINTDECIMAL, FDEDUCTIONDECIMAL, FUSABLETOTALSCORE
                from T_CRM_CARDJOURNALACCOUNT where FGUESTCARDID = @FGuestCardId";
            // Only the date part is used. The end bound is exclusive at the following midnight, so
            // the whole FEndDate day is included: an end on the 10th filters FDATE below the 11th
            // at 00:00.
            if (begin != DateTime.MinValue)
            {
                sql += " and FDATE >= @FBeginDate";
                sqlParams.Add(new SqlParam("@FBeginDate", KDDbType.DateTime, begin.Date));
            }
            if (end != DateTime.MinValue)
            {
                sql += " and FDATE < @FEndDate";
                sqlParams.Add(new SqlParam("@FEndDate", KDDbType.DateTime, end.Date.AddDays(1)));
            }
            // FID breaks ties between entries with the same FDATE, so the newest-first order is
            // stable.
            DynamicObjectCollection rows = DBUtils.ExecuteDynamicObject(ctx, sql + " order by FDATE desc, FID desc", null, null, CommandType.Text, sqlParams.ToArray());
            // An empty result sets Result to false but still returns the empty collection.
            return new ResponseInfo { Result = rows.Count > 0, ReturnValue = rows };
        }

        /// <summary>
        /// 会员卡及其折扣：按 FCardIdType 找卡（CardCommon.GetFilterField），卡须可用，折扣取卡的客户级别、卡类别在营业日 FShopDay 的方案
        /// </summary>
        public ResponseInfo GetCardAndDiscInfo(Context ctx, ContactInfo contactInfo)
        {
            var res = new ResponseInfo { Result = false, ReturnValue = string.Empty };
            contactInfo.PostData.HandleToken(filter =>
            {
                int orgId = filter.GetValue<int>("FOrgId");
                DateTime shopDay = filter.GetValue<DateTime>("FShopDay");
                // Without a positive FOrgId the filter stays empty, so a missing org is reported
                // the same way as an unrecognised FCardIdType.
                string where = orgId > 0 ? CardCommon.GetFilterField(ctx, filter, "a") : string.Empty;
                if (string.IsNullOrEmpty(where))
                {
                    throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS, "");
                }
                DynamicObjectCollection cards = CardCommon.GetCardInfo(ctx, where, orgId, shopDay);
                if (cards.Count == 0)
                {
                    throw new CustomerException(MessageHelper.ERROR_MEMBERNOTFOUND, "");
                }
                // Only the first matching card is used. VerifyCardStatus throws for an unusable
                // card before any discount lookup.
                DynamicObject card = cards[0];
                CardCommon.VerifyCardStatus(card);
                CardDiscEntity disc = CardCommon.GetCardDisc(ctx, Convert.ToString(card["FGuestLevel"]), Convert.ToString(card["FGuestCardType"]), orgId,
                    shopDay, filter, Convert.ToInt64(card["FGuestCardId"]));
                var ret = new JSONObject();
                ret.Add("FCardInfo", card);
                ret.Add("FDiscInfo", disc);
                res.Result = true;
                res.ReturnValue = ret;
            });
            return res;
        }

        /// <summary>
        /// 积分调整：卡（FGuestCardId）的可用积分与积分余额加 FPoint（负数为扣减），累计积分只加增加的；
        /// 扣减后可用积分不能小于0。返回调整后的可用积分
        /// </summary>
        public ResponseInfo GuestCardPointChange(Context ctx, ContactInfo contactInfo)
        {
            long guestCardId = 0;
            decimal point = 0;
            contactInfo.PostData.HandleToken(filter =>
            {
                guestCardId = filter.GetValue<long>("FGuestCardId");
                point = filter.GetValue<decimal>("FPoint");
            });
            // A zero change is rejected together with a bad id.
            if (guestCardId <= 0 || point == 0)
            {
                throw new CustomerException(MessageHelper.ERROR_SCOREPARA, "");
            }
            // The where clause makes the deduction conditional within the same statement. With 20
            // usable points, FPoint -30 matches no row and changed is 0, while -20 leaves 0.
            // FAddPoint is max(FPoint, 0), so +50 adds 50 to the accumulated total and -30 adds
            // nothing.
            const string update = @"update T_CRM_GUESTCARD set FUSABLETOTALSCORE = FUSABLETOTALSCORE + @FPoint, FTOTALSCORE = FTOTALSCORE + @FPoint,
                FACCUMULATIVETOTALSCORE = FACCUMULATIVETOTALSCORE + @FAddPoint where FID = @FID and FUSABLETOTALSCORE + @FPoint >= 0";
            int changed = DBUtils.Execute(ctx, update, new List<SqlParam>
            {
                new SqlParam("@FPoint", KDDbType.Decimal, point),
                new SqlParam("@FAddPoint", KDDbType.Decimal, Math.Max(point, 0)),
                new SqlParam("@FID", KDDbType.Int64, guestCardId)
            });
            // The scalar defaults to -1 when no row exists, and any negative value is reported as
            // a missing card. This check comes first so that an unknown id is not reported as too
            // few points.
            decimal usable = DBUtils.ExecuteScalar<decimal>(ctx, "select FUSABLETOTALSCORE from T_CRM_GUESTCARD where FID = @FID", -1,
                new SqlParam("@FID", KDDbType.Int64, guestCardId));
            if (usable < 0)
            {
                throw new CustomerException(MessageHelper.ERROR_MEMBERNOTFOUND, "");
            }
            // The card exists but the update matched nothing, meaning the deduction would have
            // taken usable points below zero.
            if (changed == 0)
            {
                throw new CustomerException(MessageHelper.ERROR_SCORECONSUME, "");
            }
            return new ResponseInfo { Result = true, ReturnValue = usable };
        }

        /// <summary>
        /// POS 用卡前查卡状态：卡号（FGuestCardNo）不存在时返回"1"；卡须已审核、未禁用、未挂失、未冻结
        /// </summary>
        private ResponseInfo VerifyPOSCardStatus(Context ctx, ContactInfo contactInfo)
        {
            string guestCardNo = string.Empty;
            // A missing FGuestCardNo becomes an empty string, which is still queried.
            contactInfo.PostData.HandleToken(filter => guestCardNo = filter.GetValue<string>("FGuestCardNo") ?? string.Empty);
            const string sql = @"select FID as FGuestCardId, FNUMBER as FGuestCardNo, FDOCUMENTSTATUS, FFORBIDSTATUS, FRPTLOSTSTATUS, FFREEZESTATUS
                from T_CRM_GUESTCARD where FNUMBER = @FGuestCardNo";
            DynamicObjectCollection cards = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text,
                new SqlParam("@FGuestCardNo", KDDbType.String, guestCardNo));
            if (cards.Count == 0)
            {
                // An unknown card number is not an error here: Result is true and ReturnValue is
                // the string "1" instead of a row, so callers must tell the two apart.
                return new ResponseInfo { Result = true, ReturnValue = "1" };
            }
            // Throws for a card that fails the status checks; otherwise the row with its id,
            // number and status fields is returned.
            CardCommon.VerifyCardStatus(cards[0]);
            return new ResponseInfo { Result = true, ReturnValue = cards[0] };
        }

        /// <summary>
        /// POS 临时储值：按储值请求（rechargeJson，空时用原请求）给卡储值（Charge），返回储值结果
        /// </summary>
        private void ChargeCard(Context ctx, ContactInfo contactInfo, out List<ChargeCardResultInfo> resultInfoList, string rechargeJson)
        {
            // The new ContactInfo keeps the caller's action and token but may carry a different
            // body. This way Charge sees the recharge request instead of the original post data.
            var recharge = new ContactInfo
            {
                ActionName = contactInfo.ActionName,
                UserToken = contactInfo.UserToken,
                PostData = string.IsNullOrEmpty(rechargeJson) ? contactInfo.PostData : JToken.Parse(rechargeJson)
            };
            ResponseInfo charged = Charge(ctx, recharge);
            resultInfoList = new List<ChargeCardResultInfo>();
            // A failed charge leaves resultInfoList empty rather than throwing. On success, the
            // value returned by Charge is kept as FJournal.
            if (charged.Result)
            {
                resultInfoList.Add(new ChargeCardResultInfo { FJournal = charged.ReturnValue });
            }
        }

        /// <summary>
        /// 本次储值/消费生成的券号并入 couponNumList：入账结果的券号，及活动赠券的券号
        /// </summary>
        private void ChargeCreateCurrentCoupon(Context ctx, List<string> couponNumbers, ref List<string> couponNumList, List<CouponMessage> activityRewards, QuestionnaireMessage questionnaire)
        {
            // Null inputs count as empty lists. Numbers from the journal results come before the
            // numbers of the activity rewards.
            IEnumerable<string> created = (couponNumbers ?? new List<string>())
                .Concat((activityRewards ?? new List<CouponMessage>()).Select(c => c.CouponNumber));
            // Empty numbers and numbers already in couponNumList are skipped, so repeated calls
            // add no duplicates. couponNumList must not be null.
            foreach (string number in created.Where(n => !string.IsNullOrEmpty(n)))
            {
                if (!couponNumList.Contains(number)) couponNumList.Add(number);
            }
        }
    }
}
