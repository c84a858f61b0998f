/*
 * Lets a member spend usable points on coupons from a batch rule that an enabled scheme calendar
 * entry offers on a given day. DoScoreExchangeCoupon reads the request and returns early when its
 * POS flow id is already journaled. It then loads the member card and calls GetScoreExchangeSchema
 * to find the matching rule row, with its limits and the member's earlier coupon count. After
 * checking the per-member, batch and score limits, it locks the card and, in one transaction,
 * updates the card, writes a journal row and the entry row built by GetSetConvertCouponEntry, and
 * distributes the coupons. The card lock list is released in a finally block, and a WeChat message
 * is queued when the card has a third-party id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;

using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.BusinessEntity.BusinessFlow;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;

using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.CRM;
using IxbeNo.DE.Core.Wechat;
using IxbeNo.DE.CRM.App.Core;
using Kingdee.BOS.Core;
using IxbeNo.DE.App.Core.Entry;
using IxbeNo.DE.SCM.ServiceHelper;
using Kingdee.BOS.App.Core;
using Newtonsoft.Json.Linq;

namespace IxbeNo.DE.App.Core.CRM
{
    public partial class CRMCoupouService : ICoupouService
    {
        // 兑换券数据结构
        private DataTable GetScoreExchangeSchema(Context ctx, int orgId, int guestId, DateTime date, string guestLevelId, string cardTypeId, string publicAppId = "")
        {
            // Placeholders: {0} extra select columns, {1} extra join, {2} org id, {3} date, {4}
            // extra where text, {5} the user's locale LCID. Enabled calendar entries for the date
            // are joined to audited, unforbidden conversion schemes, their coupon entries and
            // batch rules with medium '2' and kind '3'. A rule is kept when its enable type is
            // '2', or its type is '1' and its end time is not before today. Coupon type '4' with
            // FISNEW '1' gets comma-joined food ids and names from T_CRM_CouponExchangeFood, while
            // other rules get their single food. The include-food columns start empty and are
            // filled in after the query.
            var sql = "/*dialect*/select TSC.FUseOrgId, TSCE.FDate, TSCCE.FCOUPONGUESTLEVELID FGuestLevelId, TADE.FDATAVALUE FGuestLevelName, TSCCE.FCOUPONCARDTYPEID FCardTypeId,\r\n\t\t\t\t\t\t\t\t\t\tTADE1.FDATAVALUE FCardTypeName, TSCCE.FConsumeScore, tcbc.FNAME FCouponName, tcbc.FID FBatchRuleId,tcbc.FCouponMedium, tcbc.FCouponKind, tcbc.FCouponType,\r\n\t\t\t\t\t\t\t\t\t\ttcbc.FDenomination, FDiscRate\r\n, TCBC.FPublicAppId --公众号APPID\r\n, TCBC.FDiscAmt\r\n--,ISNULL(FCouponFoodId,0) FCouponFoodId\r\n--,ISNULL(FDL.FNAME,'') FoodName\r\n,(case when TCBC.FCOUPONTYPE='4' and  TCBC.FISNEW ='1' then (select \r\n\t\t\t\t\t\t\t\t\t\t\t\tFcouponFoodId = (\r\n\t\t\t\t\t\t\t\t\t\t\t\t\tSTUFF((select distinct ','+ CONVERT(varchar,au.FCOUPONFOODID) from T_CRM_CouponExchangeFood au\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\twhere au.FID=TCBC.FID\tfor xml path('')),1,1,''))\r\n\t\t\t\t\t\t\t\t\t\t\t\t)\r\n                    else convert(varchar,TCBC.FCOUPONFOODID) end ) as FCouponFoodId\r\n\r\n\r\n,(case when  TCBC.FCOUPONTYPE='4' and  TCBC.FISNEW ='1'  then (select\r\n\t\t\t\t\t\t\t\t\t\t\t\t\tFCouponFoodName = (STUFF((select  distinct ','+au.FNAME  \r\n\t\t\t\t\t\t\t\t\t\t\t\t\t                   from POS_FOODDEF_L au where au.FOODID in\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t   (select au.FCOUPONFOODID from T_CRM_CouponExchangeFood au\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t   \r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\twhere au.FID=TCBC.FID)  for xml path('')), 1,\t1,'')))\r\n                      else FDL.FNAME  end ) as FoodName\r\n,FMinOrderAmt,FMaxForEach,FBatchQty\r\n, ISNULL(FDistributedQty,0) FDistributedQty, TCBC.FEnableType, TCBC.FEndTime, ISNULL(TCBC.FDays, 0) FDays, TCBC.FPhoneShowName\r\n                                        ,ISNULL(TCBC.FRadioValidTypeGroup,0)  FRadioValidTypeGroup --是否动态日期(1固定日期,2动态日期)\r\n\t\t\t\t\t\t\t\t\t\t,ISNULL(TCBC.FRadioDynamicDateGroup,0) FRadioDynamicDateGroup --动态日期类别(1按天，2按周)\r\n\t\t\t\t\t\t\t\t\t\t,TCBC.FEffectWeek --每周几生效\r\n                                        ,TCBC.FPUBLISHDATE FPublishDate --发行日期\r\n                                        ,ISNULL(TCBC.FUntilStartDays, 0) FUntilStartDays--(领取后*天生效）\r\n\r\n                                        ,STUFF((select distinct ','+ CONVERT(varchar, au.FEXCEPTFOODGROUPID) from T_CRM_CouponBatchExceptFG au\r\n\t\t\t\t\t\t\t\t\t\twhere au.FID=tcbc.FID for xml path('')),1,1,'') FexceptFoodGroupId\r\n\r\n\t\t\t\t\t\t\t\t\t\t,STUFF((select distinct ','+ CONVERT(varchar, fk.FNUMBER) \r\n\t\t\t\t\t\t\t\t\t\tfrom T_CRM_CouponBatchExceptFG au\r\n\t\t\t\t\t\t\t\t\t\tleft join Pos_FoodKind fk on fk.FID=au.FEXCEPTFOODGROUPID\r\n\t\t\t\t\t\t\t\t\t\twhere au.FID=tcbc.FID\tfor xml path('')),1,1,'') FexceptFoodGroupNo\r\n\r\n\t\t\t\t\t\t\t\t\t\t,STUFF((select distinct ','+ CONVERT(varchar, fkl.FNAME) \r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\tfrom T_CRM_CouponBatchExceptFG au\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\tleft join Pos_FoodKind fk on fk.FID=au.FEXCEPTFOODGROUPID\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\tleft join POS_FOODKIND_L fkl on fkl.FID = fk.FID and fkl.FLOCALEID=2052\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\twhere au.FID=tcbc.FID\tfor xml path('')),1,1,'') FexceptFoodGroupName\r\n\t\t\t\t\t\t\t\t\t\t--fj 新加适用食品\r\n\t\t\t\t\t\t\t\t\t\t,'' FIncludeFoodGroupId\r\n\t\t\t\t\t\t\t\t\t\t,'' FIncludeFoodGroupNo\r\n\t\t\t\t\t\t\t\t\t\t,'' FIncludeFoodGroupName                                            \r\n\r\n\t\t\t\t\t\t\t\t\t\t{0}\r\n\t\t\t\t\t\t\t\t\t\tfrom T_CRM_SchemeCalendar TSC\r\n\t\t\t\t\t\t\t\t\t\tinner join T_CRM_SchemeCalendarEntry TSCE on TSCE.FID = TSC.FID and TSCE.FISENABLE='1'\r\n\t\t\t\t\t\t\t\t\t\tinner join T_CRM_SetConvertIntegral TSCI on TSCI.FID = TSCE.FCONVERTINTEGRALSCHEME  and TSCI.FDOCUMENTSTATUS='C' and TSCI.FFORBIDSTATUS='A'\r\n\t\t\t\t\t\t\t\t\t\tinner join T_CRM_SetConvertCouponEntry TSCCE on TSCCE.FID=TSCI.FID \r\n\t\t\t\t\t\t\t\t\t\tinner join T_CRM_CouponBatchCreate TCBC on TCBC.FID=TSCCE.FCOUPONID and TCBC.FDOCUMENTSTATUS='C' and TCBC.FFORBIDSTATUS='A'\r\n\t\t\t\t\t\t\t\t\t\t\tand FCOUPONMEDIUM='2' and FCOUPONKIND='3' and ((FENABLETYPE = '1' and FENDTIME >=  Convert(date, GETDATE(),101)) or FENABLETYPE = '2')\r\n\t\t\t\t\t\t\t\t\t\tinner join T_BAS_ASSISTANTDATAENTRY_L TADE on TADE.FENTRYID=TSCCE.FCOUPONGUESTLEVELID and TADE.FLOCALEID={5}\r\n\t\t\t\t\t\t\t\t\t\tinner join T_BAS_ASSISTANTDATAENTRY_L TADE1 on TADE1.FENTRYID=TSCCE.FCOUPONCARDTYPEID and TADE1.FLOCALEID={5}\r\n\t\t\t\t\t\t\t\t\t\tleft join POS_FOODDEF_L FDL on FDL.FOODID= FCOUPONFOODID and FDL.FLOCALEID={5}\r\n\t\t\t\t\t\t\t\t\t\t{1}\r\n\t\t\t\t\t\t\t\t\t\twhere TSC.FUSEORGID = {2} and TSC.FDOCUMENTSTATUS='C' and TSC.FFORBIDSTATUS='A'\r\n\t\t\t\t\t\t\t\t\t\tand TSCE.FDATE='{3}' \r\n\t\t\t\t\t\t\t\t\t\tand TSCI.FUSEORGID={2}\r\n\t\t\t\t\t\t\t\t\t\t{4}\r\n\t\t\t\t\t\t\t\t\t\t";
            // The org id is checked before any query runs. A value of zero or less throws the
            // invalid-params exception.
            if (orgId <= 0)
            {
                throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS, "");
            }
            var selfields = string.Empty;
            var joincondition = string.Empty;
            // FHadCount and FGuestId exist in the result only when guestId is positive. FHadCount
            // counts the guest's rows in T_CRM_COUPON per batch rule, and the left join turns
            // "none" into 0.
            if (guestId > 0)
            {
                selfields = ",ISNULL(A.FHadCount,0) FHadCount, ISNULL(A.FGuestId,0) FGuestId";
                joincondition = string.Format(@"left join (select count(0) FHadCount,FGuestId, FBATCHRULEID from T_CRM_COUPON  c 
								where c.FGuestID  = {0} 
								group by FGuestID, FBATCHRULEID) A on A.FBATCHRULEID = tcbc.FID", guestId);
            }
            var where = string.Empty;
            // Each filter is appended only when its value is non-empty. Single quotes are doubled
            // so that the value stays inside its SQL literal.
            if (!string.IsNullOrEmpty(guestLevelId))
            {
                where += string.Format("and TSCCE.FCOUPONGUESTLEVELID='{0}'", guestLevelId.Replace("'", "''"));
            }
            if (!string.IsNullOrEmpty(cardTypeId))
            {
                where += string.Format("and TSCCE.FCOUPONCARDTYPEID='{0}'", cardTypeId.Replace("'", "''"));
            }
            // With a public app id, rules bound to that app and rules with an empty app id are
            // both kept.
            if (!string.IsNullOrEmpty(publicAppId))
            {
                where += string.Format(" and (TCBC.FPUBLICAPPID='{0}' or TCBC.FPUBLICAPPID='')", publicAppId.Replace("'", "''"));
            }
            var ds = new DataTable();
            // The date goes into the quoted literal compared with TSCE.FDATE through
            // string.Format's default DateTime text. DoScoreExchangeCoupon passes
            // DateTime.Now.Date, so its time part is zero.
            var exchangeSet = DBUtils.ExecuteDataSet(ctx, string.Format(sql, selfields, joincondition, orgId, date, where, ctx.UserLocale.LCID));
            if (exchangeSet != null || exchangeSet.Tables.Count > 0)
            {
                // ds starts as an empty DataTable, so the row count check below still works when
                // no table is taken from the result.
                ds = exchangeSet.Tables[0];
            }

            if (ds.Rows.Count > 0)
            {
                // Every returned batch rule id is sent as one int-table parameter @FID, and the
                // query matches it through fn_StrSplit. A batch repeated across level or card type
                // rows does no harm, because EXISTS only tests membership.
                var exstring = new List<SqlParam> { new SqlParam("@FID", KDDbType.udt_inttable, ds.AsEnumerable().Select(r => (Convert.ToInt32(r["FBatchRuleId"]))).ToArray()) };
                // Each include row of T_CRM_CouponBatchIncludeFG is joined to POS_FOODDEF for its
                // number and to POS_FOODDEF_L for its name.
                var excludesql = @"select au.fid,au.FINCLUDEFOODGROUPID FIncludeFoodGroupId,fk.FNUMBER FIncludeFoodGroupNo,fkl.FNAME FIncludeFoodGroupName 
                from T_CRM_CouponBatchIncludeFG au
                left join POS_FOODDEF fk on fk.FOODID=au.FINCLUDEFOODGROUPID
                left join POS_FOODDEF_L fkl on fkl.FOODID = fk.FOODID and fkl.FLOCALEID=2052
                where EXISTS (SELECT 1 FROM TABLE(fn_StrSplit(@FID, ',',1)) B WHERE B.FID=au.FID)";
                var result = DBUtils.ExecuteDynamicObject(ctx, excludesql, null, null, System.Data.CommandType.Text, exstring.ToArray());
                // Include rows are grouped by batch id, and ids, numbers and names are joined with
                // commas. Each join walks the group in the same order, so item i of each list
                // belongs together. For example, rows (fid 7, id 11) and (fid 7, id 12) give
                // "11,12".
                var excludelist = result.GroupBy(p => new { fid = Convert.ToInt32(p["fid"]) }).Select(g =>
                new
                {
                    g.Key.fid,
                    FIncludeFoodGroupId = string.Join(",", (from k in g select k["FIncludeFoodGroupId"].ToString())),
                    FIncludeFoodGroupNo = string.Join(",", (from k in g select Convert.ToString(k["FIncludeFoodGroupNo"]))),
                    FIncludeFoodGroupName = string.Join(",", (from k in g select Convert.ToString(k["FIncludeFoodGroupName"]))),
                });
                // Every schema row gets the three include columns of its FBatchRuleId group. A row
                // with no include rows keeps empty strings.
                for (var i = 0; i < ds.Rows.Count; i++)
                {
                    if (excludelist != null || excludelist.Count() > 0)
                    {
                        var rt = excludelist.FirstOrDefault(p => p.fid == Convert.ToInt32(ds.Rows[i]["FBatchRuleId"]));
                        if (rt != null)
                        {
                            ds.Rows[i]["FIncludeFoodGroupId"] = rt.FIncludeFoodGroupId;
                            ds.Rows[i]["FIncludeFoodGroupNo"] = rt.FIncludeFoodGroupNo;
                            ds.Rows[i]["FIncludeFoodGroupName"] = rt.FIncludeFoodGroupName;
                        }
                        else
                        {
                            ds.Rows[i]["FIncludeFoodGroupId"] = "";
                            ds.Rows[i]["FIncludeFoodGroupNo"] = "";
                            ds.Rows[i]["FIncludeFoodGroupName"] = "";
                        }
                    }


                }

            }

            return ds;
        }
       
        /// <summary>
        /// 执行积分兑换
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="contactInfo">参数Json信息：
        /// {
        ///		FOrgId:0,	//营业组织
        /// 	"FQty":0,	//兑换数量
        ///		"FGuestCardNo":"",  //会员卡卡号
        /// 	"FBatchRuleId":0,   //券规则Id
        /// 	FPOSFlowId:""  //第三方订单编号
        /// }
        /// </param>
        private ResponseInfo DoScoreExchangeCoupon(Context ctx, ContactInfo contactInfo)
        {
            // The response starts as a failure. It becomes true either on a duplicate flow id or
            // after a completed exchange.
            var responesObj = new ResponseInfo { Result = false, ReturnValue = string.Empty };
            int orgId = 0;
            int qty = 0;
            int batchRuleId = 0;
            string guestCardNo = string.Empty;
            string FPOSFlowId = string.Empty;
            string publicAppId = "";
            string publicName = "";

            // HandleToken hands the parsed request to the callback, which copies its fields into
            // the locals. FPublicAppId and FPublicName are optional and are not validated below.
            contactInfo.PostData.HandleToken(filter =>
            {
                orgId = filter.GetValue<int>("FOrgId");
                qty = filter.GetValue<int>("FQty");
                guestCardNo = filter.GetValue<string>("FGuestCardNo");
                batchRuleId = filter.GetValue<int>("FBatchRuleId");
                FPOSFlowId = filter.GetValue<string>("FPOSFlowId");
                publicAppId = filter.GetValue<string>("FPublicAppId");
                publicName = filter.GetValue<string>("FPublicName");
            });
            // Org id, quantity, card number, batch rule id and POS flow id are all required, and
            // any missing or non-positive value throws.
            if (orgId <= 0 || qty <= 0 || string.IsNullOrEmpty(guestCardNo) || batchRuleId <= 0 || string.IsNullOrEmpty(FPOSFlowId))
            {
                throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS, "");
            }

            // The lock covers only this existence check. When a journal with this POS flow id, org
            // and type value already exists, the call returns Result true with ReturnValue "1" and
            // does not exchange again.
            lock (consumeCardlockObj)
            {
                // The same value is written to jnlModel.FBillTypeID below, so this check finds
                // journals that this method creates.
                if (cardJournalService.FPosFlowIdIsExists(ctx, FPOSFlowId, orgId, "733971a9abc740f883600e879f79fb59"))
                {
                    responesObj.Result = true;
                    responesObj.ReturnValue = "1";
                    return responesObj;
                }
            }

            var lockCards = new List<long>();

            #region 获取会员卡信息

            // The card is looked up by its FNUMBER, with quotes doubled, and the first match is
            // used.
            var guestCards = MembershipService.GetGuestCardObject(ctx, orgId, string.Format(" and t.FNUMBER in ('{0}')", guestCardNo.Replace("'", "''")));
            var guestCard = guestCards.Count > 0 ? guestCards[0] : null;
            if (guestCard == null)
            {
                throw new CustomerException(MessageHelper.ERROR_MEMBERNOTFOUND, "");
            }
            // The card status is verified before anything else. Level and card type are required
            // because both filter the schema query.
            CardCommon.VerifyCardStatus(guestCard);
            if (guestCard["FLevelId"] == null || guestCard["FCardTypeId"] == null)
            {
                throw new Exception("该卡无对应的客户级别或卡类别信息！");
            }
            #endregion

            // The schema for today is queried with the card's guest, level and card type, and with
            // no public app filter. The row for the requested batch rule is then picked out of it.
            var couponBatchSouce = GetScoreExchangeSchema(ctx, orgId, Convert.ToInt32(guestCard["FGuestId"]), DateTime.Now.Date, guestCard["FLevelId"].ToString(), guestCard["FCardTypeId"].ToString());
            // When the rule appears in several rows, the first one is used.
            var fitler = couponBatchSouce.Select(string.Format("FBatchRuleId={0}", batchRuleId)).FirstOrDefault();
            if (fitler == null)
            {
                throw new Exception("无对应的积分兑换规则");
            }
            // The checks run in a fixed order. With FMaxForEach 5, FHadCount 3 and qty 3, 3 > 2
            // fails the per-member limit. With FBatchQty 100, 98 already distributed and qty 3,
            // the batch check fails. With FConsumeScore 50 and qty 3, 150 points are needed, so a
            // balance of 120 fails the score check.
            var scoreBalance = Convert.ToDecimal(guestCard["FUsableTotalScore"]);
            var consumeScore = Convert.ToInt32(fitler["FConsumeScore"]);
            var maxForEach = Convert.ToInt32(fitler["FMaxForEach"]);
            var hadcount = Convert.ToInt32(fitler["FHadCount"]);
            if (qty > maxForEach - hadcount)
            {
                throw new Exception("兑换次数已用完!");
            }
            // The query already turns a null FDistributedQty into 0 through ISNULL.
            var qtyExchanged = fitler["FDistributedQty"] == null ? 0 : Convert.ToInt32(fitler["FDistributedQty"]);
            if (qty > Convert.ToInt32(fitler["FBatchQty"]) - qtyExchanged)
            {
                throw new Exception("剩余券数量不足!");
            }

            if (qty * consumeScore > scoreBalance)
            {
                throw new Exception("当前积分不足!");
            }

            try
            {
                #region 操作初始化
                long guestCardID = Convert.ToInt64(guestCard["FGuestCardId"]);
                // lockCards is passed by ref, and the finally block hands that list to
                // DeleteNetworkCtrl. That call still runs when a later step throws.
                MembershipService.LockCard(ctx, guestCardNo, guestCardID, ref lockCards);

                decimal curtBalanceOld = Convert.ToDecimal(guestCard["FCurrentBalance"]);
                decimal presentBalanceOld = Convert.ToDecimal(guestCard["FPresentBalance"]);
                decimal principalBalanceOld = Convert.ToDecimal(guestCard["FPrincipalBalance"]);

                decimal totalScoreOld = Convert.ToDecimal(guestCard["FAccumulativeTotalScore"]);
                decimal pledgeAmount = Convert.ToDecimal(guestCard["FPledgeAmount"]);
                JournalEntry jnlModel = new JournalEntry();
                // The journal FID and bill number both come from the sequence helper for
                // CRM_UseConvertIntegral.
                CardJournalSequence seqModel = CardJournalSequenceAndBillNoHelper.GetCardJournalSequences(ctx, CardJournalType.CRM_UseConvertIntegral);
                jnlModel.FID = seqModel.FID;

                jnlModel.FBillNo = seqModel.FBillNo;
                jnlModel.FBillTypeID = "733971a9abc740f883600e879f79fb59";
                jnlModel.FOpType = "D";
                jnlModel.FPOSFlowId = FPOSFlowId;
                jnlModel.FPOSBillNo = string.Empty;
                jnlModel.FDate = DateTime.Now;
                jnlModel.FOrgID = orgId;
                jnlModel.FSerialNo = guestCard["FSerialNo"].ToString();        //卡操作交易编码
                jnlModel.FGuestID = Convert.ToInt32(guestCard["FGuestId"]);      //客户id
                jnlModel.FGuestCardID = guestCardID;      //卡id
                jnlModel.FCardNumber = guestCardNo;       //卡编码
                CurrencyInfo ci = commonService.GetDefCurrencyInfo(ctx, orgId, 0);
                jnlModel.FSettleCurrID = ci.SettleCurrID;    //结算币别
                jnlModel.FExchangeTypeID = ci.ExchangeTypeID; //汇率类型
                jnlModel.FReceiptTime = DateTime.Now;       //实际操作时间
                jnlModel.FReceiptUserID = (int)ctx.UserId;      //实际操作人
                jnlModel.FOpSourceType = '2';      //操作来源
                jnlModel.FReceiptID = 0;            //产生的实收ID
                jnlModel.FLastCurrentBalance = curtBalanceOld;      //原充值本金
                jnlModel.FLastPresentBalance = presentBalanceOld;      //原赠送金额
                jnlModel.FLastPrincipalBalance = principalBalanceOld;   //原现金
                // Both the last total score and the last accumulative score take the card's
                // FAccumulativeTotalScore.
                jnlModel.FLastTotalScore = totalScoreOld;        //原总积分
                jnlModel.FLastAccumulativeTotalScore = totalScoreOld;        //原累计总积分
                jnlModel.FLastUsableTotalScore = scoreBalance;   //原可用积分
                jnlModel.FRealFillingAmount = 0;        //实充金额
                jnlModel.FReceiptAmount = 0;        //应充金额
                jnlModel.FDirectionID = "4";      //操作余额方向
                jnlModel.FPresentAmount = 0;        //赠送百分比
                jnlModel.FPresentRate = 0;        //赠送充值倍率
                jnlModel.FStoreAmount = 0;        //充值金额
                // The money balances are copied unchanged, and only the usable score moves. For
                // example, usable 500, qty 2 and FConsumeScore 100 give FUsableTotalScore 300 and
                // FDeductionDecimal 200.
                jnlModel.FCurrentBalance = jnlModel.FLastCurrentBalance;      //卡本金余额						
                jnlModel.FPresentBalance = jnlModel.FLastPresentBalance;      //赠送金额					
                jnlModel.FPrincipalBalance = jnlModel.FLastPrincipalBalance;   //现金余额	
                jnlModel.FPointDecimal = 0;       //获得积分				
                jnlModel.FPointRate = 0;       //积分比率			
                jnlModel.FTotalScore = jnlModel.FLastTotalScore;         //总积分: 统计FTotalScore=FUsableTotalScore
                jnlModel.FAccumulativeTotalScore = jnlModel.FLastAccumulativeTotalScore;         //累计总积分: 累计
                jnlModel.FUsableTotalScore = jnlModel.FLastUsableTotalScore - qty * consumeScore;   //可用总积分
                jnlModel.FDeductionDecimal = qty * consumeScore;  //抵扣积分
                jnlModel.FUserID = (int)ctx.UserId;           //操作人
                jnlModel.FShopDay = DateTime.Now.Date;        //营业日
                jnlModel.FAbstract = string.Empty;      //备注
                jnlModel.FUserToken = contactInfo.UserToken;    // 操作来源账号
                jnlModel.FCouponId = 0;
                jnlModel.FCouponQty = 0;

                // cardModel carries the journal's new balances and the FVersion loaded with the
                // card. The card update inside the transaction is built from it.
                CardEntry cardModel = new CardEntry();
                cardModel.FID = guestCardID;
                cardModel.FCurrentBalance = jnlModel.FCurrentBalance;      //卡本金余额						
                cardModel.FPresentBalance = jnlModel.FPresentBalance;      //赠送金额
                cardModel.FPrincipalBalance = jnlModel.FPrincipalBalance;   //现金余额
                cardModel.FTotalScore = jnlModel.FAccumulativeTotalScore;             //总积分
                cardModel.FAccumulativeTotalScore = jnlModel.FAccumulativeTotalScore; //累计总积分
                cardModel.FUsableTotalScore = jnlModel.FUsableTotalScore;      //可用积分	
                cardModel.FPresentAmount = 0;       //赠送百分比
                cardModel.FStoreAmount = 0;       //充值金额
                cardModel.FPrincipalAmount = 0;       //本金余额
                cardModel.FPledgeAmount = pledgeAmount;      //押金金额
                cardModel.FUnInvoicedAmount = cardModel.FUnInvoicedAmount;    //不开发票余额
                cardModel.FVersion = Convert.ToInt32(guestCard["FVersion"]);
                #endregion
                // One entry id is drawn for the single T_CRM_UseConvertCouponEntry row written
                // below.
                var entryIds = new SequenceReader(ctx).GetSequence<long>("CRM_UseConvertCouponEntry", 1).ToArray();

                //发放的兑换券信息
                List<string> fids = new List<string>();
                List<string> numbers = new List<string>();

                // The card update must affect exactly one row. Otherwise ERROR_ACCOUNTCHANGED is
                // thrown before Complete, so nothing in the scope is committed.
                using (var txScope = new KDTransactionScope(System.Transactions.TransactionScopeOption.Required))
                {
                    //修改并保存会员卡总积分信息
                    if (1 != DBUtils.ExecuteBatch(ctx, new List<SqlObject>() { cardJournalService.GetCardSqlObject(cardModel) })) { throw new CustomerException(MessageHelper.ERROR_ACCOUNTCHANGED, ""); }
                    // The journal row and the entry row go in one batch. The entry links the
                    // journal FID to the batch rule, the points per coupon, the quantity and the
                    // total.
                    DBUtils.ExecuteBatch(ctx, new List<SqlObject>() { cardJournalService.GetCardJournalSqlObject(jnlModel), GetSetConvertCouponEntry(entryIds[0], jnlModel.FID, batchRuleId, consumeScore, qty) });
                    // Coupons are distributed against the journal id cast to int. The FID and
                    // FCouponNo of each returned coupon are collected for the response.
                    var coupons = couponService.DistributeCouponToGuest(ctx, batchRuleId, qty, guestCardNo, (int)jnlModel.FID, publicAppId, publicName);
                    foreach (var coupon in coupons)
                    {
                        fids.Add(Convert.ToString(coupon["FID"]));
                        numbers.Add(Convert.ToString(coupon["FCouponNo"]));
                    }
                    // Complete is reached only after the card update, the journal, the entry and
                    // the distribution have all succeeded. Any exception before it leaves the
                    // scope uncommitted.
                    txScope.Complete();
                }

                // The response reports balances from jnlModel: the old and new usable score and
                // the deduction, plus the coupon ids and numbers as comma-joined strings.
                responesObj.Result = true;
                responesObj.ReturnValue = new
                {
                    FOrgId = orgId,
                    FPOSFlowId = FPOSFlowId,
                    FGuestCardId = guestCardID,
                    FGuestCardNo = guestCardNo,
                    FCurrentBalance = jnlModel.FCurrentBalance,
                    FPrincipalBalance = jnlModel.FPrincipalBalance,
                    FPresentBalance = jnlModel.FPresentBalance,
                    FLastUsableTotalScore = jnlModel.FLastUsableTotalScore,  //原可用总积分
                    FDeductionDecimal = jnlModel.FDeductionDecimal,  //抵扣积分
                    FUsableTotalScore = jnlModel.FUsableTotalScore,  //可用总积分
                    FCouponIds = string.Join(",", fids),//证券ids
                    FCouponNumbers = string.Join(",", numbers)
                };

                //消息推送
                if (guestCard["FThirdPartyId"] != null && !string.IsNullOrEmpty(guestCard["FThirdPartyId"].ToString()))
                {
                    // The message says how many coupons were exchanged and carries the deducted
                    // points as its value.
                    var msg = new WechatTemplateMessage()
                    {
                        ntype = (int)NoticeMessageType.INTEGRAL,
                        incode = guestCard["FThirdPartyId"].ToString(),
                        itype = (int)IntegralMessageType.INTEGRAL_COUPON_TYPE,
                        value = jnlModel.FDeductionDecimal,
                        shopname = string.Format("您兑换了{0}张优惠券", qty)
                    };
                    // The queued delegate captures ctx and msg, so the message is posted outside
                    // this request's flow.
                    WechatMessageQueue.Instance.EnqueueItem(() =>
                    {
                        WechatManager.Instance.PostMessage(ctx, msg);
                    });
                }
            }
            finally
            {
                // This runs whether the exchange succeeded, returned a response, or threw after
                // the checks above.
                netWorkCtrl.DeleteNetworkCtrl(ctx, lockCards, NetCtrlCode);
            }
            return responesObj;
        }

        // 获取兑换积分对应语句
        private SqlObject GetSetConvertCouponEntry(long entryId, long journalId, int couponBatchRuleId, int consumeScore, int qty)
        {
            // The insert is built as literal text with no parameters. FID is the journal id,
            // FEntryID is the sequence entry id, and FSeq is always 1. FTOTALCONSUMESCORE is
            // consumeScore times qty, for example 100 × 2 = 200.
            var sql = string.Empty;
            sql += string.Format(@"/*dialect*/insert into T_CRM_UseConvertCouponEntry(FID, FEntryID, FCOUPONID, FCONSUMESCORE,FCouponQty,FTOTALCONSUMESCORE, FSeq)
										values({0},{1}, {2}, {3},{4},{5},1);",
                journalId, entryId, couponBatchRuleId, consumeScore, qty, consumeScore * qty);

            return new SqlObject(sql, new List<SqlParam>());
        }
    }

}
