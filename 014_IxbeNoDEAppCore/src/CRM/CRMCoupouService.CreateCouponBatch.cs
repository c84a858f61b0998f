/*
 * Issues one coupon to each guest in a list, all under one batch rule read from
 * T_CRM_CouponBatchCreate. CreateCouponBatch reads the rule id and guest ids from the posted JSON.
 * A single guest goes to CouponServiceHelper.CreateCoupon. For two or more guests the method
 * checks the rule row itself and then runs one dialect SQL script, which writes a T_CRM_Coupon row
 * and a T_CRM_Coupon_L name row per guest, numbers them from the current maximum ids and adds the
 * count to the rule's FDISTRIBUTEDQTY. The script runs while holding lockobj, and a successful
 * batch ends with CommonService.ClearCouponIdQen.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.CRM;
using IxbeNo.DE.CRM.ServiceHelper;
using IxbeNo.DE.LanviTro;
using IxbeNo.DE.ExchangeData.Model;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;

namespace IxbeNo.DE.App.Core.CRM
{
    /// <summary>
    /// CRM优惠券服务
    /// </summary>
    public partial class CRMCoupouService : ICoupouService
    {

        /// <summary>
        /// 发放客户券
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        private ResponseInfo CreateCouponBatch(Context ctx, ContactInfo contactInfo)
        {
            // Starts as a failure with an empty return value; only a non-null single-guest helper
            // result or a positive execute count sets Result to true.
            ResponseInfo result = new ResponseInfo() { Result = false, ReturnValue = string.Empty };

            int createRuleId = 0;
            List<string> guestIds = new List<string>();
            // PostData is expected to carry FBatchRuleId and an FGuestIds array of objects with an
            // Id field; a missing or empty FGuestIds leaves guestIds empty.
            ContactExtension.HandleToken(contactInfo.PostData, (filter) =>
            {
                createRuleId = filter.GetValue<int>("FBatchRuleId");
                if (filter["FGuestIds"] != null && filter["FGuestIds"].Count() > 0)
                    ContactExtension.HandleToken(filter["FGuestIds"], guest => guestIds.Add(guest.GetValue<string>("Id")));
            });
            // A missing rule id or an empty guest list returns null rather than a ResponseInfo, so
            // callers must handle null apart from a false Result.
            if (createRuleId <= 0 || guestIds.Count <= 0)
            {
                return null;
            }

            // A single guest goes through CouponServiceHelper.CreateCoupon, so none of the rule
            // checks below are made here on that path; a non-numeric or non-positive id returns
            // Result false without calling the helper.
            if (guestIds.Count == 1)
            {
                int id = 0;
                if (int.TryParse(guestIds[0], out id) && id > 0)
                {
                    // Result becomes true only when the helper returns an object.
                    DynamicObject obj = IxbeNo.DE.CRM.ServiceHelper.CouponServiceHelper.CreateCoupon(ctx, createRuleId, id, 0, "", "", "", "");
                    if (obj != null) result.Result = true;
                }
                return result;
            }
            //获取券规则信息
            string strQuery = string.Format("/*dialect*/ select * from T_CRM_CouponBatchCreate where FID={0}", createRuleId);
            // Reads the whole rule row by FID; createRuleId is an int, so the formatted SQL holds
            // only digits there.
            DynamicObjectCollection ruleObjs = DBUtils.ExecuteDynamicObject(ctx, strQuery);
            if (ruleObjs.Count <= 0)
            {
                throw new Exception(string.Format("无对应的券信息：{0}。", createRuleId));
            }
            // Only the first row is used. The rule must be audited (FDOCUMENTSTATUS "C") and not
            // forbidden (FFORBIDSTATUS "B"); otherwise the batch throws.
            DynamicObject ruleobj = ruleObjs[0];
            //需判断:券有效期永久不需要判断  如果有效类型为天数,判断当前时间是否大于到期时间 
            if (ruleobj["FDOCUMENTSTATUS"].ToString() != "C" || ruleobj["FFORBIDSTATUS"].ToString() == "B")
            {
                throw new Exception(string.Format("当前券规则未审核或已被禁用：{0}。", createRuleId));
            }

            // Only coupon medium "2" is accepted for batch issuance; any other value throws.
            if ("2" != ruleobj["FCOUPONMEDIUM"].ToString())
            {
                throw new Exception(string.Format("当前券不是电子券类型：{0}。", createRuleId));
            }
            // For enable type "1", FENDTIME is compared by date only, so issuing on the end day
            // itself passes and the next day throws. The exception is validity type "2" with
            // dynamic date type "1", whose dates the SQL below recomputes from today.
            if ("1" == ruleobj["FENABLETYPE"].ToString())
            {
                if (DateTime.Now.Date > DateTime.Parse(ruleobj["FENDTIME"].ToString()).Date)
                {
                    //券的有效期类型为"自领取起"并"不分天数"，可以发放过期的券
                    if (Convert.ToString(ruleobj["FRADIOVALIDTYPEGROUP"]) == "2"
                        && Convert.ToString(ruleobj["FRADIODYNAMICDATEGROUP"]) == "1")
                    {

                    }
                    else
                        throw new Exception(string.Format("当前券类型已过期：{0}。", createRuleId));
                }
            }
            // Coupon kind "1" also needs today's midnight to be no later than FAPPLYENDDATE, so
            // issuing on the last apply day itself is still accepted.
            if ("2" == ruleobj["FCOUPONMEDIUM"].ToString() && "1" == ruleobj["FCOUPONKIND"].ToString())
            {
                //判断如果是电子普通券,判断领取截止日
                if (DateTime.Now.Date > DateTime.Parse(ruleobj["FAPPLYENDDATE"].ToString()))
                {
                    throw new Exception(string.Format("当前电子普通券已过最迟领取日期：{0}。", createRuleId));
                }

            }

            // Holds one of two SQL templates. Both take the rule id as {0} and the comma-separated
            // guest ids as {1} through string.Format, so any literal brace added to them must be
            // doubled.
            string strSql = ""; //store的sql放下面, 便于维护

            #region-闲鱼票务

            // Rule group "2" builds coupon numbers from the new row id plus random digits. Any
            // other value, including null, uses the prefix, sequence and appendix scheme in the
            // else branch.
            if (ruleobj["FRADIOGROUP"] != null && ruleobj["FRADIOGROUP"].ToString() == "2")
            {

                int valueLen = Convert.ToInt32(ruleobj["FRechargeTicketLength"]);
                // The SQL uses this length minus 8 as the random part and takes it with RIGHT from
                // a 12-digit number, so the 15 to 20 range keeps that part between 7 and 12
                // digits.
                if (valueLen < 15 || valueLen > 20)
                {
                    throw new Exception("券长度在15到20之间,当前设置长度为" + valueLen);
                }


                // Example: FRechargeTicketLength 15 gives @RandomLength 7. With MAX(FID) 100,
                // @MaxId is 102, and the first guest gets FID 103 and number "00000103" followed
                // by the last 7 digits of 100000000000 plus ABS(CHECKSUM(NEWID())), 15 characters
                // in all. An empty table gives a first id of 2. The publish date is today without
                // the time. Validity type "2" with dynamic type "1" moves it FUNTILSTARTDAYS ahead
                // and puts FENDTIME FDAYS after that; for example, 1 and 30 start tomorrow and end
                // 31 days from today.
                strSql =
        @"/*dialect*/
declare @FBATCHRULEID int;
SET @FBATCHRULEID = {0};
declare @FPrefix nvarchar(40);
declare @FValueLen int;
declare @FAppendix nvarchar(4000);
declare @FStart int;
declare @RandomLength int;--随机数长度

--旧规则有效类型
declare @FEnableType varchar(10);
declare @FRADIOVALIDTYPEGROUP varchar(10);
declare @FRADIODYNAMICDATEGROUP varchar(10);
declare @FPUBLISHDATE DateTime;
declare @FENDTIME DateTime;
declare @FUNTILSTARTDAYS int;
declare @FDAYS int;

select
@FPrefix = FPREFIX,
@FValueLen= FVALUELEN ,
@FAppendix = FAPPENDIX  ,
@FStart =FSTART,
@RandomLength=Convert(int,FRECHARGETICKETLENGTH)-8,
@FEnableType=FEnableType, 
@FRADIOVALIDTYPEGROUP=FRADIOVALIDTYPEGROUP,    
@FRADIODYNAMICDATEGROUP=FRADIODYNAMICDATEGROUP,
@FPUBLISHDATE=FPUBLISHDATE,
@FENDTIME=FENDTIME,
@FUNTILSTARTDAYS=FUNTILSTARTDAYS,
@FDAYS=FDAYS
from T_CRM_CouponBatchCreate where FID = @FBATCHRULEID;
	
declare @MaxPKId int;
select @MaxPKId=ISNULL(MAX(FPKID)+2, 1) from T_CRM_Coupon_L;
declare @MaxId int;
select @MaxId=ISNULL(MAX(FID)+2, 1) from T_CRM_Coupon;


if(@FRADIOVALIDTYPEGROUP!='1' and @FRADIOVALIDTYPEGROUP!='2')
begin
	if(@FEnableType='2')
	begin	
        set @FPUBLISHDATE=CONVERT(date,getdate(),23);
		set @FENDTIME=dateadd(day,@FDAYS,@FPUBLISHDATE);
	end
end

if(@FRADIOVALIDTYPEGROUP='2' and @FRADIODYNAMICDATEGROUP='1')
begin
   set @FPUBLISHDATE=CONVERT(date,getdate(),23);
   set @FPUBLISHDATE=dateadd(day,@FUNTILSTARTDAYS,@FPUBLISHDATE);
   set @FENDTIME=dateadd(day,@FDAYS,@FPUBLISHDATE);	
end

select tcg.* ,
trc.FPrefix,
trc.FValueLen,
trc.FAppendix,
trc.FStart,
trc.FCREATEORGID,
trc.FCOUPONMEDIUM,
trc.FCOUPONKIND,
trc.FCOUPONTYPE,
@FPUBLISHDATE FPUBLISHDATE,
trc.FPULISHBATCH,
trc.FDENOMINATION,
trc.FDISCAMT,
trc.FDISCRATE,
ISNULL(trc.FCOUPONFOODID,0) FCOUPONFOODID,
trc.FMINORDERAMT,
trc.FEnableType,
@FENDTIME FENDTIME,
ISNULL(trc.FDAYS,0) FDAYS,
trc.FAPPLYENDDATE,
trc.FMAXFOREACH,
trc.FCANREUSE,
trc.FCANFORWARD,	
trc.FCREATORID,
trc.FGENERATEBATCH,
trc.FNAME,
trc.FDescription,
trc.FPRICE,

trc.FRADIOVALIDTYPEGROUP,       --券有效期类型
trc.FRADIODYNAMICDATEGROUP,     --券动态有效期类型
trc.FUNTILSTARTDAYS,            --领取后*天生效
trc.FEFFECTWEEK,                --领取后每周生效日期,
trc.FRADIOFOODGROUP             --食品筛选类别

into #tempCoupons from
	(
		select 
		FID  FGuestID,
		@MaxId + ROW_NUMBER() OVER(ORDER BY Fid ) AS  MaxId,
		@MaxPKId + ROW_NUMBER() OVER(ORDER BY Fid ) as MaxPKId,
		RIGHT('00000000'+CONVERT(varchar(10),@MaxId + ROW_NUMBER() OVER(ORDER BY Fid )),8)+RIGHT(100000000000 + CONVERT(bigint, ABS(CHECKSUM(NEWID()))),@RandomLength ) as COUPONNUMBER,
		@FBATCHRULEID BATCHRULEID from T_CRM_GUEST tcga 
        where tcga.FID  in ({1})
	)as tcg
	inner join
	(select * from T_CRM_CouponBatchCreate where FID = @FBATCHRULEID) trc on tcg.BATCHRULEID = trc. FID

	declare  @FCardJournalId int
declare  @FREceiptId int ;
declare  @FWECHATPUBLICNAME varchar(100);
declare  @FWECHATPUBLICAPPID varchar(100);
declare  @FOPSOURCETYPE	varchar(100);
set @FCardJournalId = 0 ;
set @FREceiptId = 0 ;
set @FWECHATPUBLICNAME = '' ;
set @FWECHATPUBLICAPPID = '' ;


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
, FMINORDERAMT 		    --订单最小金额
, FEnableType 			--有效类型
, FENDTIME 				--有效期至
, FDAYS 				--有效天数
, FAPPLYENDDATE 		--领取截止日
, FMAXFOREACH 			--每人限领
, FCANREUSE 			--是否可重复使用
, FCANFORWARD 		    --是否可转赠微信好友
, FCREATORID 			--创建人
, FCREATEDATE 			--创建日期
, FDOCUMENTSTATUS       --单据状态
, FFETCHSTATUS			--领用状态
, FFETCHORGID			--领用组织
, FFETCHERID			--领用人
, FFETCHTIME			--领用时间
, FDISTRIBUTESTATUS	    --发放状态
, FDISTRIBUTEORGID	    --发放组织
, FDISTRIBUTERID		--发放人
, FDISTRIBUTETIME		--发放时间
, FGuestID 				--绑定客户ID
, FCardJournalId		--卡消费流水Id
, FGENERATEBATCH 	    --生成批次
, FBATCHRULEID
, ForwardFromGuestId	
, FPRICE
, FREceiptId
, FWECHATPUBLICNAME	
, FWECHATPUBLICAPPID
, FOPSOURCETYPE

,FRADIOVALIDTYPEGROUP      --券有效期类型
,FRADIODYNAMICDATEGROUP    --券动态有效期类型
,FUNTILSTARTDAYS           --领取后*天生效
,FEFFECTWEEK               --领取后每周生效日期,
,FRADIOFOODGROUP           --食品筛选类别

)
select 
MaxId
,FCREATEORGID 			
,COUPONNUMBER					
,FCOUPONMEDIUM 		
,FCOUPONKIND 			
,FCOUPONTYPE 			
,FPUBLISHDATE 			
,FPULISHBATCH 			
,FDENOMINATION 		
,FDISCAMT 						
,FDISCRATE 						
,FCOUPONFOODID 		
,FMINORDERAMT 		
,FEnableType 					
,FENDTIME 						
,FDAYS 							
,FAPPLYENDDATE 		
,FMAXFOREACH 				
,FCANREUSE 					
,FCANFORWARD 		
,FCREATORID 				
,getdate() 				
,'C' 
, 'B'				
, FCREATEORGID 				
, FCREATORID					
, getdate()					
, 'B'
, FCREATEORGID 		
, FCREATORID				
, getdate()			
,FGuestID
,@FCardJournalId
,FGENERATEBATCH 
,BATCHRULEID
,0
,FPRICE
,@FREceiptId
,@FWECHATPUBLICNAME
,@FWECHATPUBLICAPPID
,@FOPSOURCETYPE 

,FRADIOVALIDTYPEGROUP      --券有效期类型
,FRADIODYNAMICDATEGROUP    --券动态有效期类型
,FUNTILSTARTDAYS           --领取后*天生效
,FEFFECTWEEK               --领取后每周生效日期,
,FRADIOFOODGROUP            --食品筛选类别

from #tempCoupons;

--券多语言
insert into T_CRM_Coupon_L ( FPKID,FID,FLOCALEID,FNAME,FDESCRIPTION)
select MaxPKId, MaxId, 2052, FNAME, FDescription from #tempCoupons;

declare @DISTRIBUTECount int;
select @DISTRIBUTECount = COUNT(1) from #tempCoupons;
--更新券规则已发放数量
update T_CRM_CouponBatchCreate set FDISTRIBUTEDQTY = ISNULL(FDISTRIBUTEDQTY,0) + @DISTRIBUTECount where FID = @FBATCHRULEID;

drop table #tempCoupons;

";
            }
            #endregion

            else
            {
                // Same flow as the other script, but the number is the prefix, then the highest
                // numeric part already issued under this rule plus ROW_NUMBER, zero-padded to
                // FValueLen, then the appendix. For example, prefix "A", FValueLen 6 and an
                // existing "A000041" give the next guests "A000042" and "A000043"; with no earlier
                // coupons for the rule the sequence starts at 1. The publish date here keeps the
                // time of day. In both scripts a null validity type keeps the stored FPUBLISHDATE
                // and FENDTIME, since the != tests are not true on null.
                strSql =
        @"/*dialect*/
declare @FBATCHRULEID int;
SET @FBATCHRULEID = {0};
declare @FPrefix nvarchar(40);
declare @FValueLen int;
declare @FAppendix nvarchar(4000);
declare @FStart int;

--旧规则有效类型
declare @FEnableType varchar(10);
declare @FRADIOVALIDTYPEGROUP varchar(10);
declare @FRADIODYNAMICDATEGROUP varchar(10);
declare @FPUBLISHDATE DateTime;
declare @FENDTIME DateTime;
declare @FUNTILSTARTDAYS int;
declare @FDAYS int;

select
@FPrefix = FPREFIX,
@FValueLen= FVALUELEN ,
@FAppendix = FAPPENDIX  ,
@FStart =FSTART,
@FEnableType=FEnableType,
@FRADIOVALIDTYPEGROUP=FRADIOVALIDTYPEGROUP,    
@FRADIODYNAMICDATEGROUP=FRADIODYNAMICDATEGROUP,
@FPUBLISHDATE=FPUBLISHDATE,
@FENDTIME=FENDTIME,
@FUNTILSTARTDAYS=FUNTILSTARTDAYS,
@FDAYS=FDAYS
from T_CRM_CouponBatchCreate where FID = @FBATCHRULEID

declare @COUPONNUMBER int;
if ISNULL((select max(cast(SUBSTRING(FNUMBER, LEN(@FPrefix)+1, @FValueLen) as int))+1 from T_CRM_Coupon where FBATCHRULEID=@FBATCHRULEID), 0) > 0
	select @COUPONNUMBER =  max(cast(SUBSTRING(FNUMBER, LEN(@FPrefix)+1, @FValueLen) as int))
	from T_CRM_Coupon where FBATCHRULEID=@FBATCHRULEID;
else 
	select @COUPONNUMBER = 0;
	
declare @MaxPKId int;
select @MaxPKId=ISNULL(MAX(FPKID)+2, 1) from T_CRM_Coupon_L;
declare @MaxId int;
select @MaxId=ISNULL(MAX(FID)+2, 1) from T_CRM_Coupon;


if(@FRADIOVALIDTYPEGROUP!='1' and @FRADIOVALIDTYPEGROUP!='2')
begin
	if(@FEnableType='2')
	begin	
        set @FPUBLISHDATE=getdate();
		set @FENDTIME=dateadd(day,@FDAYS,@FPUBLISHDATE);
	end
end

if(@FRADIOVALIDTYPEGROUP='2' and @FRADIODYNAMICDATEGROUP='1')
begin
   set @FPUBLISHDATE=GETDATE();
   set @FPUBLISHDATE=dateadd(day,@FUNTILSTARTDAYS,@FPUBLISHDATE);
   set @FENDTIME=dateadd(day,@FDAYS,@FPUBLISHDATE);	
end

select tcg.* ,
trc.FPrefix,
trc.FValueLen,
trc.FAppendix,
trc.FStart,
trc.FCREATEORGID,
trc.FCOUPONMEDIUM,
trc.FCOUPONKIND,
trc.FCOUPONTYPE,
@FPUBLISHDATE FPUBLISHDATE,
trc.FPULISHBATCH,
trc.FDENOMINATION,
trc.FDISCAMT,
trc.FDISCRATE,
ISNULL(trc.FCOUPONFOODID,0) FCOUPONFOODID,
trc.FMINORDERAMT,
trc.FEnableType,
@FENDTIME FENDTIME,
ISNULL(trc.FDAYS,0) FDAYS,
trc.FAPPLYENDDATE,
trc.FMAXFOREACH,
trc.FCANREUSE,
trc.FCANFORWARD,	
trc.FCREATORID,
trc.FGENERATEBATCH,
trc.FNAME,
trc.FDescription,
trc.FPRICE,

trc.FRADIOVALIDTYPEGROUP,       --券有效期类型
trc.FRADIODYNAMICDATEGROUP,     --券动态有效期类型
trc.FUNTILSTARTDAYS,           --领取后*天生效
trc.FEFFECTWEEK,              --领取后每周生效日期,
trc.FRADIOFOODGROUP           --食品筛选类别

into #tempCoupons from
	(
		select 
		FID  FGuestID,
		@MaxId + ROW_NUMBER() OVER(ORDER BY Fid ) AS  MaxId,
		@MaxPKId + ROW_NUMBER() OVER(ORDER BY Fid ) as MaxPKId,
		ISNULL(@FPrefix,'')+ REPLACE(str(@COUPONNUMBER+ROW_NUMBER() OVER(ORDER BY Fid ), @FValueLen),space(1), 0) + ISNULL(@FAppendix,'') as COUPONNUMBER,
		@FBATCHRULEID BATCHRULEID from T_CRM_GUEST tcga 
        where tcga.FID  in ({1})
	)as tcg
	inner join
	(select * from T_CRM_CouponBatchCreate where FID = @FBATCHRULEID) trc on tcg.BATCHRULEID = trc. FID

	declare  @FCardJournalId int
declare  @FREceiptId int ;
declare  @FWECHATPUBLICNAME varchar(100);
declare  @FWECHATPUBLICAPPID varchar(100);
declare  @FOPSOURCETYPE	varchar(100);
set @FCardJournalId = 0 ;
set @FREceiptId = 0 ;
set @FWECHATPUBLICNAME = '' ;
set @FWECHATPUBLICAPPID = '' ;
set @FWECHATPUBLICAPPID = '';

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
, FMINORDERAMT 		    --订单最小金额
, FEnableType 			--有效类型
, FENDTIME 				--有效期至
, FDAYS 				--有效天数
, FAPPLYENDDATE 		--领取截止日
, FMAXFOREACH 			--每人限领
, FCANREUSE 			--是否可重复使用
, FCANFORWARD 		    --是否可转赠微信好友
, FCREATORID 			--创建人
, FCREATEDATE 			--创建日期
, FDOCUMENTSTATUS       --单据状态
, FFETCHSTATUS			--领用状态
, FFETCHORGID			--领用组织
, FFETCHERID			--领用人
, FFETCHTIME			--领用时间
, FDISTRIBUTESTATUS	    --发放状态
, FDISTRIBUTEORGID	    --发放组织
, FDISTRIBUTERID		--发放人
, FDISTRIBUTETIME		--发放时间
, FGuestID 				--绑定客户ID
, FCardJournalId		--卡消费流水Id
, FGENERATEBATCH 	    --生成批次
, FBATCHRULEID
, ForwardFromGuestId	
, FPRICE
, FREceiptId
, FWECHATPUBLICNAME	
, FWECHATPUBLICAPPID
, FOPSOURCETYPE

,FRADIOVALIDTYPEGROUP      --券有效期类型
,FRADIODYNAMICDATEGROUP    --券动态有效期类型
,FUNTILSTARTDAYS           --领取后*天生效
,FEFFECTWEEK               --领取后每周生效日期,
,FRADIOFOODGROUP            --食品筛选类别

)
select 
MaxId
,FCREATEORGID 			
,COUPONNUMBER					
,FCOUPONMEDIUM 		
,FCOUPONKIND 			
,FCOUPONTYPE 			
,FPUBLISHDATE 			
,FPULISHBATCH 			
,FDENOMINATION 		
,FDISCAMT 						
,FDISCRATE 						
,FCOUPONFOODID 		
,FMINORDERAMT 		
,FEnableType 					
,FENDTIME 						
,FDAYS 							
,FAPPLYENDDATE 		
,FMAXFOREACH 				
,FCANREUSE 					
,FCANFORWARD 		
,FCREATORID 				
,getdate() 				
,'C' 
, 'B'				
, FCREATEORGID 				
, FCREATORID					
, getdate()					
, 'B'
, FCREATEORGID 		
, FCREATORID				
, getdate()			
,FGuestID
,@FCardJournalId
,FGENERATEBATCH 
,BATCHRULEID
,0
,FPRICE
,@FREceiptId
,@FWECHATPUBLICNAME
,@FWECHATPUBLICAPPID
,@FOPSOURCETYPE

,FRADIOVALIDTYPEGROUP     --券有效期类型
,FRADIODYNAMICDATEGROUP    --券动态有效期类型
,FUNTILSTARTDAYS           --领取后*天生效
,FEFFECTWEEK             --领取后每周生效日期,
,FRADIOFOODGROUP            --食品筛选类别

from #tempCoupons;

--券多语言
insert into T_CRM_Coupon_L ( FPKID,FID,FLOCALEID,FNAME,FDESCRIPTION)
select MaxPKId, MaxId, 2052, FNAME, FDescription from #tempCoupons;

declare @DISTRIBUTECount int;
select @DISTRIBUTECount = COUNT(1) from #tempCoupons;
--更新券规则已发放数量
update T_CRM_CouponBatchCreate set FDISTRIBUTEDQTY = ISNULL(FDISTRIBUTEDQTY,0) + @DISTRIBUTECount where FID = @FBATCHRULEID;

drop table #tempCoupons;

";
            }




            // createCount receives the value that DBUtils.Execute returns for the whole script.
            int createCount = 0;
            bool lockTaken = false;
            try
            {
                // Both scripts take new FID and FPKID values from MAX over the coupon tables and
                // then insert, so that read and the inserts run while holding lockobj; two runs
                // interleaving there would compute the same ids. lockTaken lets the finally block
                // release only a lock that was actually acquired.
                Monitor.Enter(lockobj, ref lockTaken);
                // Guest ids are parsed to int again so only numbers enter the IN list; a
                // non-numeric id becomes 0. Only ids found in T_CRM_GUEST get a coupon, and IN
                // matches each guest once even if it is listed twice.
                createCount = DBUtils.Execute(ctx, string.Format(strSql, createRuleId, string.Join(",", guestIds.Select(guestId => { int parsedId; return int.TryParse(guestId, out parsedId) ? parsedId : 0; }))));
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(lockobj);
                }
            }


            // A non-positive count is logged at info level under "Coupon/createbatch" and returned
            // as Result false. Exceptions from the script are not caught here and reach the caller
            // after the finally block releases the lock.
            if (createCount <= 0)
            {
                result.Result = false;
                Logger.Info("Coupon/createbatch",
                    string.Format("Batch distribute coupon failed: createRuleId:{0}", createRuleId));
                return result;
            }
            result.Result = true;
            // Called only after a successful multi-guest batch; the single-guest path returns
            // before reaching it.
            IxbeNo.DE.CRM.App.Core.CommonService.ClearCouponIdQen(ctx);
            result.ReturnValue = "";
            return result;
        }


    }
}
