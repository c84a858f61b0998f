/*
 * Implements member-card service calls that read request fields from ContactInfo.PostData, query
 * or change the CRM card, card journal, user and employee tables through DBUtils, and wrap the
 * outcome in a ResponseInfo. The write-off path validates the card and its amounts, locks it,
 * re-reads it to catch concurrent changes, then inserts a journal row and zeroes the card in one
 * transaction, and releases the lock in a finally block. The other methods look up a user or an
 * employee by number, list or renumber cards, append a staff entry row, and total member counts
 * and top-ups for one organization and day. Every method that returns a ResponseInfo starts it
 * with Result false and an empty ReturnValue, and sets Result true only on its success path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Transactions;
using Kingdee.BOS;    //Context
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Core.Metadata.FormElement;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.CRM;
using IxbeNo.DE.Core.CRM;

namespace IxbeNo.DE.App.Core.CRM
{
    /// <summary>
    /// 会员
    /// </summary>
    public partial class MembershipService : IMembershipService
    {
        #region 子储值
        /// <summary>
        /// Closes out a card: the refund plus fee must exactly match principal plus pledge, and the
        /// card ends with zero balances and status 'E'. Validation failures throw rather than
        /// return false, so a returned response always has Result true and carries the journal id
        /// and bill number.
        /// </summary>
        private ResponseInfo WriteOff(Context ctx, ContactInfo contactInfo)
        {
            IxbeNo.DE.Contracts.ResponseInfo responseInfo = new IxbeNo.DE.Contracts.ResponseInfo { Result = false, ReturnValue = string.Empty };

            #region 数据检查
            // These defaults stay in place for any field the HandleToken callback does not assign,
            // so a missing amount reaches the balance check as zero.
            decimal FRefundAmt = 0m;
            decimal FPoundage = 0m;
            int FOrgId = 0;
            string FGuestCardNo = string.Empty;
            contactInfo.PostData.HandleToken(filter =>
            {
                FOrgId = filter.GetValue<int>("FOrgId");
                FGuestCardNo = filter.GetValue<string>("FGuestCardNo");
                FRefundAmt = filter.GetValue<decimal>("FRefundAmt");
                FPoundage = filter.GetValue<decimal>("FPoundage");
            });
            // Only the organization and card number are required here; the amounts are checked
            // later against the card's own balances.
            if (FOrgId <= 0 || string.IsNullOrEmpty(FGuestCardNo)) { throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS); }

            // A card qualifies if it was created by the organization or has an issue row for it in
            // T_CRM_GuestCard_Issue. The same text is run again after locking, so both reads apply
            // identical filters. The organization id is already a positive int when it is put into
            // the text; the card number is bound as a parameter.
            var sqlSVip = $@"/*dialect*/
							SELECT 
							t.fguestid as FGuestId,		--客户id
							t.fid as FGuestCardId		--会员卡id
							, t.FNumber as FGuestCardNo		--会员卡编码
							, tl.FName as FSerialNo			-- 卡身编号
							, t.FPledgeAmount --押金
							, t.FPoundageAmount --手续费
							, t.FAnnuityAmount	--年金
							, t.FOneBillAmount  --单笔消费限额
							, t.FDayAmount		--单日消费限额
							, t.FLimitTotalAmount	--消费总限额
							, t.FCreditAmount		--信用额度
							, t.FCurrentBalance --当前余额
							, t.FPrincipalBalance  --本金余额
							, t.FPresentBalance		--赠送余额
							, t.FUsableTotalScore --可用积分
							, t.FForbidStatus			--禁用状态
							, t.FDocumentStatus			--单据状态
							, t.FRptLostStatus			--挂失状态
							, t.FFreezeStatus			--冻结状态
							, t.FPreAmt  --初始金额
							, t.FPreScore --初始积分
							, t.FInvoicedAmount			--已开票金额
							, t.FUnInvoicedAmount		--未开票金额
							FROM T_CRM_GUESTCARD T
							INNER JOIN T_CRM_GUESTCARD_L TL ON TL.FID= T.FID AND TL.FLOCALEID=2052
							WHERE (T.FCREATEORGID={FOrgId} OR EXISTS (SELECT 1 FROM T_CRM_GuestCard_Issue ai WHERE ai.FID=T.FID AND FIssueOrgID={FOrgId}))
								and t.FNUMBER=@FGuestCardNo;";

            DynamicObjectCollection guestCardInfo =
            DBUtils.ExecuteDynamicObject(ctx,
                 sqlSVip,
                 null, null, CommandType.Text,
                 new SqlParam("@FGuestCardNo", KDDbType.String, FGuestCardNo));
            //数据检查
            if (guestCardInfo.Count <= 0)
            {
                throw new Exception("未找到会员卡，请确认卡是否分发到该组织。");
            }
            // If several rows match, only the first is used for every later check and for the card
            // id.
            DynamicObject guestCard = guestCardInfo[0];

            // 'E' is the status this method writes on success, so a second write-off of the same
            // card stops here, before the general status checks.
            if (guestCard["FDocumentStatus"].ToString().ToUpper() == "E")
            {
                throw new Exception($"卡已是冲销状态。");
            }
            // 禁用状态、冻结状态、挂失状态、卡状态，恢复启用状态验证
            CardCommon.VerifyCardStatus(guestCard);

            //计算确认
            decimal FPrincipalBalance = Convert.ToDecimal(guestCard["FPrincipalBalance"]);
            decimal FPledgeAmount = Convert.ToDecimal(guestCard["FPledgeAmount"]);
            // Exact decimal equality is required. With principal 100 and pledge 20, refund 115
            // plus fee 5 equals 120 and passes; refund 120 plus fee 5 gives 125 and throws.
            if ((FPrincipalBalance + FPledgeAmount) != (FRefundAmt + FPoundage))
            {
                throw new Exception("退款金额+手续费与当前本金余额+押金不等，无法操作。");
            }
            #endregion 数据检查

            #region 卡日记账
            // The journal row copies the card's current balances, scores and invoiced amount as
            // its "last" values and records 0 as the new balances. It reads them from
            // T_CRM_GUESTCARD, so it must run before cardUpdateSql in the batch; in the other
            // order it would record zeros. The present balance and usable score go into the change
            // columns through parameters.
            var cardLogSql = @"/*dialect*/INSERT INTO  T_CRM_CARDJOURNALACCOUNT 
									( FID , FBILLTYPEID , FBILLNO , FORGID , FDATE , FGUESTID , FUSERID , FOPTYPE , FGUESTCARDID , FCARDNUMBER , FSERIALNO 
									, FLASTCURRENTBALANCE , FLASTPRINCIPALBALANCE , FLASTPRESENTBALANCE , FREFUNDAMOUNT , FPROCEDUREFEEAMOUNT 
									, FACTUALREFUNDAMOUNT , FCURRENTBALANCE , FPRINCIPALBALANCE , FPRESENTBALANCE , FLASTACCUMULATIVETOTALSCORE 
									, FLASTUSABLETOTALSCORE , FDOCUMENTSTATUS , FCREATORID , FCREATEDATE , FMODIFIERID , FMODIFYDATE 
									, FAPPROVERID , FAPPROVEDATE , FGUESTCARDINTERID , FLASTUNINVOICEDAMOUNT , FOPSOURCETYPE , FUSERTOKEN 
                                    , FPRESENTCONSUMEAMOUNT--赠金变动
                                    , FDEDUCTIONDECIMAL --积分变动
									  )
									select  @FID, '77d5ec04b9b245c9b3bf5aea1805a91d', @FBILLNO, @FORGID,GETDATE(),
                                    FGUESTID,@FUSERID,'C',gc.FID,FNUMBER,gcl.FNAME,
                                    FCURRENTBALANCE,FPRINCIPALBALANCE, FPRESENTBALANCE,
                                    @FREFUNDAMOUNT,@FPROCEDUREFEEAMOUNT,@FACTUALREFUNDAMOUNT
                                    , 0, 0, 0, FACCUMULATIVETOTALSCORE, FUSABLETOTALSCORE ,'C'
                                    , @FUSERID, GETDATE(), @FUSERID, GETDATE(), @FUSERID, GETDATE()
                                    , gc.FID, FINVOICEDAMOUNT,@FOPSOURCETYPE,@FUSERTOKEN
                                    , @FPRESENTCONSUMEAMOUNT
                                    , @FDEDUCTIONDECIMAL
									from T_CRM_GUESTCARD gc 
									inner join T_CRM_GUESTCARD_L gcl on gcl.FID = gc.FID and gcl.FLOCALEID=2052 
									where gc.FID=@FGUESTCARDID;";

            // Matches by card number rather than id, and zeroes every balance field that the
            // journal row has just recorded.
            var cardUpdateSql = @"/*dialect*/update T_CRM_GUESTCARD set 
								FPLEDGEAMOUNT=0, FCURRENTBALANCE=0, FPRINCIPALBALANCE=0, FPRESENTBALANCE=0
								, FUSABLETOTALSCORE=0, FUNINVOICEDAMOUNT=0, FDOCUMENTSTATUS='E'
								where FNUMBER=@FNUMBER;";

            // The journal row id comes from the CRM_CARDJOURNALACCOUNT sequence and is also
            // returned to the caller as WriteOffBillId.
            var fid = new SequenceReader(ctx).GetSequence("CRM_CARDJOURNALACCOUNT", 1).ElementAt(0);
            // Only one bill number is requested, and billNos[0] is used both in the journal row
            // and in the response.
            List<BillNoInfo> billNos = common.GetBillNo(ctx, "CRM_SquareUpPinCard", 1, null);

            // FREFUNDAMOUNT holds principal plus pledge, which the earlier check has made equal to
            // refund plus fee, while FACTUALREFUNDAMOUNT holds only the requested refund. For 100
            // + 20 with a fee of 5, the row stores 120, 5 and 115.
            List<SqlParam> paramCardLog = new List<SqlParam>
                        {
                            new SqlParam("@FID", KDDbType.Int32, fid),
                            new SqlParam("@FBILLNO", KDDbType.String, billNos[0].BillNo),
                            new SqlParam("@FORGID", KDDbType.Int64, FOrgId),
                            new SqlParam("@FUSERID", KDDbType.Int64, ctx.UserId),
                            new SqlParam("@FREFUNDAMOUNT", KDDbType.Decimal, FPrincipalBalance+FPledgeAmount),
                            new SqlParam("@FPROCEDUREFEEAMOUNT", KDDbType.Decimal, FPoundage),
                            new SqlParam("@FACTUALREFUNDAMOUNT",KDDbType.Decimal, FRefundAmt),
                            new SqlParam("@FOPSOURCETYPE", KDDbType.String, 1),
                            new SqlParam("@FGUESTCARDID", KDDbType.Int64, guestCard["FGuestCardId"]),
                            new SqlParam("@FUSERTOKEN", KDDbType.String, contactInfo.UserToken),
                             new SqlParam("@FPRESENTCONSUMEAMOUNT", KDDbType.Decimal, guestCard["FPresentBalance"]),
                              new SqlParam("@FDEDUCTIONDECIMAL", KDDbType.Decimal, guestCard["FUsableTotalScore"])
                        };

            #endregion 卡日记账

            // The list is declared outside the try block so that the finally block can pass on
            // whatever lock ids LockCard has added to it through the ref argument.
            List<long> lockIds = new List<long>();
            try
            {
                #region 加锁
                // Takes the lock before the second read; amounts read before this point could be
                // stale.
                LockCard(ctx, FGuestCardNo, Convert.ToInt64(guestCard["FGuestCardId"]), ref lockIds);
                // The card is read again under the lock and compared with the first read. Any
                // change to the principal, pledge, present balance or usable score, or a write-off
                // by another caller in the meantime, aborts the call before anything is written.
                DynamicObjectCollection lockedCardInfo = DBUtils.ExecuteDynamicObject(ctx, sqlSVip, null, null, CommandType.Text,
                     new SqlParam("@FGuestCardNo", KDDbType.String, FGuestCardNo));
                if (lockedCardInfo.Count <= 0
                    || Convert.ToDecimal(lockedCardInfo[0]["FPrincipalBalance"]) != FPrincipalBalance
                    || Convert.ToDecimal(lockedCardInfo[0]["FPledgeAmount"]) != FPledgeAmount
                    || Convert.ToDecimal(lockedCardInfo[0]["FPresentBalance"]) != Convert.ToDecimal(guestCard["FPresentBalance"])
                    || Convert.ToDecimal(lockedCardInfo[0]["FUsableTotalScore"]) != Convert.ToDecimal(guestCard["FUsableTotalScore"])
                    || lockedCardInfo[0]["FDocumentStatus"].ToString().ToUpper() == "E")
                {
                    throw new Exception("卡余额已变动，请重新操作。");
                }
                #endregion 加锁
                // The response tells the caller the card's new status 'E' and the amounts that
                // were settled.
                var postData = new
                {
                    FGuestCardId = guestCard["FGuestCardId"],
                    FNumber = FGuestCardNo,
                    FRefundAmt = FRefundAmt,
                    FPoundage = FPoundage,
                    FCardStatus = "E",//卡变更后状态
                    WriteOffBillId = fid,
                    WriteOffBillNo = billNos[0].BillNo

                };

                #region 业务执行

                // Both statements commit together. If ExecuteBatch throws, Complete is never
                // reached, the scope rolls back on dispose, and Result stays false while the
                // exception propagates.
                using (var tran = new KDTransactionScope(TransactionScopeOption.Required))
                {
                    DBUtils.ExecuteBatch(ctx, new List<SqlObject> {
                             new SqlObject(cardLogSql, paramCardLog),
                             new SqlObject(cardUpdateSql, new List<SqlParam> { new SqlParam("@FNUMBER", KDDbType.String, FGuestCardNo) })
                        });
                    tran.Complete();
                    responseInfo.Result = true;
                    responseInfo.ReturnValue = postData;
                }
                #endregion 业务执行
            }
            finally
            {
                //解锁
                netWorkCtrl.DeleteNetworkCtrl(ctx, lockIds, NetCtrlCode);
            }

            // The lock has already been released by the finally block at this point.
            return responseInfo;
        }


        #endregion

        /// <summary>
        /// Finds a user in T_SEC_USER by number and returns a fixed set of its fields. It throws
        /// when no user matches. A null number is sent as an empty string, which only matches a
        /// user whose number is empty.
        /// </summary>
        private ResponseInfo GetWaiterMsg(Context ctx, ContactInfo contactInfo)
        {
            IxbeNo.DE.Contracts.ResponseInfo responseInfo = new IxbeNo.DE.Contracts.ResponseInfo { Result = false, ReturnValue = string.Empty };
            string FNumber = "";
            contactInfo.PostData.HandleToken(filter =>
            {
                FNumber = filter.GetValue<string>("FNumber");
            });

            var sSql = @"/*dialect*/select FUSERID,FNUMBER, FNAME,FPRIMARYGROUP,FDESCRIPTION,FEMPID,FTYPE,FPASSWORD,FFORBIDSTATUS,FMEMO,FPHONE,FUSERTYPE,FEMAIL,FSEX,FMAXDISCAMT,FMAXFREEAMT,FFREEFLAG, FISPOSUSER from  T_SEC_USER where FNUMBER=@FNumber";
            // Logs the SQL text with the placeholder, not the number that is looked up.
            CRMCommonHelper.LogInfoToFile("CY_GetWaiterMsgSql:", sSql);

            DynamicObjectCollection userInfo =
            DBUtils.ExecuteDynamicObject(ctx,
                 sSql,
                 null, null, CommandType.Text,
                 new SqlParam("@FNumber", KDDbType.String, FNumber ?? string.Empty));
            //数据检查
            if (userInfo.Count <= 0)
            {
                throw new Exception("该服务员不存在");
            }
            DynamicObject user = userInfo[0];
            // FPassWord is always returned as an empty string, even though the query selects
            // FPASSWORD; the other values are passed through from the first row as they are.
            var waiterInfo = new
            {
                FUserId = user["FUSERID"],
                FNumber = user["FNUMBER"],
                FName = user["FNAME"],
                FPrimaryGroup = user["FPRIMARYGROUP"],
                FDescription = user["FDESCRIPTION"],
                FEmpId = user["FEMPID"],
                FType = user["FTYPE"],
                FPassWord = string.Empty,
                FForbidStatus = user["FFORBIDSTATUS"],
                FMemo = user["FMEMO"],
                FPhone = user["FPHONE"],
                FUserType = user["FUSERTYPE"],
                FEMail = user["FEMAIL"],
                FSex = user["FSEX"],
                FMaxDiscAmt = user["FMAXDISCAMT"],
                FMaxFreeAmt = user["FMAXFREEAMT"],
                FFreeFlag = user["FFREEFLAG"],
                FIsPosUser = user["FISPOSUSER"]

            };

            responseInfo.Result = true;
            responseInfo.ReturnValue = waiterInfo;
            return responseInfo;
        }

        /// <summary>
        /// Looks up an employee by number, limited to rows with document status 'C' and forbid
        /// status 'A'. Unlike the user lookup, finding no match returns Result false with an empty
        /// ReturnValue instead of throwing; only a missing dataset or table throws.
        /// </summary>
        private ResponseInfo GetStaffMsg(Context ctx, ContactInfo contactInfo)
        {
            IxbeNo.DE.Contracts.ResponseInfo responseInfo = new IxbeNo.DE.Contracts.ResponseInfo { Result = false, ReturnValue = string.Empty };
            string FNumber = "";
            contactInfo.PostData.HandleToken(filter =>
            {
                FNumber = filter.GetValue<string>("FNumber");
            });

            // The language-table join has no locale filter, so one employee can produce several
            // rows; only the first row is read. When no name row exists, FName is null and its
            // ToString result is an empty string.
            var sSql = @"/*dialect*/ select t.FID as FUserId,t.FNUMBER as FNumber, a.FNAME  from T_HR_EMPINFO t
 left join T_HR_EMPINFO_L a on t.FID=a.FID
 where t.FNUMBER=@FNumber and  t.FDOCUMENTSTATUS='C' and FFORBIDSTATUS='A'";
            CRMCommonHelper.LogInfoToFile("CY_GetStaffMsgSql:", sSql);

            var staffSet = DBUtils.ExecuteDataSet(ctx, sSql, new List<SqlParam> { new SqlParam("@FNumber", KDDbType.String, FNumber ?? string.Empty) });
            if (staffSet == null || staffSet.Tables.Count == 0) { throw new Exception("找不到数据!"); }
            var table = staffSet.Tables[0];
            // Result alone tells whether a match was found; ReturnValue stays an empty string when
            // it was not.
            responseInfo.Result = table.Rows.Count > 0;
            if (responseInfo.Result)
            {
                var result = new
                {
                    FUserId = table.Rows[0]["FUserId"].ToString(),
                    FNumber = table.Rows[0]["FNumber"].ToString(),
                    FName = table.Rows[0]["FName"].ToString()
                };
                responseInfo.ReturnValue = result;
            }

            return responseInfo;
        }

        /// <summary>
        /// Lists the number, medium and make-card status of every card whose number lies in the
        /// inclusive range given by the start and end numbers. The comparison is on strings, so it
        /// is lexical: a range from "10" to "20" also includes "100" but not "9". A start greater
        /// than the end, or a range with no cards, throws.
        /// </summary>
        private ResponseInfo GetCardStatueInfo(Context ctx, ContactInfo contactInfo)
        {
            IxbeNo.DE.Contracts.ResponseInfo responseInfo = new IxbeNo.DE.Contracts.ResponseInfo { Result = false, ReturnValue = string.Empty };
            string FStartCardNo = "";
            string FEndCardNo = "";
            contactInfo.PostData.HandleToken(filter =>
            {
                FStartCardNo = filter.GetValue<string>("FStartCardNo");
                FEndCardNo = filter.GetValue<string>("FEndCardNo");
            });

            var sqlGuestCard = @"/*dialect*/select FNUMBER,FCARDMEDIUM,FMAKECARDSTATUE from T_CRM_GUESTCARD t where FNUMBER>=@FStartCardNo and  FNUMBER<=@FEndCardNo";

            DynamicObjectCollection guestCardInfo =
            DBUtils.ExecuteDynamicObject(ctx,
                 sqlGuestCard,
                 null, null, CommandType.Text,
                 new SqlParam("@FStartCardNo", KDDbType.String, FStartCardNo ?? string.Empty),
                 new SqlParam("@FEndCardNo", KDDbType.String, FEndCardNo ?? string.Empty));
            //数据检查
            if (guestCardInfo.Count <= 0)
            {
                throw new Exception("卡号不存在!");
            }
            // The list is returned under the key "FDiscInfo"; each entry uses the key spelling
            // shown, which callers must match.
            JSONObject result = new JSONObject();
            List<JSONObject> listCard = new List<JSONObject>();
            foreach (var item in guestCardInfo)
            {
                JSONObject card = new JSONObject();
                card.Add("FGuestCardNo", item["FNUMBER"]);
                card.Add("FCardMedium", item["FCARDMEDIUM"]);
                card.Add("FMarkeCardStatue", item["FMAKECARDSTATUE"]);
                listCard.Add(card);
            }
            result.Add("FDiscInfo", listCard);
            responseInfo.Result = true;
            responseInfo.ReturnValue = result;
            return responseInfo;
        }


        /// <summary>
        /// Renames a card number and sets its make-card status in one update. The old card must
        /// exist, must have medium "1" and must not have make-card status "1", and no card may
        /// already use the new number; each failed check throws.
        /// </summary>
        private ResponseInfo ModifyCardStatue(Context ctx, ContactInfo contactInfo)
        {
            IxbeNo.DE.Contracts.ResponseInfo responseInfo = new IxbeNo.DE.Contracts.ResponseInfo { Result = false, ReturnValue = string.Empty };
            string FGuestCardOldNo = "";
            string FGuestCardNewNo = "";
            string FMakeCardStatue = "";
            contactInfo.PostData.HandleToken(filter =>
            {
                FGuestCardOldNo = filter.GetValue<string>("FGuestCardOldNo");
                FGuestCardNewNo = filter.GetValue<string>("FGuestCardNewNo");
                FMakeCardStatue = filter.GetValue<string>("FMakeCardStatue");
            });

            var sqlGuestCardOld = @"/*dialect*/select * from T_CRM_GUESTCARD where  FNUMBER=@FNumber";

            DynamicObjectCollection guestCardOldInfo =
            DBUtils.ExecuteDynamicObject(ctx,
                 sqlGuestCardOld,
                 null, null, CommandType.Text,
                 new SqlParam("@FNumber", KDDbType.String, FGuestCardOldNo ?? string.Empty));
            //数据检查
            if (guestCardOldInfo.Count <= 0)
            {
                throw new Exception("旧卡号不存在!");
            }
            // ToString on a null column gives an empty string, so a card with no medium value is
            // rejected here as well.
            if (guestCardOldInfo[0]["FCARDMEDIUM"].ToString() != "1")
            {
                throw new Exception("非IC卡,不能修改!");
            }
            if (guestCardOldInfo[0]["FMAKECARDSTATUE"].ToString() == "1")
            {
                throw new Exception("已制卡状态不能修改!");
            }

            // The same lookup is reused for the new number; any hit means renaming would leave two
            // cards with one number.
            var sqlGuestCardNew = @"/*dialect*/select * from T_CRM_GUESTCARD where  FNUMBER=@FNumber";

            DynamicObjectCollection guestCardNewInfo =
            DBUtils.ExecuteDynamicObject(ctx,
                 sqlGuestCardNew,
                 null, null, CommandType.Text,
                 new SqlParam("@FNumber", KDDbType.String, FGuestCardNewNo ?? string.Empty));
            //数据检查
            if (guestCardNewInfo.Count > 0)
            {
                throw new Exception("新卡号已存在!");
            }

            var sqlUpdataCard = @"/*dialect*/update T_CRM_GUESTCARD set FMAKECARDSTATUE=@FMakeCardStatue,FNUMBER=@FGuestCardNewNo where FNUMBER=@FGuestCardOldNo";
            List<SqlParam> paramUpdataCard = new List<SqlParam>
                        {
                            new SqlParam("@FMakeCardStatue", KDDbType.String, FMakeCardStatue ?? string.Empty),
                            new SqlParam("@FGuestCardNewNo", KDDbType.String, FGuestCardNewNo ?? string.Empty),
                            new SqlParam("@FGuestCardOldNo", KDDbType.String, FGuestCardOldNo ?? string.Empty)
                        };
            // The update matches on the old number. If no row is affected, the method reports
            // failure through Result and a message rather than throwing.
            if (DBUtils.Execute(ctx, sqlUpdataCard, paramUpdataCard) > 0)
            {
                responseInfo.Result = true;
                responseInfo.ReturnValue = "修改成功!";
            }
            else
            {
                responseInfo.Result = false;
                responseInfo.ReturnValue = "修改失败!";
            }

            return responseInfo;
        }

        /// <summary>
        /// Appends one staff row to T_CRM_GUESTSTAFFENTRY for the given card id and staff id, with
        /// sale org 0 and staff status 1. The entry id is the table-wide maximum plus one, or 0
        /// when the table is empty: with a maximum of 41, the new row gets 42.
        /// </summary>
        private void AddStaff(Context ctx, int fid, int staffId)
        {
            string sql = $@"/*dialect*/ declare  @entryid int;
 select @entryid=MAX(FENTRYID)+1 from T_CRM_GUESTSTAFFENTRY;
 if(@entryid is null)
 begin
set @entryid=0;
end
 insert T_CRM_GUESTSTAFFENTRY(FID,FENTRYID,FSTAFFID,FSALEORGID,FSTAFFSTATUS) values({fid}, @entryid,{staffId},0,1)";
            // Errors are written to the log and swallowed, so the caller gets no sign of whether
            // the row was inserted.
            try
            {
                DBUtils.Execute(ctx, sql);
            }
            catch (Exception ex)
            {
                Logger.Error("CY_AddStaff", sql, ex);
            }
        }

        /// <summary>
        /// Returns four totals for one organization: cards with status 'C' created on the given
        /// day, all such cards, and the sum of FREALFILLINGAMOUNT for journal rows with op type 'A'
        /// that are not cancelled, counted once for that day and once for all time. An unparsable
        /// date returns Result false with a message instead of throwing.
        /// </summary>
        private ResponseInfo GetVipSummary(Context ctx, ContactInfo contactInfo)
        {
            IxbeNo.DE.Contracts.ResponseInfo responseInfo = new IxbeNo.DE.Contracts.ResponseInfo { Result = false, ReturnValue = string.Empty };
            long FOrgId = 0L;
            string FDateStr = string.Empty;
            string StartDate = string.Empty;
            string EndDate = string.Empty;
            int FTotalNewMembers = 0;
            int FTotalMembers = 0;
            decimal FTotalDayCharge = 0m;
            decimal FTotalCharge = 0m;
            contactInfo.PostData.HandleToken(filter =>
            {
                FOrgId = filter.GetValue<long>("FOrgId");
                FDateStr = filter.GetValue<string>("FDate");

            });
            // The date range is half-open: StartDate is the parsed day and EndDate is the
            // following day, so a value with a time of day still covers its whole calendar day.
            // Both are formatted with the current culture's short date pattern before they go into
            // the SQL.
            DateTime dateTime = new DateTime();
            if (DateTime.TryParse(FDateStr, out dateTime))
            {
                StartDate = dateTime.ToShortDateString();
                EndDate = dateTime.AddDays(1).ToShortDateString();
                // ISNULL makes each sum 0 when no journal rows match, so the totals are never
                // null; FOrgId is not checked here, so 0 simply queries organization 0.
                string sSql = $@"/*dialect*/declare @FTotalNewMembers int;
declare @FTotalMembers int;
declare @FTotalDayCharge decimal(23,10);
declare @FTotalCharge decimal(23,10);

select @FTotalNewMembers=COUNT(1)  from T_CRM_GUESTCARD where FCREATEORGID={FOrgId} and FDOCUMENTSTATUS='C' and FCREATEDATE >='{StartDate}' and FCREATEDATE<'{EndDate}';

select @FTotalMembers=COUNT(1)  from T_CRM_GUESTCARD where FCREATEORGID={FOrgId} and FDOCUMENTSTATUS='C' ;

select @FTotalDayCharge=ISNULL(sum(FREALFILLINGAMOUNT),0) from T_CRM_CARDJOURNALACCOUNT where FORGID={FOrgId}  and FISCANCELED=0 and FOPTYPE='A' and FCREATEDATE >='{StartDate}' and FCREATEDATE<'{EndDate}';

select @FTotalCharge=ISNULL(sum(FREALFILLINGAMOUNT),0) from T_CRM_CARDJOURNALACCOUNT where FORGID={FOrgId}  and FISCANCELED=0 and FOPTYPE='A'

select @FTotalNewMembers as FTotalNewMembers
,@FTotalMembers as FTotalMembers
,@FTotalDayCharge as FTotalDayCharge
,@FTotalCharge as FTotalCharge";

                DynamicObjectCollection TotalInfo =
                DBUtils.ExecuteDynamicObject(ctx,
                     sSql,
                     null, null, CommandType.Text);
                // The final SELECT always produces one row, so this guard only keeps the zero
                // defaults if no row comes back at all.
                if (TotalInfo.Count > 0)
                {
                    FTotalNewMembers = Convert.ToInt32(TotalInfo[0]["FTotalNewMembers"]);
                    FTotalMembers = Convert.ToInt32(TotalInfo[0]["FTotalMembers"]);
                    FTotalDayCharge = Convert.ToDecimal(TotalInfo[0]["FTotalDayCharge"]);
                    FTotalCharge = Convert.ToDecimal(TotalInfo[0]["FTotalCharge"]);
                }
                // The date is echoed back as it was sent, not in the reformatted form used for the
                // query.
                JSONObject json = new JSONObject();
                json.Add("FOrgId", FOrgId);
                json.Add("FDate", FDateStr);
                json.Add("FTotalNewMembers", FTotalNewMembers);
                json.Add("FTotalMembers", FTotalMembers);
                json.Add("FTotalDayCharge", FTotalDayCharge);
                json.Add("FTotalCharge", FTotalCharge);
                responseInfo.Result = true;
                responseInfo.ReturnValue = json;
            }
            else
            {
                responseInfo.Result = false;
                responseInfo.ReturnValue = $"传入时间错误!";
            }

            return responseInfo;
        }

    }//end class
}
