/*
 * Exchanges a member card's usable points for a coupon package and issues every coupon in it.
 * DoScoreExchangeCouponGroup validates the request and returns early for a POS flow id that is
 * already recorded. It then loads the card and the matching exchange rule, and checks the point
 * cost and each coupon's per-guest and batch limits against rows from
 * GetScoreExchangeSchameGroupInfo. After that it locks the card and, in one transaction, updates
 * the card, writes the journal, package entry and detail rows, and distributes the coupons. The
 * two SqlObject builders supply those inserts, and the card lock is released in a finally block.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.DE.App.Core.Entry;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.CRM;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.Wechat;
using IxbeNo.DE.CRM.App.Core;
using IxbeNo.DE.CRM.ServiceHelper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Transactions;

namespace IxbeNo.DE.App.Core.CRM
{
	public partial class CRMCoupouService : ICoupouService
	{
		#region 积分兑换券包

		// 查询积分兑换规则行情
		private DataTable GetScoreExchangeSchameGroupInfo(Context ctx, int FID, int guestId)
		{
			// The placeholders are: {0} extra columns, {1} extra join, {2} package id, {3} locale
			// id for every multilingual join. Packages and coupons are only read with document
			// status 'C' and forbid status 'A', and packages need medium '2'. For coupon type '4'
			// with FISNEW '1', food ids and names are comma-joined from the exchange-food rows via
			// STUFF/FOR XML PATH, which drops the leading comma; otherwise the single food id and
			// name are used. Include-food columns come back as '' and are filled in code below.
			string groupSql = "/*dialect*/select \r\n\t\t\t\t\t\t\t\t\t\tTGCC.FID --券包ID\r\n\t\t\t\t\t\t\t\t\t\t,TGCC_L.FNAME FGroupCouponName --券包名称\r\n\t\t\t\t\t\t\t\t\t\t,tcbc.FNAME FCouponName --券名称 \r\n\t\t\t\t\t\t\t\t\t\t,tcbc.FID FBatchRuleId --券规则\r\n\t\t\t\t\t\t\t\t\t\t,tcbc.FCouponMedium --券优惠介质\r\n\t\t\t\t\t\t\t\t\t\t,tcbc.FCouponKind  --券优惠种类\r\n\t\t\t\t\t\t\t\t\t\t,tcbc.FCouponType  --券优惠方式\r\n\t\t\t\t\t\t\t\t\t\t,tcbc.FDenomination --面额\r\n\t\t\t\t\t\t\t\t\t\t,tcbc.FDiscRate --折扣率\r\n                                        ,tcbc.FDISCAMT as FDiscAmt --折扣金额\r\n\t\t\t\t\t\t\t\t\t\t,(case when TCBC.FCOUPONTYPE='4' and  TCBC.FISNEW ='1' then (select \r\n\t\t\t\t\t\t\t\t\t\t\t\tFcouponFoodId = (\r\n\t\t\t\t\t\t\t\t\t\t\t\t\tSTUFF((select distinct ','+ CONVERT(varchar,au.FCOUPONFOODID) from T_CRM_CouponExchangeFood au\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\twhere au.FID=TCBC.FID\tfor xml path('')),1,1,''))\r\n\t\t\t\t\t\t\t\t\t\t\t\t)\r\n\t\t\t\t\t\t\t\t\t\t else convert(varchar,TCBC.FCOUPONFOODID) end ) as FCouponFoodId\r\n\t\t\t\t\t\t\t\t\t\t,(case when  TCBC.FCOUPONTYPE='4' and  TCBC.FISNEW ='1'  then (select\r\n\t\t\t\t\t\t\t\t\t\t\t\t\tFCouponFoodName = (STUFF((select  distinct ','+au.FNAME  \r\n\t\t\t\t\t\t\t\t\t\t\t\t\t                   from POS_FOODDEF_L au where au.FOODID in\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t   (select au.FCOUPONFOODID from T_CRM_CouponExchangeFood au\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t   \r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\twhere au.FID=TCBC.FID)  for xml path('')), 1,\t1,'')))\r\n\t\t\t\t\t\t\t\t\t\t  else FDL.FNAME  end ) as FoodName                                        \r\n\t\t\t\t\t\t\t\t\t\t,FMinOrderAmt --订单最小金额\r\n\t\t\t\t\t\t\t\t\t\t,FMaxForEach --券每人限领\r\n\t\t\t\t\t\t\t\t\t\t,FBatchQty --券总张数\r\n\t\t\t\t\t\t\t\t\t\t, ISNULL(FDistributedQty,0) FDistributedQty --已发放张数\r\n\t\t\t\t\t\t\t\t\t\t, TCBC.FEnableType --有效类型(已作废)\r\n                                        ,ISNULL(TCBC.FRadioValidTypeGroup,0)  FRadioValidTypeGroup--是否动态日期(1固定日期,2动态日期)\r\n\t\t\t\t\t\t\t\t\t\t,ISNULL(TCBC.FRadioDynamicDateGroup,0) FRadioDynamicDateGroup --动态日期类别(1按天，2按周)\r\n\t\t\t\t\t\t\t\t\t\t,TCBC.FEffectWeek --每周几生效\r\n\t\t\t\t\t\t\t\t\t\t, TCBC.FEndTime --有效期至\r\n                                        ,TCBC.FPublishDate  --发行日期\r\n                                        ,ISNULL(TCBC.FUntilStartDays, 0) FUntilStartDays--(领取后*天生效）\r\n\t\t\t\t\t\t\t\t\t\t, ISNULL(TCBC.FDays, 0) FDays --有效天数\r\n\t\t\t\t\t\t\t\t\t\t, TCBC.FPhoneShowName --手机端显示名称\r\n\r\n                                        ,STUFF((select distinct ','+ CONVERT(varchar, au.FEXCEPTFOODGROUPID) from T_CRM_CouponBatchExceptFG au\r\n\t\t\t\t\t\t\t\t\t\twhere au.FID=tcbc.FID for xml path('')),1,1,'') FexceptFoodGroupId\r\n\r\n\t\t\t\t\t\t\t\t\t\t,STUFF((select distinct ','+ CONVERT(varchar, fk.FNUMBER) \r\n\t\t\t\t\t\t\t\t\t\tfrom T_CRM_CouponBatchExceptFG au\r\n\t\t\t\t\t\t\t\t\t\tleft join Pos_FoodKind fk on fk.FID=au.FEXCEPTFOODGROUPID\r\n\t\t\t\t\t\t\t\t\t\twhere au.FID=tcbc.FID\tfor xml path('')),1,1,'') FexceptFoodGroupNo\r\n\r\n\t\t\t\t\t\t\t\t\t\t,STUFF((select distinct ','+ CONVERT(varchar, fkl.FNAME) \r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\tfrom T_CRM_CouponBatchExceptFG au\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\tleft join Pos_FoodKind fk on fk.FID=au.FEXCEPTFOODGROUPID\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\tleft join POS_FOODKIND_L fkl on fkl.FID = fk.FID and fkl.FLOCALEID={3}\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\twhere au.FID=tcbc.FID\tfor xml path('')),1,1,'') FexceptFoodGroupName\r\n\t\t\t\t\t\t\t\t\t\t\r\n                                        --适用食品\r\n\t\t\t\t\t\t\t\t\t\t,'' FIncludeFoodGroupId\r\n\r\n\t\t\t\t\t\t\t\t\t\t,'' FIncludeFoodGroupNo\r\n\r\n\t\t\t\t\t\t\t\t\t\t,'' FIncludeFoodGroupName\r\n\r\n                                        {0}\r\n\t\t\t\t\t\t\t\t\t\tfrom  \r\n\t\t\t\t\t\t\t\t\t\tT_CRM_GroupCreateCoupon TGCC \r\n\t\t\t\t\t\t\t\t\t\tinner join T_CRM_BatchRuleDeatil TNRD on TNRD.FID=TGCC.FID \r\n\t\t\t\t\t\t\t\t\t\tand TGCC.FDOCUMENTSTATUS='C' and TGCC.FFORBIDSTATUS='A'\r\n\t\t\t\t\t\t\t\t\t    and FCOUPONMEDIUM='2' \r\n                                        --and FAPPLYENDDATE>=Convert(date, GETDATE(),101)\r\n\t\t\t\t\t\t\t\t\t\t--积分兑换券包\r\n\t\t\t\t\t\t\t\t\t\tinner join T_CRM_CouponBatchCreate TCBC on TNRD.FCOUPONID=TCBC.FID  --券注册发行 \r\n\t\t\t\t\t\t\t\t\t\tand TCBC.FDOCUMENTSTATUS='C' and TCBC.FFORBIDSTATUS='A'\r\n\t\t\t\t\t\t\t\t\t\t--and ((FENABLETYPE = '1' and FENDTIME >=  Convert(date, GETDATE(),101)) or FENABLETYPE = '2')\r\n\t\t\t\t\t\t\t\t\t\tleft join POS_FOODDEF_L FDL on FDL.FOODID= FCOUPONFOODID and FDL.FLOCALEID={3}\r\n                                        inner join T_CRM_GroupCreateCoupon_L TGCC_L on  TGCC_L.FID=TGCC.FID and TGCC_L.FLOCALEID={3} --券包多语言\r\n                                        {1}\r\n                                        where TGCC.FID={2}\r\n                        ";
			string hadCountColumns = string.Empty;
			string hadCountJoin = string.Empty;
			// FHadCount and FGuestId only exist when a positive guest id is given, so callers that
			// read FHadCount must pass one. The left join counts this guest's coupons per batch
			// rule, and ISNULL turns "none held" into 0.
			if (guestId > 0)
			{
				hadCountColumns = ",ISNULL(A.FHadCount,0) FHadCount, ISNULL(A.FGuestId,0) FGuestId";
				hadCountJoin = string.Format("left join (select count(0) FHadCount,FGuestId, FBATCHRULEID from T_CRM_COUPON  c \r\n            \t\t\t\t\t\t\t\twhere c.FGuestID  = {0} \r\n            \t\t\t\t\t\t\t\tgroup by FGuestID, FBATCHRULEID) A on A.FBATCHRULEID = tcbc.FID", guestId);
			}
			DataTable dt = new DataTable();
			// Argument order matches the placeholders: columns to {0}, join to {1}, FID to {2},
			// user LCID to {3}.
			DataSet ruleSet = DBUtils.ExecuteDataSet(ctx, string.Format(groupSql, hadCountColumns, hadCountJoin, FID, ctx.UserLocale.LCID));
			if (ruleSet != null || ruleSet.Tables.Count > 0)
			{
				// The first result table is returned; otherwise dt stays an empty table with no
				// columns or rows.
				dt = ruleSet.Tables[0];
			}
			if (dt.Rows.Count > 0)
			{
				// All batch rule ids of the package go in one integer-table parameter, which the
				// include query splits with fn_StrSplit, so one query covers every coupon.
				List<SqlParam> listSqlParams = new List<SqlParam>
				{
					new SqlParam("@FID", KDDbType.udt_inttable, (from r in dt.AsEnumerable()
														   select Convert.ToInt32(r["FBatchRuleId"])).ToArray<int>())
				};
				// Include groups are food definitions with their names, read with the locale id
				// written into this query text rather than the user's locale.
				string includeFoodSql = "select au.fid,au.FINCLUDEFOODGROUPID FIncludeFoodGroupId,fk.FNUMBER FIncludeFoodGroupNo,fkl.FNAME FIncludeFoodGroupName \r\n                from T_CRM_CouponBatchIncludeFG au\r\n                left join POS_FOODDEF fk on fk.FOODID=au.FINCLUDEFOODGROUPID\r\n                left join POS_FOODDEF_L fkl on fkl.FOODID = fk.FOODID and fkl.FLOCALEID=2052\r\n                where EXISTS (SELECT 1 FROM TABLE(fn_StrSplit(@FID, ',',1)) B WHERE B.FID=au.FID)";
				DynamicObjectCollection objs = DBUtils.ExecuteDynamicObject(ctx, includeFoodSql, null, null, CommandType.Text, listSqlParams.ToArray());
				// Rows are grouped by rule id and each group's ids, numbers and names become
				// comma-joined strings. For example, rule 7 with include rows 101 and 102 gives
				// "101,102". Convert.ToString turns a DBNull name into "", leaving an empty slot
				// in the list.
				var includeFoods = (from g in objs.GroupBy(p => new
				{
					fid = Convert.ToInt32(p["fid"])
				})
								  select new
								  {
									  FID = g.Key.fid,
									  FIncludeFoodGroupId = string.Join(",", (from k in g
																			  select k["FIncludeFoodGroupId"].ToString()).ToArray<string>()),
									  FIncludeFoodGroupNo = string.Join(",", (from k in g
																			  select Convert.ToString(k["FIncludeFoodGroupNo"])).ToArray<string>()),
									  FIncludeFoodGroupName = string.Join(",", (from k in g
																				select Convert.ToString(k["FIncludeFoodGroupName"])).ToArray<string>())
								  }).ToList();
				
				for (int i = 0; i < dt.Rows.Count; i++)
				{
					
						if (includeFoods != null || includeFoods.Count() > 0)
						{
							// Each package row takes the aggregate for its own batch rule; a rule
							// with no include rows gets empty strings.
							var includeFood = (from x in includeFoods
											   where x.FID == Convert.ToInt32(dt.Rows[i]["FBatchRuleId"])
											   select x).FirstOrDefault();
							if (includeFood != null)
							{
								dt.Rows[i]["FIncludeFoodGroupId"] = includeFood.FIncludeFoodGroupId;
								dt.Rows[i]["FIncludeFoodGroupNo"] = includeFood.FIncludeFoodGroupNo;
								dt.Rows[i]["FIncludeFoodGroupName"] = includeFood.FIncludeFoodGroupName;
							}
							else
							{
								dt.Rows[i]["FIncludeFoodGroupId"] = "";
								dt.Rows[i]["FIncludeFoodGroupNo"] = "";
								dt.Rows[i]["FIncludeFoodGroupName"] = "";
							}
						}
				}
			}
			return dt;
		}

		/// <summary>
		/// Reads FOrgId, FQty, FGuestCardNo, FBatchRuleId and FPOSFlowId from the posted data.
		/// Failures are thrown as exceptions. Success returns either "1" for a repeated flow id or
		/// an object with balances, points and issued coupons.
		/// </summary>
		private ResponseInfo DoScoreExchangeCouponGroup(Context ctx, ContactInfo contactInfo)
		{
			ResponseInfo responseInfo = new ResponseInfo
			{
				Result = false,
				ReturnValue = string.Empty
			};
			int orgId = 0;
			int qty = 0;
			int batchRuleId = 0;
			string guestCardNo = string.Empty;
			string FPOSFlowId = string.Empty;

			contactInfo.PostData.HandleToken(delegate (JToken filter)
			{
				orgId = filter.GetValue<int>("FOrgId");
				qty = filter.GetValue<int>("FQty");
				guestCardNo = filter.GetValue<string>("FGuestCardNo");
				batchRuleId = filter.GetValue<int>("FBatchRuleId");
				FPOSFlowId = filter.GetValue<string>("FPOSFlowId");
			});
			// A non-positive org, quantity or rule id, or an empty card number or flow id, is
			// rejected before any database work.
			if (orgId <= 0 || qty <= 0 || string.IsNullOrEmpty(guestCardNo) || batchRuleId <= 0 || string.IsNullOrEmpty(FPOSFlowId))
			{
				throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS, "");
			}
			// The flow id is checked under the same bill type that the journal below is written
			// with. A resubmitted exchange therefore reports success without deducting points
			// again.
			lock (consumeCardlockObj)
			{
				// 防止前端流水重复提交, 如果已存在直接返回Result  =true
				if (cardJournalService.FPosFlowIdIsExists(ctx, FPOSFlowId, orgId, "733971a9abc740f883600e879f79fb59"))
				{
					responseInfo.Result = true;
					responseInfo.ReturnValue = "1";
					return responseInfo;
				}
			}

			List<long> lockList = new List<long>();//锁住会员信息表的会员ID集合

			// Single quotes in the card number are doubled because it is embedded in the filter
			// text.
			DynamicObjectCollection dyc = MembershipService.GetGuestCardObject(ctx, orgId, string.Format(" and t.FNUMBER in ('{0}')", guestCardNo.Replace("'", "''")));
			DynamicObject dynamicCard = dyc.Count > 0 ? dyc[0] : null;
			if (dynamicCard == null)
			{
				throw new CustomerException(MessageHelper.ERROR_MEMBERNOTFOUND, "");
			}

			CardCommon.VerifyCardStatus(dynamicCard);
			// Level and card type are needed as arguments of the rule lookup that follows.
			if (dynamicCard["FLevelId"] == null || dynamicCard["FCardTypeId"] == null)
			{
				throw new Exception("该卡无对应的客户级别或卡类别信息！");
			}
			DataTable schemaGroup = GetScoreExchangeSchemaGroup(ctx, orgId, Convert.ToInt32(dynamicCard["FGuestId"]), DateTime.Now.Date, dynamicCard["FLevelId"].ToString(), dynamicCard["FCardTypeId"].ToString());

			// The rule row is picked by matching FBatchRuleId to the requested id; no match means
			// the card is not offered this exchange today.
			DataRow rule = schemaGroup.Select(string.Format("FBatchRuleId={0}", batchRuleId)).FirstOrDefault();
			if (rule == null)
			{
				throw new Exception("无对应的积分兑换规则");
			}
			// Total cost is qty * consumeScore. With qty 3, score 200 and 500 usable points, 600 >
			// 500 is rejected; with 600 usable, it passes and leaves 0.
			int consumeScore = Convert.ToInt32(rule["FGROUPCONSUMESCORE"]);
			decimal lastUsableTotalScore = Convert.ToDecimal(dynamicCard["FUsableTotalScore"]);
			if (qty * consumeScore > lastUsableTotalScore)
			{
				throw new Exception(string.Format("兑换数量{0}需要的积分不能大于当前可用积分{1}, ({0}*{2}>{1}).", qty, lastUsableTotalScore, consumeScore));
			}

			// Here batchRuleId is used as the package ID, and the guest filter uses the guest ID.
			DataTable packageCoupons = GetScoreExchangeSchameGroupInfo(ctx, batchRuleId, Convert.ToInt32(dynamicCard["FGuestId"]));
			// Each coupon in the package is issued qty times, so qty is checked against every
			// coupon's limits. For example, with limit 5 and 3 already held, qty 3 fails (3 > 2).
			for (int i = 0; i < packageCoupons.Rows.Count; i++)
			{
				int maxForEach = Convert.ToInt32(packageCoupons.Rows[i]["FMaxForEach"]);//每个客户限领
				int hadCount = Convert.ToInt32(packageCoupons.Rows[i]["FHadCount"]);//客户已领券
				if (qty > maxForEach - hadCount)//兑换次数*兑换券数量 > 每个客户限领数量-已领取张数
				{
					throw new Exception(string.Format("当前兑换数量'{0}'不能大于客户最大可领取数'{1}'.", qty, maxForEach - hadCount));
				}
				int distributedQty = (packageCoupons.Rows[i]["FDistributedQty"] == null) ? 0 : Convert.ToInt32(packageCoupons.Rows[i]["FDistributedQty"]);//已发券总量
				// Batch capacity is total minus issued. With total 100 and 98 issued, qty 2 passes
				// (2 > 2 is false) and qty 3 fails.
				if (qty > Convert.ToInt32(packageCoupons.Rows[i]["FBatchQty"]) - distributedQty)//兑换次数*兑换券数量 > 总数-已发券总量
				{
					throw new Exception(string.Format("当前兑换数量'{0}'不能大于该券最大可领取数'{1}'.", qty, Convert.ToInt32(packageCoupons.Rows[i]["FBatchQty"]) - distributedQty));
				}
			}

			// Once the try is entered, the finally block releases whatever LockCard added to
			// lockList, whether or not the exchange succeeds.
			try
			{
				long id = Convert.ToInt64(dynamicCard["FGuestCardId"]);
				MembershipService.LockCard(ctx, guestCardNo, id, ref lockList);

				// Balances come from the card row read before locking. FVersion from the same row
				// is carried into the card update, whose row count is checked inside the
				// transaction.
				decimal FCurrentBalance = Convert.ToDecimal(dynamicCard["FCurrentBalance"]);// 当前本金及赠送
				decimal FPresentBalance = Convert.ToDecimal(dynamicCard["FPresentBalance"]);// 赠送余额
				decimal FPrincipalBalance = Convert.ToDecimal(dynamicCard["FPrincipalBalance"]);// 本金余额
				decimal FAccumulativeTotalScore = Convert.ToDecimal(dynamicCard["FAccumulativeTotalScore"]);// 累积积分
				decimal FPledgeAmount = Convert.ToDecimal(dynamicCard["FPledgeAmount"]);//抵押金额

				JournalEntry journalEntry = new JournalEntry();

				//  卡消费流水信息
				CardJournalSequence cardJournalSequence = CardJournalSequenceAndBillNoHelper.GetCardJournalSequences(ctx, CardJournalType.CRM_UseConvertIntegral);
				journalEntry.FID = cardJournalSequence.FID;
				journalEntry.FBillNo = cardJournalSequence.FBillNo;
				journalEntry.FBillTypeID = "733971a9abc740f883600e879f79fb59";// 业务类型  积分兑换券
				journalEntry.FOpType = "D";
				journalEntry.FPOSFlowId = FPOSFlowId;
				journalEntry.FPOSBillNo = string.Empty;
				journalEntry.FDate = DateTime.Now;
				journalEntry.FOrgID = orgId;
				journalEntry.FSerialNo = dynamicCard["FSerialNo"].ToString();// 取序列号
				journalEntry.FGuestID = Convert.ToInt32(dynamicCard["FGuestId"]);
				journalEntry.FGuestCardID = id;
				journalEntry.FCardNumber = guestCardNo;
				CurrencyInfo defCurrencyInfo = commonService.GetDefCurrencyInfo(ctx, orgId, 0L);
				journalEntry.FSettleCurrID = defCurrencyInfo.SettleCurrID;
				journalEntry.FExchangeTypeID = defCurrencyInfo.ExchangeTypeID;
				journalEntry.FReceiptTime = DateTime.Now;
				journalEntry.FReceiptUserID = Convert.ToInt32(ctx.UserId);
				journalEntry.FOpSourceType = '2';
				journalEntry.FReceiptID = 0;
				journalEntry.FLastCurrentBalance = FCurrentBalance;
				journalEntry.FLastPresentBalance = FPresentBalance;
				journalEntry.FLastPrincipalBalance = FPrincipalBalance;
				journalEntry.FLastTotalScore = FAccumulativeTotalScore;
				journalEntry.FLastAccumulativeTotalScore = FAccumulativeTotalScore;
				journalEntry.FLastUsableTotalScore = lastUsableTotalScore;
				// 业务信息
				journalEntry.FRealFillingAmount = 0M;
				journalEntry.FReceiptAmount = 0M;
				// Money balances are copied unchanged from the last values; only usable points
				// move. With 1000 usable points, qty 2 and score 150, the new usable total is 700
				// and the deduction is 300.
				journalEntry.FDirectionID = "5";
				journalEntry.FPresentAmount = 0M;
				journalEntry.FPresentRate = 0M;
				journalEntry.FStoreAmount = 0M;
				journalEntry.FCurrentBalance = journalEntry.FLastCurrentBalance;
				journalEntry.FPresentBalance = journalEntry.FLastPresentBalance;
				journalEntry.FPrincipalBalance = journalEntry.FLastPrincipalBalance;
				journalEntry.FPointDecimal = 0M;
				journalEntry.FPointRate = 0M;
				journalEntry.FTotalScore = journalEntry.FLastTotalScore;
				journalEntry.FAccumulativeTotalScore = journalEntry.FLastAccumulativeTotalScore;
				journalEntry.FUsableTotalScore = journalEntry.FLastUsableTotalScore - qty * consumeScore;
				journalEntry.FDeductionDecimal = qty * consumeScore;
				journalEntry.FUserID = Convert.ToInt32(ctx.UserId);
				journalEntry.FShopDay = DateTime.Now.Date; // 营业日
				journalEntry.FAbstract = string.Empty;
				journalEntry.FUserToken = contactInfo.UserToken;
				journalEntry.FCouponId = 0;
				journalEntry.FCouponQty = 0;

				// 更新卡表
				CardEntry cardEntry = new CardEntry();
				cardEntry.FID = id;
				cardEntry.FCurrentBalance = journalEntry.FCurrentBalance;
				cardEntry.FPresentBalance = journalEntry.FPresentBalance;
				cardEntry.FPrincipalBalance = journalEntry.FPrincipalBalance;
				// The card's total score is set from the accumulative score, matching the journal,
				// where both start from FAccumulativeTotalScore.
				cardEntry.FTotalScore = journalEntry.FAccumulativeTotalScore;
				cardEntry.FAccumulativeTotalScore = journalEntry.FAccumulativeTotalScore;
				cardEntry.FUsableTotalScore = journalEntry.FUsableTotalScore;
				cardEntry.FPresentAmount = 0;
				cardEntry.FStoreAmount = 0;
				cardEntry.FPrincipalAmount = 0;
				cardEntry.FPledgeAmount = FPledgeAmount;
				cardEntry.FUnInvoicedAmount = cardEntry.FUnInvoicedAmount;
				cardEntry.FVersion = Convert.ToInt32(dynamicCard["FVersion"]);

				// 添加流水分录信息
				var entryIds = new SequenceReader(ctx).GetSequence<long>("CRM_UseConvertCouponEntry", 1).ToArray();

				// Collects one issued coupon id and number per batch rule for the response.
				DataTable cardtable = new DataTable();
				cardtable.Columns.Add(new DataColumn("couponId", typeof(string)));
				cardtable.Columns.Add(new DataColumn("couponNumber", typeof(string)));
				// The card update, journal, entry and detail inserts, and coupon distribution all
				// sit in one scope; Complete is reached only if every step succeeds.
				using (var scope = new KDTransactionScope(TransactionScopeOption.Required))
				{
					//  更新会员卡
					int updatedRows = DBUtils.ExecuteBatch(ctx, new List<SqlObject>
				{
					cardJournalService.GetCardSqlObject(cardEntry)
				});
					// Anything other than exactly one updated card row is treated as a changed
					// account, and the exchange stops before any journal rows are written.
					if (1 != updatedRows)
					{
						throw new CustomerException(MessageHelper.ERROR_ACCOUNTCHANGED, "");
					}

					// The journal row and the package entry row go in one batch; batchRuleId is
					// stored as the package (group) id.
					DBUtils.ExecuteBatch(ctx, new List<SqlObject>
				{
					cardJournalService.GetCardJournalSqlObject(journalEntry),
				GetSetConvertGroupEntry(entryIds[0], journalEntry.FID, batchRuleId, consumeScore, qty)
				});

					for (int i = 0; i < packageCoupons.Rows.Count; i++)
					{
						// Each coupon gets its own detail id from the sequence before its detail
						// row is inserted.
						var detailIds = new SequenceReader(ctx).GetSequence<long>("T_CRM_UseConvertGroupDl", 1).ToArray();
						DBUtils.ExecuteBatch(ctx, new List<SqlObject>
							{
							GetSetConvertGroupEntryDL(entryIds[0],detailIds[0],Convert.ToInt32(packageCoupons.Rows[i]["FBatchRuleId"]),qty)
							});
						//  发券到客户
						var result = couponService.DistributeCouponToGuest(ctx, Convert.ToInt32(packageCoupons.Rows[i]["FBatchRuleId"]), qty, guestCardNo, (int)journalEntry.FID, "", "");
						// Only the first row returned by the distribution is recorded, so the
						// response lists one coupon per batch rule even when qty is larger.
						if (result.Count > 0)
						{
							DataRow row = cardtable.NewRow();
							row["couponId"] = result[0]["FID"];
							row["couponNumber"] = result[0]["FCouponNo"];
							cardtable.Rows.Add(row);
						}
					}

					scope.Complete();
				}

				responseInfo.Result = true;
				// The returned balances are the journal's post-exchange values, including the
				// usable points before and after the deduction.
				responseInfo.ReturnValue = new
				{
					FOrgId = orgId,
					FPosFlowId = FPOSFlowId,
					FCardId = id,
					FGuestCardNo = guestCardNo,
					FCurrentBalance = journalEntry.FCurrentBalance,
					FPrincipalBalance = journalEntry.FPrincipalBalance,
					FPresentBalance = journalEntry.FPresentBalance,
					FLastUsableTotalScore = journalEntry.FLastUsableTotalScore,
					FDeductionDecimal = journalEntry.FDeductionDecimal,
					FUsableTotalScore = journalEntry.FUsableTotalScore,
					couponInfoList = cardtable
				};

				//发送积分兑换通知
				if (dynamicCard["FThirdPartyId"] != null && !string.IsNullOrEmpty(dynamicCard["FThirdPartyId"].ToString()))
				{
					// A notification is only queued when the card has a third-party id. It carries
					// the deducted points, and its text counts qty times the rule's CouponNum; for
					// example, qty 2 and CouponNum 3 gives 6 coupons.
					var msg = new WechatTemplateMessage
					{
						ntype = 1,
						incode = dynamicCard["FThirdPartyId"].ToString(),
						itype = 13,
						value = journalEntry.FDeductionDecimal,
						shopname = $"您兑换了{qty * Convert.ToInt32(rule["CouponNum"])}张优惠券"
					};
					// The post is enqueued as a delegate instead of being sent inline in the
					// exchange.
					WechatMessageQueue.Instance.EnqueueItem(() => WechatManager.Instance.PostMessage(ctx, msg));
				}
			}
			finally
			{
				// Removes the lock entries listed in lockList under NetCtrlCode, on both success
				// and failure paths.
				netWorkCtrl.DeleteNetworkCtrl(ctx, lockList, NetCtrlCode);
			}
			return responseInfo;
		}

		/// <summary>
		/// Builds the package entry insert: journal id as FID, entry id, package id, unit score,
		/// quantity, total score and sequence 1. For example, score 150 and qty 2 store a total of
		/// 300. Values are interpolated, so the parameter list is empty.
		/// </summary>
		private SqlObject GetSetConvertGroupEntry(
						long entryId, long journalId, int couponBatchRuleId, int consumeScore, int qty)
		{
			string sql = string.Empty;
			//  新增卡积分兑换优惠明细表
			sql += $@"/*dialect*/insert into T_CRM_UseConvertGroupEntry(FID, FEntryID, FGROUPID, FGROUPCONSUMESCORE,FGROUPQTY,FTOTALGROUPCONSUMESCORE, FSeq)
										values({journalId},{entryId}, {couponBatchRuleId}, {consumeScore},{qty},{consumeScore * qty},1);";

			return new SqlObject(sql, new List<SqlParam> { });
		}

		/// <summary>
		/// Builds one detail row that ties the package entry to a single coupon batch rule and the
		/// quantity issued of it.
		/// </summary>
		private SqlObject GetSetConvertGroupEntryDL(
						long entryId, long detailId, int couponId, int qty)
		{
			string sql = string.Empty;
			//  新增卡积分兑换优惠明细表

			sql += $@"/*dialect*/insert into T_CRM_UseConvertGroupDl(FEntryID,FDetailID,FGROUPCOUPONID,FGROUPCOUPONQTY)
                                        values({entryId},{detailId},{couponId},{qty})";

			return new SqlObject(sql, new List<SqlParam> { });
		}
		#endregion
	}
}
