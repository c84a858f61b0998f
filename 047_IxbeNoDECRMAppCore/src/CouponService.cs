/*
 * Creates coupon rows in T_CRM_Coupon and their name rows in T_CRM_Coupon_L from a coupon rule,
 * and also revokes coupons, checks for number-range overlap and reports coupon state. The two
 * batch methods build a whole issue run in one T-SQL script. That script numbers coupons either
 * from a consecutive range or from an ID-derived prefix plus a random tail. The single-coupon
 * methods read the rule from T_CRM_CouponBatchCreate and validate its status, dates, per-guest
 * limit and total limit. They then take FID and FPKID from CommonService.GetCouponID, insert one
 * guest-bound coupon, add one to the rule's FDISTRIBUTEDQTY and read the new coupon back.
 * DistributeCouponToGuest repeats the DynamicObject variant, and object locks serialize the
 * scripts that derive numbers or IDs from current table maxima.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.CRM.Contracts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Transactions;

namespace IxbeNo.DE.CRM.App.Core
{
    /// <summary>
    /// 券服务
    /// </summary>
    public class CouponService : ICouponService
    {
        /// <summary>
        /// 优惠券状态变更类型（接触点上传的 FCouponState：1 发放，2 使用）
        /// </summary>
        public enum EM_CouponState
        {
            Distribute = 1,
            Used = 2,
        }

        /// <summary>
        /// 普通产生券替换： 通过产生随机段来保证 ，保证高并发下不出现重复编码
        /// 产生券
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="dy">券规则</param> 
        /// <param name="strBatch">券规则参数表的所有数据</param>
        /// <returns>产生券成功的数量</returns>
        public int CreateCoupon(Context ctx, DynamicObject dy, string strBatch)
        {
            #region sql
            string strSql = "";
            List<SqlParam> lstParam = null;
            // An FRADIOGROUP value of "2" selects numbering from the ID plus a random tail, and
            // any other value selects the consecutive-range script. ToString is called on the
            // value directly, so the rule object must hold a non-null FRADIOGROUP.
            if (dy["FRADIOGROUP"].ToString() == "2")
            {
                // The script reads the current MAX(FID) and MAX(FPKID) once, then lets a recursive
                // CTE emit rows dFId = 1..@FBATCHQTY into #tempCoupons1. Row n gets FID @MaxId+n.
                // Its number starts with @MaxId+n-1 padded to 8 digits, so the anchor row uses
                // @MaxId itself. Then come the last @RemainLength digits of 100000000000 plus
                // ABS(CHECKSUM(NEWID())). Example: @MaxId 123 and RemainLength 7 with checksum
                // 4567 give '00000123' plus the tail of '100000004567', which is '0004567'. The
                // result is a 15-character number. The 12-digit sum keeps leading zeros of small
                // checksums.
                strSql = @"/*dialect*/
				declare @MaxId int;
				declare @MaxPKId int;
				select @MaxId=ISNULL(MAX(FID), 0) from T_CRM_Coupon;
				select @MaxPKId=ISNULL(MAX(FPKID), 0) from T_CRM_Coupon_L;

                           with cte(dFId,dFNumber)
            				as
            				(
            					select  1 as dFId,RIGHT('00000000'+CONVERT(varchar(10),@MaxId),8)
								+RIGHT(100000000000 + CONVERT(bigint, ABS(CHECKSUM(NEWID()))),@RemainLength )  as dFNumber 
								union all
								select dFId+ 1 as dFId,RIGHT('00000000'+CONVERT(varchar(10),@MaxId+dFId),8)
								+RIGHT(100000000000 + CONVERT(bigint, ABS(CHECKSUM(NEWID()))),@RemainLength )  as dFNumber            					
								from cte where dFId <@FBATCHQTY
            				)
            				select * into #tempCoupons1 from cte option(maxrecursion 0);		

				INSERT INTO T_CRM_Coupon
				( FID 
				, FCREATEORGID 			--创建组织
				, FNUMBER 				--编号
				, FCOUPONMEDIUM 		--券介质
				, FCOUPONKIND 			--优惠券种类
				, FCOUPONTYPE 			--券优惠方式
				, FPUBLISHDATE 			--发行日期
				, FPULISHBATCH 			--发行批次
				, FDENOMINATION 		--面额
				, FDISCAMT 				--折扣金额
				, FDISCRATE 			--折扣率
				, FCOUPONFOODID 		--抵扣食品
				, FMINORDERAMT 			--订单最小金额
				, FEnableType 			--有效类型
				, FENDTIME 				--有效期至
				, FDAYS 				--有效天数
				, FAPPLYENDDATE 		--领取截止日
				, FMAXFOREACH 			--每人限领
				, FCANREUSE 			--是否可重复使用
				, FCANFORWARD 			--是否可转赠微信好友
				, FCREATORID 			--创建人
				, FCREATEDATE 			--创建日期
				, FDOCUMENTSTATUS		--单据状态
				, FGuestID 				--绑定客户ID
				, FGENERATEBATCH 		--生成批次
				, FBATCHRULEID
				, FPRICE
                , FIsNewRule             --0-旧规则,1-新规则
				)
				select
				@MaxId + dFId
				,@FCREATEORGID 			
				,dFNumber					
				,@FCOUPONMEDIUM 
				,@FCOUPONKIND 			
				,@FCOUPONTYPE 			
				,@FPUBLISHDATE 			
				,@FPULISHBATCH 			
				,@FDENOMINATION 		
				,@FDISCAMT 					
				,@FDISCRATE 					
				,@FCOUPONFOODID 		
				,@FMINORDERAMT 		
				,@FEnableType 				
				,@FENDTIME 					
				,@FDAYS 							
				,@FAPPLYENDDATE 		
				,@FMAXFOREACH 			
				,@FCANREUSE 				
				,@FCANFORWARD 	
				,@FCREATORID 				
				,getdate() 			
				,'C' 
				,0 						
				,@FGENERATEBATCH 
				,@FBATCHRULEID
				,@FPRICE
                ,'1'
				from #tempCoupons1 order by dFId;
				drop table #tempCoupons1;

				--券多语言
				insert into T_CRM_Coupon_L
				( FPKID,FID,FLOCALEID,FNAME,FDESCRIPTION)
				select @MaxPKId+(row_number() over (order by FID))
				, FID, 2052, @FNAME, @FDescription from T_CRM_Coupon
				where FGENERATEBATCH = @FGENERATEBATCH;
				";
                // Every value is read from the rule object dy by column name. Both @FBATCHRULEID
                // and @FGENERATERULEID take dy["FID"], so each inserted coupon points back at the
                // rule row that produced it.
                lstParam = new List<SqlParam>();
                lstParam.Add(new SqlParam("@FStart", KDDbType.Int32, dy["FSTART"]));
                lstParam.Add(new SqlParam("@FEnd", KDDbType.Int32, dy["FEND"]));
                lstParam.Add(new SqlParam("@FCREATEORGID", KDDbType.Int32, dy["FCREATEORGID"]));
                lstParam.Add(new SqlParam("@FValueLen", KDDbType.Int32, dy["FVALUELEN"]));
                lstParam.Add(new SqlParam("@FAppendix", KDDbType.String, dy["FAPPENDIX"]));
                lstParam.Add(new SqlParam("@FCOUPONMEDIUM", KDDbType.String, dy["FCOUPONMEDIUM"]));
                lstParam.Add(new SqlParam("@FCOUPONKIND", KDDbType.String, dy["FCOUPONKIND"]));
                lstParam.Add(new SqlParam("@FCOUPONTYPE", KDDbType.String, dy["FCOUPONTYPE"]));
                lstParam.Add(new SqlParam("@FPUBLISHDATE", KDDbType.DateTime, dy["FPUBLISHDATE"]));
                lstParam.Add(new SqlParam("@FPULISHBATCH", KDDbType.String, dy["FPULISHBATCH"]));
                lstParam.Add(new SqlParam("@FDENOMINATION", KDDbType.Decimal, dy["FDENOMINATION"]));
                lstParam.Add(new SqlParam("@FDISCAMT", KDDbType.Decimal, dy["FDISCAMT"]));
                lstParam.Add(new SqlParam("@FDISCRATE", KDDbType.Decimal, dy["FDISCRATE"]));
                lstParam.Add(new SqlParam("@FCOUPONFOODID", KDDbType.Int32, dy["FCOUPONFOODID"]));
                lstParam.Add(new SqlParam("@FMINORDERAMT", KDDbType.Decimal, dy["FMINORDERAMT"]));
                lstParam.Add(new SqlParam("@FEnableType", KDDbType.String, dy["FEnableType"]));
                lstParam.Add(new SqlParam("@FENDTIME", KDDbType.DateTime, dy["FENDTIME"]));
                lstParam.Add(new SqlParam("@FDAYS", KDDbType.Int32, dy["FDAYS"]));
                lstParam.Add(new SqlParam("@FAPPLYENDDATE", KDDbType.DateTime, dy["FAPPLYENDDATE"]));
                lstParam.Add(new SqlParam("@FMAXFOREACH", KDDbType.Int32, dy["FMAXFOREACH"]));
                lstParam.Add(new SqlParam("@FCANREUSE", KDDbType.String, dy["FCANREUSE"]));
                lstParam.Add(new SqlParam("@FCANFORWARD", KDDbType.String, dy["FCANFORWARD"]));
                lstParam.Add(new SqlParam("@FCREATORID", KDDbType.Int32, dy["FCREATORID"]));
                lstParam.Add(new SqlParam("@FGENERATEBATCH", KDDbType.String, dy["FGENERATEBATCH"]));
                lstParam.Add(new SqlParam("@FBATCHRULEID", KDDbType.Int32, dy["FID"]));
                lstParam.Add(new SqlParam("@FNAME", KDDbType.String, dy["FNAME"]));
                lstParam.Add(new SqlParam("@FDescription", KDDbType.String, dy["FDESCRIPTION"]));
                lstParam.Add(new SqlParam("@FGENERATERULEID", KDDbType.Int32, dy["FID"]));
                lstParam.Add(new SqlParam("@FPRICE", KDDbType.Decimal, dy["FPRICE"]));
                // @FBATCHQTY bounds the recursion. The CTE keeps adding rows while dFId is below
                // it, so a quantity of 50 yields exactly 50 coupons. Because the anchor row is
                // always produced, a value of 0 or less still yields one coupon.
                lstParam.Add(new SqlParam("@FBATCHQTY", KDDbType.Int32, dy["FBATCHQTY"]));

                // The configured total number length must be at least 15. No upper bound is
                // checked in this method, so a length of 22 asks RIGHT for 14 digits of a 12-digit
                // sum and gets all 12. The number then comes out 20 characters long.
                int MaxIdLength = Convert.ToInt32(dy["FRechargeTicketLength"]);
                if (MaxIdLength < 15)
                {
                    throw new Exception("券长度不能低于15，,当前设置长度为" + MaxIdLength);
                }
                // 随机段长度
                int remainLength = MaxIdLength - 8;
                // The random tail fills whatever the 8-digit ID prefix leaves of the configured
                // length. A length of 15 leaves 7 and a length of 18 leaves 10.
                lstParam.Add(new SqlParam("@RemainLength", KDDbType.String, remainLength));
            }
            else
            {
                // The consecutive-range script recurses dFId from @FStart to @FEnd inclusive and
                // inserts one coupon per value. Each coupon gets FID @MaxId+dFId, so FStart 1 with
                // MaxId 1000 starts at FID 1001. The number is prefix, then dFId left-padded with
                // zeros to @FValueLen, then appendix. Example: prefix 'A', length 5 and dFId 42
                // give RIGHT('0000'+'42',5) = '00042', making 'A00042'. The name rows are then
                // added for every coupon whose FGENERATEBATCH equals the rule's value, not just
                // for the new FID range.
                strSql = @"/*dialect*/
				declare @MaxId int;
				declare @MaxPKId int;
				select @MaxId=ISNULL(MAX(FID), 0) from T_CRM_Coupon;
				select @MaxPKId=ISNULL(MAX(FPKID), 0) from T_CRM_Coupon_L;

				--券
				with cte(dFId)
				as
				(
					select @FStart as int
					union all
					select dFId+1 as int from cte where dFId < @FEnd
				)
				INSERT INTO T_CRM_Coupon
				( FID 
				, FCREATEORGID 			--创建组织
				, FNUMBER 					--编号
				, FCOUPONMEDIUM 	--券介质
				, FCOUPONKIND 			--优惠券种类
				, FCOUPONTYPE 			--券优惠方式
				, FPUBLISHDATE 			--发行日期
				, FPULISHBATCH 			--发行批次
				, FDENOMINATION 		--面额
				, FDISCAMT 					--折扣金额
				, FDISCRATE 					--折扣率
				, FCOUPONFOODID 		--抵扣食品
				, FMINORDERAMT 		--订单最小金额
				, FEnableType 				--有效类型
				, FENDTIME 					--有效期至
				, FDAYS 							--有效天数
				, FAPPLYENDDATE 		--领取截止日
				, FMAXFOREACH 			--每人限领
				, FCANREUSE 				--是否可重复使用
				, FCANFORWARD 		--是否可转赠微信好友
				, FCREATORID 				--创建人
				, FCREATEDATE 			--创建日期
				, FDOCUMENTSTATUS --单据状态
				, FGuestID 						--绑定客户ID
				, FGENERATEBATCH 	--生成批次
				, FBATCHRULEID
				, FPRICE
                ,FIsNewRule         --0-旧规则,1-新规则
				)
				select
				@MaxId + dFId
				,@FCREATEORGID 			
				,@FPrefix+Right(REPLICATE('0',@FValueLen-1)+cast(dFId as nvarchar),@FValueLen)+@FAppendix 						
				,@FCOUPONMEDIUM 
				,@FCOUPONKIND 			
				,@FCOUPONTYPE 			
				,@FPUBLISHDATE 			
				,@FPULISHBATCH 			
				,@FDENOMINATION 		
				,@FDISCAMT 					
				,@FDISCRATE 
                ,@FCOUPONFOODID	
				,@FMINORDERAMT 		
				,@FEnableType 				
				,@FENDTIME 					
				,@FDAYS 							
				,@FAPPLYENDDATE 		
				,@FMAXFOREACH 			
				,@FCANREUSE 				
				,@FCANFORWARD 	
				,@FCREATORID 				
				,getdate() 			
				,'C' 
				,0 						
				,@FGENERATEBATCH 
				,@FBATCHRULEID
				,@FPRICE
                ,'1'
				from cte
				option(maxrecursion 0);

				--券多语言
				insert into T_CRM_Coupon_L
				( FPKID,FID,FLOCALEID,FNAME,FDESCRIPTION)
				select @MaxPKId+(row_number() over (order by FID))
				, FID, 2052, @FNAME, @FDescription from T_CRM_Coupon
				where FGENERATEBATCH = @FGENERATEBATCH;	
				";
                // These are the parameters for the consecutive-range script. Here @FPrefix is
                // included because the number expression concatenates it, and @FStart/@FEnd set
                // the recursion bounds that decide how many coupons are made.
                lstParam = new List<SqlParam>();
                lstParam.Add(new SqlParam("@FStart", KDDbType.Int32, dy["FSTART"]));
                lstParam.Add(new SqlParam("@FEnd", KDDbType.Int32, dy["FEND"]));
                lstParam.Add(new SqlParam("@FCREATEORGID", KDDbType.Int32, dy["FCREATEORGID"]));
                lstParam.Add(new SqlParam("@FPrefix", KDDbType.String, dy["FPREFIX"]));
                lstParam.Add(new SqlParam("@FValueLen", KDDbType.Int32, dy["FVALUELEN"]));
                lstParam.Add(new SqlParam("@FAppendix", KDDbType.String, dy["FAPPENDIX"]));
                lstParam.Add(new SqlParam("@FCOUPONMEDIUM", KDDbType.String, dy["FCOUPONMEDIUM"]));
                lstParam.Add(new SqlParam("@FCOUPONKIND", KDDbType.String, dy["FCOUPONKIND"]));
                lstParam.Add(new SqlParam("@FCOUPONTYPE", KDDbType.String, dy["FCOUPONTYPE"]));
                lstParam.Add(new SqlParam("@FPUBLISHDATE", KDDbType.DateTime, dy["FPUBLISHDATE"]));
                lstParam.Add(new SqlParam("@FPULISHBATCH", KDDbType.String, dy["FPULISHBATCH"]));
                lstParam.Add(new SqlParam("@FDENOMINATION", KDDbType.Decimal, dy["FDENOMINATION"]));
                lstParam.Add(new SqlParam("@FDISCAMT", KDDbType.Decimal, dy["FDISCAMT"]));
                lstParam.Add(new SqlParam("@FDISCRATE", KDDbType.Decimal, dy["FDISCRATE"]));
                lstParam.Add(new SqlParam("@FCOUPONFOODID", KDDbType.Int32, dy["FCOUPONFOODID"]));
                lstParam.Add(new SqlParam("@FMINORDERAMT", KDDbType.Decimal, dy["FMINORDERAMT"]));
                lstParam.Add(new SqlParam("@FEnableType", KDDbType.String, dy["FEnableType"]));
                lstParam.Add(new SqlParam("@FENDTIME", KDDbType.DateTime, dy["FENDTIME"]));
                lstParam.Add(new SqlParam("@FDAYS", KDDbType.Int32, dy["FDAYS"]));
                lstParam.Add(new SqlParam("@FAPPLYENDDATE", KDDbType.DateTime, dy["FAPPLYENDDATE"]));
                lstParam.Add(new SqlParam("@FMAXFOREACH", KDDbType.Int32, dy["FMAXFOREACH"]));
                lstParam.Add(new SqlParam("@FCANREUSE", KDDbType.String, dy["FCANREUSE"]));
                lstParam.Add(new SqlParam("@FCANFORWARD", KDDbType.String, dy["FCANFORWARD"]));
                lstParam.Add(new SqlParam("@FCREATORID", KDDbType.Int32, dy["FCREATORID"]));
                lstParam.Add(new SqlParam("@FGENERATEBATCH", KDDbType.String, dy["FGENERATEBATCH"]));
                lstParam.Add(new SqlParam("@FBATCHRULEID", KDDbType.Int32, dy["FID"]));
                lstParam.Add(new SqlParam("@FNAME", KDDbType.String, dy["FNAME"]));
                lstParam.Add(new SqlParam("@FDescription", KDDbType.String, dy["FDESCRIPTION"]));
                lstParam.Add(new SqlParam("@FGENERATERULEID", KDDbType.Int32, dy["FID"]));
                lstParam.Add(new SqlParam("@FPRICE", KDDbType.Decimal, dy["FPRICE"]));


            }
            #endregion


            // This holds whatever DBUtils.Execute reports for the whole multi-statement script,
            // and it becomes the method's return value.
            int res = 0;

            // Both scripts compute FID and FPKID from MAX() at run time. Holding lockobj keeps two
            // calls on the same service instance from reading the same maxima and inserting
            // colliding keys. Calls on different instances are not serialized by this lock.
            lock (lockobj)
            {
                // string.Format with no arguments returns the text as is, provided the SQL holds
                // no braces. Adding a literal brace to the script would make this call throw
                // FormatException.
                res = DBUtils.Execute(ctx, string.Format(strSql), lstParam);

                // CommonService.ClearCouponIdQen runs after the insert and still inside the lock.
                // If Execute throws, this call is skipped and the exception propagates.
                CommonService.ClearCouponIdQen(ctx);
            }
            return res;
        }

        /// <summary>
        /// This per-instance lock object is shared by CreateCoupon(ctx, dy, strBatch) and
        /// CreateRandomRechargeCoupon. The two batch generators on one instance therefore never run
        /// at the same time.
        /// </summary>
        private object lockobj = new object();

        /// <summary>
        /// 随机码产生券：
        ///     优惠券介质为实物券：支持券优惠方式为优惠券(1,5)，检测发券的券类别为优惠券：
        ///     generateRuleType=2旧规则生成规则方式：号段;1 新的规则生成规则方式：随机码
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="dy">券规则</param>
        /// <param name="strBatch">券规则参数表的所有数据</param>
        /// <returns></returns>
        public int CreateRandomRechargeCoupon(Context ctx, DynamicObject dy, string strBatch)
        {
            // The exception fires only when the medium differs from 1 and the coupon type also
            // differs from 5. A rule matching either one of the two values passes. Convert.ToInt16
            // throws if either column holds non-numeric text.
            if (Convert.ToInt16(dy["FCOUPONMEDIUM"]) != 1 && Convert.ToInt16(dy["FCOUPONTYPE"]) != 5)
            {
                throw new Exception("此方法仅支持优惠券介质为实物券且券优惠方式为优惠券");
            }
            // The total length must lie in 15..20, which gives a random tail of 7..12 digits.
            // Example: 20 leaves 12, which is the full width of the 12-digit sum used in the
            // script.
            int MaxIdLength = Convert.ToInt32(dy["FRechargeTicketLength"]);
            if (MaxIdLength < 15 || MaxIdLength > 20)
            {
                throw new Exception("券长度应在15到20之间,当前设置长度为" + MaxIdLength);
            }
            // 随机段长度
            int remainLength = MaxIdLength - 8;
            // This is the same ID-plus-random script as the FRADIOGROUP "2" branch of
            // CreateCoupon(ctx, dy, strBatch). It makes @FBATCHQTY rows with FID @MaxId+n and an
            // 8-digit prefix of @MaxId+n-1 followed by @RemainLength checksum digits. The rows are
            // staged in #tempCoupons1, which is dropped before the name rows are written.
            string strSql = @"/*dialect*/
            				declare @MaxId int;
            				declare @MaxPKId int;                           
            				select @MaxId=ISNULL(MAX(FID), 0) from T_CRM_Coupon;
            				select @MaxPKId=ISNULL(MAX(FPKID), 0) from T_CRM_Coupon_L;
                            
            
            				with cte(dFId,dFNumber)
            				as
            				(
            					select  1 as dFId,RIGHT('00000000'+CONVERT(varchar(10),@MaxId),8)
								+RIGHT(100000000000 + CONVERT(bigint, ABS(CHECKSUM(NEWID()))),@RemainLength )  as dFNumber 
								union all
								select dFId+ 1 as dFId,RIGHT('00000000'+CONVERT(varchar(10),@MaxId+dFId),8)
								+RIGHT(100000000000 + CONVERT(bigint, ABS(CHECKSUM(NEWID()))),@RemainLength )  as dFNumber            					
								from cte where dFId <@FBATCHQTY
            				)
            				select * into #tempCoupons1 from cte option(maxrecursion 0);
            			
            				INSERT INTO T_CRM_Coupon
            				( FID 
            				, FCREATEORGID 			--创建组织
            				, FNUMBER 				--编号
            				, FCOUPONMEDIUM 		--券介质
            				, FCOUPONKIND 			--优惠券种类
            				, FCOUPONTYPE 			--券优惠方式
            				, FPUBLISHDATE 			--发行日期
            				, FPULISHBATCH 			--发行批次
            				, FDENOMINATION 		--面额
            				, FDISCAMT 				--折扣金额
            				, FDISCRATE 			--折扣率
            				, FCOUPONFOODID 		--抵扣食品
            				, FMINORDERAMT 			--订单最小金额
            				, FEnableType 			--有效类型
            				, FENDTIME 				--有效期至
            				, FDAYS 				--有效天数
            				, FAPPLYENDDATE 		--领取截止日
            				, FMAXFOREACH 			--每人限领
            				, FCANREUSE 			--是否可重复使用
            				, FCANFORWARD 			--是否可转赠微信好友
            				, FCREATORID 			--创建人
            				, FCREATEDATE 			--创建日期
            				, FDOCUMENTSTATUS		--单据状态
            				, FGuestID 				--绑定客户ID
            				, FGENERATEBATCH 		--生成批次
            				, FBATCHRULEID
            				, FPRICE
                            , FIsNewRule             --0-旧规则,1-新规则
            				)
            				select
            				@MaxId + dFId
            				,@FCREATEORGID 			
            				,dFNumber					
            				,@FCOUPONMEDIUM 
            				,@FCOUPONKIND 			
            				,@FCOUPONTYPE 			
            				,@FPUBLISHDATE 			
            				,@FPULISHBATCH 			
            				,@FDENOMINATION 		
            				,@FDISCAMT 					
            				,@FDISCRATE 					
            				,@FCOUPONFOODID 		
            				,@FMINORDERAMT 		
            				,@FEnableType 				
            				,@FENDTIME 					
            				,@FDAYS 							
            				,@FAPPLYENDDATE 		
            				,@FMAXFOREACH 			
            				,@FCANREUSE 				
            				,@FCANFORWARD 	
            				,@FCREATORID 				
            				,getdate() 			
            				,'C' 
            				,0 						
            				,@FGENERATEBATCH 
            				,@FBATCHRULEID
            				,@FPRICE
                            ,'1'
            				from #tempCoupons1 order by dFId;
            				drop table #tempCoupons1;
            
            				--券多语言
            				insert into T_CRM_Coupon_L
            				( FPKID,FID,FLOCALEID,FNAME,FDESCRIPTION)
            				select @MaxPKId+(row_number() over (order by FID))
            				, FID, 2052, @FNAME, @FDescription from T_CRM_Coupon
            				where FGENERATEBATCH = @FGENERATEBATCH;                       

            				";
            // The parameter set mirrors the batch method's random branch. Here @RemainLength is
            // added as Int32 because it feeds RIGHT's length argument.
            List<SqlParam> lstParam = new List<SqlParam>();
            lstParam.Add(new SqlParam("@FStart", KDDbType.Int32, dy["FSTART"]));
            lstParam.Add(new SqlParam("@FEnd", KDDbType.Int32, dy["FEND"]));
            lstParam.Add(new SqlParam("@FCREATEORGID", KDDbType.Int32, dy["FCREATEORGID"]));
            lstParam.Add(new SqlParam("@FValueLen", KDDbType.Int32, dy["FVALUELEN"]));
            lstParam.Add(new SqlParam("@FAppendix", KDDbType.String, dy["FAPPENDIX"]));
            lstParam.Add(new SqlParam("@FCOUPONMEDIUM", KDDbType.String, dy["FCOUPONMEDIUM"]));
            lstParam.Add(new SqlParam("@FCOUPONKIND", KDDbType.String, dy["FCOUPONKIND"]));
            lstParam.Add(new SqlParam("@FCOUPONTYPE", KDDbType.String, dy["FCOUPONTYPE"]));
            lstParam.Add(new SqlParam("@FPUBLISHDATE", KDDbType.DateTime, dy["FPUBLISHDATE"]));
            lstParam.Add(new SqlParam("@FPULISHBATCH", KDDbType.String, dy["FPULISHBATCH"]));
            lstParam.Add(new SqlParam("@FDENOMINATION", KDDbType.Decimal, dy["FDENOMINATION"]));
            lstParam.Add(new SqlParam("@FDISCAMT", KDDbType.Decimal, dy["FDISCAMT"]));
            lstParam.Add(new SqlParam("@FDISCRATE", KDDbType.Decimal, dy["FDISCRATE"]));
            lstParam.Add(new SqlParam("@FCOUPONFOODID", KDDbType.Int32, dy["FCOUPONFOODID"]));
            lstParam.Add(new SqlParam("@FMINORDERAMT", KDDbType.Decimal, dy["FMINORDERAMT"]));
            lstParam.Add(new SqlParam("@FEnableType", KDDbType.String, dy["FEnableType"]));
            lstParam.Add(new SqlParam("@FENDTIME", KDDbType.DateTime, dy["FENDTIME"]));
            lstParam.Add(new SqlParam("@FDAYS", KDDbType.Int32, dy["FDAYS"]));
            lstParam.Add(new SqlParam("@FAPPLYENDDATE", KDDbType.DateTime, dy["FAPPLYENDDATE"]));
            lstParam.Add(new SqlParam("@FMAXFOREACH", KDDbType.Int32, dy["FMAXFOREACH"]));
            lstParam.Add(new SqlParam("@FCANREUSE", KDDbType.String, dy["FCANREUSE"]));
            lstParam.Add(new SqlParam("@FCANFORWARD", KDDbType.String, dy["FCANFORWARD"]));
            lstParam.Add(new SqlParam("@FCREATORID", KDDbType.Int32, dy["FCREATORID"]));
            lstParam.Add(new SqlParam("@FGENERATEBATCH", KDDbType.String, dy["FGENERATEBATCH"]));
            lstParam.Add(new SqlParam("@FBATCHRULEID", KDDbType.Int32, dy["FID"]));
            lstParam.Add(new SqlParam("@FNAME", KDDbType.String, dy["FNAME"]));
            lstParam.Add(new SqlParam("@FDescription", KDDbType.String, dy["FDESCRIPTION"]));
            lstParam.Add(new SqlParam("@FGENERATERULEID", KDDbType.Int32, dy["FID"]));
            lstParam.Add(new SqlParam("@FPRICE", KDDbType.Decimal, dy["FPRICE"]));
            lstParam.Add(new SqlParam("@RemainLength", KDDbType.Int32, remainLength));
            lstParam.Add(new SqlParam("@FBATCHQTY", KDDbType.Int32, dy["FBATCHQTY"]));

            int res = 0;

            // This uses the same lockobj as CreateCoupon(ctx, dy, strBatch), so the MAX-based FID
            // allocation of both batch methods is serialized on one instance.
            lock (lockobj)
            {
                res = DBUtils.Execute(ctx, string.Format(strSql), lstParam);

                CommonService.ClearCouponIdQen(ctx);
            }
            return res;
        }

        #region 新规则，新待发放优惠券

        /// <summary>  
        /// 新产生券
        /// </summary>  
        /// <param name="ctx">上下文</param> 
        /// <param name="batchRuleId">优惠券规则ID</param>  
        /// <param name="guestId">领取优惠券的会员ID</param>  
        /// <param name="journalId">来源流水ID</param> 
        /// <param name="sourceType">订单操作来源类型，小程序的对应 WX</param> 
        /// <param name="prizeString">有中奖标识的不开发票.抽奖成功赠送的活动券需要保证可以返回以前成功赠送的活动券</param>
        /// <returns></returns>  
        public DynamicObject CreateCoupon(Context ctx, int batchRuleId, int guestId, int journalId = 0, int receiptId = 0,
                                         string sourceType = "", string wechatPublicName = "", string wechatPublicAPPID = "", string prizeString = "")
        {
            //创建一张新的券
            //1.根据ruleId查询出数据优惠券生成规则,进行非空校验
            //2.校验规则状态、有效期及领取数量
            //3.根据优惠券生成规则生成新券并保存
            //4.赠送成功之后更新优惠券生成规则的已发放数量
            //5.返回赠送优惠券

            if (batchRuleId <= 0 || guestId <= 0)
            {
                // Non-positive rule or guest IDs return null rather than throwing.
                // DistributeCouponToGuest treats a null result as "nothing to add".
                return null;
            }
            // The rule ID is an int, so string formatting can only insert digits. The first row of
            // select * supplies every rule column used below.
            string batchRuleSql = string.Format("/*dialect*/ select * from T_CRM_CouponBatchCreate where FID={0}", batchRuleId);
            DynamicObjectCollection batchRuleObjs =
                DBUtils.ExecuteDynamicObject(ctx, batchRuleSql, null, null, CommandType.Text);
            if (batchRuleObjs.Count <= 0)
            {
                // An unknown rule ID aborts with an exception, before any coupon number or FID is
                // reserved.
                throw new Exception(string.Format("无对应的券信息：{0}。", batchRuleId));
            }
            var batchRule = batchRuleObjs[0];
            //券名
            var couponName = batchRule["FNAME"].ToString();
            //领取截止日
            DateTime applyEndDate = default(DateTime);
            // A missing claim deadline, or one whose year is 1 (DateTime's minimum), becomes
            // today's date. That makes the claim-deadline check at 525 pass today, and the same
            // value is stored as @FAPPLYENDDATE on the coupon.
            if (batchRule["FAPPLYENDDATE"] == null || DateTime.Parse(batchRule["FAPPLYENDDATE"].ToString()).Year == 1)
            {
                applyEndDate = DateTime.Now.Date;
            }
            else
            {
                applyEndDate = DateTime.Parse(batchRule["FAPPLYENDDATE"].ToString());
            }
            // The rule must be in document status "C" and must not have forbid status "B".
            // Otherwise no coupon is issued.
            if (batchRule["FDOCUMENTSTATUS"].ToString() != "C" || batchRule["FFORBIDSTATUS"].ToString() == "B")
            {
                throw new Exception(string.Format("当前券规则未审核或已被禁用：{0}-{1}。", batchRuleId, couponName));
            }

            // Only rules with medium "2" may issue guest-bound coupons here. This also makes the
            // medium test inside the later claim-deadline check always true.
            if (("2" != batchRule["FCOUPONMEDIUM"].ToString()))
            {
                throw new Exception(string.Format("当前券不是电子券类型：{0}-{1}。", batchRuleId, couponName));
            }

            // A rule with FENABLETYPE "1" whose FENDTIME date has passed counts as expired. The
            // exception is validity type "2" with dynamic type "1", because those coupons get
            // their own start and end dates computed at issue time further down.
            if ("1" == batchRule["FENABLETYPE"].ToString() && DateTime.Now.Date > DateTime.Parse(batchRule["FENDTIME"].ToString()).Date)
            {
                if (!(Convert.ToString(batchRule["FRADIOVALIDTYPEGROUP"]) == "2" && Convert.ToString(batchRule["FRADIODYNAMICDATEGROUP"]) == "1"))
                {
                    throw new Exception(string.Format("当前券类型已过期：{0}-{1}。", batchRuleId, couponName));
                }
            }
            // For ordinary coupons (kind "1"), today must not be past applyEndDate. When the rule
            // had no deadline, applyEndDate is today, so the check passes.
            if ("2" == batchRule["FCOUPONMEDIUM"].ToString()
                && "1" == batchRule["FCOUPONKIND"].ToString()
                && DateTime.Now.Date > applyEndDate)
            {
                throw new Exception(string.Format("当前电子普通券已过最迟领取日期：{0}-{1}。", batchRuleId, couponName));
            }
            //券的有效期类型
            if (Convert.ToString(batchRule["FRADIOVALIDTYPEGROUP"]) == "1" && DateTime.Now.Date > DateTime.Parse(batchRule["FEndTime"].ToString()))
            {
                // Validity type "1" means a fixed window. Once today's date is past the rule's
                // FEndTime no more coupons are issued, whatever FENABLETYPE says.
                throw new Exception(string.Format("当前券已过最迟领取日期：{0}-{1}。", batchRuleId, couponName));
            }
            //动态有效期，指定日到指定日内有效
            if (Convert.ToString(batchRule["FRADIOVALIDTYPEGROUP"]) == "2" && Convert.ToString(batchRule["FRADIODYNAMICDATEGROUP"]) == "2" && DateTime.Now.Date > DateTime.Parse(batchRule["FEndTime"].ToString()))
            {
                // Dynamic type "2" also ends at the rule's FEndTime. Dynamic type "1" is not
                // checked here because its window starts from the claim date.
                throw new Exception(string.Format("当前券已过最迟领取日期：{0}-{1}。", batchRuleId, couponName));
            }
            //查询此客户这个规则生成的券的数量、此客户领取的券的数量、此客户转赠的券的数量、会员通过券规则生成的券的总数量
            string strSql = string.Format(@"/*dialect*/select count(1) as S3, ISNULL(SUM(CASE WHEN FGuestID = {0} THEN 1 ELSE 0 END), 0) AS S1, ISNULL(SUM(CASE WHEN ForwardFromGuestId = {0} THEN 1 ELSE 0 END), 0) AS S2 from T_CRM_Coupon where FBATCHRULEID={1}", guestId, batchRuleId);
            // One scan over the rule's coupons returns three counts. S3 is all coupons of the
            // rule, S1 is those bound to this guest, and S2 is those this guest forwarded away.
            // Forwarded coupons still count against the giver.
            var counts = DBUtils.ExecuteDynamicObject(ctx, strSql, null, null, CommandType.Text);
            if (counts.Count > 0)
            {
                // The per-guest check compares S1+S2 with FMAXFOREACH. Example: a limit of 3 with
                // 2 held and 1 forwarded gives 3 >= 3, so the request is refused. The total check
                // compares S3 with the rule's FBATCHQTY.
                var count = counts[0];
                //可领取此张券的总数量 小于 此规则生成的券的数量 +此客户转赠的券的数量  表示已超上限
                if (Convert.ToInt32(count["S1"].ToString()) + Convert.ToInt32(count["S2"].ToString()) >= int.Parse(batchRule["FMAXFOREACH"].ToString()))
                {
                    //获取客户姓名
                    string sql = string.Format(@"/*dialect*/ select a.FNAME from t_crm_guest t left join T_CRM_GUEST_L a on a.FID=t.FID where t.FID={0}", guestId);
                    // The guest's name is looked up only to build the error message. ExecuteScalar
                    // falls back to an empty string, so a guest without a name row still produces
                    // the message.
                    string guestName = DBUtils.ExecuteScalar<string>(ctx, sql, "", new SqlParam[] { });
                    throw new Exception(string.Format("当前客户:{0}, 已经达到券:{1}, 允许的最大领取数。", guestName, couponName));
                }
                //FCOUPONMEDIUM优惠券介质是01:电子 的券规则生成的券数量已发数量 大于或者等于 电子券规则的发行数量
                if (Convert.ToInt32(count["S3"].ToString()) >= int.Parse(batchRule["FBATCHQTY"].ToString()))
                {
                    // Once the rule has produced FBATCHQTY coupons in total, no more can be issued
                    // to anyone.
                    throw new Exception(string.Format("当前生成券数已经超过券-{0}-{1}允许的最大生成数。", batchRuleId, couponName));
                }
            }

            if (Convert.ToDecimal(batchRule["FPrice"]) == 0)
            {
                // A free rule (FPrice 0) never records a receipt, so any receiptId the caller
                // passed is dropped before it reaches @FREceiptId.
                receiptId = 0;
            }

            //产生券唯一流水、新券分录流水、新线索联系人分录流水
            int[] lstCouponID = CommonService.GetCouponID(ctx);
            // GetCouponID hands back the FID in slot 0 and the name-row FPKID in slot 1. Both are
            // used directly as @MaxId and @MaxPKId, and a zero in either aborts before any insert.
            int maxId = lstCouponID[0];
            int maxPkId = lstCouponID[1];
            if (maxId == 0 || maxPkId == 0)
            {
                throw new Exception("取券FID失败!");
            }
            //产生新券
            string createCouponSql = "";
            List<SqlParam> lstParam = null;
            // This branch takes the random-number path when FRADIOGROUP is "2", and it checks for
            // null first. The consecutive path in the else branch is the one that runs under a
            // lock.
            if (batchRule["FRADIOGROUP"] != null && batchRule["FRADIOGROUP"].ToString() == "2")
            {
                // The length rule matches CreateRandomRechargeCoupon: 15..20 characters, leaving
                // 7..12 random digits after the 8-digit ID prefix.
                int MaxIdLength = Convert.ToInt32(batchRule["FRechargeTicketLength"]);
                if (MaxIdLength < 15 || MaxIdLength > 20)
                {
                    throw new Exception("券长度应在15到20之间,当前设置长度为" + MaxIdLength);
                }
                // 随机段长度
                int remainLength = MaxIdLength - 8;
                // The coupon number is @MaxId padded to 8 digits, followed by the last
                // @RANDOMLENGTH digits of 100000000000 plus a checksum of NEWID(). For example,
                // MaxId 4567 gives '00004567' followed by 7 digits. The coupon is written already
                // fetched and distributed: both statuses are 'B', and the rule's org and creator
                // are recorded as fetcher and distributor at getdate(). The script then adds one
                // name row and increments the rule's FDISTRIBUTEDQTY, all in one batch.
                createCouponSql = @"/*dialect*/
                declare @COUPONNUMBER varchar(32);
                select @COUPONNUMBER= RIGHT('00000000'+CONVERT(varchar(10),@MaxId),8)+RIGHT(100000000000 + CONVERT(bigint, ABS(CHECKSUM(NEWID()))),@RANDOMLENGTH ); 

--券
INSERT INTO T_CRM_Coupon
( FID 
, FCREATEORGID 			--创建组织
, FNUMBER 				--编号
, FCOUPONMEDIUM 	    --券介质
, FCOUPONKIND 			--优惠券种类
, FCOUPONTYPE 			--券优惠方式
, FPUBLISHDATE 			--发行日期
, FPULISHBATCH 			--发行批次
, FDENOMINATION 		--面额
, FDISCAMT 				--折扣金额
, FDISCRATE 			--折扣率
, FCOUPONFOODID 		--抵扣食品
, FMINORDERAMT 			--订单最小金额
, FEnableType 				--有效类型
, FENDTIME 					--有效期至
, FDAYS 							--有效天数
, FAPPLYENDDATE 		--领取截止日
, FMAXFOREACH 			--每人限领
, FCANREUSE 				--是否可重复使用
, FCANFORWARD 		--是否可转赠微信好友
, FCREATORID 				--创建人
, FCREATEDATE 			--创建日期
, FDOCUMENTSTATUS --单据状态
, FFETCHSTATUS			--领用状态
, FFETCHORGID			--领用组织
, FFETCHERID				--领用人
, FFETCHTIME				--领用时间
, FDISTRIBUTESTATUS	--发放状态
, FDISTRIBUTEORGID	--发放组织
, FDISTRIBUTERID		--发放人
, FDISTRIBUTETIME		--发放时间
, FGuestID 						--绑定客户ID
, FCardJournalId		--卡消费流水Id
, FGENERATEBATCH 		--生成批次
, FBATCHRULEID
, ForwardFromGuestId	
, FPRICE
, FREceiptId
, FWECHATPUBLICNAME	
, FWECHATPUBLICAPPID
, FOPSOURCETYPE
, FIsNewRule    --0-旧规则,1-新规则
,FPrizeString   --中奖标识
,FRADIOVALIDTYPEGROUP --券有效期类型
,FRADIODYNAMICDATEGROUP --券动态有效期类型

,FUNTILSTARTDAYS --领取后*天生效
,FEFFECTWEEK --领取后每周生效日期
,FRADIOFOODGROUP --食品筛选类别
)
values(
@MaxId
,@FCREATEORGID 			
,@COUPONNUMBER					
,@FCOUPONMEDIUM 
,@FCOUPONKIND 			
,@FCOUPONTYPE 			
,@FPUBLISHDATE 			
,@FPULISHBATCH 			
,@FDENOMINATION 		
,@FDISCAMT 					
,@FDISCRATE 					
,@FCOUPONFOODID	
,@FMINORDERAMT 		
,@FEnableType 				
,@FENDTIME 					
,@FDAYS 							
,@FAPPLYENDDATE 		
,@FMAXFOREACH 			
,@FCANREUSE 				
,@FCANFORWARD 	
,@FCREATORID 				
,getdate() 			
,'C' 
, 'B'			
, @FCREATEORGID 			
, @FCREATORID				
, getdate()				
, 'B'	
, @FCREATEORGID 	
, @FCREATORID			
, getdate()		
,@FGuestID
,@FCardJournalId
,@FGENERATEBATCH 
,@FBATCHRULEID	
,0
,@FPRICE
,@FREceiptId
,@FWECHATPUBLICNAME
,@FWECHATPUBLICAPPID
,@FOPSOURCETYPE
,'1'
,@FPRIZESTRING
,@FRADIOVALIDTYPEGROUP 
,@FRADIODYNAMICDATEGROUP 

,@FUNTILSTARTDAYS 

,@FEFFECTWEEK
,@FRADIOFOODGROUP 
);

--券多语言
insert into T_CRM_Coupon_L ( FPKID,FID,FLOCALEID,FNAME,FDESCRIPTION)
select @MaxPKId, FID, 2052, @FNAME, @FDescription from T_CRM_Coupon
where FID = @MaxId;

--更新券规则已发放数量
update T_CRM_CouponBatchCreate set FDISTRIBUTEDQTY = ISNULL(FDISTRIBUTEDQTY,0) + 1 where FID = @FBATCHRULEID;
						";
                // Most values are copied from the rule row. @FAPPLYENDDATE takes the computed
                // applyEndDate instead of the raw column. Guest, journal, receipt, source and
                // prize values come from the method arguments.
                lstParam = new List<SqlParam>();
                lstParam.Add(new SqlParam("@FPrefix", KDDbType.String, batchRule["FPREFIX"]));
                lstParam.Add(new SqlParam("@FValueLen", KDDbType.Int32, batchRule["FVALUELEN"]));
                lstParam.Add(new SqlParam("@FAppendix", KDDbType.String, batchRule["FAPPENDIX"]));
                lstParam.Add(new SqlParam("@FStart", KDDbType.Int32, batchRule["FSTART"]));
                lstParam.Add(new SqlParam("@MaxId", KDDbType.Int32, maxId));
                lstParam.Add(new SqlParam("@MaxPKId", KDDbType.Int32, maxPkId));
                lstParam.Add(new SqlParam("@FCREATEORGID", KDDbType.Int32, batchRule["FCREATEORGID"]));
                lstParam.Add(new SqlParam("@FCOUPONMEDIUM", KDDbType.String, batchRule["FCOUPONMEDIUM"]));
                lstParam.Add(new SqlParam("@FCOUPONKIND", KDDbType.String, batchRule["FCOUPONKIND"]));
                lstParam.Add(new SqlParam("@FCOUPONTYPE", KDDbType.String, batchRule["FCOUPONTYPE"]));
                lstParam.Add(new SqlParam("@FPULISHBATCH", KDDbType.String, batchRule["FPULISHBATCH"]));
                lstParam.Add(new SqlParam("@FDENOMINATION", KDDbType.Decimal, batchRule["FDENOMINATION"]));
                lstParam.Add(new SqlParam("@FDISCAMT", KDDbType.Decimal, batchRule["FDISCAMT"]));
                lstParam.Add(new SqlParam("@FDISCRATE", KDDbType.Decimal, batchRule["FDISCRATE"]));
                lstParam.Add(new SqlParam("@FCOUPONFOODID", KDDbType.Decimal, batchRule["FCOUPONFOODID"]));
                lstParam.Add(new SqlParam("@FMINORDERAMT", KDDbType.Decimal, batchRule["FMINORDERAMT"]));
                lstParam.Add(new SqlParam("@FEnableType", KDDbType.String, batchRule["FEnableType"]));
                lstParam.Add(new SqlParam("@FDAYS", KDDbType.Int32, batchRule["FDAYS"]));
                lstParam.Add(new SqlParam("@FAPPLYENDDATE", KDDbType.DateTime, applyEndDate));
                lstParam.Add(new SqlParam("@FMAXFOREACH", KDDbType.Int32, batchRule["FMAXFOREACH"]));
                lstParam.Add(new SqlParam("@FCANREUSE", KDDbType.String, batchRule["FCANREUSE"]));
                lstParam.Add(new SqlParam("@FCANFORWARD", KDDbType.String, batchRule["FCANFORWARD"]));
                lstParam.Add(new SqlParam("@FCREATORID", KDDbType.Int32, batchRule["FCREATORID"]));
                lstParam.Add(new SqlParam("@FGuestID", KDDbType.Int32, guestId));
                lstParam.Add(new SqlParam("@FCardJournalId", KDDbType.Int32, journalId));
                lstParam.Add(new SqlParam("@FGENERATEBATCH", KDDbType.String, batchRule["FGENERATEBATCH"]));
                lstParam.Add(new SqlParam("@FBATCHRULEID", KDDbType.Int32, batchRule["FID"]));
                lstParam.Add(new SqlParam("@FNAME", KDDbType.String, batchRule["FNAME"]));
                lstParam.Add(new SqlParam("@FDescription", KDDbType.String, batchRule["FDESCRIPTION"]));
                lstParam.Add(new SqlParam("@FPRICE", KDDbType.Decimal, batchRule["FPRICE"]));
                lstParam.Add(new SqlParam("@FREceiptId", KDDbType.Int32, receiptId));
                // Empty caller-supplied public-account name and app ID fall back to the rule's
                // FPUBLICNAME and FPUBLICAPPID columns.
                lstParam.Add(new SqlParam("@FWECHATPUBLICNAME", KDDbType.String, string.IsNullOrEmpty(wechatPublicName) ? batchRule["FPUBLICNAME"] : wechatPublicName));
                lstParam.Add(new SqlParam("@FWECHATPUBLICAPPID", KDDbType.String, string.IsNullOrEmpty(wechatPublicAPPID) ? batchRule["FPUBLICAPPID"] : wechatPublicAPPID));
                lstParam.Add(new SqlParam("@FOPSOURCETYPE", KDDbType.String, sourceType));
                lstParam.Add(new SqlParam("@RANDOMLENGTH", KDDbType.Int32, remainLength));
                lstParam.Add(new SqlParam("@FPRIZESTRING", KDDbType.String, prizeString));
                lstParam.Add(new SqlParam("@FRADIOVALIDTYPEGROUP", KDDbType.String, batchRule["FRADIOVALIDTYPEGROUP"]));
                lstParam.Add(new SqlParam("@FRADIODYNAMICDATEGROUP", KDDbType.String, batchRule["FRADIODYNAMICDATEGROUP"]));
                lstParam.Add(new SqlParam("@FUNTILSTARTDAYS", KDDbType.String, batchRule["FUNTILSTARTDAYS"]));
                lstParam.Add(new SqlParam("@FEFFECTWEEK", KDDbType.String, batchRule["FEFFECTWEEK"]));
                lstParam.Add(new SqlParam("@FRADIOFOODGROUP", KDDbType.String, batchRule["FRADIOFOODGROUP"]));

                // By default the coupon inherits the rule's own publish date and end time. The two
                // blocks below may replace these parameters before they are added last.
                SqlParam lstFPUBLISHDATE = new SqlParam("@FPUBLISHDATE", KDDbType.DateTime, batchRule["FPUBLISHDATE"]);
                SqlParam lstFENDTIME = new SqlParam("@FENDTIME", KDDbType.DateTime, batchRule["FENDTIME"]);
                string validType = batchRule["FRADIOVALIDTYPEGROUP"].ToString();
                string dynamicDateType = batchRule["FRADIODYNAMICDATEGROUP"].ToString();
                // This covers a validity type that is neither "1" nor "2" while FEnableType is
                // "2". The coupon is then valid from today for FDAYS days. Example: FDAYS 30 on
                // day D gives publish D and end D+30, both at midnight.
                if (validType != "1" && validType != "2" && Convert.ToString(batchRule["FEnableType"]) == "2")
                {
                    var currentDT = DateTime.Now.Date;
                    var PublishDate = currentDT.Date;
                    var FENDTIME = currentDT.Date;
                    FENDTIME = PublishDate.AddDays(Convert.ToInt32(batchRule["FDAYS"]));
                    lstFPUBLISHDATE = new SqlParam("@FPUBLISHDATE", KDDbType.DateTime, PublishDate);
                    lstFENDTIME = new SqlParam("@FENDTIME", KDDbType.DateTime, FENDTIME);
                }
                //动态有效期：领取后FUNTILSTARTDAYS天生效，有效FDAYS天
                if (validType == "2" && dynamicDateType == "1")
                {
                    // The dynamic window starts FUNTILSTARTDAYS after now and lasts FDAYS.
                    // Example: 3 and 7 claimed on day D give start D+3 and end D+10. The
                    // ToShortDateString round trip drops the time of day, and it relies on the
                    // same culture formatting and parsing the date.
                    var currentDT = DateTime.Now.Date;
                    var PublishDate = currentDT.Date;
                    var FENDTIME = currentDT.Date;
                    var FUntilStartDays = DateTime.Now.AddDays(Convert.ToInt32(batchRule["FUNTILSTARTDAYS"]));
                    PublishDate = Convert.ToDateTime(FUntilStartDays.ToShortDateString());
                    FENDTIME = PublishDate.AddDays(Convert.ToInt32(batchRule["FDAYS"]));
                    lstFPUBLISHDATE = new SqlParam("@FPUBLISHDATE", KDDbType.DateTime, PublishDate);
                    lstFENDTIME = new SqlParam("@FENDTIME", KDDbType.DateTime, FENDTIME);
                }
                // The date parameters are added only after both blocks have had the chance to
                // replace them, so each name appears once in the list.
                lstParam.Add(lstFPUBLISHDATE);
                lstParam.Add(lstFENDTIME);
                // Required joins an ambient transaction or starts one. Complete marks it to
                // commit, so leaving the block through an exception rolls back the coupon, name
                // row and counter update together.
                using (var scope = new KDTransactionScope(TransactionScopeOption.Required))
                {
                    DBUtils.ExecuteBatch(ctx, new List<SqlObject>() { new SqlObject(createCouponSql, lstParam) });
                    scope.Complete();
                }
            }
            else
            {
                // The consecutive path derives the next number from MAX of existing numbers. The
                // lock keeps two callers on this instance from computing the same number, and the
                // insert commits before the lock is released.
                lock (lockCoupon)
                {
                    // The next number is the highest numeric part among this rule's coupons plus
                    // one, formatted with str() and zero-filled to @FValueLen. Example: prefix
                    // 'A', length 5 and highest 'A00042' give 43, then '   43', then 'A00043'.
                    // With no coupons yet MAX is NULL, so ISNULL gives 0 and the else uses
                    // @FStart: FStart 1 makes 'A00001'.
                    createCouponSql = @"/*dialect*/	                            
                declare @COUPONNUMBER varchar(32);
if ISNULL((select max(cast(SUBSTRING(FNUMBER, LEN(@FPrefix)+1, @FValueLen) as int))+1 from T_CRM_Coupon where FBATCHRULEID=@FBATCHRULEID), 0) > 0
	select @COUPONNUMBER = ISNULL(@FPrefix,'')+ REPLACE(str(max(cast(SUBSTRING(FNUMBER, LEN(@FPrefix)+1, @FValueLen) as int))+1, @FValueLen),space(1), 0) + ISNULL(@FAppendix,'')
	from T_CRM_Coupon where FBATCHRULEID=@FBATCHRULEID;
else 
	select @COUPONNUMBER = ISNULL(@FPrefix,'')+REPLACE(str(@FStart, @FValueLen), space(1), 0)+ISNULL(@FAppendix,'');

--券
INSERT INTO T_CRM_Coupon
( FID 
, FCREATEORGID 			--创建组织
, FNUMBER 					--编号
, FCOUPONMEDIUM 	--券介质
, FCOUPONKIND 			--优惠券种类
, FCOUPONTYPE 			--券优惠方式
, FPUBLISHDATE 			--发行日期
, FPULISHBATCH 			--发行批次
, FDENOMINATION 		--面额
, FDISCAMT 					--折扣金额
, FDISCRATE 					--折扣率
, FCOUPONFOODID 		--抵扣食品
, FMINORDERAMT 		--订单最小金额
, FEnableType 				--有效类型
, FENDTIME 					--有效期至
, FDAYS 							--有效天数
, FAPPLYENDDATE 		--领取截止日
, FMAXFOREACH 			--每人限领
, FCANREUSE 				--是否可重复使用
, FCANFORWARD 		--是否可转赠微信好友
, FCREATORID 				--创建人
, FCREATEDATE 			--创建日期
, FDOCUMENTSTATUS --单据状态
, FFETCHSTATUS			--领用状态
, FFETCHORGID			--领用组织
, FFETCHERID				--领用人
, FFETCHTIME				--领用时间
, FDISTRIBUTESTATUS	--发放状态
, FDISTRIBUTEORGID	--发放组织
, FDISTRIBUTERID		--发放人
, FDISTRIBUTETIME		--发放时间
, FGuestID 						--绑定客户ID
, FCardJournalId		--卡消费流水Id
, FGENERATEBATCH 		--生成批次
, FBATCHRULEID
, ForwardFromGuestId	
, FPRICE
, FREceiptId
, FWECHATPUBLICNAME	
, FWECHATPUBLICAPPID
, FOPSOURCETYPE
, FIsNewRule    --0-旧规则,1-新规则
,FPrizeString   --中奖标识
,FRADIOVALIDTYPEGROUP --券有效期类型
,FRADIODYNAMICDATEGROUP --券动态有效期类型

,FUNTILSTARTDAYS --领取后*天生效
,FEFFECTWEEK --领取后每周生效日期
,FRADIOFOODGROUP --食品筛选类别
)
values(
@MaxId
,@FCREATEORGID 			
,@COUPONNUMBER					
,@FCOUPONMEDIUM 
,@FCOUPONKIND 			
,@FCOUPONTYPE 			
,@FPUBLISHDATE 			
,@FPULISHBATCH 			
,@FDENOMINATION 		
,@FDISCAMT 					
,@FDISCRATE 					
,@FCOUPONFOODID	
,@FMINORDERAMT 		
,@FEnableType 				
,@FENDTIME 					
,@FDAYS 							
,@FAPPLYENDDATE 		
,@FMAXFOREACH 			
,@FCANREUSE 				
,@FCANFORWARD 	
,@FCREATORID 				
,getdate() 			
,'C' 
, 'B'			
, @FCREATEORGID 			
, @FCREATORID				
, getdate()				
, 'B'	
, @FCREATEORGID 	
, @FCREATORID			
, getdate()		
,@FGuestID
,@FCardJournalId
,@FGENERATEBATCH 
,@FBATCHRULEID	
,0
,@FPRICE
,@FREceiptId
,@FWECHATPUBLICNAME
,@FWECHATPUBLICAPPID
,@FOPSOURCETYPE
,'1'
,@FPRIZESTRING
,@FRADIOVALIDTYPEGROUP 
,@FRADIODYNAMICDATEGROUP 

,@FUNTILSTARTDAYS 
,@FEFFECTWEEK 
,@FRADIOFOODGROUP
);

--券多语言
insert into T_CRM_Coupon_L ( FPKID,FID,FLOCALEID,FNAME,FDESCRIPTION)
select @MaxPKId, FID, 2052, @FNAME, @FDescription from T_CRM_Coupon
where FID = @MaxId;

--更新券规则已发放数量
update T_CRM_CouponBatchCreate set FDISTRIBUTEDQTY = ISNULL(FDISTRIBUTEDQTY,0) + 1 where FID = @FBATCHRULEID;
						";
                    // The parameter list matches the random branch except for @RANDOMLENGTH, which
                    // this script does not need. @FPrefix, @FValueLen, @FAppendix and @FStart now
                    // drive the number.
                    lstParam = new List<SqlParam>();
                    lstParam.Add(new SqlParam("@FPrefix", KDDbType.String, batchRule["FPREFIX"]));
                    lstParam.Add(new SqlParam("@FValueLen", KDDbType.Int32, batchRule["FVALUELEN"]));
                    lstParam.Add(new SqlParam("@FAppendix", KDDbType.String, batchRule["FAPPENDIX"]));
                    lstParam.Add(new SqlParam("@FStart", KDDbType.Int32, batchRule["FSTART"]));
                    lstParam.Add(new SqlParam("@MaxId", KDDbType.Int32, maxId));
                    lstParam.Add(new SqlParam("@MaxPKId", KDDbType.Int32, maxPkId));
                    lstParam.Add(new SqlParam("@FCREATEORGID", KDDbType.Int32, batchRule["FCREATEORGID"]));
                    lstParam.Add(new SqlParam("@FCOUPONMEDIUM", KDDbType.String, batchRule["FCOUPONMEDIUM"]));
                    lstParam.Add(new SqlParam("@FCOUPONKIND", KDDbType.String, batchRule["FCOUPONKIND"]));
                    lstParam.Add(new SqlParam("@FCOUPONTYPE", KDDbType.String, batchRule["FCOUPONTYPE"]));
                    lstParam.Add(new SqlParam("@FPULISHBATCH", KDDbType.String, batchRule["FPULISHBATCH"]));
                    lstParam.Add(new SqlParam("@FDENOMINATION", KDDbType.Decimal, batchRule["FDENOMINATION"]));
                    lstParam.Add(new SqlParam("@FDISCAMT", KDDbType.Decimal, batchRule["FDISCAMT"]));
                    lstParam.Add(new SqlParam("@FDISCRATE", KDDbType.Decimal, batchRule["FDISCRATE"]));
                    lstParam.Add(new SqlParam("@FCOUPONFOODID", KDDbType.Decimal, batchRule["FCOUPONFOODID"]));
                    lstParam.Add(new SqlParam("@FMINORDERAMT", KDDbType.Decimal, batchRule["FMINORDERAMT"]));
                    lstParam.Add(new SqlParam("@FEnableType", KDDbType.String, batchRule["FEnableType"]));
                    lstParam.Add(new SqlParam("@FDAYS", KDDbType.Int32, batchRule["FDAYS"]));
                    lstParam.Add(new SqlParam("@FAPPLYENDDATE", KDDbType.DateTime, applyEndDate));
                    lstParam.Add(new SqlParam("@FMAXFOREACH", KDDbType.Int32, batchRule["FMAXFOREACH"]));
                    lstParam.Add(new SqlParam("@FCANREUSE", KDDbType.String, batchRule["FCANREUSE"]));
                    lstParam.Add(new SqlParam("@FCANFORWARD", KDDbType.String, batchRule["FCANFORWARD"]));
                    lstParam.Add(new SqlParam("@FCREATORID", KDDbType.Int32, batchRule["FCREATORID"]));
                    lstParam.Add(new SqlParam("@FGuestID", KDDbType.Int32, guestId));
                    lstParam.Add(new SqlParam("@FCardJournalId", KDDbType.Int32, journalId));
                    lstParam.Add(new SqlParam("@FGENERATEBATCH", KDDbType.String, batchRule["FGENERATEBATCH"]));
                    lstParam.Add(new SqlParam("@FBATCHRULEID", KDDbType.Int32, batchRule["FID"]));
                    lstParam.Add(new SqlParam("@FNAME", KDDbType.String, batchRule["FNAME"]));
                    lstParam.Add(new SqlParam("@FDescription", KDDbType.String, batchRule["FDESCRIPTION"]));
                    lstParam.Add(new SqlParam("@FPRICE", KDDbType.Decimal, batchRule["FPRICE"]));
                    lstParam.Add(new SqlParam("@FREceiptId", KDDbType.Int32, receiptId));
                    lstParam.Add(new SqlParam("@FWECHATPUBLICNAME", KDDbType.String, string.IsNullOrEmpty(wechatPublicName) ? batchRule["FPUBLICNAME"] : wechatPublicName));
                    lstParam.Add(new SqlParam("@FWECHATPUBLICAPPID", KDDbType.String, string.IsNullOrEmpty(wechatPublicAPPID) ? batchRule["FPUBLICAPPID"] : wechatPublicAPPID));
                    lstParam.Add(new SqlParam("@FOPSOURCETYPE", KDDbType.String, sourceType));
                    lstParam.Add(new SqlParam("@FPRIZESTRING", KDDbType.String, prizeString));
                    lstParam.Add(new SqlParam("@FRADIOVALIDTYPEGROUP", KDDbType.String, batchRule["FRADIOVALIDTYPEGROUP"]));
                    lstParam.Add(new SqlParam("@FRADIODYNAMICDATEGROUP", KDDbType.String, batchRule["FRADIODYNAMICDATEGROUP"]));
                    lstParam.Add(new SqlParam("@FUNTILSTARTDAYS", KDDbType.String, batchRule["FUNTILSTARTDAYS"]));
                    lstParam.Add(new SqlParam("@FEFFECTWEEK", KDDbType.String, batchRule["FEFFECTWEEK"]));
                    lstParam.Add(new SqlParam("@FRADIOFOODGROUP", KDDbType.String, batchRule["FRADIOFOODGROUP"]));

                    // This is the same date selection as in the random branch: the rule's dates by
                    // default, today plus FDAYS for other validity types with FEnableType "2", and
                    // the claim-relative window for dynamic type "1".
                    SqlParam lstFPUBLISHDATE = new SqlParam("@FPUBLISHDATE", KDDbType.DateTime, batchRule["FPUBLISHDATE"]);
                    SqlParam lstFENDTIME = new SqlParam("@FENDTIME", KDDbType.DateTime, batchRule["FENDTIME"]);
                    string validType = batchRule["FRADIOVALIDTYPEGROUP"].ToString();
                    string dynamicDateType = batchRule["FRADIODYNAMICDATEGROUP"].ToString();
                    if (validType != "1" && validType != "2" && Convert.ToString(batchRule["FEnableType"]) == "2")
                    {
                        var currentDT = DateTime.Now.Date;
                        var PublishDate = currentDT.Date;
                        var FENDTIME = currentDT.Date;
                        FENDTIME = PublishDate.AddDays(Convert.ToInt32(batchRule["FDAYS"]));
                        lstFPUBLISHDATE = new SqlParam("@FPUBLISHDATE", KDDbType.DateTime, PublishDate);
                        lstFENDTIME = new SqlParam("@FENDTIME", KDDbType.DateTime, FENDTIME);
                    }
                    //动态有效期：领取后FUNTILSTARTDAYS天生效，有效FDAYS天
                    if (validType == "2" && dynamicDateType == "1")
                    {
                        var currentDT = DateTime.Now.Date;
                        var PublishDate = currentDT.Date;
                        var FENDTIME = currentDT.Date;
                        var FUntilStartDays = DateTime.Now.AddDays(Convert.ToInt32(batchRule["FUNTILSTARTDAYS"]));
                        PublishDate = Convert.ToDateTime(FUntilStartDays.ToShortDateString());
                        FENDTIME = PublishDate.AddDays(Convert.ToInt32(batchRule["FDAYS"]));
                        lstFPUBLISHDATE = new SqlParam("@FPUBLISHDATE", KDDbType.DateTime, PublishDate);
                        lstFENDTIME = new SqlParam("@FENDTIME", KDDbType.DateTime, FENDTIME);
                    }
                    lstParam.Add(lstFPUBLISHDATE);
                    lstParam.Add(lstFENDTIME);
                    // Because the transaction completes inside the lock, the next caller's MAX
                    // read sees this coupon's committed number.
                    using (var scope = new KDTransactionScope(TransactionScopeOption.Required))
                    {
                        DBUtils.ExecuteBatch(ctx, new List<SqlObject>() { new SqlObject(createCouponSql, lstParam) });
                        scope.Complete();
                    }
                }

            }
            // The new coupon is read back by FID, guest and rule. FState packs the three status
            // letters as bits, one for fetch, two for distribute and four for use, counting from
            // ASCII 'A'. A freshly issued coupon with 'B', 'B', 'A' gives 1+2+0 = 3. Several
            // columns are returned as empty strings.
            string couponListSql = string.Format(@"/*dialect*/ select A.FID,AL.FName as FCouponName,A.FNumber FCouponNo,A.FCouponType,EL.FCAPTION as FCouponTypeName
,A.FDenomination
,A.FDiscRate
,A.FDiscAmt
,'' FoodName
,FFetchStatus
,FDistributeStatus
,FUseStatus
,CONVERT(DECIMAL(23,10), A.FEndTime) FEndTime
,A.FEnableType,A.FDays
,Ascii(FFETCHSTATUS)-65+2*(ASCII(FDISTRIBUTESTATUS)-65)+4*(ASCII(FUSESTATUS)-65) FState
, A.FGuestId, A.FCouponKind,A.FMinOrderAmt                        
,'' as FCouponFoodId                       
,'' as FCouponFoodNo 
, A.FCanForward, A.FApplyEndDate, A.FCouponMedium	
, '' as FAllowUseOrgId
, '' as FExceptFoodGroupId
,'' as FExceptFoodGroupNo
, tccb.FPUBLISHDATE as 	FPublishDate
,A.FDISTRIBUTETIME as FDistributTime				
						from T_CRM_Coupon A 
                        inner join T_META_FORMENUMITEM E on A.FCouponType = E.FValue and E.FID='b59e1e1e-f33d-4d55-8bfd-2b8f02fb3b7f'
						inner join T_META_FORMENUMITEM_L EL on E.FENUMID = EL.FENUMID and EL.FLOCALEID=2052
						left join T_CRM_Coupon_L AL on A.FID=AL.FID and AL.FLocaleID=2052
						left join POS_FOODDEF f on f.FOODID=a.FCOUPONFOODID 
                        left join T_CRM_CouponBatchCreate tccb on tccb.FID=A.FBATCHRULEID						
			where A.FID={0} and FGuestID={1} and FBATCHRULEID={2};"
             , maxId, guestId, batchRuleId);
            var coupons = DBUtils.ExecuteDynamicObject(ctx, couponListSql);
            // The inner joins to the enum item tables mean a coupon whose FCouponType has no
            // matching caption returns no row. The method then returns null even though the insert
            // committed.
            if (coupons.Count <= 0)
            {
                return null;
            }
            return coupons[0];
        }
        /// <summary>
        /// This per-instance lock serializes only the consecutive-number path of CreateCoupon on
        /// this object.
        /// </summary>
        private object lockCoupon = new object();

        /// <summary>
        /// This variant runs the same flow as CreateCoupon but returns the read-back row as a
        /// DataTable. It is static and checks less. There is no dynamic-validity exemption, no
        /// validity-type checks, and no applyEndDate fallback. The rule's stored dates are used
        /// unchanged, and the insert omits the dynamic-date and food-group columns.
        /// </summary>
        public static System.Data.DataTable CreateCouponDt(Context ctx, int batchRuleId, int guestId, int journalId = 0, int receiptId = 0,
                                          string sourceType = "", string wechatPublicName = "", string wechatPublicAPPID = "", string prizeString = "")
        {
            //1.根据规则id获取规则值并异常判断
            if (batchRuleId <= 0 || guestId <= 0)
            {
                return null;
            }
            string strSql = string.Format("/*dialect*/ select * from T_CRM_CouponBatchCreate where FID={0}", batchRuleId);
            DynamicObjectCollection batchRuleObjs =
                DBUtils.ExecuteDynamicObject(ctx, strSql, null, null, CommandType.Text);
            if (batchRuleObjs.Count <= 0)
            {
                throw new Exception(string.Format("无对应的券信息：{0}。", batchRuleId));
            }
            var batchRule = batchRuleObjs[0];
            //券名
            var couponName = batchRule["FNAME"].ToString();
            if (batchRule["FDOCUMENTSTATUS"].ToString() != "C" || batchRule["FFORBIDSTATUS"].ToString() == "B")
            {
                throw new Exception(string.Format("当前券规则未审核或已被禁用：{0}-{1}。", batchRuleId, couponName));
            }

            if (("2" != batchRule["FCOUPONMEDIUM"].ToString()))
            {
                throw new Exception(string.Format("当前券不是电子券类型：{0}-{1}。", batchRuleId, couponName));
            }
            // Unlike the instance method, an expired FENABLETYPE "1" rule is refused even when its
            // validity is dynamic.
            if ("1" == batchRule["FENABLETYPE"].ToString() && DateTime.Now.Date > DateTime.Parse(batchRule["FENDTIME"].ToString()).Date)
            {
                throw new Exception(string.Format("当前券类型已过期：{0}-{1}。", batchRuleId, couponName));
            }
            // FAPPLYENDDATE is parsed straight from the rule. For medium "2" kind "1" rules the
            // column must therefore hold a parseable date, because an empty value makes
            // DateTime.Parse throw.
            if ("2" == batchRule["FCOUPONMEDIUM"].ToString() && "1" == batchRule["FCOUPONKIND"].ToString() && DateTime.Now.Date > DateTime.Parse(batchRule["FAPPLYENDDATE"].ToString()))
            {
                throw new Exception(string.Format("当前电子普通券已过最迟领取日期：{0}-{1}。", batchRuleId, couponName));
            }

            //查询此客户这个规则生成的券的数量、此客户领取的券的数量、此客户转赠的券的数量、会员通过券规则生成的券的总数量
            strSql = string.Format(@"/*dialect*/select count(1) as S3, ISNULL(SUM(CASE WHEN FGuestID = {0} THEN 1 ELSE 0 END), 0) AS S1, ISNULL(SUM(CASE WHEN ForwardFromGuestId = {0} THEN 1 ELSE 0 END), 0) AS S2 from T_CRM_Coupon where FBATCHRULEID={1}", guestId, batchRuleId);
            // This runs the same three counts as in CreateCoupon: all of the rule's coupons, those
            // bound to the guest, and those the guest forwarded away.
            var counts = DBUtils.ExecuteDynamicObject(ctx, strSql, null, null, CommandType.Text);
            if (counts.Count > 0)
            {
                var count = counts[0];
                //可领取此张券的总数量 小于 此规则生成的券的数量 +此客户转赠的券的数量  表示已超上限
                if (Convert.ToInt32(count["S1"].ToString()) + Convert.ToInt32(count["S2"].ToString()) >= int.Parse(batchRule["FMAXFOREACH"].ToString()))
                {
                    //获取客户姓名
                    string sql = string.Format(@"/*dialect*/ select a.FNAME from t_crm_guest t left join T_CRM_GUEST_L a on a.FID=t.FID where t.FID={0}", guestId);
                    string guestName = DBUtils.ExecuteScalar<string>(ctx, sql, "", new SqlParam[] { });
                    throw new Exception(string.Format("当前客户:{0}, 已经达到券:{1}, 允许的最大领取数。", guestName, couponName));
                }
                //FCOUPONMEDIUM优惠券介质是01:电子 的券规则生成的券数量已发数量 大于或者等于 电子券规则的发行数量
                if (Convert.ToInt32(count["S3"].ToString()) >= int.Parse(batchRule["FBATCHQTY"].ToString()))
                {
                    throw new Exception(string.Format("当前生成券数已经超过券-{0}-{1}允许的最大生成数。", batchRuleId, couponName));
                }
            }

            if (Convert.ToDecimal(batchRule["FPrice"]) == 0)
            {
                // A zero price clears receiptId here too, so free coupons carry receipt 0.
                receiptId = 0;
            }

            //产生券唯一流水、新券分录流水、新线索联系人分录流水
            int[] lstCouponID = CommonService.GetCouponID(ctx);
            // FID and FPKID come from CommonService.GetCouponID, not from table maxima. A zero in
            // either slot stops the method before any SQL writes.
            int maxId = lstCouponID[0];
            int maxPkId = lstCouponID[1];
            if (maxId == 0 || maxPkId == 0)
            {
                throw new Exception("取券FID失败!");
            }
            //产生新券
            string createCouponSql = "";
            List<SqlParam> lstParam = null;
            if (batchRule["FRADIOGROUP"] != null && batchRule["FRADIOGROUP"].ToString() == "2")
            {
                int MaxIdLength = Convert.ToInt32(batchRule["FRechargeTicketLength"]);
                // The random tail length is again the configured length minus 8, bounded to 7..12
                // by the 15..20 check.
                if (MaxIdLength < 15 || MaxIdLength > 20)
                {
                    throw new Exception("券长度应在15到20之间,当前设置长度为" + MaxIdLength);
                }
                // 随机段长度
                int remainLength = MaxIdLength - 8;
                // The number is built as in the instance method's random branch: an 8-digit FID
                // prefix plus random digits. The insert, name row and FDISTRIBUTEDQTY update run
                // as one script. Only the column list is shorter.
                createCouponSql = @"/*dialect*/
                declare @COUPONNUMBER varchar(32);
                select @COUPONNUMBER= RIGHT('00000000'+CONVERT(varchar(10),@MaxId),8)+RIGHT(100000000000 + CONVERT(bigint, ABS(CHECKSUM(NEWID()))),@RANDOMLENGTH ); 

--券
INSERT INTO T_CRM_Coupon
( FID 
, FCREATEORGID 			--创建组织
, FNUMBER 				--编号
, FCOUPONMEDIUM 	    --券介质
, FCOUPONKIND 			--优惠券种类
, FCOUPONTYPE 			--券优惠方式
, FPUBLISHDATE 			--发行日期
, FPULISHBATCH 			--发行批次
, FDENOMINATION 		--面额
, FDISCAMT 				--折扣金额
, FDISCRATE 			--折扣率
, FCOUPONFOODID 		--抵扣食品
, FMINORDERAMT 			--订单最小金额
, FEnableType 				--有效类型
, FENDTIME 					--有效期至
, FDAYS 							--有效天数
, FAPPLYENDDATE 		--领取截止日
, FMAXFOREACH 			--每人限领
, FCANREUSE 				--是否可重复使用
, FCANFORWARD 		--是否可转赠微信好友
, FCREATORID 				--创建人
, FCREATEDATE 			--创建日期
, FDOCUMENTSTATUS --单据状态
, FFETCHSTATUS			--领用状态
, FFETCHORGID			--领用组织
, FFETCHERID				--领用人
, FFETCHTIME				--领用时间
, FDISTRIBUTESTATUS	--发放状态
, FDISTRIBUTEORGID	--发放组织
, FDISTRIBUTERID		--发放人
, FDISTRIBUTETIME		--发放时间
, FGuestID 						--绑定客户ID
, FCardJournalId		--卡消费流水Id
, FGENERATEBATCH 		--生成批次
, FBATCHRULEID
, ForwardFromGuestId	
, FPRICE
, FREceiptId
, FWECHATPUBLICNAME	
, FWECHATPUBLICAPPID
, FOPSOURCETYPE
, FIsNewRule    --0-旧规则,1-新规则
,FPrizeString   --中奖标识
)
values(
@MaxId
,@FCREATEORGID 			
,@COUPONNUMBER					
,@FCOUPONMEDIUM 
,@FCOUPONKIND 			
,@FCOUPONTYPE 			
,@FPUBLISHDATE 			
,@FPULISHBATCH 			
,@FDENOMINATION 		
,@FDISCAMT 					
,@FDISCRATE 					
,@FCOUPONFOODID	
,@FMINORDERAMT 		
,@FEnableType 				
,@FENDTIME 					
,@FDAYS 							
,@FAPPLYENDDATE 		
,@FMAXFOREACH 			
,@FCANREUSE 				
,@FCANFORWARD 	
,@FCREATORID 				
,getdate() 			
,'C' 
, 'B'			
, @FCREATEORGID 			
, @FCREATORID				
, getdate()				
, 'B'	
, @FCREATEORGID 	
, @FCREATORID			
, getdate()		
,@FGuestID
,@FCardJournalId
,@FGENERATEBATCH 
,@FBATCHRULEID	
,0
,@FPRICE
,@FREceiptId
,@FWECHATPUBLICNAME
,@FWECHATPUBLICAPPID
,@FOPSOURCETYPE
,'1'
,@FPRIZESTRING
);

--券多语言
insert into T_CRM_Coupon_L ( FPKID,FID,FLOCALEID,FNAME,FDESCRIPTION)
select @MaxPKId, FID, 2052, @FNAME, @FDescription from T_CRM_Coupon
where FID = @MaxId;

--更新券规则已发放数量
update T_CRM_CouponBatchCreate set FDISTRIBUTEDQTY = ISNULL(FDISTRIBUTEDQTY,0) + 1 where FID = @FBATCHRULEID;
						";
                // @FPUBLISHDATE, @FENDTIME and @FAPPLYENDDATE come straight from the rule row
                // here, with no date recalculation before insert.
                lstParam = new List<SqlParam>();
                lstParam.Add(new SqlParam("@FPrefix", KDDbType.String, batchRule["FPREFIX"]));
                lstParam.Add(new SqlParam("@FValueLen", KDDbType.Int32, batchRule["FVALUELEN"]));
                lstParam.Add(new SqlParam("@FAppendix", KDDbType.String, batchRule["FAPPENDIX"]));
                lstParam.Add(new SqlParam("@FStart", KDDbType.Int32, batchRule["FSTART"]));
                lstParam.Add(new SqlParam("@MaxId", KDDbType.Int32, maxId));
                lstParam.Add(new SqlParam("@MaxPKId", KDDbType.Int32, maxPkId));
                lstParam.Add(new SqlParam("@FCREATEORGID", KDDbType.Int32, batchRule["FCREATEORGID"]));
                lstParam.Add(new SqlParam("@FCOUPONMEDIUM", KDDbType.String, batchRule["FCOUPONMEDIUM"]));
                lstParam.Add(new SqlParam("@FCOUPONKIND", KDDbType.String, batchRule["FCOUPONKIND"]));
                lstParam.Add(new SqlParam("@FCOUPONTYPE", KDDbType.String, batchRule["FCOUPONTYPE"]));
                lstParam.Add(new SqlParam("@FPUBLISHDATE", KDDbType.DateTime, batchRule["FPUBLISHDATE"]));
                lstParam.Add(new SqlParam("@FPULISHBATCH", KDDbType.String, batchRule["FPULISHBATCH"]));
                lstParam.Add(new SqlParam("@FDENOMINATION", KDDbType.Decimal, batchRule["FDENOMINATION"]));
                lstParam.Add(new SqlParam("@FDISCAMT", KDDbType.Decimal, batchRule["FDISCAMT"]));
                lstParam.Add(new SqlParam("@FDISCRATE", KDDbType.Decimal, batchRule["FDISCRATE"]));
                lstParam.Add(new SqlParam("@FCOUPONFOODID", KDDbType.Decimal, batchRule["FCOUPONFOODID"]));
                lstParam.Add(new SqlParam("@FMINORDERAMT", KDDbType.Decimal, batchRule["FMINORDERAMT"]));
                lstParam.Add(new SqlParam("@FEnableType", KDDbType.String, batchRule["FEnableType"]));
                lstParam.Add(new SqlParam("@FENDTIME", KDDbType.DateTime, batchRule["FENDTIME"]));
                lstParam.Add(new SqlParam("@FDAYS", KDDbType.Int32, batchRule["FDAYS"]));
                lstParam.Add(new SqlParam("@FAPPLYENDDATE", KDDbType.DateTime, batchRule["FAPPLYENDDATE"]));
                lstParam.Add(new SqlParam("@FMAXFOREACH", KDDbType.Int32, batchRule["FMAXFOREACH"]));
                lstParam.Add(new SqlParam("@FCANREUSE", KDDbType.String, batchRule["FCANREUSE"]));
                lstParam.Add(new SqlParam("@FCANFORWARD", KDDbType.String, batchRule["FCANFORWARD"]));
                lstParam.Add(new SqlParam("@FCREATORID", KDDbType.Int32, batchRule["FCREATORID"]));
                lstParam.Add(new SqlParam("@FGuestID", KDDbType.Int32, guestId));
                lstParam.Add(new SqlParam("@FCardJournalId", KDDbType.Int32, journalId));
                lstParam.Add(new SqlParam("@FGENERATEBATCH", KDDbType.String, batchRule["FGENERATEBATCH"]));
                lstParam.Add(new SqlParam("@FBATCHRULEID", KDDbType.Int32, batchRule["FID"]));
                lstParam.Add(new SqlParam("@FNAME", KDDbType.String, batchRule["FNAME"]));
                lstParam.Add(new SqlParam("@FDescription", KDDbType.String, batchRule["FDESCRIPTION"]));
                lstParam.Add(new SqlParam("@FPRICE", KDDbType.Decimal, batchRule["FPRICE"]));
                lstParam.Add(new SqlParam("@FREceiptId", KDDbType.Int32, receiptId));
                lstParam.Add(new SqlParam("@FWECHATPUBLICNAME", KDDbType.String, string.IsNullOrEmpty(wechatPublicName) ? batchRule["FPUBLICNAME"] : wechatPublicName));
                lstParam.Add(new SqlParam("@FWECHATPUBLICAPPID", KDDbType.String, string.IsNullOrEmpty(wechatPublicAPPID) ? batchRule["FPUBLICAPPID"] : wechatPublicAPPID));
                lstParam.Add(new SqlParam("@FOPSOURCETYPE", KDDbType.String, sourceType));
                lstParam.Add(new SqlParam("@RANDOMLENGTH", KDDbType.Int32, remainLength));
                lstParam.Add(new SqlParam("@FPRIZESTRING", KDDbType.String, prizeString));

                // The script runs inside a Required transaction scope. It commits only when
                // Complete is reached.
                using (var scope = new KDTransactionScope(TransactionScopeOption.Required))
                {
                    DBUtils.ExecuteBatch(ctx, new List<SqlObject>() { new SqlObject(createCouponSql, lstParam) });
                    scope.Complete();
                }
            }
            else
            {
                // lockCoupondt is static, so this path is serialized across all instances. It is a
                // different lock from the instance field lockCoupon, so it does not exclude
                // CreateCoupon's consecutive path for the same rule.
                lock (lockCoupondt)
                {
                    // This is the same MAX+1 numbering as CreateCoupon's consecutive branch. It
                    // falls back to @FStart when the rule has no coupons yet.
                    createCouponSql = @"/*dialect*/	                            
                declare @COUPONNUMBER varchar(32);
if ISNULL((select max(cast(SUBSTRING(FNUMBER, LEN(@FPrefix)+1, @FValueLen) as int))+1 from T_CRM_Coupon where FBATCHRULEID=@FBATCHRULEID), 0) > 0
	select @COUPONNUMBER = ISNULL(@FPrefix,'')+ REPLACE(str(max(cast(SUBSTRING(FNUMBER, LEN(@FPrefix)+1, @FValueLen) as int))+1, @FValueLen),space(1), 0) + ISNULL(@FAppendix,'')
	from T_CRM_Coupon where FBATCHRULEID=@FBATCHRULEID;
else 
	select @COUPONNUMBER = ISNULL(@FPrefix,'')+REPLACE(str(@FStart, @FValueLen), space(1), 0)+ISNULL(@FAppendix,'');

--券
INSERT INTO T_CRM_Coupon
( FID 
, FCREATEORGID 			--创建组织
, FNUMBER 					--编号
, FCOUPONMEDIUM 	--券介质
, FCOUPONKIND 			--优惠券种类
, FCOUPONTYPE 			--券优惠方式
, FPUBLISHDATE 			--发行日期
, FPULISHBATCH 			--发行批次
, FDENOMINATION 		--面额
, FDISCAMT 					--折扣金额
, FDISCRATE 					--折扣率
, FCOUPONFOODID 		--抵扣食品
, FMINORDERAMT 		--订单最小金额
, FEnableType 				--有效类型
, FENDTIME 					--有效期至
, FDAYS 							--有效天数
, FAPPLYENDDATE 		--领取截止日
, FMAXFOREACH 			--每人限领
, FCANREUSE 				--是否可重复使用
, FCANFORWARD 		--是否可转赠微信好友
, FCREATORID 				--创建人
, FCREATEDATE 			--创建日期
, FDOCUMENTSTATUS --单据状态
, FFETCHSTATUS			--领用状态
, FFETCHORGID			--领用组织
, FFETCHERID				--领用人
, FFETCHTIME				--领用时间
, FDISTRIBUTESTATUS	--发放状态
, FDISTRIBUTEORGID	--发放组织
, FDISTRIBUTERID		--发放人
, FDISTRIBUTETIME		--发放时间
, FGuestID 						--绑定客户ID
, FCardJournalId		--卡消费流水Id
, FGENERATEBATCH 		--生成批次
, FBATCHRULEID
, ForwardFromGuestId	
, FPRICE
, FREceiptId
, FWECHATPUBLICNAME	
, FWECHATPUBLICAPPID
, FOPSOURCETYPE
, FIsNewRule    --0-旧规则,1-新规则
,FPrizeString   --中奖标识
)
values(
@MaxId
,@FCREATEORGID 			
,@COUPONNUMBER					
,@FCOUPONMEDIUM 
,@FCOUPONKIND 			
,@FCOUPONTYPE 			
,@FPUBLISHDATE 			
,@FPULISHBATCH 			
,@FDENOMINATION 		
,@FDISCAMT 					
,@FDISCRATE 					
,@FCOUPONFOODID	
,@FMINORDERAMT 		
,@FEnableType 				
,@FENDTIME 					
,@FDAYS 							
,@FAPPLYENDDATE 		
,@FMAXFOREACH 			
,@FCANREUSE 				
,@FCANFORWARD 	
,@FCREATORID 				
,getdate() 			
,'C' 
, 'B'			
, @FCREATEORGID 			
, @FCREATORID				
, getdate()				
, 'B'	
, @FCREATEORGID 	
, @FCREATORID			
, getdate()		
,@FGuestID
,@FCardJournalId
,@FGENERATEBATCH 
,@FBATCHRULEID	
,0
,@FPRICE
,@FREceiptId
,@FWECHATPUBLICNAME
,@FWECHATPUBLICAPPID
,@FOPSOURCETYPE
,'1'
,@FPRIZESTRING
);

--券多语言
insert into T_CRM_Coupon_L ( FPKID,FID,FLOCALEID,FNAME,FDESCRIPTION)
select @MaxPKId, FID, 2052, @FNAME, @FDescription from T_CRM_Coupon
where FID = @MaxId;

--更新券规则已发放数量
update T_CRM_CouponBatchCreate set FDISTRIBUTEDQTY = ISNULL(FDISTRIBUTEDQTY,0) + 1 where FID = @FBATCHRULEID;
						";
                    // The parameters mirror the random branch of this method, without
                    // @RANDOMLENGTH.
                    lstParam = new List<SqlParam>();
                    lstParam.Add(new SqlParam("@FPrefix", KDDbType.String, batchRule["FPREFIX"]));
                    lstParam.Add(new SqlParam("@FValueLen", KDDbType.Int32, batchRule["FVALUELEN"]));
                    lstParam.Add(new SqlParam("@FAppendix", KDDbType.String, batchRule["FAPPENDIX"]));
                    lstParam.Add(new SqlParam("@FStart", KDDbType.Int32, batchRule["FSTART"]));
                    lstParam.Add(new SqlParam("@MaxId", KDDbType.Int32, maxId));
                    lstParam.Add(new SqlParam("@MaxPKId", KDDbType.Int32, maxPkId));
                    lstParam.Add(new SqlParam("@FCREATEORGID", KDDbType.Int32, batchRule["FCREATEORGID"]));
                    lstParam.Add(new SqlParam("@FCOUPONMEDIUM", KDDbType.String, batchRule["FCOUPONMEDIUM"]));
                    lstParam.Add(new SqlParam("@FCOUPONKIND", KDDbType.String, batchRule["FCOUPONKIND"]));
                    lstParam.Add(new SqlParam("@FCOUPONTYPE", KDDbType.String, batchRule["FCOUPONTYPE"]));
                    lstParam.Add(new SqlParam("@FPUBLISHDATE", KDDbType.DateTime, batchRule["FPUBLISHDATE"]));
                    lstParam.Add(new SqlParam("@FPULISHBATCH", KDDbType.String, batchRule["FPULISHBATCH"]));
                    lstParam.Add(new SqlParam("@FDENOMINATION", KDDbType.Decimal, batchRule["FDENOMINATION"]));
                    lstParam.Add(new SqlParam("@FDISCAMT", KDDbType.Decimal, batchRule["FDISCAMT"]));
                    lstParam.Add(new SqlParam("@FDISCRATE", KDDbType.Decimal, batchRule["FDISCRATE"]));
                    lstParam.Add(new SqlParam("@FCOUPONFOODID", KDDbType.Decimal, batchRule["FCOUPONFOODID"]));
                    lstParam.Add(new SqlParam("@FMINORDERAMT", KDDbType.Decimal, batchRule["FMINORDERAMT"]));
                    lstParam.Add(new SqlParam("@FEnableType", KDDbType.String, batchRule["FEnableType"]));
                    lstParam.Add(new SqlParam("@FENDTIME", KDDbType.DateTime, batchRule["FENDTIME"]));
                    lstParam.Add(new SqlParam("@FDAYS", KDDbType.Int32, batchRule["FDAYS"]));
                    lstParam.Add(new SqlParam("@FAPPLYENDDATE", KDDbType.DateTime, batchRule["FAPPLYENDDATE"]));
                    lstParam.Add(new SqlParam("@FMAXFOREACH", KDDbType.Int32, batchRule["FMAXFOREACH"]));
                    lstParam.Add(new SqlParam("@FCANREUSE", KDDbType.String, batchRule["FCANREUSE"]));
                    lstParam.Add(new SqlParam("@FCANFORWARD", KDDbType.String, batchRule["FCANFORWARD"]));
                    lstParam.Add(new SqlParam("@FCREATORID", KDDbType.Int32, batchRule["FCREATORID"]));
                    lstParam.Add(new SqlParam("@FGuestID", KDDbType.Int32, guestId));
                    lstParam.Add(new SqlParam("@FCardJournalId", KDDbType.Int32, journalId));
                    lstParam.Add(new SqlParam("@FGENERATEBATCH", KDDbType.String, batchRule["FGENERATEBATCH"]));
                    lstParam.Add(new SqlParam("@FBATCHRULEID", KDDbType.Int32, batchRule["FID"]));
                    lstParam.Add(new SqlParam("@FNAME", KDDbType.String, batchRule["FNAME"]));
                    lstParam.Add(new SqlParam("@FDescription", KDDbType.String, batchRule["FDESCRIPTION"]));
                    lstParam.Add(new SqlParam("@FPRICE", KDDbType.Decimal, batchRule["FPRICE"]));
                    lstParam.Add(new SqlParam("@FREceiptId", KDDbType.Int32, receiptId));
                    lstParam.Add(new SqlParam("@FWECHATPUBLICNAME", KDDbType.String, string.IsNullOrEmpty(wechatPublicName) ? batchRule["FPUBLICNAME"] : wechatPublicName));
                    lstParam.Add(new SqlParam("@FWECHATPUBLICAPPID", KDDbType.String, string.IsNullOrEmpty(wechatPublicAPPID) ? batchRule["FPUBLICAPPID"] : wechatPublicAPPID));
                    lstParam.Add(new SqlParam("@FOPSOURCETYPE", KDDbType.String, sourceType));
                    lstParam.Add(new SqlParam("@FPRIZESTRING", KDDbType.String, prizeString));

                    // Committing inside the static lock keeps the MAX+1 numbering of this path
                    // consistent between concurrent calls.
                    using (var scope = new KDTransactionScope(TransactionScopeOption.Required))
                    {
                        DBUtils.ExecuteBatch(ctx, new List<SqlObject>() { new SqlObject(createCouponSql, lstParam) });
                        scope.Complete();
                    }
                }

            }
            // This is the same read-back query as CreateCoupon, including the packed FState value
            // and the enum caption joins.
            string couponListSql = string.Format(@"/*dialect*/ select A.FID,AL.FName as FCouponName,A.FNumber FCouponNo,A.FCouponType,EL.FCAPTION as FCouponTypeName
,A.FDenomination
,A.FDiscRate
,A.FDiscAmt
,'' FoodName
,FFetchStatus
,FDistributeStatus
,FUseStatus
,CONVERT(DECIMAL(23,10), A.FEndTime) FEndTime
,A.FEnableType,A.FDays
,Ascii(FFETCHSTATUS)-65+2*(ASCII(FDISTRIBUTESTATUS)-65)+4*(ASCII(FUSESTATUS)-65) FState
, A.FGuestId, A.FCouponKind,A.FMinOrderAmt                        
,'' as FCouponFoodId                       
,'' as FCouponFoodNo 
, A.FCanForward, A.FApplyEndDate, A.FCouponMedium	
, '' as FAllowUseOrgId
, '' as FExceptFoodGroupId
,'' as FExceptFoodGroupNo
, tccb.FPUBLISHDATE as 	FPublishDate
,A.FDISTRIBUTETIME as FDistributTime				
						from T_CRM_Coupon A 
                        inner join T_META_FORMENUMITEM E on A.FCouponType = E.FValue and E.FID='b59e1e1e-f33d-4d55-8bfd-2b8f02fb3b7f'
						inner join T_META_FORMENUMITEM_L EL on E.FENUMID = EL.FENUMID and EL.FLOCALEID=2052
						left join T_CRM_Coupon_L AL on A.FID=AL.FID and AL.FLocaleID=2052
						left join POS_FOODDEF f on f.FOODID=a.FCOUPONFOODID 
                        left join T_CRM_CouponBatchCreate tccb on tccb.FID=A.FBATCHRULEID						
			where A.FID={0} and FGuestID={1} and FBATCHRULEID={2};"
                 , maxId, guestId, batchRuleId);
            // ExecuteDataSet yields a table even when the query finds nothing. In that case the
            // caller receives an empty table rather than null.
            var couponsDt = DBUtils.ExecuteDataSet(ctx, couponListSql).Tables[0];
            if (couponsDt == null)
            {
                return null;
            }
            return couponsDt;
        }

        #endregion

        /// <summary>
        /// The guest is resolved from a card number, then CreateCoupon is called count times. The
        /// coupons that were issued are returned. An unknown or inactive card yields an empty list
        /// after an info log entry.
        /// </summary>
        public List<DynamicObject> DistributeCouponToGuest(Context ctx, int batchRuleId, int count, string guestCardNo, int journalId = 0, string publicAppId = "", string publicAppName = "")
        {
            List<DynamicObject> coupons = new List<DynamicObject>();
            //1.根据guestCardNo获取guestId
            string strGuestIdSql = @"/*dialect*/
				select g.FID from T_CRM_GUESTCARD gc
				inner join T_CRM_GUEST g on gc.FGUESTID=g.FID
				where gc.FNUMBER=@FGuestCardNo
				and g.FDOCUMENTSTATUS='C' and g.FFORBIDSTATUS='A'
			";
            // Only guests with document status 'C' and forbid status 'A' match. ExecuteScalar
            // falls back to 0 when no row is found, which the next check treats as not found.
            int guestId = DBUtils.ExecuteScalar<int>(ctx, strGuestIdSql, 0, new SqlParam("@FGuestCardNo", KDDbType.String, guestCardNo));
            if (guestId <= 0)
            {
                Logger.Info("DistributeToGuest", string.Format("会员账户优惠券发放失败-找不到客户信息:guestCardNo-{0},batchRuleId-{1}", guestCardNo, batchRuleId));
                return coupons;
            }
            //2.调用产生券方法
            for (int i = 0; i < count; i++)
            {
                DynamicObject coupon = null;
                try
                {
                    // Every coupon is issued with receipt 0, source type "2" and an empty prize
                    // string. The caller's app name and app ID go into the WeChat public-account
                    // name and app ID arguments, which fall back to the rule's values when empty.
                    coupon = CreateCoupon(ctx, batchRuleId, guestId, journalId, 0, "2", publicAppName, publicAppId, "");
                    if (coupon != null)
                    {
                        coupons.Add(coupon);
                    }
                }
                catch (Exception ex)
                {
                    // A failed issue is logged and the loop continues. Example: count 5 with the
                    // guest limit reached after 2 returns 2 coupons and logs three times, each
                    // saying 2 succeeded and 3 failed, because coupons.Count no longer changes.
                    string exMsg = string.Format("成功赠送{0}张券，{1}张券赠送失败，失败原因：{2}", coupons.Count, count - coupons.Count, ex.Message);
                    Logger.Info("StoreCardSendCoupon", exMsg);
                }

            }
            return coupons;
        }

        /// <summary>
        /// Coupons tied to a card journal are unbound from their guest by setting FGuestID to 0.
        /// Only coupons that are not outdated and still have use status "A" are affected. A
        /// non-positive journal ID returns an empty list without querying.
        /// </summary>
        public List<string> DeDistributeCouponFromGuest(Context ctx, int journalId)
        {
            List<string> coupons = new List<string>();
            if (journalId <= 0)
            {
                return coupons;
            }
            List<int> lstCouponId = new List<int>();
            // The journal ID is an int formatted into the SQL, and all four columns are read to
            // decide eligibility.
            string strSql = string.Format(@"/*dialect*/select FID, FNUMBER, FIsOutDated, FUSESTATUS  from T_CRM_Coupon where FCardJournalId={0};", journalId);
            var objs = DBUtils.ExecuteDynamicObject(ctx, strSql);
            foreach (var obj in objs)
            {
                // FIsOutDated 0 together with FUSESTATUS "A" marks a coupon that may still be
                // taken back. Coupons that are used or expired stay with the guest.
                if (Convert.ToInt16(obj["FIsOutDated"]) == 0 && Convert.ToString(obj["FUSESTATUS"]) == "A")
                {
                    lstCouponId.Add(Convert.ToInt32(obj["FID"]));

                    // The list receives the coupon's use status, which is always "A" here, so its
                    // Count equals the number of coupons unbound.
                    coupons.Add(Convert.ToString(obj["FUSESTATUS"]));
                }
            }
            if (lstCouponId.Count > 0)
            {
                // One UPDATE covers all eligible IDs. Because it runs only when the list is
                // non-empty, the IN clause never ends up empty.
                strSql = string.Format("/*dialect*/ update T_CRM_COUPON set FGuestID=0 where FID in ({0});", string.Join(",", lstCouponId));
                DBUtils.Execute(ctx, strSql);
            }
            return coupons;
        }
        #region 校验是否已存在此优惠券区间的优惠券
        /// <summary>
        /// 存在重叠返回1，否则返回0
        /// </summary>
        public int CheckOverlap(Context ctx, long lStart, long lEnd, long lValueLen, string strPrefix, string strAppendfix, int batchQty)
        {
            // The template finds the lowest and highest numeric parts among existing coupon
            // numbers that match the requested format. The numeric part is read as @FValueLen
            // characters after the prefix. The <fnumberWhere> placeholder is replaced before
            // execution. With no matching rows ISNULL returns 0 for both.
            string strSql = string.Format(@"/*dialect*/
				select ISNULL(MAX(FNo), 0) FMax, ISNULL(MIN(FNo),0) FMin
				from
				(
					select convert(int, SUBSTRING(FNUMBER, @FPrefixLen, @FValueLen)) FNo
					from T_CRM_Coupon 
					where <fnumberWhere>
				) A
				");

            // When both prefix and appendix are given, this default stays in place. It matches
            // every number shaped prefix%appendix, with no length or range filter.
            string fnumberWhere = "FNUMBER like @FNumber";
            string tempFnumberCondition = strPrefix + "%" + strAppendfix;
            string rangeStart = "";
            string rangeEnd = "";

            bool isPrefixEmpty = string.IsNullOrWhiteSpace(strPrefix);
            bool isSufixEmpty = string.IsNullOrWhiteSpace(strAppendfix);

            // With neither prefix nor appendix, numbers must be exactly lValueLen characters and
            // fall in the zero-padded range. Example: length 5 with range 7..20 gives
            // '00007'..'00020'. Equal lengths make the string BETWEEN agree with numeric order.
            if (isPrefixEmpty && isSufixEmpty == true)
            {
                string startNumber = lStart.ToString().PadLeft((int)lValueLen, '0');
                string endNumber = lEnd.ToString().PadLeft((int)lValueLen, '0');
                fnumberWhere = string.Format(" LEN(FNUMBER) = {0} AND FNUMBER BETWEEN @FRangeStart AND @FRangeEnd", lValueLen);
                rangeStart = startNumber;
                rangeEnd = endNumber;
            }
            else if (!isPrefixEmpty && isSufixEmpty == true)
            {
                //由于前缀的长度是是物理设置的如:A00000,B0000000等应组织为[Where FNUMBER LIKE 'A%' AND LEN(FNUMBER) = 5 AND FNUMBER BETWEEN 'A00000' AND 'A99999']
                string startNumber = strPrefix + lStart.ToString().PadLeft((int)lValueLen, '0');
                // Example: prefix 'A', length 5 and range 1..99 give 'A00001'..'A00099', with LEN
                // 6 enforced and LIKE 'A%'.
                string endNumber = strPrefix + lEnd.ToString().PadLeft((int)lValueLen, '0');
                long singleNumberLen = lValueLen + strPrefix.Length;
                fnumberWhere = string.Format("FNUMBER LIKE @FNumber AND LEN(FNUMBER) = {0} AND FNUMBER BETWEEN @FRangeStart AND @FRangeEnd", singleNumberLen);
                rangeStart = startNumber;
                rangeEnd = endNumber;
                tempFnumberCondition = strPrefix + "%";

            }
            else if (isPrefixEmpty && !isSufixEmpty)
            {
                //只有后缀时按后缀通配并限定长度和区间
                string startNumber = lStart.ToString().PadLeft((int)lValueLen, '0') + strAppendfix;
                // Example: appendix 'X', length 5 and range 1..99 give '00001X'..'00099X', with
                // LEN 6 and LIKE '%X'.
                string endNumber = lEnd.ToString().PadLeft((int)lValueLen, '0') + strAppendfix;
                long singleNumberLen = lValueLen + strAppendfix.Length;
                fnumberWhere = string.Format("FNUMBER LIKE @FNumber AND LEN(FNUMBER) = {0} AND FNUMBER BETWEEN @FRangeStart AND @FRangeEnd", singleNumberLen);
                rangeStart = startNumber;
                rangeEnd = endNumber;
                tempFnumberCondition = "%" + strAppendfix;
            }


            // Only the WHERE text is substituted into the SQL. Prefix, appendix and range values
            // travel as parameters.
            strSql = strSql.Replace("<fnumberWhere>", fnumberWhere);

            List<SqlParam> lstParam = new List<SqlParam>();
            // SUBSTRING starts one past the prefix, so prefix 'A' reads from position 2. strPrefix
            // must not be null because its Length is read here, even when the whitespace check
            // treated it as empty.
            lstParam.Add(new SqlParam("@FPrefixLen", KDDbType.Int16, strPrefix.Length + 1));
            lstParam.Add(new SqlParam("@FValueLen", KDDbType.Int16, lValueLen));
            lstParam.Add(new SqlParam("@FNumber", KDDbType.String, tempFnumberCondition));
            lstParam.Add(new SqlParam("@FRangeStart", KDDbType.String, rangeStart));
            lstParam.Add(new SqlParam("@FRangeEnd", KDDbType.String, rangeEnd));

            var objs = DBUtils.ExecuteDynamicObject(ctx, strSql, null, null, CommandType.Text, lstParam.ToArray<SqlParam>());
            if (objs.Count > 0)
            {
                DynamicObject rangeRow = objs[0];
                long fMax = Convert.ToInt64(rangeRow["FMax"]);
                long fMin = Convert.ToInt64(rangeRow["FMin"]);
                // Overlap means the span of existing numbers [FMin, FMax] intersects the requested
                // [lStart, lEnd]. Example: existing 10..50 against request 40..60 gives 50 >= 40
                // and 10 <= 60, so 1. With no matching rows both are 0, and the result is 0 unless
                // lStart is 0 or less.
                if (fMax >= lStart && fMin <= lEnd)
                {
                    return 1;
                }
                return 0;
            }
            return 0;
        }
        #endregion
        /// <summary>
        /// 是否过期
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="CouponNo"></param>
        /// <returns></returns>
        public static bool IsOutDated(Context ctx, string CouponNo)
        {
            // An empty or null number is reported as not outdated, without querying.
            if (string.IsNullOrEmpty(CouponNo))
            {
                return false;
            }
            //判断优惠券是否过期
            string sql = @"/*dialect*/ select FIsOutDated from T_CRM_COUPON where FNUMBER=@FNumber";
            // A number with no matching coupon falls back to 0 and reads as not outdated. Any
            // positive FIsOutDated counts as outdated.
            return DBUtils.ExecuteScalar<int>(ctx, sql, 0, new SqlParam("@FNumber", KDDbType.String, CouponNo)) > 0;
        }
        /// <summary>
        /// 是否过期
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="couponId"></param>
        /// <returns></returns>
        public static bool IsOutDated(Context ctx, int couponId)
        {
            // Non-positive IDs are reported as not outdated, without querying.
            if (couponId <= 0)
            {
                return false;
            }
            //判断优惠券是否过期
            string sql = string.Format(@"/*dialect*/ select FIsOutDated from T_CRM_COUPON where FID={0}", couponId);
            // The ID is an int formatted into the SQL. A missing coupon returns the default 0,
            // which means false.
            return DBUtils.ExecuteScalar<int>(ctx, sql, 0) > 0;
        }
        /// <summary>
        /// 删除券信息 
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="CouponId"></param>
        /// <returns></returns>
        public bool DeleteCoupon(Context ctx, long CouponId)
        {
            return false;
        }

        /// <summary>  
        /// 获取会员拥有指定优惠券数量(根据优惠券生成规则的Id)
        /// </summary>  
        /// <param name="ctx">上下文</param> 
        /// <param name="batchRuleId">优惠券生成规则ID</param>  
        /// <param name="guestId">会员Id</param>  
        /// <returns></returns>  
        public int GetGuestHasCouponCount(Context ctx, int batchRuleId, int guestId)
        {
            // GROUP BY FGuestID yields no row when the guest holds none of the rule's coupons.
            // ExecuteScalar's default of 0 then becomes the count. Example: 3 coupons give one row
            // with 3.
            string countSql = string.Format(@"/*dialect*/select count(0) from T_CRM_COUPON  c
						where c.FGuestID  = {0} and FBATCHRULEID={1} group by FGuestID;", guestId, batchRuleId);
            return DBUtils.ExecuteScalar<int>(ctx, countSql, 0);
        }

        /// <summary>
        /// This static lock is shared by every instance and guards only CreateCouponDt's
        /// consecutive-number path.
        /// </summary>
        private static object lockCoupondt = new object();
    }
}
