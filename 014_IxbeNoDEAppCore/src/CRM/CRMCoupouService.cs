/*
 * Holds three SQL Server query templates for reading coupons. Each joins the coupon table to its
 * type caption, localized name, food definitions and batch rule, and each ends after those joins
 * with no WHERE clause. Every {0} marks where a locale id goes, so one value localizes the type
 * caption, the coupon name and the food name. The templates differ mainly in what they return. The
 * full view adds sharing, validity and food-list columns. The single view leaves the food columns
 * empty. The probability view drops the organization and food group columns.
 */
using System.Text;
using System.Linq;
using Kingdee.BOS.App.Core;
using Kingdee.BOS;
using Kingdee.BOS.Log;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;

using Kingdee.BOS.Contracts;
using Kingdee.BOS.Orm.Metadata.DataEntity;

using IxbeNo.DE.Common;

using IxbeNo.DE.Contracts.CRM;
using IxbeNo.DE.Common.BusinessEntity.CRM;

using IxbeNo.DE.LanviTro;
using IxbeNo.SCM.ServiceHelper;
using Kingdee.BOS.Workflow.Contracts;

namespace IxbeNo.DE.App.Core.CRM
{
    public partial class CRMCoupouService : ICoupouService
    {
        /// <summary>
        /// 网络权限控制编码
        /// </summary>
        private const string NetCtrlCode = "44dde5a4-9555-4063-a294-52b87ee1f0e5";  //云餐饮优惠券扣减/查询接口 编码
        #region 优惠券查看
        /// <summary>
        /// Returns the fullest coupon row. FState packs the three status letters by subtracting 65
        /// ('A') from each: fetch 'B', distribute 'A' and use 'B' give 1 + 2*0 + 4*1 = 5. For type
        /// '4' coupons with FCOUPONFOODID 0, the food id, number and name columns gather distinct
        /// values from the batch rule's exchange foods with FOR XML PATH, and STUFF drops the
        /// leading comma, so ids 12 and 30 become '12,30'. A nonzero FCOUPONFOODID gives that
        /// single food, and other types give ''. The include-food-group columns are always empty
        /// strings, which keeps them present in the row.
        /// </summary>
        private const string COUPONINFOSQL =
@"/*dialect*/ select A.FID,AL.FName as FCouponName,AL.FDESCRIPTION as FDescription,A.FNumber FCouponNo,
A.FCouponType,EL.FCAPTION as FCouponTypeName,A.FDenomination, A.FDiscRate,A.FDiscAmt,--0 FoodID,'' FoodName,
FFetchStatus,FDistributeStatus,FUseStatus
,A.FIsOutDated
,CONVERT(date,A.FPUBLISHDATE,23) as FPublishDate --新加券有效期字段
,CONVERT(DECIMAL(23,10), A.FEndTime) FEndTime
,CONVERT(date,A.FEndTime,23) as  FEndTimeStr 
,A.FEnableType
,A.FDays,A.FDistributeTime
,Ascii(FFETCHSTATUS)-65+2*(ASCII(FDISTRIBUTESTATUS)-65)+4*(ASCII(FUSESTATUS)-65) FState
, isnull(A.FGuestId, 0) FGuestId, A.FCouponKind,A.FMinOrderAmt

,A.FSHARENUM       --已分享次数
,CBC.FUSEBYSHARE     --是否分享后使用
,CBC.FUseByShareNum  --分享几次后使用
,CBC.FLimitCouponNum --每张账单限用张数
,A.FRADIOVALIDTYPEGROUP FRadioValidTypeGroup
,A.FRADIODYNAMICDATEGROUP FRadioDynamicDateGroup
,A.FUNTILSTARTDAYS FUntilStartDays
,A.FEFFECTWEEK FEffectWeek,A.FRADIOFOODGROUP FRadioFoodGroup

--券为食品券,且券表中券ID等于0,可用食品ID集
,(case when A.FCOUPONTYPE='4' and  A.FCOUPONFOODID =0 then (select 
										FcouponFoodId = (
											STUFF((select distinct ','+ CONVERT(varchar,au.FCOUPONFOODID) from T_CRM_CouponExchangeFood au	
													   left join T_CRM_Coupon cc on cc.FBATCHRULEID = au.FID
																where cc.FID=A.FID	for xml path('')),1,1,''))
												)
										
--券为食品券,且券表中券ID不等于0,可用食品ID集
       when A.FCOUPONTYPE='4' and  A.FCOUPONFOODID!=0 then  convert(varchar,A.FCOUPONFOODID)
       else '' 	end ) as FCouponFoodId
--券为食品券,且券表中券ID等于0,可用食品number集
,(case when A.FCOUPONTYPE='4' and  A.FCOUPONFOODID =0 then (select 			
												FcouponFoodNo = (
													STUFF((select distinct ','+ CONVERT(varchar, fk.FNUMBER) 
																from T_CRM_CouponExchangeFood au
																left join T_CRM_Coupon cc on cc.FBATCHRULEID = au.FID
																left join POS_FOODDEF fk on fk.FOODID=au.FCOUPONFOODID	
																where cc.FID=A.FID	for xml path('')),1,1,''))
												)
				

       when A.FCOUPONTYPE='4' and  A.FCOUPONFOODID!=0 then  (select FNUMBER from POS_FOODDEF where FOODID=A.FCOUPONFOODID)
       else ''	end ) as FCouponFoodNo
--券为食品券,且券表中券ID等于0,可用食品name集
,(case when A.FCOUPONTYPE='4' and  A.FCOUPONFOODID =0 then (select
												FCouponFoodName = (STUFF((select  distinct ','+au.FNAME  
												                   from POS_FOODDEF_L au where au.FOODID in
													   (select au.FCOUPONFOODID from T_CRM_CouponExchangeFood au
													    left join T_CRM_Coupon cc on cc.FBATCHRULEID = au.FID
														where cc.FID=A.FID)  for xml path('')), 1,	1,'')))
--券为食品券,且券表中券ID不等于0,可用食品name集
       when A.FCOUPONTYPE='4' and  A.FCOUPONFOODID!=0 then ( select FNAME from POS_FOODDEF_L where FOODID=A.FCOUPONFOODID)
       else '' 	end ) as FCouponFoodName
,A.FCanForward,isnull(A.ForwardFromGuestId, 0) ForwardFromGuestId, A.FPublishDate, A.FApplyEndDate, A.FCouponMedium, A.FPrice
, ISNULL(A.FBatchRuleId,0) FBatchRuleId
, isnull(allOrg.FAllowUseOrgId, '') FAllowUseOrgId
, isnull(allOrg.FAllowUseOrgNo, '') FAllowUseOrgNo
, isnull(allOrg.FAllowUseOrgName, '') FAllowUseOrgName
,isnull(exceptFoodGroup.FExceptFoodGroupId,'') as FExceptFoodGroupId
,isnull(exceptFoodGroup.FExceptFoodGroupNo,'') as FExceptFoodGroupNo
,isnull(exceptFoodGroup.FExceptFoodGroupName,'') as FExceptFoodGroupName

,CBC.FMAXUSEBYDAY
,'' as FIncludeFoodGroupId
,'' as FIncludeFoodGroupNo
,'' as FIncludeFoodGroupName
,'' as FIncludeFoodGroupKind
,'' as FIncludeFoodGroupKindNo
, '' as FIncludeFoodGroupKindName

,CBC.FPhoneShowName
,CBC.FAllowandUse --是否允许与其他券同时使用
from T_CRM_Coupon A inner join T_META_FORMENUMITEM E on A.FCouponType = E.FValue and E.FID='b59e1e1e-f33d-4d55-8bfd-2b8f02fb3b7f'
inner join T_META_FORMENUMITEM_L EL on E.FENUMID = EL.FENUMID and EL.FLOCALEID={0}
left join T_CRM_Coupon_L AL on A.FID=AL.FID and AL.FLocaleID={0}
left join POS_FOODDEF f on f.FOODID=a.FCOUPONFOODID 
left join POS_FOODDEF_L fl on fl.FOODID = f.FOODID and fl.FLOCALEID={0} 
left join T_CRM_CouponBatchCreate CBC on A.FBatchRuleId = CBC.FID
";
        #endregion 优惠券查看

        #region 优惠券查看，单个
        /// <summary>
        /// Returns the same core coupon fields as the full query but leaves the three food columns
        /// as empty strings, so no per-row exchange-food subqueries run. It also omits the sharing,
        /// validity-rule, allowed-organization number and per-day limit columns. FEndTimeStr here
        /// is the raw FEndTime rather than a date with the time of day dropped, as the full query
        /// gives it. The inner join on the enum caption drops any coupon whose type has no caption
        /// for the given locale. A coupon without a localized name or batch rule is still returned,
        /// with null in those columns.
        /// </summary>
        private const string COUPONINFOSingleSQL =
@"/*dialect*/ select A.FID,AL.FName as FCouponName,AL.FDESCRIPTION as FDescription,A.FNumber FCouponNo,
A.FCouponType,EL.FCAPTION as FCouponTypeName,A.FDenomination, A.FDiscRate,A.FDiscAmt,--0 FoodID,'' FoodName,
FFetchStatus,FDistributeStatus,FUseStatus,A.FIsOutDated
,CONVERT(DECIMAL(23,10), A.FEndTime) FEndTime,A.FEndTime FEndTimeStr,A.FEnableType,A.FDays,A.FDistributeTime
,Ascii(FFETCHSTATUS)-65+2*(ASCII(FDISTRIBUTESTATUS)-65)+4*(ASCII(FUSESTATUS)-65) FState
, isnull(A.FGuestId, 0) FGuestId, A.FCouponKind,A.FMinOrderAmt
, ''  as FCouponFoodId
, ''  as FCouponFoodNo
, ''  as FCouponFoodName
,A.FCanForward,isnull(A.ForwardFromGuestId, 0) ForwardFromGuestId, A.FPublishDate, A.FApplyEndDate, A.FCouponMedium, A.FPrice
, ISNULL(A.FBatchRuleId,0) FBatchRuleId
, isnull(allOrg.FAllowUseOrgId, '') FAllowUseOrgId
, isnull(allOrg.FAllowUseOrgName, '') FAllowUseOrgName
,isnull(exceptFoodGroup.FExceptFoodGroupId,'') as FExceptFoodGroupId
,isnull(exceptFoodGroup.FExceptFoodGroupNo,'') as FExceptFoodGroupNo
,isnull(exceptFoodGroup.FExceptFoodGroupName,'') as FExceptFoodGroupName
,CBC.FPhoneShowName
from T_CRM_Coupon A inner join T_META_FORMENUMITEM E on A.FCouponType = E.FValue and E.FID='b59e1e1e-f33d-4d55-8bfd-2b8f02fb3b7f'
inner join T_META_FORMENUMITEM_L EL on E.FENUMID = EL.FENUMID and EL.FLOCALEID={0}
left join T_CRM_Coupon_L AL on A.FID=AL.FID and AL.FLocaleID={0}
left join POS_FOODDEF f on f.FOODID=a.FCOUPONFOODID 
left join POS_FOODDEF_L fl on fl.FOODID = f.FOODID and fl.FLOCALEID={0} 
left join T_CRM_CouponBatchCreate CBC on A.FBatchRuleId = CBC.FID
";
        #endregion 优惠券查看，单个

        #region 概率优惠券查看
        /// <summary>
        /// Repeats the full query's FState packing, sharing columns, validity-rule columns and type
        /// '4' food lists, built the same way. It returns no allowed-organization,
        /// excluded-food-group, include-food-group or per-day limit columns, and it keeps
        /// FEndTimeStr as the raw end time. FPhoneShowName and FAllowandUse come from the
        /// left-joined batch rule table, so they are null for a coupon whose FBatchRuleId matches
        /// no batch rule, while the coupon row itself still appears. As in the other templates, the
        /// coupon type must have a caption in the given locale, or the row is left out.
        /// </summary>
        private const string COUPONINFOPROBABLYSQL =
@"/*dialect*/ select A.FID,AL.FName as FCouponName,AL.FDESCRIPTION as FDescription,A.FNumber FCouponNo,
A.FCouponType,EL.FCAPTION as FCouponTypeName,A.FDenomination, A.FDiscRate,A.FDiscAmt,--0 FoodID,'' FoodName,
FFetchStatus,FDistributeStatus,FUseStatus,A.FIsOutDated
,CONVERT(date,A.FPUBLISHDATE,23) as FPublishDate --新加券有效期字段
,CONVERT(DECIMAL(23,10), A.FEndTime) FEndTime
,A.FEndTime FEndTimeStr
,A.FEnableType,A.FDays
,A.FDistributeTime
,Ascii(FFETCHSTATUS)-65+2*(ASCII(FDISTRIBUTESTATUS)-65)+4*(ASCII(FUSESTATUS)-65) FState
, isnull(A.FGuestId, 0) FGuestId, A.FCouponKind,A.FMinOrderAmt
,A.FSHARENUM       --已分享次数
,CBC.FUSEBYSHARE     --是否分享后使用
,CBC.FUseByShareNum  --分享几次后使用
,CBC.FLimitCouponNum --每张账单限用张数

,A.FRADIOVALIDTYPEGROUP FRadioValidTypeGroup
,A.FRADIODYNAMICDATEGROUP FRadioDynamicDateGroup
,A.FUNTILSTARTDAYS FUntilStartDays
,A.FEFFECTWEEK FEffectWeek,A.FRADIOFOODGROUP FRadioFoodGroup

--券为食品券,且券表中券ID等于0,可用食品ID集
,(case when A.FCOUPONTYPE='4' and  A.FCOUPONFOODID =0 then (select 
										FcouponFoodId = (
											STUFF((select distinct ','+ CONVERT(varchar,au.FCOUPONFOODID) from T_CRM_CouponExchangeFood au	
													           left join T_CRM_Coupon cc on cc.FBATCHRULEID = au.FID									
																where cc.FID=A.FID	for xml path('')),1,1,''))
												)
										
--券为食品券,且券表中券ID不等于0,可用食品ID集
       when A.FCOUPONTYPE='4' and  A.FCOUPONFOODID!=0 then  convert(varchar,A.FCOUPONFOODID)
       else '' 	end ) as FCouponFoodId
--券为食品券,且券表中券ID等于0,可用食品number集
,(case when A.FCOUPONTYPE='4' and  A.FCOUPONFOODID =0 then (select 			
												FcouponFoodNo = (
													STUFF((select distinct ','+ CONVERT(varchar, fk.FNUMBER) 
																from T_CRM_CouponExchangeFood au
																left join T_CRM_Coupon cc on cc.FBATCHRULEID = au.FID
																left join POS_FOODDEF fk on fk.FOODID=au.FCOUPONFOODID									
																where cc.FID=A.FID	for xml path('')),1,1,''))
												)
				

       when A.FCOUPONTYPE='4' and  A.FCOUPONFOODID!=0 then  (select FNUMBER from POS_FOODDEF where FOODID=A.FCOUPONFOODID)
       else ''	end ) as FCouponFoodNo
--券为食品券,且券表中券ID等于0,可用食品name集
,(case when A.FCOUPONTYPE='4' and  A.FCOUPONFOODID =0 then (select
												FCouponFoodName = (STUFF((select  distinct ','+au.FNAME  
												                   from POS_FOODDEF_L au where au.FOODID in
													   (select au.FCOUPONFOODID from T_CRM_CouponExchangeFood au
													    left join T_CRM_Coupon cc on cc.FBATCHRULEID = au.FID
														where cc.FID=A.FID)  for xml path('')), 1,	1,'')))
--券为食品券,且券表中券ID不等于0,可用食品name集
       when A.FCOUPONTYPE='4' and  A.FCOUPONFOODID!=0 then ( select FNAME from POS_FOODDEF_L where FOODID=A.FCOUPONFOODID)
       else '' 	end ) as FCouponFoodName
,A.FCanForward,isnull(A.ForwardFromGuestId, 0) ForwardFromGuestId, A.FPublishDate, A.FApplyEndDate, A.FCouponMedium, A.FPrice
, ISNULL(A.FBatchRuleId,0) FBatchRuleId,
CBC.FPhoneShowName FPhoneShowName
,CBC.FAllowandUse FAllowandUse --是否允许与其他券同时使用
from T_CRM_Coupon A inner join T_META_FORMENUMITEM E on A.FCouponType = E.FValue and E.FID='b59e1e1e-f33d-4d55-8bfd-2b8f02fb3b7f'
inner join T_META_FORMENUMITEM_L EL on E.FENUMID = EL.FENUMID and EL.FLOCALEID={0}
left join T_CRM_Coupon_L AL on A.FID=AL.FID and AL.FLocaleID={0}
left join POS_FOODDEF f on f.FOODID=a.FCOUPONFOODID 
left join POS_FOODDEF_L fl on fl.FOODID = f.FOODID and fl.FLOCALEID={0} 
left join T_CRM_CouponBatchCreate CBC on A.FBatchRuleId = CBC.FID
";
        #endregion 概率优惠券查看
    }
}
