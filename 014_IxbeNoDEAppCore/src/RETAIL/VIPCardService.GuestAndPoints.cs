/*
 * Updates a member's profile and reads card point, balance and journal data from the VIP tables.
 * UpdateGuest validates the posted fields and splits them into two parameterised updates: one for
 * the member table and one for its localized table. It runs both in one transaction, then re-reads
 * the member row. GetCashAmountls loads the card and feeds its usable score, level and card type
 * to GetCashAmount. The other methods each run a single query keyed by card number, card id or POS
 * flow id, and return zero, empty strings or the raw rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;  
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using IxbeNo.DE.Contracts;
using Kingdee.BOS.Log;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.App;
using Kingdee.BOS.Util;
using IxbeNo.Core.SCM;
using System.Transactions;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using IxbeNo.DE.App.Core.CRM;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.DE.Core.CRM;
using IxbeNo.DE.Core;


namespace IxbeNo.DE.App.Core.RETAIL
{
    /// <summary>
    ///  会员服务
    /// </summary>
    internal static partial class VIPCardService
    {
        /// <summary>
        ///  客户资料同步
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        internal static ResponseInfo UpdateGuest(Context ctx, ContactInfo contactInfo)
        {

            // Starts as a failure with an empty value; the callback below replaces both fields on
            // the paths that complete.
            ResponseInfo res = new ResponseInfo()
            {
                Result = false,
                ReturnValue = string.Empty
            };
            // The lambda reports only through the captured res, so its early returns just end the
            // callback and UpdateGuest always returns res.
            contactInfo.PostData.HandleToken(filter =>
            {
                int guestId = filter.GetValue<int>("FGuestId");
                string name = filter.GetValue<string>("FName");
                string phone = filter.GetValue<string>("FMobile");
                string birthday = filter.GetValue<string>("FBirthday");
                string description = filter.GetValue<string>("FDescription");

                // Gender does not count as an update here: a request carrying only FGenderId or
                // FGender is rejected unless name, phone, birthday or description is also present.
                if (guestId <= 0 || (string.IsNullOrEmpty(name) && string.IsNullOrEmpty(phone) && string.IsNullOrEmpty(birthday) && string.IsNullOrEmpty(description)))
                {
                    throw new Exception("参数错误");
                }

                // ExecuteScalar yields 0 when no row matches, which is what the existence check
                // below relies on.
                int cnt = DBUtils.ExecuteScalar<int>(ctx, string.Format(@"/*dialect*/ select 1 from CMK_T_VIP_Member where FVIPID ={0};", guestId));

                if (cnt <= 0)
                {
                    throw new CustomerException(MessageHelper.ERROR_GUESTNOTFOUND, "");
                }
                // stsl collects the statements run as one batch; usejzl and pzjzl hold the SET
                // clauses and parameters for the member table only.
                List<SqlObject> stsl = new List<SqlObject>();
                List<String> usejzl = new List<string>();
                List<SqlParam> pzjzl = new List<SqlParam>();
                if (!string.IsNullOrEmpty(phone))
                {
                    if (!CardCommon.IsValidPhoneFormat(phone))
                    {
                        throw new Exception("手机号码格式不正确！");
                    }
                    usejzl.Add(" FMOBILE=@FMOBILE ");
                    // The mobile number is validated in plain form but written through
                    // CRMPhoneEncrypt.Encrypt.
                    pzjzl.Add(new SqlParam("@FMOBILE", KDDbType.String, CRMPhoneEncrypt.Encrypt(phone, true)));

                }
                // When both keys are sent, FGender is applied second and wins. FGenderId 1 means
                // male and any other value female, while FGender 0 means male and any other value
                // female.
                if (filter["FGenderId"] != null || filter["FGender"] != null)
                {
                    var guestSex = GuestGender.MALE;

                    if (filter["FGenderId"] != null)
                    {
                        guestSex = (GuestGender)(1 == filter.GetValue<int>("FGenderId") ? GuestGender.MALE : GuestGender.FEMALE);
                    }
                    if (filter["FGender"] != null)
                    {
                        guestSex = (GuestGender)(0 == filter.GetValue<int>("FGender") ? GuestGender.MALE : GuestGender.FEMALE);
                    }

                    var genderId = CardCommon.GetGenderId(guestSex);
                    usejzl.Add(" FSEX=@FGENDERID ");
                    pzjzl.Add(new SqlParam("@FGENDERID", KDDbType.String, genderId));
                }
                DateTime dateTime;
                // A birthday that fails to parse is skipped silently rather than rejected, so a
                // request with only an invalid birthday passes validation but queues no
                // member-table update.
                if (!string.IsNullOrEmpty(birthday) && DateTime.TryParse(birthday, out dateTime))
                {
                    usejzl.Add(" FBIRTHDAY=@FBIRTHDAY ");
                    pzjzl.Add(new SqlParam("@FBIRTHDAY", KDDbType.DateTime, dateTime));
                }

                if (usejzl.Count > 0)
                {
                    var updateString = string.Join(",", usejzl);
                    // guestId is an int already checked to be above zero, so it is formatted into
                    // the WHERE clause directly while the values go in as parameters.
                    string sql = string.Format(@"update CMK_T_VIP_Member set {0} where FVIPID={1}", updateString, guestId);
                    stsl.Add(new SqlObject(sql, pzjzl));
                }

                // Name and description belong to the localized member table, so they get their own
                // clause and parameter lists.
                List<string> updateList = new List<string>();
                List<SqlParam> sqlParams = new List<SqlParam>();

                if (!string.IsNullOrEmpty(name))
                {
                    updateList.Add(" FNAME=@FNAME ");
                    sqlParams.Add(new SqlParam("@FNAME", KDDbType.String, name));

                }
                if (!string.IsNullOrEmpty(description))
                {
                    updateList.Add(" FDESCRIPTION=@FDescription ");
                    sqlParams.Add(new SqlParam("@FDescription", KDDbType.String, description));

                }
                if (updateList.Count > 0)
                {
                    var upStr = string.Join(",", updateList);
                    // The placeholders are swapped relative to the text: {1} takes the SET list
                    // and {0} takes guestId.
                    string sql = string.Format(@"update CMK_T_VIP_Member_L set {1} where FVIPID={0}", guestId, upStr);
                    stsl.Add(new SqlObject(sql, sqlParams));
                }
                int result = 0;
                // The batch and the re-read share one transaction, so the returned row reflects
                // the updates, and nothing commits if either step throws before Complete.
                using (KDTransactionScope trans = new KDTransactionScope(TransactionScopeOption.Required))
                {
                    result = DBUtils.ExecuteBatch(ctx, stsl);
                    // Appends a WHERE on FVIPID to the class field gxselectSql to fetch the
                    // updated member.
                    DynamicObjectCollection members = DBUtils.ExecuteDynamicObject(ctx, gxselectSql + string.Format(@" where t.FVIPID={0};", guestId));
                    res.ReturnValue = members;
                    trans.Complete();
                }


                // result is the batch's return value. When it is not above zero, the member rows
                // read above are replaced by an error message.
                if (result > 0)
                {
                    res.Result = true;
                    return;
                }
                else
                {
                    res.Result = false;
                    res.ReturnValue = "更新失败，请检查参数是否正确。";
                    return;
                }
            });

            return res;
        }


        /// <summary>
        /// 获取可抵现积分数量
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="guestCardNo"></param>
        /// <param name="orgId"></param>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        internal static object GetCashAmountls(Context ctx, string guestCardNo, long orgId, DateTime dateTime)
        {
            // Only the first row returned by GetCardInfo is used.
            var cardInfo = GetCardInfo(ctx, guestCardNo, orgId, dateTime);
            var card = cardInfo.Count > 0 ? cardInfo[0] : null;
            if (card != null)
            {
                var jsonObject = new JSONObject();
                jsonObject.Put("CardInfo", card);
                //获取可抵扣金额


                if (card["FGuestLevel"] != null && card["FGuestCardType"] != null)
                {
                    var guestLevelID = card["FGuestLevel"].ToString();
                    var cardTypeID = card["FGuestCardType"].ToString();
                    // Reads the usable score from the same first row and converts it with
                    // Convert.ToInt32, which fails on values outside the int range.
                    var Integralls = Convert.ToInt32(cardInfo[0]["FUsableTotalScore"]);

                    DynamicObjectCollection cashAmount = GetCashAmount(ctx, orgId, Integralls, guestLevelID, cardTypeID, dateTime);

                    // An empty conversion result returns the card with a null CashAmount.
                    if (cashAmount.Count > 0)
                    {
                        jsonObject.Put("CashAmount", cashAmount[0]);
                    }
                    else
                    {
                        jsonObject.Put("CashAmount", null);
                    }

                }
                else
                {
                    throw new Exception(string.Format("{0}{1}", "客户级别或会员卡类别错误：", guestCardNo));
                }
                // The returned object carries CardInfo and CashAmount, where CashAmount is the
                // first conversion row or null.
                return jsonObject.Warp();
            }
            else
            {
                throw new Exception(string.Format("{0}{1}", "找不到会员卡", guestCardNo));
            }
        }

        /// <summary>
        /// The query computes the cash value as score times FINTEGRAL divided by FAMOUNT. For
        /// example, 500 points with FINTEGRAL 1 and FAMOUNT 100 gives 5. It returns one row per row
        /// of CMK_T_VIP_IntegralDedAmt with no WHERE clause, and GetCashAmountls takes the first.
        /// </summary>
        internal static DynamicObjectCollection GetCashAmount(Context ctx, long orgId, int IntegralQty, string guestLevelID, string cardTypeID, DateTime datetime)
        {

            string sql = $@"/*dialect*/select (@IntegralQty * FINTEGRAL) / FAMOUNT as fcashamount,FAMOUNT as FConvertAmount,FINTEGRAL as FCashConvertIntegral from CMK_T_VIP_IntegralDedAmt";

            List<Kingdee.BOS.SqlParam> lstParams = new List<Kingdee.BOS.SqlParam>();
            lstParams.Add(new Kingdee.BOS.SqlParam("@FOrgId", System.Data.DbType.Int64, orgId));
            lstParams.Add(new Kingdee.BOS.SqlParam("@IntegralQty", System.Data.DbType.Int32, IntegralQty));
            lstParams.Add(new Kingdee.BOS.SqlParam("@guestLevelID", System.Data.DbType.String, guestLevelID));
            lstParams.Add(new Kingdee.BOS.SqlParam("@cardTypeID", System.Data.DbType.String, cardTypeID));
            lstParams.Add(new Kingdee.BOS.SqlParam("@date", System.Data.DbType.DateTime, datetime));

            return DBUtils.ExecuteDynamicObject(ctx, string.Format(sql, ctx.UserLocale.LCID), null, null, System.Data.CommandType.Text, lstParams.ToArray());
        }

        /// <summary>
        /// 获取会员卡对应的分店倍率
        /// 
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="CardNumber"></param>
        /// <param name="orgId"></param>
        /// <param name="BranchNumber"></param>
        /// <returns></returns>
        internal static long GetPointRate(Context ctx, string CardNumber, long orgId, out string BranchNumber)
        {
            // Both outputs default to 0 and an empty string, and they stay that way when no branch
            // row matches the card and organisation.
            long PointRate = 0;
            BranchNumber = "";
            DynamicObjectCollection branchRows = DBUtils.ExecuteDynamicObject(ctx, string.Format(@"/*dialect*/select t2.FCYFDISCOUNTRATE as FDiscountRate,t3.FNUMBER as FNumber 
                    from CMK_T_VIP_CardLevel t1
                    inner join ora_t_Cust_FCatering t2 on t1.FCardLevelID = t2.FCardLevelID
                    inner join CMK_LS_Branch t3 on t2.FCANYISTORE = t3.FID
                    inner join CMK_LS_Branch_L t4 on t3.FID = t4.FID and t4.FLocaleID = 2052
                    inner join CMK_T_VIP_CardLevel_L t5 on t1.FCardLevelID = t5.FCardLevelID and t5.FLocaleID = 2052
                    inner join CMK_T_VIP_CARD t6 on t6.FCARDLEVELID = t1.FCardLevelID 
                    where t6.FNUMBER = @CardNumber AND t2.FCANYIORGID = {0}", orgId), null, null, CommandType.Text,
                    new SqlParam("@CardNumber", KDDbType.String, CardNumber ?? string.Empty));
            if (branchRows != null && branchRows.Count > 0)
            {
                // When several branches match, only the first returned row is used. If the rate
                // comes back as a decimal, Convert.ToInt64 rounds to the nearest integer with ties
                // to even, so 2.5 becomes 2.
                PointRate = Convert.ToInt64(branchRows.First()["FDiscountRate"]);
                BranchNumber = Convert.ToString(branchRows.First()["FNumber"]);
            }


            return PointRate;
        }

        /// <summary>
        /// Returns the FVALUE of account 2 for the card, the same account GetConsumeJournalInfo
        /// reports as current and principal balance. It returns 0 when the card has no such row,
        /// and Convert.ToInt32 throws on values outside the int range.
        /// </summary>
        internal static long FCORED(Context ctx, string CardID)
        {
            int FVALUE = 0;
            DynamicObjectCollection accountRows = DBUtils.ExecuteDynamicObject(ctx, @"/*dialect*/ select FVALUE  from CMK_T_VIP_CARDACCTS  where FCardID = @FCardID AND FACCOUNTID = 2 ", null, null, CommandType.Text,
                new SqlParam("@FCardID", KDDbType.String, CardID));
            if (accountRows != null && accountRows.Count > 0)
            {
                FVALUE = Convert.ToInt32(accountRows.First()["FVALUE"]);
            }
            return FVALUE;
        }
        /// <summary>
        /// Returns the FVALUE of account 1 for the card, the account GetConsumeJournalInfo reports
        /// as the score fields. The same zero default and int conversion as FCORED apply.
        /// </summary>
        internal static long FCOREQ(Context ctx, string CardID)
        {
            int FVALUE = 0;
            DynamicObjectCollection accountRows = DBUtils.ExecuteDynamicObject(ctx, @"/*dialect*/select FVALUE  from CMK_T_VIP_CARDACCTS  where FCardID = @FCardID AND FACCOUNTID = 1  ", null, null, CommandType.Text,
                new SqlParam("@FCardID", KDDbType.String, CardID));
            if (accountRows != null && accountRows.Count > 0)
            {
                FVALUE = Convert.ToInt32(accountRows.First()["FVALUE"]);
            }
            return FVALUE;
        }

        /// <summary>
        /// 会员存库－－消费日志信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="posFlowID"></param>
        internal static DynamicObjectCollection GetConsumeJournalInfo(Context ctx, string posFlowID, long orgId)
        {

            // Builds one journal row per card action whose first 20 characters of FTRANSSERIAL
            // equal posFlowID, so a flow id longer than 20 characters matches nothing. The inner
            // joins drop any card lacking a member row or either account row. Account 2 fills the
            // balance columns, account 1 fills both the previous and the current score columns,
            // and the action's FOPERVALUE becomes FConsumeScore.
            string sql = string.Format($@"/*dialect*/select t1.FORGID as FOrgId,@FPOSFLOWID as FPOSFlowId,t.FCARDID as FGuestCardId,t.FNUMBER as FCardNumber,1 as FDirectionId ,0 as FReceiptId,
tf.FVALUE as FLastCurrentBalance,tf.FVALUE as FLastPrincipalBalance,0 as FLastPresentBalance,tg.FVALUE as FLastAccumulativeTotalScore,tg.FVALUE as FLastTotalScore,
 tg.FVALUE as FLastUsableTotalScore,0 as FPrincipalBalance, 0 as FPresentBalance,tg.FVALUE as FUsableTotalScore,t1.FOPERVALUE  as FConsumeScore,0 as FDeductionDecimal,t.FFORBIDSTATUS as FCardForbidStatus,
 t.FDOCUMENTSTATUS as FCardStatus, 1 as FThirdPartyType,t.FOPENID as FThirdPartyId
 from CMK_T_VIP_CARD t 
inner join CMK_VIP_T_CardAction t1 on t1.FCARDID = t.FCardID and LEFT(t1.FTRANSSERIAL, 20) =  @FPOSFLOWID
inner join CMK_T_VIP_Member t2 on t2.FVIPID = t.FVIPMEMBERID 
inner join (select tc.FCardID as FCardID,tv.FVALUE from CMK_T_VIP_CARD tc
inner join CMK_T_VIP_CARDACCTS tv on tv.FCardID = tc.FCardID  where tv.FACCOUNTID = 1)tg on tg.FCardID = t1.FCardID
inner join (select tc.FCardID as FCardID,tv.FVALUE,tv.FCAPITALVALUE,tv.FGRANTVALUE  from CMK_T_VIP_CARD tc
inner join CMK_T_VIP_CARDACCTS tv on tv.FCardID = tc.FCardID where tv.FACCOUNTID = 2)tf on tf.FCardID = t1.FCardID");

            List<SqlParam> lstParams = new List<SqlParam>();

            // The flow id is both the match key and the FPOSFlowId echoed back in each row.
            lstParams.Add(new Kingdee.BOS.SqlParam("@FPOSFLOWID", System.Data.DbType.String, posFlowID));
            lstParams.Add(new Kingdee.BOS.SqlParam("@FOrgId", System.Data.DbType.Int64, orgId));
            return DBUtils.ExecuteDynamicObject(ctx, string.Format(sql, ctx.UserLocale.LCID), null, null, System.Data.CommandType.Text, lstParams.ToArray());
        }
    }
}
