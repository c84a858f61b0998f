/*
 * Reads coupon records from the CRM coupon tables and enriches each one with comma-joined lists of
 * allowed-use organizations, excluded food groups and included food groups, plus an in-memory
 * expiry flag. It also builds parameterized UPDATE statements that record a coupon's distribution,
 * use or transfer. The three GetCouponInfo overloads all splice the shared COUPONINFOSQL select
 * into a larger statement. They then format the user's locale into it, run it through DBUtils and
 * post-process the rows. The coupon's medium and rule flag decide whether the org and food-group
 * lists come from batch-rule tables keyed by FBATCHRULEID or from per-coupon tables keyed by FID.
 * GetUpStateSqlObject only returns statements for the caller to execute, and GetCardInfoByCoupon
 * finds the guest card behind a coupon number.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.App.Core.Entry;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// Every member is static or const, so the class keeps no state between calls.
    /// </summary>
    public class CouponService
    {
        #region 基础操作
        /// <summary>
        /// 优惠券明细查询
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="couponNo"></param>
        /// <returns></returns>
        public static DataTable GetCouponInfo(Context ctx, long orgId, string couponNo)
        {
            // The T-SQL runs exactly one of three SELECTs. If the coupon's FCOUPONMEDIUM is '2',
            // or else if FIsNewRule is '1', it uses the batch use-org and batch except-food-group
            // tables joined through A.FBATCHRULEID. Otherwise it uses the per-coupon allow-org and
            // except-food-group tables joined on A.FID. An unknown number makes both IF tests
            // compare NULL, so it falls to the last branch, which returns no rows. Each list is
            // built with STUFF over FOR XML PATH(''): orgs 101 and 205 give ",101,205", and STUFF
            // drops the first character to give "101,205".
            string sql = string.Format(@"/*dialect*/ if ( select  FCOUPONMEDIUM from T_CRM_Coupon  where FNUMBER=@FNumber) ='2'  {0}  
left join (
										select t.FID ,
											FALLOWUSEORGID = (STUFF((select distinct ','+ CONVERT(varchar, au.FUSEORGID) from T_CRM_CouponBatchUseOrg au
																				left join T_CRM_Coupon cc on cc.FBATCHRULEID = au.FID
																				where cc.FNUMBER=@FNumber for xml path('')), 1,	1,'')
															)
														from T_CRM_CouponBatchUseOrg t
														left join T_CRM_Coupon cc on cc.FBATCHRULEID = t.FID where cc.FNUMBER=@FNumber
														group by t.FID
										) allOrg on allOrg.FID = A.FBATCHRULEID
left join (
										select t.FID ,
										FEXCEPTFOODGROUPID = (
												STUFF((select distinct ','+ CONVERT(varchar, FEXCEPTFOODGROUPID) from T_CRM_CouponBatchExceptFG au
														left join T_CRM_Coupon cc on cc.FBATCHRULEID = au.FID
														where cc.FNUMBER=@FNumber	for xml path('')),1,1,'')
										),
										FEXCEPTFOODGROUPNO = (
												STUFF((select distinct ','+ CONVERT(varchar, fk.FNUMBER) 
														from T_CRM_CouponBatchExceptFG au
														left join Pos_FoodKind fk on fk.FID=au.FEXCEPTFOODGROUPID
														left join T_CRM_Coupon cc on cc.FBATCHRULEID = au.FID
														where cc.FNUMBER=@FNumber	for xml path('')),1,1,'')
										)
										from T_CRM_CouponBatchExceptFG t
										left join T_CRM_Coupon cc on cc.FBATCHRULEID = t.FID where cc.FNUMBER=@FNumber
										group by t.FID
									)exceptFoodGroup on exceptFoodGroup.FID=A.FBATCHRULEID

                                      

where A.FNUMber=@FNumber 
else 
  if (select FIsNewRule  from T_CRM_Coupon  where FNUMBER=@FNUMBER)='1' 
   {0} left join (
										select t.FID ,
											FALLOWUSEORGID = (STUFF((select distinct ','+ CONVERT(varchar, au.FUSEORGID) from T_CRM_CouponBatchUseOrg au
																				left join T_CRM_Coupon cc on cc.FBATCHRULEID = au.FID
																				where cc.FNUMBER=@FNumber for xml path('')), 1,	1,'')
															)
														from T_CRM_CouponBatchUseOrg t
														left join T_CRM_Coupon cc on cc.FBATCHRULEID = t.FID where cc.FNUMBER=@FNumber
														group by t.FID
										) allOrg on allOrg.FID = A.FBATCHRULEID
left join (
										select t.FID ,
										FEXCEPTFOODGROUPID = (
												STUFF((select distinct ','+ CONVERT(varchar, FEXCEPTFOODGROUPID) from T_CRM_CouponBatchExceptFG au
														left join T_CRM_Coupon cc on cc.FBATCHRULEID = au.FID
														where cc.FNUMBER=@FNumber	for xml path('')),1,1,'')
										),
										FEXCEPTFOODGROUPNO = (
												STUFF((select distinct ','+ CONVERT(varchar, fk.FNUMBER) 
														from T_CRM_CouponBatchExceptFG au
														left join Pos_FoodKind fk on fk.FID=au.FEXCEPTFOODGROUPID
														left join T_CRM_Coupon cc on cc.FBATCHRULEID = au.FID
														where cc.FNUMBER=@FNumber	for xml path('')),1,1,'')
										)
										from T_CRM_CouponBatchExceptFG t
										left join T_CRM_Coupon cc on cc.FBATCHRULEID = t.FID where cc.FNUMBER=@FNumber
										group by t.FID
									)exceptFoodGroup on exceptFoodGroup.FID=A.FBATCHRULEID                                       

where A.FNUMber=@FNumber 
else
 {0}  left join (
										select t.FID ,
											FALLOWUSEORGID = (STUFF((select distinct ','+ CONVERT(varchar, FALLOWUSEORGID) from T_CRM_CouponAllowUseOrg au
																				left join T_CRM_Coupon cc on cc.FID = au.FID
																				where cc.FNUMBER=@FNumber for xml path('')), 1,	1,'')
															)
														from T_CRM_CouponAllowUseOrg t
														left join T_CRM_Coupon cc on cc.FID = t.FID where cc.FNUMBER=@FNumber
														group by t.FID
										) allOrg on allOrg.FID = A.FID
left join (
										select t.FID ,
										FEXCEPTFOODGROUPID = (
												STUFF((select distinct ','+ CONVERT(varchar, FEXCEPTFOODGROUPID) from T_CRM_CouponExFoodGroup au
														left join T_CRM_Coupon cc on cc.FID = au.FID
														where cc.FNUMBER=@FNumber	for xml path('')),1,1,'')
										),
										FEXCEPTFOODGROUPNO = (
												STUFF((select distinct ','+ CONVERT(varchar, fk.FNUMBER) 
														from T_CRM_CouponExFoodGroup au
														left join Pos_FoodKind fk on fk.FID=au.FEXCEPTFOODGROUPID
														left join T_CRM_Coupon cc on cc.FID = au.FID
														where cc.FNUMBER=@FNumber	for xml path('')),1,1,'')
										)
										from T_CRM_CouponExFoodGroup t
										left join T_CRM_Coupon cc on cc.FID = t.FID where cc.FNUMBER=@FNumber
										group by t.FID
									)exceptFoodGroup on exceptFoodGroup.FID=A.FID
									where A.FNUMber=@FNumber
", COUPONINFOSQL);
            // One @FNumber parameter serves the IF tests and every subquery in all three branches.
            var paramsList = new List<SqlParam>()
            {
                new SqlParam("@FNumber", KDDbType.String, couponNo)
            };
            // This is replaced by the query's first table below, and the enrichment steps run only
            // when that table has rows.
            var dt = new DataTable();
            // This first Format inserted COUPONINFOSQL text whose own {0} placeholders stay
            // literal. This second Format fills them with the user's LCID, which selects the
            // localized coupon name and coupon-type caption. Any other brace in the statement
            // would make this Format throw.
            var ds = DBUtils.ExecuteDataSet(ctx, string.Format(sql, ctx.UserLocale.LCID), paramsList);
            if (ds != null || ds.Tables.Count > 0)
            {
                // Only the first result table is read, because the IF/ELSE produces a single
                // SELECT.
                dt = ds.Tables[0];
            }
            // Included food groups and the expiry flag are resolved only when the coupon was
            // found.
            if (dt.Rows.Count > 0)
            {
                // Every row's batch rule id goes into one int-table parameter, so a single query
                // fetches included food groups for all rows. For example, rows with FBatchRuleId 7
                // and 9 pass [7, 9].
                var includeParams = new List<SqlParam>()
                {
                    new SqlParam( "@FID", KDDbType.udt_inttable, dt.AsEnumerable().Select(r => Convert.ToInt32(r["FBatchRuleId"])).ToArray())
                };
                // fn_StrSplit expands the @FID parameter into rows, and EXISTS keeps
                // included-food-group entries whose au.FID equals one of those batch rule ids. The
                // joins add each group's food number and a name in a fixed locale.
                string includeSql = @"select au.fid,au.FINCLUDEFOODGROUPID FIncludeFoodGroupId,fk.FNUMBER FIncludeFoodGroupNo,fkl.FNAME FIncludeFoodGroupName 
                from T_CRM_CouponBatchIncludeFG au
                left join POS_FOODDEF fk on fk.FOODID=au.FINCLUDEFOODGROUPID
                left join POS_FOODDEF_L fkl on fkl.FOODID = fk.FOODID and fkl.FLOCALEID=2052
                where EXISTS (SELECT 1 FROM TABLE(fn_StrSplit(@FID, ',',1)) B WHERE B.FID=au.FID)";
                // The result carries one object per included food group, with fid holding its
                // batch rule id.
                var dys = DBUtils.ExecuteDynamicObject(ctx, includeSql, null, null, CommandType.Text, includeParams.ToArray());
                // Groups by batch rule id and comma-joins ids and numbers. Rule 7 with groups 3
                // and 8 numbered F03 and F08 yields "3,8" and "F03,F08". Convert.ToString turns a
                // missing number into an empty entry. The query is deferred, so each
                // FirstOrDefault below re-runs the grouping over dys.
                var grouInfos = dys
                    .GroupBy(p => new { fid = Convert.ToInt32(p["fid"]) })
                    .Select(g => new
                    {
                        g.Key.fid,
                        FIncludeFoodGroupId = string.Join(",", g.Select(k => k["FIncludeFoodGroupId"].ToString())),
                        FIncludeFoodGroupNo = string.Join(",", g.Select(k => Convert.ToString(k["FIncludeFoodGroupNo"])))
                    });
                //数据处理
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (grouInfos != null || grouInfos.Count() > 0)
                    {
                        // The row is matched to its group by the same batch rule id that was
                        // passed in the parameter.
                        var info = grouInfos.FirstOrDefault(a => a.fid == Convert.ToInt32(dt.Rows[i]["FBatchRuleId"]));
                        if (info != null)
                        {
                            // Overwrites the empty placeholder columns that COUPONINFOSQL selects
                            // for included food groups.
                            dt.Rows[i]["FIncludeFoodGroupId"] = info.FIncludeFoodGroupId;
                            dt.Rows[i]["FIncludeFoodGroupNo"] = info.FIncludeFoodGroupNo;
                        }
                        else
                        {
                            // Rows whose batch rule has no included groups are given empty
                            // strings.
                            dt.Rows[i]["FIncludeFoodGroupId"] = "";
                            dt.Rows[i]["FIncludeFoodGroupNo"] = "";
                        }
                    }
                    //以下属性为实体属性，下发时需要计算，并不传送到客户端
                    //满足定时规则, 但没有规则设置
                    if (Convert.ToInt32(dt.Rows[i]["FIsOutDated"]) == 0 && Convert.ToString(dt.Rows[i]["FRadioValidTypeGroup"]) != "")
                    {
                        //未过期情况
                        if (DateTime.Compare(Convert.ToDateTime(dt.Rows[i]["FPublishDate"]), DateTime.Now.Date) <= 0)//发布日期小于今天
                        {
                            //如果是从发布日开始 -- 且指定了星期
                            if (Convert.ToInt32(dt.Rows[i]["FRadioDynamicDateGroup"]) == 2 && Convert.ToInt32(dt.Rows[i]["FRadioValidTypeGroup"]) == 2)
                            {
                                //那么 如果今天不属于设定的星期，设置为过期
                                if (!Convert.ToString(dt.Rows[i]["FEffectWeek"]).Contains(Convert.ToString((int)DateTime.Now.DayOfWeek)))
                                {
                                    // DayOfWeek runs from 0 for Sunday to 6 for Saturday, and
                                    // FEffectWeek is tested by substring. With "1,3,5", a
                                    // Wednesday (3) keeps the coupon valid and a Tuesday (2) marks
                                    // it. The flag changes only this result row and is not written
                                    // back to the database.
                                    dt.Rows[i]["FIsOutDated"] = "1";
                                }
                            }
                        }
                        else
                        {
                            // A publish date later than today makes the coupon count as outdated
                            // in the returned rows.
                            dt.Rows[i]["FIsOutDated"] = "1";
                        }
                    }
                }
            }
            // The table is empty when no coupon matches the number.
            return dt;
        }

        /// <summary>
        /// 优惠券查询
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="couponId"></param>
        /// <returns></returns>
        public static DataTable GetCouponInfo(Context ctx, long orgId, int couponId)
        {
            // Same three-branch statement as the number-based overload but keyed by the integer
            // FID. Its last branch filters the allow-org and except-food-group tables on FID
            // directly, with no join back to T_CRM_Coupon. A missing FID falls through both IF
            // tests and returns no rows.
            string sql = string.Format(@"/*dialect*/ if (select  FCOUPONMEDIUM from T_CRM_Coupon  where FID=@FID) ='2' {0}  
			    left join (
					                        select t.FID ,
											FALLOWUSEORGID = (STUFF((select distinct ','+ CONVERT(varchar, au.FUSEORGID) from T_CRM_CouponBatchUseOrg au
																				left join T_CRM_Coupon cc on cc.FBATCHRULEID = au.FID
																				where cc.FID=@FID for xml path('')), 1,	1,'')
															)
														from T_CRM_CouponBatchUseOrg t
														left join T_CRM_Coupon cc on cc.FBATCHRULEID = t.FID where cc.FID=@FID 
														group by t.FID
										) allOrg on allOrg.FID = A.FBATCHRULEID
                left join (
					                    select t.FID ,
										FEXCEPTFOODGROUPID = (
												STUFF((select distinct ','+ CONVERT(varchar, FEXCEPTFOODGROUPID) from T_CRM_CouponBatchExceptFG au
														left join T_CRM_Coupon cc on cc.FBATCHRULEID = au.FID
														where cc.FID=@FID 	for xml path('')),1,1,'')
										),
										FEXCEPTFOODGROUPNO = (
												STUFF((select distinct ','+ CONVERT(varchar, fk.FNUMBER) 
														from T_CRM_CouponBatchExceptFG au
														left join Pos_FoodKind fk on fk.FID=au.FEXCEPTFOODGROUPID
														left join T_CRM_Coupon cc on cc.FBATCHRULEID = au.FID
														where cc.FID=@FID 	for xml path('')),1,1,'')
										)
										from T_CRM_CouponBatchExceptFG t
										left join T_CRM_Coupon cc on cc.FBATCHRULEID = t.FID where cc.FID=@FID 
										group by t.FID
									)exceptFoodGroup on exceptFoodGroup.FID=A.FBATCHRULEID
                               
				where A.FID=@FID 
else 
 if(select FIsNewRule  from T_CRM_Coupon  where FID=@FID)='1' {0} 
left join (
					                    select t.FID ,
											FALLOWUSEORGID = (STUFF((select distinct ','+ CONVERT(varchar, au.FUSEORGID) from T_CRM_CouponBatchUseOrg au
																				left join T_CRM_Coupon cc on cc.FBATCHRULEID = au.FID
																				where cc.FID=@FID for xml path('')), 1,	1,'')
															)
														from T_CRM_CouponBatchUseOrg t
														left join T_CRM_Coupon cc on cc.FBATCHRULEID = t.FID where cc.FID=@FID 
														group by t.FID
										) allOrg on allOrg.FID = A.FBATCHRULEID
                left join (
					select t.FID ,
										FEXCEPTFOODGROUPID = (
												STUFF((select distinct ','+ CONVERT(varchar, FEXCEPTFOODGROUPID) from T_CRM_CouponBatchExceptFG au
														left join T_CRM_Coupon cc on cc.FBATCHRULEID = au.FID
														where cc.FID=@FID 	for xml path('')),1,1,'')
										),
										FEXCEPTFOODGROUPNO = (
												STUFF((select distinct ','+ CONVERT(varchar, fk.FNUMBER) 
														from T_CRM_CouponBatchExceptFG au
														left join Pos_FoodKind fk on fk.FID=au.FEXCEPTFOODGROUPID
														left join T_CRM_Coupon cc on cc.FBATCHRULEID = au.FID
														where cc.FID=@FID 	for xml path('')),1,1,'')
										)
										from T_CRM_CouponBatchExceptFG t
										left join T_CRM_Coupon cc on cc.FBATCHRULEID = t.FID where cc.FID=@FID 
										group by t.FID
									)exceptFoodGroup on exceptFoodGroup.FID=A.FBATCHRULEID                                                              
				where A.FID=@FID 
 else
   {0}  left join (
					select FID ,
					FALLOWUSEORGID = (
							STUFF((select distinct ','+ CONVERT(varchar, FALLOWUSEORGID) from T_CRM_CouponAllowUseOrg 
										where FID=@FID for xml path('')), 1,1,'')
					)
					from T_CRM_CouponAllowUseOrg 
					where FID=@FID
					group by FID
				) allOrg on allOrg.FID = A.FID
				left join (
					select FID ,
					FEXCEPTFOODGROUPID = (
							STUFF((select distinct ','+ CONVERT(varchar, FEXCEPTFOODGROUPID) from T_CRM_CouponExFoodGroup 
										where FID=@FID for xml path('')), 1,1,'')
					),
					FEXCEPTFOODGROUPNO=(
							STUFF((select distinct ','+ CONVERT(varchar, fk.FNUMBER) 
							from T_CRM_CouponExFoodGroup au
							left join Pos_FoodKind fk on fk.FID=au.FEXCEPTFOODGROUPID
										where au.FID=@FID for xml path('')), 1,1,'')
					)
					from T_CRM_CouponExFoodGroup 
					where FID=@FID
					group by FID
				)exceptFoodGroup on exceptFoodGroup.FID=A.FID


				where A.FID=@FID
", COUPONINFOSQL);
            // A single Int32 @FID is shared by the IF tests and all subqueries.
            var paramsList = new List<SqlParam>()
            {
                new SqlParam("@FID", KDDbType.Int32, couponId)
            };
            var dt = new DataTable();
            // The locale LCID is formatted into the inserted COUPONINFOSQL placeholders, as in the
            // number-based overload.
            var ds = DBUtils.ExecuteDataSet(ctx, string.Format(sql, ctx.UserLocale.LCID), paramsList);
            if (ds != null || ds.Tables.Count > 0)
            {
                // Only the first table is used, since exactly one SELECT runs.
                dt = ds.Tables[0];
            }
            // Enrichment and expiry checks are skipped when the id matched nothing.
            if (dt.Rows.Count > 0)
            {
                // DataRow column lookup ignores case, so FBATCHRULEID reads the FBatchRuleId
                // column that COUPONINFOSQL produces.
                var includeParams = new List<SqlParam>()
                {
                    new SqlParam( "@FID", KDDbType.udt_inttable, dt.AsEnumerable().Select(r => Convert.ToInt32(r["FBATCHRULEID"])).ToArray())
                };
                // This is the same included-food-group lookup as in the number-based overload,
                // matched by batch rule id through fn_StrSplit.
                string includeSql = @"select au.fid,au.FINCLUDEFOODGROUPID FIncludeFoodGroupId,fk.FNUMBER FIncludeFoodGroupNo,fkl.FNAME FIncludeFoodGroupName 
                from T_CRM_CouponBatchIncludeFG au
                left join POS_FOODDEF fk on fk.FOODID=au.FINCLUDEFOODGROUPID
                left join POS_FOODDEF_L fkl on fkl.FOODID = fk.FOODID and fkl.FLOCALEID=2052
                where EXISTS (SELECT 1 FROM TABLE(fn_StrSplit(@FID, ',',1)) B WHERE B.FID=au.FID)";
                // Rows come back as dynamic objects, with fid holding the batch rule id.
                var dys = DBUtils.ExecuteDynamicObject(ctx, includeSql, null, null, CommandType.Text, includeParams.ToArray());
                // Ids and numbers are comma-joined per batch rule id, so groups 3 and 8 become
                // "3,8".
                var grouInfos = dys
                    .GroupBy(p => new { fid = Convert.ToInt32(p["fid"]) })
                    .Select(g => new
                    {
                        g.Key.fid,
                        FIncludeFoodGroupId = string.Join(",", g.Select(k => k["FIncludeFoodGroupId"].ToString())),
                        FIncludeFoodGroupNo = string.Join(",", g.Select(k => Convert.ToString(k["FIncludeFoodGroupNo"])))
                    });
                //数据处理
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (grouInfos != null || grouInfos.Count() > 0)
                    {
                        // Each row takes the group whose fid equals its own batch rule id.
                        var info = grouInfos.FirstOrDefault(a => a.fid == Convert.ToInt32(dt.Rows[i]["FBATCHRULEID"]));
                        if (info != null)
                        {
                            // Fills the empty placeholders left by COUPONINFOSQL.
                            dt.Rows[i]["FIncludeFoodGroupId"] = info.FIncludeFoodGroupId;
                            dt.Rows[i]["FIncludeFoodGroupNo"] = info.FIncludeFoodGroupNo;
                        }
                        else
                        {
                            // With no matching group, both included-food-group columns are left as
                            // empty strings.
                            dt.Rows[i]["FIncludeFoodGroupId"] = "";
                            dt.Rows[i]["FIncludeFoodGroupNo"] = "";
                        }
                    }
                    //以下属性为实体属性，下发时需要计算，并不传送到客户端
                    //满足定时规则, 但没有规则设置
                    if (Convert.ToInt32(dt.Rows[i]["FIsOutDated"]) == 0 && Convert.ToString(dt.Rows[i]["FRadioValidTypeGroup"]) != "")
                    {
                        //未过期情况
                        if (DateTime.Compare(Convert.ToDateTime(dt.Rows[i]["FPublishDate"]), DateTime.Now.Date) <= 0)//发布日期小于今天
                        {
                            //如果是从发布日开始 -- 且指定了星期
                            if (Convert.ToInt32(dt.Rows[i]["FRadioDynamicDateGroup"]) == 2 && Convert.ToInt32(dt.Rows[i]["FRadioValidTypeGroup"]) == 2)
                            {
                                //那么 如果今天不属于设定的星期，设置为过期
                                if (!Convert.ToString(dt.Rows[i]["FEffectWeek"]).Contains(Convert.ToString((int)DateTime.Now.DayOfWeek)))
                                {
                                    // The weekday digit is missing from FEffectWeek, so the coupon
                                    // is treated as outdated today. The change stays in memory
                                    // only.
                                    dt.Rows[i]["FIsOutDated"] = "1";
                                }
                            }
                        }
                        else
                        {
                            // A future publish date marks the row outdated in the returned table
                            // only.
                            dt.Rows[i]["FIsOutDated"] = "1";
                        }
                    }
                }
            }
            // Returns zero rows when the id is unknown.
            return dt;
        }

        /// <summary>
        /// ToB优惠券明细查询
        /// </summary>
        /// <param name="fNumber"></param>
        /// <returns></returns>
        public static DynamicObjectCollection GetCouponInfo(Context ctx, string fNumber)
        {
            // Selects every coupon on the guest card with the given number whose forbid and use
            // status are 'A' and whose FIsOutDated is 0. The two dummy left joins only provide the
            // allOrg and exceptFoodGroup aliases that COUPONINFOSQL reads, so the shared select
            // compiles. Real org and except-food-group lists are fetched per coupon in the loop
            // below.
            var couponSql = string.Format(@"/*dialect*/ {0}
				left join (select '' as FAllowUseOrgId) allOrg on allOrg.FAllowUseOrgId = A.FID
				left join (select '' as FExceptFoodGroupId, '' as FExceptFoodGroupNo) exceptFoodGroup on exceptFoodGroup.FExceptFoodGroupId = A.FID
				left join T_CRM_GUESTCARD gc on gc.FGUESTID=A.FGuestID
				where A.FFORBIDSTATUS='A' AND A.FUSESTATUS='A' 
				AND gc.FNUMBER = @FNUMBER
				and A.FIsOutDated=0", COUPONINFOSQL);
            // @FNUMBER here is the guest card number, matched against gc.FNUMBER, not a coupon
            // number.
            var paramsList = new List<SqlParam>()
            {
                new SqlParam("@FNUMBER", KDDbType.String, fNumber)
            };

            // The LCID is formatted into COUPONINFOSQL before execution. The returned
            // DynamicObjects are changed in place and are themselves the result.
            var couponRows = DBUtils.ExecuteDynamicObject(ctx, string.Format(couponSql, ctx.UserLocale.LCID), null, null, CommandType.Text, paramsList.ToArray());

            //每个券再进行可用机构，排除菜品分类
            for (int i = 0; i < couponRows.Count; i++)
            {
                //可用机构,排除菜品分类
                string exceptSql = @"/*dialect*/if (select  FCOUPONMEDIUM from T_CRM_Coupon  where FID=@FID) ='2' 
									select allOrg.FALLOWUSEORGID, exceptFoodGroup.FEXCEPTFOODGROUPID, exceptFoodGroup.FEXCEPTFOODGROUPNO
									from T_CRM_Coupon A
									left join (
											select t.FID ,
											FALLOWUSEORGID = (STUFF((select distinct ','+ CONVERT(varchar, au.FUSEORGID) from T_CRM_CouponBatchUseOrg au
																				left join T_CRM_Coupon cc on cc.FBATCHRULEID = au.FID
																				where cc.FID=@FID for xml path('')), 1,	1,'')
															)
														from T_CRM_CouponBatchUseOrg t
														left join T_CRM_Coupon cc on cc.FBATCHRULEID = t.FID where cc.FID=@FID 
														group by t.FID
										) allOrg on allOrg.FID = A.FBATCHRULEID
									left join (
										select t.FID ,
										FEXCEPTFOODGROUPID = (
												STUFF((select distinct ','+ CONVERT(varchar, FEXCEPTFOODGROUPID) from T_CRM_CouponBatchExceptFG au
														left join T_CRM_Coupon cc on cc.FBATCHRULEID = au.FID
														where cc.FID=@FID 	for xml path('')),1,1,'')
										),
										FEXCEPTFOODGROUPNO = (
												STUFF((select distinct ','+ CONVERT(varchar, fk.FNUMBER) 
														from T_CRM_CouponBatchExceptFG au
														left join Pos_FoodKind fk on fk.FID=au.FEXCEPTFOODGROUPID
														left join T_CRM_Coupon cc on cc.FBATCHRULEID = au.FID
														where cc.FID=@FID 	for xml path('')),1,1,'')
										)
										from T_CRM_CouponBatchExceptFG t
										left join T_CRM_Coupon cc on cc.FBATCHRULEID = t.FID where cc.FID=@FID 
										group by t.FID
									)exceptFoodGroup on exceptFoodGroup.FID=A.FBATCHRULEID
                                    
									where A.FID=@FID
else
   if (select FIsNewRule  from T_CRM_Coupon  where FID=@FID)='1'
      select allOrg.FALLOWUSEORGID, exceptFoodGroup.FEXCEPTFOODGROUPID, exceptFoodGroup.FEXCEPTFOODGROUPNO
									from T_CRM_Coupon A
									left join (
											select t.FID ,
											FALLOWUSEORGID = (STUFF((select distinct ','+ CONVERT(varchar, au.FUSEORGID) from T_CRM_CouponBatchUseOrg au
																				left join T_CRM_Coupon cc on cc.FBATCHRULEID = au.FID
																				where cc.FID=@FID for xml path('')), 1,	1,'')
															)
														from T_CRM_CouponBatchUseOrg t
														left join T_CRM_Coupon cc on cc.FBATCHRULEID = t.FID where cc.FID=@FID 
														group by t.FID
										) allOrg on allOrg.FID = A.FBATCHRULEID
									left join (
										select t.FID ,
										FEXCEPTFOODGROUPID = (
												STUFF((select distinct ','+ CONVERT(varchar, FEXCEPTFOODGROUPID) from T_CRM_CouponBatchExceptFG au
														left join T_CRM_Coupon cc on cc.FBATCHRULEID = au.FID
														where cc.FID=@FID 	for xml path('')),1,1,'')
										),
										FEXCEPTFOODGROUPNO = (
												STUFF((select distinct ','+ CONVERT(varchar, fk.FNUMBER) 
														from T_CRM_CouponBatchExceptFG au
														left join Pos_FoodKind fk on fk.FID=au.FEXCEPTFOODGROUPID
														left join T_CRM_Coupon cc on cc.FBATCHRULEID = au.FID
														where cc.FID=@FID 	for xml path('')),1,1,'')
										)
										from T_CRM_CouponBatchExceptFG t
										left join T_CRM_Coupon cc on cc.FBATCHRULEID = t.FID where cc.FID=@FID 
										group by t.FID
									)exceptFoodGroup on exceptFoodGroup.FID=A.FBATCHRULEID
                                    
									where A.FID=@FID
    else
       select allOrg.FALLOWUSEORGID, exceptFoodGroup.FEXCEPTFOODGROUPID, exceptFoodGroup.FEXCEPTFOODGROUPNO
									from T_CRM_Coupon A
									left join (
											select t.FID ,
												FALLOWUSEORGID = (STUFF((select distinct ','+ CONVERT(varchar, FALLOWUSEORGID) from T_CRM_CouponAllowUseOrg au
																					left join T_CRM_Coupon cc on cc.FID = au.FID
																					where cc.FID=@FID for xml path('')), 1,	1,'')
																)
																from T_CRM_CouponAllowUseOrg t
																left join T_CRM_Coupon cc on cc.FID = t.FID where cc.FID=@FID 
																group by t.FID
											) allOrg on allOrg.FID = A.FID
										left join (
											select t.FID ,
											FEXCEPTFOODGROUPID = (
													STUFF((select distinct ','+ CONVERT(varchar, FEXCEPTFOODGROUPID) from T_CRM_CouponExFoodGroup au
															left join T_CRM_Coupon cc on cc.FID = au.FID
															where cc.FID=@FID 	for xml path('')),1,1,'')
											),
											FEXCEPTFOODGROUPNO = (
													STUFF((select distinct ','+ CONVERT(varchar, fk.FNUMBER) 
															from T_CRM_CouponExFoodGroup au
															left join Pos_FoodKind fk on fk.FID=au.FEXCEPTFOODGROUPID
															left join T_CRM_Coupon cc on cc.FID = au.FID
															where cc.FID=@FID 	for xml path('')),1,1,'')
											)
											from T_CRM_CouponExFoodGroup t
											left join T_CRM_Coupon cc on cc.FID = t.FID where cc.FID=@FID 
											group by t.FID
										)exceptFoodGroup on exceptFoodGroup.FID=A.FID
										where A.FID=@FID
";
                // Included food groups are found through the coupon's FBATCHRULEID. The isnull
                // calls turn a missing food number or name into an empty string, so the later
                // ToString calls get a value.
                string strInclude = @"/*dialect*/select au.fid,au.FINCLUDEFOODGROUPID FIncludeFoodGroupId
                ,isnull(fk.FNUMBER,'') FIncludeFoodGroupNo
                ,isnull(fkl.FNAME,'') FIncludeFoodGroupName 
                from T_CRM_CouponBatchIncludeFG au
                left join POS_FOODDEF fk on fk.FOODID=au.FINCLUDEFOODGROUPID
                left join POS_FOODDEF_L fkl on fkl.FOODID = fk.FOODID and fkl.FLOCALEID=2052
                left join T_CRM_Coupon cc on cc.FBATCHRULEID = au.FID
                where @FID=cc.FID";
                // The same one-parameter list, holding this coupon's FID, feeds both per-coupon
                // queries.
                var param = new List<SqlParam>()
                {
                     new SqlParam("@FID", KDDbType.Int32, couponRows[i]["FID"])
                };

                // exceptSql makes the same medium and FIsNewRule choice as the other overloads,
                // but returns only the org and except-food-group list columns for this one coupon.
                // That is two extra database round trips per coupon on the card.
                DynamicObjectCollection exceptObj = DBUtils.ExecuteDynamicObject(ctx, exceptSql, null, null, CommandType.Text, param.ToArray());
                // With no row returned, the coupon keeps the values produced by the dummy joins.
                if (exceptObj.Count > 0)
                {
                    // Only the first returned row is copied, and a null column becomes an empty
                    // string.
                    couponRows[i]["FAllowUseOrgId"] = exceptObj[0]["FAllowUseOrgId"] != null ? exceptObj[0]["FAllowUseOrgId"] : "";
                    // The excluded food group ids are copied as a comma list, with null becoming
                    // an empty string.
                    couponRows[i]["FExceptFoodGroupId"] = exceptObj[0]["FExceptFoodGroupId"] != null ? exceptObj[0]["FExceptFoodGroupId"] : "";
                    // The excluded food group numbers are copied in the same way, with null
                    // becoming an empty string.
                    couponRows[i]["FExceptFoodGroupNo"] = exceptObj[0]["FExceptFoodGroupNo"] != null ? exceptObj[0]["FExceptFoodGroupNo"] : "";
                }

                //券包含菜品表
                DynamicObjectCollection includeObj = DBUtils.ExecuteDynamicObject(ctx, strInclude, null, null, CommandType.Text, param.ToArray());
                // With no included groups, the empty placeholders from COUPONINFOSQL stay in
                // place.
                if (includeObj.Count > 0)
                {
                    // Every row here shares one au.FID, because the query is limited to this
                    // coupon's batch rule. So the grouping yields at most one group, joined into
                    // lists such as "3,8".
                    var grouInfos = includeObj
                    .GroupBy(p => new { fid = Convert.ToInt32(p["fid"]) })
                    .Select(g => new
                    {
                        g.Key.fid,
                        FIncludeFoodGroupId = string.Join(",", g.Select(k => k["FIncludeFoodGroupId"].ToString())),
                        FIncludeFoodGroupNo = string.Join(",", g.Select(k => k["FIncludeFoodGroupNo"].ToString()))
                    });
                    // This takes the single group built above.
                    var info = grouInfos.FirstOrDefault();
                    // The null guard covers the case where no group was built.
                    if (info != null)
                    {
                        // The joined id list replaces the placeholder, with an empty string if it
                        // is null.
                        couponRows[i]["FIncludeFoodGroupId"] = info.FIncludeFoodGroupId != null ? info.FIncludeFoodGroupId : "";
                        // The joined number list replaces the placeholder, with an empty string if
                        // it is null.
                        couponRows[i]["FIncludeFoodGroupNo"] = info.FIncludeFoodGroupNo != null ? info.FIncludeFoodGroupNo : "";
                    }
                }

                //以下属性为实体属性，下发时需要计算，并不传送到客户端
                //满足定时规则, 但没有规则设置
                if (Convert.ToInt32(couponRows[i]["FIsOutDated"]) == 0 && Convert.ToString(couponRows[i]["FRadioValidTypeGroup"]) != "")
                {
                    //未过期情况
                    if (DateTime.Compare(Convert.ToDateTime(couponRows[i]["FPublishDate"]), DateTime.Now.Date) <= 0)//发布日期小于今天
                    {
                        //如果是从发布日开始 -- 且指定了星期
                        if (Convert.ToInt32(couponRows[i]["FRadioDynamicDateGroup"]) == 2 && Convert.ToInt32(couponRows[i]["FRadioValidTypeGroup"]) == 2)
                        {
                            //那么 如果今天不属于设定的星期，设置为过期
                            if (!Convert.ToString(couponRows[i]["FEffectWeek"]).Contains(Convert.ToString((int)DateTime.Now.DayOfWeek)))
                            {
                                // The weekday test reads FEffectWeek by substring, as in the other
                                // overloads. The flag is changed only on the returned object.
                                couponRows[i]["FIsOutDated"] = "1";
                            }
                        }
                    }
                    else
                    {
                        // A publish date after today marks the coupon outdated in the result, not
                        // in the table.
                        couponRows[i]["FIsOutDated"] = "1";
                    }
                }
            }
            // Returns an empty collection when the card has no coupon that passes the filters.
            return couponRows;
        }
        #endregion

        #region 优惠券下发
        /// <summary>
        /// This shared select still holds a {0} placeholder for the locale id. Callers must append
        /// the FROM-side allOrg and exceptFoodGroup aliases and a WHERE clause. The inner joins to
        /// the enum item tables drop any coupon whose type has no caption in that locale. FState
        /// packs three statuses into bits: with 'A' as 0 and 'B' as 1, fetch B, distribute B and
        /// use A give 1+2+0=3. Type '4' coupons with FCOUPONFOODID 0 list foods from the exchange
        /// table through the batch rule. A non-zero id gives that single id, and other coupon types
        /// give ''.
        /// </summary>
        private const string COUPONINFOSQL = @"select A.FID,AL.FName as FCouponName,AL.FDESCRIPTION as FDescription,A.FNumber FCouponNo,A.FCouponType,EL.FCAPTION as FCouponTypeName,A.FDenomination, A.FDiscRate,A.FDiscAmt
,'' FoodName
,A.FFetchStatus
,A.FDistributeStatus
,A.FUseStatus
,A.FPosFlowId as FPosFlowId
,CONVERT(date,A.FPUBLISHDATE,23) as  FPublishDate
,CONVERT(DECIMAL(23,10), A.FEndTime) FEndTime
,CONVERT(date,A.FEndTime,23) as  FEndTimeStr     
,A.FEnableType,A.FDays, A.FDistributeTime
,Ascii(FFETCHSTATUS)-65+2*(ASCII(FDISTRIBUTESTATUS)-65)+4*(ASCII(FUSESTATUS)-65) FState
, isnull(A.FGuestId, 0) FGuestId
, A.FCouponKind
,A.FMinOrderAmt
, A.FSHARENUM       --已分享次数
,CBC.FUSEBYSHARE     --是否分享后使用
,CBC.FUseByShareNum  --分享几次后使用
,CBC.FLimitCouponNum --每张账单限用张数
--券为食品券,且券表中券ID等于0,可用食品ID集
,(case when A.FCOUPONTYPE='4' and  A.FCOUPONFOODID =0 then (select 
												FcouponFoodId = (
													STUFF((select distinct ','+ CONVERT(varchar,au.FCOUPONFOODID) from T_CRM_CouponExchangeFood au	
													           left join T_CRM_Coupon cc on cc.FBATCHRULEID = au.FID
								                               where cc.FID=A.FID	for xml path('')),1,1,''))
														)
--券为食品券,且券表中券ID不等于0,可用食品ID集
       when A.FCOUPONTYPE='4' and  A.FCOUPONFOODID!=0 then  convert(varchar,A.FCOUPONFOODID) 
       else '' end ) as FCouponFoodId
--券为食品券,且券表中券ID等于0,可用食品number集
,(case when A.FCOUPONTYPE='4' and  A.FCOUPONFOODID =0 then (select 					
												FcouponFoodNo = (
													STUFF((select distinct ','+ CONVERT(varchar, fk.FNUMBER) 
														from T_CRM_CouponExchangeFood au
														left join T_CRM_Coupon cc on cc.FBATCHRULEID = au.FID
														left join POS_FOODDEF fk on fk.FOODID=au.FCOUPONFOODID	
								                               where cc.FID=A.FID	for xml path('')),1,1,''))
														)						
--券为食品券,且券表中券ID不等于0,可用食品number集
       when A.FCOUPONTYPE='4' and  A.FCOUPONFOODID!=0 then  (select FNUMBER from POS_FOODDEF where FOODID=A.FCOUPONFOODID)
       else ''end ) as FCouponFoodNo
, A.FCanForward
,isnull(A.ForwardFromGuestId, 0) ForwardFromGuestId, A.FApplyEndDate, A.FCouponMedium, A.FPrice
, isNULL(allOrg.FAllowUseOrgId, 0) as FAllowUseOrgId
,isnull(exceptFoodGroup.FExceptFoodGroupId,'') as FExceptFoodGroupId
,isnull(exceptFoodGroup.FExceptFoodGroupNo,'') as FExceptFoodGroupNo

--新加 xy 2020/4/28
,'' as FIncludeFoodGroupId
,'' as FIncludeFoodGroupNo
,A.FRADIOVALIDTYPEGROUP FRadioValidTypeGroup,A.FRADIODYNAMICDATEGROUP FRadioDynamicDateGroup,A.FUNTILSTARTDAYS FUntilStartDays
,A.FEFFECTWEEK FEffectWeek,A.FRADIOFOODGROUP FRadioFoodGroup
,A.FIsOutDated,A.FBATCHRULEID FBatchRuleId
,CBC.FAllowandUse --是否允许与其他券同时使用
from T_CRM_Coupon A
left join  T_CRM_CouponBatchCreate CBC on A.FBATCHRULEID=CBC.FID
inner join T_META_FORMENUMITEM E on A.FCouponType = E.FValue and E.FID='b59e1e1e-f33d-4d55-8bfd-2b8f02fb3b7f'
inner join T_META_FORMENUMITEM_L EL on E.FENUMID = EL.FENUMID and EL.FLOCALEID={0}
left join T_CRM_Coupon_L AL on A.FID=AL.FID and AL.FLocaleID={0}
left join POS_FOODDEF f on f.FOODID=a.FCOUPONFOODID ";

        #region 优惠券状态回写
        /// <summary>优惠券领取回写</summary>
        private const string COUPONUPSDISTRIBUTE = @"update T_CRM_Coupon 
set FDistributerID=@FDistributerID
,FDistributeOrgID=@FDistributeOrgID
,FDistributeStatus=@FDistributeStatus
,FDistributeTime=@FDistributeTime
,FPOSDISTRIBUTEBILLID=@FPOSDISTRIBUTEBILLID
,FPOSDISTRIBUTEBILLNO=@FPOSDISTRIBUTEBILLNO
,FPOSDISTRIBUTEBILLAMT=@FPOSDISTRIBUTEBILLAMT
,FGUESTID=@FGUESTID
,FENDTIME = case isnull(FEnableType,1) when 1 then FENDTIME when 2 then dateadd(day,FDAYS,getdate()) end
where FID = @FID";
        /// <summary>优惠券使用回写</summary>
        private const string COUPONUPSUSE = @"update T_CRM_Coupon 
set
FUserID=@FUserID
,FUseOrgID=@FUseOrgID
,FUseStatus=@FUseStatus
,FUseTime=@FUseTime
,FPOSUSEBILLID=@FPOSUSEBILLID
,FPOSUSEBILLNO=@FPOSUSEBILLNO
,FPOSUSEBILLAMT=@FPOSUSEBILLAMT
,FPOSUSECAMT=@FPOSUSECAMT
--,FWECHATPUBLICNAME=@FWECHATPUBLICNAME
--,FWECHATPUBLICAPPID=@FWECHATPUBLICAPPID
--,FOPSOURCETYPE=@FOPSOURCETYPE
where FID = @FID";
        /// <summary>优惠券使用转赠回写</summary>
        private const string COUPONUPSUSECHANGE = @"update T_CRM_Coupon set FPOSUSEBILLID=@FPOSUSEBILLID where FID = @FID";
        /// <summary>优惠券状态变更UpdateSql</summary>
        public static SqlObject GetUpStateSqlObject(CouponStateEntry entry)
        {
            // Any operation state other than 2 writes status "B" with the entry's time. State 2
            // writes "A" and clears the time, so it sends a null parameter.
            var opState = "B";
            // The time is boxed as object so it can be set to null for state 2.
            var opTime = entry.FOpTime as Object;
            if (entry.FOpState == 2) { opState = "A"; opTime = null; }
            //领取
            if (entry.FCouponState == (int)CouponState.优惠券领取)
            {
                // The distribution branch is chosen by FCouponState before FOpState 3 is checked,
                // so a distribution entry always takes it. The UPDATE also recomputes FENDTIME.
                // FEnableType null or 1 keeps it, 2 sets it to now plus FDAYS (FDAYS 30 gives 30
                // days from the update), and any other value makes the CASE yield NULL.
                var paramsList = new List<SqlParam>()
                {
                    new SqlParam("@FDistributerID", DbType.Int64,entry.FOperaterId)
                    , new SqlParam("@FDistributeOrgID", DbType.Int64,entry.FOrgID)
                    , new SqlParam("@FDistributeStatus", DbType.String,opState)
                    , new SqlParam("@FDistributeTime", DbType.DateTime,opTime)
                    , new SqlParam("@FPOSDISTRIBUTEBILLID", DbType.String,entry.FPOSBillId)
                    , new SqlParam("@FPOSDISTRIBUTEBILLNO", DbType.String,entry.FPOSBillNo)
                    , new SqlParam("@FPOSDISTRIBUTEBILLAMT", DbType.Decimal,entry.FPOSBillAmt)
                    , new SqlParam("@FGUESTID", DbType.Int32, entry.FGuestID)
                    , new SqlParam("@FID", DbType.Int32,entry.FCouponId)
                };
                // Only the SQL and its parameters are packaged here, and the caller decides when
                // to execute them.
                return new SqlObject(COUPONUPSDISTRIBUTE, paramsList);
            }
            //转赠
            else if (entry.FOpState == 3)
            {
                // A transfer rewrites only the use bill id, leaving use status, time, user and
                // guest unchanged.
                var paramsList = new List<SqlParam>()
                {
                    new SqlParam("@FPOSUSEBILLID", DbType.String,entry.FPOSBillId)
                    , new SqlParam("@FID", DbType.Int32,entry.FCouponId)
                };
                // This returns the single-column update for the transfer case.
                return new SqlObject(COUPONUPSUSECHANGE, paramsList);
            }
            //使用
            else
            {
                // This branch covers every entry that is neither a distribution nor FOpState 3.
                // The discount amount is stored in FPOSUSECAMT next to the bill amount.
                var paramsList = new List<SqlParam>()
                {
                    new SqlParam("@FUserID", DbType.Int64,entry.FOperaterId)
                    , new SqlParam("@FUseOrgID", DbType.Int64,entry.FOrgID)
                    , new SqlParam("@FUseStatus", DbType.String,opState)
                    , new SqlParam("@FUseTime", DbType.DateTime,opTime)
                    , new SqlParam("@FPOSUSEBILLID", DbType.String,entry.FPOSBillId)
                    , new SqlParam("@FPOSUSEBILLNO", DbType.String,entry.FPOSBillNo)
                    , new SqlParam("@FPOSUSEBILLAMT", DbType.Decimal,entry.FPOSBillAmt)
                        , new SqlParam("@FPOSUSECAMT", DbType.Decimal,entry.FDiscAmt)
                        , new SqlParam("@FID", DbType.Int32,entry.FCouponId)
                        };
                // Returns the use update. FID is passed as Int32 in all three statements.
                return new SqlObject(COUPONUPSUSE, paramsList);
            }
        }
        #endregion
        #region 优惠券使用判断
        /// <summary>
        /// 根据优惠券获取会员卡信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="couponNo"></param>
        /// <returns></returns>
        public static DynamicObjectCollection GetCardInfoByCoupon(Context ctx, long orgId, string couponNo)
        {
            // top(1) returns at most one row. Only guest cards whose third-party id is longer than
            // 20 characters and whose forbid status is 'A' qualify. A coupon with no guest, or
            // with a card failing either test, gives an empty collection.
            var couponSql = @"/*dialect*/select top(1) tcc.FID as FCouponId,tcc.FNUMBER as FCouponNo,tcc.FCOUPONTYPE as FCouponType,tcc.FCOUPONMEDIUM as FCouponMedium,tcc.FGuestID as FGuestId 
,tcg.FNUMBER as FCardNo,tcg.FPASSWORD as FPassword from T_CRM_Coupon tcc
left join T_CRM_GUESTCARD tcg on tcg.FGUESTID=tcc.FGuestID
where tcc.FNUMBER=@FNumber and len(tcg.FTHIRDPARTYID)>20 and tcg.FFORBIDSTATUS='A'";
            // The coupon is matched by its number, not its id.
            var paramsList = new List<SqlParam>()
            {
                new SqlParam("@FNumber", KDDbType.String, couponNo)
            };
            // The query is executed directly, and its single-row or empty result is returned.
            return DBUtils.ExecuteDynamicObject(ctx, couponSql, null, null, CommandType.Text, paramsList.ToArray());
        }
        #endregion
        #endregion
    }
}
