/*
 * Handles membership requests: anniversary card lookup and settings, invoicing against a guest
 * card, invoice queries and card password changes. It also provides lunar month and day text
 * helpers and guest-to-customer conversion. Each ResponseInfo method reads its inputs from
 * contactInfo.PostData through HandleToken, checks them, reads or writes the database through
 * DBUtils, and returns a ResponseInfo whose Result starts false and whose ReturnValue starts as an
 * empty string. Invalid input is reported by throwing CustomerException or Exception rather than
 * through the response. MakeInvoice runs its check-then-write sequence under the shared static
 * invoiceObj lock and brackets the write with LockCard and UnlockCard.
 */
namespace IxbeNo.DE.App.Core.CRM
{
    using Kingdee.BOS;
    using Kingdee.BOS.App.Core;
    using Kingdee.BOS.App.Data;
    using Kingdee.BOS.Core.DynamicForm;
    using Kingdee.BOS.Core.Metadata.FormElement;
    using Kingdee.BOS.Log;
    using Kingdee.BOS.Orm.DataEntity;
    using Kingdee.BOS.ServiceHelper;
    using IxbeNo.DE.Common;
    using IxbeNo.DE.Contracts;
    using IxbeNo.DE.Contracts.CRM;
    using IxbeNo.DE.Core.CRM;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Transactions;
    using System.Web.Security;

    public partial class MembershipService : IMembershipService
    {
        /// <summary>
        /// 周年庆查询
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="contactInfo">契约信息</param>
        /// <returns>契约返回值</returns>
        private ResponseInfo GetAnnuityCard(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfo responseInfo = new ResponseInfo() { Result = false, ReturnValue = string.Empty };
            string guestCardNo = "";
            contactInfo.PostData.HandleToken((filter) =>
            {
                guestCardNo = filter.GetValue<string>("FGuestCardNo");
            });
            // Reads the anniversary collection rows for the card number, together with the
            // settle-type name and the assistant-data text of the card type. The left joins keep a
            // row even when a lookup has no match, leaving that name column null.
            string selectSql = @"/*dialect*/select t.FCARDNUMBER as FGuestCardNo
,t.FRECEIPTTIME as FReceiptTime
,t.FREALRECEIPTAMOUNT  as FRealReceiptAmount
,t.FRECEIPTID as FReceiptId
,tbs.FNAME as FReceiptName
,t.FANNUITYCARDTYPE as FAnnuityCardtype
,tba.FDATAVALUE   as FCardTypeName
from T_CRM_AnnuityCollect t
left join T_BD_SETTLETYPE_L tbs on tbs.FID =t.FRECEIPTID
LEFT JOIN T_BAS_ASSISTANTDATAENTRY_L tba on tba.FENTRYID=t.FANNUITYCARDTYPE AND tba.FLOCALEID=2052 where FCARDNUMBER=@FCardNumber;";

            DynamicObjectCollection SaleCardObject = DBUtils.ExecuteDynamicObject(ctx, selectSql, null, null, CommandType.Text,
                new SqlParam("@FCardNumber", KDDbType.String, guestCardNo));
            // Result is true only when at least one row matched, but ReturnValue carries the raw
            // row collection either way, so an unknown card yields false with an empty collection.
            responseInfo.Result = SaleCardObject.Count > 0;
            responseInfo.ReturnValue = SaleCardObject;
            return responseInfo;
        }

        /// <summary>
        /// 周年庆设置
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="contactInfo">契约信息</param>
        /// <returns>契约返回值</returns>
        private ResponseInfo GetCardTypeAnnuity(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfo responseInfo = new ResponseInfo() { Result = false, ReturnValue = string.Empty };
            long stockOrgId = 0;

            // Fetches the number of the first settle type that matches the default-payment filter.
            // A null or empty result is treated as missing configuration and stops the request
            // before the organization parameter is read.
            String ReceiptInfo = DBUtils.ExecuteScalar<String>(ctx, @"/*dialect*/ select top 1 ISNULL(FNUMBER,0) from T_BD_SETTLETYPE where FISDEFPAYMODE='1'  AND FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' AND FSETTLECATEGORY='251' ;", "");
            if (string.IsNullOrEmpty(ReceiptInfo))
            {
                throw new CustomerException(301, "线上CRM时必须配置充值默认支付方式");
            }
            // The organization id is read from the posted data only after the payment check
            // passes; if the callback does not assign it, 0 is passed to the parameter lookup.
            contactInfo.PostData.HandleToken((filter) =>
            {
                stockOrgId = filter.GetValue<long>("FOrgId");
            });

            Object CardTypeSetObject = SystemParameterServiceHelper.GetParamter(ctx, stockOrgId, 0, "JALMEREN_CRM_SystemParameter", "JALMEREN_Entity1");
            // The parameter value is cast directly to a row collection of the settings entity, and
            // each row becomes one AnnuityCardSetting below.
            DynamicObjectCollection CardTypeAnnuityObject = (DynamicObjectCollection)CardTypeSetObject;
            responseInfo.Result = CardTypeAnnuityObject.Count > 0;

            if (responseInfo.Result)
            {
                List<AnnuityCardSetting> results = new List<AnnuityCardSetting>();
                foreach (var entity in CardTypeAnnuityObject)
                {
                    AnnuityCardSetting annuityCardSettings = new AnnuityCardSetting();
                    // Card type id, number and name come from the linked card-type object. Only
                    // FNote is null-checked, so a null note stays null, while the other fields are
                    // read with ToString.
                    annuityCardSettings.FCardTypeId = entity["FCARDTYPE_Id"].ToString();
                    annuityCardSettings.FCardTypeNo = (entity["FCARDTYPE"] as DynamicObject)["FNumber"].ToString();
                    annuityCardSettings.FCardTypeName = (entity["FCARDTYPE"] as DynamicObject)["FDataValue"].ToString();
                    annuityCardSettings.FPrice = System.Convert.ToDecimal(entity["FPRICE"]);
                    annuityCardSettings.FDateType = entity["FDATETYPE"].ToString();
                    annuityCardSettings.FNote = entity["FNOTE"] == null ? null : entity["FNOTE"].ToString();
                    // Every setting carries the same default payment number found above.
                    annuityCardSettings.FReiceptId = ReceiptInfo;
                    results.Add(annuityCardSettings);
                }

                responseInfo.ReturnValue = results;
            }
            else
            {
                // With no settings, the empty collection itself is returned and Result stays
                // false.
                responseInfo.ReturnValue = CardTypeAnnuityObject;
            }

            return responseInfo;
        }

        /// <summary>
        /// 转阴历月
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public string GetNLMonth(DateTime dt)
        {
            // The code below treats a month index equal to the value GetLeapMonth returns as the
            // leap month, and shifts every later index down by one.
            int y = chinaCal.GetYear(dt);
            int m = chinaCal.GetMonth(dt);

            int leapMonth = chinaCal.GetLeapMonth(y);
            bool isLeap = m == leapMonth;
            // Example: if GetLeapMonth returns 5, index 5 is marked leap and shifts to 4, giving
            // 闰四月; index 6 shifts to 5, giving 五月; index 13 shifts to 12, giving 腊月. When it
            // returns 0, no index can equal it because months start at 1, and no shift happens.
            if (leapMonth != 0 && m >= leapMonth)
            {
                m--;
            }
            string monthNames = "正二三四五六七八九十";
            string monthText = isLeap ? "闰" : "";
            // Months 1 to 10 come from the ten-character table, 11 is spelled out, and anything
            // above 11 is rendered as 腊.
            if (m <= 10) monthText += monthNames.Substring(m - 1, 1);
            else if (m == 11) monthText += "十一";
            else monthText += "腊";

            return monthText + "月";
        }

        /// <summary>
        /// 转阴历日
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public string GetNLDay(DateTime date)
        {
            string day = "";
            int d = chinaCal.GetDayOfMonth(date);
            string tensNames = "初十廿三";
            string digitNames = "一二三四五六七八九十";
            // Days 20 and 30 are special-cased because the tens/units split would otherwise give
            // 十十 and 廿十.
            if (d == 20) day = "二十";
            else if (d == 30) day = "三十";
            else
            {
                // For other days, (d-1)/10 picks the tens prefix and (d-1)%10 picks the digit: 1
                // gives 初一, 10 gives 初十, 15 gives 十五, and 21 gives 廿一.
                day = tensNames.Substring((d - 1) / 10, 1);
                day += digitNames.Substring((d - 1) % 10, 1);
            }
            return day;
        }

        /// <summary>
        /// 券的自动转客户
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        private void GuestTran(Context ctx, string selectIds)
        {
            // Conversion runs only when the development parameter is on; false is passed as the
            // fallback value.
            bool isAutoTran = commonService.GetSystemParamValue<bool>(ctx, 0, "JALMEREN_DevelopParameters", "FGuestAutoTran", false);
            if (isAutoTran)
            {
                // selectIds is inserted as-is into the IN list, so it must already be a
                // comma-separated list of guest ids.
                string selectSql = string.Format(@"SELECT FID, FUseOrgId, FNUMBER FROM T_CRM_GUEST WHERE FID in ({0}) ", selectIds);
                DynamicObjectCollection objs = DBUtils.ExecuteDynamicObject(ctx, selectSql);
                // Only guests that the query returns are pushed, and an empty result skips
                // customer creation.
                if (objs.Count() > 0)
                {
                    FormOperationEnum status = FormOperationEnum.Create;
                    CreateCustomer(ctx, objs, status);
                }
            }
        }

        /// <summary>
        /// 生成客户
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="objs"></param>
        /// <param name="status"></param>
        private void CreateCustomer(Context ctx, DynamicObjectCollection objs, FormOperationEnum status)
        {
            // Pushes the given guest rows from CRM_GUEST to BD_Customer with the DEFAULT rule.
            // status is passed through unchanged, and GuestTran passes Create.
            ConvertService convertService = new ConvertService();
            convertService.AutoPushBD(ctx, objs, "CRM_GUEST", "BD_Customer", "转交易客户", "DEFAULT", status);
        }

        /// <summary>
        /// 开票
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="contactInfo">契约信息</param>
        /// <returns>契约返回值</returns>
        private ResponseInfo MakeInvoice(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfo responseInfo = new ResponseInfo() { Result = false, ReturnValue = string.Empty };
            int orgId = 0;
            long guestCardId = 0;
            decimal invoiceAmt = 0;
            string invoiceNo = string.Empty;
            string noteId = string.Empty;
            contactInfo.PostData.HandleToken((filter) =>
            {
                orgId = filter.GetValue<int>("FOrgId");
                guestCardId = filter.GetValue<long>("FGuestCardId");
                invoiceAmt = filter.GetValue<decimal>("FInvoiceAmt");
                invoiceNo = filter.GetValue<string>("FInvoiceNo");
                noteId = filter.GetValue<string>("FInvoiceNoteId");
            });

            // Organization, card id, amount and note id are all required. A zero or negative
            // amount is rejected before any locking or database read, while the invoice number is
            // not checked.
            if (orgId <= 0 || guestCardId <= 0 || invoiceAmt <= 0 || string.IsNullOrEmpty(noteId))
            {
                throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS, "");
            }

            // The static lock runs the balance check, the duplicate-note check and the write one
            // thread at a time within this process. As a result, two requests here cannot both
            // pass the balance check against the same uninvoiced amount.
            lock (MembershipService.invoiceObj)
            {
            DynamicObjectCollection cardObjs = GetGuestCardObject(ctx, orgId, string.Format(" and t.FID={0} ", guestCardId));
            if (cardObjs.Count <= 0)
            {
                throw new CustomerException(MessageHelper.ERROR_MEMBERNOTFOUND, "");
            }
            else
            {
                DynamicObject cardObj = cardObjs[0];
                // The requested amount may not exceed the card's uninvoiced amount: with 100
                // uninvoiced, 100 passes and 100.01 throws.
                if (Convert.ToDecimal(cardObj["FUnInvoicedAmount"]) < invoiceAmt)
                {
                    throw new CustomerException(MessageHelper.ERROR_UNINVOICEAMOUNTNOTENOUGH, "");
                }
            }

            // Monitor locks are reentrant, so the thread that already holds the outer lock on this
            // object takes this inner lock immediately.
            lock (MembershipService.invoiceObj)
            {
                // A note id already recorded for this organization rejects the request, so the
                // same note cannot be invoiced twice.
                if (CardCommon.CheckInvoiceNoteExist(ctx, orgId, noteId))
                {
                    throw new CustomerException(MessageHelper.ERROR_POSFLOWISEXISTS, "");
                }
            }
            List<SqlObject> sqlObjs = new List<SqlObject>();
            List<long> lockCards = new List<long>();
            string cardNo = cardObjs[0]["FGuestCardNo"].ToString();
            try
            {
                // LockCard fills lockCards and finally consumes it, so the card is restored even
                // when a later step throws.
                LockCard(ctx, cardNo, guestCardId, ref lockCards);//等同待转使用状态

                // One header id, one entry id and one bill number are reserved before any invoice
                // data is written.
                long[] ids = new SequenceReader(ctx).GetSequence<long>("CRM_MakeInvoice", 1).ToArray();
                long[] eIds = new SequenceReader(ctx).GetSequence<long>("T_CRM_MAKEINVOICEENTRY", 1).ToArray();
                List<BillNoInfo> billNoInfos = commonService.GetBillNo(ctx, "CRM_MakeInvoice", 1);
                Dictionary<string, object> invoice = new Dictionary<string, object>();
                invoice.Add("FID", ids[0]);
                invoice.Add("FENTRYID", eIds[0]);
                invoice.Add("FBILLNO", billNoInfos[0].BillNo);
                invoice.Add("FORGID", orgId);
                invoice.Add("FGUESTCARDID", guestCardId);
                invoice.Add("FGUESTID", cardObjs[0]["FGuestId"]);
                invoice.Add("FINVOICEAMT", invoiceAmt);
                invoice.Add("FINVOICENO", invoiceNo);
                invoice.Add("FNOTE", noteId);
                // GetInvoiceSqlObj turns the field map into SQL statements, and nothing from them
                // is written until the batch below.
                sqlObjs.AddRange(CardCommon.GetInvoiceSqlObj(ctx, invoice, true));

                // The balances in the reply are computed from the values read earlier, not
                // re-read: 500 uninvoiced and 200 invoiced with an amount of 150 give 350 and 350.
                var result = new//接口返回信息
                {
                    FOrgId = orgId,
                    FGuestCardId = guestCardId,
                    FGuestCardNo = cardNo,
                    FInvoiceId = ids[0],
                    FInvoiceNo = billNoInfos[0].BillNo,
                    FInvoiceAmt = invoiceAmt,
                    FSheetNo = invoiceNo,
                    FInvoiceNoteId = noteId,
                    FUnInvoicedAmount = Convert.ToDecimal(cardObjs[0]["FUnInvoicedAmount"]) - invoiceAmt,
                    FInvoicedAmount = Convert.ToDecimal(cardObjs[0]["FInvoicedAmount"]) + invoiceAmt
                };


                // All invoice statements run in one Required transaction scope, and Complete is
                // reached only if ExecuteBatch returns without throwing.
                using (KDTransactionScope scope = new KDTransactionScope(TransactionScopeOption.Required))
                {
                    DBUtils.ExecuteBatch(ctx, sqlObjs);
                    scope.Complete();
                }
                responseInfo.Result = true;
                responseInfo.ReturnValue = result;
            }
            finally
            {
                UnlockCard(ctx, lockCards);//恢复原状态
            }
            }
            return responseInfo;
        }

        /// <summary>
        /// 查询开票信息
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="contactInfo">契约信息</param>
        /// <returns>契约返回值</returns>
        private ResponseInfo GetInvoiceList(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfo responseInfo = new ResponseInfo() { Result = false, ReturnValue = string.Empty };

            string billNo = string.Empty;
            long guestId = 0;
            long guestCardId = 0;

            contactInfo.PostData.HandleToken((filter) =>
            {
                billNo = filter.GetValue<string>("FBillNo");
                guestId = filter.GetValue<long>("FGuestId");
                guestCardId = filter.GetValue<long>("FGuestCardId");
            });

            // Only one filter is used, in priority order: bill number, then guest, then card. Each
            // entry in wheres leads to one GetInvoiceInfos call.
            List<string> wheres = new List<string>();
            if (!string.IsNullOrEmpty(billNo))//开票单号
            {
                // Single quotes in the bill number are doubled before it is placed in the
                // condition, so A'1 becomes A''1.
                wheres.Add(string.Format(" FBillNo ='{0}' ", billNo.Replace("'", "''")));
            }
            else if (guestId > 0)// 客户：查询客户下开票单[取开票单头中开票客户]
            {
                // The guest id becomes one condition per distinct bill number found for that
                // guest. A guest without invoices leaves wheres empty, and the response has Result
                // false.
                string selectSql = string.Format(@"/*dialect*/select distinct FBillNo from T_CRM_MAKEINVOICE where FGuestId={0};", guestId);
                DynamicObjectCollection objs = DBUtils.ExecuteDynamicObject(ctx, selectSql);
                foreach (var obj in objs)
                {
                    wheres.Add(string.Format(" m.FBillNo='{0}' ", obj["FBillNo"]));
                }
            }
            else if (guestCardId > 0)
            {
                // The card filter matches on invoice entries and produces one condition per
                // distinct invoice header id.
                string selectSql = string.Format(@"/*dialect*/select distinct FId from T_CRM_MAKEINVOICEENTRY where FGUESTCARDID={0};", guestCardId);
                DynamicObjectCollection objs = DBUtils.ExecuteDynamicObject(ctx, selectSql);
                foreach (var obj in objs)
                {
                    wheres.Add(string.Format(" m.FId={0} ", obj["FId"]));
                }
            }
            else
            {
                throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS, "");
            }

            List<object> invoiceList = new List<object>();
            foreach (string where in wheres)
            {
                object invoice = CardCommon.GetInvoiceInfos(ctx, where);
                // Conditions for which GetInvoiceInfos returns null are skipped rather than added.
                if (invoice != null)
                {
                    invoiceList.Add(invoice);
                }
            }

            responseInfo.Result = invoiceList.Count > 0;
            responseInfo.ReturnValue = invoiceList;

            return responseInfo;
        }

        /// <summary>
        /// 会员卡密码修改
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        private ResponseInfo ModifyPassword(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfo responseInfo = new ResponseInfo() { Result = false, ReturnValue = string.Empty };

            long orgId = 0;
            long guestCardId = 0;
            string originalPassword = string.Empty;
            string newPassword = string.Empty;

            contactInfo.PostData.HandleToken((filter) =>
            {
                orgId = filter.GetValue<long>("FOrgId");
                guestCardId = filter.GetValue<long>("FGuestCardId");
                originalPassword = filter.GetValue<string>("FOrigPassword");
                newPassword = filter.GetValue<string>("FNewPassword");
            });

            // The card id and original password are not checked here; a card id that matches no
            // row fails the original-password comparison below.
            if (orgId <= 0 || string.IsNullOrEmpty(newPassword))
            {
                throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS, "");
            }
            // The new password is validated before any database access.
            if (!CRMCommonHelper.IsValidCardPassword(newPassword))
            {
                throw new Exception("新设置的会员卡必须为6位数字！");
            }

            // The card must belong to the organization, either as its use organization or through
            // an issue record for that organization.
            string sql = string.Format(@"/*dialect*/select FPASSWORD
									from T_CRM_GuestCard gc
									where gc.FID={0}
									AND (gc.FUSEORGID={1} OR EXISTS (SELECT 1 FROM T_CRM_GuestCard_Issue ai 
										WHERE ai.FID=gc.FID AND FIssueOrgID={1})) ", guestCardId, orgId);
            // When no row matches, ExecuteScalar falls back to an empty string. That never equals
            // a 32-character MD5 hex digest, so the call fails as a wrong original password.
            string oldPassword = DBUtils.ExecuteScalar<string>(ctx, sql, string.Empty);
            // Passwords are compared as lower-case hex MD5 digests, so the entered password is
            // hashed and lower-cased before the comparison.
            if (oldPassword != FormsAuthentication.HashPasswordForStoringInConfigFile(originalPassword, "MD5").ToLower())
            {
                throw new Exception("原密码输入错误。");
            }
            newPassword = FormsAuthentication.HashPasswordForStoringInConfigFile(newPassword, "MD5").ToLower();
            // The update and the log insert run as one command. The log id is the table's highest
            // id plus one, or 100001 when the table is empty, and FOPTTYPE is written as 1.
            string updatePasswordSql = string.Format(@"/*dialect*/update T_CRM_GuestCard set FPASSWORD='{0}' where FID={1};

						insert into T_CRM_GuestCardPassword(FID, FGUESTCARD, FOPTTYPE, FMODIFIERID, FMODIFYDATE)
						values((select ISNULL(max(FID), 100000)+1 from T_CRM_GuestCardPassword), {1}, '1', {2}, GETDATE());", newPassword, guestCardId, ctx.UserId);
            // The count from Execute covers both statements together, and any positive count is
            // treated as success.
            if (DBUtils.Execute(ctx, updatePasswordSql) > 0)
            {
                responseInfo.Result = true;
                responseInfo.ReturnValue = "修改密码成功";
            }
            else
            {
                responseInfo.Result = false;
                responseInfo.ReturnValue = "修改密码失败";
            }
            return responseInfo;
        }

        /// <summary>
        /// 密码
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        private ResponseInfo Password(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfo responseInfo = new ResponseInfo() { Result = false, ReturnValue = string.Empty };

            string cardNo = string.Empty;
            string originalPwd = string.Empty;
            string newPwd = string.Empty;
            uint type = 0u;

            contactInfo.PostData.HandleToken((filter) =>
            {
                type = filter.GetValue<uint>("FType");
                originalPwd = filter.GetValue<string>("FOldPassword");
                newPwd = filter.GetValue<string>("FNewPassword");
                cardNo = filter.GetValue<string>("FGuestCardNo");
            });


            if (string.IsNullOrEmpty(cardNo))
            {
                throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS, "卡号不能为空！");
            }
            // The new password is validated for both types, and before the card lookup.
            if (!CRMCommonHelper.IsValidCardPassword(newPwd))
            {
                throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS, "密码必须为6位数字！");
            }
            // The card number is bound as a parameter, and only the first matching row is used
            // below.
            string sql = "select FPASSWORD, FID from T_CRM_GUESTCARD where FNUMBER in (@FNumber);";
            DynamicObjectCollection objs = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text,
                new SqlParam("@FNumber", KDDbType.String, cardNo));
            if (objs.Count <= 0)
            {
                throw new CustomerException(MessageHelper.ERROR_MEMBERNOTFOUND, string.Format("卡号'{0}'不存在。", cardNo));
            }
            // Type 1 is a change and must match the stored hash of the old password, while type 2
            // skips that check. Any other type passes this line and is rejected by the next check,
            // so type 3 reaches the missing-type error.
            if (type == 1 && objs[0]["FPASSWORD"].ToString() != CRMCommonHelper.GetMD5Hash(originalPwd))
            {
                throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS, "原密码输入错误！");
            }
            if (type != 1 && type != 2)
            {
                throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS, "缺少操作类型Type参数");
            }
            // Only the hash of the new password is formatted into the statement; the card number
            // stays a bound parameter.
            string updatePasswordSql = string.Format("update T_CRM_GUESTCARD set FPASSWORD='{0}' where FNUMBER in (@FNumber);",
                CRMCommonHelper.GetMD5Hash(newPwd));

            // The log row records the card id, the operation type and the current user. Its id is
            // the highest existing id plus one, or 100001 for an empty table.
            string logPasswordSql = string.Format(@"insert into T_CRM_GuestCardPassword(FID, FGUESTCARD, FOPTTYPE, FMODIFIERID, FMODIFYDATE)
						values((select ISNULL(max(FID), 100000)+1 from T_CRM_GuestCardPassword), {0}, '{1}', {2}, GETDATE());",
                    objs[0]["FID"], type, ctx.UserId);
            bool isOk = DBUtils.Execute(ctx, updatePasswordSql, new List<SqlParam> { new SqlParam("@FNumber", KDDbType.String, cardNo) }) > 0;
            if (isOk)
            {
                // The log insert runs separately after the update. If it fails, the error is only
                // logged, the password change stands and Result is still true.
                try
                {
                    DBUtils.Execute(ctx, logPasswordSql);
                }
                catch (Exception ex)
                {
                    Logger.Error("CY_Memebership", "password", ex);
                }
            }
            else
            {
                // An update that touched no rows throws instead of returning Result false.
                throw new Exception("操作失败，未知错误！");
            }

            responseInfo.Result = isOk;
            return responseInfo;
        }
    }
}
