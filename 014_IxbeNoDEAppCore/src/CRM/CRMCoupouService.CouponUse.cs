/*
 * Handles coupon operations for the CRM service: issuing a batch by rule, passing a coupon from
 * one guest to another, using a coupon or undoing its use, building batch update statements for
 * use, and reading use records and score-exchange schemes. Each private handler reads its inputs
 * from the contact's PostData through HandleToken, checks them, runs SQL through DBUtils and
 * returns a ResponseInfo whose Result flag and ReturnValue carry the outcome, a message or data.
 * Some failures come back inside ResponseInfo and others are thrown as CustomerException or
 * Exception, so callers must handle both. The two public GetUseCouponSqlObject overloads only
 * build a parameterised update and leave running it to the caller.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.CRM;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace IxbeNo.DE.App.Core.CRM
{
    /// <summary>
    /// 优惠券服务
    /// </summary>
    public partial class CRMCoupouService : ICoupouService
    {
  
        /// <summary>
        /// Issues the coupons of one batch rule by running the CreateCupon stored procedure, but
        /// only after the rule's row is found in T_CRM_CouponBatchCreate. ReturnValue carries a
        /// success or "rule not found" message.
        /// </summary>
        private ResponseInfo CreateCouponProcess(Context ctx, ContactInfo contactInfo)
        {
            var resultInfo = new ResponseInfo() { Result = false, ReturnValue = string.Empty };

            Logger.Info("CY_CreateCouponProcess", KDObjectConverter.SerializeObject(contactInfo));

            var ruleId = 0;
            // ruleId stays 0 when FBatchRuleId is absent from the posted data, so the lookup below
            // then searches for FID=0.
            contactInfo.PostData.HandleToken(filter =>
            {
                ruleId = filter.GetValue<int>("FBatchRuleId");
            });

            var sql = string.Format("/*dialect*/select *  from  T_CRM_CouponBatchCreate where FID={0}; ", ruleId);
            var result = DBUtils.ExecuteDynamicObject(ctx, sql);
            if (result.Count > 0)
            {
                // Even when a row with FID 0 exists, rule id 0 is refused with the same "not
                // found" message as a missing row.
                if (ruleId == 0)
                {
                    resultInfo.Result = false;
                    resultInfo.ReturnValue = "券规则ID不存在!";
                }
                else
                {
                    sql = string.Format("EXEC CreateCupon {0}", ruleId);

                    // A failure in the stored procedure is logged and not rethrown. The caller
                    // then gets Result false with an empty ReturnValue, unlike the "not found"
                    // paths, which carry a message.
                    try
                    {
                        DBUtils.Execute(ctx, sql);

                        resultInfo.Result = true;
                        resultInfo.ReturnValue = "发券成功!";
                    }
                    catch (Exception ex)
                    {
                        resultInfo.Result = false;
                        Logger.Error("Coupon/createprocess", string.Format("执行CreateCupon存储过程失败：FBatchRuleId={0}", ruleId), ex);
                    }
                }
            }
            else
            {
                resultInfo.Result = false;
                resultInfo.ReturnValue = "券规则ID不存在!";
            }

            return resultInfo;
        }

        /// <summary>
        /// 云兼客户券转赠
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contact"></param>
        /// <returns></returns>
        private ResponseInfo ForwardCoupon(Context ctx, ContactInfo contact)
        {
            // The result stays false with an empty message unless the final ownership update
            // changes at least one row. Every earlier failure returns its own ResponseInfo.
            var result = new ResponseInfo() { Result = false, ReturnValue = string.Empty };

            //券编号
            string couponNo = string.Empty;
            int couponId = 0;
            int sourceGuestId = 0, forwardGuestId = 0;

            contact.PostData.HandleToken(filter =>
            {
                couponId = filter.GetValue<int>("FCouponId");
                couponNo = filter.GetValue<string>("FCouponNo");
                sourceGuestId = filter.GetValue<int>("FGuestId");
                forwardGuestId = filter.GetValue<int>("ForwardGuestId");
            });

            // && binds tighter than ||. The request is refused when either guest id is not
            // positive, or when the coupon id is not positive and the number is empty as well. For
            // example, couponId 0 with couponNo "C1" passes, and the coupon is then looked up by
            // number.
            if (sourceGuestId <= 0 || forwardGuestId <= 0 || couponId <= 0 && string.IsNullOrEmpty(couponNo))
            {
                return new ResponseInfo { Result = false, ReturnValue = "参数错误。" };
            }

            //转赠者 是否该券的所有者
            var sql = @"/*dialect*/ select FIsOutdated, A.FCanForward, A.FID,A.FNumber FCouponNo,
										FCouponMedium,FFetchStatus,FDistributeStatus,FUseStatus,A.FGuestId 	,ForwardFromGuestId
										from T_CRM_Coupon A  where {0} and FGuestId={1} ";

            // A positive coupon id takes priority over the number. numberParam is passed in both
            // cases and is simply unused when the filter is on FID.
            var where = couponId <= 0 ? " FNumber=@FNumber " : string.Format(" FID={0} ", couponId);
            var numberParam = new SqlParam("@FNumber", KDDbType.String, couponNo ?? string.Empty);
            var exists = DBUtils.ExecuteDynamicObject(ctx, string.Format(sql, where, sourceGuestId), null, null, CommandType.Text, numberParam);
            // Matching FGuestId to the source guest makes ownership part of the lookup. A coupon
            // owned by someone else looks the same as a missing coupon.
            if (exists.Count <= 0)
            {
                return new ResponseInfo { Result = false, ReturnValue = string.Format("当前客户:{0}名下找不到无此券:{1}。", sourceGuestId, couponId <= 0 ? couponNo : couponId + "") };
            }

            var row = exists[0];
            // Every failed condition is added to this text, so the caller sees all the reasons
            // together rather than only the first.
            var sb = string.Empty;

            if (row["FCanForward"].ToString() == "0")
            {
                sb += "该券不能被转赠。\r\n ";
            }
            if (row["FUseStatus"].ToString() == "B")
            {
                sb += "该券已使用，不能转赠。\r\n ";
            }
            if (row["FIsOutdated"].ToString() == "1")
            {
                sb += "该券已过期，不能转赠。 \r\n ";
            }
            if (row["FCouponMedium"].ToString() != "2")
            {
                sb += "该券不是电子券，不能转赠。 \r\n ";
            }
            // A coupon that arrived by transfer keeps the giver in ForwardFromGuestId and cannot
            // be passed on again. As a result, a coupon changes owner by transfer at most once.
            if (int.Parse(row["ForwardFromGuestId"].ToString()) > 0)
            {
                sb += "由其他用户转赠的券，不能再次转赠。 \r\n";
            }

            if (!string.IsNullOrEmpty(sb))
            {
                return new ResponseInfo { Result = false, ReturnValue = sb };
            }


            //转赠目标的会员必须存在
            sql = string.Format(@"/*dialect*/ select 1 from T_CRM_GUEST where FID={0} ;", forwardGuestId);
            // ExecuteScalar is given false as its default, so a missing guest row reads as not
            // existing.
            var exsits = DBUtils.ExecuteScalar(ctx, sql, false);
            if (!exsits)
            {
                return new ResponseInfo() { Result = false, ReturnValue = string.Format("转赠的会员不存在：{0}.", forwardGuestId) };
            }

            //累计接收的次数不能超过系统设置的最大领用次数。
            sql = string.Format(@"/*dialect*/ select FBATCHRULEID from T_CRM_Coupon where {0} ;",
                                couponId <= 0 ? " FNumber=@FNumber " : string.Format(" FID={0} ", couponId));

            var couponRuleId = -1;
            // The rule id is read again with the same FID-or-number filter as the ownership
            // lookup. It falls back to 0 when no value is found.
            couponRuleId = DBUtils.ExecuteScalar(ctx, sql, 0, numberParam);

            // Counts coupons of this rule that the recipient holds now, plus those the recipient
            // has already passed to others. For example, a recipient holding one and having given
            // away one counts as 2.
            sql = string.Format(@"/*dialect*/select COUNT(1) from T_CRM_Coupon where FBATCHRULEID={0} and  (FGuestID={1} or ForwardFromGuestId={1} ) ;",
              couponRuleId,
              forwardGuestId);

            var existCount = DBUtils.ExecuteScalar(ctx, sql, 0);

            sql = string.Format(@"/*dialect*/ select FMAXFOREACH from T_CRM_CouponBatchCreate where FID={0}", couponRuleId);

            var maxCount = DBUtils.ExecuteScalar(ctx, sql, 0);
            // With FMAXFOREACH 2 and a count of 2, the transfer is refused. If the rule has no
            // FMAXFOREACH value, maxCount falls back to 0, so any count, even 0, is refused.
            if (existCount >= maxCount)
            {
                return new ResponseInfo() { Result = false, ReturnValue = string.Format("接收券会员不符合条件：{0}.", forwardGuestId) };
            }


            //完成券的转赠
            sql = string.Format(@"/*dialect*/ update T_CRM_COUPON set FGuestID={0}, ForwardFromGuestId={1} where FID={2}",
                forwardGuestId, sourceGuestId, int.Parse(row["FID"].ToString()));

            // The update targets the FID taken from the ownership row, so it works the same
            // whether the caller gave an id or a number. The source guest is written into
            // ForwardFromGuestId.
            var rusultRows = DBUtils.Execute(ctx, sql);
            if (rusultRows > 0)
            {
                result.Result = true;
                result.ReturnValue = "转赠成功。";
            }

            return result;
        }

        /// <summary>
        /// 优惠券使用
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        private ResponseInfo UseCoupon(Context ctx, ContactInfo contact)
        {
            // FOpState "2" undoes an earlier use of the coupon. Any other value, including a
            // missing one, marks it used. The outcome message depends only on whether the final
            // update changed rows. Failed checks are thrown instead of returned.
            var result = new ResponseInfo() { Result = false, ReturnValue = string.Empty };
            long orgId = 0;
            string couponNo = String.Empty;
            string wechatPublicName = String.Empty;
            string opState = string.Empty;
            string flowId = string.Empty;
            String channel = "";

            contact.PostData.HandleToken(filter =>
            {
                orgId = filter.GetValue<long>("FOrgId");
                opState = filter.GetValue<string>("FOpState");
                couponNo = filter.GetValue<string>("FCouponNo");
                flowId = filter.GetValue<string>("FPosFlowId");
                channel = filter.GetValue<string>("FCouponUseChannel");
            });

            // Missing inputs are thrown as a CustomerException rather than returned as a failed
            // ResponseInfo.
            if (orgId <= 0 || string.IsNullOrEmpty(couponNo))
            {
                throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS);
            }
            var table = GetCoupon(ctx, 0, couponNo);
            if (table.Rows.Count <= 0)
            {
                throw new CustomerException(MessageHelper.ERROR_COUPONNOTFOUND);
            }
            // Only the first row returned for the coupon number is checked.
            var row = table.Rows[0];

            var sbExc = new StringBuilder();

            string sql = string.Empty;
            int rusultRows = 0;

            if (opState == "2")
            {
                if ("A" == row["FUseStatus"].ToString())
                {
                    sbExc.AppendLine("券未使用过。");
                }

                // FAllowUseOrgId is split on runs of non-digits and each piece is compared as a
                // whole to the org id. For example, "100,200;300" gives 100, 200 and 300, so org
                // 200 matches and org 20 does not.
                if (!Regex.Split(row["FAllowUseOrgId"].ToString(), @"\D+").Contains(orgId.ToString()))
                {
                    sbExc.AppendLine("当前组织不属于券的可使用组织。");
                }
                // Failed checks for the undo are gathered and thrown together as a plain
                // Exception, with one message per line.
                if (sbExc.Length > 0)
                {
                    throw new Exception(sbExc.ToString());
                }

                // The undo resets the use status to A and clears the flow id, use time, use org
                // and user, setting the channel back to '0'.
                sql = @"/*dialect*/ update T_CRM_COUPON set FUseStatus='A',FPosFlowId='',FUSETIME=null,FUSEORGID=0,FUSERID=0,FCouponUseChannel='0'   where FNumber in (@FNumber);";
                rusultRows = DBUtils.Execute(ctx, sql, new List<SqlParam> { new SqlParam("@FNumber", KDDbType.String, couponNo) });
            }
            else
            {
                #region 检查

                // Each check below adds a line to sbExc. They all run before anything is thrown,
                // so one exception lists every reason.
                if (System.Convert.ToInt16(row["FIsOutDated"]) == 1)
                {
                    sbExc.AppendLine("券已过期。");
                }

                if ("B" != row["FDistributeStatus"].ToString())
                {
                    sbExc.AppendLine("券必须是已发放状态。");
                }

                if ("B" == row["FUseStatus"].ToString())
                {
                    sbExc.AppendLine("券已使用。");
                }

                if (!Regex.Split(row["FAllowUseOrgId"].ToString(), @"\D+").Contains(orgId.ToString()))
                {
                    sbExc.AppendLine("当前组织不属于券的可使用组织。");
                }

                // Only coupons flagged FUSEBYSHARE = 1 need enough shares. For example, FSHARENUM
                // 2 against FUseByShareNum 3 blocks use.
                if (row["FUSEBYSHARE"].ToString() == "1" && Convert.ToInt32(row["FSHARENUM"]) < Convert.ToInt32(row["FUseByShareNum"]))
                {
                    sbExc.AppendLine("券未达分享次数。");
                }

                // Both bounds are cut to whole days. The window runs from midnight on the publish
                // day up to, but not including, midnight after the end day, so the whole end day
                // is still valid.
                DateTime publishDate = Convert.ToDateTime(row["FPublishDate"]);
                string startDate = publishDate.ToString("yyyy-MM-dd");

                DateTime endDate = Convert.ToDateTime(row["FEndTimeStr"]);
                string endDay = endDate.ToString("yyyy-MM-dd");

                if (System.DateTime.Now >= Convert.ToDateTime(startDate) && System.DateTime.Now < Convert.ToDateTime(endDay).AddDays(1))
                {

                }
                else
                {
                    sbExc.AppendLine("券不在使用的有效期!");
                }

                if (sbExc.Length > 0)
                {
                    throw new Exception(sbExc.ToString());
                }
                #endregion

                #region 券当天允许使用次数不为0时检查当天是否使用过

                // Looks up the coupon's guest, batch rule and daily maximum, then returns how many
                // more uses remain today. When FMaxUseByDay is 0 it returns 1, meaning no daily
                // limit. Otherwise it subtracts the guest's coupons of the same rule with status B
                // and a use time on today's date. For example, a maximum of 2 with 2 used today
                // gives 0.
                string sqlIsCheck = @"/*dialect*/declare  @GuestId int ;
            declare  @MaxUseByDay int;
            declare  @BathId int;
            select @GuestId=t.FGuestID ,@BathId=t.FBATCHRULEID,@MaxUseByDay=tcb.FMaxUseByDay   from  T_CRM_Coupon t left join T_CRM_CouponBatchCreate tcb on  t.FBATCHRULEID = tcb.FID  where t.FNUMBER=@FNumber;
            select ( case when @MaxUseByDay=0 then 1 else   @MaxUseByDay-count(1) end) as num from T_CRM_Coupon tcc where tcc.FGuestID=@GuestId and tcc.FBATCHRULEID=@BathId  and  tcc.FUSESTATUS='B' and  DATEDIFF(d,tcc.FUSETIME,GETDATE())=0";

                int isCheck = DBUtils.ExecuteScalar<int>(ctx, sqlIsCheck, 0, new SqlParam("@FNumber", KDDbType.String, couponNo));
                // A result of 0 or below means the daily allowance is used up, so the coupon is
                // refused.
                if (isCheck < 0 || isCheck == 0)
                {
                    throw new CustomerException(MessageHelper.ERROR_COUPONUSENUM);
                }

                #endregion

                // The use time and org id are placed into the SQL text, and the user comes from
                // the context. The flow id, channel and number are bound as parameters, with null
                // flow id or channel stored as empty text.
                sql = string.Format(@"/*dialect*/ update T_CRM_COUPON set FUseStatus='B',FPosFlowId=@FPosFlowId,FUSETIME='{0}',FUSEORGID={1},FUSERID={2},FCouponUseChannel=@FCouponUseChannel  where FNumber in (@FNumber);",
                   DateTime.Now, orgId, ctx.UserId);
                rusultRows = DBUtils.Execute(ctx, sql, new List<SqlParam>
                {
                    new SqlParam("@FNumber", KDDbType.String, couponNo),
                    new SqlParam("@FPosFlowId", KDDbType.String, flowId ?? string.Empty),
                    new SqlParam("@FCouponUseChannel", KDDbType.String, channel ?? string.Empty)
                });
            }


            // Zero changed rows, for example when no coupon row has that number, give Result false
            // with a failure message rather than an exception.
            if (rusultRows > 0)
            {
                result.Result = true;
                result.ReturnValue = "操作成功。";
            }
            else
            {
                result.Result = false;
                result.ReturnValue = "操作失败。";
            }

            return result;
        }

        /// <summary>
        /// 用券及使用组织相关信息
        /// </summary>
        /// <param name="couponNos"></param>
        /// <param name="userId"></param>
        /// <param name="userOrgId"></param>
        /// <returns></returns>
        public SqlObject GetUseCouponSqlObject(List<string> couponNos, int userId, long userOrgId, DateTime useTime)
        {
            // Returns null for a null or empty list, so callers must check before running the
            // result. This overload marks the listed coupons used by the given user and org at the
            // given time.
            if (couponNos == null || couponNos.Count <= 0)
            {
                return null;
            }
            // userId, userOrgId and useTime are placed into the SQL text. Only the coupon numbers
            // are bound as parameters.
            var strSql = string.Format(@"/*dialect*/ update T_CRM_COUPON set FUseStatus='B',FUSERID={0},FUSEORGID={1},FUSETIME='{2}' ",
                userId,
                userOrgId, useTime);
            var whereSql = new StringBuilder("where FNUMber in ( ");

            var paraList = new List<SqlParam>();
            // Builds one numbered parameter per coupon number, with commas only between them. Two
            // numbers give "where FNUMber in ( @FNumber0,@FNumber1)".
            for (var i = 0; i < couponNos.Count; i++)
            {
                var para = string.Format("@FNumber{0}", i);
                whereSql.Append(para);
                if (i < couponNos.Count - 1)
                {
                    whereSql.Append(",");
                }
                paraList.Add(new SqlParam(para, KDDbType.String, couponNos[i]));
            }
            whereSql.Append(")");

            return new SqlObject(strSql + whereSql, paraList);
        }


        /// <summary>
        /// 用券及使用组织相关信息
        /// </summary>
        /// <param name="couponNos"></param>
        /// <param name="sourceType"></param>
        /// <param name="wechatPublicName"></param>
        /// <param name="wechatPublicAPPID"></param>
        /// <returns></returns>
        public SqlObject GetUseCouponSqlObject(List<string> couponNos, string sourceType, string wechatPublicName, string wechatPublicAPPID)
        {
            // Returns null for a null or empty list. This overload marks coupons used and records
            // the official account name, app id and source type as parameters, leaving user, org
            // and time unchanged.
            if (couponNos == null || couponNos.Count <= 0)
            {
                return null;
            }
            var strSql = @"/*dialect*/ update T_CRM_COUPON set FUseStatus='B' 
,FWECHATPUBLICNAME = @FWECHATPUBLICNAME 
,FWECHATPUBLICAPPID=@FWECHATPUBLICAPPID
,FOPSOURCETYPE=@FOPSOURCETYPE 
";
            var whereSql = new StringBuilder("where FNUMber in ( ");

            var paraList = new List<SqlParam>
            {
                new SqlParam("@FWECHATPUBLICNAME", DbType.String, wechatPublicName),
                new SqlParam("@FWECHATPUBLICAPPID", DbType.String, wechatPublicAPPID),
                new SqlParam("@FOPSOURCETYPE", DbType.String, sourceType)
            };
            // Coupon numbers are bound the same way as in the other overload, as @FNumber0,
            // @FNumber1 and so on. The three fixed parameters come first in the list.
            for (var i = 0; i < couponNos.Count; i++)
            {
                var para = string.Format("@FNumber{0}", i);
                whereSql.Append(para);
                if (i < couponNos.Count - 1)
                {
                    whereSql.Append(",");
                }
                paraList.Add(new SqlParam(para, KDDbType.String, couponNos[i]));
            }
            whereSql.Append(")");

            return new SqlObject(strSql + whereSql, paraList);
        }

        /// <summary>
        /// 优惠券使用记录（报表数据）
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        private ResponseInfo GetCouponUseRecord(Context ctx, ContactInfo contactInfo)
        {
            // Returns coupon use rows joined from V_CRM_CouponUse by bill and use org, for
            // business dates between the start and end date. ReturnValue holds the row collection
            // even when it is empty.
            var resultInfo = new ResponseInfo() { Result = false, ReturnValue = string.Empty };

            var orgId = 0;
            var startDate = DateTime.MinValue;
            var endDate = DateTime.MinValue;

            contactInfo.PostData.HandleToken(filter =>
            {
                orgId = filter.GetValue<int>("FOrgId");
                startDate = filter.GetValue<DateTime>("FStartDate");
                endDate = filter.GetValue<DateTime>("FEndDate");
            });

            // Both dates are required. A missing key leaves DateTime.MinValue, which is treated as
            // absent.
            if (startDate == DateTime.MinValue || endDate == DateTime.MinValue)
            {
                return new ResponseInfo { Result = false, ReturnValue = "请传入开始时间和结束时间" };
            }
            if (startDate > endDate)
            {
                return new ResponseInfo { Result = false, ReturnValue = "开始时间必须小于或等于结束时间" };
            }

            var strSql = @"/*dialect*/ SELECT  vc.forgid FOrgId,				--使用组织
								tgol.FNAME FOrgName,			--使用组织
								vc.fbusinessdate FBusinessDate,	--营业日期
								vc.FPOSUSEBILLID FPosuseBillId,	--账单ID
								vc.fbillno	FBillNo,			--账单编号
								vc.fbillamt FBillAmt,			--账单金额
								vc.fcashcouponqty FCashCouponQty,			--代金券金额
								vc.fdiscratecouponqty FDiscRateCouponQty,	--折扣率券张数
								vc.fdiscamtcouponqty FDiscAmtcouponQty,		--折扣金额券张数	
								vc.ffoodcouponqty FFoodCouponQty,			--食品券张数
								tc.FID FCouponId ,				--优惠券编号
								tcl.FName FCouponName,			--优惠券名称
								FCOUPONTYPE FCouponType,		--优惠券类型
								FDENOMINATION FDenomination,	--面额
								FDISCRATE FDiscRate,			--折扣率
								FDISCAMT FDiscAmt,				--折扣金额
								FUSEORGID FUseOrgId,			--使用组织
								FUSETIME FUseTime,				--使用时间
								tc.FUSERID FUserId,				--使用人
								tsc.FNAME FUserName,			--使用人
								tc.FCOUPONFOODID FCouponFoodId,	--抵换食品        
								pfdl.FNAME FCouponFoodName			--抵换食品               
						FROM    V_CRM_CouponUse vc
								INNER JOIN T_CRM_Coupon tc ON vc.FPOSUSEBILLID = tc.FPOSUSEBILLID
														  AND vc.forgid = tc.FUSEORGID
								INNER JOIN T_CRM_Coupon_L tcl ON tc.FID=tcl.FID 
								INNER JOIN T_SEC_USER tsc ON tc.FUSERID=tsc.FUSERID
								INNER JOIN T_ORG_ORGANIZATIONS_L tgol ON tgol.FORGID = tc.FUSEORGID		
								LEFT JOIN  POS_FOODDEF_L pfdl ON pfdl.FOODID = tc.FCOUPONFOODID                                  
								WHERE {0} vc.fbusinessdate BETWEEN '{1}' AND '{2}'";

            // An org id of 0 or below drops the org filter, so all orgs are returned. Otherwise
            // the fragment ends with AND so it can go in front of the date test. For example, org
            // 5 gives "WHERE  vc.forgid = 5 AND vc.fbusinessdate BETWEEN ...".
            var condition = orgId <= 0 ? string.Empty : string.Format(" vc.forgid = {0} AND ", orgId);

            // Dates are sent as yyyy-MM-dd with the time dropped, and BETWEEN includes both ends.
            var result = DBUtils.ExecuteDynamicObject(ctx, string.Format(strSql, condition,
                                                                    startDate.ToString("yyyy-MM-dd"),
                                                                     endDate.ToString("yyyy-MM-dd")));
            // Result is false when no rows match, but the empty collection is still returned in
            // ReturnValue.
            resultInfo.Result = result.Count > 0;
            resultInfo.ReturnValue = result;

            return resultInfo;
        }

        /// <summary>
        /// 查询当前门店兑换限制方案，过滤会员等级、会员卡类型、公众号
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        private ResponseInfo GetScoreExchangeSchame(Context ctx, ContactInfo contactInfo)
        {
            // Only FOrgId is required. The guest, date, guest level, card type and app id keep
            // their defaults (0, today's date, empty text) when the keys are absent. The lookup is
            // then delegated to GetScoreExchangeSchema.
            var resultInfo = new ResponseInfo() { Result = false, ReturnValue = string.Empty };

            var orgId = 0;
            var guestId = 0;
            var currentDate = DateTime.Now.Date;
            var guestLevelId = string.Empty;
            var cardTypeId = string.Empty;
            var publicAppId = "";

            contactInfo.PostData.HandleToken(filter =>
            {
                orgId = filter.GetValue<int>("FOrgId");

                //门店兑换方案>可兑换查询
                guestId = filter["FGuestId"] != null ? filter.GetValue<int>("FGuestId") : guestId;
                currentDate = filter["FDate"] != null ? filter.GetValue<DateTime>("FDate") : currentDate;
                guestLevelId = filter["FGuestLevelId"] != null ? filter.GetValue<string>("FGuestLevelId") : guestLevelId;
                cardTypeId = filter["FCardTypeId"] != null ? filter.GetValue<string>("FCardTypeId") : cardTypeId;
                publicAppId = filter["FPublicAppId"] != null ? filter.GetValue<string>("FPublicAppId") : publicAppId;
            });

            if (orgId <= 0)
            {
                throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS);
            }

            var results = GetScoreExchangeSchema(ctx, orgId, guestId, currentDate, guestLevelId, cardTypeId, publicAppId);
            resultInfo.ReturnValue = results;
            // Result is true only when the schema table has at least one row, and the table itself
            // is returned in ReturnValue either way.
            resultInfo.Result = results.Rows.Count > 0;
            return resultInfo;
        }
    }
}
