using System.Data;
using System.Globalization;
using System.Security.Cryptography;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.CRM;
using IxbeNo.DE.ExchangeData;
using DbType = System.Data.DbType;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Log;
using IxbeNo.DE.CRM.ServiceHelper;
using IxbeNo.Core;
using IxbeNo.DE.SCM.ServiceHelper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IxbeNo.DE.App.Core.CRM
{
    public partial class MembershipService : IMembershipService
    {
        /// <summary>
        /// 查询会员信息的SQL语句
        /// </summary>
        private string WXSelectSQL = @"/*dialect*/ SELECT 
											t.fguestid as FGuestId,			--客户id
											g.fnumber as FGuestNo,			--客户编码
											gl.fname as FGuestName,			--客户名称
											case LEN(FMOBILE) when 20 then dbo.cloudde(SUBSTRING(FMOBILE, 10, 11)) else FMOBILE end FMobile, --客户手机号码
											g.FLevelId,				--客户级别
											ad.FDATAVALUE as FLevelName, --客户级别名称
											case g.FGENDERID when 'eb28b65afd62405299f061c9173a81de' then '0' when 'b589b771e6004d2282fddb03accc7b43' then '1'
												   else '0' end FGenderId,  -- 0-男，1-女
											t.fid as FGuestCardId			--会员卡id
											,rtrim(t.FNumber) as FGuestCardNo		--会员卡编码
											--, tl.FName as FGuestCardName	--会员卡名称
											, tl.FName as FSerialNo			-- 卡身编号
											, t.FMasterId					--同会员卡ID(预留)
											, t.FCreateOrgId				--创建组织
											, t.FCardTypeId					--卡类别
											, ad2.FDATAVALUE as FCardTypeName --卡类别名称
											, t.FStartTime					--有效期从
											, t.FEndTime					--有效期至
											, t.FPledgeAmount --押金
											, t.FPoundageAmount --手续费
											, t.FCurrentBalance --当前余额
											, t.FPrincipalBalance  --本金余额
											, t.FPresentBalance		--赠送余额
											, t.FAccumulativePresent --累计赠送
											, t.FAccumulativePrePay --累计充值
											, t.FAccumulativePrincipalAmount --累计本金
											, t.FAccumulativeConsume --累计消费
											, t.FAccumulativeTotalScore  --累计积分
											, t.FUsableTotalScore --可用积分
											, t.FCreateDate				--创建时间
											, t.FForbidStatus			--禁用状态
											, t.FDocumentStatus			--单据状态
											, t.FRptLostStatus			--挂失状态
											, t.FFreezeStatus			--冻结状态
											, t.FPreAmt  --初始金额
											, t.FPreScore --初始积分
											, t.FInvoicedAmount			--已开票金额
											, t.FUnInvoicedAmount		--未开票金额
											, t.FThirdPartyId		--
											, t.FThirdPartyType		
											, t.FThirdPartyNo
                                            , t.FISANNUITY as FIsAnnuity --是否年金会员(1:是 其它:否)        
                                            , t.FAnnuityStartTime  --年金有效期从
                                            , t.FAnnuityEndTime    --年金有效期至
                                            , case t.FPassword when 'd41d8cd98f00b204e9800998ecf8427e' then 'false' else 'true' end FPassword --false表示空密码
                                            , t.FFreezereal        --冻结本金
                                            , t.FFreezepresent     --冻结赠金
                                            , t.FFreezeamt         --冻结金额";

        /// <summary>
        /// 查询会员信息的SQL语句
        /// </summary>
        private string WXLastSQL = @"  
                                            FROM T_CRM_GUESTCARD T
											LEFT JOIN T_CRM_GUESTCARD_L TL ON TL.FID= T.FID AND TL.FLOCALEID=2052
											LEFT JOIN T_CRM_GUEST G ON G.FID=T.FGUESTID
											LEFT JOIN T_CRM_GUEST_L GL ON GL.FID = G.FID AND GL.FLOCALEID=2052
											LEFT JOIN T_BAS_ASSISTANTDATAENTRY_L ad on ad.FENTRYID=g.FLEVELID AND ad.FLOCALEID=2052
											LEFT JOIN T_BAS_ASSISTANTDATAENTRY_L ad2 on ad2.FENTRYID=t.FCARDTYPEID AND ad2.FLOCALEID=2052
											WHERE T.FDOCUMENTSTATUS='C' AND T.FFORBIDSTATUS='A' AND T.FRPTLOSTSTATUS='A' ";
         /// <summary>
         /// Coupon message templates, each with a {0} slot for the coupon, are loaded through
         /// ResManager.LoadKDString by resource key for the STSYS subsystem. Because they are
         /// instance fields, they are loaded again each time a MembershipService is constructed.
         /// </summary>
         public string COUPONUSED = ResManager.LoadKDString("劵{0}已使用", "016002000000844", SubSystemType.STSYS);
public string COUPONNOTUSED = ResManager.LoadKDString("劵{0}未使用", "016002000000845", SubSystemType.STSYS);
public string COUPONDISTRIBUTE = ResManager.LoadKDString("劵{0}已发放", "016002000000846", SubSystemType.STSYS);
public string COUPONNOTDISTRIBUTE = ResManager.LoadKDString("劵{0}未发放", "016002000000847", SubSystemType.STSYS);
public string COUPONFETCHED = ResManager.LoadKDString("劵{0}已领用", "016002000000848", SubSystemType.STSYS);
public string COUPONNOTFETCHED = ResManager.LoadKDString("劵{0}未领用", "016002000000849", SubSystemType.STSYS);
public string COUPONNOTFOUD = ResManager.LoadKDString("劵{0}不存在", "016002000000850", SubSystemType.STSYS);
public string COUPONISRECHARGE = ResManager.LoadKDString("充值券劵ID{0}只能用来充值", "016002000000851", SubSystemType.STSYS);
/// <summary>
/// Unlike the templates above, these two messages are fixed Chinese literals and do not go through
/// the resource manager, so they stay the same whatever language the user's session uses.
/// </summary>
public string COUPONSHAREBYUSE = "券'{0}'未达分享次数";
public string COUPONEFFICEDAY = "券'{0}'不在使用的有效期!";
        /// <summary>
        /// Per-instance calendar from System.Globalization for converting between Gregorian dates
        /// and Chinese lunisolar dates.
        /// </summary>
        private ChineseLunisolarCalendar chinaCal = new ChineseLunisolarCalendar();
        /// <summary>
        /// 公共服务实例
        /// </summary>
        static CommonService common = new CommonService();
        /// <summary>
        /// 卡操作服务
        /// </summary>
        static CardJournalService cardJournalService = new CardJournalService();

        /// <summary>
        /// A second static CommonService, separate from the common field above; each static field
        /// is created once when the type initializes and is shared by every MembershipService
        /// instance and thread.
        /// </summary>
        static CommonService commonService = new CommonService();

        /// <summary>
        /// Static helpers are shared across all threads using this service, so any state they hold
        /// is shared as well.
        /// </summary>
        static CRMCommonService crmCommonService = new CRMCommonService();
        static NetWorkCtrlService netWorkCtrl = new NetWorkCtrlService();
        /// <summary>
        /// Monitors for lock blocks; being static, every MembershipService instance locks the same
        /// object, so work guarded by one of them is serialized across the whole process rather
        /// than per instance.
        /// </summary>
        static readonly object lockobj = new object();
        static readonly object consumeCardlockObj = new object();
        static object invoiceObj = new object();

        /// <summary>
        /// Private value holder pairing an integer id and a name with an amount stored as double,
        /// not decimal.
        /// </summary>
        private class ReceiptEntity
        {
            /// <summary>
            /// Copies the three arguments into the properties unchanged, with no validation, so
            /// null names and negative or zero amounts are kept as given.
            /// </summary>
            public ReceiptEntity(int id, string name, double amount)
            {
                this.Id = id;
                this.Name = name;
                this.Amount = amount;
            }

            public int Id
            {
                get;
                set;
            }

            public string Name
            {
                get;
                set;
            }

            public double Amount
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Empty constructor; the instance field initializers above, including the resource lookups
        /// and the calendar, still run before it.
        /// </summary>
        public MembershipService()
        {
        }

        #region 会籍卡设置实体定义
        /// <summary>
        /// Public data shape for one annuity card type setting, with the price as decimal and every
        /// other member as a string, including the date type and receipt id.
        /// </summary>
        public class AnnuityCardSetting
        {
            public string FCardTypeId { get; set; }
            public string FCardTypeNo { get; set; }
            public string FCardTypeName { get; set; }
            public decimal FPrice { get; set; }
            public string FDateType { get; set; }
            public string FNote { get; set; }
            public string FReiceptId { get; set; }
        }
        #endregion
        /// <summary>
        /// 查询会员信息的SQL语句
        /// </summary>
        private static string selectSql = @"/*dialect*/ SELECT 
											t.fguestid as FGuestId,			--客户id
                                            g.FREFEREES,                     --推荐经纪人
											tl.FPKID as FGuestCardPKID,		--会员卡多语言表ID
											g.fnumber as FGuestNo,			--客户编码
											gl.fname as FGuestName,			--客户名称
											gl.FPKID as FGuestPKID,			--客户多语言表ID
											case LEN(FMOBILE) when 20 then dbo.cloudde(SUBSTRING(FMOBILE, 10, 11)) else FMOBILE end FMobile, --客户手机号码
											g.FLevelId,				--客户级别
											ad.FDATAVALUE as FLevelName, --客户级别名称
											  case when g.FGENDERID= 'eb28b65afd62405299f061c9173a81de' then '0'
												   when g.FGENDERID = 'b589b771e6004d2282fddb03accc7b43' then '1'
												   else '0'
											  end FGenderId,  -- 0-男，1-女
											g.FBirthday,
											t.fid as FGuestCardId			--会员卡id
											, rtrim(t.FNumber) as FGuestCardNo		--会员卡号
											, tl.FName as FGuestCardName	--会员卡名称  （废弃）
											, tl.FName as FSerialNo			-- 卡身编号
											, t.FMasterId					--同会员卡ID(预留)
											, t.FCreateOrgId				--创建组织
											, t.FCardTypeId					--卡类别
											, ad2.FDATAVALUE as FCardTypeName --卡类别名称
											, t.FStartTime					--有效期从
											, t.FEndTime					--有效期至
											, t.FPledgeAmount --押金
											, t.FPoundageAmount --手续费
											, t.FCurrentBalance --当前余额
											, t.FPrincipalBalance  --本金余额
											, t.FPresentBalance		--赠送余额
											, t.FAccumulativePresent --累计赠送
											, t.FAccumulativePrePay --累计充值
											, t.FAccumulativePrincipalAmount --累计本金
											, t.FAccumulativeConsume --累计消费
											, t.FAccumulativeTotalScore  --累计积分
											, t.FUsableTotalScore --可用积分
											, t.FCreateDate				--创建时间
											, t.FForbidStatus			--禁用状态
											, t.FDocumentStatus			--单据状态
											, t.FRptLostStatus			--挂失状态
											, t.FFreezeStatus			--冻结状态
											, t.FPreAmt  --初始金额
											, t.FPreScore --初始积分
											, t.FInvoicedAmount			--已开票金额
											, t.FUnInvoicedAmount		--未开票金额
											, t.FThirdPartyId		--
											, t.FThirdPartyType		
											, t.FThirdPartyNo
                                            , t.FISANNUITY as FIsAnnuity --是否年金会员(1:是 其它:否)                                           
                                            , t.FAnnuityStartTime  --年金有效期从
                                            , t.FAnnuityEndTime    --年金有效期至
                                            , case t.FPassword when 'd41d8cd98f00b204e9800998ecf8427e' then 'false' else 'true' end FPassword --false表示空密码
											, t.FVersion			-- 卡账户版本，用于乐观锁										
                                            , t.FFreezereal        --冻结本金
                                            , t.FFreezepresent     --冻结赠金
                                            , t.FFreezeamt         --冻结金额
                                            ";

        /// <summary>
        /// 查询会员信息的SQL语句
        /// </summary>
        private static string lastSql = @"
                              FROM T_CRM_GUESTCARD T
							  LEFT JOIN T_CRM_GUESTCARD_L TL ON TL.FID= T.FID AND TL.FLOCALEID=2052
							  LEFT JOIN T_CRM_GUEST G ON G.FID=T.FGUESTID
							  LEFT JOIN T_CRM_GUEST_L GL ON GL.FID = G.FID AND GL.FLOCALEID=2052
							  LEFT JOIN T_BAS_ASSISTANTDATAENTRY_L ad on ad.FENTRYID=g.FLEVELID AND ad.FLOCALEID=2052
							  LEFT JOIN T_BAS_ASSISTANTDATAENTRY_L ad2 on ad2.FENTRYID=t.FCARDTYPEID AND ad2.FLOCALEID=2052
							  WHERE T.FDOCUMENTSTATUS='C' AND T.FFORBIDSTATUS='A' AND T.FRPTLOSTSTATUS='A' 
							  AND (T.FCREATEORGID={0} OR T.FUSEORGID={0} OR EXISTS (SELECT 1 FROM T_CRM_GuestCard_Issue ai 
							  WHERE ai.FID=T.FID AND FIssueOrgID={0})) ";
    }
}
