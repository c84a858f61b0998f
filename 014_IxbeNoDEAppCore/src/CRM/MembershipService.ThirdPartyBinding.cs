/*
 * Links electronic membership identities, each a pair of third-party type and third-party id, to
 * guest cards in T_CRM_GUESTCARD, and also changes a guest's mobile number. Each private method
 * reads its inputs from the posted data through HandleToken. It rejects missing or malformed
 * values with a parameter-error response before touching the database, then runs SQL directly
 * through DBUtils. Results come back as a ResponseInfo: Result marks success, and ReturnValue
 * carries either a message or the queried rows. The offline-card exchange first queues its unbind
 * and bind statements, then runs them together as one batch inside a transaction scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.CRM;
using IxbeNo.DE.Core.CRM;
using Newtonsoft.Json.Linq;

namespace IxbeNo.DE.App.Core.CRM
{
    /// <summary>
    /// 电子会员卡接口实现类
    /// </summary>
    public partial class MembershipService : IMembershipService
    {
        /// <summary>
        /// Writes the third-party type and id onto one guest card, then reads that card back
        /// through the shared card query so the caller receives the refreshed row.
        /// </summary>
        private ResponseInfo BindingThirdPartyAccount(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfo response = new ResponseInfo { Result = false, ReturnValue = string.Empty };
            string guestCardId = string.Empty;
            string thirdPartyType = string.Empty,
                    thirdPartyId = string.Empty;

            // The callback assigns the captured locals, so the values are only meaningful after
            // HandleToken returns; absent keys become empty strings rather than null.
            contactInfo.PostData.HandleToken(filter =>
            {
                guestCardId = filter.GetValue<string>("GUESTCARDID") ?? string.Empty;
                thirdPartyType = filter.GetValue<string>("THIRDPARTYTYPE") ?? string.Empty;
                thirdPartyId = filter.GetValue<string>("THIRDPARTYID") ?? string.Empty;
            });
            long guestCardFid;
            // The type must be exactly one character, and the card id must parse as a long, so
            // "12a" or an empty id fails here before any SQL runs.
            if (string.IsNullOrEmpty(guestCardId) || string.IsNullOrEmpty(thirdPartyId) || string.IsNullOrEmpty(thirdPartyType) || thirdPartyType.Length != 1
                || !long.TryParse(guestCardId, out guestCardFid))
            {
                return new ResponseInfo { Result = false, ReturnValue = "参数错误。" };
            }


            string sql = $@"/*dialect*/ update T_CRM_GUESTCARD set FTHIRDPARTYTYPE=@FTHIRDPARTYTYPE, FTHIRDPARTYID=@FTHIRDPARTYID where FID={guestCardId}";
            List<SqlParam> updateParams = new List<SqlParam>
            {
                new SqlParam("@FTHIRDPARTYTYPE", KDDbType.String, thirdPartyType),
                new SqlParam("@FTHIRDPARTYID", KDDbType.String, thirdPartyId)
            };
            // A zero row count means no card has that FID, which is reported as not found rather
            // than as a parameter error.
            if (DBUtils.Execute(ctx, sql, updateParams) > 0)
            {
                // The card's creating organization fills the {0} placeholder of the shared select
                // text; if the row cannot be read, 0 is used.
                long orgId = DBUtils.ExecuteScalar<long>(ctx, $@"/*dialect*/ select FCREATEORGID from T_CRM_GUESTCARD where FID={guestCardId}", 0);
                var cardIdFilter = string.Format(@" AND t.FID={0} ", guestCardId);
                var rst = DBUtils.ExecuteDynamicObject(ctx, string.Format(selectSql + lastSql, orgId) + cardIdFilter);
                // Success depends on the follow-up query returning the card, not only on the
                // update count, and the row collection itself becomes the return value.
                response.Result = rst.Count > 0;
                response.ReturnValue = rst;
            }
            else
            {
                response.Result = false;
                response.ReturnValue = $"未找到ID为{guestCardId}的记录。";
            }
            return response;
        }


        /// <summary>
        /// Replaces a guest's mobile number, storing it in encrypted form.
        /// </summary>
        private ResponseInfo ExchangeBind(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfo response = new ResponseInfo { Result = false, ReturnValue = string.Empty };
            string phone = string.Empty;
            int guestId = 0;

            contactInfo.PostData.HandleToken(filter =>
            {
                phone = filter.GetValue<string>("FMobile");
                guestId = filter.GetValue<int>("FGuestId");
            });
            // guestId must be positive and the phone must pass CardCommon's format check; a
            // missing FGuestId reads as 0 and is rejected.
            if(guestId <=0 || !CardCommon.IsValidPhoneFormat(phone))
            {
                return new ResponseInfo { Result = false, ReturnValue = "参数错误。" };
            }
            string sql = $@"/*dialect*/ update T_CRM_GUEST set FMOBILE='{CRMPhoneEncrypt.Encrypt(phone, true)}' where FID={guestId};";
            if (DBUtils.Execute(ctx, sql) > 0)
            {
                response.Result = true;
                response.ReturnValue = $"手机号更新成功。";
            }
            else
            {
                response.Result = false;
                response.ReturnValue = $"手机号更新失败。";
            }
            return response;
        }

        /// <summary>
        /// Binds, unbinds or swaps the offline guest card attached to one third-party identity,
        /// chosen by FOperatorType: 1 unbinds, 2 binds and 3 moves the binding from the old card to
        /// the new one.
        /// </summary>
        private ResponseInfo ExchangeBindOfflineCard(Context ctx, ContactInfo contactInfo)
        {

            ResponseInfo response = new ResponseInfo { Result = false, ReturnValue = string.Empty };
            string thirdPartyId = string.Empty, thirdPartyType = string.Empty, thirdPartyNo = string.Empty;
            int oldGuestCardId = 0, newGuestCardId = 0, operatorType = 0;
            contactInfo.PostData.HandleToken(filter =>
            {
                thirdPartyId = filter.GetValue<string>("FThirdPartyId");
                thirdPartyType = filter.GetValue<string>("FThirdPartyType");
                thirdPartyNo = filter.GetValue<string>("FThirdPartyNo");
                oldGuestCardId = filter.GetValue<int>("FOldGuestCardId");
                newGuestCardId = filter.GetValue<int>("FNewGuestCardId");
                operatorType = filter.GetValue<int>("FOperatorType");
            });
            // At least one of the two card ids must be positive at this point, and each case then
            // demands the specific ids it needs.
            if (string.IsNullOrEmpty(thirdPartyId) || string.IsNullOrEmpty(thirdPartyType) || operatorType<=0
                || (oldGuestCardId <= 0 && newGuestCardId <= 0))
            {
                return new ResponseInfo { Result = false, ReturnValue = "参数错误。" };
            }
            // Statements are only collected here and nothing is written until the batch at the
            // end, so a rejection in any case leaves the database unchanged.
            List<SqlObject> sqlParams = new List<SqlObject>();
            var sql = $@"/*dialect*/ select FID, FCREATEORGID, FGUESTID, FNUMBER, FCARDTYPEID, FTHIRDPARTYTYPE, FTHIRDPARTYID, FTHIRDPARTYNO
                        , FDOCUMENTSTATUS, FFORBIDSTATUS, FRPTLOSTSTATUS
                        from T_CRM_GUESTCARD where FTHIRDPARTYTYPE=@FTHIRDPARTYTYPE and FTHIRDPARTYID=@FTHIRDPARTYID";
            // Finds every card currently bound to this type and id pair. Cases 1 and 3 require a
            // match, and case 2 requires none.
            var boundCards = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, System.Data.CommandType.Text,
                new SqlParam("@FTHIRDPARTYTYPE", KDDbType.String, thirdPartyType),
                new SqlParam("@FTHIRDPARTYID", KDDbType.String, thirdPartyId));
            // An operatorType other than 1, 2 or 3 matches no case, so the batch runs with an
            // empty statement list.
            switch (operatorType)
            {
                case 1:
                    if (boundCards.Count <= 0)
                    {
                        return new ResponseInfo { Result = false, ReturnValue = $"找不到该电子会员卡记录。" };
                    }
                    DynamicObject unbindCard = new DynamicObject(boundCards.DynamicCollectionItemPropertyType);
                    // The old card must be one of the cards bound to this identity; a card bound
                    // to someone else is reported as not found.
                    unbindCard = boundCards.Where(r => Convert.ToInt32(r["FID"]) == oldGuestCardId).FirstOrDefault();
                    if (unbindCard != null && Convert.ToInt32(unbindCard["FID"]) > 0 && oldGuestCardId > 0)
                    {
                        // Unbinding resets the type to '0' and blanks the id and number, which is
                        // the state the case-2 and case-3 checks treat as free.
                        var unbindSql = $@"/*dialect*/ update T_CRM_GUESTCARD set FTHIRDPARTYTYPE='0', FTHIRDPARTYID='', 
                                        FTHIRDPARTYNO='' where FID=@FID";
                        sqlParams.Add(new SqlObject(unbindSql, new SqlParam("@FID", KDDbType.Int32, oldGuestCardId)));
                    }
                    else
                    {
                        return new ResponseInfo { Result = false, ReturnValue = $"未找到要解绑的实体卡。" };
                    }
                    break;
                case 2:
                    if (boundCards.Count > 0)
                    {
                        return new ResponseInfo { Result = false, ReturnValue = $"该电子会员已绑定线下会员卡，要重新绑定请先解绑。" };
                    }
                    if (newGuestCardId <= 0)
                    {
                        return new ResponseInfo { Result = false, ReturnValue = $"解绑必须传入待绑定的会员ID。" };
                    }

                    // The target card is free only when its stored FTHIRDPARTYID is blank after
                    // trimming; a missing row yields the empty default and also passes.
                    var bindCheckSql = $@"/*dialect*/ select FTHIRDPARTYID from T_CRM_GUESTCARD where FID ={newGuestCardId} ;";
                    var bindCardThirdPartyId = DBUtils.ExecuteScalar(ctx, bindCheckSql,string.Empty);
                    if (!string.IsNullOrEmpty(bindCardThirdPartyId.Trim()))
                    {
                        return new ResponseInfo { Result = false, ReturnValue = $"该线下会员卡已绑定电子会员，要重新绑定请先解绑。" };
                    }
                    // The stored type is always written as '1', whatever type string was used for
                    // the lookup.
                    var bindSql = $@"/*dialect*/ update T_CRM_GUESTCARD set FTHIRDPARTYTYPE='1', 
                                    FTHIRDPARTYID=@FTHIRDPARTYID, FTHIRDPARTYNO=@FTHIRDPARTYNO where FID=@FID";
                    sqlParams.Add(new SqlObject(bindSql, new List<SqlParam>() {
                                        new SqlParam("@FTHIRDPARTYID", KDDbType.String, thirdPartyId),
                                        new SqlParam("@FTHIRDPARTYNO", KDDbType.String, thirdPartyNo),
                                        new SqlParam("@FID", KDDbType.Int32, newGuestCardId) 
                                    }));
                    break;
                // Worked case: card 101 is bound to type "1", id "abc", and the request names old
                // 101 and new 202. Card 101 is found in boundCards and its unbind is queued. Card
                // 202 exists with a blank third-party id, so its bind is queued, and both
                // statements run in one batch.
                case 3:
                    if (newGuestCardId <= 0 || oldGuestCardId <= 0)
                    {
                        return new ResponseInfo { Result = false, ReturnValue = $"必须传入待解绑和待绑定的会员卡ID。" };
                    }
                    if (boundCards.Count <= 0)
                    {
                        return new ResponseInfo { Result = false, ReturnValue = $"找不到该电子会员卡记录。" };
                    }
                    DynamicObject rebindOldCard = new DynamicObject(boundCards.DynamicCollectionItemPropertyType);
                    rebindOldCard = boundCards.Where(r => Convert.ToInt32(r["FID"]) == oldGuestCardId).FirstOrDefault();
                    if (rebindOldCard != null && Convert.ToInt32(rebindOldCard["FID"]) > 0 && oldGuestCardId > 0)
                    {
                        var unbindSql = $@"/*dialect*/ update T_CRM_GUESTCARD set FTHIRDPARTYTYPE='0', FTHIRDPARTYID='', 
                                        FTHIRDPARTYNO='' where FID=@FID";
                        sqlParams.Add(new SqlObject(unbindSql, new SqlParam("@FID", KDDbType.Int32, oldGuestCardId)));
                    }
                    else
                    {
                        return new ResponseInfo { Result = false, ReturnValue = $"未找到要解绑的实体卡。" };
                    }
                    // Unlike case 2, case 3 confirms that the new card row exists, so that an
                    // unbind is not applied without a matching bind.
                    var newCardCount = DBUtils.ExecuteScalar<int>(ctx, @"/*dialect*/ select count(1) from T_CRM_GUESTCARD where FID =@FID ;", 0, new SqlParam("@FID", KDDbType.Int32, newGuestCardId));
                    if (newCardCount <= 0)
                    {
                        return new ResponseInfo { Result = false, ReturnValue = $"未找到要绑定的实体卡。" };
                    }
                    var rebindCheckSql = $@"/*dialect*/ select FTHIRDPARTYID from T_CRM_GUESTCARD where FID ={newGuestCardId} ;";
                    var rebindCardThirdPartyId = DBUtils.ExecuteScalar(ctx, rebindCheckSql, string.Empty);
                    if (!string.IsNullOrEmpty(rebindCardThirdPartyId.Trim()))
                    {
                        return new ResponseInfo { Result = false, ReturnValue = $"该线下会员卡已绑定电子会员，要重新绑定请先解绑。" };
                    }
                    var rebindSql = $@"/*dialect*/ update T_CRM_GUESTCARD set FTHIRDPARTYTYPE='1', 
                                    FTHIRDPARTYID=@FTHIRDPARTYID, FTHIRDPARTYNO=@FTHIRDPARTYNO where FID=@FID";
                    sqlParams.Add(new SqlObject(rebindSql, new List<SqlParam>() {
                                        new SqlParam("@FTHIRDPARTYID", KDDbType.String, thirdPartyId),
                                        new SqlParam("@FTHIRDPARTYNO", KDDbType.String, string.IsNullOrEmpty(thirdPartyNo) ? "" : thirdPartyNo),
                                        new SqlParam("@FID", KDDbType.Int32, newGuestCardId)
                                    }));
                    break;
            }

            // The unbind and bind of case 3 share this scope, so they are committed together.
            using (KDTransactionScope ts = new KDTransactionScope(TransactionScopeOption.Required))
            {
                // A positive count from the batch is reported as success, and zero as failure.
                int updatedRows = DBUtils.ExecuteBatch(ctx, sqlParams);
                if (updatedRows > 0)
                {
                    response.Result = true;
                    response.ReturnValue = "操作成功。";
                }
                else
                {
                    response.Result = false;
                    response.ReturnValue = "操作失败。";
                }
                ts.Complete();
            }
            return response;
        }
    }
}
