/*
 * Loads one coupon as a DataTable, looked up by id when couponId is positive and otherwise by
 * number. The class's COUPONINFOSQL base select is wrapped with two joined subqueries that gather
 * the batch rule's usable organisations and excluded food kinds into comma lists. When rows come
 * back, two more queries keyed by the rows' batch rule ids fetch the included foods and included
 * food kinds. These are grouped in memory into comma lists and written onto each row. Finally
 * FIsOutDated is re-checked against the publish date and, for dynamic weekday coupons, today's
 * weekday.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using IxbeNo.DE.Contracts.CRM;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.App.Core.CRM
{
    public partial class CRMCoupouService : ICoupouService
    {
        /// <summary>
        /// 获取代金券
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="couponId"></param>
        /// <param name="couponNo"></param>
        /// <returns></returns>
        public DataTable GetCoupon(Context ctx, long couponId, string couponNo)
        {
            // Starts empty; exactly one of the two branches below fills it.
            var sql = string.Empty;
            List<SqlParam> sqlParams = new List<SqlParam>();
            // A positive couponId wins, and couponNo is then ignored; zero or a negative id means
            // lookup by number.
            if (couponId <= 0)
            {
                // Each column is built with STUFF((select distinct ','+value ... for xml
                // path('')),1,1,''), which joins distinct values with commas and drops the leading
                // comma. For example, org ids 101 and 205 become "101,205". Names come from the
                // locale 2052 rows, and {0} receives the base select, which must alias the coupon
                // table as A.
                sql =
               @"{0} left join (
									select t.FID ,
									FALLOWUSEORGID = (STUFF((select distinct ','+ CONVERT(varchar, au.FUSEORGID) from T_CRM_CouponBatchUseOrg au
														left join T_CRM_Coupon cc on cc.FBATCHRULEID = au.FID
														where cc.FNUMBER=@FNumber for xml path('')), 1,	1,'')
										),
                                                        FALLOWUSEORGNO = (
										(STUFF((select distinct ','+ CONVERT(varchar, org.FNUMBER) 
											from T_CRM_CouponBatchUseOrg au
											left join T_ORG_ORGANIZATIONS org on org.FORGID = au.FUSEORGID
											left join T_CRM_Coupon cc on cc.FBATCHRULEID = au.FID
											where cc.FNUMBER=@FNumber for xml path('')), 1,	1,''))
										),
										FALLOWUSEORGNAME = (
											(STUFF((select distinct ','+ CONVERT(varchar, orgl.FNAME) 
											from T_CRM_CouponBatchUseOrg au
											left join T_ORG_ORGANIZATIONS_L orgl on orgl.FORGID = au.FUSEORGID and orgl.FLOCALEID=2052
											left join T_CRM_Coupon cc on cc.FBATCHRULEID = au.FID
											where cc.FNUMBER=@FNumber for xml path('')), 1,	1,''))
										)
										from T_CRM_CouponBatchUseOrg t
										left join T_CRM_Coupon cc on cc.FBATCHRULEID = t.FID where cc.FNUMBER=@FNumber
										group by t.FID
								) allOrg on allOrg.FID = A.FBATCHRULEID
								left join (
									select t.FID ,
									FEXCEPTFOODGROUPID = (
										STUFF((select distinct ','+ CONVERT(varchar, au.FEXCEPTFOODGROUPID) from T_CRM_CouponBatchExceptFG au
												left join T_CRM_Coupon cc on cc.FBATCHRULEID = au.FID
												where cc.FNUMBER=@FNumber	for xml path('')),1,1,'')
									),
									FEXCEPTFOODGROUPNO = (
										STUFF((select distinct ','+ CONVERT(varchar, fk.FNUMBER) 
												from T_CRM_CouponBatchExceptFG au
												left join Pos_FoodKind fk on fk.FID=au.FEXCEPTFOODGROUPID
												left join T_CRM_Coupon cc on cc.FBATCHRULEID = au.FID
												where cc.FNUMBER=@FNumber	for xml path('')),1,1,'')
									),
									FEXCEPTFOODGROUPNAME = (
										STUFF((select distinct ','+ CONVERT(varchar, fkl.FNAME) 
												from T_CRM_CouponBatchExceptFG au
												left join Pos_FoodKind fk on fk.FID=au.FEXCEPTFOODGROUPID
												left join POS_FOODKIND_L fkl on fkl.FID = fk.FID and fkl.FLOCALEID=2052
												left join T_CRM_Coupon cc on cc.FBATCHRULEID = au.FID
												where cc.FNUMBER=@FNumber	for xml path('')),1,1,'')
									)
									from T_CRM_CouponBatchExceptFG t
									left join T_CRM_Coupon cc on cc.FBATCHRULEID = t.FID where cc.FNUMBER=@FNumber
									group by t.FID
								)exceptFoodGroup on exceptFoodGroup.FID=A.FBATCHRULEID
                              
						where A.FNUMber=@FNumber";
                // Format inserts COUPONINFOSQL without re-parsing it, so any {0} inside the base
                // query survives until the second Format at execution. Literal braces in the text
                // here would make Format throw.
                sql = string.Format(sql, COUPONINFOSQL);
                // One parameter serves every @FNumber reference in the nested subqueries.
                sqlParams.Add(new SqlParam("@FNumber", KDDbType.String, couponNo));
            }
            else
            {
                // Same shape as the number branch, but every subquery filters on the coupon's FID
                // instead of its FNUMBER.
                sql =
               @"{0} 
				left join (
					select torg.FID ,
					FALLOWUSEORGID = (
							STUFF((select distinct ','+ CONVERT(varchar, org.FUSEORGID) from T_CRM_CouponBatchUseOrg org
                                        left join T_CRM_Coupon cc on cc.FBATCHRULEID = org.FID
										where cc.FID=@FID for xml path('')), 1,1,'')
					),
                    FALLOWUSEORGNO = (
						    (STUFF((select distinct ','+ CONVERT(varchar, orgs.FNUMBER) 
								    from T_CRM_CouponBatchUseOrg org
								    left join T_ORG_ORGANIZATIONS orgs on orgs.FORGID = org.FUSEORGID
								    left join T_CRM_Coupon cc on cc.FBATCHRULEID = org.FID
								    where cc.FID=@FID for xml path('')), 1,	1,''))
											),
					FALLOWUSEORGNAME = (
							STUFF((select distinct ','+ CONVERT(varchar, orgl.FNAME) 
							from T_CRM_CouponBatchUseOrg org
                            left join T_CRM_Coupon cc on cc.FBATCHRULEID = org.FID
							left join T_ORG_ORGANIZATIONS_L orgl on orgl.FORGID = org.FUSEORGID and orgl.FLOCALEID=2052
							where cc.FID=@FID for xml path('')), 1,1,'')
					)
					from T_CRM_CouponBatchUseOrg torg
                    left join T_CRM_Coupon tcc on tcc.FBATCHRULEID=torg.FID
					where tcc.FID=@FID					
					group by torg.FID
				) allOrg on allOrg.FID =  A.FBATCHRULEID
				
             left join (
					select tcfg.FID ,
					FEXCEPTFOODGROUPID = (
							STUFF((select distinct ','+ CONVERT(varchar, FEXCEPTFOODGROUPID) from T_CRM_CouponBatchExceptFG au
							            left join T_CRM_Coupon tcc on tcc.FBATCHRULEID=au.FID
										where tcc.FID=@FID  for xml path('')), 1,1,'')
					),
					FEXCEPTFOODGROUPNO=(
							STUFF((select distinct ','+ CONVERT(varchar, fk.FNUMBER) 
							from T_CRM_CouponBatchExceptFG au
							left join Pos_FoodKind fk on fk.FID=au.FEXCEPTFOODGROUPID
							left join T_CRM_Coupon tcc on tcc.FBATCHRULEID=au.FID
										where tcc.FID=@FID for xml path('')), 1,1,'')
					),
					FEXCEPTFOODGROUPNAME=(
							STUFF((select distinct ','+ CONVERT(varchar, fk.FNAME) 
							from T_CRM_CouponBatchExceptFG au
							left join POS_FOODKIND_L fk on fk.FID=au.FEXCEPTFOODGROUPID and fk.FLOCALEID=2052
						    left join T_CRM_Coupon tcc on tcc.FBATCHRULEID=au.FID
										where tcc.FID=@FID for xml path('')), 1,1,'')
					)
					from T_CRM_CouponBatchExceptFG tcfg
					left join T_CRM_Coupon cc on cc.FBATCHRULEID =tcfg.FID
					where cc.FID=@FID					
					group by tcfg.FID
				)exceptFoodGroup on exceptFoodGroup.FID=A.FBATCHRULEID

where A.FID=@FID ";
                sql = string.Format(sql, COUPONINFOSQL);
                // The id is sent as a KDDbType.Int32 value.
                sqlParams.Add(new SqlParam("@FID", KDDbType.Int32, couponId));
            }

            // Starts as an empty table, so a missing result set yields zero rows rather than null,
            // and the enrichment below is skipped.
            DataTable dt = new DataTable();
            //执行SQL
            var myResult = DBUtils.ExecuteDataSet(ctx, CommandType.Text, string.Format(sql, ctx.UserLocale.LCID), sqlParams);
            // Only the first table of the result set is used.
            if (myResult != null && myResult.Tables.Count > 0)
            {
                dt = myResult.Tables[0];
            }
            // The extra lookups run only when at least one coupon row was found.
            if (dt.Rows.Count > 0)
            {
                // The batch rule ids of all returned rows go into one udt_inttable parameter,
                // which is reused for both follow-up queries so each runs once rather than once
                // per row.
                List<SqlParam> sqlIncParams = new List<SqlParam>()
                {
                    new SqlParam("@FID", KDDbType.udt_inttable, dt.AsEnumerable().Select(r => Convert.ToInt32(r["FBatchRuleId"])).ToArray())
                };
                // Yields one row per included food, with code and locale 2052 name. The EXISTS
                // over fn_StrSplit keeps only rows whose rule id is in the passed set.
                var sqlInc = @"select au.fid,au.FINCLUDEFOODGROUPID FIncludeFoodGroupId,fk.FNUMBER FIncludeFoodGroupNo,fkl.FNAME FIncludeFoodGroupName 
                from T_CRM_CouponBatchIncludeFG au
                left join POS_FOODDEF fk on fk.FOODID=au.FINCLUDEFOODGROUPID
                left join POS_FOODDEF_L fkl on fkl.FOODID = fk.FOODID and fkl.FLOCALEID=2052
                where EXISTS (SELECT 1 FROM TABLE(fn_StrSplit(@FID, ',',1)) B WHERE B.FID=au.FID)";
                var objInc=DBUtils.ExecuteDynamicObject(ctx, sqlInc, null, null, CommandType.Text, sqlIncParams.ToArray());
                // Groups by rule id and joins each column with commas in query order; e.g. rule 7
                // with foods 3 and 9 gives FIncludeFoodGroupId "3,9". The query is lazy, so each
                // later Count or FirstOrDefault enumerates it again.
                var wpIncs = (from p in objInc
                              group p by new { fid = Convert.ToInt32(p["fid"]) } into g
                              select new { g.Key.fid, FIncludeFoodGroupId = string.Join(",", from k in g select Convert.ToString(k["FIncludeFoodGroupId"])), FIncludeFoodGroupNo = string.Join(",", from k in g select Convert.ToString(k["FIncludeFoodGroupNo"])), FIncludeFoodGroupName = string.Join(",", from k in g select Convert.ToString(k["FIncludeFoodGroupName"])) });
                                                                               

                // DISTINCT removes repeated kind rows before they are joined, so a kind appears
                // once per rule.
                var sqlincgroupkind = @"select DISTINCT au.fid,au.FINCLUDEFOODGROUPKIND,fk.FNUMBER,fkl.FNAME from T_CRM_CouponBatchInKindFG au
                                                                            left join POS_FoodGroup fk  on fk.fid=au.FINCLUDEFOODGROUPKIND
                                                                            left join POS_FoodGroup_l fkl on fkl.fid = fk.fid and fkl.FLOCALEID=2052	
                                                                            WHERE EXISTS (SELECT 1 FROM TABLE(fn_StrSplit(@FID, ',',1)) B WHERE B.FID=au.FID)";
                var objincgroup = DBUtils.ExecuteDynamicObject(ctx, sqlincgroupkind, null, null, CommandType.Text, sqlIncParams.ToArray());
                // Same grouping as the food lists, producing the kind id, code and name lists per
                // rule id.
                var wpIncgroups = (from p in objincgroup
                              group p by new { fid = Convert.ToInt32(p["fid"]) } into g
                              select new { g.Key.fid,
                                  FINCLUDEFOODGROUPKIND = string.Join(",", from k in g select Convert.ToString(k["FINCLUDEFOODGROUPKIND"])),
                                  FINCLUDEFOODGROUPKINDNO = string.Join(",", from k in g select Convert.ToString(k["FNUMBER"])), 
                                  FINCLUDEFOODGROUPKINDNAME = string.Join(",", from k in g select Convert.ToString(k["FNAME"])) });

                // Each row is matched to its lists through FBatchRuleId, so rows sharing a rule
                // receive the same values.
                for(var i = 0;i< dt.Rows.Count; i++)
                {
                    //包含商品
                    if (wpIncs != null || wpIncs.Count() > 0)
                    {
                        // The first group with the row's rule id is used; ids are unique after
                        // grouping.
                        var objwp = wpIncs.FirstOrDefault(p => p.fid == Convert.ToInt32(dt.Rows[i]["FBatchRuleId"]));
                        if (objwp != null)
                        {
                            dt.Rows[i]["FIncludeFoodGroupId"] = objwp.FIncludeFoodGroupId;
                            dt.Rows[i]["FIncludeFoodGroupNo"] = objwp.FIncludeFoodGroupNo;
                            dt.Rows[i]["FIncludeFoodGroupName"] = objwp.FIncludeFoodGroupName;
                        }
                        else
                        {
                            // With no included foods, the three columns are set to empty strings
                            // rather than left as database values.
                            dt.Rows[i]["FIncludeFoodGroupId"] = "";
                            dt.Rows[i]["FIncludeFoodGroupNo"] = "";
                            dt.Rows[i]["FIncludeFoodGroupName"] = "";
                        }
                    }
                    //包含分类
                    if ((wpIncgroups != null && wpIncgroups.Count() > 0))
                    {
                        // Unlike foods, a row with no kind match keeps whatever the base query put
                        // in the three kind columns.
                        var objwp = wpIncgroups.FirstOrDefault(p => p.fid == Convert.ToInt32(dt.Rows[i]["FBatchRuleId"]));
                        if (objwp != null)
                        {
                            dt.Rows[i]["FIncludeFoodGroupKind"] = objwp.FINCLUDEFOODGROUPKIND;
                            dt.Rows[i]["FIncludeFoodGroupKindNo"] = objwp.FINCLUDEFOODGROUPKINDNO;
                            dt.Rows[i]["FIncludeFoodGroupKindName"] = objwp.FINCLUDEFOODGROUPKINDNAME;
                        }
                    }
                    #region
                    // Only rows not already outdated and with a non-empty valid type are checked.
                    // If the publish date is after today, the row is marked outdated. When
                    // FRadioDynamicDateGroup and FRadioValidTypeGroup are both 2, FEffectWeek must
                    // contain today's DayOfWeek number (Sunday 0 to Saturday 6). On a Wednesday
                    // (3), "1,3,5" stays valid and "1,2" becomes outdated; the match is a plain
                    // substring test.
                    if (Convert.ToInt32(dt.Rows[i]["FIsOutDated"]) == 0 && Convert.ToString(dt.Rows[i]["FRadioValidTypeGroup"]) != "")
                    {
                        //已到发布日期
                        if (DateTime.Compare(Convert.ToDateTime(dt.Rows[i]["FPublishDate"]), System.DateTime.Now.Date) <= 0)
                        {
                            //动态日期类型
                            if (Convert.ToInt32(dt.Rows[i]["FRadioDynamicDateGroup"]) == 2 && Convert.ToInt32(dt.Rows[i]["FRadioValidTypeGroup"]) == 2)
                            {
                                //如果当前为设定星期时间
                                if (!Convert.ToString(dt.Rows[i]["FEffectWeek"]).Contains(Convert.ToString((int)DateTime.Now.DayOfWeek)))
                                {
                                    //如果不相等 则券无效
                                    dt.Rows[i]["FIsOutDated"] = "1";
                                }


                            }
                           

                        }
                        else//未到发布日期则无效
                        {
                            // FIsOutDated is written as the string "1" and read elsewhere in this
                            // method through Convert.ToInt32.
                            dt.Rows[i]["FIsOutDated"] = "1";
                        }

                    }
                    #endregion
                }


            }
              
            // Returns the enriched table, or an empty one when no coupon matched.
            return dt;
        }
    }
}
