/*
 * Answers coupon-rule queries and returns each answer as a ResponseInfo whose Result flag tells
 * the caller whether ReturnValue holds a DataTable or, in some failure cases, a message or empty
 * string. getGroupCreateRule reads filters from the posted JSON. It either hands off to an
 * id-based overload or lists approved, enabled coupon packages, then fills each package's
 * comma-joined coupon names from a second query. getCreateRule loads one coupon batch rule by id
 * with aggregated use-org and excluded food group lists and quantity counts. It then fills
 * included food groups from a second query and checks status and end date before returning the
 * row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Log;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Util;
using IxbeNo.DE.Contracts.CRM;
using IxbeNo.DE.Contracts;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.App;
using IxbeNo.DE.Common;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using IxbeNo.DE.CRM.App.Core;
using IxbeNo.DE.Common.BusinessEntity;
using IxbeNo.SCM.Common.BusinessEntity;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.SCM.ServiceHelper;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using System.Transactions;

namespace IxbeNo.DE.App.Core.CRM
{
    public partial class CRMCoupouService : ICoupouService
    {
        /// <summary>
        /// 优惠券分组
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contact"></param>
        /// <returns></returns>
        private ResponseInfo getGroupCreateRule(Context ctx, ContactInfo contact)
        {
            // This default (false with an empty string) is what the caller gets if the query
            // returns no dataset or no tables.
            ResponseInfo result = new ResponseInfo() { Result = false, ReturnValue = string.Empty };
            #region set params
            long fid = 0;
            string FCouponMedium = string.Empty;
            string name = string.Empty;
            string FCouponKind = string.Empty;
            int FGuestId = 0;
            int filterOutdated = 0; //0=不过滤,1=过滤已过期
            string fPublicAppId = "";
            // The three string filters are read with the direct indexer, while id, filterOutdated,
            // GuestId and the public app id go through getFromJToken2Key with a default.
            contact.PostData.HandleToken((tk) =>
            {
                fid = tk.getFromJToken2Key("id", 0L);
                FCouponMedium = tk["FCouponMedium"].ToString();
                name = tk["name"].ToString();
                FCouponKind = tk["FCouponKind"].ToString();
                filterOutdated = tk.getFromJToken2Key("filterOutdated", 0);
                FGuestId = tk.getFromJToken2Key("GuestId", 0);
                fPublicAppId = tk.getFromJToken2Key("fConsumePointPublicAppId", "");
            });
            // When a positive id is posted, name, medium, kind, expiry and app id filters are all
            // ignored, and the whole answer comes from the overload taking the id and guest id.
            if (fid > 0)
            {
                return this.getGroupCreateRule(ctx, fid, FGuestId);
            }
            #endregion

            // The app id parameter is always bound because the base where clause always uses it.
            // The clause keeps packages with no app id or a matching one, so an empty fPublicAppId
            // keeps only packages with no app id.
            List<SqlParam> queryPars = new List<SqlParam>() { new SqlParam("@FPublicAppId", KDDbType.String, fPublicAppId ?? "") };
          
            // Only packages with FDOCUMENTSTATUS 'C' and FFORBIDSTATUS 'A' are listed, and names
            // come from the _L table at fixed locale id 2052. CouponNum counts detail rows whose
            // coupon still exists in T_CRM_CouponBatchCreate. CouponInfo starts as an empty
            // placeholder filled in below, and FBatchRuleId repeats FID as the key for that fill.
            string sqlCommand =

  @"/*dialect*/
            			select 
					        TGCC.FID --券包id
					        ,TGCC.FNumber --券包编码 
                            ,TGCC_L.FNAME FGroupCouponName --券包名称
					        ,TGCC.FCouponMedium --优惠券介质
					        ,TGCC.FCouponKind --优惠券种类
					        ,TGCC.FApplyEndDate --最迟领取日期
					        ,TGCC.FCouponCreateWay --券发放方式
					        --,TGCC.FPublicId --发放公众号
                            ,TCPP.FPublicAppId as FPublicId --发放公众号APPID 
					        ,TGCC.FPrice --券售价
                            ,'' as CouponInfo --券详情
					        ,(select count(1) from T_CRM_BatchRuleDeatil TNRD
					        inner join T_CRM_CouponBatchCreate TCBC on TNRD.FCOUPONID=TCBC.FID
					        where TNRD.FID=TGCC.FID) as CouponNum --券包包含数量
                            ,TGCC.FID FBatchRuleId
                             from 
                             T_CRM_GroupCreateCoupon TGCC  
                            left join T_CRM_GroupCreateCoupon_L TGCC_L on  TGCC_L.FID=TGCC.FID and TGCC_L.FLOCALEID=2052 --券包多语言
                            left join T_CRM_PublicApp TCPP on TCPP.FID=TGCC.FPUBLICID
                            where TGCC.FDOCUMENTSTATUS='C' and TGCC.FFORBIDSTATUS='A'  and (ISNULL(TCPP.FPUBLICAPPID,'')='' or ISNULL(TCPP.FPUBLICAPPID,'')=@FPublicAppId)";

            #region append query
            // Each optional filter is appended only when non-empty and is always bound as a
            // parameter rather than concatenated into the SQL.
            if (!string.IsNullOrEmpty(FCouponMedium))
            {
                sqlCommand = sqlCommand + " and FCouponMedium=@FCouponMedium ";
                queryPars.Add(new SqlParam("@FCouponMedium", KDDbType.String, FCouponMedium));
            }
            if (!string.IsNullOrEmpty(FCouponKind))
            {
                sqlCommand = sqlCommand + " and FCouponKind=@FCouponKind ";
                queryPars.Add(new SqlParam("@FCouponKind", KDDbType.String, FCouponKind));
            }
            if (!string.IsNullOrEmpty(name))
            {
                sqlCommand = sqlCommand + " and TGCC_L.FName like @FName ";
                // The name is wrapped for a substring match, so "tea" becomes "%tea%" and matches
                // any package name containing it.
                queryPars.Add(new SqlParam("@FName", KDDbType.String, "%" + name + "%"));
            }
            if (filterOutdated > 0)
            {
                // Style 21 truncated to 10 characters gives today's date as yyyy-mm-dd, so a
                // package whose last claim date is today still passes the filter.
                sqlCommand += " and FAPPLYENDDATE >= convert(varchar(10), getdate(),21) ";
            }
            #endregion append query
            DataSet ds = DBUtils.ExecuteDataSet(ctx, sqlCommand, queryPars);
            // No dataset or no table ends here with the default false result. An empty table
            // instead reaches the else branch below and is returned with Result false.
            if (ds == null || ds.Tables.Count == 0)
            {
                return result;
            }
            DataTable dtStock = ds.Tables[0];
            #region 获取券详情
            if (dtStock.Rows.Count > 0)
            {
                var ddyc = "@FID";
                // Every listed package id goes into one int-table parameter, so one query fetches
                // coupon names for all packages.
                List<SqlParam> pars = new List<SqlParam>() { new SqlParam(ddyc, KDDbType.udt_inttable, dtStock.AsEnumerable().Select(r => Convert.ToInt32(r["FBatchRuleId"])).ToArray()) };
                // The query returns one row per coupon in a package: the package id and the
                // coupon's name.
                var cvi = "select TNRD.FID,TCBC.FNAME from T_CRM_BatchRuleDeatil TNRD" +
                    "\r\n\t\t\t\tinner join T_CRM_CouponBatchCreate TCBC on TNRD.FCOUPONID=TCBC.FID" +
                    "\r\n                where EXISTS (SELECT 1 FROM TABLE(fn_StrSplit(@FID, ',',1)) B WHERE B.FID=TNRD.FID)";
                DynamicObjectCollection dyc = DBUtils.ExecuteDynamicObject(ctx, cvi, null, null, CommandType.Text, pars.ToArray());
                // Rows are grouped by package id and their names joined, so rows (5,"A") and
                // (5,"B") become fid 5 with CouponInfo "A,B".
                var resultDyc = dyc.GroupBy(p => new { fid = Convert.ToInt32(p["fid"]) })
                .Select(g => new
                {
                    fid = g.Key.fid,
                    CouponInfo = string.Join(",", g.Select(k => k["FNAME"].ToString()))
                } );
                for (int i = 0; i < dtStock.Rows.Count; i++)
                {
                    if (resultDyc != null || resultDyc.Count() > 0)
                    {
                        // The matching entry is looked up by package id. A package with no coupon
                        // rows gets an empty CouponInfo so the column never keeps a stale value.
                        dynamic ar = resultDyc.FirstOrDefault((ci) => ci.fid == Convert.ToInt32(dtStock.Rows[i]["FBatchRuleId"]));
                        if (ar != null)
                        {
                            dtStock.Rows[i]["CouponInfo"] = ar.CouponInfo;
                        }
                        else
                        {
                            dtStock.Rows[i]["CouponInfo"] = "";
                        }
                    }
                }
                // Result is true only when at least one package row was found. The table is
                // returned either way.
                result.Result = true;
                result.ReturnValue = dtStock;
            }
            else
            {
                result.Result = false;
                result.ReturnValue = dtStock;
            }
            #endregion 获取券详情
            return result;
        }

        /// <summary>
        /// 优惠券
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="fid"></param>
        /// <returns></returns>
        private ResponseInfo getCreateRule(Context ctx, long fid, int guestId = 0)
        {
            // Below, a guestId of zero or less makes FGuestHasQty the literal 0. Otherwise it
            // counts T_CRM_Coupon rows for this rule and guest.
            ResponseInfo result = new ResponseInfo() { Result = false, ReturnValue = string.Empty };
            // A non-positive id returns the default false result without querying.
            if (fid <= 0)
            {
                return result;
            }

            /// 查询顾客使用券的数量
            string sql_Customer_Use_Coupon = guestId <= 0 ? "0" : string.Format("(select COUNT(1) from T_CRM_Coupon where FBATCHRULEID={0} and  FGuestID={1})", fid, guestId);

            // {0} is the rule id, {1} the guest-count expression, {2} the user's locale id.
            // FBatchAvailableQty subtracts coupons already created for the rule, e.g. FBatchQty
            // 100 with 30 rows gives 70. When FCOUPONTYPE is '4' and FISNEW is '1', food id,
            // number and name are comma lists from T_CRM_CouponExchangeFood, built by FOR XML PATH
            // with STUFF dropping the leading comma. Otherwise they come from the single
            // FCOUPONFOODID. The use-org and excluded-food-group subqueries collapse to one row
            // per FID. The three included-food-group columns start empty.
            string sql = string.Format(@"/*dialect*/
							   SELECT  
									useOrg.FUSEORGID FUseOrgId,exfg.FEXCEPTFOODGROUPID FExceptFoodGroupId,exfg.FEXCEPTFOODGROUPNO FExceptFoodGroupNo,
									useOrg.FUSEORGNAME FUseOrgName, exfg.FEXCEPTFOODGROUPNAME FExceptFoodGroupName,
                                    --新加 fj
                                    '' FIncludeFoodGroupId,'' FIncludeFoodGroupNo  
									,'' FIncludeFoodGroupName,
                                    t.FPublishDate ,t.FRadioValidTypeGroup ,t.FRadioDynamicDateGroup 
                                    ,t.FUntilStartDays ,t.FEffectWeek ,t.FRadioFoodGroup ,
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
											, FCouponkind 
											, FDenomination 
											, FDiscRate 
											, FDiscAmt 
											, FPublishDate 
											, FEnableType 
											, FEndTime 
											, FDays 
											, FBatchQty
											, (FBatchQty - (select COUNT(1) from T_CRM_Coupon where FBATCHRULEID={0})) as FBatchAvailableQty 
											, {1} as FGuestHasQty
											, t.FCreateDate 
											,(case when t.FCOUPONTYPE='4' and  t.FISNEW ='1' then (select 
												FcouponFoodId = (
													STUFF((select distinct ','+ CONVERT(varchar,au.FCOUPONFOODID) from T_CRM_CouponExchangeFood au
																where au.FID=t.FID	for xml path('')),1,1,''))
												)
                                               else convert(varchar,t.FCOUPONFOODID) end ) as FCouponFoodId

					                         ,(case when t.FCOUPONTYPE='4' and  t.FISNEW ='1'then (select 							
												FcouponFoodNo = (
														STUFF((select distinct ','+ CONVERT(varchar, fk.FNUMBER) 				                                                from T_CRM_CouponExchangeFood au								                                left join POS_FOODDEF fk on fk.FOODID=au.FCOUPONFOODID
																where au.FID=t.FID	for xml path('')),1,1,''))
												)
                                               else (select FNUMBER from POS_FOODDEF where FOODID=t.FCOUPONFOODID)	end ) as FCouponFoodNo

					                         ,(case when  t.FCOUPONTYPE='4' and  t.FISNEW ='1'  then (select
															FCouponFoodName = (STUFF((select  distinct ','+au.FNAME  
										                   from POS_FOODDEF_L au where au.FOODID in
															   (select au.FCOUPONFOODID from T_CRM_CouponExchangeFood au
																	where au.FID=t.FID)  for xml path('')), 1,	1,'')))
                                              else fL.FNAME  end ) as FCouponFoodName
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
						  FROM T_CRM_CouponBatchCreate t
					      left join POS_FOODDEF f on f.FOODID=t.FCOUPONFOODID
						  left join POS_FOODDEF_L fl on f.FOODID=fl.FOODID and fl.FLOCALEID=2052
						  left join (
								   select FID ,
										FUSEORGID = (
												STUFF((select distinct ','+ CONVERT(varchar, FUSEORGID) from T_CRM_CouponBatchUseOrg 
														where FID={0} 
														for xml path('')), 1,1,'')
											),
											FUSEORGNAME = (
												STUFF((select distinct ','+ CONVERT(varchar, FNAME) 
														from T_CRM_CouponBatchUseOrg cbo
														left join T_ORG_ORGANIZATIONS_L orgl on orgl.FORGID = cbo.FUSEORGID and orgl.FLOCALEID={2}
														where FID={0} 
														for xml path('')), 1,1,'')
											)
											from T_CRM_CouponBatchUseOrg 
											where FID={0}
											group by FID
							  )useOrg on useOrg.FID = t.FID
							  left join (
								 select FID ,
										FEXCEPTFOODGROUPID = (
												STUFF((select distinct ','+ CONVERT(varchar, FEXCEPTFOODGROUPID) from T_CRM_CouponBatchExceptFG 
														where FID={0}
														for xml path('')), 1,1,'')
											),
											FEXCEPTFOODGROUPNO=(
													STUFF((select distinct ','+ CONVERT(varchar, fk.FNUMBER) 
													from T_CRM_CouponBatchExceptFG au
													left join Pos_FoodKind fk on fk.FID=au.FEXCEPTFOODGROUPID
														where au.FID={0} for xml path('')), 1,1,'')
											),
											FEXCEPTFOODGROUPNAME = (
												STUFF((select distinct ','+ CONVERT(varchar, fkl.FNAME) 
														from T_CRM_CouponBatchExceptFG au
														left join Pos_FoodKind fk on fk.FID=au.FEXCEPTFOODGROUPID
														left join POS_FOODKIND_L fkl on fkl.FID = fk.FID and fkl.FLOCALEID={2}
														where au.FID={0} for xml path('')), 1,1,'')
											)
											from T_CRM_CouponBatchExceptFG 
											where FID={0}
											group by FID
							  )exfg on exfg.FID = t.FID                                                                     
							  where t.FID={0}; ", fid, sql_Customer_Use_Coupon, ctx.UserLocale.LCID);

            #region 获取可使用门店、不参与菜品类别

            // dt starts as an empty table, so when no rows come back both later Rows.Count checks
            // skip to the Result false branch.
            DataTable dt = new DataTable();
            DataSet ds = DBUtils.ExecuteDataSet(ctx, sql);
            if (ds != null || ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            if (dt.Rows.Count > 0)
            {
                var ddyc = "@FID";
                // The where clause selects one rule id, but the ids are gathered from every row,
                // so the fill below works for any row count.
                List<SqlParam> pars = new List<SqlParam>() { new SqlParam(ddyc, KDDbType.udt_inttable, dt.AsEnumerable().Select(r => Convert.ToInt32(r["FId"])).ToArray()) };
                // Included food groups are matched to POS_FOODDEF food definitions, with names at
                // fixed locale id 2052, unlike the excluded groups, which use Pos_FoodKind and the
                // user's locale.
                var cvi = @"select au.fid,au.FINCLUDEFOODGROUPID FIncludeFoodGroupId,fk.FNUMBER FIncludeFoodGroupNo,fkl.FNAME FIncludeFoodGroupName 
                from T_CRM_CouponBatchIncludeFG au
                left join POS_FOODDEF fk on fk.FOODID=au.FINCLUDEFOODGROUPID
                left join POS_FOODDEF_L fkl on fkl.FOODID = fk.FOODID and fkl.FLOCALEID=2052
                where EXISTS (SELECT 1 FROM TABLE(fn_StrSplit(@FID, ',',1)) B WHERE B.FID=au.FID)";
                DynamicObjectCollection dyc = DBUtils.ExecuteDynamicObject(ctx, cvi, null, null, CommandType.Text, pars.ToArray());
                // Each rule's included groups become three parallel comma lists in the same row
                // order. Number and name use Convert.ToString, so a food with no definition or
                // name row adds an empty entry between the commas.
                var resultDyc = dyc.GroupBy(p => new { fid = Convert.ToInt32(p["fid"]) })
                .Select(g => new
                {
                    fid = g.Key.fid,
                    FIncludeFoodGroupId = string.Join(",", g.Select(k => k["FIncludeFoodGroupId"].ToString())),
                    FIncludeFoodGroupNo = string.Join(",", g.Select(k => Convert.ToString(k["FIncludeFoodGroupNo"]))),
                    FIncludeFoodGroupName = string.Join(",", g.Select(k => Convert.ToString(k["FIncludeFoodGroupName"])))
                } );
                // Rules with no included groups get empty strings in the three placeholder
                // columns.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (resultDyc != null || resultDyc.Count() > 0)
                    {
                        dynamic ar = resultDyc.FirstOrDefault((ci) => ci.fid == Convert.ToInt32(dt.Rows[i]["FId"]));
                        if (ar != null)
                        {
                            dt.Rows[i]["FIncludeFoodGroupId"] = ar.FIncludeFoodGroupId;
                            dt.Rows[i]["FIncludeFoodGroupNo"] = ar.FIncludeFoodGroupNo;
                            dt.Rows[i]["FIncludeFoodGroupName"] = ar.FIncludeFoodGroupName;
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
            #endregion

            if (dt.Rows.Count > 0)
            {
                // Status and expiry are checked on the first row only.
                DataRow dataRow = dt.Rows[0];
                string msg = string.Empty;
                if (dataRow["FDocumentStatus"].ToString() != "C" || dataRow["FForbidStatus"].ToString() != "A")
                {
                    msg = "当前规则已被禁用或不是审核状态。";
                }
                // FEnableType "1" gets a date check unless FRadioValidTypeGroup is "2" with
                // FRadioDynamicDateGroup "1". If both checks fail, the expiry message overwrites
                // the status message.
                if (dataRow["FEnableType"].ToString() == "1")
                {
                    if (!(dataRow["FRadioValidTypeGroup"].ToString() == "2" && dataRow["FRadioDynamicDateGroup"].ToString() == "1"))
                    {
                        var endtime = DateTime.Parse(dataRow["FEndTime"].ToString());
                        // The check compares dates only, so a rule ending today stays valid and
                        // one ending yesterday fails.
                        if (DateTime.Now.Date > endtime.Date)
                        {
                            msg = "当前券规则已过有效期";
                        }
                    }
                }
                // With no message the table is returned with Result true. Otherwise Result is
                // false and ReturnValue is the message string rather than the table.
                result.Result = string.IsNullOrEmpty(msg);
                result.ReturnValue = string.IsNullOrEmpty(msg) ? (object)dt : msg;
                return result;

            }
            else
            {
                // No matching rule gives Result false with the empty table as ReturnValue.
                result.Result = false;
                result.ReturnValue = dt;
            }
            return result;
        }
    }
}
