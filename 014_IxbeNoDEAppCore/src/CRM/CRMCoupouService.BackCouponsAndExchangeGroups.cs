/*
 * Handles three coupon requests on a partial coupon service, plus a data helper for the second
 * kind. Each request builds a ResponseInfo that starts as a failure with an empty string and reads
 * its inputs from the callback passed to HandleToken on the posted data. Then it runs dialect SQL
 * through DBUtils against the CRM coupon, scheme-calendar and card-journal tables. BackCouponLst
 * checks requested coupons and takes the usable ones back from their holder. ConsumeToCoupon
 * issues coupons for a purchase amount under today's calendar scheme and queues a WeChat notice
 * for each one. The score-exchange methods read and validate filters, then hand off to query
 * helpers that return a DataTable.
 */
using System;
using System.Collections.Generic;
using IxbeNo.DE.Contracts.CRM;
using IxbeNo.DE.CRM.ServiceHelper;
using System.Data;
using IxbeNo.DE.Contracts;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Text;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.Wechat;
using System.Data.SqlClient;
using IxbeNo.DE.Common;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.App.Core.CRM
{
	public partial class CRMCoupouService : ICoupouService
	{  
		/// <summary>
		/// Marks the requested coupons as withdrawn. The response is set to success only when at
		/// least one coupon passes the checks and the update touches at least one row; in that case
		/// ReturnValue is the per-coupon result list. If no coupon passes, the response keeps its
		/// initial failure value and the per-coupon entries are not returned.
		/// </summary>
		private ResponseInfo BackCouponLst(Kingdee.BOS.Context ctx, ContactInfo contactInfo)
		{
			ResponseInfo response = new ResponseInfo()
				{
					Result = false,
					ReturnValue = string.Empty
                };
			// Holds one entry per requested id, in request order, including ids that fail a check,
			// so the caller can see why each coupon was rejected.
			List<BackCouponEntity> returnArr = new List<BackCouponEntity>();
			List<string> couponIds = new List<string>();
			int row = 0;
            // Ids are gathered from every FCoupons array the callback receives; a token without
            // FCoupons, or with an empty one, adds nothing.
            contactInfo.PostData.HandleToken(filter =>
            {
                if (filter["FCoupons"] != null && filter["FCoupons"].Count() > 0)
                {
                    filter["FCoupons"].HandleToken(coupon =>
                    {
                        couponIds.Add(coupon.GetValue<string>("FCouponId"));
                    });
                }
            });

			if (couponIds.Count > 0)
			{
				//优惠券有效性
				List<int> numericIds = new List<int>();
				// Ids that do not parse as integers are dropped from the lookup, so they later
				// match no row and are reported as not existing.
				foreach (var couponId in couponIds)
				{
					int value;
					if (int.TryParse(couponId, out value))
						numericIds.Add(value);
				}
				// If no id parses, the list becomes "in(NULL)", which matches no row and keeps the
				// SQL valid instead of producing an empty "in()".
				string sqlC = string.Format(@"/*dialect*/select FID,FUSESTATUS,FCOUPONMEDIUM from T_CRM_Coupon where FID in({0})", numericIds.Count > 0 ? string.Join(",", numericIds) : "NULL");
				var sgcoupon = DBUtils.ExecuteDynamicObject(ctx, sqlC);
				List<string> effectiveCouponId = new List<string>();
                // The loop walks the original string ids, not the parsed ones, so the order and
                // any duplicates of the request are kept in the result list.
                foreach (var id in couponIds)
                {
                    BackCouponEntity backEntity = new BackCouponEntity();
                    backEntity.FCouponId = id;

                    StringBuilder sb = new StringBuilder();

                    // Matching compares the row's FID text to the raw id string. For example, id
                    // "7" matches FID 7, but "07" parses to 7 for the query and then finds no
                    // match here.
                    var dyc = sgcoupon.Where(p => p["FID"].ToString().Equals(id)).FirstOrDefault();
                    if (dyc != null)
                    {
                        // The medium check runs first, so a non-electronic coupon is reported as
                        // such even if it has also been used.
                        if (dyc["FCOUPONMEDIUM"].ToString() == "1")
                        {
                            backEntity.ErroCode = "1";
                            sb.Append("券不是电子券!");
                        }
                        else if (dyc["FUSESTATUS"].ToString() == "B")
                        {
                            backEntity.ErroCode = "1";
                            sb.Append("券已被核销!");
                        }
                        else
                        {
                            // Only coupons that exist, are electronic and are not in use status B
                            // reach the update below.
                            effectiveCouponId.Add(id);
                            backEntity.ErroCode = "0";
                        }
                        backEntity.Message=sb.ToString();
                    }
                    else
                    {
                        backEntity.ErroCode = "1";
                        sb.Append("券不存在!");
                        backEntity.Message = sb.ToString();
                      
                    }
                    returnArr.Add(backEntity);
                }
	
				if (effectiveCouponId.Count > 0)
				{
					// The ids here passed int.TryParse above, so joining them straight into the IN
					// list yields only integers. The update clears the holder (FGuestID=0) and
					// sets FFORBIDSTATUS to B.
					string sql = string.Format(@"/*dialect*/update T_CRM_Coupon set FGuestID=0 ,FFORBIDSTATUS='B' where FID in ({0})", string.Join(",", effectiveCouponId.ToArray()));
					row = DBUtils.Execute(ctx, sql);
					// A zero row count means none of the checked coupons was updated, for example
					// if they were removed after the select. The whole call then fails even though
					// the per-coupon checks passed.
					if (row < 1)
					{
						response.Result = false;
						response.ReturnValue = "券反发放失败!";
					}
					else
					{
						response.Result = true;
						response.ReturnValue = returnArr;
					}

				}

			}
			return response;
		}

		/// <summary>
        /// 消费生日赠送优惠卷
		/// </summary>
		private ResponseInfo ConsumeToCoupon(Kingdee.BOS.Context ctx, ContactInfo contactInfo)
		{
            StringBuilder strb = new StringBuilder();
            // Logs the full request before any work, so failed calls can still be traced with
            // their inputs.
            Kingdee.BOS.Log.Logger.Info("CY_ConsumeToCoupon", Kingdee.BOS.JSON.KDObjectConverter.SerializeObject(contactInfo));
			ResponseInfo response = new ResponseInfo()
			{
				Result = false,
				ReturnValue = string.Empty
			};
			int orgId = 0;
			int guestId = 0;
			double billAmt = 0;
			string fposflowid = "";

			// Each field is assigned in the callback; if it runs more than once, the last value
			// wins. A missing FPosFlowId leaves the string empty and skips the journal update
			// later.
			contactInfo.PostData.HandleToken(filter =>
			{
				orgId = filter.GetValue<int>("FOrgId");
				guestId = filter.GetValue<int>("FGuestId");
				billAmt = filter.GetValue<double>("FBillAmt");
				fposflowid = filter.GetValue<string>("FPosFlowId");
			});
            if (guestId < 0) {
                strb.Append(string.Format("客户ID-{0}不存在", guestId));
            }

            //获取优惠券方案信息 
			string sql = string.Format(@"/*dialect*/SELECT R.*,tcb.FPUBLICAPPID FROM  T_CRM_CouponSchemeDZEntry R INNER JOIN t_CRM_CouponScheme RH ON RH.FID = R.FID INNER JOIN T_CRM_SCHEMECALENDARENTRY SE ON SE.FGIFTCOUPONSCHEME = R.FID  
left join T_CRM_CouponBatchCreate tcb on tcb.FID=r.FCOUPONRULE 
WHERE RH.FUSEORGID = {0} AND RH.FFORBIDSTATUS = 'A'  And SE.FISENABLE='1' AND RH.FDOCUMENTSTATUS = 'C' AND SE.FDATE  = '{1}' AND R.FDZLOWERAMT <{2} AND R.FDZUPPERAMT >={2} AND EXISTS (SELECT 1 FROM T_CRM_SCHEMECALENDAR O WHERE O.FDOCUMENTSTATUS='C' AND O.FFORBIDSTATUS='A' AND O.FUSEORGID={0} AND O.FID=SE.FID)", orgId, DateTime.Now.Date, billAmt);
			// The query selects coupon-scheme bands for the organisation on today's enabled,
			// audited calendar date. The amount test is lower < amount <= upper: a bill of 150
			// matches a 100–200 band, but a bill of 100 does not match it.
			var ds = DBUtils.ExecuteDynamicObject(ctx, sql);
			if (ds.Count < 1)
			{
				response.Result = false;
				response.ReturnValue = "不满足送券条件,建议先检查方案日历!";
			}
			else
			{
				// Only the first matching row is used, so if several bands match, the rule and
				// quantity come from whichever row the database returns first.
				int couponRuleId = Convert.ToInt32(ds[0]["FCOUPONRULE"]);
                int couponQT = Convert.ToInt32(ds[0]["FQUANTITY"]);
                string weixinId = ds[0]["FPUBLICAPPID"].ToString();
				List<DynamicObject> lisR = new List<DynamicObject>();
				
                // Issues FQUANTITY coupons one at a time; with a quantity of 0 nothing is created
                // and the response stays a failure.
                for (int i = 0; i < couponQT; i++)
                {
                    DynamicObject dyc = null;
                    try
                    {
                        // Each coupon is created on its own, so a failure inside the try is logged
                        // and the loop goes on to the next coupon.
                        dyc = CouponServiceHelper.CreateCoupon(ctx, couponRuleId, guestId, 0, "0", "", "", "");
                        if (dyc != null)
                        {
                            WechatTemplateMessage wechatMsg = new WechatTemplateMessage();
                            wechatMsg.ntype = NotifyType.REALTIME;
                            wechatMsg.incode = guestId.ToString();
                            wechatMsg.itype = WechatType.COUPON;
                            wechatMsg.publicid = weixinId;
                            wechatMsg.shopid = orgId;
                            Kingdee.BOS.Log.Logger.Info("CY_MsgConsumeToCoupon", Kingdee.BOS.JSON.KDObjectConverter.SerializeObject(wechatMsg));
                            // The message is put on a queue, not sent here, so a WeChat failure
                            // cannot undo a coupon that was already created.
                            WechatMessageQueue.Instance.EnqueueItem(() => WechatManager.Instance.PostMessage(ctx, wechatMsg));
                            lisR.Add(dyc);
                        }
                    }
                    catch (Exception e)
                    {
                        // The 1-based index names which coupon in the batch failed, e.g. the third
                        // of five gives 第3张.
                        string errormsg = string.Format("客户-{0};第{1}张券赠送失败，失败原因：{2}",guestId,i+1, e.Message);
                        Kingdee.BOS.Log.Logger.Info("StoreCardSendCoupon", errormsg);
                    }
                }
               
				// Success means at least one coupon was created, even if some of the batch failed.
				int succReocrds = lisR.Count;
				if (succReocrds > 0)
				{

					response.Result = true;
					response.ReturnValue = lisR;
					//记录日志优惠券信息
					if (!string.IsNullOrEmpty(fposflowid))//pos消费流水号
					{
						// Records the created coupon numbers, joined with commas, and their count
						// on the card-journal row for this POS flow. The flow id has its quotes
						// doubled before it is put into the SQL.
						string fcouponps = string.Join(",", lisR.Select(r => r["FCouponNo"].ToString()).ToList());
						string journalUpdateSql = string.Format(@"/*dialect*/update T_CRM_CARDJOURNALACCOUNT set FCOUPONNOS='{0}' ,FCOUPONQT={1} where FPOSFLOWID='{2}'",
							fcouponps, succReocrds, fposflowid.Replace("'", "''"));
						DBUtils.Execute(ctx, journalUpdateSql);
					}


				}
			}

			return response;
		}
		/// <summary>
		/// 获取积分兑换券包
		/// </summary>
		/// <param name="ctx"></param>
		/// <param name="contactInfo"></param>
		/// <returns></returns>
		private ResponseInfo GetScoreExchangeSchameGroup(Kingdee.BOS.Context ctx, ContactInfo contactInfo)
		{
			ResponseInfo response = new ResponseInfo()
			{
				Result = false,
				ReturnValue = string.Empty
			};
			int orgId = 0;
			int guestId = 0;
			DateTime date = DateTime.Now.Date;
			string guestLevelId = string.Empty;
			string cardTypeId = string.Empty;
			// Only orgId is read without a presence check. The other fields keep their defaults
			// (guest 0, today, empty level and card type) when the key is absent.
			contactInfo.PostData.HandleToken(filter =>
			{
				orgId = filter.GetValue<int>("FOrgId");
				guestId = filter["FGuestId"] != null ? filter.GetValue<int>("FGuestId") : guestId;
				date = filter["FDate"] != null ? filter.GetValue<DateTime>("FDate") : date;
				guestLevelId = filter["FGuestLevelId"] != null ? filter.GetValue<string>("FGuestLevelId") : guestLevelId;
				cardTypeId = filter["FCardTypeId"] != null ? filter.GetValue<string>("FCardTypeId") : cardTypeId;
			});
			// A non-positive organisation id is rejected with an invalid-parameter exception, not
			// a failure response.
			if (orgId <= 0)
				throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS, "");
			var dt = GetScoreExchangeSchemaGroup(ctx, orgId, guestId, date, guestLevelId, cardTypeId);
			response.ReturnValue = dt;
			// ReturnValue is always the table, and Result only tells whether it has rows.
			response.Result = dt.Rows.Count > 0;
			return response;
		}
        /// <summary>
        /// 获取积分兑换券包
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="guestId"></param>
        /// <param name="date"></param>
        /// <param name="guestLevelId"></param>
        /// <param name="cardTypeId"></param>
        /// <returns></returns>
		private DataTable GetScoreExchangeSchemaGroup(Kingdee.BOS.Context ctx, int orgId, int guestId, DateTime date, string guestLevelId, string cardTypeId)
		{
			// The placeholders stand for extra columns {0}, extra joins {1}, organisation {2},
			// date {3}, level and card-type filter {4}, and locale LCID {5}. CouponInfo is
			// selected as an empty column so it can be filled per row after the query.
			string sql = @"/*dialect*/select 
                        TSC.FUseOrgId --(使用组织)
                        , TSCE.FDate --方案日历详情(日期)
                        ,TSCGE.FCOUPONGROUPGUESTLEVELID FGuestLevelId --积分兑换券包(券包客户级别)
                        , TADE.FDATAVALUE FGuestLevelName --客户级别名称
                        ,TSCGE.FCOUPONGROUPCARDTYPEID FCardTypeId --积分兑换券包(客户卡类别)
                        ,TADE1.FDATAVALUE FCardTypeName --客户卡类别名称
                        ,TSCGE.FGROUPCONSUMESCORE --积分兑换券包消耗积分数
                        ,TGCC_L.FNAME FGroupCouponName --券包名称
                        ,'' as CouponInfo --券详情
						,(select count(1) from T_CRM_BatchRuleDeatil TNRD
						inner join T_CRM_CouponBatchCreate TCBC on TNRD.FCOUPONID=TCBC.FID
						where TNRD.FID=TGCC.FID) as CouponNum --券包包含数量
                        ,TSCGE.FCouponGroupId
                        ,TSCI.FNUMBER
                        ,TGCC.FID FBatchRuleId
                        {0}
                         from T_CRM_SchemeCalendar TSC
                        inner join T_CRM_SchemeCalendarEntry TSCE on TSCE.FID=TSC.FID and TSCE.FISENABLE='1'
                        inner join T_CRM_SetConvertIntegral TSCI on TSCI.FID = TSCE.FCONVERTINTEGRALSCHEME  and TSCI.FDOCUMENTSTATUS='C' and TSCI.FFORBIDSTATUS='A' --积分兑换方案(数据状态已审核，失效状态否)
                        inner join T_CRM_SetConvertGroupEntry TSCGE on TSCGE.FID=TSCI.FID --积分兑换券包
                        inner join T_CRM_GroupCreateCoupon TGCC on TGCC.FID=TSCGE.FCouponGroupId and TGCC.FDOCUMENTSTATUS='C' and TGCC.FFORBIDSTATUS='A'
                        and FCOUPONMEDIUM='2' and FCOUPONKIND='3' --券包(已审核,禁用状态否,电子券,积分兑换券)
                        inner join T_BAS_ASSISTANTDATAENTRY_L TADE on TADE.FENTRYID=TSCGE.FCOUPONGROUPGUESTLEVELID and TADE.FLOCALEID={5} --客户(客户级别)
                        inner join T_BAS_ASSISTANTDATAENTRY_L TADE1 on TADE1.FENTRYID=TSCGE.FCOUPONGROUPCARDTYPEID and TADE1.FLOCALEID={5}--客户(卡类别)
                        inner join T_CRM_GroupCreateCoupon_L TGCC_L on  TGCC_L.FID=TGCC.FID and TGCC_L.FLOCALEID={5} --券包多语言
						{1}
                        where 
                        TSC.FUSEORGID = {2}  --(使用组织)
                        and TSCE.FDATE='{3}' 
                        and TSC.FDOCUMENTSTATUS='C' and TSC.FFORBIDSTATUS='A'
                        and TSCI.FUSEORGID={2}
                        {4}
                        ";
			if (orgId <= 0)
				throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS, "");
			String extraColumns = string.Empty;
			String extraJoins = string.Empty;
			String levelAndCardTypeFilter = string.Empty;
			// Each filter is added only when its value is non-empty, with single quotes doubled,
			// so empty values mean no level or card-type restriction.
			if (!string.IsNullOrEmpty(guestLevelId))
				levelAndCardTypeFilter += string.Format(@"and TSCGE.FCOUPONGROUPGUESTLEVELID='{0}'", guestLevelId.Replace("'", "''"));
			if (!string.IsNullOrEmpty(cardTypeId))
				levelAndCardTypeFilter += string.Format(@"and TSCGE.FCOUPONGROUPCARDTYPEID='{0}'", cardTypeId.Replace("'", "''"));
			// Extra columns and joins are empty here, so the template's {0} and {1} add nothing to
			// the SQL.
			var strSql = string.Format(sql, extraColumns, extraJoins, orgId, date, levelAndCardTypeFilter, ctx.UserLocale.LCID);


            //查询符合的数据
            DataTable dt = new DataTable();
            DataSet ds = DBUtils.ExecuteDataSet(ctx, strSql);
            if (ds != null || ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            if (dt.Rows.Count > 0)
            {
                // Every row's FBatchRuleId is sent as a single integer-table parameter, so all
                // coupon names are fetched in one query instead of one query per row.
                List<SqlParam> sqlPara = new List<SqlParam>() { 
                new SqlParam("@FID", Kingdee.BOS.KDDbType.udt_inttable, dt.AsEnumerable().Select(r => Convert.ToInt32(r["FBatchRuleId"])).ToArray()) };

                //查询包含的券规则
                string ruleNameSql = @"select TNRD.FID,TCBC.FNAME from T_CRM_BatchRuleDeatil TNRD
				inner join T_CRM_CouponBatchCreate TCBC on TNRD.FCOUPONID=TCBC.FID
                where EXISTS (SELECT 1 FROM TABLE(fn_StrSplit(@FID, ',',1)) B WHERE B.FID=TNRD.FID)";
                var dycRules = DBUtils.ExecuteDynamicObject(ctx, ruleNameSql, null, null, CommandType.Text, sqlPara.ToArray());
                // Groups the name rows by coupon-pack id and joins their names with commas. For
                // example, pack 12 with coupons A and B becomes CouponInfo "A,B".
                var dcRules = dycRules.GroupBy(p => new { fid = Convert.ToInt32(p["fid"]) }).Select(
                    g => new
                    {
                        g.Key.fid,
                        CouponInfo = string.Join(",", g.Select(k => k["FNAME"].ToString()))
                    }
                   );


                //填充券规则
                if (dcRules != null || dcRules.Count() > 0)
                {
                    // Fills each result row's CouponInfo from the grouped names by matching
                    // FBatchRuleId. Rows with no matching names get an empty string.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        var item = dcRules.Where(p => p.fid == Convert.ToInt32(dt.Rows[i]["FBatchRuleId"])).FirstOrDefault();
                        if (item != null)
                        {
                            dt.Rows[i]["CouponInfo"] = item.CouponInfo;
                        }
                        else
                        {
                            dt.Rows[i]["CouponInfo"] = "";

                        }
                    }
                }

            }
            return dt;
		}
        /// <summary>
        /// 获取指定积分兑换券包信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
		private ResponseInfo GetScoreExchangeSchameGroupInfo(Kingdee.BOS.Context ctx, ContactInfo contactInfo)
		{
			ResponseInfo response = new ResponseInfo()
			{
				Result = false,
				ReturnValue = string.Empty
			};
			DateTime date = DateTime.Now.Date;
			int Fid = 0;
			int guestId = 0;
			// Fid and guestId default to 0 when their keys are absent.
			contactInfo.PostData.HandleToken(filter =>
			{ 
				Fid=filter["Fid"] != null ? filter.GetValue<int>("Fid") : Fid;
				guestId = filter["FGuestId"] != null ? filter.GetValue<int>("FGuestId") : guestId;
			});
			// Passes Fid and guestId to the three-argument overload; Result is true when the
			// returned table has at least one row.
			var dt = GetScoreExchangeSchameGroupInfo(ctx, Fid, guestId);
			response.ReturnValue = dt;
			response.Result = dt.Rows.Count > 0;
			return response;
		}
	}
}
