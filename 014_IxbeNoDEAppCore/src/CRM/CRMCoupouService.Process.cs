/*
 * Routes coupon requests to handlers by action name and builds the list of coupon batch rules used
 * when creating coupons. Process takes the second slash-separated segment of contact.ActionName,
 * lowercases it and dispatches to a handler. Any exception is logged with the serialized contact
 * and turned into a failed ResponseInfo, so callers always get a response object back.
 * getCreateRule reads its filters from the posted token. It either hands off to the overload for a
 * single FId, or queries approved, unforbidden batch rules and merges comma-joined detail from
 * four child tables into each returned row.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using IxbeNo.DE.App.Core.RETAIL;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.CRM;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.App.Core.CRM
{
    public partial class CRMCoupouService : ICoupouService
    {
        /// <summary>
        /// Dispatches a request to one handler and returns that handler's response, or a failed
        /// response carrying a message when the action is unknown or a handler throws.
        /// </summary>
        public ResponseInfo Process(Kingdee.BOS.Context ctx, ContactInfo contact)
        {
            // Result starts false, so the default branch and both catch blocks only need to set
            // ReturnValue to report a failure.
            ResponseInfo resp = new ResponseInfo { Result = false };
            try
            {
                // For "crm/Get" the split gives ["crm", "Get"] and the action becomes "get". An
                // ActionName with no slash makes ElementAt throw, and that exception is caught
                // below and reported as a failure.
                var actionName = contact.ActionName.Split('/').ElementAt(1);
                switch (actionName.ToLower())
                {
                    case "getcrmdata": //获取前端固定数据
                        resp = GetCRMData(ctx, contact);
                        break;
                    case "get":
                        resp = GetCoupon(ctx, contact);
                        break;
                    case "getguestcoupon":
                        // When the VIP platform setting is "1", this action and
                        // "getguestcouponprobably" both go to VIPCardService.getGuestCoupon;
                        // otherwise each goes to its own local method.
                        if (CardCommon.GetVipPlatform(ctx) == "1")
                            resp = VIPCardService.getGuestCoupon(ctx, contact);
                        else
                            resp = getGuestCoupon(ctx, contact);
                        break;
                    case "getguestcouponprobably":
                        if (CardCommon.GetVipPlatform(ctx) == "1")
                            resp = VIPCardService.getGuestCoupon(ctx, contact);
                        else
                            resp = getGuestCouponProbably(ctx, contact);
                        break;
                    case "getcreaterule"://创建优惠券时，获取规则
                        resp = getCreateRule(ctx, contact);
                        break;
                    case "getgroupcreaterule"://创建优惠券时，获取规则
                        resp = getGroupCreateRule(ctx, contact);
                        break;
                    case "markrulereferenced"://券规则已被某个促销活动引用
                        resp = MarkRuleReferenced(ctx, contact);
                        // The log entry is written only after MarkRuleReferenced returns normally;
                        // if it throws, the catch blocks log the error instead.
                        Logger.Info("CY_CRM_MarkCouponRuler", string.Format("{0}", KDObjectConverter.SerializeObject(contact)));
                        break;
                    case "getruleanalysis"://获取优惠券发放分析
                        resp = GetDistributeCoupons(ctx, contact);
                        break;
                    case "getuseanalysis"://获取优惠券使用分析
                        resp = GetCouponUseCoupons(ctx, contact);
                        break;
                    case "create":
                        // The start time is taken before CreateCoupon so the log can record
                        // elapsed seconds. A 1.234 s call logs as "1.23s-" followed by the
                        // serialized contact.
                        DateTime dtime = DateTime.Now;
                        resp = CreateCoupon(ctx, contact);
                        Logger.Info("CY_CreateCoupon", string.Format("{0}s-{1}", (DateTime.Now - dtime).TotalSeconds.ToString("F"), KDObjectConverter.SerializeObject(contact)));
                        break;
                    case "groupcreate":
                        resp = CreateGroupCoupon(ctx, contact);
                        break;
                    case "createbatch":
                        // The same timing pattern as "create": the elapsed time is measured around
                        // CreateCouponBatch and is logged only when it returns without throwing.
                        DateTime dtimeBatch = DateTime.Now;
                        resp = CreateCouponBatch(ctx, contact);
                        Logger.Info("CY_CreateCouponBatch", string.Format("{0}s-{1}", (DateTime.Now - dtimeBatch).TotalSeconds.ToString("F"), KDObjectConverter.SerializeObject(contact)));
                        break;
                    case "createprocess":
                        resp = CreateCouponProcess(ctx, contact);
                        break;
                    case "use":
                        resp = UseCoupon(ctx, contact);
                        break;
                    case "forward":
                        resp = ForwardCoupon(ctx, contact);
                        break;
                    case "getcouponuserecord":
                        resp = GetCouponUseRecord(ctx, contact);
                        break;
                    case "consumetocoupon":
                        resp = ConsumeToCoupon(ctx, contact);
                        break;
                    case "cancelcoupon":
                        resp = BackCouponLst(ctx, contact);
                        break;
                    case "exchangeschema":
                        resp = GetScoreExchangeSchame(ctx, contact);
                        break;
                    case "scoreexchange":
                        resp = DoScoreExchangeCoupon(ctx, contact);
                        break;
                    case "exchangeschemagroup"://获取优惠券组兑换方案
                        resp = GetScoreExchangeSchameGroup(ctx, contact);
                        break;
                    case "exchangeschamegroupinfo":
                        resp = GetScoreExchangeSchameGroupInfo(ctx, contact);
                        break;
                    case "scoreexchangegroup"://积分兑换优惠券组
                        resp = DoScoreExchangeCouponGroup(ctx, contact);
                        break;
                    case "couponsharenum":
                        resp = WriteShareNum(ctx, contact);
                        break;
                    default:
                        // Unknown actions return Result false with this message instead of
                        // throwing.
                        resp.ReturnValue = "未找到对应方法。";
                        break;
                }
            }
            catch (CustomerException cExp)
            {
                // CustomerException carries an error code that MessageHelper turns into the
                // user-facing text. This catch must come before the general Exception catch,
                // because C# rejects a more specific catch that follows a general one.
                Logger.Error("CY_MembershipServiceError", KDObjectConverter.SerializeObject(contact) + MessageHelper.BuildMessage(cExp.errorCode), cExp);
                resp.Result = false;
                resp.ReturnValue = MessageHelper.BuildMessage(cExp.errorCode);
            }
            catch (Exception exp)
            {
                // Any other exception is logged with the full request and reported through its
                // Message text.
                Logger.Error("CY_MembershipServiceError", KDObjectConverter.SerializeObject(contact), exp);
                resp.Result = false;
                resp.ReturnValue = MessageHelper.BuildExceptionMessage(exp.Message);
            }
            return resp;
        }

        #region 创建优惠券
        // 获取创建规则
        private ResponseInfo getCreateRule(Context ctx, ContactInfo contact)
        {
            var resp = new ResponseInfo
            {
                Result = false,
                ReturnValue = string.Empty
            };

            // Defaults stand for "no filter". Because Convert turns a null token into 0 or an
            // empty string, keys missing from the post leave the matching filter off.
            var fid = 0L;
            var couponMedium = string.Empty;
            var couponTypeStr = string.Empty;
            var name = string.Empty;
            var couponkind = string.Empty;
            var filterOutdated = 0;
            var guestId = 0;
            var fPublicAppId = "";
            contact.PostData.HandleToken(token =>
            {
                fid = Convert.ToInt64(token["FId"]);
                couponMedium = Convert.ToString(token["FCouponMedium"]);
                couponTypeStr = Convert.ToString(token["FCouponType"]);
                name = Convert.ToString(token["Name"]);
                couponkind = Convert.ToString(token["FCouponKind"]);
                filterOutdated = Convert.ToInt32(token["FilterOutdated"]);
                guestId = Convert.ToInt32(token["FGuestId"]);
                fPublicAppId = Convert.ToString(token["FPUBLICAPPID"]);
            });
            // With a positive FId, every other filter except guestId is ignored and the overload
            // builds the whole response.
            if (fid > 0)
            {
                return getCreateRule(ctx, fid, guestId);
            }

            // With a guest, FGuestHasQty comes from a per-rule count of that guest's coupons.
            // Without one, the column is the literal 0 and no join is added. For example, guestId
            // 0 yields "0 as FGuestHasQty" and an empty join clause.
            var guestHasQty = guestId > 0 ? "cop.FGuestHasQty" : "0";
            // guestId is an int, so only digits are formatted into this join text; all string
            // filters below are passed as parameters.
            var guestCouponTable = guestId <= 0 ? "" : string.Format(@"left join (select FBATCHRULEID, COUNT(1) as FGuestHasQty from T_CRM_Coupon where FGuestID={0} group by FBATCHRULEID) cop on cop.FBATCHRULEID = t.FID", guestId);
            // The empty-string columns at the top are placeholders that the loop below overwrites
            // with joined ids, numbers and names. FBatchAvailableQty is the batch quantity minus
            // the distributed quantity, with null counted as 0; for example, 100 - 30 = 70. The
            // WHERE keeps only rows with document status 'C' and forbid status 'A' whose app id is
            // empty or equals the posted one.
            var sql = string.Format(@"/*dialect*/
            					SELECT  
            					'' as FUseOrgId, '' as FExceptFoodGroupId, '' as FExceptFoodGroupNo,
            					'' as FUseOrgName, '' as FExceptFoodGroupName
                                ,'' as FIncludeFoodGroupId,'' as FIncludeFoodGroupNo, '' as FIncludeFoodGroupName
            					--useOrg.FUSEORGID,exfg.FEXCEPTFOODGROUPID,
                                --新加 dev 2020/4/28
                                ,t.FRadioValidTypeGroup ,t.FRadioDynamicDateGroup 
                                ,t.FUntilStartDays  ,t.FEffectWeek ,t.FRadioFoodGroup ,
            					t.FId 
            					, FPrefix 
            					, FAppendix 
            					, FStart 
            					, FEnd 
            					, FValueLen 
            					, FBillNo 
            					, t.FCreateOrgId 
            					, FCouponMedium 
            					, FCouponType
                                , t.FISNEW   --修改点  增加参数
                                ,convert(varchar(200),t.FCOUPONFOODID) as  FCOUPONFOODID --修改增加
                                ,f.FNUMBER as FCouponFoodNo --修改增加
                                ,fL.FNAME as FCouponFoodName --修改增加
            					, FCouponkind 
            					, FDenomination 
            					, FDiscRate 
            					, FDiscAmt 
            					, FPublishDate 
            					, FEnableType 
            					, FEndTime 
            					, FDays 
            					, FBatchQty
            					, (FBatchQty - isnull(t.FDISTRIBUTEDQTY,0)) as FBatchAvailableQty   --修改1
                                , {1} as FGuestHasQty 
            					, t.FCreateDate 
            					, FMaxForeach 
            					, FMinOrderAmt 
            					, FCanForward 
            					, FApplyEndDate 
            					, t.FName 
            					, FDescription 
            					, t.FDocumentStatus 
            					, t.FForbidStatus
            					, t.FReferenceType
            					, t.FPrice
                              , t.FPhoneShowName
                              , t.FCOUPONCREATEWAY
                              , t.FPUBLICAPPID
                              , t.FOnlyCouponPack
            					FROM T_CRM_CouponBatchCreate t
            					left join POS_FOODDEF f on f.FOODID=t.FCOUPONFOODID 
            					left join POS_FOODDEF_L fl on f.FOODID=fl.FOODID and fl.FLOCALEID=2052 
                                {0}
                                where t.FDOCUMENTSTATUS='C' and t.FFORBIDSTATUS='A'  and (t.FPUBLICAPPID='' or  t.FPUBLICAPPID=@FPublicAppId)",
                              guestCouponTable, guestHasQty);
            // The app id parameter is always bound because the base WHERE clause references it,
            // even when the posted value is empty.
            var sqlParams = new List<SqlParam>
            {
                new SqlParam("@FPublicAppId", KDDbType.String, fPublicAppId)
            };

            // Each optional filter appends an AND clause and its parameter only when the posted
            // value is non-empty, so clause and parameter stay in step.
            if (!string.IsNullOrEmpty(couponMedium))
            {//数据库存储 券按媒介发放 优惠券面额固定 1 智能触发  2 主动获取 
                sql += " and FCouponMedium=@FCouponMedium ";
                sqlParams.Add(new SqlParam("@FCouponMedium", KDDbType.String, couponMedium));
            }
            if (!string.IsNullOrEmpty(couponTypeStr))
            {
                sql += " and FCouponType=@FCouponType ";
                sqlParams.Add(new SqlParam("@FCouponType", KDDbType.String, couponTypeStr));
            }
            if (!string.IsNullOrEmpty(couponkind))
            {
                sql += " and FCouponKind=@FCouponKind ";
                sqlParams.Add(new SqlParam("@FCouponKind", KDDbType.String, couponkind));
            }
            if (!string.IsNullOrEmpty(name))
            {
                sql += " and t.FName like @FName ";
                // The name filter is a substring match; "Tea" matches a rule named "Green Tea
                // Voucher".
                sqlParams.Add(new SqlParam("@FName", KDDbType.String, "%" + name + "%"));
            }
            if (filterOutdated > 0)
            {//过滤过期的券
                // Keeps rules with FENABLETYPE 2. It also keeps rules with FENABLETYPE 1 whose
                // FENDTIME is on or after today's date as a yyyy-mm-dd string (style 21, first 10
                // characters), plus the dynamic-date case with FRADIODYNAMICDATEGROUP 1, which has
                // no end-date check.
                sql += @" and (FENABLETYPE=2 
                          or (FENABLETYPE=1 and FRadioValidTypeGroup=0 and FENDTIME >= convert(varchar(10), getdate(),21))
						  or (FENABLETYPE=1 and FRadioValidTypeGroup=1 and FENDTIME >= convert(varchar(10), getdate(),21))
						  or (FENABLETYPE=1 and FRadioValidTypeGroup=2 and FRADIODYNAMICDATEGROUP=2 and FENDTIME >= convert(varchar(10), getdate(),21))
						  or (FENABLETYPE=1 and FRadioValidTypeGroup=2 and FRADIODYNAMICDATEGROUP=1)
				)";
            }

            // A null dataset or one with no tables returns Result false with an empty-string
            // ReturnValue, unlike the zero-row case further down, which returns the empty table.
            var dsResult = DBUtils.ExecuteDataSet(ctx, sql, sqlParams);
            if (dsResult == null || dsResult.Tables.Count == 0)
            {
                return resp;
            }

            var dt = dsResult.Tables[0];
            if (dt.Rows.Count > 0)
            {
                // All rule ids from the main result go into one int-table parameter. The four
                // child queries below share it, matching child rows through fn_StrSplit inside
                // EXISTS.
                var commandParameters = new List<SqlParam>
                        {
                            new SqlParam("@FID", KDDbType.udt_inttable,
                                dt.AsEnumerable().Select(r => Convert.ToInt32(r["FId"])).ToArray())
                        };
                // Fetches the exchange foods for each rule, with food number and name. Only type-4
                // new-style rows use this result in the loop below.
                var sqlDE = @"select DISTINCT au.fid,au.FCOUPONFOODID,f.FNUMBER,fl.FNAME from T_CRM_CouponExchangeFood au
                                                                            left join POS_FOODDEF f on f.FOODID=au.FCOUPONFOODID
                                                                            LEFT JOIN POS_FOODDEF_L  fl ON f.FOODID=fl.FOODID
                                                                            WHERE EXISTS (SELECT 1 FROM TABLE(fn_StrSplit(@FID, ',',1)) B WHERE B.FID=au.FID)";
                var DE = DBUtils.ExecuteDynamicObject(ctx, sqlDE, null, null, CommandType.Text, commandParameters.ToArray());
                // Groups child rows per rule id and comma-joins ids, numbers and names in the same
                // order. A rule 7 with foods 11 and 12 gives FCOUPONFOODID "11,12", with numbers
                // and names in matching positions.
                var DEData = DE.GroupBy(p => new { fid = Convert.ToInt32(p["fid"]) }).Select(g =>
                new
                {
                    g.Key.fid,
                    FCOUPONFOODID = string.Join(",", g.Select(k => k["FCOUPONFOODID"].ToString())),
                    FCOUPONFOODNO = string.Join(",", g.Select(k => k["FNUMBER"].ToString())),
                    FCOUPONFOODNAME = string.Join(",", g.Select(k => k["FNAME"].ToString()))
                });

                // Fetches the organizations each rule may be used in, with names taken from locale
                // 2052 rows.
                var sqluse = @"select DISTINCT cbo.fid,cbo.FUSEORGID,orgl.FNAME  from T_CRM_CouponBatchUseOrg cbo
                                                                            left join T_ORG_ORGANIZATIONS_L orgl on orgl.FORGID = cbo.FUSEORGID and orgl.FLOCALEID=2052
                                                                            WHERE EXISTS (SELECT 1 FROM TABLE(fn_StrSplit(@FID, ',',1)) B WHERE B.FID=cbo.FID)";
                var UO = DBUtils.ExecuteDynamicObject(ctx, sqluse, null, null, CommandType.Text, commandParameters.ToArray());
                var UOData = UO.GroupBy(p => new { fid = Convert.ToInt32(p["fid"]) }).Select(g =>
                new
                {
                    g.Key.fid,
                    FUSEORGID = string.Join(",", g.Select(k => k["FUSEORGID"].ToString())),
                    FUSEORGNAME = string.Join(",", g.Select(k => k["FNAME"].ToString()))
                });

                // Fetches the food groups excluded from each rule, looking up number and name in
                // the food-kind tables.
                var sqlex = @"select DISTINCT au.fid,au.FEXCEPTFOODGROUPID,fk.FNUMBER,fkl.FNAME from T_CRM_CouponBatchExceptFG au
                                                                            left join Pos_FoodKind fk on fk.FID=au.FEXCEPTFOODGROUPID
                                                                            left join POS_FOODKIND_L fkl on fkl.FID = fk.FID and fkl.FLOCALEID=2052	
                                                                            WHERE EXISTS (SELECT 1 FROM TABLE(fn_StrSplit(@FID, ',',1)) B WHERE B.FID=au.FID)";
                var EF = DBUtils.ExecuteDynamicObject(ctx, sqlex, null, null, CommandType.Text, commandParameters.ToArray());
                var EFData = EF.GroupBy(p => new { fid = Convert.ToInt32(p["fid"]) }).Select(g =>
                new
                {
                    g.Key.fid,
                    FEXCEPTFOODGROUPID = string.Join(",", g.Select(k => k["FEXCEPTFOODGROUPID"].ToString())),
                    FEXCEPTFOODGROUPNO = string.Join(",", g.Select(k => k["FNUMBER"].ToString())),
                    FEXCEPTFOODGROUPNAME = string.Join(",", g.Select(k => k["FNAME"].ToString()))
                });

                // Fetches the included entries for each rule, looking up number and name in the
                // food definition tables. Convert.ToString is used here, so a null value joins as
                // an empty string.
                var sqlIN = @"select DISTINCT au.fid,au.FINCLUDEFOODGROUPID,fk.FNUMBER,fkl.FNAME from T_CRM_CouponBatchIncludeFG au
                                                                            left join POS_FOODDEF fk on fk.FOODID=au.FINCLUDEFOODGROUPID
                                                                            left join POS_FOODDEF_L fkl on fkl.FOODID = fk.FOODID and fkl.FLOCALEID=2052
                                                                            WHERE EXISTS (SELECT 1 FROM TABLE(fn_StrSplit(@FID, ',',1)) B WHERE B.FID=au.FID)";
                var IN = DBUtils.ExecuteDynamicObject(ctx, sqlIN, null, null, CommandType.Text, commandParameters.ToArray());
                // These grouped results are deferred LINQ queries, so each Count and
                // FirstOrDefault in the loop re-runs the grouping over the fetched rows.
                var INData = IN.GroupBy(p => new { fid = Convert.ToInt32(p["fid"]) }).Select(g =>
                 new
                 {
                     g.Key.fid,
                     FINCLUDEFOODGROUPID = string.Join(",", g.Select(k => Convert.ToString(k["FINCLUDEFOODGROUPID"]))),
                     FINCLUDEFOODGROUPNO = string.Join(",", g.Select(k => Convert.ToString(k["FNUMBER"]))),
                     FINCLUDEFOODGROUPNAME = string.Join(",", g.Select(k => Convert.ToString(k["FNAME"])))
                 });

                // Merges the child data into each main row by matching FId. A row with no child
                // match keeps the empty-string placeholders from the main query.
                for (var i = 0; i < dt.Rows.Count; i++)
                {
                    // Only rows with coupon type "4" and FISNEW "1" have their food columns
                    // replaced by the joined exchange-food list. Other rows keep the single food
                    // id, number and name joined in the main query.
                    if (dt.Rows[i]["FCOUPONTYPE"] != null && dt.Rows[i]["FCOUPONTYPE"].ToString() == "4" && dt.Rows[i]["FISNEW"] != null && dt.Rows[i]["FISNEW"].ToString() == "1")
                    {
                        //打印 原先指定菜品信息
                        if (DEData != null || DEData.Count() > 0)
                        {
                            // The joined exchange-food entry for this row is looked up by FId.
                            // When none exists, the food columns are blanked rather than left with
                            // the main query's single-food values.
                            var dienewList = DEData.Where(p => p != null).FirstOrDefault(p => p.fid == Convert.ToInt32(dt.Rows[i]["FId"]));
                            if (dienewList != null)
                            {
                                dt.Rows[i]["FCOUPONFOODID"] = dienewList.FCOUPONFOODID;
                                dt.Rows[i]["FCouponFoodNo"] = dienewList.FCOUPONFOODNO;
                                dt.Rows[i]["FCouponFoodName"] = dienewList.FCOUPONFOODNAME;
                            }
                            else
                            {
                                dt.Rows[i]["FCOUPONFOODID"] = ""; //因为界面需要使用，所以设置默认值为空
                                dt.Rows[i]["FCouponFoodNo"] = "";
                                dt.Rows[i]["FCouponFoodName"] = "";
                            }
                        }
                    }
                    // Use-organization ids and names are copied in only when some rule has use-org
                    // rows and this rule is among them.
                    if (UOData != null && UOData.Count() > 0)
                    {
                        var dienewList = UOData.Where(p => p != null).FirstOrDefault(p => p.fid == Convert.ToInt32(dt.Rows[i]["FId"]));
                        if (dienewList != null)
                        {
                            dt.Rows[i]["FUseOrgId"] = dienewList.FUSEORGID;
                            dt.Rows[i]["FUseOrgName"] = dienewList.FUSEORGNAME;
                        }
                    }
                    // Excluded food-group columns are filled the same way, from the entry whose
                    // fid equals this row's FId.
                    if (EFData != null && EFData.Count() > 0)
                    {
                        var dienewList = EFData.Where(p => p != null).FirstOrDefault(p => p.fid == Convert.ToInt32(dt.Rows[i]["FId"]));
                        if (dienewList != null)
                        {
                            dt.Rows[i]["FExceptFoodGroupId"] = dienewList.FEXCEPTFOODGROUPID;
                            dt.Rows[i]["FExceptFoodGroupNo"] = dienewList.FEXCEPTFOODGROUPNO;
                            dt.Rows[i]["FExceptFoodGroupName"] = dienewList.FEXCEPTFOODGROUPNAME;
                        }
                    }
                    // Included-group columns are filled the same way as the excluded groups.
                    if (INData != null && INData.Count() > 0)
                    {
                        var dienewList = INData.Where(p => p != null).FirstOrDefault(p => p.fid == Convert.ToInt32(dt.Rows[i]["FId"]));
                        if (dienewList != null)
                        {
                            dt.Rows[i]["FIncludeFoodGroupId"] = dienewList.FINCLUDEFOODGROUPID;
                            dt.Rows[i]["FIncludeFoodGroupNo"] = dienewList.FINCLUDEFOODGROUPNO;
                            dt.Rows[i]["FIncludeFoodGroupName"] = dienewList.FINCLUDEFOODGROUPNAME;
                        }
                    }
                }

                // A non-empty result returns Result true with the enriched DataTable itself as
                // ReturnValue.
                resp.Result = true;
                resp.ReturnValue = dt;
            }
            else
            {
                // A query that matches no rules still returns the empty table, but with Result
                // false, so callers must check Result before treating the table as data.
                resp.Result = false;
                resp.ReturnValue = dt;
            }
            return resp;
        }
        #endregion
    }
}
